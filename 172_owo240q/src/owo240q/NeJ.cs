/*
 * Reads a result whose rows arrive as JSON text, first from the rowset inside the query response
 * and then from downloaded chunks. WO moves one row at a time. When the current rows run out, it
 * waits until a downloader marks the chunk at index eod complete, copies that chunk's bytes into
 * the shared buffer v, parses them into chunkRows and goes on from there. Ay reads a cell from the
 * response path or from chunkRows, then converts it by the requested type code. rowIndex stays one
 * past the current row, so readers subtract one, and Wp derives an affected-row count from the
 * statement type.
 */
namespace owo240q
{
    using System.Threading;

    /// <summary>
    /// Reads a query result in JSON format, row by row and chunk by chunk.
    /// </summary>
    internal sealed class NeJ : Neu, Xf
    {
        /// current row position in the current chunk
        private int rowIndex;
        /// row count of the current chunk
        private int rowCount;
        /// column metadata
        private mmk[] columns;
        /// rows of the current chunk
        private epX<Rfz> chunkRows;
        /// <summary>
        /// Taken from the connection and used in Ay only for the type 16 branch.
        /// </summary>
        private Lc converter;
        /// internal type of each column
        private Nem[] internalTypes;

        public NeJ(string requestId, mp response, mmk[] columns, bool treatDecimalAsInt, string queryId, int maxThreads, vc connection) : base(requestId, response, treatDecimalAsInt, queryId, maxThreads, connection)
        {
            this.columns = columns;
            this.rowCount = 0;
            this.rowIndex = 0;
            this.converter = connection.dH();
            // rowCount starts as the length of $.data.rowset, or zero when the response has no
            // rowset, so the first WO calls walk those embedded rows before any chunk is used.
            bool skip = !base.q.P("$.data.rowset");
            if (!skip)
            {
                base.q.e("$.data.rowset");
                this.rowCount = base.q.w();
            }
            else
            {
                this.rowCount = 0;
            }
            // chunkRows is created only when h holds chunks; while it stays null or empty, Ay
            // reads cells straight from the response.
            skip = this.h == null || !(this.h.Length > 0);
            if (!skip)
            {
                this.chunkRows = new epX<Rfz>();
            }
            // Built last because it reads the columns stored above.
            this.internalTypes = this.BuildInternalTypes();
        }

        public override bool We()
        {
            bool result = false;
            return result;
        }

        public override bool WO()
        {
            // Declared outside the loop so the finally block exits exactly the monitor that
            // Monitor.Enter took.
            NBX chunkLock = default;
            object bufferLock = default;
            /// the first rows are in the rowset of the query response
            bool skip = !this.MoveNextRow();
            if (!skip)
            {
                return true;
            }
            // eod is the index of the next chunk to read; the chunk is logged only when a log
            // exists and the level from Jn() is at least 2.
            skip = this.eod >= this.h.Length;
            if (!skip)
            {
                NBX chunk = this.h[this.eod];
                skip = this.eob.dI() == null || this.eob.Jn() < 2;
                if (!skip)
                {
                    Ruv message = new Ruv();
                    double size = chunk.J / 1024d;
                    message.xe("Read Chunk#").xe(chunk.a).xe(" RowCount ").xe(chunk.G).xe(", Size ").xe(size.ToString("#.00")).xe("(KB).");
                    this.eob.dI().H(2, uL.m.Aj(this.eob.JU()), message.ToString(), new object[0]);
                }
            }
            // Unless ye() returns true, no chunk is read and control falls through to release u
            // and report the end.
            skip = !this.ye();
            if (!skip)
            {
                NBX chunk = this.h[this.eod];
                // Timeout is in seconds: 60 gives a deadline 60000 ms after now, and 0 turns the
                // deadline off.
                long timeout = this.eob.IQ("Timeout", 60);
                bool hasTimeout = !(timeout == 0);
                long start = Rfc.b();
                bool waited = false;
                long deadline = Rfc.b() + timeout * 1000L;
                while (true)
                {
                    bool locked = false;
                    try
                    {
                        // The downloader sets O to 2 and calls Rpi.P on this same chunk while
                        // holding its lock, so O is checked only under that lock; otherwise
                        // Rpi.u(chunk, 20) is called before the next check.
                        Monitor.Enter(chunkLock = chunk, ref locked);
                        skip = !(chunk.O == 2);
                        if (!skip)
                        {
                            break;
                        }
                        Rpi.u(chunk, 20);
                        waited = true;
                    }
                    finally
                    {
                        skip = !locked;
                        if (!skip)
                        {
                            Monitor.Exit(chunkLock);
                        }
                    }
                    // F holds the exception a downloader thread stored before it stopped; while it
                    // is set, it is passed to m with the chunk index on every pass.
                    skip = chunk.F == null;
                    if (!skip)
                    {
                        this.m(chunk.a, chunk.F);
                    }
                    // Checked after each pass, so a chunk that never completes ends in an fL once
                    // the deadline passes instead of looping forever.
                    skip = !hasTimeout || !(Rfc.b() > deadline);
                    if (!skip)
                    {
                        skip = this.eob.dI() == null || this.eob.Jn() < 2;
                        if (!skip)
                        {
                            Ruv message = new Ruv();
                            message.xe("Retrieve Chunk#").xe(chunk.a).xe(" Timeout.");
                            this.eob.dI().H(2, uL.m.Aj(this.eob.JU()), message.ToString(), new object[0]);
                        }
                        throw new fL("CoreException", "Retrieved Chunk#" + chunk.a + " Timeout.");
                    }
                }
                // The wait is logged only when at least one Rpi.u pass happened.
                skip = !waited || this.eob.dI() == null || this.eob.Jn() < 2;
                if (!skip)
                {
                    Ruv message = new Ruv();
                    double size = chunk.J / 1024d;
                    message.xe("Waited for Chunk#").xe(chunk.a).xe(" elapsed ").xe(Rfc.b() - start).xe("(ms). Size: ").xe(size.ToString("#.00")).xe("(KB).");
                    this.eob.dI().H(2, uL.m.Aj(this.eob.JU()), message.ToString(), new object[0]);
                }
                bool bufferLocked = false;
                try
                {
                    // The copy into v happens under base.y, the lock shared through the base
                    // class; after copying, the chunk's buffer is handed to eoe.w and Rpi.P is
                    // called on base.y.
                    Monitor.Enter(bufferLock = base.y, ref bufferLocked);
                    RDX data = chunk.j;
                    Rfc.a(data.v(), 0, v, 0, data.R());
                    eoe.w(data);
                    Rpi.P(base.y);
                }
                finally
                {
                    skip = !bufferLocked;
                    if (!skip)
                    {
                        Monitor.Exit(bufferLock);
                    }
                }
                /// parse the JSON result and get the row count
                NeQ handler = new NeQ();
                // JQ.Ph turns the bytes in v into text; the NeQ handler receives each parsed row
                // and keeps its Clone, and those rows become chunkRows.
                char[] text = JQ.Ph(v).ToCharArray();
                RzL parser = new RzL(handler);
                parser.R(text, 0, text.Length);
                this.chunkRows = handler.w();
                this.rowCount = this.chunkRows.HF();
                // eod advances and rowIndex resets before MoveNextRow, so the call lands on row 1
                // of the new chunk, which readers access as index 0.
                this.eod++;
                this.rowIndex = 0;
                return this.MoveNextRow();
            }
            // Reached once no chunk is left to read: u is released and cleared, so a later call
            // does not release it again.
            skip = this.u == null;
            if (!skip)
            {
                this.u.a();
                this.u = null;
            }
            return false;
        }

        public override bool dQ(int row)
        {
            bool result = false;
            return result;
        }

        public override void Wy()
        {
            eJB results;
            /// close and release all JSON resources
            bool skip = this.u == null;
            if (!skip)
            {
                // u is cleared before a() is called, so a repeated Wy skips it.
                results = this.u;
                this.u = null;
                results.a();
            }
            skip = base.q == null;
            if (!skip)
            {
                base.q.Dispose();
            }
        }

        public override mmk[] WU()
        {
            mmk[] result = this.columns;
            return result;
        }

        public override object dA(int column)
        {
            // Uses the column's own type code from its metadata.
            object value = this.Ay(column, this.columns[column].m());
            return value;
        }

        public override object Ay(int column, int type)
        {
            string value;
            string path;
            // A null or empty chunkRows means the rows still come from the response's own rowset.
            bool skip = this.chunkRows != null && this.chunkRows.HF() != 0;
            if (!skip)
            {
                // rowIndex is one past the current row: with rowIndex 1 and column 2 the path is
                // $.data.rowset[0][2].
                path = JQ.Wg("$.data.rowset[{0}][{1}]", JQ.Fh(this.rowIndex - 1), JQ.Fh(column));
                // A missing path and the JSON literal null both give a null cell.
                skip = base.q.P(path);
                if (!skip)
                {
                    return null;
                }
                base.q.e(path);
                value = base.q.J();
                skip = !JQ.IM(value, "null");
                if (!skip)
                {
                    return null;
                }
            }
            else
            {
                // Chunk cells are cast to string, the same form the response path yields.
                value = (string)this.chunkRows.tC(this.rowIndex - 1).T(column);
            }
            // When no internal type is known for the column, the value goes straight to the
            // generic conversion at the end.
            skip = this.internalTypes == null || this.internalTypes[column] == null;
            /// time and timestamp type support
            if (!skip)
            {
                // Type codes 17, 5, 6 and 7 are converted by the column's internal type itself.
                skip = type != 17 && type != 5 && type != 6 && type != 7;
                if (!skip)
                {
                    return this.internalTypes[column].Ot(value);
                }
                // For code 16 the internal type's result is passed through converter.Fd, but only
                // when the column's own code is 5 or 6.
                skip = type != 16;
                if (!skip)
                {
                    int columnType = this.columns[column].m();
                    skip = columnType != 6 && columnType != 5 && columnType != 6;
                    if (!skip)
                    {
                        return this.converter.Fd(this.internalTypes[column].Ot(value));
                    }
                }
            }
            // Every other case, including a type 16 request on another column, is converted by
            // Neu.D with eoa.
            return Neu.D(type, value, this.eoa);
        }

        public override int Ws()
        {
            int count = this.columns.Length;
            return count;
        }

        /// <summary>
        /// The affected row count, chosen by the statement type
        /// </summary>
        public override int Wp()
        {
            // A missing or zero statementTypeId counts as zero affected rows.
            bool found = base.q.P("$.data.statementTypeId");
            if (!found)
            {
                return 0;
            }
            base.q.e("$.data.statementTypeId");
            string text = base.q.J();
            int statementType = JQ.AB(text, 0);
            found = statementType != 0;
            if (!found)
            {
                return 0;
            }
            bool other;
            // The five ids listed below sum the rowset, ids from 24576 up to 28671 count
            // successful rows, and any other id returns -1. For id 12800 and rowset [[3,2],[5]]
            // the result is 10.
            switch (statementType)
            {
                case 12544:
                case 12800:
                case 13056:
                case 13312:
                case 13568:
                    other = false;
                    break;

                default:
                    other = true;
                    break;
            }
            if (!other)
            {
                return this.SumRowset(base.q);
            }
            if (statementType >= 24576 && statementType < 28672)
            {
                return this.CountSuccessful(base.q);
            }
            return -1;
        }

        public override void dI(Lz value)
        {
        }

        public override void QH(eRv context)
        {
        }

        public override void Qn(eRv context)
        {
        }

        public override void Qk(eRv context)
        {
        }

        public override void Qn(eRv context, NR task)
        {
        }

        public override void Qk(eRv context, NR task)
        {
        }

        /// <summary>
        /// Retrieve value via column name.
        /// </summary>
        public object a(string name, int type)
        {
            // Linear search for the first column whose w() name matches by JQ.IM; an unknown name
            // returns null, not an error.
            int found = -1;
            int index = 0;
            while (index < this.columns.Length)
            {
                bool skip = !JQ.IM(name, this.columns[index].w());
                if (!skip)
                {
                    found = index;
                    break;
                }
                index++;
            }
            bool exists = !(found == -1);
            if (!exists)
            {
                return null;
            }
            object value = this.Ay(found, type);
            return value;
        }

        /// <summary>
        /// Moves one row forward in the current chunk,
        /// false if no more rows are left
        /// </summary>
        private bool MoveNextRow()
        {
            bool moved;
            // rowIndex counts the rows already handed out: with rowCount 3 it moves 0, 1, 2, 3,
            // then stays at 3 and returns false.
            bool end = this.rowIndex >= this.rowCount;
            if (!end)
            {
                this.rowIndex++;
                moved = true;
            }
            else
            {
                moved = false;
            }
            return moved;
        }

        /// <summary>
        /// Internal type of each column, from its sf_internaltype property
        /// </summary>
        private Nem[] BuildInternalTypes()
        {
            // No columns means no array, which Ay treats like having no internal types.
            bool skip = this.columns != null && this.columns.Length != 0;
            if (!skip)
            {
                return null;
            }
            Nem[] types = new Nem[this.columns.Length];
            int index = 0;
            while (index < this.columns.Length)
            {
                string name = this.columns[index].nn("sf_internaltype");
                Nem type = Nem.q(name);
                // A property that Nem.q cannot map leaves that slot null, so Ay falls back to
                // Neu.D for that column.
                skip = type == null;
                if (!skip)
                {
                    types[index] = type;
                }
                index++;
            }
            return types;
        }

        /// <summary>
        /// Adds up the values of the rowset as the number of affected rows.
        /// </summary>
        private int SumRowset(mp response)
        {
            // Each cell of each rowset row is parsed by JQ.Ax with 0 as fallback; the total is a
            // long so it can pass the int range before it is clamped.
            long total = 0L;
            bool skip = !response.P("$.data.rowset");
            if (!skip)
            {
                response.e("$.data.rowset");
                int rows = response.w();
                string rowPath = "$.data.rowset[{0}]";
                for (int row = 0; row < rows; row++)
                {
                    response.e(JQ.Wg(rowPath, JQ.Fh(row)));
                    int cells = response.w();
                    for (int cell = 0; cell < cells; cell++)
                    {
                        string cellFormat = "$.data.rowset[{0}][{1}]";
                        string cellPath = JQ.Wg(cellFormat, JQ.Fh(row), JQ.Fh(cell));
                        response.e(cellPath);
                        string text = response.J();
                        total += JQ.Ax(text, 0L);
                    }
                }
            }
            // A total above int.MaxValue is logged and clamped: 3000000000 returns 2147483647.
            skip = total <= int.MaxValue;
            if (!skip)
            {
                skip = this.eob.dI() == null;
                if (!skip)
                {
                    fs log = this.eob.dI();
                    log.H(2, uL.m.Aj(this.eob.JU()), JQ.Wg("The affected rows '{0}' exceed the limitation.", total + ""), new object[0]);
                }
                return int.MaxValue;
            }
            return (int)total;
        }

        /// <summary>
        /// Counts the rowset entries that report success.
        /// </summary>
        private int CountSuccessful(mp response)
        {
            // Counts one per rowset row whose text, read by O(0) after the row is selected,
            // matches "successfully" through JQ.YM with true.
            long total = 0L;
            bool skip = !response.P("$.data.rowset");
            if (!skip)
            {
                response.e("$.data.rowset");
                int rows = response.w();
                string rowPath = "$.data.rowset[{0}]";
                for (int row = 0; row < rows; row++)
                {
                    response.e(JQ.Wg(rowPath, JQ.Fh(row)));
                    string text = response.O(0);
                    skip = !JQ.YM(text, "successfully", true);
                    if (!skip)
                    {
                        total++;
                    }
                }
            }
            // Same clamp and log as in SumRowset.
            skip = total <= int.MaxValue;
            if (!skip)
            {
                skip = this.eob.dI() == null;
                if (!skip)
                {
                    fs log = this.eob.dI();
                    log.H(2, uL.m.Aj(this.eob.JU()), JQ.Wg("The affected rows '{0}' exceed the limitation.", total + ""), new object[0]);
                }
                return int.MaxValue;
            }
            return (int)total;
        }
    }
}
