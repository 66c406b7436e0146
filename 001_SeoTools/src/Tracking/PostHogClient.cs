/*
 * Enqueue shortens oversized names and string properties, then offers the event to a bounded
 * queue. If the queue is full or already completed, the event is dropped. One worker thread fills
 * a batch until it reaches the size limit or the flush interval has passed, then serialises the
 * batch with the API key and posts it. The worker and the sending code share the disabled flag, a
 * mute deadline stored as ticks and a count of consecutive failures. Dispose completes the queue
 * first and only then waits for the worker, so the worker can leave its loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using SeoTools.Utils;

namespace SeoTools.Tracking
{
    /// <summary>
    /// Fire and forget PostHog batch sender. Enqueue never blocks and never throws.
    /// A single background thread batches events and POSTs them; transient failures are
    /// backed off, 401 or 403 permanently disables reporting.
    /// </summary>
    internal sealed class PostHogClient : IDisposable
    {
        /// <summary>
        /// WaitOutMute sleeps in steps no longer than this, so dispose or disable is noticed within
        /// about a second.
        /// </summary>
        private static readonly TimeSpan MuteCheckInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// String property values longer than this are cut to this length.
        /// </summary>
        private const int MaxPropertyLength = 512;
        private const int MaxEventNameLength = 200;

        private readonly string _apiKey;
        private readonly string _batchUrl;
        private readonly int _maxBatchSize;
        private readonly TimeSpan _flushInterval;
        private readonly TimeSpan _shutdownBudget;
        /// <summary>
        /// The queue's capacity is maxQueueLength. TryAdd without a timeout returns false at once
        /// when the queue is full and throws once adding has been completed; Enqueue absorbs both
        /// cases.
        /// </summary>
        private readonly BlockingCollection<PostHogEvent> _queue;
        private readonly Thread _worker;
        /// <summary>
        /// Lazy creation means the proxy is resolved and the HttpClient built only when the first
        /// batch is sent.
        /// </summary>
        private readonly Lazy<HttpClient> _http;

        private volatile bool _disabled;
        /// <summary>
        /// The deadline is kept as a long of ticks so Interlocked can read and write it atomically,
        /// even in a 32-bit process.
        /// </summary>
        private long _mutedUntilUtcTicks;
        private int _consecutiveFailures;
        private volatile bool _disposed;

        public PostHogClient(
            string apiKey,
            string host,
            TimeSpan? flushInterval = null,
            int maxBatchSize = 20,
            int maxQueueLength = 500,
            TimeSpan? requestTimeout = null,
            TimeSpan? shutdownBudget = null)
        {
            _apiKey = apiKey;
            // All trailing slashes are trimmed first, so a host written with or without a final
            // slash yields exactly one slash before batch/.
            _batchUrl = host.TrimEnd('/') + "/batch/";
            _maxBatchSize = maxBatchSize;
            _flushInterval = flushInterval ?? TimeSpan.FromSeconds(30);
            _shutdownBudget = shutdownBudget ?? TimeSpan.FromSeconds(2);
            _queue = new BlockingCollection<PostHogEvent>(maxQueueLength);

            var timeout = requestTimeout ?? TimeSpan.FromSeconds(10);
            _http = new Lazy<HttpClient>(() => new HttpClient(new HttpClientHandler
            {
                Proxy = ProxyFactory.Resolve(),
                UseProxy = true
            }) { Timeout = timeout });

            // As a background thread, the worker does not keep the process alive on shutdown.
            _worker = new Thread(Drain) { Name = "PostHog", IsBackground = true };
            _worker.Start();
        }

        public void Enqueue(PostHogEvent item)
        {
            if (_disabled || _disposed || item == null) return;
            try
            {
                Truncate(item);
                _queue.TryAdd(item);
            }
            catch (Exception exception)
            {
                Ignore(exception);
            }
        }

        private void Drain()
        {
            var batch = new List<PostHogEvent>(_maxBatchSize);
            try
            {
                // The loop ends only after CompleteAdding has been called and every queued event
                // has been taken.
                while (!_queue.IsCompleted)
                {
                    // Each round ends as soon as it holds _maxBatchSize events or the flush
                    // interval has passed. With the defaults, that is 20 events or 30 seconds.
                    // After completion with an empty queue, TryTake returns false at once.
                    var deadline = DateTime.UtcNow + _flushInterval;
                    while (batch.Count < _maxBatchSize)
                    {
                        var remaining = deadline - DateTime.UtcNow;
                        if (remaining <= TimeSpan.Zero) break;
                        if (!_queue.TryTake(out var next, remaining)) break;
                        batch.Add(next);
                    }

                    // A round that collected nothing starts over with a fresh deadline.
                    if (batch.Count == 0) continue;
                    // While muted, the batch is kept; after the wait, the next round adds to it up
                    // to the size limit.
                    if (Muted())
                    {
                        // During dispose the mute is not waited out, so the held events are dropped.
                        if (_disposed) return;
                        WaitOutMute();
                        continue;
                    }
                    Send(batch);
                    // The batch is cleared whatever Send did, so events from a failed send are not
                    // retried in a later round.
                    batch.Clear();
                    // After a 401 or 403, the worker thread stops for good.
                    if (_disabled) return;
                }
            }
            catch (Exception exception)
            {
                Ignore(exception);
            }
        }

        private void Send(List<PostHogEvent> batch)
        {
            string json;
            try
            {
                // The body is an object with api_key and batch, where batch is the array of
                // events. If serialisation fails, the batch is dropped without counting a failure.
                json = JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    ["api_key"] = _apiKey,
                    ["batch"] = batch
                });
            }
            catch (Exception exception)
            {
                Ignore(exception);
                return;
            }

            // original attempt plus one retry for connect level failures and 5xx
            for (var attempt = 0; attempt < 2; attempt++)
            {
                try
                {
                    using (var body = new StringContent(json, System.Text.Encoding.UTF8, "application/json"))
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _batchUrl))
                    {
                        request.Content = body;
                        request.Headers.TryAddWithoutValidation("User-Agent", SeoToolsFunctions.SeoToolsUserAgent());
                        // Waiting synchronously is acceptable here because only the dedicated
                        // worker thread calls Send. A timeout or network error arrives as an
                        // exception and counts as a failed attempt.
                        using (var response = _http.Value.SendAsync(request).GetAwaiter().GetResult())
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                // One success clears the failure streak, so the backoff in Fail
                                // starts again from zero.
                                Interlocked.Exchange(ref _consecutiveFailures, 0);
                                return;
                            }

                            var status = (int)response.StatusCode;
                            if (status == 401 || status == 403)
                            {
                                Disable();
                                return;
                            }
                            // A 429 response mutes sending for the server's requested time without
                            // adding to the failure streak.
                            if (status == 429)
                            {
                                Mute(response.Headers.RetryAfter);
                                return;
                            }
                            // Any other 4xx drops the batch with no retry and no failure count. A
                            // 5xx or other non-success status falls through to the retry.
                            if (status >= 400 && status < 500) return;
                        }
                    }
                }
                catch (Exception exception)
                {
                    Ignore(exception);
                }

                // The two-second pause happens only between the first and second attempts.
                if (attempt == 0) Thread.Sleep(TimeSpan.FromSeconds(2));
            }

            // This is reached only when both attempts ended in an exception or a status that none
            // of the branches above handled.
            Fail();
        }

        /// <summary>
        /// The first two failures in a row do not mute. After that the mute lasts 5^(failures-3)
        /// minutes, capped at 60: the third failure gives 1, the fourth 5, the fifth 25, and the
        /// sixth onward 60.
        /// </summary>
        private void Fail()
        {
            var failures = Interlocked.Increment(ref _consecutiveFailures);
            if (failures < 3) return;

            var minutes = Math.Min(60, Math.Pow(5, failures - 3));
            MuteFor(TimeSpan.FromMinutes(minutes));
        }

        /// <summary>
        /// Uses the Retry-After seconds, or else its date minus now, with 60 seconds when the
        /// header is absent. The result is clamped to between 1 second and 1 hour, so a past date
        /// or 0 becomes 1 second and 7200 seconds becomes 1 hour.
        /// </summary>
        private void Mute(System.Net.Http.Headers.RetryConditionHeaderValue retryAfter)
        {
            var delay = TimeSpan.FromSeconds(60);
            if (retryAfter != null)
            {
                if (retryAfter.Delta.HasValue) delay = retryAfter.Delta.Value;
                else if (retryAfter.Date.HasValue) delay = retryAfter.Date.Value - DateTimeOffset.UtcNow;
            }
            if (delay < TimeSpan.FromSeconds(1)) delay = TimeSpan.FromSeconds(1);
            if (delay > TimeSpan.FromHours(1)) delay = TimeSpan.FromHours(1);
            MuteFor(delay);
        }

        private void MuteFor(TimeSpan delay)
        {
            Interlocked.Exchange(ref _mutedUntilUtcTicks, (DateTime.UtcNow + delay).Ticks);
        }

        private bool Muted()
        {
            return DateTime.UtcNow.Ticks < Interlocked.Read(ref _mutedUntilUtcTicks);
        }

        // sleeps the mute out in short steps, also wakes on dispose and disable
        private void WaitOutMute()
        {
            // The deadline is read once. A later extension is picked up when Drain checks Muted
            // again on its next round.
            var until = new DateTime(Interlocked.Read(ref _mutedUntilUtcTicks), DateTimeKind.Utc);
            while (!_disposed && !_disabled)
            {
                var remaining = until - DateTime.UtcNow;
                if (remaining <= TimeSpan.Zero) return;
                Thread.Sleep(remaining < MuteCheckInterval ? remaining : MuteCheckInterval);
            }
        }

        /// <summary>
        /// Emptying the queue discards pending events. Enqueue checks the flag, so no new events
        /// are accepted.
        /// </summary>
        private void Disable()
        {
            _disabled = true;
            while (_queue.TryTake(out _)) { }
        }

        /// <summary>
        /// Over-long keys are collected first and rewritten afterwards, because assigning
        /// dictionary values during foreach would invalidate the enumerator.
        /// </summary>
        private static void Truncate(PostHogEvent item)
        {
            if (item.Name != null && item.Name.Length > MaxEventNameLength)
                item.Name = item.Name.Substring(0, MaxEventNameLength);

            if (item.Properties == null) return;
            List<string> keys = null;
            foreach (var pair in item.Properties)
            {
                var text = pair.Value as string;
                if (text != null && text.Length > MaxPropertyLength)
                {
                    if (keys == null) keys = new List<string>();
                    keys.Add(pair.Key);
                }
            }
            if (keys == null) return;
            foreach (var key in keys)
                item.Properties[key] = ((string)item.Properties[key]).Substring(0, MaxPropertyLength);
        }

        /// <summary>
        /// Ignore does nothing: every exception passed to it is dropped, so reporting never affects
        /// the caller.
        /// </summary>
        private static void Ignore(Exception e) { }

        public void Dispose()
        {
            if (_disposed) return;
            // Setting the flag first makes Enqueue stop accepting events and makes WaitOutMute
            // return.
            _disposed = true;
            try
            {
                _queue.CompleteAdding();
                // Join waits no longer than the shutdown budget, 2 seconds by default, for the
                // worker to send what it holds. A worker still busy after that is left running as
                // a background thread.
                if (_worker.Join(_shutdownBudget) && _http.IsValueCreated) _http.Value.Dispose();
            }
            catch (Exception exception)
            {
                Ignore(exception);
            }
        }
    }
}
