/*
 * Shortens a string to fit a pixel width in a given font by letting TextRenderer replace
 * characters in its middle with an ellipsis, path style. ModifyString writes the result into the
 * string's own memory, which is why a separate copy is measured and returned.
 */
using System.Windows.Forms;
using System.Drawing;

namespace PC_Config_Software.Utility
{
    public class StringManipulation
    {
        public static string GetCompactedString(string stringToCompact, Font font, int maxWidth)
        {
            string modifiedString = string.Copy(stringToCompact);
            Size size1 = new Size(maxWidth, 0);
            TextFormatFlags flags1 = TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis;
            TextRenderer.MeasureText(modifiedString, font, size1, flags1);

            return modifiedString;
        }
    }
}
