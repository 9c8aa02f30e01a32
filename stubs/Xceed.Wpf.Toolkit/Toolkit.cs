// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit), which is not served here. Written from its callers in
// 001_EldaLia and 004_PCConfigSoftware: MessageBox.Show as called, IntegerUpDown and ByteUpDown with the members
// used (Value, Minimum, Maximum, FormatString, ValueChanged, Spinned), plain WPF controls underneath.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
	public static class MessageBox
	{
		/// <summary>
		/// Opens the plain WPF message box through System.Windows.MessageBox, unlike Xceed's
		/// MessageBox.Show, which shows the toolkit's own styled message box window.
		/// </summary>
		public static MessageBoxResult Show(Window owner, string messageText, string caption, MessageBoxButton button) =>
			System.Windows.MessageBox.Show(owner, messageText, caption, button);

		public static MessageBoxResult Show(Window owner, string messageText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
			System.Windows.MessageBox.Show(owner, messageText, caption, button, icon);
	}

	public enum SpinDirection
	{
		Increase,
		Decrease
	}

	public class SpinEventArgs : RoutedEventArgs
	{
		public SpinEventArgs(SpinDirection direction) => Direction = direction;

		public SpinDirection Direction { get; }
	}

	/// <summary>
	/// A text box with up and down buttons. A spin raises Spinned first and then steps Value by one from whatever
	/// Value is after the handlers ran; Value stays between Minimum and Maximum (and the range of T).
	/// </summary>
	public abstract class UpDownBase<T> : UserControl where T : struct, IFormattable
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(T?), typeof(UpDownBase<T>),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(T?), typeof(UpDownBase<T>),
			new PropertyMetadata(null, (d, e) => d.CoerceValue(ValueProperty)));
		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(T?), typeof(UpDownBase<T>),
			new PropertyMetadata(null, (d, e) => d.CoerceValue(ValueProperty)));
		public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(nameof(FormatString), typeof(string), typeof(UpDownBase<T>),
			new PropertyMetadata(string.Empty, (d, e) => ((UpDownBase<T>)d).ShowValue()));
		public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble,
			typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

		private readonly long _typeMinimum, _typeMaximum;
		/// <summary>
		/// The text box and the two repeat buttons are plain controls built in code with no
		/// template to restyle, where Xceed builds its up-down controls from a control template
		/// holding a ButtonSpinner.
		/// </summary>
		private readonly TextBox _text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

		protected UpDownBase(long typeMinimum, long typeMaximum)
		{
			_typeMinimum = typeMinimum;
			_typeMaximum = typeMaximum;
			var up = new RepeatButton { Content = "\u25B4", Padding = new Thickness(3, 0, 3, 0) };
			var down = new RepeatButton { Content = "\u25BE", Padding = new Thickness(3, 0, 3, 0) };
			up.Click += (s, e) => Spin(SpinDirection.Increase);
			down.Click += (s, e) => Spin(SpinDirection.Decrease);
			var buttons = new UniformGrid { Columns = 1, Children = { up, down } };
			DockPanel.SetDock(buttons, Dock.Right);
			Content = new DockPanel { Children = { buttons, _text } };
			_text.LostFocus += (s, e) => CommitText();
			_text.KeyDown += (s, e) =>
			{
				if (e.Key == Key.Enter) CommitText();
				else if (e.Key == Key.Up) Spin(SpinDirection.Increase);
				else if (e.Key == Key.Down) Spin(SpinDirection.Decrease);
			};
		}

		public T? Value { get => (T?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
		public T? Minimum { get => (T?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
		public T? Maximum { get => (T?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
		public string FormatString { get => (string)GetValue(FormatStringProperty); set => SetValue(FormatStringProperty, value); }

		public event RoutedPropertyChangedEventHandler<object> ValueChanged
		{
			add => AddHandler(ValueChangedEvent, value);
			remove => RemoveHandler(ValueChangedEvent, value);
		}

		public event EventHandler<SpinEventArgs> Spinned;

		private void Spin(SpinDirection direction)
		{
			Spinned?.Invoke(this, new SpinEventArgs(direction));
			// Steps by a fixed one, while Xceed's up-down controls step by their settable
			// Increment property, which defaults to one.
			Value = FromLong(ToLong(Value) + (direction == SpinDirection.Increase ? 1 : -1));
		}

		private void CommitText()
		{
			var hex = FormatString?.StartsWith("X", StringComparison.OrdinalIgnoreCase) == true;
			if (string.IsNullOrWhiteSpace(_text.Text))
				Value = null;
			else if (long.TryParse(_text.Text.Trim(), hex ? NumberStyles.HexNumber : NumberStyles.Integer, CultureInfo.CurrentCulture, out var parsed))
				Value = FromLong(parsed);
			ShowValue();
		}

		private void ShowValue() => _text.Text = Value?.ToString(FormatString, CultureInfo.CurrentCulture) ?? string.Empty;

		private static long ToLong(T? value) => value.HasValue ? Convert.ToInt64(value.Value, CultureInfo.InvariantCulture) : 0;

		private T FromLong(long value)
		{
			value = Math.Max(Minimum.HasValue ? ToLong(Minimum) : _typeMinimum, Math.Min(Maximum.HasValue ? ToLong(Maximum) : _typeMaximum, value));
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		private static object CoerceValue(DependencyObject d, object value) =>
			value == null ? null : (object)((UpDownBase<T>)d).FromLong(ToLong((T?)value));

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var box = (UpDownBase<T>)d;
			box.ShowValue();
			box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
		}
	}

	public class IntegerUpDown : UpDownBase<int>
	{
		public IntegerUpDown() : base(int.MinValue, int.MaxValue)
		{
		}
	}

	public class ByteUpDown : UpDownBase<byte>
	{
		public ByteUpDown() : base(byte.MinValue, byte.MaxValue)
		{
		}
	}
}
