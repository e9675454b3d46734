/*
 * Stores values under a four-part key as four nested levels of Dictionary: the outer level keyed
 * by TKey1 holds dictionaries keyed by TKey2, and so on down to TKey4, which maps to the value.
 * Every access passes each key part through MultipleDictionary_ComparerHelper.GetKey before
 * looking it up at its level, and all work on the nested data happens under the shared _lock. Each
 * change to the contents ends in ElementListChanged, which clears the cached count and marks every
 * enumerator obtained from GetEnumerator as invalid. QuadrupleEnumerator walks the four levels
 * with one nested enumerator per level and yields Quintuple tuples.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace CalvaNor.Base
{
    using static CollectionsHelper;

    /// Содержит 4 ключа и одно значение. Реализует совокупность 4ёх уровней словаря, реализуя таким образом словарь с 4-я ключами. Строит индекс по ключам, позволяя быстро находить по ним запись. Выгодно использовать, когда по разным частям ключа почти никогда не идёт поиск.
    /// Запись с такими значениями ключей, которых ещё нет в словаре, считается несуществующей, и любые попытки получить значение по таким ключам ничего не будут возвращать.
    /// По сути, с помощью словаря этого типа реализуется коллекция кортежей, содержащих 4 ключа и одно значения, в pазумном compromise-е между быстротой поиска по коллекции и использованием памяти.
    /// ATTENTION!!! Для значений этого словаря не введена возможность обращения для поиска или замены по каким-то одиночным или неполным ключам, из-за существенного увеличения сложности реализации.
    [System.Diagnostics.DebuggerDisplay("QuadrupleDictionary`5 (Count = {Count})")]
    public class QuadrupleDictionary<TKey1, TKey2, TKey3, TKey4, TValue>: IEnumerable<Quintuple<TKey1, TKey2, TKey3, TKey4, TValue>>
    {
        // NULL elements
        public static readonly TKey1 NULL_KEY_1;
        /// <summary>
        /// The NULL_ fields are never assigned, so each holds default of its type. For example,
        /// NULL_VALUE is 0 for int values and null for reference types, and it is what lookups on
        /// absent keys return.
        /// </summary>
        public static readonly TKey2 NULL_KEY_2;
        public static readonly TKey3 NULL_KEY_3;
        public static readonly TKey4 NULL_KEY_4;
        public static readonly TValue NULL_VALUE;
        // NULL iterators
        protected static readonly Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, TValue>>>>.Enumerator NULL_MAIN_ENUMERATOR = default(Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, TValue>>>>.Enumerator);
        protected static readonly Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, TValue>>>.Enumerator NULL_ACCESSORY_ENUMERATOR_1 = default(Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, TValue>>>.Enumerator);
        protected static readonly Dictionary<TKey3, Dictionary<TKey4, TValue>>.Enumerator NULL_ACCESSORY_ENUMERATOR_2 = default(Dictionary<TKey3, Dictionary<TKey4, TValue>>.Enumerator);
        protected static readonly Dictionary<TKey4, TValue>.Enumerator NULL_ACCESSORY_ENUMERATOR_3 = default(Dictionary<TKey4, TValue>.Enumerator);
        /// <summary>
        /// Only the outer level is created up front; the setter creates inner levels on demand,
        /// each with the comparer for its own key part, and Remove deletes them once they become
        /// empty.
        /// </summary>
        protected readonly Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, TValue>>>> _dictData;
        protected IEqualityComparer<TKey1> _comparer1;
        protected IEqualityComparer<TKey2> _comparer2;
        protected IEqualityComparer<TKey3> _comparer3;
        protected IEqualityComparer<TKey4> _comparer4;
        /// <summary>
        /// Cached entry count; null means "recompute on the next Count read", and
        /// ElementListChanged sets it back to null after each change.
        /// </summary>
        private int? _count;
        /// <summary>
        /// Every enumerator handed out by GetEnumerator and not yet disposed, so that
        /// ElementListChanged can invalidate them all.
        /// </summary>
        private readonly List<QuadrupleEnumerator> _enumerators = new List<QuadrupleEnumerator>();
        /// <summary>
        /// The single lock shared by the dictionary and its enumerators; the nested enumerators
        /// lock this same object around each Current, MoveNext, Reset and Dispose.
        /// </summary>
        protected readonly object _lock = new object();

        /// <summary>
        /// Any comparer left null is replaced by the one
        /// MultipleDictionary_ComparerHelper.GetComparer returns for that key type. Comparers 2 to
        /// 4 are only stored here and are used later when the setter builds inner levels. Any
        /// failure is rethrown wrapped in a plain Exception.
        /// </summary>
        public QuadrupleDictionary(IEqualityComparer<TKey1> comparer1 = null, IEqualityComparer<TKey2> comparer2 = null, IEqualityComparer<TKey3> comparer3 = null, IEqualityComparer<TKey4> comparer4 = null)
        {
            try
            {
 
                if(comparer1 == null) 
                {
                    comparer1 = MultipleDictionary_ComparerHelper.GetComparer<TKey1>();
                }

                if(comparer2 == null) 
                {
                    comparer2 = MultipleDictionary_ComparerHelper.GetComparer<TKey2>();
                }

                if(comparer3 == null) 
                {
                    comparer3 = MultipleDictionary_ComparerHelper.GetComparer<TKey3>();
                }

                if(comparer4 == null) 
                {
                    comparer4 = MultipleDictionary_ComparerHelper.GetComparer<TKey4>();
                }

                lock(_lock) 
                {
                    _comparer1 = comparer1;
                    _comparer2 = comparer2;
                    _comparer3 = comparer3;
                    _comparer4 = comparer4;

                    // The outer dictionary uses _comparer1 directly, so key-1 equality is decided
                    // by that comparer on the keys GetKey produced.
                    _dictData = new Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, TValue>>>>(_comparer1);
                }
        
            }
            catch(Exception e)
            {
                throw new Exception("QuadrupleDictionary.Constructor error: ", e);
            }
        }


        /// Обращение по конкретным ключам к значению в словаре. Если по заданным в этом обращении ключам ещё не было добавлений (замены при несуществующем значении), типу значения возвращается значение NULL_VALUE.
        public TValue this[TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4]
        {
            // Descends one level per key part and returns NULL_VALUE as soon as a level lacks its
            // part. For int values, a missing entry and a stored 0 both read as 0, so ContainsKeys
            // is the way to tell them apart.
            get
            {
                try
                {

                    key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
                    lock(_lock) 
                    {
                        if(!_dictData.ContainsKey(key1))
                        {
                            return NULL_VALUE;
                        }

                        var dictL2 = _dictData[key1];

                        key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
                        if(!dictL2.ContainsKey(key2))
                        {
                            return NULL_VALUE;
                        }

                        var dictL3 = dictL2[key2];

                        key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
                        if(!dictL3.ContainsKey(key3))
                        {
                            return NULL_VALUE;
                        }

                        var dictL4 = dictL3[key3];

                        key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
                        if(!dictL4.ContainsKey(key4))
                        {
                            return NULL_VALUE;
                        }

                        return dictL4[key4];

                    }
                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleDictionary.get_Index error: ", e);
                }
            }

            // Creates each missing level along the path, using the matching comparer, and then
            // adds or overwrites the leaf value. For example, on an empty dictionary, setting
            // (a,b,c,d) creates three inner dictionaries and one entry.
            set
            {
                try
                {

                    key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
                    lock(_lock) 
                    {
                        if(!_dictData.ContainsKey(key1))
                        {
                            // A new level is added only together with a path that ends in a stored
                            // value, so every inner dictionary made here holds at least one entry.
                            _dictData.Add(key1, new Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, TValue>>>(_comparer2));
                        }

                        var dictL2 = _dictData[key1];

                        key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
                        if(!dictL2.ContainsKey(key2))
                        {
                            dictL2.Add(key2, new Dictionary<TKey3, Dictionary<TKey4, TValue>>(_comparer3));
                        }

                        var dictL3 = dictL2[key2];

                        key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
                        if(!dictL3.ContainsKey(key3))
                        {
                            dictL3.Add(key3, new Dictionary<TKey4, TValue>(_comparer4));
                        }

                        var dictL4 = dictL3[key3];

                        key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
                        if(!dictL4.ContainsKey(key4))
                        {
                            dictL4.Add(key4, value);
                        }
                        else
                        {
                            dictL4[key4] = value;
                        }

                        // Runs inside the lock, even when an existing value is overwritten with
                        // the same value, so open enumerators are invalidated on every write.
                        ElementListChanged();
                    }


                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleDictionary.set_Index error: ", e);
                }
            }
        }


        /// Замена значения по ключам с возвращением заменяемого значения.
        public TValue AddOrReplace(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TValue value)
        {
            try
            {

                // The old value is read through the indexer getter, so it is NULL_VALUE when no
                // entry existed before the write.
                var oldValue = this[key1, key2, key3, key4];
                this[key1, key2, key3, key4] = value;

                return oldValue;

            }
            catch(Exception e)
            {
                throw new Exception("QuadrupleDictionary.AddOrReplace error: ", e);
            }
        }


        /// Замена значения по ключам без возвращения заменяемого значения. По сути, она совпадает с прямой работой индекса и введена только для удобства читателей, т.к. может быть полезно явно видеть добавление и замену.
        public void AddOrReplace2(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TValue value)
        {
            try
            {
                this[key1, key2, key3, key4] = value; 
            }
            catch(Exception e)
            {
                throw new Exception("QuadrupleDictionary.AddOrReplace2 error: ", e);
            }
        }

        /// Удаление записи по заданным ключам.
        /// Результат - факт наличия записи по заданным значениям ключей
        public bool Remove(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4)
        {

            try
            {
            
                // Keys are normalized with GetKey the same way as in the indexer, so Remove finds
                // entries that the setter stored.
                key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
                lock(_lock) 
                {
                    if(!_dictData.ContainsKey(key1))
                    {
                        return false;
                    }

                    var dictL2 = _dictData[key1];

                    key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
                    if(!dictL2.ContainsKey(key2))
                    {
                        return false;
                    }

                    var dictL3 = dictL2[key2];

                    key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
                    if(!dictL3.ContainsKey(key3))
                    {
                        return false;
                    }

                    var dictL4 = dictL3[key3];

                    key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
                    if(!dictL4.ContainsKey(key4))
                    {
                        return false;
                    }

                    dictL4.Remove(key4);
					// опустевшие уровни словаря удаляем
					if(dictL4.Count < 1)
					{
						// Removes levels that have become empty, from the bottom up. For example,
						// if (a,b,c,d) is the only entry, removing it empties the TKey4 level,
						// then c's and b's levels, and finally removes a from _dictData. This
						// keeps the invariant that no inner dictionary is empty, which the
						// first-call descent in MoveNext relies on. It also keeps the Keys
						// properties free of parts that have no entry.
						dictL3.Remove(key3);

                        if(dictL3.Count < 1)
                        {
                            dictL2.Remove(key2);

                            if(dictL2.Count < 1)
                            {
                                _dictData.Remove(key1);
                            }
                        }
					}

                    // Only reached when an entry was actually removed; a miss returns false
                    // earlier and leaves the cache and enumerators untouched.
                    ElementListChanged();

                    return true; // запись была
                }
            }
            catch(Exception e)
            {
                throw new Exception("QuadrupleDictionary.Remove error: ", e);
            }
        }

        /// Логика, выполняемая в конце каждого метода, изменяющего наполнение словаря.
        protected virtual void ElementListChanged()
        {
            
            // Callers hold _lock when they get here. An override that skips this base logic would
            // leave a stale count and enumerators that are still valid after a change.
            _count = null;

			// инвалидируем все открытые перечислители
			foreach(var enumerator in _enumerators)
            {
                // SetToInvalid locks _lock again; Monitor locks are reentrant, so this does not
                // block while the caller holds the lock.
                enumerator.SetToInvalid();
            }


        }

        /// Тестирует наличие определённой записи в словаре
        public bool ContainsKeys(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4)
        {
            try
            {

                key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
                lock(_lock) 
                {
                    if(!_dictData.ContainsKey(key1))
                    {
                        return false;
                    }

                    var dictL2 = _dictData[key1];

                    key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
                    if(!dictL2.ContainsKey(key2))
                    {
                        return false;
                    }

                    var dictL3 = dictL2[key2];

                    key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
                    if(!dictL3.ContainsKey(key3))
                    {
                        return false;
                    }

                    var dictL4 = dictL3[key3];

                    key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
                    // Unlike the getter, this tells a stored default value apart from a missing
                    // entry.
                    return dictL4.ContainsKey(key4);
                }
            }
            catch(Exception e)
            {
                throw new Exception("QuadrupleDictionary.ContainsKeys error: ", e);
            }
        }

        /// <summary>
        /// Доступает одноразовый (из-за недостаточности блокировок) перечислитель элементов словаря (используется "стенографная" формулировка foreach-циклов)
        /// Предупреждение - строго рекомендуется использовать inline с циклом - неосвобождённый перечислитель остаётся в списке перечислителей словаря
        /// </summary>
        /// <returns>Перечислитель элементов словаря</returns>
        public QuadrupleEnumerator GetEnumerator()
        {
            try
            {

                lock(_lock) 
                {
                    // The enumerator starts in the default state and only descends into the data
                    // on its first MoveNext. Because it is registered here, the next change
                    // invalidates it.
                    var tmp = new QuadrupleEnumerator(this);
                    _enumerators.Add(tmp);
                    return tmp;
                }
            }
            catch(Exception e)
            {
                throw new Exception("QuadrupleDictionary.GetEnumerator error: ", e);
            }
        }

        /// See <see cref="GetEnumerator"/>
        IEnumerator<Quintuple<TKey1, TKey2, TKey3, TKey4, TValue>> IEnumerable<Quintuple<TKey1, TKey2, TKey3, TKey4, TValue>>.GetEnumerator()
        {
            // Both interface versions go through the registering GetEnumerator, so foreach and
            // LINQ also put their enumerators in _enumerators. They are removed from it when
            // disposed.
            return GetEnumerator();
        }

        /// See <see cref="GetEnumerator"/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerable<TKey1> Keys1
        {
            get
            {
                try
                {
                    lock(_lock) 
                    {
                        // The keys are copied into a List under the lock, so the result does not
                        // change later with the dictionary. Each stored key is mapped back through
                        // GetOriginalForKey with the comparer of its level.
                        return _dictData.Keys
                        .Select<TKey1, TKey1>(k => MultipleDictionary_ComparerHelper.GetOriginalForKey<TKey1>(k, _comparer1)).ToList();
                    }
                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleDictionary.get_Keys1 error: ", e);
                }
            }
        }

        public IEnumerable<TKey2> Keys2
        {
            get
            {
                try
                {
                    lock(_lock) 
                    {
                        // Flattens level 2 across all key-1 entries, so a key2 that appears under
                        // two different key1 values is listed twice.
                        return _dictData
                        .SelectMany(kvp => kvp.Value)
                        .Select(kvp => kvp.Key)
                        .Select<TKey2, TKey2>(k => MultipleDictionary_ComparerHelper.GetOriginalForKey<TKey2>(k, _comparer2)).ToList();

                    }
                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleDictionary.get_Keys2 error: ", e);
                }
            }
        }

        public IEnumerable<TKey3> Keys3
        {
            get
            {
                try
                {
                    lock(_lock) 
                    {
                        // Gathers the level-3 keys of every level-2 dictionary. As in Keys2, one
                        // key3 appears once for each path that reaches it.
                        return _dictData
                        .SelectMany(kvp => kvp.Value.SelectMany(kvp1 => kvp1.Value))
                        .Select(kvp => kvp.Key)
                        .Select<TKey3, TKey3>(k => MultipleDictionary_ComparerHelper.GetOriginalForKey<TKey3>(k, _comparer3)).ToList();
                    }
                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleDictionary.get_Keys3 error: ", e);
                }
            }
        }

        public IEnumerable<TKey4> Keys4
        {
            get
            {
                try
                {
                    lock(_lock) 
                    {
                        // Lists one TKey4 per stored entry, so the list is as long as Count, in
                        // the same nesting order that the enumerator follows.
                        return _dictData
                        .SelectMany(kvp1 => kvp1.Value
                            .SelectMany(kvp2 => kvp2.Value
                            .SelectMany(kvp3 => kvp3.Value.Select(kvp => kvp.Key))))
                        .Select<TKey4, TKey4>(k => MultipleDictionary_ComparerHelper.GetOriginalForKey<TKey4>(k, _comparer4)).ToList();
                    }
                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleDictionary.get_Keys4 error: ", e);
                }
            }
        }


        public IEnumerable<TValue> Values
        {
            get
            {
                try
                {
                    lock(_lock) 
                    {
                        // One value per entry, in the same order as Keys4, copied into a List
                        // under the lock.
                        return _dictData
                        .SelectMany(kvp1 => kvp1.Value
                            .SelectMany(kvp2 => kvp2.Value
                            .SelectMany(kvp3 => kvp3.Value.Select(kvp => kvp.Value)))).ToList();
                    }
                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleDictionary.get_Values error: ", e);
                }
            }
        }

        public int Count
        {
            get
            {
                try
                {
                    lock(_lock) 
                    {
                        // The count is recomputed only after a change has cleared the cache.
                        // Repeated reads without changes cost a single walk over the data.
                        if(!_count.HasValue)
                        {
                            // Adds up the sizes of the leaf dictionaries. For example, two TKey4
                            // levels holding 2 and 3 entries give 5.
                            _count = _dictData
                            .SelectMany(kvp1 => kvp1.Value
                            .SelectMany(kvp2 => kvp2.Value
                            .Select(kvp3 => kvp3.Value.Count)))
                            .Sum();
                        }

                        return _count.Value;
                    }
                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleDictionary.get_Count error: ", e);
                }
            }
        }



        // Перечислитель, инвалидируемый при изменении наполнения словаря
        public class QuadrupleEnumerator: IEnumerator<Quintuple<TKey1, TKey2, TKey3, TKey4, TValue> >
        {
            private readonly QuadrupleDictionary<TKey1, TKey2, TKey3, TKey4, TValue> _dict;
            /// <summary>
            /// These fields hold Dictionary enumerator structs and are not readonly. That is needed
            /// so that MoveNext calls on them advance the stored copy instead of a temporary one.
            /// </summary>
            private Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, TValue>>>>.Enumerator _mainEnumerator;
            private Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, TValue>>>.Enumerator _accessoryEnumerator1;
            private Dictionary<TKey3, Dictionary<TKey4, TValue>>.Enumerator _accessoryEnumerator2;
            private Dictionary<TKey4, TValue>.Enumerator _accessoryEnumerator3;
            /// <summary>
            /// Set by SetToInvalid or Dispose and cleared only by Reset; while it is set, Current
            /// and MoveNext throw.
            /// </summary>
            private bool _invalid;


            public QuadrupleEnumerator(QuadrupleDictionary<TKey1, TKey2, TKey3, TKey4, TValue> dict)
            {
                try
                {
                    if(dict == null)
                    {
                        throw new ArgumentNullException("Dictionary");
                    }

                    lock(dict._lock) 
                    {
                        _dict = dict;

                        // Starts in the same state as after Reset, so the first MoveNext performs
                        // the initial descent.
                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                        _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                    }

                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleEnumerator.Constructor error: ", e);
                }
            }

            public Quintuple<TKey1, TKey2, TKey3, TKey4, TValue> Current
            {
                get
                {
                    try
                    {

                        lock(_dict._lock) 
                        {
                            TestIfInvalid();

                            // Before the first successful MoveNext, Current returns a tuple made
                            // entirely of the NULL_ defaults instead of reading the level
                            // enumerators.
                            if(CollectionsHelper.IsDefault(_mainEnumerator))
                            {
                                return new Quintuple<TKey1, TKey2, TKey3, TKey4, TValue>(NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_VALUE);
                            }

                            var mainCurrent = _mainEnumerator.Current;
                            var accessoryCurrent1 = _accessoryEnumerator1.Current;
                            var accessoryCurrent2 = _accessoryEnumerator2.Current;
                            var accessoryCurrent3 = _accessoryEnumerator3.Current;
                            // Combines one key from each level's current pair with the leaf value.
                            // The keys are the stored ones, not passed through GetOriginalForKey
                            // as the Keys properties do.
                            return new Quintuple<TKey1, TKey2, TKey3, TKey4, TValue>(mainCurrent.Key, accessoryCurrent1.Key, accessoryCurrent2.Key, accessoryCurrent3.Key, accessoryCurrent3.Value);
                        }
                    }
                    catch(Exception e)
                    {
                        throw new Exception("QuadrupleEnumerator.get_Current error: ", e);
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

            public bool MoveNext()
            {
                try
                {

                    lock(_dict._lock) 
                    {
                        TestIfInvalid();

                        // On the first call, the code descends through the first entry of every
                        // level. If any level yields nothing (only possible when _dictData is
                        // empty, because Remove prunes empty levels), all four enumerators go back
                        // to the default state and false is returned.
                        if(CollectionsHelper.IsDefault(_mainEnumerator))
                        {
                            var res = false;

                            _mainEnumerator = _dict._dictData.GetEnumerator();
                            if(_mainEnumerator.MoveNext())
                            {
                                _accessoryEnumerator1 = _mainEnumerator.Current.Value.GetEnumerator();
                                if(_accessoryEnumerator1.MoveNext())
                                {
                                    _accessoryEnumerator2 = _accessoryEnumerator1.Current.Value.GetEnumerator();
                                    if(_accessoryEnumerator2.MoveNext())
                                    {
                                        _accessoryEnumerator3 = _accessoryEnumerator2.Current.Value.GetEnumerator();
                                        if(_accessoryEnumerator3.MoveNext())
                                        {
                                            res = true;
                                        }
                                    }
                                }
                            }

                            // Resetting to the defaults on failure makes Current keep returning
                            // NULL_ tuples, and it makes the next MoveNext try the descent again.
                            if(!res)
                            {
                                _mainEnumerator = NULL_MAIN_ENUMERATOR;
                                _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                                _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                                _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                                return false;
                            }

                            return true;

                        }

                        // Advances the deepest level first. When a level runs out, its parent is
                        // advanced and a fresh child enumerator is created, and the loop then
                        // retries the deeper level. For example, with {a:{b:{c:{d1,d2}}}}, the
                        // second call moves to d2. On the third call, the levels run out one after
                        // another up to the main enumerator, which returns false.
                        while(true)
                        {
                            if(_accessoryEnumerator3.MoveNext()) 
                            {
                                return true;
                            }

                            // A fresh TKey4 enumerator is positioned before its first entry, so
                            // the next loop pass moves it onto that entry.
                            if(_accessoryEnumerator2.MoveNext())
                            {
                                _accessoryEnumerator3 = _accessoryEnumerator2.Current.Value.GetEnumerator();
                            }
                            else if(_accessoryEnumerator1.MoveNext())
                            {
                                _accessoryEnumerator2 = _accessoryEnumerator1.Current.Value.GetEnumerator();
                            }
                            else
                            {
                                if(!_mainEnumerator.MoveNext())
                                {
                                    return false;
                                }

                                _accessoryEnumerator1 = _mainEnumerator.Current.Value.GetEnumerator();
                            }
                        }
                        
                    }

                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleEnumerator.MoveNext error: ", e);
                }
            }

            public void Reset()
            {
                try
                {

                    lock(_dict._lock) 
                    {
                        // Reset is the only way to reuse an enumerator that a change has
                        // invalidated. It clears the flag and restarts from the beginning on the
                        // current contents.
                        _invalid = false;

                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                        _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
                    }

                }
                catch(Exception e)
                {
                    throw new Exception("QuadrupleEnumerator.Reset error: ", e);
                }
            }

            public void Dispose()
            {
                try
                {

                    lock(_dict._lock) 
                    {
                        // A disposed enumerator is marked invalid, so any use after Dispose throws
                        // unless Reset is called first.
                        _invalid = true;

                        _mainEnumerator = NULL_MAIN_ENUMERATOR;
                        _accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
                        _accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
                        _accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;

                        // Removing the enumerator from the list stops later changes from reaching
                        // it, and releases the reference the dictionary holds to it.
                        if(_dict._enumerators.Contains(this))
                        {
                            _dict._enumerators.Remove(this);
                        }
                    }

                }
                catch(Exception e)
                {
                    // Dispose logs errors through SCLogger instead of rethrowing them, so a
                    // foreach that ends normally does not raise an error here.
                    SCLogger.Log("QuadrupleEnumerator.Dispose error: " + e.FullMessage_ForLog());
                }
            }

            private void TestIfInvalid()
            {
                if(_invalid)
                {
                    // Callers do not see this exception directly. The catch blocks in Current and
                    // MoveNext wrap it in a plain Exception, with this one as InnerException.
                    throw new InvalidOperationException("This QuadrupleEnumerator is invalid because the content of its parent directory has been changed.");
                }
            }

            
			/// <summary>
			/// Инвалидирует перечислитель.
			/// Дальнейшие обращения к Current и MoveNext будут запрещены до вызова Reset
			/// </summary>
			internal void SetToInvalid() 
            {
                lock(_dict._lock) 
                {
                    // Only the flag is set here. The level enumerators keep their position until
                    // Reset or Dispose clears them.
                    _invalid = true;
                }
            }
        }

    }



}
