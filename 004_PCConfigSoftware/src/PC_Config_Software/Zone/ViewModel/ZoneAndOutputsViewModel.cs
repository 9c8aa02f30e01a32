/*
 * Wraps one zone and its outputs as a tree node that starts expanded. ZoneId and ZoneName write
 * straight through to the ZoneModel passed in, so edits here change that same zone object, and
 * Outputs exposes the model's list directly.
 */
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone.Model;
using System;

namespace PC_Config_Software.Zone.ViewModel {

  public class ZoneAndOutputsViewModel : TreeViewItemBase {
    private readonly ZoneAndOutputsModel model;

    /// <summary>
    /// Initializes a new instance of the <see cref="ZoneAndOutputsViewModel" /> class.
    /// </summary>
    public ZoneAndOutputsViewModel(ZoneModel zone) {
      this.model = new ZoneAndOutputsModel() { Zone = zone };
      this.IsExpanded = true;
    }

    public uint ZoneId {
      get => this.model.Zone.Id;

      set {
        if (this.ZoneId == value) return;

        if (this.model.Zone.Id != value) {
          this.model.Zone.Id = value;
          this.RaisePropertyChanged(nameof(this.ZoneId));
        }
      }
    }

    public string ZoneName {
      get => this.model.Zone.Name;

      set {
        if (string.Equals(this.ZoneName, value, StringComparison.Ordinal)) return;

        if (this.model.Zone.Name != value) {
          this.model.Zone.Name = value;
          // Also announces "Name" for bindings that use that property name, then ZoneName below.
          this.RaisePropertyChanged("Name");
        }

        this.RaisePropertyChanged(nameof(this.ZoneName));
      }
    }

    public SortableBindingList<OutputViewModel> Outputs => this.model.Outputs;
  }
}
