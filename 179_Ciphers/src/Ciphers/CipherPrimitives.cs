/*
 * Holds the 64-bit block primitive that both transforms call. A 16-byte key expands into 52 16-bit
 * subkeys. A block of four big-endian words goes through 8 rounds of 6 subkeys, then a 4-subkey
 * output step. Multiplication is modulo 65537, with the word 0 standing for 65536. The decryption
 * schedule inverts and reorders the encryption schedule, so the same ProcessBlock decrypts.
 */
using System.Security;
using System.Windows.Forms;
namespace Ciphers
{
	internal sealed class CipherPrimitives : BlockCipherAlgorithm
	{
		private static ushort ReadWord(byte[] b, int i)
		{
			// Big-endian: the bytes 0x12, 0x34 give 0x1234.
			return (ushort)((ushort)(b[i] << 8) & 0xFF00 | b[i + 1] & 0xFF);
		}

		private static void WriteWord(ushort b, byte[] c, int i)
		{
			c[i] = (byte)(b >> 8);
			c[i + 1] = (byte)b;
		}

		/// <summary>
		/// Words past the key's length are built from two earlier words, so each 8-word group is
		/// the previous 128 bits rotated left by 25. For example, c[8] = c[1] &lt;&lt; 9 | c[2]
		/// &gt;&gt; 7. The group ends wrap to its start: for i = 15 the code reads c[0] and c[1].
		/// </summary>
		internal static void ExpandEncryptionKey(byte[] b, ushort[] c)
		{
			for (int i = 0; i < c.Length; i++)
			{
				if (i < b.Length / 2)
				{
					c[i] = ReadWord(b, i * 2);
				}
				else
				{
					uint j = c[(i + 1) % 8 != 0 ? i - 7 : i - 15] & 0xFFFFU;
					uint num = c[(i + 2) % 8 < 2 ? i - 14 : i - 6] & 0xFFFFU;
					c[i] = (ushort)((j << 9 | num >> 7) & 0xFFFFU);
				}
			}
		}
		
		/// <summary>
		/// Walks the encryption schedule forward while filling c from the back. Multiplicative
		/// subkeys become inverses modulo 65537, additive ones become negations modulo 65536, and
		/// each round's two mixing subkeys are copied as they are.
		/// </summary>
		internal static void ExpandDecryptionKey(byte[] b, ushort[] c)
		{
			var arr = new ushort[52];
			ExpandEncryptionKey(b, arr);
			int num = 0;
			c[48] = MultiplicativeInverse(arr[num++]);
			c[49] = (ushort)(-arr[num++] & 0xFFFF);
			c[50] = (ushort)(-arr[num++] & 0xFFFF);
			c[51] = MultiplicativeInverse(arr[num++]);
			for (int num2 = 42; num2 >= 0; num2 -= 6)
			{
				c[num2 + 4] = arr[num++];
				c[num2 + 5] = arr[num++];
				c[num2] = MultiplicativeInverse(arr[num++]);
				// Only the slot at 0 keeps the two additive subkeys in order. The middle rounds
				// swap them to match the x2/x3 exchange that each round performs.
				if (num2 <= 0)
				{
					c[1] = (ushort)(-arr[num++] & 0xFFFF);
					c[2] = (ushort)(-arr[num++] & 0xFFFF);
				}
				else
				{
					c[num2 + 2] = (ushort)(-arr[num++] & 0xFFFF);
					c[num2 + 1] = (ushort)(-arr[num++] & 0xFFFF);
				}
				c[num2 + 3] = MultiplicativeInverse(arr[num++]);
			}
		}
		
		/// <summary>
		/// Transforms the 8 bytes of b in place, reading all 52 subkeys of c in order.
		/// </summary>
		internal static void ProcessBlock(byte[] b, ushort[] c)
		{
			ushort x1 = ReadWord(b, 0);
			ushort x2 = ReadWord(b, 2);
			ushort x3 = ReadWord(b, 4);
			ushort x4 = ReadWord(b, 6);
			int num1 = 0;
			for (int rounds = 8; rounds > 0; rounds--)
			{
				x1 = Multiply(x1, c[num1++]);
				x2 = (ushort)(x2 + c[num1++] & 0xFFFF);
				x3 = (ushort)(x3 + c[num1++] & 0xFFFF);
				x4 = Multiply(x4, c[num1++]);
				ushort x5 = (ushort)(x1 ^ x3);
				x5 = Multiply(x5, c[num1++]);
				ushort x6 = (ushort)(x5 + (x2 ^ x4) & 0xFFFF);
				x6 = Multiply(x6, c[num1++]);
				x5 = (ushort)(x6 + x5 & 0xFFFF);
				x1 ^= x6;
				x4 ^= x5;
				x5 ^= x2;
				x2 = (ushort)(x3 ^ x6);
				x3 = x5;
		    }
			x1 = Multiply(x1, c[num1++]);
			WriteWord(x1, b, 0);
			// The output step writes x3 before x2, which undoes the last round's exchange.
			WriteWord((ushort)(x3 + c[num1++] & 0xFFFF), b, 2);
			WriteWord((ushort)(x2 + c[num1++] & 0xFFFF), b, 4);
			x4 = Multiply(x4, c[num1]);
			WriteWord(x4, b, 6);
		}
		
		/// <summary>
		/// Decrementing both operands turns 0 into 65535, so the sum (a-1)(b-1)+(a-1)+(b-1)+1
		/// equals A·B with 0 read as 65536. Because 65536 ≡ −1, the result is low minus high, plus
		/// 1 when low ≤ high. For example, 2·3: low 6, high 0, result 6. For two zeros, 2^32 wraps
		/// to 0, and the carry yields 1.
		/// </summary>
		private static ushort Multiply(ushort arg0, ushort arg1)
		{
			arg0 = (ushort)((arg0 & 0xFFFF) - 1 & 0xFFFF);
			ushort decremented = (ushort)((arg1 & 0xFFFF) - 1 & 0xFFFF);
			uint product = (uint)((arg0 & 0xFFFF) * (decremented & 0xFFFF)) + (arg0 & 0xFFFFU) + (decremented & 0xFFFFU) + 1U;
			arg0 = (ushort)(product & 0xFFFFU);
			decremented = (ushort)(product >> 16 & 0xFFFFU);
			int difference = (arg0 & 0xFFFF) - (decremented & 0xFFFF);
			int carry = (arg0 & 0xFFFF) > (decremented & 0xFFFF) ? 0 : 1;
			return (ushort)(difference + carry & 0xFFFF);
		}

		/// <summary>
		/// Extended Euclid on 65537 and x, tracking only x's coefficient. 0 and 1 return
		/// themselves. For example, 2 leaves a coefficient of −32768, plus 65537 gives 32769.
		/// </summary>
		private static ushort MultiplicativeInverse(ushort arg0)
		{
			int num = 65537;
			int num2 = arg0 & 0xFFFF;
			int num3 = 0;
			int num4 = 1;
			if (num2 <= 1)
			{
				return arg0;
			}
			while (true)
			{
				int num5 = num % num2;
				int num6 = num / num2;
				if (num5 == 0)
				{
					break;
				}
				num = num2;
				num2 = num5;
				int num7 = num4;
				num4 = num3 - num6 * num4;
				num3 = num7;
			}
			if (num4 < 0)
			{
				num4 += 65537;
			}
			return (ushort)(num4 & 0xFFFF);
		}

		public CipherPrimitives()
		{
		}

		[SecuritySafeCritical]
		static CipherPrimitives()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static void SetAutoSize<T0>(T0 b, bool c, short e, short h) where T0 : Control
		{
			// AutoSize is set only when h XOR e is 53; otherwise the control is untouched.
			if ((h ^ e) - 53 == 0)
			{
				b.AutoSize = c;
			}
		}
	}
}
