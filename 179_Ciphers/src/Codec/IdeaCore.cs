/*
 * Implements the IDEA cipher on 16-bit big-endian words: ExpandEncryptionKey derives 52 subkeys,
 * ExpandDecryptionKey inverts that schedule, and ProcessBlocks transforms one 8-byte block in
 * place. ProcessBlocks serves both directions, so the schedule passed in decides which one runs.
 * Multiply and MulInverse work modulo 65537, with the word 0 standing for 65536.
 */
namespace Codec
{
	/// <summary>
	/// Key schedule and block transformation of the IDEA cipher.
	/// </summary>
	internal sealed class IdeaCore : SymmetricTransformBase
	{
		public IdeaCore(){
		}

		private static ushort ReadWord(byte[] data, int offset){
			return (ushort)((ushort)(data[offset] << 8) & 65280 | data[offset + 1] & 255);
		}

		private static void WriteWord(ushort value, byte[] data, int offset){
			data[offset] = (byte)(value >> 8);
			data[offset + 1] = (byte)value;
		}

		/// <summary>
		/// Fill the subkey array from the key, rotating it for the remaining words.
		/// </summary>
		internal static void ExpandEncryptionKey(byte[] key, ushort[] subKeys){
			for(int i = 0; i < subKeys.Length; i++){
				if(i < key.Length / 2){
					subKeys[i] = ReadWord(key, i * 2);
				}else{
					// Later words are 16-bit slices of the previous eight-word block rotated left
					// by 25 bits: i=8 takes words 1 and 2, and i=15 takes words 0 and 1. Because
					// indices reach up to 15 words back, a key shorter than 16 bytes would index
					// below zero.
					uint high = subKeys[(i + 1) % 8 != 0 ? i - 7 : i - 15] & 65535u;
					uint low = subKeys[(i + 2) % 8 < 2 ? i - 14 : i - 6] & 65535u;
					subKeys[i] = (ushort)((high << 9 | low >> 7) & 65535u);
				}
			}
		}

		/// <summary>
		/// Build the inverted subkeys used to reverse the block transformation.
		/// </summary>
		internal static void ExpandDecryptionKey(byte[] key, ushort[] subKeys){
			ushort[] encKeys = new ushort[52];
			ExpandEncryptionKey(key, encKeys);
			int k = 0;
			// The output-step keys are inverted: multiplicative ones through MulInverse, additive
			// ones by negation modulo 65536, so 1 becomes 65535.
			subKeys[48] = MulInverse(encKeys[k++]);
			subKeys[49] = (ushort)(-encKeys[k++] & 65535);
			subKeys[50] = (ushort)(-encKeys[k++] & 65535);
			subKeys[51] = MulInverse(encKeys[k++]);
			for(int i = 42; i >= 0; i -= 6){
				subKeys[i + 4] = encKeys[k++];
				subKeys[i + 5] = encKeys[k++];
				subKeys[i] = MulInverse(encKeys[k++]);
				// Middle groups swap the two additive keys to follow the x2/x3 swap in
				// ProcessBlocks, while the final group keeps their order.
				if(i > 0){
					subKeys[i + 2] = (ushort)(-encKeys[k++] & 65535);
					subKeys[i + 1] = (ushort)(-encKeys[k++] & 65535);
				}else{
					subKeys[1] = (ushort)(-encKeys[k++] & 65535);
					subKeys[2] = (ushort)(-encKeys[k++] & 65535);
				}
				subKeys[i + 3] = MulInverse(encKeys[k++]);
			}
		}

		/// <summary>
		/// Transform one 8-byte block in place with the given subkeys.
		/// </summary>
		internal static void ProcessBlocks(byte[] block, ushort[] subKeys){
			ushort x1 = ReadWord(block, 0);
			ushort x2 = ReadWord(block, 2);
			ushort x3 = ReadWord(block, 4);
			ushort x4 = ReadWord(block, 6);
			int k = 0;
			// Eight rounds of six subkeys each, plus four output keys, use up all 52 subkeys.
			for(int round = 8; round > 0; round--){
				x1 = Multiply(x1, subKeys[k++]);
				x2 = (ushort)(x2 + subKeys[k++] & 65535);
				x3 = (ushort)(x3 + subKeys[k++] & 65535);
				x4 = Multiply(x4, subKeys[k++]);
				ushort t2 = (ushort)(x1 ^ x3);
				t2 = Multiply(t2, subKeys[k++]);
				ushort t1 = (ushort)(t2 + (x2 ^ x4) & 65535);
				t1 = Multiply(t1, subKeys[k++]);
				t2 = (ushort)(t1 + t2 & 65535);
				x1 ^= t1;
				x4 ^= t2;
				t2 ^= x2;
				x2 = (ushort)(x3 ^ t1);
				x3 = t2;
			}
			x1 = Multiply(x1, subKeys[k++]);
			WriteWord(x1, block, 0);
			// x3 and x2 are written crossed, which undoes the swap made by the last round.
			WriteWord((ushort)(x3 + subKeys[k++] & 65535), block, 2);
			WriteWord((ushort)(x2 + subKeys[k++] & 65535), block, 4);
			x4 = Multiply(x4, subKeys[k]);
			WriteWord(x4, block, 6);
		}

		/// <summary>
		/// Multiplication modulo 65537, with 0 standing for 65536.
		/// </summary>
		private static ushort Multiply(ushort a, ushort b){
			a = (ushort)((a & 65535) - 1 & 65535);
			ushort c = (ushort)((b & 65535) - 1 & 65535);
			// With a and c each lowered by one, this sum equals the true product, with 0 read as
			// 65536. 65536*65536 wraps the uint to 0.
			uint product = (a & 65535u) * (c & 65535u) + (a & 65535u) + (c & 65535u) + 1u;
			a = (ushort)(product & 65535u);
			c = (ushort)(product >> 16 & 65535u);
			// hi*65536+lo is congruent to lo-hi modulo 65537, and the carry adds 65537 modulo
			// 65536. Equal halves arise only from the wrapped 0*0 case, which gives 1. For
			// example, 0*2 gives product 0x20000, so lo is 0, hi is 2, and the result is 65535.
			int diff = (a & 65535) - (c & 65535);
			int carry = (a & 65535) > (c & 65535) ? 0 : 1;
			return (ushort)(diff + carry & 65535);
		}

		/// <summary>
		/// Multiplicative inverse modulo 65537.
		/// </summary>
		private static ushort MulInverse(ushort value){
			int divisor = 65537;
			int remainder = value & 65535;
			if(remainder <= 1){
				return value;
			}
			int previous = 0;
			int current = 1;
			// Extended Euclid, tracking only the coefficient of value. For value 2 it ends at
			// -32768, which is lifted to 32769, and 2*32769 mod 65537 is 1.
			while(true){
				int rest = divisor % remainder;
				int quotient = divisor / remainder;
				if(rest == 0){
					break;
				}
				divisor = remainder;
				remainder = rest;
				int saved = current;
				current = previous - quotient * current;
				previous = saved;
			}
			if(current < 0){
				current += 65537;
			}
			return (ushort)(current & 65535);
		}
	}
}
