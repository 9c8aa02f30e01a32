/*
 * An ObservableCollection that keeps its items ordered by IComparable<T> and watches each item's
 * PropertyChanged. While MaintainSort is on, InsertItem ignores the requested index and places the
 * item at a searched position, and explicit Insert or Move throws. The CollectionChanged handler
 * subscribes to added items and unsubscribes removed ones. Any item property change raises a Reset
 * so bound views refresh, but the item is not moved. The doingBubbleSort flag switches off the
 * sorted insertion, the subscription handling and the Reset notifications while ManualSort
 * reorders items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace PC_Config_Software.Utility
{
	[Serializable]
	public sealed class SortedTrulyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged, IComparable<T>
	{
		private const string InsertErrorMessage = "Inserting and moving an item using an explicit index are not support by truly observable collection when maintained sort is active";

		/// <summary>
		/// Set only by ManualSort. While it is true, base.Insert in BubbleSort uses its index as
		/// given, and the event handlers return early.
		/// </summary>
		private bool doingBubbleSort;
		private bool maintainSort = true;

		public SortedTrulyObservableCollection()
		{
			SetCollectionEvents();
		}

		public SortedTrulyObservableCollection(List<T> list) : base(list)
		{
			SetCollectionEvents();
			SubscribeItems();
		}

		public SortedTrulyObservableCollection(IEnumerable<T> collection) : base(collection)
		{
			SetCollectionEvents();
			SubscribeItems();
		}

		/// <summary>Items given to a constructor are watched as added ones are.</summary>
		private void SubscribeItems()
		{
			foreach (var item in Items)
			{
				item.PropertyChanged -= ItemPropertyChanged;
				item.PropertyChanged += ItemPropertyChanged;
			}
		}

		public bool MaintainSort
		{
			get => maintainSort;
			set
			{
				if (maintainSort == value) return;

				if (maintainSort != value)
				{
					// Turning sorting on sorts the items before the field changes. While
					// maintainSort is still false, the base.Insert calls in BubbleSort keep their
					// explicit indexes instead of being redirected to sorted positions.
					if (!maintainSort)
					{
						BubbleSort();
					}

					maintainSort = value;
					OnPropertyChanged(new PropertyChangedEventArgs(nameof(MaintainSort)));
				}
			}
		}

		[Obsolete(InsertErrorMessage)]
		public new void Insert(int index, T item)
		{
			if (maintainSort) throw new NotSupportedException(InsertErrorMessage);
			base.Insert(index, item);
		}

		[Obsolete(InsertErrorMessage)]
		public new void Move(int oldIndex, int newIndex)
		{
			if (maintainSort) throw new NotSupportedException(InsertErrorMessage);
			base.Move(oldIndex, newIndex);
		}

		public void SetCollectionEvents()
		{
			CollectionChanged -= TrulyObservableCollection_CollectionChanged;
			CollectionChanged += TrulyObservableCollection_CollectionChanged;
		}

		public void ManualSort()
		{
			doingBubbleSort = true;
			BubbleSort();
			doingBubbleSort = false;

			// Raises one Reset notification after the whole sort instead of one per swap.
			var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
			OnCollectionChanged(args);
		}

		/// <summary>
		/// With sorting on, the caller's index is replaced by the searched position. An extra Reset
		/// is raised after the base Add notification.
		/// </summary>
		protected override void InsertItem(int index, T item)
		{
			if (maintainSort && !doingBubbleSort)
			{
				if (Count == 0)
				{
					base.InsertItem(0, item);
					return;
				}

				index = Compare(item, 0, Count - 1);
				base.InsertItem(index, item);

				var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
				OnCollectionChanged(args);
			}
			else
			{
				base.InsertItem(index, item);
			}
		}

		protected override void ClearItems()
		{
			// A Clear raises a Reset with no OldItems, so the collection-changed handler cannot
			// unsubscribe these items. This is done here before the items are dropped.
			foreach (var item in this)
			{
				item.PropertyChanged -= ItemPropertyChanged;
			}
			base.ClearItems();
		}

		/// <summary>
		/// Replacing an item removes it and inserts the new one, so with sorting on the new item
		/// lands at its sorted position rather than at index.
		/// </summary>
		protected override void SetItem(int index, T item)
		{
			RemoveItem(index);
			InsertItem(index, item);
		}

		/// <summary>
		/// Returns the index at which item should be inserted. It halves the range while it is
		/// large, switches to a linear scan once the index sum is under 100 or halving stops making
		/// progress, and returns medIndex on an equal item. For example, with [1,3,5] and item 4,
		/// medIndex is 1. 4 is greater than 3 and 1 + 2 &lt; 100, so it scans 1..2 and returns 2.
		/// </summary>
		private int Compare(T item, int lowIndex, int highIndex)
		{
			var medIndex = (lowIndex + highIndex) / 2;
			if (medIndex == 0) return SearchIndexByIteration(lowIndex, highIndex, item);

			var comparison = item.CompareTo(this[medIndex]);
			if (comparison < 0)
			{
				if (lowIndex + medIndex < 100 || medIndex == (lowIndex + medIndex) / 2)
				{
					return SearchIndexByIteration(lowIndex, medIndex, item);
				}

				return Compare(item, lowIndex, medIndex);
			}

			if (comparison > 0)
			{
				if (medIndex + highIndex < 100 || medIndex == (medIndex + highIndex) / 2)
				{
					return SearchIndexByIteration(medIndex, highIndex, item);
				}

				return Compare(item, medIndex, highIndex);
			}

			return medIndex;
		}

		/// <summary>
		/// Returns the first index in the range whose item is greater than item. If none is, it
		/// returns Count, so the item is appended.
		/// </summary>
		private int SearchIndexByIteration(int lowIndex, int highIndex, T item)
		{
			for (var i = lowIndex; i <= highIndex; i++)
			{
				if (item.CompareTo(this[i]) < 0) return i;
			}

			return Count;
		}

		/// <summary>
		/// Each swap removes the left item of an out-of-order pair and reinserts it one place to
		/// the right. Because of this, Remove matches by equality and moves the first equal item it
		/// finds.
		/// </summary>
		private void BubbleSort()
		{
			for (var i = Count - 1; i >= 0; i--)
			{
				for (var j = 1; j <= i; j++)
				{
					var lesser = this[j - 1];
					var greater = this[j];

					if (lesser.CompareTo(greater) <= 0) continue;
					Remove(lesser);
					base.Insert(j, lesser);
				}
			}
		}

		private void TrulyObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Skipping during a manual sort keeps the remove and reinsert of each swap from
			// unsubscribing and resubscribing the item.
			if (doingBubbleSort) return;

			if (e.NewItems != null)
			{
				foreach (var item in e.NewItems)
				{
					(item as INotifyPropertyChanged).PropertyChanged -= ItemPropertyChanged;
					(item as INotifyPropertyChanged).PropertyChanged += ItemPropertyChanged;
				}
			}

			if (e.OldItems == null) return;

			foreach (var item in e.OldItems)
			{
				(item as INotifyPropertyChanged).PropertyChanged -= ItemPropertyChanged;
			}
		}

		/// <summary>
		/// A Reset is raised for any property of any item, whichever property changed.
		/// </summary>
		private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (doingBubbleSort) return;

			var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
			OnCollectionChanged(args);
		}
	}
}
