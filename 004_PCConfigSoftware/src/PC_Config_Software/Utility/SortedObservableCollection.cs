using System;
using System.Collections.ObjectModel;

namespace PC_Config_Software.Utility
{
    /// <summary>An ObservableCollection that inserts each added item at its place in the items' IComparable order.</summary>
    public class SortedObservableCollection<T> : ObservableCollection<T> where T : IComparable<T>
    {
        protected override void InsertItem(int index, T item)
        {
            index = 0;
            while (index < Count && this[index].CompareTo(item) <= 0) index++;
            base.InsertItem(index, item);
        }
    }
}
