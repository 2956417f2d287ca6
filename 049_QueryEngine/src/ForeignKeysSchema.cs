/*
 * Defines the 14-column result layout for foreign-key catalog queries and reports the table name
 * ForeignKeys. Each column uses its own name as its source name. Rows are added through the base
 * class, which must run DefineColumns first so the cells line up with these ordinals.
 */
namespace QueryEngine
{
    internal sealed class ForeignKeysSchema : SchemaTableBase {
        /// <summary>
        /// KEY_SEQ, UPDATE_RULE, DELETE_RULE and DEFERRABILITY are small integers. Every other
        /// column is text of the base class's fixed text size.
        /// </summary>
        public override void DefineColumns() {
            AddColumn(1, "PKTABLE_CAT", SchemaColumnType.Text, "PKTABLE_CAT");
            AddColumn(2, "PKTABLE_SCHEM", SchemaColumnType.Text, "PKTABLE_SCHEM");
            AddColumn(3, "PKTABLE_NAME", SchemaColumnType.Text, "PKTABLE_NAME");
            AddColumn(4, "PKCOLUMN_NAME", SchemaColumnType.Text, "PKCOLUMN_NAME");
            AddColumn(5, "FKTABLE_CAT", SchemaColumnType.Text, "FKTABLE_CAT");
            AddColumn(6, "FKTABLE_SCHEM", SchemaColumnType.Text, "FKTABLE_SCHEM");
            AddColumn(7, "FKTABLE_NAME", SchemaColumnType.Text, "FKTABLE_NAME");
            AddColumn(8, "FKCOLUMN_NAME", SchemaColumnType.Text, "FKCOLUMN_NAME");
            AddColumn(9, "KEY_SEQ", SchemaColumnType.SmallInt, "KEY_SEQ");
            AddColumn(10, "UPDATE_RULE", SchemaColumnType.SmallInt, "UPDATE_RULE");
            AddColumn(11, "DELETE_RULE", SchemaColumnType.SmallInt, "DELETE_RULE");
            AddColumn(12, "FK_NAME", SchemaColumnType.Text, "FK_NAME");
            AddColumn(13, "PK_NAME", SchemaColumnType.Text, "PK_NAME");
            AddColumn(14, "DEFERRABILITY", SchemaColumnType.SmallInt, "DEFERRABILITY");
            this.EnsureRows();
        }
        public override string TableName {
            get {
                return "ForeignKeys";
            }
        }
    }
}
