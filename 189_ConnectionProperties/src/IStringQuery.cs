namespace ConnectionProperties
{
	interface IStringQuery
	{
		void Query(string query, IStringList parameters, IStringSink sink);

		IStringList[] Select(string query, IStringList parameters);
    }
}
