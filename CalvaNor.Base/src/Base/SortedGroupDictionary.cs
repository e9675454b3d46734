/*
 * Keeps a list of values for each key, with the keys held in a SortedDictionary so that groups are
 * enumerated in ascending key order. The grouping methods create a key's list on first use and
 * append to it, while the dictionary-interface members treat each whole list as the entry's value
 * and can add, replace or remove lists directly. Two properties flatten every group into one new
 * list in key order. Lists handed out are the stored lists, so changing one changes the
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CalvaNor.Base {
    public class SortedGroupDictionary<TKey, TValue> :
        IDictionary<TKey, List<TValue>>, IDictionary, ICollection {
        #region Private Fields

        /// <summary>
        /// Each key maps to its own List; the indexer, TryGetValue and Values expose these stored
        /// lists, not copies.
        /// </summary>
        private readonly SortedDictionary<TKey, List<TValue>> _dict;

        #endregion

        /// <summary>
        /// Uses Comparer&lt;TKey&gt;.Default, so keys must be comparable once a second key is
        /// added. A failure while creating the inner dictionary is rethrown as an Exception naming
        /// TKey and TValue.
        /// </summary>
        public SortedGroupDictionary() {
            try {
                _dict = new SortedDictionary<TKey, List<TValue>>();
            }
            catch (Exception ex) {
                throw new Exception("SortedGroupDictionary<{0}, {1}>.Constructor error: ".FormatWith(new object[] { typeof(TKey).Name, typeof(TValue).Name }), ex);
            }
        }

        ///> 1. Schlüssel soll überprüft werden, ob er in der Gruppierung schon vorhanden ist
        ///> 2. Falls nicht, dann soll eine neue Gruppe angelegt werden
        ///> 3. Übergebenen Wert in der Gruppe speichern
        public void Add(TKey key, TValue value) {
            // For example, Add("x", 1) then Add("x", 2) leaves one group "x" holding [1, 2];
            // adding 1 again appends a second 1, unlike AddIfMissung.
            if (!_dict.ContainsKey(key)) {
                _dict.Add(key, new List<TValue>());
            }
            _dict[key].Add(value);
        }

        public void AddRange(TKey key, IEnumerable<TValue> values) {
            // A null sequence is ignored entirely and creates no group; an empty sequence still
            // creates an empty group when the key was missing.
            if (values != null) {
                if (!_dict.ContainsKey(key)) {
                    _dict.Add(key, new List<TValue>());
                }
                var list = _dict[key];
                foreach (var v in values) {
                    list.Add(v);
                }
            }
        }

        public void AddValueWithKey(TValue value, Func<TValue, TKey> getKeyFromValue) {
            // getKeyFromValue is called once per value, and a null delegate throws
            // NullReferenceException; the rest behaves like Add.
            var key = getKeyFromValue(value);
            Add(key, value);
        }

        public void AddIfMissung(TKey key, TValue value) {
            if (!_dict.ContainsKey(key)) {
                _dict.Add(key, new List<TValue>());
            }
            var list = _dict[key];
            // The duplicate check is List.Contains under default equality for TValue and scans the
            // whole group. For example, adding 5 twice to key "k" leaves [5].
            if (!list.Contains(value)) {
                list.Add(value);
            }
        }

        public List<TValue> AllValues {
            // Builds a new list on every read, joining groups in ascending key order and skipping
            // groups stored as null. For example, after Add("b", 1), Add("a", 2), Add("a", 3) it
            // returns [2, 3, 1].
            get {
                var result = new List<TValue>();
                foreach (var list in _dict.Values) {
                    if (list != null) {
                        result.AddRange(list);
                    }
                }

                return result;
            }
        }

        public List<TValue> Values_Einzelne {
            // Builds the same flattened list as AllValues with the same loop; duplicates within
            // and across groups are kept.
            get {
                var result = new List<TValue>();
                foreach (var list in _dict.Values) {
                    if (list != null) {
                        result.AddRange(list);
                    }
                }

                return result;
            }
        }

        #region 1:1

        #region Public Properties

        public IComparer<TKey> Comparer {
            get { return _dict.Comparer; }
        }

        public int Count {
            get { return _dict.Count; }
        }

        public SortedDictionary<TKey, List<TValue>>.KeyCollection Keys {
            get { return _dict.Keys; }
        }

        /// <summary>
        /// Yields the group lists themselves, in ascending key order.
        /// </summary>
        public SortedDictionary<TKey, List<TValue>>.ValueCollection Values {
            get { return _dict.Values; }
        }

        /// <summary>
        /// Setting replaces a whole group or adds a new key and may store null, which the
        /// flattening properties then skip. Getting an absent key throws KeyNotFoundException.
        /// </summary>
        public List<TValue> this[TKey key] {
            get {
                return _dict[key];
            }
            set {
                _dict[key] = value;
            }
        }

        #endregion

        #region IDictionary<TKey, List<TValue>> Members

        /// <summary>
        /// Unlike Add(TKey, TValue), this overload stores the given list as a new group and throws
        /// ArgumentException when the key already exists, instead of appending.
        /// </summary>
        public void Add(TKey key, List<TValue> value) {
            _dict.Add(key, value);
        }

        public void Clear() {
            _dict.Clear();
        }

        public bool ContainsKey(TKey key) {
            return _dict.ContainsKey(key);
        }

        public bool ContainsValue(List<TValue> value) {
            return _dict.ContainsValue(value);
        }

        /// <summary>
        /// True only when the key exists and its group contains value under default equality; an
        /// absent key returns false without creating a group.
        /// </summary>
        public bool ContainsKeyAndValue(TKey key, TValue value) {
            if (!_dict.ContainsKey(key)) {
                return false;
            }
            else {
                if (!_dict[key].Contains(value)) {
                    return false;
                }
            }
            return true;
        }
        public void CopyTo(KeyValuePair<TKey, List<TValue>>[] array, int index) {
            _dict.CopyTo(array, index);
        }

        public SortedDictionary<TKey, List<TValue>>.Enumerator GetEnumerator() {
            return _dict.GetEnumerator();
        }

        /// <summary>
        /// Removes the key together with its whole group, not a single value.
        /// </summary>
        public bool Remove(TKey key) {
            return _dict.Remove(key);
        }

        public bool TryGetValue(TKey key, out List<TValue> value) {
            return _dict.TryGetValue(key, out value);
        }

        #endregion

        #region Collection Members

        public bool IsReadOnly {
            get { return false; }
        }

        public bool IsFixedSize {
            get { return true; }
        }

        public object SyncRoot {
            get { return ((ICollection)_dict).SyncRoot; }
        }

        public bool IsSynchronized {
            get { return ((ICollection)_dict).IsSynchronized; }
        }

        #endregion

        #region IDictionary<TKey, List<TValue>> Members

        ICollection<TKey> IDictionary<TKey, List<TValue>>.Keys {
            get { return _dict.Keys; }
        }

        ICollection<List<TValue>> IDictionary<TKey, List<TValue>>.Values {
            get { return _dict.Values; }
        }

        /// <summary>
        /// Stores the pair's list as a new group, with the same duplicate-key ArgumentException as
        /// Add(TKey, List&lt;TValue&gt;).
        /// </summary>
        void ICollection<KeyValuePair<TKey, List<TValue>>>.Add(KeyValuePair<TKey, List<TValue>> entry) {
            _dict.Add(entry.Key, entry.Value);
        }

        /// <summary>
        /// List does not override Equals, so pair Contains and Remove match the group list by
        /// reference; a different list with the same items does not match.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, List<TValue>>>.Contains(KeyValuePair<TKey, List<TValue>> entry) {
            return _dict.Contains(entry);
        }

        bool ICollection<KeyValuePair<TKey, List<TValue>>>.Remove(KeyValuePair<TKey, List<TValue>> entry) {
            return ((ICollection<KeyValuePair<TKey, List<TValue>>>)_dict).Remove(entry);
        }

        IEnumerator<KeyValuePair<TKey, List<TValue>>> IEnumerable<KeyValuePair<TKey, List<TValue>>>.GetEnumerator() {
            return (IEnumerator<KeyValuePair<TKey, List<TValue>>>)_dict.GetEnumerator();
        }

        #endregion

        #region IDictionary Members

        IDictionaryEnumerator IDictionary.GetEnumerator() {
            return ((IDictionary)_dict).GetEnumerator();
        }

        /// <summary>
        /// Goes straight to the inner dictionary's non-generic Remove, without this class's
        /// conversion wrapping.
        /// </summary>
        void IDictionary.Remove(object obj) {
            ((IDictionary)_dict).Remove(obj);
        }

        /// <summary>
        /// Unlike the generic indexer, reading an absent key returns null here, and a key that
        /// fails the cast to TKey raises a wrapped Exception.
        /// </summary>
        object IDictionary.this[object key] {
            get {
                TKey readable_key;
                try {
                    readable_key = (TKey)key;
                }
                catch (Exception exc) {
                    throw new Exception("SortedGroupDictionary.get_index error while converting key ({0} [{1}]) in Typ {2}: ".FormatWith(new object[] { key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey) }), exc);
                }
                List<TValue> value;
                return TryGetValue(readable_key, out value) ? value : null;
            }
            set {
                Exception ex1;
                Exception ex2;
                TKey readable_key;
                List<TValue> readable_value;
                // Key and value are converted separately, each failure wrapped with its own
                // message; a null value passes the cast and is stored as a null group.
                try {
                    readable_key = (TKey)key;
                }
                catch (Exception exc) {
                    ex1 = exc;
                    throw new Exception("SortedGroupDictionary.set_index error while converting key ({0} [{1}]) in Typ {2}: ".FormatWith(new object[] { key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey) }), ex1);
                }
                try {
                    readable_value = (List<TValue>)value;
                }
                catch (Exception exc) {
                    ex2 = exc;
                    throw new Exception("SortedGroupDictionary.set_this error while converting value ({0} [{1}]) in Typ {2}: ".FormatWith(new object[] { value.ToNullOrTypeName(), value.ToNullOrString(), typeof(List<TValue>) }), ex2);
                }
                // Goes through the generic indexer, so an existing key has its group replaced and
                // a new key is added.
                this[readable_key] = readable_value;
            }
        }

        /// <summary>
        /// A failed conversion is wrapped twice, first with the key details and then as a Contains
        /// error.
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
                throw new Exception("SortedGroupDictionary-as-IDictionary.Contains error: ", ex);
            }
        }

        /// <summary>
        /// Relies on the inner dictionary's own key and value type checks, which throw
        /// ArgumentException for wrong types or a key that already exists.
        /// </summary>
        void IDictionary.Add(object key, object value) {
            ((IDictionary)_dict).Add(key, value);
        }

        ICollection IDictionary.Keys {
            get { return ((IDictionary)_dict).Keys; }
        }

        ICollection IDictionary.Values {
            get { return ((IDictionary)_dict).Values; }
        }

        #endregion

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index) {
            ((ICollection)_dict).CopyTo(array, index);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return ((IEnumerable)_dict).GetEnumerator();
        }

        #endregion

        #endregion

    }
}
