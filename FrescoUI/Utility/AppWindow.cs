using System.Windows.Forms;

namespace FrescoUI.Utility
{
	public static class AppWindow
	{
		/// <summary>
		/// The program's main window, owner of its WPF dialogs: the first WinForms form opened that
		/// is still open (the main form), or null when there is none.
		/// </summary>
		public static IWin32Window MainApp => Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
	}
}
