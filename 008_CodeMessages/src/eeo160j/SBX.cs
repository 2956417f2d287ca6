/*
 * Generic contract taking an SDe source and one item, and returning a TResult.
 */
namespace eeo160j
{
	internal interface SBX<TResult, TItem>
	{
		TResult Tq(SDe<TItem> source, TItem item);
	}
}
