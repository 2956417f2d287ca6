/*
 * Declares the eight-column Procedures layout and creates the row store. The three NUM_ columns
 * and REMARKS use kind N, so AddColumn gives them type 0x10 and length 50 like the name columns;
 * only PROCEDURE_TYPE uses kind e.
 */
namespace eo160p
{
    using System.Runtime.CompilerServices;

    internal sealed class ProceduresMetadata : MetadataTable
    {
        [SpecialName]
        public override string GetName()
        {
            return "Procedures";
        }

        public override void DefineColumns()
        {
            this.AddColumn(1, "PROCEDURE_CAT", Bqq.N, "PROCEDURE_CAT");
            this.AddColumn(2, "PROCEDURE_SCHEM", Bqq.N, "PROCEDURE_SCHEM");
            this.AddColumn(3, "PROCEDURE_NAME", Bqq.N, "PROCEDURE_NAME");
            this.AddColumn(4, "NUM_INPUT_PARAMS", Bqq.N, "");
            this.AddColumn(5, "NUM_OUTPUT_PARAMS", Bqq.N, "");
            this.AddColumn(6, "NUM_RESULT_SETS", Bqq.N, "");
            this.AddColumn(7, "REMARKS", Bqq.N, "");
            this.AddColumn(8, "PROCEDURE_TYPE", Bqq.e, "PROCEDURE_TYPE");
            this.InitializeRows();
        }
    }
}
