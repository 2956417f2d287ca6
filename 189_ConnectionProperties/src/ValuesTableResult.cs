/*
 * Holds a VALUES derived table as in-memory rows. The constructor reads every row once: the first
 * row fixes column count, names and types, and each value is converted to its column's type.
 * Reading then walks the rows forward with qn, rewinds only to -1, and reports -1 from qR.
 */
using System;
using cD;
using cQU;
using cfv;
using cLZ;
using cLr;
using UCR;
using UHg;
using UHR;
using UIk;
namespace ConnectionProperties
{
	internal class ValuesTableResult : QueryResult
	{
		private ElementList<object[]> rows;
		private readonly ColumnCollection<IParameterValue> columnNames;
		private ColumnInfo[] columns;
		private readonly UPt converter;
		private int position = -1;
		private ValuesTableResult(ColumnCollection<IParameterValue> names, ColumnCollection<IParameterValue> rowList)
		{
			this.converter = new UPt();
			// A missing names list becomes an empty one, so every column gets a generated name.
			this.columnNames = ((names != null) ? names : new ColumnCollection<IParameterValue>());
			this.LoadRows(rowList);
		}
		private void LoadRows(ColumnCollection<IParameterValue> rowList)
		{
			int count = rowList.i();
			this.rows = new ElementList<object[]>(count);
			for (int rowIndex = 0; rowIndex < count; rowIndex++)
			{
				IParameterValue row = rowList.r(rowIndex);
				object[] values = null;
				if (row is cwB)
				{
					cwB tuple = (cwB)row;
					IParameterValue[] items = tuple.t();
					values = new object[items.Length];
					if (rowIndex == 0)
					{
						// Only the first row creates columns; later rows are converted to the
						// types it set.
						this.columns = new ColumnInfo[items.Length];
					}
					for (int j = 0; j < items.Length; j++)
					{
						if (rowIndex == 0)
						{
							int type = items[j].Wv().e();
							// Example: a names list holding only id and a first row of two items
							// give columns id and Column1.
							string name = "Column" + j;
							if (j < this.columnNames.i())
							{
								name = ((ComputedColumnInfo)this.columnNames.r(j)).V();
							}
							this.columns[j] = ColumnDefinition.G(j, null, null, name, name, new ColumnInfo(name, type, j));
						}
						object raw = items[j].Wv().l();
						try
						{
							// A value that fails conversion is left as the array's default null.
							values[j] = this.converter.Js(raw, this.columns[j].p(), this.columns[j].Ue(), "");
						}
						catch (Exception)
						{
						}
					}
				}
				else
				{
					// A row that is neither a cwB nor null becomes a single-column row; a null row
					// is added as a null entry.
					if (row != null)
					{
						if (rowIndex == 0)
						{
							string name = "Column0";
							if (this.columnNames.i() > 0)
							{
								name = ((ComputedColumnInfo)this.columnNames.r(0)).V();
							}
							this.columns = new ColumnInfo[]
							{
								ColumnDefinition.G(0, null, null, name, name, new ColumnInfo(name, row.Wv().e(), 0))
							};
						}
						values = new object[1];
						object raw = row.Wv().l();
						try
						{
							values[0] = this.converter.Js(raw, this.columns[0].p(), this.columns[0].Ue(), "");
						}
						catch (Exception)
						{
						}
					}
				}
				this.rows.Add(values);
			}
		}
		public static bool IsValuesTable(FilterBuilder table)
		{
			// True only when QY() holds and m() equals VALUES_DERIVED_TABLE, ignoring case.
			bool result = table.QY() && StringHelper.EqualsIgnoreCase(table.m(), "VALUES_DERIVED_TABLE");
			return result;
		}
		public static QueryResult Create(UgP source)
		{
			QueryResult result = new ValuesTableResult(source.D(), source.N());
			return result;
		}
		public bool qT()
		{
			return false;
		}
		public bool qn()
		{
			// Advances before checking, so the first call moves from -1 to row 0.
			this.position++;
			return this.position < this.rows.fs();
		}
		public bool qZ(int target)
		{
			bool result;
			if (target == -1)
			{
				this.position = -1;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public void qE()
		{
		}
		public ColumnInfo[] qc()
		{
			return this.columns;
		}
		public object MO(int index)
		{
			// Only the column index is bounded; the position must already be on a row, as it is
			// after qn returns true.
			return (index >= 0 && index < this.qh()) ? this.rows.Kf(this.position)[index] : null;
		}
		public object Jn(int index, int length)
		{
			return (index >= 0 && index < this.qh()) ? this.rows.Kf(this.position)[index] : null;
		}
		public int qh()
		{
			return this.columns.Length;
		}
		public int qR()
		{
			return -1;
		}
		public void MY(IPathWriter writer)
		{
		}
	}
}
