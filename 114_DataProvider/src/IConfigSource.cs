/*
 * Configuration view with a name, root, enabled flag, key lookup through Contains and GetValue,
 * and access to a resolver, reader and headers.
 */
namespace DataProvider
{
	internal interface IConfigSource
	{
		string GetName();
		IPathResolver GetResolver();
		IStreamReader GetReader();
		IHeaderCollection GetHeaders();
		string GetRoot();
		bool IsEnabled();
		bool Contains(string key);
		string GetValue(string key);
	}
}
