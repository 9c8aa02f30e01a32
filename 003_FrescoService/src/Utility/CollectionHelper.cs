using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FrescoService.Utility
{
    /// <summary>
    /// A collection of helpful methods for working with collections.
    /// </summary>
    public static class CollectionHelper {
        public static IEnumerable<int> Range(int stop) {
            return Range(0, stop);
        }

        public static IEnumerable<int> Range(int start, int stop) {
            return Range(start, stop, 1);
        }

        /// <summary>
        /// Stop is exclusive in both directions. Range(0, 5, 2) yields 0, 2, 4, and Range(5, 0, -2)
        /// yields 5, 3, 1.
        /// </summary>
        public static IEnumerable<int> Range(int start, int stop, int step) {
            if (step > 0) {
                for (int ix = start; ix < stop; ix += step) {
                    yield return ix;
                }
            } else if (step < 0) {
                for (int ix = start; ix > stop; ix += step) {
                    yield return ix;
                }
            } else {
                // This is an iterator method, so a zero step is only reported when enumeration
                // begins, not when Range is called.
                throw new ArgumentException("Step must not be a non-zero value", "step");
            }

        }

        private static IEnumerable<int> ListRange(int startIndex, int count, bool startFromTail) {
            if (!startFromTail) {
                return Range(startIndex, startIndex + count);
            } else {
                // Walks the same window backwards. Start 2 with count 3 yields 4, 3, 2, the
                // reverse of the forward 2, 3, 4. A count of zero gives start equal to stop, so
                // nothing is yielded.
                return Range(startIndex + count - 1, startIndex - 1, -1);
            }
        }
        #region List Get

        /// <summary>
        /// Removes all elements that pass the provided test. Returns the number of elements that were removed.
        /// </summary>
        public static int RemoveAll<T>(IList<T> list, Predicate<T> match) {
            int count = list.Count;

            int ix = 0;
            // Skips the leading run of kept items so they are not copied onto themselves. ix then
            // marks the next slot to write a kept item into.
            while ((ix < count) && !match(list[ix])) {
                ix++;
            }
            // This compacts the list in one pass, calling the predicate once per element and
            // keeping the relative order of the survivors. For [1,2,3,4] with "is even", 3 moves
            // to index 1, and RemoveRange(list, 2, 2) leaves [1,3] and returns 2.
            for (int iy = ix + 1; iy < count; iy++) {
                if (!match(list[iy])) {
                    list[ix++] = list[iy];
                }
            }

            RemoveRange(list, ix, list.Count - ix);

            return count - list.Count;
        }

        /// <summary>
        /// Removes all duplicates from the list. Returns the number of items that were removed.
        /// </summary>
        public static int RemoveDuplicates<T>(IList<T> list, IEqualityComparer<T> equalityComparer = null) {
            equalityComparer = equalityComparer ?? EqualityComparer<T>.Default;

            int count = list.Count;
            // The first element is always kept. On an empty list the loop never runs, RemoveRange
            // receives a count of -1 and removes nothing, and the method returns 0.
            int end = 1;

            for (int ix = 1; ix < list.Count; ix++) {
                // Each item is compared against the kept prefix [0, end), so the first occurrence
                // survives and order is kept. The cost is quadratic in the list length. The lambda
                // reads list[ix] while FindIndex runs, before ix moves on.
                if (FindIndex(list, 0, end, item => equalityComparer.Equals(item, list[ix])) < 0) {
                    list[end++] = list[ix];
                }
            }
            RemoveRange(list, end, list.Count - end);

            return count - list.Count;
        }

        /// <summary>
        /// Removes a range of items from the list. This is faster than List.RemoveRange since it only rearranges
        /// the list once
        /// </summary>
        public static void RemoveRange<T>(IList<T> list, int index, int count) {
            int destinationIndex = index;
            // Shifts the tail left over the removed window. For six items with index 1 and count
            // 2, items 3 to 5 move to positions 1 to 3.
            for (int ix = destinationIndex + count; ix < list.Count; ix++) {
                list[destinationIndex++] = list[ix];
            }
            // Trimming from the end means each RemoveAt drops the last element, so a List<T> never
            // has to shift the remaining items. Positions 5 and 4 go in the example above.
            for (int ix = list.Count - 1; ix >= destinationIndex; ix--) {
                list.RemoveAt(ix);
            }
        }

        #endregion

        #region Pop

        /// <summary>
        /// Removes and returns the first eleemnt that matches the provided test; if none match, it returns the provided default.
        /// </summary>
        public static T Pop<T>(IList<T> list, Predicate<T> match, T @default) {
            int index = FindIndex(list, match);
            if (index >= 0) {
                return Pop(list, index);
            } else {
                // The list is left unchanged when nothing matches.
                return @default;
            }
        }

        /// <summary>
        /// Removes and returns the element at the provided index.
        /// </summary>
        public static T Pop<T>(IList<T> list, int index) {
            // The item is read before removal, while its index is still valid.
            T item = list[index];
            list.RemoveAt(index);

            return item;
        }

        #endregion

        #region ConvertAll

        public static List<K> ConvertAll<T, K>(
            IEnumerable<T> collection,
            Converter<T, K> converter) {
            return ConvertAll(collection, converter, _ => true);
        }

        /// <summary>
        /// Converts all elements in the collection that match the test using the provided converter.
        /// </summary>
        /// <typeparam name="T">The type of elements in the input collection.</typeparam>
        /// <typeparam name="K">The type of elements in the output.</typeparam>
        /// <param name="collection">The input collection.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="filter">The test that conversions must pass.</param>
        /// <returns>A list containing the converted values.</returns>
        public static List<K> ConvertAll<T, K>(
            IEnumerable<T> collection,
            Converter<T, K> converter,
            Predicate<T> filter) {
            return ConvertAll<T, K, List<K>>(
                collection,
                new List<K>(),
                converter,
                filter);
        }

        public static T3 ConvertAll<T1, T2, T3>(
            IEnumerable<T1> collection,
            T3 output,
            Converter<T1, T2> converter,
            Predicate<T1> filter)
            where T3 : ICollection<T2> {
            foreach (T1 val in collection) {
                // The filter runs before the converter, so the converter only ever sees items that
                // pass.
                if (filter(val)) {
                    output.Add(converter(val));
                }
            }

            // The output passed in is appended to, not cleared, and that same instance is
            // returned.
            return output;
        }

        #endregion

        #region Find

        /// <summary>
        /// Searches the presorted <paramref name="list"/> for the provided <paramref name="item"/>,
        /// returning its index if found and a negative value if not.  
        /// </summary>
        /// <remarks>
        /// If the <paramref name="item"/> exists within the list multiple times, no guarantee is provided about which
        /// index is returned.
        /// </remarks>
        /// <param name="list">The list to search.  Must be sorted by the default comparer</param>
        /// <param name="item">The item to look for</param>
        /// <returns>The index of the <paramref name="item"/> if found, a negative value otherwise.</returns>
        public static int BinarySearch<T>(IList<T> list, T item) {
            return BinarySearch(list, item, Comparer<T>.Default);
        }

        /// <summary>
        /// See <see cref="BinarySearch"/> for more details.
        /// </summary>
        public static int BinarySearch<T>(IList<T> list, T item, IComparer<T> comparer) {
            return BinarySearch(list, 0, list.Count, item, comparer);
        }

        /// <summary>
        /// See <see cref="BinarySearch"/> for more details.
        /// </summary>
        public static int BinarySearch<T>(IList<T> list, int index, int count, T item, IComparer<T> comparer) {
            return BinarySearch(list, index, count, item, comparer.Compare);
        }

        /// <summary>
        /// See <see cref="BinarySearch"/> for more details.
        /// </summary>
        public static int BinarySearch<T>(IList<T> list, int index, int count, T item, Comparison<T> comparison) {
            // Converts the count into an inclusive upper bound, so index 2 with count 3 searches
            // positions 2 to 4. A count of zero or less gives a bound below the low end, and the
            // search returns -1 without touching the list.
            return BinarySearchRecursive(list, index, index + count - 1, item, comparison);
        }

        /// <summary>
        /// Helper method for the BinarySearch methods.
        /// </summary>
        private static int BinarySearchRecursive<T>(
            IList<T> list,
            int ixLow,
            int ixHigh,
            T item,
            Comparison<T> comparison) {
            // pass through for negative counts
            if (ixHigh < ixLow) {
                // A miss always returns exactly -1. Unlike List<T>.BinarySearch, the result never
                // encodes an insertion point as a bitwise complement, so callers cannot derive one
                // from it.
                return -1;
            }

            // Taking half the distance from the low end, rather than halving low + high, keeps the
            // midpoint from overflowing int on very large indices.
            int ix = ixLow + ((ixHigh - ixLow) / 2);
            // The list element is passed first and the sought item second. A negative result means
            // the element sorts before the item, so the search moves to the upper half.
            int compare = comparison(list[ix], item);

            if (compare < 0) {                                    
                return BinarySearchRecursive(list, ix + 1, ixHigh, item, comparison);
            } else if (compare > 0) {
                return BinarySearchRecursive(list, ixLow, ix - 1, item, comparison);
            } else {
                return ix;
            }
        }

        /// <summary>
        /// Finds all items in the provide <paramref name="enumerable"/> that match the predicate.
        /// </summary>
        public static List<T> FindAll<T>(IEnumerable<T> enumerable, Predicate<T> match) {
            return FindAll(enumerable, new List<T>(), match);
        }

        /// <summary>
        /// Finds all items in the provide <paramref name="enumerable"/> that match the predicate.
        /// </summary>
        public static K FindAll<T, K>(IEnumerable<T> enumerable, K output, Predicate<T> match)
            where K : ICollection<T> {
            foreach (T item in enumerable) {
                if (match(item)) {
                    output.Add(item);
                }
            }

            return output;
        }

        /// <summary>
        /// Finds all items in the provide <paramref name="enumerable"/> that match the predicate.
        /// </summary>
        public static List<T> FindAll<T>(IEnumerable enumerable, Predicate<T> match) {
            List<T> output = new List<T>();
            // The foreach casts each element of the non-generic sequence to T. An element of
            // another type throws InvalidCastException.
            foreach (T item in enumerable) {
                if (match(item)) {
                    output.Add(item);
                }
            }

            return output;
        }

        /// <summary>
        /// Searches the entire list for the first matching item.
        /// </summary>
        public static int FindIndex<T>(IList<T> list, Predicate<T> match) {
            return FindIndex(list, 0, match);
        }

        /// <summary>
        /// Searches the range starting at <paramref name="startIndex"/> for the first matching item.
        /// </summary>
        public static int FindIndex<T>(IList<T> list, int startIndex, Predicate<T> match) {
            return FindIndex(list, startIndex, list.Count - startIndex, match);
        }

        /// <summary>
        /// Seaches the range starting at <paramref name="startIndex"/> for the first matching item.
        /// Only <paramref name="count"/> items are checked.
        /// </summary>
        public static int FindIndex<T>(IList<T> list, int startIndex, int count, Predicate<T> match) {
            return FindIndex(list, ListRange(startIndex, count, false), match);
        }

        /// <summary>
        /// Searches the list back to front for the first matching item.
        /// </summary>
        public static int FindLastIndex<T>(IList<T> list, Predicate<T> match) {
            // Passing 0 makes the window the whole list, so the scan starts at the last element.
            return FindLastIndex(list, 0, match);
        }

        /// <summary>
        /// Searches the list back to front for the first matching item, starting at <paramref name="startIndex"/>.
        /// </summary>
        public static int FindLastIndex<T>(IList<T> list, int startIndex, Predicate<T> match) {
            return FindLastIndex(list, startIndex, list.Count - startIndex, match);
        }

        /// <summary>
        /// Searches the list back to front for the first matching item, starting at <paramref name="startIndex"/>.
        /// Only <paramref name="count"/> items are checked.
        /// </summary>
        public static int FindLastIndex<T>(IList<T> list, int startIndex, int count, Predicate<T> match) {
            // The window is the same one FindIndex uses, startIndex up to startIndex + count - 1,
            // only walked from its high end down. Here startIndex is the low end of the window,
            // not the position the backward scan starts from as in List<T>.FindLastIndex.
            return FindIndex(list, ListRange(startIndex, count, true), match);
        }

        private static int FindIndex<T>(IList<T> list, IEnumerable<int> indicesToCheck, Predicate<T> match) {
            foreach (int index in indicesToCheck) {
                if (match(list[index])) {
                    return index;
                }
            }
            return -1;

        }

        /// <summary>
        /// Searches the entire list for the provided item.
        /// </summary>
        public static int IndexOf<T>(IList<T> list, T item) {
            return IndexOf(list, item, 0);
        }

        /// <summary>
        /// Searches for the provided item starting at <paramref name="index"/>.
        /// </summary>
        public static int IndexOf<T>(IList<T> list, T item, int index) {
            return IndexOf(list, item, index, list.Count - index);
        }

        /// <summary>
        /// Searches for the provided item starting at <paramref name="index"/>, checking
        /// <paramref name="count"/> items.
        /// </summary>
        public static int IndexOf<T>(IList<T> list, T item, int index, int count) {
            return IndexOf(list, item, ListRange(index, count, false));
        }

        /// <summary>
        /// Searches the list back to front for the provided item.
        /// </summary>
        public static int LastIndexOf<T>(IList<T> list, T item) {
            return LastIndexOf(list, item, 0);
        }

        /// <summary>
        /// Searches the list back to front starting at <paramref name="index"/> for the provided item.
        /// </summary>
        public static int LastIndexOf<T>(IList<T> list, T item, int index) {
            return LastIndexOf(list, item, index, list.Count - index);
        }

        /// <summary>
        /// Searches the list back to front starting at <paramref name="index"/> for the provided item.
        /// Only <paramref name="count"/> items are checked.
        /// </summary>
        public static int LastIndexOf<T>(IList<T> list, T item, int index, int count) {
            return IndexOf(list, item, ListRange(index, count, true));
        }

        private static int IndexOf<T>(IList<T> list, T item, IEnumerable<int> indicesToCheck) {
            foreach (int index in indicesToCheck) {
                // object.Equals treats two nulls as equal and boxes value types. It calls
                // Equals(object), not IEquatable<T>.
                if (object.Equals(list[index], item)) {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches the entire list for the first occurrence of a sub-sequence.
        /// </summary>
        public static int IndexOf<T>(IList<T> list, IList<T> pattern) {
            return IndexOf(list, pattern, 0);
        }

        /// <summary>
        /// Searches the entire list for the first occurrence of a sub-sequence starting at <paramref name="startIndex"/>.
        /// </summary>
        public static int IndexOf<T>(IList<T> list, IList<T> pattern, int startIndex) {
            for (int ix = startIndex; ix < list.Count; ix++) {
                bool success = true;
                for (int index = 0; index < pattern.Count; index++) {
                    // The bounds check ends a partial match that runs off the tail. An empty
                    // pattern matches at startIndex when startIndex is inside the list. The search
                    // costs up to list length times pattern length.
                    if (ix + index >= list.Count || !object.Equals(pattern[index], list[ix + index])) {
                        success = false;
                        break;
                    }
                }

                if (success) {
                    return ix;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds the first item in the enumerable collection that matches the provided test.
        /// Returns the default value for T if none match.
        /// </summary>
        public static T Find<T>(IEnumerable<T> enumerable, Predicate<T> match) {
            foreach (T item in enumerable) {
                if (match(item)) {
                    return item;
                }
            }

            // A miss returns default(T), which cannot be told apart from a matching item that
            // equals the default.
            return default(T);
        }

        /// <summary>
        /// Finds the last item in the list that matches the provided test.
        /// </summary>
        public static T FindLast<T>(IList<T> list, Predicate<T> match) {
            int index = FindLastIndex(list, match);
            if (index < 0) {
                return default(T);
            } else {
                return list[index];
            }
        }
        #endregion

        #region Test methods

        /// <summary>
        /// Returns true if any items in the enumeable collection pass the provided test.
        /// </summary>
        public static bool Exists<T>(IEnumerable<T> enumerable, Predicate<T> match) {
            foreach (T item in enumerable) {
                if (match(item)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if every item in the enumerable collection passes the provided test.
        /// </summary>
        public static bool TrueForAll<T>(IEnumerable<T> enumerable, Predicate<T> match) {
            foreach (T item in enumerable) {
                if (!match(item)) {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Loops

        /// <summary>
        /// Executes the provided <see cref="Action{T}"/> <paramref name="action"/> against
        /// each item in the enumerable collection.
        /// </summary>
        public static void ForEach<T>(IEnumerable<T> enumerable, Action<T> action) {
            foreach (T item in enumerable) {
                action(item);
            }
        }

        /// <summary>
        /// Executes the provided action against each element contained within the provided <see cref="ArraySegment{T}"/>.
        /// </summary>
        /// <remarks>
        /// Some considerations: Look at this method like an iterator and consider ToEnumerable versus ToArray.
        /// 
        /// It might be more efficient to build an array of the output values ahead of time and then use 
        /// Buffer.BlockCopy/Buffer.MemoryCopy as a faster for data transfer... however this method would probably
        /// be more useful for a filter method, converter method or method that does not need many copies.
        /// 
        /// Use ToEnumerable(ArraySegment) if you are likely to iterator through the array multiple times as it doesn't result
        /// in additional data copies.
        /// </remarks>
        /// <typeparam name="T">The segment type.</typeparam>
        /// <param name="segment">The segmented array to enumerate over.</param>
        /// <param name="action">The action to execute.</param>
        public static void ForEach<T>(ArraySegment<T> segment, Action<T> action) {
            ForEach(ToEnumerable(segment), action);
        }

        /// <summary>
        /// Enumerates all values within the <see cref="ArraySegment{T}"/>.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(ArraySegment<T> segment) {
            for (int ix = 0; ix < segment.Count; ix++) {
                // Elements are read from the underlying array at enumeration time, so later writes
                // to that array show up. ToArray takes a snapshot instead.
                yield return segment.Array[segment.Offset + ix];
            }
        }

        public static T[] ToArray<T>(ArraySegment<T> segment) {
            T[] output = new T[segment.Count];
            Array.Copy(segment.Array, segment.Offset, output, 0, segment.Count);
            return output;
        }

        #endregion

        #region Pseudo-Array Functions
        /// <summary>
        /// Copy the elements of the provided <paramref name="sourceList"/> to the provided <paramref name="destinationList"/>.
        /// </summary>
        public static void Copy<T>(IList<T> sourceList, int sourceIndex, IList<T> destinationList, int destinationIndex, int length) {
            // The copy runs front to back. Within a single list, overlapping ranges only copy
            // intact when destinationIndex is not after sourceIndex.
            for (int ix = 0; ix < length; ix++) {
                destinationList[destinationIndex + ix] = sourceList[sourceIndex + ix];
            }
        }

        /// <summary>
        /// Gets an new <see cref="List{T}"/> containing the elements from the provided <paramref name="sourceList"/> indicated
        /// by the provided <paramref name="index"/> and <paramref name="count"/> parameters.
        /// </summary>
        public static List<T> GetRange<T>(IList<T> sourceList, int index, int count) {
            // The list is pre-filled with default values so Copy can assign by index. Math.Max
            // makes a negative count produce an empty list instead of an array-size exception.
            List<T> output = new List<T>(new T[Math.Max(count, 0)]);
            Copy(sourceList, index, output, 0, count);
            return output;
        }

        public static void Fill<T>(IList<T> list, T value) {
            for (int ix = 0; ix < list.Count; ix++) {
                list[ix] = value;
            }
        }
        #endregion

        #region Add/Insert

        /// <summary>
        /// Replaces the first instance of a matching <paramref name="oldEntity"/> in the list with the <paramref name="newEntity"/>.  If 
        /// no instance is found, it appends the value to the list.
        /// </summary>
        public static void Replace<T>(IList<T> list, T oldEntity, T newEntity) {
            // Uses the list's own IndexOf, so the list's equality rules decide what counts as a
            // match.
            int index = list.IndexOf(oldEntity);
            if (index >= 0) {
                list[index] = newEntity;
            } else {
                list.Add(newEntity);
            }
        }

        /// <summary>
        /// Add all of the provided elements to the provided list.
        /// </summary>
        public static void AddRange<T>(IList<T> list, IEnumerable<T> collection) {
            InsertRange(list, list.Count, collection);
        }

        /// <summary>
        /// Adds all of the elements in the provided collection to the list beginning at the provided index.
        /// </summary>
        public static void InsertRange<T>(IList<T> list, int index, IEnumerable<T> collection) {
            foreach (T item in collection) {
                // Advancing the index keeps the inserted items in their input order, so [a,b] at 1
                // in [x,y] gives [x,a,b,y]. Passing a List<T> as its own source throws on the
                // second step, because its enumerator rejects modification.
                list.Insert(index++, item);
            }
        }

        /// <summary>
        /// Inserts the provided item __before__ the first occurance of the item selected by 
        /// the predicate.
        /// </summary>
        public static int InsertBefore<T>(List<T> list, T item, Predicate<T> predicate) {
            int index = list.FindIndex(predicate);
            if (index >= 0) {
                list.Insert(index, item);
                return index;
            } else {
                list.Add(item);
                // Returns the index where the item ended up, whether it was inserted or appended.
                return list.Count - 1;
            }
        }
        #endregion

        #region Aggregation
        /// <summary>
        /// Casts the Enumearble item into a <see cref="DefaultDictionary{K,T}"/> instance.  Uses the provided 
        /// <paramref name="converter"/> to create the key value (value is uncoverted).
        /// </summary>
        public static DefaultDictionary<K, T> ToDictionary<T, K>(
            IEnumerable<T> enumerable,
            Converter<T, K> converter) {
            return ToDictionary(enumerable, converter, a => a);
        }

        /// <summary>
        /// Casts the Enumerable item into a <see cref="DefaultDictionary{K,V}"/> instance.  Uses the provided 
        /// <paramref name="keyConverter"/> to create the key value and the provided <paramref name="valueConverter"/> and create
        /// the value.
        /// </summary>
        public static DefaultDictionary<K, V> ToDictionary<T, K, V>(
            IEnumerable<T> enumerable,
            Converter<T, K> keyConverter,
            Converter<T, V> valueConverter) {
            return ToDictionary(enumerable, keyConverter, valueConverter, _ => true);
        }

        /// <summary>
        /// Casts the Enumerable item into a <see cref="DefaultDictionary{K,V}"/> instance.  Uses the provided 
        /// <paramref name="keyConverter"/> to create the key value and the provided <paramref name="valueConverter"/> and create
        /// the value.  Uses the provided <paramref name="filter"/> to determine what items are used. 
        /// </summary>
        public static DefaultDictionary<K, V> ToDictionary<T, K, V>(
            IEnumerable<T> enumerable,
            Converter<T, K> keyConverter,
            Converter<T, V> valueConverter,
            Predicate<T> filter) {
            DefaultDictionary<K, V> dict = new DefaultDictionary<K, V>();

            foreach (T item in enumerable) {
                if (filter(item)) {
                    dict.Add(keyConverter(item), valueConverter(item));
                }
            }
            return dict;
        }

        /// <summary>
        /// Casts the Enumearble item into a <see cref="Dictionary{K,T}"/> instance.  Uses the provided 
        /// <paramref name="converter"/> to create the key value (value is uncoverted).
        /// </summary>
        public static Dictionary<K, T> ToStrictDictionary<T, K>(
            IEnumerable<T> enumerable,
            Converter<T, K> converter) {
            return ToStrictDictionary(enumerable, converter, a => a);
        }

        /// <summary>
        /// Casts the Enumerable item into a <see cref="Dictionary{K,V}"/> instance.  Uses the provided 
        /// <paramref name="keyConverter"/> to create the key value and the provided <paramref name="valueConverter"/> and create
        /// the value.
        /// </summary>
        public static Dictionary<K, V> ToStrictDictionary<T, K, V>(
            IEnumerable<T> enumerable,
            Converter<T, K> keyConverter,
            Converter<T, V> valueConverter) {
            Dictionary<K, V> dict = new Dictionary<K, V>();

            foreach (T item in enumerable) {
                // Dictionary.Add throws on a duplicate or null key.
                dict.Add(keyConverter(item), valueConverter(item));
            }
            return dict;
        }

        /// <summary>
        /// Returns a <see cref="Dictionary{K,T}"/> containing collections of items. Takes in an
        /// enumerable collection of items that are aggregated into lists of T  using the key provided by 
        /// the <paramref name="keyConverter"/> method.
        /// </summary>
        public static IDictionary<K, List<T>> Aggregate<T, K>(
            IEnumerable<T> enumerable,
            Converter<T, K> keyConverter) {
            return Aggregate<T, K, List<T>, T>(enumerable, keyConverter, a => a);
        }

        /// <summary>
        /// Returns a <see cref="Dictionary{K,T}"/> containing collections of items. Takes in an
        /// enumerable collection of items that are aggregated into lists of V  using the keys provided by
        /// the <paramref name="keyConverter"/> and values by the <paramref name="valueConverter"/> methods.
        /// </summary>
        public static IDictionary<K, List<V>> Aggregate<T, K, V>(
            IEnumerable<T> enumerable,
            Converter<T, K> keyConverter,
            Converter<T, V> valueConverter) {
            return Aggregate<T, K, List<V>, V>(enumerable, keyConverter, valueConverter);
        }

        /// <summary>
        /// Returns a <see cref="Dictionary{K,T}"/> containing collections of items. Takes in an
        /// enumerable collection of items that are aggregated into collections of type C using 
        /// the keys provided by the <paramref name="keyConverter"/> and values provided by the
        /// <paramref name="valueConverter"/> methods.
        /// </summary>
        public static IDictionary<K, C> Aggregate<T, K, C, V>(
            IEnumerable<T> enumerable,
            Converter<T, K> keyConverter,
            Converter<T, V> valueConverter)
            where C : ICollection<V>, new() {
            DefaultDictionary<K, C> output = new DefaultDictionary<K, C>(() => new C());

            foreach (T item in enumerable) {
                output[keyConverter(item)].Add(valueConverter(item));
            }

            return output;
        }
        #endregion

        #region Comparators
        /// <summary>
        /// Compares two lists.  Works like list of required parameters.  Uses the default comparison method on the elements
        /// contained with the list.  Returns -1 if the <paramref name="list1"/> is sorted before the <paramref name="list2"/>,
        /// 1 when the opposite test is true and 0 when they are equal.
        /// </summary>
        public static int CompareLists<T>(IList<T> list1, IList<T> list2) {
            // iterate through the maximum count between the two
            for (int ix = 0, iend = Math.Max(list1.Count, list2.Count); ix < iend; ix++) {
                // if we're at the end on either list, then we're done
                if (ix == list1.Count) {
                    return -1;
                }
                if (ix == list2.Count) {
                    return 1;
                }

                // compare the elements within the list
                int cmp = Comparer<T>.Default.Compare(list1[ix], list2[ix]);

                // see if we are strictly ordered
                if (cmp != 0) {
                    // The comparer's own value is returned, so any negative or positive number may
                    // come back, not only -1 and 1. Callers should test the sign.
                    return cmp;
                }
            }

            return 0;
        }

        /// <summary>
        /// Compares two key/value dictionaries. Returns -1 if the <paramref name="dict1"/> is sorted before the <paramref name="dict2"/>,
        /// 1 when the opposite test is true and 0 when they are equal.
        /// </summary>
        public static int CompareDictionaries<K, V>(IDictionary<K, V> dict1, IDictionary<K, V> dict2) {
            // Dictionaries of different sizes are ordered by count alone, before any key is looked
            // at.
            int cmp = dict1.Count.CompareTo(dict2.Count);
            if (cmp != 0) {
                return cmp;
            }

            foreach (K key in dict1.Keys) {
                // A key of dict1 that is absent from dict2 makes dict1 sort after. The outcome can
                // depend on the order in which dict1 enumerates its keys.
                cmp = dict2.ContainsKey(key) ? 0 : 1;

                if (cmp != 0) {
                    return cmp;
                }

                // Values are compared only when dict1's value implements IComparable<V>. A null
                // value fails this test, and in both cases the pair counts as equal.
                if (dict1[key] is IComparable<V>) {
                    cmp = Comparer<V>.Default.Compare(dict1[key], dict2[key]);

                    if (cmp != 0) {
                        return cmp;
                    }
                }
            }

            return cmp;
        }
        #endregion

        #region Simple Max/Min
        /// <summary>
        /// Executes a simple comparison method to find the largest of the items in the supplied <paramref name="items"/>.
        /// Uses the default item comparator.  Equivelant to Math.Max(params) for primitives.
        /// </summary>
        public static T Max<T>(params T[] items) {
            // Requires at least one item, because an empty array throws here. The strict
            // comparison keeps the earliest of tied items, so Max(3, 7, 7) returns the first 7.
            T max = items[0];
            for (int ix = 1; ix < items.Length; ix++) {
                if (Comparer<T>.Default.Compare(items[ix], max) > 0) {
                    max = items[ix];
                }
            }

            return max;
        }

        /// <summary>
        /// Executes a simple comparison method to find the smallest of the items in the supplied <paramref name="items"/>.
        /// Uses the default item comparator.  Equivelant to Math.Min(params) for primitives.  
        /// </summary>
        public static T Min<T>(params T[] items) {
            // Same rules as Max: the array must not be empty, and the earliest of tied items wins.
            T min = items[0];
            for (int ix = 1; ix < items.Length; ix++) {
                if (Comparer<T>.Default.Compare(items[ix], min) < 0) {
                    min = items[ix];
                }
            }

            return min;
        }
        #endregion

        #region Conversion
        /// <summary>
        /// Converts item from an enumerable that contains lists of other items, into an single
        /// concatenated list of the items.  
        /// </summary>
        public static IList<K> Flatten<T, K>(
            IEnumerable<T> list,
            Converter<T, IList<K>> converter) {
            List<K> output = new List<K>();

            foreach (T chunk in list) {
                // List<T>.AddRange throws on null, so the converter must return a list, even an
                // empty one.
                output.AddRange(converter(chunk));
            }

            return output;
        }

        public static T[] FlattenList<T>(params IList<T>[] chunks) {
            // A params array is null only when the caller passes null explicitly, as opposed to
            // passing no arguments.
            if (chunks == null) {
                throw new ArgumentNullException("chunks");
            }

            // Sums the chunk sizes first so the output array is allocated once. Chunks of 2 and 3
            // items give length 5, and the second chunk lands at index 2. A null chunk fails here.
            T[] output = new T[FoldLeft((s, b) => s + b.Count, 0, chunks)];
            int ix = 0;
            foreach (IList<T> chunk in chunks) {
                chunk.CopyTo(output, ix);
                ix += chunk.Count;
            }

            return output;
        }

        public static T[] ToArray<T>(ICollection<T> collection) {
            return ToArray(collection, a => a);
        }

        public static K[] ToArray<T, K>(ICollection<T> collection, Converter<T, K> converter) {
            // Sized from Count up front. The collection must not change while it is being copied.
            K[] array = new K[collection.Count];
            int ix = 0;
            foreach (T row in collection) {
                array[ix++] = converter(row);
            }

            return array;
        }

        public static void ToArrays<K, V>(IDictionary<K, V> dict, out K[] keys, out V[] values) {
            keys = new K[dict.Count];
            values = new V[dict.Count];

            int ix = 0;
            foreach (KeyValuePair<K, V> kvp in dict) {
                // Both arrays are filled from the same pair, so keys[i] and values[i] always
                // belong together.
                keys[ix] = kvp.Key;
                values[ix] = kvp.Value;
                ix++;
            }
        }

        public static HashSet<K> ToHashSet<T, K>(IEnumerable<T> enumerable, Converter<T, K> converter) {
            return ToHashSet(enumerable, converter, _ => true);
        }

        public static HashSet<K> ToHashSet<T, K>(IEnumerable<T> enumerable, Converter<T, K> converter, Predicate<T> condition) {
            HashSet<K> output = new HashSet<K>();

            foreach (T item in enumerable) {
                if (condition(item)) {
                    // Keys that convert to the same value collapse into one entry.
                    output.Add(converter(item));
                }
            }
            return output;
        }
        #endregion

        #region Fold Left

        /// <summary>
        /// Simple "fold" method for iterating through a collection while maintaining a value through the collection.  Allows implementation
        /// of common algorithms such as "Count" or "Sum" in e.g. other language compatable way.
        /// 
        /// It also allows otherwise stateful collissions to be more easily be managed... consider creating a fold method that accumalates values via
        /// a function such as (val) => { result += val; return result; }.
        /// </summary>
        public static K FoldLeft<T, K>(
            FoldDelegate<K, T> fold,
            K seed,
            IEnumerable<T> collection) {
            // An empty collection returns the seed unchanged. The accumulator is passed first and
            // the item second.
            K output = seed;
            foreach (T item in collection) {
                output = fold(output, item);
            }

            return output;
        }

        /// <summary>
        /// Simple "fold" method for iterating through a collection while maintaining a value through the collection. Allows implementation
        /// of common algorithms such as "Count" or "Sum" in e.g. other language compatable way.
        /// 
        /// It also allows otherwise stateful collissions to be more easily be managed... consider creating a fold method that accumalates values via
        /// a function such as (val) => { result += val; return result; }.
        /// </summary>
        public static K FoldLeft<T, K>(
            FoldDelegate<K, T> fold,
            K seed,
            IEnumerable collection) {
            K output = seed;
            // Each element is cast to T, which throws InvalidCastException for an element of
            // another type.
            foreach (T item in collection) {
                output = fold(output, item);
            }

            return output;
        }

        /// <summary>
        /// Counts items in <paramref name="collection"/> using the predicate method provided <paramref name="predicate"/> as the test.
        /// </summary>
        public static int Count<T>(IEnumerable<T> collection, Predicate<T> predicate) {
            // For [1,2,3,4] with "is even", the fold goes 0, 0, 1, 1, 2.
            return FoldLeft<T, int>((count, val) => count + (predicate(val) ? 1 : 0), 0, collection);
        }

        /// <summary>
        /// Counts items in <paramref name="collection"/> using the predicate method provided <paramref name="predicate"/> as the test.
        /// </summary>
        public static int Count<T>(IEnumerable collection, Predicate<T> predicate) {
            return FoldLeft<T, int>((count, val) => count + (predicate(val) ? 1 : 0), 0, collection);
        }
        #endregion

        #region Sorting and Re-ordering
        /// <summary>
        /// Helper method for sorting a list in-place.
        /// </summary>
        public static void Sort<T, K>(List<T> collection, Converter<T, K> key, bool reverse = false) {
            if (!reverse) {
                // The key is recomputed on every comparison, not cached. List<T>.Sort is not
                // stable, so items with equal keys may change order.
                collection.Sort((a, b) => Comparer<K>.Default.Compare(key(a), key(b)));
            } else {
                // Reversing swaps the arguments rather than negating the result. Negating would
                // misbehave for a comparer that returns int.MinValue.
                collection.Sort((a, b) => Comparer<K>.Default.Compare(key(b), key(a)));
            }
        }

        /// <summary>
        /// Returns the <paramref name="items"/> as an ordered list.
        /// </summary>
        public static IList<T> Sorted<T>(IEnumerable<T> items) {
            List<T> output = new List<T>(items);
            // Sorts a copy, so the input is left alone. Throws InvalidOperationException when T
            // has no default ordering.
            output.Sort();
            return output;
        }

        /// <summary>
        /// Returns the <paramref name="items"/> as an ordered list.
        /// </summary>
        public static IList<T> Sorted<T, K>(IEnumerable<T> items, Converter<T, K> key, bool reverse = false) {
            List<T> output = new List<T>(items);
            Sort(output, key, reverse);
            return output;
        }

        /// <summary>
        /// Returns all elements in the <paramref name="items"/> collection, moving those that match the provided 
        /// <paramref name="predicate"/> test to the back.
        /// </summary>
        public static IEnumerable<T> SortToBack<T>(IEnumerable<T> items, Predicate<T> predicate) {
            // Non-matching items stream out as they are read. Matching ones are buffered and
            // emitted only after the source ends, each group in input order. Enumerating again
            // re-runs the predicate.
            List<T> matched = new List<T>();

            foreach (T item in items) {
                if (predicate(item)) {
                    matched.Add(item);
                } else {
                    yield return item;
                }
            }

            foreach (T item in matched) {
                yield return item;
            }
        }

        /// <summary>
        /// Reverses the elements of the provided <paramref name="items"/> list in place.
        /// </summary>
        public static void Reverse<T>(IList<T> items) {
            // Swaps mirror pairs, Count / 2 of them. With five items, positions 0↔4 and 1↔3 swap
            // and the middle item stays.
            int iend = items.Count / 2;

            for (int ix = 0; ix < iend; ix++) {
                int i2 = items.Count - ix - 1;
                T a = items[i2];
                items[i2] = items[ix];
                items[ix] = a;
            }
        }

        /// <summary>
        /// Shuffles the provided <paramref name="list"/> in place using the Fisher-Yates method.  Provide an optional <paramref name="random"/> 
        /// instance to use a stable shuffle.
        /// </summary>
        public static void Shuffle<T>(IList<T> list, Random random = null) {
            // A seeded Random gives a repeatable order. On .NET Framework a new Random seeds from
            // the clock, so calls made in quick succession without one can produce the same order.
            random = random ?? new Random();
            // Each pass picks from the unshuffled prefix [0, ix) and parks the pick at ix - 1.
            // Random.Next(ix) returns 0 to ix - 1. The loop stops at ix = 2 because a single
            // remaining item has nowhere to go.
            for (int ix = list.Count; ix > 1; ix--) {
                int index = random.Next(ix);
                T item = list[index];
                list[index] = list[ix - 1];
                list[ix - 1] = item;
            }
        }
        #endregion
    }
}
