namespace ConnectionProperties
{
	interface IStringSink
	{
		void Append(IStringList[] items);
    }
}
