/*
 * Subpacket class for tag 7, configured only through its TaggedPacket base.
 */
namespace DataProvider {
	/// <summary> A class that contains the revocable subpacket.
	/// 
	/// </summary>
	internal sealed class RevocablePacket:TaggedPacket {
		public RevocablePacket():base() {
			A(7, 5, false);
			this.b = 3;
		}
	}
}
