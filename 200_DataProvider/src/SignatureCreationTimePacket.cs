/*
 * Subpacket class for tag 2, holding the creation time of a version 4 signature.
 */
namespace DataProvider {
	/// <summary> A class that contains creation time subpacket.
	/// 
	/// </summary>
	internal sealed class SignatureCreationTimePacket:TaggedPacket {
		public SignatureCreationTimePacket():base() {
			A(2, 2, false);
			this.b = 3;
		}
	}
}
