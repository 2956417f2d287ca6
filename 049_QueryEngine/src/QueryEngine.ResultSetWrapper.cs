/*
 * Presents a list of result sets as one continuous cursor. resultSetIndex names the set being
 * read, starting at 0. rowIndex counts rows across all sets and stays -1 until a move succeeds.
 * MoveNext and MovePrevious fall through to the next or previous set when the current one is
 * exhausted. Reads, columns, fetch size and row count go to the current set.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine {
	/// <summary>
	///     This class combines results from multiple result sets. It delegates all operations
	///     to appropriate result sets.
	/// </summary>
	internal class ResultSetWrapper : DbConnection2 {
		/// <summary>
		///     Gets the next result set, which can be null when no more is available.
		/// </summary>
		/// <returns></returns>
		private DbConnection2 NextResultSet() {
			DbConnection2 next;
			// The index advances only when another set exists, so at the last set it stays put and
			// null is returned.
			if (resultSetIndex + 1 < resultSets.GetCount()) {
				resultSetIndex++;
				next = resultSets.Get(resultSetIndex);
			} else {
				next = null;
			}

			return next;
		}

		/// <summary>
		///     Gets the previous result set, which can be null when no more is available.
		/// </summary>
		/// <returns></returns>
		private DbConnection2 PreviousResultSet() {
			DbConnection2 previous;
			// At the first set the index stays 0 and null is returned.
			if (resultSetIndex - 1 >= 0) {
				resultSetIndex--;
				previous = resultSets.Get(resultSetIndex);
			} else {
				previous = null;
			}

			return previous;
		}

		public bool MovePrevious() {
			bool moved;
			try {
				moved = resultSets.Get(resultSetIndex).MovePrevious();
				// Steps back through earlier sets until one moves; rowIndex drops only on success.
				while (!moved) {
					DbConnection2 previous = PreviousResultSet();
					if (previous == null) {
						break;
					}

					moved = previous.MovePrevious();
				}

				if (moved) {
					rowIndex--;
				}
			} catch (Exception ex) {
				throw new SinkException("MultipleResultSet", ExceptionFormatter.Format(ex));
			}

			return moved;
		}

		public bool MoveNext() {
			bool moved;
			try {
				// With no sets this is false, NextResultSet returns null, and the loop ends.
				// Example: with sets of 2 and 1 rows, rowIndex goes to 0 and then 1. The next call
				// finds the first set exhausted, moves the second set, and rowIndex becomes 2. A
				// further call returns false and leaves resultSetIndex at 1.
				moved = resultSets.GetCount() > 0 && resultSets.Get(resultSetIndex).MoveNext();
				while (!moved) {
					DbConnection2 next = NextResultSet();
					if (next == null) {
						break;
					}

					moved = next.MoveNext();
				}

				if (moved) {
					rowIndex++;
				}
			} catch (Exception ex) {
				throw new SinkException("MultipleResultSet", ExceptionFormatter.Format(ex));
			}

			return moved;
		}

		public bool SeekRow(int row) {
			bool moved;
			try {
				// Only the current set is asked, with row passed unchanged, and rowIndex takes
				// that value directly.
				moved = resultSets.Get(resultSetIndex).SeekRow(row);
				if (moved) {
					rowIndex = row;
				}
			} catch (Exception ex) {
				throw new SinkException("WrapperResultSet", ExceptionFormatter.Format(ex));
			}

			return moved;
		}

		public void Close() {
			try {
				// The first exception ends the loop, so sets after it are not closed before the
				// error is rethrown.
				foreach (DbConnection2 resultSet in resultSets) {
					resultSet.Close();
				}
			} catch (Exception ex) {
				throw new SinkException("WrapperResultSet", ExceptionFormatter.Format(ex));
			}
		}

		public ColumnMetadata[] GetColumns() {
			ColumnMetadata[] columns;
			try {
				if (resultSets.GetCount() > 0) {
					columns = resultSets.Get(resultSetIndex).GetColumns();
				} else {
					// With no sets, an empty array is returned instead of indexing the list.
					columns = new ExtendedDescriptor[0];
				}
			} catch (Exception ex) {
				throw new SinkException("WrapperResultSet", ExceptionFormatter.Format(ex));
			}

			return columns;
		}

		public object GetValue(int columnIndex) {
			object value;
			// rowIndex is -1 until MoveNext or SeekRow succeeds, so reading before that is
			// rejected.
			if (rowIndex == -1) {
				throw new SinkException("WrapperResultSet", ErrorFactory.Format("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}

			try {
				value = resultSets.Get(resultSetIndex).GetValue(columnIndex);
			} catch (Exception ex) {
				throw new SinkException("WrapperResultSet", ExceptionFormatter.Format(ex));
			}

			return value;
		}

		public object GetScaledValue(int columnIndex, int conversionType) {
			object value;
			if (rowIndex == -1) {
				throw new SinkException("WrapperResultSet", ErrorFactory.Format("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}

			try {
				value = resultSets.Get(resultSetIndex).GetScaledValue(columnIndex, conversionType);
			} catch (Exception ex) {
				throw new SinkException("WrapperResultSet", ExceptionFormatter.Format(ex));
			}

			return value;
		}

		public int GetFetchSize() {
			// Not wrapped in SinkException; it reports only the current set.
			int size = resultSets.Get(resultSetIndex).GetFetchSize();
			return size;
		}

		public int GetRowCount() {
			int count = resultSets.Get(resultSetIndex).GetRowCount();
			return count;
		}

		public void SetWarnings(IStateSink sink) {
		}

		/// <summary>
		///     List of result sets.
		/// </summary>
		private ValueList<DbConnection2> resultSets = new ValueList<DbConnection2>();

		/// <summary>
		///     Row index in the result set.
		/// </summary>
		private int rowIndex = -1;

		/// <summary>
		///     Result set index in the list.
		/// </summary>
		private int resultSetIndex = 0;
	}
}
