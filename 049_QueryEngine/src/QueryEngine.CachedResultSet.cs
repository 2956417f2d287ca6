/*
 * Serves an already fetched result from memory, either as rows held in a ValueList of CellBatch
 * or, through the second constructor, as an affected-row count alone. The position field is the
 * cursor. It starts at -1, and MoveNext, MovePrevious and SeekRow keep it inside the cached rows.
 * GetValue and GetScaledValue read the cell at that position through ReadValue. ReadValue returns
 * raw cells unless another type is requested; it then parses the cell's text with the base class's
 * column readers, which Reset creates.
 */
using System;

namespace QueryEngine {
	internal sealed class CachedResultSet : DataReaderBase {
		/// <summary>
		/// rowCount stays -1 here, so GetAffectedRows reports -1 until SetRowCount is called.
		/// </summary>
		public CachedResultSet(IConnectionSettings settings, ColumnMetadata[] columns, ValueList<CellBatch> rows) : base(settings, null) {
			Columns = columns;
			this.rows = rows;
		}

		/// <summary>
		/// Count-only form: rows stays null, so moves return false and reads return null.
		/// </summary>
		public CachedResultSet(IConnectionSettings settings, int rowCount) : base(settings, null) {
			Columns = new ColumnMetadata[0];
			this.rowCount = rowCount;
		}

		public void Reset() {
			CreateColumnReaders();
		}

		/// <summary>
		/// Returns the number of cached rows, not the cursor; GetPosition2 returns the cursor.
		/// </summary>
		public override int GetPosition() {
			int count;
			if (rows == null) {
				count = 0;
			} else {
				count = rows.GetCount();
			}

			return count;
		}

		public override bool MovePrevious() {
			bool moved;
			// Stops at position 0 or below it.
			if (position <= 0) {
				moved = false;
			} else {
				position--;
				moved = true;
			}

			return moved;
		}

		public override bool MoveNext() {
			bool moved;
			// Example: with 3 rows the cursor goes -1, 0, 1, 2. The next call sees position == 2
			// == count - 1 and returns false. With 0 rows, -1 already equals count - 1.
			if (rows == null) {
				moved = false;
			} else if (position == rows.GetCount() - 1) {
				moved = false;
			} else {
				position++;
				moved = true;
			}

			return moved;
		}

		public override bool SeekRow(int row) {
			// Rows within the cached rows count as valid, and the cursor moves to the row.
			bool valid = rows != null && row >= 0 && row < rows.GetCount();
			if (valid) {
				position = row;
			}
			return valid;
		}

		public override void Dispose() {
			// Clearing rows here makes later reads return null.
			if (!IsDisposed) {
				position = -1;
				rows = null;
				base.Dispose();
			}
		}

		public override ColumnMetadata[] GetColumns() {
			ColumnMetadata[] columns = Columns;
			return columns;
		}

		public override object GetValue(int columnIndex) {
			// -99 means no conversion, so the raw cell comes back.
			object value = ReadValue(columnIndex, -99, -1);
			return value;
		}

		public override object GetScaledValue(int columnIndex, int conversionType) {
			object value = ReadValue(columnIndex, conversionType, -1);
			return value;
		}

		public override int GetColumnCount() {
			// Uses the column metadata, so no current row is needed; none is left after Dispose.
			int count = Columns != null ? Columns.Length : 0;
			return count;
		}

		public override int GetAffectedRows() {
			int count = rowCount;
			return count;
		}

		public override void SetWarnings(IStateSink sink) {
		}

		#region Utility Methods

		/// <summary>
		/// Returns the current row number
		/// </summary>
		public override int GetPosition2() {
			int row = position;
			return row;
		}

		/// <summary>
		/// Sets the row count.
		/// </summary>
		/// <param name="count"></param>
		public void SetRowCount(int count) {
			rowCount = count;
		}

		private object ReadValue(int columnIndex, int conversionType, int scale) {
			object result;
			if (rows == null) {
				result = null;
			} else {
				object raw = rows.Get(position).GetCell(columnIndex);
				if (raw == null) {
					result = raw;
				} else {
					ColumnMetadata column = Columns[columnIndex];
					// The raw value is kept when no conversion is asked for or when the requested
					// type equals the column's GetPrecision value.
					if (conversionType == -99 || conversionType == Columns[columnIndex].GetPrecision()) {
						result = raw;
					} else {
						switch (conversionType) {
						case 7:
						case 8:
						case 15:
							// Only these three types fill an unset scale, taking it from the
							// column's GetStoreIndex.
							if (scale == -1) {
								scale = column.GetStoreIndex();
							}

							break;
						}

						try {
							result = ColumnReaders[columnIndex].Parse(System.Convert.ToString(raw), conversionType, scale);
						} catch (Exception ex) {
							string text = System.Convert.ToString(raw);
							TextBuilder message = new TextBuilder();
							// HideCustomerData keeps the raw value and the inner exception text
							// out of the message, and leaves the inner exception off the thrown
							// one.
							if (HideCustomerData) {
								message.Append("Error obtaining value for column '" + column.GetDisplayName() + "'. ");
							} else {
								message.Append(string.Concat(new string[] { "Error obtaining value '", text, "' for column '", column.GetDisplayName(), "'. " }));
							}

							message.Append(string.Concat(new string[] { "Failed to convert  to datatype: '", SchemaHelper.GetTypeName(conversionType), "'. The original datatype of the column is: '", SchemaHelper.GetTypeName(column.GetPrecision()), "'." }));
							if (!HideCustomerData) {
								message.Append(" Original Exception: " + StringUtil.GetExceptionText(ex));
							}

							// Ignored types are logged when ErrorLog exists and yield null; all
							// other types throw.
							if (IsIgnoredType(conversionType)) {
								if (ErrorLog != null) {
									ErrorLog.Log(0, "", message.ToString());
								}

								result = null;
							} else if (HideCustomerData) {
								throw new SinkException("ValueResultSet", message.ToString());
							} else {
								throw new SinkException("ValueResultSet", message.ToString(), ex);
							}
						}
					}
				}
			}

			return result;
		}

		#endregion

		private ValueList<CellBatch> rows;
		private int position = -1;
		private int rowCount = -1;
	}
}
