namespace CalendarEvents {
	internal partial class TraceBuffer
	{
		private static void AddEntry(TraceBuffer.TraceLog log, int code, int detail, TraceBuffer.TraceSource source)
		{
			TraceBuffer.TraceEntry entry = new TraceBuffer.TraceEntry();
			// Counting before the check makes the 100th call flush before storing its record.
			log.Count++;
			bool hasRoom = log.Count < 100;
			
			if (!hasRoom) {
				Flush(log, source);
				log.Count = 1;
			}
			// Indexed by the incremented count, so the first record lands in slot 1.
			log.Entries[log.Count] = entry;
			entry.Code = code;
			entry.Detail = detail;
			entry.Source = source;
		}
	}
}
