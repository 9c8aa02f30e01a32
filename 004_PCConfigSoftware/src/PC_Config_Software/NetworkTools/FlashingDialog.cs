/*
 * Builds a fixed tool window with a centred message filling the area above a Stop button docked at
 * the bottom; the form takes no action itself and only forwards the button's click to whoever
 * handles OnUserControlButtonClicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.NetworkTools
{
	/// <summary>
	/// The small window shown while an item flashes: what flashes, and a Stop button that raises
	/// OnUserControlButtonClicked.
	/// </summary>
	public class FlashingDialog : Form
	{
		public delegate void ButtonClickedEventHandler(object sender, EventArgs e);

		public event ButtonClickedEventHandler OnUserControlButtonClicked;

		private readonly Label messageLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

		public FlashingDialog()
		{
			var stop = new Button { Text = "Stop Flashing", Dock = DockStyle.Bottom, Height = 30 };
			// The form, not the button, is passed as sender; with no subscriber the click does
			// nothing.
			stop.Click += (sender, e) => OnUserControlButtonClicked?.Invoke(this, e);
			Controls.Add(messageLabel);
			Controls.Add(stop);
			Text = "Flashing";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ClientSize = new Size(260, 90);
			ShowInTaskbar = false;
		}

		public string Message
		{
			get => messageLabel.Text;
			set => messageLabel.Text = value;
		}
	}
}
