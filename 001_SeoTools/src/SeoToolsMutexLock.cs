/*
 * Runs a delegate while holding a named mutex, so callers in different processes that use the same
 * name run one at a time.
 */
using System;
using System.Threading;

namespace SeoTools
{
  public sealed class SeoToolsMutexLock
  {
    private const string NamedMutexName = "72E0F725-2B4F-4F86-9340-042745C64D2F";

    public static void MachineWideLock(Action action)
    {
      if (action == null) {
        throw new ArgumentNullException();
      }
        bool mutted;
      // The mutex is requested as initially owned. If this call created it, this thread already
      // holds it; otherwise the thread waits for the current owner. WaitOne throws
      // AbandonedMutexException if an owner exited without releasing it. The finally releases the
      // mutex even when the delegate throws.
      using (Mutex mutex = new Mutex(true, "72E0F725-2B4F-4F86-9340-042745C64D2F", out mutted))
      {
        if (!mutted)
          mutex.WaitOne();
        try
        {
          action();
        }
        finally
        {
          mutex.ReleaseMutex();
        }
      }
    }

    public static T MachineWideLock<T>(Func<T> func)
    {
      if (func == null) {
        throw new ArgumentNullException();
        }
        bool mutted;
      using (Mutex mutex = new Mutex(true, "72E0F725-2B4F-4F86-9340-042745C64D2F", out mutted))
      {
        if (!mutted)
          mutex.WaitOne();
        try
        {
          return func();
        }
        finally
        {
          mutex.ReleaseMutex();
        }
      }
    }
  }
}
