/*
 * Selects an HMAC by name, keys it, and streams data through it, keeping the tag from the last
 * final append in rgbHash. SelectAlgorithm must run before Append, Reset or GetHash.
 */
using System.Security.Cryptography;

namespace DataProvider {
	internal sealed class HmacWrapper : IHashSource {
		public void SelectAlgorithm (string hashName, byte[] rgbKey) {
			hmac = null;
			string hashl = hashName.ToLower();
			
			if (hashl.Equals("hmacsha1")) {
				hmac = new HMACSHA1();
			}

			// The SHA-2 HMAC names are honoured only when ByteConstants.W() is true and the OS
			// major version is above 5 on a platform other than WinCE. Otherwise hmac stays null
			// and the unsupported error below is thrown.
			if (ByteConstants.W()) {
				bool vista;
				vista = System.Environment.OSVersion.Version.Major > 5 && System.Environment.OSVersion.Platform != System.PlatformID.WinCE;
				
				if (vista) {
					if (hashl.Equals("hmacsha256")) {
						hmac = new CngHmacSha256();
					}

					if (hashl.Equals("hmacsha384")) {
						hmac = new CngHmacSha384();
					}

					if (hashl.Equals("hmacsha512")) {
						hmac = new CngHmacSha512();
					}
				}
			}

			if (hmac == null) {
				throw new CryptographicException("Could not create keyed hash algorithm: \"" + hashName + "\" not supported.");
			}

			hmac.Key = rgbKey;
			hmac.Initialize();
		}

		public void Append (byte[] data, int offset, int count, bool final) {
			if (final) {
				hmac.TransformFinalBlock(data, offset, count);
				rgbHash = hmac.Hash;
			} else
				hmac.TransformBlock(data, offset, count, null, 0);
		}

		public void Reset () {
			hmac.Initialize();
		}

		public byte[] GetHash () {
			byte[] retVal = rgbHash;
			return retVal;
		}
		private KeyedHashAlgorithm hmac = null;

		private byte[] rgbHash = new byte[0];
	}
}
