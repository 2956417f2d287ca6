/*
 * Records a key, value and handler in a fixed-size buffer, handing the buffer to overflow handling
 * once its limit is reached.
 */
namespace App.Catalog
{
	internal partial class Recorder
	{
		private static void AddEntry(Recorder.RecordBuffer buffer, int key, int value, Recorder.EntryHandler handler)
		{
			Recorder.BufferEntry entry = new Recorder.BufferEntry();
			buffer.Count++;
			// Count rises before this test, so from zero, slots 1 to 99 fill and the hundredth
			// call overflows instead.
			bool hasRoom = buffer.Count < 100;
			if (!hasRoom)
			{
				HandleOverflow(buffer, handler);
			}
			else
			{
				buffer.Entries[buffer.Count] = entry;
				entry.Key = key;
				entry.Value = value;
				entry.Handler = handler;
			}
		}
	}
}
