namespace SeoTools.ExcelFormula
{
    /// <summary>
    /// Formula token subtype.
    /// </summary>
    public enum ExcelFormulaTokenSubtype
    {
        /// <summary>
        /// Nothing is value 0, so a token with no subtype set reads as Nothing.
        /// </summary>
        Nothing,
        Start,
        Stop,
        Text,
        Number,
        Logical,
        Error,
        Range,
        Math,
        Concatenation,
        Intersection,
        Union
    }
}
