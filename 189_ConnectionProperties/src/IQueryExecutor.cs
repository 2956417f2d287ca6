namespace ConnectionProperties
{
	interface IQueryExecutor
	{
		AlterResult Execute(QueryResult result, FilterBuilder nodeId, CacheOptions options);
    }
}
