using System;
using System.Linq;
using System.Threading.Tasks;
using FrescoService.Network;
using FrescoService.Services;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Transfer.ViewModel
{
    /// <summary>
    /// The controllers that a search on the network finds (the Send, Import and Factory reset
    /// pages' Ethernet lists), and the one picked.
    /// </summary>
    public class EthernetConnectionViewModel
    {
        public DiscoveredControllerCollection Controllers { get; } = new DiscoveredControllerCollection();

        public DiscoveredControllerViewModel SelectedController { get; set; }

        /// <summary>The adapter searched on; every adapter by default.</summary>
        public IpLink Link { get; set; } = IpLink.AllLinks;

        /// <summary>Asks every controller on the link to answer (WhoIs) and lists those that do.</summary>
        public async Task DiscoverAsync(Core.Security.PassphraseCache cache, Guid projectId)
        {
            var found = await FrescoApplication.WhoIsAllAsync(new[] { Link }, cache, projectId);
            Controllers.Clear();
            foreach (var (link, discovery) in found)
            {
                discovery.PacketOrConnection.IfRight(connection => Controllers.Add(new DiscoveredControllerViewModel
                {
                    SerialNumber = connection.ControllerAddress,
                    ControllerId = connection.ControllerId,
                    IP = connection.Endpoint.Address,
                    NetworkCardIPLink = link,
                    Connection = connection
                }));
            }
        }
    }
}
