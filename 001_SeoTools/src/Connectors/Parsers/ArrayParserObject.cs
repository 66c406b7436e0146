/*
 * Holds a two-dimensional string array in a settable property.
 */
using System;

namespace SeoTools.Connectors.Parsers
{
    public class ArrayParserObject
    {
        public string[,] Array { get; set; }
    }
}
