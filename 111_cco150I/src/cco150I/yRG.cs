/*
 * Declares an internal class whose only member is an empty public constructor.
 */
namespace cco150I
{
	internal class yRG
	{
		public yRG()
		{
		}
	}

}
