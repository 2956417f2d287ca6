/*
 * Stores one entry with two integers and a callback in a record buffer, diverting to
 * HandleOverflow once the count reaches 100.
 */
namespace App.Buffering
{
    internal partial class EntryWriter
    {
        private static void PushEntry(RecordBuffer buffer, int first, int second, EntryCallback callback)
        {
            BufferEntry entry = new BufferEntry();
            // Count rises before the store, so entries start at index 1; a Count of 99 becomes 100
            // and overflows.
            buffer.Count++;
            bool hasRoom = buffer.Count < 100;
            if (!hasRoom)
            {
                HandleOverflow(buffer, callback); return;
            }
            buffer.Entries[buffer.Count] = entry;
            entry.First = first; entry.Second = second; entry.Callback = callback; return;
        }
    }
}
