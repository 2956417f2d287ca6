/*
 * Reads a row's primary and secondary integers from the Record2 that the cursor's f() returns,
 * using p() and R() respectively.
 */
namespace App.Querying
{
    internal class ColumnReader : ColumnReaderBase
    {
        public ColumnReader(Row row, Mapping mapping, Schema schema) : base(row, mapping, schema) { }

        protected override int ReadPrimary(RowCursor<Row> cursor)
        {
            // If f() returns an object that is not a Record2, this cast throws
            // InvalidCastException.
            Record2 record = (Record2)cursor.f();
            int value = record.p();
            return value;
        }

        protected override int ReadSecondary(RowCursor<Row> cursor)
        {
            Record2 record = (Record2)cursor.f();
            int value = record.R();
            return value;
        }
    }
}
