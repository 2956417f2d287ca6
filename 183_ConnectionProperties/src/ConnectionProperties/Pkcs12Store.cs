/*
 * Reads a PKCS#12 (PFX) store into certificate entries and key entries, then serves lookups, key
 * extraction and re-export. Load records the password, source and store type. ParsePfx then walks
 * the authenticated safe, decrypting encrypted parts through DecryptContent and passing each
 * safe-contents blob to ParseSafeContents. ParseSafeContents fills the inherited certificate list
 * hvb and the keyEntries list. Certificates are tied to keys by their local key id, which
 * FindKeyEntry compares with each key's Alias. The password field a and the keyAlgorithm field are
 * shared state: DecryptContent swaps the password for a moment, and the key methods set
 * keyAlgorithm for later reads.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class Pkcs12Store : CertificateStoreBase
	{
		/// <summary>
		/// OID of the algorithm in the most recently parsed private key. It is set by
		/// ExportPrivateKey, GetKeyAlgorithmId and GetPrivateKey, and GetPrivateKeyPem reads it
		/// after its ExportPrivateKey call.
		/// </summary>
		private string keyAlgorithm = "";

		/// <summary>
		/// KeyEntry objects in the order their bags appear in the file. FindKeyEntry and
		/// GetKeyAlgorithmId fall back to the first one.
		/// </summary>
		private ObjectList keyEntries = new ObjectList();

		/// <summary>
		/// When true, FindKeyEntry returns the first key entry if no alias matches exactly, so a
		/// store with one key answers to any alias.
		/// </summary>
		public bool MatchAnyAlias = false;

		protected internal Pkcs12Store()
		{
		}

		protected internal Pkcs12Store(bool matchAnyAlias)
		{
			this.MatchAnyAlias = matchAnyAlias;
		}

		public override void Load(int storeType, byte[] data, string password)
		{
			// The password, data and store type are recorded before any early return, so Encrypt
			// can later save to the same place with the same password even when nothing was read.
			this.a = password;
			hvd = StringUtil.T(data);
			hvc = storeType;
			// Store type 2 means the data names a file: Encrypt writes back to that name through
			// FileOutputSink, and here the bytes come from CertificateChainValidator2.gy. A null
			// or empty result leaves the store empty instead of failing.
			if (storeType == 2)
			{
				byte[] fileData = CertificateChainValidator2.gy(StringUtil.ny(data));
				if (fileData != null && fileData.Length != 0)
				{
					data = fileData;
				}
				else
				{
					return;
				}
			}
			else if (data.Length == 0)
			{
				// For other store types the data is the store itself, and an empty array also
				// loads nothing.
				return;
			}
			if (!StringUtil.GF(data))
			{
				data = StringUtil.c(1, data);
			}
			// Only PgpException is caught. Code 4001 is passed on unchanged, and every other parse
			// or decrypt failure is reported with the generic invalid-format-or-password message.
			try
			{
				ParsePfx(data);
			}
			catch (PgpException ex)
			{
				if (ex.w() == 4001)
				{
					throw ex;
				}
				throw new PgpException(ex, "Cannot open certificate store: Invalid format or the specified password is not correct.");
			}
		}

		private void ParsePfx(byte[] pfx)
		{
			Pkcs12Document document = new Pkcs12Document();
			document.E(pfx);
			lfp authenticatedSafe = new lfp();
			// The outer content's bytes (field l) are parsed as the authenticated safe only when
			// that content is AsnNull. Any other type leaves the safe empty, so no entries are
			// added.
			if ((document.idh.W.X is AsnNull))
			{
				authenticatedSafe.E(((AsnNull)(object)document.idh.W.X).l);
			}
			for (int i = 0; i < authenticatedSafe.U(); i++)
			{
				Pkcs7ContentInfo contentInfo = (Pkcs7ContentInfo)(object)authenticatedSafe.g(i);
				// Each ContentInfo in the safe is either AsnNull, whose bytes are parsed directly,
				// or CertBagHolder, whose bytes are first decrypted with the algorithm OID and
				// parameters stored beside them. Any other type is skipped.
				if ((contentInfo.W.X is AsnNull))
				{
					ParseSafeContents(((AsnNull)(object)contentInfo.W.X).l);
				}
				else if ((contentInfo.W.X is CertBagHolder))
				{
					CertBagHolder encryptedData = (CertBagHolder)(object)contentInfo.W.X;
					string algorithm = encryptedData.ief.l.n.o;
					Asn1Collection parameters = encryptedData.ief.l.c;
					byte[] decrypted = DecryptContent(encryptedData.ief.j.l, algorithm, parameters);
					ParseSafeContents(decrypted);
				}
			}
		}

		private void ParseSafeContents(byte[] contents)
		{
			SafeContentsBag safeContents = new SafeContentsBag();
			safeContents.E(contents);
			for (int i = 0; i < safeContents.U(); i++)
			{
				laB bag = (laB)(object)safeContents.g(i);
				if ((bag.a.X is lan))
				{
					lan certBag = (lan)(object)bag.a.X;
					// Only certificate bags of type 1.2.840.113549.1.9.22.1 (an X.509 certificate)
					// become entries; other certificate types are ignored.
					if (certBag.e.o.Equals("1.2.840.113549.1.9.22.1"))
					{
						CertNode certificate = new CertNode();
						certificate.E(((lav)(object)certBag.j.X).l);
						CertificateEntry entry = new CertificateEntry();
						// Attribute 1.2.840.113549.1.9.21 is the local key id and
						// 1.2.840.113549.1.9.20 the friendly name; a missing one leaves an empty
						// string. GetCertificates passes this local key id to ContainsKey to
						// report whether the certificate has a key.
						entry.LocalKeyId = GetBagAttribute(bag.e.W, "1.2.840.113549.1.9.21");
						entry.FriendlyName = GetBagAttribute(bag.e.W, "1.2.840.113549.1.9.20");
						entry.Certificate = certificate;
						hvb.Add((object)entry);
					}
				}
				else if ((bag.a.X is PrivateKeyInfo))
				{
					// A PrivateKeyInfo bag is stored as read, and its bytes go through
					// DecryptContent only when the key is asked for.
					KeyEntry keyEntry = new KeyEntry();
					keyEntry.Alias = GetBagAttribute(bag.e.W, "1.2.840.113549.1.9.21");
					keyEntry.FriendlyName = GetBagAttribute(bag.e.W, "1.2.840.113549.1.9.20");
					keyEntry.PrivateKeyBag = (PrivateKeyInfo)(object)bag.a.X;
					keyEntries.Add((object)keyEntry);
				}
				else if ((bag.a.X is ShroudedKeyBagInfo))
				{
					// A ShroudedKeyBagInfo bag is used later directly as a PrivateKeyStructure,
					// without any decryption step.
					KeyEntry keyEntry2 = new KeyEntry();
					keyEntry2.Alias = GetBagAttribute(bag.e.W, "1.2.840.113549.1.9.21");
					keyEntry2.FriendlyName = GetBagAttribute(bag.e.W, "1.2.840.113549.1.9.20");
					keyEntry2.ShroudedKeyBag = (ShroudedKeyBagInfo)(object)bag.a.X;
					keyEntries.Add((object)keyEntry2);
				}
			}
		}

		/// <summary>
		/// Returns the first value of the first attribute with the given OID whose ASN.1 tag fits
		/// it. The local key id must be an OCTET STRING (tag 4) and is turned into a string by
		/// StringUtil.a. The friendly name must be a BMPString (tag 30) and is decoded as UTF-16BE.
		/// An attribute with the right OID but another tag is passed over and the search continues;
		/// with no usable match the result is empty.
		/// </summary>
		private string GetBagAttribute(ObjectList attributes, string oid)
		{
			for (int i = 0; i < attributes.Count; i++)
			{
				laO attribute = (laO)attributes[i];
				if (attribute.B.o.Equals(oid))
				{
					Asn1Collection value = attribute.R.g(0);
					byte[] content = value.l;
					if (oid.Equals("1.2.840.113549.1.9.21") && value.X == 4)
					{
						return string.Concat(StringUtil.a(content, 0, content.Length));
					}
					if (oid.Equals("1.2.840.113549.1.9.20") && value.X == 30)
					{
						string text = StringUtil.Dn(content, "UTF-16BE");
						// Trailing NUL characters are trimmed, so a BMPString holding "Key"
						// followed by one terminator returns "Key".
						while (text.Length > 0 && text[text.Length - 1] == '\0')
						{
							text = StringUtil.wt(text, 0, text.Length - 1);
						}
						return text;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Every entry is tested and later matches overwrite earlier ones, so the last matching
		/// entry wins, and "*" returns the last entry. The alias test is an ordinal substring
		/// search of the Oj form of the alias within the Oj form of P of the certificate.
		/// </summary>
		public override string FindCertificateAlias(string alias, byte[] thumbprint)
		{
			CertificateEntry match = null;
			for (int i = 0; i < hvb.Count; i++)
			{
				CertificateEntry candidate = (CertificateEntry)hvb[i];
				if (alias.Equals("*"))
				{
					match = candidate;
				}
				else if (CertificateChainValidator2.Oj(CertificateStoreBase.P(candidate.Certificate)).IndexOf(CertificateChainValidator2.Oj(alias), System.StringComparison.Ordinal) > -1)
				{
					match = candidate;
				}
				if (StringUtil.H(thumbprint, R(candidate.Certificate)))
				{
					match = candidate;
				}
			}
			// Nothing matched when match stays null, and null is returned.
			return match == null ? null : CertificateStoreBase.K(match.Certificate);
		}

		private byte[] DecryptContent(byte[] encrypted, string algorithm, Asn1Collection parameters)
		{
			byte[] result = null;
			System.Exception failure = null;
			try
			{
				result = DecryptWithAlgorithm(encrypted, algorithm, parameters);
			}
			catch (System.Exception ex)
			{
				if (!this.a.Equals("") && !this.a.Equals("\0"))
				{
					throw;
				}
				failure = ex;
			}
			// A non-empty password is used as given. With an empty or NUL password, the other of
			// the two is tried when the first attempt throws or its result does not parse as ASN.1.
			if ((!this.a.Equals("") && !this.a.Equals("\0")) || (failure == null && Asn1Stream.Kp(result)))
			{
				return result;
			}
			// Example: with password "" the first call throws, so this.a becomes "\0" and the call
			// is repeated. If that returns bytes that Kp accepts, the first failure is dropped and
			// those bytes are returned. If the retry also fails, the first exception is rethrown;
			// if instead the first call returned bytes that Kp rejected, those bytes are returned
			// as they are.
			string password = this.a;
			try
			{
				this.a = (this.a.Equals("") ? "\0" : "");
				byte[] retry = DecryptWithAlgorithm(encrypted, algorithm, parameters);
				if (Asn1Stream.Kp(retry))
				{
					result = retry;
					failure = null;
				}
			}
			catch (System.Exception)
			{
			}
			finally
			{
				// Restored in finally so later decryptions and Encrypt see the password given to
				// Load, even when the retry throws.
				this.a = password;
			}
			if (failure != null)
			{
				throw failure;
			}
			return result;
		}

		private byte[] DecryptWithAlgorithm(byte[] encrypted, string algorithm, Asn1Collection parameters)
		{
			// PBES2: the parameters hold a key-derivation part (salt, iteration count, hash
			// identifier) followed by the encryption scheme (cipher identifier and IV).
			if (algorithm.Equals("1.2.840.113549.1.5.13"))
			{
				Asn1Stream parameterStream = new Asn1Stream(parameters.l);
				Asn1Stream kdfParameters = parameterStream.H(0).H(1);
				byte[] salt = kdfParameters.x();
				int iterations = kdfParameters.v();
				// When cM returns 2, one more integer sits before the hash identifier. It is read
				// and discarded so the next read reaches the identifier.
				if (kdfParameters.cM() == 2)
				{
					kdfParameters.v();
				}
				string hashAlgorithm = kdfParameters.D().Z();
				Asn1Stream encryptionScheme = parameterStream.H(1);
				string encryptionAlgorithm = encryptionScheme.Z();
				byte[] iv = encryptionScheme.x();
				// Only HMAC-SHA256 is accepted as the derivation hash, and only AES-256-CBC,
				// AES-128-CBC and DES-EDE3-CBC as ciphers. Anything else throws error 271 naming
				// the OID.
				if (hashAlgorithm.Equals("1.2.840.113549.2.9"))
				{
					hashAlgorithm = "hmacsha256";
				}
				else
				{
					throw new PgpException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + hashAlgorithm);
				}
				if (encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
				{
					encryptionAlgorithm = "AES-256-CBC";
				}
				else if (encryptionAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
				{
					encryptionAlgorithm = "AES-128-CBC";
				}
				else if (encryptionAlgorithm.Equals("1.2.840.113549.3.7"))
				{
					encryptionAlgorithm = "DES-EDE3-CBC";
				}
				else
				{
					throw new PgpException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + encryptionAlgorithm);
				}
				return CertificateChainValidator2.DecryptWithPassword(encrypted, this.a, encryptionAlgorithm, salt, false, hashAlgorithm, iterations, iv);
			}
			// PKCS#12 password-based schemes: .1 and .2 use RC4, .3 and .4 triple DES, and .5 and
			// .6 RC2, with the key sizes set below. An OID outside this list keeps keyBits at 0.
			int keyBits = 0;
			if (algorithm.Equals("1.2.840.113549.1.12.1.1"))
			{
				keyBits = 128;
			}
			else if (algorithm.Equals("1.2.840.113549.1.12.1.2"))
			{
				keyBits = 40;
			}
			else if (algorithm.Equals("1.2.840.113549.1.12.1.3"))
			{
				keyBits = 192;
			}
			else if (algorithm.Equals("1.2.840.113549.1.12.1.4"))
			{
				keyBits = 128;
			}
			else if (algorithm.Equals("1.2.840.113549.1.12.1.5"))
			{
				keyBits = 128;
			}
			else if (algorithm.Equals("1.2.840.113549.1.12.1.6"))
			{
				keyBits = 40;
			}
			byte[] pbeParameters = parameters.R();
			laE pbeParams = new laE();
			pbeParams.E(pbeParameters);
			Pkcs12KeyDerivator derivator = new Pkcs12KeyDerivator();
			derivator.a(pbeParams.R.l);
			derivator.N("SHA1");
			derivator.M(this.a);
			try
			{
				// Key length in bytes is keyBits >> 3: 128 bits gives 16, 192 gives 24 and 40
				// gives 5. The IV is always 8 bytes.
				byte[] key = derivator.j(pbeParams.a.o, keyBits >> 3);
				byte[] initVector = derivator.x(pbeParams.a.o, 8);
				CipherEngine engine = new CipherEngine();
				string cipherName = "";
				// An unlisted algorithm returns an empty array rather than throwing.
				if (!algorithm.Equals("1.2.840.113549.1.12.1.1") && !algorithm.Equals("1.2.840.113549.1.12.1.2"))
				{
					if (algorithm.Equals("1.2.840.113549.1.12.1.3") || algorithm.Equals("1.2.840.113549.1.12.1.4"))
					{
						cipherName = "tripledes";
					}
					else if (algorithm.Equals("1.2.840.113549.1.12.1.5") || algorithm.Equals("1.2.840.113549.1.12.1.6"))
					{
						cipherName = "rc2";
					}
					else
					{
						return ConfigurableBase.EmptyBytes;
					}
				}
				else
				{
					cipherName = "rc4";
				}
				engine.L(cipherName, key, initVector, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
				return engine.s(encrypted, 0, encrypted.Length, true);
			}
			catch (System.Exception ex)
			{
				// Error 4001 passes through unchanged. Any other failure in derivation or
				// decryption is reported as error 271, a wrong password.
				if (ex is PgpException && ((PgpException)(object)ex).w() == 4001)
				{
					throw (PgpException)(object)ex;
				}
				throw new PgpException(ex, 271, "Cannot open certificate store: The specified password is not correct.");
			}
		}

		public override void SetKeyFormat(string format)
		{
			throw new PgpException(702, "Not implemented.");
		}

		/// <summary>
		/// An exact, case-sensitive match on Alias comes first. If none matches and MatchAnyAlias
		/// is set, the first key entry is used; otherwise the result is null, which the key methods
		/// turn into error 289 or false.
		/// </summary>
		private KeyEntry FindKeyEntry(string alias)
		{
			for (int i = 0; i < keyEntries.Count; i++)
			{
				KeyEntry entry = (KeyEntry)keyEntries[i];
				if (entry.Alias.Equals(alias))
				{
					return entry;
				}
			}
			if (MatchAnyAlias && keyEntries.Count > 0)
			{
				return (KeyEntry)keyEntries[0];
			}
			return null;
		}

		/// <summary>
		/// ExportPrivateKey must run first because it sets keyAlgorithm, which decides the output.
		/// RSA, DSA, EC, Ed25519 and Ed448 keys come back armoured as "PRIVATE KEY"; any other
		/// algorithm gives an empty string. Every exception, including a decryption failure,
		/// becomes error 289.
		/// </summary>
		public override string GetPrivateKeyPem(string alias)
		{
			KeyEntry entry = this.FindKeyEntry(alias);
			if (entry == null)
			{
				throw new PgpException(289, "Unable to parse private key");
			}
			try
			{
				byte[] data = ExportPrivateKey(entry.PrivateKeyBag);
				return (keyAlgorithm.Equals("1.2.840.113549.1.1.1") || keyAlgorithm.Equals("1.2.840.10040.4.1") || keyAlgorithm.Equals("1.2.840.10045.2.1") || keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113")) ? StringUtil.nR(StringUtil.Q(data, "PRIVATE KEY")) : "";
			}
			catch (System.Exception)
			{
				throw new PgpException(289, "Unable to parse private key");
			}
		}

		/// <summary>
		/// Decrypts the entry's key bag and re-encodes it as a fresh structure holding only
		/// version, algorithm identifier and key bytes, so no other field of the parsed structure
		/// is carried over. For RSA only the algorithm OID is set, while DSA and EC copy the whole
		/// identifier with its parameters. An unrecognised algorithm returns null, and a null
		/// keyBag means E is given null.
		/// </summary>
		private byte[] ExportPrivateKey(PrivateKeyInfo keyBag)
		{
			byte[] decrypted = null;
			if (keyBag != null)
			{
				string algorithm = keyBag.a.n.o;
				Asn1Collection parameters = keyBag.a.c;
				decrypted = DecryptContent(keyBag.B.l, algorithm, parameters);
			}
			PrivateKeyStructure privateKey = new PrivateKeyStructure();
			privateKey.E(decrypted);
			keyAlgorithm = privateKey.M.n.o;
			if (keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
			{
				byte[] keyData = StringUtil.T(privateKey.n.l);
				privateKey = new PrivateKeyStructure();
				privateKey.B.o = 0;
				privateKey.M.n.o = keyAlgorithm;
				privateKey.n.l = keyData;
				return StringUtil.T(privateKey.R());
			}
			if (keyAlgorithm.Equals("1.2.840.10040.4.1"))
			{
				byte[] keyData = StringUtil.T(privateKey.n.l);
				PrivateKeyStructure rebuilt = new PrivateKeyStructure();
				rebuilt.B.o = 0;
				rebuilt.M = privateKey.M;
				rebuilt.n.l = keyData;
				return StringUtil.T(rebuilt.R());
			}
			if (keyAlgorithm.Equals("1.2.840.10045.2.1"))
			{
				byte[] keyData = StringUtil.T(privateKey.n.l);
				PrivateKeyStructure rebuilt = new PrivateKeyStructure();
				rebuilt.B.o = 0;
				rebuilt.M = privateKey.M;
				rebuilt.n.l = keyData;
				return StringUtil.T(rebuilt.R());
			}
			if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))
			{
				byte[] keyData = StringUtil.T(privateKey.n.l);
				PrivateKeyStructure rebuilt = new PrivateKeyStructure();
				rebuilt.B.o = 1;
				rebuilt.M = privateKey.M;
				rebuilt.n.l = keyData;
				// When the parsed key has no public key, one is derived from the private key bytes
				// through EcKey, wrapped as element [1], stored on the parsed structure and then
				// copied into the rebuilt one.
				if (privateKey.idm == null || privateKey.idm.Length == 0)
				{
					EcKey ecKey = new EcKey();
					ecKey.SetCurveOid(privateKey.M.n.o);
					Asn1Stream keyStream = new Asn1Stream(keyData);
					ecKey.EncodedPrivateKey = keyStream.x();
					ecKey.DerivePublicKey();
					Asn1Stream publicKeyStream = new Asn1Stream();
					// Tag 129 is context tag [1], which holds the public key. Its BIT STRING
					// content starts with the unused-bits byte.
					byte[] publicBits = new byte[ecKey.EncodedPublicKey.Length + 1];
					Array.Copy(ecKey.EncodedPublicKey, 0, publicBits, 1, ecKey.EncodedPublicKey.Length);
					publicKeyStream.y(publicBits, 129);
					privateKey.idm = publicKeyStream.ce();
				}
				rebuilt.idm = privateKey.idm;
				return StringUtil.T(rebuilt.R());
			}
			return null;
		}

		public override bool ContainsKey(string alias)
		{
			KeyEntry entry = this.FindKeyEntry(alias);
			return entry != null;
		}

		public override string GetFriendlyName(string alias)
		{
			KeyEntry entry = this.FindKeyEntry(alias);
			return (entry != null) ? entry.FriendlyName : "";
		}

		/// <summary>
		/// Looks only at the first key entry and maps its algorithm to 1 for RSA, 2 for DSA, 3 for
		/// EC, or 4 for Ed25519 and Ed448. With no key entries or another algorithm it returns -1.
		/// A PrivateKeyBag is decrypted first, so a wrong password throws here; a ShroudedKeyBag is
		/// read directly.
		/// </summary>
		public override int GetKeyAlgorithmId()
		{
			if (keyEntries.Count > 0)
			{
				PrivateKeyInfo keyBag = ((KeyEntry)keyEntries[0]).PrivateKeyBag;
				byte[] decrypted = null;
				PrivateKeyStructure privateKey = ((KeyEntry)keyEntries[0]).ShroudedKeyBag;
				if (keyBag != null)
				{
					string algorithm = keyBag.a.n.o;
					Asn1Collection parameters = keyBag.a.c;
					decrypted = DecryptContent(keyBag.B.l, algorithm, parameters);
					privateKey = new PrivateKeyStructure();
					privateKey.E(decrypted);
				}
				keyAlgorithm = privateKey.M.n.o;
				if (keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
				{
					return 1;
				}
				if (keyAlgorithm.Equals("1.2.840.10040.4.1"))
				{
					return 2;
				}
				if (keyAlgorithm.Equals("1.2.840.10045.2.1"))
				{
					return 3;
				}
				if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))
				{
					return 4;
				}
			}
			return -1;
		}

		/// <summary>
		/// Finds the key entry, gets its private key structure and builds a key object for its
		/// algorithm. RSA and DSA keys are built from their integer parts. EC and EdDSA keys are
		/// passed as bytes to LoadKeyOfType with type 3 or 4, the same codes GetKeyAlgorithmId
		/// returns. An unknown algorithm returns null, and any exception becomes error 289.
		/// </summary>
		public override rng GetPrivateKey(string alias)
		{
			KeyEntry entry = this.FindKeyEntry(alias);
			if (entry == null)
			{
				throw new PgpException(289, "Unable to parse private key");
			}
			try
			{
				byte[] decrypted = null;
				PrivateKeyStructure privateKey = null;
				if (entry.PrivateKeyBag != null)
				{
					string algorithm = entry.PrivateKeyBag.a.n.o;
					Asn1Collection parameters = entry.PrivateKeyBag.a.c;
					decrypted = DecryptContent(entry.PrivateKeyBag.B.l, algorithm, parameters);
				}
				else if (entry.ShroudedKeyBag != null)
				{
					privateKey = entry.ShroudedKeyBag;
					// A ShroudedKeyBag is re-encoded so that decrypted also holds bytes, because
					// the EC and EdDSA paths read bytes rather than the parsed structure.
					decrypted = privateKey.R();
				}
				if (privateKey == null)
				{
					privateKey = new PrivateKeyStructure();
					privateKey.E(decrypted);
				}
				keyAlgorithm = privateKey.M.n.o;
				if (keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
				{
					RsaPrivateKeyAsn rsaKey = new RsaPrivateKeyAsn();
					rsaKey.E(privateKey.n.l);
					// Components are read in the order modulus, public and private exponents, both
					// primes, both CRT exponents and the coefficient, which is the order the rnk
					// constructor takes.
					BigNumber modulus = new BigNumber(1, rsaKey.j.l);
					BigNumber publicExponent = new BigNumber(1, rsaKey.s.l);
					BigNumber privateExponent = new BigNumber(1, rsaKey.f.l);
					BigNumber prime1 = new BigNumber(1, rsaKey.h.l);
					BigNumber prime2 = new BigNumber(1, rsaKey.E.l);
					BigNumber exponent1 = new BigNumber(1, rsaKey.g.l);
					BigNumber exponent2 = new BigNumber(1, rsaKey.w.l);
					BigNumber coefficient = new BigNumber(1, rsaKey.N.l);
					rnm keySpec = new rnk(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
					rnE factory = CertificateChainValidator2.Of("RSA");
					return factory.BX(keySpec);
				}
				if (keyAlgorithm.Equals("1.2.840.10040.4.1"))
				{
					// DSA domain values p, q and g come from the algorithm identifier's
					// parameters, and the private value comes from the key octets.
					DsaParametersAsn dsaParameters = new DsaParametersAsn();
					dsaParameters.E(privateKey.M.c.R());
					DsaPrivateKeyAsn dsaKey = new DsaPrivateKeyAsn();
					dsaKey.E(privateKey.n.l);
					BigNumber privateValue = new BigNumber(1, dsaKey.l);
					BigNumber prime = new BigNumber(1, dsaParameters.B.l);
					BigNumber subprime = new BigNumber(1, dsaParameters.f.l);
					BigNumber generator = new BigNumber(1, dsaParameters.a.l);
					rnm keySpec = new rnd(privateValue, prime, subprime, generator);
					rnE factory = CertificateChainValidator2.Of("DSA");
					return factory.BX(keySpec);
				}
				if (keyAlgorithm.Equals("1.2.840.10045.2.1"))
				{
					KeyDecodeResult ecResult = new KeyDecodeResult();
					CertificateChainValidator2.LoadKeyOfType(ecResult, 3, decrypted);
					return CertificateChainValidator2.rC(ecResult, this.hva).g();
				}
				if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))
				{
					KeyDecodeResult edResult = new KeyDecodeResult();
					CertificateChainValidator2.LoadKeyOfType(edResult, 4, decrypted);
					return CertificateChainValidator2.rC(edResult, this.hva).g();
				}
				return null;
			}
			catch (System.Exception)
			{
				throw new PgpException(289, "Unable to parse private key");
			}
		}

		/// <summary>
		/// Passes each certificate to the collector in its "CERTIFICATE" PEM form, with further
		/// certificate fields. It also reports whether FindKeyEntry finds a key for the entry's
		/// local key id, which is any key when MatchAnyAlias is set.
		/// </summary>
		public override void GetCertificates(llk collector)
		{
			for (int i = 0; i < hvb.Count; i++)
			{
				CertNode certificate = ((CertificateEntry)hvb[i]).Certificate;
				collector.E(StringUtil.Q(R(certificate), "CERTIFICATE"), CertificateStoreBase.P(certificate), L(certificate), j(certificate), ContainsKey(((CertificateEntry)hvb[i]).LocalKeyId));
			}
		}

		/// <summary>
		/// Unlike FindCertificateAlias, this first reorders hvb in place through OrderChain and
		/// matches the alias as a plain case-sensitive substring of P, without Oj. As there, the
		/// last matching entry wins.
		/// </summary>
		public override KeyFingerprint FindCertificateEntry(string alias, byte[] thumbprint)
		{
			CertificateEntry match = null;
			CertificateChainValidator2.OrderChain(hvb);
			for (int i = 0; i < hvb.Count; i++)
			{
				CertificateEntry candidate = (CertificateEntry)hvb[i];
				if (alias.Equals("*"))
				{
					match = candidate;
				}
				else if (CertificateStoreBase.P(candidate.Certificate).IndexOf(alias, System.StringComparison.Ordinal) > -1)
				{
					match = candidate;
				}
				if (StringUtil.H(thumbprint, R(candidate.Certificate)))
				{
					match = candidate;
				}
			}
			return (match == null) ? null : Z(match.Certificate);
		}

		/// <summary>
		/// Builds the encoded store with the password from Load. For store type 2 it writes the
		/// result to the file named at load time; otherwise it replaces the held store bytes. Any
		/// failure becomes error 291.
		/// </summary>
		public override void Encrypt(string name, int mode, int first, int second, Certificate certificate, ConnectionOptions options, ObjectList certificates, string label, int flags, string extra1, string extra2)
		{
			try
			{
				byte[] encoded = CertificateChainValidator2.M(name, mode, a, first, second, certificate, options, certificates, flags, extra1, extra2);
				if (hvc == 2)
				{
					FileOutputSink writer = new FileOutputSink(StringUtil.ny(hvd));
					writer.Vm(encoded);
					writer.Yml();
				}
				else
				{
					hvd = StringUtil.T(encoded);
				}
			}
			catch (System.Exception ex)
			{
				throw new PgpException(291, PgpException.c(ex));
			}
		}
	}
}
