/*
 * Plain holder for the paging state of a query. The locator and query text are fixed at
 * construction, and the flags and counts are read and set by the code that pages through results.
 * A new state starts able to fetch, on its first page, pushing rows, not done and with no join
 * pending.
 */
namespace SalesforceConnector
{
	// Holds the paging state of a query.
	internal class QueryPageState
	{
		private readonly string locator;
		private readonly string queryText;
		private readonly PageBuffer pageBuffer;
		private int recordCount;
		private string recordsXPath;
		private bool canFetch = true;
		private bool done = false;
		private bool joinPending = false;
		private bool pushRows = true;
		private bool firstPage = true;

		public QueryPageState(string locator, string queryText, IStatementContext context)
		{
			this.locator = locator;
			this.queryText = queryText;
			// The page buffer comes from the context's QueryPageBuffer entry. With a null context
			// it stays null, and HasBuffer returns false.
			pageBuffer = context != null ? (PageBuffer)context.DZ("QueryPageBuffer") : null;
		}

		public string GetLocator()
		{
			return locator;
		}

		public string GetQueryText()
		{
			return queryText;
		}

		public int GetRecordCount()
		{
			return recordCount;
		}

		public bool CanFetch()
		{
			return canFetch;
		}

		public bool IsFirstPage()
		{
			return firstPage;
		}

		public bool IsDone()
		{
			return done;
		}

		public bool HasBuffer()
		{
			return pageBuffer != null;
		}

		public bool IsJoinPending()
		{
			return joinPending;
		}

		public PageBuffer GetPageBuffer()
		{
			return pageBuffer;
		}

		public string GetRecordsXPath()
		{
			return recordsXPath;
		}

		public bool ShouldPushRows()
		{
			return pushRows;
		}

		public void SetRecordCount(int value)
		{
			recordCount = value;
		}

		public void SetCanFetch(bool value)
		{
			canFetch = value;
		}

		public void SetJoinPending(bool value)
		{
			joinPending = value;
		}

		public void SetFirstPage(bool value)
		{
			firstPage = value;
		}

		public void SetDone(bool value)
		{
			done = value;
		}

		public void SetRecordsXPath(string value)
		{
			recordsXPath = value;
		}

		public void SetPushRows(bool value)
		{
			pushRows = value;
		}
	}
}
