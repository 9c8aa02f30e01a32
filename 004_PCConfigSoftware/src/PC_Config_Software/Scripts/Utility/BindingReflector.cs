/*
 * Forwards one bound value to another: whenever Source changes, the callback writes the new value
 * into Target, so binding Source to one property and Target to another carries changes in that
 * direction only. Both are object-typed dependency properties whose bindings default to updating
 * on every change rather than on focus loss.
 */
using System.Windows;
using System.Windows.Data;

namespace PC_Config_Software.Scripts.Utility
{
    public class BindingReflector : FrameworkElement
    {
        public static DependencyProperty SourceProperty { get; set; } = DependencyProperty.Register(
                                                                                                "Source",
                                                                                                typeof(object),
                                                                                                typeof(BindingReflector),
                                                                                                new FrameworkPropertyMetadata { DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, PropertyChangedCallback = OnSourceChanged });

        public static DependencyProperty TargetProperty { get; set; } = DependencyProperty.Register(
                                                                                                "Target",
                                                                                                typeof(object),
                                                                                                typeof(BindingReflector),
                                                                                                new FrameworkPropertyMetadata { DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public object Target
        {
            get { return GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var reflector = (BindingReflector)d;
            // The test compares object references, so a value type boxed afresh counts as
            // different and is written again even when equal. An identical reference is skipped,
            // so Target is not re-set with the object it already holds.
            if (reflector.Source != reflector.Target)
                reflector.Target = reflector.Source;
        }
    }
}
