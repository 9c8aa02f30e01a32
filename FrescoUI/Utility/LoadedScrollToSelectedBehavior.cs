using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace FrescoUI.Utility
{
	/// <summary>
	/// Once the element has loaded, every list and grid in it (the element itself included)
	/// scrolls its selected item into view.
	/// </summary>
	public class LoadedScrollToSelectedBehavior : Behavior<FrameworkElement>
	{
		protected override void OnAttached() => AssociatedObject.Loaded += OnLoaded;

		protected override void OnDetaching() => AssociatedObject.Loaded -= OnLoaded;

		private static void OnLoaded(object sender, RoutedEventArgs e)
		{
			var element = (DependencyObject)sender;
			foreach (var selector in WpfExtensions.Descendants(element).Prepend(element).OfType<Selector>().Where(x => x.SelectedItem != null))
			{
				if (selector is ListBox list)
					list.ScrollIntoView(list.SelectedItem);
				else if (selector is DataGrid grid)
					grid.ScrollIntoView(grid.SelectedItem);
			}
		}
	}
}
