/*
 * Holds a subpacket body made of one version byte followed by a fingerprint. OnBodyComplete parses
 * the body and WriteBody rebuilds it in the same order. The getters expose the fingerprint bytes
 * and their count to ToString and other callers.
 */
namespace DataProvider {
	/// <summary> A class that contains the issuer fingerprint subpacket,
	/// made of a version byte and the fingerprint.
	/// 
	/// </summary>
	internal sealed class IssuerFingerprintPacket:TaggedPacket {
		/// <summary>This method returns the issuer fingerprint
		/// contained in the subpacket.
		/// 
		/// </summary>
		/// <returns> a byte array containing the fingerprint
		/// </returns>
		public byte[] GetFingerprint() {
			byte[] result = this.fingerprint.l();
			
			return result;
		}

		/// <summary>This method returns the length in bytes of the fingerprint.
		/// 
		/// </summary>
		/// <returns> an int representing the length of the fingerprint
		/// </returns>
		public int GetFingerprintLength() {
			int result = this.fingerprint.x();
			
			return result;
		}

		protected internal override void WriteBody(TextBuilder output) {
			// Masking keeps the version to one byte, matching the single byte OnBodyComplete reads
			// back.
			output.Np((char) (this.version & 255));
			output.H(this.fingerprint.l(), this.fingerprint.x());
		}

		protected internal override void OnBodyComplete() {
			// The fingerprint has no length field of its own, so CopyBytesTo gets -1 instead of a
			// count. RevocationKeyPacket passes a fixed 20 here instead.
			version = ReadNumber(1);
			this.fingerprint.s();
			CopyBytesTo(this.fingerprint, -1);
		}

		public override System.String ToString() {
			base.ToString();
			descriptionBuffer.q("\r\n\t\t\tVersion: ");
			descriptionBuffer.H(version);
			descriptionBuffer.q("\r\n\t\t\tIssuer Fingerprint: ");
			PgpUtility.AppendEncodedBytes(GetFingerprint(), GetFingerprintLength(), descriptionBuffer);
			
			System.String result = descriptionBuffer.E();
			
			return result;
		}
		
		private int version;
		private TextBuilder fingerprint = new TextBuilder();

		public IssuerFingerprintPacket():base() {
			A(33, 4, false);
			// A subpacket built in code, not parsed, starts with version 4.
			version = 4;
			this.b = 3;
		}
	}
}
