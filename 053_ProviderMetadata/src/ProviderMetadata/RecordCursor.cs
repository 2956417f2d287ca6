/*
 * Holds one long per cursor, in the instance when no page file is set, or eight bytes past the
 * cursor offset in the page file; the offset advances in twelve-byte records.
 */
namespace ProviderMetadata
{
    internal sealed class RecordCursor : CursorBase
    {
        private long storedValue;

        public RecordCursor(PageFile pageFile, int offset) : base(pageFile, offset)
        {
        }

        public RecordCursor()
        {
        }

        public long ReadValue()
        {
            long result;
            // A cursor from the parameterless constructor has no page file, so its value lives in
            // storedValue.
            bool hasFile = !(base.p == null);
            if (!hasFile)
            {
                result = storedValue;
            }
            else
            {
                result = base.p.e(this.H + 8);
            }
            return result;
        }

        public void WriteValue(long value)
        {
            bool hasFile = !(base.p == null);
            if (!hasFile)
            {
                storedValue = value;
            }
            else
            {
                base.p.i(this.H + 8, value);
            }
        }

        public static RecordHandle CreateHandle(RecordCursor cursor)
        {
            // The handle takes the cursor's current offset, so later advances leave it unchanged.
            RecordHandle handle = new RecordHandle(((CursorBase) cursor).p, cursor.H);
            return handle;
        }

        public int AdvanceRecords(int count)
        {
            // Each record spans twelve bytes: from offset 0, count 2 returns 24.
            this.H += count * 12;
            int position = this.H;
            return position;
        }
    }
}
