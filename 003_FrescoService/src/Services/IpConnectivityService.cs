using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace FrescoService.Services
{
    /// <summary>
    /// Lists the machine's IPv4 interfaces that are up, the loopback one included (a controller
    /// stand-in answers there).
    /// </summary>
    public class IpConnectivityService
    {
        public IEnumerable<IpLink> Enumerate()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => new IpLink(n.Name, a.Address.ToString(), Mask(a).ToString())))
                .ToList();
        }

        /// <summary>
        /// Where the platform gives no mask, the class of the address decides (127.x is /8).
        /// </summary>
        private static IPAddress Mask(UnicastIPAddressInformation address)
        {
            var mask = address.IPv4Mask;
            if (mask != null && !mask.Equals(IPAddress.Any))
            {
                return mask;
            }

            var first = address.Address.GetAddressBytes()[0];
            return IPAddress.Parse(first < 128 ? "255.0.0.0" : first < 192 ? "255.255.0.0" : "255.255.255.0");
        }
    }
}
