using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using NVelocityTemplateEngine;
using SeoTools.Checks;
using SeoTools.ExecutionHandlers;
using SeoTools.ExternalServices.WhoIs;
using SeoTools.Tracking;
using SeoTools.Utils;
using log4net;
using CheckUtils = SeoTools.Checks.CheckUtils;

namespace SeoTools {
    public partial class SeoToolsFunctions : IExcelAddIn {
        #region Main Public Static Interface

        /// <summary>
        /// Concatenates a vector with the specified separator.
        /// </summary>
        /// <param name="vector">The vector.</param>
        /// <param name="separator">The separator.</param>
        /// <param name="removeEmptyEntries">if set to <c>true</c> [remove empty entries].</param>
        /// <returns>Concatenated string of a vector with specified separator.</returns>
        [ExcelFunction(Description = "Returns concatenated string of a vector with specified separator.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object StringJoin([ExcelArgument(Description = "")] object[] vector, [ExcelArgument(Description = "")] string separator = "", [ExcelArgument(Description = "")] bool removeEmptyEntries = false)
        {
            // An empty or missing range gives an empty string and is not tracked.
            if (vector == null || vector.Length == 0) return string.Empty;

            Tracker.Track(CustomCategory.SeoToolsName, null, maxEvents: 1);

            // An entry counts as empty when its text form is empty, so the separator is not
            // doubled around blank cells.
            vector = removeEmptyEntries
                         ? vector.Where(item => !string.IsNullOrEmpty(item.ToString())).ToArray()
                         : vector;

            // With the default empty separator, the values run together.
            return string.Join(separator, vector.Select(item => item.ToString()).ToArray());
        }

        /// <summary>
        /// Removes any whitespace from a text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>Removes all whitespace in a text.</returns>
        [ExcelFunction(Description = "Removes all whitespace in a text.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object StripWhitespace([ExcelArgument(Description = "")] string text) {
            // Whitespace-only input would strip to nothing anyway, so it returns early without
            // tracking.
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            Tracker.Track(CustomCategory.SeoToolsName, null, maxEvents: 1);

            return StringUtils.StripWhitespace(text);
        }

        /// <summary>
        /// Macro function that takes an array output of another function and 'Dumps' it on the spreadsheet.
        /// </summary>
        [ExcelFunction(Description = "Macro function that takes an array output of another function and 'Dumps' it on the spreadsheet.", Category = "SeoTools", IsMacroType = true, IsVolatile = false)]
        [Free]
        public static object DumpTo([ExcelArgument(Description = "Source Address")] object vectorObject, [ExcelArgument(Description = "Destination Address", AllowReference = true)] object destinationAddress, [ExcelArgument(Description = "Transpose")] bool transpose)
        {
            try
            {
                Required(Convert.ToString(destinationAddress), Module1.adg<string>(4039474098u));

                // Return early in the Function Wizard so that editing the arguments never writes
                // to the sheet.
                if (ExcelDnaUtil.IsInFunctionWizard())
                {
                    return SeoToolsConfig.RETURN_IF_IN_FUNCTION_WIZARD;
                }

                // Excel passes #N/A while the producing async function is still computing, so the
                // dump waits and returns the pending marker instead of writing an error over the
                // destination.
                if (vectorObject is ExcelError && (ExcelError)vectorObject == ExcelError.ExcelErrorNA)
                {
                    return SeoToolsConfig.RETURN_IF_ASYNC;
                }

                // A single value is wrapped as a 1x1 array, so one cell is written.
                var array = vectorObject as object[,];
                if (array == null)
                {
                    array = new object[1, 1];
                    array[0, 0] = vectorObject;
                }

                // Transpose before measuring, so rows and columns describe the block as it will
                // land on the sheet.
                if (transpose)
                {
                    array = ArrayUtils.Transpose(array);
                }

                int rows = array.GetLength(0);
                int columns = array.GetLength(1);

                // An empty array has nothing to write, so the cell shows nothing.
                if (rows == 0 || columns == 0)
                {
                    return null;
                }

                var application = (Application)ExcelApplication;

                // determine destination.
                Range destination = null;
                string caller = null;
                var target = destinationAddress;

                if (target == null)
                {
                    throw new Exception(Module1.adc<string>(826415511u));
                }

                if (target != null)
                {
                    // A cell reference is turned into A1-style text (the true argument), because
                    // the Interop Range lookup below needs an address string.
                    caller = target is ExcelReference
                                 ? Convert.ToString(XlCall.Excel(XlCall.xlfReftext, target, true))
                                 : Convert.ToString(target);

                    Range startingRange = application.Range[caller, Type.Missing];

                    // Worked example: 3 rows starting at row 5 end at row 5 + 3 - 1 = 7.
                    var lastRow = startingRange.Row + rows - 1;
                    var lastColumn = startingRange.Column + columns - 1;

                    // Return a message rather than let the Interop call fail past the sheet's last
                    // row or column.
                    if (lastRow > ExcelDnaUtil.ExcelLimits.MaxRows || lastColumn > ExcelDnaUtil.ExcelLimits.MaxColumns)
                    {
                        return Module1.adf<string>(4274322700u);
                    }

                    // For a 3x2 array starting at B5, the offset is (2, 1), giving B5:C7.
                    destination = application.Range[startingRange, startingRange.get_Offset(rows - 1, columns - 1)];
                }

                // xlfCaller gives the cell holding this formula, and it is null when the function
                // is not run from a cell.
                var oCaller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

                if (oCaller == null)
                {
                    throw new Exception(Module1.adc<string>(3802697699u));
                }

                Range resultRange = application.Range[XlCall.Excel(XlCall.xlfReftext, oCaller, true), Type.Missing];

                // A range's Parent is its worksheet, and the worksheet's Parent is the workbook
                // whose model receives the dump; the first dump into a workbook creates its model.
                var workbook = (Workbook)((dynamic)resultRange.Parent).Parent;
                Models.AddIfNotPresent(workbook);
                var workbookModel = Models.GetWorkbookModel(workbook);

                if (workbookModel == null)
                    return Module1.adf<string>(36518929u);

                SeoToolsUtils.xl_SelectRange(resultRange, new Tuple<int, int>(0, 0));

                // The workbook model receives the array, the destination and the calling cell, and
                // its result becomes this cell's value.
                return workbookModel.CheckAndAddTable(TableTypeEnum.DumpTo, destination, resultRange, array, caller, false, false);
            }
            catch (Exception e)
            {
                // The source and transpose flag are passed along so that the error report carries
                // the inputs.
                return ErrorManager.Instance.HandleError(Module1.adc<string>(3946285651u), e, null, true, new { vectorObject, transpose });
            }
        }

        /// <summary>
        /// Unescape a string.
        /// </summary>
        /// <param name="input">the string to unescape.</param>
        /// <param name="encoding">(optional) encoding</param>
        /// <returns>Converts a string that has been encoded for transmission in a URL into a decoded string.</returns>
        [ExcelFunction(Description = "Converts a string that has been encoded for transmission in a URL into a decoded string.", Category = "SeoTools")]
        public static object UrlDecode([ExcelArgument(Description = "")]string input, [ExcelArgument(Description = "(optional)")]string encoding = null)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            Tracker.Track(CustomCategory.SeoToolsName, null, maxEvents: 1);

            try {
                var enc = string.IsNullOrWhiteSpace(encoding)
                              ? Encoding.UTF8
                              : Encoding.GetEncoding(encoding);
                // Round-tripping through the chosen encoding replaces characters it cannot
                // represent before decoding. An unknown encoding name throws and is reported
                // through HandleError.
                return HttpUtility.UrlDecode(enc.GetString(enc.GetBytes(input)), enc);
            }
            catch (Exception e) { return ErrorManager.Instance.HandleError(Module1.adf<string>(3602759354u), e, null, true, new { input, encoding }); }
        }

        /// <summary>
        /// Escape a string so it works in an url.
        /// </summary>
        /// <param name="input">the string to escape.</param>
        /// <param name="encoding">(optional) encoding</param>
        /// <returns>Encodes a URL string.</returns>
        [ExcelFunction(Description = "Encodes a URL string.", Category = "SeoTools")]
        public static object UrlEncode([ExcelArgument(Description = "")]string input, [ExcelArgument(Description = "(optional)")]string encoding = null)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            Tracker.Track(CustomCategory.SeoToolsName, null, maxEvents: 1);

            try
            {
                var enc = string.IsNullOrWhiteSpace(encoding)
                              ? Encoding.UTF8
                              : Encoding.GetEncoding(encoding);
                // HttpUtility.UrlEncode writes spaces as '+', not %20.
                return HttpUtility.UrlEncode(enc.GetString(enc.GetBytes(input)), enc);
            }
            catch (Exception e) { return ErrorManager.Instance.HandleError(Module1.adc<string>(2200267256u), e, null, true, new { input, encoding }); }
        }

        /// <summary>
        /// Returns a property if an url.
        /// </summary>
        [ExcelFunction(Description = "Returns requested property of an url.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object UrlProperty([ExcelArgument(Description = "Url")]string url, [ExcelArgument(Description = "absolute, host, domain, tld, registrar, fragment, user, scheme, port, path, file, extension, left, name, depth, origin")]string property, [ExcelArgument(Description = "Query parameter (optional and when property is \"query\")")]string queryParam, [ExcelArgument(Description = "Set query parameter value (optional and when property is \"query\" and when queryParam is specified)")]string queryValue)
        {
            try {
                Required(url, Module1.adg<string>(411534643u));
                Required(property, Module1.adc<string>(3864725474u));

                Tracker.Track(CustomCategory.SeoToolsName, null, maxEvents: 1);

                return UriUtils.UrlProperty(url, property, queryParam, queryValue, Module1.adf<string>(3861147097u));
            }
            catch (Exception e) { return ErrorManager.Instance.HandleError(Module1.adh<string>(2319895958u), e, null, true, new { url, property, queryParam, queryValue }); }
        }

        /// <summary>
        /// Enables Velocity templating functionality to Excel.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="vector">The vector.</param>
        /// <returns>Adds Velocity string templating functionality to Excel.</returns>
        [ExcelFunction(Description = "Adds Velocity string templating functionality to Excel.", Category = "SeoTools")]
        [SuppressInDialog]
        public static object Velocity([ExcelArgument(Description = "")]string template, [ExcelArgument(Description = "")]object[] vector)
        {

            if (string.IsNullOrWhiteSpace(template))
                return string.Empty;

            try {
                // A null vector throws inside the try and is reported through HandleError.
                var values = vector.Select(item =>
                {
                    double isDouble;
                    DateTime isDate;

                    // Numbers are tried before dates, so "12" becomes the double 12 rather than a
                    // date. Both parses use the current culture.
                    if (double.TryParse(item.ToString()?.Trim(), out isDouble))
                        return (object)isDouble;
                    return DateTime.TryParse(item.ToString(), out isDate) ? (object)isDate : item;
                }).ToArray();

                IDictionary context = new Hashtable();

                // Keys are 1-based: the first value is stored under the prefix plus 1.
                var i = 0;
                foreach (var value in values)
                {
                    context.Add(Module1.adf<string>(51997715u) + (++i), value);
                }

                // These objects let a template call this class's functions and the template
                // helpers by name.
                context.Add(Module1.ade<string>(720166943u), new SeoToolsFunctions());
                context.Add(Module1.adg<string>(268266329u), new VelocityTemplates());

                var result = NVelocityEngineFactory.CreateNVelocityMemoryEngine(true).Process(context, template);
                // Only successful renders are tracked.
                Tracker.Track(CustomCategory.SeoToolsName, null, maxEvents: 1);
                return result;
            }
            catch (Exception e) { 
                return ErrorManager.Instance.HandleError(Module1.adc<string>(597836813u), e, null, true, new { template, vector });
            }
        }

        /// <summary>
        /// Returns the WhoIs for a domain.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="ct">The cancelation token.</param>
        /// <returns>Retreives WhoIs for a domain. WhoIs servers are configured in SeoTools.config.xml.</returns>
        [ExcelFunction(Description = "Retreives WhoIs for a domain. WhoIs servers are configured in SeoTools.config.xml.", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> WhoIs([ExcelArgument(Description = "")]string domain, CancellationToken ct)
        {
            // Excel-DNA cancels ct when Excel abandons the call, which lets the lookup stop early.
            return (await WhoIsUtil.RetreiveFreshWhoisInformation(domain, ct)).RawResponse;
        }

        /// <summary>
        /// Updaets domain created from WhoIs.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="ct">The cancelation token.</param>
        /// <returns>Returns the date when the domain was created as specified in WhoIs.</returns>
        [ExcelFunction(Description = "Returns the date when the domain was created as specified in WhoIs.", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> WhoIsDomainCreated([ExcelArgument(Description = "Domain")]string domain, CancellationToken ct)
        {
            return (await WhoIsUtil.RetreiveFreshWhoisInformation(domain, ct)).DomainCreated;
        }

        /// <summary>
        /// Updates domain expiration date from WhoIs.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="ct">The cancelation token.</param>
        /// <returns>Returns the date when the domain expires as specified in WhoIs.</returns>
        [ExcelFunction(Description = "Returns the date when the domain expires as specified in WhoIs.", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> WhoIsDomainExpires([ExcelArgument(Description = "Domain")]string domain, CancellationToken ct)
        {
            object result;

            CancellationTokenSource linkedTokenSource = null;
            try
            {
                // Either Excel's cancellation or the add-in-wide source stops the lookup.
                linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);

                Required(domain, "Domain");

                // Reducing the URL to its domain name
                domain = UriUtils.UrlProperty(domain, "DomainName", null, null, "DomainNameNonWww");

                DateTime? date = await Networking.WhoIs.GetDomainExpires(domain, linkedTokenSource.Token);

                Tracker.Track("Who Is Domain Expires", maxEvents: 1);

                // A missing date becomes the not-found value instead of an empty cell.
                result = date.HasValue ? (object)date.ToString() : SeoToolsConfig.ERROR_VALUE_NOT_FOUND;
            }
            catch (Exception ex)
            {
                result = ErrorManager.Instance.HandleError("WhoIsDomainExpires", ex, "URL: " + domain + " XPath: " + "domain expires" , true, new { domain });
            }
            finally
            {
                linkedTokenSource?.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Updates domain updated from WhoIs.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="ct">The cancelation token.</param>
        /// <returns>Returns the date when the domain was updated as specified in WhoIs.</returns>
        [ExcelFunction(Description = "Returns the date when the domain was updated as specified in WhoIs.", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> WhoIsDomainUpdated([ExcelArgument(Description = "Domain")]string domain, CancellationToken ct)
        {
            object result;
            CancellationTokenSource linkedTokenSource = null;
            try
            {
                // Linking lets either Excel's cancellation or the add-in-wide source stop the
                // lookup.
                linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(domain, "Domain");
                // domain is reassigned here, so if a later step fails, the error text and domain
                // field report the reduced name rather than the input.
                domain = UriUtils.UrlProperty(domain, "DomainName", null, null, "DomainNameNonWww");
                DateTime? date = await Networking.WhoIs.GetDomainUpdated(domain, linkedTokenSource.Token);

                // Tracking runs only after a successful lookup, so failed calls are not counted.
                Tracker.Track("Who Is Domain Updated", maxEvents: 1);

                // A missing date becomes the configured not-found value instead of an empty cell;
                // a present date is formatted with the current culture.
                result = date.HasValue ? (object)date.ToString() : SeoToolsConfig.ERROR_VALUE_NOT_FOUND;
            }
            catch (Exception ex)
            {
                result = ErrorManager.Instance.HandleError("WhoIsDomainUpdated", ex, "URL: " + domain + " XPath: " + "domain last update", true, new { domain });
            }
            finally
            {
                linkedTokenSource?.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Gets the word count of a webpage.
        /// </summary>
        /// <param name="url">The webpage.</param>
        /// <param name="ct">The cancelation token.</param>
        /// <returns>Returns number of words on a page (cached).</returns>
        [ExcelFunction(Description = "Returns number of words on a page (cached).", Category = "SeoTools")]
        [SuppressInDialog]
        public static async Task<object> WordCount([ExcelArgument(Description = "Page url")]string url, CancellationToken ct)
        {
            // Tags are stripped first so that markup is not counted as words.
            return (await CheckUtils.GetHtmlString(url, ct)).StripHtmlTags().WordCount();
        }
        #endregion
    }
}
