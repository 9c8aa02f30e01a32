using System.Windows;
using System.Windows.Controls;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// Interaction logic for WizardCommentView.xaml
    /// </summary>
    public partial class WizardCommentView : UserControl
    {
        #region Constructor

        public WizardCommentView()
        {
            InitializeComponent();

           // The focus call waits until Loaded, because the text box cannot take focus before it
           // is in the visual tree.
           Loaded += WizardCommentView_Loaded;
           // this is for focusing on textbox
        }

        void WizardCommentView_Loaded(object sender, RoutedEventArgs e)
        {
            textBoxComment.Focus();
        }

        #endregion
    }
}
