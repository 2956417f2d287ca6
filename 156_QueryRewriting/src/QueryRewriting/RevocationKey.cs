/*
 * ValuePacket preset to tag 7, argument 5, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class RevocationKey : ValuePacket
	{
		public RevocationKey()
		{
			SetTagWithFlag(7, 5, false);
			indentDepth = 3;
		}
	}
}
