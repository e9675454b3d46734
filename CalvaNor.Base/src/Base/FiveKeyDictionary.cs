/*
 * Stores values that carry their own five keys, so each value is filed, found and removed by
 * reading Key1 to Key5 off the value itself. A default value maps to the NULL_KEY_1..NULL_KEY_5
 * tuple instead. Every lookup funnels into the five-key indexer, Remove and ContainsKeys of
 * QuintupleDictionary. Enumeration over the values goes through FiveKeyEnumerator, which walks the
 * five nested Dictionary levels in _dictData depth first under the shared _lock. Each enumerator
 * handed out by GetEnumerator stays in _enumerators2 until disposed, and ElementListChanged flags
 * every one of them so a later Current or MoveNext throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalvaNor.Base
{
    [System.Diagnostics.DebuggerDisplay("FiveKeyDictionary`5 (Count = {" + nameof(Count) + "})")]
    public class FiveKeyDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue> : QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>, IEnumerable<TValue> where TValue : IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5>
    {
        /// <summary>
        /// Holds the enumerators from GetEnumerator that have not yet been disposed;
        /// ElementListChanged walks this list to flag them. A FiveKeyEnumerator built directly
        /// through its constructor is never added, so changes do not flag it. Both adding and
        /// removing happen under _lock, in GetEnumerator and Dispose.
        /// </summary>
        private readonly List<FiveKeyEnumerator> _enumerators2 = new List<FiveKeyEnumerator>();

        /// <summary>
        /// Each comparer is passed straight to the base, so a null argument leaves the choice of
        /// equality to QuintupleDictionary.
        /// </summary>
        public FiveKeyDictionary(IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null, IEqualityComparer<TKey3> comparer3 = null, IEqualityComparer<TKey4> comparer4 = null, IEqualityComparer<TKey5> comparer5 = null) : base(comparer1, comparer2, comparer3, comparer4, comparer5)
        {
        }

        /// <summary>
        /// Fills the dictionary by assigning each item through the five-key indexer, so when two
        /// items share all five keys the later one in sequence order is assigned last. A null list
        /// gives an empty dictionary. Any failure, including one thrown by the base indexer, is
        /// rethrown wrapped with the inner exception kept, and no object is returned.
        /// </summary>
        public FiveKeyDictionary(IEnumerable<TValue> values, IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null, IEqualityComparer<TKey3> comparer3 = null, IEqualityComparer<TKey4> comparer4 = null, IEqualityComparer<TKey5> comparer5 = null) : this(comparer1, comparer2, comparer3, comparer4, comparer5)
        {
            try
            {
                if (!(values is null))
                {
                    foreach (TValue value in values)
                    {
                        // A default item is filed under the NULL_KEY tuple so its Key1..Key5 are
                        // never read. This matches how the value indexer, Remove and ContainsValue
                        // treat a null argument, so such an item can later be reached by passing
                        // null to them.
                        if (CollectionsHelper.IsDefault<TValue>(value))
                        {
                            this[NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5] = value;
                        }
                        else
                        {
                            this[value.Key1, value.Key2, value.Key3, value.Key4, value.Key5] = value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("FiveKeyDictionary.Constructor-(value list) error: ", ex);
            }
        }

        /// <summary>
        /// Returns whatever the value indexer's getter gives for the item's keys before the write,
        /// then stores the item under those keys. What comes back for absent keys is decided by the
        /// base five-key getter; if that getter throws, nothing is written and the error is
        /// rethrown wrapped.
        /// </summary>
        public TValue AddOrReplace(TValue value)
        {
            try
            {
                TValue ret = this[value];
                this[value] = value;

                return ret;
            }
            catch (Exception ex)
            {
                throw new Exception("FiveKeyDictionary.AddOrReplace error: ", ex);
            }
        }

        /// <summary>
        /// Performs the same write as AddOrReplace without the prior read, so it does not depend on
        /// how the base getter treats absent keys.
        /// </summary>
        public void AddOrReplace2(TValue value)
        {
            try
            {
                this[value] = value;
            }
            catch (Exception ex)
            {
                throw new Exception("FiveKeyDictionary.AddOrReplace2 error: ", ex);
            }
        }

        /// <summary>
        /// Hides the base indexer with one that takes its keys from any IWith5Keys object, not only
        /// a TValue, so a lookup can use a key-carrying object that is not itself stored. A null
        /// argument maps to the NULL_KEY tuple on both get and set, which is the pairing the
        /// constructor and AddOrReplace rely on.
        /// </summary>
        public new TValue this[IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5> val]
        {
            get
            {
                try
                {
                    if (CollectionsHelper.IsDefault<IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5>>(val))
                    {
                        return this[NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5];
                    }
                    else
                    {
                        return this[val.Key1, val.Key2, val.Key3, val.Key4, val.Key5];
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("FiveKeyDictionary.get_Index error: ", ex);
                }
            }
            set
            {
                try
                {
                    // The keys come from val, not from the assigned value, so this[a] = b files b
                    // under a's keys even when b carries different keys.
                    if (CollectionsHelper.IsDefault<IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5>>(val))
                    {
                        this[NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5] = value;
                    }
                    else
                    {
                        this[val.Key1, val.Key2, val.Key3, val.Key4, val.Key5] = value;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("FiveKeyDictionary.set_Index error: ", ex);
                }
            }
        }

        /// <summary>
        /// Removes by the argument's keys only, so the stored item under those keys need not be the
        /// same object; the result is the base Remove result for that key tuple.
        /// </summary>
        public bool Remove(IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5> value)
        {
            try
            {
                if (CollectionsHelper.IsDefault<IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5>>(value))
                {
                    return Remove(NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5);
                }
                else
                {
                    return Remove(value.Key1, value.Key2, value.Key3, value.Key4, value.Key5);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("FiveKeyDictionary.Remove error: ", ex);
            }
        }

        /// <summary>
        /// Runs the base handling first, then flags each tracked enumerator so its next Current or
        /// MoveNext throws. Flagged enumerators stay in _enumerators2 until their Dispose removes
        /// them.
        /// </summary>
        protected override void ElementListChanged()
        {
            base.ElementListChanged();

            foreach (FiveKeyEnumerator enumerator in _enumerators2)
            {
                enumerator.SetToInvalid();
            }
        }

        /// <summary>
        /// Tests only whether the argument's key tuple is present, via ContainsKeys; the stored
        /// item is not compared with the argument.
        /// </summary>
        public bool ContainsValue(IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5> value)
        {
            try
            {
                if (CollectionsHelper.IsDefault<IWith5Keys<TKey1, TKey2, TKey3, TKey4, TKey5>>(value))
                {
                    return ContainsKeys(NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5);
                }
                else
                {
                    return ContainsKeys(value.Key1, value.Key2, value.Key3, value.Key4, value.Key5);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("FiveKeyDictionary.ContainsValue error: ", ex);
            }
        }

        /// <summary>
        /// foreach on the concrete type binds to this method and disposes the enumerator at loop
        /// end, which takes it back out of _enumerators2. Registration happens under _lock, the
        /// same lock Dispose takes when removing from the list.
        /// </summary>
        public new FiveKeyEnumerator GetEnumerator()
        {
            try
            {
                lock (_lock)
                {
                    FiveKeyEnumerator newEnumerator = new FiveKeyEnumerator(this);
                    _enumerators2.Add(newEnumerator);

                    return newEnumerator;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("FiveKeyDictionary.GetEnumerator error: ", ex);
            }
        }

        /// <summary>
        /// Routes interface-based enumeration, such as LINQ over IEnumerable&lt;TValue&gt;, to the
        /// tracked enumerator as well.
        /// </summary>
        IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Exposes the base enumeration of key-and-value tuples; it is not placed in _enumerators2,
        /// so this class's ElementListChanged does not flag it.
        /// </summary>
        public IEnumerator<Sextuple<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>> GetSextupleEnumerator()
        {
            return base.GetEnumerator();
        }

        /// <summary>
        /// Yields values in the order of the nested Dictionary enumerators, with key level 1
        /// outermost. Until the first MoveNext, the fields hold the NULL_ placeholders and Current
        /// returns NULL_VALUE. The InvalidOperationException from TestIfInvalid reaches callers
        /// wrapped in a plain Exception, as its inner exception.
        /// </summary>
        public class FiveKeyEnumerator : IEnumerator<TValue>
        {
            private readonly FiveKeyDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue> _dict;
            /// <summary>
            /// The five enumerator fields are mutable struct copies that MoveNext advances in
            /// place; marking them readonly would make each MoveNext act on a temporary copy, and
            /// the walk would never advance.
            /// </summary>
            private Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>>.Enumerator mainEnumerator;
            private Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>.Enumerator accessoryEnumerator1;
            private Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>.Enumerator accessoryEnumerator2;
            private Dictionary<TKey4, Dictionary<TKey5, TValue>>.Enumerator accessoryEnumerator3;
            private Dictionary<TKey5, TValue>.Enumerator accessoryEnumerator4;
            private bool _invalid = false;

            public FiveKeyEnumerator(FiveKeyDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue> dict)
            {
                try
                {
                    if (dict == null)
                        throw new ArgumentNullException("Dictionary");

                    lock (dict._lock)
                    {
                        _dict = dict;

                        mainEnumerator = NULL_MAIN_ENUMERATOR;
                        accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                        accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                        accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("FiveKeyEnumerator.Constructor error: ", ex);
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

                            // The main enumerator doubles as the started flag; once the walk has
                            // started, the current value sits in the innermost enumerator.
                            if (CollectionsHelper.IsDefault<Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>>.Enumerator>(mainEnumerator))
                            {
                                return NULL_VALUE;
                            }
                            else
                            {
                                return accessoryEnumerator4.Current.Value;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("FiveKeyEnumerator.get_Current error: ", ex);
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

                        if (CollectionsHelper.IsDefault<Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>>.Enumerator>(mainEnumerator))
                        {
                            bool hasNextValue = false;

                            // The four inner fields first get enumerators of new empty
                            // dictionaries. If the descent below stops at some level, the deeper
                            // fields then still hold enumerators whose MoveNext simply returns
                            // false, so the advancing loop can climb past them.
                            mainEnumerator = _dict._dictData.GetEnumerator();
                            accessoryEnumerator1 = new Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>().GetEnumerator();
                            accessoryEnumerator2 = new Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>().GetEnumerator();
                            accessoryEnumerator3 = new Dictionary<TKey4, Dictionary<TKey5, TValue>>().GetEnumerator();
                            accessoryEnumerator4 = new Dictionary<TKey5, TValue>().GetEnumerator();

                            // Descends along the first entry of each level, and only a complete
                            // path down to a level-5 entry sets hasNextValue. Example: if the
                            // first key1 entry maps to an empty level-2 dictionary,
                            // accessoryEnumerator1.MoveNext fails, and hasNextValue stays false
                            // while hasFirstEntry is true.
                            bool hasFirstEntry = mainEnumerator.MoveNext();

                            if (hasFirstEntry)
                            {
                                accessoryEnumerator1 = mainEnumerator.Current.Value.GetEnumerator();

                                if (accessoryEnumerator1.MoveNext())
                                {
                                    accessoryEnumerator2 = accessoryEnumerator1.Current.Value.GetEnumerator();

                                    if (accessoryEnumerator2.MoveNext())
                                    {
                                        accessoryEnumerator3 = accessoryEnumerator2.Current.Value.GetEnumerator();

                                        if (accessoryEnumerator3.MoveNext())
                                        {
                                            accessoryEnumerator4 = accessoryEnumerator3.Current.Value.GetEnumerator();

                                            if (accessoryEnumerator4.MoveNext())
                                            {
                                                hasNextValue = true;
                                            }
                                        }
                                    }
                                }
                            }

                            // An empty nested level on the first descent does not end the walk;
                            // the later entries are tried by the regular advancing step.
                            if (!hasNextValue && hasFirstEntry)
                            {
                                // This call finds mainEnumerator already set, so it takes the
                                // advancing branch rather than restarting; the lock is simply
                                // re-entered on the same thread.
                                return MoveNext();
                            }

                            // If the outermost level was empty, all five enumerators go back to
                            // default, so Current keeps returning NULL_VALUE.
                            if (!hasNextValue)
                            {
                                mainEnumerator = NULL_MAIN_ENUMERATOR;
                                accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                                accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                                accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                                accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;

                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            // Advances the innermost enumerator; when it is exhausted, the next
                            // outer level is advanced and the level below it gets a fresh
                            // enumerator of the new entry, then the loop retries from the
                            // innermost. Example with key4 entries D1 and D2: after the last value
                            // under D1, accessoryEnumerator4 fails, accessoryEnumerator3 moves to
                            // D2, accessoryEnumerator4 becomes an enumerator of D2's dictionary,
                            // and the next pass returns its first value. An exhausted deeper
                            // enumerator just returns false again, which hands control to the
                            // fresh one above it, and empty dictionaries are skipped the same way.
                            while (true)
                            {
                                if (!accessoryEnumerator4.MoveNext())
                                {
                                    if (!accessoryEnumerator3.MoveNext())
                                    {
                                        if (!accessoryEnumerator2.MoveNext())
                                        {
                                            if (!accessoryEnumerator1.MoveNext())
                                            {
                                                if (mainEnumerator.MoveNext())
                                                {
                                                    accessoryEnumerator1 = mainEnumerator.Current.Value.GetEnumerator();
                                                }
                                                else
                                                {
                                                    // Only the exhaustion of _dictData ends the walk;
                                                    // mainEnumerator stays set, so further MoveNext
                                                    // calls keep returning false until Reset.
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                accessoryEnumerator2 = accessoryEnumerator1.Current.Value.GetEnumerator();
                                            }
                                        }
                                        else
                                        {
                                            accessoryEnumerator3 = accessoryEnumerator2.Current.Value.GetEnumerator();
                                        }
                                    }
                                    else
                                    {
                                        accessoryEnumerator4 = accessoryEnumerator3.Current.Value.GetEnumerator();
                                    }
                                }
                                else
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("FiveKeyEnumerator.MoveNext error: ", ex);
                }
            }

            /// <summary>
            /// Clears the flag and returns to the not-started state, so the next MoveNext rereads
            /// _dictData from its start; an enumerator flagged by a change can be reused this way.
            /// </summary>
            public void Reset()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        _invalid = false;

                        mainEnumerator = NULL_MAIN_ENUMERATOR;
                        accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                        accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                        accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("FiveKeyEnumerator.Reset error: ", ex);
                }
            }

            /// <summary>
            /// Leaves the enumerator flagged and unregistered, so any later Current or MoveNext
            /// throws unless Reset runs first. Errors here are logged rather than thrown, so the
            /// disposal at the end of a foreach does not raise from this method.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    lock (_dict._lock)
                    {
                        _invalid = true;

                        mainEnumerator = NULL_MAIN_ENUMERATOR;
                        accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                        accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                        accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;

                        if (_dict._enumerators2.Contains(this))
                        {
                            _dict._enumerators2.Remove(this);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SCLogger.Log("in FiveKeyEnumerator.Dispose error: " + ex.FullMessage_ForLog());
                }
            }

            /// <summary>
            /// Monitor locks are re-entrant, so taking _lock here while Current or MoveNext already
            /// hold it does not block.
            /// </summary>
            private void TestIfInvalid()
            {
                lock (_dict._lock)
                {
                    if (_invalid)
                    {
                        throw new InvalidOperationException("This FiveKeyEnumerator is invalid because the content of its parent FiveKeyDictionary has been changed.");
                    }
                }
            }

            /// <summary>
            /// Called from the owning dictionary's ElementListChanged. It only sets the flag and
            /// leaves the enumerator fields untouched, so the error shows up on the next access
            /// rather than at the moment of the change.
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
