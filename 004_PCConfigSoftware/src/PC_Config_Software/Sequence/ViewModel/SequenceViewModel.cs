using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using PC_Config_Software.Utility;


namespace PC_Config_Software.Sequence.ViewModel
{
    //----------------------------------------------------------------------
    /// <summary>
    /// View model representing selected sequence on the sequence view and 
    /// displaying in the sequence tree control
    /// </summary>
    public class SequenceViewModel : TreeViewItemViewModel, IComparable<SequenceViewModel>
    {
        #region Private Data Members

        /// <summary>
        /// Element name written by SaveToXml for the sequence. The loader does not check it;
        /// LoadFromXml only looks at the "name" attribute and at "Task" child elements.
        /// </summary>
        public const string XmlNodeName = "Sequence";        //!< XML node name

        TreeViewItemViewModel selectedItem;
        /// <summary>
        /// Holds the node for paste. After a cut it is the detached original node, after a copy it
        /// is a deep copy. PasteItem clears it, so one cut or copy allows only one paste.
        /// </summary>
        TreeViewItemViewModel cutItem = null;
        Model.SequenceModel dataModel;                      //!< Model for storing the data members of a sequence

        #endregion //Private Data Members

        //**********************************************************************
        /// <summary>
        /// Class Constructor
        /// </summary>
        public SequenceViewModel() : base(null, LazyLoadActive)
        {
            DataType = TaskItemType.Sequence;
            DataModel = new Model.SequenceModel();
            // Each add or remove of a direct child raises a change notice for NumberOfTasks, so
            // bindings to the task count stay current.
            Children.CollectionChanged += OnChildrenCollectionChanged;
        }

        #region Public Properties

        //----------------------------------------------------------------------
        /// <summary>
        /// Get/Sets the data model object
        /// </summary>
        public Model.SequenceModel DataModel
        {
            get { return dataModel; }
            set
            {
                // This only compares references. Assigning a different model raises no property
                // change, so bindings to Name do not refresh when the model is swapped.
                if (value != dataModel)
                {
                    dataModel = value;
                }
            }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// Get the number of tasks in this sequence
        /// </summary>
        public int NumberOfTasks
        {
            get { return this.Children.Count; }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// Get/Sets the name of the sequence
        /// </summary>
        public string Name
        {
            get
            {
                return DataModel.Header.Name;
            }
            set
            {
                // The change notice fires only when the name really differs. Setting the same name
                // again raises no event.
                if (value != DataModel.Header.Name)
                {
                    DataModel.Header.Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Gets the selected item in the sequence tree control(one instance of this class per sequence)
        /// Sets the property changed event handler for the selected item
        /// </summary>
        public TreeViewItemViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                //Remove the property changed event handler for the node
                if (selectedItem != null)
                {
                    // The handler must come off the old node before the field is overwritten.
                    // Otherwise a node that was once selected would keep raising dirty events for
                    // this sequence.
                    selectedItem.PropertyChanged -= OnSelectedItemPropertyChanged;
                }

                //Change the selected item
                selectedItem = value;
                OnPropertyChanged("SelectedItem");

                //Add the property changed event handler for the node
                if (selectedItem != null)
                {
                    // While a node is selected, its dirty events pass up through this sequence;
                    // see OnSelectedItemPropertyChanged.
                    selectedItem.PropertyChanged += OnSelectedItemPropertyChanged;
                }
            }
        }

        #endregion //Public Properties



        #region Public Methods

        //**********************************************************************
        /// <summary>
        /// This function adds a new item to the currently focused sequence.  The new
        /// item will contain the default data and is inserted after the current
        /// focused item.
        /// </summary>
        /// <returns>True if successful</returns>
        public bool AddNewItemAfterSelectedNode()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            // A container (condition, branch, loop, task or the sequence itself) gets the new node
            // as its first child. Any other node gets the new node as the next sibling under its
            // own parent.
            if (CanHaveChildren(SelectedItem.DataType))
            {
                TreeViewItemViewModel parent = SelectedItem;
                NodeViewModel node = new NodeViewModel(parent);
                // Index 0 puts the new node at the top of the container, not at the end.
                parent.Children.Insert(0, node);
                node.IsSelected = true;
                // Assigning SelectedItem also moves the dirty-event subscription onto the new
                // node.
                SelectedItem = node;
            }
            else if (SelectedItem.Parent != null)
            {
                TreeViewItemViewModel parent = SelectedItem.Parent;
                int previousSibling = SelectedItem.Parent.Children.IndexOf(SelectedItem);

                //Step sequence has been selected.  We need to add our new step after 
                //the current step at the appropriate level.
                NodeViewModel node = new NodeViewModel(parent);
                SelectedItem.Parent.Children.Insert(previousSibling + 1, node);
                node.IsSelected = true;
                SelectedItem = node;
            }

            // This also returns true when nothing was added, which happens when a leaf node has no
            // parent.
            return true;
        }

        //**********************************************************************
        /// <summary>
        /// This function adds a new item to the end of the currently selected node
        /// item to the currently focused sequence.  The new
        /// item will contain the default data and is inserted after the current
        /// focused item.
        /// </summary>
        /// <returns>True if successful</returns>
        public bool AddNewItemToEnd()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            TreeViewItemViewModel parent = SelectedItem;
            NodeViewModel node = new NodeViewModel(parent);
            // The node is added as the last child of the selected node, whatever its type. This
            // method does not check whether that type may have children.
            parent.Children.Add(node);
            node.IsSelected = true;
            SelectedItem = node;

            return true;
        }

        //**********************************************************************
        /// <summary>
        /// This function removes the currently selected treeview item.  
        /// </summary>
        /// <returns>True if successful</returns>
        public bool DeleteCurrentItem()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if (SelectedItem.Parent == null)
            {
                return false;
            }

            // The removed node stays in SelectedItem. The lines below still see it and deselect
            // it.
            SelectedItem.Parent.Children.Remove(SelectedItem);

            //Trigger a focus change event so that the to the sequence control
            //knows that the node has been deleted
            if (SelectedItem != null)
            {
                // Clearing IsSelected on the node that was removed lets the tree control see that
                // the selection has gone.
                SelectedItem.IsSelected = false;
            }

            return true;
        }

        //**********************************************************************
        /// <summary>
        /// This function moves the currently selected treeview item up one position.  
        /// The entire tree of the currently selected item will also be moved up.
        /// </summary>
        /// <returns>True if successful</returns>
        public bool MoveCurrentItemUp()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if (SelectedItem.Parent == null)
            {
                return false;
            }

            // Tasks cannot be moved with this command; they keep their order under the sequence.
            if (SelectedItem.DataType == TaskItemType.Task)
            {
                return false;
            }

            TreeViewItemViewModel currentItem = SelectedItem;
            TreeViewItemViewModel parentOfCurrentItem = SelectedItem.Parent;
            int indexOfItem = parentOfCurrentItem.Children.IndexOf(currentItem);

            if (indexOfItem != 0) //If there are sibling nodes
            {
                // If the sibling above can hold children, the node moves into it and becomes its
                // last child. For example, a step at index 2 with a loop at index 1 ends up as the
                // last child of that loop.
                if (CanHaveChildren(parentOfCurrentItem.Children[indexOfItem - 1].DataType))
                {
                    // Parent has to be changed as well as the collections. The Children
                    // collections alone do not update the back reference.
                    currentItem.Parent = parentOfCurrentItem.Children[indexOfItem - 1];
                    parentOfCurrentItem.Children[indexOfItem - 1].Children.Add(currentItem);
                    parentOfCurrentItem.Children.RemoveAt(indexOfItem);
                }
                else
                {
                    // The node is inserted above its old slot first, which pushes the old entry
                    // down by one. That is why the removal uses indexOfItem + 1. For example, with
                    // the item at 3, it is inserted at 2 and the old copy, now at 4, is removed.
                    parentOfCurrentItem.Children.Insert(indexOfItem - 1, currentItem);
                    parentOfCurrentItem.Children.RemoveAt(indexOfItem + 1);
                }

            }
            else //No sibling nodes - can only be a child node
            {
                // A first child moves out of its parent. If the parent sits directly under the
                // sequence, which means it is a task, the node goes to the end of the task before
                // it. Otherwise it goes just above its parent, one level up.
                if (parentOfCurrentItem.Parent != null)
                {
                    if (parentOfCurrentItem.Parent.DataType == TaskItemType.Sequence)
                    {
                        int indexOfParent = parentOfCurrentItem.Parent.Children.IndexOf(parentOfCurrentItem);
                        // The first task has no task above it, so a first child of the first task
                        // cannot move up.
                        if (indexOfParent == 0)
                        {
                            return false;
                        }
                        currentItem.Parent = parentOfCurrentItem.Parent.Children[indexOfParent - 1];
                        parentOfCurrentItem.Parent.Children[indexOfParent - 1].Children.Add(currentItem);
                        // Remove(currentItem) is used here because the node now appears in two
                        // collections, and removing it by index from its old parent would be less
                        // clear.
                        parentOfCurrentItem.Children.Remove(currentItem);
                    }
                    else
                    {
                        int indexOfParent = parentOfCurrentItem.Parent.Children.IndexOf(parentOfCurrentItem);
                        currentItem.Parent = parentOfCurrentItem.Parent;
                        // Inserting at the parent's index places the node just above the parent.
                        // The parent shifts down by one.
                        parentOfCurrentItem.Parent.Children.Insert(indexOfParent, currentItem);
                        parentOfCurrentItem.Children.Remove(currentItem);
                    }
                }
            }

            return true;
        }

        //**********************************************************************
        /// <summary>
        /// This function determines if it is possible to move the currently selected treeview item in an up direction 
        /// </summary>
        /// <returns>True if successful</returns>
        public bool CanMoveItemUp()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if (SelectedItem.Parent == null)
            {
                return false;
            }

            if (SelectedItem.DataType == TaskItemType.Task)
            {
                return false;
            }

            // This blocks direct children of the sequence, which are tasks. It overlaps with the
            // Task check above.
            if (SelectedItem.Parent.DataType == TaskItemType.Sequence)
            {
                return false;
            }

            // The first child of the first task cannot move up. This matches the early return in
            // MoveCurrentItemUp. The check assumes a Task parent always has a parent of its own,
            // the sequence.
            if ((SelectedItem.Parent.DataType == TaskItemType.Task) &&
                (SelectedItem.Parent.Parent.Children.IndexOf(SelectedItem.Parent) == 0) &&
                (SelectedItem.Parent.Children.IndexOf(SelectedItem) == 0))
            {
                return false;
            }

            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function moves the currently selected treeview item down one position.  
        /// The entire tree of the currently selected item will also be moved down.
        /// </summary>
        /// <returns>True if successful</returns>
        public bool MoveCurrentItemDown()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            // Unlike MoveCurrentItemUp, there is no null-parent check here. A node without a
            // parent would fail on the next lines.
            if (SelectedItem.DataType == TaskItemType.Task)
            {
                return false;
            }

            TreeViewItemViewModel currentItem = SelectedItem;
            TreeViewItemViewModel parentOfCurrentItem = SelectedItem.Parent;
            int indexOfItem = parentOfCurrentItem.Children.IndexOf(currentItem);

            if (indexOfItem < parentOfCurrentItem.Children.Count - 1) //If there are sibling nodes after this one
            {
                // This test counts the children of the next sibling, not whether its type can hold
                // children. An empty loop or condition is stepped over rather than entered.
                if (parentOfCurrentItem.Children[indexOfItem + 1].Children.Count > 0)
                {
                    currentItem.Parent = parentOfCurrentItem.Children[indexOfItem + 1];
                    // Entering the next sibling puts the node at its top, as its first child.
                    parentOfCurrentItem.Children[indexOfItem + 1].Children.Insert(0, currentItem);
                }
                else
                {
                    // Inserting at indexOfItem + 2 puts the node after the next sibling. The old
                    // entry is still at indexOfItem, so Remove deletes that earlier entry and
                    // leaves the new one.
                    parentOfCurrentItem.Children.Insert(indexOfItem + 2, currentItem);
                }

                // Remove deletes the first matching entry. In the sibling case that is the
                // original position, which comes before the inserted copy.
                parentOfCurrentItem.Children.Remove(currentItem);
                // The node is selected again so the tree follows it to the new place.
                currentItem.IsSelected = true;
            }
            else //No sibling nodes - can only be a child node
            {
                if (parentOfCurrentItem.Parent != null)
                {
                    int indexOfParent = parentOfCurrentItem.Parent.Children.IndexOf(parentOfCurrentItem);
                    // The last child of a task moves to the top of the next task. It relies on
                    // CanMoveItemDown to make sure a next task exists; the index indexOfParent + 1
                    // is not checked here.
                    if (parentOfCurrentItem.DataType == TaskItemType.Task)
                    {
                        currentItem.Parent = parentOfCurrentItem.Parent.Children[indexOfParent + 1];
                        parentOfCurrentItem.Parent.Children[indexOfParent + 1].Children.Insert(0, currentItem);
                    }
                    else
                    {
                        currentItem.Parent = parentOfCurrentItem.Parent;
                        // The last child of any other container moves out one level and lands just
                        // below its container.
                        parentOfCurrentItem.Parent.Children.Insert(indexOfParent + 1, currentItem);
                    }
                    parentOfCurrentItem.Children.Remove(currentItem);

                }
            }
            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function determines if it is possible to move the currently selected treeview item in an down direction 
        /// </summary>
        /// <returns>True if successful</returns>
        public bool CanMoveItemDown()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if ((SelectedItem.DataType == TaskItemType.Task) || (SelectedItem.DataType == TaskItemType.Sequence))
            {
                return false;
            }


            // The last child of the last task cannot move down. Other nodes are allowed even at
            // the bottom of a nested container, because MoveCurrentItemDown lifts them out.
            if ((SelectedItem.Parent.DataType == TaskItemType.Task) &&
                (SelectedItem.Parent.Children.IndexOf(SelectedItem) == (SelectedItem.Parent.Children.Count - 1)) &&
                (SelectedItem.Parent.Parent.Children.IndexOf(SelectedItem.Parent) == (SelectedItem.Parent.Parent.Children.Count - 1)))
            {
                return false;
            }

            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function moves the currently selected treeview item to the right(creating a child node) one position.  
        /// The children of the currently selected item will also be moved with the selected item.
        /// </summary>
        /// <returns>True if successful</returns>
        public bool MoveCurrentItemRight()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if ((SelectedItem.DataType == TaskItemType.Task) || (SelectedItem.DataType == TaskItemType.Sequence))
            {
                return false;
            }

            // This assumes SelectedItem has a parent. Task and Sequence nodes are already excluded
            // above.
            int indexOfItem = SelectedItem.Parent.Children.IndexOf(SelectedItem);
            //If no nodes are above this one, cannot be moved right
            if (indexOfItem == 0)
            {
                return false;
            }

            TreeViewItemViewModel previousParent = SelectedItem.Parent;

            // The node becomes the last child of the sibling above it. This method does not check
            // whether that sibling can hold children; CanMoveItemRight does.
            SelectedItem.Parent = SelectedItem.Parent.Children[indexOfItem - 1];
            previousParent.Children[indexOfItem - 1].Children.Add(SelectedItem);
            // The node was added to the sibling's children, not to this collection, so removing it
            // by its old index is still correct.
            previousParent.Children.RemoveAt(indexOfItem);

            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function determines if it is possible to move the currently selected treeview item in an right direction 
        /// </summary>
        /// <returns>True if successful</returns>
        public bool CanMoveItemRight()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if ((SelectedItem.DataType == TaskItemType.Task) || (SelectedItem.DataType == TaskItemType.Sequence))
            {
                return false;
            }

            int indexOfItem = SelectedItem.Parent.Children.IndexOf(SelectedItem);

            //Has a previous sibling node
            if (indexOfItem == 0)
            {
                return false;
            }

            // Indenting is allowed only when the sibling above is a container type.
            return CanHaveChildren(SelectedItem.Parent.Children[indexOfItem - 1].DataType);
        }


        //**********************************************************************
        /// <summary>
        /// This function moves the currently selected treeview item to the left(removes a child node level) one position.  
        /// If children exist for the selected item, the entire hierarchy will also be moved.
        /// </summary>
        /// <returns>True if successful</returns>
        public bool MoveCurrentItemLeft()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if ((SelectedItem.DataType == TaskItemType.Task) || (SelectedItem.DataType == TaskItemType.Sequence))
            {
                return false;
            }

            TreeViewItemViewModel parentItem = SelectedItem.Parent;

            //Cannot move the item left if the parent is the sequence or a task
            //Should not be possible based on the current hierarchicy subset
            if ((parentItem.DataType == TaskItemType.Sequence) || (parentItem.DataType == TaskItemType.Task))
            {
                return false;
            }

            //Somehow we have a sub item with no parent
            if (parentItem.Parent == null)
            {
                return false;
            }

            int indexOfItem = parentItem.Children.IndexOf(SelectedItem);
            //If the parent is a condition or a loop, then we need to determine if there are subsequent nodes that are still
            //children.
            if ((parentItem.DataType == TaskItemType.ConditionFalse) || (parentItem.DataType == TaskItemType.ConditionTrue))
            {
                // These null checks repeat the parentItem.Parent test above and never fire.
                if (parentItem.Parent == null)
                {
                    return false;
                }
                if (parentItem.Parent.Parent == null)
                {
                    return false;
                }
                // A node in a true or false branch skips the Condition level and goes to the end
                // of the condition's own parent. Only the selected node moves; its later siblings
                // stay in the branch.
                parentItem.Children[indexOfItem].Parent = parentItem.Parent.Parent;
                parentItem.Parent.Parent.Children.Add(parentItem.Children[indexOfItem]);
                parentItem.Children.RemoveAt(indexOfItem);
            }
            else if ((parentItem.DataType == TaskItemType.Loop) || (parentItem.DataType == TaskItemType.Condition))
            {
                if (parentItem.Parent == null)
                {
                    return false;
                }

                // The selected node and all siblings after it leave the loop or condition. They
                // are inserted after the container in their original order. The loop counter does
                // not advance, because RemoveAt(i) brings the next child into slot i.
                int moved = 0;
                for (int i = indexOfItem; i < parentItem.Children.Count; )
                {
                    int index = parentItem.Parent.Children.IndexOf(parentItem);
                    parentItem.Children[i].Parent = parentItem.Parent;
                    // Each insert goes after the nodes already moved, so siblings A, B, C in that
                    // order come out as A, B, C after the container.
                    parentItem.Parent.Children.Insert(index + 1 + moved++, parentItem.Children[i]);
                    parentItem.Children.RemoveAt(i);
                }

            }
            else
            {
                // For any other parent type, the siblings after the selected node become its own
                // children, which keeps their place in the visual order. For example, moving B
                // left out of [A, B, C] makes C a child of B.
                for (int i = indexOfItem + 1; i < parentItem.Children.Count; )
                {
                    parentItem.Children[i].Parent = SelectedItem;
                    SelectedItem.Children.Add(parentItem.Children[i]);
                    parentItem.Children.RemoveAt(i);
                }

                SelectedItem.Parent = parentItem.Parent;
                int indexInParentCollection = parentItem.Parent.Children.IndexOf(parentItem);
                // The selected node goes in directly after its old parent, one level up.
                parentItem.Parent.Children.Insert(indexInParentCollection + 1, SelectedItem);
                // All later siblings have already been moved away, so indexOfItem still points at
                // the selected node.
                parentItem.Children.RemoveAt(indexOfItem);
            }

            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function determines if it is possible to move the currently selected treeview item in an left direction 
        /// </summary>
        /// <returns>True if successful</returns>
        public bool CanMoveItemLeft()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if ((SelectedItem.DataType == TaskItemType.Task) || (SelectedItem.DataType == TaskItemType.Sequence))
            {
                return false;
            }

            // This assumes the selected node has a parent. A non-Task, non-Sequence node without a
            // parent would fail here.
            TreeViewItemViewModel parentItem = SelectedItem.Parent;
            //Cannot move the item left if the parent is the sequence or a task
            //Should not be possible based on the current hierarchicy subset
            if ((parentItem.DataType == TaskItemType.Sequence) || (parentItem.DataType == TaskItemType.Task))
            {
                return false;
            }

            //Somehow we have a sub item with no parent
            if (parentItem.Parent == null)
            {
                return false;
            }

            return true;
        }


        //**********************************************************************
        /// <summary>
        /// Determines if the selected item has the ability to be added to (i.e. if 
        /// a step is selected, you cannot add).
        /// </summary>
        /// <returns>True if an item can be added.  False if not.</returns>
        public bool CanAdd()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            // Exit nodes cannot receive new nodes after them or inside them.
            if (SelectedItem.DataType == TaskItemType.Exit)
            {
                return false;
            }

            //We only allow 5 tasks, and do not want to expose add task here
            if ((SelectedItem.DataType == TaskItemType.Sequence) &&
                (NumberOfTasks == 5))
            {
                return false;
            }


            return true;
        }


        //**********************************************************************
        /// <summary>
        /// Determines if the selected item can be deleted (i.e. the item must
        /// have a parent).
        /// </summary>
        /// <returns>True if an item can be deleted.  False if not.</returns>
        public bool CanDelete()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if (SelectedItem.Parent == null)
            {
                return false;
            }

            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function removes the currently selected treeview item and copies
        /// it to another clip board.
        /// </summary>
        /// <returns>True if successful</returns>
        public bool CutCurrentItem()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if (SelectedItem.Parent == null)
            {
                return false;
            }

            // This keeps the live node, not a copy, so the same subtree is pasted back as it was.
            cutItem = SelectedItem;
            SelectedItem.Parent.Children.Remove(SelectedItem);

            //Trigger a focus change event so that the to the sequence control
            //knows that the node has been deleted
            if (SelectedItem != null)
            {
                SelectedItem.IsSelected = false;
            }

            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function determines if a node can be cut
        /// </summary>
        /// <returns>True if it is possible to cut a node, false if not</returns>
        public bool CanCut()
        {
            if (SelectedItem == null)
            {
                return false;
            }
            // Tasks and the sequence cannot be cut. CutCurrentItem itself does not repeat this
            // check.
            if ((SelectedItem.DataType == TaskItemType.Sequence) ||
                (SelectedItem.DataType == TaskItemType.Task))
            {
                return false;
            }
            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function copies a currently selected treeview item.  
        /// </summary>
        /// <returns>True if successful</returns>
        public bool CopyCurrentItem()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if (SelectedItem.Parent == null)
            {
                return false;
            }

            // A copy is stored so that later edits to the source do not reach the clipboard, and
            // pasting does not move the source.
            cutItem = SelectedItem.DeepCopy();

            //Trigger a focus change event for the sequence control
            if (SelectedItem != null)
            {
                // Clearing the selection makes the commands re-evaluate; the copied node stays
                // where it is.
                SelectedItem.IsSelected = false;
            }

            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function determines if a treeview item can be copied 
        /// </summary>
        /// <returns>True if it is possible to copy the selected item, false if not</returns>
        public bool CanCopy()
        {
            if (SelectedItem == null)
            {
                return false;
            }
            // Tasks may be copied even though they cannot be cut; CanPaste lets a Task be pasted
            // only onto the Sequence node.
            if (SelectedItem.DataType == TaskItemType.Sequence)
            {
                return false;
            }
            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function returns a unique task ID for the current sequence
        /// </summary>
        /// <returns>An unqiue task ID for the current sequence</returns>
        public uint GetNewTaskId(uint seed)
        {
            // The result is one more than the highest task ID in use, or 1 if there are no tasks.
            // For example, with tasks 1, 2 and 5, it returns 6.
            uint id = 1;
            bool seedFound = false;

            //Iterate the seqeunce in order to determine tasks in use, and 
            //if the seed value is available for use
            foreach (TreeViewItemViewModel item in Children)
            {
                if (item.DataType == TaskItemType.Task)
                {
                    if (seed == ((TaskViewModel)item).ID)
                    {
                        seedFound = true;
                    }

                    if (id <= ((TaskViewModel)item).ID)
                    {
                        id = (((TaskViewModel)item).ID + 1);
                    }
                }
            }

            //Now, if the seed is available, use it.
            if ((seedFound == false) && (seed != 0))
            {
                return seed;
            }

            return id;
        }

        //**********************************************************************
        /// <summary>
        /// This function places an item in the clip board in the currently selected location 
        /// </summary>
        /// <returns>True if successful</returns>
        public bool PasteItem()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if (cutItem == null)
            {
                return false;
            }

            if (CanHaveChildren(SelectedItem.DataType))
            {
                //Assign the new ID for this task
                if (cutItem.DataType == TaskItemType.Task)
                {
                    ((TaskViewModel)cutItem).ID = GetNewTaskId(((TaskViewModel)cutItem).ID);
                }

                cutItem.Parent = SelectedItem;

                //We need to paste a sub node, so if we are working with a sequence, we need to paste at 
                //the end 
                if (SelectedItem.DataType == TaskItemType.Sequence)
                {
                    SelectedItem.Children.Add(cutItem);
                }
                else
                {
                    SelectedItem.Children.Insert(0, cutItem);
                }
            }
            else
            {
                // This assumes a non-container selection has a parent. Top-level nodes are always
                // containers.
                TreeViewItemViewModel parent = SelectedItem.Parent;
                int currentIndex = parent.Children.IndexOf(SelectedItem);
                cutItem.Parent = parent;
                parent.Children.Insert(currentIndex + 1, cutItem);
            }

            // The clipboard is emptied, so the same node instance is never in the tree twice.
            cutItem = null;
            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function determines if it is possible to paste to the location of the currently selected item
        /// </summary>
        /// <returns>True if it is possible to paste the node in the clip board.  False if not.</returns>
        public bool CanPaste()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            if (cutItem == null)
            {
                return false;
            }


            // Allowed targets by type: ordinary nodes go anywhere except directly under the
            // sequence; branches go only onto a Condition; tasks go only onto the sequence. Other
            // types are never pasted.
            switch (cutItem.DataType)
            {
                case TaskItemType.Step:
                case TaskItemType.Loop:
                case TaskItemType.Condition:
                case TaskItemType.Exit:
                case TaskItemType.Signal:

                    //You cannot have steps/conditions/loops directly in the sequence
                    if (SelectedItem.DataType == TaskItemType.Sequence)
                    {
                        return false;
                    }

                    return true;

                case TaskItemType.ConditionFalse:
                    if (SelectedItem.DataType == TaskItemType.Condition)
                    {
                        return true;
                    }

                    return false;


                case TaskItemType.ConditionTrue:
                    if (SelectedItem.DataType == TaskItemType.Condition)
                    {
                        return true;
                    }

                    return false;


                case TaskItemType.Node:
                    return false;


                case TaskItemType.NotSet:
                    return false;


                case TaskItemType.Sequence:
                    return false;


                case TaskItemType.Task:
                    if (SelectedItem.DataType == TaskItemType.Sequence)
                    {
                        return true;
                    }

                    return false;


                default:
                    return false;
            }
        }


        //**********************************************************************
        /// <summary>
        /// This function collapses all nodes in the sequence tree control
        /// </summary>
        /// <returns>Always returns true</returns>
        public bool Collapse()
        {
            // The selection is cleared first, so a selected node is not left hidden inside a
            // collapsed parent.
            if (SelectedItem != null)
            {
                SelectedItem.IsSelected = false;
            }

            foreach (TreeViewItemViewModel node in this.Children)
            {
                // Only the top-level nodes are collapsed. Deeper nodes keep their IsExpanded value
                // and show that way the next time their parent is opened.
                node.IsExpanded = false;
            }

            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function expands all nodes in the sequence tree control
        /// </summary>
        /// <param name="node">the root node</param>
        /// <returns>Always returns true</returns>
        public bool Expand(TreeViewItemViewModel node)
        {
            // This runs depth-first. A null node is not handled.
            node.IsExpanded = true;
            foreach (TreeViewItemViewModel item in node.Children)
            {
                Expand(item);
            }
            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This funciton replaces the currently selected item with a new item, merging
        /// the chidren in with the oldItem. This is used to when you change the type of node.
        /// The newItem will be placed in the same location as the oldItem.
        /// </summary>
        /// <param name="oldNode">The original visistual element</param>
        /// <param name="newNode">The new element</param>
        /// <returns>True if successful</returns>
        public bool ReplaceCurrentItem(TreeViewItemViewModel oldNode, TreeViewItemViewModel newNode)
        {
            if (oldNode == null)
            {
                return false;
            }

            if (newNode == null)
            {
                return false;
            }

            if (oldNode == newNode)
            {
                return false;
            }

            //Update to the new parent
            newNode.Parent = oldNode.Parent;

            //Merge in the children of oldItem with newItem
            foreach (TreeViewItemViewModel node in oldNode.Children)
            {
                node.Parent = newNode;
                newNode.Children.Add(node);
            }

            //Find the index of the oldItem in the original list of nodes
            int index = oldNode.Parent.Children.IndexOf(oldNode);

            //Add the new item to the oldItems parent's list at the index into the array
            oldNode.Parent.Children.Insert(index, newNode);

            //Remove oldItem from its parent
            oldNode.Parent.Children.Remove(oldNode);

            //Remove oldItem
            oldNode = null;

            return true;
        }

        #region XML Serialzation

        //**********************************************************************
        /// <summary>
        /// Makes a deep copy of the entire sequence hierarchy utilizing the
        /// treeview item children
        /// </summary>
        /// <returns>A copy of the sequence object</returns>
        public override TreeViewItemViewModel DeepCopy()
        {
            // MemberwiseClone copies the field references as they are, including selectedItem,
            // cutItem and any event subscribers. The copy therefore still points at the source's
            // selected and clipboard nodes.
            SequenceViewModel newItem = (SequenceViewModel)this.MemberwiseClone();

            //Need to deep copy the children
            newItem.Children = new ObservableCollection<TreeViewItemViewModel>();

            //Need to instantiate a new dataModel
            newItem.DataModel = (Model.SequenceModel)this.DataModel.DeepCopy();

            //Deep copy the children
            foreach (TreeViewItemViewModel child in this.Children)
            {
                // Each child copy is re-parented to the clone, so moves in the copy do not reach
                // into the original tree.
                TreeViewItemViewModel childCopy = child.DeepCopy();
                childCopy.Parent = newItem;
                newItem.Children.Add(childCopy);
            }

            return newItem;
        }

        //**********************************************************************
        /// <summary>
        /// This function serializes a xml document header record into the sequence view model
        /// </summary>
        /// <param name="xmlNode">The xml node for the header record</param>
        /// <returns>True if successful.  False if not.</returns>
        public override bool LoadFromXml(XmlNode xmlNode)
        {
            try
            {
                //Pull in the name
                if (xmlNode.Attributes["name"] != null)
                {
                    // The name is optional. If it is missing, the model keeps its existing name.
                    Name = xmlNode.Attributes["name"].Value;
                }

                //If they exist, pull in the task nodes
                if (xmlNode.HasChildNodes)
                {
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        // Only "Task" children are read; other elements are skipped. Tasks are
                        // appended after any existing children, so loading into a sequence that
                        // already has tasks adds to them.
                        if (childNode.Name.Equals("Task"))
                        {
                            TaskViewModel newTask = new TaskViewModel(this);
                            newTask.LoadFromXml(childNode);
                            this.Children.Add(newTask);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // The error is reported and false is returned. Tasks added before the failure stay
                // in Children.
                ErrorHandler.ErrorMessage("Error loading a sequence header record from the project file.",
                    ErrorTypes.FileError,
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    ex,
                    TraceEventType.Error);

                return false;
            }
            return true;
        }


        //**********************************************************************
        /// <summary>
        /// This function serializes the sequence data into an xml format and then
        /// calls itself recursively to do the same type of serialization to the 
        /// children.
        /// </summary>
        /// <param name="writer">An xml object that is tied to an existing document</param>
        public override void SaveToXml(XmlWriter writer)
        {
            //Write out the Sequence tag
            writer.WriteStartElement(XmlNodeName);


            writer.WriteAttributeString("name", Name); //!< Name of the sequence
            // task_count is written for information only; LoadFromXml counts tasks from the
            // elements themselves.
            writer.WriteAttributeString("task_count", Children.Count.ToString());


            // Child elements are written here. Each node's SaveToXml opens its element, and
            // SaveNodes closes it.
            SaveNodes(Children, writer);

            //Close the Sequence tag
            writer.WriteEndElement();
        }


        //**********************************************************************
        /// <summary>
        /// This function calls save on all node collections within a sequence.
        /// </summary>
        public void SaveNodes(ObservableCollection<TreeViewItemViewModel> nodesCollection, XmlWriter writer)
        {
            //Here we go thru all of the other nodes below task
            foreach (TreeViewItemViewModel node in nodesCollection)
            {
                //Write the xml tag for this node, which will describe the type
                node.SaveToXml(writer);

                //Need to do a recurisve save for all of the children nodes
                //This will call the relevant save type for each of the child types
                if (node.Children.Count > 0)
                {
                    // The children are written inside the parent's still-open element, which gives
                    // XML nesting that follows the tree.
                    SaveNodes(node.Children, writer);
                }

                //Close the xml tag
                writer.WriteEndElement();
            }
        }

        #endregion


        //**********************************************************************
        /// <summary>
        /// This function implements IComparable, so that a list of sequences can be sorted
        /// </summary>
        public int CompareTo(SequenceViewModel other)
        {
            if (other == null)
            {
                // A null compares as smaller, so nulls sort first. A null Name on this instance
                // would throw.
                return 1;
            }

            return this.Name.CompareTo(other.Name);
        }
        #endregion //Public Methods

        #region Private Methods


        //**********************************************************************
        /// <summary>
        /// This function determines if a node type can have children
        /// </summary>
        /// <param name="nodeType">The type of node</param>
        /// <returns>True if the node type can have children, false if not</returns>
        private bool CanHaveChildren(TaskItemType nodeType)
        {
            // Container types are listed here. This method decides indenting, where adds and
            // pastes go, and how moves up work.
            switch (nodeType)
            {
                //Nodes that can have children
                case TaskItemType.Condition:
                case TaskItemType.ConditionFalse:
                case TaskItemType.ConditionTrue:
                case TaskItemType.Loop:
                case TaskItemType.Sequence:
                case TaskItemType.Task:
                    return true;

                default:
                    return false;
            }
        }


        //**********************************************************************
        /// <summary>
        /// This function is the property changed event handler for the children
        /// </summary>
        /// <param name="sender">The object that is being changed</param>
        /// <param name="e">the arguments</param>
        private void OnChildrenCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("NumberOfTasks");
        }


        //*****************************************************************
        /// <summary>
        /// Handles when the selected item has its property changed.   This occurs when
        /// a node has its data changed.
        /// </summary>
        private void OnSelectedItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only dirty events from the selected node are passed on. Changes on nodes that are
            // not selected do not reach the sequence through this handler.
            if (e.PropertyName == SequenceDataIsDirtyEvent)
            {
                OnPropertyChanged(SequenceDataIsDirtyEvent);
            }
        }
        #endregion // Private Methods


    }
}
