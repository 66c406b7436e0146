using System;
using System.Linq;

namespace SeoTools.ExcelFormula
{
    public enum ExcelFormulaTokenType
    {
        Unknown,
        Operand,
        Function,
        Subexpression, // parentheses
        Argument,
        OperatorPrefix,
        OperatorInfix,
        OperatorPostfix
    }
    public enum ExcelFormulaTokenSubtype
    {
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
    /// <summary>
    /// Describes a parsed token from the formula
    /// </summary>
    public class ExcelFormulaToken
    {
        private string _value;
        private ExcelFormulaTokenType _type;
        private ExcelFormulaTokenSubtype _subtype;

        /// <summary>
        /// The underlying textual value of the token
        /// </summary>
        public string Value
        {
            get { return this._value; }
            // Setters are internal, so code outside this assembly can read a token but not change
            // it.
            internal set { this._value = value; }
        }
        /// <summary>
        /// Gets the <see cref="ExcelFormulaTokenType"/> of the <see cref="ExcelFormulaToken"/>. 
        /// </summary> 
        public ExcelFormulaTokenType Type
        {
            get { return this._type; }
            internal set { this._type = value; }
        }
        /// <summary>
        /// Gets the <see cref="ExcelFormulaTokenSubtype"/> of the <see cref="ExcelFormulaToken"/>. 
        /// </summary> 
        public ExcelFormulaTokenSubtype Subtype
        {
            get { return this._subtype; }
            internal set { this._subtype = value; }
        }

        /// <summary>
        /// The parameterless constructor is private, so tokens can only be built through the
        /// internal constructors with a value and type.
        /// </summary>
        private ExcelFormulaToken()
        {
        }


        /// <summary>
        /// Tokens built without a subtype get ExcelFormulaTokenSubtype.Nothing.
        /// </summary>
        internal ExcelFormulaToken(string value, ExcelFormulaTokenType type) : this(value, type, ExcelFormulaTokenSubtype.Nothing)
        {
        }

        /// <summary>
        /// The value is stored as given, and null is accepted.
        /// </summary>
        internal ExcelFormulaToken(string value, ExcelFormulaTokenType type, ExcelFormulaTokenSubtype subType)
        {
            _value = value;
            _type = type;
            _subtype = subType;
        }
    }
}
