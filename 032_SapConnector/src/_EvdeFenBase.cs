/*
 * Loads certificate stores from PKCS#7 and PKCS#12 data and answers lookups against them, with a
 * growable byte buffer used for file reading and marker searches. Each store's Load turns the
 * input, or the file it names, into raw bytes and parses them into CertificateEntry objects in the
 * inherited certificates list; the PKCS#12 store also keeps PrivateKeyEntry objects in
 * privateKeys. Entries from both lists are linked by equal LocalKeyId strings. The PKCS#12 store
 * keeps the Load password in the inherited comment field, and every later decryption (content, key
 * type, key export, key pair) derives its keys from it, so Load must run first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SapConnector
{
	/// <summary>
	/// Read-only store built from a PKCS#7 SignedData blob: it holds certificates only and no
	/// private keys.
	/// </summary>
	internal sealed class Pkcs7Store : CertificateStore2, ICertificateStore
	{
		protected internal Pkcs7Store()
		{
		}

		/// <summary>
		/// Format 11 means the bytes hold a file path as text; the file is read whole and replaces
		/// the bytes. A missing file throws 303 and a read failure throws 305. Input that starts
		/// with the PEM begin marker is unwrapped to DER before parsing; anything else is parsed as
		/// DER directly.
		/// </summary>
		public override void Load(int bytesFormat, byte[] bytes, string password)
		{
			LengthParser file;

			if (bytesFormat == 11)
			{
				file = new LengthParser(CertificateEncoder.ToText(bytes));
				if (!file.Exists()) throw new RfcException2(303, "Could not open file (" + file.GetPath() + ").");

				ByteBuffer buffer = new ByteBuffer();
				// Reads the file in chunks of up to 64 KiB, and the ByteBuffer grows to hold the
				// whole file.
				byte[] buf = new byte[65536];
				int cc = 0;

				try
				{
					FileSource reader = new FileSource(file);
					while ((cc = reader.Read(buf)) > 0) buffer.AppendRange(buf, 0, cc);
					reader.Close();
				}
				catch (Exception)
				{
					throw new RfcException2(305, "Could not read file (" + file.GetPath() + ").");
				}

				bytes = buffer.ToArray();
			}

			byte[] beginString = CertificateEncoder.ToBytes("-----BEGIN PKCS7-----");
			byte[] endString = CertificateEncoder.ToBytes("-----END PKCS7-----");

			// RangeEquals returns false when the input is shorter than the marker, so short input
			// falls through to DER parsing instead of failing here.
			if (ByteBuffer.RangeEquals(beginString, 0, bytes, 0, beginString.Length))
			{
				int bigend;

				// Skips CR and LF bytes after the begin marker. For "-----BEGIN
				// PKCS7-----\r\nAAAA\r\n-----END PKCS7-----" the marker is 21 bytes, so bigend
				// moves from 21 to 23, the first 'A'.
				bigend = beginString.Length;
				while (bigend < bytes.Length && (bytes[bigend] == 13 || bytes[bigend] == 10)) bigend++;

				// Uses the last end marker in the input, so any bytes that follow it are ignored.
				int iEnd = ByteBuffer.LastIndexOf(bytes, endString);
				if (iEnd < 0) throw new RfcException2(0, "Can note find '-----END PKCS7-----' in the P7B file.");

				// Steps back from the end marker over CR and LF bytes. In the example the marker
				// starts at 29, iEnd starts at 28 and stops at 26, so CopyRange takes 26 - 23 + 1
				// = 4 bytes, "AAAA", for Base64 decoding.
				iEnd--;
				while (iEnd >= 0 && (bytes[iEnd] == 13 || bytes[iEnd] == 10)) iEnd--;

				bytes = CertificateEncoder.DecodeBase64(CertificateEncoder.CopyRange(bytes, bigend, iEnd - bigend + 1));
			}

			ParseSignedData(bytes);
		}

		/// <summary>
		/// Fails with 271 unless the outer ContentInfo carries SignedData. Each embedded
		/// certificate becomes an entry whose LocalKeyId is its subject name, because a PKCS#7 blob
		/// carries no key ids.
		/// </summary>
		private void ParseSignedData(byte[] pkcs7)
		{
			ContentInfo contentInfo = new ContentInfo();
			contentInfo.Decode(pkcs7);

			if (!(contentInfo.Content.Value is SignedData)) throw new RfcException2(271, "Blob is not a correct PKCS7 structure.");
			SignedData signedData = (SignedData)contentInfo.Content.Value;

			for (int i = 0; i < signedData.Certificates.Size(); i++)
			{
				CertificateEntry it = new CertificateEntry();
				it.Certificate = (CertificateParser)signedData.Certificates.ItemAt(i);
				it.LocalKeyId = CertificateStore2.GetSubjectName(it.Certificate);
				certificates.Add(it);
			}
		}

		/// <summary>
		/// Scans every entry, and later hits can replace earlier ones. "*" selects the last entry.
		/// A case-insensitive exact subject match always replaces the current match. A substring
		/// match counts only while nothing has matched yet. Otherwise thumb is compared with the
		/// certificate's raw bytes. Example: subjects "alpha" then "Al" with name "al" first match
		/// "alpha" by substring, then "Al" by exact match. No match throws 272.
		/// </summary>
		public override CertificateInfo FindCertificate(string name, byte[] thumb)
		{
			CertificateEntry match = null;

			for (int i = 0; i < certificates.Count(); i++)
			{
				CertificateEntry it = (CertificateEntry)certificates.Get(i);
				string cn = CertificateStore2.GetSubjectName(it.Certificate);
				if (name.Equals("*"))
				{
					match = it;
					continue;
				}
				else if (CertificateEncoder.EqualsIgnoreCase(cn, name))
				{
					match = it;
					continue;
				}
				else if (match == null && cn.ToLower().IndexOf(name.ToLower()) > -1)
				{
					match = it;
					continue;
				}
				if (CertificateEncoder.BytesEqual(thumb, GetRawData(it.Certificate)))
				{
					match = it;
					continue;
				}
			}

			CertificateInfo info = new CertificateInfo();

			if (match != null)
			{
				// Also stores the subject in the inherited subjectName field, and the encoded info
				// in encodedResult, so later calls on the store can read the last lookup's result.
				subjectName = CertificateStore2.GetSubjectName(match.Certificate);
				byte[] hash = GetRawData(match.Certificate);
				info.SetRawData(hash);

				info.SetNotBefore(GetNotBefore(match.Certificate));
				info.SetNotAfter(this.GetNotAfter(match.Certificate));
				info.SetExtensions(this.GetExtensions(match.Certificate));
				info.SetIssuer(base.GetIssuerName(match.Certificate));
				info.SetLocalKeyId(match.LocalKeyId);
				info.SetKeyAlgorithm(GetKeyAlgorithmName(match.Certificate));
				info.SetKeySize(this.GetKeySize(match.Certificate));
				info.SetSerialNumber(GetSerialNumber(match.Certificate));
				info.SetSignatureAlgorithm(GetSignatureAlgorithm(match.Certificate));
				info.SetSubject(subjectName);
				// All three fingerprints are computed over the certificate's raw bytes held in
				// hash.
				info.SetMd5Fingerprint(CertificateUtil.ComputeHashHex("MD5", hash));
				info.SetSha1Fingerprint(CertificateUtil.ComputeHashHex("SHA1", hash));
				info.SetSha256Fingerprint(CertificateUtil.ComputeHashHex("SHA256", hash));
				info.SetVersion(this.GetVersion(match.Certificate));
				info.SetFriendlyName(match.FriendlyName);
			}
			else
			{
				throw new RfcException2(272, "Cannot find specified certificate.");
			}

			this.encodedResult = info.Encode();
			return info; 
		}
	}

	/// <summary>
	/// One certificate from a store. For PKCS#12 it carries the bag's localKeyId and friendlyName
	/// attributes; for PKCS#7 LocalKeyId is the subject name and FriendlyName stays empty.
	/// </summary>
	internal sealed class CertificateEntry
	{
		internal string LocalKeyId = "";
		internal string FriendlyName = "";
		internal CertificateParser Certificate = null;
		internal bool HasPrivateKey = false;

		public CertificateEntry()
		{
		}
	}

	/// <summary>
	/// Store built from a password-protected PKCS#12 blob. Certificates and encrypted key bags are
	/// kept apart and tied together by LocalKeyId.
	/// </summary>
	internal sealed class Pkcs12Store : CertificateStore2
	{
		/// <summary>
		/// Algorithm id of the most recently decrypted key; DecryptPrivateKey, GetKeyType and
		/// GetKeyPair each overwrite it, and ExportPrivateKeyPem reads it right after its own
		/// decryption.
		/// </summary>
		private string keyAlgorithm = "";
		private ObjectList privateKeys = new ObjectList();

		protected internal Pkcs12Store()
		{
		}

		/// <summary>
		/// Keeps the password, a copy of the input and the format for later decryption and for
		/// ExportStore. Unlike the PKCS#7 store, a missing file or empty input returns quietly and
		/// leaves the store empty. Parse and decryption errors are rethrown with a message about
		/// format or password.
		/// </summary>
		public override void Load(int bytesFormat, byte[] bytes, string password)
		{
			this.comment = password;
			// With format 2 this copy is the file path text, which ExportStore later writes back
			// to.
			this.publicBlob = CertificateEncoder.CopyBytes(bytes);
			this.keyFormat = bytesFormat;

			LengthParser file;
			ByteBuffer buffer;
			byte[] buf;
			int cc;
			FileSource reader;

			if (bytesFormat == 2)
			{
				file = new LengthParser(CertificateEncoder.ToText(bytes));
				if (!file.Exists()) return;

				buffer = new ByteBuffer();
				buf = new byte[65536];
				cc = 0;

				try
				{
					reader = new FileSource(file);
					while ((cc = reader.Read(buf)) > 0) buffer.AppendRange(buf, 0, cc);
					reader.Close();
				}
				catch (Exception)
				{
					throw new RfcException2(305, "Could not read file (" + file.GetPath() + ").");
				}

				bytes = buffer.ToArray();
			}
			else
			{
				if (bytes.Length == 0) return;
			}

			try
			{
				ParsePfx(bytes);
			}
			catch (RfcException2 ex)
			{
				throw new RfcException2(ex, "Cannot open cerificate store: Invalid format or the specified password is not correct.");
			}
		}

		private void ParsePfx(byte[] pkcs12)
		{
			Pfx pfx = new Pfx();
			pfx.Decode(pkcs12);

			SafeContentsList contents = new SafeContentsList();

			// The outer data is read only when it is plain; for any other outer content type,
			// contents stays empty and the store loads nothing without error.
			if (pfx.AuthSafe.Content.Value is PlainSafeContents) contents.Decode(((PlainSafeContents)pfx.AuthSafe.Content.Value).Bytes);
			for (int i = 0; i < contents.Size(); i++)
			{
				ContentInfo contentInfo = (ContentInfo)contents.ItemAt(i);

				// Plain bags are parsed directly; encrypted ones are first decrypted with the
				// stored password using the algorithm and parameters named in the content. Content
				// of any other type is skipped.
				if (contentInfo.Content.Value is PlainSafeContents)
				{
					byte[] content = ((PlainSafeContents)contentInfo.Content.Value).Bytes;
					ParseSafeContents(content);
				}
				else if (contentInfo.Content.Value is EncryptedContent)
				{
					EncryptedContent encrypted = (EncryptedContent)contentInfo.Content.Value;
					string oid = encrypted.EncryptedContentInfo.ContentEncryptionAlgorithm.Algorithm.Id;
					PublicKeyValue parameters = encrypted.EncryptedContentInfo.ContentEncryptionAlgorithm.Parameters;
					byte[] content = this.DecryptContent(encrypted.EncryptedContentInfo.EncryptedData.Bytes, oid, parameters);
					ParseSafeContents(content);
				}
			}
		}

		private void ParseSafeContents(byte[] safeContents)
		{
			SafeBagList bags = new SafeBagList();
			bags.Decode(safeContents);

			for (int i = 0; i < bags.Size(); i++)
			{
				SafeBag bag = (SafeBag)bags.ItemAt(i);

				// Only certificate bags of the X.509 type id are kept; other certificate types are
				// ignored.
				if (bag.BagValue.Value is CertBag)
				{ 
					CertBag certBag = (CertBag)bag.BagValue.Value;
					if (certBag.CertId.Id.Equals("1.2.840.113549.1.9.22.1"))
					{
						CertificateParser certificate = new CertificateParser();
						certificate.Decode(((CertificateData)certBag.CertValue.Value).Bytes);

						CertificateEntry it = new CertificateEntry();
						it.LocalKeyId = GetAttribute(bag.Attributes.Items, "1.2.840.113549.1.9.21");
						it.FriendlyName = GetAttribute(bag.Attributes.Items, "1.2.840.113549.1.9.20");
						it.Certificate = certificate;

						certificates.Add(it);
					}
				}
				else if (bag.BagValue.Value is KeyBag)
				{
					PrivateKeyEntry keyEntry = new PrivateKeyEntry();
					keyEntry.LocalKeyId = GetAttribute(bag.Attributes.Items, "1.2.840.113549.1.9.21");
					keyEntry.FriendlyName = GetAttribute(bag.Attributes.Items, "1.2.840.113549.1.9.20");
					keyEntry.KeyBag = (KeyBag)bag.BagValue.Value;

					privateKeys.Add(keyEntry);
				}
			}
		}

		/// <summary>
		/// Reads only the first value of the first attribute with the given id. localKeyId is
		/// returned as hex when the value is an ASN.1 OCTET STRING (tag 4); friendlyName is decoded
		/// as UTF-16BE when it is a BMPString (tag 30). A value with another tag makes the search
		/// go on to later attributes, and "" is returned if nothing fits.
		/// </summary>
		private string GetAttribute(ObjectList attributes, string oid)
		{
			for (int i = 0; i < attributes.Count(); i++)
			{
				SafeBagAttribute attribute = (SafeBagAttribute)attributes.Get(i);

				if (attribute.AttrId.Id.Equals(oid))
				{
					PublicKeyValue attributeValue = attribute.AttrValues.ItemAt(0);
					byte[] value = attributeValue.Bytes;

					if (oid.Equals("1.2.840.113549.1.9.21") && attributeValue.Tag == 4)
					{
						return "" + CertificateEncoder.ToHex(value, 0, value.Length);
					}
					else if (oid.Equals("1.2.840.113549.1.9.20") && attributeValue.Tag == 30)
					{
						string friendlyname = CertificateEncoder.Decode(value, "UTF-16BE");
						// Trailing NUL characters are trimmed one at a time, so "Key\0\0" becomes
						// "Key".
						while (friendlyname.Length > 0 && friendlyname[friendlyname.Length - 1] == 0)
						{
							friendlyname = CertificateEncoder.SubstringRange(friendlyname, 0, friendlyname.Length - 1);
						}
						return friendlyname;
					}
				}
			}

			return "";
		}

		/// <summary>
		/// Matching here is case-sensitive and uses substring search, and the last match wins. If
		/// nothing matches, match stays null and null is returned.
		/// </summary>
		public override string ExportPublicKeyPem(string name, byte[] thumb)
		{
			CertificateEntry match = null;

			for (int i = 0; i < certificates.Count(); i++)
			{
				CertificateEntry it = (CertificateEntry)certificates.Get(i);
				if (name.Equals("*"))
				{
					match = it;
					continue;
				}
				else if (CertificateStore2.GetSubjectName(it.Certificate).IndexOf(name) > -1)
				{
					match = it;
					continue;
				}
				if (CertificateEncoder.BytesEqual(thumb, GetRawData(it.Certificate)))
				{
					match = it;
					continue;
				}
			}

			string pem = match == null ? null : CertificateStore2.GetPublicKeyPem(match.Certificate);
			return pem;
		}

		/// <summary>
		/// The algorithm id sets the key length: 128, 40 or 192 bits, and 0 for an unknown id,
		/// which then leads to an empty result. The salt and iteration count come from the
		/// algorithm parameters, and the key and an 8-byte IV are derived from the stored password
		/// with SHA-1.
		/// </summary>
		private byte[] DecryptContent(byte[] data, string oid, PublicKeyValue parameters)
		{
			int keyBits = 0;
			switch (oid)
			{
				case "1.2.840.113549.1.12.1.1":
					keyBits = 128;
					break;
				case "1.2.840.113549.1.12.1.2":
					keyBits = 40;
					break;
				case "1.2.840.113549.1.12.1.3":
					keyBits = 192;
					break;
				case "1.2.840.113549.1.12.1.4":
					keyBits = 128;
					break;
				case "1.2.840.113549.1.12.1.5":
					keyBits = 128;
					break;
				case "1.2.840.113549.1.12.1.6":
					keyBits = 40;
					break;
			}
			byte[] encodedParameters = parameters.Encode();

			PbeParameters pbeParameters = new PbeParameters();
			pbeParameters.Decode(encodedParameters);

			Pkcs12KeyDerivation derivation = new Pkcs12KeyDerivation();
			derivation.SetSalt(pbeParameters.Salt.Bytes);
			derivation.SetHashAlgorithm("SHA1");
			derivation.SetPassword(this.comment);

			byte[] key, iv;
			try
			{
				key = derivation.DeriveKey(pbeParameters.Iterations.IntValue, keyBits / 8);
				// The IV is derived for every branch, but only the 3DES and RC2 branches use it.
				iv = derivation.DeriveIv(pbeParameters.Iterations.IntValue, 8);

				System.Security.Cryptography.ICryptoTransform decryptor = null;
				switch (oid)
				{
					// These two ids are decrypted with the derived key alone, without the IV.
					case "1.2.840.113549.1.12.1.1":
					case "1.2.840.113549.1.12.1.2":
						{
							byte[] plain = DesDecryptor.Decrypt(data, key);
							return plain;
						}
					case "1.2.840.113549.1.12.1.3":
					case "1.2.840.113549.1.12.1.4":
						{
							System.Security.Cryptography.SymmetricAlgorithm algorithm = CryptoUtilities.CreateAlgorithm("3des");
							CryptoUtilities.SetPadding(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
							CryptoUtilities.SetMode(algorithm, System.Security.Cryptography.CipherMode.CBC);
							decryptor = algorithm.CreateDecryptor(key, iv);
							byte[] plain = decryptor.TransformFinalBlock(data, 0, data.Length);
							return plain;
						}
					case "1.2.840.113549.1.12.1.5":
					case "1.2.840.113549.1.12.1.6":
						{
							System.Security.Cryptography.SymmetricAlgorithm algorithm = CryptoUtilities.CreateAlgorithm("rc2");
							CryptoUtilities.SetPadding(algorithm, System.Security.Cryptography.PaddingMode.PKCS7);
							CryptoUtilities.SetMode(algorithm, System.Security.Cryptography.CipherMode.CBC);
							// RC2 needs its effective key size set to keyBits, so the 40-bit and
							// 128-bit ids differ in more than the key length.
							CryptoUtilities.SetKeySize(algorithm, keyBits);
							decryptor = algorithm.CreateDecryptor(key, iv);
							byte[] plain = decryptor.TransformFinalBlock(data, 0, data.Length);
							return plain;
						}
					default:
						break;
				}

				// Reached only for an id outside the six handled ones; returns an empty array
				// instead of throwing.
				return EmptyBuffers.Empty;
			}
			catch (Exception)
			{
				throw new RfcException2(271, "Cannot open certificate store: The specified password is not correct.");
			}
		}

		public override void SetPassword(string key_name)
		{
			throw new RfcException2(702, "Not implemented.");
		}

		/// <summary>
		/// Returns the first key entry whose LocalKeyId equals key_name exactly, with case
		/// mattering, or null.
		/// </summary>
		private PrivateKeyEntry FindPrivateKey(string key_name)
		{
			for (int i = 0; i < privateKeys.Count(); i++)
			{
				PrivateKeyEntry it = (PrivateKeyEntry)privateKeys.Get(i);
				if (it.LocalKeyId.Equals(key_name))
				{
					return it;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns "" for an algorithm other than RSA or DSA. A missing key, and any decrypt or
		/// encode failure, throws 289.
		/// </summary>
		public override string ExportPrivateKeyPem(string key_name, string algorithm)
		{
			PrivateKeyEntry entry = FindPrivateKey(key_name);
			if (entry == null) throw new RfcException2(289, "Unable to parse private key");

			try
			{
				byte[] keyBytes = this.DecryptPrivateKey(entry.KeyBag);
				// keyAlgorithm is valid here only because DecryptPrivateKey has just set it.
				if (this.keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
				{
					string pem = CertificateEncoder.ToText(CertificateEncoder.ToPem(keyBytes, "RSA PRIVATE KEY"));
					return pem;
				}
				else if (this.keyAlgorithm.Equals("1.2.840.10040.4.1"))
				{
					string pem = CertificateEncoder.ToText(CertificateEncoder.ToPem(keyBytes, "DSA PRIVATE KEY"));
					return pem;
				}
				else
				{
					return "";
				}
			}
			catch (Exception)
			{
				throw new RfcException2(289, "Unable to parse private key");
			}
		}

		private byte[] DecryptPrivateKey(KeyBag key)
		{
			byte[] decrypted = null;
			if (key != null)
			{
				string oid = key.EncryptionAlgorithm.Algorithm.Id;
				PublicKeyValue parameters = key.EncryptionAlgorithm.Parameters;
				decrypted = DecryptContent(key.EncryptedData.Bytes, oid, parameters);
			}

			// A null key bag leaves decrypted null, and it goes on to Decode unchanged.
			PrivateKeyInfo info = new PrivateKeyInfo();
			info.Decode(decrypted);
			this.keyAlgorithm = info.PrivateKeyAlgorithm.Algorithm.Id;

			if (this.keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
			{
				// RSA keys are rewrapped in a fresh PrivateKeyInfo with version 0 and only the
				// algorithm id and key bytes; DSA keys return the decrypted structure as it is.
				// For other algorithms null is returned.
				byte[] rsaKey = CertificateEncoder.CopyBytes(info.PrivateKey.Bytes);

				info = new PrivateKeyInfo();
				info.Version.IntValue = 0;
				info.PrivateKeyAlgorithm.Algorithm.Id = this.keyAlgorithm;
				info.PrivateKey.Bytes = rsaKey;

				byte[] result = CertificateEncoder.CopyBytes(info.Encode());
				return result;
			}
			else if (this.keyAlgorithm.Equals("1.2.840.10040.4.1"))
			{
				byte[] result = CertificateEncoder.CopyBytes(decrypted);
				return result;
			}

			return null;
		}

		public override bool HasPrivateKey(string key_name)
		{
			PrivateKeyEntry entry = FindPrivateKey(key_name);
			bool found = entry != null;
			return found;
		}

		public override string GetComment(string key_name)
		{
			PrivateKeyEntry entry = FindPrivateKey(key_name);
			string name = (entry == null) ? "" : entry.FriendlyName;
			return name;
		}

		/// <summary>
		/// Decrypts only the first stored key, so a store holding both RSA and DSA keys reports
		/// only that first key's type: 1 for RSA and 2 for DSA. It returns -1 for no keys or
		/// another algorithm.
		/// </summary>
		public override int GetKeyType()
		{
			if (privateKeys.Count() <= 0) return -1;

			KeyBag key = ((PrivateKeyEntry)privateKeys.Get(0)).KeyBag;
			byte[] decrypted = null;
			string oid = key.EncryptionAlgorithm.Algorithm.Id;
			PublicKeyValue parameters = key.EncryptionAlgorithm.Parameters;
			decrypted = DecryptContent(key.EncryptedData.Bytes, oid, parameters);

			PrivateKeyInfo info = new PrivateKeyInfo();
			info.Decode(decrypted);
			this.keyAlgorithm = info.PrivateKeyAlgorithm.Algorithm.Id;

			if (this.keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
			{
				return 1;
			}
			else if (this.keyAlgorithm.Equals("1.2.840.10040.4.1"))
			{
				return 2;
			}

			return -1;
		}

		/// <summary>
		/// Builds a usable key object from the decrypted PKCS#8 data. Returns null for algorithms
		/// other than RSA and DSA, and throws 289 for a missing key or any failure.
		/// </summary>
		public override PrivateKey GetKeyPair(string key_name, string algorithm)
		{
			PrivateKeyEntry entry = FindPrivateKey(key_name);
			if (entry == null) throw new RfcException2(289, "Unable to parse private key");

			try
			{
				byte[] decrypted = null;
				if (entry.KeyBag != null)
				{
					string oid = entry.KeyBag.EncryptionAlgorithm.Algorithm.Id;
					PublicKeyValue parameters = entry.KeyBag.EncryptionAlgorithm.Parameters;
					decrypted = DecryptContent(entry.KeyBag.EncryptedData.Bytes, oid, parameters);
				}

				PrivateKeyInfo info = new PrivateKeyInfo();
				info.Decode(decrypted);
				this.keyAlgorithm = info.PrivateKeyAlgorithm.Algorithm.Id;

				if (this.keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
				{
					RsaPrivateKey rsaKey = new RsaPrivateKey();
					rsaKey.Decode(info.PrivateKey.Bytes);

					// Sign 1 makes each component a positive integer read from its unsigned
					// big-endian bytes.
					BigIntegerBytes modulus = new BigIntegerBytes(1, rsaKey.Modulus.Bytes);
					BigIntegerBytes publicExponent = new BigIntegerBytes(1, rsaKey.PublicExponent.Bytes);
					BigIntegerBytes privateExponent = new BigIntegerBytes(1, rsaKey.PrivateExponent.Bytes);
					BigIntegerBytes prime1 = new BigIntegerBytes(1, rsaKey.Prime1.Bytes);
					BigIntegerBytes prime2 = new BigIntegerBytes(1, rsaKey.Prime2.Bytes);
					BigIntegerBytes exponent1 = new BigIntegerBytes(1, rsaKey.Exponent1.Bytes);
					BigIntegerBytes exponent2 = new BigIntegerBytes(1, rsaKey.Exponent2.Bytes);
					BigIntegerBytes coefficient = new BigIntegerBytes(1, rsaKey.Coefficient.Bytes);

					DsaKeyBase keyParameters = new RsaPrivateKeyParams(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
					CryptoAlgorithmFactory factory = CryptoAlgorithmFactory.GetInstance("RSA");
					PrivateKey result = factory.CreatePrivateKey(keyParameters);
					return result;
				}
				else if (this.keyAlgorithm.Equals("1.2.840.10040.4.1"))
				{
					DsaParameterSet dsaParameters = new DsaParameterSet();
					// For DSA the domain values p, q and g come from the algorithm parameters, and
					// the private value x comes from the key bytes.
					dsaParameters.Decode(info.PrivateKeyAlgorithm.Parameters.Encode());

					DsaPublicKey dsaKey = new DsaPublicKey();
					dsaKey.Decode(info.PrivateKey.Bytes);

					BigIntegerBytes x = new BigIntegerBytes(1, dsaKey.Bytes);
					BigIntegerBytes p = new BigIntegerBytes(1, dsaParameters.P.Bytes);
					BigIntegerBytes q = new BigIntegerBytes(1, dsaParameters.Q.Bytes);
					BigIntegerBytes g = new BigIntegerBytes(1, dsaParameters.G.Bytes);

					DsaKeyBase keyParameters = new DsaPrivateKeyParams(x, p, q, g);
					CryptoAlgorithmFactory factory = CryptoAlgorithmFactory.GetInstance("DSA");
					PrivateKey result = factory.CreatePrivateKey(keyParameters);
					return result;
				}

				return null;
			}
			catch (Exception)
			{
				throw new RfcException2(289, "Unable to parse private key");
			}
		}

		/// <summary>
		/// Sends each certificate to the visitor as PEM with its subject, issuer and serial number.
		/// The last value is whether a key with the same LocalKeyId exists.
		/// </summary>
		public override void WriteCertificates(CertificateVisitor writer)
		{
			for (int i = 0; i < certificates.Count(); i++)
			{
				CertificateParser certificate = ((CertificateEntry)certificates.Get(i)).Certificate;
				writer.AddCertificate(CertificateEncoder.ToPem(GetRawData(certificate), "CERTIFICATE"), CertificateStore2.GetSubjectName(certificate), GetIssuerName(certificate), GetSerialNumber(certificate), HasPrivateKey(((CertificateEntry)certificates.Get(i)).LocalKeyId));
			}
		}

		/// <summary>
		/// Uses the same matching as ExportPublicKeyPem (wildcard, case-sensitive substring, then
		/// thumb against the raw bytes, with the last hit winning) and returns null when nothing
		/// matches.
		/// </summary>
		public override AsymmetricKey FindSigningKey(string key_name, byte[] thumb)
		{
			CertificateEntry match = null;
			for (int i = 0; i < certificates.Count(); i++)
			{
				CertificateEntry it = (CertificateEntry)certificates.Get(i);
				if (key_name.Equals("*"))
				{
					match = it;
					continue;
				}
				else if (CertificateStore2.GetSubjectName(it.Certificate).IndexOf(key_name) > -1)
				{
					match = it;
					continue;
				}
				if (CertificateEncoder.BytesEqual(thumb, GetRawData(it.Certificate)))
				{
					match = it;
					continue;
				}
			}

			if (match == null) return null;

			AsymmetricKey key = CreateCryptoKey(match.Certificate);
			return key;
		}

		/// <summary>
		/// Builds a new PKCS#12 store protected with the password stored at Load. With format 2 it
		/// is written to the file path kept in publicBlob; otherwise it replaces publicBlob itself.
		/// Any failure is rethrown with code 291.
		/// </summary>
		public override void ExportStore(string algorithm, int bit_count, int wrapping_alg, Certificate public_key, CertificateInfo cert_info, ObjectList attribute, string password, int certskeys, string subject)
		{
			try
			{
				byte[] store = CertificateUtil.CreatePkcs12(algorithm, bit_count, this.comment, wrapping_alg, public_key, cert_info, attribute, certskeys, subject);

				if (this.keyFormat == 2)
				{
					CertificateFileWriter writer = new CertificateFileWriter(CertificateEncoder.ToText(this.publicBlob));
					writer.Write(store);
					writer.Close();
				}
				else
				{
					this.publicBlob = CertificateEncoder.CopyBytes(store);
				}
			}
			catch (Exception exception)
			{
				throw new RfcException2(291, RfcException2.GetMessage(exception));
			}
		}
	}

	/// <summary>
	/// One encrypted key bag with the localKeyId and friendlyName attributes that link it to its
	/// certificate.
	/// </summary>
	internal sealed class PrivateKeyEntry
	{
		internal string LocalKeyId = "";
		internal string FriendlyName = "";
		internal KeyBag KeyBag = null;

		public PrivateKeyEntry()
		{
		}
	}

	/// <summary>
	/// Growable byte array: bytes is the backing store, which may be larger than the data, and cc
	/// is the count of bytes in use.
	/// </summary>
	internal sealed class ByteBuffer
	{
		private byte[] bytes;
		private int cc;
		/// <summary>
		/// Set to -1 by the constructor, so Reset only clears the length and keeps the current
		/// array.
		/// </summary>
		private int alloc_cc;
		/// <summary>
		/// Encoding used by the text methods AssignText, AppendText and GetEncodedString;
		/// SetEncoding can replace it.
		/// </summary>
		private string default_encoding = CertificateEncoder.GetDefaultEncoding().WebName;
		private bool debug = false;

		internal ByteBuffer()
		{
			this.bytes = new byte[256];
			this.alloc_cc = -1;
		}
		internal ByteBuffer SetEncoding(string encoding)
		{
			this.default_encoding = encoding;
			return this;
		}
		internal void Reset()
		{
			cc = 0;
			if (alloc_cc != -1 && bytes.Length != alloc_cc)
				bytes = new byte[alloc_cc];
		}
		/// <summary>
		/// Copies numb bytes starting at from and replaces the content. The existing array is
		/// reused only when it is strictly larger than numb; otherwise a new copy of exactly that
		/// range becomes the array.
		/// </summary>
		internal ByteBuffer Assign(byte[] array, int from, int numb)
		{
			if (this.bytes.Length > numb)
			{
				ArrayHelper.Copy(array, from, this.bytes, 0, numb);
			}
			else
			{
				this.bytes = CertificateEncoder.CopyRange(array, from, numb);
			}
			this.cc = numb;
			return this;
		}
		internal ByteBuffer AssignPrefix(byte[] array, int len)
		{
			return Assign(array, 0, len);
		}
		internal ByteBuffer AssignAll(byte[] array)
		{
			return AssignPrefix(array, array.Length);
		}
		internal ByteBuffer AssignText(string string1)
		{
			return AssignAll(CertificateEncoder.Encode(string1, default_encoding));
		}
		internal ByteBuffer AppendOrAssign(byte[] array)
		{
			if (this.cc == 0)
				return AssignAll(array);
			else
				return Append(array);
		}
		internal ByteBuffer AppendOrAssignRange(byte[] array, int from, int to)
		{
			if (this.cc == 0)
				return Assign(array, from, to);
			else
				return AppendRange(array, from, to);
		}
		internal ByteBuffer AppendText(string string1)
		{
			return Append(CertificateEncoder.Encode(string1, default_encoding));
		}
		internal ByteBuffer Append(byte[] array)
		{
			return AppendRange(array, 0, array.Length);
		}
		/// <summary>
		/// Here to is an exclusive end index, so to - from bytes are appended. A null array is
		/// ignored and leaves the buffer unchanged.
		/// </summary>
		internal ByteBuffer AppendRange(byte[] array, int from, int to)
		{
			if (array != null)
			{
				int newcc = to - from;

				EnsureCapacity(newcc);
				ArrayHelper.Copy(array, from, this.bytes, this.cc, newcc);
				this.cc += newcc;
			}
			return this;
		}
		internal ByteBuffer AppendInt32(int number)
		{
			return Append(CertificateEncoder.Int32ToBytes(number));
		}
		internal ByteBuffer AppendByte(byte bytte)
		{
			EnsureCapacity(1);
			this.bytes[this.cc++] = bytte;
			return this;
		}
		/// <summary>
		/// Removes bytes from to (exclusive) by shifting the tail down. Ranges that are empty,
		/// reversed or outside the data are ignored.
		/// </summary>
		internal ByteBuffer RemoveRange(int from, int to)
		{
			if (0 <= from && from < to && to <= this.cc)
			{
				ArrayHelper.Copy(this.bytes, to, this.bytes, from, this.cc - to);
				this.cc -= to - from;
			}
			return this;
		}
		/// <summary>
		/// Grows to the needed size plus a quarter. Example: with cc = 256 in a 256-byte array,
		/// adding 1 byte needs 257 and gives a 321-byte array. Only the cc bytes in use are copied.
		/// </summary>
		private void EnsureCapacity(int plus_cc)
		{
			int neededByteSize = this.cc + plus_cc;
			if (this.bytes.Length < neededByteSize)
			{
				byte[] newBytes = new byte[neededByteSize + neededByteSize / 4];
				ArrayHelper.Copy(this.bytes, 0, newBytes, 0, this.cc);
				this.bytes = newBytes;

				if (debug) System.GC.Collect();
			}
		}

		/// <summary>
		/// Compares from the last byte backwards, and an empty suffix counts as a match.
		/// </summary>
		internal static bool EndsWith(byte[] bytes, byte[] array)
		{
			if (bytes.Length < array.Length) return false;

			for (int i = 1; i <= array.Length; i++)
			{
				if (bytes[bytes.Length - i] != array[array.Length - i]) 
					return false;
			}
			return true;
		}
		/// <summary>
		/// Searches [from, to) for the first full match. end is one past the last start where the
		/// pattern still fits: to = 10 and a 3-byte pattern give end = 8. An empty pattern returns
		/// -1.
		/// </summary>
		internal static int IndexOfFrom(byte[] bytes, byte[] array, int from, int to)
		{
			int end = to - array.Length + 1;
			if (array.Length == 0 || end < 0) return -1;

			byte kk = array[0];
			for (int i = from; i < end; i++)
			{
				if (bytes[i] == kk)
				{
					int j;
					for (j = 1; j < array.Length; j++)
					{
						if (bytes[i + j] != array[j]) break;
					}
					if (j == array.Length)
					{
						return i;
					}
				}
			}
			return -1;
		}
		internal static int IndexOf(byte[] bytes, byte[] array)
		{
			return IndexOfFrom(bytes, array, 0, bytes.Length);
		}
		internal int FindFrom(byte[] array, int from)
		{
			return IndexOfFrom(this.bytes, array, from, this.cc);
		}
		internal int IndexOfBytes(byte[] array)
		{
			return IndexOfFrom(this.bytes, array, 0, this.cc);
		}
		/// <summary>
		/// Searches backwards for the last match that starts after to and ends by from. from is
		/// first moved back so the whole pattern fits: from = 9 with a 3-byte pattern starts at 7.
		/// </summary>
		internal static int LastIndexOfFrom(byte[] bytes, byte[] array, int from, int to)
		{
			from -= array.Length - 1;
			if (from < 0) return -1;

			byte kk = array[0];
			for (int i = from; i > to; i--)
			{
				if (bytes[i] == kk)
				{
					int j;
					for (j = 1; j < array.Length; j++)
					{
						if (bytes[i + j] != array[j]) break;
					}
					if (j == array.Length)
					{
						return i;
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Searches the whole array, with to = -1 so that index 0 is included.
		/// </summary>
		internal static int LastIndexOf(byte[] bytes, byte[] array)
		{
			return LastIndexOfFrom(bytes, array, bytes.Length - 1, -1);
		}
		internal byte GetByte(int index)
		{
			return bytes[index];
		}
		internal byte[] ToArray()
		{
			byte[] result = new byte[this.cc];
			ArrayHelper.Copy(this.bytes, 0, result, 0, this.cc);
			return result;
		}
		internal byte[] Slice(int from, int to)
		{
			byte[] part = new byte[to - from];
			ArrayHelper.Copy(this.bytes, from, part, 0, to - from);
			return part;
		}
		internal byte[] SliceFrom(int from)
		{
			return Slice(from, this.cc);
		}
		internal int GetLength()
		{
			return this.cc;
		}
		/// <summary>
		/// Returns the backing array itself, which can be longer than GetLength, so only the first
		/// GetLength bytes are data.
		/// </summary>
		internal byte[] GetBuffer()
		{
			return this.bytes;
		}
		internal static bool ContentEquals(byte[] bytes1, byte[] bytes2)
		{
			if (bytes1 == null || bytes2 == null || bytes1.Length != bytes2.Length)
			{
				return false;
			}
			for (int i = 0; i < bytes1.Length; i++)
			{
				if (bytes1[i] != bytes2[i])
					return false;
			}
			return true;
		}
		/// <summary>
		/// Negative start indexes are treated as 0. It returns false instead of throwing when
		/// either array is null or too short for len.
		/// </summary>
		internal static bool RangeEquals(byte[] array, int array_from, byte[] array2, int array2_from, int len)
		{
			if (array == null || array2 == null)
				return false;

			if (array_from < 0) array_from = 0;
			if (array2_from < 0) array2_from = 0;

			if (array.Length - array_from < len || array2.Length - array2_from < len)
				return false;

			for (int j = 0; j < len; j++)
				if (array[array_from + j] != array2[array2_from + j])
					return false;

			return true;
		}
		/// <summary>
		/// GetString reads the bytes through ToRawText, while GetEncodedString decodes them with
		/// default_encoding.
		/// </summary>
		public string GetString()
		{
			string text = CertificateEncoder.ToRawText(this.bytes, 0, this.cc);
			return text;
		}
		public string GetEncodedString()
		{
			string text = CertificateEncoder.DecodeRange(this.bytes, 0, this.cc, default_encoding);
			return text;
		}
	}
}
