/*
 * Stores a sheet's cells sparsely as a list of row lists, where a missing row, a null row and a
 * null cell all read as empty. Writes, insertions and deletions keep a used range (min and max row
 * and column) current, which k() formats, falling back to "A1" when nothing was written. Reading
 * is a cursor walk: e() or Y() sets the window and rewinds, then repeated az calls return each
 * non-null cell in row-major order. The row and column limits default to 1048576 and 16384, and
 * lowering a limit deletes the rows or columns beyond it.
 */
namespace rxo200P
{
    /// <summary>
    /// 工作表.<br></br>
    /// 代表某個工作表的儲存格資料,以列與行的索引存取.<br></br>
    /// 在大小改變時會自動調整已使用的範圍.<br></br>
    /// </summary>
    internal class eWR
    {
        private int maxRows = 1048576;
        private int maxColumns = 16384;

        /// <summary>
        /// Outer list indexed by row; each element is an ePU of cell values indexed by column, or
        /// null.
        /// </summary>
        private ePU rows = null;

        /// 目前讀取的列索引.
        private int currentRow = 0;
        /// 目前讀取的行索引.
        private int currentColumn = 0;
        /// <summary>
        /// Window set by e() or Y(); az reads only inside it, and both bounds are inclusive.
        /// </summary>
        private int startRow = 0;
        private int startColumn = 0;

        private int endRow = 0;
        private int endColumn = 0;

        //已使用範圍的變數
        private int minUsedRow = int.MaxValue;
        /// <summary>
        /// The used-range bounds start at MaxValue and -1 so the first stored cell sets both min
        /// and max; maxUsedRow or maxUsedColumn below 0 means nothing was written.
        /// </summary>
        private int minUsedColumn = int.MaxValue;
        private int maxUsedRow = -1;
        private int maxUsedColumn = -1;

        /// 
        /// 建構式
        /// 
        public eWR()
        {
            rows = new ePU();
        }

        /// 
        /// 列最大點(大小)
        /// 
        public int g()
        {
            int result = this.maxRows;
            return result;
        }

        /// 
        /// 行最大點
        /// 
        public int s()
        {
            int result = this.maxColumns;
            return result;
        }

        /// 
        /// 依據指定行列取出資料
        /// 
        public virtual object qH(int row, int column)
        {
            ePU rowData = this.GetRow(row);
            object value;
            if (rowData != null)
            {
                value = this.GetCell(rowData, column);
            }
            else
            {
                value = null;
            }
            return value;
        }

        /// 
        /// 判斷指定的列是否為空.
        /// 
        public bool g(int row)
        {
            // A row list that exists but holds only null cells still counts as not empty here.
            ePU rowData = this.GetRow(row);
            return rowData == null;
        }

        /// 
        /// 設定最大列.
        /// 
        public void c(int rowCount)
        {
            // Lowering the limit deletes every row from the new limit up to the old one; for
            // example, lowering 1048576 to 1000 calls W(1000, 1047576). Raising it deletes
            // nothing.
            if (rowCount < this.g())
            {
                this.W(rowCount, this.g() - rowCount);
            }
            this.maxRows = rowCount;
        }

        /// 
        /// 設定最大行.
        /// 
        public void k(int columnCount)
        {
            if (columnCount < this.s())
            {
                this.A(columnCount, this.s() - columnCount);
            }
            this.maxColumns = columnCount;
        }

        /// 
        /// 將資料存入指定的列,行.
        /// 
        public void c(int row, int column, object value)
        {
            eWX.n(this.rows, row);
            ePU rowData = this.GetRow(row);
            if (rowData == null)
            {
                // Row lists are created on first write, so rows that were never written stay null.
                rowData = new ePU();
                this.rows.h((object)rowData, row);
            }
            eWX.n(rowData, column);
            rowData.h(value, column);
            // The used range grows even when value is null, because the bounds are updated on
            // every call.
            if (row > this.maxUsedRow)
            {
                this.maxUsedRow = row;
            }
            if (row < this.minUsedRow)
            {
                this.minUsedRow = row;
            }
            if (column > this.maxUsedColumn)
            {
                this.maxUsedColumn = column;
            }
            if (column < this.minUsedColumn)
            {
                this.minUsedColumn = column;
            }
        }

        /// 
        /// 從指定的行插入指定數量的空白行
        /// 
        public void r(int column, int count)
        {
            for (int i = 0; i < this.rows.I(); i++)
            {
                ePU rowData = this.GetRow(i);
                // Rows shorter than the insertion column have nothing to shift and are skipped.
                if (rowData == null || column >= rowData.I())
                {
                    continue;
                }
                for (int m = 0; m < count; m++)
                {
                    rowData.c((object)null, column);
                }
                // A row pushed past maxColumns is passed to V together with that limit.
                if (rowData.I() > this.maxColumns)
                {
                    rowData.V(this.maxColumns);
                }
            }
            // Example: with used columns 2..5, inserting 2 at column 3 gives 2..7, and inserting 2
            // at column 1 gives 4..7. An insertion after maxUsedColumn leaves the range unchanged.
            if (column <= this.maxUsedColumn)
            {
                if (column <= this.minUsedColumn)
                {
                    this.minUsedColumn += count;
                }
                this.maxUsedColumn += count;
            }
        }

        /// 
        /// 從指定的列插入指定數量的空白列
        /// 
        public void l(int row, int count)
        {
            // Blank rows are inserted only inside the existing row list, but the used range below
            // still shifts whenever row is at or before maxUsedRow.
            if (row < this.rows.I())
            {
                for (int i = 0; i < count; i++)
                {
                    this.rows.c((object)null, row);
                }
                if (this.rows.I() > this.maxRows)
                {
                    this.rows.V(this.maxRows);
                }
            }
            if (row <= this.maxUsedRow)
            {
                if (row <= this.minUsedRow)
                {
                    this.minUsedRow += count;
                }
                this.maxUsedRow += count;
            }
        }

        /// 
        /// 從指定的行開始刪除指定數量的行
        /// 
        public void A(int column, int count)
        {
            for (int i = 0; i < this.rows.I(); i++)
            {
                ePU rowData = this.GetRow(i);
                if (rowData == null || column >= rowData.I())
                {
                    continue;
                }
                for (int m = 0; m < count; m++)
                {
                    // Stops early once the row has no cell left at column, so count may exceed the
                    // row's length.
                    if (column >= rowData.I())
                    {
                        break;
                    }
                    rowData.A(column);
                }
            }
            // The bounds drop by count but never below column. For example, with used 2..9,
            // deleting 3 at column 4 gives 2..6, and deleting 3 at column 1 gives min 1 and max 6.
            if (column <= this.maxUsedColumn)
            {
                if (column <= this.minUsedColumn)
                {
                    this.minUsedColumn -= count;
                    if (this.minUsedColumn < column)
                    {
                        this.minUsedColumn = column;
                    }
                }
                this.maxUsedColumn -= count;
                if (this.maxUsedColumn < column)
                {
                    this.maxUsedColumn = column;
                }
            }
        }

        /// 
        /// 從指定的列開始刪除指定數量的列
        /// 
        public void W(int row, int count)
        {
            if (row < this.rows.I())
            {
                for (int i = 0; i < count; i++)
                {
                    if (row >= this.rows.I())
                    {
                        break;
                    }
                    this.rows.A(row);
                }
            }
            // Example: with used rows 5..20, deleting 4 at row 10 gives 5..16. The minimum moves
            // only when row is at or before it, and is then clamped to row.
            if (row < this.maxUsedRow)
            {
                if (row <= this.minUsedRow)
                {
                    this.minUsedRow -= count;
                    if (this.minUsedRow < row)
                    {
                        this.minUsedRow = row;
                    }
                }
                this.maxUsedRow -= count;
                if (this.maxUsedRow < row)
                {
                    this.maxUsedRow = row;
                }
            }
        }

        /// 
        /// 將讀取範圍設定為整個工作表,並回到起點
        /// 
        public void e()
        {
            this.startRow = 0;
            this.startColumn = 0;
            // End bounds are inclusive, hence the limit minus one.
            this.endRow = this.g() - 1;
            this.endColumn = this.s() - 1;
            this.currentRow = this.startRow;
            this.currentColumn = this.startColumn;
        }

        /// 
        /// 將讀取範圍設定為指定的範圍,並回到起點
        /// 
        public void Y(eWi range)
        {
            // The start row comes from W, the start column from edu, the end row from c and the
            // end column from t, and all are used as inclusive indices.
            this.startRow = range.W;
            this.startColumn = range.edu;
            this.endRow = range.c;
            this.endColumn = range.t;
            this.currentRow = this.startRow;
            this.currentColumn = this.startColumn;
        }

        /// 
        /// 取得範圍內下一個不為空的儲存格,以陣列形式回傳列,行與值.
        /// 
        public virtual bool az(int[] rowResult, int[] columnResult, object[] valueResult)
        {
            // The three arrays are single-element out slots, written at index 0 only when a cell
            // is found; when false is returned they are left untouched.
            object value = null;
            // The scan ends at the last stored row or at endRow, whichever comes first; null rows
            // are skipped whole.
            while (this.currentRow < this.rows.I() && this.currentRow <= this.endRow)
            {
                ePU rowData = this.GetRow(this.currentRow);
                if (rowData != null)
                {
                    while (this.currentColumn < rowData.I() && this.currentColumn <= this.endColumn)
                    {
                        object cell = rowData.g(this.currentColumn);
                        if (cell != null)
                        {
                            value = cell;
                            break;
                        }
                        this.currentColumn++;
                    }
                    if (value != null)
                    {
                        break;
                    }
                }
                this.currentRow++;
                // Each new row restarts at startColumn, while the first row scanned continues from
                // the saved cursor.
                this.currentColumn = this.startColumn;
            }
            if (value != null)
            {
                valueResult[0] = value;
                rowResult[0] = this.currentRow;
                columnResult[0] = this.currentColumn;
                // Moving past the returned cell lets the next call resume after it instead of
                // returning it again.
                this.currentColumn++;
            }
            return value != null;
        }

        /// 
        /// 取得目前工作表已被使用的範圍.
        /// 
        public string k()
        {
            string result;
            // Max bounds still at -1 mean no cell was ever written.
            if (this.maxUsedRow >= 0 && this.maxUsedColumn >= 0)
            {
                result = eWX.A(this.minUsedRow, this.minUsedColumn, this.maxUsedRow, this.maxUsedColumn);
            }
            else
            {
                result = "A1";
            }
            return result;
        }

        /// 
        /// 取得指定列的集合類.
        /// 
        private ePU GetRow(int row)
        {
            ePU result;
            // Rows past the end of the list read as null instead of raising an error.
            if (row < this.rows.I())
            {
                result = (ePU)this.rows.g(row);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// 
        /// 從列集合類中取回指定行的資料
        /// 
        private object GetCell(ePU rowData, int column)
        {
            object result;
            // Columns past the row's length read as null.
            if (column < rowData.I())
            {
                result = rowData.g(column);
            }
            else
            {
                result = null;
            }
            return result;
        }
    }
}
