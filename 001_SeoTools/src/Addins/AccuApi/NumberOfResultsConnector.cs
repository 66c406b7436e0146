#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using SeoTools.Connectors;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;

#endregion

namespace SeoTools.Addins.AccuApi
{
	public class NumberOfResultsConnector : AbstractConnector
	{
		public NumberOfResultsConnector(XElement xElement, Suite suite)
			: base(xElement, suite)
		{
		}

		public override ResultField[] GetHeaders()
		{
			return new ResultField[]
			{
				new ResultField { Identifier = Strings.Identifiers.HEADER_NUMBER_OF_RESULTS, Title = Strings.Titles.NUMBER_OF_RESULTS }
			};
		}

		public override async Task<ResultCell[,]> GetResult(object[] values, bool hideStatusBar, PageCursor cursor, Dictionary<string, object> cache, CancellationToken ct)
		{
			var queryParameters = await this.GetModel(values, cursor);
			// Only the timeout is checked for presence and falls back to 60000; every other
			// parameter is read and cast to string directly.
			var result = await AccuApiMethods.GetResults(
				(string)queryParameters.Dictionary[Strings.ApiMethods.PARAMETER_KEY],
				(string)queryParameters.Dictionary[Strings.ApiMethods.PARAMETER_LOCATION],
				(string)queryParameters.Dictionary[Strings.ApiMethods.PARAMETER_LANGUAGE],
				(string)queryParameters.Dictionary[Strings.ApiMethods.PARAMETER_SEARCHTERM],
				(string)queryParameters.Dictionary[Strings.ApiMethods.PARAMETER_CATEGORY],
				(string)queryParameters.Dictionary[Strings.ApiMethods.PARAMETER_TOPCOUNT],
				Convert.ToInt32(queryParameters.Dictionary.ContainsKey(Strings.ApiMethods.PARAMETER_TIMEOUT) ? queryParameters.Dictionary[Strings.ApiMethods.PARAMETER_TIMEOUT] : 60000), ct);

			var numberOfResults = (long)result.Result["numOfResults"].Value<long>();

			// Tracking runs only after the count has been read, so a failed request or missing
			// field is not recorded as a use.
			Tracking.Tracker.Track(Strings.LogCategory.FUNCTIONS + this.FullIdentifier, null, 1);
			// A 1x1 grid, matching the single header returned by GetHeaders.
			return new ResultCell[,] { { new ResultCell { Value = numberOfResults } } };
		}

		public override Task ShowDebugger(ConnectorModel model, PageCursor cursor)
		{
			throw new NotImplementedException();
		}
	}
}
