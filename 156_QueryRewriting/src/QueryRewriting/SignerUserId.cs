/*
 * ValuePacket preset to tag 28, argument 1, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class SignerUserId : ValuePacket
	{
		public SignerUserId()
		{
			SetTagWithFlag(28, 1, false);
			indentDepth = 3;
		}
	}
}
