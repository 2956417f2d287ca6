/*
 * Reads or builds the fixed 8-byte header of a wrap token: token ID, a sender value, an encryption
 * value and filler, each a 16-bit field. The reading constructor takes the fields from the token
 * and updates the given GssContextFlags; the writing constructor builds the bytes from the
 * cipher's modes, and WriteHeaderTo emits them.
 */
namespace Archiving
{
	/// <summary>
	/// Utility class which constructs and processes the
	/// header of the wrapping token.
	/// </summary>
	internal class GssWrapHeader
	{
		public int tokenId;
		public int senderSequence;
		public int encryptionFlags;
		public byte[] headerBytes = new byte[8];
		/// <summary>
		/// Reads a token header. 
		/// </summary>
		/// <param name="der">a reader containing the token.</param>
		/// <param name="sktRes">the parameters to update</param>
		public GssWrapHeader(PacketReader der, GssContextFlags sktRes)
		{
			headerBytes = der.vE(headerBytes.Length);
			tokenId = IPacketReader.w(headerBytes,0);
			senderSequence = IPacketReader.w(headerBytes,2);
			encryptionFlags = IPacketReader.w(headerBytes, 4);
			int filler = IPacketReader.w(headerBytes,6);
			// Values 0, 512 and 4096 turn the checksum flag on; any other value turns it off.
			switch (encryptionFlags)
			{
				case 0:
				case 512:
				case 4096:
					sktRes.SetUsesChecksum(true);
					break;
				default:
					sktRes.SetUsesChecksum(false);
					break;
			}
			// Every header read resets the flags' sequence number to 0.
			sktRes.SetFlags(0);
		}
		/// <summary>
		/// constructs a token header bytes.
		/// </summary>
		public GssWrapHeader(int tokenType, GssContextFlags skt, KerberosCipher rc4)
		{
			this.tokenId = tokenType;
			this.senderSequence = rc4.GetSigningMode();
			// The flags' checksum setting chooses the seal mode written into bytes 4 and 5.
			this.encryptionFlags = rc4.SelectSealMode(skt.GetUsesChecksum());
			// token id 
			this.headerBytes[0] = (byte)(tokenType >> 8);
			this.headerBytes[1] = (byte)tokenType;
			// direction
			this.headerBytes[2] = (byte)(this.senderSequence >> 8);
			this.headerBytes[3] = (byte)this.senderSequence;
			// sgc type
			this.headerBytes[4] = (byte)(this.encryptionFlags >> 8);
			this.headerBytes[5] = (byte)(this.encryptionFlags);
			// filler
			BufferWriter.y(this.headerBytes, 6, 0xffff);
		}
		/// <summary>
		/// Write the token header into the specified writer
		/// </summary>
		/// <param name="w">the writer to take the header</param>
		public void WriteHeaderTo(TokenWriter w)
		{
			w.vQ(this.headerBytes);
		}
	}
}
