/*
 * Static helpers for table backup and sync. DropTable, CreateTableCopy, ClearRows and
 * MergeTableRows render a command object with SqlDialect.U(), CreateTableFromColumns uses the
 * "Sqlite" dialect, and MergeIntoTable assembles MERGE text by hand; each runs its statement
 * through oG then lu and, in a finally block, closes the reader and resets the cursor. The three
 * transaction helpers share one pattern: with useTransaction false they only log, otherwise they
 * branch on containsDdl, metaData.ou().d and whether metaData.ow() is null, then log the outcome.
 * The remaining helpers compare names, find column positions and adjust type codes and type names.
 */
using System;

namespace QueryEngine
{


    internal sealed class BackupSqlHelper
    {
        /// <summary>
        /// The case-sensitive path uses ordinal string.Equals, treating two nulls as equal and a
        /// single null as unequal; the other path defers entirely to StringUtil.Ay.
        /// </summary>
        public static bool NamesEqual(string first, string second, bool caseSensitive)
        {
            if (caseSensitive)
            {

                return first == null ? second == null : first.Equals(second);
            }
            return StringUtil.Ay(first, second);
        }

        /// <summary>
        /// Returns the zero-based position of the first matching column, or -1 when none match.
        /// Each column is compared on mu() when that is non-null and on mf() otherwise. Example:
        /// with names a, b, c and name "b", index 0 fails, index 1 matches and 1 is returned.
        /// </summary>
        public static int FindColumnIndex(IColumnInfo[] columns, string name, bool caseSensitive)
        {
            int num = 0;
            IColumnInfo[] columnArray = columns;
            for (int i = 0; i < columnArray.Length; i++)
            {

                IColumnInfo column = columnArray[i];
                if (column.mu() != null ? !NamesEqual(name, column.mu(), caseSensitive) : !NamesEqual(name, column.mf(), caseSensitive))
                {

                    num = checked(num + 1);
                }
                else
                {

                    return num;
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds one column definition per input column, adjusts it for unsigned types and
        /// options.K, then runs a create statement whose text comes from the "Sqlite" dialect
        /// rather than SqlDialect.U().
        /// </summary>
        public static void CreateTableFromColumns(DbSession session, TableInfo table, IColumnInfo[] columns, string firstSetting, string secondSetting, SyncOptions options)
        {
            NodeList<ColumnDefinition> list = new NodeList<ColumnDefinition>();
            int num = 0;
            while (num < columns.Length)
            {

                IColumnInfo column = columns[num];
                ColumnDefinition definition = ColumnSpecFactory.O(column);
                definition.g = true;
                // The type name goes through ToUnsignedType only when session.ou().a is set and
                // StringUtil.Ax accepts the column's "isUnsigned" attribute; type names that
                // ToUnsignedType does not recognize are kept as they are.
                if (session.ou().a && StringUtil.Ax(column.cD("isUnsigned"), false))
                {

                    definition.L = ToUnsignedType(definition.L);
                }
                // With options.K equal to 1, every definition has e cleared.
                if (options.K == 1)
                {

                    definition.e = false;
                }
                list.Add(definition);
                num = checked(num + 1);
            }
            // firstSetting and secondSetting are handed to ca and cE unchanged; this method does
            // not inspect them.
            TableIdentifier createQuery = new TableIdentifier(null);
            createQuery.KP(table);
            createQuery.ca(firstSetting);
            createQuery.cE(secondSetting);
            createQuery.cl(list);
            DbRequest request = new DbRequest(CommandParameter.A(SqlDialect.F("Sqlite").mt(createQuery)), 1);
            IResultCursor cursor = null;
            DataReader reader = null;
            try
            {

                // The reader is obtained only to run the statement; nothing is read from it.
                cursor = session.oG(request);
                reader = session.lu(cursor, new ExecutionContext(), 0);
            }
            finally
            {

                // Close and Reset failures are swallowed, so cleanup does not replace an exception
                // thrown by oG or lu.
                if (reader != null)
                {

                    try
                    {

                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (cursor != null)
                {

                    try
                    {

                        cursor.Reset();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when Eq throws, returns null or returns no columns, so a missing table and
        /// one whose columns cannot be read look the same to the caller.
        /// </summary>
        public static bool TableHasColumns(IExecutionSource source, TableInfo table)
        {
            IColumnInfo[] columns;
            try
            {

                columns = source.Eq(table.I(), table.V(), table.A(), null);
            }
            catch (Exception)
            {
                return false;
            }
            return columns != null && columns.Length > 0;
        }

        public static void DropTable(IExecutionSource source, TableInfo table)
        {
            // Only the table is set on the command; the SQL text comes from the default dialect
            // returned by SqlDialect.U().
            DropTableCommand command = new DropTableCommand(null);
            command.KP(table);
            SqlDialect dialect = SqlDialect.U();
            dialect.n(command);
            DbRequest request = new DbRequest(CommandParameter.A(dialect.C()), 1);
            IResultCursor cursor = null;
            DataReader reader = null;
            try
            {
                cursor = source.oG(request);
                reader = source.lu(cursor, new ExecutionContext(), 0);
            }
            finally
            {

                if (reader != null)
                {

                    try
                    {

                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (cursor != null)
                {

                    try
                    {

                        cursor.Reset();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public static void CreateTableCopy(DatabaseMetaDataBase metaData, TableInfo table, TableInfo sourceTable)
        {
            TableInfo sourceName = null;
            // When the metadata schema k() or the source schema is null, or the two match per Ay,
            // the source is referred to by a TableInfo built from A() alone; otherwise the full
            // sourceTable is used.
            string schema = metaData.k();
            if (schema == null || sourceTable.V() == null || StringUtil.Ay(schema, sourceTable.V()))
            {

                sourceName = new TableInfo(sourceTable.A());
            }
            else
            {

                sourceName = sourceTable;
            }
            // The command is a ColumnAlteration whose source expression is sourceName and whose
            // target is table; the resulting text depends on the dialect.
            ColumnAlteration alteration = new ColumnAlteration(null);
            SourceExpression sourceExpression = new SourceExpression(sourceName);
            alteration.O(sourceExpression);
            alteration.KP(table);
            SqlDialect dialect = SqlDialect.U();
            dialect.n(alteration);
            DbRequest request = new DbRequest(CommandParameter.A(dialect.C()), 1);
            IResultCursor cursor = null;
            DataReader reader = null;
            try
            {

                cursor = metaData.oG(request);
                reader = metaData.lu(cursor, new ExecutionContext(), 0);
            }
            finally
            {

                // Unlike the other helpers, Close and Reset are not guarded here, so an exception
                // from Close propagates out of the finally block and Reset is not reached.
                if (reader != null)
                {

                    reader.Close();
                }
                if (cursor != null)
                {

                    cursor.Reset();
                }
            }
        }

        /// <summary>
        /// Only the table is set on the DeleteSelect; Restore calls this to empty the original
        /// table before copying the backup's rows into it.
        /// </summary>
        public static void ClearRows(DatabaseMetaDataBase metaData, TableInfo table)
        {
            DeleteSelect command = new DeleteSelect(null);
            command.KP(table);
            SqlDialect dialect = SqlDialect.U();
            dialect.n(command);
            DbRequest request = new DbRequest(CommandParameter.A(dialect.C()), 1);
            IResultCursor cursor = null;
            DataReader reader = null;
            try
            {

                cursor = metaData.oG(request);
                reader = metaData.lu(cursor, new ExecutionContext(), 0);
            }
            finally
            {

                if (reader != null)
                {

                    try
                    {

                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (cursor != null)
                {

                    try
                    {

                        cursor.Reset();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Copies rows from sourceTable into targetTable with an insert-from-select. The column
        /// list comes from sourceTable's metadata via Eq and is used for both the insert list and
        /// the select list, so targetTable needs columns with the same mf() names. Example: source
        /// columns id and name give insert columns (id, name) fed by a select of id and name from
        /// the source.
        /// </summary>
        public static void MergeTableRows(DatabaseMetaDataBase metaData, TableInfo sourceTable, TableInfo targetTable)
        {
            IColumnInfo[] columns = metaData.Eq(sourceTable.I(), sourceTable.V(), sourceTable.A(), null);
            NodeList<Expression> list = new NodeList<Expression>();
            int num = 0;
            while (num < columns.Length)
            {

                IColumnInfo column = columns[num];
                ColumnExpression columnExpression = new ColumnExpression(column.mf());
                list.Add(columnExpression);
                num = num + 1;
            }
            JoinStatement select = new JoinStatement(null);
            select.KX(list);
            select.KP(sourceTable);
            InsertSelect insert = new InsertSelect(null);
            insert.KP(targetTable);
            insert.KX(list);
            insert.M(select);
            SqlDialect dialect = SqlDialect.U();
            dialect.n(insert);
            DbRequest request = new DbRequest(CommandParameter.A(dialect.C()), 1);
            IResultCursor cursor = null;
            DataReader reader = null;
            try
            {

                cursor = metaData.oG(request);
                reader = metaData.lu(cursor, new ExecutionContext(), 0);
            }
            finally
            {

                if (reader != null)
                {

                    try
                    {

                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (cursor != null)
                {

                    try
                    {

                        cursor.Reset();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Writes one MERGE statement with target alias D and source alias S, with every column
        /// name taken from mf() and passed through metaData.e. Columns accepted by IsIncludedColumn
        /// form the key condition; the others form the fallback condition and the UPDATE SET list;
        /// all columns go into INSERT. Example: id included and name not gives ON (D.id=S.id) WHEN
        /// MATCHED THEN UPDATE SET D.name=S.name WHEN NOT MATCHED THEN INSERT (id, name) VALUES
        /// (S.id, S.name); with the names as e returns them.
        /// </summary>
        public static void MergeIntoTable(DatabaseMetaDataBase metaData, TableInfo sourceTable, IColumnInfo[] columns, TableInfo targetTable, SyncOptions options)
        {
            string sourceName = metaData.bX(sourceTable);
            string sourceAlias = "S";
            string targetName = metaData.bX(targetTable);
            string targetAlias = "D";
            SqlBuilder keyCondition = new SqlBuilder();
            SqlBuilder fallbackCondition = new SqlBuilder();
            SqlBuilder updateSet = new SqlBuilder();
            SqlBuilder insertColumns = new SqlBuilder();
            SqlBuilder insertValues = new SqlBuilder();
            // Reset for each column; it records whether the column went into the key, so the SET
            // list leaves key columns out.
            bool isKey = false;
            foreach (IColumnInfo column in columns)
            {
                string sourceColumn = metaData.e(column.mf());
                string targetColumn = sourceColumn;
                isKey = false;
                if (IsIncludedColumn(column, options))
                {

                    // The C() > 0 checks place separators only between items, never before the
                    // first.
                    if (keyCondition.C() > 0)
                    {

                        keyCondition.Py(" AND ");
                    }
                    keyCondition.Py(targetAlias).Py(".").Py(targetColumn);
                    keyCondition.Py("=");
                    keyCondition.Py(sourceAlias).Py(".").Py(sourceColumn);
                    isKey = true;
                }
                else
                {

                    if (fallbackCondition.C() > 0)
                    {

                        fallbackCondition.Py(" AND ");
                    }
                    fallbackCondition.Py(targetAlias).Py(".").Py(targetColumn);
                    fallbackCondition.Py("=");
                    fallbackCondition.Py(sourceAlias).Py(".").Py(sourceColumn);
                }
                if (!isKey)
                {

                    if (updateSet.C() > 0)
                    {

                        updateSet.Py(", ");
                    }
                    updateSet.Py(targetAlias).Py(".").Py(targetColumn);
                    updateSet.Py("=");
                    updateSet.Py(sourceAlias).Py(".").Py(sourceColumn);
                }
                if (insertColumns.C() > 0)
                {

                    insertColumns.Py(", ");
                }
                insertColumns.Py(targetColumn);
                if (insertValues.C() > 0)
                {

                    insertValues.Py(", ");
                }
                insertValues.Py(sourceAlias).Py(".").Py(sourceColumn);
            }
            // When metaData.drb.duy is set and options.evq is present, the key condition is
            // rebuilt from evq's primary-key columns and replaces the one built above; the SET and
            // fallback lists keep what the first pass put in them.
            if (metaData.drb.duy && options.evq != null)
            {

                keyCondition = new SqlBuilder();
                ColumnMetadataCollection metadata = options.evq;
                int count = metadata.g();
                int index = 0;
                while (index < count)
                {

                    string sourceColumn = metaData.e(metadata.GetColumnName(index));
                    string targetColumn = sourceColumn;
                    if (metadata.IsPrimaryKey(index))
                    {

                        if (keyCondition.C() > 0)
                        {

                            keyCondition.Py(" AND ");
                        }
                        keyCondition.Py(targetAlias).Py(".").Py(targetColumn);
                        keyCondition.Py("=");
                        keyCondition.Py(sourceAlias).Py(".").Py(sourceColumn);
                    }
                    index++;
                }
            }
            SqlBuilder statement = new SqlBuilder();
            // ON uses the key condition when it has text, else the fallback condition that matches
            // on every non-key column; the WHEN MATCHED THEN UPDATE SET keywords are written only
            // when updateSet has text, and updateSet itself is appended either way, adding nothing
            // when empty.
            statement.Py("MERGE INTO ").Py(targetName).Py(" AS ").Py(targetAlias).Py(" USING ").Py(" ").Py(sourceName)
            .Py(" AS ").Py(sourceAlias).Py(" ON (").Py((keyCondition.C() > 0 ? keyCondition : fallbackCondition)).Py(")")
            .Py(updateSet.C() > 0 ? " WHEN MATCHED THEN UPDATE SET " : "").Py(updateSet).Py(" WHEN NOT MATCHED THEN").Py(" INSERT (").Py(insertColumns).Py(")").Py(" VALUES (").Py(insertValues)
            .Py(");");
            DbRequest request = new DbRequest(CommandParameter.A(statement.ToString()), 1);
            IResultCursor cursor = null;
            DataReader reader = null;
            try
            {
                cursor = metaData.oG(request);
                reader = metaData.lu(cursor, new ExecutionContext(), 0);
            }
            finally
            {

                if (reader != null)
                {

                    try
                    {

                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (cursor != null)
                {

                    try
                    {

                        cursor.Reset();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns the columns at the given positions in the order of indexes, skipping entries of
        /// -1, the value FindColumnIndex returns for no match. Example: indexes [2, -1, 0] give
        /// columns[2] then columns[0].
        /// </summary>
        public static IColumnInfo[] SelectColumns(IColumnInfo[] columns, int[] indexes)
        {
            ItemList<IColumnInfo> selected = new ItemList<IColumnInfo>();
            int num = 0;
            while (num < indexes.Length)
            {

                if (indexes[num] != -1)
                {

                    selected.Add(columns[indexes[num]]);
                }
                num = num + 1;
            }
            return selected.ToArray();
        }

        /// <summary>
        /// Moves a type code one step along 2, 10, 11, 12, the same codes ToUnsignedType handles;
        /// 12 and any other code come back unchanged. Example: 10 gives 11.
        /// </summary>
        public static int WidenTypeCode(int typeCode)
        {
            switch (typeCode)
            {

                case 2:
                {

                    return 10;
                }

                case 10:
                {

                    return 11;
                }

                case 11:
                {

                    return 12;
                }
            }
            return typeCode;
        }

        public static string ToUnsignedType(string typeName)
        {
            // IdentifierValidator.W turns the type name into a code; codes 2, 10, 11 and 12 map to
            // the unsigned names below, and any other code returns typeName as passed.
            int typeCode = IdentifierValidator.W(typeName);
            switch (typeCode)
            {

                case 2:
                {

                    return "UNSIGNED TINYINT";
                }

                case 10:
                {

                    return "UNSIGNED SMALLINT";
                }

                case 11:
                {

                    return "UNSIGNED INTEGER";
                }

                case 12:
                {

                    return "UNSIGNED BIGINT";
                }
            }
            return typeName;
        }

        /// <summary>
        /// When options.N is not 1 the result is the column's own Xy(); when it is 1, the column's
        /// mf() name is checked against each entry of options.evr with Ay, and a null list means no
        /// column is included.
        /// </summary>
        public static bool IsIncludedColumn(IColumnInfo column, SyncOptions options)
        {
            if (options.N != 1)
            {

                return column.Xy();
            }
            string columnName = column.mf();
            if (options.evr != null)
            {

                string[] keyColumns = options.evr;
                for (int i = 0; i < keyColumns.Length; i++)
                {

                    if (StringUtil.Ay(columnName, keyColumns[i]))
                    {

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// When useTransaction is false the helper only logs. Otherwise, with containsDdl set and
        /// ou().d true, oo is called only if ow() is null; with ou().d false, ob is called if ow()
        /// is non-null and the call is reported as skipped; without containsDdl, oo is called only
        /// if ow() is null.
        /// </summary>
        public static void BeginBackupTransaction(DatabaseMetaDataBase metaData, bool containsDdl, bool useTransaction, ILogSink2 logSink)
        {
            if (!useTransaction)
            {

                if (logSink != null)
                {

                    logSink.WriteFullList(DatabaseMetaDataBase.dqw, "[" + metaData.oJ() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Skin verify.", new string[] { "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    return;
                }
            }
            else
            {

                bool skipped = false;
                if (containsDdl)
                {

                    if (metaData.ou().d)
                    {

                        if (metaData.ow() == null)
                        {

                            metaData.oo();
                        }
                    }
                    else
                    {

                        if (metaData.ow() != null)
                        {

                            metaData.ob();
                        }
                        skipped = true;
                    }
                }
                else if (metaData.ow() == null)
                {

                    metaData.oo();
                }
                if (logSink != null)
                {

                    ILogSink2 sink = logSink;
                    int level = DatabaseMetaDataBase.dqw;
                    string source = "[" + metaData.oJ() + "|Q-Id]\t[{1}] [Table ContainsDDL] ";
                    // skipped changes only which message is logged.
                    string message = (skipped ? "Commit and skip begin transaction." : "Verify and begin transaction.");
                    sink.WriteFullList(level, source, message, new string[] { "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    return;
                }
            }
        }

        /// <summary>
        /// Same outline as BeginBackupTransaction: in the ou().d branch and in the branch without
        /// containsDdl, ob is called only when ow() is non-null, and the remaining branch is logged
        /// as a skipped commit.
        /// </summary>
        public static void CommitBackupTransaction(DatabaseMetaDataBase metaData, bool containsDdl, bool useTransaction, ILogSink2 logSink)
        {
            if (!useTransaction)
            {

                if (logSink != null)
                {

                    logSink.WriteFullList(DatabaseMetaDataBase.dqw, "[" + metaData.oJ() + "|Q-Id]\t[{1}] [Table ContainsDDL] ", "Skin verify.", new string[] { "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    return;
                }
            }
            else
            {

                bool skipped = false;
                if (containsDdl)
                {

                    if (metaData.ou().d)
                    {

                        if (metaData.ow() != null)
                        {

                            metaData.ob();
                        }
                    }
                    else
                    {

                        if (metaData.ow() == null)
                        {

                            metaData.ob();
                        }
                        skipped = true;
                    }
                }
                else if (metaData.ow() != null)
                {

                    metaData.ob();
                }
                if (logSink != null)
                {

                    ILogSink2 sink = logSink;
                    int level = DatabaseMetaDataBase.dqw;
                    string source = "[" + metaData.oJ() + "|Q-Id]\t[{1}] [Table ContainsDDL] ";
                    string message = (skipped ? "Skip commit transaction" : "Commit transaction.");
                    sink.WriteFullList(level, source, message, new string[] { "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    return;
                }
            }
        }

        /// <summary>
        /// Same branching as the commit helper with oD in place of ob, but all of it runs inside a
        /// try: any exception is written with WriteEntry at level DatabaseMetaDataBase.D and
        /// swallowed, so a caller that rolls back inside a catch block can still rethrow its own
        /// exception.
        /// </summary>
        public static void RollbackBackupTransaction(DatabaseMetaDataBase metaData, bool containsDdl, bool useTransaction, ILogSink2 logSink)
        {
            if (!useTransaction)
            {

                if (logSink != null)
                {

                    logSink.WriteFullList(DatabaseMetaDataBase.dqw, "[" + metaData.oJ() + "|Q-Id]\t[{1}] [Table ContainsDDL] ", "Skin verify.", new string[] { "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    return;
                }
            }
            else
            {

                bool skipped = false;
                try
                {

                    if (containsDdl)
                    {

                        if (metaData.ou().d)
                        {

                            if (metaData.ow() != null)
                            {

                                metaData.oD();
                            }
                        }
                        else
                        {

                            if (metaData.ow() == null)
                            {

                                metaData.oD();
                            }
                            skipped = true;
                        }
                    }
                    else if (metaData.ow() != null)
                    {

                        metaData.oD();
                    }
                    if (logSink != null)
                    {

                        ILogSink2 sink = logSink;
                        int level = DatabaseMetaDataBase.dqw;
                        string source = "[" + metaData.oJ() + "|Q-Id]\t[{1}] [Table ContainsDDL] ";
                        string message = (skipped ? "Skip rollback transaction" : "Rollback transaction.");
                        sink.WriteFullList(level, source, message, new string[] { "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
                    }
                }
                catch (Exception exception)
                {
                    if (logSink != null)
                    {

                        logSink.WriteEntry(DatabaseMetaDataBase.D, "[" + metaData.oJ() + "|Q-Id]\t[SQL |Bulk  ] ", string.Concat("Unable to rollback transaction. Error: ", StringUtil.jE(exception)), "SQL ",
"Bulk  ");
                    }
                }
                return;
            }
        }
    }
}
