/*
 * Gives the editors one shared set of fonts: a single family in regular and bold at 8, 9, 10 and
 * 12 points, each made once when the class is first used.
 */
using System.Drawing;

namespace PC_Config_Software.App
{
    /// <summary>The fonts of the WinForms editors, one family in a few sizes.</summary>
    public static class WinFormFonts
    {
        private const string Family = "Segoe UI";

        /// <summary>
        /// Every read returns the same Font object, so disposing it in one control breaks it for
        /// all the others.
        /// </summary>
        public static Font ExtraSmallFont { get; } = new Font(Family, 8F, FontStyle.Regular);
        public static Font ExtraSmallBoldFont { get; } = new Font(Family, 8F, FontStyle.Bold);
        public static Font SmallFont { get; } = new Font(Family, 9F, FontStyle.Regular);
        public static Font SmallBoldFont { get; } = new Font(Family, 9F, FontStyle.Bold);
        public static Font MediumFont { get; } = new Font(Family, 10F, FontStyle.Regular);
        public static Font MediumBoldFont { get; } = new Font(Family, 10F, FontStyle.Bold);
        public static Font Header5Font { get; } = new Font(Family, 12F, FontStyle.Regular);
        public static Font Header5BoldFont { get; } = new Font(Family, 12F, FontStyle.Bold);
    }
}
