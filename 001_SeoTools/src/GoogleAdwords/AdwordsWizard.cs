using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Tracking;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Parameters.CheckBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Date;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Numeric;
using SeoTools.UI.TaskPaneWizard.Parameters.TextBox;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;


namespace SeoTools.GoogleAdwords
{
    /// <summary>
    /// Task pane wizard for Google AdWords. Every view reads account, location and language data
    /// from the shared AdwordsManager singleton. Each view's parameter values reach its fetch
    /// delegate as a positional args array.
    /// </summary>
    public class AdwordsWizard : TaskPaneWizard
    {
        public override string Identifier => "Adwords";
        public override string Title => "Google Adwords";
        public override bool RequirePro => true;
        public override string CustomIconId => string.Empty;
        public override bool IsSponsored => false;
        public override bool IsServiceLogin => true;
        /// <summary>
        /// Sign-in state and username are read live from the singleton. The wizard never keeps its
        /// own copy.
        /// </summary>
        public override bool IsAuthenticated => AdwordsManager.Instance.IsAuthenticated;
        public override string AuthenticatedUsername => AdwordsManager.Instance.AuthenticatedUsername;

        protected override Task ServiceLogin(CancellationTokenSource cancellationTokenSource)
        {
            return AdwordsManager.Instance.LoadAccount(false);
        }

        protected override void ServiceLogout()
        {
            AdwordsManager.Instance.Logout();
        }

        /// <summary>
        /// Settings is reachable before sign-in. Sign Up records the click before opening the
        /// fallback URL.
        /// </summary>
        protected override IEnumerable<TaskPaneWizardCommand> GetSignedOutCommands()
        {
            return new[]
            {
                new TaskPaneWizardCommand
                {
                    Title = "Sign Up",
                    HelpTooltip = "Don’t have a Google AdWords account? Click this link to easily register one.",
                    CommandHandler = (a, e) =>
                    {
                        Tracker.Track("ClickAdwordsSignUp", maxEvents: 1);
                        SeoToolsUtils.OpenWebpage(SeoToolsConfig.URL_DOCUMENTATION);
                    }
                },
                new TaskPaneWizardCommand
                {
                    Title = "Settings",
                    CommandHandler = (a, e) => { AdwordsManager.Instance.ShowSettings(); }
                }
            };

        }

        /// <summary>
        /// All views are rebuilt on each call, reading Customers and the default settings at that
        /// moment. An exception in any builder aborts the whole list.
        /// </summary>
        public override IEnumerable<TaskPaneWizardView> GetViews()
        {
            return new[]
            {
                GetKeywordPlannerView(),
                GetLanguageView(),
                GetKeywordIdeaView(),
                GetGeoTargetView(),
                GetCampaignList()
            };
        }

        /// <summary>
        /// The fetch here calls GetKeywordSearchVolumesAsync by reflection. It passes the parameter
        /// values, then the token and the cursor. The name and signature are checked only when a
        /// fetch runs, not at build time.
        /// </summary>
        private TaskPaneWizardView GetKeywordPlannerView()
        {
            return new TaskPaneWizardView()
            {
                Title = "Keyword volumes",
                Identifier = "KeywordPlanner",
                HelpText = "",
                HelpUrl = SeoToolsConfig.URL_DOCUMENTATION,
                Paging = true,
                PageSize = 100,
                RequirePro = true,
                Parameters =
                {
                    new ComboBoxParameter
                    {
                        // Items are copied from Customers when the view is built. Accounts loaded
                        // afterwards appear only once the views are built again.
                        Title = "Campagne",
                        Identifier = "DEVICE",
                        HelpTooltip = "",
                        HelpUrl = "",
                        Required = true,
                        Items = AdwordsManager.Instance.Customers.Select(a => new ListParameterItem()
                        {
                            Title = a.Title,
                            Identifier = a.Identifier
                        }).ToArray()
                    },
                    new TextBoxParameter()
                    {
                        Title = "Keywords",
                        Multiline = true,
                        Identifier = "DEVICE",
                        HelpTooltip = "Keywords",
                        HelpUrl = SeoToolsConfig.URL_DOCUMENTATION,
                        Required = true
                    },
                    new CheckBoxParameter
                    {
                        Title = "Japanese",
                        Identifier = "SHOWRAWDATA",
                        DefaultValue = false
                    }
                },
                GetResultAsync = async (args, stockSettingsLocale, cursor, token) => await (Task<ResultCell[,]>)AdwordsManager.Instance.GetType().GetMethod("GetKeywordSearchVolumesAsync").Invoke(AdwordsManager.Instance, args.Append(token).Append(cursor).ToArray()),
            };
        }

        private TaskPaneWizardView GetKeywordIdeaView()
        {
            var extended = AdwordsManager.GETKEYWORDSFIELDS.Values.Select(a => new FieldsListParameterItem()
            {
                Title = a.Title,
                HelpText = a.Help,
                Identifier = a.Identifier
            }).ToArray();

            // Defaults keep the order of GETKEYWORDSFIELDS.Values, not the order of the defaults
            // list. They are taken from extended, so each default is the same instance as its
            // entry in Items. A default identifier with no matching field is dropped without
            // notice.
            var defaults = extended.Where(a => AdwordsManager.GETKEYWORDSFIELDS_DEFAULTS.Contains(a.Identifier)).ToArray();

            var view = new TaskPaneWizardView()
            {
                Title = "Keyword ideas",
                Identifier = "KeywordIdeas",
                HelpText = "",
                Paging = true,
                PageSize = 100,
                RequirePro = true,
            };

            view.Parameters.Add(new ComboBoxParameter
            {
                Title = "Campagne",
                Identifier = "DEVICE",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true,
                Items = AdwordsManager.Instance.Customers.Select(a => new ListParameterItem()
                {
                    Title = a.Title,
                    Identifier = a.Identifier
                }).ToArray()
            });

            view.Parameters.Add(new TextBoxParameter()
            {
                Title = "Keyword or Sitelink",
                Identifier = "search",
                HelpTooltip = "Your search keywords or website (e.g. example.com). Separate multiple keywords with commas (example: cheap flights, discount airfare, cheap tickets)",
                HelpUrl = "",
                Required = false,
                Multiline = false
            });

            view.Parameters.Add(new TextBoxParameter()
            {
                Title = "Seed keywords",
                Identifier = "keywords",
                HelpTooltip = "These keywords will be added to the keyword list of the general search and should be generic search ideas. An example for a generic search for books is 'Books'",
                HelpUrl = "",
                Required = false,
                Multiline = false
            });

            view.Parameters.Add(new FieldsListBoxParameter
            {
                Title = "Fields",
                Identifier = "fields",
                HelpTooltip = "",
                HelpUrl = "https://help.example/adwords",
                Required = true,
                Items = extended,
                DefaultValue = defaults
            });

            view.Parameters.Add(new DateIntervalParameter
            {
                Title = "Date interval",
                Identifier = "dateRange",
                Required = true
            });

            view.Parameters.Add(new CheckBoxParameter
            {
                Title = "Exact Match",
                Identifier = "exact",
                DefaultValue = false
            });

            // DefaultValue reads PageSize, so the view must be constructed first. With PageSize
            // 100 the box starts at 100, inside the 1..Int32.MaxValue range.
            view.Parameters.Add(new NumericUpDownParameter()
            {
                Title = "KeywordMinPosition",
                Identifier = "KeywordMinPosition",
                Required = false,
                Minimum = 1,
                Maximum = Int32.MaxValue,
                DefaultValue = view.PageSize
            });

            // The fetch method is looked up by name at run time. Renaming or overloading it on
            // AdwordsManager still compiles and fails only here. GetMethod returns null for a
            // missing name and throws for an ambiguous one. The target must take the parameter
            // values in order, then the token, then the cursor. It must return
            // Task<ResultCell[,]>, or the cast throws.
            view.GetResultAsync = async (args, stockSettingsLocale, cursor, token) => await (Task<ResultCell[,]>) AdwordsManager.Instance.GetType().GetMethod("GetKeywordIdeasAsync").Invoke(AdwordsManager.Instance, args.Append(token).Append(cursor).ToArray());

            return view;
        }

        private TaskPaneWizardView GetGeoTargetView()
        {
            var view = new TaskPaneWizardView()
            {
                Title = "Geo targets",
                Identifier = "GeoTargetView",
                HelpText = "",
                RequirePro = true
            };

            view.Parameters.Add(new TextBoxParameter()
            {
                Title = "Locations",
                Identifier = "locations",
                HelpTooltip = "Enter your broadest location here (countries are best). Separate each location on a new line.",
                HelpUrl = "",
                Required = true,
                Multiline = true
            });

            // Identifiers are turned into strings with ?.ToString(), so a null identifier stays
            // null. The fetch parses non-null values back with long.Parse.
            var idsItems = AdwordsManager.LOCATIONS.Select(a => new ListParameterItem()
            {
                Title = a.Title,
                Identifier = a.Identifier?.ToString()
            }).ToArray();

            view.Parameters.Add(new ComboBoxParameter
            {
                Title = "Location Type",
                Identifier = "locationtype",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false,
                Items = idsItems,
                DefaultValue = idsItems.Single(a => a.Identifier == AdwordsManager.Instance.Settings.DefaultLocation?.ToString())
            });

            var languageItems = AdwordsManager.LANGUAGES.Select(a => new ListParameterItem()
            {
                Title = a.Title,
                Identifier = a.Identifier?.ToString()
            }).ToArray();

            view.Parameters.Add(new ComboBoxParameter
            {
                Title = "Language",
                Identifier = "Language",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false,
                Items = languageItems,
                DefaultValue = languageItems.Single(a => a.Identifier == AdwordsManager.Instance.Settings.DefaultLanguage?.ToString())
            });

            view.Parameters.Add(new CheckBoxParameter
            {
                Title = "Skip Empty Results",
                Identifier = "SkipEmptyResults",
                DefaultValue = false
            });

            var fields = new List<IParameter>();

            // id, link and canonicalName are kept in variables because each appears in both Items
            // and DefaultValue as the same instance. NAMES is offered but not selected by default.
            var id = new FieldsListParameterItem()
            {
                Identifier = "IDS",
                Title = "IDS"
            };

            var link = new FieldsListParameterItem()
            {
                Identifier = "Link",
                Title = "Link"
            };

            var canonicalName = new FieldsListParameterItem()
            {
                Identifier = "CANONICAL_NAME",
                Title = "CANONICAL_NAME"
            };

            fields.Add(new FieldsListBoxParameter
            {
                Title = "ID_TYPE",
                Identifier = "ID_TYPE",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true,
                Items = new []
                {
                    id, 
                    new FieldsListParameterItem()
                    {
                        Identifier = "NAMES",
                        Title = "NAMES"
                    }, 
                    link,
                    canonicalName
                },
                DefaultValue = new[]
                {
                    id,
                    link,
                    canonicalName
                }
            });

            // The fields list is added after SkipEmptyResults and before exact match. That places
            // it at args[4], and the fetch depends on this position.
            view.Parameters.AddRange(fields);

            view.Parameters.Add(new CheckBoxParameter
            {
                Title = "Exact Match",
                Identifier = "exact",
                DefaultValue = false
            });

            // Values arrive in the order the parameters were added. args[0] is locations, args[1]
            // location type, args[2] language, args[3] skip-empty, args[4] the ID_TYPE value and
            // args[5] exact match. Adding, removing or moving a parameter above shifts these
            // indexes and breaks the casts. A null combo value becomes a null id. Any other value
            // must parse as a long, or long.Parse throws and the fetch fails.
            view.GetResultAsync =
                async (args, stockSettingsLocale, cursor, token) =>
                    await AdwordsManager.Instance.GetKeywordSearchVolumesAsync(
                        (string) args[0],
                        args[1] == null ? (long?) null : long.Parse((string) args[1]),
                        args[2] == null ? (long?) null : long.Parse((string) args[2]),
                        (bool) args[3],
                        (string) args[4],
                        (bool) args[5],
                        token);

            return view;
        }

        private TaskPaneWizardView GetLanguageView()
        {
            var extended = AdwordsManager.GETCAMPAIGNFIELDS.Values.Select(a => new FieldsListParameterItem()
            {
                Title = a.Title,
                HelpText = a.Help,
                Identifier = a.Identifier
            }).ToArray();

            // The same as the keyword fields: defaults follow GETCAMPAIGNFIELDS.Values order and
            // reuse the item instances. Unmatched default identifiers are dropped.
            var defaults = extended.Where(a => AdwordsManager.GETCAMPAIGNFIELDS_DEFAULTS.Contains(a.Identifier)).ToArray();

            var view = new TaskPaneWizardView()
            {
                Title = "Languages",
                Identifier = "LanguageView",
                HelpText = "",
                Paging = true,
                PageSize = 100,
                RequirePro = true,
            };

            view.Parameters.Add(new ComboBoxParameter
            {
                Title = "Campagne",
                Identifier = "DEVICE",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true,
                Items = AdwordsManager.Instance.Customers.Select(a => new ListParameterItem()
                {
                    Title = a.Title,
                    Identifier = a.Identifier
                }).ToArray()
            });

            view.Parameters.Add(new TextBoxParameter()
            {
                Title = "Results",
                Identifier = "search",
                HelpTooltip = "Type words here to filter the results, e.g. spanish or mandarin.",
                HelpUrl = "",
                Required = false,
                Multiline = false
            });

            view.Parameters.Add(new FieldsListBoxParameter
            {
                Title = "Fields",
                Identifier = "fields",
                HelpTooltip = "",
                HelpUrl = "https://help.example/adwords",
                Required = true,
                Items = extended,
                DefaultValue = defaults
            });

            view.Parameters.Add(new DateIntervalParameter
            {
                Title = "Date interval",
                Identifier = "dateRange",
                Required = true
            });

            view.Parameters.Add(new CheckBoxParameter
            {
                Title = "Exact Match",
                Identifier = "ExactMatch",
                DefaultValue = false
            });

            // The starting value comes from PageSize, 100 here, within 1..Int32.MaxValue.
            view.Parameters.Add(new NumericUpDownParameter()
            {
                Title = "View",
                Identifier = "DEVICE",
                Required = false,
                Minimum = 1,
                Maximum = Int32.MaxValue,
                DefaultValue = view.PageSize
            });

            // This is the same reflective call. GetLanguageResultAsync must accept the parameter
            // values in order, followed by the token and the cursor.
            view.GetResultAsync =
                async (args, stockSettingsLocale, cursor, token) =>
                    await (Task<ResultCell[,]>) AdwordsManager.Instance.GetType()
                        .GetMethod("GetLanguageResultAsync")
                        .Invoke(AdwordsManager.Instance, args.Append(token).Append(cursor).ToArray());
            return view;
        }

        private TaskPaneWizardView GetCampaignList()
        {
            var view = new TaskPaneWizardView()
            {
                Title = "Campaigns",
                Identifier = "CampaignListView",
                HelpText = "",
                Paging = true,
                PageSize = 100,
                RequirePro = true,
            };

            view.Parameters.Add(new TextBoxParameter()
            {
                Title = "Search",
                Identifier = "search",
                HelpTooltip = "Search for campaign names, e.g. AUS will list all Australian campaigns",
                HelpUrl = "",
                Required = true,
                Multiline = false
            });

            var geoTargetViewItems = AdwordsManager.LOCATIONS.Select(a => new ListParameterItem()
            {
                Title = a.Title,
                Identifier = a.Identifier?.ToString()
            }).ToArray();

            view.Parameters.Add(new ComboBoxParameter
            {
                Title = "Locations",
                Identifier = "LOCATION",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false,
                Items = geoTargetViewItems,
                DefaultValue = geoTargetViewItems.Single(a => a.Identifier == AdwordsManager.Instance.Settings.DefaultLocation?.ToString())
            });

            var languages2Items = AdwordsManager.LANGUAGES.Select(a => new ListParameterItem()
            {
                Title = a.Title,
                Identifier = a.Identifier?.ToString()
            }).ToArray();

            view.Parameters.Add(new ComboBoxParameter
            {
                Title = "Language",
                Identifier = "LANGUAGE",
                HelpTooltip = "",
                HelpUrl = "",
                Required = false,
                Items = languages2Items,
                DefaultValue = languages2Items.Single(a => a.Identifier == AdwordsManager.Instance.Settings.DefaultLanguage?.ToString())
            });

            // Each default item is the same instance as in Items. The defaults are name, type and
            // status, and type comes before status there, unlike in Items. IMPRESSIONS and
            // SPENDING are offered but off by default.
            var id = new FieldsListParameterItem()
            {
                Identifier = "Campaign.name",
                Title = "Campaign Name"
            };

            var advertisingChannelType = new FieldsListParameterItem()
            {
                Identifier = "Campaign.advertisingChannelType",
                Title = "Campaign Type"
            };

            var campaingStatus = new FieldsListParameterItem()
            {
                Identifier = "Campaign.status",
                Title = "Campaign Status"
            };

            var items = new FieldsListBoxParameter
            {
                Title = "Fields",
                Identifier = "fields",
                HelpTooltip = "",
                HelpUrl = "",
                Required = true,
                Items = new []
                {
                    id, 
                    campaingStatus,
                    advertisingChannelType, 
                    new FieldsListParameterItem()
                    {
                        Identifier="IMPRESSIONS",
                        Title="IMPRESSIONS"
                    },
                    new FieldsListParameterItem()
                    {
                        Identifier="SPENDING",
                        Title="SPENDINGS"
                    }
                },
                DefaultValue = new[]
                {
                    id, 
                    advertisingChannelType,
                    campaingStatus
                }
            };

            view.Parameters.Add(items);

            view.Parameters.Add(new CheckBoxParameter
            {
                Title = "Include Adult Keywords",
                Identifier = "IncludeAdultKeywords",
                DefaultValue = false
            });

            // The starting value comes from PageSize, 100 here. This is the last parameter, so it
            // lands at args[5].
            view.Parameters.Add(new NumericUpDownParameter()
            {
                Title = "View",
                Identifier = "DEVICE",
                Required = false,
                Minimum = 1,
                Maximum = Int32.MaxValue,
                DefaultValue = view.PageSize
            });

            // The same positional rule applies here: search, location, language, fields, adult
            // keywords, then the View count. The count is unboxed straight to int, so it must
            // arrive boxed as an int, or the cast throws.
            view.GetResultAsync =
                async (args, stockSettingsLocale, cursor, token) =>
                    await AdwordsManager.Instance.GetKeywordIdeasAsync(
                        (string) args[0],
                        args[1] == null ? (long?) null : long.Parse((string) args[1]),
                        args[2] == null ? (long?) null : long.Parse((string) args[2]),
                        (string) args[3],
                        (bool) args[4],
                        (int) args[5],
                        token,
                        cursor);

            return view;
        }
    }
}
