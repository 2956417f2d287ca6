/*
 * A public-key packet that differs only by passing 14, not 6, to v.
 */
namespace App.ConnectionMetadata
{
	internal sealed class PublicSubkeyPacket : PublicKeyPacket
	{
		public PublicSubkeyPacket()
		{
			v(14);
		}
	}
}
