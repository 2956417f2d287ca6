/*
 * Produces an S/MIME signature as a readable stream, in one of two modes chosen through
 * SetFinalBlock. In the default mode, FillBuffer emits the opening boundary, copies the source in
 * 64 KB reads, then appends a signature part and the closing boundary. After SetFinalBlock(true),
 * it drains the source and emits only the signature. Both modes sign the bytes from source.b()
 * through Sign, which hands the stream's settings to the static SignData. SignData builds one
 * signer info per certificate with BuildSignerInfo, adds certificates through ParseCertificate and
 * AddCertificateChain, and encodes the result as a ContentInfo.
 */
using System;

namespace QueryRewriting
{
	internal sealed class SigningStream : CmsContent
	{
		private bool binaryEncoding;

		private bool addSigningTime;

		private bool includeCertificates;

		private bool hasToStore;

		private GMK source = null;

		private int digestType = 0;

		private bool includeChain = true;

		private bool usePss = false;

		private bool addSigningCertificate = false;

		private int signerIdType = 0;

		private string contentTypeOid = "1.2.840.113549.1.7.1";

		private bool finalBlock = false;

		private int length = 0;

		private byte[] buffer = null;

		private int position = 0;

		private string boundary = "";

		/// <summary>
		/// States: 0 boundary, 1 copying the source, 3 signature part, 4 finished, 5 signature
		/// only.
		/// </summary>
		private int state = 0;

		private ObjectList2 certificates = new ObjectList2();

		private string signerLabel = "";

		private IStreamWriter3 logger = null;

		internal SigningStream(GMK stream, string boundary, bool binaryEncoding, bool addSigningTime, bool includeCertificates, bool includeChain, int digestType, ObjectList2 certChain, bool hasToStore, bool usePss, int signerIdType)
		{
			this.source = stream;
			this.boundary = "--" + boundary;
			this.binaryEncoding = binaryEncoding;
			this.addSigningTime = addSigningTime;
			this.includeCertificates = includeCertificates;
			this.includeChain = includeChain;
			this.digestType = digestType;
			this.certificates = certChain;
			this.hasToStore = hasToStore;
			this.usePss = usePss;
			this.signerIdType = signerIdType;
		}

		/// <summary>
		/// Resetting state restarts the sequence: true jumps to the signature-only step, and false
		/// goes back to the opening boundary.
		/// </summary>
		public void SetFinalBlock(bool value)
		{
			this.finalBlock = value;
			if (this.finalBlock)
			{
				this.state = 5;
			}
			else
			{
				this.state = 0;
			}
		}

		/// <summary>
		/// Sets only the encapsulated content type of the SignedData. The content-type attribute
		/// built in BuildSignerInfo keeps its fixed value.
		/// </summary>
		public void SetContentType(string value)
		{
			this.contentTypeOid = value;
		}

		/// <summary>
		/// The label is passed to SignData as its capabilities argument, so it is parsed as a
		/// comma-separated capability list.
		/// </summary>
		public void SetSignerLabel(string value)
		{
			this.signerLabel = value;
		}

		/// <summary>
		/// Sets addSigningCertificate, which adds a signing-certificate-v2 attribute to each signer
		/// info.
		/// </summary>
		public void SetPreserveSubject(bool value)
		{
			this.addSigningCertificate = value;
		}

		public override int ReadByte()
		{
			if (this.position >= this.length)
			{
				this.FillBuffer();
				// State 4 produces no bytes, so a zero length here means the stream has finished.
				if (this.length == 0)
				{
					return -1;
				}
			}
			return this.buffer[this.position++] & 255;
		}

		public override int Read(byte[] b)
		{
			return this.Read(b, 0, b.Length);
		}

		public override int Read(byte[] b, int off, int len)
		{
			int num = 0;
			while (num < len)
			{
				if (this.position >= this.length)
				{
					this.FillBuffer();
				}
				if (this.length <= 0)
				{
					break;
				}
				int count = System.Math.Min(len - num, this.length - this.position);
				System.Array.Copy(this.buffer, this.position, b, off + num, count);
				num += count;
				this.position += count;
			}
			return num;
		}

		public override int Available()
		{
			int val = this.length - this.position + this.source.Available();
			return System.Math.Max(0, val);
		}

		public override void Close()
		{
			this.source.Close();
		}

		private void FillBuffer()
		{
			this.length = (this.position = 0);
			if (this.state == 0)
			{
				this.buffer = StringHelper2.aG(this.boundary + "\r\n");
				this.length = this.buffer.Length;
				this.state = 1;
				return;
			}
			if (this.state == 1)
			{
				this.buffer = new byte[65536];
				this.length = this.source.Read(this.buffer);
				if (this.length > 0)
				{
					return;
				}
				// There is no return here. An empty read falls through to state 3 in the same
				// call, so the signature part directly follows the copied content.
				this.state = 3;
			}
			if (this.state == 3)
			{
				ByteBuffer2 output = new ByteBuffer2();
				output.q(CryptoSettings.evr);
				output.l(this.boundary);
				output.q(CryptoSettings.evr);
				output.l("Content-Type: application/pkcs7-signature;  \tname=\"smime.p7s\"\r\n");
				output.l("Content-Disposition: attachment; filename=\"smime.p7s\"\r\n");
				if (this.binaryEncoding)
				{
					output.l("Content-Transfer-Encoding: binary\r\n\r\n");
				}
				else
				{
					output.l("Content-Transfer-Encoding: base64\r\n\r\n");
				}
				// The bytes from source.b() are what gets signed, and they are fetched only after
				// the source has been read to its end.
				byte[] digest = null;
				if (this.digestType != 0)
				{
					digest = this.source.b();
				}
				byte[] signature = this.Sign(digest);
				// Binary mode writes the raw DER signature. Otherwise the signature goes through
				// the StringHelper2.W overload with the true flag, and the part header declares
				// base64.
				output.q(this.binaryEncoding ? signature : StringHelper2.W(signature, 0, signature.Length, true));
				output.q(CryptoSettings.d);
				output.l(this.boundary + "--");
				output.q(CryptoSettings.evr);
				this.buffer = output.b();
				this.length = this.buffer.Length;
				this.state = 4;
				SigningStream.Log(this.logger, 1, "Signing complete", "INFO");
			}
			else if (this.state == 5)
			{
				// In signature-only mode, the source is read to its end and the bytes are
				// discarded before source.b() is called.
				byte[] chunk = new byte[65536];
				int read;
				do
				{
					read = this.source.Read(chunk);
				}
				while (read > 0);
				chunk = this.source.b();
				byte[] signature = this.Sign(chunk);
				this.buffer = (this.binaryEncoding ? signature : StringHelper2.W(signature, 0, signature.Length, true));
				this.length = this.buffer.Length;
				this.state = 4;
				SigningStream.Log(this.logger, 1, "Signing complete", "INFO");
			}
		}

		/// <summary>
		/// Passes signerLabel as the capabilities list and null for both attribute collections.
		/// BuildSignerInfo therefore builds attributes itself only when addSigningTime or
		/// addSigningCertificate is set.
		/// </summary>
		public byte[] Sign(byte[] content)
		{
			return SignData(content, this.certificates, this.digestType, this.addSigningTime, this.includeCertificates, this.includeChain, this.hasToStore, this.usePss, this.signerIdType, this.contentTypeOid, this.logger, this.signerLabel, null, null, this.addSigningCertificate);
		}

		/// <summary>
		/// Builds a SignedData with version 1, one digest algorithm from digestType, and an
		/// encapsulated content type but no content bytes. It adds one signer info per entry of
		/// certificates (none for an empty list) and, with includeCertificates, each signer's
		/// certificate and optional chain. PgpExceptions pass through unchanged; any other
		/// exception, such as a FormatException from a bad capability key size, is wrapped as code
		/// 10220.
		/// </summary>
		public static byte[] SignData(byte[] content, ObjectList2 certificates, int digestType, bool addSigningTime, bool includeCertificates, bool includeChain, bool hasToStore, bool usePss, int signerIdType, string contentTypeOid, IStreamWriter3 logger, string capabilities, EntryCollection signedAttributes, EntryCollection unsignedAttributes, bool addSigningCertificate)
		{
			try
			{
				dbY algorithm = SigningStream.GetSignatureAlgorithm(digestType);
				SignedDataContent2 signedData = new SignedDataContent2();
				signedData.D.i = 1;
				signedData.i.R(algorithm);
				string[] message = new string[5]
				{
					"Using signature hash algorithm: ",
					algorithm.U.H,
					" (",
					OcspNameUtil.J(algorithm.U.H),
					")"
				};
				SigningStream.Log(logger, 1, string.Concat(message), "SIGN");
				signedData.iff.K.H = contentTypeOid;
				signedData.iff.F.H = new Asn1Null();
				signedData.iff.F.k(false);
				signedData.ifg.k(includeCertificates);
				dbb certificateList = new dbb();
				for (int i = 0; i < certificates.Count; i++)
				{
					Certificate certificate = (Certificate)certificates[i];
					SigningStream.Log(logger, 1, "Signing with certificate \"" + KeyFormatter.NormalizeDistinguishedName(certificate.js()) + "\"", "SIGN");
					global::Certificate issuerSerial = SigningStream.ParseCertificate(certificate);
					dbX signerInfo = SigningStream.BuildSignerInfo(content, algorithm, addSigningTime, issuerSerial, certificate, hasToStore, usePss, signerIdType, capabilities, signedAttributes, unsignedAttributes, addSigningCertificate);
					signedData.u.R(signerInfo);
					if (includeCertificates)
					{
						SigningStream.AddCertificateChain(certificateList, certificate, issuerSerial, includeChain);
					}
				}
				// Replaces the collection set up above with the one filled in the loop.
				if (includeCertificates)
				{
					signedData.ifg = certificateList;
				}
				GMv.I(logger, "SIGN", signedData);
				GMv.X(logger, "SIGN", signedData);
				ContentInfo contentInfo = new ContentInfo();
				contentInfo.K.H = "1.2.840.113549.1.7.2";
				contentInfo.F.H = signedData;
				return contentInfo.A();
			}
			catch (PgpException)
			{
				throw;
			}
			catch (Exception innerException)
			{
				throw new PgpException(innerException, 10220, "Unable to prepare signature: " + PgpException.D(innerException));
			}
		}

		/// <summary>
		/// The signature covers either content as given or a digest of signed attributes. With
		/// signedAttributes supplied, missing content-type and digest entries are added. With none
		/// supplied but addSigningTime or addSigningCertificate set, the attribute set is built
		/// here. With neither, content goes to SignRawData unchanged.
		/// </summary>
		public static dbX BuildSignerInfo(byte[] content, dbY algorithm, bool addSigningTime, global::Certificate issuerSerialNum, Certificate cert, bool hasToStore, bool usePss, int signerIdType, string capabilities, EntryCollection signedAttributes, EntryCollection unsignedAttributes, bool addSigningCertificate)
		{
			dbX signerInfo = new dbX();
			if (signedAttributes != null)
			{
				Asn1Builder builder;
				if (!signedAttributes.HasEntry("1.2.840.113549.1.9.3"))
				{
					builder = signedAttributes.BeginEntry("1.2.840.113549.1.9.3");
					builder.WriteOidString("1.2.840.113549.1.7.1");
					signedAttributes.CommitEntry();
				}
				if (!signedAttributes.HasEntry("1.2.840.113549.1.9.4"))
				{
					builder = signedAttributes.BeginEntry("1.2.840.113549.1.9.4");
					builder.WriteOctetString(content);
					signedAttributes.CommitEntry();
				}
				if (addSigningCertificate && !SigningStream.HasSigningCertificate(signedAttributes))
				{
					signedAttributes.AddEntry("1.2.840.113549.1.9.16.2.47", SigningStream.EncodeSigningCertificateV2(cert, algorithm.U.H));
				}
				signerInfo.ife = new EntryCollection();
				// The attributes are stored under tag 160 (0xA0, implicit [0]) in the signer info
				// but encoded under tag 49 (0x31, SET) for hashing, as CMS requires. The caller's
				// collection is left at 49 afterwards.
				signedAttributes.Tag = 160;
				signerInfo.ife.CopyFrom(signedAttributes);
				signedAttributes.Tag = 49;
				byte[] encodedAttributes = signedAttributes.Encode();
				content = SigningStream.ComputeDigest(encodedAttributes, algorithm.U.H);
			}
			if (unsignedAttributes != null)
			{
				signerInfo.L = new EntryCollection();
				// Unsigned attributes take tag 161 (0xA1) and are not part of the signed digest.
				unsignedAttributes.Tag = 161;
				signerInfo.L.CopyFrom(unsignedAttributes);
			}
			// The content-type value here is fixed and not taken from contentTypeOid.
			if (signedAttributes == null && (addSigningTime || addSigningCertificate))
			{
				signerInfo.i.k(true);
				CertificateRequestData contentTypeAttribute = new CertificateRequestData();
				contentTypeAttribute.A.H = "1.2.840.113549.1.9.3";
				Asn1ObjectIdentifier contentTypeValue = new Asn1ObjectIdentifier();
				contentTypeValue.Oid = "1.2.840.113549.1.7.1";
				contentTypeAttribute.f.R(contentTypeValue);
				signerInfo.i.R(contentTypeAttribute);
				if (addSigningTime)
				{
					CertificateRequestData signingTimeAttribute = new CertificateRequestData();
					signingTimeAttribute.A.H = "1.2.840.113549.1.9.5";
					Asn1Time signingTime = new Asn1Time();
					signingTime.SetToCurrentTime();
					signingTimeAttribute.f.R(signingTime);
					signerInfo.i.R(signingTimeAttribute);
				}
				CertificateRequestData digestAttribute = new CertificateRequestData();
				digestAttribute.A.H = "1.2.840.113549.1.9.4";
				Asn1OctetString digestValue = new Asn1OctetString();
				digestValue.Content = content;
				digestAttribute.f.R(digestValue);
				signerInfo.i.R(digestAttribute);
				if (addSigningCertificate)
				{
					signerInfo.i.R(SigningStream.CreateSigningCertificateAttribute(cert, algorithm.U.H));
				}
				if (!StringHelper2.Ha(capabilities))
				{
					// Each capability is an OID with an optional -keysize suffix. For example,
					// "1.2.3-128,1.2.4" gives two identifiers: the first carries integer 128, and
					// the second has k(false) applied. A non-numeric size makes int.Parse throw.
					string[] capabilityList = StringHelper2.GD(capabilities, ",");
					CertificateRequestData capabilitiesAttribute = new CertificateRequestData();
					capabilitiesAttribute.A.H = "1.2.840.113549.1.9.15";
					dOQ capabilitySequence = new dOQ();
					for (int i = 0; i < capabilityList.Length; i++)
					{
						string[] parts = StringHelper2.GD(capabilityList[i], "-");
						AlgorithmIdentifier3 capability = new AlgorithmIdentifier3();
						capability.U.H = parts[0];
						if (parts.Length > 1 && !StringHelper2.Ha(parts[1]))
						{
							Asn1Integer keySize = new Asn1Integer();
							keySize.Value = int.Parse(parts[1]);
							capability.D = keySize;
						}
						else
						{
							capability.D.k(false);
						}
						capabilitySequence.R(capability);
					}
					capabilitiesAttribute.f.R(capabilitySequence);
					signerInfo.i.R(capabilitiesAttribute);
				}
				byte[] encodedAttributes = signerInfo.i.A();
				// The encoding starts with the context tag. Overwriting byte 0 with 49 (0x31)
				// gives the SET form that is hashed, while signerInfo keeps its own tagging.
				encodedAttributes[0] = 49;
				content = SigningStream.ComputeDigest(encodedAttributes, algorithm.U.H);
			}
			byte[] signature;
			try
			{
				string hashName = OcspNameUtil.J(algorithm.U.H);
				signature = CertificateSigner.SignRawData(cert, content, hashName, usePss, hasToStore, 1);
			}
			catch (PgpException innerException)
			{
				throw new PgpException(innerException, 10220, "Unable to sign data");
			}
			// signerIdType 0 identifies the signer by issuer and serial (version 1). Type 1 uses
			// the subject key identifier (version 3), and 10198 is thrown if the certificate lacks
			// it. Other values leave the signer id untouched.
			if (signerIdType == 0)
			{
				signerInfo.D.i = 1;
				signerInfo.ifa.e = issuerSerialNum.T.ier;
				signerInfo.ifa.e.X = issuerSerialNum.T.ier.X;
				signerInfo.ifa.r = issuerSerialNum.T.H;
				signerInfo.ifa.r.L = issuerSerialNum.T.H.Content;
			}
			else if (signerIdType == 1)
			{
				byte[] keyIdentifier = cert.LO();
				if (keyIdentifier == null || keyIdentifier.Length == 0)
				{
					throw new PgpException(10198, "Certificate not contain SubjectKeyIdentifier extension");
				}
				signerInfo.D.i = 3;
				signerInfo.ifb.Content = keyIdentifier;
			}
			signerInfo.d = algorithm;
			// When cert.jE() returns 3, a fixed OID is used regardless of usePss. Otherwise usePss
			// selects the PSS OID, with parameters naming the digest OID for both hashes, and the
			// fallback is a third fixed OID.
			if (cert.jE() == 3)
			{
				signerInfo.t.U.H = "1.2.840.10045.2.1";
			}
			else if (usePss)
			{
				signerInfo.t.U.H = "1.2.840.113549.1.1.10";
				dbL value = new dbL(algorithm.U.H, algorithm.U.H, -1);
				signerInfo.t.D = value;
			}
			else
			{
				signerInfo.t.U.H = "1.2.840.113549.1.1.1";
			}
			signerInfo.ifc.Content = signature;
			return signerInfo;
		}

		/// <summary>
		/// Either OID counts as an existing signing-certificate attribute, so none is added when
		/// one is present.
		/// </summary>
		private static bool HasSigningCertificate(EntryCollection attributes)
		{
			return attributes.HasEntry("1.2.840.113549.1.9.16.2.12") || attributes.HasEntry("1.2.840.113549.1.9.16.2.47");
		}

		private static CertificateRequestData CreateSigningCertificateAttribute(Certificate cert, string alg)
		{
			CertificateRequestData attribute = new CertificateRequestData();
			attribute.A.H = "1.2.840.113549.1.9.16.2.47";
			Asn1ExplicitTag value = new Asn1ExplicitTag();
			value.c(SigningStream.EncodeSigningCertificateV2(cert, alg));
			attribute.f.R(value);
			return attribute;
		}

		/// <summary>
		/// Hashes the bytes from LW() with aoid, or with 2.16.840.1.101.3.4.2.1 (sha-256 in
		/// ComputeDigest's table) when Ha flags aoid. The hash is paired with a ParameterBlock
		/// filled from fields of the parsed certificate.
		/// </summary>
		private static byte[] EncodeSigningCertificateV2(Certificate cert, string aoid)
		{
			string hashOid = (!StringHelper2.Ha(aoid)) ? aoid : "2.16.840.1.101.3.4.2.1";
			byte[] encodedCertificate = cert.LW();
			CertificateItem certificateItem = new CertificateItem();
			Asn1Parser stream = new Asn1Parser(encodedCertificate);
			certificateItem.U(stream);
			ParameterBlock issuerSerial = new ParameterBlock();
			issuerSerial.X = certificateItem.D.d;
			issuerSerial.C = certificateItem.D.B;
			issuerSerial.W(certificateItem.D.gjw.gjl);
			EntryBlock block = new EntryBlock();
			DigestAlgorithmInfo certificateHash = new DigestAlgorithmInfo();
			certificateHash.Algorithm.D = hashOid;
			certificateHash.Digest = CryptoEngine.ComputeHash(OcspNameUtil.J(hashOid), encodedCertificate);
			certificateHash.Parameters = issuerSerial;
			block.Items.Add(certificateHash);
			Asn1Builder builder = new Asn1Builder();
			block.Write(builder);
			return builder.ToByteArray();
		}

		/// <summary>
		/// By ComputeDigest's table, 1 is sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384 and 6
		/// sha-512. Any other value, including 0, throws 10194.
		/// </summary>
		public static dbY GetSignatureAlgorithm(int dtype)
		{
			dbY algorithm = new dbY();
			if (dtype == 1)
			{
				algorithm.U.H = "1.3.14.3.2.26";
			}
			else if (dtype == 2)
			{
				algorithm.U.H = "1.2.840.113549.2.5";
			}
			else if (dtype == 4)
			{
				algorithm.U.H = "2.16.840.1.101.3.4.2.1";
			}
			else if (dtype == 5)
			{
				algorithm.U.H = "2.16.840.1.101.3.4.2.2";
			}
			else if (dtype == 6)
			{
				algorithm.U.H = "2.16.840.1.101.3.4.2.3";
			}
			else
			{
				if (dtype != 3)
				{
					throw new PgpException(10194, "Unrecognized hash algorithm.");
				}
				algorithm.U.H = "2.16.840.1.101.3.4.2.4";
			}
			return algorithm;
		}

		/// <summary>
		/// Re-parses the certificate from the bytes of LW(). Any failure becomes error 10280, with
		/// a message that includes the js() and jR() values.
		/// </summary>
		public static global::Certificate ParseCertificate(Certificate scs)
		{
			global::Certificate parsed = new global::Certificate();
			try
			{
				parsed.ieu = scs.LW();
				parsed.b(parsed.ieu);
			}
			catch (Exception)
			{
				int num = 10280;
				string[] message = new string[5]
				{
					"Unable to parse certificate.(Issuer=",
					scs.js(),
					", SerialNum=",
					scs.jR(),
					")"
				};
				throw new PgpException(num, string.Concat(message));
			}
			return parsed;
		}

		/// <summary>
		/// Always adds the signer's own parsed certificate. With doChain, entries of cert.Z() are
		/// added starting at index 1, so chain[0] is never added here. Each entry is re-parsed, so
		/// a bad one throws 10280.
		/// </summary>
		public static void AddCertificateChain(dbb clist, Certificate cert, global::Certificate issuerSerialNum, bool doChain)
		{
			PrivateKeyInfo entry = new PrivateKeyInfo();
			entry.iey = issuerSerialNum;
			clist.R(entry);
			Certificate[] chain = doChain ? cert.Z() : null;
			if (chain == null)
			{
				return;
			}
			for (int i = 1; i < chain.Length; i++)
			{
				entry = new PrivateKeyInfo();
				global::Certificate parsed = SigningStream.ParseCertificate(chain[i]);
				entry.iey = parsed;
				clist.R(entry);
			}
		}

		/// <summary>
		/// Maps a digest OID to the hash name passed to CryptoEngine; for example,
		/// 2.16.840.1.101.3.4.2.1 hashes with sha-256. An OID outside the six listed throws 10220.
		/// </summary>
		private static byte[] ComputeDigest(byte[] data, string alg)
		{
			string hashName = "";
			if (alg.Equals("1.2.840.113549.2.5"))
			{
				hashName = "md5";
			}
			else if (alg.Equals("1.3.14.3.2.26"))
			{
				hashName = "sha1";
			}
			else if (alg.Equals("2.16.840.1.101.3.4.2.1"))
			{
				hashName = "sha-256";
			}
			else if (alg.Equals("2.16.840.1.101.3.4.2.2"))
			{
				hashName = "sha-384";
			}
			else if (alg.Equals("2.16.840.1.101.3.4.2.3"))
			{
				hashName = "sha-512";
			}
			else
			{
				if (!alg.Equals("2.16.840.1.101.3.4.2.4"))
				{
					throw new PgpException(10220, "Unable to compute message digest.");
				}
				hashName = "sha-224";
			}
			return CryptoEngine.ComputeHash(hashName, data);
		}

		private static void Log(IStreamWriter3 ds, int num, string dat, string lvt)
		{
			// Writes only when ds is non-null, its GetStreamPosition() is at least num, and
			// IsStreamOpen() is true.
			if (ds != null && ds.GetStreamPosition() >= num && ds.IsStreamOpen())
			{
				ds.WriteStreamTriple(num, dat, lvt);
			}
		}
	}
}
