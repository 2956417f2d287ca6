/*
 * Secret key packet variant that carries tag 7 instead of 5.
 */
namespace App.ConnectionMetadata
{
	internal sealed class SecretSubkeyPacket : SecretKeyPacket
	{
		public SecretSubkeyPacket()
		{
			base.SetTag(7);
		}
	}
}
