/*
 * Behind the WhoIs worksheet functions: one fresh WHOIS lookup of a domain through the TLD rules
 * in the settings, with the raw answer and the dates read from it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.ExternalServices.WhoIs
{
    public class WhoIsInformation
    {
        public string RawResponse { get; set; }
        public DateTime? DomainCreated { get; set; }
        public DateTime? DomainUpdated { get; set; }
        public DateTime? DomainExpires { get; set; }
    }

    public static class WhoIsUtil
    {
        /// <summary>
        /// Asks the WHOIS server of the domain's TLD rule once (no cache) and parses the answer
        /// with the same rule; an answer that matches the rule's error pattern throws.
        /// </summary>
        public static async Task<WhoIsInformation> RetreiveFreshWhoisInformation(string domain, CancellationToken ct)
        {
            var tld = Networking.WhoIs.GetTld(domain);

            if (tld == null)
            {
                throw new Exception("Missing Tld settings for " + domain);
            }

            var whoIs = await Networking.WhoIs.LookupAsync(domain, Networking.WhoIs.RecordType.Domain, tld, ct);

            Networking.WhoIs.ParseError(domain, tld, whoIs);

            return new WhoIsInformation
            {
                RawResponse = whoIs,
                DomainCreated = Networking.WhoIs.ParseDomainCreated(domain, tld, whoIs),
                DomainUpdated = Networking.WhoIs.ParseDomainUpdated(domain, tld, whoIs),
                DomainExpires = Networking.WhoIs.ParseDomainExpires(domain, tld, whoIs)
            };
        }
    }
}
