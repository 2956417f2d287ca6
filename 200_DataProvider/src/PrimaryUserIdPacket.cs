/*
 * Subpacket class for tag 25, configured only through its TaggedPacket base.
 */
namespace DataProvider {
	/// <summary> A class that contains the primary user id subpacket in V4 certificates.
	/// 
	/// </summary>
	internal sealed class PrimaryUserIdPacket:TaggedPacket {
		public PrimaryUserIdPacket():base() {
			A(25, 5, false);
			this.b = 3;
		}
	}
}
