using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SeoTools
{
    class SeoToolsCacheQueue
    {
        private Dictionary<string, object> cacheMemory;
        private bool saveToDiskEnqueued = false;
        private const int SAVE_DELAY = 30; //In seconds
        private readonly string cacheDiskDbFile;
        private readonly string memDbFile;
        private readonly string dbCollection;
        /// <summary>
        /// Static, so every instance shares one lock and one set of guarded state. The lock is
        /// re-entrant, which lets locked methods call ContainsPage and PageCount.
        /// </summary>
        static readonly Object locker = new object();

        internal SeoToolsCacheQueue(string cacheDiskDbFile, string memDbFile, string dbCollection)
        {
            this.cacheMemory = new Dictionary<string, object>();
            this.memDbFile = memDbFile;
            this.cacheDiskDbFile = cacheDiskDbFile;
            this.dbCollection = dbCollection;
            // This registers on the process-wide mapper, so it affects every LiteDB mapping in the
            // process. A stream is stored as BSON binary, and a null binary reads back as an empty
            // stream.
            LiteDB.BsonMapper.Global.RegisterType<MemoryStream>(
                serialize: (value) => { return value.ToArray(); },
                deserialize: (bson) =>
                {
                    var bytes = bson.AsBinary;
                    return bytes == null ? new MemoryStream() : new MemoryStream(bytes);
                }
            );          
        }

        internal bool ContainsPage(string key)
        {
            lock (locker)
            {
                return cacheMemory.ContainsKey(key);
            }
        }

        internal object GetPage(string key)
        {
            lock (locker)
            {
                return cacheMemory[key];
            }
        }

        internal void SetPage<T>(string key, object value) where T : new()
        {
            lock (locker)
            {
                // Only a new key schedules a save. Overwriting a key that is already in memory
                // relies on the save that was scheduled when it was first added.
                if (!ContainsPage(key))
                    SaveToDiskDelayed<T>();
                cacheMemory[key] = value;
            }
        }

        private void SaveToDiskDelayed<T>() where T : new()
        {
            // Double-checked so that at most one delayed save is pending. Entries added during the
            // 30 second wait go out in the same flush.
            if (saveToDiskEnqueued) return;
            lock (locker)
            {
                if (saveToDiskEnqueued) return;
                saveToDiskEnqueued = true;
                Task.Run(() =>
                  {
                      Task savingCountdown = Task.Delay(TimeSpan.FromSeconds(SAVE_DELAY));
                      savingCountdown.Wait();
                      SaveToDiskInEmergencyQueue<T>();
                  });
            }
        }

        private void SaveToDiskInEmergencyQueue<T>() where T : new()
        {
            try
            {
                // A purge may already have emptied memory, so the machine-wide lock is not taken
                // for nothing.
                if (PageCount() == 0) //Queue already flush to disk
                    return;
                SeoToolsMutexLock.MachineWideLock(() => SaveToDiskSync<T>());
            }
            finally
            {
                // Runs even if the save throws, so a later SetPage can schedule another save.
                lock (locker)
                {
                    saveToDiskEnqueued = false;
                }
            }
        }

        private void SaveToDiskSync<T>() where T : new()
        {
            lock (locker)
            {
                // Checked again because memory may have been emptied while this waited for the
                // machine-wide lock.
                if (PageCount() == 0)
                    return;
                using (var dbToSave = new LiteDatabase(cacheDiskDbFile))
                {
                    var dbColToSave = dbToSave.GetCollection<T>(dbCollection);
                    dbToSave.BeginTrans();
                    foreach (var value in cacheMemory.Values)
                        dbColToSave.Insert((T)value);
                    cacheMemory = new Dictionary<string, object>();
                    saveToDiskEnqueued = false;
                    dbToSave.Commit();
                }
            }
        }

        public int PurgeMatching<T>(Predicate<T> predicate = null) where T : new()
        {
            int nrOfRemoved = 0;
            SeoToolsMutexLock.MachineWideLock(() =>
            {
                lock (locker)
                {
                    using (var dbToDelete = new LiteDatabase(cacheDiskDbFile))
                    {
                        var dbColToDelete = dbToDelete.GetCollection<T>(dbCollection);
                        if (predicate != null)
                        {
                            dbToDelete.BeginTrans();
                            // Returns the sum of matching documents deleted on disk and matching
                            // entries removed from memory.
                            var filteredDocs = dbColToDelete.FindAll().Where(doc => predicate(doc));
                            string idName = "_id";
                            var idArray = new BsonArray();
                            // ToList forces the deferred Select so the ids are actually added. T
                            // must expose an Id property.
                            filteredDocs.Select(doc => idArray.Add(((dynamic)doc).Id)).ToList();
                            nrOfRemoved = dbColToDelete.Delete(Query.In(idName, idArray));
                            dbToDelete.Commit();

                            var wereRemoved = cacheMemory.Where(x => predicate((T)x.Value)).Select(x => x.Key).ToList();
                            foreach (var removedKey in wereRemoved)
                                cacheMemory.Remove(removedKey);
                            nrOfRemoved += wereRemoved.Count();
                        }
                        else
                        {
                            // Counts are taken before the drop. The drop is not awaited, so this
                            // returns before the file is removed.
                            nrOfRemoved = dbColToDelete.Count() + PageCount();
                            Task deleteCacheTask = Task.Run(() => SeoToolsCache.Instance.DropCacheDb());
                            cacheMemory = new Dictionary<string, object>();
                        }
                    }
                }
            });

            return nrOfRemoved;
        }

        public int PurgeKeysMatching(Predicate<string> predicate = null)
        {
            int nrOfRemoved = 0;
            SeoToolsMutexLock.MachineWideLock(() =>
            {
                lock (locker)
                {
                    using (var dbToDelete = new LiteDatabase(cacheDiskDbFile))
                    {
                        if (predicate != null)
                        {
                            foreach (string collection in dbToDelete.GetCollectionNames())
                            {
                                var dbColToDelete = dbToDelete.GetCollection(collection);
                                dbToDelete.BeginTrans();
                                string idName = "_id";
                                var idArray = new BsonArray();
                                // The key predicate is tested against each document's _id read as
                                // a string.
                                var filteredDocs = dbColToDelete.FindAll().Where(doc => predicate(doc.Get(idName).AsString));
                                filteredDocs.Select(doc => idArray.Add(doc.Get(idName).AsString)).ToList();
                                nrOfRemoved += dbColToDelete.Delete(Query.In(idName, idArray));
                                dbToDelete.Commit();
                            }

                            // Runs once, after every collection has been purged, so matching
                            // keys also go when the database holds no collection yet.
                            var wereRemoved = cacheMemory.Where(x => predicate(x.Key)).Select(x => x.Key).ToList();
                            foreach (var removedKey in wereRemoved)
                                cacheMemory.Remove(removedKey);
                            nrOfRemoved += wereRemoved.Count();
                        }
                        else
                        {
                            foreach (string collection in dbToDelete.GetCollectionNames())
                            {
                                var dbColToDelete = dbToDelete.GetCollection(collection);
                                dbColToDelete.EnsureIndex("_id", false);
                                nrOfRemoved += dbColToDelete.Count();
                            }
                            nrOfRemoved += PageCount();
                            Task deleteCacheTask = Task.Run(() => SeoToolsCache.Instance.DropCacheDb());
                            cacheMemory = new Dictionary<string, object>();
                        }
                    }
                }
            });
            return nrOfRemoved;
        }

        internal int PageCount()
        {
            lock (locker)
            {
                return cacheMemory.Count;
            }
        }
    }
}
