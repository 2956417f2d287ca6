/*
 * Wraps row readers and implements several statement kinds, each of which builds its result reader
 * in XG. OeU forwards calls to an inner reader and can drop the key column from the visible schema
 * by shifting ordinals. As WK advances rows, OeU also records the largest key value seen and, when
 * configured, joins chosen column values of the current row. OeQ appends one integer column
 * holding the number of WK calls so far. Most OAe subclasses either check E.du in XS or pass the
 * reader through unchanged, while OsB walks a query tree to flag special tables and functions. OsO
 * evaluates a query against a one-row dual table whose column list is loaded once and shared.
 */
namespace fi240Q {
    internal class OeU : PY {
        private MU keyInfo;
        private PY source;
        private FFt[] columns;
        private bool hideKeyColumn;
        /// <summary>
        /// Largest key value seen so far, null until a non-null key arrives, and returned by Q;
        /// UpdateMaxValue stores DateTime keys as tQ and type code 5 keys as GF.
        /// </summary>
        private object maxValue;
        private string[] trackedColumnNames;
        /// <summary>
        /// Parallel to trackedColumnNames: slot i holds the source ordinal matched for name i, and
        /// stays 0 if no column matched that name.
        /// </summary>
        private int[] trackedColumnIndexes;
        /// <summary>
        /// Refilled on each successful WK with the current row's tracked values; j returns its
        /// text, or null when tracking is off.
        /// </summary>
        private hdR trackedValues;
        /// <summary>
        /// Stays -1 when no column matches keyInfo.k; then WK records no maximum.
        /// </summary>
        private int keyColumnIndex = -1;
        /// <summary>
        /// Type code passed to JK when reading the key: 6 by default, 16 when keyInfo.bbz is set,
        /// otherwise the key column's own k().
        /// </summary>
        private int keyDataType = 6;
        private bool trackColumns = false;
        public OeU(PY reader, MU info, bool hideKey) {
            this.source = reader;
            keyInfo = info;
            hideKeyColumn = hideKey;
            // Tracking needs bbz set, the key column kept visible, and at least one name in bce;
            // otherwise trackedValues stays null.
            if (keyInfo.bbz && !hideKeyColumn && info.bce != null && info.bce.Length > 0) {
                trackedColumnNames = info.bce;
                trackedColumnIndexes = new int[trackedColumnNames.Length];
                this.trackedValues = new hdR();
                // Runs after trackedColumnIndexes is allocated, because it writes into that array.
                ResolveTrackedColumns();
                trackColumns = true;
            }
            // FindKeyColumn must come first, because ResolveKeyDataType reads keyColumnIndex to
            // pick the column's type.
            this.FindKeyColumn();
            this.ResolveKeyDataType();
        }
        public bool WH() {
            return this.source.WH();
        }
        public bool WK() {
            // The source advances first, and the key and tracked values are read only when a row
            // exists, so the maximum covers only rows actually delivered.
            bool hasRow = this.source.WK();
            if (keyColumnIndex > -1 && hasRow) {
                UpdateMaxValue(this.source.JK(keyColumnIndex, keyDataType));
            }
            if (trackColumns && hasRow) {
                // The loop writes the tracked values in name order with ",," only between
                // neighbours; for values x and y the text is x,,y.
                this.trackedValues.v(0);
                for (int index = 0; index < trackedColumnIndexes.Length; index++) {
                    // Each tracked value is read with type code 16 and cast to string.
                    this.trackedValues.GM((string)this.source.JK(trackedColumnIndexes[index], 16));
                    if (index < trackedColumnIndexes.Length - 1) {
                        this.trackedValues.GM(",,");
                    }
                }
            }
            return hasRow;
        }
        public bool WN(int index) {
            return this.source.WN(index);
        }
        public void Wa() {
            this.source.Wa();
        }
        /// <summary>
        /// Computed on the first call and cached in columns; later calls return that same array.
        /// </summary>
        public FFt[] Wi() {
            if (columns == null) {
                // The visible array is one shorter than the source array. This expects the key
                // column to have been found.
                if (hideKeyColumn) {
                    FFt[] all = this.source.Wi();
                    FFt[] visible = new FFt[all.Length - 1];
                    int count = 0;
                    for (int index = 0; index < all.Length; index++) {
                        if (index != keyColumnIndex) {
                            // Keeps order and skips only keyColumnIndex, so visible ordinal i maps
                            // to source i below the key and to source i+1 from the key onward.
                            visible[count++] = all[index];
                        }
                    }
                    columns = visible;
                } else {
                    columns = this.source.Wi();
                }
            }
            return columns;
        }
        public object WZ(int ordinal) {
            // Maps a visible ordinal to a source ordinal. With the key at source 2, visible 0 and
            // 1 pass through unchanged, while visible 2 reads source 3.
            if (hideKeyColumn && ordinal >= keyColumnIndex) {
                ordinal++;
            }
            return this.source.WZ(ordinal);
        }
        public object JK(int ordinal, int dataType) {
            // Same shift as WZ(int), so both accessors see the same visible layout.
            if (hideKeyColumn && ordinal >= keyColumnIndex) {
                ordinal++;
            }
            return this.source.JK(ordinal, dataType);
        }
        public int WN() {
            if (hideKeyColumn) {
                // One fewer than the source, matching the array built by Wi.
                return this.source.WN() - 1;
            }
            return this.source.WN();
        }
        public int WZ() {
            return this.source.WZ();
        }
        public void dc(xU value) {
            this.source.dc(value);
        }
        public object Q() {
            return maxValue;
        }
        /// <summary>
        /// Null when tracking was not enabled in the constructor; otherwise the joined values of
        /// the row last delivered by WK.
        /// </summary>
        public string j() {
            if (this.trackedValues == null) {
                return null;
            }
            return this.trackedValues.ToString();
        }
        private void ResolveKeyDataType() {
            // With bbz set, the key is read as type 16 regardless of the column's own type; with
            // no key column found, the default 6 stays.
            if (keyInfo.bbz) {
                keyDataType = 16;
            } else if (keyColumnIndex > -1) {
                keyDataType = this.source.Wi()[keyColumnIndex].k();
            }
        }
        private void FindKeyColumn() {
            FFt[] all = this.source.Wi();
            for (int index = 0; index < all.Length; index++) {
                // For each column, tU is tried first (when present) and then D. The first column
                // that matches either one wins, so an earlier column beats a later one.
                if (all[index].tU() != null && jF.on(keyInfo.k, all[index].tU())) {
                    keyColumnIndex = index;
                    return;
                }
                if (jF.on(keyInfo.k, all[index].D())) {
                    keyColumnIndex = index;
                    return;
                }
            }
        }
        private void UpdateMaxValue(object value) {
            if (value == null) {
                return;
            }
            // Type 5 values arrive as tQ and are turned into GF via tR, while other DateTime
            // values are wrapped in tQ, so each comparison below sees one representation.
            if (keyDataType == 5) {
                tQ timestamp = (tQ)value;
                value = GF.p(timestamp.tR());
            } else if (value is System.DateTime) {
                value = new tQ((System.DateTime)value);
            }
            // The first non-null value is taken without comparison; later rows are cast on the
            // assumption that they match its type.
            if (maxValue == null) {
                maxValue = value;
                return;
            }
            // Each branch replaces the maximum only on a strictly greater value, so ties keep the
            // earlier one. For type codes not listed here, the maximum never changes after the
            // first value.
            if (keyDataType == 6) {
                if (((tQ)value).o((tQ)maxValue) > 0) {
                    maxValue = value;
                }
            } else if (keyDataType == 5) {
                if (((GF)value).C((GF)maxValue) > 0) {
                    maxValue = value;
                }
            } else if (keyDataType == 12) {
                if ((long)value > (long)maxValue) {
                    maxValue = value;
                }
            } else if (keyDataType == 11) {
                if ((int)value > (int)maxValue) {
                    maxValue = value;
                }
            } else if (keyDataType == 16) {
                string current = (string)value;
                string previous = (string)maxValue;
                // Two 0x values are compared only when they have equal length, using
                // string.CompareTo. For example, 0x0A10 replaces 0x09FF, but 0x100 never replaces
                // 0x0FF because the lengths differ.
                if (current.StartsWith("0x") && previous.StartsWith("0x")) {
                    if (current.Length == previous.Length && current.CompareTo(previous) > 0) {
                        maxValue = value;
                    }
                } else if (current.StartsWith("mysql_cdc") && previous.StartsWith("mysql_cdc")) {
                    string[] previousParts = QI.B(previous);
                    string[] currentParts = QI.B(current);
                    int comparison = currentParts[1].CompareTo(previousParts[1]);
                    if (comparison == 0) {
                        int previousPosition = jF.oX(previousParts[2], 0);
                        int currentPosition = jF.oX(currentParts[2], 0);
                        if (currentPosition > previousPosition) {
                            maxValue = value;
                        }
                    } else if (comparison > 0) {
                        maxValue = value;
                    }
                } else if (jF.nX(current) && jF.nX(previous)) {
                    if (jF.ou(current, long.MinValue) > jF.ou(previous, long.MinValue)) {
                        maxValue = value;
                    }
                }
            }
        }
        /// <summary>
        /// Matching here uses only D, unlike FindKeyColumn, which also checks tU; a name with no
        /// match leaves its slot at 0.
        /// </summary>
        private void ResolveTrackedColumns() {
            FFt[] all = this.source.Wi();
            for (int nameIndex = 0; nameIndex < trackedColumnNames.Length; nameIndex++) {
                for (int columnIndex = 0; columnIndex < all.Length; columnIndex++) {
                    if (jF.on(trackedColumnNames[nameIndex], all[columnIndex].D())) {
                        trackedColumnIndexes[nameIndex] = columnIndex;
                        // Keeps the first match when several columns share a name.
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Appends one trailing column to the source schema whose value is the number of WK calls so
    /// far, so the first row reads 1.
    /// </summary>
    internal sealed class OeQ : PY {
        private PY source;
        private FFt[] columns;
        private string counterColumnName;
        private int rowCount = 0;
        public OeQ(PY reader, string columnName) {
            source = reader;
            counterColumnName = columnName;
        }
        public bool WH() {
            return source.WH();
        }
        public bool WK() {
            // Incremented before delegating, including on the call that returns false; during rows
            // r1 and r2 the counter reads 1 and 2.
            this.rowCount++;
            return source.WK();
        }
        public bool WN(int index) {
            return source.WN(index);
        }
        public void Wa() {
            source.Wa();
        }
        public FFt[] Wi() {
            if (columns == null) {
                FFt[] all = source.Wi();
                // The new column gets an ordinal one above the largest source ordinal, so ordinals
                // 1, 2 and 5 give 6. This reads all[0], so the source needs at least one column.
                FFt[] extended = new Fht[all.Length + 1];
                int maxOrdinal = all[0].C();
                for (int index = 0; index < all.Length; index++) {
                    extended[index] = all[index];
                    maxOrdinal = all[index].C() > maxOrdinal ? all[index].C() : maxOrdinal;
                }
                // Several descriptor fields are taken from the first source column, while the name
                // comes from counterColumnName and the type code is 11.
                extended[all.Length] = new Fht(maxOrdinal + 1, all[0].L(), all[0].A(), all[0].Q(), all[0].Q(), counterColumnName, counterColumnName, 11, 0, 10, 0, 0, false, false, false, false, true, true, true, "", null, null);
                columns = extended;
            }
            return columns;
        }
        public object WZ(int ordinal) {
            // The last ordinal of the extended schema returns the counter. This reads columns, so
            // Wi must be called before WZ or JK.
            if (ordinal == columns.Length - 1) {
                return this.rowCount;
            }
            return source.WZ(ordinal);
        }
        public object JK(int ordinal, int dataType) {
            if (ordinal == columns.Length - 1) {
                return this.rowCount;
            }
            return source.JK(ordinal, dataType);
        }
        public int WN() {
            // One more than the source, for the appended counter column.
            return source.WN() + 1;
        }
        public int WZ() {
            return source.WZ();
        }
        public void dc(xU value) {
            source.dc(value);
        }
    }
    internal sealed class OeR : OAe {
        protected internal override void XS() {
            base.XS();
            // When byd is set and E.du(LL.l) is false, the statement is rejected with the error
            // built by j from the statement and keyword names.
            if (byd && !E.du(LL.l)) {
                throw j("LoadMemoryQueryStatement", "LOADMEMORY");
            }
        }
        /// <summary>
        /// When E.RV() holds, returns an empty result built from an empty column list. Otherwise
        /// the parsed query is wrapped in an OLI aimed at the table named by query.Q() and run
        /// through a new OAZ.
        /// </summary>
        protected internal override PY XG() {
            PY result;
            if (E.RV()) {
                result = new OtM(E, null).r(new FFt[0], new htN<hts>()).j();
            } else {
                Oxs statement = this.P.tA();
                OYN query = OZW.y(statement.B()).B();
                OLI loadQuery = new OLI((Pd)null);
                string tableName = query.Q();
                loadQuery.XW(FBO.e(tableName).B());
                loadQuery.w(query);
                // The executor receives the connection, E, the wrapped statement and o(1) in this
                // order before Xf; fV then runs it with bxr.
                OAZ executor = new OAZ(false);
                executor.B(E.dl(false));
                executor.T(E);
                executor.fS(new OZW((OYN)loadQuery));
                executor.o(1);
                executor.Xf();
                result = executor.fV(bxr);
            }
            return result;
        }
        public OeR() {
        }
    }
    internal sealed class OeM : OAe {
        protected internal override void XS() {
            base.XS();
            // Same check as the other statements, using this statement's names for the error.
            if (byd && !E.du(LL.l)) {
                throw j("MemoryQueryStatement", "MEMORYQUERY");
            }
        }
        protected internal override PY XG() {
            // Prepares the statement text on the connection from E.dl(false), keeps the handle in
            // bxs for the base class, and runs it with bxr and 0.
            jL connection = E.dl(false);
            bxs = connection.JZ(new Fhs(new OZW(this.P.tg().F(), (OYN)null, (FBA)1), 1));
            return connection.MU(bxs, bxr, 0);
        }
        public OeM() {
        }
    }
    internal class OeA : OAe {
        protected internal override void XS() {
            base.XS();
            // Rejected when byd is set and E.du(LL.l) is false.
            if (byd && !E.du(LL.l)) {
                throw j("CacheTableStatement", "CACHE");
            }
        }
        protected internal override void XY() {
            // Creates an empty parameter list when none was supplied, because OWO is given bxr.
            if (bxr == null) {
                bxr = new FhU();
            }
            OWO analyzer = new OWO(E, bxr);
            // When Wl reports true, the statement is rewritten through the dialect from OLF.C and
            // reparsed before kn and base.XY run, so K comes from the rewritten text.
            if (analyzer.Wl(this.P)) {
                OLF dialect = OLF.C("Sqlite");
                this.P = OZW.y(dialect.Rf(this.P.B()));
            }
            K = kn();
            base.XY();
        }
        protected internal override PY XG() {
            jL connection = E.dl(false);
            PY result;
            // When tW is present, the schema step runs before the main statement is prepared.
            if (this.P.tW() != null) {
                CreateCacheSchema(connection, K);
            }
            try {
                bxs = connection.JZ(new Fhs(this.P, bxv, (string)null, (string)null));
                result = connection.MU(bxs, bxr, this.W);
            } catch (System.Exception ex) {
                E.Md(0, dW.n, "Executed query: {0}. ", new object[] { this.P.F() });
                E.Md(0, dW.e, "Cache failed: {0}.", new object[] { jF.na(ex) });
                throw sx.s(ex);
            }
            return result;
        }
        private void CreateCacheSchema(jL connection, FBO table) {
            // Does nothing unless FGj.B accepts the connection and table.
            if (!FGj.B(connection, table)) {
                return;
            }
            // Closing brackets in the name are doubled, so a]b becomes [a]]b] and stays one
            // bracketed identifier; a null name gives [].
            string sql = "CACHE SCHEMA ONLY SELECT * FROM [" + (table.u() ?? "").Replace("]", "]]") + "]";
            PY reader = null;
            OAe statement = new OAA().qq(E, 1, sql);
            try {
                reader = statement.fV(null);
                // Wa also runs in finally whenever reader is set, so on success it is called
                // twice.
                reader.Wa();
            } finally {
                if (reader != null) {
                    reader.Wa();
                }
                if (statement != null) {
                    // XU runs on the helper statement even when fV throws.
                    statement.XU();
                }
            }
        }
        public OeA() {
        }
    }
    internal sealed class Oee : OAe {
        protected internal override void XS() {
            base.XS();
            // Unlike the neighbouring statements, this check uses LL.N.
            if (byd && !E.du(LL.N)) {
                throw j("CheckCacheStatement", "CACHECACHE");
            }
        }
        protected internal override PY XG() {
            // Delegates to Fje with the connection from B() and the tv part of the statement.
            Fje checker = new Fje(E);
            return checker.e(B(), this.P.tv());
        }
        public Oee() {
        }
    }
    internal sealed class Oes : OAe {
        protected internal override void Xt() {
        }
        protected internal override PY fR(PY reader) {
            return reader;
        }
        /// <summary>
        /// Parses the sync blocks and runs them in order. A block with one operation is rendered in
        /// the connection's dialect and executed at once, adding positive WZ counts to
        /// affectedRows. A block with several operations queues each one into a shared batch.
        /// Errors are gathered per block as Sync[n] lines instead of stopping the loop, and one
        /// exception listing them all is thrown at the end; otherwise a result carrying
        /// affectedRows is returned.
        /// </summary>
        protected internal override PY XG() {
            VB batch = null;
            FBM syncStatement = this.P.tx();
            OGY parser = new OGY(syncStatement.L());
            hdR errors = new hdR();
            int syncNumber = 1;
            OGL[] syncBlocks = parser.B();
            // More than one block requires the enablemultiplesyncs setting, which is on when
            // unset.
            if (syncBlocks.Length > 1 && !this.IsMultipleSyncsEnabled()) {
                throw xG.C("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.", new object[0]);
            }
            int affectedRows = 0;
            xV converter = E.dX();
            foreach (OGL block in syncBlocks) {
                try {
                    if (block.fb() == 1) {
                        OGZ operation = block.UN(0);
                        OLF dialect = OLF.L(k().RN());
                        string sql = operation.I(dialect);
                        OGI<OGx> parameters = operation.G;
                        // Cleared for each operation so that one statement's parameters do not
                        // carry into the next.
                        bxr.Clear();
                        hdC<OGx> enumerator = parameters.w();
                        try {
                            while (enumerator.MoveNext()) {
                                OGx parameter = enumerator.Current;
                                int dataType = OIA.s(parameter.L);
                                // Each raw value is converted to the type code that OIA.s derives
                                // from the parameter's L.
                                object value = converter.Ja(parameter.R, dataType, 0);
                                bxr.Add(new FhW(parameter.Y, value));
                            }
                        } finally {
                            if (enumerator != null) {
                                ((System.IDisposable)enumerator).Dispose();
                            }
                        }
                        PY reader = null;
                        try {
                            reader = ExecuteQuery(sql, bxr);
                            // Only positive counts are added, so a count of -1 leaves affectedRows
                            // unchanged.
                            if (reader.WZ() > 0) {
                                affectedRows += reader.WZ();
                            }
                        } finally {
                            if (reader != null) {
                                reader.Wa();
                            }
                        }
                    } else {
                        for (int index = 0; index < block.fb(); index++) {
                            string sql = block.UN(index).L();
                            OZW query = OZW.y(sql);
                            // Created once, from the first multi-operation query, and reused by
                            // every later block.
                            if (batch == null) {
                                batch = E.dQ(query.B());
                            }
                            OGI<OGx> parameters = block.UN(index).G;
                            bxr.Clear();
                            hdC<OGx> enumerator = parameters.w();
                            try {
                                while (enumerator.MoveNext()) {
                                    OGx parameter = enumerator.Current;
                                    int dataType = OIA.s(parameter.L);
                                    object value = converter.Ja(parameter.R, dataType, 0);
                                    bxr.Add(new FhW(parameter.Y, value));
                                }
                            } finally {
                                if (enumerator != null) {
                                    ((System.IDisposable)enumerator).Dispose();
                                }
                            }
                            batch.MX(null, query, bxr);
                        }
                    }
                } catch (System.Exception ex) {
                    // Messages are separated by newlines, so two failures appear as Sync[1]: … and
                    // Sync[2]: … on separate lines.
                    if (errors.o() > 0) {
                        errors.GM(System.Environment.NewLine);
                    }
                    errors.GM("Sync[" + syncNumber + "]: " + jF.na(ex));
                }
                // Once a batch exists, this runs after every block: each count from qc is added
                // only where qP gives no error for that index, and each error is recorded under
                // the current sync number.
                if (batch != null) {
                    int[] counts = batch.qc();
                    if (counts != null) {
                        for (int index = 0; index < counts.Length; index++) {
                            System.Exception error = batch.qP(index);
                            if (error == null) {
                                affectedRows += counts[index];
                            } else {
                                if (errors.o() > 0) {
                                    errors.GM(System.Environment.NewLine);
                                }
                                errors.GM("Sync[" + syncNumber + "]: " + jF.na(error));
                            }
                        }
                    }
                }
                syncNumber++;
            }
            if (errors.o() > 0) {
                throw xG.C("ExecutionException", "Updategrams error: {0}", new object[] { errors.ToString() });
            }
            return new OtM(E, null).e(affectedRows).j();
        }
        private PY ExecuteQuery(string sql, FhU parameters) {
            OAe statement = new OAA().qq(E, 1, sql);
            return statement.fV(parameters);
        }
        private bool IsMultipleSyncsEnabled() {
            // A missing or empty setting keeps true; otherwise jF.oc parses it with false as the
            // fallback.
            string setting = E.dJ("enablemultiplesyncs");
            bool enabled = true;
            if (setting != null && setting.Length > 0) {
                enabled = jF.oc(setting, false);
            }
            return enabled;
        }
        public Oes() {
        }
    }
    internal sealed class OeN : OAe {
        /// <summary>
        /// Xt does nothing here, and fR hands the reader back as is.
        /// </summary>
        protected internal override void Xt() {
        }
        protected internal override PY fR(PY reader) {
            return reader;
        }
        protected internal override PY XG() {
            jL connection = B();
            Fhs query = new Fhs(this.P, bxv, (string)null, (string)null);
            // Prepares through dR on the connection, keeps the handle in bxs, and runs it with bxr
            // and W.
            bxs = dR(connection, query);
            return B().MU(bxs, bxr, this.W);
        }
        public OeN() {
        }
    }
    internal sealed class OeY : OAe {
        /// <summary>
        /// Same shape as OeN: Xt does nothing and fR hands the reader back as is.
        /// </summary>
        protected internal override void Xt() {
        }
        protected internal override PY fR(PY reader) {
            return reader;
        }
        protected internal override PY XG() {
            jL connection = B();
            Fhs query = new Fhs(this.P, bxv, (string)null, (string)null);
            bxs = dR(connection, query);
            return B().MU(bxs, bxr, this.W);
        }
        public OeY() {
        }
    }
    internal sealed class OeL : OAe {
        protected internal override void Xt() {
        }
        protected internal override PY fR(PY reader) {
            return reader;
        }
        protected internal override PY XG() {
            OxM statement = this.P.tR();
            string value = statement.I();
            // The value is passed to OtU.h only when jF.oI is false for it; in either case a
            // result with count 0 is returned.
            if (!jF.oI(value)) {
                OtU.h(value, false);
            }
            return new OtM(E, null).e(0).j();
        }
        public OeL() {
        }
    }
    internal sealed class Oex : OAe {
        protected internal override PY XG() {
            OZs statement = this.P.tP();
            sQ cache = ((sV)(object)S).Rh();
            if (cache != null) {
                // n takes precedence: EG runs only when n is false and B is true, and both calls
                // are skipped when Rh gives no cache.
                if (statement.n()) {
                    cache.EO();
                } else if (statement.B()) {
                    cache.EG();
                }
            }
            if (jF.on(statement.F(), "CREDENTIALS")) {
                // Walks the chain through JU, calling lM on each Nd and, for an OPG cache, EG
                // after each success. A failure is logged at level 2 and the walk moves on.
                for (jL connection = B(); connection != null; connection = connection.JU()) {
                    if (connection is Nd) {
                        try {
                            ((Nd)(object)connection).lM();
                            if (cache != null && cache is OPG) {
                                cache.EG();
                            }
                        } catch (System.Exception ex) {
                            E.Md(2, dW.n, xd.WM("Parameter: {0}", new object[] { "ResetOAuth failed. Error:" + jF.na(ex) }), new object[0]);
                        }
                    }
                }
            }
            return new OtM(E, null).e(0).j();
        }
        public Oex() {
        }
    }
    internal sealed class OeZ : OAe {
        protected internal override PY XG() {
            jL connection = B();
            // Only sU connections apply the setting; the others log that the query was ignored. An
            // OKB from tD or El is logged the same way with its detail, and the method then
            // returns count 0.
            if (connection is sU) {
                try {
                    FBd setting = this.P.tD();
                    if (setting != null) {
                        ((sU)(object)connection).El(setting.I());
                    }
                } catch (OKB ex) {
                    S.Md(0, dW.Z, "Query Ignored: \"{0}\". {1}", new object[] { this.P.F(), hGW.r(ex) });
                }
            } else {
                S.Md(0, dW.Z, "Query Ignored: \"{0}\". ", new object[] { this.P.F() });
            }
            return new OtM(E, null).e(0).j();
        }
        public OeZ() {
        }
    }
    /// <summary>
    /// Flags a table whose name passes FBG.p or FBG.y and a function whose name passes FBG.v; u is
    /// true only when neither flag has been set.
    /// </summary>
    internal sealed class OsB : PO {
        private bool usesSpecialTable = false;
        private bool usesSpecialFunction = false;
        public bool u() {
            return !usesSpecialTable && !usesSpecialFunction;
        }
        protected override FBO WE(FBO table) {
            // Tables for which T or o holds skip the name check and go straight to the base visit.
            if (table != null && !table.T() && !table.o()) {
                string name = table.u();
                if (FBG.p(name) || FBG.y(name)) {
                    usesSpecialTable = true;
                    // A matching node is returned without the base visit.
                    return table;
                }
            }
            return base.WE(table);
        }
        protected override OYZ WE(OYZ expression) {
            if (expression is OLB) {
                string name = ((OLB)(object)expression).C();
                if (FBG.v(name)) {
                    usesSpecialFunction = true;
                    return expression;
                }
            }
            return base.WE(expression);
        }
        public OsB() {
        }
    }
    internal class OsO : OAe {
        /// <summary>
        /// Dual column list shared by all OsO instances and filled once under lock i; each caller
        /// gets a new LK built from it.
        /// </summary>
        private static FFt[] dualColumns;
        protected internal FBO W;
        public OsO() {
        }
        protected internal override void XY() {
            base.XY();
            fO(this.P);
            this.W = kn();
            // Only a table name that hdP.C matches to DUAL yields an entry in the map.
            bxy = Jd("", "", this.W.u(), null);
            if (!jF.oI(this.W.u()) && this.P.I() != null) {
                D(Nh.s(this.P, this));
            }
        }
        /// <summary>
        /// Evaluates P.I() over one row holding a single null, whose columns are the dual columns
        /// relabelled with W's alias when W has one.
        /// </summary>
        protected internal override PY XG() {
            OZA query = this.P.I();
            string tableAlias = this.W.eu() ? this.W.D() : null;
            LK dualTable = LoadDualColumns(null, null, "dual");
            LK aliasedTable = new LK();
            foreach (FFt column in dualTable.B()) {
                // With no alias, each column keeps its own Q value as the table label.
                aliasedTable.g(Fht.l(column.C(), column.Q(), jF.oI(tableAlias) ? column.Q() : tableAlias, column.D(), column.D(), column));
            }
            hts row = new hts();
            row.Add((object)null);
            PY rows = new OtM(E, null).j(aliasedTable.B(), row).j();
            xC options = new xC(E, null, new FFt[0]);
            options.B((FFe)139, "Disable");
            OtY evaluator = new OtY(E, query, rows);
            evaluator.F(new OCW(rows.Wi()));
            evaluator.h(options);
            evaluator.C(false);
            evaluator.u();
            return evaluator;
        }
        protected internal virtual FMP<string, LK> Jd(string catalog, string schema, string tableName, OGI<OxR> columns) {
            FMP<string, LK> tables = new FMP<string, LK>();
            // Both the map key and the table name passed to the loader are lower-cased.
            if (hdP.C(tableName, "DUAL")) {
                tables.T(tableName.ToLower(), LoadDualColumns(catalog, schema, tableName.ToLower()));
            }
            return tables;
        }
        private LK LoadDualColumns(string catalog, string schema, string tableName) {
            // Only the first load reads OIA.j, so the catalog, schema and name from that first
            // caller decide the cached list for every later caller.
            lock (i) {
                if (dualColumns == null) {
                    dualColumns = OIA.j(catalog, schema, tableName);
                }
            }
            return new LK(dualColumns);
        }
        /// <summary>
        /// Lock object guarding the one-time load of dualColumns.
        /// </summary>
        protected internal static object i = new object();
    }
}
