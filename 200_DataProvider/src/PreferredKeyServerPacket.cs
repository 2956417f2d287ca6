/*
 * Subpacket class for tag 24, configured only through its TaggedPacket base.
 */
namespace DataProvider {
	/// <summary> A class that contains the preferred key server subpacket.
	/// 
	/// </summary>
	internal sealed class PreferredKeyServerPacket:TaggedPacket {
		public PreferredKeyServerPacket():base() {
			A(24, 1, false);
			this.b = 3;
		}
	}
}
