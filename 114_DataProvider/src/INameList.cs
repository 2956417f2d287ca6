/*
 * Array of name strings with an emptiness check.
 */
namespace DataProvider
{
	internal interface INameList
	{
		string[] GetNames();
		bool IsEmpty();
	}
}
