/*
 * Stores one page of query results as strings in a flat row-major array sized as capacity times
 * the column count. Xy opens the next row, Ra fills a column of the newest row, Dw writes to any
 * row already opened, and RX reads a cell. Xt empties the page for reuse, and Xa hands it back
 * through the owner's hN.
 */
using System;

namespace DataProvider
{
	internal sealed class QueryPageBuffer : bSU, bSC
	{
		private bSr owner;

		private string[] values;

		private int rowCount;

		private int capacity;

		private string[] columnNames;

		public QueryPageBuffer(bSr owner, string[] columnNames, int capacity)
		{
			this.owner = owner;
			this.columnNames = columnNames;
			this.capacity = capacity;
			values = new string[capacity * this.Xh()];
		}

		public void Xy()
		{
			// Rows must be opened with Xy before Ra can write to them; once capacity is reached
			// this throws instead of growing.
			bool flag = rowCount >= capacity;
			if (flag)
			{
				throw ErrorFactory5.d("QueryPageBuffer", "Too many rows added to the page.", new object[0]);
			}
			rowCount++;
		}

		public void Ra(int column, string value)
		{
			bool flag = column < 0 || column >= this.Xh();
			if (flag)
			{
				throw ErrorFactory5.d("QueryPageBuffer", "Invalid column index", new object[0]);
			}
			flag = rowCount <= 0;
			if (flag)
			{
				throw ErrorFactory5.d("QueryPageBuffer", "Invalid row.", new object[0]);
			}
			int num = rowCount - 1;
			// Row-major index. With 4 columns, column 2 of the third row (index 2) is cell 2*4+2 =
			// 10.
			values[num * this.Xh() + column] = value;
		}

		public void Dw(int row, int column, string value)
		{
			bool flag = column < 0 || column >= this.Xh();
			if (flag)
			{
				throw ErrorFactory5.d("QueryPageBuffer", "Invalid column index", new object[0]);
			}
			flag = (rowCount <= 0 || row < 0 || row >= rowCount);
			if (flag)
			{
				throw ErrorFactory5.d("QueryPageBuffer", "Invalid row.", new object[0]);
			}
			values[row * this.Xh() + column] = value;
		}

		public bool XG()
		{
			// A page is full only when exactly capacity rows are open, so a zero-capacity page
			// counts as full from the start.
			return rowCount == capacity;
		}

		public void Xt()
		{
			rowCount = 0;
			// The cells are cleared as well, so a reused page starts with null values.
			Array.Clear(values, 0, values.Length);
		}

		public string[] XQ()
		{
			return columnNames;
		}

		public int Xh()
		{
			return columnNames.Length;
		}

		public int XX()
		{
			return rowCount;
		}

		public string RX(int row, int column)
		{
			bool flag = row < 0 || row >= rowCount;
			if (flag)
			{
				throw ErrorFactory5.d("QueryPageBuffer", "Invalid row index", new object[0]);
			}
			flag = (column < 0 || column >= this.Xh());
			if (flag)
			{
				throw ErrorFactory5.d("QueryPageBuffer", "Invalid column index", new object[0]);
			}
			return values[row * this.Xh() + column];
		}

		public void Xa()
		{
			this.owner.hN(this);
		}
	}
}
