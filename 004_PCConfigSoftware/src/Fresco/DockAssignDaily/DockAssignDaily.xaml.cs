using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fresco.DockAssignDaily
{
    /// <summary>
    /// The dock tile of the weekly assignment page, as DockAssignSpecial: lit while the mouse is over it.
    /// </summary>
    public partial class DockAssignDaily : UserControl
    {
        public DockAssignDaily()
        {
            InitializeComponent();
        }

        private void Tile_MouseEnter(object sender, MouseEventArgs e)
        {
            backgnd.Background = new SolidColorBrush(Color.FromArgb(85, 240, 248, 255));
        }

        private void Tile_MouseLeave(object sender, MouseEventArgs e)
        {
            backgnd.Background = new SolidColorBrush(Colors.Transparent);
        }
    }
}
