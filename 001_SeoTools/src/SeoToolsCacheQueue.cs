/*
 * Holds computed results in memory by key and writes them in batches to a LiteDB file; it also
 * deletes stored and queued entries. AddValue queues a value and schedules a single push about 30
 * seconds later, and every value added before that push goes into the same transaction. Work on
 * the database file runs inside SeoToolsMutexLock, so other processes using it wait their turn.
 * CacheLockObject guards the dictionary and the push flag, and the mutex is always taken before
 * that lock in both pushes and clears.
 */
using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace SeoTools
{
  internal class SeoToolsCacheQueue
  {
    private const int QueueLifeSpanSeconds = 30;
    /// <summary>
    /// Static, so every queue instance waits on the same lock even though each has its own
    /// dictionary.
    /// </summary>
    private static readonly object CacheLockObject = new object();
    private readonly string _dbStoreName;
    private readonly string _dbStoreJournalName;
    private readonly string _dbCollectionName;
    private Dictionary<string, object> _cacheQueue;
    private bool _pushScheduled;

    internal SeoToolsCacheQueue(
      string dbStoreName,
      string dbStoreJournalName,
      string dbCollectionName)
    {
      this._cacheQueue = new Dictionary<string, object>();
      this._dbCollectionName = dbCollectionName;
      this._dbStoreName = dbStoreName;
      this._dbStoreJournalName = dbStoreJournalName;
      // The registration is global to LiteDB's mapper, so each new queue repeats it. Streams are
      // stored as their bytes, and a missing binary reads back as an empty stream.
      BsonMapper.Global.RegisterType<MemoryStream>((Func<MemoryStream, BsonValue>) (memStream => (BsonValue) memStream.ToArray()), (Func<BsonValue, MemoryStream>) (bson =>
      {
        byte[] asBinary = bson.AsBinary;
        return asBinary == null ? new MemoryStream() : new MemoryStream(asBinary);
      }));
      // Response headers are stored as a document of name and value, which LiteDB cannot do for a
      // NameValueCollection by itself.
      BsonMapper.Global.RegisterType<WebHeaderCollection>(headers => new BsonDocument(headers.AllKeys.ToDictionary(k => k, k => new BsonValue(headers[k]))), bson =>
      {
        var headers = new WebHeaderCollection();
        foreach (var header in bson.AsDocument)
          headers.Add(header.Key, header.Value.AsString);
        return headers;
      });
    }

    internal bool ContainsKey(string key)
    {
      lock (SeoToolsCacheQueue.CacheLockObject)
        return this._cacheQueue.ContainsKey(key);
    }

    internal object GetValue(string key)
    {
      // An absent key throws KeyNotFoundException.
      lock (SeoToolsCacheQueue.CacheLockObject)
        return this._cacheQueue[key];
    }

    /// <summary>
    /// The first value stored for a key wins; a later AddValue with the same key is ignored and
    /// schedules nothing. T is the type every queued value is cast to when the batch is written.
    /// </summary>
    internal void AddValue<T>(string key, object value) where T : new()
    {
      lock (SeoToolsCacheQueue.CacheLockObject)
      {
        if (this.ContainsKey(key))
          return;
        this._cacheQueue[key] = value;
        this.ManagedPush<T>();
      }
    }

    /// <summary>
    /// The flag is checked twice so that only one delayed push is pending. The pool thread sleeps
    /// for 30 seconds so that values arriving meanwhile join the batch.
    /// </summary>
    private void ManagedPush<T>() where T : new()
    {
      if (this._pushScheduled)
        return;
      lock (SeoToolsCacheQueue.CacheLockObject)
      {
        if (this._pushScheduled)
          return;
        this._pushScheduled = true;
        Task.Run((Action) (() =>
        {
          Task.Delay(TimeSpan.FromSeconds(30.0)).Wait();
          this.PushDataToStore<T>();
        }));
      }
    }

    /// <summary>
    /// The count is checked once without the mutex, so an empty queue never takes the cross-process
    /// lock. It is checked again inside, because a clear may have emptied the queue while this call
    /// waited. Each queued value is cast to T, so a value of another type throws and leaves the
    /// queue as it was. The finally clears the flag even on failure, so the next AddValue can
    /// schedule another push.
    /// </summary>
    private void PushDataToStore<T>() where T : new()
    {
      try
      {
        if (this.Count() == 0)
          return;
        SeoToolsMutexLock.MachineWideLock((Action) (() =>
        {
          lock (SeoToolsCacheQueue.CacheLockObject)
          {
            if (this.Count() == 0)
              return;
            using (LiteDatabase liteDatabase = new LiteDatabase(this._dbStoreName))
            {
              ILiteCollection<T> collection = liteDatabase.GetCollection<T>(this._dbCollectionName);
              liteDatabase.BeginTrans();
              foreach (object obj in this._cacheQueue.Values)
                collection.Insert((T) obj);
              // The dictionary is replaced only after every insert has succeeded.
              this._cacheQueue = new Dictionary<string, object>();
              this._pushScheduled = false;
              liteDatabase.Commit();
            }
          }
        }));
      }
      finally
      {
        lock (SeoToolsCacheQueue.CacheLockObject)
          this._pushScheduled = false;
      }
    }

    /// <summary>
    /// Returns database deletions plus queued deletions. Without a predicate, it counts everything,
    /// empties the queue and hands dropping the database to SeoToolsCache on a pool thread, so the
    /// count comes back without waiting for the drop.
    /// </summary>
    public int ClearCachedRecords<T>(Predicate<T> deletionPredicate = null) where T : new()
    {
      int deletedRecordsCount = 0;
      SeoToolsMutexLock.MachineWideLock((Action) (() =>
      {
        lock (SeoToolsCacheQueue.CacheLockObject)
        {
          using (LiteDatabase liteDatabase = new LiteDatabase(this._dbStoreName))
          {
            ILiteCollection<T> collection = liteDatabase.GetCollection<T>(this._dbCollectionName);
            if (deletionPredicate == null)
            {
              deletedRecordsCount = collection.Count() + this.Count();
              Task.Run((Action) (() => SeoToolsCache.Instance.DropCacheDb()));
              this._cacheQueue = new Dictionary<string, object>();
            }
            else
            {
              liteDatabase.BeginTrans();
              // Records are filtered in memory, and each must expose a Key property, which is read
              // through dynamic. The loop adds the keys, and
              // Query.In then deletes them in one call. For example, 3 stored matches and 2 queued
              // matches return 5.
              IEnumerable<T> values = collection.FindAll().Where<T>((Func<T, bool>) (v => deletionPredicate(v)));
              string field = "Key";
              BsonArray bsonArray = new BsonArray();
              foreach (T v in values) bsonArray.Add(((dynamic) v).Key);
              deletedRecordsCount = collection.DeleteMany(Query.In(field, bsonArray));
              liteDatabase.Commit();
              List<string> list1 = this._cacheQueue.Where<KeyValuePair<string, object>>((Func<KeyValuePair<string, object>, bool>) (r => deletionPredicate((T) r.Value))).Select<KeyValuePair<string, object>, string>((Func<KeyValuePair<string, object>, string>) (k => k.Key)).ToList<string>();
              foreach (string key in list1)
                this._cacheQueue.Remove(key);
              int num = deletedRecordsCount;
              List<string> list2 = list1;
              int count = list2 != null ? list2.Count : 0;
              deletedRecordsCount = num + count;
            }
          }
        }
      }));
      return deletedRecordsCount;
    }

    /// <summary>
    /// Works like ClearCachedRecords but across every collection, and the predicate sees only each
    /// record's Key string.
    /// </summary>
    public int ClearCachedRecordsAllTypes(Predicate<string> deletionPredicate = null)
    {
      int deletedRecordsCount = 0;
      SeoToolsMutexLock.MachineWideLock((Action) (() =>
      {
        lock (SeoToolsCacheQueue.CacheLockObject)
        {
          using (LiteDatabase liteDatabase = new LiteDatabase(this._dbStoreName))
          {
            int num1 = 0;
            if (deletionPredicate == null)
            {
              foreach (string collectionName in liteDatabase.GetCollectionNames())
              {
                ILiteCollection<BsonDocument> collection = liteDatabase.GetCollection(collectionName);
                collection.EnsureIndex("Key");
                num1 += collection.Count();
              }
              deletedRecordsCount = num1 + this.Count();
              Task.Run((Action) (() => SeoToolsCache.Instance.DropCacheDb()));
              this._cacheQueue = new Dictionary<string, object>();
            }
            else
            {
              foreach (string collectionName in liteDatabase.GetCollectionNames())
              {
                ILiteCollection<BsonDocument> collection = liteDatabase.GetCollection(collectionName);
                liteDatabase.BeginTrans();
                IEnumerable<BsonDocument> values = collection.FindAll().Where<BsonDocument>((Func<BsonDocument, bool>) (v => deletionPredicate(v.Get("Key").AsString)));
                BsonArray bsonArray = new BsonArray();
                foreach (BsonDocument v in values) bsonArray.Add((BsonValue) v.Get("Key").AsString);
                deletedRecordsCount += collection.DeleteMany(Query.In("Key", bsonArray));
                liteDatabase.Commit();
              }
              // Matching queue entries are removed once, after every collection has been
              // purged, so they go even when the database holds no collection yet.
              List<string> list1 = this._cacheQueue.Where<KeyValuePair<string, object>>((Func<KeyValuePair<string, object>, bool>) (r => deletionPredicate(r.Key))).Select<KeyValuePair<string, object>, string>((Func<KeyValuePair<string, object>, string>) (k => k.Key)).ToList<string>();
              foreach (string key in list1)
                this._cacheQueue.Remove(key);
              int num2 = deletedRecordsCount;
              List<string> list2 = list1;
              int count = list2 != null ? list2.Count : 0;
              deletedRecordsCount = num2 + count;
            }
          }
        }
      }));
      return deletedRecordsCount;
    }

    /// <summary>
    /// Monitor locks are reentrant, so calls from code that already holds CacheLockObject, such as
    /// AddValue, don't block here.
    /// </summary>
    internal int Count()
    {
      lock (SeoToolsCacheQueue.CacheLockObject)
        return this._cacheQueue.Count;
    }
  }
}
