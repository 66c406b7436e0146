/*
 * Reports exceptions and messages as JSON events to an error-collection endpoint that speaks the
 * Sentry envelope protocol, taking the endpoint from an environment variable or, failing that, an
 * embedded DSN. Public capture calls pass each report through an admission gate (endpoint present,
 * not rate-muted, under the session cap, not a duplicate), then serialize it with the nested
 * JsonWriter and wrap it in an envelope. Envelopes go into a bounded queue that one lazily started
 * background thread drains, posting each one synchronously over a shared HttpClient. A 429 reply
 * sets a shared mute deadline that the gate checks before admitting later events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;

namespace SolmeZa.Observability
{
    internal enum BugsinkLevel { Info, Warning, Error, Fatal }

    internal static class Bugsink
    {
        private const string EmbeddedDsn = "https://PUBLIC_KEY@bugsink.example/5";
        private const string DsnVariable = "SOLMEZA_BUGSINK_DSN";
        private const string ClientName = "solmeza-bugsink";
        private const string ClientVersion = "1.0";
        private const int SessionEventLimit = 50;
        private const int PendingLimit = 32;

        /// <summary>
        /// Keys of every admitted event; it also serves as the lock guarding _sent, so the cap
        /// check, duplicate check and count update happen as one step.
        /// </summary>
        private static readonly HashSet<string> Seen = new HashSet<string>(StringComparer.Ordinal);
        /// <summary>
        /// Bounded to 32 envelopes; Enqueue uses TryAdd, so when the worker falls behind, new
        /// envelopes are dropped instead of blocking the capturing thread.
        /// </summary>
        private static readonly BlockingCollection<string> Pending =
            new BlockingCollection<string>(PendingLimit);
        /// <summary>
        /// Resolved once on first use; a null Target means reporting is off, and Admit then rejects
        /// everything.
        /// </summary>
        private static readonly Lazy<Target> Endpoint =
            new Lazy<Target>(ResolveTarget, LazyThreadSafetyMode.ExecutionAndPublication);
        /// <summary>
        /// One client shared by all sends, with a 15-second timeout so a stalled request cannot
        /// hold the single worker indefinitely.
        /// </summary>
        private static readonly Lazy<HttpClient> Http = new Lazy<HttpClient>(delegate
        {
            var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
            return client;
        }, LazyThreadSafetyMode.ExecutionAndPublication);
        /// <summary>
        /// Number of events admitted this process, compared against SessionEventLimit under the
        /// Seen lock; queue drops still count.
        /// </summary>
        private static int _sent;
        private static int _workerStarted;
        /// <summary>
        /// UTC tick deadline set by Mute and read atomically by Admit; zero means never muted.
        /// </summary>
        private static long _mutedUntilUtcTicks;
        private static string _release;
        private static string _environment;

        private static string Release
        {
            get { return _release ?? (_release = DefaultRelease()); }
        }

        private static string EnvironmentName
        {
            get { return _environment ?? (_environment = DefaultEnvironment()); }
        }

        /// <summary>
        /// Unwinds the exception into an outer-to-inner chain, deduplicates on its types, messages
        /// and throw site, then builds and queues the event. Every failure inside is swallowed, so
        /// reporting cannot throw into the caller.
        /// </summary>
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
                return;
            try
            {
                IList<Exception> chain = Unwind(exception);
                if (!Admit(DeduplicationKey(chain)))
                    return;
                Enqueue(BuildEvent(level, transaction, userId, tags, extra, chain, null, handled));
            }
            catch (Exception failure)
            {
                Ignore(failure);
            }
        }

        /// <summary>
        /// Message events are deduplicated on their exact text with a "message:" prefix, so they
        /// cannot collide with exception keys; they are always marked handled and carry no
        /// exception chain.
        /// </summary>
        internal static void CaptureMessage(
            string message,
            BugsinkLevel level = BugsinkLevel.Error,
            string transaction = null,
            string userId = null,
            IEnumerable<KeyValuePair<string, string>> tags = null,
            IEnumerable<KeyValuePair<string, string>> extra = null)
        {
            if (string.IsNullOrEmpty(message))
                return;
            try
            {
                if (!Admit("message:" + message))
                    return;
                Enqueue(BuildEvent(level, transaction, userId, tags, extra, null, message, true));
            }
            catch (Exception failure)
            {
                Ignore(failure);
            }
        }

        /// <summary>
        /// The checks run cheapest first, and the duplicate key is recorded only once the session
        /// cap has passed. A rejected duplicate therefore never uses up one of the 50 slots. A
        /// muted or endpointless call records nothing, so the same key can still be admitted later.
        /// </summary>
        private static bool Admit(string key)
        {
            if (Endpoint.Value == null)
                return false;
            if (DateTime.UtcNow.Ticks < Interlocked.Read(ref _mutedUntilUtcTicks))
                return false;
            lock (Seen)
            {
                if (_sent >= SessionEventLimit)
                    return false;
                if (!Seen.Add(key))
                    return false;
                _sent++;
            }
            return true;
        }

        private static void Enqueue(string envelope)
        {
            // The worker is started lazily on the first admitted event, so a process that never
            // reports never creates the thread.
            StartWorker();
            Pending.TryAdd(envelope);
        }

        private static void StartWorker()
        {
            // Compare-and-swap from 0 to 1 lets exactly one caller start the thread, even under
            // concurrent first captures.
            if (Interlocked.CompareExchange(ref _workerStarted, 1, 0) != 0)
                return;
            // Being a background thread, it does not keep the process alive at exit.
            var worker = new Thread(Drain) { Name = "Bugsink", IsBackground = true };
            worker.Start();
        }

        private static void Drain()
        {
            try
            {
                // GetConsumingEnumerable blocks while the queue is empty; nothing here calls
                // CompleteAdding, so the loop lasts for the life of the process. Send swallows its
                // own errors, so one failed post does not end the loop.
                foreach (string envelope in Pending.GetConsumingEnumerable())
                    Send(envelope);
            }
            catch (Exception failure)
            {
                Ignore(failure);
            }
        }

        private static void Send(string envelope)
        {
            Target target = Endpoint.Value;
            if (target == null)
                return;
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, target.Url))
                {
                    request.Content = new StringContent(envelope, new UTF8Encoding(false));
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue(
                        "application/x-sentry-envelope");
                    request.Headers.TryAddWithoutValidation(
                        "X-Sentry-Auth",
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Sentry sentry_version=7, sentry_client={0}/{1}, sentry_key={2}",
                            ClientName,
                            ClientVersion,
                            target.PublicKey));
                    request.Headers.TryAddWithoutValidation(
                        "User-Agent", "solmeza-bugsink/1.0");
                    // Blocking on the async send is acceptable here because it runs only on the
                    // dedicated worker thread, one request at a time.
                    HttpResponseMessage response = Http.Value.SendAsync(request).GetAwaiter().GetResult();
                    using (response)
                    {
                        // Only 429 is acted on; other error statuses and network failures are
                        // dropped without retry.
                        if ((int)response.StatusCode == 429)
                            Mute(response);
                    }
                }
            }
            catch (Exception failure)
            {
                Ignore(failure);
            }
        }

        /// <summary>
        /// Uses Retry-After as either a delta or an absolute date, defaulting to 60 seconds, then
        /// clamps to 1..3600. For example, a delta of 7200 mutes for 3600 seconds, and a date
        /// already in the past gives a negative span that becomes 1 second.
        /// </summary>
        private static void Mute(HttpResponseMessage response)
        {
            double seconds = 60;
            RetryConditionHeaderValue retryAfter = response.Headers.RetryAfter;
            if (retryAfter != null)
            {
                if (retryAfter.Delta.HasValue)
                    seconds = retryAfter.Delta.Value.TotalSeconds;
                else if (retryAfter.Date.HasValue)
                    seconds = (retryAfter.Date.Value - DateTimeOffset.UtcNow).TotalSeconds;
            }
            if (seconds < 1)
                seconds = 1;
            if (seconds > 3600)
                seconds = 3600;
            // The mute only blocks new admissions in Admit; envelopes already queued are still
            // sent by the worker.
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
            // Format "N" gives 32 hex digits without hyphens; the same id goes into both the event
            // body and the envelope header.
            string eventId = Guid.NewGuid().ToString("N");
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
                json.Name("transaction").Value(transaction);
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
            // Tag values are cut to 200 characters and extra values to 8000; a section is omitted
            // when no usable pair remains.
            WritePairs(json, "tags", tags, 200);
            WritePairs(json, "extra", extra, 8000);
            if (message != null)
            {
                json.Name("message").StartObject();
                json.Name("formatted").Value(Truncate(message, 8000));
                json.EndObject();
            }
            if (chain != null && chain.Count > 0)
            {
                json.Name("exception").StartObject();
                json.Name("values").StartArray();
                // The chain is stored outer-first, so iterating backwards writes the innermost
                // exception first and the outermost last. Index 0, the outermost, is the only
                // entry that gets the mechanism object carrying the handled flag.
                for (int index = chain.Count - 1; index >= 0; index--)
                    WriteException(json, chain[index], handled, index == 0);
                json.EndArray();
                json.EndObject();
            }
            json.EndObject();
            return Envelope(eventId, json.ToString());
        }

        private static void WritePairs(
            JsonWriter json,
            string name,
            IEnumerable<KeyValuePair<string, string>> pairs,
            int limit)
        {
            if (pairs == null)
                return;
            // Pairs with a null or empty key, or a null value, are dropped before writing, and the
            // section is skipped when nothing is left.
            List<KeyValuePair<string, string>> filtered = pairs
                .Where(delegate (KeyValuePair<string, string> entry)
                {
                    return !string.IsNullOrEmpty(entry.Key) && entry.Value != null;
                })
                .ToList();
            if (filtered.Count == 0)
                return;
            json.Name(name).StartObject();
            foreach (KeyValuePair<string, string> entry in filtered)
                json.Name(entry.Key).Value(Truncate(entry.Value, limit));
            json.EndObject();
        }

        private static void WriteException(
            JsonWriter json, Exception exception, bool handled, bool outermost)
        {
            // Only the short type name goes in "type"; the namespace goes separately in "module",
            // written as an empty string for types with no namespace.
            Type type = exception.GetType();
            json.StartObject();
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
            // Frames arrive caller-first from Frames, and an exception with no trace, such as one
            // never thrown, omits the stacktrace object entirely.
            IList<StackFrame> frames = Frames(exception);
            if (frames.Count > 0)
            {
                json.Name("stacktrace").StartObject();
                json.Name("frames").StartArray();
                foreach (StackFrame frame in frames)
                    WriteFrame(json, frame);
                json.EndArray();
                json.EndObject();
            }
            json.EndObject();
        }

        /// <summary>
        /// A frame with no method is written as "(unknown)" with no module or package; otherwise
        /// the function is the declaring type's full name plus the method name, or the bare method
        /// name when there is no declaring type.
        /// </summary>
        private static void WriteFrame(JsonWriter json, StackFrame frame)
        {
            MethodBase method = frame.GetMethod();
            Type declaringType = method == null ? null : method.DeclaringType;
            string module = declaringType == null ? null : declaringType.FullName;
            string package = declaringType == null ? null : declaringType.Assembly.GetName().Name;
            json.StartObject();
            json.Name("function").Value(
                method == null ? "(unknown)" : module == null ? method.Name : module + "." + method.Name);
            if (module != null)
                json.Name("module").Value(module);
            if (package != null)
            {
                json.Name("package").Value(package);
                // Frames count as in_app when their assembly name starts with "SolmeZa", using an
                // ordinal and case-sensitive match.
                json.Name("in_app").Value(package.StartsWith("SolmeZa", StringComparison.Ordinal));
            }
            // File names and line numbers come only from debug symbols; without them the frame has
            // neither, and a line of 0 is also left out.
            string fileName = frame.GetFileName();
            if (!string.IsNullOrEmpty(fileName))
            {
                json.Name("filename").Value(fileName);
                int line = frame.GetFileLineNumber();
                if (line > 0)
                    json.Name("lineno").Value(line);
            }
            json.EndObject();
        }

        /// <summary>
        /// An envelope is three newline-terminated lines: the header with event id and send time,
        /// the item header, and the event JSON. The item length counts UTF-8 bytes, not characters,
        /// so a payload of "é" declares length 2.
        /// </summary>
        private static string Envelope(string eventId, string payload)
        {
            int length = Encoding.UTF8.GetByteCount(payload);
            var header = new JsonWriter();
            header.StartObject();
            header.Name("event_id").Value(eventId);
            header.Name("sent_at").Value(Timestamp(DateTime.UtcNow));
            header.EndObject();
            var itemHeader = new JsonWriter();
            itemHeader.StartObject();
            itemHeader.Name("type").Value("event");
            itemHeader.Name("content_type").Value("application/json");
            itemHeader.Name("length").Value(length);
            itemHeader.EndObject();
            return header + "\n" + itemHeader + "\n" + payload + "\n";
        }

        /// <summary>
        /// A single-child AggregateException is replaced by that child after flattening; one with
        /// several children stays as the flattened aggregate, whose InnerException walk then
        /// follows only its first child. The chain is cut at 10 links.
        /// </summary>
        private static IList<Exception> Unwind(Exception exception)
        {
            var chain = new List<Exception>();
            var aggregate = exception as AggregateException;
            if (aggregate != null)
            {
                AggregateException flat = aggregate.Flatten();
                exception = flat.InnerExceptions.Count == 1
                    ? (Exception)flat.InnerExceptions[0]
                    : flat;
            }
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
                // Passing true asks for file and line information where symbols are available.
                var trace = new StackTrace(exception, true);
                StackFrame[] frames = trace.GetFrames();
                if (frames == null)
                    return new StackFrame[0];
                // StackTrace lists the throw site first; reversing puts the outermost caller first
                // and the throw site last, which is the order the event's frames array uses.
                return frames.Reverse().ToList();
            }
            catch (Exception failure)
            {
                Ignore(failure);
                return new StackFrame[0];
            }
        }

        /// <summary>
        /// The key joins every link's full type name and message, then appends the throw-site
        /// method of the outermost exception. The same error raised from two different methods is
        /// therefore reported twice, while a repeat from the same spot is admitted only once.
        /// </summary>
        private static string DeduplicationKey(IList<Exception> chain)
        {
            var key = new StringBuilder();
            foreach (Exception exception in chain)
                key.Append(exception.GetType().FullName).Append('|')
                    .Append(exception.Message).Append('|');
            IList<StackFrame> frames = Frames(chain[0]);
            if (frames.Count > 0)
            {
                // After the reversal in Frames, the last element is the frame where the outermost
                // exception was thrown.
                MethodBase method = frames[frames.Count - 1].GetMethod();
                if (method != null)
                    key.Append(method.DeclaringType == null ? string.Empty : method.DeclaringType.FullName)
                        .Append('.').Append(method.Name);
            }
            return key.ToString();
        }

        private static Target ResolveTarget()
        {
            try
            {
                // A non-blank environment variable overrides the embedded DSN.
                string value = Environment.GetEnvironmentVariable(DsnVariable);
                if (string.IsNullOrWhiteSpace(value))
                    value = EmbeddedDsn;
                if (string.IsNullOrWhiteSpace(value))
                    return null;
                var uri = new Uri(value.Trim());
                string userInfo = uri.UserInfo;
                if (string.IsNullOrEmpty(userInfo))
                    return null;
                // Only the part before any colon is kept as the public key; for user info "k:s"
                // the key is "k".
                userInfo = userInfo.Split(':')[0];
                string path = uri.AbsolutePath.Trim('/');
                if (path.Length == 0)
                    return null;
                int slash = path.LastIndexOf('/');
                string projectId = slash < 0 ? path : path.Substring(slash + 1);
                string sentryPath = slash < 0 ? string.Empty : path.Substring(0, slash) + "/";
                if (projectId.Length == 0)
                    return null;
                // The port is written only when it differs from the scheme's default, so standard
                // HTTPS stays portless.
                string authority = uri.IsDefaultPort
                    ? uri.Host
                    : uri.Host + ":" + uri.Port.ToString(CultureInfo.InvariantCulture);
                return new Target
                {
                    Url = uri.Scheme + "://" + authority + "/" + sentryPath + "api/" +
                        projectId + "/envelope/",
                    PublicKey = userInfo
                };
            }
            catch (Exception failure)
            {
                Ignore(failure);
                return null;
            }
        }

        /// <summary>
        /// Yields "Name@Version" from this assembly; a missing version leaves "Name@", and any
        /// reflection failure yields "unknown".
        /// </summary>
        private static string DefaultRelease()
        {
            try
            {
                AssemblyName assembly = typeof(Bugsink).Assembly.GetName();
                // The null-conditional keeps a missing version from throwing; concatenating null
                // adds nothing.
                return assembly.Name + "@" + assembly.Version?.ToString();
            }
            catch (Exception failure)
            {
                Ignore(failure);
                return "unknown";
            }
        }

        private static string DefaultEnvironment()
        {
            return "production";
        }

        private static string LevelName(BugsinkLevel level)
        {
            // Error and any undefined enum value both map to "error".
            switch (level)
            {
                case BugsinkLevel.Info:
                    return "info";
                case BugsinkLevel.Warning:
                    return "warning";
                case BugsinkLevel.Fatal:
                    return "fatal";
                default:
                    return "error";
            }
        }

        private static string Timestamp(DateTime utc)
        {
            // The round-trip "o" format on a UTC DateTime gives ISO 8601 with seven fractional
            // digits and a trailing Z.
            return utc.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Holds the computed envelope URL and the key sent in the X-Sentry-Auth header; built only
        /// by ResolveTarget.
        /// </summary>
        private sealed class Target
        {
            public string Url;
            public string PublicKey;
        }

        /// <summary>
        /// Cuts by UTF-16 code units, not bytes; null passes through as null, which JsonWriter
        /// writes as JSON null.
        /// </summary>
        private static string Truncate(string value, int max)
        {
            if (value == null)
                return null;
            return value.Length <= max ? value : value.Substring(0, max);
        }

        /// <summary>
        /// Empty on purpose so every catch block in this class swallows errors and reporting never
        /// disturbs the host.
        /// </summary>
        private static void Ignore(Exception exception)
        {
        }

        /// <summary>
        /// A minimal forward-only JSON builder that tracks only separator state, not nesting.
        /// Callers must pair every Start with its End and put a Name before each value inside an
        /// object; nothing here checks this.
        /// </summary>
        private sealed class JsonWriter
        {
            private readonly StringBuilder _sb = new StringBuilder(1024);
            /// <summary>
            /// True when the next item needs a leading comma. StartObject and StartArray clear it,
            /// and EndObject, EndArray and each written item set it.
            /// </summary>
            private bool _comma;
            /// <summary>
            /// Set by Name so the following value or container skips the comma check that a new
            /// member would make.
            /// </summary>
            private bool _named;

            public JsonWriter Name(string name)
            {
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
                _comma = false;
                return this;
            }

            public JsonWriter EndObject()
            {
                _sb.Append('}');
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
                    _sb.Append("null");
                else
                    WriteString(value);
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

            /// <summary>
            /// For {"a":1,"b":{}}: Name("a") emits no comma because StartObject cleared the flag;
            /// Value(1) sees _named and skips; Name("b") finds _comma set and writes ','; the
            /// nested StartObject again sees _named, so no comma goes between the colon and '{'.
            /// </summary>
            private void Separate()
            {
                if (_named)
                {
                    _named = false;
                    return;
                }
                if (_comma)
                    _sb.Append(',');
                _comma = true;
            }

            private void WriteString(string value)
            {
                _sb.Append('"');
                foreach (char c in value)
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
                                _sb.Append("\\u").Append(((int)c).ToString("x4",
                                    CultureInfo.InvariantCulture));
                            else
                                _sb.Append(c);
                            break;
                    }
                }
                _sb.Append('"');
            }
        }
    }
}
