/*
 * Named describer that builds a string from name and value arrays.
 */
namespace DataProvider
{
	internal interface TypeDescriptor
	{
		string Describe(string[] names, string[] values);
		string GetName();
	}
}
