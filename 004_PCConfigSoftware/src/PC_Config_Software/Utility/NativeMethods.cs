using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PC_Config_Software.Utility
{
    internal static class NativeMethods
    {
        #region Import Methods
        /// <summary>
        /// Writes one key into an INI-style settings file. A return value of zero means the write
        /// failed.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        internal static extern int WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Reads one key from an INI-style settings file. If the key is missing, def is returned,
        /// cut to fit the size characters of retVal.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        internal static extern int GetPrivateProfileString(
            string section,
            string key,
            string def,
            StringBuilder retVal,
            int size,
            string filePath);

        /// <summary>
        /// This method is used to get a virtual-key code and shift state from a char
        /// </summary>
        /// <param name="key">the char to convert</param>
        /// <returns>
        /// the low-order byte of the return value contains the virtual-key code,
        /// and the high-order byte contains the shift state, which can be a combination of the following flag bits.
        /// </returns>
        // ReSharper disable once InconsistentNaming
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        internal static extern short VkKeyScan(char key);

        /// <summary>
        /// Sends a raw window message and returns the result of handling it.
        /// </summary>
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr handleWnd, int msg, IntPtr widthParam, IntPtr lengthParam);

        /// <summary>
        /// Loads the common controls that the ImageList drag functions below need.
        /// </summary>
        [DllImport("comctl32.dll")]
        internal static extern bool InitCommonControls();
        #endregion

        #region TreeView helpers
        /// <summary>
        /// Image-list drag helpers for the tree. The order is BeginDrag, then DragEnter, then
        /// DragMove as the mouse moves, then DragLeave, then EndDrag.
        /// </summary>
        [DllImport("comctl32.dll", CharSet = CharSet.Auto)]
        public static extern bool ImageList_BeginDrag(
            IntPtr himlTrack,
            int track,
            int dxhotspot,
            int dyhotspot);

        [DllImport("comctl32.dll", CharSet = CharSet.Auto)]
        public static extern bool ImageList_DragMove(int x, int y);

        [DllImport("comctl32.dll", CharSet = CharSet.Auto)]
        public static extern void ImageList_EndDrag();

        [DllImport("comctl32.dll", CharSet = CharSet.Auto)]
        public static extern bool ImageList_DragEnter(IntPtr hwndLock, int x, int y);

        [DllImport("comctl32.dll", CharSet = CharSet.Auto)]
        public static extern bool ImageList_DragLeave(IntPtr hwndLock);

        /// <summary>
        /// Hides or shows the drag image without locking the window, so the tree can repaint during
        /// a drag.
        /// </summary>
        [DllImport("comctl32.dll", CharSet = CharSet.Auto)]
        public static extern bool ImageList_DragShowNolock(bool fshow);
        #endregion

        #region Misc
        // ReSharper disable once InconsistentNaming
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion
    }
}
