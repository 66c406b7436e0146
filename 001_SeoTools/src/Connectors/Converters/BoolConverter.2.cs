using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using System;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.Connectors.Converters
{
    /// <summary>
    /// Yields true/false cells, either by matching text against a list of true values or, when a
    /// positive bitmask is configured, by testing bits.
    /// </summary>
    public class BoolConverter : IConverter
    {
        private string[] trueValues = new[] { "true", "1", "1.00" };
        private long? bitmask;

        public BoolConverter()
        {
        }

        public BoolConverter(XElement x) : this()
        {
            LoadConfig(x);
        }

        public ResultCell Convert(string input, string Identifier)
        {
            if (String.IsNullOrEmpty(input))
            {
                return new ResultCell(false);
            }

            // A null or zero mask compares false here. With a mask, the input must be a whole
            // number and is true only when every mask bit is set: mask 6, input 7 gives 6, true;
            // input 5 gives 4, false.
            if (bitmask > 0)
            {
                long realValue;
                long mask;
                long? result;

                realValue = long.Parse(input);
                mask = bitmask.GetValueOrDefault();
                result = new long?(mask & realValue);

                return new ResultCell(result == bitmask);
            }
            else
            {
                input = input.ToLower().Trim();
                return new ResultCell(trueValues.Contains(input));
            }
        }

        public void LoadConfig(XElement x)
        {
            if (x == null)
            {
                return;
            }

            // A nonzero mask makes "truevalue" ignored.
            bitmask = x.AttributeValueOrDefault("bitmask", 0L);

            if (bitmask != 0)
            {
                return;
            }

            var cellValues = x.AttributeValueOrDefault<string>("truevalue", null);

            if (!String.IsNullOrEmpty(cellValues))
            {
                // Entries are separated by semicolons and trimmed and lowercased to match the
                // input handling below. Blank entries are dropped.
                trueValues = cellValues.Split(';')
                                       .Select(a => a.Trim().ToLower())
                                       .Where(a => !String.IsNullOrEmpty(a))
                                       .ToArray();
            }
        }
    }
}
