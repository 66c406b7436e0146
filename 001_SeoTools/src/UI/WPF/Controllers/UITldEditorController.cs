/*
 * Edits the per-TLD WHOIS parsing rules kept in settings. The model holds the rule fields as text.
 * Load copies the selected TLD's stored rule into those fields, and Save builds a rule from them
 * and stores it under the selected TLD. Test builds the same rule without saving it and runs live
 * WHOIS lookups on the two test domains, showing what the rule parses. ShowDialog loads the
 * selected TLD, the first in sorted order, before the window opens.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;

namespace SeoTools.UI.WPF.Controllers
{
	public class UITldEditorController : IWindowController
	{
		public UITldEditorController()
		{
			// First throws InvalidOperationException when settings hold no TLDs.
			var tlds = SeoToolsSettings.Instance.Tlds.Keys.OrderBy(e => e).ToList();
			Model = new UITldEditorModel
			{
				Test = new AsyncDelegateCommand(async _ => { await _Test(); }),
				Save = new DelegateCommand(_ => { _Save(); }),
				Load = new DelegateCommand(_ => { _Load(); }),
				Tlds = tlds,
				SelectedTld = tlds.First()
			};

			View = new UITldEditorWindow(Model);
		}

		private UITldEditorWindow View { get; set; }

		private UITldEditorModel Model { get; set; }

		public Window GetWindow() { return View; }

		public void ShowDialog()
		{
			_Load();
			WindowFactory.SetupWindow(GetWindow())
				.ShowDialog();
		}

		private void _Reset()
		{
			// Clears the test output so results from an earlier test or TLD do not linger.
			Model.TestCreated = "";
			Model.TestUpdated = "";
			Model.TestExpires = "";
			Model.TestWhoIs = "";
			Model.TestWhoIsNotFound = "";
			Model.TestIsDomainRegistered = false;
			Model.TestNotIsDomainRegistered = false;
		}

		private SeoToolsSettings.Tld _GetTldFromModel()
		{
			// One date-format field feeds the created, updated and expires formats alike, and Load
			// reads back only the created one. The name is lowercased and trimmed, e.g. " .COM "
			// becomes ".com"; int.Parse throws when the delay text is not an integer.
			return new SeoToolsSettings.Tld
			{
				Name = Model.Name.ToLower().Trim(),
				WhoIsNotFoundRegexPattern = Model.NotFoundRegex,
				WhoIsCreatedRegexPattern = Model.CreatedRegex,
				WhoIsCreatedDateFormat = Model.DateFormat,
				WhoIsUpdatedRegexPattern = Model.UpdatedRegex,
				WhoIsUpdatedDateFormat = Model.DateFormat,
				WhoIsExpiresRegexPattern = Model.ExpiresRegex,
				WhoIsExpiresDateFormat = Model.DateFormat,
				WhoIsErrorRegexPattern = Model.ErrorRegex,
				WhoIsServer = Model.WhoIsServer,
				WhoIsServerParams = Model.WhoIsServerParams,
				WhoIsDelayMs = int.Parse(Model.DelayMs),
				TestDomain = Model.TestDomain,
				TestDomainNotFound = Model.TestDomainNotFound,
			};
		}

		private async Task _Test()
		{
			try
			{
				_Reset();

				SeoToolsSettings.Tld tld = _GetTldFromModel();

				// An empty test domain skips its lookup and leaves the reset values in place; a
				// date that is not parsed is shown as the text null.
				if (!string.IsNullOrEmpty(Model.TestDomain))
				{
					string result = Model.TestWhoIs = await Networking.WhoIs.LookupAsync(
						Model.TestDomain, Networking.WhoIs.RecordType.Domain, System.Threading.CancellationToken.None);
					Model.TestCreated = Networking.WhoIs.ParseDomainCreated(
							Model.TestDomain, tld, result)
						?.ToString("yyyy-MM-dd") ?? "null";
					Model.TestUpdated = Networking.WhoIs.ParseDomainUpdated(
							Model.TestDomain, tld, result)
						?.ToString("yyyy-MM-dd") ?? "null";
					Model.TestExpires = Networking.WhoIs.ParseDomainExpires(
							Model.TestDomain, tld, result)
						?.ToString("yyyy-MM-dd") ?? "null";
					Model.TestIsDomainRegistered = Networking.WhoIs.ParseIsDomainRegistered(
						Model.TestDomain, tld, result);
				}

				if (!string.IsNullOrEmpty(Model.TestDomainNotFound))
				{
					string result = Model.TestWhoIsNotFound = await Networking.WhoIs.LookupAsync(
						Model.TestDomainNotFound, Networking.WhoIs.RecordType.Domain, System.Threading.CancellationToken.None);
					// Negated, so a true flag means the not-found domain was seen as unregistered.
					Model.TestNotIsDomainRegistered = !Networking.WhoIs.ParseIsDomainRegistered(
						Model.TestDomainNotFound, tld, result);
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a bad delay value, is reported through the error helper,
				// and the test fields keep whatever had been set before it.
				SeoToolsUtils.Error("WhoIs Editor", null, ex);
			}
		}

		private void _Save()
		{
			try
			{
				// The rule is stored under the selected TLD key, not under the edited name.
				SeoToolsSettings.Instance.Tlds[Model.SelectedTld] = _GetTldFromModel();
				SeoToolsSettings.Instance.SaveTlds();
			}
			catch (Exception ex)
			{
				SeoToolsUtils.Error("WhoIs Editor", null, ex);
			}
		}

		public void _Load()
		{
			_Reset();
			SeoToolsSettings.Tld tld = SeoToolsSettings.Instance.Tlds[Model.SelectedTld];
			Model.CreatedRegex = tld.WhoIsCreatedRegexPattern;
			Model.UpdatedRegex = tld.WhoIsUpdatedRegexPattern;
			Model.ExpiresRegex = tld.WhoIsExpiresRegexPattern;
			Model.NotFoundRegex = tld.WhoIsNotFoundRegexPattern;
			Model.ErrorRegex = tld.WhoIsErrorRegexPattern;
			Model.DelayMs = tld.WhoIsDelayMs.ToString();
			Model.Name = tld.Name;
			Model.WhoIsServer = tld.WhoIsServer;
			Model.WhoIsServerParams = tld.WhoIsServerParams;
			Model.DateFormat = tld.WhoIsCreatedDateFormat;
			Model.TestDomain = tld.TestDomain;
			Model.TestDomainNotFound = tld.TestDomainNotFound;
		}
	}
}
