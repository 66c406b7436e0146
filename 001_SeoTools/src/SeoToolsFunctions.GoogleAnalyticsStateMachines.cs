using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using SeoTools.GoogleAnalytics;
using SeoTools.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using Exception = System.Exception;
using Type = System.Type;
using Window = System.Windows.Window;


namespace SeoTools
{
	public partial class SeoToolsFunctions : IExcelAddIn
	{
		private partial struct CustomMetricsStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// Runs the custom-metrics request in steps. State -1 means running, 0 means waiting on
			/// the account load, 1 means waiting on the metrics page, and -2 means finished. Each
			/// await that is not yet complete stores its awaiter, returns, and resumes here at the
			/// matching branch.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				object result = null;
				try
				{
					// True on the first entry (-1) and false on resume (0 or 1). The linked source
					// is built only once and kept in a field, so a resumed call keeps the same
					// token.
					if ((uint)num > 1u)
					{
						// Cancelling the token passed in here also cancels this request.
						Cancellation = CreateLinkedSource(new CancellationToken[] { GetToken(SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource) });
					}
					try
					{
						TaskAwaiter loadAwaiter;
						TaskAwaiter<ResultCell[,]> pageAwaiter;
						if (num != 1)
						{
							if (num != 0)
							{
								PageResults = new List<ResultCell[,]>();
								Analytics = GAManager.Instance;
								if (!Analytics.IsAccountLoaded)
								{
									loadAwaiter = GetAwaiterOf(Analytics.LoadAccountAsync(GetToken(Cancellation), false));
									if (!loadAwaiter.IsCompleted)
									{
										// The state must be set before registering the
										// continuation; otherwise the resumed call would restart
										// from the top and load again.
										num = (State = 0);
										LoadAwaiter = loadAwaiter;
										Builder.AwaitUnsafeOnCompleted(ref loadAwaiter, ref this);
										return;
									}
									loadAwaiter.GetResult();
								}
							}
							else
							{
								loadAwaiter = LoadAwaiter;
								// The field is cleared so the struct does not keep the finished
								// task alive.
								LoadAwaiter = default(TaskAwaiter);
								num = (State = -1);
								loadAwaiter.GetResult();
							}
							// CollectedPages refers to the same list as PageResults, so adding
							// through it fills the list used for the grid at the end.
							CollectedPages = PageResults;
							pageAwaiter = Analytics.GetCustomMetricsResultAsync(AccountId, ProfileId, UseCache, Cancellation.Token, null).GetAwaiter();
							if (!pageAwaiter.IsCompleted)
							{
								num = (State = 1);
								PageAwaiter = pageAwaiter;
								Builder.AwaitUnsafeOnCompleted(ref pageAwaiter, ref this);
								return;
							}
						}
						else
						{
							pageAwaiter = PageAwaiter;
							PageAwaiter = default(TaskAwaiter<ResultCell[,]>);
							num = (State = -1);
						}
						ResultCell[,] page = pageAwaiter.GetResult();
						CollectedPages.Add(page);
						CollectedPages = null;
						// There is only one page, so the grid is built from a single block.
						result = TaskPaneWizardUtils.ConvertToObjectArray(PageResults, null, false);
					}
					catch (CancelledException)
					{
						// A cancelled call leaves the cell empty instead of showing an error.
						result = string.Empty;
					}
					catch (Exception ex)
					{
						// Other failures go to ErrorManager along with the call's arguments, and
						// its return value is what the cell shows.
						result = ErrorManager.Instance.HandleError(Module1.adc<string>(1233165384u), ex, null, true, new { AccountId, ProfileId, UseCache });
					}
					finally
					{
						// num is 0 or 1 only when suspended at an await, so ClearStatusBar runs only once the
						// call has completed, faulted or been cancelled, never on a pause.
						if (num < 0)
						{
							SeoToolsUtils.ClearStatusBar();
						}
					}
				}
				catch (Exception ex)
				{
					// Reached only when something outside the inner catches throws, for example
					// while creating the linked source or inside ClearStatusBar. The task then faults instead
					// of the cell showing a value.
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult(result);
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}

			internal static CancellationToken GetToken(CancellationTokenSource source)
			{
				return source.Token;
			}

			internal static CancellationTokenSource CreateLinkedSource(CancellationToken[] tokens)
			{
				return CancellationTokenSource.CreateLinkedTokenSource(tokens);
			}

			internal static TaskAwaiter GetAwaiterOf(Task task)
			{
				return task.GetAwaiter();
			}
		}

		/// <summary>
		/// Same pattern as the custom-metrics call, with one await state (0) for the account load.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ProfileResultStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder<object> methodBuilder;

			public string profileId;

			public bool useSampling;

			private GAManager analyticsManager;

			private TaskAwaiter profileAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				object result = null;
				// A local, so it is null when resuming in state 0. After the load it is no longer
				// read.
				CancellationTokenSource cancellation = null;
				try
				{
					if (num != 0)
					{
						cancellation = CreateLinkedSource(new CancellationToken[] { GetToken(SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource) });
					}
					try
					{
						TaskAwaiter awaiter;
						if (num != 0)
						{
							analyticsManager = GAManager.Instance;
							if (!analyticsManager.IsAccountLoaded)
							{
								awaiter = GetAwaiterOf(GAManager.Instance.LoadAccountAsync(GetToken(cancellation), false));
								if (!awaiter.IsCompleted)
								{
									num = (state = 0);
									profileAwaiter = awaiter;
									methodBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
									return;
								}
								awaiter.GetResult();
							}
						}
						else
						{
							awaiter = profileAwaiter;
							profileAwaiter = default(TaskAwaiter);
							num = (state = -1);
							awaiter.GetResult();
						}
						// The profile is read synchronously once the account is loaded.
						result = TaskPaneWizardUtils.ConvertToObjectArray(analyticsManager.GetProfileResult(profileId, useSampling), null, false);
					}
					catch (CancelledException)
					{
						// A cancelled call leaves the cell empty.
						result = string.Empty;
					}
					catch (Exception ex)
					{
						result = ErrorManager.Instance.HandleError(Module1.ade<string>(533248938u), ex, null, true, new { profileId, useSampling });
					}
					finally
					{
						if (num < 0)
						{
							SeoToolsUtils.ClearStatusBar();
						}
					}
				}
				catch (Exception ex)
				{
					state = -2;
					methodBuilder.SetException(ex);
					return;
				}
				state = -2;
				methodBuilder.SetResult(result);
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				methodBuilder.SetStateMachine(stateMachine);
			}

			internal static CancellationToken GetToken(CancellationTokenSource source)
			{
				return source.Token;
			}

			internal static CancellationTokenSource CreateLinkedSource(CancellationToken[] tokens)
			{
				return CancellationTokenSource.CreateLinkedTokenSource(tokens);
			}

			internal static TaskAwaiter GetAwaiterOf(Task task)
			{
				return task.GetAwaiter();
			}
		}

		private sealed class AlertDialogHelper
		{
			public Version latestVersion;

			public string promptVersion;

			public Action<object> promptAction;

			public AlertDialogHelper()
			{
			}

			/// <summary>
			/// Builds and shows the new-version alert. ShowDialog blocks until the user closes it.
			/// </summary>
			internal void ShowUpdateAlert()
			{
				UIAlertModel model = CreateAlertModel();
				SetWindowTitle(model, Module1.adc<string>(2138239481u));
				SetTitle(model, Module1.adf<string>(643719273u));
				SetIcon(model, UIAlertModel.Icons.Info);
				UIAlertModel.InfoItem infoItem = CreateInfoItem();
				SetInfo(infoItem, Concatenate(Module1.adf<string>(157901359u), StringUtils.EatRight(ToText(latestVersion), Module1.adc<string>(2748225524u)), Module1.ade<string>(3307165766u), StringUtils.EatRight(ToText(SeoToolsFunctions.VERSION_INSTALLED), Module1.ade<string>(2439267022u))));
				SetInfoItems(model, new UIAlertModel.InfoItem[] { infoItem });
				UIAlertModel.FooterCommand firstCommand = CreateFooterCommand();
				SetFooterTitle(firstCommand, Module1.adf<string>(3026372485u));
				// The delegate is created once and kept, so showing the alert again reuses it.
				if (promptAction == null)
				{
					promptAction = SavePromptVersion;
				}
				// The first button stores promptVersion as PromptLatestVersionWhenGreaterThan,
				// which is how the user skips this version.
				SetCommand(firstCommand, CreateCommand(promptAction, null));
				UIAlertModel.FooterCommand secondCommand = CreateFooterCommand();
				SetFooterTitle(secondCommand, Module1.adc<string>(720841351u));
				SetCommand(secondCommand, CreateCommand(a => SeoToolsUtils.OpenWebpage(SeoToolsConfig.URL_NEW_VERSION_MATERIAL_INFO), null));
				SetFooterCommands(model, new UIAlertModel.FooterCommand[] { firstCommand, secondCommand });
				UIAlertWindow window = CreateAlertWindow(model);
				// Runs before ShowDialog so the window is prepared as an owned window before it
				// becomes modal.
				WindowFactory.SetupWindow(window);
				ShowDialog(window);
			}

			internal void SavePromptVersion(object commandParameter)
			{
				SeoToolsSettings.Instance.PromptLatestVersionWhenGreaterThan = promptVersion;
			}

			internal static UIAlertModel CreateAlertModel()
			{
				return new UIAlertModel();
			}

			internal static void SetWindowTitle(UIAlertModel model, string title)
			{
				model.WindowTitle = title;
			}

			internal static void SetTitle(UIAlertModel model, string title)
			{
				model.Title = title;
			}

			internal static void SetIcon(UIAlertModel model, UIAlertModel.Icons icon)
			{
				model.Icon = icon;
			}

			internal static UIAlertModel.InfoItem CreateInfoItem()
			{
				return new UIAlertModel.InfoItem();
			}

			internal static string ToText(object value)
			{
				return value.ToString();
			}

			internal static string Concatenate(string first, string second, string third, string fourth)
			{
				return first + second + third + fourth;
			}

			internal static void SetInfo(UIAlertModel.InfoItem item, string info)
			{
				item.Info = info;
			}

			internal static void SetInfoItems(UIAlertModel model, UIAlertModel.InfoItem[] items)
			{
				model.InfoItems = items;
			}

			internal static UIAlertModel.FooterCommand CreateFooterCommand()
			{
				return new UIAlertModel.FooterCommand();
			}

			internal static void SetFooterTitle(UIAlertModel.FooterCommand command, string title)
			{
				command.Title = title;
			}

			internal static DelegateCommand CreateCommand(Action<object> execute, Func<object, bool> canExecute)
			{
				return new DelegateCommand(execute, canExecute);
			}

			internal static void SetCommand(UIAlertModel.FooterCommand footerCommand, DelegateCommand command)
			{
				footerCommand.Command = command;
			}

			internal static void SetFooterCommands(UIAlertModel model, UIAlertModel.FooterCommand[] commands)
			{
				model.FooterCommands = commands;
			}

			internal static UIAlertWindow CreateAlertWindow(UIAlertModel model)
			{
				return new UIAlertWindow(model);
			}

			internal static bool? ShowDialog(Window window)
			{
				return window.ShowDialog();
			}
		}

		private sealed class CellTextReader
		{
			public object[,] cells;

			public CellTextReader()
			{
			}

			/// <summary>
			/// Reads column 0 of the row. A null cell throws NullReferenceException, and an
			/// out-of-range row throws IndexOutOfRangeException.
			/// </summary>
			internal string GetCellText(int row)
			{
				return ConvertToText(cells[row, 0]);
			}

			internal static string ConvertToText(object value)
			{
				return value.ToString();
			}
		}

		/// <summary>
		/// These holders keep dynamic call sites in static fields so each binding can be reused
		/// across calls. A field stays null until it is assigned.
		/// </summary>
		private static class RazorCallSites
		{
			public static CallSite<Func<CallSite, Type, string, object, object>> SetSite;

			public static CallSite<Func<CallSite, object, string>> NameSite;
		}

		private static class DumpCallSites
		{
			public static CallSite<Func<CallSite, object, object>> ValueSite;

			public static CallSite<Func<CallSite, object, Workbook>> WorkbookSite;
		}

		private static class WorkbookCallSites
		{
			public static CallSite<Func<CallSite, object, Workbook>> WorkbookSite;
		}

		private static class ValueCallSites
		{
			public static CallSite<Func<CallSite, object, string, object>> GetByNameSite;

			public static CallSite<Func<CallSite, object, object>> GetMemberSite;

			public static CallSite<Func<CallSite, object, int, int, object>> GetIndexSite;

			public static CallSite<Func<CallSite, object, string, object>> SetByNameSite;

			public static CallSite<Func<CallSite, object, object>> ConvertSite;

			public static CallSite<Func<CallSite, object, bool, object>> IsTrueSite;

			public static CallSite<Func<CallSite, object, object>> InvokeSite;

			public static CallSite<Func<CallSite, object, int, int, object>> SetIndexSite;

			public static CallSite<Func<CallSite, object, string, object>> SetStringSite;
		}

		private static class RangeCallSites
		{
			public static CallSite<Func<CallSite, object, Range>> RangeSite;

			public static CallSite<Action<CallSite, object, XlPasteType>> PasteSite;
		}

		private static class TypeCallSites
		{
			public static CallSite<Func<CallSite, Type, object, object>> CreateInstanceSite;

			public static CallSite<Func<CallSite, object, bool>> IsTrueSite;

			public static CallSite<Func<CallSite, Type, object, object>> ConvertTypeSite;

			public static CallSite<Func<CallSite, object, bool>> IsFalseSite;

			public static CallSite<Func<CallSite, object, object>> GetValueSite;

			public static CallSite<Func<CallSite, object, Range>> CellRangeSite;
		}

		private static class BinderCallSites
		{
			public static CallSite<Func<CallSite, object, object>> GetSite;

			public static CallSite<Func<CallSite, object, object>> InvokeSite;

			public static CallSite<Func<CallSite, object, int, object>> IndexSite;

			public static CallSite<Func<CallSite, object, bool>> ConditionSite;
		}

		private static class WorksheetCallSites
		{
			public static CallSite<Func<CallSite, object, Worksheet>> WorksheetSite;
		}

		private static class PivotCallSites
		{
			public static CallSite<Func<CallSite, object, IEnumerable>> EnumerableSite;

			public static CallSite<Func<CallSite, object, PivotTable>> PivotSite;
		}

		private static class ConversionCallSites
		{
			public static CallSite<Func<CallSite, object, object>> GetSite;

			public static CallSite<Func<CallSite, object, int, object>> IndexSite;

			public static CallSite<Func<CallSite, object, bool>> ConditionSite;
		}
	}
}
