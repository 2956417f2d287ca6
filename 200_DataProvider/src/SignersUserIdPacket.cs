/*
 * Subpacket class for tag 28, configured only through its TaggedPacket base.
 */
namespace DataProvider {
	/// <summary> A class that contains the signer's user id subpacket.
	/// 
	/// </summary>
	internal sealed class SignersUserIdPacket:TaggedPacket {
		public SignersUserIdPacket():base() {
			A(28, 1, false);
			this.b = 3;
		}
	}
}
