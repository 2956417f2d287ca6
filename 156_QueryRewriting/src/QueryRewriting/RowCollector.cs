/*
 * Gathers rows. Each OnStart copies the context's current row into a new row and appends it to the
 * list that GetRows returns; OnComplete adds nothing.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Collects each row of a request into a list.
	/// </summary>
	internal sealed class RowCollector : IEventHandler, IFileSink
	{
        public ColumnList<ResultRow> GetRows()
        {
            return rows;
        }

		public void OnStart(RequestContext context)
		{
			ResultRow _node = context.NewRow();
			StringUtil2.CopyValues(context.CurrentRow(), _node, false);

			rows.Add(_node);
		}

		public void OnComplete(ResultList<ResultRow> results)
		{
		}

		#region class members
        private ColumnList<ResultRow> rows = new ColumnList<ResultRow>();
		#endregion
	}
}
