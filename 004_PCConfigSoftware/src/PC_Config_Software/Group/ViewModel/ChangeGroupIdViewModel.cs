/*
 * View model for changing a group's numeric ID, with bound properties for the group, the system
 * data, the proposed ID text and whether assignments are kept, plus a command created on first use
 * that applies the change. Each setter also raises change for ProcessGroupIdChangeCommand. The
 * command can run only when the text parses as a uint that is not 0, not 65535, not the current
 * ID, and not an ID that GetGroup finds. Group and SystemData must be set before CanExecute runs,
 * because it reads both.
 */
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using System.Windows.Input;

namespace PC_Config_Software.Group.ViewModel
{
    public class ChangeGroupIdViewModel : ViewModelBase
    {
        private App.SystemDataModel systemData;
        private GroupViewModel group;
        /// <summary>
        /// Starts at 65535, which CanExecute rejects, and is replaced with the group's ID once
        /// Group is set.
        /// </summary>
        private string proposedGroupId = 65535u.ToString();
        private bool updateAssignments = true;
        private DelegateCommand processGroupIdChange;

        public ChangeGroupIdViewModel()
        {

        }

        public GroupViewModel Group
        {
            get
            {
                return group;
            }
            set
            {
                // Skipping an equal group keeps a typed ProposedGroupId when the same group is set
                // again.
                if (Equals(group, value))
                {
                    return;
                }

                Set(() => Group, ref group, value);

                // Seeding with the current ID leaves the command disabled until a different ID is
                // typed.
                ProposedGroupId = group.Id.ToString();

                RaisePropertyChanged("ProcessGroupIdChangeCommand");
                RaisePropertyChanged("Group");
            }
        }

        public App.SystemDataModel SystemData
        {
            get
            {
                return systemData;
            }
            set
            { 
                if (Equals(systemData, value)) 
                { 
                    return; 
                }
                
                Set(() => SystemData, ref systemData, value);

                RaisePropertyChanged("ProcessGroupIdChangeCommand");
                RaisePropertyChanged("SystemData");
            }
        }

        public string ProposedGroupId
        {
            get
            {
                return proposedGroupId;
            }
            set
            {
                // Ordinal text comparison: "7" and "07" count as different even though both parse
                // to 7.
                if (global::System.String.Equals(proposedGroupId, value, global::System.StringComparison.Ordinal))
                {
                    return;
                }

                Set(() => ProposedGroupId, ref proposedGroupId, value);

                RaisePropertyChanged("ProcessGroupIdChangeCommand");
                RaisePropertyChanged("ProposedGroupId");
            }
        }

        public bool UpdateAssignments
        {
            get
            {
                return updateAssignments;
            }
            set
            {
                if (updateAssignments == value)
                {
                    return;
                }

                Set(() => UpdateAssignments, ref updateAssignments, value);

                RaisePropertyChanged("ProcessGroupIdChangeCommand");
                RaisePropertyChanged("UpdateAssignments");
            }
        }

        public ICommand ProcessGroupIdChangeCommand
        {
            get
            {
                if (processGroupIdChange == null)
                {
                    processGroupIdChange = new DelegateCommand(ProcessGroupIdChange, CanExecuteProcessGroupIdChange);
                }
                return processGroupIdChange;
            }
        }

        private void ProcessGroupIdChange(object obj)
        {
            var defaultName = false;
            uint newGroupId;
            // Text that fails to parse, or parses to 0, makes the command do nothing.
            if (!uint.TryParse(ProposedGroupId, out newGroupId) || newGroupId == 0u)
                return;

            // Checked before the ID changes; if the name matched DefaultName, it is set to empty
            // afterwards.
            if (this.group.Name == this.group.DefaultName)
                defaultName = true;



            // When UpdateAssignments is true only ChangeGroupId runs; when false, the old ID's
            // assignments are removed first and then the ID is changed.
            if (this.UpdateAssignments)
                this.systemData.Groups.ChangeGroupId(this.Group.Id, newGroupId, systemData);
            else
            {
                this.systemData.Groups.RemoveGroupAssignments(this.Group.Id, this.systemData);
                this.systemData.Groups.ChangeGroupId(this.Group.Id, newGroupId, systemData);
            }
            if(defaultName)
            {
                this.Group.Name = string.Empty;
            }
            
        }

        private bool CanExecuteProcessGroupIdChange(object obj)
        {
            // Example: with group Id 5, "12" is allowed when GetGroup(12) is null; "5", "0",
            // "65535" and "abc" are all rejected.
            if (uint.TryParse(ProposedGroupId, out uint result) && result != 65535u && result != this.group.Id && result != 0 && this.SystemData.Groups.GetGroup(result) == null)
                return true;
            return false;
        }
    }
}
