/*
 * Serves parallel lists of names and values as rows: ordinal 0 returns the value node at the
 * current position, and any other ordinal returns the name there wrapped as a constant with type
 * code 16.
 */
namespace QueryEngine
{
	internal sealed class ResultCursor : DataReader
	{
		private ItemList<string> names;
		private ItemList<IValueNode> values;
		private IColumnInfo[] columns;
		private int position = -1;
		public ResultCursor(ItemList<string> names, ItemList<IValueNode> values, IColumnInfo[] columns)
		{
			this.names = names;
			this.values = values;
			this.columns = columns;
		}
		public bool Read()
		{
			return false;
		}
		/// <summary>
		/// Advances the position and reports whether a row exists; Read always returns false, so
		/// callers step through rows with HasRows.
		/// </summary>
		public bool HasRows()
		{
			if (this.position + 1 < this.values.CountItems())
			{
				this.position++;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Only -1 rewinds to before the first row; any other position does nothing.
		/// </summary>
		public bool IsNull(int position)
		{
			if (position == -1)
			{
				this.position = -1;
				return true;
			}
			return false;
		}
		public void Close()
		{
			this.names = null;
			this.values = null;
		}
		public IColumnInfo[] GetColumns()
		{
			return this.columns;
		}
		public object GetValue(int ordinal)
		{
			if (this.position >= 0 && this.position < this.values.CountItems())
			{
				return ordinal == 0 ? this.values.GetAt(this.position) : new IntegerConstant((object)this.names.GetAt(this.position), 16, false);
			}
			return null;
		}
		public object GetMappedValue(int ordinal, int mapping)
		{
			return this.GetValue(ordinal);
		}
		public int FieldCount()
		{
			return this.columns.Length;
		}
		public int RowCount()
		{
			return 0;
		}
		public void ApplyFilter(IVisitor2 filter)
		{
		}
	}
}
