using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    /// <summary>A button that shows the colour it was last given as its background.</summary>
    public class GetColorButton : Button
    {
        public GetColorButton(Color color)
        {
            AutoSize = true;
            SetColor(color);
        }

        public void SetColor(Color color)
        {
            BackColor = color;
            // Dark colours get white text, so the caption stays readable.
            ForeColor = color.GetBrightness() < 0.5f ? Color.White : Color.Black;
        }
    }

    /// <summary>The colour button of the scene channels' mass change.</summary>
    public class EditColorControl : GetColorButton
    {
        public EditColorControl(Color color) : base(color)
        {
        }
    }
}
