/*
 * Loads keys and certificates from PEM text, DER certificate bytes, SSH public keys, PuTTY key
 * files or XML key values, and answers certificate, key and chain queries against what was loaded.
 * Load passes a numeric format code to ParseStoreData, which reads the data from a file path for
 * some codes, picks a decoder, and fills the shared `key` and `certificates` fields. If no
 * certificate came with a loaded private key, a certificate is generated for it. The query methods
 * (SearchCertificate, FindSigningKey, ExportPublicKeyPem, GetCertificateChain and others) read
 * those two fields, so they give useful answers only after Load. The store-writing and import
 * members are not implemented and throw error 702.
 */
#pragma warning disable 108,114

using System;
using System.Security.Cryptography;

namespace SapConnector
{
	internal class CertificateStore2 : EmptyBuffers, ICertificateStore
	{
		protected internal CertificateStore2() : base(new object())
		{
		}

		/// <summary>
		/// The single key found by the last decoder that produced one; later PEM blocks in the same
		/// data overwrite earlier ones. Null means only certificates, or nothing, was loaded.
		/// </summary>
		protected internal SapConnector.IPrivateKey key = null;
		protected internal string password = "";
		/// <summary>
		/// Set from Load's third argument before parsing. A non-empty value makes an unlabelled PEM
		/// block count as PRIVATE, and the same string is passed as the q argument to
		/// DecryptPrivateKey, DecryptPuttyKey and the PKCS#8 decoder.
		/// </summary>
		protected internal string comment = "";
		/// <summary>
		/// CertificateEntry objects in load order. The lookup methods scan this list in order, so
		/// position decides which entry wins a tie.
		/// </summary>
		protected internal SapConnector.ObjectList certificates = new SapConnector.ObjectList();
		/// <summary>
		/// Written by SearchCertificate with the subject of the certificate it matched.
		/// </summary>
		protected internal string subjectName = "";
		protected internal int keyFormat = 0;
		/// <summary>
		/// The g() encoding of the CertificateInfo most recently built by SearchCertificate.
		/// </summary>
		protected internal byte[] encodedResult = EmptyBuffers.L;
		protected internal byte[] publicBlob = EmptyBuffers.L;
		/// <summary>
		/// When non-empty, SearchCertificate reports on this key blob instead of on any matching
		/// certificate. It is set for PEM blocks labelled PUBLIC and for SSH public keys.
		/// </summary>
		protected internal byte[] publicKeyBlob = EmptyBuffers.L;
		/// <summary>
		/// The file path text when the format code made ParseStoreData read from a file; null
		/// otherwise or after ClearData.
		/// </summary>
		protected internal string storedData = null;

		/// <summary>
		/// a is the format code, q the data (or the bytes of a path) and r the comment. The comment
		/// must be stored before ParseStoreData runs, because parsing reads it.
		/// </summary>
		public virtual void Load(int a, byte[] q, string r)
		{
			this.comment = r;
			this.keyFormat = a;
			this.ParseStoreData(a, q);
		}

		public virtual void ClearData()
		{
			this.storedData = null;
		}

		/// <summary>
		/// Decodes q according to format code a and appends to `certificates` and/or sets `key`.
		/// Codes 6/7 expect labelled PEM, 8/9 PEM or a raw DER certificate, 10/13 SSH public keys,
		/// 14/15 PuTTY keys and 16/17 XML. Codes 6, 8, 13, 14 and 16 treat q as a path. Codes
		/// outside these groups that match no PEM block throw 271.
		/// </summary>
		private void ParseStoreData(int a, byte[] q)
		{
			string r = SapConnector.CertificateEncoder.vG(q);

			// For these codes the data is a file name: the name is kept in storedData, and the
			// file's bytes replace q and r for the rest of parsing.
			bool fromFile = a == 6 || a == 8 || a == 13 || a == 14 || a == 16;
			if (fromFile)
			{
				this.storedData = r;

				q = SapConnector.CertificateUtil.ReadFileBytes(r);
				r = SapConnector.CertificateEncoder.vG(q);
			}

			// Stops without loading anything when CertificateEncoder.vO accepts the text.
			if (SapConnector.CertificateEncoder.vO(r))
			{
				return;
			}

			// The current certificate count is remembered so the final step can tell whether this
			// call added any certificate.
			int certCnt = this.certificates.Y();

			SapConnector.KeyDataReader cB;
			cB = SapConnector.CertificateUtil.PemRegex.g(r);
			// PEM path: each match of PemRegex is one block. Group 3 is the label checked for
			// CERTIFICATE, group 8 holds the header lines and group 9 the body, and groups 5 and 7
			// become the key type and the PRIVATE/PUBLIC selector passed to DecodeKey.
			if (true == cB.d())
			{
				do
				{
					string smimePath = cB.d(0);

					string smimeMIMEType = cB.d(3);
					string smimeContentType = cB.d(5);
					string smimeContentDescription = cB.d(7);
					string smimeContentTransferEncoding = cB.d(8);
					string smimeContent = cB.d(9);

					// A block without a label is rejected for codes 6 to 9. For codes 10 and 13
					// the type is rebuilt as "SSH2 " plus group 7. The selector then becomes
					// PRIVATE only if a non-empty comment was given to Load.
					if ((smimeMIMEType == null) || (smimeMIMEType.Length == 0))
					{
						switch (a)
						{
							case 6:
							case 7:
							case 8:
							case 9:
								throw new RfcException2(271, "Cannot open certificate store: public key encoding method is unknown.");
							case 10:
							case 13:
								smimeContentType = "SSH2 " + smimeContentDescription;
								break;
						}

						if ((this.comment != null) && (this.comment.Length > 0))
						{
							smimeContentDescription = "PRIVATE";
						}
						else
						{
							smimeContentDescription = "PUBLIC";
						}
					}

					// Certificate blocks are decoded to DER and parsed, and the subject string
					// becomes the LocalKeyId that GetCertificateChain later matches on.
					if ((smimeMIMEType != null) && SapConnector.CertificateEncoder.qr(smimeMIMEType, "CERTIFICATE"))
					{
						SapConnector.CertificateEntry certificate = new SapConnector.CertificateEntry();

						certificate.Certificate = ParseCertificate(SapConnector.CertificateUtil.ToUnsignedDer(SapConnector.CertificateEncoder.vw(smimeContent)));
						certificate.LocalKeyId = GetSubjectName(certificate.Certificate);

						this.certificates.Add(certificate);
					}
					else
					{
						// For public blocks, the bytes decoded from the whole match (group 0) are
						// kept as publicKeyBlob, which SearchCertificate then reports instead of
						// any certificate.
						if (SapConnector.CertificateEncoder.qr(smimeContentDescription, "PUBLIC"))
						{
							this.publicKeyBlob = SapConnector.CertificateEncoder.vw(smimePath);
						}

						this.key = DecodeKey(smimeContent, this.comment, smimeContentTransferEncoding, smimeContentDescription, smimeContentType, this.password);
					}
				} while (true == cB.k());
			}
			else if ((a == 8) || (a == 9))
			{
				try
				{
					SapConnector.CertificateEntry certificate = new SapConnector.CertificateEntry();

					certificate.Certificate = ParseCertificate(SapConnector.CertificateUtil.ToUnsignedDer(q));
					certificate.LocalKeyId = GetSubjectName(certificate.Certificate);

					this.certificates.Add(certificate);
				}
				catch (RfcException2 ex)
				{
					throw new RfcException2(ex, 271, "Invalid certificate.");
				}
			}
			else if ((a == 13) || (a == 10))
			{
				// When the OpenSSH pattern matches, its group 2 is decoded and used as the key
				// blob. Otherwise the input bytes are used as they are, so binary SSH key blobs
				// also load.
				cB = SapConnector.CertificateUtil.OpenSshRegex.g(r);
				if (true == cB.d())
				{
					r = cB.d(2);
					q = SapConnector.CertificateEncoder.vw(r);
				}

				this.publicKeyBlob = q;
				this.key = DecodeKeyBytes(q, "", "", "PUBLIC", "SSH2 PUBLIC", this.password);
			}
			else if ((a == 14) || (a == 15))
			{
				// A PuTTY key must match PuttyKeyRegex; ReadPuttyKey decrypts it with the comment
				// as secret.
				cB = SapConnector.CertificateUtil.PuttyKeyRegex.g(r);
				if (true == cB.d())
				{
					this.key = ReadPuttyKey(cB, this.comment, this.password);
				}
				else
				{
					throw new RfcException2(271, "Cannot open certificate store: PPK encoding method is unknown.");
				}
			}
			else if ((a == 16) || (a == 17))
			{
				// The text must contain one of these element names before an XML parse is tried.
				// Certificates go straight into `certificates`, while keys go into a local list,
				// and only the first key found becomes `key`.
				if (((r.IndexOf("DSAKeyValue") >= 0) || (r.IndexOf("RSAKeyValue") >= 0)) || (r.IndexOf("X509Data") >= 0))
				{
					SapConnector.XmlStreamParser xmlParser = new SapConnector.XmlStreamParser(null, new object());
					xmlParser.SetBuildDom(true);
					xmlParser.FeedText(r);

					SapConnector.ObjectList localCerts = new SapConnector.ObjectList();

					SapConnector.CertificateStore2.ReadXmlKeys(xmlParser.domCurrent, this.password, this.certificates, localCerts);

					// This tests the total certificate count, not the count added by this call, so
					// certificates from an earlier Load also prevent the error.
					if ((this.certificates.Y() <= 0) && (localCerts.Y() <= 0))
					{
						throw new RfcException2(271, "Cannot open certificate store: XML encoding method is unknown.");
					}

					if (localCerts.Y() > 0)
					{
						this.key = (SapConnector.IPrivateKey)localCerts.d(0);
					}
				}
				else
				{
					throw new RfcException2(271, "Cannot open certificate store: XML encoding method is unknown.");
				}
			}
			else
			{
				string error = "Cannot open certificate store: could not read store data.";
				throw new RfcException2(271, error);
			}

			// Loaded key without certificate.
			if (this.certificates.Y() == certCnt && this.key != null && this.key.I() != null)
			{
				SapConnector.CertificateEntry certificate = new SapConnector.CertificateEntry();

				certificate.Certificate = CreateKeyCertificate(this.key);

				string certPK = SapConnector.CertificateEncoder.R(this.GetRawData(certificate.Certificate));

				certificate.LocalKeyId = GetSubjectName(certificate.Certificate);
				certificate.HasPrivateKey = true;

				this.certificates.Add(certificate);
			}
		}

		/// <summary>
		/// Builds public parameters from the key's I() and c() parts, DSA when q() is 2 and RSA
		/// otherwise. It then asks CertificateUtil.CreateCertificate for a certificate with subject
		/// "CN=pem_key_" plus CertificateEncoder.w(), the arguments 1 and 365, and SHA1.
		/// Cryptographic failures are rethrown as RfcException2.
		/// </summary>
		private static SapConnector.CertificateParser CreateKeyCertificate(IPrivateKey a)
		{
			SapConnector.CertificateParser x509 = new SapConnector.CertificateParser();

			object pubKey = null;
			if (a.q() == 2)
			{
				pubKey = SapConnector.CertificateUtil.BuildDsaParameters((SapConnector.IPrimaryAccessor)a.I(), (SapConnector.IFullAccessor)a.c());
			}
			else
			{
				pubKey = SapConnector.CertificateUtil.BuildRsaParameters((SapConnector.IGroupAccessor)a.I(), (SapConnector.IOptionAccessor)a.c());
			}

			try
			{
				x509.V = SapConnector.CertificateUtil.CreateCertificate(pubKey, "CN=pem_key_" + SapConnector.CertificateEncoder.w(), 1, 365, null, null, "SHA1");
			}
			catch (CryptographicException ex)
			{
				throw new RfcException2(ex);
			}

			return x509;
		}

		/// <summary>
		/// Wraps DER bytes in a CertificateParser via its a() method; parse errors come from that
		/// call.
		/// </summary>
		private static SapConnector.CertificateParser ParseCertificate(byte[] a)
		{
			SapConnector.CertificateParser x509 = new SapConnector.CertificateParser();
			x509.a(a);

			return x509;
		}

		/// <summary>
		/// Walks the XML tree depth first. X509Data adds one certificate from its X509Certificate
		/// child, or nothing when that child is missing. RSAKeyValue and DSAKeyValue each add one
		/// parameter entry carrying secret q. Any other element is searched through its children,
		/// but matched elements are not searched further.
		/// </summary>
		private static void ReadXmlKeys(SapConnector.XmlNode a, string q, SapConnector.ObjectList r, SapConnector.ObjectList @as)
		{
			if (a == null)
			{
				return;
			}

			if (a.R("X509Data"))
			{
				SapConnector.XmlNode xmlChildNode = a.q("X509Certificate");
				if (xmlChildNode != null)
				{
					SapConnector.CertificateEntry certificate = new SapConnector.CertificateEntry();

					certificate.Certificate = ParseCertificate(SapConnector.CertificateEncoder.e(xmlChildNode.t()));
					certificate.LocalKeyId = GetSubjectName(certificate.Certificate);

					r.Add(certificate);
				}
			}
			else if (a.R("RSAKeyValue"))
			{
				RSAParameters rsaKeyParams = default(RSAParameters);

				// Children are mapped by name onto RSAParameters. Unknown children are ignored,
				// and any missing field stays null, so a public-only key has just Modulus and
				// Exponent.
				for (int xmlNodeIdx = 0; xmlNodeIdx < a.c(); xmlNodeIdx++)
				{
					SapConnector.XmlNode xmlChildNode = a.I(xmlNodeIdx);
					if (xmlChildNode.R("Modulus"))
					{
						rsaKeyParams.Modulus = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("Exponent"))
					{
						rsaKeyParams.Exponent = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("D"))
					{
						rsaKeyParams.D = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("P"))
					{
						rsaKeyParams.P = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("Q"))
					{
						rsaKeyParams.Q = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("DP"))
					{
						rsaKeyParams.DP = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("DQ"))
					{
						rsaKeyParams.DQ = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("InverseQ"))
					{
						rsaKeyParams.InverseQ = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
				}

				@as.Add(new SapConnector.RsaParametersEntry(rsaKeyParams, q));
			}
			else if (a.R("DSAKeyValue"))
			{
				DSAParameters dsaKeyParams = default(DSAParameters);

				// Same mapping for DSA. X is present only for private keys.
				for (int xmlNodeIdx = 0; xmlNodeIdx < a.c(); xmlNodeIdx++)
				{
					SapConnector.XmlNode xmlChildNode = a.I(xmlNodeIdx);
					if (xmlChildNode.R("P"))
					{
						dsaKeyParams.P = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("Q"))
					{
						dsaKeyParams.Q = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("G"))
					{
						dsaKeyParams.G = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("Y"))
					{
						dsaKeyParams.Y = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
					else if (xmlChildNode.R("X"))
					{
						dsaKeyParams.X = SapConnector.CertificateEncoder.e(xmlChildNode.t());
					}
				}

				@as.Add(new SapConnector.DsaParametersEntry(dsaKeyParams, q));
			}
			else
			{
				for (int xmlNodeIdx = 0; xmlNodeIdx < a.c(); xmlNodeIdx++)
				{
					ReadXmlKeys(a.I(xmlNodeIdx), q, r, @as);
				}
			}
		}

		/// <summary>
		/// PuttyKeyRegex groups: 8 is the private part, decrypted with secret q and group 3 as an
		/// extra input, and 6 is the public blob. The algorithm name is the first string read from
		/// the public blob, and "ssh-rsa" and "ssh-dss" are the only accepted values.
		/// </summary>
		private static SapConnector.IPrivateKey ReadPuttyKey(KeyDataReader a, string q, string r)
		{
			string smimeContent = a.d(3);
			string smimeContentDesc = a.d(6);
			string smimeContent_TransferEncoding = a.d(8);

			SapConnector.SshBlobReader format = new SapConnector.SshBlobReader(SapConnector.CertificateUtil.DecryptPuttyKey(SapConnector.CertificateUtil.ToUnsignedDer(SapConnector.CertificateEncoder.vw(smimeContent_TransferEncoding)), q, smimeContent));
			SapConnector.SshBlobReader payload = new SapConnector.SshBlobReader(SapConnector.CertificateUtil.ToUnsignedDer(SapConnector.CertificateEncoder.vw(smimeContentDesc)));

			string alg = "";
			try
			{
				alg = payload.e();
			}
			catch (RfcException2 ex)
			{
				string error = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
				throw new RfcException2(ex, 271, error);
			}

			if (SapConnector.CertificateEncoder.qr(alg, "ssh-rsa"))
			{
				return new SapConnector.SshRsaPublicKey(payload, format, r);
			}
			else if (SapConnector.CertificateEncoder.qr(alg, "ssh-dss"))
			{
				return new SapConnector.SshDssPublicKey(payload, format, r);
			}

			throw new RfcException2(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
		}

		/// <summary>
		/// Decodes the PEM body text into bytes and hands everything else unchanged to
		/// DecodeKeyBytes.
		/// </summary>
		private static SapConnector.IPrivateKey DecodeKey(string a, string q, string r, string @as, string by, string ce)
		{
			SapConnector.IPrivateKey blobKey = DecodeKeyBytes(SapConnector.CertificateEncoder.vw(a), q, r, @as, by, ce);
			return blobKey;
		}

		private static SapConnector.IPrivateKey DecodeKeyBytes(byte[] a, string q, string r, string @as, string by, string ce)
		{
			SapConnector.IPrivateKey k = null;

			byte[] q1Data = null;
			string q2Cipher = null;

			bool authBlobOrSmimeContent = (@as != null) && SapConnector.CertificateEncoder.qr(@as, "PRIVATE");

			if ((r != null) && (r.Length > 0))
			{
				// Scans the header lines. A DEK-Info value such as "DES-EDE3-CBC,0011223344556677"
				// splits at the comma into the cipher name and a second part, decoded by vw and
				// passed through x(8, ...). Both later feed DecryptPrivateKey.
				SapConnector.KeyDataReader cB = SapConnector.CertificateUtil.HeaderRegex.g(r);
				if (true == cB.d())
				{
					do
					{
						string smimeHeader = cB.d(1);
						string smimeHeaderVal = cB.d(2);
						if ((smimeHeaderVal != null) && (smimeHeaderVal.Length > 0))
						{
							smimeHeaderVal = smimeHeaderVal.Trim();

							if (SapConnector.CertificateEncoder.qr(smimeHeader, "DEK-Info"))
							{
								string[] headerKVPair = SapConnector.CertificateEncoder.b(smimeHeaderVal, ",", true);

								q2Cipher = headerKVPair[0];
								q1Data = SapConnector.CertificateEncoder.x(8, SapConnector.CertificateEncoder.vw(headerKVPair[1]));
							}
						}
					} while (true == cB.k());
				}
			}

			a = SapConnector.CertificateUtil.ToUnsignedDer(a);

			if (SapConnector.CertificateEncoder.qr(by, "SSH2 ENCRYPTED PRIVATE"))
			{
				SapConnector.SshBlobReader blob = new SapConnector.SshBlobReader(a);

				// The blob must start with this fixed integer. The next integer is read only to
				// advance past it, and then come the algorithm and cipher strings and the
				// encrypted key data.
				if (blob.f() != 1064303083)
				{
					string error = "Cannot open certificate store: invalid header in \"" + by + "\" data.";
					throw new RfcException2(271, error);
				}

				int authenticatedBlobLen = blob.f();

				string keyAlg = blob.e();
				q2Cipher = blob.e();

				byte[] keyData = blob.Jw();
				keyData = SapConnector.CertificateUtil.DecryptPrivateKey(keyData, q, q2Cipher, null, true);

				// The algorithm string is lower-cased and matched by prefix. An unmatched prefix
				// leaves k null, which reaches the unknown-format error.
				keyAlg = keyAlg.ToLower();
				if (keyAlg.StartsWith("if-modn{sign{rsa"))
				{
					k = new SapConnector.EncryptedRsaPrivateKey(keyData, ce);
				}
				else if (keyAlg.StartsWith("dl-modp{sign{dsa"))
				{
					k = new SapConnector.EncryptedDsaPrivateKey(keyData, ce);
				}
			}
			else if (SapConnector.CertificateEncoder.qr(by, "SSH2 PUBLIC"))
			{
				SapConnector.SshBlobReader blob = new SapConnector.SshBlobReader(a);
				string blob_type = "";

				try
				{
					blob_type = blob.e();
				}
				catch (RfcException2 ex)
				{
					string error = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
					throw new RfcException2(ex, 271, error);
				}

				if (SapConnector.CertificateEncoder.qr(blob_type, "ssh-rsa"))
				{
					k = new SapConnector.SshRsaKey(blob, ce);
				}
				else if (SapConnector.CertificateEncoder.qr(blob_type, "ssh-dss"))
				{
					k = new SapConnector.SshDssKey(blob, ce);
				}
				else
				{
					string error = "Cannot open certificate store: unrecognized SSH public key algorithm.";
					throw new RfcException2(271, error);
				}
			}
			else if (authBlobOrSmimeContent)
			{
				// Without DEK-Info headers, "PRIVATE" and "ENCRYPTED PRIVATE" blocks are PKCS#8.
				// Otherwise the bytes are decrypted with the header values, and the type must name
				// RSA or DSA.
				if ((q2Cipher == null) && (q1Data == null) && (SapConnector.CertificateEncoder.qr(by, "ENCRYPTED PRIVATE") || SapConnector.CertificateEncoder.qr(by, "PRIVATE")))
				{
					k = DecodePkcs8PrivateKey(a, false, SapConnector.CertificateEncoder.qr(by, "ENCRYPTED PRIVATE"), q, ce);
				}
				else
				{
					a = SapConnector.CertificateUtil.DecryptPrivateKey(a, q, q2Cipher, q1Data, false);

					if (SapConnector.CertificateEncoder.qr(by, "RSA PRIVATE"))
					{
						k = new SapConnector.RsaPrivateKey(a, ce);
					}
					else if (SapConnector.CertificateEncoder.qr(by, "DSA PRIVATE"))
					{
						k = new SapConnector.DsaPrivateKey2(a, ce);
					}
				}
			}
			else
			{
				// Public keys: an explicit RSA/DSA type is decoded directly, and a bare "PUBLIC"
				// is read as a structure whose algorithm OID picks the key class.
				if (SapConnector.CertificateEncoder.qr(by, "RSA PUBLIC"))
				{
					k = new SapConnector.RsaPublicKey(a, ce);
				}
				else if (SapConnector.CertificateEncoder.qr(by, "DSA PUBLIC"))
				{
					k = new SapConnector.DsaPublicKey(a, ce);
				}
				else if (SapConnector.CertificateEncoder.qr(by, "PUBLIC"))
				{
					k = SapConnector.CertificateStore2.DecodePublicKey(a, ce);
				}
			}

			if (k == null)
			{
				string error = "Cannot open certificate store: the private key format is unknown.";
				throw new RfcException2(271, error);
			}

			return k;
		}

		private static SapConnector.IPrivateKey DecodePkcs8PrivateKey(byte[] a, bool q, bool r, string @as, string by)
		{
			SapConnector.IPrivateKey k = null;

			SapConnector.Asn1Reader asn1 = null;
			try
			{
				if (q)
				{
					a = SapConnector.CertificateUtil.ToUnsignedDer(a);
				}

				if (r)
				{
					asn1 = new SapConnector.Asn1Reader(a);

					// Encrypted form: the second child of the outer sequence is the ciphertext.
					// The first child holds the scheme OID, the key-derivation OID with salt and
					// iteration count, and the cipher OID with its IV.
					a = asn1.w(0).q(1);

					// encryption schema OID
					string schema = asn1.w(0).w(0).H();

					string encAlg = asn1.w(0).w(0).w(1).w(0).H();

					SapConnector.Asn1Reader encParams = asn1.w(0).w(0).w(1).w(0).w(1);
					byte[] salt = encParams.o();
					int iterCnt = encParams.I();

					SapConnector.Asn1Reader algParams = asn1.w(0).w(0).w(1).w(1);

					// encryption alg OID
					string alg = algParams.H();

					byte[] iv = algParams.o();

					// Only PBES2 with PBKDF2 (HMAC-SHA1) and DES-EDE3-CBC are accepted. Any other
					// combination throws before any decryption is tried.
					if (!encAlg.Equals("1.2.840.113549.1.5.12") || !schema.Equals("1.2.840.113549.1.5.13"))
					{
						throw new RfcException2(271, "Failed to decode PKCS8 private key: we only support pkcs5PBKDF2 & pkcs5PBES2.");
					}

					if (!alg.Equals("1.2.840.113549.3.7"))
					{
						throw new RfcException2(271, "Failed to decode PKCS8 private key: we only support DES-EDE3-CBC encryption schema.");
					}

					alg = "DES-EDE3-CBC";

					a = SapConnector.CertificateUtil.DecryptPkcs12Data(a, @as, alg, salt, false, "hmacsha1", iterCnt, iv);
				}

				// The decrypted or plain PrivateKeyInfo is read, and the OID of its second child
				// decides between RSA and DSA. The whole structure, not just the inner key, is
				// passed to the key constructor.
				asn1 = new SapConnector.Asn1Reader(a);
				asn1.p();

				string alg1_oid = asn1.w(1).H();

				// RSA algorithm OID
				if (alg1_oid.Equals("1.2.840.113549.1.1.1"))
				{
					k = new SapConnector.RsaPrivateKey(a, by);
				}
				else if (alg1_oid.Equals("1.2.840.10040.4.1"))
				{
					k = new SapConnector.DsaPrivateKey2(a, by);
				}
				else
				{
					string error2 = "Cannot open certificate store: unknown algorithm OID: " + alg1_oid;
					throw new RfcException2(271, error2);
				}

				return k;
			}
			catch (RfcException2 ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw new RfcException2(271, "Failed to decode PKCS8 private key: " + SapConnector.RfcException2.t(ex));
			}
		}

		/// <summary>
		/// Reads a public key structure whose first child's OID (rsaEncryption or DSA) picks
		/// RsaPublicKey or DsaPublicKey. Unknown OIDs and parse failures both surface as error 271.
		/// </summary>
		public static SapConnector.IPrivateKey DecodePublicKey(byte[] a, string q)
		{
			SapConnector.IPrivateKey k = null;

			SapConnector.Asn1Reader asn1 = null;
			try
			{
				asn1 = new SapConnector.Asn1Reader(a);
				asn1.p();

				string alg1_oid = asn1.w(0).H();

				// RSA algorithm OID
				if (alg1_oid.Equals("1.2.840.113549.1.1.1"))
				{
					k = new SapConnector.RsaPublicKey(a, q);
				}
				else if (alg1_oid.Equals("1.2.840.10040.4.1"))
				{
					k = new SapConnector.DsaPublicKey(a, q);
				}
				else
				{
					string error2 = "Cannot open certificate store: unknown algorithm OID: " + alg1_oid;
					throw new RfcException2(271, error2);
				}

				return k;
			}
			catch (RfcException2 ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw new RfcException2(271, "Failed to decode public key: " + SapConnector.RfcException2.t(ex));
			}
		}

		/// <summary>
		/// Lookup by issuer string a and serial-number hex q; the raw-certificate argument is null.
		/// </summary>
		public virtual SapConnector.CertificateInfo FindCertificate(string a, string q)
		{
			SapConnector.CertificateInfo x509Attributes = this.SearchCertificate(a, q, "", null);
			return x509Attributes;
		}

		/// <summary>
		/// Lookup by subject text a or by raw certificate bytes q.
		/// </summary>
		public virtual SapConnector.CertificateInfo FindCertificate(string a, byte[] q)
		{
			SapConnector.CertificateInfo x509Attributes = this.SearchCertificate("", "", a, q);
			return x509Attributes;
		}

		protected internal virtual SapConnector.CertificateInfo SearchCertificate(string a, string q, string r, byte[] @as)
		{
			SapConnector.CertificateEntry x509Cert = null;

			for (int certIdx = 0; certIdx < this.certificates.Y(); certIdx++)
			{
				SapConnector.CertificateEntry certObj = (SapConnector.CertificateEntry)this.certificates.d(certIdx);

				if ((a.Length > 0) && (q.Length > 0))
				{
					string issuerHash = this.GetIssuerName(certObj.Certificate);
					string serialHex = this.GetSerialNumber(certObj.Certificate);

					if (issuerHash.Equals(a) && serialHex.ToUpper().Equals(q.ToUpper()))
					{
						x509Cert = certObj;
					}
				}
				else
				{
					// Match based on subject.
					string certSubject = SapConnector.CertificateStore2.GetSubjectName(certObj.Certificate);

					if (r.Equals("*"))
					{
						x509Cert = certObj;
						break;
					}

					if (SapConnector.CertificateEncoder.qr(certSubject, r))
					{
						x509Cert = certObj;
						break;
					}

					// Match based on fragment.
					if ((x509Cert == null) && (certSubject.ToLower().IndexOf(r.ToLower()) > -1))
					{
						x509Cert = certObj;
					}

					if (SapConnector.CertificateEncoder.v(@as, this.GetRawData(certObj.Certificate)))
					{
						x509Cert = certObj;
					}
				}
			}

			// Reporting order: a stored public key blob takes precedence over a matched
			// certificate. With neither, an empty result is returned when a key exists, and error
			// 272 is thrown when none does.
			SapConnector.CertificateInfo attributes = new SapConnector.CertificateInfo();

			if ((this.publicKeyBlob != null) && (this.publicKeyBlob.Length > 0))
			{
				attributes.w(this.publicKeyBlob);

				if (this.key.q() == 1)
				{
					attributes.N("RSA_RSA");
				}
				else if (this.key.q() == 2)
				{
					attributes.N("X957_DSA");
				}

				byte[] certData = SapConnector.EmptyBuffers.L;

				// Blobs that still contain PEM text are normalised before hashing, and others are
				// converted to DER. The MD5, SHA-1 and SHA-256 values are hex strings of those
				// bytes.
				SapConnector.KeyDataReader cB = SapConnector.CertificateUtil.PemRegex.g(SapConnector.CertificateEncoder.vC(this.publicKeyBlob));
				if (true == cB.d())
				{
					certData = SapConnector.CertificateUtil.NormalizeKeyBytes(this.publicKeyBlob);
				}
				else
				{
					certData = SapConnector.CertificateUtil.ToUnsignedDer(this.publicKeyBlob);
				}

				attributes.H(SapConnector.CertificateUtil.ComputeHashHex("MD5", certData));
				attributes.k(SapConnector.CertificateUtil.ComputeHashHex("SHA1", certData));
				attributes.u(SapConnector.CertificateUtil.ComputeHashHex("SHA256", certData));

				if (this.key != null)
				{
					attributes.x(this.key.EP());
				}
			}
			else if (x509Cert != null)
			{
				this.subjectName = SapConnector.CertificateStore2.GetSubjectName(x509Cert.Certificate);

				byte[] certData = this.GetRawData(x509Cert.Certificate);

				attributes.w(certData);
				attributes.v(this.GetNotBefore(x509Cert.Certificate));
				attributes.B(this.GetNotAfter(x509Cert.Certificate));
				attributes.d(this.GetExtensions(x509Cert.Certificate));
				attributes.j(this.GetIssuerName(x509Cert.Certificate));
				attributes.Y(x509Cert.LocalKeyId);
				attributes.N(this.GetKeyAlgorithmName(x509Cert.Certificate));
				attributes.x(this.GetKeySize(x509Cert.Certificate));
				attributes.a(this.GetSerialNumber(x509Cert.Certificate));
				attributes.o(this.GetSignatureAlgorithm(x509Cert.Certificate));
				attributes.e(this.subjectName);
				attributes.H(SapConnector.CertificateUtil.ComputeHashHex("MD5", certData));
				attributes.k(SapConnector.CertificateUtil.ComputeHashHex("SHA1", certData));
				attributes.u(SapConnector.CertificateUtil.ComputeHashHex("SHA256", certData));

				attributes.q(this.GetVersion(x509Cert.Certificate));
				attributes.s(x509Cert.FriendlyName);
				attributes.iL(x509Cert.HasPrivateKey);
			}
			else
			{
				if (this.key == null)
				{
					throw new RfcException2(272, "Cannot find specified certificate.");
				}
			}

			this.encodedResult = attributes.g();
			return attributes;
		}

		public virtual void SetPassword(string a)
		{
			throw new RfcException2(702, "Not implemented.");
		}

		/// <summary>
		/// DER bytes of the parsed certificate, as used for hashing, equality matching and PEM
		/// export.
		/// </summary>
		protected internal byte[] GetRawData(SapConnector.CertificateParser a)
		{
			byte[] certData = SapConnector.CertificateEncoder.w(a.c());
			return certData;
		}

		protected internal string GetNotBefore(SapConnector.CertificateParser a)
		{
			// Start of validity, formatted like "01-Jan-2024 00:00:00".
			DateTime fromDate = SapConnector.DateFormatter.R(a.V.Q.T.Y.m);
			string formattedFromDate = SapConnector.DateFormatter.R(fromDate, "dd-MMM-yyyy HH:mm:ss");

			return formattedFromDate;
		}

		protected internal string GetNotAfter(SapConnector.CertificateParser a)
		{
			string padded = a.V.Q.T.T.m;

			// A 13-character time is the two-digit-year form, and years below 50 are put in the
			// 2000s. For example "250101000000Z" becomes "20250101000000Z", while "990101000000Z"
			// is left as it is for DateFormatter.
			if (padded.Length == 13)
			{
				int yearValue = SapConnector.CertificateEncoder.d(SapConnector.CertificateEncoder.k(padded, 0, 2));
				if (yearValue < 50)
				{
					padded = "20" + padded;
				}
			}

			DateTime toDate = SapConnector.DateFormatter.R(padded);
			string formattedToDate = SapConnector.DateFormatter.R(toDate, "dd-MMM-yyyy HH:mm:ss");

			return formattedToDate;
		}

		protected internal SapConnector.ObjectList GetExtensions(SapConnector.CertificateParser a)
		{
			SapConnector.ObjectList extObjs = new SapConnector.ObjectList();

			// Extensions are listed only when the certificate has them. Each entry carries the
			// OID, the raw value and a flag that is true only when ext.s.I() holds and its first
			// byte is non-zero.
			if (a.V.Q.bao.asf)
			{
				SapConnector.Asn1Sequence exts = new SapConnector.Asn1Sequence();
				exts.a(a.V.Q.bao.n);
				for (int extIdx = 0; extIdx < exts.x(); extIdx++)
				{
					SapConnector.Asn1Attribute ext = (SapConnector.Asn1Attribute)exts.R(extIdx);
					extObjs.Add(new SapConnector.CertificateExtension(ext.i.G, ext.g.n, ext.s.I() && ext.s.n[0] != 0));
				}
			}

			return extObjs;
		}

		/// <summary>
		/// Joins every RDN attribute as "name=value" with ", ". Values containing a comma are
		/// quoted, and OIDs without a known name stay in dotted form, e.g. "CN=Test, O=\"A, B\"".
		/// SearchCertificate compares this exact string.
		/// </summary>
		protected internal string GetIssuerName(SapConnector.CertificateParser a)
		{
			SapConnector.ObjectList rdnSeq = a.V.Q.I.g.g;
			string output = "";

			for (int x = 0; x < rdnSeq.Y(); x++)
			{
				SapConnector.RelativeDistinguishedName attribSet = (SapConnector.RelativeDistinguishedName)rdnSeq.d(x);
				SapConnector.ObjectList objID = attribSet.g;

				for (int k = 0; k < objID.Y(); k++)
				{
					SapConnector.AttributeTypeValue objInfo = (SapConnector.AttributeTypeValue)objID.d(k);
					string objInfo_Name = objInfo.a.G;
					string objInfo_Value = "";

					// String tag 30 values are decoded as UTF-16BE; all other tags go through vG.
					if (objInfo.f.A == 30)
					{
						objInfo_Value = SapConnector.CertificateEncoder.qx(objInfo.f.n, "UTF-16BE");
					}
					else
					{
						objInfo_Value = SapConnector.CertificateEncoder.vG(objInfo.f.n);
					}

					if (objInfo_Value.IndexOf(",") >= 0)
					{
						objInfo_Value = "\"" + objInfo_Value + "\"";
					}

					if (SapConnector.CertificateUtil.LookupOidName(objInfo_Name) != null)
					{
						objInfo_Name = SapConnector.CertificateUtil.LookupOidName(objInfo_Name);
					}

					output = output + (output.Length > 0 ? ", " : "") + objInfo_Name + "=" + objInfo_Value;
				}
			}

			return output;
		}

		/// <summary>
		/// PEM text of the certificate's public key info, labelled RSA or DSA PUBLIC KEY by its
		/// algorithm OID. Unknown algorithms are returned unlabelled.
		/// </summary>
		protected internal static string GetPublicKeyPem(SapConnector.CertificateParser a)
		{
			byte[] certContent = a.V.Q.bam.c();
			string keyAlg_Renamed = a.V.Q.bam.m.I.G;

			if (keyAlg_Renamed.Equals("1.2.840.113549.1.1.1"))
			{
				certContent = SapConnector.CertificateEncoder.o(certContent, "RSA PUBLIC KEY");
			}
			else if (keyAlg_Renamed.Equals("1.2.840.10040.4.1"))
			{
				certContent = SapConnector.CertificateEncoder.o(certContent, "DSA PUBLIC KEY");
			}

			string certStr = SapConnector.CertificateEncoder.vG(certContent);
			return certStr;
		}

		/// <summary>
		/// Maps the key OID to the names also used in SearchCertificate and ExportPublicKeyPem, and
		/// returns an empty string for others.
		/// </summary>
		protected internal string GetKeyAlgorithmName(SapConnector.CertificateParser a)
		{
			string keyAlg_Renamed = a.V.Q.bam.m.I.G;

			if (keyAlg_Renamed.Equals("1.2.840.113549.1.1.1"))
			{
				return "RSA_RSA";
			}
			else if (keyAlg_Renamed.Equals("1.2.840.10040.4.1"))
			{
				return "X957_DSA";
			}

			return "";
		}

		/// <summary>
		/// RSA size comes from the modulus and DSA size from the public value, and 0 is returned
		/// for any other key type.
		/// </summary>
		protected internal int GetKeySize(SapConnector.CertificateParser a)
		{
			SapConnector.PublicKeyValue keyBits = a.V.Q.bam.h;

			if (keyBits is SapConnector.RsaPublicKeyData)
			{
				return this.GetPaddedBitSize(((SapConnector.RsaPublicKeyData)keyBits).G.n);
			}
			else if (keyBits is SapConnector.DsaPublicKeyData)
			{
				return this.GetPaddedBitSize(((SapConnector.DsaPublicKeyData)keyBits).n);
			}

			return 0;
		}

		/// <summary>
		/// Rounds the number from BigIntegerBytes.R() up to a multiple of 8, e.g. 1023 gives
		/// (1023+7)/8*8 = 1024.
		/// </summary>
		private int GetPaddedBitSize(byte[] a)
		{
			int keySize = (new SapConnector.BigIntegerBytes(a).R());
			int paddedBitSize = ((keySize + 7) / 8) * 8;
			return paddedBitSize;
		}

		protected internal string GetSerialNumber(SapConnector.CertificateParser a)
		{
			byte[] serialNumber = a.V.Q.x.n;

			// Reads the serial as a positive number in base 16 and left-pads with zeros to two
			// digits per byte. Bytes 00 0A give "A", then "000A", so leading zero bytes survive
			// and issuer/serial matching stays stable.
			string serial = (new SapConnector.BigIntegerBytes(1, serialNumber)).JX(16).ToUpper();
			for (; serial.Length < (serialNumber.Length * 2);)
			{
				serial = "0" + serial;
			}

			return serial;
		}

		protected internal string GetSignatureAlgorithm(SapConnector.CertificateParser a)
		{
			// Four OIDs map to fixed names, and the rest fall back to
			// CertificateUtil.GetOidDescription.
			string sigAlg = a.V.v.I.G;

			if (sigAlg.Equals("1.3.14.3.2.29"))
			{
				return "sha1RSA";
			}
			else if (sigAlg.Equals("1.2.840.113549.1.1.5"))
			{
				return "RSA_SHA1RSA";
			}
			else if (sigAlg.Equals("1.2.840.10040.4.3"))
			{
				return "DATA_STRUCTURE";
			}
			else if (sigAlg.Equals("1.2.840.113549.1.1.4"))
			{
				return "RSA_MD5";
			}
			else
			{
				return SapConnector.CertificateUtil.GetOidDescription(sigAlg);
			}
		}

		/// <summary>
		/// Same formatting as GetIssuerName but over the subject. It is static because
		/// ParseStoreData's helpers and ReadXmlKeys use it to set LocalKeyId.
		/// </summary>
		protected internal static string GetSubjectName(SapConnector.CertificateParser a)
		{
			SapConnector.ObjectList rdnSeq = a.V.Q.w.g.g;
			string output = "";

			for (int x = 0; x < rdnSeq.Y(); x++)
			{
				SapConnector.RelativeDistinguishedName attribSet = (SapConnector.RelativeDistinguishedName)rdnSeq.d(x);
				SapConnector.ObjectList objID = attribSet.g;

				for (int k = 0; k < objID.Y(); k++)
				{
					SapConnector.AttributeTypeValue objInfo = (SapConnector.AttributeTypeValue)objID.d(k);
					string objInfo_Name = objInfo.a.G;
					string objInfo_Value = "";

					if (objInfo.f.A == 30)
					{
						objInfo_Value = SapConnector.CertificateEncoder.qx(objInfo.f.n, "UTF-16BE");
					}
					else
					{
						objInfo_Value = SapConnector.CertificateEncoder.vG(objInfo.f.n);
					}

					if (objInfo_Value.IndexOf(",") >= 0)
					{
						objInfo_Value = "\"" + objInfo_Value + "\"";
					}

					if (SapConnector.CertificateUtil.LookupOidName(objInfo_Name) != null)
					{
						objInfo_Name = SapConnector.CertificateUtil.LookupOidName(objInfo_Name);
					}

					output = output + (output.Length > 0 ? ", " : "") + objInfo_Name + "=" + objInfo_Value;
				}
			}

			return output;
		}

		protected internal string GetVersion(SapConnector.CertificateParser a)
		{
			// X.509 stores the version as 0, 1 or 2, and unexpected values give an empty string.
			SapConnector.X509VersionKind version = (SapConnector.X509VersionKind)a.V.Q.f.Y;

			switch (version.L)
			{
				case 0:
					return "V1";

				case 1:
					return "V2";

				case 2:
					return "V3";

				default:
					return "";
			}
		}

		/// <summary>
		/// Returns the loaded key's private part whatever a and q are; null when no key is loaded.
		/// </summary>
		public virtual SapConnector.PrivateKey GetKeyPair(string a, string q)
		{
			if (this.key != null)
			{
				return this.key.I();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// A loaded key wins outright. Otherwise "*" and exact subject matches take the last such
		/// certificate, a case-sensitive substring keeps the first, and equal raw bytes override.
		/// Null is returned when nothing matches.
		/// </summary>
		public virtual SapConnector.AsymmetricKey FindSigningKey(string a, byte[] q)
		{
			if (this.key != null)
			{
				return this.key.c();
			}
			else
			{
				SapConnector.CertificateEntry x509Cert = null;

				for (int certIdx = 0; certIdx < this.certificates.Y(); certIdx++)
				{
					SapConnector.CertificateEntry certObj = (SapConnector.CertificateEntry)this.certificates.d(certIdx);

					if (a.Equals("*"))
					{
						x509Cert = certObj;
					}
					else if (SapConnector.CertificateStore2.GetSubjectName(certObj.Certificate).Equals(a))
					{
						x509Cert = certObj;
					}
					else if ((x509Cert == null) && (SapConnector.CertificateStore2.GetSubjectName(certObj.Certificate).IndexOf(a) > -1))
					{
						x509Cert = certObj;
					}

					if (SapConnector.CertificateEncoder.v(q, this.GetRawData(certObj.Certificate)))
					{
						x509Cert = certObj;
					}
				}

				if (x509Cert == null)
				{
					return null;
				}

				return this.CreateCryptoKey(x509Cert.Certificate);
			}
		}

		/// <summary>
		/// Rebuilds a public key object from the certificate. RSA uses modulus and exponent as
		/// positive integers, and DSA takes y from the key with g, p and q from the algorithm
		/// parameters. Any failure becomes error 280.
		/// </summary>
		protected internal SapConnector.AsymmetricKey CreateCryptoKey(SapConnector.CertificateParser a)
		{
			if (a == null)
			{
				return null;
			}

			SapConnector.AsymmetricKey key = null;
			SapConnector.PublicKeyValue kBits = a.V.Q.bam.h;

			if (kBits is SapConnector.RsaPublicKeyData)
			{
				try
				{
					SapConnector.CryptoAlgorithmFactory keyFact = SapConnector.CryptoAlgorithmFactory.M("RSA");
					SapConnector.BigIntegerBytes rsaMod = new SapConnector.BigIntegerBytes(1, ((SapConnector.RsaPublicKeyData)kBits).G.n);
					SapConnector.BigIntegerBytes rsaExp = new SapConnector.BigIntegerBytes(1, ((SapConnector.RsaPublicKeyData)kBits).d.n);
					SapConnector.RsaKeyParams rsaPubKeySpec = new SapConnector.RsaKeyParams(rsaMod, rsaExp);

					key = keyFact.S(rsaPubKeySpec);
				}
				catch (Exception)
				{
					throw new RfcException2(280, "Could not validate key data.");
				}
			}
			else if (kBits is SapConnector.DsaPublicKeyData)
			{
				try
				{
					SapConnector.DsaParameterSet dsaParams = new SapConnector.DsaParameterSet();
					dsaParams.a(a.V.Q.bam.m.A.c());

					SapConnector.BigIntegerBytes y = new SapConnector.BigIntegerBytes(1, ((SapConnector.DsaPublicKeyData)kBits).n);
					SapConnector.BigIntegerBytes g = new SapConnector.BigIntegerBytes(1, dsaParams.y.n);
					SapConnector.BigIntegerBytes p = new SapConnector.BigIntegerBytes(1, dsaParams.M.n);
					SapConnector.BigIntegerBytes q = new SapConnector.BigIntegerBytes(1, dsaParams.p.n);
					SapConnector.DsaKeyBase dsaPubKeySpec = new SapConnector.DsaKeyParams(y, g, p, q);

					SapConnector.CryptoAlgorithmFactory keyFact = SapConnector.CryptoAlgorithmFactory.M("DSA");
					key = keyFact.S(dsaPubKeySpec);
				}
				catch (Exception)
				{
					throw new RfcException2(280, "Could not validate key data.");
				}
			}
			else
			{
				throw new RfcException2(280, "Unrecognized public key format.");
			}

			return key;
		}

		/// <summary>
		/// Uses the same certificate selection as FindSigningKey but prefers a matched certificate
		/// over the loaded key. The i() bytes are PEM-wrapped by algorithm, and when neither source
		/// exists the empty buffer is converted and returned.
		/// </summary>
		public virtual string ExportPublicKeyPem(string a, byte[] q)
		{
			SapConnector.CertificateEntry x509Cert = null;

			for (int certIdx = 0; certIdx < this.certificates.Y(); certIdx++)
			{
				SapConnector.CertificateEntry certObj = (SapConnector.CertificateEntry)this.certificates.d(certIdx);

				if (a.Equals("*"))
				{
					x509Cert = certObj;
				}
				else if (SapConnector.CertificateStore2.GetSubjectName(certObj.Certificate).Equals(a))
				{
					x509Cert = certObj;
				}
				else if ((x509Cert == null) && (SapConnector.CertificateStore2.GetSubjectName(certObj.Certificate).IndexOf(a) > -1))
				{
					x509Cert = certObj;
				}

				if (SapConnector.CertificateEncoder.v(q, this.GetRawData(certObj.Certificate)))
				{
					x509Cert = certObj;
				}
			}

			byte[] certData = EmptyBuffers.L;

			SapConnector.AsymmetricKey key = null;
			string keyAlg = "";

			if (x509Cert != null && x509Cert.Certificate != null)
			{
				key = this.CreateCryptoKey(x509Cert.Certificate);
				keyAlg = this.GetKeyAlgorithmName(x509Cert.Certificate);
			}
			else if (this.key != null)
			{
				key = this.key.c();

				if (this.key.q() == 1)
				{
					keyAlg = "RSA_RSA";
				}
				else if (this.key.q() == 2)
				{
					keyAlg = "X957_DSA";
				}
			}

			if (key != null)
			{
				certData = key.i();
			}

			if (keyAlg.Equals("RSA_RSA"))
			{
				certData = SapConnector.CertificateEncoder.o(certData, "RSA PUBLIC KEY");
			}
			else if (keyAlg.Equals("X957_DSA"))
			{
				certData = SapConnector.CertificateEncoder.o(certData, "DSA PUBLIC KEY");
			}

			string certStr = SapConnector.CertificateEncoder.vG(certData);
			return certStr;
		}

		/// <summary>
		/// Returns the loaded key's private bytes PEM-wrapped by GetKeyType: 1 for RSA, 2 for DSA,
		/// others left unwrapped. Any exception, or no key, yields null.
		/// </summary>
		public virtual string ExportPrivateKeyPem(string a, string q)
		{
			byte[] privKeyData = null;
			try
			{
				if (this.key == null)
				{
					return null;
				}

				SapConnector.PrivateKey dkp = this.key.I();
				privKeyData = SapConnector.EmptyBuffers.L;
				if (dkp != null)
				{
					privKeyData = dkp.i();
				}

				int dkt = this.GetKeyType();
				switch (dkt)
				{
					case 1:
						privKeyData = SapConnector.CertificateEncoder.o(privKeyData, "RSA PRIVATE KEY");
						break;
					case 2:
						privKeyData = SapConnector.CertificateEncoder.o(privKeyData, "DSA PRIVATE KEY");
						break;
				}

				string privKeyStr = SapConnector.CertificateEncoder.vG(privKeyData);
				return privKeyStr;
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// True only when a key is loaded and its private part is non-null. Exceptions are treated
		/// as false.
		/// </summary>
		public virtual bool HasPrivateKey(string a)
		{
			try
			{
				if (this.key == null)
				{
					return false;
				}

				return this.key.I() != null;
			}
			catch (Exception)
			{
			}

			return false;
		}


		/// <summary>
		/// Returns an empty string for every argument.
		/// </summary>
		public virtual string GetComment(string a)
		{
			string cfgVal = "";

			return cfgVal;
		}

		/// <summary>
		/// 0 means nothing loaded and -1 means certificates only. Otherwise the key's q() is
		/// returned, which the code treats as 1 for RSA and 2 for DSA.
		/// </summary>
		public virtual int GetKeyType()
		{
			if (this.key == null)
			{
				if (this.certificates.Y() > 0)
				{
					return -1;
				}

				return 0;
			}

			return this.key.q();
		}

		/// <summary>
		/// Starts from the last certificate whose LocalKeyId equals a, or from the first
		/// certificate if none does. Its issuers are appended in order, and an empty array is
		/// returned when the store holds no certificates.
		/// </summary>
		public virtual SapConnector.Certificate[] GetCertificateChain(string a)
		{
			SapConnector.ObjectList certs = new SapConnector.ObjectList();

			SapConnector.CertificateParser certObj = null;
			for (int certIdx = 0; certIdx < this.certificates.Y(); certIdx++)
			{
				SapConnector.CertificateEntry cert = (SapConnector.CertificateEntry)this.certificates.d(certIdx);
				if (cert.LocalKeyId.Equals(a))
				{
					certObj = cert.Certificate;
				}
			}

			if ((certObj == null) && (this.certificates.Y() > 0))
			{
				certObj = ((SapConnector.CertificateEntry)this.certificates.d(0)).Certificate;
			}

			if (certObj != null)
			{
				certs.Add(new SapConnector.Certificate(SapConnector.CertificateEncoder.o(this.GetRawData(certObj), "CERTIFICATE")));
				this.AppendIssuerChain(certObj, certs);
			}

			SapConnector.Certificate[] certArray = (SapConnector.Certificate[])certs.ToArray(typeof(SapConnector.Certificate));
			return certArray;
		}

		/// <summary>
		/// Climbs the chain recursively. It stops at a certificate whose subject equals its issuer,
		/// or when no certificate with the issuer's subject verifies the signature. Verification
		/// errors just move on to the next candidate.
		/// </summary>
		private void AppendIssuerChain(SapConnector.CertificateParser a, SapConnector.ObjectList q)
		{
			string subject = SapConnector.CertificateStore2.GetSubjectName(a);
			string issuer = this.GetIssuerName(a);

			if (subject.Equals(issuer))
			{
				return;
			}

			for (int certIdx = 0; certIdx < this.certificates.Y(); certIdx++)
			{
				SapConnector.CertificateEntry certObj = (SapConnector.CertificateEntry)this.certificates.d(certIdx);
				string certSubject = SapConnector.CertificateStore2.GetSubjectName(certObj.Certificate);

				if (issuer.Equals(certSubject))
				{
					SapConnector.Certificate leafCert = new SapConnector.Certificate(SapConnector.CertificateEncoder.o(this.GetRawData(certObj.Certificate), "CERTIFICATE"));
					try
					{
						if (true == SapConnector.CertificateUtil.VerifySignature(a.V, leafCert))
						{
							q.Add(leafCert);

							this.AppendIssuerChain(certObj.Certificate, q);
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
		/// Hands every certificate to the visitor as PEM with its subject, issuer and serial, in
		/// load order.
		/// </summary>
		public virtual void WriteCertificates(SapConnector.CertificateVisitor a)
		{
			for (int certIdx = 0; certIdx < this.certificates.Y(); certIdx++)
			{
				SapConnector.CertificateParser certObj = ((SapConnector.CertificateEntry)this.certificates.d(certIdx)).Certificate;
				a.R(SapConnector.CertificateEncoder.o(this.GetRawData(certObj), "CERTIFICATE"), SapConnector.CertificateStore2.GetSubjectName(certObj), this.GetIssuerName(certObj), this.GetSerialNumber(certObj), false);
			}
		}

		/// <summary>
		/// Saving, deleting, importing, block reading and handle access all throw error 702.
		/// </summary>
		public virtual void ExportStore(string a, int q, int r, SapConnector.Certificate @as, SapConnector.CertificateInfo by, SapConnector.ObjectList ce, string cl, int cr, string cx)
		{
			throw new RfcException2(702, "Functionality not available");
		}

		public virtual void DeleteEntry(string a, string q)
		{
			throw new RfcException2(702, "Functionality not available");
		}

		public virtual void ImportFile(string a, string q, string r, int @as)
		{
			throw new RfcException2(702, "Functionality not available");
		}

		public virtual void ImportBytes(byte[] a, string q, string r, int @as)
		{
			throw new RfcException2(702, "Functionality not available");
		}

		public virtual void SaveStoreAs(string a, int q, int r, SapConnector.Certificate @as, SapConnector.CertificateInfo by, SapConnector.ObjectList ce, string cl, int cr, string cx)
		{
			throw new RfcException2(702, "Functionality not available");
		}

		public virtual string ReadBlock(byte[] a, long q, int r)
		{
			throw new RfcException2(702, "Functionality not available");
		}

		public virtual IntPtr GetHandle()
		{
			throw new RfcException2(702, "Functionality not available");
		}

		public virtual void SetHandle(IntPtr a)
		{
			throw new RfcException2(702, "Functionality not available");
		}
	}
}
