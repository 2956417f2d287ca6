/*
 * Wraps a SymmetricAlgorithm and its ICryptoTransform, feeding byte ranges through it as streaming
 * blocks or as a final block. Configure applies the IV, tag size and associated data and then
 * creates Transformer, which every Transform method needs. The tag variants append a tag to the
 * final output or split one off the final input.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider
{
	internal abstract class SymmetricTransformBase : ISymmetricCipher
	{
		protected SymmetricAlgorithm Algorithm;

		protected ICryptoTransform Transformer;

		protected bool IsEncrypting;

		public abstract void Initialize(string name, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, string options);

		/// <summary>
		/// Non-final calls return only as many bytes as TransformBlock reports, trimming the buffer
		/// when fewer than count were processed; TransformData does the same.
		/// </summary>
		public byte[] TransformBytes(byte[] input, int offset, int count, bool final)
		{
			byte[] array;
			if (final)
			{
				array = Transformer.TransformFinalBlock(input, offset, count);
			}
			else
			{
				array = new byte[count];
				int num = Transformer.TransformBlock(input, offset, count, array, 0);
				if (num != count)
				{
					byte[] array2 = new byte[num];
					Array.Copy(array, 0, array2, 0, num);
					array = array2;
				}
			}
			byte[] result = array;
			return result;
		}

		public byte[] TransformData(byte[] input, int offset, int count, bool final)
		{
			byte[] array;
			if (final)
			{
				array = Transformer.TransformFinalBlock(input, offset, count);
			}
			else
			{
				array = new byte[count];
				int num = Transformer.TransformBlock(input, offset, count, array, 0);
				if (num != count)
				{
					byte[] array2 = new byte[num];
					Array.Copy(array, 0, array2, 0, num);
					array = array2;
				}
			}
			byte[] result = array;
			return result;
		}

		public void Configure(byte[] iv, int tagSize, byte[] data, bool flag)
		{
			// An empty IV keeps the current one. Algorithm must also be a BlockCipherSettings or
			// the casts below throw, and tagSize arrives in bytes but is stored in bits.
			if (iv.Length > 0)
			{
				if (Algorithm is ISymmetricKeySetup)
				{
					((ISymmetricKeySetup)Algorithm).SetIV(iv);
				}
				else
				{
					Algorithm.IV = iv;
				}
			}
			((BlockCipherSettings)Algorithm).SetTagSize(tagSize * 8);
			((BlockCipherSettings)Algorithm).SetAuthData(data);
			if (Algorithm is CipherModeSetter && flag)
			{
				((CipherModeSetter)Algorithm).SetFlag(true);
			}
			// The transformer is rebuilt on each call so that it picks up the settings just
			// applied.
			if (IsEncrypting)
			{
				Transformer = Algorithm.CreateDecryptor();
			}
			else
			{
				Transformer = Algorithm.CreateEncryptor();
			}
		}

		public byte[] TransformWithTag(byte[] input, int offset, int count, bool final)
		{
			byte[] array;
			if (final)
			{
				// The final output is the transformed bytes followed directly by the tag, so
				// Transformer must implement IEncryptor.
				byte[] finalBlock = Transformer.TransformFinalBlock(input, offset, count);
				byte[] tag = ((IEncryptor)Transformer).GetTag();
				array = new byte[finalBlock.Length + tag.Length];
				Array.Copy(finalBlock, 0, array, 0, finalBlock.Length);
				Array.Copy(tag, 0, array, finalBlock.Length, tag.Length);
			}
			else
			{
				array = new byte[count];
				int num = Transformer.TransformBlock(input, offset, count, array, 0);
				if (num != count)
				{
					byte[] array2 = new byte[num];
					Array.Copy(array, 0, array2, 0, num);
					array = array2;
				}
			}
			byte[] result = array;
			return result;
		}

		public byte[] TransformAndVerifyTag(byte[] input, int offset, int count, bool final)
		{
			byte[] array;
			if (final)
			{
				// The last GetTagSize() / 8 bytes are split off as the tag before the rest is
				// finished. For a 128-bit tag and a count of 40, bytes 24 to 39 form the tag and
				// 24 bytes are transformed.
				byte[] tag = new byte[((BlockCipherSettings)Algorithm).GetTagSize() / 8];
				Array.Copy(input, offset + count - tag.Length, tag, 0, tag.Length);
				((IEncryptor)Transformer).SetTag(tag);
				array = Transformer.TransformFinalBlock(input, offset, count - tag.Length);
			}
			else
			{
				array = new byte[count];
				int num = Transformer.TransformBlock(input, offset, count, array, 0);
				if (num != count)
				{
					byte[] array2 = new byte[num];
					Array.Copy(array, 0, array2, 0, num);
					array = array2;
				}
			}
			byte[] result = array;
			return result;
		}
	}
}
