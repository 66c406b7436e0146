using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Google.Api.Ads.AdWords.v201809;
using SeoTools.Tracking;
using SeoTools.UI.TaskPaneWizard;

namespace SeoTools.GoogleAdwords
{
	public partial class AdwordsManager
	{
		private partial struct KeywordsFetchStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// State 0 means resuming after the fetch was awaited; any other value starts a fresh
			/// call, so usage is tracked once per call and not again on resume.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				AdwordsManager owner = Owner;
				ResultCell[,] result;
				try
				{
					TaskAwaiter<ResultCell[,]> awaiter;
					if (state != 0)
					{
						// Tracking runs before the fetch, so a request is counted even when the
						// fetch later fails or is cancelled.
						Tracker.Track(Module1.adh<string>(1057830965u), maxEvents: 1);
						awaiter = new Functions.Keywords(owner.adWordsUser, AdwordsManager.GETKEYWORDSFIELDS, KeywordFilter, LanguageCode, LocationCode, SearchUrl, StartDate, EndDate, IncludeZeroImpressions, PageSize, Cursor, owner.requestThrottle).GetResultAsync(CancellationToken).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							// State and the awaiter must be stored before registering the
							// continuation, because it may run MoveNext on another thread right
							// away; passing ref this lets the builder keep these fields.
							State = 0;
							PendingAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = PendingAwaiter;
						// Clearing the stored awaiter drops the finished task so the struct no
						// longer holds it.
						PendingAwaiter = default(TaskAwaiter<ResultCell[,]>);
						State = -1;
					}
					// GetResult rethrows any failure or cancellation from the fetch, which the
					// catch turns into a faulted task.
					result = awaiter.GetResult();
				}
				catch (Exception exception)
				{
					// -2 marks the machine finished, so no later MoveNext restarts the fetch.
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult(result);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct CampaignsFetchStateMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder<ResultCell[,]> Builder;
			public AdwordsManager Owner;
			public string NameFilter;
			public string StatusFilter;
			public string LanguageCode;
			public DateTime StartDate;
			public DateTime EndDate;
			public bool IncludeZeroImpressions;
			public int PageSize;
			public SeoTools.Utils.PageCursor Cursor;
			public CancellationToken CancellationToken;
			/// <summary>
			/// Only meaningful while State is 0; it is reset as soon as the fetch resumes.
			/// </summary>
			private TaskAwaiter<ResultCell[,]> PendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				AdwordsManager owner = Owner;
				ResultCell[,] result;
				try
				{
					TaskAwaiter<ResultCell[,]> awaiter;
					if (state != 0)
					{
						Tracker.Track(Module1.adg<string>(2518205374u), maxEvents: 1);
						awaiter = new Functions.Campaigns(owner.adWordsUser, AdwordsManager.GETCAMPAIGNFIELDS, NameFilter, StatusFilter, LanguageCode, StartDate, EndDate, IncludeZeroImpressions, PageSize, Cursor, owner.requestThrottle).GetResultAsync(CancellationToken).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							PendingAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = PendingAwaiter;
						PendingAwaiter = default(TaskAwaiter<ResultCell[,]>);
						State = -1;
					}
					result = awaiter.GetResult();
				}
				catch (Exception exception)
				{
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult(result);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Each method turns one fetched entry into one display cell; passing an entry of the wrong
		/// type makes the cast throw.
		/// </summary>
		[Serializable]
		private sealed class CellHandlers
		{
			public static readonly CellHandlers Instance2 = new CellHandlers();

			internal ResultCell CampaignIdCell(object entry)
			{
				return new ResultCell { Value = (object)((Campaign)entry).id, NumberFormat = Module1.adg<string>(1486991561u) };
			}

			internal ResultCell CampaignNameCell(object entry)
			{
				return new ResultCell { Value = ((Campaign)entry).name };
			}

			internal ResultCell CampaignAdServingStatusCell(object entry)
			{
				return new ResultCell { Value = ((Campaign)entry).adServingOptimizationStatus.ToString() };
			}

			internal ResultCell CampaignBudgetAmountCell(object entry)
			{
				// Money arrives in micros, so 1,500,000 becomes 1.5; budget must be non-null here,
				// as there is no placeholder.
				return new ResultCell { Value = (object)(((Campaign)entry).budget.amount.microAmount / 1e+06), NumberFormat = Module1.ade<string>(2420414241u) };
			}

			internal ResultCell CampaignBudgetIdCell(object entry)
			{
				return new ResultCell { Value = (object)((Campaign)entry).budget.budgetId, NumberFormat = Module1.ade<string>(3355648188u) };
			}

			internal ResultCell CampaignBudgetNameCell(object entry)
			{
				return new ResultCell { Value = ((Campaign)entry).budget.name };
			}

			internal ResultCell CampaignBudgetReferenceCountCell(object entry)
			{
				return new ResultCell { Value = (object)((Campaign)entry).budget.referenceCount };
			}

			internal ResultCell CampaignBudgetStatusCell(object entry)
			{
				return new ResultCell { Value = ((Campaign)entry).budget.status.ToString() };
			}

			internal ResultCell CampaignBudgetDeliveryMethodCell(object entry)
			{
				return new ResultCell { Value = ((Campaign)entry).budget.deliveryMethod.ToString() };
			}

			internal ResultCell CampaignConversionOptimizerEligibleCell(object entry)
			{
				return new ResultCell { Value = (object)((Campaign)entry).conversionOptimizerEligibility.eligible };
			}

			internal ResultCell CampaignEndDateCell(object entry)
			{
				// The second index counts the character the first insert adds: with a yyyyMMdd
				// value and one-character separators, 4 and 7 split year, month and day.
				return new ResultCell { Value = ((Campaign)entry).endDate.Insert(4, Module1.ade<string>(1459539436u)).Insert(7, Module1.adc<string>(37484814u)) };
			}

			internal ResultCell CampaignConversionRejectionReasonsCell(object entry)
			{
				Campaign campaign = (Campaign)entry;
				return new ResultCell
				{
					Value = campaign.conversionOptimizerEligibility != null && campaign.conversionOptimizerEligibility.rejectionReasons != null
						? (object)string.Join(Module1.adh<string>(3014249780u), campaign.conversionOptimizerEligibility.rejectionReasons.Select(RejectionReasonToString).ToArray())
						: SeoToolsConfig.ERROR_VALUE_NOT_FOUND
				};
			}

			internal string RejectionReasonToString(ConversionOptimizerEligibilityRejectionReason reason)
			{
				return reason.ToString();
			}

			internal ResultCell CampaignServingStatusCell(object entry)
			{
				return new ResultCell { Value = ((Campaign)entry).servingStatus.ToString() };
			}

			internal ResultCell CampaignStartDateCell(object entry)
			{
				return new ResultCell { Value = ((Campaign)entry).startDate.Insert(4, Module1.adc<string>(37484814u)).Insert(7, Module1.ade<string>(1459539436u)) };
			}

			internal ResultCell CampaignStatusCell(object entry)
			{
				return new ResultCell { Value = ((Campaign)entry).status.ToString() };
			}

			internal ResultCell CampaignTargetContentNetworkCell(object entry)
			{
				return new ResultCell { Value = (object)((Campaign)entry).networkSetting.targetContentNetwork };
			}

			internal ResultCell CampaignTargetGoogleSearchCell(object entry)
			{
				return new ResultCell { Value = (object)((Campaign)entry).networkSetting.targetGoogleSearch };
			}

			internal ResultCell CampaignTargetPartnerSearchCell(object entry)
			{
				return new ResultCell { Value = (object)((Campaign)entry).networkSetting.targetPartnerSearchNetwork };
			}

			internal ResultCell CampaignTargetSearchNetworkCell(object entry)
			{
				return new ResultCell { Value = (object)((Campaign)entry).networkSetting.targetSearchNetwork };
			}

			internal string ResultFieldKey(AdwordsManager.ResultField field)
			{
				return field.Identifier;
			}

			internal ResultCell CriterionIdCell(object entry)
			{
				return new ResultCell { Value = (object)((AdGroupCriterion)entry).criterion.id, NumberFormat = Module1.adf<string>(530327958u) };
			}

			internal ResultCell AdGroupIdCell(object entry)
			{
				return new ResultCell { Value = (object)((AdGroupCriterion)entry).adGroupId, NumberFormat = Module1.adh<string>(3010102939u) };
			}

			internal ResultCell KeywordTextCell(object entry)
			{
				// The criterion must be a Keyword, or the cast throws.
				return new ResultCell { Value = ((Keyword)((AdGroupCriterion)entry).criterion).text };
			}

			internal ResultCell KeywordMatchTypeCell(object entry)
			{
				return new ResultCell { Value = ((Keyword)((AdGroupCriterion)entry).criterion).matchType.ToString() };
			}

			internal ResultCell ApprovalStatusCell(object entry)
			{
				ResultCell cell = new ResultCell();
				// Only biddable criteria carry approval data; others get the placeholder, since
				// ToString never returns null.
				BiddableAdGroupCriterion criterion = entry as BiddableAdGroupCriterion;
				object value = criterion != null ? criterion.approvalStatus.ToString() : null;
				if (value == null)
				{
					value = SeoToolsConfig.ERROR_VALUE_NOT_FOUND;
				}
				cell.Value = value;
				return cell;
			}

			internal ResultCell DisapprovalReasonsCell(object entry)
			{
				// Non-biddable entries and a null reason list both show the placeholder.
				return new ResultCell
				{
					Value = entry is BiddableAdGroupCriterion
						? ((BiddableAdGroupCriterion)entry).disapprovalReasons != null
							? (object)string.Join(Module1.ade<string>(2843087419u), ((BiddableAdGroupCriterion)entry).disapprovalReasons.Select(DisapprovalReasonText).ToArray())
							: SeoToolsConfig.ERROR_VALUE_NOT_FOUND
						: SeoToolsConfig.ERROR_VALUE_NOT_FOUND
				};
			}

			internal string DisapprovalReasonText(string reason)
			{
				return reason.ToString();
			}

			internal ResultCell FirstPageCpcCell(object entry)
			{
				return new ResultCell
				{
					Value = entry is BiddableAdGroupCriterion
						? ((BiddableAdGroupCriterion)entry).firstPageCpc != null
							? (object)(((BiddableAdGroupCriterion)entry).firstPageCpc.amount.microAmount / 1e+06)
							: SeoToolsConfig.ERROR_VALUE_NOT_FOUND
						: SeoToolsConfig.ERROR_VALUE_NOT_FOUND,
					NumberFormat = Module1.adc<string>(2498844999u)
				};
			}

			internal ResultCell QualityScoreCell(object entry)
			{
				// Non-biddable entries and a missing quality block show the placeholder.
				return new ResultCell
				{
					Value = entry is BiddableAdGroupCriterion
						? ((BiddableAdGroupCriterion)entry).qualityInfo != null
							? (object)((BiddableAdGroupCriterion)entry).qualityInfo.qualityScore
							: SeoToolsConfig.ERROR_VALUE_NOT_FOUND
						: SeoToolsConfig.ERROR_VALUE_NOT_FOUND
				};
			}

			internal ResultCell UserStatusCell(object entry)
			{
				// The placeholder appears only for non-biddable entries; the status itself is
				// always written out as text.
				return new ResultCell { Value = entry is BiddableAdGroupCriterion ? (object)((BiddableAdGroupCriterion)entry).userStatus.ToString() : SeoToolsConfig.ERROR_VALUE_NOT_FOUND };
			}

			internal ResultCell SystemServingStatusCell(object entry)
			{
				return new ResultCell { Value = entry is BiddableAdGroupCriterion ? (object)((BiddableAdGroupCriterion)entry).systemServingStatus.ToString() : SeoToolsConfig.ERROR_VALUE_NOT_FOUND };
			}

			internal string ResultFieldIdentifier(AdwordsManager.ResultField field)
			{
				return field.Identifier;
			}
		}

		/// <summary>
		/// Every cell method above matches this signature, so each result column can be bound to
		/// one of them.
		/// </summary>
		public delegate SeoTools.UI.TaskPaneWizard.ResultCell GetResultCellDelegate(object entry);
	}
}
