/*
 * Represents one ADR object that targets either a zone or a group and carries three percentage
 * levels (defaulting to 90, 80 and 70) plus opaque UndefinedData. ObjectType decides whether
 * ZoneId or GroupId is the active target. ObjectId and ObjectName derive from that choice and are
 * re-notified whenever any of the three inputs change. The object keeps its owning server and
 * SystemData so it can filter its pick lists against sibling objects. Error is not computed here;
 * it is assigned from outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;
using LanguageExt;
using LanguageExt.Common;
using PC_Config_Software.App;
using PC_Config_Software.Group.ViewModel;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using PC_Config_Software.Validation;
using PC_Config_Software.Zone;

namespace PC_Config_Software.ADR
{
  public class AdrObjectViewModel : ViewModelBase
  {
    /// <summary>
    /// Starts as Zone, the same value the XML loader falls back to.
    /// </summary>
    private FirmwareControlType2 _objectType = FirmwareControlType2.Zone;
    private uint _zoneId;
    private uint _groupId;
    private byte _lowPercentage = 90;
    private byte _mediumPercentage = 80;
    private byte _highPercentage = 70;
    private byte[] _undefinedData = new byte[0];
    private string _error;

    private SystemDataModel SystemData { get; }

    public ushort Id { get; }

    private AdrServerConfigurationViewModel AdrServerViewModel { get; }

    public FirmwareControlType2 ObjectType
    {
      get => this._objectType;
      set
      {
        if (this._objectType == value)
          return;
        this._objectType = value;
        this.RaisePropertyChanged(nameof (ObjectId));
        this.RaisePropertyChanged(nameof (ObjectName));
        this.RaisePropertyChanged(nameof (ObjectType));
      }
    }

    /// <summary>
    /// Only Zone and Group have a target. Any other ObjectType throws BottomException here.
    /// </summary>
    public uint ObjectId
    {
      get
      {
        switch (this.ObjectType)
        {
          case FirmwareControlType2.Zone:
            return this.ZoneId;
          case FirmwareControlType2.Group:
            return this.GroupId;
          default:
            throw new BottomException();
        }
      }
    }

    public uint ZoneId
    {
      get => this._zoneId;
      set
      {
        if (this._zoneId == value)
          return;
        this._zoneId = value;
        this.RaisePropertyChanged(nameof (ObjectId));
        this.RaisePropertyChanged(nameof (ObjectName));
        this.RaisePropertyChanged(nameof (ZoneId));
      }
    }

    public uint GroupId
    {
      get => this._groupId;
      set
      {
        if (this._groupId == value)
          return;
        this._groupId = value;
        this.RaisePropertyChanged(nameof (ObjectId));
        this.RaisePropertyChanged(nameof (ObjectName));
        this.RaisePropertyChanged(nameof (GroupId));
      }
    }

    /// <summary>
    /// Lists a zone if it is this object's own zone. Any other zone is listed only if neither
    /// ValidateAdr validator matches any object on the same server for that zone id.
    /// </summary>
    public IEnumerable<ZoneModel> FilteredZoneViewSource => this.SystemData.Zones.Collection.Where(zone => (int) zone.Id == (int) this.ZoneId || !this.AdrServerViewModel.AdrObjectViews.Any(ValidateAdr.ObjectIdIsDuplicatedValidator(this, zone.Id)) && !this.AdrServerViewModel.AdrObjectViews.Any(ValidateAdr.ZoneIdIsDuplicatedValidator(this.SystemData, zone.Id)));

    /// <summary>
    /// Unlike the zone list, groups use only the object-id validator and do not explicitly keep the
    /// current group.
    /// </summary>
    public IEnumerable<GroupViewModel> GroupViewSource => this.SystemData.Groups.Collection.Where(group => !this.AdrServerViewModel.AdrObjectViews.Any(ValidateAdr.ObjectIdIsDuplicatedValidator(this, group.Id)));

    public string ObjectName
    {
      get
      {
        switch (this.ObjectType)
        {
          case FirmwareControlType2.Zone:
            // An id with no matching zone or group shows as an empty name instead of failing.
            ZoneModel zone = this.SystemData.Zones.GetZone(this.ZoneId);
            if (zone != null)
              return zone.FormattedName;
            return "";
          case FirmwareControlType2.Group:
            GroupViewModel group = this.SystemData.Groups.GetGroup(this.GroupId);
            if (group != null)
              return group.FormattedName;
            return "";
          default:
            return "";
        }
      }
    }

    public byte LowPercentage
    {
      get => this._lowPercentage;
      set
      {
        if (this._lowPercentage == value)
          return;
        this._lowPercentage = value;
        this.RaisePropertyChanged(nameof (LowPercentage));
      }
    }

    public byte MediumPercentage
    {
      get => this._mediumPercentage;
      set
      {
        if (this._mediumPercentage == value)
          return;
        this._mediumPercentage = value;
        this.RaisePropertyChanged(nameof (MediumPercentage));
      }
    }

    public byte HighPercentage
    {
      get => this._highPercentage;
      set
      {
        if (this._highPercentage == value)
          return;
        this._highPercentage = value;
        this.RaisePropertyChanged(nameof (HighPercentage));
      }
    }

    public byte[] UndefinedData
    {
      get => this._undefinedData;
      set
      {
        // object.Equals compares array references here, so assigning a new array with identical
        // bytes still counts as a change and notifies.
        if (object.Equals((object) this._undefinedData, (object) value))
          return;
        this._undefinedData = value;
        this.RaisePropertyChanged(nameof (UndefinedData));
      }
    }

    /// <summary>
    /// Only null means no error. An empty string counts as an error.
    /// </summary>
    public bool HasError => this.Error != null;

    public string Error
    {
      get => this._error;
      set
      {
        // Uses ordinal comparison, so text that differs only in case is treated as a new error and
        // notifies.
        if (string.Equals(this._error, value, StringComparison.Ordinal))
          return;
        this._error = value;
        this.RaisePropertyChanged(nameof (HasError));
        this.RaisePropertyChanged(nameof (Error));
      }
    }

    /// <summary>
    /// Id is fixed for the object's lifetime; nothing here checks that it is unique on the server.
    /// </summary>
    public AdrObjectViewModel(
      ushort id,
      AdrServerConfigurationViewModel parent,
      SystemDataModel systemData)
    {
      this.Id = id;
      this.AdrServerViewModel = parent;
      this.SystemData = systemData;
    }
  }
}
