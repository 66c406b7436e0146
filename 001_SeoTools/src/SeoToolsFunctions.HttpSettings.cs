using System;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using ExcelDna.Integration;

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        /// <summary>
        /// =HttpSettings(…), the call that HttpSettings.SerializeAsFormula writes, in its argument order:
        /// the settings as the XML that the functions' xmlHttpSettings argument reads (HttpSettings.Parse).
        /// </summary>
        [ExcelFunction(Name = "HttpSettings", Description = "Returns HTTP settings for the HttpSettings argument of the other functions.", Category = "SeoTools")]
        public static object HttpSettingsFormula(bool cache, bool failOnHttpError, bool collectCookies, string interval, string requestMethod, string requestContentType,
            object requestForm, object requestHeaders, object proxies, string user, string password, string requestEncoding, string responseEncoding, bool readable)
        {
            try
            {
                var settings = new HttpSettings { Cache = cache, FailOnHttpError = failOnHttpError, CollectCookies = collectCookies, Readable = readable };
                if (!string.IsNullOrEmpty(interval))
                {
                    // "From|To|IfSame", e.g. 2|5|Host
                    var parts = interval.Split('|');
                    settings.IntervalBetweenRequestsRandomFrom = int.Parse(parts[0]);
                    settings.IntervalBetweenRequestsRandomTo = int.Parse(parts[1]);
                    settings.IntervalBetweenRequestsIfSame = (HttpSettings.IntervalBetweenRequestsIfSameOptions)Enum.Parse(typeof(HttpSettings.IntervalBetweenRequestsIfSameOptions), parts[2]);
                }
                if (!string.IsNullOrEmpty(requestMethod)) settings.RequestMethod = requestMethod;
                if (!string.IsNullOrEmpty(requestContentType)) settings.RequestContentType = requestContentType;
                if (!string.IsNullOrEmpty(user)) settings.AuthenticateUser = user;
                if (!string.IsNullOrEmpty(password)) settings.AuthenticatePassword = password;
                if (!string.IsNullOrEmpty(requestEncoding)) settings.RequestEncoding = requestEncoding;
                if (!string.IsNullOrEmpty(responseEncoding)) settings.ResponseEncoding = responseEncoding;
                NameValueCollection Pairs(object[,] rows)
                {
                    var pairs = new NameValueCollection();
                    for (int row = 0; row < rows.GetLength(0); row++) pairs.Add(rows[row, 0].ToString(), rows[row, 1].ToString());
                    return pairs;
                }
                if (requestForm is object[,] form) settings.RequestForm = Pairs(form);
                if (requestHeaders is object[,] headers) settings.RequestHeaders = Pairs(headers);
                if (proxies is object[,] proxy)
                    settings.Proxies = Enumerable.Range(0, proxy.GetLength(0))
                        .Select(row => new HttpSettings.ProxySettings { Address = proxy[row, 0].ToString(), User = proxy[row, 1].ToString(), Password = proxy[row, 2].ToString() }).ToList();
                var xml = new XElement("HttpSettings");
                settings.SerializeAsXml(xml);
                return xml.ToString(SaveOptions.DisableFormatting);
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError("HttpSettings", ex, null, true, new { interval, requestMethod });
            }
        }
    }
}
