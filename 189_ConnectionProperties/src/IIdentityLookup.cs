namespace ConnectionProperties
{
	interface IIdentityLookup
	{
		IdentityEntry Lookup(FilterBuilder nodeId);
    }
}
