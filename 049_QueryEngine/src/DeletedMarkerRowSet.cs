/*
 * Wraps another row set and appends one synthetic column, _cdatasync_deleted, after all of its
 * columns. Other calls pass through unchanged. The extended column array is built on the first
 * GetColumns call and cached until Dispose. The extra column reads as false for every row.
 */
namespace QueryEngine
{
	internal sealed class DeletedMarkerRowSet : DbConnection2
	{
		private DbConnection2 inner;
		private ColumnMetadata[] columns;

		public DeletedMarkerRowSet(DbConnection2 inner)
		{
			this.inner = inner;
		}

		public bool MovePrevious()
		{
			return this.inner.MovePrevious();
		}

		public bool MoveNext()
		{
			return this.inner.MoveNext();
		}

		public bool SeekRow(int row)
		{
			return this.inner.SeekRow(row);
		}

		public void Dispose()
		{
			this.inner.Dispose();
			columns = null;
		}

		public ColumnMetadata[] GetColumns()
		{
			if (columns == null)
			{
				ColumnMetadata[] source = this.inner.GetColumns();
				int count = source.Length;
				ColumnMetadata[] result = new ColumnMetadata[count + 1];
				for (int i = 0; i < count; i++)
				{
					result[i] = source[i];
				}
				// The new column's ordinal equals the source count, so with 5 source columns it
				// sits at position 5, right after the last copied one.
				ExtendedDescriptor deleted = new ExtendedDescriptor(count, "", "", "", "", "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
				result[count] = deleted;
				columns = result;
			}
			return columns;
		}

		public object GetValue(int index)
		{
			// The index equal to the wrapped column count is the appended column and is answered
			// here; any other index goes to the wrapped row set.
			if (index == this.inner.GetColumnCount())
			{
				return false;
			}
			return this.inner.GetValue(index);
		}

		public object GetScaledValue(int index, int dataType)
		{
			if (index == this.inner.GetColumnCount())
			{
				return false;
			}
			return this.inner.GetScaledValue(index, dataType);
		}

		public int GetColumnCount()
		{
			return this.inner.GetColumnCount() + 1;
		}

		public int GetAffectedRows()
		{
			return this.inner.GetAffectedRows();
		}

		public void SetWarnings(IStateSink sink)
		{
			this.inner.SetWarnings(sink);
		}
	}
}
