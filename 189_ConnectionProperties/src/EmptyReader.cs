/*
 * A result with no rows: Read always returns false, Close does nothing, and RecordsAffected
 * returns the count given at construction.
 */
namespace ConnectionProperties
{
	internal sealed class EmptyReader : QueryResult
	{
		private int recordsAffected = 0;
		public EmptyReader(int affected)
		{
			recordsAffected = affected;
		}
		public bool Read()
		{
			bool result = false;
			return result;
		}
		public void Close()
		{
		}
		public int RecordsAffected()
		{
			int count = recordsAffected;
			return count;
		}
	}
}
