/*
 * Parses and writes the signature target subpacket (tag 31): one public key algorithm byte, one
 * hash algorithm byte, then the target hash. Every getter calls CompletePacket before reading a
 * field. ToString shows the two algorithm bytes by name and the hash through
 * PgpUtility.AppendEncodedBytes.
 */
namespace DataProvider {
	/// <summary> A class that contains the signature target subpacket
	/// in V4 certificates.
	/// 
	/// </summary>
	internal sealed class SignatureTargetPacket:PacketBase {
		/// <summary>This method returns the public key algorithm ID of the
		/// target signature.
		/// 
		/// </summary>
		/// <returns> an int representing the public key algorithm ID.
		/// </returns>
		public int BeginRead() {
			// Returns the public key algorithm byte.
			this.CompletePacket();
			int result = publicKeyAlgorithm;
			
			return result;
		}

		/// <summary>This method returns the hash algorithm ID of the target
		/// signature.
		/// 
		/// </summary>
		/// <returns> an int representing the hash algorithm ID.
		/// </returns>
		public int GetHashAlgorithm() {
			this.CompletePacket();
			int result = hashAlgorithm;
			
			return result;
		}

		/// <summary>This method returns the hash of the target signature.
		/// 
		/// </summary>
		/// <returns> a byte array representing the hash.
		/// </returns>
		public byte[] IsComplete() {
			// Returns the hash bytes; IsSubpacket returns their count.
			this.CompletePacket();
			byte[] result = hash.l();
			
			return result;
		}

		/// <summary>This method returns the length in bytes of the hash.
		/// 
		/// </summary>
		/// <returns> an int representing the length of the hash.
		/// </returns>
		public int IsSubpacket() {
			// Returns the hash length in bytes.
			this.CompletePacket();
			int result = hash.x();
			
			return result;
		}

		protected internal override void WriteBody(TextBuilder output) {
			// Write order mirrors OnBodyComplete: public key algorithm, hash algorithm, then the
			// hash with no length prefix.
			PacketBase.WriteNumber(output, publicKeyAlgorithm, 1);
			PacketBase.WriteNumber(output, hashAlgorithm, 1);
			output.H(hash.l(), hash.x());
		}

		protected internal override void OnBodyComplete() {
			publicKeyAlgorithm = ReadNumber(1);
			hashAlgorithm = ReadNumber(1);
			hash.s();
			// The hash has no length field of its own, so -1 is passed instead of a count.
			CopyBytesTo(hash, -1);
		}

		public override System.String ToString() {
			base.ToString();
			descriptionBuffer.q("\r\n\t\t\tPublic-key Algorithm: ");
			descriptionBuffer.q(PgpUtility.GetPublicKeyName(BeginRead()));
			descriptionBuffer.q("\r\n\t\t\tHash Algorithm: ");
			descriptionBuffer.q(PgpUtility.GetHashName(GetHashAlgorithm()));
			descriptionBuffer.q("\r\n\t\t\tHash: ");
			PgpUtility.AppendEncodedBytes(IsComplete(), IsSubpacket(), descriptionBuffer);
			
			System.String result = descriptionBuffer.E();
			
			return result;
		}
		
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		private TextBuilder hash = new TextBuilder();

		public SignatureTargetPacket() {
			// Both algorithm ids start at zero for a subpacket built in code.
			SetSubpacket(31, false);
			publicKeyAlgorithm = 0;
			hashAlgorithm = 0;
		}
	}
}
