using GalaSoft.MvvmLight;

namespace PC_Config_Software.Zone.ViewModel {
  /// <summary>
  /// Base class for all ViewModel classes displayed by TreeViewItems.  
  /// This acts as an adapter between a raw data object and a TreeViewItem.
  /// </summary>
  public class TreeViewItemBase : ViewModelBase {
    /// <summary>
    /// Backing field for the IsSelected property.
    /// </summary>
    private bool isselected;

    /// <summary>
    /// Backing field for the IsExpanded property.
    /// </summary>
    private bool isexpanded;

    /// <summary>
    /// Gets or sets a value indicating whether this instance is selected.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
    /// </value>
    public bool IsSelected {
      get => this.isselected;

      // Guarded so that only a real change is reported, which stops loops between the tree item
      // and this flag.
      set {
        if (value == this.isselected) return;

        this.isselected = value;
        this.RaisePropertyChanged(nameof(this.IsSelected));
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is expanded.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
    /// </value>
    public bool IsExpanded {
      get => this.isexpanded;

      set {
        // Same guard as IsSelected; the tree binds both flags two-way.
        if (value == this.isexpanded) return;

        this.isexpanded = value;
        this.RaisePropertyChanged(nameof(this.IsExpanded));
      }
    }
  }
}
