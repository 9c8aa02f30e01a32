/*
 * Wraps one channel assignment record and its attribute record as a bindable row for the scene
 * editor. The constructor resolves the target's display name and output capability from the main
 * document's system data, by group or by zone. Each setter returns early on an unchanged value;
 * otherwise it writes the underlying record, sets mainDocument.Dirty and raises PropertyChanged
 * for itself and for any property computed from it. Attribute values are scaled between stored and
 * displayed units, and the Minimum, Maximum and Has properties are read from the output
 * capability. Other code reports overlaps through AddOverlappingChannel and ClearOverlapData, and
 * these feed HasError and ValidationMessage.
 */
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Properties;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Drawing.Color;

namespace PC_Config_Software.Scene
{
    public class SceneChannelViewModel : ViewModelBase, IComparable<SceneChannelViewModel>
    {
        private DelegateCommand changeColorCommand;
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
        private readonly ChannelAssignmentModel channelAssignment;
        private readonly ChannelAttributeModel channelAttribute;
        private string targetName;
        /// <summary>
        /// Channel numbers reported as overlapping this channel; AddOverlappingChannel keeps
        /// duplicates out.
        /// </summary>
        private readonly SortList<byte> overlappingChannels;
        /// <summary>
        /// Stays null when the target is not found, when the target type is neither group nor zone,
        /// or when the lookup throws. Every capability-based property handles null through a
        /// property pattern.
        /// </summary>
        private readonly OutputCapabilityViewModel outputCapability;

        private readonly MainDocumentClass mainDocument;
        public SceneChannelViewModel(ChannelAssignmentModel channelAssignment, ChannelAttributeModel channelAttribute, MainDocumentClass mainDocument)
        {
            this.channelAssignment = channelAssignment;
            this.channelAttribute = channelAttribute;
            this.mainDocument = mainDocument;
            overlappingChannels = new SortList<byte>();

            // TargetName is assigned through its setter, which also raises Assignment and sets
            // mainDocument.Dirty.
            if (this.channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Group)
            {
                GroupViewModel group = this.mainDocument.SystemData.Groups.GetGroup(this.channelAssignment.TargetId);
                if (group != null)
                {
                    TargetName = group.FormattedName;
                    // A failed capability lookup is reported through ErrorHandler, and the row is
                    // still built, with no capability.
                    try
                    {
                        outputCapability = group.OutputCapability(this.mainDocument.SystemData);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error looking up group record for id: " + group.Id, ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                    }
                }
            }
            else if (this.channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Zone)
            {
                ZoneModel zone = this.mainDocument.SystemData.Zones.GetZone(this.channelAssignment.TargetId);
                if (zone != null)
                {
                    TargetName = zone.FormattedName;
                    try
                    {
                        outputCapability = this.mainDocument.SystemData.GetZoneOutputCapability(this.channelAssignment.TargetId);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorMessage("Error looking up zone record for id: " + this.channelAssignment.TargetId, ErrorTypes.MissingData, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Non-empty only for group targets with recorded overlaps. For overlaps 3 and 7 the loop
        /// builds "Overlap with Channel 3, Channel 7, " and TrimEnd removes the trailing comma and
        /// space.
        /// </summary>
        public string ValidationMessage
        {
            get
            {
                if (TargetType == Constants.ChannelTargetTypeEnum.Group)
                    if (overlappingChannels.Count > 0)
                    {
                        string message = "Overlap with ";
                        foreach (byte overlappingChannel in overlappingChannels)
                            message += "Channel " + overlappingChannel + ", ";
                        return message.TrimEnd(',', ' ');
                    }
                return string.Empty;
            }
        }

        /// <summary>
        /// True whenever any overlap is recorded, whatever the target type. For zone targets
        /// ValidationMessage stays empty even then.
        /// </summary>
        public bool HasError
        {
            get
            {
                if (overlappingChannels.Count == 0)
                    return false;
                return true;
            }
        }

        #region Channel Data

        // MASSIVE WARNING! Half of the scene channel models in use in the scene editor use channels 1:1 _for their Master
        // Vs all the other channels in use or in the library, which use base zero!
        // So be careful if you add anything to this pile... you can trip yourself up really easily

        public byte ChannelNumber => (byte)(channelAssignment.ChannelNumber + 1);

        /// <summary>
        /// TargetIdString and ValidationMessage both depend on the target type, so they are
        /// notified here as well. TargetName is left as it was.
        /// </summary>
        public Constants.ChannelTargetTypeEnum TargetType
        {
            get => channelAssignment.TargetType;
            set
            {
                if (TargetType == value)
                    return;
                channelAssignment.TargetType = value;
                mainDocument.Dirty = true;
                RaisePropertyChanged(nameof(TargetIdString));
                RaisePropertyChanged(nameof(ValidationMessage));
                RaisePropertyChanged();
            }
        }
        public uint TargetId
        {
            get => channelAssignment.TargetId;
            set
            {
                if (TargetId == value)
                    return;
                channelAssignment.TargetId = value;
                mainDocument.Dirty = true;
                RaisePropertyChanged(nameof(TargetIdString));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each target type has its own id that this code treats as unassigned (65535 for a zone, 0
        /// for a group), and that id shows as an empty string. Any other id shows in decimal, e.g.
        /// zone 12 gives "12".
        /// </summary>
        public string TargetIdString
        {
            get
            {
                if (TargetType == Constants.ChannelTargetTypeEnum.Zone)
                    if (TargetId == 65535u)
                        return string.Empty;
                if (TargetType == Constants.ChannelTargetTypeEnum.Group)
                    if (TargetId == 0)
                        return string.Empty;
                return TargetId.ToString();
            }
        }

        /// <summary>
        /// A resolved TargetName takes precedence. Otherwise the text is built from type and id:
        /// group 4 with no name gives "Group 4", and the unassigned ids or any other target type
        /// give "Unassigned".
        /// </summary>
        public string Assignment
        {
            get
            {
                if (!string.IsNullOrEmpty(TargetName))
                    return TargetName;
                if (channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Zone)
                {
                    if (channelAssignment.TargetId == 65535u)
                        return "Unassigned";
                    return "Zone " + channelAssignment.TargetId;
                }
                else if (channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Group)
                {
                    if (channelAssignment.TargetId == 0)
                        return "Unassigned";
                    return "Group " + channelAssignment.TargetId;
                }
                return "Unassigned";
            }
        }
        public string Name
        {
            get => channelAssignment.Name;
            set
            {
                // Ordinal comparison, so a change of letter case alone counts as a change.
                if (string.Equals(Name, value, StringComparison.Ordinal))
                    return;
                channelAssignment.Name = value;
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }

        // Support methods for the WinForms control
        public SolidColorBrush MyColor
        {
            // Builds a new brush on each read from the stored RGB, with alpha fixed at 255.
            get => new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, channelAttribute.MyColor.R, channelAttribute.MyColor.G, channelAttribute.MyColor.B));
            set
            {
                if (Equals(MyColor, value))
                    return;
                // Only the red, green and blue of the brush are copied; the stored alpha is always
                // 255.
                channelAttribute.MyColor = Color.FromArgb(255, (int)value.Color.R, (int)value.Color.G, (int)value.Color.B);
                RaisePropertyChanged(nameof(WinFormColor));
                RaisePropertyChanged(nameof(ColorAsString));
                RaisePropertyChanged(nameof(ContrastColor));
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// The System.Drawing view of the same stored colour as MyColor, so a write here notifies
        /// MyColor and ContrastColor.
        /// </summary>
        public Color WinFormColor
        {
            get => channelAttribute.MyColor;
            set
            {
                if (WinFormColor == value)
                    return;
                channelAttribute.MyColor = value;
                RaisePropertyChanged(nameof(MyColor));
                RaisePropertyChanged(nameof(ContrastColor));
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }
        public SolidColorBrush ContrastColor
        {
            get
            {
                // Colours whose ScreenUtils.PerceivedBrightness is 130 or less get white text;
                // brighter ones get black.
                if (ScreenUtils.PerceivedBrightness(channelAttribute.MyColor) <= 130)
                    return System.Windows.Media.Brushes.White;
                return System.Windows.Media.Brushes.Black;
            }
        }
        /// <summary>
        /// False when no capability was resolved.
        /// </summary>
        public bool HasColor => outputCapability is { ColorSupported: true };

        /// <summary>
        /// A stored colour of (255, 128, 0) reads as "255, 128, 0".
        /// </summary>
        public string ColorAsString => channelAttribute.MyColor.R + ", " + channelAttribute.MyColor.G + ", " + channelAttribute.MyColor.B;
        public int Intensity
        {
            // Stored in thousandths, and integer division truncates. A stored 75500 reads as 75,
            // and writing 75 then returns early because the values compare equal, so 75500 is
            // kept. Writing 80 stores 80000.
            get => channelAttribute.Intensity / 1000;
            set
            {
                if (Intensity == value)
                    return;
                channelAttribute.Intensity = value * 1000;
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shade is passed through unscaled.
        /// </summary>
        public int Shade
        {
            get => channelAttribute.Shade / 1;
            set
            {
                if (Shade == value)
                    return;
                channelAttribute.Shade = value;
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }
        public bool IsShade => channelAssignment.ShadeChannel;

        public int Pan
        {
            // Stored at 50 per display unit: 1000 reads as 20, and writing -3 stores -150.
            // Truncation is toward zero, so -170 reads as -3.
            get => channelAttribute.Pan / 50;
            set
            {
                if (Pan == value)
                    return;
                channelAttribute.Pan = value * 50;
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Without pan support or a capability, ±99999999 is returned as a wide fallback bound. The
        /// other Minimum and Maximum properties below follow the same rule for their own attribute.
        /// </summary>
        public int PanMinimum
        {
            get
            {
                if (outputCapability is { PanSupported: true })
                    return outputCapability.PanRange.DisplayLow;
                return -99999999;
            }
        }

        public int PanMaximum
        {
            get
            {
                if (outputCapability is { PanSupported: true })
                    return outputCapability.PanRange.DisplayHigh;
                return 99999999;
            }
        }

        public bool HasPan => outputCapability is { PanSupported: true };

        public int Tilt
        {
            // Stored at 100 per display unit, like Zoom and Focus: 4550 reads as 45, and writing
            // 45 then keeps 4550.
            get => channelAttribute.Tilt / 100;
            set
            {
                if (Tilt == value)
                    return;
                channelAttribute.Tilt = value * 100;
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }
        public int TiltMinimum
        {
            get
            {
                if (outputCapability is { TiltSupported: true })
                    return outputCapability.TiltRange.DisplayLow;
                return -99999999;
            }
        }
        public int TiltMaximum
        {
            get
            {
                if (outputCapability is { TiltSupported: true })
                    return outputCapability.TiltRange.DisplayHigh;
                return 99999999;
            }
        }
        public bool HasTilt => outputCapability is { TiltSupported: true };

        public int Zoom
        {
            get => channelAttribute.Zoom / 100;
            set
            {
                if (Zoom == value)
                    return;
                channelAttribute.Zoom = value * 100;
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }
        public int ZoomMinimum
        {
            get
            {
                if (outputCapability is { ZoomSupported: true })
                    return outputCapability.ZoomRange.DisplayLow;
                return -99999999;
            }
        }
        public int ZoomMaximum
        {
            get
            {
                if (outputCapability is { ZoomSupported: true })
                    return outputCapability.ZoomRange.DisplayHigh;
                return 99999999;
            }
        }
        public bool HasZoom => outputCapability is { ZoomSupported: true };

        public int Focus
        {
            get => channelAttribute.Focus / 100;
            set
            {
                if (Focus == value)
                    return;
                channelAttribute.Focus = value * 100;
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }
        public int FocusMinimum
        {
            get
            {
                if (outputCapability is { FocusSupported: true })
                    return outputCapability.FocusRange.DisplayLow;
                return -99999999;
            }
        }
        public int FocusMaximum
        {
            get
            {
                if (outputCapability is { FocusSupported: true })
                    return outputCapability.FocusRange.DisplayHigh;
                return 99999999;
            }
        }
        public bool HasFocus => outputCapability is { FocusSupported: true };

        public int ColorTemp
        {
            get => channelAttribute.ColorTemp / 1;
            set
            {
                if (ColorTemp == value)
                    return;
                channelAttribute.ColorTemp = value;
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Write-only. It raises ColorTemp even when the value is unchanged, a case in which the
        /// ColorTemp setter returns without notifying.
        /// </summary>
        public int ColorTempWithEvent
        {
            set
            {
                ColorTemp = value;
                RaisePropertyChanged(nameof(ColorTemp));
            }
        }

        public int ColorTempMinimum
        {
            get
            {
                if (outputCapability is { ColorTempSupported: true })
                    return outputCapability.ColorTempRange.DisplayLow;
                return -99999999;
            }
        }
        public int ColorTempMaximum
        {
            get
            {
                if (outputCapability is { ColorTempSupported: true })
                    return outputCapability.ColorTempRange.DisplayHigh;
                return 99999999;
            }
        }
        public bool HasColorTemp => outputCapability is { ColorTempSupported: true };

        public int DeltaUV
        {
            // DeltaUV is passed through unscaled.
            get => channelAttribute.DeltaUV;
            set
            {
                if (DeltaUV == value)
                    return;
                channelAttribute.DeltaUV = value;
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }
        public int DeltaUVMinimum
        {
            get
            {
                if (outputCapability is { DeltaUVSupported: true })
                    return outputCapability.DeltaUVRange.DisplayLow;
                return -99999999;
            }
        }
        public int DeltaUVMaximum
        {
            get
            {
                if (outputCapability is { DeltaUVSupported: true })
                    return outputCapability.DeltaUVRange.DisplayHigh;
                return 99999999;
            }
        }
        public bool HasDeltaUV => outputCapability is { DeltaUVSupported: true };

        public bool Include
        {
            get => channelAttribute.Include;
            set
            {
                if (Include == value)
                    return;
                channelAttribute.Include = value;
                mainDocument.Dirty = true;
                RaisePropertyChanged();
            }
        }

        #endregion


        /// <summary>
        /// Filled by the constructor from the group or zone FormattedName. Assignment is notified
        /// because it prefers this name.
        /// </summary>
        public string TargetName
        {
            get => targetName;
            set
            {
                if (string.Equals(targetName, value, StringComparison.Ordinal))
                    return;
                targetName = value;
                RaisePropertyChanged(nameof(Assignment));
                RaisePropertyChanged();
                mainDocument.Dirty = true;
            }
        }

        /// <summary>
        /// Created on first access and reused after that; CanExecuteChangeColor always allows it.
        /// </summary>
        public ICommand ChangeColorCommand => changeColorCommand ??= new DelegateCommand(ExecuteChangeColor, CanExecuteChangeColor);

        /// <summary>
        /// Adding a channel that is already recorded changes nothing and raises no notification.
        /// </summary>
        public void AddOverlappingChannel(byte channel)
        {
            if (!overlappingChannels.Contains(channel))
            {
                overlappingChannels.Add(channel);
                RaisePropertyChanged(nameof(ValidationMessage));
                RaisePropertyChanged(nameof(HasError));
            }
        }

        /// <summary>
        /// Raises both notifications even when the list was already empty.
        /// </summary>
        public void ClearOverlapData()
        {
            overlappingChannels.Clear();
            RaisePropertyChanged(nameof(ValidationMessage));
            RaisePropertyChanged(nameof(HasError));
        }

        private bool CanExecuteChangeColor(object obj)
        {
            return true;
        }

        /// <summary>
        /// Shows the shared colour selector modally. When the selector returns no colour (withColor
        /// is false), the stored colour is left untouched.
        /// </summary>
        private void ExecuteChangeColor(object obj)
        {
            mainDocument.ColorSelector.ShowDialog();
            mainDocument.ColorSelector.Visible = false;
            if (!mainDocument.ColorSelector.withColor()) return;

            try
            {
                // Color.FromArgb throws when a component lies outside 0 to 255. Because the
                // assignment is the first step, the catch logs a warning and the old colour and
                // dirty state are left as they were.
                channelAttribute.MyColor = Color.FromArgb(Convert.ToInt32(mainDocument.ColorSelector.returnColor().red), Convert.ToInt32(mainDocument.ColorSelector.returnColor().green), Convert.ToInt32(mainDocument.ColorSelector.returnColor().blue));
                mainDocument.Dirty = true;
                RaisePropertyChanged(nameof(MyColor));
                RaisePropertyChanged(nameof(WinFormColor));
                RaisePropertyChanged(nameof(ColorAsString));
                RaisePropertyChanged(nameof(ContrastColor));
            }
            catch (Exception ex)
            {
                Log.Warn(ex, ex.Message);
            }
        }

        /// <summary>
        /// A null argument sorts after this instance (the method returns 1). Rows are otherwise
        /// ordered by ChannelNumber.
        /// </summary>
        public int CompareTo(SceneChannelViewModel obj)
        {
            if (obj == null)
                return 1;
            if (obj is SceneChannelViewModel channel)
                return ChannelNumber.CompareTo(channel.ChannelNumber);
            throw new ArgumentException("Object is not a Scene Channel Model");
        }
    }
}
