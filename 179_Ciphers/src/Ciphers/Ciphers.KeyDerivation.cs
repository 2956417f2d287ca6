/*
 * Derives key bytes from a password and salt with a keyed hash, in the block-and-iterate scheme of
 * PBKDF2: each output block is the XOR of chained keyed hashes that start from the salt plus a
 * 1-based big-endian block number. Parameters sit in a settings object behind get/set pairs, and
 * GetBytes builds the keyed hash from the stored hash name and then calls Derive. Key length is
 * given in bits.
 */
using System.Security.Cryptography;
using Ciphers;

namespace Ciphers
{
	internal sealed class KeyDerivation
	{
		/// <summary>
		/// Holds the result of the last Derive call; each call replaces it with a new array.
		/// </summary>
		private byte[] derivedKey;
		private DsaSignatureBase.SignatureState settings;
		private static byte[] EmptyBytes;

		public string GetHashName()
		{
			return settings.Tag as string;
		}

		public void SetHashName(string hashName)
		{
			settings.Tag = hashName;
		}

		public byte[] GetPassword()
		{
			return settings.KeyBytes;
		}

		public void SetPassword(byte[] password)
		{
			settings.KeyBytes = password;
		}

		public byte[] GetSalt()
		{
			return settings.HashBytes;
		}

		public void SetSalt(byte[] salt)
		{
			settings.HashBytes = salt;
		}

		public int GetIterationCount()
		{
			return settings.Offset;
		}

		public void SetIterationCount(int iterationCount)
		{
			settings.Offset = iterationCount;
		}

		public int GetKeyLength()
		{
			return settings.Length;
		}

		public void SetKeyLength(int keyLength)
		{
			settings.Length = keyLength;
		}

		public byte[] GetBytes()
		{
			return Derive(CryptoHelper2.CreateKeyedHashAlgorithm(GetHashName()), GetPassword(), GetSalt(), GetIterationCount(), GetKeyLength());
		}

		public byte[] Derive(KeyedHashAlgorithm hmac, byte[] password, byte[] salt, int iterations, int keyLength)
		{
			// Key length arrives in bits and becomes bytes, and any remainder is dropped; for
			// example, 100 bits give 12 bytes.
			keyLength /= 8;
			int hashLength = CryptoHelper2.GetHashSize(hmac) / 8;
			derivedKey = new byte[keyLength];
			// Rejects a key length above a limit that scales with the hash length, before any
			// block is computed.
			if (keyLength > (KeyedCipherTransform.ComputePower(2d, 32d, '\u014d', '\u0171') - 1d) * hashLength)
			{
				throw new TextCodecException(200, Program.DecryptString(620696047, typeof(Decompressor), 8, null));
			}
			if (password == null)
			{
				password = EmptyBytes;
			}
			if (salt == null)
			{
				salt = EmptyBytes;
			}
			// For example, a 32-byte key with a 20-byte hash needs 2 blocks; the 40-byte buffer is
			// then cut down to its first 32 bytes.
			int blockCount = CeilDiv(keyLength, hashLength);
			byte[] buffer = new byte[blockCount * hashLength];
			int offset = 0;
			int block = 0;
			while (block < blockCount)
			{
				ComputeBlock(hmac, password, salt, iterations, block, buffer, offset);
				offset += hashLength;
				block++;
			}
			ObjectHelpers.CopyArray(buffer, 0, derivedKey, 0, keyLength);
			return derivedKey;
		}

		private static void ComputeBlock(KeyedHashAlgorithm hmac, byte[] password, byte[] salt, int iterations, int blockIndex, byte[] output, int outputOffset)
		{
			// Block numbers start at 1, so index 0 is appended after the salt as bytes 00 00 00
			// 01.
			blockIndex++;
			byte[] data = new byte[salt.Length + 4];
			ObjectHelpers.CopyArray(salt, 0, data, 0, salt.Length);
			data[salt.Length] = (byte)((blockIndex & 4278190080L) >> 24);
			data[salt.Length + 1] = (byte)((blockIndex & 16711680) >> 16);
			data[salt.Length + 2] = (byte)((blockIndex & 65280) >> 8);
			data[salt.Length + 3] = (byte)(blockIndex & 255);
			byte[] result = new byte[CryptoHelper2.GetHashSize(hmac) / 8];
			int round = 0;
			// If iterations is zero or negative, the loop is skipped and the block stays all
			// zeros.
			while (round < iterations)
			{
				Sha224Core.InitializeHash<System.Security.Cryptography.HashAlgorithm>(hmac, '\u01a6', 448);
				// Every round sets the password as the key before hashing data.
				CryptoHelper2.SetKey(hmac, password);
				DecryptTransform.ComputeFinalBlock<System.Security.Cryptography.HashAlgorithm>(hmac, data, 0, data.Length, 21, 85);
				// After the first round, the input is the previous round's output instead of salt
				// plus block number, which chains the rounds.
				data = CryptoHelper2.GetHashValue(hmac);
				XorInto(result, data);
				round++;
			}
			ObjectHelpers.CopyArray(result, 0, output, outputOffset, result.Length);
		}

		private static void XorInto(byte[] target, byte[] source)
		{
			int index = 0;
			// Loops over the length of target, so source must be at least as long.
			while (index < target.Length)
			{
				target[index] ^= source[index];
				index++;
			}
		}

		private int CeilDiv(int value, int divisor)
		{
			int num = value;
			int num2 = divisor;
			// Rounds up when a remainder is left; for example, 50 / 20 gives 2, plus 1 makes 3. A
			// zero divisor throws.
			int num3 = num / num2 + ((value % divisor > 0) ? 1 : 0);
			return num3;
		}

		public KeyDerivation()
		{
			settings = new DsaSignatureBase.SignatureState();
			string text = EncodedRecord.DecodeString(null, 2130589540, 8, 9) as string;
			settings.Tag = text;
			settings.KeyBytes = new byte[0];
			// Password and salt default to empty arrays, and Derive also turns null ones into an
			// empty array.
			settings.HashBytes = new byte[0];
		}

		[System.Security.SecuritySafeCritical]
		static KeyDerivation()
		{
			ResourceProvider.RegisterResourceResolver();
			EmptyBytes = new byte[0];
		}
	}
}
