/*
 * Limits concurrent downloads to 150 overall and, for hosts called again while still recorded, to
 * ConcurrentHostRequests per host. Every AwaitThrottle must be paired with ReleaseThrottle for the
 * same host.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools
{
	static internal class HttpDownloaderThrottle
	{
		//The queue of all requests
		private static readonly SemaphoreSlim QueueLock = new SemaphoreSlim(150);
		private static readonly HashSet<string> PreviouslyCalledHosts = new HashSet<string>();                  // For avoiding allocating a Semaphore if not needed          
		private static readonly Dictionary<string, SemaphoreSlim> MultiplyCalledDomains = new Dictionary<string, SemaphoreSlim>();
		internal static async Task AwaitThrottle(string urlHost, CancellationToken ct)
		{
			// A host's first call only records it; a second call creates its semaphore, so a lone
			// call to a host is not throttled per host.
			SemaphoreSlim hostLock = null;
			lock (PreviouslyCalledHosts)
			{
				if (!PreviouslyCalledHosts.Add(urlHost)) // false if already exists
				{
					if (!MultiplyCalledDomains.ContainsKey(urlHost))
					{
						// The recorded first call still holds one of the host's slots.
						MultiplyCalledDomains[urlHost] = new SemaphoreSlim(SeoToolsSettings.Instance.ConcurrentHostRequests - 1);
					}
					hostLock = MultiplyCalledDomains[urlHost];
				}
			}
			if (hostLock != null)
			{
				await hostLock.WaitAsync(ct); // Only throttle requests to multiplied domains (domains called at least 2 times by the same request or concurrently.)
			}
			// The per-host slot is taken before the global slot.
			try
			{
				await QueueLock.WaitAsync(ct);
			}
			catch (OperationCanceledException)
			{
				ReleaseHost(urlHost);
				throw;
			}
		}

		internal static void ReleaseThrottle(string urlHost)
		{
			QueueLock.Release();
			ReleaseHost(urlHost);
		}

		private static void ReleaseHost(string urlHost)
		{
			lock (PreviouslyCalledHosts)
			{
				if (MultiplyCalledDomains.ContainsKey(urlHost))
				{
					MultiplyCalledDomains[urlHost].Release();
				}
				else
				{
					// Forgetting the host lets a later single call skip per-host throttling again.
					PreviouslyCalledHosts.Remove(urlHost);
				}
			}
		}
	}
}
