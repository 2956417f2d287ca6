/*
 * Holds a whole result in memory: either rows of JSON arrays with their column metadata, or only
 * an affected-row count for statements that return no rows. A cursor index starts at -1, before
 * the first row, and MoveNext and MovePrevious move it. GetValue and GetValueAs read the row under
 * the cursor through ConvertValue, which converts a cell only when a different target type is
 * asked for. Close drops the rows, and value reads after that return null.
 */
using System;

namespace QueryEngine {
	internal class CachedResultSet : ReadableResultSet {
		/// <summary>
		/// Null for the affected-rows constructor; RowCount, MoveNext and ConvertValue each treat
		/// null as having no rows.
		/// </summary>
		private JsonColumnList<JsonArray> rows;
		/// <summary>
		/// -1 means before the first row, and the first successful MoveNext moves it to 0.
		/// </summary>
		private int position = -1;
		/// <summary>
		/// Stays -1 for row-returning results unless SetAffectedRows changes it.
		/// </summary>
		private int affectedRows = -1;

		public CachedResultSet(ISessionContext context, IColumnInfo[] columns, JsonColumnList<JsonArray> rows) : base(context, null) {
			this.columnInfos = columns;
			this.rows = rows;
		}

		/// <summary>
		/// No-rows result: the column metadata is empty and rows stays null, so RowCount is 0 and
		/// MoveNext returns false.
		/// </summary>
		public CachedResultSet(ISessionContext context, int affectedRows) : base(context, null) {
			this.columnInfos = new IColumnInfo[0];
			this.affectedRows = affectedRows;
		}

		public void Reset() {
			this.ResetCursor();
		}

		public override int RowCount() {
			int result;
			bool hasRows = !(this.rows == null);
			if (!hasRows) {
				result = 0;
			} else {
				result = this.rows.Size();
			}

			return result;
		}

		/// <summary>
		/// Stops at row 0 or below it.
		/// </summary>
		public override bool MovePrevious() {
			bool result;
			bool canMove = !(this.position <= 0);
			if (!canMove) {
				result = false;
			} else {
				this.position--;
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Stops at the last index. With 3 rows the cursor goes -1, 0, 1, 2, and the fourth call
		/// returns false without moving. With 0 rows, position -1 equals Size()-1, so the first
		/// call already returns false.
		/// </summary>
		public override bool MoveNext() {
			bool result;
			bool canMove = !(this.rows == null);
			if (!canMove) {
				result = false;
			} else {
				canMove = !(this.position == this.rows.Size() - 1);
				if (!canMove) {
					result = false;
				} else {
					this.position++;
					result = true;
				}
			}

			return result;
		}

		public override bool IsValidRow(int row) {
			bool result = row >= 0 && row < this.position;
			return result;
		}

		public override void Close() {
			// Guarded by the base closed flag, so a repeat call does nothing; clearing rows makes
			// later value reads return null.
			bool alreadyClosed = base.closed;
			if (!alreadyClosed) {
				this.position = -1;
				this.rows = null;
				base.Close();
			}
		}

		public override IColumnInfo[] GetColumns() {
			IColumnInfo[] result = this.columnInfos;
			return result;
		}

		public override object GetValue(int column) {
			// -99 asks for the stored value with no conversion; a scale of -1 lets ConvertValue
			// take the scale from column metadata when it needs one.
			object result = this.ConvertValue(column, -99, -1);
			return result;
		}

		public override object GetValueAs(int column, int dataType) {
			object result = this.ConvertValue(column, dataType, -1);
			return result;
		}

		public override int GetCurrentColumnCount() {
			// Uses the column metadata, so no current row is needed.
			int result = this.columnInfos != null ? this.columnInfos.Length : 0;
			return result;
		}

		public override int GetAffectedRows() {
			int result = this.affectedRows;
			return result;
		}

		public override void Bind(IVisitor2 visitor) {
		}

		public override int GetPosition() {
			int result = this.position;
			return result;
		}

		public void SetAffectedRows(int count) {
			this.affectedRows = count;
		}

		/// <summary>
		/// Reads the cell at the cursor row, so the cursor must be on a row. Returns null when
		/// there are no rows, and returns the raw value when it is null, when dataType is -99, or
		/// when dataType equals the column's own type.
		/// </summary>
		private object ConvertValue(int column, int dataType, int scale) {
			object raw;
			IColumnInfo info;
			string text;
			SqlBuilder message;
			object result;
			bool check = !(this.rows == null);
			if (!check) {
				result = null;
			} else {
				raw = this.rows.GetItem(this.position).GetItem(column);
				check = !(raw == null);
				if (!check) {
					result = raw;
				} else {
					info = base.columnInfos[column];
					check = dataType != -99 && !(dataType == base.columnInfos[column].GetDataType());
					if (!check) {
						result = raw;
					} else {
						int type = dataType;
						// For type codes 7, 8 and 15, a scale of -1 is replaced by the column's
						// scale before parsing; other codes pass scale unchanged.
						switch (type) {
							case 7:
							case 8:
							case 15:
								check = !(scale == -1);
								if (!check) {
									scale = info.GetScale();
								}

								break;
						}

						try {
							// Each conversion goes through the string form of the raw value and
							// that column's converter.
							result = base.converters[column].ParseValue(System.Convert.ToString(raw), dataType, scale);
						} catch (Exception ex) {
							text = System.Convert.ToString(raw);
							message = new SqlBuilder();
							// When details are hidden, the message leaves out the failing value
							// and the original exception text.
							check = !base.hideErrorDetails;
							if (!check) {
								message.Append("Error obtaining value for column '" + info.GetName() + "'. ");
							} else {
								SqlBuilder first = message;
								string[] array = new string[5];
								array[0] = "Error obtaining value '";
								array[1] = text;
								array[2] = "' for column '";
								array[3] = info.GetName();
								array[4] = "'. ";
								first.Append(string.Concat(array));
							}

							SqlBuilder second = message;
							string[] array2 = new string[5];
							array2[0] = "Failed to convert  to datatype: '";
							array2[1] = MetaHelper.GetTypeName(dataType);
							array2[2] = "'. The original datatype of the column is: '";
							array2[3] = MetaHelper.GetTypeName(info.GetDataType());
							array2[4] = "'.";
							second.Append(string.Concat(array2));
							check = base.hideErrorDetails;
							if (!check) {
								message.Append(" Original Exception: " + StringUtil.GetExceptionMessage(ex));
							}

							// If the base suppresses errors for this type, the message is logged
							// when a logger exists and the cell reads as null. Otherwise a
							// CdcException is thrown, and it carries the inner exception only when
							// details are shown.
							check = !base.SuppressesConversionErrors(dataType);
							if (!check) {
								check = base.logger != null;
								if (check) {
									base.logger.Log(0, "", message.ToString());
								}

								result = null;
							} else {
								check = !base.hideErrorDetails;
								if (!check) {
									throw new CdcException("ValueResultSet", message.ToString());
								}

								throw new CdcException("ValueResultSet", message.ToString(), ex);
							}
						}
					}
				}
			}

			return result;
		}
	}
}
