/*
 * Builds a 288-bit (36-byte) digest by running two hashes side by side over the same input and
 * joining their results, primary first. Initialize must run before any data is hashed, because it
 * creates both the Md5Hasher primary and the secondary algorithm. HashCore feeds every block to
 * both hashes. HashFinal finalizes both with empty input and copies their outputs back to back.
 * ExtractPublicKey is a separate certificate helper.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Codec
{
	internal sealed class CertificateHashAlgorithm : HashAlgorithm
	{
		private HashAlgorithm secondaryHash;

		private BlockTransformer.HashHolder primary;

		public CertificateHashAlgorithm()
		{
			HashSizeValue = 288;

			try
			{
				// Any exception from this call is discarded, so construction does not fail here.
				Hash256Variant.RunHashRounds<HashAlgorithm>(this, 'Ϭ', 'ζ');
			}
			catch (Exception)
			{
			}
		}

		protected override void HashCore(byte[] b, int c, int e)
		{
			if (b == null)
			{
				throw new ArgumentNullException(StringResolver.Decode(6, typeof(ArrayListFrame), 2007795602, null));
			}

			HashDecoder.ComputeHashBlock<HashAlgorithm>(primary.Hash, b, c, e, b, c, 520, 'ɍ');

			secondaryHash.TransformBlock(b, c, e, b, c);
		}

		protected override byte[] HashFinal()
		{
			byte[] empty = new byte[0];

			WideKeyDecryptor.FinalizeHash<HashAlgorithm>(primary.Hash, empty, 0, empty.Length, 508, 507);
			WideKeyDecryptor.FinalizeHash<HashAlgorithm>(secondaryHash, empty, 0, empty.Length, 473, 478);

			byte[] first = Bits.ReadHashBytes(primary.Hash) as byte[];
			byte[] second = Bits.ReadHashBytes(secondaryHash) as byte[];

			HashValue = new byte[HashSizeValue / 8];
			SystemUtils.CopyArray(first, 0, HashValue, 0, first.Length);
			SystemUtils.CopyArray(second, 0, HashValue, first.Length, second.Length);

			return HashValue;
		}

		public override void Initialize()
		{
			primary.Hash = new Md5Hasher();
			secondaryHash = FileReaderStream.CreateHashAlgorithm<string>(MelmeTro.core.ConfigSetting.Ⴅ(3, 233231661, typeof(CertificateEncoder)), '\u0378', '͔');
		}

		static CertificateHashAlgorithm()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static byte[] ExtractPublicKey<T0>(T0 b, short c, int e) where T0 : X509Certificate
		{
			// Returns the key only when c XOR e equals 109, for example c = 0 and e = 109; any
			// other pair yields null.
			if ((c ^ e) - 109 != 0)
			{
				return null;
			}

			return b.GetPublicKey();
		}
	}
}
