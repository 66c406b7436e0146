using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Exceptionless;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using Google.Apis.Auth.OAuth2;
using HtmlAgilityPack;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using SeoTools.GoogleAnalytics;
using SeoTools.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using LiteDB;
using RestSharp;
using Convert = System.Convert;
using File = System.IO.File;
using Match = System.Text.RegularExpressions.Match;


namespace SeoTools
{
	public partial class SeoToolsFunctions : IExcelAddIn
	{
		[ExcelFunction(Description = "Returns a Google Analytics report: the metrics by the dimensions of a view over the dates.", Category = "SeoTools", IsMacroType = true)]
		public static async Task<object> GaData(string account, string property, object dateStart, object dateEnd, string dimensions, string segment, string metrics, string filters, int maxResults, bool ignoreQuotas, bool toValueArray, string viewId)
		{
			// Linking to ApplicationLevelUdfCancellationTokenSource.Token lets a cancel there stop the account load and every page
			// request below, since each one gets this token.
			var	tokenSource =
				CancellationTokenSource.CreateLinkedTokenSource(
					ApplicationLevelUdfCancellationTokenSource.Token);

			try
			{
				// Dates are parsed before any network call, so a bad date ends up in the general
				// error handler.
				DateTime startDt = ExcelUtils.ParseDate(dateStart);
				DateTime endDt = ExcelUtils.ParseDate(dateEnd);


				// Zero or negative values fall back to 500 rows.
				maxResults = maxResults >= 1 ? maxResults : 500;

				var gaMan = GAManager.Instance;
				if (!gaMan.IsAccountLoaded)
				{
					await gaMan.LoadAccountAsync(tokenSource.Token);
				}

				PageCursor controller = new PageCursor
				{
					PageSize = 1000
				};

				List<ResultCell[,]> list = new List<ResultCell[,]>();
				while (true)
				{
					// Page is zero-based, hence the +1; the total shows "?" while Pages is still
					// null.
					SeoToolsUtils.SetStatusBar($"Загрузка данных {account}, {property}, стр.{controller.Page + 1} из {controller.Pages?.ToString() ?? "?"}");
					var res = await gaMan.GetGaResultAsync(account, property, startDt, endDt, dimensions, segment, metrics, filters, maxResults, ignoreQuotas, toValueArray, viewId, 
						tokenSource.Token, controller);
					list.Add(res);

					// Each page's block is appended before the cursor advances, so the list keeps
					// request order; the loop ends only when IncrPage returns false.
					if (!controller.IncrPage()) break;
				}

				object ret = TaskPaneWizardUtils.ConvertToObjectArray(list, null, false);

				return ret;
			}
			catch (CancelledException)
			{
				// A cancelled load returns an empty string, leaving the cell blank instead of
				// showing an error.
				return string.Empty;
			}
			catch (Exception x)
			{
				// Any other failure returns the handled error message in place of data, with the
				// call arguments passed as context.
				object ret = ErrorManager.Instance.HandleError("Не удалось загрузить Google Analytics отчет. Ошибка: {%message%}", x, null, true,
					new
					{
						account,
						property,
						dateStart,
						dateEnd,
						dimensions,
						metrics,
						filters,
						maxResults,
						ignoreQuotas,
						toValueArray,
						viewId
					});

				return ret;

			}
			finally
			{
				// This runs after success, cancel and error alike, so the status bar never keeps a
				// stale page count.
				SeoToolsUtils.ClearStatusBar();
				tokenSource.Dispose();
			}
		}
		
		[ExcelFunction(Description = "Returns a Google Analytics multi-channel funnels report of a view over the dates.", Category = "SeoTools", IsMacroType = true)]
		public static async Task<object> GaDataMcf(string account, string property, object dateStart, object dateEnd, string dimensions, string metrics, string filters, int maxResults,
			bool ignoreQuotas, bool toValueArray, string viewId)
		{
			var tokenSource =
				CancellationTokenSource.CreateLinkedTokenSource(
					ApplicationLevelUdfCancellationTokenSource.Token);

			try
			{
				DateTime startDt = ExcelUtils.ParseDate(dateStart);
				DateTime endDt = ExcelUtils.ParseDate(dateEnd);


				// Zero or negative values fall back to 1000 rows, unlike the standard report's
				// 500.
				maxResults = maxResults >= 1 ? maxResults : 1000;

				var gaMan = GAManager.Instance;
				if (!gaMan.IsAccountLoaded)
				{
					await gaMan.LoadAccountAsync(tokenSource.Token);
				}

				PageCursor controller = new PageCursor
				{
					PageSize = 1000
				};

				List<ResultCell[,]> list = new List<ResultCell[,]>();
				while (true)
				{
					SeoToolsUtils.SetStatusBar($"Загрузка данных {account}, {property}, стр.{controller.Page + 1} из {controller.Pages?.ToString() ?? "?"}");
					var res = await gaMan.GetMcfResultAsync(account, property, startDt, endDt, dimensions, metrics, filters, maxResults, ignoreQuotas, toValueArray, viewId, 
						tokenSource.Token, controller);
					list.Add(res);

					if (!controller.IncrPage()) break;
				}

				object ret = TaskPaneWizardUtils.ConvertToObjectArray(list, null, false);

				return ret;
			}
			catch (CancelledException)
			{
				return string.Empty;
			}
			catch (Exception x)
			{
				object ret = ErrorManager.Instance.HandleError("Не удалось загрузить Google Analytics отчет. Ошибка: {%message%}", x, null, true,
					new
					{
						account,
						property,
						dateStart,
						dateEnd,
						dimensions,
						metrics,
						filters,
						maxResults,
						ignoreQuotas,
						toValueArray,
						viewId
					});

				return ret;

			}
			finally
			{
				SeoToolsUtils.ClearStatusBar();
				tokenSource.Dispose();
			}
		}
		[ExcelFunction(Description = "Returns the custom dimensions of a Google Analytics property.", Category = "SeoTools", IsMacroType = true)]
		public static async Task<object> GaCustomDimansionsData(string account, string property, bool ignoreQuotas)
		{
			var tokenSource =
				CancellationTokenSource.CreateLinkedTokenSource(
					ApplicationLevelUdfCancellationTokenSource.Token);

			try
			{
				var gaMan = GAManager.Instance;
				if (!gaMan.IsAccountLoaded)
				{
					await gaMan.LoadAccountAsync(tokenSource.Token);
				}

				var list = new List<ResultCell[,]>();

				// Custom dimensions come from a single request with no cursor, so there is no
				// paging loop.
				var res = await gaMan.GetCustomDimensionsResultAsync(account, property, ignoreQuotas, tokenSource.Token, null);
				list.Add(res);

				object ret = TaskPaneWizardUtils.ConvertToObjectArray(list, null, false);

				return ret;
			}
			catch (CancelledException)
			{
				return string.Empty;
			}
			catch (Exception x)
			{
				object ret = ErrorManager.Instance.HandleError("Не удалось загрузить Google Analytics custom dimansions. Ошибка: {%message%}", x, null, true,
					new
					{
						account,
						property,
						ignoreQuotas
					});

				return ret;

			}
			finally
			{
				SeoToolsUtils.ClearStatusBar();
				tokenSource.Dispose();
			}
		}
	}
}
