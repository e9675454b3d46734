/*
 * Stores values under a six-part key as six levels of nested Dictionary objects, each level keyed
 * by one key type and using its own equality comparer. The indexer, AddOrReplace, Remove and
 * ContainsKeys all walk the levels in order, passing each key through
 * MultipleDictionary_ComparerHelper.GetKey just before it is used at its level. Every public
 * member locks the shared _lock, and the nested SextupleEnumerator takes that same lock, so reads,
 * writes and enumeration steps do not interleave. Each write or removal calls ElementListChanged,
 * which drops the cached count and marks every registered enumerator invalid. After that, a live
 * enumerator throws until it is reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvaNor.Base
{
    /// <summary>
    /// Enumerates as Septuple items of the six keys plus the value. Absent entries read back as
    /// NULL_VALUE rather than throwing.
    /// </summary>
    public class SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>
        : IEnumerable<Septuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>>
    {
        /// <summary>
        /// Root of the nesting: key1 maps to a key2 dictionary, and so on down to key6 mapping to
        /// the value. Remove prunes any inner dictionary that becomes empty, so every inner
        /// dictionary reachable from here holds at least one entry.
        /// </summary>
        protected readonly Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>>>> _dictData;
        /// <summary>
        /// Per-level comparers, chosen once in the constructor. Level n+1's comparer is passed to
        /// each inner dictionary created under a level-n key, and the Keys properties hand the
        /// matching comparer to GetOriginalForKey.
        /// </summary>
        protected IEqualityComparer<TKey1> _comparer1;
        protected IEqualityComparer<TKey2> _comparer2;
        protected IEqualityComparer<TKey3> _comparer3;
        protected IEqualityComparer<TKey4> _comparer4;
        protected IEqualityComparer<TKey5> _comparer5;
        protected IEqualityComparer<TKey6> _comparer6;

        /// <summary>
        /// These static readonly fields are never assigned, so each holds the default of its type
        /// (null for reference types, zero for numbers). They are what misses and the not-started
        /// enumerator report.
        /// </summary>
        public static readonly TKey1 NULL_KEY_1;
        public static readonly TKey2 NULL_KEY_2;
        public static readonly TKey3 NULL_KEY_3;
        public static readonly TKey4 NULL_KEY_4;
        public static readonly TKey5 NULL_KEY_5;
        public static readonly TKey6 NULL_KEY_6;
        public static readonly TValue NULL_VALUE;
        /// <summary>
        /// Default values of the struct enumerators of each level. The enumerator stores these to
        /// mark the state of not having started or of having been cleared.
        /// </summary>
        protected static readonly Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>>>>.Enumerator NULL_MAIN_ENUMERATOR;
        protected static readonly Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>>>.Enumerator NULL_ACCESSORY_ENUMERATOR_1;
        protected static readonly Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>>.Enumerator NULL_ACCESSORY_ENUMERATOR_2;
        protected static readonly Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>.Enumerator NULL_ACCESSORY_ENUMERATOR_3;
        protected static readonly Dictionary<TKey5, Dictionary<TKey6, TValue>>.Enumerator NULL_ACCESSORY_ENUMERATOR_4;
        protected static readonly Dictionary<TKey6, TValue>.Enumerator NULL_ACCESSORY_ENUMERATOR_5;

        /// <summary>
        /// Every enumerator handed out by GetEnumerator stays here until its Dispose removes it, so
        /// ElementListChanged can invalidate it. An enumerator that is never disposed stays listed.
        /// </summary>
        private readonly List<SextupleEnumerator> _enumerators = new List<SextupleEnumerator>();
        /// <summary>
        /// Cached total entry count. It is null until Count computes it, and is set back to null by
        /// every change.
        /// </summary>
        private int? _count;
        /// <summary>
        /// Shared with SextupleEnumerator, whose methods lock on the parent's _lock, so enumeration
        /// steps and changes to the dictionary are serialised against each other.
        /// </summary>
        protected readonly object _lock = new object();

        /// <summary>
        /// All six comparers are optional; a null one is replaced by
        /// MultipleDictionary_ComparerHelper.GetComparer for that key type before it is stored.
        /// </summary>
        public SextupleDictionary(
            IEqualityComparer<TKey1> comparer1 = null,
            IEqualityComparer<TKey2> comparer2 = null,
            IEqualityComparer<TKey3> comparer3 = null,
            IEqualityComparer<TKey4> comparer4 = null,
            IEqualityComparer<TKey5> comparer5 = null,
            IEqualityComparer<TKey6> comparer6 = null)
        {
            // As in every method here, any failure is rethrown as a plain Exception whose message
            // names the method and whose InnerException carries the original error.
            try
            {
                if (comparer1 == null)
                    comparer1 = MultipleDictionary_ComparerHelper.GetComparer<TKey1>();
                if (comparer2 == null)
                    comparer2 = MultipleDictionary_ComparerHelper.GetComparer<TKey2>();
                if (comparer3 == null)
                    comparer3 = MultipleDictionary_ComparerHelper.GetComparer<TKey3>();
                if (comparer4 == null)
                    comparer4 = MultipleDictionary_ComparerHelper.GetComparer<TKey4>();
                if (comparer5 == null)
                    comparer5 = MultipleDictionary_ComparerHelper.GetComparer<TKey5>();
                if (comparer6 == null)
                    comparer6 = MultipleDictionary_ComparerHelper.GetComparer<TKey6>();

                lock (_lock)
                {
                    _comparer1 = comparer1;
                    _comparer2 = comparer2;
                    _comparer3 = comparer3;
                    _comparer4 = comparer4;
                    _comparer5 = comparer5;
                    _comparer6 = comparer6;
                    // Only the root dictionary is built here; deeper levels are created lazily by
                    // the indexer setter, each with the comparer of its own level.
                    _dictData = new Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>>>>(_comparer1);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SextupleDictionary.Constructor error: ", ex);
            }
        }

        /// <summary>
        /// Returns the value that was stored before, or NULL_VALUE if there was none. A stored
        /// default value and an absent entry therefore look the same to the caller.
        /// </summary>
        public TValue AddOrReplace(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TKey6 key6, TValue value)
        {
            try
            {
                // The read and the write each take the lock on their own, so the pair is two
                // separate locked steps.
                var oldValue = this[key1, key2, key3, key4, key5, key6];
                this[key1, key2, key3, key4, key5, key6] = value;

                return oldValue;
            }
            catch (Exception ex)
            {
                throw new Exception("SextupleDictionary.AddOrReplace error: ", ex);
            }
        }

        /// <summary>
        /// Same as AddOrReplace but skips the preceding read, so it does one locked traversal
        /// instead of two.
        /// </summary>
        public void AddOrReplace2(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TKey6 key6, TValue value)
        {
            try
            {
                this[key1, key2, key3, key4, key5, key6] = value;
            }
            catch (Exception ex)
            {
                throw new Exception("SextupleDictionary.AddOrReplace2 error: ", ex);
            }
        }

        /// <summary>
        /// The getter never creates levels; the first missing level ends the walk with NULL_VALUE.
        /// The setter creates each missing level on the way down.
        /// </summary>
        public TValue this[TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TKey6 key6]
        {
            get
            {
                try
                {
                    // Each key is normalised by GetKey just before its own level's lookup, and the
                    // setter and Remove do the same. The stored keys are therefore whatever GetKey
                    // returns, which is why the Keys properties map them back.
                    key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
                    lock (_lock)
                    {
                        if (!_dictData.ContainsKey(key1))
                            return NULL_VALUE;

                        var dictData2 = _dictData[key1];
                        key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
                        if (!dictData2.ContainsKey(key2))
                            return NULL_VALUE;

                        var dictData3 = dictData2[key2];
                        key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
                        if (!dictData3.ContainsKey(key3))
                            return NULL_VALUE;

                        var dictData4 = dictData3[key3];
                        key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
                        if (!dictData4.ContainsKey(key4))
                            return NULL_VALUE;

                        var dictData5 = dictData4[key4];
                        key5 = MultipleDictionary_ComparerHelper.GetKey(key5);
                        if (!dictData5.ContainsKey(key5))
                            return NULL_VALUE;

                        var dictData6 = dictData5[key5];
                        key6 = MultipleDictionary_ComparerHelper.GetKey(key6);
                        if (!dictData6.ContainsKey(key6))
                            return NULL_VALUE;

                        // Reached only when all six levels matched. For example, if (a,b,c,d,e,f)
                        // holds 5, the getter returns 5, while (a,b,c,d,e,g) stops at the last
                        // check and returns NULL_VALUE.
                        return dictData6[key6];
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleDictionary.get_Index error: ", ex);
                }
            }

            set
            {
                try
                {
                    key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
                    lock (_lock)
                    {
                        // A missing level gets a new inner dictionary built with the next level's
                        // comparer, so (a,b,c,d,e,f) on an empty instance creates five inner
                        // dictionaries before storing the value.
                        if (!_dictData.ContainsKey(key1))
                            _dictData.Add(key1, new Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>>>(_comparer2));

                        var dictData2 = _dictData[key1];
                        key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
                        if (!dictData2.ContainsKey(key2))
                            dictData2.Add(key2, new Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>>(_comparer3));

                        var dictData3 = dictData2[key2];
                        key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
                        if (!dictData3.ContainsKey(key3))
                            dictData3.Add(key3, new Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>(_comparer4));

                        var dictData4 = dictData3[key3];
                        key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
                        if (!dictData4.ContainsKey(key4))
                            dictData4.Add(key4, new Dictionary<TKey5, Dictionary<TKey6, TValue>>(_comparer5));

                        var dictData5 = dictData4[key4];
                        key5 = MultipleDictionary_ComparerHelper.GetKey(key5);
                        if (!dictData5.ContainsKey(key5))
                            dictData5.Add(key5, new Dictionary<TKey6, TValue>(_comparer6));

                        var dictData6 = dictData5[key5];
                        key6 = MultipleDictionary_ComparerHelper.GetKey(key6);
                        // Adding and overwriting both end up here; overwriting an existing key6
                        // entry keeps the structure unchanged.
                        if (!dictData6.ContainsKey(key6))
                            dictData6.Add(key6, value);
                        else
                            dictData6[key6] = value;

                        // Runs for a replacement too, not only for a new entry. Any assignment
                        // therefore invalidates all live enumerators and clears the cached count.
                        ElementListChanged();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleDictionary.set_Index error: ", ex);
                }
            }
        }

        /// <summary>
        /// Returns false without changing anything when any level is missing. Returns true after
        /// removing the single entry and pruning the branches it leaves empty.
        /// </summary>
        public bool Remove(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TKey6 key6)
        {
            try
            {
                key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
                lock (_lock)
                {
                    if (!_dictData.ContainsKey(key1))
                        return false;

                    var dictData2 = _dictData[key1];
                    key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
                    if (!dictData2.ContainsKey(key2))
                        return false;

                    var dictData3 = dictData2[key2];
                    key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
                    if (!dictData3.ContainsKey(key3))
                        return false;

                    var dictData4 = dictData3[key3];
                    key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
                    if (!dictData4.ContainsKey(key4))
                        return false;

                    var dictData5 = dictData4[key4];
                    key5 = MultipleDictionary_ComparerHelper.GetKey(key5);
                    if (!dictData5.ContainsKey(key5))
                        return false;

                    var dictData6 = dictData5[key5];
                    key6 = MultipleDictionary_ComparerHelper.GetKey(key6);
                    if (!dictData6.ContainsKey(key6))
                        return false;

                    // Pruning climbs level by level and stops at the first dictionary that still
                    // has entries. Removing the only entry under key1 removes key1 from the root,
                    // while removing one of two key6 entries under the same path touches only the
                    // innermost dictionary.
                    dictData6.Remove(key6);
                    if (dictData6.Count < 1)
                    {
                        dictData5.Remove(key5);
                        if (dictData5.Count < 1)
                        {
                            dictData4.Remove(key4);
                            if (dictData4.Count < 1)
                            {
                                dictData3.Remove(key3);
                                if (dictData3.Count < 1)
                                {
                                    dictData2.Remove(key2);
                                    if (dictData2.Count < 1)
                                        _dictData.Remove(key1);
                                }
                            }
                        }
                    }
                    // Called only when something was actually removed; a false return leaves
                    // enumerators and the cached count as they were.
                    ElementListChanged();

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SextupleDictionary.Remove error: ", ex);
            }
        }

        /// <summary>
        /// Always called while _lock is held. The lock taken again in SetToInvalid is the same
        /// Monitor, which is re-entrant, so it does not block. Enumerators are only flagged, not
        /// removed from the list.
        /// </summary>
        protected virtual void ElementListChanged()
        {
            _count = null;
            foreach (var enumerator in _enumerators)
                enumerator.SetToInvalid();
        }

        /// <summary>
        /// Walks the levels the same way as the getter, but reports presence. This tells a stored
        /// default value apart from a missing entry, which the indexer cannot do.
        /// </summary>
        public bool ContainsKeys(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TKey6 key6)
        {
            try
            {
                key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
                lock (_lock)
                {
                    if (!_dictData.ContainsKey(key1))
                        return false;

                    var dictData2 = _dictData[key1];
                    key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
                    if (!dictData2.ContainsKey(key2))
                        return false;

                    var dictData3 = dictData2[key2];
                    key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
                    if (!dictData3.ContainsKey(key3))
                        return false;

                    var dictData4 = dictData3[key3];
                    key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
                    if (!dictData4.ContainsKey(key4))
                        return false;

                    var dictData5 = dictData4[key4];
                    key5 = MultipleDictionary_ComparerHelper.GetKey(key5);
                    if (!dictData5.ContainsKey(key5))
                        return false;

                    var dictData6 = dictData5[key5];
                    key6 = MultipleDictionary_ComparerHelper.GetKey(key6);
                    return dictData6.ContainsKey(key6);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SextupleDictionary.ContainsKey error: ", ex);
            }
        }

    #region IEnumerable<Septuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>>

        /// <summary>
        /// Each call creates and registers a fresh enumerator positioned before the first entry. A
        /// foreach disposes it at the end, which takes it back off the registration list.
        /// </summary>
        public SextupleEnumerator GetEnumerator()
        {
            try
            {
                lock (_lock)
                {
                    var enumerator = new SextupleEnumerator(this);
                    _enumerators.Add(enumerator);

                    return enumerator;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SextupleDictionary.GetEnumerator error: ", ex);
            }
        }

        IEnumerator<Septuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>> IEnumerable<Septuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

    #endregion

        /// <summary>
        /// Walks the six nested dictionaries depth-first with one Dictionary enumerator per level.
        /// Each accessory enumerator iterates the inner dictionary that is current in the level
        /// above it.
        /// </summary>
        public class SextupleEnumerator : IEnumerator<Septuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>>, System.Collections.IEnumerator
        {
            private readonly SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue> _dict;
            /// <summary>
            /// These struct enumerator fields are deliberately not readonly: MoveNext must mutate
            /// them in place, and a readonly field would make each call advance a copy.
            /// </summary>
            private Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>>>>.Enumerator _mainEnumerator;
            private Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>>>.Enumerator _accessoryEnumerator1;
            private Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>>.Enumerator _accessoryEnumerator2;
            private Dictionary<TKey4, Dictionary<TKey5, Dictionary<TKey6, TValue>>>.Enumerator _accessoryEnumerator3;
            private Dictionary<TKey5, Dictionary<TKey6, TValue>>.Enumerator _accessoryEnumerator4;
            private Dictionary<TKey6, TValue>.Enumerator _accessoryEnumerator5;

            /// <summary>
            /// Set by SetToInvalid or Dispose and cleared only by Reset. While set, Current and
            /// MoveNext throw.
            /// </summary>
            private bool _invalid;

            public SextupleEnumerator(SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue> dict)
            {
                try
                {
                    if (dict == null)
                        throw new ArgumentNullException("Dictionary");

                    lock (dict._lock)
                    {
                        _dict = dict;
                        // Starts in the not-started state, so the first MoveNext builds the
                        // enumerator chain from the dictionary as it is at that moment.
                        _mainEnumerator = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_2;
                        _accessoryEnumerator3 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_3;
                        _accessoryEnumerator4 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_4;
                        _accessoryEnumerator5 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_5;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleEnumerator.Constructor error: ", ex);
                }
            }

            /// <summary>
            /// Before the first successful MoveNext this returns a Septuple of the NULL_ keys and
            /// NULL_VALUE instead of throwing. Otherwise the keys are read from each level's
            /// current pair and the value from the innermost pair.
            /// </summary>
            public Septuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue> Current
            {
                get
                {
                    try
                    {
                        lock (_dict._lock)
                        {
                            // The InvalidOperationException thrown here reaches the caller wrapped
                            // in the plain Exception built by the catch below.
                            TestIfInvalid();
                            if (_mainEnumerator.IsDefault())
                                return new Septuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>(NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5, NULL_KEY_6, NULL_VALUE);

                            var kvp1 = _mainEnumerator.Current;
                            var kvp2 = _accessoryEnumerator1.Current;
                            var kvp3 = _accessoryEnumerator2.Current;
                            var kvp4 = _accessoryEnumerator3.Current;
                            var kvp5 = _accessoryEnumerator4.Current;
                            var kvp6 = _accessoryEnumerator5.Current;

                            return new Septuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>(kvp1.Key, kvp2.Key, kvp3.Key, kvp4.Key, kvp5.Key, kvp6.Key, kvp6.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("SextupleEnumerator.get_Current error: ", ex);
                    }
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            /// <summary>
            /// The first call, seen through IsDefault on the main enumerator, descends the first
            /// branch of every level to reach the first entry. Later calls advance the innermost
            /// enumerator and fall back outward when a level runs out.
            /// </summary>
            public bool MoveNext()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        TestIfInvalid();
                        if (_mainEnumerator.IsDefault())
                        {
                            var isValidMove = false;
                            _mainEnumerator = _dict._dictData.GetEnumerator();
                            if (_mainEnumerator.MoveNext())
                            {
                                // The first call only follows the first key at each level and
                                // succeeds only if every level below it is non-empty. The pruning
                                // in Remove keeps that true for any non-empty dictionary.
                                _accessoryEnumerator1 = _mainEnumerator.Current.Value.GetEnumerator();
                                if (_accessoryEnumerator1.MoveNext())
                                {
                                    _accessoryEnumerator2 = _accessoryEnumerator1.Current.Value.GetEnumerator();
                                    if (_accessoryEnumerator2.MoveNext())
                                    {
                                        _accessoryEnumerator3 = _accessoryEnumerator2.Current.Value.GetEnumerator();
                                        if (_accessoryEnumerator3.MoveNext())
                                        {
                                            _accessoryEnumerator4 = _accessoryEnumerator3.Current.Value.GetEnumerator();
                                            if (_accessoryEnumerator4.MoveNext())
                                            {
                                                _accessoryEnumerator5 = _accessoryEnumerator4.Current.Value.GetEnumerator();
                                                if (_accessoryEnumerator5.MoveNext())
                                                    isValidMove = true;
                                            }
                                        }
                                    }
                                }
                            }

                            // An empty dictionary lands here: all enumerators are put back to the
                            // not-started state, so a later MoveNext starts over from the current
                            // contents.
                            if (!isValidMove)
                            {
                                _mainEnumerator = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_MAIN_ENUMERATOR;
                                _accessoryEnumerator1 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_1;
                                _accessoryEnumerator2 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_2;
                                _accessoryEnumerator3 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_3;
                                _accessoryEnumerator4 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_4;
                                _accessoryEnumerator5 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_5;

                                return false;
                            }
                            return isValidMove;
                        }

                        // Each pass either returns on an innermost advance or steps one outer
                        // level forward and opens a new enumerator below it, looping back to retry
                        // the innermost. With entries (a,b,c,d,e,f1), (a,b,c,d,e,f2) and
                        // (a,b,c,d,e2,f3), the second call moves to f2 directly. The third finds
                        // level 6 exhausted, moves level 5 to e2, opens its level-6 enumerator and
                        // returns on f3. The fourth fails at every level and breaks out.
                        while (true)
                        {
                            if (_accessoryEnumerator5.MoveNext())
                                return true;

                            // Only the innermost new enumerator is created per step. The loop then
                            // retries level 6 on it, and if a deeper level is still unset the next
                            // pass fills it in.
                            if (_accessoryEnumerator4.MoveNext())
                                _accessoryEnumerator5 = _accessoryEnumerator4.Current.Value.GetEnumerator();
                            else if (_accessoryEnumerator3.MoveNext())
                                _accessoryEnumerator4 = _accessoryEnumerator3.Current.Value.GetEnumerator();
                            else if (_accessoryEnumerator2.MoveNext())
                                _accessoryEnumerator3 = _accessoryEnumerator2.Current.Value.GetEnumerator();
                            else if (_accessoryEnumerator1.MoveNext())
                                _accessoryEnumerator2 = _accessoryEnumerator1.Current.Value.GetEnumerator();
                            else
                            {
                                if (!_mainEnumerator.MoveNext())
                                    break;

                                _accessoryEnumerator1 = _mainEnumerator.Current.Value.GetEnumerator();
                            }
                        }

                        // The exhausted enumerators are kept rather than reset, so further
                        // MoveNext calls find nothing left and keep returning false.
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleEnumerator.MoveNext error: ", ex);
                }
            }

            /// <summary>
            /// Clears the invalid flag as well as the position, so an enumerator invalidated by a
            /// change can be reused and sees the new contents on its next MoveNext. It stays
            /// registered, so later changes still invalidate it.
            /// </summary>
            public void Reset()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        _invalid = false;
                        _mainEnumerator = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_2;
                        _accessoryEnumerator3 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_3;
                        _accessoryEnumerator4 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_4;
                        _accessoryEnumerator5 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_5;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleEnumerator.Reset error: ", ex);
                }
            }

            /// <summary>
            /// Leaves the enumerator invalid and unregisters it. Any error is logged through
            /// SCLogger rather than thrown, so disposal never raises to the caller.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        _invalid = true;
                        _mainEnumerator = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_2;
                        _accessoryEnumerator3 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_3;
                        _accessoryEnumerator4 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_4;
                        _accessoryEnumerator5 = SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>.NULL_ACCESSORY_ENUMERATOR_5;
                        if (_dict._enumerators.Contains(this))
                            _dict._enumerators.Remove(this);
                    }
                }
                catch (Exception ex)
                {
                    SCLogger.Log("SextupleEnumerator.Dispose error: " + ex.FullMessage_ForLog());
                }
            }

            /// <summary>
            /// Only Current and MoveNext check this; Reset and Dispose work regardless of the flag.
            /// </summary>
            private void TestIfInvalid()
            {
                if (_invalid)
                    throw new InvalidOperationException("This SextupleEnumerator is invalid because the content of its parent directory has been changed.");
            }

            /// <summary>
            /// Called from ElementListChanged for every registered enumerator whenever the parent's
            /// contents change.
            /// </summary>
            internal void SetToInvalid()
            {
                lock (_dict._lock)
                    _invalid = true;
            }
        }

        /// <summary>
        /// Each distinct top-level key appears once, mapped through GetOriginalForKey with
        /// comparer1. The result is a List snapshot taken under the lock, so later changes do not
        /// affect it.
        /// </summary>
        public IEnumerable<TKey1> Keys1
        {
            get
            {
                try
                {
                    lock (_lock)
                        return _dictData.Keys
                            .Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer1))
                            .ToList();
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleDictionary.get_Keys1 error: ", ex);
                }
            }
        }

        /// <summary>
        /// Keys2 through Keys6 flatten every branch above their level, so a key appears once per
        /// parent path. If (a,x,…) and (b,x,…) both exist, x is listed twice here.
        /// </summary>
        public IEnumerable<TKey2> Keys2
        {
            get
            {
                try
                {
                    lock (_lock)
                        return _dictData
                            .SelectMany(kvp1 => kvp1.Value)
                            .Select(kvp => kvp.Key)
                            .Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer2))
                            .ToList();
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleDictionary.get_Keys2 error: ", ex);
                }
            }
        }

        public IEnumerable<TKey3> Keys3
        {
            get
            {
                try
                {
                    lock (_lock)
                        return _dictData
                            .SelectMany(kvp1 => kvp1.Value)
                            .SelectMany(kvp2 => kvp2.Value)
                            .Select(kvp => kvp.Key)
                            .Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer3))
                            .ToList();
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleDictionary.get_Keys3 error: ", ex);
                }
            }
        }

        public IEnumerable<TKey4> Keys4
        {
            get
            {
                try
                {
                    lock (_lock)
                        return _dictData
                            .SelectMany(kvp1 => kvp1.Value)
                            .SelectMany(kvp2 => kvp2.Value)
                            .SelectMany(kvp3 => kvp3.Value)
                            .Select(kvp => kvp.Key)
                            .Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer4))
                            .ToList();
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleDictionary.get_Keys4 error: ", ex);
                }
            }
        }

        public IEnumerable<TKey5> Keys5
        {
            get
            {
                try
                {
                    lock (_lock)
                        return _dictData
                            .SelectMany(kvp1 => kvp1.Value)
                            .SelectMany(kvp2 => kvp2.Value)
                            .SelectMany(kvp3 => kvp3.Value)
                            .SelectMany(kvp4 => kvp4.Value)
                            .Select(kvp => kvp.Key)
                            .Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer5))
                            .ToList();
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleDictionary.get_Keys5 error: ", ex);
                }
            }
        }

        public IEnumerable<TKey6> Keys6
        {
            get
            {
                try
                {
                    lock (_lock)
                        return _dictData
                            .SelectMany(kvp1 => kvp1.Value)
                            .SelectMany(kvp2 => kvp2.Value)
                            .SelectMany(kvp3 => kvp3.Value)
                            .SelectMany(kvp4 => kvp4.Value)
                            .SelectMany(kvp5 => kvp5.Value)
                            .Select(kvp => kvp.Key)
                            .Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer6))
                            .ToList();
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleDictionary.get_Keys6 error: ", ex);
                }
            }
        }

        /// <summary>
        /// One value per stored entry, in the same depth-first order as the enumerator would visit
        /// them, copied to a List under the lock.
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get
            {
                try
                {
                    lock (_lock)
                        return _dictData
                            .SelectMany(kvp1 => kvp1.Value)
                            .SelectMany(kvp2 => kvp2.Value)
                            .SelectMany(kvp3 => kvp3.Value)
                            .SelectMany(kvp4 => kvp4.Value)
                            .SelectMany(kvp5 => kvp5.Value)
                            .Select(kvp => kvp.Value)
                            .ToList();
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleDictionary.get_Values error: ", ex);
                }
            }
        }

        /// <summary>
        /// Computed on first read after a change by summing the sizes of all innermost
        /// dictionaries, then served from _count until the next set or remove clears it. For
        /// example, two entries under one level-5 path and one under another give 2 + 1 = 3.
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
                            _count = _dictData
                                .SelectMany(kvp1 => kvp1.Value)
                                .SelectMany(kvp2 => kvp2.Value)
                                .SelectMany(kvp3 => kvp3.Value)
                                .SelectMany(kvp4 => kvp4.Value)
                                .Select(kvp5 => kvp5.Value.Count)
                                .Sum();
                        return _count.Value;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("SextupleDictionary.get_Count error: ", ex);
                }
            }
        }
    }
}
