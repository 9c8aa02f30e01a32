/*
 * Holds the state of a room-selection dialog: 24 room flags, a name, and the set of existing room
 * masks to avoid. The flags convert to and from a bit mask, where bit i stands for room i. The
 * Done command and its tooltip check the same rules in the same order. A name must be given, the
 * mask must not already be taken, and enough rooms must be ticked for the object type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Shared.SelectRoom
{
    public class SelectRoomViewModel : ViewModelBase
    {
        public ObservableCollection<bool> RoomArray { get; } = new ObservableCollection<bool>(new bool[24]);

        /// <summary>
        /// rooms holds masks that are already in use, and a null sequence means none; the title
        /// text depends on the object type.
        /// </summary>
        public SelectRoomViewModel(FirmwareObjType objectType,uint initialRoomMask = 0, IEnumerable<uint> rooms = null)
        {
            ObjectType = objectType;
            if (ObjectType == FirmwareObjType.OBJ_TYPE_LINK)
            {
                TitleString = "Select Rooms - Link requires two or more rooms.";
            }
            else if (ObjectType == FirmwareObjType.OBJ_TYPE_ROOM)
            {
                TitleString = "Select Rooms - At least one room must be selected.";
            }
            else
            {
                TitleString = "Select Room";
            }

            if (rooms == null)
            {
                RoomIds = new HashSet<uint>();
            }
            else
            {
                RoomIds = new HashSet<uint>(rooms);
            }

            for (var i = 0; i < RoomArray.Count; i++)
            {
                // Bit i of the mask sets flag i, so a mask of 5 (binary 101) ticks rooms 0 and 2.
                // Shifts stay within 0 to 23, which fits in a uint.
                RoomArray[i] = Convert.ToBoolean(initialRoomMask & ((uint)1 << i));
            }

            // A typed name stays when rooms are toggled, so the selection itself refreshes the
            // command and the tip that depend on it.
            RoomArray.CollectionChanged += (sender, e) => { RaisePropertyChanged("DoneCommand"); RaisePropertyChanged("OkToolTip"); };
        }

        private HashSet<uint> RoomIds { get; }

        private bool _manualName;
        public bool IsManualName { get { return _manualName; } set { if (_manualName == value) return; _manualName = value; RaisePropertyChanged("IsManualName"); } }

        private FirmwareObjType ObjectType { get; }

        #region DoneCommand
        public ICommand DoneCommand
        {
            get
            {
                // A new command is built on each read, so raising PropertyChanged for DoneCommand
                // makes bindings fetch a fresh one and query CanExecute again.
                return new DelegateCommand(ExecuteDone,CanExecuteDone);
            }
        }

        /// <summary>
        /// Keep these checks in step with OkToolTip, which reports the first one that fails.
        /// </summary>
        private bool CanExecuteDone(object obj)
        {
            if (string.IsNullOrWhiteSpace(RoomName)) return false;
            if (RoomIds.Contains(RoomId)) return false;
            if (ObjectType == FirmwareObjType.OBJ_TYPE_LINK)
            {
                return NumberOfRoomsSelected > 1;
            }
            return NumberOfRoomsSelected > 0;
        }

        private void ExecuteDone(object obj)
        {
        }

        #endregion

        private string _roomName;
        /// <summary>
        /// The Done command and the tooltip are refreshed whenever the name changes, because both
        /// depend on it.
        /// </summary>
        public string RoomName { get { return _roomName; } set { if (string.Equals(_roomName,value)) return; _roomName = value; RaisePropertyChanged("DoneCommand"); RaisePropertyChanged("OkToolTip"); RaisePropertyChanged("RoomName"); } }

        /// <summary>
        /// Rebuilds the mask from the flags, the inverse of the constructor's step: rooms 0 and 2
        /// give 1 + 4 = 5.
        /// </summary>
        public uint RoomId
        {
            get
            {
                uint roomId = 0;
                for (byte i = 0; i < RoomArray.Count; i++)
                {
                    if (RoomArray[i])
                    {
                        roomId = roomId + ((uint)1 << i);
                    }
                }
                return roomId;
            }
        }

        public int NumberOfRoomsSelected
        {
            get
            {
                return RoomArray.Count(x => x);
            }
        }

        public string OkToolTip
        {
            get
            {
                if (string.IsNullOrWhiteSpace(RoomName))
                {
                    return "The room name must be specified";
                }

                if (RoomIds.Contains(RoomId))
                {
                    return "Selected rooms conflict with existing rooms";
                }

                // This is checked before the one-room rule, so a link with nothing ticked reports
                // the two-room message.
                if (ObjectType == FirmwareObjType.OBJ_TYPE_LINK && NumberOfRoomsSelected < 2)
                {
                    return "At least two rooms are required to link rooms";
                }

                if (NumberOfRoomsSelected < 1)
                {
                    return "At least one room must be selected";
                }

                return "Confirm changes";
            }
        }

        private string _titleString;
        public string TitleString { get { return _titleString; } set { if (string.Equals(_titleString, value)) return; _titleString = value; RaisePropertyChanged("TitleString"); } }

    }
}
