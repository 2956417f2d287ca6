/*
 * Runs a fixed array of statements one at a time. index selects the current statement;
 * ExecuteWithParameters runs it and wraps the rows in a MultipleResultSetStatement that refers
 * back to this object, and PreEvaluate moves to the next statement and copies its query, timeout
 * and flags onto this object.
 */
namespace QueryEngine {
		internal class CompositeStatement : QueryStatement
	{
		#region Member Data
		private QueryStatement[] statements;
		private MultipleResultSetStatement currentResultSet;
		private int index = -1;
		#endregion
		#region Constructors

		#region Constructors
		public CompositeStatement(ConnectionBase connection, QueryStatement[] statements)
		{
			this.context = connection;
			this.statements = statements;
			this.currentResultSet = null;
			// Starting at 0 makes the first ExecuteWithParameters run statements[0] without a
			// PreEvaluate call first.
			index = 0;
		}
		#endregion
		#endregion

		#region Public Methods
		public override IRowSet ExecuteWithParameters(ResultList<QueryParameter> paramList)
		{
			this.parameters = paramList;
			QueryStatement statement = CurrentStatement();
			if((statement == null)) {
				throw new MetadataException("EvdeFenStatement", ErrorFactory.G("No statement to execute.", new object[0]));
			}
			IRowSet rows = statement.ExecuteWithParameters(this.parameters);
			this.currentResultSet = new MultipleResultSetStatement(this, rows);
			return this.currentResultSet;
		}
		#endregion
		#region Protected Methods
		/// <summary>
		/// Returns null; execution only happens through ExecuteWithParameters.
		/// </summary>
		protected internal override IRowSet Execute()
{
	IRowSet result = null;
	return result;
}
		/// <summary>
		/// Once past the end, index is set to -2. The next call makes it -1, which fails the check
		/// again, so the statement stays exhausted until index is set some other way.
		/// </summary>
		protected internal bool PreEvaluate()
		{
			index = (index + 1);
			if(((index <= ( - 1)) 
						|| (index >= statements.Length))) {
				this.query = null;
				index = ( - 2);
				return false;
			}
			QueryStatement statement = CurrentStatement();
			this.query = statement.GetQuery();
			this.timeout = statement.GetTimeout();
			base.flags = statement.GetFlags();
			return true;
		}
		/// <summary>
		/// Returns null for a null array or an out-of-range index, which ExecuteWithParameters
		/// reports as nothing to execute.
		/// </summary>
		public QueryStatement CurrentStatement()
		{
			if((statements == null)) {
				return null;
			}
			if(((index >= statements.Length) 
						|| (index < 0))) {
				return null;
			}
			return statements[index];
		}

		#endregion
	}
}
