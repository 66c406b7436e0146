/*
 * Gives the whole process one shared pool of byte buffers, built on the Windows Communication
 * Foundation BufferManager, plus a way to request a compacting garbage collection. Callers take
 * buffers and hand them back through ReturnBuffer so they can be reused. The single instance is
 * created lazily on first access to Instance.
 */
using System;
using System.Runtime;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace SeoTools
{
  public sealed class SeoToolsBufferManager
  {
    private static readonly object LockObject = new object();
    private const int MaxBufferSize = 65535;
    private bool _compactionScheduled;
    private BufferManager _bufferManager;
    private static readonly Lazy<SeoToolsBufferManager> _instance = new Lazy<SeoToolsBufferManager>((Func<SeoToolsBufferManager>) (() => new SeoToolsBufferManager()));

    public static SeoToolsBufferManager Instance
    {
      get
      {
        return SeoToolsBufferManager._instance.Value;
      }
    }

    private BufferManager BufferManager
    {
      get
      {
        lock (SeoToolsBufferManager.LockObject)
          return this._bufferManager;
      }
      set
      {
        lock (SeoToolsBufferManager.LockObject)
          this._bufferManager = value;
      }
    }

    private SeoToolsBufferManager()
    {
      this.BufferManager = _GetManager();
    }

    private static BufferManager _GetManager()
    {
      // Sets maxBufferPoolSize to 500 and maxBufferSize to 65535, the same value as MaxBufferSize.
      return BufferManager.CreateBufferManager(500L, 65535);
    }

    // Mono's BufferManager keeps its pool in an unlocked list: concurrent fetches took the same
    // buffer or failed, so taking and returning go through the lock.
    public byte[] TakeBuffer(int size)
    {
      lock (SeoToolsBufferManager.LockObject)
        return this.BufferManager.TakeBuffer(size);
    }

    public byte[] TakeBigBuffer()
    {
      return this.TakeBuffer(65535);
    }

    public void ReturnBuffer(byte[] buffer)
    {
      lock (SeoToolsBufferManager.LockObject)
        this.BufferManager.ReturnBuffer(buffer);
    }

    /// <summary>
    /// The flag is checked twice so that repeated calls during the one-minute wait start no second
    /// task. It is cleared only after the collection, so at most one compaction is ever pending.
    /// </summary>
    public void ScheduleCompaction()
    {
      if (this._compactionScheduled)
        return;
      lock (SeoToolsBufferManager.LockObject)
      {
        if (this._compactionScheduled)
          return;
        this._compactionScheduled = true;
        Task.Run((Action) (() =>
        {
          Task.Delay(TimeSpan.FromMinutes(1.0)).Wait();
          // This setting applies to the next full collection only, which GC.Collect forces right
          // away.
          GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
          GC.Collect();
          lock (SeoToolsBufferManager.LockObject)
            this._compactionScheduled = false;
        }));
      }
    }
  }
}
