/*
 * Buffers and converts the rows of a statement's result. Rows arrive through E(object[]) into
 * rowQueue, which also serves as the lock for the completion and result-switch state. eq and
 * FetchRow wait through WaitForData and then dequeue. B and W record command completion and the
 * update count. O and JZ stage the next result's metadata and switch to it. U(bool) starts
 * execution through AP and JS, and x(bool) drains or cancels what is still outstanding. uK
 * converts raw values to a requested type code according to the column's kind.
 */
using System;
using System.Collections.Generic;

namespace frp220H
{
internal abstract class CQl : QN, bN
{
    private RP resultInfo;
    private short[] binaryMask;
    private RP nextResultInfo;
    private short[] nextBinaryMask;
    private Cbb activeRequest;
    private Cbf connection;
    private object[] currentRow;
    private bool executing = false;
    private bool ended = false;
    private int updateCount;
    private bool cancelRequested = false;
    /// <summary>
    /// Set from qi() after each execution; ThrowIfCanceled consumes it.
    /// </summary>
    private bool cancelPending = false;

    private readonly Queue<object[]> rowQueue = new Queue<object[]>();
    private static int instanceCounter = 0;
    /// <summary>
    /// Used only to tag the mask log line written by U(short[], string).
    /// </summary>
    private int instanceId = instanceCounter++;

	public abstract bool wi();

	protected internal CQl(Cbf c)
	{
		connection = c;
	}

	protected internal abstract COi JS(CSb p0, bool p1, bool p2);

	protected internal abstract COi AP(bool p0, bool p1);

	protected internal abstract void hD();

	protected internal abstract void TJ(bool p0);

	protected internal abstract int AD(String[] p0, String p1);

	protected internal abstract int hK();

	protected internal abstract void Tw(long[] p0);

	protected internal abstract int[] hM();

	protected internal abstract bool hZ();

	protected internal abstract bool qi();

	protected internal abstract String qu();

	/// <summary>
	/// h becomes the index of the first character among + , - . and the digits, and l one past the
	/// last such character; Gif.p receives both. For "$12.50" that gives h=1 and l=6. The backward
	/// scan stops at index 1, so with no such character l ends at 1.
	/// </summary>
	private static String ExtractNumber(String c)
	{
		int e = 0;
		bool f = true;

		while (f && e < c.Length)
		{
			char n = c[e];
			switch (n)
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
					f = false;
					break;
				default:
					e++;
					continue;
			}
		}

		int h, l;
		h = e;

		for (e = c.Length - 1, f = true; f && e > 0; )
		{
			char n = c[e];
			switch (n)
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
					f = false;
					break;
				default:
					e--;
					continue;
			}
		}

		l = e + 1;

		String m = Gif.p(c, h, l);
		return m;
	}

    /// <summary>
    /// Reads two hex digits per byte, so "0aff" gives {0x0A, 0xFF}. When the text starts with \x,
    /// Gif.m(c, 2) supplies the digits to decode.
    /// </summary>
    private static byte[] HexToBytes(String c)
    {
        String e = c.StartsWith("\\x") ? Gif.m(c, 2) : c;
        int f = e.Length;
        byte[] h = new byte[f / 2];
        for (var l = 0; l < f; l += 2)
        {
            h[l / 2] = Convert.ToByte(e.Substring(l, 2), 16);
        }

        return h;
    }

	private String ToText(Object c)
	{
	    String e = Convert.ToString(c, (IFormatProvider)connection.N().t());
		String f = e;
		return f;
	}

	/// <summary>
	/// Any " BC" after position 0 yields jE(0L). Otherwise the connection's converter parses the
	/// text with type code 6 and precision e.
	/// </summary>
	private jE ParseTimestamp(String c, int e, TrO f)
	{
		int h = c.IndexOf(" BC");
		jE l;
		if (h > 0)
		{
			l = new jE(0L);
		}
		else
		{
			l = (jE) connection.g().C(c, 6, e);
		}
		return l;
	}

    /// <summary>
    /// Text that is negative or starts with "0000" yields jE(0L) instead of being parsed.
    /// </summary>
    private jE ParseTime(String c) {

		jE parsed;
		jE result;

		if (c.StartsWith("-") || c.StartsWith("0000")) {
			parsed = new jE(0L);
		} else {
			parsed = (jE) connection.g().C(c, 5, 0);
		}
		result = parsed;
		return result;
	}

	private jE ParseTimeWithEra(String c) {
		jE parsed;
		jE l;
		if (c.EndsWith("BC")) {
			parsed = new jE(0L);
		} else {
			parsed = (jE) connection.g().C(c, 5, 0);
		}
		l = parsed;
		return l;
	}

	/// <summary>
	/// Queued rows give tv(true) at once. If a completion has already arrived (executing) and the
	/// queue is empty, the result is tv(false). After W has marked the end, the flag is cleared and
	/// activeRequest.qA() runs once, then the queue is checked again.
	/// </summary>
	private bool WaitForData()
    {
		lock (rowQueue)
		{
			if (rowQueue.Count > 0)
			{
				return connection.tv(true);
			}
			if (executing)
			{
				return connection.tv(false);
			}
			if (ended)
			{
				ended = false;
				if (activeRequest != null)
				{
					activeRequest.qA();
				}
			}

			if (rowQueue.Count > 0)
			{
				return connection.tv(true);
			}
		}

		lock (rowQueue)
		{
			if (rowQueue.Count > 0)
			{
				return connection.tv(true);
			}
		}

		return connection.tv(false);
	}

	/// <summary>
	/// Throws once for a pending cancel. The flag is cleared before the throw, so later calls go
	/// on.
	/// </summary>
	private void ThrowIfCanceled()
	{
		if (cancelPending)
		{
			cancelPending = false;
			throw new Exception("canceling statement due to user request");
		}
		cancelPending = false;
	}

    /// <summary>
    /// Clears any stale cancel. The hZ() result is passed on negated to AP and JS.
    /// </summary>
    private bool PrepareExecution() {

		cancelPending = false;
		bool c = this.hZ();
		return c;
	}

	private void UpdateCancelState()
	{
        var canceled = this.qi();
		cancelPending = canceled;
	}

    /// <summary>
    /// A CSC request from AP runs here first. If its C() is true, the Execute request is skipped.
    /// </summary>
    private bool SendPreamble(bool c, bool e) {

		COi request = this.AP(c, e);

        bool sent;

		if (request is CSC) {
			CSQ.x(request).qA();
			if (((CSC) request).C()) {
				sent = false;
				return sent;
			}
		}

		sent = true;
		return sent;
	}

	internal void g()
	{
		this.hD();
	}

	/// <summary>
	/// x(false) first drains or cancels whatever is left of the previous execution. The finally
	/// block refreshes the cancel flag even when sending throws.
	/// </summary>
	internal void U(bool c)
	{
		this.x(false);
		try
		{
			bool prepared = this.PrepareExecution();
			executing = false;
			bool sent = this.SendPreamble(c, !prepared);

            if (sent) {
                activeRequest = CSQ.x(this.JS(CSb.Execute, c, !prepared));
                activeRequest.qA();
            }
        }
		finally
		{
			this.UpdateCancelState();
		}
	}

	protected internal Cbf a()
	{
		Cbf c = connection;
		return c;
	}

	public void I()
	{
		this.TJ(false);
	}

	/// <summary>
	/// Returns false when no next result is staged. Otherwise the staged metadata becomes current,
	/// and O(null, null) empties the staging slot.
	/// </summary>
	public bool JZ()
    {
		bool c;
		if (this.nextResultInfo == null) {
			c = false;
		} else {
			ThrowIfCanceled();
            lock (rowQueue)
            {
				executing = false;
				this.E(this.nextResultInfo, nextBinaryMask);
				O(null, null);
			}

			c = true;
		}
		return c;
	}

	public bool eh() {
		bool c = false;
		return c;
	}

	/// <summary>
	/// A null entry in the queue counts as no row.
	/// </summary>
	private bool FetchRow()
    {
		bool hasRow;
		if (!this.WaitForData()) {
			this.currentRow = null;
			return false;
		} else {
			lock (rowQueue)
            {
            		this.currentRow = rowQueue.Dequeue();
            		hasRow = this.currentRow != null;
			}
		}

		return hasRow;
	}

	public virtual bool eq() {
		bool c = FetchRow();
		ThrowIfCanceled();
		bool e = c;
		return e;
	}

    /// <summary>
    /// c == -1 starts execution again, passing whether the active request's qL().qR().qT() holds.
    /// </summary>
    public bool ew(int c)
    {

        if (c == -1)
        {
            bool cancel = activeRequest != null && activeRequest.qL().qR().qT();
            U(cancel);
        }
        var hasData = this.WaitForData();
        return hasData;
    }

	/// <summary>
	/// Drains through x(false), releases the statement through TJ(false), calls connection.MM and
	/// empties the buffer, then throws any pending cancel.
	/// </summary>
	public void ev()
	{
		this.x(false);
		this.I();
		connection.MM();
		this.currentRow = null;
		rowQueue.Clear();

		ThrowIfCanceled();
	}

    public virtual TrO[] eP()
    {
        return this.resultInfo != null ? this.resultInfo.r() : null;
    }

    /// <summary>
    /// Returns the raw value without conversion; an index outside the columns gives null.
    /// </summary>
    public object y(int c)
    {
        var value = c >= 0 && c < this.eD() ? this.currentRow[c] : null;
        return value;
    }

    public object eb(int c)
    {
        object value = c >= 0 && c < this.eD() ? uK(c, this.eP()[c].d()) : null;
        return value;
    }

    /// <summary>
    /// e is the requested type code, and -99 returns the raw value. A value comes back unchanged
    /// when e equals the column's type and the column's mask entry is non-zero. Other values are
    /// turned into text and converted according to the column's kind.
    /// </summary>
    public object uK(int c, int e)
    {

        if (this.currentRow != null && c >= 0 && c < this.eD())
        {
            var value = this.currentRow[c];
            if (value != null && e != -99)
            {

                TrO column = eP()[c];
                if (e == column.d())
                {

                    var mask = this.U();
                    if (c < mask.Length && mask[c] != 0)
                    {
                        return value;
                    }

                    // For type 16 strings in bpchar or character columns, kN.xq processes the
                    // value; every other string is returned as is.
                    if (e == 16)
                    {
                        if (value is string)
                        {
                            String nativeType = column.LT("native type");
                            if (nativeType != null && (nativeType == "bpchar" || nativeType == "character"))
                            {
                                value = kN.xq((string)value);
                                return value;
                            }
                        }
                        return value;
                    }
                }

                int precision = column.N();
                String text = this.ToText(value);
                if (text == null)
                {
                    return null;
                }

                bool isNumeric = Cwr.O(column);

                if (isNumeric)
                {
                    // When precision equals YU.E(7), it is taken from the digits after the dot, so
                    // "3.1415" gives 4.
                    if (precision == YU.E(7))
                    {
                        int dot = text.IndexOf('.');
                        if (dot >= 0)
                        {
                            precision = text.Length - dot - 1;
                        }
                    }
                }
                else
                {
                    bool isBinary = Cwr.a(column);
                    if (isBinary)
                    {
                        byte[] bytes = HexToBytes(text);

                        // Type code 1 returns the decoded bytes; other codes go on with the
                        // converter's Fm text for them.
                        if (e == 1)
                        {
                            return bytes;
                        }

                        text = connection.g().Fm(bytes);
                    }
                    else
                    {
                        bool isRawText = Cwr.p(column);
                        if (isRawText)
                        {
                            return text;
                        }
                        bool isMoney = Cwr.E(column);

                        if (isMoney)
                        {
                            // Money text keeps only the numeric span between the outer symbols
                            // before conversion.
                            text = CQl.ExtractNumber(text);
                        }
                        else
                        {
                            if (e != 16)
                            {
                                bool isTimestamp = Cwr.Q(column);
                                if (isTimestamp)
                                {
                                    jE timestamp = ParseTimestamp(text, precision, column);
                                    if (e == 6)
                                    {
                                        return timestamp;
                                    }

                                    text = this.ToText((Object) timestamp);

                                }
                                else
                                {
                                    bool isTime = Cwr.V(column);
                                    if (isTime)
                                    {
                                        // CQx.c chooses between the two parsers. A jE is returned
                                        // directly for code 5 (time) or code 6 (timestamp);
                                        // otherwise it is turned back into text.
                                        jE time = CQx.c ? this.ParseTime(text) : this.ParseTimeWithEra(text);
                                        if (e == 5)
                                        {
                                            return time;
                                        }

                                        text = this.ToText((Object) time);

                                    }
                                }
                            }
                            else
                            {
                                // For type 16, a timestamp is formatted by the converter's Fm and
                                // returned without the final conversion.
                                bool isTimestamp = Cwr.Q(column);
                                if (isTimestamp)
                                {
                                    jE timestamp = this.ParseTimestamp(text, precision, column);
                                    text = connection.g().Fm(timestamp);
                                    return text;
                                }
                            }
                        }
                    }
                }
                // Everything else goes through the converter with the requested code and the
                // precision found above.
                return connection.g().C(text, e, precision);
            }

            return value;
        }

        return null;
    }



	public int eD()
	{
		int c = this.resultInfo == null ? 0 : this.resultInfo.C();
		return c;
	}

	public int eK()
	{
		int c = this.updateCount;
		return c;
	}

	public void eG(Ub c)
	{
	}

    /// <summary>
    /// Logs only when CSQ.f is set and a mask is given.
    /// </summary>
    public void U(short[] c, string e)
    {
        if (!CSQ.f || c == null)
            return;


        GiQ f = new GiQ(e).Yu("ResultSet #").Yu(instanceId).Yu(", binary row buffer mask: ");
        for (var h = 0; h < c.Length; h++)
        {
            if (h > 0)
            {
                f.Yu(", ");
            }

            f.Yu(c[h]);
        }

        CSQ.j(6, connection, f.ToString());
    }

	public virtual void E(RP c, short[] e) {
		resultInfo = c;
		binaryMask = e;
		U(e, "");
	}

	/// <summary>
	/// When the current metadata is an RZ, a new non-null metadata replaces it at once, staging is
	/// cleared and the result is false. Otherwise the metadata is staged for JZ and the result is
	/// true; O(null, null) clears the staging slot.
	/// </summary>
	public bool O(RP c, short[] e) {
		bool f;
		if (c != null && resultInfo is RZ) {
			E(c, e);
			O(null, null);
			f = false;
		} else {
			U(e, "(next) ");
			nextResultInfo = c;
			nextBinaryMask = e;
			f = true;
		}

		return f;
	}

	public short[] U()
	{
        var mask = this.binaryMask;
        return mask;
	}

    /// <summary>
    /// Metadata must already be set, since each row's length is checked against the column count. A
    /// row of a different size is reported through connection.d and dropped.
    /// </summary>
    public void E(object[] c)
    {
        lock (rowQueue)
        {
            if (this.resultInfo.C() != c.Length)
            {
                connection.d("Accepted row size is different", 4, new object[0]);
                return;
            }

            rowQueue.Enqueue(c);
            CSQ.d(rowQueue);
        }
    }

    /// <summary>
    /// Only the first completion per execution counts, because it sets executing, and later calls
    /// return early. From then on WaitForData stops waiting for rows that are not yet queued. The
    /// command tag is split on spaces for AD.
    /// </summary>
    public void B(string command, string error, bool checkInterrupt)
    {
		if (executing)
		{
			return ;
		}

		lock (rowQueue)
		{
			executing = true;
			try {
				updateCount = this.AD(kN.XX(command, ' '), error);
			} finally {
				CSQ.d(rowQueue);
			}
		}

		if (!checkInterrupt)
		{
			return ;
		}

		// With checkInterrupt, an interruption that x did not request is logged. The request flag
		// is cleared in both cases.
		if (!cancelRequested) {
			CSQ.j(6, connection, "Unexpected query interruption !!!");
		}

		cancelRequested = false;
	}

	public void t(long[] c)
	{
		this.Tw(c);
	}

    public int[] E()
    {
        var counts = this.hM();
        return counts;
	}

	/// <summary>
	/// Only the first call counts. It stores hK() as updateCount and sets ended, which WaitForData
	/// consumes.
	/// </summary>
	public void W() {
		if (ended) {
			return ;
		}

		lock (rowQueue)
		{
			updateCount = this.hK();
			ended = true;
		}
	}

	/// <summary>
	/// Runs only with an active request and while connection.Yf().t() holds. Without a forced
	/// cancel (c true on a CQi), it first fetches a row and stops if none comes. If the completion
	/// has already arrived, buffered rows are only cleared. Otherwise, on a forced cancel or when
	/// connection.Mq() holds, a cancel is sent through connection.d, unless a completion arrived
	/// meanwhile. The remaining rows are then read and counted until the end, hD runs, and the
	/// request is dropped. Errors are logged, not thrown.
	/// </summary>
	public void x(bool c)
	{
		this.cancelRequested = false;
		if (!connection.Yf().t()) {
			return ;
		}
		if (this.activeRequest == null) {
			return ;
		}

		int count = 0;
		bool fetched = false;
		bool drained = false;
		bool canceled = false;

        try
        {
            try
            {
                bool cancel = c && this is CQi;
                if (!cancel && !this.FetchRow())
                {
                    return;
                }

                fetched = true;
                lock (rowQueue)
                {
                    if (this.executing)
                    {
                        count = this.rowQueue.Count;
                        this.rowQueue.Clear();
                        return;
                    }
                }

                drained = true;

                if (cancel || connection.Mq())
                {
                    CSQ.Q(2, connection, "Canceling query: {0}",
                        new object[] { this is CQi ? (object) ((CQi) this).Q() : null });
                    lock (rowQueue)
                    {
                        if (!this.executing)
                        {
                            connection.d(activeRequest.qL());
                            cancelRequested = true;
                            canceled = true;
                        }
                        count = this.rowQueue.Count;
                        this.rowQueue.Clear();
                    }

                    while (this.connection.Yf().t() && this.FetchRow() && !this.ended)
                    {
                        count++;
                    }

                    this.activeRequest.qL().TP(false);

                    if (CSQ.f) {
                        CSQ.j(6, this.connection, "Sync cancel query.");
                    }
                }

                while (this.connection.Yf().t() && this.FetchRow())
                {
                    count++;
                }

                this.g();
                this.activeRequest = null;
            }
            catch (Exception p)
            {
                CSQ.Q(2, connection, "Cleaning error: {0}", new object[] { p.Message });
            }
        }
        finally
        {
            if (fetched && count > 0)
            {
                CSQ.Q(2, connection, "{0} fetched rows {1}.", new object[] { count, drained ? (canceled ? "discarded with canceling" : "discarded") : "ignored" });
            }
        }
	}

    /// <summary>
    /// With e true, the metadata is an RZ, which a later O call replaces immediately instead of
    /// staging.
    /// </summary>
    public static RP I(TrO[] c, bool e)
	{
		RP f = e ? new RZ(c) : new RP(c);
		return f;
	}


	public class RP
	{
		private TrO[] columns;

		internal RP(TrO[] c)
		{
			columns = c;
		}

		public TrO[] r()
		{
			TrO[] c = columns;
			return c;
		}

		public int C()
		{
			int c = columns == null ? 0 : columns.Length;
			return c;
		}
	}

	public sealed class RZ : RP
    {
		internal RZ(TrO[] c) : base(c)
		{
		}
	}
}
}
