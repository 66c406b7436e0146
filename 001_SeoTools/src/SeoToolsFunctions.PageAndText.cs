using System;
using System.Collections.Generic;
using ExcelDna.Integration;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CSharp.RuntimeBinder;
using SeoTools.ExecutionHandlers;
using SeoTools.Razor;
using SeoTools.Tracking;
using SeoTools.Utils;
using RestSharp;

namespace SeoTools
{
    public partial class SeoToolsFunctions: IExcelAddIn
    {
        [ExcelFunction(Description = "Find the longest common subsequence of input strings s1 and s2.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object LCS([ExcelArgument()] string s1, [ExcelArgument()] string s2)
        {
            object payload;
            try
            {
                s1.CheckNull(nameof(s1));
                s2.CheckNull(nameof(s2));

                // Tracking comes after the null checks, so rejected input is not counted. Errors
                // give the value that the error rules of HandleError set for this function.
                Tracker.Track(nameof(LCS));
                payload = StringUtils.LCS(s1, s2);
            }
            catch (Exception ex)
            {
                payload = ErrorManager.Instance.HandleError(nameof(LCS), ex, allowOptOut: true,
                    @params: new { s1, s2 });
            }

            return payload;
        }

        [ExcelFunction(Description = "Returns the number of links on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> LinkCount([ExcelArgument()] string url,
            [ExcelArgument(Description = "What type of link to count, possible values: all, external, internal (optional; default all")] string type, 
            [ExcelArgument(Description = "Only count number of unique links (optional; default false")] bool distinct, CancellationToken ct)
        {
            // A blank URL returns an empty cell without fetching or tracking, so empty rows cost
            // nothing.
            if (string.IsNullOrWhiteSpace(url))
            {
                return string.Empty;
            }

            object payload;
            try
            {
                // Tracking comes after the await, so only calls that complete are counted. The
                // page functions below follow the same order.
                payload = await BasicData.LinkCount(url, type, distinct, SeoToolsSettings.Instance.GlobalHttpSettings, ct);
                Tracker.Track(nameof(LinkCount));
            }
            catch (Exception ex)
            {
                payload = ErrorManager.Instance.HandleError(nameof(LinkCount), ex, allowOptOut: true,
                    @params: new { url, type, distinct });
            }

            return payload;

        }
        [ExcelFunction(Description = "Md5 one-way encryption.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object MdFive([ExcelArgument()] string input)
        {
            // Blank or whitespace-only input gives an empty cell, not the digest of that text.
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            object result;
            try
            {
                var md5 = StringUtils.Md5(input);
                Tracker.Track(nameof(MdFive));
                result = md5;
            }
            catch (Exception ex)
            {
                result = ErrorManager.Instance.HandleError(nameof(MdFive), ex, allowOptOut: true, 
                    @params: new { input });
            }

            return result;
        }

        [ExcelFunction(Description = "Generates a global unique identifier.", Category = "SeoTools")]
        public static string NewGuid()
        {
            Tracker.Track(nameof(NewGuid));
            // Each call returns a fresh value as 32 hex digits with hyphens in 8-4-4-4-12 groups.
            return Guid.NewGuid().ToString();
        }

        [ExcelFunction(Description = "Returns a list of nice colors that plays nice with each other.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object NiceColors([ExcelArgument(Description = "Think of a nice color you like, i.e. \"#aa00ee\" or \"pink\"")] string baseColor, [ExcelArgument(Description = "How many colors do you want")] int howMany, [ExcelArgument(Description = "Don't prepend '#'")] bool skipHash)
        {
            object result;
            try
            {
                baseColor.CheckNull(nameof(baseColor));
                howMany = howMany.IfLess(1);

                Tracker.Track(nameof(NiceColors));
                result = ColorUtils.NiceColors(baseColor, howMany, skipHash);
            }
            catch (Exception ex)
            {
                result = ErrorManager.Instance.HandleError(nameof(NiceColors), ex, allowOptOut: true, @params: new { baseColor, howMany, skipHash });
            }

            return result;
        }

        [ExcelFunction(Description = "Replace all whitespace and line breaks in a text to single spaces.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object NormalizeWhitespace([ExcelArgument()] string text)
        {
            // Blank input returns an empty cell and is not tracked.
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }
            Tracker.Track(nameof(NormalizeWhitespace));
            return StringUtils.NormalizeWhitespace(text);
        }

        [ExcelFunction(Description = "Returns page code size in bytes (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> PageCodeSize([ExcelArgument(Description = "Page url")] string pageUrl, CancellationToken ct)
        {
            object payload;
            try
            {
                payload = await BasicData.PageCodeSize(pageUrl, ct);
                Tracker.Track(nameof(PageCodeSize));
            }
            catch (Exception ex)
            {
                payload = ErrorManager.Instance.HandleError(nameof(PageCodeSize), ex, allowOptOut: true,
                    @params: new { pageUrl });
            }
            return payload;
        }

        [ExcelFunction(Description = "Returns page code to text ratio (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> PageCodeToTextRatio([ExcelArgument(Description = "Page url")] string pageUrl, CancellationToken ct)
        {
            object payload;
            try
            {
                payload = await BasicData.PageCodeToTextRatio(pageUrl, ct);
                Tracker.Track(nameof(PageCodeToTextRatio));
            }
            catch (Exception ex)
            {
                payload = ErrorManager.Instance.HandleError(nameof(PageCodeToTextRatio), ex, allowOptOut: true,
                    @params: new {pageUrl});
            }

            return payload;
        }

        [ExcelFunction(Description = "Returns page encoding (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> PageEncoding([ExcelArgument(Description = "Page url")] string pageUrl, CancellationToken ct)
        {
            object payload;
            try
            {
                payload = await BasicData.PageEncoding(pageUrl, ct);
                Tracker.Track(nameof(PageEncoding));
            }
            catch (Exception ex)
            {
                payload = ErrorManager.Instance.HandleError(nameof(PageEncoding), ex, allowOptOut: true, @params: new { pageUrl });
            }
            return payload;
        }

        [ExcelFunction(Description = "Returns page size in bytes (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> PageSize([ExcelArgument(Description = "Page url")] string pageUrl, CancellationToken ct)
        {
            object payload;
            try
            {
                payload = await BasicData.PageSize(pageUrl, ct);
                Tracker.Track(nameof(PageSize));
            }
            catch (Exception ex)
            {
                payload = ErrorManager.Instance.HandleError(nameof(PageSize), ex, allowOptOut: true, @params: new { pageUrl });
            }
            return payload;
        }

        [ExcelFunction(Description = "Returns page text size in bytes (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> PageTextSize([ExcelArgument(Description = "Page url")] string pageUrl, CancellationToken ct)
        {
            // A null URL throws here, outside the try, so it reaches the caller instead of
            // becoming a sheet error value.
            if (pageUrl == null) throw new ArgumentNullException(nameof(pageUrl));

            CancellationTokenSource cts = null;
            try
            {
                // Linking means either the caller's token or the add-in-wide token cancels the fetch.
                cts = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(pageUrl, nameof(pageUrl));

                var fetchResult = await SeoToolsFetcher.FetchAsync(pageUrl, cts.Token, false, false);

                Tracker.Track(nameof(PageTextSize), maxEvents: 1);

                return Analysis.HtmlTextAnalysis.CalculateTextSize(fetchResult.HtmlDocument, fetchResult.Encoding);
            }
            catch (Exception error)
            {
                return ErrorManager.Instance.HandleError(nameof(PageTextSize), error, null, true, new { url = pageUrl });
            }
            finally
            {
                cts?.Dispose();
            }
        }

        [ExcelFunction(Description = "Parse a string and convert it into a number.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object ParseNumber([ExcelArgument()] object text, [ExcelArgument(Description = "Number format (optional;default=en-US)")] string locale = "en-US")
        {
            // While a source cell is still computing asynchronously, its value arrives as
            // ExcelErrorGettingData. Passing that back keeps this cell pending instead of parsing
            // the error. Other error values fall through to ConvertToString.
            if (text is ExcelError error && error == ExcelError.ExcelErrorGettingData)
            {
                return ExcelError.ExcelErrorGettingData;
            }
            var spaced = text.ConvertToString();

            if (string.IsNullOrWhiteSpace(spaced))
            {
                return string.Empty;
            }
            // Tracking happens before parsing, so failed parses are counted too, unlike in the
            // other functions here.
            Tracker.Track(nameof(ParseNumber));
            object returnValue;
            try
            {
                // An unknown culture name throws here, and the catch below returns that error to
                // the cell.
                var baseFormat = new CultureInfo(locale);

                // NumberStyles.Any accepts group separators, the culture's currency symbol, an
                // exponent and parentheses for negatives. So "(1,234.50)" in en-US gives -1234.5,
                // and "1.234,5" in de-DE gives 1234.5.
                if (double.TryParse(spaced, NumberStyles.Any, baseFormat, out var number))
                {
                    returnValue = number;
                }
                else
                {
                    // A failed parse goes through the same error path as an exception, so the cell
                    // shows the error result rather than a number.
                    returnValue = ErrorManager.Instance.HandleError(nameof(ParseNumber),
                        new ArgumentException($"Can not parse number {spaced} with culture {locale}"), allowOptOut: true, @params: new { spaced, locale});
                }
            }
            catch (Exception e)
            {
                returnValue = ErrorManager.Instance.HandleError(nameof(ParseNumber), e, allowOptOut: true, 
                    @params: new { spaced, locale });
            }
            return returnValue;
        }

        [ExcelFunction(Description = "Calculate the width of a text rendered in the specified font.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object PixelWidth([ExcelArgument()] string text, [ExcelArgument()] string fontFamily, [ExcelArgument()] double fontSize, [ExcelArgument()] bool fontBold, [ExcelArgument()] bool fontItalics)
        {
            object result;
            try
            {
                text.CheckNull(nameof(text));
                fontFamily.CheckNull(nameof(fontFamily));

                // Regular is zero, so OR-ing Bold and Italic onto it gives either style or both.
                var fontStyle = FontStyle.Regular;

                if (fontBold)
                {
                    fontStyle = fontStyle | FontStyle.Bold;
                }
                if (fontItalics)
                {
                    fontStyle = fontStyle | FontStyle.Italic;
                }

                // GraphicsUnit.Pixel makes fontSize a height in pixels, not points. A 16 pt font
                // is about 21 px at 96 DPI.
                using (var font = new Font(fontFamily, ((float) fontSize), fontStyle, GraphicsUnit.Pixel))
                // A zero handle gives a screen device context, so measuring needs no window or
                // bitmap.
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    // A layout width of int.MaxValue stops wrapping, so the result is the widest
                    // line. Line breaks inside the text still start new lines. GenericDefault
                    // keeps the small padding GDI+ adds around text.
                    var widthF = graphics.MeasureString(text, font, int.MaxValue, StringFormat.GenericDefault);

                    Tracker.Track(nameof(PixelWidth));
                    // Rounding up means the width is never understated, so 101.2 becomes 102.
                    result = (int) Math.Ceiling(widthF.Width);
                }
            }
            catch (Exception e)
            {
                result = ErrorManager.Instance.HandleError(nameof(PixelWidth), e, allowOptOut: true,
                    @params: new {text, fontFamily, fontSize, fontBold, fontItalics});
            }

            return result;
        }

        [ExcelFunction(Description = "Adds Razor string templating functionality to Excel.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object Razor([ExcelArgument()] string template, [ExcelArgument()] object[] vector)
        {
            object result;
            // A blank template returns an empty cell without compiling or tracking.
            if (string.IsNullOrWhiteSpace(template))
            {
                return string.Empty;
            }
            try
            {
                // The template sees the cell values only as one array under the key "$". No other
                // names are defined.
                var array = vector.Select(x => (dynamic) x).ToArray();

                dynamic expando = new DynamicDictionary(new Dictionary<string, object>
                {
                    {"$", array}
                });

                string html = RazorMethods.ProcessTemplate(template, expando);

                Tracker.Track(nameof(Razor));
                result = html;
            }
            catch (Exception e)
            {
                result = ErrorManager.Instance.HandleError(nameof(Razor), e, allowOptOut: true,
                    @params: new {template, vector});
            }

            return result;
        }
    }

}
