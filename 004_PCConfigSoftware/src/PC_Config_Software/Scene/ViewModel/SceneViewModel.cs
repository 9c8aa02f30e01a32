/*
 * Builds the channel rows of one scene for one room and flags channels whose settings clash with
 * another channel reaching the same zone. Shade channels and other channels go into separate
 * instances. The constructor wraps each assigned channel attribute of the scene in a
 * SceneChannelViewModel, subscribes to the attribute's changes and validates once. Later attribute
 * edits and mass changes run ValidateChannels again. Validation maps every included channel to the
 * zones it reaches, directly or through a group, and records overlaps on the row view models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.App;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Room;
using PC_Config_Software.Utility;
using Constants = PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.Scene.ViewModel
{
	public class SceneViewModel : ViewModelBase
	{
		/// <summary>
		/// A new GUID per instance serves as the messenger token, so only recipients registered
		/// with this instance's token receive its mass-change request.
		/// </summary>
		public string ShowMassChangeDialog { get; } = Guid.NewGuid().ToString();

		#region CONSTRUCTOR

		public SceneViewModel(MainDocumentClass mainDocument, RoomModel room, SceneModel scene, bool isShadeCollection)
		{
			this.mainDocument = mainDocument;

			IsShadeCollection = isShadeCollection;

			SceneChannelCollection = new SortedTrulyObservableCollection<SceneChannelViewModel>();

			foreach (ChannelAttributeModel currChannelAttributeModel in scene.ChannelAttributeCollection)
			{
				ChannelAssignmentModel assignment = room.GetChannelAssignment(currChannelAttributeModel.ChannelNumber);

				// Channels with no target, and channels of the other kind (shade versus
				// non-shade), are left out of this collection entirely.
				if (assignment.TargetType == Constants.ChannelTargetTypeEnum.NA ||
					IsShadeCollection != assignment.ShadeChannel)
				{
					continue;
				}

				SceneChannelViewModel newVM = new SceneChannelViewModel(assignment, currChannelAttributeModel, mainDocument);

				// Only channels that get a row are subscribed, so edits to skipped attributes
				// never trigger validation.
				currChannelAttributeModel.PropertyChanged += SceneChannelRecord_PropertyChanged;

				SceneChannelCollection.Add(newVM);
			}

			ValidateChannels();
		}

		#endregion  //CONSTRUCTOR

		#region Properties

		public bool IsShadeCollection
		{
			get { return shadeCollection; }
			set
			{
				if (shadeCollection == value)
					return;
				shadeCollection = value;
				RaisePropertyChanged(() => IsShadeCollection);
			}
		}

		public SortedTrulyObservableCollection<SceneChannelViewModel> SceneChannelCollection { get; }

		/// <summary>
		/// Each of these is recomputed on every read by scanning the whole collection.
		/// </summary>
		public bool HasColorInCollection => SceneChannelCollection.Any(c => c.HasColor);
		public bool HasPanInCollection => SceneChannelCollection.Any(c => c.HasPan);
		public bool HasTiltInCollection => SceneChannelCollection.Any(c => c.HasTilt);
		public bool HasZoomInCollection => SceneChannelCollection.Any(c => c.HasZoom);
		public bool HasFocusInCollection => SceneChannelCollection.Any(c => c.HasFocus);
		public bool HasColorTempInCollection => SceneChannelCollection.Any(c => c.HasColorTemp);
		public bool HasDeltaUVInCollection => SceneChannelCollection.Any(c => c.HasDeltaUV);
		
		#endregion Properties
		
		#region MassChangeCommand

		private DelegateCommand massChangeCommand;
		private bool shadeCollection;

		public ICommand MassChangeCommand
		{
			get
			{
				if (massChangeCommand == null)
				{
					massChangeCommand = new DelegateCommand(ExecuteMassChange, CanExecuteMassChange);
				}

				return massChangeCommand;
			}
		}

		#endregion //MassChangeCommand

		#region Public Methods
		/// <summary>
		/// Only included group-target channels with a validation error are affected. They are
		/// excluded rather than deleted, and each gets a message such as "Channel 4 was removed.
		/// (reason)". The list is empty when nothing matched.
		/// </summary>
		public List<string> FixData()
		{
			List<string> removedChannels = new List<string>();

			foreach (SceneChannelViewModel sceneChannel in SceneChannelCollection)
			{
				//remove any ghost channels 
				if (sceneChannel.HasError && sceneChannel.TargetType == Constants.ChannelTargetTypeEnum.Group && sceneChannel.Include)
				{
					removedChannels.Add($"Channel {sceneChannel.ChannelNumber} was removed.  ({sceneChannel.ValidationMessage})");
					sceneChannel.Include = false;
				}
			}

			return removedChannels;
		}
		#endregion

		#region Fields

		private readonly MainDocumentClass mainDocument;

		#endregion //Fields

		#region Private Methods

		private void SceneChannelRecord_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Property names are matched as plain strings, so renaming one on the attribute model
			// silently stops revalidation for it.
			if (e.PropertyName == "Include" || e.PropertyName == "Focus" || e.PropertyName == "Tilt" || e.PropertyName == "Pan" ||
				e.PropertyName == "Zoom" || e.PropertyName == "Color" || e.PropertyName == "ColorTemp" ||
				e.PropertyName == "Intensity" || e.PropertyName == "Shade")
			{
				ValidateChannels();
			}
		}

		private bool CanExecuteMassChange(object obj)
		{
			// Needs the command parameter to be a list of grid cells with more than two entries;
			// with two cells selected the command is disabled.
			return obj is IList<DataGridCellInfo> list && list.Count > 2;
		}

		private void ExecuteMassChange(object obj)
		{
			//open mass change dialog
			IMessenger messenger = Messenger.Default;
			// The document is sent as the message payload, and validation runs again right after
			// the send returns.
			messenger.Send(mainDocument, ShowMassChangeDialog);

			ValidateChannels();
		}

		private void ValidateChannels()
		{
			//group channels by zone
			Dictionary<uint, List<SceneChannelViewModel>> zoneList = new Dictionary<uint, List<SceneChannelViewModel>>();

			foreach (SceneChannelViewModel currChannel in SceneChannelCollection)
			{
				// Overlaps are cleared on every channel first, so a channel that has just been
				// excluded also loses its old overlap marks.
				currChannel.ClearOverlapData();

				//if the channel isn't included in the current scene collection, then it doesn't need to be validated
				if (!currChannel.Include || currChannel.TargetType == Constants.ChannelTargetTypeEnum.NA)
				{
					continue;
				}

				if (currChannel.TargetType == Constants.ChannelTargetTypeEnum.Zone)
				{
					AddZone(currChannel.TargetId, currChannel, zoneList);
				}
				else if (currChannel.TargetType == Constants.ChannelTargetTypeEnum.Group)
				{
					// A group channel counts in every zone of its group. A group id that no longer
					// resolves contributes nothing.
					GroupViewModel group = mainDocument.SystemData.Groups.GetGroup(currChannel.TargetId);

					if (group == null)
					{
						continue;
					}

					foreach (Zone.ZoneModel currZone in group.ZoneCollection)
					{
						AddZone(currZone.Id, currChannel, zoneList);
					}
				}
			}

			//Foreach group of channels in the same zone, check if there are multiple channels with different settings...
			foreach (KeyValuePair<uint, List<SceneChannelViewModel>> pair in zoneList)
			{
				// A zone reached by only one channel has nothing to compare. For example, if group
				// channel 3 at intensity 50 and zone channel 7 at intensity 80 both reach zone 5,
				// channel 3 records 7 as an overlap. Channel 7 records nothing, because
				// zone-target channels are skipped as the outer channel.
				if (pair.Value.Count <= 1)
				{
					continue;
				}

				//... if so, foreach of those channels...
				foreach (SceneChannelViewModel currListChannel in pair.Value)
				{
					//record all channels that have different settigns in the list of overlaps
					foreach (SceneChannelViewModel otherListChannel in pair.Value)
					{
						//skip if the channel is added to itself or if the channel is a Zone
						if (currListChannel == otherListChannel || currListChannel.TargetType == Constants.ChannelTargetTypeEnum.Zone)
						{
							// Shade rows compare only Shade. Other rows always compare Intensity,
							// and compare each remaining attribute only when both rows have it.
							continue;
						}

						//... shade... ...or intensity... ...or color... ...or pan... ...or tilt... ...or zoom... ...or focus... ...or color temp... ...or deltaUV
						if ((currListChannel.IsShade && currListChannel.Shade != otherListChannel.Shade) ||
							(!currListChannel.IsShade && (currListChannel.Intensity != otherListChannel.Intensity ||
							(currListChannel.HasColor && otherListChannel.HasColor && currListChannel.ColorAsString != otherListChannel.ColorAsString) ||
							(currListChannel.HasColorTemp && otherListChannel.HasColorTemp && currListChannel.ColorTemp != otherListChannel.ColorTemp) ||
							(currListChannel.HasDeltaUV && otherListChannel.HasDeltaUV && currListChannel.DeltaUV != otherListChannel.DeltaUV) ||
							(currListChannel.HasFocus && otherListChannel.HasFocus && currListChannel.Focus != otherListChannel.Focus) ||
							(currListChannel.HasPan && otherListChannel.HasPan && currListChannel.Pan != otherListChannel.Pan) ||
							(currListChannel.HasTilt && otherListChannel.HasTilt && currListChannel.Tilt != otherListChannel.Tilt) ||
							(currListChannel.HasZoom && otherListChannel.HasZoom && currListChannel.Zoom != otherListChannel.Zoom))))
						{
							//...add it as an overlap.
							currListChannel.AddOverlappingChannel(otherListChannel.ChannelNumber);
						}
					}
				}
			}
		}

		private static void AddZone(uint zoneID, SceneChannelViewModel channel, Dictionary<uint, List<SceneChannelViewModel>> zoneList)
		{
			// A zone id of uint.MaxValue is never grouped, so such a channel cannot overlap
			// anything through it.
			if (zoneID == uint.MaxValue)
			{
				return;
			}

			// A channel reaching one zone twice would be listed twice under it, since there is no
			// duplicate check.
			if (zoneList.ContainsKey(zoneID))
			{
				//zone is already in list, add channel to collection
				zoneList[zoneID].Add(channel);
			}
			else
			{
				//zone is not in list, add it
				List<SceneChannelViewModel> newList = new List<SceneChannelViewModel> { channel };
				zoneList.Add(zoneID, newList);
			}
		}

		#endregion //Private Methods
	}
}
