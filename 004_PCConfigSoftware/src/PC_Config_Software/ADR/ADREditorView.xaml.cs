using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using FrescoUI.Utility;

using PC_Config_Software.App;
using PC_Config_Software.Utility;

namespace PC_Config_Software.ADR
{
    /// <summary>
    /// Interaction logic for AdrEditorView.xaml
    /// </summary>
    public partial class AdrEditorView : UserControl
    {
        public AdrEditorViewModel AdrEditorViewModel
        {
            get { return (AdrEditorViewModel)DataContext; }
            set
            {
                DataContext = value;

                // Removing before adding keeps one subscription when the same view model is
                // assigned again, so a single change cannot set Dirty twice.
                AdrEditorViewModel.PropertyChanged -= AdrEditorViewModel_PropertyChanged;
                AdrEditorViewModel.PropertyChanged += AdrEditorViewModel_PropertyChanged;
            }
        }

        private void AdrEditorViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to AdrServers mark the document modified. Until MainDocument is set,
            // changes are ignored.
            if (MainDocument != null && e.PropertyName == nameof(AdrEditorViewModel.AdrServers))
            {
                MainDocument.Dirty = true;
            }
        }

        public MainDocumentClass MainDocument { get; set; }

        public AdrEditorView()
        {
            InitializeComponent();
        }

        // in the doubleclick event, it is set to edit mode then focused straight away, however, the editings 
        // will raise an ex - this is an open bug in framework. to get around it, can use following handler
        private void DataGridCell_GotFocus(object sender, RoutedEventArgs e)
        {
            // The flag is consumed here, so it skips exactly one focus event and the next one
            // edits as usual.
            if (OverrideGotFocus)
            {
                OverrideGotFocus = false;
                return;
            }
            WpfExtensions.DataGrid_EditAndFocus(adrDataGrid, e);
        }

        // following is to get around the bug where if double clicking after the first single click selected has occurred,
        // the textbox edit mode will have a really low right margin (it gets messed up on the second diff row).
        // so to overcome this have to
        // 1. MouseDoubleActivate = true on the textbox, which forces the edit mode (which still raises ex because of bug)
        // 2. override the next raising of the 'got focus' event so it doesnt mess up the textbox right margin
        private bool OverrideGotFocus { get; set; }

        private void DataGridColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // Only a header click during an edit sets the flag, so the cell focus that follows
            // does not re-enter edit mode.
            if (adrDataGrid.IsEditing())
            {
                OverrideGotFocus = true;
            }
        }

        #region EnterKeyCell/DataGrid bit

        private void dataGridInputs_GotFocus(object sender, RoutedEventArgs e)
        {
            WpfExtensions.DataGrid_EditAndFocus(sender as DataGrid, e);
        }

        #endregion
    }
}
