/*
 * Stands for a step whose kind has not been chosen yet: StepType records the selected TaskItemType
 * in a NewStepModel. The item always reports itself invalid and cannot be written to a project.
 * Loading from XML does nothing and succeeds, and DeepCopy clones it like the other step types,
 * giving the copy fresh children that are reparented to it.
 */
#region Using Directives

using System;
using System.Xml;
using PC_Config_Software.Scripts.Model;

#endregion

namespace PC_Config_Software.Scripts.ViewModel
{
    public class NewStepViewModel : TreeViewItemViewModel
    {
        #region Constants and Fields

        private NewStepModel dataModel;

        #endregion

        #region Constructors and Destructors

        public NewStepViewModel(TreeViewItemViewModel parent) : base(parent, LazyLoadActive)
        {
            DataType = TaskItemType.NewStep;
            DataModel = new NewStepModel();
        }

        #endregion

        #region Properties

        public NewStepModel DataModel
        {
            get { return dataModel; }
            set
            {
                if (value != dataModel)
                {
                    dataModel = value;
                }
            }
        }

        public static string Description
        {
            get { return "New Step"; }
        }

        /// <summary>
        /// Changing the selected type notifies only StepType; unlike the loop count, it does not
        /// raise the script dirty event.
        /// </summary>
        public TaskItemType StepType
        {
            get { return DataModel.StepType; }
            set
            {
                if (value != DataModel.StepType)
                {
                    DataModel.StepType = value;
                    OnPropertyChanged("StepType");
                }
            }
        }
        #endregion

        #region Instance Methods

        public override bool IsValid()
        {
            // Always invalid, so this placeholder never passes validation, whatever StepType is
            // set to.
            return false;
        }

        public override TreeViewItemViewModel DeepCopy()
        {
            // The shallow clone shares Children and the model with the original, hence both are
            // replaced below.
            var newVm = (NewStepViewModel)MemberwiseClone();
            newVm.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
            newVm.DataModel = (NewStepModel)DataModel.DeepCopy();

            foreach (var child in Children)
            {
                var item = child.DeepCopy();
                item.Parent = newVm;
                newVm.Children.Add(item);
            }

            return newVm;
        }

        public override bool LoadFromXml(XmlNode xmlNode)
        {
            return true;
        }

        public override void SaveToXml(XmlWriter writer)
        {
            // Any attempt to write this item throws, so a tree that still holds it cannot be saved
            // past this point.
            throw new InvalidOperationException("New step type should never be written to a project!");
        }
        #endregion
    }
}
