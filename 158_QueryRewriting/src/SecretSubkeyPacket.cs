/*
 * A secret key packet that passes 7 to k() at construction.
 */
namespace QueryRewriting
{
    internal sealed class SecretSubkeyPacket : SecretKeyPacket
	{
		public SecretSubkeyPacket()
		{
			this.k(7);
		}
	}
}
