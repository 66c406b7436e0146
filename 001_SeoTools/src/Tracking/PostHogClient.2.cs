using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using SeoTools.Utils;

namespace SeoTools.Tracking
{
    /// <summary>
    /// Sends events to PostHog using the batch endpoint.
    ///
    /// - A background worker collects queued events and sends them in batches,
    ///   at least once per flush interval.
    /// - 429 and Retry-After are honoured: a 429 mutes sending for as long as the
    ///   server asked and the queue is left to grow.
    /// - A failed send is retried once and then dropped. A full queue drops the
    ///   incoming event rather than blocking the add-in.
    /// </summary>
    internal sealed class PostHogClient : IDisposable
    {
        /// <summary>
        /// Caps are in UTF-16 characters, applied by Truncate before an event is queued.
        /// </summary>
        private const int MaxPropertyLength = 512;
        private const int MaxEventNameLength = 200;

        private readonly string _apiKey;
        private readonly string _batchUrl;
        private readonly int _maxBatchSize;
        private readonly TimeSpan _flushInterval;
        private readonly TimeSpan _shutdownBudget;
        private readonly BlockingCollection<PostHogEvent> _queue;
        private readonly Thread _worker;
        private readonly Lazy<HttpClient> _http;

        private volatile bool _disabled;
        /// <summary>
        /// Holds DateTime ticks in UTC and is read and written through Interlocked, because a long
        /// is not atomic on 32-bit processes.
        /// </summary>
        private long _mutedUntilUtcTicks;
        private int _consecutiveFailures;
        private volatile bool _disposed;

        public PostHogClient(string apiKey, string host, TimeSpan? flushInterval = null,
            int maxBatchSize = 20, int maxQueueLength = 500, TimeSpan? requestTimeout = null,
            TimeSpan? shutdownBudget = null)
        {
            _apiKey = apiKey;
            _batchUrl = host.TrimEnd('/') + "/batch/";
            _maxBatchSize = maxBatchSize;
            _flushInterval = flushInterval ?? TimeSpan.FromSeconds(30);
            _shutdownBudget = shutdownBudget ?? TimeSpan.FromSeconds(2);
            // Bounded at maxQueueLength, so TryAdd fails rather than blocks when sending falls
            // behind.
            _queue = new BlockingCollection<PostHogEvent>(maxQueueLength);

            var timeout = requestTimeout ?? TimeSpan.FromSeconds(10);
            // Lazy, so no HttpClient or proxy lookup happens until the first batch is actually
            // sent.
            _http = new Lazy<HttpClient>(() => new HttpClient(new HttpClientHandler
                {
                    Proxy = ProxyFactory.Resolve(),
                    UseProxy = true
                })
                { Timeout = timeout });

            // A background thread, so an exiting host is never held up by us.
            _worker = new Thread(Drain) { Name = "PostHog", IsBackground = true };
            _worker.Start();
        }

        /// <summary>
        /// Adds an event to the queue and returns at once. Never blocks the
        /// caller, never throws, and does nothing once the destination has been
        /// disabled or the queue is full.
        /// </summary>
        public void Enqueue(PostHogEvent item)
        {
            if (_disabled || _disposed || item == null)
            {
                return;
            }

            try
            {
                Truncate(item);
                // The result is ignored, so a full queue or one already completed by Dispose drops
                // the event silently.
                _queue.TryAdd(item);
            }
            catch (Exception e)
            {
                Ignore(e);
            }
        }

        private void Drain()
        {
            var batch = new List<PostHogEvent>(_maxBatchSize);

            try
            {
                while (!_queue.IsCompleted)
                {
                    // The flush deadline is set when collection starts, so a partial batch waits
                    // at most one flush interval.
                    DateTime deadline = DateTime.UtcNow + _flushInterval;

                    while (batch.Count < _maxBatchSize)
                    {
                        TimeSpan wait = deadline - DateTime.UtcNow;
                        // The timed TryTake also ends once Dispose completes an empty queue,
                        // letting the outer loop see IsCompleted and exit.
                        if (wait <= TimeSpan.Zero || !_queue.TryTake(out var item, wait))
                        {
                            break;
                        }

                        batch.Add(item);
                    }

                    if (batch.Count == 0)
                    {
                        continue;
                    }

                    if (Muted())
                    {
                        // Hold the events rather than send through a mute.
                        WaitOutMute();
                        if (_disposed)
                        {
                            return;
                        }

                        // The batch is not cleared, so it is retried after the mute and keeps its
                        // place. Meanwhile new events pile up in the queue.
                        continue;
                    }

                    Send(batch);
                    // The batch is cleared after any outcome, so events are sent at most twice,
                    // and a rejected or muted batch is lost.
                    batch.Clear();

                    if (_disabled)
                    {
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Ignore(e);
            }
        }

        private void Send(List<PostHogEvent> batch)
        {
            string json;

            try
            {
                json = JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "api_key", _apiKey },
                    { "batch", batch }
                });
            }
            catch (Exception e)
            {
                Ignore(e);
                return;
            }

            // Two attempts, 2 seconds apart. Only exceptions and 5xx responses reach the second
            // attempt.
            for (int attempt = 0; attempt < 2; attempt++)
            {
                try
                {
                    using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _batchUrl))
                    {
                        request.Content = content;
                        request.Headers.TryAddWithoutValidation("User-Agent",
                            SeoToolsFunctions.SeoToolsUserAgent());

                        // This blocks the worker thread on purpose, which keeps sends in order and
                        // avoids overlapping batches.
                        using (HttpResponseMessage response = _http.Value.SendAsync(request).GetAwaiter().GetResult())
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                // A success resets the failure count, so backoff starts over from
                                // nothing.
                                Interlocked.Exchange(ref _consecutiveFailures, 0);
                                return;
                            }

                            int status = (int)response.StatusCode;

                            if (status == 401 || status == 403)
                            {
                                // The key was refused. Retrying will not change its
                                // mind, so stop for the rest of the session.
                                Disable();
                                return;
                            }

                            if (status == 429)
                            {
                                // A 429 mutes without counting as a failure, so it never raises
                                // the Fail backoff.
                                Mute(response.Headers.RetryAfter);
                                return;
                            }

                            if (status >= 400 && status < 500)
                            {
                                // A malformed batch is not improved by resending it.
                                return;
                            }

                            // A 5xx falls through, to the retry and then to Fail.
                        }
                    }
                }
                catch (Exception e)
                {
                    Ignore(e);
                }

                if (attempt == 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(2));
                }
            }

            Fail();
        }

        /// <summary>
        /// Counts consecutive failures and, from the third on, waits longer before
        /// trying again - 1 minute, then 5, then 25, capped at an hour.
        /// </summary>
        private void Fail()
        {
            // Failures 1 and 2 are free. From the 3rd the mute is 5^(n-3) minutes: 3rd gives 1,
            // 4th gives 5, 5th gives 25, 6th and on give 60.
            int failures = Interlocked.Increment(ref _consecutiveFailures);

            if (failures < 3)
            {
                return;
            }

            double minutes = Math.Min(60, Math.Pow(5, failures - 3));
            MuteFor(TimeSpan.FromMinutes(minutes));
        }

        private void Mute(System.Net.Http.Headers.RetryConditionHeaderValue retryAfter)
        {
            TimeSpan delay = TimeSpan.FromSeconds(60);

            if (retryAfter != null)
            {
                if (retryAfter.Delta.HasValue)
                {
                    delay = retryAfter.Delta.Value;
                }
                else if (retryAfter.Date.HasValue)
                {
                    // A Retry-After date in the past gives a negative delay, and the clamp below
                    // raises it to 1 second.
                    delay = retryAfter.Date.Value - DateTimeOffset.UtcNow;
                }
            }

            if (delay < TimeSpan.FromSeconds(1))
            {
                delay = TimeSpan.FromSeconds(1);
            }

            if (delay > TimeSpan.FromHours(1))
            {
                delay = TimeSpan.FromHours(1);
            }

            MuteFor(delay);
        }

        private void MuteFor(TimeSpan delay)
        {
            // Overwrites any earlier mute, even a longer one still running.
            Interlocked.Exchange(ref _mutedUntilUtcTicks, (DateTime.UtcNow + delay).Ticks);
        }

        private bool Muted()
        {
            return DateTime.UtcNow.Ticks < Interlocked.Read(ref _mutedUntilUtcTicks);
        }

        private void WaitOutMute()
        {
            // The end time is read once, so a mute set during the wait does not extend it.
            var until = new DateTime(Interlocked.Read(ref _mutedUntilUtcTicks), DateTimeKind.Utc);

            while (!_disposed && !_disabled)
            {
                TimeSpan remaining = until - DateTime.UtcNow;
                if (remaining <= TimeSpan.Zero)
                {
                    return;
                }

                // Sleeps in steps of at most a second, so Dispose or Disable is noticed within
                // about a second.
                Thread.Sleep(remaining < MuteCheckInterval ? remaining : MuteCheckInterval);
            }
        }

        private void Disable()
        {
            _disabled = true;

            // Empties the queue. Later Enqueue calls return early, and Drain exits after the
            // current send.
            while (_queue.TryTake(out _))
            {
                // Nothing here will ever be sent, so do not let it sit.
            }
        }

        /// <summary>
        /// Caps property lengths and the event name, so that a single oversized
        /// value does not get a request rejected whole.
        /// </summary>
        private static void Truncate(PostHogEvent item)
        {
            if (item.Name != null && item.Name.Length > MaxEventNameLength)
            {
                item.Name = item.Name.Substring(0, MaxEventNameLength);
            }

            if (item.Properties == null)
            {
                return;
            }

            List<string> keys = null;

            foreach (KeyValuePair<string, object> pair in item.Properties)
            {
                // Only string values are trimmed. Values of other types pass through unchanged,
                // whatever their size.
                if (pair.Value is string text && text.Length > MaxPropertyLength)
                {
                    (keys ?? (keys = new List<string>())).Add(pair.Key);
                }
            }

            if (keys == null)
            {
                return;
            }

            // Changes happen after the loop, because changing a dictionary while enumerating it
            // throws.
            foreach (string key in keys)
            {
                item.Properties[key] = ((string)item.Properties[key]).Substring(0, MaxPropertyLength);
            }
        }

        /// <remarks>
        /// Throwing across a COM boundary into Excel is the one outcome this must
        /// never have, so failures are swallowed deliberately.
        /// </remarks>
        private static void Ignore(Exception e)
        {
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // The flag is set before CompleteAdding, so Enqueue stops adding and WaitOutMute stops
            // waiting.
            _disposed = true;

            try
            {
                _queue.CompleteAdding();

                // Bounded, and the worker is a background thread, so an exiting
                // host is not held up for long.
                if (_worker.Join(_shutdownBudget) && _http.IsValueCreated) _http.Value.Dispose();
            }
            catch (Exception e)
            {
                Ignore(e);
            }
        }

        private static readonly TimeSpan MuteCheckInterval = TimeSpan.FromSeconds(1);
    }

    internal sealed class PostHogEvent
    {
        [JsonProperty("event")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public Dictionary<string, object> Properties { get; set; }

        /// <remarks>
        /// Recorded when the event is created, not when it is sent.
        /// </remarks>
        [JsonProperty("timestamp")]
        public string Timestamp { get; set; } =
            DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
    }
}
