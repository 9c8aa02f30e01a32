/*
 * Builds a dialog that writes one value into many selected output grid cells at once. The
 * constructor keeps only cells in visible columns and turns each column header into a Has* flag
 * that records which kinds of value the selection touches. The value properties hold what the user
 * enters, and each value setter also raises a change for SaveCommand. ExecuteSave walks the kept
 * cells again, matches the same header strings and writes the matching value into each row's
 * OutputViewModel. The header strings in both switches must match each other and the grid's column
 * headers exactly, or those cells are silently left alone.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using FrescoUI.Utility;
using PC_Config_Software.App;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.Outputs.ViewModel
{
    /// <summary>
    /// Edits are held here and reach the rows only when SaveCommand runs, so closing the dialog
    /// without saving leaves every row unchanged.
    /// </summary>
    public class OutputGridMassChangeViewModel : ViewModelBase
    {
        /// <summary>
        /// A private list built in the constructor, so later changes to the caller's selection list
        /// do not change which cells ExecuteSave writes.
        /// </summary>
        private readonly IList<System.Windows.Controls.DataGridCellInfo> localSelectedCells;

        /// <summary>
        /// The Has* flags are set from the column headers in the constructor; ExecuteSave does not
        /// read them and works out each cell's column again from its header.
        /// </summary>
        private bool hasZone;
        private uint zoneId;

        private bool hasThreshold;
        private int threshold;

        /// <summary>
        /// Low and High Set each have separate LV and HV flags and values, because the range that
        /// applies depends on the output type of each selected row.
        /// </summary>
        private bool hasLowLVSet;
        private bool hasLowHVSet;

        private bool hasHighLVSet;
        private bool hasHighHVSet;

        private bool hasDalriRioRelayState;
        private FrescoFileUtilities.FirmwareDalriRioRelayType dalririoRelayState;

        private bool hasRelayType;
        private RelayType relayType;

        private bool hasAlarmInputState;
        private DalriRioRelayStates alarmInputState;

        private bool hasRelayMode;
        private DalriRioRelayMode relayMode;

        private bool hasRelayEndState;

        private bool hasRelayThrowDelay;

        private bool hasDimmerRate;

        private bool hasDualZoneOffset;

        private bool hasFollowPhotocellMode;

        /// <summary>
        /// Starting set points used until the user edits them; ExecuteSave writes whatever is held,
        /// so an untouched field still writes these numbers, e.g. Low Set cells on a row using the
        /// HV value get 91.
        /// </summary>
        private int lowLVSet = 15;
        private int lowHVSet = 91;
        private int highLVSet = 56;
        private int highHVSet = 110;
        /// <summary>
        /// These two fields, like zoneId and threshold, start at their type's default value, which
        /// is what Save writes if the user never changes them.
        /// </summary>
        private DalriRioRelayStates relayEndState;
        private RelayThrowDelay relayThrowDelay;
        private FrescoFileUtilities.DalriRioDimmingRateType dimmerRate = FrescoFileUtilities.DalriRioDimmingRateType.Normal;
        private FrescoFileUtilities.DalriRioDualZoneOffset dualZoneOffset = FrescoFileUtilities.DalriRioDualZoneOffset.Positive0Percent;
        private FrescoFileUtilities.DalriRioFollowPhotocellMode followPhotocellMode = FrescoFileUtilities.DalriRioFollowPhotocellMode.Disabled;
        /// <summary>
        /// Created on first read of SaveCommand and reused after that.
        /// </summary>
        private DelegateCommand saveCommand;

        /// <summary>
        /// selectedCells must not be null, and every kept cell needs a Column with a non-null
        /// Header; a cell in the Low Set or High Set column must have an OutputViewModel as its
        /// Item, or the cast throws.
        /// </summary>
        public OutputGridMassChangeViewModel(IList<System.Windows.Controls.DataGridCellInfo> selectedCells, SystemDataModel systemData)
        {
            localSelectedCells = new List<System.Windows.Controls.DataGridCellInfo>();
            SystemData = systemData;
            for (int i = 0; i < selectedCells.Count; i++)
            {
                // Cells in hidden columns are dropped here, so they neither raise a flag nor get
                // written on save.
                if (selectedCells[i].Column.Visibility == System.Windows.Visibility.Visible)
                {
                    localSelectedCells.Add(selectedCells[i]);
                    // Matched on the header text; a visible cell whose header matches no case is
                    // still kept, and ExecuteSave's default branch then skips it.
                    switch (selectedCells[i].Column.Header.ToString())
                    {
                        case "Zone":
                            HasZone = true;
                            break;
                        case "Threshold":
                            HasThreshold = true;
                            break;
                        case "Low Set":
                            // Low-voltage dimmers and dalriRio relays use the LV value, and every
                            // other output type uses HV. A selection mixing both kinds sets both
                            // flags, and each row later gets the value for its own kind.
                            if (((OutputViewModel)selectedCells[i].Item).OutputType == Constants.OutputTypeEnum.DalriRioLowVoltageDimmer
                                 || ((OutputViewModel)selectedCells[i].Item).OutputType == Constants.OutputTypeEnum.DalriRioRelay)
                            {
                                HasLowLVSet = true;
                            }
                            else
                            {
                                HasLowHVSet = true;
                            }
                            break;
                        // Same per-type split as Low Set, with separate flags so the two columns
                        // can differ in which editors they need.
                        case "High Set":
                            if (((OutputViewModel)selectedCells[i].Item).OutputType == Constants.OutputTypeEnum.DalriRioLowVoltageDimmer
                                || ((OutputViewModel)selectedCells[i].Item).OutputType == Constants.OutputTypeEnum.DalriRioRelay)
                            {
                                HasHighLVSet = true;
                            }
                            else
                            {
                                HasHighHVSet = true;
                            }
                            break;
                        case "Relay State":
                            HasDalriRioRelayState = true;
                            break;
                        case "Alarm Input":
                            HasAlarmInputState = true;
                            break;
                        case "Relay":
                            HasRelayType = true;
                            break;
                        case "Relay Mode":
                            HasRelayMode = true;
                            break;
                        case "Relay End State":
                            HasRelayEndState = true;
                            break;
                        case "Relay Throw Delay":
                            HasRelayThrowDelay = true;
                            break;
                        case "Dimmer Rate":
                            HasDimmerRate = true;
                            break;
                        // The header contains a line break, and the case must include it to match.
                        case "Dual Zone\nOffset":
                            HasDualZoneOffset = true;
                            break;
                        case "Follow Photocell Mode":
                            HasFollowPhotocellMode = true;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Bindings that re-read this property after a "SaveCommand" change get the same instance,
        /// because the command is built only once.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    saveCommand = new DelegateCommand(ExecuteSave, CanExecuteSave);
                }
                return saveCommand;
            }
        }

        public SystemDataModel SystemData { get; }

        /// <summary>
        /// Each flag and value setter returns early when the value is unchanged, so no change event
        /// is raised for a no-op assignment.
        /// </summary>
        public bool HasZone
        {
            get { return hasZone; }
            set
            {
                if (hasZone == value)
                    return;
                hasZone = value;
                RaisePropertyChanged(nameof(HasZone));
            }
        }

        /// <summary>
        /// Value setters raise a change for SaveCommand before their own name; the Has* setters do
        /// not, since they only affect what is shown.
        /// </summary>
        public uint ZoneId
        {
            get { return zoneId; }
            set
            {
                if (zoneId == value)
                    return;
                zoneId = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(ZoneId));
            }
        }

        public bool HasThreshold
        {
            get { return hasThreshold; }
            set
            {
                if (hasThreshold == value)
                    return;
                hasThreshold = value;
                RaisePropertyChanged(nameof(HasThreshold));
            }
        }

        public int Threshold
        {
            get { return threshold; }
            set
            {
                if (threshold == value)
                    return;
                threshold = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(Threshold));
            }
        }

        public bool HasLowLVSet
        {
            get { return hasLowLVSet; }
            set
            {
                if (hasLowLVSet == value)
                    return;
                hasLowLVSet = value;
                RaisePropertyChanged(nameof(HasLowLVSet));
            }
        }

        public bool HasLowHVSet
        {
            get { return hasLowHVSet; }
            set
            {
                if (hasLowHVSet == value)
                    return;
                hasLowHVSet = value;
                RaisePropertyChanged(nameof(HasLowHVSet));
            }
        }

        public int LowLVSet
        {
            get { return lowLVSet; }
            set
            {
                if (lowLVSet == value)
                    return;
                lowLVSet = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(LowLVSet));
            }
        }

        public int LowHVSet
        {
            get { return lowHVSet; }
            set
            {
                if (lowHVSet == value)
                    return;
                lowHVSet = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(LowHVSet));
            }
        }

        public bool HasHighLVSet
        {
            get { return hasHighLVSet; }
            set
            {
                if (hasHighLVSet == value)
                    return;
                hasHighLVSet = value;
                RaisePropertyChanged(nameof(HasHighLVSet));
            }
        }

        public bool HasHighHVSet
        {
            get { return hasHighHVSet; }
            set
            {
                if (hasHighHVSet == value)
                    return;
                hasHighHVSet = value;
                RaisePropertyChanged(nameof(HasHighHVSet));
            }
        }

        public int HighLVSet
        {
            get { return highLVSet; }
            set
            {
                if (highLVSet == value)
                    return;
                highLVSet = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(HighLVSet));
            }
        }

        public int HighHVSet
        {
            get { return highHVSet; }
            set
            {
                if (highHVSet == value)
                    return;
                highHVSet = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(HighHVSet));
            }
        }

        public bool HasDalriRioRelayState
        {
            get { return hasDalriRioRelayState; }
            set
            {
                if (hasDalriRioRelayState == value)
                    return;
                hasDalriRioRelayState = value;
                RaisePropertyChanged(nameof(HasDalriRioRelayState));
            }
        }

        public FrescoFileUtilities.FirmwareDalriRioRelayType DalriRioRelayState
        {
            get { return dalririoRelayState; }
            set
            {
                if (dalririoRelayState == value)
                    return;
                dalririoRelayState = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(DalriRioRelayState));
            }
        }

        public bool HasRelayType
        {
            get { return hasRelayType; }
            set
            {
                if (hasRelayType == value)
                    return;
                hasRelayType = value;
                RaisePropertyChanged(nameof(HasRelayType));
            }
        }

        public Constants.RelayType RelayType
        {
            get { return relayType; }
            set
            {
                if (relayType == value)
                    return;
                relayType = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(RelayType));
            }
        }

        public bool HasAlarmInputState
        {
            get { return hasAlarmInputState; }
            set
            {
                if (hasAlarmInputState == value)
                    return;
                hasAlarmInputState = value;
                RaisePropertyChanged(nameof(HasAlarmInputState));
            }
        }

        public DalriRioRelayStates AlarmInputState
        {
            get { return alarmInputState; }
            set
            {
                if (alarmInputState == value)
                    return;
                alarmInputState = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(AlarmInputState));
            }
        }

        public bool HasRelayMode
        {
            get { return hasRelayMode; }
            set
            {
                if (hasRelayMode == value)
                    return;
                hasRelayMode = value;
                RaisePropertyChanged(nameof(HasRelayMode));
            }
        }

        public DalriRioRelayMode RelayMode
        {
            get { return relayMode; }
            set
            {
                if (relayMode == value)
                    return;
                relayMode = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(RelayMode));
            }
        }

        public bool HasRelayEndState
        {
            get { return hasRelayEndState; }
            set
            {
                if (hasRelayEndState == value)
                    return;
                hasRelayEndState = value;
                RaisePropertyChanged(nameof(HasRelayEndState));
            }
        }

        public DalriRioRelayStates RelayEndState
        {
            get { return relayEndState; }
            set
            {
                if (relayEndState == value)
                    return;
                relayEndState = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(RelayEndState));
            }
        }

        public bool HasRelayThrowDelay
        {
            get { return hasRelayThrowDelay; }
            set
            {
                if (hasRelayThrowDelay == value)
                    return;
                hasRelayThrowDelay = value;
                RaisePropertyChanged(nameof(HasRelayThrowDelay));
            }
        }

        public RelayThrowDelay RelayThrowDelay
        {
            get { return relayThrowDelay; }
            set
            {
                if (relayThrowDelay == value)
                    return;
                relayThrowDelay = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(RelayThrowDelay));
            }
        }

        public bool HasDimmerRate
        {
            get { return hasDimmerRate; }
            set
            {
                if (hasDimmerRate == value)
                    return;
                hasDimmerRate = value;
                RaisePropertyChanged(nameof(HasDimmerRate));
            }
        }

        public FrescoFileUtilities.DalriRioDimmingRateType DimmerRate
        {
            get { return dimmerRate; }
            set
            {
                if (dimmerRate == value)
                    return;
                dimmerRate = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(DimmerRate));
            }
        }

        public bool HasDualZoneOffset
        {
            get { return hasDualZoneOffset; }
            set
            {
                if (hasDualZoneOffset == value)
                    return;
                hasDualZoneOffset = value;
                RaisePropertyChanged(nameof(HasDualZoneOffset));
            }
        }

        public FrescoFileUtilities.DalriRioDualZoneOffset DualZoneOffset
        {
            get { return dualZoneOffset; }
            set
            {
                if (dualZoneOffset == value)
                    return;
                dualZoneOffset = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(DualZoneOffset));
            }
        }

        public bool HasFollowPhotocellMode
        {
            get { return hasFollowPhotocellMode; }
            set
            {
                if (hasFollowPhotocellMode == value)
                    return;
                hasFollowPhotocellMode = value;
                RaisePropertyChanged(nameof(HasFollowPhotocellMode));
            }
        }

        public FrescoFileUtilities.DalriRioFollowPhotocellMode FollowPhotocellMode
        {
            get { return followPhotocellMode; }
            set
            {
                if (followPhotocellMode == value)
                    return;
                followPhotocellMode = value;
                RaisePropertyChanged("SaveCommand");
                RaisePropertyChanged(nameof(FollowPhotocellMode));
            }
        }

        #region Methods

        /// <summary>
        /// Always true, so Save stays enabled even when nothing has been edited, and then the
        /// default values are written.
        /// </summary>
        private bool CanExecuteSave(object obj)
        {
            return true;
        }

        /// <summary>
        /// Writes one property per kept cell, so a row with cells in three columns is visited three
        /// times. Example: Zone cells on rows A and B, plus Low Set on A (a low-voltage dimmer) and
        /// on C (another type), give A.ZoneId = B.ZoneId = ZoneId, A.LowSet = LowLVSet and C.LowSet
        /// = LowHVSet. Every matched cell's Item must be an OutputViewModel, or the cast throws
        /// partway through and earlier rows keep their new values.
        /// </summary>
        private void ExecuteSave(object obj)
        {
            for (int i = 0; i < localSelectedCells.Count; i++)
            {
                switch (localSelectedCells[i].Column.Header.ToString())
                {
                    case "Zone":
                        ((OutputViewModel)localSelectedCells[i].Item).ZoneId = ZoneId;
                        break;
                    case "Threshold":
                        ((OutputViewModel)localSelectedCells[i].Item).Threshold = Threshold;
                        break;
                    case "Low Set":
                        // OutputType is read again here at save time instead of being taken from
                        // the flags set in the constructor.
                        if (((OutputViewModel)localSelectedCells[i].Item).OutputType == Constants.OutputTypeEnum.DalriRioLowVoltageDimmer
                            || ((OutputViewModel)localSelectedCells[i].Item).OutputType == Constants.OutputTypeEnum.DalriRioRelay)
                        {
                            ((OutputViewModel)localSelectedCells[i].Item).LowSet = LowLVSet;
                        }
                        else
                        {
                            ((OutputViewModel)localSelectedCells[i].Item).LowSet = LowHVSet;
                        }
                        break;
                    case "High Set":
                        if (((OutputViewModel)localSelectedCells[i].Item).OutputType == Constants.OutputTypeEnum.DalriRioLowVoltageDimmer
                            || ((OutputViewModel)localSelectedCells[i].Item).OutputType == Constants.OutputTypeEnum.DalriRioRelay)
                        {
                            ((OutputViewModel)localSelectedCells[i].Item).HighSet = HighLVSet;
                        }
                        else
                        {
                            ((OutputViewModel)localSelectedCells[i].Item).HighSet = HighHVSet;
                        }
                        break;
                    case "Relay State":
                        ((OutputViewModel)localSelectedCells[i].Item).DalriRioRelay = DalriRioRelayState;
                        break;
                    case "Relay":
                        ((OutputViewModel)localSelectedCells[i].Item).Relay = RelayType;
                        break;
                    case "Alarm Input":
                        ((OutputViewModel)localSelectedCells[i].Item).AlarmInputState = AlarmInputState;
                        break;
                    case "Relay Mode":
                        ((OutputViewModel)localSelectedCells[i].Item).RelayMode = RelayMode;
                        break;
                    case "Relay End State":
                        ((OutputViewModel)localSelectedCells[i].Item).RelayEndState = RelayEndState;
                        break;
                    case "Relay Throw Delay":
                        ((OutputViewModel)localSelectedCells[i].Item).RelayThrowDelay = RelayThrowDelay;
                        break;
                    case "Dimmer Rate":
                        ((OutputViewModel)localSelectedCells[i].Item).DimmerRateType = DimmerRate;
                        break;
                    case "Dual Zone\nOffset":
                        ((OutputViewModel)localSelectedCells[i].Item).DualZoneOffset = DualZoneOffset;
                        break;
                    case "Follow Photocell Mode":
                        ((OutputViewModel)localSelectedCells[i].Item).FollowPhotocellMode = FollowPhotocellMode;
                        break;
                    // Cells from columns without a mass-change value are left as they are.
                    default:
                        break;
                }
            }
        }
        #endregion


    }
}
