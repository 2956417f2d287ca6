/*
 * Performs the per-message cryptography for wrap tokens under one session key: it seals and
 * unseals payloads, protects sequence numbers and computes checksums. The constructor maps the
 * encryption type to a sign code and a seal code, and those codes pick the path. Seal code 0 uses
 * the DES helpers and 4096 uses the RC4 helpers. Types 17 and 18 get code -1, so they work only
 * through SealAes and UnsealAes, while Seal, Unseal and the sequence methods throw for them. The
 * AES paths derive per-usage keys with DeriveKey, which n-folds a usage constant and iterates a
 * block cipher. Every sealed AES payload carries a 12-byte truncated keyed checksum after the
 * ciphertext.
 */
using System;

namespace DataProviders
{
	internal class KerberosCipher
	{
		private int encryptionType;

		private int signAlgorithm;

		private int sealAlgorithm;

		private byte[] key;

		/// <summary>
		/// These shared all-zero IVs serve the payload and key-derivation ciphers. Because they are
		/// static and shared by all instances, they must stay unmodified.
		/// </summary>
		private static byte[] zeroIv8 = new byte[8];

		private static byte[] zeroIv16 = new byte[16];

		public KerberosCipher(int etype, byte[] sessionKey)
		{
			encryptionType = etype;
			key = sessionKey;
			// Each supported etype gets a fixed sign/seal code pair, and any other value throws,
			// so a constructed instance always holds a known pair.
			switch (encryptionType)
			{
			case 1:
			case 3:
				signAlgorithm = 0;
				sealAlgorithm = 0;
				break;
			case 16:
				signAlgorithm = 1024;
				sealAlgorithm = 512;
				break;
			case 23:
				signAlgorithm = 4352;
				sealAlgorithm = 4096;
				break;
			case 17:
			case 18:
				// Code -1 matches no case in Seal, Unseal or the sequence-number methods, so these
				// two types have to go through the AES methods.
				signAlgorithm = -1;
				sealAlgorithm = -1;
				break;
			default:
				throw new ArgumentException("Unsupported encryption type: " + encryptionType);
			}
		}

		public int GetSignAlgorithm()
		{
			int algorithm = signAlgorithm;
			return algorithm;
		}

		public int GetSealAlgorithm(bool confidential)
		{
			int result;
			if (!confidential)
			{
				// Without confidentiality the seal code is 65535, whatever the etype.
				result = 65535;
			}
			else
			{
				result = sealAlgorithm;
			}
			return result;
		}

		public void Unseal(EncryptionContext context, byte[] data, int offset, int length, byte[] output, int outputOffset)
		{
			// Only seal codes 0 and 4096 have a handler here; etype 16 (code 512) and the AES
			// types throw.
			switch (sealAlgorithm)
			{
			case 0:
				// The DES unseal key is the session key with every byte XORed with 0xF0. SealDes
				// applies the same change itself, so both directions use the same key.
				UnsealDes(context, XorDesKey(key), data, offset, length, output, outputOffset);
				break;
			case 4096:
				UnsealRc4(context, key, data, offset, length, output, outputOffset);
				break;
			default:
				throw new ArgumentException("Unsupported seal algorithm: " + sealAlgorithm);
			}
		}

		public void Seal(EncryptionContext context, byte[] confounder, byte[] data, int offset, int length, byte[] padding, ResultSink sink)
		{
			switch (sealAlgorithm)
			{
			case 0:
				SealDes(key, confounder, data, offset, length, padding, sink);
				break;
			case 4096:
				SealRc4(context, key, confounder, data, offset, length, padding, sink);
				break;
			default:
				throw new ArgumentException("Unsupported seal algorithm: " + sealAlgorithm);
			}
		}

		public void UnsealAes(SealContext context, byte[] data, int offset, int length, byte[] output, int outputOffset, int keyUsage)
		{
			switch (encryptionType)
			{
			case 17:
			case 18:
				UnsealAesToken(context, key, data, offset, length, output, outputOffset, keyUsage);
				break;
			default:
				throw new ArgumentException("Unsupported etype: " + encryptionType);
			}
		}

		public byte[] SealAes(byte[] confounder, byte[] header, byte[] data, int offset, int length, int keyUsage)
		{
			switch (encryptionType)
			{
			case 17:
			case 18:
				return SealAesToken(confounder, header, data, offset, length, keyUsage);
			default:
				throw new ArgumentException("Unsupported etype: " + encryptionType);
			}
		}

		public byte[] DecryptSequenceNumber(byte[] checksum, byte[] data, int offset, int length)
		{
			// Sign codes 0 and 512 build a DES cipher with the checksum in its IV slot. Code 4352
			// takes the first 8 checksum bytes. The AES types fall through and throw.
			int algorithm = signAlgorithm;
			switch (algorithm)
			{
			case 0:
			case 512:
			{
				DesCbcCipher cipher = CreateDesCipher(key, checksum);
				cipher.r(data, offset, length);
				cipher.Y();
				return cipher.i();
			}
			case 4352:
			{
				byte[] iv;
				// A checksum of exactly 8 bytes is used as it is; a longer one is cut to its first
				// 8 bytes.
				if (checksum.Length == 8)
				{
					iv = checksum;
				}
				else
				{
					iv = new byte[8];
					ArrayCopier.O(checksum, 0, iv, 0, 8);
				}
				return DecryptRc4SequenceNumber(key, 24, iv, data, offset, length);
			}
			default:
				throw new ArgumentException("Unsupported signing algorithm: " + signAlgorithm);
			}
		}

		public byte[] EncryptSequenceNumber(byte[] checksum, byte[] data, int offset, int length)
		{
			int algorithm = signAlgorithm;
			switch (algorithm)
			{
			case 0:
			case 512:
			{
				DesCbcCipher cipher = CreateDesCipher(key, checksum);
				cipher.r(data, offset, length);
				cipher.j();
				return cipher.i();
			}
			case 4352:
			{
				byte[] iv;
				if (checksum.Length == 8)
				{
					iv = checksum;
				}
				else
				{
					iv = new byte[8];
					ArrayCopier.O(checksum, 0, iv, 0, 8);
				}
				return EncryptRc4SequenceNumber(key, iv, data, offset, length);
			}
			default:
				throw new ArgumentException("Unsupported signing algorithm: " + signAlgorithm);
			}
		}

		public byte[] ComputeAesChecksum(byte[] baseKey, int keyUsage, byte[] data, int offset, int length)
		{
			// The usage number fills the first four bytes, high byte first, followed by 153. For
			// example, keyUsage 24 gives 0,0,0,24,153. EncryptAes and DecryptAes put 170 or 85 in
			// that last byte instead.
			byte[] constant = new byte[5]
			{
				(byte)((keyUsage >> 24) & 0xFF),
				(byte)((keyUsage >> 16) & 0xFF),
				(byte)((keyUsage >> 8) & 0xFF),
				(byte)(keyUsage & 0xFF),
				153
			};
			byte[] derivedKey = DeriveKey(baseKey, constant);
			byte[] checksum = RequestPopulator.h("HMACSHA1", derivedKey, data);
			// A longer result is cut to its first 12 bytes, and a shorter one throws.
			if (checksum.Length != 12)
			{
				if (checksum.Length <= 12)
				{
					throw new ArgumentException("checksum size too short: " + checksum.Length + "; expecting : " + 12);
				}
				byte[] truncated = new byte[12];
				ArrayCopier.O(checksum, 0, truncated, 0, 12);
				return truncated;
			}
			return checksum;
		}

		/// <summary>
		/// Static checksum length per etype; for example, 23 gives 8, and 17 or 18 give 12. Unknown
		/// types throw.
		/// </summary>
		public static int GetChecksumSize(int etype)
		{
			int result;
			switch (etype)
			{
			case 1:
			case 3:
				result = 8;
				break;
			case 16:
				result = 20;
				break;
			case 17:
			case 18:
				result = 12;
				break;
			case 19:
				result = 16;
				break;
			case 20:
				result = 24;
				break;
			case 23:
				result = 8;
				break;
			default:
				throw new ArgumentException("Unsupported encryption type: " + etype);
			}
			return result;
		}

		public static bool ArraysEqual(byte[] first, byte[] second)
		{
			bool result;
			// Two nulls also compare as unequal. Otherwise the lengths must match, and the scan
			// stops at the first differing byte.
			if (first == null || second == null)
			{
				result = false;
			}
			else if (first.Length != second.Length)
			{
				result = false;
			}
			else
			{
				result = true;
				for (int index = 0; index < first.Length; index++)
				{
					if (first[index] != second[index])
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}

		private static byte[] XorDesKey(byte[] desKey)
		{
			// Keys longer than 8 bytes throw. The result keeps the input length, with each byte
			// XORed with 0xF0.
			if (desKey.Length > 8)
			{
				throw new ArgumentException("Invalid DES Key!");
			}
			byte[] result = new byte[desKey.Length];
			for (int index = 0; index < desKey.Length; index++)
			{
				result[index] = (byte)(desKey[index] ^ 0xF0);
			}
			return result;
		}

		private void UnsealDes(EncryptionContext context, byte[] desKey, byte[] data, int offset, int length, byte[] output, int outputOffset)
		{
			DesCbcCipher cipher = CreateDesCipher(desKey, zeroIv8);
			cipher.r(data, offset, length);
			cipher.Y();
			byte[] plain = cipher.i();
			// The last decrypted byte is the pad count and must be 1..8. The bytes between the
			// 8-byte confounder and the padding are copied out.
			int padding = plain[plain.Length - 1];
			if (padding < 1 || padding > 8)
			{
				throw new ArgumentException("Invalid padding on Wrap Token");
			}
			// For a 24-byte decrypted block ending in 3, count is 24 - 8 - 3 = 13, so 13 bytes are
			// copied from offset 8. The 8 confounder bytes are kept in context.v.
			int count = plain.Length - 8 - padding;
			context.D = EncryptionContext.K[padding];
			ArrayCopier.O(plain, 8, output, outputOffset, count);
			ArrayCopier.O(plain, 0, context.v, 0, 8);
		}

		private void SealDes(byte[] baseKey, byte[] confounder, byte[] data, int offset, int length, byte[] padding, ResultSink sink)
		{
			DesCbcCipher cipher = CreateDesCipher(XorDesKey(baseKey), zeroIv8);
			// The plaintext layout is the confounder, then the data slice, then the padding. The
			// whole buffer goes through the cipher, and the output is handed to the sink.
			byte[] plain = new byte[confounder.Length + length + padding.Length];
			ArrayCopier.O(confounder, 0, plain, 0, confounder.Length);
			ArrayCopier.O(data, offset, plain, confounder.Length, length);
			ArrayCopier.O(padding, 0, plain, confounder.Length + length, padding.Length);
			cipher.T(plain);
			cipher.j();
			sink.SH(cipher.i());
		}

		private void UnsealRc4(EncryptionContext context, byte[] baseKey, byte[] data, int offset, int length, byte[] output, int outputOffset)
		{
			// The sequence number is recovered first, from the context's ecu and the first 8 bytes
			// of n, because the data key is derived from it. The padding rules then match
			// UnsealDes.
			byte[] sequenceNumber = DecryptSequenceNumber(context.ecu, context.n, 0, 8);
			byte[] plain = DecryptRc4Data(baseKey, zeroIv8, data, offset, length, sequenceNumber);
			int padding = plain[plain.Length - 1];
			if (padding < 1 || padding > 8)
			{
				throw new ArgumentException("Invalid padding on Wrap Token");
			}
			context.D = EncryptionContext.K[padding];
			int count = plain.Length - 8 - padding;
			ArrayCopier.O(plain, 8, output, outputOffset, count);
			ArrayCopier.O(plain, 0, context.v, 0, 8);
		}

		private void SealRc4(EncryptionContext context, byte[] baseKey, byte[] confounder, byte[] data, int offset, int length, byte[] padding, ResultSink sink)
		{
			byte[] plain = new byte[confounder.Length + length + padding.Length];
			ArrayCopier.O(confounder, 0, plain, 0, confounder.Length);
			ArrayCopier.O(data, offset, plain, confounder.Length, length);
			ArrayCopier.O(padding, 0, plain, confounder.Length + length, padding.Length);
			byte[] sequenceBytes = new byte[4];
			// Four bytes taken from the context's sequence value key the data cipher. UnsealRc4
			// therefore has to recover the same value to decrypt.
			IntegerEncoder.r(sequenceBytes, 0, ((SequenceSource)context).Y());
			sink.SH(EncryptRc4Data(baseKey, sequenceBytes, plain));
		}

		private void UnsealAesToken(SealContext context, byte[] baseKey, byte[] data, int offset, int length, byte[] output, int outputOffset, int keyUsage)
		{
			byte[] plain = DecryptAes(baseKey, keyUsage, zeroIv16, data, offset, length);
			// This drops the 16-byte confounder at the front and the 16 trailing bytes, which
			// matches a 16-byte header appended by SealAesToken. For example, 64 decrypted bytes
			// yield the 32 bytes starting at offset 16.
			int count = plain.Length - 16 - 16;
			ArrayCopier.O(plain, 16, output, outputOffset, count);
		}

		private byte[] SealAesToken(byte[] confounder, byte[] header, byte[] data, int offset, int length, int keyUsage)
		{
			// The layout is the confounder, the data slice, then the header, all sealed together
			// under the instance's session key.
			byte[] plain = new byte[confounder.Length + length + header.Length];
			ArrayCopier.O(confounder, 0, plain, 0, confounder.Length);
			ArrayCopier.O(data, offset, plain, confounder.Length, length);
			ArrayCopier.O(header, 0, plain, confounder.Length + length, header.Length);
			return EncryptAes(key, keyUsage, zeroIv16, plain, 0, plain.Length);
		}

		private byte[] DecryptAes(byte[] baseKey, int keyUsage, byte[] iv, byte[] data, int offset, int length)
		{
			return DecryptAes(baseKey, keyUsage, iv, data, offset, length, false);
		}

		private byte[] EncryptAes(byte[] baseKey, int keyUsage, byte[] iv, byte[] data, int offset, int length)
		{
			return EncryptAes(baseKey, keyUsage, iv, data, offset, length, false);
		}

		private byte[] DecryptRc4SequenceNumber(byte[] baseKey, int keyUsage, byte[] checksum, byte[] data, int offset, int length)
		{
			// The base key goes through a first RequestPopulator.h step under HMACMD5 with four
			// zero bytes, and that result through a second step with the 8-byte checksum. The
			// resulting key drives the cipher over the data slice.
			byte[] usage = new byte[4];
			byte[] derivedKey = RequestPopulator.h("HMACMD5", baseKey, usage);
			derivedKey = RequestPopulator.h("HMACMD5", derivedKey, checksum);
			IncrementalHmacMd5 cipher = new IncrementalHmacMd5();
			cipher.B(derivedKey);
			cipher.A(new byte[0]);
			cipher.e(data, offset, length);
			cipher.B();
			return cipher.v();
		}

		private byte[] EncryptRc4SequenceNumber(byte[] baseKey, byte[] checksum, byte[] data, int offset, int length)
		{
			byte[] usage = new byte[4];
			byte[] derivedKey = RequestPopulator.h("HMACMD5", baseKey, usage);
			derivedKey = RequestPopulator.h("HMACMD5", derivedKey, checksum);
			IncrementalHmacMd5 cipher = new IncrementalHmacMd5();
			cipher.B(derivedKey);
			cipher.A(new byte[0]);
			cipher.e(data, offset, length);
			cipher.U();
			return cipher.v();
		}

		private byte[] DecryptRc4Data(byte[] baseKey, byte[] iv, byte[] data, int offset, int length, byte[] sequenceNumber)
		{
			byte[] xorKey = new byte[baseKey.Length];
			// Only bytes 0-15 are XORed with 0xF0, so the key needs at least 16 bytes or the
			// indexing throws. The key derivation then chains a step over four zero bytes and a
			// step over the first 4 sequence bytes.
			for (int index = 0; index <= 15; index++)
			{
				xorKey[index] = (byte)(baseKey[index] ^ 0xF0);
			}
			byte[] usage = new byte[4];
			byte[] derivedKey = RequestPopulator.h("HMACMD5", xorKey, usage);
			byte[] sequence = new byte[4];
			ArrayCopier.O(sequenceNumber, 0, sequence, 0, sequence.Length);
			derivedKey = RequestPopulator.h("HMACMD5", derivedKey, sequence);
			IncrementalHmacMd5 cipher = new IncrementalHmacMd5();
			cipher.B(derivedKey);
			cipher.A(new byte[0]);
			cipher.e(data, offset, length);
			cipher.B();
			return cipher.v();
		}

		private byte[] EncryptRc4Data(byte[] baseKey, byte[] sequenceBytes, byte[] data)
		{
			byte[] xorKey = new byte[baseKey.Length];
			// The key preparation is the same as in DecryptRc4Data, except that the second step
			// uses the four sequence bytes built by SealRc4.
			for (int index = 0; index <= 15; index++)
			{
				xorKey[index] = (byte)(baseKey[index] ^ 0xF0);
			}
			byte[] usage = new byte[4];
			byte[] derivedKey = RequestPopulator.h("HMACMD5", xorKey, usage);
			derivedKey = RequestPopulator.h("HMACMD5", derivedKey, sequenceBytes);
			IncrementalHmacMd5 cipher = new IncrementalHmacMd5();
			cipher.B(derivedKey);
			cipher.A(new byte[0]);
			cipher.T(data);
			cipher.B();
			return cipher.v();
		}

		private byte[] EncryptAes(byte[] baseKey, int keyUsage, byte[] iv, byte[] data, int offset, int length, bool addConfounder)
		{
			// This constant, ending in 170, derives the encryption key. Later constant[4] is
			// switched to 85 to derive the integrity key for the same usage.
			byte[] constant = new byte[5]
			{
				(byte)((keyUsage >> 24) & 0xFF),
				(byte)((keyUsage >> 16) & 0xFF),
				(byte)((keyUsage >> 8) & 0xFF),
				(byte)(keyUsage & 0xFF),
				170
			};
			byte[] encryptionKey = DeriveKey(baseKey, constant);
			byte[] plain = null;
			if (addConfounder)
			{
				// With addConfounder, 16 bytes from HashHelper.Y are prepended to the data slice.
				byte[] confounder = HashHelper.Y(16);
				plain = new byte[confounder.Length + length];
				ArrayCopier.O(confounder, 0, plain, 0, confounder.Length);
				ArrayCopier.O(data, offset, plain, confounder.Length, length);
			}
			else
			{
				plain = new byte[length];
				ArrayCopier.O(data, offset, plain, 0, length);
			}
			// The result is the ciphertext followed by a 12-byte checksum of the plaintext, so 48
			// plain bytes give 60. The buffer size assumes that CTS mode with no padding keeps the
			// ciphertext the same length as the plaintext.
			byte[] result = new byte[plain.Length + 12];
			CipherContext cipher = CreateCipher(encryptionKey, iv, "CTS", "NONE");
			cipher.j(plain);
			cipher.m();
			byte[] encrypted = cipher.B();
			constant[4] = 85;
			byte[] integrityKey = DeriveKey(baseKey, constant);
			byte[] checksum = ComputeHmac(integrityKey, plain);
			ArrayCopier.O(encrypted, 0, result, 0, encrypted.Length);
			ArrayCopier.O(checksum, 0, result, encrypted.Length, checksum.Length);
			return result;
		}

		private byte[] DecryptAes(byte[] baseKey, int keyUsage, byte[] iv, byte[] data, int offset, int length, bool stripConfounder)
		{
			byte[] constant = new byte[5]
			{
				(byte)((keyUsage >> 24) & 0xFF),
				(byte)((keyUsage >> 16) & 0xFF),
				(byte)((keyUsage >> 8) & 0xFF),
				(byte)(keyUsage & 0xFF),
				170
			};
			int checksumSize = 12;
			byte[] encryptionKey = DeriveKey(baseKey, constant);
			CipherContext cipher = CreateCipher(encryptionKey, iv, "CTS", "NONE");
			// The last 12 input bytes are the checksum, and only the bytes before them are
			// decrypted. The checksum recomputed over the plaintext must match them, or
			// ArgumentException is thrown.
			cipher.i(data, offset, length - checksumSize);
			cipher.U();
			byte[] plain = cipher.B();
			constant[4] = 85;
			byte[] integrityKey = DeriveKey(baseKey, constant);
			byte[] checksum = ComputeHmac(integrityKey, plain);
			int checksumOffset = offset + length - checksumSize;
			bool failed = false;
			if (checksum.Length >= checksumSize)
			{
				for (int index = 0; index < checksumSize; index++)
				{
					if (checksum[index] != data[checksumOffset + index])
					{
						failed = true;
						break;
					}
				}
			}
			if (failed)
			{
				throw new ArgumentException("Checksum failed");
			}
			// The six-argument overload passes false here, which is why UnsealAesToken removes the
			// confounder itself.
			if (!stripConfounder)
			{
				return plain;
			}
			byte[] stripped = new byte[plain.Length - 16];
			ArrayCopier.O(plain, 16, stripped, 0, stripped.Length);
			return stripped;
		}

		private static CipherContext CreateCipher(byte[] cipherKey, byte[] iv, string mode, string padding)
		{
			CipherContext cipher = new CipherContext();
			cipher.Y(mode);
			cipher.U(padding);
			cipher.A(iv);
			cipher.N(cipherKey);
			return cipher;
		}

		private static DesCbcCipher CreateDesCipher(byte[] desKey, byte[] iv)
		{
			DesCbcCipher cipher = new DesCbcCipher();
			cipher.U(desKey);
			cipher.K(iv);
			cipher.N("NONE");
			cipher.j("CBC");
			return cipher;
		}

		private static byte[] DeriveKey(byte[] baseKey, byte[] constant)
		{
			// Each cipher output is fed back as the next input until baseKey.Length bytes are
			// filled. A 32-byte key with 16-byte blocks takes two rounds, and the second round
			// fills bytes 16-31. A constant whose length differs from the reported block size is
			// n-folded first.
			CipherContext cipher = CreateCipher(baseKey, zeroIv16, "CBC", "NONE");
			int blockSize = KeywordValidator.QR(cipher.G("BlockSize"), 0);
			if (constant.Length != blockSize)
			{
				constant = NFold(constant, blockSize);
			}
			int keyLength = baseKey.Length;
			byte[] input = constant;
			byte[] derived = new byte[keyLength];
			int position = 0;
			while (position < baseKey.Length)
			{
				cipher.j(input);
				cipher.m();
				byte[] block = cipher.B();
				int remaining = keyLength - position;
				int count = ((remaining > block.Length) ? block.Length : remaining);
				ArrayCopier.O(block, 0, derived, position, count);
				position += count;
				input = block;
			}
			return derived;
		}

		private static byte[] ComputeHmac(byte[] integrityKey, byte[] data)
		{
			byte[] hash = RequestPopulator.h("HMACSHA1", integrityKey, data);
			byte[] truncated = new byte[12];
			// Only the first 12 bytes of the HMACSHA1 result are kept.
			ArrayCopier.O(hash, 0, truncated, 0, 12);
			return truncated;
		}

		private static byte[] NFold(byte[] input, int size)
		{
			int inputLength = input.Length;
			// size arrives in bits and is shifted to bytes here, so 128 becomes 16.
			size >>= 3;
			int gcd = size;
			int remainder = inputLength;
			// This is Euclid's loop. For a 5-byte input folded to 16 bytes: gcd goes 16, 5, 1, so
			// lcm = 16 * 5 / 1 = 80 bytes are processed.
			while (remainder != 0)
			{
				int previous = remainder;
				remainder = gcd % remainder;
				gcd = previous;
			}
			int lcm = size * inputLength / gcd;
			byte[] result = new byte[size];
			ArrayFiller.v(result, (byte)0);
			int carry = 0;
			for (int index = lcm - 1; index >= 0; index--)
			{
				// Each pass takes a byte from a copy of the input rotated 13 bits further per
				// copy, and adds it with carry into output position index modulo size.
				int bit = ((inputLength << 3) - 1 + ((inputLength << 3) + 13) * (index / inputLength) + ((inputLength - index % inputLength) << 3)) % (inputLength << 3);
				int value = (((input[(inputLength - 1 - (bit >> 3)) % inputLength] & 0xFF) << 8) | (input[(inputLength - (bit >> 3)) % inputLength] & 0xFF)) >> ((bit & 7) + 1) & 0xFF;
				carry += value;
				int existing = result[index % size] & 0xFF;
				carry += existing;
				result[index % size] = (byte)(carry & 0xFF);
				carry >>= 8;
			}
			// Any leftover carry is added back in from the last byte upward, so the sums wrap
			// around as ones'-complement addition.
			if (carry != 0)
			{
				for (int index = size - 1; index >= 0; index--)
				{
					carry += result[index] & 0xFF;
					result[index] = (byte)(carry & 0xFF);
					carry >>= 8;
				}
			}
			return result;
		}
	}
}
