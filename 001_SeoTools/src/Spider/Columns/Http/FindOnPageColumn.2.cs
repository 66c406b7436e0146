using System;
using System.Xml.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using SeoTools.Utils;

using System.Collections.Generic;
using System.Linq;



namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// Column that runs the chosen pattern over each fetched page body and reports the matches in
    /// one of three output modes.
    /// </summary>
    public class FindOnPageColumn : Column
    {
        public const string ColumnName = "FindOnPage";
        /// <summary>
        /// All gives one cell per distinct match, First gives a single cell, and Delimited gives
        /// one joined cell.
        /// </summary>
        public enum Mode { All, First, Delimited }

        /// <summary>
        /// Starts on the first entry of Items.
        /// </summary>
        public string _item = SeoToolsConfig.dmj;

        public override string Name => SeoToolsConfig.dkq;

        private string separator;
        public string Separator
        {
            get { return separator; }
            set { separator = value; }
        }
        private string showSeparator;
        public string ShowSeparator
        {
            get { return showSeparator; }
            set { showSeparator = value; }
        }

        private Mode outputMode;
        public Mode OutputMode
        {
            get { return outputMode; }
            set
            {
                // The header is rebuilt only when the value actually changes, so assigning the
                // same mode keeps a custom header.
                if (outputMode != value)
                {
                    outputMode = value;
                    UpdateTitle();
                }
            }
        }

        public string Item
        {
            get { return _item; }
            set
            {
                if (_item != value)
                {
                    _item = value;
                    UpdateTitle();
                }
            }
        }

        void UpdateTitle()
        {
            Header = SeoToolsConfig.dot + Item + SeoToolsConfig.dov + OutputMode;
        }

        public IEnumerable<string> Items => new[] { SeoToolsConfig.dmj, SeoToolsConfig.dqj, SeoToolsConfig.dpr, SeoToolsConfig.dqk, SeoToolsConfig.dmn, SeoToolsConfig.dqi };

        public override int GetWidth()
        {
            return 50;
        }

        public override string GetHeader(bool asLabel)
        {
            // Header must be non-null here, or StartsWith throws.
            return (!Header.StartsWith(SeoToolsConfig.dse))
                ? base.GetHeader(true)
                : Header;
        }

        #region Configuration

        public override XElement SaveConfiguration()
        {
            return new XElement(SeoToolsConfig.dpo, new object[]
                    {
                        new XAttribute(SeoToolsConfig.dos, ColumnName),
                        new XElement(SeoToolsConfig.dpo, GetHeader(false)),
                        new XElement(SeoToolsConfig.dqj, Separator),
                        new XElement(SeoToolsConfig.dov, OutputMode.ToString()),
                        new XElement(SeoToolsConfig.dos, Item)
                    }
            );
        }

        public override void LoadConfiguration(XElement config)
        {
            Header = SeoToolsConfig.dqj;
            var h = config.Element(SeoToolsConfig.dpo);
            var s = config.Element(SeoToolsConfig.dqj);
            var m = config.Element(SeoToolsConfig.dov);
            var i = config.Element(SeoToolsConfig.dos);

            if (h != null)
                Header = h.Value;

            if (s != null)
                Separator = s.Value;

            // Matching ignores case. A value that names no Mode throws.
            if (m != null)
                OutputMode = (Mode)Enum.Parse(typeof(Mode), m.Value, true);

            // Mode and Item are applied after Header. Their setters rebuild Header when the value
            // differs, so a loaded header is kept only if neither changes.
            if (i != null)
                Item = i.Value;
        }

        #endregion

        #region Calculate

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            var result = new CellResult();

            // Checked first because fetchResult must not be read when the fetch failed.
            if (fetchException != null)
            {
                result.Error = SeoToolsConfig.ERROR_EXCEPTION;
                return Task.FromResult(new ColumnResult(result));
            }

            var values = new List<string>();

            var regexes = new FindOnPageRegexes(Item);
            var matches = Regex.Matches(fetchResult.Body, regexes.Expr, RegexOptions.IgnoreCase);
            values.AddRange(matches.Cast<Match>().Where(m => m.Success).Select(m => m.Groups[regexes.Group].Value));

            // No match leaves a cell with neither value nor error.
            if (values.Count == 0)
                return Task.FromResult(new ColumnResult(result));

            switch (OutputMode)
            {
                // Delimited falls through here. Duplicates are kept, e.g. "A","b","A" with
                // separator "|" gives "a|b|a".
                default:
                    // An empty or null separator falls back to the configured default.
                    result.Value = string.Join(!string.IsNullOrEmpty(Separator) ? Separator : SeoToolsConfig.dpv,
                        values.Select(v => v.ToLower()).ToArray());
                    return Task.FromResult(new ColumnResult(result));
                case Mode.First:
                    // The first match is returned with its original casing.
                    result.Value = values[0];
                    return Task.FromResult(new ColumnResult(result));
                case Mode.All:
                    // Lowercasing happens before Distinct, so "Foo","foo","bar" gives two cells,
                    // "foo" and "bar".
                    return Task.FromResult(new ColumnResult(values.Select(v => v.ToLower()).Distinct().Select(v => new CellResult{Value = v}).ToArray()));
            }
        }

        public override bool NeedsFetchToCalculate()
        {
            // The page body is needed for matching.
            return true;
        }

        #endregion

    }
}
