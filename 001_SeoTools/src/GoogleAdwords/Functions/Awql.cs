using Google.Api.Ads.AdWords.Lib;
using Google.Api.Ads.AdWords.Util.Reports;
using Google.Api.Ads.AdWords.v201809;
using Google.Api.Ads.Common.Util;
using Google.Api.Ads.Common.Util.Reports;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace SeoTools.GoogleAdwords.Functions
{
    public class Awql
    {
        private readonly bool isCompress;
        private readonly RequestThrottlingDevice throttlingDevice;
        private readonly ReportUtilities reportUtilities;

        public Awql(AdWordsUser user, string query, bool isCompress, PageCursor pageCursor = null, RequestThrottlingDevice throttlingDevice = null)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            this.isCompress = isCompress;
            this.throttlingDevice = throttlingDevice;
            // ProduceGrid depends on this format; changing it means changing how the bytes are
            // decoded.
            reportUtilities = new ReportUtilities(user, AwqlApi.ReportPath, query, DownloadFormat.GZIPPED_XML.ToString());
        }

        /// <summary>
        /// Downloads gzip'ed XML report from Google AdWords.
        /// </summary>
        public ResultCell[,] GetResult()
        {
            byte[] resultBytes;

            try
            {
                // Both the throttled and direct paths pass through this catch, so errors are
                // reported the same way either way.
                resultBytes = throttlingDevice != null ? throttlingDevice.Run(ExecuteRequest) : ExecuteRequest();
            }
            catch (AdWordsReportsException e)
            {
                throw GetDetailedException(e);
            }

            return ProduceGrid(resultBytes);
        }

        /// <summary>
        /// Asynchronously downloads gzip'ed XML report from Google AdWords.
        /// </summary>
        /// <returns>
        /// Task with downloaded documents.
        /// </returns>
        public Task<ResultCell[,]> GetResultAsync()
        {
            return GetResultAsync(CancellationToken.None);
        }

        /// <summary>
        /// Asynchronously downloads gzip'ed XML report from Google AdWords.
        /// </summary>
        /// <returns>
        /// Task with downloaded documents.
        /// </returns>
        public async Task<ResultCell[,]> GetResultAsync(CancellationToken cancelToken)
        {
            byte[] resultBytes;
            try
            {
                resultBytes = throttlingDevice != null
                    ? await throttlingDevice.RunAsync(() => ExecuteRequestAsync(cancelToken))
                    : await ExecuteRequestAsync(cancelToken);
            }
            catch (AdWordsReportsException e)
            {
                throw GetDetailedException(e);
            }

            return ProduceGrid(resultBytes);
        }

        private byte[] ExecuteRequest()
        {
            // The response is disposed only after Download has read the whole body.
            using (ReportResponse response = reportUtilities.GetResponse())
            {
                return response.Download();
            }
        }

        private Task<byte[]> ExecuteRequestAsync(CancellationToken cancelToken)
        {
            return ExecuteRequestAsyncPart2();
            async Task<byte[]> ExecuteRequestAsyncPart2()
            {
                using (ReportResponse response = await reportUtilities.GetResponseTaskAsync(cancelToken))
                {
                    return await response.DownloadTaskAsync(cancelToken);
                }
            }
        }

        private ResultCell[,] ProduceGrid(byte[] resultBytes)
        {
            List<ResultCell[]> rows = new List<ResultCell[]>();

            // The download is always gzip-compressed XML (the format is fixed in the constructor),
            // so it must be decompressed and decoded as UTF-8 before parsing.
            string xmlString = Encoding.UTF8.GetString(MediaUtilities.DeflateGZipData(resultBytes));
            XDocument xDoc = XDocument.Parse(xmlString);
            XElement reportNode = xDoc.Root;

            if (reportNode != null)
            {
                // When isCompress is true no header row is added, so the grid holds data rows
                // only.
                if (!isCompress)
                {
                    rows.Add(reportNode
                        .GetElements("header")
                        .Select(cell => new ResultCell { Value = cell.Attribute("label").Value }).ToArray());
                }

                // Each row's attribute values become cells in attribute order, so column order
                // follows the XML and not the header.
                rows.AddRange(reportNode
                    .Element("table")
                    .Elements("row")
                    .Select(row => row.Attributes().Select(cell => ResultCell.Parse(cell.Value)).ToArray()).ToArray());
            }

            return TaskPaneWizardUtils.ConvertToResultCellArray(rows);
        }

        private Exception GetDetailedException(AdWordsReportsException e)
        {
            // The original exception is wrapped, so callers get a plain Exception: the message, a
            // blank line, then one report error per line.
            return new Exception(e.Message + Environment.NewLine
                + Environment.NewLine + string.Join(Environment.NewLine, e.Errors.Select(error => error.ToString())));
        }
    }
}
