/*
 * Code-behind for the inputs grid: it exposes three column-visibility properties, opens
 * room-selection and mass-change dialogs, limits multi-cell selection to certain columns, deletes
 * rows and lets only digits be typed. On Loaded it registers for SystemDataModel messages and
 * records the control type and object of every daylight Zone or Group input in PreviousValues. The
 * zone/group combo-box handler compares each new choice with PreviousValues. When another daylight
 * input already targets the same object, it warns through a deferred message box and reverts if
 * the user refuses, then records the new pair.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.App;
using PC_Config_Software.Inputs.ViewModel;
using FrescoUI.Utility;
using LanguageExt;
using NLog;
using PC_Config_Software.Shared.SelectRoom;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using static LanguageExt.Prelude;

namespace PC_Config_Software.Inputs.View
{
    public partial class InputGridView : UserControl
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Defaults to Visible; the CLR wrapper below reads and writes it through GetValue and
        /// SetValue.
        /// </summary>
        public static readonly DependencyProperty HotelNumberColumnVisibilityProperty =
            DependencyProperty.Register("HotelNumberColumnVisibility", typeof(Visibility), typeof(InputGridView),
                new FrameworkPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty NonRelayPanelColumnsVisibilityProperty =
            DependencyProperty.Register("NonRelayPanelColumnsVisibility", typeof(Visibility), typeof(InputGridView),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Unlike the other two properties, this one defaults to Collapsed.
        /// </summary>
        public static readonly DependencyProperty ParentSerialNumberColumnsVisibilityProperty =
            DependencyProperty.Register("ParentSerialNumberColumnsVisibility", typeof(Visibility), typeof(InputGridView),
                new FrameworkPropertyMetadata(Visibility.Collapsed));

        #region public Visibility HotelNumberColumnVisibility
        /// <summary>
        /// This will determine the visibility of the Hotel Number column.
        /// </summary>
        public Visibility HotelNumberColumnVisibility
        {
            set { SetValue(HotelNumberColumnVisibilityProperty, value); }
            get { return (Visibility)GetValue(HotelNumberColumnVisibilityProperty); }
        }
        #endregion

        public Visibility NonRelayPanelColumnsVisibility
        {
            set { SetValue(NonRelayPanelColumnsVisibilityProperty, value); }
            get { return (Visibility)GetValue(NonRelayPanelColumnsVisibilityProperty); }
        }

        public Visibility ParentSerialNumberColumnsVisibility
        {
            set { SetValue(ParentSerialNumberColumnsVisibilityProperty, value); }
            get { return (Visibility)GetValue(ParentSerialNumberColumnsVisibilityProperty); }
        }

        public InputGridView()
        {
            this.InitializeComponent();
            // Message registration and seeding of PreviousValues wait for Loaded, because both
            // read a DataContext that must be an InputsGridViewModel with system data.
            this.Loaded += InputGridView_Loaded;
        }

        /// <summary>
        /// Called through the messenger with the SystemDataModel payload. Any failure while
        /// building or showing the dialog is logged as a warning and swallowed, so the grid keeps
        /// running.
        /// </summary>
        private void ShowMassChange(SystemDataModel m)
        {
            try
            {
                // The view model is built from the grid's current selection, which
                // DataGridInputs_SelectedCellsChanged has already narrowed to the allowed columns.
                var viewModel = new InputGridMassChangeViewModel(dataGridInputs.SelectedCells, m);
                var view = new InputGridMassChangeView() { DataContext = viewModel };
                view.ShowDialog(AppWindow.MainApp);
            }
            catch (Exception e)
            {
                Log.Warn(e, "Unable to open the input mass change dialog");
            }
        }

        private void InputGridView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is InputsGridViewModel input)
            {
                if (input.SystemData?.Inputs.Collection != null)
                {
                    // WPF can raise Loaded more than once. Unregistering first keeps a repeat from
                    // registering twice and opening the dialog twice per message.
                    Messenger.Default.Unregister<SystemDataModel>(this);
                    // Only messages sent with the ShowMassChangeDialog token reach ShowMassChange.
                    Messenger.Default.Register<SystemDataModel>(this, input.ShowMassChangeDialog, ShowMassChange);
                    foreach (var y in input.SystemData.Inputs.Collection.Filter(x =>
                        x.SwitchType == FirmwareInputType.dalriRioDaylight && (x.ControlType == FirmwareControlType2.Zone || x.ControlType == FirmwareControlType2.Group)))
                    {
                        // AddOrUpdate returns a new immutable map, so the result must be assigned
                        // back.
                        PreviousValues = PreviousValues.AddOrUpdate(y, (y.ControlType, y.ObjectId));
                    }
                }
            }
        }

        /// <summary>
        /// Holds, for each daylight Zone or Group input, the last (ControlType, ObjectId) pair
        /// recorded, used to detect real changes and to revert them.
        /// </summary>
        private Map<InputViewModel, ValueTuple<FirmwareControlType2, uint>>PreviousValues { get; set; }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                // Precondition: the button's DataContext is an InputGridViewModel; anything else
                // throws on the cast.
                var vm = (InputGridViewModel)((Button)sender).DataContext;
                var model = vm.Input;
                if (model != null)
                {
                    // Opens the room selector for link objects, preselected with the input's
                    // current ObjectId; a null result leaves ObjectId unchanged.
                    var selectRoomView = new SelectRoomView(new SelectRoomViewModel(FirmwareObjType.OBJ_TYPE_LINK ,model.ObjectId));
                    var viewModel = selectRoomView.ShowDialog((s) => s.Model, AppWindow.MainApp);
                    if (viewModel != null)
                    {
                        model.ObjectId = viewModel.RoomId;
                    }
                }
            }
        }

        private void DataGridInputs_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            InputsGridViewModel inputsVm = (InputsGridViewModel)DataContext;
            // The command is asked whether it can run for the selected cells, but it is executed
            // with the view itself as parameter.
            if (inputsVm.MassChangeCommand.CanExecute(dataGridInputs.SelectedCells))
            {
                inputsVm.MassChangeCommand.Execute(this);
            }
        }

        private void DataGridInputs_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // A single selected cell is never filtered; the restriction applies only once the
            // selection holds more than one cell.
            if (dataGridInputs.SelectedCells.Count > 1)
            {
                var removeCells = new List<DataGridCellInfo>();

                foreach (var cell in e.AddedCells)
                {
                    // Deselects any newly added cell whose column is hidden or whose header is not
                    // one of these exact strings, spaces and line breaks included. Renaming a
                    // column header therefore silently drops it from multi-selection.
                    if (cell.Column.Visibility == Visibility.Visible && cell.Column.Header.ToString() != "Control Type" && cell.Column.Header.ToString() != "Room/\nController" &&
                        cell.Column.Header.ToString() != "Input Mode" && cell.Column.Header.ToString() != "    Low End\nInput Trim (1%)" &&
                        cell.Column.Header.ToString() != "       Middle\nInput Trim (50%)" && cell.Column.Header.ToString() != "       High End\nInput Trim (100%)" &&
                        cell.Column.Header.ToString() != "      Deadband\nExternal Photocell" && cell.Column.Header.ToString() != "Setpoint" &&
                        cell.Column.Header.ToString() != "Control ID")
                    {
                        removeCells.Add(cell);
                    }
                }

                // Removal happens after the scan, and only cells added in this event are affected.
                foreach (var cell in removeCells)
                {
                    dataGridInputs.SelectedCells.Remove(cell);
                }
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                if (button.DataContext is InputGridViewModel input)
                {
                    if (DataContext is InputsGridViewModel vm)
                    {
                        // Both collections are updated, so the grid row and the underlying system
                        // input are removed together.
                        vm.Collection.Remove(input);
                        vm.SystemData.Inputs.Collection.Remove(input.Input);
                    }
                }
            }
        }

        private bool IsTextAllowed(string text)
        {
            // The pattern matches any run of non-digits. The result is true only when the text
            // contains no such character, so "12" is allowed, "1a" is rejected and an empty string
            // is allowed.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            return !regex.IsMatch(text);
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops the rejected characters from reaching the TextBox.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void dataGridInputs_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as DataGrid).DataGrid_EditAndFocus(e);
        }

        private void ComboBoxZone1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes are ignored while the control is not visible.
            if (this.IsVisible)
            {
                if (sender is ComboBox cb2)
                {
                    if (cb2.DataContext is InputGridViewModel input)
                    {
                        if (DataContext is InputsGridViewModel inputsVm2)
                        {
                            if (input.Input.SwitchType == FirmwareInputType.dalriRioDaylight)
                            {
                                // Only daylight inputs in Zone or Group mode are checked for
                                // duplicate photocells.
                                if (input.Input.ControlType == FirmwareControlType2.Zone || input.Input.ControlType == FirmwareControlType2.Group)
                                {
                                    Option<(FirmwareControlType2 Type, uint ObjectId)> previous = PreviousValues.Find(input.Input);
                                    // Filter leaves Some only if a recorded pair exists and
                                    // matches both the type and the ObjectId. An unchanged choice
                                    // then returns early, without recording anything.
                                    if (previous.Filter(some => some.Type == input.Input.ControlType && input.Input.ObjectId == some.ObjectId))
                                    {
                                        return;
                                    }
                                    else if (input.Input.ObjectId != 0xffff && input.Input.ObjectId != uint.MaxValue)
                                    {
                                        // This is the same test as IsOtherDaylightInputForObject,
                                        // with id equal to this input's ObjectId. It runs only
                                        // when ObjectId is neither 0xffff nor uint.MaxValue, and
                                        // Find yields the first match.
                                        var existingPhotocell = inputsVm2.SystemData.Inputs.Collection.Find(rowInput => !(rowInput.NetworkId == input.Input.NetworkId &&
                                                    rowInput.ControllerId == input.Input.ControllerId &&
                                                    rowInput.Bus == input.Input.Bus &&
                                                    rowInput.DeviceId == input.Input.DeviceId && rowInput.InputIndex == input.Input.InputIndex) &&
                                                    rowInput.SwitchType == FirmwareInputType.dalriRioDaylight &&
                                                    rowInput.ControlType == input.Input.ControlType &&
                                                    rowInput.ObjectId == input.Input.ObjectId);
                                        existingPhotocell.IfSome(rowInput =>
                                        {
                                            // BeginInvoke queues the prompt, so it runs after this
                                            // handler returns, by which time PreviousValues
                                            // already holds the new pair.
                                            Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                if (MessageBox.Show(
                                                    $"There is already a photocell assigned to this {input.Input.ControlType} for {rowInput.NameAndDevice}.  Are you sure you want to add this one?",
                                                    "Warning",
                                                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                                                {
                                                    // If the user picks anything but Yes, ObjectId is
                                                    // restored from the pair captured before this
                                                    // change. With no recorded pair it falls back to
                                                    // uint.MaxValue for Group and 0xFFFF for Zone.
                                                    input.Input.ObjectId = previous.Map(x => x.ObjectId)
                                                        .IfNone(input.Input.ControlType == FirmwareControlType2.Group ? uint.MaxValue : 0xFFFFu);
                                                }
                                            }));
                                        });
                                    }
                                    // This records the chosen pair on every real change, whether
                                    // or not a conflict was found.
                                    PreviousValues = PreviousValues.AddOrUpdate(input.Input, (input.Input.ControlType, input.Input.ObjectId));
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
