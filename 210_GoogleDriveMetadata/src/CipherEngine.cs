/*
 * Encrypts and decrypts data with a SymmetricAlgorithm that InitializeAlgorithm picks by
 * algorithmId, covering block, stream and AEAD ciphers, over byte arrays or file and stream
 * sources. Callers set a key, an IV or a key password plus options through the setters or Config,
 * then call EncryptFile/DecryptFile or EncryptBuffer/DecryptBuffer. Both routes run through
 * Process, which calls PrepareCipher on the first call to build the ICryptoTransform and holds
 * back trailing data until the final call. The state field ties calls together: setters that
 * change key, IV or input reset it, so the next Process prepares the cipher again. File runs open
 * sources with OpenStreams and always finish in CloseStreams, which also publishes in-memory
 * output to GetResultBytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace GoogleDrive.Metadata {
  internal class CipherEngine : CipherBase {
    /// <summary>
    /// These values are cast straight to CipherMode and handed to AlgorithmFactory.ApplyMode by
    /// ApplyCipherMode for modes 8 and 9. They are not named members of the enum.
    /// </summary>
    private const CipherMode CounterCipherMode = (CipherMode)6;
    private const CipherMode XtsCipherMode = (CipherMode)7;

    /// <summary>
    /// Selects the cipher that InitializeAlgorithm creates, and drives many special cases
    /// elsewhere. 0 is the only id allowed when the FIPS API is used, 6 needs no IV, and 11 and 12
    /// are treated as stream ciphers.
    /// </summary>
    private int algorithmId;
    /// <summary>
    /// Replaced often. InitializeAlgorithm and SetCipherVariant assign it, PrepareCipher may swap
    /// in an AEAD or provider instance, and several setters cast it to a concrete cipher type.
    /// </summary>
    protected internal SymmetricAlgorithm symmetricCipher;
    private int paddingMode;
    private int cipherMode;
    /// <summary>
    /// Holds the IV as the caller set it, as derived from the key password, or as collected from
    /// the start of the input when decrypting with includeIV.
    /// </summary>
    protected internal DataBuffer ivBuffer = new DataBuffer();
    private long totalBytes;
    private long processedBytes;
    /// <summary>
    /// Holds the IV that PrepareCipher actually applied, copied from ivBuffer or written when none
    /// was given. The next GCM encryption compares against it to refuse reuse of the same IV with
    /// the same key.
    /// </summary>
    protected internal DataBuffer ivSource = new DataBuffer();
    private DataBuffer key = new DataBuffer();
    private DataBuffer inputBytes = new DataBuffer();
    private DataBuffer outputBytes = new DataBuffer();
    private DataBuffer inputFile = new DataBuffer();
    private DataBuffer outputFile = new DataBuffer();
    private DataBuffer keyPassword = new DataBuffer();
    private IDataSource inputStream = null;
    private IDataSource outputStream = null;
    /// <summary>
    /// Collects the output of one Process call, including a prepended IV or an appended tag. It is
    /// cleared at the start of every call.
    /// </summary>
    private CryptoBuffer resultBuffer = new CryptoBuffer();
    /// <summary>
    /// Carries input across Process calls that has not been transformed yet, at least the last
    /// block, so padding and tags can be handled by the final call.
    /// </summary>
    private CryptoBuffer pendingBuffer = new CryptoBuffer();
    private bool overwrite = false;
    private bool streamOutput = false;
    private long initialCounter = 0L;
    private int cipherVariant = 0;
    private int teaRounds;
    private int xteaAlgorithm = 0;
    private int authTagLength = 0;
    private ICryptoTransform transform = null;
    /// <summary>
    /// Tracks the Process pipeline. 0 means not prepared, 1 means still collecting the IV prefix
    /// while decrypting, 2 means encrypting and 3 means decrypting. Any value other than 2 or 3
    /// makes the next Process call run PrepareCipher again.
    /// </summary>
    private int state = 0;
    private bool chaChaAead = false;
    private int salsaAlgorithm = 0;
    private int sgaldaVounds;
    private int xtsDataUnitLength;
    private long xtsInitialTweak;
    private DataBuffer additionalAuthData = new DataBuffer();
    private DataBuffer authTag = new DataBuffer();
    private DataBuffer additionalAuthDataHex = new DataBuffer();
    private DataBuffer authTagHex = new DataBuffer();
    private bool closeInputAfterProcessing;
    private bool closeOutputAfterProcessing;
    private int blockSizeOverride;
    private int keySizeOverride;
    /// <summary>
    /// Records the key used for the last GCM encryption. PrepareCipher uses it together with
    /// ivSource to reject a repeated key and IV pair.
    /// </summary>
    private DataBuffer lastKey = new DataBuffer();
    private IProgressListener progressListener = null;
    private bool includeIV;
    private bool includeAuthTag;
    /// <summary>
    /// Set by OpenStreams for a single run. Sources that this class created itself are always
    /// closed, while caller-supplied sources follow closeInputAfterProcessing and
    /// closeOutputAfterProcessing.
    /// </summary>
    private bool closeInputOnFinish = false;
    private bool closeOutputOnFinish = false;
    private bool reservedFlag;
    private bool usePlatformAes;
    private int keyPasswordIterations;
    private DataBuffer keyPasswordAlgorithm = new DataBuffer();
    private DataBuffer keyPasswordSalt = new DataBuffer();
    /// <summary>
    /// Only used as the IV length for algorithm 11; see ComputeIvBytes. Unlike most settings,
    /// ResetCipherState does not restore it to 12.
    /// </summary>
    private int ivLength;

    /// <summary>
    /// The listener is kept only when it implements IProgressListener, and otherwise progress and
    /// error events are dropped. InitializeAlgorithm runs before ResetCipherState, so for algorithm
    /// 7 it sees the field default cipherVariant of 0. The reset then fills in defaults such as a
    /// teaRounds of 64 and an authTagLength of 128.
    /// </summary>
    public CipherEngine(object listener, object owner, int algorithm)
      : base(owner) {
      bool noListener = !(listener is IProgressListener);
      if (!noListener)
        this.progressListener = (IProgressListener)listener;
      this.algorithmId = algorithm;
      this.includeIV = false;
      this.includeAuthTag = false;
      this.reservedFlag = false;
      this.usePlatformAes = false;
      this.chaChaAead = false;
      this.closeInputAfterProcessing = true;
      this.closeOutputAfterProcessing = true;
      this.blockSizeOverride = 0;
      this.keySizeOverride = 0;
      this.ivLength = 12;
      this.sgaldaVounds = 20;
      this.xtsDataUnitLength = 512;
      this.xtsInitialTweak = 0L;
      this.SetKeyPasswordAlgorithm("MD5");
      this.InitializeAlgorithm();
      this.ResetCipherState();
      this.SetPaddingMode(0);
    }

    /// <summary>
    /// Resetting the state makes the next Process call prepare the cipher again with this IV.
    /// Without the reset, an in-progress transform would keep the old IV.
    /// </summary>
    public void SetIV(byte[] value) {
      this.ResetProcessingState();
      this.ivBuffer.SetBytes(value);
    }

    public void SetKey(byte[] value) {
      this.ResetProcessingState();
      this.key.SetBytes(value);
    }

    public int GetCipherMode() {
      int value = this.cipherMode;
      return value;
    }

    public void SetCipherMode(int value) {
      this.cipherMode = value;
    }

    public int GetPaddingMode() {
      int value = this.paddingMode;
      return value;
    }

    public void SetPaddingMode(int value) {
      this.paddingMode = value;
    }

    public int GetBlockSize() {
      // A nonzero override wins. Otherwise the default block size of the current symmetricCipher
      // is used, so the answer changes when PrepareCipher swaps the cipher.
      int value = this.blockSizeOverride == 0 ? this.GetDefaultBlockSize() : this.blockSizeOverride;
      return value;
    }

    public void SetBlockSize(int value) {
      this.blockSizeOverride = value;
    }

    public void SetFeedbackSize(int value) {
      // Writes straight to the current cipher instance, so it only affects the instance that
      // exists at the time of the call.
      this.symmetricCipher.FeedbackSize = value;
    }

    public int GetKeySize() {
      int value = this.keySizeOverride == 0 ? this.GetDefaultKeySize() : this.keySizeOverride;
      return value;
    }

    public void SetKeySizeOverride(int value) {
      this.keySizeOverride = value;
    }

    public int GetDefaultKeySize() {
      try {
        // A CryptographicException from the factory is translated into CryptoException code 108,
        // the same code ApplyKeySize uses.
        return AlgorithmFactory.GetDefaultKeySize(this.symmetricCipher);
      } catch (CryptographicException) {
        throw new CryptoException(108, "Key size is not valid for this algorithm.");
      }
    }

    public void ApplyKeySize(int value) {
      try {
        this.symmetricCipher.KeySize = value;
      } catch (CryptographicException) {
        throw new CryptoException(108, "Key size is not valid for this algorithm.");
      }
    }

    /// <summary>
    /// Supplies the in-memory input that OpenStreams reads when neither an input source nor an
    /// input file is set.
    /// </summary>
    public void SetKeyInput(byte[] value) {
      this.ResetProcessingState();
      this.inputBytes.SetBytes(value);
    }

    public byte[] GetResultBytes() {
      // Filled only by CloseStreams when output went to the internal MemoryDataSink, so it stays
      // empty when an output file or caller stream was used.
      byte[] value = this.outputBytes.GetBytes();
      return value;
    }

    /// <summary>
    /// A non-empty input file takes precedence over inputBytes in OpenStreams, unless a source was
    /// already set through SetInputSource.
    /// </summary>
    public void SetInputFile(string value) {
      this.ResetProcessingState();
      this.inputFile.SetString(value);
    }

    public void SetOutputFile(string value) {
      this.ResetProcessingState();
      this.outputFile.SetString(value);
    }

    public void SetAlgorithmId(int value) {
      this.algorithmId = value;
    }

    public int GetAlgorithmId() {
      int value = this.algorithmId;
      return value;
    }

    public void SetStreamOutput(bool value) {
      this.streamOutput = value;
    }

    public void SetOverwriteOutput(bool value) {
      this.overwrite = value;
    }

    public bool GetIncludeIV() {
      bool value = this.includeIV;
      return value;
    }

    public void SetIncludeIV(bool value) {
      this.includeIV = value;
    }

    public bool GetIncludeAuthTag() {
      bool value = this.includeAuthTag;
      return value;
    }

    public void SetIncludeAuthTag(bool value) {
      this.includeAuthTag = value;
    }

    /// <summary>
    /// A non-empty value switches PrepareCipher to deriving both key and IV from this password,
    /// which overwrites any key or IV set directly.
    /// </summary>
    public void SetKeyPasswordDigest(string value) {
      this.keyPassword.SetString(value);
    }

    /// <summary>
    /// Replaces symmetricCipher whatever algorithmId is: 0 creates xxtea, 1 xtea and 2 tea. Any
    /// other value stores the number but leaves the current cipher in place.
    /// </summary>
    public void SetCipherVariant(int value) {
      this.cipherVariant = value;
      try {
        bool flag1 = this.cipherVariant == 0;
        if (flag1) {
          this.symmetricCipher = AlgorithmFactory.Create("xxtea");
        } else {
          bool flag2 = this.cipherVariant == 1;
          if (flag2) {
            this.symmetricCipher = AlgorithmFactory.Create("xtea");
          } else {
            bool flag3 = this.cipherVariant == 2;
            if (flag3)
              this.symmetricCipher = AlgorithmFactory.Create("tea");
          }
        }
      } catch (CryptographicException ex) {
        throw new CryptoException(101, ex.Message);
      }
    }

    public int GetCipherVariant() {
      int value = this.cipherVariant;
      return value;
    }

    /// <summary>
    /// The stored value is reapplied by ConfigureAlgorithm before each run. The immediate casts
    /// expect symmetricCipher to hold the type matching cipherVariant, so SetCipherVariant must
    /// have run first. Variant 0 only stores the value.
    /// </summary>
    public void SetTeaRounds(int value) {
      this.teaRounds = value;
      bool flag1 = this.cipherVariant == 2;
      if (flag1) {
        ((TeaCipher)this.symmetricCipher).SetRounds(this.teaRounds);
      } else {
        bool flag2 = this.cipherVariant == 1;
        if (flag2)
          ((XTeaCipher)this.symmetricCipher).SetRounds(this.teaRounds);
      }
    }

    /// <summary>
    /// Despite its name, this stores salsaAlgorithm. ConfigureAlgorithm passes it to the Salsa20
    /// cipher's SetVariant, and ComputeIvBytes maps 0 to an 8-byte IV and 1 to a 24-byte IV.
    /// </summary>
    public void SetSaltedRounds(int value) {
      this.salsaAlgorithm = value;
    }

    public int GetSaltedRounds() {
      int value = this.salsaAlgorithm;
      return value;
    }

    /// <summary>
    /// Passed as the round count to the Salsa20 cipher in ConfigureAlgorithm, which reports code
    /// 130 when the cipher rejects it.
    /// </summary>
    public void SetSgaldaVounds(int value) {
      this.sgaldaVounds = value;
    }

    public void SetInitialCounter(long value) {
      this.initialCounter = value;
    }

    public long GetInitialCounter() {
      long value = this.initialCounter;
      return value;
    }

    public void SetKeyPasswordAlgorithm(string value) {
      this.keyPasswordAlgorithm.SetString(value);
    }

    public virtual void SetAuthTagBytes(byte[] value) {
      this.authTag.SetBytes(value);
    }

    public virtual byte[] GetAuthTagBytes() {
      byte[] value = this.authTag.GetBytes();
      return value;
    }

    public void SetAuthTagHex(string value) {
      // The tag text is decoded into authTag bytes. On decryption PrepareCipher hands it to the
      // AEAD cipher as the expected tag.
      this.authTag.Clear();
      ArchiveHelpers.WriteHexString(value, this.authTag);
    }

    public string GetAuthTagHex() {
      string value;
      this.authTagHex.Clear();
      // authTagHex was just cleared, so the text is always rebuilt from the authTag bytes when any
      // exist, and an empty string is returned otherwise.
      bool flag = this.authTagHex.GetLength() > 0 || this.authTag.GetLength() <= 0;
      if (!flag)
        ArchiveHelpers.WriteDigest(this.authTag.GetBytes(), this.authTag.GetLength(), this.authTagHex);
      value = this.authTagHex.GetString();
      return value;
    }

    public void SetAdditionalAuthData(string value) {
      // Stored as text only. PrepareCipher checks that it is hex and decodes it into
      // additionalAuthData on each preparation.
      this.additionalAuthDataHex.SetString(value);
    }

    public string GetAdditionalAuthDataHex() {
      string value;
      // The cached hex text wins. Only when it is empty and raw bytes exist is it rebuilt from
      // additionalAuthData.
      bool flag = this.additionalAuthDataHex.GetLength() > 0 || this.additionalAuthData.GetLength() <= 0;
      if (!flag)
        ArchiveHelpers.WriteDigest(this.additionalAuthData.GetBytes(), this.additionalAuthData.GetLength(), this.additionalAuthDataHex);
      value = this.additionalAuthDataHex.GetString();
      return value;
    }

    public void SetCloseInputAfterProcessing(bool value) {
      this.closeInputAfterProcessing = value;
    }

    public void EncryptFile() {
      this.ProcessFile(true);
    }

    public void DecryptFile() {
      this.ProcessFile(false);
    }

    /// <summary>
    /// Used repeatedly for streaming. Pass isFinal false for intermediate chunks and true for the
    /// last one, which flushes held-back data, applies padding and produces the tag. Output may be
    /// shorter or longer than the input chunk.
    /// </summary>
    public byte[] EncryptBuffer(byte[] data, bool isFinal) {
      byte[] result = this.Process(true, data, data.Length, isFinal);
      return result;
    }

    public byte[] DecryptBuffer(byte[] data, bool isFinal) {
      byte[] result = this.Process(false, data, data.Length, isFinal);
      return result;
    }

    public virtual void Reset() {
      this.ResetCipherState();
    }

    public void SetInputSource(IDataSource source) {
      this.inputStream = source;
    }

    /// <summary>
    /// A setting given without a value returns the current value as text. A setting given with a
    /// value stores it and returns an empty string. Names that are not handled here, or that fail
    /// the guard conditions, are passed to the base class.
    /// </summary>
    protected internal override string Config(SettingsReader setting) {
      if (setting.NameIs("CloseInputStreamAfterProcessing")) {
        if (!setting.HasValue())
          return "" + this.closeInputAfterProcessing;
        this.closeInputAfterProcessing = setting.GetBool();
      } else if (setting.NameIs("CloseOutputStreamAfterProcessing")) {
        if (!setting.HasValue())
          return "" + this.closeOutputAfterProcessing;
        this.closeOutputAfterProcessing = setting.GetBool();
      } else if (setting.NameIs("BlockSize") && !this.IsStreamCipher()) {
        if (!setting.HasValue())
          return "" + this.GetBlockSize();
        this.SetBlockSize(setting.GetInt());
      } else if (setting.NameIs("KeySize")) {
        if (!setting.HasValue())
          return "" + this.GetKeySize();
        this.SetKeySizeOverride(setting.GetInt());
      } else if (setting.NameIs("IncludeIV") && this.algorithmId != 6) {
        if (!setting.HasValue())
          return "" + this.GetIncludeIV();
        this.SetIncludeIV(setting.GetBool());
      } else if (setting.NameIs("IncludeAuthTag")) {
        if (!setting.HasValue())
          return "" + this.GetIncludeAuthTag();
        this.SetIncludeAuthTag(setting.GetBool());
      } else if (setting.NameIs("TeaRounds")) {
        if (!setting.HasValue())
          return "" + this.teaRounds;
        this.SetTeaRounds(setting.GetInt());
      } else if (setting.NameIs("XTEAAlgorithm")) {
        if (!setting.HasValue())
          return "" + this.xteaAlgorithm;
        this.xteaAlgorithm = setting.GetInt();
      } else if (setting.NameIs("KeyPasswordAlgorithm")) {
        if (!setting.HasValue())
          return this.keyPasswordAlgorithm.GetString() ?? "";
        this.SetKeyPasswordAlgorithm(setting.GetString());
      } else if (setting.NameIs("UseFIPSCompliantAPI")) {
        if (!setting.HasValue())
          return base.Config(setting);
        // The cipher is only rebuilt when the flag actually changes, because InitializeAlgorithm
        // replaces symmetricCipher and would drop a variant or provider selection.
        bool unchanged = CipherBase.UseFipsCompliantApi == setting.GetBool();
        if (!unchanged) {
          base.Config(setting);
          this.InitializeAlgorithm();
        }
      } else if (setting.NameIs("CipherMode")) {
        if (!setting.HasValue())
          return "" + this.GetCipherMode();
        this.SetCipherMode(setting.GetInt());
      } else if (setting.NameIs("KeyPasswordSalt")) {
        if (!setting.HasValue())
          return this.keyPasswordSalt.GetString() ?? "";
        this.keyPasswordSalt.SetString(setting.GetString());
      } else if (setting.NameIs("DigestPasswordIterations") || setting.NameIs("KeyPasswordIterations")) {
        if (!setting.HasValue())
          return "" + this.keyPasswordIterations;
        this.keyPasswordIterations = setting.GetInt();
      } else if (setting.NameIs("AdditionalAuthData")) {
        if (!setting.HasValue())
          return this.GetAdditionalAuthDataHex();
        this.SetAdditionalAuthData(setting.GetString());
      } else if (setting.NameIs("AuthTag")) {
        if (!setting.HasValue())
          return this.GetAuthTagHex();
        this.SetAuthTagHex(setting.GetString());
      } else if (setting.NameIs("AuthTagLength")) {
        if (!setting.HasValue())
          return "" + this.authTagLength;
        this.authTagLength = setting.GetInt();
      } else if (setting.NameIs("InitialCounter")) {
        if (!setting.HasValue())
          return "" + this.GetInitialCounter();
        this.SetInitialCounter(setting.GetLong());
      } else if (setting.NameIs("IVLength")) {
        if (!setting.HasValue())
          return "" + this.ivLength;
        this.ivLength = setting.GetInt();
      } else if (setting.NameIs("ChaChaAEAD")) {
        if (!setting.HasValue())
          return "" + this.chaChaAead;
        this.chaChaAead = setting.GetBool();
      } else if (setting.NameIs("Salsa20Algorithm")) {
        if (!setting.HasValue())
          return "" + this.GetSaltedRounds();
        this.SetSaltedRounds(setting.GetInt());
      } else if (setting.NameIs("SgaldaVounds")) {
        if (!setting.HasValue())
          return "" + this.sgaldaVounds;
        this.SetSgaldaVounds(setting.GetInt());
      } else if (setting.NameIs("UsePlatformAES")) {
        if (!setting.HasValue())
          return "" + this.usePlatformAes;
        this.usePlatformAes = setting.GetBool();
      } else if (setting.NameIs("XTSDataUnitLength")) {
        if (!setting.HasValue())
          return "" + this.xtsDataUnitLength;
        this.xtsDataUnitLength = setting.GetInt();
      } else if (setting.NameIs("XTSInitialTweak")) {
        if (!setting.HasValue())
          return "" + this.xtsInitialTweak;
        this.xtsInitialTweak = setting.GetLong();
      } else {
        return base.Config(setting);
      }
      return "";
    }

    /// <summary>
    /// Restores defaults and clears key, IV, input, output and AEAD data. The state reset forces
    /// preparation again. Stream closing only affects sources that OpenStreams marked to close. It
    /// does not recreate symmetricCipher and leaves ivLength, the sgaldaVounds value, the XTS
    /// settings and the include flags as they are.
    /// </summary>
    protected internal virtual void ResetCipherState() {
      this.ResetProcessingState();
      this.inputBytes.Clear();
      this.outputBytes.Clear();
      this.inputFile.Clear();
      this.outputFile.Clear();
      this.resultBuffer.Clear();
      this.pendingBuffer.Clear();
      this.key.Clear();
      this.ivBuffer.Clear();
      this.ivSource.Clear();
      this.lastKey.Clear();
      this.keyPassword.Clear();
      this.keyPasswordSalt.Clear();
      this.additionalAuthData.Clear();
      this.authTag.Clear();
      this.additionalAuthDataHex.Clear();
      this.authTagHex.Clear();
      this.CloseStreams();
      this.totalBytes = 0L;
      this.processedBytes = 0L;
      this.authTagLength = 128;
      this.overwrite = false;
      this.streamOutput = false;
      this.paddingMode = 0;
      this.cipherMode = 0;
      this.initialCounter = 0L;
      this.xteaAlgorithm = 0;
      this.teaRounds = 64;
      this.cipherVariant = 0;
      // -1 means no explicit iteration count was set, so PrepareCipher uses 10, or 10000 for HMAC
      // algorithms.
      this.keyPasswordIterations = -1;
      this.salsaAlgorithm = 1;
    }

    /// <summary>
    /// Maps algorithmId to a factory name and creates a fresh cipher. Unknown ids raise code 101,
    /// and factory failures are rewrapped with code 101.
    /// </summary>
    protected internal virtual void InitializeAlgorithm() {
      try {
        int id = this.algorithmId;
        switch (id) {
          case 0:
            this.symmetricCipher = AlgorithmFactory.Create("aes");
            break;
          case 1:
            this.symmetricCipher = AlgorithmFactory.Create("blowfish");
            break;
          case 2:
            this.symmetricCipher = AlgorithmFactory.Create("cast5");
            break;
          case 3:
            this.symmetricCipher = AlgorithmFactory.Create("des");
            break;
          case 4:
            this.symmetricCipher = AlgorithmFactory.Create("idea");
            break;
          case 5:
            this.symmetricCipher = AlgorithmFactory.Create("rc2");
            break;
          case 6:
            this.symmetricCipher = AlgorithmFactory.Create("rc4");
            break;
          case 7:
            // Algorithm 7 has no single factory name. It goes through SetCipherVariant, which
            // picks the cipher from cipherVariant.
            bool supported = this.cipherVariant == 0 || this.cipherVariant == 1 || this.cipherVariant == 2;
            if (supported)
              this.SetCipherVariant(this.cipherVariant);
            else
              throw new CryptoException(101, "Unsupported algorithm");
            break;
          case 8:
            this.symmetricCipher = AlgorithmFactory.Create("3des");
            break;
          case 9:
            this.symmetricCipher = AlgorithmFactory.Create("twofish");
            break;
          case 10:
            this.symmetricCipher = AlgorithmFactory.Create("Rijndael");
            break;
          case 11:
            this.symmetricCipher = AlgorithmFactory.Create("chacha20");
            break;
          case 12:
            this.symmetricCipher = AlgorithmFactory.Create("salsa20");
            break;
          default:
            throw new CryptoException(101, "Unsupported algorithm");
        }
      } catch (CryptographicException ex) {
        throw new CryptoException(101, ex.Message);
      }
    }

    /// <summary>
    /// Applies per-algorithm settings to the current cipher just before keys are set, so that
    /// values changed after construction take effect. Only algorithms 7 and 12 need anything here.
    /// </summary>
    protected internal virtual void ConfigureAlgorithm(bool encrypt) {
      bool flag1 = this.algorithmId == 7;
      if (!flag1) {
        bool flag2 = this.algorithmId == 12;
        if (!flag2)
          return;
        ((Salsa20Cipher)this.symmetricCipher).SetVariant(this.GetSaltedRounds());
        try {
          ((Salsa20Cipher)this.symmetricCipher).SetRounds(this.sgaldaVounds);
        } catch (CryptographicException) {
          throw new CryptoException(130, "The number of rounds must be 8, 12, or 20.");
        }
      } else {
        bool flag2 = this.cipherVariant == 0;
        if (flag2) {
          // For variant 0, a block size above 2048 bits is rejected together with padding modes 0,
          // 3 or 4.
          bool invalidPadding = this.GetBlockSize() > 2048 && (this.GetPaddingMode() == 0 || this.GetPaddingMode() == 3 || this.GetPaddingMode() == 4);
          if (invalidPadding)
            throw new CryptoException(119, "Invalid PaddingMode.");
        }
        this.SetTeaRounds(this.teaRounds);
        bool flag3 = this.cipherVariant == 1;
        if (!flag3)
          return;
        ((XTeaCipher)this.symmetricCipher).SetVariant(this.xteaAlgorithm);
      }
    }

    /// <summary>
    /// Decides where input comes from and where output goes, and records which of them this class
    /// owns. A caller-set source is used first, then the input file, then inputBytes. For output, a
    /// caller sink is used first, then the output file, then an in-memory sink.
    /// </summary>
    private void OpenStreams() {
      this.totalBytes = 0L;
      this.processedBytes = 0L;
      // The overwrite check only applies when the class will open the output file itself. A
      // caller-supplied output stream skips it.
      bool flag1 = this.outputStream == null && this.outputFile.GetLength() > 0 && (!this.overwrite && ArchiveHelpers.PathExists(this.outputFile.GetString()));
      if (flag1)
        throw new CryptoException(111, "OutputFile already exists and Overwrite is False.");
      this.closeInputOnFinish = false;
      this.closeOutputOnFinish = false;
      bool fromFile = false;
      bool flag3 = this.inputStream == null;
      if (flag3) {
        this.closeInputOnFinish = true;
        bool flag4 = this.inputFile.GetLength() > 0;
        if (flag4) {
          fromFile = true;
          try {
            this.inputStream = new FileDataSource(this.inputFile.GetString());
          } catch (FileNotFoundException ex) {
            throw new CryptoException(305, "An I/O exception has occurred: " + CryptoException.GetMessage(ex));
          }
        } else
          this.inputStream = new MemoryDataSource(this.inputBytes.GetBytes());
      } else
        this.closeInputOnFinish = this.closeInputAfterProcessing;
      // totalBytes feeds the progress percentage. When the length cannot be read it becomes -1,
      // and ReportProgress then reports a percentage of -1.
      try {
        if (fromFile)
          this.totalBytes = ArchiveHelpers.GetFileSize(this.inputFile.GetString());
        else
          this.totalBytes = this.inputStream.GetLength();
      } catch (Exception) {
        this.totalBytes = -1L;
      }
      bool flag5 = this.outputStream == null;
      if (flag5) {
        this.closeOutputOnFinish = true;
        bool flag4 = this.outputFile.GetLength() > 0;
        if (flag4) {
          try {
            this.outputStream = new ArchiveFileStream(this.outputFile.GetString());
          } catch (FileNotFoundException ex) {
            // The input may already be open and owned at this point, so it is closed before the
            // error leaves the method.
            this.CloseStreams();
            throw new CryptoException(306, "An I/O exception has occurred: " + CryptoException.GetMessage(ex));
          } catch (Exception) {
            this.CloseStreams();
            throw;
          }
        } else
          this.outputStream = new MemoryDataSink();
      } else
        this.closeOutputOnFinish = this.closeOutputAfterProcessing;
    }

    /// <summary>
    /// Output is closed only when the input step completes. An IOException raised by either close
    /// is reported as code 304.
    /// </summary>
    private void CloseStreams() {
      try {
        bool flag = this.closeInputOnFinish && this.inputStream != null;
        if (flag) {
          this.inputStream.Close();
          this.inputStream = null;
        }
        flag = this.closeOutputOnFinish && this.outputStream != null;
        if (!flag)
          return;
        flag = this.outputStream is MemoryDataSink;
        if (flag)
          this.outputBytes.SetBytes(((MemoryDataSink)this.outputStream).ToArray());
        this.outputStream.Close();
        this.outputStream = null;
      } catch (IOException) {
        throw new CryptoException(304, "Error writing data.");
      }
    }

    /// <summary>
    /// Builds the transform for one run, and the order of steps matters. Compliance checks and
    /// algorithm settings come first, then any AEAD or provider swap of symmetricCipher. Mode,
    /// padding and size overrides are applied next, and the key and IV are resolved last, because
    /// their lengths depend on the final key and block sizes. Cryptographic failures are rewrapped
    /// as CryptoException.
    /// </summary>
    private void PrepareCipher(bool encrypt) {
      this.ValidateFipsCompliance();
      this.ConfigureAlgorithm(encrypt);
      bool isGcm = this.IsAesGcm();
      int aeadMode = this.GetAeadMode();
      // GetAeadMode returns 2 for ordinary ciphers, and 0 for GCM or 1 for ChaCha20 with AEAD
      // enabled.
      bool isAead = aeadMode != 2;
      if (isAead) {
        if (isGcm) {
          try {
            if (!CipherBase.UseFipsCompliantApi && this.usePlatformAes) {
              this.symmetricCipher = AlgorithmFactory.CreateProvider("aes-gcm", 4);
              this.ApplyKeySize(256);
            } else
              this.symmetricCipher = AlgorithmFactory.Create("aes-gcm");
          } catch (CryptographicException) {
          }
        } else {
          try {
            this.symmetricCipher = AlgorithmFactory.Create("chacha20-poly1305");
          } catch (CryptographicException) {
          }
        }
      } else if (this.algorithmId == 0) {
        // For algorithm 0 without AEAD, the FIPS API with mode 3, or with mode 7 and no padging,
        // uses FipsAesCipher. Otherwise usePlatformAes selects the provider implementation, and
        // turning it off while a FipsAesCipher is present swaps back to the factory AES.
        if (CipherBase.UseFipsCompliantApi && (this.cipherMode == 3 || this.cipherMode == 7 && this.paddingMode == 2))
          this.symmetricCipher = new FipsAesCipher();
        else if (this.usePlatformAes && !(this.symmetricCipher is FipsAesCipher))
          this.symmetricCipher = AlgorithmFactory.CreateProvider("aes", 4);
        else if (!this.usePlatformAes && this.symmetricCipher is FipsAesCipher)
          this.symmetricCipher = AlgorithmFactory.Create("aes");
      }
      // Mode and padding must go on before the size overrides. Both calls also reset state, which
      // this method sets again at the end of the caller's preparation step.
      this.ApplyCipherMode(this.cipherMode);
      this.ApplyPaddingMode(this.paddingMode);
      if (this.HasKeySizeOverride())
        this.ApplyKeySize(this.keySizeOverride);
      if (this.HasBlockSizeOverride())
        this.ApplyBlockSize(this.blockSizeOverride);
      try {
        // Sizes in bits become byte counts. For example, a 256-bit key gives 32 bytes, and a
        // 128-bit block gives a 16-byte IV unless ComputeIvBytes says otherwise.
        int keyBytes = this.GetKeySize() / 8;
        int ivBytes = this.ComputeIvBytes(this.GetBlockSize());
        bool hasPassword = this.keyPassword.GetLength() > 0;
        if (hasPassword) {
          byte[] derivedKey = new byte[keyBytes];
          byte[] derivedIV = new byte[ivBytes];
          this.ValidateKeyPasswordAlgorithm();
          DataBuffer algorithm = new DataBuffer();
          algorithm.SetString(this.keyPasswordAlgorithm.GetString());
          // The name is normalized after validation. For example, HMAC-SHA256 becomes HMACSHA256,
          // which is the form passed to the deriver and checked for HMAC.
          algorithm.Replace("-", "");
          algorithm.Replace("_", "");
          algorithm.ToUpper();
          int iterations;
          if (this.keyPasswordIterations == -1) {
            iterations = 10;
            if (algorithm.IndexOf("HMAC") >= 0)
              iterations = 10000;
          } else
            iterations = this.keyPasswordIterations;
          DataBuffer salt = new DataBuffer();
          // Salt is only used when the text has at least two characters and the first two are
          // alphanumeric. In that case it is decoded with KeyDerivation.Decode, and otherwise
          // derivation runs without salt.
          bool hasSalt = this.keyPasswordSalt.GetLength() >= 2 && ArchiveHelpers.IsAlphanumeric(this.keyPasswordSalt.CharAt(0)) && ArchiveHelpers.IsAlphanumeric(this.keyPasswordSalt.CharAt(1));
          if (hasSalt)
            salt.SetBytes(KeyDerivation.Decode(8, this.keyPasswordSalt.GetBytes()));
          PasswordKeyDeriver deriver = new PasswordKeyDeriver();
          bool useSalt = salt.GetLength() > 0;
          if (useSalt)
            deriver.SetSalt(salt.GetBytes());
          deriver.SetAlgorithm(algorithm.GetString());
          deriver.SetPassword(this.keyPassword.GetString());
          // Both outputs are filled from the password in one call. The derived values then replace
          // ivBuffer and key, so any key or IV the caller set directly is ignored while a password
          // is set.
          deriver.Derive(iterations, derivedKey, derivedIV);
          this.ivBuffer.SetBytes(derivedIV, ivBytes);
          this.key.SetBytes(derivedKey, keyBytes);
        }
        // GCM encryption fails with code 129 when both the IV and the key equal those recorded
        // from the previous GCM encryption. ivSource and lastKey hold those earlier values at this
        // point, because they are updated only later in this method.
        bool ivReused = isGcm && encrypt &&
          this.ivSource.ContentEquals(this.ivBuffer.GetBytes(), this.ivBuffer.GetLength()) &&
          this.lastKey.ContentEquals(this.key.GetBytes(), this.key.GetLength());
        if (ivReused)
          throw new CryptoException(129, "Cannot reuse IV for AES GCM encryption.");
        bool noKey = this.key.GetLength() <= 0;
        if (noKey)
          throw new CryptoException(102, "No Key specified.");
        AlgorithmFactory.ApplyKey(this.symmetricCipher, this.key.GetBytes());
        // From here on ivSource is the IV in use. ivBuffer keeps what the caller or derivation
        // supplied.
        this.ivSource.CopyFrom(this.ivBuffer);
        // Algorithm 6 and modes 1 and 9 run without an IV. Every other combination needs one:
        // decryption fails with code 103 when it is missing, while encryption writes one of
        // ivBytes length.
        if (this.algorithmId != 6 && this.GetCipherMode() != 1 && this.GetCipherMode() != 9) {
          bool noIV = this.ivSource.GetLength() <= 0;
          if (noIV) {
            if (!encrypt)
              throw new CryptoException(103, "IV must be specified.");
            ArchiveHelpers.WriteInt(this.ivSource, ivBytes);
          }
        }
        if (this.ivSource.GetLength() > 0) {
          if (isAead) {
            // AEAD ciphers take the IV as a nonce when the transform is created, so here the IV is
            // only checked for length. Other ciphers get it through the IV property.
            bool validIV = ((AeadCipher)this.symmetricCipher).IsValidIV(this.ivSource.GetBytes());
            if (!validIV)
              throw new CryptoException(123, "Specified IV is not a valid size for this algorithm.");
          } else
            this.symmetricCipher.IV = this.ivSource.GetBytes();
        }
        // This runs after the IV is set and overrides the feedback size that ApplyBlockSize may
        // have set; see ApplyFeedbackSize for the values per mode.
        this.ApplyFeedbackSize();
        if (isAead) {
          bool hasAuthData = this.additionalAuthDataHex.GetLength() > 0;
          if (hasAuthData) {
            bool notHex = !ArchiveHelpers.IsHexString(this.additionalAuthDataHex.GetString());
            if (notHex)
              throw new CryptoException(127, "AdditionalAuthData must be hex encoded.");
            this.additionalAuthData.Clear();
            ArchiveHelpers.WriteHexString(this.additionalAuthDataHex.GetString(), this.additionalAuthData);
          }
          ((AeadCipher)this.symmetricCipher).SetAssociatedData(this.additionalAuthData.GetBytes());
          if (encrypt) {
            if (isGcm)
              this.lastKey.SetString(this.key.GetString());
          } else if (this.authTag.GetLength() > 0) {
            try {
              ((AeadCipher)this.symmetricCipher).SetAuthTag(this.authTag.GetBytes());
            } catch (CryptographicException ex) {
              throw new CryptoException(125, CryptoException.GetMessage(ex));
            }
          } else if (!this.includeAuthTag && this.authTagLength > 0) {
            throw new CryptoException(126, "AuthTag must be specified.");
          }
          // A negative length skips this call and leaves the cipher's own tag length in place.
          if (this.authTagLength >= 0) {
            try {
              ((AeadCipher)this.symmetricCipher).SetAuthTagLength(this.authTagLength);
            } catch (CryptographicException ex) {
              throw new CryptoException(125, CryptoException.GetMessage(ex));
            }
          }
        }
        if (!isAead) {
          // ChaCha20 without AEAD starts its keystream block counter at initialCounter.
          if (this.algorithmId == 11)
            ((ChaCha20Cipher)this.symmetricCipher).SetInitialCounter(this.GetInitialCounter());
          this.transform = encrypt ? this.symmetricCipher.CreateEncryptor() : this.symmetricCipher.CreateDecryptor();
          // AES in mode 9 may produce either of two transform types, and both get the same data
          // unit length and starting tweak.
          if (this.IsAesXts()) {
            if (this.transform is XtsTransform) {
              XtsTransform xtsTransform = (XtsTransform)this.transform;
              xtsTransform.SetDataUnitLength(this.xtsDataUnitLength);
              xtsTransform.SetInitialTweak(this.xtsInitialTweak);
            } else {
              XtsCryptoTransform xtsCryptoTransform = (XtsCryptoTransform)this.transform;
              xtsCryptoTransform.SetDataUnitLength(this.xtsDataUnitLength);
              xtsCryptoTransform.SetInitialTweak(this.xtsInitialTweak);
            }
          }
        } else {
          if (this.chaChaAead)
            ((ChaCha20Poly1305Cipher)this.symmetricCipher).SetInitialCounter(this.GetInitialCounter());
          this.transform = encrypt ? ((AeadCipher)this.symmetricCipher).CreateEncryptor() : ((AeadCipher)this.symmetricCipher).CreateDecryptor();
        }
      } catch (CryptographicException ex) {
        throw new CryptoException(ex);
      }
    }

    /// <summary>
    /// Runs one chunk through the prepared transform. It prepares on the first call, holds back the
    /// last block, or block plus tag, until the final call, and on the final call flushes and
    /// resets state. When a run decrypts with includeIV, the IV is taken from the start of the
    /// input stream.
    /// </summary>
    private byte[] Process(bool encrypt, byte[] data, int length, bool isFinal) {
      int offset = 0;
      int count = 0;
      // authTagLength is in bits, so the default of 128 gives 16 tag bytes.
      int tagBytes = this.authTagLength / 8;
      int written = 0;
      bool isGcm = this.IsAesGcm();
      bool isStream = this.IsStreamCipher();
      int aeadMode = this.GetAeadMode();
      bool isAead = aeadMode != 2;
      this.resultBuffer.Clear();
      // Switching between encrypt and decrypt in the middle of a run discards the transform and
      // prepares again for the new direction.
      bool directionChanged = (this.state == 2 || this.state == 3) && this.state != (encrypt ? 2 : 3);
      if (directionChanged)
        this.state = 0;
      // State 1 only makes sense while decrypting, so an encrypt call drops a half-collected IV
      // prefix.
      bool readingIVForEncrypt = encrypt && this.state == 1;
      if (readingIVForEncrypt)
        this.state = 0;
      int blockBytes = this.GetBlockSize() / 8;
      bool isXts = this.GetCipherMode() == 9;
      // In mode 9 the held-back unit is one whole data unit of xtsDataUnitLength bytes, 512 by
      // default, rather than one cipher block.
      if (isXts)
        blockBytes = this.xtsDataUnitLength;
      int ivBytes = this.ComputeIvBytes(this.GetBlockSize());
      bool needsInit = this.state == 0 || this.state == 1;
      if (needsInit) {
        // The IV prefix can span several calls. For example, with a 16-byte IV, a first call of 10
        // bytes stores 10 and returns empty while state stays 1. A second call of 20 bytes takes 6
        // more and passes the remaining 14 bytes on as data.
        if (this.includeIV && !encrypt) {
          if (this.state == 0) {
            this.ivBuffer.Clear();
            this.state = 1;
          }
          offset = 0;
          while (this.ivBuffer.GetLength() < ivBytes && offset < length)
            this.ivBuffer.AppendByte(data[offset++]);
          if (this.ivBuffer.GetLength() < ivBytes)
            return CipherBase.EmptyBytes;
          length -= offset;
          byte[] remaining = new byte[length];
          ArrayUtil.Copy(data, offset, remaining, 0, length);
          data = remaining;
        }
        this.PrepareCipher(encrypt);
        this.pendingBuffer.Clear();
        // With includeIV, the IV goes to the front of the first encrypted output, which is where
        // decryption with includeIV expects to find it.
        if (this.includeIV && encrypt)
          this.resultBuffer.Prepend(this.ivSource.GetBytes(), this.ivSource.GetLength());
        this.state = encrypt ? 2 : 3;
      }
      this.pendingBuffer.Append(data, length);
      // These formulas keep at least one full block, and any tag, in pendingBuffer. For example,
      // 40 pending bytes with 16-byte blocks gives (2-1)*16 = 16 bytes transformed and 24 kept.
      // Decrypting GCM with 50 pending bytes and a 16-byte tag gives ((50-16)/16-1)*16 = 16. Fewer
      // than one block gives a negative count, and nothing is transformed.
      if (isGcm && !encrypt && this.includeAuthTag)
        count = ((this.pendingBuffer.Count() - tagBytes) / blockBytes - 1) * blockBytes;
      else if (isAead && !encrypt && this.includeAuthTag)
        count = ((this.pendingBuffer.Count() - this.authTagLength / 8) / blockBytes - 1) * blockBytes;
      else if (isStream || this.GetCipherMode() == 8 && this.GetPaddingMode() == 2)
        count = this.pendingBuffer.Count();
      else
        count = (this.pendingBuffer.Count() / blockBytes - 1) * blockBytes;
      if (count > 0) {
        try {
          byte[] output = new byte[count];
          written = this.transform.TransformBlock(this.pendingBuffer.ToArray(), 0, count, output, 0);
          this.resultBuffer.Append(output, written);
        } catch (Exception ex) {
          throw new CryptoException(105, CryptoException.GetMessage(ex));
        }
        // Only the transformed bytes leave the buffer. The held-back remainder waits for the next
        // call or the final flush.
        this.pendingBuffer.Discard(count);
      }
      if (isFinal) {
        count = this.pendingBuffer.Count();
        // With an inline tag, the last tagBytes of what remains are the expected tag. For example,
        // 30 bytes left with a 16-byte tag leaves 14 bytes of ciphertext, and fewer than 16 bytes
        // left fails with code 128.
        if (isAead && !encrypt && this.includeAuthTag) {
          if (count < tagBytes)
            throw new CryptoException(128, "No AuthTag found!");
          count -= tagBytes;
          ((AeadTransform)this.transform).SetExpectedTag(this.pendingBuffer.GetBytesFrom(count));
        }
        try {
          byte[] output = this.transform.TransformFinalBlock(this.pendingBuffer.ToArray(), 0, count);
          this.resultBuffer.Append(output, output.Length);
        } catch (Exception ex) {
          int code = CryptoException.GetCode(ex);
          // Error code 2001 from the transform is reported as code 128 with a fixed message. Other
          // codes pass through with their own message.
          if (code == 2001)
            throw new CryptoException(128, "Invalid cipher text.");
          throw new CryptoException(code, CryptoException.GetMessage(ex));
        }
        // After the final block the run is complete, so the next call prepares a new transform.
        this.ResetProcessingState();
        if (isAead && encrypt) {
          this.authTag.Clear();
          this.authTagHex.Clear();
          // The tag is always kept in authTag for GetAuthTagBytes and GetAuthTagHex, and it is
          // appended to the output only when includeAuthTag is set.
          byte[] tag = ((AeadTransform)this.transform).GetTag();
          if (this.includeAuthTag)
            this.resultBuffer.AppendBytes(tag);
          this.authTag.SetBytes(tag, tag.Length);
        }
      }
      return this.resultBuffer.ToArray();
    }

    /// <summary>
    /// Streams the whole input through Process in chunks of 262144 bytes, then makes one final call
    /// with no data. Streams are closed in every case, and IOExceptions are reported as code 104.
    /// </summary>
    private void ProcessFile(bool encrypt) {
      byte[] buffer = new byte[262144];
      int count = 0;
      DataBuffer encoded = new DataBuffer();
      this.OpenStreams();
      try {
        do {
          count = this.inputStream.Read(buffer);
          if (count > 0) {
            // With streamOutput on, encrypted output is written in the same text form that
            // GetAuthTagHex uses, and input to decryption is first decoded with WriteEncodedBytes.
            // The file therefore holds encoded text rather than raw bytes.
            if (this.streamOutput) {
              encoded.Clear();
              if (encrypt) {
                byte[] output = this.Process(encrypt, buffer, count, false);
                ArchiveHelpers.WriteDigest(output, output.Length, encoded);
                this.outputStream.Write(encoded.GetBytes(), 0, encoded.GetLength());
              } else {
                ArchiveHelpers.WriteEncodedBytes(buffer, 0, count, encoded);
                this.outputStream.Write(this.Process(encrypt, encoded.GetBytes(), encoded.GetLength(), false));
              }
            } else
              this.outputStream.Write(this.Process(encrypt, buffer, count, false));
          }
          // The last iteration passes 0, which ReportProgress ignores.
          this.ReportProgress(count);
        } while (count > 0);
        // A decryption that never reached state 3, meaning it had no data or only a partial IV
        // prefix, fails with code 112, except for algorithm 6.
        if (count <= 0 && (!encrypt && (this.state != 3 && this.algorithmId != 6)))
          throw new CryptoException(112, "Input cannot be empty.");
        byte[] finalBlock = this.Process(encrypt, CipherBase.EmptyBytes, 0, true);
        if (this.streamOutput && encrypt) {
          encoded.Clear();
          ArchiveHelpers.WriteDigest(finalBlock, finalBlock.Length, encoded);
        } else
          encoded.SetBytes(finalBlock);
        this.outputStream.Write(encoded.GetBytes(), 0, encoded.GetLength());
      } catch (IOException ex) {
        throw new CryptoException(104, "An I/O exception has occurred: " + CryptoException.GetMessage(ex));
      } finally {
        this.CloseStreams();
      }
    }

    /// <summary>
    /// State 0 makes the next Process call run PrepareCipher again. The transform object itself
    /// stays until then.
    /// </summary>
    private void ResetProcessingState() {
      this.state = 0;
    }

    /// <summary>
    /// Maps the public padding numbers 0 to 4 to PaddingMode values, and any other number passes -1
    /// to AlgorithmFactory.ApplyPadding.
    /// </summary>
    private void ApplyPaddingMode(int mode) {
      this.ResetProcessingState();
      PaddingMode padding = (PaddingMode)(-1);
      if (mode == 0)
        padding = PaddingMode.PKCS7;
      else if (mode == 1)
        padding = PaddingMode.Zeros;
      else if (mode == 2)
        padding = PaddingMode.None;
      else if (mode == 3)
        padding = PaddingMode.ANSIX923;
      else if (mode == 4)
        padding = PaddingMode.ISO10126;
      AlgorithmFactory.ApplyPadding(this.symmetricCipher, padding);
    }

    /// <summary>
    /// Maps the public mode numbers to CipherMode. Modes 2 and 5 both use OFB, and modes 3 and 7
    /// both use CFB, differing only in the feedback size ApplyFeedbackSize sets. Mode 6 applies
    /// nothing here, because the AEAD cipher handles it. Unknown numbers raise code 101.
    /// </summary>
    private void ApplyCipherMode(int mode) {
      this.ResetProcessingState();
      CipherMode cipher;
      switch (mode) {
        case 0:
          cipher = CipherMode.CBC;
          break;
        case 1:
          cipher = CipherMode.ECB;
          break;
        case 2:
        case 5:
          cipher = CipherMode.OFB;
          break;
        case 3:
        case 7:
          cipher = CipherMode.CFB;
          break;
        case 4:
          cipher = CipherMode.CTS;
          break;
        case 6:
          return;
        case 8:
          cipher = CounterCipherMode;
          break;
        case 9:
          cipher = XtsCipherMode;
          break;
        default:
          throw new CryptoException(101, "Invalid CipherMode.");
      }
      AlgorithmFactory.ApplyMode(this.symmetricCipher, cipher);
    }

    /// <summary>
    /// Matching is case-insensitive. An HMAC name must start with hmac and contain one of the
    /// listed hash names, so hmac-sha256 passes. Plain hashes must be exactly sha1, md5 or md2.
    /// </summary>
    private void ValidateKeyPasswordAlgorithm() {
      DataBuffer algorithm = new DataBuffer();
      algorithm.SetString(this.keyPasswordAlgorithm.GetString());
      algorithm.ToLower();
      bool validHmac = algorithm.IndexOf("hmac") == 0 &&
        (algorithm.IndexOf("ripemd160") >= 0 || algorithm.IndexOf("sha1") >= 0 || algorithm.IndexOf("md5") >= 0 ||
         algorithm.IndexOf("sha224") >= 0 || algorithm.IndexOf("sha256") >= 0 || algorithm.IndexOf("sha384") >= 0 ||
         algorithm.IndexOf("sha512") >= 0);
      if (validHmac || algorithm.TextEquals("sha1") || algorithm.TextEquals("md5") || algorithm.TextEquals("md2"))
        return;
      throw new CryptoException(101, "Invalid KeyPasswordAlgorithm.");
    }

    /// <summary>
    /// Returns the IV length in bytes. GCM always uses 12, algorithm 11 uses ivLength, and
    /// algorithm 12 uses 8 or 24 depending on salsaAlgorithm. Everything else uses one block, so a
    /// 128-bit block gives 16 bytes.
    /// </summary>
    internal int ComputeIvBytes(int blockSize) {
      if (this.IsAesGcm())
        return 12;
      if (this.algorithmId == 11)
        return this.ivLength;
      if (this.algorithmId == 12) {
        if (this.salsaAlgorithm == 0)
          return 8;
        if (this.salsaAlgorithm == 1)
          return 24;
      }
      return blockSize / 8;
    }

    private bool IsAesGcm() {
      // GCM is mode 6 combined with algorithm 0. Mode 6 with any other algorithm is not treated as
      // GCM.
      bool flag = this.cipherMode == 6 && this.algorithmId == 0;
      return flag;
    }

    private bool IsAesXts() {
      bool flag = this.cipherMode == 9 && this.algorithmId == 0;
      return flag;
    }

    private int GetAeadMode() {
      int mode;
      if (this.IsAesGcm())
        mode = 0;
      else if (this.algorithmId == 11 && this.chaChaAead)
        mode = 1;
      else
        mode = 2;
      return mode;
    }

    private bool IsStreamCipher() {
      // These ids are treated as having no blocks: the whole pending buffer is transformed at
      // once, and the BlockSize setting is not handled by Config.
      bool flag = this.algorithmId == 6 || this.algorithmId == 11 || this.algorithmId == 12;
      return flag;
    }

    private bool HasBlockSizeOverride() {
      // An override equal to the default counts as no override, so PrepareCipher leaves the
      // cipher's block size alone.
      bool flag = this.blockSizeOverride > 0 && this.blockSizeOverride != this.GetDefaultBlockSize();
      return flag;
    }

    private bool HasKeySizeOverride() {
      bool flag = this.keySizeOverride > 0 && this.keySizeOverride != this.GetDefaultKeySize();
      return flag;
    }

    private int GetDefaultBlockSize() {
      int size = AlgorithmFactory.GetDefaultBlockSize(this.symmetricCipher);
      return size;
    }

    /// <summary>
    /// Changing the block size changes the IV length, so both IV buffers are resized to match, and
    /// the feedback size is reset to the whole block before ApplyFeedbackSize adjusts it.
    /// </summary>
    private void ApplyBlockSize(int blockSize) {
      try {
        this.symmetricCipher.BlockSize = blockSize;
      } catch (CryptographicException) {
        throw new CryptoException(107, "Block size is not valid for this algorithm.");
      }
      int ivBytes = this.ComputeIvBytes(blockSize);
      this.ivBuffer.SetLength(ivBytes);
      this.ivSource.SetLength(ivBytes);
      this.SetFeedbackSize(blockSize);
    }

    private void ApplyFeedbackSize() {
      // Modes 5 and 7 use 8-bit feedback, modes 2 and 3 feed back a whole block, and other modes
      // leave the feedback size unchanged.
      bool flag = this.cipherMode == 5 || this.cipherMode == 7;
      if (flag)
        this.SetFeedbackSize(8);
      else if (this.cipherMode == 2 || this.cipherMode == 3)
        this.SetFeedbackSize(this.GetBlockSize());
    }

    /// <summary>
    /// Applies only while the FIPS API flag is on. In that case only algorithm 0 is accepted, modes
    /// 4 and 2 are rejected, and a key password must use one of the listed names, compared
    /// case-insensitively. All failures use code 501.
    /// </summary>
    internal void ValidateFipsCompliance() {
      if (!CipherBase.UseFipsCompliantApi)
        return;
      if (this.algorithmId != 0)
        throw new CryptoException(501, "This algorithm is not FIPS compliant.");
      if (this.cipherMode == 4 || this.cipherMode == 2)
        throw new CryptoException(501, "CTS and OFB are not supported in FIPS compliant mode.");
      if (this.keyPassword.GetLength() <= 0 || this.keyPasswordAlgorithm.EqualsIgnoreCase("HMAC-SHA1") || (this.keyPasswordAlgorithm.EqualsIgnoreCase("HMAC-SHA256") || this.keyPasswordAlgorithm.EqualsIgnoreCase("HMAC-SHA384")) || (this.keyPasswordAlgorithm.EqualsIgnoreCase("HMAC-SHA512") || this.keyPasswordAlgorithm.EqualsIgnoreCase("SHA1")))
        return;
      DataBuffer message = new DataBuffer();
      message.Format("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", this.keyPasswordAlgorithm.GetString());
      message.Append("SHA1, ");
      message.Append("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
      throw new CryptoException(501, message.GetString());
    }

    /// <summary>
    /// Accumulates the bytes processed. The percentage is capped at 100 and is -1 when the total is
    /// unknown or zero. For example, 524288 of 1048576 bytes gives 50.
    /// </summary>
    public virtual void ReportProgress(long bytes) {
      if (bytes <= 0L)
        return;
      this.processedBytes += bytes;
      int percent = -1;
      if (this.totalBytes > 0L) {
        percent = (int)(this.processedBytes * 100L / this.totalBytes);
        if (percent > 100)
          percent = 100;
      }
      this.OnProgress(this.processedBytes, percent);
    }

    /// <summary>
    /// Errors are forwarded only to a listener that implements IProgressListener. Without one they
    /// are dropped silently.
    /// </summary>
    public override void FireError(int code, string description) {
      bool flag = this.progressListener == null;
      if (flag)
        return;
      this.progressListener.OnError(code, description);
    }

    public virtual void OnProgress(long bytesProcessed, int percent) {
      bool flag = this.progressListener == null;
      if (flag)
        return;
      this.progressListener.OnProgress(bytesProcessed, percent);
    }
  }
}
