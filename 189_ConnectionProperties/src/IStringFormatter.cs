namespace ConnectionProperties
{
	interface IStringFormatter
	{
		string Format(IStringList values, string[] names);
		string GetFormat();
    }
}
