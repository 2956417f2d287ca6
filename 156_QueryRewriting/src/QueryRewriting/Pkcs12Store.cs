namespace QueryRewriting {
    using System;

    /// <summary>
    /// PKCSkey implements the PKCS12 (PFX) key store type.
    /// </summary>
    internal sealed class Pkcs12Store : CertificateStoreBase {
        // The OID from the privateKeyAlgorithm field in PKCS8 key that contains the key data.
        private string keyAlgorithmOid = "";
        // Private key entries parsed from the PKCS12 file
        private ObjectList2 keyEntries = new ObjectList2();
        // Fall back to the first key when no key matches the alias
        public bool FallbackToFirst = false;

        // Default constructor
        protected internal Pkcs12Store() {
        }

        // Special constructor to fall back to the first key
        protected internal Pkcs12Store(bool forced) {
            FallbackToFirst = forced;
        }

        //Assumes one and only one private key per file
        public override byte[] GetEncodedData() {
            // The stored input bytes are returned as they stand, so after Save with a non-file
            // session this holds the newly built bundle rather than what Load received.
            byte[] retVal = hwj;

            return retVal;
        }

        /// <summary>
        /// Uses the input data to populate the private key.
        /// </summary>
        /// <param name="inputType">The format of the key (PKCS12) (DER or PEM).</param>
        /// <param name="data">The key data passed in from the user.</param>
        /// <param name="password">The password used to access the data.</param>
        public override void Load(int inputType, byte[] data, string password) {
            // The password is kept for the whole session because every later decrypt reads it from
            // this field, not from a parameter.
            hwk = password;

            // Set the input data as the key
            hwj = StringHelper2.l(data);

            // Set the sesssion mode
            a = inputType;

            // Convert the data to a byte array.
            byte[] pemContents;
            // Type 2 means the data holds text to be converted first; an empty or null conversion
            // result leaves the store empty without any error.
            if (inputType == 2) {
                pemContents = KeyFormatter.kA(StringHelper2.aH(data));
                if (pemContents == null || pemContents.Length == 0) {
                    return;
                } else {
                    data = pemContents;
                }
            } else if (data.Length == 0) {
                return;
            }

            // ASN data does not start with 0x30 0x82, it must be in PEM format.
            if (!StringHelper2.Uo(data)) {
                // Data that fails the structure check is converted once before parsing, so raw
                // structured input skips this step.
                data = StringHelper2.c(1, data);
            }

            // Parse the PKCS12 data
            try {
                ParsePfx(data);
            } catch (PgpException e) {
                // Code 9999 marks an algorithm refused in FIPS mode and is passed through
                // unchanged; every other parse failure is reported as a wrong password or bad
                // format.
                if (e.D() == 9999)
                    throw e;
                else
                    throw new PgpException(e, "Cannot open certificate store: Invalid format or the specified password is not correct.");
            }
        }

        /// <summary>
        /// This method treats the data as a PFX structure and reads the
        /// <c>SafeContents</c> values it holds.
        /// </summary>
        /// <param name="data">The PKCS#12 data.</param>
        private void ParsePfx(byte[] data) {
            Pkcs7Reader pfxDecoder = new Pkcs7Reader();

            // Attempt to parse the data as a PKCS12(*.pfx) input file
            pfxDecoder.b(data);

            ContentInfoList authSafes = new ContentInfoList();
            // Only an octet-string payload is read; any other payload leaves the list empty, so no
            // certificates or keys get loaded and no error is raised.
            if (pfxDecoder.i.F.H is OctetStringValue) {
                // Parse the authsafe contents
                Asn1Parser authSafeParser = new Asn1Parser(((OctetStringValue)pfxDecoder.i.F.H).Content);
                authSafes.ReadFrom(authSafeParser);
            }

            // Step through the keys and certs in the file looking for key and cert structures
            for (int i = 0; i < authSafes.ContentInfos.Count; i++) {
                ContentInfo contentInfo = authSafes.ContentInfos[i];

                // This is a direct container of SafeBags - each SafeBag is a certificate or a key container
                if (contentInfo.RawContent != null) {
                    // Plain containers are parsed directly and need no password; encrypted ones
                    // are decrypted first with the session password.
                    this.ParseSafeContents(contentInfo.RawContent);
                } // Encrypted container type
                else if (contentInfo.DigestedData != null) {
                    DigestedData keyBundle = contentInfo.DigestedData;
                    // Decrypts the contents of the encrypted field
                    byte[] contents = DecryptWithPasswords(keyBundle.Content.a.b(), keyBundle.Content.A);
                    this.ParseSafeContents(contents);
                }
            }
        }

        /// <summary>
        /// This method examines the raw OCTET STRING data from the SafeBag to determine
        /// whether it contains a private key or a certificate.
        /// </summary>
        /// <param name="data">Raw OCTET STRING data from a PFX SafeBag.</param>
        private void ParseSafeContents(byte[] data) {
            SafeContentsParser safeBags = new SafeContentsParser();
            SafeBagItem safeBag;
            Pkcs9AttributeValue attribute;
            PrivateKeyInfo tmpCertBag;
            CertificateEntry2 newCert;
            PrivateKeyEntry newKey;

            // Parse the keyBag contents
            safeBags.b(data);

            // For each safeBag, get the object identifier/value pair.
            for (int j = 0; j < safeBags.I(); j++) {
                // Get the safebag contents.
                safeBag = (SafeBagItem)safeBags.p(j);

                // Check what type of bag it is
                if (safeBag.W.H is Pkcs9AttributeValue) {
                    attribute = (Pkcs9AttributeValue)safeBag.W.H;

                    // Check if it is an X.509 certificate
                    if (attribute.X.H.Equals("1.2.840.113549.1.9.22.1")) {
                        tmpCertBag = new PrivateKeyInfo();

                        // This data was already encoded as an OCTET STRING
                        tmpCertBag.b(((EncodedValue2)attribute.e.H).Content);

                        // Aggregate certificate values
                        newCert = new CertificateEntry2();
                        // The local key id links a certificate to its key, and ExportCertificates
                        // uses it to report whether a matching key is present.
                        newCert.D = GetAttribute(safeBag.a.K, "1.2.840.113549.1.9.21");
                        newCert.M = GetAttribute(safeBag.a.K, "1.2.840.113549.1.9.20");
                        newCert.hwn = tmpCertBag;
                        hwi.Add(newCert);
                    }
                } // Found a private key payload
                else if (safeBag.W.H is KeyBag) {
                    // Aggregate the key values
                    newKey = new PrivateKeyEntry();
                    newKey.LocalKeyId = GetAttribute(safeBag.a.K, "1.2.840.113549.1.9.21");
                    newKey.FriendlyName = GetAttribute(safeBag.a.K, "1.2.840.113549.1.9.20");
                    newKey.KeyBag = (KeyBag)safeBag.W.H;

                    // Place the key in the key store.
                    keyEntries.Add(newKey);
                } // Found an ENCRYPTED private key payload
                else if (safeBag.W.H is SecretKeyBag) {
                    // Aggregate the key values
                    newKey = new PrivateKeyEntry();
                    newKey.LocalKeyId = GetAttribute(safeBag.a.K, "1.2.840.113549.1.9.21");
                    newKey.FriendlyName = GetAttribute(safeBag.a.K, "1.2.840.113549.1.9.20");
                    newKey.SecretBag = (SecretKeyBag)safeBag.W.H;

                    // Place the key in the key store.
                    keyEntries.Add(newKey);
                }
            }
        }

        /// <summary>
        /// Looks up the value of the attribute in the given set.
        /// </summary>
        /// <param name="attrs">Set of attributes defined for a PKCS#12 file.</param>
        /// <param name="objID">Object identifier in the set of attributes.</param>
        /// <returns>String value matching the identifier given.</returns>
        private string GetAttribute(ObjectList2 attrs, string objID) {
            for (int i = 0; i < attrs.Count; i++) {
                BagAttribute t = (BagAttribute)attrs[i];

                // Check for the attribute inside the attributes
                if (t.A.H.Equals(objID)) {
                    Asn1Object s = t.f.p(0);
                    byte[] content = s.Content;

                    // Process the localKeyID and friendlyName
                    if (objID.Equals("1.2.840.113549.1.9.21") && (s.Tag == 4)) {
                        // The local key id is turned into a string through the helper and
                        // concatenated, so key lookups compare these string forms instead of raw
                        // bytes.
                        return string.Concat(StringHelper2.A(content, 0, content.Length));
                    } else if (objID.Equals("1.2.840.113549.1.9.20") && (s.Tag == 30)) {
                        // BMP encoding will have a stray 0x00 at the end
                        string bmpString = StringHelper2.GA(content, "UTF-16BE");

                        // Strip the stray 0x00 characters
                        while (bmpString.Length > 0 &&
                               bmpString[bmpString.Length - 1] == '\u0000') {
                            bmpString = StringHelper2.Cg(bmpString, 0, bmpString.Length - 1);
                        }

                        return bmpString;
                    }
                }
            }
            // An attribute that is missing or has an unexpected tag gives an empty string, never
            // null.
            return "";
        }

        public override string GetCertificateData(string password, byte[] rootCert) {
            CertificateEntry2 cert = null;

            for (int i = 0; i < hwi.Count; i++) {
                CertificateEntry2 c = (CertificateEntry2)hwi[i];
                // The last match wins: every certificate is checked and each match overwrites the
                // previous one. "*" matches all, so the last certificate is chosen.
                if (password.Equals("*"))
                    cert = c;
                else if (KeyFormatter.NormalizeDistinguishedName(CertificateStoreBase.F(c.hwn)).IndexOf(KeyFormatter.NormalizeDistinguishedName(password), StringComparison.Ordinal) > -1)
                    cert = c;

                // A byte-for-byte match with rootCert counts as well as a subject match; when
                // nothing matches, cert stays null and null is returned.
                if (StringHelper2.GG(rootCert, I(c.hwn)))
                    cert = c;
            }

            return cert == null ? null : CertificateStoreBase.J(cert.hwn);
        }

        /// <summary>
        /// This method accesses the raw keyBag data and return the unencrypted contents.
        /// </summary>
        /// <param name="data">The PKCS#12 data.</param>
        /// <param name="PBEData">Values used to create the encryption key/cipher.</param>
        /// <returns>An unencrypted data blob.</returns>
        private byte[] DecryptWithPasswords(byte[] data, AlgorithmIdentifier PBEData) {
            byte[] returnValue = null;
            Exception mainE = null;

            // Decrypt the data first using the given password
            try {
                returnValue = DecryptData(data, PBEData);

            } catch (Exception e) {
                mainE = e;
                // Only an empty password, given as "" or "\0", gets a second try; with any other
                // password the first failure is rethrown.
                if (!hwk.Equals("") && !hwk.Equals("\0")) { throw e; }
            }

            // If the password is not explicitly set, then try the other empty form too.
            // Two password strings get checked: an empty string "" and a string with a
            // null character "\0".
            if ((hwk.Equals("") || hwk.Equals("\0")) && (returnValue == null || !Asn1Validator.jM(returnValue))) {
                string oldpw = hwk;
                try {
                    // The field is swapped for a moment because DecryptData reads the password
                    // from it; the finally block puts the old value back even when an exception is
                    // thrown.
                    hwk = hwk.Equals("") ? "\0" : "";
                    byte[] newAuthSafes = DecryptData(data, PBEData);

                    if (Asn1Validator.jM(newAuthSafes))
                        returnValue = newAuthSafes;
                } catch (Exception e) {
                    // When both attempts fail, the first error is reported because it came from
                    // the password that was actually given.
                    if (mainE == null)
                        mainE = e;
                    if (mainE is PgpException)
                        throw (PgpException)mainE;
                    throw new PgpException(mainE);
                } finally {
                    hwk = oldpw;
                }
            }

            // This can still be null or fail the check if both attempts gave data that did not
            // validate without throwing.
            return returnValue;
        }

        /// <summary>
        /// This method takes the encrypted data and returns the data in unencrypted form.
        /// </summary>
        /// <param name="encrData">Data that is encrypted.</param>
        /// <param name="PBEData">Crypto settings used to create the decryption key.</param>
        /// <returns>The unencrypted version of the input data.</returns>
        private byte[] DecryptData(byte[] encrData, AlgorithmIdentifier PBEData) {
            string pdpOID = PBEData.AlgorithmOid;
            byte[] retVal;

            if (pdpOID.Equals("1.2.840.113549.1.5.13")) {
                PbeKeyInfo pbeParams = (PbeKeyInfo)PBEData.ParameterObject;

                byte[] iv = pbeParams.Derivation.Y;
                int iter = pbeParams.Derivation.I;
                string hash = pbeParams.Derivation.b.AlgorithmOid;
                string encryption = pbeParams.Scheme.AlgorithmOid;
                Asn1Validator salt = new Asn1Validator(pbeParams.Scheme.Parameters);

                byte[] salta = salt.Z();
                // Under PBES2 only HMAC-SHA256 is accepted as the key-derivation hash, and the
                // ciphers are limited to AES-256, AES-128 and 3DES in CBC mode.
                if (hash.Equals("1.2.840.113549.2.9")) {
                    hash = "hmacsha256";
                } else {
                    throw new PgpException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + hash);
                }
                if (encryption.Equals("2.16.840.1.101.3.4.1.42")) {
                    encryption = "AES-256-CBC";
                } else if (encryption.Equals("2.16.840.1.101.3.4.1.2")) {
                    encryption = "AES-128-CBC";
                } else if (encryption.Equals("1.2.840.113549.3.7")) { //3des
                    encryption = "DES-EDE3-CBC";
                } else {
                    throw new PgpException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + encryption);
                }


                retVal = KeyFormatter.DecryptEncryptedData(encrData, hwk, encryption, iv, false, hash, iter, salta);
            } else {
                //check for PBES1 algorithms in Fips mode
                if (CryptoSettings.evv)
                    throw new PgpException(9999, "PBES1 algorithm " + pdpOID + " is not supported in FIPS mode.");

                // Algorithm checking result
                int keySize = 0;

                // The PBES1 key sizes are in bits and are split into bytes below, so 40 gives 5
                // and 192 gives 24. An unknown OID keeps 0 and ends at the cipher check further
                // down.
                if (pdpOID.Equals("1.2.840.113549.1.12.1.1")) {
                    keySize = 128;
                } else if (pdpOID.Equals("1.2.840.113549.1.12.1.2")) {
                    keySize = 40; // actually 40-bits
                } else if (pdpOID.Equals("1.2.840.113549.1.12.1.3")) {
                    keySize = 192; // actually 112 bits (2 key 3 des)
                } else if (pdpOID.Equals("1.2.840.113549.1.12.1.4")) {
                    keySize = 128; // actually 128-bits
                } else if (pdpOID.Equals("1.2.840.113549.1.12.1.5")) {
                    keySize = 128; // actually 128-bit
                } else if (pdpOID.Equals("1.2.840.113549.1.12.1.6")) {
                    keySize = 40; // actually 40-bit
                }

                // Get the PBE parameters
                EncodedBlob pbePara = (EncodedBlob)PBEData.ParameterObject;

                PbeKeyDerivation pbeKGen = new PbeKeyDerivation();
                pbeKGen.A(pbePara.Data);
                pbeKGen.D("SHA1");
                pbeKGen.I(hwk);

                try {
                    byte[] key = pbeKGen.D(pbePara.Count, keySize / 8);
                    // An 8-byte IV is always derived, including for rc4, where the cipher setup
                    // receives it anyway.
                    byte[] iv = pbeKGen.I(pbePara.Count, 8); // Size of the IV is always 64 bits

                    // Setup the cipher used for this data
                    CryptoEngine diagnostics = new CryptoEngine();
                    string cipher = "";

                    // Translate the keysize and cipher type to what the cipher engine requires.
                    if (pdpOID.Equals("1.2.840.113549.1.12.1.1") ||
                        pdpOID.Equals("1.2.840.113549.1.12.1.2")) {
                        cipher = "rc4";
                    } else if (pdpOID.Equals("1.2.840.113549.1.12.1.3") ||
                               pdpOID.Equals("1.2.840.113549.1.12.1.4")) {
                        cipher = "tripledes";
                    } else if (pdpOID.Equals("1.2.840.113549.1.12.1.5") ||
                               pdpOID.Equals("1.2.840.113549.1.12.1.6")) {
                        cipher = "rc2";
                    } else {
                        // An unknown PBES1 algorithm returns the fixed value from CryptoSettings
                        // instead of throwing.
                        return CryptoSettings.a;
                    }
                    // Decipher the given data. Unlike X.509, PKCS#12 files
                    // implicitly use Cipher Block Chaining (CBC) for encryption
                    // and PKCS#5 padding.
                    diagnostics.InitSymmetric(cipher, key, iv, true,
                        System.Security.Cryptography.CipherMode.CBC,
                        System.Security.Cryptography.PaddingMode.PKCS7);

                    retVal = diagnostics.DecryptAead(encrData, 0, encrData.Length, true);
                } catch (Exception e) {
                    if (e is PgpException && ((PgpException)e).D() == 9999)
                        throw (PgpException)e;

                    // Any other failure while deriving or decrypting, such as bad padding, is
                    // reported as a wrong password.
                    throw new PgpException(e, 271, "Cannot open certificate store: The specified password is not correct.");
                }
            }
            return retVal;
        }

        public override void RemoveEntry(string jcaAlias) {
            throw new PgpException(702, "Not implemented.");
        }

        /// <summary>
        /// Finds a key based on its local key id.
        /// </summary>
        /// <param name="jcaAlias">The local key id identifying the private Key.</param>
        /// <returns>Ref to a cert and private key.</returns>
        private PrivateKeyEntry FindKeyEntry(string jcaAlias) {
            int i;

            // Find a key that possesses the alias
            for (i = 0; i < keyEntries.Count; i++) {
                PrivateKeyEntry t = (PrivateKeyEntry)keyEntries[i];

                if (t.LocalKeyId.Equals(jcaAlias)) {
                    return t;
                }
            }

            // Unmatched alias
            if (FallbackToFirst && keyEntries.Count > 0) {
                // return first
                return (PrivateKeyEntry)keyEntries[0];
            } else {
                return null;
            }
        }

#region Looking up values from a given alias
        public override string GetPrivateKeyPem(string jcaAlias) {
            PrivateKeyEntry retVal = FindKeyEntry(jcaAlias);
            if (retVal == null) { throw new PgpException(289, "Unable to parse private key"); }

            string exportVal;
            try {
                byte[] encrData = RepackagePrivateKey(retVal.KeyBag.A());
                // This reads the OID that RepackagePrivateKey has just stored in the field, so the
                // two calls must stay in this order.
                if (this.keyAlgorithmOid.Equals("1.2.840.113549.1.1.1") ||
                    this.keyAlgorithmOid.Equals("1.2.840.10040.4.1") ||
                    this.keyAlgorithmOid.Equals("1.2.840.10045.2.1") ||
                    this.keyAlgorithmOid.Equals("1.3.101.112") ||
                    this.keyAlgorithmOid.Equals("1.3.101.113")) {
                    exportVal = StringHelper2.Uz(StringHelper2.l(encrData, "PRIVATE KEY"));
                } else
                    exportVal = "";
            } catch (Exception) {
                throw new PgpException(289, "Unable to parse private key");
            }

            return exportVal;
        }

        /// <summary>
        /// Parses an encrypted or unencrypted private key.
        /// </summary>
        /// <param name="diagnostic">The private key data.</param>
        private byte[] RepackagePrivateKey(byte[] diagnostic) {
            byte[] retVal = null;

            // Descryps constructed octet strings
            if (diagnostic != null)
                retVal = DecryptConstructed(diagnostic);

            // All key types are wrapped in a PKCS8 key.
            PrivateKeyInfoReader privKeyDecoder = new PrivateKeyInfoReader();
            privKeyDecoder.b(retVal);

            // This record cannot be null if we have recoverable data
            this.keyAlgorithmOid = privKeyDecoder.a.U.H;
            if (this.keyAlgorithmOid.Equals("1.2.840.113549.1.1.1"))
            {
                // Repackage encoded value in a privateKeyInfo format
                byte[] diagnostic2 = StringHelper2.l(privKeyDecoder.A.Content);

                // Rebuild the private key
                privKeyDecoder = new PrivateKeyInfoReader();
                // RSA and DSA keys are rebuilt with version 0; the Edwards-curve branch sets
                // version 1 so the public key can be included.
                privKeyDecoder.U.i = 0;
                privKeyDecoder.a.U.H = this.keyAlgorithmOid;
                privKeyDecoder.A.Content = diagnostic2;

                retVal = StringHelper2.l(privKeyDecoder.A());
            } else if (this.keyAlgorithmOid.Equals("1.2.840.10040.4.1")) {
                // Repackage encoded value in a privateKeyInfo format
                byte[] diagnostic3 = StringHelper2.l(privKeyDecoder.A.Content);

                PrivateKeyInfoReader privKeyDecoderX = new PrivateKeyInfoReader();
                // Rebuild the private key
                privKeyDecoderX.U.i = 0;
                privKeyDecoderX.a = privKeyDecoder.a;
                privKeyDecoderX.A.Content = diagnostic3;

                retVal = StringHelper2.l(privKeyDecoderX.A());
            } else if (this.keyAlgorithmOid.Equals("1.2.840.10045.2.1")) {
                // Repackage encoded value in a privateKeyInfo format
                byte[] diagnostic4 = StringHelper2.l(privKeyDecoder.A.Content);

                PrivateKeyInfoReader privKeyDecoderX = new PrivateKeyInfoReader();
                // Rebuild the private key
                privKeyDecoderX.U.i = 0;
                privKeyDecoderX.a = privKeyDecoder.a;
                privKeyDecoderX.A.Content = diagnostic4;

                retVal = StringHelper2.l(privKeyDecoderX.A());
            } else if (this.keyAlgorithmOid.Equals("1.3.101.112") || this.keyAlgorithmOid.Equals("1.3.101.113")) {
                // Repackage encoded value in a privateKeyInfo format
                byte[] diagnostic5 = StringHelper2.l(privKeyDecoder.A.Content);

                PrivateKeyInfoReader privKeyDecoderX = new PrivateKeyInfoReader();
                // Rebuild the private key
                privKeyDecoderX.U.i = 1;
                privKeyDecoderX.a = privKeyDecoder.a;
                privKeyDecoderX.A.Content = diagnostic5;

                // When the key has no public key, it is computed from the private key and encoded
                // with tag 129.
                if (privKeyDecoder.t == null || privKeyDecoder.t.Length == 0) {
                    EcKey prvkeyinfo = new EcKey();
                    prvkeyinfo.A(privKeyDecoder.a.U.H);
                    Asn1Validator s = new Asn1Validator(diagnostic5);
                    prvkeyinfo.j = s.Z();
                    prvkeyinfo.S();
                    Asn1Validator k = new Asn1Validator();
                    // The implicit BIT STRING content starts with the unused-bits byte.
                    byte[] publicBits = new byte[prvkeyinfo.Q.Length + 1];
                    Array.Copy(prvkeyinfo.Q, 0, publicBits, 1, prvkeyinfo.Q.Length);
                    k.l(publicBits, 129);
                    privKeyDecoder.t = k.qO();
                }
                privKeyDecoderX.t = privKeyDecoder.t;
                retVal = StringHelper2.l(privKeyDecoderX.A());
            } else {
                // Any other algorithm gives null, and GetPrivateKeyPem then returns an empty
                // string because the OID check fails.
                retVal = null;
            }

            return retVal;
        }

        // Parses constructed octet strings
        private byte[] DecryptConstructed(byte[] value) {
            // Parse the ASN.1 constructed data
            SignedPayload privKey = new SignedPayload();
            privKey.Read(new Asn1Parser(value));

            byte[] remainder = DecryptWithPasswords(privKey.Data, privKey.Header);
            return remainder;
        }

        public override bool HasEntry(string jcaAlias) {
            bool retVal = !(FindKeyEntry(jcaAlias) == null);
            return retVal;
        }

        public override string GetFriendlyName(string jcaAlias) {
            PrivateKeyEntry retVal = FindKeyEntry(jcaAlias);
            string exportVal = (retVal == null) ? "" : retVal.FriendlyName;
            return exportVal;
        }
#endregion

        public override int GetKeyAlgorithmIndex() {
            if (keyEntries.Count > 0) {
                KeyBag diag = ((PrivateKeyEntry) keyEntries[0]).KeyBag;
                // Only the first key is examined; a SecretKeyBag entry is used as it is.
                PrivateKeyInfoReader privKeyDecoder = ((PrivateKeyEntry) keyEntries[0]).SecretBag;
                if (diag != null) {
                    byte[] encData = this.DecryptConstructed(diag.A());

                    privKeyDecoder = new PrivateKeyInfoReader();
                    privKeyDecoder.b(encData);
                }

                this.keyAlgorithmOid = privKeyDecoder.a.U.H;
                if (this.keyAlgorithmOid.Equals("1.2.840.113549.1.1.1"))
                {
                    return 1;
                }
                if (this.keyAlgorithmOid.Equals("1.2.840.10040.4.1"))
                {
                    return 2;
                }
                if (this.keyAlgorithmOid.Equals("1.2.840.10045.2.1"))
                {
                    return 3;
                }
                if (this.keyAlgorithmOid.Equals("1.3.101.112") || this.keyAlgorithmOid.Equals("1.3.101.113")) {
                    return 4;
                }
            }

            // -1 means there are no keys or the algorithm is not recognised; 1 to 4 stand for RSA,
            // DSA, EC and Edwards curves.
            return -1;
        }


        public override AsymmetricKeyHandle GetAsymmetricKey(string jcaAlias) {
            PrivateKeyEntry retVal = FindKeyEntry(jcaAlias);
            if (retVal == null) { throw new PgpException(289, "Unable to parse private key"); }

            try {
                byte[] remainder = null;
                PrivateKeyInfoReader privKeyDecoder = null;

                if (retVal.KeyBag != null) {
                    // Descrypt constructed octet strings
                    remainder = DecryptConstructed(retVal.KeyBag.A());
                } else if (retVal.SecretBag != null) {
                    // A secret bag is used as the decoder directly; its encoding is kept for the
                    // EC and Edwards branches below.
                    privKeyDecoder = retVal.SecretBag;
                    remainder = StringHelper2.l(retVal.SecretBag.A());
                }

                if (privKeyDecoder == null) {
                    privKeyDecoder = new PrivateKeyInfoReader();
                    privKeyDecoder.b(remainder);
                }

                this.keyAlgorithmOid = privKeyDecoder.a.U.H;
                if (this.keyAlgorithmOid.Equals("1.2.840.113549.1.1.1")) {
                    // Repackage encoded value in a privateKeyInfo format
                    RsaPrivateKeyStructure dataModelRSA = new RsaPrivateKeyStructure();
                    dataModelRSA.b(privKeyDecoder.A.Content);

                    BigNumber n = new BigNumber(1, dataModelRSA.b.Content);
                    BigNumber e = new BigNumber(1, dataModelRSA.X.Content);
                    BigNumber d = new BigNumber(1, dataModelRSA.u.Content);
                    BigNumber p = new BigNumber(1, dataModelRSA.A.Content);
                    BigNumber q = new BigNumber(1, dataModelRSA.t.Content);
                    BigNumber dp = new BigNumber(1, dataModelRSA.C.Content);
                    BigNumber dq = new BigNumber(1, dataModelRSA.f.Content);
                    BigNumber qInv = new BigNumber(1, dataModelRSA.v.Content);

                    KeyParamsBase spec = new RsaPrivateKeyParams(n, e, d, p, q, dp, dq, qInv);
                    AsymmetricKeyFactory kf = KeyFormatter.jH("RSA");
                    return kf.dPe(spec);
                } else if (this.keyAlgorithmOid.Equals("1.2.840.10040.4.1")) {
                    // Repackage encoded value in a privateKeyInfo format
                    DsaKeyStructure dataModelDSA = new DsaKeyStructure();
                    dataModelDSA.b(privKeyDecoder.a.D.A());
                    DsaPublicKeyStructure integerDecoder = new DsaPublicKeyStructure();
                    integerDecoder.b(privKeyDecoder.A.Content);
                    BigNumber x = new BigNumber(1, integerDecoder.Content);
                    BigNumber p = new BigNumber(1, dataModelDSA.A.Content);
                    BigNumber q = new BigNumber(1, dataModelDSA.L.Content);
                    BigNumber g = new BigNumber(1, dataModelDSA.j.Content);

                    KeyParamsBase spec = new DsaPrivateKeyParams(x, p, q, g);
                    AsymmetricKeyFactory kf = KeyFormatter.jH("DSA");

                    return kf.dPe(spec);
                } else if (this.keyAlgorithmOid.Equals("1.2.840.10045.2.1")) {
                    AsymmetricKey spec = new AsymmetricKey();
                    KeyFormatter.CU(spec, 3, remainder);
                    return KeyFormatter.BuildKeyObject(spec, hwh).V();
                } else if (this.keyAlgorithmOid.Equals("1.3.101.112") || this.keyAlgorithmOid.Equals("1.3.101.113")) {
                    AsymmetricKey spec = new AsymmetricKey();
                    KeyFormatter.CU(spec, 4, remainder);
                    return KeyFormatter.BuildKeyObject(spec, hwh).V();
                } else if (this.keyAlgorithmOid.Equals("1.3.101.110") || this.keyAlgorithmOid.Equals("1.3.101.111")) {
                    AsymmetricKey spec = new AsymmetricKey();
                    KeyFormatter.CU(spec, 4, remainder);
                    return KeyFormatter.BuildKeyObject(spec, hwh).V();
                } else {
                    return null;
                }
            } catch (Exception) {
                throw new PgpException(289, "Unable to parse private key");
            }
        }

        public override void ExportCertificates(CertificateManager keyData) {
            for (int i = 0; i < hwi.Count; i++) {
                PrivateKeyInfo certData = ((CertificateEntry2) hwi[i]).hwn;

                keyData.WriteCertificateDetail(StringHelper2.l(I(certData), "CERTIFICATE"),
                    CertificateStoreBase.F(certData),
                    base.Y(certData),
                    O(certData),
                    HasEntry(((CertificateEntry2) hwi[i]).D));
            }
        }

        #region Retrieving certificates from the key store
        public override CertificateHandle FindCertificate(string rootDN, byte[] rootCert) {
            CertificateEntry2 cert = null;

            // The chain is ordered by issuer first, because the last match wins and the resulting
            // order decides which certificate is returned.
            KeyFormatter.OrderChainByIssuer(hwi);

            for (int i = 0; i < hwi.Count; i++) {
                CertificateEntry2 c = (CertificateEntry2) hwi[i];
                if (rootDN.Equals("*"))
                    cert = c;
                else if (KeyFormatter.NormalizeDistinguishedName(CertificateStoreBase.F(c.hwn)).IndexOf(KeyFormatter.NormalizeDistinguishedName(rootDN), StringComparison.Ordinal) > -1)
                    cert = c;

                if (StringHelper2.GG(rootCert, I(c.hwn)))
                    cert = c;
            }

            return cert == null ? null : Z(cert.hwn);
        }
#endregion
#region Create Private Key
        public override void Save(string subjDN, int keyType, int keySize, int validity, Certificate sigAlg, EncryptionAlgorithm keyUsageExtension, ObjectList2 extKeyUsageData, string subjAltName, int pathLen, string issuer, string serialNumber, string crl, string policyOID) {
            try {
                byte[] cert = KeyFormatter.BuildPrivateKeyBytes(subjDN, keyType, this.hwk, keySize, validity,
                    sigAlg, keyUsageExtension, extKeyUsageData,
                    pathLen, issuer, serialNumber, crl, policyOID);

                // In file mode (session type 2) the stored input is treated as a path and the new
                // bundle is written there; otherwise the bundle replaces the stored data.
                if (a == 2) {
                    CertificateFileWriter f = new CertificateFileWriter(StringHelper2.aH(hwj));
                    f.dPz(cert);
                    f.djr();
                } else {
                    hwj = StringHelper2.l(cert);
                }
            } catch (Exception e) {
                throw new PgpException(291, PgpException.D(e));
            }
        }
#endregion
    }
}
