using Microsoft.Office.Interop.Excel;
using System.Drawing;

namespace SeoTools.Spider
{
    public static class SpiderColumnUtils
    {

        public static void SetWarning(Range cell, string comment)
        {
            cell.Interior.Color = ToOleColor(Color.LightPink);
            // Any existing comment is removed first, because AddComment fails on a cell that
            // already has one.
            cell.ClearComments();
            cell.AddComment(comment);
        }

        internal static int ToOleColor(Color color)
        {
            return ColorTranslator.ToOle(color);
        }
    }
}
