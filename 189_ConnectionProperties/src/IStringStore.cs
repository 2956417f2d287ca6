namespace ConnectionProperties
{
	interface IStringStore
	{
		string GetString(string key); 

		bool GetBool(string key, bool defaultValue);

		int GetInt(string key, int defaultValue);

		void SetString(string key, string value);

		ConnectionHandle GetHandle();
    }
}
