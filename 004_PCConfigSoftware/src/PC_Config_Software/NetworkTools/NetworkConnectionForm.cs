using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FrescoService.Services;

namespace PC_Config_Software.NetworkTools
{
	/// <summary>
	/// Asks which network adapter reaches the controllers (the machine's IPv4 links); OK keeps the
	/// choice in SelectedLink.
	/// </summary>
	public class NetworkConnectionForm : Form
	{
		private readonly ComboBox links = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };

		public NetworkConnectionForm()
		{
			links.Items.AddRange(new IpConnectivityService().Enumerate().Cast<object>().ToArray());
			if (links.Items.Count > 0) links.SelectedIndex = 0;
			var connect = new Button { Text = "Connect", Dock = DockStyle.Bottom, Height = 30, DialogResult = DialogResult.OK };
			Controls.Add(links);
			Controls.Add(connect);
			AcceptButton = connect;
			Text = "Network Connection";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ClientSize = new Size(320, 70);
		}

		public IpLink SelectedLink => links.SelectedItem as IpLink;
	}
}
