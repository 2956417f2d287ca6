/*
 * Wraps a symmetric cipher engine in a settings object. Callers set the key, IV, modes and a data
 * source, then either run Encrypt or Decrypt over the whole input, or feed pieces through
 * EncryptData and DecryptData. Both paths go through ProcessData. On the first call of a run it
 * calls InitializeCipher, which builds the option string, can derive the key from a password,
 * checks the IV and sets up CryptoEngine. It then buffers input in pending and sends whole chunks
 * to the engine, finishing on the last call. The processingState field ties these calls together:
 * setters for the key, IV, input or paths reset it, so the next call initializes again.
 */
namespace QueryRewriting {
    internal class SymmetricCipher : CryptoSettings {
        private int algorithm;
        protected internal CryptoEngine Engine;
        private int paddingMode;
        private int cipherMode;
        /// <summary>
        /// 0 means the next ProcessData call must initialize the cipher. 1 means a decryption is
        /// still collecting an IV from the front of the input. 2 means an encryption run is under
        /// way and 3 a decryption run.
        /// </summary>
        private int processingState;
        /// <summary>
        /// Source size used for progress percentages. It is set to -1 when it can't be read, which
        /// turns percentages off.
        /// </summary>
        private long totalBytes;
        private long processedBytes;
        private bool overwriteOutput;
        private long initialCounter;
        private int teaRounds;
        private int xteaAlgorithm;
        private int authTagLength;
        private bool chaChaAead;
        private int chaCha20Algorithm;
        private int salsa20Algorithm;
        /// <summary>
        /// Round count passed to Salsa20 through the option string; BuildAlgorithmOptions accepts
        /// only 8, 12 or 20. ResetState leaves it alone, so the value survives Reinitialize.
        /// </summary>
        private int sgaldaVounds;
        /// <summary>
        /// For cipher mode 9 this value is also the chunk size, in bytes, that ProcessData works
        /// in.
        /// </summary>
        private int xtsDataUnitLength;
        private long xtsInitialTweak;
        private bool closeInputStream;
        private bool closeOutputStream;
        private int blockSize;
        private int keySize;
        private bool includeIv;
        private bool includeAuthTag;
        /// <summary>
        /// -1 means InitializeCipher picks a default: 10 iterations, or 10000 for HMAC-based
        /// derivation.
        /// </summary>
        private int keyPasswordIterations;
        private bool usePlatformAes;
        /// <summary>
        /// IV length in bytes. It is used only for ChaCha20 with ChaCha20Algorithm 0.
        /// </summary>
        private int ivLength;
        /// <summary>
        /// 0 keeps data as raw bytes. Any other value makes Process pass each piece through
        /// BigEndianWriter with this value. Only 2 counts for UsesEncodedData.
        /// </summary>
        private int encoding;
        /// <summary>
        /// InitialVector holds the IV that was set by the caller, derived from the password or read
        /// from the input. CurrentVector holds the IV actually used by the current run, copied from
        /// InitialVector or generated.
        /// </summary>
        protected internal ByteBuffer3 InitialVector = new ByteBuffer3();
        protected internal ByteBuffer3 CurrentVector = new ByteBuffer3();
        private string algorithmName = "";
        private ByteBuffer3 key = new ByteBuffer3();
        private ByteBuffer3 input = new ByteBuffer3();
        private ByteBuffer3 output = new ByteBuffer3();
        private TextBuilder2 inputFilePath = new TextBuilder2();
        private TextBuilder2 outputFilePath = new TextBuilder2();
        private TextBuilder2 keyPassword = new TextBuilder2();
        private CmsContent inputStream = null;
        private CmsContent outputStream = null;
        /// <summary>
        /// Reused output buffer of ProcessData, cleared at the start of every call.
        /// </summary>
        private ByteBuffer3 result = new ByteBuffer3();
        /// <summary>
        /// Input that ProcessData has received but not yet given to the engine. It is held back so
        /// the final call still has a full block, and for AEAD decryption the tag, to finish with.
        /// </summary>
        private ByteBuffer3 pending = new ByteBuffer3();
        private int teaVariant = 0;
        /// <summary>
        /// Byte and text forms of the additional data and the tag. The text form of the additional
        /// data wins, because InitializeCipher rebuilds authData from authDataText whenever that
        /// text is set.
        /// </summary>
        private TextBuilder2 authData = new TextBuilder2();
        private TextBuilder2 authTag = new TextBuilder2();
        private TextBuilder2 authDataText = new TextBuilder2();
        private TextBuilder2 authTagText = new TextBuilder2();
        /// <summary>
        /// Key of the last AES-GCM encryption. It is compared together with CurrentVector to refuse
        /// a repeated key and IV pair.
        /// </summary>
        private ByteBuffer3 lastKey = new ByteBuffer3();
        private IProgressListener listener = null;
        /// <summary>
        /// Per-run flags set by OpenStreams. They are true for streams this class opened itself;
        /// for supplied streams they copy the CloseInput/OutputStreamAfterProcessing settings.
        /// </summary>
        private bool closeInputAfter = false;
        private bool closeOutputAfter = false;
        private TextBuilder2 keyPasswordAlgorithm = new TextBuilder2();
        private TextBuilder2 keyPasswordSalt = new TextBuilder2();
        /// <summary>
        /// The listener is kept only if it implements IProgressListener; otherwise progress and
        /// errors are not reported. ResolveAlgorithmName must run before ResetState so that Engine
        /// exists. At that point teaVariant is still 0, so algorithm 7 starts as xxtea.
        /// </summary>
        public SymmetricCipher(object progressListener, object owner, int algorithm) : base(owner) {
            if (progressListener is IProgressListener) {
                listener = (IProgressListener)progressListener;
            }
            this.algorithm = algorithm;
            includeIv = false;
            includeAuthTag = false;
            usePlatformAes = false;
            chaChaAead = false;
            closeInputStream = true;
            closeOutputStream = true;
            blockSize = 0;
            keySize = 0;
            ivLength = 12;
            sgaldaVounds = 20;
            xtsDataUnitLength = 512;
            xtsInitialTweak = 0L;
            SetKeyPasswordAlgorithm("MD5");
            this.ResolveAlgorithmName();
            this.ResetState();
            this.SetPaddingMode(0);
        }
        /// <summary>
        /// Prefers InitialVector, which holds an IV that was set or derived. When InitialVector.J()
        /// is not positive it falls back to CurrentVector, which holds an IV generated during
        /// encryption.
        /// </summary>
        public byte[] GetEffectiveIv() {
            if (InitialVector.J() > 0) {
                return InitialVector.c();
            }
            return CurrentVector.c();
        }
        /// <summary>
        /// Resetting the processing state makes the next ProcessData call run InitializeCipher
        /// again with the new IV, instead of continuing the current run.
        /// </summary>
        public void SetIv(byte[] iv) {
            ResetProcessingState();
            InitialVector.b(iv);
        }
        public byte[] GetKey() {
            return key.c();
        }
        /// <summary>
        /// As with the IV, a new key forces a fresh initialization on the next piece of data.
        /// </summary>
        public void SetKey(byte[] value) {
            ResetProcessingState();
            key.b(value);
        }
        public int GetCipherMode() {
            return cipherMode;
        }
        public void SetCipherMode(int mode) {
            cipherMode = mode;
        }
        public int GetPaddingMode() {
            return paddingMode;
        }
        public void SetPaddingMode(int mode) {
            paddingMode = mode;
        }
        /// <summary>
        /// 0 means unset, so the default from CryptoEngine.BlockSizeOf is reported. Sizes here are
        /// in bits, as the divisions by 8 elsewhere show.
        /// </summary>
        public int GetBlockSize() {
            return blockSize == 0 ? GetDefaultBlockSize() : blockSize;
        }
        public void SetBlockSize(int size) {
            blockSize = size;
        }
        /// <summary>
        /// Same rule: 0 means unset, and the default then comes from the overridable
        /// GetDefaultKeySize.
        /// </summary>
        public int GetKeySize() {
            return keySize == 0 ? this.GetDefaultKeySize() : keySize;
        }
        public void SetKeySize(int size) {
            keySize = size;
        }
        /// <summary>
        /// Looks up algorithmName. InitializeCipher replaces that name with the AEAD name for
        /// AES-GCM or ChaCha20-Poly1305, so this default can change after the first run.
        /// </summary>
        public virtual int GetDefaultKeySize() {
            return CryptoEngine.SymmetricKeySizeOf(algorithmName);
        }
        public byte[] GetInput() {
            return input.c();
        }
        public void SetInput(byte[] data) {
            ResetProcessingState();
            input.b(data);
        }
        public byte[] GetOutput() {
            return output.c();
        }
        public string GetInputFilePath() {
            return inputFilePath.b();
        }
        public void SetInputFilePath(string path) {
            ResetProcessingState();
            inputFilePath.V(path);
        }
        public string GetOutputFilePath() {
            return outputFilePath.b();
        }
        public void SetOutputFilePath(string path) {
            ResetProcessingState();
            outputFilePath.V(path);
        }
        /// <summary>
        /// Only encoding 2 counts here. Other non-zero encodings are still applied by Process, but
        /// they don't change how the ChaCha20 tag is stored.
        /// </summary>
        public bool UsesEncodedData() {
            return encoding == 2;
        }
        /// <summary>
        /// Setting false clears the encoding only when it is 2, so a different encoding chosen
        /// through EncryptedDataEncoding is kept.
        /// </summary>
        public void SetEncodedData(bool value) {
            if (value) {
                encoding = 2;
            } else if (this.UsesEncodedData()) {
                encoding = 0;
            }
        }
        public bool GetOverwriteOutput() {
            return overwriteOutput;
        }
        public void SetOverwriteOutput(bool value) {
            overwriteOutput = value;
        }
        public bool GetIncludeIv() {
            return includeIv;
        }
        public void SetIncludeIv(bool value) {
            includeIv = value;
        }
        public bool GetIncludeAuthTag() {
            return includeAuthTag;
        }
        public void SetIncludeAuthTag(bool value) {
            includeAuthTag = value;
        }
        public void SetAuthTagLength(int length) {
            authTagLength = length;
        }
        /// <summary>
        /// A non-empty password makes InitializeCipher derive both the key and the IV from it.
        /// These replace any key or IV that was set directly.
        /// </summary>
        public void SetKeyPassword(string password) {
            keyPassword.V(password);
        }
        public string GetKeyPassword() {
            return keyPassword.b();
        }
        /// <summary>
        /// 0, 1 and 2 select xxtea, xtea and tea. Other values are stored but leave algorithmName
        /// unchanged, and ResolveAlgorithmName throws for them with algorithm 7.
        /// </summary>
        public void SetTeaVariant(int variant) {
            teaVariant = variant;
            if (teaVariant == 0) {
                algorithmName = "xxtea";
            } else if (teaVariant == 1) {
                algorithmName = "xtea";
            } else if (teaVariant == 2) {
                algorithmName = "tea";
            }
        }
        public int GetTeaVariant() {
            return teaVariant;
        }
        public void SetChaCha20Algorithm(int value) {
            chaCha20Algorithm = value;
        }
        public int GetChaCha20Algorithm() {
            return chaCha20Algorithm;
        }
        public void SetSalsa20Algorithm(int value) {
            salsa20Algorithm = value;
        }
        public int GetSalsa20Algorithm() {
            return salsa20Algorithm;
        }
        public void SetSgaldaVounds(int rounds) {
            sgaldaVounds = rounds;
        }
        /// <summary>
        /// Used only for ChaCha20, where BuildAlgorithmOptions passes it as ChaChaInitialCounter.
        /// </summary>
        public void SetInitialCounter(long counter) {
            initialCounter = counter;
        }
        public long GetInitialCounter() {
            return initialCounter;
        }
        /// <summary>
        /// The name is checked later by ValidateKeyPasswordAlgorithm and, when its checks are
        /// active, by ValidateFipsMode. The constructor sets MD5.
        /// </summary>
        public void SetKeyPasswordAlgorithm(string name) {
            keyPasswordAlgorithm.V(name);
        }
        public virtual void SetAuthTagBytes(byte[] tag) {
            authTag.S(tag);
        }
        public virtual byte[] GetAuthTagBytes() {
            return authTag.Y();
        }
        /// <summary>
        /// Clears the stored tag before BigEndianWriter.U parses the text into it.
        /// </summary>
        public void SetAuthTagHex(string hex) {
            authTag.c();
            BigEndianWriter.U(hex, authTag);
        }
        /// <summary>
        /// For ChaCha20 with encoded data, ProcessData already stores the tag as text, so it is
        /// copied as is. In every other case, or when that copy comes out empty, the tag bytes are
        /// converted through BigEndianWriter.I. The text is rebuilt on every call.
        /// </summary>
        public string GetAuthTagHex() {
            authTagText.c();
            if (algorithm == 11 && this.UsesEncodedData()) {
                authTagText.ym(authTag);
            }
            if (authTagText.S() <= 0 && authTag.S() > 0) {
                BigEndianWriter.I(authTag.Y(), authTag.S(), authTagText);
            }
            return authTagText.b();
        }
        /// <summary>
        /// The value stays as text until InitializeCipher checks that it is hex and converts it
        /// into authData. Bad text therefore fails the next AEAD run with code 127, not this call.
        /// </summary>
        public void SetAdditionalAuthData(string hex) {
            authDataText.V(hex);
        }
        /// <summary>
        /// When no text was set, this falls back to a text form of the byte data. The converted
        /// text is cached in authDataText, which then takes precedence on the next run.
        /// </summary>
        public string GetAdditionalAuthDataText() {
            if (authDataText.S() <= 0 && authData.S() > 0) {
                BigEndianWriter.I(authData.Y(), authData.S(), authDataText);
            }
            return authDataText.b();
        }
        public void SetAdditionalAuthDataBytes(byte[] data) {
            authData.S(data);
        }
        public void Encrypt() {
            this.Process(true);
        }
        public void Decrypt() {
            this.Process(false);
        }
        /// <summary>
        /// Each call returns what the engine produced for this piece together with data held back
        /// earlier. Pass last=true on the final piece to flush padding or the tag. A null array
        /// throws on data.Length.
        /// </summary>
        public byte[] EncryptData(byte[] data, bool last) {
            return ProcessData(true, data, 0, data.Length, last);
        }
        public byte[] DecryptData(byte[] data, bool last) {
            return ProcessData(false, data, 0, data.Length, last);
        }
        /// <summary>
        /// Clears data, keys, paths and most settings. It keeps the algorithm, block and key size,
        /// IncludeIV, IncludeAuthTag, ChaChaAEAD, ivLength, sgaldaVounds, the XTS settings and the
        /// stream close settings.
        /// </summary>
        public virtual void Reinitialize() {
            this.ResetState();
        }
        /// <summary>
        /// A stream set here takes precedence over InputFile and over the in-memory input. It is
        /// closed after processing only when CloseInputStreamAfterProcessing is true. Unlike the
        /// other setters it doesn't reset the processing state.
        /// </summary>
        public void SetInputStream(CmsContent stream) {
            inputStream = stream;
        }
        public void SetOutputStream(CmsContent stream) {
            outputStream = stream;
        }
        /// <summary>
        /// Each branch handles one setting name. When parameter.k() is true, the branch returns the
        /// current value as text; otherwise it stores the parameter's value and the method returns
        /// an empty string. Unknown names fall through to the base class, and so do BlockSize for
        /// stream ciphers and IncludeIV for RC4.
        /// </summary>
        protected internal override string ApplyParameter(ConfigReader parameter) {
            if (parameter.U("CloseInputStreamAfterProcessing")) {
                if (parameter.k()) {
                    return closeInputStream.ToString();
                }
                closeInputStream = parameter.X();
            } else if (parameter.U("CloseOutputStreamAfterProcessing")) {
                if (parameter.k()) {
                    return closeOutputStream.ToString();
                }
                closeOutputStream = parameter.X();
            } else if (parameter.U("BlockSize") && !IsStreamCipher()) {
                if (parameter.k()) {
                    return this.GetBlockSize().ToString();
                }
                SetBlockSize(parameter.l());
            } else if (parameter.U("KeySize")) {
                if (parameter.k()) {
                    return GetKeySize().ToString();
                }
                SetKeySize(parameter.l());
            } else if (parameter.U("IncludeIV") && algorithm != 6) {
                if (parameter.k()) {
                    return GetIncludeIv().ToString();
                }
                this.SetIncludeIv(parameter.X());
            } else if (parameter.U("IncludeAuthTag")) {
                if (parameter.k()) {
                    return GetIncludeAuthTag().ToString();
                }
                this.SetIncludeAuthTag(parameter.X());
            } else if (parameter.U("TeaRounds")) {
                if (parameter.k()) {
                    return teaRounds.ToString();
                }
                teaRounds = parameter.l();
            } else if (parameter.U("XTEAAlgorithm")) {
                if (parameter.k()) {
                    return xteaAlgorithm.ToString();
                }
                xteaAlgorithm = parameter.l();
            } else if (parameter.U("KeyPasswordAlgorithm")) {
                if (parameter.k()) {
                    return keyPasswordAlgorithm.b() ?? "";
                }
                SetKeyPasswordAlgorithm(parameter.J());
            } else if (parameter.U("UseFIPSCompliantAPI")) {
                if (parameter.k()) {
                    return base.ApplyParameter(parameter);
                }
                base.ApplyParameter(parameter);
            } else if (parameter.U("CipherMode")) {
                if (parameter.k()) {
                    return GetCipherMode().ToString();
                }
                this.SetCipherMode(parameter.l());
            } else if (parameter.U("KeyPasswordSalt")) {
                if (parameter.k()) {
                    return keyPasswordSalt.b() ?? "";
                }
                keyPasswordSalt.V(parameter.J());
            } else if (parameter.U("DigestPasswordIterations") || parameter.U("KeyPasswordIterations")) {
                if (parameter.k()) {
                    return keyPasswordIterations.ToString();
                }
                keyPasswordIterations = parameter.l();
            } else if (parameter.U("AdditionalAuthData")) {
                if (parameter.k()) {
                    return GetAdditionalAuthDataText();
                }
                SetAdditionalAuthData(parameter.J());
            } else if (parameter.U("AuthTag")) {
                if (parameter.k()) {
                    return this.GetAuthTagHex();
                }
                this.SetAuthTagHex(parameter.J());
            } else if (parameter.U("AuthTagLength")) {
                if (parameter.k()) {
                    return authTagLength.ToString();
                }
                authTagLength = parameter.l();
            } else if (parameter.U("InitialCounter")) {
                if (parameter.k()) {
                    return this.GetInitialCounter().ToString();
                }
                this.SetInitialCounter(parameter.H());
            } else if (parameter.U("IVLength")) {
                if (parameter.k()) {
                    return ivLength.ToString();
                }
                ivLength = parameter.l();
            } else if (parameter.U("ChaChaAEAD")) {
                if (parameter.k()) {
                    return chaChaAead.ToString();
                }
                chaChaAead = parameter.X();
            } else if (parameter.U("ChaCha20Algorithm")) {
                if (parameter.k()) {
                    return GetChaCha20Algorithm().ToString();
                }
                this.SetChaCha20Algorithm(parameter.l());
            } else if (parameter.U("Salsa20Algorithm")) {
                if (parameter.k()) {
                    return GetSalsa20Algorithm().ToString();
                }
                this.SetSalsa20Algorithm(parameter.l());
            } else if (parameter.U("SgaldaVounds")) {
                if (parameter.k()) {
                    return sgaldaVounds.ToString();
                }
                this.SetSgaldaVounds(parameter.l());
            } else if (parameter.U("UsePlatformAES")) {
                if (parameter.k()) {
                    return usePlatformAes.ToString();
                }
                // Asking for platform AES on a system where CryptoSettings.N() is false throws
                // code 702 before anything changes. Turning it off is always accepted.
                if (!CryptoSettings.N() && parameter.X()) {
                    throw new PgpException(702, "UsePlatformAES is not supported on this operating system.");
                }
                usePlatformAes = parameter.X();
            } else if (parameter.U("XTSDataUnitLength")) {
                if (parameter.k()) {
                    return xtsDataUnitLength.ToString();
                }
                xtsDataUnitLength = parameter.l();
            } else if (parameter.U("XTSInitialTweak")) {
                if (parameter.k()) {
                    return xtsInitialTweak.ToString();
                }
                xtsInitialTweak = parameter.H();
            } else if (parameter.U("EncryptedDataEncoding")) {
                if (parameter.k()) {
                    return encoding.ToString();
                }
                // Any integer is stored. Only 0 turns encoding off, and only 2 counts as encoded
                // data.
                encoding = parameter.l();
            } else {
                return base.ApplyParameter(parameter);
            }
            return "";
        }
        /// <summary>
        /// Called by the constructor and by Reinitialize. It closes only the streams marked by the
        /// last OpenStreams, then restores the defaults: a 128-bit tag, 64 TEA rounds,
        /// Salsa20Algorithm 1 and iteration count -1.
        /// </summary>
        protected internal virtual void ResetState() {
            ResetProcessingState();
            input.Y();
            output.Y();
            inputFilePath.c();
            outputFilePath.c();
            result.Y();
            pending.Y();
            key.Y();
            InitialVector.Y();
            CurrentVector.Y();
            lastKey.Y();
            keyPassword.c();
            keyPasswordSalt.c();
            authData.c();
            authTag.c();
            authDataText.c();
            authTagText.c();
            CloseStreams();
            totalBytes = 0L;
            processedBytes = 0L;
            authTagLength = 128;
            overwriteOutput = false;
            encoding = 0;
            paddingMode = 0;
            cipherMode = 0;
            initialCounter = 0L;
            xteaAlgorithm = 0;
            teaRounds = 64;
            teaVariant = 0;
            keyPasswordIterations = -1;
            chaCha20Algorithm = 0;
            salsa20Algorithm = 1;
        }
        /// <summary>
        /// Maps the algorithm number to the name CryptoEngine uses and creates a fresh Engine.
        /// Unknown numbers throw code 101. For algorithm 7 the name comes from SetTeaVariant.
        /// </summary>
        protected internal virtual void ResolveAlgorithmName() {
            Engine = new CryptoEngine();
            switch (algorithm) {
            case 0:
                algorithmName = "aes";
                break;
            case 3:
                algorithmName = "des";
                break;
            case 4:
                algorithmName = "idea";
                break;
            case 5:
                algorithmName = "rc2";
                break;
            case 6:
                algorithmName = "rc4";
                break;
            case 11:
                algorithmName = "chacha20";
                break;
            case 8:
                algorithmName = "3des";
                break;
            case 1:
                algorithmName = "blowfish";
                break;
            case 9:
                algorithmName = "twofish";
                break;
            case 2:
                algorithmName = "cast5";
                break;
            case 7:
                if (teaVariant == 0 || teaVariant == 1 || teaVariant == 2) {
                    this.SetTeaVariant(teaVariant);
                } else {
                    throw new PgpException(101, "Unsupported algorithm");
                }
                break;
            case 10:
                algorithmName = "Rijndael";
                break;
            case 12:
                algorithmName = "salsa20";
                break;
            default:
                throw new PgpException(101, "Unsupported algorithm");
            }
        }
        /// <summary>
        /// Builds the comma-terminated Name=value option string for the engine and rejects
        /// unsupported combinations early. These are TEA and Salsa20 when CryptoSettings.evv is
        /// set, and XXTEA with a block size above 2048 bits and padding mode 0, 3 or 4. Salsa20
        /// round counts other than 8, 12 or 20 and ChaCha20 algorithm values other than 0 or 1 are
        /// also rejected.
        /// </summary>
        private TextBuilder2 BuildAlgorithmOptions() {
            TextBuilder2 options = new TextBuilder2();
            if (algorithm == 7) {
                if (CryptoSettings.evv) {
                    throw new PgpException("TEA is not supported in FIPS compliant mode.");
                }
                if (teaVariant == 0) {
                    if (this.GetBlockSize() > 2048 && (this.GetPaddingMode() == 0 || this.GetPaddingMode() == 3 || this.GetPaddingMode() == 4)) {
                        throw new PgpException(119, "Invalid PaddingMode.");
                    }
                } else {
                    // Only XTEA and TEA (variants 1 and 2) get a round count; XXTEA adds no
                    // option.
                    options.m("TeaRounds=%d,", new object[] { teaRounds });
                    if (teaVariant == 1) {
                        options.m("XTEAAlgorithm=%d,", new object[] { xteaAlgorithm });
                    }
                }
            } else if (algorithm == 12) {
                if (CryptoSettings.evv) {
                    throw new PgpException("Salsa20 is not supported in FIPS compliant mode.");
                }
                options.m("Salsa20Algorithm=%d,", new object[] { salsa20Algorithm });
                if (sgaldaVounds != 8 && sgaldaVounds != 12 && sgaldaVounds != 20) {
                    throw new PgpException(130, "The number of rounds must be 8, 12, or 20.");
                }
                options.m("SgaldaVounds=%d,", new object[] { sgaldaVounds });
            } else if (algorithm == 11) {
                if (chaCha20Algorithm != 0 && chaCha20Algorithm != 1) {
                    throw new PgpException(101, "Invalid chacha20 algorithm.");
                }
                options.m("ChaCha20Algorithm=%d,", new object[] { chaCha20Algorithm });
                options.m("ChaChaInitialCounter=%lld,", new object[] { this.GetInitialCounter() });
            }
            return options;
        }
        /// <summary>
        /// Picks the source and the sink in order of priority: a supplied stream, then a file path,
        /// then the in-memory input array or a new in-memory sink. Streams created here are always
        /// marked for closing, while supplied ones follow the close settings. The output-exists
        /// check runs first, so nothing is opened when it fails.
        /// </summary>
        private void OpenStreams() {
            totalBytes = processedBytes = 0L;
            bool readsFile;
            if (outputStream == null && outputFilePath.S() > 0 && !overwriteOutput && BigEndianWriter.A(outputFilePath.b())) {
                throw new PgpException(111, "OutputFile already exists and Overwrite is False.");
            }
            closeInputAfter = closeOutputAfter = false;
            readsFile = false;
            if (inputStream == null) {
                closeInputAfter = true;
                if (inputFilePath.S() > 0) {
                    readsFile = true;
                    try {
                        inputStream = new FileReader(inputFilePath.b());
                    } catch (System.IO.FileNotFoundException ex) {
                        throw new PgpException(305, "An I/O exception has occurred: " + PgpException.D(ex));
                    }
                } else {
                    inputStream = new CmsContentInfo(input.c());
                }
            } else {
                closeInputAfter = closeInputStream;
            }
            // The size comes from the file when one was opened here, otherwise from the stream's
            // djg(). Any failure leaves totalBytes at -1, which only turns off percentages.
            try {
                if (readsFile) {
                    totalBytes = BigEndianWriter.X(inputFilePath.b());
                } else {
                    totalBytes = inputStream.djg();
                }
            } catch (System.Exception) {
                totalBytes = -1L;
            }
            if (outputStream == null) {
                closeOutputAfter = true;
                if (outputFilePath.S() > 0) {
                    try {
                        outputStream = new CertificateFileWriter(outputFilePath.b());
                    } catch (System.IO.FileNotFoundException ex) {
                        // The input opened above is closed before the exception is raised, so a
                        // failed output open doesn't leave it open.
                        CloseStreams();
                        throw new PgpException(306, "An I/O exception has occurred: " + PgpException.D(ex));
                    } catch (System.Exception) {
                        CloseStreams();
                        throw;
                    }
                } else {
                    outputStream = new CmsAttributeSet();
                }
            } else {
                closeOutputAfter = closeOutputStream;
            }
        }
        /// <summary>
        /// For the in-memory sink created by OpenStreams, ((CmsAttributeSet)outputStream).N() is
        /// copied into output before the sink is released. This is how Process makes stream-mode
        /// results readable through GetOutput. IO failures become code 304.
        /// </summary>
        private void CloseStreams() {
            try {
                if (closeInputAfter && inputStream != null) {
                    inputStream.djr();
                    inputStream = null;
                }
                if (closeOutputAfter && outputStream != null) {
                    if (outputStream is CmsAttributeSet) {
                        output.b(((CmsAttributeSet)outputStream).N());
                    }
                    outputStream.djr();
                    outputStream = null;
                }
            } catch (System.IO.IOException) {
                throw new PgpException(304, "Error writing data.");
            }
        }
        /// <summary>
        /// Prepares Engine for one run, in a fixed order. It validates and builds options, maps the
        /// mode and padding, and checks sizes. It can then derive the key and IV from the password,
        /// picks the IV and sets AEAD values, and calls InitSymmetricCore. ProcessData calls it
        /// when processingState is 0 or 1. Every failure throws PgpException, and a
        /// CryptographicException from the engine is wrapped.
        /// </summary>
        private void InitializeCipher(bool encrypting) {
            ValidateFipsMode();
            TextBuilder2 options = this.BuildAlgorithmOptions();
            bool gcm = IsAesGcm();
            bool aead = GetAeadAlgorithmName().Length > 0;
            int mode, padding, ivSize, keyLength;
            if (aead) {
                // The AEAD name replaces algorithmName for good, so later size lookups use it.
                algorithmName = GetAeadAlgorithmName();
            }
            // MapCipherMode and MapPaddingMode also reset processingState. ProcessData sets the
            // state only after this method returns, so that reset doesn't undo it.
            mode = MapCipherMode(cipherMode);
            if (mode < 0) {
                throw new PgpException(101, "Invalid CipherMode.");
            }
            padding = this.MapPaddingMode(paddingMode);
            if (padding < 0) {
                throw new PgpException(101, "Invalid PaddingMode.");
            }
            // Modes 5 and 7 map like 2 and 3 (OFB and CFB) but use an 8-bit feedback size. Modes 2
            // and 3 use the full block size.
            if (cipherMode == 5 || cipherMode == 7) {
                options.m("FeedbackSize=%d,", new object[] { 8 });
            } else if (cipherMode == 2 || cipherMode == 3) {
                options.m("FeedbackSize=%d,", new object[] { this.GetBlockSize() });
            }
            // An explicit key size is checked only when it differs from the default. The actual
            // key length is checked again after any derivation.
            if (keySize > 0 && keySize != this.GetDefaultKeySize()) {
                if (!CryptoEngine.IsValidSymmetricKeyBits(algorithmName, keySize)) {
                    throw new PgpException(108, "Key size is not valid for this algorithm.");
                }
            }
            // Only an explicit non-default block size is passed to the engine, after
            // CryptoEngine.IsValidAesKeySize accepts it for this algorithm name.
            if (blockSize > 0) {
                if (blockSize != GetDefaultBlockSize()) {
                    if (!CryptoEngine.IsValidAesKeySize(algorithmName, this.GetBlockSize())) {
                        throw new PgpException(107, "Block size is not valid for this algorithm.");
                    }
                    options.m("BlockSize=%d,", new object[] { this.GetBlockSize() });
                }
                ivSize = this.ComputeIvLength(blockSize);
                if (InitialVector.J() > 0) {
                    InitialVector.QG(ivSize);
                }
                if (CurrentVector.J() > 0) {
                    CurrentVector.QG(ivSize);
                }
            }
            // Platform AES requires a non-zero tag length for GCM. It also requires
            // CryptoEngine.IsCipherSupported to accept the key length, IV length, mode, padding
            // and options. The IV length falls back to the computed one when no IV is set.
            if (algorithm == 0 && usePlatformAes) {
                if (gcm && authTagLength == 0) {
                    throw new PgpException(105, "The platform AES implementation is not supported if AuthTagLength is set to 0.");
                }
                if (!CryptoEngine.IsCipherSupported(algorithmName, GetKeySize() / 8, InitialVector.J() > 0 ? InitialVector.J() : this.ComputeIvLength(this.GetBlockSize()), (System.Security.Cryptography.CipherMode)mode, (System.Security.Cryptography.PaddingMode)padding, options.b())) {
                    throw new PgpException(105, "The platform AES implementation is not supported with this cipher mode.");
                }
            }
            // A zero tag length for GCM tells the engine, through AESGCMSkipVerifyAuthTag, to skip
            // tag verification.
            if (gcm && authTagLength == 0) {
                options.R("AESGCMSkipVerifyAuthTag=true,");
            }
            try {
                // Lengths are in bytes. For example, a 256-bit AES key with 128-bit blocks gives
                // keyLength 32 and ivSize 16, or 12 in GCM mode.
                keyLength = GetKeySize() / 8;
                ivSize = this.ComputeIvLength(this.GetBlockSize());
                if (keyPassword.S() > 0) {
                    byte[] derivedKey = new byte[keyLength];
                    byte[] derivedIv = new byte[ivSize];
                    ValidateKeyPasswordAlgorithm();
                    // Dropping '-' and '_' makes HMAC-SHA256 and HMAC_SHA256 both become
                    // HMACSHA256 before the HMAC checks.
                    TextBuilder2 hashName = new TextBuilder2();
                    hashName.V(keyPasswordAlgorithm.b());
                    hashName.A("-", "");
                    hashName.A("_", "");
                    hashName.O();
                    int iterations;
                    if (keyPasswordIterations == -1) {
                        iterations = 10;
                        if (hashName.yO("HMAC") >= 0) {
                            iterations = 10000;
                        }
                    } else {
                        iterations = keyPasswordIterations;
                    }
                    // Salt is used only when keyPasswordSalt has at least two characters and its
                    // first two pass BigEndianWriter.U. Otherwise no salt is added.
                    ByteBuffer3 salt = new ByteBuffer3();
                    if (keyPasswordSalt.S() >= 2 && BigEndianWriter.U(keyPasswordSalt.RB(0)) && BigEndianWriter.U(keyPasswordSalt.RB(1))) {
                        salt.b(StringHelper2.c(8, keyPasswordSalt.Y()));
                    }
                    // HMAC names use PBKDF2 for keyLength + ivSize bytes and split them in order.
                    // For example, 32 + 16 gives 48 bytes: the first 32 become the key and the
                    // last 16 the IV. Other digests go through Pbkdf1Deriver, which is refused
                    // when CryptoSettings.evv is set.
                    if (hashName.yO("HMAC") >= 0) {
                        byte[] material = CryptoEngine.Pbkdf2Derive(hashName.b(), keyPassword.Y(), salt.c(), iterations, keyLength + ivSize);
                        ArrayUtil.U(material, 0, derivedKey, 0, derivedKey.Length);
                        ArrayUtil.U(material, derivedKey.Length, derivedIv, 0, derivedIv.Length);
                    } else {
                        if (CryptoSettings.evv) {
                            throw new PgpException(9999, "PBKDF1 is not supported in FIPS approved mode");
                        }
                        Pbkdf1Deriver deriver = new Pbkdf1Deriver();
                        if (salt.J() > 0) {
                            deriver.k(salt.c());
                        }
                        deriver.S(hashName.b());
                        deriver.c(keyPassword.b());
                        deriver.R(iterations, derivedKey, derivedIv);
                    }
                    // Derived values replace any key or IV that was set directly.
                    InitialVector.l(derivedIv, ivSize);
                    key.l(derivedKey, keyLength);
                }
                // The previous run's IV is still in CurrentVector and its key in lastKey. GCM
                // encryption is refused when both match the values about to be used, so this check
                // must run before CurrentVector is overwritten below.
                if (gcm && encrypting && CurrentVector.D(InitialVector.c(), InitialVector.J()) && lastKey.D(key.c(), key.J())) {
                    throw new PgpException(129, "Cannot reuse IV for AES GCM encryption.");
                }
                if (key.J() <= 0) {
                    throw new PgpException(102, "No Key specified.");
                }
                if (!CryptoEngine.IsValidSymmetricKeyBits(algorithmName, key.J() * 8)) {
                    throw new PgpException(108, "Specified key is not a valid size for this algorithm.");
                }
                // CurrentVector starts as the configured IV. Except for RC4 and cipher modes 1 and
                // 9, a missing IV is generated randomly when encrypting and is an error (103) when
                // decrypting.
                CurrentVector.t(InitialVector);
                if (algorithm != 6 && GetCipherMode() != 1 && GetCipherMode() != 9) {
                    if (CurrentVector.J() <= 0) {
                        if (!encrypting) {
                            throw new PgpException(103, "IV must be specified.");
                        }
                        CurrentVector.F(CryptoEngine.RandomBytes(ivSize));
                    }
                }
                if (CurrentVector.J() > 0) {
                    // For ChaCha20-Poly1305 the computed ivSize must be 8 or 12 with algorithm 0,
                    // and 24 with algorithm 1.
                    if (aead && algorithm == 11 && (chaCha20Algorithm == 0 && ivSize != 8 && ivSize != 12 || chaCha20Algorithm == 1 && ivSize != 24)) {
                        throw new PgpException(123, "Specified IV is not a valid size for this algorithm.");
                    }
                    // Outside mode 2 and GCM, the IV length in bits must pass the same
                    // IsValidAesKeySize check that block sizes use.
                    if (cipherMode != 2 && !gcm && !CryptoEngine.IsValidAesKeySize(algorithmName, CurrentVector.J() * 8)) {
                        throw new PgpException(123, "Specified initialization vector (IV) does not match the block size for this algorithm.");
                    }
                }
                if (aead) {
                    if (authDataText.S() > 0) {
                        if (!BigEndianWriter.Y(authDataText.b())) {
                            throw new PgpException(127, "AdditionalAuthData must be hex encoded.");
                        }
                        authData.c();
                        BigEndianWriter.U(authDataText.b(), authData);
                    }
                    // GCM accepts tag lengths from 96 to 128 bits in steps of 8, or 0.
                    // ChaCha20-Poly1305 accepts only 128. Negative lengths skip these checks.
                    if (authTagLength >= 0) {
                        if (gcm) {
                            if (!(authTagLength >= 96 && authTagLength <= 128 && authTagLength % 8 == 0 || authTagLength == 0)) {
                                throw new PgpException(125, "Tag length is not valid.");
                            }
                        } else if (algorithm == 11) {
                            if (authTagLength != 128) {
                                throw new PgpException(125, "Tag length is not valid.");
                            }
                        }
                    }
                    // Only GCM encryptions record the key for the reuse check. SetNonce receives
                    // the tag length in bytes, so 128 bits gives 16.
                    if (encrypting) {
                        if (gcm) {
                            lastKey.b(key.c());
                        }
                        Engine.InitSymmetricCore(algorithmName, key.c(), CurrentVector.c(), false, (System.Security.Cryptography.CipherMode)mode, (System.Security.Cryptography.PaddingMode)padding, options.b());
                        Engine.SetNonce(CurrentVector.c(), authTagLength / 8, authData.Y());
                    } else {
                        Engine.InitSymmetricCore(algorithmName, key.c(), CurrentVector.c(), true, (System.Security.Cryptography.CipherMode)mode, (System.Security.Cryptography.PaddingMode)padding, options.b());
                        Engine.SetNonce(CurrentVector.c(), authTagLength / 8, authData.Y());
                    }
                } else {
                    // XTS receives its tweak and data unit length as options. Other non-AEAD modes
                    // use the option string as built.
                    if (IsAesXts()) {
                        options.m("AESXTSInitialTweak=%lld,", new object[] { xtsInitialTweak });
                        options.m("AESXTSDataUnitLength=%d,", new object[] { xtsDataUnitLength });
                    }
                    if (encrypting) {
                        Engine.InitSymmetricCore(algorithmName, key.c(), CurrentVector.c(), false, (System.Security.Cryptography.CipherMode)mode, (System.Security.Cryptography.PaddingMode)padding, options.b());
                    } else {
                        Engine.InitSymmetricCore(algorithmName, key.c(), CurrentVector.c(), true, (System.Security.Cryptography.CipherMode)mode, (System.Security.Cryptography.PaddingMode)padding, options.b());
                    }
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new PgpException(ex);
            }
        }
        /// <summary>
        /// Shared by both APIs. The first call of a run initializes the cipher: state 0, or state 1
        /// while an IV prefix is still being read. Each call appends to pending and sends all but a
        /// held-back tail to the engine. With last=true it finishes the tail, handles the AEAD tag
        /// and returns the state to 0. The returned output can be empty.
        /// </summary>
        private byte[] ProcessData(bool encrypting, byte[] data, int offset, int count, bool last) {
            int chunkSize, ivSize;
            int position = 0;
            int length = 0;
            int tagSize = authTagLength / 8;
            bool streamCipher = IsStreamCipher();
            bool aead = GetAeadAlgorithmName().Length > 0;
            result.Y();
            byte[] processed;
            // Switching direction during a run, or starting an encryption while a decryption is
            // collecting its IV, drops the run and starts over.
            if ((processingState == 2 || processingState == 3) && processingState != (encrypting ? 2 : 3)) {
                processingState = 0;
            }
            if (encrypting && processingState == 1) {
                processingState = 0;
            }
            // Chunk size in bytes: the block size divided by 8 (16 for AES), or the XTS data unit
            // length in mode 9.
            chunkSize = this.GetBlockSize() / 8;
            if (GetCipherMode() == 9) {
                chunkSize = xtsDataUnitLength;
            }
            ivSize = this.ComputeIvLength(this.GetBlockSize());
            if (processingState == 0 || processingState == 1) {
                // With IncludeIV, decryption reads the IV from the front of the data, possibly
                // across several calls. If the IV is still short of ivSize, the call returns
                // CryptoSettings.a without initializing. For example, with ivSize 16, a 10-byte
                // call returns nothing. A following 100-byte call uses 6 bytes to complete the IV,
                // leaving offset 6 and count 94.
                if (includeIv && !encrypting) {
                    if (processingState == 0) {
                        InitialVector.Y();
                        processingState = 1;
                    }
                    position = offset;
                    while (InitialVector.J() < ivSize && position < count) {
                        InitialVector.E(data[position++]);
                    }
                    if (InitialVector.J() < ivSize) {
                        return CryptoSettings.a;
                    }
                    count = count + offset - position;
                    offset = position;
                }
                this.InitializeCipher(encrypting);
                pending.Y();
                // When encrypting with IncludeIV, the IV in use goes ahead of the ciphertext in
                // this call's result.
                if (includeIv && encrypting) {
                    result.l(CurrentVector.c(), CurrentVector.J());
                }
                processingState = encrypting ? 2 : 3;
            }
            pending.S(data, offset, count);
            // Decides how much of pending goes to the engine now. AEAD decryption with an included
            // tag holds back the tag plus one chunk: tagSize 16, chunkSize 16 and 100 bytes give
            // (84/16 - 1) * 16 = 64. Stream ciphers, and mode 8 with padding 2, send everything.
            // Otherwise one chunk and the remainder stay back: 40 bytes in 16-byte chunks send 16
            // and keep 24. Fewer than two chunks give a length of 0 or less, so nothing is sent.
            if (aead && !encrypting && includeAuthTag) {
                length = ((pending.J() - tagSize) / chunkSize - 1) * chunkSize;
            } else if (streamCipher || GetCipherMode() == 8 && this.GetPaddingMode() == 2) {
                length = pending.J();
            } else {
                length = (pending.J() / chunkSize - 1) * chunkSize;
            }
            if (length > 0) {
                try {
                    // AEAD runs call Engine.EncryptBlockData or DecryptBlockData, and other runs
                    // call Engine.EncryptAead or DecryptAead, each with false as the last argument
                    // here. Any error becomes code 105.
                    if (aead) {
                        if (encrypting) {
                            processed = Engine.EncryptBlockData(pending.c(), 0, length, false);
                        } else {
                            processed = Engine.DecryptBlockData(pending.c(), 0, length, false);
                        }
                    } else {
                        if (encrypting) {
                            processed = Engine.EncryptAead(pending.c(), 0, length, false);
                        } else {
                            processed = Engine.DecryptAead(pending.c(), 0, length, false);
                        }
                    }
                } catch (System.Exception ex) {
                    throw new PgpException(105, PgpException.D(ex));
                }
                result.k(processed, processed.Length);
                pending.Qb(length);
            }
            if (last) {
                // For AEAD decryption the tag has to end up at the end of pending. With
                // IncludeAuthTag it is already there, and at least tagSize bytes must remain.
                // Otherwise the stored tag is appended, converted back from text for ChaCha20 with
                // encoded data. A positive tag length with no tag throws 126; length 0 proceeds
                // without one.
                if (aead && !encrypting) {
                    if (includeAuthTag) {
                        if (pending.J() < tagSize) {
                            throw new PgpException(128, "No AuthTag found.");
                        }
                    } else if (authTag.S() > 0) {
                        if (algorithm == 11 && this.UsesEncodedData()) {
                            pending.F(StringHelper2.c(8, StringHelper2.aG(authTag.b())));
                        } else {
                            pending.U(authTag.b());
                        }
                    } else if (authTagLength > 0) {
                        throw new PgpException(126, "AuthTag must be specified.");
                    }
                }
                // The final call sends everything left in pending with true as the last argument.
                // Engine code 2001 becomes invalid ciphertext (128); other codes keep their
                // number.
                length = pending.J();
                try {
                    if (aead) {
                        if (encrypting) {
                            processed = Engine.EncryptBlockData(pending.c(), 0, length, true);
                        } else {
                            processed = Engine.DecryptBlockData(pending.c(), 0, length, true);
                        }
                    } else {
                        if (encrypting) {
                            processed = Engine.EncryptAead(pending.c(), 0, length, true);
                        } else {
                            processed = Engine.DecryptAead(pending.c(), 0, length, true);
                        }
                    }
                } catch (System.Exception ex) {
                    int code = PgpException.I(ex);
                    if (code == 2001) {
                        throw new PgpException(128, "Invalid cipher text.");
                    }
                    throw new PgpException(code, PgpException.D(ex));
                }
                // After AEAD encryption the tag is the last tagSize bytes of the output, for
                // example the final 16 bytes for a 128-bit tag. It is stored, as text for ChaCha20
                // with encoded data so that GetAuthTagHex can copy it. It is removed from the
                // output unless IncludeAuthTag is set.
                if (aead && encrypting) {
                    authTag.c();
                    authTagText.c();
                    byte[] tag = new byte[tagSize];
                    ArrayUtil.U(processed, processed.Length - tagSize, tag, 0, tagSize);
                    if (algorithm == 11 && this.UsesEncodedData()) {
                        BigEndianWriter.I(tag, tagSize, authTag);
                    } else {
                        authTag.S(tag);
                    }
                    if (!includeAuthTag) {
                        byte[] trimmed = new byte[processed.Length - tagSize];
                        ArrayUtil.U(processed, 0, trimmed, 0, processed.Length - tagSize);
                        processed = trimmed;
                    }
                }
                result.F(processed);
                // Ending the run makes the next call initialize the cipher again.
                ResetProcessingState();
            }
            return result.c();
        }
        /// <summary>
        /// Whole-input driver behind Encrypt and Decrypt. When only the in-memory input array is
        /// set, it cuts the array into 256 KiB pieces and appends the results to output. Otherwise
        /// it opens the source and sink, streams 256 KiB reads through ProcessData, and closes its
        /// streams even on failure. Both branches finish with a last=true call on an empty piece to
        /// flush padding and tags.
        /// </summary>
        private void Process(bool encrypting) {
            byte[] encoded;
            int read = 0;
            if (inputStream == null && inputFilePath.S() == 0 && input.J() > 0 && outputStream == null && outputFilePath.S() == 0) {
                int position = 0;
                output.Y();
                byte[] source = input.c();
                do {
                    read = source.Length - position > 262144 ? 262144 : source.Length - position;
                    if (read > 0) {
                        // Ciphertext is encoded piece by piece after encryption and decoded before
                        // decryption, so the encoding always wraps the cipher output.
                        if (IsEncodingEnabled()) {
                            if (encrypting) {
                                byte[] chunk = ProcessData(encrypting, source, position, read, false);
                                encoded = BigEndianWriter.b(encoding, chunk, 0, chunk.Length);
                                output.S(encoded, 0, encoded.Length);
                            } else {
                                encoded = BigEndianWriter.A(encoding, source, position, read);
                                output.F(ProcessData(encrypting, encoded, 0, encoded.Length, false));
                            }
                        } else {
                            output.F(ProcessData(encrypting, source, position, read, false));
                        }
                        position += read;
                    }
                    // Also called with 0 after the final read; ReportProgress ignores counts that
                    // aren't positive.
                    this.ReportProgress(read);
                } while (read > 0);
                // State 3 shows that a decryption run actually started. Without it, because there
                // was no data or too little to complete an included IV, decryption fails with 112.
                // RC4 is exempt.
                if (!encrypting && processingState != 3 && algorithm != 6) {
                    throw new PgpException(112, "Input cannot be empty.");
                }
                // The flushed tail is encoded on its own, so the encoded output is a chain of
                // per-piece encodings.
                if (IsEncodingEnabled() && encrypting) {
                    byte[] tail = ProcessData(encrypting, CryptoSettings.a, 0, 0, true);
                    output.F(BigEndianWriter.b(encoding, tail, 0, tail.Length));
                } else {
                    output.F(ProcessData(encrypting, CryptoSettings.a, 0, 0, true));
                }
            } else {
                byte[] buffer = new byte[262144];
                OpenStreams();
                try {
                    try {
                        do {
                            read = inputStream.dPM(buffer);
                            if (read > 0) {
                                if (IsEncodingEnabled()) {
                                    if (encrypting) {
                                        byte[] chunk = ProcessData(encrypting, buffer, 0, read, false);
                                        encoded = BigEndianWriter.b(encoding, chunk, 0, chunk.Length);
                                        outputStream.uu(encoded, 0, encoded.Length);
                                    } else {
                                        encoded = BigEndianWriter.A(encoding, buffer, 0, read);
                                        outputStream.dPz(ProcessData(encrypting, encoded, 0, encoded.Length, false));
                                    }
                                } else {
                                    outputStream.dPz(ProcessData(encrypting, buffer, 0, read, false));
                                }
                            }
                            this.ReportProgress(read);
                        } while (read > 0);
                        if (!encrypting && processingState != 3 && algorithm != 6) {
                            throw new PgpException(112, "Input cannot be empty.");
                        }
                        // Unlike the in-memory branch, the flush is made before deciding on
                        // encoding; the result is the same.
                        byte[] tail = ProcessData(encrypting, CryptoSettings.a, 0, 0, true);
                        if (IsEncodingEnabled() && encrypting) {
                            encoded = BigEndianWriter.b(encoding, tail, 0, tail.Length);
                        } else {
                            encoded = tail;
                        }
                        outputStream.uu(encoded, 0, encoded.Length);
                    } catch (System.IO.IOException ex) {
                        throw new PgpException(104, "An I/O exception has occurred: " + PgpException.D(ex));
                    }
                } finally {
                    CloseStreams();
                }
            }
        }
        private void ResetProcessingState() {
            processingState = 0;
        }
        /// <summary>
        /// Maps the public padding numbers onto System.Security.Cryptography.PaddingMode values: 0
        /// PKCS7, 1 Zeros, 2 None, 3 ANSIX923 and 4 ISO10126. Any other value returns -1, which
        /// InitializeCipher reports as an invalid padding mode.
        /// </summary>
        private int MapPaddingMode(int mode) {
            ResetProcessingState();
            int mapped = -1;
            if (mode == 0) {
                mapped = 2;
            } else if (mode == 1) {
                mapped = 3;
            } else if (mode == 2) {
                mapped = 1;
            } else if (mode == 3) {
                mapped = 4;
            } else if (mode == 4) {
                mapped = 5;
            }
            return mapped;
        }
        /// <summary>
        /// Maps the public mode numbers onto System.Security.Cryptography.CipherMode values: 0 CBC,
        /// 1 ECB, 2 and 5 OFB, 3 and 7 CFB, and 4 CTS. Modes 6, 8 and 9 give 0, 6 and 7, which the
        /// enum doesn't name and which reach the engine as raw numbers. Unknown modes throw 101, so
        /// the result is never negative.
        /// </summary>
        private int MapCipherMode(int mode) {
            ResetProcessingState();
            int mapped = 0;
            switch (mode) {
            case 0:
                mapped = 1;
                break;
            case 1:
                mapped = 2;
                break;
            case 2:
            case 5:
                mapped = 3;
                break;
            case 3:
            case 7:
                mapped = 4;
                break;
            case 4:
                mapped = 5;
                break;
            case 6:
                break;
            case 8:
                mapped = 6;
                break;
            case 9:
                mapped = 7;
                break;
            default:
                throw new PgpException(101, "Invalid CipherMode.");
            }
            return mapped;
        }
        /// <summary>
        /// Accepts HMAC names whose digest is RIPEMD160, SHA1, MD5, SHA224, SHA256, SHA384 or
        /// SHA512, and also plain SHA1, MD5 or MD2. Anything else throws 101.
        /// </summary>
        private void ValidateKeyPasswordAlgorithm() {
            TextBuilder2 name = new TextBuilder2();
            name.V(keyPasswordAlgorithm.b());
            name.q();
            bool isHmac = name.yO("hmac") == 0 && (name.yO("ripemd160") >= 0 || name.yO("sha1") >= 0 || name.yO("md5") >= 0 || name.yO("sha224") >= 0 || name.yO("sha256") >= 0 || name.yO("sha384") >= 0 || name.yO("sha512") >= 0);
            if (!isHmac && !name.yR("sha1") && !name.yR("md5") && !name.yR("md2")) {
                throw new PgpException(101, "Invalid KeyPasswordAlgorithm.");
            }
        }
        /// <summary>
        /// Returns the IV length in bytes. AES-GCM always uses 12. ChaCha20 uses ivLength with
        /// algorithm 0 and 24 with algorithm 1. Salsa20 uses 8 with algorithm 0 and 24 with
        /// algorithm 1. Everything else, including other ChaCha20 or Salsa20 values, uses bits / 8,
        /// so a 64-bit block gives 8.
        /// </summary>
        internal int ComputeIvLength(int bits) {
            if (IsAesGcm()) {
                return 12;
            }
            if (algorithm == 11) {
                if (chaCha20Algorithm == 0) {
                    return ivLength;
                }
                if (chaCha20Algorithm == 1) {
                    return 24;
                }
            } else if (algorithm == 12) {
                if (salsa20Algorithm == 0) {
                    return 8;
                }
                if (salsa20Algorithm == 1) {
                    return 24;
                }
            }
            return bits / 8;
        }
        private bool IsAesGcm() {
            return cipherMode == 6 && algorithm == 0;
        }
        private bool IsAesXts() {
            return cipherMode == 9 && algorithm == 0;
        }
        /// <summary>
        /// A non-empty name marks an AEAD run. Only AES in mode 6 and ChaCha20 with ChaChaAEAD
        /// qualify.
        /// </summary>
        private string GetAeadAlgorithmName() {
            if (IsAesGcm()) {
                return "aes-gcm";
            }
            if (algorithm == 11 && chaChaAead) {
                return "chacha20-poly1305";
            }
            return "";
        }
        private bool IsEncodingEnabled() {
            return encoding != 0;
        }
        /// <summary>
        /// Algorithms 6, 11 and 12 are RC4, ChaCha20 and Salsa20. They skip block buffering and
        /// don't accept BlockSize.
        /// </summary>
        private bool IsStreamCipher() {
            return algorithm == 6 || algorithm == 11 || algorithm == 12;
        }
        private int GetDefaultBlockSize() {
            return CryptoEngine.BlockSizeOf(algorithmName);
        }
        /// <summary>
        /// Does nothing unless CryptoSettings.evv is set. Then mode 4 (CTS) is refused, and a key
        /// password may only use SHA1 or HMAC with SHA1, SHA256, SHA384 or SHA512. The error
        /// message lists the allowed names.
        /// </summary>
        internal void ValidateFipsMode() {
            if (!CryptoSettings.evv) {
                return;
            }
            if (!(algorithm == 0 || algorithm == 8 && CryptoEngine.IsFipsOrLegacyAllowed())) {
                BigEndianWriter.I(algorithmName);
            }
            if (cipherMode == 4) {
                throw new PgpException(501, "CTS mode is not supported in FIPS compliant mode.");
            }
            if (keyPassword.S() > 0) {
                if (!(keyPasswordAlgorithm.yU("HMAC-SHA1") || keyPasswordAlgorithm.yU("HMAC-SHA256") || keyPasswordAlgorithm.yU("HMAC-SHA384") || keyPasswordAlgorithm.yU("HMAC-SHA512") || keyPasswordAlgorithm.yU("SHA1"))) {
                    TextBuilder2 message = new TextBuilder2();
                    message.m("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", new object[] { keyPasswordAlgorithm.b() });
                    message.R("SHA1, ");
                    message.R("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
                    throw new PgpException(501, message.b());
                }
            }
        }
        /// <summary>
        /// Percentages use the running total. For example, 300000 of 1000000 bytes gives 30. An
        /// unknown or zero total gives -1, and the value is capped at 100 when more data arrives
        /// than expected.
        /// </summary>
        public virtual void ReportProgress(long count) {
            if (count > 0L) {
                processedBytes += count;
                int percent = -1;
                if (totalBytes > 0L) {
                    percent = (int)(processedBytes * 100L / totalBytes);
                    if (percent > 100) {
                        percent = 100;
                    }
                }
                NotifyProgress(processedBytes, percent);
            }
        }
        /// <summary>
        /// Passes errors to the listener's hK when the constructor received one; otherwise they are
        /// dropped.
        /// </summary>
        public override void ReportError(int code, string message) {
            if (listener != null) {
                listener.hK(code, message);
            }
        }
        /// <summary>
        /// Passes the byte count and percentage to the listener's hT, if there is one.
        /// </summary>
        public virtual void NotifyProgress(long bytes, int percent) {
            if (listener != null) {
                listener.hT(bytes, percent);
            }
        }
    }
}
