/*
 * Code-behind for a tree of groups and their zones, bound through a ViewModelLocator data context
 * to its GroupEditorViewModel. It answers messenger notifications by showing dialogs and sending
 * the results back under confirmation tokens. It also copies each tree selection into the editor
 * view model. It handles drag and drop: MouseLeftButtonDown records startPoint, and MouseMove
 * starts a drag of the selected zone item once the pointer passes the system drag distance.
 * DragOver picks the cursor effect, and Drop either moves that zone between groups or copies a
 * dropped "zoneModels" list into the target group.
 */
using System;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC_Config_Software.Group.View {
    public partial class GroupTreeView{
        /// <summary>
        /// One logger is shared by all instances; handler exceptions are logged as warnings and not
        /// rethrown, so a failed action leaves the tree as it was at that point.
        /// </summary>
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Written on each left mouse press and read by GroupTree_MouseMove to measure how far the
        /// pointer has travelled since.
        /// </summary>
        private Point startPoint;

        public GroupTreeView() {
            InitializeComponent();
            // Every NotificationMessage reaches DisplayGroupMessage; texts other than the three
            // handled cases fall through the switch and do nothing.
            Messenger.Default.Register<NotificationMessage>(this, DisplayGroupMessage);
        }

        private void DisplayGroupMessage(NotificationMessage m) {
            switch (m.Notification) {
                case "DeleteGroup":
                    var deleteResult = MessageBox.Show("Delete current group?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // The Yes or No answer goes back as a MessageBoxResult; this view does not
                    // delete anything itself.
                    Messenger.Default.Send(deleteResult, "DeleteGroupConfirmation");
                    break;
                case "AddGroup":
                    // Saved or not goes back under "AddGroupConfirmation", as the delete's answer does.
                    var added = new AddGroupView().ShowDialog(AppWindow.MainApp) == true;
                    // ShowDialog returns a nullable bool, so a null result is reported as No, the
                    // same as false.
                    Messenger.Default.Send(added ? MessageBoxResult.Yes : MessageBoxResult.No, "AddGroupConfirmation");
                    break;
                case "ChangeGroupId":
                    try {
                        // The shared ChangeGroupIdViewModel from the container is given the
                        // currently selected group and system data before the modal dialog opens,
                        // so the dialog works on that group; no result is sent back.
                        var changeIdView = new ChangeGroupIdView();
                        var viewModel = SimpleIoc.Default.GetInstance<ChangeGroupIdViewModel>();
                        var availableGroups = SimpleIoc.Default.GetInstance<GroupEditorViewModel>();
                        viewModel.Group = availableGroups.SelectedGroup;
                        viewModel.SystemData = availableGroups.SystemData;
                        changeIdView.ShowDialog(AppWindow.MainApp);
                    } catch (Exception e) {
                        Log.Warn(e, e.Message);
                    }
                    break;
            }
        }

        /// <summary>
        /// SelectedItem is stored first so GroupTree_MouseMove can drag it. A group item sets
        /// SelectedGroup and clears SelectedZone. A zone item sets SelectedZone plus the group of
        /// its parent item. Any other item clears both.
        /// </summary>
        private void TreeViewItem_Selected(object sender, RoutedEventArgs e) {
            try {
                if (DataContext == null) {
                    return;
                }
                var treeViewItem = e.OriginalSource as TreeViewItem;
                treeViewItem?.BringIntoView();
                // The exact-type test means a data context of any other type, including a
                // subclass, leaves the selection unchanged.
                if (DataContext.GetType() == typeof(ViewModelLocator)) {
                    if (e.OriginalSource is TreeViewItem tvi) {
                        ((ViewModelLocator)DataContext).GroupEditorViewModel.SelectedItem = tvi;
                        if (tvi.DataContext == null) {
                            return;
                        }
                        if (tvi.DataContext.GetType() == typeof(GroupViewModel)) {
                            ((ViewModelLocator)DataContext).GroupEditorViewModel.SelectedGroup = (GroupViewModel)tvi.DataContext;
                            ((ViewModelLocator)DataContext).GroupEditorViewModel.SelectedZone = null;
                        } else if (tvi.DataContext.GetType() == typeof(ZoneModel)) {
                            var zone = tvi.DataContext as ZoneModel;
                            if (zone != null) {
                                // The owning group is found by walking up to the enclosing
                                // TreeViewItem; if that item's data is not a GroupViewModel,
                                // SelectedGroup becomes null.
                                var parent = tvi.FindParent<TreeViewItem>();
                                ((ViewModelLocator)DataContext).GroupEditorViewModel.SelectedGroup = parent.DataContext as GroupViewModel;
                            }
                            ((ViewModelLocator)DataContext).GroupEditorViewModel.SelectedZone = (ZoneModel)tvi.DataContext;
                        } else {
                            ((ViewModelLocator)DataContext).GroupEditorViewModel.SelectedGroup = null;
                            ((ViewModelLocator)DataContext).GroupEditorViewModel.SelectedZone = null;
                        }
                    }
                }
            } catch (Exception ex) {
                Log.Warn(ex, ex.Message);
            }
        }

        private void GroupTree_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                startPoint = e.GetPosition(GroupTree);
                // Leaving the event unhandled lets other handlers on the route still see the
                // click.
                e.Handled = false;
            } catch (Exception ex) {
                Log.Warn(ex, ex.Message);
            }
        }

        /// <summary>
        /// Effects change only over a group or zone item: Move for a zone dragged within the tree,
        /// Copy for a "zoneModels" list, otherwise None. Off an item it stays as the system set it;
        /// the event is always marked handled.
        /// </summary>
        private void GroupTree_DragOver(object sender, DragEventArgs e) {
            if (e.OriginalSource is UIElement dropElement) {
                var tvi = dropElement.GetNearestContainer<TreeViewItem>();
                if (tvi != null && e.Data != null) {
                    if ((tvi.DataContext is GroupViewModel) || tvi.DataContext is ZoneModel) {
                        if (e.Data.GetDataPresent("treeViewZoneModel")) {
                            e.Effects = DragDropEffects.Move;
                        } else if (e.Data.GetDataPresent("zoneModels")) {
                            e.Effects = DragDropEffects.Copy;
                        } else {
                            e.Effects = DragDropEffects.None;
                        }
                    } else {
                        e.Effects = DragDropEffects.None;
                    }
                }
            }
            e.Handled = true;
        }

        private void GroupTree_MouseMove(object sender, MouseEventArgs e) {
            try {
                if (e.LeftButton == MouseButtonState.Pressed &&
                    e.OriginalSource.GetType() != typeof(System.Windows.Controls.Primitives.Thumb)) {
                    var position = e.GetPosition(GroupTree);
                    var diff = startPoint - position;
                    // If both minimums were 4, a pointer moved 5 pixels sideways starts a drag,
                    // while one moved 3 pixels each way does not.
                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance) {
                        if (DataContext == null) {
                            return;
                        }
                        // The drag carries the item last selected through TreeViewItem_Selected,
                        // not whatever item lies under the pointer; only zone items are dragged.
                        var selectedItem = ((ViewModelLocator)DataContext).GroupEditorViewModel.SelectedItem;
                        if (selectedItem != null) {
                            if (selectedItem.DataContext.GetType() == typeof(ZoneModel)) {
                                var data = new DataObject("treeViewZoneModel", selectedItem);
                                // DoDragDrop does not return until the drop or cancel completes,
                                // so GroupTree_Drop runs during this call.
                                DragDrop.DoDragDrop(GroupTree, data, DragDropEffects.Move);
                            }
                        }
                    }
                }
            }catch (Exception ex) {
                Log.Warn(ex, "Unable to move group tree");
            }
        }

        /// <summary>
        /// The zone is always removed from its current group, then added to the target group only
        /// when DoesZoneExist reports no zone with that Id there. If the target already holds such
        /// a zone, the move just drops it from the source.
        /// </summary>
        private void MoveItem(TreeViewItem sourceItem, TreeViewItem targetItem) {
            if (DataContext == null) {
                return;
            }
            try {
            
                if (sourceItem.DataContext.GetType() == typeof(ZoneModel)) {
                    var zone = (ZoneModel) sourceItem.DataContext;
                    var sourceAttachedGroup = sourceItem.FindParent<TreeViewItem>().DataContext as GroupViewModel;

                    if (targetItem.DataContext.GetType() == typeof(GroupViewModel)) {
                        var targetGroup = (GroupViewModel) targetItem.DataContext;
                        sourceAttachedGroup.ZoneCollection.Remove(zone);
                        if (targetGroup.DoesZoneExist(zone.Id) == false) {
                            targetGroup.ZoneCollection.Add(zone);
                        }
                    } else if (targetItem.DataContext.GetType() == typeof(ZoneModel)) {
                        // Dropping on a zone item targets the group that owns it, found through
                        // the enclosing TreeViewItem; with no parent group nothing changes.
                        var parent = targetItem.FindParent<TreeViewItem>();
                        if (parent != null) {
                            if (parent.DataContext is GroupViewModel targetGroup) {
                                sourceAttachedGroup.ZoneCollection.Remove(zone);
                                if (targetGroup.DoesZoneExist(zone.Id) == false) {
                                    targetGroup.ZoneCollection.Add(zone);
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                Log.Warn(ex, $"Unable to move {sourceItem} to {targetItem}");
            }    
        }

        /// <summary>
        /// Copying goes through GroupViewModel.AddZone and never touches the groups the zones came
        /// from. A zone target resolves to its parent group, and nothing happens if there is none.
        /// </summary>
        private void CopyItems(IEnumerable<ZoneModel> zones, TreeViewItem targetItem) {
            if (DataContext == null) {
                return;
            }
            try {
                if (targetItem.DataContext is GroupViewModel targetGroup) {
                    foreach(var zone in zones) {
                        targetGroup.AddZone(zone);
                    }
                } else if(targetItem.DataContext is ZoneModel) {
                    var assignedGroup = targetItem.FindParent<TreeViewItem>()?.DataContext as GroupViewModel;
                    if (assignedGroup != null) {
                        foreach (var zone in zones) {
                            assignedGroup.AddZone(zone);
                        }
                    }
                }
            } catch (Exception ex) {
                Log.Warn(ex, ex.Message);
            }
        }

        private void GroupTree_Drop(object sender, DragEventArgs e) {
            try {
                // Effects start as None and are raised only when a move or copy was actually
                // attempted, telling the drag source whether anything happened.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                // In-tree zone drags are checked before external zone lists, so data carrying both
                // formats is treated as a move.
                if (e.Data.GetDataPresent("treeViewZoneModel")) {
                    var targetItem = (e.OriginalSource as UIElement)?.GetNearestContainer<TreeViewItem>();
                    if (targetItem != null) {
                        // The payload is the TreeViewItem that GroupTree_MouseMove put into the
                        // DataObject, so MoveItem can reach its parent group.
                        var sourceItem = e.Data.GetData("treeViewZoneModel") as TreeViewItem;
                        if (sourceItem != null) {
                            MoveItem(sourceItem, targetItem);
                            e.Effects = DragDropEffects.Move;
                        }
                    }
                } else if (e.Data.GetDataPresent("zoneModels")) {
                    // Only a List<ZoneModel> payload is accepted; any other data under
                    // "zoneModels" is skipped.
                    if (e.Data.GetData("zoneModels") is List<ZoneModel> zones) {
                        var targetItem = (e.OriginalSource as UIElement)?.GetNearestContainer<TreeViewItem>();
                        if (targetItem != null) {
                            CopyItems(zones, targetItem);
                            e.Effects = DragDropEffects.Move;
                        }
                    }
                }
            }catch(Exception ex) {
                Log.Warn(ex, ex.Message);
            }
        }
    }
}
