/*
 * Declares only a private static lock object and an empty constructor.
 */
namespace rxo200P
{
	internal class WBH
	{
		private static object lockObject = new object();

		public WBH()
		{
		}
	}
}
