using System.Windows.Controls;

namespace EldaLia.UpdateStudio.View
{
    /// <summary>
    /// Installs or upgrades Fresco Studio and updates its libraries.
    /// </summary>
    public partial class UpdateStudioView : UserControl
    {
        public UpdateStudioView()
        {
            InitializeComponent();
        }
    }
}
