using System.Drawing;

namespace EldaLia.Properties
{
    /// <summary>
    /// The splash images App shows, embedded as PNG files under Properties/Images.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap FrescoUpdater => Load("FrescoUpdater");

        internal static Bitmap RenbeBexLogo1 => Load("RenbeBexLogo1");

        private static Bitmap Load(string name) =>
            new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream($"EldaLia.Properties.Images.{name}.png"));
    }
}
