namespace ConnectionProperties
{
	interface INameResolver
	{
		ResolvedName Resolve(string name);

    }
}
