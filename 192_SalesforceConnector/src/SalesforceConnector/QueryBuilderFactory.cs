namespace SalesforceConnector
{
  	/// <summary>
    ///      Factory for creating the select builder variants.
    /// </summary>
	internal class QueryBuilderFactory
	{
		private QueryBuilderFactory()
		{}

        /// <summary>
        ///      Build a select builder instance.
        /// </summary>
        public static SelectBuilder Create(RelationshipFieldBuilder projection_strategy, SelectClauseBuilder expression_processor, RelationshipResolver server_join_desc, ConnectionHandle conn, QueryEntry query)
        {
            // Any relation at all picks the join builder; without one the simple builder is used.
            if (server_join_desc != null && server_join_desc.GetRelationCount() > 0)
            {
                // we are using a join
                return new GroupedSelectBuilder(projection_strategy, expression_processor, server_join_desc, conn, query);
            }
            else
            {
                // simple queries
                return new SelectBuilder(projection_strategy, expression_processor, conn, query);
            }
        }
    }
}
