/*
 * Declares a class whose only state is a private static object, created once for the type.
 */
namespace DataProvider
{
	internal class LockHolder
	{
		public LockHolder()
		{
		}

		private static object syncRoot = new object();
	}
}
