/*
 * Holds the editable settings of one bus device and saves them to, and loads them from, one XML
 * element. A library node decides which settings the hardware supports. The one-argument
 * constructor sets defaults. The longer constructor also copies identity values from the node and,
 * unless told not to, adds one output and one input view model per library entry and repeat to the
 * shared system data. Every setter returns early on an equal value and otherwise raises a change
 * notification, some with old and new values. SaveToXml and LoadFromXml write and read the same
 * attribute names, and loading goes through the setters, so any value normalising in a setter also
 * applies to file data.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace PC_Config_Software.HardwareModels
{
    /// <summary>
    /// DalriRio.
    /// </summary>
    public class DalriRioDeviceModel : ViewModel.ComponentViewModel
    {
        /// <summary>
        ///     Defines the XmlNodeName.
        /// </summary>
        public const string XmlNodeName = "dalririo_bus_device";

        /// <summary>
        ///     Current version of file.
        /// </summary>
        private const double CurrentVersion = 1.0;

        /// <summary>
        ///     Defines the relayThrowDelay.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioRelayThrowDelay relayThrowDelay;

        /// <summary>
        ///     Defines the trackingPoles.
        /// </summary>
        private byte trackingPoles;

        /// <summary>
        ///     Defines the broadcastingPoles.
        /// </summary>
        private byte broadcastingPoles;

        /// <summary>
        ///     Defines the lowerColorTemperature.
        /// </summary>
        private byte lowerColorTemperature;

        /// <summary>
        ///     Defines the upperColorTemperature.
        /// </summary>
        private byte upperColorTemperature;

        /// <summary>
        ///     Defines the relayPosition.
        /// </summary>
        private byte relayPosition;

        /// <summary>
        ///     Defines the cardNumber.
        /// </summary>
        private byte cardNumber;

        /// <summary>
        ///     Defines the cardColumn.
        /// </summary>
        private byte cardColumn;

        /// <summary>
        ///     Defines the supports.
        /// </summary>
        private ulong supports;

        /// <summary>
        ///     Defines the microphonics.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioMicrophonics microphonics =
            Utility.FrescoFileUtilities.DalriRioMicrophonics.Normal;

        /// <summary>
        ///     Defines the microphonicsGracePeriod.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioMicrophonicsGracePeriod microphonicsGracePeriod =
            Utility.FrescoFileUtilities.DalriRioMicrophonicsGracePeriod.Zero;

        /// <summary>
        ///     Defines the sunlightDiscountFactor.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioSunlightDiscountValue sunlightDiscountFactor;

        /// <summary>
        ///     Defines the photocellTransitionOn.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioPhotocellTransitionTime photocellTransitionOn;

        /// <summary>
        ///     Defines the photocellTransitionOff.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioPhotocellTransitionTime photocellTransitionOff;

        /// <summary>
        ///     Defines the adcPhotocellOnOffEnabled.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled adcPhotocellOnOffEnabled;

        /// <summary>
        ///     Defines the cloudDetection.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioEnabledState cloudDetection;

        /// <summary>
        ///     Defines the photocellMode.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioPhotocellMode photocellMode;

        /// <summary>
        ///     Defines the dualZonePhotocellMode.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioPhotocellDualZoneMode dualZonePhotocellMode;

        /// <summary>
        ///     Defines the dualZoneOffPoint.
        /// </summary>
        private Utility.FrescoFileUtilities.DalriRioDualZoneOffPoint dualZoneOffPoint;

        /// <summary>
        ///     Defines the gfxPasswordProtection.
        /// </summary>
        private Utility.FrescoFileUtilities.FirmwareDalriRioGfxPasswordProtectionType gfxPasswordProtection;

        /// <summary>
        ///     Defines the screenSaverTimeout.
        /// </summary>
        private Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout screenSaverTimeout;

        /// <summary>
        ///     Defines the backlightTimeout.
        /// </summary>
        private Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout backlightTimeout;

        /// <summary>
        ///     Defines the screenOffTimeout.
        /// </summary>
        private Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout screenOffTimeout;

        /// <summary>
        ///     Defines the idleScreenBrightness.
        /// </summary>
        private Utility.FrescoFileUtilities.FirmwareDalriRioGfxIdleScreenBrightness idleScreenBrightness;

        /// <summary>
        ///     Defines the screenBrightness.
        /// </summary>
        private Utility.FrescoFileUtilities.FirmwareDalriRioGfxActiveScreenBrightness screenBrightness;

        /// <summary>
        ///     Defines the screenSaverMode.
        /// </summary>
        private Utility.FrescoFileUtilities.FirmwareDalriRioScreenSaverMode screenSaverMode;

        /// <summary>
        ///     Defines the parentSerial.
        /// </summary>
        private uint parentSerial;

        /// <summary>
        ///     Initializes a new instance of the <see cref="DalriRioDeviceModel" /> class.
        /// </summary>
        /// <param name="libraryNode">dalririoForceLibraryNode libraryNode.</param>
        public DalriRioDeviceModel(LibraryLoaders.DalriRioLibraryNode libraryNode)
        {
            // The bus kind is fixed here for every instance, whatever library node is passed in.
            Bus = Utility.Constants.BusTypes.dalriRio;
            // These defaults go through the property setters, not the fields. Each one that
            // differs from the field's current zero value raises a change notification during
            // construction. One that equals it hits the setter's early return and raises nothing.
            this.SunlightDiscountFactor = Utility.FrescoFileUtilities.DalriRioSunlightDiscountValue.Four;
            this.PhotocellTransitionOn = Utility.FrescoFileUtilities.DalriRioPhotocellTransitionTime.TwentyFiveMinutes;
            this.PhotocellTransitionOff = Utility.FrescoFileUtilities.DalriRioPhotocellTransitionTime.TwentyFiveMinutes;
            // A device whose library node lacks the matching support flag never saves these
            // values, so after a reload it holds these constructor defaults again.
            this.AdcPhotocellOnOffEnabled =
                Utility.FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled.Enabled;
            this.CloudDetection = Utility.FrescoFileUtilities.DalriRioEnabledState.Enabled;
            this.PhotocellMode = Utility.FrescoFileUtilities.DalriRioPhotocellMode.OnOff;
            this.DualZonePhotocellMode = Utility.FrescoFileUtilities.DalriRioPhotocellDualZoneMode.Default;
            this.DualZoneOffPoint = Utility.FrescoFileUtilities.DalriRioDualZoneOffPoint.OneHundedTenPercent;
            // The display settings below get the same treatment: they are seeded here and written
            // to file only when the node reports the matching flag.
            this.GfxPasswordProtection =
                Utility.FrescoFileUtilities.FirmwareDalriRioGfxPasswordProtectionType.Never;
            // The three timeouts share one enum type and start at the same value, but each has its
            // own field, its own save flag and its own load attribute.
            this.ScreenSaverTimeout = Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.Infinite;
            this.BacklightTimeout = Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.Infinite;
            this.ScreenOffTimeout = Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.Infinite;
            this.IdleScreenBrightness =
                Utility.FrescoFileUtilities.FirmwareDalriRioGfxIdleScreenBrightness.OneHundredPercent;
            this.ScreenBrightness = Utility.FrescoFileUtilities.FirmwareDalriRioGfxActiveScreenBrightness.OneHundredPercent;
            this.ScreenSaverMode = Utility.FrescoFileUtilities.FirmwareDalriRioScreenSaverMode.DalriRioLogo;
            // The positional bytes are written straight to their fields, bypassing the setters, so
            // no notifications fire for them. They already hold 0, and 0 is also the value
            // SaveToXml leaves out of the file.
            this.trackingPoles = 0;
            this.broadcastingPoles = 0;
            this.lowerColorTemperature = 0;
            this.upperColorTemperature = 0;
            this.relayPosition = 0;
            this.cardNumber = 0;
            this.cardColumn = 0;
            // This goes through the setter, but the field is already 0, so the setter returns at
            // once and neither HasParentSerial nor ParentSerialAsString is announced.
            this.ParentSerial = 0;
            // Supports is also assigned directly. Like the bytes above, 0 means the attribute is
            // omitted when saving.
            this.supports = 0;
            // LibraryNode is get-only, so the constructor is the only place it can be set. A null
            // node is stored as given, and SaveToXml then writes none of the library-gated
            // attributes.
            this.LibraryNode = libraryNode;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DalriRioDeviceModel" /> class.
        /// </summary>
        /// <param name="libraryNode">Library Node.</param>
        /// <param name="networkId">The networkId<see cref="byte" />.</param>
        /// <param name="controllerId">The controllerId<see cref="byte" />.</param>
        /// <param name="deviceId">Device ID.</param>
        /// <param name="systemData">System Data.</param>
        /// <param name="createIO">create Outputs and Inputs.</param>
        public DalriRioDeviceModel(LibraryLoaders.DalriRioLibraryNode libraryNode, byte networkId, byte controllerId, int deviceId, App.SystemDataModel systemData, bool createIO = true)
            : this(libraryNode)
        {
            // The chained one-argument constructor has already run, so all defaults are in place
            // before these identity values are copied. libraryNode must not be null here, because
            // its Name, Model, Outputs and Inputs are read directly.
            DeviceName = libraryNode.Name;
            // LibraryKey comes from the node's Model. The Is* properties compare this key, and the
            // static LoadFromXml passes a stored LibraryKey attribute to GetNodeByModelId to find
            // the node again.
            LibraryKey = libraryNode.Model;
            NetworkId = networkId;
            ControllerId = controllerId;
            DeviceId = deviceId;
            DefaultNamePreamble = libraryNode.Name;

            // Only this constructor sets HardwareType. A device built by the static loader through
            // the one-argument constructor does not get it from here.
            HardwareType = Utility.Constants.HardwareNodeType.DalriRioDevice;

            // With createIO false the device keeps its identity and defaults but adds nothing to
            // systemData, so no output or input view model is created that points back at it.
            if (!createIO)
            {
                return;
            }

            // Output numbers start at 1 and keep counting across all library output entries rather
            // than restarting per entry, so each output of this device gets a distinct index.
            uint outputIndex = 1;
            foreach (LibraryLoaders.GenericLibraryOutput libraryOutput in libraryNode.Outputs)
            {
                // The bound is inclusive, so Repeats = 0 yields one output and Repeats = 2 yields
                // three. For example, two entries with Repeats 2 and 0 produce outputs 1, 2, 3 and
                // then 4.
                for (var i = 0; i <= libraryOutput.Repeats; i++)
                {
                    // outputIndex++ passes the current number and then advances it. Each view
                    // model gets this device as its owner and the library entry it was built from.
                    // Its DefaultNamePreamble is the node's name, like the device's own.
                    var output = new Outputs.ViewModel.OutputViewModel(this, outputIndex++, libraryOutput)
                    {
                        DefaultNamePreamble = libraryNode.Name
                    };

                    // The outputs are stored in the shared systemData collection, not on this
                    // object. Removing or rebuilding this device does not touch them through any
                    // code here.
                    systemData.Outputs.Add(output, true);
                }
            }

            // Input numbering is separate from output numbering and also starts at 1, so a device
            // can have both output 1 and input 1.
            uint inputIndex = 1;
            foreach (LibraryLoaders.GenericLibraryInput libraryInput in libraryNode.Inputs)
            {
                // The same inclusive repeat rule applies: each input entry produces Repeats + 1
                // consecutively numbered inputs.
                for (var i = 0; i <= libraryInput.Repeats; i++)
                {
                    var input = new Inputs.ViewModel.InputViewModel(this, inputIndex++, libraryInput)
                    {
                        DefaultNamePreamble = libraryNode.Name
                    };

                    // Inputs go into systemData.Inputs in library order, the order that also fixes
                    // their index.
                    systemData.Inputs.Add(input, true);
                }
            }
        }

        /// <summary>
        ///     Gets dalririoLibraryNode.
        /// </summary>
        public LibraryLoaders.DalriRioLibraryNode LibraryNode { get; }

        /// <summary>
        ///     Gets or sets the SunlightDiscountFactor.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioSunlightDiscountValue SunlightDiscountFactor
        {
            get => this.sunlightDiscountFactor;

            set
            {
                // An equal value returns without notifying, so listeners see only real changes.
                // The constructor seeds this to Four, and SaveToXml writes it only when the node
                // reports SunlightDiscountSupported.
                if (this.sunlightDiscountFactor == value)
                {
                    return;
                }

                // Old and new values are read back through the getter and passed to the
                // three-argument NotifyPropertyChanged, so listeners get both sides of the change.
                // The setter does no range check: any value of the enum type, named or not, is
                // stored.
                var old = this.SunlightDiscountFactor;
                this.sunlightDiscountFactor = value;
                var newValue = this.SunlightDiscountFactor;
                this.NotifyPropertyChanged(nameof(this.SunlightDiscountFactor), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the PhotocellTransitionOn.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioPhotocellTransitionTime PhotocellTransitionOn
        {
            get => this.photocellTransitionOn;

            set
            {
                // The constructor seeds this to TwentyFiveMinutes. It shares its enum type with
                // PhotocellTransitionOff, but each is saved under its own flag,
                // PhotocellTransitionOnSupported here.
                if (this.photocellTransitionOn == value)
                {
                    return;
                }

                // The same old/new notification pattern as SunlightDiscountFactor. Values loaded
                // from XML arrive through this setter as well.
                var old = this.PhotocellTransitionOn;
                this.photocellTransitionOn = value;
                var newValue = this.PhotocellTransitionOn;
                this.NotifyPropertyChanged(nameof(this.PhotocellTransitionOn), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the Microphonics.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioMicrophonics Microphonics
        {
            get => this.microphonics;

            set
            {
                // Nothing in the constructor assigns this property; the field initialiser already
                // holds Normal. Unlike most enum setters in this class, this one sends no old and
                // new values with its notification.
                if (this.microphonics == value)
                {
                    return;
                }

                // A value equal to the enum's zero value is stored as Normal instead. The
                // early-return check above compares the raw input, so when Normal is not itself
                // the zero value, passing zero while Normal is stored writes Normal again and
                // still notifies.
                if (value == default(Utility.FrescoFileUtilities.DalriRioMicrophonics))
                {
                    this.microphonics = Utility.FrescoFileUtilities.DalriRioMicrophonics.Normal;
                }
                else
                {
                    this.microphonics = value;
                }

                // This fires after either branch, including the case where the zero value was
                // swapped for Normal, so listeners read Normal back, not what was passed in.
                this.NotifyPropertyChanged(nameof(this.Microphonics));
            }
        }

        /// <summary>
        ///     Gets or sets the MicrophonicsGracePeriod.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioMicrophonicsGracePeriod MicrophonicsGracePeriod
        {
            get => this.microphonicsGracePeriod;

            set
            {
                // The field initialiser starts this at Zero, and the constructor leaves it there.
                // SaveToXml writes it only under the node's MicrophonicsGracePeriod flag.
                if (this.microphonicsGracePeriod == value)
                {
                    return;
                }

                // The enum's zero value is replaced by the named member Zero. If Zero is not the
                // numeric zero, passing zero while Zero is stored still stores Zero and notifies.
                if (value == default(Utility.FrescoFileUtilities.DalriRioMicrophonicsGracePeriod))
                {
                    this.microphonicsGracePeriod = Utility.FrescoFileUtilities.DalriRioMicrophonicsGracePeriod.Zero;
                }
                else
                {
                    this.microphonicsGracePeriod = value;
                }

                // The notification carries only the property name, the same as Microphonics.
                this.NotifyPropertyChanged(nameof(this.MicrophonicsGracePeriod));
            }
        }

        /// <summary>
        ///     Gets or sets the RelayThrowDelay.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioRelayThrowDelay RelayThrowDelay
        {
            get => this.relayThrowDelay;

            set
            {
                // Neither the field initialiser nor the constructor sets this field, so a new
                // device holds the enum's zero value until something assigns the property.
                if (this.relayThrowDelay == value)
                {
                    return;
                }

                // Enum.IsDefined rejects numbers with no named member, such as an out-of-range
                // cast or a numeric string parsed by Enum.TryParse, and stores FiftyMS in their
                // place. If FiftyMS is already stored, such a value passes the early check, stores
                // FiftyMS again and still notifies.
                if (Enum.IsDefined(typeof(Utility.FrescoFileUtilities.DalriRioRelayThrowDelay), value))
                {
                    this.relayThrowDelay = value;
                }
                else
                {
                    this.relayThrowDelay = Utility.FrescoFileUtilities.DalriRioRelayThrowDelay.FiftyMS;
                }

                // The notification fires whether the requested value or the FiftyMS fallback was
                // stored.
                this.NotifyPropertyChanged(nameof(this.RelayThrowDelay));
            }
        }

        /// <summary>
        ///     Gets or sets the PhotocellTransitionOff.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioPhotocellTransitionTime PhotocellTransitionOff
        {
            get => this.photocellTransitionOff;

            set
            {
                // The constructor seeds this to TwentyFiveMinutes, the same as the on transition.
                // SaveToXml writes it under PhotocellTransitionOffSupported.
                if (this.photocellTransitionOff == value)
                {
                    return;
                }

                // The same getter-before and getter-after pattern; the getter returns the field
                // unchanged, so old and newValue are the field values on either side of the
                // assignment.
                var old = this.PhotocellTransitionOff;
                this.photocellTransitionOff = value;
                var newValue = this.PhotocellTransitionOff;

                this.NotifyPropertyChanged(nameof(this.PhotocellTransitionOff), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the AdcPhotocellOnOffEnabled.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled AdcPhotocellOnOffEnabled
        {
            get => this.adcPhotocellOnOffEnabled;

            set
            {
                // The constructor seeds this to Enabled. The node flag that gates saving it is
                // PhotocellOnOffSupported, a name that differs from the property's.
                if (this.adcPhotocellOnOffEnabled == value)
                {
                    return;
                }

                // Change notification with old and new values.
                var old = this.AdcPhotocellOnOffEnabled;
                this.adcPhotocellOnOffEnabled = value;
                var newValue = this.AdcPhotocellOnOffEnabled;
                this.NotifyPropertyChanged(nameof(this.AdcPhotocellOnOffEnabled), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the CloudDetection.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioEnabledState CloudDetection
        {
            get => this.cloudDetection;

            set
            {
                // The constructor seeds this to Enabled. It is saved only when the node reports
                // CloudDetectionSupported.
                if (this.cloudDetection == value)
                {
                    return;
                }

                // The enum type here is a generic enabled state, not one specific to cloud
                // detection, so its values can be compared with other properties of that type.
                var old = this.CloudDetection;
                this.cloudDetection = value;
                var newValue = this.CloudDetection;
                this.NotifyPropertyChanged(nameof(this.CloudDetection), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the PhotocellMode.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioPhotocellMode PhotocellMode
        {
            get => this.photocellMode;

            set
            {
                // The constructor seeds this to OnOff. It is saved under PhotocellModeSupported.
                if (this.photocellMode == value)
                {
                    return;
                }

                // Change notification with old and new values.
                var old = this.PhotocellMode;
                this.photocellMode = value;
                var newValue = this.PhotocellMode;
                this.NotifyPropertyChanged(nameof(this.PhotocellMode), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the DualZonePhotocellMode.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioPhotocellDualZoneMode DualZonePhotocellMode
        {
            get => this.dualZonePhotocellMode;

            set
            {
                // The constructor seeds this to Default. Saving is gated by the node's
                // PhotocellDualZoneMode flag, which has no Supported suffix.
                if (this.dualZonePhotocellMode == value)
                {
                    return;
                }

                // Change notification with old and new values.
                var old = this.DualZonePhotocellMode;
                this.dualZonePhotocellMode = value;
                var newValue = this.DualZonePhotocellMode;
                this.NotifyPropertyChanged(nameof(this.DualZonePhotocellMode), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the DualZoneOffPoint.
        /// </summary>
        public Utility.FrescoFileUtilities.DalriRioDualZoneOffPoint DualZoneOffPoint
        {
            get => this.dualZoneOffPoint;

            set
            {
                // The constructor seeds this to OneHundedTenPercent. Saving is gated by the node's
                // PhotocellDualZoneOffpoint flag.
                if (this.dualZoneOffPoint == value)
                {
                    return;
                }

                // Change notification with old and new values.
                var old = this.DualZoneOffPoint;
                this.dualZoneOffPoint = value;
                var newValue = this.DualZoneOffPoint;
                this.NotifyPropertyChanged(nameof(this.DualZoneOffPoint), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the GfxPasswordProtection.
        /// </summary>
        public Utility.FrescoFileUtilities.FirmwareDalriRioGfxPasswordProtectionType GfxPasswordProtection
        {
            get => this.gfxPasswordProtection;

            set
            {
                // The constructor seeds this to Never. Saving is gated by the node's
                // PasswordProtection flag.
                if (this.gfxPasswordProtection == value)
                {
                    return;
                }

                // Change notification with old and new values.
                var old = this.GfxPasswordProtection;
                this.gfxPasswordProtection = value;
                var newValue = this.GfxPasswordProtection;
                this.NotifyPropertyChanged(nameof(this.GfxPasswordProtection), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the ScreenSaverTimeout.
        /// </summary>
        public Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout ScreenSaverTimeout
        {
            get => this.screenSaverTimeout;

            set
            {
                // The constructor seeds this to Infinite. Saving is gated by the node flag of the
                // same name, ScreenSaverTimeout.
                if (this.screenSaverTimeout == value)
                {
                    return;
                }

                // Change notification with old and new values.
                var old = this.ScreenSaverTimeout;
                this.screenSaverTimeout = value;
                var newValue = this.ScreenSaverTimeout;
                this.NotifyPropertyChanged(nameof(this.ScreenSaverTimeout), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the BacklightTimeout.
        /// </summary>
        public Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout BacklightTimeout
        {
            get => this.backlightTimeout;

            set
            {
                // The constructor seeds this to Infinite. Saving is gated by
                // ScreenBacklightTimeout, not by a flag named BacklightTimeout.
                if (this.backlightTimeout == value)
                {
                    return;
                }

                // Change notification with old and new values.
                var old = this.BacklightTimeout;
                this.backlightTimeout = value;
                var newValue = this.BacklightTimeout;
                this.NotifyPropertyChanged(nameof(this.BacklightTimeout), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the ScreenOffTimeout.
        /// </summary>
        public Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout ScreenOffTimeout
        {
            get => this.screenOffTimeout;

            set
            {
                // The constructor seeds this to Infinite. Saving is gated by the node's
                // ScreenOffTimeout flag.
                if (this.screenOffTimeout == value)
                {
                    return;
                }

                // Change notification with old and new values.
                var old = this.ScreenOffTimeout;
                this.screenOffTimeout = value;
                var newValue = this.ScreenOffTimeout;
                this.NotifyPropertyChanged(nameof(this.ScreenOffTimeout), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the IdleScreenBrightness.
        /// </summary>
        public Utility.FrescoFileUtilities.FirmwareDalriRioGfxIdleScreenBrightness IdleScreenBrightness
        {
            get => this.idleScreenBrightness;

            set
            {
                // The constructor seeds this to OneHundredPercent. Its enum type differs from
                // ScreenBrightness, so a value cannot be copied from one to the other without a
                // cast.
                if (this.idleScreenBrightness == value)
                {
                    return;
                }

                // Change notification with old and new values. Saving is gated by the node's
                // IdleScreenBrightness flag.
                var old = this.IdleScreenBrightness;
                this.idleScreenBrightness = value;
                var newValue = this.IdleScreenBrightness;
                this.NotifyPropertyChanged(nameof(this.IdleScreenBrightness), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the ScreenBrightness.
        /// </summary>
        public Utility.FrescoFileUtilities.FirmwareDalriRioGfxActiveScreenBrightness ScreenBrightness
        {
            get => this.screenBrightness;

            set
            {
                // The constructor seeds this to OneHundredPercent. Saving is gated by the node's
                // ScreenBrightness flag.
                if (this.screenBrightness == value)
                {
                    return;
                }

                // Change notification with old and new values.
                var old = this.ScreenBrightness;
                this.screenBrightness = value;

                var newValue = this.ScreenBrightness;
                this.NotifyPropertyChanged(nameof(this.ScreenBrightness), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the ScreenSaverMode.
        /// </summary>
        public Utility.FrescoFileUtilities.FirmwareDalriRioScreenSaverMode ScreenSaverMode
        {
            get => this.screenSaverMode;

            set
            {
                // The constructor seeds this to DalriRioLogo. Saving is gated by the node's
                // GfxScreenSaverMode flag.
                if (this.screenSaverMode == value)
                {
                    return;
                }

                // Change notification with old and new values.
                var old = this.ScreenSaverMode;
                this.screenSaverMode = value;
                var newValue = this.ScreenSaverMode;
                this.NotifyPropertyChanged(nameof(this.ScreenSaverMode), old, newValue);
            }
        }

        /// <summary>
        ///     Gets or sets the TrackingPoles.
        /// </summary>
        public byte TrackingPoles
        {
            get => this.trackingPoles;

            set
            {
                // This byte and the others below are never seeded through their setters. Each is
                // saved only when nonzero, whatever the library node supports. Their notifications
                // carry only the property name.
                if (this.trackingPoles == value)
                {
                    return;
                }

                // Every byte value from 0 to 255 is accepted, and loading uses byte.TryParse, so a
                // file cannot hold a value this field can't store.
                this.trackingPoles = value;
                this.NotifyPropertyChanged(nameof(this.TrackingPoles));
            }
        }

        /// <summary>
        ///     Gets or sets the BroadcastingPoles.
        /// </summary>
        public byte BroadcastingPoles
        {
            get => this.broadcastingPoles;

            set
            {
                // Same rules as TrackingPoles: saved when nonzero, loaded through this setter,
                // name-only notification.
                if (this.broadcastingPoles == value)
                {
                    return;
                }

                this.broadcastingPoles = value;
                this.NotifyPropertyChanged(nameof(this.BroadcastingPoles));
            }
        }

        /// <summary>
        ///     Gets or sets the LowerColorTemperature.
        /// </summary>
        public byte LowerColorTemperature
        {
            get => this.lowerColorTemperature;

            set
            {
                // No ordering against UpperColorTemperature is enforced, so lower may be set above
                // upper.
                if (this.lowerColorTemperature == value)
                {
                    return;
                }

                this.lowerColorTemperature = value;
                this.NotifyPropertyChanged(nameof(this.LowerColorTemperature));
            }
        }

        /// <summary>
        ///     Gets or sets the UpperColorTemperature.
        /// </summary>
        public byte UpperColorTemperature
        {
            get => this.upperColorTemperature;

            set
            {
                // Accepted independently of LowerColorTemperature; each is saved only when
                // nonzero.
                if (this.upperColorTemperature == value)
                {
                    return;
                }

                this.upperColorTemperature = value;
                this.NotifyPropertyChanged(nameof(this.UpperColorTemperature));
            }
        }

        /// <summary>
        ///     Gets or sets the RelayPosition.
        /// </summary>
        public byte RelayPosition
        {
            get => this.relayPosition;

            set
            {
                // Saved when nonzero and loaded through this setter, with a name-only
                // notification.
                if (this.relayPosition == value)
                {
                    return;
                }

                this.relayPosition = value;
                this.NotifyPropertyChanged(nameof(this.RelayPosition));
            }
        }

        /// <summary>
        ///     Gets or sets the CardNumber.
        /// </summary>
        public byte CardNumber
        {
            get => this.cardNumber;

            set
            {
                // Saved when nonzero and loaded through this setter, with a name-only
                // notification.
                if (this.cardNumber == value)
                {
                    return;
                }

                this.cardNumber = value;
                this.NotifyPropertyChanged(nameof(this.CardNumber));
            }
        }

        /// <summary>
        ///     Gets or sets the CardColumn.
        /// </summary>
        public byte CardColumn
        {
            get => this.cardColumn;

            set
            {
                // Saved when nonzero and loaded through this setter, with a name-only
                // notification.
                if (this.cardColumn == value)
                {
                    return;
                }

                this.cardColumn = value;
                this.NotifyPropertyChanged(nameof(this.CardColumn));
            }
        }

        /// <summary>The bytes of the device's record in nDevices.bin past the known layout, written back unchanged.</summary>
        public byte[] UndefinedData { get; set; }

        /// <summary>
        ///     Gets or sets ParentSerial.
        /// </summary>
        public uint ParentSerial
        {
            get => this.parentSerial;

            set
            {
                // An equal value returns early, so none of the three notifications below fires
                // when nothing changes.
                if (this.parentSerial == value)
                {
                    return;
                }

                // HasParentSerial and ParentSerialAsString are computed from this field, so they
                // are read before the assignment, letting each notification carry its real before
                // and after value.
                var oldHasParentSerial = this.HasParentSerial;
                var oldParentSerialAsString = this.ParentSerialAsString;
                var old = this.ParentSerial;

                this.parentSerial = value;

                // The derived properties are announced before ParentSerial itself. A listener
                // reacting to ParentSerial therefore finds the dependent notifications already
                // sent.
                var newHasParentSerial = this.HasParentSerial;
                this.NotifyPropertyChanged(nameof(this.HasParentSerial), oldHasParentSerial, newHasParentSerial);
                var newParentSerialAsString = this.ParentSerialAsString;
                this.NotifyPropertyChanged(nameof(this.ParentSerialAsString), oldParentSerialAsString, newParentSerialAsString);

                // Change notification for ParentSerial itself, with old and new values. Setting it
                // from 0 to 6699 notifies HasParentSerial false to true, the text "Unassigned" to
                // "1A2B", then 0 to 6699.
                var newValue = this.ParentSerial;
                this.NotifyPropertyChanged(nameof(this.ParentSerial), old, newValue);
            }
        }

        /// <summary>
        ///     Gets a value indicating whether HasParentSerial.
        /// </summary>
        public bool HasParentSerial => ParentSerial != 0;

        /// <summary>
        ///     Gets the ParentSerialAsString.
        /// </summary>
        public string ParentSerialAsString
        {
            get
            {
                // Three values show as unassigned: all bits set, zero, and a serial equal to this
                // device's own DeviceId (an int, so both sides widen to long). HasParentSerial
                // only tests for zero, so for uint.MaxValue it is true while this text reads
                // Unassigned.
                if (ParentSerial == uint.MaxValue || ParentSerial == 0 || ParentSerial == DeviceId)
                {
                    return "Unassigned";
                }

                // Otherwise the text is uppercase hex with no prefix or padding: 6699 gives "1A2B"
                // and 255 gives "FF".
                return ParentSerial.ToString("X");
            }
        }

        /// <summary>
        ///     Gets or sets the Supports.
        /// </summary>
        public ulong Supports
        {
            get => this.supports;

            set
            {
                // An equal value returns early. Any ulong is accepted, and the value is saved in
                // decimal when nonzero.
                if (this.supports == value)
                {
                    return;
                }

                this.supports = value;
                this.NotifyPropertyChanged(nameof(this.Supports));
            }
        }

        /// <summary>
        ///     The IsEqual.
        /// </summary>
        /// <param name="value">New value.</param>
        /// <returns>Return true if equal.</returns>
        public override bool IsEqual(object value)
        {
            // A null argument is never equal.
            if (value == null)
            {
                return false;
            }

            // The runtime types must match exactly, so an instance of a subclass never equals a
            // plain instance, in either direction.
            if (value.GetType() != this.GetType())
            {
                return false;
            }

            // The cast cannot fail, because the exact type check above has passed.
            var tempObject = (DalriRioDeviceModel)value;

            // base.IsEqual runs first, and the && chain stops at the first mismatch. Every setting
            // property of this class is compared, but UndefinedData and LibraryNode are not among
            // these checks, so two devices that differ only there are equal unless the base check
            // tells them apart.
            if (base.IsEqual(tempObject) &&
                this.SunlightDiscountFactor == tempObject.SunlightDiscountFactor &&
                this.GfxPasswordProtection == tempObject.GfxPasswordProtection &&
                this.ScreenSaverTimeout == tempObject.ScreenSaverTimeout &&
                this.BacklightTimeout == tempObject.BacklightTimeout &&
                this.ScreenOffTimeout == tempObject.ScreenOffTimeout &&
                this.IdleScreenBrightness == tempObject.IdleScreenBrightness &&
                this.ScreenBrightness == tempObject.ScreenBrightness &&
                this.ScreenSaverMode == tempObject.ScreenSaverMode &&
                this.PhotocellTransitionOn == tempObject.PhotocellTransitionOn &&
                this.Microphonics == tempObject.Microphonics &&
                this.MicrophonicsGracePeriod == tempObject.MicrophonicsGracePeriod &&
                this.RelayThrowDelay == tempObject.RelayThrowDelay &&
                this.PhotocellTransitionOff == tempObject.PhotocellTransitionOff &&
                this.AdcPhotocellOnOffEnabled == tempObject.AdcPhotocellOnOffEnabled &&
                this.CloudDetection == tempObject.CloudDetection &&
                this.PhotocellMode == tempObject.PhotocellMode &&
                this.DualZonePhotocellMode == tempObject.DualZonePhotocellMode &&
                this.DualZoneOffPoint == tempObject.DualZoneOffPoint &&
                this.TrackingPoles == tempObject.TrackingPoles &&
                this.BroadcastingPoles == tempObject.BroadcastingPoles &&
                this.LowerColorTemperature == tempObject.LowerColorTemperature &&
                this.UpperColorTemperature == tempObject.UpperColorTemperature &&
                this.RelayPosition == tempObject.RelayPosition &&
                this.CardNumber == tempObject.CardNumber &&
                this.CardColumn == tempObject.CardColumn &&
                this.ParentSerial == tempObject.ParentSerial &&
                this.Supports == tempObject.Supports)
            {
                // Reached only when the base comparison and every listed property agree.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether IsDeletableByUser.
        /// </summary>
        public bool IsDeletableByUser => ((LibraryKey != "526" && LibraryKey != "527") || IsVirtual) && !IsDc2DcSubDevice;

        /// <summary>
        /// Gets a value indicating whether IsArpPanel.
        /// </summary>
        public bool IsArpPanel => LibraryKey == "526";

        /// <summary>The name and system id, as the editor's serial overlap message names a device.</summary>
        public string NameAndHotel => $"{Name} ({HotelNumber})";

        /// <summary>
        /// Gets a value indicating whether IsArpRelay.
        /// </summary>
        public bool IsArpRelay => LibraryKey == "527";

        /// <summary>
        ///     Gets a value indicating whether IsDc2DcPanel.
        /// </summary>
        public bool IsDc2DcPanel => LibraryKey == "626" || LibraryKey == "635";

        /// <summary>
        ///     Gets a value indicating whether IsDc2DcSubDevice.
        /// </summary>
        public bool IsDc2DcSubDevice => LibraryKey == "628" || LibraryKey == "636";

        /// <summary>
        /// Gets a value indicating whether IsPartOfPanel.
        /// </summary>
        public bool IsPartOfPanel => this.IsArpPanel || this.IsDc2DcPanel || this.IsArpRelay || this.IsDc2DcSubDevice;

        /// <summary>
        ///     The SaveToXml write everything needed to Xml file.
        /// </summary>
        /// <param name="writer">The writer<see cref="XmlWriter" />.</param>
        /// <param name="systemData">System data model.</param>
        public override void SaveToXml(XmlWriter writer, App.SystemDataModel systemData)
        {
            // This opens the element that this method and the base class fill in. This method
            // writes no closing tag itself.
            writer.WriteStartElement(XmlNodeName);

            // The version is written with Convert.ToString, so 1.0 becomes "1". LoadFromXml in
            // this class does not read this attribute back.
            writer.WriteAttributeString("Version", Convert.ToString(CurrentVersion));

            // Library-gated settings are written only when a node is present and reports the
            // matching flag. A device with no node saves none of them and keeps its constructor
            // defaults on reload.
            if (this.LibraryNode != null)
            {
                // Each attribute name is the property name from nameof, the same key LoadFromXml
                // looks up, so renaming a property changes the file format and stops older files
                // from loading that value.
                if (this.LibraryNode.SunlightDiscountSupported)
                {
                    // Enum ToString writes the member name, or the plain number for a value with
                    // no name. Enum.TryParse on load accepts either form.
                    writer.WriteAttributeString(nameof(this.SunlightDiscountFactor), this.SunlightDiscountFactor.ToString());
                }

                if (this.LibraryNode.PhotocellTransitionOnSupported)
                {
                    writer.WriteAttributeString(nameof(this.PhotocellTransitionOn), this.PhotocellTransitionOn.ToString());
                }

                if (this.LibraryNode.PhotocellTransitionOffSupported)
                {
                    writer.WriteAttributeString(nameof(this.PhotocellTransitionOff), this.PhotocellTransitionOff.ToString());
                }

                if (this.LibraryNode.PhotocellOnOffSupported)
                {
                    writer.WriteAttributeString(nameof(this.AdcPhotocellOnOffEnabled), this.AdcPhotocellOnOffEnabled.ToString());
                }

                if (this.LibraryNode.CloudDetectionSupported)
                {
                    writer.WriteAttributeString(nameof(this.CloudDetection), this.CloudDetection.ToString());
                }

                if (this.LibraryNode.PhotocellModeSupported)
                {
                    writer.WriteAttributeString(nameof(this.PhotocellMode), this.PhotocellMode.ToString());
                }

                // Flags from here on carry no Supported suffix, but they gate writing in the same
                // way: one boolean per attribute.
                if (this.LibraryNode.PhotocellDualZoneMode)
                {
                    writer.WriteAttributeString(nameof(this.DualZonePhotocellMode), this.DualZonePhotocellMode.ToString());
                }

                if (this.LibraryNode.PhotocellDualZoneOffpoint)
                {
                    writer.WriteAttributeString(nameof(this.DualZoneOffPoint), this.DualZoneOffPoint.ToString());
                }

                if (this.LibraryNode.PasswordProtection)
                {
                    writer.WriteAttributeString(nameof(this.GfxPasswordProtection), this.GfxPasswordProtection.ToString());
                }

                if (this.LibraryNode.ScreenSaverTimeout)
                {
                    writer.WriteAttributeString(nameof(this.ScreenSaverTimeout), this.ScreenSaverTimeout.ToString());
                }

                if (this.LibraryNode.ScreenBacklightTimeout)
                {
                    writer.WriteAttributeString(nameof(this.BacklightTimeout), this.BacklightTimeout.ToString());
                }

                if (this.LibraryNode.ScreenOffTimeout)
                {
                    writer.WriteAttributeString(nameof(this.ScreenOffTimeout), this.ScreenOffTimeout.ToString());
                }

                if (this.LibraryNode.IdleScreenBrightness)
                {
                    writer.WriteAttributeString(nameof(this.IdleScreenBrightness), this.IdleScreenBrightness.ToString());
                }

                if (this.LibraryNode.ScreenBrightness)
                {
                    writer.WriteAttributeString(nameof(this.ScreenBrightness), this.ScreenBrightness.ToString());
                }

                if (this.LibraryNode.GfxScreenSaverMode)
                {
                    writer.WriteAttributeString(nameof(this.ScreenSaverMode), this.ScreenSaverMode.ToString());
                }

                // These three attributes are read back through setters that substitute Normal,
                // Zero or FiftyMS for zero or undefined values, so what reloads can differ from
                // what was written.
                if (this.LibraryNode.Microphonics)
                {
                    writer.WriteAttributeString(nameof(this.Microphonics), this.Microphonics.ToString());
                }

                if (this.LibraryNode.MicrophonicsGracePeriod)
                {
                    writer.WriteAttributeString(
                        nameof(this.MicrophonicsGracePeriod),
                        this.MicrophonicsGracePeriod.ToString());
                }

                // RelayThrowDelay is never seeded, so a device never assigned one saves the enum's
                // zero value name here when the flag is set.
                if (this.LibraryNode.RelayThrowDelay)
                {
                    writer.WriteAttributeString(nameof(this.RelayThrowDelay), this.RelayThrowDelay.ToString());
                }
            }

            // Positional values are written only when nonzero and do not depend on the library
            // node. A missing attribute reloads as 0, the constructor value, so 0 is carried
            // across by leaving it out.
            if (this.trackingPoles != 0)
            {
                writer.WriteAttributeString(nameof(this.TrackingPoles), this.TrackingPoles.ToString());
            }

            if (this.broadcastingPoles != 0)
            {
                writer.WriteAttributeString(nameof(this.BroadcastingPoles), this.BroadcastingPoles.ToString());
            }

            if (this.lowerColorTemperature != 0)
            {
                writer.WriteAttributeString(nameof(this.LowerColorTemperature), this.LowerColorTemperature.ToString());
            }

            if (this.upperColorTemperature != 0)
            {
                writer.WriteAttributeString(nameof(this.UpperColorTemperature), this.UpperColorTemperature.ToString());
            }

            if (this.relayPosition != 0)
            {
                writer.WriteAttributeString(nameof(this.RelayPosition), this.RelayPosition.ToString());
            }

            if (this.cardNumber != 0)
            {
                writer.WriteAttributeString(nameof(this.CardNumber), this.CardNumber.ToString());
            }

            if (this.cardColumn != 0)
            {
                writer.WriteAttributeString(nameof(this.CardColumn), this.CardColumn.ToString());
            }

            // ParentSerial is written in decimal, while ParentSerialAsString shows hex.
            // LoadFromXml parses decimal, so the two must stay matched: 6699 is stored as "6699"
            // and shown as "1A2B".
            if (this.parentSerial != 0)
            {
                writer.WriteAttributeString(nameof(this.ParentSerial), this.ParentSerial.ToString());
            }

            // Supports is written as decimal ulong text, which ulong.TryParse reads back
            // unchanged, up to ulong.MaxValue.
            if (this.supports != 0)
            {
                writer.WriteAttributeString(nameof(this.Supports), this.Supports.ToString());
            }

            // Because this runs last, every attribute above lands on the element before anything
            // the base class writes. An attribute added after this call would fail if the base had
            // already written child content.
            base.SaveToXml(writer, systemData);
        }

        /// <summary>
        ///     Load all information from xml. Does not include Outputs/Inputs.
        /// </summary>
        /// <param name="xmlNode">XmlNode.</param>
        /// <param name="systemData">System data.</param>
        /// <returns>Returns true if successful, or false if any parsing/conversion errors.</returns>
        public override bool LoadFromXml(XmlNode xmlNode, App.SystemDataModel systemData)
        {
            // xmlNode.Attributes is used without a null check. It is null for anything but an
            // element, so callers must pass the element that SaveToXml wrote.
            try
            {
                // Every attribute is optional, and a missing one leaves the current value in
                // place. A value that fails to parse is reported through ErrorHandler and also
                // left unchanged, then loading moves on to the next attribute, so a corrupt value
                // never makes this method return false.
                if (xmlNode.Attributes["SunlightDiscountFactor"] != null)
                {
                    // This two-argument Enum.TryParse is case-sensitive. It accepts a member name
                    // or a numeric string, and a number with no named member still succeeds and is
                    // stored, because this setter has no range check.
                    if (!Enum.TryParse(
                        xmlNode.Attributes["SunlightDiscountFactor"].Value,
                        out Utility.FrescoFileUtilities.DalriRioSunlightDiscountValue tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for Sunlight Discount",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // The value goes through the setter, so listeners are notified during
                        // loading just as they are for user edits.
                        this.SunlightDiscountFactor = tempValue;
                    }
                }

                // Attribute names match the nameof keys written by SaveToXml. A file saved without
                // the support flag simply lacks this attribute.
                if (xmlNode.Attributes["PhotocellTransitionOn"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["PhotocellTransitionOn"].Value,
                        out Utility.FrescoFileUtilities.DalriRioPhotocellTransitionTime tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for Photocell Transition On",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter, with old and new values in the notification.
                        this.PhotocellTransitionOn = tempValue;
                    }
                }

                if (xmlNode.Attributes["PhotocellTransitionOff"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["PhotocellTransitionOff"].Value,
                        out Utility.FrescoFileUtilities.DalriRioPhotocellTransitionTime tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for Photocell Transition Off",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // The off transition shares its enum type with the on transition but is
                        // read from its own attribute.
                        this.PhotocellTransitionOff = tempValue;
                    }
                }

                // The attribute key is the property name, not the node flag
                // PhotocellOnOffSupported that gates writing it.
                if (xmlNode.Attributes["AdcPhotocellOnOffEnabled"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["AdcPhotocellOnOffEnabled"].Value,
                        out Utility.FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for ADC Photocell On-Off Enable field",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.AdcPhotocellOnOffEnabled = tempValue;
                    }
                }

                if (xmlNode.Attributes["CloudDetection"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["CloudDetection"].Value,
                        out Utility.FrescoFileUtilities.DalriRioEnabledState tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for Cloud Detection",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.CloudDetection = tempValue;
                    }
                }

                if (xmlNode.Attributes["PhotocellMode"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["PhotocellMode"].Value,
                        out Utility.FrescoFileUtilities.DalriRioPhotocellMode tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for Photocell Mode",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.PhotocellMode = tempValue;
                    }
                }

                if (xmlNode.Attributes["DualZonePhotocellMode"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["DualZonePhotocellMode"].Value,
                        out Utility.FrescoFileUtilities.DalriRioPhotocellDualZoneMode tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for Photocell Dual Zone Mode",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.DualZonePhotocellMode = tempValue;
                    }
                }

                if (xmlNode.Attributes["DualZoneOffPoint"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["DualZoneOffPoint"].Value,
                        out Utility.FrescoFileUtilities.DalriRioDualZoneOffPoint tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for Photocell Dual Zone Off Point",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.DualZoneOffPoint = tempValue;
                    }
                }

                if (xmlNode.Attributes["GfxPasswordProtection"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["GfxPasswordProtection"].Value,
                        out Utility.FrescoFileUtilities.FirmwareDalriRioGfxPasswordProtectionType tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for GFX Password Protection",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        this.GfxPasswordProtection = tempValue;
                    }
                }

                // All three timeouts parse into the same enum type, each from its own attribute.
                // One corrupt timeout does not affect the other two.
                if (xmlNode.Attributes["ScreenSaverTimeout"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["ScreenSaverTimeout"].Value,
                        out Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for GFX Screen Saver Timeout",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.ScreenSaverTimeout = tempValue;
                    }
                }

                if (xmlNode.Attributes["BacklightTimeout"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["BacklightTimeout"].Value,
                        out Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for GFX Back Light Timeout",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.BacklightTimeout = tempValue;
                    }
                }

                if (xmlNode.Attributes["ScreenOffTimeout"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["ScreenOffTimeout"].Value,
                        out Utility.FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for GFX Screen Timeout",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.ScreenOffTimeout = tempValue;
                    }
                }

                if (xmlNode.Attributes["IdleScreenBrightness"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["IdleScreenBrightness"].Value,
                        out Utility.FrescoFileUtilities.FirmwareDalriRioGfxIdleScreenBrightness tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for GFX Idle Screen Brightness",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.IdleScreenBrightness = tempValue;
                    }
                }

                if (xmlNode.Attributes["ScreenBrightness"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["ScreenBrightness"].Value,
                        out Utility.FrescoFileUtilities.FirmwareDalriRioGfxActiveScreenBrightness tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for GFX Screen Brightness",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.ScreenBrightness = tempValue;
                    }
                }

                if (xmlNode.Attributes["ScreenSaverMode"] != null)
                {
                    if (!Enum.TryParse(
                        xmlNode.Attributes["ScreenSaverMode"].Value,
                        out Utility.FrescoFileUtilities.FirmwareDalriRioScreenSaverMode tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for GFX screen saver mode",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.ScreenSaverMode = tempValue;
                    }
                }

                if (xmlNode.Attributes["Microphonics"] != null)
                {
                    // Here TryParse only validates, and its result is thrown away through the
                    // discard.
                    if (!Enum.TryParse(xmlNode.Attributes["Microphonics"].Value, out Utility.FrescoFileUtilities.DalriRioMicrophonics _))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for micro-phonics setting",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Enum.Parse reads the same text again, which cannot fail after the check
                        // above. The setter then stores Normal in place of the zero value.
                        this.Microphonics = (Utility.FrescoFileUtilities.DalriRioMicrophonics)Enum.Parse(
                            typeof(Utility.FrescoFileUtilities.DalriRioMicrophonics),
                            xmlNode.Attributes["Microphonics"].Value);
                    }
                }

                if (xmlNode.Attributes["MicrophonicsGracePeriod"] != null)
                {
                    // This is the same validate-then-parse pattern as Microphonics.
                    if (!Enum.TryParse(
                        xmlNode.Attributes["MicrophonicsGracePeriod"].Value,
                        out Utility.FrescoFileUtilities.DalriRioMicrophonicsGracePeriod _))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for micro-phonics grace period",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // After parsing, the setter stores Zero in place of the enum's numeric
                        // zero.
                        this.MicrophonicsGracePeriod = (Utility.FrescoFileUtilities.DalriRioMicrophonicsGracePeriod)Enum
                            .Parse(
                                typeof(Utility.FrescoFileUtilities.DalriRioMicrophonicsGracePeriod),
                                xmlNode.Attributes["MicrophonicsGracePeriod"].Value);
                    }
                }

                if (xmlNode.Attributes["RelayThrowDelay"] != null)
                {
                    // A numeric string with no named member passes this check.
                    if (!Enum.TryParse(
                        xmlNode.Attributes["RelayThrowDelay"].Value,
                        out Utility.FrescoFileUtilities.DalriRioRelayThrowDelay _))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for relay throw delay",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // An undefined number that got past TryParse is stored as FiftyMS by the
                        // setter's IsDefined check.
                        this.RelayThrowDelay = (Utility.FrescoFileUtilities.DalriRioRelayThrowDelay)Enum.Parse(
                            typeof(Utility.FrescoFileUtilities.DalriRioRelayThrowDelay),
                            xmlNode.Attributes["RelayThrowDelay"].Value);
                    }
                }

                if (xmlNode.Attributes["TrackingPoles"] != null)
                {
                    // byte.TryParse rejects values over 255, so "300" is reported as corrupt
                    // rather than wrapped.
                    if (!byte.TryParse(xmlNode.Attributes["TrackingPoles"].Value, out byte tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for tracking poles",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.TrackingPoles = tempValue;
                    }
                }

                if (xmlNode.Attributes["BroadcastingPoles"] != null)
                {
                    if (!byte.TryParse(xmlNode.Attributes["BroadcastingPoles"].Value, out byte tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for broadcasting poles",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.BroadcastingPoles = tempValue;
                    }
                }

                if (xmlNode.Attributes["LowerColorTemperature"] != null)
                {
                    if (!byte.TryParse(xmlNode.Attributes["LowerColorTemperature"].Value, out byte tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for lower color temperature",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.LowerColorTemperature = tempValue;
                    }
                }

                if (xmlNode.Attributes["UpperColorTemperature"] != null)
                {
                    if (!byte.TryParse(xmlNode.Attributes["UpperColorTemperature"].Value, out byte tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for upper color temperature",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.UpperColorTemperature = tempValue;
                    }
                }

                if (xmlNode.Attributes["RelayPosition"] != null)
                {
                    if (!byte.TryParse(xmlNode.Attributes["RelayPosition"].Value, out byte tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for relay position",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.RelayPosition = tempValue;
                    }
                }

                if (xmlNode.Attributes["CardNumber"] != null)
                {
                    if (!byte.TryParse(xmlNode.Attributes["CardNumber"].Value, out byte tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for card number",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.CardNumber = tempValue;
                    }
                }

                if (xmlNode.Attributes["CardColumn"] != null)
                {
                    if (!byte.TryParse(xmlNode.Attributes["CardColumn"].Value, out byte tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for card column",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // Stored through the setter.
                        this.CardColumn = tempValue;
                    }
                }

                if (xmlNode.Attributes["ParentSerial"] != null)
                {
                    // Only decimal text parses, matching SaveToXml. The hex form shown by
                    // ParentSerialAsString, such as "1A2B", fails here and is reported as corrupt.
                    if (!uint.TryParse(xmlNode.Attributes["ParentSerial"].Value, out uint tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for parent serial",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        // The setter also announces HasParentSerial and ParentSerialAsString when
                        // the value changes.
                        this.ParentSerial = tempValue;
                    }
                }

                if (xmlNode.Attributes["Supports"] != null)
                {
                    // Decimal ulong text, as SaveToXml writes it.
                    if (!ulong.TryParse(xmlNode.Attributes["Supports"].Value, out ulong tempValue))
                    {
                        Utility.ErrorHandler.ErrorMessage(
                            "Error, corrupt value for supports",
                            Utility.ErrorTypes.CorruptedData,
                            MethodBase.GetCurrentMethod().Name,
                            null,
                            TraceEventType.Error);
                    }
                    else
                    {
                        this.Supports = tempValue;
                    }
                }

                // The base class reads its own data last, and its return value is ignored, so this
                // method's result depends only on whether an IOException was caught.
                base.LoadFromXml(xmlNode, systemData);
            }
            catch (System.IO.IOException ex)
            {
                // Only IOException is caught. Any other exception raised while reading attributes
                // or inside the base load propagates to the caller.
                Utility.ErrorHandler.ErrorMessage(
                    "Error reading project file.",
                    Utility.ErrorTypes.FileError,
                    MethodBase.GetCurrentMethod().Name,
                    ex,
                    TraceEventType.Error);
                // Values read before the failure stay in place. The caller gets false with a
                // partly loaded device.
                return false;
            }

            // True even when individual attributes were reported as corrupt and skipped.
            return true;
        }

        /// <summary>
        ///     Load all information from xml. Does not include Outputs/Inputs.
        /// </summary>
        /// <param name="xmlNode">XmlNode.</param>
        /// <param name="systemData">System data.</param>
        /// <param name="library">Library Instance.</param>
        /// <returns>Returns DalriRioDeviceModel instance.</returns>
        public static DalriRioDeviceModel LoadFromXml(XmlNode xmlNode, App.SystemDataModel systemData, LibraryLoaders.DalriRioLibrary library)
        {
            // The key is empty when the attribute is absent, and the empty key is still passed to
            // the library lookup.
            var tempLibraryKey = string.Empty;

            if (xmlNode.Attributes["LibraryKey"] != null)
            {
                tempLibraryKey = xmlNode.Attributes["LibraryKey"].Value;
            }

            // The one-argument constructor is used, so no outputs or inputs are created.
            // DeviceName, NetworkId, HardwareType and the other fields the longer constructor
            // copies are not set here. The node the library returns is stored as is.
            var deviceModel = new DalriRioDeviceModel(library.GetNodeByModelId(tempLibraryKey));

            // The instance LoadFromXml result is discarded, so even after a caught IOException a
            // device is returned with whatever was read before the failure.
            deviceModel.LoadFromXml(xmlNode, systemData);

            // The caller owns the new device. Nothing here adds it to systemData.
            return deviceModel;
        }
    }
}
