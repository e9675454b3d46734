/*
 * Stores values under a pair of keys as an outer dictionary keyed by TKey1 whose values are inner
 * dictionaries keyed by TKey2, and enumerates all pairs as Triple items. Every read, write and
 * enumerator step locks the shared _lock object, and keys pass through
 * MultipleDictionary_ComparerHelper.GetKey before any lookup. Each write through the indexer or
 * Remove calls ElementListChanged, which drops the cached count and marks every enumerator handed
 * out by GetEnumerator as invalid, so a later MoveNext or Current on one of them throws. Public
 * members wrap any exception in a plain Exception whose message names the member, with the
 * original as InnerException.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Linq;

namespace CalvaNor.Base
{
    /// <summary>
    /// The debugger shows the element count by reading the cached Count property.
    /// </summary>
    [DebuggerDisplay("DoubleDictionary`3 (Count = {Count})")]
    public class DoubleDictionary<TKey1, TKey2, TValue> : IEnumerable<Triple<TKey1, TKey2, TValue>>
    {
        #region Fields
        /// <summary>
        /// Outer dictionary built with _comparer1; each inner dictionary is created in the indexer
        /// setter with _comparer2.
        /// </summary>
        protected readonly Dictionary<TKey1, Dictionary<TKey2, TValue>> _dictData;
        protected readonly IEqualityComparer<TKey1> _comparer1;
        protected readonly IEqualityComparer<TKey2> _comparer2;
        /// <summary>
        /// Enumerators returned by GetEnumerator, kept so ElementListChanged can invalidate them;
        /// Dispose removes an enumerator from this list.
        /// </summary>
        private readonly List<DoubleEnumerator> _enumerators = new List<DoubleEnumerator>();
        /// <summary>
        /// Guards _dictData, _count, _enumerators and the state of every DoubleEnumerator, which
        /// lock on this same object.
        /// </summary>
        protected readonly object _lock = new object();
        /// <summary>
        /// Cached total of all pairs; null means it must be recomputed by Count.
        /// </summary>
        private int? _count = null;

        /// <summary>
        /// null key and value for Dictionary which doesn´t allow null key or value
        /// </summary>
        public static readonly TKey1 NULL_KEY_1 = default(TKey1);

        /// <summary>
        /// null key and value for Dictionary which doesn´t allow null key or value
        /// </summary>
        public static readonly TKey2 NULL_KEY_2 = default(TKey2);

        /// <summary>
        /// null key and value for Dictionary which doesn´t allow null key or value
        /// </summary>
        public static readonly TValue NULL_VALUE = default(TValue);

        /// <summary>
        /// default enumerator for main (outer) Dictionary
        /// </summary>
        protected static readonly Dictionary<TKey1, Dictionary<TKey2, TValue>>.Enumerator NULL_MAIN_ENUMERATOR = default(Dictionary<TKey1, Dictionary<TKey2, TValue>>.Enumerator);

        /// <summary>
        /// default enumerator for accessory (inner) Dictionary
        /// </summary>
        protected static readonly Dictionary<TKey2, TValue>.Enumerator NULL_ACCESSORY_ENUMERATOR = default(Dictionary<TKey2, TValue>.Enumerator);
        #endregion

        #region Constructors, Indexer, Add, Remove

        /// <summary>
        /// Null comparers are replaced by the ones MultipleDictionary_ComparerHelper.GetComparer
        /// returns for each key type.
        /// </summary>
        public DoubleDictionary(IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null)
        {
            try
            {
                if (comparer1 == null)
                    comparer1 = MultipleDictionary_ComparerHelper.GetComparer<TKey1>();
                if (comparer2 == null)
                    comparer2 = MultipleDictionary_ComparerHelper.GetComparer<TKey2>();

                lock (_lock)
                {
                    _comparer1 = comparer1;
                    _comparer2 = comparer2;
                    _dictData = new Dictionary<TKey1, Dictionary<TKey2, TValue>>(_comparer1);
                }
            }
            catch (Exception e)
            {
                throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.Constructor error: ", e);
            }
        }

        /// <summary>
        /// The indexer is the single path for writes: AddOrReplace and AddOrReplace2 both go
        /// through its setter.
        /// </summary>
        public TValue this[TKey1 key1, TKey2 key2]
        {
            get
            {
                // A missing key1 or key2 yields NULL_VALUE, the default of TValue, so a stored
                // default and an absent pair read the same; ContainsKeys tells them apart.
                TValue valToReturn;
                try
                {
                    key1 = MultipleDictionary_ComparerHelper.GetKey<TKey1>(key1);

                    lock (_lock)
                    {
                        if (!_dictData.ContainsKey(key1))
                        {
                            valToReturn = NULL_VALUE;
                            return valToReturn;
                        }
                        Dictionary<TKey2, TValue> dictAccessoryEnumerable = _dictData[key1];

                        // key2 is only passed through GetKey once key1 has been found.
                        key2 = MultipleDictionary_ComparerHelper.GetKey<TKey2>(key2);

                        if (!dictAccessoryEnumerable.ContainsKey(key2))
                        {
                            valToReturn = NULL_VALUE;
                            return valToReturn;
                        }
                        return dictAccessoryEnumerable[key2];
                    }
                }
                catch (Exception e)
                {
                    throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.get_index error: ", e);
                }
            }

            // Creates the inner dictionary for key1 on first use, then adds or overwrites key2 in
            // it.
            set
            {
                try
                {
                    key1 = MultipleDictionary_ComparerHelper.GetKey<TKey1>(key1);

                    lock (_lock)
                    {
                        if (!_dictData.ContainsKey(key1))
                            _dictData.Add(key1, new Dictionary<TKey2, TValue>(_comparer2));

                        Dictionary<TKey2, TValue> dictAccessoryEnumerable = _dictData[key1];

                        key2 = MultipleDictionary_ComparerHelper.GetKey<TKey2>(key2);

                        if (!dictAccessoryEnumerable.ContainsKey(key2))
                            dictAccessoryEnumerable.Add(key2, value);
                        else
                            dictAccessoryEnumerable[key2] = value;

                        // Runs on every write, even when the new value equals the old one, so any
                        // open enumerator becomes invalid and Count is recomputed.
                        ElementListChanged();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.set_index error: ", e);
                }
            }
        }


        /// <summary>
        /// Returns the value held before the write, or NULL_VALUE if the pair was absent, because
        /// it reads through the indexer getter first; the read and the write each take the lock on
        /// their own.
        /// </summary>
        public TValue AddOrReplace(TKey1 key1, TKey2 key2, TValue value)
        {
            try
            {
                TValue oldValue = this[key1, key2];
                this[key1, key2] = value;
                return oldValue;
            }
            catch (Exception e)
            {
                throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.{nameof(AddOrReplace)} error: ", e);
            }
        }

        /// <summary>
        /// Same write as AddOrReplace without reading the previous value.
        /// </summary>
        public void AddOrReplace2(TKey1 key1, TKey2 key2, TValue value)
        {
            try
            {
                this[key1, key2] = value;
            }
            catch (Exception e)
            {
                throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.{nameof(AddOrReplace2)} error: ", e);
            }
        }


        /// <summary>
        /// Returns false when either key is missing; only a real removal calls ElementListChanged.
        /// </summary>
        public bool Remove(TKey1 key1, TKey2 key2)
        {
            try
            {
                key1 = MultipleDictionary_ComparerHelper.GetKey<TKey1>(key1);

                lock (_lock)
                {
                    if (!_dictData.ContainsKey(key1))
                        return false;
                    Dictionary<TKey2, TValue> dictAccessoryEnumerable = _dictData[key1];

                    key2 = MultipleDictionary_ComparerHelper.GetKey<TKey2>(key2);

                    if (!dictAccessoryEnumerable.ContainsKey(key2))
                        return false;

                    // The result of Remove is checked as well, even though ContainsKey just
                    // returned true.
                    if (!dictAccessoryEnumerable.Remove(key2))
                        return false;

                    // if the inner dictionary is empty
                    if (!dictAccessoryEnumerable.GetEnumerator().MoveNext())
                        _dictData.Remove(key1);

                    ElementListChanged();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.{nameof(Remove)} error: ", e);
            }
        }

        /// <summary>
        /// Called with _lock already held by the setter and Remove; overriding types should keep
        /// the count reset and the invalidation.
        /// </summary>
        protected virtual void ElementListChanged()
        {
            _count = null;

            foreach (DoubleEnumerator de in _enumerators)
                de.SetToInvalid();
        }
        #endregion

        #region Other methods
        /// <summary>
        /// Unlike the indexer getter, this distinguishes a stored default value from a missing
        /// pair.
        /// </summary>
        public bool ContainsKeys(TKey1 key1, TKey2 key2)
        {
            try
            {
                key1 = MultipleDictionary_ComparerHelper.GetKey<TKey1>(key1);

                lock (_lock)
                {
                    if (!_dictData.ContainsKey(key1))
                        return false;

                    key2 = MultipleDictionary_ComparerHelper.GetKey<TKey2>(key2);

                    return _dictData[key1].ContainsKey(key2);
                }
            }
            catch (Exception e)
            {
                throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.ContainsKeys error: ", e);
            }
        }
        #endregion

        #region Implementation of IEnumerating
        /// <summary>
        /// Registers the new enumerator so later writes invalidate it; an enumerator built directly
        /// with its public constructor is not registered and is not invalidated.
        /// </summary>
        public DoubleEnumerator GetEnumerator()
        {
            try
            {
                lock (_lock)
                {
                    DoubleEnumerator resultEnumerator = new DoubleEnumerator(this);
                    _enumerators.Add(resultEnumerator);
                    return resultEnumerator;
                }
            }
            catch (Exception e)
            {
                throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.GetEnumerator error: ", e);
            }
        }

        /// <summary>
        /// Generic and non-generic interface forms return the same registered DoubleEnumerator.
        /// </summary>
        IEnumerator<Triple<TKey1, TKey2, TValue>> IEnumerable<Triple<TKey1, TKey2, TValue>>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Walks the outer dictionary and, for each of its entries, the inner dictionary, yielding
        /// one Triple per stored pair; a default outer enumerator means iteration has not started.
        /// </summary>
        public class DoubleEnumerator : IEnumerator<Triple<TKey1, TKey2, TValue>>
        {
            /// <summary>
            /// container class
            /// </summary>
            private readonly DoubleDictionary<TKey1, TKey2, TValue> _dict;

            /// <summary>
            /// main (outer) enumerator
            /// </summary>
            private Dictionary<TKey1, Dictionary<TKey2, TValue>>.Enumerator _mainEnumerator;

            /// <summary>
            /// accessory (inner) enumerator
            /// </summary>
            private Dictionary<TKey2, TValue>.Enumerator _accessoryEnumerator;


            /// <summary>
            /// Set by SetToInvalid after a write or by Dispose, and cleared only by Reset.
            /// </summary>
            private bool _invalid = false;

            #region Constructors
            /// <summary>
            /// Starts both enumerators at their default values, which MoveNext reads as "not
            /// started".
            /// </summary>
            public DoubleEnumerator(DoubleDictionary<TKey1, TKey2, TValue> dict)
            {
                try
                {
                    if (dict == null)
                        throw new ArgumentNullException($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}");

                    lock (dict._lock)
                    {
                        _dict = dict;
                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator = NULL_ACCESSORY_ENUMERATOR;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception($"{nameof(DoubleEnumerator)}.Constructor error: ", e);
                }
            }
            #endregion

            #region Implementation of IEnumerating
            /// <summary>
            /// Before the first MoveNext, or after a failed first MoveNext, this returns a Triple
            /// of the three NULL_ defaults instead of throwing.
            /// </summary>
            public Triple<TKey1, TKey2, TValue> Current
            {
                get
                {
                    try
                    {
                        lock (_dict._lock)
                        {
                            // Throws InvalidOperationException if the parent changed; the catch
                            // below wraps it, so callers see it as InnerException.
                            TestIfInvalid();

                            if (_mainEnumerator.IsDefault())
                                return new Triple<TKey1, TKey2, TValue>(NULL_KEY_1, NULL_KEY_2, NULL_VALUE);

                            KeyValuePair<TKey1, Dictionary<TKey2, TValue>> kvpMain = _mainEnumerator.Current;
                            KeyValuePair<TKey2, TValue> kvpAccessory = _accessoryEnumerator.Current;

                            return new Triple<TKey1, TKey2, TValue>(kvpMain.Key, kvpAccessory.Key, kvpAccessory.Value);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception($"{nameof(DoubleEnumerator)}.get_Current error: ", e);
                    }
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            /// <summary>
            /// Moves the enumerator to the next element.
            /// </summary>
            public bool MoveNext()
            {
                // The first call fetches a fresh outer enumerator and the first inner entry; later
                // calls continue through the loop below.
                try
                {
                    lock (_dict._lock)
                    {
                        TestIfInvalid();

                        // the first iteration
                        if (_mainEnumerator.IsDefault())
                        {
                            bool success = false;

                            _mainEnumerator = _dict._dictData.GetEnumerator();
                            if (_mainEnumerator.MoveNext())
                            {
                                _accessoryEnumerator = _mainEnumerator.Current.Value.GetEnumerator();
                                if (_accessoryEnumerator.MoveNext())
                                    success = true;
                            }

                            // When the first outer entry gives no inner entry, both enumerators go
                            // back to default and false is returned, so the next call starts over
                            // from the beginning.
                            if (!success)
                            {
                                _mainEnumerator = NULL_MAIN_ENUMERATOR;
                                _accessoryEnumerator = NULL_ACCESSORY_ENUMERATOR;
                                return false;
                            }

                            // the first Current is defined
                            return true;
                        }

                        // Advances the inner enumerator and, when it is exhausted, moves to the
                        // next outer entry and starts its inner one; for {A:{x,y}, B:{z}} the
                        // calls yield (A,x), (A,y), (B,z), then false.
                        while (true)
                        {
                            if (_accessoryEnumerator.MoveNext())
                                return true;

                            if (!_mainEnumerator.MoveNext())
                                return false;

                            _accessoryEnumerator = _mainEnumerator.Current.Value.GetEnumerator();
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new Exception($"{nameof(DoubleEnumerator)}.{nameof(MoveNext)} error: ", e);
                }
            }

            /// <summary>
            /// Clears the invalid flag as well, so after a write an enumerator can be reused by
            /// calling Reset, which restarts it from the first pair.
            /// </summary>
            public void Reset()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        _invalid = false;

                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator = NULL_ACCESSORY_ENUMERATOR;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception($"{nameof(DoubleEnumerator)}.{nameof(Reset)} error: ", e);
                }
            }


            /// <summary>
            /// Afterwards the enumerator throws on MoveNext and Current until Reset; a failure here
            /// is logged through SCLogger rather than thrown.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        _invalid = true;

                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator = NULL_ACCESSORY_ENUMERATOR;

                        if (_dict._enumerators.Contains(this))
                            _dict._enumerators.Remove(this);
                        return;
                    }
                }
                catch (Exception e)
                {
                    SCLogger.Log($"{nameof(DoubleEnumerator)}.{nameof(Dispose)} error: " + e.FullMessage_ForLog());
                }
            }
            #endregion

            #region Other methods
            /// <summary>
            /// if the enumerator is invalid throws InvalidOperationException
            /// </summary>
            private void TestIfInvalid()
            {
                // Monitor locks are reentrant, so taking _lock again here while MoveNext or
                // Current already hold it does not block.
                lock (_dict._lock)
                {
                    if (_invalid)
                        throw new InvalidOperationException("This enumerator is invalid because the content of its parent dictionary was changed.");
                    return;
                }
            }

            /// <summary>
            /// Called by ElementListChanged while _lock is held; the enumerator's position is left
            /// as it is.
            /// </summary>
            internal void SetToInvalid()
            {
                lock (_dict._lock)
                    _invalid = true;
            }
            #endregion
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns a list built under the lock, so it does not change with later writes and can be
        /// iterated without holding the lock; each key is mapped through GetOriginalForKey with
        /// _comparer1.
        /// </summary>
        public IEnumerable<TKey1> Keys1
        {
            get
            {
                try
                {
                    lock (_lock)
                        return _dictData.Keys.Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer1)).ToList();
                }
                catch (Exception e)
                {
                    throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.get_Keys1 error: ", e);
                }
            }
        }

        /// <summary>
        /// Flattens the keys of every inner dictionary, so a key2 stored under two key1 values
        /// appears twice: {A:{x}, B:{x,y}} gives x, x, y.
        /// </summary>
        public IEnumerable<TKey2> Keys2
        {
            get
            {
                try
                {
                    lock (_lock)
                        return _dictData.SelectMany(kvp1 => (kvp1.Value.Select(kvp => kvp.Key)))
                            .Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer2)).ToList();
                }
                catch (Exception e)
                {
                    throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.get_Keys2 error: ", e);
                }
            }
        }

        /// <summary>
        /// Values come in the same flattened order as Keys2, one per stored pair, copied into a
        /// list under the lock.
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get
            {
                try
                {
                    lock (_lock)
                        return _dictData.SelectMany(kvp1 => (kvp1.Value.Select(kvp => kvp.Value))).ToList();
                }
                catch (Exception e)
                {
                    throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.get_Values error: ", e);
                }
            }
        }

        /// <summary>
        /// Sums the inner counts only when the cache was cleared by a write: {A:{x,y}, B:{z}} gives
        /// 2 + 1 = 3, reused until the next change.
        /// </summary>
        public int Count
        {
            get
            {
                try
                {
                    lock (_lock)
                    {
                        if (!_count.HasValue)
                            _count = _dictData.Values.Select(kvp => kvp.Count).Sum();
                        return _count.Value;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception($"{nameof(DoubleDictionary<TKey1, TKey2, TValue>)}.get_Count error: ", e);
                }
            }
        }
        #endregion
    }
}
