/*
 * Wraps a DataReader and appends one extra column, "_cdatasync_deleted" with type 3, after the
 * source's columns. The extra column is recognised by its index being equal to the source's
 * FieldCount. For that index IsNull reports false, and GetValue and GetMappedValue both return
 * false; every other index is forwarded unchanged. FieldCount is the source count plus one.
 */
namespace QueryEngine
{
	internal class DeletedMarkerRowSource : DataReader
	{
		/// <summary>
		/// Upstream result set
		/// </summary>
		private DataReader source;

		/// <summary>
		/// Controlled schema
		/// </summary>
		private IColumnInfo[] columns;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="source">Upstream result set</param>
		public DeletedMarkerRowSource(DataReader source)
		{
			this.source = source;
		}

		public bool Read()
		{
			bool result = source.Read();
			return result;
		}

		public bool HasRows()
		{
			bool result = source.HasRows();
			return result;
		}

		public bool IsNull(int index)
		{
			bool result;
			if (index == source.FieldCount())
			{
				result = false;
			}
			else
			{
				result = source.IsNull(index);
			}
			return result;
		}

		public void Close()
		{
			source.Close();
			// Dropping the cached schema makes the next GetColumns call rebuild it from the
			// source.
			columns = null;
		}

		public IColumnInfo[] GetColumns()
		{
			IColumnInfo[] sourceColumns;
			int count;
			IColumnInfo[] extended;
			int index;
			ColumnDefinition3 deleted;
			IColumnInfo[] result;
			if (columns == null)
			{
				sourceColumns = source.GetColumns();
				count = sourceColumns.Length;
				extended = new IColumnInfo[count + 1];
				for (index = 0; index < count; index++)
				{
					extended[index] = sourceColumns[index];
				}
				// The new definition takes position count, so with four source columns it sits at
				// index 4, which is the index the value methods test against source.FieldCount().
				deleted = new ColumnDefinition3(count, "", "", "", "", "_cdatasync_deleted", "_cdatasync_deleted", 3, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
				extended[count] = deleted;
				columns = extended;
			}
			result = columns;
			return result;
		}

		public object GetValue(int index)
		{
			object result;
			if (index == source.FieldCount())
			{
				result = false;
			}
			else
			{
				result = source.GetValue(index);
			}
			return result;
		}

		public object GetMappedValue(int index, int type)
		{
			object result;
			if (index == source.FieldCount())
			{
				result = false;
			}
			else
			{
				result = source.GetMappedValue(index, type);
			}
			return result;
		}

		public int FieldCount()
		{
			int result = source.FieldCount() + 1;
			return result;
		}

		public int RowCount()
		{
			int result = source.RowCount();
			return result;
		}

		public void ApplyFilter(IVisitor2 visitor)
		{
			source.ApplyFilter(visitor);
		}
	}
}
