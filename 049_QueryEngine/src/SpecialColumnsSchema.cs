/*
 * Defines the eight-column layout for special-column catalog results and names it SpecialColumns.
 * Most cells map to reader-style source names such as ColumnName and NumericScale, while
 * COLUMN_SIZE uses ColumnSizeKey.
 */
namespace QueryEngine
{
    internal sealed class SpecialColumnsSchema : SchemaTableBase {
        public override void DefineColumns() {
            AddColumn(1, "SCOPE", SchemaColumnType.SmallInt, "SCOPE");
            AddColumn(2, "COLUMN_NAME", SchemaColumnType.Text, "ColumnName");
            AddColumn(3, "DATA_TYPE", SchemaColumnType.SmallInt, "DataType");
            AddColumn(4, "TYPE_NAME", SchemaColumnType.Text, "DataTypeName");
            AddColumn(5, "COLUMN_SIZE", SchemaColumnType.Integer, ColumnSizeKey);
            AddColumn(6, "BUFFER_LENGTH", SchemaColumnType.Integer, "BUFFER_LENGTH");
            AddColumn(7, "DECIMAL_DIGITS", SchemaColumnType.SmallInt, "NumericScale");
            AddColumn(8, "PSEUDO_COLUMN", SchemaColumnType.SmallInt, "PSEUDO_COLUMN");
            this.EnsureRows();
        }
        public override string TableName {
            get {
                return "SpecialColumns";
            }
        }
        /// <summary>
        /// Holds the same text as ColumnsSchema.ColumnSizeKeyName.
        /// </summary>
        public static string ColumnSizeKey = "ODBC_COLUMN_TYPE_COLUMN_SIZE";
    }
}
