/*
 * Shows one editor control in row 1 of Task_Wizard_Grid, picked from the kind of the tree item
 * that is selected, and removes it again when the selection changes or the view model reports
 * "Clear". currentEditor is the only record of the added child. Each path clears it first, so at
 * most one editor from this class sits in the grid at a time.
 */
using System.ComponentModel;
using System.Windows.Controls;
using PC_Config_Software.Scripts.ViewModel;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// Interaction logic for ScriptEditorView.xaml
    /// </summary>
    public partial class ScriptEditorView : UserControl
    {
        private UserControl currentEditor;

        public ScriptEditorView(ScriptsViewModel scriptsViewModel)
        {
            DataContext = scriptsViewModel;
            // A "Clear" property notification from the view model removes the editor, so the grid
            // does not keep an editor for an item that was cleared.
            scriptsViewModel.PropertyChanged += ScriptsViewModel_PropertyChanged;

            InitializeComponent();
            // currentEditor is still null here, so this call only sets the field to its empty
            // state.
            ClearEditors();
        }

        private void ScriptsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Clear":
                    ClearEditors();
                    break;
            }
        }

        /// <summary>
        /// Removes only the child this class added and leaves the grid's other children in place,
        /// then resets the field so a later call does nothing.
        /// </summary>
        private void ClearEditors()
        {
            if (currentEditor != null) Task_Wizard_Grid.Children.Remove(currentEditor);
            currentEditor = null;

        }

        private void ScriptXmlView_SelectedScriptItemChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing first means that a Controller item, or a selection that is not a
            // TreeViewItemViewModel, leaves the grid with no editor.
            ClearEditors();

            // sender is cast to TreeView, so the event must be raised with the tree as its sender.
            if ((sender as TreeView).SelectedItem is TreeViewItemViewModel x && x != null)
            {
                switch (x.DataType)
                {
                    case TreeViewItemViewModel.TaskItemType.Script:
                        currentEditor = new WizardScriptView();
                        break;
                    case TreeViewItemViewModel.TaskItemType.Comment:
                        currentEditor = new WizardCommentView();
                        break;
                    case TreeViewItemViewModel.TaskItemType.Set:
                        currentEditor = new WizardSetView();
                        break;
                    case TreeViewItemViewModel.TaskItemType.Get:
                        currentEditor = new WizardGetView();
                        break;
                    case TreeViewItemViewModel.TaskItemType.Wait:
                        currentEditor = new WizardWaitView();
                        break;
                    case TreeViewItemViewModel.TaskItemType.Loop:
                        currentEditor = new WizardLoopView();
                        break;
                    case TreeViewItemViewModel.TaskItemType.Condition:
                        currentEditor = new WizardConditionView();
                        break;
                    case TreeViewItemViewModel.TaskItemType.Exit:
                        currentEditor = new WizardExitView();
                        break;
                    case TreeViewItemViewModel.TaskItemType.ConditionTrue:
                        currentEditor = new WizardTrueView();
                        break;
                    case TreeViewItemViewModel.TaskItemType.ConditionFalse:
                        currentEditor = new WizardFalseView();
                        break;
                    case TreeViewItemViewModel.TaskItemType.NewStep:
                        currentEditor = new WizardNewStepView();
                        break;
                    // Controller items have no editor, so currentEditor stays null and nothing is
                    // added below.
                    case TreeViewItemViewModel.TaskItemType.Controller:
                        break;
                }

                if (currentEditor != null)
                {
                    // Row 1 of the grid holds the editor.
                    Grid.SetRow(currentEditor, 1);
                    Task_Wizard_Grid.Children.Add(currentEditor);
                }
            }
        }
    }
}
