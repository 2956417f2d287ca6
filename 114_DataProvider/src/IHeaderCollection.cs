/*
 * Header names, with get and set by name.
 */
namespace DataProvider
{
	internal interface IHeaderCollection
	{
		string[] GetNames();
		string Get(string name);
		void Set(string name, string value);
	}
}
