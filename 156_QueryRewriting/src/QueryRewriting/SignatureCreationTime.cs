/*
 * ValuePacket preset to tag 2, argument 2, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class SignatureCreationTime : ValuePacket
	{
		public SignatureCreationTime()
		{
			SetTagWithFlag(2, 2, false);
			indentDepth = 3;
		}
	}
}
