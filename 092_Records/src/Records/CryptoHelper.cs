/*
 * Provides SHA-256 hashing, an HMAC assembled by hand from a named HashAlgorithm, and Windows data
 * protection of strings. ComputeHmac and ComputeHmacBytes feed the key through PadKey and then
 * ComputeHmacCore, and both of those size blocks with BlockSize. Protect and Unprotect form a pair
 * that must use the same entropy and scope.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Records
{
	internal class CryptoHelper
	{
		public static byte[] ComputeSha256(byte[] data)
		{
			// Any failure, such as null data, is replaced by a plain Exception that carries no
			// inner exception.
			try
			{
				SHA256 sa = System.Security.Cryptography.SHA256.Create();
				return sa.ComputeHash(data);
			}
			catch (Exception)
			{
				throw new Exception("Hash SHA256 data failed,");
			}
		}

		public static string ComputeHmac(string key, string data, string algorithm)
		{
			return ComputeHmacBytes(EncodingHelper.AK(key, "ISO-8859-1"), EncodingHelper.AK(data, "ISO-8859-1"), algorithm);
		}

		public static string ComputeHmacBytes(byte[] key, byte[] data, string algorithm)
		{
			string hmac = "";
			try
			{
				// Create is called twice, giving separate instances for padding and for hashing.
				// Any error here, including one caused by an algorithm name Create does not
				// recognise, becomes a CryptoException with code 602.
				hmac = EncodingHelper.fm(ComputeHmacCore(System.Security.Cryptography.HashAlgorithm.Create(algorithm), PadKey(HashAlgorithm.Create(algorithm), key), data));
			}
			catch (Exception)
			{
				throw new CryptoException("602", "Cryptographic packages not available, unable to compute HMAC");
			}
			return hmac;
		}

		public static string Protect(string value, string entropy, bool machineScope)
		{
			try
			{
				byte[] valueBytes = System.Text.Encoding.UTF8.GetBytes(value);
				byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(entropy);
				// LocalMachine scope lets any account on the machine unprotect the result, while
				// CurrentUser limits it to the same user. The encrypted bytes are returned as
				// Base64 so that they round-trip through Unprotect.
				byte[] encrypted = ProtectedData.Protect(valueBytes, entropyBytes, machineScope ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);

				return Convert.ToBase64String(encrypted);
			}
			catch (Exception err) 
			{
				throw new Exception("Unable to encrypt value: " + err.Message);
			}
			
		}

		public static string Unprotect(string value, string entropy, bool machineScope)
		{
			try
			{
				// The input must be Base64 produced by Protect. A wrong entropy or scope makes
				// ProtectedData.Unprotect throw, and that error is rewrapped keeping only its
				// message.
				byte[] valueBytes = System.Convert.FromBase64String(value);
				byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(entropy);
				byte[] decrypted = ProtectedData.Unprotect(valueBytes, entropyBytes, machineScope ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);
				return System.Text.Encoding.UTF8.GetString(decrypted);
			}
			catch (Exception err)
			{
				throw new Exception("Unable to encrypt value: " + err.Message);
			}
		}

		/// <summary>
		/// Computes H((K^opad) || H((K^ipad) || data)) with a 64-byte block, or 128 bytes for
		/// SHA-384 and SHA-512. The key must already be exactly one block long, as returned by
		/// PadKey, or a shorter key fails the indexing.
		/// </summary>
		internal static byte[] ComputeHmacCore(HashAlgorithm algorithm, byte[] key, byte[] data)
		{
			int blockSize = BlockSize(algorithm);
			byte[] innerPad = new byte[blockSize];
			for (int index = 0; index < blockSize; index++)
			{
				// 54 is 0x36 and 92 is 0x5C, the inner and outer pad bytes that are XORed with
				// each key byte.
				innerPad[index] = (byte)(key[index] ^ 54);
			}
			byte[] outerPad = new byte[blockSize];
			for (int index = 0; index < blockSize; index++)
			{
				outerPad[index] = (byte)(key[index] ^ 92);
			}
			byte[] innerInput = new byte[blockSize + data.Length];
			ArrayHelper.A(innerPad, 0, innerInput, 0, blockSize);
			ArrayHelper.A(data, 0, innerInput, blockSize, data.Length);
			byte[] innerHash = algorithm.ComputeHash(innerInput);
			byte[] outerInput = new byte[blockSize + innerHash.Length];
			ArrayHelper.A(outerPad, 0, outerInput, 0, blockSize);
			ArrayHelper.A(innerHash, 0, outerInput, blockSize, innerHash.Length);
			return algorithm.ComputeHash(outerInput);
		}

		private static int BlockSize(HashAlgorithm algorithm)
		{
			// Only SHA-384 and SHA-512 use 128-byte blocks; every other algorithm, SHA-1 and
			// SHA-256 included, is treated as 64.
			return (algorithm is SHA384 || algorithm is SHA512) ? 128 : 64;
		}

		/// <summary>
		/// Keys longer than the block (64 bytes, or 128 for SHA-384 and SHA-512) are first hashed.
		/// For example, a 100-byte key under SHA-256 becomes 32 bytes and is then zero-filled to 64.
		/// Shorter keys are zero-filled directly.
		/// </summary>
		internal static byte[] PadKey(HashAlgorithm algorithm, byte[] key)
		{
			int blockSize = BlockSize(algorithm);
			if (key.Length > blockSize)
			{
				key = algorithm.ComputeHash(key);
			}
			byte[] padded = new byte[blockSize];
			ArrayHelper.A(key, 0, padded, 0, Math.Min(blockSize, key.Length));
			return padded;
        }
    }
}
