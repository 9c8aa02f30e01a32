/*
 * Hosts the zone tree control and binds it to a zones-and-outputs view model built from a main
 * document, given either to the constructor or later through MainDocument; each assignment builds
 * a new view model and makes it the data context.
 */
using System.Windows.Controls;

namespace PC_Config_Software.Zone.View {
  /// <summary>
  /// Interaction logic for ZoneTreeViewControl.xaml
  /// </summary>
  public partial class ZoneTreeViewControl : UserControl {
    public ZoneTreeViewControl() {
      InitializeComponent();
    }

    public ZoneTreeViewControl(PC_Config_Software.App.MainDocumentClass mainDocument) : this() {
      this.ZonesAndOutputs = new ViewModel.ZonesAndOutputsViewModel(mainDocument);
      this.DataContext = this.ZonesAndOutputs;
    }

    public PC_Config_Software.App.MainDocumentClass MainDocument {
      set {
        this.ZonesAndOutputs = new ViewModel.ZonesAndOutputsViewModel(value);
        this.DataContext = this.ZonesAndOutputs;
      }
    }

    public ViewModel.ZonesAndOutputsViewModel ZonesAndOutputs { get; private set; }
  }
}
