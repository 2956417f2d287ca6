/*
 * Parses key and certificate store data in several text encodings into in-memory state, then
 * answers lookups and exports from that state. Load records the password and format, and
 * ParseStoreData fills Entries with StoreEntry records and sets CurrentKey and PublicKeyBlob. If a
 * key arrives without any certificate, it adds a self-signed record built from that key. Later
 * calls read only these fields: FindMatchingEntry builds a KeyDescriptor, GetPublicKey and
 * ExportPublicKey pick a certificate or the key, and GetCertificateChain walks issuers through
 * Entries. Methods that would write to the store throw error 702.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace App.Reporting
{
	internal class CertificateStore : StoreBase, ICertificateStore
	{

		/// <summary>
		/// Key decoded by the most recent key block. It stays null when only certificates were
		/// read, and later key blocks in one load replace earlier ones. GetKeyType, GetNativeKey,
		/// HasPrivateKey and the export methods all branch on whether it is null.
		/// </summary>
		protected internal AsymmetricKey CurrentKey = null;
		/// <summary>
		/// Handed as the comment argument to every key object constructed in this file.
		/// </summary>
		protected internal string Comment = "";

		/// <summary>
		/// Set by Load before parsing. ParseStoreData reads it to choose PRIVATE or PUBLIC for
		/// unlabelled blocks and passes it to every decryption step.
		/// </summary>
		protected internal string Password = "";
		/// <summary>
		/// StoreEntry items in the order they were read. ParseStoreData adds to it without
		/// clearing, so entries from earlier Load calls remain.
		/// </summary>
		protected internal ObjectList Entries = new ObjectList();
		/// <summary>
		/// Written by FindMatchingEntry with the subject of the certificate it matched. It is left
		/// unchanged when a key is described instead.
		/// </summary>
		protected internal string Subject = "";
		/// <summary>
		/// Format code passed to the last Load call.
		/// </summary>
		protected internal int FormatCode = 0;

		/// <summary>
		/// Result of descriptor.U() from the last FindMatchingEntry call.
		/// </summary>
		protected internal byte[] OutputBytes = StoreBase.aav;
		protected internal byte[] ScratchBytes = StoreBase.aav;
		/// <summary>
		/// Set when a public-key block is read. When it is non-empty, FindMatchingEntry describes
		/// this key instead of any certificate.
		/// </summary>
		protected internal byte[] PublicKeyBlob = StoreBase.aav;
		/// <summary>
		/// Holds the text before CryptoHelper.UU runs, only for the formats that take that step.
		/// Otherwise it keeps its previous value.
		/// </summary>
		protected internal string SourceText = null;

		protected internal CertificateStore() : base(new object())
		{
		}

		/// <summary>
		/// Password and FormatCode must be assigned before ParseStoreData, because the parser reads
		/// Password from the field rather than from a parameter.
		/// </summary>
		public virtual void Load(int format, byte[] data, string password)
		{
			Password = password;
			FormatCode = format;
			ParseStoreData(format, data);
		}

		public virtual void ClearSourceText()
		{
			SourceText = null;
		}

		/// <summary>
		/// Branches on format and on the blocks found by the reader, filling Entries and
		/// CurrentKey. It throws IdentifiedBase 271 for any format or content it cannot place. When
		/// TextUtil.wE(text) holds, the method returns without adding anything or throwing.
		/// </summary>
		private void ParseStoreData(int format, byte[] data)
		{
			string text = TextUtil.wb(data);
			// For formats 6, 8, 13, 14 and 16 the text is first passed through CryptoHelper.UU,
			// and the result becomes both data and text for every step below.
			if (format == 6 || format == 8 || format == 13 || format == 14 || format == 16)
			{
				SourceText = text;
				data = CryptoHelper.UU(text);
				text = TextUtil.wb(data);
			}
			if (!TextUtil.wE(text))
			{
				// Counts entries before parsing, so the check near the end can tell whether this
				// call added a certificate even when earlier loads left entries behind.
				int entryCount = Entries.O();
				RecordReader reader = CryptoHelper.ahk.I(text);
				if (reader.x())
				{
					// Each block the reader yields is handled in turn. Certificates accumulate in
					// Entries, while each key block overwrites CurrentKey.
					do
					{
						string block = reader.m(0);
						string label = reader.m(3);
						string keyType = reader.m(5);
						string kind = reader.m(7);
						string headers = reader.m(8);
						string body = reader.m(9);
						// An empty label means the block carried no type name. Formats 6 to 9
						// cannot proceed, while 10 and 13 derive keyType from the original kind
						// before kind is overwritten just below; reversing the two steps would
						// always produce SSH2 PUBLIC or SSH2 PRIVATE.
						if (label == null || label.Length == 0)
						{
							switch (format)
							{

								case 6:
								case 7:
								case 8:
								case 9:
								{
									throw new IdentifiedBase(271, "Cannot open certificate store: public key encoding method is unknown.");
								}

								case 10:
								case 13:
								{
									keyType = "SSH2 " + kind;
									break;
								}
							}
							// A non-empty password alone decides whether an unlabelled block is
							// treated as private. For example, an empty password turns it into
							// PUBLIC, and DecodeKey then skips decryption.
							if (Password != null && Password.Length > 0)
							{
								kind = "PRIVATE";
							}
							else
							{
								kind = "PUBLIC";
							}
						}
						// The decoded record goes into entry.o, and its subject string into
						// entry.K, which GetCertificateChain later compares.
						if (label != null && TextUtil.DD(label, "CERTIFICATE"))
						{
							StoreEntry entry = new StoreEntry();
							entry.o = DecodeCertificate(CryptoHelper.UN(TextUtil.wH(body)));
							entry.K = GetSubject(entry.o);
							Entries.Add(entry);
						}
						else if (TextUtil.DD(kind, "PUBLIC"))
						{
							// Both key branches decode the same way; only this one records the
							// block in PublicKeyBlob, which switches FindMatchingEntry into key
							// mode.
							PublicKeyBlob = TextUtil.wH(block);
							CurrentKey = DecodeKeyText(body, Password, headers, kind, keyType, Comment);
						}
						else
						{
							CurrentKey = DecodeKeyText(body, Password, headers, kind, keyType, Comment);
						}
					} while (reader.H());
				}
				else if (format == 8 || format == 9)
				{
					try
					{
						StoreEntry entry = new StoreEntry();
						entry.o = DecodeCertificate(CryptoHelper.UN(data));
						entry.K = GetSubject(entry.o);
						Entries.Add(entry);
					}
					catch (IdentifiedBase ex)
					{
						throw new IdentifiedBase(ex, 271, "Invalid certificate.");
					}
				}
				else if (format == 13 || format == 10)
				{
					// A second reader may extract field 2 as the key text. Without a match the
					// data from above is used unchanged, and in either case it is kept as
					// PublicKeyBlob.
					reader = CryptoHelper.L.I(text);
					if (reader.x())
					{
						text = reader.m(2);
						data = TextUtil.wH(text);
					}
					PublicKeyBlob = data;
					CurrentKey = DecodeKey(data, "", "", "PUBLIC", "SSH2 PUBLIC", Comment);
				}
				else if (format == 14 || format == 15)
				{
					reader = CryptoHelper.ahm.I(text);
					if (reader.x())
					{
						// ReadPuttyKey needs the reader positioned on its match, so the x() call
						// must come first.
						CurrentKey = ReadPuttyKey(reader, Password, Comment);
					}
					else
					{
						throw new IdentifiedBase(271, "Cannot open certificate store: PPK encoding method is unknown.");
					}
				}
				else if (format == 16 || format == 17)
				{
					// At least one of the three markers must appear before the XML parser runs.
					// Otherwise the same 271 error as an empty parse is thrown.
					if ((text.IndexOf("DSAKeyValue") >= 0) || (text.IndexOf("RSAKeyValue") >= 0) || (text.IndexOf("X509Data") >= 0))
					{
						XmlKeyReader xmlReader = new XmlKeyReader(null, new object());
						xmlReader.a(true);
						xmlReader.w(text);
						ObjectList keys = new ObjectList();
						// ReadXmlKeys adds certificates straight into Entries and collects keys
						// separately. Only the first collected key becomes CurrentKey.
						ReadXmlKeys(xmlReader.K, Comment, Entries, keys);
						if (Entries.O() <= 0 && keys.O() <= 0)
						{
							throw new IdentifiedBase(271, "Cannot open certificate store: XML encoding method is unknown.");
						}
						if (keys.O() > 0)
						{
							CurrentKey = (AsymmetricKey)keys.m(0);
						}
					}
					else
					{
						throw new IdentifiedBase(271, "Cannot open certificate store: XML encoding method is unknown.");
					}
				}
				else
				{
					string message = "Cannot open certificate store: could not read store data.";
					throw new IdentifiedBase(271, message);
				}
				// A key with no certificate added in this call gets a synthesized record, flagged
				// through entry.amv. The flag is passed on by FindMatchingEntry via descriptor.gg.
				// A store holding only a public key, where CurrentKey.T() is null, gets no such
				// record.
				if (Entries.O() == entryCount && CurrentKey != null && CurrentKey.T() != null)
				{
					StoreEntry entry = new StoreEntry();
					entry.o = CreateSelfSignedRecord(CurrentKey);
					entry.K = GetSubject(entry.o);
					entry.amv = true;
					Entries.Add(entry);
				}
			}
		}

		/// <summary>
		/// Key type 1 takes the RSA casts and every other value takes the DSA casts.
		/// CryptographicException from CryptoHelper.R is rewrapped as IdentifiedBase.
		/// </summary>
		private static CertificateRecord CreateSelfSignedRecord(AsymmetricKey key)
		{
			CertificateRecord record = new CertificateRecord();
			object keyPair = null;
			if (key.Q() == 1)
			{
				keyPair = CryptoHelper.w((NativeRsaKey)key.T(), (NativeRsaPublic)key.y());
			}
			else
			{
				keyPair = CryptoHelper.N((NativeDsaKey)key.T(), (NativeDsaPublic)key.y());
			}
			try
			{
				// The subject name is built from a fixed prefix plus the TextUtil.f() result, with
				// fixed numeric arguments and SHA1.
				record.N = CryptoHelper.R(keyPair, "CN=pem_key_" + TextUtil.f(), 1, 365, null, null, "SHA1");
			}
			catch (CryptographicException ex)
			{
				throw new IdentifiedBase(ex);
			}
			return record;
		}

		private static CertificateRecord DecodeCertificate(byte[] data)
		{
			CertificateRecord record = new CertificateRecord();
			record.j(data);
			return record;
		}

		/// <summary>
		/// Walks the XML tree depth first. X509Data, RSAKeyValue and DSAKeyValue nodes are consumed
		/// and not descended into, while any other node recurses into all its children, so keys
		/// appear in document order. Unknown parameter children are ignored and missing ones stay
		/// null in the parameter struct.
		/// </summary>
		private static void ReadXmlKeys(XmlNode node, string comment, ObjectList certificates, ObjectList keys)
		{
			if (node == null)
			{
				return;
			}
			if (node.U("X509Data"))
			{
				// Only the child returned by y("X509Certificate") is read. An X509Data node
				// without one adds nothing.
				XmlNode certificateNode = node.y("X509Certificate");
				if (certificateNode != null)
				{
					StoreEntry entry = new StoreEntry();
					entry.o = DecodeCertificate(TextUtil.H(certificateNode.n()));
					entry.K = GetSubject(entry.o);
					certificates.Add(entry);
				}
			}
			else if (node.U("RSAKeyValue"))
			{
				System.Security.Cryptography.RSAParameters rsaParameters = new System.Security.Cryptography.RSAParameters();
				for (int i = 0; i < node.R(); i++)
				{
					XmlNode child = node.x(i);
					if (child.U("Modulus"))
					{
						rsaParameters.Modulus = TextUtil.H(child.n());
					}
					else if (child.U("Exponent"))
					{
						rsaParameters.Exponent = TextUtil.H(child.n());
					}
					else if (child.U("D"))
					{
						rsaParameters.D = TextUtil.H(child.n());
					}
					else if (child.U("P"))
					{
						rsaParameters.P = TextUtil.H(child.n());
					}
					else if (child.U("Q"))
					{
						rsaParameters.Q = TextUtil.H(child.n());
					}
					else if (child.U("DP"))
					{
						rsaParameters.DP = TextUtil.H(child.n());
					}
					else if (child.U("DQ"))
					{
						rsaParameters.DQ = TextUtil.H(child.n());
					}
					else if (child.U("InverseQ"))
					{
						rsaParameters.InverseQ = TextUtil.H(child.n());
					}
				}
				keys.Add(new RsaParamsKey(rsaParameters, comment));
			}
			else if (node.U("DSAKeyValue"))
			{
				System.Security.Cryptography.DSAParameters dsaParameters = new System.Security.Cryptography.DSAParameters();
				for (int i = 0; i < node.R(); i++)
				{
					XmlNode child = node.x(i);
					if (child.U("P"))
					{
						dsaParameters.P = TextUtil.H(child.n());
					}
					else if (child.U("Q"))
					{
						dsaParameters.Q = TextUtil.H(child.n());
					}
					else if (child.U("G"))
					{
						dsaParameters.G = TextUtil.H(child.n());
					}
					else if (child.U("Y"))
					{
						dsaParameters.Y = TextUtil.H(child.n());
					}
					else if (child.U("X"))
					{
						dsaParameters.X = TextUtil.H(child.n());
					}
				}
				keys.Add(new DsaParamsKey(dsaParameters, comment));
			}
			else
			{
				for (int i = 0; i < node.R(); i++)
				{
					ReadXmlKeys(node.x(i), comment, certificates, keys);
				}
			}
		}

		/// <summary>
		/// Reads fields 3, 6 and 8 of the matched record. The private part is passed through
		/// CryptoHelper.O with the password and field 3 before any reading, so decryption happens
		/// up front. The algorithm name comes from the public part, and both readers are handed on
		/// to the key constructor.
		/// </summary>
		private static AsymmetricKey ReadPuttyKey(RecordReader reader, string password, string comment)
		{
			string encryption = reader.m(3);
			string publicText = reader.m(6);
			string privateText = reader.m(8);
			SshReader privateReader = new SshReader(CryptoHelper.O(CryptoHelper.UN(TextUtil.wH(privateText)), password, encryption));
			SshReader publicReader = new SshReader(CryptoHelper.UN(TextUtil.wH(publicText)));
			string algorithm = "";
			try
			{
				// Any IdentifiedBase while reading the algorithm name is reported as an encoding
				// problem with code 271.
				algorithm = publicReader.x();
			}
			catch (IdentifiedBase ex)
			{
				string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
				throw new IdentifiedBase(ex, 271, message);
			}
			AsymmetricKey key;
			if (TextUtil.DD(algorithm, "ssh-rsa"))
			{
				key = new SshRsaKey(publicReader, privateReader, comment);
			}
			else if (TextUtil.DD(algorithm, "ssh-dss"))
			{
				key = new SshDsaKey(publicReader, privateReader, comment);
			}
			else
			{
				throw new IdentifiedBase(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
			}
			return key;
		}

		private static AsymmetricKey DecodeKeyText(string body, string password, string headers, string kind, string keyType, string comment)
		{
			AsymmetricKey key = DecodeKey(TextUtil.wH(body), password, headers, kind, keyType, comment);
			return key;
		}

		/// <summary>
		/// Picks a decoder from keyType and kind, decrypting first where headers or the SSH2
		/// container call for it. Every path that leaves key null ends in the single 271 error at
		/// the bottom.
		/// </summary>
		private static AsymmetricKey DecodeKey(byte[] data, string password, string headers, string kind, string keyType, string comment)
		{
			byte[] iv = null;
			string cipher = null;
			bool isPrivate = kind != null && TextUtil.DD(kind, "PRIVATE");
			AsymmetricKey key = null;
			// Only the DEK-Info header is used. Its value is split at commas into a cipher name
			// and an IV, which TextUtil.D trims or pads with 8 before use. Other headers are
			// skipped.
			if (headers != null && headers.Length > 0)
			{
				RecordReader headerReader = CryptoHelper.ahl.I(headers);
				if (headerReader.x())
				{
					do
					{
						string headerName = headerReader.m(1);
						string headerValue = headerReader.m(2);
						if (headerValue != null && headerValue.Length > 0)
						{
							headerValue = headerValue.Trim();
							if (TextUtil.DD(headerName, "DEK-Info"))
							{
								string[] parts = TextUtil.T(headerValue, ",", true);
								cipher = parts[0];
								iv = TextUtil.D(8, TextUtil.wH(parts[1]));
							}
						}
					} while (headerReader.H());
				}
			}
			data = CryptoHelper.UN(data);
			if (TextUtil.DD(keyType, "SSH2 ENCRYPTED PRIVATE"))
			{
				SshReader reader = new SshReader(data);
				// The first integer must equal the fixed magic value. The integer read after it is
				// discarded, then the algorithm name, the cipher name and the encrypted blob
				// follow in that order.
				if (reader.f() != 1064303083)
				{
					string message = "Cannot open certificate store: invalid header in \"" + keyType + "\" data.";
					throw new IdentifiedBase(271, message);
				}
				reader.f();
				string algorithm = reader.x();
				cipher = reader.x();
				data = reader.j();
				data = CryptoHelper.c(data, password, cipher, null, true);
				// The name is lowercased and matched by prefix. A name matching neither prefix
				// leaves key null, so the generic format error is thrown.
				algorithm = algorithm.ToLower();
				if (algorithm.StartsWith("if-modn{sign{rsa"))
				{
					key = new SshEncryptedRsaKey(data, comment);
				}
				else if (algorithm.StartsWith("dl-modp{sign{dsa"))
				{
					key = new SshEncryptedDsaKey(data, comment);
				}
			}
			else if (TextUtil.DD(keyType, "SSH2 PUBLIC"))
			{
				SshReader reader = new SshReader(data);
				string algorithm = "";
				try
				{
					algorithm = reader.x();
				}
				catch (IdentifiedBase ex)
				{
					string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
					throw new IdentifiedBase(ex, 271, message);
				}
				if (TextUtil.DD(algorithm, "ssh-rsa"))
				{
					key = new SshRsaPublicKey(reader, comment);
				}
				else if (TextUtil.DD(algorithm, "ssh-dss"))
				{
					key = new SshDsaPublicKey(reader, comment);
				}
				else
				{
					string message = "Cannot open certificate store: unrecognized SSH public key algorithm.";
					throw new IdentifiedBase(271, message);
				}
			}
			else if (isPrivate)
			{
				// Without DEK-Info, the generic PRIVATE and ENCRYPTED PRIVATE types go to the
				// PKCS8 decoder with isEncoded false, because data has already passed through
				// CryptoHelper.UN above.
				if (cipher == null && iv == null && (TextUtil.DD(keyType, "ENCRYPTED PRIVATE") || TextUtil.DD(keyType, "PRIVATE")))
				{
					key = DecodePkcs8PrivateKey(data, false, TextUtil.DD(keyType, "ENCRYPTED PRIVATE"), password, comment);
				}
				else
				{
					// RSA PRIVATE or DSA PRIVATE data always goes through CryptoHelper.c, even
					// when no DEK-Info header set cipher and iv, so they may be null here.
					data = CryptoHelper.c(data, password, cipher, iv, false);
					if (TextUtil.DD(keyType, "RSA PRIVATE"))
					{
						key = new RsaPrivateKey(data, comment);
					}
					else if (TextUtil.DD(keyType, "DSA PRIVATE"))
					{
						key = new DsaPrivateKey(data, comment);
					}
				}
			}
			else if (TextUtil.DD(keyType, "RSA PUBLIC"))
			{
				key = new RsaPublicKey(data, comment);
			}
			else if (TextUtil.DD(keyType, "DSA PUBLIC"))
			{
				key = new DsaPublicKey(data, comment);
			}
			else if (TextUtil.DD(keyType, "PUBLIC"))
			{
				key = DecodePublicKeyInfo(data, comment);
			}
			if (key == null)
			{
				string message = "Cannot open certificate store: the private key format is unknown.";
				throw new IdentifiedBase(271, message);
			}
			return key;
		}

		/// <summary>
		/// Decodes a PKCS8 structure, unwrapping an encrypted one first when isEncrypted is set.
		/// The result is RSA or DSA according to the algorithm OID. IdentifiedBase errors pass
		/// through unchanged, and any other exception becomes a 271 error carrying IdentifiedBase.x
		/// of the original.
		/// </summary>
		private static AsymmetricKey DecodePkcs8PrivateKey(byte[] data, bool isEncoded, bool isEncrypted, string password, string comment)
		{
			AsymmetricKey key = null;
			Asn1Reader asn = null;
			try
			{
				if (isEncoded)
				{
					data = CryptoHelper.UN(data);
				}
				if (isEncrypted)
				{
					asn = new Asn1Reader(data);
					// Positions in the encrypted structure: H(0).I(1) is the ciphertext, H(0).H(0)
					// the scheme OID, and under its H(1) come the key-derivation OID with salt and
					// iteration count, then the cipher OID with its IV.
					data = asn.H(0).I(1);
					string schemeOid = asn.H(0).H(0).C();
					string kdfOid = asn.H(0).H(0).H(1).H(0).C();
					Asn1Reader kdfParameters = asn.H(0).H(0).H(1).H(0).H(1);
					byte[] salt = kdfParameters.n();
					int iterations = kdfParameters.H();
					Asn1Reader cipherParameters = asn.H(0).H(0).H(1).H(1);
					string cipher = cipherParameters.C();
					byte[] iv = cipherParameters.n();
					// Only the key-derivation, scheme and cipher OIDs named in the error messages
					// are accepted. Any other combination fails before decryption is attempted.
					if (!kdfOid.Equals("1.2.840.113549.1.5.12") || !schemeOid.Equals("1.2.840.113549.1.5.13"))
					{
						throw new IdentifiedBase(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
					}
					if (!cipher.Equals("1.2.840.113549.3.7"))
					{
						throw new IdentifiedBase(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
					}
					cipher = "DES-EDE3-CBC";
					data = CryptoHelper.B(data, password, cipher, salt, false, "hmacsha1", iterations, iv);
				}
				asn = new Asn1Reader(data);
				asn.f();
				// The algorithm OID is read at H(1) here but at H(0) in DecodePublicKeyInfo, since
				// the two structures place it differently.
				string algorithmOid = asn.H(1).C();
				if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
				{
					key = new RsaPrivateKey(data, comment);
				}
				else if (algorithmOid.Equals("1.2.840.10040.4.1"))
				{
					key = new DsaPrivateKey(data, comment);
				}
				else
				{
					string message = "Cannot open certificate store: unknown algorithm OID: " + algorithmOid;
					throw new IdentifiedBase(271, message);
				}
			}
			catch (IdentifiedBase ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw new IdentifiedBase(271, "Failed to decode PKCS8 private key: " + IdentifiedBase.x(ex));
			}
			return key;
		}

		private static AsymmetricKey DecodePublicKeyInfo(byte[] data, string comment)
		{
			AsymmetricKey key = null;
			Asn1Reader asn = null;
			try
			{
				asn = new Asn1Reader(data);
				asn.f();
				string algorithmOid = asn.H(0).C();
				if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
				{
					key = new RsaPublicKey(data, comment);
				}
				else if (algorithmOid.Equals("1.2.840.10040.4.1"))
				{
					key = new DsaPublicKey(data, comment);
				}
				else
				{
					string message = "Cannot open certificate store: unknown algorithm OID: " + algorithmOid;
					throw new IdentifiedBase(271, message);
				}
			}
			catch (IdentifiedBase ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw new IdentifiedBase(271, "Failed to decode public key: " + IdentifiedBase.x(ex));
			}
			return key;
		}

		public virtual KeyDescriptor FindByNameAndKeyId(string issuer, string keyId)
		{
			KeyDescriptor descriptor = FindMatchingEntry(issuer, keyId, "", null);
			return descriptor;
		}

		public virtual KeyDescriptor FindBySubjectAndKey(string subject, byte[] rawBytes)
		{
			KeyDescriptor descriptor = FindMatchingEntry("", "", subject, rawBytes);
			return descriptor;
		}

		/// <summary>
		/// Two match modes. With issuer and keyId both non-empty, the last entry whose issuer
		/// equals it and whose key id equals it ignoring case is chosen. Otherwise "*" or a
		/// TextUtil.DD subject hit stops the scan, a case-insensitive substring hit is kept only if
		/// nothing matched yet, and a TextUtil.y raw-byte hit always replaces the current match.
		/// </summary>
		protected internal virtual KeyDescriptor FindMatchingEntry(string issuer, string keyId, string subject, byte[] rawBytes)
		{
			StoreEntry match = null;
			for (int index = 0; index < Entries.O(); index++)
			{
				StoreEntry entry = (StoreEntry)Entries.m(index);
				if (issuer.Length > 0 && keyId.Length > 0)
				{
					string entryIssuer = GetIssuer(entry.o);
					string entryKeyId = GetKeyId(entry.o);
					if (entryIssuer.Equals(issuer) && entryKeyId.ToUpper().Equals(keyId.ToUpper()))
					{
						match = entry;
					}
				}
				else
				{
					string entrySubject = GetSubject(entry.o);
					// If the subject is empty, IndexOf on any string returns 0, so the first entry
					// becomes the match. This happens when FindByNameAndKeyId is called with an
					// empty keyId.
					if (subject.Equals("*"))
					{
						match = entry;
						break;
					}
					else if (TextUtil.DD(entrySubject, subject))
					{
						match = entry;
						break;
					}
					if (match == null && entrySubject.ToLower().IndexOf(subject.ToLower()) > -1)
					{
						match = entry;
					}
					if (TextUtil.y(rawBytes, GetRawBytes(entry.o)))
					{
						match = entry;
					}
				}
			}
			KeyDescriptor descriptor = new KeyDescriptor();
			// A non-empty PublicKeyBlob takes priority over any matched certificate. The
			// descriptor then holds the blob, the key type label and three digests of the key
			// bytes.
			if (PublicKeyBlob != null && PublicKeyBlob.Length > 0)
			{
				descriptor.g(PublicKeyBlob);
				if (CurrentKey.Q() == 1)
				{
					descriptor.S("RSA_RSA");
				}
				else if (CurrentKey.Q() == 2)
				{
					descriptor.S("X957_DSA");
				}
				byte[] keyBytes;
				// When the block text matches the reader, the blob is decoded with CryptoHelper.Uc
				// before hashing; otherwise CryptoHelper.UN is used.
				RecordReader reader = CryptoHelper.ahk.I(TextUtil.wS(PublicKeyBlob));
				if (reader.x())
				{
					keyBytes = CryptoHelper.Uc(PublicKeyBlob);
				}
				else
				{
					keyBytes = CryptoHelper.UN(PublicKeyBlob);
				}
				descriptor.j(CryptoHelper.P("MD5", keyBytes));
				descriptor.K(CryptoHelper.P("SHA1", keyBytes));
				descriptor.y(CryptoHelper.P("SHA256", keyBytes));
				if (CurrentKey != null)
				{
					descriptor.n(CurrentKey.bu());
				}
			}
			else
			{
				// Certificate mode copies dates, issuer, key and signature details and digests of
				// the raw certificate bytes into the descriptor, and records the subject in
				// this.Subject.
				if (match != null)
				{
					this.Subject = GetSubject(match.o);
					byte[] certificateBytes = GetRawBytes(match.o);
					descriptor.g(certificateBytes);
					descriptor.I(FormatNotBefore(match.o));
					descriptor.U(FormatNotAfter(match.o));
					descriptor.p(GetExtensions(match.o));
					descriptor.E(GetIssuer(match.o));
					descriptor.w(match.K);
					descriptor.S(GetKeyAlgorithm(match.o));
					descriptor.n(GetKeySize(match.o));
					descriptor.D(GetKeyId(match.o));
					descriptor.f(GetSignatureAlgorithm(match.o));
					descriptor.x(this.Subject);
					descriptor.j(CryptoHelper.P("MD5", certificateBytes));
					descriptor.K(CryptoHelper.P("SHA1", certificateBytes));
					descriptor.y(CryptoHelper.P("SHA256", certificateBytes));
					descriptor.gr(GetVersionName(match.o));
					descriptor.H(match.v);
					descriptor.gg(match.amv);
				}
				else
				{
					// With neither a match nor a key the lookup fails with 272. With a key but no
					// match, an empty descriptor is returned.
					if (CurrentKey == null)
					{
						throw new IdentifiedBase(272, "Cannot find specified certificate.");
					}
				}
			}
			// OutputBytes is refreshed on every successful call, whichever branch ran.
			OutputBytes = descriptor.U();
			return descriptor;
		}

		public virtual void ImportFromFile(string fileName)
		{
			throw new IdentifiedBase(702, "Not implemented.");
		}

		protected internal byte[] GetRawBytes(CertificateRecord record)
		{
			byte[] bytes = TextUtil.C(record.H());
			return bytes;
		}

		/// <summary>
		/// A 13-character time value whose leading number is below 50 gets "20" prefixed, making it
		/// 15 characters before DateHelper.I parses it. For example, a leading 49 is prefixed,
		/// while 50 and above are left as they are.
		/// </summary>
		protected internal string FormatNotBefore(CertificateRecord record)
		{
			string value = record.N.r.c.W.T;
			if (value.Length == 13)
			{
				int year = TextUtil.K(TextUtil.G(value, 0, 2));
				if (year < 50)
				{
					value = "20" + value;
				}
			}
			DateTime date = DateHelper.I(value);
			string text = DateHelper.f(date, "dd-MMM-yyyy HH:mm:ss");
			return text;
		}

		protected internal string FormatNotAfter(CertificateRecord record)
		{
			string value = record.N.r.c.T.T;
			if (value.Length == 13)
			{
				int year = TextUtil.K(TextUtil.G(value, 0, 2));
				if (year < 50)
				{
					value = "20" + value;
				}
			}
			DateTime date = DateHelper.I(value);
			string text = DateHelper.f(date, "dd-MMM-yyyy HH:mm:ss");
			return text;
		}

		protected internal ObjectList GetExtensions(CertificateRecord record)
		{
			ObjectList extensions = new ObjectList();
			// Extensions are listed only when record.N.r.w.aaj holds. Each item's third argument
			// is true only when item.R.m() holds and its first byte is non-zero.
			if (record.N.r.w.aaj)
			{
				ExtensionCollection collection = new ExtensionCollection();
				collection.j(record.N.r.w.y);
				for (int i = 0; i < collection.U(); i++)
				{
					ExtensionItem item = (ExtensionItem)collection.E(i);
					extensions.Add(new ExtensionRecord(item.d.k, item.C.y, item.R.m() && (item.R.y[0] != 0)));
				}
			}
			return extensions;
		}

		/// <summary>
		/// Builds a comma-separated list of name=value pairs across all name entries and
		/// attributes. An attribute whose tag A is 30 goes to TextUtil.Da with UTF-16BE, and any
		/// other to TextUtil.wb. Values containing a comma are wrapped in double quotes, so "a, b"
		/// stays one field. A non-null CryptoHelper.U(name) replaces the attribute name.
		/// </summary>
		protected internal string GetIssuer(CertificateRecord record)
		{
			ObjectList names = record.N.r.t.J.v;
			string result = "";
			for (int i = 0; i < names.O(); i++)
			{
				NameEntry entry = (NameEntry)names.m(i);
				ObjectList attributes = entry.v;
				for (int k = 0; k < attributes.O(); k++)
				{
					NameAttribute attribute = (NameAttribute)attributes.m(k);
					string name = attribute.aou.k;
					string value = "";
					if (attribute.T.A == 30)
					{
						value = TextUtil.Da(attribute.T.y, "UTF-16BE");
					}
					else
					{
						value = TextUtil.wb(attribute.T.y);
					}
					if (value.IndexOf(",") >= 0)
					{
						value = "\"" + value + "\"";
					}
					if (CryptoHelper.U(name) != null)
					{
						name = CryptoHelper.U(name);
					}
					result += (result.Length > 0 ? ", " : "") + name + "=" + value;
				}
			}
			return result;
		}

		/// <summary>
		/// RSA and DSA key bytes are wrapped under their PUBLIC KEY label. Bytes with any other OID
		/// are converted to text unwrapped.
		/// </summary>
		protected internal static string GetPublicKeyPem(CertificateRecord record)
		{
			byte[] keyBytes = record.N.r.q.H();
			string algorithmOid = record.N.r.q.S.S.k;
			if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
			{
				keyBytes = TextUtil.V(keyBytes, "RSA PUBLIC KEY");
			}
			else if (algorithmOid.Equals("1.2.840.10040.4.1"))
			{
				keyBytes = TextUtil.V(keyBytes, "DSA PUBLIC KEY");
			}
			string text = TextUtil.wb(keyBytes);
			return text;
		}

		protected internal string GetKeyAlgorithm(CertificateRecord record)
		{
			string algorithmOid = record.N.r.q.S.S.k;
			string algorithm;
			if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
			{
				algorithm = "RSA_RSA";
			}
			else if (algorithmOid.Equals("1.2.840.10040.4.1"))
			{
				algorithm = "X957_DSA";
			}
			else
			{
				algorithm = "";
			}
			return algorithm;
		}

		protected internal int GetKeySize(CertificateRecord record)
		{
			PublicKeyInfo keyInfo = record.N.r.q.T;
			int size;
			if (keyInfo is RsaPublicKeyInfo)
			{
				size = RoundKeySize(((RsaPublicKeyInfo)keyInfo).q.y);
			}
			else if (keyInfo is DsaPublicKeyInfo)
			{
				size = RoundKeySize(((DsaPublicKeyInfo)keyInfo).y);
			}
			else
			{
				size = 0;
			}
			return size;
		}

		/// <summary>
		/// Rounds the BigNumber.s() count up to a multiple of 8, for example 1023 gives 1024 and
		/// 2048 stays 2048.
		/// </summary>
		private int RoundKeySize(byte[] value)
		{
			int bits = new BigNumber(value).s();
			int size = ((bits + 7) / 8) * 8;
			return size;
		}

		/// <summary>
		/// The uppercased Ns(16) string of the serial is left-padded with '0' to two characters per
		/// serial byte. For example, a three-byte serial with a four-character string gets two
		/// zeros.
		/// </summary>
		protected internal string GetKeyId(CertificateRecord record)
		{
			byte[] serial = record.N.r.J.y;
			string hex = new BigNumber(1, serial).Ns(16).ToUpper();
			for (int i = hex.Length; i < serial.Length * 2; i++)
			{
				hex = "0" + hex;
			}
			return hex;
		}

		/// <summary>
		/// Four OIDs map to fixed labels. Any other OID is named by CryptoHelper.UW.
		/// </summary>
		protected internal string GetSignatureAlgorithm(CertificateRecord record)
		{
			string algorithmOid = record.N.U.S.k;
			string algorithm;
			if (algorithmOid.Equals("1.3.14.3.2.29"))
			{
				algorithm = "sha1RSA";
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.1.5"))
			{
				algorithm = "RSA_SHA1RSA";
			}
			else if (algorithmOid.Equals("1.2.840.10040.4.3"))
			{
				algorithm = "DATA_STRUCTURE";
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.1.4"))
			{
				algorithm = "RSA_MD5";
			}
			else
			{
				algorithm = CryptoHelper.UW(algorithmOid);
			}
			return algorithm;
		}

		/// <summary>
		/// Builds the string with the same rules as GetIssuer but from the subject name. It is
		/// static, so the static parsing helpers can call it.
		/// </summary>
		protected internal static string GetSubject(CertificateRecord record)
		{
			ObjectList names = record.N.r.U.J.v;
			string result = "";
			for (int i = 0; i < names.O(); i++)
			{
				NameEntry entry = (NameEntry)names.m(i);
				ObjectList attributes = entry.v;
				for (int k = 0; k < attributes.O(); k++)
				{
					NameAttribute attribute = (NameAttribute)attributes.m(k);
					string name = attribute.aou.k;
					string value = "";
					if (attribute.T.A == 30)
					{
						value = TextUtil.Da(attribute.T.y, "UTF-16BE");
					}
					else
					{
						value = TextUtil.wb(attribute.T.y);
					}
					if (value.IndexOf(",") >= 0)
					{
						value = "\"" + value + "\"";
					}
					if (CryptoHelper.U(name) != null)
					{
						name = CryptoHelper.U(name);
					}
					result += (result.Length > 0 ? ", " : "") + name + "=" + value;
				}
			}
			return result;
		}

		protected internal string GetVersionName(CertificateRecord record)
		{
			string version;
			switch (((VersionHolder)record.N.r.f.r).v)
			{

				case 0:
				{
					version = "V1";
					break;
				}

				case 1:
				{
					version = "V2";
					break;
				}

				case 2:
				{
					version = "V3";
					break;
				}

				default:
				{
					version = "";
					break;
				}
			}
			return version;
		}

		/// <summary>
		/// Ignores both arguments; only CurrentKey is consulted.
		/// </summary>
		public virtual NativeKey GetNativeKey(string name, string password)
		{
			NativeKey key;
			if (CurrentKey != null)
			{
				key = CurrentKey.T();
			}
			else
			{
				key = null;
			}
			return key;
		}

		/// <summary>
		/// CurrentKey takes priority. Otherwise the scan has no early exit, so "*" ends on the last
		/// entry, an exact case-sensitive subject match replaces earlier choices, and a raw-byte
		/// hit overrides all. No match yields null through CreatePublicKey.
		/// </summary>
		public virtual NativePublicKey GetPublicKey(string subject, byte[] rawBytes)
		{
			NativePublicKey publicKey;
			if (CurrentKey != null)
			{
				publicKey = CurrentKey.y();
			}
			else
			{
				StoreEntry match = null;
				for (int i = 0; i < Entries.O(); i++)
				{
					StoreEntry entry = (StoreEntry)Entries.m(i);
					if (subject.Equals("*"))
					{
						match = entry;
					}
					else if (GetSubject(entry.o).Equals(subject))
					{
						match = entry;
					}
					else if (match == null && GetSubject(entry.o).IndexOf(subject) > -1)
					{
						match = entry;
					}
					if (TextUtil.y(rawBytes, GetRawBytes(entry.o)))
					{
						match = entry;
					}
				}
				publicKey = CreatePublicKey(match != null ? match.o : null);
			}
			return publicKey;
		}

		/// <summary>
		/// Builds a provider key from the certificate's RSA modulus and exponent, or from its DSA y
		/// value plus p, q and g parsed from the algorithm parameters. Any failure while building
		/// becomes error 280, and an unknown key info type is also 280.
		/// </summary>
		protected internal NativePublicKey CreatePublicKey(CertificateRecord record)
		{
			NativePublicKey publicKey;
			if (record == null)
			{
				return null;
			}
			publicKey = null;
			PublicKeyInfo keyInfo = record.N.r.q.T;
			if (keyInfo is RsaPublicKeyInfo)
			{
				try
				{
					AsymmetricProvider provider = AsymmetricProvider.T("RSA");
					BigNumber modulus = new BigNumber(1, ((RsaPublicKeyInfo)keyInfo).q.y);
					BigNumber exponent = new BigNumber(1, ((RsaPublicKeyInfo)keyInfo).O.y);
					publicKey = provider.c(new RsaPublicParams(modulus, exponent));
				}
				catch (Exception)
				{
					string message = "Could not validate key data.";
					throw new IdentifiedBase(280, message);
				}
			}
			else if (keyInfo is DsaPublicKeyInfo)
			{
				try
				{
					DsaParameters parameters = new DsaParameters();
					parameters.j(record.N.r.q.S.y.H());
					BigNumber y = new BigNumber(1, ((DsaPublicKeyInfo)keyInfo).y);
					BigNumber p = new BigNumber(1, parameters.r.y);
					BigNumber q = new BigNumber(1, parameters.a.y);
					BigNumber g = new BigNumber(1, parameters.M.y);
					IDsaParams dsaParams = new DsaPublicParams(y, p, q, g);
					AsymmetricProvider provider = AsymmetricProvider.T("DSA");
					publicKey = provider.c(dsaParams);
				}
				catch (Exception)
				{
					string message = "Could not validate key data.";
					throw new IdentifiedBase(280, message);
				}
			}
			else
			{
				throw new IdentifiedBase(280, "Unrecognized public key format.");
			}
			return publicKey;
		}

		/// <summary>
		/// Uses the same selection as GetPublicKey, but a matched certificate here wins over
		/// CurrentKey. Key type 1 or 2 picks the RSA or DSA label for the wrapper. With neither a
		/// match nor a key, StoreBase.aav is converted unwrapped.
		/// </summary>
		public virtual string ExportPublicKey(string subject, byte[] rawBytes)
		{
			StoreEntry match = null;
			for (int i = 0; i < Entries.O(); i++)
			{
				StoreEntry entry = (StoreEntry)Entries.m(i);
				if (subject.Equals("*"))
				{
					match = entry;
				}
				else if (GetSubject(entry.o).Equals(subject))
				{
					match = entry;
				}
				else if (match == null && GetSubject(entry.o).IndexOf(subject) > -1)
				{
					match = entry;
				}
				if (TextUtil.y(rawBytes, GetRawBytes(entry.o)))
				{
					match = entry;
				}
			}
			byte[] keyBytes = StoreBase.aav;
			NativePublicKey publicKey = null;
			string algorithm = "";
			if (match != null && match.o != null)
			{
				publicKey = CreatePublicKey(match.o);
				algorithm = GetKeyAlgorithm(match.o);
			}
			else if (CurrentKey != null)
			{
				publicKey = CurrentKey.y();
				if (CurrentKey.Q() == 1)
				{
					algorithm = "RSA_RSA";
				}
				else if (CurrentKey.Q() == 2)
				{
					algorithm = "X957_DSA";
				}
			}
			if (publicKey != null)
			{
				keyBytes = publicKey.v();
			}
			if (algorithm.Equals("RSA_RSA"))
			{
				keyBytes = TextUtil.V(keyBytes, "RSA PUBLIC KEY");
			}
			else if (algorithm.Equals("X957_DSA"))
			{
				keyBytes = TextUtil.V(keyBytes, "DSA PUBLIC KEY");
			}
			string text = TextUtil.wb(keyBytes);
			return text;
		}

		/// <summary>
		/// Ignores name and password. Returns null when there is no key or when any step throws,
		/// and wraps the bytes only for key types 1 and 2.
		/// </summary>
		public virtual string ExportPrivateKey(string name, string password)
		{
			NativeKey key;
			try
			{
				if (CurrentKey == null)
				{
					return null;
				}
				key = CurrentKey.T();
				byte[] keyBytes = StoreBase.aav;
				if (key != null)
				{
					keyBytes = key.v();
				}
				int keyType = GetKeyType();
				switch (keyType)
				{

					case 1:
					{
						keyBytes = TextUtil.V(keyBytes, "RSA PRIVATE KEY");
						break;
					}

					case 2:
					{
						keyBytes = TextUtil.V(keyBytes, "DSA PRIVATE KEY");
						break;
					}
				}
				string text = TextUtil.wb(keyBytes);
				return text;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public virtual bool HasPrivateKey(string subject)
		{
			try
			{
				if (CurrentKey == null)
				{
					return false;
				}
				return !(CurrentKey.T() == null);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public virtual string GetPassphraseHint(string subject)
		{
			return "";
		}

		/// <summary>
		/// Returns -1 when only certificates are loaded, 0 when nothing is, and otherwise
		/// CurrentKey.Q(), where 1 and 2 are treated as RSA and DSA throughout this file.
		/// </summary>
		public virtual int GetKeyType()
		{
			int keyType;
			if (CurrentKey == null)
			{
				if (Entries.O() > 0)
				{
					keyType = -1;
				}
				else
				{
					keyType = 0;
				}
			}
			else
			{
				keyType = CurrentKey.Q();
			}
			return keyType;
		}

		/// <summary>
		/// Starts from the last entry whose stored subject equals the argument, or from the first
		/// entry when none does. An empty store yields an empty array.
		/// </summary>
		public virtual X509Certificate[] GetCertificateChain(string subject)
		{
			ObjectList chain = new ObjectList();
			CertificateRecord record = null;
			for (int i = 0; i < Entries.O(); i++)
			{
				StoreEntry entry = (StoreEntry)Entries.m(i);
				if (entry.K.Equals(subject))
				{
					record = entry.o;
				}
			}
			if (record == null && (Entries.O() > 0))
			{
				record = ((StoreEntry)Entries.m(0)).o;
			}
			if (record != null)
			{
				chain.Add(new X509Certificate(TextUtil.V(GetRawBytes(record), "CERTIFICATE")));
				AppendIssuerChain(record, chain);
			}
			X509Certificate[] certificates = (X509Certificate[])chain.ToArray(typeof(X509Certificate));
			return certificates;
		}

		/// <summary>
		/// Stops at a certificate whose subject equals its issuer. Otherwise it tries each entry
		/// whose subject equals the issuer: a candidate is added and the walk continues from it
		/// only when CryptoHelper.t accepts it. A CryptographicException just moves on to the next
		/// candidate, and if none passes, the chain ends there.
		/// </summary>
		private void AppendIssuerChain(CertificateRecord record, ObjectList chain)
		{
			string subject = GetSubject(record);
			string issuer = GetIssuer(record);
			if (subject.Equals(issuer))
			{
				return;
			}
			for (int i = 0; i < Entries.O(); i++)
			{
				StoreEntry entry = (StoreEntry)Entries.m(i);
				string entrySubject = GetSubject(entry.o);
				if (issuer.Equals(entrySubject))
				{
					X509Certificate certificate = new X509Certificate(TextUtil.V(GetRawBytes(entry.o), "CERTIFICATE"));
					try
					{
						if (CryptoHelper.t(record.N, certificate))
						{
							chain.Add(certificate);
							AppendIssuerChain(entry.o, chain);
							return;
						}
					}
					catch (CryptographicException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Reports every entry in Entries order, including synthesized self-signed records, always
		/// with false as the last argument.
		/// </summary>
		public virtual void WriteCertificates(ICertificateSink sink)
		{
			for (int i = 0; i < Entries.O(); i++)
			{
				CertificateRecord record = ((StoreEntry)Entries.m(i)).o;
				sink.E(TextUtil.V(GetRawBytes(record), "CERTIFICATE"), GetSubject(record), GetIssuer(record), GetKeyId(record), false);
			}
		}

		/// <summary>
		/// This method and the other mutating or native-handle members below throw error 702
		/// unconditionally, so the store is read-only through this interface.
		/// </summary>
		public virtual void AddCertificateEntry(string name, int flags, int type, X509Certificate certificate, KeyDescriptor descriptor, ObjectList chain, string password, int options, string comment)
		{
			throw new IdentifiedBase(702, "Functionality not available");
		}

		public virtual void RemoveEntry(string name, string keyId)
		{
			throw new IdentifiedBase(702, "Functionality not available");
		}

		public virtual void SetEntryAttribute(string name, string attribute, string value, int options)
		{
			throw new IdentifiedBase(702, "Functionality not available");
		}

		public virtual void AddPrivateKey(byte[] data, string name, string password, int options)
		{
			throw new IdentifiedBase(702, "Functionality not available");
		}

		public virtual void CreateEntry(string name, int flags, int type, X509Certificate certificate, KeyDescriptor descriptor, ObjectList chain, string password, int options, string comment)
		{
			throw new IdentifiedBase(702, "Functionality not available");
		}

		public virtual string SignBuffer(byte[] data, long offset, int length)
		{
			throw new IdentifiedBase(702, "Functionality not available");
		}

		public virtual IntPtr GetNativeHandle()
		{
			throw new IdentifiedBase(702, "Functionality not available");
		}

		public virtual void SetNativeHandle(IntPtr handle)
		{
			throw new IdentifiedBase(702, "Functionality not available");
		}
	}
}
