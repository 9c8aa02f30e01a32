/*
 * Backs a dialog for creating a batch of zones: it copies the ids already in use, proposes a free
 * start id, and checks the start id and count before Add hides the dialog window and passes this
 * instance to the callback, which does the creating. Validation also sets ErrorText, so the
 * message shown changes each time bindings query whether Add can run.
 */
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using PC_Config_Software.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PC_Config_Software.Zone.ViewModel {
  public class NewZoneIdViewModel : ViewModelBase {
    private ushort newZoneStartId;
    private ushort numberToCreate = 1;
    private string errorText;

    public NewZoneIdViewModel(IEnumerable<ushort> existingZoneIds, Action<NewZoneIdViewModel> onAddedCallback) {
      this.ExistingZoneIds = new HashSet<ushort>(existingZoneIds);
      Func<ushort, bool> isFreeId = s => !this.ExistingZoneIds.Contains(s);
      // Takes the first value NextUShorts yields for the free-id test and falls back to 1 when it
      // yields none.
      this.StartingZoneId = isFreeId.NextUShorts(1, true, 0, ushort.MaxValue).FirstOrDefault() ?? 1;
      this.OnAddedCallback = onAddedCallback;
    }

    public ushort StartingZoneId {
      get => this.newZoneStartId;

      set {
        if (this.newZoneStartId == value) return;
        this.newZoneStartId = value;
        this.RaisePropertyChanged(nameof(this.MaxNumberOfZones));
        this.RaisePropertyChanged(nameof(this.AddCommand));
        this.RaisePropertyChanged(nameof(this.StartingZoneId));
      }
    }

    public ushort NumberToCreate {
      get => this.numberToCreate;

      set {
        if (this.numberToCreate == value) return;
        this.numberToCreate = value;
        this.RaisePropertyChanged(nameof(this.AddCommand));
        this.RaisePropertyChanged(nameof(this.NumberToCreate));
      }
    }

    /// <summary>
    /// Counts free ids from StartingZoneId up to but not including 65535: a start of 10 with
    /// existing ids 10 and 20 gives (65535 - 10) - 2 = 65523.
    /// </summary>
    public int MaxNumberOfZones => (ushort.MaxValue - this.StartingZoneId) - this.ExistingZoneIds.Count(s => (s >= this.StartingZoneId) && (s < ushort.MaxValue));

    public Action<NewZoneIdViewModel> OnAddedCallback { get; }

    public HashSet<ushort> ExistingZoneIds { get; }

    public string ErrorText {
      get => this.errorText;

      private set {
        if (string.Equals(this.errorText, value, StringComparison.Ordinal)) return;
        this.errorText = value;
        this.RaisePropertyChanged(nameof(this.ErrorText));
      }
    }

    /// <summary>
    /// A new command is created on each read, so the AddCommand change notices make bindings take a
    /// fresh one.
    /// </summary>
    public ICommand AddCommand => new DelegateCommand(this.Add, this.CanAdd);

    private bool CanAdd(object obj) => this.ValidateZoneID();

    private bool ValidateZoneID() {
      if (this.StartingZoneId == ushort.MaxValue) {
        this.ErrorText = string.Format("Zone Id cannot be set to {0:x}", ushort.MaxValue);
        return false;
      }

      // Zero or fewer free ids also rejects a count of zero, since the count test alone would pass
      // it.
      if (this.MaxNumberOfZones <= 0 || this.NumberToCreate > this.MaxNumberOfZones) {
        this.ErrorText = "Zones to create exceed remaining zones";
        return false;
      }

      if (this.ExistingZoneIds.Contains(this.StartingZoneId)) {
        this.ErrorText = "Zone Id is not unique";
        return false;
      }

      this.ErrorText = "";
      return true;
    }

    private void Add(object obj) {
      // Expects the dialog window as the command parameter; it is hidden, not closed, before the
      // callback runs.
      var window = obj as Window;

      window.Hide();
      this.OnAddedCallback(this);
    }
  }
}
