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

        /// <summary>
        /// Asks every controller on the link to answer (WhoIs) and lists those that do, each with its
        /// firmware version (which picks the transfer protocol), name and network id.
        /// </summary>
        public async Task DiscoverAsync(Core.Security.PassphraseCache cache, Guid projectId)
        {
            var found = await FrescoApplication.WhoIsAllAsync(new[] { Link }, cache, projectId);
            Controllers.Clear();
            foreach (var (link, discovery) in found)
            {
                discovery.PacketOrConnection.IfRight(connection => Controllers.Add(
                    Identify(new DiscoveredControllerViewModel
                    {
                        SerialNumber = connection.ControllerAddress,
                        ControllerId = connection.ControllerId,
                        IP = connection.Endpoint.Address,
                        NetworkCardIPLink = link,
                        Connection = connection
                    }, cache, projectId)));
            }
        }

        /// <summary>
        /// Reads the controller's versions, name and network id; firmware that does not answer the
        /// firmware property is asked for its versions the legacy way.
        /// </summary>
        private static DiscoveredControllerViewModel Identify(DiscoveredControllerViewModel controller, Core.Security.PassphraseCache cache, Guid projectId)
        {
            using (var app = new FrescoApplication(1, controller.NetworkCardIPLink, cache, projectId, new[] { controller.Connection }))
            {
                string version = null, boot = null, protocol = null, name = null;
                var network = 0;
                if (!app.GetFirmwareVersion(controller.SerialNumber, ref version))
                    app.Version(controller.SerialNumber, ref version, ref boot, ref protocol);
                controller.AppVersion = version;
                controller.FirmwareVersion = FrescoService.FirmwareInfo.InfoTxtModel.ParseFrescoVersion(version ?? string.Empty)?.version ?? new Version(0, 0);
                if (app.GetName(controller.SerialNumber, ref name)) controller.ControllerName = name;
                if (app.GetNetworkID(controller.SerialNumber, ref network)) controller.NetworkId = (byte)network;
            }
            return controller;
        }
    }
}
