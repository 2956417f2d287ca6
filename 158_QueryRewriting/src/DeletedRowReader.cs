/*
 * Wraps a reader and adds one trailing column of type code 3 with a fixed name, whose value is
 * always false and never null. That column's ordinal equals the inner field count, so with 4 inner
 * columns it is ordinal 4 and GetFieldCount returns 5. Reads of any other ordinal, row movement
 * and Configure go to the inner reader. The widened column array is built on the first GetColumns
 * call and cleared on Close.
 */
namespace QueryRewriting
{
	internal class DeletedRowReader : DataReaderWrapper
	{
		private DataReaderWrapper inner;
		private ColumnDescriptor[] columns;
		public DeletedRowReader(DataReaderWrapper source)
		{
			this.inner = source;
		}
		public bool HasPendingRow()
		{
			bool result = this.inner.HasPendingRow();
			return result;
		}
		public bool ReadNext()
		{
			bool result = this.inner.ReadNext();
			return result;
		}
		public bool IsNull(int ordinal)
		{
			bool result;
			// The inner field count is asked on every call, so the extra column's ordinal follows
			// whatever the inner reader reports at that moment.
			if (ordinal == this.inner.GetFieldCount())
			{
				result = false;
			}
			else
			{
				result = this.inner.IsNull(ordinal);
			}
			return result;
		}
		public void Close()
		{
			this.inner.Close();
			this.columns = null;
		}
		public ColumnDescriptor[] GetColumns()
		{
			if (this.columns == null)
			{
				ColumnDescriptor[] sourceColumns = this.inner.GetColumns();
				int count = sourceColumns.Length;
				ColumnDescriptor[] result = new ColumnDescriptor[count + 1];
				for (int index = 0; index < count; index++)
				{
					result[index] = sourceColumns[index];
				}
				// The new descriptor takes ordinal count, placing it right after the copied source
				// columns.
				ErrorInfo deletedColumn = new ErrorInfo(count, "", "", "", "", "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 0, 0, 0, false, false, false, true, false, false, false, null, null, null);
				result[count] = deletedColumn;
				this.columns = result;
			}
			return this.columns;
		}
		public object GetValue(int ordinal)
		{
			object result;
			if (ordinal == this.inner.GetFieldCount())
			{
				result = false;
			}
			else
			{
				result = this.inner.GetValue(ordinal);
			}
			return result;
		}
		public object GetValueOfType(int ordinal, int typeCode)
		{
			object result;
			if (ordinal == this.inner.GetFieldCount())
			{
				result = false;
			}
			else
			{
				result = this.inner.GetValueOfType(ordinal, typeCode);
			}
			return result;
		}
		public int GetFieldCount()
		{
			int result = this.inner.GetFieldCount() + 1;
			return result;
		}
		public int GetDepth()
		{
			int result = this.inner.GetDepth();
			return result;
		}
		public void Configure(IHashSink sink)
		{
			this.inner.Configure(sink);
		}
	}
}
