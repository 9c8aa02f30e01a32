using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.App;

namespace PC_Config_Software.Inputs.ViewModel
{
    /// <summary>
    /// The rows of Inputs/View/InputGridView (a device's inputs in the dalriRio editor), as
    /// OutputsGridViewModel is for outputs: the mass change is asked for with the project sent
    /// under the ShowMassChangeDialog token, which the view answers.
    /// </summary>
    public class InputsGridViewModel : ViewModelBase
    {
        private DelegateCommand massChangeCommand;

        public InputsGridViewModel(SystemDataModel systemData)
        {
            SystemData = systemData;
        }

        public string ShowMassChangeDialog { get; } = Guid.NewGuid().ToString();

        public ObservableCollection<InputGridViewModel> Collection { get; } = new ObservableCollection<InputGridViewModel>();

        public SystemDataModel SystemData { get; }

        public int Count => Collection.Count;

        public ICommand MassChangeCommand => massChangeCommand ?? (massChangeCommand = new DelegateCommand(
            o => Messenger.Default.Send(SystemData, ShowMassChangeDialog),
            // Cells of more than one row.
            o => o is IList<System.Windows.Controls.DataGridCellInfo> cells && cells.Select(c => c.Item).Distinct().Count() > 1));

        public void Add(InputGridViewModel input)
        {
            Collection.Add(input);
            RaisePropertyChanged(nameof(Count));
        }

        public void Clear()
        {
            Collection.Clear();
            RaisePropertyChanged(nameof(Count));
        }
    }
}
