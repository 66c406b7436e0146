using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Management;
using System.Net.Mail;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services;
using System.Xml.XPath;
using ExcelDna.Integration;
using HtmlAgilityPack;
using log4net;
using LiteDB;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using SeoTools.Networking;
using SeoTools.Utils;
using System.Drawing.Drawing2D;
using DateTimePicker = System.Windows.Forms.DateTimePicker;
using RestSharp;
using System.Runtime.CompilerServices;

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        [ExcelFunction(Description = "Runs the SQL query on the SQL Server of the settings and returns the first value of its result.", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> SqlQueryAsync(string query, CancellationToken token)
        {
            CancellationTokenSource source = null;
            try
            {
                // Linked so that either the caller's token or the add-in-wide cancellation
                // stops the query; pass source.Token, not token, further down.
                source = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(query, Module1.ade<string>(916672319u));
                string connectionString = SeoToolsSettings.Instance.SqlConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                {
                    throw new Exception(Module1.adc<string>(1814378330u));
                }
                System.Data.DataTable table = await SeoTools.Utils.SqlUtils.RunSql(Module1.adc<string>(3681021706u), query, connectionString, source.Token);
                // Tracked only after the query succeeds, so failed runs are not counted.
                SeoTools.Tracking.Tracker.Track(Module1.adf<string>(1766615271u), maxEvents: 1);
                if (table.Rows.Count > 0 && table.Columns.Count > 0)
                {
                    // Only the first cell of the result is returned, found through the first
                    // column's Caption; any extra rows and columns are ignored.
                    return table.Rows[0][table.Columns[0].Caption].ToString();
                }
                // A query that yields no rows or no columns returns this fixed value instead of an
                // error.
                return Module1.adg<string>(2301562838u);
            }
            catch (Exception ex)
            {
                // Exceptions never reach the cell as such; HandleError turns them, the missing
                // connection string included, into an error value carrying the query.
                return ErrorManager.Instance.HandleError(Module1.adh<string>(3095790350u), ex, null, true, new { query });
            }
            finally
            {
                source?.Dispose();
            }
        }

        [ExcelFunction(Description = "Runs the SQL query on the SQL Server of the settings and returns its whole result as a table.", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> ConvertTableAsync(string sqlText, bool rawOutput, CancellationToken token)
        {
            CancellationTokenSource source = null;
            try
            {
                source = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(sqlText, Module1.adh<string>(3248632680u));
                string connectionString = SeoToolsSettings.Instance.SqlConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                {
                    throw new Exception(Module1.adc<string>(1814378330u));
                }
                // Unlike SqlQueryAsync, this is tracked before the query runs, so failed queries
                // are counted too.
                SeoTools.Tracking.Tracker.Track(Module1.ade<string>(1419678502u), maxEvents: 1);
                System.Data.DataTable table = await SeoTools.Utils.SqlUtils.RunSql(Module1.adf<string>(1994045442u), sqlText, connectionString, source.Token);
                // The flag is inverted, so rawOutput true means Convert is asked not to apply its
                // conversion.
                return Adjust(SeoTools.Utils.ArrayUtils.Convert(table, !rawOutput));
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError(Module1.adg<string>(1265974529u), ex, null, true, new { sqlText, rawOutput });
            }
            finally
            {
                source?.Dispose();
            }
        }

        [ExcelFunction(Description = "Returns the final location of the url: the end of its redirect chain.", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> FinalLocationAsync(string url, CancellationToken token)
        {
            CancellationTokenSource source = null;
            try
            {
                source = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(url, Module1.adf<string>(794979443u));
                SeoTools.Tracking.Tracker.Track(Module1.adf<string>(355597887u), maxEvents: 1);
                List<string> locations = await SeoTools.Networking.HttpStatusLoader.GetHttpStatusFinalLocation(url, SeoToolsSettings.Instance.GlobalHttpSettings, source.Token);
                if (locations.Any())
                {
                    // The last entry is the end of the redirect chain.
                    return locations.Last();
                }
                // When no locations come back, the input address is its own final location.
                return url;
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError(Module1.ade<string>(2889125293u), ex, null, true, new { url });
            }
            finally
            {
                source?.Dispose();
            }
        }

        private static async Task<object> WhoIsLookupAsync(string domain, CancellationToken token)
        {
            CancellationTokenSource source = null;
            try
            {
                source = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(domain, Module1.adc<string>(2868850505u));
                // The input may be a full address; it is reduced to the domain before the lookup,
                // and the reassignment means the error text below shows the reduced form once this
                // line has run.
                domain = SeoTools.Utils.UriUtils.UrlProperty(domain, Module1.ade<string>(3306232668u), null, null, Module1.adh<string>(2094307936u));
                SeoTools.Tracking.Tracker.Track(Module1.adg<string>(4274111998u), maxEvents: 1);
                return await SeoTools.Networking.WhoIs.LookupAsync(domain, SeoTools.Networking.WhoIs.RecordType.Domain, source.Token);
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError(Module1.adh<string>(3061678873u), ex, Module1.adg<string>(3010646536u) + domain + Module1.adg<string>(2665450433u), true, new { domain });
            }
            finally
            {
                source?.Dispose();
            }
        }

        private static async Task<object> DomainCreatedAsync(string domain, CancellationToken token)
        {
            CancellationTokenSource source = null;
            try
            {
                source = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(domain, Module1.adg<string>(3454967222u));
                domain = SeoTools.Utils.UriUtils.UrlProperty(domain, Module1.adh<string>(2214232123u), null, null, Module1.adh<string>(2094307936u));
                SeoTools.Tracking.Tracker.Track(Module1.adc<string>(3743049481u), maxEvents: 1);
                DateTime? created = await SeoTools.Networking.WhoIs.GetDomainCreated(domain, source.Token);
                if (!created.HasValue)
                {
                    // A record without a creation date becomes the null error value, not an empty
                    // string.
                    return SeoToolsConfig.ERROR_VALUE_NOT_FOUND;
                }
                // The date is formatted to text here so the cell gets a string, not a date value.
                return string.Format(Module1.adc<string>(1667359809u), (object)created);
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError(Module1.adg<string>(2942641315u), ex, Module1.adf<string>(1543936719u) + domain + Module1.adf<string>(2743002718u), true, new { domain });
            }
            finally
            {
                source?.Dispose();
            }
        }
    }
}
