/*
 * Declares the eight-column Procedures catalog table, whose rows are added through the
 * MetadataTable base.
 */
namespace Compression
{
  internal sealed class ProceduresTable : MetadataTable
  {
    public override string GetTableName()
    {
      string str = "Procedures";
      return str;
    }
    public override void DefineColumns()
    {
      // Only PROCEDURE_TYPE uses imc.M, sized 2. Every other column is declared with imc.N, sized
      // 512.
      this.AddColumn(1, "PROCEDURE_CAT", imc.N, "PROCEDURE_CAT");
      this.AddColumn(2, "PROCEDURE_SCHEM", imc.N, "PROCEDURE_SCHEM");
      this.AddColumn(3, "PROCEDURE_NAME", imc.N, "PROCEDURE_NAME");
      this.AddColumn(4, "NUM_INPUT_PARAMS", imc.N, "");
      this.AddColumn(5, "NUM_OUTPUT_PARAMS", imc.N, "");
      this.AddColumn(6, "NUM_RESULT_SETS", imc.N, "");
      this.AddColumn(7, "REMARKS", imc.N, "");
      this.AddColumn(8, "PROCEDURE_TYPE", imc.M, "PROCEDURE_TYPE");
      this.EnsureRows();
    }
  }
}
