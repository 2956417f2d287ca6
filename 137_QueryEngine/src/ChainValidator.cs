/*
 * Builds X.509 certificates and password-protected PKCS#12 (PFX) packages from generated keys, and
 * checks certificate signatures against an issuer's public key. CreatePkcs12 picks a key
 * algorithm, then calls CreateCertificateStructure to fill and sign the to-be-signed part, then
 * BuildPfx to wrap the encrypted private key and the certificate chain and add an HMAC. Signing
 * and verifying branch on the same integer key-type codes, and both use a signature value that
 * starts with one extra leading byte. Hash names come from the signature OID through
 * MapSignatureOidToHash or MapEcdsaOidToHash. The distinguished-name helpers parse "KEY=value,..."
 * strings into one sorted, upper-cased form so that names can be compared.
 */
using System;
using System.Security.Cryptography;

namespace QueryEngine {
    internal sealed partial class ChainValidator {
        /// <summary>
        /// Key-type codes compared with KeyMaterial.KeyType and Certificate.GetKeyAlgorithmCode();
        /// the signing and verifying branches rely on these exact values.
        /// </summary>
        private const int KeyTypeRsa = 1;
        private const int KeyTypeDsa = 2;
        private const int KeyTypeEcdsa = 3;
        private const int KeyTypeEdDsa = 4;

        /// <summary>
        /// Returns the encoded PFX bytes; validFromDays shifts the start of validity from now and
        /// validDays is the length of validity counted from that start.
        /// </summary>
        public static byte[] CreatePkcs12(string subject, int serialNumber, string password, int validFromDays, int validDays, Certificate issuer,
                CertificateInfo template, ExtensionList extensions, int keySize, string signatureAlgorithm, string keyAlgorithm) {
            KeyMaterial key;
            CertificateStructure certificate;
            byte[] result;
            // When no key algorithm is given, the issuer's key algorithm wins, then the
            // template's, and RSA is the default; for example a null issuer and a template
            // reporting "IdEcPublicKey" yields "ECDSA_P256".
            if (ByteStringHelper.IsNullOrEmpty(keyAlgorithm)) {
                keyAlgorithm = "RSA";
                if (issuer != null && issuer.GetKeyAlgorithmName().Equals("X957_DSA")) {
                    keyAlgorithm = "DSA";
                }
                else if (issuer != null && issuer.GetKeyAlgorithmName().Equals("IdEcPublicKey")) {
                    keyAlgorithm = "ECDSA_P256";
                }
                else if (issuer != null && issuer.GetKeyAlgorithmName().Equals("EdDSA")) {
                    keyAlgorithm = "Ed25519";
                }
                else if (template != null && template.GetKeyAlgorithmName().Equals("X957_DSA")) {
                    keyAlgorithm = "DSA";
                }
                else if (template != null && template.GetKeyAlgorithmName().Equals("IdEcPublicKey")) {
                    keyAlgorithm = "ECDSA_P256";
                }
                else if (template != null && template.GetKeyAlgorithmName().Equals("EdDSA")) {
                    keyAlgorithm = "Ed25519";
                }
            }
            // The key must exist before the certificate, because the certificate embeds its public
            // key and, when self-signed, is signed with it.
            key = CreateKeyFromName(keyAlgorithm, keySize);
            certificate = CreateCertificateStructure(key, subject, serialNumber, validFromDays, validDays, issuer, extensions, signatureAlgorithm);
            // The same key is passed again so BuildPfx can store its private half next to the
            // certificate that holds its public half.
            result = BuildPfx(certificate, password, key, issuer);
            return result;
        }

        /// <summary>
        /// Produces a PKCS#12 PFX: one plain-data content with a shrouded key bag, and one
        /// password-encrypted content with the leaf certificate and any issuer chain, followed by
        /// an HMAC over both.
        /// </summary>
        public static byte[] BuildPfx(CertificateStructure certificate, string password, KeyMaterial key, Certificate issuer) {
            CertificateSource2 privateKey = null;
            EncryptionSettings settings;
            byte[] salt;
            EncryptionInfo keyInfo;
            SafeBagAttribute localKeyId;
            KeyIdentifierEncoder keyIdValue;
            SafeBagAttribute friendlyName;
            string name;
            System.Random random;
            int i;
            AlgorithmParameters nameValue;
            SafeBag keyBag;
            SafeContentsList keyContents;
            EncapsulatedBytes keyData;
            EnvelopedContentInfo keyContentInfo;
            CertificateBag certificateBag;
            SafeContentsList certificateContents;
            Certificate[] chain;
            CertificateBag chainBag;
            SignedDataContent encryptedData;
            EnvelopedContentInfo certificateContentInfo;
            AuthenticatedSafe authSafe;
            EncryptedDataInfo macData;
            PfxPacket pfx;
            byte[] result;

            // The private key is encoded according to its type; ECDSA and EdDSA keys share
            // EncodeEcPrivateKey.
            if (key.IsRsa()) {
                privateKey = EncodeRsaPrivateKey(key.GetRsaParameters());
            }
            else if (key.IsDsa()) {
                privateKey = EncodeDsaPrivateKey(key.GetDsaParameters());
            }
            else if (key.IsEcdsa() || key.IsEdDsa()) {
                privateKey = EncodeEcPrivateKey(key.IsEcdsa() ? key.GetEcKey() : key.GetEdKey());
            }
            // One settings object and one salt array are shared by the key encryption and the
            // certificate encryption; the array is refilled later at step 128.
            settings = new EncryptionSettings();
            salt = QueryEngine.CryptoHelper.GenerateRandomBytes(8);
            QueryEngine.CryptoHelper.FillRandomBytes(salt);
            settings.Salt.Value = salt;
            // The iteration count of 2000 is stored in the settings and is also passed to
            // EncryptWithPbe, so the values written to the file are the same ones used to derive
            // the key.
            settings.Iterations.IntValue = 2000;
            keyInfo = new EncryptionInfo();
            keyInfo.EncryptionAlgorithm.Algorithm.Oid = "1.2.840.113549.1.12.1.3";
            keyInfo.EncryptionAlgorithm.Parameters = settings;
            // 1.2.840.113549.1.12.1.3 is the PKCS#12 password-based triple-DES OID; EncryptWithPbe
            // derives a 24-byte key and an 8-byte IV from the password and salt.
            keyInfo.EncryptedData.Value = EncryptWithPbe(privateKey.Encode(), "1.2.840.113549.1.12.1.3", settings.Salt.Value, settings.Iterations.IntValue, password);
            // localKeyId attribute (PKCS#9 OID .21); the same attribute object is added to the key
            // bag and to the leaf certificate bag, which pairs the key with its certificate.
            localKeyId = new SafeBagAttribute();
            localKeyId.AttributeType.Oid = "1.2.840.113549.1.9.21";
            keyIdValue = new KeyIdentifierEncoder();
            keyIdValue.Value = ByteStringHelper.IntToBytes(0x1000000);
            localKeyId.Values.Add(keyIdValue);
            // friendlyName attribute (PKCS#9 OID .20) whose value is an 18-character string of
            // random decimal digits.
            friendlyName = new SafeBagAttribute();
            friendlyName.AttributeType.Oid = "1.2.840.113549.1.9.20";
            name = "";
            random = new System.Random();
            for (i = 0; i < 18; i++)
                name = name + random.Next(0, 9);
            nameValue = new AlgorithmParameters();
            // Tag 30 is the ASN.1 BMPString tag, which matches the UTF-16BE bytes set on the next
            // line.
            nameValue.SetTag(30);
            nameValue.Value = ByteStringHelper.GetBytes(name, "UTF-16BE");
            friendlyName.Values.Add(nameValue);
            // Bag type 1.2.840.113549.1.12.10.1.2 marks a shrouded (encrypted) private-key bag,
            // whose value is the EncryptionInfo built above.
            keyBag = new SafeBag();
            keyBag.BagId.Oid = "1.2.840.113549.1.12.10.1.2";
            keyBag.BagValue.Value = keyInfo;
            keyBag.Attributes.Add(localKeyId);
            keyBag.Attributes.Add(friendlyName);
            // The key contents are encoded into bytes here, before the shared salt array is
            // refilled at step 128, so the key bag keeps the salt it was actually encrypted with.
            keyContents = new SafeContentsList();
            keyContents.Add(keyBag);
            keyData = new EncapsulatedBytes();
            keyData.Value = keyContents.Encode();
            keyContentInfo = new EnvelopedContentInfo();
            keyContentInfo.ContentType.Oid = "1.2.840.113549.1.7.1";
            keyContentInfo.Content.Value = keyData;
            // Only the leaf certificate bag gets the localKeyId attribute; the chain bags added
            // below get none.
            certificateBag = new CertificateBag();
            certificateBag.Value = certificate.Encode();
            certificateContents = new SafeContentsList();
            AddCertificateBag(certificateContents, localKeyId, certificateBag);
            // With an issuer, every certificate in its store chain is appended as a separate
            // certificate bag after the leaf, in the order GetStoreChain returns them.
            if (issuer != null) {
                chain = issuer.GetStoreChain();
                for (i = 0; i < chain.Length; i++) {
                    chainBag = new CertificateBag();
                    chainBag.Value = chain[i].GetEncodedKeyInfo();
                    AddCertificateBag(certificateContents, null, chainBag);
                }
            }
            // A fresh salt is drawn for encrypting the certificate contents; the settings object
            // now reports this new salt for that content.
            QueryEngine.CryptoHelper.FillRandomBytes(salt);
            settings.Salt.Value = salt;
            encryptedData = new SignedDataContent();
            encryptedData.Version.IntValue = 0;
            encryptedData.EncryptedContentInfo.ContentType.Oid = "1.2.840.113549.1.7.1";
            encryptedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Parameters = settings;
            // In FIPS mode the certificates use triple-DES (…12.1.3); otherwise they use 40-bit
            // RC2 (…12.1.6), which EncryptWithPbe refuses in FIPS mode, so the two choices must
            // stay paired.
            if (SessionBase.UseFipsCompliantApi) {
                encryptedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Algorithm.Oid = "1.2.840.113549.1.12.1.3";
                encryptedData.EncryptedContentInfo.EncryptedContent.Value = EncryptWithPbe(certificateContents.Encode(), "1.2.840.113549.1.12.1.3", settings.Salt.Value, settings.Iterations.IntValue, password);
            }
            else {
                encryptedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Algorithm.Oid = "1.2.840.113549.1.12.1.6";
                encryptedData.EncryptedContentInfo.EncryptedContent.Value = EncryptWithPbe(certificateContents.Encode(), "1.2.840.113549.1.12.1.6", settings.Salt.Value, settings.Iterations.IntValue, password);
            }
            // Content type 1.2.840.113549.1.7.6 marks PKCS#7 encrypted data, in contrast with the
            // plain-data (…7.1) key content.
            certificateContentInfo = new EnvelopedContentInfo();
            certificateContentInfo.ContentType.Oid = "1.2.840.113549.1.7.6";
            certificateContentInfo.Content.Value = encryptedData;
            // The order of the authenticated safe is key content first, then certificate content.
            authSafe = new AuthenticatedSafe();
            authSafe.Add(keyContentInfo);
            authSafe.Add(certificateContentInfo);
            // The MAC uses SHA-1 (1.3.14.3.2.26) with absent parameters and its own fresh 20-byte
            // salt.
            macData = new EncryptedDataInfo();
            macData.Mac.DigestAlgorithm.Algorithm.Oid = "1.3.14.3.2.26";
            macData.Mac.DigestAlgorithm.Parameters.SetPresent(false);
            salt = new byte[20];
            QueryEngine.CryptoHelper.FillRandomBytes(salt);
            macData.MacSalt.Value = salt;
            // The MAC covers the encoded authenticated safe, the same bytes that are wrapped into
            // the PFX below.
            macData.Mac.Digest.Value = ComputeMac(authSafe.Encode(), salt, password);
            // The iteration count is left out, and PKCS#12 then means one iteration, which matches
            // the single iteration ComputeMac uses.
            macData.Iterations.SetPresent(false);
            pfx = new PfxPacket();
            // PFX version 3 is the only version PKCS#12 defines.
            pfx.Version.IntValue = 3;
            pfx.AuthSafe.ContentType.Oid = "1.2.840.113549.1.7.1";
            pfx.AuthSafe.Content.Value = new KeyIdentifierEncoder(authSafe.Encode());
            pfx.MacData = macData;
            result = pfx.Encode();
            return result;
        }

        /// <summary>
        /// Fills a TBS certificate with the subject, validity, public key and extensions, then
        /// signs it with the issuer's key, or with the given key when issuer is null (self-signed).
        /// </summary>
        public static CertificateStructure CreateCertificateStructure(KeyMaterial key, string subject, int serialNumber, int validFromDays, int validDays, Certificate issuer,
                ExtensionList extensions, string signatureAlgorithm) {
            string signatureOid = "";
            // The signature algorithm follows the signer: the issuer's key type when there is an
            // issuer, otherwise the new key's type.
            int keyType = issuer == null ? key.KeyType : issuer.GetKeyAlgorithmCode();
            if (keyType == KeyTypeRsa) {
                signatureOid = NormalizeSignatureOid(signatureAlgorithm);
            }
            else if (keyType == KeyTypeDsa) {
                signatureOid = "1.2.840.10040.4.3";
            }
            else if (keyType == KeyTypeEcdsa) {
                // The curve id picks the ECDSA-with-SHA-2 OID through GetEcdsaSignatureOid, which
                // throws for ids it does not list.
                signatureOid = GetEcdsaSignatureOid(key.EcParameters.CurveId);
            }
            else if (keyType == KeyTypeEdDsa) {
                signatureOid = key.EdParameters.GetSignatureOid();
            }
            VersionInfo version = new VersionInfo();
            // The stored value 2 denotes an X.509 version 3 certificate.
            version.IntValue = 2;
            CertificateStructure certificate = new CertificateStructure();
            certificate.TbsCertificate.Version.Value = version;
            certificate.TbsCertificate.SerialNumber.Value = new DerInteger(1, ByteStringHelper.IntToBytes(serialNumber)).ToByteArray();
            // A self-signed certificate uses its own subject as issuer; otherwise the issuer's
            // encoded certificate is decoded and its subject name is copied, so the issuer name
            // matches that certificate exactly.
            if (issuer == null)
                certificate.TbsCertificate.Issuer.Name = EncodeDistinguishedName(subject);
            else {
                CertificateStructure issuerStructure = new CertificateStructure();
                issuerStructure.Decode(issuer.GetEncodedKeyInfo());
                certificate.TbsCertificate.Issuer.Name = issuerStructure.TbsCertificate.Subject.Name;
            }
            // One-element array that EncodeTime fills with the time format it chose; it is read
            // right after each call, before being reused.
            int[] timeFormat = new int[1];
            // Example: validFromDays = -1 and validDays = 365 gives a NotBefore of one day ago and
            // a NotAfter of 364 days from now, both in UTC.
            certificate.TbsCertificate.Validity.NotBefore.Time = EncodeTime(System.DateTime.UtcNow.AddDays(validFromDays), timeFormat);
            certificate.TbsCertificate.Validity.NotBefore.TimeFormat = timeFormat[0];
            certificate.TbsCertificate.Validity.NotAfter.Time = EncodeTime(System.DateTime.UtcNow.AddDays(validFromDays).AddDays(validDays), timeFormat);
            certificate.TbsCertificate.Validity.NotAfter.TimeFormat = timeFormat[0];
            certificate.TbsCertificate.Subject.Name = EncodeDistinguishedName(subject);
            byte[] signature = null;
            certificate.TbsCertificate.SubjectPublicKeyInfo = EncodePublicKeyInfo(key);
            // The inner signature algorithm is set before the TBS part is encoded for signing, so
            // it is covered by the signature; the outer SignatureAlgorithm is set to the same OID
            // in each branch below.
            certificate.TbsCertificate.Signature.Algorithm.Oid = signatureOid;
            // Extensions are written only when the list has entries; otherwise the extensions
            // field stays absent.
            if ((extensions != null) && (extensions.Count > 0)) {
                certificate.TbsCertificate.Extensions.IsPresent = true;
                CertificateSet extensionSet = new CertificateSet();
                for (int i = 0; i < extensions.Count; i++) {
                    ExtensionEntry entry = (ExtensionEntry)extensions[i];
                    string oid = entry.GetOid();
                    AttributeEntry extension = new AttributeEntry();
                    extension.ExtensionId.Oid = oid;
                    extension.ExtensionValue.Value = entry.GetValue();
                    // A critical flag is written as the DER boolean TRUE (0xFF); a non-critical
                    // one is left out, since false is the DER default.
                    if (entry.IsCritical()) {
                        extension.Critical.IsPresent = true;
                        extension.Critical.Value = new byte[1] { 0xff };
                    }
                    else
                        extension.Critical.IsPresent = false;
                    extensionSet.Add(extension);
                }
                certificate.TbsCertificate.Extensions.Value = extensionSet.Encode();
            }
            // Every branch signs the TBS encoding made at that moment, so all TBS fields must be
            // set before this point.
            if (issuer != null) {
                if (issuer.GetKeyAlgorithmCode() == KeyTypeRsa) {
                    certificate.SignatureAlgorithm.Algorithm.Oid = signatureOid;
                    // With an issuer, the signing key comes from the issuer certificate and not
                    // from key, which only supplies the public key.
                    System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)GetRsaParameters(issuer);
                    signature = QueryEngine.CryptoHelper.SignData(rsaParameters, certificate.TbsCertificate.Encode(), MapSignatureOidToHash(signatureOid));
                }
                else if (issuer.GetKeyAlgorithmCode() == KeyTypeDsa) {
                    certificate.SignatureAlgorithm.Algorithm.Oid = signatureOid;
                    System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)GetDsaParameters(issuer);
                    // DSA always signs with SHA-1, and the raw result is split into equal halves:
                    // for example 40 bytes give r = bytes 0–19 and s = bytes 20–39, encoded as a
                    // DsaSignature.
                    byte[] rawSignature = QueryEngine.CryptoHelper.SignData(dsaParameters, certificate.TbsCertificate.Encode(), "SHA1");
                    DsaSignature dsaSignature = new DsaSignature();
                    dsaSignature.RValue.Value = ByteStringHelper.SubArray(rawSignature, 0, rawSignature.Length / 2);
                    dsaSignature.SValue.Value = ByteStringHelper.SubArray(rawSignature, rawSignature.Length / 2, rawSignature.Length / 2);
                    signature = dsaSignature.Encode();
                }
                else if (issuer.GetKeyAlgorithmCode() == KeyTypeEcdsa) {
                    // Issuers with ECDSA or EdDSA keys are rejected with a CertificateException,
                    // so only RSA and DSA issuers can sign other certificates.
                    throw new CertificateException("ECDSA issuing certificates are not supported.");
                }
                else if (issuer.GetKeyAlgorithmCode() == KeyTypeEdDsa) {
                    throw new CertificateException("EdDSA issuing certificates are not supported.");
                }
            }
            else if (key.IsRsa()) {
                // Self-signed branches mirror the issuer branches but use the new key's own
                // private parameters.
                certificate.SignatureAlgorithm.Algorithm.Oid = signatureOid;
                signature = QueryEngine.CryptoHelper.SignData(key.GetRsaParameters(), certificate.TbsCertificate.Encode(), MapSignatureOidToHash(signatureOid));
            }
            else if (key.IsDsa()) {
                certificate.SignatureAlgorithm.Algorithm.Oid = signatureOid;
                byte[] rawSignature = QueryEngine.CryptoHelper.SignData(key.GetDsaParameters(), certificate.TbsCertificate.Encode(), "SHA1");
                DsaSignature dsaSignature = new DsaSignature();
                dsaSignature.RValue.Value = ByteStringHelper.SubArray(rawSignature, 0, rawSignature.Length / 2);
                dsaSignature.SValue.Value = ByteStringHelper.SubArray(rawSignature, rawSignature.Length / 2, rawSignature.Length / 2);
                signature = dsaSignature.Encode();
            }
            else if (key.IsEcdsa()) {
                certificate.SignatureAlgorithm.Algorithm.Oid = signatureOid;
                byte[] rawSignature = QueryEngine.CryptoHelper.SignData(key.GetEcKey(), certificate.TbsCertificate.Encode(), MapEcdsaOidToHash(signatureOid));
                EcSignature ecSignature = new EcSignature();
                // The raw ECDSA result is split in half like DSA, but each half passes through
                // ToAsn1IntegerBytes before the EcSignature is encoded.
                ecSignature.RValue.Value = QueryEngine.CryptoHelper.ToAsn1IntegerBytes(ByteStringHelper.SubArray(rawSignature, 0, rawSignature.Length / 2));
                ecSignature.SValue.Value = QueryEngine.CryptoHelper.ToAsn1IntegerBytes(ByteStringHelper.SubArray(rawSignature, rawSignature.Length / 2, rawSignature.Length / 2));
                signature = ecSignature.Encode();
            }
            else if (key.IsEdDsa()) {
                certificate.SignatureAlgorithm.Algorithm.Oid = signatureOid;
                // For EdDSA the algorithm parameters are marked absent and no hash name is passed
                // to SignData.
                certificate.SignatureAlgorithm.Parameters.SetPresent(false);
                signature = QueryEngine.CryptoHelper.SignData(key.GetEdKey(), certificate.TbsCertificate.Encode(), null);
            }
            // A leading zero byte is added as the BIT STRING unused-bits count;
            // VerifySignatureBytes skips this byte when it checks the signature.
            byte[] bitString = new byte[signature.Length + 1];
            ArrayCopy.Copy(signature, 0, bitString, 1, signature.Length);
            certificate.Signature.Value = bitString;
            return certificate;
        }

        /// <summary>
        /// Decodes the certificate bytes through a ChainNode, wraps the issuer bytes in a
        /// Certificate, and checks the signature over the certificate's TBS part.
        /// </summary>
        public static bool VerifySignature(byte[] certificateData, byte[] issuerData) {
            ChainNode node = new ChainNode();
            node.Decode(certificateData);
            bool valid = VerifyCertificate(node.Value, new Certificate(issuerData));
            return valid;
        }

        /// <summary>
        /// The TBS part is re-encoded from the decoded structure, so verification relies on that
        /// encoding giving back the signed bytes.
        /// </summary>
        public static bool VerifyCertificate(CertificateStructure certificate, Certificate issuer) {
            bool valid = VerifySignatureBytes(certificate.Signature.Value, certificate.TbsCertificate.Encode(), certificate.SignatureAlgorithm.Algorithm.Oid, issuer);
            return valid;
        }

        /// <summary>
        /// signature is the stored BIT STRING value, including its leading unused-bits byte; the
        /// branch is chosen by the issuer's key type, not by algorithmOid.
        /// </summary>
        public static bool VerifySignatureBytes(byte[] signature, byte[] data, string algorithmOid,
                Certificate issuer) {
            System.Security.Cryptography.RSAParameters rsaParameters;
            System.Security.Cryptography.DSAParameters dsaParameters;
            DsaSignature dsaSignature;
            byte[] rawSignature;
            EcKey publicKey;
            ByteBuffer buffer;
            bool valid;

            if (issuer.GetKeyAlgorithmCode() == KeyTypeRsa) {
                rsaParameters = (System.Security.Cryptography.RSAParameters)GetRsaParameters(issuer);
                // RSA skips the leading byte and maps the OID to a hash name; an unmapped OID
                // throws a CryptographicException rather than returning false.
                valid = QueryEngine.CryptoHelper.VerifyData(rsaParameters, ByteStringHelper.SubArray(signature, 1, signature.Length - 1), data, MapSignatureOidToHash(algorithmOid));
            }
            else if (issuer.GetKeyAlgorithmCode() == KeyTypeDsa) {
                dsaParameters = (System.Security.Cryptography.DSAParameters)GetDsaParameters(issuer);
                dsaSignature = new DsaSignature();
                // The DSA signature is decoded from offset 1, then r and s are joined into the raw
                // r‖s form, using their lengths as decoded, before verifying with SHA-1.
                dsaSignature.DecodeFrom(signature, 1);
                rawSignature = new byte[dsaSignature.RValue.Value.Length + dsaSignature.SValue.Value.Length];
                ArrayCopy.Copy(dsaSignature.RValue.Value, 0, rawSignature, 0,
                        dsaSignature.RValue.Value.Length);
                ArrayCopy.Copy(dsaSignature.SValue.Value, 0, rawSignature,
                        dsaSignature.RValue.Value.Length,
                        dsaSignature.SValue.Value.Length);
                valid = QueryEngine.CryptoHelper.VerifyData(dsaParameters, rawSignature, data, "SHA1");
            }
            else if (issuer.GetKeyAlgorithmCode() == KeyTypeEcdsa) {
                // ECDSA and EdDSA pass the signature bytes after the leading byte unchanged, the
                // DER encoding in the ECDSA case.
                publicKey = (EcKey)GetEcKey(issuer);
                buffer = new ByteBuffer(signature, 1, signature.Length - 1);
                valid = QueryEngine.CryptoHelper.VerifyData(publicKey, buffer.ToArray(), data, MapEcdsaOidToHash(algorithmOid));
            }
            else if (issuer.GetKeyAlgorithmCode() == KeyTypeEdDsa) {
                publicKey = (EcKey)GetEdKey(issuer);
                buffer = new ByteBuffer(signature, 1, signature.Length - 1);
                valid = QueryEngine.CryptoHelper.VerifyData(publicKey, buffer.ToArray(), data, null);
            }
            else valid = false;
            return valid;
        }

        /// <summary>
        /// Signs data with key and writes algorithmOid into the given identifier, or into a new one
        /// when none is passed; the signature encodings match those in CreateCertificateStructure.
        /// </summary>
        public static byte[] ComputeSignature(byte[] data, string algorithmOid, KeyMaterial key,
                SignatureAlgorithmIdentifier algorithm) {
            byte[] rawDsaSignature;
            DsaSignature dsaSignature;
            byte[] rawEcSignature;
            EcSignature ecSignature;
            byte[] signature;

            if (algorithm == null)
                algorithm = new SignatureAlgorithmIdentifier();
            algorithm.Algorithm.Oid = algorithmOid;
            if (key.IsRsa())
                signature = QueryEngine.CryptoHelper.SignData(key.GetRsaParameters(), data, MapSignatureOidToHash(algorithmOid));
            else if (key.IsDsa()) {
                rawDsaSignature = QueryEngine.CryptoHelper.SignData(key.GetDsaParameters(), data, "SHA1");
                dsaSignature = new DsaSignature();
                dsaSignature.RValue.Value = ByteStringHelper.SubArray(rawDsaSignature, 0, rawDsaSignature.Length / 2);
                dsaSignature.SValue.Value = ByteStringHelper.SubArray(rawDsaSignature, rawDsaSignature.Length / 2, rawDsaSignature.Length / 2);
                signature = dsaSignature.Encode();
            }
            else if (key.IsEcdsa()) {
                rawEcSignature = QueryEngine.CryptoHelper.SignData(key.GetEcKey(), data, MapEcdsaOidToHash(algorithmOid));
                ecSignature = new EcSignature();
                ecSignature.RValue.Value = QueryEngine.CryptoHelper.ToAsn1IntegerBytes(ByteStringHelper.SubArray(rawEcSignature, 0, rawEcSignature.Length / 2));
                ecSignature.SValue.Value = QueryEngine.CryptoHelper.ToAsn1IntegerBytes(ByteStringHelper.SubArray(rawEcSignature, rawEcSignature.Length / 2, rawEcSignature.Length / 2));
                signature = ecSignature.Encode();
            }
            else if (key.IsEdDsa()) {
                // EdDSA marks the identifier's parameters absent, as the certificate path does.
                algorithm.Parameters.SetPresent(false);
                signature = QueryEngine.CryptoHelper.SignData(key.GetEdKey(), data, null);
            }
            else throw new CertificateException(202, "Unknown Key type to used to calculate signature");
            // Unlike certificate signatures, this result has no leading unused-bits byte.
            return signature;
        }
        /// <summary>
        /// Maps RSA signature OIDs to hash names; 1.3.14.3.2.29 and …1.1.5 both give SHA1, and
        /// anything else, such as the PSS OID, throws.
        /// </summary>
        private static string MapSignatureOidToHash(string oid) {
            if (oid.Equals("1.2.840.113549.1.1.2")) {
                return "MD2";
            }
            else if (oid.Equals("1.2.840.113549.1.1.4")) {
                return "MD5";
            }
            else if (oid.Equals("1.2.840.113549.1.1.5")
                    || oid.Equals("1.3.14.3.2.29")) {
                return "SHA1";
            }
            else if (oid.Equals("1.2.840.113549.1.1.11")) {
                return "SHA256";
            }
            else if (oid.Equals("1.2.840.113549.1.1.12")) {
                return "SHA384";
            }
            else if (oid.Equals("1.2.840.113549.1.1.13")) {
                return "SHA512";
            }
            else if (oid.Equals("1.2.840.113549.1.1.14")) {
                return "SHA224";
            }
            else {
                throw new System.Security.Cryptography.CryptographicException("Unsupported hash.");
            }
        }

        /// <summary>
        /// Maps ECDSA signature OIDs to hash names; unlisted OIDs throw a CryptographicException.
        /// </summary>
        private static string MapEcdsaOidToHash(string oid) {
            if (oid.Equals("1.2.840.10045.4.1")) {
                return "SHA1";
            }
            else if (oid.Equals("1.2.840.10045.4.3.2")) {
                return "SHA256";
            }
            else if (oid.Equals("1.2.840.10045.4.3.3")) {
                return "SHA384";
            }
            else if (oid.Equals("1.2.840.10045.4.3.4")) {
                return "SHA512";
            }
            else if (oid.Equals("1.2.840.10045.4.3.1")) {
                return "SHA224";
            }
            else {
                throw new System.Security.Cryptography.CryptographicException("Unsupported hash.");
            }
        }
        /// <summary>
        /// Groups curve ids into the SHA-256, SHA-384 or SHA-512 ECDSA signature OIDs; ids outside
        /// the three lists throw.
        /// </summary>
        private static string GetEcdsaSignatureOid(int curveId) {
            if (curveId == 0 || curveId == 10 || curveId == 9 || curveId == 8
                    || curveId == 7 || curveId == 11 || curveId == 12 || curveId == 13
                    || curveId == 14 || curveId == 18 || curveId == 19 || curveId == 20
                    || curveId == 21) {
                return "1.2.840.10045.4.3.2";
            }
            else if (curveId == 1 || curveId == 15 || curveId == 22 || curveId == 16
                    || curveId == 23) {
                return "1.2.840.10045.4.3.3";
            }
            else if (curveId == 2 || curveId == 17 || curveId == 24) {
                return "1.2.840.10045.4.3.4";
            }
            else {
                throw new System.Security.Cryptography.CryptographicException("Unsupported algorithm.");
            }
        }
        /// <summary>
        /// Turns a free-form RSA algorithm name into a signature OID by looking for hash tokens in
        /// order, for example "sha256RSA" becomes "SHA256RSA" and maps to …1.1.11.
        /// </summary>
        public static string NormalizeSignatureOid(string algorithm) {
            // Null or empty input defaults to the SHA-1 RSA OID.
            if (algorithm == null || algorithm.Length <= 0) {
                return "1.2.840.113549.1.1.5";
            }
            // The name is upper-cased with the invariant culture so the ordinal token searches
            // ignore case and locale.
            string upper = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            if (upper.IndexOf("MD2", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.2";
            }
            else if (upper.IndexOf("MD5", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.4";
            }
            else if (upper.IndexOf("SHA1", StringComparison.Ordinal) >= 0
                    || upper.IndexOf("SHA-1", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.5";
            }
            else if (upper.IndexOf("SHA256", StringComparison.Ordinal) >= 0
                    || upper.IndexOf("SHA-256", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.11";
            }
            else if (upper.IndexOf("SHA384", StringComparison.Ordinal) >= 0
                    || upper.IndexOf("SHA-384", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.12";
            }
            else if (upper.IndexOf("SHA512", StringComparison.Ordinal) >= 0
                    || upper.IndexOf("SHA-512", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.13";
            }
            else if (upper.IndexOf("SHA224", StringComparison.Ordinal) >= 0
                    || upper.IndexOf("SHA-224", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.14";
            }
            else {
                // Input with no known token, such as an OID string, is returned unchanged.
                return algorithm;
            }
        }
        /// <summary>
        /// Encrypts data with a PKCS#12 password-based cipher chosen by OID; the key length in bits
        /// comes from the table below, for example 192 for …12.1.3 or 40 for …12.1.6.
        /// </summary>
        private static byte[] EncryptWithPbe(byte[] data, string algorithmOid, byte[] salt, int iterations, string password) {
            int keyBits = 40;
            if (algorithmOid.Equals("1.2.840.113549.1.12.1.1"))
                keyBits = 128;
            else if (algorithmOid.Equals("1.2.840.113549.1.12.1.2"))
                keyBits = 40;
            else if (algorithmOid.Equals("1.2.840.113549.1.12.1.3"))
                keyBits = 192;
            else if (algorithmOid.Equals("1.2.840.113549.1.12.1.4"))
                keyBits = 128;
            else if (algorithmOid.Equals("1.2.840.113549.1.12.1.5"))
                keyBits = 128;
            else if (algorithmOid.Equals("1.2.840.113549.1.12.1.6"))
                keyBits = 40;

            // The key and IV come from the password, the salt and the SHA-1 iteration count, so
            // the same inputs always give the same key.
            Pbkdf1Deriver deriver = new Pbkdf1Deriver();
            deriver.SetSalt(salt);
            deriver.SetHashAlgorithm("SHA1");
            deriver.SetPassword(password);
            try
            {
                // The key length is keyBits / 8 bytes, for example 24 for triple DES or 5 for
                // 40-bit RC2; the IV is always 8 bytes.
                byte[] key = deriver.DeriveKey(iterations, keyBits / 8), iv = deriver.DeriveIv(iterations, 8);
                // RC4 OIDs use no IV and are refused in FIPS mode.
                if (algorithmOid.Equals("1.2.840.113549.1.12.1.1") ||
                    algorithmOid.Equals("1.2.840.113549.1.12.1.2")) {
                    if (SessionBase.UseFipsCompliantApi)
                    {
                        throw new CertificateException(271, "Cannot open certificate store: RC4 is not supported in FIPS compliance mode.");
                    }
                    return Rc4Cipher.Encrypt(data, key);
                }
                else if (algorithmOid.Equals("1.2.840.113549.1.12.1.3")
                        || algorithmOid.Equals("1.2.840.113549.1.12.1.4")) {
                    // Triple DES runs in CBC mode with PKCS7 padding, so the output length is
                    // rounded up to a multiple of 8 bytes.
                    System.Security.Cryptography.SymmetricAlgorithm cipher = QueryEngine.CryptoHelper.CreateSymmetricAlgorithm("tripledes");
                    QueryEngine.CryptoHelper.SetCipherMode(cipher, System.Security.Cryptography.CipherMode.CBC);
                    QueryEngine.CryptoHelper.SetPaddingMode(cipher, System.Security.Cryptography.PaddingMode.PKCS7);
                    System.Security.Cryptography.ICryptoTransform encryptor = cipher.CreateEncryptor(key, iv);
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
                }
                else if (algorithmOid.Equals("1.2.840.113549.1.12.1.5") ||
                         algorithmOid.Equals("1.2.840.113549.1.12.1.6")) {
                    // RC2 OIDs are refused in FIPS mode; the effective key bits are passed to the
                    // cipher as well as the key.
                    if (SessionBase.UseFipsCompliantApi)
                    {
                        throw new CertificateException(271, "Cannot open certificate store: RC2 is not supported in FIPS compliance mode.");
                    }
                    return Rc2Cipher.Encrypt(data, key, iv, keyBits);
                }
            }
            catch (CertificateException ex) {
                // CertificateExceptions keep their text but are re-raised with code 271.
                throw new CertificateException(271, ex.GetErrorText());
            }
            catch (System.Exception) {
                // Any other failure is reported as a wrong password with code 271.
                throw new CertificateException(271, "Cannot open certificate store: The specified password is not correct.");
            }
            // An OID outside the six listed matches no branch and returns SessionBase.EmptyBytes.
            return SessionBase.EmptyBytes;
        }

        /// <summary>
        /// Prefixes a zero byte when the top bit is set, so a DER INTEGER reads as positive: for
        /// example {0x80, 0x01} becomes {0x00, 0x80, 0x01}.
        /// </summary>
        private static byte[] EnsurePositiveInteger(byte[] value) {
            if (value[0] >= 128) {
                byte[] padded = new byte[value.Length + 1];
                ArrayCopy.Copy(value, 0, padded, 1, value.Length);
                return padded;
            }
            return value;
        }
        /// <summary>
        /// Wraps encoded certificate bytes as an X.509 certificate type (…9.22.1) inside a
        /// certificate bag (…10.1.3), attaching the attribute only when it is not null.
        /// </summary>
        private static void AddCertificateBag(SafeContentsList contents, SafeBagAttribute attribute, CertificateBag certificateBag) {
            CertBagValue bagValue = new CertBagValue();
            bagValue.CertType.Oid = "1.2.840.113549.1.9.22.1";
            bagValue.CertValue.Value = certificateBag;
            SafeBag bag = new SafeBag();
            bag.BagId.Oid = "1.2.840.113549.1.12.10.1.3";
            bag.BagValue.Value = bagValue;
            if (attribute != null)
                bag.Attributes.Add(attribute);
            contents.Add(bag);
        }
        /// <summary>
        /// Computes the PFX HMAC-SHA1 over data using a 20-byte key derived from the password and
        /// salt with one iteration; any failure becomes error 222, a wrong password.
        /// </summary>
        private static byte[] ComputeMac(byte[] data, byte[] salt, string password) {
            Pbkdf1Deriver deriver = new Pbkdf1Deriver();
            deriver.SetSalt(salt);
            deriver.SetHashAlgorithm("SHA1");
            deriver.SetPassword(password);
            try
            {
                byte[] macKey = deriver.DeriveMacKey(1, 20);
                System.Security.Cryptography.KeyedHashAlgorithm hmac = QueryEngine.CryptoHelper.CreateKeyedHash("HMACSHA1");
                QueryEngine.CryptoHelper.SetHmacKey(hmac, macKey);
                return hmac.ComputeHash(data);
            }
            catch (System.Exception) {
                throw new CertificateException(222, "The specified password is not correct.");
            }
        }
        /// <summary>
        /// Takes the next distinguished-name token off input: a single "=" or ",", a quoted string
        /// with its quotes, or text up to the next unescaped "," or "="; a backslash skips the
        /// character after it.
        /// </summary>
        private static string ReadDnToken(PemLineBuffer input) {
            PemLineBuffer token = new PemLineBuffer();
            input.Trim();
            // Returns null at end of input, which callers use to detect the end of a name.
            if (input.GetLength() == 0) {
                return null;
            }
            else if (input.CharAt(0) == '=' || input.CharAt(0) == ',') {
                token.CopyFrom(input);
                token.KeepRange(0, 1);
                input.RemoveFirst(1);
                return token.GetText();
            }
            else if (input.CharAt(0) == '"') {
                // Scanning starts after the opening quote; the token ends at the first unescaped
                // closing quote and includes both quotes.
                for (int i = 1; i < input.GetLength(); i++) {
                    if (input.CharAt(i) == '\\') {
                        i++;
                    }
                    else if (input.CharAt(i) == '"') {
                        token.CopyFrom(input);
                        token.KeepRange(0, i + 1);
                        input.RemoveFirst(i + 1);
                        return token.GetText();
                    }
                }
                // An unterminated quote returns null and leaves input unconsumed.
                return null;
            }
            else {
                for (int i = 0; i < input.GetLength(); i++) {
                    if (input.CharAt(i) == '\\') {
                        i++;
                    }
                    else if (input.CharAt(i) == ',' || input.CharAt(i) == '=') {
                        token.CopyFrom(input);
                        token.KeepRange(0, i);
                        input.RemoveFirst(i);
                        return token.GetText();
                    }
                }
                // No delimiter left, so the rest of the input is the token and input is emptied.
                token.CopyFrom(input);
                input.Clear();
                return token.GetText();
            }
        }

        /// <summary>
        /// Rewrites "KEY=value,..." into one form: keys upper-cased and aliased, hex values
        /// decoded, pairs sorted and joined with ","; for example "O=x,CN=y" gives "CN=y,O=x".
        /// </summary>
        public static string NormalizeDistinguishedName(string name) {
            string result = "";
            ExtensionList keys, values;
            PemLineBuffer reader;
            string key, value, separator;
            int i;
            AlgorithmParameters encodedValue;
            int j;
            string previousKey, currentKey, previousValue, currentValue;
            try
            {
                keys = new ExtensionList();
                values = new ExtensionList();
                reader = new PemLineBuffer();
                reader.SetText(name);
                // Each pass reads key, "=", value and then an optional ","; a missing "=" returns
                // the input unchanged.
                while (reader.GetLength() > 0) {
                    key = ReadDnToken(reader);
                    value = ReadDnToken(reader);
                    if (value == null || !value.Equals("=")) {
                        return name;
                    }
                    value = ReadDnToken(reader);
                    // "OID." prefixes are dropped only when a numeric OID follows; numeric OIDs
                    // found in Cache are replaced by their names through GetOidName.
                    if (key.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("OID.", StringComparison.Ordinal)
                            && IsNumericOid(ByteStringHelper.Substring(key, 4))) {
                        key = ByteStringHelper.Substring(key, 4);
                    }
                    if (IsNumericOid(key) && Cache.ContainsKey(key)) {
                        key = GetOidName(key);
                    }
                    keys.Add(key.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
                    values.Add(value);
                    separator = ReadDnToken(reader);
                    // A null separator with nothing left ends the name; a null separator with text
                    // left fails at the check below and ends in the catch, which returns the
                    // input.
                    if (separator == null && reader.GetLength() == 0) {
                        break;
                    }
                    if (!separator.Equals(",")) {
                        return name;
                    }
                }
                // Aliases make equal names compare equal: S becomes ST, EMAIL and EMAILADDRESS
                // become E, TITLE becomes T.
                for (i = 0; i < keys.Count; i++) {
                    if (((String)keys[i]).Equals("S")) {
                        keys.SetAt("ST", i);
                    }
                    if (((String)keys[i]).Equals("EMAIL")) {
                        keys.SetAt("E", i);
                    }
                    if (((String)keys[i]).Equals("EMAILADDRESS")) {
                        keys.SetAt("E", i);
                    }
                    if (((String)keys[i]).Equals("TITLE")) {
                        keys.SetAt("T", i);
                    }
                    // A value starting with "#" is hex-encoded DER; it is decoded and replaced by
                    // its text through DecodeAttributeValue.
                    if (((String)values[i]).StartsWith("#", StringComparison.Ordinal)) {
                        value = ByteStringHelper.Substring((String)values[i], 1);
                        encodedValue = new AlgorithmParameters();
                        encodedValue.SetExplicit(false);
                        encodedValue.Decode(ByteStringHelper.HexDecode(value));
                        value = DecodeAttributeValue(encodedValue);
                        values.SetAt(value, i);
                    }
                }
                // A bubble sort that orders pairs by key and then by value, both ordinal, so RDN
                // order in the input does not matter.
                for (i = 0; i < keys.Count; i++) {
                    for (j = keys.Count - 1; j > i; j--) {
                        previousKey = (string)keys[j - 1];
                        currentKey = (string)keys[j];
                        previousValue = (string)values[j - 1];
                        currentValue = (string)values[j];
                        if (string.Compare(previousKey, currentKey, StringComparison.Ordinal) > 0 ||
                            (string.Compare(previousKey, currentKey, StringComparison.Ordinal) == 0 && string.Compare(previousValue, currentValue, StringComparison.Ordinal) > 0)) {
                            keys.SetAt(currentKey, j - 1);
                            values.SetAt(currentValue, j - 1);
                            keys.SetAt(previousKey, j);
                            values.SetAt(previousValue, j);
                        }
                    }
                }
                // Pairs are joined with "," and no spaces.
                for (i = 0; i < keys.Count; i++) {
                    if (result.Length > 0) {
                        result += ",";
                    }
                    result = result + keys[i] + "=" + values[i];
                }
            }
            catch (System.Exception) {
                // Any failure while parsing or decoding falls back to the original name.
                result = name;
            }
            return result;
        }

        /// <summary>
        /// Returns true when inner appears in outer, first as raw text and then after both are
        /// normalized; because normalizing sorts, for example "CN=a" is found in "O=b, CN=a".
        /// </summary>
        public static bool IsDnContained(string inner, string outer) {
            if (outer.IndexOf(inner, StringComparison.Ordinal) >= 0) {
                return true;
            }
            inner = NormalizeDistinguishedName(inner);
            outer = NormalizeDistinguishedName(outer);
            return outer.IndexOf(inner, StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Accepts only dotted decimal strings with at least one dot and no empty arc: "1.2.840"
        /// passes, while "1", "1..2", "1.2." and "" fail.
        /// </summary>
        public static bool IsNumericOid(string oid) {
            int digits = 0;
            int dots = 0;
            for (int i = 0; i < oid.Length; i++) {
                char c = oid[i];
                if (c >= '0' && c <= '9') {
                    digits++;
                }
                else if (c == '.') {
                    // A dot with no digits before it, as at the start or in "..", rejects the
                    // string.
                    if (digits == 0) {
                        return false;
                    }
                    digits = 0;
                    dots++;
                }
                else {
                    return false;
                }
            }
            return dots > 0 && digits > 0;
        }

        public static string MapOidToAlgorithmName(string oid) {
            if (oid.Equals("1.3.14.3.2.29")) {
                return "sha1RSA";
            }
            else if (oid.Equals("1.2.840.113549.1.1.5")) {
                return "RSA_SHA1RSA";
            }
            else if (oid.Equals("1.2.840.10040.4.3")) {
                return "DATA_STRUCTURE";
            }
            else if (oid.Equals("1.2.840.113549.1.1.4")) {
                return "RSA_MD5";
            }
            else if (oid.Equals("1.2.840.10045.4.1")) {
                return "ECDSA_SHA1";
            }
            else if (oid.Equals("1.2.840.10045.4.3.1")) {
                return "ECDSA_SHA224";
            }
            else if (oid.Equals("1.2.840.10045.4.3.2")) {
                return "ECDSA_SHA256";
            }
            else if (oid.Equals("1.2.840.10045.4.3.3")) {
                return "ECDSA_SHA384";
            }
            else if (oid.Equals("1.2.840.10045.4.3.4")) {
                return "ECDSA_SHA512";
            }
            else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")) {
                return "EdDSA";
            }
            else if (oid.Equals("1.2.840.113549.1.1.10")) {
                return "RSASSA_PSS";
            }
            else {
                // OIDs not listed here are resolved by LookupAlgorithmName.
                return LookupAlgorithmName(oid);
            }
        }
    }
}
