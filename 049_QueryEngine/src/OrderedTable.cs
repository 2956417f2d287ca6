/*
 * Keeps a map from SortKey to Disjunction, ordered by a comparer from a ComparerSource, and builds
 * new maps from pairs of them. UnionWith and IntersectWith first walk this map's keys and then the
 * other map's unmatched keys. They combine each value through Disjoin or Conjoin and keep only
 * non-null results in a table created on first need, so null means nothing survived. Prune removes
 * entries in place, and AdjustCount shifts the keys tied to one field.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal class OrderedTable : ComparableOrderedMap<SortKey, Disjunction>
	{
		/// <summary>
		/// Handed to every Disjoin and Conjoin call and to each table the merges build, so results
		/// share this table's ordering.
		/// </summary>
		private ComparerSource comparerSource;

		/// <summary>
		/// A table always starts with one entry, which is why the merge methods create their result
		/// only when a first value survives.
		/// </summary>
		public OrderedTable(SortKey key, Disjunction value, ComparerSource source) : base(source.GetComparer())
		{
			SetValue(key, value);
			comparerSource = source;
		}

		/// <summary>
		/// Leaves this table untouched and returns a new one or null. With other null it re-runs
		/// Disjoin on each own value alone, which Prepare uses to get a fresh table.
		/// </summary>
		public OrderedTable UnionWith(OrderedTable other, MergeMode mode, Assumption assumption)
		{
			AssertHelper.Assert(mode == MergeMode.TOP_LEVEL || mode == MergeMode.TYPE);
			OrderedTable result = null;
			System.Collections.Generic.SortedDictionary<SortKey, Disjunction>.KeyCollection.Enumerator ownKeys = Keys.GetEnumerator();
			bool next;
			try
			{
				while (true)
				{
					next = ownKeys.MoveNext();
					if (!next)
					{
						break;
					}
					SortKey key = ownKeys.Current;
					Disjunction own = this.GetValue(key);
					// A key missing from other is still disjoined, with null, rather than skipped.
					Disjunction others = ((other != null && other.ContainsKey(key)) ? other.GetValue(key) : null);
					Disjunction merged = own.Disjoin(others, mode, assumption, comparerSource);
					// A null merge result drops that key from the output.
					next = merged == null;
					if (!next)
					{
						next = result == null;
						if (!next)
						{
							result.SetValue(key, merged);
						}
						else
						{
							result = new OrderedTable(key, merged, comparerSource);
						}
					}
				}
			}
			finally
			{
				((System.IDisposable)ownKeys).Dispose();
			}
			next = other != null;
			if (!next)
			{
				return result;
			}
			System.Collections.Generic.SortedDictionary<SortKey, Disjunction>.KeyCollection.Enumerator otherKeys = other.Keys.GetEnumerator();
			try
			{
				while (true)
				{
					next = otherKeys.MoveNext();
					if (!next)
					{
						break;
					}
					SortKey key = otherKeys.Current;
					// Keys already handled in the first pass are skipped, so each key is combined
					// once.
					next = !ContainsKey(key);
					if (!next)
					{
						continue;
					}
					Disjunction added = other.GetValue(key);
					added = added.Disjoin(null, mode, assumption, comparerSource);
					next = added == null;
					if (next)
					{
						continue;
					}
					next = result == null;
					if (!next)
					{
						result.SetValue(key, added);
					}
					else
					{
						result = new OrderedTable(key, added, comparerSource);
					}
				}
			}
			finally
			{
				((System.IDisposable)otherKeys).Dispose();
			}
			return result;
		}

		/// <summary>
		/// Runs the same two passes as UnionWith through Conjoin, so a key found in only one table
		/// still reaches the result whenever Conjoin with null returns a value.
		/// </summary>
		public OrderedTable IntersectWith(OrderedTable other, MergeMode mode, Assumption assumption)
		{
			AssertHelper.Assert(mode == MergeMode.TOP_LEVEL || mode == MergeMode.TYPE);
			OrderedTable result = null;
			System.Collections.Generic.SortedDictionary<SortKey, Disjunction>.KeyCollection.Enumerator ownKeys = Keys.GetEnumerator();
			bool next;
			try
			{
				while (true)
				{
					next = ownKeys.MoveNext();
					if (!next)
					{
						break;
					}
					SortKey key = ownKeys.Current;
					Disjunction own = this.GetValue(key);
					Disjunction others = ((other != null && other.ContainsKey(key)) ? other.GetValue(key) : null);
					Disjunction merged = own.Conjoin(others, mode, assumption, comparerSource);
					next = merged == null;
					if (!next)
					{
						next = result == null;
						if (!next)
						{
							result.SetValue(key, merged);
						}
						else
						{
							result = new OrderedTable(key, merged, comparerSource);
						}
					}
				}
			}
			finally
			{
				((System.IDisposable)ownKeys).Dispose();
			}
			next = other != null;
			if (!next)
			{
				return result;
			}
			System.Collections.Generic.SortedDictionary<SortKey, Disjunction>.KeyCollection.Enumerator otherKeys = other.Keys.GetEnumerator();
			try
			{
				while (true)
				{
					next = otherKeys.MoveNext();
					if (!next)
					{
						break;
					}
					SortKey key = otherKeys.Current;
					next = !ContainsKey(key);
					if (!next)
					{
						continue;
					}
					Disjunction added = other.GetValue(key);
					added = added.Conjoin(null, mode, assumption, comparerSource);
					next = added == null;
					if (next)
					{
						continue;
					}
					next = result == null;
					if (!next)
					{
						result.SetValue(key, added);
					}
					else
					{
						result = new OrderedTable(key, added, comparerSource);
					}
				}
			}
			finally
			{
				((System.IDisposable)otherKeys).Dispose();
			}
			return result;
		}

		/// <summary>
		/// Every disjunction's domain key and every atom's scope key whose label matches the field
		/// alias by NamesEqual is shifted by count. SortKey.Adjust acts once per key, so a key met
		/// twice, or a repeated call, moves it only once.
		/// </summary>
		public void AdjustCount(QueryField field, int count)
		{
			using (System.Collections.Generic.SortedDictionary<SortKey, Disjunction>.ValueCollection.Enumerator values = Values.GetEnumerator())
			{
				while (true)
				{
					bool next = values.MoveNext();
					if (!next)
					{
						break;
					}
					Disjunction disjunction = values.Current;
					SortKey domain = disjunction.GetDomain();
					if (IdentifierComparer.NamesEqual(domain.GetLabel(), field.GetAlias()))
					{
						domain.Adjust(count);
					}
					using (Cursor2<Conjunction> conjunctions = ((TypedList<Conjunction>)disjunction).CreateEnumerator())
					{
						while (true)
						{
							next = conjunctions.MoveNext();
							if (!next)
							{
								break;
							}
							Conjunction conjunction = conjunctions.Current;
							using (Cursor2<Atom> atoms = conjunction.CreateEnumerator())
							{
								while (true)
								{
									next = atoms.MoveNext();
									if (!next)
									{
										break;
									}
									Atom atom = atoms.Current;
									SortKey scope = atom.GetScope();
									if (IdentifierComparer.NamesEqual(scope.GetLabel(), field.GetAlias()))
									{
										scope.Adjust(count);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Changes this table in place: an entry is removed when its value has at least one item
		/// and Restrict(mode) returns null, while entries with no items are kept.
		/// </summary>
		public OrderedTable Prune(MergeMode mode)
		{
			TypedList<SortKey> emptied = null;
			bool skip;
			using (System.Collections.Generic.SortedDictionary<SortKey, Disjunction>.KeyCollection.Enumerator keys = Keys.GetEnumerator())
			{
				while (true)
				{
					skip = keys.MoveNext();
					if (!skip)
					{
						break;
					}
					SortKey key = keys.Current;
					Disjunction value = this.GetValue(key);
					skip = value.CountItems() <= 0 || value.Restrict(mode) != null;
					if (!skip)
					{
						if (emptied == null)
						{
							emptied = new TypedList<SortKey>();
						}
						emptied.Add(key);
					}
				}
			}
			if (emptied == null)
			{
				return this;
			}
			// When every entry would go, null is returned and the entries are left in place.
			if (emptied.CountItems() == GetCount())
			{
				return null;
			}
			// Removal waits until the key enumeration has finished, because a SortedDictionary
			// enumerator fails once its dictionary changes.
			using (Cursor2<SortKey> cursor = emptied.CreateEnumerator())
			{
				while (true)
				{
					skip = cursor.MoveNext();
					if (!skip)
					{
						break;
					}
					SortKey key = cursor.Current;
					Remove(key);
				}
			}
			return this;
		}

		public ComparerSource GetComparerSource()
		{
			return comparerSource;
		}
	}
}
