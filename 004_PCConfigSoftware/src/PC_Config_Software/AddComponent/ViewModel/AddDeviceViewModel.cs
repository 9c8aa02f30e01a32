namespace PC_Config_Software.AddComponent.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using App;
    using AVI;
    using ButtonStation.ViewModel;
    using Frescos;
    using FrescoUI.Utility;
    using GalaSoft.MvvmLight;
    using HardwareModels;
    using HardwareTree;
    using LibraryLoaders;
    using Utility;
    using ViewModel;
    using Zone;

    /// <summary>
    ///     View model for AddDeviceView
    /// </summary>
    public class AddDeviceViewModel : ViewModelBase
    {
        /// <summary>
        /// The identifier for the zone (uint)
        /// </summary>
        private uint zoneId;

        /// <summary>
        /// The assign zone
        /// </summary>
        private bool assignZone;

        /// <summary>
        /// The single zone
        /// </summary>
        private bool singleZone;

        /// <summary>
        /// Gets or sets the zone list
        /// </summary>
        /// <value>
        /// The zones.
        /// </value>
        public List<ZoneModel> Zones { get; } = new List<ZoneModel>();

        /// <summary>
        ///     Gets the system data.
        /// </summary>
        /// <value>
        ///     The system data.
        /// </value>
        private SystemDataModel SystemData { get; }

        /// <summary>
        /// Gets or sets the number of devices to add.
        /// </summary>
        /// <value>
        /// The number of devices to add.
        /// </value>
        private int numberOfDevicesToAdd = 1;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AddDeviceViewModel" /> class.
        /// </summary>
        /// <param name="systemData">The system data.</param>
        /// <param name="hasOutput">if set to <c>true</c> the device supports Output.</param>
        public AddDeviceViewModel(SystemDataModel systemData, bool hasOutput, int maxNumberOfDevices)
        {
            // Rejects zero or negative limits; a dialog must always allow creating at least one
            // device.
            if (maxNumberOfDevices < 1)
            { 
                throw new ArgumentOutOfRangeException(nameof(maxNumberOfDevices), "At least one device should be creatable");
            }

            this.SystemData = systemData;
            this.HasOutput = hasOutput;

            // Only devices with output get zone choices; otherwise Zones stays empty and the combo
            // box is disabled.
            if (hasOutput)
            {
                // Zone id 0 is the "Create New Zone" entry; AddComponent treats ZoneId 0 as a
                // request to create a zone.
                var noZone = new ZoneModel(0, "Create New Zone");
                this.Zones.Add(noZone);
                foreach (var zone in systemData.Zones.Collection)
                {
                    this.Zones.Add(zone);
                }
            }

            this.MaxNumberOfDevices = maxNumberOfDevices;
        }

        /// <summary>
        /// The dialog of a tree's Add node: the library entries that can go there (controllers of
        /// the controller library under the Add Master and Add Device nodes, the dalriRio or DMX
        /// library's devices under a bus), as many as the free ids allow.
        /// </summary>
        public static AddDeviceViewModel ForAddNode(SystemDataModel systemData, HardwareNode addNode)
        {
            var bus = addNode.Parent;
            List<object> devices;
            int free;
            switch (addNode.NodeType)
            {
                case Constants.HardwareNodeType.AddDalriRio:
                    devices = DalriRioLibrary.ReadLibrary().Nodes.Cast<object>().ToList();
                    free = FreeIds(bus, Constants.HardwareNodeType.DalriRioDevice);
                    break;
                case Constants.HardwareNodeType.AddDMX:
                    devices = DeviceDMXLibrary.ReadLibrary().Nodes.Cast<object>().ToList();
                    free = FreeIds(bus, Constants.HardwareNodeType.DMXDevice);
                    break;
                default:
                    devices = ControllerLibrary.LibraryNodeCollection.Where(n => bus == null ? n.NodeType == Constants.HardwareNodeType.ZENROTROController
                        : n.NodeType == Constants.HardwareNodeType.ZENROTROController || n.NodeType == Constants.HardwareNodeType.AVIController || n.NodeType == Constants.HardwareNodeType.Button_Station).Cast<object>().ToList();
                    free = 1;
                    break;
            }

            var viewModel = new AddDeviceViewModel(systemData, bus != null && bus.NodeType == Constants.HardwareNodeType.Bus, Math.Max(free, 1)) { Parent = bus };
            viewModel.Devices.AddRange(devices);
            viewModel.SelectedDevice = devices.FirstOrDefault();
            return viewModel;
        }

        private static int FreeIds(HardwareNode bus, Constants.HardwareNodeType type) =>
            HardwareNodeCollection.MaxDeviceNumber - bus.Descendants().Count(n => n.NodeType == type);

        /// <summary>The library entries to choose from (each has a Name).</summary>
        public List<object> Devices { get; } = new List<object>();

        /// <summary>The chosen library entry.</summary>
        public object SelectedDevice { get; set; }

        /// <summary>The node the devices go under: a bus, a network's master, or null for a new network.</summary>
        public HardwareNode Parent { get; set; }

        /// <summary>The nodes the last Save added.</summary>
        public List<HardwareNode> AddedNodes { get; } = new List<HardwareNode>();

        /// <summary>
        /// Gets the maximum number of devices that can be created at a time.
        /// </summary>
        /// <value>
        /// The maximum number of devices.
        /// </value>
        public int MaxNumberOfDevices { get; }

        /// <summary>
        ///     Gets the process add component command.
        /// </summary>
        /// <value>
        ///     The process add component command.
        /// </value>
        public ICommand AddComponentCommand
        {
            // A new command is built on every read, so raising a change for this property makes
            // bindings fetch a fresh command and requery CanExecute.
            get { return new DelegateCommand(this.AddComponent, this.CanExecuteAddComponent); }
        }

        /// <summary>
        ///     Gets or sets the zone identifier.
        /// </summary>
        public uint ZoneId
        {
            get { return this.zoneId; }

            set
            {
                if (this.zoneId == value)
                {
                    return;
                }

                this.zoneId = value;
                // Raised before ZoneId so the Save button's enabled state is re-evaluated with the
                // new zone.
                this.RaisePropertyChanged(() => this.AddComponentCommand);
                this.RaisePropertyChanged(() => this.ZoneId);
            }
        }

        /// <summary>
        /// Gets or sets a number to add.
        /// </summary>
        /// <value>
        /// A number to add.
        /// </value>
        public int NumberOfDevicesToAdd
        {
            get
            {
                return this.numberOfDevicesToAdd;
            }

            set
            {
                if (this.numberOfDevicesToAdd == value)
                {
                    return;
                }

                this.numberOfDevicesToAdd = value;
                // The command's CanExecute depends on this count, so it is re-announced whenever
                // the count changes.
                this.RaisePropertyChanged(() => this.AddComponentCommand);
                this.RaisePropertyChanged(() => this.NumberOfDevicesToAdd);
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this device, that we may be adding, has output.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this device, that we may be adding, has output; otherwise, <c>false</c>.
        /// </value>
        public bool HasOutput { get; }

        /// <summary>
        ///     Gets or sets a value indicating whether this <see cref="AddDeviceViewModel" /> assign zone.
        /// </summary>
        public bool AssignZone
        {
            get
            {
                return this.assignZone;
            }

            set
            {
                if (this.assignZone == value)
                {
                    return;
                }

                this.assignZone = value;
                this.RaisePropertyChanged(() => this.AssignZone);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all the created devices to be added
        /// to one Zone regardless.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [single zone]; otherwise, <c>false</c>.
        /// </value>
        public bool SingleZone
        {
            get
            {
                return this.singleZone;
            }

            set
            {
                if (this.singleZone == value)
                {
                    return;
                }

                this.singleZone = value;
                this.RaisePropertyChanged(() => this.AddComponentCommand);
                this.RaisePropertyChanged(() => this.SingleZone);
            }
        }


        /// <summary>
        /// Determines whether this instance [can execute add component].
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute add component]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteAddComponent(object obj)
        {
            // Zero or negative counts disable Save.
            if (this.NumberOfDevicesToAdd > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Adds the component.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void AddComponent(object obj)
        {
                // Create new zone
                if (this.HasOutput && this.SingleZone && this.ZoneId == 0)
                {
                    // Replaces the "Create New Zone" selection with a real unique id, so later
                    // code sees the new zone's id rather than 0.
                    this.ZoneId = this.SystemData.Zones.GetNewZoneUniqueId();
                    var newZone = new ZoneModel(this.ZoneId);
                    // The new zone is registered in system data only when every created device
                    // shares one zone.
                    this.SystemData.Zones.AddZone(newZone, true);
                }

                for (var i = 0; i < this.NumberOfDevicesToAdd && this.SelectedDevice != null; i++)
                {
                    var node = this.AddDevice();
                    this.AddedNodes.Add(node);
                    if (this.ZoneId != 0)
                    {
                        foreach (var output in this.SystemData.Outputs.GetOutputs(node.DataObject))
                        {
                            output.ZoneId = this.ZoneId;
                        }
                    }
                }

                this.SystemData.HardwareNodes.UpdateAddNodes();
        }

        /// <summary>
        /// One device of the chosen library entry, with the lowest free ids: a new network's master
        /// takes the lowest network id no master uses and controller id 1, a controller the lowest
        /// controller id of its network, a bus device the lowest device id of its type on the bus's
        /// controller.
        /// </summary>
        private HardwareNode AddDevice()
        {
            var nodes = this.SystemData.HardwareNodes;
            HardwareNode node;
            switch (this.SelectedDevice)
            {
                case DalriRioLibraryNode device:
                    node = new HardwareNode(new DalriRioDeviceModel(device, this.Parent.DataObject.NetworkId, this.Parent.DataObject.ControllerId,
                        nodes.GetLowestAvailableDeviceNumber(this.Parent, Constants.HardwareNodeType.DalriRioDevice).Value, this.SystemData));
                    break;
                case DeviceDMXLibraryNode fixture:
                    var dmx = new DMXModel(fixture, this.Parent.DataObject.NetworkId, this.Parent.DataObject.ControllerId,
                        nodes.GetLowestAvailableDeviceNumber(this.Parent, Constants.HardwareNodeType.DMXDevice).Value);
                    node = new HardwareNode(dmx);
                    this.SystemData.AddOutputForDmx(dmx, fixture);
                    break;
                default:
                    var library = (ControllerLibraryNode)this.SelectedDevice;
                    ControllerModel controller;
                    switch (library.NodeType)
                    {
                        case Constants.HardwareNodeType.AVIController:
                            controller = new AVIControllerModel(library, this.SystemData);
                            break;
                        case Constants.HardwareNodeType.Button_Station:
                            controller = new ButtonStationViewModel(library, this.SystemData);
                            break;
                        default:
                            controller = new FrescoModel(library, this.SystemData);
                            break;
                    }

                    if (this.Parent == null)
                    {
                        controller.NetworkId = (byte)Enumerable.Range(1, 254).First(id => nodes.CheckNetworkIdUniqueness((byte)id, null));
                        controller.ControllerId = 1;
                    }
                    else
                    {
                        controller.NetworkId = this.Parent.DataObject.NetworkId;
                        controller.ControllerId = (byte)Enumerable.Range(1, 254).First(id => nodes.GetControllerNode(controller.NetworkId, (byte)id) == null);
                    }

                    node = controller is FrescoModel fresco ? new HardwareNode(fresco) : new HardwareNode(controller);
                    break;
            }

            nodes.AddHardwareNode(this.Parent, node);
            return node;
        }
    }
}
