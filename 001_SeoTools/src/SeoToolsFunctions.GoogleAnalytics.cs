using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using SeoTools.GoogleAnalytics;
using SeoTools.UI.TaskPaneWizard;

namespace SeoTools
{
	/// <summary>The starters of the Google Analytics state machines of SeoToolsFunctions.GoogleAnalyticsStateMachines.cs, and the fields of the custom-metrics one.</summary>
	public partial class SeoToolsFunctions : IExcelAddIn
	{
		[ExcelFunction(Description = "Returns the custom metrics of a Google Analytics property.", Category = "SeoTools", IsMacroType = true)]
		public static Task<object> GaCustomMetricsData(string accountId, string profileId, bool useCache)
		{
			var stateMachine = new CustomMetricsStateMachine { AccountId = accountId, ProfileId = profileId, UseCache = useCache, Builder = AsyncTaskMethodBuilder<object>.Create(), State = -1 };
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		[ExcelFunction(Description = "Returns the settings of a Google Analytics view.", Category = "SeoTools", IsMacroType = true)]
		public static Task<object> GaProfileData(string profileId, bool useSampling)
		{
			var stateMachine = new ProfileResultStateMachine { profileId = profileId, useSampling = useSampling, methodBuilder = AsyncTaskMethodBuilder<object>.Create(), state = -1 };
			stateMachine.methodBuilder.Start(ref stateMachine);
			return stateMachine.methodBuilder.Task;
		}

		private partial struct CustomMetricsStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder<object> Builder;
			public string AccountId;
			public string ProfileId;
			public bool UseCache;
			private CancellationTokenSource Cancellation;
			private GAManager Analytics;
			private List<ResultCell[,]> PageResults;
			private List<ResultCell[,]> CollectedPages;
			private TaskAwaiter LoadAwaiter;
			private TaskAwaiter<ResultCell[,]> PageAwaiter;
		}
	}
}
