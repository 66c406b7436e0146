using System.Collections;
using System.Collections.Generic;

namespace SeoTools.Utils.Linq
{
    /// <summary>
    /// Lets LINQ run over an old collection that only enumerates objects (a regex GroupCollection,
    /// an HTML node collection), with its items typed as T.
    /// </summary>
    public class LinqWrapper<T> : IEnumerable<T>
    {
        readonly IEnumerable _items;

        public LinqWrapper(IEnumerable items)
        {
            _items = items;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (T item in _items)
                yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
