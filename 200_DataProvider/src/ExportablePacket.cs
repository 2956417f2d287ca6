/*
 * Subpacket class that SignaturePacket.CreateSubpacket builds for tag 4. The constructor only
 * configures the TaggedPacket base.
 */
namespace DataProvider {
	/// <summary> A class that contains exportable certification subpacket in
	/// V4 certificates.
	/// 
	/// </summary>
	internal sealed class ExportablePacket:TaggedPacket {
		public ExportablePacket():base() {
			A(4, 5, false);
			this.b = 3;
		}
	}
}
