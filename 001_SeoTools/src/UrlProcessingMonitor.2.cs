using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace SeoTools
{
    /// <summary>
    /// Tracks the keys of fetches in progress; add, remove and find take MonitorLock.
    /// </summary>
    internal class UrlProcessingMonitor
    {
        public static int UrlCount
        {
            get { return UrlList.Count; }
        }

        /// <summary>
        /// Returns null when nothing is tracked, the sole key when one is, url itself when tracked,
        /// else a random tracked key.
        /// </summary>
        internal static string FindUrl(string url)
        {
            lock (MonitorLock)
            {
                if (UrlCount == 0) return null;
                if (UrlCount == 1) return UrlList[0];
                if (UrlList.Contains(url)) return url;
                try
                {
                    string value;
                    do
                    {
                        value = UrlList[Rand.Next(0, UrlCount)];
                    } while (value == url);

                    return value;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// Returns false only once master cancellation is requested. A key already tracked opens no
        /// second popup. The popup shows value when given, else key.
        /// </summary>
        internal static bool AddUrl(string key, string value)
        {
            lock (MonitorLock)
            {
                if (SeoToolsFunctions.MasterCancellationTokenSource.IsCancellationRequested)
                    return false;
                if (!UrlList.Contains(key))
                {
                    UrlList.Add(key);
                    if (!string.IsNullOrEmpty(value))
                        key = value;
                    PopupManager.BeginPopupSession(key);
                }
                return true;
            }

        }

        /// <summary>
        /// Unknown keys are ignored; the event fires only when the last key leaves, meaning every
        /// tracked fetch has finished.
        /// </summary>
        internal static void RemoveUrl(string key)
        {
            lock (MonitorLock)
            {
                if (UrlList.Contains(key))
                {
                    UrlList.Remove(key);
                    if(UrlList.Count == 0)
                        OnProcessingChanged();
                }
            }
        }

        static readonly Random Rand = new Random();

        static readonly object MonitorLock = new object();
        private static readonly List<string> UrlList;

        private static EventHandler _propertyChanged;


        static UrlProcessingMonitor()
        {
            UrlList = new List<string>();
        }

        public static event EventHandler UrlsChanged
        {
            // If another thread swapped the delegate between read and exchange, retry with the new
            // one so no subscriber is lost.
            add
            {
                EventHandler evtReference;
                EventHandler obtainedEvent = _propertyChanged;
                do
                {
                    evtReference = obtainedEvent;
                    var combined = (EventHandler)Delegate.Combine(evtReference, value);
                    obtainedEvent =
                        Interlocked.CompareExchange(ref _propertyChanged, combined, evtReference);
                }
                while (!ReferenceEquals(obtainedEvent, evtReference));
            }
            remove
            {
                EventHandler evtReference;
                EventHandler obtainedEvent = _propertyChanged;
                do
                {
                    evtReference = obtainedEvent;
                    var combined = (EventHandler)Delegate.Remove(evtReference, value);
                    obtainedEvent =
                        Interlocked.CompareExchange(ref _propertyChanged, combined, evtReference);
                }
                while (!ReferenceEquals(obtainedEvent, evtReference));
            }
        }

        /// <summary>
        /// Sender is null since the class is static; the name passed is the caller's, here
        /// "RemoveUrl".
        /// </summary>
        private static void OnProcessingChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            _propertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class UrlProcessingMonitorExtensions
    {
        public static async System.Threading.Tasks.Task<T> RunTaskAndEnqueueKey<T>(this Func<System.Threading.Tasks.Task<T>> valueFactory, string key, bool HasRequestBody, CancellationToken ct, bool hideStatusBar, Action<System.Threading.Tasks.Task<T>> continuationTask = null)
        {
            if (ct.IsCancellationRequested)
                ct.ThrowIfCancellationRequested();
            // Thread-safe Lazy runs valueFactory at most once.
            var lazy = new Lazy<System.Threading.Tasks.Task<T>>(valueFactory, true);
            var value = string.Empty;
            // A request with a body gets a unique key, so two posts to one URL are tracked apart;
            // value keeps the plain URL for the popup.
            if (HasRequestBody)
            {
                value = key;
                key += Guid.NewGuid().ToString();
            }
            T result;
            try
            {
                // Only tracked when hideStatusBar is not set; finally removes the key even if the
                // fetch throws or is cancelled.
                if (!hideStatusBar)
                    UrlProcessingMonitor.AddUrl(key, value);

                var task = lazy.Value;
                result = await task.ConfigureAwait(false);

                if (continuationTask != null)
                {
                    if (ct.IsCancellationRequested)
                        ct.ThrowIfCancellationRequested();
                    await task.ContinueWith(continuationTask, ct);
                }
            }
            finally
            {
                if (!hideStatusBar)
                    UrlProcessingMonitor.RemoveUrl(key);
            }
            return result;
        }
    }
}
