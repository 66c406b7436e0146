using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using LiteDB;
using SeoTools.Utils;

namespace SeoTools
{
    /// <summary>
    /// Thread-safal singleton incapsulating work with url caching DB. Can be changed to external DB with minimaal changes.
    /// </summary>
    public sealed class SeoToolsCache
    {
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe initialization, so only one instance is ever
        /// built, even when several threads ask at once.
        /// </summary>
        private static readonly Lazy<SeoToolsCache> _instance = new Lazy<SeoToolsCache>(() => new SeoToolsCache());
        public static SeoToolsCache Instance { get { return _instance.Value; } }
        /// <summary>
        /// Set only once the constructor finishes, so it stays false while the cache is still being
        /// set up.
        /// </summary>
        public static bool Created { get; private set; }

        private readonly SeoToolsCacheQueue _dataBus;
        private string _liteDbPath;
        private string _liteDbmappingPath;

        private readonly string cacheItemKeyAttribute = CacheConstants.DEFAULT_CACHE_ITEM_KEY_ATTRIBUTE;

        /// <summary>
        /// The paths must be resolved before the queue is built, because the queue receives them
        /// when it is created.
        /// </summary>
        private SeoToolsCache()
        {
            GetDbPath();
            _dataBus = new SeoToolsCacheQueue(_liteDbPath, _liteDbmappingPath, cacheItemKeyAttribute);
            Created = true;
        }


        private void GetDbPath()
        {
            var tempDBFolder = GetDbFolderCacheFirstPrefferable();
            // When no usable data folder exists, both paths stay null and the method returns
            // early.
            if (tempDBFolder == null)
            {
                _liteDbPath = null;
                _liteDbmappingPath = null;
                return;
            }

            var dbFolder = tempDBFolder.EndsWith(Constants.LITE_DB_FILEEXT) ? tempDBFolder.Substring(0, tempDBFolder.Length - 1) : tempDBFolder;
            _liteDbPath = $"{dbFolder}{Constants.LITE_DB_FILEEXT}{CacheConstants.DEFAULT_CACHE_DB_NAME}{Constants.LITE_DB_FILEEXT}";
            _liteDbmappingPath = $"{dbFolder}{Path.DirectorySeparatorChar}{CacheConstants.DEFAULT_CACHE_DB_NAME}{Constants.LITE_DB_FILEEXT}";
        }

        private string GetDbFolderCacheFirstPrefferable()
        {
            try
            {
                var dataFolder = SeoToolsUtils.GetDataFolder();

                if (!dataFolder.Exists) dataFolder.Create();

                if (!IsDirectoryWritableAndDeletable(dataFolder.FullName))
                {
                    SeoToolsUtils.LogMessageToFile(Constants.LOG4NET_GENERIC_LOGGER_NAME, $"{Constants.LITE_DB_ROOT_CACHE_FOLDER} folder path: " + dataFolder.FullName, null, null, true);
                    return null;
                }

                return SeoToolsUtils.GetDataFolder().FullName;
            }
            catch (Exception e)
            {
                SeoToolsUtils.LogMessageToFile(Constants.LOG4NET_GENERIC_LOGGER_NAME, "Fallbeack, couldn't set data folder: " + e.Message, e, null, true);
                return null;
            }
        }

        public bool IsDirectoryWritableAndDeletable(string dirPath)
        {
            try
            {
                // A random file name keeps this check from touching any existing file.
                var filepath = Path.Combine(dirPath, Path.GetRandomFileName());
                // DeleteOnClose removes the probe file when the handle closes, so a successful
                // check leaves nothing behind. Any exception means the folder is not writable.
                using (File.Create(filepath, 1, FileOptions.DeleteOnClose))
                { }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Warning, BE CAREFUL - Never call this from any iterational code (cycle, even by invoking a function, etc). 
        /// </summary>
        public void DropCacheDb()
        {
            // Deletion runs under the machine-wide lock, so no other process has the database open
            // while its files are removed.
            SeoToolsMutexLock.MachineWideLock(() =>
            {
                File.Delete(_liteDbPath); File.Delete(_liteDbmappingPath);
            });
        }


        /// <summary>
        /// Awaits the valueFactory function to fullfill and if returns true, caches results in the local DB.
        /// </summary>
        /// <param name="key">Key of cacheed item. Must be unique per cache types. According to LiteDb constraints is limited to 1000 chars.</param>
        /// <param name="hasRequestBody">For cache item invalidation and comparison implying the underlying resource in URL, finds the body passed to valueFactory delegate to include in a hash that get stored along with cache key.
        /// Then cache is considered expired if this hash is different from the one calculted from the requestBody passed to this method.
        /// </param>
        /// <param name="valueFactory"> The valueFactory delegate like: new Func<Task<T>>(() => GetAsync()). This async function may be blocking (should be only if the cache is not present or 
        /// if you forse the function to return sync, by GetResult() or otherwise)</param>
        /// <param name="cacheRecordPredicate">Stores value in cache if the predicate definition TRUE and no exceptions thrown.</param>
        /// <param name="ct">Allows to use the valueFactory lambda function with a different cancellation token. 
        /// E.g. if you want to cancel the operation that main/called thread started behind this underlying factory function without third party cancelling the process.</param>
        public async Task<T> GetCachedUrl<T>(string key, bool hasRequestBody, Func<Task<T>> valueFactory, Predicate<Task<T>> cacheRecordPredicate, bool hideStatusBar, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            // The in-memory queue is checked first, and the disk database is read only when the
            // queue has no page for the key.
            if (_dataBus.ContainsPage(key))
                return ((CachedUrl<T>)_dataBus.GetPage(key)).TaskValue;

            // Cancellation is checked again before the slower disk lookup under the machine-wide
            // lock.
            ct.ThrowIfCancellationRequested();

            // The database is opened and disposed inside the lock, so no handle stays open once
            // the lock is released.
            var record = SeoToolsMutexLock.MachineWideLock(() =>
            {
                using (var db = new LiteDatabase(_liteDbPath))
                {
                    var col = db.GetCollection<CachedUrl<T>>(cacheItemKeyAttribute);
                    col.EnsureIndex(x => x.Key);
                    return col.Find(x => x.Key == key).FirstOrDefault();
                }
            });

            if (record != null)
                return record.TaskValue;

            return await UrlProcessingMonitorExtensions.RunTaskAndEnqueueKey<T>(valueFactory, key, hasRequestBody, ct, hideStatusBar,
                async f =>
                {
                    // A faulted task also reports IsCompleted. Awaiting it would rethrow its
                    // exception, so the predicate has to reject faulted tasks if nothing should be
                    // stored for them. Canceled tasks are never stored.
                    if (f.IsCompleted && !f.IsCanceled && cacheRecordPredicate(f))
                    {
                        _dataBus.SetPage(key, new CachedUrl<T>
                        {
                            Id = ObjectId.NewObjectId(),
                            Key = key,
                            TaskValue = await f.ConfigureAwait(false)
                        });
                    }
                });
        }

        /// <summary>
        /// Clears cache items from all type collections that matches a wildcard key.
        /// </summary>
        /// <param name="wildcardKey">The wildcard key (like "?key*" that will be compared)</param>
        /// <returns>Number of deleted items in all collections, including an undeleted number of expired items that were skipped within a queue processor.</returns>
        public int ClearAllTypes(string wildcardKey = "*")
        {
            // A bare wildcard passes no filter, so no regex is compiled for it.
            if (wildcardKey == Constants.WILDCARD_CHARACTER)
                return _dataBus.PurgeKeysMatching(null);

            // Matching ignores case, so "KEY*" and "key*" select the same keys.
            var regex = wildcardKey.WildcardToRegex(RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return _dataBus.PurgeKeysMatching(r => regex.IsMatch(r));
        }

        public int Clear<T>(string wildcardKey = "*")
                        where T : new()
        {
            if (wildcardKey == Constants.WILDCARD_CHARACTER)
                return _dataBus.PurgeMatching<CachedUrl<T>>(null);

            var regex = wildcardKey.WildcardToRegex(RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return _dataBus.PurgeMatching<CachedUrl<T>>(r => regex.IsMatch(r.Key));
        }

        public List<string> GetCacheList(string wildcardKey = "*")
        {
            // The regex is built even for a bare wildcard, but it is only applied when a narrower
            // pattern is given.
            var regex = wildcardKey.WildcardToRegex(RegexOptions.IgnoreCase | RegexOptions.Compiled);
            List<string> tempCachedData = new List<string>();

            return SeoToolsMutexLock.MachineWideLock(() =>
            {
                using (var db = new LiteDatabase(_liteDbPath))
                {
                    foreach (string collectionName in db.GetCollectionNames())
                    {
                        var col = db.GetCollection(collectionName);
                        // Each document's key is read from the field named by
                        // cacheItemKeyAttribute as a string.
                        var collectionKeys = col.FindAll().Select(t => t.Get(cacheItemKeyAttribute).AsString).ToList();
                        if (wildcardKey != Constants.WILDCARD_CHARACTER)
                        {
                            collectionKeys = collectionKeys.Where(x => regex.IsMatch(x)).ToList();
                        }
                        tempCachedData.AddRange(collectionKeys);
                    }
                    return tempCachedData;
                }
            });
        }

        public int CountCachedUrl<T>()
        {
            return SeoToolsMutexLock.MachineWideLock(() =>
            {
                using (var db = new LiteDatabase(_liteDbPath))
                {
                    var col = db.GetCollection<CachedUrl<T>>(cacheItemKeyAttribute);
                    col.EnsureIndex(x => x.Key);
                    // The total is the rows on disk plus the pages still held in the in-memory
                    // queue.
                    return col.Count() + _dataBus.PageCount();
                }
            });
        }

        public int CountCachedUrlAllTypes()
        {
            return SeoToolsMutexLock.MachineWideLock(() =>
            {
                // The running total starts at zero, so an empty database with an empty queue
                // returns 0.
                var c = 0;
                using (var db = new LiteDatabase(_liteDbPath))
                {
                    foreach (string collectionName in db.GetCollectionNames())
                    {
                        var col = db.GetCollection(collectionName);
                        col.EnsureIndex(cacheItemKeyAttribute); // Doesn't hurt counting even if already indexed.
                        c += col.Count();
                    }
                    return c + _dataBus.PageCount();
                }
            });
        }
    }
}
