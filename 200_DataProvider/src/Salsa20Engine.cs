/*
 * Generates a Salsa20 or XSalsa20 keystream and XORs it into byte arrays in place, carrying the
 * offset inside the current 64-byte block from call to call. Initialize must run first; it lays
 * out the 16-word state from key, nonce and starting block counter. Each ProcessBytes call then
 * continues the stream where the last one stopped. Whenever the offset returns to a block start, a
 * fresh block is computed and the counter advanced. Variant 1 selects the extended form with a
 * 24-byte nonce; any other value gives plain Salsa20.
 */
using System;

namespace DataProvider {
	internal sealed class Salsa20Engine {
		private uint[] input = (new uint[16]);

		private uint[] workingState = (new uint[16]);

		private byte[] keystream = ((new byte[64]));

		private int position = 0;

		private int rounds = 20;

		private int variant = 1;

		/// <summary>
		/// These constant words go on the diagonal at positions 0, 5, 10 and 15: sigma for 32-byte
		/// keys and tau for 16-byte keys.
		/// </summary>
		private static uint[] sigma = (new uint[]{1634760805,857760878,2036477234,1797285236});

		private static uint[] tau = (new uint[]{1634760805,824206446,2036477238,1797285236});

		public void Initialize(byte[] key, byte[] iv, ulong block, int rounds, int variant) {
			SetupState(this.input, key, iv, block, variant);
			this.variant = variant;
			this.rounds = rounds;
			this.position = 0;
		}

		public void ProcessBytes(byte[] bytes) {
			XorKeystream(bytes, this.input, this.workingState, this.keystream, position, this.rounds);
			// position wraps within 0-63. After 70 bytes from 0 it is 70 & 63 = 6, so the next
			// call resumes at byte 6 of the block already in keystream.
			position += bytes.Length;
			position &= 0x3f;
		}

		public void Transform(byte[] bytes) {
			ProcessBytes(bytes);
		}

		/// <summary>
		/// Copies the state into x and runs the loop once per two rounds, each pass a column round
		/// then a row round. It then adds the original state back and writes the 16 words
		/// little-endian into 64 bytes. Because the loop steps by 2 while i is above 0, a count of
		/// 7 runs four passes.
		/// </summary>
		private static void ComputeBlock(int rounds, uint[] input, uint[] x, byte[] output) {
			Array.Copy(input, 0, x, 0, 16);
			for (int i = rounds; i > 0; i -= 2) {
				x[4] ^= RotateLeft(x[0] + x[12], 7);
				x[8] ^= RotateLeft(x[4] + x[0], 9);
				x[12] ^= RotateLeft(x[8] + x[4], 13);
				x[0] ^= RotateLeft(x[12] + x[8], 18);
				x[9] ^= RotateLeft(x[5] + x[1], 7);
				x[13] ^= RotateLeft(x[9] + x[5], 9);
				x[1] ^= RotateLeft(x[13] + x[9], 13);
				x[5] ^= RotateLeft(x[1] + x[13], 18);
				x[14] ^= RotateLeft(x[10] + x[6], 7);
				x[2] ^= RotateLeft(x[14] + x[10], 9);
				x[6] ^= RotateLeft(x[2] + x[14], 13);
				x[10] ^= RotateLeft(x[6] + x[2], 18);
				x[3] ^= RotateLeft(x[15] + x[11], 7);
				x[7] ^= RotateLeft(x[3] + x[15], 9);
				x[11] ^= RotateLeft(x[7] + x[3], 13);
				x[15] ^= RotateLeft(x[11] + x[7], 18);
				x[1] ^= RotateLeft(x[0] + x[3], 7);
				x[2] ^= RotateLeft(x[1] + x[0], 9);
				x[3] ^= RotateLeft(x[2] + x[1], 13);
				x[0] ^= RotateLeft(x[3] + x[2], 18);
				x[6] ^= RotateLeft(x[5] + x[4], 7);
				x[7] ^= RotateLeft(x[6] + x[5], 9);
				x[4] ^= RotateLeft(x[7] + x[6], 13);
				x[5] ^= RotateLeft(x[4] + x[7], 18);
				x[11] ^= RotateLeft(x[10] + x[9], 7);
				x[8] ^= RotateLeft(x[11] + x[10], 9);
				x[9] ^= RotateLeft(x[8] + x[11], 13);
				x[10] ^= RotateLeft(x[9] + x[8], 18);
				x[12] ^= RotateLeft(x[15] + x[14], 7);
				x[13] ^= RotateLeft(x[12] + x[15], 9);
				x[14] ^= RotateLeft(x[13] + x[12], 13);
				x[15] ^= RotateLeft(x[14] + x[13], 18);
			}
			for (int i = 0; i < 16; i++) {
				x[i] += input[i];
				StoreLittleEndian(x[i], output, i * 4);
			}
		}

		/// <summary>
		/// Plain Salsa20 accepts a 16- or 32-byte key with an 8-byte nonce. The extended form
		/// requires a 32-byte key and a 24-byte nonce.
		/// </summary>
		private static void SetupState(uint[] state, byte[] key, byte[] iv, ulong counter, int variant) {
			bool extended = variant == 1;
			if (!extended && key.Length != 32 && key.Length != 16)
				throw (new System.Security.Cryptography.CryptographicException("salsa20 requires a 128 or 256 bit key"));
			if (extended && key.Length != 32)
				throw (new System.Security.Cryptography.CryptographicException("xsalsa20 requires a 256 bit key"));
			if (!extended && iv.Length != 8)
				throw (new System.Security.Cryptography.CryptographicException("salsa20 requires exactly 64 bit iv"));
			if (extended && iv.Length != 24)
				throw (new System.Security.Cryptography.CryptographicException("xsalsa20 requires exactly 192 bit iv"));

			bool shortKey = key.Length == 16;
			// A 16-byte key is loaded into both key halves, so words 11-14 repeat words 1-4.
			for (int i = 0; i < 4; i++)
				state[i * 5] = shortKey ? tau[i] : sigma[i];

			state[1] = LoadLittleEndian(key, 0);
			state[2] = LoadLittleEndian(key, 4);
			state[3] = LoadLittleEndian(key, 8);
			state[4] = LoadLittleEndian(key, 12);
			state[11] = LoadLittleEndian(key, shortKey ? 0 : 16);
			state[12] = LoadLittleEndian(key, shortKey ? 4 : 20);
			state[13] = LoadLittleEndian(key, shortKey ? 8 : 24);
			state[14] = LoadLittleEndian(key, shortKey ? 12 : 28);
			state[6] = LoadLittleEndian(iv, 0);
			state[7] = LoadLittleEndian(iv, 4);
			// The 64-bit block counter is split low word first into words 8 and 9.
			state[8] = (uint)counter;
			state[9] = (uint)(counter >> 32);

			// Nonce bytes 0-15 go through one 20-round block. Subtracting the input words undoes
			// the feed-forward addition, and the results at words 0, 5, 10, 15, 6, 7, 8, 9 become
			// the new key. The subtractions must run before words 6-9 are overwritten with the
			// last 8 nonce bytes and the counter.
			if (extended) {
				state[8] = LoadLittleEndian(iv, 8);
				state[9] = LoadLittleEndian(iv, 12);
				uint[] hash = new uint[16];
				ComputeBlock(20, state, hash, new byte[64]);
				state[1] = hash[0] - state[0];
				state[2] = hash[5] - state[5];
				state[3] = hash[10] - state[10];
				state[4] = hash[15] - state[15];
				state[11] = hash[6] - state[6];
				state[12] = hash[7] - state[7];
				state[13] = hash[8] - state[8];
				state[14] = hash[9] - state[9];
				state[6] = LoadLittleEndian(iv, 16);
				state[7] = LoadLittleEndian(iv, 20);
				state[8] = (uint)counter;
				state[9] = (uint)(counter >> 32);
			}
		}

		/// <summary>
		/// index is the byte within the current block. A new block is computed only when index is
		/// 0, so a call that starts mid-block uses keystream left over from the previous call. The
		/// counter is advanced right after each block, so input always holds the next block's
		/// counter.
		/// </summary>
		internal static void XorKeystream(byte[] data, uint[] input, uint[] working, byte[] keystream, int offset, int rounds) {
			for (int i = 0; i < data.Length; i++) {
				int index = (i + offset) % 64;
				if (index == 0) {
					ComputeBlock(rounds, input, working, keystream);
					IncrementCounter(input);
				}
				data[i] = (byte)(keystream[index] ^ data[i]);
			}
		}

		private static uint LoadLittleEndian(byte[] x, int i) {
			return (x[i] | (uint)x[i + 1] << 8 | (uint)x[i + 2] << 16 | (uint)x[i + 3] << 24);
		}

		private static void StoreLittleEndian(uint j, byte[] output, int offset) {
			output[offset++] = (byte)(j);
			output[offset++] = (byte)(j >> 8);
			output[offset++] = (byte)(j >> 16);
			output[offset] = (byte)(j >> 24);
		}

		private static uint RotateLeft(uint value, int bits) {
			// Every caller passes 7, 9, 13 or 18, so both shift amounts stay within 0-31.
			return (value << bits) | (value >> (32 - bits));
		}

		/// <summary>
		/// Words 8 and 9 form a 64-bit counter, low word first, and the high word steps when the
		/// low word wraps to 0.
		/// </summary>
		private static void IncrementCounter(uint[] input) {
			input[8]++;
			if (input[8] == 0)
				input[9]++;
		}
	}
}
