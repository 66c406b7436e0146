using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Google.Api.Ads.AdWords.Lib;
using Google.Api.Ads.AdWords.v201809;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Responses;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;

namespace SeoTools.GoogleAdwords
{
	/// <summary>
	/// The account side of the Google AdWords wizard: settings, sign-in, the signed-in user and the
	/// entry points that start the fetch state machines of the other AdwordsManager parts.
	/// </summary>
	public partial class AdwordsManager
	{
		public static AdwordsManager Instance { get; } = new AdwordsManager();

		private readonly SemaphoreSlim authLock = CreateSemaphore(1, 1);
		private readonly RequestThrottlingDevice requestThrottle = new RequestThrottlingDevice(5);
		private AdWordsUser adWordsUser;
		private UserCredential userCredential;

		public AdwordsSettings Settings { get; private set; } = AdwordsSettings.Load();
		public bool IsAuthenticated { get; private set; }
		public string AuthenticatedUsername { get; private set; }
		public List<AdwordsCustomer> Customers { get; private set; } = new List<AdwordsCustomer>();

		/// <summary>Signs in with the stored refresh token, or through the OAuth dialog.</summary>
		public Task LoadAccount(bool stayAuthenticated)
		{
			AuthenticateStateMachine stateMachine = default(AuthenticateStateMachine);
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.manager = this;
			stateMachine.stayAuthenticated = stayAuthenticated;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		public void Logout()
		{
			adWordsUser = null;
			userCredential = null;
			IsAuthenticated = false;
			AuthenticatedUsername = null;
			Customers = new List<AdwordsCustomer>();
			Settings.RefreshToken = null;
			Settings.Save();
		}

		/// <summary>Shows the AdWords settings; true when they were saved.</summary>
		public bool ShowSettings()
		{
			using (var form = new Form { Text = "Google AdWords Settings", Width = 420, Height = 230, FormBorderStyle = FormBorderStyle.FixedDialog })
			{
				var developerToken = new TextBox { Left = 150, Top = 12, Width = 240, Text = Settings.DeveloperToken };
				var clientId = new TextBox { Left = 150, Top = 42, Width = 240, Text = Settings.OAuthClientIdentifier };
				var clientSecret = new TextBox { Left = 150, Top = 72, Width = 240, Text = Settings.OAuthClientSecret };
				var stay = new CheckBox { Left = 150, Top = 102, Width = 240, Text = "Stay authenticated", Checked = Settings.StayAuthenticated };
				var ok = new Button { Left = 230, Top = 140, Text = "OK", DialogResult = DialogResult.OK };
				var cancel = new Button { Left = 315, Top = 140, Text = "Cancel", DialogResult = DialogResult.Cancel };
				form.Controls.AddRange(new Control[]
				{
					new Label { Left = 10, Top = 15, Width = 135, Text = "Developer token" }, developerToken,
					new Label { Left = 10, Top = 45, Width = 135, Text = "OAuth client id" }, clientId,
					new Label { Left = 10, Top = 75, Width = 135, Text = "OAuth client secret" }, clientSecret,
					stay, ok, cancel
				});
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				if (ShowFormDialog(form) != DialogResult.OK)
				{
					return false;
				}
				Settings.DeveloperToken = developerToken.Text;
				Settings.OAuthClientIdentifier = clientId.Text;
				Settings.OAuthClientSecret = clientSecret.Text;
				Settings.StayAuthenticated = stay.Checked;
				Settings.Save();
				return true;
			}
		}

		/// <summary>
		/// Shows the sign-in progress window while the browser sign-in runs; the task ends when the
		/// credential is in userCredential, or fails or is cancelled with the window.
		/// </summary>
		private Task ShowOAuthDialog(CancellationTokenSource cancellationTokenSource)
		{
			var dialog = new UIOAuthController("Google AdWords", cancellationTokenSource);
			AuthorizeUserStateMachine stateMachine = default(AuthorizeUserStateMachine);
			stateMachine.builder = AsyncTaskMethodBuilder.Create();
			stateMachine.owner = this;
			stateMachine.oauthController = dialog;
			stateMachine.cancellationToken = GetCancellationToken(cancellationTokenSource);
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			Task task = stateMachine.builder.Task;
			task.ContinueWith(t => dialog.CloseWithoutCancelling());
			dialog.ShowDialog();
			return task;
		}

		/// <summary>Makes the user of the given refresh token the signed-in one, with its accounts.</summary>
		private void AuthenticateWithAccount(string refreshToken)
		{
			Cursor cursor = Cursor.Current;
			SetCurrentCursor(GetWaitCursor());
			try
			{
				AdWordsUser user = CreateAdWordsUser(refreshToken, null);
				Customer[] customers = GetCustomers((CustomerService)GetAdsClient(user, AdWordsService.v201809.CustomerService)) ?? new Customer[0];
				adWordsUser = user;
				Customers = customers.Select(customer => new AdwordsCustomer
				{
					Identifier = GetCustomerId(customer).ToString(GetInvariantCulture()),
					Title = GetCustomerName(customer)
				}).ToList();
				AuthenticatedUsername = Customers.Select(customer => customer.Title).FirstOrDefault();
				IsAuthenticated = true;
			}
			finally
			{
				SetCurrentCursor(cursor);
			}
		}

		/// <summary>A user of the AdWords API with the settings' tokens and the given refresh token and client account.</summary>
		private AdWordsUser CreateAdWordsUser(string refreshToken, string clientCustomerId)
		{
			AdWordsUser user = CreateAdWordsUser();
			var config = (AdWordsAppConfig)GetAppConfig(user);
			SetDeveloperToken(config, Settings.DeveloperToken);
			SetUserAgent(config, "SeoTools");
			SetOAuth2ClientId(config, Settings.OAuthClientIdentifier);
			SetOAuth2ClientSecret(config, Settings.OAuthClientSecret);
			SetOAuth2RefreshToken(config, refreshToken);
			SetClientCustomerId(config, clientCustomerId);
			return user;
		}

		/// <summary>
		/// A refused stored token (invalid_grant) is forgotten and true asks for a new sign-in;
		/// other errors are shown and false ends the sign-in.
		/// </summary>
		private static bool HandleAuthException(bool stayAuthenticated, Exception exception)
		{
			Exception error = exception is AggregateException aggregate ? aggregate.GetBaseException() : exception;
			if (error is TokenResponseException tokenError && AreEqual(GetErrorMessage(GetTokenError(tokenError)), "invalid_grant") && !IsNullOrEmptyString(Instance.Settings.RefreshToken))
			{
				Instance.Settings.RefreshToken = null;
				Instance.Settings.Save();
				return stayAuthenticated;
			}
			MessageBox.Show(error.Message, "Google AdWords", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}

		public Task<ResultCell[,]> GetKeywordSearchVolumesAsync(string keywords, long? locationId, long? languageId, bool googleSearchOnly, string options, bool aggregate, CancellationToken cancellationToken)
		{
			KeywordSearchVolumesStateMachine stateMachine = default(KeywordSearchVolumesStateMachine);
			stateMachine.builder = AsyncTaskMethodBuilder<ResultCell[,]>.Create();
			stateMachine.manager = this;
			stateMachine.keywords = keywords;
			stateMachine.locationId = locationId;
			stateMachine.languageId = languageId;
			stateMachine.googleSearchOnly = googleSearchOnly;
			stateMachine.options = options;
			stateMachine.aggregate = aggregate;
			stateMachine.cancellationToken = cancellationToken;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		public Task<ResultCell[,]> GetKeywordIdeasAsync(string keyword, long? locationId, long? languageId, string options, bool isFirstRun, int count, CancellationToken cancellationToken, PageCursor pageCursor)
		{
			KeywordIdeasStateMachine stateMachine = default(KeywordIdeasStateMachine);
			stateMachine.builder = AsyncTaskMethodBuilder<ResultCell[,]>.Create();
			stateMachine.manager = this;
			stateMachine.keyword = keyword;
			stateMachine.locationId = locationId;
			stateMachine.languageId = languageId;
			stateMachine.options = options;
			stateMachine.isFirstRun = isFirstRun;
			stateMachine.count = count;
			stateMachine.pageCursor = pageCursor;
			stateMachine.cancellationToken = cancellationToken;
			stateMachine.state = -1;
			stateMachine.builder.Start(ref stateMachine);
			return stateMachine.builder.Task;
		}

		private partial struct AuthorizeUserStateMachine
		{
			/// <summary>Runs the browser sign-in of the settings' OAuth client and keeps its credential in the owner.</summary>
			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				try
				{
					TaskAwaiter<UserCredential> awaiter;
					if (num != 0)
					{
						ClientSecrets clientSecrets = CreateClientSecrets();
						SetClientId(clientSecrets, owner.Settings.OAuthClientIdentifier);
						SetClientSecret(clientSecrets, owner.Settings.OAuthClientSecret);
						awaiter = AuthorizeUserAsync(clientSecrets, new[] { "https://www.googleapis.com/auth/adwords" }, "user", cancellationToken, CreateNullDataStore(), new LocalServerCodeReceiver()).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							state = 0;
							credentialAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = credentialAwaiter;
						credentialAwaiter = default(TaskAwaiter<UserCredential>);
						state = -1;
					}
					owner.userCredential = awaiter.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}
		}
	}
}
