using System.Collections.Generic;

namespace SeoTools.Utils
{
    /// <summary>
    /// Two-way map. Both sides must stay unique, or Dictionary.Add throws ArgumentException.
    /// </summary>
    public class Map<T1, T2>
    {
        public Indexer<T1, T2> Forward { get; }
        public Indexer<T2, T1> Reverse { get; }

        #region private

        private readonly Dictionary<T1, T2> _forward = new Dictionary<T1, T2>();
        private readonly Dictionary<T2, T1> _reverse = new Dictionary<T2, T1>();

        public Map()
        {
            Forward = new Indexer<T1, T2>(_forward);
            Reverse = new Indexer<T2, T1>(_reverse);
        }

        protected Map(Map<T1, T2> copy)
        {
            Forward = copy.Forward;
            Reverse = copy.Reverse;
        }

        #endregion

        /// <summary>
        /// Null for either value throws ArgumentNullException.
        /// </summary>
        public void Add(T1 t1, T2 t2)
        {
            _forward.Add(t1, t2);
            _reverse.Add(t2, t1);
        }
    }
}
