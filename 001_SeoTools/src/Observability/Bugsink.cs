/*
 * Reports exceptions and messages to a Sentry-protocol endpoint without ever throwing into the
 * caller or blocking it. CaptureException and CaptureMessage each build a deduplication key and
 * pass it through Admit, which requires an endpoint, no active 429 pause, room under the session
 * limit and a key not seen before. The event is then serialised with the small JsonWriter, wrapped
 * in an envelope and put into a bounded queue. A single background thread, started on the first
 * enqueue, drains that queue and posts each envelope in turn. A 429 answer sets the shared mute
 * deadline that Admit checks, and the endpoint and HttpClient are created once and shared by every
 * report.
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

namespace SeoTools.Observability
{
    /// <summary>
    /// Minimal Bugsink (Sentry protocol) client. It stays alive as long as the add-in is
    /// loaded instead of creating a throw-away HTTP client for every report.
    ///
    /// Reports are handed to a bounded queue and sent from one background thread, so a slow
    /// or unreachable Bugsink can neither block the caller nor grow the queue. Each distinct
    /// report is sent once per session, up to a fixed limit, and nothing is sent while the
    /// service asks for a pause (HTTP 429).
    ///
    /// SEOTOOLS_BUGSINK_DSN overrides the built-in endpoint. No local variables or request
    /// contents are collected, and server names are left off the wire.
    /// </summary>
    internal static class Bugsink
    {
        // Sentry project key. The key is write-only (it can only store events). The
        // environment variable overrides it, which is how another endpoint is used without
        // rebuilding.
        private const string EmbeddedDsn = "https://PUBLIC_KEY@reports.example/5";

        private const string DsnVariable = "SEOTOOLS_BUGSINK_DSN";
        /// <summary>
        /// Used as the sdk name, the logger, the client part of X-Sentry-Auth and the User-Agent,
        /// so changing it changes how every event is labelled.
        /// </summary>
        private const string ClientName = "seotools-bugsink";
        private const string ClientVersion = "1.0";

        // Distinct stack traces accepted per session. A broken dependency that throws ten
        // thousand times still occupies one of these slots, so it cannot flood the project.
        private const int SessionEventLimit = 50;

        // Reports held for the background thread; anything beyond this is discarded.
        private const int PendingLimit = 32;

        /// <summary>
        /// Holds the keys of every report admitted this session and is never cleared, so a key is
        /// sent at most once until the add-in is reloaded. It is also the lock object that guards
        /// _sent.
        /// </summary>
        private static readonly HashSet<string> Seen = new HashSet<string>(StringComparer.Ordinal);
        /// <summary>
        /// Bounded to PendingLimit. Enqueue uses TryAdd without a timeout, which returns false at
        /// once when the queue is full, so a capturing thread never waits and the surplus envelope
        /// is simply not queued.
        /// </summary>
        private static readonly BlockingCollection<string> Pending = new BlockingCollection<string>(PendingLimit);
        /// <summary>
        /// Resolved once, on the first Admit. A null Target turns the whole client off, and a later
        /// change to the environment variable is not picked up.
        /// </summary>
        private static readonly Lazy<Target> Endpoint = new Lazy<Target>(ResolveTarget, LazyThreadSafetyMode.ExecutionAndPublication);
        /// <summary>
        /// One client for the whole session; its 15-second timeout bounds how long a single post
        /// can hold up the worker thread.
        /// </summary>
        private static readonly Lazy<HttpClient> Http = new Lazy<HttpClient>(
            () => new HttpClient { Timeout = TimeSpan.FromSeconds(15) },
            LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// _sent counts admitted reports and is touched only under lock(Seen); _workerStarted is a
        /// 0/1 flag flipped by CompareExchange.
        /// </summary>
        private static int _sent;
        private static int _workerStarted;

        // UTC ticks until which the service has asked for no reports (HTTP 429 Retry-After).
        private static long _mutedUntilUtcTicks;

        /// <summary>
        /// Cached on first read by the two properties below.
        /// </summary>
        private static string _release;
        private static string _environment;

        private static string Release { get { return _release ?? (_release = DefaultRelease()); } }
        private static string EnvironmentName { get { return _environment ?? (_environment = DefaultEnvironment()); } }

        /// <summary>
        /// Returns without sending when the exception is null, when the client is off or muted,
        /// when the session limit is reached, or when the same failure was already admitted.
        /// handled ends up only in the mechanism block of the outermost exception.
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
            {
                return;
            }

            try
            {
                // AggregateException buries the real cause, so unwrap it and send the
                // underlying error rather than a permanent "One or more errors occurred.".
                IList<Exception> chain = Unwind(exception);

                // The key is built from the unwound chain, so two AggregateExceptions wrapping the
                // same cause count as one report.
                if (!Admit(DeduplicationKey(chain)))
                {
                    return;
                }

                Enqueue(BuildEvent(level, transaction, userId, tags, extra, chain, null, handled));
            }
            catch (Exception exception1)
            {
                Ignore(exception1);
            }
        }

        /// <summary>
        /// Messages are deduplicated by their exact text. The event carries a message block and no
        /// exception block, and a null or empty message sends nothing.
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
            {
                return;
            }

            try
            {
                // The prefix keeps message keys apart from exception keys, which start with a type
                // name.
                if (!Admit("message:" + message))
                {
                    return;
                }

                Enqueue(BuildEvent(level, transaction, userId, tags, extra, null, message, true));
            }
            catch (Exception exception)
            {
                Ignore(exception);
            }
        }

        // Decides whether a report may be sent at all. Counted before it is queued, so a
        // runaway loop that throws far faster than the worker can post stops at the limit.
        private static bool Admit(string key)
        {
            // Checks run cheapest first and take the lock last. A report refused because the
            // client is off or muted returns before Seen is touched, so its key is not recorded
            // and the same failure can still be sent after the pause.
            if (Endpoint.Value == null)
            {
                return false;
            }

            if (DateTime.UtcNow.Ticks < Interlocked.Read(ref _mutedUntilUtcTicks))
            {
                return false;
            }

            lock (Seen)
            {
                // The limit is tested before the key is added, so once 50 reports are in, even new
                // keys are refused and not recorded.
                if (_sent >= SessionEventLimit)
                {
                    return false;
                }

                if (!Seen.Add(key))
                {
                    return false;
                }

                // The slot and the key are taken here, before queueing. If the queue turns out to
                // be full, the report is dropped but still counts toward the limit, and its key
                // stays seen.
                _sent++;
            }

            return true;
        }

        private static void Enqueue(string envelope)
        {
            // The worker is started before the add, so the first envelope already has a consumer.
            StartWorker();

            Pending.TryAdd(envelope);
        }

        private static void StartWorker()
        {
            // Only the first caller swaps 0 to 1 and creates the thread; every later call returns
            // here, so there is never more than one sender.
            if (Interlocked.CompareExchange(ref _workerStarted, 1, 0) != 0)
            {
                return;
            }

            // Background, so the worker never keeps the process from exiting.
            var thread = new Thread(Drain)
            {
                Name = "Bugsink",
                IsBackground = true,
            };

            thread.Start();
        }

        /// <summary>
        /// Sends queued reports until the queue is closed.
        /// </summary>
        private static void Drain()
        {
            try
            {
                // GetConsumingEnumerable blocks while the queue is empty and removes each envelope
                // as it is yielded, so envelopes go out one at a time, in queue order.
                foreach (string envelope in Pending.GetConsumingEnumerable())
                {
                    Send(envelope);
                }
            }
            catch (Exception exception)
            {
                Ignore(exception);
            }
        }

        /// <summary>
        /// Posts one envelope and looks only at a 429 status. Any other status, and any network or
        /// timeout failure, is dropped without a retry.
        /// </summary>
        private static void Send(string envelope)
        {
            Target target = Endpoint.Value;
            if (target == null)
            {
                return;
            }

            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, target.Url))
                {
                    // The body is UTF-8 with no byte-order mark, which matches the byte length
                    // that Envelope wrote into the item header.
                    request.Content = new StringContent(envelope, new UTF8Encoding(false));
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-sentry-envelope");
                    // The public key from the DSN travels in X-Sentry-Auth.
                    // TryAddWithoutValidation stops HttpClient from rejecting the header's
                    // comma-separated format.
                    request.Headers.TryAddWithoutValidation(
                        "X-Sentry-Auth",
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Sentry sentry_version=7, sentry_client={0}/{1}, sentry_key={2}",
                            ClientName,
                            ClientVersion,
                            target.PublicKey));
                    request.Headers.TryAddWithoutValidation("User-Agent", ClientName + "/" + ClientVersion);

                    // Blocks until the response arrives. This runs on the background worker, so no
                    // capturing thread waits on it.
                    using (HttpResponseMessage response = Http.Value.SendAsync(request).GetAwaiter().GetResult())
                    {
                        // 429 Too Many Requests
                        if ((int)response.StatusCode == 429)
                        {
                            Mute(response);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Reporting a failure must never be another failure.
                Ignore(exception);
            }
        }

        /// <summary>
        /// Turns a 429 into a mute deadline. It uses the Retry-After delta when one is given,
        /// otherwise the time left until the Retry-After date, otherwise 60 seconds, and clamps the
        /// result to 1 to 3600 seconds. For example, Retry-After 120 mutes for two minutes, a date
        /// already past becomes 1 second, and 7200 is cut to one hour.
        /// </summary>
        private static void Mute(HttpResponseMessage response)
        {
            double seconds = 60;

            RetryConditionHeaderValue retry = response.Headers.RetryAfter;
            if (retry != null)
            {
                if (retry.Delta.HasValue)
                {
                    seconds = retry.Delta.Value.TotalSeconds;
                }
                else if (retry.Date.HasValue)
                {
                    seconds = (retry.Date.Value - DateTimeOffset.UtcNow).TotalSeconds;
                }
            }

            if (seconds < 1)
            {
                seconds = 1;
            }

            if (seconds > 3600)
            {
                seconds = 3600;
            }

            // Interlocked.Exchange pairs with Interlocked.Read in Admit, so the 64-bit deadline is
            // never read half-written in a 32-bit process.
            Interlocked.Exchange(ref _mutedUntilUtcTicks, DateTime.UtcNow.AddSeconds(seconds).Ticks);
        }

        /// <summary>
        /// Writes one event as JSON and wraps it in an envelope; the callers pass either a chain or
        /// a message. Optional fields such as transaction, user, tags and extra are left out
        /// entirely when empty rather than written as null.
        /// </summary>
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
            // The same id is passed to Envelope for the envelope header.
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

            // Tag values are cut to 200 characters and extra values to 8000.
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
                // Sentry wants the innermost cause first and the outermost exception last.
                json.Name("exception").StartObject();
                json.Name("values").StartArray();
                // chain[0] is the outermost exception, so the loop walks backwards and only the
                // last object written carries the mechanism block.
                for (int i = chain.Count - 1; i >= 0; i--)
                {
                    WriteException(json, chain[i], handled, i == 0);
                }
                json.EndArray();
                json.EndObject();
            }

            json.EndObject();
            return Envelope(eventId, json.ToString());
        }

        /// <summary>
        /// Pairs with an empty key or a null value are dropped first. If none remain, the property
        /// is left out rather than written as an empty object. Duplicate keys are written as they
        /// come, each as its own property.
        /// </summary>
        private static void WritePairs(JsonWriter json, string name, IEnumerable<KeyValuePair<string, string>> pairs, int limit)
        {
            if (pairs == null)
            {
                return;
            }

            List<KeyValuePair<string, string>> written = pairs
                .Where(e => !string.IsNullOrEmpty(e.Key) && e.Value != null)
                .ToList();

            if (written.Count == 0)
            {
                return;
            }

            json.Name(name).StartObject();
            foreach (KeyValuePair<string, string> pair in written)
            {
                json.Name(pair.Key).Value(Truncate(pair.Value, limit));
            }
            json.EndObject();
        }

        private static void WriteException(JsonWriter json, Exception exception, bool handled, bool outermost)
        {
            // type is written as the short type name and module as its namespace; the message is
            // cut to 4000 characters.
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

            IList<StackFrame> frames = Frames(exception);
            if (frames.Count > 0)
            {
                // Sentry orders frames oldest-first, which is the reverse of .NET's order.
                json.Name("stacktrace").StartObject();
                json.Name("frames").StartArray();
                foreach (StackFrame frame in frames)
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
            // A frame without a method is written as (unknown). A method without a declaring type
            // is written by its bare name, with no module, package or in_app. File and line appear
            // only when the runtime can find them, since Frames asked StackTrace for file
            // information.
            MethodBase method = frame.GetMethod();
            Type declaring = method == null ? null : method.DeclaringType;
            string module = declaring == null ? null : declaring.FullName;
            string package = declaring == null ? null : declaring.Assembly.GetName().Name;

            json.StartObject();

            // Frames from the add-in's own assemblies are marked in_app.
            json.Name("function").Value(method == null
                ? "(unknown)"
                : (module == null ? method.Name : module + "." + method.Name));

            if (module != null)
            {
                json.Name("module").Value(module);
            }

            if (package != null)
            {
                json.Name("package").Value(package);
                json.Name("in_app").Value(package.StartsWith("SeoTools", StringComparison.Ordinal));
            }

            string file = frame.GetFileName();
            if (!string.IsNullOrEmpty(file))
            {
                json.Name("filename").Value(file);

                int line = frame.GetFileLineNumber();
                if (line > 0)
                {
                    json.Name("lineno").Value(line);
                }
            }

            json.EndObject();
        }

        private static string Envelope(string eventId, string payload)
        {
            // Builds the three newline-separated lines of an envelope: header, item header and
            // event. length is the payload's UTF-8 byte count, not its character count, so one é
            // in a message adds two bytes.
            int size = Encoding.UTF8.GetByteCount(payload);

            var header = new JsonWriter();
            header.StartObject();
            header.Name("event_id").Value(eventId);
            header.Name("sent_at").Value(Timestamp(DateTime.UtcNow));
            header.EndObject();

            var item = new JsonWriter();
            item.StartObject();
            item.Name("type").Value("event");
            item.Name("content_type").Value("application/json");
            item.Name("length").Value(size);
            item.EndObject();

            // The concatenation calls JsonWriter.ToString on header and item.
            return header + "\n" + item + "\n" + payload + "\n";
        }

        /// <summary>
        /// Outermost exception first, followed by its inner exceptions. AggregateException
        /// hides what actually went wrong (Task.Wait only ever raises the wrapper), and a
        /// ReflectionTypeLoadException says nothing about the type that failed to load
        /// without its LoaderExceptions.
        /// </summary>
        private static IList<Exception> Unwind(Exception exception)
        {
            var chain = new List<Exception>();

            var aggregate = exception as AggregateException;
            if (aggregate != null)
            {
                AggregateException flattened = aggregate.Flatten();
                // Flatten merges nested aggregates. A single leaf cause replaces the wrapper.
                // Several causes keep the flattened aggregate, and the loop below then follows
                // only its InnerException, which is the first cause.
                exception = flattened.InnerExceptions.Count == 1 ? flattened.InnerExceptions[0] : flattened;
            }

            // Stops at ten exceptions, which also bounds a very deep InnerException chain.
            while (exception != null && chain.Count < 10)
            {
                chain.Add(exception);
                exception = exception.InnerException;
            }

            // Only the first ReflectionTypeLoadException is expanded. Its loader exceptions are
            // appended after the chain, skipping nulls and repeats of the same type and message,
            // and the total stays within ten entries.
            var load = chain.OfType<ReflectionTypeLoadException>().FirstOrDefault();
            if (load != null && load.LoaderExceptions != null)
            {
                var seen = new HashSet<string>(StringComparer.Ordinal);
                foreach (Exception loader in load.LoaderExceptions)
                {
                    if (loader == null || chain.Count >= 10)
                    {
                        continue;
                    }

                    if (!seen.Add(loader.GetType().FullName + "|" + loader.Message))
                    {
                        continue;
                    }

                    chain.Add(loader);
                }
            }

            return chain;
        }

        /// <summary>
        /// Any failure yields an empty list, so both event building and deduplication carry on
        /// without frames.
        /// </summary>
        private static IList<StackFrame> Frames(Exception exception)
        {
            try
            {
                var trace = new StackTrace(exception, true);
                StackFrame[] frames = trace.GetFrames();

                if (frames == null)
                {
                    return new StackFrame[0];
                }

                // .NET lists the crash site first; Sentry wants it last.
                return Enumerable.Reverse(frames).ToList();
            }
            catch (Exception exception1)
            {
                Ignore(exception1);
                return new StackFrame[0];
            }
        }

        /// <summary>
        /// Keys a report by the types and messages of its exceptions and by the method that
        /// raised the outermost one, so a failure that repeats thousands of times is sent once.
        /// </summary>
        private static string DeduplicationKey(IList<Exception> chain)
        {
            // Example: an InvalidOperationException with message Bad state, raised in a method
            // Run, gives System.InvalidOperationException|Bad state| followed by Run's declaring
            // type and .Run.
            var key = new StringBuilder();

            foreach (Exception exception in chain)
            {
                key.Append(exception.GetType().FullName).Append('|').Append(exception.Message).Append('|');
            }

            IList<StackFrame> frames = Frames(chain[0]);
            if (frames.Count > 0)
            {
                // After the reversal in Frames, the last frame is the place where the outermost
                // exception was thrown.
                MethodBase method = frames[frames.Count - 1].GetMethod();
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
                string dsn = Environment.GetEnvironmentVariable(DsnVariable);
                if (string.IsNullOrWhiteSpace(dsn))
                {
                    dsn = EmbeddedDsn;
                }

                if (string.IsNullOrWhiteSpace(dsn))
                {
                    return null;
                }

                var uri = new Uri(dsn.Trim());
                string key = uri.UserInfo;
                if (string.IsNullOrEmpty(key))
                {
                    return null;
                }

                key = key.Split(':')[0];

                // Sentry reports sit under the project id: https://host/api/<id>/envelope/
                string path = uri.AbsolutePath.Trim('/');
                if (path.Length == 0)
                {
                    return null;
                }

                int slash = path.LastIndexOf('/');
                string project = slash < 0 ? path : path.Substring(slash + 1);
                string prefix = slash < 0 ? string.Empty : path.Substring(0, slash) + "/";

                if (project.Length == 0)
                {
                    return null;
                }

                // The port is written only when it is not the default port for the scheme.
                string host = uri.IsDefaultPort
                    ? uri.Host
                    : uri.Host + ":" + uri.Port.ToString(CultureInfo.InvariantCulture);

                return new Target
                {
                    Url = uri.Scheme + "://" + host + "/" + prefix + "api/" + project + "/envelope/",
                    PublicKey = key,
                };
            }
            catch (Exception exception)
            {
                Ignore(exception);
                return null;
            }
        }

        private static string DefaultRelease()
        {
            try
            {
                AssemblyName name = typeof(Bugsink).Assembly.GetName();
                // The release is the assembly name and version joined by @; a missing version
                // leaves nothing after the @.
                return name.Name + "@" + (name.Version == null ? string.Empty : name.Version.ToString());
            }
            catch (Exception exception)
            {
                Ignore(exception);
                return "unknown";
            }
        }

        private static string DefaultEnvironment()
        {
            // Always "production", even in a Debug build. SEOTOOLS_BUGSINK_DSN redirects
            // reports elsewhere when needed.
            return "production";
        }

        private static string LevelName(BugsinkLevel level)
        {
            // Every level not listed, Error included, is sent as error.
            switch (level)
            {
                case BugsinkLevel.Info: return "info";
                case BugsinkLevel.Warning: return "warning";
                case BugsinkLevel.Fatal: return "fatal";
                default: return "error";
            }
        }

        private static string Timestamp(DateTime utc)
        {
            // Round-trip format; a DateTime of kind Utc ends in Z.
            return utc.ToString("o", CultureInfo.InvariantCulture);
        }

        private static string Truncate(string value, int max)
        {
            // Null is passed through, so Value writes it as JSON null.
            if (value == null)
            {
                return null;
            }

            return value.Length <= max ? value : value.Substring(0, max);
        }

        // The client itself must never throw into the caller, so this is deliberately empty;
        // the reporter cannot be reported on.
        private static void Ignore(Exception exception)
        {
        }

        /// <summary>
        /// Produced only by ResolveTarget, which always sets both fields together.
        /// </summary>
        private sealed class Target
        {
            public string Url;
            public string PublicKey;
        }

        /// <summary>
        /// Just enough JSON output for a Sentry event: objects, arrays, strings, numbers and
        /// booleans.
        /// </summary>
        private sealed class JsonWriter
        {
            /// <summary>
            /// _comma means the next item needs a leading comma, and _named means a property name
            /// was just written, so the next item is its value. Callers must pair Start and End
            /// calls and write Name before each object member; nothing checks this.
            /// </summary>
            private readonly StringBuilder _sb = new StringBuilder(1024);
            private bool _comma;
            private bool _named;

            public JsonWriter Name(string name)
            {
                Separate();
                WriteString(name);
                _sb.Append(':');
                _named = true;
                return this;
            }

            /// <summary>
            /// Separate runs before the brace so the object is comma-separated from a previous
            /// sibling; _comma is then cleared so its first member has no comma.
            /// </summary>
            public JsonWriter StartObject()
            {
                Separate();
                _sb.Append('{');
                _comma = false;
                return this;
            }

            /// <summary>
            /// There is no Separate here. Setting _comma makes the next sibling after this object
            /// start with a comma.
            /// </summary>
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
                {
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

            /// <summary>
            /// Example: StartObject, Name("a"), Value("x"), Name("b"), Value(1), EndObject writes
            /// {"a":"x","b":1}.
            /// </summary>
            private void Separate()
            {
                // The value of a property sits directly after its name: no comma between them.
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
                foreach (char c in value)
                {
                    switch (c)
                    {
                        case '"': _sb.Append("\\\""); break;
                        case '\\': _sb.Append("\\\\"); break;
                        case '\b': _sb.Append("\\b"); break;
                        case '\f': _sb.Append("\\f"); break;
                        case '\n': _sb.Append("\\n"); break;
                        case '\r': _sb.Append("\\r"); break;
                        case '\t': _sb.Append("\\t"); break;
                        default:
                            // Other control characters get a four-digit hex escape. Everything
                            // from a space upward, including non-ASCII, is written as is.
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
