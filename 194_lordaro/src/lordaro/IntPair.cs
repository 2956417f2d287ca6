/*
 * Groups two mutable integers in one class, so holders share changes.
 */
namespace lordaro
{
	internal sealed class IntPair
	{
		public int First;

		public int Second;
	}
}
