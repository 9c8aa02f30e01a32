/*
 * Shows the script item tree, passes its selection on, and moves items by drag and drop. A
 * selection change calls ScriptsViewModel.Select and then raises SelectedScriptItemChanged.
 * PreviewMouseDown records startPoint. MouseMove starts DoDragDrop once the pointer has moved past
 * the system drag distance, and draggedItem holds the selected item. While the drag runs, DragOver
 * shows whether the drop is allowed and Drop stores target. When DoDragDrop returns Move, the item
 * is cut and pasted through the current script controller. PreviewMouseDown also asks before the
 * user leaves a selected step that is not valid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NLog;
using PC_Config_Software.Scripts.ViewModel;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// Interaction logic for ScriptXmlView.xaml
    /// </summary>
    public partial class ScriptXmlView : UserControl
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();



        public ScriptXmlView()
        {
            InitializeComponent();
        }

        public event SelectionChangedEventHandler SelectedScriptItemChanged;

        private void ScriptTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            (DataContext as ScriptsViewModel)?.Select(e.NewValue as TreeViewItemViewModel);
            // The event args are null, so handlers must read the selection from the sender or the
            // tree.
            SelectedScriptItemChanged?.Invoke(sender, null);
        }

        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is TreeViewItem tvi)) return;
            tvi.BringIntoView();
        }

        private void ScriptTreeView_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                var currentPos = e.GetPosition(ScriptTreeView);

                // Walks up from the element under the pointer to the tree item it belongs to.
                // draggedItem was set in MouseMove before the drag started.
                var currentItem = GetNearestContainer(e.OriginalSource as UIElement);

                if (CheckDropTarget(draggedItem, currentItem) == true)
                    e.Effects = DragDropEffects.Move;
                else
                    e.Effects = DragDropEffects.None;
                // Errors raised during the check are logged and do not stop the drag.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "An error occurred while dragging");
            }
        }


        private void ScriptTreeView_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // The effect stays None unless both a dragged item and an item under the pointer
                // exist. target is only stored here and is used after DoDragDrop returns in
                // MouseMove.
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                var currentItem = GetNearestContainer(e.OriginalSource as UIElement);

                if (currentItem != null && draggedItem != null)
                {

                    target = currentItem;
                    e.Effects = DragDropEffects.Move;

                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "An error occurred while dragging");
            }
        }

        private TreeViewItemViewModel GetNearestContainer(DependencyObject element)
        {
            // Uses an exact type match, so subclasses of TreeViewItem are skipped. The result is
            // the Header cast, which is null if the header is not a TreeViewItemViewModel.
            for (; element != null; element = VisualTreeHelper.GetParent(element))
                if (element.GetType() == typeof(TreeViewItem))
                    return ((TreeViewItem)element).Header as TreeViewItemViewModel;

            return null;
        }

        private bool CheckDropTarget(TreeViewItemViewModel sourceItem, TreeViewItemViewModel targetItem)
        {
            // With no data context there is no controller, so every drop is refused.
            if (DataContext == null) return false;
            var sc = (DataContext as ScriptsViewModel).CurrentScriptController;

            // Check whether the target item is meeting your condition
            if (!sourceItem.Equals(targetItem) && sc.CanPaste(sourceItem, targetItem) && TargetIsNotChild(sourceItem, targetItem))
                return true;
            return false;
        }

        /// <summary>
        /// Returns false when target is source or any item below it, so an item cannot be dropped
        /// into its own subtree. For example, with source A and child B and a target of B, the call
        /// for B returns false and that false comes back up to A.
        /// </summary>
        private bool TargetIsNotChild(TreeViewItemViewModel source, TreeViewItemViewModel target)
        {

            foreach (TreeViewItemViewModel child in source.Children)
            {
                if (!TargetIsNotChild(child, target)) return (false);
            }

            if (target == source)
                return false;

            return true;

            
        }

        /// <summary>
        /// Moves the item by cutting the source and then pasting at the target, in that order,
        /// through the same controller.
        /// </summary>
        private void MoveItem(TreeViewItemViewModel sourceItem, TreeViewItemViewModel targetItem)
        {
            if (DataContext == null) return;
            var sc = (DataContext as ScriptsViewModel).CurrentScriptController;
            sc.CutItem(sourceItem);
            sc.PasteItem(targetItem);

        }

        private void ScriptTreeView_MouseMove(object sender, MouseEventArgs e)
        {

            // Presses on a Thumb, such as a scroll bar, record no startPoint, so dragging them
            // does not start a drag.
            if (e.LeftButton == MouseButtonState.Pressed && e.OriginalSource.GetType() != typeof(System.Windows.Controls.Primitives.Thumb) && startPoint != null)
            {

                // Get the current mouse position
                var mousePos = e.GetPosition(ScriptTreeView);
                var diff = startPoint.Value - mousePos;

                // Any axis past its system minimum starts a drag. For example, a press at (10,10)
                // and a move to (10,25) give diff.Y = -15, and its absolute value 15 is checked
                // against the vertical minimum.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    if (DataContext == null) return;
                    var sc = (DataContext as ScriptsViewModel).CurrentScriptController;
                    draggedItem = (TreeViewItemViewModel)ScriptTreeView.SelectedItem;
                    if (draggedItem != null && sc.CanCut())
                    {
                        // DoDragDrop blocks until the drop ends. DragOver and Drop run during this
                        // call and set target.
                        DragDropEffects finalDropEffect = DragDrop.DoDragDrop(ScriptTreeView,
                            ScriptTreeView.SelectedValue,
                            DragDropEffects.Move);
                        //Checking target is not null and item is 
                        //dragging(moving)
                        if ((finalDropEffect == DragDropEffects.Move) && (target != null))
                        {
                            // target is checked again before the move is carried out.
                            if (!draggedItem.Equals(target) && CheckDropTarget(draggedItem, target))
                            {
                                MoveItem(draggedItem, target);
                                // Both fields are reset only after a move. If the drop is refused
                                // they keep their values until the next drag sets them again.
                                target = null;
                                draggedItem = null;
                            }
                        }
                    }
                }
            }
        }


        private TreeViewItemViewModel draggedItem, target;

        private void ScriptTreeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
                if (e.LeftButton == MouseButtonState.Pressed && e.OriginalSource.GetType() != typeof(System.Windows.Controls.Primitives.Thumb))
                startPoint = e.GetPosition(ScriptTreeView);
            else
                startPoint = null;

            DependencyObject dep = e.OriginalSource as DependencyObject;

            while ((dep != null) && !(dep is TreeViewItem))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            if (!(dep is TreeViewItem treeViewItem)) return;

            if (!(sender is TreeView treeView)) return;


            // The selected step is not valid. Clicking it again is swallowed. Clicking another
            // item asks first and keeps the current step if the answer is No.
            if (treeView.SelectedItem != null && !((TreeViewItemViewModel) treeView.SelectedItem).IsValid() )
            {
                if (treeViewItem.Header != null && treeView.SelectedItem == treeViewItem.Header)
                {
                    e.Handled = true;
                    return;
                }

                if (MessageBox.Show(
                        "The current step is incomplete.  If you navigate away from it, it will be deleted.  Do you wish to leave the current step?",
                        "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Warning) ==  MessageBoxResult.No)
                {
                    e.Handled = true;

                    return;
                }

                // The handler is taken off while the selection is set in code and then put back.
                // Setting IsSelected to false and then true selects the clicked item even if it
                // was already marked selected. e.Handled is not set, so the click goes on.
                treeView.PreviewMouseDown -= ScriptTreeView_PreviewMouseDown;
                if (treeViewItem.IsSelected) treeViewItem.IsSelected = false;
                treeViewItem.IsSelected = true;
                treeView.PreviewMouseDown += ScriptTreeView_PreviewMouseDown;

            }
        }

        /// <summary>
        /// Null means no left press was recorded, and MouseMove will not start a drag.
        /// </summary>
        private Point? startPoint = null;
    }
}
