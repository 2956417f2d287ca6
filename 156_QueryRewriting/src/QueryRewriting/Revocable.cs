/*
 * ValuePacket preset to tag 6, argument 1, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class Revocable : ValuePacket
	{
		public Revocable()
		{
			SetTagWithFlag(6, 1, false);
			indentDepth = 3;
		}
	}
}
