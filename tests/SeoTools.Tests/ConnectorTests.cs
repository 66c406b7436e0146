using System;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard;
using Xunit;

namespace SeoTools.Tests
{
    [Collection("AddIn")]
    public class ConnectorTests
    {
        // A suite's <Column> element names its converter and options; the field built from it
        // turns the text an API returns into the cell value.
        [Theory]
        [InlineData("<Column Id='a' Converter='double' />", "50%", 0.5)]
        [InlineData("<Column Id='a' Converter='double' />", "3,5", 3.5)]
        [InlineData("<Column Id='a' Converter='double' />", "--", 0.0)]
        [InlineData("<Column Id='a' Converter='double' Converter.SourceFormat='Micro' />", "2500000", 2.5)]
        [InlineData("<Column Id='a' Converter='int' />", "1,234", 1234L)]
        [InlineData("<Column Id='a' Converter='integer' />", "13k", 13000L)]
        [InlineData("<Column Id='a' Converter='long' />", "2M", 2000000L)]
        [InlineData("<Column Id='a' Converter='int' />", "abc", 0L)]
        [InlineData("<Column Id='a' Converter='bool' />", " Yes ", true)]
        [InlineData("<Column Id='a' Converter='bool' Converter.TrueIf='Y; ja' />", "yes", false)]
        [InlineData("<Column Id='a' Converter='bool' Converter.TrueIfBit='4' />", "6", true)]
        [InlineData("<Column Id='a' Converter='bool' Converter.TrueIfBit='4' />", "3", false)]
        [InlineData("<Column Id='a' Converter='auto' />", "FALSE", false)]
        [InlineData("<Column Id='a' Converter='auto' />", "42", 42)]
        [InlineData("<Column Id='a' Converter='auto' Converter.SourceFormat='micro' />", "2500000", 2)]
        [InlineData("<Column Id='a' Converter='auto' />", "n/a", "n/a")]
        [InlineData("<Column Id='a' />", " as is ", "as is")]
        public void ColumnConvertersTurnApiTextIntoCellValues(string column, string text, object expected)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var field = ResultField.Build(XElement.Parse(column));
                Assert.Equal(expected, field.Converter.Convert(text, field.Identifier).Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DateColumnsReadUnixTimesAndPatternsAndGiveAnErrorForOtherText()
        {
            var unix = ResultField.Build(XElement.Parse("<Column Id='d' Converter='datetime' Converter.SourceFormat='Unix' Converter.ResultFormat='yyyy-mm-dd' />"));
            var cell = unix.Converter.Convert("86400", "d");
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), ((DateTime)cell.Value).ToUniversalTime());
            Assert.Equal("yyyy-mm-dd", cell.NumberFormat);

            var exact = ResultField.Build(XElement.Parse("<Column Id='d' Converter='datetime' Converter.SourceFormat='dd/MM/yyyy' />"));
            Assert.Equal(new DateTime(2024, 3, 31), exact.Converter.Convert("31/03/2024", "d").Value);

            var free = ResultField.Build(XElement.Parse("<Column Id='d' Converter='datetime' />"));
            Assert.Equal(ExcelDna.Integration.ExcelError.ExcelErrorValue, free.Converter.Convert("not a date", "d").Value);
        }

        [Fact]
        public void DoubleColumnNamesTheFieldWhenTheTextIsNoNumber()
        {
            var field = ResultField.Build(XElement.Parse("<Column Id='price' Converter='double' />"));
            var ex = Assert.Throws<Exception>(() => field.Converter.Convert("ten", field.Identifier));
            Assert.Equal("Invalid Double converter (Id: price)", ex.Message);
        }
    }
}
