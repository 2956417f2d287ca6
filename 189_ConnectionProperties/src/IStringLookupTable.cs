namespace ConnectionProperties
{
	interface IStringLookupTable
	{
		string[] GetKeys();

		string Get(string key);

		void Set(string key, string value);
    }
}
