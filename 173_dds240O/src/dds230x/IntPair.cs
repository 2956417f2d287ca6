/*
 * Groups two public, mutable integers into a single reference-type pair.
 */
namespace dds230x
{
	internal sealed class IntPair
	{
		public int First;

		public int Second;
	}
}
