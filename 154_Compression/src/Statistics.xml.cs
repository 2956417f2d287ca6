/*
 * Declares the thirteen-column Statistics catalog table, whose rows are added through the
 * MetadataTable base.
 */
namespace Compression
{
  internal sealed class StatisticsTable : MetadataTable
  {
    public override string GetTableName()
    {
      string str = "Statistics";
      return str;
    }
    public override void DefineColumns()
    {
      // NON_UNIQUE, TYPE and ORDINAL_POSITION use imc.M (size 2). CARDINALITY and PAGES use imc.A
      // (size 4). The rest use imc.N (size 512).
      this.AddColumn(1, "TABLE_CAT", imc.N, "CatalogName");
      this.AddColumn(2, "TABLE_SCHEM", imc.N, "SchemaName");
      this.AddColumn(3, "TABLE_NAME", imc.N, "TableName");
      this.AddColumn(4, "NON_UNIQUE", imc.M, "NON_UNIQUE");
      this.AddColumn(5, "INDEX_QUALIFIER", imc.N, "");
      this.AddColumn(6, "INDEX_NAME", imc.N, "INDEX_NAME");
      this.AddColumn(7, "TYPE", imc.M, "TYPE");
      this.AddColumn(8, "ORDINAL_POSITION", imc.M, "Ordinal");
      this.AddColumn(9, "COLUMN_NAME", imc.N, "ColumnName");
      this.AddColumn(10, "ASC_OR_DESC", imc.N, "");
      this.AddColumn(11, "CARDINALITY", imc.A, "CARDINALITY");
      this.AddColumn(12, "PAGES", imc.A, "PAGES");
      this.AddColumn(13, "FILTER_CONDITION", imc.N, "FILTER_CONDITION");
      this.EnsureRows();
    }
  }
}
