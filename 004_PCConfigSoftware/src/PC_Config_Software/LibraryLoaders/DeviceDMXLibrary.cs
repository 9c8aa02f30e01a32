/*
 * Builds the DMX fixture library from an XML file beside the program and looks a node up by id.
 * Each fixture element becomes one node with its id, name, manufacturer, mode, footprint, channel
 * functions and output capabilities. A missing file gives an empty library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace PC_Config_Software.LibraryLoaders
{
    /// <summary>
    /// The DMX fixture library, read from Resources\DMXLib.xml beside the program: a dmx_library root
    /// with one fixture element per fixture id (attributes id, name, manufacturer, mode, footprint,
    /// channels as a comma list of channel functions, and the output's capabilities).
    /// </summary>
    public class DeviceDMXLibrary
    {
        public const string FileName = "DMXLib.xml";

        public List<DeviceDMXLibraryNode> Nodes { get; } = new List<DeviceDMXLibraryNode>();

        public static DeviceDMXLibrary ReadLibrary()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", FileName);
            var library = new DeviceDMXLibrary();
            if (!File.Exists(path)) return library;

            var document = new XmlDocument();
            document.Load(path);
            foreach (XmlNode fixture in document.SelectNodes("/dmx_library/fixture"))
            {
                string Attr(string key) => fixture.Attributes?[key]?.Value;
                var node = new DeviceDMXLibraryNode
                {
                    RecordNumber = Convert.ToUInt16(Attr("id")),
                    Name = Attr("name") ?? string.Empty,
                    Manufacturer = Attr("manufacturer"),
                    Mode = Attr("mode") ?? string.Empty
                };
                if (Attr("footprint") != null) node.Footprint = Convert.ToByte(Attr("footprint"));
                // The text is split on commas, empty entries are dropped and each entry is
                // trimmed, so "1, 2,,5" gives [1, 2, 5] and a ChannelCount of 3.
                var channels = (Attr("channels") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => Convert.ToByte(c.Trim())).ToArray();
                // Only as many entries as the fixed-size Channels array holds are copied.
                Array.Copy(channels, node.Channels, Math.Min(channels.Length, DeviceDMXLibraryNode.ChannelArraySize));
                node.ChannelCount = (byte)channels.Length;
                // The capability attributes are read from the same fixture element.
                node.LibraryOutput.LoadFromXML(fixture);
                library.Nodes.Add(node);
            }
            return library;
        }

        /// <summary>
        /// Returns the first node with that id, or null.
        /// </summary>
        public DeviceDMXLibraryNode GetNodeByModelId(ushort id) => Nodes.FirstOrDefault(n => n.RecordNumber == id);
    }
}
