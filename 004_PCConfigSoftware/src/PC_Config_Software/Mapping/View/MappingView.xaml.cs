using System;
using System.Windows.Controls;
using System.Windows.Threading;
using PC_Config_Software.Mapping.ViewModel;

namespace PC_Config_Software.Mapping.View
{
    /// <summary>The Mapping page: the rows of a MappingCollectionViewModel, checked again after each edit.</summary>
    public partial class MappingView : UserControl
    {
        public MappingView()
        {
            InitializeComponent();
        }

        /// <summary>The edit is committed after this event, so the duplicate check runs after it.</summary>
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (DataContext is MappingCollectionViewModel model)
            {
                Dispatcher.BeginInvoke(new Action(model.ValidateCollection), DispatcherPriority.Background);
            }
        }
    }
}
