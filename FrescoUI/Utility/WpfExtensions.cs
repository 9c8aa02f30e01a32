using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace FrescoUI.Utility
{
	public static class WpfExtensions
	{
		/// <summary>
		/// Shows the window modally over a WinForms owner such as AppWindow.MainApp; a null owner
		/// leaves it without one.
		/// </summary>
		public static bool? ShowDialog(this Window window, IWin32Window owner)
		{
			if (owner != null)
				new WindowInteropHelper(window).Owner = owner.Handle;
			return window.ShowDialog();
		}

		/// <summary>
		/// Shows the window modally and reads the result from it when it closed with DialogResult
		/// true; any other close (cancel) gives default(TResult).
		/// </summary>
		public static TResult ShowDialog<TWindow, TResult>(this TWindow window, Func<TWindow, TResult> result, IWin32Window owner) where TWindow : Window =>
			window.ShowDialog(owner) == true ? result(window) : default;

		public static TResult ShowDialog<TWindow, TResult>(this TWindow window, Func<TWindow, TResult> result, Window owner) where TWindow : Window
		{
			window.Owner = owner;
			return window.ShowDialog() == true ? result(window) : default;
		}

		/// <summary>
		/// For a grid's GotFocus: the cell that took the focus goes into edit mode, and once its
		/// editor is built the focus moves into the editor.
		/// </summary>
		public static void DataGrid_EditAndFocus(this DataGrid grid, RoutedEventArgs e)
		{
			if (grid == null || !(e.OriginalSource is DataGridCell cell) || cell.IsEditing || cell.IsReadOnly)
				return;
			grid.BeginEdit(e);
			cell.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
				Descendants(cell).OfType<UIElement>().FirstOrDefault(x => x.Focusable && x.IsEnabled)?.Focus()));
		}

		/// <summary>
		/// The nearest ancestor of type T, not counting the element itself.
		/// </summary>
		public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
		{
			for (var parent = Parent(child); parent != null; parent = Parent(parent))
				if (parent is T found)
					return found;
			return null;
		}

		/// <summary>
		/// The element itself when it is a T, else its nearest ancestor of type T.
		/// </summary>
		public static T GetNearestContainer<T>(this UIElement element) where T : DependencyObject =>
			element as T ?? element.FindParent<T>();

		internal static IEnumerable<DependencyObject> Descendants(DependencyObject parent)
		{
			for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				yield return child;
				foreach (var inner in Descendants(child))
					yield return inner;
			}
		}

		// Content elements (a Run in a TextBlock) have only a logical parent.
		private static DependencyObject Parent(DependencyObject child) =>
			(child is Visual ? VisualTreeHelper.GetParent(child) : null) ?? LogicalTreeHelper.GetParent(child);
	}
}
