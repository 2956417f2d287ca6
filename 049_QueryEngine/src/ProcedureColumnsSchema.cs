/*
 * Defines the 19-column layout for procedure-column catalog results and names it ProcedureColumns.
 * DefineColumns registers each column in ordinal order and then creates the row list, so it must
 * run before any row is added.
 */
namespace QueryEngine
{
    internal sealed class ProcedureColumnsSchema : SchemaTableBase {
        public override void DefineColumns() {
            AddColumn(1, "PROCEDURE_CAT", SchemaColumnType.Text, "PROCEDURE_CAT");
            AddColumn(2, "PROCEDURE_SCHEM", SchemaColumnType.Text, "PROCEDURE_SCHEM");
            AddColumn(3, "PROCEDURE_NAME", SchemaColumnType.Text, "PROCEDURE_NAME");
            AddColumn(4, "COLUMN_NAME", SchemaColumnType.Text, "COLUMN_NAME");
            AddColumn(5, "COLUMN_TYPE", SchemaColumnType.SmallInt, "COLUMN_TYPE");
            AddColumn(6, "DATA_TYPE", SchemaColumnType.SmallInt, "DATA_TYPE");
            AddColumn(7, "TYPE_NAME", SchemaColumnType.Text, "TYPE_NAME");
            AddColumn(8, "COLUMN_SIZE", SchemaColumnType.Integer, "COLUMN_SIZE");
            AddColumn(9, "BUFFER_LENGTH", SchemaColumnType.Integer, "BUFFER_LENGTH");
            // DECIMAL_DIGITS and REMARKS use the lowercase source names scale and description.
            // Most other columns use their own names.
            AddColumn(10, "DECIMAL_DIGITS", SchemaColumnType.SmallInt, "scale");
            // NUM_PREC_RADIX, COLUMN_DEF, SQL_DATETIME_SUB and CHAR_OCTET_LENGTH are registered
            // with an empty source name.
            AddColumn(11, "NUM_PREC_RADIX", SchemaColumnType.SmallInt, "");
            AddColumn(12, "NULLABLE", SchemaColumnType.SmallInt, "NULLABLE");
            AddColumn(13, "REMARKS", SchemaColumnType.Text, "description");
            AddColumn(14, "COLUMN_DEF", SchemaColumnType.Text, "");
            AddColumn(15, "SQL_DATA_TYPE", SchemaColumnType.SmallInt, "SQL_DATA_TYPE");
            AddColumn(16, "SQL_DATETIME_SUB", SchemaColumnType.SmallInt, "");
            AddColumn(17, "CHAR_OCTET_LENGTH", SchemaColumnType.Integer, "");
            AddColumn(18, "ORDINAL_POSITION", SchemaColumnType.Integer, "ORDINAL_POSITION");
            AddColumn(19, "IS_NULLABLE", SchemaColumnType.Text, "IS_NULLABLE");
            this.EnsureRows();
        }
        public override string TableName {
            get {
                return "ProcedureColumns";
            }
        }
        private int odbcVersion = 3;
        private bool includeCatalogs = true;
        private bool useMetadataId = false;
    }
}
