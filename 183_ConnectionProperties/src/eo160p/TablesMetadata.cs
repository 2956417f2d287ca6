/*
 * Declares the five-column Tables layout, all of kind N, and creates the row store. TABLE_TYPE
 * receives TableTypeKey, and the class also exposes the constants "VIEW" and "TABLE".
 */
namespace eo160p
{
    using System.Runtime.CompilerServices;

    internal sealed class TablesMetadata : MetadataTable
    {
        public static string ViewType = "VIEW";
        public static string TableType = "TABLE";
        public static string TableTypeKey = "ODBC_TABLE_TYPE";

        public override void DefineColumns()
        {
            this.AddColumn(1, "TABLE_CAT", Bqq.N, "catalogname");
            this.AddColumn(2, "TABLE_SCHEM", Bqq.N, "schemaname");
            this.AddColumn(3, "TABLE_NAME", Bqq.N, "tablename");
            this.AddColumn(4, "TABLE_TYPE", Bqq.N, TableTypeKey);
            this.AddColumn(5, "REMARKS", Bqq.N, "");
            this.InitializeRows();
        }

        [SpecialName]
        public override string GetName()
        {
            return "Tables";
        }
    }
}
