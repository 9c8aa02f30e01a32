// Example of the FrescoService library doing what EldaLia (001) and the PC configuration program (004)
// do with it: list links, discover controllers, read a controller's versions and INFO file, write and
// read back a file, ask the update server for a product's revisions. It uses the loopback link only.
using System;
using System.IO;
using System.Linq;
using System.Net;
using FrescoService.FirmwareInfo;
using FrescoService.Network;
using FrescoService.Properties;
using FrescoService.Services;

namespace FrescoExample
{
    internal static class Program
    {
        /// <summary>
        /// Arguments: the controllers' UDP port (61680), the update service URL, the channel and
        /// product whose revisions are asked for (Release FR12).
        /// </summary>
        private static int Main(string[] args)
        {
            string Arg(int index, string fallback) => args.Length > index ? args[index] : fallback;
            FsProtocol.FS_PORT = ushort.Parse(Arg(0, FsProtocol.FS_PORT.ToString()));
            Settings.Default["UpdateServiceUrl"] = Arg(1, "http://127.0.0.1:8080/BRASATECReg/WebService.asmx");

            var links = new IpConnectivityService().Enumerate().ToList();
            links.ForEach(l => Console.WriteLine($"Link {l} mask {l.Subnet}"));

            var found = FrescoApplication.WhoIsAllAsync(links.Where(l => IPAddress.IsLoopback(l.Address))).Result
                .SelectMany(f => f.Event.PacketOrConnection.RightToSeq().Select(c => (f.Link, Connection: c))).ToList();
            found.ForEach(f => Console.WriteLine($"Found {f.Connection}"));
            foreach (var (link, connection) in found)
            {
                var serial = connection.ControllerAddress;
                using (var app = new FrescoApplication(1, link, connections: new[] { connection }))
                {
                    string firmware = null, loader = null, name = null;
                    if (app.GetFirmwareVersion(serial, ref firmware) && app.GetLoaderVersion(serial, ref loader) && app.GetName(serial, ref name))
                    {
                        Console.WriteLine($"{serial:X8} \"{name}\": firmware {firmware}, loader {loader}");
                    }

                    var info = Path.GetTempFileName();
                    var model = new InfoTxtModel();
                    if (app.ZenrotroRead(serial, (byte)ZenrotroFileId.FILE_ID_INFO_FILE, 0, info) && model.ReadInfoFile(info))
                    {
                        Console.WriteLine($"INFO file: firmware {model.FirmwareVersion}, hardware {model.HardwareVersion}");
                    }

                    var program = Path.GetTempFileName();
                    var back = Path.GetTempFileName();
                    File.WriteAllText(program, $"Example project written {DateTime.Now:s}");
                    string error = null;
                    var written = app.ZenrotroWrite(serial, ZenrotroFileId.ZENROTRO_PROGRAM, program, ref error);
                    var equal = app.ZenrotroRead(serial, (byte)ZenrotroFileId.ZENROTRO_PROGRAM, 0, back) && File.ReadAllText(back) == File.ReadAllText(program);
                    Console.WriteLine($"Program file written: {written} {error}, read back equal: {equal}");
                }
            }

            try
            {
                var revisions = new UpdateService().GetProductRevisionList(Arg(2, "Release"), Arg(3, "FR12"));
                Console.WriteLine($"Update server revisions: {string.Join(", ", revisions)}");
            }
            catch (WebException e)
            {
                Console.WriteLine($"Update server not reached: {e.Message}");
                return 1;
            }

            return found.Count > 0 ? 0 : 1;
        }
    }
}
