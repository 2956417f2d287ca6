/*
 * Builds read-only DataRow2 records over a KeywordEntry, either new and empty or copied from an
 * existing DataRow2's entry.
 */
namespace QueryEngine
{
	internal class SysRecordFactory
	{
		public static IRequestParameters CreateRecord()
		{
			KeywordEntry entry = new KeywordEntry();
			DataRow2 row = new DataRow2(entry);
			row.SetReadOnly(true);
			return row;
		}

		public static IRequestParameters CreateRecordCopy(IRequestParameters source)
		{
			KeywordEntry entry = new KeywordEntry();
			KeywordEntry sourceEntry = ((DataRow2)source).GetEntry();
			entry.CopyFrom(sourceEntry, true);
			DataRow2 row = new DataRow2(entry);
			row.SetReadOnly(true);
			return row;
		}
	}
}
