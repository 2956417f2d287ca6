/*
 * Subpacket class for tag 16, where SignaturePacket keeps the issuer key id of a version 4
 * signature.
 */
namespace DataProvider {
	/// <summary> A class that contains issuer key id subpacket.
	/// 
	/// </summary>
	internal sealed class IssuerKeyIdPacket:TaggedPacket {
		public IssuerKeyIdPacket():base() {
			A(16, 3, false);
			this.b = 3;
		}
	}
}
