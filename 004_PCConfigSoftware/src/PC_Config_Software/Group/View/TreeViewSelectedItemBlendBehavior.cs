/*
 * Blend behavior that exposes a TreeView's read-only selected item as a bindable SelectedItem
 * dependency property. The tree's SelectedItemChanged event copies each new item into the
 * property. A value set from outside selects a node only when it is a TreeViewItem container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
namespace PC_Config_Software.Group.View
{
    public class TreeViewSelectedItemBlendBehavior : Behavior<TreeView>
    {
        public object SelectedItem
        {
            get => this.GetValue(SelectedItemProperty);
            set => this.SetValue(SelectedItemProperty, value);
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object),
                typeof(TreeViewSelectedItemBlendBehavior),
                new UIPropertyMetadata(null, OnSelectedItemChanged));

        protected override void OnAttached()
        {
            base.OnAttached();
            // Removing the handler before adding it keeps a repeated attach from subscribing it
            // twice.
            this.AssociatedObject.SelectedItemChanged -= this.OnTreeViewSelectedItemChanged;
            this.AssociatedObject.SelectedItemChanged += this.OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Guards against a null AssociatedObject so that detaching never throws.
            if (this.AssociatedObject != null)
                this.AssociatedObject.SelectedItemChanged -= this.OnTreeViewSelectedItemChanged;
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Data objects that are not TreeViewItem containers fall through, and nothing in the
            // tree is selected.
            if (e.NewValue is TreeViewItem newValue)
                newValue.SetValue(TreeViewItem.IsSelectedProperty, true);
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
            => this.SelectedItem = e.NewValue;
    }
}
