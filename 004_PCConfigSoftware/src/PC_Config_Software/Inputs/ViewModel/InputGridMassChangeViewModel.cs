/*
 * Backs a WPF mass-change view for the input grid. The constructor keeps the selected cells that
 * sit in visible columns and belong to InputGridViewModel rows. From the headers of those cells it
 * decides which of three editors the view shows, and it intersects the control types that each
 * kept row allows. Save walks the kept cells and, by header, puts the one chosen value into each
 * row; cells under any other header are passed over.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using PC_Config_Software.App;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Inputs.ViewModel
{
    /// <summary>
    /// The input grid's mass change (InputGridMassChangeView): the columns that InputGridView
    /// keeps selected, by header, each with one value that Save writes into every selected row.
    /// </summary>
    public class InputGridMassChangeViewModel : ViewModelBase
    {
        private readonly List<System.Windows.Controls.DataGridCellInfo> cells;
        private DelegateCommand saveCommand;

        public InputGridMassChangeViewModel(IList<System.Windows.Controls.DataGridCellInfo> selectedCells, SystemDataModel systemData)
        {
            SystemData = systemData;
            // Hidden columns and rows of other types are dropped here, so Save and the header
            // checks never see them.
            cells = selectedCells.Where(c => c.Column.Visibility == System.Windows.Visibility.Visible && c.Item is InputGridViewModel).ToList();
            var headers = cells.Select(c => c.Column.Header.ToString()).ToList();
            HasControlType = headers.Contains("Control Type");
            // The header contains a newline, and the match only succeeds if the text is exactly as
            // the column shows it.
            HasRoom = headers.Contains("Room/\nController");
            HasSetpoint = headers.Contains("Setpoint");
            // The types every selected input may take.
            ValidControlTypes = cells.Select(c => (IEnumerable<FrescoFileUtilities.FirmwareControlType2>)((InputGridViewModel)c.Item).Input.ValidControlType)
                .Aggregate((a, b) => a.Intersect(b)).ToList();
        }

        public SystemDataModel SystemData { get; }

        public bool HasControlType { get; }
        public List<FrescoFileUtilities.FirmwareControlType2> ValidControlTypes { get; }
        public FrescoFileUtilities.FirmwareControlType2 ControlType { get; set; }

        public bool HasRoom { get; }
        /// <summary>The room a Link points at, picked through SelectRoomView.</summary>
        public uint RoomId
        {
            get => roomId;
            set { roomId = value; RaisePropertyChanged(nameof(RoomId)); }
        }
        private uint roomId;

        public bool HasSetpoint { get; }
        public FrescoFileUtilities.DalriRioPhotocellSetPoint Setpoint { get; set; } = FrescoFileUtilities.DalriRioPhotocellSetPoint.Five;

        /// <summary>
        /// The command is created on first read and can always run.
        /// </summary>
        public ICommand SaveCommand => saveCommand ?? (saveCommand = new DelegateCommand(o => Save(), o => true));

        private void Save()
        {
            foreach (var cell in cells)
            {
                var row = (InputGridViewModel)cell.Item;
                switch (cell.Column.Header.ToString())
                {
                    case "Control Type":
                        // The value goes through the row view model rather than Input, and it is
                        // not checked here against that row's ValidControlType.
                        row.ControlType = ControlType;
                        break;
                    case "Room/\nController":
                        // For a row already set to Link, the picked room becomes its target
                        // (ObjectId); any other row takes it as its own RoomId.
                        if (row.Input.ControlType == FrescoFileUtilities.FirmwareControlType2.Link) row.Input.ObjectId = RoomId;
                        else row.Input.RoomId = RoomId;
                        break;
                    case "Setpoint":
                        // Rows without a setpoint are skipped and keep their value.
                        if (row.Input.HasSetpoint) row.Input.Setpoint = Setpoint;
                        break;
                }
            }
        }
    }
}
