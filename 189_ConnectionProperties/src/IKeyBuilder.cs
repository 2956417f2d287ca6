namespace ConnectionProperties
{
	interface IKeyBuilder
	{
		string BuildKey(string[] names, string[] values);

		string GetKey();
    }
}
