/*
 * Declares the fourteen-column ForeignKeys catalog table. Each output column reads a source field
 * of the same name, and rows are added through the MetadataTable base.
 */
namespace Compression
{
  internal sealed class ForeignKeysTable : MetadataTable
  {
    public override string GetTableName()
    {
      string str = "ForeignKeys";
      return str;
    }
    public override void DefineColumns()
    {
      // KEY_SEQ, UPDATE_RULE, DELETE_RULE and DEFERRABILITY use imc.M, which AddColumn sizes at 2.
      // All other columns use imc.N, sized 512.
      this.AddColumn(1, "PKTABLE_CAT", imc.N, "PKTABLE_CAT");
      this.AddColumn(2, "PKTABLE_SCHEM", imc.N, "PKTABLE_SCHEM");
      this.AddColumn(3, "PKTABLE_NAME", imc.N, "PKTABLE_NAME");
      this.AddColumn(4, "PKCOLUMN_NAME", imc.N, "PKCOLUMN_NAME");
      this.AddColumn(5, "FKTABLE_CAT", imc.N, "FKTABLE_CAT");
      this.AddColumn(6, "FKTABLE_SCHEM", imc.N, "FKTABLE_SCHEM");
      this.AddColumn(7, "FKTABLE_NAME", imc.N, "FKTABLE_NAME");
      this.AddColumn(8, "FKCOLUMN_NAME", imc.N, "FKCOLUMN_NAME");
      this.AddColumn(9, "KEY_SEQ", imc.M, "KEY_SEQ");
      this.AddColumn(10, "UPDATE_RULE", imc.M, "UPDATE_RULE");
      this.AddColumn(11, "DELETE_RULE", imc.M, "DELETE_RULE");
      this.AddColumn(12, "FK_NAME", imc.N, "FK_NAME");
      this.AddColumn(13, "PK_NAME", imc.N, "PK_NAME");
      this.AddColumn(14, "DEFERRABILITY", imc.M, "DEFERRABILITY");
      this.EnsureRows();
    }
  }
}
