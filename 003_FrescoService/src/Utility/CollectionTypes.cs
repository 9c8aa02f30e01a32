using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FrescoService.Utility
{
    public class KeyValueCollection<TKey, TValue>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KeyValueCollection&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        /// <param name="count">The count.</param>
        public KeyValueCollection(int count)
        {
            // A count of zero gives empty arrays, and every slot starts at the default of its
            // type. A negative count throws at array creation.
            Keys = new TKey[count];
            Values = new TValue[count];
        }

        /// <summary>
        /// Gets the keys.
        /// </summary>
        /// <value>
        /// The keys.
        /// </value>
        public TKey[] Keys { get; private set; }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <value>
        /// The values.
        /// </value>
        public TValue[] Values { get; private set; }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count
        {
            get { return Keys.Length; }
        }

        /// <summary>
        /// Gets the first key.
        /// </summary>
        /// <value>
        /// The first key.
        /// </value>
        public TKey FirstKey
        {
            // With a count of zero, the first and last accessors throw IndexOutOfRangeException.
            get { return Keys[0]; }
        }

        /// <summary>
        /// Gets the last key.
        /// </summary>
        /// <value>
        /// The last key.
        /// </value>
        public TKey LastKey
        {
            // Count is the array length, so the last entry is at Length - 1. For example, with a
            // count of 3 it is index 2.
            get { return Keys[Count - 1]; }
        }

        /// <summary>
        /// Gets the first value.
        /// </summary>
        /// <value>
        /// The first value.
        /// </value>
        public TValue FirstValue
        {
            get { return Values[0]; }
        }

        /// <summary>
        /// Gets the last value.
        /// </summary>
        /// <value>
        /// The last value.
        /// </value>
        public TValue LastValue
        {
            get { return Values[Count - 1]; }
        }
    }

    /// <summary>
    /// This has the same name as the framework base class, so references inside this namespace
    /// resolve to this subclass.
    /// </summary>
    public class KeyedCollection<TKey, TItem> : System.Collections.ObjectModel.KeyedCollection<TKey, TItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KeyedCollection&lt;TKey, TItem&gt;"/> class.
        /// </summary>
        /// <param name="keyGetter">The key getter.</param>
        public KeyedCollection(Converter<TItem, TKey> keyGetter)
        {
            KeyGetter = keyGetter;
        }

        /// <summary>
        /// Gets or sets the key getter.
        /// </summary>
        /// <value>
        /// The key getter.
        /// </value>
        public Converter<TItem, TKey> KeyGetter { get; set; }

        /// <summary>
        /// When implemented in a derived class, extracts the key from the specified element.
        /// </summary>
        /// <param name="item">The element from which to extract the key.</param>
        /// <returns>
        /// The key for the specified element.
        /// </returns>
        protected override TKey GetKeyForItem(TItem item)
        {
            // The getter runs every time an item is added or replaced, so it must return the same
            // key for the same item. The base class rejects a duplicate key with an
            // ArgumentException.
            return KeyGetter.Invoke(item);
        }

        /// <summary>
        /// Finds the specified predicate.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        public TItem Find(Predicate<TItem> predicate)
        {
            return CollectionHelper.Find(this, predicate);
        }

        /// <summary>
        /// Finds all.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        public List<TItem> FindAll(Predicate<TItem> predicate)
        {
            return CollectionHelper.FindAll(this, predicate);
        }

        /// <summary>
        /// Sorts the specified comparison.
        /// </summary>
        /// <param name="comparison">The comparison.</param>
        public void Sort(Comparison<TItem> comparison)
        {
            // The items are copied out and sorted before the collection is cleared. If the
            // comparison throws inside Array.Sort, the collection is left unchanged.
            var itemsArray = CollectionHelper.ToArray(this);
            Array.Sort(itemsArray, comparison);

            // Clearing and re-adding rebuilds the key lookup in the new order. Every key was
            // unique before the clear, so re-adding cannot hit a duplicate key.
            ClearItems();
            foreach (var item in itemsArray)
            {
                Add(item);
            }
        }
    }

    public class OrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary, IList<KeyValuePair<TKey, TValue>>
    {
        /// <summary>
        /// Keys are read from each pair, so the pairs hold the order and the key lookup in one
        /// place. Every add, insert or replace goes through the key check, and a repeated key
        /// throws.
        /// </summary>
        private readonly KeyedCollection<TKey, KeyValuePair<TKey, TValue>> _list =
            new KeyedCollection<TKey, KeyValuePair<TKey, TValue>>(kvp => kvp.Key);

        #region IDictionary implementation
        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return new DictionaryEnumerator<TKey, TValue>(GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_list).GetEnumerator();
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public bool Contains(object key)
        {
            // A key of the wrong type throws InvalidCastException rather than returning false.
            return ContainsKey((TKey)key);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return _list.Contains(item);
        }

        public int IndexOf(KeyValuePair<TKey, TValue> item)
        {
            return _list.IndexOf(item);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public void CopyTo(Array array, int index)
        {
            foreach (object item in (IDictionary)this)
            {
                array.SetValue(item, index++);
            }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)_list).SyncRoot; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)_list).IsSynchronized; }
        }

        ICollection IDictionary.Values
        {
            // The IDictionary views return array copies, so they are fixed snapshots in insertion
            // order.
            get { return new List<TValue>(Values).ToArray(); }
        }

        public bool IsReadOnly
        {
            get { return ((IList<KeyValuePair<TKey, TValue>>)_list).IsReadOnly; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public bool ContainsKey(TKey key)
        {
            // This searches by key. Contains(KeyValuePair) instead compares the whole pair, so a
            // matching key with a different value is not found.
            return _list.Contains(key);
        }

        public void Insert(int index, KeyValuePair<TKey, TValue> item)
        {
            // Inserting at an index lets callers place an entry anywhere in the order. A duplicate
            // key still throws here.
            _list.Insert(index, item);
        }

        public void Add(object key, object value)
        {
            Add((TKey)key, (TValue)value);
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            _list.Add(item);
        }

        public void Add(TKey key, TValue value)
        {
            _list.Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        public void Remove(object key)
        {
            Remove((TKey)key);
        }

        public bool Remove(TKey key)
        {
            return _list.Remove(key);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // This removes only when both the key and the value match. Remove(TKey) matches on the
            // key alone.
            return _list.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            value = default(TValue);

            // A missing key leaves value at its default and returns false, instead of throwing the
            // way the indexer does.
            var found = _list.Contains(key);
            if (found)
            {
                value = _list[key].Value;
            }
            return found;
        }

        object IDictionary.this[object key]
        {
            get { return this[(TKey)key]; }
            set { this[(TKey)key] = (TValue)value; }
        }

        public TValue this[TKey key]
        {
            get { return _list[key].Value; }
            set
            {
                if (_list.Contains(key))
                {
                    // The pair is replaced at its current index, so an existing key keeps its
                    // place in the order. Only a new key is appended.
                    _list[_list.IndexOf(_list[key])] = new KeyValuePair<TKey, TValue>(key, value);
                }
                else
                {
                    // A key not yet present goes to the end, so this setter never throws for a
                    // missing key. The getter above does throw for a missing key.
                    Add(key, value);
                }
            }
        }

        KeyValuePair<TKey, TValue> IList<KeyValuePair<TKey, TValue>>.this[int index]
        {
            get { return _list[index]; }
            // Assigning by position may change the key. The base class updates its lookup for the
            // new key, and it rejects a key already held by another entry.
            set { _list[index] = value; }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                // Keys and Values build new lists on each read. Changes to the returned list do
                // not affect the dictionary, and each read costs time proportional to Count.
                var keys = new List<TKey>(_list.Count);
                foreach (var kvp in _list)
                {
                    keys.Add(kvp.Key);
                }
                return keys;
            }
        }

        ICollection IDictionary.Keys
        {
            get { return new List<TKey>(Keys).ToArray(); }
        }

        public ICollection<TValue> Values
        {
            get
            {
                var values = new List<TValue>(_list.Count);
                foreach (var kvp in _list)
                {
                    values.Add(kvp.Value);
                }
                return values;
            }
        }
        #endregion

        /// <summary>
        /// Update the keys and values of the current instance to reflect
        /// the keys and values in the supplied <see cref="IDictionary"/>.
        /// Matching pairs will be overridden and from the parameter dictionary.
        /// New keys and values will be copied to the end of the current dictionary.
        /// </summary>
        /// <param name="source">The values to merge from.</param>
        public void Update(IDictionary<TKey, TValue> source)
        {
            // By indexing with an explicit key name, we're guaranteed to match the names.
            foreach (var kvp in source)
            {
                // Keys already present keep their position and take the new value. New keys are
                // appended in the order the source enumerates them. For example, updating [a=1,
                // b=2] with {b=5, c=3} gives [a=1, b=5, c=3].
                this[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// Useful for when the key name is different than the value, 
        /// and want to sort based on the value field
        /// </summary>
        /// <param name="comparison"></param>
        public void Sort(Comparison<KeyValuePair<TKey, TValue>> comparison)
        {
            // Sorting rebuilds the order. Later additions are still appended after the sorted
            // entries.
            _list.Sort(comparison);
        }
    }
}
