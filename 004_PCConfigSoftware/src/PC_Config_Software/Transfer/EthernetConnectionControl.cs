using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FrescoService.Services;
using PC_Config_Software.App;
using PC_Config_Software.Transfer.ViewModel;

namespace PC_Config_Software.Transfer
{
    /// <summary>
    /// Lists the controllers that a search on the chosen network interface finds (EthernetConnectionViewModel); its
    /// action button or a double click picks one and raises PropertyChanged("ControllerClicked").
    /// With UseFirmwareFilter only controllers whose application version starts with
    /// FirmwareFilter are listed.
    /// </summary>
    public class EthernetConnectionControl : UserControl, INotifyPropertyChanged
    {
        private readonly EthernetConnectionViewModel model = new EthernetConnectionViewModel();
        private readonly Label labelTitle = new Label { Dock = DockStyle.Top, Height = 40, BackColor = System.Drawing.Color.Black, ForeColor = System.Drawing.Color.White, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private readonly ListBox listBoxControllers = new ListBox { Dock = DockStyle.Fill, FormattingEnabled = true };
        private readonly Label labelStatus = new Label { Dock = DockStyle.Bottom, Height = 30 };
        private readonly Button buttonAction = new Button { Text = "OK", AutoSize = true };
        private readonly Button buttonSearch = new Button { Text = "Search for Controllers", AutoSize = true };
        private readonly ComboBox comboBoxLinks = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };

        public EthernetConnectionControl()
        {
            Font = WinFormFonts.SmallFont;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            buttons.Controls.AddRange(new Control[] { buttonAction, comboBoxLinks, buttonSearch });
            // The network interface searched on: every adapter, or one of them.
            comboBoxLinks.Items.Add(IpLink.AllLinks);
            comboBoxLinks.Items.AddRange(new IpConnectivityService().Enumerate().Cast<object>().ToArray());
            comboBoxLinks.SelectedIndexChanged += (s, e) => model.Link = (IpLink)comboBoxLinks.SelectedItem;
            comboBoxLinks.SelectedIndex = 0;
            Controls.Add(listBoxControllers);
            Controls.Add(labelStatus);
            Controls.Add(buttons);
            Controls.Add(labelTitle);
            listBoxControllers.Format += (s, e) => e.Value = e.ListItem is DiscoveredControllerViewModel c ? $"{c.SerialNumber:X8}  {c.ControllerName}  {c.IP}  {c.AppVersion}" : e.Value;
            buttonSearch.Click += async (s, e) => await DiscoverAsync();
            buttonAction.Click += (s, e) => ControllerClicked();
            listBoxControllers.DoubleClick += (s, e) => ControllerClicked();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get => labelTitle.Text; set => labelTitle.Text = value; }

        public bool ShowTitle { get => labelTitle.Visible; set => labelTitle.Visible = value; }

        public string ButtonText { get => buttonAction.Text; set => buttonAction.Text = value; }

        public string FirmwareFilter { get; set; } = string.Empty;

        public bool UseFirmwareFilter { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MainDocumentClass MainDocument { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DiscoveredControllerViewModel SelectedController
        {
            get => model.SelectedController;
            set => model.SelectedController = value;
        }

        public int NumberOfDiscoveredControllers => listBoxControllers.Items.Count;

        /// <summary>Searches the network for controllers and lists them.</summary>
        public async Task DiscoverAsync()
        {
            ShowPleaseWait(true, "Searching for controllers...");
            try
            {
                await model.DiscoverAsync(MainDocument?.Passphrases, MainDocument?.SystemData.Project.Id ?? Guid.Empty);
                listBoxControllers.Items.Clear();
                listBoxControllers.Items.AddRange(model.Controllers.ControllerCollection
                    .Where(c => !UseFirmwareFilter || (c.AppVersion ?? string.Empty).StartsWith(FirmwareFilter)).Cast<object>().ToArray());
            }
            finally
            {
                ShowPleaseWait(false);
            }
        }

        public void ShowPleaseWait(bool show, string text = "Please wait...")
        {
            labelStatus.Text = show ? text : $"{NumberOfDiscoveredControllers} controllers found.";
            UseWaitCursor = show;
        }

        private void ControllerClicked()
        {
            if (!(listBoxControllers.SelectedItem is DiscoveredControllerViewModel controller)) return;
            SelectedController = controller;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ControllerClicked"));
        }
    }
}
