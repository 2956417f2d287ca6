/*
 * Converts between bytes and Base64 text on the instance's InputStream and OutputStream, and also
 * writes a 5-bit encoding that turns each five bytes into eight characters. Standard Base64 is
 * padded and can be split into lines. The URL-safe form uses '-' and '_' for the last two symbols
 * and writes no padding. Each public entry point picks its flags and hands off to a private loop
 * that runs until Read reports the end. The inherited IsDirty flag, exposed through GetFinished
 * and SetFinished, is also the line-wrapping switch when encoding.
 */
namespace Codec
{
	using CoreStream = MelmeTro.core.j2cs.CoreStream;

	internal sealed partial class Base64EncodeStream:ConfigSettings
	{
		
		/// <summary>
		/// Returns the inherited IsDirty flag, which EncodeStandard and EncodeUrlSafe pass on as
		/// the wrap setting.
		/// </summary>
		public bool GetFinished()
		{
			return base.IsDirty;
		}
		public void SetFinished(bool finished)
		{
			base.IsDirty = finished;
		}
		
		/// <summary>
		/// No padding is written, and EncodeStream skips wrapping when urlSafe is set, so IsDirty
		/// has no effect on this output.
		/// </summary>
		internal void EncodeUrlSafe()
		{
			this.EncodeStream(InputStream, OutputStream, base.IsDirty, false, true);
		}
		
		/**
        * Base 64 encode the InputStream into the OutputStream
        */
		internal void EncodeStandard()
		{
			this.EncodeStream(InputStream, OutputStream, base.IsDirty, true, false);
		}
		
		/// <summary>
		/// value is a 6-bit index from 0 to 63 taken from the alphabet, except that URL-safe output
		/// replaces 62 and 63 with '-' and '_'.
		/// </summary>
		private static char ToBase64Char(int value, bool urlSafe)
		{
			if (urlSafe)
			{
				if (value == 62)
					return '-';
				if (value == 63)
					return '_';
			}
			return alphabet[value];
		}
		
		private void EncodeStream(CoreStream input, CoreStream output, bool wrap, bool pad, bool urlSafe)
		{
			// Each Read fills up to three bytes, and a group's 24 bits become four 6-bit indices.
			byte[] buffer = new byte[3];
			
			//input buffer for fragments of 3 bytes each
			int count = default(int); //number of valid bytes in the buffer
			int lineLength = 0;
			
			while (true)
			{
				count = input.Read(buffer);
				// Progress is reported only when encoding the instance's own streams.
				if (input == InputStream && output == OutputStream)
					ReportProgress();
				
				if (count == -1)
					break;
				
				switch (count)
				{
					
					// Example: bytes 77, 97, 110 give indices 77>>2 = 19, (1<<4)+(97>>4) = 22,
					// (1<<2)+(110>>6) = 5 and 110&0x3f = 46.
					case 3: 
						output.Write(ToBase64Char((buffer[0] >> 2) & 0x3f, urlSafe));
						output.Write(ToBase64Char(((buffer[0] << 4) & 0x30) + ((buffer[1] >> 4) & 0x0f), urlSafe));
						output.Write(ToBase64Char(((buffer[1] << 2) & 0x3c) + ((buffer[2] >> 6) & 0x03), urlSafe));
						output.Write(ToBase64Char((buffer[2]) & 0x3f, urlSafe));
						
						break;
					
					// Two bytes hold 16 bits, so the third index ends in two zero bits, and one
					// '=' keeps a padded group at four characters.
					case 2: 
						output.Write(ToBase64Char((buffer[0] >> 2) & 0x3f, urlSafe));
						output.Write(ToBase64Char(((buffer[0] << 4) & 0x30) + ((buffer[1] >> 4) & 0x0f), urlSafe));
						output.Write(ToBase64Char(((buffer[1] << 2) & 0x3c), urlSafe));
						if (pad && !urlSafe)
							output.Write('=');
						break;
					
					// One byte yields two characters, the second ending in four zero bits,
					// followed by two '=' when padding.
					case 1: 
						output.Write(ToBase64Char((buffer[0] >> 2) & 0x3f, urlSafe));
						output.Write(ToBase64Char(((buffer[0] << 4) & 0x30), urlSafe));
						if (pad && !urlSafe)
						{
							output.Write('=');
							output.Write('=');
						}
						break;
				}
				
				// lineLength counts whole four-character groups, so CR LF is written only when it
				// equals options.RetryCount exactly; a value that is not a multiple of 4 never
				// matches.
				if (wrap && !urlSafe)
				{
					lineLength += 4;
					if (lineLength == options.RetryCount)
					{
						output.Write(SettingsStore.crBytes);
						output.Write(SettingsStore.lfBytes);
						lineLength = 0;
					}
				}
			}
		}
		
		internal void DecodeUrlSafe()
		{
			this.DecodeStream(InputStream, OutputStream, true);
		}
		
		internal void DecodeStandard()
		{
			this.DecodeStream(InputStream, OutputStream, false);
		}
		
		private void DecodeStream(CoreStream input, CoreStream output, bool urlSafe)
		{
			// values holds one group's four 6-bit values, where 99 marks a position with no data;
			// a group yields at most three bytes.
			sbyte[] values = new sbyte[4];
			//decoded values of one group of 4 characters
			byte[] buffer = new byte[65536]; //input buffer
			int offset = 0; //offset of next byte in buffer
			int count = 0; //number of valid bytes in buffer
			int next; //next input byte
			
			// Each pass gathers one group of four values and writes its bytes, repeating until the
			// last Read returned a negative count.
			do
			{
				int filled = 0; //number of values in the group
				bool complete = true;
				
				while (filled < 4)
				{
					// The 64 KB buffer is refilled only after every byte of the previous read has
					// been consumed.
					if (offset >= count)
					{
						offset = 0;
						count = input.Read(buffer);
					}
					if (input == InputStream && output == OutputStream)
						ReportProgress();
					
					// At end of input, a partial URL-safe group is completed with 99 markers so
					// its bytes are still written; in standard mode, or when nothing was gathered,
					// the group is dropped.
					if (count <= 0)
					{
						if (urlSafe && filled > 0)
						{
							while (filled < 4)
								values[filled++] = 99;
						}
						else
						{
							complete = false;
						}
						break;
					}
					
					next = buffer[offset++];
					
					// Bytes that the decode table maps to a non-negative value join the group.
					// Other bytes are skipped if they are CR, LF, space or tab, or if
					// IgnoreInvalidCharacters() is true; otherwise they raise a DecodeException.
					if (next < decodeTableSize && decodeTable[next] >= 0)
					{
						values[filled++] = decodeTable[next];
					}
					else if (urlSafe && next == '-')
					{
						values[filled++] = 62;
					}
					else if (urlSafe && next == '_')
					{
						values[filled++] = 63;
					}
					else if (!IgnoreInvalidCharacters() && next != '\r' && next != '\n' && next != ' ' && next != '\t')
					{
						throw new DecodeException(26, StringResolver.Decode(5, typeof(KeyDeriver), 2007795358, null));
					}
				}
				
				if (complete)
				{
					int k;
					
					// k is the number of bytes the group yields, read from the trailing 99
					// markers. For URL-safe "TW" the values are 19, 22, 99, 99, so k is 1 and the
					// single byte is (19<<2 | 22>>4) & 0xff = 77.
					if (values[3] != 99)
						k = 3;
					else if (values[2] != 99)
						k = 2;
					else
						k = 1;
					
					//we got all 4 values!
					output.Write(((values[0] << 2) | (values[1] >> 4)) & 0xff);
					
					if (k >= 2)
						output.Write(((values[1] << 4) | (values[2] >> 2)) & 0xff);
					
					if (k >= 3)
						output.Write(((values[2] << 6) | (byte) values[3]) & 0xff);
				}
			}
			while (count >= 0);
		}
		
		/// <summary>
		/// Encodes five bytes at a time as eight 5-bit indices into alphabetTable and pads a short
		/// final group with '=' to eight characters; no line breaks are written.
		/// </summary>
		internal void EncodeRaw()
		{
			byte[] buffer = new byte[5];
			
			int offset = default(int);
			// UseLowerCase() shifts every index by 32, so alphabetTable needs a second 32-entry
			// set after the first.
			if (UseLowerCase())
				offset = 32;
			else
				offset = 0;
			
			//input buffer for fragments of 5 bytes each
			int count = 0; //number of bytes in buffer
			
			while (true)
			{
				count = InputStream.Read(buffer);
				ReportProgress();
				
				if (count == -1)
					break;
				
				switch (count)
				{
					
					case 5: 
						//5 * 8 = 40 bits = 8 * 5
						OutputStream.Write(alphabetTable[((buffer[0] >> 3) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[0] << 2) & 0x1c) + ((buffer[1] >> 6) & 0x03) + offset]);
						OutputStream.Write(alphabetTable[((buffer[1] >> 1) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[1] << 4) & 0x10) + ((buffer[2] >> 4) & 0x0f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[2] << 1) & 0x1e) + ((buffer[3] >> 7) & 0x01) + offset]);
						OutputStream.Write(alphabetTable[((buffer[3] >> 2) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[3] << 3) & 0x18) + ((buffer[4] >> 5) & 0x07) + offset]);
						OutputStream.Write(alphabetTable[((buffer[4]) & 0x1f) + offset]);
						break;
					
					// Four bytes hold 32 bits: seven characters, the last ending in three zero
					// bits, plus one '='.
					case 4: 
						OutputStream.Write(alphabetTable[((buffer[0] >> 3) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[0] << 2) & 0x1c) + ((buffer[1] >> 6) & 0x03) + offset]);
						OutputStream.Write(alphabetTable[((buffer[1] >> 1) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[1] << 4) & 0x10) + ((buffer[2] >> 4) & 0x0f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[2] << 1) & 0x1e) + ((buffer[3] >> 7) & 0x01) + offset]);
						OutputStream.Write(alphabetTable[((buffer[3] >> 2) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[3] << 3) & 0x18) + offset]);
						OutputStream.Write('=');
						break;
					
					case 3: 
						OutputStream.Write(alphabetTable[((buffer[0] >> 3) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[0] << 2) & 0x1c) + ((buffer[1] >> 6) & 0x03) + offset]);
						OutputStream.Write(alphabetTable[((buffer[1] >> 1) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[1] << 4) & 0x10) + ((buffer[2] >> 4) & 0x0f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[2] << 1) & 0x1e) + offset]);
						OutputStream.Write('=');
						OutputStream.Write('=');
						OutputStream.Write('=');
						break;
					
					case 2: 
						OutputStream.Write(alphabetTable[((buffer[0] >> 3) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[0] << 2) & 0x1c) + ((buffer[1] >> 6) & 0x03) + offset]);
						OutputStream.Write(alphabetTable[((buffer[1] >> 1) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[1] << 4) & 0x10) + offset]);
						OutputStream.Write('=');
						OutputStream.Write('=');
						OutputStream.Write('=');
						OutputStream.Write('=');
						break;
					
					// Example: a single byte 0xFF gives indices 31 and 28, plus offset, followed
					// by six '='.
					case 1: 
						OutputStream.Write(alphabetTable[((buffer[0] >> 3) & 0x1f) + offset]);
						OutputStream.Write(alphabetTable[((buffer[0] << 2) & 0x1c) + offset]);
						OutputStream.Write('=');
						OutputStream.Write('=');
						OutputStream.Write('=');
						OutputStream.Write('=');
						OutputStream.Write('=');
						OutputStream.Write('=');
						break;
				}
			}
		}
	}
}
