/*
 * Spaces out repeated calls that share a key. Each key gets one contract whose semaphore lets only
 * one call run at a time, and before running, a call waits until the current nap time has passed
 * since the previous call started. After each call, the next nap time is picked from the
 * contract's range. Contracts live in a process-wide singleton dictionary and are created or
 * updated through InitContract; callers then wrap their work in Babysit.
 */
using SeoTools.Properties;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools
{
    public class SeoToolsNannyAsync
    {
        public class Contract
        {
            public string Key { get; set; }
            public int NapTimeFrom { get; set; }
            public int NapTimeTo { get; set; }
            DateTime? _LastWork { get; set; }
            int _CurrentNapTime { get; set; }

            public SeoToolsNannyAsync Nanny { get; set; }

            public readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1);

            public async Task BeginWork(CancellationToken ct)
            {
                await Semaphore.WaitAsync(ct);
            }

            public async Task Nap(CancellationToken ct)
            {
                // The first call never waits, because the nap time starts at zero. For example,
                // with a 1000 ms nap and a previous call that started 300 ms ago, the call waits
                // 700 ms.
                if (_CurrentNapTime > 0)
                {
                    if (_LastWork != null)
                    {
                        var diff = (DateTime.Now - _LastWork.Value).TotalMilliseconds;
                        if (diff < _CurrentNapTime)
                        {
                            await Task.Delay(_CurrentNapTime - (int)diff, ct);
                        }
                    }
                }
                // Set after the wait but before the work runs, so spacing is measured from the
                // start of one call to the start of the next.
                _LastWork = DateTime.Now;
            }

            public void NextNapTime()
            {
                // Random.Next excludes its upper bound, so a range of 500 to 1000 yields 500
                // through 999 ms.
                lock (Nanny._Random)
                {
                    _CurrentNapTime = NapTimeFrom == NapTimeTo ? NapTimeFrom : Nanny._Random.Next(NapTimeFrom, NapTimeTo);
                }
            }

            public void EndWork()
            {
                NextNapTime();
                Semaphore.Release();
            }

            public async Task<T> Babysit<T>(Func<CancellationToken, Task<T>> baby, CancellationToken ct)
            {
                // The semaphore wait sits outside try, so a cancelled wait never releases a slot
                // it did not take.
                await BeginWork(ct);

                try
                {
                    await Nap(ct);
                    return await baby(ct);
                }
                finally
                {
                    EndWork();
                }
            }
        }

        internal Random _Random = new Random();

        private static class Nested
        {
            // Explicit static constructor to tell C# compiler
            // not to mark type as beforefieldinit
            static Nested()
            {
            }

            internal static readonly SeoToolsNannyAsync _instance =
                new SeoToolsNannyAsync();
        }

        public static SeoToolsNannyAsync Instance
        {
            get { return Nested._instance; }
        }

        private SeoToolsNannyAsync()
        {

            _Contracts = new Dictionary<string, Contract>();
        }

        private Dictionary<string, Contract> _Contracts;

        public Contract InitContract(string key, int napRndFrom)
        {
            return InitContract(key, napRndFrom, napRndFrom);
        }

        public Contract InitContract(string key, int napRndFrom, int napRndTo)
        {
            // A reversed range collapses to napRndFrom; for example, (800, 300) becomes 800 to
            // 800.
            napRndTo = Math.Max(napRndFrom, napRndTo);

            Contract c;
            lock (this)
            {
                if (!_Contracts.ContainsKey(key))
                {
                    _Contracts.Add(key, c = new Contract
                    {
                        Key = key,
                        NapTimeFrom = napRndFrom,
                        NapTimeTo = napRndTo,
                        Nanny = this
                    });
                }
                else
                {
                    // An existing contract keeps its semaphore and timing state, and the new range
                    // takes effect at that contract's next EndWork.
                    c = _Contracts[key];
                    c.NapTimeFrom = napRndFrom;
                    c.NapTimeTo = napRndTo;
                }
            }
            return c;
        }

    }
}
