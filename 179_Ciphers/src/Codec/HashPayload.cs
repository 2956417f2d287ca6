/*
 * Derives key bytes with an iterated keyed-hash scheme. Each output block hashes the salt plus a
 * 4-byte block counter, rehashes the result for the iteration count, and XORs every round's output
 * together. Settings live in fields set through the getter/setter pairs. ComputeDigest passes them
 * to DeriveKey, which fills the output block by block through ComputeBlock and trims it to the
 * requested length.
 */
using System;
using System.Security.Cryptography;

namespace Codec
{
	internal sealed class HashPayload
	{
		private static byte[] EmptyBytes;

		private byte[] data;

		private int bufferOffset;

		private byte[] derived;

		private DecodeException.StateData state;

		public string GetKeyName()
		{
			return state.Ⴅ as string;
		}

		public void SetKeyName(string b)
		{
			this.state.Ⴅ = b;
		}

		public byte[] GetData()
		{
			return data;
		}

		public void SetData(byte[] b)
		{
			data = b;
		}

		public byte[] GetKeyBytes()
		{
			return state.Ⴀ;
		}

		public void SetKeyBytes(byte[] b)
		{
			state.Ⴀ = b;
		}

		public int GetIterations()
		{
			return state.Ⴓ;
		}

		public void SetIterations(int b)
		{
			state.Ⴓ = b;
		}

		public int GetBufferOffset()
		{
			return bufferOffset;
		}

		public void SetBufferOffset(int b)
		{
			bufferOffset = b;
		}

		public byte[] ComputeDigest()
		{
			// The value stored as the buffer offset is passed as the output length in bits. The
			// data goes to each round's Bits.CopyHashBytes call, and the key bytes become the
			// counter-suffixed input.
			return DeriveKey(Bits.ToByteArray(GetKeyName()), GetData(), GetKeyBytes(), GetIterations(), GetBufferOffset());
		}

		public byte[] DeriveKey(KeyedHashAlgorithm b, byte[] c, byte[] e, int h, int i)
		{
			// The length arrives in bits. For example, 320 becomes 40 bytes, and a 32-byte hash
			// then gives CeilDiv(40, 32) = 2 blocks, a 64-byte buffer trimmed to 40.
			i /= 8;
			int hashLength = Bits.GetHashSize(b) / 8;

			derived = new byte[i];

			if (i > (ZalroRex.ProjectInstaller.Ⴍ(2d, 32d, 925, 904) - 1d) * hashLength)
			{
				throw new DecodeException(200, CollectionVisitor.DecodeString(1539193209, 10, 5, '\u008B'));
			}

			if (c == null)
			{
				c = EmptyBytes;
			}

			if (e == null)
			{
				e = EmptyBytes;
			}

			int blockCount = CeilDiv(i, hashLength);
			byte[] buffer = new byte[blockCount * hashLength];

			int offset = 0;
			for (int block = 0; block < blockCount; block++)
			{
				ComputeBlock(b, c, e, h, block, buffer, offset);
				offset += hashLength;
			}

			StringComparer.BlockCopy(buffer, 0, derived, 0, i);

			return derived;
		}

		private static void ComputeBlock(KeyedHashAlgorithm b, byte[] c, byte[] e, int h, int i, byte[] p, int s)
		{
			// The counter is 1-based and written big-endian, so block 0 appends 00 00 00 01.
			i++;

			byte[] input = new byte[e.Length + 4];
			StringComparer.BlockCopy(e, 0, input, 0, e.Length);
			input[e.Length] = (byte)((i & 4278190080L) >> 24);
			input[e.Length + 1] = (byte)((i & 16711680) >> 16);
			input[e.Length + 2] = (byte)((i & 65280) >> 8);
			input[e.Length + 3] = (byte)(i & 255);

			byte[] block = new byte[Bits.GetHashSize(b) / 8];

			// With zero iterations the block stays all zeros; otherwise each round's output
			// becomes the next round's input.
			for (int round = 0; round < h; round++)
			{
				Hash256Variant.RunHashRounds<HashAlgorithm>(b, 'Ζ', 'ό');
				Bits.CopyHashBytes(b, c);
				WideKeyDecryptor.FinalizeHash<HashAlgorithm>(b, input, 0, input.Length, 423, 416);
				input = Bits.ReadHashBytes(b) as byte[];
				XorInto(block, input);
			}

			StringComparer.BlockCopy(block, 0, p, s, block.Length);
		}

		private static void XorInto(byte[] b, byte[] c)
		{
			for (int index = 0; index < b.Length; index++)
			{
				b[index] ^= c[index];
			}
		}

		private int CeilDiv(int b, int c)
		{
			return b / c + (b % c > 0 ? 1 : 0);
		}

		public HashPayload()
		{
			state.Ⴅ = MelmeTro.core.ConfigSetting.Ⴅ(4, 233233508, typeof(PathHelper.ConfigType)) as string;
			data = new byte[0];
			state.Ⴀ = new byte[0];
		}

		static HashPayload()
		{
			PacketCodec.RegisterResourceResolver();
			EmptyBytes = new byte[0];
		}
	}
}
