/*
 * Combines two hash algorithms into one 288-bit digest: every block passed to HashCore goes to
 * both a primary and a secondary hash, and HashFinal closes both and joins their values, primary
 * first. The two inner hashes live in a shared HashPair that Initialize fills, so Initialize must
 * run before any data is hashed.
 */
using System;
using System.Security.Cryptography;
using Ciphers;

namespace Ciphers
{
	internal sealed class CompositeHashAlgorithm : System.Security.Cryptography.HashAlgorithm
	{
		internal static char[] CharTable;
		private TwofishDecryptor.HashPair hashes = new TwofishDecryptor.HashPair();
		public CompositeHashAlgorithm()
		{
			// 288 bits gives a 36-byte HashValue in HashFinal, so the two inner digests together
			// must fit in 36 bytes.
			HashSizeValue = 288;
			try
			{
				Sha224Core.InitializeHash<System.Security.Cryptography.HashAlgorithm>(this, '\u0306', 864);
			}
			catch (System.Exception _)
			{
			}
		}

		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			if (array == null)
			{
				throw new global::System.ArgumentNullException(StringResolver.DecodeString(null, 8, null, 985240939));
			}
			// Both inner hashes receive the same input bytes; the secondary one gets them through
			// TransformBlock, so each digests the full input.
			ChecksumProcessor2.HashBlock<System.Security.Cryptography.HashAlgorithm>(hashes.primaryHash, array, ibStart, cbSize, array, ibStart, 262, '\u0177');
			hashes.secondaryHash.TransformBlock(array, ibStart, cbSize, array, ibStart);
		}

		protected override byte[] HashFinal()
		{
			byte[] empty = new byte[0];
			// An empty final block closes each inner hash without adding data, so each value
			// covers only what HashCore fed in.
			DecryptTransform.ComputeFinalBlock<System.Security.Cryptography.HashAlgorithm>(hashes.primaryHash, empty, 0, empty.Length, 137, 201);
			DecryptTransform.ComputeFinalBlock<System.Security.Cryptography.HashAlgorithm>(hashes.secondaryHash, empty, 0, empty.Length, 474, 410);
			byte[] first = CryptoHelper2.GetHashValue(hashes.primaryHash);
			byte[] second = CryptoHelper2.GetHashValue(hashes.secondaryHash);
			HashValue = new byte[HashSizeValue / 8];
			GeneralHelpers.CopyArray(first, 0, HashValue, 0, first.Length);
			// The secondary digest starts right after the primary one; for example, a 20-byte
			// primary fills offsets 0 to 19 and the secondary begins at offset 20.
			GeneralHelpers.CopyArray(second, 0, HashValue, first.Length, second.Length);
			return HashValue;
		}

		public override void Initialize()
		{
			// Each call creates fresh instances, which discards any earlier hashing state.
			hashes.primaryHash = (global::System.Security.Cryptography.HashAlgorithm)new BlockHashAlgorithm();
			hashes.secondaryHash = (global::System.Security.Cryptography.HashAlgorithm)HashPipeline.CreateHash<string>(StringTable2.DecodeString(1617502825, typeof(AccountResolver), 3), 752, 655);
		}
	}
}
