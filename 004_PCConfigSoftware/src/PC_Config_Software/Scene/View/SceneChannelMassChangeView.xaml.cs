/*
 * Modal window for the scene channel mass-change dialog; it gets its view model from the caller
 * through DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace PC_Config_Software.Scene.View
{
    /// <summary>
    /// Interaction logic for SceneChannelMassChangeView.xaml
    /// </summary>
    public partial class SceneChannelMassChangeView : Window
    {
        public SceneChannelMassChangeView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the window.
            this.Close();
        }
    }
}
