using System.Windows.Controls.Primitives;

namespace FrescoUI
{
	/// <summary>
	/// The on/off switch of a non-dimming channel: IsChecked is on, and Checked/Unchecked report
	/// each change.
	/// </summary>
	public class ObvelixSwitch : ToggleButton
	{
	}
}
