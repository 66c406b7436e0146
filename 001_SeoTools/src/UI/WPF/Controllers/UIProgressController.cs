/*
 * Runs an asynchronous job behind a modal progress window. Start links a cancellation source to
 * the caller's token and shows the window modally. Once the window has loaded, the work delegate
 * runs with that token and a Progress sink, and the completion callback then receives null or the
 * thrown exception. The window then closes, which ends the modal call. Progress reports update the
 * view model, and the stats object in each report is turned into label/value rows by reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SeoTools.Utils;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.ViewModels.ItemViewModels;
using SeoToolsUI.Views;

namespace SeoTools.UI.WPF.Controllers
{
	public class ProgressWithStats<TStats>
	{
		public double Percentage { get; set; }
		public TStats Stats { get; set; }
	}

	public class UIProgressController<TProgressStats> : IWindowController
	{
		private readonly Func<CancellationToken, IProgress<ProgressWithStats<TProgressStats>>, Task> _work;
		private readonly Func<Exception, Task> _completed;
		private readonly Progress<ProgressWithStats<TProgressStats>> _progress;
		private CancellationTokenSource _cancelSource;

		public UIProgressController(
			Func<CancellationToken, IProgress<ProgressWithStats<TProgressStats>>, Task> work,
			Func<Exception, Task> completed)
		{
			if (work == null) throw new ArgumentNullException("work");

			_work = (cancellationToken, progress) => work(cancellationToken, progress);

			_completed = completed;

			_progress = new Progress<ProgressWithStats<TProgressStats>>(progressStats =>
			{
				// Reports of zero or less are ignored, so the bar stays endless until the first
				// positive percentage; larger values are capped, e.g. 130 shows as 100.
				if (progressStats.Percentage > 0)
				{
					Model.IsEndless = false;
					Model.Progress = Math.Min(progressStats.Percentage, 100);
					Model.Stats =
						new ObservableCollection<UIProgressStatsItem>(GetProgressStats(progressStats.Stats));
				}
			});

			Model = new UIProgressModel(new DelegateCommand(_ => Stop(), _ => !Model.IsStopping))
			{
				IsEndless = true
			};

			View = new UIProgressWindow(Model);
			View.Loaded += OnViewLoaded;
		}

		private UIProgressWindow View { get; }

		private UIProgressModel Model { get; }

		public Window GetWindow() { return View; }

		public void Start()
		{
			Start(CancellationToken.None);
		}

		public void Start(CancellationToken cancelToken)
		{
			// This must run before the window loads, because OnViewLoaded and Stop both read
			// _cancelSource.
			_cancelSource = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);
			WindowFactory.SetupWindow(GetWindow())
				.ShowDialog();
		}

		private async void OnViewLoaded(object s, RoutedEventArgs e)
		{
			try
			{
				// Yielding lets the Loaded handler return first, so the window finishes showing
				// before the work begins.
				await Task.Yield();
				await _work(_cancelSource.Token, _progress);
				await _completed(null);
			}
			catch (Exception ex)
			{
				await _completed(ex);
			}
			finally
			{
				View.Close();
			}
		}

		private IEnumerable<UIProgressStatsItem> GetProgressStats(TProgressStats stats)
		{
			if (stats == null)
				return new UIProgressStatsItem[0];

			// Each public property becomes one row, labelled by its DisplayName or else by its
			// name; properties marked with DebugModeAttribute are dropped unless debug mode is on.
			var properties = typeof(TProgressStats).GetProperties().AsEnumerable();

			if (!SeoToolsSettings.Instance.DebugMode)
				properties = properties.Where(
					e => !e.GetCustomAttributes(typeof(DebugModeAttribute), true).Any());

			return properties
				.Select(property => new UIProgressStatsItem
				{
					Label = property.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), true)
						        .Cast<System.ComponentModel.DisplayNameAttribute>()
						        .Select(f => f.DisplayName)
						        .FirstOrDefault() ?? property.Name,
					Value = property.GetValue(stats).ToString()
				})
				.ToArray();
		}

		private void Stop()
		{
			// IsStopping feeds the stop command's can-execute check, so the command is disabled
			// after the first press.
			Model.IsStopping = true;
			_cancelSource.Cancel();
		}
	}
}
