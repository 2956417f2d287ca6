/*
 * Declares the nineteen-column ProcedureColumns catalog table. Values are stored positionally
 * through the MetadataTable base, so each row must supply nineteen values in this order.
 */
namespace Compression
{
  internal sealed class ProcedureColumnsTable : MetadataTable
  {
    public override string GetTableName()
    {
      string str = "ProcedureColumns";
      return str;
    }
    public override void DefineColumns()
    {
      // From DATA_TYPE on, the names and kinds match ColumnsTable's columns shifted one place
      // right, with COLUMN_TYPE (imc.M) inserted at position 5.
      this.AddColumn(1, "PROCEDURE_CAT", imc.N, "PROCEDURE_CAT");
      this.AddColumn(2, "PROCEDURE_SCHEM", imc.N, "PROCEDURE_SCHEM");
      this.AddColumn(3, "PROCEDURE_NAME", imc.N, "PROCEDURE_NAME");
      this.AddColumn(4, "COLUMN_NAME", imc.N, "COLUMN_NAME");
      this.AddColumn(5, "COLUMN_TYPE", imc.M, "COLUMN_TYPE");
      this.AddColumn(6, "DATA_TYPE", imc.M, "DATA_TYPE");
      this.AddColumn(7, "TYPE_NAME", imc.N, "TYPE_NAME");
      this.AddColumn(8, "COLUMN_SIZE", imc.A, "COLUMN_SIZE");
      this.AddColumn(9, "BUFFER_LENGTH", imc.A, "BUFFER_LENGTH");
      this.AddColumn(10, "DECIMAL_DIGITS", imc.M, "scale");
      this.AddColumn(11, "NUM_PREC_RADIX", imc.M, "");
      this.AddColumn(12, "NULLABLE", imc.M, "NULLABLE");
      this.AddColumn(13, "REMARKS", imc.N, "description");
      this.AddColumn(14, "COLUMN_DEF", imc.N, "");
      this.AddColumn(15, "SQL_DATA_TYPE", imc.M, "SQL_DATA_TYPE");
      this.AddColumn(16, "SQL_DATETIME_SUB", imc.M, "");
      this.AddColumn(17, "CHAR_OCTET_LENGTH", imc.A, "");
      this.AddColumn(18, "ORDINAL_POSITION", imc.A, "ORDINAL_POSITION");
      this.AddColumn(19, "IS_NULLABLE", imc.N, "IS_NULLABLE");
      this.EnsureRows();
    }
  }
}
