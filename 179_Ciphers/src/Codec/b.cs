/*
 * Runs the TEA block cipher over 8-byte blocks. TeaTransform loads the 16-byte key once into four
 * words. For each block it hands the shared block buffer to TeaBlock, which reads the block as two
 * big-endian words, runs the rounds in place and writes the words back. In CFB and OFB the forward
 * function serves both directions, since those modes only use the cipher to make a keystream.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Codec
{
	internal sealed class TeaTransform : BlockTransformBase
	{
		private uint[] key;

		private QueueTraceListener.IndexHolder rounds;

		/// <summary>
		/// b is the key, of which the first 16 bytes are read. c goes to the base with an 8-byte
		/// block and feedback size. i is the round count used for every block.
		/// </summary>
		internal TeaTransform(byte[] b, byte[] c, CipherMode e, PaddingMode h, int i)
			: base(c, 8, 8, e, h)
		{
			rounds = new QueueTraceListener.IndexHolder();
			key = new uint[4];
			rounds.Value = 32;
			TeaBlock.LoadKey(b, key);
			rounds.Value = i;
			reuseTransform = true;
			multipleBlocks = true;
		}

		protected override void ProcessBlocks()
		{
			// Feedback modes need only the forward cipher even when decrypting, so the inverse
			// runs only for the other modes.
			if (mode == CipherMode.CFB || mode == CipherMode.OFB)
			{
				TeaBlock.EncryptBlock(block, key, rounds.Value);
			}
			else
			{
				TeaBlock.DecryptBlock(block, key, rounds.Value);
			}
		}

		static TeaTransform()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static DateTime GetNotBefore<T0>(T0 b, int c, char e) where T0 : X509Certificate2
		{
			DateTime result = default(DateTime);
			// NotBefore is read only when e XOR c equals 111; any other pair gives
			// default(DateTime).
			switch ((e ^ c) - 111)
			{
			case 0:
				result = b.NotBefore;
				break;
			default:
				result = default(DateTime);
				break;
			}
			return result;
		}
	}

	internal sealed class TeaBlock : CbcCipherAlgorithm
	{
		private static uint ReadUInt32(byte[] b, int c)
		{
			byte b2 = b[c + 2];
			// Reads big-endian, so bytes 01 02 03 04 at offset c give 0x01020304; c+3 must lie
			// inside b.
			return 0u | ((uint)(b[c] << 24) & 0xFF000000u | ((uint)(b[c + 1] << 16) & 0xFF0000u) | ((uint)b2 << 8) & 0xFF00u | b[c + 3] & 0xFFu);
		}

		private static void WriteUInt32(uint b, byte[] c, int e)
		{
			uint num = b;
			c[e] = (byte)(num >> 24);
			c[e + 1] = (byte)(num >> 16);
			c[e + 2] = (byte)(num >> 8);
			c[e + 3] = (byte)num;
		}

		internal static void LoadKey(byte[] b, uint[] c)
		{
			for (int i = 0; i < 4; i++)
			{
				c[i] = ReadUInt32(b, i * 4);
			}
		}

		internal static void EncryptBlock(byte[] b, uint[] c, int e)
		{
			uint num = 2654435769u;
			uint num2 = 0u;
			uint num3 = ReadUInt32(b, 0);
			uint num4 = ReadUInt32(b, 4);
			for (int i = 0; i < e; i++)
			{
				num2 += num;
				// Each round first adds delta to the running sum. It then mixes one half with
				// shifted copies of the other half, using key words 0 and 1 for the first half and
				// 2 and 3 for the second, with all arithmetic wrapping mod 2^32.
				num3 += (num4 << 4) + c[0] ^ num4 + num2 ^ (num4 >> 5) + c[1];
				num4 += (num3 << 4) + c[2] ^ num3 + num2 ^ (num3 >> 5) + c[3];
			}
			WriteUInt32(num3, b, 0);
			WriteUInt32(num4, b, 4);
		}

		internal static void DecryptBlock(byte[] b, uint[] c, int e)
		{
			uint num = 2654435769u;
			// Starts from the sum the encryption loop ends with, delta times the round count mod
			// 2^32; for 32 rounds, 2654435769 × 32 = 84941944608 wraps to the literal 3337565984.
			uint num2 = ((e != 32) ? ((uint)((int)num * e)) : 3337565984u);
			uint val = ReadUInt32(b, 0);
			uint num3 = ReadUInt32(b, 4);
			for (int i = 0; i < e; i++)
			{
				// Undoes the rounds in reverse order: the second half first, then the first, then
				// the sum steps back, so each subtraction sees the same sum and operand its
				// matching addition saw.
				num3 -= (val << 4) + c[2] ^ val + num2 ^ (val >> 5) + c[3];
				val -= (num3 << 4) + c[0] ^ num3 + num2 ^ (num3 >> 5) + c[1];
				num2 -= num;
			}
			WriteUInt32(val, b, 0);
			WriteUInt32(num3, b, 4);
		}

		static TeaBlock()
		{
			PacketCodec.RegisterResourceResolver();
		}
	}
}
