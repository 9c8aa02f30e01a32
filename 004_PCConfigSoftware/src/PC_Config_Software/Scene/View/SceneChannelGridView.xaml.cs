/*
 * Shows a scene's channels in a data grid and opens a modal mass-change dialog over the selected
 * cells. Setting the view model registers for MainDocumentClass messages under that model's token;
 * the grid keeps fixed-column cells out of the selection, and a right-click runs the model's
 * mass-change command.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.Scene.ViewModel;
using PC_Config_Software.App;
using FrescoUI.Utility;

namespace PC_Config_Software.Scene.View
{
    /// <summary>
    /// Interaction logic for SceneChannelGridView.xaml
    /// </summary>
    public partial class SceneChannelGridView : UserControl
    {
        public SceneChannelGridView()
        {
            InitializeComponent();
        }

        public SceneViewModel Model
        {
            get { return DataContext as SceneViewModel; }
            set
            {
                DataContext = value;
               // The handler only receives messages sent with this model's ShowMassChangeDialog
               // token. The setter dereferences value, so assigning null throws here.
               Messenger.Default.Register<MainDocumentClass>(this, value.ShowMassChangeDialog, ShowMassChange);
            }
        }

        private void ShowMassChange(MainDocumentClass m)
        { 
            // Passes the grid's live selection, already filtered by
            // SceneChannelDataGrid_SelectedCellsChanged, so the dialog sees only editable columns.
            var massChange = new SceneChannelMassChangeViewModel(this.SceneChannelDataGrid.SelectedCells, m);
            SceneChannelMassChangeView view = new SceneChannelMassChangeView {DataContext = massChange};
            view.ShowDialog(AppWindow.MainApp);
        }

        /// <summary>
        /// Stops the selection of the wrong column cells.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectedCellsChangedEventArgs"/> instance containing the event data.</param>
        private void SceneChannelDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            List<DataGridCellInfo> removeList = new List<DataGridCellInfo>();
            foreach (DataGridCellInfo addedCells in e.AddedCells)
            {
                // Columns are matched by header text, so renaming one of these headers in the XAML
                // lets its cells become selectable.
                if (addedCells.Column.Header.ToString() == "Channel #" ||
                    addedCells.Column.Header.ToString() == "Name" ||
                    addedCells.Column.Header.ToString() == "Control" ||
                    addedCells.Column.Header.ToString() == "Control ID" ||
                    addedCells.Column.Header.ToString() == "Assignment" ||
                    addedCells.Column.Header.ToString() == "Edit Color")
                {
                    removeList.Add(addedCells);
                }
            }

            foreach (DataGridCellInfo remove in removeList)
            {
                SceneChannelDataGrid.SelectedCells.Remove(remove);
            }
        }

        private void SceneChannelDataGrid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var model = (SceneViewModel)DataContext;
            // Only the selected cells are checked here, while the view itself is passed to
            // Execute.
            if (model.MassChangeCommand.CanExecute(SceneChannelDataGrid.SelectedCells))
            {
                model.MassChangeCommand.Execute(this);
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Commits any pending cell edit so it reaches the bound data when the pointer leaves.
            this.SceneChannelDataGrid.CommitEdit();
        }
    }
}
