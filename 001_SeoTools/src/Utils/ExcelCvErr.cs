using System;
using System.Collections.Generic;

namespace SeoTools.Utils.Errors
{
    /// <summary>
    /// An error value that Excel's Evaluate returns as an int (the COM CVErr code), with the text
    /// Excel shows for it.
    /// </summary>
    public class ExcelCvErr
    {
        static readonly Dictionary<int, string> Names = new Dictionary<int, string>
        {
            { -2146826288, "#NULL!" },
            { -2146826281, "#DIV/0!" },
            { -2146826273, "#VALUE!" },
            { -2146826265, "#REF!" },
            { -2146826259, "#NAME?" },
            { -2146826252, "#NUM!" },
            { -2146826246, "#N/A" }
        };

        ExcelCvErr(int code, string name)
        {
            Code = code;
            Name = name;
        }

        public int Code { get; }
        public string Name { get; }

        public static ExcelCvErr FromCode(int code)
        {
            return new ExcelCvErr(code, Names.TryGetValue(code, out var name) ? name : "#" + code);
        }

        public override string ToString() => Name;
    }

    public class ExcelCvErrException : Exception
    {
        public ExcelCvErrException(ExcelCvErr error, string message) : base(message)
        {
            Error = error;
        }

        public ExcelCvErr Error { get; }
    }
}
