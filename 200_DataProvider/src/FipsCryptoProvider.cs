/*
 * Offers a narrower set than the default provider, built mostly on the framework's
 * CryptoServiceProvider, HMAC and CNG-named classes, with some types loaded by reflection. The
 * constructor builds the lists: aes is added only when its provider type loaded, and aes-gcm only
 * under extra platform checks. The extended hash list adds md5 and md5sha1 to the plain hashes,
 * and CreateExtendedHash is the only factory that builds those two. ByteConstants.ekg is read on
 * every call and adds triple DES to both the symmetric list and the symmetric factory.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class FipsCryptoProvider : CryptoProvider
	{
		public FipsCryptoProvider()
		{
			this.asymmetricAlgorithms.Add("rsa");
			this.asymmetricAlgorithms.Add("dsa");
			this.asymmetricAlgorithms.Add("ecdsa");
			this.hashAlgorithms.Add("sha1");
			this.hashAlgorithms.Add("sha256");
			this.hashAlgorithms.Add("sha-256");
			this.hashAlgorithms.Add("sha384");
			this.hashAlgorithms.Add("sha-384");
			this.hashAlgorithms.Add("sha512");
			this.hashAlgorithms.Add("sha-512");
			this.keyedHashAlgorithms.Add("hmacsha1");
			this.keyedHashAlgorithms.Add("hmacsha256");
			this.keyedHashAlgorithms.Add("hmacsha384");
			this.keyedHashAlgorithms.Add("hmacsha512");
			this.randomGenerators.Add("rng");
			// AesProviderType is null when Type.GetType could not load the named type, so aes is
			// listed only when CreateSymmetric is able to instantiate it.
			bool flag = FipsCryptoProvider.AesProviderType != null;
			if (flag)
			{
				this.symmetricAlgorithms.Add("aes");
			}
			bool flag2 = ByteConstants.W();
			if (flag2)
			{
				// Requires an OS major version above 5 on a platform other than WinCE, on top of
				// ByteConstants.W(). The same test gates the CNG HMAC classes in CreateKeyedHash.
				bool flag3 = Environment.OSVersion.Version.Major > 5 && Environment.OSVersion.Platform != PlatformID.WinCE;
				if (flag3)
				{
					this.symmetricAlgorithms.Add("aes-gcm");
				}
			}
			// Copies the hash list once it is complete, then adds md5 and md5sha1, which appear
			// only in the extended list.
			this.extendedHashAlgorithms.AddRange(this.hashAlgorithms);
			this.extendedHashAlgorithms.Add("md5");
			this.extendedHashAlgorithms.Add("md5sha1");
		}

		public override string GetName()
		{
			return "/n software Default FIPS-Compliant Crypto Provider";
		}

		public override IList GetAsymmetricAlgorithms()
		{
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
			// Read on each call, so a change to ByteConstants.ekg takes effect without rebuilding
			// the provider. In the ekg case a fresh ArrayList is returned, so a caller's edits to
			// it do not reach the stored list.
			bool ekg = ByteConstants.ekg;
			IList result;
			if (!ekg)
			{
				result = this.symmetricAlgorithms;
			}
			else
			{
				ArrayList arrayList = new ArrayList(this.symmetricAlgorithms);
				arrayList.Add("3des");
				arrayList.Add("tripledes");
				result = arrayList;
			}
			return result;
		}

		public override AsymmetricAlgorithm CreateAsymmetric(string name)
		{
			string text = name.ToLower();
			bool flag = text.Equals("rsa");
			AsymmetricAlgorithm result;
			if (flag)
			{
				result = new RSACryptoServiceProvider();
			}
			else
			{
				bool flag2 = text.Equals("dsa");
				if (flag2)
				{
					result = new DSACryptoServiceProvider();
				}
				else
				{
					// Any lower-cased name ending in "ecdsa", not only "ecdsa" itself, plus the
					// exact name "ecdh", yields a CngEcdsaAlgorithm.
					bool flag3 = text.EndsWith("ecdsa", StringComparison.Ordinal) || text.Equals("ecdh");
					if (flag3)
					{
						result = new CngEcdsaAlgorithm();
					}
					else
					{
						throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
					}
				}
			}
			return result;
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
					// If the reflected type failed to load, this field is null and
					// Activator.CreateInstance throws its own exception instead of the
					// CryptographicException used below.
					result = (HashAlgorithm)Activator.CreateInstance(FipsCryptoProvider.Sha256ProviderType);
				}
				else
				{
					bool flag3 = text.Equals("sha384") || text.Equals("sha-384");
					if (flag3)
					{
						result = (HashAlgorithm)Activator.CreateInstance(FipsCryptoProvider.Sha384ProviderType);
					}
					else
					{
						bool flag4 = text.Equals("sha512") || text.Equals("sha-512");
						if (flag4)
						{
							result = (HashAlgorithm)Activator.CreateInstance(FipsCryptoProvider.Sha512ProviderType);
						}
						else
						{
							// md5 and md2 get a message naming FIPS compliance mode.
							// CreateExtendedHash intercepts md5 before it can reach this point.
							bool flag5 = text.Equals("md5") || text.Equals("md2");
							if (flag5)
							{
								throw new CryptographicException("Hash algorithm \"" + name + "\" is not supported in FIPS compliance mode.");
							}
							throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
						}
					}
				}
			}
			return result;
		}

		public override HashAlgorithm CreateExtendedHash(string name)
		{
			string text = name.ToLower();
			// md5 and md5sha1 are built directly here. Every other name goes through CreateHash,
			// so it is checked by the same rules as a plain hash.
			bool flag = text.Equals("md5");
			HashAlgorithm result;
			if (flag)
			{
				result = new Md5();
			}
			else
			{
				bool flag2 = text.Equals("md5sha1");
				if (flag2)
				{
					result = new Md5Sha1();
				}
				else
				{
					result = this.CreateHash(name);
				}
			}
			return result;
		}

		public override KeyedHashAlgorithm CreateKeyedHash(string name)
		{
			string text = name.ToLower();
			bool flag = text.Equals("hmacsha1");
			KeyedHashAlgorithm result;
			if (flag)
			{
				// HMACSHA1 is available with no platform checks. The SHA-2 HMACs come only from
				// the CNG classes below, and only when ByteConstants.W() is true and the OS check
				// passes; otherwise "hmacsha256" ends at the not-supported throw.
				result = new HMACSHA1();
			}
			else
			{
				bool flag2 = ByteConstants.W();
				if (flag2)
				{
					bool flag3 = Environment.OSVersion.Version.Major > 5 && Environment.OSVersion.Platform != PlatformID.WinCE;
					if (flag3)
					{
						bool flag4 = text.Equals("hmacsha256");
						if (flag4)
						{
							result = new CngHmacSha256();
							return result;
						}
						bool flag5 = text.Equals("hmacsha384");
						if (flag5)
						{
							result = new CngHmacSha384();
							return result;
						}
						bool flag6 = text.Equals("hmacsha512");
						if (flag6)
						{
							result = new CngHmacSha512();
							return result;
						}
					}
				}
				throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
			}
			return result;
		}

		public override RandomNumberGenerator CreateRandom(string name)
		{
			string text = name.ToLower();
			bool flag = text.Equals("rng");
			RandomNumberGenerator result;
			if (flag)
			{
				result = new RNGCryptoServiceProvider();
			}
			else
			{
				throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
			}
			return result;
		}

		public override SymmetricAlgorithm CreateSymmetric(string name)
		{
			string text = name.ToLower();
			// aes also needs AesProviderType to have loaded; without it, "aes" falls through every
			// test and throws.
			bool flag = text.Equals("aes") && FipsCryptoProvider.AesProviderType != null;
			SymmetricAlgorithm result;
			if (flag)
			{
				result = (SymmetricAlgorithm)Activator.CreateInstance(FipsCryptoProvider.AesProviderType);
			}
			else
			{
				// Triple DES is created only while ByteConstants.ekg is true, matching the extra
				// names GetSymmetricAlgorithms reports in that case.
				bool flag2 = (text.Equals("3des") || text.Equals("tripledes")) && ByteConstants.ekg;
				if (flag2)
				{
					result = new TripleDESCryptoServiceProvider();
				}
				else
				{
					// Tested with StringHelper.sj on the caller's original name and
					// ByteConstants.W() only, without the OS version check the constructor applies
					// before listing aes-gcm.
					bool flag3 = StringHelper.sj(name, "aes-gcm") && ByteConstants.W();
					if (flag3)
					{
						result = new AesGcmCipher();
					}
					else
					{
						throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Type.GetType returns null rather than throwing when the assembly-qualified type cannot
		/// be loaded. Each of these fields is resolved once, when the class is initialised.
		/// </summary>
		protected static readonly Type AesProviderType = Type.GetType("System.Security.Cryptography.AesCryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		protected static readonly Type Sha256ProviderType = Type.GetType("System.Security.Cryptography.SHA256CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		protected static readonly Type Sha384ProviderType = Type.GetType("System.Security.Cryptography.SHA384CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		protected static readonly Type Sha512ProviderType = Type.GetType("System.Security.Cryptography.SHA512CryptoServiceProvider, System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

		private ArrayList asymmetricAlgorithms = new ArrayList();

		private ArrayList hashAlgorithms = new ArrayList();

		private ArrayList extendedHashAlgorithms = new ArrayList();

		private ArrayList keyedHashAlgorithms = new ArrayList();

		private ArrayList randomGenerators = new ArrayList();

		private ArrayList symmetricAlgorithms = new ArrayList();
	}
}
