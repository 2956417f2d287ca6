/*
 * Turns queued rows and statements into size-limited SQL batches, times out running queries, paces
 * incoming server data, runs a SCRAM login and parses server packets. The insert, delete and
 * script builders share one loop: take items from the front of a caller's list while the text
 * stays under connection.I(), as lowered by BatchSizeLimiter, and leave the overflow queued.
 * PgQueryContext carries statement, tag and mode and can run QueryTimeoutTimer on its own thread.
 * PgMessageStream throttles receipt against a window that ReceiveBufferTuner resizes, and
 * PgServerMessage.Read pulls packets from it. ScramAuthenticator needs its three message methods
 * called in order.
 */
namespace fpp240k {
    using System;
    using System.Data;
    using System.IO;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Transactions;
    using System.Windows.Forms;
    using System.Security.Cryptography;
    using System.Data.SqlTypes;
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;
    using System.Resources;
    using System.ComponentModel.Design;

    /// <summary>
    /// Tracks the byte limit for one batch. maxLength is the ceiling passed in, shrunkLength is the
    /// value saved at the latest checkpoint, and encodingName names the encoding used to measure
    /// the SQL. Callers pass an iteration count that rises by one from 0.
    /// </summary>
    internal class BatchSizeLimiter {
        private int maxLength;
        private int shrunkLength;
        private string encodingName;

        public BatchSizeLimiter(int a, string b) {
            maxLength = a;
            shrunkLength = a;
            encodingName = b;
        }

        /// <summary>
        /// Shrinks the byte limit only at iterations 100, 500 and 1000. The limit is reduced in
        /// proportion to how many more encoded bytes than characters the SQL has so far. For
        /// example, with limit 1000, 400 chars and 500 bytes, the ratio is 0.25 and the limit
        /// becomes 750. Elsewhere the last computed limit is returned, or the full one before 100.
        /// </summary>
        public int GetLimit(NpD a, int b) {
            int limit = maxLength;
            bool isCheckpoint = false;
            foreach (int checkpoint in Checkpoints) {
                if (checkpoint == b) {
                    isCheckpoint = true;
                    break;
                }
            }

            if (!isCheckpoint) {
                // Between checkpoints the count alone picks the answer: below 100 the full limit,
                // and after 100 the value saved at the latest checkpoint. For example, iterations
                // 101 to 499 all reuse the limit computed at 100.
                return b > Checkpoints[0] ? shrunkLength : limit;
            }

            // The whole text built so far is encoded at each checkpoint, so the ratio covers every
            // row appended up to this point.
            byte[] bytes = System.Text.Encoding.GetEncoding(encodingName).GetBytes(a.ToString());
            float ratio = (float)(bytes.Length - a.E()) / (float)a.E();
            // When the encoded size does not exceed the character count, the limit stays at
            // maxLength. A later checkpoint can therefore raise a limit that an earlier one
            // shrank.
            if (ratio > 0f) {
                limit = (int)(limit - limit * ratio);
            }

            shrunkLength = limit;
            return limit;
        }

        /// <summary>
        /// These are the iterations at which GetLimit re-measures. Checkpoints[0] also separates
        /// the unshrunk start from the later iterations.
        /// </summary>
        private static int[] Checkpoints = { 100, 500, 1000 };
    }

    /// <summary>
    /// Pairs SQL text with statementInfo, which Mk passes to every Hew it creates along with the
    /// two flags and this statement.
    /// </summary>
    internal sealed class PgStatement : NAe {
        private NNe statementInfo;

        protected internal PgStatement(string a, NNe c, NBq e, NGy i) : base(a, e, i) {
            statementInfo = c;
        }

        protected internal override HeH Mk(Hey a, bool c, bool e) {
            HeH i = new Hew(statementInfo, c, e, Qs(), H(), this);
            return i;
        }
    }

    /// <summary>
    /// Renders rows as literal values inside one INSERT and removes rows from the front of the
    /// shared list as they are used. A caller that repeats ej until the list is empty gets one
    /// statement per call.
    /// </summary>
    internal sealed class PgBatchInsert : NAH {
        protected internal PgBatchInsert(int c, LpZ<LpZ<object>> e, NBq i, NGy j) : base(c, e, i, j) {
        }

        protected internal override string ri() {
            string c = "INSERT INTO ";
            return c;
        }

        protected internal override string rZ() {
            string c = " VALUES ";
            return c;
        }

        /// <summary>
        /// Appends '(row)' groups, separated by ', ', after the text from base.ej. NqM.m gets a
        /// null parameter collection here. Example: with rows r1, r2 and r3, if adding r3 passes
        /// the limit, the result holds r1 and r2 and r3 stays first in the list.
        /// </summary>
        protected internal override NpD ej(int c, LpZ<LpZ<object>> rows, string tableName, LGe<LAT> columns, NBq connection) {
            NpD sql = base.ej(c, rows, tableName, columns, connection);
            bool hasRows = false;
            int lastLength = 0;
            // The limit from connection.I() is only a start value. The limiter replaces it on each
            // pass and measures bytes with the encoding named by connection.Oh().
            int limit = connection.I();
            int iteration = 0;
            BatchSizeLimiter limiter = new BatchSizeLimiter(limit, connection.Oh());
            while (rows.Pc() > 0) {
                // The limit is fetched before the row is appended, so a checkpoint measures the
                // text without the current row.
                limit = limiter.GetLimit(sql, iteration++);
                LpZ<object> row = rows.ck(0);
                if (hasRows) {
                    sql.bY(", (");
                }
                else {
                    sql.bY("(");
                }

                NqM.m(null, connection, sql, row);
                sql.bY(")");
                hasRows = true;
                // Truncating back to lastLength drops the partial row. The first row is always
                // kept, even if it overflows, so the prefix stays and the row is consumed.
                if (sql.E() > limit && lastLength > 0) {
                    sql.y(lastLength);
                    break;
                }

                // A row is removed only after it fits or is the first row, so a caller looping until the
                // list is empty sees each row exactly once.
                rows.RemoveAt(0);
                lastLength = sql.E();
            }

            return sql;
        }
    }

    /// <summary>
    /// Uses the same row loop as PgBatchInsert, but renders rows through NqM.m with a shared NqM.JN
    /// collection. The entries of that collection are copied into this statement's Ql() list.
    /// </summary>
    internal sealed class PgParameterizedBatchInsert : NAH {
        protected internal PgParameterizedBatchInsert(int c, LpZ<LpZ<object>> e, NBq i, NGy j) : base(c, e, i, j) {
        }

        /// <summary>
        /// Copies only the entries from index Ql().L() onward, treating parameters as a list that
        /// grows only at its end. Example: if Ql().L() is 3 and parameters holds 5 entries, indices
        /// 3 and 4 are added.
        /// </summary>
        private void AddNewParameters(LpZ<eHN> parameters) {
            for (int index = Ql().L(); index < parameters.Pc(); index++) {
                Ql().Add(parameters.ck(index));
            }
        }

        protected internal override string ri() {
            string c = "INSERT INTO ";
            return c;
        }

        protected internal override string rZ() {
            string c = " VALUES ";
            return c;
        }

        protected internal override NpD ej(int c, LpZ<LpZ<object>> rows, string tableName, LGe<LAT> columns, NBq connection) {
            NpD sql = base.ej(c, rows, tableName, columns, connection);
            Qe();
            bool hasRows = false;
            int lastLength = 0;
            int limit = connection.I();
            int iteration = 0;
            BatchSizeLimiter limiter = new BatchSizeLimiter(limit, connection.Oh());
            NqM.JN parameters = new NqM.JN();
            while (rows.Pc() > 0) {
                limit = limiter.GetLimit(sql, iteration++);
                LpZ<object> row = rows.ck(0);
                if (hasRows) {
                    sql.bY(", (");
                }
                else {
                    sql.bY("(");
                }

                // Entries from earlier rows are copied at the start of each pass, one row behind
                // rendering. The copy after the loop picks up the entries of the last kept row.
                this.AddNewParameters(parameters.f());
                NqM.m(parameters, connection, sql, row);
                sql.bY(")");
                hasRows = true;
                if (sql.E() > limit && lastLength > 0) {
                    // Returns before the final parameter copy, so parameters made for the dropped
                    // row are not carried into this statement. The first row is always kept.
                    sql.y(lastLength);
                    return sql;
                }

                rows.RemoveAt(0);
                lastLength = sql.E();
            }

            this.AddNewParameters(parameters.f());
            return sql;
        }
    }

    /// <summary>
    /// Builds DELETE FROM table WHERE ("a","b") IN ((1,2), (3,4)) from the key columns and removes
    /// rows from the list with the same limit loop as the inserts.
    /// </summary>
    internal sealed class PgBatchDelete : NAN {
        protected internal PgBatchDelete(int c, LGe<LAT> e, LpZ<LpZ<object>> i, NBq j, NGy l) : base(c, i, e, j, l) {
        }

        protected internal override NpD ej(int c, LpZ<LpZ<object>> rows, string tableName, LGe<LAT> columns, NBq connection) {
            NpD sql = new NpD();
            sql.bY("DELETE FROM ").bY(tableName).bY(" WHERE (");
            bool hasColumns = false;
            LGH<LAT> columnEnumerator = columns.T();
            try {
                while (columnEnumerator.MoveNext()) {
                    LAT column = columnEnumerator.Current;
                    if (hasColumns) {
                        sql.bY(",");
                    }

                    // Each column name goes through NAe.d and is wrapped in double quotes, and the
                    // names are joined by a bare comma. The enumerator is disposed in finally even
                    // if a name throws.
                    sql.bY('"').bY(NAe.d(column.L())).bY('"');
                    hasColumns = true;
                }
            }
            finally {
                if (columnEnumerator != null) {
                    ((IDisposable)columnEnumerator).Dispose();
                }
            }

            // The prefix up to "IN (" is complete before the loop, so the checkpoints and the size
            // check also count the column list.
            sql.bY(") IN (");
            bool hasRows = false;
            int lastLength = 0;
            int limit = connection.I();
            int iteration = 0;
            BatchSizeLimiter limiter = new BatchSizeLimiter(limit, connection.Oh());
            while (rows.Pc() > 0) {
                limit = limiter.GetLimit(sql, iteration++);
                LpZ<object> row = rows.ck(0);
                if (hasRows) {
                    sql.bY(", (");
                }
                else {
                    sql.bY("(");
                }

                NqM.m(null, connection, sql, row);
                sql.bY(")");
                hasRows = true;
                if (sql.E() > limit && lastLength > 0) {
                    sql.y(lastLength);
                    break;
                }

                rows.RemoveAt(0);
                lastLength = sql.E();
            }

            // Closes the IN list that was opened before the loop, whether the loop stopped on
            // overflow or because the list became empty.
            NpD result = sql.bY(")");
            return result;
        }

        /// <summary>
        /// Returns vZ() only when c is 0, and 0 for any other c.
        /// </summary>
        public override int FM(int c) {
            int e = c == 0 ? this.vZ() : 0;
            return e;
        }
    }

    /// <summary>
    /// Joins queued statement strings into one script under the byte limit before the base
    /// constructor runs. batchCount is only stored and returned through SetBatchCount and
    /// GetBatchCount.
    /// </summary>
    internal sealed class PgBatchScript : NAe {
        private int batchCount = 0;

        protected internal PgBatchScript(NqT a, NBq c, NGy e) : base(BuildScript(a, c), c, e) {
        }

        /// <summary>
        /// This method is static because it runs inside the base constructor call, before the
        /// instance exists.
        /// </summary>
        private static string BuildScript(NqT statements, NBq connection) {
            NpD script = new NpD();
            bool hasStatements = false;
            int lastLength = 0;
            int limit = connection.I();
            int iteration = 0;
            BatchSizeLimiter limiter = new BatchSizeLimiter(limit, connection.Oh());
            // Statements are joined with ';'. A statement is taken off the queue only after it
            // fits or is the first one, and the overflowing one is cut and left queued.
            while (statements.V() > 0) {
                limit = limiter.GetLimit(script, iteration++);
                string statement = statements.O();
                if (hasStatements) {
                    script.bY(";");
                }

                script.bY(statement);
                // This test uses hasStatements where the insert loops use lastLength, with the
                // same effect: the first statement is never cut.
                if (script.E() > limit && hasStatements) {
                    script.y(lastLength);
                    break;
                }

                // Set only after the size check, so a first statement over the limit is still taken.
                hasStatements = true;
                statements.E();
                lastLength = script.E();
            }

            return script.ToString();
        }

        protected internal override HeH Mk(Hey a, bool c, bool e) {
            HeH i = new Hev(Hey.Batch, c, e, Qs(), H(), this, 0, "");
            return i;
        }

        public void SetBatchCount(int a) {
            batchCount = a;
        }

        public int GetBatchCount() {
            int a = batchCount;
            return a;
        }
    }

    /// <summary>
    /// Runs one TimerTask on a new thread per Start. Stop reports whether that task has already
    /// fired its cancellation.
    /// </summary>
    internal sealed class QueryTimeoutTimer {
        private TimerTask task;

        /// <summary>
        /// The value of a.hM() becomes the task's timeoutSeconds and is read only once, when the
        /// timer starts.
        /// </summary>
        internal void Start(ci a, MT b) {
            task = new TimerTask(a.hM(), a, b);
            Thread c = new Thread(new ThreadStart(task.Run));
            c.Start();
        }

        /// <summary>
        /// Clearing task makes any later Stop return false until Start runs again.
        /// </summary>
        internal bool Stop() {
            bool expired = false;
            if (task != null) {
                expired = task.Stop();
            }

            task = null;
            return expired;
        }

        private sealed class TimerTask {
            private int timeoutSeconds;
            private MT canceller;
            private bool stopped;
            private bool expired;
            private ci statement;

            internal TimerTask(int b, ci c, MT d) {
                timeoutSeconds = b;
                canceller = d;
                stopped = false;
                expired = false;
                statement = c;
            }

            /// <summary>
            /// Only sets the flag that Run polls between sleeps. The return value tells whether Run
            /// had already expired and called the canceller.
            /// </summary>
            public bool Stop() {
                stopped = true;
                bool b = expired;
                return b;
            }

            public void Run() {
                try {
                    // Counts down in 200 ms sleeps, so both expiry and a stop request are noticed
                    // at that step. For example, 5 seconds gives 25 sleeps.
                    int remaining = timeoutSeconds * 1000;
                    while (remaining > 0 && !stopped) {
                        try {
                            Thread.Sleep(200);
                            remaining -= 200;
                        }
                        catch (Exception) {
                            // An exception from Sleep, such as a thread interrupt, ends the task
                            // without cancelling the query.
                            return;
                        }
                    }

                    // stopped is tested again because the loop also ends when time runs out. Only
                    // an expiry that was not stopped sets expired and calls canceller.lc.
                    if (!stopped) {
                        expired = true;
                        canceller.lc(statement);
                        if (Heu.m) {
                            Console.Out.WriteLine("Timeout expired; cancelled query: " + statement.hx().m().p());
                        }
                    }
                    else if (Heu.m) {
                        Console.Out.WriteLine("Timer deactivated for query: " + statement.hx().m().p());
                    }
                }
                catch (Exception) {
                }
            }
        }
    }

    /// <summary>
    /// Holds the statement, tag and mode for one query. statement may be null, in which case the
    /// getters fall back to the generated name, a zero timeout and a null result.
    /// </summary>
    internal class PgQueryContext : NGy {
        private static int counter = 0;
        internal static PgQueryContext Default = new PgQueryContext(null, default(NGB));
        internal ci statement;
        private QueryTimeoutTimer timer;
        private string tag;
        private NGB mode;
        /// <summary>
        /// Each instance takes the next counter value for its name, giving qc0, qc1 and so on.
        /// Default is created during static setup after counter is 0, so it takes qc0.
        /// </summary>
        private string name = "qc" + counter++;

        internal PgQueryContext(ci a, NGB b) {
            statement = a;
            mode = b;
        }

        public string QY() {
            string a = statement == null ? name : statement.hv();
            return a;
        }

        public int QQ() {
            int a = statement == null ? 0 : statement.hM();
            return a;
        }

        /// <summary>
        /// Starts a timer only when there is a canceller, a statement and a positive
        /// statement.hM(). The result tells whether a timer is now running for Qr to stop.
        /// </summary>
        public bool FG(MT a) {
            bool started;
            if (a != null && statement != null && statement.hM() > 0) {
                timer = new QueryTimeoutTimer();
                timer.Start(statement, a);
                started = true;
            }
            else {
                started = false;
            }

            return started;
        }

        /// <summary>
        /// Stops and forgets the timer. Returns true only when the timer had already fired, and
        /// false when none was running.
        /// </summary>
        public bool Qr() {
            bool expired = false;
            if (timer != null) {
                expired = timer.Stop();
                timer = null;
            }

            return expired;
        }

        public eKJ Qb() {
            eKJ a = statement == null ? null : statement.hx().m();
            return a;
        }

        /// <summary>
        /// Derived contexts copy the statement and tag but not the timer, and they get a fresh
        /// name. A timeout started here is stopped only through this context's Qr.
        /// </summary>
        public NGy Fw(NGB a) {
            PgQueryContext b = new PgQueryContext(statement, a);
            b.FU(tag);
            NGy c = b;
            return c;
        }

        public NGy QF() {
            PgQueryContext a = new PgQueryContext(statement, default(NGB));
            a.FU(tag);
            NGy b = a;
            return b;
        }

        public void FU(string a) {
            tag = a;
        }

        public string Qa() {
            string a = tag;
            return a;
        }

        public bool Qi() {
            bool a = (statement == null || statement.hh());
            return a;
        }

        public bool QZ() {
            try {
                cL a = statement.hl();
                return statement != null && vG.YK(a.Mo("OptimizedBatchDelete"), false);
            }
            catch (Exception) {
                return false;
            }
        }

        public NGB aj() {
            NGB a = mode;
            return a;
        }
    }

    internal class PgSqlBuilder : LAJ {
        /// <summary>
        /// Only the lookup key is upper-cased, so without an alias a.h keeps its original case.
        /// Example: 'bool' becomes BOOL, which has no alias but is a TypeLengths key, so a.t is set
        /// from TypeLengths while a.h stays 'bool'.
        /// </summary>
        public override string Me(LGD a) {
            string b, c;
            if (a.h != null) {
                b = a.h.ToUpper();
                if (TypeAliases.ContainsKey(b)) {
                    a.h = TypeAliases.I(b);
                    b = a.h;
                }

                // Alias values start with a space, so the name is trimmed before this lookup.
                if (TypeLengths.ContainsKey(b.Trim())) {
                    a.t = TypeLengths.I(b.Trim());
                }
            }

            c = base.Me(a);
            return c;
        }

        public override string sM(string a, string b, string c) {
            // Doubling each double quote stops a name from closing the quoted identifier early, so
            // my"col becomes my""col. When vG.nv(a) holds, a is returned unchanged.
            string d = fpp240k.vG.nv(a) ? a : a.Replace("\"", "\"\"");
            return d;
        }

        public override string vr(eKA a) {
            string b;
            // Nothing in this class clears extendedMode. Once any a.m has been seen, vU keeps
            // returning NZB.J for this builder.
            if (a.m) {
                this.extendedMode = true;
            }

            b = base.vr(a);
            return b;
        }

        public override eLu vt() {
            eLu a = new PgIdentifierQuoting();
            return a;
        }

        public override LAf vU() {
            LAf a = this.extendedMode ? NZB.J : NZB.h;
            return a;
        }

        public void EnableExtendedMode() {
            extendedMode = true;
        }

        private bool extendedMode = false;
        private static ese<string, string> TypeAliases;
        private static ese<string, string> TypeLengths;

        /// <summary>
        /// NBf.dhe picks which one of two aliases is registered: BIT to BOOLEAN, or TINYINT to BIT.
        /// </summary>
        static PgSqlBuilder() {
            TypeAliases = new ese<string, string>();
            TypeLengths = new ese<string, string>();
            TypeAliases.n("DOUBLE", " DOUBLE PRECISION");
            TypeAliases.n("FLOAT", " REAL");
            TypeAliases.n("DATETIME", " TIMESTAMP");
            if (NBf.dhe) {
                TypeAliases.n("BIT", " BOOLEAN");
            }
            else {
                TypeAliases.n("TINYINT", " BIT");
            }
            TypeLengths.n("BOOLEAN", "");
            TypeLengths.n("BOOL", "");
        }
    }

    internal sealed class PgIdentifierQuoting : eLu {
        public override char wo() {
            char a = '"';
            return a;
        }
    }

    /// <summary>
    /// Paces data arriving from the connection. FF counts received bytes and sets throttled once
    /// pendingBytes passes windowSize, and n hands packets to the reader and subtracts their size.
    /// When the backlog falls below the window while throttled, the tuner recomputes the window.
    /// The shared counters are changed under syncRoot.
    /// </summary>
    internal class PgMessageStream : NZy, HKw {
        private long pendingBytes;
        private bool flushNext = false;
        private bool throttled = false;
        private int readTimeout;
        private bool finished = false;
        private Exception failure = null;
        private NBq connection;
        /// <summary>
        /// Initial receive window in bytes. Adjust replaces it after each throttled period unless
        /// the tuner has a fixed size.
        /// </summary>
        private long windowSize = 51200L;
        private bool dataArrived;
        private ReceiveBufferTuner tuner;
        private object syncRoot = new object();

        public PgMessageStream(NBq a) {
            readTimeout = a.OW();
            connection = a;
            tuner = new ReceiveBufferTuner(a.ST());
        }

        /// <summary>
        /// remaining is what is left of the read budget, so zero or less means the wait ran out
        /// without data. timeoutCounter is static, so it numbers timeout messages across all
        /// streams.
        /// </summary>
        private void CheckTimeout(int remaining) {
            string message;
            if (remaining <= 0) {
                message = string.Format("{0} [{1}]", "Timeout has been expired. Connection will be closed.", timeoutCounter++);
                Fail(new CommunicationBrokenException(message));
            }
        }

        /// <summary>
        /// Records the cause so that later MG and V(byte[], int) calls also fail, then throws. It
        /// never returns normally.
        /// </summary>
        private void Fail(Exception a) {
            failure = a;
            string b = CommunicationBrokenException.K(a == null ? null : a.Message);
            Heu.O(1, connection, b);
            throw new CommunicationBrokenException(b);
        }

        /// <summary>
        /// The counters change under the lock, but the back-off runs after the lock is released so
        /// that n can drain packets and clear throttled in the meantime. The wait gives up after
        /// 100 passes of 1 ms or once K() is no longer positive. After finished is set, no new
        /// throttling starts.
        /// </summary>
        protected internal override int FF(bool a) {
            int received;
            Monitor.Enter(syncRoot);
            try {
                received = base.FF(a);
                pendingBytes += received;
                dataArrived = true;
                if (pendingBytes > windowSize && !finished) {
                    throttled = true;
                }

                Heu.B(syncRoot);
            }
            finally {
                Monitor.Exit(syncRoot);
            }

            int attempts = 100;
            while (throttled && attempts > 0 && K() > 0) {
                Thread.Sleep(1);
                attempts--;
            }

            return received;
        }

        /// <summary>
        /// The caller's e is overwritten. A flush happens only when V() has set flushNext, and this
        /// call consumes the flag.
        /// </summary>
        protected internal override void si(byte[] a, int b, int c, bool e) {
            e = flushNext;
            flushNext = false;
            base.si(a, b, c, e);
        }

        /// <summary>
        /// Marks the stream finished and clears throttling and the backlog count, so FF never
        /// throttles again.
        /// </summary>
        protected internal override void @as() {
            Monitor.Enter(syncRoot);
            try {
                finished = true;
                throttled = false;
                pendingBytes = 0L;
                base.@as();
            }
            finally {
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Returns false instead of throwing. An exception from O is kept in failure, so later MG
        /// calls return false at once, and n raises it when no data is left. flushNext is cleared
        /// whether or not the write succeeded.
        /// </summary>
        public bool MG(byte[] a, int b, int c) {
            if (failure != null) {
                return false;
            }

            try {
                O(a, b, c);
                return true;
            }
            catch (Exception e) {
                failure = e;
                return false;
            }
            finally {
                flushNext = false;
            }
        }

        public void V() {
            flushNext = true;
        }

        /// <summary>
        /// Waits only when nothing is queued. Each pass calls Heu.p(syncRoot, 1) and uses up one
        /// unit of readTimeout, and the wait stops early on a failure, on new data, or when
        /// connection.TT(true) is false.
        /// </summary>
        public NTL n() {
            Monitor.Enter(syncRoot);
            try {
                if (K() < 1) {
                    int remaining = readTimeout;
                    while (failure == null && !dataArrived && remaining > 0 && connection.TT(true)) {
                        try {
                            Heu.p(syncRoot, 1);
                            remaining--;
                        }
                        catch (Exception) {
                            Fail(new CommunicationBrokenException("Communication thread interrupted. Connection will be closed."));
                        }
                    }

                    CheckTimeout(remaining);
                }

                // If nothing is queued even after the wait, the recorded failure goes to Fail, so
                // running out of data always ends in CommunicationBrokenException.
                if (K() == 0) {
                    Fail(failure);
                }

                // The packet's size leaves the backlog and counts toward the tuner's bytes for the
                // current period.
                NTL packet = m();
                pendingBytes -= packet.I();
                tuner.AddBytes(packet.I());
                return packet;
            }
            finally {
                // Runs even when Fail threw. Clearing dataArrived makes the next wait depend on
                // new data. If this read brought the backlog below the window while throttled, the
                // window is recomputed from the tuner and base.n(), and timing restarts.
                dataArrived = false;
                if (throttled && (pendingBytes < windowSize)) {
                    windowSize = tuner.Adjust(windowSize, base.n());
                    tuner.Restart();
                    throttled = false;
                }
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// A recorded failure is raised through Fail before anything is sent. Otherwise the first b
        /// bytes of a go to connection.OE().J.
        /// </summary>
        public void V(byte[] a, int b) {
            if (failure != null) {
                Fail(failure);
            }

            connection.OE().J(a, 0, b);
        }

        /// <summary>
        /// PgServerMessage.Read calls this for each freshly read packet, with its length and
        /// whether its type matched BackendMessageType.Q. A match calls J() and resets the tuner's
        /// packet average.
        /// </summary>
        public void n(int a, bool b) {
            if (b) {
                J();
            }

            tuner.RecordPacket(a, b);
        }

        private static int timeoutCounter = 1;
    }

    /// <summary>
    /// Picks a new receive window after each throttled period by comparing the time spent per byte
    /// in recent periods and stepping the window against that trend. A positive size in the
    /// constructor turns tuning off.
    /// </summary>
    internal sealed class ReceiveBufferTuner {
        /// <summary>
        /// Starts at 1 and is reset to 1, so the per-byte delay never divides by zero.
        /// </summary>
        private long byteCount = 1L;
        private double[] delays = new double[2];
        private long totalPacketBytes = 0L;
        private int packetCount = 1;
        private double lastDelta;
        private long lastTicks;
        private long averagePacket = 0L;
        private int fixedSize;

        public ReceiveBufferTuner(int a) {
            // The constructor value is in mebibytes, so 2 gives 2,097,152 bytes. Zero or less
            // enables tuning.
            fixedSize = a * 1024 * 1024;
        }

        public void AddBytes(long a) {
            if (fixedSize <= 0) {
                byteCount += a;
            }
        }

        public void Restart() {
            if (fixedSize <= 0) {
                lastTicks = DateTime.Now.Ticks;
            }
        }

        public long Adjust(long a, long b) {
            if (fixedSize > 0) {
                return fixedSize;
            }

            // Ticks since Restart, divided by the bytes of the period, give this period's time per
            // byte. delays keeps it next to the previous period's value, and previousChange keeps
            // the change between the two periods before.
            double elapsed = (float)(DateTime.Now.Ticks - lastTicks);
            double previousChange = delays[1] - delays[0];
            delays[0] = delays[1];
            delays[1] = elapsed / byteCount;
            byteCount = 1L;
            // With no previous step, as on the first call, the window grows by a fixed step
            // without clamping, and that step becomes lastDelta.
            if ((lastDelta > -0.0000001) && (lastDelta < 0.0000001)) {
                lastDelta = 73142d;
                a += (long)lastDelta;
                return a;
            }

            // ratio compares the earlier change in per-byte delay with the last window step. gain
            // is the last step divided by the newest delay change, made positive, or a thousandth
            // of the last step when the delay did not change. The new step is -gain*ratio plus
            // 0.0001 of the last step.
            double ratio = previousChange / lastDelta;
            double change = delays[1] - delays[0];
            double gain;
            if ((change < -0.0000001) || (change > 0.0000001)) {
                gain = lastDelta / change;
                if (gain < 0d) {
                    gain = -gain;
                }
            }
            else {
                gain = 0.001 * lastDelta;
            }

            double bias = 0.0001 * lastDelta;
            double delta = -gain * ratio + bias;
            long newSize = a + (long)delta;
            // The bounds are the average packet size and 10000 times it. For example, an average
            // of 1000 bytes allows 1000 to 10,000,000. With no average, both bounds are 51200, so
            // the window is held there. lastDelta keeps the step actually taken after clamping.
            long upperLimit = averagePacket * 10000L;
            if (upperLimit == 0L) {
                upperLimit = 51200L;
            }

            long lowerLimit = averagePacket;
            if (lowerLimit == 0L) {
                lowerLimit = 51200L;
            }

            if (newSize > upperLimit) {
                newSize = upperLimit;
                delta = newSize - a;
            }
            else if (newSize < lowerLimit) {
                newSize = lowerLimit;
                delta = newSize - a;
            }

            lastDelta = delta;
            return newSize;
        }

        /// <summary>
        /// When b is true the totals are reset. Otherwise the count starts at 1, so a first size of
        /// 600 gives 600 / 2 = 300 and a second 600 gives 1200 / 3 = 400.
        /// </summary>
        public void RecordPacket(int a, bool b) {
            if (fixedSize <= 0) {
                if (b) {
                    totalPacketBytes = 0L;
                    packetCount = 1;
                }
                else {
                    totalPacketBytes += a;
                    packetCount++;
                    averagePacket = totalPacketBytes / packetCount;
                }
            }
        }
    }

    /// <summary>
    /// Runs the client side of a SCRAM exchange. authMessage collects the client-first-bare text,
    /// the server-first text and the client-final text without the proof, joined by commas. Both
    /// the proof and the expected server signature are HMACs over it. The three public message
    /// methods must run once each, in order, on one instance.
    /// </summary>
    internal abstract class ScramAuthenticator {
        private string encodingName;
        private byte[] saltedPassword;
        private NpD authMessage = new NpD();
        private string gs2Header = "n,,";
        private string clientFirstFormat = "n={0},r={1}";
        private string clientFinalFormat = "c={0},r={1}";
        private string proofFormat = "p={0}";
        private string clientNonce;

        /// <summary>
        /// Any mechanism other than the one matched by Npe.O against SCRAM-SHA-256 throws. c names
        /// the text encoding used for every conversion.
        /// </summary>
        public static ScramAuthenticator Create(string a, string c) {
            ScramAuthenticator d;
            if (Npe.O(a, "SCRAM-SHA-256")) {
                d = new ScramSha256Authenticator(c);
            }
            else {
                throw new Exception("Not supported SCRAM");
            }
            return d;
        }

        protected internal ScramAuthenticator(string a) {
            encodingName = a;
        }

        public abstract string MechanismName();

        protected internal byte[] Encode(string a) {
            try {
                return Encoding.GetEncoding(encodingName).GetBytes(a);
            }
            catch (Exception) {
                throw;
            }
        }

        protected internal string Decode(byte[] a) {
            string c = Encoding.GetEncoding(encodingName).GetString(a);
            return c;
        }

        protected internal abstract byte[] Hash(byte[] p0);

        protected internal abstract byte[] Hmac(byte[] p0, byte[] p1);

        private byte[] GetPasswordBytes(string a) {
            byte[] c = Encode(a);
            return c;
        }

        /// <summary>
        /// Replaces = before , so that the = inside =2C is not escaped again: a,b=c becomes
        /// a=2Cb=3Dc. A null name becomes empty.
        /// </summary>
        private string EscapeUserName(string a) {
            if (a == null) {
                a = "";
            }

            a = a.Replace("=", "=3D");
            a = a.Replace(",", "=2C");
            return a;
        }

        /// <summary>
        /// Changes a in place and returns it. c must be at least as long as a.
        /// </summary>
        private byte[] Xor(byte[] a, byte[] c) {
            for (int index = 0; index < a.Length; index++) {
                a[index] ^= c[index];
            }

            return a;
        }

        /// <summary>
        /// block starts as DuL.gA of the salt and the four bytes 0,0,0,1. Each round takes the HMAC
        /// of the previous block under the password, and result XORs in every block. result is 32
        /// bytes, the length of the HMAC-SHA-256 output that Xor combines into it.
        /// </summary>
        private byte[] ComputeSaltedPassword(byte[] password, byte[] salt, int iterations) {
            byte[] blockIndex = new byte[4];
            blockIndex[3] = 1;
            byte[] block = DuL.gA(salt, blockIndex);
            byte[] result = new byte[32];
            for (int iteration = 1; iteration <= iterations; iteration++) {
                block = Hmac(password, block);
                result = Xor(result, block);
            }

            return result;
        }

        /// <summary>
        /// storedKey is hashed from clientKey before Xor reuses clientKey's array for the proof;
        /// swapping those steps would hash the proof instead. authMessage must already end with the
        /// client-final text here.
        /// </summary>
        private string ComputeClientProof(int a, string c, string d) {
            saltedPassword = ComputeSaltedPassword(GetPasswordBytes(c), vG.BK(d), a);
            byte[] clientKey = Hmac(saltedPassword, Encode("Client Key"));
            byte[] storedKey = Hash(clientKey);
            byte[] message = Encode(authMessage.ToString());
            byte[] clientSignature = Hmac(storedKey, message);
            byte[] proof = Xor(clientKey, clientSignature);
            string k = vG.BB(proof);
            return k;
        }

        /// <summary>
        /// Reads saltedPassword, which ComputeClientProof sets, so this works only after
        /// CreateClientFinalMessage.
        /// </summary>
        private string ComputeServerSignature() {
            byte[] serverKey = Hmac(saltedPassword, Encode("Server Key"));
            byte[] signature = Hmac(serverKey, Encode(authMessage.ToString()));
            string d = vG.BB(signature);
            return d;
        }

        /// <summary>
        /// Makes 24 random bytes once per instance and reuses them, so the nonce the server echoes
        /// can be checked against the one that was sent.
        /// </summary>
        private string GetClientNonce() {
            if (clientNonce == null) {
                byte[] nonceBytes = new byte[24];
                using (RandomNumberGenerator random = RandomNumberGenerator.Create()) {
                    random.GetBytes(nonceBytes);
                }

                clientNonce = vG.BB(nonceBytes);
            }

            return clientNonce;
        }

        private ese<string, string> ParseAttributes(string a) {
            ese<string, string> attributes = new ese<string, string>();
            string[] parts = vG.nK(a, ",");
            foreach (string part in parts) {
                string key = Npe.p(part, 0, 1);
                string value = Npe.L(part, 2);
                attributes.n(key, value);
            }

            return attributes;
        }

        /// <summary>
        /// The gs2 header goes only into the bytes sent. authMessage gets the bare n=...,r=... part
        /// plus a comma, ready for the server's reply.
        /// </summary>
        public byte[] CreateClientFirstMessage(string a) {
            a = EscapeUserName(a);
            string c = GetClientNonce();
            NpD d = new NpD(gs2Header);
            string e = vG.BY(clientFirstFormat, new string[] { a, c });
            byte[] g;
            d.bY(e);
            authMessage.bY(e).bY(",");
            g = Encode(d.ToString());
            return g;
        }

        /// <summary>
        /// a is the server's first message and c is the password. The server nonce r must begin
        /// with the client nonce or the exchange stops. int.Parse throws on a non-numeric i. k is
        /// appended to authMessage before the proof is computed because the proof signs it.
        /// </summary>
        public byte[] CreateClientFinalMessage(byte[] a, string c) {
            string d = Decode(a);
            ese<string, string> e = ParseAttributes(d);
            authMessage.bY(d).bY(",");
            string g = GetClientNonce();
            string h = e.I("r");
            int i;
            string j, k, l;
            NpD n;
            byte[] o;
            if (!h.StartsWith(g)) {
                throw new Exception("Broken SASL messaging");
            }

            i = int.Parse(e.I("i"));
            j = vG.Bn(gs2Header);
            string t = clientFinalFormat;
            k = vG.BY(t, new string[] { j, h });
            authMessage.bY(k);
            l = ComputeClientProof(i, c, e.I("s"));
            n = new NpD();
            n.bY(k);
            NpD u = n.bY(",");
            string z = proofFormat;
            u.bY(vG.BY(z, new string[] { l }));
            o = Encode(n.ToString());
            return o;
        }

        /// <summary>
        /// An e attribute means the server reported an error, which is raised with its text.
        /// Otherwise v must equal the signature computed here, and a v for which vG.nv holds is
        /// rejected.
        /// </summary>
        public void VerifyServerFinalMessage(byte[] a) {
            ese<string, string> c = ParseAttributes(Decode(a));
            string d, e;
            if (c.ContainsKey("e")) {
                throw new Exception(c.I("e"));
            }

            d = c.I("v");
            e = ComputeServerSignature();
            if (vG.nv(d) || !vG.Yo(d, e)) {
                throw new Exception("Cannot authenticate server");
            }
        }
    }

    /// <summary>
    /// Hash and Hmac pass the algorithm names SHA256 and HMACSHA256 to Bq.
    /// </summary>
    internal sealed class ScramSha256Authenticator : ScramAuthenticator {
        protected internal ScramSha256Authenticator(string a) : base(a) {
        }

        protected internal override byte[] Hash(byte[] a) {
            byte[] c = Bq.Yv("SHA256", a);
            return c;
        }

        protected internal override byte[] Hmac(byte[] a, byte[] c) {
            byte[] d = Bq.E("HMACSHA256", a, c);
            return d;
        }

        public override string MechanismName() {
            string a = "SCRAM-SHA-256";
            return a;
        }
    }

    internal abstract class PgServerMessage : NAD {
        /// <summary>
        /// A packet already held by a.ax() is used before reading from the stream. Only freshly
        /// read packets are reported back through c.n. d appears only in the log text.
        /// </summary>
        public static PgServerMessage Read(HeH a, PgMessageStream c, string d) {
            NTL pending = a.ax();
            NTL packet = pending == null ? c.n() : pending;
            if (packet == null) {
                throw new Exception("Failed to read server response");
            }

            try {
                byte[] data = packet.p();
                // A one-byte packet has no header and becomes an HKA of that byte.
                if (packet.I() == 1) {
                    return new HKA(data[0]);
                }

                if (data == null || data.Length < 5) {
                    throw new Exception("Broken server packet");
                }

                // The header is a type byte followed by a length that counts its own four bytes,
                // so the body is length - 4 bytes starting at offset 5. Example: length 12 needs
                // at least 13 bytes of data and gives an 8-byte body. A length below 4 or a body
                // past the end of the data throws.
                int length = NAD.J(data, 1);
                if (length < 4 || length - 4 > data.Length - 5) {
                    throw new Exception("Broken server packet");
                }

                byte[] body = new byte[length - 4];
                NfJ.p(data, 5, body, 0, body.Length);
                byte type = data[0];
                // A message object from a.T().TG(type) is reused when there is one. Otherwise a
                // new one is made from the type byte.
                PgServerMessage message = a.T().TG(type);
                if (message == null) {
                    message = CreateMessage(type);
                }

                if (pending == null) {
                    c.n(length, message.Qj().Fr(BackendMessageType.Q));
                }

                bool parsed = false;
                try {
                    if (message != null) {
                        message.m(body, a);
                        parsed = true;
                    }
                }
                finally {
                    // Logging runs whether or not parsing threw, and marks the line Ok or Failed.
                    // Messages of type BackendMessageType.k are logged only when Heu.J is also
                    // set.
                    if (Heu.m) {
                        if (Heu.J || !message.Qj().Fr(BackendMessageType.k)) {
                            int level = 6;
                            NBq connection = a.T();
                            string format = "Server (" + (parsed ? "Ok) :" : "Failed) :") + " {0}";
                            object[] parts = new object[6];
                            parts[0] = "connection(";
                            parts[1] = a.T().E();
                            parts[2] = ") [";
                            parts[3] = d;
                            parts[4] = "]";
                            parts[5] = message;
                            object[] args = new object[] { string.Concat(parts) };
                            Heu.T(level, connection, format, args);
                        }
                    }
                }

                return message;
            }
            finally {
                // packet.R() runs on every path, including the exceptions above.
                packet.R();
            }
        }

        protected internal override string Fh(HeH a) {
            string c = a.g();
            return c;
        }

        /// <summary>
        /// Scans for a zero byte starting after c and returns the index just past it. Example: c =
        /// 0 over 'x','a','b',0 returns 4. If no zero byte comes before the end, it throws.
        /// </summary>
        protected internal int FindStringEnd(byte[] a, int c) {
            int position = c;
            do {
                position++;
            }
            while (position < a.Length && a[position] != 0);
            if (position >= a.Length) {
                throw new Exception("Broken server packet");
            }
            return position + 1;
        }

        /// <summary>
        /// Tries each BackendMessageType in turn and builds the first match. x and C share HKq, and
        /// u builds HLO with true. An unmatched byte throws with its value, so Read never gets null
        /// from here.
        /// </summary>
        private static PgServerMessage CreateMessage(byte a) {
            PgServerMessage c = null;
            if (BackendMessageType.k.FQ(a)) {
                c = new HLJ();
            }
            else if (BackendMessageType.H.FQ(a)) {
                c = new HLe();
            }
            else if (BackendMessageType.F.FQ(a)) {
                c = new HLL();
            }
            else if (BackendMessageType.Q.FQ(a)) {
                c = new HLK();
            }
            else if (BackendMessageType.W.FQ(a)) {
                c = new HLf();
            }
            else if (BackendMessageType.p.FQ(a)) {
                c = new HLp();
            }
            else if (BackendMessageType.i.FQ(a)) {
                c = new HKZ();
            }
            else if (BackendMessageType.m.FQ(a)) {
                c = new HLD();
            }
            else if (BackendMessageType.x.FQ(a) || BackendMessageType.C.FQ(a)) {
                c = new HKq();
            }
            else if (BackendMessageType.E.FQ(a)) {
                c = new HKG();
            }
            else if (BackendMessageType.Y.FQ(a)) {
                c = new HLN();
            }
            else if (BackendMessageType.T.FQ(a)) {
                c = new HKB();
            }
            else if (BackendMessageType.V.FQ(a)) {
                c = new HLv();
            }
            else if (BackendMessageType.l.FQ(a)) {
                c = new HLM();
            }
            else if (BackendMessageType.O.FQ(a)) {
                c = new HLr();
            }
            else if (BackendMessageType.g.FQ(a)) {
                c = new HLH();
            }
            else if (BackendMessageType.u.FQ(a)) {
                c = new HLO(true);
            }

            if (c == null) {
                throw new Exception(string.Format("Unknown packet {0}", a));
            }

            return c;
        }

        protected PgServerMessage() {
        }
    }
}
