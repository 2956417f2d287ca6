/*
 * Builds a LogMiner query that returns every captured change of one table, not only the latest per
 * key. Each change carries an active flag, its commit time and optionally an operation code.
 * LogMinerCdcBase.CreateRedoQuery calls BuildSelectSql, binds its single SCN parameter and
 * executes the query. The override here wraps the resulting MappedDataReader in a CdcDataReader
 * that receives the two flags given to the constructor, and RequiresOperationFilter returns true,
 * unlike the base.
 */
namespace DataProvider {

    /// <summary>Changed Data Capture module for Oracle CDC with active and operation columns.</summary>
    internal sealed class OperationCdcSource : LogMinerCdcBase
    {
        /// <summary>Whether the operation column is requested.</summary>
        private bool includeOperation;
        /// <summary>Whether the change target column is requested.</summary>
        private bool includeTarget;

        /// <summary>
        /// These flags decide whether _cdatasync_operation is selected, and they are also handed to
        /// CdcDataReader.
        /// </summary>
        public OperationCdcSource(OracleDataAccessor context, bool includeOperation, bool includeTarget) : base(context)
        {
            this.includeOperation = includeOperation;
            this.includeTarget = includeTarget;
        }

        /// <summary>Wraps the LogMiner result in a reader for the requested CDC columns.</summary>
        public override ResultSet CreateRedoQuery(EvdeFenStatement statement, TypedValueList parameters)
        {
            // The cast holds because the base method always returns a MappedDataReader.
            MappedDataReader reader = (MappedDataReader)base.CreateRedoQuery(statement, parameters);
            ResultSet result = new CdcDataReader(reader, includeOperation, includeTarget);
            return result;
        }

        /// <summary>
        /// Returns the SQL statement that reads the changes from LogMiner with
        /// an active flag, the commit time and optionally the operation code.
        /// </summary>
        public override string BuildSelectSql(string schema, string table, RecordList2<string> columns, ConnectionDescriptor[] keys, ConnectionSettings5[] columnInfos, bool quoteNames)
        {
            // As in DeleteFlagCdcSource, the unprocessed names feed the SEG_OWNER and TABLE_NAME
            // filter, while the escaped Context.bC form goes into the MINE_VALUE column paths.
            string schemaName = schema;
            string tableName = table;
            schema = EscapeLiteral(Context.bC(schema));
            table = EscapeLiteral(Context.bC(table));
            // The filter has a single ? marker, matching the one SCN parameter that
            // CreateRedoQuery binds for this class.
            string fromClause =
                " FROM V$LOGMNR_CONTENTS" +
                " WHERE SEG_OWNER = '{0}'" +
                " AND TABLE_NAME = '{1}'" +
                " AND OPERATION IN ('DELETE','INSERT','UPDATE')" +
                " AND " + LogMinerCdcBase.ScnColumn + " > ?";
            SqlBuilder sql = new SqlBuilder();
            // The outer list is SCN, the requested columns, _cdatasync_active, _cdatasync_start
            // and, when requested, _cdatasync_operation, and each name must be an alias produced
            // by the inner select.
            sql.NM("SELECT ").NM(LogMinerCdcBase.ScnColumn).NM(", ");
            for (int index = 0; index < columns.Length(); index++) {
                sql.NM(quoteNames ? Context.bC(columns.GetAt(index)) : columns.GetAt(index));
                if (index != columns.Length() - 1) {
                    sql.NM(", ");
                }
            }

            sql.NM(" ,").NM("_cdatasync_active").NM(", ");
            sql.NM("_cdatasync_start");
            // When both the operation column and the change target column are not included, there is no need to include the operation column.
            if (includeOperation || includeTarget) {
                sql.NM(" ,").NM("_cdatasync_operation");
            }

            sql.NM(" FROM (");
            sql.NM("SELECT ").NM(LogMinerCdcBase.ScnColumn);
            // Deletes are marked inactive (0), while inserts and updates are marked active (1).
            sql.NM(", CASE WHEN OPERATION = 'DELETE' THEN 0 ELSE 1 END AS ");
            sql.NM("_cdatasync_active").NM(", ");
            // This must use the same condition as the outer list, or the outer select would name
            // an alias that does not exist.
            if (includeOperation || includeTarget) {
                // The codes map DELETE to 'D', INSERT to 'I' and UPDATE to 'U'. The filter admits
                // no other operation, so the CASE needs no ELSE.
                sql.NM("CASE OPERATION WHEN 'DELETE' THEN 'D' WHEN 'INSERT' THEN 'I' WHEN 'UPDATE' THEN 'U' END AS ").NM("_cdatasync_operation").NM(", ");
            }

            sql.NM("SEQUENCE#, ");
            // COMMIT_TIMESTAMP is rendered to whole seconds and parsed back, then FROM_TZ labels
            // the value as GMT without shifting its clock time.
            sql.NM("FROM_TZ(TO_TIMESTAMP(TO_CHAR(COMMIT_TIMESTAMP, 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'GMT') AS _cdatasync_start").NM(", ");
            for (int index = 0; index < columns.Length(); index++) {
                string column = quoteNames ? Context.bC(columns.GetAt(index)) : columns.GetAt(index);
                ConnectionSettings5 info = FindColumn(columnInfos, columns.GetAt(index));
                // The datetime conversion and the UNDO_VALUE/REDO_VALUE choice match
                // DeleteFlagCdcSource, so a delete reports the values the row had before it was
                // removed.
                if (info != null && (info.GetPort() == 6 || info.GetPort() == 5)) {
                    int typeCode = GetDateTypeCode(info.ResolveName("SystemDataType"));
                    if (typeCode == 3) {
                        sql.NM("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(column).NM("') ").NM(", '").NM(Context.logSettings.P).NM("')");
                        sql.NM("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(column).NM("') ").NM(", '").NM(Context.logSettings.P).NM("')");
                    } else if (typeCode == 1 || typeCode == 2) {
                        sql.NM("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(column).NM("') ").NM(", '").NM(Context.logSettings.axt).NM("')");
                        sql.NM("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(column).NM("') ").NM(", '").NM(Context.logSettings.axt).NM("')");
                    } else if (typeCode == 4) {
                        sql.NM("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(column).NM("') ").NM(", '").NM(Context.logSettings.s).NM("')");
                        sql.NM("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(column).NM("') ").NM(", '").NM(Context.logSettings.s).NM("')");
                    }

                    sql.NM("END AS ").NM(column);
                } else {
                    sql.NM("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                    sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(column).NM("') ");
                    sql.NM("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                    sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(column).NM("') ");
                    sql.NM("END AS ").NM(column);
                }

                if (index != columns.Length() - 1) {
                    sql.NM(", ");
                }
            }

            sql.NM(StringUtil.rb(fromClause, new string[] { EscapeLiteral(schemaName), EscapeLiteral(tableName) }));
            // The inline view closes with no ranking or join, so every matching change row is
            // returned.
            sql.NM(")");
            return sql.ToString();
        }

        /// <summary>
        /// This tells callers that this source needs the operation filter; the base returns false.
        /// </summary>
        public override bool RequiresOperationFilter()
        {
            return true;
        }
    }
}
