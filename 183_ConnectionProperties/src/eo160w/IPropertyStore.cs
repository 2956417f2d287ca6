/*
 * Contract that saves a property set under a key with a cuw callback, and loads the array of sets
 * stored under a key, given a default set.
 */
namespace eo160w
{
	internal interface IPropertyStore
	{
		void Save(string key, IPropertySet value, cuw callback);

		IPropertySet[] Load(string key, IPropertySet defaultValue);
	}
}
