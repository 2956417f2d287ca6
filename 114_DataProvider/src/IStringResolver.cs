/*
 * Gets and sets named properties, lists their names and gives a connection key name; SetProperty
 * also returns a string.
 */
namespace DataProvider
{
	internal interface IStringResolver
	{
		string GetProperty(string name);
		string SetProperty(string name, string value);
		string[] GetPropertyNames();
		string GetConnectionKeyName();
	}
}
