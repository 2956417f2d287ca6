/*
 * Keeps groups of PAX entries treated as equal, merging groups as pairs are equated, and looks up
 * ConditionItem entries through them. The groups live in the list itself; Equate adds and merges
 * them, and RemoveSingletons drops groups with fewer than two members.
 */
using System;
using System.Collections.Generic;

namespace Compression
{
	internal class EquivalenceSets : ItemList<HashSet<PAX>>
	{
		/// <summary>
		/// If target has no set, a new set holding column and target is added, even when column
		/// already sits in another set. When both sets exist, column's set is merged into target's set.
		/// </summary>
		public void Equate(PAX column, PAX target)
		{
			HashSet<PAX> targetSet = null;
			foreach (HashSet<PAX> item in i())
			{
				if (item.Contains(target))
				{
					targetSet = item;
					break;
				}
			}
			if (targetSet != null)
			{
				HashSet<PAX> columnSet = null;
				foreach (HashSet<PAX> item2 in i())
				{
					if (item2.Contains(column))
					{
						columnSet = item2;
						break;
					}
				}
				if (columnSet != null)
				{
					// Once its members move into targetSet, column's old set is removed, so the
					// two groups become one.
					if (columnSet != targetSet)
					{
						foreach (PAX item3 in columnSet)
						{
							targetSet.Add(item3);
						}
						Remove(columnSet);
					}
				}
				else
				{
					targetSet.Add(column);
				}
			}
			else
			{
				// Equate(key, key) with an unknown key yields a one-member set, since the HashSet
				// keeps one copy.
				HashSet<PAX> item4 = new HashSet<PAX>
				{
					column,
					target
				};
				Add(item4);
			}
		}

		/// <summary>
		/// Collects the condition of every member, across all sets, whose gS().h() matches
		/// reference.h() under Equality.u; null when none match.
		/// </summary>
		public ItemList<ConditionItem> FindReferences(ColumnRef reference)
		{
			ItemList<ConditionItem> conditions = null;
			foreach (HashSet<PAX> item in i())
			{
				foreach (PAX item2 in item)
				{
					ConditionItem condition = item2.j();
					if (Equality.u(condition.gS().h(), reference.h()))
					{
						if (conditions == null)
						{
							conditions = new ItemList<ConditionItem>();
						}
						conditions.Add(condition);
					}
				}
			}
			return conditions;
		}

		public ConditionItem FindEquivalent(ConditionItem condition, ColumnRef reference)
		{
			HashSet<PAX> matchingSet = null;
			ConditionItem match = null;
			// break leaves only the inner loop, so when several sets hold a match, the last set
			// walked wins.
			foreach (HashSet<PAX> item in i())
			{
				foreach (PAX item2 in item)
				{
					ConditionItem candidate = item2.j();
					if (!Equality.u(candidate.gH(), condition.gH()) || !Equality.u(candidate.gS().h(), condition.gS().h()))
					{
						continue;
					}
					matchingSet = item;
					match = candidate;
					break;
				}
			}
			if (matchingSet == null)
			{
				return null;
			}
			// Returns another member of that set, never the matched object itself, whose gS().h()
			// matches reference; otherwise null.
			foreach (PAX item3 in matchingSet)
			{
				ConditionItem other = item3.j();
				if (object.ReferenceEquals(match, other))
				{
					continue;
				}
				if (Equality.u(other.gS().h(), reference.h()))
				{
					return other;
				}
			}
			return null;
		}

		public void RemoveSingletons()
		{
			ItemList<HashSet<PAX>> singletons = null;
			foreach (HashSet<PAX> item in i())
			{
				if (item.Count < 2)
				{
					if (singletons == null)
					{
						singletons = new ItemList<HashSet<PAX>>();
					}
					singletons.Add(item);
				}
			}
			if (singletons == null)
			{
				return;
			}
			// Sets are gathered first and removed after the walk, so the list is not changed while
			// i() enumerates it.
			foreach (HashSet<PAX> item2 in singletons.i())
			{
				Remove(item2);
			}
		}
	}
}
