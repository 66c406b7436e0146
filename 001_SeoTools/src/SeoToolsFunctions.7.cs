using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using ExcelDna.Integration;
using SeoTools.Analysis;
using SeoTools.HTML;
using SeoTools.Helpers;
using SeoTools.Tracking;
using HtmlAgilityPack;
using Microsoft.VisualBasic.CompilerServices;
using Module1 = global::Module1;

namespace SeoTools;

public partial class SeoToolsFunctions : IExcelAddIn
{
	public static async Task<object> GetPageContent(string url, string settings, CancellationToken token, bool stripTags = false)
	{
		object result;
		try
		{
			// Cancelling either the caller's token or ayc.Token cancels the fetch, since the
			// linked source observes both.
			using CancellationTokenSource s = CancellationTokenSource.CreateLinkedTokenSource(token, ayc.Token);
			azl(url, Module1.adh<string>(3481947545u));
			// Only this function passes parsed settings to the fetcher. A parse failure lands in
			// the catch below like any fetch error.
			SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, null, HttpSettings.Parse(settings), null, s.Token, false, false);
			if (!stripTags)
			{
				// A null body comes back as an empty string, so the cell shows blank.
				result = fetchResult.Body ?? string.Empty;
			}
			else
			{
				IEnumerable<string> textNodes = HtmlTextAnalysis.GetTextNodes(fetchResult.HtmlDocument);
				result = string.Join(Module1.adg<string>(3790320454u), textNodes) ?? string.Empty;
			}
		}
		catch (Exception ex)
		{
			// Every exception, cancellation included, becomes the error value from HandleError, so
			// nothing propagates to Excel.
			ErrorManager errorManager = ErrorManager.Instance;
			string file = Module1.adf<string>(3549123519u);
			var project = new UrlSettingsPair<string, string>(url, settings);
			result = errorManager.HandleError(file, ex, null, true, project);
		}
		return result;
	}

	public static async Task<object> HtmlFirst(string url, string contentSelector, int contentRow, CancellationToken token)
	{
		object result;
		try
		{
			using CancellationTokenSource s = CancellationTokenSource.CreateLinkedTokenSource(token, ayc.Token);
			azl(url, Module1.ade<string>(1722768878u));
			azl(contentSelector, Module1.adg<string>(1172019944u));
			// Zero or negative rows are clamped, so -3 reads as 1, the first match.
			if (contentRow < 1)
			{
				contentRow = 1;
			}
			// Lowercased with the current culture. The reassigned value is also what the error
			// report receives.
			contentSelector = contentSelector.ToLower();
			Tracker.Track(Module1.adh<string>(2453137761u), null, 1);
			SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, null, null, null, s.Token, false, false);
			// No match yields an empty string rather than null.
			result = HtmlScraping.GetHtmlFirst(fetchResult, contentSelector, contentRow) ?? "";
		}
		catch (Exception ex)
		{
			ErrorManager errorManager = ErrorManager.Instance;
			string file = Module1.adc<string>(1200961718u);
			var project = new UrlTagIndexTriple<string, string, int>(url, contentSelector, contentRow);
			result = errorManager.HandleError(file, ex, null, true, project);
		}
		return result;
	}

	public static async Task<object> HtmlMetaFirst(string url, string metaName, CancellationToken token)
	{
		object result;
		try
		{
			using CancellationTokenSource s = CancellationTokenSource.CreateLinkedTokenSource(token, ayc.Token);
			azl(url, Module1.adc<string>(3309906068u));
			azl(metaName, Module1.ade<string>(3627564688u));
			Tracker.Track(Module1.adh<string>(3683412302u), null, 1);
			SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, s.Token, false, false);
			result = HtmlScraping.GetHtmlMeta(fetchResult, metaName);
		}
		catch (Exception ex)
		{
			ErrorManager errorManager = ErrorManager.Instance;
			string file = Module1.adh<string>(2359598208u);
			var project = new UrlMetaPair<string, string>(url, metaName);
			result = errorManager.HandleError(file, ex, null, true, project);
		}
		return result;
	}

	[ExcelFunction(Name = "HTMLCanonical", Description = "Fetches HTML canonical content on the url given.")]
	public static async Task<object> HtmlCanonical(string url, CancellationToken token)
	{
		object result;
		try
		{
			using CancellationTokenSource s = CancellationTokenSource.CreateLinkedTokenSource(token, ayc.Token);
			azl(url, Module1.adf<string>(1736881628u));
			Tracker.Track(Module1.adc<string>(1817808899u), null, 1);
			SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, null, null, null, s.Token, false, false);
			result = HtmlScraping.GetHtmlCanonical(fetchResult);
		}
		catch (Exception ex)
		{
			ErrorManager errorManager = ErrorManager.Instance;
			string file = Module1.adh<string>(3453426841u);
			var project = new UrlBox<string>(url);
			result = errorManager.HandleError(file, ex, null, true, project);
		}
		return result;
	}

	public static async Task<object> HtmlH1(string url, CancellationToken token)
	{
		// Records its own event, then HtmlFirst records its generic one as well.
		Tracker.Track(Module1.adg<string>(1319961131u), null, 1);
		// Row is fixed at 1, so only the first matching heading is returned.
		return await HtmlFirst(url, Module1.adh<string>(3776951855u), 1, token);
	}

	public static async Task<object> HtmlH2(string url, CancellationToken token)
	{
		Tracker.Track(Module1.adf<string>(2820396648u), null, 1);
		return await HtmlFirst(url, Module1.adh<string>(2036073194u), 1, token);
	}

	public static async Task<object> HtmlH3(string url, CancellationToken token)
	{
		Tracker.Track(Module1.ade<string>(2173560247u), null, 1);
		return await HtmlFirst(url, Module1.adg<string>(1275320275u), 1, token);
	}
}
