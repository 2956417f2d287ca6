/*
 * Groups incoming pairs into buckets, using the first element of each pair to build a key and
 * adding the second element to that key's bucket. Each group record holds its own bucket map,
 * which EnsureBucket attaches before AddToGroup reads it.
 */
namespace ProviderMetadata
{
	internal sealed class GroupingOperator : GroupOperatorBase
	{
		public GroupingOperator(QueryContext context, ComponentOptions options) : base(context, options)
		{
		}

		protected override GroupOperatorBase.GroupCursor CreateCursor(GroupInput input, GroupState state)
		{
			GroupCursor cursor = new GroupingCursor(input.rH(-1, 1), state);
			return cursor;
		}

		private sealed class GroupingCursor : GroupOperatorBase.GroupCursor
		{
			public GroupingCursor(ColumnDefinition2 column, GroupState state) : base(column, state)
			{
			}

			public override GroupRecord EnsureBucket(Row row, int index, bool flag)
			{
				GroupRecord record = base.EnsureBucket(row, index, flag);
				// A new bucket map is attached only when the row has no entry at this index yet
				// (Count <= index).
				bool exists = row.Count > index;
				if (!exists)
				{
					BucketMap buckets;
					buckets = new BucketMap(Q());
					record.Yj(buckets);
				}
				var result = record;
				return result;
			}

			public override Value AddToGroup(GroupRecord record, Value value)
			{
				// The cast throws InvalidCastException unless the value is a ValuePair.
				ValuePair pair = (ValuePair) value;
				Value keyValue = pair.ds(0);
				Value itemValue = pair.ds(1);
				GroupKey key = KeyFactory.f(keyValue);
				BucketMap buckets = (BucketMap) record.IE();
				BucketEntry entry;
				// The first item for a key creates and registers a new bucket. Later items with an
				// equal key reuse that bucket, so they collect in one place.
				bool found = buckets.ContainsKey(key);
				if (!found)
				{
					entry = new KeyedBucket(0, true, key);
					buckets.vv(key, entry);
				}
				else
				{
					entry = buckets.bW(key);
				}
				entry.Ic(itemValue);
				var result = record;
				return result;
			}
		}
	}
}
