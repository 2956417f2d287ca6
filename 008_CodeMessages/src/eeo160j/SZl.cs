/*
 * Extends SZY with a single member that returns an Seu value.
 */
namespace eeo160j
{
	internal interface SZl : SZY
	{
		Seu aj();
	}
}
