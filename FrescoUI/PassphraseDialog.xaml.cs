using System.Security;
using System.Windows;

namespace FrescoUI
{
	/// <summary>
	/// Asks for a passphrase under the given prompt. ShowDialog is true after OK; Password then
	/// holds a new copy of what was typed, which the caller disposes.
	/// </summary>
	public partial class PassphraseDialog : Window
	{
		public PassphraseDialog(string prompt)
		{
			InitializeComponent();
			PromptText.Text = prompt;
		}

		public SecureString Password => PassphraseBox.SecurePassword;

		private void OkButton_Click(object sender, RoutedEventArgs e) => DialogResult = true;
	}
}
