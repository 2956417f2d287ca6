namespace ConnectionProperties
{
	interface IQueryRunner
	{
		ColumnCollection<ColumnEntry> Run(QuerySpec spec, CommandContext context);
    }
}
