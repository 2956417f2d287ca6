/*
 * Builds a query for LogMiner-based Oracle change capture that returns only the latest captured
 * change of each primary-key value, together with a deleted flag. It inherits SCN bookkeeping,
 * LogMiner start-up and statement rewriting from LogMinerCdcBase, whose CreateRedoQuery calls
 * BuildSelectSql and binds the SCN parameter. The query joins every change row (subQuery1) to the
 * SCN and SEQUENCE# of the newest change per key (subQuery2), so earlier changes of the same key
 * drop out. The LogMiner filter appears twice, so CreateRedoQuery binds the same SCN value to two
 * parameters for this class.
 */
namespace DataProvider {

    internal class DeleteFlagCdcSource : LogMinerCdcBase
    {
        public DeleteFlagCdcSource(OracleDataAccessor context) : base(context)
        {
        }

        /// <summary>
        /// Returns the SQL statement that reads the latest change of each row
        /// from LogMiner together with a deleted flag.
        /// </summary>
        public override string BuildSelectSql(string schema, string table, RecordList2<string> columns, ConnectionDescriptor[] keys, ConnectionSettings5[] columnInfos, bool quoteNames)
        {
            // The unprocessed names are kept because the SEG_OWNER and TABLE_NAME filters compare
            // against them. The schema and table parameters are then reassigned to their
            // Context.bC form, escaped, for the 'schema.table.column' literals handed to
            // DBMS_LOGMNR.MINE_VALUE.
            string schemaName = schema;
            string tableName = table;
            schema = EscapeLiteral(Context.bC(schema));
            table = EscapeLiteral(Context.bC(table));
            // This filter is shared by both subqueries and admits only DML rows of this table with
            // an SCN above the single ? marker. At both places it is used, the escaped unprocessed
            // schema and table names are supplied for the {0} and {1} placeholders.
            string fromClause =
                " FROM V$LOGMNR_CONTENTS" +
                " WHERE SEG_OWNER = '{0}'" +
                " AND TABLE_NAME = '{1}'" +
                " AND OPERATION IN ('DELETE','INSERT','UPDATE')" +
                " AND " + LogMinerCdcBase.ScnColumn + " > ?";
            SqlBuilder sql = new SqlBuilder();
            // The outer select list is SCN, the deleted flag, then the requested columns in order,
            // and each name must match an alias produced inside subQuery1.
            sql.NM("SELECT ").NM(LogMinerCdcBase.ScnColumn).NM(", ");
            sql.NM("_cdatasync_deleted").NM(", ");
            // Column names go through Context.bC only when quoteNames is set, and CreateRedoQuery
            // sets it only for an expanded wildcard list.
            for (int index = 0; index < columns.Length(); index++) {
                sql.NM(quoteNames ? Context.bC(columns.GetAt(index)) : columns.GetAt(index));
                if (index != columns.Length() - 1) {
                    sql.NM(", ");
                }
            }

            sql.NM(" FROM (");
            sql.NM("SELECT ").NM(LogMinerCdcBase.ScnColumn);
            // A DELETE row yields 1 and an INSERT or UPDATE row yields 0, so a consumer can tell
            // whether the key's last change removed it.
            sql.NM(", CASE WHEN OPERATION = 'DELETE' THEN 1 ELSE 0 END AS ");
            sql.NM("_cdatasync_deleted").NM(", ");
            // SEQUENCE# is carried so the join can tell apart several changes that share one SCN.
            sql.NM("SEQUENCE#, ");
            for (int index = 0; index < columns.Length(); index++) {
                string column = quoteNames ? Context.bC(columns.GetAt(index)) : columns.GetAt(index);
                // If the column's metadata reports GetPort() 6 or 5, the mined text is converted
                // according to GetDateTypeCode. Other columns, and columns missing from
                // columnInfos, are returned as mined text.
                ConnectionSettings5 info = FindColumn(columnInfos, columns.GetAt(index));
                if (info != null && (info.GetPort() == 6 || info.GetPort() == 5)) {
                    // GetDateTypeCode returns only 1 to 4, so one of the three branches always
                    // writes the CASE opening before END AS is appended.
                    int typeCode = GetDateTypeCode(info.ResolveName("SystemDataType"));
                    if (typeCode == 3) {
                        // For a DELETE the value is mined from UNDO_VALUE, so a deleted row still
                        // reports the values it had; otherwise the value comes from REDO_VALUE.
                        // Code 3 uses TO_TIMESTAMP_TZ with Context.logSettings.P as its second
                        // argument.
                        sql.NM("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(column).NM("') ").NM(", '").NM(Context.logSettings.P).NM("')");
                        sql.NM("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(column).NM("') ").NM(", '").NM(Context.logSettings.P).NM("')");
                    } else if (typeCode == 1 || typeCode == 2) {
                        // Codes 1 and 2 share TO_TIMESTAMP with Context.logSettings.axt, while
                        // code 4 uses TO_TIMESTAMP with Context.logSettings.s.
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

            // This closes subQuery1 with the shared filter, which holds the first of the
            // statement's two ? markers.
            sql.NM(StringUtil.rb(fromClause, new string[] { EscapeLiteral(schemaName), EscapeLiteral(tableName) }));
            // The RIGHT JOIN keeps every latest-change row found by subQuery2 and attaches the
            // column values of the matching change row from subQuery1.
            sql.NM(") subQuery1 RIGHT JOIN (");
            sql.NM("SELECT ").NM(LogMinerCdcBase.ScnColumn).NM(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
            sql.NM("SELECT ").NM(LogMinerCdcBase.ScnColumn).NM(", SEQUENCE#, ");
            // Extract the latest changed row using Oracle's analytic function ROW_NUMBER() OVER (PARTITION BY ...)
            sql.NM("ROW_NUMBER() OVER(PARTITION BY ");
            // Partitioning by all primary-key columns (from GetReference) groups each key value's
            // changes, and ordering by SCN then SEQUENCE# descending numbers the newest change 1.
            // Example: key 7 updated at SCN 100 with sequence 4 and deleted at SCN 105 with
            // sequence 9 keeps only 105/9, so the result row has _cdatasync_deleted 1 and the UNDO
            // values.
            for (int index = 0; index < keys.Length; index++) {
                sql.NM(quoteNames ? Context.bC(keys[index].GetReference()) : keys[index].GetReference());
                if (index != keys.Length - 1) {
                    sql.NM(",");
                }
            }

            sql.NM(" ORDER BY ").NM(LogMinerCdcBase.ScnColumn).NM(" desc, SEQUENCE# desc) AS _INDEX FROM (");
            sql.NM("SELECT ").NM(LogMinerCdcBase.ScnColumn).NM(", SEQUENCE#, ");
            // The innermost subquery mines only the key columns, using the same UNDO/REDO choice
            // and datetime conversion as subQuery1, so a delete's partition values match those of
            // the key's earlier inserts and updates.
            for (int index = 0; index < keys.Length; index++) {
                string keyColumn = quoteNames ? Context.bC(keys[index].GetReference()) : keys[index].GetReference();
                ConnectionSettings5 info = FindColumn(columnInfos, keys[index].GetReference());
                if (info != null && (info.GetPort() == 6 || info.GetPort() == 5)) {
                    int typeCode = GetDateTypeCode(info.ResolveName("SystemDataType"));
                    if (typeCode == 3) {
                        sql.NM("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(keyColumn).NM("') ").NM(", '").NM(Context.logSettings.P).NM("')");
                        sql.NM("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(keyColumn).NM("') ").NM(", '").NM(Context.logSettings.P).NM("')");
                    } else if (typeCode == 1 || typeCode == 2) {
                        sql.NM("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(keyColumn).NM("') ").NM(", '").NM(Context.logSettings.axt).NM("')");
                        sql.NM("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(keyColumn).NM("') ").NM(", '").NM(Context.logSettings.axt).NM("')");
                    } else if (typeCode == 4) {
                        sql.NM("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(keyColumn).NM("') ").NM(", '").NM(Context.logSettings.s).NM("')");
                        sql.NM("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(keyColumn).NM("') ").NM(", '").NM(Context.logSettings.s).NM("')");
                    }

                    sql.NM("END AS ").NM(keyColumn);
                } else {
                    sql.NM("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                    sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(keyColumn).NM("') ");
                    sql.NM("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                    sql.NM("'").NM(schema).NM(".").NM(table).NM(".").NM(keyColumn).NM("') ");
                    sql.NM("END AS ").NM(keyColumn);
                }

                if (index != keys.Length - 1) {
                    sql.NM(", ");
                }
            }

            // This second use of the shared filter is why CreateRedoQuery adds a second SCN
            // parameter, and only for this class.
            sql.NM(StringUtil.rb(fromClause, new string[] { EscapeLiteral(schemaName), EscapeLiteral(tableName) }));
            // Only the newest change per key survives this filter.
            sql.NM(")) WHERE _INDEX = 1");
            // The join needs SCN and SEQUENCE# together to identify the one change row that
            // subQuery2 picked as newest.
            sql.NM(") subQuery2 ON subQuery1.").NM(LogMinerCdcBase.ScnColumn).NM("  = subQuery2.LAST_SCN");
            sql.NM(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");
            return sql.ToString();
        }
    }
}
