/*
 * Buffers one result set at a time between a producer and a reader. u queues rows, r and x install
 * or stage column descriptions, e marks completion and c marks suspension. JP and yE consume rows,
 * and TT converts cell values. Every change to this shared state locks the rows queue. Y starts a
 * run by draining the previous one through D, then builds the query through the subclass hook yU.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using frp200W;
namespace frp200W  {
	abstract class JlU : TE, TV {
		private JlU.dH columns;
		private short[] binaryMask;
		private JlU.dH pendingColumns;
		private short[] pendingMask;
		private Jlo activeQuery;
		private JxR connection;
		private object[] currentRow;
		private bool completed;
		private bool suspended;
		private Jcx preparedQuery;
		private int lastRowCount;
		private int affectedRows;
		private bool cancelRequested;
		protected internal abstract Jcx yU(JcE kind, bool option, Jcx prepared);
		protected internal abstract Jcx Uf();
		protected internal abstract void UZ();
		protected internal abstract int OP(string[] tokens, string error);
		protected internal abstract int Rq();
		protected internal abstract void Uq(long[] values);
		protected internal abstract int[] Ri();
		protected internal abstract string RT();
		protected internal JlU(JxR connection) {
			this.connection = connection;
		}
		/// <summary>
		/// Drops the leading and trailing characters that are not digits, signs, commas or dots,
		/// and passes the bounds to PHE.Y. For "$12.50 USD", start is 1 and the backward scan stops
		/// at index 5, so end is 6. Index 0 is never tested from the back, and empty text gives end
		/// 0.
		/// </summary>
		private static string TrimToNumber(string text) {
			int start = 0;
			bool searching = true;
			while (searching && start < text.Length) {
				switch (text[start]) {
				case '+':
				case ',':
				case '-':
				case '.':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
				searching = false;
				break;
				default:
				start++;
				break;
				}
			}
			int last = text.Length - 1;
			searching = true;
			while (searching && last > 0) {
				switch (text[last]) {
				case '+':
				case ',':
				case '-':
				case '.':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
				searching = false;
				break;
				default:
				last--;
				break;
				}
			}
			int end = last + 1;
			string result = PHE.Y(text, start, end);
			return result;
		}
		private static byte[] ParseHex(string text) {
			// After an optional \x prefix, each pair of hex digits becomes one byte, so "0aff"
			// gives 0x0A and 0xFF.
			string hex = text.StartsWith("\\x") ? PHE.j(text, 2) : text;
			int length = hex.Length;
			byte[] bytes = new byte[length / 2];
			for (int index = 0; index < length; index += 2) {
				bytes[index / 2] = Convert.ToByte(hex.Substring(index, 2), 16);
			}
			return bytes;
		}
		/// <summary>
		/// Text with " BC" after its first character becomes lo(0L). Other text goes to the
		/// connection's converter with code 6 and the column scale.
		/// </summary>
		private lo ParseTimestamp(string text, int scale, UHS column) {
			int era = text.IndexOf(" BC");
			lo result;
			bool beforeChrist = era > 0;
			if (beforeChrist) {
				result = new lo(0L);
			}  else {
				result = (lo) this.connection.D().L(text, 6, scale);
			}
			return result;
		}
		private object ParseDate(string text) {
			lo date;
			object result;
			// Used when JPV.i is set: text starting with "-" or "0000" becomes lo(0L).
			bool valid = !text.StartsWith("-") && !text.StartsWith("0000");
			if (!valid) {
				result = new lo(0L);
			}  else {
				date = (lo) this.connection.D().L(text, 5, 0);
				result = date;
			}
			return result;
		}
		private object ParseBcDate(string text) {
			lo date;
			object result;
			bool valid = !text.EndsWith("BC");
			if (!valid) {
				result = new lo(0L);
			}  else {
				date = (lo) this.connection.D().L(text, 5, 0);
				result = date;
			}
			return result;
		}
		/// <summary>
		/// Never calls Monitor.Wait; it only rechecks. A queued row gives Ib(true) and a completed
		/// run gives Ib(false). A suspended run is resumed once by clearing the flag and calling Ry
		/// under the lock. The queue is then rechecked, again after re-locking, before Ib(false) is
		/// returned.
		/// </summary>
		private bool WaitForRow() {
			bool locked = false;
			try {
				Monitor.Enter(this.rows, ref locked);
				if (this.rows.Count > 0) {
					return this.connection.Ib(true);
				}
				if (this.completed) {
					return this.connection.Ib(false);
				}
				if (this.suspended) {
					this.suspended = false;
					if (this.activeQuery != null) {
						this.activeQuery.Ry();
					}
				}
				if (this.rows.Count > 0) {
					return this.connection.Ib(true);
				}
			} finally {
				if (locked) {
					Monitor.Exit(this.rows);
				}
			}
			bool relocked = false;
			try {
				Monitor.Enter(this.rows, ref relocked);
				if (this.rows.Count > 0) {
					return this.connection.Ib(true);
				}
			} finally {
				if (relocked) {
					Monitor.Exit(this.rows);
				}
			}
			return this.connection.Ib(false);
		}
		/// <summary>
		/// Caches the result of Uf until D clears it. A null result leaves the field null, so Uf
		/// runs again on the next call.
		/// </summary>
		internal void t() {
			bool exists = this.preparedQuery != null;
			if (!exists) {
				Jcx prepared = this.Uf();
				bool created = prepared != null;
				if (created) {
					Jcd.I(prepared);
				}
				this.preparedQuery = prepared;
			}
		}
		/// <summary>
		/// D(false) drains the earlier run before completed is reset. The new active query comes
		/// from yU with kind 10 and the cached prepared query.
		/// </summary>
		internal void Y(bool option) {
			this.D(false);
			this.completed = false;
			this.t();
			this.activeQuery = Jcd.I(this.yU((JcE) 10, option, this.preparedQuery));
		}
		protected internal JxR u() {
			JxR result = this.connection;
			return result;
		}
		public void Q() {
			this.UZ();
		}
		/// <summary>
		/// Under the lock, this reopens the run, installs the staged pair and empties the stage
		/// through x(null, null). A null description always takes the staging branch. Returns false
		/// when nothing was staged.
		/// </summary>
		public bool Jk() {
			bool result;
			bool hasPending = this.pendingColumns != null;
			if (!hasPending) {
				result = false;
			}  else {
				bool locked = false;
				try {
					Monitor.Enter(this.rows, ref locked);
					this.completed = false;
					this.r(this.pendingColumns, this.pendingMask);
					this.x((JlU.dH) null, (short[]) null);
				} finally {
					if (locked) {
						Monitor.Exit(this.rows);
					}
				}
				result = true;
			}
			return result;
		}
		public bool JE() {
			bool result = false;
			return result;
		}
		public bool JJ() {
			bool result = false;
			return result;
		}
		/// <summary>
		/// On success the dequeued row becomes currentRow; otherwise currentRow is nulled, so TT
		/// returns null.
		/// </summary>
		public bool JP() {
			bool available = this.WaitForRow();
			bool result;
			if (!available) {
				this.currentRow = null;
				result = false;
			}  else {
				bool locked = false;
				try {
					Monitor.Enter(this.rows, ref locked);
					this.currentRow = this.rows.Dequeue();
					result = true;
				} finally {
					if (locked) {
						Monitor.Exit(this.rows);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Mode -1 re-executes through Y, passing a flag read from the active query chain, or false
		/// when no query is active. The final check does not consume a row.
		/// </summary>
		public bool yE(int mode) {
			bool restart = mode == -1;
			if (restart) {
				bool option = this.activeQuery != null && this.activeQuery.RJ().RO().RM();
				this.Y(option);
			}
			bool result = this.WaitForRow();
			return result;
		}
		public void Jh() {
			this.D(false);
			this.Q();
			this.currentRow = null;
			this.rows.Clear();
		}
		public virtual UHS[] Jl() {
			UHS[] result = this.columns != null ? this.columns.a() : null;
			return result;
		}
		public object K(int index) {
			object result = index >= 0 && index < this.JO() ? this.currentRow[index] : null;
			return result;
		}
		public object yC(int index) {
			object result = index >= 0 && index < this.JO() ? this.TT(index, this.Jl()[index].F()) : null;
			return result;
		}
		/// <summary>
		/// Null row, bad index or null cell give null. Type -99 returns the raw value, and so does
		/// a requested type equal to the column's type when its mask entry is nonzero.
		/// </summary>
		public object TT(int index, int type) {
			bool valid = this.currentRow != null && index >= 0 && index < this.JO();
			if (!valid) {
				return null;
			}
			object value = this.currentRow[index];
			if (value == null) {
				return value;
			}
			if (type == -99) {
				return value;
			}
			UHS[] all = this.Jl();
			UHS column = all[index];
			if (type == column.F()) {
				short[] mask = this.x();
				bool binary = index >= 0 && index < mask.Length && mask[index] != 0;
				if (binary) {
					return value;
				}
			}
			// For type 16 on a type-16 column, strings from columns whose native type is bpchar or
			// character pass through bV.lb.
			if (type == 16 && column.F() == 16) {
				if (value is string) {
					string nativeType = column.OG("native type");
					bool padded = nativeType != null && (nativeType.Equals("bpchar") || nativeType.Equals("character"));
					if (padded) {
						object trimmed = bV.lb((string) value);
						return trimmed;
					}
				}
				return value;
			}
			int scale = column.Ow();
			// All other values become text through the connection's format provider and are then
			// routed by the column's Jbo category.
			string text = Convert.ToString(value, this.connection.r().L());
			if (text == null) {
				return null;
			}
			if (Jbo.V(column)) {
				// When the scale equals Qb.K(7), the digits after the dot set it instead: "3.1400"
				// gives 4.
				if (scale == Qb.K(7)) {
					int dot = text.IndexOf('.');
					if (dot >= 0) {
						scale = text.Length - dot - 1;
					}
				}
			}  else {
				if (Jbo.g(column)) {
					// Type 1 receives the bytes; other types convert the connection's Dj rendering
					// of them.
					byte[] bytes = ParseHex(text);
					if (type == 1) {
						return bytes;
					}
					text = this.connection.D().Dj(bytes);
				}  else {
					if (Jbo.H(column)) {
						return text;
					}
					if (Jbo.K(column)) {
						text = TrimToNumber(text);
					}  else {
						if (Jbo.r(column)) {
							object timestamp = this.ParseTimestamp(text, scale, column);
							return timestamp;
						}
						if (Jbo.s(column)) {
							object date = JPV.i ? this.ParseDate(text) : this.ParseBcDate(text);
							return date;
						}
						if (Jbo.n(column)) {
							object converted = Jbo.Y(text);
							return converted;
						}
					}
				}
			}
			// Every branch that has not returned ends here, with the requested type and the
			// possibly adjusted scale.
			object result = this.connection.D().L(text, type, scale);
			return result;
		}
		public int JO() {
			int count = this.columns == null ? 0 : this.columns.r();
			return count;
		}
		public int Jd() {
			int result = this.affectedRows;
			return result;
		}
		public void yM(EZ value) {
		}
		/// <summary>
		/// Logs only when Jcd.h is set and a mask is given; mask {0, 1} prints as "0, 1" after the
		/// result set number.
		/// </summary>
		public void g(short[] mask, string prefix) {
			bool skip = !Jcd.h || mask == null;
			if (!skip) {
				PHR builder = new PHR(prefix).vR("ResultSet #").vR((object) this.resultSetId).vR(", binary row buffer mask: ");
				for (int index = 0; index < mask.Length; index++) {
					if (index > 0) {
						builder.vR(", ");
					}
					builder.vR((object) mask[index]);
				}
				Jcd.a(6, this.connection, builder.ToString());
			}
		}
		public virtual void r(JlU.dH columns, short[] mask) {
			this.columns = columns;
			this.binaryMask = mask;
			this.g(mask, "");
		}
		/// <summary>
		/// A non-null description that arrives while the current one is a dp replaces it at once
		/// and returns false. Anything else is staged for Jk and returns true.
		/// </summary>
		public bool x(JlU.dH columns, short[] mask) {
			bool replace = columns != null && this.columns is JlU.dp;
			bool result;
			if (!replace) {
				this.g(mask, "(next) ");
				this.pendingColumns = columns;
				this.pendingMask = mask;
				result = true;
			}  else {
				this.r(columns, mask);
				this.x((JlU.dH) null, (short[]) null);
				result = false;
			}
			return result;
		}
		public short[] x() {
			short[] mask = this.binaryMask;
			return mask;
		}
		/// <summary>
		/// A row whose length differs from the current column count is reported through t with code
		/// 4 and dropped. Columns must be installed before rows arrive.
		/// </summary>
		public void u(object[] row) {
			bool locked = false;
			try {
				Monitor.Enter(this.rows, ref locked);
				bool mismatch = this.columns.r() != row.Length;
				if (mismatch) {
					this.connection.t("Accepted row size is different", 4);
					return;
				}
				this.rows.Enqueue(row);
				Jcd.Y(this.rows);
			} finally {
				if (locked) {
					Monitor.Exit(this.rows);
				}
			}
		}
		/// <summary>
		/// Runs once; later calls return at the first check. completed is set before OP, and Jcd.Y
		/// runs in a finally block even if OP throws. An interruption is logged only when no cancel
		/// was requested.
		/// </summary>
		public void e(string status, string error, bool interrupted) {
			if (this.completed) {
				return;
			}
			bool locked = false;
			try {
				Monitor.Enter(this.rows, ref locked);
				this.completed = true;
				try {
					this.affectedRows = this.OP(bV.Kz(status, ' '), error);
				} finally {
					Jcd.Y(this.rows);
				}
			} finally {
				if (locked) {
					Monitor.Exit(this.rows);
				}
			}
			if (interrupted) {
				if (!this.cancelRequested) {
					Jcd.a(6, this.connection, "Unexpected query interruption !!!");
				}
				this.cancelRequested = false;
			}
		}
		public void F(long[] values) {
			this.Uq(values);
		}
		public int[] j() {
			int[] result = this.Ri();
			return result;
		}
		/// <summary>
		/// Records Rq's count and sets suspended once; WaitForRow later clears the flag and resumes
		/// the run through Ry.
		/// </summary>
		public void c() {
			if (this.suspended) {
				return;
			}
			bool locked = false;
			try {
				Monitor.Enter(this.rows, ref locked);
				this.affectedRows = this.Rq();
				this.suspended = true;
			} finally {
				if (locked) {
					Monitor.Exit(this.rows);
				}
			}
		}
		/// <summary>
		/// Returns at once when be().D() is false or no query is active, and cancel counts only for
		/// JlP instances. Without cancel, the method returns unless JP gets a row. A completed run
		/// only has its queue counted and cleared. These early returns keep activeQuery and
		/// preparedQuery.
		/// </summary>
		public void D(bool cancel) {
			this.cancelRequested = false;
			bool open = this.connection.be().D();
			if (!open) {
				return;
			}
			if (this.activeQuery == null) {
				return;
			}
			int discarded = 0;
			try {
				try {
					cancel = cancel && this is JlP;
					bool proceed = cancel || this.JP();
					if (!proceed) {
						return;
					}
					bool locked = false;
					try {
						Monitor.Enter(this.rows, ref locked);
						if (this.completed) {
							discarded = this.rows.Count;
							this.rows.Clear();
							return;
						}
					} finally {
						if (locked) {
							Monitor.Exit(this.rows);
						}
					}
					// For an unfinished run, a cancel goes through the connection, and queued rows
					// are dropped. Rows are then read until suspension, and Uy(false) is called.
					// Remaining rows are drained before both queries are cleared.
					bool sendCancel = cancel || this.connection.Ue();
					if (sendCancel) {
						Jcd.x(2, this.connection, "Canceling query: {0}",
							new object[] {this is JlP ? (object) ((JlP) this).Q() : null});
						bool cancelLocked = false;
						try {
							Monitor.Enter(this.rows, ref cancelLocked);
							if (!this.completed) {
								this.connection.c(this.activeQuery.RJ());
								this.cancelRequested = true;
							}
							discarded = this.rows.Count;
							this.rows.Clear();
						} finally {
							if (cancelLocked) {
								Monitor.Exit(this.rows);
							}
						}
						while (this.connection.be().D() && this.JP() && !this.suspended) {
							discarded++;
						}
						this.activeQuery.RJ().Uy(false);
						if (Jcd.h) {
							Jcd.a(6, this.connection, "Sync cancel query.");
						}
					}
					while (this.connection.be().D() && this.JP()) {
						discarded++;
					}
					this.preparedQuery = null;
					this.activeQuery = null;
				} catch (Exception ex) {
					Jcd.x(2, this.connection, "Cleaning error: {0}", new object[] {ex.Message});
				}
			} finally {
				// The discarded count is logged on every path, including early returns and caught
				// errors.
				Jcd.x(2, this.connection, "{0} fetched rows discarded.", new object[] {discarded});
			}
		}
		public void H(string[] values) {
		}
		/// <summary>
		/// Reads the count without the lock; counts of 3 and then 3 give false.
		/// </summary>
		public bool w() {
			int count = this.rows.Count;
			bool changed = count != this.lastRowCount;
			this.lastRowCount = count;
			bool result = changed;
			return result;
		}
		public static JlU.dH p(UHS[] columns, bool pseudo) {
			JlU.dH result = pseudo ? new JlU.dp(columns) : new JlU.dH(columns);
			return result;
		}
		private readonly Queue<object[]> rows = new Queue<object[]>();
		/// <summary>
		/// Each instance takes the next number from a static counter; g uses it only in log lines.
		/// </summary>
		private int resultSetId = resultSetCounter++;
		private static int resultSetCounter = 0;
		static PHb eraDateFormat = new PHb("yyyy-MM-dd GG");
		static PHb dateFormat = new PHb("yyyy-MM-dd");
		public class dH {
			private UHS[] columns;
			internal dH(UHS[] columns) {
				this.columns = columns;
			}
			public UHS[] a() {
				UHS[] result = this.columns;
				return result;
			}
			public int r() {
				int count = this.columns == null ? 0 : this.columns.Length;
				return count;
			}
		}
		public sealed class dp : JlU.dH {
			internal dp(UHS[] columns) : base(columns) {
			}
		}
	}
}
