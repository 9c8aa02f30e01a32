/*
 * Drives a dialog that renumbers one zone: the caller sets Zone and SystemData, the user edits
 * ProposedZoneId and UpdateAssignments, and ProcessZoneIdChangeCommand applies the change. Every
 * property change also raises a notice for the command property so bindings re-query whether it
 * can run. Zone and SystemData must both be set before the can-execute check runs, because it
 * reads the zone's id and looks up the new id in SystemData's zones.
 */
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using PC_Config_Software.App;
using System;
using System.Windows.Input;

namespace PC_Config_Software.Zone.ViewModel {
  public class ChangeZoneIdViewModel : ViewModelBase {
    private SystemDataModel systemData;
    private ZoneModel zone;
    /// <summary>
    /// Starts as the text of 65535, which the can-execute check rejects, so the command stays
    /// disabled until a Zone is assigned.
    /// </summary>
    private string proposedZoneId = ushort.MaxValue.ToString();
    private bool updateAssignments = true;
    private DelegateCommand processZoneIdChange;

    public ChangeZoneIdViewModel() {
    }

    public ZoneModel Zone {
      get => this.zone;

      set {
        if (Equals(this.zone, value)) return;
        this.Set(() => this.Zone, ref this.zone, value);
        // Resetting the proposal to the zone's current id leaves the command disabled until the
        // user enters a different id.
        this.ProposedZoneId = this.zone.Id.ToString();
        this.RaisePropertyChanged(nameof(this.ProcessZoneIdChangeCommand));
        this.RaisePropertyChanged(nameof(this.Zone));
      }
    }

    public SystemDataModel SystemData {
      get => this.systemData;

      set {
        if (Equals(this.systemData, value)) return;
        this.Set(() => this.SystemData, ref this.systemData, value);
        this.RaisePropertyChanged(nameof(this.ProcessZoneIdChangeCommand));
        this.RaisePropertyChanged(nameof(this.SystemData));
      }
    }

    public string ProposedZoneId {
      get => this.proposedZoneId;

      set {
        if (string.Equals(this.proposedZoneId, value, System.StringComparison.Ordinal)) return;
        this.Set(() => this.ProposedZoneId, ref this.proposedZoneId, value);
        this.RaisePropertyChanged(nameof(this.ProcessZoneIdChangeCommand));
        this.RaisePropertyChanged(nameof(this.ProposedZoneId));
      }
    }

    public bool UpdateAssignments {
      get => this.updateAssignments;

      set {
        if (value == this.updateAssignments) return;
        this.Set(() => this.UpdateAssignments, ref this.updateAssignments, value);
        this.RaisePropertyChanged(nameof(this.ProcessZoneIdChangeCommand));
        this.RaisePropertyChanged(nameof(this.UpdateAssignments));
      }
    }

    public ICommand ProcessZoneIdChangeCommand => 
      this.processZoneIdChange ?? (this.processZoneIdChange = new DelegateCommand(this.ProcessZoneIdChange, this.CanExecuteProcessZoneIdChange));

    private void ProcessZoneIdChange(object obj) {
      var defaultName = false;

      // Unparsable text or 0 ends the change without any effect.
      if (!uint.TryParse(this.ProposedZoneId, out var newId) || newId == 0) return;
      // The default-name test is made before the id changes; when it held, Name is set to empty
      // once the change is done.
      if (this.zone.Name == this.zone.DefaultName) {
        defaultName = true;
      }

      if (this.UpdateAssignments) {
        this.systemData.Zones.ChangeZoneIdAndAssignments(this.Zone.Id, newId, this.systemData);
      } else {
        // With UpdateAssignments off, assignments are removed under the old id first, since the id
        // changes on the next line.
        this.systemData.Zones.RemoveZoneAssignments(this.Zone.Id, this.systemData);
        this.systemData.Zones.ChangeZoneId(this.Zone.Id, newId);
      }
      if (defaultName) {
        this.Zone.Name = string.Empty;
      }
    }

    /// <summary>
    /// For a zone with id 5, "12" passes only if no zone 12 exists; "5", "0", "65535" or "abc"
    /// disable the command.
    /// </summary>
    private bool CanExecuteProcessZoneIdChange(object obj) =>
      uint.TryParse(this.ProposedZoneId, out var newId) && newId != ushort.MaxValue && newId != this.zone.Id && newId != 0 && (this.SystemData.Zones.GetZone(newId) == null);
  }
}
