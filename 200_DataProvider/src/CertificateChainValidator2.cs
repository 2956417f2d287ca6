/*
 * Builds self-signed or issuer-signed X.509 certificates, packs a new key pair and its certificate
 * chain into password-protected PKCS#12 bytes, and checks certificate signatures against a public
 * key. CreateEncryptedPfx picks a key algorithm, gets a KeyStore from wH, and hands that same
 * KeyStore first to CreateCertificate and then to BuildPfxStructure. BuildPfxStructure encrypts
 * the private key and the certificates with ApplyPbeCipher and seals the result with ComputeMac.
 * Verification runs the other way: VerifyCertificate parses DER bytes, VerifyCertificateSignature
 * separates the signature, and VerifyRawSignature turns the signature OID into a hash name. Both
 * directions share the OID tables, while NormalizeDn and ReadDnToken put distinguished names into
 * a sorted canonical form for DnContains.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;


namespace DataProvider
{
	/// <summary>
	/// Creates certificates and PKCS#12 data and verifies certificate signatures.
	/// </summary>
	internal sealed partial class CertificateChainValidator2
	{
		/// <summary>
		/// Creates a certificate and returns it with its private key as PKCS#12 data.
		/// </summary>
		/// <param name="subject">The certificate subject.</param>
		/// <param name="serialNumber">The certificate serial number.</param>
		/// <param name="password">The password that protects the PKCS#12 data.</param>
		/// <param name="startOffsetDays">The number of days from now until the certificate becomes valid.</param>
		/// <param name="validDays">The number of days the certificate is valid.</param>
		/// <param name="issuer">The issuer that signs the certificate, or null for a self-signed certificate.</param>
		/// <param name="publicKey">The public key used to choose the key algorithm.</param>
		/// <param name="extensions">The list of certificate extensions.</param>
		/// <param name="keySize">The size of the key in bits.</param>
		/// <param name="hashAlgorithm">The hash algorithm of the signature.</param>
		/// <param name="keyAlgorithm">The key algorithm.</param>
		/// <returns>The DER encoded PKCS#12 data.</returns>
		public static byte[] CreateEncryptedPfx(String subject, int serialNumber, String password, int startOffsetDays, int validDays, CertStoreSettings issuer, CertificateDescriptor publicKey, ItemList extensions, int keySize, String hashAlgorithm, String keyAlgorithm)
		{
			// A default is chosen only when StringHelper.yC accepts keyAlgorithm; otherwise the
			// caller's value is kept. The issuer is checked before publicKey, so the issuer's
			// algorithm wins: an issuer reporting "X957_DSA" and a publicKey reporting
			// "IdEcPublicKey" give "DSA". When neither matches, the result stays "RSA".
			if (StringHelper.yC(keyAlgorithm))
			{
				keyAlgorithm = "RSA";
				if (issuer != null && issuer.XH().Equals("X957_DSA"))
				{
					keyAlgorithm = "DSA";
				}
				else if (issuer != null && issuer.XH().Equals("IdEcPublicKey"))
				{
					keyAlgorithm = "ECDSA_P256";
				}
				else if (issuer != null && issuer.XH().Equals("EdDSA"))
				{
					keyAlgorithm = "Ed25519";
				}
				else if (publicKey != null && publicKey.v().Equals("X957_DSA"))
				{
					keyAlgorithm = "DSA";
				}
				else if (publicKey != null && publicKey.v().Equals("IdEcPublicKey"))
				{
					keyAlgorithm = "ECDSA_P256";
				}
				else if (publicKey != null && publicKey.v().Equals("EdDSA"))
				{
					keyAlgorithm = "Ed25519";
				}
			}
			

			// The certificate and the PKCS#12 data must use this one KeyStore, because the
			// certificate carries its public key and the PFX carries its private key. The
			// certificate is built first because BuildPfxStructure embeds its encoding.
			KeyStore signAlgo = wH(keyAlgorithm, keySize);
			// Create the certificate.
			SignerInfo2 certificate = CreateCertificate(
				signAlgo,
				subject,
				serialNumber,
				startOffsetDays,
				validDays,
				issuer, extensions, hashAlgorithm
			);
			// Create the PKCS#12 data.
			byte[] pkcs12Content = BuildPfxStructure(
				certificate,
				password,
				signAlgo, issuer
			);

			return pkcs12Content;
		}

		public static byte[] BuildPfxStructure(SignerInfo2 cert, String password, KeyStore signAlgo, CertStoreSettings local_KeyInfo)
		{
			// privateKey stays null for a key type that none of the checks match, and
			// privateKey.r() below then throws NullReferenceException.
			Cfy privateKey = null;
			if (signAlgo.IsRsa())
			{
				privateKey = qe(signAlgo.ExportRsaPrivate());
			} 
			else if (signAlgo.IsDsa())
			{
				privateKey = qT(signAlgo.ExportDsaPrivate());
			}
			else if (signAlgo.IsEcdsa() || signAlgo.IsEdDsa())
			{
				privateKey =
					qR(signAlgo.IsEcdsa() ? signAlgo.ExportEcdsaPrivate() : signAlgo.ExportEdDsaPrivate());
			}

			// One PbeParameters object with an 8-byte random salt and 2000 iterations is shared by
			// the key-bag encryption and the certificate encryption below.
			PbeParameters s1 = new PbeParameters();
			byte[] salt1 = CryptoFacade.GenerateRandomBytes(8);
			s1.D.fsj = salt1;
			s1.t.I = 2000;

			EncryptedDataInfo certBag = new EncryptedDataInfo();
			// ApplyPbeCipher maps this OID to "tripledes" with a 192-bit key, so the key
			// derivation yields 24 key bytes and 8 IV bytes.
			certBag.t.S.fsl = "1.2.840.113549.1.12.1.3";
			certBag.t.I = s1;
			// To protect secret key data, by the triple DES encryption algorithm.
			certBag.P.fsj = ApplyPbeCipher(privateKey.r(),
				"1.2.840.113549.1.12.1.3", s1.D.fsj, s1.t.I, password);
			
			// The same friendlyName attribute is also given to the end-entity certificate bag
			// through AddCertificateBag, so the key and its certificate carry matching attributes.
			Attribute2 friendlyName = new Attribute2();
			friendlyName.V.fsl = "1.2.840.113549.1.9.21";
		
			BerPrimitive fn1 = new BerPrimitive(); 
			fn1.fsj = StringHelper.wA(16777216);
			friendlyName.t.E(fn1);
			
			// The local key id is attached only to the key bag.
			Attribute2 locaKeyInfo = new Attribute2();
			locaKeyInfo.V.fsl = "1.2.840.113549.1.9.20";
		
			String guid = "";
			// Builds an 18-character string, one GenerateRandomIntBelow(9) result per step, each
			// appended as its decimal text.
			for (int i = 0; i < 18; i++) 
			{
				guid += CryptoFacade.GenerateRandomIntBelow(9);
			}
			
			BerNode fn2 = new BerNode();
			fn2.Y(30);
			fn2.fsj = StringHelper.sk(guid, "UTF-16BE");
			locaKeyInfo.t.E(fn2);
			
			// The key bag holds the encrypted private key together with the friendly name and the
			// local key id attributes.
			SafeBag idBag = new SafeBag();
			idBag.V.fsl = "1.2.840.113549.1.12.10.1.2";
			idBag.c.k = certBag;
			idBag.d.E(friendlyName);
			idBag.d.E(locaKeyInfo);

			DerSequence tempContent1 = new DerSequence();
			tempContent1.E(idBag);

			BerOctetStream tempData1 = new BerOctetStream();
			tempData1.fsj = tempContent1.r();
			
			// The key bag sits in a plain Data content info because its contents are already
			// encrypted by ApplyPbeCipher above.
			ContentInfoDecoder data = new ContentInfoDecoder();
			data.ContentTypeField.fsl = "1.2.840.113549.1.7.1"; // 1.2.840.113549.1.7.1 - Data
			data.ContentField.k = tempData1;
			
			ByteString keyBag = new ByteString();

			// The end-entity certificate is stored as its own DER encoding.
			keyBag.fsj = cert.r();

			DerSequence tempContent = new DerSequence();
			AddCertificateBag(tempContent, friendlyName, keyBag);

			// Each certificate from the issuer chain is added as a separate certificate bag with
			// no attributes; for a self-signed certificate only the end-entity bag is present.
			if (local_KeyInfo != null)
			{
				CertStoreSettings[] IssuerCertChain = local_KeyInfo.n();
				for (int i = 0; i < IssuerCertChain.Length; i++)
				{
					ByteString IssuerCert = new ByteString();

					IssuerCert.fsj = IssuerCertChain[i].RW();

					AddCertificateBag(tempContent, (Attribute2)null, IssuerCert);
				}
			}
			CryptoFacade.FillRandomBytes(salt1, 0, salt1.Length);

			s1.D.fsj = salt1;
			VersionedSet encData = new VersionedSet();
			encData.Version.I = 0;
			// ProtocolConstants.AllowLegacyHash chooses the cipher for the certificate bags. In
			// ApplyPbeCipher, OID .3 gives triple DES with a 24-byte key, and OID .6 gives RC2
			// with a 40-bit key, which is 5 key bytes.
			if (ProtocolConstants.AllowLegacyHash == true)
			{
				encData.Items.G.fsl = "1.2.840.113549.1.7.1";
				encData.Items.i.I = s1;
				encData.Items.i.S.fsl = "1.2.840.113549.1.12.1.3";
				// To protect the certificate, by the triple DES encryption algorithm.
				encData.Items.v.fsj = ApplyPbeCipher(tempContent.r(),
						"1.2.840.113549.1.12.1.3",
						s1.D.fsj, s1.t.I, password);
			}
			else
			{
				encData.Items.G.fsl = "1.2.840.113549.1.7.1";
				encData.Items.i.I = s1;
				encData.Items.i.S.fsl = "1.2.840.113549.1.12.1.6";
				// To protect the certificate, by the RC2 with 40 bit length.
				encData.Items.v.fsj = ApplyPbeCipher(tempContent.r(),
						"1.2.840.113549.1.12.1.6",
						s1.D.fsj, s1.t.I, password);
			}
			
			// The encrypted certificate bags are wrapped in an EncryptedData content info.
			ContentInfoDecoder encryptedData = new ContentInfoDecoder();
			encryptedData.ContentTypeField.fsl = "1.2.840.113549.1.7.6";
			encryptedData.ContentField.k = encData;
			
			// The authenticated safe holds the key content info first and the certificate content
			// info second.
			AuthenticatedSafe safeInfo = new AuthenticatedSafe();
			safeInfo.E(data);
			safeInfo.E(encryptedData);
			
			// The MAC uses the SHA-1 algorithm OID and a fresh 20-byte salt. It covers the
			// encoding of safeInfo, so both content infos must be added before this step; anything
			// added afterwards would not match the MAC.
			MacData mac = new MacData();
			mac.U.Q.S.fsl = "1.3.14.3.2.26";
			mac.U.Q.I.U(false);
			salt1 = CryptoFacade.GenerateRandomBytes(20);
			mac.P.fsj = salt1;
			mac.U.d.fsj = ComputeMac(safeInfo.r(), salt1, password);
			mac.him.U(false);
			
			Pfx pkcs12 = new Pfx();
			// The PFX version is 3. The auth-safe content is the same safeInfo encoding that the
			// MAC was computed over.
			pkcs12.p.I = 3;
			pkcs12.d.ContentTypeField.fsl = "1.2.840.113549.1.7.1";
			pkcs12.d.ContentField.k = new BerPrimitive(safeInfo.r());
			pkcs12.hil = mac;
			
			byte[] pfx = pkcs12.r();
			return pfx;
		}
		
		/// <summary>
		/// Creates the certificate.
		/// </summary>
		/// <param name="signAlgo">The key that signs a self-signed certificate.</param>
		/// <param name="subject">The certificate subject.</param>
		/// <param name="serialNumber">The certificate serial number.</param>
		/// <param name="startOffsetDays">The number of days from now until the certificate becomes valid.</param>
		/// <param name="validDays">The number of days the certificate is valid.</param>
		/// <param name="issuer">The issuer that signs the certificate, or null for a self-signed certificate.</param>
		/// <param name="extensions">The list of certificate extensions.</param>
		/// <param name="hashAlgorithm">The hash algorithm of the signature.</param>
		/// <returns>The object containing X509 certificate.</returns>
		public static SignerInfo2 CreateCertificate(KeyStore signAlgo, String subject, int serialNumber, int startOffsetDays, int validDays, CertStoreSettings issuer, ItemList extensions, String hashAlgorithm)
		{
			// With an issuer, the issuer's key type decides the signature algorithm; without one,
			// the new key's type decides. The values 1 to 4 follow the comments below.
			int signAlgoType = issuer == null ? signAlgo.keyType : issuer.XT();
			// Create signature OID
			String oid = "";
			VersionInteger tbsVersion = null;
			SignerInfo2 tbs;
			int[] timeType = new int[1];
			byte[] signature = null;
			String hashAlgo;

			// For RSA, a hash name such as "sha256" becomes "1.2.840.113549.1.1.11". A name that
			// SignatureOidFromHash does not recognise is passed through unchanged, and
			// HashFromSignatureOid later throws CryptographicException for it.
			if (signAlgoType == 1) // RSA
				oid = SignatureOidFromHash(hashAlgorithm);
			else if (signAlgoType == 2) // DSA
				oid = "1.2.840.10040.4.3";
			else if (signAlgoType == 3) // ECDSA
				oid = SignatureOidFromKeyType(signAlgo.ecParameters.fkl);
			else if (signAlgoType == 4) // EdDSA
				oid = signAlgo.edParameters.E();

			// The integer 2 is how the TBS version field encodes an X.509 version 3 certificate,
			// which is needed because extensions may be added.
			tbsVersion = new VersionInteger();
			tbsVersion.I = 2;
			// Create TBS Certificate.

			tbs = new SignerInfo2();
			tbs.SignerInfoSequence.P.k = tbsVersion;
			// Serial number.
			tbs.SignerInfoSequence.hit.fsj = new BigNumber2(1, StringHelper.wA(serialNumber)).s();
			// For a self-signed certificate the issuer name is the subject. Otherwise it is the
			// subject name taken from the issuer certificate's parsed encoding.
			if (issuer == null)
			{
				tbs.SignerInfoSequence.c.Q = o(subject);
			} 
			else
			{
				SignerInfo2 tempSubject = new SignerInfo2();
				tempSubject.F(issuer.RW());
				tbs.SignerInfoSequence.c.Q = tempSubject.SignerInfoSequence.q.Q;
			}

			// TBS Certificate Validity.
			tbs.SignerInfoSequence.hiu.P.j = d(DateTime.UtcNow.AddDays(startOffsetDays), timeType);
			tbs.SignerInfoSequence.hiu.P.p = timeType[0];
			tbs.SignerInfoSequence.hiu.t.j = d(DateTime.UtcNow.AddDays(startOffsetDays).AddDays(validDays), timeType);
			tbs.SignerInfoSequence.hiu.t.p = timeType[0];

			tbs.SignerInfoSequence.q.Q = o(subject);
			// TBS Certificate Public Key.
			tbs.SignerInfoSequence.hiv = ej(signAlgo);
			// TBS SignatureAlgorithm.
			tbs.SignerInfoSequence.u.S.fsl = oid;
			// Add client specified extensions
			if (extensions != null && extensions.Count > 0)
			{
				// The extensions block is written only when at least one extension is supplied.
				tbs.SignerInfoSequence.V.O = true;
				Extensions sequence = new Extensions();
				for (int i = 0; i < extensions.Count; ++i)
				{
					// Every item must be a TextPayload, otherwise the cast throws
					// InvalidCastException. GetText2 supplies the extension OID and GetData
					// supplies the value bytes.
					TextPayload altName = (TextPayload) extensions[i];
					string type_str = altName.GetText2();
					Extension subAltName = new Extension();
					subAltName.ExtnId.fsl = type_str;
					subAltName.ExtnValue.fsj = altName.GetData();
					if (altName.IsEncoded())
					{
						// IsEncoded marks the extension critical, and the single byte 0xFF is the
						// DER encoding of TRUE.
						subAltName.Critical.O = true;
						BerNode temp = subAltName.Critical;
						byte[] tempB = new byte[1];
						tempB[0] = 0xFF;
						temp.fsj = tempB;
					}
					else 
					{
						subAltName.Critical.O = false;
					}
					sequence.E(subAltName);
				}
				tbs.SignerInfoSequence.V.fsj = sequence.r();
			}

			// The outer signature algorithm is given the same OID as the TBS signature field,
			// because the two must agree.
			tbs.DigestAlgorithmField.S.fsl = oid;
			// Create Signature: IssuerSignature
			if (issuer != null)
			{
				// For an RSA issuer, the hash comes from the signature OID. For a DSA issuer the
				// hash is always SHA1. For any other issuer key type no signature is made, so
				// signature stays null and signature.Length below throws NullReferenceException.
				if (issuer.XT() == 1)
				{
					signature = SignatureHelper.SignData(issuer, tbs.SignerInfoSequence.r(), HashFromSignatureOid(oid));
				}
				else if (issuer.XT() == 2)
				{
					signature = SignatureHelper.Sign(issuer, tbs.SignerInfoSequence.r(), "SHA1", false, 1);
				}
				else if (issuer.XT() == 3)
				{
					throw new ArchiveException("ECDSA issuing certificates are not supported.");
				}
                else if (issuer.XT() == 4)
                {
                    throw new ArchiveException("EdDSA issuing certificates are not supported.");
                }
			}
			else
			{
				tbs.DigestAlgorithmField.S.fsl = oid;
				hashAlgo = "SHA1";
				if (signAlgo.IsRsa())
				{
					hashAlgo = HashFromSignatureOid(oid);
				} else if (signAlgo.IsEcdsa())
				{
					hashAlgo = HashFromEcdsaOid(oid);
				} else if (signAlgo.IsEdDsa())
				{
					tbs.DigestAlgorithmField.I.U(false);
				}
				signature = SignatureHelper.SignWithKey(signAlgo, tbs.SignerInfoSequence.r(), hashAlgo, false, 1);
			}
			// add unused-bit specifier in front of signature 'fss'
			byte[] fss_tmp = new byte[signature.Length + 1];
			// Byte 0 of the new array stays zero because C# arrays start zeroed. That zero is the
			// unused-bits count in front of the signature bits.
			IoUtil.CopyRange(signature, 0, fss_tmp, 1, signature.Length);

			tbs.SignatureAlgorithmField.fsj = fss_tmp;
			return tbs;
		}		
		
		/// <summary>
		/// Parses the DER certificate and checks its signature against the given public key bytes.
		/// Any verification failure comes back as false rather than as an exception.
		/// </summary>
		public static bool VerifyCertificate(byte[] cert, byte[] publicKey)
		{
			ExtendedCertificateOrCertificate tbsCertificate = new ExtendedCertificateOrCertificate();
			tbsCertificate.F(cert);
			bool result = VerifyCertificateSignature(tbsCertificate.Certificate, new CertStoreSettings(publicKey));
			return result;
		}

		/// <summary>
		/// The signature bytes passed on are taken from offset 1, which skips the unused-bits byte
		/// that CreateCertificate puts in front. The data that is verified is the re-encoded TBS
		/// sequence.
		/// </summary>
		public static bool VerifyCertificateSignature(SignerInfo2 cert, CertStoreSettings key)
		{
			byte[] signature = StringHelper.yV(cert.SignatureAlgorithmField.fsj, 1, (cert.SignatureAlgorithmField.fsj.Length - 1));
			bool result = VerifyRawSignature(signature, cert.SignerInfoSequence.r(),
				cert.DigestAlgorithmField.S.fsl, key);
			return result;
		}

		/// <summary>
		/// Every exception is caught, including the CryptographicException for an unsupported OID,
		/// and is reported as false.
		/// </summary>
		public static bool VerifyRawSignature(byte[] signature, byte[] data, String signatureOid, CertStoreSettings key)
		{
			try
			{
				// The hash stays "SHA1" for DSA and for any key type other than RSA (1) or ECDSA
				// (3).
				String s = "SHA1";
				if (key.XT() == 1)
				{
					s = HashFromSignatureOid(signatureOid);
				}
				else if (key.XT() == 3)
				{
					s = HashFromEcdsaOid(signatureOid);
				}
				bool result = SignatureHelper.Verify(key, signature, data, s);
				return result;
			}
			catch (Exception)
			{}
			return false;
		}
	
		/// <summary>
		/// Returns the corresponding Hash algorithm based on signature OID.
		/// </summary>
		/// <param name="signAlgo">signature OID</param>
		/// <returns>the hash algorithm</returns>
		private static String HashFromSignatureOid(String signAlgo)
		{
			// This reverses SignatureOidFromHash for the RSA OIDs. Both of the SHA1 signature OIDs
			// give "SHA1", and any other value throws.
			if (signAlgo.Equals("1.2.840.113549.1.1.2"))
				return "MD2";
			else if (signAlgo.Equals("1.2.840.113549.1.1.4"))
				return "MD5";
			else if (signAlgo.Equals("1.2.840.113549.1.1.5") || signAlgo.Equals("1.3.14.3.2.29"))
				return "SHA1";
			else if (signAlgo.Equals("1.2.840.113549.1.1.11"))
				return "SHA256";
			else if (signAlgo.Equals("1.2.840.113549.1.1.12"))
				return "SHA384";
			else if (signAlgo.Equals("1.2.840.113549.1.1.13"))
				return "SHA512";
			else if (signAlgo.Equals("1.2.840.113549.1.1.14"))
				return "SHA224";
			else
				throw new CryptographicException("Unsupported hash.");
		}
		
		/// <summary>
		/// Returns the corresponding Hash algorithm based on signature OID.
		/// </summary>
		/// <param name="signAlgo">signature OID</param>
		/// <returns>the hash algorithm</returns>
		private static String HashFromEcdsaOid(String signAlgo)
		{
			// Only the five ECDSA signature OIDs are accepted. Any other string, including an RSA
			// OID, throws CryptographicException.
			switch (signAlgo)
			{
				case "1.2.840.10045.4.1":
					return "SHA1";
				case "1.2.840.10045.4.3.2":
					return "SHA256";
				case "1.2.840.10045.4.3.3":
					return "SHA384";
				case "1.2.840.10045.4.3.4":
					return "SHA512";
				case "1.2.840.10045.4.3.1":
					return "SHA224";
				default:
					throw new CryptographicException("Unsupported hash.");
			}
		}


		/// <summary>
		/// Maps the curve value in ecParameters.fkl to an ECDSA signature OID. The listed cases
		/// give the SHA256, SHA384 or SHA512 variants, as HashFromEcdsaOid reads them back, and any
		/// other value throws.
		/// </summary>
		private static String SignatureOidFromKeyType(int oid)
		{
			switch (oid)
			{
				case 0:
				case 10:
				case 9:
				case 8:
				case 7:
				case 11:
				case 12:
				case 13:
				case 14:
				case 18:
				case 19:
				case 20:
				case 21:
					return "1.2.840.10045.4.3.2";
				case 1:
				case 15:
				case 22:
				case 16:
				case 23:
					return "1.2.840.10045.4.3.3";
				case 2:
				case 17:
				case 24:
					return "1.2.840.10045.4.3.4";
				default:
					throw new CryptographicException("Unsupported algorithm.");
			}
		}
		
 		/// <summary>
		/// Returns the OID of same signature algorithm.
		/// </summary>
		/// <param name="signAlgo">signature OID String</param>
		/// <returns>the OID of signature algorithm</returns>
		public static String SignatureOidFromHash(String signAlgo)
		{
			// The name is uppercased before substring matching, so "sha-256" and "SHA256withRSA"
			// both give the SHA256 OID. Null or empty input gives the SHA1 OID.
			if (signAlgo != null && signAlgo.Length > 0)
			{
				String algo = signAlgo.ToUpper(CultureInfo.InvariantCulture);
				if (algo.IndexOf("MD2", StringComparison.Ordinal) >= 0)
					return "1.2.840.113549.1.1.2";
				else if (algo.IndexOf("MD5", StringComparison.Ordinal) >= 0)
					return "1.2.840.113549.1.1.4";
				else if (algo.IndexOf("SHA1", StringComparison.Ordinal) >= 0 || algo.IndexOf("SHA-1", StringComparison.Ordinal) >= 0)
					return "1.2.840.113549.1.1.5";
				else if (algo.IndexOf("SHA256", StringComparison.Ordinal) >= 0 || algo.IndexOf("SHA-256", StringComparison.Ordinal) >= 0)
					return "1.2.840.113549.1.1.11";
				else if (algo.IndexOf("SHA384", StringComparison.Ordinal) >= 0 || algo.IndexOf("SHA-384", StringComparison.Ordinal) >= 0)
					return "1.2.840.113549.1.1.12";
				else if (algo.IndexOf("SHA512", StringComparison.Ordinal) >= 0 || algo.IndexOf("SHA-512", StringComparison.Ordinal) >= 0)
					return "1.2.840.113549.1.1.13";
				else if (algo.IndexOf("SHA224", StringComparison.Ordinal) >= 0 || algo.IndexOf("SHA-224", StringComparison.Ordinal) >= 0)
					return "1.2.840.113549.1.1.14";
				else
					return signAlgo;
			}
			return "1.2.840.113549.1.1.5";
		}

		private static byte[] ApplyPbeCipher(byte[] content, String oid, byte[] salt, int iterations, String password)
		{
			// The key length is in bits, and an unlisted OID keeps the default of 40. DeriveKey
			// below receives keyLen/8 bytes, so 192 gives 24 bytes.
			int keyLen = 40;
			if (oid.Equals("1.2.840.113549.1.12.1.1"))
			{
				keyLen = 128;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.2"))
			{
				keyLen = 40;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.3"))
			{
				keyLen = 192;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.4"))
			{
				keyLen = 128;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.5"))
			{
				keyLen = 128;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.6"))
			{
				keyLen = 40;
			}

			Pkcs12KeyDerivation param = new Pkcs12KeyDerivation();
			param.SetSalt(salt);
			param.SetHashName("SHA1");
			param.SetPassword(password);
			try
			{
				// Key and IV are derived with SHA1 from the same salt, iteration count and
				// password. The IV is always 8 bytes, which is the block size of triple DES and
				// RC2.
				byte[] key = param.DeriveKey(iterations, keyLen/8);
				byte[] iv = param.DeriveIv(iterations, 8);

				CryptoFacade cipher = new CryptoFacade();
				String algo;
				if (oid.Equals("1.2.840.113549.1.12.1.1") || oid.Equals("1.2.840.113549.1.12.1.2"))
				{
					algo = "rc4";
				}
				else if (oid.Equals("1.2.840.113549.1.12.1.3") || oid.Equals("1.2.840.113549.1.12.1.4"))
				{
					algo = "tripledes";
				}
				else if (oid.Equals("1.2.840.113549.1.12.1.5") || oid.Equals("1.2.840.113549.1.12.1.6"))
				{
					algo = "rc2";
				}
				else
				{
					// An OID outside the six known ones returns ByteConstants.DefaultKey and does
					// not encrypt the content.
					return ByteConstants.DefaultKey;
				}
				cipher.InitSymmetric(algo, key, iv, false, CipherMode.CBC, PaddingMode.PKCS7);
				return cipher.EncryptSymmetricBlocks(content, 0, content.Length, true);
			}
			catch (ArchiveException e)
			{
				// An ArchiveException is thrown again with code 271 and the value of e.A(). Any
				// other failure is reported with code 271 and the wrong-password message.
				throw new ArchiveException(271, e.A());
			}
			catch (Exception)
			{
				throw new ArchiveException(271,
					"Cannot open certificate store: The specified password is not correct.");
			}
		}


        /// <summary>
		/// Prepends a zero byte when the first byte has its high bit set.
		/// </summary>
		/// <param name="subject">The value to check</param>
		/// <returns>The value, prefixed with a zero byte if needed.</returns>
		private static byte[] PrefixZeroByte(byte[] subject)
		{
			// If the top bit of the first byte is set, a zero byte is put in front so that a DER
			// INTEGER reads as positive. For example, {0x80,0x01} becomes {0x00,0x80,0x01}. An
			// empty array throws IndexOutOfRangeException.
			if (subject[0]>=0x80)
			{
				byte[] A = new byte[subject.Length + 1];
				IoUtil.CopyRange(subject, 0, A, 1, subject.Length);
				return A;
			} else {
				return subject;
			}
		}

		/// <summary>
		/// Generates the safe bag
		/// </summary>
		/// <param name="b">The EncodableValue to store the keybag to</param>
		/// <param name="friendlyname">The friendly name for the bag</param>
		/// <param name="keyBag">The key bag to add to the safebag</param>
		private static void AddCertificateBag(DerSequence b, Attribute2 friendlyname, ByteString keyBag)
		{
			// The certificate bytes are wrapped with the PKCS#9 X.509 certificate type OID inside
			// a certificate SafeBag.
			CGq cert = new CGq();
			cert.I.fsl = "1.2.840.113549.1.9.22.1";
			cert.N.k = keyBag;
			
			SafeBag temp = new SafeBag();
			temp.V.fsl = "1.2.840.113549.1.12.10.1.3";
			temp.c.k = cert;

			// Only the end-entity certificate passes a friendly name; issuer certificates are
			// passed null and get no attributes.
			if (friendlyname != null)
			{
				temp.d.E(friendlyname);
			}
			b.E(temp);
		}

		/// <summary>
		/// Computes the HMAC-SHA-1 of the content with a key derived from the password
		/// </summary>
		private static byte[] ComputeMac(byte[] content, byte[] salt, String password)
		{
			Pkcs12KeyDerivation pbepara = new Pkcs12KeyDerivation();
			pbepara.SetSalt(salt);
			pbepara.SetHashName("SHA1");
			pbepara.SetPassword(password);

			byte[] key;
			try
			{
				// A 20-byte key is derived with 1 as the first argument, and that key is used for
				// HMACSHA1 over the content. Any failure is reported as ArchiveException 222.
				key = pbepara.DeriveMac(1, 20);

				return CryptoFacade.ComputeKeyedHashOneShot("HMACSHA1", key, content);
			} 
			catch(Exception) 
			{
				throw new ArchiveException(222, "The specified password is not correct.");
			}
		}

		/// <summary>
		/// This method is used for parsing the DN.
		/// </summary>
		private static String ReadDnToken(TextBuilder token) 
		{
		    TextBuilder final_token = new TextBuilder();
			token.F();
			int i;
			// Returns null when no input is left. NormalizeDn uses that null to detect a missing
			// value or the end of input.
			if (token.x() == 0) 
			{
				return null;
			}
			
		    // A leading '=' or ',' is returned as a one-character token, which is how NormalizeDn
		    // recognises separators.
		    if(token.pH(0) == '=' || token.pH(0) == ',')
			{
				final_token.GK(token);
				final_token.d(0 , 1);
				token.NA(1);
				return final_token.E();
			}
			else if(token.pH(0) == '"') 
			{
				// A quoted value runs to the matching closing quote, and a backslash skips the
				// next character, so an escaped quote does not end it. An unclosed quote returns
				// null.
				for(i = 1; i < token.x(); i++) 
				{
					if(token.pH(i) == '\\') 
					{
						++i;
						continue;
					}
					else if(token.pH(i) == '"') 
					{
						final_token.GK(token);
						final_token.d(0, i+1);
						token.NA(i+1);
						return final_token.E();
					}
				}
			}
			else 
			{
				// An unquoted token ends before the next unescaped ',' or '='. When neither
				// occurs, the rest of the input is the token.
				for(i = 0; i < token.x(); i++) 
				{
					if(token.pH(i) == '\\') 
					{
						i++;
						continue;
					}
					else if(token.pH(i) == ',' || token.pH(i) == '=') 
					{
						final_token.GK(token);
						final_token.d(0, i);
						token.NA(i);
						return final_token.E();
					}
				}
				final_token.GK(token);
				 token.s();
		        return final_token.E();
			}
			return null;
		}
		
		/// <summary>
		/// This method converts name into DN encoding format.
		/// </summary>
		public static String NormalizeDn(String dn)
		{
			String result = "";

			try
			{
				ItemList names = new ItemList();   // names for X509 subject
				ItemList values = new ItemList();  // values for X509 subject
				TextBuilder tokenMaker = new TextBuilder();
				tokenMaker.C(dn);
				String value;

				// split into names and values
				while (tokenMaker.x() > 0)
				{
					// Each pass reads name, '=', value and an optional ','. Any other shape
					// returns the input unchanged. A null separator with input still left makes
					// epsilon.Equals throw, and the catch then returns dn.
					String name = ReadDnToken(tokenMaker);
					value = ReadDnToken(tokenMaker);
					if (value == null || !value.Equals("="))
						return dn;
					value = ReadDnToken(tokenMaker);
					if (name.ToUpper(CultureInfo.InvariantCulture).StartsWith("OID.", StringComparison.Ordinal) && IsNumericOid(StringHelper.ss(name, 4)))
						name = StringHelper.ss(name, 4);
					if (IsNumericOid(name) && OidNameMap.ContainsKey(name))
						name = T(name);
					// A missing value, as in "CN=,O=X", is stored as an empty string. In that case
					// the comma has already been consumed as the value token.
					if (value == null || value.Equals(","))
					{
						names.Add(name.ToUpper(CultureInfo.InvariantCulture));
						values.Add("");
					} 
					else
					{
						names.Add(name.ToUpper(CultureInfo.InvariantCulture));
						values.Add(value);
						String epsilon = ReadDnToken(tokenMaker);
						if (epsilon == null && tokenMaker.x() == 0)
							break;
						if (!epsilon.Equals(","))
							return dn;
					}
				}

				// normalize attribute names and decode hex encoded values
				for (int i = 0; i < names.Count; i++)
				{
					// These aliases make different spellings compare equal, so "EMAIL" and
					// "EMAILADDRESS" both become "E".
					if (((String)names[i]).Equals("S"))
						names.SetAt("ST", i);
	
					if (((String)names[i]).Equals("EMAIL"))
						names.SetAt("E", i);

					if (((String)names[i]).Equals("EMAILADDRESS"))
						names.SetAt("E", i);

					if (((String)names[i]).Equals("TITLE"))
						names.SetAt("T", i);
	
					// A value starting with '#' is parsed as BER from the characters after the
					// '#', and the value is replaced by A(enc).
					if (((String)values[i]).StartsWith("#", StringComparison.Ordinal))
					{
						value = StringHelper.ss((String)values[i], 1);
						BerNode enc = new BerNode();
						enc.H(false);
						enc.F(StringHelper.rS(value));
						value = A(enc);
						values.SetAt(value, i);
					}
				}

				// bubble sort by name, then by value
				for (int i = 0; i < names.Count; i++)
				{
					// An ordinal sort by name and then by value makes the output independent of
					// the input order. For example, "O=Acme,cn=Bob,S=WA" becomes
					// "CN=Bob,O=Acme,ST=WA".
					for (int j = names.Count - 1; j > i; j--)
					{
						String prevName = (String)names[j - 1];
						String curName = (String)names[j];
						String prevValue = (String)values[j - 1];
						String curValue = (String)values[j];
						if (String.Compare(prevName, curName, StringComparison.Ordinal) > 0 || (String.Compare(prevName, curName, StringComparison.Ordinal) == 0 && String.Compare(prevValue, curValue, StringComparison.Ordinal) > 0))
						{
							names.SetAt(curName , j - 1);
							values.SetAt(curValue , j - 1);
							names.SetAt(prevName , j);
							values.SetAt(prevValue, j);
						}
					}
				}

				// print out in proper DN ordering
				for (int i = 0; i < names.Count; i++)
				{
					if (result.Length > 0)
						result += ",";
					result += names[i] + "=" + values[i];
				}
			}
			catch (Exception)		
			{
				// Any exception during parsing returns the input unchanged, so callers always get
				// a string back.
				return dn;
			}
			return result;
		}

		public static bool DnContains(String part, String dn)
		{
			// The raw ordinal substring test runs first. Normalizing happens only when it fails,
			// which lets names that differ in order or case still match.
			if (dn.IndexOf(part, StringComparison.Ordinal) >= 0)
				return true;
			
			part = NormalizeDn(part);
			dn = NormalizeDn(dn);
			return dn.IndexOf(part, StringComparison.Ordinal) >= 0;
		}
	
		/// <summary>
		/// determines if an AlgID is actually an OID string
		/// </summary>
		/// <param name="algID">either an OID or a name as defined in EncryptedType</param>
		/// <returns>bool</returns>
		public static bool IsNumericOid(String algID)
		{
			// Need to verify whether OID contains only digits and dots, at least 1 dot + 1 digit
			int digitCount = 0, sectionCount = 0;

			// Accepts only digits and dots, with each dot preceded by at least one digit and a
			// digit at the end. "1.2" is true, while "12", "1.", ".1" and "" are false.
			for (int index = 0; index < algID.Length; index++)
			{
				char a = algID[index];
				if (a >= '0' && a <= '9')
				{
					digitCount++;
				}
				else if (a == '.')
				{
					if (digitCount == 0)
						return false;
					digitCount = 0;
					sectionCount++;
				}
				else
				{
					return false;
				}
			}

			return (sectionCount > 0 && digitCount > 0);
		}

		/// <summary>
		/// Returns the name of algorithm based on signature OID.
		/// </summary>
		/// <param name="signAlgo">signature OID String</param>
		/// <returns>the Algorithm name</returns>
		public static String SignatureAlgorithmName(String signAlgo)
		{
			// Maps known RSA, DSA, ECDSA, EdDSA and RSASSA-PSS OIDs to names. Any other OID is
			// passed to qj.
			if (signAlgo.Equals("1.3.14.3.2.29"))
				return "sha1RSA";
			else if (signAlgo.Equals("1.2.840.113549.1.1.5"))
				return "RSA_SHA1RSA";
			else if (signAlgo.Equals("1.2.840.10040.4.3"))
				return "DATA_STRUCTURE";
			else if (signAlgo.Equals("1.2.840.113549.1.1.4"))
				return "RSA_MD5";
			else if (signAlgo.Equals("1.2.840.10045.4.1"))
				return "ECDSA_SHA1";
			else if (signAlgo.Equals("1.2.840.10045.4.3.1"))
				return "ECDSA_SHA224";
			else if (signAlgo.Equals("1.2.840.10045.4.3.2"))
				return "ECDSA_SHA256";
			else if (signAlgo.Equals("1.2.840.10045.4.3.3"))
				return "ECDSA_SHA384";
			else if (signAlgo.Equals("1.2.840.10045.4.3.4"))
				return "ECDSA_SHA512";
			else if (signAlgo.Equals("1.3.101.112") || signAlgo.Equals("1.3.101.113"))
				return "EdDSA";
			else if (signAlgo.Equals("1.2.840.113549.1.1.10"))
				return "RSASSA_PSS";
			else
				return qj(signAlgo);
		}
	}
}
