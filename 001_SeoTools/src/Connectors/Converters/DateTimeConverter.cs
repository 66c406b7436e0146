/*
 * Converts response text into a date cell from Unix seconds, Unix milliseconds, an exact pattern
 * or free-form parsing. Every cell it returns gets a date number format.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;

namespace SeoTools.Connectors.Converters
{
    public class DateTimeConverter : IConverter
    {
        public string SourceFormat { get; set; }
        public string ResultFormat { get; set; }

        public DateTimeConverter() { }

        public DateTimeConverter(XElement xElement) : this() // instance constructor
        {
            this.LoadConfig(xElement);
        }

        public void LoadConfig(XElement x)
        {
            if (x == null) return;

            this.SourceFormat = x.AttributeValueOrDefault<string>("Converter.SourceFormat");
            this.ResultFormat = x.AttributeValueOrDefault<string>("Converter.ResultFormat");
        }

        public ResultCell Convert(string input, string Identifier)
        {
            object val;
            if (input.IsNullOrEmpty())
            {
                // Empty input yields an empty-string cell, which still gets a date format.
                val = "";
            }
            else if (this.SourceFormat != null)
            {
                // "Unix" and "UnixMs" are matched case-sensitively. Any other value is used as a
                // ParseExact pattern read with en-US rules, such as "dd/MM/yyyy". Parse failures
                // here are not caught.
                if (this.SourceFormat.Equals("Unix"))
                    val = DateTimeUtils.UnixTimeStampToDateTime(long.Parse(input));
                else if (this.SourceFormat.Equals("UnixMs"))
                    val = DateTimeUtils.UnixMilliSecondsTimeStampToDateTime(long.Parse(input));
                else
                    val = DateTime.ParseExact(input, this.SourceFormat, new CultureInfo("en-US"));
            }
            else
            {
                DateTime val2;
                // Without a source format, text that cannot be parsed gives a #VALUE! error cell
                // instead of an exception.
                val = (DateTime.TryParse(input, out val2) ? val2 : ((object)ExcelDna.Integration.ExcelError.ExcelErrorValue));
            }
            ResultCell resultCell = new ResultCell(val);
            // ResultFormat takes precedence. Otherwise the thread culture's short date pattern is
            // used, for example M/d/yyyy under en-US.
            resultCell.NumberFormat = ResultFormat ?? Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
            return resultCell;

        }
    }
}
