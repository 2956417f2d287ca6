/*
 * Data-source contract that runs statements and queries. Some members return a join context or a
 * reader wrapper. Others return the connection, options, an executor, or an executable statement
 * built from a query, its definition, its parameters and its subqueries.
 */
namespace QueryRewriting {
	internal interface IConnectionFactory : IDataSource
	{
		IJoinContext ExecuteStatement(DbObject statement, IExecutionContext context, MappingSpec table, JoinKind joinKind);

		DataReaderWrapper ExecuteRecursive(ISessionChannel channel, int depth, bool schemaOnly);

		ConfigSource GetConnection();

		EvaluationContext EvaluateQuery(ISqlContext query);

		ChainAwareExecutor CreateExecutor();

		void ApplyUserConnection(ISqlContext query);

		PlannerOptions GetOptions();

		ISessionChannel CreateExecutableStatement(ISqlContext query, QueryDefinition definition, CommandParameters parameters, SubQueryHolder subQueries);

		/// <summary>
		/// Unlike ExecuteRecursive, this member works from a query context and parameters rather
		/// than a session channel, but it also takes a depth.
		/// </summary>
		DataReaderWrapper ExecuteWithoutSource(ISqlContext query, CommandParameters parameters, int depth);
	}
}
