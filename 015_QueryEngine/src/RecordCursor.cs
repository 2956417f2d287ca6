/*
 * Reads and writes a long at X + 8 through V, or in a field of the cursor when V is null; Advance
 * moves X in steps of 12.
 */
namespace QueryEngine
{
    internal sealed class RecordCursor : CursorBase
    {
        /// <summary>
        /// Stands in for the long whenever V is null.
        /// </summary>
        private long detachedValue;

        public RecordCursor(MemorySource source, int offset) : base(source, offset)
        {
        }

        public RecordCursor() : base()
        {
        }

        public long ReadLong()
        {
            long result;
            if (this.V == null) {
                result = this.detachedValue;
            } else {
                result = this.V.j(this.X + 8);
            }
            return result;
        }

        public void WriteLong(long value)
        {
            if (this.V == null) {
                this.detachedValue = value;
            } else {
                this.V.i(this.X + 8, value);
            }
        }

        public static RecordView CreateView(RecordCursor cursor)
        {
            // The view gets X's current value, so later Advance calls don't move it.
            RecordView view = new RecordView(cursor.V, cursor.X);
            return view;
        }

        public int Advance(int count)
        {
            // Advance(3) from X = 4 gives 40.
            this.X = this.X + count * 12;
            return this.X;
        }
    }
}
