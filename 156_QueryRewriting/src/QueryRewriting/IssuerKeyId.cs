/*
 * ValuePacket preset to tag 16, argument 3, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class IssuerKeyId : ValuePacket
	{
		public IssuerKeyId()
		{
			SetTagWithFlag(16, 3, false);
			indentDepth = 3;
		}
	}
}
