namespace App.Failures
{
	/// <summary>
	/// 工作表单元格存储类。
	/// </summary>
	internal class CellGrid
	{
		/// <summary>
		/// 表格行数。
		/// </summary>
		private int maxRowCount = 1048576;
		
		/// <summary>
		/// 表格列数。
		/// </summary>
		private int maxColumnCount = 0x4000;
		
		/// <summary>
		/// 定义二级链表hashtable里面存放的是一级链表的引用。
		/// </summary>
		private ObjectList rows = null;
		
		/// <summary>
		/// 行迭代器。最后一次访问过的行。
		/// </summary>
		private int currentRow = 0;
		
		/// <summary>
		/// 列迭代器。最后一次访问过的列。
		/// </summary>
		private int currentColumn = 0;
		
		/// <summary>
		/// 开始行。
		/// </summary>
		private int startRow = 0;
		
		/// <summary>
		/// 开始列。
		/// </summary>
		private int startColumn = 0;
		
		/// <summary>
		/// 结束行。
		/// </summary>
		private int endRow = 0;
		
		/// <summary>
		/// 结束列。
		/// </summary>
		private int endColumn = 0;
		
		/// <summary>
		/// 存储的最小有效行。
		/// </summary>
		private int minRow = 0x7fffffff;
		
		/// <summary>
		/// 存储的最小有效列。
		/// </summary>
		private int minColumn = 0x7fffffff;
		
		/// <summary>
		/// 存储的最大有效行。
		/// </summary>
		private int maxRow = -1;
		
		/// <summary>
		/// 存储的最大有效列。
		/// </summary>
		private int maxColumn = -1;
		
		/// <summary>
		/// 构造函数。
		/// </summary>
		public CellGrid()
		{
			// Each element of rows is either null or an ObjectList holding one row's cells,
			// indexed by column; a row list exists only after a value has been set in that row.
			rows = new ObjectList();
		}
		
		/// <summary>
		/// 清空工作表。
		/// </summary>
		public void Clear()
		{
			// Only the stored rows are dropped; minRow, minColumn, maxRow and maxColumn keep their
			// values, so GetDimension still reports the old used area after a clear.
			rows.Clear();
		}
		
		/// <summary>
		/// 获取工作表行数。
		/// </summary>
		/// <returns>方法返回值：工作表行数。</returns>
		public int GetMaxRowCount()
		{
			return maxRowCount;
		}
		
		/// <summary>
		/// 获取工作表列数。
		/// </summary>
		/// <returns>方法返回值：工作表列数。</returns>
		public int GetMaxColumnCount()
		{
			return maxColumnCount;
		}
		
		/// <summary>
		/// 通过行和列来获取单元格的内容。
		/// </summary>
		/// <param name="row">指定行。</param>
		/// <param name="col">指定列。</param>
		/// <returns>方法返回值：表格内容对象。</returns>
		public virtual object GetValue(int row, int col)
		{
			ObjectList hp = GetRow(row);
			object value = hp == null ? null : GetCellValue(hp, col);
			return value;
		}
		
		/// <summary>
		/// 判断行是否为空。
		/// </summary>
		/// <param name="row">行号。</param>
		/// <returns>方法返回值：true表示行没有存储过数据；false表示行存储过数据。</returns>
		public bool IsRowEmpty(int row)
		{
			ObjectList linklist = GetRow(row);
			
			if (linklist == null) {
				return true;
			} else {
				return false;
			}
		}
		
		/// <summary>
		/// 动态调整行。
		/// </summary>
		/// <param name="rownum">指定行数。</param>
		public void SetMaxRowCount(int rownum)
		{
			// Shrinking removes every row from rownum up to the old limit first, so no stored row
			// lies beyond the new count; growing only raises the limit.
			if (rownum < this.GetMaxRowCount())
				RemoveRows(rownum, this.GetMaxRowCount() - rownum);
			
			maxRowCount = rownum;
		}
		
		/// <summary>
		/// 动态调整列。
		/// </summary>
		/// <param name="colnum">指定列数。</param>
		public void SetMaxColumnCount(int colnum)
		{
			if (colnum < GetMaxColumnCount())
				RemoveColumns(colnum, GetMaxColumnCount() - colnum);
			
			maxColumnCount = colnum;
		}
		
		/// <summary>
		/// 向工作表添加数据。
		/// </summary>
		/// <param name="row">指定行号。</param>
		/// <param name="col">指定列号。</param>
		/// <param name="value">指定内容。</param>
		public void SetValue(int row, int col, object value)
		{
			// CellUtil.Y runs on the row list before the row is looked up, and again on the cell
			// list before the write, so it is called with the index about to be written.
			CellUtil.Y(rows, row);
			
			ObjectList id = GetRow(row);
			
			if (id == null) {
				id = new ObjectList();
				rows.R(id, row);
			}
			
			CellUtil.Y(id, col);
			
			id.R(value, col);
			
			// The used-area bounds only ever widen here; storing null still counts the cell as
			// used.
			if (row > maxRow)
				maxRow = row;
			
			if (row < minRow)
				minRow = row;
			
			if (col > maxColumn)
				maxColumn = col;
			
			if (col < minColumn)
				minColumn = col;
		}
		
		/// <summary>
		/// 在特定的列开始插入制定的列数。
		/// </summary>
		/// <param name="col">指定的列数。</param>
		/// <param name="count">插入的列数。</param>
		public void InsertColumns(int col, int count)
		{
			for (int i = 0; i < rows.O(); i++) {
				ObjectList id = GetRow(i);
				
				// Rows shorter than col have nothing to shift, so no padding cells are inserted in
				// them.
				if (id != null && col < id.O()) {
					for (int j = 0; j < count; j++)
						id.T(null, col);
					
					// Cells pushed past maxColumnCount by the insert are cut off, so a row never
					// grows longer than the column limit.
					if (id.O() > maxColumnCount)
						id.j(maxColumnCount);
				}
			}
			
			// The bounds shift only when the insert point is at or before the last used column.
			// Example: min 2, max 5, insert 3 at column 2 gives min 5, max 8.
			if (col <= maxColumn) {
				if (col <= minColumn)
					minColumn += count;
				
				maxColumn += count;
			}
		}
		
		/// <summary>
		/// 在特定的行开始插入制定的行数。
		/// </summary>
		/// <param name="row">指定的行数。</param>
		/// <param name="count">插入的行数。</param>
		public void InsertRows(int row, int count)
		{
			// An insert at or past the last stored row changes no storage, because nothing lies
			// below it to move.
			if (row < rows.O()) {
				for (int i = 0; i < count; i++)
					rows.T(null, row);
				
				if (rows.O() > maxRowCount)
					rows.j(maxRowCount);
			}
			
			// Same shift rule as InsertColumns. Example: rows 4 to 10 used, insert 2 at row 4
			// gives 6 to 12.
			if (row <= maxRow) {
				if (row <= minRow)
					minRow += count;
				
				maxRow += count;
			}
		}
		
		/// <summary>
		/// 在特定的列开始删除制定的列数。
		/// </summary>
		/// <param name="col">指定的列数。</param>
		/// <param name="count">删除的列数。</param>
		public void RemoveColumns(int col, int count)
		{
			for (int i = 0; i < rows.O(); i++) {
				ObjectList id = GetRow(i);
				
				if (id != null && col < id.O()) {
					for (int j = 0; j < count; j++) {
						// Deletion stops once the row runs out of cells, so a count larger than
						// the row's remaining length is allowed.
						if (col < id.O())
							id.d(col);
						else
							break;
					}
				}
			}
			
			// Bounds are shrunk by count and then clamped to col, so they can overstate the used
			// area but never go below the deleted position. Example: min 3, max 5, remove 4 at
			// column 2 gives min 2, max 2.
			if (col <= maxColumn) {
				if (col <= minColumn) {
					minColumn -= count;
					if (minColumn < col)
						minColumn = col;
				}
				maxColumn -= count;
				if (maxColumn < col)
					maxColumn = col;
			}
		}
		
		/// <summary>
		/// 在特定的行开始删除制定的行数。
		/// </summary>
		/// <param name="row">指定的行数。</param>
		/// <param name="count">删除的行数。</param>
		public void RemoveRows(int row, int count)
		{
			if (row < rows.O()) {
				for (int i = 0; i < count; i++) {
					if (row < rows.O())
						rows.d(row);
					else
						break;
				}
			}
			
			// Unlike RemoveColumns, the test here is strictly less than, so removing from exactly
			// the last used row leaves maxRow and minRow unchanged.
			if (row < maxRow) {
				if (row <= minRow) {
					minRow -= count;
					if (minRow < row)
						minRow = row;
				}
				maxRow -= count;
				if (maxRow < row)
					maxRow = row;
			}
		}
		
		/// <summary>
		/// 以第一行第一列作为读取的起始位置。
		/// </summary>
		public void ResetCursor()
		{
			startRow = 0;
			startColumn = 0;
			// The read window defaults to the full sheet limits, so a later SetMaxRowCount or
			// SetMaxColumnCount is not seen until the cursor is reset again.
			endRow = this.GetMaxRowCount() - 1;
			endColumn = GetMaxColumnCount() - 1;
			currentRow = startRow;
			currentColumn = startColumn;
		}
		
		/// <summary>
		/// 基于用户指定的区域读取位置。
		/// </summary>
		/// <param name="range">指定区域。</param>
		public void RestoreCursor(CellRange2 range)
		{
			startRow = range.firstRow;
			startColumn = range.firstColumn;
			endRow = range.lastRow;
			endColumn = range.lastColumn;
			currentRow = startRow;
			currentColumn = startColumn;
		}
		
		/// <summary>
		/// 按照顺序获取下面的表格内容，顺序是从左到右。
		/// </summary>
		/// <param name="rowID">返回行。</param>
		/// <param name="colID">返回列。</param>
		/// <param name="value">返回值。</param>
		/// <returns>方法返回值：表格读取结果，true表示成功读取到内容，false表示没有读取到内容。</returns>
		public virtual bool MoveNext(int[] rowID, int[] colID, object[] value)
		{
			object content = null;
			
			// Rows are scanned in order and cells left to right. Null rows and null cells are
			// skipped, so a stored null is never returned.
			while (currentRow < rows.O() && currentRow <= endRow) {
				ObjectList rowlist = GetRow(currentRow);
				
				if (rowlist == null) {
					currentRow++;
					currentColumn = startColumn;
				} else {
					while (currentColumn < rowlist.O() && currentColumn <= endColumn) {
						object id = rowlist.a(currentColumn);
						
						if (id == null) {
							currentColumn++;
						} else {
							content = id;
							break;
						}
					}
					
					// Reaching the end of a row or the window without finding a value moves to the
					// next row and starts again at startColumn.
					if (content == null) {
						currentRow++;
						currentColumn = startColumn;
					} else {
						break;
					}
				}
			}
			
			if (content != null) {
				value[0] = content;
				rowID[0] = currentRow;
				colID[0] = currentColumn;
				// The cursor is moved past the returned cell so the next call continues from
				// there. The out arrays are written only when the method returns true.
				currentColumn++;
			}
			
			return content != null;
		}
		
		/// <summary>
		/// 取得工作表区域。
		/// </summary>
		/// <returns>工作表区域。合法的直接返回，非法的返回"A1"。</returns>
		public string GetDimension()
		{
			// maxRow and maxColumn stay at -1 until the first SetValue, so an empty grid reports
			// "A1".
			if (maxRow < 0 || maxColumn < 0) {
				return "A1";
			}
			
			return CellUtil.M(minRow, minColumn, maxRow, maxColumn);
		}
		
		/// <summary>
		/// 以行为参数返回该行存放数据的一级链表。
		/// </summary>
		/// <param name="row">指定的行。</param>
		/// <returns>参数行存放数据的一级链表。</returns>
		private ObjectList GetRow(int row)
		{
			// A row past the stored list and a never-written row both give null, so callers cannot
			// tell them apart.
			return row < rows.O() ? (ObjectList)(rows.a(row)) : null;
		}
		
		/// <summary>
		/// 得到指定的行和列的数据。
		/// </summary>
		/// <param name="linklist">指定的行。</param>
		/// <param name="col">指定的列。</param>
		/// <returns>方法的返回值：列里面存储的值。</returns>
		private object GetCellValue(ObjectList linklist, int col)
		{
			return col < linklist.O() ? linklist.a(col) : null;
		}
	}
}
