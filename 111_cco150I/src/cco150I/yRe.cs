/*
 * Declares an internal class holding only a private static Random instance.
 */
namespace cco150I
{
	internal class yRe
	{
		private static System.Random random = new System.Random();
	}

}
