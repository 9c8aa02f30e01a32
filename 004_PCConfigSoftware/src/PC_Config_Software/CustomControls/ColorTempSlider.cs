using System;
using System.Windows.Forms;

namespace ColorTempSliderUserControl
{
    public delegate void ValueChangedEventHandler(object sender, ColorTempChangedEventArgs e);

    public class ColorTempChangedEventArgs : EventArgs
    {
        public ColorTempChangedEventArgs(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }

    /// <summary>
    /// A colour temperature slider (in kelvin) under a title; moving it raises ColorTempChanged.
    /// </summary>
    public class ColorTempSliderAssembly : UserControl
    {
        private readonly Label title = new Label { Dock = DockStyle.Top, AutoSize = true };
        private readonly TrackBar slider = new TrackBar { Dock = DockStyle.Top, Minimum = 2000, Maximum = 6500, TickStyle = TickStyle.None, Value = 2700 };

        public ColorTempSliderAssembly()
        {
            Height = 60;
            Controls.Add(slider);
            Controls.Add(title);
            slider.ValueChanged += (o, e) => ColorTempChanged?.Invoke(this, new ColorTempChangedEventArgs(Value));
        }

        public event ValueChangedEventHandler ColorTempChanged;

        public string Title { get => title.Text; set => title.Text = value; }

        public int Minimum { get => slider.Minimum; set => slider.Minimum = value; }

        public int Maximum { get => slider.Maximum; set => slider.Maximum = value; }

        /// <summary>A value outside the range is moved to its nearest end.</summary>
        public int Value { get => slider.Value; set => slider.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
    }
}
