/*
 * Presents a long list of queries as one forward-only reader by splitting them into a chain of
 * slices, each holding up to a configured number of queries. The constructor only builds the
 * chain. K opens the first slice, Jd walks rows and calls c to drop a finished slice and open the
 * next, and Jr clears everything. Each slice runs its queries one after another, or on one thread
 * per query through a small dispatcher, and feeds every result into one bJG collector shared by
 * all slices, either grouping rows by key columns or appending them. Key positions are found once,
 * on the first slice, and handed down the chain as slices advance.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace eg220n {
    internal sealed class bDT : chI {
        /// <summary>
        /// When set, non-direct slices execute through connection.uS instead of driver.uI via
        /// ExecuteSlice; the flag is shared by every instance.
        /// </summary>
        public static bool a = false;
        /// <summary>
        /// Milliseconds per wait period in Dispatcher.Wait, so with 1000 Take rechecks the
        /// completed queue at least once a second.
        /// </summary>
        public static int r = 1000;

        #region Fields

        /// <summary>
        /// Head of the slice chain, kept so K and Jr can start again from the beginning.
        /// </summary>
        private bDT.Slice first = null;
        /// <summary>
        /// Slice whose rows are being read; null before K and after the chain runs out.
        /// </summary>
        private bDT.Slice current = null;
        private Eyh[] columns = null;
        /// <summary>
        /// One collector for all slices, so grouping by key can span slice boundaries.
        /// </summary>
        private bJG collector;
        private int stage;

        #endregion Fields

        /// <summary>
        /// Builds the whole chain eagerly but executes no query; execution starts when K opens the
        /// first slice.
        /// </summary>
        public bDT(EDh<ERR> queries, cSc driver, bJE connection, EGw filters, int behavior, bSZ table, bool direct) {
            stage = 1;
            collector = new bJG(table.bE());
            // Only the first slice is asked to detect key columns; later slices inherit its key
            // positions through Advance.
            bDT.Slice slice = new bDT.Slice(driver, connection, filters, behavior, table, direct, true);
            first = slice;
            bZl<ERR> enumerator = queries.R();
            try {
                while (enumerator.MoveNext()) {
                    ERR query = enumerator.get_Current();
                    if (slice.TryAdd(query)) {
                        continue;
                    }
                    // The current slice is full, so a new one is linked after it and receives the
                    // refused query; with capacity 10, 25 queries give slices of 10, 10 and 5.
                    slice = slice.Link(new bDT.Slice(driver, connection, filters, behavior, table, direct, false));
                    slice.TryAdd(query);
                }
            } finally {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
        }

        #region Methods

        public bool Jb() {
            return false;
        }

        /// <summary>
        /// When the current slice has no more rows, c clears it and opens the next one. Open always
        /// returns true, so a slice with no rows is simply skipped and false comes only once the
        /// chain ends.
        /// </summary>
        public bool Jd() {
            while (this.current != null) {
                if (current.MoveNext()) {
                    return true;
                }
                if (!this.c()) {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Only -1 is accepted, and it restarts from the first slice, re-executing its queries if
        /// its rows were cleared and it was not marked exhausted; any other position returns false
        /// without moving.
        /// </summary>
        public bool JF(int position) {
            if (position != -1) {
                return false;
            }
            return this.K();
        }

        /// <summary>
        /// Empties the shared collector and every slice's rows; reopening a slice afterwards
        /// executes its queries again unless that slice was marked exhausted.
        /// </summary>
        public void Jr() {
            collector.Clear();

            bDT.Slice slice = first;
            while (slice != null) {
                slice.Reset();
                slice = slice.Next();
            }
        }

        /// <summary>
        /// Columns come from the first slice only and are cached once non-null; while that slice
        /// has not collected a reader they are null and the next call asks again.
        /// </summary>
        public Eyh[] JE() {
            if (this.columns != null) {
                return this.columns;
            }
            this.columns = this.first.Columns();
            return this.columns;
        }

        /// <summary>
        /// Needs a current slice, so K must have run and Jd must not yet have returned false at the
        /// end of the chain.
        /// </summary>
        public object Jm(int column) {
            object value = this.current.GetValue(column);
            return value;
        }

        /// <summary>
        /// Slice ignores the table index, so this reads the same value as Jm.
        /// </summary>
        public object yr(int column, int table) {
            object value = this.current.GetValue(column, table);
            return value;
        }

        /// <summary>
        /// Reports 0 until JE has cached the columns.
        /// </summary>
        public int JS() {
            if (this.columns == null) {
                return 0;
            }
            return this.columns.Length;
        }

        public int JG() {
            int count = 0;
            bDT.Slice slice = first;
            while (slice != null) {
                count = slice.Count();
                slice = slice.Next();
            }
            return count;
        }

        public void JT(cGf source) {
            bDT.Slice slice = first;
            while (slice != null) {
                slice.Attach(source);
                slice = slice.Next();
            }
        }

        /// <summary>
        /// Restarts at the head and opens it, which runs its queries into the collector when it
        /// holds no rows; returns false only when there is no first slice.
        /// </summary>
        public bool K() {
            this.current = first;
            bool result = first != null && first.Open(collector);
            return result;
        }

        /// <summary>
        /// Clears the finished slice's rows before moving on, so they are released once read.
        /// Advance copies key positions to the next slice before Open fills it, which lets later
        /// slices group by the keys found on the first.
        /// </summary>
        public bool c() {
            this.current.Clear();
            this.current = this.current.Advance();
            bool result = this.current != null && this.current.Open(collector);
            return result;
        }

        #endregion Methods

        /// <summary>
        /// One batch of queries, executed on demand, with the resulting rows and a read cursor over
        /// them.
        /// </summary>
        private sealed class Slice {
            private bJE connection;
            private cSc driver;
            private EGw filters;
            private int behavior;
            private bSZ table;
            private Eyh[] columns;
            private bDT.Slice next;
            private bool direct;
            /// <summary>
            /// Read from connection property ThrowsKeyNotFound, default false; when false, a
            /// key-not-found failure of one query yields no reader instead of an exception.
            /// </summary>
            private bool throwsKeyNotFound;
            private bool asynchronous;
            private EDh<ERR> queries = new EDh<ERR>();
            private EDh<bST> rows = new EDh<bST>();
            /// <summary>
            /// Set when a fill produced no rows, so such a slice is never executed again.
            /// </summary>
            private bool exhausted = false;
            /// <summary>
            /// One entry per result column, 1 marking a key column; null means rows are appended
            /// without grouping.
            /// </summary>
            private int[] keyPositions = null;
            private bool detectKeys = false;
            /// <summary>
            /// Row cursor, -1 until the first MoveNext after Open.
            /// </summary>
            private int position = -1;
            /// <summary>
            /// Maximum queries per slice, default 10, replaced from connection settings when
            /// present; zero or less means unlimited.
            /// </summary>
            private int capacity = 10;

            public Slice(cSc driver, bJE connection, EGw filters, int behavior, bSZ table, bool direct, bool detectKeys) {
                this.connection = connection;
                this.driver = driver;
                this.filters = filters;
                this.behavior = behavior;
                this.table = table;
                this.direct = direct;
                this.detectKeys = detectKeys;
                // Without settings the slice stays synchronous with capacity 10.
                bJX settings = connection.rk();
                if (settings != null) {
                    asynchronous = settings.R();
                    capacity = settings.c();
                }
                throwsKeyNotFound = connection.dG().qn("ThrowsKeyNotFound", false);
                next = null;
            }

            /// <summary>
            /// Runs once per slice that was asked to detect keys. Key columns in the result are
            /// marked, then key columns of the queried table are counted, and grouping is kept only
            /// when the two counts match: 2 result keys against 2 table keys keep keyPositions,
            /// against 3 they drop it.
            /// </summary>
            private void DetectKeys(ERR query) {
                if (!detectKeys) {
                    return;
                }
                keyPositions = new int[columns.Length];
                int keyCount = 0;
                for (int i = 0; i < columns.Length; i++) {
                    if (columns[i].oe()) {
                        keyPositions[i] = 1;
                        keyCount++;
                    }
                }
                if (keyCount > 0) {
                    int tableKeyCount = 0;
                    ERZ part = query.XG();
                    cnX properties = connection.dG();
                    // A part for which VG is true is not counted and the walk moves on through
                    // L().R(); the first part with VG false is counted and ends the walk.
                    while (part != null) {
                        if (!part.VG()) {
                            Eyh[] tableColumns = properties.yo(part.e(), part.V(), part.x());
                            for (int i = 0; i < tableColumns.Length; i++) {
                                if (tableColumns[i].oe()) {
                                    tableKeyCount++;
                                }
                            }
                        }
                        part = part.VG() ? part.L().R() : null;
                    }
                    if (keyCount != tableKeyCount) {
                        keyPositions = null;
                    }
                } else {
                    keyPositions = null;
                }
                // Cleared so later fills of this slice keep the positions found now.
                detectKeys = false;
            }

            /// <summary>
            /// Returns null instead of throwing when cwn.Fe matches the failure to EaT and
            /// ThrowsKeyNotFound is off; callers then skip that query.
            /// </summary>
            private chI Execute(ERR query, int index) {
                bJP command = connection.qE(table.bE().rA(), new ERD((EnZ)query), table.bE().rh());
                chI reader;
                try {
                    // Direct slices run on the connection; otherwise the static flag a chooses
                    // between connection.uS and this slice's own driver.
                    if (direct) {
                        reader = connection.uI(command, filters, behavior);
                    } else {
                        reader = bDT.a ? connection.uS(command, filters, behavior, false) : ExecuteSlice((cnu)command, index);
                    }
                } catch (cXD ex) {
                    if (cwn.Fe(ex, typeof(EaT)) && !throwsKeyNotFound) {
                        return null;
                    }
                    throw ex;
                }
                return reader;
            }

            /// <summary>
            /// Columns and key detection are taken from the first reader this slice collects. With
            /// key positions, collector.w may return null and then no row is added; without them
            /// each reader row becomes a new collector row. The reader is closed through Jr even
            /// when reading fails.
            /// </summary>
            private void Collect(ERR query, chI reader, bJG collector) {
                try {
                    if (columns == null) {
                        columns = reader.JE();
                        this.DetectKeys(query);
                        // Trace output only: names the key columns joined by | or reports that the
                        // slices will be fully united.
                        if (bJb.ezm) {
                            if (keyPositions != null) {
                                aKa keys = new aKa();
                                for (int i = 0; i < columns.Length; i++) {
                                    if (columns[i].oe()) {
                                        if (keys.e() > 0) {
                                            keys.Ey("|");
                                        }
                                        keys.Ey(columns[i].B());
                                    }
                                }
                                Console.Out.WriteLine(string.Concat("*** Sliced result set will be grouped by key value: ", keys, " ***"));
                            } else {
                                Console.Out.WriteLine("*** Sliced result set will be fully united [unknown key value to group by] ***");
                            }
                        }
                    }
                    while (reader.Jd()) {
                        bST row;
                        if (keyPositions != null) {
                            row = collector.w(reader, keyPositions);
                            if (row == null) {
                                continue;
                            }
                        } else {
                            row = collector.M(reader);
                        }
                        rows.Add(row);
                    }
                } finally {
                    reader.Jr();
                }
            }

            /// <summary>
            /// Runs the queries in list order on the calling thread, so rows keep query order.
            /// </summary>
            private void CollectSequentially(bJG collector) {
                for (int i = 0; i < queries.Xb(); i++) {
                    ERR query = queries.Wb(i);
                    chI reader = Execute(query, i);
                    if (reader != null) {
                        Collect(query, reader, collector);
                    }
                }
            }

            /// <summary>
            /// Starts one thread per query and collects the readers on the calling thread in
            /// completion order, so Collect and the collector are used by one thread only. Failures
            /// from execution or collection are gathered without stopping the loop, and once every
            /// task is taken they are thrown as one exception listing each error's Message, or
            /// ToString when that is null, one per line.
            /// </summary>
            private void CollectInParallel(bJG collector) {
                bDT.Slice.Dispatcher dispatcher = new bDT.Slice.Dispatcher();
                for (int i = 0; i < queries.Xb(); i++) {
                    dispatcher.Start(new bDT.Slice.SliceTask(i, queries.Wb(i), this));
                }
                EDh<Exception> errors = null;
                while (true) {
                    try {
                        bDT.Slice.SliceTask task = dispatcher.Take();
                        if (task == null) {
                            break;
                        }
                        if (task.GetError() != null) {
                            throw task.GetError();
                        }
                        if (task.GetReader() != null) {
                            Collect(task.GetQuery(), task.GetReader(), collector);
                        }
                    } catch (Exception ex) {
                        if (errors == null) {
                            errors = new EDh<Exception>();
                        }
                        errors.Add(ex);
                    }
                }
                if (errors != null) {
                    aKa message = new aKa();
                    bZl<Exception> enumerator = errors.R();
                    try {
                        while (enumerator.MoveNext()) {
                            Exception error = enumerator.get_Current();
                            string text = error.Message;
                            message.Ey(text == null ? error.ToString() : text).Ey("\n");
                        }
                    } finally {
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null) {
                            disposable.Dispose();
                        }
                    }
                    throw new Exception(message.ToString());
                }
            }

            /// <summary>
            /// Executes only when the slice holds no rows and was not found empty before; a fill
            /// that yields zero rows marks the slice exhausted.
            /// </summary>
            private void Fill(bJG collector) {
                if (rows.Xb() <= 0 && !exhausted) {
                    if (bJb.ezm) {
                        bJb.B("*** Slicing " + (asynchronous ? "asynchronously" : "synchronously") + " ***");
                    }
                    if (asynchronous) {
                        CollectInParallel(collector);
                    } else {
                        CollectSequentially(collector);
                    }
                    exhausted = rows.Xb() == 0;
                }
            }

            /// <summary>
            /// Runs the command on the driver handed to this slice rather than on the connection.
            /// </summary>
            private chI ExecuteSlice(cnu command, int index) {
                if (bJb.ezm) {
                    bJb.B("*** Pushed query slice (" + index + ") *** " + command.mC().M().R());
                }
                chI reader = driver.uI(command, filters, behavior);
                return reader;
            }

            public void Clear() {
                rows.Clear();
            }

            public bDT.Slice Link(bDT.Slice slice) {
                next = slice;
                return next;
            }

            public bDT.Slice Next() {
                return next;
            }

            /// <summary>
            /// Refuses a query once a positive capacity is reached; with capacity 0 or less every
            /// query is accepted.
            /// </summary>
            public bool TryAdd(ERR query) {
                if (capacity > 0 && queries.Xb() >= capacity) {
                    return false;
                }
                queries.Add(query);
                return true;
            }

            /// <summary>
            /// Fills if needed and rewinds the cursor; always returns true, even when no rows were
            /// produced.
            /// </summary>
            public bool Open(bJG collector) {
                Fill(collector);
                position = -1;
                return true;
            }

            /// <summary>
            /// Moves only while another row exists, so at the end position stays on the last row.
            /// </summary>
            public bool MoveNext() {
                if (position + 1 >= rows.Xb()) {
                    return false;
                }
                position++;
                return true;
            }

            public void Reset() {
                Clear();
            }

            public Eyh[] Columns() {
                return columns;
            }

            public void Attach(cGf source) {
            }

            /// <summary>
            /// Returns null past the end; otherwise Wb(column) of the current row holds the cell,
            /// whose value is read through hC.
            /// </summary>
            public object GetValue(int column) {
                if (position >= rows.Xb()) {
                    return null;
                }
                return rows.Wb(position).Wb(column).hC();
            }

            public object GetValue(int column, int table) {
                return GetValue(column);
            }

            public int Count() {
                return rows.Xb();
            }

            /// <summary>
            /// Passes this slice's key positions on so every slice groups rows the same way.
            /// </summary>
            public bDT.Slice Advance() {
                if (next != null) {
                    next.keyPositions = keyPositions;
                }
                return next;
            }

            /// <summary>
            /// Runs one query of a slice on its own thread and keeps either the reader or the error
            /// for the collecting thread.
            /// </summary>
            private sealed class SliceTask {
                private int index;
                private ERR query;
                private bDT.Slice owner;
                private bDT.Slice.Dispatcher dispatcher;
                private chI reader = null;
                private Exception error = null;

                public SliceTask(int index, ERR query, bDT.Slice owner) {
                    this.index = index;
                    this.query = query;
                    this.owner = owner;
                }

                /// <summary>
                /// Every exception is caught so Complete is always called; otherwise pending would
                /// never reach zero and Take would wait forever.
                /// </summary>
                public void Run() {
                    try {
                        reader = owner.Execute(query, index);
                    } catch (Exception ex) {
                        error = ex;
                    }
                    dispatcher.Complete(this);
                }

                public Exception GetError() {
                    return error;
                }

                public ERR GetQuery() {
                    return query;
                }

                public chI GetReader() {
                    return reader;
                }

                /// <summary>
                /// Must be set before Run; Dispatcher.Start does this before starting the thread.
                /// </summary>
                public void SetDispatcher(bDT.Slice.Dispatcher dispatcher) {
                    this.dispatcher = dispatcher;
                }
            }

            /// <summary>
            /// Counts started tasks and hands finished ones to a single consumer through a queue
            /// guarded by sync.
            /// </summary>
            private sealed class Dispatcher {
                private object sync = new object();
                private int pending = 0;
                private Queue<bDT.Slice.SliceTask> completed = new Queue<bDT.Slice.SliceTask>();

                /// <summary>
                /// Waits on the monitor of target for periods times bDT.r milliseconds, one second
                /// for periods 1 and r 1000; the caller must hold the lock.
                /// </summary>
                private static void Wait(object target, int periods) {
                    int timeout = periods * bDT.r;
                    Monitor.Wait(target, timeout);
                }

                private static void Signal(object target) {
                    Monitor.Pulse(target);
                }

                /// <summary>
                /// pending rises before the thread starts, so a Take right after this never sees
                /// zero while the task is still outstanding.
                /// </summary>
                public void Start(bDT.Slice.SliceTask task) {
                    task.SetDispatcher(this);
                    Thread thread = new Thread(new ThreadStart(task.Run));
                    lock (sync) {
                        this.pending++;
                    }
                    thread.Start();
                }

                /// <summary>
                /// Returns null once every started task has been taken. Otherwise it waits, with
                /// Monitor.Wait releasing the lock so Complete can enqueue, and rechecks after each
                /// pulse or timeout; each returned task lowers pending by one.
                /// </summary>
                public bDT.Slice.SliceTask Take() {
                    lock (sync) {
                        if (this.pending <= 0) {
                            return null;
                        }
                        try {
                            while (completed.Count == 0) {
                                Wait(sync, 1);
                            }
                            return completed.Dequeue();
                        } finally {
                            this.pending--;
                        }
                    }
                }

                /// <summary>
                /// Enqueues under the lock and pulses the waiting Take.
                /// </summary>
                public void Complete(bDT.Slice.SliceTask task) {
                    lock (sync) {
                        completed.Enqueue(task);
                        Signal(sync);
                    }
                }
            }
        }
    }
}
