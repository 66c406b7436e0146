/*
 * Resolves host names to IP addresses and addresses back to host names through asynchronous DNS
 * lookups, returning null rather than an empty result; lookup failures from Dns reach the caller.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using SeoTools.Utils;

namespace SeoTools.Networking
{
    public static class IpUtils
    {
        /// <summary>
        /// Resolves an ip from a hostname
        /// </summary>
        public static async Task<string> ResolveIp(string host)
        {
            var hostEntry = await Dns.GetHostEntryAsync(host);
            // Only the first address is returned, IPv4 or IPv6 depending on the order the resolver
            // gives.
            return hostEntry?.AddressList != null && hostEntry.AddressList.Length != 0 ? hostEntry.AddressList[0].ToString() : null;
        }

        /// <summary>
        /// Resolves a hostname from an ip
        /// </summary>
        public static async Task<string> ResolveHostname(string ipAddress)
        {
            var hostEntry = await Dns.GetHostEntryAsync(ipAddress);
            return hostEntry != null && !string.IsNullOrEmpty(hostEntry.HostName) ? hostEntry.HostName : null;
        }
    }
}
