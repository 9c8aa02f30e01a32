using System;
using System.Collections.Generic;

namespace FrescoService.Utility
{
    /// <summary>
    /// A dictionary whose indexer, on a missing key, makes the value (from the key, or without it,
    /// or default(V)), stores it and returns it.
    /// </summary>
    public class DefaultDictionary<K, V> : Dictionary<K, V>
    {
        private readonly Func<K, V> _factory;

        public DefaultDictionary() : this(_ => default(V))
        {
        }

        public DefaultDictionary(Func<V> factory) : this(_ => factory())
        {
        }

        public DefaultDictionary(Func<K, V> factory)
        {
            _factory = factory;
        }

        public new V this[K key]
        {
            get
            {
                if (!TryGetValue(key, out var value))
                {
                    value = _factory(key);
                    base[key] = value;
                }

                return value;
            }
            set => base[key] = value;
        }
    }

    /// <summary>
    /// One step of a fold: the accumulator and the next item give the next accumulator.
    /// </summary>
    public delegate K FoldDelegate<K, T>(K accumulator, T item);
}
