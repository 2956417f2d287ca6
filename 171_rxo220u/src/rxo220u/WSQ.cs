/*
 * Stores cell values in a jagged grid: rows holds, at each row index, a cup of cells indexed by
 * column, or null for gaps. Writes through O(row, column, value) grow the
 * minRow/maxRow/minColumn/maxColumn bounds that Y reports. The insert and delete methods shift
 * cells and then adjust those bounds. A cursor over a rectangular range supports row-major
 * scanning: call S or V first, then Hy repeatedly.
 */
namespace rxo220u {
internal class WSQ {
  private int maxRowCount = 1048576;
  private int maxColumnCount = 16384;

  private cup rows = null;
  private int currentRow = 0;
  private int currentColumn = 0;

  private int firstRow = 0;    // First row of the range being traversed.
  private int firstColumn = 0; // First column of the range being traversed.
  private int lastRow =   0;   // Last row of the range being traversed.
  private int lastColumn =   0; // Last column of the range being traversed.

  /// <summary>
  /// The minimums start at int.MaxValue and the maximums at -1, so the first write sets both. For
  /// example, writing (3,2) and then (1,5) leaves rows 1..3 and columns 2..5.
  /// </summary>
  private int minRow = int.MaxValue;    // Min row containing values.
  private int minColumn = int.MaxValue; // Min col containing values.
  private int maxRow = -1;              // Max row containing values.
  private int maxColumn = -1;           // Max col containing values.

  public WSQ ()
	{
	  rows = new cup();
	}

  public void f() {
	rows.Clear();
  }

  public int A() {
	int count = maxRowCount;
	return  count;
  }

  public int G() {
	int count = maxColumnCount;
	return  count;
  }

  /** 
	 * Returns the value of the cell at the specified row and column.
	 * 
	 * @param row the row index
	 * @param column the column index
	 * @return the value of the cell, or null if it is not set.
	 */
  public virtual object @or(int row, int column) {
	cup cells = GetRow(row);
	object value = (cells == null) ? null : GetCell(cells, column);
	return  value;
  }

  /// <summary>
  /// Returns true when the row has no cup, either because it is at or past rows.O() or because its
  /// slot holds null.
  /// </summary>
  public bool i(int row) {
	cup cells = GetRow(row);
	bool result;

	if (!(!(cells == null))) {
	  result = true;
	} else {
	  result = false;
	}


	return  result;
  }

  /**
	 * Sets the Maximum row count allowed for worksheet.
	 * 
	 * @param count the Maximum row count.
	 */
  public void n(int count) {
	// G runs before the assignment because A() must still return the old limit. For example,
	// n(1000) from 1048576 calls G(1000, 1047576), then stores 1000.
	if (!(count >= A())) {
	  G(count, A() - count);
	}

	maxRowCount = count;
  }

  /**
	 * Sets the Maximum Column Count allowed for worksheet.
	 * 
	 * @param count the Maximum column count.
	 */
  public void R(int count) {
	if (!(count >= G())) {
	  O(count, G() - count);
	}

	maxColumnCount = count;
  }

  /**
	 * Sets the specified cell value.
	 * 
	 * @param row the row index of the cell.
	 * @param column the column index of the cell.
	 * @param value the value of the cell.
	 */
  public void O(int row, int column, object value) {
	// WSd.T is applied to the list before the index is written, both at row and at column level.
	WSd.T(this.rows, row);

	cup cells = GetRow(row);
	if (cells == null) {
	  cells = new cup();
	  this.rows.f(cells, row);
	}

	WSd.T(cells, column);
	cells.f(value, column);

	// Bounds only grow here, and nothing shrinks them on overwrite; only the delete methods move
	// them down.
	if (!(row <= maxRow)) {
	  maxRow = row;
	}

	if (!(row >= minRow)) {
	  minRow = row;
	}

	if (!(column <= maxColumn)) {
	  maxColumn = column;
	}

	if (!(column >= minColumn)) {
	  minColumn = column;
	}
  }

  /**
	 * Inserts a specific number of columns before the specified column.
	 * 
	 * @param column The specified column position. 
	 * @param count The number of columns inserted. 
	 */
  public void U(int column, int count) {
	for (int rowIndex = 0; rowIndex < this.rows.O(); rowIndex++) {
	  cup cells = GetRow(rowIndex);
	  if (cells != null) {
		// Rows are changed only where column is below cells.O(); shorter rows are left unchanged.
		if (!(column >= cells.O())) {
		  for (int inserted = 0; inserted < count; inserted++) {
			cells.V(null, column);
		  }

		  // cells.V(maxColumnCount) is called only when cells.O() exceeds the column limit after
		  // insertion.
		  if (!(cells.O() <= maxColumnCount)) {
			cells.V(maxColumnCount);
		  }
		}
	  }
	}

	// Bounds shift even if no row changed. With values in columns 2..5, inserting 3 at column 4
	// gives 2..8, while inserting 3 at column 1 gives 5..8.
	if (!(column > maxColumn)) {
	  if (!(column > minColumn)) {
		minColumn += count;
	  }

	  maxColumn += count;
	}
  }

  public void n(int row, int count) {
	// Same scheme as U, applied to the outer rows list, with rows.V(maxRowCount) called when the
	// limit is exceeded.
	if (!(row >= this.rows.O())) {
	  for (int inserted = 0; inserted < count; inserted++) {
		this.rows.V(null, row);
	  }

	  if (!(this.rows.O() <= maxRowCount)) {
		this.rows.V(maxRowCount);
	  }
	}

	if (!(row > maxRow)) {
	  if (!(row > minRow)) {
		minRow += count;
	  }

	  maxRow += count;
	}
  }

  public void O(int column, int count) {
	for (int rowIndex = 0; rowIndex < this.rows.O(); rowIndex++) {
	  cup cells = GetRow(rowIndex);
	  if (cells != null) {
		// Removal stops early once column is no longer below cells.O(), so count may exceed the
		// cells present.
		if (!(column >= cells.O())) {
		  for (int removed = 0; removed < count; removed++) {
			if (!(column >= cells.O())) {
			  cells.T(column);
			} else {
			  break;
			}
		  }
		}
	  }
	}

	// Both bounds are clamped to column. With values in columns 2..8, deleting 5 at column 1 gives
	// min -3, clamped to 1, and max 3.
	if (!(column > maxColumn)) {
	  if (!(column > minColumn)) {
		minColumn -= count;
		if (!(minColumn >= column)) {
		  minColumn = column;
		}
	  }

	  maxColumn -= count;
	  if (!(maxColumn >= column)) {
		maxColumn = column;
	  }
	}
  }

  public void G(int row, int count) {
	if (!(row >= this.rows.O())) {
	  for (int removed = 0; removed < count; removed++) {
		if (!(row >= this.rows.O())) {
		  this.rows.T(row);
		} else {
		  break;
		}
	  }
	}

	// The strict test means that deleting at row == maxRow leaves both row bounds unchanged.
	if (!(row >= maxRow)) {
	  if (!(row > minRow)) {
		minRow -= count;
		if (!(minRow >= row)) {
		  minRow = row;
		}
	  }

	  maxRow -= count;
	  if (!(maxRow >= row)) {
		maxRow = row;
	  }
	}
  }

  /**
	 * Sets the enumeration correspondent to the current cell 
	 * in the current range being traversed to absolute first 
	 * position (first column in the first row).
	 */
  public void S() {
	// Without a call to S or V, every range field is 0, so Hy would scan only cell (0,0).
	firstRow = 0;
	firstColumn = 0;
	this.lastRow = A() - 1;
	lastColumn = G() - 1;
	currentRow = firstRow;
	currentColumn = firstColumn;
  }

  /**
	 * Sets the enumeration correspondent to the current cell
	 * in the current range being traversed to an specified range 
	 * position (first column in the first row).
	 * 
	 * @param range the range
	 */
  public void V(WcI range) {
	firstRow = range.H;
	firstColumn = range.J;
	this.lastRow = range.L;
	lastColumn = range.t;
	currentRow = firstRow;
	currentColumn = firstColumn;

  }

    /**
	 * Gets the next non-empty cell in the range traversed.
	 * 
	 * @param rowNo receives the row number of the next non-empty cell in range.
	 * @param colNo receives the column number of the next non-empty cell in range.
	 * @param value receives the value of the next non-empty cell in range.
	 * @return <code>true</code> if there is next cell found in the range,<code>false</code> otherwise.
	 */
  public virtual bool Hy(int[] rowNo, int[] colNo, object[] value) {
	object found = null;

	// Scans row by row from the cursor and stops past lastRow or at rows.O(); gap rows move the
	// cursor to firstColumn of the next row.
	while (currentRow < this.rows.O() && !(currentRow > this.lastRow)) {
	  cup cells = GetRow(currentRow);
	  if (cells == null) {
		currentRow++;
		currentColumn = firstColumn;
		continue;
	  }

	  // Null cells are skipped; the loop leaves currentColumn on the first non-null cell found.
	  for (; currentColumn < cells.O() && !(currentColumn > lastColumn); ++currentColumn) {
		object cell = cells.C(currentColumn);
		if (cell == null) {
		  continue;
		}

		found = cell;
		break;
	  }

	  if (found == null) {
		currentRow++;
		currentColumn = firstColumn;
		continue;
	  }

	  break;
	}

	// Outputs go to slot 0 of each array and are left untouched when nothing is found.
	if (found != null) {
	  value[0] = found;

	  rowNo[0] = currentRow;
	  colNo[0] = currentColumn;

	  // Advancing past the returned cell lets the next call resume there. With cells at (0,1) and
	  // (2,0), successive calls yield (0,1), then (2,0), then false.
	  currentColumn++;
	}

	bool result;

	if (!(found == null)) {
	  result = true;
	} else {
	  result = false;
	}


	return result;
  }

  public string Y() {
	string range;

	// When nothing has been written, the maximums are still -1, so "A1" is returned.
	if (!(maxRow >= 0 && !(maxColumn < 0))) {
	  range = "A1";
	} else {
	  range = WSd.l(minRow, minColumn, maxRow, maxColumn);
	}


	return  range;
  }

  private cup GetRow(int row) {
	cup cells;

	// Indexes at or past rows.O() yield null instead of being passed to rows.C.
	if (!(row >= this.rows.O())) {
	  cells = (cup)this.rows.C(row);
	} else {
	  cells = null;
	}

	return  cells;
  }

  private object GetCell(cup cells, int column) {
	object value;

	if (!(column >= cells.O())) {
	  value = cells.C(column);
	} else {
	  value = null;
	}

	return  value;
  }
}
}
