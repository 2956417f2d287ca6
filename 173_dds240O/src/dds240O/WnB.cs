/*
 * Reads a private key held as a parenthesised S-expression, in length-prefixed or text form and
 * optionally behind a header of name-value lines, and keeps its RSA, DSA, ECC or ElGamal numbers
 * for callers to copy out. U loads a file and hands its bytes to a, which resets state, skips the
 * header and runs ParseKey. ParseKey sets keyType, sends each named value to SetKeyValue and
 * gathers the atoms of a "protected" list into protectionParams. When such atoms exist, s must
 * then be called with the passphrase: it decrypts them by OCB, CBC or the openpgp-native path and
 * fills the same fields.
 */
using dds240O;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace dds240O
{
    /// <summary>
    /// Holds one parsed key. keyType tells which of the four parameter fields is meaningful; the
    /// other fields keep whatever they last held.
    /// </summary>
    internal sealed class WnB : dOt
    {
        public WnB()
        {
            // Zero means no algorithm tag has been recognised; ParseKey sets 1 for RSA, 2 for DSA,
            // 3 for ECC and 4 for ElGamal.
            this.keyType = 0;
        }

        /// <summary>
        /// Returns the algorithm code set by ParseKey or copied by Q, or 0 when no tag was seen.
        /// </summary>
        public int v()
        {
            int type = this.keyType;
            return type;
        }

        /// <summary>
        /// Copies the RSA fields out through CopyRsa whatever keyType holds, so the result is
        /// meaningful only when v() returns 1.
        /// </summary>
        public void Y(ref RSAParameters parameters)
        {
            WnB.CopyRsa(this.rsaParameters, ref parameters);
        }

        /// <summary>
        /// Meaningful only when v() returns 2.
        /// </summary>
        public void w(ref DSAParameters parameters)
        {
            WnB.CopyDsa(this.dsaParameters, ref parameters);
        }

        /// <summary>
        /// Meaningful only when v() returns 3; CopyEcc picks which point fields to copy from the
        /// curve code.
        /// </summary>
        public void v(ref dWW key)
        {
            WnB.CopyEcc(this.eccKey, ref key);
        }

        /// <summary>
        /// Meaningful only when v() returns 4.
        /// </summary>
        public void n(ref dIL key)
        {
            WnB.CopyElGamal(this.elGamalKey, ref key);
        }

        /// <summary>
        /// Resets parsed state before a new parse. keyFileName and the four parameter fields are
        /// left untouched; a parameter field is reset only when ParseKey meets its algorithm tag.
        /// </summary>
        public void x()
        {
            this.protectionParams.Clear();
            this.extraNames.a();
            this.protectedAt.h();
            this.extraValues.a();
            this.curveName.h();
            this.eccFlags.h();
            this.keyType = 0;
        }

        /// <summary>
        /// keyFileName is set before a() runs and survives the reset inside a, because x leaves it
        /// alone, so later error messages can name the file.
        /// </summary>
        public void U(string text)
        {
            WLk content = new WLk();
            this.keyFileName.J(text);
            Wsy.h(text, content);
            this.a(content.x(), content.l());
        }

        /// <summary>
        /// offset acts as the end of the data, not a start: the header loop stops at it and
        /// ParseKey receives offset - i bytes. Leading spaces (32) are skipped first.
        /// </summary>
        public void a(byte[] data, int offset)
        {
            this.x();
            int i = 0;
            while (data[i] == 32)
            {
                i++;
            }
            // Anything other than '(' (40) is read as header lines. The loop looks for a colon
            // (58) not preceded by a backslash (92) that ends the name key, and the expression is
            // taken to start just after that colon.
            if (data[i] != 40)
            {
                WLk header = new WLk();
                while (i < offset)
                {
                    byte ch = data[i];
                    if (ch == 58 && i > 0 && data[i - 1] != 92)
                    {
                        if (header.TX("key"))
                        {
                            i++;
                            break;
                        }
                    }
                    else if (ch == 10)
                    {
                        // A newline (10) starts a new header name, so only the text on the colon's
                        // own line is compared with key.
                        header.h();
                    }
                    else
                    {
                        // Other bytes extend the current header name; a colon whose name is not
                        // key is passed over without being added.
                        header.h(ch);
                    }
                    i++;
                }
            }
            // When the data began with '(' the header loop is skipped and parsing starts at the
            // first non-space byte.
            this.ParseKey(data, i, offset - i);
        }

        /// <summary>
        /// Unlocks a protected key. protectionParams are read in the order ParseKey flattened the
        /// protected list: mode, hash name, salt, iteration count, nonce or IV, then the encrypted
        /// bytes.
        /// </summary>
        public void s(string passPhrase)
        {
            WLk message = new WLk();
            int count = this.protectionParams.Count;
            // With no protection atoms the key was parsed unprotected; the passphrase is then
            // refused with error 148 unless Wsy.yk accepts it, and no field changes.
            if (count == 0)
            {
                if (!Wsy.yk(passPhrase))
                {
                    // throw a key error because the key is not protected
                    throw new WIk(148, "The key is not protected with passphrase.");
                }
            }
            else
            {
                // Fewer than six atoms cannot hold mode, hash, salt, count, nonce and data, so the
                // key is refused with error 148 and the first atom is shown in the message.
                if (count < 6)
                {
                    message.J("Unsupported key protection parameters. Parameter count: ");
                    message.C(count);
                    message.T(". Encryption mode: ");
                    message.k(this.protectionParams[0]);
                    message.T(". Private key file: ");
                    message.T(this.keyFileName.R());
                    throw new WIk(148, message.R());
                }
                string mode = IWz.Jg(this.protectionParams[0]);
                string hashName = IWz.Jg(this.protectionParams[1]);
                int hashAlgorithm;
                // The native mode is tested before the hash name because its atoms follow a
                // different layout, which DecryptNative handles on its own.
                if (mode.Equals("openpgp-native"))
                {
                    this.DecryptNative(passPhrase);
                    return;
                }
                // Only sha1 is accepted for the key derivation, passed on as code 2; any other
                // name raises error 148.
                if (hashName.Equals("sha1"))
                {
                    hashAlgorithm = 2;
                }
                else
                {
                    message.J("Unsupported key protection hash algorithm: ");
                    message.T(hashName);
                    message.T(". Encryption mode: ");
                    message.T(mode);
                    message.T(". Private key file: ");
                    message.T(this.keyFileName.R());
                    throw new WIk(148, message.R());
                }
                IIW salt = new IIW();
                IIW nonce = new IIW();
                IIW encrypted = new IIW();
                byte[] item = this.protectionParams[2];
                // Salt, nonce and data may be written as #...#; DecodeInto turns such values into
                // bytes before use.
                this.DecodeInto(item, item.Length, salt);
                // The iteration count is decimal text; int.Parse throws on anything else before
                // any decryption starts.
                int iterations = int.Parse(IWz.Jg(this.protectionParams[3]));
                item = this.protectionParams[4];
                this.DecodeInto(item, item.Length, nonce);
                item = this.protectionParams[5];
                this.DecodeInto(item, item.Length, encrypted);
                IIW key = new IIW();
                WAg s2k = new WAg();
                // Derivation mode 3 is configured with the salt and count just read; F then fills
                // key with 128 or 256 bits depending on the mode.
                s2k.g(3, hashAlgorithm, iterations, salt.Y(), salt.J());
                WLk decrypted = new WLk();
                // Any failure inside, including the unsupported-mode error raised in the last
                // branch, is re-thrown as error 148 with a message that adds the file name when
                // keyFileName is not empty.
                try
                {
                    if (mode.Equals("openpgp-s2k3-ocb-aes"))
                    {
                        s2k.F(key, passPhrase, 128);
                        this.DecryptOcb(key, nonce, encrypted, decrypted);
                    }
                    else if (mode.Equals("openpgp-s2k3-sha1-aes-cbc"))
                    {
                        s2k.F(key, passPhrase, 128);
                        this.DecryptCbc(7, key, nonce, encrypted, decrypted);
                    }
                    else
                    {
                        if (!mode.Equals("openpgp-s2k3-sha1-aes256-cbc"))
                        {
                            throw new WIk(148, "Unsupported key protection mode.");
                        }
                        s2k.F(key, passPhrase, 256);
                        this.DecryptCbc(9, key, nonce, encrypted, decrypted);
                    }
                }
                catch (Exception ex)
                {
                    message.J("Cannot decrypt private key");
                    if (this.keyFileName.l() > 0)
                    {
                        message.T(" file ");
                        message.T(this.keyFileName.R());
                    }
                    message.T(": ");
                    message.T(WIk.C(ex));
                    throw new WIk(148, message.R());
                }
                // A correct passphrase yields plaintext of at least 12 bytes starting with three
                // '(' characters; anything else is taken as a wrong passphrase and raises error
                // 122.
                if (decrypted.l() < 12 || decrypted.TV(0) != '(' || decrypted.TV(1) != '(' || decrypted.TV(2) != '(')
                {
                    throw new WIk(122, Wsy.yi(122));
                }
                // Parsing the plaintext writes the private numbers over the fields already holding
                // the public part. x is not called, so the public values and protectionParams
                // stay.
                this.ParseKey(decrypted.x(), 0, decrypted.l());
            }
        }

        /// <summary>
        /// Walks the expression byte by byte with a small state machine. Atoms come as quoted
        /// strings, as length-prefixed runs such as 3:rsa, or as bare text ended by a space or ')'.
        /// depth counts open lists, and level is the depth of the list an atom belongs to: 1 must
        /// be the key kind, 2 the algorithm tag, 3 a name and its value.
        /// </summary>
        private void ParseKey(byte[] data, int offset, int num)
        {
            int pos = offset;
            while (data[pos] == 32)
            {
                pos++;
            }
            // After spaces the first byte must be '('; otherwise error 148 is raised.
            if (data[pos] != 40)
            {
                throw new WIk(148, "Cannot decode private key.");
            }
            byte ch = 0;
            IIW token = new IIW();
            WLk message = new WLk();
            WLk name = new WLk();
            int depth = 0;
            int level = 0;
            // stateName means the next finished atom names its list, stateValue that it is the
            // value for the last name, and stateProtected that every atom belongs to the protected
            // list.
            int stateNone = 0;
            int stateName = 1;
            int stateValue = 2;
            int stateProtected = 3;
            int state = stateNone;
            while (pos < offset + num)
            {
                byte prev = ch;
                ch = data[pos++];
                // A quoted string runs to the next quote (34); a backslash (92) marks the
                // following byte as an escape for AppendEscaped. The atom is then finished below
                // like any other.
                if (ch == 34)
                {
                    bool escaped = false;
                    while (pos < offset + num)
                    {
                        ch = data[pos++];
                        if (ch == 34)
                        {
                            break;
                        }
                        if (escaped)
                        {
                            this.AppendEscaped(ch, token);
                            escaped = false;
                        }
                        else
                        {
                            if (ch == 92)
                            {
                                escaped = true;
                            }
                            else
                            {
                                token.U(ch);
                            }
                        }
                    }
                }
                else if (ch == 58)
                {
                    // A colon ends a length prefix: token.Q() gives the length from the digits
                    // gathered so far, that many raw bytes become the atom, and pos jumps past
                    // them. Example: for 3:rsa the length is 3 and r, s, a are read.
                    int length = token.Q();
                    token.i(data, pos, length);
                    pos += length;
                    if (state == stateNone)
                    {
                        state = stateName;
                    }
                }
                else if (ch == 40)
                {
                    // Opening a list only moves depth and finishes no atom. The state returns to
                    // stateNone so the first atom in the new list becomes its name, except inside
                    // a protected list, whose nested sublists must keep feeding protectionParams.
                    depth++;
                    level = depth;
                    if (state != stateProtected)
                    {
                        state = stateNone;
                    }
                    continue;
                }
                else if (ch == 41)
                {
                    // level is taken before depth drops, so the atom finished by this ')' is
                    // reported at the depth of the list it closes.
                    level = depth;
                    depth--;
                }
                else if (ch == 32)
                {
                    // A space right after a newline is indentation in the advanced text format and
                    // does not end a token, unless a '(' follows it.
                    if (prev == 10 && pos < offset + num && data[pos] != 40)
                    {
                        continue;
                    }
                    // A space ending the first atom of a list switches to stateName so that atom
                    // is read as the list's name.
                    if (state == stateNone)
                    {
                        state = stateName;
                    }
                }
                else
                {
                    // Carriage returns and newlines are dropped; every other byte extends a bare
                    // atom.
                    if (ch == 13 || ch == 10)
                    {
                        continue;
                    }
                    token.U(ch);
                    continue;
                }
                // Reached after a quote, colon, ')' or space; only here is a gathered atom acted
                // on, and token.B() clears it afterwards.
                if (token.J() > 0)
                {
                    if (state == stateName)
                    {
                        token.l();
                        // The outer list must be named private-key or protected-private-key; any
                        // other name raises error 148.
                        if (level == 1)
                        {
                            if (!token.i("private-key") && !token.i("protected-private-key"))
                            {
                                message.J("Private key format ");
                                message.T(token.i());
                                message.T(" is not supported.");
                                throw new WIk(148, message.R());
                            }
                        }
                        else if (level == 2)
                        {
                            // At level 2 the tag sets keyType and resets the matching parameter
                            // field; an unknown tag leaves keyType as it was.
                            if (token.i("rsa"))
                            {
                                this.keyType = 1;
                                this.rsaParameters = default(RSAParameters);
                            }
                            else if (token.i("dsa"))
                            {
                                this.keyType = 2;
                                this.dsaParameters = default(System.Security.Cryptography.DSAParameters);
                            }
                            else if (token.i("ecc"))
                            {
                                this.keyType = 3;
                                this.eccKey = new dWW();
                            }
                            else if (token.i("elg"))
                            {
                                // ElGamal is refused with error 109 when Ozk.dwv is set, before
                                // keyType changes.
                                if (Ozk.dwv)
                                {
                                    throw new WIk(109, "ElGamal is not a FIPS compliant algorithm.");
                                }
                                this.keyType = 4;
                                this.elGamalKey = new dIL();
                            }
                        }
                        else if (level == 3 && token.i("protected"))
                        {
                            state = stateProtected;
                        }
                        // Example: in (1:n3:abc) at depth 3, 1:n is finished by its colon in
                        // stateName, so name becomes n and the state stateValue; 3:abc is then
                        // finished as the value and passed to SetKeyValue at level 3.
                        name.h(token.Y(), token.J());
                        if (state == stateName)
                        {
                            state = stateValue;
                        }
                    }
                    else if (state == stateValue)
                    {
                        // Only values in level-3 lists reach SetKeyValue; values finished at other
                        // levels are dropped.
                        if (level == 3)
                        {
                            this.SetKeyValue(name, token, message);
                        }
                    }
                    else if (state == stateProtected)
                    {
                        // An atom finished by the ')' of the level-3 protected list is its last
                        // one, so the state ends after it is stored.
                        if (ch == 41 && level == 3)
                        {
                            state = stateNone;
                        }
                        this.protectionParams.Add(token.Y());
                    }
                    token.B();
                }
                // The same end test covers a ')' that closes the protected list with no pending
                // atom.
                if (state == stateProtected && ch == 41 && level == 3)
                {
                    state = stateNone;
                }
                // Parsing stops once the outermost list closes; bytes after it are not read.
                if (depth == 0)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Stores one named value in the field for the current keyType. Names it does not map are
        /// kept through AddExtra, while with keyType 0 the value is discarded.
        /// </summary>
        private void SetKeyValue(WLk name, IIW value, WLk tmp)
        {
            if (this.keyType == 1)
            {
                // RSA names n, e, d, p, q and u fill Modulus, Exponent, D, P, Q and InverseQ;
                // DecodeValue turns #...# values into bytes.
                if (name.d("n"))
                {
                    this.rsaParameters.Modulus = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("e"))
                {
                    this.rsaParameters.Exponent = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("d"))
                {
                    this.rsaParameters.D = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("p"))
                {
                    this.rsaParameters.P = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("q"))
                {
                    this.rsaParameters.Q = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("u"))
                {
                    this.rsaParameters.InverseQ = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                this.AddExtra(name, value.i());
                return;
            }
            else if (this.keyType == 2)
            {
                // DSA names p, q, g, y and x fill the matching DSAParameters fields.
                if (name.d("p"))
                {
                    this.dsaParameters.P = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("q"))
                {
                    this.dsaParameters.Q = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("g"))
                {
                    this.dsaParameters.G = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("y"))
                {
                    this.dsaParameters.Y = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("x"))
                {
                    this.dsaParameters.X = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                this.AddExtra(name, value.i());
                return;
            }
            else if (this.keyType == 3)
            {
                // curve must come before q and d in the key, because eccKey.k() and J() read the
                // curve code set here.
                if (name.d("curve"))
                {
                    // The curve text is kept as written, for BuildExpression, before value.l() is
                    // applied for the comparisons below.
                    this.curveName.J(value.i());
                    value.l();
                    if (value.i("nist p-256"))
                    {
                        this.eccKey.ezc = 0;
                        return;
                    }
                    if (value.i("nist p-384"))
                    {
                        this.eccKey.ezc = 1;
                        return;
                    }
                    if (value.i("nist p-521"))
                    {
                        this.eccKey.ezc = 2;
                        return;
                    }
                    if (value.i("ed448"))
                    {
                        this.eccKey.ezc = 4;
                        return;
                    }
                    if (value.i("ed25519"))
                    {
                        this.eccKey.ezc = 3;
                        return;
                    }
                    if (value.i("curve25519"))
                    {
                        this.eccKey.ezc = 5;
                        return;
                    }
                    if (value.i("curve448"))
                    {
                        this.eccKey.ezc = 6;
                        return;
                    }
                    if (value.i("secp256k1"))
                    {
                        this.eccKey.ezc = 10;
                        return;
                    }
                    if (value.i("secp224k1"))
                    {
                        this.eccKey.ezc = 9;
                        return;
                    }
                    if (value.i("secp192k1"))
                    {
                        this.eccKey.ezc = 8;
                        return;
                    }
                    if (value.i("secp160k1"))
                    {
                        this.eccKey.ezc = 7;
                        return;
                    }
                    if (value.i("brainpoolp256r1"))
                    {
                        this.eccKey.ezc = 14;
                        return;
                    }
                    if (value.i("brainpoolp384r1"))
                    {
                        this.eccKey.ezc = 16;
                        return;
                    }
                    if (value.i("brainpoolp512r1"))
                    {
                        this.eccKey.ezc = 17;
                        return;
                    }
                    // Any other curve name raises error 148 quoting the name as written.
                    tmp.J("Unsupported ECC curve ");
                    tmp.T(this.curveName.R());
                    throw new WIk(148, tmp.R());
                }
                else
                {
                    // q is the public point; SetPublicPoint decodes it according to the curve
                    // code.
                    if (name.d("q"))
                    {
                        IIW point = new IIW();
                        this.DecodeInto(value.Y(), value.J(), point);
                        this.SetPublicPoint(point);
                        return;
                    }
                    if (name.d("d"))
                    {
                        // For curves where eccKey.k() or J() holds, d goes into X and is passed to
                        // IWz.Di when the flags contain djb-tweak, so flags must appear before d
                        // to take effect. Other curves keep d in t.
                        if (this.eccKey.k() || this.eccKey.J())
                        {
                            this.eccKey.X = this.DecodeValue(value.Y(), value.J());
                            if (this.eccFlags.TF("djb-tweak"))
                            {
                                IWz.Di(this.eccKey.X);
                                return;
                            }
                        }
                        else
                        {
                            this.eccKey.t = this.DecodeValue(value.Y(), value.J());
                        }
                        return;
                    }
                    if (name.d("flags"))
                    {
                        this.eccFlags.J(value.i());
                        return;
                    }
                    this.AddExtra(name, value.i());
                    return;
                }
            }
            else
            {
                // keyType 0 means no tag was recognised, so the value is ignored.
                if (this.keyType != 4)
                {
                    return;
                }
                // ElGamal names p, g, x and y fill j, m, e and K.
                if (name.d("p"))
                {
                    this.elGamalKey.j = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("g"))
                {
                    this.elGamalKey.m = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("x"))
                {
                    this.elGamalKey.e = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                if (name.d("y"))
                {
                    this.elGamalKey.K = this.DecodeValue(value.Y(), value.J());
                    return;
                }
                this.AddExtra(name, value.i());
                return;
            }
        }

        /// <summary>
        /// Decrypts OCB-protected key data. The last 16 bytes are the tag and the rest is
        /// ciphertext; example: 100 bytes give a tag from 84 to 99 and decrypt bytes 0 to 83. The
        /// associated data is the public key rebuilt by BuildExpression(true), so the parsed public
        /// values and protected-at must match those used when encrypting.
        /// </summary>
        private void DecryptOcb(IIW key, IIW nonce, IIW data, WLk outLk)
        {
            // OCB is refused with error 125 when either FIPS check is on.
            if (Wsy.n() || Ozk.dwv)
            {
                throw new WIk(125, "AES OCB mode is not a FIPS compliant algorithm.");
            }
            byte[] associatedData = this.BuildExpression(true);
            byte[] tag = new byte[16];
            IIX.F(data.Y(), data.J() - tag.Length, tag, 0, tag.Length);
            dOm cipher = (dOm)ddq.s("aes-ocb");
            cipher.o(128);
            dOq transform = cipher.XX(key.Y(), nonce.Y(), associatedData, tag);
            byte[] plain = transform.TransformFinalBlock(data.Y(), 0, data.J() - tag.Length);
            outLk.h(plain, plain.Length);
        }

        private void DecryptCbc(int algorithmId, IIW key, IIW iv, IIW data, WLk outLk)
        {
            // PaddingMode.None is passed, so nothing is stripped from the plaintext; the check in
            // s only inspects its length and first bytes.
            dkF cipher = Wsy.k(algorithmId, key.Y(), iv.Y(), true, CipherMode.CBC, PaddingMode.None);
            byte[] plain = cipher.F(data.Y(), 0, data.J(), true);
            outLk.h(plain, plain.Length);
        }

        /// <summary>
        /// Handles the openpgp-native layout: atom 3 is a version, atom 5 the algorithm, atom 6 the
        /// skey marker, and from atom 7 a run of markers, each followed by its value.
        /// </summary>
        private void DecryptNative(string passPhrase)
        {
            WAg s2k = new WAg();
            WLk message = new WLk();
            byte[] item = this.protectionParams[3];
            // The version atom must be the single character 4 (byte 52); the message shows its
            // first byte otherwise.
            if (item.Length != 1 || item[0] != 52)
            {
                message.J("Unsupported openpgp-native version ");
                message.C((int)item[0]);
                message.T(". Private key file: ");
                message.T(this.keyFileName.R());
                throw new WIk(148, message.R());
            }
            int count = this.protectionParams.Count;
            string algorithm = IWz.Jg(this.protectionParams[5]);
            string format = IWz.Jg(this.protectionParams[6]);
            if (!this.Matches("skey", format))
            {
                throw new WIk(148, "Invalid openpgp-native skey format.");
            }
            // Only RSA, DSA and ELG are accepted, compared case-sensitively.
            if (!this.Matches("RSA", algorithm) && !this.Matches("DSA", algorithm) && !this.Matches("ELG", algorithm))
            {
                message.J("Unsupported openpgp-native asymmetric algorithm ");
                message.T(algorithm);
                message.T(". Private key file: ");
                message.T(this.keyFileName.R());
                throw new WIk(148, message.R());
            }
            int cipherAlgorithm = 0;
            int index = 7;
            int valueIndex = 0;
            bool unprotected = false;
            IIW ivAndData = new IIW();
            WLk encryptedValues = new WLk();
            // valueIndex counts plain values marked by _ (95) in key order: for RSA positions 2 to
            // 5 fill D, P, Q and InverseQ, for DSA position 4 fills X, for ElGamal position 3
            // fills e, and values at other positions are skipped.
            while (index < count)
            {
                item = this.protectionParams[index];
                int length = item.Length;
                if (length == 1 && item[0] == 95)
                {
                    index++;
                    item = this.protectionParams[index];
                    length = item.Length;
                    if (this.keyType == 1)
                    {
                        if (valueIndex == 2)
                        {
                            byte[] value = this.DecodeValue(item, length);
                            this.rsaParameters.D = IWz.Q(value);
                        }
                        else if (valueIndex == 3)
                        {
                            byte[] value = this.DecodeValue(item, length);
                            this.rsaParameters.P = IWz.Q(value);
                        }
                        else if (valueIndex == 4)
                        {
                            byte[] value = this.DecodeValue(item, length);
                            this.rsaParameters.Q = IWz.Q(value);
                        }
                        else if (valueIndex == 5)
                        {
                            byte[] value = this.DecodeValue(item, length);
                            this.rsaParameters.InverseQ = IWz.Q(value);
                        }
                    }
                    else if (this.keyType == 2 && valueIndex == 4)
                    {
                        byte[] value = this.DecodeValue(item, length);
                        this.dsaParameters.X = IWz.Q(value);
                    }
                    else if (this.keyType == 4 && valueIndex == 3)
                    {
                        byte[] value = this.DecodeValue(item, length);
                        this.elGamalKey.e = IWz.Q(value);
                    }
                    valueIndex++;
                }
                else if (length == 1 && item[0] == 101)
                {
                    index++;
                    item = this.protectionParams[index];
                    byte[] value = this.DecodeValue(item, item.Length);
                    encryptedValues.h(value, value.Length);
                }
                else
                {
                    // A 10-byte protection keyword starts the protection description; the csum
                    // atom and all other atoms are passed over.
                    bool isChecksum = length == 4 && item[0] == 99 && item[1] == 115 && item[2] == 117 && item[3] == 109;
                    if (!isChecksum && length == 10)
                    {
                        string keyword = IWz.Jg(item);
                        if (this.Matches("protection", keyword))
                        {
                            string protection = IWz.Jg(this.protectionParams[index + 1]);
                            // The sum checksum is refused with error 148.
                            if (this.Matches("sum", protection))
                            {
                                message.J("Unsupported openpgp-native checksum algorithm sum. Private key file: ");
                                message.T(this.keyFileName.R());
                                throw new WIk(148, message.R());
                            }
                            // protection none means the values were plain; the method returns
                            // after the loop with what the _ values already set.
                            if (this.Matches("none", protection))
                            {
                                unprotected = true;
                            }
                            else
                            {
                                string cipherName = IWz.Jg(this.protectionParams[index + 2]);
                                cipherAlgorithm = Wsy.kk(cipherName);
                                item = this.protectionParams[index + 3];
                                byte[] iv = this.DecodeValue(item, item.Length);
                                ivAndData.F(iv, iv.Length);
                                item = this.protectionParams[index + 4];
                                // The derivation mode is one ASCII digit, so byte 51 gives 3.
                                int s2kMode = item[0] - 48;
                                string hashName = IWz.Jg(this.protectionParams[index + 5]);
                                int hashAlgorithm = Wsy.yZ(hashName);
                                item = this.protectionParams[index + 6];
                                byte[] salt = this.DecodeValue(item, item.Length);
                                int iterations = IWz.Jw(IWz.Jg(this.protectionParams[index + 7]));
                                // Seven atoms after the keyword were read; the loop's own
                                // increment then steps past the last of them.
                                index += 7;
                                s2k.g(s2kMode, hashAlgorithm, iterations, salt, salt.Length);
                            }
                        }
                    }
                }
                index++;
            }
            if (unprotected)
            {
                return;
            }
            // 254 tells E to derive the key through s2k and expect a 20-byte check value at the
            // end.
            int blockSize = 254;
            WLk decrypted = new WLk();
            // E takes the IV from the front of its data, so the encrypted values are appended
            // after the IV bytes.
            ivAndData.a(encryptedValues.x(), encryptedValues.l());
            WLk scratchPad = new WLk();
            Wem reader = new Wem();
            try
            {
                WnB.E(cipherAlgorithm, blockSize, passPhrase, s2k, ivAndData.Y(), ivAndData.J(), decrypted);
                // The plaintext is a sequence of values in key order; reader.k fills scratchPad
                // with the next one, and scratchPad is cleared before each following read.
                reader.m(decrypted.x(), decrypted.l());
                if (this.keyType == 1)
                {
                    reader.k(scratchPad);
                    this.rsaParameters.D = IWz.Q(scratchPad.x());
                    scratchPad.h();
                    reader.k(scratchPad);
                    this.rsaParameters.P = IWz.Q(scratchPad.x());
                    scratchPad.h();
                    reader.k(scratchPad);
                    this.rsaParameters.Q = IWz.Q(scratchPad.x());
                    scratchPad.h();
                    reader.k(scratchPad);
                    this.rsaParameters.InverseQ = IWz.Q(scratchPad.x());
                    scratchPad.h();
                }
                else if (this.keyType == 2)
                {
                    reader.k(scratchPad);
                    this.dsaParameters.X = IWz.Q(scratchPad.x());
                }
                else if (this.keyType == 4)
                {
                    reader.k(scratchPad);
                    this.elGamalKey.e = IWz.Q(scratchPad.x());
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a wrong passphrase reported by E, is re-thrown as error
                // 123 carrying the inner message.
                throw new WIk(ex, 123, Wsy.d(123, WIk.C(ex)));
            }
        }

        private bool Matches(string str1, string str2)
        {
            // Case-sensitive string equality.
            bool equal = str1.Equals(str2);
            return equal;
        }

        /// <summary>
        /// Writes the key back in length-prefixed form, each atom as its byte count, a colon and
        /// its bytes. With ReadOnly true the private numbers are left out, which is the form
        /// DecryptOcb uses. Example: a 3-byte exponent gives (1:e3: followed by its 3 bytes and
        /// ')'.
        /// </summary>
        private byte[] BuildExpression(bool ReadOnly)
        {
            IIW sexp = new IIW();
            sexp.P('(');
            if (this.keyType == 1)
            {
                sexp.F("3:rsa(1:n");
                sexp.s(this.rsaParameters.Modulus.Length);
                sexp.P(':');
                sexp.a(this.rsaParameters.Modulus, this.rsaParameters.Modulus.Length);
                sexp.F(")(1:e");
                sexp.s(this.rsaParameters.Exponent.Length);
                sexp.P(':');
                sexp.a(this.rsaParameters.Exponent, this.rsaParameters.Exponent.Length);
                sexp.P(')');
                if (!ReadOnly)
                {
                    sexp.F("(1:d");
                    sexp.s(this.rsaParameters.D.Length);
                    sexp.P(':');
                    sexp.a(this.rsaParameters.D, this.rsaParameters.D.Length);
                    sexp.F(")(1:p");
                    sexp.s(this.rsaParameters.P.Length);
                    sexp.P(':');
                    sexp.a(this.rsaParameters.P, this.rsaParameters.P.Length);
                    sexp.F(")(1:q");
                    sexp.s(this.rsaParameters.Q.Length);
                    sexp.P(':');
                    sexp.a(this.rsaParameters.Q, this.rsaParameters.Q.Length);
                    sexp.F(")(1:u");
                    sexp.s(this.rsaParameters.InverseQ.Length);
                    sexp.P(':');
                    sexp.a(this.rsaParameters.InverseQ, this.rsaParameters.InverseQ.Length);
                    sexp.P(')');
                }
            }
            else if (this.keyType == 2)
            {
                sexp.F("3:dsa(1:p");
                sexp.s(this.dsaParameters.P.Length);
                sexp.P(':');
                sexp.a(this.dsaParameters.P, this.dsaParameters.P.Length);
                sexp.F(")(1:q");
                sexp.s(this.dsaParameters.Q.Length);
                sexp.P(':');
                sexp.a(this.dsaParameters.Q, this.dsaParameters.Q.Length);
                sexp.F(")(1:g");
                sexp.s(this.dsaParameters.G.Length);
                sexp.P(':');
                sexp.a(this.dsaParameters.G, this.dsaParameters.G.Length);
                sexp.F(")(1:y");
                sexp.s(this.dsaParameters.Y.Length);
                sexp.P(':');
                sexp.a(this.dsaParameters.Y, this.dsaParameters.Y.Length);
                sexp.P(')');
                if (!ReadOnly)
                {
                    sexp.F("(1:x");
                    sexp.s(this.dsaParameters.X.Length);
                    sexp.P(':');
                    sexp.a(this.dsaParameters.X, this.dsaParameters.X.Length);
                    sexp.P(')');
                }
            }
            else if (this.keyType == 3)
            {
                sexp.F("3:ecc(5:curve");
                sexp.s(this.curveName.l());
                sexp.P(':');
                sexp.F(this.curveName.R());
                sexp.P(')');
                // Curves for which eccKey.k() or J() holds keep their point in ezb and private
                // value in X; their flags are written only when present.
                bool isEdwards = this.eccKey.k() || this.eccKey.J();
                if (isEdwards && this.eccFlags.l() > 0)
                {
                    sexp.F("(5:flags");
                    sexp.s(this.eccFlags.l());
                    sexp.P(':');
                    sexp.F(this.eccFlags.R());
                    sexp.P(')');
                }
                sexp.F("(1:q");
                WLk point = new WLk();
                if (isEdwards)
                {
                    // Such points get a leading byte 64, the same prefix U drops when reading.
                    point.h((byte)64);
                    point.x(this.eccKey.ezb, this.eccKey.ezb.Length);
                }
                else
                {
                    byte[] encoded = this.eccKey.VI(false);
                    point.k(encoded);
                }
                sexp.s(point.l());
                sexp.P(':');
                sexp.a(point.x(), point.l());
                sexp.P(')');
                if (!ReadOnly)
                {
                    sexp.F("(1:d");
                    if (isEdwards)
                    {
                        sexp.s(this.eccKey.X.Length);
                        sexp.P(':');
                        sexp.a(this.eccKey.X, this.eccKey.X.Length);
                    }
                    else
                    {
                        sexp.s(this.eccKey.t.Length);
                        sexp.P(':');
                        sexp.a(this.eccKey.t, this.eccKey.t.Length);
                    }
                    sexp.P(')');
                }
            }
            else if (this.keyType == 4)
            {
                sexp.F("3:elg(1:p");
                sexp.s(this.elGamalKey.j.Length);
                sexp.P(':');
                sexp.a(this.elGamalKey.j, this.elGamalKey.j.Length);
                sexp.F(")(1:g");
                sexp.s(this.elGamalKey.m.Length);
                sexp.P(':');
                sexp.a(this.elGamalKey.m, this.elGamalKey.m.Length);
                sexp.F(")(1:y");
                sexp.s(this.elGamalKey.K.Length);
                sexp.P(':');
                sexp.a(this.elGamalKey.K, this.elGamalKey.K.Length);
                sexp.P(')');
                if (!ReadOnly)
                {
                    sexp.F("(1:x");
                    sexp.s(this.elGamalKey.e.Length);
                    sexp.P(':');
                    sexp.a(this.elGamalKey.e, this.elGamalKey.e.Length);
                    sexp.P(')');
                }
            }
            // protected-at and the extra pairs follow the algorithm entries, in the order AddExtra
            // stored them.
            if (this.protectedAt.l() > 0)
            {
                sexp.F("(12:protected-at");
                sexp.s(this.protectedAt.l());
                sexp.P(':');
                sexp.U(this.protectedAt.R(), this.protectedAt.l());
                sexp.P(')');
            }
            int extraCount = this.extraNames.x();
            if (extraCount > 0)
            {
                for (int i = 0; i < extraCount; i++)
                {
                    sexp.P('(');
                    string extraName = this.extraNames.Y(i);
                    sexp.s(this.extraNames.U(i));
                    sexp.P(':');
                    sexp.U(extraName, this.extraNames.U(i));
                    sexp.s(this.extraValues.U(i));
                    sexp.P(':');
                    sexp.U(this.extraValues.Y(i), this.extraValues.U(i));
                    sexp.P(')');
                }
            }
            // Closes the list opened at the start.
            sexp.P(')');
            byte[] result = sexp.Y();
            return result;
        }

        private void SetPublicPoint(IIW theData)
        {
            // Delegates to the static U so that the point decoding rules live in one place.
            WnB.U(this.eccKey, theData);
        }

        /// <summary>
        /// A value between # (35) marks is text between the marks, turned into a string by IWz.Ep
        /// and decoded by IWz.Jr; for #0A1B# with count 6 the four characters from index 1 are
        /// used. Any other value is returned as the same array, including bytes past count.
        /// </summary>
        private byte[] DecodeValue(byte[] data, int count)
        {
            byte[] decoded;
            if (data[0] == 35 && data[count - 1] == 35)
            {
                string hex = IWz.Ep(data, 1, count - 2);
                decoded = IWz.Jr(hex);
            }
            else
            {
                decoded = data;
            }
            return decoded;
        }

        private void DecodeInto(byte[] data, int count, IIW theData)
        {
            // theData receives the decoded bytes through B.
            theData.B(this.DecodeValue(data, count));
        }

        /// <summary>
        /// Expands the byte after a backslash: quote, slash and backslash stand for themselves, b,
        /// f, n, r and t become control characters, and any other byte keeps its backslash.
        /// </summary>
        private void AppendEscaped(byte ch, IIW dst)
        {
            switch (ch)
            {
                case 34:
                case 47:
                case 92:
                    dst.U(ch);
                    break;
                case 98:
                    dst.P('\b');
                    break;
                case 102:
                    dst.P('\f');
                    break;
                case 110:
                    dst.P('\n');
                    break;
                case 114:
                    dst.P('\r');
                    break;
                case 116:
                    dst.P('\t');
                    break;
                default:
                    dst.P('\\');
                    dst.U(ch);
                    break;
            }
        }

        /// <summary>
        /// protected-at is kept apart because BuildExpression writes it before the other trailing
        /// entries; all other pairs go into extraNames and extraValues at matching indexes.
        /// </summary>
        private void AddExtra(WLk name, string value)
        {
            if (name.d("protected-at"))
            {
                this.protectedAt.J(value);
                return;
            }
            this.extraNames.v(name.R());
            this.extraValues.v(value);
        }

        private static void CopyRsa(RSAParameters src, ref RSAParameters dest)
        {
            // Each field passes through IWz.Q; fields of dest are replaced, not merged.
            dest.Modulus = IWz.Q(src.Modulus);
            dest.Exponent = IWz.Q(src.Exponent);
            dest.D = IWz.Q(src.D);
            dest.P = IWz.Q(src.P);
            dest.Q = IWz.Q(src.Q);
            dest.InverseQ = IWz.Q(src.InverseQ);
        }

        private static void CopyDsa(DSAParameters src, ref DSAParameters dest)
        {
            dest.P = IWz.Q(src.P);
            dest.Q = IWz.Q(src.Q);
            dest.G = IWz.Q(src.G);
            dest.Y = IWz.Q(src.Y);
            dest.X = IWz.Q(src.X);
        }

        private static void CopyElGamal(dIL srcKey, ref dIL dstKey)
        {
            dstKey.j = IWz.Q(srcKey.j);
            dstKey.m = IWz.Q(srcKey.m);
            dstKey.e = IWz.Q(srcKey.e);
            dstKey.K = IWz.Q(srcKey.K);
        }

        private static void CopyEcc(dWW src, ref dWW dest)
        {
            // ezc is set first because dest.J() and dest.k() test it; one branch copies ezb and X,
            // the other eyz, eza and t.
            dest.ezc = src.ezc;
            if (dest.J() || dest.k())
            {
                dest.ezb = IWz.Q(src.ezb);
                dest.X = IWz.Q(src.X);
                return;
            }
            dest.eyz = IWz.Q(src.eyz);
            dest.eza = IWz.Q(src.eza);
            dest.t = IWz.Q(src.t);
        }

        /// <summary>
        /// Stores a public point. For curves where J() or k() holds, a point starting with 64 and
        /// one byte longer than P() loses that prefix; example: P() 32 and a 33-byte point keep
        /// bytes 1 to 32. Other points are stored whole, and other curves pass the data to Vz.
        /// </summary>
        public static void U(dWW algebraicScheme, IIW theData)
        {
            if (algebraicScheme.J() || algebraicScheme.k())
            {
                if (theData.Lw(0) == 64 && theData.J() == algebraicScheme.P() + 1)
                {
                    algebraicScheme.ezb = IWz.E(theData.Y(), 1, theData.J() - 1);
                }
                else
                {
                    algebraicScheme.ezb = IWz.E(theData.Y(), 0, theData.J());
                }
                return;
            }
            algebraicScheme.Vz(theData.Y());
        }

        /// <summary>
        /// Decrypts and checks the native key data; PackerPosition is the data length. blockSize 0
        /// means the data is plain with a 2-byte check value at its end. 254 and 255 derive the key
        /// with s2k, other values hash the passphrase, and the first cipher block of data is the
        /// CFB IV.
        /// </summary>
        public static void E(int algorithm, int blockSize, string passPhrase, WAg s2k, byte[] data, int PackerPosition, WLk Key)
        {
            IIW checksum = new IIW();
            try
            {
                if (blockSize == 0)
                {
                    Key.h(data, PackerPosition - 2);
                    checksum.i(data, PackerPosition - 2, 2);
                }
                else
                {
                    IIW sessionKey = new IIW();
                    if (blockSize == 254 || blockSize == 255)
                    {
                        s2k.F(sessionKey, passPhrase, Wsy.yl(algorithm));
                    }
                    else
                    {
                        WLk passBytes = new WLk();
                        Wsy.F(passBytes, passPhrase);
                        dkF hash = Wsy.C(1);
                        Wsy.P(hash, passBytes.x(), passBytes.l());
                        Wsy.Q(hash, sessionKey);
                    }
                    // Wsy.h gives the block size in bits, so dividing by 8 gives the IV length in
                    // bytes.
                    int cipherSize = Wsy.h(algorithm) / 8;
                    dkF cipher = Wsy.k(algorithm, sessionKey.Y(), IWz.E(data, 0, cipherSize), true, CipherMode.CFB, PaddingMode.None);
                    Key.n(cipher.F(data, cipherSize, PackerPosition - cipherSize, true));
                    // 254 uses a 20-byte check value, others 2 bytes, taken from the end and cut
                    // off; with 100 decrypted bytes and 254 the check is bytes 80 to 99 and 80
                    // bytes remain.
                    checksum.F(Key.Tn(Key.l() - ((blockSize == 254) ? 20 : 2)), (blockSize == 254) ? 20 : 2);
                    Key.Tu(Key.l() - checksum.J());
                }
                // A 2-byte check is compared with the value Wsy.n computes; a 20-byte one with a
                // digest from Wsy.C(2).
                if (checksum.J() == 2)
                {
                    WLk computed = new WLk();
                    Wsy.n(Key.x(), Key.l(), computed);
                    if (!checksum.o(computed.x(), computed.l()))
                    {
                        throw new WIk(122, Wsy.yi(122));
                    }
                }
                else
                {
                    dkF hash = Wsy.C(2);
                    Wsy.P(hash, Key.x(), Key.l());
                    IIW digest = new IIW();
                    Wsy.Q(hash, digest);
                    if (!digest.o(checksum.Y(), checksum.J()))
                    {
                        throw new WIk(122, Wsy.yi(122));
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, wrong passphrase included, leaves as error 122 wrapping the
                // cause.
                throw new WIk(ex, 122, Wsy.yi(122));
            }
        }

        /// <summary>
        /// Copies another key into this object. In FIPS mode an ElGamal source throws before
        /// anything besides keyType is changed. Extra names and values are copied too.
        /// </summary>
        public void Q(WnB Source)
        {
            this.keyType = Source.keyType;
            if (this.keyType == 1)
            {
                this.rsaParameters = default(RSAParameters);
                WnB.CopyRsa(Source.rsaParameters, ref this.rsaParameters);
            }
            else if (this.keyType == 2)
            {
                this.dsaParameters = default(DSAParameters);
                WnB.CopyDsa(Source.dsaParameters, ref this.dsaParameters);
            }
            else if (this.keyType == 4)
            {
                if (Ozk.dwv)
                {
                    throw new WIk(109, "ElGamal is not a FIPS compliant algorithm.");
                }
                this.elGamalKey = new dIL();
                WnB.CopyElGamal(Source.elGamalKey, ref this.elGamalKey);
            }
            else if (this.keyType == 3)
            {
                this.eccKey = new dWW();
                WnB.CopyEcc(Source.eccKey, ref this.eccKey);
            }
            // Text fields and both extra lists are copied for every keyType, including 0.
            this.curveName.TG(Source.curveName);
            this.eccFlags.TG(Source.eccFlags);
            this.keyFileName.TG(Source.keyFileName);
            this.protectedAt.TG(Source.protectedAt);
            this.extraNames.a();
            this.extraValues.a();
            for (int i = 0; i < Source.extraNames.x(); i++)
            {
                this.extraNames.v(Source.extraNames.Y(i));
                this.extraValues.v(Source.extraValues.Y(i));
            }
            // Protection atoms are copied through IWz.Q, so s can be run on this copy.
            this.protectionParams.Clear();
            for (int i = 0; i < Source.protectionParams.Count; i++)
            {
                byte[] item = Source.protectionParams[i];
                this.protectionParams.Add(IWz.Q(item));
            }
        }

        private RSAParameters rsaParameters;

        private DSAParameters dsaParameters;

        private dIL elGamalKey;

        private dWW eccKey;

        private int keyType;

        /// <summary>
        /// Atoms of the protected list in the order ParseKey met them, nested sublists flattened; s
        /// and DecryptNative read them by position.
        /// </summary>
        private List<byte[]> protectionParams = new List<byte[]>();

        /// <summary>
        /// Names of unmapped entries, paired by index with extraValues and written back by
        /// BuildExpression.
        /// </summary>
        private IIk extraNames = new IIk();

        private IIk extraValues = new IIk();

        /// <summary>
        /// Curve text as written in the key, reused by BuildExpression.
        /// </summary>
        private WLk curveName = new WLk();

        /// <summary>
        /// Flag text of an ECC key; djb-tweak here changes how d is stored.
        /// </summary>
        private WLk eccFlags = new WLk();

        /// <summary>
        /// Name of the loaded file, used in error messages.
        /// </summary>
        private WLk keyFileName = new WLk();

        /// <summary>
        /// Value of a protected-at entry, written back by BuildExpression when not empty.
        /// </summary>
        private WLk protectedAt = new WLk();
    }
}
