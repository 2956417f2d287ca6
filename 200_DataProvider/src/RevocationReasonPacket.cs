/*
 * Parses and writes the reason-for-revocation subpacket (tag 29): a one-byte reason code followed
 * by a reason string. SignaturePacket.GetRevocationReasonCode and GetRevocationReason read it
 * through IsEnabled and GetReason. Both getters call CompletePacket first.
 */
namespace DataProvider {
	/// <summary> A class that contains reason for revocation subpacket in
	/// V4 certificates.
	/// 
	/// </summary>
	internal sealed class RevocationReasonPacket:PacketBase {
		/// <summary>This method returns the code corresponding to the reason for
		/// revocation of this key.
		/// 
		/// </summary>
		/// <returns> an int representing the reason code.
		/// </returns>
		public int IsEnabled() {
			// Returns the reason code.
			this.CompletePacket();
			int result = this.reasonCode;
			
			return result;
		}

		/// <summary>This method returns the message explaining the reason
		/// for revocation.
		/// 
		/// </summary>
		/// <returns> a String representing the revocation reason.
		/// </returns>
		public System.String GetReason() {
			this.CompletePacket();
			System.String result = reason.E();
			
			return result;
		}

		protected internal override void WriteBody(TextBuilder output) {
			PacketBase.WriteNumber(output, this.reasonCode, 1);
			// The string is written with no length prefix, since OnBodyComplete takes everything
			// after the code as the reason.
			PacketBase.WriteString(output, reason.E());
		}

		protected internal override void OnBodyComplete() {
			this.reasonCode = ReadNumber(1);
			reason.s();
			// CopyBytesInto gets -1 instead of a count, because the reason has no length field of
			// its own.
			this.CopyBytesInto(reason, -1);
		}

		public override System.String ToString() {
			base.ToString();
			descriptionBuffer.q("\r\n\t\t\tCode: ");
			descriptionBuffer.H(this.IsEnabled());
			descriptionBuffer.q("\r\n\t\t\tReason: ");
			descriptionBuffer.q(GetReason());
			
			System.String result = descriptionBuffer.E();
			
			return result;
		}
		
		private int reasonCode;
		private TextBuilder reason = new TextBuilder();

		public RevocationReasonPacket() {
			// The code starts at zero for a subpacket built in code.
			SetSubpacket(29, false);
			this.reasonCode = 0;
		}
	}
}
