using System.Net;

namespace FrescoService.Services
{
    /// <summary>
    /// One local IPv4 interface: its name, address and subnet mask, as text.
    /// </summary>
    public class IpLink
    {
        /// <summary>
        /// The pseudo link "all adapters": it binds every interface and broadcasts to
        /// 255.255.255.255.
        /// </summary>
        public static IpLink AllLinks { get; } = new IpLink("All network adapters", "0.0.0.0", "0.0.0.0");

        public IpLink(string name, string interfaceIp, string subnetMask)
        {
            Name = name;
            Interface = interfaceIp;
            Subnet = subnetMask;
        }

        public string Name { get; }
        public string Interface { get; }
        public string Subnet { get; }

        public IPAddress Address => IPAddress.Parse(Interface);

        /// <summary>
        /// The subnet's broadcast address: the interface address with every host bit set.
        /// </summary>
        public IPAddress Broadcast
        {
            get
            {
                var address = Address.GetAddressBytes();
                var mask = IPAddress.Parse(Subnet).GetAddressBytes();
                for (var i = 0; i < address.Length; i++)
                {
                    address[i] |= (byte)~mask[i];
                }

                return new IPAddress(address);
            }
        }

        public override string ToString() => $"{Name} ({Interface})";
    }
}
