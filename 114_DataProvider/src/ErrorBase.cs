/*
 * Localize takes a key and a default text and returns a string for that key.
 */
namespace DataProvider
{
	internal interface ErrorBase
	{
		string Localize(string key, string defaultText);
	}
}
