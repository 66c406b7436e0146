/*
 * Starts each request right away when both the parallel limit and the per-period limit allow it,
 * and otherwise queues it in arrival order. Request<T> wraps either a synchronous or an
 * asynchronous function in a TaskCompletionSource and raises Finished just before completing. On
 * Finished the device removes the request from the running list and starts queued requests. A
 * timer resets the per-period count, starting when the device goes from idle to one running
 * request and stopping on a tick that finds nothing running. All shared lists and counters are
 * changed only under _lockObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SeoTools
{
	public class RequestThrottlingDevice
	{
		public int MaxRequestsInPeriod { get; set; }
		public TimeSpan ResetPeriod { get; }
		public int MaxParallelRequests { get; set; }
		public int RunningRequests => _runningRequests.Count;
		public int RequestsInCurrentPeriod { get; private set; }
#pragma warning disable IDE0052 // Always preserve the _timer because it is subscribed
		private readonly System.Timers.Timer _timer;
#pragma warning restore IDE0052

		private readonly List<IRequest> _runningRequests = new List<IRequest>();
		private readonly Queue<IRequest> _waitingRequests = new Queue<IRequest>();
		private readonly object _lockObject = new object();

		public RequestThrottlingDevice()
		{
			// Int32.MaxValue marks a limit as switched off, which PeriodLimitIsActive and
			// ParallelLimitIsActive test for.
			ResetPeriod = TimeSpan.MaxValue;
			MaxRequestsInPeriod = Int32.MaxValue;
			MaxParallelRequests = Int32.MaxValue;

			_timer = null;
		}

		public RequestThrottlingDevice(TimeSpan resetPeriod, int maxRequestsInPeriod) : this()
		{
			ResetPeriod = resetPeriod;
			MaxRequestsInPeriod = maxRequestsInPeriod;

			// The interval is one ResetPeriod in milliseconds; the timer is created stopped and is
			// started by Run.
			_timer = new System.Timers.Timer(ResetPeriod.TotalMilliseconds);
			_timer.Elapsed += TimerOnElapsed;
		}

		public RequestThrottlingDevice(int maxParallelRequests) : this()
		{
			MaxParallelRequests = maxParallelRequests;
		}

		public RequestThrottlingDevice(TimeSpan resetPeriod, int maxRequestsInPeriod, int maxParallelRequests) : this(resetPeriod, maxRequestsInPeriod)
		{
			MaxParallelRequests = maxParallelRequests;
		}

		/// <summary>
		/// Blocks the calling thread on Task.Result until the request has run, whether it started
		/// now or was queued.
		/// </summary>
		public T Run<T>(Func<T> requestFunc)
		{
			var request = new Request<T>(requestFunc);
			lock (_lockObject)
			{
				if (CanRun)
				{
					Run(request);
				}
				else
				{
					_waitingRequests.Enqueue(request);
				}
			}

			return request.Task.Result;
		}

		/// <summary>
		/// The returned task completes when the request does; a queued request starts later, from a
		/// finished request or a timer tick.
		/// </summary>
		public Task<T> RunAsync<T>(Func<Task<T>> requestFunc)
		{
			var request = new Request<T>(requestFunc);
			lock (_lockObject)
			{
				if (CanRun)
				{
					Run(request);
				}
				else
				{
					_waitingRequests.Enqueue(request);
				}
			}

			return request.Task;
		}

		/// <summary>
		/// Raised on the request's own thread; removing it and draining the queue under one lock
		/// keeps the running count and queue consistent.
		/// </summary>
		private void RequestOnFinished(object sender, EventArgs e)
		{
			var request = (IRequest)sender;

			lock (_lockObject)
			{
				_runningRequests.Remove(request);
				TryRunWaitingRequests();
			}
		}

		private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			lock (_lockObject)
			{
				// Starts a new period; with MaxRequestsInPeriod 5 and 7 queued, 5 start here and 2
				// wait for the next tick.
				RequestsInCurrentPeriod = 0;
				TryRunWaitingRequests();

				// Stopping when idle is safe because Run restarts the timer once the running count
				// goes back to 1.
				if (PeriodLimitIsActive && !_runningRequests.Any())
				{
					_timer.Stop();
				}
			}
		}

		private void TryRunWaitingRequests()
		{
			while (CanRun && _waitingRequests.Count > 0)
			{
				Run(_waitingRequests.Dequeue());
			}
		}

		/// <summary>
		/// Both limits must allow a start; a limit that is switched off always passes.
		/// </summary>
		private bool CanRun => (!ParallelLimitIsActive || _runningRequests.Count < MaxParallelRequests) &&
									(!PeriodLimitIsActive || RequestsInCurrentPeriod < MaxRequestsInPeriod);

		private void Run(IRequest request)
		{
			// Added before the task starts, so RequestOnFinished always finds it to remove.
			_runningRequests.Add(request);
			request.Finished += RequestOnFinished;
			Task.Run(() => request.Run());

			if (PeriodLimitIsActive)
			{
				RequestsInCurrentPeriod++;
				// A count of 1 means the device was idle, so the timer is stopped and must be
				// restarted.
				if (_runningRequests.Count == 1)
				{
					_timer.Start();
				}
			}
		}

		private bool PeriodLimitIsActive => MaxRequestsInPeriod != Int32.MaxValue;
		private bool ParallelLimitIsActive => MaxParallelRequests != Int32.MaxValue;

	}

	public class Request<T> : IRequest
	{
		private readonly Func<T> _syncRequest;
		private readonly Func<Task<T>> _asyncRequest;
		private readonly TaskCompletionSource<T> _taskCompletionSource;

		public Task<T> Task => _taskCompletionSource.Task;

		public event EventHandler Finished;

		public Request(Func<T> request)
		{
			_syncRequest = request;
			_taskCompletionSource = new TaskCompletionSource<T>();
		}

		public Request(Func<Task<T>> asyncRequest)
		{
			_asyncRequest = asyncRequest;
			_taskCompletionSource = new TaskCompletionSource<T>();
		}


		public void Run()
		{
			if (_syncRequest != null)
			{
				RunSync();
			}
			else
			{
				RunAsync();
			}
		}

		private void RunSync()
		{
			try
			{
				var result = _syncRequest();

				// Finished is raised before the result is set, so the slot is freed before
				// awaiting callers resume.
				RaiseFinishedAndUnsubscribe();
				_taskCompletionSource.SetResult(result);
			}
			catch (Exception ex)
			{
				RaiseFinishedAndUnsubscribe();
				_taskCompletionSource.SetException(ex);
			}
		}

		private void RunAsync()
		{
			Task<T> task;
			try
			{
				task = _asyncRequest();
			}
			catch (Exception ex)
			{
				RaiseFinishedAndUnsubscribe();
				_taskCompletionSource.SetException(ex);
				return;
			}

			task.ContinueWith(t =>
			{
				RaiseFinishedAndUnsubscribe();
				if (t.IsFaulted)
				{
					// Passes on the first inner exception instead of the AggregateException
					// wrapper.
					_taskCompletionSource.SetException(t.Exception.InnerException);
				}
				else if (t.IsCanceled)
				{
					_taskCompletionSource.SetCanceled();
				}
				else if (t.IsCompleted)
				{
					_taskCompletionSource.SetResult(t.Result);
				}
			});
		}

		private void RaiseFinishedAndUnsubscribe()
		{
			Finished?.Invoke(this, new EventArgs());
			// Clearing the handlers makes Finished fire only once per request.
			Finished = null;
		}
	}
}
