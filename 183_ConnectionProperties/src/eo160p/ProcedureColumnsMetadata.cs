/*
 * Declares the 19-column ProcedureColumns layout and creates the row store. The kind sets each
 * column's type and length in AddColumn: names and text use N, codes and small numbers use e, and
 * COLUMN_SIZE, BUFFER_LENGTH, CHAR_OCTET_LENGTH and ORDINAL_POSITION use D. Rows must be added in
 * this column order.
 */
namespace eo160p
{
    using System.Runtime.CompilerServices;

    internal sealed class ProcedureColumnsMetadata : MetadataTable
    {
        public override void DefineColumns()
        {
            this.AddColumn(1, "PROCEDURE_CAT", Bqq.N, "PROCEDURE_CAT");
            this.AddColumn(2, "PROCEDURE_SCHEM", Bqq.N, "PROCEDURE_SCHEM");
            this.AddColumn(3, "PROCEDURE_NAME", Bqq.N, "PROCEDURE_NAME");
            this.AddColumn(4, "COLUMN_NAME", Bqq.N, "COLUMN_NAME");
            this.AddColumn(5, "COLUMN_TYPE", Bqq.e, "COLUMN_TYPE");
            this.AddColumn(6, "DATA_TYPE", Bqq.e, "DATA_TYPE");
            this.AddColumn(7, "TYPE_NAME", Bqq.N, "TYPE_NAME");
            this.AddColumn(8, "COLUMN_SIZE", Bqq.D, "COLUMN_SIZE");
            this.AddColumn(9, "BUFFER_LENGTH", Bqq.D, "BUFFER_LENGTH");
            this.AddColumn(10, "DECIMAL_DIGITS", Bqq.e, "scale");
            this.AddColumn(11, "NUM_PREC_RADIX", Bqq.e, "");
            this.AddColumn(12, "NULLABLE", Bqq.e, "NULLABLE");
            this.AddColumn(13, "REMARKS", Bqq.N, "description");
            this.AddColumn(14, "COLUMN_DEF", Bqq.N, "");
            this.AddColumn(15, "SQL_DATA_TYPE", Bqq.e, "SQL_DATA_TYPE");
            this.AddColumn(0x10, "SQL_DATETIME_SUB", Bqq.e, "");
            this.AddColumn(0x11, "CHAR_OCTET_LENGTH", Bqq.D, "");
            // ORDINAL_POSITION is kind D here, while StatisticsMetadata declares its
            // ORDINAL_POSITION as kind e.
            this.AddColumn(0x12, "ORDINAL_POSITION", Bqq.D, "ORDINAL_POSITION");
            this.AddColumn(0x13, "IS_NULLABLE", Bqq.N, "IS_NULLABLE");
            this.InitializeRows();
        }

        [SpecialName]
        public override string GetName()
        {
            return "ProcedureColumns";
        }
    }
}
