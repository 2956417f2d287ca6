/*
 * Describes a function by name and category, and formats or describes it from property values and
 * string arguments.
 */
namespace DataProvider
{
	internal interface FunctionDescriptor
	{
		string Format(IPropertyBag values, string[] args);
		string Describe(IPropertyBag values);
		string GetName();
		string GetCategory();
	}
}
