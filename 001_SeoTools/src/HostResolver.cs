using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

internal static class HostResolver
{
	[AsyncStateMachine(typeof(FirstAddressStateMachine))]
	public static Task<string> GetFirstAddressAsync(string hostName)
	{
		FirstAddressStateMachine stateMachine = default(FirstAddressStateMachine);
		stateMachine.HostName = hostName;
		stateMachine.Builder = AsyncTaskMethodBuilder<string>.Create();
		// -1 means not yet started, so the first MoveNext starts the lookup, and -2 marks
		// completion.
		stateMachine.State = -1;
		AsyncTaskMethodBuilder<string> builder = stateMachine.Builder;
		builder.Start(ref stateMachine);
		// The task is already complete here when the lookup finished synchronously.
		return stateMachine.Builder.Task;
	}

	[AsyncStateMachine(typeof(HostNameStateMachine))]
	public static Task<string> GetHostNameAsync(string hostName)
	{
		HostNameStateMachine stateMachine = default(HostNameStateMachine);
		stateMachine.HostName = hostName;
		stateMachine.Builder = AsyncTaskMethodBuilder<string>.Create();
		stateMachine.State = -1;
		AsyncTaskMethodBuilder<string> builder = stateMachine.Builder;
		builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	private struct FirstAddressStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<string> Builder;

		public string HostName;

		private TaskAwaiter<IPHostEntry> awaiter;

		void IAsyncStateMachine.MoveNext()
		{
			string array;
			try
			{
				if (State != 0)
				{
					// Any exception here, such as from a null host name, is caught below and
					// faults the returned task rather than throwing to the caller.
					awaiter = ResolveHostEntryAsync(HostName).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = 0;
						TaskAwaiter<IPHostEntry> task = awaiter;
						// The builder calls MoveNext again when the lookup finishes, and State 0
						// stops that call from starting a second lookup.
						Builder.AwaitUnsafeOnCompleted(ref task, ref this);
						return;
					}
				}
				else
				{
					State = -1;
				}
				IPHostEntry result = awaiter.GetResult();
				// A missing entry or an empty address list gives null, not an exception.
				if (result != null && GetAddresses(result).Length != 0)
				{
					// Only the first address is used, in the order the lookup returned them.
					array = ToStringValue(GetAddresses(result)[0]);
				}
				else
				{
					array = null;
				}
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult(array);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		internal static Task<IPHostEntry> ResolveHostEntryAsync(string hostName)
		{
			return Dns.GetHostEntryAsync(hostName);
		}

		internal static IPAddress[] GetAddresses(IPHostEntry entry)
		{
			return entry.AddressList;
		}

		internal static string ToStringValue(object value)
		{
			return value.ToString();
		}
	}

	private struct HostNameStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<string> Builder;

		public string HostName;

		private TaskAwaiter<IPHostEntry> awaiter;

		void IAsyncStateMachine.MoveNext()
		{
			string array;
			try
			{
				if (State != 0)
				{
					awaiter = ResolveHostEntryAsync(HostName).GetAwaiter();
					if (!awaiter.IsCompleted)
					{
						State = 0;
						TaskAwaiter<IPHostEntry> task = awaiter;
						Builder.AwaitUnsafeOnCompleted(ref task, ref this);
						return;
					}
				}
				else
				{
					State = -1;
				}
				IPHostEntry result = awaiter.GetResult();
				// The canonical name is returned only when at least one address came back,
				// otherwise null.
				array = ((result != null && GetAddresses(result).Length != 0) ? ToStringValue(GetHostName(result)) : null);
			}
			catch (Exception exception)
			{
				State = -2;
				Builder.SetException(exception);
				return;
			}
			State = -2;
			Builder.SetResult(array);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}

		internal static Task<IPHostEntry> ResolveHostEntryAsync(string hostName)
		{
			return Dns.GetHostEntryAsync(hostName);
		}

		internal static IPAddress[] GetAddresses(IPHostEntry entry)
		{
			return entry.AddressList;
		}

		internal static string GetHostName(IPHostEntry entry)
		{
			return entry.HostName;
		}

		internal static string ToStringValue(object value)
		{
			return value.ToString();
		}
	}
}
