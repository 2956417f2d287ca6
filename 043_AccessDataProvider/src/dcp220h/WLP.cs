/*
 * Runs SQL statements and metadata requests against a file database through a lazily created
 * catalog. Metadata calls first make sure the catalog exists with nG and then return its arrays.
 * cq parses the command and sends it to the reader for plain selects or to a writer for insert,
 * update, delete, create table or drop table; each writer returns its rows as an in-memory
 * ListCursor. Update and delete first pick their target rows with a nested SELECT of the hidden
 * row column, and their batch forms match source rows to target rows by key values through
 * KeyComparer. The internalQuery flag is raised around nested queries so the reader skips the
 * result-store path. resultInfoCursor is set by a read from the result store and then receives
 * per-row and error reports from the next batch write, which clears it.
 */
using System;
namespace dcp220h {
    internal class WLP : XhJ {
        /// <summary>
        /// Used to read connection settings, the function mappings, the result store and the
        /// provider chain, the last three through a cast to XyL.
        /// </summary>
        private XoL connection;

        /// <summary>
        /// Null while closed. nG creates it on demand and np releases it and sets it back to null.
        /// </summary>
        private WLh catalog;

        /// <summary>
        /// True only while this class runs a nested query of its own. K then skips the result-store
        /// path. Each setter saves the old value and restores it in a finally block.
        /// </summary>
        private bool internalQuery = false;

        /// <summary>
        /// Set by K when a read is served from the result store. The finally block of the next
        /// batch insert, update or delete resets it to null, so at most one batch reports into it.
        /// </summary>
        private WLP.ResultInfoCursor resultInfoCursor = null;

        public WLP(XoL connection) {
            this.connection = connection;
        }

        /// <summary>
        /// Resolves one value expression. A null expression gives null. A parameter reference is
        /// looked up by name and gives that parameter's Y() value. Anything else is read as a
        /// constant, and a missing constant or one of kind tyM.Null gives null.
        /// </summary>
        private object EvaluateValue(tDK expression, tIf parameters) {
            if (expression == null) {
                return null;
            }
            if (tac.C(expression)) {
                tya parameterReference = (tya)expression;
                string parameterName = parameterReference.x();
                tIc parameter = this.FindParameter(parameterName, parameters);
                return parameter.Y();
            }
            tyK constant = expression.yB();
            object result;
            if (constant == null || constant.D() == tyM.Null) {
                result = null;
            } else {
                result = constant.N();
            }
            return result;
        }

        private tIc FindParameter(string name, tIf parameters) {
            if (parameters == null || parameters.get_Count() == 0) {
                throw new Exception("Parameters not assigned");
            }
            if (name[0] == '@' || (name[0] == '?' && name.Length > 1)) {
                name = bzJ.u(name, 1);
            }
            tDf<tIc> enumerator = parameters.o();
            try {
                while (enumerator.MoveNext()) {
                    tIc parameter = enumerator.get_Current();
                    string text = parameter.M();
                    if (text[0] == '@' || (text[0] == '?' && text.Length > 1)) {
                        text = bzJ.u(text, 1);
                    }
                    if (bzJ.C(name, text)) {
                        return parameter;
                    }
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            // The message holds the name after its marker has been removed.
            throw new Exception("Parameter '" + name + "' not found");
        }

        /// <summary>
        /// Always answers false. The members from here up to cT either return fixed values or have
        /// empty bodies.
        /// </summary>
        public bool nW() {
            return false;
        }

        public void nz(bool enabled) {
        }

        public void nA() {
        }

        public void nk() {
        }

        public void nq() {
        }

        public int nd() {
            return 0;
        }

        public void TE(int value) {
        }

        public void nm() {
        }

        public tgy[] ny() {
            return null;
        }

        public tIK[] nA(string name) {
            return null;
        }

        /// <summary>
        /// Only tableTypes picks the result; the catalog, schema and table name arguments are not
        /// read. Null gives tables followed by views. A list containing "TABLE" gives tables only,
        /// so {"TABLE","VIEW"} also gives only tables. A list with "VIEW" and no "TABLE" gives
        /// views only. Any other list gives an empty result.
        /// </summary>
        public tIE[] cT(string catalogName, string schemaName, string tableName, string[] tableTypes) {
            this.nG();
            tvy<tIE> tables;
            if (tableTypes == null) {
                tables = this.catalog.b();
                tables.t(this.catalog.M());
            } else if (XJn.CY(tableTypes, "TABLE", true)) {
                tables = this.catalog.b();
            } else if (XJn.CY(tableTypes, "VIEW", true)) {
                tables = this.catalog.M();
            } else {
                tables = new tvy<tIE>();
            }
            tIE[] result = tables.D();
            return result;
        }

        /// <summary>
        /// Returns the catalog's columns for tableName. The catalog and schema names are ignored
        /// here, as they are in cp, cU and cm below.
        /// </summary>
        public tgK[] cG(string catalogName, string schemaName, string tableName) {
            this.nG();
            tgK[] result = this.catalog.v(tableName);
            return result;
        }

        public tID[] cp(string catalogName, string schemaName, string tableName) {
            this.nG();
            tID[] result = this.catalog.x(tableName);
            return result;
        }

        /// <summary>
        /// kind is reduced to a flag: only the value 1 passes true to the catalog.
        /// </summary>
        public tIs[] cU(string catalogName, string schemaName, string tableName, int kind) {
            this.nG();
            tIs[] result = this.catalog.Y(tableName, kind == 1);
            return result;
        }

        public tIW[] cm(string catalogName, string schemaName, string tableName) {
            this.nG();
            tIW[] result = this.catalog.C(tableName);
            return result;
        }

        public tIM[] cA(string catalogName, string schemaName, string tableName) {
            return null;
        }

        public tIn[] ck(string catalogName, string schemaName, string tableName) {
            return null;
        }

        /// <summary>
        /// Wraps a parsed query in a command bound to this connection. Every nested query in this
        /// class is built through this method.
        /// </summary>
        public XDt nk(tIg query) {
            XDt result = new XDb(this.connection, query);
            return result;
        }

        public tIo nq(XDt command) {
            return null;
        }

        /// <summary>
        /// Runs the translator before reading the statement. The translator fills columns with the
        /// target column names in statement order and returns the table name, and the writers below
        /// rely on both.
        /// </summary>
        public XPg cq(XDt command, tIf parameters, int behavior) {
            this.nG();
            tIg query = command.Jn();
            WLL translator = new WLL(query);
            translator.L();
            tvy<string[]> columns = new tvy<string[]>();
            tvy<tDK> values = new tvy<tDK>();
            string tableName = translator.h(columns, values);
            tDU statement = query.u().L();
            XPg result;
            if (statement is tys) {
                result = this.K(tableName, columns);
            } else if (statement is tcK) {
                result = this.ExecuteInsert((tcK)statement, tableName, columns, parameters);
            } else if (statement is tyv) {
                result = this.ExecuteUpdate((tyv)statement, tableName, columns, parameters);
            } else if (statement is tcq) {
                result = this.ExecuteCreateTable((tcq)statement, tableName, columns, parameters);
            } else if (statement is tcP) {
                result = this.ExecuteDropTable((tcP)statement, tableName, columns, parameters);
            } else {
                // Any statement that is not a select, insert, update, create or drop must be a
                // tch; this is asserted and the statement is run as a delete.
                bvr.o(statement is tch, "Wrong statement type to treat");
                result = this.ExecuteDelete((tch)statement, tableName, parameters);
            }
            return result;
        }

        /// <summary>
        /// Evaluates the statement's value items in order, one entry per item. FillRow later takes
        /// these values by position.
        /// </summary>
        private tvy<object> EvaluateValues(tDU statement, tIf parameters) {
            tvy<object> values = new tvy<object>();
            tDf<tDa> enumerator = statement.Wz().o();
            try {
                while (enumerator.MoveNext()) {
                    tDa item = enumerator.get_Current();
                    object value = this.EvaluateValue(item.yT(), parameters);
                    values.Add(value);
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            return values;
        }

        /// <summary>
        /// Walks the provider chain from the connection's first provider through nO() until it
        /// reaches a bLP. This class answers null from nO, so a chain that reaches it ends there,
        /// and the method then throws.
        /// </summary>
        private bLP FindProvider() {
            XhJ provider = ((XyL)this.connection).Xn();
            while (provider != null && !(provider is bLP)) {
                provider = provider.nO();
            }
            if (!(provider is bLP)) {
                throw new Exception("The statement is not supported by provider");
            }
            bLP result = (bLP)provider;
            return result;
        }

        /// <summary>
        /// Copies columns 0 to Uk()-1 of the cursor's current row. The result lines up by position
        /// with the insert's target columns in FillRow.
        /// </summary>
        private tvy<object> ReadCurrentRow(XPg cursor) {
            tvy<object> values = new tvy<object>();
            for (int i = 0; i < cursor.Uk(); i++) {
                values.Add(cursor.UB(i));
            }
            tvy<object> result = values;
            return result;
        }

        /// <summary>
        /// Builds a query for the hidden row column of the table; column 0 of each result row is
        /// later cast to WPt. Example: table Orders with condition x &gt; 1 gives SELECT [_!row!_]
        /// FROM [Orders] WHERE x &gt; 1.
        /// </summary>
        private XPg SelectAffectedRows(tDU statement, string tableName, tIf parameters) {
            bzL sql = new bzL();
            sql.mz("SELECT [").mz("_!row!_").mz("] FROM ").mz("[").mz(tableName).mz("]");
            XhJ provider = this;
            string condition = tDJ.Q().oo(statement.yE());
            // With a condition, the query goes to the bLP provider. Without one it runs on this
            // object and reaches K with internalQuery set, so it can never be redirected to the
            // result store.
            if (!XJn.RP(condition)) {
                provider = this.FindProvider();
                sql.mz(" WHERE ").mz(condition);
            }
            tfK parsed = tfK.u(sql.ToString());
            bool wasInternal = this.internalQuery;
            XPg result;
            try {
                this.internalQuery = true;
                result = provider.cq(this.nk(new tIg(parsed, 1)), parameters, 0);
            } finally {
                this.internalQuery = wasInternal;
            }
            return result;
        }

        /// <summary>
        /// Finds the last '#'. For "T#2" the index is 1 and the text before that index is kept. A
        /// name with no '#' is returned unchanged.
        /// </summary>
        private string StripHashSuffix(string name) {
            int index = name.LastIndexOf("#");
            string result;
            if (index > -1) {
                result = bzJ.N(name, 0, index);
            } else {
                result = name;
            }
            return result;
        }

        /// <summary>
        /// Looks the table up, including system tables only when the IncludeMSysTables setting is
        /// true (false by default). A table whose cVO() is true is refused, and a missing table
        /// throws.
        /// </summary>
        private WPq GetWritableTable(Whf database, string tableName) {
            bool includeSystemTables = XJn.oW(this.connection.UO("IncludeMSysTables"), false);
            WPq table = database.XR(tableName, includeSystemTables);
            if (table != null && table.cVO()) {
                throw new Exception("Table '" + tableName + "' cannot be modified.");
            }
            if (table == null) {
                throw new Exception("Table with name '" + tableName + "' does not exist.");
            }
            return table;
        }

        /// <summary>
        /// Reads a table or view. Outside nested queries, a name held by the connection's result
        /// store (checked upper-cased) is served from there instead.
        /// </summary>
        internal XPg K(string tableName, tvy<string[]> columns) {
            XPg result;
            if (!this.internalQuery) {
                XaJ resultStore = ((XyL)this.connection).Xz();
                string upperName = tableName.ToUpper();
                // For a stored name, the query strips any '#' suffix, runs against the stored
                // entry, and returns its rows wrapped in a ResultInfoCursor that is also kept in
                // the field for the next batch write. This path does not call Ul(-1).
                if (resultStore.F(upperName)) {
                    bzL sql = new bzL();
                    sql.mz("SELECT * FROM ").mz("[").mz(this.StripHashSuffix(upperName)).mz("]");
                    tIg query = new tIg(tfK.u(sql.ToString()), 1);
                    XPg rows = resultStore.K(upperName).cq(this.nk(query), null, 0);
                    this.resultInfoCursor = new WLP.ResultInfoCursor(resultStore, rows);
                    return this.resultInfoCursor;
                }
            }
            // The database is opened with h(false) for reading. The name "mdbDefinedViews" yields
            // the view listing; any other name goes to OpenTableOrView.
            Whf database = this.catalog.h(false);
            XPg cursor = bzJ.C(tableName, "mdbDefinedViews") ? new WLv(database, columns) : this.OpenTableOrView(database, tableName, columns);
            // Every cursor returned from here gets Ul(-1) first. On a ListCursor, -1 moves before
            // the first row.
            cursor.Ul(-1);
            result = cursor;
            return result;
        }

        /// <summary>
        /// Opens the database writable and checks the target before any value is read. The result
        /// lists the written rows, with column metadata taken from the catalog.
        /// </summary>
        private XPg ExecuteInsert(tcK statement, string tableName, tvy<string[]> columns, tIf parameters) {
            Whf database = this.catalog.h(true);
            WPq table = this.GetWritableTable(database, tableName);
            tvy<object[]> rows = new tvy<object[]>();
            tfI source = statement.Y();
            XPg result;
            // VALUES form: the evaluated values fill exactly one row.
            if (source == null) {
                this.FillRow(null, rows, table, columns, this.EvaluateValues(statement, parameters));
                // zE receives the one collected row; this branch keeps its own list for the
                // result.
                table.zE(rows);
                result = new WLP.ListCursor(tIU.o(this.catalog.v(tableName)), rows);
            } else {
                // SELECT-sourced form: the source query is rendered to SQL, run through the bLP
                // provider, and each source row is mapped by position onto the target columns.
                XPg sourceRows = null;
                try {
                    string sql = tDJ.Q().oN(source);
                    bLP provider = this.FindProvider();
                    sourceRows = provider.cq(this.nk(new tIg(tfK.u(sql), 1)), parameters, 0);
                    while (sourceRows.Up()) {
                        this.FillRow(null, rows, table, columns, this.ReadCurrentRow(sourceRows));
                    }
                    // rows is replaced by what zE returns, and those rows are the ones reported
                    // and returned.
                    rows = table.zE(rows);
                    bzs<object[]> enumerator = rows.I();
                    try {
                        while (enumerator.MoveNext()) {
                            object[] inserted = enumerator.get_Current();
                            if (this.resultInfoCursor != null) {
                                this.resultInfoCursor.ReportResult(null, inserted);
                            }
                        }
                    } finally {
                        if (enumerator != null) {
                            enumerator.Dispose();
                        }
                    }
                } catch (Exception ex) {
                    // With a reporting cursor, a failed batch is reported once with the error
                    // message. Rows already written before the failure stay written, and whatever
                    // was collected is still returned. Without one, the error is thrown.
                    if (this.resultInfoCursor != null) {
                        this.resultInfoCursor.ReportResult(ex.Message, null);
                    } else {
                        throw;
                    }
                } finally {
                    this.resultInfoCursor = null;
                    if (sourceRows != null) {
                        sourceRows.Um();
                    }
                }
                result = new WLP.ListCursor(tIU.o(this.catalog.v(tableName)), rows);
            }
            return result;
        }

        /// <summary>
        /// Opens the database writable, checks the target, and selects the affected rows before any
        /// value is read. The finally block at the end closes those rows on every path.
        /// </summary>
        private XPg ExecuteUpdate(tyv statement, string tableName, tvy<string[]> columns, tIf parameters) {
            Whf database = this.catalog.h(true);
            WPq table = this.GetWritableTable(database, tableName);
            XPg targetRows = this.SelectAffectedRows(statement, tableName, parameters);
            tvy<object[]> rows = new tvy<object[]>();
            try {
                tfI source = statement.D();
                // Plain form: values are evaluated again for each target row, then written into
                // that row and saved with zV. The result holds one array per row in table column
                // order.
                if (source == null) {
                    while (targetRows.Up()) {
                        WPt row = (WPt)targetRows.UB(0);
                        this.FillRow(row, rows, table, columns, this.EvaluateValues(statement, parameters));
                        table.zV(row);
                    }
                } else {
                    XPg sourceRows = null;
                    try {
                        // Batch form: the source named by the statement is read through K, so a
                        // name held by the result store can be read from there.
                        string sourceName = source.Wq().e();
                        sourceRows = this.K(sourceName, null);
                        tgK[] sourceColumns = sourceRows.UA();
                        bool wasInternal = this.internalQuery;
                        tgK[] targetColumns;
                        // internalQuery is raised while the target columns are read and restored
                        // even when that read throws.
                        try {
                            this.internalQuery = true;
                            targetColumns = this.cG(null, null, tableName);
                        } finally {
                            this.internalQuery = wasInternal;
                        }
                        bPf<tgK, tgK> keyColumns = new bPf<tgK, tgK>();
                        bPf<tgK, tgK> matchedColumns = new bPf<tgK, tgK>();
                        int keyCount = 0;
                        // Pairs each target column with the first source column of the same name.
                        // Key columns are also paired in keyColumns, and keyCount counts all
                        // target keys whether they were matched or not.
                        for (int i = 0; i < targetColumns.Length; i++) {
                            tgK targetColumn = targetColumns[i];
                            string columnName = targetColumn.v();
                            bool isKey = targetColumn.hh();
                            if (isKey) {
                                keyCount++;
                            }
                            for (int j = 0; j < sourceColumns.Length; j++) {
                                tgK sourceColumn = sourceColumns[j];
                                if (bzJ.C(columnName, sourceColumn.v())) {
                                    if (isKey) {
                                        keyColumns.e(sourceColumn, targetColumn);
                                    }
                                    matchedColumns.e(sourceColumn, targetColumn);
                                    break;
                                }
                            }
                        }
                        // Every target key column must appear in the source. Example: target key
                        // {Id} and a source without Id gives 0 < 1, so the update throws. A target
                        // without keys also throws.
                        if (keyCount == 0 || keyColumns.Q() < keyCount) {
                            throw new Exception("Key was not applied in batch update");
                        }
                        // The comparer orders keys by a hash built from their items, and keys with
                        // equal hashes item by item. For a one-item key whose item hashes to 5, the
                        // hash is 1 + 31*1 + 5 = 37.
                        bPE<object[], bPf<string, object>> sourceByKey = new bPE<object[], bPf<string, object>>((System.Collections.Generic.IComparer<object[]>)new WLP.KeyComparer());
                        tvy<object> keyValues = new tvy<object>();
                        // Indexes the source rows by their key values. Each row keeps only the
                        // matched columns, stored under the target column names.
                        while (sourceRows.Up()) {
                            bPf<string, object> sourceValues = new bPf<string, object>();
                            keyValues.Clear();
                            for (int k = 0; k < sourceColumns.Length; k++) {
                                tgK sourceColumn = sourceColumns[k];
                                if (!matchedColumns.ContainsKey(sourceColumn)) {
                                    continue;
                                }
                                tgK targetColumn = matchedColumns.r(sourceColumn);
                                // Reads the value at the source column's h() index and passes the
                                // target column's t(). A value of type Xqn is replaced by its nX()
                                // result.
                                object value = sourceRows.Hi(sourceColumn.h(), targetColumn.t());
                                if (value is Xqn) {
                                    value = ((Xqn)value).nX();
                                }
                                sourceValues.e(targetColumn.v(), value);
                            }
                            // The key is built in keyColumns order, the same order the lookup
                            // below uses.
                            foreach (tgK keyColumn in keyColumns.Values) {
                                keyValues.Add(sourceValues.r(keyColumn.v()));
                            }
                            sourceByKey.nJ(keyValues.D(), sourceValues);
                        }
                        // Each target row builds its key from its own values and is changed only
                        // when a source row has that key. Rows with no match are left as they are
                        // and are not reported.
                        while (targetRows.Up()) {
                            WPt row = (WPt)targetRows.UB(0);
                            keyValues.Clear();
                            foreach (tgK keyColumn in keyColumns.Values) {
                                string key = keyColumn.v();
                                keyValues.Add(row[key]);
                            }
                            object[] rowKey = keyValues.D();
                            bPf<string, object> matchedValues;
                            // The key lookup goes through KeyComparer, so key parts must also
                            // match in runtime type. Example: an Int32 5 and an Int64 5 differ,
                            // because "System.Int32" and "System.Int64" are compared ordinally.
                            if (sourceByKey.ContainsKey(rowKey)) {
                                matchedValues = sourceByKey.yJ(rowKey);
                            } else {
                                matchedValues = null;
                            }
                            if (matchedValues != null) {
                                for (int l = 0; l < sourceColumns.Length; l++) {
                                    tgK sourceColumn = sourceColumns[l];
                                    if (!matchedColumns.ContainsKey(sourceColumn)) {
                                        continue;
                                    }
                                    string columnName = matchedColumns.r(sourceColumn).v();
                                    row[columnName] = matchedValues.r(columnName);
                                }
                                table.zV(row);
                                // The updated array holds matchedValues.Values in that
                                // dictionary's own order, not in table column order.
                                object[] updated = new object[matchedValues.Q()];
                                matchedValues.Values.CopyTo(updated, 0);
                                rows.Add(updated);
                                if (this.resultInfoCursor != null) {
                                    this.resultInfoCursor.ReportResult(null, updated);
                                }
                            }
                        }
                    } catch (Exception ex) {
                        if (this.resultInfoCursor != null) {
                            this.resultInfoCursor.ReportResult(ex.Message, null);
                        } else {
                            throw;
                        }
                    } finally {
                        this.resultInfoCursor = null;
                        if (sourceRows != null) {
                            sourceRows.Um();
                        }
                    }
                    return new WLP.ListCursor(tIU.o(this.catalog.v(tableName)), rows);
                }
            } finally {
                // Runs after the return in the batch branch as well, and after an error is
                // rethrown from the inner catch.
                targetRows.Um();
            }
            return new WLP.ListCursor(tIU.o(this.catalog.v(tableName)), rows);
        }

        /// <summary>
        /// Opens the database writable, checks the target, and selects the affected rows. The
        /// result lists the values of each deleted row.
        /// </summary>
        private XPg ExecuteDelete(tch statement, string tableName, tIf parameters) {
            Whf database = this.catalog.h(true);
            WPq table = this.GetWritableTable(database, tableName);
            XPg targetRows = this.SelectAffectedRows(statement, tableName, parameters);
            XPg result;
            try {
                tvy<object[]> rows = new tvy<object[]>();
                tfI source = statement.j();
                if (source == null) {
                    // Plain form: every selected row is deleted, and its values are copied from
                    // row.Values after zH has run.
                    while (targetRows.Up()) {
                        WPt row = (WPt)targetRows.UB(0);
                        table.zH(row);
                        object[] deleted = new object[row.Count];
                        row.Values.CopyTo(deleted, 0);
                        rows.Add(deleted);
                    }
                    result = new WLP.ListCursor(tIU.o(this.catalog.v(tableName)), rows);
                } else {
                    XPg sourceRows = null;
                    try {
                        string sourceName = source.Wq().e();
                        sourceRows = this.K(sourceName, null);
                        tgK[] sourceColumns = sourceRows.UA();
                        bool wasInternal = this.internalQuery;
                        tgK[] targetColumns;
                        try {
                            this.internalQuery = true;
                            targetColumns = this.cG(null, null, tableName);
                        } finally {
                            this.internalQuery = wasInternal;
                        }
                        bPf<tgK, tgK> keyColumns = new bPf<tgK, tgK>();
                        bPf<tgK, tgK> matchedColumns = new bPf<tgK, tgK>();
                        int keyCount = 0;
                        for (int i = 0; i < targetColumns.Length; i++) {
                            tgK targetColumn = targetColumns[i];
                            string columnName = targetColumn.v();
                            bool isKey = targetColumn.hh();
                            if (isKey) {
                                keyCount++;
                            }
                            for (int j = 0; j < sourceColumns.Length; j++) {
                                tgK sourceColumn = sourceColumns[j];
                                if (bzJ.C(columnName, sourceColumn.v())) {
                                    if (isKey) {
                                        keyColumns.e(sourceColumn, targetColumn);
                                    }
                                    matchedColumns.e(sourceColumn, targetColumn);
                                    break;
                                }
                            }
                        }
                        if (keyCount == 0 || keyColumns.Q() < keyCount) {
                            throw new Exception("Key was not applied in batch delete");
                        }
                        bPE<object[], WPt> sourceKeys = new bPE<object[], WPt>((System.Collections.Generic.IComparer<object[]>)new WLP.KeyComparer());
                        tvy<object> keyValues = new tvy<object>();
                        // Only key columns are read from the source, and each key is stored with a
                        // null value, so the map is used only as a set of keys. Non-key columns of
                        // the source have no effect.
                        while (sourceRows.Up()) {
                            bPf<string, object> sourceKey = new bPf<string, object>();
                            for (int k = 0; k < sourceColumns.Length; k++) {
                                tgK sourceColumn = sourceColumns[k];
                                if (keyColumns.ContainsKey(sourceColumn)) {
                                    tgK targetColumn = matchedColumns.r(sourceColumn);
                                    object value = sourceRows.Hi(sourceColumn.h(), targetColumn.t());
                                    if (value is Xqn) {
                                        value = ((Xqn)value).nX();
                                    }
                                    sourceKey.e(targetColumn.v(), value);
                                }
                            }
                            // The key is built in keyColumns order, the same order the lookup
                            // below uses.
                            keyValues.Clear();
                            foreach (tgK keyColumn in keyColumns.Values) {
                                keyValues.Add(sourceKey.r(keyColumn.v()));
                            }
                            sourceKeys.nJ(keyValues.D(), null);
                        }
                        while (targetRows.Up()) {
                            WPt row = (WPt)targetRows.UB(0);
                            keyValues.Clear();
                            foreach (tgK keyColumn in keyColumns.Values) {
                                string key = keyColumn.v();
                                keyValues.Add(row[key]);
                            }
                            // A target row is deleted only when its key values, taken in
                            // keyColumns order, are found among the source keys. Example: with
                            // source keys {1} and {3}, target rows with keys 1, 2 and 3 lose rows
                            // 1 and 3.
                            if (sourceKeys.ContainsKey(keyValues.D())) {
                                table.zH(row);
                                object[] deleted = new object[row.Count];
                                row.Values.CopyTo(deleted, 0);
                                rows.Add(deleted);
                                if (this.resultInfoCursor != null) {
                                    this.resultInfoCursor.ReportResult(null, deleted);
                                }
                            }
                        }
                    } catch (Exception ex) {
                        if (this.resultInfoCursor != null) {
                            this.resultInfoCursor.ReportResult(ex.Message, null);
                        } else {
                            throw;
                        }
                    } finally {
                        this.resultInfoCursor = null;
                        if (sourceRows != null) {
                            sourceRows.Um();
                        }
                    }
                    result = new WLP.ListCursor(tIU.o(this.catalog.v(tableName)), rows);
                }
            } finally {
                // Closes the selected rows whether the delete finished, threw, or only reported
                // its error.
                if (targetRows != null) {
                    targetRows.Um();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one column definition per declared column, in declared order, and then creates
        /// the table on the writable database. It returns a single status row.
        /// </summary>
        private XPg ExecuteCreateTable(tcq statement, string tableName, tvy<string[]> columns, tIf parameters) {
            Whf database = this.catalog.h(true);
            tvy<object[]> rows = new tvy<object[]>();
            tvy<Whr> definitions = new tvy<Whr>();
            tDD<tDM> columnDefinitions = statement.K();
            tDf<tDM> enumerator = columnDefinitions.o();
            try {
                while (enumerator.MoveNext()) {
                    tDM columnDefinition = enumerator.get_Current();
                    WhK type = this.ParseDataType(columnDefinition.t);
                    int size = XJn.oo(columnDefinition.V, 0);
                    Whr definition = new Whr(columnDefinition.Q, type);
                    // A declared size of 0, or a size that cannot be read (XJn.oo falls back to
                    // 0), takes the type's default: C() when type.Q() is false and o() otherwise.
                    if (size == 0) {
                        if (!type.Q()) {
                            size = type.C();
                        } else {
                            size = type.o();
                        }
                    }
                    // NUMERIC types skip the size entirely and pass type.Z() minus the
                    // definition's current C() to g. Example: if Z() is 18 and C() is 0, g
                    // receives 18.
                    if (type.Equals(WhK.m)) {
                        int current = definition.C();
                        definition.g(type.Z() - current);
                    } else {
                        definition.o(size);
                    }
                    // The column is marked auto-increment when its W text passes XJn.ol against
                    // "AUTOINCREMENT".
                    definition.w(XJn.ol(columnDefinition.W, "AUTOINCREMENT"));
                    definitions.Add(definition);
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            new WPJ(tableName).D<Whr>(definitions).P(database);
            // The row fills the two action columns by position: the status text under Action and
            // the table name under Tip.
            rows.Add(new object[]{
                "CREATED TABLE",
                tableName
            });
            XPg result = new WLP.ListCursor(this.GetActionColumns(), rows);
            return result;
        }

        /// <summary>
        /// Builds the two text columns, Action and Tip, used by the create and drop results. Their
        /// arguments differ only in the name.
        /// </summary>
        private tIh[] GetActionColumns() {
            return new tIh[]{
                new tIh(-1, "", "", "", "", "Action", "Action", 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null),
                new tIh(-1, "", "", "", "", "Tip", "Tip", 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null)
            };
        }

        /// <summary>
        /// Tests the type name in the order written, and the first test that passes decides. A name
        /// that passes none of the tests, DATETIME included, throws.
        /// </summary>
        private WhK ParseDataType(string typeName) {
            WhK result;
            if (XJn.ol(typeName, "TEXT")) {
                result = WhK.fdc;
            } else if (XJn.ol(typeName, "MEMO")) {
                result = WhK.d;
            } else if (XJn.ol(typeName, "LONG")) {
                result = WhK.E;
            } else if (XJn.ol(typeName, "GUID")) {
                result = WhK.fde;
            } else if (XJn.ol(typeName, "BOOL")) {
                result = WhK.fcy;
            } else if (XJn.ol(typeName, "DOUBLE")) {
                result = WhK.fda;
            } else if (XJn.ol(typeName, "FLOAT")) {
                result = WhK.fcz;
            } else if (XJn.ol(typeName, "NUMERIC")) {
                result = WhK.m;
            } else if (XJn.ol(typeName, "INT")) {
                result = WhK.p;
            } else if (XJn.ol(typeName, "MONEY")) {
                result = WhK.j;
            } else if (XJn.ol(typeName, "BYTE")) {
                result = WhK.T;
            } else if (XJn.ol(typeName, "BINARY")) {
                result = WhK.X;
            } else {
                if (!XJn.ol(typeName, "DATETIME")) {
                    throw new Exception("Unknown data type: " + typeName);
                }
                result = WhK.fdb;
            }
            return result;
        }

        /// <summary>
        /// Removes the table with kq and then calls the catalog's P(). The catalog field stays set
        /// afterwards, unlike after np.
        /// </summary>
        private XPg ExecuteDropTable(tcP statement, string tableName, tvy<string[]> columns, tIf parameters) {
            Whf database = this.catalog.h(true);
            database.kq(tableName);
            this.catalog.P();
            tvy<object[]> rows = new tvy<object[]>();
            object[] message = new object[2];
            message[0] = "DROPPED TABLE";
            message[1] = tableName;
            rows.Add(message);
            XPg result = new WLP.ListCursor(this.GetActionColumns(), rows);
            return result;
        }

        /// <summary>
        /// A stored table takes precedence over a view of the same name. Table lookup follows the
        /// same IncludeMSysTables setting as GetWritableTable.
        /// </summary>
        private XPg OpenTableOrView(Whf database, string name, tvy<string[]> columns) {
            bool includeSystemTables = XJn.oW(this.connection.UO("IncludeMSysTables"), false);
            WPq table = database.XR(name, includeSystemTables);
            if (table != null) {
                return new WLD(table, columns, this.catalog.e());
            }
            // Only the first view whose name passes bzJ.C is opened, and its stored SQL is run as
            // a new query.
            tvy<tIE> views = this.catalog.M();
            bzs<tIE> enumerator = views.I();
            try {
                while (enumerator.MoveNext()) {
                    tIE view = enumerator.get_Current();
                    if (!bzJ.C(name, view.h())) {
                        continue;
                    }
                    string sql = view.P();
                    // A view with no stored SQL text throws instead of being skipped.
                    if (XJn.RP(sql)) {
                        throw new Exception("Query sentence could not be retrieved.");
                    }
                    sql = XJn.mG(sql);
                    // Removes one trailing semicolon only: "SELECT 1;;" keeps its first ';'.
                    if (sql.Length > 0 && sql[sql.Length - 1] == ';') {
                        sql = bzJ.N(sql, 0, sql.Length - 1);
                    }
                    tfK parsed = tfK.Y(sql, new WLo());
                    // A parse error recorded on the result is thrown as it is.
                    if (parsed.e != null) {
                        throw parsed.e;
                    }
                    // The flag is set only for a SELECT whose selection modifier text passes
                    // XJn.ol against "DISTINCTROW", and it is handed to WLc.
                    bool distinctRow = false;
                    if (parsed.w() == tyI.Select) {
                        tDK selection = parsed.b().u();
                        if (selection != null) {
                            tyK modifier = selection.yB();
                            distinctRow = modifier != null && XJn.ol("DISTINCTROW", modifier.g(""));
                        }
                    }
                    // The parsed query is bound to the connection and the function mappings before
                    // it runs.
                    tfK.h(parsed, this.connection, new Xgv((XyL)this.connection), this.GetFunctionMap());
                    // Runs on the connection's first provider, not on the bLP found by
                    // FindProvider.
                    XhJ provider = ((XyL)this.connection).Xn();
                    XPg rows = provider.cq(this.nk(new tIg(parsed, 1)), null, 0);
                    return new WLc(name, rows, distinctRow);
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            throw new Exception("Table or view with name '" + name + "' does not exist.");
        }

        /// <summary>
        /// Reads the FunctionMappings connection setting, which must be a string array, and builds
        /// the function map from it.
        /// </summary>
        private toK GetFunctionMap() {
            string[] mappings = (string[])this.connection.UW(tgz.FunctionMappings);
            return toK.w(mappings);
        }

        /// <summary>
        /// Lays out one new row for the values. Requested columns are walked in order and each
        /// consumed value goes to the array slot of that column's ordinal qA().
        /// </summary>
        private void FillRow(WPt row, tvy<object[]> rows, WPq table, tvy<string[]> columns, tvy<object> values) {
            tvy<Whq> tableColumns = table.cVp();
            // Sized to the table's full column count. Columns not named in the statement stay
            // null.
            object[] rowValues = new object[tableColumns.WG()];
            int valueIndex = 0;
            bzs<string[]> enumerator = columns.I();
            try {
                while (enumerator.MoveNext()) {
                    string[] column = enumerator.get_Current();
                    string columnName = column[0];
                    Whq tableColumn = table.qG(columnName);
                    // A column consumes no value only when WLD.u of its type is 13 and its type
                    // equals WhK.fdf. Example: columns [A, B (skipped), C] with values [1, 2] give
                    // A = 1 and C = 2.
                    if (WLD.u(tableColumn.qk()) != 13 || !tableColumn.qk().Equals(WhK.fdf)) {
                        columnName = tableColumn.qG();
                        int ordinal = tableColumn.qA();
                        object value = values.Od(valueIndex);
                        if (value != null && value is Xqn) {
                            value = ((Xqn)value).nX();
                        }
                        // For updates, the existing row is also changed, using the table's own
                        // column name from qG().
                        if (row != null) {
                            row[columnName] = value;
                        }
                        rowValues[ordinal] = value;
                        valueIndex++;
                    }
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            rows.Add(rowValues);
        }

        /// <summary>
        /// Loads the catalog by listing tables. If it was closed before the call, it is closed
        /// again afterwards, so the open or closed state is the same as before.
        /// </summary>
        public void ni() {
            bool wasClosed = this.catalog == null;
            string[] tableTypes = new string[1];
            tableTypes[0] = "TABLE";
            this.cT(null, null, null, tableTypes);
            if (wasClosed) {
                this.np();
            }
        }

        /// <summary>
        /// Creates the catalog only once; later calls return at once until np closes it.
        /// </summary>
        public void nG() {
            if (this.catalog != null) {
                return;
            }
            this.catalog = new WLh(this.connection, this);
        }

        /// <summary>
        /// Releases the catalog and marks it closed. When it is already closed, the field just
        /// stays null.
        /// </summary>
        public void np() {
            if (this.catalog != null) {
                this.catalog.P();
            }
            this.catalog = null;
        }

        /// <summary>
        /// Ends the provider chain: FindProvider stops here when no bLP came before this object.
        /// </summary>
        public XhJ nO() {
            return null;
        }

        public void Tc(XDt command) {
        }

        /// <summary>
        /// Serves rows held in memory. position is -1 before the first row and equals the row count
        /// after the last.
        /// </summary>
        private sealed class ListCursor : XPg {
            private tvy<object[]> rows;

            private tIh[] columns;

            /// <summary>
            /// Example with two rows: Up moves to 0 and then 1, both true. The next Up sets 2 and
            /// returns false, and further calls stay at 2. UG from 2 returns to 1 with true.
            /// </summary>
            private int position = -1;

            public ListCursor(tIh[] columns, tvy<object[]> rows) {
                this.rows = rows;
                this.columns = columns;
            }

            private bool HasRow() {
                return this.position >= 0 && this.position < this.rows.WG();
            }

            /// <summary>
            /// Checks the index against the first row's length, not against the column metadata, so
            /// an empty list has no readable column.
            /// </summary>
            private bool HasColumn(int index) {
                return this.rows.WG() > 0 && index >= 0 && index < this.rows.Od(0).Length;
            }

            public void Un(XIo handler) {
            }

            /// <summary>
            /// Stops at -1, so repeated calls before the first row keep answering false.
            /// </summary>
            public bool UG() {
                this.position--;
                if (this.position < 0) {
                    this.position = -1;
                }
                return this.HasRow();
            }

            public bool Up() {
                this.position++;
                if (this.position >= this.rows.WG()) {
                    this.position = this.rows.WG();
                }
                return this.HasRow();
            }

            /// <summary>
            /// Example: with two rows, Ul(5) sets the position to 2 and returns false.
            /// </summary>
            public bool Ul(int target) {
                // Targets are clamped to the range from -1 to the row count.
                this.position = Math.Max(-1, Math.Min(target, this.rows.WG()));
                return this.HasRow();
            }

            public void Um() {
            }

            public tgK[] UA() {
                return this.columns;
            }

            public object UB(int index) {
                if (this.HasRow() && this.HasColumn(index)) {
                    return this.rows.Od(this.position)[index];
                }
                return null;
            }

            /// <summary>
            /// The type argument is ignored and the plain value is returned.
            /// </summary>
            public object Hi(int index, int type) {
                return this.UB(index);
            }

            public int Uk() {
                return this.columns.Length;
            }

            public int Uq() {
                return this.rows.WG();
            }
        }

        /// <summary>
        /// Orders key arrays for the sorted maps in the batch update and delete. Both arrays are
        /// built from the same keyColumns, so they have equal length.
        /// </summary>
        private sealed class KeyComparer : System.Collections.Generic.IComparer<object[]> {
            public int Compare(object[] x, object[] y) {
                int hashX = 1;
                int hashY = 1;
                for (int i = 0; i < x.Length; i++) {
                    object itemX = x[i];
                    object itemY = y[i];
                    // Each step equals hash = 32 * hash + item hash. Two items hashing to 5 and 2
                    // give 37 and then 32 * 37 + 2 = 1186. Overflow wraps in the default unchecked
                    // context.
                    hashX += 31 * hashX + ((itemX == null) ? 0 : itemX.GetHashCode());
                    hashY += 31 * hashY + ((itemY == null) ? 0 : itemY.GetHashCode());
                }
                // The result is negative when x's hash is larger, so the order is by descending
                // hash; equal hashes are ordered item by item. It reads y[i] for each index of x,
                // so y must be at least as long as x.
                if (hashX != hashY) {
                    return hashY.CompareTo(hashX);
                }
                for (int i = 0; i < x.Length; i++) {
                    int result = CompareValues(x[i], y[i]);
                    if (result != 0) {
                        return result;
                    }
                }
                return 0;
            }

            /// <summary>
            /// Equal values, by object.Equals, compare as 0, and null sorts before any value.
            /// </summary>
            private static int CompareValues(object a, object b) {
                if (object.Equals(a, b)) {
                    return 0;
                }
                if (a == null) {
                    return -1;
                }
                if (b == null) {
                    return 1;
                }
                // Values of the same comparable type use their own CompareTo.
                if (a.GetType() == b.GetType() && a is IComparable) {
                    return ((IComparable)a).CompareTo(b);
                }
                // Mixed types are ordered by type name and then by ToString text, so they never
                // compare equal unless both texts match.
                int result = string.CompareOrdinal(a.GetType().FullName, b.GetType().FullName);
                return result != 0 ? result : string.CompareOrdinal(a.ToString(), b.ToString());
            }
        }

        /// <summary>
        /// Passes every cursor call to the wrapped rows and adds ReportResult, which records write
        /// outcomes in the result store.
        /// </summary>
        private sealed class ResultInfoCursor : XPg {
            private XaJ resultStore;

            private XPg inner;

            /// <summary>
            /// Calls the store's u() once, when it is constructed and before any report is made.
            /// </summary>
            public ResultInfoCursor(XaJ resultStore, XPg inner) {
                this.resultStore = resultStore;
                this.inner = inner;
                this.resultStore.u();
            }

            public void Un(XIo handler) {
            }

            public bool UG() {
                return this.inner.UG();
            }

            public bool Up() {
                return this.inner.Up();
            }

            public bool Ul(int target) {
                return this.inner.Ul(target);
            }

            public void Um() {
                this.inner.Um();
            }

            public tgK[] UA() {
                return this.inner.UA();
            }

            public object UB(int index) {
                return this.inner.UB(index);
            }

            public object Hi(int index, int type) {
                return this.inner.Hi(index, type);
            }

            public int Uk() {
                return this.inner.Uk();
            }

            public int Uq() {
                return this.inner.Uq();
            }

            /// <summary>
            /// Builds one info record per call. An empty error message counts as success.
            /// </summary>
            public void ReportResult(string errorMessage, object[] values) {
                bgD info = tvb.h();
                bool success = XJn.RP(errorMessage);
                if (success) {
                    info.UA("Success", "True");
                } else {
                    info.UA("ErrorMessage", errorMessage);
                    info.UA("Success", "False");
                }
                if (success && values != null) {
                    tgK[] columns = this.UA();
                    // Named column values are added only when the row has some values and at
                    // least as many values as the cursor has columns. Otherwise only the success
                    // and error entries are written.
                    if (values.Length > 0 && values.Length >= columns.Length) {
                        for (int i = 0; i < columns.Length; i++) {
                            tgK column = columns[i];
                            // Each value is taken at the column's h() index and saved under the
                            // name XJn.Ro gives that column. A null value is saved as null text.
                            object value = values[column.h()];
                            string key = XJn.Ro(column.v());
                            string text = null;
                            if (value != null) {
                                text = value.ToString();
                            }
                            info.UA(key, text);
                        }
                    }
                }
                // The record is stored under "LastResultInfo" in the result store.
                this.resultStore.Q("LastResultInfo", info);
            }
        }
    }
}
