/*
 * Keeps a record length in the local field when cpj is null, otherwise passes it through cpj at
 * offset cpk + 8; AdvanceRecord moves cpk forward in steps of 12.
 */
namespace App.Records
{
	sealed class RecordCursor : CursorBase
	{
		long length;

		public RecordCursor(BlockDevice source, int position) : base(source, position)
		{
		}


		public RecordCursor()
		{
		}


		public long ReadLength()
		{
			long result;
			if (cpj == null)
			{
				result = length;
			}
			else
			{
				result = cpj.m(cpk + 8);
			}
			return result;
		}


		public void WriteLength(long newLength)
		{
			if (cpj == null)
			{
				length = newLength;
			}
			else
			{
				cpj.K(cpk + 8, newLength);
			}
		}


		public static CursorPosition Locate(RecordCursor cursor)
		{
			CursorPosition result = new CursorPosition(cursor.cpj, cursor.cpk);
			return result;
		}


		public int AdvanceRecord(int num)
		{
			// For example, num 3 adds 36 to cpk, and the updated cpk is returned.
			cpk += num * 12;
			int result = cpk;
			return result;
		}
	}
}
