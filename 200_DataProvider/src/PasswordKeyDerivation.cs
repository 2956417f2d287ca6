/*
 * Derives key and IV bytes from a password, salt and hash name held as instance state. These are
 * set through the three setters before FillKeyAndIv or GetKeyAndIv is called. One derivation
 * produces as many bytes as the two caller buffers hold together, and the bytes are split between
 * them in order. A hash name containing "hmac" goes to PBKDF2. Any other name uses a PBKDF1-style
 * repeated hash that can chain past one digest length.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider {
	internal sealed class PasswordKeyDerivation {
		public void SetAlgorithmName (string hashAlgName) {
			m_HashAlgName = hashAlgName;
		}

		public void SetPassword (string passwordStr) {
			m_password = passwordStr;
		}

		public void SetSaltValue (byte[] salt) {
			m_salt = salt;
		}

		/// <summary>
		/// outputBytes is passed on as the iteration count. The output lengths come from the two
		/// buffers.
		/// </summary>
		public void GetKeyAndIv (int outputBytes, byte[] keyGenSalt, byte[] keyGenIV) {
			FillKeyAndIv(outputBytes, keyGenSalt, keyGenIV, false);
		}

		public void FillKeyAndIv (int iTimes, byte[] keyGenSalt, byte[] keyGenIV, bool useHmac) {
			// Either buffer may be null and then takes no bytes. For example, an 8-byte first
			// buffer and a 16-byte second buffer need 24 derived bytes, filled from positions 0-7
			// and 8-23.
			int keyGenBytes = 0;
			if (keyGenSalt != null)
				keyGenBytes += keyGenSalt.Length;

			if (keyGenIV != null)
				keyGenBytes += keyGenIV.Length;

			byte[] keyGen = DerivePbkdfBytes(iTimes, m_HashAlgName, m_password, m_salt, keyGenBytes, useHmac);

			int pos = 0;
			if (keyGenSalt != null) {
				System.Array.Copy(keyGen, pos, keyGenSalt, 0, keyGenSalt.Length);
				pos = pos + keyGenSalt.Length;
			}

			if (keyGenIV != null) {
				System.Array.Copy(keyGen, pos, keyGenIV, 0, keyGenIV.Length);
				pos = pos + keyGenIV.Length;
			}
		}

		public static byte[] DerivePbkdfBytes(int time, string hashName, string password, byte[] salt, int resultBytes, bool useHmac) {
			// The name is lowercased and searched ordinally, so "HMACSHA256" takes the PBKDF2 path
			// and useHmac is ignored there.
			if (hashName.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("hmac", StringComparison.Ordinal) >= 0) {
				return CryptoFacade.DerivePbkdf2Key(hashName, StringUtil.rZ(password), salt, time, resultBytes);
			}

			if (CryptoFacade.IsFipsEnabled()) 
				throw new System.Security.Cryptography.CryptographicException("PBKDF1 is not supported in FIPS approved mode.");

			CryptoFacade hashEngine = new CryptoFacade();
			hashEngine.InitHash(hashName);

			byte[] rgbPassword = EmptyBytes;
			if ((password != null) && password.Length > 0)
				rgbPassword = StringUtil.rZ(password);

			if (salt == null)
				salt = EmptyBytes;

			byte[] baResult = new byte[resultBytes];

			byte[] previousHash = EmptyBytes;

			int iFilled = 0;
			int num4 = 0;
			// Each round hashes the previous digest, password and salt, with the previous digest
			// placed after the password when useHmac is set. It rehashes the result time-1 more
			// times, then copies bytes until the output is full or the digest runs out. With time
			// 1 and a 16-byte digest, 24 bytes take two rounds, and the second round is seeded
			// with the first round's digest.
			while (iFilled < resultBytes) {
				hashEngine.TryCompleteOperation();
				if (!useHmac)
					hashEngine.AppendHashData(previousHash, false);

				hashEngine.AppendHashData(rgbPassword, false);
				if (useHmac)
					hashEngine.AppendHashData(previousHash, false);

				hashEngine.AppendHashData(salt, true);
				previousHash = hashEngine.GetHashResult();

				for (int i = 1; i < time; i++)
					previousHash = hashEngine.ComputeHashFinal(previousHash);
				while ((iFilled < resultBytes) && (num4 < previousHash.Length))
					baResult[iFilled++] = previousHash[num4++];

				num4 = 0;
			}

			return baResult;
		}

		private static byte[] EmptyBytes = new byte[0];

		private string m_HashAlgName = "MD5";

		private string m_password = "";

		private byte[] m_salt = new byte[0];
	}
}
