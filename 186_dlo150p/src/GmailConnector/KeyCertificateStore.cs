/*
 * Loads one blob of store data, chosen by an integer store type, into an in-memory list of
 * certificates and at most one key, then answers lookups, exports and key queries from that state.
 * LoadData records the label and type and hands the bytes to ParseStoreData. ParseStoreData walks
 * text blocks, an SSH2 public blob, a PPK file or XML key values, and sends key bodies through
 * DecodeKey, which picks the PKCS#8, SubjectPublicKeyInfo, SSH2 or legacy decoders. When a key
 * arrives without any certificate, a self-signed certificate is built for it, so certificate
 * lookups still find an entry. FindEntry, GetPublicKeyInfo, the export methods and
 * GetCertificateChain only read the fields that LoadData filled, so LoadData has to run first.
 * Many interface members throw code 702.
 */
using System;

namespace GmailConnector
{
	internal class KeyCertificateStore: CertificateStoreBase, ICertificateStore
	{
		/// <summary>
		/// Holds the key decoded by the latest key block. Each later key block overwrites it, so
		/// the last one wins. It stays null when the data held only certificates.
		/// </summary>
		protected internal PublicKeyHandle primaryKey = null;

		/// <summary>
		/// Passed as the keyPassword argument to every key object built here. It is separate from
		/// label, which is what serves as the decryption passphrase.
		/// </summary>
		protected internal string password = "";

		/// <summary>
		/// Set by LoadData. It is passed as the passphrase for encrypted keys. For blocks that have
		/// no begin label, a non-empty label also makes them count as PRIVATE.
		/// </summary>
		protected internal string label = "";

		/// <summary>
		/// Holds CertificateEntry items in load order. Lookups walk it by index, and the
		/// self-signed entry from ParseStoreData is appended after every parsed certificate.
		/// </summary>
		protected internal CertificateList certificates = new CertificateList();

		/// <summary>
		/// Written only by FindEntry when it matches a certificate, and holds that certificate's
		/// subject name.
		/// </summary>
		protected internal string subjectName = "";

		protected internal int formatCode = 0;

		/// <summary>
		/// Keeps the V() output of the most recent FindEntry result.
		/// </summary>
		protected internal byte[] resultBytes = CertificateStoreBase.acl;

		protected internal byte[] privateBlob = CertificateStoreBase.acl;

		/// <summary>
		/// Filled from PUBLIC blocks and SSH2 public data. Once it holds bytes, FindEntry describes
		/// the key rather than any certificate.
		/// </summary>
		protected internal byte[] publicBlob = CertificateStoreBase.acl;

		/// <summary>
		/// Keeps the text of the textual store types (6, 8, 13, 14, 16) before KeyCodec.Gk is
		/// applied to it.
		/// </summary>
		protected internal string pemText = null;

		/// <summary>
		/// Gives the base class a new object of its own on each construction.
		/// </summary>
		protected internal KeyCertificateStore()
			: base(new object())
		{
		}

		/// <summary>
		/// Label and type must be set before parsing, because ParseStoreData reads label as the
		/// passphrase and uses it to pick the key kind.
		/// </summary>
		public virtual void LoadData(int storeType, byte[] storeData, string storeLabel)
		{
			label = storeLabel;
			formatCode = storeType;
			ParseStoreData(storeType, storeData);
		}

		public virtual void ClearPemText()
		{
			pemText = null;
		}

		private void ParseStoreData(int storeType, byte[] data)
		{
			// The text form is used for block matching. It is rebuilt below whenever the data is
			// transformed.
			string text = TextUtil.yg(data);
			// For these types the raw text is kept in pemText, passed through KeyCodec.Gk, and
			// converted to text again, so all later branches see the transformed bytes.
			if (storeType == 6 || storeType == 8 || storeType == 13 || storeType == 14 || storeType == 16)
			{
				pemText = text;
				data = KeyCodec.Gk(text);
				text = TextUtil.yg(data);
			}
			// Returns early, loading nothing, when TextUtil.yr accepts the text.
			if (TextUtil.yr(text))
			{
				return;
			}
			// Counts the certificates already present, so the self-signed fallback at the end only
			// fires when this call added none.
			int countBefore = certificates.d();
			// Block-style data is handled in the loop below. Anything that does not match falls
			// through to the type-specific branches in the else part.
			KeyBlockReader reader = KeyCodec.I.N(text);
			if (reader.V())
			{
				do
				{
					string block = reader.V(0);
					string beginLabel = reader.V(3);
					string keyType = reader.V(5);
					string keyKind = reader.V(7);
					string headers = reader.V(8);
					string body = reader.V(9);
					// A block with no begin label gets its kind from the store type. Types 6–9
					// reject it. Types 10 and 13 prefix "SSH2 " to keyKind. The label then forces
					// PRIVATE when non-empty and PUBLIC otherwise.
					if (beginLabel == null || beginLabel.Length == 0)
					{
						switch (storeType)
						{
							case 6:
							case 7:
							case 8:
							case 9:
								throw new ImapException(271, "Cannot open certificate store: public key encoding method is unknown.");
							case 10:
							case 13:
								keyType = "SSH2 " + keyKind;
								break;
						}
						if (label != null && label.Length > 0)
						{
							keyKind = "PRIVATE";
						}
						else
						{
							keyKind = "PUBLIC";
						}
					}
					// Certificate blocks add an entry, and every other block is treated as a key.
					// A store can therefore mix certificates with keys, and each key block
					// replaces primaryKey.
					if (beginLabel != null && TextUtil.Xq(beginLabel, "CERTIFICATE"))
					{
						CertificateEntry entry = new CertificateEntry();
						entry.x = LoadCertificate(KeyCodec.GH(TextUtil.ya(body)));
						entry.Y = GetSubjectName(entry.x);
						certificates.Add(entry);
					}
					else
					{
						if (TextUtil.Xq(keyKind, "PUBLIC"))
						{
							// Keeps the whole block text as bytes, not only its body, so FindEntry
							// can later match it again with the same reader.
							publicBlob = TextUtil.ya(block);
						}
						primaryKey = DecodePemKey(body, label, headers, keyKind, keyType, password);
					}
				}
				while (reader.X());
			}
			else
			{
				// Types 8 and 9 with no blocks are read as one raw certificate. Any ImapException
				// is rewrapped with code 271 and "Invalid certificate.".
				if (storeType == 8 || storeType == 9)
				{
					try
					{
						CertificateEntry entry = new CertificateEntry();
						entry.x = LoadCertificate(KeyCodec.GH(data));
						entry.Y = GetSubjectName(entry.x);
						certificates.Add(entry);
					}
					catch (ImapException error)
					{
						throw new ImapException(error, 271, "Invalid certificate.");
					}
				}
				else
				{
					if (storeType == 13 || storeType == 10)
					{
						// SSH2 public data may sit inside a wrapper. If the second reader matches,
						// element 2 becomes the key bytes. Otherwise the data is used as it
						// stands.
						reader = KeyCodec.Y.N(text);
						if (reader.V())
						{
							text = reader.V(2);
							data = TextUtil.ya(text);
						}
						publicBlob = data;
						primaryKey = DecodeKey(data, "", "", "PUBLIC", "SSH2 PUBLIC", password);
					}
					else
					{
						// Types 14 and 15 must match the PPK reader, or loading fails with code
						// 271.
						if (storeType == 14 || storeType == 15)
						{
							reader = KeyCodec.d.N(text);
							if (reader.V())
							{
								primaryKey = ReadPuttyKey(reader, label, password);
							}
							else
							{
								throw new ImapException(271, "Cannot open certificate store: PPK encoding method is unknown.");
							}
						}
						else
						{
							if (storeType == 16 || storeType == 17)
							{
								// Only a substring test picks the XML path. The document is then
								// scanned recursively, filling certificates directly and gathering
								// keys into a separate list.
								if (text.IndexOf("DSAKeyValue") >= 0 || text.IndexOf("RSAKeyValue") >= 0 || text.IndexOf("X509Data") >= 0)
								{
									Yq document = new Yq(null, new object());
									document.L(true);
									document.U(text);
									CertificateList keys = new CertificateList();
									ReadXmlKeys(document.ajm, password, certificates, keys);
									// It fails only when neither a certificate nor a key was
									// found. Of several XML keys, only the first becomes
									// primaryKey.
									if (certificates.d() <= 0 && keys.d() <= 0)
									{
										throw new ImapException(271, "Cannot open certificate store: XML encoding method is unknown.");
									}
									if (keys.d() > 0)
									{
										primaryKey = (PublicKeyHandle)keys.c(0);
									}
								}
								else
								{
									throw new ImapException(271, "Cannot open certificate store: XML encoding method is unknown.");
								}
							}
							else
							{
								// Any store type not named above ends up here.
								string message = "Cannot open certificate store: could not read store data.";
								throw new ImapException(271, message);
							}
						}
					}
				}
			}
			// A key with a private part but no new certificate gets a generated self-signed
			// certificate. It is flagged through awv, so callers that look it up always get a
			// certificate record.
			if (certificates.d() == countBefore && primaryKey != null && primaryKey.N() != null)
			{
				CertificateEntry entry = new CertificateEntry();
				entry.x = CreateSelfSignedCertificate(primaryKey);
				string fingerprint = TextUtil.N(GetDerBytes(entry.x));
				entry.Y = GetSubjectName(entry.x);
				entry.awv = true;
				certificates.Add(entry);
			}
		}

		/// <summary>
		/// Builds a key pair object from the key's private and public parts and issues a
		/// certificate for it. Type 2 keys go through KeyCodec.g and all others through KeyCodec.y.
		/// The subject is "CN=pem_key_" followed by TextUtil.W(), and the remaining arguments are
		/// 1, 365 and "SHA1".
		/// </summary>
		private static X509Cert CreateSelfSignedCertificate(PublicKeyHandle key)
		{
			X509Cert certificate = new X509Cert();
			object keyPair = null;
			if (key.y() == 2)
			{
				keyPair = KeyCodec.g((UO)key.N(), (Ut)key.S());
			}
			else
			{
				keyPair = KeyCodec.y((Up)key.N(), (Uf)key.S());
			}
			try
			{
				certificate.o = KeyCodec.C(keyPair, "CN=pem_key_" + TextUtil.W(), 1, 365, (byte[])null, (DateTime?)null, "SHA1");
			}
			catch (System.Security.Cryptography.CryptographicException error)
			{
				throw new ImapException(error);
			}
			return certificate;
		}

		/// <summary>
		/// Wraps DER bytes in a new X509Cert. Parse failures surface from certificate.e.
		/// </summary>
		private static X509Cert LoadCertificate(byte[] derData)
		{
			X509Cert certificate = new X509Cert();
			certificate.e(derData);
			return certificate;
		}

		/// <summary>
		/// Walks the XML tree depth-first. X509Data, RSAKeyValue and DSAKeyValue nodes are consumed
		/// and not searched further. Every other node is recursed into, and a null node ends the
		/// walk.
		/// </summary>
		private static void ReadXmlKeys(at node, string keyPassword, CertificateList certificateList, CertificateList keyList)
		{
			if (node == null)
			{
				return;
			}
			if (node.K("X509Data"))
			{
				// Only the first X509Certificate child is read. An X509Data node without one adds
				// nothing.
				at certificateNode = node.U("X509Certificate");
				if (certificateNode != null)
				{
					CertificateEntry entry = new CertificateEntry();
					entry.x = LoadCertificate(TextUtil.o(certificateNode.g()));
					entry.Y = GetSubjectName(entry.x);
					certificateList.Add(entry);
				}
			}
			else
			{
				if (node.K("RSAKeyValue"))
				{
					System.Security.Cryptography.RSAParameters rsaParameters = new System.Security.Cryptography.RSAParameters();
					// Children are matched by element name, and unknown names are ignored. Any
					// missing RSA field stays null in the parameters handed to qp.
					for (int index = 0; index < node.K(); index++)
					{
						at child = node.h(index);
						if (child.K("Modulus"))
						{
							rsaParameters.Modulus = TextUtil.o(child.g());
						}
						else
						{
							if (child.K("Exponent"))
							{
								rsaParameters.Exponent = TextUtil.o(child.g());
							}
							else
							{
								if (child.K("D"))
								{
									rsaParameters.D = TextUtil.o(child.g());
								}
								else
								{
									if (child.K("P"))
									{
										rsaParameters.P = TextUtil.o(child.g());
									}
									else
									{
										if (child.K("Q"))
										{
											rsaParameters.Q = TextUtil.o(child.g());
										}
										else
										{
											if (child.K("DP"))
											{
												rsaParameters.DP = TextUtil.o(child.g());
											}
											else if (child.K("DQ"))
											{
												rsaParameters.DQ = TextUtil.o(child.g());
											}
											else if (child.K("InverseQ"))
											{
												rsaParameters.InverseQ = TextUtil.o(child.g());
											}
										}
									}
								}
							}
						}
					}
					// Exactly one key object is added for each RSAKeyValue node, whatever fields
					// were present.
					keyList.Add(new qp(rsaParameters, keyPassword));
				}
				else
				{
					if (node.K("DSAKeyValue"))
					{
						System.Security.Cryptography.DSAParameters dsaParameters = new System.Security.Cryptography.DSAParameters();
						// The DSA fields P, Q, G, Y and X are filled the same way, and absent
						// fields stay null.
						for (int index = 0; index < node.K(); index++)
						{
							at child = node.h(index);
							if (child.K("P"))
							{
								dsaParameters.P = TextUtil.o(child.g());
							}
							else
							{
								if (child.K("Q"))
								{
									dsaParameters.Q = TextUtil.o(child.g());
								}
								else
								{
									if (child.K("G"))
									{
										dsaParameters.G = TextUtil.o(child.g());
									}
									else
									{
										if (child.K("Y"))
										{
											dsaParameters.Y = TextUtil.o(child.g());
										}
										else
										{
											if (child.K("X"))
											{
												dsaParameters.X = TextUtil.o(child.g());
											}
										}
									}
								}
							}
						}
						keyList.Add(new qN(dsaParameters, keyPassword));
					}
					else
					{
						for (int index = 0; index < node.K(); index++)
						{
							ReadXmlKeys(node.h(index), keyPassword, certificateList, keyList);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the encryption name (element 3), the public text (6) and the private text (8). The
		/// private part goes through KeyCodec.u with the passphrase and encryption name. The
		/// algorithm name read from the public part chooses qf for ssh-rsa or qL for ssh-dss, and
		/// anything else fails with code 271. ParseStoreData passes label as the passphrase here
		/// and password as keyPassword.
		/// </summary>
		private static PublicKeyHandle ReadPuttyKey(KeyBlockReader reader, string passphrase, string keyPassword)
		{
			string encryption = reader.V(3);
			string publicText = reader.V(6);
			string privateText = reader.V(8);
			qb privateReader = new qb(KeyCodec.u(KeyCodec.GH(TextUtil.ya(privateText)), passphrase, encryption));
			qb publicReader = new qb(KeyCodec.GH(TextUtil.ya(publicText)));
			string algorithm = "";
			try
			{
				algorithm = publicReader.h();
			}
			catch (ImapException error)
			{
				string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
				throw new ImapException(error, 271, message);
			}
			if (TextUtil.Xq(algorithm, "ssh-rsa"))
			{
				return new qf(publicReader, privateReader, keyPassword);
			}
			if (TextUtil.Xq(algorithm, "ssh-dss"))
			{
				return new qL(publicReader, privateReader, keyPassword);
			}
			throw new ImapException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
		}

		/// <summary>
		/// Converts the block body with TextUtil.ya before calling DecodeKey. ParseStoreData uses
		/// it for PEM-style blocks.
		/// </summary>
		private static PublicKeyHandle DecodePemKey(string body, string passphrase, string headers, string keyKind, string keyType, string keyPassword)
		{
			PublicKeyHandle key = DecodeKey(TextUtil.ya(body), passphrase, headers, keyKind, keyType, keyPassword);
			return key;
		}

		/// <summary>
		/// Dispatches on keyType: SSH2 encrypted private, SSH2 public, then private or public PEM
		/// forms. DEK-Info headers add a cipher and IV. Any case that leaves key null ends in the
		/// code 271 error at the bottom, for public keys too.
		/// </summary>
		private static PublicKeyHandle DecodeKey(byte[] keyData, string passphrase, string headers, string keyKind, string keyType, string keyPassword)
		{
			byte[] iv = null;
			string cipher = null;
			bool isPrivate = keyKind != null && TextUtil.Xq(keyKind, "PRIVATE");
			PublicKeyHandle key = null;
			// Only a DEK-Info header matters. For example, "DES-EDE3-CBC,…" sets cipher to
			// "DES-EDE3-CBC", and the text after the comma goes through TextUtil.ya and
			// TextUtil.q(8, …) to become iv.
			if (headers != null && headers.Length > 0)
			{
				KeyBlockReader headerReader = KeyCodec.Q.N(headers);
				if (headerReader.V())
				{
					do
					{
						string name = headerReader.V(1);
						string value = headerReader.V(2);
						if (value != null && value.Length > 0)
						{
							value = value.Trim();
							if (TextUtil.Xq(name, "DEK-Info"))
							{
								string[] parts = TextUtil.P(value, ",", true);
								cipher = parts[0];
								iv = TextUtil.q(8, TextUtil.ya(parts[1]));
							}
						}
					}
					while (headerReader.X());
				}
			}
			// Applied once here to every key form. That is why the PKCS#8 call below passes isPem
			// as false.
			keyData = KeyCodec.GH(keyData);
			if (TextUtil.Xq(keyType, "SSH2 ENCRYPTED PRIVATE"))
			{
				qb blobReader = new qb(keyData);
				// The blob must begin with this exact integer, or the data is rejected. The length
				// field after it is read only to advance the reader.
				if (blobReader.U() != 1064303083)
				{
					string message = "Cannot open certificate store: invalid header in \"" + keyType + "\" data.";
					throw new ImapException(271, message);
				}
				int blobLength = blobReader.U();
				string keyAlgorithm = blobReader.h();
				cipher = blobReader.h();
				keyData = blobReader.K();
				// The SSH2 payload is decrypted with the label-derived passphrase and the cipher
				// named inside the blob, with a null IV.
				keyData = KeyCodec.N(keyData, passphrase, cipher, (byte[])null, true);
				// Lowercased so that the prefix tests below ignore the case of the stored
				// algorithm string.
				keyAlgorithm = keyAlgorithm.ToLower();
				if (keyAlgorithm.StartsWith("if-modn{sign{rsa"))
				{
					key = new qi(keyData, keyPassword);
				}
				else
				{
					if (keyAlgorithm.StartsWith("dl-modp{sign{dsa"))
					{
						key = new qD(keyData, keyPassword);
					}
				}
			}
			else
			{
				// SSH2 public blobs begin with an algorithm name: ssh-rsa builds qq, ssh-dss
				// builds qe, and any other name fails.
				if (TextUtil.Xq(keyType, "SSH2 PUBLIC"))
				{
					qb publicReader = new qb(keyData);
					string algorithm = "";
					try
					{
						algorithm = publicReader.h();
					}
					catch (ImapException error)
					{
						string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
						throw new ImapException(error, 271, message);
					}
					if (TextUtil.Xq(algorithm, "ssh-rsa"))
					{
						key = new qq(publicReader, keyPassword);
					}
					else
					{
						if (TextUtil.Xq(algorithm, "ssh-dss"))
						{
							key = new qe(publicReader, keyPassword);
						}
						else
						{
							string message = "Cannot open certificate store: unrecognized SSH public key algorithm.";
							throw new ImapException(271, message);
						}
					}
				}
				else
				{
					if (isPrivate)
					{
						// Only the plain "PRIVATE" and "ENCRYPTED PRIVATE" labels without DEK-Info
						// go to PKCS#8. "RSA PRIVATE" and "DSA PRIVATE" go through KeyCodec.N
						// below even when cipher and iv are null.
						if (cipher == null && iv == null && (TextUtil.Xq(keyType, "ENCRYPTED PRIVATE") || TextUtil.Xq(keyType, "PRIVATE")))
						{
							key = DecodePkcs8PrivateKey(keyData, false, TextUtil.Xq(keyType, "ENCRYPTED PRIVATE"), passphrase, keyPassword);
						}
						else
						{
							keyData = KeyCodec.N(keyData, passphrase, cipher, iv, false);
							if (TextUtil.Xq(keyType, "RSA PRIVATE"))
							{
								key = new qj(keyData, keyPassword);
							}
							else
							{
								if (TextUtil.Xq(keyType, "DSA PRIVATE"))
								{
									key = new qv(keyData, keyPassword);
								}
							}
						}
					}
					else
					{
						// RSA PUBLIC and DSA PUBLIC build their key objects directly. A bare
						// PUBLIC label is read as SubjectPublicKeyInfo, which carries its own
						// algorithm OID.
						if (TextUtil.Xq(keyType, "RSA PUBLIC"))
						{
							key = new qG(keyData, keyPassword);
						}
						else
						{
							if (TextUtil.Xq(keyType, "DSA PUBLIC"))
							{
								key = new qr(keyData, keyPassword);
							}
							else
							{
								if (TextUtil.Xq(keyType, "PUBLIC"))
								{
									key = DecodePublicKeyInfo(keyData, keyPassword);
								}
							}
						}
					}
				}
			}
			if (key == null)
			{
				string message = "Cannot open certificate store: the private key format is unknown.";
				throw new ImapException(271, message);
			}
			return key;
		}

		/// <summary>
		/// For encrypted data, it reads the scheme OID, the derivation OID with its salt and
		/// iteration count, and the cipher OID with its IV. It accepts only PBES2 with PBKDF2 and
		/// DES-EDE3-CBC, then decrypts with HMAC-SHA1 and that iteration count. The decrypted or
		/// plain PrivateKeyInfo is then classified by the OID at element 1, because element 0 is
		/// the version. rsaEncryption maps to qj and the DSA OID maps to qv.
		/// </summary>
		private static PublicKeyHandle DecodePkcs8PrivateKey(byte[] keyData, bool isPem, bool isEncrypted, string passphrase, string keyPassword)
		{
			PublicKeyHandle key = null;
			iO sequence = null;
			try
			{
				if (isPem)
				{
					keyData = KeyCodec.GH(keyData);
				}
				if (isEncrypted)
				{
					sequence = new iO(keyData);
					keyData = sequence.V(0).b(1);
					string schemeOid = sequence.V(0).V(0).T();
					string derivationOid = sequence.V(0).V(0).V(1).V(0).T();
					iO derivationParameters = sequence.V(0).V(0).V(1).V(0).V(1);
					byte[] salt = derivationParameters.j();
					int iterations = derivationParameters.i();
					iO encryptionScheme = sequence.V(0).V(0).V(1).V(1);
					string cipherOid = encryptionScheme.T();
					byte[] iv = encryptionScheme.j();
					if (!derivationOid.Equals("1.2.840.113549.1.5.12") || !schemeOid.Equals("1.2.840.113549.1.5.13"))
					{
						throw new ImapException(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
					}
					if (!cipherOid.Equals("1.2.840.113549.3.7"))
					{
						throw new ImapException(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
					}
					cipherOid = "DES-EDE3-CBC";
					// The decrypted bytes replace keyData, so the same algorithm check below
					// serves both the encrypted and the plain input.
					keyData = KeyCodec.D(keyData, passphrase, cipherOid, salt, false, "hmacsha1", iterations, iv);
				}
				sequence = new iO(keyData);
				sequence.U();
				string algorithmOid = sequence.V(1).T();
				if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
				{
					key = new qj(keyData, keyPassword);
				}
				else
				{
					if (algorithmOid.Equals("1.2.840.10040.4.1"))
					{
						key = new qv(keyData, keyPassword);
					}
					else
					{
						string message = "Cannot open certificate store: unknown algorithm OID: " + algorithmOid;
						throw new ImapException(271, message);
					}
				}
			}
			catch (ImapException error)
			{
				throw error;
			}
			catch (System.Exception error)
			{
				throw new ImapException(271, "Failed to decode PKCS8 private key: " + ImapException.g(error));
			}
			return key;
		}

		/// <summary>
		/// In SubjectPublicKeyInfo the algorithm is element 0, unlike element 1 in PKCS#8.
		/// rsaEncryption builds qG, the DSA OID builds qr, and any other OID fails with code 271.
		/// </summary>
		private static PublicKeyHandle DecodePublicKeyInfo(byte[] keyData, string keyPassword)
		{
			PublicKeyHandle key = null;
			iO sequence = null;
			try
			{
				sequence = new iO(keyData);
				sequence.U();
				string algorithmOid = sequence.V(0).T();
				if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
				{
					key = new qG(keyData, keyPassword);
				}
				else
				{
					if (algorithmOid.Equals("1.2.840.10040.4.1"))
					{
						key = new qr(keyData, keyPassword);
					}
					else
					{
						string message = "Cannot open certificate store: unknown algorithm OID: " + algorithmOid;
						throw new ImapException(271, message);
					}
				}
			}
			catch (ImapException error)
			{
				throw error;
			}
			catch (System.Exception error)
			{
				throw new ImapException(271, "Failed to decode public key: " + ImapException.g(error));
			}
			return key;
		}

		/// <summary>
		/// Issuer-and-serial lookup. Because subject is passed as "", FindEntry's subject branch
		/// applies whenever issuer or serial is empty, and then the empty subject matches the first
		/// certificate by substring.
		/// </summary>
		public virtual vk Find(string issuer, string serial)
		{
			vk result = FindEntry(issuer, serial, "", null);
			return result;
		}

		/// <summary>
		/// Subject or DER lookup. Empty issuer and serial always route FindEntry into its subject
		/// branch.
		/// </summary>
		public virtual vk FindByKey(string subject, byte[] certificateBytes)
		{
			vk result = FindEntry("", "", subject, certificateBytes);
			return result;
		}

		/// <summary>
		/// When both issuer and serial are non-empty, the issuer must equal exactly and the serial
		/// is compared after ToUpper, with no early exit, so the last match wins. Otherwise "*"
		/// takes the first entry, a TextUtil.Xq subject match stops the search, the first entry
		/// whose subject contains the subject (ignoring case) is kept, and an entry whose DER bytes
		/// pass TextUtil.z replaces any earlier match.
		/// </summary>
		protected internal virtual vk FindEntry(string issuer, string serial, string subject, byte[] certificateBytes)
		{
			CertificateEntry match = null;
			for (int index = 0; index < certificates.d(); index++)
			{
				CertificateEntry entry = (CertificateEntry)certificates.c(index);
				if (issuer.Length > 0 && serial.Length > 0)
				{
					string entryIssuer = GetIssuerName(entry.x);
					string entrySerial = GetSerialHex(entry.x);
					if (entryIssuer.Equals(issuer) && entrySerial.ToUpper().Equals(serial.ToUpper()))
					{
						match = entry;
					}
				}
				else
				{
					string entrySubject = GetSubjectName(entry.x);
					if (subject.Equals("*"))
					{
						match = entry;
						break;
					}
					else
					{
						if (TextUtil.Xq(entrySubject, subject))
						{
							match = entry;
							break;
						}
						else
						{
							if (match == null && entrySubject.ToLower().IndexOf(subject.ToLower()) > -1)
							{
								match = entry;
							}
							if (TextUtil.z(certificateBytes, GetDerBytes(entry.x)))
							{
								match = entry;
							}
						}
					}
				}
			}
			vk result = new vk();
			// A stored public blob takes precedence over any certificate match. The result then
			// carries the blob, an algorithm name taken from the key type (1 gives RSA_RSA, 2
			// gives X957_DSA), fingerprints, and the Gf() value.
			if (publicBlob != null && publicBlob.Length > 0)
			{
				result.K(publicBlob);
				if (primaryKey.y() == 1)
				{
					result.q("RSA_RSA");
				}
				else
				{
					if (primaryKey.y() == 2)
					{
						result.q("X957_DSA");
					}
				}
				byte[] keyBytes = CertificateStoreBase.acl;
				// Block-style blob text has KeyCodec.Gu applied to the blob and other blobs have
				// KeyCodec.GH applied. The MD5, SHA1 and SHA256 digests below are taken over that
				// result.
				KeyBlockReader reader = KeyCodec.I.N(TextUtil.yM(publicBlob));
				if (!reader.V())
				{
					keyBytes = KeyCodec.GH(publicBlob);
				}
				else
				{
					keyBytes = KeyCodec.Gu(publicBlob);
				}
				result.L(KeyCodec.o("MD5", keyBytes));
				result.r(KeyCodec.o("SHA1", keyBytes));
				result.S(KeyCodec.o("SHA256", keyBytes));
				if (primaryKey != null)
				{
					result.d(primaryKey.Gf());
				}
			}
			else
			{
				// The certificate path fills every descriptive field from the matched certificate.
				// Its fingerprints are digests of the DER bytes.
				if (match != null)
				{
					subjectName = GetSubjectName(match.x);
					byte[] derBytes = GetDerBytes(match.x);
					result.K(derBytes);
					result.o(FormatNotBefore(match.x));
					result.U(FormatNotAfter(match.x));
					result.c(GetExtensions(match.x));
					result.i(GetIssuerName(match.x));
					result.y(match.Y);
					result.q(GetKeyAlgorithmName(match.x));
					result.d(GetKeySize(match.x));
					result.a(GetSerialHex(match.x));
					result.P(GetSignatureAlgorithm(match.x));
					result.b(subjectName);
					result.L(KeyCodec.o("MD5", derBytes));
					result.r(KeyCodec.o("SHA1", derBytes));
					result.S(KeyCodec.o("SHA256", derBytes));
					result.Ex(GetVersion(match.x));
					result.W(match.D);
					result.EE(match.awv);
				}
				else
				{
					// With no certificate match but a loaded key, an otherwise empty result is
					// returned instead of an error. The error comes only when neither exists.
					if (primaryKey == null)
					{
						throw new ImapException(272, "Cannot find specified certificate.");
					}
				}
			}
			resultBytes = result.V();
			return result;
		}

		public virtual void ImportNotSupported(string path)
		{
			throw new ImapException(702, "Not implemented.");
		}

		/// <summary>
		/// Converts certificate.h() with TextUtil.i. The resulting DER is used for fingerprints,
		/// byte comparisons and PEM export.
		/// </summary>
		protected internal byte[] GetDerBytes(X509Cert certificate)
		{
			byte[] derBytes = TextUtil.i(certificate.h());
			return derBytes;
		}

		/// <summary>
		/// Formats the certificate's first validity date as "dd-MMM-yyyy HH:mm:ss". No year
		/// adjustment is made here.
		/// </summary>
		protected internal string FormatNotBefore(X509Cert certificate)
		{
			System.DateTime notBefore = ib.h((string)certificate.o.I.O.p.k);
			string text = ib.S(notBefore, "dd-MMM-yyyy HH:mm:ss");
			return text;
		}

		protected internal string FormatNotAfter(X509Cert certificate)
		{
			string value = (string)certificate.o.I.O.H.k;
			// A 13-character value is a two-digit-year time. Years below 50 get "20" prepended, so
			// "250101000000Z" becomes "20250101000000Z". Years from 50 up are passed on unchanged.
			if (value.Length == 13)
			{
				int year = TextUtil.j(TextUtil.I(value, 0, 2));
				if (year < 50)
				{
					value = "20" + value;
				}
			}
			System.DateTime notAfter = ib.h((string)value);
			string text = ib.S(notAfter, "dd-MMM-yyyy HH:mm:ss");
			return text;
		}

		/// <summary>
		/// Returns an empty list when the extensions flag is off. Otherwise it adds one qC per
		/// extension: its OID string, its value, and a critical flag.
		/// </summary>
		protected internal CertificateList GetExtensions(X509Cert certificate)
		{
			CertificateList extensions = new CertificateList();
			if (certificate.o.I.n.Q)
			{
				ej sequence = new ej();
				sequence.e(certificate.o.I.n.C);
				for (int index = 0; index < sequence.V(); index++)
				{
					eY extension = (eY)sequence.N(index);
					// The critical flag is true only when extension.p passes a() and its first
					// byte is nonzero.
					extensions.Add(new qC((string)extension.t.C, (string)extension.Q.C, extension.p.a() && extension.p.C[0] != 0));
				}
			}
			return extensions;
		}

		/// <summary>
		/// Builds a comma-separated "name=value" string over every attribute of every relative
		/// name, in order. For example, CN "a" and O "b,c" give "CN=a, O="b,c"".
		/// </summary>
		protected internal string GetIssuerName(X509Cert certificate)
		{
			CertificateList names = certificate.o.I.k.D.l;
			string result = "";
			for (int index = 0; index < names.d(); index++)
			{
				ra relativeName = (ra)names.c(index);
				CertificateList attributes = relativeName.l;
				for (int attributeIndex = 0; attributeIndex < attributes.d(); attributeIndex++)
				{
					rq attribute = (rq)attributes.c(attributeIndex);
					string name = (string)attribute.m.C;
					string value = "";
					// Values whose tag is 30 are stored as strings and go through TextUtil.Xj with
					// UTF-16BE. All other values are cast to bytes and passed to TextUtil.yg.
					if (attribute.u.W == 30)
					{
						value = TextUtil.Xj((string)attribute.u.C, "UTF-16BE");
					}
					else
					{
						value = TextUtil.yg((byte[])attribute.u.C);
					}
					// Quotes values that contain a comma, so they cannot be confused with the ", "
					// separator.
					if (value.IndexOf(",") >= 0)
					{
						value = "\"" + value + "\"";
					}
					// Uses KeyCodec.GY's short name for the attribute when it returns one, and
					// keeps the raw name string otherwise.
					if (KeyCodec.GY(name) != null)
					{
						name = KeyCodec.GY(name);
					}
					result = result + (result.Length > 0 ? ", " : "") + name + "=" + value;
				}
			}
			return result;
		}

		/// <summary>
		/// Wraps the raw public key bytes under an RSA or DSA PUBLIC KEY label. Other algorithms
		/// come back unwrapped, through TextUtil.yg.
		/// </summary>
		protected internal static string GetPublicKeyPem(X509Cert certificate)
		{
			byte[] keyBytes = certificate.o.I.H.h();
			string algorithmOid = (string)certificate.o.I.H.V.u.C;
			if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
			{
				keyBytes = TextUtil.r(keyBytes, "RSA PUBLIC KEY");
			}
			else
			{
				if (algorithmOid.Equals("1.2.840.10040.4.1"))
				{
					keyBytes = TextUtil.r(keyBytes, "DSA PUBLIC KEY");
				}
			}
			string pem = TextUtil.yg(keyBytes);
			return pem;
		}

		/// <summary>
		/// Gives RSA_RSA for rsaEncryption, X957_DSA for the DSA OID, and an empty string for
		/// anything else.
		/// </summary>
		protected internal string GetKeyAlgorithmName(X509Cert certificate)
		{
			string algorithmOid = (string)certificate.o.I.H.V.u.C;
			string name;
			if (algorithmOid.Equals("1.2.840.113549.1.1.1"))
			{
				name = "RSA_RSA";
			}
			else
			{
				if (algorithmOid.Equals("1.2.840.10040.4.1"))
				{
					name = "X957_DSA";
				}
				else
				{
					name = "";
				}
			}
			return name;
		}

		/// <summary>
		/// Rounds the bit count of the RSA modulus or the DSA public value up to whole bytes. Other
		/// key kinds give 0.
		/// </summary>
		protected internal int GetKeySize(X509Cert certificate)
		{
			iY keyValue = certificate.o.I.H.bba;
			int size;
			if (keyValue is DU)
			{
				size = RoundKeyBits(((DU)keyValue).g.C);
			}
			else
			{
				if (keyValue is iq)
				{
					size = RoundKeyBits(((iq)keyValue).C);
				}
				else
				{
					size = 0;
				}
			}
			return size;
		}

		private int RoundKeyBits(byte[] value)
		{
			int bits = new Ux(value).c();
			// For example, 2047 bits gives (2047+7)/8*8 = 2048, and 2048 bits stays 2048.
			int rounded = (bits + 7) / 8 * 8;
			return rounded;
		}

		/// <summary>
		/// Left-pads the uppercased number string with "0" until it is twice the serial's byte
		/// count long. A 2-byte serial rendered as 3 characters gains one leading zero.
		/// </summary>
		protected internal string GetSerialHex(X509Cert certificate)
		{
			byte[] serial = certificate.o.I.Y.C;
			string hex = new Ux(1, serial).Px(16).ToUpper();
			for (int length = hex.Length; length < serial.Length * 2; length++)
			{
				hex = "0" + hex;
			}
			return hex;
		}

		/// <summary>
		/// Maps four OIDs to fixed names and asks KeyCodec.Gn for any other OID.
		/// </summary>
		protected internal string GetSignatureAlgorithm(X509Cert certificate)
		{
			string algorithmOid = (string)certificate.o.g.u.C;
			string name;
			if (algorithmOid.Equals("1.3.14.3.2.29"))
			{
				name = "sha1RSA";
			}
			else
			{
				if (algorithmOid.Equals("1.2.840.113549.1.1.5"))
				{
					name = "RSA_SHA1RSA";
				}
				else
				{
					if (algorithmOid.Equals("1.2.840.10040.4.3"))
					{
						name = "DATA_STRUCTURE";
					}
					else
					{
						if (algorithmOid.Equals("1.2.840.113549.1.1.4"))
						{
							name = "RSA_MD5";
						}
						else
						{
							name = KeyCodec.Gn(algorithmOid);
						}
					}
				}
			}
			return name;
		}

		/// <summary>
		/// Same formatting as GetIssuerName, applied to the subject. It is static so the static
		/// loaders can fill CertificateEntry.Y.
		/// </summary>
		protected internal static string GetSubjectName(X509Cert certificate)
		{
			CertificateList names = certificate.o.I.bbc.D.l;
			string result = "";
			for (int index = 0; index < names.d(); index++)
			{
				ra relativeName = (ra)names.c(index);
				CertificateList attributes = relativeName.l;
				for (int attributeIndex = 0; attributeIndex < attributes.d(); attributeIndex++)
				{
					rq attribute = (rq)attributes.c(attributeIndex);
					string name = (string)attribute.m.C;
					string value = "";
					if (attribute.u.W == 30)
					{
						value = TextUtil.Xj((string)attribute.u.C, "UTF-16BE");
					}
					else
					{
						value = TextUtil.yg((byte[])attribute.u.C);
					}
					if (value.IndexOf(",") >= 0)
					{
						value = "\"" + value + "\"";
					}
					if (KeyCodec.GY(name) != null)
					{
						name = KeyCodec.GY(name);
					}
					result = result + (result.Length > 0 ? ", " : "") + name + "=" + value;
				}
			}
			return result;
		}

		/// <summary>
		/// The stored zero-based version number maps 0 to V1, 1 to V2 and 2 to V3. Any other value
		/// gives "".
		/// </summary>
		protected internal string GetVersion(X509Cert certificate)
		{
			string version;
			switch (((rh)certificate.o.I.t.p).D)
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
		/// Ignores both arguments and returns the private part of primaryKey, or null when no key
		/// was loaded.
		/// </summary>
		public virtual Uj GetPrivateKey(string subject, string keyPassword)
		{
			Uj key;
			if (primaryKey != null)
			{
				key = primaryKey.N();
			}
			else
			{
				key = null;
			}
			return key;
		}

		/// <summary>
		/// A loaded key wins outright. Otherwise the certificate is chosen as in ExportPublicKeyPem
		/// and its key is rebuilt by BuildPublicKey, which gives null when nothing matched.
		/// </summary>
		public virtual UY GetPublicKeyInfo(string subject, byte[] certificateBytes)
		{
			CertificateEntry match;
			if (primaryKey != null)
			{
				return primaryKey.S();
			}
			else
			{
				match = null;
				for (int index = 0; index < certificates.d(); index++)
				{
					CertificateEntry entry = (CertificateEntry)certificates.c(index);
					// Unlike FindEntry, "*" does not stop the loop, so the last entry wins. The
					// substring test is case-sensitive, and a DER match still overrides.
					if (subject.Equals("*"))
					{
						match = entry;
					}
					else
					{
						if (GetSubjectName(entry.x).Equals(subject))
						{
							match = entry;
						}
						else
						{
							if (match == null && GetSubjectName(entry.x).IndexOf(subject) > -1)
							{
								match = entry;
							}
						}
					}
					if (TextUtil.z(certificateBytes, GetDerBytes(entry.x)))
					{
						match = entry;
					}
				}
				return BuildPublicKey(match != null ? match.x : null);
			}
		}

		/// <summary>
		/// Rebuilds a key from the certificate. RSA uses the modulus and exponent. DSA uses the
		/// public value plus P, Q and G parsed from the algorithm parameters. Build failures become
		/// code 280, and other key kinds also fail with code 280.
		/// </summary>
		protected internal UY BuildPublicKey(X509Cert certificate)
		{
			UY key;
			if (certificate == null)
			{
				return null;
			}
			key = null;
			iY keyValue = certificate.o.I.H.bba;
			if (keyValue is DU)
			{
				try
				{
					Ui factory = Ui.r("RSA");
					Ux modulus = new Ux(1, ((DU)keyValue).g.C);
					Ux exponent = new Ux(1, ((DU)keyValue).J.C);
					key = factory.J(new Uv(modulus, exponent));
				}
				catch (System.Exception)
				{
					string message = "Could not validate key data.";
					throw new ImapException(280, message);
				}
			}
			else
			{
				if (keyValue is iq)
				{
					try
					{
						eb parameters = new eb();
						parameters.e(certificate.o.I.H.V.bat.h());
						Ux publicValue = new Ux(1, ((iq)keyValue).C);
						Ux prime = new Ux(1, parameters.N.C);
						Ux subprime = new Ux(1, parameters.S.C);
						Ux generator = new Ux(1, parameters.C.C);
						UG keySpec = new Uh(publicValue, prime, subprime, generator);
						Ui factory = Ui.r("DSA");
						key = factory.J(keySpec);
					}
					catch (System.Exception)
					{
						string message = "Could not validate key data.";
						throw new ImapException(280, message);
					}
				}
				else
				{
					throw new ImapException(280, "Unrecognized public key format.");
				}
			}
			return key;
		}

		/// <summary>
		/// Picks a certificate by the same rules as GetPublicKeyInfo, but here a matching
		/// certificate is preferred over primaryKey. The key bytes are wrapped under an RSA or DSA
		/// label, and with no key the acl bytes are wrapped or returned.
		/// </summary>
		public virtual string ExportPublicKeyPem(string subject, byte[] certificateBytes)
		{
			CertificateEntry match = null;
			for (int index = 0; index < certificates.d(); index++)
			{
				CertificateEntry entry = (CertificateEntry)certificates.c(index);
				if (subject.Equals("*"))
				{
					match = entry;
				}
				else
				{
					if (GetSubjectName(entry.x).Equals(subject))
					{
						match = entry;
					}
					else
					{
						if (match == null && GetSubjectName(entry.x).IndexOf(subject) > -1)
						{
							match = entry;
						}
					}
				}
				if (TextUtil.z(certificateBytes, GetDerBytes(entry.x)))
				{
					match = entry;
				}
			}
			byte[] keyBytes = CertificateStoreBase.acl;
			UY publicKey = null;
			string algorithm = "";
			if (match != null && match.x != null)
			{
				publicKey = BuildPublicKey(match.x);
				algorithm = GetKeyAlgorithmName(match.x);
			}
			else
			{
				if (primaryKey != null)
				{
					publicKey = primaryKey.S();
					if (primaryKey.y() == 1)
					{
						algorithm = "RSA_RSA";
					}
					else
					{
						if (primaryKey.y() == 2)
						{
							algorithm = "X957_DSA";
						}
					}
				}
			}
			if (publicKey != null)
			{
				keyBytes = publicKey.E();
			}
			if (algorithm.Equals("RSA_RSA"))
			{
				keyBytes = TextUtil.r(keyBytes, "RSA PUBLIC KEY");
			}
			else
			{
				if (algorithm.Equals("X957_DSA"))
				{
					keyBytes = TextUtil.r(keyBytes, "DSA PUBLIC KEY");
				}
			}
			string pem = TextUtil.yg(keyBytes);
			return pem;
		}

		/// <summary>
		/// Returns null when no key is loaded or when any step throws. Keys of type 1 or 2 are
		/// wrapped under the matching PRIVATE KEY label, and other types are returned unwrapped.
		/// Both arguments are ignored.
		/// </summary>
		public virtual string ExportPrivateKeyPem(string subject, string keyPassword)
		{
			try
			{
				if (primaryKey == null)
				{
					return null;
				}
				Uj privateKey = primaryKey.N();
				byte[] keyBytes = CertificateStoreBase.acl;
				if (privateKey != null)
				{
					keyBytes = privateKey.E();
				}
				int keyType = GetKeyType();
				switch (keyType)
				{
					case 1:
					{
						keyBytes = TextUtil.r(keyBytes, "RSA PRIVATE KEY");
						break;
					}

					case 2:
					{
						keyBytes = TextUtil.r(keyBytes, "DSA PRIVATE KEY");
						break;
					}
				}
				return TextUtil.yg(keyBytes);
			}
			catch (System.Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// True only when a key is loaded and its private part is non-null. Exceptions count as
		/// false.
		/// </summary>
		public virtual bool HasPrivateKey(string subject)
		{
			try
			{
				if (primaryKey == null)
				{
					return false;
				}
				return (primaryKey.N() != null);
			}
			catch (System.Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Always returns an empty string, whatever the subject.
		/// </summary>
		public virtual string GetEncryptionInfo(string subject)
		{
			string info = "";
			return info;
		}

		/// <summary>
		/// Returns 0 for an empty store, -1 when only certificates are present, and otherwise
		/// primaryKey.y(). Elsewhere 1 is treated as RSA and 2 as DSA.
		/// </summary>
		public virtual int GetKeyType()
		{
			int keyType;
			if (primaryKey == null)
			{
				if (certificates.d() > 0)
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
				keyType = primaryKey.y();
			}
			return keyType;
		}

		/// <summary>
		/// Chooses the last entry whose stored subject equals the argument exactly, or the first
		/// certificate when none does. The chain starts with that certificate in PEM form, followed
		/// by the issuers found by AddIssuerChain.
		/// </summary>
		public virtual SigningParameters[] GetCertificateChain(string subject)
		{
			CertificateList chain = new CertificateList();
			X509Cert certificate = null;
			for (int index = 0; index < certificates.d(); index++)
			{
				CertificateEntry entry = (CertificateEntry)certificates.c(index);
				if (entry.Y.Equals(subject))
				{
					certificate = entry.x;
				}
			}
			if (certificate == null && certificates.d() > 0)
			{
				certificate = ((CertificateEntry)certificates.c(0)).x;
			}
			if (certificate != null)
			{
				chain.Add(new SigningParameters(TextUtil.r(GetDerBytes(certificate), "CERTIFICATE")));
				AddIssuerChain(certificate, chain);
			}
			SigningParameters[] result = (SigningParameters[])chain.ToArray(typeof(SigningParameters));
			return result;
		}

		/// <summary>
		/// Stops at a self-issued certificate. Otherwise it tries each stored certificate whose
		/// subject equals this issuer. The first one that KeyCodec.N accepts against this
		/// certificate is appended and followed recursively. If none is accepted, the chain ends
		/// here.
		/// </summary>
		private void AddIssuerChain(X509Cert certificate, CertificateList chain)
		{
			string subject = GetSubjectName(certificate);
			string issuer = GetIssuerName(certificate);
			if (subject.Equals(issuer))
			{
				return;
			}
			for (int index = 0; index < certificates.d(); index++)
			{
				CertificateEntry entry = (CertificateEntry)certificates.c(index);
				string entrySubject = GetSubjectName(entry.x);
				if (issuer.Equals(entrySubject))
				{
					SigningParameters issuerCertificate = new SigningParameters(TextUtil.r(GetDerBytes(entry.x), "CERTIFICATE"));
					try
					{
						if (KeyCodec.N(certificate.o, issuerCertificate))
						{
							chain.Add(issuerCertificate);
							AddIssuerChain(entry.x, chain);
							return;
						}
					}
					catch (System.Security.Cryptography.CryptographicException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Passes every stored certificate, including a generated self-signed one, to target.K in
		/// PEM form with its subject, issuer and serial.
		/// </summary>
		public virtual void ExportCertificates(Ne target)
		{
			for (int index = 0; index < certificates.d(); index++)
			{
				X509Cert certificate = ((CertificateEntry)certificates.c(index)).x;
				target.K(TextUtil.r(GetDerBytes(certificate), "CERTIFICATE"), GetSubjectName(certificate), GetIssuerName(certificate), GetSerialHex(certificate), false);
			}
		}

		/// <summary>
		/// This store does not support signing or any of the members below. Each one always throws
		/// code 702.
		/// </summary>
		public virtual void SignNotSupported(string l, int q, int s, SigningParameters al, vk @as, CertificateList ay, string bl, int bn, string bs)
		{
			throw new ImapException(702, "Functionality not available");
		}

		public virtual void ImportKeyNotSupported(string path, string keyPassword)
		{
			throw new ImapException(702, "Functionality not available");
		}

		public virtual void ExportKeyNotSupported(string subject, string path, string keyPassword, int format)
		{
			throw new ImapException(702, "Functionality not available");
		}

		public virtual void WriteKeyNotSupported(byte[] data, string subject, string keyPassword, int format)
		{
			throw new ImapException(702, "Functionality not available");
		}

		public virtual void EncryptNotSupported(string l, int q, int s, SigningParameters al, vk @as, CertificateList ay, string bl, int bn, string bs)
		{
			throw new ImapException(702, "Functionality not available");
		}

		public virtual string ReadNotSupported(byte[] data, long offset, int length)
		{
			throw new ImapException(702, "Functionality not available");
		}

		public virtual System.IntPtr GetHandle()
		{
			throw new ImapException(702, "Functionality not available");
		}

		public virtual void SetHandle(System.IntPtr handle)
		{
			throw new ImapException(702, "Functionality not available");
		}
	}
}
