/*
 * Serves cached results of async fetches. A lookup first checks the in-memory queue, then the
 * LiteDB file, and only on a double miss runs the value factory; completed results that pass the
 * caller's predicate are handed to the queue. The database paths are fixed once, at construction,
 * in the user's settings folder, and every database access in the class is wrapped in the same
 * machine-wide lock. Entries can also be listed, counted and cleared, either all at once with "*"
 * or by a wildcard pattern matched case-insensitively against keys. The count methods add the
 * queue's count to the stored rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using LiteDB;
using log4net;
using SeoTools.Properties;
using System.Text.RegularExpressions;
using SeoTools.Utils;

namespace SeoTools
{
    /// <summary>
    /// Only one instance exists per process, built lazily on first access to Instance;
    /// Lazy&lt;T&gt; with default settings runs the constructor once even when several threads
    /// touch Instance at the same time.
    /// </summary>
    public sealed class SeoToolsCache
    {
        // Singleton
        private static readonly Lazy<SeoToolsCache> _instance =
            new Lazy<SeoToolsCache>(() => new SeoToolsCache());

        // Accessor
        public static SeoToolsCache Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// Becomes true only after the constructor finishes, so callers can check whether the cache
        /// was built without forcing Instance to create it.
        /// </summary>
        public static bool Created { get; private set; } = false;

        /// <summary>
        /// Constructor
        /// </summary>
        private SeoToolsCache()
        {
            // Must run before the queue is built, because the queue receives the store and journal
            // names set here; when no writable folder is found, both names are null.
            SetDbStoreLocation();

            this._cacheQueue = new SeoToolsCacheQueue(this._dbStoreName, this._dbStoreJournalName, this._dbCollectionName);

            Created = true;
        }

        private readonly SeoToolsCacheQueue _cacheQueue;

        /// <summary>
        /// Helper var that saves where to put the database file
        /// We want to store it close to the executable so it's easy for users to
        /// backup or completely remove the cache (for example this can be a problem with MajesticSEO API costs)
        /// </summary>
        private string _dbStoreName;

        /// <summary>
        /// Journal file
        /// </summary>
        private string _dbStoreJournalName;

        /// <summary>
        /// Name of the db collection
        /// </summary>
        private readonly string _dbCollectionName = Resources.CacheDbCollectionName;

        /// <summary>
        /// Sets the location of the database file
        /// </summary>
        private void SetDbStoreLocation()
        {
            var path = GetWritableFolderPath();

            if (path != null)
            {
                // One trailing backslash is stripped before joining so the result has a single
                // separator; for example, both "C:\Data\" and "C:\Data" give "C:\Data\" followed
                // by CacheDbName and ".db".
                _dbStoreName = (path.EndsWith("\\") ? path.Substring(0, path.Length - 1) : path) + "\\" + Resources.CacheDbName + ".db";
                _dbStoreJournalName = (path.EndsWith("\\") ? path.Substring(0, path.Length - 1) : path) + "\\" + Resources.CacheDbName + "-log.db";
            }
            else
            {
                _dbStoreName = null;
                _dbStoreJournalName = null;
            }
        }

        /// <summary>
        /// Tries to figure out a writable path for the db, if not it tries to find one where
        /// the user is allowed to write. If still no luck - then the cahce is not used as a fallback
        /// </summary>
        /// <returns></returns>
        private string GetWritableFolderPath()
        {
            try
            {
                // Try to directory where the user has it's settings
                var dataLocation = SeoToolsUtils.AppDataSettingsPath();

                // The folder is created first so the write test below has a directory to write
                // into.
                if (!dataLocation.Exists)
                {
                    dataLocation.Create();
                }

                // Writability is proven by actually creating and deleting a file, not by reading
                // permissions.
                if (this.IsDirectoryWritableAndDeletable(dataLocation.FullName))
                {
                    return SeoToolsUtils.AppDataSettingsPath().FullName;
                }
                else
                {
                    // It has no write rights..
                    SeoToolsUtils.Error(nameof(SeoToolsCache), "Unable to set location with sufficient permissions for SeoToolsCache DB file: Directory is not writable and deletable: " + dataLocation.FullName);
                    return null;
                }
            }
            catch (Exception exc)
            {
                // Any exception, such as failing to create the folder, is logged and yields null,
                // which leaves both store names null.
                SeoToolsUtils.Error(nameof(SeoToolsCache), "Unable to set location with sufficient permissions for SeoToolsCache DB file: " + exc.Message, exc);
                return null;
            }
        }

        /// <summary>
        /// Checks weather we can write to a path
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public bool IsDirectoryWritableAndDeletable(string dirPath)
        {
            try
            {
                // Opens a randomly named file with a one-byte buffer and DeleteOnClose, so a
                // successful open shows the folder allows both creating and deleting, and the file
                // is gone once disposed; any exception is read as not writable.
                using (var fs = File.Create(Path.Combine(dirPath, Path.GetRandomFileName()), 1,
                    FileOptions.DeleteOnClose)) { }
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        public void DropCacheDb()
        {
            // Both files are deleted under the same machine-wide lock that wraps every database
            // access in this class, so deletion never interleaves with one of those reads.
            SeoToolsMutexLock.MachineWideLock(() => {
                File.Delete(this._dbStoreName);
                File.Delete(this._dbStoreJournalName);
            });
        }
        
        /// <summary>
        /// Get key from cache
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<T> GetCachedUrl<T>(string key, bool hasRequestBody, Func<Task<T>> valueFactory, Predicate<Task<T>> cacheRecordPredicate, bool hideStatusBar, CancellationToken ct)
        {
            // Cancellation is checked before each lookup stage; once the database read starts, the
            // token is only passed on to the factory path.
            if (ct.IsCancellationRequested)
            {
                ct.ThrowIfCancellationRequested();
            }

            if (this._cacheQueue.ContainsKey(key))
            {
                // A queue hit returns without opening the database; the stored value must be a
                // CachedUrl of the same T, or the cast throws.
                return ((CachedUrl<T>) this._cacheQueue.GetValue(key)).TaskValue;
            }

            if (ct.IsCancellationRequested)
            {
                ct.ThrowIfCancellationRequested();
            }

            // Try find an existing record
            var record = SeoToolsMutexLock.MachineWideLock(() => {
                using (var db = new LiteDatabase(this._dbStoreName))
                {
                    var records = db.GetCollection<CachedUrl<T>>(this._dbCollectionName);
                    // EnsureIndex runs on every lookup but creates the Key index only when it is
                    // missing, so the Find below can use it.
                    records.EnsureIndex(x => x.Key);

                    // If several records share a key, only the first one found is returned.
                    return records.Find(i => i.Key == key).FirstOrDefault();
                }
            });

            if (record != null) {
                return record.TaskValue;
            }

            // Run task and enqueue key
            return await valueFactory.RunTaskAndEnqueueKey(key, hasRequestBody, ct, hideStatusBar, async (generatedTask) => {
                // A result is stored only if its task completed, was not cancelled and passes
                // cacheRecordPredicate; a faulted task still reports IsCompleted, so it reaches
                // the predicate.
                if (!generatedTask.IsCompleted || generatedTask.IsCanceled || !cacheRecordPredicate(generatedTask)) {
                    return;
                }

                this._cacheQueue.AddValue<CachedUrl<T>>(key, new CachedUrl<T>()
                {
                    Id = ObjectId.NewObjectId(),
                    Key = key,
                    TaskValue = await generatedTask.ConfigureAwait(false)
                });
            });
        }

        /// <summary>
        /// Clears cache storage
        /// </summary>
        /// <returns>Amount of rows affected</returns>
        public int Clear<T>(string wildcardKey = "*") where T : new()
        {
            // "*" clears every record of this type without building a regex. Any other pattern
            // becomes a case-insensitive regex tested against each key, so "*page*" removes every
            // key that contains "page".
            if (wildcardKey == "*") {
                return this._cacheQueue.ClearCachedRecords<CachedUrl<T>>();
            }

            var wildCardRegex = StringUtils.WildcardToRegex(wildcardKey, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return this._cacheQueue.ClearCachedRecords<CachedUrl<T>>((r) => wildCardRegex.IsMatch(r.Key));
        }

        /// <summary>
        /// Clears cache storage
        /// </summary>
        /// <returns>Amount of rows affected</returns>
        public int ClearAllTypes(string wildcardKey = "*")
        {
            if (wildcardKey == "*") {
                return this._cacheQueue.ClearCachedRecordsAllTypes();
            }

            var wildCardRegex = StringUtils.WildcardToRegex(wildcardKey, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Unlike Clear<T>, the filter receives the key string directly, because records of
            // every type are matched.
            return this._cacheQueue.ClearCachedRecordsAllTypes((r) => wildCardRegex.IsMatch(r));
        }
        
        /// <summary>
        /// Get cache list
        /// </summary>
        /// <returns>Returns an array with cached keys</returns>
        public List<string> GetCacheList(string wildcardKey = "*")
        {
            List<string> results = new List<string>();
            // The regex is built even for "*" but is applied below only when a different pattern
            // is given.
            var wildCardRegex = StringUtils.WildcardToRegex(wildcardKey, RegexOptions.IgnoreCase | RegexOptions.Compiled);

            return SeoToolsMutexLock.MachineWideLock(() => {
                using (var db = new LiteDatabase(this._dbStoreName))
                {
                    // Every collection in the file is scanned, and keys are read from each
                    // document's "Key" field as strings.
                    foreach (var collectionName in db.GetCollectionNames())
                    {
                        var docs = db.GetCollection(collectionName).FindAll();

                        var keys = docs.Select(v => v.Get("Key").AsString).ToList();

                        if (wildcardKey != "*") {
                            keys = keys.Where(r => wildCardRegex.IsMatch(r)).ToList();
                        }

                        results.AddRange(keys);
                    }

                    return results;
                }
            });
        }
        
        /// <summary>
        /// Get amount of cached url's (count on cache)
        /// </summary>
        /// <returns></returns>
        public int CountCachedUrl<T>()
        {
            return SeoToolsMutexLock.MachineWideLock(() => {
                using (var db = new LiteDatabase(this._dbStoreName))
                {
                    var records = db.GetCollection<CachedUrl<T>>(this._dbCollectionName);
                    records.EnsureIndex(x => x.Key);

                    // The result is the number of stored rows in the named collection plus the
                    // queue's Count(); for example, 40 stored rows and 3 queued entries give 43.
                    var count = records.Count();

                    return count + this._cacheQueue.Count();
                }
            });
        }
        
        /// <summary>
        /// Get amount of cached url's (count on cache) of all types (CachedURl<T>)
        /// </summary>
        /// <returns></returns>
        public int CountCachedUrlAllTypes()
        {
            return SeoToolsMutexLock.MachineWideLock(() => {
                using (var db = new LiteDatabase(this._dbStoreName))
                {
                    var count = 0;

                    foreach (var collectionName in db.GetCollectionNames()) {
                        var collection = db.GetCollection(collectionName);
                        // Untyped collections are indexed by the field name as a string, since
                        // there is no typed expression to use.
                        collection.EnsureIndex("Key");

                        count += collection.Count();
                    }
                    
                    return count + this._cacheQueue.Count();
                }
            });
        }
    }
}
