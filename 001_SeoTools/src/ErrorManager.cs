/*
 * Decides what a failing worksheet function returns and whether the user sees an alert, using an
 * ordered list of wildcard rules, and sends crash reports with context attached. One lazily
 * created instance loads the permanent rules from the settings XML the first time it is used.
 * HandleError finds the first rule that matches the function name and the exception type, queues
 * an alert dialog on Excel's macro context when that rule asks for one, and turns the rule's
 * return text into a cell value. From the alert the user can open the rule editor with a
 * pre-filled session rule, or send the exception through ReportException. When the editor is
 * confirmed it replaces the whole rule list and writes only the permanent rules back to settings.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using SeoTools.Observability;
using SeoTools.Store;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using ExcelDna.Integration;
using SeoTools.UI.WPF.Controllers;
using SeoToolsUI.MVVM;

namespace SeoTools
{
    public class ErrorManager
    {

        /// <summary>
        /// Builds a crash report with environment context and sends it at Fatal level when
        /// critical, otherwise at Error level. The handled flag is the inverse of unhandled. Tags
        /// go out joined with ", " as the transaction and are also joined with "|" in the debug log line.
        /// </summary>
        public static void ReportException(Exception ex, bool unhandled = false, bool critical = false, object @params = null, string[] tags = null)
        {
            var info = new ExceptionReport() { Unhandled = unhandled };

            // The context lookups are split into two guarded groups. If one lookup throws, only
            // the fields of its own group stay unset and the report is still sent. For example, if
            // UserAgent throws, FingerPrint also stays null, but the paths and the pro flag are
            // still filled.
            try
            {
                info.UserAgent = SeoToolsFunctions.SeoToolsUserAgent();
                info.FingerPrint = Utils.FingerPrint.Value();
            }
            catch (Exception e) { }
            try
            {
                info.ConfigPath = SeoToolsSettings.ConfigFilePath.FullName;
                info.XllPath = SeoToolsFunctions.Path.FullName;
                info.IsPro = StoreManager.Instance.IsRegistered;
            }
            catch (Exception e) { }

            if (SeoToolsSettings.Instance.DebugMode)
            {
                _logger.Error(ex.Message + "|" + ex.StackTrace + "|" + (tags == null ? "" : string.Join("|", tags)));
            }

            var level = critical ? BugsinkLevel.Fatal : BugsinkLevel.Error;
            Bugsink.CaptureException(ex, level, handled: !unhandled,
                transaction: tags == null || tags.Length == 0 ? null : string.Join(", ", tags),
                userId: info.FingerPrint,
                tags: new[] {
                    new KeyValuePair<string, string>("pro", info.IsPro ? "true" : "false"),
                    new KeyValuePair<string, string>("unhandled", info.Unhandled ? "true" : "false"),
                },
                extra: new[] {
                    new KeyValuePair<string, string>("UserAgent", info.UserAgent),
                    new KeyValuePair<string, string>("ConfigPath", info.ConfigPath),
                    new KeyValuePair<string, string>("XllPath", info.XllPath),
                    new KeyValuePair<string, string>("Params", Describe(@params)),
                });
        }

        /// <summary>
        /// Render a function's parameters for the crash report as JSON, ignoring
        /// reference loops. Falls back to ToString when serialisation fails.
        /// </summary>
        private static string Describe(object @params)
        {
            // With no parameters, the Params extra is sent as null rather than as the text "null".
            if (@params == null) return null;

            try
            {
                return JsonConvert.SerializeObject(@params, new JsonSerializerSettings()
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                });
            }
            catch (Exception)
            {
                // ToString can throw too, so a fixed literal is the last fallback and Describe
                // never throws.
                try { return @params.ToString(); }
                catch (Exception) { return "(unrenderable)"; }
            }
        }

        #region Singleton (lazy)

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(ErrorManager));

        /// <summary>
        /// The nested class's explicit static constructor delays creating the instance until
        /// Instance is first read. Rule loading in the constructor therefore runs at that moment,
        /// so the settings must be readable by then.
        /// </summary>
        class Nested
        {
            internal static readonly ErrorManager _instance;
            static Nested() { _instance = new ErrorManager(); }
        }

        public static ErrorManager Instance
        {
            get
            {
                return Nested._instance;
            }
        }

        #endregion // Singleton

        #region Error rule internal representation

        public enum RuleScope
        {
            Session = 1,
            Permanent = 2,
        }

        /// <summary>
        /// Describes one rule: which functions and exception type names it matches, the value to
        /// return and whether to alert. A new rule is Permanent, with ShowMessage false and
        /// ReturnValue null until these are set.
        /// </summary>
        class Rule
        {
            public Rule()
            {
                Scope = RuleScope.Permanent;
            }

            public RuleScope Scope { get; set; }

            private string _matchFunction;
            public Regex MatchFunctionRegex { get; set; }

            public string MatchFunction
            {
                get { return _matchFunction; }
                // Null, empty or whitespace-only input becomes "*", and the regex is rebuilt
                // case-insensitively on every assignment, so the pattern string and
                // MatchFunctionRegex stay in step.
                set {
                    var sanitized = (value ?? "").Trim();

                    if (string.IsNullOrEmpty(sanitized))
                    {
                        sanitized = "*";
                    }

                    MatchFunctionRegex = StringUtils.WildcardToRegex(sanitized, RegexOptions.IgnoreCase);
                    _matchFunction = sanitized;
                }
            }

            private string _matchException;
            public Regex MatchExceptionRegex { get; set; }
            public string MatchException
            {
                get { return _matchException; }
                // Normalised and compiled the same way as MatchFunction, but tested against the
                // exception's short type name.
                set {
                    var sanitized = (value ?? "").Trim();

                    if (string.IsNullOrEmpty(sanitized))
                    {
                        sanitized = "*";
                    }

                    MatchExceptionRegex = StringUtils.WildcardToRegex(sanitized, RegexOptions.IgnoreCase);
                    _matchException = sanitized;
                }
            }

            public bool ShowMessage { get; set; }
            public string ReturnValue { get; set; }
        }

        #endregion // Error rule internal representation

        #region Constructor & error handling

        private List<Rule> _rules;
        private ErrorManager()
        {
            _rules = new List<Rule>();
            _ReadRules();
        }

        /// <summary>
        /// Returns the cell value a failing function should produce. Any alert is only queued, so
        /// it appears after this method has already returned its value.
        /// </summary>
        public object HandleError(string function, Exception exception, string message = null, bool allowOptOut = true, object @params = null)
        {
            // Cancelled work skips rule lookup and alerts entirely and returns the aborted marker.
            if (exception is System.Threading.Tasks.TaskCanceledException
                || exception is OperationCanceledException)
            {
                return SeoToolsConfig.RETURN_IF_ABORTED;
            }

            try
            {
                // Rules match against the short type name without its namespace, for example
                // "WebException" and not "System.Net.WebException".
                var exceptionType = exception.GetType().Name;
                ExcelAsyncUtil.QueueAsMacro(() => {
                    try
                    {
                        // The rule is looked up again when the queued macro runs, so the alert
                        // follows whatever rules are current at that time, which may differ from
                        // the rules used for the return value.
                        if (_FindRule(function, exceptionType).ShowMessage)
                        {
                            List<UIAlertModel.InfoItem> infoItems = new List<UIAlertModel.InfoItem>();

                            if (!string.IsNullOrEmpty(message))
                            {
                                infoItems.Add(new UIAlertModel.InfoItem() { Info = message });
                            }

                            infoItems.Add(new UIAlertModel.InfoItem() { Header = "Exception", Info = exceptionType });
                            infoItems.Add(new UIAlertModel.InfoItem() { Header = "Message", Info = exception.Message });

                            List<UIAlertModel.InfoItem> detailedInfoItems = new List<UIAlertModel.InfoItem>();

                            if (SeoToolsSettings.Instance.DebugMode)
                            {
                                // The stack trace goes into the detail section only in debug mode.
                                // The leading newline puts it on its own line.
                                detailedInfoItems.Add(new UIAlertModel.InfoItem() { Header = "Stack trace", Info = Environment.NewLine + exception.StackTrace?.Trim() });
                            }

                            List<UIAlertModel.FooterCommand> footerCommands = new List<UIAlertModel.FooterCommand>()
                            {
                                new UIAlertModel.FooterCommand()
                                {
                                    Title = "Don't show again",
                                    Command = new DelegateCommand((o) => {
                                        // Opens the editor with a pre-filled session rule for this
                                        // exact function and exception type. The rule returns
                                        // #VALUE! with no alert and takes effect only if the user
                                        // confirms the editor. It is never written to settings.
                                        ShowErrorRules(new Rule() { Scope = RuleScope.Session, MatchException = exceptionType, MatchFunction = function, ReturnValue = "#VALUE!", ShowMessage = false });
                                    }),
                                },
                            };

                            // Bug reporting is offered only when parameters were supplied and the
                            // failure is not an ArgumentException.
                            if (@params != null && !(exception is ArgumentException))
                            {
                                footerCommands.Add(new UIAlertModel.FooterCommand()
                                {
                                    Title = "Report as bug",
                                    Command = new DelegateCommand((o) => {
                                        ReportException(exception, @params: @params, tags: new[] { function });
                                    }),
                                });
                            }

                            var model = new UIAlertModel()
                            {
                                WindowTitle = "SeoTools",
                                Title = function,
                                Icon = UIAlertModel.Icons.Error,
                                InfoItems = infoItems.ToArray(),
                                DetailedInfoItems = detailedInfoItems.ToArray(),
                                OpenWebsite = (url) =>
                                {
                                    SeoToolsUtils.OpenWebpage(url);
                                },
                                FooterCommands = footerCommands.ToArray(),
                            };
                            var dlg = new UIAlertWindow(model);
                            WindowFactory.SetupWindow(dlg);
                            dlg.ShowDialog();
                        }
                    }
                    catch (Exception e)
                    {
                         // A failure while building or showing the alert is shown in a message box
                         // so it does not escape the queued macro.
                         System.Windows.Forms.MessageBox.Show(e.Message, "ErrorManager.HandleError");
                    }
                });

                return _GetReturnValue(_FindRule(function, exceptionType), exception);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "ErrorManager.HandleError");
                // If queuing the alert or working out the value throws, the cell gets #VALUE!.
                return ExcelError.ExcelErrorValue;
            }
        }

        /// <summary>
        /// Checks the rule text in this order: an exact "#VALUE!" (case-sensitive), then "true" or
        /// "false" in any case as booleans, then whole numbers as int. Any other text is returned
        /// as a string with placeholders filled in. For example, "Failed: {Exception.Name}" with a
        /// TimeoutException gives "Failed: TimeoutException", and "0" gives the integer 0.
        /// </summary>
        private object _GetReturnValue(Rule rule, Exception exception)
        {
            
            if(rule.ReturnValue.Equals("#VALUE!"))
            {
                return ExcelError.ExcelErrorValue;
            }
            else if (rule.ReturnValue.ToLower().Equals("true"))
            {
                return true;
            }
            else if(rule.ReturnValue.ToLower().Equals("false"))
            {
                return false;
            }
            else if (rule.ReturnValue.IsInteger())
            {
                return int.Parse(rule.ReturnValue);
            }
            else
            {
                return rule.ReturnValue
                    .Replace("{Exception.Name}", exception.GetType().Name)
                    .Replace("{Exception.Message}", exception.Message)
                    ;
            }
        }

        #endregion // Constructor & error handling

        #region READ/WRITE Rules

        /// <summary>
        /// Every rule read from settings is Permanent. A missing attribute falls back to "*",
        /// "#VALUE!" or true. ShowMessage is true only when its text is "true" in any case, so a
        /// value such as "yes" reads as false.
        /// </summary>
        private void _ReadRules()
        {
            XElement xErrors = SeoToolsSettings.Instance.GetRoot().Element("Errors");
            if (xErrors == null) return;

            foreach (XElement item in xErrors.Elements("Rule"))
            {
                var rule = new Rule()
                {
                    MatchFunction = (string)item.Attribute("MatchFunction") ?? "*",
                    MatchException = (string)item.Attribute("MatchException") ?? "*",
                    ReturnValue = (string)item.Attribute("ReturnValue") ?? "#VALUE!",
                    ShowMessage = ((string)item.Attribute("ShowMessage") ?? "true").ToLower().Equals("true"),
                    Scope = RuleScope.Permanent,
                };

                _rules.Add(rule);
            }
        }

        /// <summary>
        /// Clears every child of the Errors node and rewrites it from the permanent rules in list
        /// order, which keeps their priority. Session rules stay in memory but are dropped from the
        /// saved file.
        /// </summary>
        private void _StoreRules()
        {
            var root = SeoToolsSettings.Instance.GetRoot();
            var xErrors = root.GetOrBuildChildNodes("Errors");
            xErrors.RemoveNodes();
            _rules.Where(e => e.Scope == RuleScope.Permanent)
                .Select(e => new XElement("Rule",
                    new XAttribute("MatchFunction", e.MatchFunction),
                    new XAttribute("MatchException", e.MatchException),
                    new XAttribute("ReturnValue", e.ReturnValue),
                    new XAttribute("ShowMessage", e.ShowMessage.ToString().ToLower())
                ))
                .Each(e => xErrors.Add(e));
            SeoToolsSettings.Instance.Save();
        }

        #endregion // READ/WRITE Rules

        #region Find Rule

        /// <summary>
        /// Used when no rule matches, and as the single entry when the editor would otherwise open
        /// empty. Because its scope is Permanent, confirming the editor in that case saves it.
        /// </summary>
        private Rule _DefaultRule()
        {
            return new Rule() {
                MatchFunction = "*",
                MatchException = "*",
                ReturnValue = "#VALUE!",
                ShowMessage = true,
            };
        }

        /// <summary>
        /// The first rule in list order whose function and exception patterns both match wins, so a
        /// rule placed earlier overrides broader rules after it.
        /// </summary>
        private Rule _FindRule(string function, string exception)
        {
            foreach (Rule rule in _rules)
            {
                if(rule.MatchFunctionRegex.IsMatch(function)
                    && rule.MatchExceptionRegex.IsMatch(exception)){
                    return rule;
                }
            }
            return _DefaultRule();
        }

        #endregion // Find Rule

        #region Open Rules Window

        public void ShowErrorRules()
        {
            this.ShowErrorRules(null);
        }

        private void ShowErrorRules(Rule addRule)
        {
            List<Rule> rules = _rules;

            if (addRule != null)
            {
                // The pre-filled rule goes in front of the existing rules, so it takes priority
                // over them if the user keeps it there. Building a new list leaves _rules
                // untouched if the dialog is cancelled.
                rules = new List<Rule>() { addRule }.Concat(rules).ToList();
            }

            if (!rules.Any())
            {
                rules = new List<Rule>()
                {
                    _DefaultRule(),
                };
            }

            var model = new UIErrorManagerModel()
            {
                WindowTitle = "Errors",
                Rules = rules.Select(e => new UIErrorManagerModel.Rule
                {
                    MatchFunction = e.MatchFunction,
                    MatchException = e.MatchException,
                    ReturnValue = e.ReturnValue,
                    ShowMessage = e.ShowMessage,
                    Scope = e.Scope == RuleScope.Permanent ? UIErrorManagerModel.Scope.Permanent : UIErrorManagerModel.Scope.Session,
                }).ToArray(),
                _OpenHelp = new DelegateCommand((o) =>
                {
                    SeoToolsUtils.OpenWebpage(SeoToolsConfig.URL_ERRORS);
                }),
            };

            var dlg = new UIErrorManagerWindow(model);
            WindowFactory.SetupWindow(dlg);
            // Only a confirmed dialog replaces the rules. Cancelling discards every edit,
            // including a rule added through "Don't show again".
            if (dlg.ShowDialog() == true)
            {
                // Assigning the pattern strings through the Rule setters rebuilds both regexes for
                // every edited rule.
                _rules = model.Rules.Select(e => new Rule {
                        MatchFunction = e.MatchFunction,
                        MatchException = e.MatchException,
                        ReturnValue = e.ReturnValue,
                        ShowMessage = e.ShowMessage,
                        Scope = e.Scope == UIErrorManagerModel.Scope.Permanent ? RuleScope.Permanent : RuleScope.Session,
                    }).ToList();
                _StoreRules();
            }
        }

        #endregion // Open Rules Window
    }
}
