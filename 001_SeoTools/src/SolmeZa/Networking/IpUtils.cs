using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace SolmeZa.Networking
{
    public static class IpUtils
    {

        // This task asynchronously resolves the given DNS name and returns the IP address as a string.
        public static async Task<string> ResolveIp(string host)
        {
            // Throws SocketException when the name does not resolve, so null covers only an empty
            // result.
            var hostEntry = await Dns.GetHostEntryAsync(host);
            if (hostEntry?.AddressList != null && hostEntry.AddressList.Length > 0)
                return hostEntry.AddressList[0].ToString();
            return null;
        }

        // This task asynchronously resolves the given IP address and returns the hostname.
        public static async Task<string> ResolveHostname(string ipAddress)
        {
            // The host name comes from a reverse lookup, and failures throw rather than return
            // null.
            var hostEntry = await Dns.GetHostEntryAsync(ipAddress);
            if (hostEntry != null && !string.IsNullOrEmpty(hostEntry.HostName))
                return hostEntry.HostName;
            return null;
        }
    }
}
