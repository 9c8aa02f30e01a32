/*
 * Code-behind for the BACnet client input editor; it only loads the XAML-defined layout and holds
 * no logic of its own.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.Utility;
using Xceed.Wpf.Toolkit;

namespace PC_Config_Software.BACNet.View
{
    /// <summary>
    /// Interaction logic for BACnetClientEditorInputView.xaml
    /// </summary>
    public partial class BACnetClientEditorInputView
    {
        public BACnetClientEditorInputView()
        {
            InitializeComponent();            
        }
    }
}
