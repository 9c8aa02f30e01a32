/*
 * Loads the dalriRio device library from an XML file beside the program into a list of nodes, and
 * finds a node by model. Each node holds its model and name, the settings it supports as flags,
 * and its inputs and outputs. ReadLibrary finds the file and passes the parsed document to Load.
 * Load appends to Nodes, and GetNode and GetNodeByModelId search what Load put there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace PC_Config_Software.LibraryLoaders
{
    /// <summary>A dalriRio device model of the library: its inputs, outputs and the settings it supports.</summary>
    public class DalriRioLibraryNode
    {
        /// <summary>
        /// Model and Name stay empty when the device element lacks the attribute, so a lookup by
        /// model never compares against a null Model.
        /// </summary>
        public string Name { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public List<GenericLibraryInput> Inputs { get; } = new List<GenericLibraryInput>();
        public List<GenericLibraryOutput> Outputs { get; } = new List<GenericLibraryOutput>();

        public bool SunlightDiscountSupported { get; set; }
        public bool PhotocellTransitionOnSupported { get; set; }
        public bool PhotocellTransitionOffSupported { get; set; }
        public bool PhotocellOnOffSupported { get; set; }
        public bool CloudDetectionSupported { get; set; }
        public bool PhotocellModeSupported { get; set; }
        public bool PhotocellDualZoneMode { get; set; }
        public bool PhotocellDualZoneOffpoint { get; set; }
        public bool PasswordProtection { get; set; }
        public bool ScreenSaverTimeout { get; set; }
        public bool ScreenBacklightTimeout { get; set; }
        public bool ScreenOffTimeout { get; set; }
        public bool IdleScreenBrightness { get; set; }
        public bool ScreenBrightness { get; set; }
        public bool GfxScreenSaverMode { get; set; }
        public bool Microphonics { get; set; }
        public bool MicrophonicsGracePeriod { get; set; }
        public bool RelayThrowDelay { get; set; }

        /// <summary>Graphic (touch screen) stations have the screen settings.</summary>
        public bool IsGFX() => ScreenSaverTimeout || ScreenBrightness || GfxScreenSaverMode;
    }

    /// <summary>
    /// The dalriRio device library, read from Resources\nLib.xml beside the program: a
    /// dalriRioLibrary root with one device element per model (attributes model, name and each
    /// supported setting as true/false; children input and output).
    /// </summary>
    public class DalriRioLibrary
    {
        public const string FileName = "nLib.xml";

        public List<DalriRioLibraryNode> Nodes { get; } = new List<DalriRioLibraryNode>();

        public static DalriRioLibrary ReadLibrary()
        {
            // GetDirectoryName can return null, and then the path falls back to a Resources folder
            // relative to the current directory; otherwise it is the program's folder, then
            // Resources, then nLib.xml.
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? ".", "Resources", FileName);
            var library = new DalriRioLibrary();
            // A missing file gives an empty library rather than an error, so every later lookup
            // returns null.
            if (!File.Exists(path)) return library;

            var document = new XmlDocument();
            document.Load(path);
            library.Load(document);
            return library;
        }

        public void Load(XmlDocument document)
        {
            // Each writable bool property of the node reads the device attribute with exactly the
            // same name, so adding such a property to DalriRioLibraryNode makes Load read it with
            // no other change; IsGFX is a method and is not among them.
            var flags = typeof(DalriRioLibraryNode).GetProperties().Where(p => p.PropertyType == typeof(bool) && p.CanWrite).ToList();
            foreach (XmlNode deviceNode in document.SelectNodes("/dalriRioLibrary/device"))
            {
                var node = new DalriRioLibraryNode
                {
                    Model = deviceNode.Attributes?["model"]?.Value ?? string.Empty,
                    Name = deviceNode.Attributes?["name"]?.Value ?? string.Empty
                };
                foreach (var flag in flags)
                {
                    // bool.TryParse fails on a missing or non-boolean value, which leaves the flag
                    // false; "True" and "true" both parse to true.
                    if (bool.TryParse(deviceNode.Attributes?[flag.Name]?.Value, out var value)) flag.SetValue(node, value);
                }
                foreach (XmlNode inputNode in deviceNode.SelectNodes("./input"))
                {
                    var input = new GenericLibraryInput();
                    input.LoadFromXML(inputNode);
                    node.Inputs.Add(input);
                }
                foreach (XmlNode outputNode in deviceNode.SelectNodes("./output"))
                {
                    var output = new GenericLibraryOutput();
                    output.LoadnLightFromXML(outputNode);
                    node.Outputs.Add(output);
                }
                // Nodes is appended to, not replaced, so calling Load twice on one library lists
                // each device twice.
                Nodes.Add(node);
            }
        }

        /// <summary>
        /// The number is turned into its decimal text before matching, so 42 becomes "42", and a
        /// model attribute written as "042" would not match it.
        /// </summary>
        public DalriRioLibraryNode GetNode(uint modelNumber) => GetNodeByModelId(modelNumber.ToString());

        /// <summary>
        /// Returns the first node whose Model is ordinally equal to the text, or null when none
        /// matches.
        /// </summary>
        public DalriRioLibraryNode GetNodeByModelId(string model) => Nodes.FirstOrDefault(n => n.Model == model);
    }
}
