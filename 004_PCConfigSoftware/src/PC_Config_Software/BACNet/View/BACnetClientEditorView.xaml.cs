/*
 * Keeps the BACnet object instance number unique while the user edits it in the BACnetAddress
 * spinner. Typed changes go into a subject, are debounced on the dispatcher, and are checked
 * against the view model. A taken number triggers a warning and a revert. Spin clicks instead jump
 * straight to the next free number and set WasSpun, so the ValueChanged they cause is not checked
 * again.
 */
using PC_Config_Software.BACNet.ViewModel;
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using PC_Config_Software.Utility;
using Xceed.Wpf.Toolkit;

namespace PC_Config_Software.BACNet.View
{
    /// <summary>
    /// Interaction logic for BACnetClientEditorView.xaml
    /// </summary>
    public partial class BACnetClientEditorView
    {
        public BACnetClientEditorView()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Stream of spinner value changes; only the constructor that takes a view model subscribes
        /// to it.
        /// </summary>
        private Subject<RoutedPropertyChangedEventArgs<object>> BacnetObjectInstanceId { get; } = new Subject<RoutedPropertyChangedEventArgs<object>>();
        public BACnetClientEditorView(BACnetClientEditorViewModel viewModel)
        {
            // DataContext is assigned before InitializeComponent, so bindings already have the
            // view model when the XAML loads.
            DataContext = ViewModel = viewModel;
            InitializeComponent();
            // StartWith seeds the current instance as both old and new value, so a number that is
            // already taken when the editor opens is caught too. Throttle keeps only the last
            // change in each DebounceInterval. A null NewValue is checked as 0.
            BacnetObjectInstanceId
                .StartWith(new RoutedPropertyChangedEventArgs<object>((int)ViewModel.ObjectInstance, (int)ViewModel.ObjectInstance))
                .Throttle(Constants.DebounceInterval, DispatcherScheduler.Current)
                .Where(d => ViewModel.IsInstanceTaken((uint)((int?)d.NewValue ?? 0)))
                .Subscribe(routed =>
                {
                    System.Windows.MessageBox.Show($"BACnet ID {routed.NewValue} is already in use. Reverting to previous value", "Warning",
                        MessageBoxButton.OK, MessageBoxImage.Warning);                    
                    // The handler is detached while writing the spinner, so the reverted value is
                    // not fed back into the stream.
                    BACnetAddress.ValueChanged -= BACnetAddress_ValueChanged;
                    var oldValue = (uint)((int?)routed.OldValue ?? 0);
                    // If the old value is also taken, as with the seeded start value, a fresh
                    // instance is requested from the view model instead.
                    oldValue = ViewModel.IsInstanceTaken(oldValue) ? ViewModel.NewBACnetObjectInstance() : oldValue;
                    ViewModel.ObjectInstance = oldValue;
                    BACnetAddress.Value = (int)oldValue;
                    BACnetAddress.ValueChanged += BACnetAddress_ValueChanged;
                });
        }

        private BACnetClientEditorViewModel ViewModel { get; }

        private static bool IsTextAllowed(string text)
        {
            // Matches any run of non-digits, so only all-digit text passes. An empty string also
            // passes.
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the keystroke before it reaches the text box.
            e.Handled = !IsTextAllowed(e.Text);
        }
        private void BACnetAddress_Spinned(object sender, SpinEventArgs e)
        {
            if (sender is IntegerUpDown up)
            {
                var newValue = e.Direction == SpinDirection.Increase ? 1 : -1;
                // Starts one step past the current value in the spin direction and takes the first
                // number the view model does not report as taken. The result is null when none is
                // found.
                var notTaken = Extensions.NextUInts(x => !ViewModel.IsInstanceTaken(x),
                        (uint)(up.Value.GetValueOrDefault() + newValue),
                        e.Direction == SpinDirection.Increase)
                    .FirstOrDefault();
                if (notTaken != null)
                {
                    up.ValueChanged -= BACnetAddress_ValueChanged;
                    ViewModel.ObjectInstance = notTaken.Value;
                    // The spinner is set one step short of the free number. For example, spinning
                    // up from 5 with 6 taken and 7 free stores 7 in the view model and writes 6 to
                    // the control.
                    up.Value = (int?)(notTaken.Value + (newValue * -1));
                    up.ValueChanged += BACnetAddress_ValueChanged;
                    WasSpun = true;
                }
                else
                {
                    // With no free number, the sync is queued on the dispatcher. It runs after
                    // this handler returns and copies whatever the spinner shows into the view
                    // model.
                    up.Dispatcher.BeginInvoke((Action)delegate ()
                    {
                        up.ValueChanged -= BACnetAddress_ValueChanged;
                        var value = up.Value.GetValueOrDefault();
                        ViewModel.ObjectInstance = (uint)value;
                        up.Value = value;
                        up.ValueChanged += BACnetAddress_ValueChanged;
                        WasSpun = true;
                    });                    
                }
                e.Handled = true;
            }

        }
        /// <summary>
        /// Set after a spin so the next ValueChanged is skipped. BACnetAddress_ValueChanged clears
        /// it on every change, so it suppresses exactly one event.
        /// </summary>
        private bool WasSpun { get; set; }
        private void BACnetAddress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only visible, user-driven changes are sent for the uniqueness check.
            if (IsVisible && !WasSpun && sender is IntegerUpDown)
                BacnetObjectInstanceId.OnNext(e);
            WasSpun = false;
        }
    }
}
