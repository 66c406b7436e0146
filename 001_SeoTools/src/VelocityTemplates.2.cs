using System;
using SeoTools.Utils;

namespace SeoTools
{
    public class VelocityTemplates
    {
        public static object Eval(string formula)
        {
            return ExcelUtils.Eval(formula);
        }

        public static object[] Split(string input, string separator)
        {
            // Only the first character of separator is used; an empty separator throws.
            object[] result = input.Split(new[] { separator[0] });
            return result;
        }
    }
}
