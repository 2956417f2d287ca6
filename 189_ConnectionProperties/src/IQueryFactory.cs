namespace ConnectionProperties
{
	interface IQueryFactory
	{
		ColumnCollection<ColumnEntry> Query(QuerySpec spec, CommandContext context);
    }
}
