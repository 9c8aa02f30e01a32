/*
 * Reacts to edits in the inputs grid and keeps each row's dependent cells consistent with the
 * bound InputViewModel. Combo box edits are committed as soon as they are made, so
 * Grid_CellValueChanged runs on each selection. It branches on the edited column and calls
 * SetActiveCellsInRow, SetButtonTypeComboBox, SetLEDBehaviorComboBox, SetTimeOut and
 * SetScriptIdComboBoxBinding to rebuild the cells that depend on that column. The shared
 * suppressUpdating flag stops cell writes made by these helpers from re-running the handler's
 * logic. A right click over cells from more than one row opens the mass change dialog instead.
 */
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.CustomControls;
using PC_Config_Software.Frescos;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Properties;
using PC_Config_Software.Scene;
using PC_Config_Software.Scripts.ViewModel;
using PC_Config_Software.Utility;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace PC_Config_Software.Inputs
{
    public partial class InputGridViewControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Decides which of the four timeout-related cells (numeric timeout, timeout combo, dim
        /// warning, warn time) are editable for one row, and resets the model's timeout and warning
        /// fields when a timeout does not apply. Columns are made visible here but never hidden, so
        /// a column stays shown once any row has enabled it.
        /// </summary>
        [SuppressMessage("Models", "AV1535:Method contains too many lines of code", Justification = "<Pending>")]
        [SuppressMessage("Models", "AV1561:Avoid overloads with a varying argument name", Justification = "Method overrides")]
        private void SetTimeOut(DataGridViewRow row)
        {
            // A row with no bound item, such as the grid's new-row placeholder, has no model to
            // read, so nothing is changed for it.
            InputViewModel input = (InputViewModel)row.DataBoundItem;
            if (input == null)
            {
                return;
            }

            //Set all of these to disabled because it is enabled
            //when need be below
            (row.Cells[TimeoutInMinutes.Name] as DataGridViewDisableNumericUpDownCell).Enabled = EnableEnum.Disabled;
            (row.Cells[timeoutComboBoxColumn.Name] as DataGridViewDisableComboBoxCell).Enabled = EnableEnum.Disabled;
            (row.Cells[DimWarn.Name] as DataGridViewDisableComboBoxCell).Enabled = EnableEnum.Disabled;
            (row.Cells[WarnTime.Name] as DataGridViewDisableNumericUpDownCell).Enabled = EnableEnum.Disabled;

            // A timeout applies only when all of these hold: the input supports one, the control
            // type is not Link, Script or None, the button type is not Off, and the attribute is
            // set. For example, a Scene control on a button whose type is Off falls through to the
            // else branch and has its timeout cleared.
            if (input.HasTimeout &&
                (FrescoFileUtilities.FirmwareControlType2)row.Cells[controlTypeComboBoxColumn.Name].Value !=
                FrescoFileUtilities.FirmwareControlType2.Link &&
                (FrescoFileUtilities.FirmwareControlType2)row.Cells[controlTypeComboBoxColumn.Name].Value !=
                FrescoFileUtilities.FirmwareControlType2.Script &&
                (FrescoFileUtilities.FirmwareControlType2)row.Cells[controlTypeComboBoxColumn.Name].Value !=
                FrescoFileUtilities.FirmwareControlType2.None &&
                (FirmwareButtonType2)row.Cells[ButtonType.Name].Value != FirmwareButtonType2.Off &&
                input.AttributeSet)
            {
                // Occupancy sensors use only the timeout combo column; the numeric timeout and
                // both warning cells stay disabled for them.
                if (input.SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioOccupancySensor)
                {
                    (row.Cells[timeoutComboBoxColumn.Name] as DataGridViewDisableComboBoxCell).Enabled = EnableEnum.Enabled;
                    Grid.Columns[timeoutComboBoxColumn.Name].Visible = true;
                }
                else if (input.SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioScene)
                {
                    (row.Cells[TimeoutInMinutes.Name] as DataGridViewDisableNumericUpDownCell).Enabled = EnableEnum.Enabled;
                    Grid.Columns[TimeoutInMinutes.Name].Visible = true;
                    try
                    {
                        // Unboxing with (ushort) only succeeds when the cell holds a boxed ushort;
                        // any other stored value throws and is handled by the catch below. The
                        // warning cells are enabled only for a non-zero timeout, because a warning
                        // before a timeout of zero has no meaning.
                        if ((ushort)(row.Cells[TimeoutInMinutes.Name] as DataGridViewDisableNumericUpDownCell).Value != 0)
                        {
                            (row.Cells[DimWarn.Name] as DataGridViewDisableComboBoxCell).Enabled = EnableEnum.Enabled;
                            Grid.Columns[DimWarn.Name].Visible = true;
                            (row.Cells[WarnTime.Name] as DataGridViewDisableNumericUpDownCell).Enabled = EnableEnum.Enabled;
                            Grid.Columns[WarnTime.Name].Visible = true;
                        }
                        else
                        {
                            // With a zero timeout the warning settings go back to Blink and 0, so
                            // values left over from an earlier non-zero timeout are not kept.
                            input.WarningType = WarningType.Blink;
                            input.WarnTime = 0;
                        }
                    }
                    catch (Exception e)
                    {
                        //Probably DB conversion has an empty "" value and sending the object to byte
                        //array for transmission to the Hex file creation screws things up
                        Log.Warn(e, e.Message);
                        //0 is default and cannot remove the Dim Warn option
                        (row.Cells[DimWarn.Name] as DataGridViewDisableComboBoxCell).Enabled = EnableEnum.Enabled;
                        Grid.Columns[DimWarn.Name].Visible = true;
                        (row.Cells[WarnTime.Name] as DataGridViewDisableNumericUpDownCell).Enabled = EnableEnum.Enabled;
                        Grid.Columns[WarnTime.Name].Visible = true;
                    }
                }
                else if (input.SwitchType != FrescoFileUtilities.FirmwareInputType.dalriRioDaylight)
                {
                    (row.Cells[TimeoutInMinutes.Name] as DataGridViewDisableNumericUpDownCell).Enabled = EnableEnum.Enabled;
                    Grid.Columns[TimeoutInMinutes.Name].Visible = true;
                    try
                    {
                        // Uses the same rule as the scene branch: the warning cells are opened
                        // only when the stored timeout is a non-zero ushort.
                        if ((ushort)(row.Cells[TimeoutInMinutes.Name] as DataGridViewDisableNumericUpDownCell).Value != 0)
                        {
                            (row.Cells[DimWarn.Name] as DataGridViewDisableComboBoxCell).Enabled = EnableEnum.Enabled;
                            Grid.Columns[DimWarn.Name].Visible = true;
                            (row.Cells[WarnTime.Name] as DataGridViewDisableNumericUpDownCell).Enabled = EnableEnum.Enabled;
                            Grid.Columns[WarnTime.Name].Visible = true;
                        }
                        else
                        {
                            input.WarningType = WarningType.Blink;
                            input.WarnTime = 0;
                        }
                    }
                    catch (Exception e)
                    {
                        //Probably DB conversion has an empty "" value and sending the object to byte
                        //array for transmission to the Hex file creation screws things up
                        Log.Warn(e, e.Message);
                        //0 is default and cannot remove the Dim Warn option
                        (row.Cells[DimWarn.Name] as DataGridViewDisableComboBoxCell).Enabled = EnableEnum.Enabled;
                        Grid.Columns[DimWarn.Name].Visible = true;
                        (row.Cells[WarnTime.Name] as DataGridViewDisableNumericUpDownCell).Enabled = EnableEnum.Enabled;
                        Grid.Columns[WarnTime.Name].Visible = true;
                    }
                }

            }
            else
            {
                // Whenever a timeout does not apply, the model's timeout and both warning settings
                // are reset, so a disabled cell never keeps a stale value in the saved data.
                input.WarningType = WarningType.Blink;
                input.TimeoutInMinutes = 0;
                input.WarnTime = 0;
            }

            // The Enabled flags were changed directly on the cells, so each cell is invalidated to
            // make it repaint in its new enabled or disabled state.
            Grid.InvalidateCell(row.Cells[TimeoutInMinutes.Name]);
            Grid.InvalidateCell(row.Cells[timeoutComboBoxColumn.Name]);
            Grid.InvalidateCell(row.Cells[DimWarn.Name]);
            Grid.InvalidateCell(row.Cells[WarnTime.Name]);
        }

        /// <summary>
        /// Combo box edits are normally committed only when the cell loses focus. Committing them
        /// while they are still dirty makes CellValueChanged fire as soon as the user picks an
        /// item, so the dependent cells update at once.
        /// </summary>
        private void Grid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (Grid.IsCurrentCellDirty)
            {
                if (Grid.CurrentCell.EditType == typeof(DataGridViewComboBoxEditingControl))
                {
                    Grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }

        [SuppressMessage("Models", "AV1040:Enum name contains Enum", Justification = "Enum types within methods cannot end with Enum")]
        [SuppressMessage("Models", "AV1561:Avoid overloads with a varying argument name", Justification = "Override methods")]
        [SuppressMessage("Models", "AV1566:Large number of parameters", Justification = "Need data")]
        [SuppressMessage("Models", "AV1115:Missing exception handling", Justification = "Do not care")]
        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Re-entrancy guard: the handler itself writes to other cells, and those writes raise
            // CellValueChanged again. While the flag is true, those nested calls skip the body.
            if (suppressUpdating == false)
            {
                suppressUpdating = true;

                if (MainDocument != null)
                {
                    // Any value change, including ones made by the handler's own resets, marks the
                    // document as modified.
                    MainDocument.Dirty = true;
                }

                // A row index of -1 refers to the column header, which has no bound item.
                if (e.RowIndex > -1)
                {
                    // If the Photocell/daylight sensor control type is changed, change the Control ID
                    // value to match
                    if (e.ColumnIndex == controlTypeComboBoxColumn.Index)
                    {
                        InputViewModel input = (InputViewModel)Grid.Rows[e.RowIndex].DataBoundItem;
                        if (input != null)
                        {
                            // For Scene, the row's lists must be rebuilt before the first scene
                            // can be picked, which is why SetActiveCellsInRow runs here and again
                            // below.
                            if (input.ControlType == FrescoFileUtilities.FirmwareControlType2.Scene)
                            {
                                // The row's Control ID list becomes the room's scenes first.
                                SetActiveCellsInRow(Grid.Rows[e.RowIndex]);
                                DataGridViewDisableComboBoxCell comboBox =
                                    (DataGridViewDisableComboBoxCell)Grid.Rows[e.RowIndex].Cells[
                                        controlIdComboBoxColumn.Name];

                                if (comboBox.Items.Count > 0)
                                {
                                    SceneModel firstScene = (SceneModel)comboBox.Items[0];
                                    // Stores the scene's numeric id and not the SceneModel,
                                    // because the Control ID column holds uint values.
                                    comboBox.Value = firstScene.IdAsUint;
                                }
                            }
                            else if (input.ControlType == FrescoFileUtilities.FirmwareControlType2.Script)
                            {
                                // Script inputs default to the first entry of frescos.
                                // ScriptNumber becomes the ID of the first script under the
                                // matching script controller, or 0 when there is no such
                                // controller or it has no scripts.
                                if (frescos.Any())
                                {
                                    input.ScriptControllerId = frescos[0].HotelNumber;
                                    var Controller = MainDocument.SystemData.ScriptCollection.FirstOrDefault(
                                        x => x.NetworkId == frescos[0].NetworkId && x.ControllerId == frescos[0].ControllerId);

                                    input.ScriptNumber = (uint)(Controller?.Children.OfType<ScriptViewModel>().FirstOrDefault()?.ID ?? 0);
                                    ((DataGridViewDisableComboBoxCell)Grid.Rows[e.RowIndex].Cells[
                                        ScriptController.Name]).Value = input.ScriptControllerId;
                                    ((DataGridViewDisableComboBoxCell)Grid.Rows[e.RowIndex].Cells[ScriptNumber.Name]).Value
                                        = input.ScriptNumber;
                                }
                            }
                            else
                            {
                                // Any other control type has its Control ID set to uint.MaxValue,
                                // so a value chosen for the previous control type is not carried
                                // over.
                                Grid.Rows[e.RowIndex].Cells[controlIdComboBoxColumn.Name].Value = uint.MaxValue;
                            }


                            // Runs after the Control ID has been written, so the enabled state and
                            // lists of the row's cells reflect the new control type and value.
                            SetActiveCellsInRow(Grid.Rows[e.RowIndex]);

                            // NONE/INTENSITY setting changed by hardware change
                            switch (input.AttributeSettingType)
                            {
                                // Intensity and Any both map to the Intensity attribute; every
                                // other classification maps to None.
                                case InputViewModel.AttributeClassification.Intensity:
                                case InputViewModel.AttributeClassification.Any:
                                    ((DataGridViewDisableComboBoxCell)Grid.Rows[e.RowIndex].Cells[ControlAttributeType.Name])
                                        .Value = FrescoFileUtilities.FirmwareControlAttributeType
                                        .Intensity;
                                    break;
                                default:
                                    ((DataGridViewDisableComboBoxCell)Grid.Rows[e.RowIndex].Cells[ControlAttributeType.Name])
                                        .Value = FrescoFileUtilities.FirmwareControlAttributeType.None;
                                    break;
                            }

                            // BUTTONTYPE Cell ============================================================
                            var buttonTypeCell = (DataGridViewDisableComboBoxCell)Grid[ButtonType.Name, e.RowIndex];
                            // The button type list depends on the control type just set, and the
                            // LED behavior list below is built from the resulting input, so this
                            // call must come first.
                            SetButtonTypeComboBox(buttonTypeCell, input);

                            // LEDBEHAVIOR Cell ===========================================================
                            var ledBehaviorCell = (DataGridViewDisableComboBoxCell)Grid[LEDBehavior.Name, e.RowIndex];
                            SetLEDBehaviorComboBox(ledBehaviorCell, input);

                        }
                    }
                    else if (e.ColumnIndex == ScriptController.Index)
                    {
                        // The default script number is found through the controller that matches
                        // the first entry of frescos. The binding call then rebuilds the script
                        // list from the controller parsed from the input's ScriptControllerId and,
                        // because setDefaultValue is true, picks that list's first script when it
                        // has one.
                        InputViewModel input = (InputViewModel)Grid.Rows[e.RowIndex].DataBoundItem;
                        ScriptControllerViewModel controller =
                            MainDocument.SystemData.ScriptCollection.FirstOrDefault(x =>
                                x.NetworkId == frescos[0].NetworkId && x.ControllerId == frescos[0].ControllerId);
                        input.ScriptNumber = (uint)(controller?.Children.OfType<ScriptViewModel>().FirstOrDefault()?.ID ?? 0);
                        DataGridViewDisableComboBoxCell scriptsComboBox =
                            (DataGridViewDisableComboBoxCell)Grid[ScriptNumber.Name, e.RowIndex];
                        SetScriptIdComboBoxBinding(
                            (DataGridViewDisableComboBoxCell)Grid[ScriptController.Name, e.RowIndex], scriptsComboBox,
                            input, true);
                    }
                    else if (e.ColumnIndex == roomIdComboBoxColumn.Index)
                    {
                        InputViewModel input = (InputViewModel)Grid.Rows[e.RowIndex].DataBoundItem;
                        if (input != null)
                        {
                            // The room warning appears only when the user setting allows it and a
                            // non-zero room was chosen, so choosing room 0 never prompts.
                            if (Settings.Default.DisplayRoomSettingWarning && (uint)Grid.Rows[e.RowIndex].Cells["roomIdComboBoxColumn"].Value != 0)
                            {
                                // The row's network id selects the master hardware node, and its
                                // data object is used only when it is a FrescoModel. Otherwise no
                                // dialog is shown.
                                var hardwareController = MainDocument.SystemData.HardwareNodes
                                    .GetMasterNode((byte)Grid.Rows[e.RowIndex].Cells[networkIdDataGridViewTextBoxColumn.Name].Value).DataObject as
                                        FrescoModel;

                                if (hardwareController != null)
                                {
                                    // A room equal to the controller's own room gets the
                                    // explicit-assignment warning, and any other room gets the
                                    // general room warning. In both cases Cancel resets the room
                                    // to 0.
                                    if ((uint)Grid.Rows[e.RowIndex].Cells[roomIdComboBoxColumn.Name].Value == hardwareController.RoomNumber)
                                    {
                                        using (ExplicitRoomAssignmentWarning f = new ExplicitRoomAssignmentWarning())
                                        {
                                            if (f.ShowDialog(this) == DialogResult.Cancel)
                                            {
                                                // Writes 0u so the cell keeps holding a boxed uint;
                                                // the (uint) unboxing casts above would throw on a
                                                // boxed int.
                                                Grid.Rows[e.RowIndex].Cells[roomIdComboBoxColumn.Name].Value = 0u;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        using (RoomAssignmentWarning f = new RoomAssignmentWarning())
                                        {
                                            if (f.ShowDialog(this) == DialogResult.Cancel)
                                            {
                                                Grid.Rows[e.RowIndex].Cells[roomIdComboBoxColumn.Name].Value = 0u;
                                            }
                                        }
                                    }
                                }
                            }

                            // After a room change, the row's lists are the new room's, and a Scene
                            // input's Control ID resets to the first scene in the list, which may
                            // differ from the previous one.
                            SetActiveCellsInRow(Grid.Rows[e.RowIndex]);
                            if (input.ControlType == FrescoFileUtilities.FirmwareControlType2.Scene)
                            {
                                DataGridViewDisableComboBoxCell comboBox =
                                    (DataGridViewDisableComboBoxCell)Grid.Rows[e.RowIndex].Cells[
                                        controlIdComboBoxColumn.Name];

                                if (comboBox.Items.Count > 0)
                                {
                                    SceneModel firstScene = (SceneModel)comboBox.Items[0];
                                    comboBox.Value = firstScene.IdAsUint;
                                }
                            }
                        }
                    }
                    // User changed the ButtonType value
                    else if (e.ColumnIndex == ButtonType.Index)
                    {
                        // The LED behavior choices depend on the button type. SetTimeOut also runs
                        // because a button type of Off turns the timeout off.
                        InputViewModel input = (InputViewModel)Grid.Rows[e.RowIndex].DataBoundItem;

                        // LedBehavior Cell
                        var ledBehaviorCell =
                            (DataGridViewDisableComboBoxCell)Grid["LEDBehavior", e.RowIndex];

                        // Setup LEDBehavior ComboBox
                        SetLEDBehaviorComboBox(ledBehaviorCell, input);

                        SetTimeOut(Grid.Rows[e.RowIndex]);

                    }
                    // User changed the ControlAttributeType value
                    else if (e.ColumnIndex == ControlAttributeType.Index)
                    {
                        // Changing the attribute type changes which button types are valid, and
                        // that in turn changes the LED behaviors, so both are rebuilt in this
                        // order.
                        InputViewModel input = (InputViewModel)Grid.Rows[e.RowIndex].DataBoundItem;

                        // ButtonType Cell
                        var controlAttributeTypeCell =
                            (DataGridViewDisableComboBoxCell)Grid["ButtonType", e.RowIndex];
                        SetButtonTypeComboBox(controlAttributeTypeCell, input);

                        // Setup LEDBehavior ComboBox
                        var ledBehaviorCell = (DataGridViewDisableComboBoxCell)Grid["LEDBehavior", e.RowIndex];
                        SetLEDBehaviorComboBox(ledBehaviorCell, input);
                    }
                    else if (e.ColumnIndex == controlIdComboBoxColumn.Index && e.RowIndex > -1)
                    {
                        try
                        {
                            // The pattern match also covers rows with no bound item, which are
                            // skipped.
                            if ((Grid.Rows[e.RowIndex].DataBoundItem as InputViewModel) is InputViewModel input)
                            {
                                if (input.SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioDaylight)
                                {
                                    if (input.ControlType == FrescoFileUtilities.FirmwareControlType2.Zone ||
                                        input.ControlType == FrescoFileUtilities.FirmwareControlType2.Group)
                                    {
                                        // The object id is checked against both the ushort and the
                                        // uint maximum, so an input with either value counts as
                                        // having no zone or group, and no duplicate search is done
                                        // for it.
                                        if (input.ObjectId != ushort.MaxValue &&
                                            input.ObjectId != 0xFFFFFFFF)
                                        {
                                            // Only the first other photocell found on the same
                                            // object is reported, because the loop breaks after it
                                            // whether or not the user confirms.
                                            foreach (var fm in MainDocument.SystemData.Inputs.Collection)
                                            {
                                                if (IsOtherPhotocellOnObject(fm, input, input.ObjectId))
                                                {
                                                    if (!ConfirmPhotocell(
                                                            $"There is already a photocell assigned to this {input.ControlType} for {fm.NameAndDevice}.  Are you sure you want to add this one?"))
                                                    {
                                                        // The handler is unsubscribed while the value is
                                                        // reverted. A nested call would skip its body but
                                                        // would still clear suppressUpdating at the end of
                                                        // the handler before this call has finished.
                                                        Grid.CellValueChanged -= Grid_CellValueChanged;
                                                        // Reverts to PreviousZoneOrGroupValue unless another
                                                        // photocell already sits on that object too. In that
                                                        // case it falls back to no assignment, written as
                                                        // uint.MaxValue for a Group and as ushort.MaxValue
                                                        // widened to uint for a Zone.
                                                        Grid.Rows[e.RowIndex].Cells[controlIdComboBoxColumn.Name]
                                                                .Value =
                                                            MainDocument.SystemData.Inputs.Collection.Any(s =>
                                                                IsOtherPhotocellOnObject(s, input, (uint)PreviousZoneOrGroupValue))
                                                                ? (input.ControlType == FrescoFileUtilities
                                                                    .FirmwareControlType2.Group
                                                                    ? uint.MaxValue
                                                                    : (uint)ushort.MaxValue)
                                                                : PreviousZoneOrGroupValue;

                                                        // Ends the edit so the grid shows the reverted value
                                                        // and does not keep the rejected one in the editing
                                                        // control.
                                                        Grid.EndEdit();
                                                        Grid.CellValueChanged += Grid_CellValueChanged;
                                                    }

                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Log.Warn(exception, exception.Message);
                        }
                    }
                }
            }

            // Cleared once the body has run, so the next user edit is processed.
            suppressUpdating = false;

            // Photocells are told apart by HardwareAddress, so the input being edited never
            // matches itself.
            // The WPF box in a function of its own: Mono, which has no WPF, refuses a whole method
            // that names a WPF type, and then runs the rest of this handler.
            bool ConfirmPhotocell(string text) =>
                System.Windows.MessageBox.Show(text, "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes;

            // Checks for a different daylight input with the same control type on the same object
            // id; objectId is passed in so the same test serves both the new value and the
            // previous one.
            bool IsOtherPhotocellOnObject(InputViewModel other, InputViewModel current, uint objectId)
            {
                return other.SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioDaylight &&
                       other.ControlType == current.ControlType &&
                       other.ObjectId == objectId &&
                       other.HardwareAddress != current.HardwareAddress;
            }
        }

        /// <summary>
        /// Selected cells are compared in the order the grid lists them. As soon as one cell's row
        /// differs from the row of the cell before it, the selection covers more than one row; for
        /// example, cells in rows 2 and 5 trigger the dialog on the second cell.
        /// </summary>
        private void Grid_MouseClick(object sender, MouseEventArgs e)
        {
            // Detect right mouse click
            if (e.Button == MouseButtons.Right)
            {
                int prevRowIndex = -1;

                // Check selected cells
                foreach (DataGridViewCell cell in Grid.SelectedCells)
                {
                    // Are more than 1 rows selected?
                    if (cell.RowIndex != prevRowIndex && prevRowIndex != -1)
                    {
                        // Setting the flag makes Grid_CellValueChanged, when it sees the flag set,
                        // skip its per-column logic while the dialog is open.
                        suppressUpdating = true;

                        // Show the InputMassChangeForm dialog box
                        using (InputMassChangeForm form = new InputMassChangeForm(this))
                        {
                            form.ShowDialog();
                        }

                        // Clearing the current cell and the selection after the dialog closes
                        // means a later right click does not reuse the old multi-row selection.
                        Grid.CurrentCell = null;
                        Grid.ClearSelection();

                        suppressUpdating = false;

                        break;
                    }

                    prevRowIndex = cell.RowIndex;
                }
            }
        }

        /// <summary>
        /// Fills the script combo with the scripts of the controller named by
        /// input.ScriptControllerId, written as network id and controller id separated by a dot.
        /// For example, "3.12" gives network 3 and controller 12, and any parts after the second
        /// are ignored. If the id is empty or has no dot, the script combo is left with no data
        /// source.
        /// </summary>
        private void SetScriptIdComboBoxBinding(DataGridViewDisableComboBoxCell controllerComboBox,
            DataGridViewDisableComboBoxCell scriptComboBox, InputViewModel input, bool setDefaultValue = false)
        {
            // ValueMember is cleared before DataSource is cleared, and DataSource is set before
            // ValueMember is set again, so the value member is always resolved against the list
            // that is currently bound.
            scriptComboBox.ValueMember = null;
            scriptComboBox.DataSource = null;

            if (!string.IsNullOrEmpty(input.ScriptControllerId))
            {
                string[] ids = input.ScriptControllerId.Split('.');

                if (ids.Length > 1)
                {
                    // Convert.ToByte lies outside the try block, so a part that is not a number
                    // from 0 to 255 throws to the caller.
                    byte networkId = Convert.ToByte(ids[0]);
                    byte controllerId = Convert.ToByte(ids[1]);

                    ScriptControllerViewModel controller = MainDocument.SystemData.ScriptCollection.FirstOrDefault(x =>
                        x.NetworkId == networkId && x.ControllerId == controllerId);

                    if (controller != null)
                    {
                        try
                        {
                            var script = controller.Children.OfType<ScriptViewModel>().ToList();

                            scriptComboBox.DisplayMember = nameof(ScriptViewModel.Name);
                            scriptComboBox.DataSource = script;
                            scriptComboBox.ValueMember = nameof(ScriptViewModel.ID);

                            // A controller with no scripts disables both combos and stores script
                            // number 0. If it has scripts, both combos are enabled, and the first
                            // script's ID is stored only when the caller asks for a default.
                            if (script.Count == 0)
                            {
                                scriptComboBox.Enabled = EnableEnum.Disabled;
                                controllerComboBox.Enabled = EnableEnum.Disabled;
                                input.ScriptNumber = 0;
                            }
                            else
                            {
                                scriptComboBox.Enabled = EnableEnum.Enabled;
                                controllerComboBox.Enabled = EnableEnum.Enabled;
                                if (setDefaultValue)
                                {
                                    input.ScriptNumber = (uint)script.First().ID;
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Log.Warn(exception);
                        }
                    }
                    else
                    {
                        // A controller id that matches no script controller is treated like a
                        // controller with no scripts.
                        scriptComboBox.Enabled = EnableEnum.Disabled;
                        controllerComboBox.Enabled = EnableEnum.Disabled;
                        input.ScriptNumber = 0;
                    }
                }
            }
        }

        [SuppressMessage("Models", "AV1561:Avoid overloads with a varying argument name", Justification = "Method overrides")]
        [SuppressMessage("Models", "AV1566:Large number of parameters", Justification = "Need data")]
        [SuppressMessage("Models", "AV1115:Missing exception handling", Justification = "Do not care")]
        private void SetLEDBehaviorComboBox(DataGridViewDisableComboBoxCell comboBox, InputViewModel input)
        {
            // Saves the caller's flag and sets it, so the value changes made while the list is
            // rebuilt are not handled as user edits by Grid_CellValueChanged.
            if (comboBox == null || input == null)
            {
                return;
            }

            bool updating = suppressUpdating;
            suppressUpdating = true;

            // LED behavior applies only to inputs with a set attribute on a button station that
            // are not dry contacts; every other input gets a disabled cell.
            if (!input.AttributeSet ||
                input.ParentDevice.HardwareType != Constants.HardwareNodeType.Button_Station ||
                input.SwitchType == FrescoFileUtilities.FirmwareInputType.DryContact)
            {
                comboBox.Enabled = EnableEnum.Disabled;
                return;
            }

            comboBox.Enabled = EnableEnum.Enabled;


            // Each control type has its own setup method for the LED behavior items. Control types
            // with no case, such as None, leave the cell enabled with its current items.
            switch (input.ControlType)
            {
                case FrescoFileUtilities.FirmwareControlType2.Scene:
                    SceneLEDBehaviorComboBoxSetup(comboBox, input);
                    break;

                case FrescoFileUtilities.FirmwareControlType2.Channel:
                    ChannelLEDBehaviorComboBoxSetup(comboBox, input);
                    break;

                case FrescoFileUtilities.FirmwareControlType2.Group:
                    GroupLEDBehaviorComboBoxSetup(comboBox, input);
                    break;

                case FrescoFileUtilities.FirmwareControlType2.Zone:
                    ZoneLEDBehaviorComboBoxSetup(comboBox, input);
                    break;

                case FrescoFileUtilities.FirmwareControlType2.Link:
                    LinkLEDBehaviorComboBoxSetup(comboBox, input);
                    break;

                case FrescoFileUtilities.FirmwareControlType2.Script:
                    ScriptLEDBehaviorComboBoxSetup(comboBox, input);
                    break;

                default:
                    break;
            }

            // Repaints the cell so its new enabled state and items are shown, then puts back the
            // flag value the caller had.
            Grid.InvalidateCell(comboBox);
            suppressUpdating = updating;
        }
    }
}
