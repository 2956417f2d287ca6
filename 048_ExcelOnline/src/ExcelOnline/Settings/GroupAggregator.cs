/*
 * Groups incoming records by key: each record is a two-part tuple whose first part picks a group
 * and whose second part is added into that group's cell. The cells live in a dictionary kept on
 * the running row set.
 */
namespace ExcelOnline.Settings {
	internal sealed class GroupAggregator : AggregateOperator
	{
		public GroupAggregator(IAggregateFunction function, OperatorOptions options)
			: base(function, options)
		{
		}

		protected override AggregateState CreateState(InputSource input, AggregateSettings settings)
		{
			AggregateState state = new GroupState(input.sa(-1, 1), settings);
			return state;
		}

		private sealed class GroupState : AggregateState
		{
			public GroupState(FieldDescriptor field, AggregateSettings settings)
				: base(field, settings)
			{
			}

			public override RowSet FillMissing(RowWindow window, int index, bool final)
			{
				RowSet rows = base.FillMissing(window, index, final);
				RowSet result;
				// When index is at or past the window's row count (for example Count 3 and index
				// 3), a new empty group dictionary is attached. Otherwise the base rows pass
				// through unchanged.
				if (!(window.Count > index))
				{
					GroupDictionary groups = new GroupDictionary(u());
					rows.hg(groups);
				}
				result = rows;
				return result;
			}

			public override Record Accumulate(RowSet rows, Record record)
			{
				Record result;
				// The cast throws for any record that is not a tuple.
				RecordTuple tuple = (RecordTuple)record;
				Record keyRecord = tuple.BU(0);
				Record value = tuple.BU(1);
				GroupKey key = Kue.n(keyRecord);
				GroupDictionary groups = (GroupDictionary)rows.QO();
				bool found = groups.ContainsKey(key);
				AggregateCell cell;
				// A cell is created only on a key's first occurrence, so repeated keys accumulate
				// into the same cell.
				if (!found)
				{
					cell = new AggregateEntry(0, true, key);
					groups.vl(key, cell);
				}
				else
				{
					cell = groups.Ql(key);
				}
				cell.hx(value);
				// The row set itself is returned, with the group state updated in place.
				result = rows;
				return result;
			}
		}
	}
}
