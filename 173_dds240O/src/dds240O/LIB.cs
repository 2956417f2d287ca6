/*
 * LIB fetches query pages on a background thread and writes each page's rows into a Lkj buffer as
 * string columns. The constructor picks the column list and sizes the buffer from the PageSize
 * setting. d starts FetchLoop once; FetchLoop calls FetchNextPage for the first page, then again
 * while the brx queue holds tokens. Each page can queue the "rows@next" token from its last row,
 * plus any tokens in the state store's "tokenlist". When the loop ends, normally or by error,
 * buffer.n() is called, and a failure is kept for C or in brt.
 */
using System;
using System.Threading;

namespace dds240O {
    internal sealed class LIB : LIk {
        /// <summary>
        /// Stays true until the first FetchNextPage finishes, so FetchLoop fetches once even when
        /// the brx queue starts empty.
        /// </summary>
        private bool pendingFirstPage;
        private int timeoutMillis;
        private string nextToken;
        private string[] columns;
        /// <summary>
        /// Holds the token sent with the latest request; rp returns it, and FetchNextPage uses it
        /// to avoid queueing the same token again.
        /// </summary>
        private string currentToken = null;
        private Lkj buffer;
        private Thread worker = null;
        private nX connection;
        private gOR table;
        private System.Exception failure;

        public LIB(PU owner, nX connection, OOg operation, Oky inputs, me metadata, gOR table, object state, int flags) : base(owner, connection, operation, inputs, metadata, table, state, flags) {
            this.table = table;
            this.connection = connection;
            this.buffer = new Lkj(connection.XM((ggB) 102, 15), connection);
            this.timeoutMillis = (jd.WU(connection.LM("Timeout"), -1) * 1000);
            // The Timeout setting is multiplied by 1000, so 30 becomes 30000; a result of zero or
            // less becomes -1.
            this.timeoutMillis = this.timeoutMillis <= 0 ? -1 : this.timeoutMillis;
            this.pendingFirstPage = true;
            InitializeBuffer();
        }

        public override bool rH() {
            throw new kR("", PH.h("Feature is not supported.", new object[0]));
        }

        public Lkj Y() {
            var result = this.buffer;
            return result;
        }

        public override string rp() {
            var token = currentToken;
            return token;
        }

        /// <summary>
        /// Empty tokens are ignored, and a token equal to the last one queued here is dropped. For
        /// example, "a","a" queues once, while "a","b","a" queues three times.
        /// </summary>
        public override void tW(string token) {
            if (jd.tP(token)) {
                return;
            }
            if (jd.tP(nextToken) || !nextToken.Equals(token)) {
                this.brx.Enqueue(token);
                this.nextToken = token;
            }
        }

        /// <summary>
        /// The worker is interrupted only if d has started it; base.Kz runs in finally, so it still
        /// runs if Interrupt throws.
        /// </summary>
        public override void Kz() {
            try {
                if (worker != null) {
                    worker.Interrupt();
                }
            } finally {
                base.Kz();
            }
        }

        /// <summary>
        /// The worker is created only on the first call, so later calls do nothing; IsBackground
        /// keeps it from holding the process open.
        /// </summary>
        public void d() {
            if (worker == null) {
                worker = new Thread(this.FetchLoop);
                worker.IsBackground = true;
                worker.Start();
            }
        }

        private static readonly string AffectRowsColumn = "AffectRows";

        public System.Exception C() {
            System.Exception error = this.failure;
            return error;
        }

        protected internal override LCd<OWV> jp() {
            throw new kR("", PH.h("Feature is not supported.", new object[0]));
        }

        private bool HasPendingTokens() {
            if (brx.Count > 0) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs on the worker thread. A queued token produces a request built from LIk.a(base.Q)
        /// with "rows@next" set; with no token, base.Q itself is sent, which is what happens for
        /// the first page.
        /// </summary>
        private void FetchNextPage() {
            string token = null;
            if (brx.Count > 0) {
                token = brx.Dequeue();
            }

            Oky request;
            if (!jd.tP(token)) {
                request = LIk.a(base.Q);
                request.T(("rows@next"), token);
                currentToken = token;
            } else {
                request = base.Q;
            }

            // A brs of zero marks the start of the run; the start time is taken and the base.P row
            // total is reset before the first page is counted.
            if (brs == 0) {
                brs = OkX.Y();
                base.P = 0;
            }

            LCd<OWV> rows = null;
            Us pageSpan = Un.v.T(LIt.n + ".paging.nextpage");
            try {
                pageSpan.d();
                Lgj call = D.o(h, brr, request);
                LIk.T(connection, call);
                rows = call.KI();
                base.P += rows.jD();
                pageSpan.a(("page.size"), ("" + base.P));
                // Only the last row is checked for a next token, and it is queued only if it
                // differs from the token just used.
                if (rows.jD() > 0) {
                    WriteRows(buffer, rows);
                    OWV lastRow = rows.rc(rows.jD() - 1);
                    token = lastRow.WH("rows@next");
                    if (!jd.tP(token) && (jd.tP(currentToken) || !currentToken.Equals(token))) {
                        brx.Enqueue(token);
                    }
                }
            } finally {
                if (pageSpan != null) {
                    ((System.IDisposable) pageSpan).Dispose();
                }
            }

            // The state store's token list is read and appended after each page, not once per run.
            if (h.qe("statestore") != null) {
                LOk stateStore = ((LOk) this.h.qe("statestore"));
                LIU tokenList = (LIU) stateStore.Ky("tokenlist");
                if (tokenList != null) {
                    string[] tokens = tokenList.F();
                    for (int i = 0; i < tokens.Length; i++) {
                        brx.Enqueue((tokens[i]));
                    }
                }
            }

            if (brx.Count > 0) {
                nextToken = brx.Peek();
            } else {
                nextToken = null;
            }

            LogPage(nextToken, rows.jD());
            brs = OkX.Y();
            this.pendingFirstPage = false;
        }

        private void InitializeBuffer() {
            // A schema kind of 1 uses the table's column names; any other kind writes the single
            // AffectRows column.
            if (this.table.B().s() == (gtU) 1) {
                columns = GetColumnNames();
            } else {
                columns = new string[] { AffectRowsColumn };
            }
            string pageSizeValue = connection.LM("PageSize");
            if (pageSizeValue != null) {
                try {
                    int pageSize = int.Parse(pageSizeValue);

                    // Buffer capacity is page size times column count; for example, PageSize 500
                    // with 4 columns gives 2000. A PageSize that is not a number is ignored, and
                    // OA is not called.
                    buffer.OA((pageSize) * columns.Length, this.columns);
                } catch (System.Exception) {
                }
            }
        }

        private string[] GetColumnNames() {
            LzX schema     = this.table.B();
            Lyk<string> names = schema.C().F();
            string[] result = new string[names.a()];
            for (int i = 0; i < names.a(); i++) {
                result[i] = names.d(i);
            }

            return result;
        }

        /// <summary>
        /// Each row starts with writer.ru(), and each column is written by index as its string
        /// value, or null. The writer goes back to the target through KW only after all rows are
        /// written.
        /// </summary>
        private void WriteRows(Lkj target, LCd<OWV> rows) {
            Lgs writer      = target.rq();
            Okz<OWV> iterator = rows.a();
            try {
                while (iterator.MoveNext()) {
                    OWV row = iterator.Current;
                    writer.ru();
                    for (int i = 0; i < this.columns.Length; i++) {
                        object value = row.WH(this.columns[i]);
                        writer.OS(i, (value == null ? null : value.ToString()));
                    }
                }
            } finally {
                if (iterator != null) {
                    ((System.IDisposable) iterator).Dispose();
                }
            }

            target.KW(writer);
        }

        private void LogPage(string token, int count) {
            sL.E(connection, token, count, brs);
        }

        /// <summary>
        /// The loop stops once the first page is done and no tokens remain. An LOU error is stored
        /// in brt when ThrowsKeyNotFound is set, and any other error goes to failure for C.
        /// buffer.n() runs in finally on every path.
        /// </summary>
        private void FetchLoop() {
            try {
                while (true) {
                    if (this.pendingFirstPage || HasPendingTokens()) {
                        FetchNextPage();
                    } else {
                        break;
                    }
                }
            } catch (System.Exception error) {
                if (jd.Ub(error, typeof(LOU)) && connection.Xt("ThrowsKeyNotFound", false)) {
                    brt = error;
                } else {
                    this.failure = error;
                }
            } finally {
                this.buffer.n();
            }
        }
    }
}
