/*
 * Declares the six-column PrimaryKeys layout, with KEY_SEQ as kind e and the other columns as kind
 * N, and creates the row store for rows added through MetadataTable.AddRow.
 */
namespace eo160p
{
    using System.Runtime.CompilerServices;

    internal sealed class PrimaryKeysMetadata : MetadataTable
    {
        [SpecialName]
        public override string GetName()
        {
            return "PrimaryKeys";
        }

        public override void DefineColumns()
        {
            this.AddColumn(1, "TABLE_CAT", Bqq.N, "TABLE_CAT");
            this.AddColumn(2, "TABLE_SCHEM", Bqq.N, "TABLE_SCHEM");
            this.AddColumn(3, "TABLE_NAME", Bqq.N, "TABLE_NAME");
            this.AddColumn(4, "COLUMN_NAME", Bqq.N, "COLUMN_NAME");
            this.AddColumn(5, "KEY_SEQ", Bqq.e, "KEY_SEQ");
            this.AddColumn(6, "PK_NAME", Bqq.N, "PK_NAME");
            this.InitializeRows();
        }
    }
}
