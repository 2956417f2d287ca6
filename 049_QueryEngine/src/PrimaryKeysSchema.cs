/*
 * Defines the six-column primary-key catalog layout and names the result PrimaryKeys. Table and
 * column cells map to source names such as CatalogName and ColumnName. DefineColumns must run
 * before any rows are added.
 */
namespace QueryEngine
{
    internal sealed class PrimaryKeysSchema : SchemaTableBase {
        public override void DefineColumns() {
            AddColumn(1, "TABLE_CAT", SchemaColumnType.Text, "CatalogName");
            AddColumn(2, "TABLE_SCHEM", SchemaColumnType.Text, "SchemaName");
            AddColumn(3, "TABLE_NAME", SchemaColumnType.Text, "TableName");
            AddColumn(4, "COLUMN_NAME", SchemaColumnType.Text, "ColumnName");
            AddColumn(5, "KEY_SEQ", SchemaColumnType.SmallInt, "KEY_SEQ");
            AddColumn(6, "PK_NAME", SchemaColumnType.Text, "PK_NAME");
            this.EnsureRows();
        }
        public override string TableName {
            get {
                return "PrimaryKeys";
            }
        }
    }
}
