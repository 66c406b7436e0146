/*
 * Declares Excel's mouse-pointer values, tagged with a COM type identifier so this local enum can
 * be treated as equivalent to the interop type.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlMousePointer")]
    public enum XlMousePointer
    {
        xlIBeam = 3,
        xlDefault = -4143,
        xlNorthwestArrow = 1,
        xlWait = 2
    }
}
