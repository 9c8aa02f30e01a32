using System.Collections;
using System.Collections.Generic;

namespace FrescoService.Utility
{
    public class DictionaryEnumerator<TKey, TValue> : IDictionaryEnumerator
    {
        private readonly IEnumerator<KeyValuePair<TKey, TValue>> _enumerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="DictionaryEnumerator&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        /// <param name="enumerator">The enumerator.</param>
        public DictionaryEnumerator(IEnumerator<KeyValuePair<TKey, TValue>> enumerator)
        {
            // The wrapped enumerator is shared, not copied, so moving either one advances both.
            _enumerator = enumerator;
        }

        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>
        /// The current.
        /// </value>
        public object Current
        {
            // Current returns the boxed DictionaryEntry, the same value as Entry.
            get { return Entry; }
        }

        /// <summary>
        /// Gets both the key and the value of the current dictionary entry.
        /// </summary>
        /// <value>
        /// The entry.
        /// </value>
        public DictionaryEntry Entry
        {
            // The key and value are read again from the wrapped enumerator, so Entry reflects its
            // current position. Reading it before MoveNext follows the wrapped enumerator's own
            // behaviour.
            get { return new DictionaryEntry(Key, Value); }
        }

        /// <summary>
        /// Gets the key of the current dictionary entry.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public object Key
        {
            get { return _enumerator.Current.Key; }
        }

        /// <summary>
        /// Gets the value of the current dictionary entry.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public object Value
        {
            get { return _enumerator.Current.Value; }
        }

        /// <summary>
        /// Moves the next.
        /// </summary>
        public bool MoveNext()
        {
            return _enumerator.MoveNext();
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            // Reset is passed straight through. Whether it is supported depends on the wrapped
            // enumerator, and some enumerators throw here.
            _enumerator.Reset();
        }
    }
}
