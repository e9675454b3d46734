using System;
using System.Collections.Generic;

namespace CalvaNor.Base
{
    /// <summary>
    /// Base of the dictionaries whose storage is kept by the subclass (RENRELIAWeakDictionary):
    /// the subclass gives the core operations, the indexer is built on them.
    /// </summary>
    public abstract class RENRELIABaseDictionary<TKey, TValue>
    {
        public abstract int Count { get; }
        public abstract void Clear();
        public abstract void Add(TKey key, TValue value);
        public abstract bool ContainsKey(TKey key);
        public abstract bool Remove(TKey key);
        public abstract bool TryGetValue(TKey key, out TValue value);
        public abstract IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator();
        protected abstract void SetValue(TKey key, TValue value);

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (!this.TryGetValue(key, out value)) throw new KeyNotFoundException();
                return value;
            }
            set { this.SetValue(key, value); }
        }
    }
}
