/*
 * Runs a SELECT query against the server's query endpoint. Depending on the request flags, it
 * first discovers the column set by scanning sample rows and then streams the result rows through
 * the parser with this object attached. Va resolves and backtick-quotes the table name, and on a
 * schema or data push runs the query once and feeds up to RowScanDepth rows to ScanRow, which
 * collects names and samples into columns. MbM.n turns those into the static schemaColumns list.
 * For a data push, Va rebuilds the select list from SelectColumns and SelectAliases, rescans or
 * derives the columns, and maps each column's /results path to its name before the final run. Vw
 * folds the pushed-row count and the limit into the rows@next token.
 */
namespace taldeza {
    using System;
    
    
    /// <summary>
    /// SELECT * FROM `bucket` LIMIT 1
    /// </summary>
    internal class MbI : MbM, qW, bW {
        /// <summary>
        /// Request given to the latest Va call; ScanRow also reads TableName and detectdatatypes
        /// from it.
        /// </summary>
        private MLN input;
        
        /// <summary>
        /// Column names with their sample values, filled by ScanRow or ToColumnName and turned into
        /// schema rows by MbM.n.
        /// </summary>
        private MbW columns;

        /// <summary>
        /// Static, so one list is shared by every instance of this class. It is set to null at the
        /// start of each schema or data push and reassigned by MbM.n.
        /// </summary>
        private static Myo<MIt> schemaColumns;
        
        /// <summary>
        /// Count parsed from the PushedRows input; Vw adds it to the rows@next value.
        /// </summary>
        private int pushedRows;
        
        /// <summary>
        /// From the Limit input with -1 as the fallback. It caps the sample LIMIT during a rescan
        /// and is appended to the rows@next token.
        /// </summary>
        private int limit;
        
        /// <summary>
        /// Numbers columns whose names are not plain, giving $1, $2 and so on. It is reset to 0
        /// before each select list is processed.
        /// </summary>
        private int unnamedColumnCount = 0;
        
        public virtual void Va(MLN a) {
            this.input = a;
            this.columns = new MbW();
            base.r(this);
            base.chf = new Mbq(this.input);
            MyD paths = new MyD();
            MyD aggregates = new MyD();
            MbM.c(this.input, base.l);
            if ((MGL.A() == true)) {
                MGL.sl(this.input, null);
                base.l.Ps("UsePlatformHTTPClient=true");
            }
            string server = this.input.OL("server");
            string query = this.input.OL("n1qlQuery");
            string tableName = this.input.OL("TableName");
            // Without a TableName input, the table name is the word after the first "FROM " in the
            // query.
            if ((MGL.Tg(tableName) == true)) {
                tableName = this.GetTableName(query);
            }
            // The name is wrapped in backticks only if the query does not already contain `name`.
            // Replace acts on every occurrence, so "SELECT * FROM beer" with table beer becomes
            // "SELECT * FROM `beer`".
            if ((query.IndexOf(("`" 
                            + (tableName + "`"))) 
                        < 0)) {
                query = query.Replace(tableName, ("`" 
                                + (tableName + "`")));
            }
            string selectColumns = this.input.OL("SelectColumns");
            string selectAliases = this.input.OL("SelectAliases");
            // The flags fall back to false, the scan depth to 100 and the limit to -1 when the
            // inputs give no usable value.
            bool pushSchema = MGL.b(this.input.OL("PushSchema"), false);
            bool pushData = MGL.b(this.input.OL("PushData"), false);
            bool detectDataTypes = MGL.b(this.input.OL("DetectDataTypes"), false);
            int rowScanDepth = MGL.I(this.input.OL("RowScanDepth"), 100);
            this.limit = MGL.I(this.input.OL("Limit"), -1);
            try {
                base.l.Pv(MbM.x(server, MbM.u));
                base.l.M("application/xml");
                base.chf.e(true);
                base.chf.ge('.');
                Myo<MIt> rows = new Myo<MIt>();
                // First pass: the user's query runs unchanged and rows are read under /results.
                // Only the first rowScanDepth rows are scanned, so a depth of 100 with 30 returned
                // rows scans 30. These scans use the table-qualified form of ScanRow.
                if (((pushSchema == true) 
                            || (pushData == true))) {
                    MbI.schemaColumns = null;
                    base.chf.e(null, "/results", true);
                    base.l.PP(query);
                    base.l.Pc(base.l.z());
                    MbM.y(this.input, base.l);
                    rows = base.chf.K();
                    for (int rowIndex = 0; ((rowIndex < rowScanDepth) 
                                && (rowIndex < rows.l())); rowIndex = (rowIndex + 1)) {
                        this.ScanRow(rows.l(rowIndex), pushData);
                    }
                    MbI.schemaColumns = MbM.n(this.input, this.columns, (pushSchema != true));
                }
                if ((pushData == true)) {
                    this.pushedRows = MGL.Tk(this.input.OL("PushedRows"));
                    // The select list is rebuilt unless this is a schema push for the first page,
                    // that is PushSchema is true and PushedRows is 0.
                    if (((pushSchema != true) 
                                || (this.pushedRows != 0))) {
                        bool idSelected = false;
                        paths = new MyD();
                        string[] columnNames = MGL.h(selectColumns, true, ',');
                        string[] aliases = MGL.h(selectAliases, true, ',');
                        selectColumns = "";
                        // The list is rebuilt column by column when the column and alias counts
                        // match and the first column is not "*", or when the first alias is "*".
                        // Otherwise the text between "SELECT " and " FROM " is copied from the
                        // query.
                        if ((((columnNames.Length == aliases.Length) 
                                    && (columnNames[0].Equals("*") != true)) 
                                    || aliases[0].Equals("*"))) {
                            for (int index = 0; (index 
                                        < columnNames.Length); index = (index + 1)) {
                                // A column counts as aliased only if an alias exists at its index,
                                // is not "*", and differs from the column name ignoring case;
                                // column name with alias Name is not aliased.
                                bool aliased = ((index < aliases.Length) 
                                            && ((aliases[index].Equals("*") != true) 
                                            && (aliases[index].ToLower().Equals(columnNames[index].ToLower()) != true)));
                                if ((selectColumns.Equals("") != true)) {
                                    selectColumns = (selectColumns + ",");
                                }
                                string columnName = MGL.wC(MGL.wE(columnNames[index]));
                                string alias = MGL.wC(MGL.wE(aliases[index]));
                                int schemaIndex = MbM.W(MbI.schemaColumns, columnName);
                                // Only the first column named id, in any case, is replaced with
                                // the META(`table`).id expression aliased as id. A later id column
                                // goes through the alias or schema branches.
                                if (((idSelected != true) 
                                            && columnName.ToLower().Equals("id"))) {
                                    idSelected = true;
                                    columnNames[index] = ((("META(`" 
                                                    + (tableName + "`).id AS id"))));
                                }
                                else {
                                    // The select text is taken from an explicit alias, then from
                                    // the matching schema ColumnName, and failing both from MbM.n
                                    // applied to the column name.
                                    if ((aliased == true)) {
                                        columnNames[index] = (columnName + (" AS " + MbM.I(alias)));
                                    }
                                    else {
                                        if ((schemaIndex > -1)) {
                                            columnNames[index] = MbI.schemaColumns.l(schemaIndex).YN("ColumnName");
                                        }
                                        else {
                                            columnNames[index] = MbM.n(columnName);
                                        }
                                    }
                                }
                                // A name wrapped in square brackets has them stripped, so [a.b]
                                // becomes a.b before the path is built.
                                if (((columnName.IndexOf("[") == 0) 
                                            && (columnName.IndexOf("]") == (columnName.Length - 1)))) {
                                    columnName = MyN.s(columnName, 1);
                                    columnName = MyN.F(columnName, 0, (columnName.Length - 1));
                                }
                                // For an unaliased column the path uses the text after its last
                                // underscore, so addr_city gives /results/city. For an alias
                                // without an underscore the whole alias is used. An alias with an
                                // underscore keeps the text after its last dot, which is the whole
                                // alias when there is no dot, so my_name gives /results/my_name.
                                string path = ("/results/" + ((aliased != true) 
                                                ? (columnName.IndexOf("_") < 0) ? columnName : MyN.s(columnName, (columnName.LastIndexOf("_") + 1)) : (alias.IndexOf("_") < 0) ? alias : MyN.s(alias, (alias.LastIndexOf(".") + 1))));
                                paths.c(path, ((aliased != true) 
                                                ? columnName : alias));
                                selectColumns = (selectColumns + columnNames[index]);
                            }
                        }
                        else {
                            selectColumns = MyN.F(query, (query.IndexOf("SELECT ") + "SELECT ".Length), query.IndexOf(" FROM "));
                        }
                        // Without type detection and with an explicit list, columns come straight
                        // from the select-list names through ToColumnName, with empty samples.
                        // Backticks are removed first, so "META(b).id AS id, name" yields id and
                        // name.
                        if (((detectDataTypes != true) 
                                    && (selectColumns.Equals("*") != true))) {
                            this.unnamedColumnCount = 0;
                            columnNames = MGL.h(selectColumns.Replace("`", ""), true, ',');
                            for (int index = 0; (index 
                                        < columnNames.Length); index = (index + 1)) {
                                this.columns.Add(new NameValuePair(this.ToColumnName(columnNames[index]), ""));
                            }
                        }
                        else {
                            if ((MGL.b(this.input.OL(""), false) != true)) {
                                // When the query has a LIMIT and Limit is set above rowScanDepth,
                                // everything from LIMIT onward is replaced by LIMIT rowScanDepth.
                                // With Limit 500 and depth 100, "... LIMIT 500 OFFSET 10" becomes
                                // "... LIMIT 100", and the OFFSET is dropped with it.
                                if (((query.IndexOf("LIMIT") > -1) 
                                            && ((this.limit != -1) 
                                            && (rowScanDepth < this.limit)))) {
                                    query = ((MyN.F(query, 0, query.IndexOf("LIMIT")) + ("LIMIT " + rowScanDepth)));
                                }
                                base.l.PP(query);
                            }
                            else {
                                // This branch takes the text after " `table` ", a skip of the name
                                // length plus 4 for the two spaces and two backticks. It cuts that
                                // text at LIMIT and then OFFSET, and empties it for USE KEYS. For
                                // "SELECT a FROM `b` WHERE x=1 LIMIT 5", the where part is "WHERE
                                // x=1 " and the select list, read from index 7 up to " FROM", is
                                // "a".
                                string whereClause = MyN.s(query, (query.IndexOf((" `" 
                                                            + (tableName + "` "))) 
                                                        + (tableName.Length + 4)));
                                if ((whereClause.IndexOf("LIMIT") > -1)) {
                                    whereClause = MyN.F(whereClause, 0, whereClause.IndexOf("LIMIT"));
                                }
                                if ((whereClause.IndexOf("OFFSET") > -1)) {
                                    whereClause = MyN.F(whereClause, 0, whereClause.IndexOf("OFFSET"));
                                }
                                if ((whereClause.IndexOf("USE KEYS") > -1)) {
                                    whereClause = "";
                                }
                                string selectList = MyN.F(query, 7, query.IndexOf(" FROM"));
                                base.l.PP(MbM.n(tableName, selectList, whereClause, rowScanDepth));
                            }
                            // The rescan maps paths to column names. Rows are scanned without the
                            // table prefix when pushing schema and with it otherwise.
                            base.chf.e(paths, "/results", true);
                            base.l.Pc(base.l.z());
                            MbM.y(this.input, base.l);
                            Myo<MIt> scannedRows = base.chf.K();
                            for (int rowIndex = 0; ((rowIndex < rowScanDepth) 
                                        && (rowIndex < scannedRows.l())); rowIndex = (rowIndex + 1)) {
                                this.ScanRow(scannedRows.l(rowIndex), pushData, (pushSchema != true));
                            }
                        }
                        MbI.schemaColumns = MbM.n(this.input, this.columns, pushSchema);
                    }
                    // Final pass: a fresh parser is used and the paths are rebuilt only for schema
                    // columns whose names appear among the SelectAliases. Each path uses LeafName
                    // when MyN.K(leafName, defaultAlias) is true, else DefaultAlias. Columns
                    // flagged IsAggregate are also collected into aggregates, which are handed to
                    // the parser through chf.I.
                    paths.Clear();
                    base.chf = new Mbq(this.input);
                    base.chf.e(true);
                    base.chf.ge('.');
                    Myp<MIt> iterator = MbI.schemaColumns.d();
                    try {
                        for (
                        ; iterator.MoveNext(); 
                        ) {
                            MIt column = iterator.Current;
                            string columnName = column.YN("ColumnName");
                            if ((MbM.d(MGL.h(selectAliases, true, ','), columnName, false) > -1)) {
                                string leafName = column.YN("other:LeafName");
                                string defaultAlias = column.YN("other:DefaultAlias");
                                string path = ("/results/" + (MyN.K(leafName, defaultAlias) ? leafName : defaultAlias));
                                paths.c(path, columnName);
                                if ((MGL.b(column.YN("other:IsAggregate"), false) == true)) {
                                    aggregates.c(path, columnName);
                                }
                            }
                        }
                    }
                    finally {
                        if ((iterator != null)) {
                            ((IDisposable)(iterator)).Dispose();
                        }
                    }
                    // The result-count metric is mapped to rows@next, which Vw later rewrites into
                    // the paging token.
                    paths.c("/metrics/resultCount/", "rows@next");
                    base.chf.I(aggregates);
                    base.chf.e(paths, "/results", false);
                    base.l.PP(query);
                    base.l.Pc(base.l.z());
                    MbM.y(this.input, base.l);
                    // This instance is handed to the parser before e() runs the final parse over
                    // /results.
                    base.chf.c(this);
                    base.chf.e();
                    // A snapshot of the type map is checked so that names added to the live map do
                    // not affect later lookups. A column Name with no exact entry but a lower-case
                    // name entry gets an entry under Name holding that value.
                    MyD types = new MyD(this.input.OQ().Yg());
                    iterator = MbI.schemaColumns.d();
                    try {
                        for (
                        ; iterator.MoveNext(); 
                        ) {
                            MIt column = iterator.Current;
                            if (((types.ContainsKey(column.YN("ColumnName")) != true) 
                                        && (types.ContainsKey(column.YN("ColumnName").ToLower()) == true))) {
                                this.input.OQ().Yg().Add(column.YN("ColumnName"), types.G(column.YN("ColumnName").ToLower()));
                            }
                        }
                    }
                    finally {
                        if ((iterator != null)) {
                            ((IDisposable)(iterator)).Dispose();
                        }
                    }
                }
            }
            catch (Exception ex) {
                MbM.I(this.input, base.l, ex);
                throw new MGM(ex);
            }
        }
        
        /// <summary>
        /// Remove AS [Column Alias] and AS [Column Alias] with extra data from the field (column) names
        /// </summary>
        private string ToColumnName(string a) {
            // Keeps the text after " AS ", then after the last space, then after the last dot. A
            // name that is still not plain becomes $n, and [] is appended when the original held
            // "[]", a "[", ":" and "]" together, or "AGG(". Examples: t.address.city gives city,
            // COUNT(*) gives $1 as the first unnamed column, and ARRAY_AGG(x) AS list gives
            // list[].
            string name = a.Trim();
            if ((name.IndexOf(" AS ") > -1)) {
                name = MyN.s(name, (name.IndexOf(" AS ") + " AS ".Length));
            }
            if ((name.IndexOf(" ") > -1)) {
                name = MyN.s(name, (name.LastIndexOf(" ") + 1));
            }
            if ((name.IndexOf(".") > -1)) {
                name = MyN.s(name, (name.LastIndexOf(".") + 1));
            }
            if ((this.IsPlainName(name) != true)) {
                this.unnamedColumnCount = (this.unnamedColumnCount + 1);
                name = ("$" + this.unnamedColumnCount);
            }
            if (((((a.IndexOf("[]") > -1) 
                            || ((a.IndexOf("[") > -1) 
                                && ((a.IndexOf(":") > -1) 
                                && (a.IndexOf("]") > -1)))) 
                            || (a.IndexOf("AGG(") > -1)) 
                            == true)) {
                name = (name + "[]");
            }
            string result = name;
            return result;
        }
        
        /// <summary>
        /// False as soon as any of [ ] ( ) : appears; an empty name counts as plain.
        /// </summary>
        private bool IsPlainName(string a) {
            char[] characters = a.ToCharArray();
            char[] items = characters;
            for (int index = 0; (index < items.Length); index = (index + 1)) {
                char current = items[index];
                switch (current) {
                    case '[':
                    case ']':
                    case '(':
                    case ')':
                    case ':':
                        return false;
                }
            }
            return true;
        }
        
        private string GetTableName(string a) {
            // Takes the word after the first "FROM " up to the next space and drops backticks, so
            // "SELECT * FROM `b` WHERE x" gives b.
            string tableName = MyN.s(a, (a.IndexOf("FROM ") + "FROM ".Length));
            tableName = MyN.F(tableName, 0, tableName.IndexOf(" ")).Replace("`", "");
            string result = tableName;
            return result;
        }
        
        /// <summary>
        /// Shorthand for the qualified scan, which expects field names to carry the table-name
        /// prefix.
        /// </summary>
        private void ScanRow(MIt row, bool pushData) {
            this.ScanRow(row, pushData, true);
        }
        
        /// <summary>
        /// Lists the row's fields matching prefix plus "*", where the prefix is "table." when
        /// qualified and empty otherwise. In a data push, names containing ":" are skipped. The
        /// prefix is cut from each remaining name before it is recorded.
        /// </summary>
        private void ScanRow(MIt row, bool pushData, bool qualified) {
            string tableName = this.input.OL("TableName");
            string prefix = (qualified ? (tableName + ".") : "");
            object[] fields = MbM.I(row, (prefix + "*"));
            Myo<string> arrayPaths = new Myo<string>();
            object[] items = fields;
            for (int index = 0; (index < items.Length); index = (index + 1)) {
                object item = items[index];
                string fieldName = item.ToString();
                if (((pushData == true) 
                            && (fieldName.IndexOf(":") > -1))) {
                    continue;
                }
                string columnName = MyN.s(fieldName, prefix.Length);
                string sample = "";
                // Type detection is read here with true as the fallback, independently of the
                // DetectDataTypes value read in Va.
                bool detectDataTypes = MGL.b(this.input.OL("detectdatatypes"), true);
                // When MbM.n reports the field as an array, the column gets a [] suffix and no
                // sample value.
                if ((MbM.n(row, fieldName) == true)) {
                    columnName = (columnName + "[]");
                    sample = "";
                }
                else {
                    row.fH(true);
                    sample = ((detectDataTypes != true) 
                                || MGL.Tg(row.YN(fieldName)) ? "" : row.YN(fieldName));
                }
                int columnIndex = this.columns.e(columnName);
                if ((columnIndex > -1)) {
                    // A repeated column accumulates samples joined by "|" while detection is on;
                    // samples 1 and then 2 give "1|2". A new column starts with its first sample.
                    if ((detectDataTypes == true)) {
                        this.columns.v(columnIndex).j((this.columns.v(columnIndex).s() + ("|" + sample)));
                    }
                }
                else {
                    this.columns.x(new NameValuePair(columnName, sample));
                }
                // MGL.n is given a pattern for a numeric path segment and ".0." as replacement.
                // Names it leaves unchanged, and results already recorded, are skipped, so each
                // normalised path is kept once per row.
                string arrayPath = MGL.n(columnName, ".[\\d]+.", ".0.");
                if ((arrayPath.Equals(columnName) 
                            || (arrayPaths.IndexOf(arrayPath) >= 0))) {
                    continue;
                }
                arrayPaths.Add(arrayPath);
            }
            Myp<string> iterator = arrayPaths.d();
            try {
                for (
                ; iterator.MoveNext(); 
                ) {
                    string arrayPath = iterator.Current;
                    // Removing ".0." gives the flat name, so items.0.name is looked up as
                    // items.name. If a column of that name exists, it receives the indexed path
                    // through d.
                    string flatPath = arrayPath.Replace(".0.", ".");
                    int columnIndex = this.columns.e(flatPath);
                    if ((columnIndex > -1)) {
                        this.columns.v(columnIndex).d(arrayPath);
                    }
                }
            }
            finally {
                if ((iterator != null)) {
                    ((IDisposable)(iterator)).Dispose();
                }
            }
        }
        
        public virtual void Vw(MLN a) {
            // rows@next becomes the parsed current value plus pushedRows, then "|" and the limit;
            // 25 with 50 pushed and limit 100 gives "75|100".
            a.OQ().Qk("rows@next", ((MGL.Tk(a.OQ().YN("rows@next")) 
                            + this.pushedRows) 
                        + ("|" + this.limit)));
            a.OY();
        }
        
        public virtual string QS() {
            string info = this.x();
            return info;
        }
        
        /// <summary>
        /// Metadata text describing the inputs and outputs, with MbM.R inserted after the opening
        /// description tag.
        /// </summary>
        protected internal virtual string x() {
            string info = (((("<rsb:info desc=\'Gets fields from the specified bucket on the Couchbase server.\'>" + MbM.R) 
                        + "<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' /><input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/><input name=Server                desc=\'The address of the Couchbase server.\'/><input name=TableName             desc=\'The table (bucket) to get the columns (fields) for.\' /><input name=n1qlQuery             desc=\'The N1QL query to use to list the columns.\' /><input name=DetectDataTypes       desc=\'Whether or not to determine data types of columns.\' /><input name=RowScanDepth          desc=\'The number of documents to scan to determine column names.\' /><input name=SelectColumns         desc=\'The columns being selected.\' /><input name=PushSchema            desc=\'Whether or not to push the table schema from results.\' /><input name=PushData              desc=\'Whether or not to push the table data from results.\' /><output name=rows@next            desc=\'The next page token of current result page.\' /><output name=*                    desc=\'Entities may be returned with many values.\'/></rsb:info>")));
            return info;
        }
    }
}
