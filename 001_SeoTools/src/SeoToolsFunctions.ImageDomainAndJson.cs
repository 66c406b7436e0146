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
		[ExcelFunction(Description = "Returns the chosen properties (size, type, EXIF) of an image", Category = "SeoTools", IsMacroType = true)]
		public static async Task<object> ImageProperties(string inputUrl, string selector, bool asImages, CancellationToken token)
		{
			object result;
			CancellationTokenSource cancellationSource = null;
			try
			{
				// The linked source cancels when either the caller's token or the add-in-wide
				// token is cancelled.
				cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(token, SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token);
				SeoToolsFunctions.Required(inputUrl, Module1.adh<string>(1457246120u));
				SeoToolsFunctions.Required(selector, Module1.adh<string>(2521360715u));
				Tracker.Track(Module1.adh<string>(2134010186u), maxEvents: 1);
				List<ImageProperties> list = new List<ImageProperties>();
				// Wrapped in a one-item list so the result goes through the same field selection
				// used for lists of images.
				list.Add(await SeoToolsFunctions.TaskQueue.RunAsync<ImageProperties>(() => SeoTools.ImageProperties.Get(inputUrl, cancellationSource.Token)));
				result = ArrayUtils.SelectFields<ImageProperties>(list, selector, !asImages);
			}
			catch (Exception exception)
			{
				// The anonymous object passes the call's arguments along with the error so they
				// can be reported.
				result = ErrorManager.Instance.HandleError(Module1.ade<string>(3810783086u), exception, null, true, new { inputUrl, selector, asImages });
			}
			finally
			{
				cancellationSource?.Dispose();
			}
			return result;
		}

		[ExcelFunction(Description = "Returns the first three parts of the IP address of a host", Category = "SeoTools", IsMacroType = true)]
		public static async Task<object> GetIpPrefixAsync(string host, CancellationToken token)
		{
			object result;
			CancellationTokenSource cancellationTokenSource = null;
			try
			{
				cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token);
				SeoToolsFunctions.Required(host, Module1.adg<string>(411534643u));
				string address = null;
				Tracker.Track(Module1.adh<string>(3781349294u), maxEvents: 1);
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
					result = SeoToolsConfig.ERROR_VALUE_NOT_FOUND;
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
			finally
			{
				cancellationTokenSource?.Dispose();
			}
			return result;
		}

		[ExcelFunction(Description = "Returns whether a domain is registered (WHOIS)", Category = "SeoTools", IsMacroType = true)]
		public static async Task<object> IsDomainRegistered(string domain, CancellationToken token)
		{
			object result;
			CancellationTokenSource cancellationTokenSource = null;
			try
			{
				cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token);
				SeoToolsFunctions.Required(domain, Module1.adc<string>(2868850505u));
				// Reassigning domain here means the error message below shows the normalized value
				// if a later step fails.
				domain = UriUtils.UrlProperty(domain, Module1.adg<string>(2813888745u), null, null, Module1.ade<string>(3176773319u));
				Tracker.Track(Module1.adh<string>(5780996u), maxEvents: 1);
				result = await Networking.WhoIs.IsDomainRegistered(domain, cancellationTokenSource.Token);
			}
			catch (Exception exception)
			{
				result = ErrorManager.Instance.HandleError(Module1.ade<string>(3743737059u), exception, Module1.adh<string>(4075160270u) + domain + Module1.ade<string>(2741135124u), true, new { domain });
			}
			finally
			{
				cancellationTokenSource?.Dispose();
			}
			return result;
		}

		[ExcelFunction(Description = "Counts the occurrences of a text on a web page", Category = "SeoTools", IsMacroType = true)]
		public static async Task<object> CountTextOccurrencesInAsync(string url, string pattern, bool useHtmlText, bool ignoreCase, CancellationToken token)
		{
			object result;
			CancellationTokenSource cancellationTokenSource = null;
			try
			{
				cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token);
				SeoToolsFunctions.Required(url, Module1.adf<string>(3457474732u));
				SeoToolsFunctions.Required(pattern, Module1.adh<string>(844307569u));
				// The fetch comes before tracking, so a failed fetch is not tracked.
				SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, cancellationTokenSource.Token, false, false);
				Tracker.Track(Module1.ade<string>(685260675u), maxEvents: 1);
				// Counts either in the text taken from the parsed HTML or in the raw response
				// body.
				result = (useHtmlText ? HtmlTextAnalysis.CountOccurrencesInText(fetchResult.HtmlDocument, pattern, ignoreCase) : StringUtils.CountOccurrences(fetchResult.Body, pattern, ignoreCase));
			}
			catch (Exception exception)
			{
				result = ErrorManager.Instance.HandleError(Module1.adg<string>(343032297u), exception, null, true, new { url, pattern, ignoreCase, useHtmlText });
			}
			finally
			{
				cancellationTokenSource?.Dispose();
			}
			return result;
		}

		[ExcelFunction(Description = "Returns the values of a JSONPath in the JSON of a URL", Category = "SeoTools", IsMacroType = true)]
		public static async Task<object> JsonPathOnUrl(string inputUrl, string jsonPath, string settings)
		{
			object result;
			CancellationTokenSource cancellationTokenSource = null;
			try
			{
				cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token);
				SeoToolsFunctions.Required(inputUrl, Module1.adf<string>(1736881628u));
				result = SeoToolsFunctions.Adjust<object>(await SeoToolsFunctions._JsonPathOnUrl(inputUrl, jsonPath, HttpSettings.Parse(settings), cancellationTokenSource.Token));
			}
			catch (Exception exception)
			{
				result = ErrorManager.Instance.HandleError(Module1.ade<string>(3442802055u), exception, null, true, new { inputUrl, jsonPath, settings });
			}
			finally
			{
				cancellationTokenSource?.Dispose();
			}
			return result;
		}

		public static async Task<object[,]> _JsonPathOnUrl(string url, string jsonPath, HttpSettings httpSettings, CancellationToken token)
		{
			SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, null, httpSettings, (SeoToolsNannyAsync.Contract)null, token, false, false);
			IEnumerable<string> values = JsonPathUtils.GetValues(fetchResult.Body, jsonPath);
			Tracker.Track(Module1.ade<string>(1370552158u), maxEvents: 1);
			return ArrayUtils.Transpose((IEnumerable<object>)values);
		}

		/// <summary>Runs the image downloads of ImageProperties, at most five at a time.</summary>
		private static readonly RequestThrottlingDevice TaskQueue = new RequestThrottlingDevice(5);
	}
}
