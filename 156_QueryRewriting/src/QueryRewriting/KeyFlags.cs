/*
 * ValuePacket preset to tag 27, argument 4, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class KeyFlags : ValuePacket
	{
		public KeyFlags()
		{
			SetTagWithFlag(27, 4, false);
			indentDepth = 3;
		}
	}
}
