/*
 * ValuePacket preset to tag 25, argument 5, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class PrimaryUserId : ValuePacket
	{
		public PrimaryUserId()
		{
			SetTagWithFlag(25, 5, false);
			indentDepth = 3;
		}
	}
}
