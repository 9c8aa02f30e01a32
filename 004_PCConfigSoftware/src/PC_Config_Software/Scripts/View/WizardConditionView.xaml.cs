/*
 * Code-behind for the condition step of the script wizard. Each handler casts DataContext to
 * ScriptsViewModel and works on CurrentScriptController.SelectedItem as a ConditionViewModel. The
 * shared flag isObjectTypeUserInteracting is raised when a combo box binding writes to its source
 * and is cleared when the view model writes back to the control. Selection handlers clear the flag
 * before resetting defaults, so each user edit resets defaults at most once. The link and color
 * buttons open modal dialogs and copy the chosen values into ObjectID or Value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using FrescoUI.Utility;
using PC_Config_Software.Scripts.Model;
using PC_Config_Software.Scripts.ViewModel;
using PC_Config_Software.Shared.SelectRoom;
using PC_Config_Software.Utility;
using ColorPicker = Fresco.ColorPicker.Tool.ColorPicker;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    ///     Interaction logic for WizardConditionView.xaml
    /// </summary>
    public partial class WizardConditionView
    {
        /// <summary>
        /// Set by ComboBox_SourceUpdated and cleared by ComboBox_TargetUpdated. Whichever selection
        /// handler runs first also clears it and performs the reset.
        /// </summary>
        private bool isObjectTypeUserInteracting;

        public WizardConditionView()
        {
            InitializeComponent();
        }

        private void ComboBoxChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
                return;
            // This is an exact type comparison, so a subclass of ConditionViewModel is also
            // skipped here.
            if (((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem.GetType() !=
                typeof(ConditionViewModel))
                return;
            var conditionViewModel = (ConditionViewModel) ((ScriptsViewModel) DataContext).CurrentScriptController
                .SelectedItem;
            // Parameters are reconfigured on every selection change. The property default value is
            // reset only after a user edit, and only after the parameters have been rebuilt.
            conditionViewModel.ConfigureParameters();

            if (isObjectTypeUserInteracting)
            {
                isObjectTypeUserInteracting = false;
                conditionViewModel.ConfigurePropertyTypeDefaultValue();
            }
        }

        /// <summary>
        /// Checks the value again on every object id change, whether or not the flag is set.
        /// </summary>
        private void ObjectIdChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
                return;
            if (((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem.GetType() !=
                typeof(ConditionViewModel))
                return;
            ((ConditionViewModel) ((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem)
                .VerifyValueSetting();
        }

        private void PropertyComboBoxChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
                return;
            if (((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem.GetType() !=
                typeof(ConditionViewModel))
                return;

            if (isObjectTypeUserInteracting)
            {
                isObjectTypeUserInteracting = false;
                ((ConditionViewModel) ((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem)
                    .ConfigurePropertyTypeDefaultValue();
            }
        }

        private void IndexComboBoxChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
                return;
            if (((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem.GetType() !=
                typeof(ConditionViewModel))
                return;

            if (isObjectTypeUserInteracting)
            {
                isObjectTypeUserInteracting = false;
                ((ConditionViewModel) ((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem)
                    .ConfigurePropertyTypeDefaultValue();
            }
        }


        /// <summary>
        /// When the user changes the object, the object type defaults are applied before
        /// ConfigureParameters. ComboBoxChanged uses the reverse order.
        /// </summary>
        private void ComboBoxObjectSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
                return;
            if (((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem.GetType() !=
                typeof(ConditionViewModel))
                return;
            var conditionViewModel = (ConditionViewModel) ((ScriptsViewModel) DataContext).CurrentScriptController
                .SelectedItem;
            if (isObjectTypeUserInteracting)
            {
                isObjectTypeUserInteracting = false;
                conditionViewModel.ConfigureObjectTypeDefaultValues();
            }

            conditionViewModel.ConfigureParameters();
        }

        private void ButtonSelectLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens a modal room picker limited to link objects, owned by the main window, and
            // projects the result through its Model.
            var result = new SelectRoomView(new SelectRoomViewModel(FirmwareObjType.OBJ_TYPE_LINK)).ShowDialog(
                y => y.Model,
                AppWindow.MainApp);
            // When the result is null, ObjectID keeps its previous value.
            if (result != null)
            {
                ((ConditionViewModel) ((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem).ObjectID
                    = result.RoomId.ToString();
            }
        }

        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            // A WinForms color dialog, centered over its parent.
            var colorPicker = new ColorPicker
            {
                StartPosition = FormStartPosition.CenterParent
            };

            colorPicker.ShowDialog();

            // If no color was chosen, Value stays unchanged.
            if (!colorPicker.withColor())
                return;


            ((ConditionViewModel) ((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem).Value =
                colorPicker.returnColor().red + "," + colorPicker.returnColor().green +
                "," + colorPicker.returnColor().blue;
        }

        /// <summary>
        /// Sets a starting Value for the current condition. The checks run in order, so a Schedule
        /// object gets "Indefinitely" whatever its property type. Otherwise in_warn or status gives
        /// "True", the three screen timeouts give "300", and hour or minute gives "1". Any other
        /// case falls back to ValueLowRange as text.
        /// </summary>
        private void CheckBoxVariable_Click(object sender, RoutedEventArgs e)
        {
            var variableViewModel =
                (ConditionViewModel) ((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem;
            if (variableViewModel.ObjectType == SubTaskModel.ObjectTypes.Schedule)
            {
                variableViewModel.Value = "Indefinitely";
            }
            else if (variableViewModel.PropertyType == SubTaskModel.PropertyTypes.in_warn ||
                     variableViewModel.PropertyType == SubTaskModel.PropertyTypes.status)
            {
                variableViewModel.Value = "True";
            }
            else if (variableViewModel.PropertyType == SubTaskModel.PropertyTypes.screen_dim_timeout ||
                     variableViewModel.PropertyType == SubTaskModel.PropertyTypes.screen_idle_timeout ||
                     variableViewModel.PropertyType == SubTaskModel.PropertyTypes.screen_off_timeout)
            {
                variableViewModel.Value = "300";
            }
            else if (variableViewModel.PropertyType == SubTaskModel.PropertyTypes.hour ||
                     variableViewModel.PropertyType == SubTaskModel.PropertyTypes.minute)
            {
                variableViewModel.Value = "1";
            }
            else
            {
                variableViewModel.Value = variableViewModel.ValueLowRange.ToString();
            }
        }


        /// <summary>
        /// Value follows ValueIsVariable as read when the click is handled: true gives "1" and
        /// false gives "0".
        /// </summary>
        private void CheckBoxVariable1_Click(object sender, RoutedEventArgs e)
        {
            var variableViewModel =
                (ConditionViewModel) ((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem;
            if (variableViewModel.ValueIsVariable)
            {
                variableViewModel.Value = "1";
            }
            else
            {
                variableViewModel.Value = "0";
            }
        }

        private void ComboBox_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // A binding pushed a combo box value to the view model, which counts as a user change
            // for the next selection handler.
            isObjectTypeUserInteracting = true;
        }

        private void ComboBox_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // The view model updated the control, so the next selection change must not reset
            // defaults.
            isObjectTypeUserInteracting = false;
        }

        /// <summary>
        /// Resets the default script only after a user edit. Unlike the other handlers, this one
        /// tolerates a null SelectedItem and does not check its type before casting.
        /// </summary>
        private void ComboBoxScriptControllerChanged(object sender, RoutedEventArgs e)
        {
            if (isObjectTypeUserInteracting)
            {
                isObjectTypeUserInteracting = false;
                var conditionViewModel =
                    (ConditionViewModel) ((ScriptsViewModel) DataContext).CurrentScriptController.SelectedItem;
                if (conditionViewModel != null)
                    conditionViewModel.SetDefaultScript();
            }
        }
    }
}
