namespace PC_Config_Software.AddComponent.View
{
    using System.Windows;
    using MahApps.Metro.Controls;
    using Utility;

    /// <summary>
    /// Interaction logic for RelayPanelView.xaml
    /// </summary>
    public partial class RelayPanelView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RelayPanelView" /> class.
        /// </summary>
        public RelayPanelView()
        {
            // No DataContext is set here, so SaveCommand binds only once the caller assigns the
            // view model.
            this.InitializeComponent();
        }

        /// <summary>
        /// The relay count chosen: eight relays a card.
        /// </summary>
        private void RelayCount_Checked(object sender, RoutedEventArgs e)
        {
            ((ViewModel.RelayPanelViewModel)this.DataContext).NumberOfCards = int.Parse((string)((System.Windows.Controls.RadioButton)sender).Content) / 8;
        }

        /// <summary>
        /// Handles the Save_Button_Click event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The routed events</param>
        private void Save_Button_Click(object sender, RoutedEventArgs e)
        {
            // UI calls a method in the view model (ProcessSave)
            // This method should not do any UI interaction (like closing dialogs)
            // ...so we do it here
            this.ExitDialog(sender);
        }

        /// <summary>
        /// Exits this dialog.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void ExitDialog(object sender)
        {
            // Resolves the hosting window from the clicked button; the cast assumes the sender is
            // a DependencyObject.
            var window = Window.GetWindow((DependencyObject)sender);
            // Null-conditional so a button not hosted in a window does nothing instead of
            // throwing.
            window?.Close();
        }
    }
}
