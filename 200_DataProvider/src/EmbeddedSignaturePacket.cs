/*
 * Subpacket class that SignaturePacket.CreateSubpacket builds for tag 32. It is configured
 * entirely through its TaggedPacket base.
 */
namespace DataProvider {
	/// <summary> A class that contains the embedded signature subpacket.
	/// 
	/// </summary>
	internal sealed class EmbeddedSignaturePacket:TaggedPacket {
		public EmbeddedSignaturePacket():base() {
			A(32, 4, false);
			this.b = 3;
		}
	}
}
