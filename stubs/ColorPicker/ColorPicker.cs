// Stand-in for the maker's colour picker (Fresco.ColorPicker.Tool.ColorPicker), which is not served. Written from
// its callers in 004_PCConfigSoftware: a Form whose ShowDialog lets the user pick a colour through the standard
// colour dialog; withColor() tells whether one was picked, returnColor() gives it as red/green/blue.
using System.Drawing;
using System.Windows.Forms;

namespace Fresco.ColorPicker.Tool
{
	public class ColorPicker : Form
	{
		public struct RGB
		{
			public int red, green, blue;
		}

		private bool picked;
		private RGB color;

		public new DialogResult ShowDialog() => ShowDialog(null);

		public new DialogResult ShowDialog(IWin32Window owner)
		{
			using (var dialog = new ColorDialog { FullOpen = true, Color = Color.FromArgb(color.red, color.green, color.blue) })
			{
				var result = dialog.ShowDialog(owner);
				picked = result == DialogResult.OK;
				if (picked)
					color = new RGB { red = dialog.Color.R, green = dialog.Color.G, blue = dialog.Color.B };
				return result;
			}
		}

		public bool withColor() => picked;

		public RGB returnColor() => color;
	}
}
