/*
 * Subpacket class for tag 27. SignaturePacket.GetKeyFlags returns its first body byte.
 */
namespace DataProvider {
	/// <summary> A class that contains the key flags subpacket in
	/// V4 certificates.
	/// 
	/// </summary>
	internal sealed class KeyFlagsPacket:TaggedPacket {
		public KeyFlagsPacket():base() {
			A(27, 4, false);
			this.b = 3;
		}
	}
}
