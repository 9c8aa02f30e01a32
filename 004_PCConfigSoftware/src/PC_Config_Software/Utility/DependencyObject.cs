/*
 * Generic WPF dependency objects that hold two or three typed values as dependency properties, so
 * each value can take part in data binding. Each closed generic type has its own static fields and
 * registers its own property set once.
 */
namespace PC_Config_Software.Utility
{
    using System.Windows;

    public class DependencyObject<T, U> : DependencyObject
    {
        public static readonly DependencyProperty FirstProperty = DependencyProperty.Register(nameof(First), typeof(T), typeof(DependencyObject<T, U>), new PropertyMetadata());
        public static readonly DependencyProperty SecondProperty = DependencyProperty.Register(nameof(Second), typeof(U), typeof(DependencyObject<T, U>), new PropertyMetadata());

        /// <summary>
        /// Values live in the WPF property store rather than in fields, so reads and writes go
        /// through GetValue and SetValue and must run on the object's owning thread.
        /// </summary>
        public T First { get => (T)GetValue(FirstProperty); set => SetValue(FirstProperty, value); }

        public U Second { get => (U)GetValue(SecondProperty); set => SetValue(SecondProperty, value); }
    }

    /// <summary>
    /// Same pattern with a third value; registrations must name this class as owner, since
    /// registering one name twice for one owner type throws.
    /// </summary>
    public class DependencyObject<T, U, V> : DependencyObject
    {
        public static readonly DependencyProperty FirstProperty = DependencyProperty.Register(nameof(First), typeof(T), typeof(DependencyObject<T, U, V>), new PropertyMetadata());
        public static readonly DependencyProperty SecondProperty = DependencyProperty.Register(nameof(Second), typeof(U), typeof(DependencyObject<T, U, V>), new PropertyMetadata());
        public static readonly DependencyProperty ThirdProperty = DependencyProperty.Register(nameof(Third), typeof(V), typeof(DependencyObject<T, U, V>), new PropertyMetadata());

        public T First { get => (T)GetValue(FirstProperty); set => SetValue(FirstProperty, value); }

        public U Second { get => (U)GetValue(SecondProperty); set => SetValue(SecondProperty, value); }

        public V Third { get => (V)GetValue(ThirdProperty); set => SetValue(ThirdProperty, value); }
    }
}
