using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Analytics.v3;
using Google.Apis.Analytics.v3.Data;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;

namespace SeoTools.GoogleAnalytics
{
	/// <summary>
	/// The account and reports behind the Google Analytics worksheet functions: sign-in with the
	/// settings' OAuth client (the stored refresh token while StayAuthenticated is on), the
	/// account summaries, and each report as a grid with a header row. Unless ignoreQuotas is
	/// set, requests go one at a time.
	/// </summary>
	public class GAManager
	{
		public static GAManager Instance { get; } = new GAManager();

		private readonly SemaphoreSlim quota = new SemaphoreSlim(1, 1);
		private AnalyticsService service;
		private IList<AccountSummary> accounts;

		public bool IsAccountLoaded => accounts != null;

		public async Task LoadAccountAsync(CancellationToken cancellationToken, bool forceSignIn = false)
		{
			var settings = SeoToolsSettings.Instance;
			var secrets = new ClientSecrets { ClientId = settings.GoogleAnalyticsOAuthClientIdentifier, ClientSecret = settings.GoogleAnalyticsOAuthClientSecret };
			string refreshToken = settings.GoogleAnalyticsStayAuthenticated && !forceSignIn ? settings.GoogleAnalyticsRefreshToken : null;
			UserCredential credential = string.IsNullOrEmpty(refreshToken)
				? await SignInAsync(secrets, cancellationToken)
				: new UserCredential(new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer { ClientSecrets = secrets }), "user", new TokenResponse { RefreshToken = refreshToken });
			if (settings.GoogleAnalyticsStayAuthenticated && refreshToken == null)
			{
				settings.GoogleAnalyticsRefreshToken = credential.Token.RefreshToken;
			}
			service = new AnalyticsService(new BaseClientService.Initializer { HttpClientInitializer = credential, ApplicationName = "SeoTools" });
			accounts = (await Send(false, cancellationToken, () => service.Management.AccountSummaries.List())).Items ?? new List<AccountSummary>();
		}

		/// <summary>The browser sign-in, with the sign-in window open until it ends.</summary>
		private static async Task<UserCredential> SignInAsync(ClientSecrets secrets, CancellationToken cancellationToken)
		{
			var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
			var dialog = new UIOAuthController("Google Analytics", cancellation);
			var task = GoogleWebAuthorizationBroker.AuthorizeAsync(secrets, new[] { AnalyticsService.Scope.AnalyticsReadonly }, "user", cancellation.Token, new NullDataStore(), new LocalServerCodeReceiver());
			_ = task.ContinueWith(t => dialog.CloseWithoutCancelling());
			dialog.ShowDialog();
			return await task;
		}

		public async Task<ResultCell[,]> GetGaResultAsync(string account, string property, DateTime start, DateTime end, string dimensions, string segment, string metrics, string filters, int maxResults,
			bool ignoreQuotas, bool toValueArray, string viewId, CancellationToken cancellationToken, PageCursor cursor)
		{
			GaData data = await Send(ignoreQuotas, cancellationToken, () =>
			{
				var request = service.Data.Ga.Get(Ids(account, property, viewId), Day(start), Day(end), metrics);
				(request.Dimensions, request.Segment, request.Filters) = (NullIfEmpty(dimensions), NullIfEmpty(segment), NullIfEmpty(filters));
				(request.StartIndex, request.MaxResults) = NextPage(cursor, maxResults);
				return request;
			});
			var rows = data.Rows ?? new List<IList<string>>();
			return Paged(cursor, data.TotalResults, data.ColumnHeaders.Select(h => h.Name),
				rows.Select(row => row.Select(v => toValueArray ? ResultCell.Parse(v) : new ResultCell(v)).ToArray()).ToList());
		}

		public async Task<ResultCell[,]> GetMcfResultAsync(string account, string property, DateTime start, DateTime end, string dimensions, string metrics, string filters, int maxResults,
			bool ignoreQuotas, bool toValueArray, string viewId, CancellationToken cancellationToken, PageCursor cursor)
		{
			McfData data = await Send(ignoreQuotas, cancellationToken, () =>
			{
				var request = service.Data.Mcf.Get(Ids(account, property, viewId), Day(start), Day(end), metrics);
				(request.Dimensions, request.Filters) = (NullIfEmpty(dimensions), NullIfEmpty(filters));
				(request.StartIndex, request.MaxResults) = NextPage(cursor, maxResults);
				return request;
			});
			var rows = data.Rows ?? new List<IList<McfData.RowsData>>();
			return Paged(cursor, data.TotalResults, data.ColumnHeaders.Select(h => h.Name), rows.Select(row => row.Select(v =>
			{
				string value = v.PrimitiveValue ?? string.Join(" > ", v.ConversionPathValue.Select(node => node.NodeValue));
				return toValueArray ? ResultCell.Parse(value) : new ResultCell(value);
			}).ToArray()).ToList());
		}

		public async Task<ResultCell[,]> GetCustomDimensionsResultAsync(string account, string property, bool ignoreQuotas, CancellationToken cancellationToken, PageCursor cursor)
		{
			CustomDimensions data = await Send(ignoreQuotas, cancellationToken, () => service.Management.CustomDimensions.List(account, property));
			return Grid(new object[] { "Id", "Name", "Index", "Scope", "Active" },
				(data.Items ?? new List<CustomDimension>()).Select(d => new object[] { d.Id, d.Name, d.Index, d.Scope, d.Active }));
		}

		public async Task<ResultCell[,]> GetCustomMetricsResultAsync(string account, string property, bool ignoreQuotas, CancellationToken cancellationToken, PageCursor cursor)
		{
			CustomMetrics data = await Send(ignoreQuotas, cancellationToken, () => service.Management.CustomMetrics.List(account, property));
			return Grid(new object[] { "Id", "Name", "Index", "Scope", "Type", "Active" },
				(data.Items ?? new List<CustomMetric>()).Select(m => new object[] { m.Id, m.Name, m.Index, m.Scope, m.Type, m.Active }));
		}

		/// <summary>The view of the loaded accounts with the given id, read from the service.</summary>
		public ResultCell[,] GetProfileResult(string profileId, bool ignoreQuotas)
		{
			var owner = accounts.SelectMany(a => a.WebProperties.Select(p => new { Account = a.Id, Property = p }))
				.FirstOrDefault(x => x.Property.Profiles.Any(v => v.Id == profileId)) ?? throw new ArgumentException("No view " + profileId + " in the account.");
			Profile profile = Send(ignoreQuotas, CancellationToken.None, () => service.Management.Profiles.Get(owner.Account, owner.Property.Id, profileId)).GetAwaiter().GetResult();
			return Grid(new object[] { "Id", "Name", "Account Id", "Property Id", "Website URL", "Timezone", "Currency", "Type" },
				new[] { new object[] { profile.Id, profile.Name, profile.AccountId, profile.WebPropertyId, profile.WebsiteUrl, profile.Timezone, profile.Currency, profile.Type } });
		}

		private async Task<T> Send<T>(bool ignoreQuotas, CancellationToken cancellationToken, Func<AnalyticsBaseServiceRequest<T>> request)
		{
			if (!ignoreQuotas)
			{
				await quota.WaitAsync(cancellationToken);
			}
			try
			{
				return await request().ExecuteAsync(cancellationToken);
			}
			finally
			{
				if (!ignoreQuotas)
				{
					quota.Release();
				}
			}
		}

		/// <summary>"ga:" and the view id, or the first view of the property (id or name) of the account (id or name).</summary>
		private string Ids(string account, string property, string viewId)
		{
			if (string.IsNullOrEmpty(viewId))
			{
				viewId = accounts.Where(a => a.Id == account || a.Name == account).SelectMany(a => a.WebProperties)
					.FirstOrDefault(p => p.Id == property || p.Name == property)?.Profiles.FirstOrDefault()?.Id
					?? throw new ArgumentException("No view of " + property + " in " + account + ".");
			}
			return "ga:" + viewId;
		}

		/// <summary>Start index (1-based) and size of the cursor's next page, of at most maxResults rows in all.</summary>
		private static (int?, int?) NextPage(PageCursor cursor, int maxResults)
		{
			if (cursor.Take == 0)
			{
				cursor.Take = maxResults;
			}
			return (cursor.NextSkip + 1, cursor.NextTake);
		}

		private static string Day(DateTime date) => date.ToString("yyyy-MM-dd");

		private static string NullIfEmpty(string text) => string.IsNullOrEmpty(text) ? null : text;

		/// <summary>Counts the page's rows on the cursor; the header row goes above the first page only.</summary>
		private static ResultCell[,] Paged(PageCursor cursor, int? totalResults, IEnumerable<string> header, List<ResultCell[]> rows)
		{
			cursor.AvaliableRows = totalResults;
			cursor.FetchedRows += rows.Count;
			if (cursor.Page == 0)
			{
				rows.Insert(0, header.Select(name => new ResultCell(name)).ToArray());
			}
			return TaskPaneWizardUtils.ConvertToResultCellArray(rows);
		}

		private static ResultCell[,] Grid(object[] header, IEnumerable<object[]> rows)
		{
			return TaskPaneWizardUtils.ConvertToResultCellArray(new[] { header }.Concat(rows).Select(row => row.Select(value => new ResultCell(value)).ToArray()).ToList());
		}
	}
}
