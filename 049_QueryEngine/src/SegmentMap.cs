/*
 * Holds one OrderedTable per QueryField and combines tables for it. Store folds a new table into
 * the stored one by union, and Prepare returns a pruned, position-adjusted table derived from the
 * stored one.
 */
namespace QueryEngine
{
	internal class SegmentMap : SynchronizedTable<QueryField, OrderedTable>
	{
		/// <summary>
		/// UnionWith is called on whichever side is non-null, so a single null side still yields a
		/// reprocessed copy of the other; both null gives null.
		/// </summary>
		public static OrderedTable Merge(OrderedTable first, OrderedTable second, MergeMode mode, Assumption assumption)
		{
			OrderedTable result;
			bool hasValue = first != null;
			if (!hasValue)
			{
				hasValue = second != null;
				if (!hasValue)
				{
					result = null;
				}
				else
				{
					result = second.UnionWith(first, mode, assumption);
				}
			}
			else
			{
				result = first.UnionWith(second, mode, assumption);
			}
			return result;
		}

		/// <summary>
		/// Dispatches like Merge, but through IntersectWith.
		/// </summary>
		public static OrderedTable MergeOrdered(OrderedTable first, OrderedTable second, MergeMode mode, Assumption assumption)
		{
			OrderedTable result;
			bool hasValue = first != null;
			if (!hasValue)
			{
				hasValue = second != null;
				if (!hasValue)
				{
					result = null;
				}
				else
				{
					result = second.IntersectWith(first, mode, assumption);
				}
			}
			else
			{
				result = first.IntersectWith(second, mode, assumption);
			}
			return result;
		}

		/// <summary>
		/// A null table changes nothing, and a merge yielding null leaves the stored entry as it
		/// was.
		/// </summary>
		public void Store(QueryField field, OrderedTable table, Assumption assumption)
		{
			OrderedTable existing;
			bool isNull = table == null;
			if (!isNull)
			{
				existing = (ContainsKey(field) ? GetItem(field) : null);
				isNull = existing == null;
				if (!isNull)
				{
					existing = Merge(existing, table, MergeMode.TOP_LEVEL, assumption);
					isNull = existing == null;
					if (!isNull)
					{
						Swap(field, existing);
					}
				}
				else
				{
					Swap(field, table);
				}
			}
		}

		public OrderedTable Prepare(QueryField field, int count, MergeMode mode, Assumption assumption)
		{
			OrderedTable table = (ContainsKey(field) ? GetItem(field) : null);
			// UnionWith with null builds a new table, so Prune's removals below act on it rather
			// than on the stored table.
			table = ((table == null) ? null : table.UnionWith(null, mode, assumption));
			OrderedTable result;
			bool isNull = table == null;
			if (!isNull)
			{
				table = table.Prune(mode);
			}
			// A negative count skips the position adjustment.
			isNull = table == null || count < 0;
			if (!isNull)
			{
				table.AdjustCount(field, count);
			}
			result = table;
			return result;
		}
	}
}
