/*
 * Code-behind for a zone data grid that lets a user drag several selected rows out as one drag,
 * and accepts tree view zone items dropped onto it to remove a zone from its group. A press
 * records startPoint and builds the Selected list, a move past the system drag distance starts the
 * drag with that list, and the release ends it. On release, if no drag happened and neither Shift
 * nor Ctrl is held, the grid is cut back to the clicked row; mouse-down holds this back so a
 * multi-row drag can start. The handlers share startPoint, Selected and IsDragging.
 */
using FrescoUI.Utility;
using NLog;
using PC_Config_Software.Group.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC_Config_Software.Group.View
{
    /// <summary>
    /// Interaction logic for ZonesView.xaml
    /// </summary>
    public partial class ZonesView : UserControl
    {

        /// <summary>
        /// Each handler's catch block writes its exception here as a warning, so a failing handler
        /// doesn't stop the view.
        /// </summary>
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Press position from GetPosition(null); null means no press is in progress, which stops
        /// MouseMove from starting a drag.
        /// </summary>
        private Point? startPoint;
        /// <summary>
        /// Zones to drag, built at mouse-down, refilled from the grid at move if empty, and cleared
        /// by mouse-up or by a press outside any row.
        /// </summary>
        private List<Zone.ZoneModel> Selected { get; set; } = new List<Zone.ZoneModel>();

        public ZonesView()
        {
            InitializeComponent();
        }

        private void DataGridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                startPoint = e.GetPosition(null);

                // A press that lands inside a row is traced up to its DataGridRow; a press
                // anywhere else clears Selected.
                if (e.OriginalSource is FrameworkElement element && element.FindParent<DataGridRow>() is DataGridRow dataGridRow)
                {
                    if (dataGridRow.IsSelected)
                    {
                        // Copies the grid's selection before the grid reacts to this press.
                        Selected = dataGrid.SelectedItems.Cast<Zone.ZoneModel>().ToList();
                        if (Selected.Contains(dataGridRow.DataContext as Zone.ZoneModel))
                        {
                            // Handling the press on an already selected row stops the DataGrid
                            // from collapsing the multi-selection to this one row before a drag
                            // can begin. A Ctrl press is left to the grid so it can toggle the row off.
                            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                            {
                                // With Ctrl the grid will toggle this row off, so it is dropped
                                // from the drag list too.
                                Selected.Remove(dataGridRow.DataContext as Zone.ZoneModel);
                            }
                            else
                            {
                                e.Handled = true;
                            }
                        }
                        else
                        {
                            // The row reports itself selected but its item isn't in SelectedItems,
                            // so it is added to keep it in the drag.
                            Selected.Add(dataGridRow.DataContext as Zone.ZoneModel);
                        }
                    }
                    else
                    {
                        // Selected is not reset here, so earlier entries stay alongside this row.
                        Selected.Add(dataGridRow.DataContext as Zone.ZoneModel);
                    }
                }
                else
                {
                    Selected.Clear();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, ex.Message);
            }
        }

        private bool IsDragging { get; set; }

        private void DataGridMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Get the current mouse position
                if (e.LeftButton == MouseButtonState.Pressed && !(e.OriginalSource.GetType() == typeof(System.Windows.Controls.Primitives.Thumb)) && startPoint.HasValue)
                {
                    Point mousePos = e.GetPosition(null);
                    // Example: start (100,50) and now (103,58) give diff (-3,-8), so the drag
                    // starts if 8 exceeds MinimumVerticalDragDistance, even though X barely moved.
                    Vector diff = startPoint.Value - mousePos;

                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        e.Handled = true;
                        IsDragging = true;
                        // After a press outside the rows Selected is empty, so the grid's current
                        // selection is used instead.
                        if (!Selected.Any())
                        {
                            Selected = dataGrid.SelectedItems.Cast<Zone.ZoneModel>().ToList();
                        }
                        // Any dragged zone the grid has dropped from its selection is selected
                        // again, so the highlight matches what is dragged.
                        foreach (Zone.ZoneModel zoneModel in Selected)
                        {
                            if (!(dataGrid.SelectedItems as System.Collections.IList).Contains(zoneModel))
                            {
                                (dataGrid.SelectedItems as System.Collections.IList).Add(zoneModel);
                            }
                        }

                        var data = new DataObject();

                        // Drop targets read the zone list under the "zoneModels" key.
                        data.SetData("zoneModels", Selected);
                        // DoDragDrop blocks until the drop ends; IsDragging stays true until
                        // mouse-up, which then skips the single-row collapse.
                        DragDrop.DoDragDrop(dataGrid, data, DragDropEffects.Copy);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, ex.Message);
            }
        }

        private void DataGrid_Drop(object sender, DragEventArgs e)
        {
            try
            {
                if (!(sender is DataGrid))
                {
                    return;
                }

                if(e.Data.GetDataPresent("treeViewZoneModel"))
                {
                    // The payload is a TreeViewItem whose DataContext is the zone and whose parent
                    // item's DataContext is the GroupViewModel, so removing the zone from that
                    // ZoneCollection takes it out of the group.
                    var item = e.Data.GetData("treeViewZoneModel") as TreeViewItem;
                    if(item != null)
                    {
                        var zone = item.DataContext as PC_Config_Software.Zone.ZoneModel;
                        if (zone != null)
                            (item.FindParent<TreeViewItem>().DataContext as GroupViewModel).ZoneCollection.Remove(zone);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, ex.Message);
            }
        }

        private void DataGrid_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data != null)
            {
                // Only tree view zone items get Move; any other data, including this grid's own
                // "zoneModels" drag, shows None.
                if(e.Data.GetDataPresent("treeViewZoneModel"))
                {
                    e.Effects = DragDropEffects.Move;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }
        }

        private void dataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Cleared so that later moves without a new press can't start a drag.
            startPoint = null;
            // This is a plain click with no drag, so the selection is cut back to the clicked row
            // here.
            if (!IsDragging && Selected.Any() && !Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && !Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                dataGrid.UnselectAllCells();
                dataGrid.UnselectAll();
                Selected.Clear();
                if (e.OriginalSource is FrameworkElement element && element.FindParent<DataGridRow>() is DataGridRow dataGridRow)
                {
                    if (element.FindParent<DataGridCell>() is DataGridCell dataGridCell)
                    {
                        // Puts the current cell where the user clicked.
                        dataGrid.CurrentCell = new DataGridCellInfo(dataGridCell);
                    }

                    dataGridRow.IsSelected = true;
                    dataGrid.Focus();
                }
            }
            IsDragging = false;
        }

    }
}
