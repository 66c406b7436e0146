/*
 * Looks up domain registration data over the WHOIS protocol and pulls out whether a domain is
 * registered and its created, updated and expiry dates. Each public Get or IsDomainRegistered
 * method first resolves the per-TLD settings through GetTld. It then fetches the raw text through
 * LookupAsync and calls ParseError before the matching Parse method. The Parse methods are public
 * and take the raw text directly, so text that was already fetched can be parsed again without a
 * new network call.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ExcelDna.Integration;
using SeoTools.Utils;
using SeoTools.Utils.Linq;
using SeoTools.Connectors;

namespace SeoTools.Networking
{
    public static class WhoIs
    {
        public enum RecordType {
            Domain,
            NameServer,
            Registrar
        }

        /// <summary>
        /// Throws when GetTld finds neither an exact TLD entry nor a DefaultTld, so a lookup never
        /// reaches the network without a server name.
        /// </summary>
        public static async Task<String> LookupAsync(String domain, RecordType recordType, CancellationToken ct)
        {
            var tld = GetTld(domain);

            if (tld == null)
            {
                throw new Exception("Missing Tld settings for " + domain);
            }

            return await LookupAsync(domain, recordType, tld, ct);
        }

        public static async Task<String> LookupAsync(String domain, RecordType recordType, SeoToolsSettings.Tld tld, CancellationToken ct)
        {
            // Passes the Tld's WhoIsServer and WhoIsDelayMs to SeoToolsNannyAsync, and runs the
            // raw lookup inside Babysit using the token that Babysit supplies.
            return await SeoToolsNannyAsync.Instance
                .InitContract(tld.WhoIsServer, tld.WhoIsDelayMs)
                .Babysit<String>(async cancel =>
                    {
                        return await CancelRequestAfterTimeout(_LookupAsync(domain, recordType, tld, cancel), TimeSpan.FromSeconds(5));
                    }, ct);
        }

        private static async Task<String> CancelRequestAfterTimeout(Task<String> task, TimeSpan timeout)
        {
            // Task.WhenAny returns whichever finishes first; if the 5 second delay wins, the
            // caller gets an exception while the lookup task itself is left running.
            if (task == await Task.WhenAny(task, Task.Delay(timeout)).ConfigureAwait(false))
            {
                return await task.ConfigureAwait(false);
            }
            throw new System.Exception("Request aborted after timeout.");
        }

        private static async Task<String> _LookupAsync(String domain, RecordType recordType, SeoToolsSettings.Tld tld, CancellationToken ct)
        {
            StringBuilder builder = new StringBuilder();

            using System.Net.Sockets.TcpClient tcp = new System.Net.Sockets.TcpClient();

            // Port 43 is the standard WHOIS port; the server name comes only from the Tld
            // settings.
            await tcp.ConnectAsync(tld.WhoIsServer, 43);

            // The query is the domain, then an optional space and the trimmed WhoIsServerParams,
            // ending in CRLF. For example, "example.com" with params " -x " becomes "example.com
            // -x\r\n".
            var str = domain;
            if (!string.IsNullOrWhiteSpace(tld.WhoIsServerParams))
            {
                str += " " + tld.WhoIsServerParams.Trim();
            }
            str += "\r\n";

            Byte[] bytes = Encoding.ASCII.GetBytes(str.ToCharArray());

            using (var s = tcp.GetStream())
            {
                await s.WriteAsync(bytes, 0, str.Length, ct);

                using (var sr = new System.IO.StreamReader(s, Encoding.ASCII))
                {
                    // Reads until the server closes the connection, because WHOIS has no length
                    // header. AppendLine rewrites every line ending as Environment.NewLine.
                    while (!sr.EndOfStream)
                    {
                        builder.AppendLine(await sr.ReadLineAsync());
                    }
                }
            }
            return builder.ToString();
        }

        public static async Task<bool> IsDomainRegistered(string domain, CancellationToken ct)
        {
            var tld = GetTld(domain);

            if (tld == null)
            {
                throw new Exception("Missing Tld settings for " + domain);
            }

            // Checked before the network call, because ParseIsDomainRegistered dereferences this
            // regex without a null check.
            if (tld.WhoIsNotFoundRegex == null)
            {
                throw new Exception("Missing Tld.WhoIsNotFoundRegex settings for " + domain);
            }

            var whois = await LookupAsync(domain, RecordType.Domain, tld, ct);

            ParseError(domain, tld, whois);

            return ParseIsDomainRegistered(domain, tld, whois);
        }

        public static bool ParseIsDomainRegistered(string domain, SeoToolsSettings.Tld tld, string whoIs)
        {
            // Registration is inferred from the absence of the not-found pattern, so any reply
            // that lacks it, including an unexpected one, counts as registered.
            return !tld.WhoIsNotFoundRegex.IsMatch(whoIs);
        }

        public static void ParseError(string domain, SeoToolsSettings.Tld tld, string whoIs)
        {
            if (tld.WhoIsErrorRegex != null) {
                Match m = tld.WhoIsErrorRegex.Match(whoIs);
                if (m.Success)
                {
                    // Group 0 is the whole match, so the message is the first capture group that
                    // succeeded. If no group captured text, or the text is blank, nothing is
                    // thrown and parsing continues.
                    var errorMessage = new LinqWrapper<Group>(m.Groups).Where((e, i) => e.Success && i > 0).Select(e => e.Value).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        throw new Exception(errorMessage);
                    }
                }
           }
        }

        public static async Task<DateTime?> GetDomainCreated(string domain, CancellationToken ct)
        {
            var tld = GetTld(domain);

            if (tld == null)
            {
                throw new Exception("Missing Tld settings for " + domain);
            }

            var whois = await LookupAsync(domain, RecordType.Domain, tld, ct);

            ParseError(domain, tld, whois);

            return ParseDomainCreated(domain, tld, whois);
        }

        public static DateTime? ParseDomainCreated(string domain, SeoToolsSettings.Tld tld, string whoIs)
        {
            return _FindDate(whoIs, tld.WhoIsCreatedRegex, tld.WhoIsCreatedDateFormat);
        }

        public static async Task<DateTime?> GetDomainUpdated(string domain, CancellationToken ct)
        {
            var tld = GetTld(domain);

            if (tld == null)
            {
                throw new Exception("Missing Tld settings for " + domain);
            }

            var whois = await LookupAsync(domain, RecordType.Domain, tld, ct);

            ParseError(domain, tld, whois);

            return ParseDomainUpdated(domain, tld, whois);
        }

        public static DateTime? ParseDomainUpdated(string domain, SeoToolsSettings.Tld tld, string whoIs)
        {
            return _FindDate(whoIs, tld.WhoIsUpdatedRegex, tld.WhoIsUpdatedDateFormat);
        }

        public static async Task<DateTime?> GetDomainExpires(string domain, CancellationToken ct)
        {
            var tld = GetTld(domain);

            if (tld == null)
            {
                throw new Exception("Missing Tld settings for " + domain);
            }

            var whois = await LookupAsync(domain, RecordType.Domain, tld, ct);

            ParseError(domain, tld, whois);

            return ParseDomainExpires(domain, tld, whois);
        }

        public static DateTime? ParseDomainExpires(string domain, SeoToolsSettings.Tld tld, string whoIs)
        {
            return _FindDate(whoIs, tld.WhoIsExpiresRegex, tld.WhoIsExpiresDateFormat);
        }

        private static DateTime? _FindDate(string whoIs, Regex regex, string format)
        {
            // A TLD without a pattern for this date yields null instead of an error.
            if (regex == null)
            {
                return null;
            }

            Match m = regex.Match(whoIs);
            if (m.Success)
            {
                // The first successful capture group, not the whole match, is handed to _ParseDate
                // along with the optional format.
                return _ParseDate(new LinqWrapper<Group>(m.Groups).Where((e, i) => e.Success && i > 0).Select(e => e.Value).FirstOrDefault(), format);
            }

            return null;
        }

        public static SeoToolsSettings.Tld GetTld(string domain)
        {
            var suffix = StringUtils.GetSuffix(domain, '.');

            var settings = SeoToolsSettings.Instance;
            // An exact suffix entry wins over the default; the suffix is whatever
            // StringUtils.GetSuffix returns for the '.' separator.
            if (settings.Tlds.ContainsKey(suffix))
            {
                return settings.Tlds[suffix];
            }

            if (settings.DefaultTld != null)
            {
                // %TLD% in the default server name is replaced on the result of Clone rather than
                // on DefaultTld, so later lookups still see the placeholder.
                var tld = settings.DefaultTld.Clone();
                tld.WhoIsServer = tld.WhoIsServer.Replace("%TLD%", suffix);

                return tld;
            }

            return null;
        }

        private static DateTime? _ParseDate(string date, string dateFormat)
        {
            if (string.IsNullOrEmpty(date))
            {
                return null;
            }

            String[] formats = null;
            // With no configured format, three fixed patterns are tried; a configured format
            // replaces them entirely.
            if (dateFormat == null) {
                formats = new String[] { "d.M.yyyy", "dd-MMM-yyyy HH:mm:ss UTC", "ddd MMM d HH:mm:ss 'GMT' yyyy"  };
            }
            else
            {
                formats = new String[] { dateFormat };
            }

            DateTime dt;
            if (!DateTime.TryParseExact(date, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                // The fallback result is ignored on purpose: a failed parse leaves dt at
                // DateTime.MinValue, and the next check turns that into null.
                DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
            }

            if (DateTime.MinValue == dt)
            {
                return null;
            }

            // A format without a year parses into the current year. A date already past is moved
            // one year ahead, and its time of day is dropped. For example, with format "dd MMM"
            // and today in mid-year, "01 Jan" becomes 1 January of next year.
            if (!string.IsNullOrEmpty(dateFormat) && !dateFormat.Contains("yy"))
            {
                if (dt < DateTime.Now)
                {
                    dt = new DateTime(dt.Year + 1, dt.Month, dt.Day);
                }
            }

            return dt;
        }
    }
}
