/*
 * Builds a table catalog result in ODBC column order. There is no AddResult override, so items are
 * stored as given and values come straight from each item's catalogname, schemaname and tablename
 * attributes and the attribute named by ODBC_TABLE_TYPE. REMARKS has no source attribute and reads
 * as empty text on every row.
 */
using CalendarEvents;

namespace TorreDex
{
    internal sealed class OdbcTablesResult : OdbcRSBResult
    {
        /// <summary>
        /// Attribute name that holds a row's table type. ODBC_TABLE_TYPE_TABLE and
        /// ODBC_TABLE_TYPE_VIEW are the two type strings defined here for it.
        /// </summary>
        public static string ODBC_TABLE_TYPE = "ODBC_TABLE_TYPE";
        public static string ODBC_TABLE_TYPE_TABLE = "TABLE";
        public static string ODBC_TABLE_TYPE_VIEW = "VIEW";


        private const int TABLE_CAT = 1;
        private const int TABLE_SCHEM = 2;
        private const int TABLE_NAME = 3;
        private const int TABLE_TYPE = 4;
        private const int REMARKS = 5;

        public override string TableName
        {
            get { return "Tables"; }
        }

        public override void Initialize()
        {
            base.AddColumnDefine(
                    TABLE_CAT,
                    "TABLE_CAT",
                    ColumnType.Varchar,
                    "catalogname"
                );

            base.AddColumnDefine(
                    TABLE_SCHEM,
                    "TABLE_SCHEM",
                    ColumnType.Varchar,
                    "schemaname"
                );

            base.AddColumnDefine(
                    TABLE_NAME,
                    "TABLE_NAME",
                    ColumnType.Varchar,
                    "tablename"
                );
            base.AddColumnDefine(
                    TABLE_TYPE,
                    "TABLE_TYPE",
                    ColumnType.Varchar,
                    OdbcTablesResult.ODBC_TABLE_TYPE
                );
            base.AddColumnDefine(
                    REMARKS,
                    "REMARKS",
                    ColumnType.Varchar,
                    string.Empty
                );
        }
    }
}
