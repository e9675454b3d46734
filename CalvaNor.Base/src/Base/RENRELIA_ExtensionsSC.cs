/*
 * Provides sorted dictionaries whose keys count as equal when their numeric values lie within a
 * fixed tolerance, and a list that holds its elements through SCWeakReference wrappers. Both
 * dictionary classes wrap a SortedDictionary built with NumberComparer_WithTolerance. That
 * comparer turns each key and the tolerance into a double through ConvertToDouble and reports 0
 * when the values differ by no more than the tolerance. Lookups, adds and removes therefore land
 * on an existing key near the given one, and the group dictionary collects values for nearby keys
 * into one List. WeakList guards its inner list with one lock and drops dead entries through
 * Cleanup before most reads and writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Linq;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.IO;
using System.Globalization;
using System.Diagnostics;
using System.ServiceModel;

namespace CalvaNor.Base
{
    /// <summary>
    /// Every member forwards to the inner _dict, so the tolerance applies to all of them, the
    /// explicit interface members included. Example with tolerance 0.5: after Add(1.0, x),
    /// ContainsKey(1.4) is true, this[1.3] = y replaces x under key 1.0, and Add(1.2, z) throws
    /// ArgumentException because the tree sees a duplicate key.
    /// </summary>
    [DebuggerDisplay("SortedDictionary_WithTolerance`2 (Count = {" + nameof(Count) + "})")]
    public class SortedDictionary_WithTolerance<TKey, TValue> : IDictionary<TKey, TValue>, System.Collections.IDictionary
    {
        /// <summary>
        /// The public constructors build this tree with the tolerance comparer, so its sort order
        /// and key matching both come from NumberComparer_WithTolerance.
        /// </summary>
        readonly SortedDictionary<TKey, TValue> _dict;

        /// <summary>
        /// Kept exactly as given; the comparer stores its own absolute double copy, so a negative
        /// value here still compares by its magnitude.
        /// </summary>
        public readonly TKey MaxTolerance;

        /// <summary>
        /// Copies the given entries into a new tree sorted with the tolerance comparer; a null
        /// dictionary gives an empty one. Two source keys within the tolerance of each other make
        /// the copy fail with a duplicate-key ArgumentException, which, like a rejected tolerance,
        /// arrives wrapped in the Exception thrown below.
        /// </summary>
        public SortedDictionary_WithTolerance(IDictionary<TKey, TValue> dictionary, TKey maxTolerance = default(TKey))
        {
            try
            {
                this.MaxTolerance = maxTolerance;

                var comparer = CreateComparer(maxTolerance);

                if (dictionary == null)
                    this._dict = new SortedDictionary<TKey, TValue>(comparer);
                else
                    this._dict = new SortedDictionary<TKey, TValue>(dictionary, comparer);
            }
            catch (Exception ex)
            {
                throw new Exception("SortedDictionary_WithTolerance.Constructor error: ", ex);
            }
        }

        /// <summary>
        /// With the default argument the tolerance is the zero of TKey for numeric keys, which the
        /// comparer refuses, so a nonzero tolerance has to be passed.
        /// </summary>
        public SortedDictionary_WithTolerance(TKey maxTolerance = default(TKey))
        {
            try
            {
                this.MaxTolerance = maxTolerance;

                var comparer = CreateComparer(maxTolerance);

                this._dict = new SortedDictionary<TKey, TValue>(comparer);
            }
            catch (Exception ex)
            {
                throw new Exception("SortedDictionary_WithTolerance.Constructor error (with max tolerance): ", ex);
            }
        }

        SortedDictionary_WithTolerance() { }


        /// <summary>
        /// TKey serves as both key and tolerance type here, so the tolerance is converted to double
        /// the same way the keys are.
        /// </summary>
        static IComparer<TKey> CreateComparer(TKey maxTolerance)
        {
            return new NumberComparer_WithTolerance<TKey, TKey>(maxTolerance);
        }

        #region wrapped/redirected public methods and properties

        public IComparer<TKey> Comparer { get { return _dict.Comparer; } }
        public int Count { get { return _dict.Count; } }

        /// <summary>
        /// Both are live views of the inner tree in ascending key order, not copies.
        /// </summary>
        public SortedDictionary<TKey, TValue>.KeyCollection Keys { get { return _dict.Keys; } }
        public SortedDictionary<TKey, TValue>.ValueCollection Values { get { return _dict.Values; } }

        /// <summary>
        /// Reads and writes match keys within the tolerance; a get with no near key throws
        /// KeyNotFoundException, and a set near a stored key overwrites that entry and keeps its
        /// stored key.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return _dict[key]; }
            set { _dict[key] = value; }
        }

        public void Add(TKey key, TValue value)
        {
            _dict.Add(key, value);
        }



        public void Clear()
        {
            _dict.Clear();
        }

        public bool ContainsKey(TKey key)
        {
            return _dict.ContainsKey(key);
        }

        /// <summary>
        /// Scans every value linearly with the default equality of TValue; the tolerance plays no
        /// part here.
        /// </summary>
        public bool ContainsValue(TValue value)
        {
            return _dict.ContainsValue(value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int index)
        {
            _dict.CopyTo(array, index);
        }

        public SortedDictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        public bool Remove(TKey key)
        {
            return _dict.Remove(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dict.TryGetValue(key, out value);
        }

        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return true; } }

        #endregion

        #region wrapped/redirected private methods and properties

        ICollection<TKey> IDictionary<TKey, TValue>.Keys { get { return _dict.Keys; } }
        ICollection<TValue> IDictionary<TKey, TValue>.Values { get { return _dict.Values; } }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> entry)
        {
            _dict.Add(entry.Key, entry.Value);
        }

        /// <summary>
        /// The key is found through the tolerance comparer, then the stored value must equal
        /// entry.Value under the default equality of TValue.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> entry)
        {
            return _dict.Contains(entry);
        }

        /// <summary>
        /// Removes only when both the key, matched by tolerance, and the value, matched by default
        /// equality, agree.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> entry)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Remove(entry);
        }


        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        IDictionaryEnumerator System.Collections.IDictionary.GetEnumerator()
        {
            return ((System.Collections.IDictionary)_dict).GetEnumerator();
        }

        void System.Collections.IDictionary.Remove(object obj)
        {
            ((System.Collections.IDictionary)_dict).Remove(obj);
        }

        /// <summary>
        /// Unlike the typed indexer, this getter returns null instead of throwing when no key lies
        /// within the tolerance. A key of the wrong type, or null for a value-type TKey, fails the
        /// cast and is rethrown with the key's type name and text.
        /// </summary>
        object System.Collections.IDictionary.this[object key]
        {
            get
            {
                TKey index;

                try
                {
                    index = (TKey)key;
                }
                catch (Exception ex)
                {
                    throw new Exception(("SortedDictionary_WithTolerance.get_index error while converting key ({0} [{1}]) in Typ {2}: ").FormatWith(key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey)), ex);
                }

                TValue value;

                return TryGetValue(index, out value) ? (object)value : null;
            }

            // Casts key and value, then stores through the typed indexer, so an existing key
            // within the tolerance is overwritten rather than added anew.
            set
            {
                TKey index;
                TValue xvalue;

                try
                {
                    index = (TKey)key;
                }
                catch (Exception ex)
                {
                    throw new Exception(("SortedDictionary_WithTolerance.set_index error while converting key ({0} [{1}]) in Typ {2}: ").FormatWith(key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey)), ex);
                }

                try
                {
                    xvalue = (TValue)value;
                }
                catch (Exception ex)
                {
                    throw new Exception(("SortedDictionary_WithTolerance.set_index error while converting value ({0} [{1}]) in Typ {2}: ").FormatWith(value.ToNullOrTypeName(), value.ToNullOrString(), typeof(TValue)), ex);
                }

                this[index] = xvalue;
            }
        }

        /// <summary>
        /// Conversion failures are wrapped twice: once with the key details and again with the
        /// method name.
        /// </summary>
        bool System.Collections.IDictionary.Contains(object key)
        {
            try
            {
                TKey xkey;

                try
                {
                    xkey = (TKey)key;
                }
                catch (Exception ex)
                {
                    throw new Exception(("Error while converting key ({0} [{1}]) in Typ {2}: ").FormatWith(key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey)), ex);
                }

                return ContainsKey(xkey);
            }
            catch (Exception ex)
            {
                throw new Exception("SortedDictionary_WithTolerance-as-IDictionary.Contains error: ", ex);
            }
        }


        /// <summary>
        /// Passed straight to the inner non-generic implementation, which does its own type checks;
        /// the tolerance comparer still decides what counts as a duplicate.
        /// </summary>
        void System.Collections.IDictionary.Add(object key, object value)
        {
            ((System.Collections.IDictionary)_dict).Add(key, value);
        }

        System.Collections.ICollection System.Collections.IDictionary.Keys { get { return ((System.Collections.IDictionary)_dict).Keys; } }
        System.Collections.ICollection System.Collections.IDictionary.Values { get { return ((System.Collections.IDictionary)_dict).Values; } }

        #endregion

        #region ICollection implementation

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)_dict).CopyTo(array, index);
        }

        /// <summary>
        /// Both report the inner tree's values; this class takes no lock of its own.
        /// </summary>
        public object SyncRoot { get { return ((System.Collections.ICollection)_dict).SyncRoot; } }
        public bool IsSynchronized { get { return ((System.Collections.ICollection)_dict).IsSynchronized; } }

        #endregion

        #region IEnumerable implementation

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)_dict).GetEnumerator();
        }

        #endregion
    }


    /// <summary>
    /// Orders any type ConvertToDouble accepts by its double value and treats two values within
    /// Tolerance of each other as equal. T is the compared type and TTolerance the type the
    /// tolerance arrives in, which lets a TimeSpan bound DateTime keys, both measured in ticks.
    /// </summary>
    public class NumberComparer_WithTolerance<T, TTolerance> : IComparer<T>
    {
        /// <summary>
        /// As set by the constructor it is finite, nonzero and positive, since zero, NaN and
        /// infinity are refused and a negative sign is flipped.
        /// </summary>
        public double Tolerance;


        /// <summary>
        /// Any failure, including an unsupported tolerance type, leaves through the outer catch as
        /// an Exception whose inner exception holds the NotSupportedException or ArgumentException
        /// thrown here.
        /// </summary>
        public NumberComparer_WithTolerance(TTolerance tolerance)
        {
            try
            {
                try
                {
                    Tolerance = ConvertToDouble(tolerance);
                }
                catch (Exception ex)
                {
                    throw new NotSupportedException("Error while converting tolerance value to double - the given type {0} is not supported.".FormatWith(typeof(T)), ex);
                }

                // Zero is refused before the sign flip below; NaN and infinity are refused next.
                if (Tolerance == 0)
                    throw new ArgumentException("The given tolerance {0} = {1} is too small.".FormatWith(tolerance, Tolerance));

                if ((Double.IsNaN(Tolerance)) || (Double.IsInfinity(Tolerance)))
                    throw new ArgumentException("The given tolerance {0} = {1} is invalid.".FormatWith(tolerance, Tolerance));

                // Example: a tolerance of -0.5 becomes 0.5, so keys 2.0 and 2.4 compare as equal.
                if (Tolerance < 0)
                    Tolerance = -Tolerance;
            }
            catch (Exception ex)
            {
                throw new Exception("NumberComparer_WithTolerance.Constructor error: ", ex);
            }
        }


        /// <summary>
        /// Returns 0 when the absolute difference is at most Tolerance, otherwise 1 if x is larger
        /// and -1 if not. Example with Tolerance 0.5: Compare(1.0, 1.5) gives 0, Compare(1.0, 1.6)
        /// gives -1 and Compare(2.0, 1.0) gives 1. If either value converts to NaN, every test
        /// below is false and the result is -1.
        /// </summary>
        public int Compare(T x, T y)
        {
            try
            {
                double dx, dy;

                try
                {
                    // Both sides go through the same conversion as the tolerance, so keys and
                    // tolerance share one unit, such as ticks for DateTime and TimeSpan.
                    dx = ConvertToDouble(x);
                    dy = ConvertToDouble(y);
                }
                catch (Exception ex)
                {
                    throw new Exception(("Error while converting tolerance value to double - the given type {0} is not supported..").FormatWith(typeof(T)), ex);
                }

                var difference = Math.Abs(dx - dy);

                if (difference < 0)
                    throw new System.InvalidOperationException("Internal error: Negative difference.");

                // The bound is inclusive: a distance exactly equal to Tolerance still counts as
                // the same key.
                if (difference <= Tolerance)
                    return 0;

                if (dx > dy)
                    return 1;

                return -1;
            }
            catch (Exception ex)
            {
                throw new Exception("NumberComparer_WithTolerance.Compare error: ", ex);
            }
        }


        /// <summary>
        /// Checks DateTime, TimeSpan and Guid before IConvertible, since DateTime implements
        /// IConvertible but cannot convert to double that way. Other IConvertible values, strings
        /// among them, go through Convert.ChangeType with the invariant culture, so "1.5" reads as
        /// 1.5 and a non-numeric string fails with FormatException. Null and all other types end in
        /// the ArgumentException below, and every failure is rethrown wrapped with the type name.
        /// </summary>
        public static double ConvertToDouble(object number)
        {
            try
            {
                // DateTime and TimeSpan map to their tick counts of 100 nanoseconds, so a
                // tolerance of TimeSpan.FromSeconds(1) becomes 10,000,000 and makes two DateTime
                // keys half a second apart the same key.
                if (number is DateTime)
                {
                    DateTime xnumber = (DateTime)number;

                    return xnumber.Ticks;
                }
                else if (number is TimeSpan)
                    return ((TimeSpan)number).Ticks;

                else if (number is Guid)
                {
                    // The 32 hex digits of the "N" format are split into two 64-bit halves, read
                    // as the high and low parts of one 128-bit number. Example: halves
                    // 0000000000000001 and 0000000000000002 give 1 * 2^64 + 2, which as a double
                    // rounds to 2^64, so the low half is largely lost once the high half is
                    // nonzero.
                    var hex = ((Guid)number).ToString("N", CultureInfo.InvariantCulture);

                    return ulong.Parse(hex.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture) * Math.Pow(2, 64)
                        + ulong.Parse(hex.Substring(16), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }

                else if (number is IConvertible)
                    return (double)Convert.ChangeType(number, typeof(double), CultureInfo.InvariantCulture);

                throw new ArgumentException(("Type {0} if given number argument is not supported.").FormatWith(number.ToNullOrTypeName()));
            }
            catch (Exception ex)
            {
                throw new Exception(("NumberComparer_WithTolerance.ConvertToDouble error - type {0} is not supported: ").FormatWith(number.ToNullOrTypeName()), ex);
            }
        }

    }



    /// <summary>
    /// Variant whose tolerance has the same type as its keys.
    /// </summary>
    [DebuggerDisplay("SortedGroupDictionary_WithTolerance`2 (Count = {" + nameof(Count) + "})")]
    public class SortedGroupDictionary_WithTolerance<TKey, TValue> : SortedGroupDictionary_WithTolerance<TKey, TKey, TValue>
    {
        public SortedGroupDictionary_WithTolerance(TKey maxTolerance = default(TKey)) : base(maxTolerance) { }
        SortedGroupDictionary_WithTolerance() : base(default(TKey)) { }
    }


    /// <summary>
    /// Groups values under DateTime keys with a TimeSpan tolerance; both become ticks in the
    /// comparer, so with TimeSpan.FromMinutes(1) two entries 45 seconds apart share one group.
    /// </summary>
    [DebuggerDisplay("SortedGroupDictionary_WithAbweichung_FürZeit`2 (Count = {" + nameof(Count) + "})")]
    public class SortedGroupDictionary_WithTolerance_ForTime<TValue> : SortedGroupDictionary_WithTolerance<DateTime, TimeSpan, TValue>
    {
        public SortedGroupDictionary_WithTolerance_ForTime(TimeSpan maxTolerance) : base(maxTolerance) { }
        SortedGroupDictionary_WithTolerance_ForTime() : base(default(TimeSpan)) { }
    }


    /// <summary>
    /// Maps each key to a List of values. The single-value Add, AddRange and AddIfMissing create
    /// the list on first use and append to it, so values whose keys fall within the tolerance of a
    /// stored key join that key's group. Example with tolerance 0.1: Add(1.00, a) then Add(1.05, b)
    /// leaves one key, 1.00, holding [a, b].
    /// </summary>
    [DebuggerDisplay("SortedGroupDictionary_WithTolerance`2 (Count = {" + nameof(Count) + "})")]
    public class SortedGroupDictionary_WithTolerance<TKey, TKeyTolerance, TValue> : IDictionary<TKey, List<TValue>>, System.Collections.IDictionary
    {
        readonly SortedDictionary<TKey, List<TValue>> _dict;

        /// <summary>
        /// Kept as given; the comparer holds its own absolute double copy.
        /// </summary>
        public readonly TKeyTolerance MaxTolerance;


        /// <summary>
        /// Builds an empty tree with the tolerance comparer; an unsupported or zero tolerance fails
        /// here, wrapped with the three type argument names.
        /// </summary>
        public SortedGroupDictionary_WithTolerance(TKeyTolerance maxTolerance = default(TKeyTolerance))
        {
            try
            {
                this.MaxTolerance = maxTolerance;

                var comparer = CreateComparer(maxTolerance);

                this._dict = new SortedDictionary<TKey, List<TValue>>(comparer);
            }
            catch (Exception ex)
            {
                throw new Exception("SortedGroupDictionary_WithTolerance<{0}, {1}, {2}>.Constructor error: ".FormatWith(typeof(TKey).Name, typeof(TKeyTolerance).Name, typeof(TValue).Name), ex);
            }
        }

        SortedGroupDictionary_WithTolerance() { }


        protected static IComparer<TKey> CreateComparer(TKeyTolerance maxTolerance)
        {
            return new NumberComparer_WithTolerance<TKey, TKeyTolerance>(maxTolerance);
        }


        /// <summary>
        /// The key is searched twice, for the presence check and for the append; both searches use
        /// the same comparer on the same tree, so they land on the same stored key.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            if (!_dict.ContainsKey(key))
                _dict.Add(key, new List<TValue>());

            _dict[key].Add(value);
        }


        /// <summary>
        /// A null sequence is ignored without creating the key, while an empty one still creates an
        /// empty group for it. The list is fetched once and filled directly, so values keep their
        /// enumeration order.
        /// </summary>
        public void AddRange(TKey key, IEnumerable<TValue> values)
        {
            if (values != null)
            {
                if (!_dict.ContainsKey(key))
                    _dict.Add(key, new List<TValue>());

                List<TValue> list = _dict[key];

                foreach (var vals in values)
                {
                    list.Add(vals);
                }
            }
        }


        /// <summary>
        /// The key comes from the value itself through the given delegate, which runs once per
        /// call; the value then goes through Add and joins any group within the tolerance.
        /// </summary>
        public void AddValueWithKey(TValue value, Func<TValue, TKey> getKeyFromValue)
        {
            var key = getKeyFromValue(value);

            Add(key, value);
        }


        /// <summary>
        /// The key part uses the tolerance, but duplicates inside the group are found with
        /// List.Contains and the default equality of TValue, so one value added under two nearby
        /// keys is stored once in their shared group.
        /// </summary>
        public void AddIfMissing(TKey key, TValue value)
        {
            if (!_dict.ContainsKey(key))
                _dict.Add(key, new List<TValue>());

            var list = _dict[key];

            if (!list.Contains(value))
                list.Add(value);
        }


        /// <summary>
        /// Builds a new flat list on every read, group by group in ascending key order and in
        /// insertion order within each group. Null groups, which the indexer or the list overload
        /// of Add can store, are skipped.
        /// </summary>
        public List<TValue> AllValues
        {
            get
            {
                var values = new List<TValue>();

                foreach (var value in _dict.Values)
                {
                    if (value != null)
                        values.AddRange(value);
                }


                return values;
            }
        }



        /// <summary>
        /// Produces the same flattened copy as AllValues, with the same ordering and null handling.
        /// </summary>
        public List<TValue> Values_Singles
        {
            get
            {
                List<TValue> values = new List<TValue>();

                foreach (var value in _dict.Values)
                {
                    if (value != null)
                        values.AddRange(value);
                }


                return values;
            }
        }



        #region wrapped/redirected public methods and properties

        public IComparer<TKey> Comparer { get { return _dict.Comparer; } }
        public int Count { get { return _dict.Count; } }

        public SortedDictionary<TKey, List<TValue>>.KeyCollection Keys { get { return _dict.Keys; } }
        public SortedDictionary<TKey, List<TValue>>.ValueCollection Values { get { return _dict.Values; } }

        /// <summary>
        /// Gets or replaces the whole group; a set to a key within the tolerance of a stored one
        /// swaps that group and leaves the stored key as it was.
        /// </summary>
        public List<TValue> this[TKey key]
        {
            get { return _dict[key]; }
            set { _dict[key] = value; }
        }

        /// <summary>
        /// Adds a whole list as a new group and throws ArgumentException when a key within the
        /// tolerance already exists, unlike the single-value Add, which appends.
        /// </summary>
        public void Add(TKey key, List<TValue> value)
        {
            _dict.Add(key, value);
        }



        public void Clear()
        {
            _dict.Clear();
        }

        public bool ContainsKey(TKey key)
        {
            return _dict.ContainsKey(key);
        }

        /// <summary>
        /// Compares groups by reference, because List does not override Equals, so only the very
        /// list instance stored counts as contained.
        /// </summary>
        public bool ContainsValue(List<TValue> value)
        {
            return _dict.ContainsValue(value);
        }


        /// <summary>
        /// Key matching uses the tolerance, while value matching inside the group uses the default
        /// equality of TValue.
        /// </summary>
        public bool ContainsKeyAndValue(TKey key, TValue value)
        {
            if (!_dict.ContainsKey(key))
                return false;

            if (!_dict[key].Contains(value))
                return false;

            return true;
        }


        public void CopyTo(KeyValuePair<TKey, List<TValue>>[] array, int index)
        {
            _dict.CopyTo(array, index);
        }

        public SortedDictionary<TKey, List<TValue>>.Enumerator GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        public bool Remove(TKey key)
        {
            return _dict.Remove(key);
        }

        public bool TryGetValue(TKey key, out List<TValue> value)
        {
            return _dict.TryGetValue(key, out value);
        }

        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return true; } }

        #endregion

        #region wrapped/redirected private methods and properties

        ICollection<TKey> IDictionary<TKey, List<TValue>>.Keys { get { return _dict.Keys; } }
        ICollection<List<TValue>> IDictionary<TKey, List<TValue>>.Values { get { return _dict.Values; } }

        void ICollection<KeyValuePair<TKey, List<TValue>>>.Add(KeyValuePair<TKey, List<TValue>> entry)
        {
            _dict.Add(entry.Key, entry.Value);
        }

        /// <summary>
        /// Matches the key by tolerance, then compares the stored list with entry.Value by default
        /// equality, which for lists means the same instance.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, List<TValue>>>.Contains(KeyValuePair<TKey, List<TValue>> entry)
        {
            return _dict.Contains(entry);
        }

        bool ICollection<KeyValuePair<TKey, List<TValue>>>.Remove(KeyValuePair<TKey, List<TValue>> entry)
        {
            return ((ICollection<KeyValuePair<TKey, List<TValue>>>)_dict).Remove(entry);
        }


        IEnumerator<KeyValuePair<TKey, List<TValue>>> IEnumerable<KeyValuePair<TKey, List<TValue>>>.GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        IDictionaryEnumerator System.Collections.IDictionary.GetEnumerator()
        {
            return ((System.Collections.IDictionary)_dict).GetEnumerator();
        }

        void System.Collections.IDictionary.Remove(object obj)
        {
            ((System.Collections.IDictionary)_dict).Remove(obj);
        }

        /// <summary>
        /// Returns the stored group itself, not a copy, or null when no key lies within the
        /// tolerance; a key that does not cast to TKey is rethrown with its type name and text.
        /// </summary>
        object System.Collections.IDictionary.this[object key]
        {
            get
            {
                TKey index;

                try
                {
                    index = (TKey)key;
                }
                catch (Exception ex)
                {
                    throw new Exception(("SortedGroupDictionary_WithTolerance.get_index error while converting key ({0} [{1}]) in Typ {2}: ").FormatWith(key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey)), ex);
                }

                List<TValue> value;

                return TryGetValue(index, out value) ? value : null;
            }

            // Requires a List<TValue> value; a null value passes the cast and is stored as a null
            // group, which AllValues and Values_Singles skip.
            set
            {
                TKey index;
                List<TValue> xvalue;

                try
                {
                    index = (TKey)key;
                }
                catch (Exception ex)
                {
                    throw new Exception(("SortedGroupDictionary_WithTolerance.set_index error while converting key ({0} [{1}]) in Typ {2}: ").FormatWith(key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey)), ex);
                }

                try
                {
                    xvalue = (List<TValue>)value;
                }
                catch (Exception ex)
                {
                    throw new Exception(("SortedGroupDictionary_WithTolerance.set_index error while converting value ({0} [{1}]) in Typ {2}: ").FormatWith(value.ToNullOrTypeName(), value.ToNullOrString(), typeof(List<TValue>)), ex);
                }

                this[index] = xvalue;
            }
        }

        /// <summary>
        /// Wraps conversion failures twice, first with the key details and then with the method
        /// name.
        /// </summary>
        bool System.Collections.IDictionary.Contains(object key)
        {
            try
            {
                TKey xkey;

                try
                {
                    xkey = (TKey)key;
                }
                catch (Exception ex)
                {
                    throw new Exception(("Fehler bei der erforderlichen Umwandlung des Keys ({0} [{1}]) in Typ {2}: ").FormatWith(key.ToNullOrTypeName(), key.ToNullOrString(), typeof(TKey)), ex);
                }

                return ContainsKey(xkey);
            }
            catch (Exception ex)
            {
                throw new Exception("SortedGroupDictionary_WithTolerance-as-IDictionary.Contains error: ", ex);
            }
        }


        /// <summary>
        /// Passed straight to the inner non-generic implementation, which does its own type checks;
        /// the tolerance comparer still decides what counts as a duplicate.
        /// </summary>
        void System.Collections.IDictionary.Add(object key, object value)
        {
            ((System.Collections.IDictionary)_dict).Add(key, value);
        }

        System.Collections.ICollection System.Collections.IDictionary.Keys { get { return ((System.Collections.IDictionary)_dict).Keys; } }
        System.Collections.ICollection System.Collections.IDictionary.Values { get { return ((System.Collections.IDictionary)_dict).Values; } }

        #endregion

        #region ICollection implementation

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)_dict).CopyTo(array, index);
        }

        public object SyncRoot { get { return ((System.Collections.ICollection)_dict).SyncRoot; } }
        public bool IsSynchronized { get { return ((System.Collections.ICollection)_dict).IsSynchronized; } }

        #endregion

        #region IEnumerable implementation

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)_dict).GetEnumerator();
        }

        #endregion
    }


    /// <summary>
    /// Stores each element wrapped by SCWeakReference&lt;T&gt;.Create and reads it back through
    /// Target; Cleanup drops entries whose IsAlive is false. Every member that touches _list takes
    /// _lock, and Monitor locks are reentrant, so methods already holding it can call Cleanup and
    /// Count. Most lookups and index-based members run Cleanup first, so their indexes and searches
    /// refer to the entries left at that moment.
    /// </summary>
    public class WeakList<T> : IList<T> where T : class
    {
        /// <summary>
        /// Default equality of T, used for every element search; for reference types it is
        /// reference equality unless T overrides Equals.
        /// </summary>
        private static readonly EqualityComparer<T> _comparer =
            EqualityComparer<T>.Default;

        /// <summary>
        /// A typed null, used as the comparand when Contains checks for a null element.
        /// </summary>
        public static readonly T NULL = null;


        private readonly List<SCWeakReference<T>> _list;

        /// <summary>
        /// Private object that every access to _list locks on.
        /// </summary>
        private readonly object _lock = new object();

        public WeakList()
        {
            _list = new List<SCWeakReference<T>>();
        }

        public WeakList(int capacity)
        {
            _list = new List<SCWeakReference<T>>(capacity);
        }

        /// <summary>
        /// Takes the given references as they are, without Create; the list copies the sequence but
        /// shares the reference objects.
        /// </summary>
        public WeakList(IEnumerable<SCWeakReference<T>> list)
        {
            _list = new List<SCWeakReference<T>>(list);
        }

        /// <summary>
        /// Enumerates the source twice, once for Count to size the list and once to wrap each item,
        /// so the source has to yield the same items both times; a null source fails in Count and
        /// is wrapped.
        /// </summary>
        public WeakList(IEnumerable<T> list)
        {
            try
            {
                var count = list.Count();

                _list = new List<SCWeakReference<T>>(count);

                foreach (var item in list)
                {
                    _list.Add(SCWeakReference<T>.Create(item));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.Constructor-(object-list) error: ", ex);
            }
        }



        /// <summary>
        /// Only creating the enumerator happens under the lock; WeakEnumerator receives _list
        /// itself, and moving through it runs after the lock is released.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            try
            {
                lock (_lock)
                {
                    return new WeakEnumerator<T>(_list);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.GetEnumerator error: ", ex);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// No Cleanup runs here, so the count can include entries that a later cleanup removes, and
        /// it can differ from what CopyTo or the indexer then sees.
        /// </summary>
        public int Count
        {
            get
            {
                lock (_lock)
                {
                    return _list.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Wraps the element without a cleanup pass, so dead entries stay until a member that
        /// cleans runs.
        /// </summary>
        public void Add(T element)
        {
            try
            {
                lock (_lock)
                {
                    var wr = SCWeakReference<T>.Create(element);

                    _list.Add(wr);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.Add error: ", ex);
            }
        }

        public void Clear()
        {
            try
            {
                lock (_lock)
                {
                    _list.Clear();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.Clear error: ", ex);
            }
        }


        public bool Contains(T element)
        {
            try
            {
                lock (_lock)
                {
                    // For a null element, entries of type WeakNullReference count as matches and
                    // return true before any cleanup; otherwise the search cleans up and compares
                    // each remaining entry's Target by default equality.
                    if (_comparer.Equals(element, NULL))
                    {
                        if (_list.Where(wr => wr is WeakNullReference<T>).HasElements())
                            return true;
                    }

                    Cleanup();

                    return _list.Where(wr => _comparer.Equals(element, wr.Target)).HasElements();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.Contains error: ", ex);
            }
        }

        /// <summary>
        /// Writes the targets of the entries left after cleanup from arrayIndex on; the array needs
        /// room for all of them, or the write past its end throws IndexOutOfRangeException, wrapped
        /// below.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            try
            {
                lock (_lock)
                {
                    Cleanup();

                    var index = arrayIndex;

                    foreach (SCWeakReference<T> wr in _list)
                    {
                        array[index] = wr.Target;

                        ++index;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.CopyTo error: ", ex);
            }
        }

        /// <summary>
        /// Removes only the first entry whose target equals the element and returns false when none
        /// does.
        /// </summary>
        public bool Remove(T element)
        {
            try
            {
                lock (_lock)
                {
                    Cleanup();

                    var elem = _list.Where(wr => _comparer.Equals(element, wr.Target)).FirstOrDefault();

                    if (elem == null)
                        return false;

                    _list.Remove(elem);

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.Remove error: ", ex);
            }
        }

        /// <summary>
        /// The index refers to positions after this call's cleanup, so an index taken from an
        /// earlier call can point elsewhere if entries died in between.
        /// </summary>
        public T this[int index]
        {
            get
            {
                try
                {
                    lock (_lock)
                    {
                        Cleanup();

                        return _list[index].Target;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("WeakList.get_index error: ", ex);
                }
            }
            // Cleans up before replacing, so index has the same meaning as for the getter; the new
            // element is wrapped through Create.
            set
            {
                try
                {
                    lock (_lock)
                    {
                        Cleanup();

                        var wr = SCWeakReference<T>.Create(value);

                        _list[index] = wr;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("WeakList.set_index error: ", ex);
                }
            }
        }

        /// <summary>
        /// Reads Count while holding the lock, which works because the lock is reentrant; the
        /// returned position is valid for the list as cleaned here, and -1 means no match.
        /// </summary>
        public int IndexOf(T element)
        {
            try
            {
                lock (_lock)
                {
                    Cleanup();

                    int count = Count;

                    for (int i = 0; i < count; i++)
                    {
                        var wr = _list[i];

                        if (_comparer.Equals(element, wr.Target))
                            return i;
                    }

                    return -1;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.IndexOf error: ", ex);
            }
        }

        /// <summary>
        /// Inserts at a position in the cleaned list; index may equal the count to append, and
        /// anything larger throws ArgumentOutOfRangeException, wrapped below.
        /// </summary>
        public void Insert(int index, T element)
        {
            try
            {
                lock (_lock)
                {
                    Cleanup();

                    var wr = SCWeakReference<T>.Create(element);

                    _list.Insert(index, wr);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.Insert error: ", ex);
            }
        }

        public void RemoveAt(int index)
        {
            try
            {
                lock (_lock)
                {
                    Cleanup();

                    _list.RemoveAt(index);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.RemoveAt error: ", ex);
            }
        }

        /// <summary>
        /// Collects dead entries first and removes them afterwards, because removing from _list
        /// inside its own foreach would make the enumerator throw InvalidOperationException. It is
        /// public and takes the lock itself, so outside code can run it at any time.
        /// </summary>
        public void Cleanup()
        {
            try
            {
                lock (_lock)
                {
                    var toremove = new List<SCWeakReference<T>>();

                    foreach (var weakref in _list)
                    {
                        if (!weakref.IsAlive)
                            toremove.Add(weakref);
                    }

                    foreach (var weakref in toremove)
                    {
                        _list.Remove(weakref);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("WeakList.Cleanup error: ", ex);
            }
        }
    }
}
