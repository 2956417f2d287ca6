/*
 * Keeps a set of rows so that duplicates can be detected. Item collections and item lists are
 * turned into NodeRow objects built with the shared cursor before they are added or looked up, so
 * equality is whatever NodeRow defines. BuildRowOrNull adds a possibly reduced row and returns the
 * full row only when the reduced one was new. TakeAny removes and returns an arbitrary row, or
 * null when the set is empty.
 */
using System.Collections.Generic;
using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>Implements a subclass of the HashSet that will remove rows
    /// that are semantically identical.</p>
    /// </summary>

    internal sealed class ExpressionSet3 : HashSet<IItemList>
    {
        private IWriterCursor cursor;
        public ExpressionSet3(IWriterCursor writerCursor)	{ cursor = writerCursor; }

		private NodeRow CreateRow(IItemCollection source, int[] skip) {
			ColumnInfo2[] metadata = source.GetAllItems();
			NodeRow row = new NodeRow(cursor);
			if (skip == null)
				row.SetCapacity(metadata.Length);
			for (int index = 0; index < metadata.Length; index++) {
				// A zero entry in skip drops that column, while columns past the end of skip are
				// kept; for skip {1, 0} over three columns, columns 0 and 2 are kept.
				if (skip != null && index < skip.Length && skip[index] == 0)
					continue;
				IObjectHolder2 column
					= new ValueNode2(source.GetItemAt(index), metadata[index].GetValueType(), this.cursor.IsEmpty());
				row.AddItem(column);
			}
			return row;
		}

		private NodeRow ToNodeRow(IItemList items) {
			NodeRow row;
			if (items is NodeRow)
				row = (NodeRow)items;
			else {
				row = new NodeRow(cursor);
				foreach (IObjectHolder2 c in items)
					row.Add(c);
			}
			return row;
		}

		private bool AddIfNew(NodeRow row) {
			int size = Count;
			this.Add(row);
			return size < Count;
		}

		internal IItemList BuildRow(IItemCollection source) {
			IItemList result = CreateRow(source, null);
			return result;
		}

		internal IItemList BuildRowOrNull(IItemCollection source, int[] skip) {
			NodeRow row = CreateRow(source, skip);
			IItemList retVal = this.AddIfNew(row) ? (skip == null) ? row : CreateRow(source, null) : null;
			return retVal;
		}

		internal bool AddCopy(IItemList items) {
			NodeRow row = this.ToNodeRow(items);
			bool ret = this.AddIfNew(row);
			return ret;
		}

		internal bool ContainsCopy(IItemList items) {
			NodeRow row = this.ToNodeRow(items);
			bool ret = Contains(row);
			return ret;
		}

		internal IItemList TakeAny() {
			IItemList result = null;
			System.Collections.Generic.IEnumerator<IItemList> ies
				= GetEnumerator();
			if (ies.MoveNext())
				result = ies.Current;
			if (result != null)
				Remove(result);
			return result;
		}  
    }
}
