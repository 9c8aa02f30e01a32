using System.Windows.Input;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.RelayPanel.Model;

namespace PC_Config_Software.RelayPanel.ViewModel
{
    /// <summary>
    /// The relay panel node's editor over its RelayPanelModel. An edit marks the project dirty; the
    /// change-parent dialog is asked for through the messenger with the ShowChangeParentDialog
    /// token (RelayPanelEditorView shows it).
    /// </summary>
    public class RelayPanelEditorViewModel : ViewModelBase
    {
        public const string ShowChangeParentDialog = "ShowChangeParentDialog";

        public RelayPanelEditorViewModel(HardwareNode panelNode, MainDocumentClass mainDocument)
        {
            Model = RelayPanelModel.For(panelNode);
            Model.PropertyChanged += (o, e) => mainDocument.Dirty = true;
            ShowChangeParentDialogCommand = new DelegateCommand(o => Messenger.Default.Send(new ChangeParentAddressViewModel(Model, AreThereDeleted), ShowChangeParentDialog));
            RefreshCommand = new DelegateCommand(o => RaisePropertyChanged(nameof(Model)));
        }

        public RelayPanelModel Model { get; }

        /// <summary>The panel's settings apply: it is a relay panel's enclosure.</summary>
        public bool Idn => Model.Device.IsArpPanel;

        /// <summary>The panel has a parent serial that the mass change can set again.</summary>
        public bool AreThereDeleted => Model.Device.HasParentSerial;

        public ICommand ShowChangeParentDialogCommand { get; }

        public ICommand RefreshCommand { get; }

        /// <summary>The Open button beside "Mass set parent address over serial".</summary>
        public ICommand RelaysCommand => ShowChangeParentDialogCommand;
    }
}
