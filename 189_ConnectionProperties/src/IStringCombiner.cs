namespace ConnectionProperties
{
	interface IStringCombiner
	{
		object Join(string first, string second, string third, string fourth);

		object Merge(string first, string second, string third, string fourth);

    }
}
