/*
 * Subpacket class for tag 10, configured only through its TaggedPacket base.
 */
namespace DataProvider {
	/// <summary> A class that contains the placeholder subpacket.
	/// 
	/// </summary>
	internal sealed class PlaceholderPacket:TaggedPacket {
		public PlaceholderPacket():base() {
			A(10, 4, false);
			this.b = 3;
		}
	}
}
