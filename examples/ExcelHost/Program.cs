// Does Excel's part for the add-in: loads it through the Excel-DNA stand-in (AutoOpen), evaluates
// each worksheet-function call given on the command line and prints its result (a 2-D result as
// tab-separated rows), presses ribbon buttons given as --ribbon Callback, then closes (AutoClose).
//   mono ExcelHost.exe 'NormalizeWhitespace("  a   b ")' --ribbon AboutButton_Click
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDna.Integration;

static class Program
{
    static int Main(string[] args)
    {
        AddInHost.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeoTools.dll"));
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--ribbon")
                AddInHost.Press(args[++i]);
            else
                Console.WriteLine(Show(Evaluate(args[i])));
        }
        AddInHost.Close();
        return 0;
    }

    /// <summary>Evaluates a call such as Name("text", 2, TRUE, ) with constant arguments.</summary>
    static object Evaluate(string formula)
    {
        var call = Regex.Match(formula.TrimStart('='), @"^\s*([\w.]+)\s*\((.*)\)\s*$", RegexOptions.Singleline);
        if (!call.Success)
            throw new ArgumentException("Not a function call: " + formula);
        var arguments = new List<object>();
        var tokens = Regex.Matches(call.Groups[2].Value, @"\s*(""(?:[^""]|"""")*""|[^,]*)\s*(,|$)");
        foreach (Match token in tokens)
        {
            if (token.Length == 0 && token.Index == call.Groups[2].Length && arguments.Count > 0) break;
            string text = token.Groups[1].Value.Trim();
            if (text.StartsWith("\""))
                arguments.Add(text.Substring(1, text.Length - 2).Replace("\"\"", "\""));
            else if (text.Length == 0)
                arguments.Add(ExcelMissing.Value);
            else if (bool.TryParse(text, out bool flag))
                arguments.Add(flag);
            else
                arguments.Add(double.Parse(text, CultureInfo.InvariantCulture));
            if (token.Groups[2].Value.Length == 0) break;
        }
        if (arguments.Count == 1 && arguments[0] is ExcelMissing && call.Groups[2].Value.Trim().Length == 0)
            arguments.Clear();
        return AddInHost.Calculate(call.Groups[1].Value, arguments.ToArray());
    }

    static string Show(object value)
    {
        if (value is object[,] table)
            return string.Join(Environment.NewLine, Enumerable.Range(0, table.GetLength(0))
                .Select(r => string.Join("\t", Enumerable.Range(0, table.GetLength(1)).Select(c => Show(table[r, c])))));
        if (value is ExcelError error)
            return error.ToString();
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
