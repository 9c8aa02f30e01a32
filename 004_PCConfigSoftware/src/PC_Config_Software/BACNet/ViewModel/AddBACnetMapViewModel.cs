/*
 * View model for a dialog that builds one new BACnet point mapping for the controller given by its
 * network id. The chosen map type limits which object types AvailableObjectTypes offers, and the
 * chosen object type decides which selector is shown and which current selection feeds the
 * mapping. AddCommand's can-execute path runs Validate, which puts the reason for refusal into
 * AddTooltip and builds a trial mapping through CreateBacnet to reject duplicates. Executing the
 * command builds the mapping again and publishes it through BACNetViewModel for the caller to
 * read. Changing a selection raises PropertyChanged for the lists and flags derived from it, such
 * as Scripts after the controller changes.
 */
using FrescoUI.Utility;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.Frescos;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Room;
using PC_Config_Software.Scene;
using PC_Config_Software.Scripts.ViewModel;
using PC_Config_Software.Shared.SelectRoom;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace PC_Config_Software.BACNet.ViewModel
{
	public class AddBACnetMapViewModel : INotifyPropertyChanged
	{
		public SystemDataModel SystemData { get; }

		private FirmwareObjType firmwareObjType;
		private FrescoModel currentFrescoModel;
		private ScriptViewModel currentScript;
		private SceneModel currentScene;
		private RoomModel currentRoom;
		private GroupViewModel currentGroup;
		private ZoneModel currentZone;
		private BACNetViewModel bacnetViewModel;
		public SelectRoomViewModel SelectRoomViewModel { get; }
		/// <summary>
		/// Starts at SetPoint, so the first object types offered are zone and group.
		/// </summary>
		private FirmwareMapType firmwareMapType = FirmwareMapType.SetPoint;
		/// <summary>
		/// The order of assignments matters: CurrentFrescoModel is set before CurrentScript because
		/// Scripts filters by it, and CurrentRoom before CurrentScene because Scenes filters by it.
		/// SystemData.Areas must hold at least one area, or indexing Areas[0] throws.
		/// </summary>
		public AddBACnetMapViewModel(SystemDataModel systemDataModel, byte owningControllerNetworkId)
		{
			this.SystemData = systemDataModel;
			this.OwningControllerNetworkId = owningControllerNetworkId;

			// The link selector is offered the ids of rooms from every area, with Distinct
			// removing any id that appears in more than one area.
			this.SelectRoomViewModel = new SelectRoomViewModel(FirmwareObjType.OBJ_TYPE_LINK, 0, systemDataModel.Areas.Collection.SelectMany(x => x.RoomCollection).Select(x => x.Id).Distinct());

			this.CurrentFrescoModel = systemDataModel.ScriptVM.FrescosWithScripts.FirstOrDefault();
			this.CurrentGroup = this.Groups.FirstOrDefault();
			this.CurrentZone = this.Zones.FirstOrDefault();
			this.CurrentScript = this.Scripts.FirstOrDefault();
			// Takes the first room of area 0 whose Id is not 0; this is null when area 0 has no
			// other room.
			this.CurrentRoom = this.SystemData.Areas[0].RoomCollection.FirstOrDefault(x => x.Id != 0);
			this.CurrentScene = this.Scenes.FirstOrDefault();
		}

		/// <summary>
		/// Each read builds a new command whose can-execute calls CanSaveBacnet, so the tooltip is
		/// refreshed whenever the UI rechecks it.
		/// </summary>
		public ICommand AddCommand => new DelegateCommand(this.SaveBacnet, this.CanSaveBacnet);

		/// <summary>
		/// The predicates drop the zone with Constants.ZoneNotSet and the group with Id
		/// uint.MaxValue from the lists offered.
		/// </summary>
		public IEnumerable<ZoneModel> Zones => SystemData.Zones.Collection.Filter(x => x.Id != Constants.ZoneNotSet);
		public IEnumerable<GroupViewModel> Groups => SystemData.Groups.Collection.Filter(x => x.Id != uint.MaxValue);

		/// <summary>
		/// Recomputed on each read: keeps the top-level script entries whose NetworkId and
		/// ControllerId match the selected controller, then flattens them into their
		/// ScriptViewModel children.
		/// </summary>
		public IEnumerable<ScriptViewModel> Scripts { get { return SystemData.ScriptCollection.Where(script => script.NetworkId == CurrentFrescoModel?.NetworkId && script.ControllerId == CurrentFrescoModel?.ControllerId).SelectMany(script => script.Children.OfType<ScriptViewModel>(), (script, s) => s); } }
		/// <summary>
		/// Recomputed on each read from area 0 only, giving the scenes of the room whose Id matches
		/// CurrentRoom.
		/// </summary>
		public IEnumerable<SceneModel> Scenes { get { return SystemData.Areas[0].RoomCollection.Where(i => i.Id == CurrentRoom?.Id).SelectMany(i => i.Scenes.Collection, (i, scene) => scene); } }

		public bool DisplayRoomEditor => this.FirmwareObjType == FirmwareObjType.OBJ_TYPE_LINK;
		public bool DisplayZones => this.FirmwareObjType == FirmwareObjType.OBJ_TYPE_ZONE;
		public bool DisplayGroups => this.FirmwareObjType == FirmwareObjType.OBJ_TYPE_GROUP;
		public bool DisplayScenes => this.FirmwareObjType == FirmwareObjType.OBJ_TYPE_SCENE;
		public bool DisplayScripts => this.FirmwareObjType == FirmwareObjType.OBJ_TYPE_SCRIPT;
		/// <summary>
		/// Scene mappings show the room list too, because a scene is picked from within a room.
		/// </summary>
		public bool DisplayRooms => this.FirmwareObjType == FirmwareObjType.OBJ_TYPE_ROOM || this.FirmwareObjType == FirmwareObjType.OBJ_TYPE_SCENE;
		/// <summary>
		/// For example, LinkActivation yields one type, so the selector is hidden, while
		/// OccupiedStatus yields three and shows it.
		/// </summary>
		public bool DisplayFirmwareObjSelector => this.AvailableObjectTypes.Count() > 1;
		public FirmwareObjType FirmwareObjType
		{
			get => firmwareObjType;
			set
			{
				if (this.firmwareObjType == value)
				{
					return;
				}

				firmwareObjType = value;
				// Every flag and label computed from the object type is raised here, because none
				// of them has its own backing field.
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayRoomEditor)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayZones)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayGroups)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayScenes)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayScripts)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayRooms)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(ObjectIdText)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasObjectIdText)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(FirmwareObjType)));
			}
		}

		public FirmwareMapType FirmwareMapType
		{
			get => firmwareMapType;
			set
			{
				if (this.firmwareMapType == value)
				{
					return;
				}

				firmwareMapType = value;
				// AvailableObjectTypes and the selector flag depend only on the map type, so both
				// are raised with it.
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvailableObjectTypes)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayFirmwareObjSelector)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(FirmwareMapType)));
			}
		}

		/// <summary>
		/// An iterator that is evaluated again on each enumeration; a map type not listed in the
		/// switch yields nothing.
		/// </summary>
		public IEnumerable<KeyValuePair<FirmwareObjType, string>> AvailableObjectTypes
		{
			get
			{
				switch (this.FirmwareMapType)
				{
					case FirmwareMapType.SetPoint:
					case FirmwareMapType.PhotocellLevel:
						yield return PC_Config_Software.Utility.FrescoFileUtilities.KeyValue(FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_ZONE);
						yield return PC_Config_Software.Utility.FrescoFileUtilities.KeyValue(FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_GROUP);
						break;
					case FirmwareMapType.LinkActivation:
						yield return PC_Config_Software.Utility.FrescoFileUtilities.KeyValue(FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_LINK);
						break;
					case FirmwareMapType.OccupiedStatus:
						yield return PC_Config_Software.Utility.FrescoFileUtilities.KeyValue(FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_ZONE);
						yield return PC_Config_Software.Utility.FrescoFileUtilities.KeyValue(FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_GROUP);
						yield return PC_Config_Software.Utility.FrescoFileUtilities.KeyValue(FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_ROOM);
						break;
					case FirmwareMapType.SceneActivation:
						yield return PC_Config_Software.Utility.FrescoFileUtilities.KeyValue(FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_SCENE);
						break;
					case FirmwareMapType.ScriptActivation:
						yield return PC_Config_Software.Utility.FrescoFileUtilities.KeyValue(FirmwareObjTypeFriendlyNames, FirmwareObjType.OBJ_TYPE_SCRIPT);
						break;
				}
			}
		}

		/// <summary>
		/// Link and room types fall to the default case of ObjectIdText, get null, and so show no
		/// label.
		/// </summary>
		public bool HasObjectIdText => !string.IsNullOrEmpty(ObjectIdText);
		public string ObjectIdText
		{
			get
			{
				switch (this.FirmwareObjType)
				{
					case FirmwareObjType.OBJ_TYPE_ZONE:
						return "Select Zone";
					case FirmwareObjType.OBJ_TYPE_GROUP:
						return "Select Group";
					case FirmwareObjType.OBJ_TYPE_SCENE:
						return "Scene Id";
					case FirmwareObjType.OBJ_TYPE_SCRIPT:
						return "Script Id";
					default:
						return null;
				}
			}
		}


		public FrescoModel CurrentFrescoModel
		{
			get => currentFrescoModel;
			set
			{
				// The static Equals treats two nulls as equal and calls the instance Equals
				// otherwise.
				if (Equals(this.currentFrescoModel, value))
				{
					return;
				}

				currentFrescoModel = value;
				// Scripts is raised so the script list reloads for the new controller;
				// CurrentScript itself is left as it was.
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Scripts)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentFrescoModel)));
			}
		}
		public ScriptViewModel CurrentScript
		{
			get => currentScript;
			set
			{
				if (Equals(this.currentScript, value))
				{
					return;
				}

				currentScript = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentScript)));
			}
		}
		public SceneModel CurrentScene
		{
			get => currentScene;
			set
			{
				if (Equals(this.currentScene, value))
				{
					return;
				}

				currentScene = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentScene)));
			}
		}
		public RoomModel CurrentRoom
		{
			get => currentRoom;
			set
			{
				if (Equals(this.currentRoom, value))
				{
					return;
				}

				currentRoom = value;
				// Scenes is raised so the scene list reloads for the new room; CurrentScene is
				// left as it was.
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Scenes)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentRoom)));
			}
		}
		public GroupViewModel CurrentGroup
		{
			get => currentGroup;
			set
			{
				if (Equals(this.currentGroup, value))
				{
					return;
				}

				currentGroup = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentGroup)));
			}
		}
		public ZoneModel CurrentZone
		{
			get => currentZone;
			set
			{
				if (Equals(this.currentZone, value))
				{
					return;
				}

				currentZone = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentZone)));
			}
		}
		public BACNetViewModel BACNetViewModel
		{
			get => bacnetViewModel;
			private set
			{
				// The same object, not an equal one: a map deleted and made again is a new map.
				if (ReferenceEquals(this.bacnetViewModel, value))
				{
					return;
				}

				bacnetViewModel = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(BACNetViewModel)));
			}
		}

		private byte OwningControllerNetworkId { get; }
		/// <summary>
		/// Returns null when the current choices form a valid new mapping, or else the first
		/// message that applies. The null checks come first because CreateBacnet dereferences the
		/// selections without checking them.
		/// </summary>
		private string Validate()
		{
			switch (this.FirmwareObjType)
			{
				case FirmwareObjType.OBJ_TYPE_ROOM:
					if (CurrentRoom == null) { return "Please select a room"; }
					break;

				case FirmwareObjType.OBJ_TYPE_SCENE:
					if (CurrentRoom == null) { return "Please select a room"; }
					if (CurrentScene == null) { return "Please select a scene"; }
					break;

				case FirmwareObjType.OBJ_TYPE_SCRIPT:
					if (CurrentFrescoModel == null) { return "Please select a Fresco controller containing a script"; }
					if (CurrentScript == null) { return "Please select a script"; }
					break;

				case FirmwareObjType.OBJ_TYPE_GROUP:
					if (CurrentGroup == null) { return "Please select a group"; }
					break;

				case FirmwareObjType.OBJ_TYPE_ZONE:
					if (CurrentZone == null) { return "Please select a zone"; }
					break;


				case FirmwareObjType.OBJ_TYPE_LINK:
					// A link is valid exactly when the room selector's own Done command could run.
					if (!SelectRoomViewModel.DoneCommand.CanExecute(null))
					{
						return "Please select a valid room link";
					}
					break;
				default:
					throw new NotImplementedException($"Unsupported {nameof(FirmwareObjType)} {this.FirmwareObjType}");
			}

			// A full candidate is built and compared, so a duplicate means the same map type,
			// object type and ids on this controller as far as Exists compares them.
			if (this.SystemData.BACNet.Exists(CreateBacnet()))
			{
				return "The BACnet point mapping already exists";
			}
			return null;
		}

		private string addTooltip;
		public string AddTooltip
		{
			get => addTooltip;
			set
			{
				if (string.Equals(addTooltip, value, StringComparison.Ordinal))
				{
					return;
				}
				addTooltip = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddTooltip)));
			}
		}

		private bool CanSaveBacnet(object a)
		{
			// Sets the tooltip as a side effect, so a disabled Add button explains why; an empty
			// or null message enables it.
			AddTooltip = Validate();
			return string.IsNullOrEmpty(AddTooltip);
		}

		private void SaveBacnet(object a)
		{
			// Builds a fresh mapping rather than reusing the one built during validation; the
			// reference check in the setter ensures each save raises PropertyChanged.
			this.BACNetViewModel = CreateBacnet();
		}

		/// <summary>
		/// Fills the fields common to all mappings, then only the ids that the object type uses,
		/// taken from the matching current selection.
		/// </summary>
		private BACNetViewModel CreateBacnet()
		{
			var bacnet = new BACNetViewModel(this.SystemData)
			{
				NetworkId = OwningControllerNetworkId,
				ObjectType = FirmwareObjType,
				MapType = FirmwareMapType,
			};

			switch (this.FirmwareObjType)
			{
				case FirmwareObjType.OBJ_TYPE_ROOM:
					bacnet.RoomId = this.CurrentRoom.Id;
					break;

				case FirmwareObjType.OBJ_TYPE_SCENE:
					// Area is fixed at 0 because both the room and scene lists are drawn from
					// SystemData.Areas[0].
					bacnet.Area = 0;
					bacnet.RoomId = this.CurrentRoom.Id;
					bacnet.SceneId = this.CurrentScene.Id;
					break;

				case FirmwareObjType.OBJ_TYPE_SCRIPT:
					bacnet.ScriptNetworkId = this.CurrentFrescoModel.NetworkId;
					bacnet.ScriptControllerId = this.CurrentFrescoModel.ControllerId;
					bacnet.ScriptId = this.CurrentScript.ID;
					break;

				case FirmwareObjType.OBJ_TYPE_GROUP:
					bacnet.GroupId = this.CurrentGroup.Id;
					break;

				case FirmwareObjType.OBJ_TYPE_ZONE:
					bacnet.ZoneId = this.CurrentZone.Id;
					break;

				case FirmwareObjType.OBJ_TYPE_LINK:
					// Link mappings take their room id from the room selector, not from
					// CurrentRoom.
					bacnet.RoomId = SelectRoomViewModel.RoomId;
					break;

				default:
					throw new NotImplementedException($"Unsupported {nameof(FirmwareObjType)} {this.FirmwareObjType}");
			}

			return bacnet;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The null-conditional makes raising the event with no subscribers a no-op.
		/// </summary>
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			this.PropertyChanged?.Invoke(this, eventArgs);
		}
	}
}
