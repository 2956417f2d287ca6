namespace ConnectionProperties
{
	interface IStringArrays
	{
		string[] GetNames();

		string[] GetValues();
    }
}
