/*
 * Marks a worksheet cell as a warning by filling it light pink and replacing any existing cell
 * comment with the given text.
 */
using SeoTools.Spider.Columns;
using System;
using System.Drawing;

using Excel = Microsoft.Office.Interop.Excel;

namespace SeoTools.Spider
{
    public static class SpiderColumnUtils
    {
        public static void SetWarning(Excel.Range cell, string comment)
        {
            cell.Interior.Color = ColorTranslator.ToOle(Color.LightPink);
            cell.ClearComments();
            cell.AddComment(comment);
        }
    }
}
