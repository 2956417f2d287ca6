/*
 * Defines the eight-column layout for procedure catalog results under the name Procedures. The
 * input, output and result-set counts and REMARKS are declared as text with empty source names.
 * Only PROCEDURE_TYPE is a small integer.
 */
namespace QueryEngine
{
    internal sealed class ProceduresSchema : SchemaTableBase {
        public override void DefineColumns() {
            AddColumn(1, "PROCEDURE_CAT", SchemaColumnType.Text, "PROCEDURE_CAT");
            AddColumn(2, "PROCEDURE_SCHEM", SchemaColumnType.Text, "PROCEDURE_SCHEM");
            AddColumn(3, "PROCEDURE_NAME", SchemaColumnType.Text, "PROCEDURE_NAME");
            AddColumn(4, "NUM_INPUT_PARAMS", SchemaColumnType.Text, "");
            AddColumn(5, "NUM_OUTPUT_PARAMS", SchemaColumnType.Text, "");
            AddColumn(6, "NUM_RESULT_SETS", SchemaColumnType.Text, "");
            AddColumn(7, "REMARKS", SchemaColumnType.Text, "");
            AddColumn(8, "PROCEDURE_TYPE", SchemaColumnType.SmallInt, "PROCEDURE_TYPE");
            this.EnsureRows();
        }
        public override string TableName {
            get {
                return "Procedures";
            }
        }
    }
}
