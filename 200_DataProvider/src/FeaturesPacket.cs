/*
 * Subpacket class for tag 30. SignaturePacket reads its flags and adds it by default.
 */
namespace DataProvider {
	/// <summary> A class that contains the features subpacket.
	/// 
	/// </summary>
	internal sealed class FeaturesPacket:TaggedPacket {
		public FeaturesPacket():base() {
			A(30, 4, false);
			this.b = 3;
		}
	}
}
