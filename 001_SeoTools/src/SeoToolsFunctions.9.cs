using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using SeoTools.Analysis;
using SeoTools.Networking;
using SeoTools.Tracking;
using SeoTools.Utils;
using SeoTools.Utils.JsonPath;

namespace SeoTools
{
	public partial class SeoToolsFunctions : IExcelAddIn
	{
		private static async Task<object> GetImgInfoAsync(string inputUrl, CancellationToken token, string selector, bool asImages)
		{
			// Created outside the try so the catch block can still report the requested URL.
			ImageUrlContext imageUrl = new ImageUrlContext();
			imageUrl.url = inputUrl;
			object result;
			try
			{
				FetchContext fetchContext = new FetchContext();
				fetchContext.context = imageUrl;
				// The linked source cancels when either the caller's token or the add-in-wide
				// token is cancelled.
				fetchContext.cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(token, SeoToolsFunctions.SeoToolsFunctionsCancellationTokenSource.Token);
				SeoToolsFunctions.ThrowIfUndefined(fetchContext.context.url, Module1.adh<string>(1457246120u));
				SeoToolsFunctions.ThrowIfUndefined(selector, Module1.adh<string>(2521360715u));
				Tracker.Track(Module1.adh<string>(2134010186u), null, new int?(1));
				List<ImageProperties> list = new List<ImageProperties>();
				// Wrapped in a one-item list so the result goes through the same field selection
				// used for lists of images.
				list.Add(await SeoToolsFunctions.TaskQueue.RunAsync<ImageProperties>(fetchContext.GetCachedImageProperties));
				result = ArrayUtils.SelectFields<ImageProperties>(list, selector, !asImages);
			}
			catch (Exception exception)
			{
				// The anonymous object passes the call's arguments along with the error so they
				// can be reported.
				result = ErrorManager.Instance.HandleError(Module1.ade<string>(3810783086u), exception, null, true, new { inputUrl = imageUrl.url, selector, asImages });
			}
			return result;
		}

		private static async Task<object> GetIpPrefixAsync(CancellationToken token, string host)
		{
			object result;
			try
			{
				CancellationTokenSource.CreateLinkedTokenSource(token, SeoToolsFunctions.SeoToolsFunctionsCancellationTokenSource.Token);
				SeoToolsFunctions.ThrowIfUndefined(host, Module1.adg<string>(411534643u));
				string address = null;
				Tracker.Track(Module1.adh<string>(3781349294u), null, new int?(1));
				// A host that matches this pattern is used as it is, with no DNS lookup.
				if (new Regex(Module1.ade<string>(969820231u)).IsMatch(host))
				{
					address = host;
				}
				else
				{
					address = await HostResolver.GetFirstAddressAsync(UriUtils.UrlProperty(host, Module1.adh<string>(3857173792u), null, null, Module1.adc<string>(4213929153u)));
				}
				// If no address is resolved, the cell gets the configured null value rather than
				// an error.
				if (address == null)
				{
					result = SeoToolsConfig.ErrorNullValue;
				}
				else
				{
					result = address.Substring(0, address.LastIndexOf('.'));
				}
			}
			catch (Exception exception)
			{
				result = ErrorManager.Instance.HandleError(Module1.adc<string>(4014123552u), exception, null, true, new { host });
			}
			return result;
		}

		private static async Task<object> IsDomainRegisteredAsync(CancellationToken token, string domain)
		{
			object result;
			try
			{
				CancellationTokenSource cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, SeoToolsFunctions.SeoToolsFunctionsCancellationTokenSource.Token);
				SeoToolsFunctions.ThrowIfUndefined(domain, Module1.adc<string>(2868850505u));
				// Reassigning domain here means the error message below shows the normalized value
				// if a later step fails.
				domain = UriUtils.UrlProperty(domain, Module1.adg<string>(2813888745u), null, null, Module1.ade<string>(3176773319u));
				Tracker.Track(Module1.adh<string>(5780996u), null, new int?(1));
				result = await WhoIs.IsDomainRegistered(domain, cancellationTokenSource.Token);
			}
			catch (Exception exception)
			{
				result = ErrorManager.Instance.HandleError(Module1.ade<string>(3743737059u), exception, Module1.adh<string>(4075160270u) + domain + Module1.ade<string>(2741135124u), true, new { domain });
			}
			return result;
		}

		private static async Task<object> CountTextOccurrencesInAsync(CancellationToken token, string url, string pattern, bool useHtmlText, bool ignoreCase)
		{
			object result;
			try
			{
				CancellationTokenSource cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, SeoToolsFunctions.SeoToolsFunctionsCancellationTokenSource.Token);
				SeoToolsFunctions.ThrowIfUndefined(url, Module1.adf<string>(3457474732u));
				SeoToolsFunctions.ThrowIfUndefined(pattern, Module1.adh<string>(844307569u));
				// The fetch comes before tracking, so a failed fetch is not tracked.
				SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, cancellationTokenSource.Token, false, false);
				Tracker.Track(Module1.ade<string>(685260675u), null, new int?(1));
				// Counts either in the text taken from the parsed HTML or in the raw response
				// body.
				result = (useHtmlText ? HtmlTextAnalysis.CountOccurrencesInText(fetchResult.HtmlDocument, pattern, ignoreCase) : StringUtils.CountOccurrences(fetchResult.Body, pattern, ignoreCase));
			}
			catch (Exception exception)
			{
				result = ErrorManager.Instance.HandleError(Module1.adg<string>(343032297u), exception, null, true, new { url, pattern, ignoreCase, useHtmlText });
			}
			return result;
		}

		private static async Task<object> JsonPathOnUrlAsync(string inputUrl, string jsonPath, string settings)
		{
			object result;
			try
			{
				CancellationTokenSource cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(SeoToolsFunctions.SeoToolsFunctionsCancellationTokenSource.Token);
				SeoToolsFunctions.ThrowIfUndefined(inputUrl, Module1.adf<string>(1736881628u));
				result = SeoToolsFunctions.ToResult<object>(await SeoToolsFunctions._JsonPathOnUrl(inputUrl, jsonPath, HttpSettings.Parse(settings), cancellationTokenSource.Token));
			}
			catch (Exception exception)
			{
				result = ErrorManager.Instance.HandleError(Module1.ade<string>(3442802055u), exception, null, true, new { inputUrl, jsonPath, settings });
			}
			return result;
		}

		private static async Task<object[,]> _JsonPathOnUrl(string url, string jsonPath, HttpSettings httpSettings, CancellationToken token)
		{
			SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, null, httpSettings, (SeoToolsNannyAsync.Contract)null, token, false, false);
			IEnumerable<string> values = JsonPathUtils.GetValues(fetchResult.Body, jsonPath);
			Tracker.Track(Module1.ade<string>(1370552158u), null, new int?(1));
			return ArrayUtils.Transpose((IEnumerable<object>)values);
		}
	}
}
