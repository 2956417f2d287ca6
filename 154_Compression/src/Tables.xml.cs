/*
 * Declares the five-column Tables catalog table: catalog, schema and name, TABLE_TYPE read under
 * the OdbcTableTypeName key, and REMARKS. All five use imc.N, so AddColumn sizes each at 512.
 */
namespace Compression
{
  internal sealed class TablesTable : MetadataTable
  {
    public static string OdbcTableTypeName = "ODBC_TABLE_TYPE";
    public static string TableTypeValue = "TABLE";
    public static string ViewTypeValue = "VIEW";
    public override string GetTableName()
    {
      string str = "Tables";
      return str;
    }
    public override void DefineColumns()
    {
      this.AddColumn(1, "TABLE_CAT", imc.N, "catalogname");
      this.AddColumn(2, "TABLE_SCHEM", imc.N, "schemaname");
      this.AddColumn(3, "TABLE_NAME", imc.N, "tablename");
      this.AddColumn(4, "TABLE_TYPE", imc.N, TablesTable.OdbcTableTypeName);
      this.AddColumn(5, "REMARKS", imc.N, "");
      this.EnsureRows();
    }
  }
}
