/*
 * Keeps values that carry their own key in a Dictionary keyed by that key, and reading a missing
 * key yields the default value instead of throwing. Every mutating member takes the shared _lock,
 * writes to the base Dictionary and then calls ElementListChanged, which marks each registered
 * KeyEnumerator invalid. GetEnumerator registers a new enumerator in _enumerators2 and Dispose
 * removes it again, so an enumerator stays in that list until it is disposed. A default value is
 * stored under the default key, so null entries keep a matching key.
 */
#region
using System;
using System.Collections.Generic;
using System.Collections;
using CalvaNor.Base;
#endregion

namespace CalvaNor.Base {
  /// <summary>
  /// The members marked new hide the Dictionary members rather than override them, so code that
  /// holds this object as a Dictionary&lt;TKey,TValue&gt; reaches the base members without the lock
  /// or enumerator invalidation.
  /// </summary>
  public class KeyDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IEnumerable<TValue> where TValue : IWithKey<TKey> {
    /// <summary>
    /// Only Add uses this comparer, to check that a value's Key1 matches the key passed in; the
    /// base dictionary compares keys with the comparer passed in or with
    /// EqualityComparer&lt;TKey&gt;.Default.
    /// </summary>
    readonly IEqualityComparer<TKey> _comparer;
    public static readonly TKey NULL_KEY             = default(TKey);
    public static readonly TValue NULL_VALUE         = default(TValue);
    protected static readonly Dictionary<TKey, TValue>.Enumerator NULL_ENUMERATOR = default(Dictionary<TKey, TValue>.Enumerator);
    /// <summary>
    /// Enumerators handed out by GetEnumerator and not yet disposed; ElementListChanged walks this
    /// list, so it is only touched under _lock.
    /// </summary>
    readonly List<KeyEnumerator> _enumerators2       = new List<KeyEnumerator>();
    readonly object _lock                            = new object();

    #region constructors
    public KeyDictionary(IEqualityComparer<TKey> comparer = null) : base(comparer ?? EqualityComparer<TKey>.Default) {
      _comparer = comparer ?? MultipleDictionary_ComparerHelper.GetComparer<TKey>();
    }

    /// <summary>
    /// Loads values through base.Add, so a second value with an equal Key1 makes Dictionary throw
    /// ArgumentException, which surfaces as the inner exception. No enumerator can exist yet, so
    /// none is invalidated.
    /// </summary>
    public KeyDictionary(IEnumerable<TValue> values, IEqualityComparer<TKey> comparer = null) : this(comparer) {
      try {
        if (values != null) {
          foreach(var val in values) {
            if (CollectionsHelper.IsDefault(val))
              base.Add(NULL_KEY, val);
            else
              base.Add(val.Key1, val);
          }
        }
      }
      catch(Exception e) {
        throw new Exception("KeyDictionary.Constructor-(value list) error: ", e);
      }
    }
    #endregion
    #region methods
    /// <summary>
    /// Reading a missing key returns NULL_VALUE rather than throwing KeyNotFoundException; writing
    /// adds or replaces, then invalidates every registered enumerator, even when the same value is
    /// written again.
    /// </summary>
    public new TValue this[TKey key] {
      get {
        try {
          lock(_lock) {
            if (!ContainsKey(key))
              return NULL_VALUE;
            return base[key];
          }
        }
        catch(Exception e) {
          throw new Exception("KeyDictionary.get_Index error: ", e);
        }
      } set {
        try {
          lock(_lock) {
            
            if (ContainsKey(key))
              base[key] = value;
            else
              base.Add(key, value);
            
            ElementListChanged();
          }
        }
        catch(Exception e) {
          throw new Exception("KeyDictionary.set_Index error: ", e);
        }
      }
    } // get/set key

    /// <summary>
    /// Checks that key and value agree before storing, then goes through the indexer, so an
    /// existing entry is replaced rather than raising Dictionary.Add's duplicate-key error.
    /// Example: a value whose Key1 is 5, added with key 7, fails the comparer check; a default
    /// value added with a non-default key also fails.
    /// </summary>
    public new void Add(TKey key, TValue value) {
      try {
        if (CollectionsHelper.IsDefault(value)) {
          if (!CollectionsHelper.IsDefault(key))
            throw new ArgumentException("Zum NULL-Wert ({0}) müsste auch der NULL-Key ({1}) übergeben werden statt ({2}).".FormatWith(value, default(TKey), key));
        }
        else if (!_comparer.Equals(value.Key1, key))
          throw new ArgumentException("Der übergebene Key ({0}) ist nicht gleich dem Key ({1}) des übergebenen Wert ({2}).".FormatWith(key, value.Key1, value));

        this[key] = value;
      }
      catch(Exception e) {
        throw new Exception("KeyDictionary.Add error: ", e);
      }
    }

    public new void Clear() {
      try {
        lock(_lock) {
          base.Clear();
          ElementListChanged();
        }
      }
      catch(Exception e) {
        throw new Exception("KeyDictionary.Clear error: ", e);
      }
    }

    /// <summary>
    /// Enumerators are invalidated even when the key was absent and nothing was removed.
    /// </summary>
    public new bool Remove(TKey key) {
      try {
        lock(_lock) {
          var res = base.Remove(key);
          ElementListChanged();
          return res;
        }
      }
      catch(Exception e) {
        throw new Exception("KeyDictionary.Remove-(Key) error: ", e);
      }
    }

    /// <summary>
    /// Returns the value stored under value.Key1 before the write, or NULL_VALUE when there was
    /// none; the read and the write each take the lock separately.
    /// </summary>
    public TValue AddOrReplace(TValue value) {
      try {
        var key = value.Key1;
        var res = this[key];
        this[key] = value;
        return res;
      }
      catch(Exception e) {
        throw new Exception("KeyDictionary.AddOrReplace error: ", e);
      }
    }

    public void AddOrReplace2(TValue value) {
      try {
        var key = value.Key1;
        this[key] = value;
      }
      catch(Exception e) {
        throw new Exception("KeyDictionary.AddOrReplace2 error: ", e);
      }
    }

    /// <summary>
    /// A default value is looked up under NULL_KEY, matching how the constructor stores it. The
    /// nested Remove takes _lock again, which works because lock is reentrant on the same thread.
    /// </summary>
    public bool Remove(TValue value) {
      try {
        lock(_lock) {
          if (CollectionsHelper.IsDefault(value))
            return Remove(NULL_KEY);
          return Remove(value.Key1);
        }
      }
      catch(Exception e) {
        throw new Exception("KeyDictionary.Remove-(Wert) error: ", e);
      }
    }

    /// <summary>
    /// Callers already hold _lock; only enumerators that are not yet disposed are still in the list
    /// to be flagged.
    /// </summary>
    void ElementListChanged() {
      foreach(var enu in _enumerators2)
        enu.SetToInvalid();
    }

    public bool Contains(IWithKey<TKey> value) {
      try {
        lock(_lock) {
          if (CollectionsHelper.IsDefault(value))
            return ContainsKey(NULL_KEY);
          return ContainsKey(value.Key1);
        }
      }
      catch(Exception e) {
        throw new Exception("KeyDictionary.Contains error: ", e);
      }
    }

    /// <summary>
    /// foreach binds to this public method, so looping over the dictionary yields TValue rather
    /// than KeyValuePair, and the Dispose that foreach calls unregisters the enumerator.
    /// </summary>
    public KeyEnumerator GetEnumerator() {
      try {
        lock(_lock) {
          var enu = new KeyEnumerator(this);
          _enumerators2.Add(enu);
          return enu;
        }
      }
      catch(Exception e) {
        throw new Exception("KeyDictionary.GetEnumerator error: ", e);
      }
    }
    
    IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator() {
      return GetEnumerator();
    }

    /// <summary>
    /// The plain Dictionary enumerator is not registered, so ElementListChanged never flags it; it
    /// relies on Dictionary's own modification check.
    /// </summary>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetKeyValuePairEnumerator() {
      return base.GetEnumerator();
    }

    public class KeyEnumerator : IEnumerator<TValue> {
      readonly KeyDictionary<TKey, TValue> _dict;
      /// <summary>
      /// A default-valued struct here means enumeration has not started; MoveNext creates the real
      /// enumerator on its first call.
      /// </summary>
      Dictionary<TKey, TValue>.Enumerator _enumerator;
      bool _invalid = false;

      public KeyEnumerator(KeyDictionary<TKey, TValue> dict) {
        try {
          if (dict == null)
            throw new ArgumentNullException("Dictionary");
          
          lock(dict._lock) {
            _dict = dict;
            _enumerator = NULL_ENUMERATOR;
          }
        }
        catch(Exception e) {
           throw new Exception("KeyEnumerator.Constructor error: ", e);
        }     
      }

      /// <summary>
      /// Before the first MoveNext, or after Reset, this returns NULL_VALUE; once the enumerator is
      /// flagged invalid it throws.
      /// </summary>
      public TValue Current { get {
        try {
          lock(_dict._lock) {
            TestIfInvalid();
            if (CollectionsHelper.IsDefault(_enumerator))
              return NULL_VALUE;
            return _enumerator.Current.Value;
          }
        }
        catch(Exception e) {
          throw new Exception("KeyEnumerator.get_Current error: ", e);
        }
      } }

      object IEnumerator.Current { get {
        return Current;
      } }

      public bool MoveNext() {
        try {
         lock(_dict._lock) {
            TestIfInvalid();
            
            // The cast to Dictionary is needed because KeyDictionary.GetEnumerator hides the base
            // method and would return another KeyEnumerator.
            if (CollectionsHelper.IsDefault(_enumerator))
              _enumerator = ((Dictionary<TKey, TValue>)_dict).GetEnumerator();
            
            return _enumerator.MoveNext();
         }
        }
        catch(Exception e) {
         throw new Exception("KeyEnumerator.MoveNext error: ", e);
        }
      }

      /// <summary>
      /// Clearing _invalid lets a flagged enumerator start again from the beginning with a fresh
      /// underlying enumerator.
      /// </summary>
      public void Reset() {
        try {
          lock(_dict._lock) {
             _invalid = false;
             _enumerator = NULL_ENUMERATOR;
          }
        }
        catch(Exception e) {
          throw new Exception("KeyEnumerator.Reset error: ", e);
        }
      }

      /// <summary>
      /// Marks the enumerator unusable and unregisters it, so later changes to the dictionary no
      /// longer visit it.
      /// </summary>
      public void Dispose() {
        try {
          lock(_dict._lock) {
            _invalid = true;
            _enumerator = NULL_ENUMERATOR;
            
            if (_dict._enumerators2.Contains(this))
              _dict._enumerators2.Remove(this);
          }
        }
        catch(Exception e) {
          throw new Exception("KeyEnumerator.Dispose error: ", e);
        }
      }

      void TestIfInvalid() { //geschützter Zugriff muss bereits erfolgt sein!
        lock(_dict._lock) {
          if (_invalid)
            throw new InvalidOperationException("This TwoKeyEnumerator is invalid because the content of its parent dictionary has been changed.");
        }
      }

      internal void SetToInvalid() {
        lock(_dict._lock) {
          _invalid = true;
        }
      }
    } // class KeyEnumerator
    #endregion
  } // class KeyDictionary
} // namespace
