using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SeoTools.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;

namespace SeoTools.Connectors.Parsers
{
    public class RegexParser : AbstractParser
    {
        private string _expr;
        private bool _ignoreCase;
        private string _group;

        public string Expr
        {
            get { return _expr; }
            set { _expr = value; }
        }

        public bool IgnoreCase
        {
            get => _ignoreCase;
            set => _ignoreCase = value;
        }

        public string Group
        {
            get => _group;
            set => _group = value;
        }

        public RegexParser(XElement x, AbstractConnector connector) : base(connector)
        {
            LoadConfig(x);
        }

        public sealed override void LoadConfig(XElement x, bool hasChildren = true)
        {
            // Surrounding whitespace is trimmed, so a pattern cannot begin or end with a literal
            // space.
            Expr = NormalizeExpression(XmlUtils.AttributeValueOrThrow<string>(x, XmlConfig.Expression, true));
            IgnoreCase = XmlUtils.AttributeValueOrDefault<bool>(x, XmlConfig.IgnoreCase, false, null);
            Group = XmlUtils.AttributeValueOrDefault<string>(x, XmlConfig.GroupNumber, "0", null);
            base.LoadConfig(x, hasChildren);
        }

        public override ResultCell[,] Parse(SeoToolsFetcher.FetchResult fetchedResult, ConnectorModel model,
            ResultField[] headers = null, PageCursor cursor = null)
        {
            var fragment = fetchedResult.Body;

            if (!Children.Any())
            {
                // Without children this parser fills a single cell, and only when its own
                // identifier is requested.
                if (headers != null && !headers.Any(y => y.Identifier.Equals(Identifier)))
                {
                    return null;
                }

                var result = new ResultCell[1, 1];
                ParseValue(0, 0, result, model, fragment);
                return result;
            }

            // Children are limited to the requested headers, in their declared order. Null means
            // nothing requested matches this parser.
            var childParsers = headers == null
                ? Children
                : Children.Where(x => headers.Any(y => y.Identifier.Equals(x.Identifier))).ToList();

            if (!childParsers.Any())
            {
                return null;
            }

            var options = GetOptions();
            var expr = Connector.CompileTemplate(model, Expr);
            // The group template must resolve to an integer or int.Parse throws. The default "0"
            // takes the whole match.
            var groupNum = int.Parse(Connector.CompileTemplate(model, Group));

            var matches = MatchAll(fragment, expr, options);

            // The result is one row per match and one column per child parser. With no matches, an
            // empty 0-row array is returned, not null.
            var results = new ResultCell[CountMatches(matches), childParsers.Count];
            var totalResults = CountMatches(matches);

            int row = 0;

            for (var i = 0; i < totalResults; i++)
            {
                var current = GetCaptureValue(GetGroup(GetGroups(GetMatch(matches, i)), groupNum));
                var col = 0;
                foreach (var childParser in childParsers)
                {
                    // Each child parses only the selected capture text of this match, not the
                    // whole body.
                    childParser.ParseValue(row, col, results, model, current, 0);
                    col++;
                }
                row++;
            }

            return results;
        }

        public override void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, object fragment,
            int? countRows = null)
        {
            string body;
            // Only an exact JObject is serialized, and indented, so the pattern runs against
            // multi-line JSON text. Any other fragment must already be a string or the cast fails.
            if (IsSameType(GetObjectType(fragment), GetTypeFromHandle(typeof(JObject).TypeHandle)))
            {
                body = ToJsonString((JObject)fragment, Formatting.Indented, Array.Empty<JsonConverter>());
            }
            else
            {
                body = (string)fragment;
            }

            var expression = Connector.CompileTemplate(model, Expr);
            var options = GetOptions();
            var group = int.Parse(Connector.CompileTemplate(model, Group));

            var match = MatchPattern(body, expression, options);

            // Success is checked on the whole match only. A chosen group that took no part in the
            // match, or a group number past the last group, gives an empty string rather than
            // null.
            var value = IsSuccess(match) ? GetCaptureValue(GetGroup(GetGroups(match), group)) : null;

            result[row, col] = Convert(value);
        }

        private RegexOptions GetOptions()
        {
            var options = RegexOptions.None;
            if (IgnoreCase)
            {
                options |= RegexOptions.IgnoreCase;
            }
            return options;
        }

        public override Type ParseValueExpects()
        {
            return typeof(HtmlNode);
        }

        static string NormalizeExpression(string expression) => expression.Trim();

        static MatchCollection MatchAll(string data, string expr, RegexOptions options) => Regex.Matches(data, expr, options);

        static int CountMatches(MatchCollection matches) => matches.Count;

        static Match GetMatch(MatchCollection matches, int index) => matches[index];

        static GroupCollection GetGroups(Match match) => match.Groups;

        static Group GetGroup(GroupCollection groups, int groupNum) => groups[groupNum];

        static string GetCaptureValue(Capture group) => group.Value;

        static Type GetObjectType(object obj) => obj.GetType();

        static Type GetTypeFromHandle(RuntimeTypeHandle handle) => Type.GetTypeFromHandle(handle);

        static bool IsSameType(Type first, Type second) => first == second;

        static string ToJsonString(JToken obj, Formatting f, JsonConverter[] converters) => obj.ToString(f, converters);

        static Match MatchPattern(string data, string expr, RegexOptions options) => Regex.Match(data, expr, options);

        static bool IsSuccess(Group group) => group.Success;
    }
}
