using System;
using System.Collections.Generic;
using System.Threading;
using SeoTools.Utils;
using SeoTools.Store;
using CSharpAnalytics;

namespace SeoTools.Tracking {
    /// <summary>
    /// Counts each action per process and sends screen views on the thread pool so callers are not
    /// held up.
    /// </summary>
    public static class Tracker {
        private static Dictionary<string, ActionCounter> PageViewCounter = new Dictionary<string, ActionCounter>();

        public static void Init() {
            // Start-up failures are swallowed so the add-in still loads without analytics; they
            // are logged only in debug mode.
            try {
                var config = new MeasurementConfiguration("UA-00000000-0", SeoToolsConfig.APPLICATION_LONG_NAME, SeoToolsFunctions.SeoToolsVersion());
                config.UseSsl = true;
                AutoMeasurement.Instance = new SeoToolsAutoMeasurement();
                AutoMeasurement.Start(config, "", null);
            } catch (Exception e) {
                if (SeoToolsSettings.Instance.DebugMode) {
                    SeoToolsUtils.LogToRemoteServer("Tracker exception: \n\n", null, e, null, true);
                }
            }
        }

        /// <summary>
        /// Each action is sent at most maxEvents times per process; null removes the limit. A hit
        /// counts even if its send fails.
        /// </summary>
        public static void Track(string action, string uIdentifier = null, int? maxEvents = 1) {
            string fileName = action;

            if (SeoToolsUtils.IsDesignMode()) {
                return;
            }

            // Counting under the lock, before queueing, stops concurrent callers from both passing
            // the limit.
            lock (PageViewCounter) {
                if (PageViewCounter.ContainsKey(fileName)) {
                    if (maxEvents != null && PageViewCounter[fileName].HitCount >= maxEvents) {
                        return;
                    }
                } else {
                    // A new action skips the limit check, so its first call always sends, even
                    // with maxEvents zero.
                    PageViewCounter.Add(fileName, new ActionCounter(fileName));
                }

                PageViewCounter[fileName].HitCount += 1;
            }

            ThreadPool.QueueUserWorkItem(delegate (object state) {
                try {
                    // Only an Md5 hash of the identifier is sent, as "action-hash"; null or empty
                    // leaves the name unchanged.
                    fileName = uIdentifier != null && uIdentifier != "" ? fileName + "-" + uIdentifier.Md5() : fileName;

                    var tracker = AutoMeasurement.Client;
                    tracker.SetCustomDimension(1, FingerPrint.Value());
                    tracker.SetCustomDimension(2, SeoToolsUtils.GetOsInfo());
                    tracker.SetCustomDimension(3, SeoToolsUtils.GetExtInfo());
                    tracker.SetCustomDimension(4, StoreManager.Instance.IsRegistered ? "Premium" : "Free");

                    tracker.TrackScreenView(fileName);

                } catch (Exception e) {
                    if (SeoToolsSettings.Instance.DebugMode) {
                        SeoToolsUtils.LogToRemoteServer("Tracker exception: \n\n", fileName, e, null, false);
                    }
                }
            });

            return;
        }

        private class ActionCounter {
            private string _ActionName;
            private int _HitCount;

            public ActionCounter(string actionName) {
                ActionName = actionName;
            }

            public string ActionName {
                get {
                    return this._ActionName;
                }
                set {
                    this._ActionName = value;
                }
            }
            public int HitCount {
                get {
                    return this._HitCount;
                }
                set {
                    this._HitCount = value;
                }
            }
        }
    }
}
