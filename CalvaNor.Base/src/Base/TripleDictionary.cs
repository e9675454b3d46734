using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CalvaNor.Base
{
    /// <summary>
    /// This generic dictionary class wraps 3 levels of standard .NET generic dictionaries in a way that keeps them consistent with one another.
    /// The 3 levels have 3 sets of keys and 1 set of value.  When a key is added or removed, the accessory dictionaries are immediately synchronized to match.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("TripleDictionary`4 (Count = {Count})")]
    public class TripleDictionary<TKey1, TKey2, TKey3, TValue> : IEnumerable<Quadruple<TKey1, TKey2, TKey3, TValue>>
    {
        /// <summary>
        /// The name governs the ranking of underlying dictionaries only, not the comparison operation.  
        /// The comparison of keys within each dictionary will be the same regardless of which order the keys are entered.
        /// </summary>
        /// <param name="comparer1">Comparer for outermost dictionary</param>
        /// <param name="comparer2">Comparer for middle dictionary (child dictionaries of outermost dictionary)</param>
        /// <param name="comparer3">Comparer for innermost dictionary (child dictionaries of 2nd-level dictionary)</param>
        public TripleDictionary(IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null, 
            IEqualityComparer<TKey3> comparer3 = null)
        {
            // The comparers are resolved before the lock is taken. A null argument is replaced by
            // the helper's comparer for that key type, and the outer dictionary is built with it.
            try
            {
                if (comparer1 == null)
                {
                    comparer1 = MultipleDictionary_ComparerHelper.GetComparer<TKey1>();
                }
                if (comparer2 == null)
                {
                    comparer2 = MultipleDictionary_ComparerHelper.GetComparer<TKey2>();
                }
                if (comparer3 == null)
                {
                    comparer3 = MultipleDictionary_ComparerHelper.GetComparer<TKey3>();
                }

                lock (_lock)
                {
                    _comparer1 = comparer1;
                    _comparer2 = comparer2;
                    _comparer3 = comparer3;

                    // Only the outer dictionary exists at construction time. Middle and innermost
                    // dictionaries are created on first assignment under each key.
                    _dictData = new Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>>(_comparer1);
                }
            }
            catch (Exception e)
            {
                // Every public member wraps failures in a plain Exception with a method-specific
                // message. The original exception is kept as InnerException.
                throw new Exception("TripleDictionary.Constructor error: ", e);
            }
        }

        /// <summary>
        /// Adds or replaces a value
        /// </summary>
        /// <remarks>This method is exactly the same as [ ] assignment.  A fact that is generally irrelevant except in certain situations where the method must be used for resolving
        /// issues in WCF serialization.</remarks>
        /// <param name="key1">Key for outermost dictionary</param>
        /// <param name="key2">Key for middle dictionary</param>
        /// <param name="key3">Key for innermost dictionary</param>
        /// <param name="value">Assigned value</param>
        /// <returns>Value that was replaced</returns>
        public TValue AddOrReplace(TKey1 key1, TKey2 key2, TKey3 key3, TValue value)
        {
            try
            {
                // When the keys are absent, the getter returns NULL_VALUE rather than throwing. A
                // first insertion therefore returns NULL_VALUE as the replaced value.
                TValue previous = this[key1, key2, key3];
                this[key1, key2, key3] = value;
                return previous;
            }
            catch (Exception e)
            {
                throw new Exception("TripleDictionary.AddOrReplace error: ", e);
            }
        }

        /// <summary>
        /// Adds or replaces a value
        /// </summary>
        /// <remarks>This method is exactly the same as [ ] assignment.  A fact that is generally irrelevant except in certain situations where the method must be used for resolving
        /// issues in WCF serialization. </remarks>
        /// <param name="key1">Key for outermost dictionary</param>
        /// <param name="key2">Key for middle dictionary</param>
        /// <param name="key3">Key for innermost dictionary</param>
        /// <param name="value">Assigned value</param>
        public void AddOrReplace2(TKey1 key1, TKey2 key2, TKey3 key3, TValue value)
        {
            try
            {
                // This is the same as indexer assignment, without reading back the replaced value.
                this[key1, key2, key3] = value;
            }
            catch (Exception e)
            {
                throw new Exception("TripleDictionary.AddOrReplace2 error: ", e);
            }
        }

        /// <summary>
        /// Gets or sets a value, utilizing 3 keys.  The empty value returned if the get is miscued is "TripleDictionary.NULL_VALUE".  
        /// The set will throw an exception if something goes wrong.
        /// </summary>
        /// <remarks>The primary method for getting or setting values utilizing this TripleDictionary..</remarks>
        /// <param name="key1">Location-identification key for 1st dictionary</param>
        /// <param name="key2">Location-identification key for 2nd dictionary</param>
        /// <param name="key3">Location-identification key for 3rd dictionary</param>
        public TValue this[TKey1 key1, TKey2 key2, TKey3 key3]
        {
            get
            {
                try
                {
                    //Filter inputs that are known dictionary null keys
                    key1 = MultipleDictionary_ComparerHelper.GetKey<TKey1>(key1);
                    lock (_lock)
                    {
                        //Corrective measure: If does not contain, just return null
                        if (!_dictData.ContainsKey(key1))
                        {
                            // A miss at any level returns NULL_VALUE, which is default(TValue)
                            // because it is never assigned. A stored default value is therefore
                            // indistinguishable from a missing one; ContainsKeys tells them apart.
                            return NULL_VALUE;
                        }

                        //Filter inputs that are known dictionary null keys
                        Dictionary<TKey2, Dictionary<TKey3, TValue>> currentDict = _dictData[key1];
                        // Key2 is mapped only after key1 is found. On a miss at an outer level the
                        // later keys are never mapped.
                        key2 = MultipleDictionary_ComparerHelper.GetKey<TKey2>(key2);
                        //Corrective measure: If does not contain, just return null
                        if (!currentDict.ContainsKey(key2))
                        {
                            return NULL_VALUE;
                        }

                        Dictionary<TKey3, TValue> currentDict2 = currentDict[key2];

                        //Filter inputs that are known dictionary null keys
                        key3 = MultipleDictionary_ComparerHelper.GetKey<TKey3>(key3);
                        //Corrective measure: If does not contain, just return null
                        if (!currentDict2.ContainsKey(key3))
                        {
                            return NULL_VALUE;
                        }

                        return currentDict2[key3];
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("TripleDictionary.get_index error: ", e);
                }
            }
            set
            {
                try
                {
                    //Filter inputs that are known dictionary null keys
                    key1 = MultipleDictionary_ComparerHelper.GetKey<TKey1>(key1);
                    lock (_lock)
                    {
                        //Add accessory dictionary
                        if (!_dictData.ContainsKey(key1))
                        {
                            // Middle dictionaries are created with _comparer2 and innermost ones
                            // with _comparer3. This way each level compares keys the same way no
                            // matter which branch it sits in.
                            _dictData.Add(key1, new Dictionary<TKey2, Dictionary<TKey3, TValue>>(_comparer2));
                        }
                        Dictionary<TKey2, Dictionary<TKey3, TValue>> currentDict = _dictData[key1];

                        //Filter inputs that are known dictionary null keys
                        key2 = MultipleDictionary_ComparerHelper.GetKey<TKey2>(key2);
                        //Add accessory dictionary
                        if (!currentDict.ContainsKey(key2))
                        {
                            currentDict.Add(key2, new Dictionary<TKey3, TValue>(_comparer3));
                        }
                        Dictionary<TKey3, TValue> currentDict2 = currentDict[key2];

                        //Filter inputs that are known dictionary null keys
                        key3 = MultipleDictionary_ComparerHelper.GetKey<TKey3>(key3);
                        // Overwriting and adding are both allowed, so the setter never throws for
                        // a duplicate key.
                        if (currentDict2.ContainsKey(key3))
                        {
                            currentDict2[key3] = value;
                        }
                        else
                        {
                            currentDict2.Add(key3, value);
                        }

                        // This runs even when an existing value is only overwritten. Any
                        // assignment therefore clears the cached count and invalidates every
                        // registered enumerator.
                        ElementListChanged();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("TripleDictionary.set_index error: ", e);
                }
            }
        }

        /// <summary>
        /// Attempts to remove a value.  Has no action if key is not found.
        /// </summary>
        /// <param name="key1">Location-identification key for 1st dictionary</param>
        /// <param name="key2">Location-identification key for 2nd dictionary</param>
        /// <param name="key3">Location-identification key for 3rd dictionary</param>
        /// <returns>Whether key was found and removed successfully</returns>
        public bool Remove(TKey1 key1, TKey2 key2, TKey3 key3)
        {
            try
            {
                //Filter inputs that are known dictionary null keys
                key1 = MultipleDictionary_ComparerHelper.GetKey<TKey1>(key1);
                lock (_lock)
                {
                    //Corrective measure: If does not contain, just return false
                    if (!_dictData.ContainsKey(key1))
                    {
                        return false;
                    }
                    Dictionary<TKey2, Dictionary<TKey3, TValue>> currentDict = _dictData[key1];

                    //Filter inputs that are known dictionary null keys
                    key2 = MultipleDictionary_ComparerHelper.GetKey<TKey2>(key2);
                    //Corrective measure: If does not contain, just return false
                    if (!currentDict.ContainsKey(key2))
                    {
                        return false;
                    }
                    Dictionary<TKey3, TValue> currentDict2 = currentDict[key2];

                    //Filter inputs that are known dictionary null keys
                    key3 = MultipleDictionary_ComparerHelper.GetKey<TKey3>(key3);
                    //Corrective measure: If does not contain, just return false
                    if (!currentDict2.ContainsKey(key3))
                    {
                        return false;
                    }

                    // The element is removed before the parent levels are checked for emptiness.
                    // The pruning below relies on this updated count.
                    currentDict2.Remove(key3);

                    //Make sure not to waste memory or the NULL behaviors of this class by having accessory dictionaries with no key in this object
                    if (currentDict2.Count < 1)
                    {
                        currentDict.Remove(key2);

                        // The outer entry goes only when its last middle dictionary has gone.
                        // Removing one of two middle keys under the same key1 keeps that key1.
                        if (currentDict.Count < 1)
                        {
                            _dictData.Remove(key1);
                        }
                    }

                    // This runs only after an element was actually removed. A Remove call that
                    // finds no match leaves the enumerators and the cached count untouched.
                    ElementListChanged();

                    return true;
                }
            }
            catch (Exception e)
            {
                throw new Exception("TripleDictionary.Remove error: ", e);
            }
        }

        /// <summary>
        /// This should reset the count of elements in this class, as current certain to have changed.
        /// Also needs to be invalidated any enumerators.  Because there's no way of telling which are currently
        /// "in play" vs. just sitting idle in memory, invalidate all of them.  Hopefully, most have been disposed already.
        /// </summary>
        protected virtual void ElementListChanged()
        {
            // Clearing to null forces Count to recompute under the lock on its next read.
            _count = null;

            // Every enumerator ever handed out and not yet disposed is in this list. Each one is
            // marked invalid, whether or not it is still being used.
            foreach (TripleEnumerator loopEnumerator in _enumerators)
            {
                loopEnumerator.SetToInvalid();
            }
        }

        /// <summary>
        /// Checks to whether 3 keys are contained in this TripleDictionary
        /// </summary>
        /// <param name="key1">Location-identification key for 1st dictionary</param>
        /// <param name="key2">Location-identification key for 2nd dictionary</param>
        /// <param name="key3">Location-identification key for 3rd dictionary</param>
        /// <returns>True, if this TripleDictionary is found, otherwise false</returns>
        public bool ContainsKeys(TKey1 key1, TKey2 key2, TKey3 key3)
        {
            try
            {
                //Filter inputs that are known dictionary null keys
                key1 = MultipleDictionary_ComparerHelper.GetKey<TKey1>(key1);
                lock (_lock)
                {
                    //Corrective measure: If does not contain, just return false
                    if (!_dictData.ContainsKey(key1))
                    {
                        return false;
                    }

                    //Filter inputs that are known dictionary null keys
                    Dictionary<TKey2, Dictionary<TKey3, TValue>> currentDict = _dictData[key1];
                    key2 = MultipleDictionary_ComparerHelper.GetKey<TKey2>(key2);
                    //Corrective measure: If does not contain, just return false
                    if (!currentDict.ContainsKey(key2))
                    {
                        return false;
                    }

                    //Filter inputs that are known dictionary null keys
                    Dictionary<TKey3, TValue> currentDict2 = currentDict[key2];
                    key3 = MultipleDictionary_ComparerHelper.GetKey<TKey3>(key3);
                    //Corrective measure: If does not contain, just return false
                    if (!currentDict2.ContainsKey(key3))
                    {
                        return false;
                    }

                    // All three levels matched. This is true even if the stored value equals
                    // NULL_VALUE.
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new Exception("TripleDictionary.ContainsKeys error: ", e);
            }
        }

        /// <summary>
        ///     Returns an instance of an IEnumerator
        ///     <returns>An IEnumerator for this collection</returns>
        /// </summary>
        public TripleEnumerator GetEnumerator()
        {
            try
            {
                lock (_lock)
                {
                    // The enumerator is registered under the same lock that the setter and Remove
                    // take. A change made after this point will therefore always reach it.
                    TripleEnumerator enumerator = new TripleEnumerator(this);
                    _enumerators.Add(enumerator);
                    return enumerator;
                }
            }
            catch (Exception e)
            {
                throw new Exception("TripleDictionary.GetEnumerator error: ", e);
            }
        }

        #region IEnumerable<Quadruple<TKey1, TKey2, TKey3, TValue>> Members

        IEnumerator<Quadruple<TKey1, TKey2, TKey3, TValue>> IEnumerable<Quadruple<TKey1, TKey2, TKey3, TValue>>.GetEnumerator()
        {
            // This is the same registered enumerator as the public GetEnumerator, so foreach
            // through the interface is invalidated by changes too.
            return GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        ///     Returns an instance of an IEnumerator
        /// </summary>
        /// <returns>An IEnumerator for this collection</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the keys for the first dictionary
        /// </summary>
        public IEnumerable<TKey1> Keys1
        {
            get{
                try {
                    lock (_lock)
                {
                    // Stored keys are passed back through GetOriginalForKey with the matching
                    // comparer. Callers then see keys in the form they supplied, not the form
                    // GetKey stored.
                    return _dictData.Keys.Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer1)).ToList();
                }
        }
                catch (Exception e)
                {
                    throw new Exception("TripleDictionary.get_Keys1 error: ", e);
                }
            }
        }

        /// <summary>
        ///     Gets the keys for the second dictionary
        /// </summary>
        public IEnumerable<TKey2> Keys2
        {
            get{
                try {
                    lock (_lock)
                {
                    // Keys2 comes from every middle dictionary, so the same key2 appears once for
                    // each key1 under which it is stored.
                    return
                            _dictData.SelectMany(kvp1 => kvp1.Value.Select(kvp => kvp.Key)).Select(
                            k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer2)).ToList();
                }
        } 
                catch (Exception e)
                {
                throw new Exception("TripleDictionary.get_Keys2 error: ", e);
                }

            }
        }

        /// <summary>
        ///     Gets the keys for the third dictionary
        /// </summary>
        public IEnumerable<TKey3> Keys3
        {
            get
            {
                try
                {
                    lock (_lock)
                    {
                    // Keys3 likewise repeats a key3 once for each (key1, key2) branch that holds
                    // it.
                    return
                        _dictData.SelectMany(kvp1 => kvp1.Value.SelectMany(kvp2 => kvp2.Value.Select(kvp => kvp.Key))).Select(
                        k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, _comparer3)).ToList();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("TripleDictionary.get_Keys3 error: ", e);
                }
            }
        }

        /// <summary>
        ///     Gets the values for this structure
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get
            {
                try
                {
                    lock (_lock)
                    {
                        // One value is produced per stored element, in the same nesting order the
                        // enumerator walks.
                        return
                            _dictData.SelectMany(
                                kvp1 => kvp1.Value.SelectMany(kvp2 => kvp2.Value.Select(kvp => kvp.Value))).ToList();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("TripleDictionary.get_Values error: ", e);
                }
            }
        }

        /// <summary>
        ///     Gets the count of elements in this collection
        /// </summary>
        public int Count
        {
            get
            {
                try
                {
                    lock (_lock)
                    {
                        // The count is recomputed only after a change has cleared the cache. It is
                        // the sum of the innermost dictionary sizes. For example, key1 A holding
                        // inner counts 2 and 3, plus key1 B holding 1, gives 6.
                        if (_count == null)
                        {
                            _count =
                                _dictData.SelectMany(kvp1 => kvp1.Value.Select(kvp2 => kvp2.Value.Count)).Sum(
                                    v => v);
                        }
                        return (int)_count;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("TripleDictionary.get_Count error: ", e);
                }
            }
        }

        #endregion

        #region Private Fields And Classes

        /// <summary>
        /// This needs to be passed down to the accessory dictionaries
        /// </summary>
        protected readonly IEqualityComparer<TKey1> _comparer1;
        /// <summary>
        /// This needs to be passed down to the accessory dictionaries
        /// </summary>
        protected readonly IEqualityComparer<TKey2> _comparer2;
        /// <summary>
        /// This needs to be passed down to the accessory dictionaries
        /// </summary>
        protected readonly IEqualityComparer<TKey3> _comparer3;

        /// <summary>
        /// Main dictionary
        /// </summary>
        protected readonly Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>> _dictData;

        /// <summary>
        /// An enumerator can be created to quickly and easily mimic returning empty items
        /// </summary>
        public static readonly TKey1 NULL_KEY_1;
        /// <summary>
        /// An enumerator can be created to quickly and easily mimic returning empty items
        /// </summary>
        public static readonly TKey2 NULL_KEY_2;
        /// <summary>
        /// An enumerator can be created to quickly and easily mimic returning empty items
        /// </summary>
        public static readonly TKey3 NULL_KEY_3;
        /// <summary>
        /// Is returned for Get index ([ ]) when a key is not found.
        /// </summary>
        public static readonly TValue NULL_VALUE;

        /// <summary>
        /// This should be set to a default enumerator at group 1 (outermost /  key 1) level
        /// </summary>
        protected static readonly Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>>.Enumerator NULL_MAIN_ENUMERATOR;
        /// <summary>
        /// This should be set to a default enumerator at group 2 
        /// </summary>
        protected static readonly Dictionary<TKey2, Dictionary<TKey3, TValue>>.Enumerator NULL_ACCESSORY_ENUMERATOR_1;
        /// <summary>
        /// This should be set to a default enumerator at group 3 (innermost / key 3) level
        /// </summary>
        protected static readonly Dictionary<TKey3, TValue>.Enumerator NULL_ACCESSORY_ENUMERATOR_2;

        /// <summary>
        /// A count of elements, which this class caches for speed and to protect against mid-enumeration exceptions
        /// </summary>
        private int? _count;


        /// <summary>
        /// This list must always be maintained regardless of structure, otherwise enumerators can throw unusably strange and deep exceptions
        /// while they are enumerating, sometimes inducing infinite loops as they try to plod along (although it I believe I've cured this)
        /// </summary>
        private readonly List<TripleEnumerator> _enumerators = new List<TripleEnumerator>();

        /// <summary>
        /// Locking object.
        /// </summary>
        protected readonly object _lock = new object();

        /// <summary>
        ///     Class enumerator
        /// </summary>
        public class TripleEnumerator : IEnumerator<Quadruple<TKey1, TKey2, TKey3, TValue>>
        {
            #region Private Fields

            /// <summary>
            /// The dictionary this enumerator is based on
            /// </summary>
            private readonly TripleDictionary<TKey1, TKey2, TKey3, TValue> _dict;

            /// <summary>
            /// Enumerator over the outermost dictionary
            /// </summary>
            private Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>>.Enumerator _mainEnumerator;

            /// <summary>
            /// Enumerator over the current middle dictionary
            /// </summary>
            private Dictionary<TKey2, Dictionary<TKey3, TValue>>.Enumerator _accessoryEnumerator1;

            /// <summary>
            /// Enumerator over the current innermost dictionary
            /// </summary>
            private Dictionary<TKey3, TValue>.Enumerator _accessoryEnumerator2;

            /// <summary>
            /// Whether this enumerator can no longer be used
            /// </summary>
            private bool _invalid;

            #endregion

            #region Constructors

            /// <summary>
            ///     Specific Constructor
            /// <param name="dict">The dictionary this enumerator is based on</param>
            ///     <returns>A TripleEnumerator for this collection</returns>
            /// </summary>
            public TripleEnumerator(TripleDictionary<TKey1, TKey2, TKey3, TValue> dict)
            {
                try
                {
                    if (dict == null)
                    {
                        // This is caught just below and rethrown wrapped in a plain Exception, so
                        // callers do not receive ArgumentNullException directly.
                        throw new ArgumentNullException("Dictionary");
                    }
                    lock (dict._lock) 
                {
                        _dict = dict;
                        // Starting from default enumerators is what MoveNext uses to detect that
                        // enumeration has not begun.
                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("TripleEnumerator.Constructor error: ", e);
                }
            }

        #endregion

        #region IEnumerator<Quadruple<TKey1, TKey2, TKey3, TValue>> Members

        /// <summary>
        ///     Returns a Quadruple with the three keys and the value
        /// </summary>
        public Quadruple<TKey1, TKey2, TKey3, TValue> Current
        {
            get{
                try {
                lock (_dict._lock) 
                {
                    // The validity check runs before any enumerator is read. Reading a dictionary
                    // enumerator after that dictionary changed would fail in a less readable way.
                    TestIfInvalid();

                    // Before the first MoveNext, or after an empty start, no level is positioned.
                    // The quadruple of static NULL fields is returned instead of reading
                    // unpositioned enumerators.
                    if (CollectionsHelper.IsDefault(_mainEnumerator))
                    {
                        return new Quadruple<TKey1, TKey2, TKey3, TValue>(NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_VALUE);
                    }

                    KeyValuePair<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>> loopKvp =
                        _mainEnumerator.Current;
                    KeyValuePair<TKey2, Dictionary<TKey3, TValue>> loopKvp2 = _accessoryEnumerator1.Current;
                    KeyValuePair<TKey3, TValue> loopKvp3 = _accessoryEnumerator2.Current;

                    return new Quadruple<TKey1, TKey2, TKey3, TValue>(loopKvp.Key, loopKvp2.Key, loopKvp3.Key,
                        loopKvp3.Value);
                }
        }
                catch (Exception e)
                {
                    throw new Exception("TripleEnumerator.get_Current error: ", e);
                }
            }
        }

        #endregion

        #region IEnumerator Members

        /// <summary>
        ///     Returns the current item in the collection
        ///     <returns>A Quadruple with the three keys and the value</returns>
        /// </summary>
        object IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        ///     Moves to the next item in the collection
        ///     <returns>True if there is another item, otherwise false</returns>
        /// </summary>
        public bool MoveNext()
        {
            try
            {
                lock (_dict._lock) 
                {
                    TestIfInvalid();

                    // A default outer enumerator means enumeration has not started. The first call
                    // has to build the whole chain, outer to inner, and position all three levels
                    // on the first stored element.
                    if (CollectionsHelper.IsDefault(_mainEnumerator))
                    {
                        bool success = false;
                        _mainEnumerator = _dict._dictData.GetEnumerator();
                        if (_mainEnumerator.MoveNext())
                        {
                            _accessoryEnumerator1 = _mainEnumerator.Current.Value.GetEnumerator();
                            if (_accessoryEnumerator1.MoveNext())
                            {
                                _accessoryEnumerator2 = _accessoryEnumerator1.Current.Value.GetEnumerator();
                                if (_accessoryEnumerator2.MoveNext())
                                {
                                    success = true;
                                }
                            }
                        }

                        // If any level was empty, all three enumerators are put back to their
                        // default values. Current then reports the empty quadruple, and a later
                        // MoveNext starts again from the beginning.
                        if (!success)
                        {
                            _mainEnumerator = NULL_MAIN_ENUMERATOR;
                            _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                            _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                            return false;
                        }

                        return true;
                    }

                    // Each pass tries the innermost level first, then the middle, then the outer.
                    // A fresh enumerator sits before its first element, so the loop goes round
                    // again to call MoveNext on it. Empty inner dictionaries are simply skipped.
                    // For example, with key1 A holding {x:{1,2}} and key1 B holding {y:{3}}, the
                    // calls yield (A,x,1), (A,x,2), (B,y,3) and then false.
                    while (true)
                    {
                        if (_accessoryEnumerator2.MoveNext())
                        {
                            return true;
                        }
                        if (_accessoryEnumerator1.MoveNext())
                        {
                            _accessoryEnumerator2 = _accessoryEnumerator1.Current.Value.GetEnumerator();
                        }
                        else if (_mainEnumerator.MoveNext())
                        {
                            // Only the middle enumerator is replaced here. The innermost one is
                            // still the exhausted one, so the next pass fails on it, falls through
                            // to the new middle enumerator, and builds a fresh innermost
                            // enumerator from that.
                            _accessoryEnumerator1 = _mainEnumerator.Current.Value.GetEnumerator();
                        }
                        else
                        {
                            // The exhausted enumerators are left in place rather than reset.
                            // Further MoveNext calls therefore keep returning false until Reset is
                            // called.
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("TripleEnumerator.MoveNext error: ", e);
            }
        }

        /// <summary>
        ///     Resets this IEnumerator
        /// </summary>
        public void Reset()
        {
            try
            {
                lock (_dict._lock) 
                {

                    // Clearing the flag lets an enumerator that was invalidated by a change be
                    // used again. Enumeration restarts from the first element.
                    _invalid = false;

                    _mainEnumerator = NULL_MAIN_ENUMERATOR;
                    _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                    _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                }
            }
            catch (Exception e)
            {
                throw new Exception("TripleEnumerator.Reset error: ", e);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes this class and removes it from instances in the list of enumerators.
        /// </summary>
        public void Dispose()
        {
            try
            {
                lock (_dict._lock) 
                {

                    // After disposal every member except Reset throws InvalidOperationException
                    // through TestIfInvalid.
                    _invalid = true; 

                    _mainEnumerator = NULL_MAIN_ENUMERATOR;
                    _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                    _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;

                    // Only disposed enumerators leave the list. Enumerators that are never
                    // disposed stay referenced here and keep being invalidated on every change.
                    if (_dict._enumerators.Contains(this))
                    {
                        _dict._enumerators.Remove(this);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures during Dispose are logged and swallowed, so disposal never throws to
                // the caller.
                SCLogger.Log("TripleEnumerator.Dispose error: " + e.FullMessage_ForLog());
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Throws exception if current enumerator is invalid in any sense.
        /// </summary>
        private void TestIfInvalid()
        {
            // The flag is read under the dictionary's lock, so an invalidation made by another
            // thread during a change is seen here.
            lock (_dict._lock)
            {
                if (_invalid)
                {
                    throw new InvalidOperationException("This TripleEnumerator is invalid because its parent directory has been changed.");
                }
            }
        }

        /// <summary>
        /// Sets the current enumerator to invalid state.  This causes it to be unable to be used anymore.
        /// </summary>
        internal void SetToInvalid()
        {
            // This is called from ElementListChanged while the dictionary lock is already held.
            // Taking the same lock again is allowed because Monitor locks are re-entrant.
            lock (_dict._lock)
            {
                _invalid = true;
            }
        }

        #endregion

        }

        #endregion
	}

    /// <summary>
    /// This structure holds two keys and a value.
    /// </summary>
    public struct Triple <TKey1, TKey2, TValue>
    {
        /// <summary>
        /// Overloaded Constructor (with Values)
        /// </summary>
        /// <param name="key1">Key 1</param>
        /// <param name="key2">Key 2</param>
        /// <param name="value">Value</param>
        public Triple(TKey1 key1, TKey2 key2, TValue value)
        {
            Key1 = key1;
            Key2 = key2;
            Value = value;
        }

        /// <summary>
        /// Key 1
        /// </summary>
        public readonly TKey1 Key1;
        /// <summary>
        /// Key 2
        /// </summary>
        public readonly TKey2 Key2;
        
        /// <summary>
        /// The value for the keyed record.
        /// </summary>
        public readonly TValue Value;
        
        /// <summary>
        /// Static information that is sometimes returned.
        /// </summary>
        public static readonly Triple<TKey1, TKey2, TValue> NULL = new Triple<TKey1, TKey2, TValue>(default(TKey1), default(TKey2), default(TValue));
    }

    /// <summary>
    /// This structure is used for enumeration on Triple Dictionary.
    /// </summary>
	public struct Quadruple<TKey1, TKey2, TKey3, TValue>
	{
        /// <summary>
        /// Overloaded Constructor (with Values)
        /// </summary>
        /// <param name="key1">Key 1</param>
        /// <param name="key2">Key 2</param>
        /// <param name="key3">Key 3</param>
        /// <param name="value">Value</param>
        public Quadruple(TKey1 key1, TKey2 key2, TKey3 key3, TValue value)
        {
            // The enumerator yields one Quadruple per stored element, holding the three keys and
            // the value.
            Key1 = key1;
            Key2 = key2;
            Key3 = key3;
            Value = value;
        }

        /// <summary>
        /// Key 1
        /// </summary>
        public readonly TKey1 Key1;
        /// <summary>
        /// Key 2
        /// </summary>
        public readonly TKey2 Key2;
        /// <summary>
        /// Key 3
        /// </summary>
        public readonly TKey3 Key3;

        /// <summary>
        /// The value for the keyed record.
        /// </summary>
        public readonly TValue Value;
    }

    /// <summary>
    /// This structure holds four keys and a value.
    /// </summary>
    /// <typeparam name="TKey1">Key 1</typeparam>
    /// <typeparam name="TKey2">Key 2</typeparam>
    /// <typeparam name="TKey3">Key 3</typeparam>
    /// <typeparam name="TKey4">Key 4</typeparam>
    /// <typeparam name="TValue">The value for the keyed record.</typeparam>
    public struct Quintuple<TKey1, TKey2, TKey3, TKey4, TValue>
    {
        /// <summary>
        /// Overloaded Constructor (with Values)
        /// </summary>
        /// <param name="key1">Key 1</param>
        /// <param name="key2">Key 2</param>
        /// <param name="key3">Key 3</param>
        /// <param name="key4">Key 4</param>
        /// <param name="value">Value</param>
        public Quintuple(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TValue value)
        {
            Key1 = key1;
            Key2 = key2;
            Key3 = key3;
            Key4 = key4;
            Value = value;
        }

        /// <summary>
        /// Key 1
        /// </summary>
        public readonly TKey1 Key1;
        /// <summary>
        /// Key 2
        /// </summary>
        public readonly TKey2 Key2;
        /// <summary>
        /// Key 3
        /// </summary>
        public readonly TKey3 Key3;
        /// <summary>
        /// Key 4
        /// </summary>
        public readonly TKey4 Key4;

        /// <summary>
        /// The value for the keyed record.
        /// </summary>
        public readonly TValue Value;
    }


    /// <summary>
    /// This structure holds five keys and a value.
    /// </summary>
    /// <typeparam name="TKey1">Key 1</typeparam>
    /// <typeparam name="TKey2">Key 2</typeparam>
    /// <typeparam name="TKey3">Key 3</typeparam>
    /// <typeparam name="TKey4">Key 4</typeparam>
    /// <typeparam name="TKey5">Key 5</typeparam>
    /// <typeparam name="TValue">The value for the keyed record.</typeparam>
    public struct Sextuple<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>
    {
        /// <summary>
        /// Overloaded Constructor (with Values)
        /// </summary>
        /// <param name="key1">Key 1</param>
        /// <param name="key2">Key 2</param>
        /// <param name="key3">Key 3</param>
        /// <param name="key4">Key 4</param>
        /// <param name="key5">Key 5</param>
        /// <param name="value">Value</param>
        public Sextuple(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TValue value)
        {
            Key1 = key1;
            Key2 = key2;
            Key3 = key3;
            Key4 = key4;
            Key5 = key5;
            Value = value;
        }

        /// <summary>
        /// Key 1
        /// </summary>
        public readonly TKey1 Key1;
        /// <summary>
        /// Key 2
        /// </summary>
        public readonly TKey2 Key2;
        /// <summary>
        /// Key 3
        /// </summary>
        public readonly TKey3 Key3;
        /// <summary>
        /// Key 4
        /// </summary>
        public readonly TKey4 Key4;
        /// <summary>
        /// Key 5
        /// </summary>
        public readonly TKey5 Key5;

        /// <summary>
        /// The value for the keyed record.
        /// </summary>
        public readonly TValue Value;
    }

    /// <summary>
    /// This structure holds six keys and a value.
    /// </summary>
    /// <typeparam name="TKey1">Key 1</typeparam>
    /// <typeparam name="TKey2">Key 2</typeparam>
    /// <typeparam name="TKey3">Key 3</typeparam>
    /// <typeparam name="TKey4">Key 4</typeparam>
    /// <typeparam name="TKey5">Key 5</typeparam>
    /// <typeparam name="TKey6">Key 6</typeparam>
    /// <typeparam name="TValue">The value for the keyed record.</typeparam>
    public struct Septuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>
    {
        /// <summary>
        /// Overloaded Constructor (with Values)
        /// </summary>
        /// <param name="key1">Key 1</param>
        /// <param name="key2">Key 2</param>
        /// <param name="key3">Key 3</param>
        /// <param name="key4">Key 4</param>
        /// <param name="key5">Key 5</param>
        /// <param name="key6">Key 6</param>
        /// <param name="value">Value</param>
        public Septuple(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TKey6 key6, TValue value)
        {
            Key1 = key1;
            Key2 = key2;
            Key3 = key3;
            Key4 = key4;
            Key5 = key5;
            Key6 = key6;
            Value = value;
        }

        /// <summary>
        /// Key 1
        /// </summary>
        public readonly TKey1 Key1;
        /// <summary>
        /// Key 2
        /// </summary>
        public readonly TKey2 Key2;
        /// <summary>
        /// Key 3
        /// </summary>
        public readonly TKey3 Key3;
        /// <summary>
        /// Key 4
        /// </summary>
        public readonly TKey4 Key4;
        /// <summary>
        /// Key 5
        /// </summary>
        public readonly TKey5 Key5;
        /// <summary>
        /// Key 6
        /// </summary>
        public readonly TKey6 Key6;

        /// <summary>
        /// The value for the keyed record.
        /// </summary>
        public readonly TValue Value;
    }

    /// <summary>
    /// This structure holds seven keys and a value.
    /// </summary>
    /// <typeparam name="TKey1">Key 1</typeparam>
    /// <typeparam name="TKey2">Key 2</typeparam>
    /// <typeparam name="TKey3">Key 3</typeparam>
    /// <typeparam name="TKey4">Key 4</typeparam>
    /// <typeparam name="TKey5">Key 5</typeparam>
    /// <typeparam name="TKey6">Key 6</typeparam>
    /// <typeparam name="TKey7">Key 7</typeparam>
    /// <typeparam name="TValue">The value for the keyed record.</typeparam>
    public struct Octuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7, TValue>
    {
        /// <summary>
        /// Overloaded Constructor (with Values)
        /// </summary>
        /// <param name="key1">Key 1</param>
        /// <param name="key2">Key 2</param>
        /// <param name="key3">Key 3</param>
        /// <param name="key4">Key 4</param>
        /// <param name="key5">Key 5</param>
        /// <param name="key6">Key 6</param>
        /// <param name="key7">Key 7</param>
        /// <param name="value">Value</param>
        public Octuple(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TKey6 key6, TKey7 key7, TValue value)
        {
            Key1 = key1;
            Key2 = key2;
            Key3 = key3;
            Key4 = key4;
            Key5 = key5;
            Key6 = key6;
            Key7 = key7;
            Value = value;
        }

        /// <summary>
        /// Key 1
        /// </summary>
        public readonly TKey1 Key1;
        /// <summary>
        /// Key 2
        /// </summary>
        public readonly TKey2 Key2;
        /// <summary>
        /// Key 3
        /// </summary>
        public readonly TKey3 Key3;
        /// <summary>
        /// Key 4
        /// </summary>
        public readonly TKey4 Key4;
        /// <summary>
        /// Key 5
        /// </summary>
        public readonly TKey5 Key5;
        /// <summary>
        /// Key 6
        /// </summary>
        public readonly TKey6 Key6;
        /// <summary>
        /// Key 7
        /// </summary>
        public readonly TKey7 Key7;

        /// <summary>
        /// The value for the keyed record.
        /// </summary>
        public readonly TValue Value;
    }
}
