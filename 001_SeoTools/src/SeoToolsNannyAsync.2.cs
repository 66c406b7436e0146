using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace SeoTools
{
    public class SeoToolsNannyAsync
    {
        public static SeoToolsNannyAsync Instance
        {
            get
            {
                return Nested.SharedInstance;
            }
        }
        private SeoToolsNannyAsync()
        {
            dictContracts = new Dictionary<string, Contract>();
        }

        public Contract InitContract(string key, int napRndFrom)
        {
            return InitContract(key, napRndFrom, napRndFrom);
        }

        public Contract InitContract(string key, int napRndFrom, int napRndTo)
        {
            Contract ret;
            // Raising the upper bound keeps Random.Next from throwing. A range of 500..200 becomes
            // a fixed 500.
            napRndTo = Math.Max(napRndFrom, napRndTo);
            lock (this)
            {
                if (!dictContracts.ContainsKey(key))
                    dictContracts.Add(key, ret = new Contract() { Key = key, NapTimeFrom = napRndFrom, NapTimeTo = napRndTo, Nanny = this });
                else
                {
                    // An existing contract keeps its semaphore and last start time; only the pause
                    // range changes.
                    ret = dictContracts[key];
                    ret.NapTimeFrom = napRndFrom;
                    ret.NapTimeTo = napRndTo;
                }
            }
            return ret;
        }

        internal Random random = new Random();
        Dictionary<string, Contract> dictContracts;

        private class Nested
        {
            // Explicit static constructor to tell C# compiler
            // not to mark type as beforefieldinit
            static Nested()
            {
            }

            internal static readonly SeoToolsNannyAsync SharedInstance = new SeoToolsNannyAsync();
        }

        public class Contract
        {

            public string Key { get; set; }



            public int NapTimeFrom { get; set; }
            public int NapTimeTo { get; set; }
            DateTime? _LastWork = null;
            int _CurrentNapTime = 0;
            public SeoToolsNannyAsync Nanny { get; set; }

            public void NextNapTime()
            {
                // Random.Next excludes its upper bound, so a 1000–2000 range yields pauses of 1000
                // to 1999 ms.
                lock (Nanny.random)
                {
                    _CurrentNapTime = ((NapTimeFrom == NapTimeTo) ? (NapTimeFrom) : (Nanny.random.Next(NapTimeFrom, NapTimeTo)));
                }
            }

            public async Task BeginWork(CancellationToken ct)
            {
                await Semaphore.WaitAsync(ct);
            }

            public async Task Nap(CancellationToken ct)
            {
                // The first job on a contract runs without waiting.
                if (_LastWork != null && _CurrentNapTime > 0)
                {
                    var pTime = DateTime.Now - _LastWork.Value;
                    double ms = pTime.TotalMilliseconds;
                    if (ms < _CurrentNapTime)
                        await Task.Delay(_CurrentNapTime - (int)ms, ct);
                }
                // Stamped after the pause and before the job runs, so the gap is counted from the
                // start of the previous job. With a 1000 ms pause and the last start 300 ms ago,
                // the wait is 700 ms.
                _LastWork = DateTime.Now;
            }

            public readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1);

            public void EndWork()
            {
                NextNapTime();
                Semaphore.Release();
            }

            public async Task<T> Babysit<T>(Func<CancellationToken, Task<T>> baby, CancellationToken ct)
            {
                T ret;
                // Kept outside the try so a cancelled wait never releases a slot it did not take.
                await this.BeginWork(ct);
                try
                {
                    await Nap(ct);
                    ret = await baby(ct);
                }
                finally
                {
                    this.EndWork();
                }
                return ret;
            }
        }
    }
}
