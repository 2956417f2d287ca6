/*
 * Encrypts or decrypts byte arrays in place by XORing each byte with a byte of the 20-round ChaCha
 * keystream, so Encrypt and Decrypt give the same result. Initialize fills the 16-word state from
 * key, nonce, counter and mode through SetupState. Every later call hands the state, a scratch
 * array, the 64-byte keystream buffer and the saved position to XorKeystream. That method makes a
 * new block whenever the running byte offset reaches a multiple of 64 and bumps counter word 12
 * after each block, so successive calls continue one unbroken stream. Reset zeroes state, buffers
 * and position, so calling it after Initialize discards the loaded key.
 */
using System;
using System.Data.Common;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Net.Sockets;

namespace QueryRewriting
{
	internal sealed class ChaCha20Stream
	{
		/// <summary>
		/// Only zeroes the fields; Initialize must run before Encrypt or Decrypt to load key and
		/// nonce into the state.
		/// </summary>
		public ChaCha20Stream()
		{
			this.Reset();
		}

		/// <summary>
		/// Leaves mode as it was; only the arrays, position and blockCounter are cleared.
		/// </summary>
		public void Reset()
		{
			for (int index = 0; index < 16; index++)
			{
				this.state[index] = this.workingState[index] = 0;
			}

			for (int index = 0; index < 64; index++)
			{
				this.keystream[index] = 0;
			}

			this.position = 0;
			this.blockCounter = 0;
		}

		/// <summary>
		/// The key must hold at least 32 bytes. With mode 0 the nonce is 12 or 8 bytes; any other
		/// mode reads 24 nonce bytes. Position and keystream are not touched here, so after
		/// reinitializing mid-block, the rest of the old block's bytes are used before the first
		/// block from the new state.
		/// </summary>
		public void Initialize(byte[] key, byte[] nonce, long counter, int mode)
		{
			ChaCha20Stream.SetupState(this.state, key, nonce, counter, mode);

			this.mode = mode;
		}

		public void Encrypt(byte[] data)
		{
			// Example: position 60 and 10 bytes of data. The first 4 bytes use offsets 60-63 of
			// the held block, a fresh block serves the other 6, and position becomes (60+10)%64 =
			// 6.
			ChaCha20Stream.XorKeystream(data, this.state, this.workingState, this.keystream, this.position);

			this.position += data.Length;
			this.position %= 64;
		}

		public void Decrypt(byte[] data)
		{
			// Chunk sizes need not match those used to encrypt, because the keystream depends only
			// on the total byte offset since Initialize.
			ChaCha20Stream.XorKeystream(data, this.state, this.workingState, this.keystream, this.position);

			this.position += data.Length;
			this.position %= 64;
		}

		// Private fields

		private uint[] state = new uint[16];
		/// <summary>
		/// workingState is scratch space for Block's rounds; keystream keeps the current block's 64
		/// bytes between calls so a later call can finish it.
		/// </summary>
		private uint[] workingState = new uint[16];
		private byte[] keystream = new byte[64];

		/// <summary>
		/// Offset into keystream for the next byte; Encrypt and Decrypt keep it in 0..63.
		/// </summary>
		private int position = 0;
		private ulong blockCounter = 0;

		private int mode = 0;

		// Private statics

		private static uint[] Sigma = new System.UInt32[4] { 1634760805u, 857760878u, 2036477234u, 1797285236u };

		// Private methods

		private static void Block(int rounds, uint[] input, uint[] x, byte[] output)
		{
			// Copies input into x and runs the rounds two per iteration, so 20 means ten
			// column-plus-diagonal double rounds. It then writes x[i] + input[i] little-endian
			// into output. x is left holding the round result without that addition, which
			// SetupState relies on.
			Array.Copy(input, 0, x, 0, 16);

			for (int round = rounds; round > 0; round -= 2)
			{
				x[0] += x[4];
				x[12] = ChaCha20Stream.RotateLeft(x[12] ^ x[0], 16);
				x[8] += x[12];
				x[4] = ChaCha20Stream.RotateLeft(x[4] ^ x[8], 12);
				x[0] += x[4];
				x[12] = ChaCha20Stream.RotateLeft(x[12] ^ x[0], 8);
				x[8] += x[12];
				x[4] = ChaCha20Stream.RotateLeft(x[4] ^ x[8], 7);
				x[1] += x[5];
				x[13] = ChaCha20Stream.RotateLeft(x[13] ^ x[1], 16);
				x[9] += x[13];
				x[5] = ChaCha20Stream.RotateLeft(x[5] ^ x[9], 12);
				x[1] += x[5];
				x[13] = ChaCha20Stream.RotateLeft(x[13] ^ x[1], 8);
				x[9] += x[13];
				x[5] = ChaCha20Stream.RotateLeft(x[5] ^ x[9], 7);
				x[2] += x[6];
				x[14] = ChaCha20Stream.RotateLeft(x[14] ^ x[2], 16);
				x[10] += x[14];
				x[6] = ChaCha20Stream.RotateLeft(x[6] ^ x[10], 12);
				x[2] += x[6];
				x[14] = ChaCha20Stream.RotateLeft(x[14] ^ x[2], 8);
				x[10] += x[14];
				x[6] = ChaCha20Stream.RotateLeft(x[6] ^ x[10], 7);
				x[3] += x[7];
				x[15] = ChaCha20Stream.RotateLeft(x[15] ^ x[3], 16);
				x[11] += x[15];
				x[7] = ChaCha20Stream.RotateLeft(x[7] ^ x[11], 12);
				x[3] += x[7];
				x[15] = ChaCha20Stream.RotateLeft(x[15] ^ x[3], 8);
				x[11] += x[15];
				x[7] = ChaCha20Stream.RotateLeft(x[7] ^ x[11], 7);

				// Second half of each double round: the same quarter-round on the diagonals
				// (0,5,10,15), (1,6,11,12), (2,7,8,13) and (3,4,9,14).
				x[0] += x[5];
				x[15] = ChaCha20Stream.RotateLeft(x[15] ^ x[0], 16);
				x[10] += x[15];
				x[5] = ChaCha20Stream.RotateLeft(x[5] ^ x[10], 12);
				x[0] += x[5];
				x[15] = ChaCha20Stream.RotateLeft(x[15] ^ x[0], 8);
				x[10] += x[15];
				x[5] = ChaCha20Stream.RotateLeft(x[5] ^ x[10], 7);
				x[1] += x[6];
				x[12] = ChaCha20Stream.RotateLeft(x[12] ^ x[1], 16);
				x[11] += x[12];
				x[6] = ChaCha20Stream.RotateLeft(x[6] ^ x[11], 12);
				x[1] += x[6];
				x[12] = ChaCha20Stream.RotateLeft(x[12] ^ x[1], 8);
				x[11] += x[12];
				x[6] = ChaCha20Stream.RotateLeft(x[6] ^ x[11], 7);
				x[2] += x[7];
				x[13] = ChaCha20Stream.RotateLeft(x[13] ^ x[2], 16);
				x[8] += x[13];
				x[7] = ChaCha20Stream.RotateLeft(x[7] ^ x[8], 12);
				x[2] += x[7];
				x[13] = ChaCha20Stream.RotateLeft(x[13] ^ x[2], 8);
				x[8] += x[13];
				x[7] = ChaCha20Stream.RotateLeft(x[7] ^ x[8], 7);
				x[3] += x[4];
				x[14] = ChaCha20Stream.RotateLeft(x[14] ^ x[3], 16);
				x[9] += x[14];
				x[4] = ChaCha20Stream.RotateLeft(x[4] ^ x[9], 12);
				x[3] += x[4];
				x[14] = ChaCha20Stream.RotateLeft(x[14] ^ x[3], 8);
				x[9] += x[14];
				x[4] = ChaCha20Stream.RotateLeft(x[4] ^ x[9], 7);
			}

			// Adding the input words back happens only in the byte output; x itself is not changed
			// by this loop.
			for (int index = 0; index < 16; index++)
			{
				ChaCha20Stream.WriteUInt32(x[index] + input[index], output, index * 4);
			}
		}

		/// <summary>
		/// Little-endian: the byte at offset is least significant. Example: bytes 1, 2, 0, 0 give
		/// 513. The masks only keep each shifted byte in its own position.
		/// </summary>
		private static uint ReadUInt32(byte[] data, int offset)
		{
			uint result =
				((uint)data[offset] & 255) |
				(((uint)data[offset + 1] << 8) & 65280) |
				(((uint)data[offset + 2] << 16) & 16711680) |
				(((uint)data[offset + 3] << 24) & 4278190080);

			return result;
		}

		/// <summary>
		/// Inverse of ReadUInt32: writes the least significant byte first and advances a local copy
		/// of offset.
		/// </summary>
		public static void WriteUInt32(uint value, byte[] output, int offset)
		{
			output[offset++] = (byte)(value & 255);
			output[offset++] = (byte)((value >> 8) & 255);
			output[offset++] = (byte)((value >> 16) & 255);
			output[offset++] = (byte)((value >> 24) & 255);
		}

		private static uint RotateLeft(uint value, int count)
		{
			// C# masks a uint shift count to its low five bits, so >> -count acts as >> (32 -
			// count); with count 16 this swaps the two halves.
			return (value << count) | (value >> -count);
		}

		public static void SetupState(uint[] state, byte[] key, byte[] nonce, long counter, int mode)
		{
			// Words 0-3 always take the four Sigma constants and words 4-11 the first 32 key
			// bytes, whatever the mode.
			Array.Copy(ChaCha20Stream.Sigma, 0, state, 0, 4);

			state[4] = ChaCha20Stream.ReadUInt32(key, 0);
			state[5] = ChaCha20Stream.ReadUInt32(key, 4);
			state[6] = ChaCha20Stream.ReadUInt32(key, 8);
			state[7] = ChaCha20Stream.ReadUInt32(key, 12);
			state[8] = ChaCha20Stream.ReadUInt32(key, 16);
			state[9] = ChaCha20Stream.ReadUInt32(key, 20);
			state[10] = ChaCha20Stream.ReadUInt32(key, 24);
			state[11] = ChaCha20Stream.ReadUInt32(key, 28);

			// A 12-byte nonce uses a 32-bit counter in word 12. An 8-byte nonce splits a 64-bit
			// counter across words 12 (low) and 13 (high). Other lengths leave words 12-15
			// unchanged.
			if (mode == 0)
			{
				if (nonce.Length == 12)
				{
					state[12] = (uint)counter;
					state[13] = ChaCha20Stream.ReadUInt32(nonce, 0);
					state[14] = ChaCha20Stream.ReadUInt32(nonce, 4);
					state[15] = ChaCha20Stream.ReadUInt32(nonce, 8);
				}
				else
				{
					if (nonce.Length == 8)
					{
						state[12] = (uint)counter;
						state[13] = (uint)(counter >> 32);
						state[14] = ChaCha20Stream.ReadUInt32(nonce, 0);
						state[15] = ChaCha20Stream.ReadUInt32(nonce, 4);
					}
				}
			}
			else
			{
				// First 16 nonce bytes go into words 12-15, so one 20-round Block over the key and
				// those words derives a 32-byte subkey. The last 8 nonce bytes later become words
				// 14-15.
				state[12] = ChaCha20Stream.ReadUInt32(nonce, 0);
				state[13] = ChaCha20Stream.ReadUInt32(nonce, 4);
				state[14] = ChaCha20Stream.ReadUInt32(nonce, 8);
				state[15] = ChaCha20Stream.ReadUInt32(nonce, 12);

				var block = new uint[16];

				// The byte output of Block includes the added input and is thrown away; the subkey
				// comes from the round result left in block.
				ChaCha20Stream.Block(20, state, block, new byte[64]);

				var subKey = new byte[32];

				// Subkey bytes 0-15 come from words 0-3 and bytes 16-31 from words 12-15;
				// index*4-32 maps word 12 to offset 16.
				for (int index = 0; index < 4; index++)
				{
					ChaCha20Stream.WriteUInt32(block[index], subKey, index * 4);
				}

				for (int index = 12; index < 16; index++)
				{
					ChaCha20Stream.WriteUInt32(block[index], subKey, index * 4 - 32);
				}

				state[4] = ChaCha20Stream.ReadUInt32(subKey, 0);
				state[5] = ChaCha20Stream.ReadUInt32(subKey, 4);
				state[6] = ChaCha20Stream.ReadUInt32(subKey, 8);
				state[7] = ChaCha20Stream.ReadUInt32(subKey, 12);
				state[8] = ChaCha20Stream.ReadUInt32(subKey, 16);
				state[9] = ChaCha20Stream.ReadUInt32(subKey, 20);
				state[10] = ChaCha20Stream.ReadUInt32(subKey, 24);
				state[11] = ChaCha20Stream.ReadUInt32(subKey, 28);
				// Here the counter is cut to 32 bits and word 13 is zeroed.
				state[12] = (uint)counter;
				state[13] = 0;
				state[14] = ChaCha20Stream.ReadUInt32(nonce, 16);
				state[15] = ChaCha20Stream.ReadUInt32(nonce, 20);
			}
		}

		/// <summary>
		/// Position is not updated here; callers advance it. Because a block is made only when the
		/// offset is 0, a call starting at position 0 makes a fresh block before its first byte.
		/// </summary>
		internal static void XorKeystream(byte[] data, uint[] state, uint[] working, byte[] keystream, int position)
		{
			for (int index = 0; index < data.Length; index++)
			{
				int offset = (index + position) % 64;

				if (offset == 0)
				{
					ChaCha20Stream.Block(20, state, working, keystream);

					// Word 12 rises once per block. When it wraps to zero, the exception comes
					// right after the block for counter 4294967295 is made and before any of its
					// bytes are used. Bytes already processed in this call stay XORed.
					if ((++state[12]) == 0)
					{
						throw new CryptographicException("The ChaCha counter overflow.");
					}
				}

				data[index] = (byte)(keystream[offset] ^ data[index]);
			}
		}
	}
}
