/*
 * A cursor over 12-byte entries whose value lives eight bytes into the current entry, or in
 * nextValue while E is null.
 */
namespace ProviderMetadata {
    internal sealed class RecordCursor : CursorBase {

        private const int EntrySize = 12;

        private long nextValue;

        public RecordCursor(RecordFile dataFile, int blockOffset) : base(dataFile, blockOffset) { }

        public RecordCursor() { }

        public long GetValue() { 
            return E == null ? nextValue : E.Q(r + 8); 
        }

        public void SetValue(long next) { 
            if (E == null) { nextValue = next; } else { E.U(r + 8, next); } 
        }

        public static RecordView CreateView(RecordCursor x) {
            return new RecordView(x.E, x.r);
        }

        /// <summary>
        /// The move is relative to the current offset, not the block start: from r = 24, Advance(2)
        /// gives 48.
        /// </summary>
        public int Advance(int indexOfEntry) { 
            r += indexOfEntry * EntrySize; return r; 
        }

    }

}
