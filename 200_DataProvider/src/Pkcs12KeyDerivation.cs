/*
 * Derives key, IV or MAC bytes from a password and salt in the style of the PKCS#12 derivation.
 * The three public methods differ only in the 64-byte diversifier, filled with 1, 2 or 3.
 * ComputeIV builds a pattern of salt blocks followed by password blocks. Each round hashes the
 * diversifier and the pattern, iterates the digest, and adds the digest back into every 64-byte
 * block of the pattern. The round's digest is placed after the bytes gathered so far, and the
 * first cipherDataSize bytes are returned.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace DataProvider {
	internal sealed class Pkcs12KeyDerivation {
		public void SetHashName (string hashAlgName) {
			m_HashAlgName = hashAlgName;
		}

		public void SetPassword (string passwordStr) {
			m_password = passwordStr;
		}

		public void SetSalt (byte[] salt) {
			m_salt = salt;
		}
		public byte[] DeriveKey (int encBlocks, int cipherDataSize) {
			byte[] counter = new byte[64];
			for (int i = 0; i < 64; i++)
				counter[i] = 1;
			return ComputeIV(encBlocks, counter, cipherDataSize);
		}
		public byte[] DeriveIv (int encBlocks, int cipherDataSize) {
			byte[] counter = new byte[64];
			for (int i = 0; i < 64; i++)
				counter[i] = 2;
			return ComputeIV(encBlocks, counter, cipherDataSize);
		}

		public byte[] DeriveMac (int encBlocks, int cipherDataSize) {
			byte[] counter = new byte[64];
			for (int i = 0; i < 64; i++)
				counter[i] = 3;
			return ComputeIV(encBlocks, counter, cipherDataSize);
		}

		private byte[] ComputeIV (int encBlocks, byte[] counter, int cipherDataSize) {
			int hashSize = CryptoFacade.GetHashSizeByName(m_HashAlgName);

			byte[] step2Bytes = null;
			if (m_salt == null || m_salt.Length == 0) {
				step2Bytes = ByteConstants.DefaultKey;
			} else {
				// A non-empty salt is repeated to fill whole 64-byte blocks. A 20-byte salt
				// becomes 64 bytes. A 70-byte salt becomes 128 bytes, ending with its first 58
				// bytes again.
				step2Bytes = new byte[64 * (int)System.Math.Ceiling((double)(m_salt.Length) / 64.0)];
				for (int i = 0; i < step2Bytes.Length; i++)
					step2Bytes[i] = m_salt[i % m_salt.Length];
			}

			byte[] step3Bytes = null;
			byte[] passBytes = GetPasswordBytesUnicode();
			if (passBytes == null || passBytes.Length == 0) {
				step3Bytes = ByteConstants.DefaultKey;
			} else {
				step3Bytes = new byte[64 * (int)System.Math.Ceiling((double)(passBytes.Length) / 64.0)];
				for (int i = 0; i < step3Bytes.Length; i++)
					step3Bytes[i] = passBytes[i % passBytes.Length];
			}

			ByteBuffer concatedPattern = new ByteBuffer();
			concatedPattern.Append(step2Bytes);
			concatedPattern.Append(step3Bytes);

			byte[] rgbStep2Pattern = concatedPattern.ToArray();

			// Rounds needed are cipherDataSize divided by hashSize, rounded up. With 24 and 20
			// this gives 2.
			long howManyIVBlocks = (long)System.Math.Ceiling((double)cipherDataSize / (double)hashSize);

			byte[] fillBytes = ByteConstants.DefaultKey;
			CryptoFacade hashEngine = new CryptoFacade();
			hashEngine.InitHash(m_HashAlgName);

			for (int IVBlock = 0; IVBlock < howManyIVBlocks; IVBlock++) {
				hashEngine.TryCompleteOperation();

				hashEngine.AppendHashData(counter, false);
				hashEngine.AppendHashData(rgbStep2Pattern, true);
				byte[] finalHash = hashEngine.GetHashResult();

				// encBlocks acts as the iteration count: the first digest is rehashed encBlocks-1
				// more times.
				for (int iter = 1; iter < encBlocks; iter++)
					finalHash = hashEngine.ComputeHashFinal(finalHash);
				byte[] last = new byte[64];

				// The digest is repeated to a full 64-byte block so it can be added into each
				// pattern block.
				for (int i = 0; i < last.Length; i++)
					last[i] = finalHash[i % finalHash.Length];

				// Each 64-byte pattern block is replaced by block plus expanded digest plus 1.
				// This is done as one big-endian number modulo 2^512: the carry moves from byte 63
				// down to byte 0, and the final carry is dropped. The next round hashes the
				// updated pattern.
				for (int i = 0; i < (int)(rgbStep2Pattern.Length / 64); i++) {
					int bc_segment = 1;
					for (int j = 63; j >= 0; j--) {
						bc_segment += (rgbStep2Pattern[i * 64 + j] & 0xFF) + (last[j] & 0xFF);
						rgbStep2Pattern[i * 64 + j] = (byte)bc_segment;
						bc_segment = (int)(bc_segment >> 8);
					}
				}

				byte[] join = StringUtil.q(fillBytes);

				fillBytes = new byte[join.Length + finalHash.Length];
				Array.Copy(join, 0, fillBytes, 0, join.Length);
				Array.Copy(finalHash, 0, fillBytes, join.Length, finalHash.Length);
			}
			concatedPattern = new ByteBuffer();

			concatedPattern.Append(fillBytes);
			// Only the first cipherDataSize bytes are returned.
			byte[] finalIV = concatedPattern.Slice(0, cipherDataSize);

			return finalIV;
		}

		private byte[] GetPasswordBytesUnicode () {
			byte[] rgbPassword;
			if (m_password.Length == 0) {
				rgbPassword = ByteConstants.DefaultKey;
			} else {
				// The extra character's worth of bytes stays zero as a terminator, so "ab" encodes
				// big-endian UTF-16 to 6 bytes ending in two zeros.
				rgbPassword = new byte[(m_password.Length + 1) * 2];
				Encoding.BigEndianUnicode.GetBytes(m_password, 0, m_password.Length, rgbPassword, 0);
			}

			return rgbPassword;
		}

		private string m_HashAlgName = "MD5";

		private string m_password = "";

		private byte[] m_salt = new byte[0];
	}
}
