/*
 * LSP opens a stream from a URI and decodes it on a background thread, passing the text to a
 * delimited-text parser whose callbacks la and xB build an in-memory list of rows. Callers move a
 * cursor over that list with lQ, lw and RP, and read converted field values with RD or cx. The
 * constructor blocks until a first page of rows is buffered, then takes the supplied columns or
 * infers names and types from those rows. LSI holds static registries and builds a chain of
 * readers, and LSS is a base that loads per-call state through X and expands URIs into file lists.
 * LSV resolves an output file path for writes, and LSL streams rows across many files, keeping its
 * progress in an AggregateState held in a state store between calls.
 */
using System;
using System.Text;
using System.Web;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Collections.Concurrent;

namespace rvp220Y {
 using EvdeFen.Core;

    /// <summary>
    /// A class to asynchronously fetch CSVs and store them in memory to be extracted later.
    /// </summary>
    internal sealed class LSP : EvdeFen.Core.FXb, EvdeFen.Core.Ftt {
        /// <summary>
        /// Read in 1024-byte chunks by the background thread; lK is the only member here that
        /// touches it after construction.
        /// </summary>
        private EvdeFen.Core.VRI stream;
        private EvdeFen.Core.Ftk parser;
        /// <summary>
        /// Every buffered row, including the one the parser is still filling. The background thread
        /// appends while the caller reads, and positions in this list are offset from absolute row
        /// numbers by discardedRows.
        /// </summary>
        private EvdeFen.Core.IkV<EvdeFen.Core.VSS<string>> rows;
        /// <summary>
        /// Serves two roles: the row la appends to, and the row SelectCurrentRow picks for cx to
        /// read.
        /// </summary>
        private EvdeFen.Core.VSS<string> currentRow;
        private int pageSize;
        private EvdeFen.Core.FCt decoder;
        /// <summary>
        /// Cursor relative to rows, not to the whole file; the absolute position is discardedRows +
        /// rowIndex.
        /// </summary>
        private int rowIndex;
        /// <summary>
        /// Makes the first lQ call return the row at rowIndex without advancing, so a cursor
        /// already placed past the header lands on the first data row.
        /// </summary>
        private bool firstRead;
        private bool paused;
        private bool finished;
        private EvdeFen.Core.IFQ converter;
        /// <summary>
        /// Count of rows removed by DiscardPage, used by lQ's limit check and by RP to map absolute
        /// rows to buffer positions.
        /// </summary>
        private int discardedRows;
        /// <summary>
        /// A value of -1 turns off the row limit in lQ.
        /// </summary>
        private int maxRows;
        private EvdeFen.Core.SFV[] columns;
        private System.Exception readError;

        public LSP(EvdeFen.Core.FRa connection, string uri, int maxRows, EvdeFen.Core.SFV[] columns) {
            discardedRows = 0;
            stream = EvdeFen.Core.VRj.r(uri, false);
            // pageSize sets how many rows the constructor waits for and how many DiscardPage
            // removes per call.
            this.pageSize = connection.cG(@"PageSize", 1000);
            rows = new EvdeFen.Core.IkV<EvdeFen.Core.VSS<string>>();
            currentRow = null;
            rowIndex = 0;
            firstRead = true;
            paused = false;
            finished = false;
            this.maxRows = maxRows;
            converter = EvdeFen.Core.IFQ.t(connection);
            string delimiter;
            delimiter = EvdeFen.Core.FtU.PA(connection.Vh(@"delimiter"), @",");
            bool hasHeader;
            bool flag;
            flag = !EvdeFen.Core.VSG.H(delimiter, @"tab");
            if (!flag) {
                delimiter = "\t";
            } else {
                flag = !EvdeFen.Core.VSG.H(delimiter, @"semicolon");
                if (!flag) {
                    delimiter = @";";
                } else {
                    flag = !EvdeFen.Core.VSG.H(delimiter, @"comma");
                    if (!flag) {
                        delimiter = @",";
                    }
                }
            }
            // Only the first character of the delimiter reaches the parser, so a value such as
            // "|;" splits on '|'. The parser is given this object, whose la and xB are what add
            // fields and start rows.
            parser = new EvdeFen.Core.Ftk(this, delimiter[0]);
            this.decoder = new EvdeFen.Core.FCt(EvdeFen.Core.FtU.PA(connection.Vh("Encoding"), "UTF-8"));
            // Reading has to start before the wait, because WaitForRows returns only once pageSize
            // rows exist or finished is set, and column detection below uses the rows buffered by
            // then.
            StartReading();
            this.WaitForRows(this.pageSize);
            hasHeader = connection.cM(@"HDR", true);
            flag = !(columns == null);
            if (!flag) {
                DetectColumns(hasHeader);
            } else {
                this.columns = columns;
                // With caller-supplied columns and a header, the cursor is moved past the header
                // row so it is never returned as data.
                flag = !hasHeader;
                if (!flag) {
                    rowIndex++;
                }
            }
        }

        private void StartReading() {
            // The thread runs A, which wraps ReadStream so that a read failure is stored instead
            // of escaping the thread.
            System.Threading.Thread thread = new System.Threading.Thread(A);
            thread.Start();
        }

        private void ReadStream() {
            byte[] buffer = new byte[1024];
            int count = 0;
            // A chunk is read before finished is tested, so when lQ stops reading at maxRows, the
            // chunk read in that pass is not parsed.
            while ((((count = stream.zN(buffer)) > 0) && !finished)) {
                {
                    if ((rowIndex > 5000)) {
                        paused = true;
                    }
                    while ((paused)) {
                        EvdeFen.Core.FtU.n(new object(), 100);
                    }
                    // Only the first count bytes of the buffer are decoded, because the last read
                    // may fill it partly.
                    parser.aP(this.decoder.b(buffer, 0, count));
                   }
            }
            // Setting finished at the end of the stream lets WaitForRows stop waiting even when
            // fewer rows than asked for arrived.
            finished = true;
        }

        private void DiscardPage() {
            int removed = 0;
            while ((((removed < pageSize) && (removed < rows.fK())))) {
                {
                    rows.RemoveAt(removed);
                    removed++;
                   }
            }
            // The cursor and the discard counter move by the same amount, so discardedRows +
            // rowIndex keeps the absolute position. rowIndex is clamped at zero.
            rowIndex -= removed;
            discardedRows += removed;
            if ((rowIndex < 0)) {
                rowIndex = 0;
            }
        }

        /// <summary>
        /// The first field of the stream opens the first row, because no row exists before it.
        /// </summary>
        public void la(string value) {
            if ((currentRow == null)) {
                this.StartRow();
            }
            currentRow.Add(value);
        }

        /// <summary>
        /// The new row is added to rows at once, so an empty row can sit at the end of the list
        /// after a final row break. IsCurrentRowEmpty exists to skip such rows.
        /// </summary>
        private void StartRow() {
            currentRow = new EvdeFen.Core.VSS<string>();
            rows.Add(currentRow);
        }

        /// <summary>
        /// Called at a row break: the previous row is left complete and later fields go into the
        /// new one.
        /// </summary>
        public void xB() {
            this.StartRow();
        }

        /// <summary>
        /// Steps back one row and returns false at buffer position 0, so it can never reach rows
        /// that DiscardPage removed.
        /// </summary>
        public bool lw() {
            bool result;
            if (!((((this.rowIndex - 1) < 0)))) {
                rowIndex--;
                result = true;
            } else {
                result = false;
            }
            return result;
        }

        public bool lQ() {
            bool result;
            // The limit uses the absolute position. With maxRows 10 and no discards, rows are
            // returned while rowIndex is at most 10, which allows one row more than maxRows when a
            // header sits at position 0.
            if (((((discardedRows + rowIndex) <= maxRows)
                        || (maxRows == -1)))) {
                if (((firstRead && !(currentRow == null)))) {
                    firstRead = false;
                    // Empty rows are skipped by recursing. Each recursive call advances the cursor
                    // once, so a long run of empty rows means a deep call chain.
                    if (this.IsCurrentRowEmpty()) {
                        result = this.lQ();
                    } else {
                        result = true;
                    }
                } else {
                    // Once the cursor moves past a page, a page of rows is dropped to bound
                    // memory, and the decrement offsets the increment just below.
                    if ((rowIndex > pageSize)) {
                        this.DiscardPage();
                        rowIndex--;
                    }
                    // rowIndex is incremented before the comparison, so a false result leaves the
                    // cursor one past the last buffered row. lQ itself never waits, so it can
                    // return false while the background thread is still reading.
                    if (((rowIndex = (rowIndex + 1)) < rows.fK())) {
                        if (this.IsCurrentRowEmpty()) {
                            result = lQ();
                        } else {
                            result = true;
                        }
                    } else {
                        result = false;
                    }
                }
            } else {
                // Going past maxRows sets finished, which stops the ReadStream loop at its next
                // test.
                finished = true;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Has the side effect of selecting the row at rowIndex, so after lQ returns true,
        /// currentRow is the row that cx reads.
        /// </summary>
        private bool IsCurrentRowEmpty() {
            SelectCurrentRow();
            bool result;
            if (((currentRow.p() == 0))) {
                result = true;
            } else {
                result = false;
            }
            return result;
        }

        private void SelectCurrentRow() {
            currentRow = rows.fh(rowIndex);
            // A non-empty row with fewer fields than there are columns is passed to X with
            // columns.Length. Empty rows are left alone so that IsCurrentRowEmpty still sees them
            // as empty.
            if (((currentRow.p() < columns.Length)
                        && (currentRow.p() != 0))) {
                currentRow.X(columns.Length);
            }
        }

        /// <summary>
        /// Maps an absolute row number to a buffer position. For example, with discardedRows 1000,
        /// row 1005 becomes position 5. Rows already discarded, or not yet buffered, return false
        /// and leave the cursor where it was.
        /// </summary>
        public bool RP(int row) {
            int index = (row - discardedRows);
            bool result;
            if (((((index >= 0)
                            && (index < rows.fK()))))) {
                rowIndex = index;
                result = true;
            } else {
                result = false;
            }
            return result;
        }

        public EvdeFen.Core.SFV[] lz() {
            EvdeFen.Core.SFV[] result = this.columns;
            return result;
        }

        public object RD(int column) {
            // -99 marks that the column's own declared type should be used.
            object result = this.cx(column, -99);
            return result;
        }

        /// <summary>
        /// Waits only until at least one row exists or reading has ended, then converts the field
        /// at column of currentRow. The column index is not range-checked here.
        /// </summary>
        public object cx(int column, int dataType) {
            this.WaitForRows(1);
            object result;
            if ((dataType == -99)) {
                dataType = this.columns[column].y();
            }
            result = this.converter.E(currentRow.C(column), dataType, 0);
            return result;
        }

        private void WaitForRows(int count) {
            while ((((finished == false) && rows.fK() < count))) {
                EvdeFen.Core.FtU.n(new object(), 100);
            }
        }

        public int Ri() {
            // Counts the fields of the first buffered row, which after a DiscardPage call is no
            // longer the file's first row.
            int result = rows == null ? (0) : rows.fh(0).p();
            return result;
        }

        public void RN(EvdeFen.Core.IFz value) {
        }

        /// <summary>
        /// Only the stream is handed to Jx here; finished is not set, and the reading thread is not
        /// told to stop.
        /// </summary>
        public void lK() {
            stream.Jx();
        }

        public int Re() {
            int result = 0;
            return result;
        }

        /// <summary>
        /// Infers columns from the rows buffered so far. The first non-empty row supplies the
        /// names: its values when hasHeader is true, otherwise Col0, Col1 and so on. For example, a
        /// first row "a,1" without a header gives Col0 and Col1. Every later value is passed to
        /// types.C under its column name.
        /// </summary>
        private void DetectColumns(bool hasHeader) {
            EvdeFen.Core.FhU types = new EvdeFen.Core.FhU();
            bool headerDone = false;
            string[] names = null;
            int index = 0;
            foreach (EvdeFen.Core.VSS<string> row in rows) {
                if ((((row == null) || (row.p() == 0)))) {
                    continue;
                }
                if ((!(headerDone)
                            && (names == null))) {
                    // The names array is sized by the first non-empty row, so a later row with
                    // more fields would make names[index++] throw IndexOutOfRangeException.
                    names = new string[row.p()];
                    if (!(hasHeader)) {
                        for (int i = 0; i < row.p(); i++) {
                            names[i] = ("Col" + (i));
                        }
                    }
                }
                index = 0;
                foreach (string value in row) {
                    if ((!(headerDone) && hasHeader)) {
                        names[index++] = value == null ? "" : value;
                        // Header values are passed with a null second argument, so types has an
                        // entry for each column even when no data row follows.
                        types.C(value, null);
                    } else {
                        types.C(names[index++], value);
                    }
                }
                headerDone = true;
            }
            // The column count comes from types.F(), and columns are numbered in the order
            // types.E() yields names.
            this.columns = new EvdeFen.Core.SFV[types.F().n()];
            EvdeFen.Core.SXI<string,EvdeFen.Core.FhO> typeMap = types.F();
            index = 0;
            foreach (string name in types.E()) {
                string typeName = typeMap.r(name).p();
                // Each known type name picks a code: boolean 3, currency 7, date 5, datetime 6,
                // double 8, integer 11, long 12. Any other name keeps 16, and every column gets
                // 2000 as its third argument.
                int dataType = 16;
                if (typeName.Equals(@"boolean")) {
                    dataType = 3;
                }
                if (typeName.Equals(@"currency")) {
                    dataType = 7;
                }
                if (typeName.Equals(@"date")) {
                    dataType = 5;
                }
                if (typeName.Equals(@"datetime")) {
                    dataType = 6;
                }
                if (typeName.Equals(@"double")) {
                    dataType = 8;
                }
                if (typeName.Equals(@"integer")) {
                    dataType = 11;
                }
                if (typeName.Equals(@"long")) {
                    dataType = 12;
                }
                this.columns[index] = new EvdeFen.Core.SFV(index, new EvdeFen.Core.SFV(name, dataType, 2000));
                index++;
            }
            // Moves the cursor past the header row, so the first lQ call, returning the row at
            // rowIndex, yields data.
            if (hasHeader) {
                rowIndex++;
            }
        }

        /// <summary>
        /// Entry point of the background thread. Catching here keeps a read failure from ending the
        /// process, and the exception is kept in readError.
        /// </summary>
        public void A() {
            try {
                ReadStream();
            } catch (System.Exception ex) {
                readError = ex;
            }
        }
    }

    internal class LSI {
        /// <summary>
        /// Maps operation keys to the types that implement them; the static constructor fills it.
        /// </summary>
        public static EvdeFen.Core.SXI<string,System.Type> Q = new EvdeFen.Core.SXI<string,System.Type>();

        public static EvdeFen.Core.SXI<string,System.Type> V = null;

        /// <summary>
        /// Settings keyed by SFC values and filled once in the static constructor.
        /// </summary>
        public static EvdeFen.Core.SFw R = new EvdeFen.Core.SFw();

        static LSI() {
            LSI.R.y(((EvdeFen.Core.SFC)(161)), "*");
            LSI.R.y(((EvdeFen.Core.SFC)(169)), "Token");
            LSI.R.y(((EvdeFen.Core.SFC)(71)), EvdeFen.Core.IeL.I(""));
            LSI.R.y(((EvdeFen.Core.SFC)(58)), true);
            LSI.R.y(((EvdeFen.Core.SFC)(3)), true);
            LSI.R.y(((EvdeFen.Core.SFC)(55)), true);
            LSI.R.y(((EvdeFen.Core.SFC)(146)), true);
            LSI.R.y(((EvdeFen.Core.SFC)(127)), rvp220Y.Ijh.E);
            LSI.R.y(((EvdeFen.Core.SFC)(92)), typeof(rvp220Y.LSO));
            LSI.R.y(((EvdeFen.Core.SFC)(133)), true);
            LSI.R.y(((EvdeFen.Core.SFC)(65)), new string[] {
                        @"DataSource"});
            LSI.R.y(((EvdeFen.Core.SFC)(83)), @"BatchSize=50000");
            LSI.R.y(((EvdeFen.Core.SFC)(162)), true);
            LSI.R.y(((EvdeFen.Core.SFC)(137)), true);
            LSI.R.y(((EvdeFen.Core.SFC)(119)), @"yyyy-MM-dd'T'HH:mm:ss.fffffffzzz");
            LSI.R.y(((EvdeFen.Core.SFC)(41)), new string[] {
                        @"CreateSchema.RSB"});
            // Some keys share an implementation: ADD, DELETE and MERGE all map to LSC, ALTERTABLE
            // and DROPTABLE to LSh, and SYSTABLES and SYSTABLECOLUMNS to LSk.
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.CSVOPTIONSWRAPPER", typeof(rvp220Y.LSb));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.ADD", typeof(rvp220Y.LSC));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.ALTERTABLE", typeof(rvp220Y.LSh));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.CREATESCHEMA", typeof(rvp220Y.LSU));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.DELETE", typeof(rvp220Y.LSC));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.DROPTABLE", typeof(rvp220Y.LSh));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.GET", typeof(rvp220Y.LSY));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.MERGE", typeof(rvp220Y.LSC));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.SYSTABLES", typeof(rvp220Y.LSk));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.SYSTABLECOLUMNS", typeof(rvp220Y.LSk));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.TESTCONNECTION", typeof(rvp220Y.LSe));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.SYSTRANSACTION", typeof(rvp220Y.LSm));
            LSI.Q.Oz(@"MELMETRO.UTILADOOPS.CLOUDOAUTH", typeof(rvp220Y.Vnz));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.LISTFILES", typeof(rvp220Y.LSX));
            LSI.Q.Oz(@"MELMETRO.CSVPROVIDEROPS.FILEOPERATIONS", typeof(rvp220Y.LSt));
            LSI.Q.Oz(@"MELMETRO.CSVV3OPS.CSVREAD", typeof(rvp220Y.LVF));
            LSI.Q.Oz(@"MELMETRO.CSVV3OPS.LISTCOLUMNS", typeof(rvp220Y.LSn));
            LSI.Q.Oz(@"MELMETRO.CSVV3OPS.LISTTABLES", typeof(rvp220Y.LSa));
        }

        /// <summary>
        /// Builds a chain of readers in which each one wraps the one before it: IXY, then LSF, then
        /// ISw, then SkQ (only when mode is SFU.F), then ILG. The chain is then wrapped in an IIF
        /// with a new Vam. The order fixes which reader sees the data first.
        /// </summary>
        public static EvdeFen.Core.FtG q(EvdeFen.Core.Fma context, EvdeFen.Core.SFU mode) {
            EvdeFen.Core.FtG reader;
            if (((mode == EvdeFen.Core.SFU.F))) {
                EvdeFen.Core.IXY baseReader = new EvdeFen.Core.IXY(context, null);
                LSF csvReader = new LSF(context, baseReader);
                EvdeFen.Core.ISw schemaReader = new EvdeFen.Core.ISw(context, csvReader);
                EvdeFen.Core.SkQ extraReader = new EvdeFen.Core.SkQ(context, schemaReader);
                reader = new EvdeFen.Core.ILG(context, extraReader);
            } else {
                EvdeFen.Core.IXY baseReader = new EvdeFen.Core.IXY(context, null);
                LSF csvReader = new LSF(context, baseReader);
                EvdeFen.Core.ISw schemaReader = new EvdeFen.Core.ISw(context, csvReader);
                reader = new EvdeFen.Core.ILG(context, schemaReader);
            }
            EvdeFen.Core.IIF result = new EvdeFen.Core.IIF(context, reader, new EvdeFen.Core.Vam());
            return result;
        }
    }

    internal class LSS {
        protected internal string gjp;
        protected internal string D;
        protected internal EvdeFen.Core.IRL gjq;
        protected internal EvdeFen.Core.SII M;
        protected internal string Q;
        protected internal EvdeFen.Core.VRO F;

        /// <summary>
        /// Expands the configured URIs into a list of files. URIs come from the query's URI
        /// entries, then a single URI value, and last from the options row. This means X must have
        /// run so that o is set.
        /// </summary>
        protected internal string[] q() {
            EvdeFen.Core.IkV<string> uriList = new EvdeFen.Core.IkV<string>();
            if (((!((this.gjq == null)) && !((this.gjq.r() == null)))
                        && !((this.gjq.r().sT() == null)))) {
                EvdeFen.Core.FnS.k(this.gjq.r().sT(), uriList, @"URI");
                if ((uriList.fK() == 0)) {
                    string singleUri = EvdeFen.Core.FnS.Ht(this.gjq.r().sT(), @"URI");
                    if (!(EvdeFen.Core.FtU.Ew(singleUri))) {
                        uriList.Add(singleUri);
                    }
                }
            }
            if ((uriList.fK() == 0)) {
                uriList.Add(this.o.QD(@"URI"));
            }
            EvdeFen.Core.IkV<string> files = new EvdeFen.Core.IkV<string>();
            foreach (string uri in uriList) {
                // Writing each URI into o before building Vnm lets the settings see it. As a side
                // effect, o keeps the last URI after the loop.
                this.o.lJ(@"URI", uri);
                string baseUri = rvp220Y.Vna.r(uri);
                rvp220Y.Vnm settings = new rvp220Y.Vnm(this.P, this.o);
                this.F = rvp220Y.Vnk.p().t(settings);
                EvdeFen.Core.IkV<rvp220Y.VnY> entries = new EvdeFen.Core.IkV<rvp220Y.VnY>();
                try {
                    entries = this.F.eie(new rvp220Y.VnY(settings.I(), settings.d()));
                } catch (System.Exception ex) {
                    // A listing failure is logged, with 3 as the first argument to cY, when the
                    // connection provides a logger. entries then stays empty, so the URI itself is
                    // kept as a file.
                    if (!((this.N.Ra() == null))) {
                        this.N.Ra().cY(3, "", ex);
                    }
                } finally {
                    // The lister is passed to Jx after every listing attempt, whether it succeeded
                    // or failed.
                    this.F.Jx();
                }
                if ((entries.fK() == 0)) {
                    files.Add(uri);
                    continue;
                }
                foreach (rvp220Y.VnY entry in entries) {
                    string name = entry.n();
                    // Archive entries (.tar.gz, .tar, .zip) are skipped, as is any entry whose L()
                    // is false. For example, "data.zip" is never returned.
                    bool isArchive = ((name.EndsWith(@".tar.gz")
                                || name.EndsWith(@".tar"))
                            || name.EndsWith(@".zip"));
                    if ((entry.L() && !(isArchive))) {
                        files.Add((baseUri + entry.H()));
                    }
                }
            }
            string[] result = EvdeFen.Core.FtU.PT(files.H());
            return result;
        }

        /// <summary>
        /// Same as X with table-info lookup enabled.
        /// </summary>
        protected internal void p(EvdeFen.Core.SaX context) {
            this.X(context, true);
        }

        /// <summary>
        /// Loads the per-call state (P, N, gjq, M, o, gjr, gjp, D and Q). Every other member of LSS
        /// and its subclasses reads these fields, so X or p must run first.
        /// </summary>
        protected internal void X(EvdeFen.Core.SaX context, bool useTableInfo) {
            this.P = context;
            this.N = ((EvdeFen.Core.FRa)(context.QJ(@"connection")));
            this.gjq = ((EvdeFen.Core.IRL)(context.QJ(@"query")));
            this.M = ((EvdeFen.Core.SII)(context.QJ(@"parameters")));
            this.o = context.KT();
            EvdeFen.Core.FtU.EY(context.Kh(), this.o, false);
            LSj.g(context, this.N, this.o);
            this.gjr = EvdeFen.Core.FtU.Pf(this.o.QD(@"PageSize"), this.gjr);
            this.gjp = EvdeFen.Core.FtU.PA(this.o.QD(@"Charset"), "utf-8");
            this.D = EvdeFen.Core.FtU.PA(this.o.QD(@"FMT"), ",");
            string tableName = this.o.QD(@"TableName");
            // When no TableName option is given, the table name falls back to the query's table.
            if ((EvdeFen.Core.FtU.Ew(tableName) && !(((this.gjq == null) || (this.gjq.r() == null))))) {
                tableName = this.gjq.r().A();
            }
            useTableInfo = EvdeFen.Core.FtU.Pl(this.o.QD("GetUriFromTableInfo"), useTableInfo);
            bool hasIterator = !(EvdeFen.Core.FnS.vd(context).BT(@"ITERATOR") == null);
            // The URI is taken from the table's "other:uri" metadata only when a table name is
            // known, lookup is on and there is no ITERATOR entry.
            if (((!(EvdeFen.Core.FtU.Ew(tableName)) && useTableInfo) && !hasIterator)) {
                EvdeFen.Core.SIw table = LSS.FindTable(context, this.N, tableName);
                string tableUri = ((table != null) ? table.sh(@"other:uri") : null);
                if ((this.gjq != null && (this.gjq.u() == (EvdeFen.Core.IQw)26 || this.gjq.u() == (EvdeFen.Core.IQw)23))) {
                    EvdeFen.Core.FtU.nS(tableUri, (("Couldn't find table [" + (tableName)) + "]."));
                }
                // A URI found in table metadata overrides the URI option only when it is
                // non-empty, and Q then holds whichever value won.
                if (!(EvdeFen.Core.FtU.Ew(tableUri))) {
                    this.o.lJ(@"URI", tableUri);
                }
            }
            this.Q = this.o.QD(@"URI");
        }
        /// <summary>
        /// Calls j on "ErrorInfo" through the connection's Vh and wraps any failure in FhX. LSL
        /// calls this before it starts a new file list.
        /// </summary>
        public void u() {
            try {
                this.N.Vh().j(@"ErrorInfo");
            } catch (System.Exception ex) {
                throw new EvdeFen.Core.FhX(ex);
            }
        }
        /// <summary>
        /// Adds a URI and description row to ErrorInfo. The table is first created with two
        /// columns, both of type 16 and size 2000, when S reports it absent. Any failure is wrapped
        /// in FhX.
        /// </summary>
        public void W(string uri, string description) {
            try {
                bool exists = this.N.Vh().S(@"ErrorInfo");
                if (!(exists)) {
                    EvdeFen.Core.SFV[] columns = new EvdeFen.Core.SFV[2];
                    columns[0] = new EvdeFen.Core.SFV(@"URI", 16, 2000);
                    columns[1] = new EvdeFen.Core.SFV(@"Description", 16, 2000);
                    this.N.Vh().t(@"ErrorInfo", columns);
                }
                EvdeFen.Core.VFP row = this.P.KT();
                row.lJ(@"URI", uri);
                row.lJ(@"Description", description);
                this.N.Vh().L("ErrorInfo", row);
            } catch (System.Exception ex) {
                throw new EvdeFen.Core.FhX(ex);
            }
        }

        protected internal string C() {
            string result = this.n(null);
            return result;
        }

        /// <summary>
        /// Returns "FixedLength" when options.P is true, otherwise options.a, or "" when that is
        /// null. With no options, the value comes from LVP.C applied to the FMT option.
        /// </summary>
        protected internal string n(rvp220Y.LVP options) {
            string result;
            if (!(((((options == null)))))) {
                if (!(((!(options.P))))) {
                    result = "FixedLength";
                } else {
                    result = options.a != null ? options.a : "";
                }
            } else {
                result = rvp220Y.LVP.C(o.QD("FMT"));
            }
            return result;
        }

        /// <summary>
        /// Looks up the table in the SchemaName schema, or in connection.RY() when that is not
        /// given. After a failed lookup, it calls connection.RQ and tries once more, unless the
        /// ShouldWeResetTheCache value rules that out. It then stores "No" under that key. A second
        /// failure is swallowed, and null is returned.
        /// </summary>
        private static EvdeFen.Core.SIw FindTable(EvdeFen.Core.SaX context, EvdeFen.Core.FRa connection, string tableName) {
            EvdeFen.Core.SIw table = null;
            string schema = EvdeFen.Core.FtU.PA(context.QO("SchemaName"), connection.RY());
            EvdeFen.Core.SIw result;
            try {
                table = EvdeFen.Core.FnS.L(connection, null, schema, tableName, true, true);
            } catch (System.Exception) {
                try {
                    bool skipReset = !(EvdeFen.Core.FtU.Pl(EvdeFen.Core.VmP.o(EvdeFen.Core.VmP.k(context), @"ShouldWeResetTheCache"), true));
                    if (!(skipReset)) {
                        connection.RQ();
                        EvdeFen.Core.VmP.j(EvdeFen.Core.VmP.k(context), @"ShouldWeResetTheCache", "No");
                        table = EvdeFen.Core.FnS.L(connection, null, schema, tableName, true, true);
                    }
                } catch (System.Exception) {
                }
            }
            result = table;
            return result;
        }

        protected internal EvdeFen.Core.SaX P = null;
        protected internal EvdeFen.Core.VFP o = null;
        protected internal EvdeFen.Core.FRa N = null;
        /// <summary>
        /// Rows per call for LSL; X may replace this from the PageSize option.
        /// </summary>
        protected internal int gjr = 5000;
    }

    internal class LSV :  rvp220Y.LSS, EvdeFen.Core.IPI {
        
        /// <summary>
        /// Works out the output URI, records it on the current file, and passes the options row to
        /// currentFile.p. In FilePerBatch mode, it commits after each call so each batch gets its
        /// own file.
        /// </summary>
        public void Ml(EvdeFen.Core.SaX context) {
            this.p(context);
            rvp220Y.LVP options = LVP.S(context, o, o.QD("table"), N.yU());
            string insertMode = EvdeFen.Core.FtU.PA(o.QD("InsertMode"), "SingleFile");
            string uri = o.QD("uri");
            string extension = null;
            string table = o.QD("table");
            try {
                if ((table != null)) {
                    extension = EvdeFen.Core.FtU.nC(table);
                    table = EvdeFen.Core.FtU.nx(table);
                }
            } catch (System.IO.IOException) {
            }
            bool filePerBatch = EvdeFen.Core.FtU.Pg(insertMode, "FilePerBatch");
            rvp220Y.LSm.GD currentFile = LSV.GetCurrentFile(context);
            if ((filePerBatch)) {
                uri = LSV.BuildBatchPath(uri, table, currentFile, options.M, options.gkh);
            } else {
                if ((table != null)) {
                    uri = LSV.CombinePath(uri, table, true);
                }
            }
            // When nC yields nothing for the URI, the table's extension part is appended, or
            // ".csv" if the table had none.
            if (EvdeFen.Core.FtU.Ew(EvdeFen.Core.FtU.nC(uri))) {
                if ((!(EvdeFen.Core.FtU.Ew(extension)))) {
                    uri = (uri + (extension));
                } else {
                    uri = (uri + (".csv"));
                }
            }
            // E equal to -1 marks a file that has not been set up yet, so only the first call
            // records its URI and insert mode.
            if ((currentFile.E == -1L)) {
                currentFile.E = EvdeFen.Core.FtU.I(uri);
                currentFile.f = uri;
                currentFile.X = insertMode;
            }
            if ((EvdeFen.Core.FtU.Ew(o.QD("OutputStreamURI")))) {
                o.lJ("OutputStreamURI", uri);
            }
            o.lJ("Delimiter", this.n(options));
            if ((options.V)) {
                o.lJ("HideRowNumber", "true");
            }
            string fullPath;
            try {
                fullPath = EvdeFen.Core.FtU.C(uri);
            } catch (System.Exception) {
                fullPath = uri;
            }
            // The comparison has to happen before N is overwritten, because it detects a change of
            // target path since the previous call and calls currentFile.p.A(true) when the path
            // changed.
            if (!(EvdeFen.Core.FtU.PC(fullPath, currentFile.N))) {
                currentFile.p.A(true);
            }
            currentFile.N = fullPath;
            if ((EvdeFen.Core.FtU.Pg(insertMode, "SingleFile") && options.P)) {
                currentFile.p.j(options.L());
            }
            context.@as(currentFile.p, o);
            if ((filePerBatch)) {
                LSV.RunTransaction("INTERNAL_COMMIT", context);
            }
        }

        public string Mh() {
            string result = null;
            return result;
        }

        /// <summary>
        /// Builds an input row from the context values, sets Verb, and runs an LSm operation with
        /// it. This is how BEGIN and INTERNAL_COMMIT are issued.
        /// </summary>
        private static void RunTransaction(string verb, EvdeFen.Core.SaX context) {
            EvdeFen.Core.VFP input = context.KT();
            EvdeFen.Core.FtU.EY(context.Kh(), input, false);
            input.lJ("Verb", verb);
            context.@as(new rvp220Y.LSm(), input);
        }

        /// <summary>
        /// The folder is the URI's folder, with the table joined when createFolder is true, and it
        /// is created when nn reports it absent. The file name is C.lc("") + "_" + A, or, under
        /// TableName_BatchNumber, table + "_" + A. For example, table "orders" at batch 3 gives
        /// "orders_3".
        /// </summary>
        private static string BuildBatchPath(string uri, string table, rvp220Y.LSm.GD currentFile, string namingConvention, bool createFolder) {
            string folder = rvp220Y.LSV.CombinePath(uri, table, createFolder);
            if ((!(EvdeFen.Core.FtU.nn(folder)))) {
                EvdeFen.Core.FtU.y(folder);
            }
            string fileName = (currentFile.C.lc("") + ("_" + (currentFile.A)));
            if (EvdeFen.Core.FtU.Pg(namingConvention, "TableName_BatchNumber")) {
                fileName = (table + ("_" + (currentFile.A)));
            }
            string result = EvdeFen.Core.FtU.g(folder, fileName);
            return result;
        }

        /// <summary>
        /// Uses uri itself as the folder when nQ accepts it, otherwise ns(uri), and joins the table
        /// only when append is true.
        /// </summary>
        private static string CombinePath(string uri, string table, bool append) {
            string folder = uri;
            if ((!(EvdeFen.Core.FtU.nQ(uri)))) {
                folder = EvdeFen.Core.FtU.ns(uri);
            }
            string result = append ? EvdeFen.Core.FtU.g(folder, table) : folder;
            return result;
        }

        /// <summary>
        /// When LSm has no current file for the connection, a BEGIN transaction is run and the
        /// lookup is tried once more. FCL is thrown if there is still none.
        /// </summary>
        private static rvp220Y.LSm.GD GetCurrentFile(EvdeFen.Core.SaX context) {
            EvdeFen.Core.FRa connection = ((EvdeFen.Core.FRa)(context.QJ("connection")));
            rvp220Y.LSm.GD file = rvp220Y.LSm.m(connection);
            if ((file == null)) {
                rvp220Y.LSV.RunTransaction("BEGIN", context);
                file = rvp220Y.LSm.m(connection);
                if ((file == null)) {
                    throw new FCL("", "Could not initialize the current file.");
                }
            }
            rvp220Y.LSm.GD result = file;
            return result;
        }

        /// <summary>
        /// Builds the relative output path with the same naming rules as Ml, without touching the
        /// options row. For example, in FilePerBatch mode with CreateBatchFolder on,
        /// TableName_BatchNumber, table "orders" and batch 2, the result is "orders/orders_2.csv".
        /// In other modes, an empty table name returns "" with no extension. Batch mode may run
        /// BEGIN through GetCurrentFile.
        /// </summary>
        public static string C(EvdeFen.Core.SaX context) {
            string table = EvdeFen.Core.FtU.PA(context.QO("Table"), ((EvdeFen.Core.IRL)(context.QJ("Query"))).r().A());
            string insertMode = EvdeFen.Core.FtU.PA(context.QO("InsertMode"), "SingleFile");
            string extension = null;
            try {
                if ((table != null)) {
                    extension = EvdeFen.Core.FtU.nC(table);
                    table = EvdeFen.Core.FtU.nx(table);
                }
            } catch (System.Exception) {
            }
            string path = "";
            if ((EvdeFen.Core.FtU.Pg(insertMode, "FilePerBatch"))) {
                rvp220Y.LSm.GD currentFile = rvp220Y.LSV.GetCurrentFile(context);
                string namingConvention = EvdeFen.Core.FtU.PA(context.QO("BatchNamingConvention"), "Timestamp_BatchNumber");
                bool createFolder = EvdeFen.Core.FtU.Pl(context.QO("CreateBatchFolder"), true);
                if ((createFolder)) {
                    path = (table + "/");
                }
                if (EvdeFen.Core.FtU.Pg(namingConvention, "TableName_BatchNumber")) {
                    path = (path + (table + ("_" + (currentFile.A))));
                } else {
                    path = (path + (currentFile.C.lc("") + ("_" + (currentFile.A))));
                }
            } else {
                if ((!(EvdeFen.Core.FtU.Ew(table)))) {
                    path = table;
                } else {
                    string empty = "";
                    return empty;
                }
            }
            if ((EvdeFen.Core.FtU.Ew(EvdeFen.Core.FtU.nC(path)))) {
                path = (path + (EvdeFen.Core.FtU.PA(extension, ".csv")));
            }
            string result = path;
            return result;
        }
    }

    internal class LSL :  rvp220Y.LSS, EvdeFen.Core.IPI {
        
        /// <summary>
        /// Streams up to gjr rows per call across all resolved files. Progress lives in the state
        /// store under AggregateIterator, so repeated calls continue where the previous one
        /// stopped. The first call runs u, resolves files with q, and returns with no rows when
        /// there are none.
        /// </summary>
        public void Ml(EvdeFen.Core.SaX context) {
            this.p(context);
            EvdeFen.Core.IUd stateStore = ((EvdeFen.Core.IUd)(context.QJ(@"statestore")));
            rvp220Y.LSL.AggregateState state = ((rvp220Y.LSL.AggregateState)(stateStore.BT(@"AggregateIterator")));
            EvdeFen.Core.VFI iterator;
            if ((state == null)) {
                this.u();
                state = new rvp220Y.LSL.AggregateState();
                state.Uris = this.q();
                if ((state.Uris.Length == 0)) {
                    return;
                }
                this.OpenFile(state);
                stateStore.YO(@"AggregateIterator", state);
            }
            iterator = state.Iterator;
            // Moves past files whose iterator reports KG() false, reopening the file at FileIndex
            // and advancing only when the new iterator is also false.
            while (((!iterator.KG() && state.FileIndex < state.Uris.Length))) {
                iterator = this.OpenFile(state);
                if ((!(iterator.KG()))) {
                    state.FileIndex++;
                }
               }
            if (((iterator.KG() || state.FileIndex < state.Uris.Length))) {
                while ((((iterator.KG() && state.RowsInPage < gjr)))) {
                    EvdeFen.Core.VFP output = context.KU();
                    output.Qz(true);
                    output.QQ(null);
                    EvdeFen.Core.VFP input = null;
                    try {
                        input = iterator.KB();
                        // Only the first row of each file is checked against the schema, because
                        // OpenFile sets ValidatePending and the first successful check clears it.
                        if ((state.ValidatePending)) {
                            this.ValidateSchema(input);
                            state.ValidatePending = false;
                        }
                    } catch (System.Exception ex) {
                        // A read or schema failure hands over to SkipFailedFile and ends this
                        // call, and no further rows are copied from that iterator.
                        this.SkipFailedFile(state, iterator, ex);
                        return;
                    }
                    string[] names = input.KR();
                    int index = 0;
                    while ((index < names.Length)) {
                        string name = names[index];
                        output.lJ(name, input.QD(name));
                        index++;
                    }
                    // rows@next carries a counter that keeps rising across files, so rows stay
                    // numbered in order over the whole set.
                    output.lJ("rows@next", ("" + (state.RowNumber++)));
                    context.KY();
                    state.RowsInPage++;
                   }
                // A short page means the current iterator ran out before gjr rows. A further LSL
                // run is then scheduled, up to 100 times in a row, after which the counter resets
                // and this call schedules none. For example, with gjr 5000 and 1200 rows copied,
                // another run is requested.
                if ((state.RowsInPage < gjr)) {
                    state.Continuations++;
                    if ((state.Continuations > 100)) {
                        state.Continuations = 0;
                    } else {
                        context.@as(new rvp220Y.LSL(), o);
                    }
                }
                state.RowsInPage = 0;
            }
        }

        /// <summary>
        /// Every column defined for the query's table must be a key of the row. Then the key count,
        /// not counting rows@next and "", must equal the column count. For example, 3 columns and
        /// keys a, b, c and rows@next give 4 - 1 = 3, which passes. Failures throw an LSQ error
        /// with code "500".
        /// </summary>
        private void ValidateSchema(EvdeFen.Core.VFP row) {
            EvdeFen.Core.SFV[] columns = EvdeFen.Core.FnS.j(this.P, this.gjq.r().A());
            EvdeFen.Core.SFV[] list = columns;
            int index = 0;
            while ((index < list.Length)) {
                EvdeFen.Core.SFV column = list[index];
                string name = column.t();
                bool found = row.KJ().ContainsKey(name);
                if ((!(found))) {
                    throw rvp220Y.LSQ.C("500", "File does not match schema.");
                }
                index++;
            }
            int extra = 0;
            if ((row.KJ().ContainsKey("rows@next"))) {
                extra++;
            }
            if ((row.KJ().ContainsKey(""))) {
                extra++;
            }
            if ((((row.KJ().Count - extra) != columns.Length))) {
                throw rvp220Y.LSQ.C("500", "File does not match schema.");
            }
        }

        /// <summary>
        /// Closes the failed iterator while ignoring errors, records the file in ErrorInfo through
        /// W, and moves to the next file. If one remains, it opens that file and schedules another
        /// LSL run so processing continues.
        /// </summary>
        private void SkipFailedFile(rvp220Y.LSL.AggregateState state, EvdeFen.Core.VFI iterator, System.Exception error) {
            try {
                iterator.Ks();
            } catch (System.Exception) {
            }
            if ((state.FileIndex < state.Uris.Length)) {
                this.W(state.Uris[state.FileIndex], EvdeFen.Core.FtU.xE(error));
            }
            state.FileIndex++;
            if ((state.FileIndex < state.Uris.Length)) {
                this.OpenFile(state);
                this.P.@as(new rvp220Y.LSL(), this.o);
            }
        }

        private EvdeFen.Core.VFI OpenFile(rvp220Y.LSL.AggregateState state) {
            this.o.lJ("URI", state.Uris[state.FileIndex]);
            this.o.lJ("BASEURI", state.Uris[state.FileIndex]);
            this.o.lJ("@AggregateKey", ("" + (state.FileIndex)));
            state.Iterator = this.P.aw(new rvp220Y.LSY(), this.o);
            state.Iterator.KO(1);
            state.ValidatePending = true;
            EvdeFen.Core.VFI result = state.Iterator;
            return result;
        }

        public string Mh() {
            string result = null;
            return result;
        }

        /// <summary>
        /// Progress kept between calls of LSL.Ml. It is stored only after OpenFile has run, so
        /// Iterator is set once the state is in the store.
        /// </summary>
        public sealed class AggregateState :  EvdeFen.Core.FnV {
            public EvdeFen.Core.VFI Iterator;
            public string[] Uris;
            public bool ValidatePending;

            public void Jx() {
                Iterator.Ks();
            }
            /// <summary>
            /// Rows copied in the current call; reset at the end of each call that produced rows.
            /// </summary>
            public int RowsInPage = 0;
            public int FileIndex = 0;
            /// <summary>
            /// Count of consecutive short pages that scheduled a continuation; capped at 100 by Ml.
            /// </summary>
            public int Continuations = 0;
            public int RowNumber = 0;
        }
    }
}
