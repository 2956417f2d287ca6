/*
 * Encrypts blocks with a key schedule expanded once: the constructor fills a 120-word schedule
 * through AesEngine.ExpandKey, and TransformBlock2 encrypts each block in bu in place using that
 * schedule, ExpandKey's return value and the block size in bytes.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class ExpandedKeyEncryptor : BlockCipherTransform
	{
		private ServiceSetup.DigestState expandedKey;

		internal ExpandedKeyEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int blockSize) : base(iv, blockSize, blockSize, mode, padding)
		{
			expandedKey.Words = new uint[120];
			expandedKey.BlockCount = blockSize;
			// The second 120-word array is scratch space for ExpandKey. Its return value is kept
			// in Position and passed to every EncryptBlock call.
			expandedKey.Position = AesEngine.ExpandKey(key, blockSize, expandedKey.Words, new uint[120]);
			bq = true;
			br = true;
		}

		protected override void TransformBlock2()
		{
			AesEngine.EncryptBlock(bu, expandedKey.Words, expandedKey.Position, expandedKey.BlockCount);
		}

		[SecuritySafeCritical]
		static ExpandedKeyEncryptor()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static string GetAssemblyLocation<T0>(T0 assembly, int marker, short flags) where T0 : Assembly
		{
			return assembly.Location;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct ResultHolder
		{
			internal FileWriteStream Status;

			internal string FirstText;

			internal string SecondText;
		}
	}
}
