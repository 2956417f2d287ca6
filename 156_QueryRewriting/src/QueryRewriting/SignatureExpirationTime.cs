/*
 * ValuePacket preset to tag 3, argument 6, flag false, indent depth 3.
 */
namespace QueryRewriting
{
	internal sealed class SignatureExpirationTime : ValuePacket
	{
		public SignatureExpirationTime()
		{
			SetTagWithFlag(3, 6, false);
			indentDepth = 3;
		}
	}
}
