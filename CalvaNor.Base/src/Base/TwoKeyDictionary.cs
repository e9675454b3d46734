/*
 * Stores values that carry two keys in the two-level dictionary of DoubleDictionary, finding each
 * entry by the (Key1, Key2) pair taken from the value itself, with a default value mapped to the
 * NULL_KEY_1/NULL_KEY_2 pair. Adding, replacing and removing go through the base two-key indexer
 * and Remove. The overridden ElementListChanged hook also invalidates every TwoKeyEnumerator still
 * registered in _enumerators2. GetEnumerator creates and registers such an enumerator under the
 * inherited _lock, and Dispose unregisters it. The enumerator walks _dictData one outer entry at a
 * time and yields the values of each inner dictionary.
 */
#region
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using CalvaNor.Base;
#endregion

namespace CalvaNor.Base {
  /// <summary>
  /// Ein Wörterbuch, dessen Einträge jeweils 2 Schlüssel und einen Wert haben.
  /// </summary>
  [DebuggerDisplay("TwoKeyDictionary`3 (Count = {Count})")]
  public class TwoKeyDictionary<TKey1, TKey2, TValue> : DoubleDictionary<TKey1, TKey2, TValue>, IEnumerable<TValue> where TValue : IWith2Keys<TKey1, TKey2> {
    /// <summary>
    /// Enumerators from GetEnumerator that are not yet disposed; read and changed under the
    /// inherited _lock.
    /// </summary>
    readonly List<TwoKeyEnumerator> _enumerators2    = new List<TwoKeyEnumerator>();

    #region Konstruktoren
    /// <summary>
    /// Erstellt eine neue, leere Instanz der TwoKeyDictionary-Klasse mit dem angegebenen oder standardmäßigen Gleichheitsvergleich für die Schlüsseltypen.
    /// </summary>
    public TwoKeyDictionary(IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null)
      : base(comparer1, comparer2) {
    }
    /// <summary>
    /// Erstellt eine neue, leere Instanz der TwoKeyDictionary-Klasse, die die in 'values' enthaltenen Werte mit dem angegebenen oder standardmäßigen Gleichheitsvergleich für die Schlüsseltypen enthält.
    /// </summary>
    public TwoKeyDictionary(IEnumerable<TValue> values, IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null) : this(comparer1, comparer2) {
      // Loads values through the two-key indexer, so a repeated key pair is handled the way that
      // indexer's setter handles it.
      try {
        if (values != null) {
          foreach(var val in values) {
            if (CollectionsHelper.IsDefault(val))
              this[NULL_KEY_1, NULL_KEY_2] = val;
            else
              this[val.Key1, val.Key2] = val;
          }
        }
      }
      catch (Exception e) {
        throw new Exception("TwoKeyDictionary.Constructor-(value list) error: ", e);
      }
    }
    #endregion
    #region Methoden
    /// <summary>
    /// Fügt den dem betreffenden Wert entsprechenden Eintrag hinzu oder ersetzt diesen, wenn bereits vorhanden. In letzterem Falle wird der Wert berichtet, der entfernt wurde.
    /// </summary>
    public TValue AddOrReplace(TValue value) {
      try {
        // Reads the entry at the value's key pair before overwriting it, so the result is whatever
        // the indexer returned for that pair before the write.
        var res = this[value];
        this[value] = value;
        return res;
      }
      catch(Exception e) {
        throw new Exception("TwoKeyDictionary.AddOrReplace error: ", e);
      }
    }

    public void AddOrReplace2(TValue value) {
      try {
        this[value] = value;
      }
      catch (Exception e) {
        throw new Exception("TwoKeyDictionary.AddOrReplace2 error: ", e);
      }
    }

    /// <summary>
    /// Lets any object carrying two keys act as an index: its Key1/Key2 pair is used, and a default
    /// object stands for the NULL_KEY_1/NULL_KEY_2 pair.
    /// </summary>
    public TValue this[IWith2Keys<TKey1, TKey2> val] {
      get {
        try {
          if (CollectionsHelper.IsDefault(val))
            return this[NULL_KEY_1, NULL_KEY_2];
          return this[val.Key1, val.Key2];
        }
        catch(Exception e) {
          throw new Exception("TwoKeyDictionary.get_Index error: ", e);
        }
      } set {
        try {
          if (CollectionsHelper.IsDefault(val))
            this[NULL_KEY_1, NULL_KEY_2] = value;
          else
            this[val.Key1, val.Key2] = value;
        }
        catch(Exception e) {
          throw new Exception("TwoKeyDictionary.set_Index error: ", e);
        }
      }
    }

    /// <summary>
    /// Removes by the key pair of the given object, not by comparing values, so any object whose
    /// keys match removes the stored entry.
    /// </summary>
    public bool Remove(IWith2Keys<TKey1, TKey2> value) {
      try {
        if (CollectionsHelper.IsDefault(value))
          return this.Remove(NULL_KEY_1, NULL_KEY_2);
        return Remove(value.Key1, value.Key2);
      }
      catch(Exception e) {
        throw new Exception("TwoKeyDictionary.Remove error: ", e);
      }
    }

    /// <summary>
    /// Runs the base hook first, then marks each registered TwoKeyEnumerator invalid, so its next
    /// Current or MoveNext throws InvalidOperationException.
    /// </summary>
    protected override void ElementListChanged() {
      base.ElementListChanged();

      foreach(var enu in _enumerators2)
        enu.SetToInvalid();
    }

    /// <summary>
    /// Checks only whether an entry exists at the argument's key pair; the stored value itself is
    /// not compared.
    /// </summary>
    public bool ContainsValue(IWith2Keys<TKey1, TKey2> value) {
      try {
        if (CollectionsHelper.IsDefault(value))
          return ContainsKeys(NULL_KEY_1, NULL_KEY_2);
        return ContainsKeys(value.Key1, value.Key2);
      }
      catch(Exception e) {
        throw new Exception("TwoKeyDictionary.ContainsValue error: ", e);
      }
    }

    /// <summary>
    /// foreach binds to this public method, so it yields TValue and disposes the enumerator at the
    /// end, which removes it from _enumerators2.
    /// </summary>
    public TwoKeyEnumerator GetEnumerator() {
      try {
        // Wichtig: Liste aller Enumeratoren pflegen, um je nach Veränderung des Dictionaries die Enumeratoren ungültig machen zu können.
        lock(_lock) {
          var en = new TwoKeyEnumerator(this);
          _enumerators2.Add(en);
          return en;
        }
      }
      catch(Exception e) {
        throw new Exception("TwoKeyDictionary.GetValueEnumerator error: ", e);
      }
    }
    
    IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator() {
      return GetEnumerator();
    }

    /// <summary>
    /// The base class's triple enumerator is not registered here, so this class's invalidation does
    /// not flag it.
    /// </summary>
    public IEnumerator<Triple<TKey1, TKey2, TValue>> GetTripleEnumerator() {
      return base.GetEnumerator();
    }

    /// <summary>
    /// Enumeriert die einzelnen Datenelemente eines TwoKeyDictionario.
    /// </summary>
    public class TwoKeyEnumerator : IEnumerator<TValue> { // muss in eine eigene Klasse gemäß https://msdn.microsoft.com/de-de/library/78dfe2yb(v=vs.110).aspx
      readonly TwoKeyDictionary<TKey1, TKey2, TValue> _dict;
      /// <summary>
      /// Walks the outer dictionary keyed by TKey1; a default-valued struct means enumeration has
      /// not started.
      /// </summary>
      Dictionary<TKey1, Dictionary<TKey2, TValue>>.Enumerator _mainEnumerator;
      /// <summary>
      /// Walks the inner dictionary of the current outer entry, keyed by TKey2.
      /// </summary>
      Dictionary<TKey2, TValue>.Enumerator _accessoryEnumerator;
      bool _invalid; // Markierung der Ungültigkeit des Enumerators, wenn das Dictionary während des Enumerierens verändert wird.

			/// <summary>
			/// Erstellt eine neue Instanz dieser Klasse.
			/// </summary>
      public TwoKeyEnumerator(TwoKeyDictionary<TKey1, TKey2, TValue> dict) {
        try {
          if (dict == null)
            throw new ArgumentNullException("Dictionary");
        
          lock(dict._lock) {
            _dict = dict;
            _mainEnumerator = NULL_MAIN_ENUMERATOR;
            _accessoryEnumerator = NULL_ACCESSORY_ENUMERATOR;
          }
        }
        catch(Exception e) {
           throw new Exception("TwoKeyEnumerator.Constructor error: ", e);
        }     
      }

      /// <summary>
      /// Before the first MoveNext, or after Reset, _mainEnumerator is default and NULL_VALUE is
      /// returned; otherwise the value of the current inner entry is returned.
      /// </summary>
      public TValue Current { get {
        try {
          lock(_dict._lock) {
            TestIfInvalid();
            if (CollectionsHelper.IsDefault(_mainEnumerator))
              return NULL_VALUE;
            return _accessoryEnumerator.Current.Value;
          }
        }
        catch(Exception e) {
          throw new Exception("TwoKeyEnumerator.get_Current error: ", e);
        }
      } }

      object IEnumerator.Current { get {
        return Current;
      } }

      public bool MoveNext() {
        try {
         lock(_dict._lock) {
           TestIfInvalid();
            
           // On the first call this starts the outer enumerator and the inner one for its first
           // entry. It returns true only when that first inner dictionary yields an element;
           // otherwise it clears both enumerators and returns false.
           if (CollectionsHelper.IsDefault(_mainEnumerator)) {
             var res = false;
             _mainEnumerator = _dict._dictData.GetEnumerator();
        
             if (_mainEnumerator.MoveNext()) {
               _accessoryEnumerator = _mainEnumerator.Current.Value.GetEnumerator();
        
               if (_accessoryEnumerator.MoveNext())
                 res = true;
             }
        
             if (!res) {
               _mainEnumerator = NULL_MAIN_ENUMERATOR;
               _accessoryEnumerator = NULL_ACCESSORY_ENUMERATOR;
               return false;
             }
             return true;
           }
        
           // On later calls the inner enumerator advances first; when it runs out, the loop moves
           // to the next outer entry and starts its inner one, which skips empty inner
           // dictionaries. Example: outer {a:{x:1,y:2}, b:{}, c:{z:3}} yields 1, then 2; the third
           // call exhausts a, moves to b, finds it empty, moves to c and yields 3; the fourth call
           // returns false.
           while(true) {
        
             if (_accessoryEnumerator.MoveNext())
               return true;
        
             if (!_mainEnumerator.MoveNext())
               break;
        
             _accessoryEnumerator = _mainEnumerator.Current.Value.GetEnumerator();
           }
        
           return false;
        }
        }
        catch(Exception e) {
         throw new Exception("TwoKeyEnumerator.MoveNext error: ", e);
        }
      }

      /// <summary>
      /// Clears the invalid flag and both enumerators, so the next MoveNext starts again from the
      /// first outer entry.
      /// </summary>
      public void Reset() {
        try {
          lock(_dict._lock) {
             _invalid = false;
             _mainEnumerator = NULL_MAIN_ENUMERATOR;
             _accessoryEnumerator = NULL_ACCESSORY_ENUMERATOR;
          }
        }
        catch(Exception e) {
          throw new Exception("TwoKeyEnumerator.Reset error: ", e);
        }
      }

      /// <summary>
      /// Unlike the other members, this method logs errors through SCLogger.Log instead of
      /// rethrowing them, so the Dispose at the end of a foreach does not throw.
      /// </summary>
      public void Dispose() {
        try {
          lock(_dict._lock) {
            _invalid = true;
            _mainEnumerator = NULL_MAIN_ENUMERATOR;
            _accessoryEnumerator = NULL_ACCESSORY_ENUMERATOR;
            
            if (_dict._enumerators2.Contains(this))
              _dict._enumerators2.Remove(this);
          }
        }
        catch(Exception e) {
          SCLogger.Log("TwoKeyEnumerator.Dispose error: " + e.FullMessage_ForLog());
        }
      }

      void TestIfInvalid() { // geschützter Zugriff muss bereits erfolgt sein
        lock(_dict._lock) {
          if (_invalid)
            throw new InvalidOperationException("Dieser TwoKeyEnumerator ist invalid, weil sich im Eltern-TwoKeyDictionary der Inhalt geändert hat.");
        }
      }

      /// <summary>
      /// Called from ElementListChanged while the dictionary's lock is held; the nested lock simply
      /// re-enters it.
      /// </summary>
      internal void SetToInvalid() {
        lock(_dict._lock) {
          _invalid = true;
        }
      }
    } // class TwoKeyEnumerator 
    #endregion
  } // class TwoKeyDictionary
} // namespace
