/*
 * Generic contract that accepts an SBX callback of any result type and returns another SDe.
 */
namespace eeo160j
{
	internal interface SDe<TItem>
	{
		void Gq<TResult>(SBX<TResult, TItem> visitor);

		SDe<TItem> LW();
	}
}
