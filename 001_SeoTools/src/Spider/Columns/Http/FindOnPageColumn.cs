/*
 * Extracts e-mail addresses and social or analytics identifiers from a fetched page body, using a
 * case-insensitive regular expression chosen by Item, then shapes the matches according to
 * OutputMode. Item and OutputMode both rebuild Header through SetHeaderName whenever they change,
 * so the header follows the selection as "FindOnPage.<Item>.<Mode>". Settings round-trip as child
 * elements of a Column element. LoadConfiguration assigns Header before OutputMode and Item, so a
 * loaded mode or item that differs from the current one overwrites the loaded header.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns.Http
{
    public class FindOnPageColumn : Column
    {
        public const string ColumnName = "FindOnPage";

        public override string Name { get { return ColumnName; } }

        public String Separator { get; set; }

        public String ShowSeparator { get; set; }

        private Mode _outputMode;

        public Mode OutputMode
        {
            get
            {
                return _outputMode;
            }
            set
            {
                // Skipping unchanged values means assigning the current mode again leaves a header
                // loaded from XML untouched.
                if (_outputMode == value)
                    return;

                _outputMode = value;
                SetHeaderName();
            }
        }

        /// <summary>
        /// Defaults to Email, so a column that never loaded settings still extracts with the Email
        /// item.
        /// </summary>
        public String _item = "Email";

        public String Item
        {
            get
            {
                return _item;
            }
            set
            {
                if (_item == value)
                    return;

                _item = value;
                SetHeaderName();
            }
        }

        private void SetHeaderName()
        {
            // Example: Item TwitterAccount with OutputMode First gives
            // "FindOnPage.TwitterAccount.First".
            Header = "FindOnPage." + Item + "." + OutputMode.ToString();
        }

        public enum Mode { All, First, Delimited }

        /// <summary>
        /// Fixed choices for Item; the controller copies them into the model's list.
        /// </summary>
        public System.Collections.Generic.IEnumerable<String> Items { get { return new String[] { "Email", "TwitterAccount", "InstagramAccount", "LinkedinAccount", "GoogleAnalyticsId", "GoogleAdSenseId" }; } }

        public override int GetWidth() { return 50; }

        public override String GetHeader(bool asLabel)
        {
            // A header that SetHeaderName did not build falls back to the base class label.
            if (!Header.StartsWith("FindOnPage."))
                return base.GetHeader(true);
            return Header;
        }

        public override XElement SaveConfiguration()
        {
            return new XElement("Column",
                new XAttribute("Name", ColumnName),
                new XElement("Header", GetHeader(false)),
                new XElement("Separator", Separator),
                new XElement("OutputMode", OutputMode.ToString()),
                new XElement("Item", Item)
            );
        }

        public override void LoadConfiguration(XElement config)
        {
            // Reset to the bare column name, so a config without a Header element does not keep an
            // earlier header.
            Header = ColumnName;
            var header = config.Element("Header");
            if (header != null)
                Header = header.Value;

            var separator = config.Element("Separator");
            if (separator != null)
                Separator = separator.Value;

            var outputMode = config.Element("OutputMode");
            if (outputMode != null)
                OutputMode = (Mode)Enum.Parse(typeof(Mode), outputMode.Value, true);

            var item = config.Element("Item");
            if (item != null)
                Item = item.Value;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            var result = new CellResult();
            var results = new System.Collections.Generic.List<string>();

            // Item selects the pattern; Expr is the expression, and Group selects which capture of
            // each match is kept.
            var RegexProps = new FindOnPageRegexes(Item);

            if (fetchException == null)
            {
                // Body is read only when the fetch succeeded.
                var matches = Regex.Matches(fetchResult.Body, RegexProps.Expr, RegexOptions.IgnoreCase);
                results.AddRange(matches.Cast<Match>().Where(match => match.Success).Select(match => match.Groups[RegexProps.Group].Value));

                // No matches gives a single empty cell, not an error.
                if (results.Count == 0)
                {
                    return Task.FromResult(new ColumnResult(result));
                }

                switch (OutputMode)
                {
                    case Mode.All:
                        return Task.FromResult(new ColumnResult(results.Select(e => e.ToLower()).Distinct().Select(x => new CellResult { Value = x }).ToArray()));
                    case Mode.First:
                        // First keeps the original casing of the earliest match in the body.
                        result.Value = results[0];
                        return Task.FromResult(new ColumnResult(result));
                    default:
                        // Delimited lower-cases and joins every match and keeps duplicates. A null
                        // or empty Separator falls back to a comma, so matches "a" and "b" give
                        // "a,b".
                        result.Value = String.Join(!String.IsNullOrEmpty(Separator) ? Separator : ",", results.Select(e => e.ToLower()).ToArray());
                        return Task.FromResult(new ColumnResult(result));
                }
            }

            // A fetch exception gives one error cell.
            return Task.FromResult(new ColumnResult(new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION }));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
