/*
 * Holds no state and declares only a public parameterless constructor.
 */
namespace DataProvider
{
	internal class EmptyHolder
	{
		public EmptyHolder()
		{
		}
	}
}
