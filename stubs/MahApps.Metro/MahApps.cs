// Stand-in for MahApps.Metro 1.x, which is not served here. Written from its callers in 001_EldaLia and
// 004_PCConfigSoftware: only the members they use, with plain WPF behaviour (no Metro look).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro
{
	public static class ThemeManager
	{
		/// <summary>
		/// Accent dictionaries by name, as registered; the program switches them itself (FrescoUI Themes).
		/// </summary>
		private static Dictionary<string, Uri> Accents { get; } = new Dictionary<string, Uri>();

		public static void AddAccent(string name, Uri resourceAddress) => Accents[name] = resourceAddress;
	}
}

namespace MahApps.Metro.Controls
{
	public class MetroWindow : Window
	{
	}

	public static class TreeHelper
	{
		/// <summary>
		/// The first descendant, depth first in the visual tree, of type T with the given Name.
		/// </summary>
		public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
		{
			if (parent == null)
				return null;
			for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				if (child is T found && (string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName))
					return found;
				var inner = FindChild<T>(child, childName);
				if (inner != null)
					return inner;
			}
			return null;
		}
	}

	public static class ControlsHelper
	{
		/// <summary>
		/// Casing of header and button content; inherited, and Normal (as the callers set it) changes nothing.
		/// </summary>
		public static readonly DependencyProperty ContentCharacterCasingProperty = DependencyProperty.RegisterAttached(
			"ContentCharacterCasing", typeof(CharacterCasing), typeof(ControlsHelper),
			new FrameworkPropertyMetadata(CharacterCasing.Normal, FrameworkPropertyMetadataOptions.Inherits));

		public static CharacterCasing GetContentCharacterCasing(DependencyObject o) => (CharacterCasing)o.GetValue(ContentCharacterCasingProperty);
		public static void SetContentCharacterCasing(DependencyObject o, CharacterCasing value) => o.SetValue(ContentCharacterCasingProperty, value);
	}

	public static class TextBoxHelper
	{
		/// <summary>
		/// Grey hint text shown over a TextBox with no text or a Selector with no selection.
		/// </summary>
		public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached(
			"Watermark", typeof(string), typeof(TextBoxHelper), new PropertyMetadata(null, OnWatermarkChanged));

		public static string GetWatermark(DependencyObject o) => (string)o.GetValue(WatermarkProperty);
		public static void SetWatermark(DependencyObject o, string value) => o.SetValue(WatermarkProperty, value);

		private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(d is Control control))
				return;
			control.Loaded -= Update;
			control.Loaded += Update;
			if (control is TextBox box)
			{
				box.TextChanged -= Update;
				box.TextChanged += Update;
			}
			else if (control is Selector selector)
			{
				selector.SelectionChanged -= Update;
				selector.SelectionChanged += Update;
			}
			Update(control, null);
		}

		private static void Update(object sender, RoutedEventArgs e)
		{
			var control = (Control)sender;
			var layer = AdornerLayer.GetAdornerLayer(control);
			if (layer == null)
				return;
			foreach (var old in layer.GetAdorners(control) ?? new Adorner[0])
				if (old is WatermarkAdorner)
					layer.Remove(old);
			var empty = control is TextBox box ? string.IsNullOrEmpty(box.Text) : (control as Selector)?.SelectedItem == null;
			if (empty && !string.IsNullOrEmpty(GetWatermark(control)))
				layer.Add(new WatermarkAdorner(control, GetWatermark(control)));
		}

		private sealed class WatermarkAdorner : Adorner
		{
			private readonly TextBlock _text;

			public WatermarkAdorner(Control adorned, string text) : base(adorned)
			{
				IsHitTestVisible = false;
				_text = new TextBlock { Text = text, Foreground = Brushes.Gray, Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
				AddVisualChild(_text);
			}

			protected override int VisualChildrenCount => 1;
			protected override Visual GetVisualChild(int index) => _text;

			protected override Size MeasureOverride(Size constraint)
			{
				_text.Measure(AdornedElement.RenderSize);
				return AdornedElement.RenderSize;
			}

			protected override Size ArrangeOverride(Size finalSize)
			{
				_text.Arrange(new Rect(finalSize));
				return finalSize;
			}
		}
	}
}
