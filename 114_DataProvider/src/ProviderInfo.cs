/*
 * Names a provider and formats property values with string arguments.
 */
namespace DataProvider
{
	internal interface ProviderInfo
	{
		string Format(IPropertyBag values, string[] args);
		string GetName();
	}
}
