/*
 * Backs the editor for one controller's room links, which are stored as link-type inputs in the
 * document's shared input collection. SetFrescoModel picks the controller and filters the shared
 * inputs down to that controller's entries, and the command properties act on that filtered view.
 * Adding a link is a round trip over the MVVM Light messenger: AddNewItem sends a dialog request,
 * and the chosen room comes back to ReceiveRoomModelForInput, which builds the input and adds it
 * to the document. Only the editor constructed most recently receives the room result, because
 * each constructor takes over the shared static registration.
 */
namespace PC_Config_Software.Frescos.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    using FrescoUI.Utility;
    using GalaSoft.MvvmLight.Messaging;

    using PC_Config_Software.App;
    using PC_Config_Software.Inputs.ViewModel;
    using PC_Config_Software.Room;
    using PC_Config_Software.Shared.SelectRoom;
    using PC_Config_Software.Utility;

    public class FrescoEditorViewModel : INotifyPropertyChanged
    {
        private readonly MainDocumentClass mainDocument;
        /// <summary>
        /// Messenger tokens: the dialog request and the limit and duplicate notices are sent from
        /// here, and the room result is received on ShowSelectRoomForInputResult.
        /// </summary>
        public const string ShowSelectRoomForInputDialog = "ShowSelectRoomForInputDialog";
        public const string ShowSelectRoomForInputResult = "ShowSelectRoomForInputResult";
        public const string MaxNumberOfLinksExceeded = "MaxNumberOfLinksExceeded";
        public const string LinkAlreadyExists = "LinkAlreadyExists";
        private DelegateCommand addCommand;
        private DelegateCommand singleDeleteCommand;
        private DelegateCommand deleteAllCommand;
        private bool isTopLevel;
        private FrescoModel frescomodel;
        private string controllerLibraryKey;
        private ICollectionView virtualInputCollection;
        /// <summary>The editor of the controller being edited (the one opened last).</summary>
        private static FrescoEditorViewModel editing;

        public bool IsTopLevel
        {
            get
            { return this.isTopLevel; }

            private set
            {
                if (this.isTopLevel == value)
                {
                    return;
                }

                this.isTopLevel = value;
                this.NotifyPropertyChanged("IsTopLevel");
            }
        }

        public FrescoEditorViewModel(MainDocumentClass document)
        {
            this.mainDocument = document;

            this.mainDocument.SystemData.Areas.PropertyChanged += this.Areas_PropertyChanged;

            // The editor opened before stops listening, so a room goes to the controller being
            // edited only.
            Messenger.Default.Unregister(editing);
            editing = this;
            // From here on, a SelectRoomViewModel sent with the result token is handled by this
            // instance.
            Messenger.Default.Register<SelectRoomViewModel>(this, ShowSelectRoomForInputResult, this.ReceiveRoomModelForInput);
        }

        /// <summary>
        /// Turns the selected room into a new link input for the current controller, unless that
        /// room is already linked. A null result ends without any change.
        /// </summary>
        private void ReceiveRoomModelForInput(SelectRoomViewModel result)
        {
            if (result != null)
            {
                InputViewModel outputViewModel;
                outputViewModel = new InputViewModel(this.FrescoModel);
                outputViewModel.ObjectId = result.RoomId;
                outputViewModel.ControlType = FrescoFileUtilities.FirmwareControlType2.Link;
                outputViewModel.SwitchType = FrescoFileUtilities.FirmwareInputType.dalriRioInput;
                outputViewModel.ControlAttributeType = FrescoFileUtilities.FirmwareControlAttributeType.Intensity;

                // The scan serves two purposes. It rejects a second link to the same room, and it
                // picks an InputIndex by walking the inputs in the order GetInputs returns them,
                // bumping the candidate each time it equals the current input's index. For
                // example, with indices 1, 2, 4 in that order the candidate goes 1 to 2 to 3, 4
                // does not match, and the result is 3.
                var allInputs = this.mainDocument.SystemData.Inputs.GetInputs(this.FrescoModel);
                ushort iNumber = 1;
                foreach (var input in allInputs)
                {
                    if (outputViewModel.ControlType == input.ControlType && outputViewModel.ObjectId == input.ObjectId)
                    {
                        // This link is already assigned to an input
                        Messenger.Default.Send(new NotificationMessage(LinkAlreadyExists));
                        return;
                    }

                    if (iNumber == input.InputIndex)
                    {
                        iNumber++;
                    }
                }
                outputViewModel.InputIndex = iNumber;
                outputViewModel.Name = result.RoomName;
                this.mainDocument.SystemData.Inputs.Add(outputViewModel, true);
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Rooms of the first area only, excluding the room with Id 0. An empty list is returned
        /// when a null-guarded link in the chain is null or there is no area.
        /// </summary>
        public List<RoomModel> Rooms
        {
            get
            {
                return this.mainDocument?.SystemData?.Areas?.Collection.FirstOrDefault()?.RoomCollection.Where(x => x.Id != 0).ToList() ?? new List<RoomModel>();
            }
        }
        #region Properties

        public FrescoModel FrescoModel
        {
            get
            {
                return this.frescomodel;
            }

            // The RoomNumber value and the command states depend on the model, so bindings to them
            // are told to refresh along with FrescoModel itself.
            private set
            {
                if (Equals(this.frescomodel, value))
                {
                    return;
                }

                this.frescomodel = value;
                this.NotifyPropertyChanged("RoomNumber");
                this.NotifyPropertyChanged("AddCommand");
                this.NotifyPropertyChanged("SingleDeleteCommand");
                this.NotifyPropertyChanged("DeleteAllCommand");
                this.NotifyPropertyChanged("FrescoModel");
            }
        }

        public string ControllerLibraryKey
        {
            get
            {
                return this.controllerLibraryKey;
            }

            set
            {
                if (string.Equals(this.controllerLibraryKey, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.controllerLibraryKey = value;
                this.NotifyPropertyChanged("ControllerLibraryKey");
            }
        }

        /// <summary>
        /// Call this to switch the editor to another controller. Passing a null model clears
        /// FrescoModel, but any view set earlier is kept; its filter then rejects every item
        /// because it needs a model.
        /// </summary>
        public void SetFrescoModel(FrescoModel model, bool isTopLevel)
        {
            this.FrescoModel = model;
            if (model != null)
            {
                // GetDefaultView returns the same view object for the same collection on every
                // call. The filter set here therefore applies wherever that default view is bound.
                // Setting Filter also refreshes the view, so it immediately shows only the new
                // controller's inputs.
                this.VirtualInputFilteredCollection = CollectionViewSource.GetDefaultView(this.mainDocument.SystemData.Inputs.Collection);
                this.VirtualInputFilteredCollection.Filter = this.InputsFilter;
            }
            this.IsTopLevel = isTopLevel;
            // These explicit notifications cover cases where a setter returned early. For
            // instance, the view setter sees the same default view again on a second call.
            this.NotifyPropertyChanged("IsTopLevel");
            this.NotifyPropertyChanged("FrescoModel");
            this.ControllerLibraryKey = model?.LibraryKey;
            this.NotifyPropertyChanged("RoomNumber");
            this.NotifyPropertyChanged("VirtualInputFilteredCollection");
            // Makes WPF re-run CanExecuteAdd and the other CanExecute methods, because they depend
            // on the model and the filtered count just changed.
            CommandManager.InvalidateRequerySuggested();
        }

        public ICollectionView VirtualInputFilteredCollection
        {
            get
            {
                return this.virtualInputCollection;
            }

            private set
            {
                if (Equals(this.virtualInputCollection, value))
                {
                    return;
                }

                this.virtualInputCollection = value;
                this.NotifyPropertyChanged("DeleteAllCommand");
                this.NotifyPropertyChanged("NumberOfRoomLinks");
                this.NotifyPropertyChanged("AddCommand");
                this.NotifyPropertyChanged("VirtualInputFilteredCollection");
            }
        }

        /// <summary>
        /// Reads 0 when no model is set. A write without a model is ignored.
        /// </summary>
        public uint RoomNumber
        {
            get
            {
                if (this.FrescoModel != null)
                {
                    return this.FrescoModel.RoomNumber;
                }
                return 0;
            }

            set
            {
                if (this.RoomNumber == value)
                {
                    return;
                }

                if (this.FrescoModel != null)
                {
                    this.FrescoModel.RoomNumber = value;
                    this.NotifyPropertyChanged("RoomNumber");
                    // The change goes straight into the model, so the document is flagged as
                    // having unsaved edits.
                    this.mainDocument.Dirty = true;
                }
            }
        }


        #endregion

        #region Commands

        /// <summary>
        /// The commands are created on first read and reused afterwards. Their CanExecute methods
        /// read the current state each time they run.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                if (this.addCommand == null)
                {
                    this.addCommand = new DelegateCommand(this.AddNewItem, this.CanExecuteAdd);
                }
                return this.addCommand;
            }
        }

        public ICommand SingleDeleteCommand
        {
            get
            {
                if (this.singleDeleteCommand == null)
                {
                    this.singleDeleteCommand = new DelegateCommand(this.DeleteSingleItem, this.CanExecuteDeleteSingle);
                }
                return this.singleDeleteCommand;
            }
        }

        public ICommand DeleteAllCommand
        {
            get
            {
                if (this.deleteAllCommand == null)
                {
                    this.deleteAllCommand = new DelegateCommand(this.DeleteAllItems, this.CanExecuteDeleteAll);
                }
                return this.deleteAllCommand;
            }
        }


        #region Command Executions

        /// <summary>
        /// Counts the current controller's links by enumerating the filtered view. The count is 0
        /// when no view has been set yet.
        /// </summary>
        private int NumberOfRoomLinks
        {
            get
            {
                if (this.VirtualInputFilteredCollection != null)
                {
                    return this.VirtualInputFilteredCollection.Cast<InputViewModel>().Count();
                }
                return 0;
            }
        }

        private bool CanExecuteAdd(object obj)
        {
            // Add stays enabled while fewer than 100 links are shown. For example, 99 links gives
            // true and 100 gives false.
            if (this.FrescoModel != null &&
                this.NumberOfRoomLinks < 100)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The command parameter must be the InputViewModel to remove, normally the selected row.
        /// </summary>
        private bool CanExecuteDeleteSingle(object obj)
        {
            if (this.FrescoModel != null &&
                obj != null &&
                obj is InputViewModel)
            {
                return true;
            }
            return false;
        }

        private void DeleteSingleItem(object obj)
        {
            InputViewModel virtualInputViewModel;
            virtualInputViewModel = obj as InputViewModel;
            if (virtualInputViewModel != null)
            {
                // Removing from the shared collection also removes the row from the filtered view,
                // since the view wraps that collection.
                this.mainDocument.SystemData.Inputs.Collection.Remove(virtualInputViewModel);
            }
        }

        /// <summary>
        /// The count is checked again because the command can be executed without CanExecute being
        /// consulted first. This only requests the room dialog; the link itself is created later in
        /// ReceiveRoomModelForInput.
        /// </summary>
        private void AddNewItem(object obj)
        {
            if (this.NumberOfRoomLinks >= 100)
            {
                Messenger.Default.Send(new NotificationMessage(MaxNumberOfLinksExceeded));
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage(ShowSelectRoomForInputDialog));
            }
        }


        private bool CanExecuteDeleteAll(object obj)
        {
            if (this.FrescoModel != null && this.NumberOfRoomLinks > 0)
            {
                return true;
            }
            return false;
        }

        private void DeleteAllItems(object obj)
        {
            if (MessageBox.Show("Do you wish to delete all link entries for this controller?  This action cannot be undone.", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // ToList takes a snapshot first, because each removal from the source collection
                // changes the view that is being enumerated.
                foreach (InputViewModel voutput in this.VirtualInputFilteredCollection.Cast<InputViewModel>().ToList())
                {
                    this.mainDocument.SystemData.Inputs.Collection.Remove(voutput);
                }
            }
        }


        #endregion

        #endregion

        #region Filters

        /// <summary>
        /// An input belongs to the current controller when its NetworkId, ControllerId, Bus and
        /// DeviceId all equal the model's.
        /// </summary>
        private bool InputsFilter(object item)
        {
            InputViewModel foundInput;
            foundInput = item as InputViewModel;
            if (
                this.FrescoModel != null
                && foundInput.NetworkId == this.FrescoModel.NetworkId
                && foundInput.ControllerId == this.FrescoModel.ControllerId
                && foundInput.Bus == this.FrescoModel.Bus
                && foundInput.DeviceId == this.FrescoModel.DeviceId
                )
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Implementation

        private void NotifyPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// Any property change on the areas object can change the room list, so Rooms is re-raised
        /// for its bindings.
        /// </summary>
        private void Areas_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.NotifyPropertyChanged("Rooms");
        }
    }
}
