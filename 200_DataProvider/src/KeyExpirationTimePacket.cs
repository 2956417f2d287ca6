/*
 * Subpacket class for tag 9. SignaturePacket.GetExpirationTime reads it for version 4 signatures.
 */
namespace DataProvider {
	/// <summary> This is a class that contains the key expiration time subpacket.
	/// 
	/// </summary>
	internal sealed class KeyExpirationTimePacket:TaggedPacket {
		public KeyExpirationTimePacket():base() {
			A(9, 6, false);
			this.b = 3;
		}
	}
}
