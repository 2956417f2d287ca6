/*
 * Keeps groups of column keys that filters tie together as equal, stored as a list of hash sets.
 * MergeColumns adds a column to the group of a target, joins two groups, or starts a new one.
 * PruneSmallSets drops groups with fewer than two keys. FindMatchingFilter locates the group
 * holding a column with the same alias and ordering name as a given attribute. It then returns
 * another member of that group whose ordering name equals a clause's name.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal class ColumnEquivalence : ItemList<System.Collections.Generic.HashSet<ColumnKey>>
	{
		/// <summary>
		/// Puts column into the set holding target, merging two sets when both exist. If target is
		/// in no set, a new set is started with column and target, so MergeColumns(key, key)
		/// registers a single column.
		/// </summary>
		public void MergeColumns(ColumnKey column, ColumnKey target)
		{
			// First pass: the first set containing target, if any.
			System.Collections.Generic.HashSet<ColumnKey> targetSet = null;
			System.Collections.Generic.HashSet<ColumnKey> set;
			ItemEnumerator<System.Collections.Generic.HashSet<ColumnKey>> enumerator = base.GetItemEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					set = enumerator.Current;
					if (set.Contains(target))
					{
						targetSet = set;
						break;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			if (targetSet != null)
			{
				// Second pass: the set holding column; when it is targetSet itself nothing
				// changes.
				System.Collections.Generic.HashSet<ColumnKey> columnSet = null;
				enumerator = base.GetItemEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						set = enumerator.Current;
						if (set.Contains(column))
						{
							columnSet = set;
							break;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
				if (columnSet != null)
				{
					if (columnSet != targetSet)
					{
						// Example: with {a,b} and {c,d}, MergeColumns(c, a) moves c and d into the
						// first set, giving {a,b,c,d}, and the second set is removed.
						foreach (ColumnKey key in columnSet)
						{
							targetSet.Add(key);
						}
						base.Remove(columnSet);
					}
				}
				else
				{
					targetSet.Add(column);
				}
			}
			else
			{
				// When column equals target, the HashSet keeps one entry, making a singleton that
				// PruneSmallSets later drops unless something joins it.
				System.Collections.Generic.HashSet<ColumnKey> newSet = new System.Collections.Generic.HashSet<ColumnKey>();
				newSet.Add(column);
				newSet.Add(target);
				base.Add(newSet);
			}
		}

		public IAttributeNode FindMatchingFilter(IAttributeNode attribute, IQueryClause clause)
		{
			System.Collections.Generic.HashSet<ColumnKey> matchSet = null;
			IAttributeNode matched = null;
			ItemEnumerator<System.Collections.Generic.HashSet<ColumnKey>> enumerator = base.GetItemEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					System.Collections.Generic.HashSet<ColumnKey> set = enumerator.Current;
					// The break leaves only this inner loop, so if several sets match, the last
					// one scanned is used.
					foreach (ColumnKey key in set)
					{
						IAttributeNode node = key.GetAttribute();
						if (StringUtil2.AreEqual(node.GetAlias(), attribute.GetAlias()) && StringUtil2.AreEqual(node.GetOrdering().GetName(), attribute.GetOrdering().GetName()))
						{
							matchSet = set;
							matched = node;
							break;
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			if (matchSet == null)
			{
				return null;
			}
			// The matched node itself is skipped by reference; the first other key whose ordering
			// name equals the clause name is returned, or null when there is none.
			foreach (ColumnKey key in matchSet)
			{
				IAttributeNode node = key.GetAttribute();
				if ((object)matched == node)
				{
					continue;
				}
				if (StringUtil2.AreEqual(node.GetOrdering().GetName(), clause.GetName()))
				{
					return node;
				}
			}
			return null;
		}

		public void PruneSmallSets()
		{
			ItemList<System.Collections.Generic.HashSet<ColumnKey>> toRemove = null;
			System.Collections.Generic.HashSet<ColumnKey> set;
			ItemEnumerator<System.Collections.Generic.HashSet<ColumnKey>> enumerator = base.GetItemEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					set = enumerator.Current;
					// Sets are collected first and removed afterwards, so the list is not modified
					// while it is being enumerated.
					if (set.Count >= 2)
					{
						continue;
					}
					if (toRemove == null)
					{
						toRemove = new ItemList<System.Collections.Generic.HashSet<ColumnKey>>();
					}
					toRemove.Add(set);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			if (toRemove != null)
			{
				enumerator = toRemove.GetItemEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						set = enumerator.Current;
						base.Remove(set);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
			}
		}
	}
}
