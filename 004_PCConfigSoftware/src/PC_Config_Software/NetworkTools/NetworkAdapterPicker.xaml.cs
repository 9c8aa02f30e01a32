/*
 * A WPF control that lists the IP links found by IpConnectivityService in a combo box, showing
 * each link's Name, and whose button closes the Windows Forms form held in FormsWindow. The list
 * is filled once, in the constructor.
 */
using FrescoService;
using FrescoService.Services;
using System.Collections.Generic;
using System.Windows.Controls;

namespace PC_Config_Software.NetworkTools
{
    /// <summary>
    /// Interaction logic for NetworkAdapterPicker.xaml
    /// </summary>
    public partial class NetworkAdapterPicker : UserControl
    {
        public NetworkAdapterPicker()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because comboBoxAdapters only exists once the XAML
            // is loaded.
            FillNetworkComboBox();
        }

        public System.Windows.Forms.Form FormsWindow { get; set; }


        private void FillNetworkComboBox()
        {
            List<IpLink> links = new List<IpLink>(new IpConnectivityService().Enumerate());
            comboBoxAdapters.ItemsSource = links;
            comboBoxAdapters.DisplayMemberPath = "Name";

            // The first link is preselected; an empty list leaves the selection at -1, so nothing
            // is chosen.
            if (comboBoxAdapters.Items.Count > 0)
            {
                comboBoxAdapters.SelectedIndex = 0;  
            }
            else
            {
                comboBoxAdapters.SelectedIndex = -1;
            } 
        }


        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The host must set FormsWindow before the button can be clicked.
            FormsWindow.Close();
		}


	}
}
