/*
 * Wraps an in-memory list of rows as a forward and backward cursor over fixed column metadata. The
 * position starts before the first row; El and Eq move it, and the value getters read the row at
 * the current position. GetConvertedValue returns the stored object unchanged when no type is
 * requested or the requested type matches the column's own type. Otherwise it converts the value
 * through the column's converter in bub, and conversion failures are either logged and turned into
 * null or rethrown as Fa.
 */
using System;
using System.Transactions;

using evdefen.util;
using evdefen.util.data2;
using evdefen.util.charset;

namespace ljo230d {
	internal class CDK : CNK {
		private IIP<IIv> rows;
		/// <summary>
		/// -1 means before the first row, so El must advance the cursor before EC, pA or EX read a
		/// row.
		/// </summary>
		private int position = (-1);
		private int size = (-1);
		public CDK(DJ context, uNu[] columns, IIP<IIv> rows)
			: base(context, null) {
			this.l = columns;
			this.rows = rows;
		}
		/// <summary>
		/// Has no columns and no rows, so qO returns 0, El returns false and value reads return
		/// null; only EM reports the given size.
		/// </summary>
		public CDK(DJ context, int size)
			: base(context, null) {
			this.l = new uNu[0];
			this.size = size;
		}
		public void  V() {
			this.K();
		}

		// Getters
		public override int qO() {
			if (rows == null) {
				return 0;
			} else {
				return rows.N();
			}
		}
		/// <summary>
		/// Steps back one row and returns false only when the cursor is already at row 0.
		/// </summary>
		public override bool Eq() {
			if (position == 0) {
				return false;
			} else {
				position--;
				return true;
			}
		}
		/// <summary>
		/// With three rows, successive calls move the position -1→0→1→2, and the next call stops
		/// because 2 equals 3 - 1.
		/// </summary>
		public override bool El() {
			if (rows == null) {
				return false;
			}
			if ((position) == rows.N() - 1) {
				return false;
			} else {
				position++;
				return true;
			}
		}
		/// <summary>
		/// Does not move the cursor; with position 3 only targets 0 to 2 are accepted.
		/// </summary>
		public override bool Ep(int target) {
			bool val = (target >= 0) && (target < position);
			return val;
		}
		/// <summary>
		/// Cleanup runs only while P is false; the rows and position are cleared before the base
		/// class cleanup runs.
		/// </summary>
		public override void Ek() {
			if (!P) {
				position = (-1);
				rows = null;
				base.Ek();
			}
		}
		public override uNu[] EW() {
			return this.l;
		}
		public override object EC(int column) {
			object val = GetConvertedValue(column, -99, -1);
			return val;
		}
		public override object pA(int column, int type) {
			object val = GetConvertedValue(column, type, -1);
			return val;
		}
		public override int EX() {
			if (rows == null) {
				return 0;
			} else {
				return rows.N(position).P();
			}
		}
		public override int EM() {
			return size;
		}
		public override void EE(CNS request) {
		}
		public override int vh() {
			return position;
		}
		public void L(int newSize) {
			size = newSize;
		}

		/// <summary>
		/// Returns null when there are no rows or the stored value is null; any other value is
		/// converted from its string form.
		/// </summary>
		private object GetConvertedValue(int col, int type, int dataLength) {
			if (rows == null) {
				return (object)(null);
			}
			object value = rows.N(position).N(col);
			if (value == null) {
				return (object)(null);
			}
			uNu column = this.l[col];
			if (type == -99 || type == this.l[col].r()) {// either any type or the column's own type
				return (value);
			}
			switch (type) {
				case 7:
				case 8:
				case 15:
					// Types 7, 8 and 15 take their length from the column's z() when the caller
					// passes -1, as both public callers do.
					if (dataLength == -1) {
						dataLength = (int) (column.z());
					}
					break;
				default:
					break;
			}
			try {
				return (bub[col].pG(Convert.ToString(value), type, dataLength));
			} catch (Exception x) {
				String valString = Convert.ToString(value);
				Imm message = new Imm();
				if (buc) {
					message.OG("Error obtaining value for column '" + column.c() + "'. ");
				} else {
					message.OG("Error obtaining value '" + valString + "' for column '" + column.c() + "'. ");
				}
				message.OG("Failed to convert  to datatype: '" + Clo.d(type) + "'. " +
			        "The original datatype of the column is: '" + Clo.d(column.r()) + "'.");
				if (!buc) {
					message.OG(" Original Exception: " + vE.nc(x));
				}
				if (this.s(type)) {
					if (this.R != null) {
						this.R.k(0, lv.S, message.ToString());
					}
					return null;
				}
				if (buc) {
					throw new Fa("ValueResultSet", message.ToString());
				}
				throw new Fa("ValueResultSet", message.ToString(), x);
			}
		}
	}
}
