namespace SeoTools.ExcelFormula
{
    /// <summary>
    /// Formula token type.
    /// </summary>
    public enum ExcelFormulaTokenType
    {
        /// <summary>
        /// Noop is first, so it is value 0 and what an unset token type reads as. Keep it first,
        /// since reordering shifts every value and a fresh token would read as Operand.
        /// </summary>
        Noop,
        /// <summary>A literal operand.</summary>
        Operand,
        /// <summary>A built-in Excel function or a user-defined function.</summary>
        Function,
        /// <summary>An operand-wrapping subexpression, usually surrounded by parentheses.</summary>
        Subexpression,
        /// <summary>A function argument separator, usually a comma in the US.</summary>
        Argument,
        /// <summary>An operator that works on the following operand.</summary>
        OperatorPrefix,
        /// <summary>A binary operator, such as addition or multiplication, that works on the expressions before and after it.</summary>
        OperatorInfix,
        /// <summary>An operator that works on the preceding operand.</summary>
        OperatorPostfix,
        /// <summary>Excel formulas can contain whitespace, but this parser ignores it unless asked to fully parse.</summary>
        Whitespace,
        /// <summary>Something weird.</summary>
        Unknown
    }
}
