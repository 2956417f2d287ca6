/*
 * Subpacket class for tag 6, configured only through its TaggedPacket base.
 */
namespace DataProvider {
	/// <summary> A class that contains the regular expression subpacket.
	/// 
	/// </summary>
	internal sealed class RegularExpressionPacket:TaggedPacket {
		public RegularExpressionPacket():base() {
			A(6, 1, false);
			this.b = 3;
		}
	}
}
