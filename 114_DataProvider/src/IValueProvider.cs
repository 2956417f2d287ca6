/*
 * Provides parameter descriptions, parameter values by name and index, and return values by index.
 */
namespace DataProvider
{
	internal interface IValueProvider
	{
		ParameterInfo2[] GetParameters();
		object GetParameterValue(string name, int index);
		object GetReturnValue(int index);
	}
}
