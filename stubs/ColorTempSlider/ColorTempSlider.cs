// Stand-in for the maker's colour-temperature slider (ColorTempSliderUserControl.ColorTempSliderAssembly), which is
// not served. Written from its callers in 004_PCConfigSoftware: a WinForms control with a title over a slider from
// Minimum to Maximum (kelvin) that raises ColorTempChanged when the user moves it.
using System;
using System.Windows.Forms;

namespace ColorTempSliderUserControl
{
	public delegate void ValueChangedEventHandler(object sender, ColorTempChangedEventArgs e);

	public class ColorTempChangedEventArgs : EventArgs
	{
		public ColorTempChangedEventArgs(int value) { Value = value; }

		public int Value { get; }
	}

	public class ColorTempSliderAssembly : UserControl
	{
		private readonly Label title = new Label { Dock = DockStyle.Top };
		private readonly TrackBar slider = new TrackBar { Dock = DockStyle.Fill, Minimum = 2700, Maximum = 6500, Value = 4000, TickStyle = TickStyle.None };

		public event ValueChangedEventHandler ColorTempChanged;

		public ColorTempSliderAssembly()
		{
			Height = 60;
			Controls.Add(slider);
			Controls.Add(title);
			slider.ValueChanged += (o, e) => ColorTempChanged?.Invoke(this, new ColorTempChangedEventArgs(slider.Value));
		}

		public int Minimum { get => slider.Minimum; set => slider.Minimum = value; }

		public int Maximum { get => slider.Maximum; set => slider.Maximum = value; }

		public int Value { get => slider.Value; set => slider.Value = Math.Max(slider.Minimum, Math.Min(slider.Maximum, value)); }

		public string Title { get => title.Text; set => title.Text = value; }
	}
}
