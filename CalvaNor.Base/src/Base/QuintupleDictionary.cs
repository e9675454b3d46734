/*
 * Stores values under five keys as five nested Dictionary levels, one level per key, each level
 * built with its own comparer. The indexer setter creates missing levels on the way down, and
 * Remove prunes emptied levels on the way back up. Both then call ElementListChanged, which clears
 * the cached count and marks every registered QuintupleEnumerator invalid. Reads, writes and
 * enumeration all run under the one _lock object, which the nested enumerator shares. Keys pass
 * through MultipleDictionary_ComparerHelper.GetKey before every lookup, and the Keys properties
 * map them back with GetOriginalForKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CalvaNor.Base
{
	[DebuggerDisplay("QuintupleDictionary`5 (Count = {Count})")]
	public class QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue> : IEnumerable<Sextuple<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>>
	{
		/// <summary>
		/// Root of the nesting. Inner dictionaries are created by the indexer setter with
		/// _comparer2 to _comparer5, and Remove deletes each one that its removal leaves empty.
		/// </summary>
		protected readonly Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>> _dictData;
		/// <summary>
		/// Set once in the constructor; a null argument there is replaced by the default from
		/// MultipleDictionary_ComparerHelper.GetComparer.
		/// </summary>
		protected IEqualityComparer<TKey1> _comparer1;
		protected IEqualityComparer<TKey2> _comparer2;
		protected IEqualityComparer<TKey3> _comparer3;
		protected IEqualityComparer<TKey4> _comparer4;
		protected IEqualityComparer<TKey5> _comparer5;

		/// <summary>
		/// Enumerators handed out by GetEnumerator. Each stays here until its Dispose, so
		/// ElementListChanged can mark it invalid on any change.
		/// </summary>
		private readonly List<QuintupleEnumerator> _enumerators = new List<QuintupleEnumerator>();

		// _count already calculated? If not, null.
		private int? _count = default(int?);

		/// <summary>
		/// Guards _dictData, _count and _enumerators; QuintupleEnumerator locks on this same object
		/// for Current, MoveNext, Reset and Dispose.
		/// </summary>
		protected readonly object _lock = new object();

		/// <summary>
		/// Default values, returned for missing entries and by Current before enumeration starts.
		/// </summary>
		public static readonly TKey1 NULL_KEY_1 = default(TKey1);
		public static readonly TKey2 NULL_KEY_2 = default(TKey2);
		public static readonly TKey3 NULL_KEY_3 = default(TKey3);
		public static readonly TKey4 NULL_KEY_4 = default(TKey4);
		public static readonly TKey5 NULL_KEY_5 = default(TKey5);
		public static readonly TValue NULL_VALUE = default(TValue);
		/// <summary>
		/// Default enumerator structs that mark a level as not started. MoveNext, Reset and Dispose
		/// store them, and Current and MoveNext test the main one.
		/// </summary>
		protected static readonly Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>>.Enumerator NULL_MAIN_ENUMERATOR = default(Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>>.Enumerator);
		protected static readonly Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>.Enumerator NULL_ACCESSORY_ENUMERATOR_1 = default(Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>.Enumerator);
		protected static readonly Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>.Enumerator NULL_ACCESSORY_ENUMERATOR_2 = default(Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>.Enumerator);
		protected static readonly Dictionary<TKey4, Dictionary<TKey5, TValue>>.Enumerator NULL_ACCESSORY_ENUMERATOR_3 = default(Dictionary<TKey4, Dictionary<TKey5, TValue>>.Enumerator);
		protected static readonly Dictionary<TKey5, TValue>.Enumerator NULL_ACCESSORY_ENUMERATOR_4 = default(Dictionary<TKey5, TValue>.Enumerator);

		/// <summary>
		/// Creates a new <see cref="QuintupleDictionary{TKey1, TKey2, TKey3, TKey4, TKey5, TValue}" />.
		/// </summary>
		public QuintupleDictionary(IEqualityComparer<TKey1> comparer1 = default(IEqualityComparer<TKey1>), IEqualityComparer<TKey2> comparer2 = default(IEqualityComparer<TKey2>), IEqualityComparer<TKey3> comparer3 = default(IEqualityComparer<TKey3>), IEqualityComparer<TKey4> comparer4 = default(IEqualityComparer<TKey4>), IEqualityComparer<TKey5> comparer5 = default(IEqualityComparer<TKey5>))
		{
			// Each null comparer is replaced by the GetComparer default for its key type.
			// _comparer1 goes to the root dictionary now; the setter uses the others later, when
			// it creates inner levels.
			try
			{
				if (comparer1 == default(IEqualityComparer<TKey1>))
				{
					comparer1 = MultipleDictionary_ComparerHelper.GetComparer<TKey1>();
				}
				if (comparer2 == default(IEqualityComparer<TKey2>))
				{
					comparer2 = MultipleDictionary_ComparerHelper.GetComparer<TKey2>();
				}
				if (comparer3 == default(IEqualityComparer<TKey3>))
				{
					comparer3 = MultipleDictionary_ComparerHelper.GetComparer<TKey3>();
				}
				if (comparer4 == default(IEqualityComparer<TKey4>))
				{
					comparer4 = MultipleDictionary_ComparerHelper.GetComparer<TKey4>();
				}
				if (comparer5 == default(IEqualityComparer<TKey5>))
				{
					comparer5 = MultipleDictionary_ComparerHelper.GetComparer<TKey5>();
				}

				lock (this._lock)
				{
					this._comparer1 = comparer1;
					this._comparer2 = comparer2;
					this._comparer3 = comparer3;
					this._comparer4 = comparer4;
					this._comparer5 = comparer5;
					this._dictData = new Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>>(this._comparer1);
				}
			}
			catch (Exception ex)
			{
				// The failure is rethrown as a plain Exception naming the method, with the
				// original as inner exception; the members below wrap errors the same way.
				throw new Exception(nameof (QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".Constructor error: ", ex);
			}
		}

		/// <summary>
		/// Add a value. If the value already exists, the old value is replaced with the new value.
		/// </summary>
		/// <returns>The old value.</returns>
		public TValue AddOrReplace(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TValue value)
		{
			try
			{
				// The getter returns NULL_VALUE for a missing entry, so a first add with an int
				// TValue returns 0.
				var oldValue = this[key1, key2, key3, key4, key5];
				this[key1, key2, key3, key4, key5] = value;
				return oldValue;
			}
			catch (Exception ex)
			{
				throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".AddOrReplace error: ", ex);
			}
		}

		/// <summary>
		/// Add a value. If the value already exists, the old value is replaced with the new value.
		/// </summary>
		public void AddOrReplace2(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5, TValue value)
		{
			try
			{
				// Same as AddOrReplace but does not read the old value, so it makes one locked
				// pass instead of two.
				this[key1, key2, key3, key4, key5] = value;
			}
			catch (Exception ex)
			{
				throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".AddOrReplace2 error: ", ex);
			}
		}

		public TValue this[TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5]
		{
			// Walks down one level per key and returns NULL_VALUE as soon as a level lacks its
			// key, so a missing entry and a stored default look alike; ContainsKeys tells them
			// apart. The getter never creates levels.
			get
			{
				try
				{
					// Each key is mapped through GetKey before its lookup, here and in the setter,
					// Remove and ContainsKeys, so stored keys are always in mapped form.
					key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
					lock (this._lock)
					{
						if (!this._dictData.ContainsKey(key1))
						{
							return NULL_VALUE;
						}
						Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>> dictLvl2 = this._dictData[key1];
						key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
						if (!dictLvl2.ContainsKey(key2))
						{
							return NULL_VALUE;
						}
						Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>> dictLvl3 = dictLvl2[key2];
						key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
						if (!dictLvl3.ContainsKey(key3))
						{
							return NULL_VALUE;
						}
						Dictionary<TKey4, Dictionary<TKey5, TValue>> dictLvl4 = dictLvl3[key3];
						key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
						if (!dictLvl4.ContainsKey(key4))
						{
							return NULL_VALUE;
						}
						Dictionary<TKey5, TValue> dictLvl5 = dictLvl4[key4];
						key5 = MultipleDictionary_ComparerHelper.GetKey(key5);
						if (!dictLvl5.ContainsKey(key5))
						{
							return NULL_VALUE;
						}

						return dictLvl5[key5];
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".get_Index error: ", ex);
				}
			}
			// Creates each missing level with the comparer of the next key, then adds or
			// overwrites at level five. For example, setting (a,b,c,d,e) in an empty dictionary
			// creates four inner dictionaries and one entry.
			set
			{
				try
				{
					key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
					lock (this._lock)
					{
						if (!this._dictData.ContainsKey(key1))
						{
							this._dictData.Add(key1, new Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>(this._comparer2));
						}
						Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>> dictLvl2 = this._dictData[key1];
						key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
						if (!dictLvl2.ContainsKey(key2))
						{
							dictLvl2.Add(key2, new Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>(this._comparer3));
						}
						Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>> dictLvl3 = dictLvl2[key2];
						key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
						if (!dictLvl3.ContainsKey(key3))
						{
							dictLvl3.Add(key3, new Dictionary<TKey4, Dictionary<TKey5, TValue>>(this._comparer4));
						}
						Dictionary<TKey4, Dictionary<TKey5, TValue>> dictLvl4 = dictLvl3[key3];
						key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
						if (!dictLvl4.ContainsKey(key4))
						{
							dictLvl4.Add(key4, new Dictionary<TKey5, TValue>(this._comparer5));
						}
						Dictionary<TKey5, TValue> dictLvl5 = dictLvl4[key4];
						key5 = MultipleDictionary_ComparerHelper.GetKey(key5);
						if (!dictLvl5.ContainsKey(key5))
						{
							dictLvl5.Add(key5, value);
						}
						else
						{
							dictLvl5[key5] = value;
						}

						// Called on an overwrite as well as on a new entry, so replacing a value
						// also clears the cached count and invalidates open enumerators.
						this.ElementListChanged();
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".set_Index error: ", ex);
				}
			}
		}

		/// <summary>
		///     Removes the value with the specified keys from the <see cref="QuintupleDictionary{TKey1, TKey2, TKey3, TKey4, TKey5, TValue}" />.
		/// </summary>
		public bool Remove(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5)
		{
			// Returns false as soon as a level lacks its key, without calling ElementListChanged,
			// so a removal that finds nothing leaves enumerators valid.
			try
			{
				// NOTE: For checking MultipleDictionary, it is not an error to remove a value that isn't in the dictionary. It isn't checked.

				key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
				lock (this._lock)
				{
					if (!this._dictData.ContainsKey(key1))
					{
						return false;
					}
					Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>> dictLvl2 = this._dictData[key1];
					key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
					if (!dictLvl2.ContainsKey(key2))
					{
						return false;
					}
					Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>> dictLvl3 = dictLvl2[key2];
					key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
					if (!dictLvl3.ContainsKey(key3))
					{
						return false;
					}
					Dictionary<TKey4, Dictionary<TKey5, TValue>> dictLvl4 = dictLvl3[key3];
					key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
					if (!dictLvl4.ContainsKey(key4))
					{
						return false;
					}
					Dictionary<TKey5, TValue> dictLvl5 = dictLvl4[key4];
					key5 = MultipleDictionary_ComparerHelper.GetKey(key5);
					if (!dictLvl5.ContainsKey(key5))
					{
						return false;
					}
					dictLvl5.Remove(key5);
					// Prunes upward: a level emptied by the removal is removed from its parent,
					// and the check repeats one level up. Removing the only entry under (a,b,c,d)
					// drops that level-five dictionary, and if a held nothing else, a itself
					// leaves the root.
					if (dictLvl5.Count < 1)
					{
						dictLvl4.Remove(key4);
						if (dictLvl4.Count < 1)
						{
							dictLvl3.Remove(key3);
							if (dictLvl3.Count < 1)
							{
								dictLvl2.Remove(key2);
								if (dictLvl2.Count < 1)
								{
									this._dictData.Remove(key1);
								}
							}
						}
					}

					this.ElementListChanged();

					return true;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".Remove error: ", ex);
			}
		}

		/// <summary>
		/// Runs inside the caller's lock. Clearing _count makes Count recompute on its next read.
		/// Marking enumerators invalid makes their next Current or MoveNext throw
		/// InvalidOperationException until Reset.
		/// </summary>
		protected virtual void ElementListChanged()
		{
			this._count = null;
			foreach (QuintupleEnumerator enumerator in this._enumerators)
			{
				enumerator.SetToInvalid();
			}
		}


		/// <summary>
		/// True if the keys exist.
		/// </summary>
		public bool ContainsKeys(TKey1 key1, TKey2 key2, TKey3 key3, TKey4 key4, TKey5 key5)
		{
			// Same walk as the getter, but reports presence, so it can tell a stored default value
			// from a missing entry.
			try
			{
				key1 = MultipleDictionary_ComparerHelper.GetKey(key1);
				lock (this._lock)
				{
					if (!this._dictData.ContainsKey(key1))
					{
						return false;
					}
					Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>> dictLvl2 = this._dictData[key1];
					key2 = MultipleDictionary_ComparerHelper.GetKey(key2);
					if (!dictLvl2.ContainsKey(key2))
					{
						return false;
					}
					Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>> dictLvl3 = dictLvl2[key2];
					key3 = MultipleDictionary_ComparerHelper.GetKey(key3);
					if (!dictLvl3.ContainsKey(key3))
					{
						return false;
					}
					Dictionary<TKey4, Dictionary<TKey5, TValue>> dictLvl4 = dictLvl3[key3];
					key4 = MultipleDictionary_ComparerHelper.GetKey(key4);
					if (!dictLvl4.ContainsKey(key4))
					{
						return false;
					}
					Dictionary<TKey5, TValue> dictLvl5 = dictLvl4[key4];
					key5 = MultipleDictionary_ComparerHelper.GetKey(key5);

					return dictLvl5.ContainsKey(key5);
				}
			}
			catch (Exception ex)
			{
				throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".ContainsKey error: ", ex);
			}
		}

		/// <summary>
		/// Each call registers a new enumerator. A foreach loop disposes it when done, which
		/// unregisters it; an enumerator driven by hand stays registered until its Dispose.
		/// </summary>
		public QuintupleEnumerator GetEnumerator()
		{
			try
			{
				lock (this._lock)
				{
					QuintupleEnumerator enumerator = new QuintupleEnumerator(this);
					this._enumerators.Add(enumerator);
					return enumerator;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".GetEnumerator error: ", ex);
			}
		}
		/// <summary>
		/// Both interface versions forward here, so LINQ and untyped enumeration also register
		/// their enumerators.
		/// </summary>
		IEnumerator<Sextuple<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>> IEnumerable<Sextuple<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>>.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public IEnumerable<TKey1> Keys1
		{
			get
			{
				try
				{
					lock (this._lock)
					{
						// ToList runs under the lock, so the caller gets a separate list that
						// later changes to the dictionary do not alter.
						return this._dictData.Keys.Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, this._comparer1)).ToList();
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".get_Keys1 error: ", ex);
				}
			}
		}

		public IEnumerable<TKey2> Keys2
		{
			get
			{
				try
				{
					lock (this._lock)
					{
						// Flattens every level-two dictionary without removing duplicates, so a
						// key under several first keys appears once per parent: entries (a,x,...)
						// and (b,x,...) yield x twice.
						return this._dictData
							.SelectMany(kvp1 => kvp1.Value)
							.Select(kvp => kvp.Key)
							.Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, this._comparer2))
							.ToList();
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".get_Keys2 error: ", ex);
				}
			}
		}

		public IEnumerable<TKey3> Keys3
		{
			get
			{
				try
				{
					lock (this._lock)
					{
						// Same flattening one level deeper; a third key shared by different parent
						// paths appears once per path.
						return this._dictData
							.SelectMany(kvp1 => kvp1.Value)
							.SelectMany(kvp2 => kvp2.Value)
							.Select(kvp => kvp.Key)
							.Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, this._comparer3))
							.ToList();
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".get_Keys3 error: ", ex);
				}
			}
		}

		public IEnumerable<TKey4> Keys4
		{
			get
			{
				try
				{
					lock (this._lock)
					{
						// Flattens down to level four; duplicates across parent paths remain, as
						// in Keys2.
						return this._dictData
							.SelectMany(kvp1 => kvp1.Value)
							.SelectMany(kvp2 => kvp2.Value)
							.SelectMany(kvp3 => kvp3.Value)
							.Select(kvp => kvp.Key)
							.Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, this._comparer4))
							.ToList();
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".get_Keys4 error: ", ex);
				}
			}
		}

		public IEnumerable<TKey5> Keys5
		{
			get
			{
				try
				{
					lock (this._lock)
					{
						// Lists every fifth key, one per stored entry, so its length equals Count.
						return this._dictData
							.SelectMany(kvp1 => kvp1.Value)
							.SelectMany(kvp2 => kvp2.Value)
							.SelectMany(kvp3 => kvp3.Value)
							.SelectMany(kvp4 => kvp4.Value)
							.Select(kvp => kvp.Key)
							.Select(k => MultipleDictionary_ComparerHelper.GetOriginalForKey(k, this._comparer5))
							.ToList();
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".get_Keys5 error: ", ex);
				}
			}
		}
		public IEnumerable<TValue> Values
		{
			get
			{
				try
				{
					lock (this._lock)
					{
						// One value per stored entry, in dictionary enumeration order, copied with
						// ToList under the lock.
						return this._dictData
							.SelectMany(kvp1 => kvp1.Value)
							.SelectMany(kvp2 => kvp2.Value)
							.SelectMany(kvp3 => kvp3.Value)
							.SelectMany(kvp4 => kvp4.Value)
							.Select(kvp => kvp.Value)
							.ToList();
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".get_Values error: ", ex);
				}
			}
		}
		public int Count
		{
			get
			{
				try
				{
					// Calculate _count if needed.
					lock (this._lock)
					{
						// Sums the sizes of the level-five dictionaries, so two of sizes 3 and 1
						// give 4. The result is cached until ElementListChanged clears _count.
						if (!this._count.HasValue)
						{
							this._count = this._dictData
								.SelectMany(kvp1 => kvp1.Value)
								.SelectMany(kvp2 => kvp2.Value)
								.SelectMany(kvp3 => kvp3.Value)
								.Select(kvp4 => kvp4.Value.Count)
								.Sum();
						}

						return this._count.Value;
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>) + ".get_Count error: ", ex);
				}
			}
		}

		/// <summary>
		/// Walks the five levels depth first with one Dictionary enumerator per level. Each
		/// MoveNext advances the deepest level, and when an outer level moves on, a fresh
		/// enumerator replaces each level below it.
		/// </summary>
		public class QuintupleEnumerator : IEnumerator<Sextuple<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>>
		{
			private readonly QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue> _dict;
			private Dictionary<TKey1, Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>>.Enumerator _mainEnumerator;
			private Dictionary<TKey2, Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>>.Enumerator _accessoryEnumerator1;
			private Dictionary<TKey3, Dictionary<TKey4, Dictionary<TKey5, TValue>>>.Enumerator _accessoryEnumerator2;
			private Dictionary<TKey4, Dictionary<TKey5, TValue>>.Enumerator _accessoryEnumerator3;
			private Dictionary<TKey5, TValue>.Enumerator _accessoryEnumerator4;
			/// <summary>
			/// Set by SetToInvalid on any change and by Dispose; only Reset clears it.
			/// </summary>
			private bool _invalid;

			public QuintupleEnumerator(QuintupleDictionary<TKey1, TKey2, TKey3, TKey4, TKey5, TValue> dict)
			{
				try
				{
					if (dict == null) { throw new ArgumentNullException("Dictionary"); }

					lock (dict._lock)
					{
						this._dict = dict;
						// Every level starts at its default enumerator, which Current and MoveNext
						// read as not started.
						this._mainEnumerator = NULL_MAIN_ENUMERATOR;
						this._accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
						this._accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
						this._accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
						this._accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleEnumerator) + ".Constructor error: ", ex);
				}
			}

			public Sextuple<TKey1, TKey2, TKey3, TKey4, TKey5, TValue> Current
			{
				get
				{
					try
					{
						lock (this._dict._lock)
						{
							this.TestIfInvalid();
							// Before the first MoveNext, or after Reset, this returns a Sextuple
							// of default keys and a default value.
							if (CollectionsHelper.IsDefault(this._mainEnumerator))
							{
								return new Sextuple<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>(NULL_KEY_1, NULL_KEY_2, NULL_KEY_3, NULL_KEY_4, NULL_KEY_5, NULL_VALUE);
							}
							var kvpMainLvl = this._mainEnumerator.Current;
							var kvpAccessoryLvl1 = this._accessoryEnumerator1.Current;
							var kvpAccessoryLvl2 = this._accessoryEnumerator2.Current;
							var kvpAccessoryLvl3 = this._accessoryEnumerator3.Current;
							var kvpAccessoryLvl4 = this._accessoryEnumerator4.Current;
							// Keys come back as stored, without the GetOriginalForKey step that
							// the Keys properties apply; the value is read from the level-five
							// pair.
							return new Sextuple<TKey1, TKey2, TKey3, TKey4, TKey5, TValue>(kvpMainLvl.Key, kvpAccessoryLvl1.Key, kvpAccessoryLvl2.Key, kvpAccessoryLvl3.Key, kvpAccessoryLvl4.Key, kvpAccessoryLvl4.Value);
						}
					}
					catch (Exception ex)
					{
						throw new Exception(nameof(QuintupleEnumerator) + ".get_Current error: ", ex);
					}
				}
			}
			object IEnumerator.Current
			{
				get
				{
					return this.Current;
				}
			}

			public bool MoveNext()
			{
				try
				{
					lock (this._dict._lock)
					{
						this.TestIfInvalid();

						// On the first call, fetches a fresh enumerator for each level and steps
						// each once along the first path. If any level yields nothing, all levels
						// return to the default state and false is returned, so a later call
						// starts over.
						if (CollectionsHelper.IsDefault(this._mainEnumerator))
						{
							bool canMove = false;

							this._mainEnumerator = this._dict._dictData.GetEnumerator();

							if (this._mainEnumerator.MoveNext())
							{
								this._accessoryEnumerator1 = this._mainEnumerator.Current.Value.GetEnumerator();
								if (this._accessoryEnumerator1.MoveNext())
								{
									this._accessoryEnumerator2 = this._accessoryEnumerator1.Current.Value.GetEnumerator();
									if (this._accessoryEnumerator2.MoveNext())
									{
										this._accessoryEnumerator3 = this._accessoryEnumerator2.Current.Value.GetEnumerator();
										if (this._accessoryEnumerator3.MoveNext())
										{
											this._accessoryEnumerator4 = this._accessoryEnumerator3.Current.Value.GetEnumerator();
											if (this._accessoryEnumerator4.MoveNext())
											{
												canMove = true;
											}
										}
									}
								}
							}

							if (!canMove)
							{
								this._mainEnumerator = NULL_MAIN_ENUMERATOR;
								this._accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
								this._accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
								this._accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
								this._accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
								return false;
							}

							return true;
						}

						// Tries the deepest level first. When a level runs out, the level above
						// moves on, and its current child's fresh enumerator replaces the level
						// below before the loop retries. After the last value under (a,b,c,d),
						// level four moves to the next fourth key and level five restarts on that
						// key's dictionary.
						while (true)
						{
							if (this._accessoryEnumerator4.MoveNext())
							{
								return true;
							}

							if (this._accessoryEnumerator3.MoveNext())
							{
								this._accessoryEnumerator4 = this._accessoryEnumerator3.Current.Value.GetEnumerator();
								continue;
							}

							if (this._accessoryEnumerator2.MoveNext())
							{
								this._accessoryEnumerator3 = this._accessoryEnumerator2.Current.Value.GetEnumerator();
								continue;
							}

							if (this._accessoryEnumerator1.MoveNext())
							{
								this._accessoryEnumerator2 = this._accessoryEnumerator1.Current.Value.GetEnumerator();
								continue;
							}

							if (this._mainEnumerator.MoveNext())
							{
								this._accessoryEnumerator1 = this._mainEnumerator.Current.Value.GetEnumerator();
								continue;
							}

							// Every level is exhausted, and the enumerators are left as they are,
							// so further calls return false again; only Reset starts a new pass.
							return false;
						}
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleEnumerator) + ".MoveNext error: ", ex);
				}
			}

			public void Reset()
			{
				try
				{
					lock (this._dict._lock)
					{
						// Also clears _invalid, so an enumerator invalidated by a change can make
						// a new pass over the current content.
						this._invalid = false;
						this._mainEnumerator = NULL_MAIN_ENUMERATOR;
						this._accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
						this._accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
						this._accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
						this._accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;
					}
				}
				catch (Exception ex)
				{
					throw new Exception(nameof(QuintupleEnumerator) + ".Reset error: ", ex);
				}
			}

			/// <summary>
			/// Marks the enumerator invalid so later use throws, drops the level enumerators and
			/// unregisters it from the dictionary. Errors here are logged through SCLogger, not
			/// thrown.
			/// </summary>
			public void Dispose()
			{
				try
				{
					lock (this._dict._lock)
					{
						this._invalid = true;
						this._mainEnumerator = NULL_MAIN_ENUMERATOR;
						this._accessoryEnumerator1 = NULL_ACCESSORY_ENUMERATOR_1;
						this._accessoryEnumerator2 = NULL_ACCESSORY_ENUMERATOR_2;
						this._accessoryEnumerator3 = NULL_ACCESSORY_ENUMERATOR_3;
						this._accessoryEnumerator4 = NULL_ACCESSORY_ENUMERATOR_4;

						if (this._dict._enumerators.Contains(this))
						{
							this._dict._enumerators.Remove(this);
						}
					}
				}
				catch (Exception ex)
				{
					SCLogger.Log(nameof(QuintupleEnumerator) + ".Dispose error: " + ex.FullMessage_ForLog());
				}
			}

			/// <summary>
			/// Called first by Current and MoveNext, while the dictionary's lock is held.
			/// </summary>
			private void TestIfInvalid()
			{
				if (this._invalid)
				{
					throw new InvalidOperationException("This " + nameof(QuintupleEnumerator) + " is invalid because the content of its parent directory has been changed.");
				}
			}

			/// <summary>
			/// Called by ElementListChanged while the dictionary's lock is already held; taking it
			/// again does not block, because a C# lock can be re-entered by the thread that holds
			/// it.
			/// </summary>
			internal void SetToInvalid()
			{
				lock (this._dict._lock)
				{
					this._invalid = true;
				}
			}
		}
	}
}
