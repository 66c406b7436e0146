using ExcelDna.Integration;
using ExcelDna.Registration;
using HtmlAgilityPack;
using Microsoft.Win32;
using SeoTools.Tracking;
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Controls;
using Exceptionless;
using System.Runtime.Caching;
using System.Net.Http.Headers;
using System.Windows;
using SeoTools;
using SeoTools.HTML;
using SeoTools.Networking;


namespace SeoTools {
	public partial class SeoToolsFunctions : IExcelAddIn {
		/// <summary>
		/// The preset functions differ only in the fixed pattern they pass to HtmlMeta.
		/// </summary>
		public static async Task<object> HtmlMetaPresetA(string url, CancellationToken cancellationToken) {
			Tracker.Track(nameof(HtmlMetaPresetA), maxEvents: 1);
			return await HtmlMeta(url, "PRESET_A_PATTERN", cancellationToken);
		}

		public static async Task<object> HtmlMetaPresetB(string url, CancellationToken cancellationToken) {
			Tracker.Track(nameof(HtmlMetaPresetB), maxEvents: 1);
			return await HtmlMeta(url, "PRESET_B_PATTERN", cancellationToken);
		}

		public static async Task<object> HtmlMetaPresetC(string url, CancellationToken cancellationToken) {
			Tracker.Track(nameof(HtmlMetaPresetC), maxEvents: 1);
			return await HtmlMeta(url, "PRESET_C_PATTERN", cancellationToken);
		}

		public static async Task<object> PageTitle(string url, CancellationToken token) {
			CancellationTokenSource linkedSource = null;
			try {
				// Linking lets either the cell's own token or the global source cancel the fetch.
				linkedSource = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
				// Validation runs inside the try, so a bad url becomes an error value in the cell
				// instead of an exception. Tracking comes after it, so rejected urls are not
				// counted.
				Required(url, nameof(PageTitle));
				Tracker.Track(nameof(PageTitle), maxEvents: 1);
				var res = await SeoToolsFetcher.FetchAsync(url, linkedSource.Token, false, false);
				return HtmlScraping.GetHtmlTitle(res);
			} catch (Exception e) {
				return ErrorManager.Instance.HandleError(nameof(PageTitle), e, null, true, new {url = url});
			}
			finally
			{
				linkedSource?.Dispose();
			}
		}

		[ExcelFunction(Description = "Returns http headers", Name = "SEO_HTTP_HEADER", Category = "SEO Tools",
			IsMacroType = true)]
		public static async Task<object> HttpHeaderFunc(string url,
			string http_header,
			[ExcelArgument(AllowReference = true, Name = "headers", Description = "Optional http headers")] CancellationToken
				token) {
			CancellationTokenSource linkedSource = null;
			try {
				linkedSource = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
				Required(url, nameof(HttpHeaderFunc));
				var res = await SeoToolsFetcher.FetchAsync(url, linkedSource.Token, false, false);
				// A null or empty header name returns every header as a two-column array of name
				// and value, one row per header key.
				if (string.IsNullOrEmpty(http_header)) {
					var resNc = res.Headers;
					var dataSource = new string[resNc.Count, 2];
					var cnt = 0;
					var keys = resNc.Keys;
					foreach (string key in keys) {
						dataSource[cnt, 0] = key;
						dataSource[cnt, 1] = resNc[key];
						cnt++;
					}

					return Adjust(dataSource);
				}

				// A missing header is returned as the configured null-value error instead of null.
				// Usage is tracked only when the header exists, and listing all headers is never
				// tracked.
				if (res.Headers[http_header] != null) {
					Tracker.Track(nameof(HttpHeaderFunc), maxEvents: 1);
					return res.Headers[http_header];
				}

				return SeoToolsConfig.ERROR_VALUE_NOT_FOUND;
			} catch (Exception e) {
				return ErrorManager.Instance.HandleError(nameof(HttpHeaderFunc), e, null, true,
					new {url = url, http_header = http_header});
			}
			finally
			{
				linkedSource?.Dispose();
			}
		}

		/// <summary>
		/// Because the function is volatile, Excel recalculates it on every recalculation, which
		/// repeats the request each time.
		/// </summary>
		[ExcelFunction(Description = "Returns status code for url", Name = "SEO_HTTP_STATUS", Category = "SEO Tools",
			IsMacroType = true, IsVolatile = true)]
		public static async Task<object> HttpStatusFunc(string url,
			[ExcelArgument(Name = "http request method")] [Optional, DefaultParameterValue(null)] string customMethod,
			string part = null, CancellationToken token = default(CancellationToken)) {
			CancellationTokenSource linkedSource = null;
			try {
				linkedSource = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
				Required(url, nameof(HttpStatusFunc));
				// A null or empty method or part falls back to the defaults.
				customMethod = string.IsNullOrEmpty(customMethod) ? "GET" : customMethod;
				part = string.IsNullOrEmpty(part) ? "all" : part;
				Tracker.Track(nameof(HttpStatusFunc), maxEvents: 1);
				return await HttpStatusLoader.GetHttpStatus(url, SeoToolsSettings.Instance.GlobalHttpSettings,
					customMethod, linkedSource.Token, part);
			} catch (Exception e) {
				return ErrorManager.Instance.HandleError(nameof(HttpStatusFunc), e, null, true, new {url = url});
			}
			finally
			{
				linkedSource?.Dispose();
			}
		}
	}
}
