/*
 * Queues start, length and handler records in a shared pool state, flushing through the handler
 * once the count fills.
 */
namespace Buffering {
    internal partial class BufferWriter {
        private static BufferWriter.PoolSlot[] Slots;
        private static void PushEntry(BufferWriter.PoolState state, int start, int length, BufferWriter.EntryHandler handler) {
            BufferWriter.PoolEntry entry = new BufferWriter.PoolEntry();
            state.Count++;
            // Count rises before the check, so the hundredth push (99 to 100) flushes instead of
            // storing its entry.
            bool hasRoom = state.Count < 100;
            if (!hasRoom) {
                Flush(state, handler);
            } else {
                state.Entries[state.Count] = entry;
                entry.Start = start;
                entry.Length = length;
                entry.Handler = handler;
            }
        }
    }
}
