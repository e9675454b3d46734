using System;
using System.Collections;
using System.Collections.Generic;

namespace CalvaNor.Base
{
    /// <summary>
    /// Base of the dictionaries whose storage is kept by the subclass (RENRELIAWeakDictionary):
    /// the subclass gives the core operations, the IDictionary members are built on them.
    /// </summary>
    public abstract class RENRELIABaseDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        public abstract int Count { get; }
        public abstract void Clear();
        public abstract void Add(TKey key, TValue value);
        public abstract bool ContainsKey(TKey key);
        public abstract bool Remove(TKey key);
        public abstract bool TryGetValue(TKey key, out TValue value);
        public abstract IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator();
        protected abstract void SetValue(TKey key, TValue value);

        public bool IsReadOnly
        {
            get { return false; }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                List<TKey> keys = new List<TKey>();
                foreach (KeyValuePair<TKey, TValue> pair in this) keys.Add(pair.Key);
                return keys;
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                List<TValue> values = new List<TValue>();
                foreach (KeyValuePair<TKey, TValue> pair in this) values.Add(pair.Value);
                return values;
            }
        }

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

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            this.Add(item.Key, item.Value);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            return this.TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            foreach (KeyValuePair<TKey, TValue> pair in this) array[arrayIndex++] = pair;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return this.Contains(item) && this.Remove(item.Key);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
