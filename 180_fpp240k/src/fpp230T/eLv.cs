/*
 * Forms the result-set core for a statement. B runs an execution step whose hx() pushes rows in
 * through k and the end of the result through d. Readers pull rows from a locked queue with az
 * (peek) or WM (remove), and bS converts values by each column's kind. Column metadata lives in an
 * Iy, where pseudo metadata (Ic) gives way to real columns at once; otherwise E keeps the new
 * columns pending until Iq switches to them. rH drains or cancels leftover rows before a new run
 * or a close, and bw marks a suspended result that HasRows resumes.
 */
using System;
using System.Collections;
using System.Data.Odbc;
#region Disable warnings
#pragma warning disable 219, 414
#endregion
namespace fpp230T
{
	internal abstract partial class eLv : Te, vQ
	{
        /// <summary>
        /// Null means no result shape yet, and then Wq() reports 0 columns.
        /// </summary>
        private eLv.Iy columns;
        /// <summary>
        /// A nonzero entry makes bS return the raw value when the requested type equals the
        /// column's type.
        /// </summary>
        private short[] binaryMask;

        /// <summary>
        /// Metadata for the next result, stored by E and applied by Iq.
        /// </summary>
        private eLv.Iy pendingColumns;
        private short[] pendingMask;

        /// <summary>
        /// The active step; hx() is run on it to produce rows, and rH sets it to null after
        /// draining.
        /// </summary>
        private eLi execution;

        private euT connection;
    
        /// <summary>
        /// Row last taken from the queue; null after a fetch finds nothing.
        /// </summary>
        private object[] currentRow;
        /// <summary>
        /// Set by d when the result ends, and guards d against running twice. B and Iq clear it.
        /// </summary>
        private bool completed;
        /// <summary>
        /// Set by bw; HasRows clears it and runs the execution step once more.
        /// </summary>
        private bool suspended;
        private int affectedRows;
        /// <summary>
        /// Set when rH sends a cancel, so d does not log the resulting interruption as unexpected.
        /// </summary>
        private bool cancelRequested;
        /// <summary>
        /// Captured from aa() after execution; ThrowIfCanceled throws while it is set.
        /// </summary>
        private bool userCanceled;
        /// <summary>
        /// Shared between the producer (k, d) and readers; most access is done under a lock on this
        /// queue.
        /// </summary>
        private readonly System.Collections.Generic.Queue<object[]> rows = new System.Collections.Generic.Queue<object[]>();
        /// <summary>
        /// Sequential number, used only in log messages.
        /// </summary>
        private int id = eLv.nextId++;

        public abstract bool Iv();

        protected internal abstract eAy Ib(eAz p0, bool p1, bool p2);
        protected internal abstract eAy Dn(bool p0, bool p1);
        protected internal abstract void KY(bool p0);
        protected internal abstract void ag();
        protected internal abstract int aC();
        protected internal abstract int DM(string[] p0, string p1);
        protected internal abstract void Kb(long[] p0);
        protected internal abstract int[] aS();
        protected internal abstract bool aK();
        protected internal abstract bool aa();
        protected internal abstract string ah();
        protected internal abstract string ao();
        protected internal abstract int aj();

        protected internal eLv(euT connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Skips leading and trailing characters other than digits, sign, comma and period, and
        /// passes the bounds to eeF.Wf. For "$1,234.50 USD" the start is 1 and the end is 9. The
        /// backward scan stops before index 0.
        /// </summary>
        private static string TrimToNumber(string text)
        {
            int index = 0;
            bool searching = true;
            while (searching && index < text.Length)
            {
                switch (text[index])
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
                        index++;
                        break;
                }
            }

            int start = index;
            index = text.Length - 1;
            searching = true;
            while (searching && index > 0)
            {
                switch (text[index])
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
                        index--;
                        break;
                }
            }

            int end = index + 1;
            return eeF.Wf(text, start, end);
        }

        /// <summary>
        /// Drops a leading \x, then reads two hex digits per byte, so "\x0aff" gives {0x0A, 0xFF}.
        /// </summary>
        private static byte[] ParseHex(string text)
        {
            string hex = text.StartsWith("\\x") ? eeF.O(text, 2) : text;
            int length = hex.Length;
            byte[] bytes = new byte[length / 2];
            for (int i = 0; i < length; i += 2)
            {
                bytes[i / 2] = System.Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Formats with the connection's format provider, so both text conversion and date
        /// formatting follow that provider.
        /// </summary>
        private string FormatValue(object value)
        {
            return System.Convert.ToString(value, this.connection.B().N());
        }

        private nW ParseTimestamp(string text, int scale, pzm column)
        {
            // A BC timestamp is not parsed and maps to nW(0L).
            if (text.IndexOf(" BC") > 0)
            {
                return new nW(0L);
            }
            return (nW)this.connection.d().N(text, 6, scale);
        }

        private nW ParseDate(string text)
        {
            // Dates that start with a sign or with year 0000 map to nW(0L).
            if (text.StartsWith("-") || text.StartsWith("0000"))
            {
                return new nW(0L);
            }
            return (nW)this.connection.d().N(text, 5, 0);
        }

        private nW ParseDateWithEra(string text)
        {
            // A date ending in BC maps to nW(0L); bS uses this parser when evb.v is false.
            if (text.EndsWith("BC"))
            {
                return new nW(0L);
            }
            return (nW)this.connection.d().N(text, 5, 0);
        }

        /// <summary>
        /// Every answer passes through connection.vL. Queued rows give true, and a completed empty
        /// result gives false. A suspended result is resumed once by clearing the flag and running
        /// execution.hx(), and then the queue is checked again.
        /// </summary>
        private bool HasRows()
        {
            lock (this.rows)
            {
                if (this.rows.Count > 0)
                {
                    return this.connection.vL(true);
                }
                if (this.completed)
                {
                    return this.connection.vL(false);
                }
                if (this.suspended)
                {
                    this.suspended = false;
                    if (this.execution != null)
                    {
                        this.execution.hx();
                    }
                }
                if (this.rows.Count > 0)
                {
                    return this.connection.vL(true);
                }
            }

            lock (this.rows)
            {
                if (this.rows.Count > 0)
                {
                    return this.connection.vL(true);
                }
            }

            return this.connection.vL(false);
        }

        private void ThrowIfCanceled()
        {
            if (this.userCanceled)
            {
                throw new System.Exception("canceling statement due to user request");
            }
            this.userCanceled = false;
        }

        /// <summary>
        /// Clears any earlier cancellation and asks the statement whether tracking applies; B
        /// passes the inverse as the untracked flag.
        /// </summary>
        private bool BeginCancelTracking()
        {
            this.userCanceled = false;
            return this.aK();
        }

        /// <summary>
        /// Runs in B's finally block, so a cancellation is recorded even when execution throws.
        /// </summary>
        private void EndCancelTracking()
        {
            this.userCanceled = this.aa();
        }

        /// <summary>
        /// Returns false only when Dn produces an eAD step that reports Q() after running, which
        /// makes B skip execution.
        /// </summary>
        private bool RunDescribe(bool describeOnly, bool untracked)
        {
            eAy step = this.Dn(describeOnly, untracked);
            if (step is eAD)
            {
                eAi.w(step).hx();
                if (((eAD)step).Q())
                {
                    return false;
                }
            }
            return true;
        }

        internal void L()
        {
            this.ag();
        }

        /// <summary>
        /// Calls rH(false) first, so leftover rows from the previous execution are drained or
        /// canceled before a new step starts.
        /// </summary>
        internal void B(bool describeOnly)
        {
            this.rH(false);
            try
            {
                bool tracking = this.BeginCancelTracking();
                // Reset before executing so d() records the new result's completion (it ignores calls
                // while completed is set). HasRows never waits: rows come through execution.hx().
                this.completed = false;
                if (this.RunDescribe(describeOnly, !tracking))
                {
                    this.execution = eAi.w(this.Ib((eAz)11, describeOnly, !tracking));
                    this.execution.hx();
                }
            }
            finally
            {
                this.EndCancelTracking();
            }
        }

        protected internal euT N()
        {
            return this.connection;
        }

        public virtual bool af()
        {
            return false;
        }

        /// <summary>
        /// Forwards false to KY; eLu does nothing then, while eLW still releases its statement.
        /// </summary>
        public void U()
        {
            this.KY(false);
        }

        /// <summary>
        /// Returns false when no next result is pending. Otherwise it applies the pending columns
        /// and mask, and E(null, null) clears the pending pair through E's pending path.
        /// </summary>
        public bool Iq()
        {
            if (this.pendingColumns == null)
            {
                return false;
            }

            this.ThrowIfCanceled();
            lock (this.rows)
            {
                this.completed = false;
                this.G(this.pendingColumns, this.pendingMask);
                this.E(null, null);
            }
            return true;
        }

        public bool Wn()
        {
            return false;
        }

        /// <summary>
        /// A peek leaves the row queued, and a plain fetch removes it. The queue is touched only
        /// after HasRows has reported rows.
        /// </summary>
        private bool FetchRow(bool peek)
        {
            if (!this.HasRows())
            {
                this.currentRow = null;
                return false;
            }

            lock (this.rows)
            {
                this.currentRow = peek ? this.rows.Peek() : this.rows.Dequeue();
                return this.currentRow != null;
            }
        }

        protected internal virtual bool az()
        {
            bool found = this.FetchRow(true);
            this.ThrowIfCanceled();
            return found;
        }

        public virtual bool WM()
        {
            bool found = this.FetchRow(false);
            this.ThrowIfCanceled();
            return found;
        }

        /// <summary>
        /// Mode -1 runs the statement again, reusing the describe-only state read from the previous
        /// execution.
        /// </summary>
        public bool Wu(int mode)
        {
            if (mode == -1)
            {
                bool describeOnly = this.execution != null && this.execution.hY().hu().hl();
                this.B(describeOnly);
            }
            return this.HasRows();
        }

        /// <summary>
        /// Closes the result: it drains pending rows, releases the statement, calls the
        /// connection's FC, clears row state, and then throws if the user canceled.
        /// </summary>
        public void WD()
        {
            this.rH(false);
            this.U();
            this.connection.FC();
            this.currentRow = null;
            this.rows.Clear();
            this.ThrowIfCanceled();
        }

        public pzm[] Wl()
        {
            return this.columns != null ? this.columns.J() : null;
        }

        /// <summary>
        /// True only for real columns; pseudo columns (Ic) or none give false.
        /// </summary>
        protected internal bool V()
        {
            return this.columns != null && !(this.columns is eLv.Ic);
        }

        public eLv.Iy.IJ[] E()
        {
            return this.columns != null ? this.columns.F() : null;
        }

        public int[] c()
        {
            return this.columns != null ? this.columns.V() : null;
        }

        /// <summary>
        /// Returns the stored value without conversion; an out-of-range index gives null.
        /// </summary>
        public object m(int index)
        {
            return index >= 0 && index < this.Wq() ? this.currentRow[index] : null;
        }

        public object Wr(int index)
        {
            return index >= 0 && index < this.Wq() ? this.bS(index, this.Wl()[index].X()) : null;
        }

        /// <summary>
        /// Type -99 or a null value is returned raw. When the type equals the column's own type, a
        /// nonzero mask entry or type 16 returns the raw value, and type 23 trims trailing
        /// whitespace. Otherwise the value is formatted to text and handled by kind: hex kinds 2
        /// and 6 decode to bytes, kind 3 stays text, kind 1 is trimmed to its number, and kinds 4
        /// and 5 are parsed as timestamp or date. The text then goes to the connection's converter
        /// with the type and scale.
        /// </summary>
        public object bS(int index, int type)
        {
            if (this.currentRow == null || index < 0 || index >= this.Wq())
            {
                return null;
            }

            object value = this.currentRow[index];
            if (value == null || type == -99)
            {
                return value;
            }

            pzm column = this.Wl()[index];
            eLv.Iy.IJ kind = this.E()[index];
            if (type == column.X())
            {
                short[] mask = this.Q();
                if (mask != null && index < mask.Length && mask[index] != 0)
                {
                    return value;
                }
                if (type == 16)
                {
                    return value;
                }
                if (type == 23)
                {
                    string stringValue = (string)value;
                    return stringValue.TrimEnd();
                }
            }

            int scale = column.A();
            string text = this.FormatValue(value);
            if (text == null)
            {
                return null;
            }

            if (kind == (eLv.Iy.IJ)0)
            {
                // A column that has a native scale property passes scale -1 to the converter.
                if (this.c()[index] == -1)
                {
                    scale = -1;
                }
            }
            else if (kind == (eLv.Iy.IJ)2 || kind == (eLv.Iy.IJ)6)
            {
                byte[] bytes = eLv.ParseHex(text);
                // Type 1 gets the decoded bytes; other types go through the connection's text form
                // of those bytes.
                if (type == 1)
                {
                    return bytes;
                }
                text = this.connection.d().KI(bytes);
            }
            else
            {
                if (kind == (eLv.Iy.IJ)3)
                {
                    return text;
                }

                if (kind == (eLv.Iy.IJ)1)
                {
                    text = eLv.TrimToNumber(text);
                }
                else if (type != 16)
                {
                    if (kind == (eLv.Iy.IJ)4)
                    {
                        nW timestamp = this.ParseTimestamp(text, scale, column);
                        if (type == 6)
                        {
                            return timestamp;
                        }
                        text = this.FormatValue(timestamp);
                    }
                    else if (kind == (eLv.Iy.IJ)5)
                    {
                        nW date = evb.v ? this.ParseDate(text) : this.ParseDateWithEra(text);
                        if (type == 5)
                        {
                            return date;
                        }
                        text = this.FormatValue(date);
                    }
                }
                else if (kind == (eLv.Iy.IJ)4)
                {
                    nW timestamp = this.ParseTimestamp(text, scale, column);
                    return this.connection.d().KI(timestamp);
                }
            }

            return this.connection.d().N(text, type, scale);
        }

        public int Wq()
        {
            return this.columns == null ? 0 : this.columns.N();
        }

        /// <summary>
        /// Set by d through DM, or by bw through aC.
        /// </summary>
        public int Wv()
        {
            return this.affectedRows;
        }

        public void Wn(zu value)
        {
        }

        /// <summary>
        /// Writes to the log only when eAi.l is set. For mask {0, 1} on result 3 it logs "ResultSet
        /// #3, binary row buffer mask: 0, 1".
        /// </summary>
        public void N(short[] mask, string prefix)
        {
            if (eAi.l && mask != null)
            {
                eeD text = new eeD(prefix).CS("ResultSet #").CS(this.id).CS(", binary row buffer mask: ");
                for (int i = 0; i < mask.Length; i++)
                {
                    if (i > 0)
                    {
                        text.CS(", ");
                    }
                    text.CS(mask[i]);
                }
                eAi.k(6, this.connection, text.ToString());
            }
        }

        public virtual void G(eLv.Iy columns, short[] mask)
        {
            this.columns = columns;
            this.binaryMask = mask;
            this.N(mask, "");
        }

        /// <summary>
        /// Non-null columns replace pseudo columns at once, clear the pending pair and return
        /// false. Otherwise the columns are kept pending for Iq and true is returned, and E(null,
        /// null) clears the pending pair.
        /// </summary>
        public bool E(eLv.Iy columns, short[] mask)
        {
            if (columns != null && this.columns is eLv.Ic)
            {
                this.G(columns, mask);
                this.E(null, null);
                return false;
            }

            this.N(mask, "(for next result) ");
            this.pendingColumns = columns;
            this.pendingMask = mask;
            return true;
        }

        public short[] Q()
        {
            return this.binaryMask;
        }

        /// <summary>
        /// A row whose length differs from the column count is reported to the connection and
        /// dropped.
        /// </summary>
        public void k(object[] row)
        {
            lock (this.rows)
            {
                if (this.columns.N() != row.Length)
                {
                    this.connection.F(4, sF.b, "Accepted row size is different than expected size.", new object[0]);
                    return;
                }
                this.rows.Enqueue(row);
                eAi.P(this.rows);
            }
        }

        /// <summary>
        /// Acts only on the first call per result. completed is set under the lock before DM turns
        /// the split command tag or the error into the affected-row count, and eAi.P still runs if
        /// DM throws.
        /// </summary>
        public void d(string commandTag, string error, bool interrupted)
        {
            if (!this.completed)
            {
                lock (this.rows)
                {
                    this.completed = true;
                    try
                    {
                        this.affectedRows = this.DM(yW.gc(commandTag, ' '), error);
                    }
                    finally
                    {
                        eAi.P(this.rows);
                    }
                }

                // An interruption that rH did not request is logged; the request flag is then
                // reset either way.
                if (interrupted)
                {
                    if (!this.cancelRequested)
                    {
                        eAi.k(6, this.connection, "Unexpected query interruption !!!");
                    }
                    this.cancelRequested = false;
                }
            }
        }

        public void Z(long[] values)
        {
            this.Kb(values);
        }

        public int[] bk()
        {
            return this.aS();
        }

        /// <summary>
        /// Runs once until HasRows resumes the result. It takes the affected-row count from aC(),
        /// and without real columns it clears completed so that d can record the result's end.
        /// </summary>
        public void bw()
        {
            if (!this.suspended)
            {
                lock (this.rows)
                {
                    this.affectedRows = this.aC();
                    this.suspended = true;
                    if (!this.V())
                    {
                        this.completed = false;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the connection's FR().U() is false or no step exists. The force flag
        /// is honored only for eLu. Without force, one row is fetched, and if none remains nothing
        /// is drained. A completed result just drops its queued rows. Otherwise a cancel is sent
        /// when forced or when QR() allows it, and the remaining rows are fetched and counted.
        /// Errors are logged, not rethrown.
        /// </summary>
        public void rH(bool force)
        {
            this.cancelRequested = false;
            if (!this.connection.FR().U())
            {
                return;
            }
            if (this.execution == null)
            {
                return;
            }

            int discarded = 0;
            bool fetched = false;
            bool drained = false;
            bool canceled = false;

            try
            {
                try
                {
                    force = force && this is eLu;
                    // Without force this fetch consumes one row, which the discard count does not
                    // include.
                    if (!(force || this.FetchRow(false)))
                    {
                        return;
                    }

                    fetched = true;
                    lock (this.rows)
                    {
                        if (this.completed)
                        {
                            discarded = this.rows.Count;
                            this.rows.Clear();
                            return;
                        }
                    }

                    drained = true;
                    if (force || this.connection.QR())
                    {
                        eAi.L(2, this.connection, "Canceling query: {0}",
                            new object[] { this is eLu ? (object)((eLu)this).w() : null });

                        lock (this.rows)
                        {
                            if (!this.completed)
                            {
                                this.connection.Q(this.execution.hY());
                                this.cancelRequested = true;
                                canceled = true;
                            }
                            discarded = this.rows.Count;
                            this.rows.Clear();
                        }

                        // Stops early once a suspension arrives, so hW() runs before the final
                        // drain below.
                        while (this.connection.FR().U() && this.FetchRow(false) && !this.suspended)
                        {
                            discarded++;
                        }
                        this.execution.hY().hW();
                        if (eAi.l)
                        {
                            eAi.k(6, this.connection, "Sync cancel query.");
                        }
                    }

                    while (this.connection.FR().U() && this.FetchRow(false))
                    {
                        discarded++;
                    }
                    this.L();
                    this.execution = null;
                }
                catch (System.Exception ex)
                {
                    eAi.L(2, this.connection, "Cleaning error: {0}", new object[] { ex.Message });
                }
            }
            finally
            {
                // Reports only when rows were fetched and discarded. For example, 5 rows still
                // queued after completion log "5 fetched rows ignored.".
                if (fetched && discarded > 0)
                {
                    object[] args = new object[2];
                    args[0] = discarded;
                    args[1] = drained ? (canceled ? "discarded with canceling" : "discarded") : "ignored";
                    eAi.L(2, this.connection, "{0} fetched rows {1}.", args);
                }
            }
        }

        /// <summary>
        /// Pseudo metadata is built as Ic, which lets E replace it and makes V() false.
        /// </summary>
        public static eLv.Iy t(pzm[] columns, bool pseudo)
        {
            return pseudo ? new eLv.Ic(columns) : new eLv.Iy(columns);
        }

        private static int nextId = 0;
        private static eeo eraDateFormat = new eeo("yyyy-MM-dd GG");
        private static eeo dateFormat = new eeo("yyyy-MM-dd");
        public partial class Iy
        {
            private pzm[] fields;
            private eLv.Iy.IJ[] kinds;
            private int[] scales;
            internal Iy(pzm[] columns)
            {
                this.fields = columns;
                if (columns != null)
                {
                    this.kinds = new eLv.Iy.IJ[columns.Length];
                    this.scales = new int[columns.Length];
                    for (int i = 0; i < columns.Length; i++)
                    {
                        pzm column = columns[i];
                        if (eQc.N(column))
                        {
                            this.kinds[i] = (eLv.Iy.IJ)0;
                        }
                        else if (eQc.E(column))
                        {
                            this.kinds[i] = (eLv.Iy.IJ)1;
                        }
                        else if (eQc.G(column))
                        {
                            this.kinds[i] = (eLv.Iy.IJ)2;
                        }
                        else if (eQc.m(column))
                        {
                            this.kinds[i] = (eLv.Iy.IJ)3;
                        }
                        else if (eQc.t(column))
                        {
                            this.kinds[i] = (eLv.Iy.IJ)4;
                        }
                        else if (eQc.R(column))
                        {
                            this.kinds[i] = (eLv.Iy.IJ)5;
                        }
                        else if (eQc.J(column))
                        {
                            this.kinds[i] = (eLv.Iy.IJ)6;
                        }
                        else
                        {
                            this.kinds[i] = (eLv.Iy.IJ)7;
                        }

                        this.scales[i] = column.DC("native scale") == null ? 0 : -1;
                    }
                }
            }

            public pzm[] J()
            {
                return this.fields;
            }

            public eLv.Iy.IJ[] F()
            {
                return this.kinds;
            }

            public int[] V()
            {
                return this.scales;
            }

            public int N()
            {
                return this.fields == null ? 0 : this.fields.Length;
            }
        }

		/// <summary>
		/// Marks metadata as pseudo; V and E check for this type.
		/// </summary>
		public sealed class Ic : eLv.Iy
		{
			internal Ic(pzm[] columns) : base(columns)
			{
			}
		}
    }
}
