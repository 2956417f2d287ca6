namespace ConnectionProperties
{
	interface INodeResolver
	{
		FilterBuilder Resolve(FilterBuilder nodeId, ResolveContext context);

		bool Matches(FilterBuilder nodeId, ResolveContext context);

		bool Compare(FilterBuilder nodeId, ResolveContext context);
    }
}
