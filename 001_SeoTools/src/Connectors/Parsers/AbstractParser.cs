/*
 * Base for all response parsers. LoadConfig reads the shared attributes from a parser element and
 * builds its children recursively through ParserFactory; subclasses read their own attributes
 * before or after calling it. GetHeaders reports the columns a parser yields, and AddCacheItem
 * stores hidden values in the shared model. Convert maps raw text, or a missing value, to a result
 * cell through the element's converter and default value.
 */
using CsQuery.ExtensionMethods;
using ExifLib;
using SeoTools.Connectors.Converters;
using SeoTools.Connectors.External;
using SeoTools.Connectors.Parsers;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Parsers {
    #region "AbstractParser"

    public abstract class AbstractParser {

        public AbstractConnector Connector { get; set; }
        public string Identifier { get; set; }
        public string Title { get; set; }
        public string DefaultValue { get; set; }
        public string HelpText { get; set; }
        public string Tag { get; set; }
        public bool Checked { get; set; }
        public bool CacheAndHide { get; set; }
        public bool ParseParent { get; set; }

        public IConverter Converter { get; set; }

        public List<AbstractParser> Children { get; set; }

        protected AbstractParser(AbstractConnector connector) {
            Connector = connector;
        }

        public abstract ResultCell[,] Parse(FetchResult result, ConnectorModel model, ResultField[] headers = null, PageCursor cursor = null);
        public abstract void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, dynamic fragment, int? countRows);
        public abstract void ParseHiddenValue(ConnectorModel model, dynamic fragment, int? countRows);
        public abstract Type ParseValueExpects();

        public virtual void LoadConfig(XElement x, bool hasChildren = true) {
            // "Id" takes precedence over "Identifier".
            this.Identifier = x.AttributeValueOrDefault<string>("Id") ?? x.AttributeValueOrDefault<string>("Identifier");
            // With FriendlyIdTitle set, the title comes from Identifier.FriendlyName(). Otherwise
            // it is the Title attribute, falling back to Identifier.
            this.Title = x.AttributeValueOrDefault("FriendlyIdTitle", false) ? Identifier.FriendlyName() : x.AttributeValueOrDefault<string>("Title", Identifier);
            // Without DefaultValue, the default is the Excel error text "#NULL!", which Convert
            // turns into an error cell for missing values.
            this.DefaultValue = x.Attribute("DefaultValue")?.Value ?? "#NULL!";
            // HelpTooltip takes precedence over HelpText.
            this.HelpText = x.AttributeValueOrDefault<string>("HelpTooltip", x.AttributeValueOrDefault<string>("HelpText"));
            this.Tag = x.AttributeValueOrDefault<string>("Tag");
            this.Checked = x.AttributeValueOrDefault("Checked", true);
            this.CacheAndHide = x.AttributeValueOrDefault("CacheAndHide", false);
            this.ParseParent = x.AttributeValueOrDefault("ParseParent", false);
            this.Converter = ConverterFactory.Build(x);
            // A child element named with the parent's name plus a dot, such as Array.Options
            // inside Array, is treated as a setting and skipped; every other child element becomes
            // a parser. When hasChildren is false, Children keeps its previous value.
            if (hasChildren)
                this.Children = x.Elements().Where(e => !e.Name.ToString().StartsWith(x.Name.ToString() + ".")).Select(e => ParserFactory.Build(e, Connector)).ToList();
        }

        public virtual ResultField[] GetHeaders() {
            // With children, the columns are the visible children, since hidden ones only feed the
            // cache. Without children, the parser is its own column.
            if (Children.Any())
                return Children.Where(e => !e.CacheAndHide).Select(_MakeResultField).ToArray();
            else
                return new[] { _MakeResultField(this) };
        }

        protected static ResultField _MakeResultField(AbstractParser parser) {
            return new ResultField {
                Title = parser.Title,
                Identifier = parser.Identifier,
                Tag = parser.Tag,
                Checked = parser.Checked,
                HelpText = parser.HelpText
            };
        }

        protected void AddCacheItem(String value, ConnectorModel model) {
            // Parsers that are not hidden never write to the model. Hidden ones overwrite any
            // earlier value stored under the same Identifier.
            if (!CacheAndHide)
                return;
            model.Dictionary[Identifier] = value;
        }

        protected ResultCell Convert(string value) {
            return Convert(Converter, value, DefaultValue, Identifier);
        }

        protected static ResultCell Convert(IConverter converter, string value, String defaultValue, string Identifier) {
            // For a missing value, if the default parses as an Excel error, an error cell is
            // returned; for example, null with "#NULL!" gives an error cell. Otherwise the default
            // text, such as "n/a", goes through the converter.
            if (value == null) {
                var err = ExcelUtils.ParseExcelError(defaultValue);
                if (err != null) {
                    return new ResultCell(err);
                }
            }

            return converter.Convert(value ?? defaultValue, Identifier);
        }
    }

    #endregion "AbstractParser"
}
