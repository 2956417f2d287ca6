/*
 * Gathers parameter-bound rows for a repeated statement, cuts them into batches and executes each
 * one, and reads back a result that arrives as layouts, rows and completion events. THL builds one
 * row per RO call from its column list, binding parameters by name through d. Its AL turns the
 * collected rows into batches with G, executes each through TSx.S(false) and reports a code and an
 * exception per row through m. THZ and TSy choose the column source and the batch type, and TSy
 * stops running batches once a TSo batch reports CC. TSx keeps a queue of rows under a Monitor
 * lock on that queue: V, o, Q, Y and r fill it and mark it finished or ended, Hj, Ct, HK and DA
 * read and convert rows, and d drains or cancels the outstanding request before S runs the
 * statement again.
 */
using System;
using System.Collections.Generic;

namespace frp230P
{
    /// <summary>
    /// Statement whose column list is fixed at construction. AA accepts another statement only when
    /// both name the same target and it covers every column name here, compared in lower case.
    /// </summary>
    internal abstract class THL<TBatch>: THv where TBatch: TST
    {
        /// <summary>
        /// Creates batch number cod from the shared row list. G measures each batch's size as how
        /// much the list shrank during this call, and it stops once the list is empty.
        /// </summary>
        protected internal abstract TBatch DW(int cod, xdq<xdq<object>> _, TSN seq, Tpy briroto);
        /// <summary>
        /// Supplies the value entries that RO uses for non-parameter columns, indexed by column
        /// position.
        /// </summary>
        protected internal abstract xSq<xSv> AC(xSK syd);
        protected internal THL(Tpy ary, xSq<xSv> elt) : base(ary)
        {
            // Column names are lower-cased into a set, so names that differ only in case count
            // once; AA compares against the size of this set.
            this.columnNames = new Idc<string,object>();
            this.rows = new xdq<xdq<object>>();
            this.columns = elt;
            var syd = ary.sA().T();
            // The target name is read once here and compared by AA against other statements.
            this.targetName = syd.d();
            foreach (var lic in elt.Y())
            {
                var na2 = lic.Y().ToLower();
                columnNames.Kq(na2, (object)na2);
            }
        }

        private string targetName;
        private xSq<xSv> columns;

        private Idc<string,object>   columnNames;
        private xdq<xdq<object>> rows;

        /// <summary>
        /// Appends one bound row; rows stay here until G hands them to batches.
        /// </summary>
        protected internal void p(xdq<object> row)
        {
            this.rows.Add(row);
        }

        protected internal object d(xpZ seg, IyT scs)
        {
            var id = seg.h();
            if (!NW.CL(id) && id.StartsWith("@")) id = TTa.F(id, 1);
            object val = null;
            bool hur = false;

            foreach (var scl in scs.Y()) 
            {
                if (TTa.T(id, scl.d())) 
                {
                    val = scl.r();
                    hur = true;
                    // uW values are adjusted through Ej according to the entry's k(): 17 gives
                    // Ej(2), 5 gives Ej(1), and other codes leave the value unchanged.
                    if (val is uW)
                    {
                        if (scl.k() == 17)
                            ((uW)val).Ej(2);
                        else if (scl.k() == 5)
                            ((uW)val).Ej(1);
                    }
                    break;
                }
            }
            if (!hur) throw new Exception("Unable to bind the parameter @" + id);
            return val;
        }

        /// <summary>
        /// Returns true only when nam names the same target and its lower-cased, de-duplicated
        /// columns include every column here. Example: own columns {a, b} and nam's (A, b, a, c)
        /// give sel {a, b}, so cel is 2 and the result is true; c is ignored because it is not in
        /// columnNames.
        /// </summary>
        protected internal override bool AA(xgf nam)
        {
            var syd = nam.T();
            if (!NW.ub(this.targetName, syd.d())) return false;
            else
            {
                var sel = new Idc<string,object>();
                int cel = 0;
                foreach (var lic in syd.yv().Y())
                {
                    var na2 = lic.Y().ToLower();
                    // The sel check counts a repeated name once, so duplicates cannot push cel to
                    // the total without covering every column.
                    if (columnNames.Contains((object)na2) && !sel.Contains((object)na2))
                    {
                        sel.Kq(na2, (object)na2);
                        ++cel;
                    }
                }
                return cel == this.columnNames.h();
            }
        }

        /// <summary>
        /// Builds one row in column order. Parameter columns are bound through d; other columns
        /// take the entry at the same index in AC(syd), giving null when that entry reports nU() or
        /// has no p().
        /// </summary>
        protected internal override void RO(xSK syd, IyT scs)
        {
            var c02 = new xdq<object>();
            for (var idl = 0; idl < columns.V(); ++idl)
            {
                var c03 = columns.X(idl);
                object nip = null;
                if (c03.nK())
                {
                    nip = d((xpZ)(object)c03.nP(), scs);
                }
                else
                {
                    var c04 = AC(syd).X(idl);
                    if (!c04.nU())
                    {
                        var c05 = c04.p();
                        nip = c05 == null ? null : c05.c();
                    }
                }
                c02.Add(nip);
            }
            p(c02);
        }

        /// <summary>
        /// Executes batches in order and reports every row through m. When a batch throws, each of
        /// its rows gets code 0 with that exception, and unless seq.ST() is TgH.M the later batches
        /// are not executed; their rows are reported with cod and no exception.
        /// </summary>
        protected internal override void AL(TSN seq)
        {
            var oth = false;
            var par = false;

            xdq<TBatch> rid = G(seq);
            foreach (var aiq in rid) 
            {
                var cod = 0;
                System.Exception excep = null;
                // rol is the batch's row count, so m is called once per row whether or not the
                // batch ran.
                var rol = aiq.S();
                if (!oth)
                {
                    try 
                    {
                        ((TSx)(object)aiq).S(false);
                    } 
                    catch (System.Exception ex)
                    {
                        excep = ex;
                        par = false;
                        oth = !(seq.ST() == TgH.M);
                    }
                    // On success each row's code comes from aiq.Ai(pai); on failure every row gets
                    // 0.
                    for (int pai = 0; pai < rol; ++pai) m(excep == null ? aiq.Ai(pai) : 0, excep); 
                }
                else
                {
                    if (par) cod = 1;
                    for (int pai = 0; pai < rol; ++pai) m(cod, excep);
                }
            }
        }

        /// <summary>
        /// Splits the collected rows into batches numbered from 1. DW takes rows from the shared
        /// list, and each batch is told how many it took. Example: with 250 rows, if the first DW
        /// leaves 150, that batch gets p(100) and the loop continues until the list is empty. With
        /// no rows, one batch of size 0 is still created.
        /// </summary>
        protected internal xdq<TBatch> G(TSN sag)
        {
            var fsx = new xdq<TBatch>();
            int ral=0;
            while (true)
            {
                var n2 = this.rows.yq();
                var goh = DW(++ral, this.rows, sag, d().sC());
                goh.p(n2 - this.rows.yq());
                fsx.Add(goh);
                if (!(this.rows.yq() > 0)) break;
            }
            return fsx;
        }
    }

    /// <summary>
    /// Takes its column list from the statement itself. When that list is empty, rows are built
    /// from the statement's value groups instead.
    /// </summary>
    internal abstract class THZ : THL<TSa>
    {
        protected internal abstract TSa Db(int cod, xdq<xdq<object>> _, TSN seq, Tpy briroto);
        protected internal THZ(Tpy ary) : base(ary, ary.sA().T().yv())
        {
            // valueRows is null exactly when the statement lists columns, and in that case RO
            // falls back to the base per-column binding.
            this.valueRows = ary.sA().T().yv().V() > 0 ? null : ary.sA().xT().V();
        }
        private xSq<xSJ[]> valueRows;

        protected internal override TSa DW(int cod, xdq<xdq<object>> _, TSN seq, Tpy briroto)
        {
            var goh = Db(cod, _, seq, briroto);
            return goh;
        }

        /// <summary>
        /// Value entries come from syd's yv(), index-aligned with the columns by position.
        /// </summary>
        protected internal override xSq<xSv> AC(xSK syd)
        {
            var goh = syd.yv();
            return goh;
        }

        protected internal override void RO(xSK syd, IyT scs)
        {
            if (this.valueRows == null) base.RO(syd, scs);
            else
            {
                var par = new xdq<object>();
                for (var idl = 0; idl < valueRows.V(); ++idl)
                {
                    var bit = valueRows.X(idl);
                    for (var goh = 0; goh < bit.Length; ++goh)
                    {
                        var bar = bit[goh];
                        // Entries that are not xpZ add no value, so the row can hold fewer values
                        // than the groups have entries.
                        if (!((object)bar is xpZ)) continue;
                        var goj = (xpZ)(object)bar;
                        object nip;
                        if (goj.p())
                            nip = d(goj, scs);
                        else
                        {
                            var arf = goj.nf();
                            nip = (arf == null || arf.u() == xey.I) ? null : arf.c();
                        }
                        par.Add(nip);
                    }
                }
                p(par);
            }
        }
    }

    /// <summary>
    /// Concrete statement that creates TSR batches and can stop execution early when a TSo batch
    /// reports CC.
    /// </summary>
    internal sealed class TSy : THZ
    {
        public TSy(Tpy ary) : base(ary)
        {
            ary.Lq(NW.a());
        }

        protected internal override TSa Db(int cod, xdq<xdq<object>> _, TSN seq, Tpy briroto)
        {
            var goh = new TSR(cod, _, seq, briroto);
            return goh;
        }

        /// <summary>
        /// Reports rows the same way as THL.AL, with two additions. Each TSo batch is registered
        /// with seq's F() before it runs. A TSo batch whose CC() is true after success sets oth and
        /// par, so later batches are not run and each of their rows gets m(1, null). Example:
        /// batches A (TSo, CC true) then B: A reports its own codes and B's rows get code 1.
        /// </summary>
        protected internal override void AL(TSN seq)
        {
            var oth = false;
            var par = false;

            xdq<TSa> rid = G(seq);
            foreach (var aiq in rid) 
            {
                // Registration comes before the oth check, so it also happens for batches that are
                // then skipped.
                if ((object)aiq is TSo)
                    ((TSB)(object)seq).F().Lx((TSo)(object)aiq);

                var cod = 0;
                System.Exception excep = null;
                var rol = aiq.S();
                if (!oth)
                {
                    try 
                    {
                        ((TSx)aiq).S(false);
                        if ((object)aiq is TSo && ((TSo)(object)aiq).CC())
                        {
                            oth = true;
                            par = true;
                        }
                    } 
                    catch (System.Exception ex)
                    {
                        excep = ex;
                        par = false;
                        oth = !(seq.ST() == TgH.M);
                    }
                    for (int pai = 0; pai < rol; ++pai) m(excep == null ? aiq.Ai(pai) : 0, excep); 
                }
                else
                {
                    if (par) cod = 1;
                    for (int pai = 0; pai < rol; ++pai) m(cod, excep);
                }
            }
        }
    }

    internal abstract partial class TSx : Wf, HM
    {
        /// <summary>
        /// Numbers the instances; instanceId appears only in the mask log written by Y.
        /// </summary>
        private static int instanceCounter = 0;
        /// <summary>
        /// Rows received for the current result. Producers and readers take a Monitor lock on this
        /// queue around enqueue, dequeue and the checks of finished and ended.
        /// </summary>
        private readonly Queue<object[]> rowQueue = new Queue<object[]>();
        private readonly int instanceId = instanceCounter++;

        /// <summary>
        /// Layout and binary mask of the current result; pendingLayout and pendingMask hold the
        /// pair announced for the next result until Pn installs them.
        /// </summary>
        private aM rowLayout;
        private short[] rowMask;
        private aM pendingLayout;
        private short[] pendingMask;
        private TgJ request;
        private TSN statement;
        private object[] currentRow;
        /// <summary>
        /// finished is set by Y when the result completes. ended is set by r and cleared by
        /// HasRows, which then calls request.sx().
        /// </summary>
        private bool finished;
        private bool ended;
        private int updateCount;
        /// <summary>
        /// cancelSent records that d sent a cancel, which stops Y from logging an interruption.
        /// cancelRequested holds Cn()'s answer after S and is consumed by ThrowIfCanceled.
        /// </summary>
        private bool cancelSent;
        private bool cancelRequested;

        public abstract bool Pg();
        protected internal abstract TvR Px(Tvv per, bool epm, bool fnd);
        protected internal abstract TvR Rx(bool epm, bool fnd);
        protected internal abstract void CM();
        protected internal abstract void As(bool _);
        protected internal abstract int RD(string[] pir, string cer);
        protected internal abstract int Cj();
        protected internal abstract void Av(long[] p);
        protected internal abstract int[] CR();
        protected internal abstract bool Cy();
        protected internal abstract bool Cn();
        protected internal abstract string Cg();
        protected internal abstract string CW();
        protected internal abstract int Cb();

        private static TIe EraDateFormat = new TIe("yyyy-MM-dd GG");
        private static TIe DateFormat = new TIe("yyyy-MM-dd");

        protected internal TSx(TSN v)
        {
            this.statement = v;
        }

        /// <summary>
        /// Strips leading and trailing characters other than digits, signs, dots and commas.
        /// Example: for "$1,234.50 USD" the front scan stops at index 1 and the back scan at index
        /// 8, so TTa.N gets start 1 and end 9.
        /// </summary>
        static string TrimToNumber(string text)
        {
            int pos = 0;
            while ((pos < text.Length) && ((text[pos] != '+') && (text[pos] != '-') && (text[pos] != '.') 
                && (text[pos] != ',') && ((text[pos] < '0') || (text[pos] > '9')))) pos++;
            int start = pos;
            pos = text.Length - 1;
            while ((pos > 0) && ((text[pos] != '+') && (text[pos] != '-') && (text[pos] != '.') 
                && (text[pos] != ',') && ((text[pos] < '0') || (text[pos] > '9')))) pos--;
            int end = pos + 1;
            return TTa.N(text, start, end);
        }

        /// <summary>
        /// Turns hex text into bytes, two digits per byte, after dropping a leading backslash-x.
        /// Example: "\x0aff" gives {0x0A, 0xFF}. The text is expected to have an even number of
        /// digits.
        /// </summary>
        static byte[] HexToBytes(string s)
        {
            string hex = s.StartsWith("\\x") ? s.Substring(2) : s;
            int len = hex.Length;
            byte[] bytes = new byte[len / 2];
            for (int pos = 0; pos < len; pos += 2)
            {
                bytes[pos / 2] = Convert.ToByte(hex.Substring(pos, 2), 16);
            }
            return bytes;
        }

        private string FormatValue(object value)
        {
            // Uses the statement's format provider rather than the current culture.
            string sname = Convert.ToString(value, (IFormatProvider)this.statement.J().X());
            return sname;
        }

        /// <summary>
        /// A " BC" found after the first character makes the result uW(0); other text is parsed by
        /// B with code 6 and the given scale.
        /// </summary>
        private uW ToTimestamp(string s, int scale, xZo col)
        {
            int cer = s.IndexOf(" BC");
            if (cer > 0) return new uW(0L);
            return (uW)this.statement.T().B(s, 6, scale);
        }

        /// <summary>
        /// Text beginning with "-" or "0000" gives uW(0); other text goes through B with code 5 and
        /// scale 0.
        /// </summary>
        private uW ToDateIgnoringNegative(string s) 
        {
            if (s.StartsWith("-") || s.StartsWith("0000")) return new uW(0L);
            var x = (uW)this.statement.T().B(s, 5, 0);
            return x;
        }

        /// <summary>
        /// Like ToDateIgnoringNegative, but rejects text ending in "BC" instead; DA picks one of
        /// the two by THH.N.
        /// </summary>
        private uW ToDateIgnoringEra(string s)
        {
            if (s.EndsWith("BC")) return new uW(0L);
            var x = (uW)this.statement.T().B(s, 5, 0);
            return x;
        }

        /// <summary>
        /// Answers through statement.oW whether a row is available. Queued rows give true and a
        /// finished result gives false. An ended result is reopened by clearing ended and calling
        /// request.sx() while the lock is held. The queue is then checked again, and once more
        /// under a fresh lock, before the answer is false.
        /// </summary>
        private bool HasRows()
        {
            bool eis = false;
            try
            {
                System.Threading.Monitor.Enter(rowQueue, ref eis);
                if (rowQueue.Count > 0)
                    return this.statement.oW(true);
                else if (this.finished)
                    return this.statement.oW(false);
                else if (this.ended)
                {
                    this.ended = false;
                    if (this.request != null) this.request.sx();
                }

                if (rowQueue.Count > 0)
                    return this.statement.oW(true);
            }
            finally
            {
                if (eis)
                    System.Threading.Monitor.Exit(rowQueue);
            }

            bool eit = false;
            try
            {
                System.Threading.Monitor.Enter(rowQueue, ref eit);
                if (rowQueue.Count > 0)
                    return this.statement.oW(true);
            }
            finally
            {
                if (eit)
                    System.Threading.Monitor.Exit(rowQueue);
            }
            return this.statement.oW(false);
        }

        /// <summary>
        /// The flag is cleared before the throw, so each cancel request raises at most one
        /// exception.
        /// </summary>
        private void ThrowIfCanceled()
        {
            bool canceled = cancelRequested;
            cancelRequested = false;
            if (canceled) throw new System.Exception("canceling statement due to user request");
        }

        /// <summary>
        /// Clears any earlier cancel flag so that a new execution does not throw for a past
        /// request. Cy()'s answer is later passed, negated, to Rx and Px.
        /// </summary>
        private bool PrepareExecution()
        {
            cancelRequested = false;
            var jhw = Cy();
            return jhw;
        }

        private void UpdateCancelState()
        {
            cancelRequested = Cn();
        }

        /// <summary>
        /// Runs Rx first. When Rx yields a TvW, that response is processed through Tvg.u(...).sx(),
        /// and if its h() is true the method returns false and the main request is skipped.
        /// </summary>
        private bool TryPrepare(bool epm, bool fla)
        {
            var eik = this.Rx(epm, fla);
            if (eik is TvW)
            {
                var jhl = Tvg.u(eik);
                jhl.sx();
                if (((TvW)eik).h()) return false;
            }
            return true;
        }

        internal void S()
        {
            this.CM();
        }

        /// <summary>
        /// Executes again. d(false) first drains or cancels the previous request and clears its
        /// buffered rows; then finished is reset and Px's request is started. UpdateCancelState
        /// runs in finally, so cancelRequested reflects Cn() even when execution throws.
        /// </summary>
        internal void S(bool epm)
        {
            this.d(false);
            try
            {
                var jhw = PrepareExecution();
                this.finished = false;
                if (TryPrepare(epm, !jhw))
                {
                    this.request = Tvg.u(Px(Tvv.N, epm, !jhw));
                    this.request.sx();
                }
            }
            finally
            {
                this.UpdateCancelState();
            }
        }

        protected internal TSN m()
        {
            TSN res = this.statement;
            return res;
        }

        public virtual bool Cq()
        {
            bool jia = false;
            return jia;
        }

        public void N()
        {
            As(false);
        }

        /// <summary>
        /// Moves to the next result announced by o. It installs the pending layout and mask, clears
        /// them through o(null, null), and resets finished so rows can be read again. Returns false
        /// when nothing is pending.
        /// </summary>
        public bool Pn()
        {
            if (this.pendingLayout == null) return false;
            ThrowIfCanceled();
            bool eis = false;
            try
            {
                System.Threading.Monitor.Enter(rowQueue, ref eis);
                this.finished = false;
                V(pendingLayout, pendingMask);
                this.o(null, null);
            }
            finally
            {
                if (eis)
                    System.Threading.Monitor.Exit(rowQueue);
            }
            return true;
        }

        public bool HM()
        {
            return false;
        }

        /// <summary>
        /// HasRows is checked before the lock and the queue is read after it. With peek set the row
        /// stays queued for the next call; otherwise it is removed. currentRow becomes null when no
        /// row is available.
        /// </summary>
        private bool NextRow(bool peek)
        {
            if (!this.HasRows())
            {
                currentRow = null;
                return false;
            }
 
            bool eis = false;
            try
            {
                System.Threading.Monitor.Enter(rowQueue, ref eis);
                currentRow = peek ? rowQueue.Peek() : rowQueue.Dequeue();
                return currentRow != null;
            }
            finally
            {
                if (eis)
                    System.Threading.Monitor.Exit(rowQueue);
            }
        }

        /// <summary>
        /// Cancel is checked after the fetch, so a pending cancel throws even when a row was found.
        /// </summary>
        protected internal virtual bool Ct()
        {
            bool res = this.NextRow(true);
            ThrowIfCanceled();
            return res;
        }

        public virtual bool Hj()
        {
            bool res = this.NextRow(false);
            ThrowIfCanceled();
            return res;
        }

        /// <summary>
        /// Only dir -1 re-executes, passing whether the last request's sD().sU().sn() holds (false
        /// with no request). Every direction then reports HasRows.
        /// </summary>
        public bool HK(int dir)
        {
            if (dir == -1) this.S(request != null && request.sD().sU().sn());

            return this.HasRows();
        }

        /// <summary>
        /// Closes the result: drains the request, calls As(false) and statement.SO(), and drops
        /// buffered rows. The cancel check comes last, so cleanup finishes before any exception.
        /// </summary>
        public void HR()
        {
            this.d(false);
            this.N();
            this.statement.SO();
            this.currentRow = null;
            this.rowQueue.Clear();
            this.ThrowIfCanceled(); // -- throw if cancelled !!
        }

        public xZo[] Hy()
        {
            var r = rowLayout != null ? rowLayout.N() : null;
            return r;
        }

        /// <summary>
        /// True only for a real layout: the aa placeholder and a missing layout both give false,
        /// and r uses this answer to decide whether to reset finished.
        /// </summary>
        protected internal bool e()
        {
            return rowLayout != null && !(rowLayout is aa);
        }

        public aM.aU[] V()
        {
            var r = rowLayout != null ? rowLayout.X() : null;
            return r;
        }

        public int[] k()
        {
            var r = rowLayout != null ? rowLayout.c() : null;
            return r;
        }

        /// <summary>
        /// Raw stored value at coi, or null for an index outside the layout.
        /// </summary>
        public object e(int coi)
        {
            object epp = (coi >= 0 && coi < this.Hn()) ? this.currentRow[coi] : null;
            return epp;
        }

        /// <summary>
        /// Converts to the column's own type code, as given by G().
        /// </summary>
        public object HU(int coi) 
        {
            object epp = (coi >= 0 && coi < this.Hn()) ? this.DA(coi, this.Hy()[coi].G()) : null;
            return epp;
        }

        /// <summary>
        /// Converts the current row's value at coi to type code ecd. A null value or ecd -99
        /// returns the raw value. When ecd equals the column's code, binary-masked columns and code
        /// 16 also return it raw, and code 23 trims trailing whitespace. All other cases format the
        /// value as text, adjust the text by column kind, and parse it with statement.T().B(txt,
        /// ecd, prc).
        /// </summary>
        public object DA(int coi, int ecd)
        {
            if (this.currentRow == null || coi < 0 || coi >= this.Hn())
                return null;
            var val = this.currentRow[coi];
            if (val == null || ecd == -99)
                return val;

            var col = this.Hy()[coi];
            var jaf = this.V()[coi];

            if (ecd == col.G())
            {
                var msk = this.Q();
                // && binds tighter than ||, so code 16 returns the raw value whatever the mask
                // says.
                if (coi < msk.Length && msk[coi] != 0 || ecd == 16)
                    return val;
                else if (ecd == 23)
                {
                    var trm = (string)val;
                    // TrimEnd with an empty array removes trailing whitespace.
                    return trm.TrimEnd(new char[] {});
                }
            }

            var prc = col.T();
            string txt = this.FormatValue(val);
            if (txt == null) return null;

            // Kind N keeps the column's scale, unless the column had a "native scale" attribute,
            // which makes prc -1.
            if (jaf == aM.aU.N)
                prc = (this.k()[coi] == -1) ? -1 : prc;
            else if (jaf == aM.aU.b || jaf == aM.aU.s)
            {
                byte[] vlu = HexToBytes(txt);
                if (ecd == 1) return vlu;
                txt = this.statement.T().kt(vlu);
            }
            else if (jaf == aM.aU.t)
            {
                return txt;
            }
            else if (jaf == aM.aU.Y)
            {
                txt = TrimToNumber(txt);
            }
            else if (ecd == 16 && jaf == aM.aU.X)
            {
                var iin = ToTimestamp(txt, prc, col);
                return this.statement.T().kt(iin);
            }
            else if (jaf == aM.aU.X)
            {
                var iin = ToTimestamp(txt, prc, col);
                if (ecd == 6) return iin;
                txt = this.FormatValue(iin);
            }
            else if (ecd != 16 && jaf == aM.aU.l)
            {
                var iin = THH.N ? ToDateIgnoringNegative(txt) : ToDateIgnoringEra(txt);
                if (ecd == 5) return iin;
                txt = this.FormatValue(iin);
            }

            var out0 = this.statement.T().B(txt, ecd, prc);
            return out0;
        }

        /// <summary>
        /// Column count of the current layout, or 0 before any layout; the bounds checks in e, HU
        /// and DA use it.
        /// </summary>
        public int Hn()
        {
            int X = (this.rowLayout == null ? 0 : this.rowLayout.l());
            return X;
        }

        public int Hg()
        {
            int Y = (this.updateCount);
            return Y;
        }

        public void HM(ZB ivl)
        {
        }

        /// <summary>
        /// Logs the mask as "ResultSet #&lt;id&gt;, binary row buffer mask: a, b, ..." after the
        /// prefix cer, only when Tvg.b is set and a mask is given.
        /// </summary>
        public void Y(short[] rle, string cer)
        {
            if (Tvg.b && rle != null)
            {
                var scw = new TTK(cer).tA("ResultSet #").tA(instanceId).tA(", binary row buffer mask: ");
                for (int pir=0; pir<rle.Length; ++pir) 
                {
                    if (pir>0) scw.tA(", ");
                    scw.tA(rle[pir]);
                }
                Tvg.Y(6, this.statement, scw.ToString());
            }
        }

        /// <summary>
        /// Installs a layout and mask at once, replacing the current pair.
        /// </summary>
        public virtual void V(aM row, short[] msk)
        {
            this.rowLayout = row;
            this.rowMask = msk;
            this.Y(msk, "");
        }

        /// <summary>
        /// Announces a layout. When the current one is the aa placeholder, the new one replaces it
        /// at once and false is returned. Otherwise the pair is parked as pending for Pn and true
        /// is returned, so o(null, null) just clears the pending pair.
        /// </summary>
        public bool o(aM row, short[] msk)
        {
            if (row != null && this.rowLayout is aa)
            {
                this.V(row, msk);
                this.o(null, null);
                return false;
            }
            else
            {
                this.Y(msk, "(for next result) ");
                this.pendingLayout = row;
                this.pendingMask = msk;
                return true;
            }
        }

        public short[] Q()
        {
            var r = this.rowMask;
            return r;
        }

        /// <summary>
        /// Adds a received row. A row whose length differs from the layout's column count is
        /// reported through statement.c and dropped, which keeps DA's column indexing valid.
        /// </summary>
        public void Q(object[] row)
        {
            bool eis = false;
            try
            {
                System.Threading.Monitor.Enter(rowQueue, ref eis);

                if (this.rowLayout.l() != row.Length)
                {
                    this.statement.c(4, Ka.o, "Accepted row size is different than expected size.", new object[] {});
                    return;
                }

                rowQueue.Enqueue(row);
                Tvg.I(rowQueue);
            }
            finally
            {
                if (eis)
                    System.Threading.Monitor.Exit(rowQueue);
            }
        }

        /// <summary>
        /// Marks the result finished and stores RD's update count, with sql split on spaces; once
        /// finished, further calls return at once. Tvg.I runs on the queue even if RD throws. When
        /// wua is set, the interruption is logged unless d had sent a cancel, and cancelSent is
        /// reset either way.
        /// </summary>
        public void Y(string sql, string cst, bool wua)
        {
            if (this.finished) return;

            bool eis = false;
            try
            {
                System.Threading.Monitor.Enter(rowQueue, ref eis);

                this.finished = true;

                try 
                {
                    this.updateCount = this.RD(NW.Vs(sql, ' '), cst);
                } 
                finally
                {
                    Tvg.I(rowQueue);
                }
            }
            finally
            {
                if (eis)
                    System.Threading.Monitor.Exit(rowQueue);
            }

            if (wua)
            {
                if (!cancelSent) Tvg.Y(6, this.statement, "Unexpected query interruption !!!");
                cancelSent = false;
            }
        }

        public void c(long[] bcn)
        {
            Av(bcn);
        }

        public int[] w()
        {
            var r = CR();
            return r;
        }

        /// <summary>
        /// Marks the current stream ended and stores Cj()'s update count; HasRows later clears
        /// ended and calls request.sx(). With no real layout (none or aa), finished is also reset.
        /// </summary>
        public void r()
        {
            if (this.ended) return;

            bool eis = false;
            try
            {
                System.Threading.Monitor.Enter(rowQueue, ref eis);

                this.updateCount = this.Cj();
                this.ended = true;

                if (!this.e()) this.finished = false;
            }
            finally
            {
                if (eis)
                    System.Threading.Monitor.Exit(rowQueue);
            }
        }

        /// <summary>
        /// Drains the outstanding request. It returns at once when statement.Sh().c() is false or
        /// there is no request. One row is read first, and with no row it returns; cxq is honoured
        /// only on TSI. A finished result only has its queue cleared. Otherwise, when cxq or
        /// statement.Ih() holds, a cancel is sent unless the result finished meanwhile, and rows
        /// are read until none remain. Errors are logged, not thrown.
        /// </summary>
        public void d(bool cxq)
        {
            this.cancelSent = false;
            if(!statement.Sh().c()) return;
            if (request == null) 
            {
                return;
            }

            int n = 0;
            bool cxu = false, xqp = false, slr = false;
            try
            {
                cxq = cxq && this is TSI;
                if (!cxq && !this.NextRow(false)) return;
                cxu = true;
                bool eis = false;
                try 
                {
                    System.Threading.Monitor.Enter(rowQueue, ref eis);

                    // On this path the request stays set and S is not called; buffered rows are
                    // dropped and logged as ignored.
                    if (finished)
                    {
                        n = rowQueue.Count;
                        rowQueue.Clear();
                        return;
                    }
                }
                finally
                {
                    if (eis)
                        System.Threading.Monitor.Exit(rowQueue);
                }

                xqp = true;
                if (cxq || statement.Ih())
                {
                    Tvg.w(2, statement, "Canceling query: {0}", this is TSI ? (object)((TSI)this).G() : null);

                    bool jmk = false;
                    try 
                    {
                        System.Threading.Monitor.Enter(rowQueue, ref jmk);

                        if (!finished)
                        {
                            statement.k(request.sD());
                            cancelSent = true;
                            slr = true;
                        }

                        n = rowQueue.Count;
                        rowQueue.Clear();    
                    }
                    finally
                    {
                        if (jmk)
                            System.Threading.Monitor.Exit(rowQueue);
                    }

                    while(statement.Sh().c() && NextRow(false) && !this.ended) n++;
                    // Runs after the post-cancel loop, which stops when the link closes, no row is
                    // left, or r marks the result ended.
                    request.sD().sP();

                    if (Tvg.b) Tvg.Y(6, statement, "Sync cancel query.");
                } 
                while(statement.Sh().c() && NextRow(false)) n++;

                // After every remaining row is read, CM runs through S() and the request is
                // dropped, so a later d returns early.
                this.S();
                request = null;
            } 
            catch (System.Exception exu)
            {
                Tvg.w(2, statement, "Cleaning error: {0}", exu.Message);
            }
            finally
            {
                // The log word records the path taken: ignored when the result was already
                // finished, discarded when rows were drained without a cancel, and discarded with
                // canceling when a cancel was sent.
                if (cxu && n > 0)
                    Tvg.w(2, statement, "{0} fetched rows {1}.", n, xqp ? (slr ? "discarded with canceling" : "discarded") : "ignored");
            }
        }
        
        /// <summary>
        /// seq selects the aa placeholder, which o replaces with the next announced layout and e()
        /// does not count as real.
        /// </summary>
        public static aM T(xZo[] yc, bool seq)
        {
            var c = seq ? new aa(yc) : new aM(yc);
            return c;
        }

        public partial class aM
        {
            /// <summary>
            /// Column list with a kind and a scale flag per column, computed once at construction;
            /// DA reads both by column index.
            /// </summary>
            private xZo[] columns;
            private aU[] kinds;
            private int[] scaleFlags;
            
            internal aM(xZo[] coi)
            {
                this.columns = coi;
                // With null columns, kinds and scaleFlags stay null and l() reports 0.
                if (coi == null) return;
                
                this.kinds = new aU[coi.Length];
                this.scaleFlags = new int[coi.Length];
                for (int jbo=0; jbo<coi.Length; ++jbo)
                {
					xZo blu = coi[jbo];
					// Predicates are tried in order and the first match sets the kind, so a column
					// matching several gets the earliest one; unmatched columns get aU.S.
					if (Teo.u(blu)) this.kinds[jbo] = aU.N;
					else if (Teo.m(blu)) this.kinds[jbo] = aU.Y;
					else if (Teo.c(blu)) this.kinds[jbo] = aU.b;
					else if (Teo.S(blu)) this.kinds[jbo] = aU.t;
					else if (Teo.G(blu)) this.kinds[jbo] = aU.X;
					else if (Teo.h(blu)) this.kinds[jbo] = aU.l;
					else if (Teo.B(blu)) this.kinds[jbo] = aU.s;
					else this.kinds[jbo] = aU.S;
					// -1 marks a column with a "native scale" attribute, and DA then passes -1 as
					// the scale for kind N.
					this.scaleFlags[jbo] = (blu.Rt("native scale") == null) ? 0 : -1;
                }
            }

            public xZo[] N()
            {
                var r = this.columns;
                return r;
            }

            public aU[] X()
            {
                var r = this.kinds;
                return r;
            }

            public int[] c()
            {
                var r = this.scaleFlags;
                return r;
            }

            public int l()
            {
                int res = (this.columns == null ? 0 : this.columns.Length);
                return res;
            }
        }

        /// <summary>
        /// Adds nothing to aM; its type alone marks the placeholder layout that o swaps out and e()
        /// ignores.
        /// </summary>
        public sealed class aa : aM
        {
            internal aa(xZo[] yc) : base(yc) {}
        }
    }
}
