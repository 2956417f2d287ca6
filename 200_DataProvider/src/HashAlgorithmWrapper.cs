/*
 * Wraps a .NET HashAlgorithm behind IHashState so that a hash chosen by name can be fed in chunks
 * and read after the final chunk. SetHashAlgorithm must be called first, because AppendData and
 * ResetHash use the algorithm it creates. The last finished digest stays in hashValue until the
 * next final append.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider {
	internal sealed class HashAlgorithmWrapper : IHashState {
		protected HashAlgorithm hashAlgorithm;

		public void SetHashAlgorithm (string hashName) {
			// Matching ignores case and accepts SHA-2 names with or without a hyphen, so "SHA-256"
			// and "sha256" create the same type.
			string hashal = hashName.ToLower();

			if (hashal.Equals("sha1")) {
				hashAlgorithm = new SHA1CryptoServiceProvider();
			} else if (hashal.Equals("sha256") || hashal.Equals("sha-256")) {
				// The SHA-2 providers are created from types resolved by assembly-qualified name
				// when the class loads. If a name does not resolve, the field is null and
				// CreateInstance throws here.
				hashAlgorithm = (HashAlgorithm)(System.Activator.CreateInstance(sha256Type));
			} else if (hashal.Equals("sha384") || hashal.Equals("sha-384")) {
				hashAlgorithm = (HashAlgorithm)(System.Activator.CreateInstance(sha384Type));
			} else if (hashal.Equals("sha512") || hashal.Equals("sha-512")) {
				hashAlgorithm = (HashAlgorithm)(System.Activator.CreateInstance(sha512Type));
			} else if (hashal.Equals("md5")) {
				hashAlgorithm = new MD5CryptoServiceProvider();
			} else {
				throw new CryptographicException("Could not create hash algorithm: \"" + hashName + "\" not supported.");
			}
			hashAlgorithm.Initialize();
		}

		/// <summary>
		/// Non-final chunks are hashed without writing output. The final chunk closes the hash and
		/// captures the digest, so GetHashValue returns an empty array until some final append has
		/// run.
		/// </summary>
		public void AppendData (byte[] data, int offset, int count, bool final) {
			if (final) {
				hashAlgorithm.TransformFinalBlock(data, offset, count);
				hashValue = hashAlgorithm.Hash;
			} else
				hashAlgorithm.TransformBlock(data, offset, count, null, 0);
		}

		/// <summary>
		/// Restarts the running hash but keeps the last stored digest.
		/// </summary>
		public void ResetHash () {
			hashAlgorithm.Initialize();
		}

		public byte[] GetHashValue () {
			byte[] retVal = hashValue;
			return retVal;
		}

		public IHashState CloneHash () {
			throw new CryptoException("The clone method is not supported in .NET platform implementation");
		}
		protected byte[] hashValue = new byte[0];

		protected static readonly System.Type sha256Type = System.Type.GetType("System.Security.Cryptography.SHA256CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		protected static readonly System.Type sha384Type = System.Type.GetType("System.Security.Cryptography.SHA384CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		protected static readonly System.Type sha512Type = System.Type.GetType("System.Security.Cryptography.SHA512CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
	}
}
