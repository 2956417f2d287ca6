/*
 * Stores two integers and a handler as a new entry in a fixed 100-slot buffer, calling sV instead
 * once the count reaches 100.
 */
namespace App.CertificateSelection
{
	internal partial class EntryAppender
	{
		private static void AppendEntry(EntryBuffer buffer, int first, int second, EntryFullHandler handler)
		{
			BufferEntry entry = new BufferEntry();
			// The count is raised before the check, so a count of 5 becomes 6 and the entry lands
			// in P[6].
			buffer.R++;
			bool hasRoom = buffer.R < 100;
			if (!hasRoom)
			{
				sV(buffer, handler);
			}
			else
			{
				buffer.P[buffer.R] = entry;
				entry.W = first;
				entry.M = second;
				entry.A = handler;
			}
		}
	}
}
