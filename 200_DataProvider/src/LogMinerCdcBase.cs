/*
 * Provides the shared LogMiner machinery for Oracle change capture, leaving subclasses to supply
 * only BuildSelectSql. PrepareReplication must run first: it derives startScn from the registered
 * SCNs, then either records an end SCN or adds redo log files and starts a LogMiner session.
 * CreateRedoQuery then swaps an incoming SELECT for the subclass's LogMiner query, copies the
 * caller's SCN parameter onto it, rejects tables whose dictionary changed after that SCN, and
 * executes it. Container switches to CDB$ROOT are tracked in Context.logSettings.O and undone by
 * PrepareReplication or RestoreContainer.
 */
using System;
using System.Text.RegularExpressions;

namespace DataProvider {
    /// <summary>Changed Data Capture module for Oracle CDC based on LogMiner.</summary>
    internal abstract class LogMinerCdcBase : ChangeSyncStrategy
    {
        /// <summary>
        /// This accessor serves every query, identifier call and log call, and subclasses read its
        /// logSettings when building SQL.
        /// </summary>
        protected internal OracleDataAccessor Context;
        /// <summary>The start SCN value.</summary>
        private string startScn;
        /// <summary>The end SCN value.</summary>
        private string endScn;
        /// <summary>
        /// The returned statement's ? markers must match the parameters CreateRedoQuery binds: one
        /// for each subclass, plus a second only for DeleteFlagCdcSource.
        /// </summary>
        public abstract string BuildSelectSql(string schema, string table, RecordList2<string> columns, ConnectionDescriptor[] keys, ConnectionSettings5[] columnInfos, bool quoteNames);
        /// <summary>The registered SCN values.</summary>
        private RecordList2<object> registeredScns = new RecordList2<object>();
        private bool firstConnection = true;

        public LogMinerCdcBase(OracleDataAccessor context)
        {
            Context = context;
        }

        /// <summary>
        /// Determines the start SCN from the registered SCN values, the end SCN,
        /// and starts LogMiner when it is not running yet.
        /// </summary>
        public void PrepareReplication(RecordList2<object> scns, object scn)
        {
            // With nothing registered, startScn becomes InitialScn and registeredScns keeps its
            // previous contents; the LogMiner start check below tests startScn against this value.
            if (scns == null || scns.Length() == 0) {
                startScn = InitialScn;
            } else {
                registeredScns = scns;
                // Otherwise the smallest registered SCN is passed to ResolveStartScn, which may
                // move it forward. Example: registered 300 and 120 give 120. If the oldest
                // archived log ending after 120 starts at 150, ResolveStartScn returns the
                // smallest registered SCN above 150, here 300.
                startScn = ResolveStartScn(GetMinimumScn(registeredScns, null));
            }

            // EvaluateScn yields avc when scn is null or lies before startScn, and then only the
            // end SCN is queried. Otherwise endScn is cleared and LogMiner is started if no
            // session is running.
            if (EvaluateScn(null, null, null, scn) == DataAccessBase.avc) {
                endScn = QueryEndScn();
            } else {
                endScn = null;
                if (!IsLogMinerStarted() && !StringUtil.tA(startScn, InitialScn)) {
                    if (Context.logSettings.V && !Context.logSettings.A) {
                        // The root container is entered before log files are added, and O records
                        // the switch so that the block below switches back.
                        SetContainer(RootContainer);
                        Context.logSettings.O = true;
                    }

                    string[] logFiles = GetRedoLogFiles(startScn);
                    string scnText = string.Concat(StringUtil.tH(startScn, 1L));
                    StartLogMiner(logFiles, scnText);
                }

                // This runs even when LogMiner was already running, so it also restores a pending
                // switch made by CreateRedoQuery.
                if (Context.logSettings.O) {
                    SetContainer(Context.logSettings.E);
                    Context.logSettings.O = false;
                }
            }
        }

        /// <summary>Returns the start SCN value as a string.</summary>
        public string GetStartScn(string catalog, string schema, string table)
        {
            // startScn is set only by PrepareReplication, so this returns null before that call;
            // catalog, schema and table are ignored here, as in GetEndScn and GetScnColumn.
            return startScn;
        }

        /// <summary>Returns the end SCN value as a string, or null if it does not exist.</summary>
        public string GetEndScn(string catalog, string schema, string table)
        {
            // endScn is null when the scn given to PrepareReplication was at or after startScn, or
            // when QueryEndScn read no row.
            return endScn;
        }

        /// <summary>Returns the name of the SCN column.</summary>
        public string GetScnColumn(string catalog, string schema, string table)
        {
            return ScnColumn;
        }

        /// <summary>
        /// Rewrites the statement into a LogMiner query for the selected table
        /// and executes it.
        /// </summary>
        public virtual ResultSet CreateRedoQuery(EvdeFenStatement statement, TypedValueList parameters)
        {
            // If the statement is not a SELECT, nothing is executed and a MappedDataReader over a
            // null result and null column info is returned.
            ResultSet result = null;
            string schema = null;
            string table = null;
            bool quoteNames = false;
            ConnectionSettings5[] columnInfos = null;
            RecordList2<string> columnNames = null;
            if (statement != null && statement.ww() != null && statement.ww().GetTarget() != null && statement.ww().GetTarget().AsSelect() != null) {
                SelectStatement select = statement.ww().GetTarget().AsSelect();
                ItemList2<SqlNode> columns = select.Ga();
                QualifiedName source = select.GX();
                // The source name must resolve to exactly one table, and zero or several matches
                // throw.
                ColumnKey[] tables = Context.GetTables(source.GetCatalog(), source.GetSchema(), source.GetName(), new string[] { "table" });
                if (tables != null && tables.Length == 1) {
                    schema = tables[0].GetSchema();
                    table = tables[0].GetTable();
                } else {
                    throw new DetailedException("[Oracle CDC]", StringUtil.ro("The table {0} does not exist.", source.GetName()));
                }

                columnInfos = Context.GetColumns(null, schema, table, null);
                // A lone wildcard is expanded in place into every column from GetColumns, and
                // quoteNames is set so BuildSelectSql passes these names through Context.bC;
                // explicitly listed columns are used as written.
                if (columns.GetCount() == 1 && columns.GetAt(0) is WildcardSource) {
                    quoteNames = true;
                    columns.Clear();
                    foreach (ConnectionSettings5 info in columnInfos) {
                        columns.Add(new ColumnExpression(info.GetPassword()));
                    }
                }

                if (columns.GetCount() > 0) {
                    columnNames = new RecordList2<string>(columns.GetCount());
                    foreach (SqlNode node in columns) {
                        // node.q() supplies each column's name in select-list order, and that
                        // order fixes the result's column order.
                        columnNames.Add(node.q());
                    }
                }

                Predicate condition = select.Gy();
                // A primary key from GetIndexes is required for every subclass, even though only
                // DeleteFlagCdcSource's query partitions by it.
                ConnectionDescriptor[] keys = Context.GetIndexes(null, schema, table);
                if (keys == null || keys.Length == 0) {
                    throw new DetailedException("[Oracle CDC]", StringUtil.ro("The CDC does not support the table {0} without primary keys", table));
                }

                string sql = BuildSelectSql(schema, table, columnNames, keys, columnInfos, quoteNames);
                // The built SQL is passed through FormatSql and handed to statement.Vi, so what
                // Context.CreateTable later executes is the LogMiner query rather than the
                // caller's SELECT.
                statement.Vi(new NamedItem(ParsedStatement.ParseSingle(FormatSql(sql)), 1));
                TypedValueList queryParameters = new TypedValueList();
                TypedValue scnParameter = null;
                if (condition != null) {
                    // The WHERE condition must reference ScnColumn. The parameter it refers to is
                    // found by name, and its value, size, scale and sign flag are copied to
                    // @replparam1, following the pattern FormatSql passes to dialect.r.
                    // DeleteFlagCdcSource's query holds the filter twice, so it gets an identical
                    // @replparam2.
                    scnParameter = ConnectionHelper.FindParameterByName(parameters, (ValueExpression)ConnectionHelper.FindFirstByType(condition, ScnColumn, false));
                    queryParameters.Add(new TypedValue(StringUtil.ro("@replparam{0}", "1"), scnParameter.GetSize(), scnParameter.GetScale(), scnParameter.GetValue(), scnParameter.GetKeepSigned()));
                    if (this is DeleteFlagCdcSource) {
                        queryParameters.Add(new TypedValue(StringUtil.ro("@replparam{0}", "2"), scnParameter.GetSize(), scnParameter.GetScale(), scnParameter.GetValue(), scnParameter.GetKeepSigned()));
                    }
                } else {
                    // Without a WHERE condition there is no SCN to read from, so the query is
                    // refused.
                    throw new DetailedException("[Oracle CDC]", "Failed to get the start SCN");
                }

                // The container switch happens before the metadata check and the execution, and it
                // is not undone here; RestoreContainer or the next PrepareReplication switches
                // back.
                if (Context.logSettings.V && !Context.logSettings.A) {
                    SetContainer(RootContainer);
                    Context.logSettings.O = true;
                }

                // If LogMiner reports rows with STATUS = 2 for this table after the parameter SCN,
                // the read is aborted with advice to run a full replication.
                if (scnParameter != null && HasMetadataChanges(tables[0], scnParameter.ToText())) {
                    throw new DetailedException("[Oracle CDC]", StringUtil.ro("When analyzing logs with LogMiner, a dictionary mismatch issue was encountered due to metadata changes in the source table '{0}'. Please set DropExisting=true and perform a full replication.", table));
                }

                result = Context.CreateTable(statement, queryParameters, 0);
            }

            // The result is always a MappedDataReader, which OperationCdcSource relies on when it
            // casts the base result.
            return new MappedDataReader(result, columnInfos);
        }

        /// <summary>Compares the given SCN with the start SCN.</summary>
        public int EvaluateScn(string catalog, string schema, string table, object scn)
        {
            // A null SCN counts as avc, the same as an SCN earlier than startScn. Example: with
            // startScn 500, an scn of 500 or 600 gives avb and an scn of 400 gives avc.
            if (scn == null) {
                return DataAccessBase.avc;
            }

            if (CompareScn(startScn, (string)scn) <= 0L) {
                return DataAccessBase.avb;
            }

            return DataAccessBase.avc;
        }

        /// <summary>Switches the session back to the configured container.</summary>
        public void RestoreContainer(string catalog, string schema, string table, object scn)
        {
            // This acts only while a switch to the root container is pending, so calls after the
            // first do nothing.
            if (Context.logSettings.O) {
                SetContainer(Context.logSettings.E);
                Context.logSettings.O = false;
            }
        }

        public bool SupportsSchemaChanges()
        {
            return true;
        }

        /// <summary>
        /// The base queries need no operation filter, whereas OperationCdcSource overrides this to
        /// return true.
        /// </summary>
        public virtual bool RequiresOperationFilter()
        {
            return false;
        }

        public bool SupportsUpdates()
        {
            return true;
        }

        /// <summary>
        /// Returns the datetime data type code
        /// (TIMESTAMP:1, TIMESTAMPWITHLOCALTIMEZONE:2, TIMESTAMPWITHTIMEZONE:3, DATE:4)
        /// for the given type name. An unknown type is logged and returns 1.
        /// </summary>
        public int GetDateTypeCode(string typeName)
        {
            // Remove whitespace, parentheses and digits
            string normalized = Regex.Replace(typeName, "[\\s()\\d]+", "").ToUpper();
            // Normalization turns 'TIMESTAMP(6) WITH LOCAL TIME ZONE' into
            // 'TIMESTAMPWITHLOCALTIMEZONE' before the comparisons. Because code starts at 1, a
            // name matching none of them returns 1, and it is logged only when Context.l().VD() is
            // non-null. A null typeName makes Regex.Replace throw.
            int code = 1;
            if (StringUtil.tV(normalized, "TIMESTAMP")) {
                code = 1;
            } else if (StringUtil.tV(normalized, "TIMESTAMPWITHLOCALTIMEZONE")) {
                code = 2;
            } else if (StringUtil.tV(normalized, "TIMESTAMPWITHTIMEZONE")) {
                code = 3;
            } else if (StringUtil.tV(normalized, "DATE")) {
                code = 4;
            } else if (Context.l().VD() != null) {
                Context.l().VD().a(2, LogEntry.CoreLog, typeName + " is not a valid datetime_datatype.", new object[0]);
            }

            return code;
        }

        /// <summary>Returns the column matching the specified column name.</summary>
        protected internal ConnectionSettings5 FindColumn(ConnectionSettings5[] columns, string name)
        {
            // This is a linear search on GetPassword(), the value CreateRedoQuery uses as each
            // column's name. Null input or no match returns null, and callers then treat the
            // column as plain mined text.
            if (columns == null) {
                return null;
            }

            foreach (ConnectionSettings5 column in columns) {
                if (StringUtil.tA(column.GetPassword(), name)) {
                    return column;
                }
            }

            return null;
        }

        /// <summary>Is LogMiner started?</summary>
        private bool IsLogMinerStarted()
        {
            // Oracle rejects queries on V$LOGMNR_CONTENTS outside a started LogMiner session, so
            // any exception from Context.W is read as "not started" and only logged.
            try {
                string sql = "SELECT * FROM V$LOGMNR_CONTENTS WHERE ROWNUM = 1;";
                Context.W(sql, (TypedValueList)null);
                if (Context.l().VD() != null) {
                    Context.l().VD().a(2, LogEntry.CoreLog, "LogMiner has started.", new object[0]);
                }

                return true;
            } catch (Exception ex) {
                if (Context.l().VD() != null) {
                    Context.l().VD().a(2, LogEntry.CoreLog, "LogMiner has not started. Exception message:" + StringUtil.xB(ex), new object[0]);
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the smallest registered SCN above the given lower bound,
        /// or the lower bound if there is none.
        /// </summary>
        private string GetMinimumScn(RecordList2<object> scns, string lowerBound)
        {
            // Null entries are skipped. Example: values {300, null, 120, 450} with no lower bound
            // give 120, lower bound 200 gives 300, and lower bound 500 matches none, so 500 is
            // returned.
            string minimum = null;
            ItemEnumerator<object> enumerator = scns.CreateEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    object value = enumerator.Current;
                    if (value == null) {
                        continue;
                    }

                    string scn = StringUtil.SY(value);
                    if (StringUtil.vO(lowerBound) || CompareScn(scn, lowerBound) > 0L) {
                        if (minimum == null || CompareScn(scn, minimum) < 0L) {
                            minimum = scn;
                        }
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            if (StringUtil.vO(minimum)) {
                minimum = lowerBound;
            }

            return minimum;
        }

        /// <summary>Switches the session to the given container.</summary>
        private void SetContainer(string container)
        {
            EvdeFenStatement statement = null;
            ResultSet result = null;
            string sql = null;
            try {
                // Context.bC is applied to the container name, and any failure is rethrown with
                // the full statement text.
                sql = "alter session set container=" + Context.bC(container);
                statement = Context.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(sql), 1));
                result = Context.CreateTable(statement, new TypedValueList(), 0);
            } catch (Exception ex) {
                throw new DetailedException("[Oracle CDC]", StringUtil.ro("Alter session set container failed. {0}", sql), ex);
            } finally {
                if (result != null) {
                    result.Close();
                }

                if (statement != null) {
                    statement.wh();
                }
            }
        }

        /// <summary>
        /// Determines whether LogMiner reports metadata changes of the source table
        /// after the given SCN.
        /// </summary>
        private bool HasMetadataChanges(ColumnKey table, string scn)
        {
            EvdeFenStatement statement = null;
            ResultSet result = null;
            SqlBuilder sql = new SqlBuilder();
            // CreateRedoQuery reports STATUS = 2 rows for this table after the SCN as a dictionary
            // mismatch; the SCN is embedded as an escaped string literal rather than bound.
            sql.NM("SELECT 1 FROM V$LOGMNR_CONTENTS WHERE STATUS = 2");
            sql.NM(" AND SCN > '").NM(EscapeLiteral(scn)).NM("'");
            sql.NM(" AND SEG_OWNER = '").NM(EscapeLiteral(table.GetSchema())).NM("'");
            sql.NM(" AND TABLE_NAME = '").NM(EscapeLiteral(table.GetTable())).NM("'");
            try {
                statement = Context.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(sql.ToString()), 1));
                result = Context.CreateTable(statement, null, 0);
                // The result is the first result.HasError() call, the call GetRedoLogFiles uses to
                // step through rows. Failures during cleanup are swallowed in the finally blocks.
                return result.HasError();
            } finally {
                if (statement != null) {
                    try {
                        statement.wh();
                    } catch (Exception) {
                    }
                }

                if (result != null) {
                    try {
                        result.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Executes a block that adds the log files and starts LogMiner.
        /// </summary>
        private void StartLogMiner(string[] logFiles, string scn)
        {
            EvdeFenStatement statement = null;
            SqlBuilder sql = new SqlBuilder();
            sql.NM("BEGIN ");
            // Every file is added with AddFileOption, and START_LOGMNR follows in the same
            // anonymous block, executed by a single call; any failure is wrapped as "Failed to
            // start the LogMiner".
            for (int index = 0; index < logFiles.Length; index++) {
                sql.NM("DBMS_LOGMNR.ADD_LOGFILE(LOGFILENAME => '").NM(EscapeLiteral(logFiles[index]));
                sql.NM("' , OPTIONS => ").NM((object)AddFileOption).NM(" );");
            }

            sql.NM("DBMS_LOGMNR.START_LOGMNR(OPTIONS => ");
            // The two option flags occupy distinct bits, so their sum, 18, equals their bitwise
            // OR.
            sql.NM((object)(DictionaryFromOnlineCatalog + CommittedDataOnly));
            sql.NM("").NM(scn).NM(");");
            sql.NM("END;");
            try {
                statement = Context.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(sql.ToString()), 1));
                Context.CreateTable(statement, null, 0);
            } catch (Exception ex) {
                throw new DetailedException("[Oracle CDC]", "Failed to start the LogMiner", ex);
            } finally {
                if (statement != null) {
                    try {
                        statement.wh();
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>Get the Redo log files.</summary>
        private string[] GetRedoLogFiles(string scn)
        {
            RecordList2<string> files = new RecordList2<string>();
            EvdeFenStatement statement = null;
            ResultSet result = null;
            try {
                TypedValueList parameters = new TypedValueList();
                parameters.Add(new TypedValue("@1", (object)scn));
                // This lists archived logs that are still available (STATUS 'A') and not standby
                // copies, whose range ends after scn, in log sequence order; each row read adds
                // one file name.
                string archivedSql = "SELECT NAME FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? and STANDBY_DEST = 'NO' order by SEQUENCE#";
                statement = Context.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(archivedSql), 1));
                result = Context.CreateTable(statement, parameters, 0);
                while (result.HasError()) {
                    files.Add((string)result.GetColumnValue(0));
                }

                // The member of an online log group that is not yet archived is appended after the
                // archived files.
                string onlineSql = "SELECT b.MEMBER,a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                statement = Context.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(onlineSql), 1));
                result = Context.CreateTable(statement, null, 0);
                if (result.HasError()) {
                    files.Add((string)result.GetColumnValue(0));
                }
            } catch (Exception ex) {
                throw new DetailedException("[Oracle CDC]", "Failed to get the redo log files", ex);
            } finally {
                if (result != null) {
                    result.Close();
                }

                if (statement != null) {
                    statement.wh();
                }
            }

            return StringUtil.IY(files);
        }

        /// <summary>Returns left - right.</summary>
        private long CompareScn(string left, string right)
        {
            // Callers read a positive result as "left is the later SCN" and zero as equal;
            // StringUtil.tH gets long.MaxValue as its second argument on both sides.
            return StringUtil.tH(left, long.MaxValue) - StringUtil.tH(right, long.MaxValue);
        }

        /// <summary>Gets the end SCN, the latest SCN value in the data source.</summary>
        private string QueryEndScn()
        {
            EvdeFenStatement statement = null;
            ResultSet result = null;
            try {
                string sql;
                // Which query runs depends on Context.logSettings.v.I being above 10: CURRENT_SCN
                // of V$DATABASE if so, otherwise the first change of the unarchived online log.
                if (Context.logSettings.v.I > 10) {
                    sql = "SELECT CURRENT_SCN FROM V$DATABASE";
                } else {
                    sql = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                }

                statement = Context.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(sql), 1));
                result = Context.CreateTable(statement, null, 0);
                if (result.HasError()) {
                    string value = StringUtil.SY(result.GetColumnValue(0));
                    // One is subtracted from the value read, so a reported 9000 gives an end SCN
                    // of 8999; with no row, the method returns null.
                    return StringUtil.vk(StringUtil.tH(value, 1L) - 1L);
                }
            } catch (Exception ex) {
                throw new DetailedException("[Oracle CDC]", "Failed to get the end SCN", ex);
            } finally {
                if (result != null) {
                    result.Close();
                }

                if (statement != null) {
                    statement.wh();
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the SCN to start the analysis from, using the archived logs
        /// and, if none are valid, the online redo logs.
        /// </summary>
        private string ResolveStartScn(string scn)
        {
            string resolved = null;
            EvdeFenStatement statement = null;
            ResultSet result = null;
            try {
                TypedValueList parameters = new TypedValueList();
                parameters.Add(new TypedValue("@1", (object)scn));
                // MIN(FIRST_CHANGE#) over archived logs ending after scn gives the oldest SCN they
                // still cover, and the larger of that value and scn is kept. Example: scn 100 with
                // logs starting at 150 gives 150, while scn 200 gives 200.
                string archivedSql = "SELECT MIN(FIRST_CHANGE#) FROM V$ARCHIVED_LOG WHERE STATUS = 'A' and NEXT_CHANGE# > ? and STANDBY_DEST = 'NO' order by SEQUENCE#";
                statement = Context.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(archivedSql), 1));
                result = Context.CreateTable(statement, parameters, 0);
                if (result.HasError()) {
                    string firstChange = (string)result.GetRawValue(0, 16);
                    if (CompareScn(scn, firstChange) >= 0L) {
                        resolved = scn;
                    } else {
                        resolved = firstChange;
                    }
                }

                // When the archived logs gave nothing, the first change of the unarchived online
                // log is compared the same way.
                if (StringUtil.vO(resolved)) {
                    string onlineSql = "SELECT a.FIRST_CHANGE# from V$LOG a left join V$LOGFILE b on a.GROUP# = b.GROUP# where a.ARCHIVED = 'NO'";
                    statement = Context.CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(onlineSql), 1));
                    result = Context.CreateTable(statement, null, 0);
                    if (result.HasError()) {
                        string firstChange = (string)result.GetRawValue(0, 16);
                        if (CompareScn(scn, firstChange) >= 0L) {
                            resolved = scn;
                        } else {
                            resolved = firstChange;
                        }
                    }
                }
            } catch (Exception ex) {
                throw new DetailedException("[Oracle CDC]", "Failed to get the Start Position", ex);
            } finally {
                if (result != null) {
                    result.Close();
                }

                if (statement != null) {
                    statement.wh();
                }
            }

            // When the logs begin after the requested SCN, the start moves to the smallest
            // registered SCN above the resolved value, or stays at the resolved value when no
            // registered SCN is higher.
            if (CompareScn(resolved, scn) > 0L) {
                resolved = GetMinimumScn(registeredScns, resolved);
            }

            return resolved;
        }

        /// <summary>Formats the SQL with the replication parameter names.</summary>
        private string FormatSql(string sql)
        {
            // The pattern passed to dialect.r matches the @replparam1 and @replparam2 names that
            // CreateRedoQuery creates.
            NameCaseOptions dialect = NameCaseOptions.cjg;
            dialect.r("@replparam{0}");
            IdentifierFormatter formatter = IdentifierFormatter.I();
            formatter.z(dialect);
            return formatter.Ak(ParsedStatement.ParseSingle(sql).GetNode());
        }

        /// <summary>Doubles single quotes so the value can be placed inside a SQL string literal.</summary>
        protected internal static string EscapeLiteral(string value)
        {
            // Example: it's becomes it''s.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// This LogMiner column appears in every generated query and is returned by GetScnColumn.
        /// </summary>
        protected internal static string ScnColumn = "SCN";
        /// <summary>
        /// startScn takes this value when no SCN is registered, and PrepareReplication tests
        /// startScn against it before starting LogMiner.
        /// </summary>
        private static string InitialScn = "0";
        private static int AddFileOption = 3;
        private static int DictionaryFromOnlineCatalog = 16;
        private static int CommittedDataOnly = 2;
        /// <summary>
        /// This is the root container of an Oracle multitenant database, entered when
        /// Context.logSettings.V is set and A is not.
        /// </summary>
        private static string RootContainer = "CDB$ROOT";
    }
}
