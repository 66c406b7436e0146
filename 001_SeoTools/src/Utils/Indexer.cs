using System;
using System.Collections;
using System.Collections.Generic;

namespace SeoTools.Utils
{
    public static class MapExtensions
    {
        public static Map<T1, T2> ToMap<T1, T2>(this IEnumerable<T1> source, Func<T1, T2> selector)
        {
            // Each element serves as its own first value; the selector gives only the second.
            return source.ToMap<T1, T1, T2>(t => t, selector);
        }
        public static Map<T1, T2> ToMap<TSource, T1, T2>(this IEnumerable<TSource> source, Func<TSource, T1> reverseSelector, Func<TSource, T2> forwardSelector)
        {
            var result = new Map<T1, T2>();
            foreach (var i in source)
                result.Add(reverseSelector(i), forwardSelector(i));
            return result;
        }
    }

    public class Indexer<T1, T2> : IEnumerable<T2>
    {
        /// <summary>
        /// Holds the caller's dictionary itself, so writes through the indexer show up there, and
        /// later changes to it show up here.
        /// </summary>
        private readonly Dictionary<T1, T2> _dictionary;

        public Indexer(Dictionary<T1, T2> dictionary)
        {
            _dictionary = dictionary;
        }

        public T2 this[T1 index]
        {
            get
            {
                // A missing key throws KeyNotFoundException.
                return _dictionary[index];
            }
            set
            {
                _dictionary[index] = value;
            }
        }

        public IEnumerator<T2> GetEnumerator()
        {
            return _dictionary.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
