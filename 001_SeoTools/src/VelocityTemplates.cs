/*
 * Helpers exposed to templates: Eval passes a formula string on to Excel evaluation, and Split
 * cuts a string into pieces.
 */
using ExcelDna.Integration;
using System;

namespace SeoTools
{
    public class VelocityTemplates
    {
        /// <summary>
        /// Excel has an Eval function we can use for a variety of purposes.
        /// 
        /// You can find discussion about this function at 
        /// http://stackoverflow.com/questions/1580206/how-does-excel-evaluate-work
        /// 
        /// </summary>
        /// <param name="formula"></param>
        /// <returns></returns>
        public static object Eval(string formula)
        {

            return Utils.ExcelUtils.Eval(formula);
        }

        /// <summary>
        /// Splits the input on the first character of the separator.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static object[] Split(string input, string separator)
        {
            // Only the first character of separator is used, so "a,b;c" with separator ";," splits
            // on ';' into "a,b" and "c"; an empty separator throws IndexOutOfRangeException.
            var outResult = input.Split(separator[0]);

            return outResult;
        }
    }
}
