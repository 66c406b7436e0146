using System;
using System.Xml.Linq;
using System.Threading;
using System.Threading.Tasks;

using System.Collections.Generic;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// Column that reports one chosen response header of the fetched page.
    /// </summary>
    public class HttpHeaderColumn : Column
    {
        public const string ColumnName = "HttpHeader";

        public IEnumerable<string> HttpHeaders = new[] 
        { 
            SeoToolsConfig.dlg, SeoToolsConfig.dqo, SeoToolsConfig.dod, SeoToolsConfig.dmf,
            SeoToolsConfig.doe, SeoToolsConfig.dpt, SeoToolsConfig.dmg, SeoToolsConfig.doh,
            SeoToolsConfig.dti, SeoToolsConfig.dtg, SeoToolsConfig.drv, SeoToolsConfig.dlh,
            SeoToolsConfig.ebh, SeoToolsConfig.dmh, SeoToolsConfig.dnu, SeoToolsConfig.drw,
            SeoToolsConfig.dtp, SeoToolsConfig.dws, SeoToolsConfig.dmi, SeoToolsConfig.dql,
            SeoToolsConfig.dkc, SeoToolsConfig.dln, SeoToolsConfig.drx, SeoToolsConfig.dlj,
            SeoToolsConfig.dpw, SeoToolsConfig.ebj, SeoToolsConfig.ebi, SeoToolsConfig.dny,
            SeoToolsConfig.dus, SeoToolsConfig.dkf, SeoToolsConfig.dry, SeoToolsConfig.dph,
            SeoToolsConfig.dwh, SeoToolsConfig.doi, SeoToolsConfig.deg, SeoToolsConfig.dpi,
            SeoToolsConfig.ebk, SeoToolsConfig.doj, SeoToolsConfig.dog, SeoToolsConfig.dsy,
            SeoToolsConfig.den, SeoToolsConfig.drz,
        };

        public override string Name => SeoToolsConfig.dwj;

        private string httpHeader;
        public string HttpHeader
        {
            get { return httpHeader; }
            set
            {
                if (httpHeader != value)
                {
                    httpHeader = value;
                    // The header is regenerated only while it is still the default name or carries
                    // the prefix. This keeps a header the user has renamed. Header must be
                    // non-null here.
                    if (Header == SeoToolsConfig.dwj || Header.StartsWith(SeoToolsConfig.dse))
                        Header = SeoToolsConfig.dkd + (SeoTools.Utils.StringUtils.Capitalize(HttpHeader));
                }
            }
        }

        public override int GetWidth()
        {
            return 30;
        }

        public override string GetHeader(bool asLabel)
        {
            // Non-null Header is required, or StartsWith throws.
            return (!Header.StartsWith(SeoToolsConfig.dst))
                ? base.GetHeader(asLabel)
                : Header;
        }

        #region Configuration

        public override XElement SaveConfiguration()
        {
            return new XElement(SeoToolsConfig.dpo, new object[]
                    {
                        new XAttribute(SeoToolsConfig.dos, ColumnName),
                        new XElement(SeoToolsConfig.dov, GetHeader(false)),
                        new XElement(SeoToolsConfig.dwc, HttpHeader)
                    }
            );
        }

        public override void LoadConfiguration(XElement config)
        {
            // Header gets a value before HttpHeader is assigned, since the HttpHeader setter reads
            // Header.
            Header = ColumnName;
            var h = config.Element(SeoToolsConfig.dpo);
            var i = config.Element(SeoToolsConfig.dwc);

            if (h != null)
                Header = h.Value;
            if (i != null)
                HttpHeader = i.Value;
        }

        #endregion

        #region Calculate

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            var result = new CellResult();

            // This is checked before the fetch error, so an unconfigured column reports its own
            // error even when the fetch failed.
            if (string.IsNullOrEmpty(httpHeader))
            {
                result.Error = SeoToolsConfig.ERROR_ARGUMENT;
            }
            else if (fetchException != null)
            {
                result.Error = SeoToolsConfig.ERROR_EXCEPTION;
            }
            else
            {
                // fetchResult is read only on this branch, after a failed fetch has been ruled
                // out.
                var value = fetchResult.Headers[httpHeader];
                // An absent header gives an error value, not an empty cell.
                if (value != null)
                    result.Value = value;
                else
                    result.Error = SeoToolsConfig.ErrorNullValue;
            }

            return Task.FromResult(new ColumnResult(result));
        }

        public override bool NeedsFetchToCalculate()
        {
            // The response headers come from the fetch.
            return true;
        }

        #endregion

    }
}
