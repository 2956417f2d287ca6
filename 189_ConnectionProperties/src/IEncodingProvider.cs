namespace ConnectionProperties
{
	interface IEncodingProvider
	{
		IStringLookup GetLookup();
	}
}
