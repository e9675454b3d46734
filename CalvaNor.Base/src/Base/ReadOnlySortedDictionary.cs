/*
 * Holds a sorted copy of a caller's dictionary and offers read-only access through the generic and
 * non-generic dictionary interfaces. The constructors copy the entries into a private
 * SortedDictionary, so keys, values and every enumeration come out in ascending key order under
 * the chosen comparer, and later changes to the source are not reflected. Reads forward to that
 * copy, while every add, set, remove or clear path throws NotSupportedException. Object-keyed
 * IDictionary lookups cast the key to TKey first and wrap a failed cast in an Exception that
 * describes the key and TKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace CalvaNor.Base {
    /// <summary>
    /// ReadOnly Dictionary, welches von außen nicht mehr verändert weden kann.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("ReadOnlySortedDictionary`2 (Count = {Count})")]
    public class ReadOnlySortedDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary {
        #region Private Fields

        /// <summary>
        /// Sorted private copy; its comparer decides both the order of enumeration and which keys
        /// count as the same key.
        /// </summary>
        private readonly SortedDictionary<TKey, TValue> _dict;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Sorts with Comparer&lt;TKey&gt;.Default, so TKey must be comparable or the copy throws
        /// once two keys are compared. For example, string keys "b", "a", "c" enumerate as "a",
        /// "b", "c". A null source throws ArgumentNullException.
        /// </summary>
        public ReadOnlySortedDictionary(IDictionary<TKey, TValue> dictionary) {
            _dict = new SortedDictionary<TKey, TValue>(dictionary);
        }

        /// <summary>
        /// A null comparer falls back to Comparer&lt;TKey&gt;.Default. A comparer that reports two
        /// source keys as equal, such as a case-insensitive one given "a" and "A", makes the copy
        /// throw ArgumentException, since each key is held once.
        /// </summary>
        public ReadOnlySortedDictionary(IDictionary<TKey, TValue> dictionary, IComparer<TKey> comparer) {
            _dict = new SortedDictionary<TKey, TValue>(dictionary, comparer);
        }

        #endregion

        #region Private Constructors

        private ReadOnlySortedDictionary() {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the comparer actually in use, which is Comparer&lt;TKey&gt;.Default when none
        /// was given.
        /// </summary>
        public IComparer<TKey> Comparer {
            get { return _dict.Comparer; }
        }

        public int Count {
            get { return _dict.Count; }
        }

        /// <summary>
        /// Live key view of the inner sorted dictionary in ascending order; changes through its own
        /// collection members are not supported.
        /// </summary>
        public SortedDictionary<TKey, TValue>.KeyCollection Keys {
            get { return _dict.Keys; }
        }

        public SortedDictionary<TKey, TValue>.ValueCollection Values {
            get { return _dict.Values; }
        }

        /// <summary>
        /// Reading an absent key throws KeyNotFoundException; the object-keyed IDictionary indexer
        /// returns null instead. Lookup walks the inner balanced tree, so it costs O(log n).
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "value")]
        public TValue this[TKey key] {
            get {
                return _dict[key];
            }
            set {
                throw new NotSupportedException("ReadOnlySortedDictionary.set_Index: As this dictionary is readonly, this set method is not supported."); ;
            }
        }

        /// <summary>
        /// Each public mutator throws before touching the copy, so the entries fixed at
        /// construction stay as they are.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "WRONG!")]
        public void Add(TKey key, TValue value) {
            throw new NotSupportedException("ReadOnlySortedDictionary.Add: As this dictionary is readonly, this set method is not supported.");
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "WRONG!")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "WRONG!")]
        public void Clear() {
            throw new NotSupportedException("ReadOnlySortedDictionary.Clear: As this dictionary is readonly, this set method is not supported.");
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "WRONG!")]
        public bool ContainsKey(TKey key) {
            return _dict.ContainsKey(key);
        }

        /// <summary>
        /// Has to walk every entry, unlike ContainsKey, which searches the sorted keys.
        /// </summary>
        public bool ContainsValue(TValue value) {
            return _dict.ContainsValue(value);
        }

        /// <summary>
        /// Writes the pairs in ascending key order starting at index; a null array, a negative
        /// index or too little room makes the inner dictionary throw.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "WRONG")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "WRONG!")]
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int index) {
            _dict.CopyTo(array, index);
        }

        /// <summary>
        /// Returns the inner struct enumerator, so foreach on this type walks keys in sorted order
        /// without boxing.
        /// </summary>
        public SortedDictionary<TKey, TValue>.Enumerator GetEnumerator() {
            return _dict.GetEnumerator();
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "WRONG!")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "WRONG!")]
        public bool Remove(TKey key) {
            throw new NotSupportedException("ReadOnlySortedDictionary.Remove: As this dictionary is readonly, this set method is not supported."); ;
        }

        /// <summary>
        /// Returns false with value set to default(TValue) for an absent key, rather than throwing
        /// like the indexer.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value) {
            return _dict.TryGetValue(key, out value);
        }

        #endregion

        #region Collection Members

        /// <summary>
        /// IsReadOnly and IsFixedSize are both constant true, matching the mutators that throw.
        /// </summary>
        public bool IsReadOnly {
            get { return true; }
        }

        public bool IsFixedSize {
            get { return true; }
        }

        /// <summary>
        /// SyncRoot and IsSynchronized come from the inner dictionary; the wrapper itself takes no
        /// locks.
        /// </summary>
        public object SyncRoot {
            get { return ((ICollection)_dict).SyncRoot; }
        }

        public bool IsSynchronized {
            get { return ((ICollection)_dict).IsSynchronized; }
        }

        #endregion

        #region IDictionary<TKey, TValue> Members

        /// <summary>
        /// These interface views return the same sorted key and value collections as the public
        /// properties.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "WRONG!")]
        ICollection<TKey> IDictionary<TKey, TValue>.Keys {
            get { return _dict.Keys; }
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "WRONG!")]
        ICollection<TValue> IDictionary<TKey, TValue>.Values {
            get { return _dict.Values; }
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "WRONG!")]
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> entry) {
            throw new NotSupportedException("ReadOnlySortedDictionary-as-ICollection<KeyValuePair<TKey,TValue>>.Add: As this dictionary is readonly, this set method is not supported.");
        }

        /// <summary>
        /// The key is found with the comparer, then the stored value is compared with the given one
        /// under default equality for TValue; both must match.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "WRONG!")]
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> entry) {
            return _dict.Contains(entry);
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "WRONG!")]
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> entry) {
            throw new NotSupportedException("ReadOnlySortedDictionary-as-ICollection<KeyValuePair<TKey,TValue>>.Remove: As this dictionary is readonly, this set method is not supported."); ;
        }

        /// <summary>
        /// Casting the struct enumerator to the interface boxes it; the boxed enumerator still runs
        /// in key order.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "WRONG!")]
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() {
            return (IEnumerator<KeyValuePair<TKey, TValue>>)_dict.GetEnumerator();
        }

        #endregion

        #region IDictionary Members

        /// <summary>
        /// Non-generic enumeration yields DictionaryEntry items in ascending key order.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1023:IndexersShouldNotBeMultidimensional", MessageId = "1#", Justification = "WRONG!")]
        IDictionaryEnumerator IDictionary.GetEnumerator() {
            return ((IDictionary)_dict).GetEnumerator();
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "WRONG!")]
        void IDictionary.Remove(object obj) {
            throw new NotSupportedException("ReadOnlySortedDictionary-as-IDictionary.Remove: As this dictionary is readonly, this set method is not supported."); ;
        }

        /// <summary>
        /// A key of the wrong type throws a wrapped Exception; an absent key returns null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1023:IndexersShouldNotBeMultidimensional")]
        object IDictionary.this[object key] {
            get {
                TKey readable_key;
                try {
                    // With a value-type TKey, a null key fails here as well and is wrapped like
                    // any failed conversion. With a reference-type TKey, a null key passes the
                    // cast and TryGetValue then throws ArgumentNullException, which is not
                    // wrapped.
                    readable_key = (TKey)key;
                }
                catch (Exception exc) {
                    throw new Exception("Error while converting key ({0} [{1}]) in Typ {2}: ".FormatWith(new object[] { key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey) }), exc);
                }
                TValue value;
                // Null comes back both for an absent key and for a key whose stored value is null;
                // a value-type TValue is boxed.
                return TryGetValue(readable_key, out value) ? (object)value : null;
            }
            set {
                throw new NotSupportedException("ReadOnlySortedDictionary-as-IDictionary.set_Index: As this dictionary is readonly, this set method is not supported."); ;
            }
        }

        /// <summary>
        /// A failed conversion ends up wrapped twice, inside the outer Contains error; failures
        /// from ContainsKey, such as a null key, get only the outer wrapper.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [SuppressMessage("Microsoft.Design", "CA1023:IndexersShouldNotBeMultidimensional", MessageId = "0#", Justification = "WRONG!")]
        [SuppressMessage("Microsoft.Design", "CA1043:UseIntegralOrStringArgumentForIndexers", MessageId = "0#", Justification = "WRONG!")]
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
                throw new Exception("ReadOnlySortedDictionary-as-IDictionary.Contains error: ", ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1023:IndexersShouldNotBeMultidimensional", MessageId = "0#", Justification = "WRONG!")]
        void IDictionary.Add(object key, object value) {
            throw new NotSupportedException("ReadOnlySortedDictionary-as-IDictionary.Add: As this dictionary is readonly, this set method is not supported."); ;
        }

        /// <summary>
        /// Non-generic Keys and Values are the inner dictionary's own collections seen through
        /// ICollection, still in key order.
        /// </summary>
        ICollection IDictionary.Keys {
            get { return ((IDictionary)_dict).Keys; }
        }

        ICollection IDictionary.Values {
            get { return ((IDictionary)_dict).Values; }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// The inner dictionary checks the array's rank, bounds and element type and throws when
        /// they do not fit.
        /// </summary>
        void ICollection.CopyTo(Array array, int index) {
            ((ICollection)_dict).CopyTo(array, index);
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Plain IEnumerable enumeration also runs in ascending key order.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() {
            return ((IEnumerable)_dict).GetEnumerator();
        }

        #endregion

    }
}
