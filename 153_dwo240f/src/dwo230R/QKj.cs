/*
 * Reads a text source and pushes one output item per accepted data line. Exec stores the context
 * and connection and runs iB through BIh. iB runs Init, which reads settings into dwh and builds a
 * fixed-width reader (Ks) or a delimited one (KR) around this object; then D, which streams the
 * input through a processor; then PushEmptyRow. Characters given to jl go to that reader, yZ
 * collects each value into row, and yj closes a line. The first closed line passes through
 * ReadHeader to fill the ColumnMap, later lines are filtered and pushed by PushRow, and errors
 * kept in dwg are thrown once D has finished.
 */
using System;
using System.Transactions;
using MelmeTro;

namespace dwo230R {
    internal class QKj : RSBOperation, QK, Kc, BQl {

        protected internal RSBContext E;
        private int loggedBytes = 0;
        /// <summary>
        /// The slot in row that yZ fills next; each yj that closes a line resets it to 0.
        /// </summary>
        private int columnIndex = 0;
        /// <summary>
        /// Counts data lines that were not skipped. It is compared with the dwh.H limit and written
        /// to rows@next.
        /// </summary>
        private int rowCount = 0;
        /// <summary>
        /// Counts lines that reached the push step, including those the value-count check keeps
        /// from being pushed; it is written to RowNumber.
        /// </summary>
        private int pushedCount = 0;
        /// <summary>
        /// Counts every closed line, so that the first dwh.b lines can be discarded.
        /// </summary>
        private int lineCount = 0;
        protected internal sG T;
        protected internal GN dwe;
        protected internal bool dwf;
        /// <summary>
        /// Holds an error from a failed header read or push; iB throws it after processing ends.
        /// </summary>
        protected internal Exception dwg;
        private string[] columnNames = null;
        private int rowIdIndex = -1;
        private int rowNumberIndex = -1;
        /// <summary>
        /// Set when a file header line must be dropped because the columns come from elsewhere; the
        /// next line close clears it.
        /// </summary>
        private bool skipRow = false;
        private int resourceUriIndex = -1;
        /// <summary>
        /// The number of header values. Each line's value count is compared with it when dwh.n and
        /// dwh.p are both set.
        /// </summary>
        private int headerCount = -1;
        private int valueCount = 0;
        protected internal QKN dwh;
        private jNl row;
        private ColumnMap columns;
        /// <summary>
        /// True until ReadHeader has handled the first line. While it is set, yZ appends values to
        /// row instead of writing them by index.
        /// </summary>
        private bool firstRow;
        /// <summary>
        /// Per-ordinal flags marking the columns whose values CleanNumeric strips.
        /// </summary>
        private bool[] numericColumns;
        private bool hasValue;
        private jOR processor;

        /// <summary>
        /// Maps column names to ordinals and keeps count at the highest ordinal plus one. Set("a",
        /// 5) on an empty map therefore gives a count of 6, and rows are created with that count,
        /// leaving room for gaps.
        /// </summary>
        private sealed class ColumnMap {
            private readonly jNy map = new jNy();

            int count;

            public void Set(string name, int index) {
                if ((index + 1) > count) {
                    count = index + 1;
                }
                map.W(name, index);
            }

            public int Count() {
                return count;
            }

            public jNy Keys() {
                return map;
            }
        }

        /// <summary>
        /// An RSBException passes through unchanged; any other exception is wrapped with code
        /// "500".
        /// </summary>
        public void Exec(RSBContext c) {
            this.E = c;
            this.T = (sG) E.GetObject("connection");

            try {
                new BIh(this.T, this).iB();
            } catch (RSBException) {
                throw;
            } catch (Exception e) {
                throw new RSBException("500", KK.BG(e));
            }
        }

        /// <summary>
        /// The order matters: D needs the reader and settings from Init, and PushEmptyRow depends
        /// on the rowCount and columns that D produced.
        /// </summary>
        public void iB() {
            Init();
            D();
            PushEmptyRow();
            if (dwg != null) {
                throw new RSBException("300", KK.BG(dwg));
            }
        }

        public BmU<RSBItem> iK() {
            return null;
        }

        /// <summary>
        /// Builds a processor from the input item after handing dwe to gen.C, then runs it with
        /// StorageExtraInfo. The processor is released even when the run fails, and A then finishes
        /// the reader.
        /// </summary>
        protected internal void D() {
            RSBItem inputItem = E.GetInputItem();
            jvx gen = new jvx(E, inputItem);
            gen.C(dwe);
            processor = jvO.b().N(gen);
            jNy extra = (jNy) E.GetObject("StorageExtraInfo");
            jvR b = new jvR(gen.k(), gen.E(), extra);
            
            try {
                processor.sB(b);
            } finally {
                processor.rx();
            }

            A();
        }

        /// <summary>
        /// Errors from dwe.je are ignored, so dwf is set in every case.
        /// </summary>
        protected internal virtual void A() {
            if (dwe != null) {
                try {
                    dwe.je();
                } catch (Exception) {}
            }
            dwf = true;
        }

        /// <summary>
        /// A value becomes null in three cases: dwh.l is set and the value is empty; dwh.dvy is set
        /// and KK.Rd matches it to "null"; or KK.RU finds it in the comma-split dwh.v list. On the
        /// first line with dwh.n set, values are kept as header text. On later lines a value is
        /// stored only while columnIndex is below row.D(), so extra values on a line are dropped.
        /// </summary>
        public void yZ(string t) {
            ++valueCount;
            hasValue = true;

            bool checkPush = (dwh.l && t.Length == 0) || (dwh.dvy && KK.Rd(t, "null"));
            if (!checkPush) {
                checkPush = !KK.aG(dwh.v) && KK.RU(KK.ak(dwh.v, ","), t);
            }

            if (this.firstRow) {
                if (!dwh.n && checkPush) { 
                    t = null; 
                }
                row.Add(t);
                return;
            }
            
            if (checkPush) {
                t = null;
            }

            if (columnIndex < row.D()) {
                row.W(CleanNumeric(t), columnIndex);
                columnIndex++;
            }

            return;
        }

        public void yj() {
            // Computed before valueCount is reset. It is false only when dwh.n and dwh.p are both
            // set and the line's value count differs from headerCount, for example 2 values under
            // 3 headers; such a line is counted but not pushed.
            bool index = (!dwh.n || !dwh.p || valueCount == headerCount);

            valueCount = 0;

            // a line end that was not preceded by any value is ignored
            if (dwh.dvz) {
                if (!hasValue)
                    return;
            }

            hasValue = false;
            columnIndex = 0;
            lineCount++;

            if (dwh.H != -1 && (rowCount > (dwh.H + dwh.b))) {
                dwf = true;
                processor.ch();
                return;
            }

            // Leading lines up to dwh.b are cleared before any header handling, so the header is
            // looked for only after them.
            if (dwh.b != 0 && (lineCount <= dwh.b)) {
                row.Clear();
                return;
            }

            // A header error is stored in dwg instead of being thrown, so this line is dropped and
            // processing continues.
            bool lp;
            try {
                lp = ReadHeader();
            }
            catch (RSBException rsui) {
                dwg = rsui;
                return;
            }

            if (lp)
                return;

            if (!skipRow)
                rowCount++;
            // Skipped and over-limit lines get a fresh row created with the current column count,
            // the same as pushed lines get below.
            if (skipRow || (dwh.H != -1 && rowCount > dwh.H)) {
                skipRow = false;
                row = new jNl(columns.Count());
                row.o(columns.Count());
                return;
            }
            pushedCount++;

            if (index) {
                try {
                    PushRow();
                }
                catch (Exception ihz) {
                    dwg = ihz;
                }
            }

            row = new jNl(columns.Count());
            row.o(columns.Count());

            return;
        }

        public string Info() {
            return null;
        }

        public virtual void Y() {
            A();
        }

        /// <summary>
        /// Forwards each chunk both to the reader and to the debug log.
        /// </summary>
        public void jl(char[] cbuf, int off, int len) {
            dwe.jy(cbuf, off, len);
            LogBuffer(cbuf, off, len);
        }

        private void Init() {
            dwh = QKN.E(E, E.GetInputItem(), T.Js());
            // With dwh.dvv set, the fixed-width reader gets one width per schema column from its
            // columnsize attribute, read through KK.Rs with 0; otherwise a KR is built and
            // configured from dwh.
            if (dwh.dvv) {
                BmU<RSBItem> cols = dwh.dvu.M();
                int[] size = new int[cols.hK()];
                for (int i = 0; i < cols.hK(); ++i) {
                    size[i] = KK.Rs(cols.iu(i).GetAttr("columnsize"), 0);
                }
                dwe = new Ks(this, size, dwh.S);
            }
            else {
                dwe = new KR(this, dwh.T, dwh.S, dwh.u);
                ((KR) dwe).F(dwh.C);
                ((KR) dwe).U(dwh.dvx);
                ((KR) dwe).J(dwh.dvt);
                ((KR) dwe).Q(dwh.dwc);
            }
            

            loggedBytes = 0;
            columns = new ColumnMap();
            row = new jNl();
            this.firstRow = true;
            hasValue = false;

            // Requested column names come from the colname inputs. A datatype matching decimal
            // under KK.Rd marks that position for CleanNumeric.
            int c = E.GetInputCount("colname");
            columnNames = new string[c];
            numericColumns = new bool[c];
            for (int i = 0; i < c; ++i) {
                columnNames[i] = E.GetInput("colname", i);

                var type = E.GetInput("datatype", i);
                if (!KK.aG(type) && KK.Rd(type, "decimal")) {
                    numericColumns[i] = true;
                }
            }
        }

        /// <summary>
        /// Pushes one item of empty strings when no data line was counted, at least one column is
        /// known, and the pushempty input is true.
        /// </summary>
        private void PushEmptyRow() {
            if (rowCount == 0 && columns.Count() > 0 && KK.Rk(E.GetInput("pushempty"), false)) {
                E.GetOutputItem().UseVectorItem(true);

                jNB<string> values = new jNB<string>(columns.Count());
                values.F(columns.Count());

                for (int i = 0; i < columns.Count(); ++i)
                    values.C("", i);
                    
                E.GetOutputItem().SetKeyIndex(columns.Keys());
                E.GetOutputItem().SetValues(values);

                E.PushItem();
            }
        }

        private bool LoadSchemaColumns() {
            int j = 0;

            BmU<RSBItem> cols = dwh.dvu.M();
            foreach (RSBItem col in cols.A()) {
                // Decimal columns, Currency included since the schema stores it as decimal, are
                // cleaned of symbols; j counts from 0, so ordinals follow schema order, not ColN.
                if (KK.Rd(col.GetAttr("DataTypeName"), "currency") || KK.Rd(col.GetAttr("DataTypeName"), "decimal")) {
                    if (j >= numericColumns.Length)
                        Array.Resize(ref numericColumns, j + 1);
                    numericColumns[j] = true;
                }
                columns.Set(col.GetAttr("ColumnName"), j++);
            }

            // When dwh.n is set the first line held the file header, and new_row(true) replaces it
            // with an empty row so it is not pushed.
            if (dwh.n) {
                new_row(true);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Adds the rows@next column at the end, once only, when dwh.B is set. With isHeaders a
        /// fresh row replaces the current one; otherwise the first line's values stay in row and
        /// become the first data line.
        /// </summary>
        private void new_row(bool isHeaders) {
            if (dwh.B && !columns.Keys().ContainsKey("rows@next")) {
                this.rowIdIndex = columns.Count();
                columns.Set("rows@next", this.rowIdIndex);
            }

            if (isHeaders) {
                row = new jNl(columns.Count());
                row.o(columns.Count());
            }
        }

        /// <summary>
        /// Gives each header a name that is unique under KK.aa. A blank header becomes "Col" plus
        /// its zero-based index when colWin is set, and a repeated name gets a counter suffix, so
        /// "id", "id", "id" become "id", "id1", "id2".
        /// </summary>
        private void MakeUniqueHeaders(jNl headers, bool colWin) {
            Nmy<string,string> seen = new Nmy<string, string>();
            int i;
            for (i = 0; i < headers.D(); ++i) {
                string col = "";
                if (colWin) {
                    col = "Col" + i;
                }
                if (!KK.aG((string) headers.F(i))) {
                     col = (string) headers.F(i);
                }

                string name = col;
                int j = 0;
                while (!KK.aG(name) &&  seen.ContainsKey(KK.aa(name))) {
                    name = col + ++j;
                }
                seen.rB(KK.aa(name), "");
                headers.I(i, name);
            }
        }


        /// <summary>
        /// Processes the first row from the result set as either schema.ini or file. 
        /// Is first asks schema.ini, if no schema has been found then tries the file header columns if there are any.
        /// </summary>

        private bool ReadHeader() {
            if (this.firstRow) {
                this.firstRow = false;

                if (dwh.dvu != null && dwh.dvu.M().hK() > 0) {
                    if (LoadSchemaColumns()) {
                        new_row(false);
                        return dwh.n || dwh.dvu.o();
                    }
                } else {
                    // When the file header supplies the names, each header's position becomes its
                    // column index; the name is passed through KK.ax first when dwh.V is set.
                    if (dwh.n && !dwh.w) {
                        // remember how many headers came from the file header
                        headerCount = row.D();
                        MakeUniqueHeaders(row, dwh.q);
                        for (int i = 0; i < row.D(); ++i) {
                            var headerName = dwh.V ? KK.ax((string) row.F(i)) : (string) row.F(i);
                            columns.Set(headerName, i);
                        }
                        
                        AddExtraColumns();
                        new_row(true);
                        return true;
                    
                    }


                    if (dwh.n) {
                        // no explicit file header-based columns requested,
                        // so the file header row is skipped
                        skipRow = true;
                    }

                    // Without a file header, names come from the colname inputs, or else from
                    // Col0, Col1 and so on, one for each value in the first line.
                    vl namedCols = new vl();
                    if (dwh.w) {
                        sG cx = (sG) E.GetObject("connection");
                        BRO sq = (BRO) E.GetObject("query");
                        namedCols = cx.D(null, null, sq.v().X());
                    }
                    BmU<string> cols = KK.Cp(columnNames);
                    BmU<string> keys = new BmU<string>();
                    {
                        int i;
                        for (i = 0; i < row.D(); i++) {
                            keys.Add("Col" + i);
                        }
                    }

                    if (cols.hK() == 0) { cols = keys; }
                    int order = 0;
                    for (int i = 0; i < cols.hK(); ++i) {
                        string v = cols.iu(i);
                        order = i;

                        // Override name and order from _xpdoc: internalname extended col attribute
                        if (dwh.w) {
                            string internalName = (namedCols.A(v) != null)
                                ? namedCols.A(v).qu("other:internalname") : "";
                            if (!KK.aG(internalName)) {
                                // The internal name is looked up in the header line when dwh.n is
                                // set and otherwise among the generated Col names, so "Col2" gives
                                // position 2.
                                order = dwh.n ? row.IndexOf(internalName) : keys.IndexOf(internalName);
                            }
                        }

                        columns.Set(v, order);
                        if (dwh.R && KK.Rd("RowNumber", v)) {
                            rowNumberIndex = order;
                        }
                        if (dwh.e && KK.Rd("_ResourceURI", v)) {
                            resourceUriIndex = order;
                        }
                    }
                    // Extra columns go after the mapped ones. Because the call returns false, the
                    // first line is then pushed as data unless skipRow is set.
                    AddExtraColumns();
                    new_row(false);
                    return false;
                }
                
                new_row(true);
                return true;
            }
            return false;
            
      }

        /// <summary>
        /// RowNumber and _ResourceURI are appended only when they are requested and not already
        /// mapped from the input names.
        /// </summary>
        private void AddExtraColumns() {
            if (dwh.R && (rowNumberIndex == -1)) {
                rowNumberIndex = columns.Count();
                columns.Set("RowNumber", rowNumberIndex);
            }

            if (dwh.e && (resourceUriIndex == -1)) {
                resourceUriIndex = columns.Count();
                columns.Set("_ResourceURI", resourceUriIndex);
            }
        }

        /// <summary>
        /// The shared output item is cleared and refilled for every row. Generated columns are
        /// filled in last: rows@next gets rowCount, _ResourceURI gets dwh.A and RowNumber gets
        /// pushedCount, with row.o called first whenever columns.Count() exceeds row.D().
        /// </summary>
        private void PushRow() {
            RSBItem rowItm = E.GetOutputItem();
            rowItm.ClearAttrs(null);
            rowItm.UseVectorItem(true);
            rowItm.SetKeyIndex(columns.Keys());
            if (dwh.B) {
                if (columns.Count() > row.D())
                    row.o(columns.Count());
                row[this.rowIdIndex] = KK.aM(rowCount);
            }
            if (dwh.e && resourceUriIndex != -1) {
                if (columns.Count() > row.D())
                    row.o(columns.Count());
                row[resourceUriIndex] = dwh.A;
            }
            if (dwh.R && rowNumberIndex != -1) {
                if (columns.Count() > row.D())
                    row.o(columns.Count());
                row[rowNumberIndex] = KK.aM(pushedCount);
            }

            rowItm.SetValues(row);
            E.PushItem();
        }

        /// <summary>
        /// Uses columnIndex before yZ increments it, so the flag checked is the one for the slot
        /// the value goes to. The pattern [^\d-.,]+ and an empty string are handed to KK.mD, and
        /// positions without a flag pass through unchanged.
        /// </summary>
        private string CleanNumeric(string v) {
            if (v != null && numericColumns.Length > columnIndex && numericColumns[columnIndex]) {
                v = KK.mD(v, "[^\\d-.,]+", "");
            }
            return v;
        }

        private void Log(string t) {
            if (!KK.aG(dwh.x))
                dl.L(dwh.x).S(3, "\r\n" + t);
        }

        private void LogBuffer(char[] cbuf, int off, int len) {
            // No more buffers are logged once the count reaches 2 * 1024 * 1024 = 2097152, and
            // logging also needs dwh.d of 3 or more. The count grows by the whole buffer length
            // rather than len, so a 4096-char buffer holding 10 chars adds 4096.
            if (loggedBytes < (2 * 1024 * 1024) && dwh.d >= 3) {
                Log("Current buffer data:");
                Log(new string(cbuf, off, len));
                loggedBytes += cbuf.Length;
            }
        }


    }
}
