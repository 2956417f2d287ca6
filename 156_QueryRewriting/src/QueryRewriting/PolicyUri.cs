/*
 * ValuePacket preset to tag 26, argument 1, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class PolicyUri : ValuePacket
	{
		public PolicyUri()
		{
			SetTagWithFlag(26, 1, false);
			indentDepth = 3;
		}
	}
}
