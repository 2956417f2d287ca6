/*
 * Keeps a row's 64-bit value in a field when no RowSource is attached, and otherwise eight bytes
 * past the row's offset in that source. Advance moves the offset in twelve-byte steps.
 */
namespace XmlDataProvider
{
    internal sealed class TableRow : RowBase
    {
        private long value;

        public TableRow(RowSource source, int offset) : base(source, offset)
        {
        }

        public TableRow()
        {
        }

        public long ReadValue()
        {
            long result;
            bool hasSource = !(this.Source is null);
            if (!hasSource)
            {
                result = this.value;
            }
            else
            {
                result = this.Source.ReadInt64(this.Offset + 8);
            }
            return result;
        }

        public void WriteValue(long newValue)
        {
            bool hasSource = !(this.Source is null);
            if (!hasSource)
            {
                this.value = newValue;
            }
            else
            {
                this.Source.WriteInt64(this.Offset + 8, newValue);
            }
        }

        /// <summary>
        /// The cursor starts from the row's source and offset as they are at this call.
        /// </summary>
        public static RowCursor CreateCursor(TableRow row)
        {
            RowCursor cursor = new RowCursor(row.Source, row.Offset);
            return cursor;
        }

        public int Advance(int count)
        {
            // Each row spans 12 bytes, so Advance(2) from offset 24 gives 48, and negative counts
            // move backwards.
            this.Offset = this.Offset + count * 12;
            int position = this.Offset;
            return position;
        }
    }
}
