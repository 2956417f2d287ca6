/*
 * Holds one private key (RSA, DSA, ECC or ElGamal, chosen by keyType 1 to 4) and converts it
 * between objects and a parenthesised, line-wrapped key text. Reading goes LoadKeyFile →
 * ParseKeyFile → ParseExpression, which walks the nested lists and hands each component to
 * SetKeyValue, or collects the items of a "protected" list into protectionParameters. UnprotectKey
 * and UnprotectNativeKey use those items and a passphrase to decrypt the secret components, which
 * are then parsed the same way. ProtectKey does the reverse and stores six protection items, which
 * WritePrivateKey and WriteProtection turn back into text. The public part, curve text,
 * protected-at stamp and attributes are also the associated data of the OCB mode, so they must be
 * the same when a key is protected and when it is unprotected.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Archiving
{

    internal sealed class PgpPrivateKey : ClaimBase
    {
        /// <summary>
        /// Holds the RSA components; they count only while keyType is 1. They are filled by
        /// SetKeyValue, SetKeyMaterial, CopyFrom or the native unprotect path.
        /// </summary>
        private RSAParameters rsaParameters;

        /// <summary>
        /// Holds the DSA components; they count only while keyType is 2.
        /// </summary>
        private DSAParameters dsaParameters;

        /// <summary>
        /// Holds the ElGamal components; they count only while keyType is 4.
        /// </summary>
        private ElGamalKey elGamalKey;

        /// <summary>
        /// Holds the ECC curve id and key bytes; they count only while keyType is 3. Edwards and
        /// Montgomery curves use RawPublicKey and RawPrivateKey, the other curves use X, Y and D.
        /// </summary>
        private EccParameters eccParameters;

        /// <summary>
        /// 0 means no key, 1 RSA, 2 DSA, 3 ECC and 4 ElGamal, as set from the depth-2 list name in
        /// ParseExpression. Each writer and SetKeyValue branches on it, so values parsed while it
        /// is 0 are dropped.
        /// </summary>
        private int keyType;

        /// <summary>
        /// Holds the tokens of the "protected" list, in order. For the s2k modes the order is:
        /// mode, hash name, salt, iteration count as decimal text, nonce or IV, and ciphertext. The
        /// native mode uses its own layout. A non-empty list is what makes WritePrivateKey emit a
        /// protected key.
        /// </summary>
        private List<byte[]> protectionParameters = new List<byte[]>();

        /// <summary>
        /// This list and attributeValues are parallel: index i of each forms one name/value pair.
        /// They keep components that SetKeyValue does not recognise, so the pairs can be written
        /// back and included in BuildKeyExpression.
        /// </summary>
        private StringList attributeNames = new StringList();

        private StringList attributeValues = new StringList();

        /// <summary>
        /// Holds the curve name exactly as read, with its case kept, or the canonical name set by
        /// ResetAttributes. It goes into both the written text and the OCB associated data.
        /// </summary>
        private TextBuffer curveName = new TextBuffer();

        /// <summary>
        /// Holds "eddsa" or "djb-tweak". When it contains "djb-tweak", the raw ECC private key is
        /// byte-reversed on read, to match the reversal done in SetKeyMaterial.
        /// </summary>
        private TextBuffer curveFlags = new TextBuffer();

        /// <summary>
        /// Stores the path given to LoadKeyFile. It is used only in error messages and is carried
        /// over by CopyFrom.
        /// </summary>
        private TextBuffer keyFile = new TextBuffer();

        /// <summary>
        /// Holds the protected-at timestamp text. It is written as an attribute and included in
        /// BuildKeyExpression, so changing it after protection breaks the OCB tag check.
        /// </summary>
        private TextBuffer protectedAt = new TextBuffer();

        public PgpPrivateKey()
        {
            keyType = 0;

        }

        public int GetKeyType()
        {
            int result = keyType;

            return result;
        }

        public void GetRsaParameters(ref RSAParameters parameters)
        {
            CopyRsa(rsaParameters, ref parameters);
        }

        public void GetDsaParameters(ref DSAParameters parameters)
        {
            CopyDsa(dsaParameters, ref parameters);
        }

        public void GetEccParameters(ref EccParameters parameters)
        {
            CopyEcc(eccParameters, ref parameters);
        }

        public void GetElGamalParameters(ref ElGamalKey parameters)
        {
            CopyElGamal(elGamalKey, ref parameters);
        }

        /// <summary>
        /// Clears the protection items, the attributes and the curve text, and sets keyType to 0.
        /// It leaves the parameter structs and keyFile as they are; those are replaced when the
        /// next key type is parsed or set.
        /// </summary>
        public void Reset()
        {
            protectionParameters.Clear();

            attributeNames.Clear();

            protectedAt.Clear();

            attributeValues.Clear();

            curveName.Clear();

            curveFlags.Clear();

            keyType = 0;

        }

        /// <summary>
        /// Records the path before parsing, so that errors raised during parsing or a later
        /// UnprotectKey can name the file.
        /// </summary>
        public void LoadKeyFile(string path)
        {
            TextBuffer content = new TextBuffer();
            keyFile.SetText(path);
            PgpHelpers.ReadFileInto(path, content);

            ParseKeyFile(content.GetBytes(), content.GetLength());

        }

        /// <summary>
        /// Accepts either a bare expression that starts with "(" after leading spaces, or
        /// header-style lines of "Name: value", in which case parsing starts right after the colon
        /// of the "Key" field. Any previous state is cleared first.
        /// </summary>
        public void ParseKeyFile(byte[] data, int length)
        {
            Reset();

            int index = 0;

            while (data[index] == 32)
            {
                index++;
            }

            // Header mode: bytes build up a field name until a newline clears it. A colon that is
            // not preceded by a backslash ends the name. For example, in "Created: x\nKey:
            // (private-key ...", "Created" does not match, the rest of that line is appended until
            // the newline resets it, then "Key" matches and index moves past its colon.
            if (data[index] != 40)
            {
                TextBuffer header = new TextBuffer();

                while (index < length)
                {
                    byte b = data[index];

                    // The index > 0 guard keeps the backslash check from reading before the start
                    // of the array. An escaped colon is stored as part of the name.
                    if (b == 58 && index > 0 && data[index - 1] != 92)
                    {
                        if (header.IsEqualIgnoreCase("key"))
                        {
                            index++;
                            break;
                        }
                    }
                    else if (b == 10)
                    {
                        header.Clear();
                    }
                    else
                    {
                        header.AppendByte(b);
                    }

                    index++;
                }
            }

            // The remaining length is measured from the current index, so ParseExpression never
            // reads past the caller's length. Leading spaces after the colon are skipped there.
            ParseExpression(data, index, length - index);
        }

        /// <summary>
        /// Decrypts the secret components with the passphrase and parses them into the current key.
        /// The public part and keyType must already be loaded, because the decrypted text carries
        /// no algorithm name.
        /// </summary>
        public void UnprotectKey(string passphrase)
        {
            TextBuffer message = new TextBuffer();
            int count = protectionParameters.Count;
            // A key with no protection items only accepts an empty or null passphrase. Supplying a
            // passphrase for an unprotected key is reported as an error rather than ignored.
            if (count == 0)
            {
                if (PgpHelpers.IsNullOrEmpty(passphrase))
                {
                    return;
                }

                throw new EdiException(148, "The key is not protected with passphrase.");
            }

            // The s2k modes need all six items. With fewer, the message still reads item 0, which
            // exists because the count is at least 1 here.
            if (count < 6)
            {
                message.SetText("Unsupported key protection parameters. Parameter count: ");
                message.AppendNumber(count);
                message.Append(". Encryption mode: ");
                message.AppendBytes(protectionParameters[0]);
                message.Append(". Private key file: ");
                message.Append(keyFile.GetText());
                throw new EdiException(148, message.GetText());
            }

            string mode = ByteConverter.ToText(protectionParameters[0]);
            string hashName = ByteConverter.ToText(protectionParameters[1]);
            // Native mode is checked before the hash name, because in its layout item 1 is not a
            // hash name.
            if (mode.Equals("openpgp-native"))
            {
                UnprotectNativeKey(passphrase);
                return;
            }

            // Only "sha1" is accepted. It maps to hash id 2, the same id ProtectKey passes to
            // Initialize, so both sides derive the same key.
            int hashAlgorithm;
            if (hashName.Equals("sha1"))
            {
                hashAlgorithm = 2;
            }
            else
            {
                message.SetText("Unsupported key protection hash algorithm: ");
                message.Append(hashName);
                message.Append(". Encryption mode: ");
                message.Append(mode);
                message.Append(". Private key file: ");
                message.Append(keyFile.GetText());
                throw new EdiException(148, message.GetText());
            }

            ByteBuffer salt = new ByteBuffer();
            ByteBuffer nonce = new ByteBuffer();
            ByteBuffer encrypted = new ByteBuffer();
            // Salt, nonce and ciphertext can be stored raw or as "#hex#"; DecodeInto handles both
            // forms. The iteration count is decimal text, and int.Parse throws outside the try
            // block if it is not a number.
            byte[] array = protectionParameters[2];
            DecodeInto(array, array.Length, salt);
            int iterationCount = int.Parse(ByteConverter.ToText(protectionParameters[3]));
            array = protectionParameters[4];
            DecodeInto(array, array.Length, nonce);
            array = protectionParameters[5];
            DecodeInto(array, array.Length, encrypted);
            ByteBuffer key = new ByteBuffer();
            SymmetricCipher s2k = new SymmetricCipher();
            // Uses the same arguments as ProtectKey (mode 3, hash, count, salt), so the same
            // passphrase and salt produce the same key.
            s2k.Initialize(3, hashAlgorithm, iterationCount, salt.ToArray(), salt.GetLength());
            TextBuffer decrypted = new TextBuffer();
            try
            {
                // Three modes are recognised: OCB with a 128-bit key, CBC with algorithm 7 and a
                // 128-bit key, and CBC with algorithm 9 and a 256-bit key. ProtectKey writes only
                // the first two.
                if (mode.Equals("openpgp-s2k3-ocb-aes"))
                {
                    s2k.DeriveKey(key, passphrase, 128);
                    DecryptOcb(key, nonce, encrypted, decrypted);
                }
                else if (mode.Equals("openpgp-s2k3-sha1-aes-cbc"))
                {
                    s2k.DeriveKey(key, passphrase, 128);
                    DecryptCbc(7, key, nonce, encrypted, decrypted);
                }
                else
                {
                    if (!mode.Equals("openpgp-s2k3-sha1-aes256-cbc"))
                    {
                        // This is thrown inside the try block, so the catch below rewraps it with
                        // the file name.
                        throw new EdiException(148, "Unsupported key protection mode.");
                    }

                    s2k.DeriveKey(key, passphrase, 256);
                    DecryptCbc(9, key, nonce, encrypted, decrypted);
                }
            }
            catch (Exception ex)
            {
                message.SetText("Cannot decrypt private key");
                if (keyFile.GetLength() > 0)
                {
                    message.Append(" file ");
                    message.Append(keyFile.GetText());
                }

                message.Append(": ");
                message.Append(EdiException.GetMessage(ex));
                throw new EdiException(148, message.GetText());
            }

            // CBC has no tag, so a wrong key yields random bytes. The check requires the "((("
            // opening that WriteSecretExpression writes, and at least 12 bytes: the shortest such
            // text, "(((1:x1:" plus one byte plus ")))", is exactly 12.
            if (decrypted.GetLength() < 12 || decrypted.ByteAt(0) != 40 || decrypted.ByteAt(1) != 40 || decrypted.ByteAt(2) != 40)
            {
                throw new EdiException(122, PgpHelpers.GetErrorText(122));
            }

            // The secret components sit at list depth 3, so ParseExpression passes them to
            // SetKeyValue under the existing keyType. An optional "(hash ...)" entry at depth 2 is
            // ignored, and so is any CBC padding after the outermost closing parenthesis.
            ParseExpression(decrypted.GetBytes(), 0, decrypted.GetLength());
        }

        /// <summary>
        /// Encrypts the secret components under a passphrase and replaces protectionParameters. A
        /// null or empty passphrase instead removes protection. In both cases, attributes read from
        /// a file are discarded.
        /// </summary>
        public void ProtectKey(string passphrase)
        {
            // The FIPS flag is read once, so the nonce size, the padding, the hash entry and the
            // cipher mode all follow the same choice.
            bool fips = AuthenticatorBase.FipsEnabled;
            // This drops parsed attributes and, for ECC, sets the canonical curve name and flags.
            // It must run before BuildKeyExpression is used as associated data.
            ResetAttributes();
            if (passphrase == null || passphrase.Length <= 0)
            {
                protectionParameters.Clear();
                return;
            }

            // The timestamp is set before encryption, because OCB authenticates it through
            // BuildKeyExpression and WritePrivateKey writes the same value.
            UpdateProtectedAt();
            byte[] salt = new byte[8];
            // CBC takes a 16-byte IV, one AES block. OCB takes a 12-byte nonce.
            byte[] nonce = (fips ? new byte[16] : new byte[12]);
            int iterationCount = 7695360;
            IntegerConverter.FillRandom(salt, 0, salt.Length);
            IntegerConverter.FillRandom(nonce, 0, nonce.Length);
            ByteBuffer secret = new ByteBuffer();
            // In FIPS mode the secret expression also carries a hash entry; in OCB mode it does
            // not.
            WriteSecretExpression(secret, fips);
            // CBC here uses no padding mode, so the plaintext must fill whole 16-byte blocks. For
            // example, 37 bytes get 16 - 37 % 16 = 11 extra bytes, giving 48. The parser stops at
            // the outermost closing parenthesis, so the padding is never read as data.
            if (fips && secret.GetLength() % 16 != 0)
            {
                secret.AppendBytes(IntegerConverter.CreatePadding(16 - secret.GetLength() % 16));
            }

            ByteBuffer key = new ByteBuffer();
            SymmetricCipher s2k = new SymmetricCipher();
            s2k.Initialize(3, 2, iterationCount, salt, salt.Length);
            TextBuffer encrypted = new TextBuffer();
            try
            {
                // Both modes use a 128-bit key. That matches the mode names stored below, which
                // UnprotectKey maps back to 128-bit keys.
                s2k.DeriveKey(key, passphrase, 128);
                if (fips)
                {
                    EncryptCbc(7, key, nonce, secret, encrypted);
                }
                else
                {
                    EncryptOcb(key, nonce, secret, encrypted);
                }
            }
            catch (Exception ex)
            {
                throw new EdiException(ex);
            }

            // The order is fixed, because UnprotectKey and WriteProtection read these items by
            // position 0 to 5. Salt and nonce are stored raw here; WriteProtection hex-encodes
            // them on output.
            protectionParameters.Clear();
            protectionParameters.Add(ByteConverter.FromText(fips ? "openpgp-s2k3-sha1-aes-cbc" : "openpgp-s2k3-ocb-aes"));
            protectionParameters.Add(ByteConverter.FromText("sha1"));
            protectionParameters.Add(salt);
            // The count is stored as decimal text, "7695360", which UnprotectKey reads back with
            // int.Parse.
            protectionParameters.Add(ByteConverter.FromText(string.Concat(iterationCount)));
            protectionParameters.Add(nonce);
            protectionParameters.Add(encrypted.GetBytes());
        }

        /// <summary>
        /// Rebuilds the full key text in output: a "Key:" field holding the nested lists, then a
        /// "Created:" line. Every piece goes through WriteToken, so lines wrap at 71 columns.
        /// </summary>
        public void WritePrivateKey(ByteBuffer output)
        {
            TextBuffer text = new TextBuffer();
            output.Clear();
            bool isProtected = protectionParameters.Count > 0;
            if (isProtected)
            {
                // The header opens two lists, private-key and its algorithm list. The closing "))"
                // at the end closes both.
                WriteToken("Key: (protected-private-key (", output, true);
            }
            else
            {
                WriteToken("Key: (private-key (", output, true);
            }

            int type = keyType;
            // Public components come first. After them comes either the protected block or the
            // secret components, each in a "(name #hex#)" list at depth 3, which is where
            // ParseExpression reads values.
            if (type == 1)
            {
                WriteToken("rsa (n ", output, true);
                WriteHex(rsaParameters.Modulus, text, output);
                WriteToken(")(e ", output, true);
                WriteHex(rsaParameters.Exponent, text, output);
                if (isProtected)
                {
                    // When protected, the secret components are not written in clear; the
                    // ciphertext inside the protected list stands in for them.
                    WriteProtection(text, output);
                }
                else
                {
                    WriteToken(")(d ", output, true);
                    WriteHex(rsaParameters.D, text, output);
                    WriteToken(")(p ", output, true);
                    WriteHex(rsaParameters.P, text, output);
                    WriteToken(")(q ", output, true);
                    WriteHex(rsaParameters.Q, text, output);
                    WriteToken(")(u ", output, true);
                    WriteHex(rsaParameters.InverseQ, text, output);
                    WriteToken(")", output, true);
                }
            }
            else if (type == 2)
            {
                WriteToken("dsa (p ", output, true);
                WriteHex(dsaParameters.P, text, output);
                WriteToken(")(q ", output, true);
                WriteHex(dsaParameters.Q, text, output);
                WriteToken(")(g ", output, true);
                WriteHex(dsaParameters.G, text, output);
                WriteToken(")(y ", output, true);
                WriteHex(dsaParameters.Y, text, output);
                if (isProtected)
                {
                    WriteProtection(text, output);
                }
                else
                {
                    WriteToken(")(x ", output, true);
                    WriteHex(dsaParameters.X, text, output);
                    WriteToken(")", output, true);
                }
            }
            else if (type == 3)
            {
                WriteToken("ecc (curve ", output, true);
                // Curve ids 0 to 2 are the NIST names, which contain a space. They are quoted and
                // kept unsplit, so the parser reads them as one token; the other names are written
                // bare.
                if (eccParameters.Curve == 0 || eccParameters.Curve == 1 || eccParameters.Curve == 2)
                {
                    text.Clear();
                    text.AppendChar('"');
                    text.Append(curveName.GetText());
                    text.AppendChar('"');
                    WriteToken(text.GetText(), output, false);
                }
                else
                {
                    WriteToken(curveName.GetText(), output, true);
                }

                if (curveFlags.GetLength() > 0)
                {
                    WriteToken(")(flags ", output, true);
                    WriteToken(curveFlags.GetText(), output, true);
                }

                WriteToken(")(q ", output, true);
                // Edwards and Montgomery keys are written as the prefix byte 64 followed by the
                // raw public key. ApplyEccPoint removes that prefix on read. Other curves use the
                // uncompressed point encoding.
                bool rawKey = eccParameters.IsEdwards() || eccParameters.IsMontgomery();
                TextBuffer point = new TextBuffer();
                if (rawKey)
                {
                    point.AppendByte(64);
                    point.AppendBytes(eccParameters.RawPublicKey);
                }
                else
                {
                    byte[] value = eccParameters.EncodePoint(false);
                    point.AppendBytes(value);
                }

                WriteHex(point.GetBytes(), text, output);
                if (isProtected)
                {
                    WriteProtection(text, output);
                }
                else
                {
                    WriteToken(")(d ", output, true);
                    if (rawKey)
                    {
                        WriteHex(eccParameters.RawPrivateKey, text, output);
                    }
                    else
                    {
                        WriteHex(eccParameters.D, text, output);
                    }

                    WriteToken(")", output, true);
                }
            }
            else if (type == 4)
            {
                WriteToken("elg (p ", output, true);
                WriteHex(elGamalKey.P, text, output);
                WriteToken(")(g ", output, true);
                WriteHex(elGamalKey.G, text, output);
                WriteToken(")(y ", output, true);
                WriteHex(elGamalKey.Y, text, output);
                if (isProtected)
                {
                    WriteProtection(text, output);
                }
                else
                {
                    WriteToken(")(x ", output, true);
                    WriteHex(elGamalKey.X, text, output);
                    WriteToken(")", output, true);
                }
            }

            // Attributes are written before "))", which places them inside the algorithm list at
            // depth 3, the same level as the key components.
            WriteAttributes(text, output);
            WriteToken("))", output, true);
            // The "Created" line uses the time of writing; it is not stored in the object.
            output.AppendChar('\n');
            text.Clear();
            AppendTimestamp(text);
            output.Append("Created: ");
            output.Append(text.GetText());
            output.AppendChar('\n');
        }

        /// <summary>
        /// Loads key material from an RSAParameters, DSAParameters, EccParameters or ElGamalKey
        /// value. Any other object leaves keyType at 0. Protection items and the curve name are not
        /// changed here.
        /// </summary>
        public void SetKeyMaterial(object parameters)
        {
            keyType = 0;

            attributeNames.Clear();

            attributeValues.Clear();

            protectedAt.Clear();

            switch (parameters)
            {
                case RSAParameters rsa:
                    keyType = 1;
                    rsaParameters = default(RSAParameters);
                    CopyRsa(rsa, ref rsaParameters);
                    break;
                case DSAParameters dsa:
                    keyType = 2;
                    dsaParameters = default(DSAParameters);
                    CopyDsa(dsa, ref dsaParameters);
                    break;
                case EccParameters ecc:
                    keyType = 3;
                    eccParameters = new EccParameters();
                    CopyEcc(ecc, ref eccParameters);
                    // Curve25519 and Curve448 private keys are byte-reversed in place and flagged
                    // "djb-tweak". SetKeyValue reverses them again on read, so the original order
                    // comes back after a write and read. Edwards curves get "eddsa" with no
                    // reversal.
                    if (eccParameters.IsMontgomery() || eccParameters.IsEdwards())
                    {
                        if (eccParameters.IsCurve25519() || eccParameters.IsCurve448())
                        {
                            ByteConverter.Reverse(eccParameters.RawPrivateKey);
                            curveFlags.SetText("djb-tweak");
                        }
                        else
                        {
                            curveFlags.SetText("eddsa");
                        }
                    }
                    else
                    {
                        curveFlags.Clear();
                    }

                    break;
                case ElGamalKey elGamal:
                    // By this point keyType is 0 and the attributes are cleared, so a FIPS refusal
                    // leaves the object with no key.
                    if (AuthenticatorBase.FipsEnabled)
                    {
                        throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                    }

                    keyType = 4;
                    elGamalKey = new ElGamalKey();
                    CopyElGamal(elGamal, ref elGamalKey);
                    break;
            }

            // A key set this way is stamped with the current time, which later goes into the
            // written protected-at attribute.
            UpdateProtectedAt();
        }

        /// <summary>
        /// Parses one nested list of tokens starting at offset and stops when that outermost list
        /// closes. A token is a bare run of bytes, a double-quoted string with backslash escapes,
        /// or a length-prefixed "count:bytes" item. The state moves from none to name on the first
        /// token of a list, to value for the next token, and to protected while inside a protected
        /// list.
        /// </summary>
        private void ParseExpression(byte[] data, int offset, int length)
        {
            const int stateNone = 0;
            const int stateName = 1;
            const int stateValue = 2;
            const int stateProtected = 3;

            int index = offset;
            while (data[index] == 32)
            {
                index++;
            }

            // The expression must begin with "(" after spaces; otherwise nothing can be decoded.
            if (data[index] != 40)
            {
                throw new EdiException(148, "Cannot decode private key.");
            }

            byte current = 0;
            ByteBuffer token = new ByteBuffer();
            TextBuffer message = new TextBuffer();
            TextBuffer name = new TextBuffer();
            // depth is the current nesting level. tokenDepth is the level of the list that the
            // pending token belongs to; it is recorded before depth drops on ")", so a token ended
            // by ")" counts as part of the inner list.
            int depth = 0;
            int tokenDepth = 0;
            int state = stateNone;
            while (index < offset + length)
            {
                byte previous = current;
                current = data[index];
                index++;
                // A quoted string is copied into token without its quotes and is handled at the
                // next delimiter. This keeps names such as "NIST P-256" together despite the
                // space.
                if (current == 34)
                {
                    bool escaped = false;
                    while (index < offset + length)
                    {
                        current = data[index];
                        index++;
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
                            token.AppendByte(current);
                        }
                    }
                }
                else if (current == 58)
                {
                    // The digits collected so far give the byte count, which is copied verbatim.
                    // For example, in "3:rsa", "3" is collected, and at ":" three bytes "rsa" are
                    // taken and index jumps past them. The token is then handled at once, because
                    // this branch falls through.
                    int count = token.TakeNumber();
                    token.Append(data, index, count);
                    index += count;
                    if (state == stateNone)
                    {
                        state = stateName;
                    }
                }
                else if (current == 40)
                {
                    // Opening a list starts a new name, except inside a protected block: its
                    // nested lists must keep collecting items.
                    depth++;
                    tokenDepth = depth;
                    if (state != stateProtected)
                    {
                        state = stateNone;
                    }

                    // A token cannot be pending here in the writer's output, so dispatch is
                    // skipped.
                    continue;
                }
                else if (current == 41)
                {
                    tokenDepth = depth;
                    depth--;
                }
                else if (current == 32)
                {
                    // A space right after a newline marks a wrapped continuation line, unless a
                    // new list starts there. Skipping it lets a value such as "#A1B2" + newline +
                    // " C3D4#" rejoin as one token, "#A1B2C3D4#".
                    if (previous == 10 && index < offset + length && data[index] != 40)
                    {
                        continue;
                    }

                    if (state == stateNone)
                    {
                        state = stateName;
                    }
                }
                else
                {
                    // Line breaks are dropped, so wrapping never becomes part of a token.
                    if (current == 13 || current == 10)
                    {
                        continue;
                    }

                    token.AppendByte(current);
                    continue;
                }

                if (token.GetLength() > 0)
                {
                    if (state == stateName)
                    {
                        // Names are lowercased, so "RSA" or "Private-Key" are accepted.
                        // SetKeyValue compares against lower-case names.
                        token.ToLower();
                        // Depth 1 must name the key form, depth 2 names the algorithm, and depth 3
                        // holds a component name or "protected".
                        if (tokenDepth == 1)
                        {
                            if (!token.IsEqual("private-key") && !token.IsEqual("protected-private-key"))
                            {
                                message.SetText("Private key format ");
                                message.Append(token.GetText());
                                message.Append("is not supported.");
                                throw new EdiException(148, message.GetText());
                            }
                        }
                        else if (tokenDepth == 2)
                        {
                            // Naming the algorithm sets keyType and clears the matching struct.
                            // Other names at depth 2, such as "hash" in decrypted text, leave
                            // keyType as it is.
                            if (token.IsEqual("rsa"))
                            {
                                keyType = 1;
                                rsaParameters = default(RSAParameters);
                            }
                            else if (token.IsEqual("dsa"))
                            {
                                keyType = 2;
                                dsaParameters = default(DSAParameters);
                            }
                            else if (token.IsEqual("ecc"))
                            {
                                keyType = 3;
                                eccParameters = new EccParameters();
                            }
                            else if (token.IsEqual("elg"))
                            {
                                if (AuthenticatorBase.FipsEnabled)
                                {
                                    throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                                }

                                keyType = 4;
                                elGamalKey = new ElGamalKey();
                            }
                        }
                        else if (tokenDepth == 3 && token.IsEqual("protected"))
                        {
                            state = stateProtected;
                        }

                        // The name is kept until its value token arrives. Protected state is not
                        // moved to value, so the tokens that follow are collected instead.
                        name.SetBytes(token.ToArray(), token.GetLength());
                        if (state == stateName)
                        {
                            state = stateValue;
                        }
                    }
                    else if (state == stateValue)
                    {
                        // Only values at depth 3 are stored; values of deeper or shallower lists
                        // are ignored.
                        if (tokenDepth == 3)
                        {
                            SetKeyValue(name, token, message);
                        }
                    }
                    else if (state == stateProtected)
                    {
                        // A ")" at depth 3 closes the protected list itself; the token before it
                        // is still collected as the last item.
                        if (current == 41 && tokenDepth == 3)
                        {
                            state = stateNone;
                        }

                        protectionParameters.Add(token.ToArray());
                    }

                    token.Clear();
                }

                // This handles the same close when no token was pending, for example when the
                // protected list ends right after a nested list.
                if (state == stateProtected && current == 41 && tokenDepth == 3)
                {
                    state = stateNone;
                }

                // Text after the outermost list, such as CBC padding or further header lines, is
                // never read.
                if (depth == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Stores one component under the current keyType. Numbers pass through DecodeValue, so
        /// both "#hex#" and raw bytes are accepted. Unrecognised names go to AddAttribute. With
        /// keyType 0, nothing is stored.
        /// </summary>
        private void SetKeyValue(TextBuffer name, ByteBuffer value, TextBuffer message)
        {
            if (keyType == 1)
            {
                if (name.IsEqual("n"))
                {
                    rsaParameters.Modulus = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("e"))
                {
                    rsaParameters.Exponent = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("d"))
                {
                    rsaParameters.D = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("p"))
                {
                    rsaParameters.P = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("q"))
                {
                    rsaParameters.Q = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("u"))
                {
                    rsaParameters.InverseQ = DecodeValue(value.ToArray(), value.GetLength());
                }
                else
                {
                    AddAttribute(name, value.GetText());
                }
            }
            else if (keyType == 2)
            {
                if (name.IsEqual("p"))
                {
                    dsaParameters.P = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("q"))
                {
                    dsaParameters.Q = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("g"))
                {
                    dsaParameters.G = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("y"))
                {
                    dsaParameters.Y = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("x"))
                {
                    dsaParameters.X = DecodeValue(value.ToArray(), value.GetLength());
                }
                else
                {
                    AddAttribute(name, value.GetText());
                }
            }
            else if (keyType == 3)
            {
                if (name.IsEqual("curve"))
                {
                    // The original spelling is kept for writing back before the value is
                    // lowercased for matching. An unknown curve stops parsing with error 148.
                    curveName.SetText(value.GetText());
                    value.ToLower();
                    if (value.IsEqual("nist p-256"))
                    {
                        eccParameters.Curve = 0;
                    }
                    else if (value.IsEqual("nist p-384"))
                    {
                        eccParameters.Curve = 1;
                    }
                    else if (value.IsEqual("nist p-521"))
                    {
                        eccParameters.Curve = 2;
                    }
                    else if (value.IsEqual("ed448"))
                    {
                        eccParameters.Curve = 4;
                    }
                    else if (value.IsEqual("ed25519"))
                    {
                        eccParameters.Curve = 3;
                    }
                    else if (value.IsEqual("curve25519"))
                    {
                        eccParameters.Curve = 5;
                    }
                    else if (value.IsEqual("curve448"))
                    {
                        eccParameters.Curve = 6;
                    }
                    else if (value.IsEqual("secp256k1"))
                    {
                        eccParameters.Curve = 10;
                    }
                    else if (value.IsEqual("secp224k1"))
                    {
                        eccParameters.Curve = 9;
                    }
                    else if (value.IsEqual("secp192k1"))
                    {
                        eccParameters.Curve = 8;
                    }
                    else if (value.IsEqual("secp160k1"))
                    {
                        eccParameters.Curve = 7;
                    }
                    else if (value.IsEqual("brainpoolp256r1"))
                    {
                        eccParameters.Curve = 14;
                    }
                    else if (value.IsEqual("brainpoolp384r1"))
                    {
                        eccParameters.Curve = 16;
                    }
                    else if (value.IsEqual("brainpoolp512r1"))
                    {
                        eccParameters.Curve = 17;
                    }
                    else
                    {
                        message.SetText("Unsupported ECC curve ");
                        message.Append(curveName.GetText());
                        throw new EdiException(148, message.GetText());
                    }
                }
                else if (name.IsEqual("q"))
                {
                    // The curve must already be set, because ApplyEccPoint picks raw or encoded
                    // handling and the key length from it. WritePrivateKey writes the curve before
                    // q.
                    ByteBuffer point = new ByteBuffer();
                    DecodeInto(value.ToArray(), value.GetLength(), point);
                    SetEccPoint(point);
                }
                else if (name.IsEqual("d"))
                {
                    // Like q, this depends on the curve, and also on the flags being read first:
                    // the "djb-tweak" reversal is only applied if curveFlags is already set when d
                    // arrives.
                    if (eccParameters.IsEdwards() || eccParameters.IsMontgomery())
                    {
                        eccParameters.RawPrivateKey = DecodeValue(value.ToArray(), value.GetLength());
                        if (curveFlags.Contains("djb-tweak"))
                        {
                            ByteConverter.Reverse(eccParameters.RawPrivateKey);
                        }
                    }
                    else
                    {
                        eccParameters.D = DecodeValue(value.ToArray(), value.GetLength());
                    }
                }
                else if (name.IsEqual("flags"))
                {
                    curveFlags.SetText(value.GetText());
                }
                else
                {
                    AddAttribute(name, value.GetText());
                }
            }
            else if (keyType == 4)
            {
                if (name.IsEqual("p"))
                {
                    elGamalKey.P = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("g"))
                {
                    elGamalKey.G = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("x"))
                {
                    elGamalKey.X = DecodeValue(value.ToArray(), value.GetLength());
                }
                else if (name.IsEqual("y"))
                {
                    elGamalKey.Y = DecodeValue(value.ToArray(), value.GetLength());
                }
                else
                {
                    AddAttribute(name, value.GetText());
                }
            }
        }

        /// <summary>
        /// OCB decryption. The last 16 bytes of the stored ciphertext are the tag that EncryptOcb
        /// appended. For example, 100 bytes split into 84 bytes of ciphertext and 16 bytes of tag.
        /// </summary>
        private void DecryptOcb(ByteBuffer key, ByteBuffer nonce, ByteBuffer encrypted, TextBuffer output)
        {
            if (PgpHelpers.IsFipsMode() || AuthenticatorBase.FipsEnabled)
            {
                throw new EdiException(125, "AES OCB mode is not a FIPS compliant algorithm.");
            }

            // The associated data is the public key expression, including the curve text, flags,
            // protected-at and attributes. If any of them differ from what they were at
            // encryption, the tag check fails.
            byte[] associatedData = BuildKeyExpression(true);
            byte[] tag = new byte[16];
            ArrayUtil.Copy((Array)encrypted.ToArray(), encrypted.GetLength() - tag.Length, tag, 0, tag.Length);
            IAeadCipher cipher = (IAeadCipher)CipherSizes.Create("aes-ocb");
            cipher.SetTagSize(128);
            IGcmTransform transform = cipher.CreateDecryptor(key.ToArray(), nonce.ToArray(), associatedData, tag);
            byte[] value = transform.TransformFinalBlock(encrypted.ToArray(), 0, encrypted.GetLength() - tag.Length);
            output.SetBytes(value, value.Length);
        }

        /// <summary>
        /// Writes the OCB ciphertext followed by the 16-byte tag, the layout DecryptOcb splits
        /// apart.
        /// </summary>
        private void EncryptOcb(ByteBuffer key, byte[] nonce, ByteBuffer plain, TextBuffer output)
        {
            if (PgpHelpers.IsFipsMode() || AuthenticatorBase.FipsEnabled)
            {
                throw new EdiException(125, "AES OCB mode is not a FIPS compliant algorithm.");
            }

            byte[] associatedData = BuildKeyExpression(true);
            IAeadCipher cipher = (IAeadCipher)CipherSizes.Create("aes-ocb");
            cipher.SetTagSize(128);
            IGcmTransform transform = cipher.CreateEncryptor(key.ToArray(), nonce, associatedData);
            byte[] value = transform.TransformFinalBlock(plain.ToArray(), 0, plain.GetLength());
            output.AppendData(value);
            output.AppendRange(transform.GetTag(), 16);
        }

        /// <summary>
        /// No padding is removed, so any padding bytes stay in the output. The caller relies on the
        /// parser stopping at the outermost list.
        /// </summary>
        private void DecryptCbc(int algorithm, ByteBuffer key, ByteBuffer iv, ByteBuffer encrypted, TextBuffer output)
        {
            IntegerConverter cipher = PgpHelpers.CreateSymmetricAlgorithm(algorithm, key.ToArray(), iv.ToArray(), true, CipherMode.CBC, PaddingMode.None);
            byte[] value = cipher.Decrypt(encrypted.ToArray(), 0, encrypted.GetLength(), true);
            output.SetBytes(value, value.Length);
        }

        /// <summary>
        /// The input must already be a whole number of blocks, because padding is off; ProtectKey
        /// pads before calling this.
        /// </summary>
        private void EncryptCbc(int algorithm, ByteBuffer key, byte[] iv, ByteBuffer plain, TextBuffer output)
        {
            IntegerConverter cipher = PgpHelpers.CreateSymmetricAlgorithm(algorithm, key.ToArray(), iv, false, CipherMode.CBC, PaddingMode.None);
            byte[] value = cipher.Encrypt(plain.ToArray(), 0, plain.GetLength(), true);
            output.SetBytes(value, value.Length);
        }

        /// <summary>
        /// Handles the native protection layout. Item 3 is a one-byte version, item 5 the algorithm
        /// name, item 6 "skey", and from item 7 onward a run of entries. Secret values come either
        /// from clear entries or from an encrypted block that is decrypted with UnwrapSessionKey.
        /// </summary>
        private void UnprotectNativeKey(string passphrase)
        {
            SymmetricCipher s2k = new SymmetricCipher();
            TextBuffer message = new TextBuffer();
            byte[] version = protectionParameters[3];
            if (version.Length != 1 || version[0] != 52)
            {
                message.SetText("Unsupported openpgp-native version ");
                message.AppendNumber(version[0]);
                message.Append(". Private key file: ");
                message.Append(keyFile.GetText());
                throw new EdiException(148, message.GetText());
            }

            int count = protectionParameters.Count;
            string algorithmName = ByteConverter.ToText(protectionParameters[5]);
            string format = ByteConverter.ToText(protectionParameters[6]);
            // Names are compared exactly, so for example "rsa" in lower case is rejected.
            if (!Matches("skey", format))
            {
                throw new EdiException(148, "Invalid openpgp-native skey format.");
            }

            if (!Matches("RSA", algorithmName) && !Matches("DSA", algorithmName) && !Matches("ELG", algorithmName))
            {
                message.SetText("Unsupported openpgp-native asymmetric algorithm ");
                message.Append(algorithmName);
                message.Append(". Private key file: ");
                message.Append(keyFile.GetText());
                throw new EdiException(148, message.GetText());
            }

            int symmetricAlgorithm = 0;
            // valueIndex counts the clear value entries in order. For RSA, positions 2 to 5 are d,
            // p, q and u, after n and e. For DSA, position 4 is x, after p, q, g and y. For
            // ElGamal, position 3 is x, after p, g and y.
            int index = 7;
            int valueIndex = 0;
            bool unprotected = false;
            ByteBuffer keyData = new ByteBuffer();
            TextBuffer encrypted = new TextBuffer();
            while (index < count)
            {
                byte[] item = protectionParameters[index];
                int itemLength = item.Length;
                // A one-byte marker item means the next item is a clear value. The index moves
                // onto that value, and the loop's own increment then skips past it.
                if (itemLength == 1 && item[0] == 95)
                {
                    index++;
                    item = protectionParameters[index];
                    itemLength = item.Length;
                    if (keyType == 1)
                    {
                        switch (valueIndex)
                        {
                            case 2:
                                {
                                    byte[] mpi = DecodeValue(item, itemLength);
                                    rsaParameters.D = ByteConverter.Clone(mpi);
                                    break;
                                }
                            case 3:
                                {
                                    byte[] mpi = DecodeValue(item, itemLength);
                                    rsaParameters.P = ByteConverter.Clone(mpi);
                                    break;
                                }
                            case 4:
                                {
                                    byte[] mpi = DecodeValue(item, itemLength);
                                    rsaParameters.Q = ByteConverter.Clone(mpi);
                                    break;
                                }
                            case 5:
                                {
                                    byte[] mpi = DecodeValue(item, itemLength);
                                    rsaParameters.InverseQ = ByteConverter.Clone(mpi);
                                    break;
                                }
                        }
                    }
                    else if (keyType == 2 && valueIndex == 4)
                    {
                        byte[] mpi = DecodeValue(item, itemLength);
                        dsaParameters.X = ByteConverter.Clone(mpi);
                    }
                    else if (keyType == 4 && valueIndex == 3)
                    {
                        byte[] mpi = DecodeValue(item, itemLength);
                        elGamalKey.X = ByteConverter.Clone(mpi);
                    }

                    valueIndex++;
                }
                else if (itemLength == 1 && item[0] == 101)
                {
                    index++;
                    item = protectionParameters[index];
                    byte[] data = DecodeValue(item, item.Length);
                    encrypted.SetBytes(data, data.Length);
                }
                else if (itemLength == 4 && item[0] == 99 && item[1] == 115 && item[2] == 117 && item[3] == 109)
                {
                    // The checksum entry needs no handling.
                }
                else if (itemLength == 10)
                {
                    string entryName = ByteConverter.ToText(item);
                    if (Matches("protection", entryName))
                    {
                        string protection = ByteConverter.ToText(protectionParameters[index + 1]);
                        if (Matches("sum", protection))
                        {
                            message.SetText("Unsupported openpgp-native checksum algorithm sum. Private key file: ");
                            message.Append(keyFile.GetText());
                            throw new EdiException(148, message.GetText());
                        }

                        // With "none", the secret values are expected among the clear entries
                        // already read, and no decryption follows.
                        if (Matches("none", protection))
                        {
                            unprotected = true;
                        }
                        else
                        {
                            // The seven items after "protection" are: kind, cipher name, IV, s2k
                            // mode digit, hash name, salt and count. index += 7 plus the loop
                            // increment skips all of them. For example, an entry at index 12 reads
                            // items 13 to 19 and resumes at 20.
                            string cipherName = ByteConverter.ToText(protectionParameters[index + 2]);
                            symmetricAlgorithm = PgpHelpers.ParseSymmetricAlgorithm(cipherName);
                            item = protectionParameters[index + 3];
                            byte[] iv = DecodeValue(item, item.Length);
                            keyData.Assign(iv, iv.Length);
                            item = protectionParameters[index + 4];
                            // This converts a single ASCII digit to its value; for example, '3'
                            // gives 3.
                            int s2kMode = item[0] - 48;
                            string hashName = ByteConverter.ToText(protectionParameters[index + 5]);
                            int hashAlgorithm = PgpHelpers.ParseHashAlgorithm(hashName);
                            item = protectionParameters[index + 6];
                            byte[] salt = DecodeValue(item, item.Length);
                            int iterationCount = ByteConverter.ParseInt(ByteConverter.ToText(protectionParameters[index + 7]));
                            index += 7;
                            s2k.Initialize(s2kMode, hashAlgorithm, iterationCount, salt, salt.Length);
                        }
                    }
                }

                index++;
            }

            if (!unprotected)
            {
                // Usage 254 makes UnwrapSessionKey derive the key with the s2k and expect a
                // 20-byte digest at the end of the plaintext.
                int s2kUsage = 254;
                TextBuffer decrypted = new TextBuffer();
                // The IV is placed in front of the ciphertext, because UnwrapSessionKey takes the
                // first cipher block of its input as the IV.
                keyData.Append(encrypted.GetBytes(), encrypted.GetLength());
                TextBuffer mpiBuffer = new TextBuffer();
                Packet packet = new Packet();
                try
                {
                    UnwrapSessionKey(symmetricAlgorithm, s2kUsage, passphrase, s2k, keyData.ToArray(), keyData.GetLength(), decrypted);
                    packet.Load(decrypted.GetBytes(), decrypted.GetLength());
                    // The decrypted values are read in a fixed order: d, p, q, u for RSA, and a
                    // single x for DSA and ElGamal.
                    if (keyType == 1)
                    {
                        packet.ReadMpi(mpiBuffer);
                        rsaParameters.D = ByteConverter.Clone(mpiBuffer.GetBytes());
                        mpiBuffer.Clear();
                        packet.ReadMpi(mpiBuffer);
                        rsaParameters.P = ByteConverter.Clone(mpiBuffer.GetBytes());
                        mpiBuffer.Clear();
                        packet.ReadMpi(mpiBuffer);
                        rsaParameters.Q = ByteConverter.Clone(mpiBuffer.GetBytes());
                        mpiBuffer.Clear();
                        packet.ReadMpi(mpiBuffer);
                        rsaParameters.InverseQ = ByteConverter.Clone(mpiBuffer.GetBytes());
                        mpiBuffer.Clear();
                    }
                    else if (keyType == 2)
                    {
                        packet.ReadMpi(mpiBuffer);
                        dsaParameters.X = ByteConverter.Clone(mpiBuffer.GetBytes());
                    }
                    else if (keyType == 4)
                    {
                        packet.ReadMpi(mpiBuffer);
                        elGamalKey.X = ByteConverter.Clone(mpiBuffer.GetBytes());
                    }
                }
                catch (Exception ex)
                {
                    // Any failure during unwrapping or value reading is reported as error 123,
                    // with the inner message kept.
                    throw new EdiException(ex, 123, PgpHelpers.FormatErrorMessage(123, EdiException.GetMessage(ex)));
                }
            }
        }

        /// <summary>
        /// string.Equals is an exact, case-sensitive comparison. A null value returns false.
        /// </summary>
        private bool Matches(string expected, string value)
        {
            bool result = expected.Equals(value);

            return result;
        }

        /// <summary>
        /// Builds the length-prefixed form of the key as one list, for example "(3:rsa(1:n256:"
        /// followed by the 256 modulus bytes and ")". publicOnly drops the secret components. The
        /// public form is the OCB associated data; the full form is hashed into the secret
        /// expression.
        /// </summary>
        private byte[] BuildKeyExpression(bool publicOnly)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AppendChar('(');
            if (keyType == 1)
            {
                buffer.Append("3:rsa(1:n");
                buffer.AppendNumber(rsaParameters.Modulus.Length);
                buffer.AppendChar(':');
                buffer.Append(rsaParameters.Modulus, rsaParameters.Modulus.Length);
                buffer.Append(")(1:e");
                buffer.AppendNumber(rsaParameters.Exponent.Length);
                buffer.AppendChar(':');
                buffer.Append(rsaParameters.Exponent, rsaParameters.Exponent.Length);
                buffer.AppendChar(')');
                if (!publicOnly)
                {
                    buffer.Append("(1:d");
                    buffer.AppendNumber(rsaParameters.D.Length);
                    buffer.AppendChar(':');
                    buffer.Append(rsaParameters.D, rsaParameters.D.Length);
                    buffer.Append(")(1:p");
                    buffer.AppendNumber(rsaParameters.P.Length);
                    buffer.AppendChar(':');
                    buffer.Append(rsaParameters.P, rsaParameters.P.Length);
                    buffer.Append(")(1:q");
                    buffer.AppendNumber(rsaParameters.Q.Length);
                    buffer.AppendChar(':');
                    buffer.Append(rsaParameters.Q, rsaParameters.Q.Length);
                    buffer.Append(")(1:u");
                    buffer.AppendNumber(rsaParameters.InverseQ.Length);
                    buffer.AppendChar(':');
                    buffer.Append(rsaParameters.InverseQ, rsaParameters.InverseQ.Length);
                    buffer.AppendChar(')');
                }
            }
            else if (keyType == 2)
            {
                buffer.Append("3:dsa(1:p");
                buffer.AppendNumber(dsaParameters.P.Length);
                buffer.AppendChar(':');
                buffer.Append(dsaParameters.P, dsaParameters.P.Length);
                buffer.Append(")(1:q");
                buffer.AppendNumber(dsaParameters.Q.Length);
                buffer.AppendChar(':');
                buffer.Append(dsaParameters.Q, dsaParameters.Q.Length);
                buffer.Append(")(1:g");
                buffer.AppendNumber(dsaParameters.G.Length);
                buffer.AppendChar(':');
                buffer.Append(dsaParameters.G, dsaParameters.G.Length);
                buffer.Append(")(1:y");
                buffer.AppendNumber(dsaParameters.Y.Length);
                buffer.AppendChar(':');
                buffer.Append(dsaParameters.Y, dsaParameters.Y.Length);
                buffer.AppendChar(')');
                if (!publicOnly)
                {
                    buffer.Append("(1:x");
                    buffer.AppendNumber(dsaParameters.X.Length);
                    buffer.AppendChar(':');
                    buffer.Append(dsaParameters.X, dsaParameters.X.Length);
                    buffer.AppendChar(')');
                }
            }
            else if (keyType == 3)
            {
                buffer.Append("3:ecc(5:curve");
                buffer.AppendNumber(curveName.GetLength());
                buffer.AppendChar(':');
                buffer.Append(curveName.GetText());
                buffer.AppendChar(')');

                bool rawKey = eccParameters.IsEdwards() || eccParameters.IsMontgomery();
                // Flags are included only for Edwards and Montgomery curves, the only ones
                // ResetAttributes and SetKeyMaterial give flags to.
                if (rawKey && curveFlags.GetLength() > 0)
                {
                    buffer.Append("(5:flags");
                    buffer.AppendNumber(curveFlags.GetLength());
                    buffer.AppendChar(':');
                    buffer.Append(curveFlags.GetText());
                    buffer.AppendChar(')');
                }

                buffer.Append("(1:q");
                TextBuffer point = new TextBuffer();
                // This uses the same prefixed or encoded point bytes as WritePrivateKey, so the
                // associated data matches the q value that is written out.
                if (rawKey)
                {
                    point.AppendByte(64);
                    point.AppendRange(eccParameters.RawPublicKey, eccParameters.RawPublicKey.Length);
                }
                else
                {
                    byte[] value = eccParameters.EncodePoint(false);
                    point.AppendBytes(value);
                }

                buffer.AppendNumber(point.GetLength());
                buffer.AppendChar(':');
                buffer.Append(point.GetBytes(), point.GetLength());
                buffer.AppendChar(')');
                if (!publicOnly)
                {
                    buffer.Append("(1:d");
                    if (rawKey)
                    {
                        buffer.AppendNumber(eccParameters.RawPrivateKey.Length);
                        buffer.AppendChar(':');
                        buffer.Append(eccParameters.RawPrivateKey, eccParameters.RawPrivateKey.Length);
                    }
                    else
                    {
                        buffer.AppendNumber(eccParameters.D.Length);
                        buffer.AppendChar(':');
                        buffer.Append(eccParameters.D, eccParameters.D.Length);
                    }

                    buffer.AppendChar(')');
                }
            }
            else if (keyType == 4)
            {
                buffer.Append("3:elg(1:p");
                buffer.AppendNumber(elGamalKey.P.Length);
                buffer.AppendChar(':');
                buffer.Append(elGamalKey.P, elGamalKey.P.Length);
                buffer.Append(")(1:g");
                buffer.AppendNumber(elGamalKey.G.Length);
                buffer.AppendChar(':');
                buffer.Append(elGamalKey.G, elGamalKey.G.Length);
                buffer.Append(")(1:y");
                buffer.AppendNumber(elGamalKey.Y.Length);
                buffer.AppendChar(':');
                buffer.Append(elGamalKey.Y, elGamalKey.Y.Length);
                buffer.AppendChar(')');
                if (!publicOnly)
                {
                    buffer.Append("(1:x");
                    buffer.AppendNumber(elGamalKey.X.Length);
                    buffer.AppendChar(':');
                    buffer.Append(elGamalKey.X, elGamalKey.X.Length);
                    buffer.AppendChar(')');
                }
            }

            // protected-at and the attributes are part of the expression, so after protection they
            // must not change, or the OCB tag will no longer verify.
            if (protectedAt.GetLength() > 0)
            {
                buffer.Append("(12:protected-at");
                buffer.AppendNumber(protectedAt.GetLength());
                buffer.AppendChar(':');
                buffer.Append(protectedAt.GetText(), protectedAt.GetLength());
                buffer.AppendChar(')');
            }

            int count = attributeNames.GetCount();
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    buffer.AppendChar('(');
                    string attributeName = attributeNames.Get(i);
                    buffer.AppendNumber(attributeNames.GetLength(i));
                    buffer.AppendChar(':');
                    // Each attribute is one list holding two length-prefixed items, the name and
                    // then the value.
                    buffer.Append(attributeName, attributeNames.GetLength(i));
                    buffer.AppendNumber(attributeValues.GetLength(i));
                    buffer.AppendChar(':');
                    buffer.Append(attributeValues.Get(i), attributeValues.GetLength(i));
                    buffer.AppendChar(')');
                }
            }

            buffer.AppendChar(')');
            byte[] result = buffer.ToArray();

            return result;
        }

        private void SetEccPoint(ByteBuffer point)
        {
            ApplyEccPoint(eccParameters, point);
        }

        /// <summary>
        /// A value enclosed in '#' on both ends is hex and is decoded between them. For example,
        /// "#0A1B#" (6 bytes) becomes the bytes 0x0A and 0x1B. Anything else is returned as the
        /// same array, unchanged. The input must hold at least one byte.
        /// </summary>
        private byte[] DecodeValue(byte[] data, int length)
        {
            string text;
            byte[] result;
            if (data[0] == 35 && data[length - 1] == 35)
            {
                text = ByteConverter.ToText(data, 1, length - 2);
                result = ByteConverter.FromHex(text);
            }
            else
            {
                result = data;
            }

            return result;
        }

        private void DecodeInto(byte[] data, int length, ByteBuffer output)
        {
            output.Assign(DecodeValue(data, length));
        }

        /// <summary>
        /// Handles the character after a backslash in a quoted string: slash, backslash and quote
        /// stand for themselves, and b, f, n, r and t become control characters. Any other
        /// character keeps its backslash, so "\x" stays "\x".
        /// </summary>
        private void AppendEscaped(byte value, ByteBuffer output)
        {
            char character = (char)value;

            switch (character)
            {
                case '/':
                case '\\':
                case '"':
                    output.AppendByte(value);
                    break;

                case 'b':
                    output.AppendChar('\b');
                    break;

                case 'f':
                    output.AppendChar('\f');
                    break;

                case 'n':
                    output.AppendChar('\n');
                    break;

                case 'r':
                    output.AppendChar('\r');
                    break;

                case 't':
                    output.AppendChar('\t');
                    break;

                default:
                    output.AppendChar('\\');
                    output.AppendByte(value);
                    break;
            }
        }

        /// <summary>
        /// Formats the current Unix time with an empty pattern. It serves both protected-at and the
        /// "Created" line.
        /// </summary>
        private void AppendTimestamp(TextBuffer output)
        {
            long value = PgpHelpers.GetCurrentUnixTime();
            PgpHelpers.AppendFormattedDate(value, "", output);
        }

        private void UpdateProtectedAt()
        {
            protectedAt.Clear();
            AppendTimestamp(protectedAt);
        }

        /// <summary>
        /// Clears attributes, protected-at and the curve text. For ECC it then sets the canonical
        /// curve name for the numeric id, the reverse of the mapping in SetKeyValue. Ed curves get
        /// "eddsa", Curve25519 and Curve448 get "djb-tweak", and an unknown id leaves the name
        /// empty.
        /// </summary>
        private void ResetAttributes()
        {
            attributeNames.Clear();
            attributeValues.Clear();

            protectedAt.Clear();
            curveName.Clear();
            curveFlags.Clear();
            if (keyType == 3)
            {
                if (eccParameters.Curve == 0)
                {
                    curveName.SetText("NIST P-256");
                    return;
                }

                if (eccParameters.Curve == 1)
                {
                    curveName.SetText("NIST P-384");
                    return;
                }

                if (eccParameters.Curve == 2)
                {
                    curveName.SetText("NIST P-521");
                    return;
                }

                if (eccParameters.Curve == 3)
                {
                    curveName.SetText("Ed25519");
                    curveFlags.SetText("eddsa");
                    return;
                }

                if (eccParameters.Curve == 4)
                {
                    curveName.SetText("Ed448");
                    curveFlags.SetText("eddsa");
                    return;
                }

                if (eccParameters.Curve == 5)
                {
                    curveName.SetText("Curve25519");
                    curveFlags.SetText("djb-tweak");
                    return;
                }

                if (eccParameters.Curve == 6)
                {
                    curveName.SetText("Curve448");
                    curveFlags.SetText("djb-tweak");
                    return;
                }

                if (eccParameters.Curve == 10)
                {
                    curveName.SetText("secp256k1");
                    return;
                }

                if (eccParameters.Curve == 9)
                {
                    curveName.SetText("secp224k1");
                    return;
                }

                if (eccParameters.Curve == 8)
                {
                    curveName.SetText("secp192k1");
                    return;
                }

                if (eccParameters.Curve == 7)
                {
                    curveName.SetText("secp160k1");
                    return;
                }

                if (eccParameters.Curve == 14)
                {
                    curveName.SetText("brainpoolP256r1");
                    return;
                }

                if (eccParameters.Curve == 16)
                {
                    curveName.SetText("brainpoolP384r1");
                    return;
                }

                if (eccParameters.Curve == 17)
                {
                    curveName.SetText("brainpoolP512r1");
                    return;
                }
            }
        }

        /// <summary>
        /// protected-at has its own field, so it is not duplicated in the attribute lists, which
        /// WriteAttributes writes after it.
        /// </summary>
        private void AddAttribute(TextBuffer name, string value)
        {
            if (name.IsEqual("protected-at"))
            {
                protectedAt.SetText(value);
            }
            else
            {
                attributeNames.Add(name.GetText());
                attributeValues.Add(value);
            }
        }

        /// <summary>
        /// Builds the plaintext that ProtectKey encrypts: "(((1:d" plus length:bytes, then further
        /// components, "))", an optional hash list and ")". The three opening parentheses match
        /// UnprotectKey's check, and put the components at depth 3 so that parsing routes them to
        /// SetKeyValue.
        /// </summary>
        private void WriteSecretExpression(ByteBuffer output, bool includeHash)
        {
            output.Append("(((1:");
            if (keyType == 1)
            {
                output.AppendChar('d');
                output.AppendNumber(rsaParameters.D.Length);
                output.AppendChar(':');
                output.Append(rsaParameters.D, rsaParameters.D.Length);
                output.Append(")(1:p");
                output.AppendNumber(rsaParameters.P.Length);
                output.AppendChar(':');
                output.Append(rsaParameters.P, rsaParameters.P.Length);
                output.Append(")(1:q");
                output.AppendNumber(rsaParameters.Q.Length);
                output.AppendChar(':');
                output.Append(rsaParameters.Q, rsaParameters.Q.Length);
                output.Append(")(1:u");
                output.AppendNumber(rsaParameters.InverseQ.Length);
                output.AppendChar(':');
                output.Append(rsaParameters.InverseQ, rsaParameters.InverseQ.Length);
            }
            else if (keyType == 2)
            {
                output.AppendChar('x');
                output.AppendNumber(dsaParameters.X.Length);
                output.AppendChar(':');
                output.Append(dsaParameters.X, dsaParameters.X.Length);
            }
            else if (keyType == 3)
            {
                output.AppendChar('d');
                if (eccParameters.IsMontgomery() || eccParameters.IsEdwards())
                {
                    output.AppendNumber(eccParameters.RawPrivateKey.Length);
                    output.AppendChar(':');
                    output.Append(eccParameters.RawPrivateKey, eccParameters.RawPrivateKey.Length);
                }
                else
                {
                    output.AppendNumber(eccParameters.D.Length);
                    output.AppendChar(':');
                    output.Append(eccParameters.D, eccParameters.D.Length);
                }
            }
            else if (keyType == 4)
            {
                output.AppendChar('x');
                output.AppendNumber(elGamalKey.X.Length);
                output.AppendChar(':');
                output.Append(elGamalKey.X, elGamalKey.X.Length);
            }

            output.Append("))");
            // The hash list, "(4:hash4:sha120:" plus 20 bytes and ")", covers the full key
            // expression, including the secrets, protected-at and attributes. The length 20 is
            // written as a constant.
            if (includeHash)
            {
                try
                {
                    output.Append("(4:hash");
                    output.Append("4:sha1");
                    output.AppendNumber(20);
                    output.AppendChar(':');
                    byte[] value = BuildKeyExpression(false);
                    IntegerConverter hash = PgpHelpers.CreateSymmetricCipher(2);
                    PgpHelpers.FinishCipher(hash, value, value.Length);
                    PgpHelpers.CopyCipherOutputStream(hash, output);
                    output.AppendChar(')');
                }
                catch (Exception ex)
                {
                    throw new EdiException(ex);
                }
            }

            output.AppendChar(')');
        }

        /// <summary>
        /// Values are written as "#hex#" and may be split across lines; the parser's
        /// continuation-line rule joins them again.
        /// </summary>
        private void WriteHex(byte[] value, TextBuffer text, ByteBuffer output)
        {
            text.Clear();
            text.AppendChar('#');
            PgpHelpers.AppendEncodedBytes(value, value.Length, text);
            text.AppendChar('#');
            WriteToken(text.GetText(), output, true);
        }

        /// <summary>
        /// Writes the protected list in the nested shape that ParseExpression collects: mode, then
        /// "((" hash, salt and quoted count ")", then nonce ")", then ciphertext ")". The items are
        /// read by position, so protectionParameters must hold at least six.
        /// </summary>
        private void WriteProtection(TextBuffer text, ByteBuffer output)
        {
            WriteToken(")(protected ", output, true);
            WriteToken(ByteConverter.ToTokenText(protectionParameters[0]), output, true);
            WriteToken(" ((", output, true);
            WriteToken(ByteConverter.ToTokenText(protectionParameters[1]), output, true);
            byte[] salt = protectionParameters[2];
            byte[] nonce = protectionParameters[4];
            byte[] encrypted = protectionParameters[5];
            WriteToken(" ", output, true);
            WriteHex(salt, text, output);
            text.Clear();
            text.SetText(" \"");
            text.AppendBytes(protectionParameters[3]);
            text.Append("\")");
            // The quoted count is written unsplit so that it does not break across a line.
            WriteToken(text.GetText(), output, false);
            WriteHex(nonce, text, output);
            WriteToken(")", output, true);
            WriteHex(encrypted, text, output);
            WriteToken(")", output, true);
        }

        /// <summary>
        /// protected-at is quoted and kept on one line. The other attributes are written as bare
        /// name and value tokens inside their own lists at depth 3.
        /// </summary>
        private void WriteAttributes(TextBuffer text, ByteBuffer output)
        {
            int i;
            if (protectedAt.GetLength() > 0)
            {
                WriteToken("(protected-at ", output, true);
                text.Clear();
                text.AppendChar('"');
                text.Append(protectedAt.GetText());
                text.AppendChar('"');
                WriteToken(text.GetText(), output, false);
                WriteToken(")", output, true);
            }

            for (i = 0; i < attributeNames.GetCount(); i++)
            {
                WriteToken("(", output, true);
                WriteToken(attributeNames.Get(i), output, true);
                WriteToken(" ", output, true);
                WriteToken(attributeValues.Get(i), output, true);
                WriteToken(")", output, true);
            }
        }

        /// <summary>
        /// Appends text while keeping lines within 71 columns. The current column is found by
        /// scanning back to the last newline, up to 71 bytes. With split false, text that does not
        /// fit moves whole to a new line that starts with a space. With split true, it fills the
        /// line and then continues as a space plus up to 70 characters.
        /// </summary>
        private void WriteToken(string text, ByteBuffer output, bool split)
        {
            int length = output.GetLength();
            int column = 0;
            while (column < 71 && column < length && output.ByteAt(length - column - 1) != 10)
            {
                column++;
            }

            int available = 71 - column;
            int remaining = text.Length;
            if (!split && remaining > available)
            {
                output.AppendChar('\n');
                output.AppendChar(' ');
                output.Append(text);
                return;
            }

            while (remaining > 0)
            {
                // Only text strictly shorter than the space left is appended as is. For example,
                // at column 60 a 30-character token writes 11 characters, then a newline and a
                // space, then the remaining 19. Text that exactly fills the line is still followed
                // by a line break.
                if (remaining < available)
                {
                    output.Append(text);
                    break;
                }

                output.Append(text, available);
                text = ByteConverter.Skip(text, available);
                remaining -= available;
                available = 70;
                output.AppendChar('\n');
                output.AppendChar(' ');
            }
        }

        /// <summary>
        /// Copies field by field through ByteConverter.Clone, so the stored key and the caller's
        /// struct hold separately produced arrays.
        /// </summary>
        private static void CopyRsa(RSAParameters source, ref RSAParameters target)
        {
            target.Modulus = ByteConverter.Clone(source.Modulus);
            target.Exponent = ByteConverter.Clone(source.Exponent);
            target.D = ByteConverter.Clone(source.D);
            target.P = ByteConverter.Clone(source.P);
            target.Q = ByteConverter.Clone(source.Q);
            target.InverseQ = ByteConverter.Clone(source.InverseQ);
        }

        private static void CopyDsa(DSAParameters source, ref DSAParameters target)
        {
            target.P = ByteConverter.Clone(source.P);
            target.Q = ByteConverter.Clone(source.Q);
            target.G = ByteConverter.Clone(source.G);
            target.Y = ByteConverter.Clone(source.Y);
            target.X = ByteConverter.Clone(source.X);
        }

        private static void CopyElGamal(ElGamalKey source, ref ElGamalKey target)
        {
            target.P = ByteConverter.Clone(source.P);
            target.G = ByteConverter.Clone(source.G);
            target.X = ByteConverter.Clone(source.X);
            target.Y = ByteConverter.Clone(source.Y);
        }

        /// <summary>
        /// The curve is set first, because which fields are copied depends on the target's curve
        /// type: the raw keys for Edwards and Montgomery curves, and X, Y and D otherwise.
        /// </summary>
        private static void CopyEcc(EccParameters source, ref EccParameters target)
        {
            target.Curve = source.Curve;
            if (target.IsMontgomery() || target.IsEdwards())
            {
                target.RawPublicKey = ByteConverter.Clone(source.RawPublicKey);
                target.RawPrivateKey = ByteConverter.Clone(source.RawPrivateKey);
            }
            else
            {
                target.X = ByteConverter.Clone(source.X);
                target.Y = ByteConverter.Clone(source.Y);
                target.D = ByteConverter.Clone(source.D);
            }
        }

        /// <summary>
        /// For raw-key curves with key length n, an (n+1)-byte point that starts with byte 64 loses
        /// that first byte; any other length is kept whole. Other curves decode the point through
        /// DecodePoint.
        /// </summary>
        public static void ApplyEccPoint(EccParameters parameters, ByteBuffer point)
        {
            if (parameters.IsMontgomery() || parameters.IsEdwards())
            {
                if (point.ByteAt(0) == 64 && point.GetLength() == parameters.GetKeyLength() + 1)
                {
                    parameters.RawPublicKey = ByteConverter.CopyRange(point.ToArray(), 1, point.GetLength() - 1);
                }
                else
                {
                    parameters.RawPublicKey = ByteConverter.CopyRange(point.ToArray(), 0, point.GetLength());
                }
            }
            else
            {
                parameters.DecodePoint(point.ToArray());
            }
        }

        /// <summary>
        /// Recovers the plaintext of a native secret-key block and checks its trailing check value.
        /// Usage 0 means the data is not encrypted. Usage 254 or 255 derives the key with the s2k;
        /// any other non-zero usage hashes the encoded passphrase with CreateSymmetricCipher(1) to
        /// get the key.
        /// </summary>
        public static void UnwrapSessionKey(int algorithm, int s2kUsage, string passphrase, SymmetricCipher s2k, byte[] data, int length, TextBuffer output)
        {
            ByteBuffer checksum = new ByteBuffer();
            try
            {
                if (s2kUsage == 0)
                {
                    // Without encryption, the last 2 bytes are the checksum and the rest is the
                    // plaintext.
                    output.SetBytes(data, length - 2);
                    checksum.Append(data, length - 2, 2);
                }
                else
                {
                    ByteBuffer key = new ByteBuffer();
                    if (s2kUsage == 254 || s2kUsage == 255)
                    {
                        s2k.DeriveKey(key, passphrase, PgpHelpers.GetSymmetricKeySizeBits(algorithm));
                    }
                    else
                    {
                        TextBuffer encoded = new TextBuffer();
                        PgpHelpers.AppendEncodedString(encoded, passphrase);
                        IntegerConverter keyHash = PgpHelpers.CreateSymmetricCipher(1);
                        PgpHelpers.FinishCipher(keyHash, encoded.GetBytes(), encoded.GetLength());
                        PgpHelpers.CopyCipherOutputStream(keyHash, key);
                    }

                    // GetCipherBlockSize gives bits. The first block of data is the CFB IV and the
                    // rest is ciphertext. For example, with a 128-bit block and 100 input bytes,
                    // 16 bytes are IV and 84 are decrypted; for usage 254, the last 20 of those
                    // are the digest, leaving 64.
                    int blockSize = PgpHelpers.GetCipherBlockSize(algorithm) / 8;
                    IntegerConverter cipher = PgpHelpers.CreateSymmetricAlgorithm(algorithm, key.ToArray(), ByteConverter.CopyRange(data, 0, blockSize), true, CipherMode.CFB, PaddingMode.None);
                    output.AppendData(cipher.Decrypt(data, blockSize, length - blockSize, true));
                    checksum.Assign(output.GetBytesFrom(output.GetLength() - ((s2kUsage == 254) ? 20 : 2)), (s2kUsage == 254) ? 20 : 2);
                    output.SetLength(output.GetLength() - checksum.GetLength());
                }

                // A 2-byte check value is compared with AppendChecksum16 of the plaintext. A
                // 20-byte one is compared below with the digest from CreateSymmetricCipher(2). A
                // mismatch in either is error 122.
                if (checksum.GetLength() == 2)
                {
                    TextBuffer computed = new TextBuffer();
                    PgpHelpers.AppendChecksum16(output.GetBytes(), output.GetLength(), computed);
                    if (!checksum.IsEqual(computed.GetBytes(), computed.GetLength()))
                    {
                        throw new EdiException(122, PgpHelpers.GetErrorText(122));
                    }

                    return;
                }

                IntegerConverter hash = PgpHelpers.CreateSymmetricCipher(2);
                PgpHelpers.FinishCipher(hash, output.GetBytes(), output.GetLength());
                ByteBuffer digest = new ByteBuffer();
                PgpHelpers.CopyCipherOutputStream(hash, digest);
                if (!digest.IsEqual(checksum.ToArray(), checksum.GetLength()))
                {
                    throw new EdiException(122, PgpHelpers.GetErrorText(122));
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the 122 errors thrown above, surfaces as error 122 with
                // the inner exception attached.
                throw new EdiException(ex, 122, PgpHelpers.GetErrorText(122));
            }
        }

        /// <summary>
        /// Copies all key state from source: the parameters for its keyType, the curve text,
        /// keyFile, protected-at, attributes and protection items. The arrays are cloned. If
        /// source.keyType is 0, no parameter struct is copied.
        /// </summary>
        public void CopyFrom(PgpPrivateKey source)
        {
            keyType = source.keyType;
            if (keyType == 1)
            {
                rsaParameters = default(RSAParameters);
                CopyRsa(source.rsaParameters, ref rsaParameters);
            }
            else if (keyType == 2)
            {
                dsaParameters = default(DSAParameters);
                CopyDsa(source.dsaParameters, ref dsaParameters);
            }
            else if (keyType == 4)
            {
                // keyType has already been taken from source, so a FIPS refusal here leaves this
                // object marked as ElGamal without its values.
                if (AuthenticatorBase.FipsEnabled)
                {
                    throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                }

                elGamalKey = new ElGamalKey();
                CopyElGamal(source.elGamalKey, ref elGamalKey);
            }
            else if (keyType == 3)
            {
                eccParameters = new EccParameters();
                CopyEcc(source.eccParameters, ref eccParameters);
            }

            curveName.CopyFrom(source.curveName);
            curveFlags.CopyFrom(source.curveFlags);
            keyFile.CopyFrom(source.keyFile);
            protectedAt.CopyFrom(source.protectedAt);
            attributeNames.Clear();
            attributeValues.Clear();
            for (int index = 0; index < source.attributeNames.GetCount(); index++)
            {
                attributeNames.Add(source.attributeNames.Get(index));
                attributeValues.Add(source.attributeValues.Get(index));
            }
            protectionParameters.Clear();
            int i;
            for (i = 0; i < source.protectionParameters.Count; i++)
            {
                byte[] parameter = source.protectionParameters[i];
                protectionParameters.Add(ByteConverter.Clone(parameter));
            }
        }
    }

}
