/*
 * Code-behind for a MetroWindow dialog that adds a group. Close and Save set DialogResult to false
 * or true, which closes the modal window and reports which button was pressed. When the integer
 * spinner changes, the handler passes the old value, the new value and the editor's system data to
 * ProposeNewGroupId. It writes the proposed id to NewGroupID only when the id differs.
 */
using MahApps.Metro.Controls;
using System.Windows;
namespace PC_Config_Software.Group.View
{
    #region "Using"

    using System;
    using PC_Config_Software.Utility;

    #endregion

    /// <summary>
    /// Interaction logic for AddGroup.xaml
    /// </summary>
    public partial class AddGroupView : MetroWindow
    {
        #region "Attributes"

        private static NLog.Logger Log { get; } = NLog.LogManager.GetCurrentClassLogger();

        #endregion

        public AddGroupView()
        {
            this.InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void IntegerUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // DataContext is cast to ViewModelLocator below, so value changes raised while it is
            // unset are ignored.
            if (this.DataContext != null)
            {
                try
                {
                    var systemData = ((ViewModelLocator)this.DataContext).GroupEditorViewModel.SystemData;
                    // A value outside the uint range, such as -1, makes Convert.ToUInt32 throw
                    // OverflowException. The catch below handles it and leaves NewGroupID as it
                    // was.
                    var current = Convert.ToUInt32(e.NewValue);
                    var tentativeId = ViewModel.GroupCollectionViewModel.ProposeNewGroupId(Convert.ToUInt32(e.OldValue), current, systemData);
                    // The id is assigned only when it differs, so an unchanged proposal never
                    // writes NewGroupID again.
                    if (((ViewModelLocator)this.DataContext).GroupEditorViewModel.NewGroupID != tentativeId)
                    {
                        ((ViewModelLocator)this.DataContext).GroupEditorViewModel.NewGroupID = tentativeId;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure here, including a DataContext of another type, is only logged as
                    // a warning and the dialog stays open.
                    Log.Warn(ex, "Unable to change group id");
                }
            }
        }
    }
}
