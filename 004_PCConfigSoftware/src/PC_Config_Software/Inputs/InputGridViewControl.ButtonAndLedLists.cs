/*
 * Fills the grid's combo box cells with the button-type and LED-behavior choices that suit one
 * input. It also rewrites the input's stored value whenever that value is not among the choices
 * offered. The button-type list depends on the parent device's hardware type and on the input's
 * control attribute, control type and switch type. The LED lists depend on the input's button
 * type, with separate rules for scene, script, channel and group targets. Every list is an
 * ArrayList of KeyValuePair entries bound with DisplayMember "Value" and ValueMember "Key".
 * Because the LED lists read ButtonType, they reflect whatever button type the input holds when
 * they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PC_Config_Software.CustomControls;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Inputs
{
    public partial class InputGridViewControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Builds the button-type choices for one input's cell and forces input.ButtonType into
        /// that set. If the device is neither a BACnet bus device nor a button station and the
        /// input has a button type, no list is built and Enabled is left as it was. The cell is
        /// still invalidated.
        /// </summary>
        private void SetButtonTypeComboBox(PC_Config_Software.CustomControls.DataGridViewDisableComboBoxCell comboBox, PC_Config_Software.Inputs.ViewModel.InputViewModel input)
        {
            // Pairs a button type with its display text from FrescoFileUtilities.GetDescription,
            // so the same enum value can carry a different label per hardware node type and
            // control type.
            System.Collections.Generic.KeyValuePair<PC_Config_Software.Utility.FirmwareButtonType2, string> key_value(PC_Config_Software.Utility.FirmwareButtonType2 val, PC_Config_Software.Utility.Constants.HardwareNodeType hardwareNodeType, PC_Config_Software.Utility.FrescoFileUtilities.FirmwareControlType2 firmwareControlType) =>
                new System.Collections.Generic.KeyValuePair<PC_Config_Software.Utility.FirmwareButtonType2, string>(val, PC_Config_Software.Utility.FrescoFileUtilities.GetDescription(val, hardwareNodeType, firmwareControlType));
            // The cast to object makes this a plain reference test that skips any == operator
            // InputViewModel may define. A null cell or input returns before suppressUpdating is
            // touched, so there is nothing to restore.
            if (comboBox == null || (object)input == null)
            {
                return;
            }
            // Entries are stored boxed. The binding reads them through their Key and Value
            // property names, not through their type.
            var arrayList = new ArrayList();
            // The previous flag is kept and restored at the end instead of being reset to false,
            // so a caller that already suppressed updates stays suppressed after this returns.
            var previousSuppress = suppressUpdating;
            // Raised while ButtonType and DataSource are rewritten below, so those programmatic
            // changes are not handled as user edits wherever the flag is checked.
            suppressUpdating = true;
            if (!input.HasButtonType)
            {
                // A disabled cell keeps its old DataSource; only the enabled state changes.
                comboBox.Enabled = EnableEnum.Disabled;
            }
            else if (input.ParentDevice.HardwareType == Constants.HardwareNodeType.BACnetBusDevice)
            {
                // BACnet bus devices get On, Off and Toggle, labelled with the BACnet hardware
                // type.
                comboBox.Enabled = EnableEnum.Enabled;
                arrayList.Add(key_value(FirmwareButtonType2.On, Constants.HardwareNodeType.BACnetBusDevice, FrescoFileUtilities.FirmwareControlType2.None));
                arrayList.Add(key_value(FirmwareButtonType2.Off, Constants.HardwareNodeType.BACnetBusDevice, FrescoFileUtilities.FirmwareControlType2.None));
                arrayList.Add(key_value(FirmwareButtonType2.Toggle, Constants.HardwareNodeType.BACnetBusDevice, FrescoFileUtilities.FirmwareControlType2.None));
                // Linear scan of the just-built list. A BACnet input stored as Raise is not found
                // and becomes Toggle.
                var found = false;
                foreach (KeyValuePair<FirmwareButtonType2, string> keyValuePair in arrayList)
                {
                    if (input.ButtonType == keyValuePair.Key)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    input.ButtonType = FirmwareButtonType2.Toggle;
                }
                // Display and value members are set before DataSource, so the list is bound with
                // Value as the shown text and Key as the cell value from the start.
                comboBox.DisplayMember = "Value";
                comboBox.ValueMember = "Key";
                comboBox.DataSource = arrayList;
            }
            else if (input.ParentDevice.HardwareType == Constants.HardwareNodeType.Button_Station)
            {
                // Color-temperature inputs on a button station only step up or down: Raise, Lower
                // or ToggleRaiseLower. Any other stored type falls back to Raise.
                if (input.ControlAttributeType == FrescoFileUtilities.FirmwareControlAttributeType.ColorTemp)
                {
                    comboBox.Enabled = EnableEnum.Enabled;
                    // Button-station labels are looked up with HardwareNodeType.Invalid rather
                    // than the station's own type.
                    arrayList.Add(key_value(FirmwareButtonType2.Raise, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                    arrayList.Add(key_value(FirmwareButtonType2.Lower, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                    arrayList.Add(key_value(FirmwareButtonType2.ToggleRaiseLower, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    if (input.ButtonType != FirmwareButtonType2.Raise && input.ButtonType != FirmwareButtonType2.Lower &&
                        input.ButtonType != FirmwareButtonType2.ToggleRaiseLower)
                        input.ButtonType = FirmwareButtonType2.Raise;
                }
                else if (input.ControlType == FrescoFileUtilities.FirmwareControlType2.Link)
                {
                    // Link controls get On, Off and Toggle with Link-specific labels. A stored
                    // type outside those three becomes On.
                    comboBox.Enabled = EnableEnum.Enabled;
                    arrayList.Add(key_value(FirmwareButtonType2.On, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.Link));
                    arrayList.Add(key_value(FirmwareButtonType2.Off, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.Link));
                    arrayList.Add(key_value(FirmwareButtonType2.Toggle, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.Link));
                    var found = false;
                    foreach (KeyValuePair<FirmwareButtonType2, string> keyValuePair in arrayList)
                    {
                        if (input.ButtonType == keyValuePair.Key)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        input.ButtonType = FirmwareButtonType2.On;
                    }
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                }
                else
                {
                    // The general button-station list always starts with On, Off and Toggle. Raise
                    // and Lower are added only when the control type is neither Link nor Script.
                    // ToggleRaiseLower is added only for non-dry-contact switches. Maintained and
                    // InvertedMaintained are added only for dry contacts. Examples: a non-script
                    // dry contact gets seven entries without ToggleRaiseLower, a non-script other
                    // switch gets six, and a Script dry contact gets five (On, Off, Toggle,
                    // Maintained, InvertedMaintained).
                    comboBox.Enabled = EnableEnum.Enabled;
                    arrayList.Add(key_value(FirmwareButtonType2.On, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                    arrayList.Add(key_value(FirmwareButtonType2.Off, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                    arrayList.Add(key_value(FirmwareButtonType2.Toggle, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                    if (input.ControlType != FrescoFileUtilities.FirmwareControlType2.Link &&
                        input.ControlType != FrescoFileUtilities.FirmwareControlType2.Script)
                    {
                        arrayList.Add(key_value(FirmwareButtonType2.Raise, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                        arrayList.Add(key_value(FirmwareButtonType2.Lower, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                        if (input.SwitchType != FrescoFileUtilities.FirmwareInputType.DryContact)
                        {
                            arrayList.Add(key_value(FirmwareButtonType2.ToggleRaiseLower, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                        }
                    }
                    // This check is separate from the Link/Script test, so the maintained types
                    // are offered to Script inputs too.
                    if (input.SwitchType == FrescoFileUtilities.FirmwareInputType.DryContact)
                    {
                        arrayList.Add(key_value(FirmwareButtonType2.Maintained, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                        arrayList.Add(key_value(FirmwareButtonType2.InvertedMaintained, Constants.HardwareNodeType.Invalid, FrescoFileUtilities.FirmwareControlType2.None));
                    }
                    // A Script input still stored as Raise is missing from its list here and is
                    // reset to On.
                    var found = false;
                    foreach (KeyValuePair<FirmwareButtonType2, string> keyValuePair in arrayList)
                    {
                        if (input.ButtonType == keyValuePair.Key)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        input.ButtonType = FirmwareButtonType2.On;
                    }
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                }
            }
            // Reached on every path past the null check, including the disabled path, so the cell
            // repaints with its new list and state.
            Grid.InvalidateCell(comboBox);
            suppressUpdating = previousSuppress;
        }

        /// <summary>
        /// Scene LED choices depend on the button type. Any button type without a case, such as
        /// Maintained, leaves both the cell's DataSource and input.LEDBehavior untouched. Being
        /// static, this method never sets suppressUpdating, so its writes to LEDBehavior happen
        /// whatever that flag holds.
        /// </summary>
        private static void SceneLEDBehaviorComboBoxSetup(System.Windows.Forms.DataGridViewComboBoxCell comboBox, PC_Config_Software.Inputs.ViewModel.InputViewModel input)
        {
            var arrayList = new ArrayList();
            switch (input.ButtonType)
            {
                case FirmwareButtonType2.On:
                case FirmwareButtonType2.Toggle:
                case FirmwareButtonType2.ToggleRaiseLower:
                    // Fixed scene wording is used for OnActive and OnInactive rather than the
                    // enum's own description.
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnActive, "Scene is Active"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnInactive, "Scene is Inactive"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    // A value left over from another list, such as OnAll100, is not valid for a
                    // scene On button and becomes OnActive.
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnActive &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnInactive)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.OnActive;
                    break;
                // Off buttons get the widest scene list: all-channels-off, inactive, active or
                // disabled. Anything else defaults to OnAllChannelOff.
                case FirmwareButtonType2.Off:
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAllChannelOff, Core.EnumUtils.GetDescription(FrescoFileUtilities.FirmwareLEDBehavior.OnAllChannelOff)));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnInactive, "Scene is Inactive"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnActive, "Scene is Active"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAllChannelOff &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnInactive &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnActive &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Disabled)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.OnAllChannelOff;
                    break;
                // Raise buttons offer just lit-while-raising or disabled. Enabled carries the
                // "Raising" label.
                case FirmwareButtonType2.Raise:
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Enabled, "Raising"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Enabled && input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Disabled)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.Enabled;
                    break;
                // The same two enum values as Raise, labelled "Lowering". Switching a button
                // between Raise and Lower keeps its LED value.
                case FirmwareButtonType2.Lower:
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Enabled, "Lowering"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Enabled &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Disabled)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.Enabled;
                    break;
            }
        }

        /// <summary>
        /// Scripts only handle On, Toggle and ToggleRaiseLower. For Off, Raise, Lower or the
        /// maintained types, the cell and input.LEDBehavior are left as they were.
        /// </summary>
        private static void ScriptLEDBehaviorComboBoxSetup(System.Windows.Forms.DataGridViewComboBoxCell comboBox, PC_Config_Software.Inputs.ViewModel.InputViewModel input)
        {
            var arrayList = new ArrayList();
            switch (input.ButtonType)
            {
                case FirmwareButtonType2.On:
                case FirmwareButtonType2.Toggle:
                case FirmwareButtonType2.ToggleRaiseLower:
                    // Same OnActive/OnInactive pair as scenes, worded for scripts. Any other
                    // stored value falls back to OnActive.
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnActive, "Script is Active"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnInactive, "Script is Inactive"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnActive &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnInactive)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.OnActive;
                    break;
            }
        }

        /// <summary>
        /// Channel LED choices are zone-level tests. On-type buttons get five options. Off gets
        /// all-off, any-on or disabled. Raise and Lower get enabled or disabled. Unlisted button
        /// types leave the cell and value untouched.
        /// </summary>
        private static void ChannelLEDBehaviorComboBoxSetup(System.Windows.Forms.DataGridViewComboBoxCell comboBox, PC_Config_Software.Inputs.ViewModel.InputViewModel input)
        {
            var arrayList = new ArrayList();
            switch (input.ButtonType)
            {
                case FirmwareButtonType2.On:
                case FirmwareButtonType2.Toggle:
                case FirmwareButtonType2.ToggleRaiseLower:
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAll100, Core.EnumUtils.GetDescription(FrescoFileUtilities.FirmwareLEDBehavior.OnAll100)));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAny100, Core.EnumUtils.GetDescription(FrescoFileUtilities.FirmwareLEDBehavior.OnAny100)));
                    // The "> 0%" zone conditions use fixed labels, while the 100% and all-off
                    // entries take the enum description.
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAllOn, "All Zones > 0%"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAnyOn, "Any Zones > 0%"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff, Core.EnumUtils.GetDescription(FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff)));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    // A stored Disabled or OnActive is not valid for an On-type channel button and
                    // becomes OnAll100.
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAll100 &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAny100 &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAllOn &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAnyOn &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.OnAll100;
                    break;
                // Off keeps OnAnyOn as an option, so a channel Off button can light while any zone
                // is still above 0%. OnAll100 is replaced by OnAllOff.
                case FirmwareButtonType2.Off:
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff, Core.EnumUtils.GetDescription(FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff)));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAnyOn, "Any Zones > 0%"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Disabled &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAnyOn)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff;
                    break;
                case FirmwareButtonType2.Raise:
                    // Here the value is corrected before the list is built. The order does not
                    // change the result, because the list does not depend on the stored value.
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Enabled &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Disabled)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.Enabled;
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Enabled, "Raising"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    break;
                case FirmwareButtonType2.Lower:
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Enabled &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Disabled)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.Enabled;
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Enabled, "Lowering"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    break;
            }
        }

        /// <summary>
        /// Group LED choices match the channel rules except in the Off case. Unlisted button types
        /// again leave the cell and value untouched.
        /// </summary>
        private static void GroupLEDBehaviorComboBoxSetup(System.Windows.Forms.DataGridViewComboBoxCell comboBox, PC_Config_Software.Inputs.ViewModel.InputViewModel input)
        {
            var arrayList = new ArrayList();
            switch (input.ButtonType)
            {
                case FirmwareButtonType2.On:
                case FirmwareButtonType2.Toggle:
                case FirmwareButtonType2.ToggleRaiseLower:
                    // Identical to the channel On-type list and fallback, so a group and a channel
                    // On button accept the same five values.
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAll100, Core.EnumUtils.GetDescription(FrescoFileUtilities.FirmwareLEDBehavior.OnAll100)));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAny100, Core.EnumUtils.GetDescription(FrescoFileUtilities.FirmwareLEDBehavior.OnAny100)));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAllOn, "All Zones > 0%"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAnyOn, "Any Zones > 0%"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff, Core.EnumUtils.GetDescription(FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff)));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAll100 &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAny100 &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAllOn &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAnyOn &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.OnAll100;
                    break;
                // Unlike channels, group Off buttons get no any-zone-on option. A group Off input
                // holding OnAnyOn is reset to OnAllOff, where a channel would keep it.
                case FirmwareButtonType2.Off:
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff, Core.EnumUtils.GetDescription(FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff)));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Disabled)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff;
                    break;
                // Raise and Lower behave as for channels: any value other than Enabled or Disabled
                // becomes Enabled before the two-entry list is bound.
                case FirmwareButtonType2.Raise:
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Enabled &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Disabled)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.Enabled;
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Enabled, "Raising"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    break;
                case FirmwareButtonType2.Lower:
                    if (input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Enabled &&
                        input.LEDBehavior != FrescoFileUtilities.FirmwareLEDBehavior.Disabled)
                        input.LEDBehavior = FrescoFileUtilities.FirmwareLEDBehavior.Enabled;
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Enabled, "Lowering"));
                    arrayList.Add(new KeyValuePair<Enum, string>(FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    comboBox.DisplayMember = "Value";
                    comboBox.ValueMember = "Key";
                    comboBox.DataSource = arrayList;
                    break;
            }
        }
    }
}
