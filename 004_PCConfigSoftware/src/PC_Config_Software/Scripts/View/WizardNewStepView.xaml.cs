using System;
using System.Windows;
using System.Windows.Controls;
using PC_Config_Software.Scripts.ViewModel;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// The editor of a new step: a button per kind of step; the chosen step takes the new step's
    /// place and is selected.
    /// </summary>
    public partial class WizardNewStepView : UserControl
    {
        public WizardNewStepView()
        {
            InitializeComponent();
        }

        private void StepButton_Click(object sender, RoutedEventArgs e)
        {
            var controller = ((ScriptsViewModel)DataContext).CurrentScriptController;
            if (!(controller?.SelectedItem is NewStepViewModel newStep)) return;
            var stepType = (TreeViewItemViewModel.TaskItemType)Enum.Parse(typeof(TreeViewItemViewModel.TaskItemType), (string)((Button)sender).Tag);
            controller.ReplaceNewStep(newStep, stepType).IsSelected = true;
        }
    }
}
