/*
 * Reports an HTTP status for each crawled URL in one of two ways. Mode.First asks HttpStatusLoader
 * for a status of the URL with its own GET request, so it needs no page fetch. Mode.Final reads
 * ResponseStatus from the crawler's fetch, which is why NeedsFetchToCalculate depends on the mode.
 * Part picks the whole status, its code, its description or the location. Changing the mode or
 * part rebuilds the header through SetHeaderName unless the user has renamed it.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Networking;
using System.Collections.Generic;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns.Http
{
    public class HttpStatusColumn : Column
    {
        public const string ColumnName = "HttpStatus";

        public override string Name { get { return ColumnName; } }

        private Mode _statusMode;

        public Mode StatusMode
        {
            get
            {
                return _statusMode;
            }
            set
            {
                if (_statusMode == value)
                    return;

                _statusMode = value;
                SetHeaderName();
            }
        }

        private void SetHeaderName()
        {
            // Headers that are neither the default nor generated are left alone.
            if (Header != ColumnName && !Header.StartsWith("HttpStatus."))
                return;

            // Example: First mode with Part "all" gives "HttpStatus". Any other mode starts from
            // "HttpStatus." plus the capitalized Mode.Final name, and a Part other than "all" is
            // appended after another dot.
            Header = (StatusMode == Mode.First) ? ColumnName : "HttpStatus." + StringUtils.Capitalize(Mode.Final.ToString());
            Header = Part == "all" ? Header : Header + "." + StringUtils.Capitalize(Part);
        }

        /// <summary>
        /// SetHeaderName compares this value to "all" exactly, while Calculate lower-cases Part
        /// before switching on it.
        /// </summary>
        public String _part = "all";

        public String Part
        {
            get
            {
                return _part;
            }
            set
            {
                if (_part == value)
                    return;

                _part = value;
                SetHeaderName();
            }
        }
        /// <summary>
        /// Choices shown in the settings screen.
        /// </summary>
        public IEnumerable<String> Parts { get { return new String[] { "all", "code", "description", "location" }; } }

        /// <summary>
        /// When null, Calculate uses the global HTTP settings instead.
        /// </summary>
        public HttpSettings HttpSettings { get; set; }

        public enum Mode { First, Final }

        public override int GetWidth() { return 50; }

        public override String GetHeader(bool asLabel)
        {
            if (!Header.StartsWith("HttpStatus."))
                return base.GetHeader(true);
            return Header;
        }

        public override XElement SaveConfiguration()
        {
            return new XElement("Column",
                new XAttribute("Name", ColumnName),
                new XElement("Header", GetHeader(false)),
                new XElement("Type", StatusMode.ToString()),
                new XElement("Part", Part)
            );
        }

        public override void LoadConfiguration(XElement config)
        {
            Header = ColumnName;
            var header = config.Element("Header");
            if (header != null)
                Header = header.Value;

            var mode = config.Element("Type");
            if (mode != null)
                StatusMode = (Mode)Enum.Parse(typeof(Mode), mode.Value, true);

            var part = config.Element("Part");
            if (part != null)
                Part = part.Value;
        }

        public override async Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            var result = new CellResult();
            switch (StatusMode)
            {
                case Mode.First:
                    // First mode passes Part to the loader and uses neither fetchResult nor
                    // fetchException.
                    result.Value = await HttpStatusLoader.GetHttpStatus(food.Url.AbsoluteUri, HttpSettings ?? SeoToolsSettings.Instance.GlobalHttpSettings, "GET", cancelToken, Part);
                    break;
                default:
                    if (fetchException != null || fetchResult == null)
                    {
                        result.Error = SeoToolsConfig.ERROR_EXCEPTION;
                        break;
                    }
                    // Final mode splits a status line such as "404 Not Found" according to Part.
                    switch (Part.ToLower())
                    {
                        case "code":
                            // Leading digits: "404 Not Found" gives "404"; with no leading digits
                            // the failed match yields an empty string.
                            var match = new Regex(@"^\d+").Match(fetchResult.ResponseStatus);
                            result.Value = match.Groups[0].Value ?? string.Empty;
                            break;
                        case "description":
                            // The lookbehind keeps the text after the digits and one space, giving
                            // "Not Found".
                            match = new Regex(@"(?<=\d+\s).*").Match(fetchResult.ResponseStatus);
                            result.Value = match.Groups[0].Value ?? string.Empty;
                            break;
                        case "location":
                            // In Final mode the location is always empty.
                            result.Value = string.Empty;
                            break;
                        case "all":
                            // A Part outside these four leaves the cell without a value.
                            result.Value = fetchResult.ResponseStatus;
                            break;
                    }
                    break;
            }


            return new ColumnResult(result);
        }

        public override bool NeedsFetchToCalculate()
        {
            return StatusMode == Mode.Final;
        }
    }
}
