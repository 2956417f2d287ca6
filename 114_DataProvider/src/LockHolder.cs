/*
 * Holds one private static object created when the type initializes.
 */
namespace DataProvider
{
	internal class LockHolder
	{
		private static object syncRoot = new object();
	}
}
