using rxo220B;

namespace rxo220B
{
	//Holds the cells of an excel sheet
	internal class ExcelSheetTable
	{
		#region Fields

		/// <summary>
		/// The maximum number of rows in the sheet.
		/// </summary>
		private int maxRowCount = 1048576;

		/// <summary>
		/// The maximum number of columns in the sheet.
		/// </summary>
		private int maxColCount = 16384;

		/// <summary>
		/// The rows in the sheet and the columns in the rows.
		/// object[x][y] represent the cell in row <i>x</i> and column <i>y</i>
		/// </summary>
		private RoC rows = null;

		/// <summary>
		/// The current row when enumerating over the sheet cells.
		/// </summary>
		private int curRow = 0;

		/// <summary>
		/// The current column when enumerating over the sheet cells.
		/// </summary>
		private int curCol = 0;

		/// <summary>
		/// The first row visited when enumerating over the sheet cells.
		/// </summary>
		private int firstRow = 0;

		/// <summary>
		/// The first column visited when enumerating over the sheet cells.
		/// </summary>
		private int firstCol = 0;

		/// <summary>
		/// The last row to visit when enumerating over the sheet cells.
		/// </summary>
		private int lastRow = 0;

		/// <summary>
		/// The last column to visit when enumerating over the sheet cells.
		/// </summary>
		private int lastCol = 0;

		/// <summary>
		/// Bounds of cells ever set, widened by SetCell and shifted by insert and remove; the
		/// starting values (int.MaxValue and -1) mean nothing has been set yet.
		/// </summary>
		private int minUsedRow = int.MaxValue;
		private int minUsedCol = int.MaxValue;
		private int maxUsedRow = -1;
		private int maxUsedCol = -1;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructs and inits a new instance.
		/// </summary>
		public ExcelSheetTable()
		{
			rows = new RoC();
		}
		#endregion

		#region Methods

		public void Clear()
		{
			rows.Clear();
		}


		/// <summary>
		/// Gets the number of rows in the sheet.
		/// </summary>
		public int GetRowCount()
		{
			return maxRowCount;
		}

		/// <summary>
		/// Gets the maximum number of cells in a row.
		/// </summary>
		public int GetColCount()
		{
			return maxColCount;
		}

		/// <summary>
		/// Gets the cell's value in the specified position.
		/// </summary>
		/// <param name="row">The row that contains the cell.</param>
		/// <param name="col">The column that contains the cell.</param>
		/// <returns>Returns <i>null</i> if the cell does not exist.</returns>
		public virtual object GetCell(int row, int col)
		{
			RoC aRow = GetRow(row);
			object retVal = (aRow == null) ? null : GetRowCell(aRow, col);
			return retVal;
		}

		/// <summary>
		/// Checks whether the row is missing.
		/// </summary>
		/// <param name="row">The row's index</param>
		public bool IsRowMissing(int row)
		{
			RoC aRow = GetRow(row);
			bool retVal = (aRow != null) ? false : true;
			return retVal;
		}

		/// <summary>
		/// Sets the number of rows in the sheet.
		/// </summary>
		/// <param name="rowCount"></param>
		public void SetRowCount(int rowCount)
		{
			if (rowCount < GetRowCount())
			{
				RemoveRows(rowCount, GetRowCount() - rowCount);
			}
			maxRowCount = rowCount;
		}

		/// <summary>
		/// Sets the maximum number of cells in a row.
		/// </summary>
		/// <param name="colCount"></param>
		public void SetColCount(int colCount)
		{
			if (colCount < GetColCount())
			{
				RemoveCells(colCount, GetColCount() - colCount);
			}
			maxColCount = colCount;
		}

		/// <summary>
		/// Sets the cell's value in the specified position.
		/// </summary>
		/// <param name="row">The row that contains the cell.</param>
		/// <param name="col">The column that contains the cell.</param>
		/// <param name="value">The value.</param>
		public void SetCell(int row, int col, object value)
		{
			// The row list is first grown to reach the index, so rows.R can store at that
			// position; the same is done for the row's cells below.
			fbE.e(rows, row);
			RoC cur = GetRow(row);
			if (cur == null)
			{
				cur = new RoC();
				rows.R(cur, row);
			}

			fbE.e(cur, col);
			cur.R(value, col);


			// The used bounds only ever grow here; setting a cell to null does not shrink them.
			if (row > maxUsedRow)
				maxUsedRow = row;
			if (row < minUsedRow)
				minUsedRow = row;
			if (col > maxUsedCol)
				maxUsedCol = col;
			if (col < minUsedCol)
				minUsedCol = col;
		}

		/// <summary>
		/// Inserts empty cells.
		/// </summary>
		/// <param name="colIndex">The column index.</param>
		/// <param name="insertCount">The number of cells to insert.</param>
		public void InsertCells(int colIndex, int insertCount)
		{
			// Rows that are missing, or shorter than colIndex, are left alone, because there are
			// no cells at or after that column to shift.
			for (int rowIndex = 0; rowIndex < rows.Y(); rowIndex++)
			{
				RoC row = GetRow(rowIndex);
				if (row != null)
				{
					if (colIndex < row.Y())
					{
						for (int i = 0; i < insertCount; i++)
						{
							row.k(null, colIndex);
						}
						// Cells pushed past the column limit are dropped, so a row never grows
						// longer than maxColCount.
						if (row.Y() > maxColCount)
						{
							row.Y(maxColCount);
						}
					}
				}
			}

			// Bounds move only when the insert lands inside the used area. For example, with used
			// columns 2..5, inserting 3 at column 1 gives 5..8, and inserting at column 4 gives
			// 2..8.
			if (colIndex <= maxUsedCol)
			{
				if (colIndex <= minUsedCol)
				{
					minUsedCol += insertCount;
				}
				maxUsedCol += insertCount;
			}
		}

		/// <summary>
		/// Inserts empty rows.
		/// </summary>
		/// <param name="rowIndex">The row index.</param>
		/// <param name="insertCount">The number of rows to insert.</param>
		public void InsertRows(int rowIndex, int insertCount)
		{
			// Inserting at or past the end of the row list changes nothing, because there are no
			// rows to push down.
			if (rowIndex < rows.Y())
			{
				for (int i = 0; i < insertCount; i++)
				{
					rows.k(null, rowIndex);
				}

				if (rows.Y() > maxRowCount)
				{
					rows.Y(maxRowCount);
				}
			}

			if (rowIndex <= maxUsedRow)
			{
				if (rowIndex <= minUsedRow)
				{
					minUsedRow += insertCount;
				}
				maxUsedRow += insertCount;
			}
		}


		/// <summary>
		/// Removes cells.
		/// </summary>
		/// <param name="colIndex">The column index.</param>
		/// <param name="removeCount">The number of cells to remove.</param>
		public void RemoveCells(int colIndex, int removeCount)
		{
			for (int rowIndex = 0; rowIndex < rows.Y(); rowIndex++)
			{
				RoC row = GetRow(rowIndex);
				if (row != null)
				{
					if (colIndex < row.Y())
					{
						for (int i = 0; i < removeCount; i++)
						{
							// Checked on every pass because each removal shortens the row, so a
							// count larger than what remains stops early.
							if (colIndex < row.Y())
							{
								row.j(colIndex);
							}
							else
							{
								break;
							}
						}
					}
				}
			}

			// Both bounds are clamped to colIndex, so a removal that covers the whole used area
			// leaves a used range of one column at colIndex, not an empty one.
			if (colIndex <= maxUsedCol)
			{
				if (colIndex <= minUsedCol)
				{
					minUsedCol -= removeCount;
					if (minUsedCol < colIndex)
					{
						minUsedCol = colIndex;
					}
				}
				maxUsedCol -= removeCount;
				if (maxUsedCol < colIndex)
				{
					maxUsedCol = colIndex;
				}
			}
		}


		/// <summary>
		/// Removes rows.
		/// </summary>
		/// <param name="rowIndex">The row index.</param>
		/// <param name="removeCount">The number of rows to remove.</param>
		public void RemoveRows(int rowIndex, int removeCount)
		{
			if (rowIndex < rows.Y())
			{
				for (int i = 0; i < removeCount; i++)
				{
					if (rowIndex < rows.Y())
					{
						rows.j(rowIndex);
					}
					else
					{
						break;
					}
				}
			}

			// Unlike RemoveRows' column twin, this test is strict, so removing starting at
			// maxUsedRow itself leaves the bounds unchanged.
			if (rowIndex < maxUsedRow)
			{
				if (rowIndex <= minUsedRow)
				{
					minUsedRow -= removeCount;
					if (minUsedRow < rowIndex)
					{
						minUsedRow = rowIndex;
					}
				}
				maxUsedRow -= removeCount;
				if (maxUsedRow < rowIndex)
				{
					maxUsedRow = rowIndex;
				}
			}
		}

		/// <summary>
		/// Initialize the stuff used for enumerating over the sheet cells.
		/// </summary>
		public void ResetEnumeration()
		{
			firstRow = curRow = 0;
			firstCol = curCol = 0;
			// Covers the whole sheet, from 0 up to the current row and column limits.
			lastRow = GetRowCount() - 1;
			lastCol = GetColCount() - 1;
		}

		/// <summary>
		/// Initialize the stuff used for enumerating over the specified range of cells.
		/// </summary>
		/// <param name="rangeAddress"></param>
		public void ResetEnumeration(fDh rangeAddress)
		{
			// A and X are taken as the first and last row of the range, and h and U as the first
			// and last column.
			firstRow = curRow = rangeAddress.A;
			firstCol = curCol = rangeAddress.h;
			lastRow = rangeAddress.X;
			lastCol = rangeAddress.U;
		}

		/// <summary>
		/// Enumerates over the initialized address range.
		/// </summary>
		/// <param name="rowIndex">Returned cell row index.</param>
		/// <param name="colIndex">Returned cell column index.</param>
		/// <param name="retValue">If not <i>null</i>, the returned cell value.</param>
		/// <returns>Returns <i>false</i> if the end of the enumeration was reached.</returns>
		public virtual bool Next(int[] rowIndex, int[] colIndex, object[] retValue)
		{
			bool retVal = false;

			object item = null;
			// The walk is also capped by the stored rows, so a range that reaches past the data
			// ends without error.
			while (curRow < rows.Y() && curRow <= lastRow)
			{
				RoC row = GetRow(curRow);
				if (row == null)
				{
					curRow++;
					// Every new row restarts at the range's first column, not at column 0.
					curCol = firstCol;
					continue;
				}

				while (curCol < row.Y() && curCol <= lastCol)
				{
					object cellValue = row.h(curCol);
					if (cellValue != null)
					{
						item = cellValue;
						break;
					}
					else
					{
						curCol++;
					}
				}//end while

				if (item == null)
				{
					curRow++;
					curCol = firstCol;
				}
				else
				{
					break;
				}
			}//end while

			if (item != null)
			{
				retValue[0] = item;
				rowIndex[0] = curRow;
				colIndex[0] = curCol;
				// Moves past the returned cell so the next call resumes after it; the arrays act
				// as out parameters and each needs at least one slot.
				curCol++;
			}
			retVal = item != null;
			return retVal;
		}

		/// <summary>
		/// Gets the size range of occupied cells.
		/// </summary>
		public string GetUsedRange()
		{
			string retVal;
			// When no cell has been set, "A1" is returned in place of a range.
			if (maxUsedRow < 0 || maxUsedCol < 0)
			{
				retVal = "A1";
			}
			else
			{
				retVal = fbE.Y(minUsedRow, minUsedCol, maxUsedRow, maxUsedCol);
			}
			return retVal;
		}

		/// <summary>
		/// Gets the row object in the specified index.
		/// </summary>
		/// <param name="row"></param>
		private RoC GetRow(int row)
		{
			RoC retVal;
			if (row < rows.Y())
			{
				retVal = (RoC)rows.h(row);
			}
			else
			{
				retVal = null;
			}
			return retVal;
		}

		/// <summary>
		/// Gets the cell object in the specified index.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="col"></param>
		private object GetRowCell(RoC row, int col)
		{
			object retValue;

			if (col < row.Y())
			{
				retValue = row.h(col);
			}
			else
			{
				retValue = null;
			}

			return retValue;

		}
		#endregion

	}//end class ExcelSheetTable
}//end namespace
