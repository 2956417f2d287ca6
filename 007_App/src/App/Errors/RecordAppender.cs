using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace App.Errors
{
	internal partial class RecordAppender
	{
		private static RecordAppender.SessionState state;
		private static void AppendRecord(RecordAppender.RecordBuffer buffer, int start, int length, RecordAppender.Callback callback)
		{
			RecordAppender.Record record = new RecordAppender.Record();
			buffer.x++;
			// buffer.x is incremented before the check, so the first stored entry lands at index 1
			// and at most 99 entries are stored.
			bool hasRoom = buffer.x < 100;
			if (!hasRoom)
			{
				// When full, the new entry's values are not stored; only the callback is passed
				// on.
				RecordAppender.Wk(buffer, callback);
			}
			else
			{
				(buffer.byc)[buffer.x] = record;
				record.B = start;
				record.v = length;
				record.x = callback;
			}
		}
	}
}
