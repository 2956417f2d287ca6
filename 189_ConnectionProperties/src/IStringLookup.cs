namespace ConnectionProperties
{
	interface IStringLookup
	{
		int GetIndex(string key);
		long GetLong(string key);
		int GetCount(string key);
		int GetHash(string key);
	}
}
