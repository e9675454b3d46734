namespace CalvaNor.Base
{
    /// <summary>
    /// Represents a multi-key dictionary that maps instances which implement an
    /// <see cref="IWith6Keys{TKey1,TKey2,TKey3,TKey4,TKey5,TKey6}"/> interface to their values and
    /// provides the specific capabilities for retrieval of the instances with a
    /// specified key of <typeparamref name="TKey1"/> type, a key of
    /// <typeparamref name="TKey2"/> type, a key of <typeparamref name="TKey3"/> type, a key of
    /// <typeparamref name="TKey4"/> type, a key of <typeparamref name="TKey5"/> type, or a key
    /// of <typeparamref name="TKey6"/> type.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("SixKeyDictionary`6 (Count = {Count})")]
    public class SixKeyDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue> :
        SextupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>,
        System.Collections.Generic.IEnumerable<TValue>
        where TValue : IWith6Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6>
    {
        /// <summary>
        /// Every enumerator handed out by GetEnumerator is kept here so ElementListChanged can mark
        /// it invalid. An entry leaves the list only when that enumerator's Dispose runs, so
        /// enumerators that are never disposed stay referenced by the dictionary.
        /// </summary>
        private readonly System.Collections.Generic.List<SixKeyEnumerator> _enumerators2 =
            new System.Collections.Generic.List<SixKeyEnumerator>();


        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="SixKeyDictionary{TKey1,TKey2,TKey3,TKey4,TKey5,TKey6,TValue}"/>
        /// class with the specified equality comparers for each of its keys types, and with an
        /// empty dictionary data structure.
        /// </summary>
        public SixKeyDictionary(
            System.Collections.Generic.IEqualityComparer<TKey1> comparer1 = null,
            System.Collections.Generic.IEqualityComparer<TKey2> comparer2 = null,
            System.Collections.Generic.IEqualityComparer<TKey3> comparer3 = null,
            System.Collections.Generic.IEqualityComparer<TKey4> comparer4 = null,
            System.Collections.Generic.IEqualityComparer<TKey5> comparer5 = null,
            System.Collections.Generic.IEqualityComparer<TKey6> comparer6 = null) :
            base(comparer1, comparer2, comparer3, comparer4, comparer5, comparer6)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <c>SixKeyDictionary</c> class with the specified
        /// list of <c>TValue</c> instances (that spawn 6 keys), and with the specified equality
        /// comparer for each of its keys types.
        /// </summary>
        public SixKeyDictionary(
            System.Collections.Generic.IEnumerable<TValue> values,
            System.Collections.Generic.IEqualityComparer<TKey1> comparer1 = null,
            System.Collections.Generic.IEqualityComparer<TKey2> comparer2 = null,
            System.Collections.Generic.IEqualityComparer<TKey3> comparer3 = null,
            System.Collections.Generic.IEqualityComparer<TKey4> comparer4 = null,
            System.Collections.Generic.IEqualityComparer<TKey5> comparer5 = null,
            System.Collections.Generic.IEqualityComparer<TKey6> comparer6 = null) :
            this(comparer1, comparer2, comparer3, comparer4, comparer5, comparer6)
        {
            try
            {
                // A null sequence leaves an empty dictionary instead of failing.
                if (values == null) return;

                // Each item goes through the indexer setter. When two items report the same six
                // keys, the later one overwrites the earlier one.
                foreach (TValue val in values)
                {
                    // Null items are stored under the reserved NULL_KEY set, the same way the
                    // indexer handles them.
                    if (CollectionsHelper.IsDefault(val))
                        this[
                            NULL_KEY_1,
                            NULL_KEY_2,
                            NULL_KEY_3,
                            NULL_KEY_4,
                            NULL_KEY_5,
                            NULL_KEY_6] = val;
                    else
                        this[
                            val.Key1,
                            val.Key2,
                            val.Key3,
                            val.Key4,
                            val.Key5,
                            val.Key6] = val;
                }
            }
            catch (System.Exception e)
            {
                // Every failure is rethrown as a plain System.Exception with the original kept as
                // InnerException. Callers that want to catch a specific exception type must look
                // at InnerException. The other methods in this file wrap errors the same way.
                throw new System.Exception("SixKeyDictionary.Constructor-(value list) error: ", e);
            }
        }
        #endregion


        /// <summary>
        /// Adds or replaces a specified instance which implements an
        /// <see cref="IWith6Keys{TKey1,TKey2,TKey3,TKey4,TKey5,TKey6}"/> interface to the dictionary.
        /// If there is an existing element with the specified key/keys then this instance will replace it.
        /// Either way this instance will be associated with those keys. The method returns the element at those keys
        /// before overwriting it, or null if that element doesn't already exist.
        /// </summary>
        /// <param name="value"></param>
        public TValue AddOrReplace(TValue value)
        {
            try
            {
                // The old element is read before the overwrite. Whatever the base getter gives for
                // these keys when nothing is stored is what the caller receives.
                TValue oldValue = this[value];
                // The keys come from the value itself, so the element is always stored under its
                // own six keys.
                this[value] = value;

                return oldValue;
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SixKeyDictionary.AddOrReplace error: ", e);
            }
        }

        /// <summary>
        /// Adds or replaces a specified instance which implements an
        /// <see cref="IWith6Keys{TKey1,TKey2,TKey3,TKey4,TKey5,TKey6}"/> interface to the dictionary.
        /// If there is an existing element with the specified key/keys then this instance will replace it.
        /// Either way this instance will be associated with those keys.
        /// </summary>
        /// <param name="value"></param>
        /// <remarks>
        /// If fastest performance is critical and <see cref="AddOrReplace"/> method is not required then
        /// this <see cref="AddOrReplace2"/> method may be used instead. Faster performance is attributable
        /// to avoiding the dictionary lookup to determine the existing element (or not) that used to occur
        /// when executing the now omitted code block.
        /// <example>
        /// <c>TValue oldValue = this[value]</c>
        /// </example>
        /// </remarks>
        public void AddOrReplace2(TValue value)
        {
            try
            {
                // No prior read is made, which saves one lookup; the replaced element, if any, is
                // not reported.
                this[value] = value;
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SixKeyDictionary.AddOrReplace2 error: ", e);
            }
        }

        /// <summary>
        /// Gets or sets the element that has the specified instance which implements an
        /// <see cref="IWith6Keys{TKey1,TKey2,TKey3,TKey4,TKey5,TKey6}"/> key.
        /// </summary>
        /// <param name="val"></param>
        public TValue this[IWith6Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6> val]
        {
            get
            {
                try
                {
                    // A default argument (null for a reference type) is mapped to the reserved
                    // NULL_KEY set rather than having Key1..Key6 read from it. A null item is
                    // therefore stored and found under those reserved keys.
                    if (CollectionsHelper.IsDefault(val))
                        return this[
                            NULL_KEY_1,
                            NULL_KEY_2,
                            NULL_KEY_3,
                            NULL_KEY_4,
                            NULL_KEY_5,
                            NULL_KEY_6];

                    return this[
                        val.Key1,
                        val.Key2,
                        val.Key3,
                        val.Key4,
                        val.Key5,
                        val.Key6];
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("SixKeyDictionary.get_Index error: ", e);
                }
            }
            set
            {
                try
                {
                    // Same null mapping as the getter, so a null item set here can be read back
                    // through this indexer.
                    if (CollectionsHelper.IsDefault(val))
                        this[
                            NULL_KEY_1,
                            NULL_KEY_2,
                            NULL_KEY_3,
                            NULL_KEY_4,
                            NULL_KEY_5,
                            NULL_KEY_6] = value;
                    else
                        this[
                            val.Key1,
                            val.Key2,
                            val.Key3,
                            val.Key4,
                            val.Key5,
                            val.Key6] = value;
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("SixKeyDictionary.set_Index error: ", e);
                }
            }
        }

        /// <summary>
        /// Removes the element that has the specified instance which implements an IWith6Keys plus 6 additional keys within all 
        /// accessory dictionaries.
        /// </summary>
        /// <param name="value"></param>
        public bool Remove(IWith6Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6> value)
        {
            try
            {
                // A null item is removed from the reserved NULL_KEY slot, matching where the
                // indexer stores it.
                if (CollectionsHelper.IsDefault(value))
                    return Remove(
                        NULL_KEY_1,
                        NULL_KEY_2,
                        NULL_KEY_3,
                        NULL_KEY_4,
                        NULL_KEY_5,
                        NULL_KEY_6);

                return Remove(
                    value.Key1,
                    value.Key2,
                    value.Key3,
                    value.Key4,
                    value.Key5,
                    value.Key6);
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SixKeyDictionary.Remove error: ", e);
            }
        }

        /// <summary>
        /// The element list has changed. Within descendant classes -
        /// override this function to perform the task required after the
        /// descendant's dictionary element list has changed.
        /// </summary>
        protected override void ElementListChanged()
        {
            base.ElementListChanged();

            // The base handling runs first, then every registered enumerator is flagged. Each
            // one's next Current or MoveNext then throws, instead of reading nested enumerators
            // over contents that have changed.
            foreach (SixKeyEnumerator e in _enumerators2)
            {
                e.SetToInvalid();
            }
        }


        /// <summary>
        /// Determines whether a specific value is in the dictionary. The method presumes that the
        /// specific value type implements an <see cref="IWith6Keys{TKey1,TKey2,TKey3,TKey4,TKey5,TKey6}"/> interface.
        /// This means that the value has the same <c>TKey1</c>, <c>TKey2</c>, <c>TKey3</c>, <c>TKey4</c>, <c>TKey5</c>, and <c>TKey6</c> keys.
        /// </summary>
        /// <param name="value"></param>
        public bool ContainsValue(IWith6Keys<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6> value)
        {
            try
            {
                // Only the keys are checked. A different instance that reports the same six keys
                // counts as contained.
                if (CollectionsHelper.IsDefault(value))
                    return ContainsKeys(
                        NULL_KEY_1,
                        NULL_KEY_2,
                        NULL_KEY_3,
                        NULL_KEY_4,
                        NULL_KEY_5,
                        NULL_KEY_6);

                return ContainsKeys(
                    value.Key1,
                    value.Key2,
                    value.Key3,
                    value.Key4,
                    value.Key5,
                    value.Key6);
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SixKeyDictionary.ContainsValue error: ", e);
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection, but 
        /// which makes use of the accessory dictionaries to provide the
        /// highest performance enumeration conceivable (don't use the
        /// <see cref="System.Collections.Generic.IEnumerator{T}"/> returned by
        /// <see cref="SextupleDictionary{TKey1,TKey2,TKey3,TKey4,TKey5,TKey6,TValue}.GetEnumerator"/>).
        /// </summary>
        /// <returns>
        /// A <see cref="SixKeyEnumerator" /> that can be used to iterate through 
        /// the collection.
        /// </returns>
        public SixKeyEnumerator GetEnumerator()
        {
            try
            {
                // Creating and registering the enumerator under the shared _lock means it is
                // either already in _enumerators2 when a change is signalled, or is created after
                // it.
                lock (_lock)
                {
                    SixKeyEnumerator enumerator = new SixKeyEnumerator(this);

                    _enumerators2.Add(enumerator);

                    return enumerator;
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception("SixKeyDictionary.GetEnumerator error: ", e);
            }
        }


        /// <summary>
        /// Returns an enumerator (via the <see cref="SixKeyEnumerator"/> instance) which handles enumeration via
        /// a specific algorithm that 'wallows' through the main and 5 accessory dictionaries to support enumeration around by
        /// gaining access to each dictionary's keys respectfully.
        /// </summary>
        System.Collections.Generic.IEnumerator<TValue>
            System.Collections.Generic.IEnumerable<TValue>.
            GetEnumerator()
        {
            // The interface version returns the same registered SixKeyEnumerator, so a foreach
            // done through IEnumerable<TValue> is also invalidated by changes.
            return GetEnumerator();
        }


        /// <summary>
        /// Returns an enumerator (via a <see cref="Septuple{TKey1,TKey2,TKey3,TKey4,TKey5,TKey6,TValue}"/>) which handles enumeration via
        /// a specific algorithm that 'wallows' through the main and 5 accessory dictionaries to support enumeration around by
        /// gaining access to each dictionary's keys respectfully.
        /// </summary>
        public System.Collections.Generic.IEnumerator<
            Septuple<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue>> GetSeptupleEnumerator()
        {
            // This enumerator comes from the base class and is not added to _enumerators2, so this
            // class's invalidation does not reach it.
            return base.GetEnumerator();
        }


        #region SIX KEY DICTIONARY ENUMERATOR CLASS

        /// <summary>
        ///     Handles enumeration of dictionary elements (<c>TValue</c> type), via a specific algorithm
        ///     that 'wallows' through the main and 5 accessory dictionaries to support enumeration around by
        ///     gaining access to each dictionary's keys respectfully.
        /// </summary>
        public class SixKeyEnumerator :
            System.Collections.Generic.IEnumerator<TValue>,
            System.IDisposable
        {
            private readonly SixKeyDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue> _dict;
            private System.Collections.Generic.Dictionary<TKey1,
                System.Collections.Generic.Dictionary<TKey2,
                    System.Collections.Generic.Dictionary<TKey3,
                        System.Collections.Generic.Dictionary<TKey4,
                            System.Collections.Generic.Dictionary<TKey5,
                                System.Collections.Generic.Dictionary<TKey6, TValue>>>>>>.Enumerator _mainEnumerator;
            private System.Collections.Generic.Dictionary<TKey2,
                System.Collections.Generic.Dictionary<TKey3,
                    System.Collections.Generic.Dictionary<TKey4,
                        System.Collections.Generic.Dictionary<TKey5,
                            System.Collections.Generic.Dictionary<TKey6, TValue>>>>>.Enumerator
                _accessoryEnumerator1;
            private System.Collections.Generic.Dictionary<TKey3,
                System.Collections.Generic.Dictionary<TKey4,
                    System.Collections.Generic.Dictionary<TKey5,
                        System.Collections.Generic.Dictionary<TKey6, TValue>>>>.Enumerator
                _accessoryEnumerator2;
            private System.Collections.Generic.Dictionary<TKey4,
                System.Collections.Generic.Dictionary<TKey5,
                    System.Collections.Generic.Dictionary<TKey6, TValue>>>.Enumerator
                _accessoryEnumerator3;
            private System.Collections.Generic.Dictionary<TKey5,
                System.Collections.Generic.Dictionary<TKey6, TValue>>.Enumerator
                _accessoryEnumerator4;
            private System.Collections.Generic.Dictionary<TKey6, TValue>.Enumerator
                _accessoryEnumerator5;
            private bool _invalid;


            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="dict"></param>
            public SixKeyEnumerator(SixKeyDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TKey6, TValue> dict)
            {
                try
                {
                    // This ArgumentNullException is itself wrapped by the catch below, so callers
                    // see System.Exception.
                    if (dict == null)
                        throw new System.ArgumentNullException("Dictionary");

                    lock (dict._lock)
                    {
                        _dict = dict;
                        // Every field starts at its NULL_* sentinel. MoveNext and Current use
                        // IsDefault on the main enumerator to tell that no walk has started yet.
                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                        _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                        _accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
                        _accessoryEnumerator5 = NULL_ACCESSORY_ENUMERATOR_5;
                    }
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("SixKeyEnumerator.Constructor error: ", e);
                }
            }


            /// <summary>
            /// Gets the value (of type <c>TValue</c>) which rests at the current enumerator position.
            /// </summary>
            public TValue Current
            {
                get
                {
                    try
                    {
                        // The lock on _lock is re-entrant for the same thread, so the nested lock
                        // in TestIfInvalid does not block.
                        lock (_dict._lock)
                        {
                            // Throw if collection changed...
                            TestIfInvalid();

                            // If the main dictionary hasn't been populated then immediately return default.
                            if (CollectionsHelper.IsDefault(_mainEnumerator))
                                return NULL_VALUE;

                            // Values sit only at the innermost level; the first five keys just
                            // route to nested dictionaries. The innermost enumerator's current
                            // value is therefore the element at this position.
                            return _accessoryEnumerator5.Current.Value;
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw new System.Exception("SixKeyEnumerator.get_Current error: ", e);
                    }
                }
            }


            /// <summary>
            /// The non-generic version forwards to the typed one. Value types are boxed here.
            /// </summary>
            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }


            /// <summary>
            /// Moves the enumerator to the next item to be enumerated (in the dictionary).
            /// </summary>
            public bool MoveNext()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        TestIfInvalid();

                        // A default main enumerator is the "before the first element" state. The
                        // first MoveNext therefore builds the whole chain of six nested
                        // enumerators, from the outer TKey1 level down to the TKey6 level. At each
                        // level it takes only the first entry. Success needs every level along
                        // that first path to yield an entry.
                        if (CollectionsHelper.IsDefault(_mainEnumerator))
                        {
                            bool success = false;

                            // Initialise the enumerator in the standard dictionary
                            // mainEnumerator. At this point the main enumerator will
                            // not be populated and will still be the *NULL ENUMERATOR 
                            // instance.

                            _mainEnumerator = _dict._dictData.GetEnumerator();

                            // Check if there is anything in the MAIN dictionary.
                            // If not then success will be false (at end).
                            if (_mainEnumerator.MoveNext())
                            {
                                _accessoryEnumerator1 = _mainEnumerator.Current.Value.GetEnumerator();

                                // Check if there is anything in the FIRST ACCESSORY
                                // dictionary. If not then success will be false (to end).
                                if (_accessoryEnumerator1.MoveNext())
                                {
                                    _accessoryEnumerator2 = _accessoryEnumerator1.Current.Value.GetEnumerator();

                                    // Check if there is anything in the SECOND ACCESSORY
                                    // dictionary. If not then success will be false (at end).
                                    if (_accessoryEnumerator2.MoveNext())
                                    {
                                        _accessoryEnumerator3 = _accessoryEnumerator2.Current.Value.GetEnumerator();

                                        // Check if there is anything in the THIRD ACCESSORY
                                        // dictionary. If not then success will be false (at end).
                                        if (_accessoryEnumerator3.MoveNext())
                                        {
                                            _accessoryEnumerator4 = _accessoryEnumerator3.Current.Value.GetEnumerator();

                                            // Check if there is anything in the FOURTH ACCESSORY
                                            // dictionary. If not then success will be false (at end).
                                            if (_accessoryEnumerator4.MoveNext())
                                            {
                                                _accessoryEnumerator5 = _accessoryEnumerator4.Current.Value.GetEnumerator();

                                                // Check if there is anything in the FIFTH ACCESSORY
                                                // dictionary. If not then success will be false (at end).
                                                if (_accessoryEnumerator5.MoveNext())
                                                    success = true;
                                            }
                                        }
                                    }
                                }
                            }

                            // If the result of attempting these various initialisations
                            // proves 'unsuccessful' then the the standard dictionary
                            // mainEnumerator will be populated reset to *NULL ENUMERATOR 
                            // instance, and rather more importantly false will be 
                            // returned - as there are no elements to return in this collection.

                            if (!success)
                            {
                                // All fields go back to the sentinels, so the next MoveNext starts
                                // the initialisation again from the top rather than resuming from
                                // partly built enumerators.
                                _mainEnumerator = NULL_MAIN_ENUMERATOR;
                                _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                                _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                                _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                                _accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
                                _accessoryEnumerator5 = NULL_ACCESSORY_ENUMERATOR_5;

                                return false;
                            }


                            // If however there are at least some elements to be returned then
                            // all of the main dicitonary and all 5 of the accessory dictionary
                            // enumerator instances are initialised which means that they will
                            // not revert back to being the *NULL ENUMERATOR instance.
                            // The result is that moving the enumerators onto the next element en
                            // turn as shown below can now safely take place.

                            return true;
                        }

                        // Loop until no more 5-key sub collections - or
                        // we've found a subcollection containing elements...

                        while (true)
                        {
                            // This loop runs on every call after the first. It advances the
                            // innermost (TKey6) enumerator first. When that level is used up, the
                            // next outer level that still has entries is advanced, and a fresh
                            // enumerator is built for its inner dictionary. Levels further in are
                            // rebuilt on later passes of the loop. For example, if the current
                            // TKey5 dictionary has finished, accessory enumerator 4 moves to its
                            // next TKey5 key. The loop then tries the new TKey6 enumerator again.
                            // An empty inner dictionary just falls through to the next pass.
                            if (_accessoryEnumerator5.MoveNext())
                                return true;

                            // 5-key subcol is empty, enumerator 4-key
                            // and reloop. This is how we move out of the
                            // containing 5-key collection into the next
                            // 5-key dictionary along...
                            if (_accessoryEnumerator4.MoveNext())
                                _accessoryEnumerator5 =
                                    _accessoryEnumerator4.Current.Value.GetEnumerator();

                            // 4-key collection is empty...
                            else if (_accessoryEnumerator3.MoveNext())
                                _accessoryEnumerator4 =
                                    _accessoryEnumerator3.Current.Value.GetEnumerator();

                            // 3-key etc
                            else if (_accessoryEnumerator2.MoveNext())
                                _accessoryEnumerator3 =
                                    _accessoryEnumerator2.Current.Value.GetEnumerator();

                            // 2-key etc
                            else if (_accessoryEnumerator1.MoveNext())
                                _accessoryEnumerator2 =
                                    _accessoryEnumerator1.Current.Value.GetEnumerator();

                            // 1-key etc
                            else if (_mainEnumerator.MoveNext())
                                _accessoryEnumerator1 =
                                    _mainEnumerator.Current.Value.GetEnumerator();

                            // No entries left.
                            else
                                break;
                        }

                        // Reached only after every level, up to the main enumerator, reports no
                        // more entries. The enumerators are not reset here, so later calls go
                        // straight into the loop, find the exhausted enumerators again and keep
                        // returning false.
                        return false;
                    }
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("SixKeyEnumerator.MoveNext error: ", e);
                }
            }


            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            public void Reset()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        // Reset clears the invalid flag, so an enumerator that is still registered
                        // can walk the current contents from the start.
                        _invalid = false;
                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                        _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                        _accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
                        _accessoryEnumerator5 = NULL_ACCESSORY_ENUMERATOR_5;
                    }
                }
                catch (System.Exception e)
                {
                    throw new System.Exception("SixKeyEnumerator.Reset error: ", e);
                }
            }


            /// <summary>
            /// Call this method when you are finished using the 
            /// <see cref="SixKeyEnumerator"/>.
            /// The method removes this object from within the  collection.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        // Marking the enumerator invalid makes any later Current or MoveNext on it
                        // throw.
                        _invalid = true;
                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                        _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                        _accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
                        _accessoryEnumerator5 = NULL_ACCESSORY_ENUMERATOR_5;

                        // Removing it from the list stops ElementListChanged from reaching an
                        // enumerator that is no longer used.
                        if (_dict._enumerators2.Contains(this))
                            _dict._enumerators2.Remove(this);
                    }
                }
                catch (System.Exception e)
                {
                    // Errors here are logged and not rethrown, so a using block or foreach cleanup
                    // never throws from Dispose.
                    SCLogger.Log("SixKeyEnumerator.Dispose error: " + e.FullMessage_ForLog());
                }
            }

            /// <summary>
            /// Throws InvalidOperationException. The public members that call it wrap it in
            /// System.Exception.
            /// </summary>
            private void TestIfInvalid()
            {
                lock (_dict._lock)
                    if (_invalid)
                        throw new System.InvalidOperationException(
                            "This SixKeyEnumerator is invalid because the content of its parent " +
                            "SixKeyDictionary has been changed.");
            }


            /// <summary>
            /// Sets the enumerator to be invalid because the element structure within the collection has changed.
            /// </summary>
            internal void SetToInvalid()
            {
                // Called from ElementListChanged. It only sets the flag; the enumerator state is
                // left as it is until Reset or Dispose.
                lock (_dict._lock)
                    _invalid = true;
            }
        }
        #endregion
    }
}
