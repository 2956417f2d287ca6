/*
 * Holds two mutable public integers, both zero until a caller assigns them.
 */
namespace Utilities
{
	internal sealed class IntPair
	{
		public IntPair()
		{
		}

		public int First;

		public int Second;
	}
}
