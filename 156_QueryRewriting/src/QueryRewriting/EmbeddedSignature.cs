/*
 * ValuePacket set up with tag 32, argument 4, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class EmbeddedSignature : ValuePacket
	{
		public EmbeddedSignature()
		{
			SetTagWithFlag(32, 4, false);
			indentDepth = 3;
		}
	}
}
