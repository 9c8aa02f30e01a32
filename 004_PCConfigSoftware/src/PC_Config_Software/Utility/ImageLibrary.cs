using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.Utility
{
    /// <summary>The device icons the libraries load, in a 16x16 and a 256x256 image list shared by the trees.</summary>
    public static class ImageLibrary
    {
        public static ImageList ImageList16 { get; } = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };

        public static ImageList ImageList256 { get; } = new ImageList { ImageSize = new Size(256, 256), ColorDepth = ColorDepth.Depth32Bit };

        /// <summary>Adds the image to the 16x16 list; returns its index.</summary>
        public static int SetImage16(Image image)
        {
            ImageList16.Images.Add(image);
            return ImageList16.Images.Count - 1;
        }

        /// <summary>Adds the image to the 256x256 list; returns its index.</summary>
        public static int SetImage256(Image image)
        {
            ImageList256.Images.Add(image);
            return ImageList256.Images.Count - 1;
        }
    }
}
