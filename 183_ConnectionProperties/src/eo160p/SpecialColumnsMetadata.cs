/*
 * Declares the eight-column SpecialColumns layout, with SCOPE, DATA_TYPE, DECIMAL_DIGITS and
 * PSEUDO_COLUMN as kind e, COLUMN_SIZE and BUFFER_LENGTH as kind D, and the names as kind N, then
 * creates the row store.
 */
namespace eo160p
{
    using System.Runtime.CompilerServices;

    internal sealed class SpecialColumnsMetadata : MetadataTable
    {
        /// <summary>
        /// Holds the same text as ColumnsMetadata.ColumnSizeKey.
        /// </summary>
        public static string ColumnSizeKey = "ODBC_COLUMN_TYPE_COLUMN_SIZE";

        public override void DefineColumns()
        {
            this.AddColumn(1, "SCOPE", Bqq.e, "SCOPE");
            this.AddColumn(2, "COLUMN_NAME", Bqq.N, "COLUMN_NAME");
            this.AddColumn(3, "DATA_TYPE", Bqq.e, "DATA_TYPE");
            this.AddColumn(4, "TYPE_NAME", Bqq.N, "TYPE_NAME");
            this.AddColumn(5, "COLUMN_SIZE", Bqq.D, ColumnSizeKey);
            this.AddColumn(6, "BUFFER_LENGTH", Bqq.D, "BUFFER_LENGTH");
            this.AddColumn(7, "DECIMAL_DIGITS", Bqq.e, "DECIMAL_DIGITS");
            this.AddColumn(8, "PSEUDO_COLUMN", Bqq.e, "PSEUDO_COLUMN");
            this.InitializeRows();
        }

        [SpecialName]
        public override string GetName()
        {
            return "SpecialColumns";
        }
    }
}
