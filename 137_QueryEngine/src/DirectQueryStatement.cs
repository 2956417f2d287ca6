/*
 * Runs a select straight through CreateBaseCommand, with no preparation and no result wrapping,
 * and marks each cursor it creates with SetAtEnd(true).
 */
namespace QueryEngine
{
	internal sealed class DirectQueryStatement : AutoCacheSelect
	{
		protected internal override void PrepareQuery() {
		}

		protected internal override IResultCursor CreateStatement(IExecutionSource source, DbRequest request)
		{
			IResultCursor cursor = base.CreateStatement(source, request);

			// A null cursor from the base class is passed back unchanged.
			if (cursor != null) {
				cursor.SetAtEnd(true);
			}

			return cursor;
		}

		protected internal override DataReader ExecuteCore()
		{
			DataReader result = CreateBaseCommand();
			return result;
		}

		protected internal override DataReader WrapResult(DataReader reader)
		{
			DataReader result = reader;
			return result;
		}
	}
}
