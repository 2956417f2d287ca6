/*
 * Declares an empty internal class with no members or behavior.
 */
namespace DataProvider
{
	internal class EmptyOperation
	{
	}
}
