using System.Windows.Controls;

namespace Fresco.Utils.CustomDialog
{
    /// <summary>The buttons of the scheduler's dialogs.</summary>
    public class CustomButton : Button
    {
    }
}
