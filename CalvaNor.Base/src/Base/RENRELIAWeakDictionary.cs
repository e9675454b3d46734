/*
 * Maps keys to values while holding both only weakly, so an entry doesn't keep either object
 * alive. Keys are wrapped in weak key references and values in SCWeakReference instances inside an
 * inner dictionary whose comparer is a WeakKeyComparer built from the caller's comparer. Lookups
 * pass the raw key and leave matching it against stored references to that comparer. Entries whose
 * key or value was collected stay in the inner dictionary, and count toward Count, until
 * RemoveCollectedEntries drops them; enumeration skips them and TryGetValue reports them as
 * missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalvaNor.Base
{
    public sealed class RENRELIAWeakDictionary<TKey, TValue> : RENRELIABaseDictionary<TKey, TValue>
        where TKey : class
        where TValue : class
    {
        /// <summary>
        /// Keyed by object so it can hold the stored weak key references and still be searched with
        /// raw keys.
        /// </summary>
        private Dictionary<object, SCWeakReference<TValue>> dictionary;
        private WeakKeyComparer<TKey> comparer;

        public RENRELIAWeakDictionary()
            : this(0, null) { }

        public RENRELIAWeakDictionary(int capacity)
            : this(capacity, null) { }

        public RENRELIAWeakDictionary(IEqualityComparer<TKey> comparer)
            : this(0, comparer) { }

        public RENRELIAWeakDictionary(int capacity, IEqualityComparer<TKey> comparer)
        {
            this.comparer = new WeakKeyComparer<TKey>(comparer);
            this.dictionary = new Dictionary<object, SCWeakReference<TValue>>(capacity, this.comparer);
        }

        public override int Count
        {
            get { return this.dictionary.Count; }
        }

        public override void Add(TKey key, TValue value)
        {
            // Only null keys are rejected; a null value is stored as the shared WeakNullReference,
            // which always reports alive.
            if (key == null) throw new ArgumentNullException("key");
            SCWeakReference<TKey> keyRef = new WeakKeyReference<TKey>(key, this.comparer);
            SCWeakReference<TValue> valueRef = SCWeakReference<TValue>.Create(value);
            // Like any Dictionary.Add, this throws when the comparer finds the key already
            // present.
            this.dictionary.Add(keyRef, valueRef);
        }

        public override bool ContainsKey(TKey key)
        {
            return this.dictionary.ContainsKey(key);
        }

        public override bool Remove(TKey key)
        {
            return this.dictionary.Remove(key);
        }

        public override bool TryGetValue(TKey key, out TValue value)
        {
            SCWeakReference<TValue> valueRef;
            if (this.dictionary.TryGetValue(key, out valueRef))
            {
                // Target is read before IsAlive so the local holds the value strongly. A value
                // collected before the read returns false with null, while a stored null value
                // returns true because its reference always reports alive.
                value = valueRef.Target;
                return valueRef.IsAlive;
            }

            value = default(TValue);
            return false;
        }

        protected override void SetValue(TKey key, TValue value)
        {
            SCWeakReference<TKey> keyRef = new WeakKeyReference<TKey>(key, this.comparer);
            // Indexer assignment replaces an existing entry instead of throwing as Add does.
            this.dictionary[keyRef] = SCWeakReference<TValue>.Create(value);
        }

        public override void Clear()
        {
            this.dictionary.Clear();
        }

        public override IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (KeyValuePair<object, SCWeakReference<TValue>> pair in this.dictionary)
            {
                SCWeakReference<TKey> keyRef = (SCWeakReference<TKey>)pair.Key;
                SCWeakReference<TValue> valueRef = pair.Value;

                // Both targets are copied into locals before the IsAlive check, so neither can be
                // collected between the check and the yield.
                TKey key = keyRef.Target;
                TValue value = valueRef.Target;
                if (keyRef.IsAlive && valueRef.IsAlive)
                {
                    yield return new KeyValuePair<TKey, TValue>(key, value);
                }
            }
        }

        public void RemoveCollectedEntries()
        {
            List<object> toRemove = null;
            // Dead entries are gathered first because removing from a Dictionary while enumerating
            // it throws; the list is allocated only once a dead entry is found.
            foreach (KeyValuePair<object, SCWeakReference<TValue>> pair in this.dictionary)
            {
                SCWeakReference<TKey> keyRef = (SCWeakReference<TKey>)pair.Key;
                SCWeakReference<TValue> valueRef = pair.Value;

                if (!keyRef.IsAlive || !valueRef.IsAlive)
                {
                    if (toRemove == null)
                    {
                        toRemove = new List<object>();
                    }
                    toRemove.Add(keyRef);
                }
            }
            if (toRemove != null)
            {
                foreach (object key in toRemove)
                {
                    this.dictionary.Remove(key);
                }
            }
        }
    }
}
