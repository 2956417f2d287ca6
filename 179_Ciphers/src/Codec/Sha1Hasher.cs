namespace Codec
{
	using System;
	/// <summary>This is a general purpose implementation of SHA-1, as specified in NIST Federal
	/// Information Processing Standards Publication (FIPS) 180-1, April 1995.
	/// This implementation is not as
	/// economical on memory usage as the standard dictates in that it builds an
	/// array of 80 integers around the input text and processes that array
	/// sequentially. To use this class, first
	/// initialize a new class, then repeatedly feed portions of the
	/// message to be hashed. Once the message has been entirely processed,
	/// HashFinal() will return a 160 bit digest of the input
	/// message.
	/// </summary>
	sealed class Sha1Hasher : System.Security.Cryptography.HashAlgorithm
	{
		
		/// <summary>
		/// A sequence of integers known as Kt, as defined in FIPS 180-1, verses 6.1.1.
		/// Used during the ProcessBlock method.
		/// </summary>
		static uint[] roundConstants;
		
		/// <summary>
		/// The five core integers during the process of calculating an SHA-1 hash.
		/// </summary>
		private uint[] state;
		
		/// <summary>
		/// The current count of bytes that have been written to the buffer.
		/// </summary>
		private int bufferOffset;
		
		/// <summary>
		/// A buffer holding one 512 bit block of input bytes.
		/// </summary>
		private byte[] buffer;
		
		/// <summary>
		/// The high order integer of the number of bits set relative to this calculation.
		/// </summary>
		private uint bitCountHigh;
		
		/// <summary>
		/// The low order integer of the number of bits set relative to this calculation.
		/// </summary>
		private uint bitCountLow;
		private uint[] words;
		private global::StringComparer.Flags flags;
		
		/// <summary>Construct a default SHA-1 hash digest.</summary>
		public Sha1Hasher() : base()
		{
			
			state = new uint[20];
			bufferOffset = 0;
            buffer = new byte[64];
			this.bitCountHigh = 0;
			bitCountLow = 0;
			flags.Finalized = false;
			
			words = new uint[80];
			HashSizeValue = 160;
			Initialize();
		}
		
		/// <summary>
		/// Returns a clone of the current SHA-1 hash algorithm.
		/// </summary>
		public object Clone()
		{
			Sha1Hasher newObj = new Sha1Hasher();
			for (int i = 0; i < 20; i++)
			{
				newObj.state[i] = this.state[i];
			}
			newObj.bufferOffset = this.bufferOffset;
			for (int i = 0; i < this.buffer.Length; i++)
			{
				// Copies all 64 bytes, not just bufferOffset, so the clone's buffer matches this
				// one byte for byte.
				newObj.buffer[i] = this.buffer[i];
			}
			newObj.bitCountHigh = this.bitCountHigh;
			newObj.bitCountLow = this.bitCountLow;
			// The Finalized flag must travel with the state, or HashFinal on the clone would pad a
			// second time and produce a different digest.
			newObj.flags.Finalized = this.flags.Finalized;
			for (int i = 0; i < words.Length; i++)
			{
				newObj.words[i] = words[i];
			}
			return newObj;
		}
		
        /// <summary>Initialize the hash value for a new byte stream.</summary>
        public override void  Initialize()
        {
			bitCountLow = 0;
			this.bitCountHigh = 0;
			
			// NOTE: As per FIPS PUB 180-1, the integers state[0] through state[4] are to be
			// initialized to these hex values.
			state[0] = 0x67452301;
			state[1] = 0xEFCDAB89;
			state[2] = 0x98BADCFE;
			state[3] = 0x10325476;
			state[4] = 0xC3D2E1F0;
			
			bufferOffset = 0;
			flags.Finalized = false;
        }
		
		/// <summary>Calculate the 160 bit hash digest as defined in FIPS 180-1.</summary>
		/// <description>
		/// This is a convenience method for when streaming the byte data into this
		/// class is impractical.
		/// </description>
		protected override byte[] HashFinal()
		{
			// Once finalized, later calls skip padding and re-emit the digest from the unchanged
			// state words.
			if (this.flags.Finalized == false)
			{
				// PadBuffer reads bitCountHigh and bitCountLow, so the counters are cleared only
				// after it has run.
				this.PadBuffer();
				for (int i = 0; i < 64; ++i)
				{
					buffer[i] = 0;
				}
				bitCountLow = 0;
				this.bitCountHigh = 0;
				this.flags.Finalized = true;
			}
		    
            HashValue = new byte[20];
            for (int i = 0; i < 20; i++)
            {
                // Emits each 32-bit state word big-endian: byte i comes from state[i / 4], shifted
                // right by 24, 16, 8 or 0 bits. For example, i = 5 takes bits 16..23 of state[1].
                HashValue[i] = unchecked((byte) (state[i >> 2] >> (8*(3 - (i & 3)))));
            }
			return HashValue;
		}
		
		/// <summary>
		/// Adds a range of input bytes to the hash calculation.
		/// </summary>
		/// <param name="array">The input bytes</param>
		/// <param name="ibStart">The position of the first byte to process</param>
		/// <param name="cbSize">The number of bytes to process</param>
		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			if (array == null)
				throw new System.ArgumentNullException("input");
			
			int length;
			do
			{
			// Takes at most enough bytes to fill the current 64-byte block; the remainder is
			// handled by the next pass of the loop.
			if (64 - bufferOffset <= cbSize)
			{
				length = 64 - bufferOffset;
			}
			else
			{
				length = cbSize;
			}
			MelmeTro.core.j2cs.System.arraycopy(array, ibStart, buffer, bufferOffset, length);
			
			ibStart += length;
			cbSize -= length;
			bufferOffset += length;
			// The bit count is kept as a 64-bit value split over two words; an unsigned wrap of
			// the low word shows up as a result smaller than the amount added, and then carries
			// into the high word.
			bitCountLow = bitCountLow + (uint) (length * 8);
			if (bitCountLow < (uint) (length * 8))
			{
				this.bitCountHigh++;
			}
			
			// ProcessBlock resets bufferOffset to 0, so the buffer is only ever processed when
			// exactly full.
			if (bufferOffset == 64)
				this.ProcessBlock();
			
			// Each pass consumes up to 64 bytes.
			}
			while (cbSize > 0);
		}
		
		/// <summary>
		/// Processes the 512 bit block held in the buffer and updates the hash state.
		/// </summary>
		private void  ProcessBlock()
		{
			for (int t = 0; t < 16; ++t)
			{
				words[t] = (uint) (((buffer[t * 4] << 24) & 0xff000000) | ((buffer[t * 4 + 1] << 16) & 0x00ff0000) | ((buffer[t * 4 + 2] << 8) & 0x0000ff00) | ((buffer[t * 4 + 3]) & 0x000000ff));
			}
			// Expands the 16 message words to 80 by XOR of earlier words followed by a one-bit
			// left rotation.
			for (int t = 16; t < 80; ++t)
			{
				uint temp = words[t - 3] ^ words[t - 8] ^ words[t - 14] ^ words[t - 16];
				words[t] = (uint) ((temp << 1) | ((uint) temp >> 31));
			}
			
			uint A = state[0];
			uint B = state[1];
			uint C = state[2];
			uint D = state[3];
			uint E = state[4];
			
			for (int t = 0; t < 20; ++t)
			{
				// A rotated left by 5 plus the round function, E, the schedule word and the
				// constant; additions wrap modulo 2^32.
				uint temp = (uint) (((A << 5) | ((uint) A >> 27)) + ((B & C) | ((~ B) & D)) + E + words[t] + roundConstants[0]);
				E = D;
				D = C;
				// B rotated left by 30.
				C = (uint) ((B << 30) | ((uint) B >> 2));
				B = A;
				A = temp;
			}
			for (int t = 20; t < 40; ++t)
			{
				uint temp = (uint) (((A << 5) | ((uint) A >> 27)) + (B ^ C ^ D) + E + words[t] + roundConstants[1]);
				E = D;
				D = C;
				C = (uint) ((B << 30) | ((uint) B >> 2));
				B = A;
				A = temp;
			}
			for (int t = 40; t < 60; ++t)
			{
				uint temp = (uint) (((A << 5) | ((uint) A >> 27)) + ((B & C) | (B & D) | (C & D)) + E + words[t] + roundConstants[2]);
				E = D;
				D = C;
				C = (uint) ((B << 30) | ((uint) B >> 2));
				B = A;
				A = temp;
			}
			for (int t = 60; t < 80; ++t)
			{
				uint temp = (uint) (((A << 5) | ((uint) A >> 27)) + (B ^ C ^ D) + E + words[t] + roundConstants[3]);
				E = D;
				D = C;
				C = (uint) ((B << 30) | ((uint) B >> 2));
				B = A;
				A = temp;
			}
			
			// Adds the working variables into the running state, which carries the chain from one
			// block to the next.
			state[0] += A;
			state[1] += B;
			state[2] += C;
			state[3] += D;
			state[4] += E;
			
			bufferOffset = 0;
		}
		
		/// <summary>
		/// Pads the message as defined in FIPS 180-1, appends the bit count and
		/// processes the final block.
		/// </summary>
		private void  PadBuffer()
		{
			buffer[bufferOffset++] = 0x80;
			// Past byte 56 there is no room for the 8-byte length, so the current block is
			// zero-filled and processed, and the length goes into a fresh all-zero block.
			if (bufferOffset > 56)
			{
				while (bufferOffset < 64)
				{
					buffer[bufferOffset++] = 0x00;
				}
				this.ProcessBlock();
				
				while (bufferOffset < 56)
				{
					buffer[bufferOffset++] = 0x00;
				}
			}
			else
			{
				while (bufferOffset < 56)
				{
					buffer[bufferOffset++] = 0x00;
				}
			}
			
			// The 64-bit message length in bits is written big-endian into the last 8 bytes, high
			// word first.
			buffer[56] = (byte) (this.bitCountHigh >> 24);
			buffer[57] = (byte) (this.bitCountHigh >> 16);
			buffer[58] = (byte) (this.bitCountHigh >> 8);
			buffer[59] = (byte) (this.bitCountHigh);
			buffer[60] = (byte) (bitCountLow >> 24);
			buffer[61] = (byte) (bitCountLow >> 16);
			buffer[62] = (byte) (bitCountLow >> 8);
			buffer[63] = (byte) (bitCountLow);
			this.ProcessBlock();
		}
		static Sha1Hasher()
		{
			PacketCodec.RegisterResourceResolver();
			// The four round constants, one per group of 20 rounds, indexed 0 to 3 in
			// ProcessBlock.
			roundConstants = new uint[]{0x5A827999, 0x6ED9EBA1, 0x8F1BBCDC, 0xCA62C1D6};
		}
	}
}
