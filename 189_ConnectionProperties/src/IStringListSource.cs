namespace ConnectionProperties
{
	interface IStringListSource
	{
		ElementList<string> GetList();

		string Get(string key);
    }
}
