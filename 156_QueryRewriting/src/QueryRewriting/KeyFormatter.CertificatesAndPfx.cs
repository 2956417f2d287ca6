/*
 * Builds and checks certificate material in DER form. BuildPfx packs a certificate, an optional
 * private key and an optional chain into a PKCS#12 PFX. The key goes into a shrouded key bag and
 * the certificates into an encrypted SafeContents, and both are wrapped in an authenticated safe
 * that may carry an HMAC-SHA1 MAC. CreateCertificate builds and signs an X.509 v3 certificate,
 * either self-signed with a private key or signed by an issuer certificate;
 * CreateCertificationRequest builds a signed CSR, and SignCertificationRequest turns one into a
 * certificate through CreateCertificate. Signing and verifying share the OID-to-hash helpers and a
 * signature BIT STRING whose first byte is the zero unused-bits count. NormalizeDistinguishedName
 * rewrites a DN string into a sorted, upper-cased form that DnContains and DnEquals compare.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Globalization;
namespace QueryRewriting
{
    sealed partial class KeyFormatter
    {
        public static byte[] BuildPfx(global::Certificate certificate, string password, AsymmetricKey privateKey, Certificate chainCertificate, string keyAlgorithm, string certAlgorithm)
        {
            ContentInfo keyContentInfo = null;
            BagAttribute localKeyIdAttribute = null;
            // One salt buffer is shared. It is refilled for the key, refilled again for the
            // certificates, and finally replaced by the MAC salt. Each step must therefore clone
            // or serialize the salt before the next refill.
            byte[] salt = new byte[16];
            if (privateKey != null)
            {
                PrivateKeyInfoReader keyInfo = null;
                // The first check that matches selects the private-key-info builder. In the EC
                // branch, D() is passed when Y() is true and G() otherwise.
                if (privateKey.c())
                    keyInfo = BuildRsaPrivateKeyInfo(privateKey.X());
                else if (privateKey.k())
                    keyInfo = BuildDsaPrivateKeyInfo(privateKey.H());
                else if (privateKey.Y() || privateKey.J())
                    keyInfo = BuildEcPrivateKeyInfo((!privateKey.Y()) ? privateKey.G() : privateKey.D());
                bool isPkcs12Pbe;
                // The six PKCS#12 PBE OIDs go to EncryptWithPbe, which derives the key and IV from
                // the password itself. The three PBES2 cipher OIDs go to the PBKDF2 path below.
                if (keyAlgorithm.Equals("1.2.840.113549.1.12.1.1") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.2") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.3") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.4") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.5") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.6"))
                    isPkcs12Pbe = true;
                else
                {
                    if (!keyAlgorithm.Equals("2.16.840.1.101.3.4.1.42") && !keyAlgorithm.Equals("2.16.840.1.101.3.4.1.2") && !keyAlgorithm.Equals("1.2.840.113549.3.7"))
                        throw new PgpException(271, "The PFX key encrypt algorithm " + keyAlgorithm + " is not supported.");
                    isPkcs12Pbe = false;
                }
                // This fresh random salt is used for the key bag only.
                CryptoEngine.FillRandom(salt, 0, salt.Length);
                KeyBag keyBag = new KeyBag();
                if (isPkcs12Pbe)
                {
                    PbeParameters pbeParameters = new PbeParameters();
                    // The salt is cloned because the shared buffer is refilled for the certificate
                    // safe below. Without the copy, the salt stored in the key bag would become
                    // the certificate salt, and the key could not be decrypted.
                    pbeParameters.t.Content = (byte[])salt.Clone();
                    pbeParameters.b.i = 2000;
                    keyBag.Q.U.H = keyAlgorithm;
                    keyBag.Q.D = pbeParameters;
                    // The same salt and iteration count that are stored in the bag's parameters
                    // are used for encryption, so a reader can redo the derivation from the bag
                    // alone.
                    keyBag.x.Content = EncryptWithPbe(keyInfo.A(), keyAlgorithm, pbeParameters.t.Content, pbeParameters.b.i, password);
                }
                else
                {
                    // Key and IV lengths are in bytes: AES-256 uses 32 and 16, AES-128 uses 16 and
                    // 16, and DES-EDE3 uses 24 and 8. The validation above guarantees that one of
                    // these branches matches.
                    int keyLength = 0;
                    int ivLength = 0;
                    if (keyAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
                    {
                        keyLength = 32;
                        ivLength = 16;
                    }
                    else if (keyAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
                    {
                        keyLength = 16;
                        ivLength = 16;
                    }
                    else if (keyAlgorithm.Equals("1.2.840.113549.3.7"))
                    {
                        keyLength = 24;
                        ivLength = 8;
                    }
                    byte[] key = new byte[keyLength];
                    byte[] iv = new byte[ivLength];
                    byte[] derived;
                    try
                    {
                        // One PBKDF2 call with HMAC-SHA256 yields keyLength + ivLength bytes, for
                        // example 32 + 16 = 48 for AES-256. Any failure is rethrown as
                        // PgpException 9999 carrying the inner message.
                        derived = CryptoEngine.Pbkdf2Derive("hmacsha256", StringHelper2.aG(password), salt, 2000, keyLength + ivLength);
                    }
                    catch (Exception ex)
                    {
                        throw new PgpException(9999, ex.Message);
                    }
                    // These two calls read derived at offset 0 for keyLength bytes and at offset
                    // keyLength for ivLength bytes. For AES-128 that means bytes 0 to 15 and then
                    // bytes 16 to 31.
                    ArrayUtil.U(derived, 0, key, 0, keyLength);
                    ArrayUtil.U(derived, keyLength, iv, 0, ivLength);
                    // The parameters record the cipher OID, hmacWithSHA256 as the PRF, the salt,
                    // the iteration count and the IV. The 2000 here must equal the count given to
                    // Pbkdf2Derive, or decryption would derive a different key.
                    PbeKeyInfo pbes2Parameters = CreatePbes2Parameters(keyAlgorithm, "1.2.840.113549.2.9", salt, 2000, iv);
                    Asn1Builder builder = new Asn1Builder();
                    pbes2Parameters.WriteTo(builder);
                    // The bag's algorithm becomes PBES2 (1.2.840.113549.1.5.13). Its parameters
                    // are the encoded bytes built just above, serialized before the salt buffer is
                    // refilled.
                    keyBag.Q.U.H = "1.2.840.113549.1.5.13";
                    keyBag.Q.D.c(builder.ToByteArray());
                    keyBag.x.Content = EncryptWithPbes2(keyInfo.A(), keyAlgorithm, key, iv);
                }
                // This localKeyId attribute object is attached both to the key bag and to the leaf
                // certificate bag. Sharing it is what pairs the key with its certificate inside
                // the PFX.
                localKeyIdAttribute = new BagAttribute();
                localKeyIdAttribute.A.H = "1.2.840.113549.1.9.21";
                Asn1OctetString keyId = new Asn1OctetString();
                keyId.Content = StringHelper2.HQ(16777216);
                localKeyIdAttribute.f.R(keyId);
                // The friendlyName is 18 characters concatenated from RandomBelow(9). It is stored
                // as a BMPString (universal tag 30), whose content is UTF-16BE, hence that
                // encoding.
                BagAttribute friendlyNameAttribute = new BagAttribute();
                friendlyNameAttribute.A.H = "1.2.840.113549.1.9.20";
                string text = "";
                for (int i2 = 0; i2 < 18; i2++)
                    text += CryptoEngine.RandomBelow(9);
                Asn1Object friendlyName = new Asn1Object();
                friendlyName.SetTag(30);
                friendlyName.Content = StringHelper2.Gf(text, "UTF-16BE");
                friendlyNameAttribute.f.R(friendlyName);
                SafeBagItem keyBagItem = new SafeBagItem();
                // 1.2.840.113549.1.12.10.1.2 is the pkcs8ShroudedKeyBag type.
                keyBagItem.x.H = "1.2.840.113549.1.12.10.1.2";
                keyBagItem.W.H = keyBag;
                keyBagItem.a.R(localKeyIdAttribute);
                keyBagItem.a.R(friendlyNameAttribute);
                SafeContentsParser keySafeContents = new SafeContentsParser();
                keySafeContents.R(keyBagItem);
                OctetStringValue keyOctets = new OctetStringValue();
                keyOctets.Content = keySafeContents.A();
                // The key SafeContents is stored as plain id-data content. The key inside it is
                // already encrypted in the shrouded bag.
                keyContentInfo = new ContentInfo();
                keyContentInfo.K.H = "1.2.840.113549.1.7.1";
                keyContentInfo.F.H = keyOctets;
            }
            EncodedValue2 certValue = new EncodedValue2();
            certValue.Content = certificate.A();
            SafeContentsParser certSafeContents = new SafeContentsParser();
            // The leaf certificate is added first and carries localKeyIdAttribute, which is null
            // when no private key was given.
            AddSafeBag(certSafeContents, localKeyIdAttribute, certValue);
            if (chainCertificate != null)
            {
                // Each certificate returned by chainCertificate.Z() gets its own certBag, with no
                // attributes, after the leaf.
                Certificate[] chain = chainCertificate.Z();
                for (int i2 = 0; i2 < chain.Length; i2++)
                {
                    EncodedValue2 chainValue = new EncodedValue2();
                    chainValue.Content = chain[i2].LW();
                    AddSafeBag(certSafeContents, null, chainValue);
                }
            }
            // certAlgorithm is validated by the same rules as keyAlgorithm, but with its own error
            // message.
            bool isCertPkcs12Pbe;
            if (certAlgorithm.Equals("1.2.840.113549.1.12.1.1") || certAlgorithm.Equals("1.2.840.113549.1.12.1.2") || certAlgorithm.Equals("1.2.840.113549.1.12.1.3") || certAlgorithm.Equals("1.2.840.113549.1.12.1.4") || certAlgorithm.Equals("1.2.840.113549.1.12.1.5") || certAlgorithm.Equals("1.2.840.113549.1.12.1.6"))
                isCertPkcs12Pbe = true;
            else
            {
                if (!certAlgorithm.Equals("2.16.840.1.101.3.4.1.42") && !certAlgorithm.Equals("2.16.840.1.101.3.4.1.2") && !certAlgorithm.Equals("1.2.840.113549.3.7"))
                    throw new PgpException(271, "The PFX cert encrypt algorithm " + certAlgorithm + " is not supported.");
                isCertPkcs12Pbe = false;
            }
            // A new salt is drawn for the certificate safe. The key path has already cloned or
            // serialized its own salt.
            CryptoEngine.FillRandom(salt, 0, salt.Length);
            // This EncryptedData has version 0 and content type id-data. The whole certificate
            // SafeContents is encrypted as its content.
            Pkcs12Pfx encryptedData = new Pkcs12Pfx();
            encryptedData.D.i = 0;
            encryptedData.d.f.H = "1.2.840.113549.1.7.1";
            encryptedData.d.n.U.H = certAlgorithm;
            if (isCertPkcs12Pbe)
            {
                PbeParameters pbeParameters = new PbeParameters();
                // The salt is cloned for the same reason as in the key path: the buffer is
                // replaced again for the MAC.
                pbeParameters.t.Content = (byte[])salt.Clone();
                pbeParameters.b.i = 2000;
                encryptedData.d.n.D = pbeParameters;
                encryptedData.d.u.Content = EncryptWithPbe(certSafeContents.A(), certAlgorithm, pbeParameters.t.Content, pbeParameters.b.i, password);
            }
            else
            {
                // The key and IV lengths follow the same table as in the key path.
                int keyLength2 = 0;
                int ivLength2 = 0;
                if (certAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
                {
                    keyLength2 = 32;
                    ivLength2 = 16;
                }
                else if (certAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
                {
                    keyLength2 = 16;
                    ivLength2 = 16;
                }
                else if (certAlgorithm.Equals("1.2.840.113549.3.7"))
                {
                    keyLength2 = 24;
                    ivLength2 = 8;
                }
                byte[] key2 = new byte[keyLength2];
                byte[] iv2 = new byte[ivLength2];
                byte[] derived2;
                try
                {
                    derived2 = CryptoEngine.Pbkdf2Derive("hmacsha256", StringHelper2.aG(password), salt, 2000, keyLength2 + ivLength2);
                }
                catch (Exception ex)
                {
                    throw new PgpException(9999, ex.Message);
                }
                ArrayUtil.U(derived2, 0, key2, 0, keyLength2);
                ArrayUtil.U(derived2, keyLength2, iv2, 0, ivLength2);
                PbeKeyInfo pbes2Parameters = CreatePbes2Parameters(certAlgorithm, "1.2.840.113549.2.9", salt, 2000, iv2);
                Asn1Builder builder = new Asn1Builder();
                pbes2Parameters.WriteTo(builder);
                encryptedData.d.n.U.H = "1.2.840.113549.1.5.13";
                encryptedData.d.n.D.c(builder.ToByteArray());
                // The certificate safe is encrypted with the key and IV derived just above from
                // the certificate salt.
                encryptedData.d.u.Content = EncryptWithPbes2(certSafeContents.A(), certAlgorithm, key2, iv2);
            }
            ContentInfo certContentInfo = new ContentInfo();
            // 1.2.840.113549.1.7.6 marks this content as id-encryptedData.
            certContentInfo.K.H = "1.2.840.113549.1.7.6";
            certContentInfo.F.H = encryptedData;
            SafeContentsList contents = new SafeContentsList();
            // The key safe comes first when present, then the certificate safe. The MAC below
            // covers this exact encoding, so nothing may be added to contents after it.
            if (keyContentInfo != null)
                contents.R(keyContentInfo);
            contents.R(certContentInfo);
            SignedDataContent macData = new SignedDataContent();
            // When the evv setting is true, no HMAC is computed. Otherwise macData gets the SHA-1
            // digest OID, a 20-byte random salt, and an HMAC-SHA1 over contents.A() keyed from the
            // password.
            if (CryptoSettings.evv == true)
            {
                macData.k(false);
            }
            else
            {
                macData.w.D.U.H = "1.3.14.3.2.26";
                macData.w.D.D.k(false);
                salt = CryptoEngine.RandomBytes(20);
                macData.U.Content = salt;
                macData.w.ifi.Content = ComputeHmacSha1(contents.A(), salt, password);
                macData.d.k(false);
            }
            Pkcs7Reader pfx = new Pkcs7Reader();
            // The PFX has version 3, and its id-data content holds the same contents.A() bytes
            // that the MAC covered.
            pfx.d.i = 3;
            pfx.i.K.H = "1.2.840.113549.1.7.1";
            pfx.i.F.H = new Asn1OctetString(contents.A());
            pfx.H = macData;
            byte[] result = pfx.A();
            return result;
        }

        /// <summary>
        /// Creates a self-signed certificate with serial 1, valid from now for 365 days, using SHA1
        /// when CryptoEngine allows it and SHA256 otherwise. It returns only when privatekey.S() is
        /// true. Every other outcome, including any exception from CreateCertificate, ends in
        /// PgpException 291.
        /// </summary>
        public static global::Certificate CreateSelfSignedCertificate(AsymmetricKey privatekey, string subject)
        {
            try
            {
                if (privatekey.S()) return CreateCertificate(privatekey, subject, 1, 0, 365, null, null, CryptoEngine.IsSha1Allowed() ? "SHA1" : "SHA256");
            }
            catch (Exception)
            {
            }
            throw new PgpException(291, "Cannot create certificate.");
        }

        /// <summary>
        /// The signature OID follows the signer's key type: issuerCert.jE() when an issuer is
        /// given, privatekey.gnu when self-signing. Type 1 maps hashAlgorithm to an RSA OID, 2 uses
        /// dsa-with-sha1, 3 an ECDSA OID from the key's fzs code, and 4 the OID from gnw.V(); other
        /// types leave it empty. privatekey always supplies the subject public key, while the
        /// signature comes from issuerCert when present.
        /// </summary>
        public static global::Certificate CreateCertificate(AsymmetricKey privatekey, string subject, int serialNumber, int RootDays, int Days, Certificate issuerCert, ObjectList2 extensions, string hashAlgorithm)
        {
            string signAlgOID = "";
            int privateKeyType = issuerCert == null ? privatekey.gnu : issuerCert.jE();
            if (privateKeyType == 1)
            {
                signAlgOID = SignatureOidFromAlgorithmName(hashAlgorithm);
            }
            else if (privateKeyType == 2)
            {
                signAlgOID = "1.2.840.10040.4.3";
            }
            else if (privateKeyType == 3)
            {
                if (issuerCert == null)
                    signAlgOID = EcdsaOidFromKeyType(privatekey.p.fzs);
                else
                    signAlgOID = EcdsaOidFromKeyType(issuerCert.Y().Nf().p.fzs);
            }
            else if (privateKeyType == 4)
            {
                if (issuerCert == null)
                    signAlgOID = privatekey.gnw.V();
                else
                    signAlgOID = issuerCert.Y().Nf().gnw.V();
            }
            X509Version version = new X509Version();
            // The version field value 2 encodes X.509 v3.
            version.i = 2;
            global::Certificate certificate = new global::Certificate();
            certificate.T.w.H = version;
            // A BigNumber built with sign 1 keeps the serial a positive INTEGER.
            certificate.T.H.Content = new BigNumber(1, StringHelper2.HQ(serialNumber)).l();
            // A self-signed certificate's issuer is its own subject. Otherwise the issuer
            // certificate is re-parsed from its encoding, and its T.M field, which this method
            // fills with the subject, becomes the new certificate's issuer.
            if (issuerCert == null)
                certificate.T.ier.c = FromPemString(subject);
            else
            {
                global::Certificate issuer = new global::Certificate();
                issuer.b(issuerCert.LW());
                certificate.T.ier.c = issuer.T.M.c;
            }
            // validdays is a one-element array handed to FormatUtcTime; element 0 is read back as
            // the Tag right after each call. For example, RootDays 0 and Days 30 give notBefore at
            // now and notAfter at now plus 30 days.
            int[] validdays = new int[1];
            certificate.T.ies.A.Time = FormatUtcTime(DateTime.UtcNow.AddDays(RootDays), validdays);
            certificate.T.ies.A.Tag = validdays[0];
            certificate.T.ies.p.Time = FormatUtcTime(DateTime.UtcNow.AddDays(RootDays).AddDays(Days), validdays);
            certificate.T.ies.p.Tag = validdays[0];
            certificate.T.M.c = FromPemString(subject);
            byte[] data = null;
            // For SignCertificationRequest this is the requester's public key, not a private one.
            certificate.T.i = ExportPublicKey(privatekey);
            certificate.T.d.U.H = signAlgOID;
            // The extensions field is filled only for a non-empty list. Each element is cast to
            // CertificateExtension, so any other type throws InvalidCastException.
            if (extensions != null && extensions.Count > 0)
            {
                certificate.T.k.Definite = true;
                ExtensionList extensionList = new ExtensionList();
                for (int i = 0; i < extensions.Count; i++)
                {
                    CertificateExtension extension = (CertificateExtension)extensions[i];
                    string oid = extension.I();
                    global::CertificateExtension certExtension = new global::CertificateExtension();
                    certExtension.d.H = oid;
                    certExtension.T.Content = extension.S();
                    // Critical extensions store 0xFF, the DER encoding of TRUE. Non-critical ones
                    // leave the field marked not Definite.
                    if (extension.c())
                    {
                        certExtension.W.Definite = true;
                        certExtension.W.Content = new byte[] { 0xff };
                    }
                    else
                    {
                        certExtension.W.Definite = false;
                    }
                    extensionList.R(certExtension);
                }
                certificate.T.k.Content = extensionList.A();
            }

            // The outer signatureAlgorithm must equal the TBS signature field set above, so both
            // use signAlgOID.
            certificate.iet.U.H = signAlgOID;
            string otherHash = "SHA1";
            // The hash given to the signer must match signAlgOID. It is taken from the signer's
            // key type, the same one that chose signAlgOID above.
            if (privateKeyType == 1)
            {
                otherHash = HashNameFromRsaOid(signAlgOID);
            }
            else if (privateKeyType == 3)
            {
                otherHash = HashNameFromEcdsaOid(signAlgOID);
            }
            else if (privateKeyType == 4)
            {
                // Type 4 keeps the SHA1 default and only changes the algorithm parameters. Type 2
                // also keeps SHA1, which matches dsa-with-sha1.
                certificate.iet.D.k(false);
            }
            // The signature is made with issuerCert when one is given and with privatekey
            // otherwise. In both cases it covers the TBS encoding certificate.T.A().
            if (issuerCert != null)
                data = CertificateSigner.SignWithPadding(issuerCert, certificate.T.A(), otherHash, false, true, 1);
            else
                data = CertificateSigner.SignWithKey(privatekey, certificate.T.A(), otherHash, false, true, 1);
            // A zero byte is prepended as the BIT STRING unused-bits count, which
            // VerifyCertificateSignature strips again. For example, a 256-byte RSA signature
            // becomes 257 bytes of content starting with 0x00.
            byte[] array = new byte[data.Length + 1];
            ArrayUtil.U(data, 0, array, 1, data.Length);
            certificate.D.Content = array;
            return certificate;
        }

        /// <summary>
        /// Builds a CSR with version 0, the subject, the public key and optional extensions, signed
        /// with privatekey itself. The signature OID starts as the RSA OID for hashAlgorithm and is
        /// replaced for k(), Y() and J() keys.
        /// </summary>
        public static CsrSignResult CreateCertificationRequest(AsymmetricKey privatekey, string subject, string hashAlgorithm, ObjectList2 extensions)
        {
            CsrSignResult result = new CsrSignResult();
            result.i.c.i = 0;
            result.i.d.c = FromPemString(subject);
            result.i.ifm = ExportPublicKey(privatekey);
            result.X.U.H = SignatureOidFromAlgorithmName(hashAlgorithm);
            if (extensions != null && extensions.Count > 0)
            {
                result.i.U.f = true;
                result.i.U.K = extensions;
            }

            if (privatekey.k())
            {
                // For k() keys the OID becomes dsa-with-sha1, and the hash name below stays SHA1
                // to match.
                result.X.U.H = "1.2.840.10040.4.3";
                result.X.D.k(false);
            }
            if (privatekey.Y())
            {
                result.X.U.H = EcdsaOidFromKeyType(privatekey.p.fzs);
                result.X.D.k(false);
            }
            else if (privatekey.J())
            {
                result.X.U.H = privatekey.gnw.V();
                result.X.D.k(false);
            }

            byte[] data = null;
            string otherHash = "SHA1";
            // The hash name is read back from the chosen OID for c() and Y() keys, so the OID and
            // the hash stay in step. Any other key signs with SHA1.
            if (privatekey.c() == true)
            {
                otherHash = HashNameFromRsaOid(result.X.U.H);
            }
            else if (privatekey.Y() == true)
            {
                otherHash = HashNameFromEcdsaOid(result.X.U.H);
            }
            data = CertificateSigner.SignWithKey(privatekey, result.i.A(), otherHash, false, true, 1);
            // As in CreateCertificate, the signature is stored after a zero unused-bits byte.
            byte[] array = new byte[data.Length + 1];
            ArrayUtil.U(data, 0, array, 1, data.Length);
            result.e.Content = array;
            return result;
        }

        /// <summary>
        /// Accepts a CSR as PEM text with a NEW CERTIFICATE REQUEST or CERTIFICATE REQUEST block,
        /// or as raw DER when neither block is found. The requester's public key, subject and
        /// requested extensions are copied into a certificate signed by cert with
        /// HashAlgorithmType. The serial number and validity come from the arguments.
        /// </summary>
        public static string SignCertificationRequest(byte[] csr, int serialNumber, int RootDays, int days, Certificate cert, string HashAlgorithmType)
        {
            string s = StringHelper2.aU(csr);
            byte[] b = GetTaggedBlock(s, "NEW CERTIFICATE REQUEST");
            if (b == null)
            {
                b = GetTaggedBlock(s, "CERTIFICATE REQUEST");
            }
            if (b == null)
            {
                b = csr;
            }
            CsrSignResult request = new CsrSignResult();
            try
            {
                // Any parse failure is rethrown as PgpException 271, prefixed with "Invalid CSR.".
                request.b(b);
            }
            catch (PgpException dEMe)
            {
                throw new PgpException(271, "Invalid CSR. " + PgpException.D(dEMe));

            }

            AsymmetricKey publicKey = new AsymmetricKey();
            ImportPublicKey(publicKey, request.i.ifm);

            string subject = ToPemString(request.i.d.c);
            ObjectList2 extensions = ToExtensionList(GetRequestExtensions(request.i.U));

            try
            {
                // Because cert is passed as the issuer, the signature uses cert's key, and
                // publicKey only supplies the subject key. Any failure becomes PgpException 288.
                global::Certificate certificate = CreateCertificate(publicKey, subject, serialNumber, RootDays, days, cert, extensions, HashAlgorithmType);
                return StringHelper2.aU(StringHelper2.l(certificate.A(), "CERTIFICATE"));
            }
            catch (Exception dEMv)
            {
                throw new PgpException(288, "Sign CSR failed. " + PgpException.D(dEMv));
            }
        }
        /// <summary>
        /// z is the certificate to check, as PEM or DER, and bytes is the issuer certificate. The
        /// PEM block is extracted only when the decoded text contains "BEGIN CERTIFICATE". The
        /// method returns true when the issuer's key verifies the signature.
        /// </summary>
        public static bool VerifyCertificate(byte[] z, byte[] bytes)
        {
            string s = StringHelper2.aU(z);
            if (s.Contains("BEGIN CERTIFICATE"))
            {
                z = GetTaggedBlock(s, "CERTIFICATE");
            }
            PrivateKeyInfo info = new PrivateKeyInfo();
            info.b(z);
            bool result = VerifyCertificateSignature(info.iey, new Certificate(bytes));
            return result;
        }

        /// <summary>
        /// The signature is checked over the re-encoded TBS part, cert.T.A(), after dropping the
        /// leading unused-bits byte that the signing methods add.
        /// </summary>
        public static bool VerifyCertificateSignature(global::Certificate cert, Certificate issuerCert)
        {
            AlgorithmIdentifier keyIdentifier = new AlgorithmIdentifier();
            keyIdentifier.AlgorithmOid = cert.iet.U.H;

            byte[] b = StringHelper2.W(cert.D.Content, 1, cert.D.Content.Length - 1);
            bool result = VerifySignatureData(issuerCert, b, cert.T.A(), keyIdentifier);
            return result;
        }

        /// <summary>
        /// The hash name depends on the signer's key type jE(): 1 uses HashNameFromRsaOid, 3 uses
        /// HashNameFromEcdsaOid, and any other type uses SHA1. Every exception, such as an unknown
        /// OID, a bad key or a wrong parameter type, yields false. A false result therefore does
        /// not distinguish an unsupported signature from an invalid one.
        /// </summary>
        public static bool VerifySignatureData(Certificate cert, byte[] otherSign, byte[] bytes, AlgorithmIdentifier keyIdentifier)
        {
            try
            {
                string otherHash = "SHA1";
                if (cert.jE() == 1)
                {
                    otherHash = HashNameFromRsaOid(keyIdentifier.AlgorithmOid);
                    // The RSASSA-PSS OID is verified directly against the pre-computed hash, with
                    // PSS settings read from ParameterObject cast to MessageHeader, instead of
                    // going through CertificateSigner.
                    if (keyIdentifier.AlgorithmOid.Equals("1.2.840.113549.1.1.10"))
                    {
                        var kpc = new CryptoEngine();
                        kpc.InitRsaParameters((RSAParameters)ExportRsaParameters(cert));
                        var hashedData = CryptoEngine.ComputeHash(otherHash, bytes);
                        var parameters = (MessageHeader)keyIdentifier.ParameterObject;
                        return kpc.VerifyCore(otherSign, hashedData, otherHash, true, parameters.Secondary.D, parameters.Version, true);

                    }
                }
                else if (cert.jE() == 3)
                {
                    otherHash = HashNameFromEcdsaOid(keyIdentifier.AlgorithmOid);
                }
                return CertificateSigner.VerifyData(cert, otherSign, bytes, otherHash);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Maps an RSA signature OID to a hash name. It also accepts 1.3.14.3.2.29 for SHA1 and the
        /// plain SHA-256 digest OID. Any other value throws CryptographicException;
        /// VerifySignatureData turns that into false, while CreateCertificate lets it propagate.
        /// </summary>
        public static string HashNameFromRsaOid(string oid)
        {
            if (oid.Equals("1.2.840.113549.1.1.2"))
            {
                return "MD2";
            }
            if (oid.Equals("1.2.840.113549.1.1.4"))
            {
                return "MD5";
            }
            if (oid.Equals("1.2.840.113549.1.1.5") || oid.Equals("1.3.14.3.2.29"))
            {
                return "SHA1";
            }
            if (oid.Equals("1.2.840.113549.1.1.11") || oid.Equals("2.16.840.1.101.3.4.2.1"))
            {
                return "SHA256";
            }
            if (oid.Equals("1.2.840.113549.1.1.12"))
            {
                return "SHA384";
            }
            if (oid.Equals("1.2.840.113549.1.1.13"))
            {
                return "SHA512";
            }
            if (oid.Equals("1.2.840.113549.1.1.14"))
            {
                return "SHA224";
            }
            throw new CryptographicException("Unsupported hash.");
        }

        /// <summary>
        /// The ECDSA counterpart maps ecdsa-with-SHA1 and ecdsa-with-SHA224, -256, -384 and -512 to
        /// hash names, and throws for anything else.
        /// </summary>
        static string HashNameFromEcdsaOid(string oid)
        {
            if (oid.Equals("1.2.840.10045.4.1"))
            {
                return "SHA1";
            }
            if (oid.Equals("1.2.840.10045.4.3.2"))
            {
                return "SHA256";
            }
            if (oid.Equals("1.2.840.10045.4.3.3"))
            {
                return "SHA384";
            }
            if (oid.Equals("1.2.840.10045.4.3.4"))
            {
                return "SHA512";
            }
            if (oid.Equals("1.2.840.10045.4.3.1"))
            {
                return "SHA224";
            }
            throw new CryptographicException("Unsupported hash.");
        }

        /// <summary>
        /// Maps a key-type code to an ECDSA signature OID in three groups. Codes 0, 7 to 14 and 18
        /// to 21 give SHA256; 1, 15, 16, 22 and 23 give SHA384; 2, 17 and 24 give SHA512; any other
        /// code throws. For example, z = 0x10 (16) fails the first group, matches the second and
        /// returns ecdsa-with-SHA384.
        /// </summary>
        static string EcdsaOidFromKeyType(int z)
        {
            bool flag;
            switch (z)
            {
                case 0x0:
                case 0xa:
                    flag = true;
                    break;

                default:
                    {
                        if (z != 0x9 && z != 0x8 && z != 0x7 && z != 0xb && z != 0xc && z != 0xd && z != 0xe && z != 0x12 && z != 0x13 && z != 0x14)
                        {
                            flag = z == 0x15;
                        }
                        else
                        {
                            flag = true;
                        }
                        break;
                    }
            }
            if (flag)
                return "1.2.840.10045.4.3.2";
            switch (z)
            {
                case 0x1:
                case 0xf:
                case 0x16:
                    flag = true;
                    break;

                default:
                    {
                        if (z != 0x10)
                        {
                            flag = z == 0x17;
                        }
                        else
                        {
                            flag = true;
                        }
                        break;
                    }
            }
            if (flag)
                return "1.2.840.10045.4.3.3";
            switch (z)
            {
                case 0x2:
                case 0x11:
                case 0x18:
                    flag = true;
                    break;

                default:
                    flag = false;
                    break;
            }
            if (flag)
            {
                return "1.2.840.10045.4.3.4";
            }
            throw new CryptographicException("Unsupported algorithm.");
        }

        /// <summary>
        /// The name is upper-cased and checked by substring in a fixed order, so "sha256WithRSA"
        /// becomes "SHA256WITHRSA" and maps to 1.2.840.113549.1.1.11. An unmatched non-empty string
        /// is returned unchanged, so an OID can be passed straight through. A null or empty string
        /// gives sha1WithRSAEncryption.
        /// </summary>
        public static string SignatureOidFromAlgorithmName(string s)
        {
            if (s != null && s.Length > 0)
            {

                string text = s.ToUpper(CultureInfo.InvariantCulture);
                if (text.IndexOf("MD2", StringComparison.Ordinal) >= 0)
                {
                    return "1.2.840.113549.1.1.2";
                }
                if (text.IndexOf("MD5", StringComparison.Ordinal) >= 0)
                {
                    return "1.2.840.113549.1.1.4";
                }
                if (text.IndexOf("SHA1", StringComparison.Ordinal) >= 0 || text.IndexOf("SHA-1", StringComparison.Ordinal) >= 0)
                {
                    return "1.2.840.113549.1.1.5";
                }
                if (text.IndexOf("SHA256", StringComparison.Ordinal) >= 0 || text.IndexOf("SHA-256", StringComparison.Ordinal) >= 0)
                {
                    return "1.2.840.113549.1.1.11";
                }
                if (text.IndexOf("SHA384", StringComparison.Ordinal) >= 0 || text.IndexOf("SHA-384", StringComparison.Ordinal) >= 0)
                {
                    return "1.2.840.113549.1.1.12";
                }
                if (text.IndexOf("SHA512", StringComparison.Ordinal) >= 0 || text.IndexOf("SHA-512", StringComparison.Ordinal) >= 0)
                {
                    return "1.2.840.113549.1.1.13";
                }
                if (text.IndexOf("SHA224", StringComparison.Ordinal) >= 0 || text.IndexOf("SHA-224", StringComparison.Ordinal) >= 0)
                {
                    return "1.2.840.113549.1.1.14";
                }
                return s;
            }
            return "1.2.840.113549.1.1.5";
        }

        /// <summary>
        /// The argument named hash becomes the encryption scheme OID, and enc becomes the PBKDF2
        /// PRF OID; BuildPfx passes the cipher OID first and hmacWithSHA256 second. The key
        /// derivation is PBKDF2 (1.2.840.113549.1.5.12). The IV is wrapped as an OCTET STRING (tag
        /// 4) and stored as the scheme parameters.
        /// </summary>
        static PbeKeyInfo CreatePbes2Parameters(string hash, string enc, byte[] salt, int iterationCount, byte[] IV)
        {
            Pbkdf2Params pS5PBParameter = new Pbkdf2Params();
            pS5PBParameter.Salt = salt;
            pS5PBParameter.IterationCount = iterationCount;
            pS5PBParameter.Prf.AlgorithmOid = enc;
            pS5PBParameter.Prf.Parameters = CryptoSettings.a;
            PbeKeyInfo pbes2Parameter = new PbeKeyInfo();
            pbes2Parameter.AlgorithmId.AlgorithmOid = "1.2.840.113549.1.5.12";
            pbes2Parameter.Derivation = pS5PBParameter;
            pbes2Parameter.Scheme.AlgorithmOid = hash;
            Asn1Builder iDataType = new Asn1Builder();
            iDataType.BeginElement(4);
            iDataType.WriteRawContent(IV);
            iDataType.EndElement();
            pbes2Parameter.Scheme.Parameters = iDataType.ToByteArray();
            return pbes2Parameter;
        }
        /// <summary>
        /// Both AES OIDs use "aes" because the key size comes from the caller's derived key. The
        /// cipher runs in CBC mode with PKCS7 padding, and any cipher error becomes PgpException
        /// 271.
        /// </summary>
        static byte[] EncryptWithPbes2(byte[] data, string hash_oid, byte[] key, byte[] IV)
        {
            string text = "";
            if (hash_oid.Equals("2.16.840.1.101.3.4.1.42") || hash_oid.Equals("2.16.840.1.101.3.4.1.2"))
            {
                text = "aes";
            }
            else
            {
                if (!hash_oid.Equals("1.2.840.113549.3.7"))
                {
                    throw new PgpException(271, "The encrypt algorithm " + hash_oid + " is not supported.");
                }
                text = "3des";
            }
            CryptoEngine engine = new CryptoEngine();
            byte[] result;
            try
            {
                engine.InitSymmetric(text, key, IV, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                result = engine.EncryptAead(data, 0, data.Length, true);
            }
            catch (Exception ex)
            {
                throw new PgpException(271, ex.Message);
            }
            return result;
        }

        static byte[] EncryptWithPbe(byte[] data, string enctype, byte[] salt, int iterationCount, string password)
        {
            // keyLength is in bits. The default of 40 is used only when no OID matches, and in
            // that case the method returns CryptoSettings.a before encrypting.
            int keyLength = 40;
            if (enctype.Equals("1.2.840.113549.1.12.1.1"))
            {
                keyLength = 128;
            }
            else if (enctype.Equals("1.2.840.113549.1.12.1.2"))
            {
                keyLength = 40;
            }
            else if (enctype.Equals("1.2.840.113549.1.12.1.3"))
            {
                keyLength = 192;
            }
            else if (enctype.Equals("1.2.840.113549.1.12.1.4"))
            {
                keyLength = 128;
            }
            else if (enctype.Equals("1.2.840.113549.1.12.1.5"))
            {
                keyLength = 128;
            }
            else if (enctype.Equals("1.2.840.113549.1.12.1.6"))
            {
                keyLength = 40;
            }

            PbeKeyDerivation keyDerivation = new PbeKeyDerivation();
            keyDerivation.A(salt);
            keyDerivation.D("SHA1");
            keyDerivation.I(password);
            try
            {
                byte[] key = keyDerivation.D(iterationCount, keyLength / 8);
                byte[] IV = keyDerivation.I(iterationCount, 8);
                CryptoEngine engine = new CryptoEngine();
                string algname = "";
                if (enctype.Equals("1.2.840.113549.1.12.1.1") || enctype.Equals("1.2.840.113549.1.12.1.2"))
                {
                    algname = "rc4";
                }
                else if (enctype.Equals("1.2.840.113549.1.12.1.3") || enctype.Equals("1.2.840.113549.1.12.1.4"))
                {
                    algname = "tripledes";
                }
                else if (enctype.Equals("1.2.840.113549.1.12.1.5") || enctype.Equals("1.2.840.113549.1.12.1.6"))
                {
                    algname = "rc2";
                }
                else
                {
                    return CryptoSettings.a;
                }
                engine.InitSymmetric(algname, key, IV, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                byte[] result = engine.EncryptAead(data, 0, data.Length, true);
                return result;
            }
            catch (PgpException e)
            {
                throw new PgpException(271, e.I());
            }
            catch (Exception)
            {
                throw new PgpException(271, "Cannot open certificate store: The specified password is not correct." );
            }
        }

        /// <summary>
        /// Prepends a zero byte when the high bit is set, so the value reads as a positive DER
        /// INTEGER. For example, {0x80} becomes {0x00, 0x80}, while {0x7F} is returned as the same
        /// array. An empty array throws IndexOutOfRangeException at value[0].
        /// </summary>
        static byte[] PrependZeroIfNegative(byte[] value)
        {
            byte[] result;
            if (value[0] >= 128)
            {
                byte[] array = new byte[value.Length + 1];
                ArrayUtil.U(value, 0, array, 1, value.Length);
                result = array;
            }
            else
            {
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Wraps encoded certificate bytes in a certBag of x509Certificate type inside a SafeBag of
        /// certBag type, then appends it to safeContents in call order. The attribute is attached
        /// only when it is non-null.
        /// </summary>
        static void AddSafeBag(SafeContentsParser safeContents, BagAttribute attribute, EncodedValue2 value)
        {
            Pkcs9AttributeValue certBag = new Pkcs9AttributeValue();
            certBag.X.H = "1.2.840.113549.1.9.22.1";
            certBag.e.H = value;
            SafeBagItem bagItem = new SafeBagItem();
            bagItem.x.H = "1.2.840.113549.1.12.10.1.3";
            bagItem.W.H = certBag;
            if (attribute != null)
                bagItem.a.R(attribute);
            safeContents.R(bagItem);
        }
        /// <summary>
        /// Derives a 20-byte MAC key, the size of an HMAC-SHA1 key, from the password and salt with
        /// SHA1, then computes HMAC-SHA1 over data. Any failure becomes PgpException 222.
        /// </summary>
        static byte[] ComputeHmacSha1(byte[] data, byte[] salt, string password)
        {
            PbeKeyDerivation keyDerivation = new PbeKeyDerivation();
            keyDerivation.A(salt);
            keyDerivation.D("SHA1");
            keyDerivation.I(password);
            byte[] result;
            try
            {
                byte[] key = keyDerivation.A(1, 20);
                result = CryptoEngine.ComputeHmac("HMACSHA1", key, data);
            }
            catch (Exception)
            {
                throw new PgpException(222, "The specified password is not correct.");
            }
            return result;
        }
        /// <summary>
        /// Returns the next DN token, or null when S() is 0 at the start. "=" and "," are returned
        /// as single-character tokens. A quoted value is returned including both quotes, and a
        /// backslash makes the scan skip the next character, so an escaped quote does not end it;
        /// an unterminated quote yields null. An unquoted value runs to the first unescaped "," or
        /// "=", or to the end of the text.
        /// </summary>
        static string ReadDnToken(TextBuilder2 tokenizer)
        {
            string text = "";
            tokenizer.E();
            if (tokenizer.S() == 0)
            {
                return null;
            }
            if (tokenizer.RB(0) == '=' || tokenizer.RB(0) == ',')
            {
                text = String.Concat(tokenizer.RB(0));
                tokenizer.Z(1);
                return text;
            }
            if (tokenizer.RB(0) == '"')
            {
                int i = 1;
                while (i < tokenizer.S())
                {
                    if (tokenizer.RB(i) == '\\')
                    {
                        i++;
                    }
                    else if (tokenizer.RB(i) == '"')
                    {
                        text = StringHelper2.Cg(tokenizer.b(), 0, i + 1);
                        tokenizer.Z(i + 1);
                        return text;
                    }
                    i++;
                }
                return null;
            }
            for (int i = 0; i < tokenizer.S(); i++)
            {
                if (tokenizer.RB(i) == '\\')
                {
                    i++;
                }
                else if (tokenizer.RB(i) == ',' || tokenizer.RB(i) == '=')
                {
                    text = StringHelper2.Cg(tokenizer.b(), 0, i);
                    tokenizer.Z(i);
                    return text;
                }
            }
            text = tokenizer.b();
            tokenizer.c();
            return text;
        }

        /// <summary>
        /// Parses name=value pairs and canonicalizes the names. "OID." is stripped before a dotted
        /// OID, and a dotted OID found in Asn1Object.OidNames is replaced by its looked-up name.
        /// Names are upper-cased, the pairs are sorted, and the result is joined with commas. Input
        /// that does not parse is returned unchanged.
        /// </summary>
        public static string NormalizeDistinguishedName(string x509CertSubject)
        {
            string result = "";
            try
            {
                ObjectList2 arrayListVariable = new ObjectList2();
                ObjectList2 arrayListValue = new ObjectList2();
                TextBuilder2 stringTokenizer = new TextBuilder2();
                stringTokenizer.V(x509CertSubject);
                while (stringTokenizer.S() > 0)
                {
                    string name = ReadDnToken(stringTokenizer);
                    string token = ReadDnToken(stringTokenizer);
                    // A name not followed by "=" makes the whole input come back unchanged.
                    if (token == null || !token.Equals("="))
                    {
                        return x509CertSubject;
                    }
                    token = ReadDnToken(stringTokenizer);
                    if (name.ToUpper(CultureInfo.InvariantCulture).StartsWith("OID.", StringComparison.Ordinal) && IsDottedVersion(StringHelper2.Gb(name, 4)))
                    {
                        name = StringHelper2.Gb(name, 4);
                    }
                    if (IsDottedVersion(name) && Asn1Object.OidNames.ContainsKey(name))
                    {
                        name = Asn1Object.LookupOidName(name);
                    }
                    // A null or "," value token means an empty value. In that case the comma
                    // itself has already served as the separator.
                    if (token == null || token.Equals(","))
                    {
                        arrayListVariable.Add(name.ToUpper(CultureInfo.InvariantCulture));
                        arrayListValue.Add("");
                    }
                    else
                    {
                        arrayListVariable.Add(name.ToUpper(CultureInfo.InvariantCulture));
                        arrayListValue.Add(token);
                        // After a value, the next token must be ","; any other token makes the
                        // method return the input unchanged. A null token with nothing left ends
                        // the loop.
                        string seperator = ReadDnToken(stringTokenizer);
                        if (seperator != null || stringTokenizer.S() != 0)
                        {
                            if (!seperator.Equals(","))
                            {
                                return x509CertSubject;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                // Aliases are unified so that differently spelled subjects compare equal: S goes
                // with ST, EMAIL and EMAILADDRESS with E, and TITLE with T.
                for (int i = 0; i < arrayListVariable.Count; i++)
                {
                    if (((String)arrayListVariable[i]).Equals("S"))
                    {
                        arrayListVariable.I("ST", i);
                    }
                    if (((String)arrayListVariable[i]).Equals("EMAIL"))
                    {
                        arrayListVariable.I("E", i);
                    }

                    if (((String)arrayListVariable[i]).Equals("EMAILADDRESS"))
                    {
                        arrayListVariable.I("E", i);
                    }
                    if (((String)arrayListVariable[i]).Equals("TITLE"))
                    {
                        arrayListVariable.I("T", i);
                    }
                    // For a value starting with "#", the rest is passed through Us, decoded as DER
                    // without tag validation, and replaced by DecodeEncodedValue's text.
                    if (((String)arrayListValue[i]).StartsWith("#", StringComparison.Ordinal))
                    {
                        string text = StringHelper2.Gb((String)arrayListValue[i], 1);
                        Asn1Object der = new Asn1Object();
                        der.SetValidateTag(false);
                        der.DecodeAll(StringHelper2.Us(text));
                        text = DecodeEncodedValue(der);
                        arrayListValue.I(text, i);
                    }
                }
                // A bubble sort orders the pairs by name and then by value, using ordinal
                // comparison. Input order therefore does not matter: "O=Acme,CN=Bob" and
                // "CN=Bob,O=Acme" both give "CN=Bob,O=Acme".
                for (int i = 0; i < arrayListVariable.Count; i++)
                {
                    for (int j = arrayListVariable.Count - 1; j > i; j--)
                    {
                        String vname1 = (String)arrayListVariable[j - 1];
                        String vname2 = (String)arrayListVariable[j];
                        String vvalue1 = (String)arrayListValue[j - 1];
                        String vvalue2 = (String)arrayListValue[j];
                        if (String.Compare(vname1, vname2, StringComparison.Ordinal) > 0 || (String.Compare(vname1, vname2, StringComparison.Ordinal) == 0 && String.Compare(vvalue1, vvalue2, StringComparison.Ordinal) > 0))
                        {
                            arrayListVariable.I(vname2, j - 1);
                            arrayListValue.I(vvalue2, j - 1);
                            arrayListVariable.I(vname1, j);
                            arrayListValue.I(vvalue1, j);
                        }
                    }
                }
                // Pairs are joined with "," and no spaces.
                for (int i = 0; i < arrayListVariable.Count; i++)
                {
                    if (result.Length > 0)
                    {
                        result += ",";
                    }
                    result += arrayListVariable[i] + "=" + arrayListValue[i];
                }
            }
            catch (Exception)
            {
                // Any exception during parsing or decoding returns the original string.
                result = x509CertSubject;
            }
            return result;
        }

        /// <summary>
        /// Returns true when getSubject occurs inside seekSubject. The raw strings are tried first,
        /// and both are normalized only when that fails.
        /// </summary>
        public static bool DnContains(string getSubject, string seekSubject)
        {
            bool result;
            if (seekSubject.IndexOf(getSubject, StringComparison.Ordinal) >= 0)
            {
                result = true;
            }
            else
            {
                getSubject = NormalizeDistinguishedName(getSubject);
                seekSubject = NormalizeDistinguishedName(seekSubject);
                result = seekSubject.IndexOf(getSubject, StringComparison.Ordinal) >= 0;
            }
            return result;
        }

        /// <summary>
        /// Returns true on exact string equality first. Otherwise both subjects are normalized and
        /// compared, so attribute order, name case and aliases do not matter.
        /// </summary>
        public static bool DnEquals(string getSubject, string seekSubject)
        {
            bool result;
            if (getSubject.Equals(seekSubject))
            {
                result = true;
            }
            else
            {
                getSubject = NormalizeDistinguishedName(getSubject);
                seekSubject = NormalizeDistinguishedName(seekSubject);
                result = getSubject.Equals(seekSubject);
            }
            return result;
        }
    }
}
