using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml;
using Core;
using GalaSoft.MvvmLight;
using PC_Config_Software.AVI;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;
using PC_Config_Software.ViewModel;

namespace PC_Config_Software.Outputs.ViewModel
{
	public class OutputViewModel : ViewModelBase, IComparable<OutputViewModel>
	{
		/// <summary>
		///     The name of the XML node for xml reading/writing
		/// </summary>
		public const string XmlNodeName = "Output";

		/// <summary>
		///     Gets the current version for reading/writing xml data file
		/// </summary>
		private const double CurrentVersion = 1;

		/// <summary>
		///     The non-mvvm model object
		/// </summary>
		private readonly Model.OutputModel model;

		/// <summary>
		///     The parent device.
		/// </summary>
		private ComponentViewModel parentDevice;

		/// <summary>
		///     The room identifier.
		/// </summary>
		private uint roomId;

		/// <summary>
		///     The default name preamble.
		/// </summary>
		private string defaultNamePreamble = string.Empty;

		/// <summary>
		///     Initializes a new instance of the <see cref="OutputViewModel" /> class.
		/// </summary>
		/// <param name="deviceModel">The parent device.</param>
		public OutputViewModel(ComponentViewModel deviceModel)
		{
			// The model must exist first, since every property below reads and writes through it.
			this.model = new Model.OutputModel();
			this.ParentDevice = deviceModel;
			// OutputCapability is set before Name. The Name setter reads DefaultName, which
			// switches on the capability's output type.
			this.OutputCapability = new OutputCapabilityViewModel();
			this.Name = string.Empty;
			// uint.MaxValue marks an unset index. SaveToXml omits it, so a reload keeps this
			// default.
			this.Index = uint.MaxValue;
			// 65535 marks no zone assignment, and SaveToXml omits it.
			this.ZoneId = Constants.ZoneNotSet;
			this.PhaseType = PhaseType.None;
			this.Threshold = 50;
			this.AvSerial = 0;
			this.Relay = RelayType.Normal;
			this.DalriRioRelay = FrescoFileUtilities.FirmwareDalriRioRelayType.Normal;
			this.DimmerCurve = DimmerCurve.NA;
			this.DalriRioDimmerCurve = FrescoFileUtilities.FirmwareDalriRioDimmerCurve.Incandescent;
			this.DimmerRateType = FrescoFileUtilities.DalriRioDimmingRateType.Normal;
			this.HighSet = 91;
			this.LowSet = 15;
			this.DualZoneOffset = FrescoFileUtilities.DalriRioDualZoneOffset.Positive0Percent;
			this.FollowPhotocellMode = FrescoFileUtilities.DalriRioFollowPhotocellMode.Disabled;
			this.NameUndefinedData = null;
			this.UndefinedData = null;
			this.AVOffString = string.Empty;
			this.AVOnString = string.Empty;
			this.AlarmInputState = DalriRioRelayStates.Closed;
			this.RelayMode = DalriRioRelayMode.Normal;
			this.RelayEndState = DalriRioRelayStates.Closed;
			this.RelayThrowDelay = RelayThrowDelay.FiftyMS;
			this.BACnetObjectInstance = 1;
			this.BACnetAttributeType = FrescoFileUtilities.FirmwareBACnetObjectType.AnalogInput;
			this.BACnetPriority = FrescoFileUtilities.BACnetPriority.Ten;
			this.BACnetWriteInterval = 0;
			this.BACnetOffType = FrescoFileUtilities.BACnetOffType.SendZero;
			this.BACnetMappedControlAttributeType = FrescoFileUtilities.BACnetMappedControlAttributeType.Intensity;
			this.BACnetControlType = FrescoFileUtilities.FirmwareBACnetControlType2.None;
			this.BACnetControlId = 0;
			this.roomId = 0;
			// This is the threshold a new output ends with, since it overrides the 50 set above.
			this.Threshold = 1;
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="OutputViewModel" /> class from a library output.
		/// </summary>
		/// <param name="deviceModel">The parent device.</param>
		/// <param name="index">The output index.</param>
		/// <param name="node">The library output.</param>
		public OutputViewModel(ComponentViewModel deviceModel, uint index, GenericLibraryOutput node)
			: this(deviceModel)
		{
			// The chained constructor has already applied the generic defaults. The values below
			// override them per output type.
			this.Index = index;
			// The capability is cloned, so editing this output's capability never alters the
			// library entry it came from.
			this.OutputCapability = node.OutputCapability.Clone();

			switch (node.OutputCapability.OutputType)
			{
				case OutputTypeEnum.Dimmer:
					this.DimmerCurve = DimmerCurve.Incandescent;
					break;
				case OutputTypeEnum.DalriRioDimmer:
					// Outputs with digital high/low trim take the full 1–100 range. Others get
					// fixed analog trim values.
					if (this.OutputCapability.DigitalHighLowSupported)
					{
						this.LowSet = 1;
						this.HighSet = 100;
					}
					else
					{
						this.LowSet = 56;
						this.HighSet = 110;
					}

					this.DalriRioDimmerCurve = FrescoFileUtilities.FirmwareDalriRioDimmerCurve.Fluorescent;
					break;
				case OutputTypeEnum.DalriRioLowVoltageDimmer:
					if (this.OutputCapability.DigitalHighLowSupported)
					{
						this.LowSet = 1;
						this.HighSet = 100;
					}
					else
					{
						this.LowSet = 15;
						this.HighSet = 91;
					}

					this.DalriRioDimmerCurve = FrescoFileUtilities.FirmwareDalriRioDimmerCurve.Fluorescent;
					break;
				case OutputTypeEnum.DalriRioRelay:
					this.DalriRioRelay = FrescoFileUtilities.FirmwareDalriRioRelayType.Normal;
					this.Threshold = 1;
					break;
				case OutputTypeEnum.Relay:
					this.Relay = RelayType.Normal;
					break;
				case OutputTypeEnum.BACnetOutput:
					this.OutputCapability.OutputType = OutputTypeEnum.BACnetOutput;
					break;
			}
		}

		public uint RoomId
		{
			get { return this.roomId; }
			set
			{
				if (this.roomId != value)
				{
					this.roomId = value;
					this.RaisePropertyChanged(() => this.RoomId);
				}
			}
		}

		/// <summary>
		///     Gets or sets the alarm input state
		/// </summary>
		public DalriRioRelayStates AlarmInputState
		{
			get { return this.model.AlarmInputState; }

			set
			{
				if (this.AlarmInputState == value)
				{
					return;
				}

				this.model.AlarmInputState = value;
				this.RaisePropertyChanged(() => this.AlarmInputState);
			}
		}

		/// <summary>
		/// Gets the name of the room.
		/// </summary>
		/// <value>
		/// The name of the room.
		/// </value>
		public string RoomName
		{
			get
			{
				// A BACnetControlId of 0 means no room is chosen.
				if (this.BACnetControlId != 0)
				{
					return RoomNumberConvert.RoomLetter(this.BACnetControlId);
				}
				else return "Select Room";
			}
		}

		/// <summary>
		///     BACnet Mapped Control Attribute Type
		/// </summary>
		public FrescoFileUtilities.BACnetMappedControlAttributeType BACnetMappedControlAttributeType
		{
			get
			{
				return this.model.BACnetMappedControlAttributeType;
			}

			set
			{
				if (this.model.BACnetMappedControlAttributeType == value)
				{
					return;
				}

				// An enum value that is not defined, for example an out-of-range cast integer, is
				// stored as Intensity.
				if (Enum.IsDefined(typeof(FrescoFileUtilities.BACnetMappedControlAttributeType), value))
				{
					this.model.BACnetMappedControlAttributeType = value;
				}
				else
				{
					this.model.BACnetMappedControlAttributeType = FrescoFileUtilities.BACnetMappedControlAttributeType.Intensity;
				}

				// The control type is coerced before the threshold and list notifications, so
				// bindings read a control type valid for the new mapped type.
				this.SetControlType();

				// A threshold applies only when the BACnet object is binary (input, output or
				// value) and the mapped attribute is Intensity or Shade. Every other combination
				// turns it off.
				if (this.BACnetAttributeType == FrescoFileUtilities.FirmwareBACnetObjectType.BinaryInput
					|| this.BACnetAttributeType == FrescoFileUtilities.FirmwareBACnetObjectType.BinaryOutput
					|| this.BACnetAttributeType == FrescoFileUtilities.FirmwareBACnetObjectType.BinaryValue)
				{
					if (value == FrescoFileUtilities.BACnetMappedControlAttributeType.Intensity
						|| value == FrescoFileUtilities.BACnetMappedControlAttributeType.Shade)
					{
						this.OutputCapability.ThresholdSupported = true;
					}
					else
					{
						this.OutputCapability.ThresholdSupported = false;
					}
				}
				else
				{
					this.OutputCapability.ThresholdSupported = false;
				}

				this.RaisePropertyChanged(() => this.OutputCapability);
				this.RaisePropertyChanged("HasThresholds");
				this.RaisePropertyChanged("ThresholdSupported");
				this.RaisePropertyChanged(() => this.BACnetMappedControlAttributeType);
				this.RaisePropertyChanged(() => this.ValidControlType);
			}
		}

		/// <summary>
		///     Gets or sets the relay mode
		///     <see cref="DalriRioRelayMode" />
		/// </summary>
		public DalriRioRelayMode RelayMode
		{
			get { return this.model.RelayMode; }

			set
			{
				if (this.RelayMode == value)
				{
					return;
				}

				this.model.RelayMode = value;
				this.RaisePropertyChanged(() => this.RelayMode);
			}
		}

		/// <summary>
		///     Gets or sets the relay end state
		///     <see cref="DalriRioRelayStates" />
		/// </summary>
		public DalriRioRelayStates RelayEndState
		{
			get { return this.model.RelayEndState; }
			set
			{
				if (this.RelayEndState == value)
				{
					return;
				}

				this.model.RelayEndState = value;
				this.RaisePropertyChanged(() => this.RelayEndState);
			}
		}

		/// <summary>
		///     Gets or sets the relay throw delay
		///     <see cref="RelayThrowDelay" />
		/// </summary>
		public RelayThrowDelay RelayThrowDelay
		{
			get { return this.model.RelayThrowDelay; }

			set
			{
				if (this.RelayThrowDelay == value)
				{
					return;
				}

				this.model.RelayThrowDelay = value;
				this.RaisePropertyChanged(() => this.RelayThrowDelay);
			}
		}

		/// <summary>
		///     Gets or sets the default name preamble.
		/// </summary>
		/// <value>
		///     The default name preamble.
		/// </value>
		public string DefaultNamePreamble
		{
			get { return this.defaultNamePreamble; }

			set
			{
				if (string.Equals(this.defaultNamePreamble, value, StringComparison.Ordinal))
				{
					return;
				}

				this.defaultNamePreamble = value;
				this.RaisePropertyChanged(() => this.DefaultNamePreamble);
			}
		}

		/// <summary>
		///     Gets the default name.
		/// </summary>
		/// <value>
		///     The default name.
		/// </value>
		public string DefaultName
		{
			get
			{
				if (this.OutputCapability != null)
				{
					switch (this.OutputCapability.OutputType)
					{
						case OutputTypeEnum.BACnetOutput:
							return "BACnet Output";
						case OutputTypeEnum.Dimmer:
							return "Dimmer " + this.Index;
						case OutputTypeEnum.DMX:
							return "DMX " + this.Index;
						case OutputTypeEnum.DalriRioDimmer:
							return "Output " + this.Index;
						case OutputTypeEnum.DalriRioLowVoltageDimmer:
							// dalriRio output types assume the parent is an DalriRioDeviceModel. A
							// non-zero relay position takes precedence over the output index in
							// the name.
							if (((DalriRioDeviceModel)this.ParentDevice).RelayPosition != 0)
							{
								return "Dimmer " + ((DalriRioDeviceModel)this.ParentDevice).RelayPosition;
							}

							return "Dimmer " + this.Index;
						case OutputTypeEnum.DalriRioRelay:
							if (((DalriRioDeviceModel)this.ParentDevice).RelayPosition != 0)
							{
								return "Relay " + ((DalriRioDeviceModel)this.ParentDevice).RelayPosition;
							}
							else
							{
								return "Relay " + this.Index;
							}
						case OutputTypeEnum.Relay:
							return "Relay " + this.Index;
						case OutputTypeEnum.AviOutput:
							return "Output " + this.Index;
						case OutputTypeEnum.ShadeOutput:
							return "Shade " + this.Index;
					}
				}

				return "Output " + this.Index;
			}
		}

		/// <summary>
		///     Gets the name of a formatted string that is displayed in the list box to indicate node selection. Ex: (1.1.1.1)
		///     Output 1
		/// </summary>
		/// <value>
		///     The name of the formatted.
		/// </value>
		public string FormattedName
		{
			get { return "(" + this.Number + ") " + this.Name; }
		}

		/// <summary>
		///     Gets or sets up to 8 unsigned integers of user configurable name.
		/// </summary>
		/// <value>
		///     The configurable name.
		/// </value>
		public string Name
		{
			get
			{
				// An empty stored name means "use the default". This lets the shown name follow
				// Index, type and relay position until the user types a custom name.
				if (string.IsNullOrEmpty(this.model.Name))
				{
					return this.DefaultName;
				}

				return this.model.Name;
			}

			set
			{
				// The comparison is against the effective name. Assigning the default name while
				// no custom name is set is therefore a no-op.
				if (string.Equals(this.Name, value, StringComparison.Ordinal))
				{
					return;
				}

				if (value == null)
				{
					this.model.Name = string.Empty;
				}
				else if (value.Equals(this.DefaultName))
				{
					this.model.Name = string.Empty;
				}
				else
				{
					this.model.Name = value;
				}

				this.RaisePropertyChanged(() => this.Name);
				this.RaisePropertyChanged(() => this.FormattedName);
			}
		}

		/// <summary>
		///     Gets or sets the name undefined data.
		/// </summary>
		/// <value>
		///     The name undefined data.
		/// </value>
		public byte[] NameUndefinedData
		{
			get { return this.model.NameUndefinedData; }

			set
			{
				if (Equals(this.NameUndefinedData, value))
				{
					return;
				}

				this.model.NameUndefinedData = value;
				this.RaisePropertyChanged(() => this.NameUndefinedData);
			}
		}

		/// <summary>
		///     Gets or sets the undefined data.
		/// </summary>
		/// <value>
		///     The undefined data.
		/// </value>
		public byte[] UndefinedData
		{
			get { return this.model.UndefinedData; }

			set
			{
				if (Equals(this.UndefinedData, value))
				{
					return;
				}

				this.model.UndefinedData = value;
				this.RaisePropertyChanged(() => this.UndefinedData);
			}
		}

		/// <summary>
		///     Gets or sets the av on string.
		/// </summary>
		/// <value>
		///     The av on string.
		/// </value>
		public string AVOnString
		{
			get { return this.model.AVOnString; }

			set
			{
				if (string.Equals(this.AVOnString, value, StringComparison.Ordinal))
				{
					return;
				}

				if (this.model.AVOnString != value)
				{
					this.model.AVOnString = value;
					this.RaisePropertyChanged(() => this.AVOnString);
				}

				// Pre, post and start type are all derived from the on string, so they are
				// notified whenever the on string changes.
				this.RaisePropertyChanged(() => this.AVPreString);
				this.RaisePropertyChanged(() => this.AVPostString);
				this.RaisePropertyChanged(() => this.AVStartStringType);
			}
		}

		/// <summary>
		///     Gets or sets the av off string.
		/// </summary>
		/// <value>
		///     The av off string.
		/// </value>
		public string AVOffString
		{
			get { return this.model.AVOffString; }

			set
			{
				if (string.Equals(this.AVOffString, value, StringComparison.Ordinal))
				{
					return;
				}

				if (this.model.AVOffString != value)
				{
					this.model.AVOffString = value;
					this.RaisePropertyChanged(() => this.AVOffString);
				}
			}
		}

		/// <summary>
		///     Gets or sets the av pre string.
		/// </summary>
		/// <value>
		///     The av pre string.
		/// </value>
		public string AVPreString
		{
			get
			{
				// AV on string is split around the first "%u" marker. For "VOL %u DB" the pre
				// string is "VOL " and the post string is " DB". Without a marker, the whole
				// string is the pre string.
				var trackPos = this.AVOnString.IndexOf("%u");
				if (trackPos == -1)
				{
					return this.AVOnString;
				}

				return this.AVOnString.Substring(0, trackPos);
			}

			set
			{
				if (string.Equals(this.AVPreString, value, StringComparison.Ordinal))
				{
					return;
				}

				var trackPos = this.AVOnString.IndexOf("%u");
				if (trackPos == -1)
				{
					// if the %u string doesn't exist just update the av onstring and put the %u on the end of the string
					this.AVOnString = value + "%u";
					this.RaisePropertyChanged(() => this.AVPreString);
				}
				else
				{
					// handle the case where they are editing the start after they have highlighted within the text
					string tempOnString = value;
					// The marker and everything after it are kept, and only the text before the
					// first marker is replaced.
					tempOnString += this.AVOnString.Substring(trackPos);
					this.AVOnString = tempOnString;
					this.RaisePropertyChanged(() => this.AVPreString);
				}
			}
		}

		/// <summary>
		///     Gets or sets the av post string.
		/// </summary>
		/// <value>
		///     The av post string.
		/// </value>
		public string AVPostString
		{
			get
			{
				var trackPos = this.AVOnString.IndexOf("%u");
				if (trackPos == -1)
				{
					return string.Empty;
				}

				// The + 2 skips the two characters of "%u". For "VOL %u DB" this returns " DB".
				return this.AVOnString.Substring(trackPos + 2);
			}

			set
			{
				if (string.Equals(this.AVPostString, value, StringComparison.Ordinal))
				{
					return;
				}

				// check the onstring, if the string isn't there then place it at the end
				var trackPos = this.AVOnString.IndexOf("%u");
				if (trackPos == -1)
				{
					// if the %u string doesn't exist just update the av onstring and put the %u on the end of the string
					this.AVOnString = this.AVOnString + "%u" + value;
					this.RaisePropertyChanged(() => this.AVPostString);
				}
				else
				{
					// handle the case where they are editing the start after they have highlighted within the text
					this.AVOnString = this.AVOnString.Substring(0, trackPos + 2) + value;
					this.RaisePropertyChanged(() => this.AVPostString);
				}
			}
		}

		/// <summary>
		///     Gets or sets the av start string type.
		/// </summary>
		/// <value>
		///     The av start string type.
		/// </value>
		public AVStartStringTypes AVStartStringType
		{
			get
			{
				// Tracking is detected purely by the presence of "%u" in the on string. No
				// separate flag is stored.
				if (this.AVOnString.Contains("%u"))
				{
					return AVStartStringTypes.Tracking;
				}

				return AVStartStringTypes.OnOff;
			}

			set
			{
				if (this.AVStartStringType == value)
				{
					return;
				}

				if (value == AVStartStringTypes.OnOff)
				{
					// Switching to OnOff removes only the first "%u" marker.
					var trackPos = this.AVOnString.IndexOf("%u");
					this.AVOnString = this.AVOnString.Remove(trackPos, 2);
				}
				else if (value == AVStartStringTypes.Tracking)
				{
					if (this.AVOnString.IndexOf("%u") == -1)
					{
						this.AVOnString += "%u";
					}

					// Switching to Tracking always clears the AV off string.
					this.AVOffString = string.Empty;
				}

				this.RaisePropertyChanged(() => this.AVStartStringType);
			}
		}

		/// <summary>
		///     Gets the type of the device.
		/// </summary>
		/// <value>
		///     The type of the device.
		/// </value>
		public string DeviceType
		{
			get { return this.parentDevice.DeviceName; }
		}

		/// <summary>
		///     Gets the name of the device.
		/// </summary>
		/// <value>
		///     The name of the device.
		/// </value>
		public string DeviceName
		{
			get { return this.parentDevice.Name; }
		}

		/// <summary>
		///     Gets or sets the <see cref="ComponentViewModel" />.
		/// </summary>
		/// <value>
		///     The <see cref="ComponentViewModel" />.
		/// </value>
		public ComponentViewModel ParentDevice
		{
			get
			{
				return this.parentDevice;
			}

			set
			{
				if (Equals(this.parentDevice, value))
				{
					return;
				}

				this.parentDevice = value;

				this.RaisePropertyChanged(() => this.DefaultName);
				this.RaisePropertyChanged(() => this.Name);
				this.RaisePropertyChanged(() => this.FormattedName);
				this.RaisePropertyChanged(() => this.DeviceType);
				this.RaisePropertyChanged(() => this.DeviceName);
				this.RaisePropertyChanged(() => this.NetworkId);
				this.RaisePropertyChanged(() => this.HotelNumber);

				this.RaisePropertyChanged(() => this.ControllerId);
				this.RaisePropertyChanged(() => this.Bus);
				this.RaisePropertyChanged(() => this.DeviceId);

				this.RaisePropertyChanged(() => this.Number);
				this.RaisePropertyChanged(() => this.RelayPosition);
				this.RaisePropertyChanged(() => this.ParentDevice);

				// The handler is removed before it is added, so this parent never calls it twice.
				this.ParentDevice.PropertyChanged -= this.ParentDevice_PropertyChanged;
				this.ParentDevice.PropertyChanged += this.ParentDevice_PropertyChanged;
			}
		}

		/// <summary>
		///     Gets the network id.
		/// </summary>
		/// <value>
		///     The network id.
		/// </value>
		public byte NetworkId
		{
			get { return this.parentDevice.NetworkId; }
		}

		/// <summary>
		///     Gets the controller id.
		/// </summary>
		/// <value>
		///     The controller id.
		/// </value>
		public byte ControllerId
		{
			get { return this.parentDevice.ControllerId; }
		}

		/// <summary>
		///     Gets the bus.
		/// </summary>
		/// <value>
		///     The bus.
		/// </value>
		public BusTypes Bus
		{
			get { return this.parentDevice.Bus; }
		}

		/// <summary>
		///     Gets the device id.
		/// </summary>
		/// <value>
		///     The device id.
		/// </value>
		public int DeviceId
		{
			get { return this.parentDevice.DeviceId; }
		}

		/// <summary>
		///     Gets or sets the output capability.
		/// </summary>
		/// <value>
		///     The output capability.
		/// </value>
		public OutputCapabilityViewModel OutputCapability
		{
			get { return this.model.OutputCapability; }
			set
			{
				if (Equals(this.OutputCapability, value))
				{
					return;
				}

				this.model.OutputCapability = value;
				this.RaisePropertyChanged(() => this.DefaultName);
				this.RaisePropertyChanged(() => this.Name);
				this.RaisePropertyChanged(() => this.FormattedName);
				this.RaisePropertyChanged(() => this.OutputCapability);
			}
		}

		/// <summary>
		/// Gets or sets the ouput type.
		/// </summary>
		/// <value>
		/// The ouput type.
		/// </value>
		public OutputTypeEnum OutputType
		{
			get { return this.model.OutputCapability.OutputType; }
			set
			{
				if (this.OutputType == value)
				{
					return;
				}
				this.model.OutputCapability.OutputType = value;
				this.RaisePropertyChanged(() => this.OutputType);
			}
		}

		/// <summary>
		///     Gets or sets the index.
		/// </summary>
		/// <value>
		///     The index.
		/// </value>
		public uint Index
		{
			get { return this.model.Index; }

			set
			{
				if (this.Index == value)
				{
					return;
				}

				this.model.Index = value;
				this.RaisePropertyChanged(() => this.DefaultName);
				this.RaisePropertyChanged(() => this.Name);
				this.RaisePropertyChanged(() => this.FormattedName);
				this.RaisePropertyChanged(() => this.Number);
				this.RaisePropertyChanged(() => this.Index);
			}
		}

		/// <summary>
		///     Gets or sets the light zone assignment
		/// </summary>
		public uint ZoneId
		{
			get { return this.model.ZoneId; }

			set
			{
				if (this.model.ZoneId != value)
				{
					this.model.ZoneId = value;
					this.RaisePropertyChanged(() => this.ZoneId);
				}
			}
		}

		/// <summary>
		///     Gets or sets the relay.
		/// </summary>
		/// <value>
		///     The relay.
		/// </value>
		public RelayType Relay
		{
			get { return this.model.RelayType; }
			set
			{
				if (this.Relay == value)
				{
					return;
				}

				this.model.RelayType = value;
				this.RaisePropertyChanged(() => this.Relay);
			}
		}

		/// <summary>
		///     Gets or sets the dalriRioRelayType.
		/// </summary>
		/// <value>
		///     The dalriRioRelayType.
		/// </value>
		public FrescoFileUtilities.FirmwareDalriRioRelayType DalriRioRelay
		{
			get
			{
				return this.model.DalriRioRelayType;
			}
			set
			{
				if (this.DalriRioRelay == value)
				{
					return;
				}
				this.model.DalriRioRelayType = value;
				this.RaisePropertyChanged(() => this.DalriRioRelay);
			}
		}

		/// <summary>
		///     Gets or sets the dimmer curve.
		/// </summary>
		/// <value>
		///     The dimmer curve.
		/// </value>
		public DimmerCurve DimmerCurve
		{
			get { return this.model.DimmerCurve; }

			set
			{
				if (this.DimmerCurve == value)
				{
					return;
				}

				this.model.DimmerCurve = value;
				this.RaisePropertyChanged(() => this.DimmerCurve);
			}
		}

		/// <summary>
		/// Gets or sets the dimmer rate type.
		/// </summary>
		/// <value>
		/// The dimmer rate type.
		/// </value>
		public FrescoFileUtilities.DalriRioDimmingRateType DimmerRateType
		{
			get { return this.model.DimmingRateType; }

			set
			{
				if (this.DimmerRateType == value)
				{
					return;
				}

				this.model.DimmingRateType = value;
				this.RaisePropertyChanged(() => this.DimmerRateType);
			}
		}
		
		public FrescoFileUtilities.DalriRioDualZoneOffset DualZoneOffset
		{
			get { return this.model.DualZoneOffset; }

			set
			{
				if (this.DualZoneOffset == value)
				{
					return;
				}

				this.model.DualZoneOffset = value;
				this.RaisePropertyChanged(() => this.DualZoneOffset);
			}
		}
		
		public FrescoFileUtilities.DalriRioFollowPhotocellMode FollowPhotocellMode
		{
			get { return this.model.FollowPhotocellMode; }

			set
			{
				if (this.FollowPhotocellMode == value)
				{
					return;
				}

				this.model.FollowPhotocellMode = value;
				this.RaisePropertyChanged(() => this.FollowPhotocellMode);
			}
		}

		/// <summary>
		///     Gets or sets the dalriRioDimmerCurve.
		/// </summary>
		/// <value>
		///     The dimmer curve.
		/// </value>
		public FrescoFileUtilities.FirmwareDalriRioDimmerCurve DalriRioDimmerCurve
		{
			get
			{
				return this.model.DalriRioDimmerCurve;
			}
			set
			{
				if (this.DalriRioDimmerCurve == value)
				{
					return;
				}

				this.model.DalriRioDimmerCurve = value;
				this.RaisePropertyChanged(() => this.DalriRioDimmerCurve);
			}
		}

		/// <summary>
		///     Gets or sets the phase type.
		/// </summary>
		/// <value>
		///     The phase type.
		/// </value>
		public PhaseType PhaseType
		{
			get { return this.model.PhaseType; }

			set
			{
				if (this.PhaseType == value)
				{
					return;
				}

				this.model.PhaseType = value;
				this.RaisePropertyChanged(() => this.PhaseType);
			}
		}

		/// <summary>
		///     Gets or sets the threshold.
		/// </summary>
		/// <value>
		///     The threshold.
		/// </value>
		public int Threshold
		{
			get { return this.model.Threshold; }

			set
			{
				if (this.Threshold == value)
				{
					return;
				}

				this.model.Threshold = value;
				this.RaisePropertyChanged(() => this.Threshold);
			}
		}

		/// <summary>
		///     Gets or sets the av serial.
		/// </summary>
		/// <value>
		///     The av serial.
		/// </value>
		public uint AvSerial
		{
			get { return this.model.Avserial; }

			set
			{
				if (this.AvSerial == value)
				{
					return;
				}

				this.model.Avserial = value;
				this.RaisePropertyChanged(() => this.AvSerial);
			}
		}

		/// <summary>
		///     Gets or sets the high set.
		/// </summary>
		/// <value>
		///     The high set.
		/// </value>
		public int HighSet
		{
			get { return this.model.DimmerHighSet; }

			set
			{
				if (this.HighSet == value)
				{
					return;
				}

				this.model.DimmerHighSet = value;
				this.RaisePropertyChanged(() => this.HighSet);
			}
		}

		/// <summary>
		///     Gets or sets the low set.
		/// </summary>
		/// <value>
		///     The low set.
		/// </value>
		public int LowSet
		{
			get { return this.model.DimmerLowSet; }

			set
			{
				if (this.LowSet == value)
				{
					return;
				}

				this.model.DimmerLowSet = value;
				this.RaisePropertyChanged(() => this.LowSet);
			}
		}

		/// <summary>
		///     This remains for easy of use when we don't want to be concerned with what device we are on. This is mostly used for
		///     XML documents.
		/// </summary>
		public HotelNumber Number
		{
			get
			{
				// Controller outputs are addressed as network.controller.index, and all other
				// outputs as network.controller.device.index.
				if (Constants.IsController(this.parentDevice.HardwareType))
				{
					return new HotelNumber(this.parentDevice.NetworkId, this.parentDevice.ControllerId, (int)this.Index);
				}
				else
				{
					return new HotelNumber(this.parentDevice.NetworkId, this.parentDevice.ControllerId, this.parentDevice.DeviceId, (int)this.Index);
				}
			}
		}

		/// <summary>
		///     Gets the hotel number as network, controller and device id.
		/// </summary>
		/// <value>
		///     The hotel number.
		/// </value>
		public virtual string HotelNumber
		{
			get { return this.NetworkId + "." + this.ControllerId + "." + this.DeviceId; }
		}

		public int RelayPosition
		{
			// The relay position is 0 for a missing parent or any parent that is not an dalriRio
			// device.
			get { return this.ParentDevice != null && this.ParentDevice.HardwareType == HardwareNodeType.DalriRioDevice ? ((DalriRioDeviceModel)this.ParentDevice).RelayPosition : 0; }
		}

		/// <summary>
		///     BACnet Object Instance
		/// </summary>
		public uint BACnetObjectInstance
		{
			get { return this.model.BACnetObjectInstance; }

			set
			{
				if (this.BACnetObjectInstance == value)
				{
					return;
				}

				this.model.BACnetObjectInstance = value;
				this.RaisePropertyChanged(() => this.BACnetObjectInstance);
			}
		}
		
		/// <summary>
		///     Off Behavior
		///     <see cref="BACnetOffType" />
		/// </summary>
		public FrescoFileUtilities.BACnetOffType BACnetOffType
		{
			get { return this.model.BACnetOffType; }

			set
			{
				if (this.BACnetOffType == value)
				{
					return;
				}

				this.model.BACnetOffType = value;
				this.RaisePropertyChanged(() => this.BACnetOffType);
			}
		}

		/// <summary>
		///     BACnet Control Type
		///     <see cref="FrescoFileUtilities.FirmwareBACnetControlType2" />
		/// </summary>
		public FrescoFileUtilities.FirmwareBACnetControlType2 BACnetControlType
		{
			get { return this.model.BACnetControlType; }

			set
			{
				if (this.BACnetControlType == value)
				{
					return;
				}

				this.model.BACnetControlType = value;
				this.RaisePropertyChanged(() => this.BACnetControlType);
				this.RaisePropertyChanged(() => this.ScriptControllerId);
				this.RaisePropertyChanged(() => this.ValidControlType);
			}
		}

		/// <summary>
		///     The BACnet Network and Controller Id combined (mapped).
		/// </summary>
		public uint BACnetControlId
		{
			get { return this.model.BACnetControlId; }

			set
			{
				if (this.BACnetControlId == value)
				{
					return;
				}

				this.model.BACnetControlId = value;
				this.RaisePropertyChanged(() => this.BACnetControlId);
				this.RaisePropertyChanged(() => this.BACnetNetworkId);
				this.RaisePropertyChanged(() => this.BACnetControllerId);
				this.RaisePropertyChanged(() => this.ScriptNumber);
				this.RaisePropertyChanged(() => this.ScriptControllerId);
				this.RaisePropertyChanged(() => this.RoomName);
			}
		}

		/// <summary>
		/// Gets the BACnet network identifier.
		/// </summary>
		/// <value>
		/// The BACnet network identifier.
		/// </value>
		public byte BACnetNetworkId
		{
			// BACnetControlId packs three fields into one uint. Bits 31–24 hold the network, bits
			// 23–16 the controller and bits 15–0 the script number. For example, network 2,
			// controller 5 and script 300 give 0x0205012C, which is 33882412.
			get { return (byte)(this.BACnetControlId >> 24); }
		}

		/// <summary>
		/// Gets the BACnet controller identifier.
		/// </summary>
		/// <value>
		/// The BACnet controller identifier.
		/// </value>
		public byte BACnetControllerId
		{
			// The controller byte is bits 23–16 of BACnetControlId. For 0x0205012C this is 0x05,
			// which is 5.
			get { return (byte)((this.BACnetControlId >> 16) & 0xff); }
		}

		/// <summary>
		///     Script number. Gets or sets the ScriptControllerId.
		/// </summary>
		public string ScriptControllerId
		{
			get
			{
				// When the control type is not Script, this always reads "0.0", even if
				// BACnetControlId holds non-zero upper bytes.
				if (this.BACnetControlType != FrescoFileUtilities.FirmwareBACnetControlType2.Script)
				{
					return "0.0";
				}

				return string.Format("{0}.{1}", this.BACnetNetworkId, this.BACnetControllerId);
			}

			set
			{
				if (string.Equals(this.ScriptControllerId, value, StringComparison.Ordinal))
				{
					return;
				}

				if (value != null)
				{
					var split = value.Split('.');
					if (split.Length > 1)
					{
						// The text is "network.controller", for example "2.5". Convert.ToByte
						// throws on a non-number or on a value above 255. A string with no dot
						// leaves BACnetControlId unchanged, but the change notification is still
						// raised.
						var scriptNetId = Convert.ToByte(split[0]);
						uint scriptCtlrId = Convert.ToByte(split[1]);
						uint id = (scriptNetId & 0xffu) << 24;
						id += (scriptCtlrId & 0xff) << 16;
						// The current script number is carried over, so editing the network or
						// controller never loses the low 16 bits.
						id += this.ScriptNumber;
						this.BACnetControlId = id;
					}
				}

				this.RaisePropertyChanged(() => this.ScriptControllerId);
			}
		}

		/// <summary>
		///     Script number. Gets or sets the ScriptNumber.
		/// </summary>
		public uint ScriptNumber
		{
			// The script number is the low 16 bits of BACnetControlId, so it ranges from 0 to
			// 65535. For 0x0205012C it is 0x012C, which is 300.
			get { return this.BACnetControlId & 0xffff; }

			set
			{
				if (this.ScriptNumber == value)
				{
					return;
				}

				// This keeps the network and controller bytes and replaces only the low 16 bits. A
				// value above 0xFFFF is added into the upper bytes and changes the controller id,
				// so callers are expected to pass at most 65535.
				var temp = this.BACnetControlId & 0xffff0000;
				this.BACnetControlId = temp + value;
				this.RaisePropertyChanged(() => this.ScriptNumber);
			}
		}

		/// <summary>
		///     Gets or sets the BACnet attribute type.
		/// </summary>
		/// <value>
		///     The BACnet attribute type.
		/// </value>
		public FrescoFileUtilities.FirmwareBACnetObjectType BACnetAttributeType
		{
			get { return this.model.BACnetAttributeType; }

			set
			{
				if (this.BACnetAttributeType == value)
				{
					return;
				}

				this.model.BACnetAttributeType = value;

				// For BACnet outputs only, a binary object type enables the threshold regardless
				// of the mapped attribute type. Other output types leave the capability untouched.
				if (this.OutputCapability?.OutputType == OutputTypeEnum.BACnetOutput)
				{
					if (value == FrescoFileUtilities.FirmwareBACnetObjectType.BinaryInput
						|| value == FrescoFileUtilities.FirmwareBACnetObjectType.BinaryOutput
						|| value == FrescoFileUtilities.FirmwareBACnetObjectType.BinaryValue)
					{
						this.OutputCapability.ThresholdSupported = true;
					}
					else
					{
						this.OutputCapability.ThresholdSupported = false;
					}

					this.RaisePropertyChanged(() => this.OutputCapability);
				}
				this.RaisePropertyChanged(() => this.BACnetAttributeType);
			}
		}

		/// <summary>
		///     Gets or sets the BACnet priority.
		/// </summary>
		/// <value>
		///     The BACnet priority.
		/// </value>
		public FrescoFileUtilities.BACnetPriority BACnetPriority
		{
			get { return this.model.BACnetPriority; }

			set
			{
				if (this.BACnetPriority == value)
				{
					return;
				}

				this.model.BACnetPriority = value;
				this.RaisePropertyChanged(() => this.BACnetPriority);
			}
		}

		/// <summary>
		///     BACnet Write Interval
		/// </summary>
		public byte BACnetWriteInterval
		{
			get { return this.model.BACnetWriteInterval; }

			set
			{
				if (this.BACnetWriteInterval == value)
				{
					return;
				}

				this.model.BACnetWriteInterval = value;
				this.RaisePropertyChanged("BACnetWriteIntervalPriority");
				// "BACnetWriteIntervalPriority" is raised by name alongside the write interval.
				this.RaisePropertyChanged(() => this.BACnetWriteInterval);
			}
		}

		/// <summary>
		///     Gets a list of valid control type.
		/// </summary>
		/// <value>
		///     Valid control type.
		/// </value>
		public IEnumerable<KeyValuePair<FrescoFileUtilities.FirmwareBACnetControlType2, string>> ValidControlType
		{
			get
			{
				// Reading this list runs SetControlType, so a binding that reads it can change
				// BACnetControlType.
				this.SetControlType();
				return this.GetControlType().Select(x => new KeyValuePair<FrescoFileUtilities.FirmwareBACnetControlType2, string>(x, x.GetDescription()));
			}
		}
		
		/// <summary>
		///     Determines whether the specified <see cref="object" />, is equal to this instance.
		/// </summary>
		/// <param name="value">The <see cref="object" /> to compare with this instance.</param>
		/// <returns>
		///     <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public virtual bool IsEqual(object value)
		{
			if (value == null)
			{
				return false;
			}

			if (value.GetType() != this.GetType())
			{
				return false;
			}

			var other = (OutputViewModel)value;

			// Parent devices are compared by reference, so equal outputs must belong to the same
			// device object.
			if (this.ParentDevice != other.ParentDevice)
			{
				return false;
			}

			if (!this.OutputCapability.IsEqual(other.OutputCapability))
			{
				return false;
			}

			if (this.ZoneId != other.ZoneId)
			{
				return false;
			}

			if (this.OutputType != other.OutputType)
			{
				return false;
			}

			if (!this.PhaseType.Equals(other.PhaseType))
			{
				return false;
			}

			if (this.Index != other.Index)
			{
				return false;
			}

			if (this.Threshold != other.Threshold)
			{
				return false;
			}

			if (this.AVOnString != other.AVOnString)
			{
				return false;
			}
			
			if (this.AVOffString != other.AVOffString)
			{
				return false;
			}

			if (this.AvSerial != other.AvSerial)
			{
				return false;
			}

			if (!this.Relay.Equals(other.Relay))
			{
				return false;
			}
			
			if (!this.DalriRioRelay.Equals(other.DalriRioRelay))
			{
				return false;
			}

			if (!this.DimmerCurve.Equals(other.DimmerCurve))
			{
				return false;
			}

			if (!this.DalriRioDimmerCurve.Equals(other.DalriRioDimmerCurve))
			{
				return false;
			}

			if (this.AlarmInputState != other.AlarmInputState)
			{
				return false;
			}

			if (this.RelayMode != other.RelayMode)
			{
				return false;
			}
			
			if (this.RelayEndState != other.RelayEndState)
			{
				return false;
			}

			if (this.RelayThrowDelay != other.RelayThrowDelay)
			{
				return false;
			}

			if (this.BACnetMappedControlAttributeType != other.BACnetMappedControlAttributeType)
			{
				return false;
			}

			if (this.BACnetAttributeType != other.BACnetAttributeType)
			{
				return false;
			}

			if (this.BACnetObjectInstance != other.BACnetObjectInstance)
			{
				return false;
			}

			if (this.BACnetAttributeType != other.BACnetAttributeType)
			{
				return false;
			}

			if (this.BACnetOffType != other.BACnetOffType)
			{
				return false;
			}

			if (this.BACnetControlType != other.BACnetControlType)
			{
				return false;
			}

			if (this.BACnetControlId != other.BACnetControlId)
			{
				return false;
			}

			if (this.RoomId != other.RoomId)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		///     Saves to XML.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public virtual void SaveToXml(XmlWriter writer)
		{
			writer.WriteStartElement(XmlNodeName);

			writer.WriteAttributeString("Version", Convert.ToString(CurrentVersion));

			if (this.Name != null)
			{
				// Name never returns null here, because it falls back to DefaultName. So the
				// attribute is always written, with trailing and leading NUL characters stripped.
				writer.WriteAttributeString("Name", this.Name.Trim(new[] {
										'\0'
									}));
			}

			if (this.NameUndefinedData != null)
			{
				writer.WriteAttributeString("NameUndefinedData", Convert.ToBase64String(this.NameUndefinedData));
			}

			// Defaulted values are left out of the file. On load the constructor defaults stand in
			// for any missing attribute.
			if (this.ZoneId != Constants.ZoneNotSet)
			{
				writer.WriteAttributeString("ZoneId", this.ZoneId.ToString());
			}

			if (this.OutputType == OutputTypeEnum.Dimmer)
			{
				writer.WriteAttributeString("PhaseType", this.PhaseType.ToString());
			}

			// -1 is treated as an unset value for Threshold, LowSet and HighSet, and such values
			// are not written.
			if (this.Threshold != -1)
			{
				writer.WriteAttributeString("Threshold", this.Threshold.ToString());
			}

			writer.WriteAttributeString("ControlAttributeType", this.BACnetMappedControlAttributeType.ToString());

			if (this.AvSerial != 0)
			{
				writer.WriteAttributeString("AVSerial", this.AvSerial.ToString());
			}

			if (this.LowSet != -1)
			{
				writer.WriteAttributeString("LowSet", this.LowSet.ToString());
			}

			if (this.HighSet != -1)
			{
				writer.WriteAttributeString("HighSet", this.HighSet.ToString());
			}

			// don't write the index if it's defaulted
			if (this.Index != uint.MaxValue)
			{
				writer.WriteAttributeString("Index", this.Index.ToString());
			}

			if (this.OutputType == OutputTypeEnum.Relay)
			{
				writer.WriteAttributeString("RelayType", this.Relay.ToString());
			}

			if (this.OutputType == OutputTypeEnum.DalriRioRelay)
			{
				writer.WriteAttributeString("DalriRioRelayType", this.DalriRioRelay.ToString());
			}

			// DimmerCurve.NA is the constructor default for non-dimmers and is not written.
			if (this.DimmerCurve != DimmerCurve.NA)
			{
				writer.WriteAttributeString("DimmerCurve", this.DimmerCurve.ToString());
			}

			if (this.OutputCapability.DimmingRateSupported)
			{
				writer.WriteAttributeString("DimmerRateType", this.DimmerRateType.ToString());
			}
			
			if (this.OutputCapability.PhotocellDualZoneOffsetSupported)
			{
				writer.WriteAttributeString("DualZoneOffset", this.DualZoneOffset.ToString());
			}
			
			if (this.OutputCapability.PhotocellFollowModeSupported)
			{
				writer.WriteAttributeString("FollowPhotocellMode", this.FollowPhotocellMode.ToString());
			}

			if (this.OutputType == OutputTypeEnum.DalriRioDimmer)
			{
				writer.WriteAttributeString("DalriRioDimmerCurve", this.DalriRioDimmerCurve.ToString());
			}

			if (!string.IsNullOrEmpty(this.AVOnString))
			{
				writer.WriteAttributeString("AVOnString", this.AVOnString);
			}

			if (!string.IsNullOrEmpty(this.AVOffString))
			{
				writer.WriteAttributeString("AVOffString", this.AVOffString);
			}

			if (this.OutputCapability.AlarmInputSupported)
			{
				writer.WriteAttributeString("AlarmInputState", this.AlarmInputState.ToString());
			}

			if (this.OutputCapability.RelayModeSupported)
			{
				writer.WriteAttributeString("RelayMode", this.RelayMode.ToString());
			}

			if (this.OutputCapability.RelayEndStateSupported)
			{
				writer.WriteAttributeString("RelayEndState", this.RelayEndState.ToString());
			}

			if (this.OutputCapability.RelayThrowDelaySupported)
			{
				writer.WriteAttributeString("RelayThrowDelay", this.RelayThrowDelay.ToString());
			}

			// Capability attributes are written onto this same Output element, which is why the
			// loader reads them from the same node.
			if (this.OutputCapability != null)
			{
				this.OutputCapability.SaveToXml(writer);
			}

			if (this.UndefinedData != null)
			{
				writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(this.UndefinedData));
			}

			writer.WriteAttributeString("BACnetAttributeType", this.BACnetAttributeType.ToString());

			writer.WriteAttributeString("BACnetObjectInstance", this.BACnetObjectInstance.ToString());

			writer.WriteAttributeString("BACnetPriority", this.BACnetPriority.ToString());

			writer.WriteAttributeString("BACnetWriteInterval", this.BACnetWriteInterval.ToString());

			writer.WriteAttributeString("BACnetOffType", this.BACnetOffType.ToString());

			writer.WriteAttributeString("BACnetControlType", this.BACnetControlType.ToString());

			writer.WriteAttributeString("BACnetControlId", this.BACnetControlId.ToString());

			writer.WriteAttributeString("RoomId", this.RoomId.ToString());

			writer.WriteEndElement();
		}

		/// <summary>
		///     Loads from XML.
		/// </summary>
		/// <param name="xmlNode">The XML node.</param>
		/// <returns>true if loaded false if not.</returns>
		public virtual bool LoadFromXml(XmlNode xmlNode)
		{
			try
			{
				// Index is read before the capability block because the dalriRio lookup below uses
				// it as a 1-based position in the library output list.
				if (xmlNode.Attributes["Index"] != null)
				{
					this.Index = Convert.ToUInt32(xmlNode.Attributes["Index"].Value);
				}

				// Any failure while picking the capability from the parent's library node lands in
				// the catch below. That catch rebuilds the capability from the XML attributes
				// instead.
				try
				{
					if (this.ParentDevice.HardwareType == HardwareNodeType.DalriRioDevice)
					{
						var dalririoNode = ((DalriRioDeviceModel)this.ParentDevice).LibraryNode;

						if (dalririoNode != null)
						{
							// Index is a uint, so Index - 1 wraps when Index is 0 or unset. 0 - 1
							// becomes 4294967295, and uint.MaxValue - 1 is also huge. Neither is
							// below Count, so both fall through to reading the capability from the
							// XML.
							if (dalririoNode.Outputs.Count > (this.Index - 1))
							{
								this.OutputCapability = dalririoNode.Outputs[(int)this.Index - 1].OutputCapability.Clone();
							}
							else
							{
								this.OutputCapability = new OutputCapabilityViewModel();
								this.OutputCapability.LoadFromXML(xmlNode);
							}
						}
						else
						{
							this.OutputCapability = new OutputCapabilityViewModel();
							this.OutputCapability.LoadFromXML(xmlNode);
						}
					}
					else if (this.ParentDevice.HardwareType == HardwareNodeType.DMXDevice)
					{
						var dmxNode = ((DMXModel)this.ParentDevice).LibraryNode;

						if (dmxNode != null)
						{
							this.OutputCapability = dmxNode.LibraryOutput.OutputCapability.Clone();
						}
						else
						{
							this.OutputCapability = new OutputCapabilityViewModel();
							this.OutputCapability.LoadFromXML(xmlNode);
						}
					}
					else if (this.ParentDevice.HardwareType == HardwareNodeType.AVIController)
					{
						this.OutputCapability = new OutputCapabilityViewModel();
						this.OutputCapability.LoadFromXML(xmlNode);

						// This is an exact type match, so a subclass of AVIControllerModel gets no
						// driver-specific capability flags.
						if (this.ParentDevice.GetType() == typeof(AVIControllerModel))
						{
							if (((AVIControllerModel)this.ParentDevice).Driver == AVIControllerModel.AviDriver.AVI)
							{
								this.OutputCapability.ThresholdSupported = true;
							}
							else if (((AVIControllerModel)this.ParentDevice).Driver == AVIControllerModel.AviDriver.LutronQSE
								     || ((AVIControllerModel)this.ParentDevice).Driver == AVIControllerModel.AviDriver.MechoSystemsMni
								     || ((AVIControllerModel)this.ParentDevice).Driver == AVIControllerModel.AviDriver.SomfyConnectUAI)
							{
								this.OutputCapability.AddressSupported = true;
							}
						}
					}
					else
					{
						this.OutputCapability = new OutputCapabilityViewModel();
						this.OutputCapability.LoadFromXML(xmlNode);
					}
				}
				catch
				{
					this.OutputCapability = new OutputCapabilityViewModel();
					this.OutputCapability.LoadFromXML(xmlNode);
				}

				if (xmlNode.Attributes["Name"] != null)
				{
					// A stored name that equals the current DefaultName is kept as empty by the
					// Name setter, so it keeps following later Index or type changes.
					this.Name = xmlNode.Attributes["Name"].Value;
				}

				if (xmlNode.Attributes["NameUndefinedData"] != null)
				{
					this.NameUndefinedData = Convert.FromBase64String(xmlNode.Attributes["NameUndefinedData"].Value);
				}

				if (xmlNode.Attributes["ZoneId"] != null)
				{
					this.ZoneId = Convert.ToUInt32(xmlNode.Attributes["ZoneId"].Value);
				}

				// The mapped attribute type loads before BACnetAttributeType and
				// BACnetControlType. Its setter runs SetControlType and sets ThresholdSupported
				// from the attribute type still at its constructor default. The
				// BACnetAttributeType load further down recomputes ThresholdSupported for BACnet
				// outputs.
				if (xmlNode.Attributes["ControlAttributeType"] != null)
				{
					try
					{
						this.BACnetMappedControlAttributeType = (FrescoFileUtilities.BACnetMappedControlAttributeType)xmlNode.Attributes["ControlAttributeType"].Value
							.EnumValueOf(typeof(FrescoFileUtilities.BACnetMappedControlAttributeType));
					}
					catch (Exception)
					{
						this.BACnetMappedControlAttributeType = FrescoFileUtilities.BACnetMappedControlAttributeType.Intensity;
					}
				}

				if (xmlNode.Attributes["PhaseType"] != null)
				{
					PhaseType tempPhaseType;
					if (!Enum.TryParse(xmlNode.Attributes["PhaseType"].Value, out tempPhaseType))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for Phase Type", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.PhaseType = tempPhaseType;
					}
				}

				if (xmlNode.Attributes["Threshold"] != null)
				{
					this.Threshold = Convert.ToInt32(xmlNode.Attributes["Threshold"].Value);
				}

				if (xmlNode.Attributes["AVSerial"] != null)
				{
					this.AvSerial = Convert.ToUInt32(xmlNode.Attributes["AVSerial"].Value);
				}

				if (xmlNode.Attributes["LowSet"] != null)
				{
					this.LowSet = Convert.ToInt32(xmlNode.Attributes["LowSet"].Value);
				}

				if (xmlNode.Attributes["HighSet"] != null)
				{
					this.HighSet = Convert.ToInt32(xmlNode.Attributes["HighSet"].Value);
				}

				if (xmlNode.Attributes["AVOnString"] != null)
				{
					this.AVOnString = xmlNode.Attributes["AVOnString"].Value;
				}
				if (xmlNode.Attributes["AVOffString"] != null)
				{
					this.AVOffString = xmlNode.Attributes["AVOffString"].Value;
				}

				if (xmlNode.Attributes["RelayType"] != null)
				{
					RelayType tempRelay;
					if (!Enum.TryParse(xmlNode.Attributes["RelayType"].Value, out tempRelay))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for Relay Type", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.Relay = tempRelay;
					}
				}

				if (xmlNode.Attributes["DalriRioRelayType"] != null)
				{
					FrescoFileUtilities.FirmwareDalriRioRelayType tempRelay;
					if (!Enum.TryParse(xmlNode.Attributes["DalriRioRelayType"].Value, out tempRelay))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for dalriRio Relay Type", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.DalriRioRelay = (FrescoFileUtilities.FirmwareDalriRioRelayType)Enum.Parse(typeof(FrescoFileUtilities.FirmwareDalriRioRelayType), xmlNode.Attributes["DalriRioRelayType"].Value);
					}
				}

				if (xmlNode.Attributes["DimmerCurve"] != null)
				{
					DimmerCurve tempCurve;
					if (!Enum.TryParse(xmlNode.Attributes["DimmerCurve"].Value, out tempCurve))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for Dimmer Curve", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.DimmerCurve = tempCurve;
					}
				}


				if (xmlNode.Attributes["DimmerRateType"] != null)
				{
					FrescoFileUtilities.DalriRioDimmingRateType tempRate;
					if (!Enum.TryParse(xmlNode.Attributes["DimmerRateType"].Value, out tempRate))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for Dimmer Rate Type", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.DimmerRateType = tempRate;
					}
				}

				if (xmlNode.Attributes["DualZoneOffset"] != null)
				{
					FrescoFileUtilities.DalriRioDualZoneOffset tempZone;
					if (!Enum.TryParse(xmlNode.Attributes["DualZoneOffset"].Value, out tempZone))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for Dual Zone Offset", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.DualZoneOffset = tempZone;
					}
				}

				if (xmlNode.Attributes["FollowPhotocellMode"] != null)
				{
					FrescoFileUtilities.DalriRioFollowPhotocellMode tempFollow;
					if (!Enum.TryParse(xmlNode.Attributes["FollowPhotocellMode"].Value, out tempFollow))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for Follow Photocell Mode", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.FollowPhotocellMode = tempFollow;
					}
				}

				if (xmlNode.Attributes["DalriRioDimmerCurve"] != null)
				{
					FrescoFileUtilities.FirmwareDalriRioDimmerCurve tempCurve;
					if (!Enum.TryParse(xmlNode.Attributes["DalriRioDimmerCurve"].Value, out tempCurve))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for dalriRio Dimmer Curve", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.DalriRioDimmerCurve = (FrescoFileUtilities.FirmwareDalriRioDimmerCurve)Enum.Parse(typeof(FrescoFileUtilities.FirmwareDalriRioDimmerCurve), xmlNode.Attributes["DalriRioDimmerCurve"].Value);
					}
				}

				if (xmlNode.Attributes["AlarmInputState"] != null)
				{
					DalriRioRelayStates tempState = DalriRioRelayStates.Closed;
					if (!Enum.TryParse(xmlNode.Attributes["AlarmInputState"].Value, out tempState))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for Alarm Input State", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.AlarmInputState = tempState;
					}
				}

				if (xmlNode.Attributes["RelayMode"] != null)
				{
					DalriRioRelayMode tempMode;
					if (!Enum.TryParse(xmlNode.Attributes["RelayMode"].Value, out tempMode))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for Relay Mode", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.RelayMode = tempMode;
					}
				}

				if (xmlNode.Attributes["RelayEndState"] != null)
				{
					DalriRioRelayStates tempState;
					if (!Enum.TryParse(xmlNode.Attributes["RelayEndState"].Value, out tempState))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for Relay End State", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.RelayEndState = tempState;
					}
				}

				if (xmlNode.Attributes["RelayThrowDelay"] != null)
				{
					RelayThrowDelay tempDelay;
					if (!Enum.TryParse(xmlNode.Attributes["RelayThrowDelay"].Value, out tempDelay))
					{
						ErrorHandler.ErrorMessage("Error, corrupt value for Relay Throw Delay", ErrorTypes.CorruptedData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
					}
					else
					{
						this.RelayThrowDelay = tempDelay;
					}
				}

				if (xmlNode.Attributes["BACnetAttributeType"] != null)
				{
					this.BACnetAttributeType = (FrescoFileUtilities.FirmwareBACnetObjectType)xmlNode.Attributes["BACnetAttributeType"].Value
							.EnumValueOf(typeof(FrescoFileUtilities.FirmwareBACnetObjectType));
				}

				if (xmlNode.Attributes["BACnetObjectInstance"] != null)
				{
					this.BACnetObjectInstance = Convert.ToUInt32(xmlNode.Attributes["BACnetObjectInstance"].Value);
				}

				if (xmlNode.Attributes["BACnetPriority"] != null)
				{
					this.BACnetPriority = (FrescoFileUtilities.BACnetPriority)xmlNode.Attributes["BACnetPriority"].Value
							.EnumValueOf(typeof(FrescoFileUtilities.BACnetPriority));
				}

				if (xmlNode.Attributes["BACnetWriteInterval"] != null)
				{
					this.BACnetWriteInterval = Convert.ToByte(xmlNode.Attributes["BACnetWriteInterval"].Value);
				}

				if (xmlNode.Attributes["BACnetOffType"] != null)
				{
					this.BACnetOffType = (FrescoFileUtilities.BACnetOffType)xmlNode.Attributes["BACnetOffType"].Value
							.EnumValueOf(typeof(FrescoFileUtilities.BACnetOffType));
				}

				// The control type loads after the mapped attribute type. The value read from the
				// file is stored as is, and SetControlType is not run again here.
				if (xmlNode.Attributes["BACnetControlType"] != null)
				{
					this.BACnetControlType = (FrescoFileUtilities.FirmwareBACnetControlType2)xmlNode.Attributes["BACnetControlType"].Value
							.EnumValueOf(typeof(FrescoFileUtilities.FirmwareBACnetControlType2));
				}

				if (xmlNode.Attributes["BACnetControlId"] != null)
				{
					this.BACnetControlId = Convert.ToUInt32(xmlNode.Attributes["BACnetControlId"].Value);
				}

				if (xmlNode.Attributes["UndefinedData"] != null)
				{
					this.UndefinedData = Convert.FromBase64String(xmlNode.Attributes["UndefinedData"].Value);
				}

				if (xmlNode.Attributes["RoomId"] != null)
				{
					this.RoomId = Convert.ToUInt32(xmlNode.Attributes["RoomId"].Value);
				}
			}
			catch (Exception ex)
			{
				// Any exception returns false. Properties assigned before the failure keep their
				// loaded values, and later ones keep their defaults.
				ErrorHandler.ErrorMessage("Error loading output record in project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
				return false;
			}

			return true;
		}

		/// <summary>
		///     Compares this output with another by network, controller, bus, device and index.
		/// </summary>
		/// <param name="other">The output to compare with.</param>
		/// <returns>The relative sort order of the two outputs</returns>
		public int CompareTo(OutputViewModel other)
		{
			// A null output sorts before any real output.
			if (other == null)
			{
				return 1;
			}

			if (this.NetworkId != other.NetworkId)
			{
				return this.NetworkId.CompareTo(other.NetworkId);
			}

			if (this.ControllerId != other.ControllerId)
			{
				return this.ControllerId.CompareTo(other.ControllerId);
			}

			// Bus is compared before DeviceId, so equal device ids on different buses are ordered
			// by bus first.
			if (this.Bus != other.Bus)
			{
				return this.Bus.CompareTo(other.Bus);
			}

			if (this.DeviceId != other.DeviceId)
			{
				return this.DeviceId.CompareTo(other.DeviceId);
			}

			return this.Index.CompareTo(other.Index);
		}

		/// <summary>
		///     Sets the type of the control.
		/// </summary>
		public void SetControlType()
		{
			// ColorTemp, Intensity, Occupancy, Photocell and Shade allow only None, Zone or Group.
			// Any other control type is forced to Zone.
			if (this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.ColorTemp
				    || (this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Intensity)
				    || this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Occupancy
				    || this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Photocell
				    || this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Shade)
			{
				if ((this.BACnetControlType != FrescoFileUtilities.FirmwareBACnetControlType2.None)
					    && (this.BACnetControlType != FrescoFileUtilities.FirmwareBACnetControlType2.Zone)
					    && (this.BACnetControlType != FrescoFileUtilities.FirmwareBACnetControlType2.Group))
				{
					this.BACnetControlType = FrescoFileUtilities.FirmwareBACnetControlType2.Zone;
					return;
				}
			}
			else if (this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Scene)
			{
				// Scene allows only None or Scene.
				if ((this.BACnetControlType != FrescoFileUtilities.FirmwareBACnetControlType2.None)
					    && (this.BACnetControlType != FrescoFileUtilities.FirmwareBACnetControlType2.Scene))
				{
					this.BACnetControlType = FrescoFileUtilities.FirmwareBACnetControlType2.Scene;

					return;
				}
			}
			else if (this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Script)
			{
				// Script allows only None or Script.
				if ((this.BACnetControlType != FrescoFileUtilities.FirmwareBACnetControlType2.None)
					    && (this.BACnetControlType != FrescoFileUtilities.FirmwareBACnetControlType2.Script))
				{
					this.BACnetControlType = FrescoFileUtilities.FirmwareBACnetControlType2.Script;
					return;
				}
			}
			else if (this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Link)
			{
				// Link allows only None or Link. Mapped types not listed here leave the control
				// type unchanged.
				if ((this.BACnetControlType != FrescoFileUtilities.FirmwareBACnetControlType2.None)
					    && (this.BACnetControlType != FrescoFileUtilities.FirmwareBACnetControlType2.Link))
				{
					this.BACnetControlType = FrescoFileUtilities.FirmwareBACnetControlType2.Link;
				}
			}
		}

		/// <summary>
		/// Parents the device_ property changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
		private void ParentDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any parent change is forwarded, because FormattedName includes the address taken
			// from the parent.
			this.RaisePropertyChanged(() => this.ParentDevice);
			this.RaisePropertyChanged(() => this.FormattedName);
		}

		/// <summary>
		/// Gets the control type.
		/// </summary>
		/// <returns>The control types valid for the mapped control attribute type</returns>
		private IEnumerable<FrescoFileUtilities.FirmwareBACnetControlType2> GetControlType()
		{
			// None is always offered first, and it is never coerced away by SetControlType.
			yield return FrescoFileUtilities.FirmwareBACnetControlType2.None;
			if (this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.ColorTemp 
				    || (this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Intensity) 
				    || this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Occupancy
				    || this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Photocell
				    || this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Shade)
			{
				yield return FrescoFileUtilities.FirmwareBACnetControlType2.Zone;
				yield return FrescoFileUtilities.FirmwareBACnetControlType2.Group;
			}
			else if (this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Scene)
			{
				yield return FrescoFileUtilities.FirmwareBACnetControlType2.Scene;
			}
			else if (this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Script)
			{
				yield return FrescoFileUtilities.FirmwareBACnetControlType2.Script;
			}
			else if (this.BACnetMappedControlAttributeType == FrescoFileUtilities.BACnetMappedControlAttributeType.Link)
			{
				yield return FrescoFileUtilities.FirmwareBACnetControlType2.Link;
			}
		}
	}
}
