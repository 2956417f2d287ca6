/*
 * Clone returns object, so callers cast the copy back to its own type.
 */
namespace DataProvider
{
	internal interface IBoxedValue
	{
		object Clone();
	}
}
