/*
 * Keeps the program's output view models in one sorted observable collection and reports every
 * change to listeners as a property change named EVENT_OUTPUTS_UPDATED. Outputs are located by
 * network, controller, bus, device and index, either singly, as a set belonging to one component,
 * or for deletion. Add refuses an output whose component and index are already present, and the
 * shared updating flag decides whether Add sends its own notification after the insert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.ViewModel;

namespace PC_Config_Software.Outputs
{
    public class OutputCollection : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public SortedTrulyObservableCollection<OutputViewModel> Collection { get; }

        /// <summary>
        /// While true, Add skips its own notification after inserting; Add always restores the
        /// value it found on entry.
        /// </summary>
        private bool updating = false;

        public OutputCollection()
        {
            Collection = new SortedTrulyObservableCollection<OutputViewModel>();
            // Each change to the inner collection, from any caller, is relayed as the same
            // notification.
            Collection.CollectionChanged += Outputs_CollectionChanged;
        }

        public void Clear()
        {
            Collection.Clear();
        }

        /// <summary>
        /// Scans in collection order and returns the first output matching all five keys, or null
        /// if none matches.
        /// </summary>
        public OutputViewModel GetOutput(ComponentViewModel component, uint index)
        {
            foreach (OutputViewModel output in Collection)
            {
                if (output.NetworkId == component.NetworkId &&
                    output.ControllerId == component.ControllerId &&
                    output.Bus == component.Bus &&
                    output.DeviceId == component.DeviceId &&
                    output.Index == index)
                {
                    return output;
                }
            }

            return null;
        }

        /// <summary>
        /// Bus is not compared here, so outputs on different buses with the same other keys cannot
        /// be told apart; the first one in collection order is returned.
        /// </summary>
        public OutputViewModel GetOutput(byte networkId, byte controllerId, int deviceId, uint index)
        {
            foreach (OutputViewModel output in Collection)
            {
                if (output.NetworkId == networkId &&
                    output.ControllerId == controllerId &&
                    output.DeviceId == deviceId &&
                    output.Index == index)
                {
                    return output;
                }
            }

            return null;
        }

        /// <summary>
        /// Deferred: the filter runs only while the caller enumerates the result.
        /// </summary>
        public IEnumerable<OutputViewModel> GetOutputs(ComponentViewModel component)
        {
            foreach (OutputViewModel output in Collection)
            {
                if (output.NetworkId == component.NetworkId &&
                    output.ControllerId == component.ControllerId &&
                    output.Bus == component.Bus &&
                    output.DeviceId == component.DeviceId)
                {
                    yield return output;
                }
            }
        }

        public void DeleteOutputs(ComponentViewModel component)
        {
            for (int a = 0; a < Collection.Count; a++)
            {
                if (Collection[a].NetworkId != component.NetworkId ||
                   Collection[a].ControllerId != component.ControllerId ||
                   Collection[a].Bus != component.Bus ||
                   Collection[a].DeviceId != component.DeviceId)
                {
                    continue;
                }

                Collection.Remove(Collection[a]);
                // Removal shifts later items down, so stepping back re-examines this slot; with
                // five items, removing the one at 2 moves the next one into 2.
                a--;
            }
        }
        public bool Add(OutputViewModel output, bool raiseEvent = true)
        {
            // Saving off temporarily
            bool oldState = updating;

            if (!raiseEvent)
            {
                updating = true;
            }

            // The duplicate check uses the output's parent device, so two outputs with the same
            // index on one device count as duplicates.
            if (GetOutput(output.ParentDevice, output.Index) != null)
            {
                updating = oldState;
                return false;
            }

            // When adding multiple outputs to a collection, we only want to fire this event once. Thus we cache old state
            bool state = updating;
            updating = true;
            Collection.Add(output);
            updating = state;

            // This is true if raiseEvent was false or a caller had already set updating, so no
            // extra notification is sent.
            if (!updating)
            {
                NotifyPropertyChanged("EVENT_OUTPUTS_UPDATED");
            }

            // Reverting to old state
            updating = oldState;
            return true;
        }

        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Outputs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("EVENT_OUTPUTS_UPDATED");
        }

    }
}
