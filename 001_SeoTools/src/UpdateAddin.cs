/*
 * Downloads an add-in update zip into an "Update" folder next to the add-in's own folder, choosing
 * the 64- or 32-bit URL from the loaded XLL path. A semaphore serializes callers, and once a
 * download succeeds every later call returns early. The folder work and the download run on
 * Excel's main thread. Afterwards the status bar and cursor are reset through queued macros. On
 * success the ribbon is invalidated and a dialog asks the user to restart Excel. Errors are
 * reported, not rethrown.
 */
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using SeoTools.UI;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Window = System.Windows.Window;

namespace SeoTools
{
	public class UpdateAddin
	{
		/// <summary>
		/// A match on the XLL path selects the 64-bit download URL; any other path gets the 32-bit
		/// one.
		/// </summary>
		private static readonly Regex SeoToolsSlaveXllName64BitRegex = new Regex(@"^.*SeoTools64.xll$", RegexOptions.Compiled);
		private static readonly System.Threading.SemaphoreSlim AddinUpdateLock = new System.Threading.SemaphoreSlim(1, 1);
		private static bool _addinUpdateStarted;
		/// <summary>
		/// Never reset here, so after one successful download every later call stops at the early
		/// return.
		/// </summary>
		public static bool AddinUpdateDownloaded = false;
		private const string SeoToolsUpdateFolderName = "Update";
		private const string SeoToolsUpdateZipFileName = "SeoToolsUpdate.zip";

		internal static async Task DownloadNewAddin()
		{
			try
			{
				await AddinUpdateLock.WaitAsync();
				// Under the lock, a call made while another is running or after a success returns
				// without downloading.
				if (_addinUpdateStarted || AddinUpdateDownloaded)
				{
					return;
				}
				_addinUpdateStarted = true;
				// ReSharper disable once AssignNullToNotNullAttribute
				await SeoToolsUtils.WaitableRunOnMainThread(
					() =>
					{

						string xllPath = ExcelDnaUtil.XllPath;
						bool is64Bit = SeoToolsSlaveXllName64BitRegex.IsMatch(xllPath);
						SeoToolsFunctions.ExcelApplication.StatusBar = "Downloading SeoTools AddIn Update...";
						SeoToolsFunctions.ExcelApplication.Cursor = XlMousePointer.xlWait;
						// The Update folder is a sibling of the XLL's folder: for
						// root\slave\SeoTools64.xll it is root\Update.
						DirectoryInfo slaveAddinFolder = new FileInfo(ExcelDnaUtil.XllPath).Directory;
						if (slaveAddinFolder == null)
						{
							throw new NullReferenceException("No slave folder found");
						}
						if (slaveAddinFolder.Parent == null)
						{
							throw new NullReferenceException("No slave-parent folder found");
						}
						string seoToolsRoot = Path.Combine(slaveAddinFolder.Parent.FullName, SeoToolsUpdateFolderName);

						// A previous Update folder and all its contents are deleted, so the new
						// zip lands in an empty folder.
						if (Directory.Exists(seoToolsRoot))
						{
							Directory.Delete(seoToolsRoot, true);
						}
						DirectoryInfo newSeoToolsRoot = Directory.CreateDirectory(seoToolsRoot);

						string urlLatestManual = is64Bit ? SeoToolsConfig.UrlLatestManual64 : SeoToolsConfig.UrlLatestManual32;
						if (newSeoToolsRoot.Exists)
						{
							using (WebClient client = new WebClient())
							{
								// DownloadFile is synchronous, so the main thread waits for it.
								// The flag is set only if it returns without throwing.
								client.DownloadFile(urlLatestManual, Path.Combine(newSeoToolsRoot.FullName, SeoToolsUpdateZipFileName));
								AddinUpdateDownloaded = true;
							}
						}
					}).WaitAsync()
					.ConfigureAwait(false);
			}
			catch (Exception e)
			{
				ErrorManager.ReportException(e, false, true, null, new[] { "AddinAutoUpdate" });
			}
			finally
			{
				// Cleared while the lock is still held, so the next caller can start a fresh
				// attempt after a failure.
				_addinUpdateStarted = false;
				AddinUpdateLock.Release();
				// Runs on success, failure or early return, clearing the wait cursor and status
				// text through Excel's macro queue.
				ExcelAsyncUtil.QueueAsMacro(() =>
				{
					SeoToolsFunctions.ExcelApplication.StatusBar = null;
					SeoToolsFunctions.ExcelApplication.Cursor = XlMousePointer.xlDefault;
				});
				if (AddinUpdateDownloaded)
				{
					Ribbon.InvalidateOnMainThread();
					UIAlertModel alertModel = new UIAlertModel
					{
						WindowTitle = "SeoTools",
						Title = "SeoTools Update",
						Icon = UIAlertModel.Icons.Info,
						InfoItems = new[] { new UIAlertModel.InfoItem { Header = "Message", Info = "SeoTools update successfully downloaded - please restart Excel to install it" } }
					};
					ExcelAsyncUtil.QueueAsMacro(() =>
					{
						Window window = new UIAlertWindow(alertModel);
						UI.WPF.Controllers.WindowFactory.SetupWindow(window);
						window.ShowDialog();
					});
				}
			}
		}
	}
}
