namespace ConnectionProperties
{
	interface IPathFormatter
	{
		string Format(string path);
    }
}
