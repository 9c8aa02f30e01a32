/*
 * Exposes the system data to an output editor view and derives a list of controller labels from
 * it. Replacing SystemData notifies listeners of both properties, so a bound controller list
 * refreshes with it.
 */
using GalaSoft.MvvmLight;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Outputs.Model;
using System.Collections.Generic;

namespace PC_Config_Software.Outputs.ViewModel
{
    public class GlobalOutputEditorViewModel : ViewModelBase
    {
        private App.SystemDataModel systemData;

        public GlobalOutputEditorViewModel()
        {

        }



        public App.SystemDataModel SystemData
        {
            get => systemData;
            set
            {
                if (Equals(systemData,value))
                {
                    return;
                }
                systemData = value;
                RaisePropertyChanged("SystemData");
                // ControllerList has no backing field, so it must be announced here for bindings
                // to read it again.
                RaisePropertyChanged("ControllerList");
            }
        }

        public List<string> ControllerList
        {
            // Builds a new list on every read, so "All Masters" always comes first and there is
            // one entry per ZENROTRO controller.
            get {
                //filter to zenrotro controllers
                List<string> controllerList = new List<string>() { "All Masters" };



                // With no data loaded, the list holds only the leading entry.
                if (SystemData != null)
                {
                    foreach (HardwareNode Controller in SystemData.HardwareNodes.Collection)
                    {
                        if (Controller.NodeType == Utility.Constants.HardwareNodeType.ZENROTROController)
                        {
                            // Each label joins the hotel number and the name, so 3 and Lobby give
                            // "3 - Lobby".
                            controllerList.Add(Controller.DataObject.HotelNumber + " - " + Controller.DataObject.Name);
                        }
                    }
                }
                return controllerList;
            }
            
        }

    }
}
