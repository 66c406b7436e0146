using System;
using System.Globalization;
using System.Linq;
using System.Threading;
namespace SeoTools.UI.TaskPaneWizard
{
    /// <summary>
    /// Fetch progress kept as display text. The DisplayName attributes give the captions "Fetched
    /// rows" and "Total rows".
    /// </summary>
    public class ProgressModel
    {
        private string item;
        private string page;
        private string fetchedRows;
        private string totalRows;
        public string Item
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }
        public string Page
        {
            get
            {
                return page;
            }
            set
            {
                page = value;
            }
        }
        [System.ComponentModel.DisplayName("Fetched rows")]
        public string FetchedRows
        {
            get
            {
                return fetchedRows;
            }
            set
            {
                fetchedRows = value;
            }
        }
        [System.ComponentModel.DisplayName("Total rows")]
        public string TotalRows
        {
            get
            {
                return totalRows;
            }
            set
            {
                totalRows = value;
            }
        }
        public ProgressModel()
        {
        }
    }
    /// <summary>
    /// One output cell: a value, an optional spreadsheet number format, and an optional parser
    /// callback.
    /// </summary>
    public class ResultCell
    {
        private object value;
        private string numberFormat;
        private Action<ResultCell, string> parser;
        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                // A Guid is stored as its string form, so Value never holds a Guid.
                this.value = value is Guid ? GuidToText(value) : value;
            }
        }
        public string NumberFormat
        {
            get
            {
                return numberFormat;
            }
            set
            {
                numberFormat = value;
            }
        }
        public Action<ResultCell, string> Parser
        {
            get
            {
                return parser;
            }
            set
            {
                parser = value;
            }
        }
        public ResultCell()
        {
        }
        public ResultCell(object value)
        {
            Value = value;
        }
        /// <summary>
        /// Whole numbers become long, other numbers become double with a number format, and
        /// anything else stays text. Parsing uses the current culture. A null input throws in
        /// EndsWithText.
        /// </summary>
        public static ResultCell Parse(string input)
        {
            ResultCell cell = new ResultCell();
            bool isPercent = EndsWithText(input, Module1.adg<string>(1121612591u));
            if (isPercent)
            {
                // Only one character is cut off, so the suffix tested into isPercent must be one
                // character long.
                input = TakeSubstring(input, 0, GetLength(input) - 1);
            }

            // long is tried first so integers keep an integral value. double takes decimals and
            // integers beyond the long range.
            if (long.TryParse(input, out var longValue))
            {
                cell.Value = longValue;
            }
            else if (double.TryParse(input, out var doubleValue))
            {
                cell.Value = doubleValue;
                cell.NumberFormat = Module1.adf<string>(2341201823u);
            }
            else
            {
                cell.Value = input;
            }

            // The percent format replaces the double format set above. Numbers are scaled down,
            // e.g. "12.5" gives 0.125 and a long 40 gives the double 0.4. Non-numeric text keeps
            // its text value but still gets the percent format.
            if (isPercent)
            {
                cell.NumberFormat = Module1.adf<string>(1385044781u);
                if (!(cell.Value is string))
                {
                    cell.Value = Convert.ToDouble(cell.Value) / 100.0;
                }
            }

            return cell;
        }
        /// <summary>
        /// Returns null for null or empty text. For int, long and double, a failed parse leaves
        /// Value null and does not fall back to text. DateTime.Parse throws on text it cannot read.
        /// </summary>
        public static ResultCell Parse(string value, Type type)
        {
            ResultCell cell = new ResultCell();
            // The culture is used only for the date display format.
            CultureInfo culture = GetCulture(GetCurrentThread());
            if (IsEmptyText(value))
            {
                return null;
            }

            if (AreSameType(TypeFromHandle(typeof(int).TypeHandle), type))
            {
                if (int.TryParse(value, out int intValue))
                {
                    cell.Value = intValue;
                }
            }
            else if (AreSameType(TypeFromHandle(typeof(DateTime).TypeHandle), type))
            {
                cell.Value = DateTime.Parse(value);
                // The cell shows the date in the current culture's short date pattern.
                cell.NumberFormat = GetShortDatePattern(GetDateFormat(culture));
            }
            else if (AreSameType(TypeFromHandle(typeof(bool).TypeHandle), type))
            {
                // true only on an exact match with the first string, or when the lower-cased text
                // equals the second. Any other text gives false.
                cell.Value = IsEqualTo(value, Module1.ade<string>(2704362660u)) || IsEqualTo(ToLowerText(value), Module1.adh<string>(3862764565u));
            }
            else if (AreSameType(TypeFromHandle(typeof(long).TypeHandle), type))
            {
                if (long.TryParse(value, out long longValue))
                {
                    cell.Value = longValue;
                }
            }
            else if (AreSameType(TypeFromHandle(typeof(double).TypeHandle), type))
            {
                if (double.TryParse(value, out double doubleValue))
                {
                    cell.Value = doubleValue;
                }
            }
            else
            {
                // For other types the text is trimmed, and one specific value is stored as an
                // empty string.
                cell.Value = IsEqualTo(value, Module1.adc<string>(1220771653u)) ? "" : TrimText(value);
            }

            return cell;
        }
        internal static string GuidToText(object value)
        {
            return value.ToString();
        }
        internal static bool EndsWithText(string text, string suffix)
        {
            return text.EndsWith(suffix);
        }
        internal static int GetLength(string text)
        {
            return text.Length;
        }
        internal static string TakeSubstring(string text, int start, int length)
        {
            return text.Substring(start, length);
        }
        internal static Thread GetCurrentThread()
        {
            return Thread.CurrentThread;
        }
        internal static CultureInfo GetCulture(Thread thread)
        {
            return thread.CurrentCulture;
        }
        internal static bool IsEmptyText(string text)
        {
            return string.IsNullOrEmpty(text);
        }
        internal static Type TypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
        internal static bool AreSameType(Type first, Type second)
        {
            return first == second;
        }
        internal static DateTimeFormatInfo GetDateFormat(CultureInfo culture)
        {
            return culture.DateTimeFormat;
        }
        internal static string GetShortDatePattern(DateTimeFormatInfo format)
        {
            return format.ShortDatePattern;
        }
        internal static bool IsEqualTo(string text, string other)
        {
            return text.Equals(other);
        }
        internal static string ToLowerText(string text)
        {
            return text.ToLower();
        }
        internal static string TrimText(string text)
        {
            return text.Trim();
        }
    }
    /// <summary>
    /// One selectable output column, built from an XML element.
    /// </summary>
    public class ResultField
    {
        private string identifier;
        private string title;
        private string group;
        private string helpText;
        private Type type;
        private string tag;
        private bool isChecked;
        private SeoTools.Connectors.Converters.IConverter converter;
        public string Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                identifier = value;
            }
        }
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        public string Group
        {
            get
            {
                return group;
            }
            set
            {
                group = value;
            }
        }
        public string HelpText
        {
            get
            {
                return helpText;
            }
            set
            {
                helpText = value;
            }
        }
        public Type Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }
        public bool Checked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
            }
        }
        public SeoTools.Connectors.Converters.IConverter Converter
        {
            get
            {
                return converter;
            }
            set
            {
                converter = value;
            }
        }
        /// <summary>
        /// Splits a comma list, trims each item, and keeps only names found in availableFields.
        /// Request order and duplicates are kept, and matching is case-sensitive. E.g. "a, b,,x,a"
        /// with {a,b} gives [a,b,a]. A null fields throws ArgumentNullException.
        /// </summary>
        public static string[] PrepFields(string fields, string[] availableFields)
        {
            FieldFilter filter = new FieldFilter();
            filter.availableFields = availableFields;
            if (fields == null)
            {
                throw CreateArgumentNullException(Module1.adh<string>(2521360715u));
            }

            // The trim delegate is created on first use and cached in a static field for later
            // calls.
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.Select(SplitFields(fields, new char[]
            {
                ','
            }), TrimDelegateCache.trimDelegate ?? (TrimDelegateCache.trimDelegate = new Func<string, string>(TrimDelegateCache.Instance.TrimItem))), new Func<string, bool>(filter.IsAvailable)));
        }
        /// <summary>
        /// Identifier comes from the first attribute, or the second if the first is absent. Title
        /// falls back to Identifier. Checked defaults to true when its attribute is missing, and
        /// the other attributes default to null.
        /// </summary>
        public static ResultField Build(System.Xml.Linq.XElement x)
        {
            ResultField field = new ResultField
            {
                Identifier = SeoTools.Utils.XmlUtils.AttributeValueOrDefault<string>(x, Module1.adf<string>(2098292866u), null, null) ?? SeoTools.Utils.XmlUtils.AttributeValueOrDefault<string>(x, Module1.adh<string>(3116584211u), null, null)
            };
            field.Title = SeoTools.Utils.XmlUtils.AttributeValueOrDefault<string>(x, Module1.adg<string>(1635529247u), field.Identifier, null);
            field.Group = SeoTools.Utils.XmlUtils.AttributeValueOrDefault<string>(x, Module1.adg<string>(1142391957u), null, null);
            field.HelpText = SeoTools.Utils.XmlUtils.AttributeValueOrDefault<string>(x, Module1.adf<string>(914705653u), null, null);
            field.Tag = SeoTools.Utils.XmlUtils.AttributeValueOrDefault<string>(x, Module1.ade<string>(1802168785u), null, null);
            field.Checked = SeoTools.Utils.XmlUtils.AttributeValueOrDefault<bool>(x, Module1.adg<string>(599940938u), true, null);
            field.Converter = ConverterFactory.CreateConverter(x);
            return field;
        }
        public ResultField()
        {
        }
        internal static ArgumentNullException CreateArgumentNullException(string paramName)
        {
            return new ArgumentNullException(paramName);
        }
        internal static string[] SplitFields(string text, char[] separators)
        {
            return text.Split(separators);
        }
        private sealed class FieldFilter
        {
            public string[] availableFields;
            public FieldFilter()
            {
            }
            internal bool IsAvailable(string field)
            {
                // Empty items, from ",," or a trailing comma, are dropped before the lookup.
                if (TextLength(field) > 0)
                {
                    return System.Linq.Enumerable.Contains(availableFields, field);
                }

                return false;
            }
            internal static int TextLength(string text)
            {
                return text.Length;
            }
        }
        [Serializable]
        private sealed class TrimDelegateCache
        {
            public static readonly TrimDelegateCache Instance = new TrimDelegateCache();
            public static Func<string, string> trimDelegate;
            public TrimDelegateCache()
            {
            }
            internal string TrimItem(string text)
            {
                return TrimString(text);
            }
            internal static string TrimString(string text)
            {
                return text.Trim();
            }
        }
    }
}
