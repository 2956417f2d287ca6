/*
 * Name-keyed string store that can also list all of its names.
 */
namespace QueryRewriting {
	internal interface IHeaderStore
	{
		string[] GetNames();

		string Get(string name);

		void Set(string name, string value);
	}
}
