/*
 * Tracks the keys of in-flight web requests in a shared list so the status bar can show progress:
 * callers add a key when work starts and remove it when done, and removing the last key raises
 * ProcessingQueueEmpty. All access to the list goes through one static lock, and adding is refused
 * once the add-in's cancellation token has fired.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SeoTools.UI;

namespace SeoTools
{
    internal class UrlProcessingMonitor
    {
        private static readonly Random Random = new Random();

        private static readonly object LockObject = new object();
        private static readonly List<string> ProcessingQueue = new List<string>();

        public static int Count => ProcessingQueue.Count;

        /// <summary>
        /// Picks a key to display: null when the list is empty, the only entry when there is one,
        /// and currentUrl itself while it is still queued; otherwise a random entry, and any
        /// exception during the pick yields null.
        /// </summary>
        internal static string GetNextRandomUrl(string currentUrl)
        {
            lock (LockObject)
            {
                if (Count == 0) return null;
                if (Count == 1) return ProcessingQueue[0];
                if (ProcessingQueue.Contains(currentUrl)) return currentUrl;
                try
                {
                    string url;
                    do
                    {
                        url = ProcessingQueue[Random.Next(0, Count)];
                    } while (url == currentUrl);

                    return url;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        // Adds a key to the monitor. If originalKey is given, it is shown in the status bar instead of the key.
        internal static bool AddQueuedItem(string itemToAdd, string originalKey)
        {
            lock (LockObject)
            {
                // Returns false without queuing once cancellation is requested; a duplicate key
                // returns true but leaves the status bar unchanged.
                if (SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.IsCancellationRequested) return false;
                if (!ProcessingQueue.Contains(itemToAdd))
                {
                    ProcessingQueue.Add(itemToAdd);
                    if (!string.IsNullOrEmpty(originalKey)) itemToAdd = originalKey;
                    ExcelStatusBar.SetStatusBarMessage(itemToAdd);
                }

                return true;
            }
        }

        internal static void RemoveQueuedItem(string itemToRemove)
        {
            lock (LockObject)
            {
                if (ProcessingQueue.Contains(itemToRemove))
                {
                    ProcessingQueue.Remove(itemToRemove);
                    // The event is raised inside the lock, so its handlers run while the lock is
                    // held.
                    if (ProcessingQueue.Count == 0) OnQueueEmpty();
                }
            }
        }


        public static event EventHandler ProcessingQueueEmpty;

        private static void OnQueueEmpty([CallerMemberName] string propertyName = null)
        {
            ProcessingQueueEmpty?.Invoke(null, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
