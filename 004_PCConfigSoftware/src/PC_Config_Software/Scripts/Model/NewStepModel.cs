namespace PC_Config_Software.Scripts.Model
{
    /// <summary>
    /// A step not yet given a kind: StepType is the kind chosen for it.
    /// </summary>
    public class NewStepModel : SubTaskModel
    {
        public ViewModel.TreeViewItemViewModel.TaskItemType StepType { get; set; }

        public override SubTaskModel DeepCopy()
        {
            return (NewStepModel)this.MemberwiseClone();
        }
    }
}
