/*
 * Parses and writes a notation subpacket (tag 20). Its layout is a four-byte flags field, two
 * two-byte lengths, then the name bytes and the value bytes. OnBodyComplete reads that layout, and
 * every getter calls CompletePacket before returning a field. WriteBody produces the same layout
 * from the current fields, so a parsed subpacket can be written back.
 */
namespace DataProvider {
	/// <summary> A class that contains a notation data subpacket, made of
	/// flags, a notation name and a notation value.
	/// 
	/// </summary>
	internal sealed class NotationDataPacket:PacketBase {
		/// <summary>This method returns the value of the flags field of this
		/// subpacket.
		/// 
		/// </summary>
		/// <returns> an int representing a bitmask of flags from this subpacket.
		/// </returns>
		public int Reset() {
			// Returns the flags bitmask, after CompletePacket.
			this.CompletePacket();
			int result = flags;
			
			return result;
		}

		/// <summary>This method returns the value of the notation name from this
		/// subpacket.
		/// 
		/// </summary>
		/// <returns> a String containing the name of this notation.
		/// </returns>
		public System.String IsSubpacket() {
			this.CompletePacket();
			System.String result = this.notationName.E();
			
			return result;
		}

		/// <summary>This method returns the value of the notation value field of
		/// this subpacket.
		/// 
		/// </summary>
		/// <returns> a String containing the notation value.
		/// </returns>
		public System.String BeginWrite() {
			this.CompletePacket();
			System.String result = notationValue.E();
			
			return result;
		}

		protected internal override void WriteBody(TextBuilder output) {
			TextBuilder encodedName = new TextBuilder();
			TextBuilder encodedValue = new TextBuilder();
			
			// Name and value are encoded into scratch builders first, because their encoded
			// lengths must be written before either string.
			PacketBase.WriteString(encodedName, this.notationName.E());
			PacketBase.WriteString(encodedValue, notationValue.E());
			
			// The order must mirror OnBodyComplete: flags, name length, value length, name bytes,
			// value bytes.
			PacketBase.WriteNumber(output, flags, 4);
			PacketBase.WriteNumber(output, encodedName.x(), 2);
			PacketBase.WriteNumber(output, encodedValue.x(), 2);
			output.H(encodedName.l(), encodedName.x());
			output.H(encodedValue.l(), encodedValue.x());
		}

		protected internal override void OnBodyComplete() {
			flags = ReadNumber(4);
			
			// Both lengths are read before either string, because the name and value follow the
			// length fields back to back.
			int nameLength = ReadNumber(2);
			int valueLength = ReadNumber(2);
			this.notationName.s();
			
			this.CopyBytesInto(this.notationName, nameLength);
			notationValue.s();
			
			this.CopyBytesInto(notationValue, valueLength);
		}

		public override System.String ToString() {
			base.ToString();
			descriptionBuffer.q("\r\n\t\t\tFlags: ");
			descriptionBuffer.H(this.Reset());
			descriptionBuffer.q("\r\n\t\t\tName: ");
			descriptionBuffer.q(IsSubpacket());
			descriptionBuffer.q("\r\n\t\t\tValue: ");
			descriptionBuffer.q(this.BeginWrite());
			
			System.String result = descriptionBuffer.E();
			
			return result;
		}
		
		private int flags;
		private TextBuilder notationName = new TextBuilder();
		private TextBuilder notationValue = new TextBuilder();

		public NotationDataPacket() {
			// Tag 20 is set as not critical, and flags start at zero until a body is parsed.
			SetSubpacket(20, false);
			flags = 0;
		}
	}
}
