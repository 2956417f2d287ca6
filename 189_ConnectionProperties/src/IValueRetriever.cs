namespace ConnectionProperties
{
	interface IValueRetriever
	{
		object Retrieve(object key, CacheOptions options);
    }
}
