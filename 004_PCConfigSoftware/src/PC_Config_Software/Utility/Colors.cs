/*
 * Named, fixed System.Drawing colors held in static read-only fields, so controls can share one
 * palette instead of building each color where it is used.
 */
using System.Drawing;

namespace PC_Config_Software.Utility
{
	public static class Colors
	{
		public static readonly Color CommandBarColor1 = Color.Cyan;
		public static readonly Color CommandBarColor2 = Color.DarkCyan;

		/// <summary>
		/// The explicit 0xFF alpha makes this color fully opaque, the same as the three-argument
		/// FromArgb calls below.
		/// </summary>
		public static readonly Color DataGridReadOnlyBackground = Color.FromArgb(0xFF, 0x40, 0x40, 0x40);
		public static readonly Color DataGridReadOnlyForeground = Color.Silver;

		/// <summary>
		/// The three-argument Color.FromArgb overload takes red, green and blue and sets alpha to
		/// 255, so every color from here down is opaque.
		/// </summary>
		public static readonly Color UnderlaymentGray = Color.FromArgb(245, 245, 245);
		public static readonly Color SelectedNightSky = Color.FromArgb(51, 62, 72);
		public static readonly Color DarkSky = Color.FromArgb(36, 44, 51);
		public static readonly Color ActionBlue = Color.FromArgb(10, 153, 213);
		public static readonly Color SelectedBlue = Color.FromArgb(21, 177, 244);
		public static readonly Color HoverBlue = Color.FromArgb(83, 199, 247);
		public static readonly Color HoverNightSky = Color.FromArgb(85, 103, 119);

		public static readonly Color TreeFrog = Color.FromArgb(48, 215, 99);
		public static readonly Color Rosey = Color.FromArgb(255, 50, 50);
		public static readonly Color Pumpkin = Color.FromArgb(221, 129, 57);
		public static readonly Color DarkPumpkin = Color.FromArgb(181, 89, 17);
		public static readonly Color Butter = Color.FromArgb(255, 214, 000);
		public static readonly Color Amethyst = Color.FromArgb(160, 106, 255);
		public static readonly Color Silver = Color.FromArgb(214, 214, 214);
		public static readonly Color DarkGray = Color.FromArgb(153, 153, 153);
	}
}
