/*
 * Provides the tree nodes of a WinForms hardware view. The four placeholder view models are "click
 * to add" entries. Each copies addressing from a parent model and takes DeviceId 999999999.
 * HardwareNode wraps a ComponentViewModel as its DataObject. Its constructors set DataObject, then
 * NodeType, which is stored on the model and picks a colour, then the display text. The node
 * subscribes to the model's PropertyChanged, rebuilds its text on name and id events, and forwards
 * every event to its own listeners. RemoveEvent detaches it.
 */
using PC_Config_Software.ViewModel;
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.Utility;
using System.ComponentModel;
using System.Linq;
using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.Frescos;
namespace PC_Config_Software.HardwareTree
{
    public class AddControllerTreeNode : ComponentViewModel
    {
        #region Variables

        public sealed override string Name
        {
            get { return _name; }
            set
            {
                // Ordinal comparison makes the setter a no-op for identical text, so no change
                // notification is raised.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;

                // The getter returns the field directly, so these two reads capture the exact
                // before and after values passed to the notification.
                var oldVal = Name;
                _name = value;
                var newVal = Name;
                NotifyPropertyChanged(nameof(Name), oldVal, newVal);
            }
        }

        private string _name;

        #endregion Variables

        #region Construction

        public AddControllerTreeNode(ComponentViewModel parentModel)
        {
            Name = "<Click To Add Device>";
            NetworkId = parentModel.NetworkId;
            // Uses a fixed controller id of 255 instead of copying the parent's, unlike the other
            // placeholders.
            ControllerId = 255;
            // Enum.GetValues returns members sorted by underlying value, so Last picks the
            // highest-valued BusTypes member.
            Bus = Enum.GetValues(typeof(Constants.BusTypes))
                .Cast<Constants.BusTypes>()
                .Last();
            // NodeSorter orders DeviceId ascending, so this node sorts after any sibling with a
            // smaller id and the same network, controller and bus.
            DeviceId = 999999999;
        }
        #endregion Construction
    }

    public class AddDMXTreeNode : ComponentViewModel
    {
        #region Variables

        public sealed override string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;

                var oldVal = Name;
                _name = value;
                var newVal = Name;
                NotifyPropertyChanged(nameof(Name), oldVal, newVal);
            }
        }

        private string _name;

        #endregion Variables

        #region Construction

        public AddDMXTreeNode(ComponentViewModel parentModel)
        {
            Name = "<Click To Add DMX>";
            NetworkId = parentModel.NetworkId;
            // Copying the parent's network, controller and bus means NodeSorter separates this
            // placeholder from those children only by DeviceId.
            ControllerId = parentModel.ControllerId;
            Bus = parentModel.Bus;
            DeviceId = 999999999;
        }

        #endregion Construction
    }

    public class AddDalriRioTreeNode : ComponentViewModel
    {
        #region Variables

        public sealed override string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;

                var oldVal = Name;
                _name = value;
                var newVal = Name;
                NotifyPropertyChanged(nameof(Name), oldVal, newVal);
            }
        }

        private string _name;

        #endregion Variables

        #region Construction

        public AddDalriRioTreeNode(ComponentViewModel parentModel)
        {
            Name = "<Click To Add dalriRio>";
            NetworkId = parentModel.NetworkId;
            ControllerId = parentModel.ControllerId;
            Bus = parentModel.Bus;
            DeviceId = 999999999;
        }

        #endregion Construction
    }

    public class AddNormanSlotTreeNode : ComponentViewModel
    {
        #region Variables

        public sealed override string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;

                var oldVal = Name;
                _name = value;
                var newVal = Name;
                NotifyPropertyChanged(nameof(Name), oldVal, newVal);
            }
        }

        private string _name;

        #endregion Variables

        #region Construction

        public AddNormanSlotTreeNode(ComponentViewModel parentModel)
        {
            Name = "<Click To Add LMP>";
            NetworkId = parentModel.NetworkId;
            ControllerId = parentModel.ControllerId;
            Bus = parentModel.Bus;
            DeviceId = 999999999;
        }

        #endregion Construction
    }

    public sealed class HardwareNode : TreeNode, INotifyPropertyChanged
    {
        #region Enums

        /// <summary>
        /// The member names become PropertyChanged property names through ToString in
        /// OnPropertyChanged.
        /// </summary>
        private enum ENodeProperty
        {
            NodeType,
            DMXCapable,
            DataObject
        }

        #endregion Enums

        #region Variables

        private ComponentViewModel dataObject;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The value lives on the data object rather than the node, so DataObject must be set
        /// before NodeType is read or assigned.
        /// </summary>
        public Constants.HardwareNodeType NodeType
        {
            get { return DataObject.HardwareType; }
            set
            {
                if (NodeType == value) return;

                DataObject.HardwareType = value;

                // Types without a fixed colour fall back to the colour of the data object's bus.
                ForeColor = GetForegroundColor(value);

                // DMXCapable is derived from NodeType, so its listeners are notified as well.
                OnPropertyChanged(ENodeProperty.DMXCapable);
                OnPropertyChanged(ENodeProperty.NodeType);
            }
        }

        public ComponentViewModel DataObject
        {
            get { return dataObject; }
            set
            {
                // Nothing is raised or resubscribed when the same model is assigned again.
                if (Equals(dataObject, value)) return;

                dataObject = value;

                OnPropertyChanged(ENodeProperty.NodeType);
                OnPropertyChanged(ENodeProperty.DMXCapable);
                OnPropertyChanged(ENodeProperty.DataObject);

                // Removing before adding keeps at most one subscription of this handler on the new
                // model.
                dataObject.PropertyChanged -= DataObjectChanged;
                dataObject.PropertyChanged += DataObjectChanged;

                // These are exact type checks, so subclasses of either type leave the TreeNode key
                // unchanged. This sets the key Name, not the displayed Text.
                if (value.GetType() == typeof(FrescoModel))
                {
                    Name = ((FrescoModel)value).Name;
                }
                else if (value.GetType() == typeof(ComponentViewModel))
                {
                    Name = value.DeviceName;
                }
            }
        }

        /// <summary>
        /// Returns null for a root node. The cast requires every parent to be a HardwareNode.
        /// </summary>
        public new HardwareNode Parent => (HardwareNode)base.Parent;

        /// <summary>
        /// True only for a ZENROTROController that has a direct child Bus node on the DMX bus.
        /// Deeper nodes are not inspected.
        /// </summary>
        public bool DMXCapable
        {
            get
            {
                if (NodeType != Constants.HardwareNodeType.ZENROTROController) return false;

                foreach (var node in Nodes)
                {
                    var subTreeNode = (HardwareNode)node;

                    if (subTreeNode.NodeType == Constants.HardwareNodeType.Bus &&
                        subTreeNode.DataObject.Bus == Constants.BusTypes.DMX)
                        return true;
                }

                return false;
            }
        }

        #endregion Variables

        #region Construction

        //used for des-erialization
        private HardwareNode(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public HardwareNode(string name, Constants.HardwareNodeType type) : this()
        {
            // The model is created first because the NodeType setter reads and writes it. If type
            // equals the new model's default HardwareType, the setter returns early and ForeColor
            // is not set.
            DataObject = new ComponentViewModel();
            Text = name;
            NodeType = type;
        }

        public HardwareNode(DMXModel model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.DMXDevice;
            // SetDisplayName runs after NodeType because it chooses the text format from the node
            // type.
            SetDisplayName();
            // Assigned after NodeType, so this colour replaces the one the setter chose.
            ForeColor = Constants.ColorTreeViewLink;
        }

        public HardwareNode(BACnetClientDeviceViewModel model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.BACnetBusDevice;
            SetDisplayName();
            ForeColor = Constants.ColorTreeViewLink;
        }

        public HardwareNode(DalriRioDeviceModel model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.DalriRioDevice;
            SetDisplayName();
            ForeColor = Constants.ColorTreeViewLink;
        }

        public HardwareNode(LMP.LMPModuleModel model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.LMPModule;
            SetDisplayName();
            ForeColor = Constants.ColorTreeViewLink;
        }

        public HardwareNode(FrescoModel model) : this()
        {
            DataObject = model;
            // DataObject is already this model, so the setter finds no change. It returns without
            // recolouring or raising events, which is why ForeColor is set explicitly below.
            NodeType = model.HardwareType;
            SelectedImageIndex = ImageIndex = HardwareTree.GetControllerImageIndex();
            SetDisplayName();
            ForeColor = Constants.ColorTreeViewLink;
        }

        public HardwareNode(AddMasterTreeNode model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.AddMaster;
            SetDisplayName();
        }

        public HardwareNode(AddControllerTreeNode model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.AddController;
            SetDisplayName();
        }

        public HardwareNode(AddDalriRioTreeNode model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.AddDalriRio;
            SetDisplayName();
        }

        public HardwareNode(AddDMXTreeNode model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.AddDMX;
            SetDisplayName();
        }

        public HardwareNode(AddBACnetTreeNode model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.AddBACnet;
            SetDisplayName();
        }

        public HardwareNode(AddNormanSlotTreeNode model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.AddNormanSlot;
            SetDisplayName();
        }

        public HardwareNode(ControllerModel model) : this()
        {
            DataObject = model;
            NodeType = model.HardwareType;
            SelectedImageIndex = ImageIndex = HardwareTree.GetControllerImageIndex();
            SetDisplayName();
            ForeColor = Constants.ColorTreeViewLink;
        }

        public HardwareNode(LMP.LMPPanelModel model) : this()
        {
            DataObject = model;
            NodeType = model.HardwareType;
            SelectedImageIndex = ImageIndex = HardwareTree.GetControllerImageIndex();
            SetDisplayName();
            ForeColor = Constants.ColorTreeViewLink;
        }

        public HardwareNode(BusModel model) : this()
        {
            DataObject = model;
            NodeType = Constants.HardwareNodeType.Bus;
            // Bus nodes take their icon from the bus model rather than the controller image.
            SelectedImageIndex = ImageIndex = model.ImageIndex16;
            SetDisplayName();
        }

        private HardwareNode()
        {
            // Pointing Tag at the node itself lets code that only has the Tag get back to the
            // HardwareNode.
            Tag = this;
        }

        #endregion Construction

        #region Public Methods

        public bool IsEqual(HardwareNode value)
        {
            // Two nodes match when their text, their model compared with == and their type all
            // agree.
            return Text == value.Text && DataObject == value.DataObject && NodeType == value.NodeType;
        }

        /// <summary>
        /// Call this before discarding a node. Otherwise the model keeps a reference to it through
        /// the handler and keeps forwarding events to it.
        /// </summary>
        public void RemoveEvent()
        {
            if (dataObject != null)
            {
                dataObject.PropertyChanged -= DataObjectChanged;
            }
        }

        /// <summary>
        /// Only a ZENROTROController searches for the device. It looks in the first child Bus node
        /// whose bus matches, at the devices on that bus and one level below them. Otherwise it
        /// returns null.
        /// </summary>
        public HardwareNode GetAttachedDevice(Constants.BusTypes busType, int deviceId)
        {
            if (NodeType != Constants.HardwareNodeType.ZENROTROController) return null;

            foreach (var node in Nodes)
            {
                var subNode = (HardwareNode)node;

                if (subNode.NodeType == Constants.HardwareNodeType.Bus && subNode.DataObject.Bus == busType)
                {
                    foreach (var subSubNode in subNode.Nodes)
                    {
                        var attachDevice = (HardwareNode)subSubNode;

                        // A device on the bus is checked first. Otherwise its own children, such
                        // as splitter nodes, are searched, and no deeper level is.
                        if (attachDevice.dataObject.DeviceId == deviceId)
                        {
                            return attachDevice;
                        }
                        else
                        {
                            foreach (var splitter in attachDevice.Nodes)
                            {
                                var attachDevice2 = (HardwareNode)splitter;

                                if (attachDevice2.dataObject.DeviceId == deviceId)
                                {
                                    return attachDevice2;
                                }
                            }
                        }
                    }
                    // Stops after the first bus node of the requested type, so any later bus node
                    // of the same type is never searched.
                    break;
                }
            }

            return null;
        }

        public void SetDisplayName()
        {
            if (DataObject == null) return;
            // Text serves as a scratch buffer, so it is cleared first so that non-components show
            // only the name.
            Text = string.Empty;

            if(Constants.IsComponent(NodeType))
            {
                // For example, a component named "Dimmer" with HotelNumber 3 gets the text "Dimmer
                // (3)".
                Text = $" ({DataObject.HotelNumber})";
            }

            Text = $"{DataObject.Name}{Text}";
        }

        #endregion Public Methods

        #region Private Methods

        private void DataObjectChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these four event names change the display text, and they are compared as exact
            // strings.
            if (e.PropertyName == "EVENT_NAME_CHANGED" ||
                e.PropertyName == "EVENT_NETWORK_ID_CHANGED" ||
                e.PropertyName == "EVENT_CONTROLLER_ID_CHANGED" ||
                e.PropertyName == "EVENT_DEVICE_ID_CHANGED")
            {
                SetDisplayName();
            }

            // Every model event is re-raised with this node as sender, whether or not the text
            // changed.
            PropertyChanged?.Invoke(this, e);
        }

        private Color GetForegroundColor(Constants.HardwareNodeType type)
        {
            // The placeholder types and the controller get fixed colours, and every other type is
            // coloured by its data object's bus.
            switch (type)
            {
                case Constants.HardwareNodeType.ZENROTROController:
                    return Constants.NodeColorController;

                case Constants.HardwareNodeType.AddMaster:
                    return Constants.NodeColorAddMaster;

                case Constants.HardwareNodeType.AddController:
                    return Constants.NodeColorAddController;

                case Constants.HardwareNodeType.AddDalriRio:
                    return Constants.NodeColorAddDalriRio;

                case Constants.HardwareNodeType.AddDMX:
                    return Constants.NodeColorAddDMX;

                case Constants.HardwareNodeType.AddBACnet:
                    return Constants.NodeColorAddBACnet;
                
                case Constants.HardwareNodeType.AddNormanSlot:
                    return Constants.NodeColorAddNormanSlot;
            }

            return Constants.GetForegroundColor(DataObject.Bus);
        }

        private void OnPropertyChanged(ENodeProperty property)
        {
            var eventArgs = new PropertyChangedEventArgs(property.ToString());
            PropertyChanged?.Invoke(this, eventArgs);
        }

        #endregion Private Methods
    }
}
