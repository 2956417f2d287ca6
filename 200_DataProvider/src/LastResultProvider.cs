/*
 * Serves sys_lastresultinfo, whose columns and rows come from the connection context behind the
 * builder rather than from fixed definitions. Both methods cast the builder to ConnectionWrapper2
 * and QN() to ConnectionContext, so any other builder type throws InvalidCastException.
 */
namespace DataProvider
{
	internal sealed class LastResultProvider : SystemTableBase
	{
		public LastResultProvider()
			: base("sys_lastresultinfo")
		{
		}

		/// <summary>
		/// Left empty because GetColumns builds the column list on each call.
		/// </summary>
		public override void InitializeColumns()
		{
		}

		public override ConnectionSettings5[] GetColumns(IStatementBuilder builder)
		{
			ConnectionContext context = (ConnectionContext)((ConnectionWrapper2)builder).QN();
			RecordList2<ConnectionSettings5> columns = context.GetSessionInfo().q();
			ConnectionSettings5[] result = columns.ToArray();
			return result;
		}

		public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList parameters)
		{
			ConnectionContext context = (ConnectionContext)((ConnectionWrapper2)builder).QN();
			ChangeTracker cursor = context.GetCursor();
			RecordList2<AttributeCollection2> lastRows = cursor.F();
			RecordList2<AttributeCollection2> result;
			// A null list is replaced with an empty one, so callers always receive a list.
			if (lastRows == null)
			{
				result = new RecordList2<AttributeCollection2>();
			}
			else
			{
				result = lastRows;
			}
			return result;
		}
	}
}
