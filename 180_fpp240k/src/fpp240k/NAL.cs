/*
 * Holds the state of one result stream on a connection: column metadata (JF), a per-column buffer
 * mask, a queue of rows, and flags for completion, suspension and cancellation. A producer adds
 * rows with W(object[]) and signals the end with B. Consumers read through vr or ra, which wait in
 * WaitForRow and take rows from the queue while holding a lock on that queue. sa converts a raw
 * cell into a requested type code according to the column's kind. S runs a statement: it first
 * cleans up any earlier query with d, then drives the abstract hooks that subclasses implement.
 * Metadata for a following result is kept aside until hj promotes it.
 */
using System;
using System.Collections.Generic;

namespace fpp240k
{
	internal abstract class NAL : Xc, cv
	{
		/// <summary>
		/// Per-result column metadata. The constructor classifies each column into a JI kind once
		/// and records a scale marker for it. With a null column array, kinds and scales stay null
		/// and y() returns 0.
		/// </summary>
		public class JF
		{
			public enum JI
			{
				Numeric = 0,
				Money = 1,
				Binary = 2,
				Uuid = 3,
				Timestamp = 4,
				Date = 5,
				Bytes = 6,
				Other = 7
			}

			private eeA[] columns;

			private readonly JI[] kinds;

			private readonly int[] scales;

			internal JF(eeA[] columns)
			{
				this.columns = columns;
				if (columns == null)
				{
					return;
				}
				this.kinds = new JI[columns.Length];
				this.scales = new int[columns.Length];
				// The first HKL test that matches wins, so a column that passes several tests gets
				// the earliest kind in this chain.
				for (int i = 0; i < columns.Length; i++)
				{
					eeA column = columns[i];
					if (HKL.V(column))
					{
						this.kinds[i] = JI.Numeric;
					}
					else if (HKL.p(column))
					{
						this.kinds[i] = JI.Money;
					}
					else if (HKL.g(column))
					{
						this.kinds[i] = JI.Binary;
					}
					else if (HKL.m(column))
					{
						this.kinds[i] = JI.Uuid;
					}
					else if (HKL.K(column))
					{
						this.kinds[i] = JI.Timestamp;
					}
					else if (HKL.d(column))
					{
						this.kinds[i] = JI.Date;
					}
					else if (HKL.S(column))
					{
						this.kinds[i] = JI.Bytes;
					}
					else
					{
						this.kinds[i] = JI.Other;
					}
					// The scale marker is 0 when the column has no "native scale" entry and -1
					// when it has one. For Numeric columns, sa passes -1 on to the conversion as
					// the scale.
					if (column.NN("native scale") == null)
					{
						this.scales[i] = 0;
					}
					else
					{
						this.scales[i] = -1;
					}
				}
			}

			public eeA[] I()
			{
				return this.columns;
			}

			public JI[] B()
			{
				return this.kinds;
			}

			public int[] K()
			{
				return this.scales;
			}

			public int y()
			{
				if (this.columns != null)
				{
					return this.columns.Length;
				}
				return 0;
			}
		}

		/// <summary>
		/// Marks pseudo metadata. p() reports false for it, and V(info, mask) replaces it at once
		/// instead of holding the new info as pending.
		/// </summary>
		public sealed class JR : JF
		{
			internal JR(eeA[] columns)
				: base(columns)
			{
			}
		}

		/// <summary>
		/// Static counter shared by all instances. Each instance takes the next value as its id,
		/// which appears in the buffer-mask log line.
		/// </summary>
		private static int nextId = 0;

		private readonly NBq connection;

		private readonly int id;

		private NAL.JF resultInfo;

		private short[] bufferMask;

		/// <summary>
		/// Metadata for the next result and its mask. They stay pending until hj moves them into
		/// resultInfo and bufferMask.
		/// </summary>
		private NAL.JF nextResultInfo;

		private short[] nextBufferMask;

		private NGi activeQuery;

		/// <summary>
		/// Row queue filled by W(object[]) and drained by FetchRow. Its monitor is also held while
		/// completed, suspended and the current metadata are changed together.
		/// </summary>
		private readonly Queue<object[]> rows = new Queue<object[]>();

		private object[] currentRow;

		private bool completed;

		private bool suspended;

		private int updateCount;

		private bool cancelSent;

		private bool cancelPending;

		private bool keepStatus;

		private static Nfs dateEraFormat = new Nfs("yyyy-MM-dd GG");

		private static Nfs dateFormat = new Nfs("yyyy-MM-dd");

		public abstract bool he();

		protected internal abstract void rw();

		protected internal abstract HeH Mk(Hey kind, bool keep, bool direct);

		protected internal abstract void Fs(bool succeeded);

		protected internal abstract HeH Pr(bool keep, bool direct);

		protected internal abstract void rG();

		protected internal abstract void Fl(bool force);

		protected internal abstract int Mw(string[] tagParts, string error, bool statusOnly);

		protected internal abstract int rU();

		protected internal abstract void Fv(long[] values);

		protected internal abstract int[] rt();

		protected internal abstract bool rD();

		protected internal abstract bool rb();

		protected internal abstract string rY();

		protected internal abstract string rF();

		protected internal abstract int rr();

		protected internal NAL(NBq connection)
		{
			this.id = NAL.nextId++;
			this.connection = connection;
		}

		/// <summary>
		/// Trims every character from both ends that is not a digit or one of + , - . and keeps the
		/// middle. For "$1,234.50 USD" the forward scan stops at index 1 and the backward scan
		/// stops at index 8, so 1 and 9 are passed to Npe.p. The backward scan never tests index 0.
		/// </summary>
		private static string StripNonNumeric(string text)
		{
			int i = 0;
			bool searching = true;
			while (searching && i < text.Length)
			{
				switch (text[i])
				{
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
					i++;
					break;
				}
			}
			int num = text.Length - 1;
			searching = true;
			while (searching && num > 0)
			{
				switch (text[num])
				{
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
					num--;
					break;
				}
			}
			int end = num + 1;
			return Npe.p(text, i, end);
		}

		/// <summary>
		/// Drops a leading \x and then converts each pair of hex digits into one byte. For example,
		/// \x0aff becomes {0x0A, 0xFF}.
		/// </summary>
		private static byte[] ParseHex(string text)
		{
			string hex = text.StartsWith("\\x") ? Npe.L(text, 2) : text;
			int length = hex.Length;
			byte[] array = new byte[length / 2];
			for (int i = 0; i < length; i += 2)
			{
				array[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
			}
			return array;
		}

		/// <summary>
		/// Formats the value with the format provider returned by connection.n().L().
		/// </summary>
		private string ToText(object value)
		{
			return Convert.ToString(value, this.connection.n().L());
		}

		/// <summary>
		/// Any text containing " BC" after its first character gives JA(0). Other text is parsed
		/// through connection.T().lj with type code 6 and the given scale.
		/// </summary>
		private JA ParseTimestamp(string text, int scale, eeA column)
		{
			return text.IndexOf(" BC") > 0 ? new JA(0L) : ((JA)this.connection.T().lj(text, 6, scale));
		}

		/// <summary>
		/// Stricter date parse: text that starts with "-" or "0000", or ends with "BC", gives
		/// JA(0). Other text is parsed with type code 5.
		/// </summary>
		private JA ParseDateStrict(string text)
		{
			if (!text.StartsWith("-") && !text.StartsWith("0000"))
			{
				if (!text.EndsWith("BC"))
				{
					return (JA)this.connection.T().lj(text, 5, 0);
				}
				return new JA(0L);
			}
			return new JA(0L);
		}

		/// <summary>
		/// Only a trailing "BC" gives JA(0). All other text is parsed with type code 5.
		/// </summary>
		private JA ParseDate(string text)
		{
			return text.EndsWith("BC") ? new JA(0L) : ((JA)this.connection.T().lj(text, 5, 0));
		}

		/// <summary>
		/// Each outcome goes through connection.TT, with true when a row is queued and false
		/// otherwise. If the stream is suspended, the flag is cleared and the active query is
		/// resumed with Qe, and the queue is checked again before giving up.
		/// </summary>
		private bool WaitForRow()
		{
			lock (this.rows)
			{
				if (this.rows.Count > 0)
				{
					return this.connection.TT(true);
				}
				if (this.completed)
				{
					return this.connection.TT(false);
				}
				if (this.suspended)
				{
					this.suspended = false;
					if (this.activeQuery != null)
					{
						this.activeQuery.Qe();
					}
				}
				if (this.rows.Count > 0)
				{
					return this.connection.TT(true);
				}
			}
			lock (this.rows)
			{
				if (this.rows.Count > 0)
				{
					return this.connection.TT(true);
				}
			}
			return this.connection.TT(false);
		}

		/// <summary>
		/// Clears the flag before throwing, so the cancel is reported to one read only.
		/// </summary>
		private void ThrowIfCanceled()
		{
			if (this.cancelPending)
			{
				this.cancelPending = false;
				throw new Exception("canceling statement due to user request");
			}
		}

		/// <summary>
		/// Clears any stale cancel before the hook decides how execution starts. EndExecute later
		/// sets the flag from rb().
		/// </summary>
		private bool BeginExecute()
		{
			this.cancelPending = false;
			return this.rD();
		}

		private void EndExecute()
		{
			this.cancelPending = this.rb();
		}

		/// <summary>
		/// If Pr returns an Hep, it is run first, and a true J() makes S skip the main query. A
		/// null result, which NAe returns, gives true.
		/// </summary>
		private bool Prepare(bool keep, bool direct)
		{
			HeH heH = this.Pr(keep, direct);
			if (heH is Hep)
			{
				Heu.p((NGu)heH).Qe();
				if (((Hep)heH).J())
				{
					return false;
				}
			}
			return true;
		}

		internal void m()
		{
			this.rG();
		}

		/// <summary>
		/// d(false) first cleans up any query still attached to this stream. The finally block
		/// always calls EndExecute and then Fs, even when an exception is thrown; flag tells Fs
		/// whether the try block finished.
		/// </summary>
		internal void S(bool keep)
		{
			this.d(false);
			bool flag = false;
			try
			{
				this.rw();
				bool started = this.BeginExecute();
				// Cleared before the new query starts, so WaitForRow waits for its rows instead of
				// reporting the old end.
				this.completed = false;
				// The direct argument is the inverse of what BeginExecute returned.
				if (this.Prepare(keep, !started))
				{
					this.activeQuery = Heu.p((NGu)this.Mk(Hey.dga, keep, !started));
					this.activeQuery.Qe();
				}
				flag = true;
			}
			finally
			{
				this.EndExecute();
				this.Fs(flag);
			}
		}

		protected internal NBq H()
		{
			return this.connection;
		}

		public virtual bool rQ()
		{
			return false;
		}

		public void W()
		{
			this.Fl(false);
		}

		/// <summary>
		/// Returns false when no further result is pending. Otherwise it checks for a cancel,
		/// promotes the pending metadata and mask, and clears the pending pair, since V(null, null)
		/// stores nulls.
		/// </summary>
		public bool hj()
		{
			if (this.nextResultInfo == null)
			{
				return false;
			}
			this.ThrowIfCanceled();
			lock (this.rows)
			{
				// Reset so reads wait for the new result's rows.
				this.completed = false;
				this.L(this.nextResultInfo, this.nextBufferMask);
				this.V(null, null);
			}
			return true;
		}

		public bool vF()
		{
			return false;
		}

		/// <summary>
		/// With peek set, the row stays in the queue as currentRow; otherwise it is dequeued. A
		/// queued null entry also gives false.
		/// </summary>
		private bool FetchRow(bool peek)
		{
			if (!this.WaitForRow())
			{
				this.currentRow = null;
				return false;
			}
			object[] array;
			lock (this.rows)
			{
				array = (this.currentRow = ((!peek) ? this.rows.Dequeue() : this.rows.Peek()));
			}
			return array != null;
		}

		protected internal virtual bool ra()
		{
			bool result = this.FetchRow(true);
			this.ThrowIfCanceled();
			return result;
		}

		public virtual bool vr()
		{
			bool result = this.FetchRow(false);
			this.ThrowIfCanceled();
			return result;
		}

		/// <summary>
		/// Mode -1 runs the statement again first, keeping the flag taken from the active query's
		/// Qs().Qx().Qk() chain. Any other mode only waits for a row.
		/// </summary>
		public bool Mv(int mode)
		{
			if (mode == -1)
			{
				bool keep = this.activeQuery != null && this.activeQuery.Qs().Qx().Qk();
				this.S(keep);
			}
			return this.WaitForRow();
		}

		/// <summary>
		/// The order is: clean up the active query, run Fl(false), call connection.Of, drop local
		/// rows, and only then report a pending cancel.
		/// </summary>
		public void vQ()
		{
			this.d(false);
			this.W();
			this.connection.Of();
			this.currentRow = null;
			this.rows.Clear();
			this.ThrowIfCanceled();
		}

		public eeA[] va()
		{
			if (this.resultInfo == null)
			{
				return null;
			}
			return this.resultInfo.I();
		}

		protected internal bool p()
		{
			if (this.resultInfo != null)
			{
				return !(this.resultInfo is JR);
			}
			return false;
		}

		public JF.JI[] V()
		{
			if (this.resultInfo == null)
			{
				return null;
			}
			return this.resultInfo.B();
		}

		public int[] O()
		{
			if (this.resultInfo == null)
			{
				return null;
			}
			return this.resultInfo.K();
		}

		/// <summary>
		/// Returns the unconverted cell, or null when the index is outside the column count.
		/// </summary>
		public object O(int index)
		{
			if (index >= 0 && index < this.vi())
			{
				return this.currentRow[index];
			}
			return null;
		}

		/// <summary>
		/// Converts the cell into the column's own type code.
		/// </summary>
		public object MM(int index)
		{
			if (index >= 0 && index < this.vi())
			{
				return this.sa(index, this.va()[index].n());
			}
			return null;
		}

		/// <summary>
		/// Converts a cell into the requested type code. Type -99 or a null cell returns the raw
		/// value. When the requested type equals the column's own type, a nonzero mask entry
		/// returns the raw value, type 16 converts only Uuid columns, and type 23 trims trailing
		/// whitespace. Every other path goes through text and connection.T().lj.
		/// </summary>
		public object sa(int index, int type)
		{
			if (this.currentRow == null || index < 0 || index >= this.vi())
			{
				return null;
			}
			object obj = this.currentRow[index];
			if (obj == null || type == -99)
			{
				return obj;
			}
			eeA column = this.va()[index];
			JF.JI kind = this.V()[index];
			if (type == column.n())
			{
				short[] array = this.C();
				if (index < array.Length && array[index] != 0)
				{
					return obj;
				}
				if (type == 16)
				{
					if (kind == JF.JI.Uuid)
					{
						return this.connection.TD(this.ToText(obj));
					}
					return obj;
				}
				if (type == 23)
				{
					// An empty char array passed to TrimEnd trims trailing whitespace.
					return ((string)obj).TrimEnd(new char[0]);
				}
			}
			// The column's scale is passed to lj below. Numeric columns replace it with -1 when
			// their scale marker is -1.
			int num = column.E();
			string text = this.ToText(obj);
			if (text == null)
			{
				obj = null;
			}
			else
			{
				if (kind == JF.JI.Numeric)
				{
					if (this.O()[index] == -1)
					{
						num = -1;
					}
				}
				else if (kind == JF.JI.Binary || kind == JF.JI.Bytes)
				{
					// Binary and Bytes cells arrive as hex text. Type 1 gets the bytes; any other
					// type gets the xM form re-parsed through lj.
					byte[] array2 = NAL.ParseHex(text);
					if (type == 1 || type == 1)
					{
						return array2;
					}
					text = this.connection.T().xM(array2);
				}
				else
				{
					if (kind == JF.JI.Uuid)
					{
						return this.connection.TD(text);
					}
					// Money text is stripped to digits and separators first, so "$12.00" reaches
					// lj as "12.00".
					if (kind == JF.JI.Money)
					{
						text = NAL.StripNonNumeric(text);
					}
					else if (type != 16)
					{
						// Timestamp and Date cells are parsed into JA. Type 6 (for timestamps) or
						// type 5 (for dates) returns the JA directly; other types receive the JA's
						// text form.
						if (kind == JF.JI.Timestamp)
						{
							JA jA = this.ParseTimestamp(text, num, column);
							if (type == 6)
							{
								return jA;
							}
							text = this.ToText(jA);
						}
						else if (kind == JF.JI.Date)
						{
							JA jA2 = (NBf.dhe ? this.ParseDateStrict(text) : this.ParseDate(text));
							if (type == 5)
							{
								return jA2;
							}
							text = this.ToText(jA2);
						}
					}
					else if (kind == JF.JI.Timestamp)
					{
						JA jA3 = this.ParseTimestamp(text, num, column);
						return this.connection.T().xM(jA3);
					}
				}
				obj = this.connection.T().lj(text, type, num);
			}
			return obj;
		}

		public int vi()
		{
			if (this.resultInfo != null)
			{
				return this.resultInfo.y();
			}
			return 0;
		}

		public int vZ()
		{
			return this.updateCount;
		}

		public void Mh(Zv value)
		{
		}

		/// <summary>
		/// Logs only when Heu.m is set and a mask is given.
		/// </summary>
		public void K(short[] mask, string prefix)
		{
			if (Heu.m && mask != null)
			{
				NpD text = new NpD(prefix).bY("ResultSet #").bY(this.id)
					.bY(", binary row buffer mask: ");
				for (int i = 0; i < mask.Length; i++)
				{
					if (i > 0)
					{
						text.bY(", ");
					}
					text.bY(mask[i]);
				}
				Heu.O(6, this.connection, text.ToString());
			}
		}

		public virtual void L(NAL.JF info, short[] mask)
		{
			this.resultInfo = info;
			this.bufferMask = mask;
			this.K(mask, "");
		}

		/// <summary>
		/// When the current metadata is pseudo and new info arrives, the new info replaces it at
		/// once and false is returned. Otherwise the info is held as pending and true is returned;
		/// passing nulls clears the pending pair.
		/// </summary>
		public bool V(NAL.JF info, short[] mask)
		{
			if (info != null && this.resultInfo is JR)
			{
				this.L(info, mask);
				this.V(null, null);
				return false;
			}
			this.K(mask, "(for next result) ");
			this.nextResultInfo = info;
			this.nextBufferMask = mask;
			return true;
		}

		public short[] C()
		{
			return this.bufferMask;
		}

		/// <summary>
		/// Requires resultInfo to be set. A row whose length differs from the column count is
		/// reported through connection.p and is not queued.
		/// </summary>
		public void W(object[] row)
		{
			lock (this.rows)
			{
				string message;
				if (this.resultInfo.y() != row.Length)
				{
					message = "Accepted row size is different than expected size.";
					this.connection.p(4, pf.P, message, new object[0]);
				}
				else
				{
					this.rows.Enqueue(row);
					Heu.B(this.rows);
				}
			}
		}

		/// <summary>
		/// Marks the end of a result only once. The update count comes from Mw, given the tag split
		/// on spaces and the keepStatus flag. Heu.B(rows) runs in a finally block even if Mw
		/// throws.
		/// </summary>
		public void B(string tag, string error, bool interrupted)
		{
			if (this.completed)
			{
				return;
			}
			lock (this.rows)
			{
				this.completed = true;
				try
				{
					this.updateCount = this.Mw(vG.ng(tag, ' '), error, this.xT());
				}
				finally
				{
					Heu.B(this.rows);
				}
			}
			// An interruption is logged as unexpected only if this stream did not send the cancel
			// itself. cancelSent is reset in both cases.
			if (!interrupted)
			{
				return;
			}
			if (!this.cancelSent)
			{
				Heu.O(6, this.connection, "Unexpected query interruption !!!");
			}
			this.cancelSent = false;
		}

		public void I(long[] values)
		{
			this.Fv(values);
		}

		public int[] J()
		{
			return this.rt();
		}

		/// <summary>
		/// No-op if already suspended. Records rU() as the update count, and clears completed when
		/// the metadata is missing or pseudo.
		/// </summary>
		public void n()
		{
			if (this.suspended)
			{
				return;
			}
			lock (this.rows)
			{
				this.updateCount = this.rU();
				this.suspended = true;
				if (!this.p())
				{
					this.completed = false;
				}
			}
		}

		/// <summary>
		/// Cleans up the active query. force is honoured only for NAe instances; without force, one
		/// row is dequeued as a probe, and nothing happens if none arrives. A completed stream only
		/// has its queue cleared. Otherwise, when forced or when connection.SE() is true, a cancel
		/// is sent once while the stream is still incomplete, and rows are drained; the activeQuery
		/// is then cleared. Errors are logged, not thrown.
		/// </summary>
		public void d(bool force)
		{
			this.cancelSent = false;
			if (!this.connection.OE().p())
			{
				return;
			}
			if (this.activeQuery == null)
			{
				return;
			}
			int num = 0;
			// flag means a row was seen, flag2 that the stream was not completed, and flag3 that a
			// cancel was sent. Together they choose the log wording "ignored", "discarded" or
			// "discarded with canceling".
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			try
			{
				force = force && this is NAe;
				if (!force && !this.FetchRow(false))
				{
					return;
				}
				flag = true;
				lock (this.rows)
				{
					if (this.completed)
					{
						num = this.rows.Count;
						this.rows.Clear();
						return;
					}
				}
				flag2 = true;
				if (force || this.connection.SE())
				{
					Heu.T(2, this.connection, "Canceling query: {0}", (this as NAe)?.Qs());
					lock (this.rows)
					{
						if (!this.completed)
						{
							this.connection.I(this.activeQuery.Qs());
							this.cancelSent = true;
							flag3 = true;
						}
						num += this.rows.Count;
						this.rows.Clear();
					}
					while (this.connection.OE().p() && this.FetchRow(false) && !this.suspended)
					{
						num++;
					}
					this.activeQuery.Qs().QM();
					if (Heu.m)
					{
						Heu.O(6, this.connection, "Sync cancel query.");
					}
				}
				while (this.connection.OE().p() && this.FetchRow(false))
				{
					num++;
				}
				this.m();
				this.activeQuery = null;
			}
			catch (Exception ex)
			{
				Heu.T(2, this.connection, "Cleaning error: {0}", ex.Message);
			}
			finally
			{
				if (flag && num > 0)
				{
					Heu.T(2, this.connection, "{0} fetched rows {1}.", num, flag2 ? (flag3 ? "discarded with canceling" : "discarded") : "ignored");
				}
			}
		}

		/// <summary>
		/// Sets the flag that B passes to Mw as statusOnly.
		/// </summary>
		public void S()
		{
			this.keepStatus = true;
		}

		public bool xT()
		{
			return this.keepStatus;
		}

		/// <summary>
		/// pseudo selects the JR form, which the next real metadata replaces at once.
		/// </summary>
		public static NAL.JF q(eeA[] columns, bool pseudo)
		{
			if (pseudo)
			{
				return new JR(columns);
			}
			return new NAL.JF(columns);
		}
	}
}
