/*
 * Subpacket class for tag 3, configured only through its TaggedPacket base.
 */
namespace DataProvider {
	/// <summary> A class that contains the signature expiration time subpacket.
	/// 
	/// </summary>
	internal sealed class SignatureExpirationTimePacket:TaggedPacket {
		public SignatureExpirationTimePacket():base() {
			A(3, 6, false);
			this.b = 3;
		}
	}
}
