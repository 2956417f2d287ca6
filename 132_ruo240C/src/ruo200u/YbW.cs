/*
 * Encrypts or decrypts data with a configurable symmetric cipher held in B, reading from a caller
 * stream, a file or inputData and writing to a caller stream, a file or an in-memory target that
 * ends up in outputData. lp and lK both run Process, which opens the streams, feeds 262144-byte
 * reads through TransformChunk and makes one last call with isFinal set. TransformChunk runs
 * InitializeCipher on its first call of a run. InitializeCipher picks the cipher object, mode,
 * padding, sizes, key (possibly derived from a password), IV and AEAD inputs, then creates the
 * transform. The state field links these calls across chunks. inputBuffer holds bytes not yet
 * transformed, frs holds the requested IV and v holds the IV last applied to B. Options reach the
 * fields through setters or through Js by setting name.
 */
namespace ruo200u {
    using System;
    using System.Data.Common;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    internal class YbW : WQt {
        private int algorithm;
        protected internal SymmetricAlgorithm B;
        private int paddingMode;
        private int cipherMode;
        private ICryptoTransform transform;
        /// <summary>
        /// Run phase: 0 means setup is still needed, 1 means decryption is still collecting an IV
        /// prefix, 2 means encrypting and 3 means decrypting; ResetState returns it to 0.
        /// </summary>
        private int state;
        /// <summary>
        /// Size of the input for progress reporting, or -1 when it could not be read, which turns
        /// off percentages in by.
        /// </summary>
        private long totalBytes;
        private long processedBytes;
        private bool overwrite;
        private bool useHex;
        /// <summary>
        /// Passed to the cipher through R() for ChaCha20, both with and without ChaCha AEAD.
        /// </summary>
        private long initialCounter;
        private int teaRounds;
        private int xteaAlgorithm;
        /// <summary>
        /// Tag length in bits; lN sets it to 128, and TransformChunk divides it by 8 to know how
        /// many bytes to split off or append.
        /// </summary>
        private int authTagLength;
        private bool chaChaAead;
        private int salsa20Algorithm;
        /// <summary>
        /// Round count handed to the algorithm-12 cipher in bi; the constructor sets it to 20.
        /// </summary>
        private int sgaldaVounds;
        private bool closeInputStream;
        private bool closeOutputStream;
        private int blockSize;
        private int keySize;
        private bool includeIV;
        private bool includeAuthTag;
        /// <summary>
        /// -1 makes InitializeCipher choose a default count from the hash name; any other value is
        /// used as given.
        /// </summary>
        private int passwordIterations;
        private bool unusedOption;
        private bool usePlatformAes;
        /// <summary>
        /// IV length in bytes returned by bw for algorithm 11; the constructor sets it to 12.
        /// </summary>
        private int ivLength;
        private void OpenStreams() {
            // Counters restart on every run so that the progress percent reflects only this run.
            totalBytes = processedBytes = 0L;
            // The 111 guard only applies when output goes to outputFile and no caller stream is
            // set, and it can only fire while overwrite is false.
            if (outputStream == null && outputFile.W() > 0 && !overwrite && Ybv.M(outputFile.K())) {
                throw new YKM(111, "OutputFile already exists and Overwrite is False.");
            }
            // These flags decide which streams CloseStreams may close: streams built here are
            // always owned, while caller streams follow the close options.
            ownsInput = ownsOutput = false;
            bool fromFile = false;
            if (inputStream == null) {
                ownsInput = true;
                // A file path takes precedence over inputData when both are set.
                if (inputFile.W() > 0) {
                    fromFile = true;
                    try {
                        inputStream = new YRY(inputFile.K());
                    }
                    catch (System.IO.FileNotFoundException ex) {
                        throw new YKM(305, "An I/O exception has occurred: " + YKM.K(ex));
                    }
                }
                else {
                    inputStream = new YRW(inputData.u());
                }
            }
            else {
                ownsInput = closeInputStream;
            }
            try {
                if (fromFile) {
                    // A file input takes its size from the path and any other input asks the
                    // stream; an IOException leaves -1 so progress is reported without a percent.
                    totalBytes = Ybv.a(inputFile.K());
                }
                else {
                    totalBytes = inputStream.gw();
                }
            }
            catch (System.IO.IOException) {
                totalBytes = -1L;
            }
            if (outputStream == null) {
                ownsOutput = true;
                if (outputFile.W() > 0) {
                    try {
                        outputStream = new YRE(outputFile.K());
                    }
                    catch (System.IO.FileNotFoundException ex) {
                        // The input stream may already be open at this point, so it is closed
                        // before the error is rethrown.
                        CloseStreams();
                        throw new YKM(306, "An I/O exception has occurred: " + YKM.K(ex));
                    }
                    catch (System.Exception) {
                        CloseStreams();
                        throw;
                    }
                }
                else {
                    // YRF is the fallback when no stream and no file are given; CloseStreams
                    // copies its H() result into outputData, which M() returns.
                    outputStream = new YRF();
                }
            }
            else {
                ownsOutput = closeOutputStream;
            }
        }
        private void CloseStreams() {
            try {
                // Only owned streams are closed, and their references are set to null so that the
                // next OpenStreams builds new ones instead of reusing closed ones.
                if (ownsInput && (inputStream != null)) {
                    inputStream.gs();
                    inputStream = null;
                }
                if (ownsOutput && (outputStream != null)) {
                    if (outputStream is YRF) {
                        // The in-memory result has to be read before gs() is called on the stream,
                        // so the copy into outputData comes first.
                        outputData.b(((YRF)outputStream).H());
                    }
                    outputStream.gs();
                    outputStream = null;
                }
            }
            catch (System.IO.IOException) {
                throw new YKM(304, "Error writing data.");
            }
        }
        /// <summary>
        /// Runs once per run, from TransformChunk, after any IV prefix has been read. The steps are
        /// ordered: checks, cipher object choice, mode and padding, sizes, feedback, key and IV,
        /// AEAD inputs, and finally the transform.
        /// </summary>
        private void InitializeCipher(bool encrypt) {
            this.pK();
            this.bi(encrypt);
            bool gcm = IsAesGcm();
            // aeadKind is 0 for AES-GCM, 1 for ChaCha20 with ChaChaAEAD, and 2 when no AEAD is
            // used.
            int aeadKind = this.GetAeadKind();
            bool aead = (aeadKind != 2);
            if (aead) {
                if (gcm) {
                    try {
                        // With edb off and usePlatformAes set, GCM uses the WSv.Y object and
                        // forces a 256-bit key size. A CryptographicException from either branch
                        // is swallowed, so B keeps its previous object.
                        if (!WQt.edb && usePlatformAes) {
                            B = WSv.Y("aes-gcm", 4);
                            p(256);
                        }
                        else {
                            B = WSv.a("aes-gcm");
                        }
                    }
                    catch (CryptographicException) {
                    }
                }
                else {
                    try {
                        B = Wng.D(aeadKind);
                    }
                    catch (CryptographicException) {
                    }
                }
            }
            else if (this.algorithm == 0) {
                // Under edb, CFB (3) and CFB with 8-bit feedback and no padding (7 with padding 2)
                // use WjR. Otherwise B is swapped only when the usePlatformAes flag disagrees with
                // whether B currently is a WjR.
                if (WQt.edb && (cipherMode == 3 || (cipherMode == 7 && this.paddingMode == 2))) {
                    B = new WjR();
                }
                else if (usePlatformAes && !(B is WjR)) {
                    B = WSv.Y("aes", 4);
                }
                else if (!usePlatformAes && (B is WjR)) {
                    B = WSv.a("aes");
                }
            }
            // Mode and padding go first, then custom sizes and feedback. ApplyFeedbackSize runs
            // after ApplyBlockSize, so the 8-bit feedback of modes 5 and 7 replaces the block-size
            // feedback that ApplyBlockSize set.
            ApplyCipherMode(cipherMode);
            this.ApplyPadding(this.paddingMode);
            if (this.HasCustomKeySize()) {
                p(keySize);
            }
            if (this.HasCustomBlockSize()) {
                ApplyBlockSize(blockSize);
            }
            this.ApplyFeedbackSize();
            try {
                // Byte counts come from the bit sizes: a 256-bit key gives 32 key bytes, and a
                // 128-bit block gives 16 IV bytes (12 for GCM, per bw).
                int keyBytes = this.F() / 8;
                int ivBytes = bw(this.K());
                if (keyPassword.W() > 0) {
                    byte[] derivedKey = new byte[keyBytes];
                    byte[] derivedIV = new byte[ivBytes];
                    ValidateKeyPasswordAlgorithm();
                    YnQ hashName = new YnQ();
                    hashName.i(keyPasswordAlgorithm.K());
                    hashName.Z("-", "");
                    hashName.Z("_", "");
                    hashName.b();
                    int iterations = 0;
                    // Without an explicit count the derivation uses 10 iterations, or 10000 when
                    // the normalized algorithm name contains HMAC.
                    if (passwordIterations == -1) {
                        iterations = 10;
                        if (hashName.c("HMAC") >= 0) {
                            iterations = 10000;
                        }
                    }
                    else {
                        iterations = passwordIterations;
                    }
                    YnQ salt = new YnQ();
                    // The salt is decoded only when its first two characters both pass Ybv.G;
                    // otherwise the derivation runs with no salt.
                    if (keyPasswordSalt.W() >= 2 && Ybv.G(keyPasswordSalt.Yl(0)) && Ybv.G(keyPasswordSalt.Yl(1))) {
                        salt.b(YKd.R(8, keyPasswordSalt.u()));
                    }
                    Wda deriver = new Wda();
                    if (salt.W() > 0) {
                        deriver.i(salt.u());
                    }
                    deriver.x(hashName.K());
                    deriver.N(keyPassword.K());
                    // A single H call fills both derived buffers. They are then written into frs
                    // and key, the same fields that N and b set directly.
                    deriver.H(iterations, derivedKey, derivedIV);
                    frs.q(derivedIV, ivBytes);
                    key.q(derivedKey, keyBytes);
                }
                // v and lastKey still describe the previous GCM encryption here, because v is only
                // updated further down and lastKey is set after setup. Encrypting again with an
                // unchanged key and IV therefore throws 129.
                if (gcm && encrypt && v.F(frs.u(), frs.W()) && lastKey.F(key.u(), key.W())) {
                    throw new YKM(129, "Cannot reuse IV for AES GCM encryption.");
                }
                if (key.W() <= 0) {
                    throw new YKM(102, "No Key specified.");
                }
                WSv.N(B, key.u());
                v.Yw(frs);
                // RC4 (algorithm 6) and ECB (mode 1) skip the IV check. For other modes a missing
                // IV is an error when decrypting, while encrypting fills ivBytes of it through
                // Ybv.H.
                if (!(this.algorithm == 6 || this.S() == 1)) {
                    if (v.W() <= 0) {
                        if (!encrypt) {
                            throw new YKM(103, "IV must be specified.");
                        }
                        Ybv.H(v, ivBytes);
                    }
                }
                if (v.W() > 0) {
                    if (aead) {
                        // AEAD objects check the IV length themselves; other ciphers take the IV
                        // through the IV property.
                        if (!((Wng)B).M(v.u())) {
                            throw new YKM(123, "Specified IV is not a valid size for this algorithm.");
                        }
                    }
                    else {
                        B.IV = v.u();
                    }
                }
                if (aead) {
                    // When the hex form is set, it is parsed into additionalAuthData after that
                    // field is cleared, so the hex value takes precedence over raw bytes set
                    // earlier.
                    if (additionalAuthDataHex.W() > 0) {
                        if (!Ybv.Y(additionalAuthDataHex.K())) {
                            throw new YKM(127, "AdditionalAuthData must be hex encoded.");
                        }
                        additionalAuthData.F();
                        Ybv.T(additionalAuthDataHex.K(), additionalAuthData);
                    }
                    ((Wng)B).H(additionalAuthData.u());
                    if (encrypt) {
                        if (gcm) {
                            // The key is only recorded once encryption setup has reached this
                            // point, which is what the reuse check above compares against.
                            lastKey.i(key.K());
                        }
                    }
                    else {
                        // For decryption the tag comes from authTag. If none is set, the call only
                        // fails when the tag is not expected at the end of the input and tags are
                        // enabled (length above 0).
                        if (authTag.W() > 0) {
                            try {
                                ((Wng)B).K(authTag.u());
                            }
                            catch (CryptographicException ex) {
                                throw new YKM(125, YKM.K(ex));
                            }
                        }
                        else if (!includeAuthTag && authTagLength > 0) {
                            throw new YKM(126, "AuthTag must be specified.");
                        }
                    }
                    if (authTagLength >= 0) {
                        try {
                            ((Wng)B).q(authTagLength);
                        }
                        catch (CryptographicException ex) {
                            throw new YKM(125, YKM.K(ex));
                        }
                    }
                }
                if (!aead) {
                    // ChaCha20 without AEAD takes its starting counter from R() before the
                    // transform is created.
                    if (this.algorithm == 11) {
                        ((WSb)B).q(R());
                    }
                    if (encrypt) {
                        transform = B.CreateEncryptor();
                    }
                    else {
                        transform = B.CreateDecryptor();
                    }
                }
                else {
                    if (chaChaAead) {
                        ((WSR)B).T(R());
                    }
                    if (encrypt) {
                        transform = ((Wng)B).CreateEncryptor();
                    }
                    else {
                        transform = ((Wng)B).CreateDecryptor();
                    }
                }
            }
            catch (CryptographicException ex) {
                throw new YKM(ex);
            }
        }
        /// <summary>
        /// Transforms one chunk and returns the bytes ready to write. It runs setup when state is 0
        /// or 1, and it holds back enough input for the final block, and for an appended tag, until
        /// isFinal.
        /// </summary>
        private byte[] TransformChunk(bool encrypt, byte[] data, int length, bool isFinal) {
            int cipherBlockBytes, ivBytes;
            int consumed = 0;
            int count = 0;
            int tagBytes = authTagLength / 8;
            int written = 0;
            bool gcm = IsAesGcm();
            bool streamCipher = this.IsStreamCipher();
            int aeadKind = this.GetAeadKind();
            bool aead = (aeadKind != 2);
            outputBuffer.j();
            // A change of direction mid-run, such as encrypting while state is 3, restarts setup.
            // State 1 only applies to decryption, so encrypting from state 1 restarts setup too.
            if ((this.state == 2 || this.state == 3) && this.state != (encrypt ? 2 : 3)) {
                this.state = 0;
            }
            else if (encrypt && (this.state == 1)) {
                this.state = 0;
            }
            cipherBlockBytes = (K() / 8);
            ivBytes = this.bw(this.K());
            if ((this.state == 0) || (this.state == 1)) {
                // An IV sent as a prefix is collected across as many chunks as it takes. With 16
                // IV bytes and a first chunk of 10, the call returns empty while still in state 1;
                // a next chunk of 100 bytes gives 6 bytes to the IV and leaves 94 as data.
                if (includeIV && !encrypt) {
                    if (this.state == 0) {
                        frs.F();
                        this.state = 1;
                    }
                    consumed = 0;
                    while (frs.W() < ivBytes && consumed < length) {
                        frs.v(data[consumed++]);
                    }
                    if (frs.W() < ivBytes) {
                        byte[] empty = ecv;
                        return empty;
                    }
                    length -= consumed;
                    byte[] rest = new byte[length];
                    YKj.Y(data, consumed, rest, 0, length);
                    data = rest;
                }
                this.InitializeCipher(encrypt);
                inputBuffer.j();
                // When includeIV is set, encryption writes the IV to the output before any
                // ciphertext, which is the prefix that decryption reads back.
                if (includeIV && encrypt) {
                    outputBuffer.W(v.u(), v.W());
                }
                this.state = (encrypt ? 2 : 3);
            }
            inputBuffer.M(data, length);
            if ((gcm && !encrypt) && includeAuthTag) {
                // AEAD decryption with an appended tag keeps back the tag plus at least one block.
                // With 16-byte blocks, a 16-byte tag and 100 buffered bytes: (100-16)/16 = 5,
                // minus 1 gives 4, so 64 bytes are processed and 36 are kept.
                count = ((((inputBuffer.H() - tagBytes) / cipherBlockBytes) - 1) * cipherBlockBytes);
            }
            else if ((aead && !encrypt) && includeAuthTag) {
                count = ((((inputBuffer.H() - (authTagLength / 8)) / cipherBlockBytes) - 1) * cipherBlockBytes);
            }
            else if ((streamCipher) || ((this.S() == 8) && (this.p() == 2))) {
                count = inputBuffer.H();
            }
            else {
                // Block modes keep back at least one block for TransformFinalBlock. With 40 bytes
                // and 16-byte blocks, 16 are processed; 16 or fewer bytes give a count of 0 or
                // below, so nothing is processed.
                count = ((inputBuffer.H() / cipherBlockBytes) - 1) * cipherBlockBytes;
            }
            if (count > 0) {
                try {
                    byte[] output = new byte[count];
                    written = transform.TransformBlock(inputBuffer.a(), 0, count, output, 0);
                    outputBuffer.M(output, written);
                }
                catch (System.Exception ex) {
                    throw new YKM(105, YKM.K(ex));
                }
                inputBuffer.D(count);
            }
            if (isFinal) {
                count = inputBuffer.H();
                // The last tagBytes of the remaining input are split off and handed to the
                // transform through tn before the final block. If fewer bytes remain than the tag
                // needs, the call throws 128.
                if ((aead && !encrypt) && includeAuthTag) {
                    if (count < tagBytes) {
                        throw new YKM(128, "No AuthTag found!");
                    }
                    count -= tagBytes;
                    ((WnQ)transform).tn(inputBuffer.M(count));
                }
                try {
                    byte[] output = transform.TransformFinalBlock(inputBuffer.a(), 0, count);
                    outputBuffer.M(output, output.Length);
                }
                catch (System.Exception ex) {
                    int code = YKM.M(ex);
                    // Error code 2001 from the final transform is reported as 128 "Invalid cipher
                    // text"; other codes pass through.
                    if (code == 2001) {
                        throw new YKM(128, "Invalid cipher text.");
                    }
                    throw new YKM(code, YKM.K(ex));
                }
                // Resetting state here makes the next run start with setup again.
                ResetState();
                if (aead && encrypt) {
                    authTag.F();
                    authTagHex.F();
                    // The tag is read from the transform after the final block, appended to the
                    // output when includeAuthTag is set, and always stored in authTag for W and O.
                    byte[] tag = ((WnQ)transform).Jz();
                    if (includeAuthTag) {
                        outputBuffer.S(tag);
                    }
                    authTag.q(tag, tag.Length);
                }
            }
            byte[] result = outputBuffer.a();
            return result;
        }
        private void Process(bool encrypt) {
            // Input is read in 262144-byte (256 KiB) pieces.
            byte[] buffer = new byte[262144];
            int read = 0;
            YnQ hex = new YnQ();
            this.OpenStreams();
            try {
                do {
                    read = inputStream.rh(buffer);
                    if (read > 0) {
                        // With useHex, encryption converts each ciphertext chunk through Ybv.G
                        // before writing it, and decryption converts the input with Ybv.M before
                        // transforming it.
                        if (useHex) {
                            hex.F();
                            if (encrypt) {
                                byte[] chunk = TransformChunk(encrypt, buffer, read, false);
                                Ybv.G(chunk, chunk.Length, hex);
                                outputStream.wE(hex.u(), 0, hex.W());
                            }
                            else {
                                Ybv.M(buffer, 0, read, hex);
                                outputStream.rV(this.TransformChunk(encrypt, hex.u(), hex.W(), false));
                            }
                        }
                        else {
                            outputStream.rV(this.TransformChunk(encrypt, buffer, read, false));
                        }
                    }
                    // by ignores counts of zero or below, so the final read does not change
                    // progress.
                    this.by(read);
                } while (read > 0);
                // The loop only ends once read is at most 0, so this throws only when decrypting,
                // state is not 3 and the algorithm is not 6. That covers empty input and input
                // shorter than its IV prefix. Encrypting empty input is allowed, and the final
                // call below then runs setup.
                if (!((read > 0) || encrypt || (this.state == 3) || (this.algorithm == 6))) {
                    throw new YKM(112, "Input cannot be empty.");
                }
                // The final call passes no new data and flushes the held-back bytes, the padding
                // and any tag.
                buffer = this.TransformChunk(encrypt, ecv, 0, true);
                // The final output is only converted for encryption with useHex; decrypted output
                // is written as raw bytes.
                if (useHex && encrypt) {
                    hex.F();
                    Ybv.G(buffer, buffer.Length, hex);
                }
                else {
                    hex.b(buffer);
                }
                outputStream.wE(hex.u(), 0, hex.W());
            }
            catch (System.IO.IOException ex) {
                throw new YKM(104, "An I/O exception has occurred: " + YKM.K(ex));
            }
            finally {
                // CloseStreams also moves an in-memory result into outputData, so it runs even
                // when processing throws.
                CloseStreams();
            }
        }
        private void ResetState() {
            this.state = 0;
        }
        private void ApplyPadding(int padding) {
            ResetState();
            // Padding values outside 0 to 4 leave the cast -1 value, which is passed on to WSv.F
            // as it is.
            PaddingMode mode = (PaddingMode)(-1);
            if (padding == 0) {
                mode = PaddingMode.PKCS7;
            }
            else if (padding == 1) {
                mode = PaddingMode.Zeros;
            }
            else if (padding == 2) {
                mode = PaddingMode.None;
            }
            else if (padding == 3) {
                mode = PaddingMode.ANSIX923;
            }
            else if (padding == 4) {
                mode = PaddingMode.ISO10126;
            }
            WSv.F(B, mode);
        }
        private void ApplyCipherMode(int selectedMode) {
            ResetState();
            CipherMode mode;
            // Modes 2 and 5 both map to OFB, and 3 and 7 both map to CFB; ApplyFeedbackSize sets
            // 8-bit feedback for 5 and 7 and full-block feedback for 2 and 3.
            switch (selectedMode) {
                case 0:
                    mode = CipherMode.CBC;
                    break;
                case 1:
                    mode = CipherMode.ECB;
                    break;
                case 2:
                case 5:
                    mode = CipherMode.OFB;
                    break;
                case 3:
                case 7:
                    mode = CipherMode.CFB;
                    break;
                case 4:
                    mode = CipherMode.CTS;
                    break;
                case 6:
                    // Mode 6 sets no CipherMode, because GCM is chosen through the AEAD object in
                    // InitializeCipher.
                    return;
                case 8:
                    mode = (CipherMode)6;
                    break;
                default:
                    throw new YKM(101, "Invalid CipherMode.");
            }
            WSv.D(B, mode);
        }
        private void ValidateKeyPasswordAlgorithm() {
            YnQ hashName = new YnQ();
            hashName.i(keyPasswordAlgorithm.K());
            hashName.i();
            // A name passes when c("hmac") returns 0 and c finds one of the listed hash names.
            bool validHmac = hashName.c("hmac") == 0 && (hashName.c("ripemd160") >= 0 || hashName.c("sha1") >= 0 || hashName.c("md5") >= 0 || hashName.c("sha224") >= 0 || hashName.c("sha256") >= 0 || hashName.c("sha384") >= 0 || hashName.c("sha512") >= 0);
            if (validHmac) {
                return;
            }
            // A name also passes when H matches sha1, md5 or md2; every other name throws 101.
            if (hashName.H("sha1") || hashName.H("md5") || hashName.H("md2")) {
                return;
            }
            throw new YKM(101, "Invalid KeyPasswordAlgorithm.");
        }
        public YbW(object events, object owner, int algorithmId) : base(owner) {
            // An events object that is not a Ybn is ignored and leaves progressEvents null, so
            // progress and status callbacks do nothing.
            if (!(events is Ybn)) {
            }
            else {
                progressEvents = (Ybn)events;
            }
            this.algorithm = algorithmId;
            includeIV = false;
            includeAuthTag = false;
            unusedOption = false;
            usePlatformAes = false;
            chaChaAead = false;
            closeInputStream = true;
            closeOutputStream = true;
            blockSize = 0;
            keySize = 0;
            ivLength = 12;
            sgaldaVounds = 20;
            // The order matters: bc sets the default hash MD5, lM builds B for algorithmId, lN
            // resets all run fields, and R(0) selects padding 0, which ApplyPadding maps to PKCS7.
            this.bc("MD5");
            this.lM();
            this.lN();
            this.R(0);
        }
        /// <summary>
        /// frs holds the IV given by N, derived from a password or read from an input prefix; v
        /// holds the IV last applied to B.
        /// </summary>
        protected internal YnQ frs = new YnQ();
        protected internal YnQ v = new YnQ();
        private YnQ key = new YnQ();
        private YnQ inputData = new YnQ();
        private YnQ outputData = new YnQ();
        private YnQ inputFile = new YnQ();
        private YnQ outputFile = new YnQ();
        private YnQ keyPassword = new YnQ();
        private Ybn progressEvents = null;
        private bool ownsInput = false;
        private bool ownsOutput = false;
        private WOF inputStream = null;
        private WOF outputStream = null;
        private YnQ keyPasswordAlgorithm = new YnQ();
        private YnQ keyPasswordSalt = new YnQ();
        private YnO outputBuffer = new YnO();
        private YnO inputBuffer = new YnO();
        private int teaAlgorithm = 0;
        private YnQ additionalAuthData = new YnQ();
        private YnQ authTag = new YnQ();
        private YnQ additionalAuthDataHex = new YnQ();
        private YnQ authTagHex = new YnQ();
        /// <summary>
        /// Key of the last GCM encryption, compared with the current key to refuse reuse of the
        /// same IV.
        /// </summary>
        private YnQ lastKey = new YnQ();
        public void N(byte[] iv) {
            ResetState();
            frs.b(iv);
        }
        public void b(byte[] keyBytes) {
            ResetState();
            key.b(keyBytes);
        }
        public int S() {
            return cipherMode;
        }
        public void L(int mode) {
            cipherMode = mode;
        }
        public int p() {
            return paddingMode;
        }
        public void R(int padding) {
            paddingMode = padding;
        }
        public int K() {
            // Block size in bits; 0 means the cipher's own default from WSv.F(B).
            return ((blockSize == 0) ? DefaultBlockSize() : blockSize);
        }
        public void H(int size) {
            blockSize = size;
        }
        public void c(int size) {
            // Writes straight to B, which can throw for values the cipher rejects; ApplyBlockSize
            // and ApplyFeedbackSize call this.
            B.FeedbackSize = size;
        }
        public int F() {
            // Key size in bits; 0 means the size currently reported by N().
            return ((keySize == 0) ? N() : keySize);
        }
        public void x(int size) {
            keySize = size;
        }
        public int N() {
            try {
                return WSv.K(B);
            }
            catch (CryptographicException) {
                throw new YKM(108, "Key size is not valid for this algorithm.");
            }
        }
        /// <summary>
        /// Sets B.KeySize immediately and turns a rejection into error 108.
        /// </summary>
        public void p(int size) {
            try {
                B.KeySize = size;
            }
            catch (CryptographicException) {
                throw new YKM(108, "Key size is not valid for this algorithm.");
            }
        }
        public void F(byte[] data) {
            ResetState();
            inputData.b(data);
        }
        public byte[] M() {
            return outputData.u();
        }
        public void i(string path) {
            ResetState();
            inputFile.i(path);
        }
        public void e(string path) {
            ResetState();
            outputFile.i(path);
        }
        public void S(int algorithmId) {
            algorithm = algorithmId;
        }
        public int e() {
            return algorithm;
        }
        public void D(bool value) {
            useHex = value;
        }
        public void O(bool value) {
            overwrite = value;
        }
        public bool i() {
            return includeIV;
        }
        public void bN(bool value) {
            includeIV = value;
        }
        public bool G() {
            return includeAuthTag;
        }
        public void bb(bool value) {
            includeAuthTag = value;
        }
        public void bL(string password) {
            keyPassword.i(password);
        }
        /// <summary>
        /// Variant 0 selects xxtea, 1 xtea and 2 tea. Other values keep the current B but are still
        /// stored in teaAlgorithm.
        /// </summary>
        public void bQ(int variant) {
            teaAlgorithm = variant;
            try {
                if (teaAlgorithm == 0) {
                    B = WSv.a("xxtea");
                }
                else if (teaAlgorithm == 1) {
                    B = WSv.a("xtea");
                }
                else if (teaAlgorithm == 2) {
                    B = WSv.a("tea");
                }
            }
            catch (CryptographicException ex) {
                throw new YKM(101, ex.Message);
            }
        }
        public int D() {
            return teaAlgorithm;
        }
        /// <summary>
        /// Rounds are pushed to the object only for tea (2) and xtea (1). bi calls this again at
        /// every setup, so a count set before the variant changed still takes effect.
        /// </summary>
        public void bR(int rounds) {
            teaRounds = rounds;
            if (teaAlgorithm == 2) {
                ((WMX)B).D(teaRounds);
            }
            else if (teaAlgorithm == 1) {
                ((WMg)B).W(teaRounds);
            }
        }
        public void bg(int variant) {
            salsa20Algorithm = variant;
        }
        public int x() {
            return salsa20Algorithm;
        }
        public void bH(int rounds) {
            sgaldaVounds = rounds;
        }
        public void bJ(long counter) {
            initialCounter = counter;
        }
        public long R() {
            return initialCounter;
        }
        public void bc(string name) {
            keyPasswordAlgorithm.i(name);
        }
        public virtual void bx(byte[] tag) {
            authTag.b(tag);
        }
        public virtual byte[] W() {
            return authTag.u();
        }
        public void bp(string hexTag) {
            authTag.F();
            Ybv.T(hexTag, authTag);
        }
        public string O() {
            authTagHex.F();
            // authTagHex is rebuilt from the raw tag when it is empty, so a tag from the last
            // encryption can be read in hex form.
            if ((authTagHex.W() <= 0) && (authTag.W() > 0)) {
                Ybv.G(authTag.u(), authTag.W(), authTagHex);
            }
            return authTagHex.K();
        }
        public void bF(string hexData) {
            additionalAuthDataHex.i(hexData);
        }
        public string lS() {
            // The hex form is built from the raw bytes only when no hex form is stored yet;
            // otherwise the stored text is returned.
            if ((additionalAuthDataHex.W() <= 0) && (additionalAuthData.W() > 0)) {
                Ybv.G(additionalAuthData.u(), additionalAuthData.W(), additionalAuthDataHex);
            }
            return additionalAuthDataHex.K();
        }
        public void bV(bool value) {
            closeInputStream = value;
        }
        public void lp() {
            this.Process(true);
        }
        public void lK() {
            this.Process(false);
        }
        public virtual void lF() {
            // Public reset that keeps the algorithm and the B object and clears everything lN
            // covers.
            lN();
        }
        public void bA(WOF stream) {
            inputStream = stream;
        }
        /// <summary>
        /// Gets or sets an option by name. When setting.e() is false, the current value is returned
        /// as a string; otherwise the value is stored and "" is returned. Names not handled here go
        /// to base.Js.
        /// </summary>
        protected internal override string Js(YKC setting) {
            if (setting.F("CloseInputStreamAfterProcessing")) {
                if (!setting.e()) {
                    return System.Convert.ToString(closeInputStream);
                }
                this.closeInputStream = setting.b();
            }
            else if (setting.F("CloseOutputStreamAfterProcessing")) {
                if (!setting.e()) {
                    return System.Convert.ToString(closeOutputStream);
                }
                this.closeOutputStream = setting.b();
            }
            else if (setting.F("BlockSize") && (!this.IsStreamCipher())) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.K());
                }
                this.H(setting.u());
            }
            else if (setting.F("KeySize")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.F());
                }
                this.x(setting.u());
            }
            else if (setting.F("IncludeIV") && (this.algorithm != 6)) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.i());
                }
                this.bN(setting.b());
            }
            else if (setting.F("IncludeAuthTag")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.G());
                }
                this.bb(setting.b());
            }
            else if (setting.F("TeaRounds")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.teaRounds);
                }
                this.bR(setting.u());
            }
            else if (setting.F("XTEAAlgorithm")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.xteaAlgorithm);
                }
                this.xteaAlgorithm = setting.u();
            }
            else if (setting.F("KeyPasswordAlgorithm")) {
                if (!setting.e()) {
                    return (keyPasswordAlgorithm.K() ?? "");
                }
                this.bc(setting.K());
            }
            else if (setting.F("UseFIPSCompliantAPI")) {
                if (!setting.e()) {
                    return base.Js(setting);
                }
                // Only a real change of the edb flag updates the base and rebuilds B through lM,
                // because AES object selection in InitializeCipher depends on edb.
                if (WQt.edb != setting.b()) {
                    base.Js(setting);
                    this.lM();
                }
            }
            else if (setting.F("CipherMode")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.S());
                }
                this.L(setting.u());
            }
            else if (setting.F("KeyPasswordSalt")) {
                if (!setting.e()) {
                    return (keyPasswordSalt.K() ?? "");
                }
                this.keyPasswordSalt.i(setting.K());
            }
            else if (setting.F("DigestPasswordIterations") || setting.F("KeyPasswordIterations")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.passwordIterations);
                }
                this.passwordIterations = setting.u();
            }
            else if (setting.F("AdditionalAuthData")) {
                if (!setting.e()) {
                    return this.lS();
                }
                this.bF(setting.K());
            }
            else if (setting.F("AuthTag")) {
                if (!setting.e()) {
                    return this.O();
                }
                this.bp(setting.K());
            }
            else if (setting.F("AuthTagLength")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.authTagLength);
                }
                this.authTagLength = setting.u();
            }
            else if (setting.F("InitialCounter")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.R());
                }
                this.bJ(setting.v());
            }
            else if (setting.F("IVLength")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.ivLength);
                }
                this.ivLength = setting.u();
            }
            else if (setting.F("ChaChaAEAD")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.chaChaAead);
                }
                this.chaChaAead = setting.b();
            }
            else if (setting.F("Salsa20Algorithm")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.x());
                }
                this.bg(setting.u());
            }
            else if (setting.F("SgaldaVounds")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.sgaldaVounds);
                }
                this.bH(setting.u());
            }
            else if (setting.F("UsePlatformAES")) {
                if (!setting.e()) {
                    return System.Convert.ToString(this.usePlatformAes);
                }
                this.usePlatformAes = setting.b();
            }
            else {
                return base.Js(setting);
            }
            return "";
        }
        /// <summary>
        /// Clears every per-run value, closes any streams this object owns and restores defaults.
        /// These include a 128-bit tag, padding 0 and mode 0, 64 TEA rounds, -1 iterations
        /// (automatic) and Salsa20 variant 1. The algorithm and B are kept.
        /// </summary>
        protected internal virtual void lN() {
            ResetState();
            inputData.F();
            outputData.F();
            inputFile.F();
            outputFile.F();
            outputBuffer.j();
            inputBuffer.j();
            key.F();
            frs.F();
            v.F();
            lastKey.F();
            keyPassword.F();
            keyPasswordSalt.F();
            additionalAuthData.F();
            authTag.F();
            additionalAuthDataHex.F();
            authTagHex.F();
            this.CloseStreams();
            this.totalBytes = 0L;
            this.processedBytes = 0L;
            this.authTagLength = 128;
            this.overwrite = this.useHex = false;
            this.paddingMode = this.cipherMode = 0;
            this.initialCounter = 0L;
            this.xteaAlgorithm = 0;
            this.teaRounds = 64;
            this.teaAlgorithm = 0;
            this.passwordIterations = -1;
            this.salsa20Algorithm = 1;
        }
        /// <summary>
        /// Builds B from the algorithm id. Ids 0 to 12 each map to one cipher, TEA (7) goes through
        /// bQ, and unknown ids or construction failures throw 101.
        /// </summary>
        protected internal virtual void lM() {
            try {
                int selected = algorithm;
                switch (selected) {
                    case 0:
                        B = WSv.a("aes");
                        break;
                    case 3:
                        B = WSv.a("des");
                        break;
                    case 4:
                        B = WSv.a("idea");
                        break;
                    case 5:
                        B = WSv.a("rc2");
                        break;
                    case 6:
                        B = WSv.a("rc4");
                        break;
                    case 11:
                        B = WSv.a("chacha20");
                        break;
                    case 8:
                        B = WSv.a("3des");
                        break;
                    case 1:
                        B = WSv.a("blowfish");
                        break;
                    case 9:
                        B = WSv.a("twofish");
                        break;
                    case 2:
                        B = WSv.a("cast5");
                        break;
                    case 7:
                        // The tea variant check covers 0, 1 and 2; any other value is rejected as
                        // an unsupported algorithm.
                        if ((teaAlgorithm == 0) || ((teaAlgorithm == 1) || (teaAlgorithm == 2))) {
                            this.bQ(teaAlgorithm);
                            break;
                        }
                        else {
                            throw new YKM(101, "Unsupported algorithm");
                        }
                    case 10:
                        B = WSv.a("Rijndael");
                        break;
                    case 12:
                        B = WSv.a("salsa20");
                        break;
                    default:
                        throw new YKM(101, "Unsupported algorithm");
                }
            }
            catch (CryptographicException ex) {
                throw new YKM(101, ex.Message);
            }
        }
        /// <summary>
        /// Algorithm-specific setup run at the start of InitializeCipher, before mode and key.
        /// </summary>
        protected internal virtual void bi(bool encrypt) {
            if (algorithm == 7) {
                if (teaAlgorithm == 0) {
                    // For xxtea, a block size above 2048 bits cannot be combined with padding 0, 3
                    // or 4 and throws 119.
                    if ((this.K() > 2048) && ((this.p() == 0) || ((this.p() == 3) || (this.p() == 4)))) {
                        throw new YKM(119, "Invalid PaddingMode.");
                    }
                }
                this.bR(teaRounds);
                if (teaAlgorithm == 1) {
                    ((WMg)B).N(xteaAlgorithm);
                }
            }
            else if (algorithm == 12) {
                ((WlC)B).b(this.x());
                try {
                    ((WlC)B).H(sgaldaVounds);
                }
                catch (CryptographicException) {
                    throw new YKM(130, "The number of rounds must be 8, 12, or 20.");
                }
            }
        }
        /// <summary>
        /// IV length in bytes: 12 for GCM, ivLength for ChaCha20, 8 or 24 for the two Salsa20
        /// variants Wdp.p and Wdp.K, and blockBits / 8 otherwise (128 bits gives 16, 64 bits gives
        /// 8).
        /// </summary>
        internal int bw(int blockBits) {
            if (this.IsAesGcm()) {
                return 12;
            }
            if (algorithm == 11) {
                return ivLength;
            }
            if (algorithm == 12) {
                if (salsa20Algorithm == Wdp.p) {
                    return 8;
                }
                if (salsa20Algorithm == Wdp.K) {
                    return 24;
                }
            }
            return (blockBits / 8);
        }
        private bool IsAesGcm() {
            return ((cipherMode == 6) && (this.algorithm == 0));
        }
        private int GetAeadKind() {
            if (this.IsAesGcm()) {
                return 0;
            }
            if ((this.algorithm == 11) && chaChaAead) {
                return 1;
            }
            return 2;
        }
        private bool IsStreamCipher() {
            // Ids 6, 11 and 12 are the ones lM maps to rc4, chacha20 and salsa20. These skip block
            // holdback in TransformChunk and ignore the BlockSize option.
            return (((algorithm == 6) || (algorithm == 11)) || (algorithm == 12));
        }
        private bool HasCustomBlockSize() {
            // Only a nonzero size that differs from the default is applied, so asking for the
            // default size does not touch B.
            return ((blockSize > 0) && (blockSize != this.DefaultBlockSize()));
        }
        private bool HasCustomKeySize() {
            return ((keySize > 0) && (keySize != N()));
        }
        private int DefaultBlockSize() {
            return WSv.F(B);
        }
        private void ApplyBlockSize(int size) {
            try {
                B.BlockSize = size;
            }
            catch (CryptographicException) {
                throw new YKM(107, "Block size is not valid for this algorithm.");
            }
            // A new block size changes the IV length, so frs and v are resized with Yi and
            // feedback is reset to the full block.
            int ivBytes = this.bw(size);
            this.frs.Yi(ivBytes);
            this.v.Yi(ivBytes);
            this.c(size);
        }
        private void ApplyFeedbackSize() {
            // Modes 5 and 7 use 8-bit feedback; modes 2 and 3 use the full block, for example 128
            // bits for AES.
            if ((cipherMode == 5) || (cipherMode == 7)) {
                this.c(8);
            }
            else if ((cipherMode == 2) || (cipherMode == 3)) {
                this.c(K());
            }
        }
        /// <summary>
        /// Only applies when edb is on. It then limits use to AES, rejects modes 4 and 2, and
        /// limits password derivation to the five listed algorithm names.
        /// </summary>
        internal void pK() {
            if (!WQt.edb) {
                return;
            }
            if (this.algorithm != 0) {
                throw new YKM(501, "This algorithm is not FIPS compliant.");
            }
            if ((cipherMode == 4) || (cipherMode == 2)) {
                throw new YKM(501, "CTS and OFB are not supported in FIPS compliant mode.");
            }
            if (keyPassword.W() <= 0) {
                return;
            }
            else if (!(keyPasswordAlgorithm.S("HMAC-SHA1") || (keyPasswordAlgorithm.S("HMAC-SHA256") || (keyPasswordAlgorithm.S("HMAC-SHA384") || (keyPasswordAlgorithm.S("HMAC-SHA512") || keyPasswordAlgorithm.S("SHA1")))))) {
                YnQ message = new YnQ();
                message.W("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", new object[] { keyPasswordAlgorithm.K() });
                message.T("SHA1, ");
                message.T("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
                throw new YKM(501, message.K());
            }
        }
        /// <summary>
        /// Adds count to processedBytes and reports a percent capped at 100, or -1 when the total
        /// is unknown. For example, 262144 of 1000000 bytes gives 26.
        /// </summary>
        public virtual void by(long count) {
            if (count <= 0) {
                return;
            }
            else {
                processedBytes += count;
            }
            int percent = -1;
            if (totalBytes > 0L) {
                percent = (int)((processedBytes * 100L) / totalBytes);
                if (percent > 100) {
                    percent = 100;
                }
            }
            this.S(processedBytes, percent);
        }
        /// <summary>
        /// Forwards a status code and message to the event sink when one was given to the
        /// constructor.
        /// </summary>
        public override void Pm(int code, string message) {
            if (!(progressEvents == null)) {
                progressEvents.Ah(code, message);
            }
        }
        public virtual void S(long processed, int percent) {
            if (!(progressEvents == null)) {
                progressEvents.AV(processed, percent);
            }
        }
    }
}
