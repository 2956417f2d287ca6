/*
 * Subpacket class for tag 26, configured only through its TaggedPacket base.
 */
namespace DataProvider {
	/// <summary> A class that contains policy uri subpacket.
	/// 
	/// </summary>
	internal sealed class PolicyUriPacket:TaggedPacket {
		public PolicyUriPacket():base() {
			A(26, 1, false);
			this.b = 3;
		}
	}
}
