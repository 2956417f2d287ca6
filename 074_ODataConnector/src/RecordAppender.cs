/*
 * Stores two integers and a handler in a new record at the buffer's next slot, calling Br instead
 * once the incremented count reaches 100.
 */
using System.Windows.Forms;

namespace ODataConnector
{
	internal partial class RecordAppender
	{
		private static void AppendRecord(RecordAppender.RecordBuffer buffer, int first, int second, RecordAppender.OverflowHandler handler)
		{
			RecordAppender.Record record = new RecordAppender.Record();
			buffer.a++;
			// The count is raised before this check, so a count of 99 becomes 100 and no record is
			// stored.
			bool flag = buffer.a >= 100;
			if (flag)
			{
				RecordAppender.Br(buffer, handler);
			}
			else
			{
				buffer.x[buffer.a] = record;
				record.E = first;
				record.U = second;
				record.q = handler;
			}
		}
	}
}
