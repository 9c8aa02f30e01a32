/*
 * Sets up the input grid: its combo-box columns are bound to InputViewModel properties with their
 * choice lists, the address columns are hidden, and each row enables only the cells its control
 * type uses. Initialize is the entry point and can be called again: it rebuilds the controller,
 * room and script-controller lists on every call, while BindColumns does its work only once. Each
 * Setup*Row method enables its target cell with a list built for that row, then calls
 * SetupCommonCells for the attribute, sensor, button and LED cells. SetLedList fills an LED cell
 * and, when the input's LED behaviour is not among the offered choices, moves it to the first
 * choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.CustomControls;
using PC_Config_Software.Frescos;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Inputs
{
    /// <summary>
    /// The grid's set-up: the columns bound to the input's properties with their lists, and the
    /// cells that each control type enables in a row (SetActiveCellsInRow disables them all first).
    /// </summary>
    public partial class InputGridViewControl : UserControl
    {
        /// <summary>
        /// Set by the first BindColumns call, so later Initialize calls neither rebind the columns
        /// nor attach the grid's handlers again, which would make each handler run more than once
        /// per event.
        /// </summary>
        private bool columnsBound;

        /// <summary>
        /// Takes the project's lists into the grid's drop-downs: the controllers (script
        /// controllers), the rooms and the zones. The first call also binds the columns and the
        /// grid's events.
        /// </summary>
        public void Initialize(MainDocumentClass document)
        {
            // A null document, or one without system data, leaves the grid and its lists as they
            // were.
            if (document?.SystemData == null)
            {
                return;
            }
            // The property is assigned only when the document changes, so initializing again with
            // the same document does not run its setter.
            if (mainDocument != document)
            {
                MainDocument = document;
            }
            // Rebuilt on every call, so controllers added to the hardware tree since the last call
            // are listed; OfType drops any controller node whose data object is not a FrescoModel.
            frescos = new ObservableCollection<FrescoModel>(document.SystemData.HardwareNodes
                .GetListOfNodes(Constants.HardwareNodeType.ZENROTROController).Select(n => n.DataObject).OfType<FrescoModel>());
            // BindColumns runs before the SetList calls: it binds the room and script-controller
            // columns with a null list, which leaves their DataSource untouched for the lists set
            // next.
            BindColumns();
            SetList(roomIdComboBoxColumn, Rooms());
            // Key and display text are both the hotel number, so the string stored in
            // ScriptControllerId is the one shown in the cell.
            SetList(ScriptController, frescos.Select(f => new KeyValuePair<string, string>(f.HotelNumber, f.HotelNumber)).ToList());
        }

        private void BindColumns()
        {
            if (columnsBound)
            {
                return;
            }
            columnsBound = true;
            // The designer's columns only, none made for the input's other properties.
            Grid.AutoGenerateColumns = false;
            // Each enum column stores the enum value (the pair's Key) in the property and shows
            // its description.
            Bind(controlTypeComboBoxColumn, nameof(InputViewModel.ControlType), EnumList(typeof(FrescoFileUtilities.FirmwareControlType2)));
            Bind(ControlAttributeType, nameof(InputViewModel.ControlAttributeType), EnumList(typeof(FrescoFileUtilities.FirmwareControlAttributeType)));
            // Target, room, script controller and script number take no list here: their lists
            // depend on the row or on project data and are set per cell or in Initialize.
            Bind(controlIdComboBoxColumn, nameof(InputViewModel.ObjectId), null);
            Bind(roomIdComboBoxColumn, nameof(InputViewModel.RoomId), null);
            Bind(ScriptController, nameof(InputViewModel.ScriptControllerId), null);
            Bind(ScriptNumber, nameof(InputViewModel.ScriptNumber), null);
            // Unlike the other enum columns, button types are shown by their enum names rather
            // than their descriptions.
            Bind(ButtonType, nameof(InputViewModel.ButtonType),
                Enum.GetValues(typeof(FirmwareButtonType2)).Cast<FirmwareButtonType2>().Select(b => new KeyValuePair<FirmwareButtonType2, string>(b, b.ToString())).ToList());
            Bind(LEDBehavior, nameof(InputViewModel.LEDBehavior),
                Enum.GetValues(typeof(FrescoFileUtilities.FirmwareLEDBehavior)).Cast<Enum>().Select(b => new KeyValuePair<Enum, string>(b, Core.EnumUtils.GetDescription(b))).ToList());
            Bind(timeoutComboBoxColumn, nameof(InputViewModel.OccupancyTimeout), EnumList(typeof(Constants.OccupancyTimeout)));
            Bind(occupancyModeComboBoxColumn, nameof(InputViewModel.OccupancyMode), EnumList(typeof(Constants.OccupancyModes)));
            Bind(Setpoint, nameof(InputViewModel.Setpoint), EnumList(typeof(FrescoFileUtilities.DalriRioPhotocellSetPoint)));
            Bind(Microphonics, nameof(InputViewModel.Microphonics), EnumList(typeof(FrescoFileUtilities.DalriRioMicrophonics)));
            Bind(MicrophonicsGracePeriod, nameof(InputViewModel.MicrophonicsGracePeriod), EnumList(typeof(FrescoFileUtilities.DalriRioMicrophonicsGracePeriod)));
            Bind(DimWarn, nameof(InputViewModel.WarningType), EnumList(typeof(WarningType)));
            Bind(BACnetSubscriptionMode, nameof(InputViewModel.BACnetSubscriptionMode), EnumList(typeof(FrescoFileUtilities.BACnetSubscriptionMode)));
            // These two are not combo-box columns: they are bound by name alone, with maxima of
            // 65535 and 255.
            TimeoutInMinutes.DataPropertyName = nameof(InputViewModel.TimeoutInMinutes);
            TimeoutInMinutes.Maximum = ushort.MaxValue;
            WarnTime.DataPropertyName = nameof(InputViewModel.WarnTime);
            WarnTime.Maximum = byte.MaxValue;
            // The input's address and library values, which the handlers read from the row, stay out of sight.
            foreach (var column in new DataGridViewColumn[] { fileVersionDataGridViewTextBoxColumn, defaultNameDataGridViewTextBoxColumn, inputIndexDataGridViewTextBoxColumn,
                ParentDevice, networkIdDataGridViewTextBoxColumn, controllerIdDataGridViewTextBoxColumn, busDataGridViewTextBoxColumn, deviceIdDataGridViewTextBoxColumn, HasTimeout })
            {
                column.Visible = false;
            }

            // Each input offers the control types its switch allows.
            Grid.DataBindingComplete += (o, e) =>
            {
                // Runs after every data binding, so each row's control-type cell gets its own list
                // from that input's ValidControlType in place of the column's full list.
                foreach (DataGridViewRow row in Grid.Rows)
                {
                    var cell = (DataGridViewComboBoxCell)row.Cells[controlTypeComboBoxColumn.Name];
                    cell.DataSource = ((InputViewModel)row.DataBoundItem).ValidControlType.Select(t => new KeyValuePair<Enum, string>(t, Core.EnumUtils.GetDescription(t))).ToList();
                }
            };
            Grid.CellValueChanged += Grid_CellValueChanged;
            Grid.CurrentCellDirtyStateChanged += Grid_CurrentCellDirtyStateChanged;
            Grid.MouseClick += Grid_MouseClick;
            Grid.CellBeginEdit += (o, e) =>
            {
                // Only edits of the target column record the value, so the target from before the
                // edit stays available once the cell changes.
                if (e.ColumnIndex == controlIdComboBoxColumn.Index)
                {
                    PreviousZoneOrGroupValue = Grid[e.ColumnIndex, e.RowIndex].Value;
                }
            };
            // A value that the row's list does not hold (a target deleted meanwhile) shows blank.
            Grid.DataError += (o, e) => Log.Debug(e.Exception, "Input grid cell {0},{1}", e.ColumnIndex, e.RowIndex);
        }

        private static void Bind(DataGridViewComboBoxColumn column, string property, IList list)
        {
            column.DataPropertyName = property;
            // With a null list the column keeps whatever DataSource it had.
            if (list != null)
            {
                SetList(column, list);
            }
        }

        private static void SetList(DataGridViewComboBoxColumn column, IList list)
        {
            // Every list given here is made of KeyValuePair items, whose Key and Value properties
            // these names select.
            column.DisplayMember = "Value";
            column.ValueMember = "Key";
            column.DataSource = list;
        }

        /// <summary>
        /// Values come in Enum.GetValues order, which follows the underlying numbers; an enum with
        /// values A and B gives [(A, A's description), (B, B's description)].
        /// </summary>
        private static IList EnumList(Type type) =>
            Enum.GetValues(type).Cast<Enum>().Select(v => new KeyValuePair<Enum, string>(v, Core.EnumUtils.GetDescription(v))).ToList();

        /// <summary>
        /// Rooms of all areas in one list, keyed by room id; it feeds the room column and the
        /// targets of link rows.
        /// </summary>
        private List<KeyValuePair<uint, string>> Rooms() =>
            mainDocument.SystemData.Areas.Collection.SelectMany(a => a.RoomCollection)
                .Select(r => new KeyValuePair<uint, string>(r.Id, r.FormattedName)).ToList();

        /// <summary>
        /// The first room with the input's room id, or null when no room has it, in which case the
        /// callers fall back to an empty list.
        /// </summary>
        private Room.RoomModel RoomOf(InputViewModel input) =>
            mainDocument.SystemData.Areas.Collection.SelectMany(a => a.RoomCollection).FirstOrDefault(r => r.Id == input.RoomId);

        /// <summary>Enables the row's cell of the column, shows the column, and gives the cell its own list when one is given.</summary>
        private DataGridViewDisableComboBoxCell EnableCell(DataGridViewRow row, DataGridViewColumn column, IList list = null, string valueMember = "Key", string displayMember = "Value")
        {
            // The cast requires every column passed here to hold DataGridViewDisableComboBoxCell
            // cells.
            var cell = (DataGridViewDisableComboBoxCell)row.Cells[column.Name];
            cell.Enabled = EnableEnum.Enabled;
            // The whole column is shown as soon as any row enables its cell; nothing here hides it
            // again.
            column.Visible = true;
            if (list != null)
            {
                cell.DisplayMember = displayMember;
                cell.ValueMember = valueMember;
                cell.DataSource = list;
            }
            return cell;
        }

        /// <summary>The attribute (intensity, colour...) is chosen where the control type allows any; the sensor settings follow the input's kind.</summary>
        private void SetupCommonCells(DataGridViewRow row, InputViewModel input)
        {
            // Only a control type that allows any attribute lets the user choose it; the other
            // types leave the cell as SetActiveCellsInRow left it.
            if (input.AttributeSettingType == InputViewModel.AttributeClassification.Any)
            {
                EnableCell(row, ControlAttributeType);
            }
            if (input.SwitchType == FrescoFileUtilities.FirmwareInputType.dalriRioOccupancySensor)
            {
                EnableCell(row, occupancyModeComboBoxColumn);
            }
            if (input.HasSetpoint)
            {
                EnableCell(row, Setpoint);
            }
            if (input.HasMicrophonics)
            {
                EnableCell(row, Microphonics);
            }
            if (input.HasMicrophonicsGracePeriod)
            {
                EnableCell(row, MicrophonicsGracePeriod);
            }
            if (input.HasButtonType)
            {
                // The button-type column is shown for any input that has a button type, and
                // SetButtonTypeComboBox fills its cell.
                Grid.Columns[ButtonType.Name].Visible = true;
                SetButtonTypeComboBox((DataGridViewDisableComboBoxCell)row.Cells[ButtonType.Name], input);
            }
            var led = (DataGridViewDisableComboBoxCell)row.Cells[LEDBehavior.Name];
            SetLEDBehaviorComboBox(led, input);
            // The LED column is shown only when SetLEDBehaviorComboBox left this row's cell
            // enabled.
            if (led.Enabled == EnableEnum.Enabled)
            {
                Grid.Columns[LEDBehavior.Name].Visible = true;
            }
        }

        private void SetupZoneRow(DataGridViewRow row, InputViewModel input)
        {
            // Zone targets take their choices from the zone binding source, storing the zone's Id
            // and showing its FormattedName.
            EnableCell(row, controlIdComboBoxColumn, zoneModelBindingSource, nameof(Zone.ZoneModel.Id), nameof(Zone.ZoneModel.FormattedName));
            SetupCommonCells(row, input);
        }

        private void SetupGroupRow(DataGridViewRow row, InputViewModel input)
        {
            // The "<None>" entry, keyed uint.MaxValue, comes first so a row can have no group;
            // every group of the project follows it.
            var groups = new List<KeyValuePair<uint, string>> { new KeyValuePair<uint, string>(uint.MaxValue, "<None>") };
            groups.AddRange(mainDocument.SystemData.Groups.Collection.Select(g => new KeyValuePair<uint, string>(g.Id, g.FormattedName)));
            EnableCell(row, controlIdComboBoxColumn, groups);
            SetupCommonCells(row, input);
        }

        private void SetupSceneRow(DataGridViewRow row, InputViewModel input)
        {
            // The room cell is enabled because the scene list below depends on the input's room.
            EnableCell(row, roomIdComboBoxColumn);
            var scenes = RoomOf(input)?.Scenes.Collection.ToList() ?? new List<Scene.SceneModel>();
            // A scene is stored as IdAsUint; an input whose room id matches no room gets an empty
            // list.
            EnableCell(row, controlIdComboBoxColumn, scenes, nameof(Scene.SceneModel.IdAsUint), nameof(Scene.SceneModel.Name));
            SetupCommonCells(row, input);
        }

        private void SetupScriptRow(DataGridViewRow row, InputViewModel input)
        {
            // Both script cells are enabled before SetScriptIdComboBoxBinding links them for this
            // input.
            var controller = EnableCell(row, ScriptController);
            var script = EnableCell(row, ScriptNumber);
            SetScriptIdComboBoxBinding(controller, script, input);
            SetupCommonCells(row, input);
        }

        private void SetupChannelRow(DataGridViewRow row, InputViewModel input)
        {
            EnableCell(row, roomIdComboBoxColumn);
            // Channels come from the input's room, stored by channel number; an unknown room gives
            // an empty list.
            var channels = RoomOf(input)?.ChannelAssignmentCollection.ToList() ?? new List<Scene.ChannelAssignmentModel>();
            EnableCell(row, controlIdComboBoxColumn, channels, nameof(Scene.ChannelAssignmentModel.ChannelNumberAsUInt), nameof(Scene.ChannelAssignmentModel.FormattedName));
            SetupCommonCells(row, input);
        }

        /// <summary>A link controls a whole room: the target is the room's id.</summary>
        private void SetupLinkRow(DataGridViewRow row, InputViewModel input)
        {
            // A link offers every room of the project, whatever the input's own room.
            EnableCell(row, controlIdComboBoxColumn, Rooms());
            SetupCommonCells(row, input);
        }

        /// <summary>Fills the LED cell for a zone target, as for a group, of one zone.</summary>
        private static void ZoneLEDBehaviorComboBoxSetup(DataGridViewComboBoxCell comboBox, InputViewModel input)
        {
            // Button types not listed here leave the cell as it was. For example, Off offers "Zone
            // is Off" and "<LED Disabled>", and an input set to OnAll100 is moved to OnAllOff.
            switch (input.ButtonType)
            {
                case FirmwareButtonType2.On:
                case FirmwareButtonType2.Toggle:
                case FirmwareButtonType2.ToggleRaiseLower:
                    SetLedList(comboBox, input, (FrescoFileUtilities.FirmwareLEDBehavior.OnAll100, "Zone at 100%"),
                        (FrescoFileUtilities.FirmwareLEDBehavior.OnAllOn, "Zone > 0%"), (FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff, "Zone is Off"));
                    break;
                case FirmwareButtonType2.Off:
                    SetLedList(comboBox, input, (FrescoFileUtilities.FirmwareLEDBehavior.OnAllOff, "Zone is Off"),
                        (FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    break;
                case FirmwareButtonType2.Raise:
                    SetLedList(comboBox, input, (FrescoFileUtilities.FirmwareLEDBehavior.Enabled, "Raising"), (FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    break;
                case FirmwareButtonType2.Lower:
                    SetLedList(comboBox, input, (FrescoFileUtilities.FirmwareLEDBehavior.Enabled, "Lowering"), (FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    break;
            }
        }

        /// <summary>Fills the LED cell for a room link: lit while the link is active, or while it is not.</summary>
        private static void LinkLEDBehaviorComboBoxSetup(DataGridViewComboBoxCell comboBox, InputViewModel input)
        {
            // Only On, Toggle and Off fill the cell; ToggleRaiseLower, Raise and Lower leave it
            // untouched.
            switch (input.ButtonType)
            {
                case FirmwareButtonType2.On:
                case FirmwareButtonType2.Toggle:
                    SetLedList(comboBox, input, (FrescoFileUtilities.FirmwareLEDBehavior.OnActive, "Link is Active"),
                        (FrescoFileUtilities.FirmwareLEDBehavior.OnInactive, "Link is Inactive"));
                    break;
                case FirmwareButtonType2.Off:
                    SetLedList(comboBox, input, (FrescoFileUtilities.FirmwareLEDBehavior.OnInactive, "Link is Inactive"),
                        (FrescoFileUtilities.FirmwareLEDBehavior.Disabled, "<LED Disabled>"));
                    break;
            }
        }

        /// <summary>Binds the choices and moves the input's LED behaviour to the first one when it is not among them.</summary>
        private static void SetLedList(DataGridViewComboBoxCell comboBox, InputViewModel input, params (FrescoFileUtilities.FirmwareLEDBehavior Led, string Text)[] choices)
        {
            comboBox.DisplayMember = "Value";
            comboBox.ValueMember = "Key";
            comboBox.DataSource = choices.Select(c => new KeyValuePair<Enum, string>(c.Led, c.Text)).ToList();
            // Every call passes at least two choices, so choices[0] exists; an input whose
            // behaviour is already offered keeps it.
            if (choices.All(c => c.Led != input.LEDBehavior))
            {
                input.LEDBehavior = choices[0].Led;
            }
        }

        /// <summary>Zones added or removed: the zone list of the drop-downs is made again.</summary>
        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ConfigureModelBindingSources();
    }
}
