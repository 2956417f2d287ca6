/*
 * Declares the eight-column SpecialColumns catalog table, filled with rows through the
 * MetadataTable base.
 */
namespace Compression
{
  internal sealed class SpecialColumnsTable : MetadataTable
  {
    /// <summary>
    /// Holds the same text as ColumnsTable.ColumnSizeColumnKey and is the source name for
    /// COLUMN_SIZE.
    /// </summary>
    public static string ColumnSizeKey = "ODBC_COLUMN_TYPE_COLUMN_SIZE";
    public override string GetTableName()
    {
      string str = "SpecialColumns";
      return str;
    }
    public override void DefineColumns()
    {
      this.AddColumn(1, "SCOPE", imc.M, "SCOPE");
      this.AddColumn(2, "COLUMN_NAME", imc.N, "ColumnName");
      this.AddColumn(3, "DATA_TYPE", imc.M, "DataType");
      this.AddColumn(4, "TYPE_NAME", imc.N, "DataTypeName");
      this.AddColumn(5, "COLUMN_SIZE", imc.A, SpecialColumnsTable.ColumnSizeKey);
      this.AddColumn(6, "BUFFER_LENGTH", imc.A, "BUFFER_LENGTH");
      this.AddColumn(7, "DECIMAL_DIGITS", imc.M, "NumericScale");
      this.AddColumn(8, "PSEUDO_COLUMN", imc.M, "PSEUDO_COLUMN");
      this.EnsureRows();
    }
  }
}
