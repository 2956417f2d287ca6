/*
 * Declares the six-column PrimaryKeys catalog table. Catalog, schema, table and column read source
 * fields in mixed-case names, and KEY_SEQ and PK_NAME read fields of their own name.
 */
namespace Compression
{
  internal sealed class PrimaryKeysTable : MetadataTable
  {
    public override string GetTableName()
    {
      string str = "PrimaryKeys";
      return str;
    }
    public override void DefineColumns()
    {
      this.AddColumn(1, "TABLE_CAT", imc.N, "CatalogName");
      this.AddColumn(2, "TABLE_SCHEM", imc.N, "SchemaName");
      this.AddColumn(3, "TABLE_NAME", imc.N, "TableName");
      this.AddColumn(4, "COLUMN_NAME", imc.N, "ColumnName");
      this.AddColumn(5, "KEY_SEQ", imc.M, "KEY_SEQ");
      this.AddColumn(6, "PK_NAME", imc.N, "PK_NAME");
      this.EnsureRows();
    }
  }
}
