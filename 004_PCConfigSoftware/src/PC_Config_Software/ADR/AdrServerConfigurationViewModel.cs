/*
 * Represents one ADR server configuration: a network id, a BACnet device id, opaque bytes, and its
 * ADR objects. Objects must be added and removed through Add and Delete, which manage the
 * PropertyChanged subscription. Each object property change is re-raised on the server under the
 * same name. Changes to an object's target fields, or adds and removes in the collection,
 * recompute every object's Error. IDataErrorInfo validation covers only BACnetDeviceId, comparing
 * it against the other servers held by SystemData.AdrEditorViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;
using LanguageExt;
using PC_Config_Software.App;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using PC_Config_Software.Validation;

namespace PC_Config_Software.ADR
{
  public class AdrServerConfigurationViewModel : ViewModelBase, IDataErrorInfo
  {
    private byte _networkId;
    private uint _bacnetDeviceId;
    private byte[] _undefinedData = new byte[0];
    private ObservableCollection<AdrObjectViewModel> _adrObjectViews { get; } = new ObservableCollection<AdrObjectViewModel>();

    private SystemDataModel SystemData { get; }

    public byte NetworkId
    {
      get => this._networkId;
      set
      {
        if (this._networkId == value)
          return;
        this._networkId = value;
        this.RaisePropertyChanged(nameof (NetworkId));
      }
    }

    public uint BACnetDeviceId
    {
      get => this._bacnetDeviceId;
      set
      {
        if (this._bacnetDeviceId == value)
          return;
        this._bacnetDeviceId = value;
        // "Item" is the default C# indexer name, so this tells bindings to re-read the this[]
        // error that depends on the BACnet id.
        this.RaisePropertyChanged("Item");
        this.RaisePropertyChanged(nameof (BACnetDeviceId));
      }
    }

    public IEnumerable<AdrObjectViewModel> AdrObjectViews => _adrObjectViews;

    public byte[] UndefinedData
    {
      get => this._undefinedData;
      set
      {
        if (object.Equals((object) this._undefinedData, (object) value))
          return;
        this._undefinedData = value;
        this.RaisePropertyChanged(nameof (UndefinedData));
      }
    }

    public AdrServerConfigurationViewModel(SystemDataModel systemData, IEnumerable<AdrObjectViewModel> adrObjects = null)
    {
        SystemData = systemData;
        if (adrObjects != null)
        {
            // Objects passed in are added before CollectionChanged is hooked up, so their errors
            // are not computed until the next change.
            adrObjects.Iter(Add);
        }
        this._adrObjectViews.CollectionChanged += AdrObjectViews_CollectionChanged;
    }

        private void AdrObjectViews_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(AdrObjectViews));
            // Only Add and Remove trigger revalidation. Replace, Move and Reset do not.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                UpdateErrorText();
            }
        }

        public void Add(AdrObjectViewModel adr)
    {
        adr.PropertyChanged += this.Adr_PropertyChanged;
        this._adrObjectViews.Add(adr);
    }

    public void Delete(AdrObjectViewModel adr)
    {
        adr.PropertyChanged -= this.Adr_PropertyChanged;
        this._adrObjectViews.Remove(adr);
    }

    private void Adr_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Forwarding the child's property name lets listeners on the server, such as the editor,
      // react to object edits.
      RaisePropertyChanged(e.PropertyName);

      if (e.PropertyName == nameof(AdrObjectViewModel.ZoneId) || 
          e.PropertyName == nameof(AdrObjectViewModel.GroupId) || 
          e.PropertyName == nameof(AdrObjectViewModel.ObjectType))
        UpdateErrorText();
    }

    /// <summary>
    /// Every object is revalidated, not just the one that changed, because a change on one object
    /// can create or clear an overlap reported on another.
    /// </summary>
    private void UpdateErrorText()
    {
      foreach (AdrObjectViewModel adrObjectView in AdrObjectViews)
      {
        AdrObjectViewModel o = adrObjectView;
        o.Error = AdrObjectViews
          .Find(ValidateAdr.ObjectIdIsDuplicatedValidator(o, o.ObjectId))
          .MatchUnsafe(
            s => $"This object's {o.ObjectType} {o.ObjectName} overlaps with ADR Object {s.Id}",
            () =>
            {
              // Group objects stop here with no error. Only zones are also checked for containment
              // by a group through the zone validator.
              if (o.ObjectType != FirmwareControlType2.Zone)
                return null;
              Option<AdrObjectViewModel> option = AdrObjectViews
                .Find(ValidateAdr.ZoneIdIsDuplicatedValidator(SystemData, o.ZoneId));
              return option.MatchUnsafe(s => $"This object's zone {o.ObjectName} is contained by the group {s.ObjectName} set for ADR Object {s.Id}", 
                () => null);
            });
      }
    }


    /// <summary>
    /// No whole-object error is reported; validation is per property through the indexer.
    /// </summary>
    public string Error => null;

    public string this[string columnName]
    {
      get
      {
        if (columnName == nameof (BACnetDeviceId))
        {
          // Looks for the first other server in the editor with the same BACnet id and, if found,
          // names its network id in the message. This requires SystemData.AdrEditorViewModel to be
          // set.
          Option<AdrServerConfigurationViewModel> option = SystemData.AdrEditorViewModel.AdrServers
            .Find(s => s != this && (int) s.BACnetDeviceId == (int) this.BACnetDeviceId);
          return option.MatchUnsafe(s => $"This configuration points to the same BACnet Id as the configuration for Network Id {s.NetworkId}", () => null);
        }
        return null;
      }
    }
  }
}
