/*
 * Keeps values that carry their own three keys in the three-level nested dictionary of
 * TripleDictionary. Callers read, write, remove and test entries by passing any IWith3Keys object,
 * whose keys are read off it, and a default object stands for the NULL_KEY_1..NULL_KEY_3 slot.
 * ThreeKeyEnumerator yields the stored values by walking the levels of _dictData with one
 * Dictionary enumerator per level, taking the shared _lock in each member. The dictionary
 * remembers every enumerator it hands out in _enumerators2 until that enumerator is disposed, and
 * its ElementListChanged override flags them, so use after a content change throws. Most public
 * members rethrow failures wrapped in an Exception naming the member.
 */
namespace CalvaNor.Base
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    ///     Represents a dictionary that hold up to three keys per value. It is a union type of (ThreePrimaryKey x Value)
    ///     and (SecondaryKey x ThreePrimaryKey) (three times for three primary keys). Therefore, it can contain three
    ///     differently typed primary keys.
    /// </summary>
    [DebuggerDisplay("ThreeKeyDictionary`4 (Count = {Count})")]
    public class ThreeKeyDictionary<TKey1, TKey2, TKey3, TValue> : TripleDictionary<TKey1, TKey2, TKey3, TValue>, IEnumerable<TValue>
        where TValue : IWith3Keys<TKey1, TKey2, TKey3>
    {
        /// <summary>
        /// Enumerators that have been handed out and not yet disposed. This list is the only link
        /// ElementListChanged has to them, so an enumerator that is never disposed is flagged on
        /// every change.
        /// </summary>
        private readonly List<ThreeKeyEnumerator> _enumerators2 = new List<ThreeKeyEnumerator>();

        /// <summary>
        /// Creates an empty dictionary; the comparers go to the base constructor, one per key
        /// level.
        /// </summary>
        public ThreeKeyDictionary(
            IEqualityComparer<TKey1> comparer1 = null,
            IEqualityComparer<TKey2> comparer2 = null,
            IEqualityComparer<TKey3> comparer3 = null)
            : base(comparer1, comparer2, comparer3)
        {
        }

        /// <summary>
        /// Adds the elements of values one by one through the three-key setter. A null values
        /// leaves the dictionary empty. A default element skips key access and lands under
        /// NULL_KEY_1..NULL_KEY_3, and elements sharing all three keys target the same slot.
        /// </summary>
        public ThreeKeyDictionary(IEnumerable<TValue> values, IEqualityComparer<TKey1> comparer1 = null,
            IEqualityComparer<TKey2> comparer2 = null, IEqualityComparer<TKey3> comparer3 = null)
            : this(comparer1, comparer2, comparer3)
        {
            try
            {
                if (values != null)
                    foreach (var value in values)
                        if (CollectionsHelper.IsDefault(value))
                            this[NULL_KEY_1, NULL_KEY_2, NULL_KEY_3] =
                                value;
                        else
                            this[value.Key1, value.Key2, value.Key3] = value;
            }
            catch (Exception ex)
            {
                // The first failure stops the fill; the constructor then throws, so the partly
                // filled object is never returned.
                throw new Exception("ThreeKeyDictionary.Constructor-(value list) error: ", ex);
            }
        }

        /// <summary>
        /// Returns the entry previously under the value's three keys, read through the IWith3Keys
        /// indexer before the write replaces it. Example: with x stored under ("a",1,true),
        /// AddOrReplace(y) for a y keyed ("a",1,true) leaves y stored and returns x.
        /// </summary>
        public TValue AddOrReplace(TValue value)
        {
            try
            {
                var old = this[value];
                this[value] = value;
                return old;
            }
            catch (Exception ex)
            {
                throw new Exception("ThreeKeyDictionary.AddOrReplace error: ", ex);
            }
        }

        /// <summary>
        /// Write-only variant: a single indexer set, with no prior read and no return value.
        /// </summary>
        public void AddOrReplace2(TValue value)
        {
            try
            {
                this[value] = value;
            }
            catch (Exception ex)
            {
                throw new Exception("ThreeKeyDictionary.AddOrReplace2 error: ", ex);
            }
        }

        /// <summary>
        ///     Shortcut to GetValue and AddOrReplaceValue, similar to other dictionary types.
        ///     (Unlike in most cases, this one is only possible with Single-Value Elements.)
        ///     As soon as there would be returned a list of Values, this cannot be used, since Index operations can only
        ///     have a single return value.
        ///     GetValue returns the default value if nothing is found, as overload!
        /// </summary>
        public TValue this[IWith3Keys<TKey1, TKey2, TKey3> val]
        {
            // A default val is not asked for its keys; it reads the NULL_KEY slot. Any other val
            // is looked up by Key1, Key2 and Key3 through the base indexer.
            get
            {
                try
                {
                    return CollectionsHelper.IsDefault(val) ? this[NULL_KEY_1, NULL_KEY_2, NULL_KEY_3] :
                        this[val.Key1, val.Key2, val.Key3];
                }
                catch (Exception ex)
                {
                    throw new Exception("ThreeKeyDictionary.get_Index error: ", ex);
                }
            }
            // val chooses the slot and value is what is stored there. They are the same object in
            // AddOrReplace, but the setter does not require it.
            set
            {
                try
                {
                    if (CollectionsHelper.IsDefault(val))
                        this[NULL_KEY_1, NULL_KEY_2, NULL_KEY_3] = value;
                    else
                        this[val.Key1, val.Key2, val.Key3] = value;
                }
                catch (Exception ex)
                {
                    throw new Exception("ThreeKeyDictionary.set_Index error: ", ex);
                }
            }
        }


        /// <summary>
        ///     Removes a "pair" based on all three key values.
        /// </summary>
        public bool Remove(IWith3Keys<TKey1, TKey2, TKey3> value)
        {
            try
            {
                // A default argument removes the NULL_KEY entry; the result is the bool from the
                // base three-key Remove.
                return CollectionsHelper.IsDefault(value) ? Remove(NULL_KEY_1, NULL_KEY_2, NULL_KEY_3) :
                    Remove(value.Key1, value.Key2, value.Key3);
            }
            catch (Exception ex)
            {
                throw new Exception("ThreeKeyDictionary.Remove error: ", ex);
            }
        }

        /// <summary>
        /// After the base work, flags every enumerator still in _enumerators2 through SetToInvalid.
        /// Each one then throws on its next Current or MoveNext until it is Reset.
        /// </summary>
        protected override void ElementListChanged()
        {
            base.ElementListChanged();
            foreach (var enumerator in _enumerators2)
                enumerator.SetToInvalid();
        }


        /// <summary>
        ///     Search for an object with three keys, returns bool(is found?).
        /// </summary>
        public bool ContainsValue(IWith3Keys<TKey1, TKey2, TKey3> value)
        {
            try
            {
                // Tests by keys only, so any object with the same three keys matches the stored
                // value.
                return CollectionsHelper.IsDefault(value) ? ContainsKeys(NULL_KEY_1, NULL_KEY_2, NULL_KEY_3) :
                    ContainsKeys(value.Key1, value.Key2, value.Key3);
            }
            catch (Exception ex)
            {
                throw new Exception("ThreeKeyDictionary.ContainsValue error: ", ex);
            }
        }

        /// <summary>
        /// Builds and registers the enumerator under _lock. foreach binds to this public method,
        /// and its implicit Dispose unregisters the enumerator again.
        /// </summary>
        public ThreeKeyEnumerator GetEnumerator()
        {
            try
            {
                lock (_lock)
                {
                    var enumerator = new ThreeKeyEnumerator(this);
                    _enumerators2.Add(enumerator);
                    return enumerator;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ThreeKeyDictionary.GetEnumerator error: ", ex);
            }
        }

        /// <summary>
        /// Callers that use the interface get the same registered enumerator and the same
        /// invalidation.
        /// </summary>
        IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Passes through to the base enumerator of key-key-key-value tuples. That enumerator is
        /// not put in _enumerators2, so the override above does not flag it.
        /// </summary>
        public IEnumerator<Quadruple<TKey1, TKey2, TKey3, TValue>> GetQuadrupelEnumerator()
        {
            return base.GetEnumerator();
        }

        /// <summary>
        /// Walks the values depth-first with three Dictionary enumerators, outer to inner.
        /// NULL_MAIN_ENUMERATOR in _mainEnumerator, recognised with CollectionsHelper.IsDefault,
        /// marks the not-started state.
        /// </summary>
        public class ThreeKeyEnumerator : IEnumerator<TValue>
        {
            private readonly ThreeKeyDictionary<TKey1, TKey2, TKey3, TValue> _dict;
            /// <summary>
            /// These are struct enumerators held in writable fields and advanced in place; reading
            /// them into locals would move copies and lose the position.
            /// </summary>
            private Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, TValue>>>.Enumerator _mainEnumerator;
            private Dictionary<TKey2, Dictionary<TKey3, TValue>>.Enumerator _accessoryEnumerator1;
            private Dictionary<TKey3, TValue>.Enumerator _accessoryEnumerator2;
            /// <summary>
            /// Raised by SetToInvalid or Dispose; only Reset lowers it.
            /// </summary>
            private bool _invalid;


            /// <summary>
            /// Leaves all three enumerators at their NULL markers so that the first MoveNext takes
            /// the opening path. A null dictionary fails with ArgumentNullException wrapped in
            /// Exception.
            /// </summary>
            public ThreeKeyEnumerator(ThreeKeyDictionary<TKey1, TKey2, TKey3, TValue> dictionary)
            {
                try
                {
                    if (dictionary == null)
                        throw new ArgumentNullException("Dictionary");
                    lock (dictionary._lock)
                    {
                        _dict = dictionary;
                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("ThreeKeyEnumerator.Constructor error: ", ex);
                }
            }

            public TValue Current
            {
                get
                {
                    try
                    {
                        lock (_dict._lock)
                        {
                            TestIfInvalid();
                            // Returns NULL_VALUE before the first successful MoveNext or after
                            // Reset; otherwise returns the value at the innermost enumerator's
                            // current position.
                            return CollectionsHelper.IsDefault(_mainEnumerator) ? NULL_VALUE :
                                _accessoryEnumerator2.Current.Value;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("ThreeKeyEnumerator.get_Current error: ", ex);
                    }
                }
            }

            object IEnumerator.Current => Current;

            public bool MoveNext()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        TestIfInvalid();
                        // First call: open every level and step through them, skipping empty
                        // dictionaries. The walk only counts as started if all three levels
                        // yield an element.
                        if (CollectionsHelper.IsDefault(_mainEnumerator))
                        {
                            var success = false;
                            _mainEnumerator = _dict._dictData.GetEnumerator();
                            while (_mainEnumerator.MoveNext())
                            {
                                _accessoryEnumerator1 = _mainEnumerator.Current.Value.GetEnumerator();
                                // The inner loop moves to the next second key when the third-level
                                // dictionary under the current one is empty. The outer loop moves
                                // to the next first key when nothing under it yields an element.
                                while (_accessoryEnumerator1.MoveNext())
                                {
                                    _accessoryEnumerator2 = _accessoryEnumerator1.Current.Value.GetEnumerator();
                                    if (_accessoryEnumerator2.MoveNext())
                                    {
                                        success = true;
                                        break;
                                    }
                                }

                                if (success)
                                    break;
                            }

                            // If no element was found, everything returns to the not-started
                            // state. A later MoveNext then retries from the top instead of working
                            // with half-initialised enumerators.
                            if (success == false)
                            {
                                _mainEnumerator = NULL_MAIN_ENUMERATOR;
                                _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                                _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                                return false;
                            }

                            return true;
                        }

                        // Advances the innermost level first. When the third level runs out, the
                        // second moves and a new third-level enumerator is opened. When the second
                        // runs out, the main one moves and a new second-level enumerator is
                        // opened; the stale third-level enumerator then fails its MoveNext on the
                        // next pass, which sends control back to the second level. Example: key
                        // paths (1,a,x), (1,a,y), (2,b,z) come out x, y, z, and the step to z
                        // takes three passes of the loop.
                        while (true)
                        {
                            if (_accessoryEnumerator2.MoveNext())
                                return true;
                            if (_accessoryEnumerator1.MoveNext())
                            {
                                _accessoryEnumerator2 = _accessoryEnumerator1.Current.Value.GetEnumerator();
                                continue;
                            }

                            if (_mainEnumerator.MoveNext())
                            {
                                _accessoryEnumerator1 = _mainEnumerator.Current.Value.GetEnumerator();
                                continue;
                            }

                            // Reached only when the main level is exhausted; the exhausted
                            // enumerators stay in place, so repeated calls keep returning false.
                            break;
                        }

                        return false;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("ThreeKeyEnumerator.MoveNext error: ", ex);
                }
            }

            /// <summary>
            /// Also clears _invalid, so the enumerator can be reused after the dictionary changed;
            /// the next MoveNext starts over on the current content.
            /// </summary>
            public void Reset()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        _invalid = false;
                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("ThreeKeyEnumerator.Reset error: ", ex);
                }
            }

            /// <summary>
            /// Invalidates and unregisters the enumerator; any error is logged through SCLogger
            /// rather than rethrown.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        _invalid = true;
                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;

                        if (_dict._enumerators2.Contains(this))
                            _dict._enumerators2.Remove(this);
                    }
                }
                catch (Exception ex)
                {
                    SCLogger.Log("ThreeKeyEnumerator.Dispose error: " + ex.FullMessage_ForLog());
                }
            }

            /// <summary>
            /// Current and MoveNext already hold _dict._lock when they call here. The C# lock is
            /// re-entrant for the same thread, so this nested lock does not block.
            /// </summary>
            private void TestIfInvalid()
            {
                lock (_dict._lock)
                {
                    if (_invalid)
                        throw new InvalidOperationException(
                            "This ThreeKeyEnumerator is invalid, because the content of the parent ThreeKeyDictionary has been changed.");
                }
            }

            /// <summary>
            /// Invoked by the dictionary's ElementListChanged for each enumerator in _enumerators2.
            /// </summary>
            internal void SetToInvalid()
            {
                lock (_dict._lock)
                {
                    _invalid = true;
                }
            }
        }
    }
}
