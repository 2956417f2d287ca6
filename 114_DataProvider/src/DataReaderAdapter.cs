/*
 * Exposes a CachedResultSet as an IRecordCursor and passes most calls straight through. When a
 * column read returns null, the adapter checks the current row for a null marker and throws
 * MissingColumnException if there is none, which separates a stored NULL from a column the row
 * does not have.
 */
namespace DataProvider
{
	internal sealed class DataReaderAdapter : IRecordCursor
	{
		private CachedResultSet resultSet;

		public DataReaderAdapter(CachedResultSet resultSet)
		{
			this.resultSet = resultSet;
		}

		public bool MovePrevious()
		{
			return resultSet.MovePrevious();
		}

		public bool MoveNext()
		{
			return resultSet.MoveNext();
		}

		public bool MoveAbsolute(int position)
		{
			return resultSet.MoveAbsolute(position);
		}

		public void Close()
		{
			resultSet.Close();
		}

		public ColumnInfo[] GetColumns()
		{
			return resultSet.GetColumns();
		}

		public object GetValue(int index)
		{
			// Reads with the type code of the column's own metadata.
			ColumnInfo column = resultSet.GetColumns()[index];
			return GetTypedValue(index, column.p());
		}

		public object GetTypedValue(int index, int type)
		{
			object obj = resultSet.GetTypedValue(index, type);
			if (obj == null)
			{
				CheckNull(index);
			}
			return obj;
		}

		public int GetColumnCount()
		{
			return resultSet.GetColumnCount();
		}

		public int GetResultIndex()
		{
			return resultSet.GetResultIndex();
		}

		public void SetOptions(FilterSpec options)
		{
			resultSet.SetOptions(options);
		}

		/// <summary>
		/// The marker key is "null:" plus the column's X() name, the same form that the caching
		/// provider writes when it inserts a NULL.
		/// </summary>
		private void CheckNull(int index)
		{
			IPropertyBag row = resultSet.GetCurrentRow();
			ColumnInfo[] array = resultSet.GetColumns();
			ColumnInfo column = array[index];
			string text = column.X();
			if (row.cg("null:" + text) == null)
			{
				throw new MissingColumnException(text);
			}
		}
	}
}
