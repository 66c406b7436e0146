/*
 * Reports exceptions and messages as Sentry-style envelopes posted over HTTP, from a background
 * thread. A capture call unwinds the exception chain, builds a dedup key and asks Admit whether
 * the event passes the endpoint, mute, session-limit and duplicate checks. An admitted event is
 * serialised by the nested JsonWriter, wrapped by Envelope and offered to the bounded Pending
 * queue. The one worker thread, started on the first enqueue, drains that queue and posts each
 * envelope in turn. The shared state is Seen and _sent, guarded by lock(Seen), and
 * _mutedUntilUtcTicks, which the worker sets on a 429 response.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;

namespace SolmeZa.Observability
{
    /// <summary>
    /// Fire and forget reporter for exceptions and diagnostic events.
    /// 
    /// The reporter never throws, never blocks the caller and never logs to the diagnostic
    /// log because any of those could feed a crash loop inside an Excel process that has to
    /// stay responsive. The DSN is read from the SOLMEZA_BUGSINK_DSN environment variable
    /// so the same build can point at staging or production without recompiling.
    /// </summary>
    internal static class Bugsink
    {
        /// <summary>
        /// The production DSN, compiled into the build so releases report with no
        /// configuration at all. SOLMEZA_BUGSINK_DSN still overrides it, which is how
        /// staging and support point a build at another project.
        /// </summary>
        private const string EmbeddedDsn = "https://YOUR_PUBLIC_KEY@bugsink.example/0";
        /// <summary>
        /// The variable is read only once, inside the Lazy Endpoint, so changing it after the first
        /// capture in a process has no effect.
        /// </summary>
        private const string DsnVariable = "SOLMEZA_BUGSINK_DSN";

        private const string ClientName = "solmeza-bugsink";
        private const string ClientVersion = "1.0";

        /// <summary>Hard ceiling on events per Excel session, so a loop cannot queue thousands.</summary>
        private const int SessionEventLimit = 50;

        /// <summary>Bounded queue of envelopes waiting to be sent. Overflow is dropped.</summary>
        private const int PendingLimit = 32;

        /// <summary>
        /// Holds every admitted dedup key for the life of the process, so a repeating failure is
        /// reported once per session. It is also the lock object that guards _sent.
        /// </summary>
        private static readonly HashSet<string> Seen = new HashSet<string>(StringComparer.Ordinal);
        /// <summary>
        /// Capacity is PendingLimit, so TryAdd returns false instead of blocking once 32 envelopes
        /// are waiting.
        /// </summary>
        private static readonly BlockingCollection<string> Pending = new BlockingCollection<string>(PendingLimit);
        /// <summary>
        /// Resolved once on first use. A null target turns reporting off, because Admit rejects
        /// every event and Send returns early.
        /// </summary>
        private static readonly Lazy<Target> Endpoint = new Lazy<Target>(ResolveTarget, LazyThreadSafetyMode.ExecutionAndPublication);
        /// <summary>
        /// One shared client for all sends. The 15 second timeout bounds how long a single post can
        /// hold up the worker.
        /// </summary>
        private static readonly Lazy<HttpClient> Http = new Lazy<HttpClient>(
            () => new HttpClient { Timeout = TimeSpan.FromSeconds(15) }, LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// Counts admitted events, not delivered ones. An event still uses up budget if the queue
        /// is full or the post fails.
        /// </summary>
        private static int _sent;
        /// <summary>
        /// Set from 0 to 1 exactly once by StartWorker's CompareExchange.
        /// </summary>
        private static int _workerStarted;
        /// <summary>
        /// UTC ticks before which Admit rejects everything. The worker writes it in Mute and
        /// callers read it through Interlocked, because a 64-bit read is not atomic on 32-bit
        /// processes.
        /// </summary>
        private static long _mutedUntilUtcTicks;
        private static string _release;
        private static string _environment;

        /// <summary>
        /// Cached without a lock. Concurrent first reads may each compute the default, but they
        /// produce the same string.
        /// </summary>
        private static string Release => _release ?? (_release = DefaultRelease());
        private static string EnvironmentName => _environment ?? (_environment = DefaultEnvironment());

        /// <summary>Report an exception and return without waiting for the network.</summary>
        internal static void CaptureException(
            Exception exception,
            BugsinkLevel level = BugsinkLevel.Error,
            bool handled = true,
            string transaction = null,
            string userId = null,
            IEnumerable<KeyValuePair<string, string>> tags = null,
            IEnumerable<KeyValuePair<string, string>> extra = null)
        {
            if (exception == null)
            {
                return;
            }

            try
            {
                // The chain is unwound and keyed before any JSON is built, so a rejected duplicate
                // costs no serialisation.
                var chain = Unwind(exception);
                if (!Admit(DeduplicationKey(chain)))
                {
                    return;
                }

                Enqueue(BuildEvent(level, transaction, userId, tags, extra, chain, null, handled));
            }
            catch (Exception e)
            {
                // Every failure is swallowed, including one from DSN resolution or JSON building,
                // so capturing cannot throw into the caller.
                Ignore(e);
            }
        }

        /// <summary>Report a message that is not tied to an exception.</summary>
        internal static void CaptureMessage(
            string message,
            BugsinkLevel level = BugsinkLevel.Error,
            string transaction = null,
            string userId = null,
            IEnumerable<KeyValuePair<string, string>> tags = null,
            IEnumerable<KeyValuePair<string, string>> extra = null)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            try
            {
                // Messages are deduplicated on their exact text and share Seen and the 50-event
                // budget with exceptions.
                if (!Admit("message:" + message))
                {
                    return;
                }

                // The chain is null, so the event carries no exception block and the handled flag
                // is never written.
                Enqueue(BuildEvent(level, transaction, userId, tags, extra, null, message, true));
            }
            catch (Exception e)
            {
                Ignore(e);
            }
        }

        /// <summary>
        /// Whether an event may be queued.
        /// </summary>
        private static bool Admit(string key)
        {
            // The first call here resolves the DSN through ResolveTarget.
            if (Endpoint.Value == null)
            {
                return false;
            }

            // While muted, events are rejected before they reach Seen, so the same failure can
            // still be admitted after the mute ends.
            if (DateTime.UtcNow.Ticks < Interlocked.Read(ref _mutedUntilUtcTicks))
            {
                return false;
            }

            lock (Seen)
            {
                // The limit is checked before Seen.Add, so once 50 events are in, new keys are not
                // recorded either. A duplicate returns false without using budget.
                if (_sent >= SessionEventLimit)
                {
                    return false;
                }

                if (!Seen.Add(key))
                {
                    return false;
                }

                _sent++;
            }

            return true;
        }

        private static void Enqueue(string envelope)
        {
            /*
             * Started lazily rather than at load time so the install stays cheap and the
             * thread only exists in sessions that actually hit an error.
             */
            StartWorker();

            /*
             * Best effort: if the API is down or unreachable the queue fills and further events
             * are dropped. The user's Excel session must never feel the cost of reporting.
             */
            Pending.TryAdd(envelope);
        }

        private static void StartWorker()
        {
            // Only the caller that flips the flag from 0 to 1 creates the thread. Every later call
            // returns here.
            if (Interlocked.CompareExchange(ref _workerStarted, 1, 0) != 0)
            {
                return;
            }

            var worker = new Thread(Drain)
            {
                Name = "Bugsink",
                IsBackground = true // Never keep Excel alive on its own.
            };

            worker.Start();
        }

        private static void Drain()
        {
            try
            {
                // Blocks while the queue is empty. Nothing in this class calls CompleteAdding, so
                // the loop keeps waiting for the life of the process. Envelopes are sent one at a
                // time in queue order.
                foreach (var envelope in Pending.GetConsumingEnumerable())
                {
                    Send(envelope);
                }
            }
            catch (Exception e)
            {
                Ignore(e);
            }
        }

        private static void Send(string envelope)
        {
            // Admit has already forced the Lazy, so this reads the cached target.
            var target = Endpoint.Value;
            if (target == null)
            {
                return;
            }

            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, target.Url))
                {
                    // UTF-8 without a byte-order mark, so the body starts directly with the
                    // envelope header's brace.
                    request.Content = new StringContent(envelope, new UTF8Encoding(false));
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-sentry-envelope");
                    // Added without validation because the value is a custom comma-separated list
                    // that the typed header parsers would not accept.
                    request.Headers.TryAddWithoutValidation(
                        "X-Sentry-Auth",
                        string.Format(CultureInfo.InvariantCulture,
                            "Sentry sentry_version=7, sentry_client={0}/{1}, sentry_key={2}",
                            ClientName, ClientVersion, target.PublicKey));
                    request.Headers.TryAddWithoutValidation("User-Agent", "solmeza-bugsink/1.0");

                    // Waits synchronously on the worker thread. Only 429 is acted on; any other
                    // status or failure simply drops this envelope.
                    using (var response = Http.Value.SendAsync(request).GetAwaiter().GetResult())
                    {
                        if (response.StatusCode == (HttpStatusCode)429)
                        {
                            Mute(response);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Ignore(e);
            }
        }

        /// <summary>Honour Retry-After on the envelope endpoint rather than flooding a hot project.</summary>
        private static void Mute(HttpResponseMessage response)
        {
            // Used when the response has no Retry-After header or the header carries neither form.
            double seconds = 60;
            var retryAfter = response.Headers.RetryAfter;
            if (retryAfter != null)
            {
                if (retryAfter.Delta.HasValue)
                {
                    seconds = retryAfter.Delta.Value.TotalSeconds;
                }
                else if (retryAfter.Date.HasValue)
                {
                    // The date form becomes the seconds left until then. A date 90 seconds ahead
                    // gives 90; a past date gives a negative number, which is clamped below.
                    seconds = (retryAfter.Date.Value - DateTimeOffset.UtcNow).TotalSeconds;
                }
            }

            // The wait is clamped to 1 to 3600 seconds. A delta of 7200 mutes for one hour, and a
            // negative value mutes for one second.
            if (seconds < 1)
            {
                seconds = 1;
            }

            if (seconds > 3600)
            {
                seconds = 3600;
            }

            // The mute only stops new events in Admit. Envelopes already in Pending are still
            // posted during it.
            Interlocked.Exchange(ref _mutedUntilUtcTicks, DateTime.UtcNow.AddSeconds(seconds).Ticks);
        }

        private static string BuildEvent(
            BugsinkLevel level,
            string transaction,
            string userId,
            IEnumerable<KeyValuePair<string, string>> tags,
            IEnumerable<KeyValuePair<string, string>> extra,
            IList<Exception> chain,
            string message,
            bool handled)
        {
            // The same id goes into both the envelope header and the event body, through Envelope.
            var eventId = Guid.NewGuid().ToString("N");

            var json = new JsonWriter();
            json.StartObject();
            json.Name("event_id").Value(eventId);
            json.Name("timestamp").Value(Timestamp(DateTime.UtcNow));
            json.Name("platform").Value("csharp");
            json.Name("level").Value(LevelName(level));
            json.Name("logger").Value(ClientName);
            json.Name("release").Value(Release);
            json.Name("environment").Value(EnvironmentName);

            if (!string.IsNullOrEmpty(transaction))
            {
                json.Name("transaction").Value(transaction);
            }

            json.Name("sdk").StartObject();
            json.Name("name").Value(ClientName);
            json.Name("version").Value(ClientVersion);
            json.EndObject();

            if (!string.IsNullOrEmpty(userId))
            {
                json.Name("user").StartObject();
                json.Name("id").Value(userId);
                json.EndObject();
            }

            // Values are cut to 200 characters for tags and 8000 for extra.
            WritePairs(json, "tags", tags, 200);
            WritePairs(json, "extra", extra, 8000);

            if (message != null)
            {
                json.Name("message").StartObject();
                json.Name("formatted").Value(Truncate(message, 8000));
                json.EndObject();
            }

            // chain[0] is the exception passed in, so walking down from the end writes the
            // innermost exception first. Only the entry with i == 0 gets the mechanism block. For
            // Outer wrapping IOException, values are [IOException, Outer].
            if (chain != null && chain.Count > 0)
            {
                json.Name("exception").StartObject();
                json.Name("values").StartArray();

                // Oldest first; the last entry is the outermost exception.
                for (var i = chain.Count - 1; i >= 0; i--)
                {
                    WriteException(json, chain[i], handled, i == 0);
                }

                json.EndArray();
                json.EndObject();
            }

            json.EndObject();

            return Envelope(eventId, json.ToString());
        }

        private static void WritePairs(JsonWriter json, string name, IEnumerable<KeyValuePair<string, string>> pairs, int limit)
        {
            if (pairs == null)
            {
                return;
            }

            // Pairs with a null or empty key or a null value are dropped. Duplicate keys are
            // written as given. If nothing remains, the whole object is omitted.
            var items = pairs.Where(e => !string.IsNullOrEmpty(e.Key) && e.Value != null).ToList();
            if (items.Count == 0)
            {
                return;
            }

            json.Name(name).StartObject();
            foreach (var item in items)
            {
                json.Name(item.Key).Value(Truncate(item.Value, limit));
            }
            json.EndObject();
        }

        private static void WriteException(JsonWriter json, Exception exception, bool handled, bool outermost)
        {
            var type = exception.GetType();

            json.StartObject();
            // Type holds the short class name, and module holds its namespace, or an empty string
            // for a type with no namespace.
            json.Name("type").Value(type.Name);
            json.Name("value").Value(Truncate(exception.Message, 4000));
            json.Name("module").Value(type.Namespace ?? string.Empty);

            if (outermost)
            {
                json.Name("mechanism").StartObject();
                json.Name("type").Value("generic");
                json.Name("handled").Value(handled);
                json.EndObject();
            }

            // Frames arrive outermost caller first, with the throw site last.
            var frames = Frames(exception);
            if (frames.Count > 0)
            {
                json.Name("stacktrace").StartObject();
                json.Name("frames").StartArray();
                foreach (var frame in frames)
                {
                    WriteFrame(json, frame);
                }
                json.EndArray();
                json.EndObject();
            }

            json.EndObject();
        }

        private static void WriteFrame(JsonWriter json, StackFrame frame)
        {
            var method = frame.GetMethod();
            var declaring = method == null ? null : method.DeclaringType;
            var declaringName = declaring == null ? null : declaring.FullName;
            var assembly = declaring == null ? null : declaring.Assembly.GetName().Name;

            json.StartObject();
            // For example, "Ns.Type.Method", or just the method name when it has no declaring
            // type.
            json.Name("function").Value(method == null ? "(unknown)" : declaringName == null ? method.Name : declaringName + "." + method.Name);

            if (declaringName != null)
            {
                json.Name("module").Value(declaringName);
            }

            if (assembly != null)
            {
                json.Name("package").Value(assembly);
                // Frames from assemblies whose names start with SolmeZa are marked as in-app
                // code.
                json.Name("in_app").Value(assembly.StartsWith("SolmeZa", StringComparison.Ordinal));
            }

            var file = frame.GetFileName();
            if (!string.IsNullOrEmpty(file))
            {
                json.Name("filename").Value(file);
                // File and line are filled only when symbol information is available. A line of 0
                // means unknown and is left out.
                var line = frame.GetFileLineNumber();
                if (line > 0)
                {
                    json.Name("lineno").Value(line);
                }
            }

            json.EndObject();
        }

        /// <summary>Wrap an event payload in the one-line envelope the API expects.</summary>
        private static string Envelope(string eventId, string payload)
        {
            // The length is counted in UTF-8 bytes, not characters; "é" counts as 2. The item
            // header is built from it below, so the payload must not change after this point.
            var length = Encoding.UTF8.GetByteCount(payload);

            var header = new JsonWriter();
            header.StartObject();
            header.Name("event_id").Value(eventId);
            header.Name("sent_at").Value(Timestamp(DateTime.UtcNow));
            header.EndObject();

            var item = new JsonWriter();
            item.StartObject();
            item.Name("type").Value("event");
            item.Name("content_type").Value("application/json");
            item.Name("length").Value(length);
            item.EndObject();

            // The result is three newline-terminated lines: the envelope header, the item header,
            // then the event JSON. The writers are turned into text through their ToString.
            return header + "\n" + item + "\n" + payload + "\n";
        }

        private static IList<Exception> Unwind(Exception exception)
        {
            var chain = new List<Exception>();

            /*
             * Async code throws AggregateException with the real failure buried inside, which is
             * what made these reports read as nothing but framework plumbing.
             */
            if (exception is AggregateException aggregate)
            {
                // Flatten merges nested aggregates. A single inner exception replaces the wrapper.
                // With several, the flattened aggregate is kept, and the walk below continues
                // through its first inner exception.
                var flattened = aggregate.Flatten();
                exception = flattened.InnerExceptions.Count == 1
                    ? flattened.InnerExceptions[0]
                    : (Exception)flattened;
            }

            // At most 10 links are kept, which also stops a self-referencing chain.
            while (exception != null && chain.Count < 10)
            {
                chain.Add(exception);
                exception = exception.InnerException;
            }

            return chain;
        }

        private static IList<StackFrame> Frames(Exception exception)
        {
            try
            {
                // GetFrames can return null when the exception carries no trace, for example one
                // that was created but never thrown.
                var trace = new StackTrace(exception, true).GetFrames();
                return trace == null
                    ? (IList<StackFrame>)new StackFrame[0]
                    : trace.Reverse().ToList();
            }
            catch (Exception e)
            {
                Ignore(e);
                return new StackFrame[0];
            }
        }

        /// <summary>
        /// Aggregate identical failures so one bad release becomes one Bugsink issue instead of
        /// hundreds of near identical ones. Keyed on the exception chain and the frame of the
        /// outermost exception where it was thrown.
        /// </summary>
        private static string DeduplicationKey(IList<Exception> chain)
        {
            var key = new StringBuilder();
            foreach (var e in chain)
            {
                // Messages are part of the key, so the same exception whose message differs, for
                // example by an embedded id, becomes a separate report.
                key.Append(e.GetType().FullName).Append('|').Append(e.Message).Append('|');
            }

            // After the reversal in Frames, the last frame of the outermost exception is its throw
            // site.
            var frames = Frames(chain[0]);
            if (frames.Count > 0)
            {
                var method = frames[frames.Count - 1].GetMethod();
                if (method != null)
                {
                    key.Append(method.DeclaringType == null ? "" : method.DeclaringType.FullName)
                        .Append('.')
                        .Append(method.Name);
                }
            }

            return key.ToString();
        }

        private static Target ResolveTarget()
        {
            try
            {
                var dsn = Environment.GetEnvironmentVariable(DsnVariable);
                if (string.IsNullOrWhiteSpace(dsn))
                {
                    dsn = EmbeddedDsn;
                }

                if (string.IsNullOrWhiteSpace(dsn))
                {
                    return null;
                }

                var uri = new Uri(dsn.Trim());
                var publicKey = uri.UserInfo;
                if (string.IsNullOrEmpty(publicKey))
                {
                    return null;
                }

                // Only the part of the user info before any ':' is used as the public key.
                publicKey = publicKey.Split(':')[0];

                var path = uri.AbsolutePath.Trim('/');
                if (path.Length == 0)
                {
                    return null;
                }

                var slash = path.LastIndexOf('/');
                var projectId = slash < 0 ? path : path.Substring(slash + 1);
                var prefix = slash < 0 ? string.Empty : path.Substring(0, slash) + "/";

                if (projectId.Length == 0)
                {
                    return null;
                }

                // Despite its name, this holds the host, with ":port" appended only when the port
                // is not the scheme default.
                var port = uri.IsDefaultPort
                    ? uri.Host
                    : uri.Host + ":" + uri.Port.ToString(CultureInfo.InvariantCulture);

                return new Target
                {
                    Url = uri.Scheme + "://" + port + "/" + prefix + "api/" + projectId + "/envelope/",
                    PublicKey = publicKey
                };
            }
            catch (Exception e)
            {
                Ignore(e);
                return null;
            }
        }

        private static string DefaultRelease()
        {
            try
            {
                var name = typeof(Bugsink).Assembly.GetName();
                return name.Name + "@" + name.Version;
            }
            catch (Exception e)
            {
                Ignore(e);
                return "unknown";
            }
        }

        private static string DefaultEnvironment()
        {
            // The add-in ships from one place, so callers tag the events that are not normal.
            return "production";
        }

        private static string LevelName(BugsinkLevel level)
        {
            switch (level)
            {
                case BugsinkLevel.Info:
                    return "info";
                case BugsinkLevel.Warning:
                    return "warning";
                case BugsinkLevel.Fatal:
                    return "fatal";
                default:
                    // Error and any value not listed map to "error".
                    return "error";
            }
        }

        private static string Timestamp(DateTime utc)
        {
            // The round-trip "o" format gives ISO 8601 with the UTC marker, because callers pass
            // DateTime.UtcNow.
            return utc.ToString("o", CultureInfo.InvariantCulture);
        }

        private static string Truncate(string value, int max)
        {
            if (value == null)
            {
                return null;
            }

            // The cut is by UTF-16 characters, not bytes.
            return value.Length > max ? value.Substring(0, max) : value;
        }

        /// <summary>
        /// Deliberately a no-op rather than a log call. A reporting failure appearing in the
        /// diagnostic log would mean sending yet another error report about the error reporter.
        /// </summary>
        private static void Ignore(Exception exception)
        {
        }

        private sealed class Target
        {
            public string Url;
            public string PublicKey;
        }

        /// <summary>Small hand rolled JSON writer for the fixed event shape this sends.</summary>
        private sealed class JsonWriter
        {
            private readonly StringBuilder _sb = new StringBuilder(1024);
            /// <summary>
            /// _comma is true when the next member or element needs a leading comma. _named is true
            /// just after a name, so the value that follows gets no comma.
            /// </summary>
            private bool _comma;
            private bool _named;

            public JsonWriter Name(string name)
            {
                // For example,
                // Name("a").Value(1).Name("b").StartObject().EndObject().Name("c").Value(2)
                // produces "a":1,"b":{},"c":2.
                Separate();
                WriteString(name);
                _sb.Append(':');
                _named = true;
                return this;
            }

            public JsonWriter StartObject()
            {
                Separate();
                _sb.Append('{');
                // Resetting here keeps the first member of a new object from getting a leading
                // comma.
                _comma = false;
                return this;
            }

            public JsonWriter EndObject()
            {
                _sb.Append('}');
                // The closed object counts as a finished value, so the next sibling gets a comma.
                _comma = true;
                return this;
            }

            public JsonWriter StartArray()
            {
                Separate();
                _sb.Append('[');
                _comma = false;
                return this;
            }

            public JsonWriter EndArray()
            {
                _sb.Append(']');
                _comma = true;
                return this;
            }

            public JsonWriter Value(string value)
            {
                Separate();
                if (value == null)
                {
                    // A null value is written as the JSON literal null, not as an empty string.
                    _sb.Append("null");
                }
                else
                {
                    WriteString(value);
                }
                return this;
            }

            public JsonWriter Value(int value)
            {
                Separate();
                _sb.Append(value.ToString(CultureInfo.InvariantCulture));
                return this;
            }

            public JsonWriter Value(bool value)
            {
                Separate();
                _sb.Append(value ? "true" : "false");
                return this;
            }

            public override string ToString()
            {
                return _sb.ToString();
            }

            private void Separate()
            {
                if (_named)
                {
                    _named = false;
                    return;
                }

                if (_comma)
                {
                    _sb.Append(',');
                }
                _comma = true;
            }

            private void WriteString(string value)
            {
                _sb.Append('"');
                foreach (var c in value)
                {
                    switch (c)
                    {
                        case '"':
                            _sb.Append("\\\"");
                            break;
                        case '\\':
                            _sb.Append("\\\\");
                            break;
                        case '\b':
                            _sb.Append("\\b");
                            break;
                        case '\f':
                            _sb.Append("\\f");
                            break;
                        case '\n':
                            _sb.Append("\\n");
                            break;
                        case '\r':
                            _sb.Append("\\r");
                            break;
                        case '\t':
                            _sb.Append("\\t");
                            break;
                        default:
                            if (c < 0x20)
                            {
                                _sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                _sb.Append(c);
                            }
                            break;
                    }
                }
                _sb.Append('"');
            }
        }
    }
}
