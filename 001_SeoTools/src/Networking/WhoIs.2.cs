using System;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Utils;
using SeoTools.Utils.Linq;

namespace SeoTools.Networking
{
    public static class WhoIs
    {
        public enum RecordType
        {
            Domain,
            NameServer,
            Registrar
        }

        /// <summary>
        ///     Perform a raw WhoIs lookup on the given domain.
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="recordType">Used to query for different information about a domain or its registrar on supported tlds.</param>
        /// <param name="ct">Task CancellationToken</param>
        public static async Task<string> LookupAsync(string domain, RecordType recordType, CancellationToken ct)
        {
            var tld = GetTld(domain);

            if (tld == null)
                throw new Exception("Unable to get Suffix from domain - " + domain);

            return await LookupAsync(domain, recordType, tld, ct);
        }

        #region WhoIsLookupAsync

        public static async Task<string> LookupAsync(string domain, RecordType recordType, SeoToolsSettings.Tld tld, CancellationToken ct)
        {
            // Each attempt is limited to 5 seconds; the server name and its delay in ms go to the
            // contract.
            return
                await
                    SeoToolsNannyAsync.Instance.InitContract(tld.WhoIsServer, tld.WhoIsDelayMs)
                        .Babysit<string>(
                            async cnl =>
                                await CheckWhoIsConnection(LookupPrivateAsync(domain, recordType, tld, cnl),
                                    TimeSpan.FromSeconds(5)), ct);
        }

        /// <summary>
        /// Races the lookup against a plain delay. Whichever task finishes first decides the
        /// result: a lookup that completes in time returns its text (or rethrows its exception),
        /// and if the delay wins, this throws.
        /// </summary>
        private static async Task<string> CheckWhoIsConnection(Task<string> whoIsLookupMethod, TimeSpan timeout)
        {
            var cancelTask = TheTaskIsCancelled(timeout);
            Task finished = await Task.WhenAny(whoIsLookupMethod, cancelTask).ConfigureAwait(false);

            if (finished == whoIsLookupMethod)
                return await whoIsLookupMethod.ConfigureAwait(false);

            throw new Exception(
                    "Babysitter:  -  Perminant Task Failure: WhoIs Service Unavailable for check of domain ");
        }

        private static async Task<string> LookupPrivateAsync(string domain, RecordType recordType, SeoToolsSettings.Tld tld, CancellationToken ct)
        {
            var returnBuffer = new StringBuilder();

            using (var tcpc = new TcpClient())
            {
            // Port 43 is the WHOIS port.
            await tcpc.ConnectAsync(tld.WhoIsServer, 43);

            using (NetworkStream s = tcpc.GetStream())
            {
                // Extra server flags go after the name, e.g. params "  T dn " turn "example.com"
                // into "example.com -T dn".
                if (!string.IsNullOrWhiteSpace(tld.WhoIsServerParams))
                    domain = domain + " -" + tld.WhoIsServerParams.Trim();
                // A WHOIS query ends with CR LF; the server does not answer until it sees it.
                domain += "\r\n";

                // ASCII encodes each char as exactly one byte, so the byte count equals
                // domain.Length, which the write below relies on.
                var domainLookup = Encoding.ASCII.GetBytes(domain.ToCharArray());

                // Send the domain deal.
                await s.WriteAsync(domainLookup, 0, domain.Length, ct);

                // Read back the response
                using (var strm = new StreamReader(s, Encoding.ASCII))
                {
                    // Reads until the server closes the connection. AppendLine rewrites each line
                    // ending as Environment.NewLine.
                    while (!strm.EndOfStream)
                    {
                        returnBuffer.AppendLine(await strm.ReadLineAsync());
                    }
                }
            }
            }
            return returnBuffer.ToString();
        }

        #endregion

        private static Task TheTaskIsCancelled(TimeSpan delay)
        {
            return Task.Delay(delay);
        }


        public static async Task<bool> IsDomainRegistered(string domain, CancellationToken ct)
        {
            var tld = GetTld(domain);

            if (tld == null)
                throw new Exception("Unable to get Suffix from domain - " + domain);

            // ParseIsDomainRegistered dereferences this pattern, so it is checked before any
            // network call.
            if (tld.WhoIsNotFoundRegex == null)
                throw new Exception("No WhoIs not-found pattern is defined for domain - " + domain);

            var whoIs = await LookupAsync(domain, RecordType.Domain, tld, ct);
            // Registry errors throw here rather than being read as "registered" below.
            ParseError(domain, tld, whoIs);

            return ParseIsDomainRegistered(domain, tld, whoIs);
        }

        public static bool ParseIsDomainRegistered(string domain, SeoToolsSettings.Tld tld, string whoIs)
        {
            // Registered means the not-found pattern does not match, so any response without that
            // text, even an empty one, counts as registered.
            return !tld.WhoIsNotFoundRegex.IsMatch(whoIs);
        }

        public static void ParseError(string domain, SeoToolsSettings.Tld tld, string whoIs)
        {
            if (tld.WhoIsErrorRegex != null)
            {
                Match m = tld.WhoIsErrorRegex.Match(whoIs);
                if (m.Success)
                {
                    // Group 0 is the whole match, so the first successful capture group after it
                    // holds the message. A match whose groups capture nothing or only whitespace
                    // does not throw.
                    var errorMessages = new LinqWrapper<Group>(m.Groups).Where((g, i) => g.Success && i > 0).Select(g => g.Value).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(errorMessages))
                        throw new Exception(errorMessages);
                }
            }
        }

        private static DateTime? ResolveWhoIsDateTime(string dateTime, string exparam)
        {
            DateTime dt;
            string[] formats;

            if (string.IsNullOrEmpty(dateTime))
                return null;

            if (exparam == null)
                formats = new[]
                          {
                              "ddd MMM dd HH:mm:ss zzz yyyy",
                              "yyyy-MM-dd",
                              "dd-MMM-yyyy"
                          };
            else
                formats = new[] { exparam };

            // If neither the exact formats nor the general parse succeed, dt stays
            // DateTime.MinValue, and the next check returns null for it.
            if (!DateTime.TryParseExact
                    (dateTime, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
                DateTime.TryParse(dateTime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);

            if (DateTime.MinValue == dt)
                return null;

            // The year correction applies only when a custom format is given. For example, with
            // "MMM-dd" the text "Mar-05" parses into the current year; if that is already past, it
            // moves to the next year. The rebuilt value keeps no time of day.
            if (string.IsNullOrEmpty(exparam) || exparam.Contains("Before Aug-25-2011") || exparam.Contains("y"))
                return dt;

            // some whois strips the year from the expiration date.
            if (dt < DateTime.Now)
                dt = new DateTime(dt.Year + 1, dt.Month, dt.Day);

            return dt;
        }

        /// <summary>
        ///     Returns the Top-level Domain information for a given domain based on the domain name.
        /// </summary>
        /// <param name="domain"></param>
        /// http://en.wikipedia.org/wiki/List_of_Internet_top-level_domains
        /// <returns></returns>
        public static SeoToolsSettings.Tld GetTld(string domain)
        {
            string tldFromDomain = StringUtils.GetSuffix(domain, '.');

            SeoToolsSettings settings = SeoToolsSettings.Instance;

            // Without a default tld this returns null even for listed suffixes, and the callers
            // then throw.
            if (settings.DefaultTld == null)
                return null;

            if (settings.Tlds.ContainsKey(tldFromDomain))
                return settings.Tlds[tldFromDomain];

            // we want to clone the default tld so we dont modify it.
            SeoToolsSettings.Tld tld = settings.DefaultTld.Clone();

            // For unlisted suffixes "_tldvar_" in the default server name becomes the suffix, e.g.
            // "xyz".
            tld.WhoIsServer = tld.WhoIsServer.Replace("_tldvar_", tldFromDomain);

            return tld;
        }

        public static async Task<DateTime?> GetDomainCreated(string domain, CancellationToken ct)
        {
            var tld = GetTld(domain);

            if (tld == null)
                throw new Exception("Unable to get Suffix from domain - " + domain);

            var whoIs = await LookupAsync(domain, RecordType.Domain, tld, ct);
            ParseError(domain, tld, whoIs);

            return ParseDomainCreated(domain, tld, whoIs);
        }

        public static DateTime? ParseDomainCreated(string domain, SeoToolsSettings.Tld tld, string whoIs)
        {
            return GetWhoIsDomainDateTime(whoIs, tld.WhoIsCreatedRegex, tld.WhoIsCreatedDateFormat);
        }

        private static DateTime? GetWhoIsDomainDateTime(string whoIs, Regex regex, string dateFormat)
        {
            if (regex == null) // for some tlds, there is no "created date" record type available.
                return null;

            Match m = regex.Match(whoIs);
            if (!m.Success)
                return null;

            // No successful capture group gives null, which ResolveWhoIsDateTime returns as null.
            return ResolveWhoIsDateTime(new LinqWrapper<Group>(m.Groups)
                .Where((g, i) => g.Success && i > 0)
                .Select(g => g.Value)
                .FirstOrDefault(), dateFormat);
        }

        public static async Task<DateTime?> GetDomainUpdated(string domain, CancellationToken ct)
        {
            var tld = GetTld(domain);

            if (tld == null)
                throw new Exception("Unable to get Suffix from domain - " + domain);

            var whoIs = await LookupAsync(domain, RecordType.Domain, tld, ct);
            ParseError(domain, tld, whoIs);

            return ParseDomainUpdated(domain, tld, whoIs);
        }

        public static DateTime? ParseDomainUpdated(string domain, SeoToolsSettings.Tld tld, string whoIs)
        {
            return GetWhoIsDomainDateTime(whoIs, tld.WhoIsUpdatedRegex, tld.WhoIsUpdatedDateFormat);
        }

        public static async Task<DateTime?> GetDomainExpires(string domain, CancellationToken ct)
        {
            var tld = GetTld(domain);

            if (tld == null)
                throw new Exception("Unable to get Suffix from domain - " + domain);

            var whoIs = await LookupAsync(domain, RecordType.Domain, tld, ct);
            ParseError(domain, tld, whoIs);

            return ParseDomainExpires(domain, tld, whoIs);
        }

        public static DateTime? ParseDomainExpires(string domain, SeoToolsSettings.Tld tld, string whoIs)
        {
            return GetWhoIsDomainDateTime(whoIs, tld.WhoIsExpiresRegex, tld.WhoIsExpiresDateFormat);
        }
    }
}
