/*
 * Backs the editor for one DalriRio device node. Initialize stores the hardware node, casts its
 * data object to the device model and refills the input and output grids from the shared system
 * data. Assigning Model pulls in the device's library node, and that node's photocell capability
 * flags decide whether the photocell panel is shown. A DeviceId edit is checked against the other
 * hardware nodes and, if the id is taken, moves to the nearest free id in the direction of the
 * change. Initialize has to run before DeviceId is set, because the setter reads Model and
 * CurrentHardwareNode directly.
 */
using System.Diagnostics;
using System.Reflection;
using GalaSoft.MvvmLight;
using PC_Config_Software.App;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.DalriRio.ViewModel
{
    public class DalriRioEditorViewModel : ViewModelBase
    {
        private DalriRioDeviceModel dalririoDeviceModel;
        private InputsGridViewModel inputsCollectionViewModel;
        private OutputsGridViewModel outputsCollectionViewModel;
        private DalriRioLibraryNode currentLibraryNode;
        private SystemDataModel systemData;
        private int selectedTab;
        private bool showPhotocellPanel;
        private HardwareNode currentHardwareNode;

        /// <summary>
        /// Both grids are created empty and share the same system data. The photocell panel stays
        /// hidden until a library node with photocell support is assigned.
        /// </summary>
        public DalriRioEditorViewModel(SystemDataModel systemData)
        {
            SystemData = systemData;
            Inputs = new InputsGridViewModel(systemData);
            Outputs = new OutputsGridViewModel(systemData);
            ShowPhotocellPanel = false;
        }

        public SystemDataModel SystemData
        {
            get { return systemData; }
            set
            {
                if (Equals(systemData, value))
                {
                    return;
                }

                systemData = value;
                RaisePropertyChanged("SystemData");
            }
        }

        public InputsGridViewModel Inputs
        {
            get { return inputsCollectionViewModel; }
            set
            {
                if (Equals(inputsCollectionViewModel, value))
                {
                    return;
                }

                Set(() => Inputs, ref inputsCollectionViewModel, value);
                RaisePropertyChanged("Inputs");
            }
        }

        public OutputsGridViewModel Outputs
        {
            get { return outputsCollectionViewModel; }
            set
            {
                if (Equals(outputsCollectionViewModel, value))
                {
                    return;
                }

                Set(() => Outputs, ref outputsCollectionViewModel, value);
                RaisePropertyChanged("Outputs");
            }
        }

        public int SelectedTab
        {
            get { return selectedTab; }
            set
            {
                if (selectedTab == value)
                {
                    return;
                }

                selectedTab = value;
                RaisePropertyChanged("SelectedTab");
            }
        }

        public DalriRioDeviceModel Model
        {
            get { return dalririoDeviceModel; }
            set
            {
                if (Equals(dalririoDeviceModel, value))
                {
                    return;
                }

                // DeviceId is announced as well, because its getter reads through Model.
                dalririoDeviceModel = value;
                RaisePropertyChanged("DeviceId");
                RaisePropertyChanged("Model");
                // Routing this through CurrentLibraryNode also updates ShowPhotocellPanel for the
                // new device.
                CurrentLibraryNode = Model.LibraryNode;
            }
        }

        public DalriRioLibraryNode CurrentLibraryNode
        {
            get { return currentLibraryNode; }
            set
            {
                if (Equals(currentLibraryNode, value))
                {
                    return;
                }

                currentLibraryNode = value;
                RaisePropertyChanged("CurrentLibraryNode");
                // A null library node leaves ShowPhotocellPanel at whatever value it already had.
                if (currentLibraryNode != null)
                {
                    // The panel is shown when any one of these eight capability flags is set.
                    if (currentLibraryNode.SunlightDiscountSupported ||
                        currentLibraryNode.PhotocellOnOffSupported ||
                        currentLibraryNode.PhotocellTransitionOnSupported ||
                        currentLibraryNode.PhotocellTransitionOffSupported ||
                        currentLibraryNode.CloudDetectionSupported ||
                        currentLibraryNode.PhotocellModeSupported || currentLibraryNode.PhotocellDualZoneMode ||
                        currentLibraryNode.PhotocellDualZoneOffpoint)
                    {
                        ShowPhotocellPanel = true;
                    }
                    else
                    {
                        ShowPhotocellPanel = false;
                    }
                }
            }
        }

        public int DeviceId
        {
            // Reads 1 while no model is loaded.
            get { return Model != null ? Model.DeviceId : 1; }
            set
            {
                // An unchanged id still raises the notification, so the bound view re-reads the
                // model's current id.
                if (value == Model.DeviceId)
                {
                    RaisePropertyChanged("DeviceId");
                    return;
                }

                var tid = value;
                // Ids above 127 are ignored. The model keeps its old id, and the notification at
                // the end puts that id back in the view.
                if (tid <= 127)
                {
                    if (!SystemData.HardwareNodes.CheckDeviceIdUniqueness(tid, CurrentHardwareNode))
                    {
                        // Searches in the direction of the edit. For example, with the model at 5,
                        // typing 6 when 6 is taken and 7 is free gives 7. Typing 4 when 4 is taken
                        // and 3 is free gives 3.
                        if (tid > Model.DeviceId)
                        {
                            do
                            {
                                tid = tid + 1;
                            }
                            while (!SystemData.HardwareNodes.CheckDeviceIdUniqueness(tid, CurrentHardwareNode) &&
                                   tid <= 127);

                            // The upward search can step past 127 when every higher id is taken.
                            // In that case the model keeps its old id.
                            if (tid <= 127)
                            {
                                Model.DeviceId = tid;
                            }
                        }
                        else
                        {
                            do
                            {
                                tid = tid - 1;
                            }
                            while (!SystemData.HardwareNodes.CheckDeviceIdUniqueness(tid, CurrentHardwareNode) &&
                                   tid > 0);

                            // The downward search stops at 0, and no id of 0 or below is assigned
                            // from here. If nothing free is found, the id is left unchanged.
                            if (tid > 0)
                            {
                                Model.DeviceId = tid;
                            }
                        }
                    }
                    else
                    {
                        Model.DeviceId = value;
                        // For library key "526" on card number 1, the id is also copied to the
                        // parent node's data object, but only when that parent exists and is
                        // virtual.
                        if (Model.LibraryKey == "526" && Model.CardNumber == 1)
                        {
                            if (CurrentHardwareNode.Parent != null &&
                                CurrentHardwareNode.Parent.DataObject.IsVirtual)
                            {
                                CurrentHardwareNode.Parent.DataObject.DeviceId = Model.DeviceId;
                            }
                        }
                    }
                }

                // Raised on every path, so the view always ends up showing the id the model
                // actually holds.
                RaisePropertyChanged("DeviceId");
            }
        }


        public bool ShowPhotocellPanel
        {
            get { return showPhotocellPanel; }
            set
            {
                if (showPhotocellPanel == value)
                {
                    return;
                }

                showPhotocellPanel = value;
                RaisePropertyChanged("ShowPhotocellPanel");
            }
        }

        /// <summary>
        /// The setter is private, and only Initialize assigns it. The DeviceId uniqueness checks
        /// use this node to identify the device being edited.
        /// </summary>
        public HardwareNode CurrentHardwareNode
        {
            get { return currentHardwareNode; }
            private set
            {
                if (Equals(currentHardwareNode, value))
                {
                    return;
                }

                currentHardwareNode = value;
                RaisePropertyChanged("CurrentHardwareNode");
            }
        }


        public void Initialize(HardwareNode node)
        {
            // A null node is reported through ErrorHandler, and the editor keeps its previous
            // node, model and grids.
            if (node == null)
            {
                ErrorHandler.ErrorMessage("HardwareNode cannot be null", ErrorTypes.InvalidData, MethodInfo.GetCurrentMethod().Name, null, TraceEventType.Error);
                return;
            }

            CurrentHardwareNode = node;

            // The cast throws if the node's data object is not a DalriRioDeviceModel.
            Model = (DalriRioDeviceModel)node.DataObject;

            // The grids are cleared first, so switching to another node does not mix its rows with
            // the previous device's rows.
            Inputs.Clear();
            Outputs.Clear();

            // Load and enumerate dalriRioDevice.Inputs 
            foreach (var input in SystemData.Inputs.GetInputs(Model))
            {
                // Each input is wrapped in its own InputGridViewModel, while outputs are added to
                // the grid directly.
                Inputs.Add(new InputGridViewModel(input, SystemData));
            }

            // Load and enumerate dalriRioDevice.Outputs

            foreach (var output in SystemData.Outputs.GetOutputs(Model))
            {
                Outputs.Add(output);
            }


            // Opens on the first tab when the device has inputs, otherwise on the second tab.
            if (Inputs.Count > 0)
            {
                SelectedTab = 0;
            }
            else
            {

                SelectedTab = 1;

            }
            // Raised once after filling, so bindings refresh after both collections have been
            // rebuilt.
            RaisePropertyChanged("Inputs");
            RaisePropertyChanged("Outputs");

        }
    }
}
