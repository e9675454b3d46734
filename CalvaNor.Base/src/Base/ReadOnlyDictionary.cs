/*
 * Wraps a private copy of a caller's dictionary and exposes it through the generic and non-generic
 * dictionary interfaces for lookup and enumeration only. Each constructor copies the entries into
 * its own Dictionary, so later changes to the source are not seen, while values that are objects
 * are shared, not cloned. Every read forwards to that copy, and every member that would add,
 * replace, remove or clear throws NotSupportedException. The object-keyed IDictionary members
 * first cast the key to TKey and wrap a failed cast in an Exception that describes the key and the
 * target type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace CalvaNor.Base {

    /// <summary>
    /// ReadOnly Dictionary, welches von außen nicht mehr verändert weden kann.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("ReadOnlyDictionary`2 (Count = {Count})")]
    [ComVisible(false)]
    public class ReadOnlyDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary, IDeserializationCallback, ICollection {
        #region Private Fields
        /// <summary>
        /// Private copy, filled once by a constructor; no member of this class writes entries into
        /// it afterwards.
        /// </summary>
        private readonly Dictionary<TKey, TValue> _dict;
        #endregion

        #region Public Constructors
        /// <summary>
        /// A null source throws ArgumentNullException. The copy uses the default equality comparer
        /// for TKey, not the comparer of the source dictionary, so a case-insensitive source
        /// becomes case-sensitive here.
        /// </summary>
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary) {
            _dict = new Dictionary<TKey, TValue>(dictionary);
        }

        /// <summary>
        /// Use this overload to keep custom key matching. Keys that collide under the given
        /// comparer, such as "a" and "A" under StringComparer.OrdinalIgnoreCase, make the copy
        /// throw ArgumentException.
        /// </summary>
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer) {
            _dict = new Dictionary<TKey, TValue>(dictionary, comparer);
        }

        #endregion

        #region Private Constructors

        private ReadOnlyDictionary() {
            _dict = new Dictionary<TKey, TValue>();
        }

        #endregion

        #region Public Properties

        public IEqualityComparer<TKey> Comparer {
            get { return _dict.Comparer; }
        }

        public int Count {
            get { return _dict.Count; }
        }

        /// <summary>
        /// Returns the inner dictionary's live key view, not a snapshot; its own add and remove
        /// members are not supported, so it cannot change the copy.
        /// </summary>
        public Dictionary<TKey, TValue>.KeyCollection Keys {
            get { return _dict.Keys; }
        }

        public Dictionary<TKey, TValue>.ValueCollection Values {
            get { return _dict.Values; }
        }

        /// <summary>
        /// Reading an absent key throws KeyNotFoundException from the inner dictionary, unlike the
        /// object-keyed indexer further down.
        /// </summary>
        public TValue this[TKey key] {
            get {
                return _dict[key];
            }
            set {
                throw new NotSupportedException("RENRELIAReadOnlyDictionary.set_Index: As this dictionary is readonly, this set method is not supported."); ;
            }
        }

        public bool ContainsKey(TKey key) {
            return _dict.ContainsKey(key);
        }

        public bool ContainsValue(TValue value) {
            return _dict.ContainsValue(value);
        }

        /// <summary>
        /// A pair counts only when the key is present and its stored value equals the given value
        /// under default equality for TValue.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> kvp) {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Contains(kvp);
        }

        /// <summary>
        /// Returns the inner struct enumerator directly, so foreach over this type needs no boxing.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "WRONG!")]
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() {
            return _dict.GetEnumerator();
        }

        /// <summary>
        /// Dictionary restores its entries in its own OnDeserialization, so the callback has to
        /// reach the inner copy for a deserialized wrapper to hold its data.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "WRONG!")]
        public virtual void OnDeserialization(object sender) {
            _dict.OnDeserialization(sender);
        }

        /// <summary>
        /// Use this when the key may be absent: it returns false and sets value to default(TValue)
        /// instead of throwing.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value) {
            return _dict.TryGetValue(key, out value);
        }

        #endregion

        #region Collection Members

        /// <summary>
        /// Pairs are written starting at index start; a null array, a negative start or too little
        /// room makes the inner collection throw.
        /// </summary>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int start) {
            ((ICollection<KeyValuePair<TKey, TValue>>)_dict).CopyTo(array, start);
        }

        /// <summary>
        /// Constant true, so callers that check IsReadOnly before writing will leave the throwing
        /// mutators alone.
        /// </summary>
        public bool IsReadOnly {
            get { return true; }
        }

        #endregion

        #region IDictionary<TKey, TValue> Members

        /// <summary>
        /// These explicit views hand out the same inner key and value collections as the public
        /// properties, typed as ICollection.
        /// </summary>
        ICollection<TKey> IDictionary<TKey, TValue>.Keys {
            get { return ((IDictionary<TKey, TValue>)_dict).Keys; }
        }

        ICollection<TValue> IDictionary<TKey, TValue>.Values {
            get { return ((IDictionary<TKey, TValue>)_dict).Values; }
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)_dict).GetEnumerator();
        }

        public object SyncRoot {
            get { return ((ICollection)_dict).SyncRoot; }
        }

        /// <summary>
        /// Reports the inner Dictionary's value, which is false; the wrapper adds no locking of its
        /// own.
        /// </summary>
        public bool IsSynchronized {
            get { return ((ICollection)_dict).IsSynchronized; }
        }

        #endregion

        #region IDictionary Members

        /// <summary>
        /// Errors are wrapped in two layers: a failed cast becomes an Exception naming the key, its
        /// type and TKey, and that or any other failure, such as ContainsKey rejecting a null key,
        /// is wrapped again as a Contains error. Callers must read InnerException to find the
        /// cause.
        /// </summary>
        bool IDictionary.Contains(object key) {
            try {
                TKey readable_key;
                try {
                    readable_key = (TKey)key;
                }
                catch (Exception exc) {
                    throw new Exception("Error while converting key ({0} [{1}]) in Typ {2}: ".FormatWith(new object[] { key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey) }), exc);
                }
                return ContainsKey(readable_key);
            }
            catch (Exception ex) {
                throw new Exception("ReadOnlyDictionary-as-IDictionary.Contains error: ", ex);
            }
        }

        IDictionaryEnumerator IDictionary.GetEnumerator() {
            return ((IDictionary)_dict).GetEnumerator();
        }

        /// <summary>
        /// An absent key returns null; a key of the wrong type throws a wrapped Exception.
        /// </summary>
        object IDictionary.this[object key] {
            get {
                TKey readable_key;
                try {
                    readable_key = (TKey)key;
                }
                catch (Exception exc) {
                    throw new Exception("Error while converting key ({0} [{1}]) in Typ {2}: ".FormatWith(new object[] { key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey) }), exc);
                }
                TValue value;
                // Null is returned both for an absent key and for a key whose stored value is
                // null, so the two cannot be told apart here; a value-type TValue is boxed.
                return TryGetValue(readable_key, out value) ? (object)value : null;
            }
            set {
                throw new NotSupportedException("ReadOnlyDictionary-as-IDictionary.set_Index: As this dictionary is readonly, this set method is not supported.");
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        ICollection IDictionary.Keys {
            get { return ((IDictionary)_dict).Keys; }
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        ICollection IDictionary.Values {
            get { return ((IDictionary)_dict).Values; }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return ((IEnumerable)_dict).GetEnumerator();
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// The inner non-generic CopyTo accepts a KeyValuePair array, a DictionaryEntry array or an
        /// object array and throws for other element types.
        /// </summary>
        void ICollection.CopyTo(Array array, int start) {
            ((ICollection)_dict).CopyTo(array, start);
        }

        #endregion

        #region IDictionary Members


        void IDictionary.Add(object key, object value) {
            throw new NotSupportedException("ReadOnlyDictionary.Add: As this dictionary is readonly, this set method is not supported.");
        }

        /// <summary>
        /// True together with IsReadOnly, so non-generic callers learn that neither adding nor
        /// removing is allowed.
        /// </summary>
        public bool IsFixedSize {
            get { return true; }
        }

        void IDictionary.Remove(object key) {
            throw new NotSupportedException("ReadOnlyDictionary.Remove: As this dictionary is readonly, this set method is not supported."); ;
        }

        #endregion

        #region IDictionary<TKey,TValue> Members


        public void Add(TKey key, TValue value) {
            throw new NotSupportedException("ReadOnlyDictionary.Add: As this dictionary is readonly, this set method is not supported.");
        }

        /// <summary>
        /// Routes through Add(TKey, TValue), so the pair form throws the same
        /// NotSupportedException.
        /// </summary>
        public void Add(KeyValuePair<TKey, TValue> kvp) {
            Add(kvp.Key, kvp.Value);
        }

        public bool Remove(TKey key) {
            throw new NotSupportedException("ReadOnlyDictionary.Remove: As this dictionary is readonly, this set method is not supported.");
        }

        /// <summary>
        /// Routes through Remove(TKey), which throws, so the pair form never removes anything.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> kvp) {
            return Remove(kvp.Key);
        }

        public void Clear() {
            throw new NotSupportedException("ReadOnlyDictionary.Clear: As this dictionary is readonly, this set method is not supported.");
        }


        #endregion
    }
}
