using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SeoTools.UI.WPF.Controllers
{
    public class UITldEditorController : ControllerBase
    {
        private UITldEditorWindow View { get; set; }
        private UITldEditorModel Model { get; set; }

        public UITldEditorController()
        {
            // Sorted so the list shows in order. First() below throws when no TLDs are configured,
            // so the editor needs at least one.
            var tlds = SeoToolsSettings.Instance.Tlds.Keys.OrderBy(tld => tld).ToList();

            var model = new UITldEditorModel
            {
                Test = new AsyncDelegateCommand(async _ =>
                {
                    await RunTestAsync();
                }),
                Save = new DelegateCommand(_ =>
                {
                    Save();
                }, null),
                Load = new DelegateCommand(_ =>
                {
                    _Load();
                }, null),
                Tlds = tlds,
                SelectedTld = tlds.First()
            };

            Model = model;

            View = new UITldEditorWindow(Model);
        }

        public Window GetWindow() => View;

        public void ShowDialog()
        {
            // Fills the fields from the stored rules for the selected TLD before the window opens.
            _Load();

            WindowFactory.PrepareOwnedWindow(GetWindow()).ShowDialog();
        }

        private void Clear()
        {
            Model.TestCreated = "";
            Model.TestUpdated = "";
            Model.TestExpires = "";
            Model.TestWhoIs = "";
            Model.TestWhoIsNotFound = "";
            Model.TestIsDomainRegistered = false;
            Model.TestNotIsDomainRegistered = false;
        }

        /// <summary>
        /// Builds a rule set from the current fields without storing it. One DateFormat feeds the
        /// created, updated and expires formats. Name is trimmed and lowercased, e.g. " COM "
        /// becomes "com". Int32.Parse throws on empty or non-numeric delay text.
        /// </summary>
        private SeoToolsSettings.Tld GetTld()
        {
            var tld = new SeoToolsSettings.Tld
            {
                Name = Model.Name.Trim().ToLower(),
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
                WhoIsDelayMs = Int32.Parse(Model.DelayMs),
                TestDomain = Model.TestDomain,
                TestDomainNotFound = Model.TestDomainNotFound
            };

            return tld;
        }

        private async Task RunTestAsync()
        {
            // Lookup or parse failures are logged, not rethrown, so fields filled before the
            // failure keep their values.
            try
            {
                // Testing.
                Clear();

                // Save temporary tld instance (not really saved).
                SeoToolsSettings.Tld tld = GetTld();

                // Each sample domain is optional; an empty one skips its lookup.
                if (!String.IsNullOrEmpty(Model.TestDomain))
                {
                    // Test whois.
                    string whoisResult = await SeoTools.Networking.WhoIs.LookupAsync(Model.TestDomain, SeoTools.Networking.WhoIs.RecordType.Domain, CancellationToken.None);
                    Model.TestWhoIs = whoisResult;

                    // Test created date.
                    Model.TestCreated = SeoTools.Networking.WhoIs.ParseDomainCreated(Model.TestDomain, tld, whoisResult)?.ToString("d") ?? "Error";

                    // Test updated date.
                    Model.TestUpdated = SeoTools.Networking.WhoIs.ParseDomainUpdated(Model.TestDomain, tld, whoisResult)?.ToString("d") ?? "Error";

                    // Test expires date.
                    Model.TestExpires = SeoTools.Networking.WhoIs.ParseDomainExpires(Model.TestDomain, tld, whoisResult)?.ToString("d") ?? "Error";

                    // Test is domain registered.
                    Model.TestIsDomainRegistered = SeoTools.Networking.WhoIs.ParseIsDomainRegistered(Model.TestDomain, tld, whoisResult);
                }

                if (!String.IsNullOrEmpty(Model.TestDomainNotFound))
                {
                    // Test whois not found.
                    string notFoundWhoisResult = await SeoTools.Networking.WhoIs.LookupAsync(Model.TestDomainNotFound, SeoTools.Networking.WhoIs.RecordType.Domain, CancellationToken.None);
                    Model.TestWhoIsNotFound = notFoundWhoisResult;

                    // Test is not domain registered.
                    Model.TestNotIsDomainRegistered = !SeoTools.Networking.WhoIs.ParseIsDomainRegistered(Model.TestDomainNotFound, tld, notFoundWhoisResult);
                }
            }
            catch (Exception e)
            {
                SeoToolsUtils.LogError("Error testing tld data.", e: e);
            }
        }

        private void Save()
        {
            // Stored under the selected key, not the edited Name, so renaming changes the stored
            // Name but not which entry it replaces.
            try
            {
                SeoToolsSettings.Instance.Tlds[Model.SelectedTld] = GetTld();
                SeoToolsSettings.Instance.SaveTlds();
            }
            catch (Exception e)
            {
                SeoToolsUtils.LogError("Error saving tld data.", e: e);
            }
        }

        public void _Load()
        {
            // Clears test output so results from the previously selected TLD don't show.
            Clear();

            SeoToolsSettings.Tld tld = SeoToolsSettings.Instance.Tlds[Model.SelectedTld];
            Model.Name = tld.Name;
            Model.NotFoundRegex = tld.WhoIsNotFoundRegexPattern;
            Model.CreatedRegex = tld.WhoIsCreatedRegexPattern;
            // Only the created format is read back, because saving writes the same format to all
            // three dates.
            Model.DateFormat = tld.WhoIsCreatedDateFormat;
            Model.UpdatedRegex = tld.WhoIsUpdatedRegexPattern;
            Model.ExpiresRegex = tld.WhoIsExpiresRegexPattern;
            Model.ErrorRegex = tld.WhoIsErrorRegexPattern;
            Model.WhoIsServer = tld.WhoIsServer;
            Model.WhoIsServerParams = tld.WhoIsServerParams;
            // Held as text for editing and parsed back when the rule set is built.
            Model.DelayMs = tld.WhoIsDelayMs.ToString();
            Model.TestDomain = tld.TestDomain;
            Model.TestDomainNotFound = tld.TestDomainNotFound;
        }
    }
}
