/*
 * An ObservableCollection that also raises a Reset change whenever any item raises
 * PropertyChanged, and that can keep itself ordered by the items' CompareTo after each insert.
 * Items are subscribed through its own CollectionChanged handler as they arrive, and unsubscribed
 * on removal and on Clear. A static flag suppresses nested sorts and that handling while a sort
 * runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace PC_Config_Software.Utility
{
    [Serializable]
    public sealed class TrulyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged, IComparable<T>
    {
        /// <summary>
        /// Static, so it is shared by every instance with the same T; while any of them sorts, the
        /// others also skip their change handling. During a sort it keeps the Remove and Insert of
        /// a moved item from unsubscribing and resubscribing it.
        /// </summary>
        static bool doingSort;

        public TrulyObservableCollection()
        {
            SetCollectionEvents();
        }

        private bool maintainSort;

        public bool MaintainSort
        {
            get { return maintainSort; }
            set { maintainSort = value; }
        }

        /// <summary>
        /// Removing before adding keeps the handler from being attached twice when this is called
        /// again.
        /// </summary>
        public void SetCollectionEvents()
        {
            base.CollectionChanged -= TrulyObservableCollection_CollectionChanged;
            base.CollectionChanged += TrulyObservableCollection_CollectionChanged;
        }

        /// <summary>
        /// Moves each out-of-order item one place right by removing and reinserting it, so every
        /// swap raises its own remove and add notifications.
        /// </summary>
        public void BubbleSort()
        {
            // Easy enough to swap this implementation out for something
            // more efficient, but for a small list it doesn't matter much...

            for (int i = Count - 1; i >= 0; --i)
            {
                for (int j = 1; j <= i; ++j)
                {
                    T o1 = this[j - 1];
                    T o2 = this[j];
                    if (o1.CompareTo(o2) > 0)
                    {
                        Remove(o1);
                        Insert(j, o1);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches from every item first, because the Reset raised by base.ClearItems carries no
        /// OldItems for the handler to unsubscribe.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }
            base.ClearItems();
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            // With MaintainSort on, every insert re-sorts the whole list; the flag stops the
            // Insert calls inside BubbleSort from starting another sort.
            if (maintainSort)
            {
                if (!doingSort)
                {
                    doingSort = true;
                    BubbleSort();
                    doingSort = false;
                }
            }
        }

        void TrulyObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (doingSort)
                return;

            // Removing before adding keeps an item that is added again from being subscribed
            // twice.
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    (item as INotifyPropertyChanged).PropertyChanged -= ItemPropertyChanged;
                    (item as INotifyPropertyChanged).PropertyChanged += ItemPropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    (item as INotifyPropertyChanged).PropertyChanged -= ItemPropertyChanged;
                }
            }
        }

        void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If this was dynamic, we would need to check to see if we have
            // other criteria that we also need to sort on...
            if (doingSort)
                return;

            // Any property change on any item raises Reset, which makes bound views reload the
            // whole list.
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(args);
        }
    }
}
