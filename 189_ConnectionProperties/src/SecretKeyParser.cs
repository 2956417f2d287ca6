/*
 * Reads a private key held as an S-expression, either bare or after "Name: value" header lines,
 * and fills the parameter structure for an RSA, DSA, ECC or ElGamal key. The path is LoadKeyFile,
 * then ParseKeyData, then ParseSExpression, which hands each named value inside the key list to
 * SetKeyComponent. It also collects the raw tokens of a nested "protected" list into
 * protectionParams. UnlockProtectedKey must run after parsing. It reads those tokens, derives a
 * key from the passphrase through KeyProtectionCipher, decrypts with AES-OCB, AES-CBC or the
 * openpgp-native path, and writes the recovered private components over the parsed ones. The field
 * keyType decides which of the four parameter fields the copy methods, BuildKeyExpression and
 * CopyFrom use.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace ConnectionProperties
{
    /// Provides functions to decode and hold private keys.
    internal sealed class SecretKeyParser : CertificateItemBase
    {
        /// <summary>
        /// Values stored in keyType. Zero, set by the constructor and ResetState, means no key list
        /// has been recognised yet.
        /// </summary>
        private const int KeyTypeRsa = 1;

        private const int KeyTypeDsa = 2;

        private const int KeyTypeEcc = 3;

        private const int KeyTypeElGamal = 4;
        
        /// <summary>
        /// Only the parameter field that matches keyType is filled and read. The other three keep
        /// whatever they held before.
        /// </summary>
        private System.Security.Cryptography.RSAParameters rsaParams;
    
        private System.Security.Cryptography.DSAParameters dsaParams;
    
        private ElGamalKey elGamalKey;
    
        private EcKeyPair eccKey;
    
        /// <summary>
        /// Set by ParseSExpression when it meets the key-type name at depth 2. SetKeyComponent,
        /// BuildKeyExpression and UnlockNativeKey all branch on it, so a key whose type name never
        /// appears gets no components stored.
        /// </summary>
        private int keyType;
    
        /// <summary>
        /// Raw tokens of the "protected" list, in the order they appear. Index 0 is the protection
        /// mode, and UnlockProtectedKey and UnlockNativeKey read the later entries by fixed
        /// position.
        /// </summary>
        private List<byte[]> protectionParams = new List<byte[]>();
    
        /// <summary>
        /// Parallel to extraValues: the entry at each index pairs an attribute name with its value.
        /// Both come from attributes that SetKeyComponent does not map to a key field, and
        /// BuildKeyExpression writes them back in the same order.
        /// </summary>
        private StringList extraNames = new StringList();
    
        private StringList extraValues = new StringList();
    
        /// <summary>
        /// Curve text as it appeared in the key. BuildKeyExpression writes it back as written,
        /// because the OCB associated data has to match what was authenticated.
        /// </summary>
        private TextBuilder curveName = new TextBuilder();
    
        /// <summary>
        /// Holds the ECC "flags" value. It is checked for "djb-tweak" when d arrives, and it is
        /// re-emitted for the curve types that BuildKeyExpression treats as isDjbCurve.
        /// </summary>
        private TextBuilder eccFlags = new TextBuilder();
    
        /// <summary>
        /// Used only in error messages. ResetState leaves it alone, so the name set by LoadKeyFile
        /// survives the ResetState call inside ParseKeyData.
        /// </summary>
        private TextBuilder keyFileName = new TextBuilder();
    
        /// <summary>
        /// Filled from the "protected-at" attribute by AddExtraAttribute, kept apart from the other
        /// extras so BuildKeyExpression can write it in its own slot.
        /// </summary>
        private TextBuilder protectedAt = new TextBuilder();
    
        public SecretKeyParser()
            : base()
        {
            // Marks that no key type has been parsed yet. GetKeyType returns 0 until
            // ParseSExpression sees rsa, dsa, ecc or elg.
            this.keyType = 0;
        }
    
        public int GetKeyType()
        {
            // One of the KeyType constants, or 0 when nothing was recognised.
            int result = this.keyType;
            return result;
        }
    
        public void CopyRsaParams(ref System.Security.Cryptography.RSAParameters c)
        {
            // The destination is passed by ref because RSAParameters is a struct. Each component
            // goes through StringUtil.p in CopyRsa.
            SecretKeyParser.CopyRsa(this.rsaParams, ref c);
        }
    
        public void CopyDsaParams(ref System.Security.Cryptography.DSAParameters c)
        {
            SecretKeyParser.CopyDsa(this.dsaParams, ref c);
        }
    
        public void CopyEccKey(ref EcKeyPair c)
        {
            SecretKeyParser.CopyEcc(this.eccKey, ref c);
        }
    
        public void CopyElGamalKey(ref ElGamalKey c)
        {
            SecretKeyParser.CopyElGamal(this.elGamalKey, ref c);
        }
    
        public void ResetState()
        {
            // Protection tokens are cleared so a second parse cannot mix old protection parameters
            // with new ones. The key parameter structs and keyFileName are not touched here.
            this.protectionParams.Clear();
            this.extraNames.m();
            this.protectedAt.a();
            this.extraValues.m();
            this.curveName.a();
            this.eccFlags.a();
            // Clearing the type means a fresh parse must find the type name again before
            // SetKeyComponent stores anything.
            this.keyType = 0;
        }
    
        public void LoadKeyFile(String fileName)
        {
            TextBuilder keyBuffer = new TextBuilder();
            // Recorded before reading so that errors raised later by UnlockProtectedKey or
            // UnlockNativeKey can name the file.
            this.keyFileName.B(fileName);
            CryptoUtil.u(fileName, keyBuffer);
            // The whole file content goes to ParseKeyData, which resets earlier parse state first.
            this.ParseKeyData(keyBuffer.m(), keyBuffer.H());
        }
    
        public void ParseKeyData(byte[] c, int d)
        {
            // Every parse starts from an empty protection list and keyType 0. Calling ParseKeyData
            // twice therefore keeps only the second key's type and protection.
            this.ResetState();
            int position = 0;
            // Leading spaces are skipped so that a '(' after indentation still counts as a bare
            // S-expression.
            while (c[position] == ' ')
            {
                position++;
            }
            // Input not starting with '(' is treated as header lines. They are scanned up to the
            // colon that follows the key entry, and the S-expression starts after that colon.
            if (c[position] != '(')
            {
                TextBuilder keyBuffer = new TextBuilder();
                while (position < d)
                {
                    byte current = c[position];
                    // A colon preceded by a backslash is escaped and is taken as ordinary text.
                    // The position > 0 test keeps c[position - 1] inside the array.
                    if (current == ':' && position > 0 && c[position - 1] != '\\')
                    {
                        // If the accumulated text passes GG("key"), position moves past the colon
                        // and scanning stops. Every other colon is dropped, since this branch
                        // neither appends it nor breaks.
                        if (keyBuffer.GG("key"))
                        {
                            position++;
                            break;
                        }
                    }
                    else if (current == '\n')
                    {
                        // A newline is not appended to keyBuffer. It goes through keyBuffer.a()
                        // instead, so line breaks never become part of the text checked at the
                        // next colon.
                        keyBuffer.a();
                    }
                    else
                    {
                        keyBuffer.y(current);
                    }
                    position++;
                }
            }
            // The S-expression is parsed from wherever the header scan stopped to the end of the
            // data. With a bare key, position is just the count of leading spaces.
            this.ParseSExpression(c, position, d - position);
        }
    
        public void UnlockProtectedKey(String passphrase)
        {
            TextBuilder message = new TextBuilder();
            int passphraseParameterCount = this.protectionParams.Count;
            // With no protected list the key was parsed in clear. A passphrase for which
            // CryptoUtil.NJ returns false is rejected here; otherwise the parsed key is kept
            // unchanged.
            if (passphraseParameterCount == 0)
            {
                if (!CryptoUtil.NJ(passphrase))
                {
                    throw new EdiException(148, "The key is not protected with passphrase.");
                }
                return;
            }
            // The generic path reads fixed positions 0 to 5: mode, hash name, salt, iteration
            // count, nonce and encrypted data. With fewer entries the message reports the count
            // and the mode. Index 0 exists because a count of 0 returned above.
            if (passphraseParameterCount < 6)
            {
                message.B("Unsupported key protection parameters. Parameter count: ");
                message.l(passphraseParameterCount);
                message.G(". Encryption mode: ");
                message.C(this.protectionParams[0]);
                message.G(". Private key file: ");
                message.G(this.keyFileName.w());
                throw new EdiException(148, message.w());
            }
            String mode = StringUtil.kM(this.protectionParams[0]);
            String hashName = StringUtil.kM(this.protectionParams[1]);
            // openpgp-native is dispatched before the hash check, so that layout does not need
            // "sha1" at index 1.
            if (mode.Equals("openpgp-native"))
            {
                this.UnlockNativeKey(passphrase);
                return;
            }
            int hashAlgorithm;
            // Only "sha1" passes. Any other hash name, or a mode without a hash at index 1, stops
            // here with code 148 and the mode named in the message.
            if (hashName.Equals("sha1"))
            {
                hashAlgorithm = 2;
            }
            else
            {
                message.B("Unsupported key protection hash algorithm: ");
                message.G(hashName);
                message.G(". Encryption mode: ");
                message.G(mode);
                message.G(". Private key file: ");
                message.G(this.keyFileName.w());
                throw new EdiException(148, message.w());
            }
            FileContent salt = new FileContent();
            FileContent nonce = new FileContent();
            FileContent encrypted = new FileContent();
            // Salt, nonce and encrypted data may each be '#'-delimited hex or raw bytes.
            // AppendDecodedValue decodes hex only when both ends are '#'.
            byte[] value = this.protectionParams[2];
            this.AppendDecodedValue(value, value.Length, salt);
            // Int32.Parse runs outside the try below, so a non-numeric iteration count raises
            // FormatException directly, not the Cannot decrypt error.
            int iterations = Int32.Parse(StringUtil.kM(this.protectionParams[3]));
            value = this.protectionParams[4];
            this.AppendDecodedValue(value, value.Length, nonce);
            value = this.protectionParams[5];
            this.AppendDecodedValue(value, value.Length, encrypted);
            FileContent key = new FileContent();
            KeyProtectionCipher protection = new KeyProtectionCipher();
            // The first argument, 3, matches the "s2k3" part of every mode name accepted below.
            // Hash, iteration count and salt come from the protected list.
            protection.y(3, hashAlgorithm, iterations, salt.w(), salt.D());
            TextBuilder decrypted = new TextBuilder();
            // Any exception raised while deriving or decrypting is rewrapped with code 148. That
            // includes the unsupported-mode exception thrown inside this block, so callers see it
            // under the Cannot decrypt message.
            try
            {
                if (mode.Equals("openpgp-s2k3-ocb-aes"))
                {
                    // OCB and the first CBC mode derive a 128-bit key, while the aes256 mode below
                    // derives 256 bits. The numbers 7 and 9 passed to DecryptCbc pick the matching
                    // cipher.
                    protection.k(key, passphrase, 128);
                    this.DecryptAesOcb(key, nonce, encrypted, decrypted);
                }
                else if (mode.Equals("openpgp-s2k3-sha1-aes-cbc"))
                {
                    protection.k(key, passphrase, 128);
                    this.DecryptCbc(7, key, nonce, encrypted, decrypted);
                }
                else if (mode.Equals("openpgp-s2k3-sha1-aes256-cbc"))
                {
                    protection.k(key, passphrase, 256);
                    this.DecryptCbc(9, key, nonce, encrypted, decrypted);
                }
                else
                {
                    throw new EdiException(148, "Unsupported key protection mode.");
                }
            }
            catch (Exception exception)
            {
                message.B("Cannot decrypt private key");
                // The file name is added only when one was recorded, which LoadKeyFile does and a
                // direct ParseKeyData call does not.
                if (this.keyFileName.H() > 0)
                {
                    message.G(" file ");
                    message.G(this.keyFileName.w());
                }
                message.G(": ");
                message.G(EdiException.G(exception));
                throw new EdiException(148, message.w());
            }
            // The plaintext must have a size of at least 12 by H() and start with three '(' bytes,
            // or it is rejected with code 122 before it is parsed. This is a quick check that
            // decryption produced a nested expression and not random bytes.
            if (decrypted.H() < 12 || decrypted.GK(0) != '(' || decrypted.GK(1) != '(' || decrypted.GK(2) != '(')
            {
                throw new EdiException(122, CryptoUtil.NO(122));
            }
            // Reparsing the plaintext sets keyType again and stores the private components through
            // SetKeyComponent. This call does not go through ResetState, so protectionParams and
            // the extra attributes from the outer parse remain.
            this.ParseSExpression(decrypted.m(), 0, decrypted.H());
        }
    
        private void ParseSExpression(byte[] data, int offset, int length)
        {
            // Data must start, after spaces, with '('. Anything else, including leftover header
            // text, is rejected with code 148.
            int position = offset;
            while (data[position] == ' ')
            {
                position++;
            }
            if (data[position] != '(')
            {
                throw new EdiException(148, "Cannot decode private key.");
            }
            byte current = 0;
            FileContent token = new FileContent();
            TextBuilder message = new TextBuilder();
            TextBuilder attributeName = new TextBuilder();
            // depth counts the lists now open. tokenDepth is the depth of the list the current
            // token belongs to: it is set on '(' and, on ')', to the depth before closing.
            int depth = 0;
            int tokenDepth = 0;
            // State flow: none, then name once a token ends, then value for the tokens after it in
            // the same list. protected is entered after a "protected" name at depth 3 and survives
            // nested '(' so that every token inside lands in protectionParams.
            int stateNone = 0;
            int stateName = 1;
            int stateValue = 2;
            int stateProtected = 3;
            int state = stateNone;
            while (position < offset + length)
            {
                // previous is read only by the indentation rule in the space branch.
                byte previous = current;
                current = data[position];
                position++;
                // Quoted strings are collected up to the closing quote without ending the token.
                // Backslash escapes are resolved by AppendEscapedChar, and quoted spaces and
                // parentheses stay as text.
                if (current == '"')
                {
                    bool escaped = false;
                    while (position < offset + length)
                    {
                        current = data[position];
                        position++;
                        if (current == '"')
                        {
                            break;
                        }
                        if (escaped)
                        {
                            this.AppendEscapedChar(current, token);
                            escaped = false;
                        }
                        else if (current == '\\')
                        {
                            escaped = true;
                        }
                        else
                        {
                            token.V(current);
                        }
                    }
                }
                else if (current == ':')
                {
                    // Length-prefixed atom: the size from token.l() says how many raw bytes follow
                    // the colon. Those bytes go into the token in one step and are skipped, so
                    // binary values holding '(' or ')' cannot upset the depth count.
                    int size = token.l();
                    token.t(data, position, size);
                    position += size;
                    if (state == stateNone)
                    {
                        state = stateName;
                    }
                }
                else if (current == '(')
                {
                    // '(' skips token handling by continuing. Any text collected before it stays
                    // in the token and is handled at the next space or ')'.
                    depth++;
                    tokenDepth = depth;
                    // Opening a list normally starts a new name, but inside the protected list the
                    // state is kept so nested entries are still collected.
                    if (state != stateProtected)
                    {
                        state = stateNone;
                    }
                    continue;
                }
                else if (current == ')')
                {
                    // tokenDepth is taken before decrementing, so the token that ends at this ')'
                    // is handled as belonging to the list being closed.
                    tokenDepth = depth;
                    depth--;
                }
                else if (current == ' ')
                {
                    // A space directly after a newline, not before '(', is indentation and does not end a token.
                    if (previous == '\n' && position < offset + length && data[position] != '(')
                    {
                        continue;
                    }
                    // In state none a space ends the list's first token, which is the list name.
                    if (state == stateNone)
                    {
                        state = stateName;
                    }
                }
                else if (current != '\r' && current != '\n')
                {
                    // Any other byte extends the current token. Continuing skips token handling
                    // until a delimiter arrives.
                    token.V(current);
                    continue;
                }
                else
                {
                    // CR and LF neither end nor extend a token. Together with the indentation
                    // rule, "#0011" followed by a line break and indentation, then "2233#",
                    // becomes the single token "#00112233#".
                    continue;
                }
                // Tokens are processed only at a space, ')' or after a length-prefixed atom's
                // colon, and only when non-empty. The ')' that closes a list right after another
                // ')' does nothing here.
                if (token.D() > 0)
                {
                    if (state == stateName)
                    {
                        token.H();
                        // Worked trace for "(private-key (rsa (n #00#)))". The name at depth 1
                        // passes the format check, "rsa" at depth 2 sets keyType, "n" at depth 3
                        // becomes attributeName, and "#00#" is passed to SetKeyComponent when its
                        // ')' arrives.
                        if (tokenDepth == 1)
                        {
                            if (token.w("private-key") != true && token.w("protected-private-key") != true)
                            {
                                message.B("Private key format ");
                                message.G(token.u());
                                message.G("is not supported.");
                                throw new EdiException(148, message.w());
                            }
                        }
                        else if (tokenDepth == 2)
                        {
                            // Meeting the type name replaces the matching parameter struct, so
                            // components from an earlier parse of the same type do not carry over.
                            if (token.w("rsa") == true)
                            {
                                this.keyType = KeyTypeRsa;
                                this.rsaParams = new System.Security.Cryptography.RSAParameters();
                            }
                            else if (token.w("dsa") == true)
                            {
                                this.keyType = KeyTypeDsa;
                                this.dsaParams = new System.Security.Cryptography.DSAParameters();
                            }
                            else if (token.w("ecc") == true)
                            {
                                this.keyType = KeyTypeEcc;
                                this.eccKey = new EcKeyPair();
                            }
                            else if (token.w("elg") == true)
                            {
                                // When EmptyBytes.dxl is true, ElGamal keys are refused with code
                                // 109 before any field is set.
                                if (EmptyBytes.dxl == true)
                                {
                                    throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                                }
                                this.keyType = KeyTypeElGamal;
                                this.elGamalKey = new ElGamalKey();
                            }
                        }
                        else if (tokenDepth == 3)
                        {
                            // The name "protected" is not added to protectionParams itself. Only
                            // the tokens after it are, so index 0 is the mode.
                            if (token.w("protected") == true)
                            {
                                state = stateProtected;
                            }
                        }
                        // Every name is remembered, including list names at depths 1 and 2. Only
                        // values at depth 3 reach SetKeyComponent, so attributeName there is
                        // always the depth-3 name.
                        attributeName.N(token.w(), token.D());
                        if (state == stateName)
                        {
                            state = stateValue;
                        }
                    }
                    else if (state == stateValue)
                    {
                        // Values at other depths are dropped when the token is cleared below.
                        if (tokenDepth == 3)
                        {
                            this.SetKeyComponent(attributeName, token, message);
                        }
                    }
                    else if (state == stateProtected)
                    {
                        // The closing ')' of the depth-3 protected list ends collection, after the
                        // last token is still added.
                        if (current == ')' && tokenDepth == 3)
                        {
                            state = stateNone;
                        }
                        this.protectionParams.Add(token.w());
                    }
                    token.o();
                }
                // Also ends the protected state when the closing ')' comes with an empty token, as
                // after a nested list or a length-prefixed atom.
                if (state == stateProtected && current == ')' && tokenDepth == 3)
                {
                    state = stateNone;
                }
                // Parsing stops when the outermost list closes. Bytes after it, such as trailing
                // CBC data left after decryption, are never read.
                if (depth == 0)
                {
                    break;
                }
            }
        }
    
        private void SetKeyComponent(TextBuilder name, FileContent value, TextBuilder message)
        {
            // Names are matched per key type. With keyType 0, when no type name was seen, nothing
            // is stored.
            if (this.keyType == KeyTypeRsa)
            {
                if (name.GJ("n"))
                {
                    this.rsaParams.Modulus = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("e"))
                {
                    this.rsaParams.Exponent = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("d"))
                {
                    this.rsaParams.D = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("p"))
                {
                    this.rsaParams.P = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("q"))
                {
                    this.rsaParams.Q = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("u"))
                {
                    // The attribute u is stored as RSAParameters.InverseQ.
                    this.rsaParams.InverseQ = this.DecodeHexValue(value.w(), value.D());
                }
                else
                {
                    // Unmapped names such as protected-at or comment go to AddExtraAttribute, so
                    // BuildKeyExpression can reproduce them.
                    this.AddExtraAttribute(name, value.u());
                }
            }
            else if (this.keyType == KeyTypeDsa)
            {
                if (name.GJ("p"))
                {
                    this.dsaParams.P = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("q"))
                {
                    this.dsaParams.Q = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("g"))
                {
                    this.dsaParams.G = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("y"))
                {
                    this.dsaParams.Y = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("x"))
                {
                    this.dsaParams.X = this.DecodeHexValue(value.w(), value.D());
                }
                else
                {
                    this.AddExtraAttribute(name, value.u());
                }
            }
            else if (this.keyType == KeyTypeEcc)
            {
                if (name.GJ("curve"))
                {
                    // The original curve text is saved before value.H() is applied, and the
                    // comparisons below run on the value after that call.
                    this.curveName.B(value.u());
                    // Each listed curve name sets its own eccKey.Y value. Any other name raises
                    // code 148 naming the curve as written.
                    value.H();
                    if (value.w("nist p-256") == true)
                    {
                        this.eccKey.Y = 0;
                    }
                    else if (value.w("nist p-384") == true)
                    {
                        this.eccKey.Y = 1;
                    }
                    else if (value.w("nist p-521") == true)
                    {
                        this.eccKey.Y = 2;
                    }
                    else if (value.w("ed448") == true)
                    {
                        this.eccKey.Y = 4;
                    }
                    else if (value.w("ed25519") == true)
                    {
                        this.eccKey.Y = 3;
                    }
                    else if (value.w("curve25519") == true)
                    {
                        this.eccKey.Y = 5;
                    }
                    else if (value.w("curve448") == true)
                    {
                        this.eccKey.Y = 6;
                    }
                    else if (value.w("secp256k1") == true)
                    {
                        this.eccKey.Y = 10;
                    }
                    else if (value.w("secp224k1") == true)
                    {
                        this.eccKey.Y = 9;
                    }
                    else if (value.w("secp192k1") == true)
                    {
                        this.eccKey.Y = 8;
                    }
                    else if (value.w("secp160k1") == true)
                    {
                        this.eccKey.Y = 7;
                    }
                    else if (value.w("brainpoolp256r1") == true)
                    {
                        this.eccKey.Y = 14;
                    }
                    else if (value.w("brainpoolp384r1") == true)
                    {
                        this.eccKey.Y = 16;
                    }
                    else if (value.w("brainpoolp512r1") == true)
                    {
                        this.eccKey.Y = 17;
                    }
                    else
                    {
                        message.B("Unsupported ECC curve ");
                        message.G(this.curveName.w());
                        throw new EdiException(148, message.w());
                    }
                }
                else if (name.GJ("q"))
                {
                    // q may be hex or raw. ParseEccPublicPoint then picks the storage field by the
                    // curve kind.
                    FileContent decoded = new FileContent();
                    this.AppendDecodedValue(value.w(), value.D(), decoded);
                    this.SetEccPublicPoint(decoded);
                }
                else if (name.GJ("d"))
                {
                    // Which field receives d depends on eQ() or ee() at the moment d arrives. The
                    // check for djb-tweak in eccFlags also happens then, so flags listed after d
                    // are not applied to it.
                    if (this.eccKey.eQ() == true || this.eccKey.ee() == true)
                    {
                        this.eccKey.eyh = this.DecodeHexValue(value.w(), value.D());
                        if (this.eccFlags.Ga("djb-tweak") == true)
                        {
                            StringUtil.GY(this.eccKey.eyh);
                        }
                    }
                    else
                    {
                        this.eccKey.eye = this.DecodeHexValue(value.w(), value.D());
                    }
                }
                else if (name.GJ("flags"))
                {
                    // Saved both for the d handling above and for re-emission by
                    // BuildKeyExpression.
                    this.eccFlags.B(value.u());
                }
                else
                {
                    this.AddExtraAttribute(name, value.u());
                }
            }
            else if (this.keyType == KeyTypeElGamal)
            {
                if (name.GJ("p"))
                {
                    // ElGamal attributes p, g, x and y map to fields V, e, H and Q. The same
                    // mapping is used by BuildKeyExpression and UnlockNativeKey.
                    this.elGamalKey.V = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("g"))
                {
                    this.elGamalKey.e = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("x"))
                {
                    this.elGamalKey.H = this.DecodeHexValue(value.w(), value.D());
                }
                else if (name.GJ("y"))
                {
                    this.elGamalKey.Q = this.DecodeHexValue(value.w(), value.D());
                }
                else
                {
                    this.AddExtraAttribute(name, value.u());
                }
            }
        }
    
        private void DecryptAesOcb(FileContent encryptionKey, FileContent nonce, FileContent ciphertext, TextBuilder privateKeyTS)
        {
            // Refused with code 125 when either CryptoUtil.e() or EmptyBytes.dxl is true, before
            // any decryption.
            if (CryptoUtil.e() == true || EmptyBytes.dxl == true)
            {
                throw new EdiException(125, "AES OCB mode is not a FIPS compliant algorithm.");
            }
            // The associated data is the public-only expression rebuilt from the parsed fields.
            // Public components, curve, flags, protected-at and extra attributes must serialise to
            // the same bytes used at encryption time, or authentication fails and
            // UnlockProtectedKey reports Cannot decrypt.
            byte[] associatedData = this.BuildKeyExpression(true);
            byte[] authenticationTag = new byte[16];
            // The 16-byte tag is read from the position ciphertext.D() minus 16, and the decrypt
            // call below stops at that same position, so the tag is not fed in as ciphertext.
            ArrayUtil.xL(ciphertext.w(), ciphertext.D() - authenticationTag.Length, authenticationTag, 0, authenticationTag.Length);
            IAeadCipher cipher = (IAeadCipher)CipherFactory.C("aes-ocb");
            cipher.y(128);
            IHashingTransform transform = cipher.xx(encryptionKey.w(), nonce.w(), associatedData, authenticationTag);
            // TransformFinalBlock processes the whole ciphertext in one call, and the tag given to
            // xx is checked against the associated data.
            byte[] privateKeyBytes = transform.TransformFinalBlock(ciphertext.w(), 0, ciphertext.D() - authenticationTag.Length);
            privateKeyTS.N(privateKeyBytes, privateKeyBytes.Length);
        }
    
        private void DecryptCbc(int algorithm, FileContent key, FileContent iv, FileContent encrypted, TextBuilder output)
        {
            // PaddingMode.None means nothing is stripped from the plaintext. Any trailing block
            // filler stays after the key expression and is ignored once ParseSExpression closes
            // the outermost list.
            RsaCipher cipher = CryptoUtil.G(algorithm, key.w(), iv.w(), true, CipherMode.CBC, PaddingMode.None);
            byte[] decrypted = cipher.p(encrypted.w(), 0, encrypted.D(), true);
            output.N(decrypted, decrypted.Length);
        }
    
        private void UnlockNativeKey(String passphrase)
        {
            KeyProtectionCipher protection = new KeyProtectionCipher();
            TextBuilder buffer = new TextBuilder();
            // For openpgp-native, index 3 must be the single character '4'. The message reports
            // only version[0].
            byte[] version = this.protectionParams[3];
            if (version.Length != 1 || version[0] != '4')
            {
                buffer.B("Unsupported openpgp-native version ");
                buffer.l(version[0]);
                buffer.G(". Private key file: ");
                buffer.G(this.keyFileName.w());
                throw new EdiException(148, buffer.w());
            }
            int count = this.protectionParams.Count;
            // Index 5 names the asymmetric algorithm and index 6 must be "skey". The items to scan
            // start at index 7.
            String algorithm = StringUtil.kM(this.protectionParams[5]);
            String format = StringUtil.kM(this.protectionParams[6]);
            // AreEqual uses String.Equals, which is ordinal and case-sensitive, so "skey" and
            // "RSA" must match exactly.
            if (this.AreEqual("skey", format) == false)
            {
                throw new EdiException(148, "Invalid openpgp-native skey format.");
            }
            // ECC is not accepted on this path; only RSA, DSA and ElGamal keys can be unlocked
            // natively.
            if (this.AreEqual("RSA", algorithm) == false && this.AreEqual("DSA", algorithm) == false && this.AreEqual("ELG", algorithm) == false)
            {
                buffer.B("Unsupported openpgp-native asymmetric algorithm ");
                buffer.G(algorithm);
                buffer.G(". Private key file: ");
                buffer.G(this.keyFileName.w());
                throw new EdiException(148, buffer.w());
            }
            int cipherAlgorithm = 0;
            // index walks the remaining tokens. componentIndex counts the "_" markers seen so far
            // and picks which key component the next token is.
            int index = 7;
            int componentIndex = 0;
            bool unprotected = false;
            FileContent encryptedData = new FileContent();
            TextBuilder encryptedPart = new TextBuilder();
            while (index < count)
            {
                byte[] item = this.protectionParams[index];
                int itemLength = item.Length;
                // A "_" marker is followed by one cleartext component. For RSA, positions 2 to 5
                // are D, P, Q and InverseQ; for DSA position 4 is X; for ElGamal position 3 is H.
                // Public positions are skipped because the outer parse already set them.
                if (itemLength == 1 && item[0] == '_')
                {
                    index++;
                    item = this.protectionParams[index];
                    itemLength = item.Length;
                    if (this.keyType == KeyTypeRsa)
                    {
                        if (componentIndex == 2)
                        {
                            byte[] component = this.DecodeHexValue(item, itemLength);
                            this.rsaParams.D = StringUtil.p(component);
                        }
                        else if (componentIndex == 3)
                        {
                            byte[] component = this.DecodeHexValue(item, itemLength);
                            this.rsaParams.P = StringUtil.p(component);
                        }
                        else if (componentIndex == 4)
                        {
                            byte[] component = this.DecodeHexValue(item, itemLength);
                            this.rsaParams.Q = StringUtil.p(component);
                        }
                        else if (componentIndex == 5)
                        {
                            byte[] component = this.DecodeHexValue(item, itemLength);
                            this.rsaParams.InverseQ = StringUtil.p(component);
                        }
                    }
                    else if (this.keyType == KeyTypeDsa && componentIndex == 4)
                    {
                        byte[] component = this.DecodeHexValue(item, itemLength);
                        this.dsaParams.X = StringUtil.p(component);
                    }
                    else if (this.keyType == KeyTypeElGamal && componentIndex == 3)
                    {
                        byte[] component = this.DecodeHexValue(item, itemLength);
                        this.elGamalKey.H = StringUtil.p(component);
                    }
                    // Incremented for every marker, even when the token is not stored, so
                    // positions stay aligned across key types.
                    componentIndex++;
                }
                else if (itemLength == 1 && item[0] == 'e')
                {
                    // An "e" marker is followed by an encrypted chunk. Chunks are decoded and
                    // concatenated in order into encryptedPart.
                    index++;
                    item = this.protectionParams[index];
                    byte[] encryptedBytes = this.DecodeHexValue(item, item.Length);
                    encryptedPart.N(encryptedBytes, encryptedBytes.Length);
                }
                else if (itemLength == 10)
                {
                    // The length test of 10 picks out tokens that may be "protection" before the
                    // string compare.
                    String itemName = StringUtil.kM(item);
                    if (this.AreEqual("protection", itemName) == true)
                    {
                        // The token after "protection" gives the checksum type. "sum" is refused,
                        // and "none" marks the components as stored in clear.
                        String checksumType = StringUtil.kM(this.protectionParams[index + 1]);
                        if (this.AreEqual("sum", checksumType) == true)
                        {
                            buffer.B("Unsupported openpgp-native checksum algorithm sum. Private key file: ");
                            buffer.G(this.keyFileName.w());
                            throw new EdiException(148, buffer.w());
                        }
                        if (this.AreEqual("none", checksumType) == true)
                        {
                            unprotected = true;
                        }
                        else
                        {
                            // The next seven tokens are cipher name, IV, S2K mode digit, hash
                            // name, salt and iteration count, read from index+2 to index+7.
                            String cipherName = StringUtil.kM(this.protectionParams[index + 2]);
                            cipherAlgorithm = CryptoUtil.NR(cipherName);
                            item = this.protectionParams[index + 3];
                            byte[] iv = this.DecodeHexValue(item, item.Length);
                            // The IV goes into encryptedData first, so the encrypted chunks
                            // appended later follow it. DecryptPrivateBlob reads the IV from the
                            // front of its input.
                            encryptedData.S(iv, iv.Length);
                            item = this.protectionParams[index + 4];
                            // The mode is the first character's digit value, for example '3' gives
                            // 3.
                            int s2kMode = item[0] - '0';
                            String hashName = StringUtil.kM(this.protectionParams[index + 5]);
                            int hashAlgorithm = CryptoUtil.NH(hashName);
                            item = this.protectionParams[index + 6];
                            byte[] salt = this.DecodeHexValue(item, item.Length);
                            int iterations = StringUtil.kG(StringUtil.kM(this.protectionParams[index + 7]));
                            // Together with the index++ at the bottom, this skips the seven tokens
                            // just read.
                            index += 7;
                            protection.y(s2kMode, hashAlgorithm, iterations, salt, salt.Length);
                        }
                    }
                }
                index++;
            }
            // With "none" protection the components set from the "_" markers are final and nothing
            // is decrypted.
            if (unprotected == true)
            {
                return;
            }
            // 254 makes DecryptPrivateBlob derive the key through KeyProtectionCipher and expect a
            // 20-byte hash check instead of a 2-byte sum.
            int s2kUsage = 254;
            TextBuilder decrypted = new TextBuilder();
            encryptedData.X(encryptedPart.m(), encryptedPart.H());
            TextBuilder component2 = new TextBuilder();
            OpenPgpPacket packet = new OpenPgpPacket();
            try
            {
                // If no "protection" entry was found, cipherAlgorithm stays 0 and protection keeps
                // its default settings. Whatever fails there surfaces as code 123 from the catch
                // below.
                SecretKeyParser.DecryptPrivateBlob(cipherAlgorithm, s2kUsage, passphrase, protection, encryptedData.w(), encryptedData.D(), decrypted);
                packet.r(decrypted.m(), decrypted.H());
                // The decrypted packet holds only the secret values, read one after another by
                // packet.H. For RSA they come in the order D, P, Q, InverseQ, the same order as
                // the "_" positions 2 to 5 above.
                if (this.keyType == KeyTypeRsa)
                {
                    packet.H(component2);
                    this.rsaParams.D = StringUtil.p(component2.m());
                    component2.a();
                    packet.H(component2);
                    this.rsaParams.P = StringUtil.p(component2.m());
                    component2.a();
                    packet.H(component2);
                    this.rsaParams.Q = StringUtil.p(component2.m());
                    component2.a();
                    packet.H(component2);
                    this.rsaParams.InverseQ = StringUtil.p(component2.m());
                    component2.a();
                }
                else if (this.keyType == KeyTypeDsa)
                {
                    packet.H(component2);
                    this.dsaParams.X = StringUtil.p(component2.m());
                }
                else if (this.keyType == KeyTypeElGamal)
                {
                    packet.H(component2);
                    this.elGamalKey.H = StringUtil.p(component2.m());
                }
            }
            catch (Exception exception)
            {
                // Any failure during decryption or component reading, including the checksum error
                // code 122, is rewrapped as code 123 with the inner message.
                throw new EdiException(exception, 123, CryptoUtil.N(123, EdiException.G(exception)));
            }
        }
    
        private bool AreEqual(String a, String b)
        {
            // String.Equals here is ordinal and case-sensitive. The first argument is always a
            // literal, so it is never null.
            bool result = a.Equals(b);
            return result;
        }
    
        private byte[] BuildKeyExpression(bool publicOnly)
        {
            FileContent buffer = new FileContent();
            // Writes one list with the key-type atom first, then one sublist per component,
            // protected-at and the extras. Each atom is preceded by its length and a colon, as in
            // the literal "3:rsa", where 3 is the length of "rsa".
            buffer.m('(');
            if (this.keyType == KeyTypeRsa)
            {
                // For example, a 256-byte modulus is written as "(1:n", then the length 256, ':',
                // then the 256 bytes and ")".
                buffer.p("3:rsa(1:n");
                buffer.a(this.rsaParams.Modulus.Length);
                buffer.m(':');
                buffer.X(this.rsaParams.Modulus, this.rsaParams.Modulus.Length);
                buffer.p(")(1:e");
                buffer.a(this.rsaParams.Exponent.Length);
                buffer.m(':');
                buffer.X(this.rsaParams.Exponent, this.rsaParams.Exponent.Length);
                buffer.m(')');
                // publicOnly leaves out the private components. DecryptAesOcb uses this form as
                // associated data.
                if (publicOnly == false)
                {
                    buffer.p("(1:d");
                    buffer.a(this.rsaParams.D.Length);
                    buffer.m(':');
                    buffer.X(this.rsaParams.D, this.rsaParams.D.Length);
                    buffer.p(")(1:p");
                    buffer.a(this.rsaParams.P.Length);
                    buffer.m(':');
                    buffer.X(this.rsaParams.P, this.rsaParams.P.Length);
                    buffer.p(")(1:q");
                    buffer.a(this.rsaParams.Q.Length);
                    buffer.m(':');
                    buffer.X(this.rsaParams.Q, this.rsaParams.Q.Length);
                    buffer.p(")(1:u");
                    buffer.a(this.rsaParams.InverseQ.Length);
                    buffer.m(':');
                    buffer.X(this.rsaParams.InverseQ, this.rsaParams.InverseQ.Length);
                    buffer.m(')');
                }
            }
            else if (this.keyType == KeyTypeDsa)
            {
                buffer.p("3:dsa(1:p");
                buffer.a(this.dsaParams.P.Length);
                buffer.m(':');
                buffer.X(this.dsaParams.P, this.dsaParams.P.Length);
                buffer.p(")(1:q");
                buffer.a(this.dsaParams.Q.Length);
                buffer.m(':');
                buffer.X(this.dsaParams.Q, this.dsaParams.Q.Length);
                buffer.p(")(1:g");
                buffer.a(this.dsaParams.G.Length);
                buffer.m(':');
                buffer.X(this.dsaParams.G, this.dsaParams.G.Length);
                buffer.p(")(1:y");
                buffer.a(this.dsaParams.Y.Length);
                buffer.m(':');
                buffer.X(this.dsaParams.Y, this.dsaParams.Y.Length);
                buffer.m(')');
                if (publicOnly == false)
                {
                    buffer.p("(1:x");
                    buffer.a(this.dsaParams.X.Length);
                    buffer.m(':');
                    buffer.X(this.dsaParams.X, this.dsaParams.X.Length);
                    buffer.m(')');
                }
            }
            else if (this.keyType == KeyTypeEcc)
            {
                // The curve is written from the saved original text, not from eccKey.Y, so its
                // spelling and case are reproduced.
                buffer.p("3:ecc(5:curve");
                buffer.a(this.curveName.H());
                buffer.m(':');
                buffer.p(this.curveName.w());
                buffer.m(')');
                // The flags sublist is written only for the curve kinds named isDjbCurve here, and
                // only when flags were present.
                bool isDjbCurve = this.eccKey.eQ() || this.eccKey.ee();
                if (isDjbCurve == true && this.eccFlags.H() > 0)
                {
                    buffer.p("(5:flags");
                    buffer.a(this.eccFlags.H());
                    buffer.m(':');
                    buffer.p(this.eccFlags.w());
                    buffer.m(')');
                }
                buffer.p("(1:q");
                TextBuilder decoded = new TextBuilder();
                if (isDjbCurve == true)
                {
                    // 64 is the ASCII code of '@', the prefix ParseEccPublicPoint strips when
                    // reading. The point is therefore written back in the same prefixed form.
                    decoded.y(64);
                    decoded.H(this.eccKey.eyg, this.eccKey.eyg.Length);
                }
                else
                {
                    // Other curves take the public point from eccKey.k(false).
                    byte[] publicPoint = this.eccKey.k(false);
                    decoded.C(publicPoint);
                }
                buffer.a(decoded.H());
                buffer.m(':');
                buffer.X(decoded.m(), decoded.H());
                buffer.m(')');
                if (publicOnly == false)
                {
                    buffer.p("(1:d");
                    if (isDjbCurve == true)
                    {
                        buffer.a(this.eccKey.eyh.Length);
                        buffer.m(':');
                        buffer.X(this.eccKey.eyh, this.eccKey.eyh.Length);
                    }
                    else
                    {
                        buffer.a(this.eccKey.eye.Length);
                        buffer.m(':');
                        buffer.X(this.eccKey.eye, this.eccKey.eye.Length);
                    }
                    buffer.m(')');
                }
            }
            else if (this.keyType == KeyTypeElGamal)
            {
                buffer.p("3:elg(1:p");
                buffer.a(this.elGamalKey.V.Length);
                buffer.m(':');
                buffer.X(this.elGamalKey.V, this.elGamalKey.V.Length);
                buffer.p(")(1:g");
                buffer.a(this.elGamalKey.e.Length);
                buffer.m(':');
                buffer.X(this.elGamalKey.e, this.elGamalKey.e.Length);
                buffer.p(")(1:y");
                buffer.a(this.elGamalKey.Q.Length);
                buffer.m(':');
                buffer.X(this.elGamalKey.Q, this.elGamalKey.Q.Length);
                buffer.m(')');
                if (publicOnly == false)
                {
                    buffer.p("(1:x");
                    buffer.a(this.elGamalKey.H.Length);
                    buffer.m(':');
                    buffer.X(this.elGamalKey.H, this.elGamalKey.H.Length);
                    buffer.m(')');
                }
            }
            // protected-at is written after the key components, with the literal "12:" matching
            // the twelve characters of "protected-at".
            if (this.protectedAt.H() > 0)
            {
                buffer.p("(12:protected-at");
                buffer.a(this.protectedAt.H());
                buffer.m(':');
                buffer.e(this.protectedAt.w(), this.protectedAt.H());
                buffer.m(')');
            }
            // Extra attributes are written in the order they were parsed, each as a name atom
            // followed by a value atom in one sublist.
            int extraCount = this.extraNames.w();
            if (extraCount > 0)
            {
                for (int index = 0; index < extraCount; index++)
                {
                    buffer.m('(');
                    String extraName = this.extraNames.X(index);
                    buffer.a(this.extraNames.V(index));
                    buffer.m(':');
                    buffer.e(extraName, this.extraNames.V(index));
                    buffer.a(this.extraValues.V(index));
                    buffer.m(':');
                    buffer.e(this.extraValues.X(index), this.extraValues.V(index));
                    buffer.m(')');
                }
            }
            // Closes the outer list. With keyType 0 the result holds only protected-at and the
            // extras inside "(" and ")".
            buffer.m(')');
            byte[] result = buffer.w();
            return result;
        }
    
        private void SetEccPublicPoint(FileContent point)
        {
            // Delegates to the static parser so the same logic serves this instance's eccKey and
            // outside callers.
            SecretKeyParser.ParseEccPublicPoint(this.eccKey, point);
        }
    
        private byte[] DecodeHexValue(byte[] b, int d)
        {
            // Only a value that starts and ends with '#' is hex. Anything else is returned
            // unchanged, the same array, whatever the value of d.
            if (b[0] != '#' || b[d - 1] != '#')
            {
                return b;
            }
            // For "#0A1B#", d is 6, so the four characters from index 1, "0A1B", are decoded to
            // bytes 0x0A and 0x1B.
            String hex = StringUtil.z(b, 1, d - 2);
            byte[] result = StringUtil.kC(hex);
            return result;
        }
    
        private void AppendDecodedValue(byte[] value, int size, FileContent tempValue)
        {
            // Callers in this class pass the full array length, so raw values are passed on whole.
            tempValue.k(this.DecodeHexValue(value, size));
        }
    
        private void AppendEscapedChar(byte b, FileContent dbuffer)
        {
            // Handles the character after a backslash inside a quoted string. For example "\n"
            // becomes a newline byte and "\"" a quote.
            switch ((char)b)
            {
                case '\\':
                case '"':
                case '/':
                    dbuffer.V(b);
                    break;
                case 'b':
                    dbuffer.m('\b');
                    break;
                case 'f':
                    dbuffer.m('\f');
                    break;
                case 'n':
                    dbuffer.m('\n');
                    break;
                case 'r':
                    dbuffer.m('\r');
                    break;
                case 't':
                    dbuffer.m('\t');
                    break;
                // Unknown escapes keep their backslash, so \q stays as the two bytes '\' and 'q'.
                default:
                    dbuffer.m('\\');
                    dbuffer.V(b);
                    break;
            }
        }
    
        private void AddExtraAttribute(TextBuilder name, String val)
        {
            // protected-at is kept out of the extras so that BuildKeyExpression writes it once, in
            // its own position. A second protected-at replaces the first through protectedAt.B.
            if (!name.GJ("protected-at"))
            {
                this.extraNames.a(name.w());
                this.extraValues.a(val);
                return;
            }
            this.protectedAt.B(val);
        }
    
        private static void CopyRsa(System.Security.Cryptography.RSAParameters from, ref System.Security.Cryptography.RSAParameters to)
        {
            // Each component passes through StringUtil.p on its way to the destination.
            // RSAParameters is a struct, which is why the destination is taken by ref.
            to.Modulus = StringUtil.p(from.Modulus);
            to.Exponent = StringUtil.p(from.Exponent);
            to.D = StringUtil.p(from.D);
            to.P = StringUtil.p(from.P);
            to.Q = StringUtil.p(from.Q);
            to.InverseQ = StringUtil.p(from.InverseQ);
        }
    
        private static void CopyDsa(System.Security.Cryptography.DSAParameters from, ref System.Security.Cryptography.DSAParameters to)
        {
            to.P = StringUtil.p(from.P);
            to.Q = StringUtil.p(from.Q);
            to.G = StringUtil.p(from.G);
            to.Y = StringUtil.p(from.Y);
            to.X = StringUtil.p(from.X);
        }
    
        private static void CopyElGamal(ElGamalKey from, ref ElGamalKey to)
        {
            to.V = StringUtil.p(from.V);
            to.e = StringUtil.p(from.e);
            to.H = StringUtil.p(from.H);
            to.Q = StringUtil.p(from.Q);
        }
    
        private static void CopyEcc(EcKeyPair from, ref EcKeyPair to)
        {
            // Y is copied before ee() and eQ() are called on the destination, so the branch is
            // chosen after the destination carries the source's Y.
            to.Y = from.Y;
            if (to.ee() == true || to.eQ() == true)
            {
                to.eyg = StringUtil.p(from.eyg);
                to.eyh = StringUtil.p(from.eyh);
            }
            else
            {
                to.eyf = StringUtil.p(from.eyf);
                to.x = StringUtil.p(from.x);
                to.eye = StringUtil.p(from.eye);
            }
        }
    
        public static void ParseEccPublicPoint(EcKeyPair group, FileContent member)
        {
            // The two curve kinds tested here keep the point in eyg, while the other curves hand
            // the bytes to group.N.
            if (group.ee() == true || group.eQ() == true)
            {
                // A leading '@' is dropped only when the size is exactly group.X() plus one.
                // Otherwise the bytes are stored whole, including any '@'.
                if (member.Qd(0) == '@' && member.D() == group.X() + 1)
                {
                    group.eyg = StringUtil.V(member.w(), 1, member.D() - 1);
                }
                else
                {
                    group.eyg = StringUtil.V(member.w(), 0, member.D());
                }
            }
            else
            {
                group.N(member.w());
            }
        }
    
        /// <summary>
        /// R selects the handling. 0 means the data is in clear with a 2-byte sum at the end. 254
        /// and 255 derive the key through KeyProtectionCipher, and any other nonzero value hashes
        /// the passphrase with CryptoUtil.p(1). keyParameterOffset is used as the number of bytes
        /// of keyBytes to process.
        /// </summary>
        public static void DecryptPrivateBlob(int m, int R, String passphrase, KeyProtectionCipher keyParameters, byte[] keyBytes, int keyParameterOffset, TextBuilder privateKeyBuffer)
        {
            FileContent checksum = new FileContent();
            try
            {
                if (R == 0)
                {
                    // Unencrypted case: everything except the last two bytes is key material, and
                    // those two bytes are the stored sum.
                    privateKeyBuffer.N(keyBytes, keyParameterOffset - 2);
                    checksum.t(keyBytes, keyParameterOffset - 2, 2);
                }
                else
                {
                    FileContent key = new FileContent();
                    if (R == 254 || R == 255)
                    {
                        keyParameters.k(key, passphrase, CryptoUtil.Nc(m));
                    }
                    else
                    {
                        TextBuilder passphraseBytes = new TextBuilder();
                        CryptoUtil.D(passphraseBytes, passphrase);
                        RsaCipher digest = CryptoUtil.p(1);
                        CryptoUtil.m(digest, passphraseBytes.m(), passphraseBytes.H());
                        CryptoUtil.H(digest, key);
                    }
                    // The cipher size in bits from CryptoUtil.t(m) is divided by 8 to give the IV
                    // length, for example 128 bits gives 16 bytes. The IV is that many bytes from
                    // the start of keyBytes.
                    int algorithmBits = CryptoUtil.t(m);
                    int algorithmBytes = algorithmBits / 8;
                    RsaCipher cipher = CryptoUtil.G(m, key.w(), StringUtil.V(keyBytes, 0, algorithmBytes), true, CipherMode.CFB, PaddingMode.None);
                    // CFB decryption covers the bytes after the IV up to keyParameterOffset.
                    privateKeyBuffer.i(cipher.p(keyBytes, algorithmBytes, keyParameterOffset - algorithmBytes, true));
                    // The check value is 20 bytes when R is 254 and 2 bytes otherwise. It is split
                    // off the end of the plaintext, so 100 decrypted bytes with R 254 leave 80
                    // bytes of key material.
                    checksum.S(privateKeyBuffer.GP(privateKeyBuffer.H() - ((R == 254 ? 20 : 2))), (R == 254 ? 20 : 2));
                    privateKeyBuffer.Gx(privateKeyBuffer.H() - checksum.D());
                }
                // A 2-byte check is compared with the value from CryptoUtil.H over the key
                // material. A 20-byte check is compared with the CryptoUtil.p(2) digest below.
                if (checksum.D() == 2)
                {
                    TextBuilder computed = new TextBuilder();
                    CryptoUtil.H(privateKeyBuffer.m(), privateKeyBuffer.H(), computed);
                    if (checksum.w(computed.m(), computed.H()) == false)
                    {
                        throw new EdiException(122, CryptoUtil.NO(122));
                    }
                    return;
                }
                RsaCipher hash = CryptoUtil.p(2);
                CryptoUtil.m(hash, privateKeyBuffer.m(), privateKeyBuffer.H());
                FileContent hashValue = new FileContent();
                CryptoUtil.H(hash, hashValue);
                if (hashValue.w(checksum.w(), checksum.D()) == false)
                {
                    throw new EdiException(122, CryptoUtil.NO(122));
                }
            }
            catch (Exception exception)
            {
                // Every failure, including the mismatch exceptions thrown above, reaches callers
                // as code 122 with the inner exception attached.
                throw new EdiException(exception, 122, CryptoUtil.NO(122));
            }
        }
    
        public void CopyFrom(SecretKeyParser from)
        {
            // Only the struct matching the source's keyType is rebuilt. With type 0, this
            // instance's existing structs are left as they were.
            this.keyType = from.keyType;
            if (this.keyType == KeyTypeRsa)
            {
                this.rsaParams = new System.Security.Cryptography.RSAParameters();
                SecretKeyParser.CopyRsa(from.rsaParams, ref this.rsaParams);
            }
            else if (this.keyType == KeyTypeDsa)
            {
                this.dsaParams = new System.Security.Cryptography.DSAParameters();
                SecretKeyParser.CopyDsa(from.dsaParams, ref this.dsaParams);
            }
            else if (this.keyType == KeyTypeElGamal)
            {
                // Copying an ElGamal key is refused when EmptyBytes.dxl is true, the same check
                // applied during parsing.
                if (EmptyBytes.dxl == true)
                {
                    throw new EdiException(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                this.elGamalKey = new ElGamalKey();
                SecretKeyParser.CopyElGamal(from.elGamalKey, ref this.elGamalKey);
            }
            else if (this.keyType == KeyTypeEcc)
            {
                this.eccKey = new EcKeyPair();
                SecretKeyParser.CopyEcc(from.eccKey, ref this.eccKey);
            }
            // Curve, flags, file name, protected-at and extra attributes are copied for every key
            // type.
            this.curveName.Gr(from.curveName);
            // eccFlags and protectedAt are copied alongside the curve, so a copy rebuilds the same
            // expression in BuildKeyExpression.
            this.eccFlags.Gr(from.eccFlags);
            this.keyFileName.Gr(from.keyFileName);
            this.protectedAt.Gr(from.protectedAt);
            this.extraNames.m();
            this.extraValues.m();
            for (int index = 0; index < from.extraNames.w(); index++)
            {
                this.extraNames.a(from.extraNames.X(index));
                this.extraValues.a(from.extraValues.X(index));
            }
            // Protection tokens are copied entry by entry through StringUtil.p, so the copy can be
            // unlocked on its own with UnlockProtectedKey.
            this.protectionParams.Clear();
            for (int index = 0; index < from.protectionParams.Count; index++)
            {
                byte[] parameter = from.protectionParams[index];
                this.protectionParams.Add(StringUtil.p(parameter));
            }
        }
    
    }
}
