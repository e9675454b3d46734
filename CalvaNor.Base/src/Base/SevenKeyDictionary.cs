/*
 * Stores values under seven keys at once, with each value supplying its own keys through
 * IWith7Keys, on top of the SeptupleDictionary base, which holds the data as seven nested
 * Dictionary levels. Lookups, writes, removals and membership tests that take a value read its
 * Key1..Key7 and forward them to the base's seven-key members; values for which IsDefault holds go
 * to the NULL_KEY_1..NULL_KEY_7 slot instead. Enumeration yields only the values, through
 * SevenKeyEnumerator, which walks the nested levels like an odometer. Each enumerator handed out
 * is registered in _enumerators2, and ElementListChanged marks the registered ones invalid, so
 * their next MoveNext or Current throws until Reset.
 */
namespace CalvaNor.Base
{
    /// <summary>
    /// Also implements IEnumerable&lt;TValue&gt;, so foreach yields bare values rather than the
    /// base's key-and-value octuples; the constraint guarantees that every TValue can report its
    /// seven keys.
    /// </summary>
    public class SevenKeyDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7, TValue> : SeptupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7, TValue>, System.Collections.Generic.IEnumerable<TValue>, System.Collections.IEnumerable
        where TValue : IWith7Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7>
    {
        /// <summary>
        /// Passes each comparer unchanged to the base; a null argument leaves the comparer for that
        /// key level up to the base.
        /// </summary>
        public SevenKeyDictionary(System.Collections.Generic.IEqualityComparer<TKey1> comparer1 = null, System.Collections.Generic.IEqualityComparer<TKey2> comparer2 = null, System.Collections.Generic.IEqualityComparer<TKey3> comparer3 = null, System.Collections.Generic.IEqualityComparer<TKey4> comparer4 = null, System.Collections.Generic.IEqualityComparer<TKey5> comparer5 = null, System.Collections.Generic.IEqualityComparer<TKey6> comparer6 = null, System.Collections.Generic.IEqualityComparer<TKey7> comparer7 = null) : base(comparer1, comparer2, comparer3, comparer4, comparer5, comparer6, comparer7)
        {
        }

        /// <summary>
        /// Chains to the comparer constructor first, then writes each element through the seven-key
        /// indexer in list order, so an element sharing all seven keys with an earlier one is
        /// written to the same slot after it.
        /// </summary>
        public SevenKeyDictionary(System.Collections.Generic.IEnumerable<TValue> values, System.Collections.Generic.IEqualityComparer<TKey1> comparer1 = null, System.Collections.Generic.IEqualityComparer<TKey2> comparer2 = null, System.Collections.Generic.IEqualityComparer<TKey3> comparer3 = null, System.Collections.Generic.IEqualityComparer<TKey4> comparer4 = null, System.Collections.Generic.IEqualityComparer<TKey5> comparer5 = null, System.Collections.Generic.IEqualityComparer<TKey6> comparer6 = null, System.Collections.Generic.IEqualityComparer<TKey7> comparer7 = null) : this(comparer1, comparer2, comparer3, comparer4, comparer5, comparer6, comparer7)
        {
            try
            {
                // A null list is allowed, and nothing is inserted.
                if (values != null)
                {
                    foreach (TValue value in values)
                    {
                        // Values for which IsDefault holds are filed under the
                        // NULL_KEY_1..NULL_KEY_7 slot, so their own keys are never read.
                        if (value.IsDefault())
                        {
                            this[NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5, NULL_KEY_6, NULL_KEY_7] = value;
                        }
                        else
                        {
                            this[value.Key1, value.Key2, value.Key3, value.Key4, value.Key5, value.Key6, value.Key7] = value;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // A failure on any single element aborts construction and surfaces under this
                // prefix, with the original exception kept as InnerException.
                throw new System.Exception("SevenKeyDictionary.Constructor-(value list) error: ", e);
            }
        }

        /// <summary>
        /// Reads the entry stored under the value's keys, overwrites it, and returns what that
        /// earlier read produced, whatever the base indexer yields for a missing entry. Both steps
        /// go through the IWith7Keys indexer, so default values use the null-key slot.
        /// </summary>
        public TValue AddOrReplace(TValue value)
        {
            try
            {
                TValue tValue = this[value];
                this[value] = value;
                return tValue;
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SevenKeyDictionary.AddOrReplace error: ", e);
            }
        }

        /// <summary>
        /// Performs the same write as AddOrReplace without the preceding read, so nothing about the
        /// previous entry is returned.
        /// </summary>
        public void AddOrReplace2(TValue value)
        {
            try
            {
                this[value] = value;
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SevenKeyDictionary.AddOrReplace2 error: ", e);
            }
        }

        /// <summary>
        /// Addresses an entry by a key-bearing object instead of seven separate keys; the object
        /// need not be the stored value, only carry the same Key1..Key7.
        /// </summary>
        public TValue this[IWith7Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7> val]
        {
            get
            {
                try
                {
                    // IsDefault is checked before any Key property is touched, so a default
                    // argument maps to the null-key slot instead of having its keys read.
                    if (val.IsDefault())
                    {
                        return this[NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5, NULL_KEY_6, NULL_KEY_7];
                    }

                    return this[val.Key1, val.Key2, val.Key3, val.Key4, val.Key5, val.Key6, val.Key7];
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("SevenKeyDictionary.get_Index error: ", e);
                }
            }
            // The stored item is the assigned value, but its slot comes from val; the two can
            // carry different keys, and AddOrReplace passes the same object for both.
            set
            {
                try
                {
                    if (val.IsDefault())
                    {
                        this[NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5, NULL_KEY_6, NULL_KEY_7] = value;
                    }
                    else
                    {
                        this[val.Key1, val.Key2, val.Key3, val.Key4, val.Key5, val.Key6, val.Key7] = value;
                    }
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("SevenKeyDictionary.set_Index error: ", e);
                }
            }
        }

        /// <summary>
        /// Removes by key only: any object whose seven keys match removes the stored entry, and the
        /// base's result is returned as is.
        /// </summary>
        public bool Remove(IWith7Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7> value)
        {
            try
            {
                if (value.IsDefault())
                {
                    return Remove(NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5, NULL_KEY_6, NULL_KEY_7);
                }

                return Remove(value.Key1, value.Key2, value.Key3, value.Key4, value.Key5, value.Key6, value.Key7);
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SevenKeyDictionary.Remove error: ", e);
            }
        }

        /// <summary>
        /// Runs the base's handling first, then flags every enumerator that GetEnumerator handed
        /// out and that has not been disposed, so its next Current or MoveNext throws
        /// InvalidOperationException. Enumerators from GetOctupleEnumerator are not in this list.
        /// </summary>
        protected override void ElementListChanged()
        {
            base.ElementListChanged();
            foreach (SevenKeyEnumerator item in _enumerators2)
            {
                item.SetToInvalid();
            }
        }

        /// <summary>
        /// Only the seven keys are compared: a different object with the same keys as a stored
        /// value gives true.
        /// </summary>
        public bool ContainsValue(IWith7Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7> value)
        {
            try
            {
                if (value.IsDefault())
                {
                    return ContainsKeys(NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5, NULL_KEY_6, NULL_KEY_7);
                }

                return ContainsKeys(value.Key1, value.Key2, value.Key3, value.Key4, value.Key5, value.Key6, value.Key7);
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SevenKeyDictionary.ContainsValue error: ", e);
            }
        }


        /// <summary>
        /// Creates a new SevenKeyEnumerator and registers it under _lock so ElementListChanged can
        /// reach it; it stays registered until Dispose, which foreach calls when the loop ends.
        /// </summary>
        public SevenKeyEnumerator GetEnumerator()
        {
            try
            {
                lock (_lock)
                {
                    SevenKeyEnumerator sevenKeyEnumerator = new SevenKeyEnumerator(this);
                    _enumerators2.Add(sevenKeyEnumerator);
                    return sevenKeyEnumerator;
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SevenKeyDictionary.GetEnumerator error: ", e);
            }
        }

        /// <summary>
        /// The interface path returns the same tracked enumerator, so LINQ and other
        /// IEnumerable&lt;TValue&gt; consumers are invalidated on changes as well.
        /// </summary>
        System.Collections.Generic.IEnumerator<TValue> System.Collections.Generic.IEnumerable<TValue>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Exposes the base enumerator, which yields the seven keys together with the value as an
        /// Octuple and is not tracked in _enumerators2.
        /// </summary>
        public System.Collections.Generic.IEnumerator<Octuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7, TValue>> GetOctupleEnumerator()
        {
            return base.GetEnumerator();
        }

        /// <summary>
        /// Walks the nested dictionaries depth first with one enumerator per level, holding
        /// _dict._lock on every call; it can be used only while _invalid is false.
        /// </summary>
        public class SevenKeyEnumerator : System.Collections.Generic.IEnumerator<TValue>, System.IDisposable, System.Collections.IEnumerator
        {
            private readonly SevenKeyDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7, TValue> _dict;

            /// <summary>
            /// Enumerates the outermost, TKey1-keyed level. Dictionary enumerators are structs kept
            /// in non-readonly fields because MoveNext must mutate them in place; a readonly field
            /// or a local copy would advance only the copy.
            /// </summary>
            private System.Collections.Generic.Dictionary<TKey1, System.Collections.Generic.Dictionary<TKey2, System.Collections.Generic.Dictionary<TKey3, System.Collections.Generic.Dictionary<TKey4, System.Collections.Generic.Dictionary<TKey5, System.Collections.Generic.Dictionary<TKey6, System.Collections.Generic.Dictionary<TKey7, TValue>>>>>>>.Enumerator _mainEnumerator;

            /// <summary>
            /// Each deeper field enumerates the child dictionary under the current entry of the
            /// level above: this one covers TKey2 beneath the current TKey1, and so on down.
            /// </summary>
            private System.Collections.Generic.Dictionary<TKey2, System.Collections.Generic.Dictionary<TKey3, System.Collections.Generic.Dictionary<TKey4, System.Collections.Generic.Dictionary<TKey5, System.Collections.Generic.Dictionary<TKey6, System.Collections.Generic.Dictionary<TKey7, TValue>>>>>>.Enumerator _accessoryEnumerator1;

            private System.Collections.Generic.Dictionary<TKey3, System.Collections.Generic.Dictionary<TKey4, System.Collections.Generic.Dictionary<TKey5, System.Collections.Generic.Dictionary<TKey6, System.Collections.Generic.Dictionary<TKey7, TValue>>>>>.Enumerator _accessoryEnumerator2;

            private System.Collections.Generic.Dictionary<TKey4, System.Collections.Generic.Dictionary<TKey5, System.Collections.Generic.Dictionary<TKey6, System.Collections.Generic.Dictionary<TKey7, TValue>>>>.Enumerator _accessoryEnumerator3;

            private System.Collections.Generic.Dictionary<TKey5, System.Collections.Generic.Dictionary<TKey6, System.Collections.Generic.Dictionary<TKey7, TValue>>>.Enumerator _accessoryEnumerator4;

            private System.Collections.Generic.Dictionary<TKey6, System.Collections.Generic.Dictionary<TKey7, TValue>>.Enumerator _accessoryEnumerator5;

            /// <summary>
            /// The innermost level; its Current.Value is the TValue that Current returns.
            /// </summary>
            private System.Collections.Generic.Dictionary<TKey7, TValue>.Enumerator _accessoryEnumerator6;

            /// <summary>
            /// Set by SetToInvalid and Dispose and cleared only by Reset; Current and MoveNext
            /// check it first.
            /// </summary>
            private bool _invalid;

            public TValue Current
            {
                get
                {
                    try
                    {
                        lock (_dict._lock)
                        {
                            TestIfInvalid();
                            // An _mainEnumerator for which IsDefault holds marks the
                            // not-yet-started state, in which NULL_VALUE is returned instead of
                            // reading the inner levels.
                            if (_mainEnumerator.IsDefault())
                            {
                                return NULL_VALUE;
                            }

                            // Reached only once MoveNext has started the walk; the value comes
                            // from the innermost level.
                            return _accessoryEnumerator6.Current.Value;
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw new System.Exception("SevenKeyEnumerator.get_Current error: ", e);
                    }
                }
            }

            object System.Collections.IEnumerator.Current => Current;

            /// <summary>
            /// A null dict throws ArgumentNullException, which reaches the caller wrapped in the
            /// constructor's exception. Otherwise every level starts at its NULL_* sentinel until
            /// the first MoveNext.
            /// </summary>
            public SevenKeyEnumerator(SevenKeyDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TKey7, TValue> dict)
            {
                try
                {
                    if (dict == null)
                    {
                        throw new System.ArgumentNullException("Dictionary");
                    }

                    lock (dict._lock)
                    {
                        _dict = dict;
                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                        _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                        _accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
                        _accessoryEnumerator5 = NULL_ACCESSORY_ENUMERATOR_5;
                        _accessoryEnumerator6 = NULL_ACCESSORY_ENUMERATOR_6;
                    }
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("SevenKeyEnumerator.Constructor error: ", e);
                }
            }

            /// <summary>
            /// Advances to the next stored value in nested-key order. All work runs under
            /// _dict._lock, which is re-entrant, so the nested lock in TestIfInvalid does not
            /// block.
            /// </summary>
            public bool MoveNext()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        TestIfInvalid();
                        // On the first call, opens an enumerator on each level in turn, descending
                        // through the first entry of every level, and succeeds only when that
                        // descent reaches a TValue at the seventh level.
                        if (_mainEnumerator.IsDefault())
                        {
                            bool flag = false;
                            _mainEnumerator = _dict._dictData.GetEnumerator();
                            if (_mainEnumerator.MoveNext())
                            {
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
                                                {
                                                    _accessoryEnumerator6 = _accessoryEnumerator5.Current.Value.GetEnumerator();
                                                    if (_accessoryEnumerator6.MoveNext())
                                                    {
                                                        flag = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // If the descent fails, all levels go back to their sentinels, leaving
                            // the enumerator in the not-started state again.
                            if (!flag)
                            {
                                _mainEnumerator = NULL_MAIN_ENUMERATOR;
                                _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                                _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                                _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                                _accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
                                _accessoryEnumerator5 = NULL_ACCESSORY_ENUMERATOR_5;
                                _accessoryEnumerator6 = NULL_ACCESSORY_ENUMERATOR_6;
                                return false;
                            }

                            return true;
                        }

                        // Later calls work like an odometer: the innermost level is tried first;
                        // when it runs out, the nearest outer level that still has an entry
                        // advances and a fresh enumerator opens on its child, and the loop
                        // repeats. The fresh enumerator has not moved yet, so the next pass
                        // advances it, and an empty child simply carries the loop to the next
                        // outer level. For entries (a,…,x) and (b,…,y): after x, every inner level
                        // fails and _mainEnumerator moves to b, and each following pass opens one
                        // deeper level beneath b until the innermost MoveNext yields y.
                        while (true)
                        {
                            if (_accessoryEnumerator6.MoveNext())
                            {
                                return true;
                            }

                            if (_accessoryEnumerator5.MoveNext())
                            {
                                _accessoryEnumerator6 = _accessoryEnumerator5.Current.Value.GetEnumerator();
                                continue;
                            }

                            if (_accessoryEnumerator4.MoveNext())
                            {
                                _accessoryEnumerator5 = _accessoryEnumerator4.Current.Value.GetEnumerator();
                                continue;
                            }

                            if (_accessoryEnumerator3.MoveNext())
                            {
                                _accessoryEnumerator4 = _accessoryEnumerator3.Current.Value.GetEnumerator();
                                continue;
                            }

                            if (_accessoryEnumerator2.MoveNext())
                            {
                                _accessoryEnumerator3 = _accessoryEnumerator2.Current.Value.GetEnumerator();
                                continue;
                            }

                            if (_accessoryEnumerator1.MoveNext())
                            {
                                _accessoryEnumerator2 = _accessoryEnumerator1.Current.Value.GetEnumerator();
                                continue;
                            }

                            // Only the outermost level running out ends the walk; the exhausted
                            // enumerators are kept, so further calls fall through to here and keep
                            // returning false.
                            if (!_mainEnumerator.MoveNext())
                            {
                                break;
                            }

                            _accessoryEnumerator1 = _mainEnumerator.Current.Value.GetEnumerator();
                        }

                        return false;
                    }
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("SevenKeyEnumerator.MoveNext error: ", e);
                }
            }

            /// <summary>
            /// Rewinds to the not-started state and also clears _invalid, so an enumerator
            /// invalidated by a change becomes usable again and restarts from the first entry.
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
                        _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                        _accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
                        _accessoryEnumerator5 = NULL_ACCESSORY_ENUMERATOR_5;
                        _accessoryEnumerator6 = NULL_ACCESSORY_ENUMERATOR_6;
                    }
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("SevenKeyEnumerator.Reset error: ", e);
                }
            }

            /// <summary>
            /// Marks the enumerator invalid, so any later Current or MoveNext throws, and
            /// unregisters it from the dictionary's list so ElementListChanged no longer reaches
            /// it.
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
                        _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                        _accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
                        _accessoryEnumerator6 = NULL_ACCESSORY_ENUMERATOR_6;
                        if (_dict._enumerators2.Contains(this))
                        {
                            _dict._enumerators2.Remove(this);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // Errors are logged through SCLogger instead of rethrown, so Dispose does not
                    // throw out of a foreach's finally block.
                    SCLogger.Log("SevenKeyEnumerator.Dispose error: " + e.FullMessage_ForLog());
                }
            }

            /// <summary>
            /// Throws InvalidOperationException while _invalid is set; its callers already hold the
            /// lock, which is re-entrant.
            /// </summary>
            private void TestIfInvalid()
            {
                lock (_dict._lock)
                {
                    if (_invalid)
                    {
                        throw new System.InvalidOperationException("This SevenKeyEnumerator is invalid because the content of its parent dictionary has been changed.");
                    }
                }
            }

            /// <summary>
            /// Called by the owning dictionary's ElementListChanged; being internal, it can be
            /// reached only from this assembly.
            /// </summary>
            internal void SetToInvalid()
            {
                lock (_dict._lock)
                {
                    _invalid = true;
                }
            }
        }

        /// <summary>
        /// Holds the enumerators handed out by GetEnumerator and not yet disposed. As a field
        /// initializer it runs before the base constructor, so the list already exists if the base
        /// calls ElementListChanged during construction.
        /// </summary>
        private readonly System.Collections.Generic.List<SevenKeyEnumerator> _enumerators2 = new System.Collections.Generic.List<SevenKeyEnumerator>();
    }
}
