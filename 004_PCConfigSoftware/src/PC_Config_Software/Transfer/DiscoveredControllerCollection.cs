/*
 * Keeps discovered controllers in a sortable binding list with one entry per serial number, so a
 * repeated discovery replaces the earlier entry instead of duplicating it.
 */
using System.Collections.Generic;
using PC_Config_Software.Transfer.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Transfer
{
    public class DiscoveredControllerCollection
    {
        public DiscoveredControllerCollection()
        {
            ControllerCollection = new SortableBindingList<DiscoveredControllerViewModel>();
        }

        public SortableBindingList<DiscoveredControllerViewModel> ControllerCollection { get; }
        public int Count => ControllerCollection.Count;

        /// <summary>
        /// Returns true for a new serial number and false when an entry was replaced. The
        /// replacement is appended, so it moves to the end of the list.
        /// </summary>
        public bool Add(DiscoveredControllerViewModel networkController)
        {
            // Replace this controller if it is already in there.
            foreach (DiscoveredControllerViewModel controller in ControllerCollection)
            {
                if (controller.SerialNumber != networkController.SerialNumber) continue;
                // Changing the list inside the foreach works only because the method returns
                // before the enumerator advances again.
                ControllerCollection.Remove(controller);
                ControllerCollection.Add(networkController);
                return false;
            }
            ControllerCollection.Add(networkController);
            return true;
        }

        public void Clear()
        {
            ControllerCollection.Clear();
        }
    }
}
