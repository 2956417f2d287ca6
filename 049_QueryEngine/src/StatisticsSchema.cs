/*
 * Defines the 13-column layout for index-statistics catalog results and names it Statistics. Table
 * and column cells map to reader-style source names, and ORDINAL_POSITION maps to Ordinal.
 * INDEX_QUALIFIER and ASC_OR_DESC keep empty source names. DefineColumns creates the row list
 * after registering the columns, so it must run before rows are added.
 */
namespace QueryEngine
{
    internal sealed class StatisticsSchema : SchemaTableBase {
        public override string TableName {
            get {
                return "Statistics";
            }
        }
        public override void DefineColumns() {
            AddColumn(1, "TABLE_CAT", SchemaColumnType.Text, "CatalogName");
            AddColumn(2, "TABLE_SCHEM", SchemaColumnType.Text, "SchemaName");
            AddColumn(3, "TABLE_NAME", SchemaColumnType.Text, "TableName");
            AddColumn(4, "NON_UNIQUE", SchemaColumnType.SmallInt, "NON_UNIQUE");
            AddColumn(5, "INDEX_QUALIFIER", SchemaColumnType.Text, "");
            AddColumn(6, "INDEX_NAME", SchemaColumnType.Text, "INDEX_NAME");
            AddColumn(7, "TYPE", SchemaColumnType.SmallInt, "TYPE");
            // ORDINAL_POSITION is a small integer here, whereas the columns schema declares it as
            // an integer.
            AddColumn(8, "ORDINAL_POSITION", SchemaColumnType.SmallInt, "Ordinal");
            AddColumn(9, "COLUMN_NAME", SchemaColumnType.Text, "ColumnName");
            AddColumn(10, "ASC_OR_DESC", SchemaColumnType.Text, "");
            AddColumn(11, "CARDINALITY", SchemaColumnType.Integer, "CARDINALITY");
            AddColumn(12, "PAGES", SchemaColumnType.Integer, "PAGES");
            AddColumn(13, "FILTER_CONDITION", SchemaColumnType.Text, "FILTER_CONDITION");
            this.EnsureRows();
        }
    }
}
