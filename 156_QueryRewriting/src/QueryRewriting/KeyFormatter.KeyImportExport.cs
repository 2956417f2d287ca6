/*
 * Converts asymmetric keys held in AsymmetricKey to and from many text and binary formats: PKCS#8
 * (plain or PBES2-encrypted), PKCS#1 and traditional PEM, a "PUBLIC KEY" form, JWK, PuTTY key file
 * version 2, OpenSSH one-line and private PEM, SSH2 public and encrypted private keys, and a raw
 * RSA/EC blob. Nearly every method branches on key.gnu, whose values 1 to 4 the code's own
 * comments map to RSA, DSA, EC and EdDSA, and reads the matching component holder (gnv, t, p or
 * gnw). Encrypted exports build the plain encoding first and then pass its bytes to a separate
 * encryption step: EncryptPkcs8, EncryptPemWithPassword, EncryptWithTripleDes, or inline AES for
 * PuTTY. Imports fill a fresh AsymmetricKey, and BuildKeyObject then copies its components into a
 * builder object chosen by gnu. Most unsupported types raise PgpException with numeric codes such
 * as 283 or 288.
 */
using System;

namespace QueryRewriting
{
    internal sealed partial class KeyFormatter
    {
        #region Export to encrypted PKCS#8

        /// <summary>
        /// Macht die Umsetzung, um es in die pkcs8 verschlüsselte Privat Key PEM Format umsetzen.
        /// Reference: RFC 5208 <see href="https://tools.ietf.org/html/rfc5208#section-6" />
        /// </summary>
        /// <param name="passphrase"></param>
        /// <param name="pk8_binary">Die PKCS#8 PrivateKeyInfo ASN.1 Datenstruktur</param>
        /// <returns></returns>
        public static byte[] EncryptPkcs8(string passphrase, byte[] pk8_binary)
        {
            // A fresh 16-byte random salt on each call means two exports of the same key with the
            // same passphrase differ. The salt is also stored in the PBES2 parameters so a reader
            // can repeat the derivation.
            byte[] salt = CryptoEngine.RandomBytes(16);
            string alg_oid = "2.16.840.1.101.3.4.1.42";

            // The 32 key bytes and 16 IV bytes come from one PBKDF2 output, so the derived length
            // is 48. Changing either length changes how that output is split below.
            int key_len = 32;
            int iv_len = 16;
            // The iteration count is also written into the parameters, so a reader uses the stored
            // value rather than this constant.
            int iterations = 2048;
            // Restrict hash algorithm from 3rd party tool compatibility.
            string mac_alg = "hmacsha1";

            byte[] key = new byte[key_len];
            byte[] IV = new byte[iv_len];

            byte[] tmp;
            try
            {
                // The passphrase is turned into bytes by StringHelper2.aG before derivation. Any
                // failure here, including an unsupported MAC name, surfaces as PgpException 9999
                // carrying only the inner message.
                tmp = CryptoEngine.Pbkdf2Derive(mac_alg, StringHelper2.aG(passphrase), salt, iterations, key.Length + IV.Length);
            }
            catch (System.Exception ex)
            {
                throw new PgpException(9999, ex.Message);
            }

            // The 48 derived bytes are split so that bytes 0-31 become the key and bytes 32-47 the
            // IV; for example, tmp[32] lands in IV[0].
            ArrayUtil.U(tmp, 0, key, 0, key.Length);
            ArrayUtil.U(tmp, key.Length, IV, 0, IV.Length);

            // The outer structure holds the algorithm identifier OID in Header.D, the parameters
            // in Header.i and the ciphertext in Data. The IV packed into the parameters is the
            // same one passed to EncryptWithPbes2, so the two must stay in step.
            SignedPayload msg = new SignedPayload();

            // Set encrption algorithm.
            // pkcs-5  OBJECT IDENTIFIER ::= { iso(1) member-body(2) us(840) rsadsi(113549) pkcs(1) 5 }
            // id-PBES2     OBJECT IDENTIFIER ::= { pkcs-5 13 }
            msg.Header.D = ("1.2.840.113549.1.5.13");
            // Set AlgorithmIdentifier for each encryption algorithm.
            msg.Header.i = CreatePbes2Parameters(alg_oid, "1.2.840.113549.2.7", salt, iterations, IV);
            // Encrypt PKCS#8 private key.
            msg.Data = (EncryptWithPbes2(pk8_binary, alg_oid, key, IV));

            // Serialization runs only after all three parts of msg are set. ExportPkcs8Encrypted
            // wraps the returned bytes under the "ENCRYPTED PRIVATE KEY" label.
            Asn1Builder builder = new Asn1Builder();
            msg.Write(builder);

            byte[] result = builder.ToByteArray();
            return result;
        }
        #endregion

        #region Public key export

        /// <summary>
        /// Reference: RFC 5280 Appendix B <see href="https://tools.ietf.org/html/rfc5280#appendix-B" />
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static PublicKeyInfo ExportPublicKey(AsymmetricKey key)
        {
            // The public key is built by running the key through the unencrypted PKCS#8 export and
            // relabelling the result as "PUBLIC KEY". First, RandomSource.CA and Cl receive the
            // gnv and t holders by ref, so they can replace those fields on the caller's key
            // object.
            PublicKeyInfo pubinfo = new PublicKeyInfo();

            // Export public key to SubjectPublicKeyInfo format in X.509 Certificate.
            if (key.c())
            {
                RandomSource.CA(ref key.gnv);
            }

            if (key.k())
            {
                RandomSource.Cl(ref key.t);
            }

            // The PEM text from ExportPkcs8Unencrypted goes through al and S with the "PUBLIC KEY"
            // label, and pubinfo.b receives the resulting bytes.
            byte[] pubkey_data = StringHelper2.S(StringHelper2.al(ExportPkcs8Unencrypted(key)), "PUBLIC KEY");
            pubinfo.b(pubkey_data);
            return pubinfo;
        }

        public static void ImportPublicKey(AsymmetricKey key, PublicKeyInfo pubinfo)
        {
            // This reverses ExportPublicKey. The bytes from pubinfo.A() are wrapped under the
            // "PUBLIC KEY" label and turned back into text, then LoadPemKey fills the given key in
            // place; nothing is returned.
            string priv_pem = StringHelper2.Uz(StringHelper2.l(pubinfo.A(), "PUBLIC KEY"));
            LoadPemKey(key, priv_pem);
        }
        #endregion
        #region Import

        /// <summary>
        /// Starts from an empty AsymmetricKey that ca fills from the text, then hands it to
        /// BuildKeyObject with an empty passphrase.
        /// </summary>
        public static AsymmetricKeyHandle ImportPkcs8Pem(string pem)
        {
            AsymmetricKey key = new AsymmetricKey();

            ca(key, pem);

            return BuildKeyObject(key, "");
        }

        /// <summary>
        /// Same flow as ImportPkcs8Pem, but the text is parsed by cY instead of ca. The result is
        /// null when the parsed gnu is not 1 to 4, because BuildKeyObject returns null in that
        /// case.
        /// </summary>
        public static AsymmetricKeyHandle ImportPkcs1Pem(string pem)
        {
            AsymmetricKey key = new AsymmetricKey();

            cY(key, pem);

            return BuildKeyObject(key, "");
        }

        /// <summary>
        /// The body is identical to ImportPkcs8Pem and uses ca on the given text.
        /// </summary>
        public static AsymmetricKeyHandle ImportPkcs8Text(string pem)
        {
            AsymmetricKey key = new AsymmetricKey();

            ca(key, pem);

            return BuildKeyObject(key, "");
        }

        /// <summary>
        /// The body is identical to ImportPkcs1Pem and uses cY on the given text.
        /// </summary>
        public static AsymmetricKeyHandle ImportPkcs1Text(string pem)
        {
            AsymmetricKey key = new AsymmetricKey();

            cY(key, pem);

            return BuildKeyObject(key, "");
        }

        /// <summary>
        /// Copies the components of the parsed key into a builder object chosen by key.gnu, then
        /// passes the passphrase to it. Any other gnu value leaves k null, and null is returned.
        /// </summary>
        public static AsymmetricKeyHandle BuildKeyObject(AsymmetricKey key, string passphrase)
        {
            AsymmetricKeyHandle k = null;

            // Each component is copied only when it is non-null and non-empty. A key without
            // private parts therefore leaves fields such as A unset rather than set from an empty
            // array.
            if (key.gnu == 1)
            {
                RsaKeyBuilder rsa = new RsaKeyBuilder();

                if (key.gnv.Modulus != null && key.gnv.Modulus.Length > 0)
                {
                    rsa.b = new BigNumber(1, key.gnv.Modulus);
                }
                if (key.gnv.Exponent != null && key.gnv.Exponent.Length > 0)
                {
                    rsa.X = new BigNumber(1, key.gnv.Exponent);
                }
                if (key.gnv.D != null && key.gnv.D.Length > 0)
                {
                    rsa.A = new BigNumber(1, key.gnv.D);
                }
                if (key.gnv.P != null && key.gnv.P.Length > 0)
                {
                    rsa.t = new BigNumber(1, key.gnv.P);
                }
                if (key.gnv.Q != null && key.gnv.Q.Length > 0)
                {
                    rsa.C = new BigNumber(1, key.gnv.Q);
                }
                if (key.gnv.DP != null && key.gnv.DP.Length > 0)
                {
                    rsa.f = new BigNumber(1, key.gnv.DP);
                }
                if (key.gnv.DQ != null && key.gnv.DQ.Length > 0)
                {
                    rsa.v = new BigNumber(1, key.gnv.DQ);
                }
                if (key.gnv.InverseQ != null && key.gnv.InverseQ.Length > 0)
                {
                    rsa.P = new BigNumber(1, key.gnv.InverseQ);
                }
                // The passphrase is handed to the builder only after every available component has
                // been set.
                rsa.F(passphrase);
                k = rsa;
            }
            else if (key.gnu == 3)
            {
                CurveIdResolver dsa = new CurveIdResolver();
                dsa.d = key.p.fzs;
                // S() runs before the J() check, so J() is evaluated after it. The coordinates fzq
                // and y are copied only when J() holds, and the scalar fzp only when q() holds.
                if (key.p.q() && !key.p.J())
                {
                    key.p.S();
                }
                if (key.p.J())
                {
                    dsa.U = new BigNumber(1, key.p.fzq);
                    dsa.C = new BigNumber(1, key.p.y);
                }
                if (key.p.q())
                {
                    dsa.v = new BigNumber(1, key.p.fzp);
                }
                dsa.c(passphrase);
                k = dsa;
            }
            else if (key.gnu == 4)
            {
                // The comment is looked up in key.a under "comment" and becomes "" when absent, so
                // EdKeyBuilder never receives a null comment.
                string comment = (string)DictionaryHelper.Y(key.a, "comment");
                // The same S() step as in the gnu 3 branch runs before fzs, Q and j are passed to
                // the EdKeyBuilder constructor together with the passphrase.
                if (key.gnw.q() && !key.gnw.J())
                {
                    key.gnw.S();
                }
                k = new EdKeyBuilder(key.gnw.fzs, key.gnw.Q, key.gnw.j, comment == null ? "" : comment, passphrase);
            }
            else if (key.gnu == 2)
            {
                // For gnu 2, the five components P, Q, G, Y and X are copied under the same
                // non-empty rule before the passphrase is applied.
                DsaKeyBuilder ecdsa = new DsaKeyBuilder();
                if (key.t.P != null && key.t.P.Length > 0)
                {
                    ecdsa.w = new BigNumber(1, key.t.P);
                }
                if (key.t.Q != null && key.t.Q.Length > 0)
                {
                    ecdsa.l = new BigNumber(1, key.t.Q);
                }
                if (key.t.G != null && key.t.G.Length > 0)
                {
                    ecdsa.N = new BigNumber(1, key.t.G);
                }
                if (key.t.Y != null && key.t.Y.Length > 0)
                {
                    ecdsa.d = new BigNumber(1, key.t.Y);
                }
                if (key.t.X != null && key.t.X.Length > 0)
                {
                    ecdsa.a = new BigNumber(1, key.t.X);
                }
                ecdsa.U(passphrase);
                k = ecdsa;
            }

            return k;
        }
        #endregion
        #region Export (SSH2 Private key, SSH2 Public key and OpenSSH keys)

        /// <summary>
        /// Export the key in PuTTY private key file format (version 2).
        /// </summary>
        public static byte[] ExportPuttyKey(AsymmetricKey key, string passphrase, string comment)
        {
            // Produces the text in four stages: public and private blobs per key type, padding of
            // the private blob, an HMAC-SHA1 over the blobs and header values, then optional
            // encryption and Base64 wrapping. The passphrase must be non-null because its Length
            // is read throughout; an empty one selects "none".
            string sshKeyFormat = "";
            string keyComment = comment;
            string om = "";
            string encryption = passphrase.Length > 0 ? "aes256-cbc" : "none";
            BitBuffer keydata = new BitBuffer();
            BitBuffer publicdata = new BitBuffer();
            // Supplies the current UTC date for default comments, such as "rsa-key-" followed by
            // yyyyMMdd digits when the comment is empty.
            DateTimeValue calendar = new DateTimeValue();

            int ktype = key.gnu;

            if (ktype == 1)
            {
                // RSA algorithm.
                sshKeyFormat = "ssh-rsa";
                if (keyComment.Length == 0)
                {
                    keyComment = "rsa-key-" + calendar.FormatUtc("yyyyMMdd");
                }

                // The public blob receives the type name, exponent and modulus in that order, and
                // the private blob receives D, P, Q and InverseQ. A reader depends on this order.
                publicdata.CG("ssh-rsa");
                publicdata.CV(key.gnv.Exponent);
                publicdata.CV(key.gnv.Modulus);

                keydata.CV(key.gnv.D);
                keydata.CV(key.gnv.P);
                keydata.CV(key.gnv.Q);
                keydata.CV(key.gnv.InverseQ);
            }
            else if (ktype == 2)
            {
                // DSA algorithm.
                sshKeyFormat = "ssh-dss";
                if (keyComment.Length == 0)
                {
                    keyComment = "dsa-key-" + calendar.FormatUtc("yyyyMMdd");
                }

                // The DSA public blob passes P, Q, G and Y after the leading string, and the
                // private blob holds only X.
                publicdata.CG("");
                publicdata.CV(key.t.P);
                publicdata.CV(key.t.Q);
                publicdata.CV(key.t.G);
                publicdata.CV(key.t.Y);

                keydata.CV(key.t.X);
            }
            else if (ktype == 3)
            {
                // ECDSA algorithm.
                if (keyComment.Length == 0)
                {
                    keyComment = "ecdsa-key-" + calendar.FormatUtc("yyyyMMdd");
                }

                // Curve ids 0, 1 and 2 map to the three NIST names. Any other id throws 283 before
                // any MAC or output is produced.
                int curve = key.p.fzs;
                if (curve == 0)
                {
                    // SSH_CURVE_NISTP256
                    sshKeyFormat = "ecdsa-sha2-nistp256";
                    publicdata.CG("ecdsa-sha2-nistp256");
                    publicdata.CG("nistp256");
                }
                else if (curve == 1)
                {
                    // SSH_CURVE_NISTP384
                    sshKeyFormat = "ecdsa-sha2-nistp384";
                    publicdata.CG("ecdsa-sha2-nistp384");
                    publicdata.CG("nistp384");
                }
                else if (curve == 2)
                {
                    // SSH_CURVE_NISTP521
                    sshKeyFormat = "ecdsa-sha2-nistp521";
                    publicdata.CG("ecdsa-sha2-nistp521");
                    publicdata.CG("nistp521");
                }
                else
                {
                    throw new PgpException(283, "Unsupported algorithm.");
                }

                byte[] q;

                // Note: Some software generate a private key blob including the curve algorithm and public key.
                q = key.p.D(false);
                // The point from key.p.D(false) goes into the public blob. The private blob takes
                // the raw fzp bytes through t rather than CV.
                publicdata.CV(q);
                keydata.t(key.p.fzp, 0, key.p.fzp.Length);
            }
            else if (ktype == 4)
            {
                byte[] pub = key.gnw.Q;
                // An fzs of 3 picks ssh-ed25519 and any other value picks ssh-ed448, both for the
                // type name and for the default comment prefix.
                string pubtype = key.gnw.fzs == 3 ? "ssh-ed25519" : "ssh-ed448";
                sshKeyFormat = pubtype;
                if (keyComment.Length == 0)
                {
                    keyComment = (key.gnw.fzs == 3 ? "ed25519-key-" : "ed448-key-") + calendar.FormatUtc("yyyyMMdd");
                }

                publicdata.CG(pubtype);
                publicdata.CV(pub);

                byte[] priv = key.gnw.j;
                // The private blob gets the private key length through CI, followed by the key
                // bytes through b.
                keydata.CI(priv.Length);
                keydata.b(priv);
            }
            else
            {
                // Unknown key types throw here, before any padding, MAC or encryption takes place.
                throw new PgpException("Unsupported key algorithm.");
            }

            if (passphrase.Length > 0)
            {
                // Padding with AES block size (keydata).
                int blockSize = 16;
                // Rounds up to the next multiple of 16. For example, 37 gives (37+15)/16*16 = 48
                // and a pad of 11; an exact multiple gives a pad of 0 and skips padding.
                int newSize = (keydata.U() + blockSize - 1) / blockSize * blockSize;
                int pad = newSize - keydata.U();

                if (pad > 0)
                {
                    try
                    {
                        // The data is padded by using the last hash value values.
                        byte[] last_sha1 = CryptoEngine.ComputeHash("SHA1", keydata.J());
                        // The pad is at most 15 bytes and a SHA-1 digest is 20 bytes, so taking
                        // pad bytes from the digest of the unpadded blob always fits.
                        keydata.X(last_sha1, 0, pad);
                    }
                    catch (System.Exception ex)
                    {
                        throw new PgpException(283, PgpException.D(ex));
                    }
                }
            }

            try
            {
                // The MAC key is the SHA-1 of the fixed string, plus the passphrase when one is
                // given. An unencrypted file therefore still carries a MAC keyed by the string
                // alone.
                TextBuilder2 macdata = new TextBuilder2();

                // Calculate Message Authentication Code (MAC).
                macdata.V("putty-private-key-file-mac-key");
                if (passphrase.Length > 0)
                {
                    // Encrypted file format use passphrase.
                    macdata.R(passphrase);
                }

                // The MAC covers the format name, encryption name, comment and both blobs, taking
                // the private blob after padding but before encryption. Changing any of these
                // values after this point would no longer match Private-MAC.
                BitBuffer buffer = new BitBuffer();
                buffer.CG(sshKeyFormat);
                buffer.CG(encryption);
                buffer.CG(keyComment);
                buffer.CV(publicdata.J());
                buffer.CV(keydata.J());

                CryptoEngine mac = new CryptoEngine();
                mac.InitHmac("HMACSHA1", CryptoEngine.ComputeHash("SHA1", macdata.Y()));
                mac.HmacChunk(buffer.J(), 0, buffer.U(), true);
                // om keeps the text form of the MAC for the Private-MAC line of the output.
                om = StringHelper2.Ux(mac.GetMac());
            }
            catch (System.Exception ex)
            {
                throw new PgpException(283, PgpException.D(ex));
            }


            // Encrypt private key.
            // AES 256
            TextBuilder2 encdata = new TextBuilder2();
            if (passphrase.Length > 0)
            {
                try
                {
                    // The 32-byte buffer takes bytes 0-19 from the SHA-1 of counter 0 plus the
                    // passphrase, and bytes 20-31 from the SHA-1 of counter 1 plus the passphrase.
                    // The 16-byte salt buffer is passed to ListHelper.q with 0 before the cipher
                    // is set up.
                    byte[] iv = new byte[32];
                    byte[] salt = new byte[16];
                    byte[] encktmp = keydata.J();

                    if (StringHelper2.GM(encryption, "aes256-cbc"))
                    {
                        // Make AES parameters.
                        CryptoEngine aes = new CryptoEngine();
                        BitBuffer keyhash = new BitBuffer();

                        keyhash.CI(0);
                        keyhash.b(StringHelper2.aG(passphrase));
                        byte[] iv_block1 = CryptoEngine.ComputeHash("SHA1", keyhash.J());
                        keyhash.djL();

                        keyhash.CI(1);
                        keyhash.b(StringHelper2.aG(passphrase));
                        byte[] iv_block2 = CryptoEngine.ComputeHash("SHA1", keyhash.J());

                        ArrayUtil.U(iv_block1, 0, iv, 0, 20);
                        ArrayUtil.U(iv_block2, 0, iv, 20, 12);
                        ListHelper.q<byte>(salt, 0);

                        // With CBC and PaddingMode.None, the input must already be a whole number
                        // of 16-byte blocks, which the padding step above ensures.
                        aes.InitSymmetric("aes", iv, salt, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
                        try
                        {
                            // A failure inside the encryption call becomes PgpException 283. A
                            // CryptographicException raised earlier, during setup, is caught by
                            // the outer handler and becomes 271 with a PPK-specific message.
                            encktmp = aes.EncryptAead(encktmp, 0, encktmp.Length, true);
                            encdata.S(encktmp);
                        }
                        catch (System.Exception ex)
                        {
                            throw new PgpException(283, PgpException.D(ex));
                        }
                    }
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new PgpException(271, "Failed to encode PPK private key: " + PgpException.D(ex));
                }
            }
            else
            {
                // Without a passphrase, the unpadded private blob is written out unchanged.
                encdata.S(keydata.J());
            }

            // Both Base64 writers are configured the same way, so the public and private sections
            // wrap identically.
            Base64Transform puteditor = new Base64Transform(null, new object());
            Base64Transform prieditor = new Base64Transform(null, new object());

            puteditor.Y(publicdata.J(), 0, publicdata.U());
            puteditor.q(1);
            puteditor.Z(64);
            puteditor.aq(2);
            prieditor.Y(encdata.Y(), 0, encdata.S());
            prieditor.q(1);
            prieditor.Z(64);
            prieditor.aq(2);

            string spb = StringHelper2.Uz(puteditor.W());
            // The trailing CRLF is dropped because the final string adds its own "\r\n" after each
            // section; keeping it would insert a blank line.
            if (spb.EndsWith("\r\n", StringComparison.Ordinal))
            {
                spb = StringHelper2.Cg(spb, 0, spb.Length - 2);
            }

            string spv = StringHelper2.Uz(prieditor.W());
            if (spv.EndsWith("\r\n", StringComparison.Ordinal))
            {
                spv = StringHelper2.Cg(spv, 0, spv.Length - 2);
            }

            // Line counts are ceiling divisions by 48, since 48 bytes encode to 64 Base64
            // characters. For example, a value of 279 gives (279+47)/48 = 6 lines.
            return StringHelper2.al("PuTTY-User-Key-File-2: " + sshKeyFormat + "\r\nEncryption: "
                + encryption + "\r\nComment: " + keyComment + "\r\nPublic-Lines: "
                + (publicdata.U() + 47) / 48 + "\r\n" + spb + "\r\nPrivate-Lines: " + ((encdata.S() + 47) / 48)
                + "\r\n" + spv + "\r\nPrivate-MAC: " + om + "\r\n");
        }

        /// <summary>
        /// Builds the JSON by appending members to result. key.gnu picks kty and the standard
        /// members, then extra members stored in key.a under "JWK_" names are appended.
        /// </summary>
        public static string ExportJwk(AsymmetricKey key, bool includePrivate)
        {
            // reference of JWK: http://tools.wordtothewise.com/rfc/7517/

            TextBuilder2 result = new TextBuilder2();

            result.R("{");

            if (key.gnu == 1)
            {
                result.R("\"kty\":\"RSA\"");
                // The public members n and e are always written; the private members follow only
                // when includePrivate is set.
                result.R(",\"n\":\"" + StringHelper2.UU(TrimLeadingZero(key.gnv.Modulus)) + "\"");
                result.R(",\"e\":\"" + StringHelper2.UU(TrimLeadingZero(key.gnv.Exponent)) + "\"");

                if (includePrivate)
                {
                    // Assigning key.X() back to key.gnv changes the caller's key object as a side
                    // effect of exporting, before D through InverseQ are read from it.
                    key.gnv = key.X();
                    result.R(",\"d\":\"" + StringHelper2.UU(TrimLeadingZero(key.gnv.D)) + "\"");
                    result.R(",\"p\":\"" + StringHelper2.UU(TrimLeadingZero(key.gnv.P)) + "\"");
                    result.R(",\"q\":\"" + StringHelper2.UU(TrimLeadingZero(key.gnv.Q)) + "\"");
                    result.R(",\"dp\":\"" + StringHelper2.UU(TrimLeadingZero(key.gnv.DP)) + "\"");
                    result.R(",\"dq\":\"" + StringHelper2.UU(TrimLeadingZero(key.gnv.DQ)) + "\"");
                    result.R(",\"qi\":\"" + StringHelper2.UU(TrimLeadingZero(key.gnv.InverseQ)) + "\"");
                }
            }
            else if (key.gnu == 3)
            {
                // Elliptic Curve Cryptography
                result.R("\"kty\":\"EC\"");

                // Each listed curve id leads to its own R call. An id outside the list throws 283
                // before any coordinate is written.
                int curveid = key.p.fzs;
                if (curveid == 0)
                {
                    // NIST P-256 /secp256r1
                    result.R("");
                }
                else if (curveid == 1)
                {
                    // NIST P-384 /secp384r1
                    result.R("");
                }
                else if (curveid == 2)
                {
                    // NIST P-521 /secp521r1
                    result.R("");
                }
                else if (curveid == 10)
                {
                    // secp256k1
                    result.R(",\"crv\":\"secp256k1\"");
                }
                else if (curveid == 14)
                {
                    // brainpoolP256R1
                    result.R(",\"crv\":\"BP-256\"");
                }
                else if (curveid == 16)
                {
                    // brainpoolP384R1
                    result.R(",\"crv\":\"BP-384\"");
                }
                else if (curveid == 17)
                {
                    // brainpoolP512R1
                    result.R(",\"crv\":\"BP-512\"");
                }
                else
                {
                    throw new PgpException(283, "Unsupported algorithm.");
                }

                // The coordinates fzq and y and the scalar fzp are each passed to EcKey.A together
                // with key.p.X(). D is computed even when includePrivate is false but is written
                // only when it is true.
                byte[] pubx = EcKey.A(key.p.fzq, key.p.X());
                byte[] puby = EcKey.A(key.p.y, key.p.X());
                result.R(",\"x\":\"" + StringHelper2.UU(pubx) + "\"");
                result.R(",\"y\":\"" + StringHelper2.UU(puby) + "\"");

                byte[] D = EcKey.A(key.p.fzp, key.p.X());

                if (includePrivate)
                {
                    result.R(",\"d\":\"" + StringHelper2.UU(D) + "\"");
                }
            }
            else if (key.gnu == 4)
            {
                // For gnu 4, fzs values 3 to 6 are accepted and any other value throws 283. x
                // comes from Q and d from j.
                result.R("\"kty\":\"OKP\"");

                // key type "crv" https://tools.ietf.org/html/rfc8037#section-3.1
                if (key.gnw.fzs == 3)
                {
                    result.R(",\"crv\":\"Ed25519\"");
                }
                else if (key.gnw.fzs == 4)
                {
                    result.R(",\"crv\":\"Ed448\"");
                }
                else if (key.gnw.fzs == 5)
                {
                    result.R(",\"crv\":\"X25519\"");
                }
                else if (key.gnw.fzs == 6)
                {
                    result.R("");
                }
                else
                {
                    throw new PgpException(283, "Unsupported algorithm.");
                }

                result.R(",\"x\":\"" + StringHelper2.UU(key.gnw.Q) + "\"");

                if (includePrivate)
                {
                    result.R(",\"d\":\"" + StringHelper2.UU(key.gnw.j) + "\"");
                }
            }
            else
            {
                throw new PgpException(288, "Unsupported key algorithm.");
            }

            // Extra members are read only when key.a is non-null and non-empty, and only names
            // starting with "JWK_" are considered.
            if (key.a != null && DictionaryHelper.k(key.a) > 0)
            {
                System.Collections.IEnumerator mapKeys = DictionaryHelper.O(key.a);
                while (mapKeys.MoveNext())
                {
                    string mapKey = (string)mapKeys.Current;
                    if (!mapKey.StartsWith("JWK_", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    // type is wrote in mapKey.
                    int type = (int)StringHelper2.UT(StringHelper2.Cg(mapKey, 4, 5));
                    // The member name comes from Gb(mapKey, 6). kty and the standard names checked
                    // next are skipped so they do not repeat members already written.
                    string key_name = StringHelper2.Gb(mapKey, 6);

                    if ("kty".Equals(key_name))
                    {
                        continue;
                    }
                    if (key.gnu == 1 && ("n".Equals(key_name) || "e".Equals(key_name) || "d".Equals(key_name) || "p".Equals(key_name))
                        || "q".Equals(key_name) || "dp".Equals(key_name) || "dq".Equals(key_name) || "qi".Equals(key_name))
                    {
                        continue;
                    }
                    if (key.gnu == 3 && ("crv".Equals(key_name) || "x".Equals(key_name) || "y".Equals(key_name) || "d".Equals(key_name)))
                    {
                        continue;
                    }
                    // Type code 5 writes a JSON null and 2 writes a quoted value. Any other code
                    // writes the value's text unquoted through the %s placeholders of m.
                    if (type == 5)
                    {
                        // null
                        result.m(",\"%s\":null", key_name);
                        continue;
                    }
                    if (type == 2)
                    {
                        // string
                        result.m(",\"%s\":\"%s\"", key_name, DictionaryHelper.Y(key.a, mapKey));
                        continue;
                    }
                    // Others: 3=int, 4=double
                    result.m(",\"%s\":%s", key_name, DictionaryHelper.Y(key.a, mapKey));
                }
            }
            result.R("}");

            return result.b();
        }

        /// <summary>
        /// Export SubjectPublicKeyInfo and PEM encoded private key in PKCS#8.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string ExportPkcs8(AsymmetricKey key)
        {
            // When key.S() holds, the export goes through ExportPkcs8Encrypted with an empty
            // passphrase, which reads the key through X/H/D/G and passes false to SX and Sl.
            // Otherwise the m/l/U/R accessors are used with true.
            return key.S() ? ExportPkcs8Encrypted(key, "") : ExportPkcs8Unencrypted(key);
        }

        /// <summary>
        /// Export to PEM encoded private key in PKCS#8.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string ExportPkcs8Unencrypted(AsymmetricKey key)
        {
            string pkcs8_pem;
            // Each key type has its own PEM builder (jN, js, SX or Sl); gnu values outside 1 to 4
            // throw 288.
            switch (key.gnu)
            {
                case 1:
                    pkcs8_pem = jN(key.m());
                    break;
                case 2:
                    pkcs8_pem = js(key.l());
                    break;
                case 3:
                    pkcs8_pem = SX(key.U(), true);
                    break;
                case 4:
                    pkcs8_pem = Sl(key.R(), true);
                    break;
                default:
                    throw new PgpException(288, "Cannot export to PKCS8.");
            }

            return pkcs8_pem;
        }

        /// <summary>
        /// Export PEM encoded private key in PKCS#8 with passphrase.
        /// </summary>
        /// <param name="key">Public key</param>
        /// <param name="passphrase">Passphrase to encrypt private key</param>
        /// <returns></returns>
        public static string ExportPkcs8Encrypted(AsymmetricKey key, string passphrase)
        {
            string pkcs8_pem;
            switch (key.gnu)
            {
                case 1:
                    // RSA
                    pkcs8_pem = jN(key.X());
                    break;
                case 2:
                    // DSA
                    pkcs8_pem = js(key.H());
                    break;
                case 3:
                    // ECC
                    pkcs8_pem = SX(key.D(), false);
                    break;
                case 4:
                    // EdDSA
                    pkcs8_pem = Sl(key.G(), false);
                    break;
                default:
                    throw new PgpException(288, "Cannot export to PKCS8.");
            }

            // Only when this check passes is the plain PEM read back as bytes under "PRIVATE KEY",
            // encrypted by EncryptPkcs8 and re-armored as "ENCRYPTED PRIVATE KEY".
            if (!StringHelper2.Ha(passphrase))
            {
                // Export without encryption.
                return pkcs8_pem;
            }

            // Export with encryption.
            byte[] pk8_der = StringHelper2.S(StringHelper2.al(pkcs8_pem), "PRIVATE KEY");
            byte[] encbin = EncryptPkcs8(passphrase, pk8_der);
            return StringHelper2.aU(StringHelper2.l(encbin, "ENCRYPTED PRIVATE KEY"));
        }

        /// <summary>
        /// PEM encoded private key in PKCS#1.
        /// </summary>
        /// <param name="key">Public key to export</param>
        /// <returns></returns>
        public static string ExportPkcs1(AsymmetricKey key)
        {
            string pkcs1_pem;

            // Only gnu 1 and 2 have a PKCS#1 form here; every other type throws 288.
            if (key.gnu == 1)
            {
                // RSA
                pkcs1_pem = jg(key.m());
            }
            else if (key.gnu == 2)
            {
                // DSA
                pkcs1_pem = jM(key.l());
            }
            else
            {
                throw new PgpException(288, "Cannot export to PKCS#1.");
            }

            return pkcs1_pem;
        }

        /// <summary>
        /// Export PEM encoded private key in PKCS#1 format (inclusive key type in PEM header.)
        /// </summary>
        /// <param name="key">Public key to export</param>
        /// <param name="passphrase">If (not empty) return passphrase encrypted private key.</param>
        /// <returns></returns>
        public static string ExportTraditionalPem(AsymmetricKey key, string passphrase)
        {
            string pkcs1_pem;
            // Each type first builds its plain PEM. With a passphrase, that PEM is turned back
            // into bytes under its own label and passed with the same label to
            // EncryptPemWithPassword, so the label in both calls must match.
            if (key.gnu == 1)
            {
                // RSA
                System.Security.Cryptography.RSAParameters rsa = key.X();
                if (!StringHelper2.Ha(passphrase))
                {
                    pkcs1_pem = jg(rsa);
                }
                else
                {
                    byte[] encbin = EncryptPemWithPassword(StringHelper2.S(StringHelper2.al(jg(rsa)), "RSA PRIVATE KEY"), "RSA PRIVATE KEY", passphrase);
                    pkcs1_pem = StringHelper2.aU(encbin);
                }
            }
            else if (key.gnu == 2)
            {
                // DSA
                System.Security.Cryptography.DSAParameters dsa = key.H();
                if (!StringHelper2.Ha(passphrase))
                {
                    pkcs1_pem = jM(dsa);
                }
                else
                {
                    byte[] encbin = EncryptPemWithPassword(StringHelper2.S(StringHelper2.al(jM(dsa)), "DSA PRIVATE KEY"), "DSA PRIVATE KEY", passphrase);
                    pkcs1_pem = StringHelper2.aU(encbin);
                }
            }
            else if (key.gnu == 3)
            {
                // ECC
                EcKey ecdsa = key.D();
                if (!StringHelper2.Ha(passphrase))
                {
                    pkcs1_pem = jC(ecdsa);
                }
                else
                {
                    byte[] encbin = EncryptPemWithPassword(StringHelper2.S(StringHelper2.al(jC(ecdsa)), "EC PRIVATE KEY"), "EC PRIVATE KEY", passphrase);
                    pkcs1_pem = StringHelper2.aU(encbin);
                }
            }
            else
            {
                // EC goes through jC with the "EC PRIVATE KEY" label; any other type, including
                // gnu 4, throws 288.
                throw new PgpException(288, "Cannot export to PKCS#1.");
            }
            return pkcs1_pem;
        }

        /// <summary>
        /// Export in OpenSSH key format (PEM is one line text,  RFC4716, SSH2 and so...)
        /// </summary>
        /// <param name="key">Public key to export</param>
        /// <param name="bPubKey">If true, only public key.</param>
        /// <param name="lineLen">PEM line length (No effect for some format types.)</param>
        /// <param name="keyComment">Key comment</param>
        /// <returns></returns>
        public static string ExportSshPublicKey(AsymmetricKey key, bool bPubKey, int lineLen, string keyComment)
        {
            // A null comment becomes "", so the Length check at the end and the armor call never
            // see null.
            if (keyComment == null)
            {
                keyComment = "";
            }
            // The blob is built once and shared by both output forms. RSA writes the type name,
            // exponent and modulus; gnu 2 writes a string, then P, Q, G and Y; EC writes the type
            // name, curve name and point; EdDSA writes the type name and Q.
            BitBuffer OpenSSH = new BitBuffer();
            if (key.gnu == 1)
            {
                OpenSSH.CG("ssh-rsa");
                OpenSSH.CV(key.gnv.Exponent);
                OpenSSH.CV(key.gnv.Modulus);
            }
            else if (key.gnu == 2)
            {
                OpenSSH.CG("");
                OpenSSH.CV(key.t.P);
                OpenSSH.CV(key.t.Q);
                OpenSSH.CV(key.t.G);
                OpenSSH.CV(key.t.Y);
            }
            else if (key.gnu == 3)
            {
                if (key.p.c() == 0)
                {
                    OpenSSH.CG("ecdsa-sha2-nistp256");
                }
                else if (key.p.c() == 1)
                {
                    OpenSSH.CG("ecdsa-sha2-nistp384");
                }
                else if (key.p.c() == 2)
                {
                    OpenSSH.CG("ecdsa-sha2-nistp521");
                }
                else
                {
                    throw new PgpException(288, "Unsupported key algorithm");
                }
                OpenSSH.CG(CurveIdResolver.N(key.p.c()));
                // A new EcKey gets the curve id, and the coordinates are passed through EcKey.A
                // against its own X(). Its D(false) result becomes the point field of the blob.
                EcKey native = new EcKey();
                native.fzs = key.p.c();
                native.fzq = EcKey.A(key.p.fzq, native.X());
                native.y = EcKey.A(key.p.y, native.X());
                OpenSSH.CV(native.D(false));
            }
            else if (key.gnu == 4)
            {
                if (key.gnw.c() == 3)
                {
                    OpenSSH.CG("ssh-ed25519");
                }
                else if (key.gnw.c() == 4)
                {
                    OpenSSH.CG("ssh-ed448");
                }
                else
                {
                    throw new PgpException(288, "Invalid EdDSA algorithm.");
                }
                OpenSSH.CV(key.gnw.Q);
            }
            else
            {
                throw new PgpException(288, "Unsupported key algorithm");
            }

            // With bPubKey, the blob is armored as "SSH2 PUBLIC KEY" using the given lineLen and
            // comment. lineLen has no effect on the one-line form below.
            if (bPubKey)
            {
                // SSH2 (RFC4716) format
                return StringHelper2.aU(StringHelper2.l(OpenSSH.J(), "SSH2 PUBLIC KEY", 4, lineLen, keyComment));
            }

            string pubopenssh = "";

            // Unsupported ids already threw while the blob was built, so this chain always finds a
            // prefix for the types that reach it.
            if (key.gnu == 1)
            {
                // RSA
                pubopenssh = "ssh-rsa ";
            }
            else if (key.gnu == 2)
            {
                // DSA
                pubopenssh = "ssh-dss ";
            }
            else if (key.gnu == 3)
            {
                // ECC
                if (key.p.c() == 0)
                {
                    // SSH_CURVE_NISTP256
                    pubopenssh = "ecdsa-sha2-nistp256 ";
                }
                else if (key.p.c() == 1)
                {
                    // SSH_CURVE_NISTP384
                    pubopenssh = "ecdsa-sha2-nistp384 ";
                }
                else if (key.p.c() == 2)
                {
                    // SSH_CURVE_NISTP521
                    pubopenssh = "ecdsa-sha2-nistp521 ";
                }
            }
            else if (key.gnu == 4)
            {
                // EdDSA
                if (key.gnw.c() == 3)
                {
                    pubopenssh = "ssh-ed25519 ";
                }
                else if (key.gnw.c() == 4)
                {
                    pubopenssh = "ssh-ed448 ";
                }
            }
            // CRLFs are removed so the Base64 text stays on one line. The result is the prefix,
            // the Base64 text, then a space and the comment when the comment is non-empty.
            pubopenssh += StringHelper2.Uz(StringHelper2.R(OpenSSH.J())).Replace("\r\n", "");
            if (keyComment.Length > 0)
            {
                pubopenssh += " " + keyComment;
            }
            return pubopenssh;
        }

        /// <summary>
        /// Export the private key in SSH2 (SSH.COM) encrypted private key format.
        /// </summary>
        /// <param name="key">Public key to export.</param>
        /// <param name="lineLen">wordwrapped at line length characters. If 0, no wordwrapping</param>
        /// <param name="keyComment">Key comment written to the PEM header.</param>
        /// <param name="passphrase">encrypted using the supplied password.</param>
        /// <returns>the SSH key</returns>
        public static string ExportSshEncryptedKey(AsymmetricKey key, int lineLen, string keyComment, string passphrase)
        {
            // A null comment becomes "" before it reaches the armor call.
            if (keyComment == null)
            {
                keyComment = "";
            }

            // The body starts with a zero word. After every field is added, contents.l(0,
            // contents.U()) runs, so it must stay after the last append to see the final U()
            // value.
            BitBuffer contents = new BitBuffer();
            contents.CI(0);

            // RSA fields go in the order e, d, n, InverseQ, q, p, each preceded by its size in
            // bits as 8 times its byte length; a 256-byte modulus gives 2048. Every component must
            // be non-null because its Length is read.
            if(key.gnu == 1)
            {
                // RSA
                contents.CI(8 * key.gnv.Exponent.Length);
                contents.b(key.gnv.Exponent);
                contents.CI(8 * key.gnv.D.Length);
                contents.b(key.gnv.D);
                contents.CI(8 * key.gnv.Modulus.Length);
                contents.b(key.gnv.Modulus);
                contents.CI(8 * key.gnv.InverseQ.Length);
                contents.b(key.gnv.InverseQ);
                contents.CI(8 * key.gnv.Q.Length);
                contents.b(key.gnv.Q);
                contents.CI(8 * key.gnv.P.Length);
                contents.b(key.gnv.P);
            }
            else if (key.gnu == 2)
            {
                // gnu 2 writes an extra zero, then P, G, Q, Y and X, each with the same bit-length
                // prefix.
                contents.CI(0);
                // DSA
                contents.CI(8 * key.t.P.Length);
                contents.b(key.t.P);
                contents.CI(8 * key.t.G.Length);
                contents.b(key.t.G);
                contents.CI(8 * key.t.Q.Length);
                contents.b(key.t.Q);
                contents.CI(8 * key.t.Y.Length);
                contents.b(key.t.Y);
                contents.CI(8 * key.t.X.Length);
                contents.b(key.t.X);
            }
            else if (key.gnu == 3)
            {
                // ECC
                contents.CI(1);
                // EC writes 1, the curve name for fzs, and only the private scalar fzp with its
                // bit length, so no point is stored. EdDSA keys fall through to the 288 error.
                contents.CG(CurveIdResolver.N(key.p.fzs));
                contents.CI(8 * key.p.fzp.Length);
                contents.b(key.p.fzp);
            }
            else
            {
                throw new PgpException(288, "Unsupported key algorithm");
            }
            contents.l(0, contents.U());

            BitBuffer totalkey = new BitBuffer();

            // The algorithm strings are fixed per type and go into the header unencrypted.
            string keyAlgorithm = "";
            if (key.gnu == 1)
            {
                // RSA
                keyAlgorithm = "if-modn{sign{rsa-pkcs1-sha1},encrypt{rsa-pkcs1v2-oaep}}";
            }
            else if (key.gnu == 2)
            {
                // DSA
                keyAlgorithm = "dl-modp{sign{dsa-nist-sha1},dh{plain}}";
            }
            else if (key.gnu == 3)
            {
                // ECC
                keyAlgorithm = "ec-modp";
            }

            // Any non-empty passphrase selects 3des-cbc; the passphrase must be non-null because
            // its Length is read.
            string passphraseAlgorithm = (passphrase.Length > 0) ? "3des-cbc" : "none";

            // SSH2 private key file header (magic number)
            totalkey.CI(0x3F6FF9EB);
            totalkey.CI(0);
            totalkey.CG(keyAlgorithm);
            totalkey.CG(passphraseAlgorithm);

            // Only the body is encrypted; the header with the magic value and algorithm names
            // stays in plain form.
            byte[] bin = contents.J();

            if (passphrase.Length > 0)
            {
                bin = EncryptWithTripleDes(bin, passphrase, null, true);
            }

            totalkey.CV(bin);
            // This runs after CV adds the body, so U() here covers the whole file.
            totalkey.l(4, totalkey.U());

            // Armored as "SSH2 ENCRYPTED PRIVATE KEY", wrapped at lineLen, with keyComment placed
            // in the header.
            return StringHelper2.aU(StringHelper2.l(totalkey.J(), "SSH2 ENCRYPTED PRIVATE KEY", 4, lineLen, keyComment));
        }

        /// <summary>
        /// OpenSSH PEM private key.
        /// </summary>
        /// <param name="key">Public key to export.</param>
        /// <param name="passphrase">Passphrase to encrypt private key.</param>
        /// <param name="comment">Key comment.</param>
        /// <returns></returns>
        public static string ExportOpenSshPrivateKey(AsymmetricKey key, string passphrase, string comment)
        {
            // Encoding is delegated to EncodeOpenSshPrivateKey with the cipher name "aes256-cbc"
            // and the value 16, and the bytes are armored as "OPENSSH PRIVATE KEY".
            string PEM = StringHelper2.aU(StringHelper2.l(EncodeOpenSshPrivateKey(key, passphrase, comment, "aes256-cbc", 16), "OPENSSH PRIVATE KEY"));
            return PEM;
        }

        /// <summary>
        /// Export the private key as a raw key blob.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] ExportPrivateKeyBlob(AsymmetricKey key)
        {
            // Fails with 271 unless key.S() holds; this check comes before any type check.
            if (!key.S())
            {
                throw new PgpException(271, "Cannot export the private key.");
            }

            byte[] ret;
            if (key.c())
            {
                // RSA
                System.Security.Cryptography.RSAParameters pub = key.X();
                ByteBuffer2 eater = new ByteBuffer2();
                // RSAParameters is a struct, so pub is a copy, and RandomSource.CA changes only
                // this local, not key.gnv.
                RandomSource.CA(ref pub);
                // The bit size comes from the modulus length; for example, 256 bytes gives 2048.
                int bits = pub.Modulus.Length * 8;
                // ImportKeyBlob reads this layout back: HashType.gfg, the bit size, and the byte
                // lengths of exponent, modulus, P and Q as 4-byte fields, then the four values. D
                // and the CRT values are not written.
                eater.q(HashType.gfg);
                eater.q(StringHelper2.Gl(bits, 4));
                eater.q(StringHelper2.Gl(pub.Exponent.Length, 4));
                eater.q(StringHelper2.Gl(pub.Modulus.Length, 4));
                eater.q(StringHelper2.Gl(pub.P.Length, 4));
                eater.q(StringHelper2.Gl(pub.Q.Length, 4));
                eater.q(pub.Exponent);
                eater.q(pub.Modulus);
                eater.q(pub.P);
                eater.q(pub.Q);
                ret = eater.b();
            }
            else
            {
                // EC
                if (key.Y())
                {
                    // EC blobs come from EcKey.I with true and false; a key for which Y() is false
                    // throws 288 instead.
                    ret = EcKey.I(key.D(), true, false);
                }
                else
                {
                    throw new PgpException(288, "Cannot export the key: The public key algorithm is not supported.");
                }
            }

            return ret;
        }
        #endregion

        #region Private common functions

        // BER for SubjectPublicKeyInfo
        public static string GetPublicKeyOid(int keyAlgorithm)
        {
            // Only 1 and 3 are mapped, to HashType.y and HashType.gfq. Every other value raises
            // CryptographicException rather than PgpException.
            string OID;
            if (keyAlgorithm == 1)
            {
                // RSA
                OID = HashType.y;
            }
            else if (keyAlgorithm == 3)
            {
                // EC
                OID = HashType.gfq;
            }
            else
            {
                throw new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm.");
            }
            return OID;
        }

        /// <summary>
        /// Imports a key from a raw key blob (RSA or EC).
        /// </summary>
        /// <param name="keyband">Raw key blob.</param>
        /// <returns></returns>
        /// <exception cref="System.Security.Cryptography.CryptographicException"></exception>
        public static AsymmetricKey ImportKeyBlob(byte[] keyband)
        {
            // The first 4 bytes are read as text and tested for an "RSA" prefix, then an "EC"
            // prefix; anything else raises CryptographicException.
            AsymmetricKey key = new AsymmetricKey();
            string magic = StringHelper2.CR(keyband, 0, 4);
            if (magic.StartsWith("RSA", StringComparison.Ordinal))
            {
                key.gnu = 1;
                // The tag sits at offset 0 and the skipped bit size at 4. Offsets 8, 12, 16 and 20
                // hold the lengths of E, N, P and Q, with data from 24; E_len 3 and N_len 256 put
                // the exponent at 24-26, the modulus at 27-282 and P from 283.
                int ofs = 4;
                // Skip the key size in bits.
                ofs += 4;
                int E_len = (int)StringHelper2.Ck(keyband, ofs, 4);
                ofs += 4;
                int N_len = (int)StringHelper2.Ck(keyband, ofs, 4);
                ofs += 4;
                int P_len = (int)StringHelper2.Ck(keyband, ofs, 4);
                ofs += 4;
                int Q_len = (int)StringHelper2.Ck(keyband, ofs, 4);
                ofs += 4;

                // Array.Copy throws when a stated length runs past the end of keyband, so a
                // truncated blob fails with an exception rather than yielding a short key.
                key.gnv.Exponent = new byte[E_len];
                System.Array.Copy(keyband, ofs, key.gnv.Exponent, 0, E_len);
                ofs += E_len;
                key.gnv.Modulus = new byte[N_len];
                System.Array.Copy(keyband, ofs, key.gnv.Modulus, 0, N_len);
                ofs += N_len;
                key.gnv.P = new byte[P_len];
                System.Array.Copy(keyband, ofs, key.gnv.P, 0, P_len);
                ofs += P_len;
                key.gnv.Q = new byte[Q_len];
                System.Array.Copy(keyband, ofs, key.gnv.Q, 0, Q_len);

                // RSA parameter field for PKCS#1
                RandomSource.CA(ref key.gnv);

                // Only E, N, P and Q come from the blob. RandomSource.CA and then
                // ManagedRsaProvider.S both take key.gnv by ref, and the provider object is
                // discarded once the key is returned.
                ManagedRsaProvider rsaKey = new ManagedRsaProvider();
                rsaKey.S(ref key.gnv);
                return key;
            }
            else if (magic.StartsWith("EC", StringComparison.Ordinal))
            {
                key.gnu = 3;
                // EC blobs are handed whole, tag included, to key.p.b.
                key.p.b(keyband);
                return key;
            }

            throw new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm.");
        }
        #endregion
    }
}
