/*
 * Keeps the program's inputs in one observable collection and offers lookups, bulk edits and
 * removals over it, matching inputs by their network, controller, bus, device and index fields.
 * Every change to the collection raises PropertyChanged with the name "EVENT_INPUTS_UPDATED", a
 * signal string rather than a property of this class. A filtered WPF view over the same collection
 * holds only inputs whose IsDisplayable is true. Add refuses duplicates and can hold back its own
 * extra update event through the updating flag.
 */
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace PC_Config_Software.Inputs
{
    public class InputCollection : INotifyPropertyChanged
    {
        #region ---------------Constructor---------------

        /// <summary>
        /// Subscribing here means changes made straight through Collection, bypassing Add, still
        /// raise EVENT_INPUTS_UPDATED.
        /// </summary>
        public InputCollection()
        {
            Collection = new SortedTrulyObservableCollection<InputViewModel>();
            Collection.CollectionChanged += Inputs_CollectionChanged;
        }

        #endregion ---------------Constructor---------------

        #region ---------------Events---------------

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion ---------------Events---------------

        #region ---------------Properties---------------

        /// <summary>
        /// Exposed directly, so callers can add or remove items without the duplicate check that
        /// Add performs.
        /// </summary>
        public SortedTrulyObservableCollection<InputViewModel> Collection { get; } 

        public ICollectionView DisplayableInputView
        {
            // Made on first read, so the collection also works where WPF cannot load.
            get
            {
                if (displayableInputView == null)
                {
                    var viewSource = new CollectionViewSource { Source = Collection };
                    DisplayableInputView = viewSource.View;
                    DisplayableInputView.Filter = new Predicate<object>(DisplayableInputsFilter);
                }
                return displayableInputView;
            }
            // Equal values are ignored so the view is not announced twice; the count is announced
            // before the view itself.
            private set
            {
                if (object.Equals(displayableInputView, value))
                    return;

                displayableInputView = value;
                NotifyPropertyChanged(nameof(DisplayableInputViewCount));
                NotifyPropertyChanged(nameof(DisplayableInputView));
            }
        }

        /// <summary>
        /// Counts by enumerating the filtered view on each read, so the cost grows with the number
        /// of inputs; reading it also creates the view if it does not exist yet.
        /// </summary>
        public int DisplayableInputViewCount
        {
            get
            {
                if (DisplayableInputView != null)
                {
                    return DisplayableInputView.Cast<InputViewModel>().Count();
                }

                return 0;
            }
        }

        /// <summary>
        /// The input of the network, controller, device and index a schedule event names; each
        /// answer is kept until ClearLookupTable, which a reload of the schedules calls first.
        /// </summary>
        public InputViewModel GetInputUsingLookupTable(byte networkId, byte controllerId, int deviceId, ushort inputIndex)
        {
            var id = FrescoFileUtilities.EncodeFrescoId(networkId, controllerId, deviceId, inputIndex);
            // A miss is stored as null too, so an input added after the first failed lookup for
            // its id stays unfound until ClearLookupTable runs.
            if (!lookupTable.TryGetValue(id, out var input))
                lookupTable[id] = input = Collection.FirstOrDefault(i => i.EvrimexEncodedId == id);
            return input;
        }

        public void ClearLookupTable() => lookupTable.Clear();

        private readonly Dictionary<uint, InputViewModel> lookupTable = new Dictionary<uint, InputViewModel>();

        #endregion ---------------Properties---------------

        #region ---------------Private Functions---------------

        /// <summary>
        /// Decides membership in DisplayableInputView; the view applies it when it is created or
        /// refreshed.
        /// </summary>
        private bool DisplayableInputsFilter(object item) => (item as InputViewModel).IsDisplayable;

        private void NotifyPropertyChanged(string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void Inputs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Raised for every change of Collection, whatever the updating flag holds.
            NotifyPropertyChanged("EVENT_INPUTS_UPDATED");
        }

        #endregion ---------------Private Functions---------------

        #region ---------------Functions---------------

        /// <summary>
        /// Makes the view run its filter again, for example after an input's IsDisplayable value
        /// changes.
        /// </summary>
        public void RefreshDisplayableInputs() => DisplayableInputView.Refresh();

        public void ChangeHotelNumberOfAssignment(string originalHotel, string newHotel)
        {
            // Equal names need no work; after that, both names must split on '.' into exactly two
            // parts, so "1.2" to "1.3" is applied while "1" or "1.2.3" leaves every input
            // unchanged.
            if (originalHotel == newHotel)
                return;

            var oldHotelArray = originalHotel.Split('.');
            var newHotelArray = newHotel.Split('.');
            if (oldHotelArray.Length == 2 && newHotelArray.Length == 2)
            {
                foreach (var input in Collection)
                {
                    if (input.ControlType == FrescoFileUtilities.FirmwareControlType2.Script)
                    {
                        // Only script inputs are changed, and only when the whole name matches
                        // exactly.
                        if(input.ScriptControllerId == originalHotel)
                        {
                            input.ScriptControllerId = newHotel;
                        }
                    }
                }
            }
        }

        public InputViewModel GetFirstDisplayableInput()
        {
            if(DisplayableInputViewCount > 0)
            {
                // The count check above means MoveNext finds an item, so Current is the first
                // input in the view's order.
                var enumerator = DisplayableInputView.GetEnumerator();
                enumerator.MoveNext();
                return (InputViewModel)enumerator.Current;
            }

            return null;
        }

        public void Clear()
        {
            Collection.Clear();
        }

        /// <summary>
        /// Linear scan returning the first input on the component's network, controller, bus and
        /// device with the given index, or null when none matches.
        /// </summary>
        public InputViewModel GetInput(ComponentViewModel component, uint index)
        {
            foreach(var input in Collection)
            {
                if(input.NetworkId == component.NetworkId
                    && input.ControllerId == component.ControllerId
                    && input.Bus == component.Bus
                    && input.DeviceId == component.DeviceId
                    && input.InputIndex == index)
                {
                    return input;
                }    
            }

            return null;
        }


        /// <summary>
        /// Same scan without comparing Bus, so an input on any bus of that network, controller and
        /// device can match.
        /// </summary>
        public InputViewModel GetInput(byte networkId, byte controllerId, int deviceId, uint index)
        {
            foreach (var input in Collection)
            {
                if (input.NetworkId == networkId
                    && input.ControllerId == controllerId
                    && input.DeviceId == deviceId
                    && input.InputIndex == index)
                {
                    return input;
                }
            }

            return null;
        }

        public SortedTrulyObservableCollection<InputViewModel> GetInputs(ComponentViewModel component)
        {
            // A fresh collection holding the same input objects; adding to or removing from it
            // leaves Collection untouched.
            var foundInputs = new SortedTrulyObservableCollection<InputViewModel>(); 
            foreach (var input in Collection)
            {
                if (input.NetworkId == component.NetworkId
                    && input.ControllerId == component.ControllerId
                    && input.Bus == component.Bus
                    && input.DeviceId == component.DeviceId)
                {
                    foundInputs.Add(input);
                }
            }

            return foundInputs;
        }

        public void DeleteInputs(ComponentViewModel component)
        {
            // An index loop rather than foreach, since removing during enumeration would throw; i
            // advances only when nothing was removed, because a removal shifts the next item into
            // slot i. With matches at positions 0 and 1, i stays 0 for both removals.
            var i = 0;
            while (i < Collection.Count)
            {
                var input = Collection[i];
                if (input.NetworkId == component.NetworkId
                    && input.ControllerId == component.ControllerId
                    && input.Bus == component.Bus
                    && input.DeviceId == component.DeviceId)
                {
                    Collection.Remove(input);
                }
                else
                {
                    ++i;
                }
            }
        }

        public void RemoveSceneAssignment(uint roomId, byte sceneId)
        {
            foreach (var input in Collection)
            {
                // Only scene inputs whose room and object ids both match are reset; this method
                // removes nothing from Collection.
                if (input.RoomId == roomId && input.ObjectId == sceneId && input.ControlType == FrescoFileUtilities.FirmwareControlType2.Scene)
                {
                    input.ClearAndReset();
                }
            }
        }

        /// <summary>
        /// Returns false without adding when an input with the same parent device fields and index
        /// already exists. With raiseEvent false, updating is held true so the extra
        /// EVENT_INPUTS_UPDATED below is skipped; the earlier value is put back on both exits so
        /// nested calls keep the caller's state.
        /// </summary>
        public bool Add(InputViewModel input, bool raiseEvent = true)
        {
            bool prevValue = updating;
            if (!raiseEvent)
            {
                updating = true;
            }

            var possibleInputDuplicate = GetInput(input.ParentDevice, input.InputIndex);
            if (possibleInputDuplicate != null)
            {
                // if we tried adding a duplicate input, return false
                updating = prevValue;
                return false;
            }

            // Collection.Add runs with updating set, then the restored value decides whether to
            // raise the event; with raiseEvent true and updating false, one raise happens here
            // after the add, besides the one from the collection-changed handler.
            var prevUpdatingValue = updating;
            updating = true;
            Collection.Add(input);
            updating = prevUpdatingValue;
            if (!updating)
            {
                NotifyPropertyChanged("EVENT_INPUTS_UPDATED");
            }

            updating = prevValue;
            return true;
        }

        #endregion ---------------Functions---------------

        #region ---------------Variables---------------

        /// <summary>
        /// True while a caller has asked Add not to raise its own update event.
        /// </summary>
        private bool updating = false;
        private ICollectionView displayableInputView;

        #endregion ---------------Variables---------------
    }
}
