/*
 * Checks whether a WinForms form or a WPF window lies fully on screen, and computes a colour's
 * perceived brightness. Both checks return true at once for a maximized window. Otherwise they
 * test all four corners against a rectangle, but the two overloads use different rectangles.
 */
using System.Drawing;
using System.Linq;
using System.Windows;
using Point = System.Drawing.Point;
using WpfPoint = System.Windows.Point;
using WfSystem = System.Windows.Forms;

namespace PC_Config_Software.Utility;

public static class ScreenUtils
{
    public static bool IsAllOnScreen(WfSystem.Form form)
    {
        if (form.WindowState == WfSystem.FormWindowState.Maximized)
        {
            return true;
        }
        var screens = WfSystem.Screen.AllScreens;
        var points = new[] {
        new Point(form.Left, form.Top),
        new Point(form.Left + form.Width, form.Top),
        new Point(form.Left, form.Top + form.Height),
        new Point(form.Left + form.Width, form.Top + form.Height),};

        // Corners must all fit inside one screen's working area, so a form that straddles two
        // monitors returns false.
        foreach (var scrn in screens)
        {
            var rect = scrn.WorkingArea;
            // WorkingArea leaves out the taskbar and docked toolbars.
            var ok = points.All(rect.Contains);

            if (ok)
                return true;
        }

        return false;
    }
    public static bool IsAllOnScreen(Window window)
    {
        if (window.WindowState == WindowState.Maximized)
        {
            return true;
        }
        // Uses the bounding rectangle of the whole virtual desktop, so a window spanning two
        // monitors can pass.
        var rect = new System.Windows.Rect(SystemParameters.VirtualScreenLeft,
                                            SystemParameters.VirtualScreenTop,
                                            SystemParameters.VirtualScreenWidth,
                                            SystemParameters.VirtualScreenHeight);
        // ActualWidth and ActualHeight are the rendered size, which stays zero until the window
        // has been laid out.
        var points = new[] {
        new WpfPoint(window.Left, window.Top),
        new WpfPoint(window.Left + window.ActualWidth, window.Top),
        new WpfPoint(window.Left , window.Top + window.ActualHeight),
        new WpfPoint(window.Left + window.ActualWidth, window.Top + window.ActualHeight),};

        var ok = points.All(rect.Contains);

        if (ok)
            return true;

        return false;
    }
    /// <summary>
    /// Takes a weighted root-mean-square of the channels, giving 0 to 255 truncated. For white,
    /// sqrt(65025) is 255, and for pure red, sqrt(65025 × .299) ≈ 139.4, which becomes 139.
    /// </summary>
    public static int PerceivedBrightness(Color c)
    {
        return (int)System.Math.Sqrt(
             c.R * c.R * .299 +
             c.G * c.G * .587 +
             c.B * c.B * .114);
    }
}
