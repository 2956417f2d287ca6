/*
 * Computes hashes, HMACs and PBKDF2 output through native BCrypt handles. CngHashAlgorithm and
 * CngHmacBase each keep one native hash handle, feed it data, and read the digest length from the
 * handle before finishing. CngHashAlgorithm creates its handle when SetHashAlgorithm runs;
 * CngHmacBase creates it on the first HashCore, using the current Key. Each class owns a static
 * NativeProviderCache whose flag is shared by all its instances: creation is tried with
 * BCryptHashNative.fpt while the flag is set, and a retry without it that succeeds clears the
 * flag. CngPbkdf2 derives key bytes in one native call.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider {
	/// <summary>
	/// SetHashAlgorithm must run before AppendData, because it creates the handle that
	/// HashCoreNative and FinishHash use.
	/// </summary>
	internal sealed class CngHashAlgorithm : IHashState {
		private IntPtr hashHandle = IntPtr.Zero;

		private static NativeProviderCache providerCache = new NativeProviderCache();

		private string algorithmName = "SHA1";
		/// <summary>
		/// Holds the digest from the last AppendData call with finish set. It is empty until then
		/// and after ResetHash.
		/// </summary>
		private byte[] hashValue = new byte[0];
		~CngHashAlgorithm() {

			if (hashHandle != IntPtr.Zero) {
				BCryptHashNative.m(hashHandle);
				hashHandle = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Accepts sha1, sha256, sha384 and sha512 in any case, the last three also with a hyphen
		/// (SHA-256 becomes SHA256). Any other name throws ArchiveException 1005. The old handle is
		/// released first, so a failure leaves the object with no handle.
		/// </summary>
		public void SetHashAlgorithm(string name) {

			if (hashHandle != IntPtr.Zero) {
				BCryptHashNative.m(hashHandle);
				hashHandle = IntPtr.Zero;
			}

			name = name.ToLower();

			if (name.Equals("sha1")) {
				algorithmName = "SHA1";
			} else if (name.Equals("sha256") ||
						name.Equals("sha-256")) {
				algorithmName = "SHA256";
			} else if (name.Equals("sha384") ||
						name.Equals("sha-384")) {
				algorithmName = "SHA384";
			} else if (name.Equals("sha512") ||
						name.Equals("sha-512")) {
				algorithmName = "SHA512";
			} else {
				throw new ArchiveException(1005, "Hash algorithm " + name + " is not supported.");
			}

			IntPtr algorithmHandle = providerCache.U(algorithmName);

			if (algorithmHandle == IntPtr.Zero) {
				throw new ArchiveException(1005, "Cannot open hash algorithm " + name + ".");
			}

			int flags = providerCache.Y() ? BCryptHashNative.fpt : 0;

			int status = BCryptHashNative.f(algorithmHandle, out hashHandle, IntPtr.Zero, 0, null, 0, flags);

			if (status != 0 && providerCache.Y()) {

				status = BCryptHashNative.f(algorithmHandle, out hashHandle, IntPtr.Zero, 0, null, 0, 0);

				if (status == 0) {
					providerCache.Y(false);
				}
			}

			if (status != 0) {
				throw new ArchiveException(1005, "Cannot create hash algorithm " + algorithmName + ". Error: " + status);
			}
		}


		public void AppendData(byte[] data, int offset, int count, bool finish) {
			HashCoreNative(data, offset, count);

			if (finish) {
				hashValue = FinishHash();
			}
		}

		public void HashCoreNative(byte[] data, int offset, int count) {

			byte[] buffer;

			// The array is passed without copying only when it is exactly the requested range.
			// Otherwise the slice is copied; for example, offset 4 and count 10 on a 20-byte array
			// hash a new 10-byte buffer.
			if (offset == 0 && data.Length == count) {
				buffer = data;
			} else {
				buffer = new byte[count];
				Array.Copy(data, offset, buffer, 0, count);
			}

			int status = BCryptHashNative.E(hashHandle, buffer, count, 0);

			if (status != 0) {
				throw new ArchiveException(1005, "Cannot hash data. Error: " + status);
			}
		}

		private byte[] FinishHash() {

			// The four bytes returned by BCryptHashNative.C for Yu are read as the digest length,
			// which sizes the output array.
			int hashLength = BitConverter.ToInt32(BCryptHashNative.C(hashHandle, BCryptHashNative.Yu), 0);

			byte[] hash = new byte[hashLength];
			int status = BCryptHashNative.q(hashHandle, hash, hashLength, 0);
			
			if (status != 0) {
				throw new ArchiveException(1005, "Cannot finish hash. Error: " + status);
			}

			return hash;
		}

		/// <summary>
		/// The stored upper-case algorithmName lowercases back to an accepted spelling, so
		/// SetHashAlgorithm recreates the same algorithm.
		/// </summary>
		public void ResetHash() {
			hashValue = new byte[0];
			SetHashAlgorithm(algorithmName);
		}

		public byte[] GetHashValue() {
			return hashValue;
		}

		/// <summary>
		/// The clone gets a handle from BCryptHashNative.A based on this one, plus its own copy of
		/// hashValue. A source with no handle gives a clone with no handle.
		/// </summary>
		public IHashState CloneHash() {
			CngHashAlgorithm clone = new CngHashAlgorithm();

			if (hashHandle != IntPtr.Zero) {

				int status = BCryptHashNative.A(hashHandle, out clone.hashHandle, null, 0, 0);

				if (status != 0) {
					throw new ArchiveException(1005, "Cannot duplicate hash. Error: " + status);
				}
			}

			clone.algorithmName = algorithmName;

			clone.hashValue = new byte[hashValue.Length];
			Array.Copy(hashValue, clone.hashValue, hashValue.Length);

			return clone;
		}
	}

	/// <summary>
	/// Once Initialize drops the handle, the next HashCore rebuilds it from the Key set at that
	/// time.
	/// </summary>
	internal class CngHmacBase : KeyedHashAlgorithm
	{
		private IntPtr hashHandle = IntPtr.Zero;

		private static NativeProviderCache providerCache = new NativeProviderCache();

		private readonly string algorithmName;

		~CngHmacBase() {

			if (hashHandle != IntPtr.Zero) {
				BCryptHashNative.m(hashHandle);
				hashHandle = IntPtr.Zero;
			}
		}

		/// <summary>
		/// A null key is replaced by an empty array before Key is set, so CreateHashHandle can read
		/// key.Length.
		/// </summary>
		protected CngHmacBase(string name, byte[] key) {
			algorithmName = name;

			if (key == null) {
				key = new byte[0];
			}

			Key = key;
			HashSizeValue = ArrayUtil.I(name);
		}

		/// <summary>
		/// Passes the key and its length to the native create call. It uses the same flag-and-retry
		/// sequence as CngHashAlgorithm.SetHashAlgorithm, but on this class's own static cache.
		/// </summary>
		private void CreateHashHandle(string name, byte[] key) {

			if (hashHandle != IntPtr.Zero) {
				BCryptHashNative.m(hashHandle);
				hashHandle = IntPtr.Zero;
			}

			IntPtr algorithmHandle = providerCache.C(name);

			if (algorithmHandle == IntPtr.Zero) {
				throw new ArchiveException(1005, "Keyed hash algorithm " + name + " is not supported.");
			}

			int flags = providerCache.Y() ? BCryptHashNative.fpt : 0;

			int status = BCryptHashNative.f(algorithmHandle, out hashHandle, IntPtr.Zero, 0, key, key.Length, flags);

			if (status != 0 && providerCache.Y()) {
				status = BCryptHashNative.f(algorithmHandle, out hashHandle, IntPtr.Zero, 0, key, key.Length, 0);

				if (status == 0) {
					providerCache.Y(false);
				}
			}

			if (status != 0) {
				throw new ArchiveException(1005, "Cannot create HMAC " + name + ". Error: " + status);
			}
		}

		public override void Initialize() {

			if (hashHandle != IntPtr.Zero) {
				BCryptHashNative.m(hashHandle);
				hashHandle = IntPtr.Zero;
			}
		}

		protected override void HashCore(byte[] data, int offset, int count) {

			if (hashHandle == IntPtr.Zero) {

				CreateHashHandle(algorithmName, Key);
			}

			byte[] buffer;

			if (offset == 0 && data.Length == count) {
				buffer = data;
			} else {
				buffer = new byte[count];
				Array.Copy(data, offset, buffer, 0, count);
			}

			int status = BCryptHashNative.E(hashHandle, buffer, count, 0);

			if (status != 0) {
				throw new ArchiveException(1005, "Cannot hash data. Error: " + status);
			}
		}

		protected override byte[] HashFinal() {

			int hashLength = BitConverter.ToInt32(BCryptHashNative.C(hashHandle, BCryptHashNative.Yu), 0);

			byte[] hash = new byte[hashLength];
			int status = BCryptHashNative.q(hashHandle, hash, hashLength, 0);

			if (status != 0) {
				throw new ArchiveException(1005, "Cannot finish hash. Error: " + status);
			}

			return hash;
		}
	}

	/// <summary>
	/// The parameterless constructors in these three classes pass a null key, which CngHmacBase
	/// turns into an empty one.
	/// </summary>
	internal sealed class CngHmacSha256 : CngHmacBase {
		public CngHmacSha256() : this(null) {
		}
		public CngHmacSha256(byte[] key) : base("SHA256", key)  {
		}
	}

	internal sealed class CngHmacSha384 : CngHmacBase {
		public CngHmacSha384() : this(null) {
		}
		public CngHmacSha384(byte[] key) : base("SHA384", key) {
		}
	}

	internal sealed class CngHmacSha512 : CngHmacBase {
		public CngHmacSha512() : this(null) {
		}
		public CngHmacSha512(byte[] key) : base("SHA512", key) {
		}
	}

	internal sealed class CngPbkdf2 {
		private static NativeProviderCache providerCache = new NativeProviderCache();

		/// <summary>
		/// hashName is compared exactly and case-sensitively against four names; any other name
		/// throws CryptographicException. The result is exactly length bytes; for example, length
		/// 32 returns a 32-byte array. Password and salt are read for their Length, so neither may
		/// be null.
		/// </summary>
		public static byte[] DeriveBytes(int iterations, string hashName, byte[] password, byte[] salt, int length) {

			string algorithmName;

			if ("HMACSHA1" == hashName) {
				algorithmName = BCryptHashNative.YP;
			} else if ("HMACSHA384" == hashName) {
				algorithmName = BCryptHashNative.YC;
			} else if ("HMACSHA256" == hashName) {
				algorithmName = BCryptHashNative.YY;
			} else if ("HMACSHA512" == hashName) {
				algorithmName = BCryptHashNative.YJ;
			} else {
				throw new CryptographicException("Unsupported PBKDF2 hash algorithm in FIPS compliant mode: " + hashName);
			}

			byte[] result = new byte[length];

			IntPtr algorithmHandle = providerCache.C(algorithmName);

			int status = BCryptHashNative.q(algorithmHandle, password, password.Length, salt, salt.Length, iterations, result, length, 0);

			if (status != 0) {
				throw new ArchiveException(1005, "Derive Key Error: " + status);
			}

			return result;
		}
	}
}
