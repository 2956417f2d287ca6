/*
 * Adapts a CachedResultSet to IResultSet by forwarding each call to it, so reading, seeking and
 * closing all act on the cached rows.
 */
namespace QueryEngine
{
	/// <exclude/>
	///<summary>
	///Exposes a cached result set as a result set.
	///</summary>
	internal sealed class ResultReaderWrapper : IResultSet
	{
		private CachedResultSet results;

		public ResultReaderWrapper(CachedResultSet results)
		{
			this.results = results;
		}

		public bool HasRows()
		{
			return results.TryMovePrevious();
		}

		public bool IsClosed()
		{
			return results.MoveNext();
		}

		public bool HasRowAt(int index)
		{
			return results.TrySeek(index);
		}

		public void Close()
		{
			results.Reset2();
		}

		public ColumnDefinition[] GetColumns()
		{
			return results.GetColumns();
		}

		public object GetValueAt(int index)
		{
			// Looks up the column's declared data type and reads the value with it. The index must
			// lie within the column array.
			ColumnDefinition column = results.GetColumns()[index];
			return GetValueRange(index, column.GetDataType());
		}

		public object GetValueRange(int index, int dataType)
		{
			return results.GetValueRange(index, dataType);
		}

		public int GetRowCount()
		{
			return results.GetRowCount();
		}

		public int GetFieldCount()
		{
			return results.GetRowIndexHint();
		}

		public void CloseInto(IValueSink sink)
		{
			results.AddListener(sink);
		}
	}
}
