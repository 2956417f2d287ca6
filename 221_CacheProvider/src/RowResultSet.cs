/*
 * Holds rows added through AddRow under one fixed column array and walks them with one rowIndex
 * cursor, which starts at -1. Values are read from the row at that cursor.
 */
using System;
using CacheProvider;

namespace CacheProvider
{
	internal class RowResultSet : CommandResult
	{
		public RowResultSet(ColumnDescriptor[] columns)
		{
			this.columns = columns;
			this.converter = SchemaContext.v;
		}

		public void AddRow(HeaderValueList row)
		{
			this.rows.Add(row);
		}

		public bool MovePrevious()
		{
			if (this.rowIndex == 0)
			{
				return false;
			}
			this.rowIndex--;
			return true;
		}

		public bool MoveNext()
		{
			// With no rows, -1 equals 0 - 1, so the first MoveNext already returns false.
			if (this.rowIndex == this.rows.d() - 1)
			{
				return false;
			}
			this.rowIndex++;
			return true;
		}

		public bool MoveToRow(int row)
		{
			bool result = row >= 0 && row < this.rows.d();
			if (result)
			{
				this.rowIndex = row;
			}
			return result;
		}

		public void Reset()
		{
			this.rowIndex = -1;
			// Reset discards the added rows as well as the cursor, so MoveNext returns false until
			// rows are added again.
			this.rows = new EntityList<HeaderValueList>();
		}

		public ColumnDescriptor[] GetColumns()
		{
			return this.columns;
		}

		public object GetValue(int column)
		{
			return this.rows.GA(this.rowIndex).V(column);
		}

		public object GetConvertedValue(int column, int type)
		{
			object value = this.rows.GA(this.rowIndex).V(column);
			if (value == null)
			{
				return value;
			}
			// Conversion, through the value's string form and the column's O() as scale, happens
			// only when type differs from the column's W().
			if (type != this.columns[column].W())
			{
				int scale = this.columns[column].O();
				return this.converter.u(Convert.ToString(value), type, scale);
			}
			return value;
		}

		public int GetColumnCount()
		{
			return this.rows.GA(this.rowIndex).I();
		}

		public int GetRowCount()
		{
			// Returns -1 whatever rows are held.
			return -1;
		}

		public void SetContext(ResultContext context)
		{
		}

		private ColumnDescriptor[] columns;

		private SchemaContext converter;

		private EntityList<HeaderValueList> rows = new EntityList<HeaderValueList>();

		private int rowIndex = -1;
	}
}
