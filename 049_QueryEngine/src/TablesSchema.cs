/*
 * Defines the five-column layout for table catalog results and names it Tables. Catalog, schema
 * and table use lowercase source names, and TABLE_TYPE uses TableTypeKey. TableTypeTable and
 * TableTypeView hold the texts TABLE and VIEW.
 */
namespace QueryEngine
{
    internal sealed class TablesSchema : SchemaTableBase {
        public override void DefineColumns() {
            AddColumn(1, "TABLE_CAT", SchemaColumnType.Text, "catalogname");
            AddColumn(2, "TABLE_SCHEM", SchemaColumnType.Text, "schemaname");
            AddColumn(3, "TABLE_NAME", SchemaColumnType.Text, "tablename");
            AddColumn(4, "TABLE_TYPE", SchemaColumnType.Text, TableTypeKey);
            AddColumn(5, "REMARKS", SchemaColumnType.Text, "");
            this.EnsureRows();
        }
        public override string TableName {
            get {
                return "Tables";
            }
        }
        public static string TableTypeKey = "ODBC_TABLE_TYPE";
        public static string TableTypeTable = "TABLE";
        public static string TableTypeView = "VIEW";
    }
}
