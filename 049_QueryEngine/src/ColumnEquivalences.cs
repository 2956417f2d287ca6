/*
 * Keeps groups of sort keys that the query's equality conditions make interchangeable, each group
 * a HashSet in this list. AddEquivalence joins or merges groups, and RemoveTrivialSets drops
 * groups of a single key. FindEquivalentColumn finds a column's group and returns another member
 * of it under a given table's alias.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal class ColumnEquivalences : TypedList<HashSet<SortKey>>
	{
		/// <summary>
		/// Adds key to the set containing existing. With no such set, key and existing start a new
		/// set together, so AddEquivalence(k, k) registers k alone.
		/// </summary>
		public void AddEquivalence(SortKey key, SortKey existing)
		{
			HashSet<SortKey> hashSet = null;
			using (Cursor2<HashSet<SortKey>> cursor = this.CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					if (cursor.Current.Contains(existing))
					{
						hashSet = cursor.Current;
						break;
					}
				}
			}
			if (!(hashSet != null))
			{
				HashSet<SortKey> hashSet2 = new HashSet<SortKey>();
				hashSet2.Add(key);
				hashSet2.Add(existing);
				this.Add(hashSet2);
				return;
			}
			HashSet<SortKey> hashSet3 = null;
			using (Cursor2<HashSet<SortKey>> cursor2 = this.CreateEnumerator())
			{
				while (cursor2.MoveNext())
				{
					if (cursor2.Current.Contains(key))
					{
						hashSet3 = cursor2.Current;
						break;
					}
				}
			}
			// Here key already sits in another group, so that whole group is merged into
			// existing's group and then removed. With groups {a,b} and {c}, AddEquivalence(c, a)
			// leaves {a,b,c}. When key's group is existing's own group, the Add below changes
			// nothing.
			if (hashSet3 != null && hashSet3 != hashSet)
			{
				using (HashSet<SortKey>.Enumerator enumerator = hashSet3.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						SortKey item = enumerator.Current;
						hashSet.Add(item);
					}
				}
				base.Remove(hashSet3);
				return;
			}
			hashSet.Add(key);
		}

		public Record FindEquivalentColumn(Record column, QueryField table)
		{
			HashSet<SortKey> hashSet = null;
			Record match = null;
			using (Cursor2<HashSet<SortKey>> cursor = this.CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					HashSet<SortKey> current = cursor.Current;
					using (HashSet<SortKey>.Enumerator enumerator = current.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							Record record = enumerator.Current.X();
							if (IdentifierComparer.NamesEqual(record.cD(), column.cD()) && IdentifierComparer.NamesEqual(record.cw().GetAlias(), column.cw().GetAlias()))
							{
								hashSet = current;
								match = record;
								// This break leaves only the inner loop, so when several groups
								// hold a match, the last group scanned is used.
								break;
							}
						}
					}
				}
			}
			if (hashSet == null)
			{
				return null;
			}
			using (HashSet<SortKey>.Enumerator enumerator = hashSet.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Record record = enumerator.Current.X();
					// The record returned is another member of the group, never the matched record
					// itself, whose alias equals the table's alias; null when no member has it.
					if (!object.ReferenceEquals(record, match) && IdentifierComparer.NamesEqual(record.cw().GetAlias(), table.GetAlias()))
					{
						return record;
					}
				}
			}
			return null;
		}

		public void RemoveTrivialSets()
		{
			TypedList<HashSet<SortKey>> trivialSets = null;
			using (Cursor2<HashSet<SortKey>> cursor = this.CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					HashSet<SortKey> value = cursor.Current;
					// Small groups are collected first and removed after the scan, so the list is
					// not changed while it is being enumerated. A group made only by
					// AddEquivalence(k, k) has one key and is removed.
					if (value.Count < 2)
					{
						if (trivialSets == null)
						{
							trivialSets = new TypedList<HashSet<SortKey>>();
						}
						trivialSets.Add(value);
					}
				}
			}
			if (trivialSets == null)
			{
				return;
			}
			using (Cursor2<HashSet<SortKey>> cursor = trivialSets.CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					HashSet<SortKey> item = cursor.Current;
					base.Remove(item);
				}
			}
		}
	}
}
