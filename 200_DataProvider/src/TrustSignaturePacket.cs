/*
 * Parses and writes the trust signature subpacket (tag 5), whose body is two one-byte numbers:
 * level, then amount. Both getters call CompletePacket first, and ToString prints the two values
 * as numbers.
 */
namespace DataProvider {
	/// <summary> A class that contains a trust signature subpacket.
	/// 
	/// </summary>
	internal sealed class TrustSignaturePacket:PacketBase {
		/// <summary>This method returns the value of the "level" field of
		/// the trust subpacket.
		/// 
		/// </summary>
		/// <returns> an int representing the value of the "level" field.
		/// </returns>
		public int IsEnabled() {
			// Returns the level byte.
			this.CompletePacket();
			int result = level;
			
			return result;
		}

		/// <summary>This method returns the value of the "amount"
		/// field of the trust subpacket.
		/// 
		/// </summary>
		/// <returns> an int representing the value of the "amount" field.
		/// </returns>
		public int GetAmount() {
			this.CompletePacket();
			int result = this.amount;
			
			return result;
		}

		protected internal override void WriteBody(TextBuilder output) {
			// Write order matches OnBodyComplete, with one byte for each value.
			PacketBase.WriteNumber(output, level, 1);
			PacketBase.WriteNumber(output, this.amount, 1);
		}

		protected internal override void OnBodyComplete() {
			level = ReadNumber(1);
			this.amount = ReadNumber(1);
		}

		public override System.String ToString() {
			base.ToString();
			descriptionBuffer.q("\r\n\t\t\tLevel: ");
			descriptionBuffer.H(this.IsEnabled());
			descriptionBuffer.q("\r\n\t\t\tAmount: ");
			descriptionBuffer.H(GetAmount());
			
			System.String result = descriptionBuffer.E();
			
			return result;
		}
		
		
		private int level;
		private int amount;

		public TrustSignaturePacket() {
			// Level and amount both start at zero for a subpacket built in code.
			SetSubpacket(5, false);
			level = 0;
			this.amount = 0;
		}
	}
}
