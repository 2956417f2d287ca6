/*
 * Declares an internal class whose private constructor stops instantiation from outside it.
 */
namespace cco150I
{
	internal class yRa
	{
		private yRa()
		{
		}
	}

}
