/*
 * A WPF user control that loads its XAML, plus a static helper that finds a named element among a
 * visual-tree node's descendants by depth-first search.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Fresco.ScheduleCreator
{
    /// <summary>
    /// Interaction logic for ResourcePoolList
    /// </summary>
    public partial class ResourcePoolList : System.Windows.Controls.UserControl
    {
        public ResourcePoolList()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The parent itself is never compared. Each child is checked before its descendants, so if
        /// child 0 contains a nested "x" and child 1 is "x", the nested one is returned.
        /// </summary>
        public static FrameworkElement GetTemplateChildByName(DependencyObject parent, string name)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject dpObject = VisualTreeHelper.GetChild(parent, i);
                if (dpObject is FrameworkElement && ((FrameworkElement)dpObject).Name == name)
                {
                    return dpObject as FrameworkElement;
                }
                FrameworkElement result = GetTemplateChildByName(dpObject, name);
                if (result != null)
                {
                    return result;
                }
            }
            // Reached when no descendant matches, including when the parent has no visual
            // children.
            return null;
        }
    }
}
