/*
 * Turns a placeholder NodeViewModel, selected in the sequence tree, into a node of a chosen type.
 * When the grid loads, the combo box is filled with only the types the placeholder's parent may
 * hold. Picking a type puts a new view model of that type in the tree, selects it and shows its
 * wizard editor in the grid. Cancel removes the placeholder and selects its parent. Every handler
 * reads the placeholder from DataContext's CurrentSequence.SelectedItem and does nothing unless
 * that item is exactly a NodeViewModel.
 */
namespace PC_Config_Software.Sequence.View
{
    using TreeViewItemViewModel = PC_Config_Software.Scripts.ViewModel.TreeViewItemViewModel;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using PC_Config_Software.Sequence.ViewModel;

    /// <summary>
    /// Interaction logic for WizardNewNodeView.xaml
    /// </summary>
    public partial class WizardNewNodeView : UserControl
    {
        public WizardNewNodeView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The editor created for the last chosen type. It is cleared on each selection, so a type
        /// with no matching case adds nothing to the grid.
        /// </summary>
        private UserControl currentEditor;

        private void ComboBoxNodeType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            if ((DataContext as SequencesViewModel).CurrentSequence.SelectedItem.GetType() != typeof(NodeViewModel))
            {
                return;
            }

            // The current sequence is needed both for task IDs and task counts and for
            // ReplaceCurrentItem, which takes the placeholder and its replacement.
            SequenceViewModel vmSequence = (DataContext as SequencesViewModel).CurrentSequence;

            NodeViewModel vmNode = (NodeViewModel)(DataContext as SequencesViewModel).CurrentSequence.SelectedItem;

            currentEditor = null;

            switch ((TreeViewItemViewModel.TaskItemType)this.comboBoxNodeType.SelectedItem)
            {
                case TreeViewItemViewModel.TaskItemType.Task:
                    {
                        // A task is not swapped in place. It is built on the sequence, gets an ID
                        // from GetNewTaskId(0), and is appended to the sequence's own children
                        // after the placeholder is removed from its parent.
                        TaskViewModel vmTask = new TaskViewModel(vmSequence);
                        vmTask.ID = vmSequence.GetNewTaskId(0);
                        vmNode.Parent.Children.Remove(vmNode);
                        vmSequence.Children.Add(vmTask);
                        vmTask.IsSelected = true;
                        currentEditor = new WizardTaskView();
                    }

                    break;
                case TreeViewItemViewModel.TaskItemType.Step:
                    {
                        // A Step under a Condition is first moved out, as the instruction text in
                        // UserControl_Loaded explains. It is placed right after the condition in
                        // the condition's parent and then taken out of the condition.
                        if (vmNode.Parent.DataType == TreeViewItemViewModel.TaskItemType.Condition)
                        {
                            TreeViewItemViewModel parent = vmNode.Parent;
                            // Both indexes are read before the tree changes. For example, a
                            // placeholder at index 0 of a condition that sits at index 2 of its
                            // parent is inserted at index 3 of that parent and removed from index
                            // 0 of the condition.
                            int childIndex = parent.Children.IndexOf(vmNode);
                            int grandparentIndex = parent.Parent.Children.IndexOf(parent);

                            vmNode.Parent = parent.Parent;
                            parent.Parent.Children.Insert(grandparentIndex + 1, vmNode);
                            parent.Children.RemoveAt(childIndex);
                        }

                        // After a move, vmNode.Parent is the condition's parent, so the step
                        // belongs at that level.
                        StepViewModel vmStep = new StepViewModel(vmNode.Parent);
                        vmSequence.ReplaceCurrentItem(vmNode, vmStep);
                        vmStep.IsSelected = true;
                        currentEditor = new WizardStepView();
                    }

                    break;
                case TreeViewItemViewModel.TaskItemType.Loop:
                    {
                        // The remaining types follow one pattern: the new view model takes the
                        // placeholder's parent, is passed with the placeholder to
                        // ReplaceCurrentItem, is selected, and gets its own editor view.
                        LoopViewModel vmLoop = new LoopViewModel(vmNode.Parent);
                        vmSequence.ReplaceCurrentItem(vmNode, vmLoop);
                        vmLoop.IsSelected = true;
                        currentEditor = new WizardLoopView();
                    }

                    break;
                case TreeViewItemViewModel.TaskItemType.Condition:
                    {
                        ConditionViewModel vmCondition = new ConditionViewModel(vmNode.Parent);
                        vmSequence.ReplaceCurrentItem(vmNode, vmCondition);
                        vmCondition.IsSelected = true;
                        currentEditor = new WizardConditionView();
                    }

                    break;
                case TreeViewItemViewModel.TaskItemType.Signal:
                    {
                        SignalViewModel vmSignal = new SignalViewModel(vmNode.Parent);
                        vmSequence.ReplaceCurrentItem(vmNode, vmSignal);
                        vmSignal.IsSelected = true;
                        currentEditor = new WizardSignalView();
                    }

                    break;
                case TreeViewItemViewModel.TaskItemType.Exit:
                    {
                        ExitViewModel vmExit = new ExitViewModel(vmNode.Parent);
                        vmSequence.ReplaceCurrentItem(vmNode, vmExit);
                        vmExit.IsSelected = true;
                        currentEditor = new WizardExitView();
                    }

                    break;
                case TreeViewItemViewModel.TaskItemType.ConditionTrue:
                    {
                        TrueViewModel vmTrue = new TrueViewModel(vmNode.Parent);
                        vmSequence.ReplaceCurrentItem(vmNode, vmTrue);
                        vmTrue.IsSelected = true;
                        currentEditor = new WizardTrueView();
                    }

                    break;
                case TreeViewItemViewModel.TaskItemType.ConditionFalse:
                    {
                        FalseViewModel vmFalse = new FalseViewModel(vmNode.Parent);
                        vmSequence.ReplaceCurrentItem(vmNode, vmFalse);
                        vmFalse.IsSelected = true;
                        currentEditor = new WizardFalseView();
                    }

                    break;
            }

            if (currentEditor != null)
            {
                // The editor goes in column 0 of mainGrid and spans rows 2 and 3.
                Grid.SetRow(currentEditor, 2);
                Grid.SetColumn(currentEditor, 0);
                Grid.SetRowSpan(currentEditor, 2);
                this.mainGrid.Children.Add(currentEditor);
            }
        }

        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            if ((DataContext as SequencesViewModel).CurrentSequence.SelectedItem.GetType() != typeof(NodeViewModel))
            {
                return;
            }

            SequenceViewModel vmSequence = (DataContext as SequencesViewModel).CurrentSequence;

            NodeViewModel vmNode = (NodeViewModel)(DataContext as SequencesViewModel).CurrentSequence.SelectedItem;

            // The parent's type alone decides which node types are offered.
            TreeViewItemViewModel.TaskItemType parentNodeType = vmNode.Parent.DataType;

            switch (parentNodeType)
            {
                case TreeViewItemViewModel.TaskItemType.Condition:
                    // Under a Condition, False and True are offered along with the five general
                    // node types.
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.ConditionFalse);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.ConditionTrue);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Step);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Condition);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Exit);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Loop);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Signal);

                    break;
                case TreeViewItemViewModel.TaskItemType.Task:
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Step);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Condition);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Exit);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Loop);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Signal);

                    // Only allows a total of 5 tasks
                    if (vmSequence.NumberOfTasks < 5)
                    {
                        // With four tasks the option is still offered, making a fifth. With five
                        // it is left out.
                        this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Task);
                    }

                    break;
                case TreeViewItemViewModel.TaskItemType.Sequence:
                    // A sequence's only child type is Task. Preselecting it changes the combo box
                    // selection, which raises SelectionChanged, so the placeholder can be
                    // converted without a further choice.
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Task);
                    this.comboBoxNodeType.SelectedIndex = 0;
                    break;
                default:
                    // Any other parent type gets the five general node types, with no task or
                    // branch options.
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Step);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Condition);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Exit);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Loop);
                    this.comboBoxNodeType.Items.Add(TreeViewItemViewModel.TaskItemType.Signal);
                    break;
            }

            return;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            if ((DataContext as SequencesViewModel).CurrentSequence.SelectedItem.GetType() != typeof(NodeViewModel))
            {
                return;
            }

            SequenceViewModel vmSequence = (DataContext as SequencesViewModel).CurrentSequence;

            NodeViewModel vmNode = (NodeViewModel)(DataContext as SequencesViewModel).CurrentSequence.SelectedItem;

            // The parent is selected before the placeholder is removed, so the selection lands on
            // a node that remains in the tree.
            vmNode.Parent.IsSelected = true;

            vmNode.Parent.Children.Remove(vmNode);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the combo box before the checks below, so it is set even when the rest
            // of the method is skipped.
            this.comboBoxNodeType.Focus();

            if (DataContext == null)
            {
                return;
            }

            if ((DataContext as SequencesViewModel).CurrentSequence.SelectedItem.GetType() != typeof(NodeViewModel))
            {
                return;
            }

            SequenceViewModel vmSequence = (DataContext as SequencesViewModel).CurrentSequence;

            NodeViewModel vmNode = (NodeViewModel)(DataContext as SequencesViewModel).CurrentSequence.SelectedItem;

            // The notice appears only for Condition parents. It matches
            // ComboBoxNodeType_SelectionChanged, where a Step under a condition is moved up one
            // level.
            if (vmNode.Parent.DataType == TreeViewItemViewModel.TaskItemType.Condition)
            {
                this.textblockInstructions.Text = "The parent of this new node is a Condition.  A condition child can only be True or False, any other type of node will be moved to the same level as the condition node.";
                this.textblockInstructions.Visibility = Visibility.Visible;
            }

            return;
        }
    }
}
