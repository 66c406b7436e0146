using ExcelDna.Integration;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using System;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;

namespace SeoTools.Connectors.Converters
{
    public class DateTimeConverter : IConverter
    {
        public string SourceFormat { get; set; }

        public DateTimeConverter()
        {
        }

        public DateTimeConverter(XElement x) : this()
        {
            LoadConfig(x);
        }

        public void LoadConfig(XElement x)
        {
            if (x == null)
            {
                return;
            }
            SourceFormat = x.AttributeValueOrDefault<string>("sourceformat", null);
        }

        /// <summary>
        /// Without a source format, parsing uses the current culture and failure becomes #VALUE!.
        /// "unix" means seconds and "unix_millisecond" milliseconds. Any other value is an exact
        /// pattern read in en-US, and a mismatch throws.
        /// </summary>
        public ResultCell Convert(string input, string Identifier)
        {
            object result;
            if (!input.IsNullOrEmpty())
            {
                DateTime dt;

                if (SourceFormat == null)
                {
                    if (DateTime.TryParse(input, out dt))
                    {
                        result = dt;
                    }
                    else
                    {
                        result = ExcelError.ExcelErrorValue;
                    }
                }
                else if (SourceFormat.Equals("unix"))
                {
                    result = DateTimeUtils.UnixTimeStampToDateTime(long.Parse(input));
                }
                else if (SourceFormat.Equals("unix_millisecond"))
                {
                    result = DateTimeUtils.UnixMilliSecondsTimeStampToDateTime(long.Parse(input));
                }
                else
                {
                    // http://msdn.microsoft.com/en-us/library/8kb3ddd4.aspx
                    result = DateTime.ParseExact(input, SourceFormat, new CultureInfo("en-US"));
                }
            }
            else
            {
                result = string.Empty;
            }

            // Every result gets the current culture's short date format, including empty and error
            // results.
            return new ResultCell(result) { NumberFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern };
        }
    }
}
