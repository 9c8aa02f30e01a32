/*
 * Loads the controller hardware library once, from Resources/HardwareLibrary.xml under the
 * application base directory, and serves it as a static catalog. The static constructor creates
 * the two lists and then calls ReadLibrary. ReadLibrary turns each controller element into a
 * ControllerLibraryNode: attributes set its scalar fields and child elements fill its input,
 * output, bus and module-slot lists. Button_Station entries also add their display count to a
 * second list. Lookups by model scan the catalog in order, and the button-count list backs both
 * the count check and the largest-station value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using PC_Config_Software.Utility;

namespace PC_Config_Software.LibraryLoaders
{
    /// <summary>
    /// Catalog entry for one controller. Entries are ordered by Name using culture-sensitive string
    /// comparison, and any entry sorts after null.
    /// </summary>
    public class ControllerLibraryNode : IComparable<ControllerLibraryNode>
    {
        /// <summary>
        /// These are initialized to be -1 so that we can tell the difference between an initialized value and not existing in the XML.
        /// </summary>
        public int ImageIndex16 { get; set; } = -1;

        /// <summary>
        /// These use the same -1 sentinel as ImageIndex16 and stay -1 when their attribute is
        /// absent. Slots is parsed as a 16-bit value before being widened, so an attribute above
        /// 32767 fails the parse even though it would fit the int.
        /// </summary>
        public short NumberOfInputsToDisplay { get; set; } = -1;
        public short NumberOfOutputsToDisplay { get; set; } = -1;
        public int Slots { get; set; } = -1;

        /// <summary>
        /// The list properties are get-only, so they are created here and ReadLibrary only appends
        /// to them; a node built outside the loader starts with five empty lists.
        /// </summary>
        public ControllerLibraryNode()
        {
            OutputBus = new List<Constants.BusTypes>();
            InterfaceBuses = new List<Constants.BusTypes>();
            ModuleSlotType = new List<string>();
            Inputs = new List<GenericLibraryInput>();
            Outputs = new List<GenericLibraryOutput>();
        }

        /// <summary>
        /// Type of controller to create.
        /// </summary>
        public Constants.HardwareNodeType NodeType { get; set; }

        /// <summary>
        /// Description for the controller.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Exact model number. For device nodes this is the Name.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Manufacturer name for generating the controller ID.
        /// </summary>
        public string ManufacturerName { get; set; }

        /// <summary>
        /// Allows the controller to have a network flag set.
        /// </summary>
        public bool HasIP { get; set; }

        /// <summary>
        /// Allows controls with the network in bridge mode to have a master symbol.
        /// </summary>
        public bool Master { get; set; }

        /// <summary>
        /// Filled from the bus_type of each interface child element; DMXCapable scans it.
        /// </summary>
        public List<Constants.BusTypes> OutputBus { get; }

        /// <summary>
        /// Filled from the bus_type of each controlling_interface child element; EthernetCapable
        /// scans it.
        /// </summary>
        public List<Constants.BusTypes> InterfaceBuses { get; }

        public List<GenericLibraryInput> Inputs { get; }

        public List<GenericLibraryOutput> Outputs { get; }

        /// <summary>
        /// Holds the module_key values of the module_slot children in document order; a slot
        /// without that attribute adds nothing.
        /// </summary>
        public List<string> ModuleSlotType { get; }

        /// <summary>
        /// Library name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// True as soon as any controlling interface bus is Ethernet; an empty list gives false.
        /// </summary>
        public bool EthernetCapable
        {
            get
            {
                foreach (var busType in InterfaceBuses)
                {
                    if (busType == Constants.BusTypes.Ethernet)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Same scan over the output buses, looking for DMX; no buses means false.
        /// </summary>
        public bool DMXCapable
        {
            get
            {
                foreach (Constants.BusTypes busType in OutputBus)
                {
                    if (busType == Constants.BusTypes.DMX)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public int CompareTo(ControllerLibraryNode other)
        {
            if (other == null)
            {
                return 1;
            }

            return Name.CompareTo(other.Name);
        }
    }

    public static class ControllerLibrary
    {
        private static SortList<ControllerLibraryNode> libraryNodeCollection;
        private static SortList<short> _buttonStationDisplayableButtonCount;

        /// <summary>
        /// Runs once, before the first use of any static member. The lists must exist before
        /// ReadLibrary runs because it appends to them. A load failure is reported inside
        /// ReadLibrary, so the class still initializes with whatever entries were read before it.
        /// </summary>
        static ControllerLibrary()
        {
            _buttonStationDisplayableButtonCount = new SortList<short>();
            libraryNodeCollection = new SortList<ControllerLibraryNode>();
            ReadLibrary();
        }

        public static SortList<ControllerLibraryNode> LibraryNodeCollection
        {
            get { return libraryNodeCollection; }
        }

        /// <summary>
        /// Reads the last entry of the button counts gathered from Button_Station library entries.
        /// </summary>
        public static short LargestRemoteButtonStation =>
            _buttonStationDisplayableButtonCount[_buttonStationDisplayableButtonCount.Count - 1];

        /// <summary>
        /// Linear scan using ordinal, case-sensitive Equals, where the first entry whose Model
        /// matches wins. A result of -1 means either no match or a match whose image16 was unset or
        /// whose file was missing.
        /// </summary>
        public static int GetImageIndex16(string model)
        {
            foreach (ControllerLibraryNode node in libraryNodeCollection)
            {
                if (node.Model.Equals(model))
                {
                    return node.ImageIndex16;
                }
            }

            return -1;
        }

        /// <summary>
        /// Same first-match scan as GetImageIndex16, returning null when no model matches. Callers
        /// get the catalog's own object, so changes to it are seen by every later lookup.
        /// </summary>
        public static ControllerLibraryNode GetNode(string model)
        {
            foreach (ControllerLibraryNode node in libraryNodeCollection)
            {
                if (node.Model.Equals(model))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Exact membership test against the collected button counts. For example, with
        /// Button_Station entries showing 4 and 8 inputs, 8 passes and 6 fails; an empty list fails
        /// every value.
        /// </summary>
        public static bool IsRemoteButtonStationButtonCountOK(short value)
        {
            foreach (short buttonCount in _buttonStationDisplayableButtonCount)
            {
                if (buttonCount == value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any exception ends the whole load at that point: a missing file, a malformed number or
        /// boolean, or a failed image load. Entries already added stay, later ones are never read,
        /// and the error goes to ErrorHandler.
        /// </summary>
        private static void ReadLibrary()
        {
            try
            {
                var doc = new XmlDocument();

                doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "HardwareLibrary.xml"));

                foreach (XmlNode controllerNode in doc.SelectNodes("/hardware_library/controller"))
                {
                    var node = new ControllerLibraryNode();
                    // Type is read first so the Button_Station test further down sees it. Unknown
                    // type strings map to Invalid, and a missing type attribute leaves NodeType at
                    // the enum's default value.
                    if (controllerNode.Attributes["type"] != null)
                    {
                        switch (controllerNode.Attributes["type"].Value)
                        {
                            case "FrescoLCD":
                                node.NodeType = Constants.HardwareNodeType.ZENROTROController;
                                break;
                            case "Norman":
                                node.NodeType = Constants.HardwareNodeType.LMPPanelController;
                                break;
                            // Both names produce Button_Station, so lever controllers also feed
                            // the button-count list.
                            case "LeverController":
                            case "Button_Station":
                                node.NodeType = Constants.HardwareNodeType.Button_Station;
                                break;
                            case "AVIController":
                                node.NodeType = Constants.HardwareNodeType.AVIController;
                                break;
                            default:
                                node.NodeType = Constants.HardwareNodeType.Invalid;
                                break;
                        }
                    }

                    if (controllerNode.Attributes["name"] != null)
                    {
                        node.Name = controllerNode.Attributes["name"].Value;
                    }

                    if (controllerNode.Attributes["model"] != null)
                    {
                        node.Model = controllerNode.Attributes["model"].Value;
                    }

                    if (controllerNode.Attributes["description"] != null)
                    {
                        node.Description = controllerNode.Attributes["description"].Value;
                    }

                    if (controllerNode.Attributes["manufacturername"] != null)
                    {
                        node.ManufacturerName = controllerNode.Attributes["manufacturername"].Value;
                    }

                    if (controllerNode.Attributes["has_ip"] != null)
                    {
                        // XmlConvert accepts only lower-case true or false, or 1 or 0; anything
                        // else throws and ends the load.
                        node.HasIP = XmlConvert.ToBoolean(controllerNode.Attributes["has_ip"].Value);
                    }

                    if (controllerNode.Attributes["master"] != null)
                    {
                        node.Master = XmlConvert.ToBoolean(controllerNode.Attributes["master"].Value);
                    }

                    if (controllerNode.Attributes["slots"] != null)
                    {
                        node.Slots = Convert.ToInt16(controllerNode.Attributes["slots"].Value);
                    }

                    if (controllerNode.Attributes["numberofinputstodisplay"] != null)
                    {
                        node.NumberOfInputsToDisplay =
                            Convert.ToInt16(controllerNode.Attributes["numberofinputstodisplay"].Value);

                        // Only nodes already typed Button_Station contribute their count to the
                        // list used by IsRemoteButtonStationButtonCountOK and
                        // LargestRemoteButtonStation.
                        if (node.NodeType == Constants.HardwareNodeType.Button_Station)
                        {
                            _buttonStationDisplayableButtonCount.Add(node.NumberOfInputsToDisplay);
                        }
                    }

                    if (controllerNode.Attributes["numberofoutputstodisplay"] != null)
                    {
                        node.NumberOfOutputsToDisplay =
                            Convert.ToInt16(controllerNode.Attributes["numberofoutputstodisplay"].Value);
                    }

                    // The file name is taken relative to Resources. When the file is absent
                    // ImageIndex16 keeps its -1 sentinel; otherwise it holds the index that
                    // SetImage16 returns.
                    if (controllerNode.Attributes["image16"] != null)
                    {
                        string imagePath = Path.Combine(
                            AppDomain.CurrentDomain.BaseDirectory,
                            "Resources",
                            controllerNode.Attributes["image16"].Value);

                        if (File.Exists(imagePath))
                        {
                            node.ImageIndex16 = ImageLibrary.SetImage16(Image.FromFile(imagePath));
                        }
                    }

                    // Each input and output child parses itself through LoadFromXML and is
                    // appended in document order.
                    foreach (XmlNode inputNode in controllerNode.SelectNodes("./input"))
                    {
                        var inputs = new GenericLibraryInput();
                        inputs.LoadFromXML(inputNode);
                        node.Inputs.Add(inputs);
                    }

                    foreach (XmlNode outputNode in controllerNode.SelectNodes("./output"))
                    {
                        var output = new GenericLibraryOutput();
                        output.LoadFromXML(outputNode);
                        node.Outputs.Add(output);
                    }

                    foreach (XmlNode moduleSlotNode in controllerNode.SelectNodes("./controlling_interface"))
                    {
                        if (moduleSlotNode.Attributes["bus_type"] != null)
                        {
                            node.InterfaceBuses.Add(
                                Constants.GetBusType(moduleSlotNode.Attributes["bus_type"].Value));
                        }
                    }

                    foreach (XmlNode busNode in controllerNode.SelectNodes("./interface"))
                    {
                        if (busNode.Attributes["bus_type"] != null)
                        {
                            node.OutputBus.Add(Constants.GetBusType(busNode.Attributes["bus_type"].Value));
                        }
                    }

                    foreach (XmlNode moduleSlot in controllerNode.SelectNodes("./module_slot"))
                    {
                        if (moduleSlot.Attributes["module_key"] != null)
                        {
                            node.ModuleSlotType.Add(moduleSlot.Attributes["module_key"].Value);
                        }
                    }

                    // Every controller element is added, including ones typed Invalid or lacking a
                    // name or model.
                    libraryNodeCollection.Add(node);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage(
                    "Error loading controller file.",
                    ErrorTypes.FileError,
                    MethodBase.GetCurrentMethod().Name,
                    e,
                    System.Diagnostics.TraceEventType.Error);
            }
        }
    }
}
