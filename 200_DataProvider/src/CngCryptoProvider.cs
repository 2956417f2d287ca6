/*
 * Provides a small set of algorithms: the constructor fills the name lists, the Get methods return
 * those lists, and each Create method turns a name into a new algorithm object or throws
 * CryptographicException. Only AES, AES-GCM (when ByteConstants.W() is true), ECDSA/ECDH and RSA
 * can be created. Every hash, extended hash, keyed hash and random generator request throws.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace DataProvider
{
	internal sealed class CngCryptoProvider : CryptoProvider
	{
		public CngCryptoProvider()
		{
			// Only the asymmetric and symmetric lists are filled. The hash, extended hash, keyed
			// hash and random lists stay empty, which matches the factories below that throw for
			// every name in those families.
			this.symmetricAlgorithms.Add("aes");
			this.asymmetricAlgorithms.Add("ecdsa");
			this.asymmetricAlgorithms.Add("ecdh");
			this.asymmetricAlgorithms.Add("rsa");
		}

		public override IList GetAsymmetricAlgorithms()
		{
			// Returns the field itself, not a copy, so anything a caller adds or removes stays in
			// place for later calls; the other list getters work the same way.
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
			return "/n software Default CNG Crypto Provider";
		}

		public override AsymmetricAlgorithm CreateAsymmetric(string name)
		{
			string text = name.ToLower();
			// Matching uses the lower-cased name, so "ECDH" and "ecdsa" both yield a
			// CngEcdsaAlgorithm, and "RSA" yields a CngRsaKey.
			bool flag = text.Equals("ecdsa") || text.Equals("ecdh");
			AsymmetricAlgorithm result;
			if (flag)
			{
				result = new CngEcdsaAlgorithm();
			}
			else
			{
				bool flag2 = text.Equals("rsa");
				if (flag2)
				{
					result = new CngRsaKey();
				}
				else
				{
					throw new CryptographicException("Could not create asymmetric algorithm: \"" + name + "\" not supported.");
				}
			}
			return result;
		}

		public override RandomNumberGenerator CreateRandom(string name)
		{
			throw new CryptographicException("Could not create random number generator: \"" + name + "\" not supported.");
		}

		public override SymmetricAlgorithm CreateSymmetric(string name)
		{
			string text = name.ToLower();
			bool flag = text.Equals("aes");
			SymmetricAlgorithm result;
			if (flag)
			{
				result = new AesCipher();
			}
			else
			{
				// Unlike the aes test, this one passes the caller's original name to
				// StringHelper.sj and also needs ByteConstants.W() to be true; otherwise the name
				// ends at the throw below.
				bool flag2 = StringHelper.sj(name, "aes-gcm") && ByteConstants.W();
				if (flag2)
				{
					result = new AesGcmCipher();
				}
				else
				{
					throw new CryptographicException("Could not create symmetric algorithm: \"" + name + "\" not supported.");
				}
			}
			return result;
		}

		public override HashAlgorithm CreateExtendedHash(string name)
		{
			return this.CreateHash(name);
		}

		public override HashAlgorithm CreateHash(string name)
		{
			throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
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
	}
}
