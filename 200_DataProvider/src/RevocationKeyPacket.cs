/*
 * Parses and writes the revocation key subpacket (tag 12): one class byte, one public key
 * algorithm byte, then a 20-byte fingerprint, for 22 body bytes in all. Every getter calls
 * CompletePacket before returning a field. SignaturePacket.GetRevocationKeyFingerprint reads the
 * fingerprint through IsSubpacket, and IsWriting gives its byte count.
 */
namespace DataProvider {
	/// <summary> A class that contains the revocation key subpacket in
	/// V4 certificates.
	/// 
	/// </summary>
	internal sealed class RevocationKeyPacket:PacketBase {
		/// <summary>This method returns the value of the "class" field of
		/// the revocation key subpacket.
		/// 
		/// </summary>
		/// <returns> an int representing the value of the "class" designation.
		/// </returns>
		public int IsEnabled() {
			// Returns the class byte.
			this.CompletePacket();
			int result = keyClass;
			
			return result;
		}

		/// <summary>This method returns the public key algorithm of the
		/// revocation key.
		/// 
		/// </summary>
		/// <returns> an int representing the value of the public key algorithm
		/// ID.
		/// </returns>
		public int GetPublicKeyAlgorithm() {
			this.CompletePacket();
			int result = publicKeyAlgorithm;
			
			return result;
		}

		/// <summary>This method returns the fingerprint of the revocation key
		/// contained in this packet.
		/// 
		/// </summary>
		/// <returns> a byte array representing the fingerprint.
		/// </returns>
		public byte[] IsSubpacket() {
			// Returns the fingerprint bytes; IsWriting returns their count.
			this.CompletePacket();
			byte[] result = fingerprint.l();
			
			return result;
		}

		/// <summary>This method returns the length in bytes of the fingerprint.
		/// 
		/// </summary>
		/// <returns> an int representing the length of the fingerprint.
		/// </returns>
		public int IsWriting() {
			this.CompletePacket();
			int result = fingerprint.x();
			
			return result;
		}

		protected internal override void WriteBody(TextBuilder output) {
			// Write order mirrors OnBodyComplete: class, algorithm, fingerprint, with one byte for
			// each number.
			PacketBase.WriteNumber(output, keyClass, 1);
			PacketBase.WriteNumber(output, publicKeyAlgorithm, 1);
			output.H(fingerprint.l(), fingerprint.x());
		}

		protected internal override void OnBodyComplete() {
			keyClass = ReadNumber(1);
			publicKeyAlgorithm = ReadNumber(1);
			fingerprint.s();
			// Exactly 20 bytes are taken for the fingerprint, whereas IssuerFingerprintPacket
			// passes -1 for a fingerprint of unfixed length.
			CopyBytesTo(fingerprint, 20);
		}

		public override System.String ToString() {
			base.ToString();
			descriptionBuffer.q("\r\n\t\t\tClass: ");
			descriptionBuffer.H(this.IsEnabled());
			descriptionBuffer.q("\r\n\t\t\tPublic-key Algorithm: ");
			// The algorithm byte is shown by name through PgpUtility.GetPublicKeyName. The class
			// byte is shown as a plain number.
			descriptionBuffer.q(PgpUtility.GetPublicKeyName(GetPublicKeyAlgorithm()));
			descriptionBuffer.q("\r\n\t\t\tFingerprint: ");
			PgpUtility.AppendEncodedBytes(IsSubpacket(), IsWriting(), descriptionBuffer);
			
			System.String result = descriptionBuffer.E();
			
			return result;
		}
		
		private int keyClass;
		private int publicKeyAlgorithm;
		private TextBuilder fingerprint = new TextBuilder();

		public RevocationKeyPacket() {
			SetSubpacket(12, false);
			// Both numbers start at zero for a subpacket built in code rather than parsed.
			keyClass = 0;
			publicKeyAlgorithm = 0;
		}
	}
}
