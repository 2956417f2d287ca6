/*
 * Callable function with a name, a type code, minimum and maximum parameter counts and a
 * row-dependence flag, evaluated on an object array.
 */
namespace DataProvider
{
	internal interface IRowStatus
	{
		object Evaluate(object[] args);
		string GetName();
		int GetTypeCode();
		int GetMaxParameters();
		int GetMinParameters();
		bool IsRowDependent();
	}
}
