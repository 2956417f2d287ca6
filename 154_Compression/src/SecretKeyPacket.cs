/*
 * Reads, writes, encrypts and decrypts the secret part of an OpenPGP secret-key packet, and
 * SecretSubkeyPacket reuses all of it under tag 7. OnBodyParsed only splits off the S2K header and
 * keeps the rest as raw secretData. The algorithm-specific secret values (mpiD, PrimeP, PrimeQ and
 * mpiU for RSA, mpiX for DSA and ElGamal, mpiSk for EC) are filled by UnlockSecretData, by
 * LoadPublicKeyParameters, or from a KeyDataParser. ProtectSecretData serializes those values,
 * adds a checksum or hash, encrypts them under the passphrase, and stores the result back into
 * secretData for WriteBody. Version 3 packets take a separate RSA-only path that encrypts each
 * value on its own.
 */
namespace Compression {
    internal class SecretKeyPacket : PublicKeyPacket {
        /// <summary>
        /// Algorithm ids compared against base.IsCritical(), which every switch in this class
        /// treats as the key's public-key algorithm.
        /// </summary>
        private const int AlgorithmRsa = 1;
        private const int AlgorithmRsaEncryptOnly = 2;
        private const int AlgorithmRsaSignOnly = 3;
        private const int AlgorithmElGamal = 16;
        private const int AlgorithmDsa = 17;
        private const int AlgorithmEcdh = 18;
        private const int AlgorithmEcdsa = 19;
        private const int AlgorithmEdDsa = 22;
        /// <summary>
        /// Key kinds compared against keyDataParser.a() in ApplyKeyData to choose which parameter
        /// structure to fill.
        /// </summary>
        private const int KeyDataRsa = 1;
        private const int KeyDataDsa = 2;
        private const int KeyDataEc = 3;
        private const int KeyDataElGamal = 4;

        /// <summary>
        /// Either 0, 254 or 255, or any other value, which OnBodyParsed reads as the symmetric
        /// algorithm itself.
        /// </summary>
        private int s2kUsage; // octet
        private int symmetricAlgorithm; // octet
        /// <summary>
        /// Used only when s2kUsage is 254 or 255, both for key derivation and for serialization.
        /// </summary>
        private S2kSpecifier s2k = new S2kSpecifier();
        /// <summary>
        /// Secret portion exactly as read or written: plain values plus checksum when s2kUsage is
        /// 0, otherwise IV followed by ciphertext.
        /// </summary>
        private TextBuffer secretData = new TextBuffer();
        private TextBuffer mpiD = new TextBuffer(); // MPI
        private TextBuffer mpiU = new TextBuffer(); // MPI
        private TextBuffer mpiX = new TextBuffer(); // MPI
        private TextBuffer mpiSk = new TextBuffer();
        private TextBuffer spare = new TextBuffer();
        /// <summary>
        /// Set by WriteBody and OnBodyParsed, and returned by GetKeyBodyLength.
        /// </summary>
        private int bodyOffset;
        /// <summary>
        /// When non-null, UnlockSecretData takes key material from this parser instead of
        /// decrypting secretData, and WriteBody accepts an empty secretData.
        /// </summary>
        private KeyDataParser keyDataParser;

        /// <summary>
        /// A new packet defaults to tag 5, S2K usage 254, symmetric algorithm 3 and no key-data
        /// parser; ProtectSecretData then derives its key through the s2k specifier.
        /// </summary>
        public SecretKeyPacket() {
            this.SetTag(5);
            this.s2kUsage = 254;
            this.symmetricAlgorithm = 3;
            this.bodyOffset = 0;
            this.keyDataParser = null;
        }

        /// <summary>
        /// Returns the S2K usage octet, after base.ParseIfPending runs so that a packet still
        /// waiting to be parsed reports its parsed value.
        /// </summary>
        public int GetBody() {
            base.ParseIfPending();
            int value = this.s2kUsage;
            return value;
        }

        /// <summary>
        /// The field and base.BeginBuffering are touched only when the value actually changes, so
        /// setting the same usage again has no effect.
        /// </summary>
        public void SetUsage(int usage) {
            bool same = this.s2kUsage == usage;
            if (!same) {
                this.s2kUsage = usage;
                base.BeginBuffering();
            }
        }

        /// <summary>
        /// Returns the symmetric algorithm id, which is 0 for usage 0 and otherwise comes from the
        /// header, or from the usage octet for legacy usages.
        /// </summary>
        public int GetLength() {
            base.ParseIfPending();
            int value = this.symmetricAlgorithm;
            return value;
        }

        /// <summary>
        /// Returns the S2K specifier itself, not a copy, so DeriveKey and IsGnuDummy calls act on
        /// this packet's own instance.
        /// </summary>
        public S2kSpecifier IsNewFormat() {
            base.ParseIfPending();
            S2kSpecifier value = this.s2k;
            return value;
        }

        /// <summary>
        /// GetTag and IsSubpacket both read mpiD, the RSA secret exponent; the pair is what gets
        /// handed to WriteMpiBytes and the display helpers.
        /// </summary>
        public byte[] GetTag() {
            base.ParseIfPending();
            byte[] value = this.mpiD.w();
            return value;
        }

        public int IsSubpacket() {
            base.ParseIfPending();
            int value = this.mpiD.a();
            return value;
        }

        /// <summary>
        /// Every setter for a secret value calls base.BeginBuffering after storing it, in the same
        /// way SetUsage does on a change.
        /// </summary>
        public void SetMpiD(byte[] value, int length) {
            this.mpiD.v(value, length);
            base.BeginBuffering();
        }

        /// <summary>
        /// IsCritical and Reset read mpiU. Note that base.IsCritical() and base.Reset() are
        /// different members that return the algorithm and prime q.
        /// </summary>
        public byte[] IsCritical() {
            base.ParseIfPending();
            byte[] value = this.mpiU.w();
            return value;
        }

        public int Reset() {
            base.ParseIfPending();
            int value = this.mpiU.a();
            return value;
        }

        public void SetMpiU(byte[] value, int length) {
            this.mpiU.v(value, length);
            base.BeginBuffering();
        }

        /// <summary>
        /// This public ParseIfPending and BeginBuffering hide the base members of the same name;
        /// they read mpiX, which is why calls to the base versions in this class are written with
        /// base.
        /// </summary>
        public byte[] ParseIfPending() {
            base.ParseIfPending();
            byte[] value = this.mpiX.w();
            return value;
        }

        public int BeginBuffering() {
            base.ParseIfPending();
            int value = this.mpiX.a();
            return value;
        }

        /// <summary>
        /// Stores into mpiX. LoadPublicKeyParameters uses it for both DSA X and ElGamal v, despite
        /// the name.
        /// </summary>
        public void SetEcPoint(byte[] value, int length) {
            this.mpiX.v(value, length);
            base.BeginBuffering();
        }

        /// <summary>
        /// MarkFilled and ClearState read mpiSk, which holds the single secret value of ECDH, ECDSA
        /// and EdDSA keys.
        /// </summary>
        public byte[] MarkFilled() {
            base.ParseIfPending();
            byte[] value = this.mpiSk.w();
            return value;
        }

        public int ClearState() {
            base.ParseIfPending();
            int value = this.mpiSk.a();
            return value;
        }

        public void SetMpiSk(byte[] value, int length) {
            this.mpiSk.v(value, length);
            base.BeginBuffering();
        }

        /// <summary>
        /// base.GetBody() and base.ParseIfPending() run first so that bodyOffset reflects the
        /// latest write or parse before it is returned.
        /// </summary>
        public override int GetKeyBodyLength() {
            base.GetBody();
            base.ParseIfPending();
            int value = this.bodyOffset;
            return value;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true when IsSubpacket and Reset are
        /// both positive, or when BeginBuffering or ClearState is positive on its own.
        /// ExportKeyParameters uses it to decide whether to unlock first.
        /// </summary>
        public bool IsBuffering() {
            bool hasSecret = this.IsSubpacket() > 0 &&
                     this.Reset() > 0 ||
                     this.BeginBuffering() > 0 ||
                     this.ClearState() > 0;
            return hasSecret;
        }

        /// <summary>
        /// Unlocks with the passphrase only when no secret values are loaded yet. It then takes the
        /// public parameters from CreatePublicKeyParameters and adds the secret fields for the
        /// key's algorithm, so the returned object holds both halves.
        /// </summary>
        public object ExportKeyParameters(string passphrase) {
            System.Security.Cryptography.RSAParameters rsa;
            System.Security.Cryptography.DSAParameters dsa;
            ElGamalKey elGamal;
            EcKeyParameters ec;
            TextBuffer message;
            object result;
            bool check = this.IsBuffering();
            if (!check) {
                this.UnlockSecretData(passphrase);
            }
            object parameters = this.CreatePublicKeyParameters();
            // The version is checked after unlocking, so a version other than 3 or 4 is rejected
            // here even when the secret values are already in memory.
            this.CheckVersion(base.IsBuffering());
            switch (base.IsCritical()) {
                case AlgorithmRsa:
                case AlgorithmRsaEncryptOnly:
                case AlgorithmRsaSignOnly:
                    // Only D, P and Q are added. P comes from GetPrimeP and Q from base.Reset(),
                    // the stored prime q, not this class's Reset, which reads mpiU.
                    rsa = (System.Security.Cryptography.RSAParameters)parameters;
                    rsa.D = this.GetTag();
                    rsa.P = this.GetPrimeP();
                    rsa.Q = base.Reset();
                    result = rsa;
                    break;
                case AlgorithmDsa:
                    dsa = (System.Security.Cryptography.DSAParameters)parameters;
                    dsa.X = this.ParseIfPending();
                    result = dsa;
                    break;
                case AlgorithmElGamal:
                    // ElGamal is refused whenever ByteDefaults.ekm is set, with the same 109 error
                    // that LoadPublicKeyParameters and ApplyKeyData raise.
                    check = !ByteDefaults.ekm;
                    if (!check) {
                        throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                    }
                    elGamal = (ElGamalKey)parameters;
                    elGamal.v = this.ParseIfPending();
                    result = elGamal;
                    break;
                case AlgorithmEcdh:
                    ec = (EcKeyParameters)parameters;
                    // When ec.m() holds, the secret passes through ArrayUtilities.Q and then
                    // ArrayUtilities.iZ before going into fmb. LoadPublicKeyParameters applies the
                    // same two calls when storing an ECDH secret, so both directions go through
                    // the same steps.
                    check = !ec.m();
                    if (!check) {
                        ec.fmb = ArrayUtilities.Q(this.MarkFilled());
                        ArrayUtilities.iZ(ec.fmb);
                    }
                    else {
                        ec.fly = this.MarkFilled();
                    }
                    result = ec;
                    break;
                case AlgorithmEcdsa:
                    ec = (EcKeyParameters)parameters;
                    ec.fly = this.MarkFilled();
                    result = ec;
                    break;
                // EdDSA secrets go into fmb, while ECDSA secrets and ECDH secrets that fail the
                // ec.m() test go into fly.
                case AlgorithmEdDsa:
                    ec = (EcKeyParameters)parameters;
                    ec.fmb = this.MarkFilled();
                    result = ec;
                    break;
                // Covers algorithm ids with no case above. The message names the id through
                // ERR.Rc, and error 109 is thrown.
                default:
                    message = new TextBuffer();
                    message.o("Unsupport public-key algorithms: ");
                    message.w(ERR.Rc(base.IsCritical()));
                    throw new PgpException(109, message.e());
            }
            return result;
        }

        /// <summary>
        /// Picks the secret-key branch from the runtime type of parameters after the base class has
        /// taken the public part. Each branch also resets the algorithm to one fixed id, so an RSA
        /// encrypt-only key becomes plain RSA and an EC key becomes EdDSA, ECDH or ECDSA according
        /// to its own flags.
        /// </summary>
        public override void LoadPublicKeyParameters(object parameters) {
            base.LoadPublicKeyParameters(parameters);
            System.Security.Cryptography.RSAParameters rsa;
            TextBuffer inverse;
            System.Security.Cryptography.DSAParameters dsa;
            ElGamalKey elGamal;
            EcKeyParameters ec;
            byte[] secret;
            TextBuffer message;
            bool check = !(parameters is System.Security.Cryptography.RSAParameters);
            if (!check) {
                rsa = (System.Security.Cryptography.RSAParameters)parameters;
                inverse = new TextBuffer();
                // A null D, P, Q or X throws NullReferenceException when Length is read, before
                // any of the secret fields are changed.
                this.SetMpiD(rsa.D, rsa.D.Length);
                this.SetPrimeP(rsa.P, rsa.P.Length);
                this.SetPrimeQ(rsa.Q, rsa.Q.Length);
                // u is recomputed from the newly set primes through ComputeInverse(p, q), not
                // taken from the parameters, so mpiU always matches PrimeP and PrimeQ as loaded
                // here.
                this.ComputeInverse(this.PrimeP, this.PrimeQ, inverse);
                this.SetMpiU(inverse.w(), inverse.a());
                base.SetAlgorithm((byte)AlgorithmRsa);
            }
            else {
                check = !(parameters is System.Security.Cryptography.DSAParameters);
                if (!check) {
                    dsa = (System.Security.Cryptography.DSAParameters)parameters;
                    this.SetEcPoint(dsa.X, dsa.X.Length);
                    base.SetAlgorithm((byte)AlgorithmDsa);
                }
                else {
                    check = !(parameters is ElGamalKey);
                    if (!check) {
                        check = !ByteDefaults.ekm;
                        if (!check) {
                            throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                        }
                        elGamal = (ElGamalKey)parameters;
                        this.SetEcPoint(elGamal.v, elGamal.v.Length);
                        base.SetAlgorithm((byte)AlgorithmElGamal);
                    }
                    else {
                        check = !(parameters is EcKeyParameters);
                        if (!check) {
                            ec = (EcKeyParameters)parameters;
                            // The order of the tests matters: ec.vd() is checked first and wins
                            // over ec.m(), so a key that satisfies both is stored as EdDSA.
                            check = !ec.vd();
                            if (!check) {
                                this.SetMpiSk(ec.fmb, ec.fmb.Length);
                                base.SetAlgorithm((byte)AlgorithmEdDsa);
                            }
                            else {
                                check = !ec.m();
                                if (!check) {
                                    // The copy returned by ArrayUtilities.Q is the array passed to
                                    // iZ and stored, so the caller's ec.fmb array is not the one
                                    // handed to iZ.
                                    secret = ArrayUtilities.Q(ec.fmb);
                                    ArrayUtilities.iZ(secret);
                                    this.SetMpiSk(secret, secret.Length);
                                    base.SetAlgorithm((byte)AlgorithmEcdh);
                                }
                                else {
                                    this.SetMpiSk(ec.fly, ec.fly.Length);
                                    base.SetAlgorithm((byte)AlgorithmEcdsa);
                                }
                            }
                        }
                        else {
                            message = new TextBuffer();
                            message.o("Unsupport public-key algorithms: ");
                            message.w(ERR.Rc(base.IsCritical()));
                            throw new PgpException(109, message.e());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Version 3 packets go to ProtectV3SecretData. For other versions the secret values are
        /// serialized, a checksum or hash is appended, the bytes are encrypted in CFB mode under a
        /// key derived from the passphrase, and secretData is replaced with the IV plus the
        /// ciphertext. When the usage ends up as 0, the plain bytes are stored without encryption.
        /// </summary>
        private void ProtectSecretData(string passphrase) {
            TextBuffer plain, inverse, message;
            CfbCipher hash;
            ByteBuffer2 key;
            TextBuffer passBytes, iv;
            CfbCipher cipher;
            TextBuffer encrypted;
            bool check = base.IsBuffering() != 3;
            if (!check) {
                // For version 3, error 122 is thrown when ERR.xv(passphrase) holds while the key
                // is marked as encrypted; otherwise the per-value V3 scheme handles the rest.
                check = !ERR.xv(passphrase) || this.GetBody() == 0;
                if (!check) {
                    throw new PgpException(122, ERR.xQ(122));
                }
                this.ProtectV3SecretData(passphrase);
            }
            else {
                // The usage is adjusted before serializing: ERR.xv(passphrase) forces usage 0, and
                // a key that was at 0 and now has a passphrase moves to 254. Any other nonzero
                // usage is kept.
                check = !ERR.xv(passphrase);
                if (!check) {
                    this.SetUsage(0);
                } else {
                    check = this.GetBody() != 0;
                    if (!check) {
                        this.SetUsage(254);
                    }
                }
                plain = new TextBuffer();
                try {
                    switch (base.IsCritical()) {
                        case AlgorithmRsa:
                        case AlgorithmRsaEncryptOnly:
                        case AlgorithmRsaSignOnly:
                            //RFC2440: MPI of RSA secret exponent d;
                            //RFC2440: MPI of RSA secret prime p;
                            //RFC2440: MPI of RSA secret prime q;
                            //RFC2440: MPI of u, the multiplicative inverse of
                            //RFC2440: q, mod p.
                            Packet.WriteMpiBytes(plain, this.GetTag(), this.IsSubpacket());
                            // The smaller prime is written first. For example, with p = 11 and q =
                            // 7, IsPrimePBelowQ is false, so q (7) is written before p (11) and u
                            // is recomputed by ComputeInverse(q, p) to match the swapped order.
                            // The stored mpiU is written only when p is already below q.
                            check = !this.IsPrimePBelowQ();
                            if (!check) {
                                Packet.WriteMpiBytes(plain, this.GetPrimeP(), this.GetPrimePLength());
                                Packet.WriteMpiBytes(plain, base.Reset(), this.GetPrimeQLength());
                                Packet.WriteMpiBytes(plain, this.IsCritical(), this.Reset());
                            }
                            else {
                                inverse = new TextBuffer();
                                Packet.WriteMpiBytes(plain, base.Reset(), this.GetPrimeQLength());
                                Packet.WriteMpiBytes(plain, this.GetPrimeP(), this.GetPrimePLength());
                                this.ComputeInverse(this.PrimeQ, this.PrimeP, inverse);
                                Packet.WriteMpiBytes(plain, inverse.w(), inverse.a());
                            }
                            break;
                        case AlgorithmElGamal:
                        case AlgorithmDsa:
                            //RFC2440: MPI of DSA secret exponent x.
                            Packet.WriteMpiBytes(plain, this.ParseIfPending(), this.BeginBuffering());
                            break;
                        case AlgorithmEcdh:
                        case AlgorithmEcdsa:
                        case AlgorithmEdDsa:
                            Packet.WriteMpiBytes(plain, this.MarkFilled(), this.ClearState());
                            break;
                        default:
                            message = new TextBuffer();
                            message.o("Unsupport public-key algorithms: ");
                            message.w(ERR.Rc(base.IsCritical()));
                            throw new PgpException(109, message.e());
                    }
                    // Usage 254 appends the output of a hash made by ERR.B(2) over the serialized
                    // values; every other usage appends ERR.o's checksum instead.
                    check = this.GetBody() != 254;
                    if(!check){
                        hash = ERR.B(2);
                        ERR.i(hash, plain.w(), plain.a());
                        ERR.k(hash, plain);
                    }else{
                        //RFC2440 - Algorithm-specific fields for secret keys:
                        //16-bit checksum
                        ERR.o(plain.w(), plain.a(), plain);
                    }
                    // With usage 0, the values and checksum are stored as they are and the method
                    // returns before any key derivation or encryption.
                    check = (this.GetBody() != 0);
                    if (!check) {
                        this.secretData.v(plain.w(), plain.a());
                        base.BeginBuffering();
                        return;
                    }
                    key = new ByteBuffer2();
                    // Usages 254 and 255 derive the key through the S2K specifier for the chosen
                    // symmetric algorithm. Any other usage hashes the raw passphrase bytes with
                    // ERR.B(1), which is the same derivation the V3 paths use.
                    check = this.GetBody() == 254 || this.GetBody() == 255;
                    if (check) {
                        this.IsNewFormat().DeriveKey(key, passphrase, ERR.xi(this.GetLength()));
                    }
                    else {
                        passBytes = new TextBuffer();
                        ERR.PP(passBytes, passphrase);
                        hash = ERR.B(1);
                        ERR.i(hash, passBytes.w(), passBytes.a());
                        ERR.e(hash, key);
                    }
                    iv = new TextBuffer();
                    // The IV length is ERR.v of the symmetric algorithm divided by 8.
                    // UnlockSecretData's decryption has to find an IV of this size at the start of
                    // secretData.
                    ERR.f(iv, ERR.v(this.GetLength()) / 8);
                    cipher = ERR.a(this.GetLength(),
                               key.v(),
                               iv.w(),
                               false,
                               System.Security.Cryptography.CipherMode.CFB,
                               System.Security.Cryptography.PaddingMode.None);
                    encrypted = new TextBuffer();
                    encrypted.j(cipher.B(plain.w(),
                              0,
                              plain.a(),
                              true));
                    // plain is reused to build IV followed by ciphertext, and only then is the
                    // result copied into secretData.
                    plain.D();
                    plain.e(iv.w(), iv.a());
                    plain.e(encrypted.w(), encrypted.a());
                    this.secretData.v(plain.w(), plain.a());
                    base.BeginBuffering();
                }
                catch (System.Exception ex) {
                    throw new PgpException(ex, 123, ERR.PW(123, PgpException.o(ex)));
                }
            }
        }

        /// <summary>
        /// Fills the secret-value fields from either the key-data parser or the encrypted
        /// secretData. When a parser is present it takes priority and secretData is not examined at
        /// all.
        /// </summary>
        public void UnlockSecretData(string passphrase) {
            this.CheckVersion(base.IsBuffering());
            int usage;
            S2kSpecifier specifier;
            TextBuffer decrypted;
            Packet reader;
            TextBuffer message;
            bool check = !this.HasKeyData();
            if (!check) {
                this.ApplyKeyData(passphrase, false);
            }
            else {
                usage = this.GetBody();
                specifier = this.IsNewFormat();
                // A GNU dummy specifier under usage 254 or 255 means there is nothing to decrypt,
                // so the method returns and leaves the secret fields as they are.
                check = usage != 255 && usage != 254 ||
                   !specifier.IsGnuDummy();
                if (!check) {
                    return;
                }
                check = this.secretData.a() > 0;
                if (!check) {
                    throw new PgpException(508, "No secret key data.");
                }
                // Error 122 is thrown when ERR.xv(passphrase) holds while the usage is nonzero.
                // This happens before any decryption is attempted.
                check = !ERR.xv(passphrase) || usage == 0;
                if (!check) {
                    throw new PgpException(122, ERR.xQ(122));
                }
                check = base.IsBuffering() != 3;
                if (!check) {
                    this.UnprotectV3SecretData(passphrase);
                }
                else {
                    decrypted = new TextBuffer();
                    try {
                        // KeyDataParser.a does the decryption for the usage, specifier and
                        // symmetric algorithm and puts the plain values into decrypted. They are
                        // then read back as MPIs in the same order ProtectSecretData wrote them.
                        KeyDataParser.a(this.GetLength(),
                            usage,
                            passphrase,
                            specifier,
                            this.secretData.w(),
                            this.secretData.a(),
                            decrypted);
                        reader = new Packet();
                        reader.Append(decrypted.w(), decrypted.a());
                        switch (base.IsCritical()) {
                            case AlgorithmRsa:
                            case AlgorithmRsaEncryptOnly:
                            case AlgorithmRsaSignOnly:
                                // Each target field is cleared before ReadMpi fills it. A failure
                                // partway through can therefore leave earlier fields already
                                // replaced and later ones empty.
                                this.mpiD.D();
                                this.PrimeP.D();
                                this.PrimeQ.D();
                                this.mpiU.D();
                                reader.ReadMpi(this.mpiD);
                                reader.ReadMpi(this.PrimeP);
                                reader.ReadMpi(this.PrimeQ);
                                reader.ReadMpi(this.mpiU);
                                break;
                            case AlgorithmElGamal:
                            case AlgorithmDsa:
                                this.mpiX.D();
                                reader.ReadMpi(this.mpiX);
                                break;
                            case AlgorithmEcdh:
                            case AlgorithmEcdsa:
                            case AlgorithmEdDsa:
                                this.mpiSk.D();
                                reader.ReadMpi(this.mpiSk);
                                break;
                            default:
                                message = new TextBuffer();
                                message.o("Unsupport public-key algorithms: ");
                                message.w(ERR.Rc(base.IsCritical()));
                                throw new PgpException(109, message.e());
                        }
                    }
                    catch (System.Exception ex) {
                        throw new PgpException(ex, 122, ERR.xQ(122));
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any earlier parser, so later unlocks use the new key data. The cast calls
        /// Packet's ClearState rather than this class's ClearState, which only reads mpiSk.
        /// </summary>
        public void ParseKeyData(string keyData) {
            this.keyDataParser = new KeyDataParser();
            this.keyDataParser.u(keyData);
            ((Packet)this).ClearState();
        }

        /// <summary>
        /// Reverses ProtectV3SecretData. secretData is split into an IV, the MPI body and a
        /// trailing two-byte checksum; d, p, q and u are decrypted one by one, each with a fresh
        /// CFB cipher, and the checksum is then compared. The packet's fields are replaced only
        /// after every step succeeds, so a failure leaves them unchanged.
        /// </summary>
        private void UnprotectV3SecretData(string passphrase) {
            TextBuffer iv, body, storedChecksum;
            Packet reader;
            TextBuffer secretD, secretP, secretQ, secretU, plain;
            ByteBuffer2 key;
            TextBuffer passBytes;
            CfbCipher hash, cipher;
            TextBuffer checksum;
            // Only algorithm 1 is accepted, so V3 keys marked RSA encrypt-only or sign-only are
            // rejected with 109.
            bool check = base.IsCritical() == AlgorithmRsa;
            if (!check) {
                throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
            }
            try {
                iv = new TextBuffer();
                body = new TextBuffer();
                storedChecksum = new TextBuffer();
                // Layout: IV first, then the body, which is everything except the IV and the last
                // 2 bytes, then those 2 bytes as the stored checksum.
                iv.v(this.secretData.w(), ERR.v(this.GetLength()) / 8);
                body.v(this.secretData.gc(iv.a()),
                      this.secretData.a() - iv.a() - 2);
                storedChecksum.v(this.secretData.gc(iv.a() + body.a()), 2);
                reader = new Packet();
                reader.Append(body.w(), body.a());
                secretD = new TextBuffer();
                secretP = new TextBuffer();
                secretQ = new TextBuffer();
                secretU = new TextBuffer();
                plain = new TextBuffer();
                reader.CopyMpi(secretD,
                     false);
                reader.CopyMpi(secretP,
                     false);
                reader.CopyMpi(secretQ,
                     false);
                reader.CopyMpi(secretU,
                     false);
                key = new ByteBuffer2();
                passBytes = new TextBuffer();
                ERR.PP(passBytes, passphrase);
                hash = ERR.B(1);
                ERR.i(hash, passBytes.w(), passBytes.a());
                ERR.e(hash, key);
                cipher = ERR.a(this.GetLength(),
                           key.v(),
                           iv.w(),
                           true,
                           System.Security.Cryptography.CipherMode.CFB,
                           System.Security.Cryptography.PaddingMode.None);
                plain.D();
                plain.j(cipher.h(secretD.w(),
                          0,
                          secretD.a(),
                          true));
                // The IV for the next value is taken from the tail of this value's ciphertext, the
                // same chaining ProtectV3SecretData uses. It has to be taken before gr replaces
                // secretD with the plaintext.
                iv.v(secretD.gc(secretD.a() - iv.a()), iv.a());
                secretD.gr(plain);
                cipher = ERR.a(this.GetLength(),
                           key.v(),
                           iv.w(),
                           true,
                           System.Security.Cryptography.CipherMode.CFB,
                           System.Security.Cryptography.PaddingMode.None);
                plain.D();
                plain.j(cipher.h(secretP.w(),
                          0,
                          secretP.a(),
                          true));
                iv.v(secretP.gc(secretP.a() - iv.a()), iv.a());
                secretP.gr(plain);
                cipher = ERR.a(this.GetLength(),
                           key.v(),
                           iv.w(),
                           true,
                           System.Security.Cryptography.CipherMode.CFB,
                           System.Security.Cryptography.PaddingMode.None);
                plain.D();
                plain.j(cipher.h(secretQ.w(),
                          0,
                          secretQ.a(),
                          true));
                iv.v(secretQ.gc(secretQ.a() - iv.a()), iv.a());
                secretQ.gr(plain);
                cipher = ERR.a(this.GetLength(),
                           key.v(),
                           iv.w(),
                           true,
                           System.Security.Cryptography.CipherMode.CFB,
                           System.Security.Cryptography.PaddingMode.None);
                plain.D();
                plain.j(cipher.h(secretU.w(),
                          0,
                          secretU.a(),
                          true));
                // u is the last value, so no further IV is taken from it.
                secretU.gr(plain);
                body.D();
                // The decrypted values are re-serialized so the checksum is computed over the same
                // bytes ProtectV3SecretData checksummed.
                Packet.WriteMpiBytes(body, secretD.w(), secretD.a());
                Packet.WriteMpiBytes(body, secretP.w(), secretP.a());
                Packet.WriteMpiBytes(body, secretQ.w(), secretQ.a());
                Packet.WriteMpiBytes(body, secretU.w(), secretU.a());
                checksum = new TextBuffer();
                ERR.o(body.w(), body.a(), checksum);
                check = storedChecksum.c(checksum.w(), checksum.a());
                if (!check) {
                    // On a checksum mismatch the key is still accepted when secretD.a() is not a
                    // multiple of 8 and CheckPrivateExponent confirms d works with the public key;
                    // in that case only d is kept and p, q and u are cleared. Otherwise error 122
                    // is thrown.
                    check = secretD.a() % 8 == 0 || !this.CheckPrivateExponent(secretD.w());
                    if (!check) {
                        secretP.D();
                        secretQ.D();
                        secretU.D();
                    }
                    else {
                        throw new PgpException(122, ERR.xQ(122));
                    }
                }
                this.PrimeP.gr(secretP);
                this.PrimeQ.gr(secretQ);
                this.mpiU.gr(secretU);
                this.mpiD.gr(secretD);
            }
            catch (System.Exception ex) {
                throw new PgpException(ex, 122, ERR.xQ(122));
            }
        }

        /// <summary>
        /// Loads key material from the key-data parser, using the passphrase given to the parser's
        /// j call. LoadPublicKeyParameters then fills the secret fields and sets the algorithm. A
        /// key type that matches none of the KeyData constants loads nothing and raises no error.
        /// </summary>
        private void ApplyKeyData(string passphrase, bool protect) {
            this.keyDataParser.j(passphrase);
            int keyType = this.keyDataParser.a();
            System.Security.Cryptography.RSAParameters rsa;
            System.Security.Cryptography.DSAParameters dsa;
            byte algorithm;
            EcKeyParameters ec;
            ElGamalKey elGamal;
            bool check = keyType != KeyDataRsa;
            if (!check) {
                rsa = default(System.Security.Cryptography.RSAParameters);
                this.keyDataParser.X(ref rsa);
                // CipherFactory.Hf is applied to the RSA parameters after the parser fills them
                // and before they are loaded; HT does the same for DSA.
                CipherFactory.Hf(ref rsa);
                this.LoadPublicKeyParameters((object)rsa);
            }
            else {
                check = keyType != KeyDataDsa;
                if (!check) {
                    dsa = default(System.Security.Cryptography.DSAParameters);
                    this.keyDataParser.P(ref dsa);
                    CipherFactory.HT(ref dsa);
                    this.LoadPublicKeyParameters((object)dsa);
                }
                else {
                    check = keyType != KeyDataEc;
                    if (!check) {
                        // The algorithm is saved before loading because LoadPublicKeyParameters
                        // picks ECDH, ECDSA or EdDSA from the parameters. For example, a packet
                        // already marked ECDSA (19) whose parameters satisfy ec.m() would be set
                        // to 18 by the load and is put back to 19 here.
                        algorithm = base.IsCritical();
                        ec = new EcKeyParameters();
                        this.keyDataParser.k(ref ec);
                        this.LoadPublicKeyParameters((object)ec);
                        check = algorithm != AlgorithmEcdh && algorithm != AlgorithmEcdsa;
                        if (!check) {
                           base.SetAlgorithm(algorithm);
                        }
                    }
                    else {
                        check = keyType != KeyDataElGamal;
                        if (!check) {
                           check = !ByteDefaults.ekm;
                           if (!check) {
                               throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
                           }
                           elGamal = new ElGamalKey();
                           this.keyDataParser.i(ref elGamal);
                           this.LoadPublicKeyParameters((object)elGamal);
                        }
                    }
                }
            }
            // Encryption runs only when protect is set, and it happens after loading, so it
            // serializes the values just taken from the parser.
            check = !protect;
            if (!check) {
                this.ProtectSecretData(passphrase);
            }
        }

        /// <summary>
        /// Tests d by encrypting a sample and decrypting it with the packet's public exponent and
        /// modulus. It returns true only if the round trip gives back the sample. Only
        /// CryptographicException is turned into false; any other exception reaches the caller.
        /// </summary>
        private bool CheckPrivateExponent(byte[] privateExponent) {
            try {
                CfbCipher rsa = new CfbCipher();
                System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
                parameters.D = privateExponent;
                parameters.Exponent = base.IsNewFormat();
                parameters.Modulus = base.GetTag();
                rsa.T(parameters);
                TextBuffer sample = new TextBuffer();
                sample.o("Hello Kitty");
                byte[] encrypted = rsa.j(sample.w());
                byte[] decrypted = rsa.o(encrypted);
                return sample.z(decrypted);
            }
            catch (System.Security.Cryptography.CryptographicException) {
                return false;
            }
        }

        /// <summary>
        /// Encrypts d, p, q and u one after another, each with a fresh CFB cipher whose IV is the
        /// tail of the previous ciphertext. It then rebuilds secretData in the layout
        /// UnprotectV3SecretData expects: IV, each value's WriteMpi output followed by its
        /// ciphertext, and a checksum over the plain values.
        /// </summary>
        private void ProtectV3SecretData(string passphrase) {
            ByteBuffer2 key;
            TextBuffer passBytes;
            CfbCipher hash;
            TextBuffer iv, nextIv;
            CfbCipher cipher;
            TextBuffer encryptedD, encryptedP, encryptedQ, encryptedU, plain;
            bool check = base.IsCritical() == AlgorithmRsa;
            if (!check) {
                throw new PgpException(109, "Version 3 key packet only support RSA public-key algorithm.");
            }
            // The usage octet is set to the symmetric algorithm id. This is the legacy form that
            // WriteBody writes as a single octet and that OnBodyParsed maps back to
            // symmetricAlgorithm.
            this.SetUsage(this.GetLength());
            try {
                key = new ByteBuffer2();
                passBytes = new TextBuffer();
                ERR.PP(passBytes, passphrase);
                hash = ERR.B(1);
                ERR.i(hash, passBytes.w(), passBytes.a());
                ERR.e(hash, key);
                iv = new TextBuffer();
                nextIv = new TextBuffer();
                // Only this first IV is random-sized by the algorithm; later IVs reuse its length
                // but come from ciphertext tails, so only this one has to be stored.
                ERR.f(iv, ERR.v(this.GetLength()) / 8);
                cipher = ERR.a(this.GetLength(),
                           key.v(),
                           iv.w(),
                           false,
                           System.Security.Cryptography.CipherMode.CFB,
                           System.Security.Cryptography.PaddingMode.None);
                encryptedD = new TextBuffer();
                encryptedD.j(cipher.B(this.GetTag(),
                          0,
                          this.IsSubpacket(),
                          true));
                nextIv.v(encryptedD.gc(encryptedD.a() - iv.a()), iv.a());
                encryptedP = new TextBuffer();
                cipher = ERR.a(this.GetLength(),
                           key.v(),
                           nextIv.w(),
                           false,
                           System.Security.Cryptography.CipherMode.CFB,
                           System.Security.Cryptography.PaddingMode.None);
                encryptedP.j(cipher.B(this.GetPrimeP(),
                          0,
                          this.GetPrimePLength(),
                          true));
                nextIv.v(encryptedP.gc(encryptedP.a() - iv.a()), iv.a());
                encryptedQ = new TextBuffer();
                cipher = ERR.a(this.GetLength(),
                           key.v(),
                           nextIv.w(),
                           false,
                           System.Security.Cryptography.CipherMode.CFB,
                           System.Security.Cryptography.PaddingMode.None);
                encryptedQ.j(cipher.B(base.Reset(),
                          0,
                          this.GetPrimeQLength(),
                          true));
                nextIv.v(encryptedQ.gc(encryptedQ.a() - iv.a()), iv.a());
                encryptedU = new TextBuffer();
                cipher = ERR.a(this.GetLength(),
                           key.v(),
                           nextIv.w(),
                           false,
                           System.Security.Cryptography.CipherMode.CFB,
                           System.Security.Cryptography.PaddingMode.None);
                encryptedU.j(cipher.B(this.IsCritical(),
                           0,
                           this.Reset(),
                           true));
                this.secretData.D();
                this.secretData.e(iv.w(), iv.a());
                // Unlike ProtectSecretData, p and q are written in their stored order here, with
                // no swap and no recomputation of u.
                Packet.WriteMpi(this.secretData, this.GetTag(), this.IsSubpacket());
                this.secretData.e(encryptedD.w(), encryptedD.a());
                Packet.WriteMpi(this.secretData, this.GetPrimeP(), this.GetPrimePLength());
                this.secretData.e(encryptedP.w(), encryptedP.a());
                Packet.WriteMpi(this.secretData, base.Reset(), this.GetPrimeQLength());
                this.secretData.e(encryptedQ.w(), encryptedQ.a());
                Packet.WriteMpi(this.secretData, this.IsCritical(), this.Reset());
                this.secretData.e(encryptedU.w(), encryptedU.a());
                plain = new TextBuffer();
                Packet.WriteMpiBytes(plain, this.GetTag(), this.IsSubpacket());
                Packet.WriteMpiBytes(plain, this.GetPrimeP(), this.GetPrimePLength());
                Packet.WriteMpiBytes(plain, base.Reset(), this.GetPrimeQLength());
                Packet.WriteMpiBytes(plain, this.IsCritical(), this.Reset());
                // The checksum goes at the very end of secretData, which is the 2-byte tail
                // UnprotectV3SecretData splits off and compares.
                ERR.o(plain.w(), plain.a(), this.secretData);
                base.BeginBuffering();
            }
            catch (System.Exception ex) {
                throw new PgpException(ex, 123, ERR.xQ(123));
            }
        }

        /// <summary>
        /// Only versions 3 and 4 pass; anything else throws 108 with the version number in the
        /// message.
        /// </summary>
        private void CheckVersion(int version) {
            TextBuffer message;
            bool supported = version == 3 || version == 4;
            if (!supported) {
                message = new TextBuffer();
                message.o("Do not support version ");
                message.B(version);
                message.w(" secret key or secret-subkey packet");
                throw new PgpException(108, message.e());
            }
        }

        /// <summary>
        /// Compares the two primes as BigNumbers built from their stored bytes; tB returning below
        /// zero is taken to mean p is less than q.
        /// </summary>
        private bool IsPrimePBelowQ() {
            BigNumber primeP = new BigNumber(1, this.PrimeP.w());
            BigNumber primeQ = new BigNumber(1, this.PrimeQ.w());
            bool below = primeP.tB(primeQ) < 0;
            return below;
        }

        /// <summary>
        /// Computes from first and second, in that order, and writes the result into result.
        /// ProtectSecretData swaps the arguments when it swaps the primes.
        /// </summary>
        private void ComputeInverse(TextBuffer first, TextBuffer second, TextBuffer result) {
            result.j(ERR.Q(new BigNumber(1, first.w()).Q(new BigNumber(1, second.w()))));
        }

        /// <summary>
        /// Writes the secret part after the public body. The header depends on the usage: 0 gives a
        /// single usage octet; 254 or 255 gives usage, symmetric algorithm and the S2K specifier;
        /// anything else gives only the symmetric algorithm octet, which equals the usage in that
        /// mode. secretData then follows exactly as stored.
        /// </summary>
        protected internal override void WriteBody(TextBuffer output) {
            base.WriteBody(output);
            this.bodyOffset = output.a();
            bool encrypted = this.s2kUsage != 0;
            if (!encrypted) {
                Packet.WriteOctets(output, this.s2kUsage, 1);
            }
            else {
                bool usesS2k = !(this.s2kUsage != 254 && this.s2kUsage != 255);
                if (usesS2k) {
                    Packet.WriteOctets(output, this.s2kUsage, 1);
                    Packet.WriteOctets(output, this.symmetricAlgorithm, 1);
                    Packet.WriteSubpacket(output, this.s2k);
                }
                else {
                    Packet.WriteOctets(output, this.symmetricAlgorithm, 1);
                }
            }
            // Error 113 is thrown only when there is neither secretData nor a key-data parser;
            // with a parser and empty secretData nothing follows the header.
            bool hasData = this.secretData.a() > 0 || this.HasKeyData();
            if (!hasData) {
                throw new PgpException(113, ERR.xQ(113));
            }
            //secret keys
            output.e(this.secretData.w(), this.secretData.a());
        }

        /// <summary>
        /// Mirrors WriteBody's header rules, then copies the remaining bytes into secretData
        /// without decrypting them. The secret-value fields stay as they are until UnlockSecretData
        /// runs.
        /// </summary>
        protected internal override void OnBodyParsed() {
            base.OnBodyParsed();
            this.bodyOffset = base.GetOffset();
            this.s2kUsage = this.ReadLengthOctets(1);

            // For example, usage 0 gives algorithm 0, and usage 3 gives algorithm 3 with no
            // further header octets. Only 254 and 255 read a separate algorithm octet and an S2K
            // specifier.
            if (this.s2kUsage == 0) this.symmetricAlgorithm = 0;
            else if (this.s2kUsage != 254 && this.s2kUsage != 255)this.symmetricAlgorithm = this.s2kUsage;
            else
            {
                this.symmetricAlgorithm = this.ReadLengthOctets(1);
                this.ReadSubpacket(this.s2k);
            }
            this.secretData.D();
            this.CopyBytes(this.secretData, -1);
        }

        private bool HasKeyData() {
            bool present = (this.keyDataParser != null);
            return present;
        }

        /// <summary>
        /// base.ToString() is called but its return value is discarded; this method appends its own
        /// lines to base.Output and returns that buffer's text.
        /// </summary>
        public override string ToString() {
            base.ToString();
            base.Output.w("\r\n\tS2K Usage: ");
            base.Output.B(this.GetBody());
            base.Output.w("\r\n\tSecret-Key Encryption: ");
            bool hasSecret;
            if (this.GetBody() == 0)
            {
                base.Output.w("Unencrypted");
            }
            else if (this.GetBody() == 254 || this.GetBody() == 255)
            {
                base.Output.w("\r\n\t\tSymmetric Alg: ");
                base.Output.w(ERR.Rj(this.GetLength()));
                base.Output.w("\r\n\t\tS2K: ");
                base.Output.w(this.s2k.ToString());
            }
            else
            {
                base.Output.w("\r\n\t\tSymmetric Alg: ");
                base.Output.w(ERR.Rj(this.GetLength()));
            }
            // Values are shown only when IsSubpacket or BeginBuffering is positive, that is, mpiD
            // or mpiX; otherwise only the length of the stored secretData is printed.
            hasSecret = this.IsSubpacket() > 0 ||
                this.BeginBuffering() > 0;
            if (hasSecret) {
                switch (base.IsCritical()) {
                    case AlgorithmRsa:
                    case AlgorithmRsaEncryptOnly:
                    case AlgorithmRsaSignOnly:
                        base.Output.w("\r\n\td: ");
                        ERR.e(this.GetTag(), this.IsSubpacket(), base.Output);
                        base.Output.w("\r\n\tp: ");
                        ERR.e(this.GetPrimeP(), this.GetPrimePLength(), base.Output);
                        base.Output.w("\r\n\tq: ");
                        ERR.e(base.Reset(), this.GetPrimeQLength(), base.Output);
                        base.Output.w("\r\n\tu: ");
                        ERR.e(this.IsCritical(), this.Reset(), base.Output);
                        break;
                    case AlgorithmElGamal:
                    case AlgorithmDsa:
                        base.Output.w("\r\n\tx: ");
                        ERR.e(this.ParseIfPending(), this.BeginBuffering(), base.Output);
                        break;
                    case AlgorithmEcdh:
                    case AlgorithmEcdsa:
                    case AlgorithmEdDsa:
                        base.Output.w("\r\n\tsk: ");
                        ERR.e(this.MarkFilled(), this.ClearState(), base.Output);
                        break;
                    default:
                        base.Output.w("\r\n\tUnsupported public-key algorithm");
                        break;
                }
            }
            else {
                base.Output.w("\r\n\t[Encrypted Data] len: ");
                base.Output.B(this.secretData.a());
            }
            string text = base.Output.e();
            return text;
        }

        /// <summary>
        /// Secret fields are copied only when the source's tag is 5 or 7, which both
        /// SecretKeyPacket and SecretSubkeyPacket set; the cast to SecretKeyPacket depends on that
        /// tag check.
        /// </summary>
        public override void CopyState(PublicKeyPacket source) {
            base.CopyState(source);
            bool sameKind = ((Packet)source).GetTag() == 7 || ((Packet)source).GetTag() == 5;
            if (sameKind) {
                SecretKeyPacket other = (SecretKeyPacket)source;
                this.s2kUsage = other.s2kUsage;
                this.symmetricAlgorithm = other.symmetricAlgorithm;
                this.s2k.CopyFrom(other.s2k);
                this.secretData.gr(other.secretData);
                this.mpiD.gr(other.mpiD);
                this.mpiU.gr(other.mpiU);
                this.mpiX.gr(other.mpiX);
                this.mpiSk.gr(other.mpiSk);
                this.bodyOffset = other.bodyOffset;
                // A new KeyDataParser is created and filled through m from the source's parser, so
                // this packet does not hold a reference to the source's parser object.
                sameKind = other.keyDataParser != null;
                if (sameKind) {
                    this.keyDataParser = new KeyDataParser();
                    this.keyDataParser.m(other.keyDataParser);
                }
                else {
                    this.keyDataParser = null;
                }
            }
        }
    }

    /// <summary>
    /// Differs from SecretKeyPacket only in its tag, 7, which CopyState also accepts as a
    /// secret-key source.
    /// </summary>
    internal sealed class SecretSubkeyPacket : SecretKeyPacket {
        public SecretSubkeyPacket() { this.SetTag(7); }
    }
}
