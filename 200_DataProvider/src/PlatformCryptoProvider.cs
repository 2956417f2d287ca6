/*
 * Wraps framework classes only: AES, or Rijndael configured to behave as AES, for symmetric use,
 * and SHA-1, SHA-2 and MD5 for hashing. The AES, Rijndael and SHA-2 types are resolved by
 * reflection when the class is initialised. Asymmetric, keyed hash and random requests always
 * throw. Every list except the symmetric one is left empty.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class PlatformCryptoProvider : CryptoProvider
	{
		public PlatformCryptoProvider()
		{
			// aes is listed if either type loaded, which matches the two-step fallback in
			// CreateSymmetric.
			bool flag = PlatformCryptoProvider.aesProviderType != null || PlatformCryptoProvider.rijndaelManagedType != null;
			if (flag)
			{
				this.symmetricAlgorithms.Add("aes");
			}
		}

		public override IList GetAsymmetricAlgorithms()
		{
			// Returns the stored list itself, which this constructor never fills, so callers get
			// an empty but modifiable list; the other empty-list getters behave the same.
			return this.asymmetricAlgorithms;
		}

		public override IList GetHashAlgorithms()
		{
			return this.hashAlgorithms;
		}

		public override IList GetExtendedHashAlgorithms()
		{
			return this.extendedHashAlgorithms;
		}

		public override IList GetKeyedHashAlgorithms()
		{
			return this.keyedHashAlgorithms;
		}

		public override IList GetRandomGenerators()
		{
			return this.randomGenerators;
		}

		public override IList GetSymmetricAlgorithms()
		{
			return this.symmetricAlgorithms;
		}

		public override string GetName()
		{
			return "/n software Default Platform Crypto Provider";
		}

		public override AsymmetricAlgorithm CreateAsymmetric(string name)
		{
			throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
		}

		public override RandomNumberGenerator CreateRandom(string name)
		{
			throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
		}

		public override SymmetricAlgorithm CreateSymmetric(string name)
		{
			string text = name.ToLower();
			bool flag = text.Equals("aes");
			if (flag)
			{
				// The AES provider type is preferred, and RijndaelManaged is used only when that
				// type could not be loaded.
				bool flag2 = PlatformCryptoProvider.aesProviderType != null;
				SymmetricAlgorithm result;
				if (flag2)
				{
					result = (SymmetricAlgorithm)Activator.CreateInstance(PlatformCryptoProvider.aesProviderType);
					return result;
				}
				bool flag3 = PlatformCryptoProvider.rijndaelManagedType != null;
				if (flag3)
				{
					SymmetricAlgorithm symmetricAlgorithm = (SymmetricAlgorithm)Activator.CreateInstance(PlatformCryptoProvider.rijndaelManagedType);
					// Rijndael allows block sizes other than 128 bits, while AES defines only
					// 128-bit blocks. Fixing the block size at 128 makes this object produce AES
					// output, and the feedback size is set to the same 128 bits.
					symmetricAlgorithm.BlockSize = 128;
					symmetricAlgorithm.FeedbackSize = 128;
					result = symmetricAlgorithm;
					return result;
				}
			}
			// Reached for any name other than aes, and also for aes when neither reflected type
			// loaded.
			throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
		}

		public override HashAlgorithm CreateExtendedHash(string name)
		{
			// Extended hashes get exactly the same set as plain hashes.
			return this.CreateHash(name);
		}

		public override HashAlgorithm CreateHash(string name)
		{
			string text = name.ToLower();
			bool flag = text.Equals("sha1");
			HashAlgorithm result;
			if (flag)
			{
				result = new SHA1CryptoServiceProvider();
			}
			else
			{
				bool flag2 = text.Equals("sha256") || text.Equals("sha-256");
				if (flag2)
				{
					// A null reflected type makes Activator.CreateInstance throw instead of
					// reaching the CryptographicException below.
					result = (HashAlgorithm)Activator.CreateInstance(PlatformCryptoProvider.Sha256ProviderType);
				}
				else
				{
					bool flag3 = text.Equals("sha384") || text.Equals("sha-384");
					if (flag3)
					{
						result = (HashAlgorithm)Activator.CreateInstance(PlatformCryptoProvider.Sha384ProviderType);
					}
					else
					{
						bool flag4 = text.Equals("sha512") || text.Equals("sha-512");
						if (flag4)
						{
							result = (HashAlgorithm)Activator.CreateInstance(PlatformCryptoProvider.Sha512ProviderType);
						}
						else
						{
							bool flag5 = text.Equals("md5");
							if (flag5)
							{
								// MD5 is allowed here, unlike in the FIPS provider's CreateHash.
								result = new MD5CryptoServiceProvider();
							}
							else
							{
								throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
							}
						}
					}
				}
			}
			return result;
		}

		public override KeyedHashAlgorithm CreateKeyedHash(string name)
		{
			throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
		}

		private ArrayList asymmetricAlgorithms = new ArrayList();

		private ArrayList hashAlgorithms = new ArrayList();

		private ArrayList extendedHashAlgorithms = new ArrayList();

		private ArrayList keyedHashAlgorithms = new ArrayList();

		private ArrayList randomGenerators = new ArrayList();

		private ArrayList symmetricAlgorithms = new ArrayList();

		/// <summary>
		/// Resolved once, when the class is initialised. A null value disables the matching branch
		/// in both the constructor and CreateSymmetric.
		/// </summary>
		private static readonly Type aesProviderType = Type.GetType("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		private static readonly Type rijndaelManagedType = Type.GetType("System.Security.Cryptography.RijndaelManaged, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		protected static readonly Type Sha256ProviderType = Type.GetType("System.Security.Cryptography.SHA256CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		protected static readonly Type Sha384ProviderType = Type.GetType("System.Security.Cryptography.SHA384CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		protected static readonly Type Sha512ProviderType = Type.GetType("System.Security.Cryptography.SHA512CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
	}
}
