/*
 * Subpacket class for tag 23. SignaturePacket.AddDefaultSubpackets fills it with the single flag
 * byte 128 for certifications.
 */
namespace DataProvider {
	/// <summary> A class that contains the key server preferences subpacket in
	/// V4 certificates.
	/// 
	/// </summary>
	internal sealed class KeyServerPreferencesPacket:TaggedPacket {
		public KeyServerPreferencesPacket():base() {
			A(23, 4, false);
			this.b = 3;
		}
	}
}
