/*
 * Adds in-memory sorting to BindingList, so a grid header click or a call to Sort with a property
 * name can reorder the items. ApplySortCore orders a snapshot of the items by one property's value
 * and refills the inner list with change events muted. It then raises a single Reset so bound
 * controls redraw once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PC_Config_Software.Utility
{
    /// <summary>A BindingList that a grid can sort by clicking a column header, or code by property name.</summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool isSorted;
        private PropertyDescriptor sortProperty;
        private ListSortDirection sortDirection;

        public SortableBindingList()
        {
        }

        public SortableBindingList(IEnumerable<T> items) : base(items.ToList())
        {
        }

        /// <summary>True while a sort reorders the items (their moves raise no list events then).</summary>
        public bool IsSorting { get; private set; }

        protected override bool SupportsSortingCore => true;
        protected override bool IsSortedCore => isSorted;
        protected override PropertyDescriptor SortPropertyCore => sortProperty;
        protected override ListSortDirection SortDirectionCore => sortDirection;

        public void Sort(string propertyName, ListSortDirection direction)
        {
            // An unknown property name makes the indexer return null, and ApplySortCore then
            // returns without sorting.
            ApplySortCore(TypeDescriptor.GetProperties(typeof(T))[propertyName], direction);
        }

        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            if (property == null) return;
            // Values are compared with the default comparer, so property values that do not
            // implement IComparable make the sort throw. OrderBy is stable, so items with equal
            // values keep their previous relative order.
            var sorted = direction == ListSortDirection.Ascending
                ? Items.OrderBy(i => property.GetValue(i)).ToList()
                : Items.OrderByDescending(i => property.GetValue(i)).ToList();

            // The caller's RaiseListChangedEvents setting is saved so that muting it for the
            // refill does not lose it.
            var raise = RaiseListChangedEvents;
            IsSorting = true;
            RaiseListChangedEvents = false;
            Items.Clear();
            foreach (var item in sorted) Items.Add(item);
            RaiseListChangedEvents = raise;
            IsSorting = false;

            sortProperty = property;
            sortDirection = direction;
            isSorted = true;
            // One Reset with index -1 replaces the per-item events that were muted during the
            // refill.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void RemoveSortCore()
        {
            // Only the sort state is cleared; the items stay in their last sorted order.
            isSorted = false;
            sortProperty = null;
        }
    }
}
