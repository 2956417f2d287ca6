/*
 * Parses private and public keys from OpenSSH, PEM/PKCS#1 and PKCS#8 encodings into a
 * KeyContainer, and writes a loaded CertificateEntry out in many export formats. Import first
 * settles an algorithm code in key.f (1 for the RSA fields, 2 for DSA, 3 for the elliptic-curve
 * container, 4 for the Edwards-type container), taken from the PEM label or from the algorithm
 * OID. The Read methods then walk the DER tree by child index for that code, so key.f must be set
 * before they are called. ExportKey dispatches on a format name and, for PEM, recurses once into a
 * concrete format; failures surface as EdiException with codes 271, 280, 288 or 292.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;

namespace Archiving
{
    internal sealed partial class KeyDecoder
    {
        /// <summary>
        /// Reads the openssh-key-v1 layout in order: magic, cipher name, KDF name, KDF options, key
        /// count, public-key blob, then the private section. For bcrypt that section is decrypted
        /// and put back into the same reader, which then keeps parsing. Only one key is parsed. An
        /// EdiException passes through with its own code; any other failure is rewrapped with code
        /// 271.
        /// </summary>
        public static void DecodeOpenSshKey(KeyContainer key, byte[] data, string passwd)
        {
            try
            {
                byte[] salt = new byte[0];
                // Defaults to 32 bytes for any cipher not starting with aes128 or aes192; for
                // example "aes192-ctr" gives 24. The size must be fixed before J is called,
                // because key2 and iv are later handed to the AES wrapper as its key and IV.
                byte[] key2 = new byte[32];
                byte[] iv = new byte[16];
                int rounds = 0;
                TerminalModeSet buffer = new TerminalModeSet(data);
                string MAGIC = buffer.s();
                if (!ByteConverter.av(MAGIC, "openssh-key-v1"))
                {
                    throw new EdiException("Error decoding MAGIC.");
                }
                // Lower-cased with the invariant culture so that "AES256-CTR" and "aes256-ctr"
                // pass the same ordinal prefix tests here and in the bcrypt branch.
                string cipher = buffer.bf().ToLower(CultureInfo.InvariantCulture);
                if (cipher.StartsWith("aes128", StringComparison.Ordinal))
                {
                    key2 = new byte[16];
                }
                else if (cipher.StartsWith("aes192", StringComparison.Ordinal))
                {
                    key2 = new byte[24];
                }
                // With KDF "none" the options string is empty and is skipped as one field.
                // Otherwise its length prefix, the salt and the round count are read in that
                // order, so salt and rounds keep their empty and 0 values only for "none".
                string kdf = buffer.bf();
                if (ByteConverter.av(kdf, "none"))
                {
                    buffer.bf();
                }
                else
                {
                    buffer.O();
                    salt = buffer.bb();
                    rounds = buffer.O();
                }
                // By the format these are the key count and the length prefix of the public blob.
                // Neither is kept, which is why only one key is ever read.
                buffer.O();
                buffer.O();
                // J is called for every KDF, including "none" with an empty salt and 0 rounds; the
                // key2 and iv it is given are used only in the bcrypt branch below.
                J(passwd, kdf, salt, rounds, key2, iv);
                // The public blob's fields are read per key type only to move past them, since the
                // private section repeats them; an unrecognized type name moves past nothing more.
                string keyType = buffer.bf();
                if (ByteConverter.av(keyType, "ssh-rsa"))
                {
                    buffer.bb();
                    buffer.bb();
                }
                else if (ByteConverter.av(keyType, "ssh-dss"))
                {
                    buffer.bb();
                    buffer.bb();
                    buffer.bb();
                    buffer.bb();
                }
                else if (keyType.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
                {
                    buffer.bf();
                    buffer.bb();
                }
                else if (ByteConverter.av(keyType, "ssh-ed25519") || ByteConverter.av(keyType, "ssh-ed448"))
                {
                    buffer.bb();
                }
                // encSize is the private-section length. For a KDF other than bcrypt the section
                // is plaintext and is parsed straight from the current position.
                int encSize = buffer.O();
                if (ByteConverter.av(kdf, "bcrypt"))
                {
                    IntegerConverter aes = new IntegerConverter();
                    CipherMode cipherMode;
                    // The cipher must start with "aes" and contain "-cbc" or "-ctr" after its
                    // first character; any other name is rejected before decryption starts.
                    if (!cipher.StartsWith("aes", StringComparison.Ordinal))
                    {
                        throw new EdiException("Unsupported cipher name: " + cipher);
                    }
                    if (cipher.IndexOf("-cbc", StringComparison.Ordinal) > 0)
                    {
                        cipherMode = CipherMode.CBC;
                    }
                    else if (cipher.IndexOf("-ctr", StringComparison.Ordinal) > 0)
                    {
                        // The ctr case is passed as CipherMode value 6, which has no named member
                        // in System.Security.Cryptography.CipherMode.
                        cipherMode = (CipherMode)6;
                    }
                    else
                    {
                        throw new EdiException("Unsupported cipher name: " + cipher);
                    }
                    // PaddingMode.None is used because the private section already ends in its own
                    // padding bytes, which the reads below never reach.
                    aes.e("aes", key2, iv, true, cipherMode, PaddingMode.None);
                    // Exactly encSize bytes are taken from the reader for decryption. ddg runs
                    // before decbuf is handed to buffer, and the reads that follow expect buffer
                    // to yield the plaintext.
                    byte[] decbuf = aes.n(buffer.TG(encSize), 0, encSize, true);
                    buffer.ddg();
                    buffer.n(decbuf, 0, decbuf.Length);
                }
                // The format's two check integers are read and discarded before the key type.
                buffer.O();
                buffer.O();
                string type = buffer.bf();
                if (ByteConverter.av(type, "ssh-rsa"))
                {
                    // OpenSSH stores RSA as n, e, d, iqmp, p, q, which is why InverseQ is read
                    // before P and Q; DP and DQ are not in this layout and are left unset.
                    key.f = 1;
                    key.fnw.Modulus = buffer.bb();
                    key.fnw.Exponent = buffer.bb();
                    key.fnw.D = buffer.bb();
                    key.fnw.InverseQ = buffer.bb();
                    key.fnw.P = buffer.bb();
                    key.fnw.Q = buffer.bb();
                }
                else if (ByteConverter.av(type, "ssh-dss"))
                {
                    // DSA fields come in the order p, q, g, y, x.
                    key.f = 2;
                    key.fnx.P = buffer.bb();
                    key.fnx.Q = buffer.bb();
                    key.fnx.G = buffer.bb();
                    key.fnx.Y = buffer.bb();
                    key.fnx.X = buffer.bb();
                }
                else if (type.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
                {
                    // ECDSA holds the curve name, the public point and the private scalar, in that
                    // order. The curve is set first because EccParameters.U is given key.C.zY()
                    // along with the scalar bytes.
                    key.f = 3;
                    key.C.fcy = CurveRegistry.A(buffer.bf());
                    key.C.s(buffer.bb());
                    key.C.W = EccParameters.U(buffer.bb(), key.C.zY());
                }
                else if (ByteConverter.av(type, "ssh-ed25519"))
                {
                    // Ed25519 holds the public key, a string carrying the private seed followed by
                    // the public key, and the comment. k is sized at half of QxQy, so a 64-byte
                    // field gives 32, before Tab.H is called with offsets 0 and that length.
                    byte[] P = buffer.bb();
                    byte[] QxQy = buffer.bb();
                    string KeyComment = buffer.bf();
                    byte[] k = new byte[QxQy.Length / 2];
                    Tab.H(QxQy, 0, k, 0, k.Length);
                    key.f = 4;
                    // Ed25519 and Ed448 share container code 4 and are told apart only by fcy: 3
                    // here, 4 in the Ed448 branch.
                    key.fny.fcy = 3;
                    key.fny.k = k;
                    key.fny.h = P;
                    // Stored under "comment", the same key that the OpenSSH private-key branch of
                    // ExportKey reads back.
                    CollectionUtil.D(key.k, "comment", KeyComment);
                }
                else if (ByteConverter.av(type, "ssh-ed448"))
                {
                    // Same layout as Ed25519; k again takes half the length of the combined field.
                    byte[] P = buffer.bb();
                    byte[] QxQy = buffer.bb();
                    string KeyComment = buffer.bf();
                    byte[] k = new byte[QxQy.Length / 2];
                    Tab.H(QxQy, 0, k, 0, k.Length);
                    key.f = 4;
                    key.fny.fcy = 4;
                    key.fny.k = k;
                    key.fny.h = P;
                    CollectionUtil.D(key.k, "comment", KeyComment);
                }
            }
            catch (EdiException ex)
            {
                // Comes before the general catch so that an EdiException keeps its own code rather
                // than being rewrapped with 271.
                throw ex;
            }
            catch (CryptographicException ex)
            {
                // The message text comes from EdiException.j, and the code is 271, the same as in
                // the general catch below.
                throw new EdiException(271, "Failed to decode OpenSSH private key: " + EdiException.j(ex));
            }
            catch (Exception ex2)
            {
                throw new EdiException(271, "Failed to decode OpenSSH private key: " + EdiException.j(ex2));
            }
        }

        /// <summary>
        /// The label tests run in order, and the bare "PUBLIC KEY" test must come last because the
        /// RSA, DSA and EC labels also contain that text. For example, "BEGIN RSA PUBLIC KEY"
        /// matches the first test, gets code 1 and never reaches the OID lookup. Input that
        /// contains none of these texts fails with 271.
        /// </summary>
        public static void DecodePublicKey(KeyContainer key, string data)
        {
            byte[] blob = null;
            bool keyIsPkcs8 = false;
            if (data.Contains("RSA PUBLIC"))
            {
                blob = ByteConverter.aS(ByteConverter.sP(data), "RSA PUBLIC KEY");
                key.f = 1;
            }
            else if (data.Contains("DSA PUBLIC"))
            {
                blob = ByteConverter.aS(ByteConverter.sP(data), "DSA PUBLIC KEY");
                key.f = 2;
            }
            else if (data.Contains("EC PUBLIC"))
            {
                blob = ByteConverter.aS(ByteConverter.sP(data), "EC PUBLIC KEY");
                key.f = 3;
            }
            else if (data.Contains("PUBLIC KEY"))
            {
                keyIsPkcs8 = true;
                blob = ByteConverter.aS(ByteConverter.sP(data), "PUBLIC KEY");
                // Each OID maps to the code whose branch in ReadPkcs8PublicKey checks that same
                // OID. The four 1.3.101 OIDs all map to 4, so which curve it is gets settled later
                // from the algorithm identifier.
                string oid = cU(blob);
                if (oid.Equals("1.2.840.113549.1.1.1"))
                {
                    key.f = 1;
                }
                else if (oid.Equals("1.2.840.10040.4.1"))
                {
                    key.f = 2;
                }
                else if (oid.Equals("1.2.840.10045.2.1"))
                {
                    key.f = 3;
                }
                else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111"))
                {
                    key.f = 4;
                }
                else
                {
                    string msg = "Unknown algorithm OID: " + oid;
                    throw new EdiException(271, msg);
                }
            }
            else
            {
                throw new EdiException(271, "Unknown key format.");
            }
            // keyIsPkcs8 tells the reader whether the blob is wrapped in an algorithm identifier,
            // which moves every field one level deeper.
            ReadPkcs8PublicKey(key, blob, keyIsPkcs8);
        }

        /// <summary>
        /// Every exception raised inside, including the EdiException for an unknown type, is
        /// reduced to text and rethrown after the block with code 280.
        /// </summary>
        private static void ReadPkcs8PublicKey(KeyContainer key, byte[] blob, bool keyIsPkcs8)
        {
            string err = "";
            try
            {
                BerEncoder reader = new BerEncoder(blob);
                // Each newly built reader gets dWd before its children are indexed; the nested
                // readers below repeat this step.
                reader.dWd();
                if (key.f == 1)
                {
                    if (keyIsPkcs8)
                    {
                        if (!"1.2.840.113549.1.1.1".Equals(cU(blob)))
                        {
                            throw new Exception("Invalid PKCS8 RSA key data.");
                        }
                        // In the SubjectPublicKeyInfo form, child 1 is the bit string that holds
                        // the inner sequence of modulus and exponent. A second reader is therefore
                        // built from child 1's ddQ.
                        reader = new BerEncoder(reader.dhl(1).ddQ());
                        reader.dWd();
                        key.fnw.Modulus = reader.dhl(0).ddN();
                        key.fnw.Exponent = reader.dhl(1).ddN();
                    }
                    else
                    {
                        // The bare PKCS#1 form holds the modulus and exponent directly at children
                        // 0 and 1.
                        key.fnw.Modulus = reader.dhl(0).ddN();
                        key.fnw.Exponent = reader.dhl(1).ddN();
                    }
                }
                else if (key.f == 2)
                {
                    if (keyIsPkcs8)
                    {
                        if (!"1.2.840.10040.4.1".Equals(cU(blob)))
                        {
                            throw new Exception("Invalid PKCS8 DSA key data");
                        }
                        // In the wrapped DSA form, p, q and g sit in the parameters (child 1) of
                        // the algorithm identifier at child 0, and y is the sole integer inside
                        // the bit string at child 1.
                        key.fnx.P = reader.dhl(0).dhl(1).dhl(0).ddN();
                        key.fnx.Q = reader.dhl(0).dhl(1).dhl(1).ddN();
                        key.fnx.G = reader.dhl(0).dhl(1).dhl(2).ddN();
                        reader = new BerEncoder(reader.dhl(1).ddQ());
                        reader.dWd();
                        key.fnx.Y = reader.ddN();
                    }
                    else
                    {
                        // The unwrapped form expects p, q, g and y as the first four children.
                        key.fnx.P = reader.dhl(0).ddN();
                        key.fnx.Q = reader.dhl(1).ddN();
                        key.fnx.G = reader.dhl(2).ddN();
                        key.fnx.Y = reader.dhl(3).ddN();
                    }
                }
                else if (key.f == 3)
                {
                    // Unlike the RSA and DSA branches, this OID check does not depend on
                    // keyIsPkcs8, so a blob from an "EC PUBLIC KEY" label must also yield the EC
                    // OID through cU.
                    if (!"1.2.840.10045.2.1".Equals(cU(blob)))
                    {
                        throw new Exception("Invalid PKCS8 ECC key data");
                    }
                    // Tag 48 (0x30, a SEQUENCE) in the parameters slot means explicit curve
                    // parameters, which go through cJ to CurveRegistry.y. Any other tag, such as a
                    // named-curve OID, is passed to key.C.D.
                    if (reader.dhl(0).dhl(1).ddm() == 48)
                    {
                        Asn1Value ecInfo = cJ(reader.dhl(0).dhl(1).ddN());
                        key.C.fcy = CurveRegistry.y(ecInfo);
                    }
                    else
                    {
                        key.C.D(reader.dhl(0).dhl(1).ddE());
                    }
                    key.C.s(reader.dhl(1).ddQ());
                }
                else
                {
                    // Any code other than 1 to 4 ends here. For code 4 the algorithm OID is child
                    // 0 of child 0, and the public key is child 1.
                    if (key.f != 4)
                    {
                        throw new EdiException(280, "Unknown key type.");
                    }
                    key.fny.D(reader.dhl(0).dhl(0).ddE());
                    key.fny.h = reader.dhl(1).ddQ();
                }
            }
            catch (Exception ex)
            {
                // Caught here rather than allowed to propagate, so that failures leave this method
                // as one code-280 "Error decoding key" exception.
                err = EdiException.j(ex);
            }
            if (!ByteConverter.wM(err))
            {
                throw new EdiException(280, "Error decoding key: " + err);
            }
        }

        /// <summary>
        /// Every private PEM label, whether RSA, DSA, EC or PKCS#8, contains "PRIVATE KEY", so all
        /// private input goes to ReadPkcs8Key and anything else to ReadPkcs1Key. The resulting
        /// KeyBlob is then passed to YJ together with key.
        /// </summary>
        public static void DecodeKeyBlob(KeyContainer key, string data)
        {
            KeyBlob ceInfo = null;
            if (data.Contains("PRIVATE KEY"))
            {
                ceInfo = ReadPkcs8Key(data);
            }
            else
            {
                ceInfo = ReadPkcs1Key(data);
            }
            YJ(key, ceInfo);
        }

        public static void DecodeAnyKey(KeyContainer key, string PemBlob)
        {
            // Only these four explicit labels are sent to DecodeKeyBlob; an RSA PUBLIC KEY armor,
            // for example, ends up in ReadPkcs1Key. Every other input, including "BEGIN PRIVATE
            // KEY" and "BEGIN PUBLIC KEY", goes to YQ.
            if (PemBlob.Contains("BEGIN RSA PRIVATE KEY") || PemBlob.Contains("BEGIN RSA PUBLIC KEY") || PemBlob.Contains("BEGIN DSA PRIVATE KEY") || PemBlob.Contains("BEGIN EC PRIVATE KEY"))
            {
                DecodeKeyBlob(key, PemBlob);
            }
            else
            {
                YQ(key, PemBlob);
            }
        }

        /// <summary>
        /// Mirrors DecodePublicKey for private labels, with the OID taken through cD. The bare
        /// "PRIVATE KEY" test must again come last, because the specific labels contain it too.
        /// </summary>
        public static void DecodePrivateKey(KeyContainer key, string data)
        {
            byte[] blob = null;
            bool keyIsPkcs8 = false;
            if (data.Contains("RSA PRIVATE"))
            {
                blob = ByteConverter.aS(ByteConverter.sP(data), "RSA PRIVATE KEY");
                key.f = 1;
            }
            else if (data.Contains("DSA PRIVATE"))
            {
                blob = ByteConverter.aS(ByteConverter.sP(data), "DSA PRIVATE KEY");
                key.f = 2;
            }
            else if (data.Contains("EC PRIVATE"))
            {
                blob = ByteConverter.aS(ByteConverter.sP(data), "EC PRIVATE KEY");
                key.f = 3;
            }
            else if (data.Contains("PRIVATE KEY"))
            {
                keyIsPkcs8 = true;
                blob = ByteConverter.aS(ByteConverter.sP(data), "PRIVATE KEY");
                string oid = cD(blob);
                if (oid.Equals("1.2.840.113549.1.1.1"))
                {
                    key.f = 1;
                }
                else if (oid.Equals("1.2.840.10040.4.1"))
                {
                    key.f = 2;
                }
                else if (oid.Equals("1.2.840.10045.2.1"))
                {
                    key.f = 3;
                }
                else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111"))
                {
                    key.f = 4;
                }
                else
                {
                    string msg = "Unknown algorithm OID: " + oid;
                    throw new EdiException(271, msg);
                }
            }
            else
            {
                throw new EdiException(271, "Unknown key format.");
            }
            ReadPkcs8PrivateKey(key, blob, keyIsPkcs8);
        }

        /// <summary>
        /// The caller supplies the type code directly. The blob is treated as PKCS#8 only when cD
        /// finds a non-empty OID in it.
        /// </summary>
        public static void LoadKey(KeyContainer key, int stype, byte[] blob)
        {
            key.f = stype;
            ReadPkcs8PrivateKey(key, blob, cD(blob) != "");
        }

        /// <summary>
        /// Private structures start with a version integer at child 0, so the fields here begin at
        /// index 1, one past the public-key reader's indices. Errors collapse into one code-280
        /// exception, as in ReadPkcs8PublicKey.
        /// </summary>
        private static void ReadPkcs8PrivateKey(KeyContainer key, byte[] blob, bool keyIsPkcs8)
        {
            string err = "";
            try
            {
                BerEncoder reader = new BerEncoder(blob);
                reader.dWd();
                if (key.f == 1)
                {
                    if (keyIsPkcs8)
                    {
                        if (!"1.2.840.113549.1.1.1".Equals(cD(blob)))
                        {
                            throw new Exception("Invalid PKCS8 RSA key data");
                        }
                        // In the PKCS#8 form, the octet string at child 2 holds the RSA private
                        // key; after its version, children 1 to 8 are n, e, d, p, q, dp, dq and
                        // qinv, the same indices as the bare form.
                        reader = new BerEncoder(reader.dhl(2).ddN());
                        reader.dWd();
                        key.fnw.Modulus = reader.dhl(1).ddN();
                        key.fnw.Exponent = reader.dhl(2).ddN();
                        key.fnw.D = reader.dhl(3).ddN();
                        key.fnw.P = reader.dhl(4).ddN();
                        key.fnw.Q = reader.dhl(5).ddN();
                        key.fnw.DP = reader.dhl(6).ddN();
                        key.fnw.DQ = reader.dhl(7).ddN();
                        key.fnw.InverseQ = reader.dhl(8).ddN();
                    }
                    else
                    {
                        key.fnw.Modulus = reader.dhl(1).ddN();
                        key.fnw.Exponent = reader.dhl(2).ddN();
                        key.fnw.D = reader.dhl(3).ddN();
                        key.fnw.P = reader.dhl(4).ddN();
                        key.fnw.Q = reader.dhl(5).ddN();
                        key.fnw.DP = reader.dhl(6).ddN();
                        key.fnw.DQ = reader.dhl(7).ddN();
                        key.fnw.InverseQ = reader.dhl(8).ddN();
                    }
                }
                else if (key.f == 2)
                {
                    if (keyIsPkcs8)
                    {
                        if (!"1.2.840.10040.4.1".Equals(cD(blob)))
                        {
                            throw new Exception("Invalid PKCS8 DSA key data");
                        }
                        // p, q and g come from the parameters of the algorithm identifier at child
                        // 1, and child 2's content is the single private integer x. Y is not
                        // filled on this path.
                        key.fnx.P = reader.dhl(1).dhl(1).dhl(0).ddN();
                        key.fnx.Q = reader.dhl(1).dhl(1).dhl(1).ddN();
                        key.fnx.G = reader.dhl(1).dhl(1).dhl(2).ddN();
                        reader = new BerEncoder(reader.dhl(2).ddN());
                        reader.dWd();
                        key.fnx.X = reader.ddN();
                    }
                    else
                    {
                        // The bare DSA structure is version, p, q, g, y, x.
                        key.fnx.P = reader.dhl(1).ddN();
                        key.fnx.Q = reader.dhl(2).ddN();
                        key.fnx.G = reader.dhl(3).ddN();
                        key.fnx.Y = reader.dhl(4).ddN();
                        key.fnx.X = reader.dhl(5).ddN();
                    }
                }
                else if (key.f == 3)
                {
                    // For PKCS#8 the curve is read from the algorithm identifier, and then the
                    // reader is replaced by one over the EC private key inside child 2. The code
                    // after this block therefore sees the same layout in both forms.
                    if (keyIsPkcs8)
                    {
                        if (!"1.2.840.10045.2.1".Equals(cD(blob)))
                        {
                            throw new Exception("Invalid PKCS8 ECC key data");
                        }
                        if (reader.dhl(1).dhl(1).ddm() == 48)
                        {
                            Asn1Value ecInfo = cJ(reader.dhl(1).dhl(1).ddN());
                            key.C.fcy = CurveRegistry.y(ecInfo);
                        }
                        else
                        {
                            key.C.D(reader.dhl(1).dhl(1).ddE());
                        }
                        reader = reader.dhl(2).ddT();
                        reader.dWd();
                    }
                    // In the EC private-key structure, child 0 is the version and child 1 the
                    // private value; the optional [0] parameters and [1] public key follow.
                    key.C.W = reader.dhl(1).ddN();

                    BerEncoder oidParams = null;
                    BerEncoder publicKey = null;
                    // With four children, both optional parts are present at indices 2 and 3. Each
                    // is an explicit tag, so its child 0 holds the actual value.
                    if (reader.dWW() == 4)
                    {
                        oidParams = reader.dhl(2).dhl(0);
                        publicKey = reader.dhl(3).dhl(0);
                    }
                    else if (reader.dWW() == 3)
                    {
                        // With three children only one optional part is present, and its tag
                        // decides which: the constructed bit 0x20 plus tag number 0 means
                        // parameters, tag number 1 means the public key. For example, 0xA1 gives
                        // 0xA1&0x20=0x20 and 0xA1&0xF=1, so it is the public key.
                        if ((reader.dhl(2).ddm() & 0x20) == 32 && ((reader.dhl(2).ddm() & 0xF) == 0))
                        {
                            oidParams = reader.dhl(2).dhl(0);
                        }
                        if ((reader.dhl(2).ddm() & 0x20) == 32 && ((reader.dhl(2).ddm() & 0xF) == 1))
                        {
                            publicKey = reader.dhl(2).dhl(0);
                        }
                    }
                    // These inner parameters are applied after any curve taken from the PKCS#8
                    // algorithm identifier, so they override it. Bit 0x10 is set in 0x30 (explicit
                    // parameters, sent through cJ) and clear in 0x06 (a named OID, passed to
                    // key.C.D).
                    if (oidParams != null)
                    {
                        if ((oidParams.ddm() & 0x10) == 16)
                        {
                            Asn1Value ecInfo = cJ(oidParams.ddN());
                            key.C.fcy = CurveRegistry.y(ecInfo);
                        }
                        else
                        {
                            key.C.D(oidParams.ddE());
                        }
                    }
                    // When there is no public-key element, key.C.s is not called at all.
                    if (publicKey != null)
                    {
                        key.C.s(publicKey.ddQ());
                    }
                }
                else
                {
                    if (key.f != 4)
                    {
                        throw new EdiException(280, "Unknown key type.");
                    }
                    // In the code-4 PKCS#8 layout, child 1 is the algorithm identifier and child 2
                    // an octet string that wraps a second octet string holding the private key;
                    // hence the nested reader and dWm before ddN.
                    key.fny.D(reader.dhl(1).dhl(0).ddE());
                    BerEncoder keyOctet = new BerEncoder(reader.dhl(2).ddN());
                    keyOctet.dWm();
                    key.fny.k = keyOctet.ddN();
                    // Trailing children from index 3 onward are scanned. Constructed ones, such as
                    // [0] attributes with tag 0xA0, are skipped. A primitive tag with bits 0x81
                    // becomes h; for example 0x81 gives 0x81&0x20=0 and 0x81&0x81=129. If no such
                    // child exists, h is left unassigned.
                    for (int i = 3; reader.dWW() > i; i++)
                    {
                        if ((reader.dhl(i).ddm() & 0x20) == 32)
                        {
                            continue;
                        }
                        if ((reader.dhl(i).ddm() & 0x81) == 129)
                        {
                            key.fny.h = reader.dhl(i).ddN();
                        }
                    }
                    // zo is called only after k and any h have been assigned.
                    key.fny.zo();
                }
            }
            catch (Exception ex)
            {
                err = EdiException.j(ex);
            }
            if (!ByteConverter.wM(err))
            {
                throw new EdiException(280, "Error decoding key: " + err);
            }
        }

        /// <summary>
        /// Most format names are compared through ByteConverter.av. The OpenSSH and SSH2 names are
        /// lower-cased and prefix-tested so that a "|" suffix can carry a line length. A branch
        /// that finds nothing to return, such as "Auto" when cert.D() is empty and cert.xG() is
        /// false, falls through to the final 292 error.
        /// </summary>
        public static byte[] ExportKey(CertificateEntry cert, string format, bool exportPrivateKey, string passwd, Hashtable options)
        {
            if (!cert.f())
            {
                throw new EdiException(288, "A valid certificate must be loaded before exporting.");
            }
            if (exportPrivateKey && cert.xr())
            {
                throw new EdiException(288, "Cannot export PKCS#11 certificate's private key");
            }
            // The options' "Comment" is used only by the SSH public, SSH2 and PPK branches, and is
            // empty when absent; the OpenSSH private branch uses the key's own comment instead.
            string comment = ((CollectionUtil.s(options, "Comment") != null) ? ((string)CollectionUtil.s(options, "Comment")) : "");
            if (ByteConverter.av(format, "Auto"))
            {
                // Auto tries these in order: AuthenticatorBase.d for a private export when
                // cert.t(); then the certificate whenever cert.D() is non-empty, even if
                // exportPrivateKey is true; then PKCS#8 for the key.
                if (cert.t() && exportPrivateKey)
                {
                    return AuthenticatorBase.d;
                }
                if (cert.D().Length > 0)
                {
                    return ByteConverter.al(cert.D(), "CERTIFICATE");
                }
                if (cert.xG())
                {
                    if (exportPrivateKey)
                    {
                        if (!cert.xf())
                        {
                            throw new EdiException(288, "Cannot export public key to PKCS8 private key format.");
                        }
                        return ByteConverter.sP(ExportPkcs8Encrypted(cert.Gp(), passwd));
                    }
                    return ByteConverter.sP(ExportPkcs8Base64(cert.Gp()));
                }
            }
            else if (ByteConverter.av(format, "PFX") || ByteConverter.av(format, "PKCS12"))
            {
                if (cert.t())
                {
                    return AuthenticatorBase.d;
                }
                // exportPrivateKey is not consulted in this branch. Yc builds the entry from the
                // key and the optional FakeCertSubject. cert.Gp() is also passed to n only when
                // cert.Gp().D() is true.
                if (cert.xG())
                {
                    string fakeCertSubject = (string)CollectionUtil.s(options, "FakeCertSubject");
                    CertificateInfo2 key = Yc(cert.Gp(), fakeCertSubject);
                    if (!cert.Gp().D())
                    {
                        return n(key, passwd, null, null);
                    }
                    return n(key, passwd, cert.Gp(), null);
                }
                if (cert.Z())
                {
                    return n(cert.r().m.f, passwd, null, null);
                }
            }
            else
            {
                if (ByteConverter.av(format, "P7B"))
                {
                    // P7B returns V() as it stands when K() holds. A bare key is refused;
                    // otherwise a new container is built around cert.D().
                    if (cert.K())
                    {
                        return cert.V();
                    }
                    if (cert.xG())
                    {
                        throw new EdiException(288, "Cannot export key to P7B format.");
                    }
                    ContentInfoWrapper obj = Pkcs7Builder.n();
                    Pkcs7Builder.e(obj, cert.D());
                    return obj.M();
                }
                if (ByteConverter.av(format, "X509"))
                {
                    if (cert.xG())
                    {
                        throw new EdiException(288, "Cannot export key to X509 format.");
                    }
                    return ByteConverter.al(cert.D(), "CERTIFICATE");
                }
                if (ByteConverter.av(format, "XML"))
                {
                    // A private export always skips the certificate form. A public export uses it
                    // whenever cert.D() is non-empty and only otherwise moves on to the key forms;
                    // a null key then falls through to 292.
                    if (!exportPrivateKey && cert.D().Length > 0)
                    {
                        return ByteConverter.sP("<X509Data><X509Certificate>" + ByteConverter.sk(ByteConverter.H(cert.D())) + "</X509Certificate></X509Data>");
                    }
                    if (cert.Gp() != null)
                    {
                        if (exportPrivateKey && !cert.xf())
                        {
                            throw new EdiException(288, "Cannot export public key to XML private key format.");
                        }
                        // Yn and YY are called with true and the private parameters (xH, xZ), or
                        // with false and the public ones (xt, xK). Other key types are refused.
                        if (cert.xD())
                        {
                            return exportPrivateKey ? ByteConverter.sP(Yn(cert.xH(), true)) : ByteConverter.sP(Yn(cert.xt(), false));
                        }
                        if (cert.xV())
                        {
                            return exportPrivateKey ? ByteConverter.sP(YY(cert.xZ(), true)) : ByteConverter.sP(YY(cert.xK(), false));
                        }
                        throw new EdiException(288, "Cannot export ECDSA key or EdDSA key to XML format.");
                    }
                }
                else
                {
                    if (ByteConverter.av(format, "PKCS8"))
                    {
                        if (cert.Gp() == null)
                        {
                            throw new EdiException(288, "Cannot export certificate to PKCS8 format.");
                        }
                        if (exportPrivateKey)
                        {
                            if (!cert.xf())
                            {
                                throw new EdiException(288, "Cannot export public key to PKCS8 private key format.");
                            }
                            return ByteConverter.sP(ExportPkcs8Encrypted(cert.Gp(), passwd));
                        }
                        return ByteConverter.sP(ExportPkcs8Base64(cert.Gp()));
                    }
                    if (ByteConverter.av(format, "PEM"))
                    {
                        if (exportPrivateKey)
                        {
                            // A private PEM export becomes PKCS1 when U() or w() is true on the
                            // key, and PKCS8 otherwise. A public export prefers X509 when r() is
                            // set. The target formats never recurse further, so this goes at most
                            // one level deep.
                            return ExportKey(cert, (cert.Gp().U() || cert.Gp().w()) ? "PKCS1" : "PKCS8", exportPrivateKey: true, passwd, options);
                        }
                        if (cert.r() != null)
                        {
                            return ExportKey(cert, "X509", exportPrivateKey: false, passwd, options);
                        }
                        if (cert.Gp() != null)
                        {
                            return ExportKey(cert, (cert.Gp().U() || cert.Gp().w()) ? "PKCS1" : "PKCS8", exportPrivateKey: false, passwd, options);
                        }
                    }
                    else if (ByteConverter.av(format, "PKCS1"))
                    {
                        if (cert.Gp() == null)
                        {
                            throw new EdiException(288, "Cannot export certificate to PKCS1 format.");
                        }
                        if (exportPrivateKey)
                        {
                            if (!cert.xf())
                            {
                                throw new EdiException(288, "Cannot export public key to PKCS1/PEM private key format.");
                            }
                            return ByteConverter.sP(ExportPkcs1Encrypted(cert.Gp(), passwd));
                        }
                        return ByteConverter.sP(ExportPkcs1Plain(cert.Gp()));
                    }
                    if (format.ToLower(CultureInfo.InvariantCulture).StartsWith("openssh", StringComparison.Ordinal))
                    {
                        if (cert.Gp() == null)
                        {
                            throw new EdiException(288, "Cannot export certificate to OpenSSH format.");
                        }
                        if (exportPrivateKey)
                        {
                            if (!cert.xf())
                            {
                                throw new EdiException(288, "Cannot export public key to OpenSSHPrivateKey format.");
                            }
                            // Reads the key's own "comment" attribute, the one DecodeOpenSshKey
                            // stores, rather than the options' Comment.
                            string commentOpenSSH = (CollectionUtil.s(cert.Gp().k, "comment") == null) ? "" : ((string)CollectionUtil.s(cert.Gp().k, "comment"));
                            return ByteConverter.sP(ExportOpenSshKey(cert.Gp(), passwd, commentOpenSSH));
                        }
                        string[] arr = ByteConverter.Bp(format, "|", true);
                        // When ByteConverter.Bp returns more than one piece for the "|" separator,
                        // the second piece is parsed with int.Parse as the line length, and
                        // non-numeric text makes it throw; otherwise 72 is used. The false
                        // argument separates this output from the SSH2PublicKey branch, which
                        // passes true.
                        int lineLen = (arr.Length > 1) ? int.Parse(arr[1]) : 72;
                        return ByteConverter.sP(ExportSshPublicKey(cert.Gp(), false, lineLen, comment));
                    }
                    if (format.ToLower(CultureInfo.InvariantCulture).StartsWith("ssh2publickey", StringComparison.Ordinal))
                    {
                        if (cert.Gp() == null)
                        {
                            throw new EdiException(288, "Cannot export certificate to SSH2PublicKey format.");
                        }
                        string[] arr = ByteConverter.Bp(format, "|", true);
                        int lineLen = (arr.Length > 1) ? int.Parse(arr[1]) : 72;
                        return ByteConverter.sP(ExportSshPublicKey(cert.Gp(), true, lineLen, comment));
                    }
                    // exportPrivateKey and xf() are not checked here; passwd is passed through as
                    // given.
                    if (format.ToLower(CultureInfo.InvariantCulture).StartsWith("ssh2privatekey", StringComparison.Ordinal))
                    {
                        if (cert.Gp() == null)
                        {
                            throw new EdiException(288, "Cannot export certificate to SSH2PrivateKey format.");
                        }
                        string[] arr = ByteConverter.Bp(format, "|", true);
                        int lineLen = (arr.Length > 1) ? int.Parse(arr[1]) : 72;
                        return ByteConverter.sP(ExportSsh2PrivateKey(cert.Gp(), lineLen, comment, passwd));
                    }
                    if (ByteConverter.av(format, "JWK"))
                    {
                        if (cert.Gp() == null)
                        {
                            throw new EdiException(288, "Cannot export certificate to JWK format.");
                        }
                        // The key's attribute table is replaced with the options' "CertAttrs"
                        // before the private-key check runs, so the replacement sticks even if
                        // that check then throws.
                        cert.Gp().k = (Hashtable)CollectionUtil.s(options, "CertAttrs");
                        if (exportPrivateKey && !cert.xf())
                        {
                            throw new EdiException(288, "Cannot export public key to JWK private key format.");
                        }
                        return ByteConverter.sP(ExportJwk(cert.Gp(), exportPrivateKey));
                    }
                    if (ByteConverter.av(format, "PPK"))
                    {
                        if (cert.Gp() == null)
                        {
                            throw new EdiException(288, "Cannot export certificate to PPK format.");
                        }
                        // PPK always needs private material, whatever exportPrivateKey says, and
                        // returns EncodePuttyKey's bytes without the sP conversion used by the
                        // other key branches.
                        if (!cert.xf())
                        {
                            throw new EdiException(288, "Cannot export public key to PPK format.");
                        }
                        return EncodePuttyKey(cert.Gp(), passwd, comment);
                    }
                }
            }
            throw new EdiException(292, "Unsupported export format: " + format);
        }
    }
}
