/*
 * ValuePacket preset to tag 9, argument 6, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class KeyExpirationTime : ValuePacket
	{
		public KeyExpirationTime()
		{
			SetTagWithFlag(9, 6, false);
			indentDepth = 3;
		}
	}
}
