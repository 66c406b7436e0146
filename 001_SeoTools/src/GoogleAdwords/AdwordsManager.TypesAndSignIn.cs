using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Google.Api.Ads.AdWords.Lib;
using Google.Api.Ads.AdWords.v201809;
using Google.Api.Ads.Common.Lib;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;
using SeoTools.GoogleAdwords.Functions;
using SeoTools.Tracking;
using SeoTools.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;

namespace SeoTools.GoogleAdwords
{
	public partial class AdwordsManager
	{
		public class AdwordsCustomer
		{
			private string identifier;

			private string title;

			public string Identifier
			{
				get
				{
					return identifier;
				}
				set
				{
					identifier = value;
				}
			}

			public string Title
			{
				get
				{
					return title;
				}
				set
				{
					title = value;
				}
			}
		}

		public class ResultField
		{
			private string identifier;

			private string title;

			private string help;

			private GetResultCellDelegate resultCellGetter;

			public string Identifier
			{
				get
				{
					return identifier;
				}
				set
				{
					identifier = value;
				}
			}

			public string Title
			{
				get
				{
					return title;
				}
				set
				{
					title = value;
				}
			}

			public string Help
			{
				get
				{
					return help;
				}
				set
				{
					help = value;
				}
			}

			public GetResultCellDelegate GetResultCell
			{
				get
				{
					return resultCellGetter;
				}
				set
				{
					resultCellGetter = value;
				}
			}
		}

		public class AdwordsLanguage
		{
			private long? identifier;

			private string title;

			public long? Identifier
			{
				get
				{
					return identifier;
				}
				set
				{
					identifier = value;
				}
			}

			public string Title
			{
				get
				{
					return title;
				}
				set
				{
					title = value;
				}
			}
		}

		public class AdwordsLocation
		{
			private long? identifier;

			private string title;

			public long? Identifier
			{
				get
				{
					return identifier;
				}
				set
				{
					identifier = value;
				}
			}

			public string Title
			{
				get
				{
					return title;
				}
				set
				{
					title = value;
				}
			}
		}

		/// <summary>
		/// Signs in under the manager's auth lock so only one sign-in runs at a time. It finishes
		/// with either a stored refresh token or a new one from the OAuth dialog.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct AuthenticateStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public AdwordsManager manager;

			public bool stayAuthenticated;

			/// <summary>
			/// Runs start to finish without suspending. The calling thread blocks on the semaphore
			/// and on the dialog task, so this must not run on a thread the dialog needs.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				AdwordsManager adwordsManager = manager;
				try
				{
					WaitForSemaphore(adwordsManager.authLock);
					try
					{
						// Keeps showing the settings until a developer token is entered. Closing
						// the settings without one ends sign-in with CancelledException, and no
						// request is attempted.
						while (IsNullOrEmptyString(adwordsManager.Settings.DeveloperToken))
						{
							if (!adwordsManager.ShowSettings())
							{
								throw new CancelledException();
							}
						}
						// A saved refresh token is reused only while StayAuthenticated is on.
						// Turning that setting off forces the OAuth dialog even if a token is
						// stored.
						if (adwordsManager.Settings.StayAuthenticated && !IsNullOrEmptyString(adwordsManager.Settings.RefreshToken))
						{
							adwordsManager.AuthenticateWithAccount(adwordsManager.Settings.RefreshToken);
						}
						else
						{
							CancellationTokenSource cancellationTokenSource = CreateCancellationTokenSource();
							try
							{
								// OperationCanceledException comes from Wait only when this token
								// is cancelled. A dialog task that ends cancelled or faulted on
								// its own surfaces as AggregateException and goes to the general
								// handler below.
								WaitForTask(adwordsManager.ShowOAuthDialog(cancellationTokenSource), GetCancellationToken(cancellationTokenSource));
								// The refresh token is saved before AuthenticateWithAccount runs,
								// so it stays stored even if that call then throws.
								if (adwordsManager.Settings.StayAuthenticated)
								{
									adwordsManager.Settings.RefreshToken = GetRefreshTokenValue(GetUserToken(adwordsManager.userCredential));
									adwordsManager.Settings.Save();
								}
								adwordsManager.AuthenticateWithAccount(GetRefreshTokenValue(GetUserToken(adwordsManager.userCredential)));
							}
							catch (OperationCanceledException)
							{
								// Cancellation is turned into CancelledException so the filter on
								// the next handler lets it pass through.
								throw new CancelledException();
							}
							catch (Exception ex) when (!(ex is CancelledException))
							{
								// When HandleAuthException returns true, the account is loaded
								// again with true. Otherwise the error is swallowed and the
								// sign-in task still completes successfully.
								if (HandleAuthException(stayAuthenticated, ex))
								{
									adwordsManager.LoadAccount(true);
								}
							}
						}
					}
					finally
					{
						// The lock is released only when the method was entered with a negative
						// state. The wait above runs on every entry, so a non-negative starting
						// state would leave the lock held.
						if (num < 0)
						{
							ReleaseSemaphore(adwordsManager.authLock);
						}
					}
				}
				catch (Exception exception)
				{
					// State -2 marks the machine as finished. Any exception, CancelledException
					// included, is reported through the returned task rather than thrown to the
					// caller.
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}

			internal static void WaitForSemaphore(SemaphoreSlim semaphore)
			{
				semaphore.Wait();
			}

			internal static bool IsNullOrEmptyString(string value)
			{
				return string.IsNullOrEmpty(value);
			}

			internal static CancellationTokenSource CreateCancellationTokenSource()
			{
				return new CancellationTokenSource();
			}

			internal static CancellationToken GetCancellationToken(CancellationTokenSource cancellationTokenSource)
			{
				return cancellationTokenSource.Token;
			}

			internal static void WaitForTask(Task task, CancellationToken cancellationToken)
			{
				task.Wait(cancellationToken);
			}

			internal static TokenResponse GetUserToken(UserCredential credential)
			{
				return credential.Token;
			}

			internal static string GetRefreshTokenValue(TokenResponse tokenResponse)
			{
				return tokenResponse.RefreshToken;
			}

			internal static int ReleaseSemaphore(SemaphoreSlim semaphore)
			{
				return semaphore.Release();
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private partial struct AuthorizeUserStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public CancellationToken cancellationToken;

			public AdwordsManager owner;

			public UIOAuthController oauthController;

			private TaskAwaiter<UserCredential> credentialAwaiter;

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}

			internal static ClientSecrets CreateClientSecrets()
			{
				return new ClientSecrets();
			}

			internal static void SetClientId(ClientSecrets clientSecrets, string clientId)
			{
				clientSecrets.ClientId = clientId;
			}

			internal static void SetClientSecret(ClientSecrets clientSecrets, string clientSecret)
			{
				clientSecrets.ClientSecret = clientSecret;
			}

			/// <summary>
			/// NullDataStore keeps nothing on disk, so the authorization broker caches no
			/// credentials between runs. Tokens persist only through Settings.RefreshToken.
			/// </summary>
			internal static NullDataStore CreateNullDataStore()
			{
				return new NullDataStore();
			}

			internal static Task<UserCredential> AuthorizeUserAsync(ClientSecrets clientSecrets, IEnumerable<string> scopes, string user, CancellationToken cancellationToken, IDataStore dataStore, ICodeReceiver codeReceiver)
			{
				return GoogleWebAuthorizationBroker.AuthorizeAsync(clientSecrets, scopes, user, cancellationToken, dataStore, codeReceiver);
			}

			internal static TokenErrorResponse GetTokenError(TokenResponseException exception)
			{
				return exception.Error;
			}

			internal static string GetErrorMessage(TokenErrorResponse errorResponse)
			{
				return errorResponse.Error;
			}

			internal static bool AreEqual(string first, string second)
			{
				return first == second;
			}
		}

		/// <summary>
		/// Used as a predicate over customers. It compares identifiers by exact ordinal match, and
		/// a null identifier differs from every non-null one.
		/// </summary>
		private sealed class CustomerFilter
		{
			public string targetIdentifier;

			internal bool IsDifferentCustomer(AdwordsCustomer customer)
			{
				return IsDifferentString(customer.Identifier, targetIdentifier);
			}

			internal static bool IsDifferentString(string first, string second)
			{
				return first != second;
			}
		}

		/// <summary>
		/// Runs a query-language report and returns its cells. State 0 means the method is resuming
		/// after the report task; any other value means a first entry.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct AwqlQueryStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder<ResultCell[,]> builder;

			public AdwordsManager manager;

			public string refreshToken;

			public string query;

			public bool flag;

			public PageCursor pageCursor;

			public CancellationToken cancellationToken;

			private TaskAwaiter<ResultCell[,]> awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				AdwordsManager adwordsManager = manager;
				ResultCell[,] result;
				try
				{
					TaskAwaiter<ResultCell[,]> taskAwaiter;
					// Tracking runs only on the first entry, so a call that suspends and resumes
					// is counted once.
					if (num != 0)
					{
						Tracker.Track(Module1.adg<string>(890852317u), maxEvents: 1);
						// The report runs on a new AdWords user built from the shared user's
						// refresh token and this call's refreshToken, not on adWordsUser itself.
						// The shared requestThrottle still paces it with the other functions.
						taskAwaiter = new Functions.Awql(adwordsManager.CreateAdWordsUser(GetRefreshTokenValue(GetUserConfig(adwordsManager.adWordsUser)), refreshToken), query, flag, pageCursor, adwordsManager.requestThrottle).GetResultAsync(cancellationToken).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							// The awaiter and state are stored before scheduling the continuation,
							// because the continuation can run on another thread before this call
							// returns.
							state = 0;
							awaiter = taskAwaiter;
							builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
							return;
						}
					}
					else
					{
						// The stored awaiter is cleared on resume so the machine does not keep the
						// finished task alive.
						taskAwaiter = awaiter;
						awaiter = default(TaskAwaiter<ResultCell[,]>);
						state = -1;
					}
					result = taskAwaiter.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult(result);
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}

			internal static AppConfig GetUserConfig(AdsUser user)
			{
				return user.Config;
			}

			internal static string GetRefreshTokenValue(AppConfig config)
			{
				return config.OAuth2RefreshToken;
			}
		}

		/// <summary>
		/// Fetches search volumes through the shared adWordsUser and the shared LOCATIONS and
		/// LANGUAGES lists. It follows the same first-entry and resume pattern as the report
		/// machine.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct KeywordSearchVolumesStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder<ResultCell[,]> builder;

			public AdwordsManager manager;

			public string keywords;

			public long? locationId;

			public long? languageId;

			public bool googleSearchOnly;

			public string options;

			public bool aggregate;

			public CancellationToken cancellationToken;

			private TaskAwaiter<ResultCell[,]> awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				ResultCell[,] result;
				int num = state;
				AdwordsManager adwordsManager = manager;
				try
				{
					TaskAwaiter<ResultCell[,]> taskAwaiter;
					if (num != 0)
					{
						Tracker.Track(Module1.ade<string>(1484956688u), maxEvents: 1);
						// Both nullable filters are passed on unchanged. Any handling of null is
						// left to KeywordSearchVolumes.
						taskAwaiter = new Functions.KeywordSearchVolumes(adwordsManager.adWordsUser, LOCATIONS, LANGUAGES, keywords, locationId, languageId, googleSearchOnly, options, aggregate, adwordsManager.requestThrottle).GetResultAsync(cancellationToken).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							state = 0;
							awaiter = taskAwaiter;
							builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
							return;
						}
					}
					else
					{
						taskAwaiter = awaiter;
						awaiter = default(TaskAwaiter<ResultCell[,]>);
						state = -1;
					}
					result = taskAwaiter.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult(result);
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Fetches keyword ideas, passing count and pageCursor through to KeywordIdeas along with
		/// the shared throttle.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct KeywordIdeasStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder<ResultCell[,]> builder;

			public AdwordsManager manager;

			public string keyword;

			public long? locationId;

			public long? languageId;

			public string options;

			public bool isFirstRun;

			public int count;

			public PageCursor pageCursor;

			public CancellationToken cancellationToken;

			private TaskAwaiter<ResultCell[,]> awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				ResultCell[,] result;
				int num = state;
				AdwordsManager adwordsManager = manager;
				try
				{
					TaskAwaiter<ResultCell[,]> taskAwaiter;
					if (num != 0)
					{
						Tracker.Track(Module1.ade<string>(716243730u), maxEvents: 1);
						taskAwaiter = new Functions.KeywordIdeas(adwordsManager.adWordsUser, LOCATIONS, LANGUAGES, keyword, locationId, languageId, options, isFirstRun, count, pageCursor, adwordsManager.requestThrottle).GetResultAsync(cancellationToken).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							state = 0;
							awaiter = taskAwaiter;
							builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
							return;
						}
					}
					else
					{
						taskAwaiter = awaiter;
						awaiter = default(TaskAwaiter<ResultCell[,]>);
						state = -1;
					}
					result = taskAwaiter.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult(result);
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private partial struct KeywordsFetchStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// Holds the inputs of a keywords fetch over a date range. PageSize and Cursor are
			/// carried for paging, and IncludeZeroImpressions is passed along as a flag.
			/// </summary>
			public int State;

			public AsyncTaskMethodBuilder<ResultCell[,]> Builder;

			public AdwordsManager Owner;

			public string KeywordFilter;

			public string LanguageCode;

			public string LocationCode;

			public string SearchUrl;

			public DateTime StartDate;

			public DateTime EndDate;

			public bool IncludeZeroImpressions;

			public int PageSize;

			public PageCursor Cursor;

			public CancellationToken CancellationToken;

			private TaskAwaiter<ResultCell[,]> PendingAwaiter;
		}

		internal static SemaphoreSlim CreateSemaphore(int initialCount, int maxCount)
		{
			return new SemaphoreSlim(initialCount, maxCount);
		}

		/// <summary>
		/// Shows the form modally and blocks the calling thread until it closes.
		/// </summary>
		internal static DialogResult ShowFormDialog(Form form)
		{
			return form.ShowDialog();
		}

		internal static void DisposeResource(IDisposable disposable)
		{
			disposable.Dispose();
		}

		internal static CancellationToken GetCancellationToken(CancellationTokenSource cancellationTokenSource)
		{
			return cancellationTokenSource.Token;
		}

		internal static TokenErrorResponse GetTokenError(TokenResponseException exception)
		{
			return exception.Error;
		}

		internal static string GetErrorMessage(TokenErrorResponse errorResponse)
		{
			return errorResponse.Error;
		}

		internal static bool AreEqual(string first, string second)
		{
			return first == second;
		}

		internal static AdWordsUser CreateAdWordsUser()
		{
			return new AdWordsUser();
		}

		internal static AppConfig GetAppConfig(AdsUser user)
		{
			return user.Config;
		}

		internal static void SetDeveloperToken(AdWordsAppConfig config, string value)
		{
			config.DeveloperToken = value;
		}

		internal static void SetUserAgent(AdWordsAppConfig config, string value)
		{
			config.UserAgent = value;
		}

		internal static void SetOAuth2ClientId(AppConfigBase config, string value)
		{
			config.OAuth2ClientId = value;
		}

		internal static void SetOAuth2ClientSecret(AppConfigBase config, string value)
		{
			config.OAuth2ClientSecret = value;
		}

		internal static void SetOAuth2RefreshToken(AppConfigBase config, string value)
		{
			config.OAuth2RefreshToken = value;
		}

		internal static void SetClientCustomerId(AdWordsAppConfig config, string value)
		{
			config.ClientCustomerId = value;
		}

		internal static Cursor GetWaitCursor()
		{
			return Cursors.WaitCursor;
		}

		/// <summary>
		/// The wait cursor lasts only until the UI processes its next message or the cursor is
		/// reset.
		/// </summary>
		internal static void SetCurrentCursor(Cursor cursor)
		{
			Cursor.Current = cursor;
		}

		internal static AdsClient GetAdsClient(AdsUser user, ServiceSignature signature)
		{
			return user.GetService(signature);
		}

		internal static Customer[] GetCustomers(CustomerService customerService)
		{
			return customerService.getCustomers();
		}

		internal static string GetCustomerName(Customer customer)
		{
			return customer.descriptiveName;
		}

		internal static long GetCustomerId(Customer customer)
		{
			return customer.customerId;
		}

		internal static CultureInfo GetInvariantCulture()
		{
			return CultureInfo.InvariantCulture;
		}

		internal static string GetRefreshToken(AppConfig config)
		{
			return config.OAuth2RefreshToken;
		}

		/// <summary>
		/// Relies on the implicit string-to-XName conversion, which throws on null or on names that
		/// are not valid XML.
		/// </summary>
		internal static XName ToXName(string name)
		{
			return name;
		}

		internal static XElement GetElement(XContainer container, XName name)
		{
			return container.Element(name);
		}

		internal static XAttribute GetAttribute(XElement element, XName name)
		{
			return element.Attribute(name);
		}

		/// <summary>
		/// The attribute must not be null. GetElement and GetAttribute return null when nothing
		/// matches, so their results need checking before this call.
		/// </summary>
		internal static string GetAttributeValue(XAttribute attribute)
		{
			return attribute.Value;
		}

		internal static bool IsNullOrEmptyString(string value)
		{
			return string.IsNullOrEmpty(value);
		}
	}
}
