/*
 * Holds the parts of a project as live view models and tree nodes, relays their change
 * notifications through its own PropertyChanged, and writes or reads them as one SystemData XML
 * element. SaveToStream writes the sections in a fixed order and nests each hardware node's inputs
 * and outputs inside that node's element. LoadFromStream checks the root and version, clears the
 * project, dispatches each child element by name and rebuilds the hardware tree recursively,
 * ANDing the success flags of the parts. A separate path fills the same collections from the older
 * binary layout through the binary converter classes. Helpers merge the output capabilities of a
 * zone and remove a zone together with its references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using FrescoService.FirmwareInfo;
using PC_Config_Software.Area;
using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.BinaryConverters.Fresco;
using PC_Config_Software.BinaryConverters.Group;
using PC_Config_Software.Frescos;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Inputs;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Outputs;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Project.ViewModel;
using PC_Config_Software.Room;
using PC_Config_Software.Schedule.ViewModel;
using PC_Config_Software.Scripts.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.ViewModel;
using PC_Config_Software.Zone;

namespace PC_Config_Software.App
{
    /// <summary>
    /// The whole project: the hardware tree, areas and rooms, zones, groups, inputs, outputs and
    /// project details. It is saved as one XML document (HardwareData.xml in the project archive),
    /// and can read a project of the old multi-file format through the binary readers.
    /// </summary>
    public class SystemDataModel : INotifyPropertyChanged
    {
        public const string XmlNodeName = "SystemData";
        /// <summary>
        /// Written as the Version attribute; LoadFromStream refuses a file with a greater number
        /// and reports one with a smaller number as converted.
        /// </summary>
        public const double CurrentFileVersion = 1.0;
        /// <summary>
        /// Names of the sections this class writes itself; on load, the other sections are matched
        /// by their classes' own XmlNodeName constants.
        /// </summary>
        private const string HardwareXmlNodeName = "Hardware";
        private const string GroupsXmlNodeName = "Groups";
        private const string InputsXmlNodeName = "Inputs";
        private const string OutputsXmlNodeName = "Outputs";

        /// <summary>
        /// Raised both for this model's own names and for events forwarded from the
        /// sub-collections; forwarded events keep the sub-collection as sender, not this model.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private ProjectViewModel project = new ProjectViewModel();

        /// <summary>For a merge import: a tree of its own that no view shows.</summary>
        public SystemDataModel() : this(new TreeView().Nodes, new TreeView().Nodes)
        {
        }

        /// <summary>
        /// Subscriptions are made once here; ClearAllData empties the collections but keeps the
        /// same instances, so these handlers stay attached across loads.
        /// </summary>
        public SystemDataModel(TreeNodeCollection hardwareNodes, TreeNodeCollection areaNodes)
        {
            AreaNodes = areaNodes;
            HardwareNodes = new HardwareNodeCollection(hardwareNodes, this);
            HardwareNodes.PropertyChanged += Forward;
            Schedules = new SchedulesViewModel(this);
            ScriptVM = new ScriptsViewModel(this);
            // Only the script dirty event is passed on; other property changes of the scripts view
            // model stay inside it.
            ScriptVM.PropertyChanged += (o, e) => { if (e.PropertyName == TreeViewItemViewModel.ScriptDataIsDirtyEvent) Forward(o, e); };
            BACNet = new BACNetCollectionViewModel(this);
            // A map added, removed or edited changes the project.
            BACNet.Collection.CollectionChanged += (o, e) =>
            {
                // NewItems is null for removals and for the Reset raised by Clear, hence the empty
                // fallback; each added map gets a handler so its later edits also raise BACNet.
                foreach (var map in e.NewItems?.OfType<BACNetViewModel>() ?? Enumerable.Empty<BACNetViewModel>()) map.PropertyChanged += (m, a) => OnPropertyChanged(nameof(BACNet));
                OnPropertyChanged(nameof(BACNet));
            };
            Areas.PropertyChanged += Forward;
            Zones.PropertyChanged += Forward;
            Groups.PropertyChanged += Forward;
            Inputs.PropertyChanged += Forward;
            Outputs.PropertyChanged += Forward;
        }

        #region Properties

        public TreeNodeCollection AreaNodes { get; }
        public HardwareNodeCollection HardwareNodes { get; }
        public AreaCollection Areas { get; } = new AreaCollection();
        public ZoneCollection Zones { get; } = new ZoneCollection();
        public GroupCollectionViewModel Groups { get; } = new GroupCollectionViewModel();
        public InputCollection Inputs { get; } = new InputCollection();
        public OutputCollection Outputs { get; } = new OutputCollection();
        public ADR.AdrEditorViewModel AdrEditorViewModel { get; } = new ADR.AdrEditorViewModel();
        public SchedulesViewModel Schedules { get; }
        public ScriptsViewModel ScriptVM { get; }
        public BACNetCollectionViewModel BACNet { get; }

        /// <summary>The sequences of the older sequence editor (Sequence/ViewModel/SequencesViewModel), which nothing opens.</summary>
        public System.Collections.ObjectModel.ObservableCollection<Sequence.ViewModel.SequenceViewModel> SequenceCollection { get; set; } = new System.Collections.ObjectModel.ObservableCollection<Sequence.ViewModel.SequenceViewModel>();

        /// <summary>The script controllers of the project (ScriptVM.Scripts).</summary>
        public IEnumerable<ScriptControllerViewModel> ScriptCollection => ScriptVM.Scripts;

        public ProjectViewModel Project
        {
            get { return project; }
            // Raises Project on every set, also when the same instance is assigned again.
            set { project = value; OnPropertyChanged(nameof(Project)); }
        }

        /// <summary>Schedule names of the old names file, by schedule number.</summary>
        public Dictionary<byte, string> SchNames { get; set; } = new Dictionary<byte, string>();

        /// <summary>Bytes of the names file this version does not understand, written back unchanged.</summary>
        public byte[] UndefinedDataInNames { get; set; }

        /// <summary>True while an import is merged into this project rather than replacing it.</summary>
        public bool IsMergeData { get; set; }

        #endregion Properties

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Keeps the original sender and event name, so a listener can tell which collection
        /// changed.
        /// </summary>
        private void Forward(object sender, PropertyChangedEventArgs e) => PropertyChanged?.Invoke(sender, e);

        public void ClearAllData()
        {
            // RemoveEvent is called on each descendant before the clear, because after Nodes.Clear
            // the walk from HardwareNodes.Nodes would no longer reach them.
            foreach (var node in HardwareModule.Descendants(HardwareNodes.Nodes)) node.RemoveEvent();
            HardwareNodes.Nodes.Clear();
            AreaNodes.Clear();
            Areas.Clear();
            Zones.Clear();
            Groups.Clear();
            Inputs.Clear();
            Outputs.Clear();
            Schedules.Clear();
            ScriptVM.Clear();
            BACNet.Collection.Clear();
            AdrEditorViewModel.Clear();
            SchNames.Clear();
            UndefinedDataInNames = null;
            IsMergeData = false;
            // Project is replaced rather than cleared, which raises Project; the clear event comes
            // last so its listeners see an empty model.
            Project = new ProjectViewModel();
            OnPropertyChanged(Constants.EventClearAllData);
        }

        #region XML

        public void SaveToStream(Stream stream)
        {
            // CloseOutput false leaves the caller's stream open after the writer is disposed, so
            // the caller can still use it.
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(XmlNodeName);
                // Invariant culture keeps a dot as decimal separator, matching the invariant parse
                // in LoadFromStream on any machine locale; 1.0 is written as 1.
                writer.WriteAttributeString("Version", CurrentFileVersion.ToString(System.Globalization.CultureInfo.InvariantCulture));

                // LoadFromStream handles sections in document order, so this order is also the
                // order in which they are loaded.
                Project.SaveToXml(writer);

                writer.WriteStartElement(HardwareXmlNodeName);
                // Only the top-level nodes are iterated here; SaveNode descends into the children
                // itself.
                foreach (var node in HardwareNodes.Collection) SaveNode(writer, node);
                writer.WriteEndElement();

                Areas.SaveToXml(writer);
                Zones.SaveToXml(writer);

                writer.WriteStartElement(GroupsXmlNodeName);
                foreach (var group in Groups.Collection) group.SaveToXml(writer);
                writer.WriteEndElement();

                Schedules.SaveToXml(writer);
                ScriptVM.SaveToXml(writer);
                BACNet.SaveToXml(writer);
                ADR.AdrModule.SaveAdrServersToXml(writer, AdrEditorViewModel.AdrServers);

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// A node's element holds its model's attributes, then its inputs and outputs, then the
        /// nodes under it. Placeholder and bus models write nothing of their own beyond their element.
        /// </summary>
        private void SaveNode(XmlWriter writer, HardwareNode node)
        {
            var model = node.DataObject;
            // Models whose type name starts with Add are skipped together with all nodes under
            // them, and no element is opened for them.
            if (model.GetType().Name.StartsWith("Add", StringComparison.Ordinal)) return;

            // The model's SaveToXml opens the node's element and writes its attributes, leaving it
            // open so the inputs, outputs and child nodes below nest inside it.
            if (model is FrescoModel fresco) fresco.SaveToXml(writer, this, true);
            else model.SaveToXml(writer, this);

            writer.WriteStartElement(InputsXmlNodeName);
            // Inputs and outputs live in flat project-wide collections and are picked by their
            // ParentDevice, so each is written under the node of its device; LoadNode sets the
            // same parent when it reads them back.
            foreach (var input in Inputs.Collection.Where(i => i.ParentDevice == model)) input.SaveToXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement(OutputsXmlNodeName);
            foreach (var output in Outputs.Collection.Where(o => o.ParentDevice == model)) output.SaveToXml(writer);
            writer.WriteEndElement();

            foreach (HardwareNode child in node.Nodes) SaveNode(writer, child);

            // Closes the element that the model's SaveToXml opened.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Replaces the project with the one in the stream. converted is true when the file was
        /// written by an older version; the project keeps its id unless the file has none.
        /// </summary>
        public bool LoadFromStream(Stream stream, out bool converted, Guid id)
        {
            // Set first so it has a value on each early return.
            converted = false;
            var document = new XmlDocument();
            // A document that is not well-formed throws from Load here, before anything is
            // cleared.
            document.Load(stream);
            var root = document.DocumentElement;
            // A wrong or missing root returns false while the open project is still untouched.
            if (root == null || root.Name != XmlNodeName) return false;

            // A missing Version attribute reads as 0 and so counts as older: 0 < 1.0 sets
            // converted to true. A value that is not a number throws from double.Parse.
            var version = double.Parse(root.Attributes["Version"]?.Value ?? "0", System.Globalization.CultureInfo.InvariantCulture);
            // A newer file is refused before ClearAllData, so the open project is kept.
            if (version > CurrentFileVersion)
            {
                ErrorHandler.ErrorMessage("This version of Fresco Studio is not compatible with this project, please upgrade.", ErrorTypes.FileError, nameof(LoadFromStream), null, System.Diagnostics.TraceEventType.Error);
                return false;
            }
            converted = version < CurrentFileVersion;

            // From here the old project is gone even if parts fail; result only reports failures,
            // and loading continues past them.
            ClearAllData();
            var result = true;

            // Elements with unknown names are skipped. Project, Schedules and the ADR servers
            // return no flag, so they never make result false.
            foreach (XmlNode child in root.ChildNodes)
            {
                switch (child.Name)
                {
                    case ProjectViewModel.XmlNodeName:
                        Project.LoadFromXml(child);
                        break;
                    case HardwareXmlNodeName:
                        // Each top-level node is loaded with no parent; the &= lets later nodes
                        // still load after one fails.
                        foreach (XmlNode node in child.ChildNodes) result &= LoadNode(node, null);
                        break;
                    case AreaCollection.XmlNodeName:
                        result &= Areas.LoadFromXml(child);
                        break;
                    case ZoneCollection.XmlNodeName:
                        result &= Zones.LoadFromXml(child);
                        break;
                    case GroupsXmlNodeName:
                        foreach (XmlNode node in child.ChildNodes)
                        {
                            // Id 0 and an empty name are placeholders that LoadFromXml fills in;
                            // the group is added even if its load failed, with no event per group.
                            var group = new GroupViewModel(0, string.Empty);
                            result &= group.LoadFromXml(node);
                            AddGroup(group, false);
                        }
                        break;
                    case SchedulesViewModel.XmlNodeName:
                        Schedules.LoadFromXml(child);
                        break;
                    case ScriptsViewModel.XmlNodeName:
                        result &= ScriptVM.LoadFromXml(child);
                        break;
                    case BACNetCollectionViewModel.XmlNodeName:
                        result &= BACNet.LoadFromXml(child);
                        break;
                    case ADR.AdrModule.AdrXmlNodeName:
                        foreach (var server in ADR.AdrModule.LoadAdrServersFromXml(child, this)) AdrEditorViewModel.AddAdr(server);
                        break;
                }
            }

            // The id argument is used only when the file carries no project id.
            if (Project.Id == Guid.Empty) Project.Id = id;
            // UpdateAddNodes runs once, after the whole tree is rebuilt.
            HardwareNodes.UpdateAddNodes();
            // One all-data event stands for the whole load instead of per-item notifications.
            OnPropertyChanged(MainDocumentClass.EventAllDataUpdated);
            return result;
        }

        /// <summary>
        /// Builds the model for one element, attaches its node to parent or to the root, then reads
        /// its inputs, outputs and child nodes. An element name not handled here returns true, so
        /// it and everything below it are skipped without failing the load.
        /// </summary>
        private bool LoadNode(XmlNode xmlNode, HardwareNode parent)
        {
            ComponentViewModel model;
            bool loaded;
            switch (xmlNode.Name)
            {
                case FrescoModel.XmlNodeName:
                    var fresco = new FrescoModel();
                    loaded = fresco.LoadFromXml(xmlNode, this, true);
                    model = fresco;
                    break;
                case HardwareModels.BusModel.XmlNodeName:
                    model = new HardwareModels.BusModel();
                    loaded = model.LoadFromXml(xmlNode, this);
                    break;
                case AVI.AVIControllerModel.XmlNodeName:
                    model = new AVI.AVIControllerModel();
                    loaded = model.LoadFromXml(xmlNode, this);
                    break;
                case ButtonStation.ViewModel.ButtonStationViewModel.XmlNodeName:
                    model = new ButtonStation.ViewModel.ButtonStationViewModel();
                    loaded = model.LoadFromXml(xmlNode, this);
                    break;
                case BACnetClientDeviceViewModel.XmlNodeName:
                    model = new BACnetClientDeviceViewModel();
                    loaded = model.LoadFromXml(xmlNode, this);
                    break;
                case Lever.LeverControllerModel.XmlNodeName:
                    model = new Lever.LeverControllerModel();
                    loaded = model.LoadFromXml(xmlNode, this);
                    break;
                case HardwareModels.DalriRioDeviceModel.XmlNodeName:
                    // This model comes from a static factory given the library, and its load
                    // always counts as successful.
                    model = HardwareModels.DalriRioDeviceModel.LoadFromXml(xmlNode, this, DalriRioLibrary.ReadLibrary());
                    loaded = true;
                    break;
                case HardwareModels.DMXModel.XmlNodeName:
                    // A missing or non-numeric LibraryKey leaves fixtureId at 0, and 0 is then the
                    // key looked up in the fixture library.
                    ushort.TryParse(xmlNode.Attributes?["LibraryKey"]?.Value, out var fixtureId);
                    model = new HardwareModels.DMXModel(DeviceDMXLibrary.ReadLibrary().GetNodeByModelId(fixtureId), 0, 0, 0);
                    loaded = model.LoadFromXml(xmlNode, this);
                    break;
                default:
                    return true;
            }

            HardwareNode node;
            // The pattern picks the HardwareNode constructor for the model's type; AVI, button
            // station and lever models fall to the default branch and are cast to ControllerModel.
            switch (model)
            {
                case FrescoModel f: node = new HardwareNode(f); break;
                case HardwareModels.BusModel bus: node = new HardwareNode(bus); break;
                case BACnetClientDeviceViewModel device: node = new HardwareNode(device); break;
                case HardwareModels.DalriRioDeviceModel device: node = new HardwareNode(device); break;
                case HardwareModels.DMXModel device: node = new HardwareNode(device); break;
                default: node = new HardwareNode((HardwareModels.ControllerModel)model); break;
            }
            (parent == null ? HardwareNodes.Nodes : parent.Nodes).Add(node);

            // The node is already in the tree at this point, so child nodes can be attached to it
            // during the recursion.
            foreach (XmlNode child in xmlNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case InputsXmlNodeName:
                        foreach (XmlNode inputNode in child.ChildNodes)
                        {
                            // Constructing with model as parent is what lets the ParentDevice
                            // match in SaveNode pair them again on the next save.
                            var input = new InputViewModel(model);
                            loaded &= input.LoadFromXml(inputNode);
                            Inputs.Collection.Add(input);
                        }
                        break;
                    case OutputsXmlNodeName:
                        foreach (XmlNode outputNode in child.ChildNodes)
                        {
                            var output = new OutputViewModel(model);
                            loaded &= output.LoadFromXml(outputNode);
                            Outputs.Add(output, false);
                        }
                        break;
                    default:
                        // Any other child element is treated as a nested hardware node.
                        loaded &= LoadNode(child, node);
                        break;
                }
            }

            return loaded;
        }

        #endregion XML

        #region Old format

        /// <summary>
        /// Reads a project of the old format: the controller's file tree (Local\ and System\ as on
        /// the controller's drive, INFO.TXT beside them) unpacked into directory.
        /// </summary>
        public bool ReadOldFormatProject(string directory)
        {
            // INFO.TXT is optional; without it an empty InfoTxtModel is passed on.
            var infoTxt = ReadInfoTxt(directory);
            HardwareNode cluster = null;
            // Unlike LoadFromStream, nothing is cleared first. The reader sets cluster through
            // ref; if it stays null, false is returned before groups and schedules are read.
            FrescoBinaryIO.ReadBinary(Path.Combine(directory, "Local") + Path.DirectorySeparatorChar, ref cluster, this, false, infoTxt);
            if (cluster == null) return false;

            // The path is given with a trailing separator, as for Local above.
            var system = Path.Combine(directory, "System") + Path.DirectorySeparatorChar;
            GroupBinaryIO.ReadBinary(system, this);
            BinaryConverters.Schedules.SchedulesBinaryIO.ReadBinary(system, this);

            HardwareNodes.UpdateAddNodes();
            return true;
        }

        /// <summary>Reads the names file of an old-format project into the hardware, rooms and schedules.</summary>
        public void ReadOldFormatNameFile(string directory)
        {
            BinaryConverters.Names.NameBinaryIO.ReadBinary(Path.Combine(directory, "System") + Path.DirectorySeparatorChar, null, this);
        }

        private static InfoTxtModel ReadInfoTxt(string directory)
        {
            var infoTxt = new InfoTxtModel();
            var file = Path.Combine(directory, "INFO.TXT");
            if (File.Exists(file)) infoTxt.ReadInfoFile(file);
            return infoTxt;
        }

        #endregion Old format

        #region Helpers

        public bool AddGroup(GroupViewModel group, bool raiseEvent)
        {
            return Groups.Add(group, raiseEvent);
        }

        /// <summary>Adds the output of a DMX fixture (the library fixture's output) as the fixture's next output.</summary>
        public OutputViewModel AddOutputForDmx(HardwareModels.DMXModel dmx, DeviceDMXLibraryNode entry)
        {
            // The new index is one past the fixture's current output count: a fixture with two
            // outputs gets index 3.
            var index = (uint)Outputs.GetOutputs(dmx).Count() + 1;
            var output = new OutputViewModel(dmx, index, entry.LibraryOutput);
            Outputs.Add(output);
            return output;
        }

        /// <summary>What the outputs of the zone can do together: the union of their capabilities.</summary>
        public OutputCapabilityViewModel GetZoneOutputCapability(uint zoneId) => Combine(Outputs.Collection.Where(o => o.ZoneId == zoneId).Select(o => o.OutputCapability));

        /// <summary>
        /// What the capabilities can do together, with the first one's ranges (the flags carry none,
        /// and the attribute sliders read them); none gives empty ranges.
        /// </summary>
        public static OutputCapabilityViewModel Combine(IEnumerable<OutputCapabilityViewModel> capabilities)
        {
            // Materialised once because the list is used both for the flag union and for the first
            // element.
            var all = capabilities.ToList();
            var capability = new OutputCapabilityViewModel();
            // The flags are ORed: an intensity-only output and one with intensity and colour
            // temperature together give both flags.
            capability.ParseBinaryAttributeFlags(all.Aggregate(0u, (flags, c) => flags | c.GetBinaryAttributeFlags()));
            // An empty list falls back to a fresh capability, and each null range below becomes a
            // new RangeClass, so none of the seven ranges of the result is null.
            var first = all.FirstOrDefault() ?? new OutputCapabilityViewModel();
            capability.IntensityRange = first.IntensityRange ?? new RangeClass();
            capability.ColorTempRange = first.ColorTempRange ?? new RangeClass();
            capability.DeltaUVRange = first.DeltaUVRange ?? new RangeClass();
            capability.PanRange = first.PanRange ?? new RangeClass();
            capability.TiltRange = first.TiltRange ?? new RangeClass();
            capability.ZoomRange = first.ZoomRange ?? new RangeClass();
            capability.FocusRange = first.FocusRange ?? new RangeClass();
            return capability;
        }

        /// <summary>True when some output of the zone can do more than intensity.</summary>
        public bool HasOtherAttributes(uint zoneId)
        {
            // Intensity is masked out; an intensity-only zone, or a zone with no outputs (flags
            // 0), gives 0 and so false.
            return (GetZoneOutputCapability(zoneId).GetBinaryAttributeFlags() & ~(uint)OutputCapabilityViewModel.BinaryAttributeFlags.Intensity) != 0;
        }

        /// <summary>
        /// areaId is cast to byte, so a value above 255 wraps, for example 256 to 0.
        /// </summary>
        public RoomModel GetRoom(int areaId, uint roomId) => Areas.GetRoom((byte)areaId, roomId);

        /// <summary>
        /// The first matching group in collection order, or null when no group holds the zone.
        /// </summary>
        public GroupViewModel GetGroupContainingZone(uint zoneId) => Groups.Collection.FirstOrDefault(g => g.DoesZoneExist(zoneId));

        /// <summary>Removes the zone and every reference to it.</summary>
        public void DeleteZone(ZoneModel zone)
        {
            // Assignments and group membership are removed before the zone itself, and one
            // zones-updated event is raised at the end.
            Zones.RemoveZoneAssignments(zone.Id, this);
            Groups.RemoveZoneFromGroup(zone.Id);
            Zones.InternalRemoveZone(zone);
            OnPropertyChanged(Constants.EventZonesUpdated);
        }

        /// <summary>Points the assignments made to a controller's hotel number at its new number.</summary>
        public void ChangeHotelNumberOfAssignment(string originalHotel, string newHotel)
        {
            // Only the inputs' assignments are changed here.
            Inputs.ChangeHotelNumberOfAssignment(originalHotel, newHotel);
        }

        #endregion Helpers
    }
}
