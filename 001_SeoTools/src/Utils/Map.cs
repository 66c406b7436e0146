/*
 * Keeps a two-way lookup between two key types over a pair of dictionaries that Add fills
 * together. Forward reads from T1 to T2, and Reverse reads from T2 to T1.
 */
using System;
using System.Collections.Generic;

namespace SeoTools.Utils
{
    public class Map<T1, T2>
    {
        public Indexer<T1, T2> Forward { get; }
        public Indexer<T2, T1> Reverse { get; }

        private readonly Dictionary<T1, T2> _forward = new Dictionary<T1, T2>();
        private readonly Dictionary<T2, T1> _reverse = new Dictionary<T2, T1>();

        public Map()
        {
            Forward = new Indexer<T1, T2>(_forward);
            Reverse = new Indexer<T2, T1>(_reverse);
        }

        protected Map(Map<T1, T2> source)
        {
            Forward = source.Forward;
            Reverse = source.Reverse;
        }

        /// <summary>
        /// Each pair goes into both dictionaries, so a T1 or T2 that is already present makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public void Add(T1 t1, T2 t2)
        {
            _forward.Add(t1, t2);
            _reverse.Add(t2, t1);
        }
    }

    public static class MapExtensions
    {
        /// <summary>
        /// Uses each item itself as the T1 key. For example, ["a","bb"] with s =&gt; s.Length gives
        /// Forward["bb"] == 2 and Reverse[2] == "bb".
        /// </summary>
        public static Map<T1, T2> ToMap<T1, T2>(this IEnumerable<T1> source, Func<T1, T2> selector)
        {
            return source.ToMap(item => item, selector);
        }

        public static Map<T1, T2> ToMap<TSource, T1, T2>(this IEnumerable<TSource> source, Func<TSource, T1> reverseSelector, Func<TSource, T2> forwardSelector)
        {
            var map = new Map<T1, T2>();

            foreach (var item in source)
            {
                map.Add(reverseSelector(item), forwardSelector(item));
            }

            return map;
        }
    }

    /// <summary>
    /// Wraps a dictionary for reading and writing by key; enumerating it yields only the values.
    /// </summary>
    public class Indexer<T1, T2> : IEnumerable<T2>
    {
        private readonly Dictionary<T1, T2> _dictionary;

        public Indexer(Dictionary<T1, T2> dictionary)
        {
            _dictionary = dictionary;
        }

        public T2 this[T1 index]
        {
            get => _dictionary[index];
            set => _dictionary[index] = value;
        }

        public IEnumerator<T2> GetEnumerator()
        {
            return _dictionary.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
