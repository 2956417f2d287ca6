/*
 * Reads, writes, encrypts and decrypts private keys held as a text S-expression, optionally after
 * a "Key:" header line, for RSA, DSA, ECC and ElGamal keys. Reading runs ParseKeyData, then
 * ParseExpression, then SetKeyValue, which fill the per-algorithm fields; tokens inside a
 * "protected" list are kept raw in protectionParameters. UnprotectKey later decodes those tokens,
 * derives a key from the passphrase and parses the decrypted secret list back into the same
 * fields. Writing runs the other way: SetKeyMaterial loads values, ProtectKey or
 * ExportOpenPgpNative fills protectionParameters, and WriteKey emits line-wrapped text. The fields
 * are shared across these calls, so keyType and the ECC curve must be set before any secret value
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace QueryRewriting
{
    internal sealed class PrivateKeyEncoder : Asn1Base
    {
        /// <summary>
        /// Values stored in keyType. 0 means no key is loaded, and WriteKey and GetCanonicalKey
        /// then emit no algorithm list at all.
        /// </summary>
        private const int KeyTypeRsa = 1;
        private const int KeyTypeDsa = 2;
        private const int KeyTypeEcc = 3;
        private const int KeyTypeElGamal = 4;

        /// <summary>
        /// Only the field that matches keyType is meaningful. The other three keep whatever an
        /// earlier key left in them.
        /// </summary>
        private RSAParameters rsaParameters;
        private DSAParameters dsaParameters;
        private ElGamalKeyParams elGamalParameters;
        private EcKey eccKey;
        private int keyType;
        /// <summary>
        /// 0, 1 and 2 are the CBC, 256-bit CBC and OCB schemes that UnprotectKey sets from the mode
        /// string; 3 is the openpgp-native layout. ProtectKey and WriteProtection choose their
        /// branch from this value.
        /// </summary>
        private int protectionMode;
        /// <summary>
        /// Uses the same unit as PgpHelpers.GetNowUnixTime. 0 means the current time is used
        /// whenever a date is written.
        /// </summary>
        private long creationTime;
        /// <summary>
        /// Raw tokens of the protected list, in the order that the readers and writers index them.
        /// When the list is empty the key counts as unprotected.
        /// </summary>
        private List<byte[]> protectionParameters = new List<byte[]>();
        /// <summary>
        /// Parallel lists: the name at index i belongs with the value at index i. AddAttribute,
        /// CopyFrom and the writers keep the two lists the same length.
        /// </summary>
        private StringList3 extraNames = new StringList3();
        private StringList3 extraValues = new StringList3();
        /// <summary>
        /// Holds the curve text as it appeared in the file or as PrepareCurveInfo spells it.
        /// eccKey.fzs holds the matching numeric id.
        /// </summary>
        private TextBuilder2 curveName = new TextBuilder2();
        private TextBuilder2 flags = new TextBuilder2();
        /// <summary>
        /// Set only by ImportPrivateKey and CopyFrom, and read only when building error messages.
        /// </summary>
        private TextBuilder2 fileName = new TextBuilder2();
        /// <summary>
        /// Holds the date text. GetCanonicalKey includes it, so it becomes part of both the OCB
        /// associated data and the SHA-1 input.
        /// </summary>
        private TextBuilder2 protectedAt = new TextBuilder2();

        public PrivateKeyEncoder()
        {
            keyType = 0;
            protectionMode = 0;
            creationTime = 0L;
        }

        public int GetKeyType()
        {
            return keyType;
        }

        /// <summary>
        /// ProtectKey reads this value. It treats 3, and any value while CryptoSettings.evv is set,
        /// as 0.
        /// </summary>
        public void SetProtectionMode(int mode)
        {
            protectionMode = mode;
        }

        /// <summary>
        /// Runs CopyRsa from the stored parameters into the caller's struct. The instance's own
        /// fields stay unchanged. The other three Import methods do the same for their algorithm.
        /// </summary>
        public void ImportRsa(ref RSAParameters parameters)
        {
            CopyRsa(rsaParameters, ref parameters);
        }

        public void ImportDsa(ref DSAParameters parameters)
        {
            CopyDsa(dsaParameters, ref parameters);
        }

        public void ImportEcc(ref EcKey key)
        {
            CopyEcc(eccKey, ref key);
        }

        public void ImportElGamal(ref ElGamalKeyParams parameters)
        {
            CopyElGamal(elGamalParameters, ref parameters);
        }

        /// <summary>
        /// Stores the time that AppendCreationDate writes for "Created:" and for protected-at.
        /// </summary>
        public void SetCreationTime(long time)
        {
            creationTime = time;
        }

        /// <summary>
        /// Clears the protection tokens, the extra attributes, the curve text, the flags and the
        /// counters. fileName and the algorithm fields are left alone; ParseExpression replaces the
        /// algorithm fields once it reads the algorithm name.
        /// </summary>
        public void Reset()
        {
            protectionParameters.Clear();
            extraNames.t();
            protectedAt.c();
            extraValues.t();
            curveName.c();
            flags.c();
            keyType = 0;
            protectionMode = 0;
            creationTime = 0L;
        }

        /// <summary>
        /// Records the path for error messages, then reads the file into a buffer. S() supplies the
        /// byte count that is passed to the parser.
        /// </summary>
        public void ImportPrivateKey(string path)
        {
            TextBuilder2 data = new TextBuilder2();
            fileName.V(path);
            PgpHelpers.ReadFileInto(path, data);
            ParseKeyData(data.Y(), data.S());
        }

        /// <summary>
        /// Accepts either a bare S-expression starting with '(' or header lines of the form "Name:
        /// value". In the second case parsing starts after the colon of the header whose name
        /// matches "key". For example, "Created: x\nKey: (private-key ..." begins parsing at "
        /// (private-key ...".
        /// </summary>
        public void ParseKeyData(byte[] data, int length)
        {
            Reset();
            int pos = 0;
            // Skips leading spaces (byte 32); there must be at least one non-space byte to stop
            // on.
            while (data[pos] == 32)
            {
                pos++;
            }
            if (data[pos] != 40)
            {
                TextBuilder2 line = new TextBuilder2();
                for (; pos < length; pos++)
                {
                    byte current = data[pos];
                    // A colon (58) ends a header name only when it is not preceded by a backslash
                    // (92) and is not at offset 0. Such colons fall through to the else branch and
                    // become part of the name.
                    if (current == 58 && pos > 0 && data[pos - 1] != 92)
                    {
                        // A header whose name does not match discards only the colon. The value
                        // bytes that follow are appended to the same buffer until the newline
                        // clears it.
                        if (line.yU("key"))
                        {
                            pos++;
                            break;
                        }
                    }
                    else if (current == 10)
                    {
                        // A newline (10) begins a new header, so the name comparison always sees
                        // one line's text.
                        line.c();
                    }
                    else
                    {
                        line.N(current);
                    }
                }
            }
            // Passes the rest of the buffer as an offset and length. ParseExpression stops when
            // the outer list closes, so any bytes after it are ignored.
            ParseExpression(data, pos, length - pos);
        }

        /// <summary>
        /// Turns the raw protection tokens into a decrypted secret list and merges its values into
        /// the current key fields. ParseKeyData must run first, because keyType and the ECC curve
        /// come from the outer expression.
        /// </summary>
        public void UnprotectKey(string passphrase)
        {
            TextBuilder2 message = new TextBuilder2();
            int count = protectionParameters.Count;
            // An unprotected key needs no passphrase. Passing a non-empty passphrase for such a
            // key raises an error rather than being ignored.
            if (count == 0)
            {
                if (!PgpHelpers.IsNullOrEmpty(passphrase))
                {
                    throw new PgpException(148, "The key is not protected with passphrase.");
                }
                return;
            }
            // The non-native layout needs six tokens: mode, hash name, salt, iteration count,
            // nonce and ciphertext. They are what ParseExpression collects from "(protected mode
            // ((sha1 #salt# \"count\")#nonce#)#ciphertext#)", and also what ProtectKey stores.
            if (count < 6)
            {
                message.V("Unsupported key protection parameters. Parameter count: ");
                message.J(count);
                message.R(". Encryption mode: ");
                message.U(protectionParameters[0]);
                message.R(". Private key file: ");
                message.R(fileName.b());
                throw new PgpException(148, message.b());
            }
            string mode = StringHelper2.Uz(protectionParameters[0]);
            string hashName = StringHelper2.Uz(protectionParameters[1]);
            // In the native layout, index 1 holds a list name rather than a hash name. This branch
            // therefore has to run before the sha1 check below.
            if (mode.Equals("openpgp-native"))
            {
                protectionMode = 3;
                UnprotectOpenPgpNative(passphrase);
                return;
            }
            if (!hashName.Equals("sha1"))
            {
                message.V("Unsupported key protection hash algorithm: ");
                message.R(hashName);
                message.R(". Encryption mode: ");
                message.R(mode);
                message.R(". Private key file: ");
                message.R(fileName.b());
                throw new PgpException(148, message.b());
            }
            // S2K type 3 and hash id 2 are the values ProtectKey writes together with the "sha1"
            // name. The iteration count arrives as decimal text; the surrounding quotes were
            // already removed by the parser.
            int hashAlgorithm = 2;
            ByteBuffer3 salt = new ByteBuffer3();
            ByteBuffer3 nonce = new ByteBuffer3();
            ByteBuffer3 encrypted = new ByteBuffer3();
            byte[] value = protectionParameters[2];
            // DecodeValue accepts both the '#'-wrapped text read from a file and the raw bytes
            // that ProtectKey stores directly.
            DecodeValue(value, value.Length, salt);
            int iterations = int.Parse(StringHelper2.Uz(protectionParameters[3]));
            value = protectionParameters[4];
            DecodeValue(value, value.Length, nonce);
            value = protectionParameters[5];
            DecodeValue(value, value.Length, encrypted);
            ByteBuffer3 key = new ByteBuffer3();
            S2kSpecifier s2k = new S2kSpecifier();
            s2k.SetParametersWithSalt(3, hashAlgorithm, iterations, salt.c(), salt.J());
            TextBuilder2 plain = new TextBuilder2();
            try
            {
                if (mode.Equals("openpgp-s2k3-ocb-aes"))
                {
                    // protectionMode is set from the mode string, so a later ProtectKey
                    // re-encrypts with the same scheme.
                    protectionMode = 2;
                    s2k.DeriveKey(key, passphrase, 128);
                    DecryptOcb(key, nonce, encrypted, plain);
                }
                else if (mode.Equals("openpgp-s2k3-sha1-aes-cbc"))
                {
                    protectionMode = 0;
                    s2k.DeriveKey(key, passphrase, 128);
                    DecryptCbc(7, key, nonce, encrypted, plain);
                }
                else if (mode.Equals("openpgp-s2k3-sha1-aes256-cbc"))
                {
                    protectionMode = 1;
                    s2k.DeriveKey(key, passphrase, 256);
                    DecryptCbc(9, key, nonce, encrypted, plain);
                }
                else
                {
                    // This is thrown inside the try, so the catch below re-wraps it as a "Cannot
                    // decrypt private key" error.
                    throw new PgpException(148, "Unsupported key protection mode.");
                }
            }
            catch (Exception ex)
            {
                message.V("Cannot decrypt private key");
                if (fileName.S() > 0)
                {
                    message.R(" file ");
                    message.R(fileName.b());
                }
                message.R(": ");
                message.R(PgpException.D(ex));
                throw new PgpException(148, message.b());
            }
            // The plaintext must have the shape of WriteSecretPart output: at least 12 bytes,
            // starting with "(((". Bytes that decrypted to anything else are reported as error
            // 122.
            if (plain.S() < 12 || plain.RB(0) != '(' || plain.RB(1) != '(' || plain.RB(2) != '(')
            {
                throw new PgpException(122, PgpHelpers.GetErrorText(122));
            }
            // The secret list carries no algorithm name, so the keyType from the outer parse
            // decides where d, p, q, u or x land. The trailing "(4:hash ...)" list sits at depth
            // 2, which SetKeyValue never receives.
            ParseExpression(plain.Y(), 0, plain.S());
        }

        /// <summary>
        /// Builds fresh protection tokens by encrypting the secret values under the passphrase;
        /// with an empty passphrase it removes protection. Salt and IV are random on every call, so
        /// the same key and passphrase give different output each time.
        /// </summary>
        public void ProtectKey(string passphrase)
        {
            // Mode 3 is never produced here. It becomes 0, and any mode becomes 0 while
            // CryptoSettings.evv is set.
            int mode = protectionMode;
            if (mode == 3 || CryptoSettings.evv)
            {
                mode = 0;
            }
            bool useCbc = mode == 0 || mode == 1;
            // Clears protected-at and the extra attributes, and rebuilds the curve text and flags
            // from the curve id. This happens before any encryption, so the written key and the
            // data fed to GetCanonicalKey describe the curve identically.
            PrepareCurveInfo();
            // With no passphrase the token list is emptied, and WriteKey then writes a plain
            // private-key list that includes the secret values.
            if (passphrase == null || passphrase.Length == 0)
            {
                protectionParameters.Clear();
                return;
            }
            // protected-at has to be set before WriteSecretPart and EncryptOcb run, because
            // GetCanonicalKey includes it in the hashed data and in the associated data.
            UpdateProtectedAt();
            byte[] salt = new byte[8];
            // CBC takes a 16-byte IV. OCB takes a 12-byte nonce.
            byte[] iv = useCbc ? new byte[16] : new byte[12];
            int iterations = 7695360;
            CryptoEngine.FillRandom(salt, 0, salt.Length);
            CryptoEngine.FillRandom(iv, 0, iv.Length);
            ByteBuffer3 secret = new ByteBuffer3();
            WriteSecretPart(secret, useCbc);
            // CBC runs with PaddingMode.None, so the secret text is padded with random bytes up to
            // a multiple of 16. For example, 150 bytes receive 10 more and become 160. The padding
            // lies after the final ')', where ParseExpression has already stopped at depth 0.
            if (useCbc && secret.J() % 16 != 0)
            {
                secret.F(CryptoEngine.RandomBytes(16 - secret.J() % 16));
            }
            ByteBuffer3 key = new ByteBuffer3();
            S2kSpecifier s2k = new S2kSpecifier();
            // Uses the same S2K type, hash id and iteration count that UnprotectKey reads back.
            s2k.SetParametersWithSalt(3, 2, iterations, salt, salt.Length);
            TextBuilder2 encrypted = new TextBuilder2();
            try
            {
                s2k.DeriveKey(key, passphrase, mode == 1 ? 256 : 128);
                if (useCbc)
                {
                    // Cipher id 9 with a 256-bit key is used for mode 1, and id 7 with a 128-bit
                    // key otherwise. This matches UnprotectKey's mapping of the mode strings.
                    EncryptCbc(mode == 1 ? 9 : 7, key, iv, secret, encrypted);
                }
                else
                {
                    EncryptOcb(key, iv, secret, encrypted);
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(ex);
            }
            // The token order mirrors what UnprotectKey and WriteProtection index: [0] mode, [1]
            // hash name, [2] salt, [3] iteration text, [4] IV or nonce, [5] ciphertext. Salt and
            // IV are stored raw; WriteProtection renders them in '#' form.
            protectionParameters.Clear();
            if (mode == 1)
            {
                protectionParameters.Add(StringHelper2.aG(""));
            }
            else if (mode == 2)
            {
                protectionParameters.Add(StringHelper2.aG("openpgp-s2k3-ocb-aes"));
            }
            else
            {
                protectionParameters.Add(StringHelper2.aG("openpgp-s2k3-sha1-aes-cbc"));
            }
            protectionParameters.Add(StringHelper2.aG("sha1"));
            protectionParameters.Add(salt);
            protectionParameters.Add(StringHelper2.aG(iterations.ToString()));
            protectionParameters.Add(iv);
            protectionParameters.Add(encrypted.Y());
        }

        /// <summary>
        /// Loads a key whose secret part is kept in the OpenPGP packet form (encrypted bytes,
        /// checksum, S2K settings) and records it as mode 3, so WriteKey emits an
        /// openpgp-private-key block.
        /// </summary>
        public void ExportOpenPgpNative(int version, int algorithm, object key, byte[] checksum, int usage, int symmetricAlgorithm, byte[] iv, S2kSpecifier s2k, byte[] encrypted)
        {
            SetProtectionMode(3);
            SetKeyMaterial(key);
            // Layout: [0] "openpgp-native", [1] version, [2] algorithm name, [3] encrypted secret,
            // [4] checksum, [5] usage, [6] cipher, [7] IV, [8] S2K type, [9] hash, [10] salt, [11]
            // count. WriteProtection reads these fixed indexes. Parsing the written text back
            // produces a different token order, which UnprotectOpenPgpNative handles.
            protectionParameters.Clear();
            protectionParameters.Add(StringHelper2.al("openpgp-native"));
            protectionParameters.Add(StringHelper2.al(version.ToString()));
            if (keyType == KeyTypeRsa)
            {
                protectionParameters.Add(StringHelper2.al("RSA"));
            }
            else if (keyType == KeyTypeDsa)
            {
                protectionParameters.Add(StringHelper2.al("DSA"));
            }
            else if (keyType == KeyTypeElGamal)
            {
                protectionParameters.Add(StringHelper2.al("ELG"));
            }
            else if (keyType == KeyTypeEcc)
            {
                // Maps the ECC algorithm id to the name written after "algo". Any id not listed
                // throws error 112.
                switch (algorithm)
                {
                    case 18:
                        protectionParameters.Add(StringHelper2.al("ECDH"));
                        break;
                    case 19:
                        protectionParameters.Add(StringHelper2.al("ECDSA"));
                        break;
                    case 22:
                        protectionParameters.Add(StringHelper2.al("EDDSA"));
                        break;
                    case 25:
                        protectionParameters.Add(StringHelper2.al("X25519"));
                        break;
                    case 26:
                        protectionParameters.Add(StringHelper2.al("X448"));
                        break;
                    case 27:
                        protectionParameters.Add(StringHelper2.al("ED25519"));
                        break;
                    case 28:
                        protectionParameters.Add(StringHelper2.al("ED448"));
                        break;
                    default:
                        throw new PgpException(112, "Unsupported ECC algorithm.");
                }
            }
            protectionParameters.Add(encrypted);
            // A two-byte checksum is stored as decimal text produced through Ux and ac. Any other
            // length, including null, is stored as "0".
            if (checksum != null && checksum.Length == 2)
            {
                long sum = StringHelper2.ac(StringHelper2.Ux(checksum));
                protectionParameters.Add(StringHelper2.al(sum.ToString()));
            }
            else
            {
                protectionParameters.Add(StringHelper2.al("0"));
            }
            // Usage ids 0, 254, 255 and 253 map to names. Any other id is written as an empty
            // name.
            string usageName = "";
            if (usage == 0)
            {
                usageName = "none";
            }
            else if (usage == 254)
            {
                usageName = "sha1";
            }
            else if (usage == 255)
            {
                usageName = "checksum";
            }
            else if (usage == 253)
            {
                usageName = "aead";
            }
            protectionParameters.Add(StringHelper2.al(usageName));
            string cipherName = PgpHelpers.GetSymmetricName(symmetricAlgorithm);
            // "AES128" is written as "AES". UnprotectOpenPgpNative maps "AES" back before looking
            // up the cipher id.
            if (cipherName.Equals("AES128"))
            {
                cipherName = "AES";
            }
            protectionParameters.Add(StringHelper2.al(cipherName));
            protectionParameters.Add(iv);
            // The S2K type and count are stored as decimal text; the salt and IV are stored as raw
            // bytes.
            protectionParameters.Add(StringHelper2.al(s2k.GetS2kType().ToString()));
            protectionParameters.Add(StringHelper2.al(PgpHelpers.GetHashName(s2k.GetHashAlgorithm())));
            protectionParameters.Add(s2k.GetSalt());
            protectionParameters.Add(StringHelper2.al(s2k.GetCount().ToString()));
        }

        /// <summary>
        /// Writes the key as "Key: (...)" text wrapped at 71 columns, followed by a "Created:"
        /// line. Public values are always written. Secret values appear in plain form only when
        /// there are no protection tokens; otherwise the protected block replaces them.
        /// </summary>
        public void WriteKey(ByteBuffer3 output)
        {
            TextBuilder2 buffer = new TextBuilder2();
            output.Y();
            // Whether the key is written as protected depends only on the token list.
            // protectionMode then picks which protected layout WriteProtection uses.
            bool isProtected = protectionParameters.Count > 0;
            if (isProtected)
            {
                WriteWrapped("Key: (protected-private-key (", output, true);
            }
            else
            {
                WriteWrapped("Key: (private-key (", output, true);
            }
            if (keyType == KeyTypeRsa)
            {
                WriteWrapped("rsa (n ", output, true);
                // WriteInteger normalises each number through RandomSource.CO and writes it
                // '#'-wrapped, giving for example "(n #...#)(e #...#)".
                WriteInteger(rsaParameters.Modulus, buffer, output);
                WriteWrapped(")(e ", output, true);
                WriteInteger(rsaParameters.Exponent, buffer, output);
                if (isProtected)
                {
                    WriteProtection(buffer, output);
                }
                else
                {
                    WriteWrapped(")(d ", output, true);
                    WriteInteger(rsaParameters.D, buffer, output);
                    WriteWrapped(")(p ", output, true);
                    WriteInteger(rsaParameters.P, buffer, output);
                    WriteWrapped(")(q ", output, true);
                    WriteInteger(rsaParameters.Q, buffer, output);
                    WriteWrapped(")(u ", output, true);
                    WriteInteger(rsaParameters.InverseQ, buffer, output);
                    WriteWrapped(")", output, true);
                }
            }
            else if (keyType == KeyTypeDsa)
            {
                WriteWrapped("dsa (p ", output, true);
                WriteInteger(dsaParameters.P, buffer, output);
                WriteWrapped(")(q ", output, true);
                WriteInteger(dsaParameters.Q, buffer, output);
                WriteWrapped(")(g ", output, true);
                WriteInteger(dsaParameters.G, buffer, output);
                WriteWrapped(")(y ", output, true);
                WriteInteger(dsaParameters.Y, buffer, output);
                if (isProtected)
                {
                    WriteProtection(buffer, output);
                }
                else
                {
                    WriteWrapped(")(x ", output, true);
                    WriteInteger(dsaParameters.X, buffer, output);
                    WriteWrapped(")", output, true);
                }
            }
            else if (keyType == KeyTypeEcc)
            {
                WriteWrapped("ecc (curve ", output, true);
                // The curve text is quoted when it contains a space: NIST P-256 is written as
                // "NIST P-256" in quotes and parses back as one token. curveName has to be filled
                // by parsing or by PrepareCurveInfo first.
                WriteAtom(curveName.b(), output, false);
                // flags are written before q and d because SetKeyValue consults them when it reads
                // d.
                if (flags.S() > 0)
                {
                    WriteWrapped(")(flags ", output, true);
                    WriteWrapped(flags.b(), output, true);
                }
                WriteWrapped(")(q ", output, true);
                // For curves that yc or yU select, the point is written as raw bytes prefixed with
                // byte 64 ('@'); other curves use eccKey.D(false). ReadEccKey strips that prefix
                // when reading.
                bool isNative = eccKey.yc() || eccKey.yU();
                TextBuilder2 point = new TextBuilder2();
                if (isNative)
                {
                    point.N((byte)64);
                    point.U(eccKey.Q);
                }
                else
                {
                    byte[] encoded = eccKey.D(false);
                    point.U(encoded);
                }
                WriteHex(point.Y(), buffer, output);
                if (isProtected)
                {
                    WriteProtection(buffer, output);
                }
                else
                {
                    WriteWrapped(")(d ", output, true);
                    if (isNative)
                    {
                        WriteHex(eccKey.j, buffer, output);
                    }
                    else
                    {
                        WriteHex(eccKey.fzp, buffer, output);
                    }
                    WriteWrapped(")", output, true);
                }
            }
            else if (keyType == KeyTypeElGamal)
            {
                WriteWrapped("elg (p ", output, true);
                WriteInteger(elGamalParameters.b, buffer, output);
                WriteWrapped(")(g ", output, true);
                WriteInteger(elGamalParameters.v, buffer, output);
                WriteWrapped(")(y ", output, true);
                WriteInteger(elGamalParameters.W, buffer, output);
                if (isProtected)
                {
                    WriteProtection(buffer, output);
                }
                else
                {
                    WriteWrapped(")(x ", output, true);
                    WriteInteger(elGamalParameters.a, buffer, output);
                    WriteWrapped(")", output, true);
                }
            }
            // Extra attributes and protected-at go inside the outer list, after the algorithm
            // list.
            WriteExtraAttributes(buffer, output);
            WriteWrapped("))", output, true);
            output.Y('\n');
            buffer.c();
            // The scratch buffer is cleared and reused for the date. The output ends with
            // "...))\nCreated: <date>\n".
            AppendCreationDate(buffer);
            output.U("Created: ");
            output.U(buffer.b());
            output.Y('\n');
        }

        /// <summary>
        /// Loads key values from an RSAParameters, DSAParameters, EcKey or ElGamalKeyParams object.
        /// Any other object leaves keyType at 0 with the extra attributes cleared.
        /// </summary>
        public void SetKeyMaterial(object key)
        {
            keyType = 0;
            extraNames.t();
            extraValues.t();
            if (key is RSAParameters)
            {
                keyType = KeyTypeRsa;
                RSAParameters rsa = (RSAParameters)key;
                rsaParameters = default(RSAParameters);
                CopyRsa(rsa, ref rsaParameters);
            }
            else if (key is DSAParameters)
            {
                keyType = KeyTypeDsa;
                DSAParameters dsa = (DSAParameters)key;
                dsaParameters = default(DSAParameters);
                CopyDsa(dsa, ref dsaParameters);
            }
            else if (key is EcKey)
            {
                keyType = KeyTypeEcc;
                EcKey ecc = (EcKey)key;
                // A new EcKey is created before CopyEcc, so the copy never writes into an object
                // shared with the caller.
                eccKey = new EcKey();
                CopyEcc(ecc, ref eccKey);
                // Curves chosen by yU or yc get flags. The t or m group gets "djb-tweak", and its
                // private scalar is passed through HM; the rest get "eddsa". SetKeyValue makes the
                // same HM call when it reads a d value under djb-tweak.
                if (eccKey.yU() || eccKey.yc())
                {
                    if (eccKey.t() || eccKey.m())
                    {
                        StringHelper2.HM(eccKey.j);
                        flags.V("djb-tweak");
                    }
                    else
                    {
                        flags.V("eddsa");
                    }
                }
                else
                {
                    flags.c();
                }
            }
            else if (key is ElGamalKeyParams)
            {
                // ElGamal is refused while CryptoSettings.evv is set; the error text names FIPS
                // compliance.
                if (CryptoSettings.evv)
                {
                    throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                keyType = KeyTypeElGamal;
                ElGamalKeyParams elGamal = (ElGamalKeyParams)key;
                elGamalParameters = new ElGamalKeyParams();
                CopyElGamal(elGamal, ref elGamalParameters);
            }
        }

        /// <summary>
        /// A state machine over S-expression text. It handles bare tokens, quoted strings and
        /// length-prefixed "n:bytes" atoms, and tracks nesting depth. Names at depth 1, 2 and 3
        /// select the format, the algorithm and a field. For example, "(private-key (rsa (n #..#)(e
        /// #..#)))" sets keyType at "rsa", names n at depth 3, and passes "#..#" to SetKeyValue
        /// when ')' closes that list.
        /// </summary>
        private void ParseExpression(byte[] data, int offset, int length)
        {
            const int StateNone = 0;
            const int StateName = 1;
            const int StateValue = 2;
            const int StateProtected = 3;

            int pos = offset;
            while (data[pos] == 32)
            {
                pos++;
            }
            // The expression has to begin with '(' (byte 40) after any leading spaces.
            if (data[pos] != 40)
            {
                throw new PgpException(148, "Cannot decode private key.");
            }
            byte current = 0;
            ByteBuffer3 token = new ByteBuffer3();
            TextBuilder2 message = new TextBuilder2();
            TextBuilder2 name = new TextBuilder2();
            int depth = 0;
            int tokenDepth = 0;
            int state = StateNone;
            // The bound is offset plus length, so a caller can parse a slice of a larger buffer.
            while (pos < offset + length)
            {
                byte previous = current;
                current = data[pos];
                pos++;
                // Inside double quotes (34), bytes go to the token up to the closing quote, with
                // backslash escapes resolved by AppendEscaped. The quotes themselves are not kept,
                // and the token is flushed at the next delimiter.
                if (current == 34)
                {
                    bool escaped = false;
                    while (pos < offset + length)
                    {
                        current = data[pos];
                        pos++;
                        if (current == 34)
                        {
                            break;
                        }
                        if (escaped)
                        {
                            AppendEscaped(current, token);
                            escaped = false;
                        }
                        else if (current == 92)
                        {
                            escaped = true;
                        }
                        else
                        {
                            token.E(current);
                        }
                    }
                }
                else if (current == 58)
                {
                    int size = token.X();
                    token.c(data, pos, size);
                    pos += size;
                    if (state == StateNone)
                    {
                        state = StateName;
                    }
                }
                else if (current == 40)
                {
                    depth++;
                    tokenDepth = depth;
                    if (state != StateProtected)
                    {
                        state = StateNone;
                    }
                    continue;
                }
                else if (current == 41)
                {
                    tokenDepth = depth;
                    depth--;
                }
                else if (current == 32)
                {
                    // A space right after a newline is the continuation indent added by
                    // WriteWrapped. It is skipped so that a value split across lines joins back
                    // together. The second space of a doubled indent, or a space before '(', still
                    // acts as a separator.
                    if (previous == 10 && pos < offset + length && data[pos] != 40)
                    {
                        continue;
                    }
                    if (state == StateNone)
                    {
                        state = StateName;
                    }
                }
                else
                {
                    // CR and LF are dropped inside tokens, so wrapped hex values rejoin without
                    // gaps.
                    if (current == 13 || current == 10)
                    {
                        continue;
                    }
                    token.E(current);
                    continue;
                }

                if (token.J() > 0)
                {
                    if (state == StateName)
                    {
                        // token.m() is applied before the name comparisons below, so they see its
                        // result rather than the raw bytes.
                        token.m();
                        // Only private-key and protected-private-key are accepted as the outer
                        // list name.
                        if (tokenDepth == 1)
                        {
                            if (!token.S("private-key") && !token.S("protected-private-key"))
                            {
                                message.V("Private key format ");
                                message.R(token.S());
                                message.R(" is not supported.");
                                throw new PgpException(148, message.b());
                            }
                        }
                        else if (tokenDepth == 2)
                        {
                            if (token.S("rsa"))
                            {
                                keyType = KeyTypeRsa;
                                rsaParameters = default(RSAParameters);
                            }
                            else if (token.S("dsa"))
                            {
                                keyType = KeyTypeDsa;
                                dsaParameters = default(DSAParameters);
                            }
                            else if (token.S("ecc"))
                            {
                                keyType = KeyTypeEcc;
                                eccKey = new EcKey();
                            }
                            else if (token.S("elg"))
                            {
                                if (CryptoSettings.evv)
                                {
                                    throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                                }
                                keyType = KeyTypeElGamal;
                                elGamalParameters = new ElGamalKeyParams();
                            }
                        }
                        else if (tokenDepth == 3)
                        {
                            // "protected" at depth 3 switches the parser to collecting raw tokens.
                            // The name itself is not added to the list.
                            if (token.S("protected"))
                            {
                                state = StateProtected;
                            }
                        }
                        name.t(token.c(), token.J());
                        if (state == StateName)
                        {
                            state = StateValue;
                        }
                    }
                    else if (state == StateValue)
                    {
                        // Values are applied only at depth 3. Deeper values, such as the contents
                        // of the hash list in decrypted text, are dropped.
                        if (tokenDepth == 3)
                        {
                            SetKeyValue(name, token, message);
                        }
                    }
                    else if (state == StateProtected)
                    {
                        if (current == 41 && tokenDepth == 3)
                        {
                            state = StateNone;
                        }
                        protectionParameters.Add(token.c());
                    }
                    token.Y();
                }
                // Also handles a closing ')' with no pending token, as in "))", so protected state
                // still ends at depth 3.
                if (state == StateProtected && current == 41 && tokenDepth == 3)
                {
                    state = StateNone;
                }
                // Parsing stops when the outer list closes. Trailing bytes, such as CBC padding or
                // a following header line, are never read.
                if (depth == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Routes a depth-3 name and value into the key fields for the current keyType, decoding
        /// '#'-wrapped values. Unrecognised names are kept as text attributes so WriteKey can write
        /// them back.
        /// </summary>
        private void SetKeyValue(TextBuilder2 name, ByteBuffer3 value, TextBuilder2 message)
        {
            if (keyType == KeyTypeRsa)
            {
                if (name.yR("n"))
                {
                    rsaParameters.Modulus = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("e"))
                {
                    rsaParameters.Exponent = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("d"))
                {
                    rsaParameters.D = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("p"))
                {
                    rsaParameters.P = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("q"))
                {
                    rsaParameters.Q = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("u"))
                {
                    rsaParameters.InverseQ = DecodeHexValue(value.c(), value.J());
                }
                else
                {
                    AddAttribute(name, value.S());
                }
            }
            else if (keyType == KeyTypeDsa)
            {
                if (name.yR("p"))
                {
                    dsaParameters.P = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("q"))
                {
                    dsaParameters.Q = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("g"))
                {
                    dsaParameters.G = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("y"))
                {
                    dsaParameters.Y = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("x"))
                {
                    dsaParameters.X = DecodeHexValue(value.c(), value.J());
                }
                else
                {
                    AddAttribute(name, value.S());
                }
            }
            else if (keyType == KeyTypeEcc)
            {
                // curve must come before q and d, because yc and yU, which read fzs, choose how
                // those two values are stored. The original text is kept for writing; the
                // comparisons use the value after m().
                if (name.yR("curve"))
                {
                    curveName.V(value.S());
                    value.m();
                    // Each recognised name gets the numeric id that PrepareCurveInfo maps back to
                    // a name. An unknown curve throws with the original text in the message.
                    if (value.S("nist p-256"))
                    {
                        eccKey.fzs = 0;
                    }
                    else if (value.S("nist p-384"))
                    {
                        eccKey.fzs = 1;
                    }
                    else if (value.S("nist p-521"))
                    {
                        eccKey.fzs = 2;
                    }
                    else if (value.S("ed448"))
                    {
                        eccKey.fzs = 4;
                    }
                    else if (value.S("ed25519"))
                    {
                        eccKey.fzs = 3;
                    }
                    else if (value.S("curve25519"))
                    {
                        eccKey.fzs = 5;
                    }
                    else if (value.S("curve448"))
                    {
                        eccKey.fzs = 6;
                    }
                    else if (value.S("secp256k1"))
                    {
                        eccKey.fzs = 10;
                    }
                    else if (value.S("secp224k1"))
                    {
                        eccKey.fzs = 9;
                    }
                    else if (value.S("secp192k1"))
                    {
                        eccKey.fzs = 8;
                    }
                    else if (value.S("secp160k1"))
                    {
                        eccKey.fzs = 7;
                    }
                    else if (value.S("brainpoolp256r1"))
                    {
                        eccKey.fzs = 14;
                    }
                    else if (value.S("brainpoolp384r1"))
                    {
                        eccKey.fzs = 16;
                    }
                    else if (value.S("brainpoolp512r1"))
                    {
                        eccKey.fzs = 17;
                    }
                    else
                    {
                        message.V("Unsupported ECC curve ");
                        message.R(curveName.b());
                        throw new PgpException(148, message.b());
                    }
                }
                else if (name.yR("q"))
                {
                    ByteBuffer3 point = new ByteBuffer3();
                    DecodeValue(value.c(), value.J(), point);
                    SetEccPublicValue(point);
                }
                else if (name.yR("d"))
                {
                    // flags must already be read at this point for djb-tweak to trigger the HM
                    // call on the scalar. WriteKey writes flags before d for this reason.
                    if (eccKey.yc() || eccKey.yU())
                    {
                        eccKey.j = DecodeHexValue(value.c(), value.J());
                        if (flags.yt("djb-tweak"))
                        {
                            StringHelper2.HM(eccKey.j);
                        }
                    }
                    else
                    {
                        eccKey.fzp = DecodeHexValue(value.c(), value.J());
                    }
                }
                else if (name.yR("flags"))
                {
                    flags.V(value.S());
                }
                else
                {
                    AddAttribute(name, value.S());
                }
            }
            else if (keyType == KeyTypeElGamal)
            {
                if (name.yR("p"))
                {
                    elGamalParameters.b = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("g"))
                {
                    elGamalParameters.v = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("x"))
                {
                    elGamalParameters.a = DecodeHexValue(value.c(), value.J());
                }
                else if (name.yR("y"))
                {
                    elGamalParameters.W = DecodeHexValue(value.c(), value.J());
                }
                else
                {
                    AddAttribute(name, value.S());
                }
            }
        }

        /// <summary>
        /// OCB decryption with a 128-bit setting. The last 16 bytes of the ciphertext are split off
        /// and passed as the tag. It is refused under FIPS mode or while evv is set.
        /// </summary>
        private void DecryptOcb(ByteBuffer3 key, ByteBuffer3 nonce, ByteBuffer3 encrypted, TextBuilder2 output)
        {
            if (PgpHelpers.IsFipsMode() || CryptoSettings.evv)
            {
                throw new PgpException(125, "AES OCB mode is not a FIPS compliant algorithm.");
            }
            // The associated data is the public canonical form, including protected-at and extra
            // attributes. It has to be rebuilt byte for byte as EncryptOcb built it, or decryption
            // fails.
            byte[] associatedData = GetCanonicalKey(true);
            byte[] tag = new byte[16];
            ArrayUtil.U(encrypted.c(), encrypted.J() - tag.Length, tag, 0, tag.Length);
            OcbCipher cipher = (OcbCipher)RandomSource.b("aes-ocb");
            cipher.D(128);
            ICryptoStream transform = cipher.od(key.c(), nonce.c(), associatedData, tag);
            byte[] plain = transform.TransformFinalBlock(encrypted.c(), 0, encrypted.J() - tag.Length);
            output.t(plain, plain.Length);
        }

        /// <summary>
        /// The output is the ciphertext followed by 16 bytes from GetTransformKey, which is the
        /// trailing block that DecryptOcb later separates as the tag.
        /// </summary>
        private void EncryptOcb(ByteBuffer3 key, byte[] nonce, ByteBuffer3 plain, TextBuilder2 output)
        {
            if (PgpHelpers.IsFipsMode() || CryptoSettings.evv)
            {
                throw new PgpException(125, "AES OCB mode is not a FIPS compliant algorithm.");
            }
            byte[] associatedData = GetCanonicalKey(true);
            OcbCipher cipher = (OcbCipher)RandomSource.b("aes-ocb");
            cipher.D(128);
            ICryptoStream transform = cipher.ud(key.c(), nonce, associatedData);
            byte[] encrypted = transform.TransformFinalBlock(plain.c(), 0, plain.J());
            output.S(encrypted);
            output.R(transform.GetTransformKey(), 16);
        }

        /// <summary>
        /// CBC with PaddingMode.None, so the input length has to be a multiple of the block size;
        /// ProtectKey pads to 16 for this reason. No padding is stripped on output.
        /// </summary>
        private void DecryptCbc(int algorithm, ByteBuffer3 key, ByteBuffer3 iv, ByteBuffer3 encrypted, TextBuilder2 output)
        {
            CryptoEngine cipher = PgpHelpers.CreateSymmetricCipher(algorithm, key.c(), iv.c(), true, CipherMode.CBC, PaddingMode.None);
            byte[] plain = cipher.DecryptAead(encrypted.c(), 0, encrypted.J(), true);
            output.t(plain, plain.Length);
        }

        private void EncryptCbc(int algorithm, ByteBuffer3 key, byte[] iv, ByteBuffer3 plain, TextBuilder2 output)
        {
            CryptoEngine cipher = PgpHelpers.CreateSymmetricCipher(algorithm, key.c(), iv, false, CipherMode.CBC, PaddingMode.None);
            byte[] encrypted = cipher.EncryptAead(plain.c(), 0, plain.J(), true);
            output.t(encrypted, encrypted.Length);
        }

        /// <summary>
        /// Decrypts the openpgp-native block using the token order ParseExpression produced. Items
        /// marked '_' are plain values, 'e' marks encrypted bytes, and "protection" is followed by
        /// usage, cipher, IV, S2K type, hash, salt and count. The decrypted MPIs are stored into
        /// the secret fields of the current keyType.
        /// </summary>
        private void UnprotectOpenPgpNative(string passphrase)
        {
            S2kSpecifier s2k = new S2kSpecifier();
            TextBuilder2 message = new TextBuilder2();
            // After parsing, the tokens are [0] openpgp-native, [1] openpgp-private-key, [2]
            // version, [3] the version value. That value has to be the single byte 52 ('4').
            byte[] version = protectionParameters[3];
            if (version.Length != 1 || version[0] != 52)
            {
                message.V("Unsupported openpgp-native version ");
                message.J((int)version[0]);
                message.R(". Private key file: ");
                message.R(fileName.b());
                throw new PgpException(148, message.b());
            }
            int count = protectionParameters.Count;
            string section;
            // Then come [4] algo, [5] the algorithm name and [6] skey. ECC inserts "curve" and its
            // name before skey, which moves skey to [8]. The value scan starts just after skey.
            int index = 7;
            if (keyType == KeyTypeEcc)
            {
                section = StringHelper2.Uz(protectionParameters[8]);
                index = 9;
            }
            else
            {
                section = StringHelper2.Uz(protectionParameters[6]);
            }
            if (!NameEquals("skey", section))
            {
                throw new PgpException(148, "Invalid openpgp-native skey format.");
            }
            int symmetricAlgorithm = 0;
            int valueIndex = 0;
            bool unprotected = false;
            ByteBuffer3 encrypted = new ByteBuffer3();
            TextBuilder2 encryptedPart = new TextBuilder2();
            for (; index < count; index++)
            {
                byte[] item = protectionParameters[index];
                int itemLength = item.Length;
                // '_' (95) is followed by a plain value. valueIndex counts these values: for RSA,
                // n and e are 0 and 1, so 2 to 5 are d, p, q and u. DSA x is index 4 after p, q, g
                // and y; ElGamal x is index 3; ECC d is index 1 after q.
                if (itemLength == 1 && item[0] == 95)
                {
                    index++;
                    item = protectionParameters[index];
                    itemLength = item.Length;
                    if (keyType == KeyTypeRsa)
                    {
                        if (valueIndex == 2)
                        {
                            rsaParameters.D = StringHelper2.l(DecodeHexValue(item, itemLength));
                        }
                        else if (valueIndex == 3)
                        {
                            rsaParameters.P = StringHelper2.l(DecodeHexValue(item, itemLength));
                        }
                        else if (valueIndex == 4)
                        {
                            rsaParameters.Q = StringHelper2.l(DecodeHexValue(item, itemLength));
                        }
                        else if (valueIndex == 5)
                        {
                            rsaParameters.InverseQ = StringHelper2.l(DecodeHexValue(item, itemLength));
                        }
                    }
                    else if (keyType == KeyTypeDsa && valueIndex == 4)
                    {
                        dsaParameters.X = StringHelper2.l(DecodeHexValue(item, itemLength));
                    }
                    else if (keyType == KeyTypeElGamal && valueIndex == 3)
                    {
                        elGamalParameters.a = StringHelper2.l(DecodeHexValue(item, itemLength));
                    }
                    else if (keyType == KeyTypeEcc && valueIndex == 1)
                    {
                        SetEccPrivateValue(DecodeHexValue(item, itemLength));
                    }
                    valueIndex++;
                }
                else if (itemLength == 1 && item[0] == 101)
                {
                    index++;
                    item = protectionParameters[index];
                    byte[] data = DecodeHexValue(item, item.Length);
                    encryptedPart.t(data, data.Length);
                }
                else if (itemLength == 10)
                {
                    string text = StringHelper2.Uz(item);
                    if (NameEquals("protection", text))
                    {
                        string usage = StringHelper2.Uz(protectionParameters[index + 1]);
                        // "sum" protection is rejected, and "none" means there is nothing to
                        // decrypt. Any other usage reads the next seven tokens.
                        if (NameEquals("sum", usage))
                        {
                            message.V("Unsupported openpgp-native checksum algorithm sum. Private key file: ");
                            message.R(fileName.b());
                            throw new PgpException(148, message.b());
                        }
                        if (NameEquals("none", usage))
                        {
                            unprotected = true;
                        }
                        else
                        {
                            string cipherName = StringHelper2.Uz(protectionParameters[index + 2]);
                            if (cipherName.Equals("AES"))
                            {
                                cipherName = "AES128";
                            }
                            symmetricAlgorithm = PgpHelpers.GetSymmetricAlgorithmId(cipherName);
                            item = protectionParameters[index + 3];
                            byte[] iv = DecodeHexValue(item, item.Length);
                            encrypted.l(iv, iv.Length);
                            item = protectionParameters[index + 4];
                            // The S2K type is a single digit character; subtracting 48 turns '3'
                            // into 3.
                            int s2kType = item[0] - 48;
                            string hashName = StringHelper2.Uz(protectionParameters[index + 5]);
                            int hashAlgorithm = PgpHelpers.GetHashAlgorithmId(hashName);
                            item = protectionParameters[index + 6];
                            byte[] salt = DecodeHexValue(item, item.Length);
                            int iterations = StringHelper2.UG(StringHelper2.Uz(protectionParameters[index + 7]));
                            // Adding 7 here, plus the loop's own increment, moves the index past
                            // the count token.
                            index += 7;
                            s2k.SetParametersWithSalt(s2kType, hashAlgorithm, iterations, salt, salt.Length);
                        }
                    }
                }
            }
            // An unprotected block returns here. The secret values come from the '_' items already
            // stored in the loop.
            if (unprotected)
            {
                return;
            }
            // The usage is fixed at 254, so DecryptPayload strips a 20-byte trailing checksum from
            // the plaintext.
            int usageId = 254;
            TextBuilder2 plain = new TextBuilder2();
            // The IV goes first and the ciphertext second, because DecryptPayload takes the IV
            // from the first cipher block of the data.
            encrypted.k(encryptedPart.Y(), encryptedPart.S());
            TextBuilder2 mpi = new TextBuilder2();
            Packet packet = new Packet();
            try
            {
                DecryptPayload(version[0], symmetricAlgorithm, usageId, passphrase, s2k, encrypted.c(), encrypted.J(), plain);
                // The plaintext is read as consecutive MPIs, in the order of the algorithm's
                // secret values: d, p, q, u for RSA and one value for each of the others.
                packet.AppendBytes(plain.Y(), plain.S());
                if (keyType == KeyTypeRsa)
                {
                    packet.ReadMpi(mpi);
                    rsaParameters.D = StringHelper2.l(mpi.Y());
                    mpi.c();
                    packet.ReadMpi(mpi);
                    rsaParameters.P = StringHelper2.l(mpi.Y());
                    mpi.c();
                    packet.ReadMpi(mpi);
                    rsaParameters.Q = StringHelper2.l(mpi.Y());
                    mpi.c();
                    packet.ReadMpi(mpi);
                    rsaParameters.InverseQ = StringHelper2.l(mpi.Y());
                    mpi.c();
                }
                else if (keyType == KeyTypeDsa)
                {
                    packet.ReadMpi(mpi);
                    dsaParameters.X = StringHelper2.l(mpi.Y());
                }
                else if (keyType == KeyTypeElGamal)
                {
                    packet.ReadMpi(mpi);
                    elGamalParameters.a = StringHelper2.l(mpi.Y());
                }
                else if (keyType == KeyTypeEcc)
                {
                    packet.ReadMpi(mpi);
                    SetEccPrivateValue(mpi.Y());
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 123, PgpHelpers.FormatErrorMessage(123, PgpException.D(ex)));
            }
        }

        /// <summary>
        /// string.Equals, so the comparison is ordinal and case-sensitive.
        /// </summary>
        private bool NameEquals(string expected, string actual)
        {
            return expected.Equals(actual);
        }

        /// <summary>
        /// Builds a canonical S-expression in which every atom carries a decimal length prefix, for
        /// example "(3:rsa(1:n&lt;len&gt;:&lt;bytes&gt;)(1:e&lt;len&gt;:&lt;bytes&gt;)...)". With
        /// publicOnly it is the OCB associated data; without it, WriteSecretPart hashes it.
        /// </summary>
        private byte[] GetCanonicalKey(bool publicOnly)
        {
            ByteBuffer3 output = new ByteBuffer3();
            output.Y('(');
            if (keyType == KeyTypeRsa)
            {
                output.U("3:rsa(1:n");
                WriteCanonicalInteger(rsaParameters.Modulus, output);
                output.U(")(1:e");
                WriteCanonicalInteger(rsaParameters.Exponent, output);
                output.Y(')');
                if (!publicOnly)
                {
                    output.U("(1:d");
                    WriteCanonicalInteger(rsaParameters.D, output);
                    output.U(")(1:p");
                    WriteCanonicalInteger(rsaParameters.P, output);
                    output.U(")(1:q");
                    WriteCanonicalInteger(rsaParameters.Q, output);
                    output.U(")(1:u");
                    WriteCanonicalInteger(rsaParameters.InverseQ, output);
                    output.Y(')');
                }
            }
            else if (keyType == KeyTypeDsa)
            {
                output.U("3:dsa(1:p");
                WriteCanonicalInteger(dsaParameters.P, output);
                output.U(")(1:q");
                WriteCanonicalInteger(dsaParameters.Q, output);
                output.U(")(1:g");
                WriteCanonicalInteger(dsaParameters.G, output);
                output.U(")(1:y");
                WriteCanonicalInteger(dsaParameters.Y, output);
                output.Y(')');
                if (!publicOnly)
                {
                    output.U("(1:x");
                    WriteCanonicalInteger(dsaParameters.X, output);
                    output.Y(')');
                }
            }
            else if (keyType == KeyTypeEcc)
            {
                output.U("3:ecc(5:curve");
                // The curve atom is written with its length, for example "(5:curve10:NIST P-256)".
                // Flags are added only for the yc and yU curves.
                output.G(curveName.S());
                output.Y(':');
                output.U(curveName.b());
                output.Y(')');
                bool isNative = eccKey.yc() || eccKey.yU();
                if (isNative && flags.S() > 0)
                {
                    output.U("(5:flags");
                    output.G(flags.S());
                    output.Y(':');
                    output.U(flags.b());
                    output.Y(')');
                }
                output.U("(1:q");
                TextBuilder2 point = new TextBuilder2();
                if (isNative)
                {
                    point.N((byte)64);
                    point.R(eccKey.Q, eccKey.Q.Length);
                }
                else
                {
                    byte[] encoded = eccKey.D(false);
                    point.U(encoded);
                }
                output.G(point.S());
                output.Y(':');
                output.k(point.Y(), point.S());
                output.Y(')');
                if (!publicOnly)
                {
                    output.U("(1:d");
                    if (isNative)
                    {
                        output.G(eccKey.j.Length);
                        output.Y(':');
                        output.k(eccKey.j, eccKey.j.Length);
                    }
                    else
                    {
                        output.G(eccKey.fzp.Length);
                        output.Y(':');
                        output.k(eccKey.fzp, eccKey.fzp.Length);
                    }
                    output.Y(')');
                }
            }
            else if (keyType == KeyTypeElGamal)
            {
                output.U("3:elg(1:p");
                WriteCanonicalInteger(elGamalParameters.b, output);
                output.U(")(1:g");
                WriteCanonicalInteger(elGamalParameters.v, output);
                output.U(")(1:y");
                WriteCanonicalInteger(elGamalParameters.W, output);
                output.Y(')');
                if (!publicOnly)
                {
                    output.U("(1:x");
                    WriteCanonicalInteger(elGamalParameters.a, output);
                    output.Y(')');
                }
            }
            // protected-at and the extra attributes are included. Changing them after encryption
            // changes the associated data and the hash input.
            if (protectedAt.S() > 0)
            {
                output.U("(12:protected-at");
                output.G(protectedAt.S());
                output.Y(':');
                output.t(protectedAt.b(), protectedAt.S());
                output.Y(')');
            }
            int count = extraNames.X();
            for (int i = 0; i < count; i++)
            {
                output.Y('(');
                string name = extraNames.c(i);
                output.G(extraNames.A(i));
                output.Y(':');
                output.t(name, extraNames.A(i));
                output.G(extraValues.A(i));
                output.Y(':');
                output.t(extraValues.c(i), extraValues.A(i));
                output.Y(')');
            }
            output.Y(')');
            return output.c();
        }

        /// <summary>
        /// The length prefix counts the bytes returned by RandomSource.CO, not the bytes of the
        /// original array.
        /// </summary>
        private void WriteCanonicalInteger(byte[] value, ByteBuffer3 output)
        {
            value = RandomSource.CO(value);
            output.G(value.Length);
            output.Y(':');
            output.F(value);
        }

        /// <summary>
        /// yc or yU curves keep the private scalar in j; all other curves keep it in fzp.
        /// </summary>
        private void SetEccPrivateValue(byte[] value)
        {
            if (eccKey.yc() || eccKey.yU())
            {
                eccKey.j = StringHelper2.l(value);
            }
            else
            {
                eccKey.fzp = StringHelper2.l(value);
            }
        }

        private void SetEccPublicValue(ByteBuffer3 point)
        {
            ReadEccKey(eccKey, point);
        }

        /// <summary>
        /// Values written as '#'+encoded+'#' by WriteHex are decoded from the text between the two
        /// '#' bytes (35). Anything else is returned as the same array. For example, "#0A1B#" with
        /// length 6 decodes the 4-character middle.
        /// </summary>
        private byte[] DecodeHexValue(byte[] value, int length)
        {
            if (value[0] == 35 && value[length - 1] == 35)
            {
                string hex = StringHelper2.CR(value, 1, length - 2);
                return StringHelper2.Us(hex);
            }
            return value;
        }

        private void DecodeValue(byte[] value, int length, ByteBuffer3 output)
        {
            output.b(DecodeHexValue(value, length));
        }

        /// <summary>
        /// Resolves the character after a backslash inside a quoted string. \n, \r, \t, \b and \f
        /// become control characters; \", \/ and \\ become the character itself; any other escape
        /// keeps the backslash, so \x stays as \x.
        /// </summary>
        private void AppendEscaped(byte value, ByteBuffer3 output)
        {
            switch ((char)value)
            {
                case '"':
                case '/':
                case '\\':
                    output.E(value);
                    break;
                case 'b':
                    output.Y('\b');
                    break;
                case 'f':
                    output.Y('\f');
                    break;
                case 'n':
                    output.Y('\n');
                    break;
                case 'r':
                    output.Y('\r');
                    break;
                case 't':
                    output.Y('\t');
                    break;
                default:
                    output.Y('\\');
                    output.E(value);
                    break;
            }
        }

        /// <summary>
        /// Writes creationTime when it is positive and the current Unix time otherwise, formatted
        /// by PgpHelpers.AppendFormattedDate.
        /// </summary>
        private void AppendCreationDate(TextBuilder2 output)
        {
            long time;
            if (creationTime > 0L)
            {
                time = creationTime;
            }
            else
            {
                time = PgpHelpers.GetNowUnixTime();
            }
            PgpHelpers.AppendFormattedDate(time, "", output);
        }

        /// <summary>
        /// Replaces protected-at with the creation date, so a key with no creation time gets the
        /// moment it was protected.
        /// </summary>
        private void UpdateProtectedAt()
        {
            protectedAt.c();
            AppendCreationDate(protectedAt);
        }

        /// <summary>
        /// Besides setting the curve name, this clears protected-at and every extra attribute for
        /// all key types. Curve ids not listed leave the curve name and flags empty.
        /// </summary>
        private void PrepareCurveInfo()
        {
            extraNames.t();
            extraValues.t();
            protectedAt.c();
            curveName.c();
            flags.c();
            if (keyType != KeyTypeEcc)
            {
                return;
            }
            switch (eccKey.fzs)
            {
                case 0:
                    curveName.V("NIST P-256");
                    break;
                case 1:
                    curveName.V("NIST P-384");
                    break;
                case 2:
                    curveName.V("NIST P-521");
                    break;
                case 3:
                    curveName.V("Ed25519");
                    flags.V("eddsa");
                    break;
                case 4:
                    curveName.V("Ed448");
                    flags.V("eddsa");
                    break;
                case 5:
                    curveName.V("Curve25519");
                    flags.V("djb-tweak");
                    break;
                case 6:
                    curveName.V("Curve448");
                    flags.V("djb-tweak");
                    break;
                case 10:
                    curveName.V("secp256k1");
                    break;
                case 9:
                    curveName.V("secp224k1");
                    break;
                case 8:
                    curveName.V("secp192k1");
                    break;
                case 7:
                    curveName.V("secp160k1");
                    break;
                case 14:
                    curveName.V("brainpoolP256r1");
                    break;
                case 16:
                    curveName.V("brainpoolP384r1");
                    break;
                case 17:
                    curveName.V("brainpoolP512r1");
                    break;
            }
        }

        /// <summary>
        /// protected-at is kept in its own field so GetCanonicalKey and WriteExtraAttributes can
        /// place it first. Every other pair goes to the parallel lists at the same index.
        /// </summary>
        private void AddAttribute(TextBuilder2 name, string value)
        {
            if (name.yR("protected-at"))
            {
                protectedAt.V(value);
            }
            else
            {
                extraNames.F(name.b());
                extraValues.F(value);
            }
        }

        /// <summary>
        /// Writes the secret values as canonical text, for example
        /// "(((1:d&lt;len&gt;:&lt;bytes&gt;)(1:p...)(1:u&lt;len&gt;:&lt;bytes&gt;))" for RSA. When
        /// withHash is set, "(4:hash4:sha120:&lt;20 bytes&gt;)" follows; then a final ')' closes
        /// the list. UnprotectKey checks for the leading "(((".
        /// </summary>
        private void WriteSecretPart(ByteBuffer3 output, bool withHash)
        {
            output.U("(((1:");
            if (keyType == KeyTypeRsa)
            {
                output.Y('d');
                WriteCanonicalInteger(rsaParameters.D, output);
                output.U(")(1:p");
                WriteCanonicalInteger(rsaParameters.P, output);
                output.U(")(1:q");
                WriteCanonicalInteger(rsaParameters.Q, output);
                output.U(")(1:u");
                WriteCanonicalInteger(rsaParameters.InverseQ, output);
            }
            else if (keyType == KeyTypeDsa)
            {
                output.Y('x');
                WriteCanonicalInteger(dsaParameters.X, output);
            }
            else if (keyType == KeyTypeEcc)
            {
                // ECC scalars are written raw with their own length, without RandomSource.CO
                // normalisation.
                output.Y('d');
                if (eccKey.yU() || eccKey.yc())
                {
                    output.G(eccKey.j.Length);
                    output.Y(':');
                    output.k(eccKey.j, eccKey.j.Length);
                }
                else
                {
                    output.G(eccKey.fzp.Length);
                    output.Y(':');
                    output.k(eccKey.fzp, eccKey.fzp.Length);
                }
            }
            else if (keyType == KeyTypeElGamal)
            {
                output.Y('x');
                WriteCanonicalInteger(elGamalParameters.a, output);
            }
            output.U("))");
            if (withHash)
            {
                try
                {
                    // The digest covers the full canonical key, private values and protected-at
                    // included. Its length 20 is written before the digest is computed.
                    output.U("(4:hash");
                    output.U("4:sha1");
                    output.G(20);
                    output.Y(':');
                    byte[] canonical = GetCanonicalKey(false);
                    CryptoEngine hash = PgpHelpers.CreateHashAlgorithm(2);
                    PgpHelpers.FinishCipher(hash, canonical, canonical.Length);
                    PgpHelpers.CopyOutputStream(hash, output);
                    output.Y(')');
                }
                catch (Exception ex)
                {
                    throw new PgpException(ex);
                }
            }
            output.Y(')');
        }

        /// <summary>
        /// Normalises through RandomSource.CO, then writes the value in '#' form.
        /// </summary>
        private void WriteInteger(byte[] value, TextBuilder2 buffer, ByteBuffer3 output)
        {
            value = RandomSource.CO(value);
            WriteHex(value, buffer, output);
        }

        /// <summary>
        /// Produces '#'+encoded+'#' as one splittable piece, so long values wrap across lines. The
        /// parser rejoins them and DecodeHexValue reverses the encoding.
        /// </summary>
        private void WriteHex(byte[] value, TextBuilder2 buffer, ByteBuffer3 output)
        {
            buffer.c();
            buffer.t('#');
            PgpHelpers.AppendEncodedBytes(value, value.Length, buffer);
            buffer.t('#');
            WriteWrapped(buffer.b(), output, true);
        }

        /// <summary>
        /// Writes the protected list that replaces the plain secret values. Mode 3 writes an
        /// openpgp-private-key block from the twelve tokens of ExportOpenPgpNative plus the public
        /// values; every other mode writes the six-token form that ProtectKey stores.
        /// </summary>
        private void WriteProtection(TextBuilder2 buffer, ByteBuffer3 output)
        {
            WriteWrapped(")(protected ", output, true);
            WriteWrapped(StringHelper2.aU(protectionParameters[0]), output, false);
            if (protectionMode == 3)
            {
                byte[] version = protectionParameters[1];
                byte[] algorithm = protectionParameters[2];
                byte[] encrypted = protectionParameters[3];
                byte[] checksum = protectionParameters[4];
                byte[] usage = protectionParameters[5];
                byte[] cipher = protectionParameters[6];
                byte[] iv = protectionParameters[7];
                byte[] s2kType = protectionParameters[8];
                byte[] hash = protectionParameters[9];
                byte[] salt = protectionParameters[10];
                byte[] count = protectionParameters[11];
                WriteWrapped(" (", output, true);
                WriteWrapped("openpgp-private-key", output, false);
                WriteWrapped(" (", output, true);
                WriteWrapped("version", output, false);
                WriteWrapped(" ", output, true);
                WriteQuotedBytes(version, output);
                WriteWrapped(")(", output, true);
                WriteWrapped("algo", output, false);
                WriteWrapped(" ", output, true);
                WriteBytesText(algorithm, output, false);
                WriteWrapped(")(", output, true);
                if (keyType == KeyTypeRsa)
                {
                    WriteWrapped("skey", output, false);
                    WriteWrapped(" _ ", output, true);
                    WriteInteger(rsaParameters.Modulus, buffer, output);
                    WriteWrapped(" _ ", output, true);
                    WriteInteger(rsaParameters.Exponent, buffer, output);
                    WriteWrapped(" e ", output, true);
                    WriteHex(encrypted, buffer, output);
                    WriteWrapped(")", output, true);
                }
                else if (keyType == KeyTypeDsa)
                {
                    WriteWrapped("skey", output, false);
                    WriteWrapped(" _ ", output, true);
                    WriteInteger(dsaParameters.P, buffer, output);
                    WriteWrapped(" _ ", output, true);
                    WriteInteger(dsaParameters.Q, buffer, output);
                    WriteWrapped(" _ ", output, true);
                    WriteInteger(dsaParameters.G, buffer, output);
                    WriteWrapped(" _ ", output, true);
                    WriteInteger(dsaParameters.Y, buffer, output);
                    WriteWrapped(" e ", output, true);
                    WriteHex(encrypted, buffer, output);
                    WriteWrapped(")", output, true);
                }
                else if (keyType == KeyTypeEcc)
                {
                    // PrepareCurveInfo also clears protected-at and the extra attributes, which
                    // WriteKey writes after this block.
                    PrepareCurveInfo();
                    WriteWrapped("(", output, true);
                    WriteWrapped("curve", output, false);
                    WriteWrapped(" ", output, true);
                    WriteAtom(curveName.b(), output, false);
                    WriteWrapped(")(", output, true);
                    WriteWrapped("skey", output, false);
                    WriteWrapped(" _ ", output, true);
                    bool isNative = eccKey.yc() || eccKey.yU();
                    TextBuilder2 point = new TextBuilder2();
                    if (isNative)
                    {
                        point.N((byte)64);
                        point.U(eccKey.Q);
                    }
                    else
                    {
                        byte[] encoded = eccKey.D(false);
                        point.U(encoded);
                    }
                    WriteHex(point.Y(), buffer, output);
                    WriteWrapped(" e ", output, true);
                    WriteHex(encrypted, buffer, output);
                    WriteWrapped(")", output, true);
                }
                else if (keyType == KeyTypeElGamal)
                {
                    WriteWrapped("skey", output, false);
                    WriteWrapped(" _ ", output, true);
                    WriteInteger(elGamalParameters.b, buffer, output);
                    WriteWrapped(" _ ", output, true);
                    WriteInteger(elGamalParameters.v, buffer, output);
                    WriteWrapped(" _ ", output, true);
                    WriteInteger(elGamalParameters.W, buffer, output);
                    WriteWrapped(" e ", output, true);
                    WriteHex(encrypted, buffer, output);
                    WriteWrapped(")", output, true);
                }
                else
                {
                    throw new PgpException(112, "Unsupported key type.");
                }
                WriteWrapped("(", output, true);
                WriteWrapped("csum", output, false);
                WriteWrapped(" ", output, true);
                WriteQuotedBytes(checksum, output);
                WriteWrapped(")(", output, true);
                WriteWrapped("protection", output, false);
                WriteWrapped(" ", output, true);
                WriteBytesText(usage, output, false);
                WriteWrapped(" ", output, true);
                WriteBytesText(cipher, output, false);
                WriteWrapped(" ", output, true);
                WriteHex(iv, buffer, output);
                WriteWrapped(" ", output, true);
                WriteQuotedBytes(s2kType, output);
                WriteWrapped(" ", output, true);
                WriteBytesText(hash, output, false);
                WriteWrapped(" ", output, true);
                WriteHex(salt, buffer, output);
                WriteWrapped(" ", output, true);
                WriteQuotedBytes(count, output);
                WriteWrapped(")))", output, true);
            }
            else
            {
                WriteWrapped(" ((", output, true);
                WriteWrapped(StringHelper2.aU(protectionParameters[1]), output, true);
                byte[] salt = protectionParameters[2];
                byte[] nonce = protectionParameters[4];
                byte[] encrypted = protectionParameters[5];
                WriteWrapped(" ", output, true);
                WriteHex(salt, buffer, output);
                buffer.c();
                buffer.V(" \"");
                buffer.U(protectionParameters[3]);
                buffer.R("\")");
                WriteWrapped(buffer.b(), output, false);
                WriteHex(nonce, buffer, output);
                WriteWrapped(")", output, true);
                WriteHex(encrypted, buffer, output);
                WriteWrapped(")", output, true);
            }
        }

        /// <summary>
        /// protected-at is written quoted, since a date may contain spaces. Other attribute values
        /// are written as they are and wrap freely.
        /// </summary>
        private void WriteExtraAttributes(TextBuilder2 buffer, ByteBuffer3 output)
        {
            if (protectedAt.S() > 0)
            {
                WriteWrapped("(protected-at ", output, true);
                buffer.c();
                buffer.t('"');
                buffer.R(protectedAt.b());
                buffer.t('"');
                WriteWrapped(buffer.b(), output, false);
                WriteWrapped(")", output, true);
            }
            for (int i = 0; i < extraNames.X(); i++)
            {
                WriteWrapped("(", output, true);
                WriteWrapped(extraNames.c(i), output, true);
                WriteWrapped(" ", output, true);
                WriteWrapped(extraValues.c(i), output, true);
                WriteWrapped(")", output, true);
            }
        }

        /// <summary>
        /// Quotes text that contains a space so it parses as a single token.
        /// </summary>
        private void WriteAtom(string text, ByteBuffer3 output, bool splittable)
        {
            if (text.Contains(" "))
            {
                WriteQuoted(text, output, splittable);
            }
            else
            {
                WriteWrapped(text, output, splittable);
            }
        }

        private void WriteQuotedBytes(byte[] value, ByteBuffer3 output)
        {
            WriteQuoted(StringHelper2.aU(value), output, false);
        }

        /// <summary>
        /// Wraps the text in double quotes without escaping what is inside.
        /// </summary>
        private void WriteQuoted(string text, ByteBuffer3 output, bool splittable)
        {
            TextBuilder2 quoted = new TextBuilder2();
            quoted.V("\"");
            quoted.R(text);
            quoted.R("\"");
            WriteWrapped(quoted.b(), output, splittable);
        }

        private void WriteBytesText(byte[] value, ByteBuffer3 output, bool splittable)
        {
            WriteWrapped(StringHelper2.aU(value), output, splittable);
        }

        /// <summary>
        /// Appends text while keeping lines at most 71 columns wide, measured back from the last
        /// newline. Non-splittable text that does not fit starts a new line whole, even if it then
        /// runs past the limit. Splittable text is cut into chunks. For example, at column 60 a
        /// 25-character value writes 11 characters, breaks the line, then writes the remaining 14.
        /// </summary>
        private void WriteWrapped(string text, ByteBuffer3 output, bool splittable)
        {
            int length = output.J();
            int column = 0;
            while (column < 71 && column < length)
            {
                if (output.QF(length - column - 1) == '\n')
                {
                    break;
                }
                column++;
            }
            int available = 71 - column;
            int remaining = text.Length;
            if (!splittable && remaining > available)
            {
                AppendLineBreak(output);
                output.U(text);
                return;
            }
            while (remaining > 0)
            {
                // Only a strictly shorter remainder is written without a break. A remainder that
                // exactly fills the space is written and then followed by a line break.
                if (remaining < available)
                {
                    output.U(text);
                    return;
                }
                output.t(text, available);
                text = StringHelper2.Gb(text, available);
                remaining -= available;
                // After a break the line begins with one indent space, leaving 70 columns; when a
                // trailing space moved down, it begins with two, leaving 69.
                available = AppendLineBreak(output) ? 69 : 70;
            }
        }

        /// <summary>
        /// Moves a trailing space onto the next line, after the one-space indent. ParseExpression
        /// skips the first space after a newline as a continuation marker, so the moved space still
        /// separates tokens. Returns whether a space was moved.
        /// </summary>
        private bool AppendLineBreak(ByteBuffer3 output)
        {
            int length = output.J();
            bool removedSpace = false;
            if (length > 0 && output.QF(length - 1) == ' ')
            {
                output.QG(length - 1);
                removedSpace = true;
            }
            output.Y('\n');
            output.Y(' ');
            if (removedSpace)
            {
                output.Y(' ');
            }
            return removedSpace;
        }

        /// <summary>
        /// Passes each array through StringHelper2.l into the target. The target is passed by ref
        /// so the struct changes reach the caller.
        /// </summary>
        private static void CopyRsa(RSAParameters source, ref RSAParameters target)
        {
            target.Modulus = StringHelper2.l(source.Modulus);
            target.Exponent = StringHelper2.l(source.Exponent);
            target.D = StringHelper2.l(source.D);
            target.P = StringHelper2.l(source.P);
            target.Q = StringHelper2.l(source.Q);
            target.InverseQ = StringHelper2.l(source.InverseQ);
        }

        private static void CopyDsa(DSAParameters source, ref DSAParameters target)
        {
            target.P = StringHelper2.l(source.P);
            target.Q = StringHelper2.l(source.Q);
            target.G = StringHelper2.l(source.G);
            target.Y = StringHelper2.l(source.Y);
            target.X = StringHelper2.l(source.X);
        }

        private static void CopyElGamal(ElGamalKeyParams source, ref ElGamalKeyParams target)
        {
            target.b = StringHelper2.l(source.b);
            target.v = StringHelper2.l(source.v);
            target.a = StringHelper2.l(source.a);
            target.W = StringHelper2.l(source.W);
        }

        /// <summary>
        /// The curve id is copied first because yU and yc on the target decide which arrays belong
        /// to this curve kind.
        /// </summary>
        private static void CopyEcc(EcKey source, ref EcKey target)
        {
            target.fzs = source.fzs;
            if (target.yU() || target.yc())
            {
                target.Q = StringHelper2.l(source.Q);
                target.j = StringHelper2.l(source.j);
            }
            else
            {
                target.fzq = StringHelper2.l(source.fzq);
                target.y = StringHelper2.l(source.y);
                target.fzp = StringHelper2.l(source.fzp);
            }
        }

        /// <summary>
        /// For yU or yc curves, a leading '@' is removed only when the data is exactly one byte
        /// longer than key.X(). For example, if X() is 32, a 33-byte input starting with '@' keeps
        /// 32 bytes, and anything else is kept whole. Other curves decode the point through key.I.
        /// </summary>
        public static void ReadEccKey(EcKey key, ByteBuffer3 data)
        {
            if (key.yU() || key.yc())
            {
                if (data.QF(0) == '@' && data.J() == key.X() + 1)
                {
                    key.Q = StringHelper2.W(data.c(), 1, data.J() - 1);
                }
                else
                {
                    key.Q = StringHelper2.W(data.c(), 0, data.J());
                }
            }
            else
            {
                key.I(data.c());
            }
        }

        /// <summary>
        /// Recovers secret key bytes and checks their trailing checksum. Usage 0 means plain data.
        /// Otherwise the first cipher block of data is the IV and the rest is decrypted in CFB
        /// mode; for example, a 16-byte block and 100 bytes of data give a 16-byte IV and 84 bytes
        /// of ciphertext.
        /// </summary>
        public static void DecryptPayload(int version, int symmetricAlgorithm, int usage, string passphrase, S2kSpecifier s2k, byte[] data, int length, TextBuilder2 output)
        {
            ByteBuffer3 checksum = new ByteBuffer3();
            try
            {
                if (usage == 0)
                {
                    // For versions 3 and 4, unencrypted data ends with a two-byte checksum that is
                    // split off for verification.
                    if (version == 3 || version == 4)
                    {
                        output.t(data, length - 2);
                        checksum.c(data, length - 2, 2);
                    }
                    else
                    {
                        output.t(data, length);
                    }
                }
                else
                {
                    ByteBuffer3 key = new ByteBuffer3();
                    // Usages 254 and 255 derive the key through the S2K specifier, sized for the
                    // cipher. Any other non-zero usage hashes the passphrase bytes with hash id 1.
                    if (usage == 254 || usage == 255)
                    {
                        s2k.DeriveKey(key, passphrase, PgpHelpers.GetCipherKeyBits(symmetricAlgorithm));
                    }
                    else
                    {
                        ByteBuffer3 passphraseBytes = new ByteBuffer3();
                        PgpHelpers.WriteStringBytes(passphraseBytes, passphrase);
                        CryptoEngine md5 = PgpHelpers.CreateHashAlgorithm(1);
                        PgpHelpers.FinishCipher(md5, passphraseBytes.c(), passphraseBytes.J());
                        PgpHelpers.CopyOutputStream(md5, key);
                    }
                    int blockSize = PgpHelpers.GetCipherBlockSize(symmetricAlgorithm) / 8;
                    CryptoEngine cipher = PgpHelpers.CreateSymmetricCipher(symmetricAlgorithm, key.c(), StringHelper2.W(data, 0, blockSize), true, CipherMode.CFB, PaddingMode.None);
                    output.S(cipher.DecryptAead(data, blockSize, length - blockSize, true));
                    // Usage 254 ends in a 20-byte digest and the others in 2 bytes. The digest is
                    // removed from the output; for example, 84 decrypted bytes under 254 leave 64.
                    int checksumLength = usage == 254 ? 20 : 2;
                    checksum.l(output.Rc(output.S() - checksumLength), checksumLength);
                    output.RJ(output.S() - checksum.J());
                }
                // A two-byte checksum is compared with AppendChecksum16 over the data, and a
                // longer one with a digest from hash id 2. A mismatch raises error 122.
                if (version == 3 || version == 4)
                {
                    if (checksum.J() == 2)
                    {
                        TextBuilder2 computed = new TextBuilder2();
                        PgpHelpers.AppendChecksum16(output.Y(), output.S(), computed);
                        if (!checksum.D(computed.Y(), computed.S()))
                        {
                            throw new PgpException(122, PgpHelpers.GetErrorText(122));
                        }
                    }
                    else
                    {
                        CryptoEngine sha1 = PgpHelpers.CreateHashAlgorithm(2);
                        PgpHelpers.FinishCipher(sha1, output.Y(), output.S());
                        ByteBuffer3 computed = new ByteBuffer3();
                        PgpHelpers.CopyOutputStream(sha1, computed);
                        if (!computed.D(checksum.c(), checksum.J()))
                        {
                            throw new PgpException(122, PgpHelpers.GetErrorText(122));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 122, PgpHelpers.GetErrorText(122));
            }
        }

        /// <summary>
        /// Copies the key type, the matching algorithm values, the text fields, the attribute pairs
        /// and the protection tokens from another instance. protectionMode and creationTime are not
        /// copied.
        /// </summary>
        public void CopyFrom(PrivateKeyEncoder other)
        {
            keyType = other.keyType;
            if (keyType == KeyTypeRsa)
            {
                rsaParameters = default(RSAParameters);
                CopyRsa(other.rsaParameters, ref rsaParameters);
            }
            else if (keyType == KeyTypeDsa)
            {
                dsaParameters = default(DSAParameters);
                CopyDsa(other.dsaParameters, ref dsaParameters);
            }
            else if (keyType == KeyTypeElGamal)
            {
                if (CryptoSettings.evv)
                {
                    throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                elGamalParameters = new ElGamalKeyParams();
                CopyElGamal(other.elGamalParameters, ref elGamalParameters);
            }
            else if (keyType == KeyTypeEcc)
            {
                eccKey = new EcKey();
                CopyEcc(other.eccKey, ref eccKey);
            }
            curveName.ym(other.curveName);
            flags.ym(other.flags);
            fileName.ym(other.fileName);
            protectedAt.ym(other.protectedAt);
            extraNames.t();
            extraValues.t();
            // The pairs are copied by index, so names and values stay aligned.
            for (int i = 0; i < other.extraNames.X(); i++)
            {
                extraNames.F(other.extraNames.c(i));
                extraValues.F(other.extraValues.c(i));
            }
            protectionParameters.Clear();
            for (int i = 0; i < other.protectionParameters.Count; i++)
            {
                protectionParameters.Add(StringHelper2.l(other.protectionParameters[i]));
            }
        }
    }
}
