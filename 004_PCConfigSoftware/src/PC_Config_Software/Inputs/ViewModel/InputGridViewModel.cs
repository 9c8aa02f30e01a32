/*
 * Adapts one InputViewModel and the shared SystemDataModel into a grid row, exposing the input's
 * control type, a room label and the list of targets that can be picked for that type. Setting
 * ControlType writes it through to the input, resets the input's target fields for the new type,
 * and raises change notifications before and after that reset. The updatingFlag field is set
 * during this sequence so that the input's own PropertyChanged echoes are ignored. Outside the
 * setter, ControlType changes on the input are relayed, and ObjectId changes under Link are
 * relayed as RoomName. ControlIdSource is recomputed on every read from the input's current
 * fields, so it reflects whatever SetControlTypeDefaults last wrote.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Core;
using PC_Config_Software.App;
using PC_Config_Software.Room;
using PC_Config_Software.Scripts.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Inputs.ViewModel;

namespace PC_Config_Software.Inputs.ViewModel
{
    public class InputGridViewModel : INotifyPropertyChanged
    {
        #region C'tor

        /// <summary>
        /// Subscribes to the input at construction. Neither argument is checked, so a null input
        /// throws on the subscription line, and a null systemData fails on the first read that
        /// needs it.
        /// </summary>
        public InputGridViewModel(InputViewModel input, SystemDataModel systemData)
        {
            Input = input;
            SystemData = systemData;
            Input.PropertyChanged += Input_PropertyChanged;
        }

        #endregion


        #region Members

        /// <summary>
        /// True only while the ControlType setter runs, so Input_PropertyChanged drops the
        /// notifications the setter itself causes on the input.
        /// </summary>
        private bool updatingFlag;
        [field: System.NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region Properties

        public InputViewModel Input { get; }
        public SystemDataModel SystemData { get; }

        public FrescoFileUtilities.FirmwareControlType2 ControlType
        {
            get => Input.ControlType;
            set
            {
                // Reselecting the current type returns early, which keeps the existing target
                // selection instead of resetting it to defaults.
                if (ControlType == value) return;
                updatingFlag = true;
                Input.ControlType = value;
                // Raised once here, while the input's target fields still hold values from the old
                // type, and again after SetControlTypeDefaults, so bindings reload with the new
                // defaults.
                NotifyPropertyChanged(nameof(ControlType));
                NotifyPropertyChanged(nameof(ControlIdSource));
                SetControlTypeDefaults();
                NotifyPropertyChanged(nameof(ControlType));
                NotifyPropertyChanged(nameof(ControlIdSource));
                updatingFlag = false;
            }
        }

        /// <summary>
        /// ObjectId 0 means no room is chosen; the Link default writes 0, so a freshly switched
        /// Link row shows the placeholder text.
        /// </summary>
        public string RoomName
        {
            get
            {
                if (Input.ObjectId != 0)
                {
                    return RoomNumberConvert.RoomLetter(Input.ObjectId);
                }
                else
                {
                    return "Select Room";
                }
            }
        }

        /// <summary>
        /// Returns a different collection per control type, typed as object for use as a bound item
        /// source. The Link branch, the Scene branch for a nonzero room and the Script branch build
        /// new lists on every read.
        /// </summary>
        public object ControlIdSource
        {
            get
            {
                RoomModel room;
                switch (Input.ControlType)
                {
                    case FrescoFileUtilities.FirmwareControlType2.Channel:
                        room = SystemDataModule.GetRoom(SystemData, Input);
                        return room.ChannelAssignmentCollection;
                    case FrescoFileUtilities.FirmwareControlType2.Group:
                        return SystemData.Groups.Collection;
                    case FrescoFileUtilities.FirmwareControlType2.Link:
                        // Link returns null until a room is chosen; otherwise it returns a
                        // one-item list with a RoomModel built from ObjectId.
                        if (Input.ObjectId == 0) return null;
                        var roomList = new List<RoomModel>();
                        room = new RoomModel(Input.ObjectId);
                        roomList.Add(room);
                        return roomList;
                    case FrescoFileUtilities.FirmwareControlType2.None:
                        // None yields an empty string rather than null.
                        return string.Empty;
                    case FrescoFileUtilities.FirmwareControlType2.Scene:
                        room = SystemDataModule.GetRoom(SystemData, Input);
                        // A room with Id 0 lists every scene; any other room lists only scenes
                        // marked Valid.
                        return room.Id == 0 ? room.Scenes.Collection : room.Scenes.Collection.Where(scene => scene.Valid).ToList();
                    case FrescoFileUtilities.FirmwareControlType2.Script:
                        // ScriptControllerId is parsed as "network.controller". For example,
                        // "3.12" gives networkId 3 and controllerId 12. Convert.ToByte throws for
                        // a part that is not numeric or that exceeds 255. An id with no dot
                        // returns null.
                        if (string.IsNullOrEmpty(Input.ScriptControllerId)) return null;
                        var hotelNumberArray = Input.ScriptControllerId.Split('.');
                        if (hotelNumberArray.Length > 1)
                        {
                            var networkId = System.Convert.ToByte(hotelNumberArray[0]);
                            var controllerId = System.Convert.ToByte(hotelNumberArray[1]);
                            var controllerScripts = SystemData.ScriptCollection.Where(x => x.NetworkId == networkId).Where(x => x.ControllerId == controllerId).ToList();
                            if (controllerScripts.Count > 0)
                            {
                                return controllerScripts[0].Children.OfType<ScriptViewModel>().ToList();
                            }
                            // If no script matches the stored controller, this falls back to the
                            // first Fresco's HotelNumber for the list only;
                            // Input.ScriptControllerId is left unchanged.
                            if (SystemData.ScriptVM.Frescos.Count == 0) return null;
                            hotelNumberArray = SystemData.ScriptVM.Frescos[0].HotelNumber.Split('.');
                            networkId = System.Convert.ToByte(hotelNumberArray[0]);
                            controllerId = System.Convert.ToByte(hotelNumberArray[1]);
                            controllerScripts = SystemData.ScriptCollection.Where(x => x.NetworkId == networkId).Where(x => x.ControllerId == controllerId).ToList();
                            if (controllerScripts.Count > 0)
                            {
                                return controllerScripts[0].Children.OfType<ScriptViewModel>().ToList();
                            }
                        }
                        return null;
                    case FrescoFileUtilities.FirmwareControlType2.Zone:
                        return SystemData.Zones.Collection;
                    default:
                        return null;
                }
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Rewrites the input's target fields to suit its current ControlType. Where there is
        /// nothing to pick, ObjectId becomes uint.MaxValue. Public, so it can also be called
        /// outside the ControlType setter, without the flag or notifications.
        /// </summary>
        public void SetControlTypeDefaults()
        {
            RoomModel room;
            switch (Input.ControlType)
            {
                case FrescoFileUtilities.FirmwareControlType2.Channel:
                    // RoomId is cleared before GetRoom, so the room lookup runs with RoomId 0.
                    Input.RoomId = 0;
                    room = SystemDataModule.GetRoom(SystemData, Input);
                    // A null room and a room with no channel assignments are handled the same way.
                    if (room != null && room.ChannelAssignmentCollection.Any())
                    {
                        // Defaults to the first channel assignment when the room has one.
                        Input.ObjectId = room.ChannelAssignmentCollection[0].ChannelNumberAsUInt;
                    }
                    else
                    {
                        Input.ObjectId = uint.MaxValue;
                    }
                    break;
                case FrescoFileUtilities.FirmwareControlType2.Group:
                    if (SystemData.Groups.Collection.Count > 0)
                    {
                        Input.ObjectId = SystemData.Groups.Collection[0].Id;
                    }
                    else
                    {
                        Input.ObjectId = uint.MaxValue;
                    }
                    break;
                case FrescoFileUtilities.FirmwareControlType2.Link:
                    Input.ObjectId = 0;
                    break;
                case FrescoFileUtilities.FirmwareControlType2.None:
                    Input.ObjectId = uint.MaxValue;
                    break;
                case FrescoFileUtilities.FirmwareControlType2.Scene:
                    Input.RoomId = 0;
                    room = SystemDataModule.GetRoom(SystemData, Input);
                    // Requires more than one scene because index 1 is read; a room with exactly
                    // one scene gets uint.MaxValue.
                    if (room != null && room.Scenes.Collection.Count > 1)
                    {
                        // Defaults to the second scene in the collection when the room has one.
                        Input.ObjectId = room.Scenes.Collection[1].IdAsUint;
                    }
                    else
                    {
                        Input.ObjectId = uint.MaxValue;
                    }
                    break;
                case FrescoFileUtilities.FirmwareControlType2.Script:
                    // The Script branch sets ScriptControllerId and ScriptNumber from the first
                    // Fresco and its first matching controller, and leaves ObjectId untouched.
                    // With no Fresco, the controller id is emptied and the script number is 0.
                    if (SystemData.ScriptVM.Frescos.Count > 0)
                    {
                        Input.ScriptControllerId = SystemData.ScriptVM.Frescos[0].HotelNumber;
                        var controllerScripts = SystemData.ScriptCollection.Where(x => x.NetworkId == SystemData.ScriptVM.Frescos[0].NetworkId)
                                                                            .Where(x => x.ControllerId == SystemData.ScriptVM.Frescos[0].ControllerId).ToList();
                        if (controllerScripts.Count > 0)
                        {
                            if (controllerScripts[0].Children.Count > 0)
                            {
                                // Children[0] is cast directly, unlike the OfType filter used in
                                // ControlIdSource.
                                Input.ScriptNumber = ((ScriptViewModel)controllerScripts[0].Children[0]).ID;
                            }
                            else
                            {
                                Input.ScriptNumber = 0;
                            }
                        }
                        else
                        {
                            Input.ScriptNumber = 0;
                        }
                    }
                    else
                    {
                        Input.ScriptControllerId = string.Empty;
                        Input.ScriptNumber = 0;
                    }
                    break;
                case FrescoFileUtilities.FirmwareControlType2.Zone:
                    if (SystemData.Zones.Collection.Count > 0)
                    {
                        Input.ObjectId = SystemData.Zones.Collection[0].Id;
                    }
                    else
                    {
                        Input.ObjectId = uint.MaxValue;
                    }
                    break;
                // An unlisted control type leaves the input unchanged.
                default:
                    break;
            }
        }

        /// <summary>
        /// The empty default name follows the INotifyPropertyChanged convention that all properties
        /// changed.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        #region Event Handlers

        private void Input_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!updatingFlag)
            {
                if (e.PropertyName == nameof(InputViewModel.ControlType))
                {
                    // InputViewModel.ControlType has the same name as this class's ControlType, so
                    // bindings on the wrapper refresh.
                    NotifyPropertyChanged(nameof(InputViewModel.ControlType));
                }
                else if (e.PropertyName == nameof(InputViewModel.ObjectId) && Input.ControlType == FrescoFileUtilities.FirmwareControlType2.Link)
                {
                    // Only under Link is ObjectId a room number, so only then is it relayed as a
                    // RoomName change.
                    NotifyPropertyChanged(nameof(RoomName));
                }
            }
        }

        #endregion
    }
}
