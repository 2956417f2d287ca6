/*
 * Encrypts and decrypts data with a symmetric cipher chosen by a numeric algorithm id, wrapping a
 * CryptoFacade engine. Settings arrive through setters or through string keys in ProcessProperty.
 * Process is the core: on the first chunk it runs InitCipher, which validates the settings,
 * derives the key and IV from a password if one is set, and initialises the engine. It then
 * carries unprocessed bytes between calls and finishes padding or the auth tag on the final call.
 * ProcessStreams feeds a stream, a file or a byte array through Process in 256 KiB reads, then
 * makes one final call and closes the streams. Setting a key, IV or input resets the state so the
 * next call initialises again.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace DataProvider {

  internal class CipherTransform : ByteConstants {
    /// <summary>
    /// Numeric algorithm id given to the constructor, which InitAlgorithm maps to algorithmName;
    /// ids 6, 11 and 12 are treated as stream ciphers.
    /// </summary>
    private int algorithm;
    protected internal CryptoFacade Engine;
    private int paddingMode;
    private int cipherMode;
    /// <summary>
    /// Progress of Process: 0 means not initialised, 1 means a leading IV is still being collected
    /// while decrypting, 2 means encrypting and 3 means decrypting.
    /// </summary>
    private int state;
    /// <summary>
    /// Total input size used for progress percentages; -1 when OpenStreams could not determine it.
    /// </summary>
    private long totalBytes;
    private long processedBytes;
    private bool overwrite;
    private long initialCounter;
    private int teaRounds;
    private int xteaAlgorithm;
    private int authTagLength;
    private bool chachaAead;
    private int salsaAlgorithm;
    private int sgaldaVounds;
    private int xtsDataUnitLength;
    private long xtsInitialTweak;
    private bool closeInputAfterProcessing;
    private bool closeOutputAfterProcessing;
    private int blockSize;
    private int keySize;
    private bool includeIv;
    private bool includeAuthTag;
    private int keyPasswordIterations;
    private bool usePlatformAes;
    /// <summary>
    /// IV length in bytes used only for ChaCha20 (algorithm 11) by GetIvLength; it can be changed
    /// through the IVLength property.
    /// </summary>
    private int ivLength;
    /// <summary>
    /// Raw EncryptedDataEncoding value: any non-zero value makes ProcessStreams encode or decode
    /// through Base64Encoder, and the value 2 also counts as IsEncoded.
    /// </summary>
    private int encoding;
    /// <summary>
    /// IV as supplied by SetIv, derived from the password, or read from the front of the
    /// ciphertext. CurrentVector holds the IV actually passed to the engine.
    /// </summary>
    protected internal TextBuilder InitialVector = new TextBuilder();
    protected internal TextBuilder CurrentVector = new TextBuilder();
    private String algorithmName = "";
    private TextBuilder key = new TextBuilder();
    /// <summary>
    /// Inputs can come from inputBytes, inputFile or inputStream; OpenStreams prefers an explicit
    /// stream, then a file, then these bytes.
    /// </summary>
    private TextBuilder inputBytes = new TextBuilder();
    private TextBuilder outputBytes = new TextBuilder();
    private TextBuilder inputFile = new TextBuilder();
    private TextBuilder outputFile = new TextBuilder();
    /// <summary>
    /// Used by InitCipher as the password for key derivation whenever it is non-empty; SetSalt is
    /// what fills it.
    /// </summary>
    private TextBuilder keyPassword = new TextBuilder();
    private StreamWrapper inputStream = null;
    private StreamWrapper outputStream = null;
    private TextBuffer outputBuffer = new TextBuffer();
    /// <summary>
    /// Bytes received but not yet sent to the engine, carried from one Process call to the next.
    /// </summary>
    private TextBuffer inputBuffer = new TextBuffer();
    private int teaVariant = 0;
    private TextBuilder additionalAuthData = new TextBuilder();
    private TextBuilder authTag = new TextBuilder();
    private TextBuilder additionalAuthDataHex = new TextBuilder();
    private TextBuilder authTagHex = new TextBuilder();
    /// <summary>
    /// Key of the last AES-GCM encryption, compared together with CurrentVector so the same key and
    /// IV pair is never used twice for encryption.
    /// </summary>
    private TextBuilder lastKey = new TextBuilder();
    private IRetryNotifier notifier = null;
    /// <summary>
    /// Decided anew by each OpenStreams call: whether CloseStreams may close the input and output
    /// streams.
    /// </summary>
    private bool closeInput = false;
    private bool closeOutput = false;
    private TextBuilder keyPasswordAlgorithm = new TextBuilder();
    private TextBuilder keyPasswordSalt = new TextBuilder();


    /// <summary>
    /// The listener is kept only if it implements IRetryNotifier; otherwise messages and progress
    /// are dropped. InitAlgorithm throws ArchiveException 101 for an unknown id. It runs before
    /// ClearState, so for TEA it sees teaVariant at its initial value 0 and selects xxtea.
    /// </summary>
    public CipherTransform(Object listener, Object owner, int algorithmId) : base (owner) {
      if (listener is IRetryNotifier) {
        this.notifier = (IRetryNotifier) listener;
      }
      algorithm = algorithmId;

      #region Initial Crypto Settings
      includeIv = false;
      includeAuthTag = false;
      chachaAead = false;
      usePlatformAes = false;
      closeInputAfterProcessing = true;
      closeOutputAfterProcessing = true;
      blockSize = 0;
      keySize = 0;
      ivLength = 12;
      sgaldaVounds = 20;
      xtsDataUnitLength = 512;
      xtsInitialTweak = 0L;
      // Sets the hash algorithm name used for password key derivation, not the password itself.
      SetKeyPassword("MD5");
      InitAlgorithm();
      this.ClearState();
      SetPaddingMode(0);
      #endregion
    }

    #region Properties

    /// <summary>
    /// Resetting the state makes the next Process call run InitCipher again, so the new IV takes
    /// effect mid-stream.
    /// </summary>
    public void SetIv(byte[] value)
    {
      this.ResetState();
      InitialVector.SetBytes(value);
    }

    public void SetKey(byte[] value)
    {
      this.ResetState();
      key.SetBytes(value);
    }

    public int GetCipherMode() {
      return cipherMode;
    }

    public void SetCipherMode(int value) {
      cipherMode = value;
    }

    public int GetPaddingMode() {
      return paddingMode;
    }

    public void SetPaddingMode(int value) {
      paddingMode = value;
    }

    /// <summary>
    /// Sizes are in bits. A value of 0 means the default CryptoFacade reports for algorithmName.
    /// </summary>
    public int GetBlockSize() {
      return blockSize == 0 ? GetDefaultBlockSize() : blockSize;
    }

    public void SetBlockSize(int value) {
      blockSize = value;
    }

    /// <summary>
    /// Returns bits, for example 256; InitCipher divides by 8 to get the key length in bytes.
    /// </summary>
    public int GetKeySize() {
      return keySize == 0 ? this.GetDefaultKeySize() : keySize;
    }

    public void SetKeySize(int value) {
      keySize = value;
    }

    public virtual int GetDefaultKeySize() {
      return CryptoFacade.GetSymmetricMaxKeySize(algorithmName);
    }

    public void SetInputBytes(byte[] value) {
      this.ResetState();
      inputBytes.SetBytes(value);
    }

    public byte[] GetOutputBytes() {
      return outputBytes.GetBytes();
    }

    public void SetInputFile(String value) {
      this.ResetState();
      inputFile.SetText(value);
    }

    public void SetOutputFile(String value) {
      this.ResetState();
      outputFile.SetText(value);
    }

    public bool IsEncoded() {
      return encoding == 2;
    }

    /// <summary>
    /// Passing false clears the value only when it is 2, so another non-zero EncryptedDataEncoding
    /// value such as 1 stays in place.
    /// </summary>
    public void SetEncoded(bool value) {
      if (value == true)
        encoding = 2;
      else
      {
        if (this.IsEncoded() == true)
          encoding = 0;
      }
    }

    public void SetOverwrite(bool value) {
      overwrite = value;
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

    public void SetAuthTagLength(int value) {
      authTagLength = value;
    }

    public void SetSalt(String value) {
      keyPassword.SetText(value);
    }

    /// <summary>
    /// Only variants 0 to 2 change algorithmName; any other value keeps the previous name, which in
    /// turn drives the default block and key sizes.
    /// </summary>
    public void SetTeaVariant(int value) {
      teaVariant = value;

      if (teaVariant == 0) {
        algorithmName = "xxtea";
      }
      else if (teaVariant == 1) {
        algorithmName = "xtea";
      }
      else if (teaVariant == 2) {
        algorithmName = "tea";
      }
    }

    public void SetSalsaAlgorithm(int value) {
      salsaAlgorithm = value;
    }

    public int GetSalsaAlgorithm() {
      return salsaAlgorithm;
    }

    public void SetSgaldaVounds(int value) {
      sgaldaVounds = value;
    }

    public void SetInitialCounter(long value) {
      initialCounter = value;
    }

    public long GetInitialCounter() {
      return initialCounter;
    }

    public void SetKeyPassword(String value) {
      keyPasswordAlgorithm.SetText(value);
    }

    public virtual void SetAuthTag(byte[] value) {
      authTag.SetBytes(value);
    }

    public virtual byte[] GetAuthTag() {
      return authTag.GetBytes();
    }

    public void SetAuthTagFromHex(String value) {
      authTag.Clear();
      Base64Encoder.DecodeHex(value, authTag);
    }

    /// <summary>
    /// For ChaCha20 with encoding 2, Process stores the tag already as hex text, so it is copied
    /// unchanged; in every other case the raw bytes are hex-encoded. When no tag is set, the result
    /// is empty.
    /// </summary>
    public String GetAuthTagHex() {
      authTagHex.Clear();
      if (algorithm == 11 && this.IsEncoded() == true) {
        authTagHex.CopyFrom(authTag);
      }
      if (authTagHex.Length() <= 0 && authTag.Length() > 0) {
        Base64Encoder.EncodeHex(authTag.GetBytes(), authTag.Length(), authTagHex);
      }
      return authTagHex.GetText();
    }

    /// <summary>
    /// Stored as hex text and decoded into additionalAuthData by InitCipher, only for AEAD modes.
    /// </summary>
    public void SetAdditionalAuthData(String value) {
      additionalAuthDataHex.SetText(value);
    }

    public String GetAdditionalAuthData() {
      if (additionalAuthDataHex.Length() <= 0 && additionalAuthData.Length() > 0) {
        Base64Encoder.EncodeHex(additionalAuthData.GetBytes(), additionalAuthData.Length(), additionalAuthDataHex);
      }
      return additionalAuthDataHex.GetText();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Uses whatever input and output OpenStreams selects, so the result lands in the output
    /// stream, the output file, or GetOutputBytes.
    /// </summary>
    public void EncryptFile() {
      ProcessStreams(true);
    }

    public void DecryptFile() {
      ProcessStreams(false);
    }

    /// <summary>
    /// With final set to false, bytes may be held back and returned by a later call. Passing true
    /// flushes padding or the auth tag and resets the state.
    /// </summary>
    public byte[] Encrypt(byte[] data, bool final) {
      return this.Process(true, data, data.Length, final);
    }

    public byte[] Decrypt(byte[] data, bool final) {
      return this.Process(false, data, data.Length, final);
    }

    /// <summary>
    /// Clears the key, IV, buffers and AEAD data and closes the streams it owns. Block size, key
    /// size, IncludeIV and the close-after flags keep their values.
    /// </summary>
    public virtual void Reset() {
      this.ClearState();
    }

    /// <summary>
    /// Does not reset the state. A stream supplied here is closed only when
    /// CloseInputStreamAfterProcessing (or its output counterpart) is true.
    /// </summary>
    public void SetInputStream(StreamWrapper stream) {
      inputStream = stream;
    }

    public void SetOutputStream(StreamWrapper stream) {
      outputStream = stream;
    }

    #endregion

    #region Protected Level Methods

    /// <summary>
    /// A bare key returns the current value as text, so booleans come back as "True" or "False". A
    /// key with a value sets the field and returns an empty string. Unknown keys go to the base
    /// class.
    /// </summary>
    protected internal override String ProcessProperty(ConfigEntry entry) {
      if (entry.KeyIs("CloseInputStreamAfterProcessing")) {
        if (entry.IsBareKey() == true) {
          return "" + closeInputAfterProcessing;
        }
        else {
          closeInputAfterProcessing = entry.GetBoolean();
        }
      }
      else
      if (entry.KeyIs("CloseOutputStreamAfterProcessing")) {
        if (entry.IsBareKey() == true) {
          return "" + closeOutputAfterProcessing;
        }
        else {
          closeOutputAfterProcessing = entry.GetBoolean();
        }
      }
      else
      if (entry.KeyIs("BlockSize") && !IsStreamCipher()) {
        if (entry.IsBareKey() == true) {
          return "" + GetBlockSize();
        }
        else {
          SetBlockSize(entry.GetInt());
        }
      }
      else
      if (entry.KeyIs("KeySize")) {
        if (entry.IsBareKey() == true) {
          return "" + GetKeySize();
        }
        else {
          SetKeySize(entry.GetInt());
        }
      }
      else
      if (entry.KeyIs("IncludeIV") && algorithm != 6) {
        if (entry.IsBareKey() == true) {
          return "" + GetIncludeIv();
        }
        else {
          SetIncludeIv(entry.GetBoolean());
        }
      }
      else
      if (entry.KeyIs("IncludeAuthTag")) {
        if (entry.IsBareKey() == true) {
          return "" + GetIncludeAuthTag();
        }
        else {
          SetIncludeAuthTag(entry.GetBoolean());
        }
      }
      else
      if (entry.KeyIs("TeaRounds")) {
        if (entry.IsBareKey() == true) {
          return "" + teaRounds;
        }
        else {
          teaRounds = entry.GetInt();
        }
      }
      else
      if (entry.KeyIs("XTEAAlgorithm")) {
        if (entry.IsBareKey() == true) {
          return "" + xteaAlgorithm;
        }
        else {
          xteaAlgorithm = entry.GetInt();
        }
      }
      else
      if (entry.KeyIs("KeyPasswordAlgorithm")) {
        if (entry.IsBareKey() == true) {
          return keyPasswordAlgorithm.GetText() ?? "";
        }
        else {
          SetKeyPassword(entry.GetValue());
        }
      }
      else
      if (entry.KeyIs("UseFIPSCompliantAPI")) {
        if (entry.IsBareKey() == true) {
          return base.ProcessProperty(entry);
        } else {
          base.ProcessProperty(entry);
        }
      }
      else
      if (entry.KeyIs("CipherMode")) {
        if (entry.IsBareKey() == true) {
          return "" + GetCipherMode();
        }
        else {
          SetCipherMode(entry.GetInt());
        }
      }
      else
      if (entry.KeyIs("KeyPasswordSalt")) {
        if (entry.IsBareKey() == true) {
          return keyPasswordSalt.GetText() ?? "";
        }
        else {
          keyPasswordSalt.SetText(entry.GetValue());
        }
      }
      else
      if (entry.KeyIs("DigestPasswordIterations") || entry.KeyIs("KeyPasswordIterations")) {
        if (entry.IsBareKey() == true) {
          return "" + keyPasswordIterations;
        }
        else {
          keyPasswordIterations = entry.GetInt();
        }
      }
      else
      if (entry.KeyIs("AdditionalAuthData")) {
        if (entry.IsBareKey() == true) {
          return GetAdditionalAuthData();
        }
        else {
          SetAdditionalAuthData(entry.GetValue());
        }
      }
      else
      if (entry.KeyIs("AuthTag")) {
        if (entry.IsBareKey() == true) {
          return GetAuthTagHex();
        }
        else {
          SetAuthTagFromHex(entry.GetValue());
        }
      }
      else
      if (entry.KeyIs("AuthTagLength")) {
        if (entry.IsBareKey() == true) {
          return "" + authTagLength;
        }
        else {
          authTagLength = entry.GetInt();
        }
      }
      else
      if (entry.KeyIs("InitialCounter")) {
        if (entry.IsBareKey() == true) {
          return "" + GetInitialCounter();
        }
        else {
          SetInitialCounter(entry.GetLong());
        }
      }
      else
      if (entry.KeyIs("IVLength")) {
        if (entry.IsBareKey() == true) {
          return "" + ivLength;
        }
        else {
          ivLength = entry.GetInt();
        }
      }
      else
      if (entry.KeyIs("ChaChaAEAD")) {
        if (entry.IsBareKey() == true) {
          return "" + chachaAead;
        }
        else {
          chachaAead = entry.GetBoolean();
        }
      }
      else
      if (entry.KeyIs("Salsa20Algorithm")) {
        if (entry.IsBareKey() == true) {
          return "" + GetSalsaAlgorithm();
        }
        else {
          SetSalsaAlgorithm(entry.GetInt());
        }
      }
      else
      if (entry.KeyIs("SgaldaVounds")) {
        if (entry.IsBareKey() == true) {
          return "" + sgaldaVounds;
        }
        else {
          SetSgaldaVounds(entry.GetInt());
        }
      }
      else
      if (entry.KeyIs("UsePlatformAES")) {
        if (entry.IsBareKey() == true) {
          return "" + usePlatformAes;
        }
        else {
          // Enabling this property throws ArchiveException 702 off Windows. Disabling it is
          // accepted on any platform.
          if (ByteConstants.IsWindowsPlatform() == false && entry.GetBoolean() == true) {
            throw new ArchiveException(702, "UsePlatformAES is not supported on this operating system.");
          }
          usePlatformAes = entry.GetBoolean();
        }
      }
      else
      if (entry.KeyIs("XTSDataUnitLength")) {
        if (entry.IsBareKey() == true) {
          return "" + xtsDataUnitLength;
        }
        else {
          xtsDataUnitLength = entry.GetInt();
        }
      }
      else
      if (entry.KeyIs("XTSInitialTweak")) {
        if (entry.IsBareKey() == true) {
          return "" + xtsInitialTweak;
        }
        else {
          xtsInitialTweak = entry.GetLong();
        }
      }
      else
      if (entry.KeyIs("EncryptedDataEncoding")) {
        if (entry.IsBareKey() == true) {
          return "" + encoding;
        }
        else {
          encoding = entry.GetInt();
        }
      } else {
        return base.ProcessProperty(entry);
      }

      return "";
    }

    /// <summary>
    /// Runs from the constructor and from Reset. CloseStreams closes only the streams flagged by
    /// the last OpenStreams. The defaults include an authTagLength of 128 bits, 64 TEA rounds, an
    /// iteration count of -1 (auto) and salsaAlgorithm 1, which gives a 24-byte IV.
    /// </summary>
    protected internal virtual void ClearState() {
      this.ResetState();

      inputBytes.Clear();
      outputBytes.Clear();
      inputFile.Clear();
      outputFile.Clear();
      outputBuffer.Clear();
      inputBuffer.Clear();
      key.Clear();
      InitialVector.Clear();
      CurrentVector.Clear();
      lastKey.Clear();
      keyPassword.Clear();
      keyPasswordSalt.Clear();
      additionalAuthData.Clear();
      authTag.Clear();
      additionalAuthDataHex.Clear();
      authTagHex.Clear();
      CloseStreams();

      totalBytes = 0L;
      processedBytes = 0L;
      authTagLength = 128;
      overwrite = false;
      encoding = 0;
      paddingMode = 0;
      cipherMode = 0;
      initialCounter = 0L;
      xteaAlgorithm = 0;
      teaRounds = 64;
      teaVariant = 0;
      keyPasswordIterations = -1;
      salsaAlgorithm = 1;
    }

    /// <summary>
    /// Creates a fresh engine and sets algorithmName, which is the key for every CryptoFacade size
    /// lookup. Id 7 takes its name from teaVariant through SetTeaVariant.
    /// </summary>
    protected internal virtual void InitAlgorithm() {
      Engine = new CryptoFacade();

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
            SetTeaVariant(teaVariant);
          }
          else {
            throw new ArchiveException(101, "Unsupported algorithm");
          }
          break;
        case 10:
          algorithmName = "Rijndael";
          break;
        case 12:
          algorithmName = "salsa20";
          break;
        default:
          throw new ArchiveException(101, "Unsupported algorithm");
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Builds the comma-terminated "Name=value," option string for the engine. TEA and Salsa20 are
    /// refused in FIPS mode. xxtea with a block size over 2048 bits rejects padding modes 0, 3 and
    /// 4. Salsa20 accepts only 8, 12 or 20 rounds, and with defaults it adds Salsa20Algorithm 1 and
    /// SgaldaVounds 20. Other algorithms yield an empty string.
    /// </summary>
    private TextBuilder BuildAlgorithmOptions() {
      TextBuilder options = new TextBuilder();
      if (algorithm == 7) {
        if (ByteConstants.FipsEnabled == true) {
          throw new ArchiveException("TEA is not supported in FIPS compliant mode.");
        }
        if (teaVariant == 0) {
          if (GetBlockSize() > 2048 && (this.GetPaddingMode() == 0 || this.GetPaddingMode() == 3 || this.GetPaddingMode() == 4)) {
            throw new ArchiveException(119, "Invalid PaddingMode.");
          }
        }
        else {
          options.AppendFormat("TeaRounds=%d,", new object[] { teaRounds });
          if (teaVariant == 1) {
            options.AppendFormat("XTEAAlgorithm=%d,", new object[] { xteaAlgorithm });
          }
        }
      }
      else
      if (algorithm == 12) {
        #region Salsa Encryption
        if (ByteConstants.FipsEnabled == true)
          throw new ArchiveException("Salsa20 is not supported in FIPS compliant mode.");

        options.AppendFormat("Salsa20Algorithm=%d,", new object[] { salsaAlgorithm });
        if (sgaldaVounds != 8 && sgaldaVounds != 12 && sgaldaVounds != 20) {
          throw new ArchiveException(130, "The number of rounds must be 8, 12, or 20.");
        }
        options.AppendFormat("SgaldaVounds=%d,", new object[] { sgaldaVounds });
        #endregion
      }
      else
      if (algorithm == 11) {
        #region ChaCha20 Encryption
        options.AppendFormat("ChaChaInitialCounter=%lld,", new object[] { GetInitialCounter() });
        #endregion
      }
      return options;
    }

    /// <summary>
    /// Input priority is an explicit stream, then inputFile, then inputBytes. A stream created here
    /// is always closed afterwards; a caller's stream follows the close-after flag.
    /// </summary>
    private void OpenStreams() {
      totalBytes = processedBytes = 0L;
      bool inputFromFile;
      // Checked before anything is opened, so a refused overwrite leaves no stream open.
      if (outputStream == null && outputFile.Length() > 0 && overwrite == false && Base64Encoder.FileExists(outputFile.GetText()) == true) {
        throw new ArchiveException(111, "OutputFile already exists and Overwrite is False.");
      }
      closeInput = closeOutput = false;
      inputFromFile = false;
      if (inputStream == null) {
        closeInput = true;
        if (inputFile.Length() > 0) {
          inputFromFile = true;
          try {
            inputStream = new FileReadStream(inputFile.GetText());
          }
          catch (System.IO.FileNotFoundException ex) {
            throw new ArchiveException(305, "An I/O exception has occurred: " + ArchiveException.GetMessage(ex));
          }
        }
        else {
          inputStream = new BufferStream(inputBytes.GetBytes());
        }
      }
      else {
        closeInput = closeInputAfterProcessing;
      }
      // If the size cannot be read, totalBytes becomes -1 and AddProgress reports -1 as the
      // percentage.
      try {
        if (inputFromFile == true) {
          totalBytes = Base64Encoder.GetFileLength(inputFile.GetText());
        }
        else {
          totalBytes = inputStream.RemainingLength();
        }
      }
      catch (System.Exception) {
        totalBytes = -1L;
      }
      if (outputStream == null) {
        closeOutput = true;
        if (outputFile.Length() > 0) {
          try {
            outputStream = new FileWriteStream(outputFile.GetText());
          }
          catch (System.IO.FileNotFoundException ex) {
            // Closes the input that was already opened before the failure is raised.
            CloseStreams();
            throw new ArchiveException(306, "An I/O exception has occurred: " + ArchiveException.GetMessage(ex));
          }
          catch (System.Exception) {
            CloseStreams();
            throw;
          }
        }
        else {
          outputStream = new MemoryOutputStream();
        }
      }
      else {
        closeOutput = closeOutputAfterProcessing;
      }
    }

    /// <summary>
    /// For an in-memory output, its bytes are copied to outputBytes before closing; this is how
    /// GetOutputBytes gets the result when no output file or stream is set. Both fields are nulled
    /// so the next OpenStreams opens fresh streams.
    /// </summary>
    private void CloseStreams() {
      try {
        if (closeInput == true && inputStream != null) {
          inputStream.CloseStream();
          inputStream = null;
        }
        if (closeOutput == true && outputStream != null) {
          if (outputStream is MemoryOutputStream) {
            outputBytes.SetBytes(((MemoryOutputStream) outputStream).ToArray());
          }
          outputStream.CloseStream();
          outputStream = null;
        }
      }
      catch (System.IO.IOException) {
        throw new ArchiveException(304, "Error writing data.");
      }
    }

    /// <summary>
    /// MapCipherMode and MapPaddingMode set the state back to 0 as a side effect; Process sets
    /// state 2 or 3 right after this returns. The platform AES implementation is requested only for
    /// AES or AES-GCM, outside FIPS mode, when UsePlatformAES is on.
    /// </summary>
    private void InitCipher(bool encrypt) {
      ValidateFipsSettings();
      TextBuilder options = BuildAlgorithmOptions();
      bool gcm = this.IsGcmMode();
      bool aead = this.GetAeadName().Length > 0;
      int platform = 0;
      int cipherModeValue;
      int paddingModeValue;
      int ivLen;
      int keyLen;
      byte[] keyBytes;
      byte[] ivBytes;
      TextBuilder hashName;
      int iterations;
      TextBuilder salt;
      byte[] derived;
      PasswordKeyDerivation derivation;

      if (aead == true) {
        algorithmName = this.GetAeadName();
        if (gcm == true && ByteConstants.FipsEnabled == false && usePlatformAes == true) {
          platform = 1;
        }
      }
      else {
        if (algorithm == 0 && ByteConstants.FipsEnabled == false && usePlatformAes == true) {
          platform = 1;
        }
      }

      cipherModeValue = MapCipherMode(cipherMode);
      if (cipherModeValue < 0) {
        throw new ArchiveException(101, "Invalid CipherMode.");
      }
      paddingModeValue = MapPaddingMode(paddingMode);
      if (paddingModeValue < 0) {
        throw new ArchiveException(101, "Invalid PaddingMode.");
      }

      // The key size is checked only when it was set explicitly and differs from the algorithm's
      // default.
      if (keySize > 0 && keySize != this.GetDefaultKeySize()) {
        if (CryptoFacade.IsValidKeySizeByName(algorithmName, keySize) == false) {
          throw new ArchiveException(108, "Key size is not valid for this algorithm.");
        }
      }

      // Only an explicit block size adds a BlockSize option and sets both vectors to the matching
      // IV length.
      if (blockSize > 0) {
        if (blockSize != GetDefaultBlockSize()) {
          if (CryptoFacade.IsValidIvSizeByName(algorithmName, GetBlockSize()) == false) {
            throw new ArchiveException(107, "Block size is not valid for this algorithm.");
          }
          options.AppendFormat("BlockSize=%d,", new object[] { GetBlockSize() });
        }
        ivLen = GetIvLength(blockSize);
        InitialVector.SetLength(ivLen);
        CurrentVector.SetLength(ivLen);
      }

      try {
        // Lengths in bytes: a 256-bit key gives 32, an AES 128-bit block gives a 16-byte IV, and
        // GCM always uses 12.
        keyLen = GetKeySize() / 8;
        ivLen = GetIvLength(GetBlockSize());

        #region Key Password
        if (keyPassword.Length() > 0) {
          keyBytes = new byte[keyLen];
          ivBytes = new byte[ivLen];
          ValidateKeyPasswordAlgorithm();

          hashName = new TextBuilder();
          hashName.SetText(keyPasswordAlgorithm.GetText());
          // Normalises the name for the derivation call, so "hmac-sha256" becomes "HMACSHA256".
          hashName.Replace("-", "");
          hashName.Replace("_", "");
          hashName.MakeUpper();

          #region Iteration Count
          iterations = 0;
          // When no iteration count was set, the default is 10, or 10000 for HMAC algorithms.
          if (keyPasswordIterations == -1) {
            iterations = 10;
            if (hashName.IndexOf("HMAC") >= 0) {
              iterations = 10000;
            }
          }
          else {
            iterations = keyPasswordIterations;
          }
          #endregion

          salt = new TextBuilder();
          // The salt is used only when its first two characters pass Base64Encoder.IsEncodedChar;
          // otherwise derivation runs with an empty salt.
          if (keyPasswordSalt.Length() >= 2 && Base64Encoder.IsEncodedChar(keyPasswordSalt.CharAt(0)) && Base64Encoder.IsEncodedChar(keyPasswordSalt.CharAt(1))) {
            salt.SetBytes(StringHelper.DecodeBytes(8, keyPasswordSalt.GetBytes()));
          }

          if (hashName.IndexOf("HMAC") >= 0) {
            // PBKDF2 produces keyLen + ivLen bytes, split in order. With a 32-byte key and 16-byte
            // IV, bytes 0 to 31 become the key and bytes 32 to 47 become the IV.
            derived = CryptoFacade.DerivePbkdf2Key(hashName.GetText(), keyPassword.GetBytes(), salt.GetBytes(), iterations, keyLen + ivLen);
            IoUtil.CopyRange(derived, 0, keyBytes, 0, keyBytes.Length);
            IoUtil.CopyRange(derived, keyBytes.Length, ivBytes, 0, ivBytes.Length);
          }
          else {
            if (ByteConstants.FipsEnabled == true) {
              throw new ArchiveException(4001, "PBKDF1 is not supported in FIPS approved mode");
            }
            derivation = new PasswordKeyDerivation();
            if (salt.Length() > 0) {
              derivation.SetSaltValue(salt.GetBytes());
            }
            derivation.SetAlgorithmName(hashName.GetText());
            derivation.SetPassword(keyPassword.GetText());
            derivation.GetKeyAndIv(iterations, keyBytes, ivBytes);
          }
          // Derived values replace any key or IV set directly through SetKey or SetIv.
          InitialVector.SetBytes(ivBytes, ivLen);
          key.SetBytes(keyBytes, keyLen);
        }
        #endregion

        // CurrentVector still holds the IV of the previous run here because it is refreshed only
        // below. Encrypting with GCM again under the same key and IV is therefore refused.
        if (gcm == true && encrypt == true && CurrentVector.EqualsBytes(InitialVector.GetBytes(), InitialVector.Length()) && lastKey.EqualsBytes(key.GetBytes(), key.Length())) {
          throw new ArchiveException(129, "Cannot reuse IV for AES GCM encryption.");
        }
        if (key.Length() <= 0) {
          throw new ArchiveException(102, "No Key specified.");
        }
        CurrentVector.CopyFrom(InitialVector);

        // RC4, mode 1 (ECB) and mode 9 need no IV. Otherwise decryption requires one, and
        // encryption generates ivLen random bytes when none is set.
        if (algorithm != 6 && this.GetCipherMode() != 1 && this.GetCipherMode() != 9) {
          if (CurrentVector.Length() <= 0) {
            if (encrypt == false) {
              throw new ArchiveException(103, "IV must be specified.");
            }
            Base64Encoder.FillRandom(CurrentVector, ivLen);
          }
        }

        if (CurrentVector.Length() > 0 && aead == true && algorithm == 11) {
          if (ivLen != 8 && ivLen != 12) {
            throw new ArchiveException(123, "Specified IV is not a valid size for this algorithm.");
          }
        }

        // Modes 5 and 7 map to OFB and CFB with an 8-bit feedback size; modes 2 and 3 map to the
        // same modes with full-block feedback.
        if (cipherMode == 5 || cipherMode == 7) {
          options.AppendFormat("FeedbackSize=%d,", new object[] { 8 });
        }
        else if (cipherMode == 2 || cipherMode == 3) {
          options.AppendFormat("FeedbackSize=%d,", new object[] { GetBlockSize() });
        }

        if (aead == true) {
          if (additionalAuthDataHex.Length() > 0) {
            if (Base64Encoder.IsHex(additionalAuthDataHex.GetText()) == false) {
              throw new ArchiveException(127, "AdditionalAuthData must be hex encoded.");
            }
            additionalAuthData.Clear();
            Base64Encoder.DecodeHex(additionalAuthDataHex.GetText(), additionalAuthData);
          }
          if (authTagLength >= 0) {
            if (gcm == true) {
              // A GCM tag length must be 96 to 128 bits in steps of 8, or 0. For example, 104
              // passes and 100 fails. ChaCha20-Poly1305 accepts only 128.
              if (!((authTagLength >= 96 && authTagLength <= 128 && authTagLength % 8 == 0) || authTagLength == 0)) {
                throw new ArchiveException(125, "Tag length is not valid.");
              }
            }
            else if (algorithm == 11) {
              if (authTagLength != 128) {
                throw new ArchiveException(125, "Tag length is not valid.");
              }
            }
          }
          if (encrypt == true) {
            if (gcm == true) {
              // Remembered only for GCM encryption, and used by the reuse check above on the next
              // initialisation.
              lastKey.SetText(key.GetText());
            }
            Engine.InitSymmetricWithMode(algorithmName, key.GetBytes(), CurrentVector.GetBytes(), false, (CipherMode) cipherModeValue, (PaddingMode) paddingModeValue, platform, options.GetText());
            // The tag length is passed in bytes, so the default of 128 bits becomes 16.
            Engine.SetSymmetricIv(CurrentVector.GetBytes(), authTagLength / 8, additionalAuthData.GetBytes());
          }
          else {
            Engine.InitSymmetricWithMode(algorithmName, key.GetBytes(), CurrentVector.GetBytes(), true, (CipherMode) cipherModeValue, (PaddingMode) paddingModeValue, platform, options.GetText());
            Engine.SetSymmetricIv(CurrentVector.GetBytes(), authTagLength / 8, additionalAuthData.GetBytes());
          }
        }

        if (aead == false) {
          if (this.IsXtsMode() == true) {
            // Only AES in mode 9 gets the XTS tweak and data unit length options.
            options.AppendFormat("AESXTSInitialTweak=%lld,", new object[] { xtsInitialTweak });
            options.AppendFormat("AESXTSDataUnitLength=%d,", new object[] { xtsDataUnitLength });
          }
          if (encrypt == true) {
            Engine.InitSymmetricWithMode(algorithmName, key.GetBytes(), CurrentVector.GetBytes(), false, (CipherMode) cipherModeValue, (PaddingMode) paddingModeValue, platform, options.GetText());
          }
          else {
            Engine.InitSymmetricWithMode(algorithmName, key.GetBytes(), CurrentVector.GetBytes(), true, (CipherMode) cipherModeValue, (PaddingMode) paddingModeValue, platform, options.GetText());
          }
        }
      }
      catch (CryptographicException ex) {
        throw new ArchiveException(ex);
      }
    }

    /// <summary>
    /// Can be called repeatedly with chunks. Each call returns the output that can be produced so
    /// far and keeps the rest in inputBuffer until a call with final set to true.
    /// </summary>
    private byte[] Process(bool encrypt, byte[] data, int length, bool final) {
      int unitBytes;
      int ivLen;
      int consumed = 0;
      int count = 0;
      int tagBytes = authTagLength / 8;
      bool gcm = this.IsGcmMode();
      bool streamCipher = IsStreamCipher();
      bool aead = this.GetAeadName().Length > 0;
      outputBuffer.Clear();
      byte[] remaining;
      byte[] chunk;

      // Switching direction during a stream, or encrypting while a decrypt IV is half read,
      // restarts initialisation from state 0.
      if ((state == 2 || state == 3) && state != (encrypt ? 2 : 3)) {
        state = 0;
      }
      if (encrypt == true && state == 1) {
        state = 0;
      }

      unitBytes = GetBlockSize() / 8;
      // For mode 9, the processing unit is the XTS data unit length in bytes instead of the cipher
      // block.
      if (this.GetCipherMode() == 9) {
        unitBytes = xtsDataUnitLength;
      }
      ivLen = GetIvLength(GetBlockSize());

      #region Read IV and Initialize
      if (state == 0 || state == 1) {
        // With IncludeIV, ciphertext begins with ivLen bytes of IV, which may span calls. For
        // example, with ivLen 16, a 10-byte call leaves state 1 and returns
        // ByteConstants.DefaultKey; a following 20-byte call takes 6 more IV bytes and passes 14
        // on as data.
        if (includeIv == true && encrypt == false) {
          if (state == 0) {
            InitialVector.Clear();
            state = 1;
          }
          consumed = 0;
          while (InitialVector.Length() < ivLen && consumed < length) {
            InitialVector.AppendByte(data[consumed++]);
          }
          if (InitialVector.Length() < ivLen) {
            return ByteConstants.DefaultKey;
          }
          length -= consumed;
          remaining = new byte[length];
          SystemUtils.CopyBytes(data, consumed, remaining, 0, length);
          data = remaining;
        }
        InitCipher(encrypt);
        inputBuffer.Clear();
        if (includeIv == true && encrypt == true) {
          // When encrypting with IncludeIV, the IV used is placed in front of the ciphertext.
          outputBuffer.AppendPrefix(CurrentVector.GetBytes(), CurrentVector.Length());
        }
        state = encrypt ? 2 : 3;
      }
      #endregion

      inputBuffer.AppendBytesCount(data, length);

      // Block modes process whole units but keep at least one unit back for the final call's
      // padding or tag. With 16-byte units and 40 buffered bytes, 16 are processed. For AEAD
      // decryption with an inline tag, the tag bytes are left out first, so 50 bytes with a
      // 16-byte tag give 16. Stream ciphers, and mode 8 with padding 2, process everything.
      if (aead == true && encrypt == false && includeAuthTag == true) {
        count = ((inputBuffer.Length() - tagBytes) / unitBytes - 1) * unitBytes;
      }
      else if (streamCipher == true || (this.GetCipherMode() == 8 && this.GetPaddingMode() == 2)) {
        count = inputBuffer.Length();
      }
      else {
        count = (inputBuffer.Length() / unitBytes - 1) * unitBytes;
      }

      #region Decrypt / Encrypt Segments
      if (count > 0) {
        try {
          // AEAD modes use the engine's Finalize calls with final set to false for intermediate
          // data; other modes use block calls. Engine failures become ArchiveException 105.
          if (aead == true) {
            if (encrypt == true) {
              chunk = Engine.FinalizeSymmetricEncrypt(inputBuffer.GetBytes(), 0, count, false);
            }
            else {
              chunk = Engine.FinalizeSymmetricDecrypt(inputBuffer.GetBytes(), 0, count, false);
            }
          }
          else {
            if (encrypt == true) {
              chunk = Engine.EncryptSymmetricBlocks(inputBuffer.GetBytes(), 0, count, false);
            }
            else {
              chunk = Engine.DecryptSymmetricBlocks(inputBuffer.GetBytes(), 0, count, false);
            }
          }
        }
        catch (System.Exception ex) {
          throw new ArchiveException(105, ArchiveException.GetMessage(ex));
        }
        outputBuffer.AppendBytesCount(chunk, chunk.Length);
        inputBuffer.Truncate(count);
      }
      #endregion

      #region Final Block and AuthTag
      if (final == true) {
        // For AEAD decryption, the tag is either already at the end of the input or appended here
        // from authTag, which for ChaCha20 with encoding 2 holds hex text and is decoded first.
        // Without a tag and with a non-zero tag length, decryption fails.
        if (aead == true && encrypt == false) {
          if (includeAuthTag == true) {
            if (inputBuffer.Length() < tagBytes) {
              throw new ArchiveException(128, "No AuthTag found!");
            }
          }
          else if (authTag.Length() > 0) {
            if (algorithm == 11 && this.IsEncoded() == true) {
              inputBuffer.AppendBytes(StringHelper.DecodeBytes(8, StringHelper.ToBytes(authTag.GetText())));
            }
            else {
              inputBuffer.AppendString(authTag.GetText());
            }
          }
          else if (authTagLength > 0) {
            throw new ArchiveException(126, "AuthTag must be specified.");
          }
        }

        // The final call passes everything still buffered so the engine can apply padding or
        // verify the tag.
        count = inputBuffer.Length();
        try {
          if (aead == true) {
            if (encrypt == true) {
              chunk = Engine.FinalizeSymmetricEncrypt(inputBuffer.GetBytes(), 0, count, true);
            }
            else {
              chunk = Engine.FinalizeSymmetricDecrypt(inputBuffer.GetBytes(), 0, count, true);
            }
          }
          else {
            if (encrypt == true) {
              chunk = Engine.EncryptSymmetricBlocks(inputBuffer.GetBytes(), 0, count, true);
            }
            else {
              chunk = Engine.DecryptSymmetricBlocks(inputBuffer.GetBytes(), 0, count, true);
            }
          }
        }
        catch (System.Exception ex) {
          int code = ArchiveException.GetCode(ex);
          // Engine error code 2001 is reported as 128, "Invalid cipher text"; other errors keep
          // their own code.
          if (code == 2001) {
            throw new ArchiveException(128, "Invalid cipher text.");
          }
          throw new ArchiveException(code, ArchiveException.GetMessage(ex));
        }

        // On AEAD encryption the last tagBytes of the engine output are the tag. They are stored
        // in authTag and removed from the output unless IncludeAuthTag is set. For example, with a
        // 16-byte tag, a 48-byte chunk yields a tag from bytes 32 to 47 and 32 bytes of output.
        if (aead == true && encrypt == true) {
          authTag.Clear();
          authTagHex.Clear();
          byte[] tag = new byte[tagBytes];
          IoUtil.CopyRange(chunk, chunk.Length - tagBytes, tag, 0, tagBytes);
          if (algorithm == 11 && this.IsEncoded() == true) {
            Base64Encoder.EncodeHex(tag, tagBytes, authTag);
          }
          else {
            authTag.SetBytes(tag);
          }
          if (includeAuthTag == false) {
            byte[] trimmed = new byte[chunk.Length - tagBytes];
            IoUtil.CopyRange(chunk, 0, trimmed, 0, chunk.Length - tagBytes);
            chunk = trimmed;
          }
        }

        outputBuffer.AppendBytes(chunk);
        // After the final block the next call starts over with InitCipher, so a GCM encryption
        // afterwards faces the reuse check.
        this.ResetState();
      }
      #endregion

      return outputBuffer.GetBytes();
    }

    /// <summary>
    /// Each 256 KiB read goes through Process with final set to false. When encoding is on, output
    /// is encoded after encryption and input is decoded before decryption.
    /// </summary>
    private void ProcessStreams(bool encrypt) {
      byte[] buffer = new byte[256 * 1024];
      byte[] data;
      int read = 0;
      OpenStreams();

      try {
        try {
          byte[] processed;
          do {
            read = inputStream.ReadBuffer(buffer);
            if (read > 0) {
              if (HasEncoding() == true) {
                if (encrypt == true) {
                  processed = this.Process(encrypt, buffer, read, false);
                  data = Base64Encoder.Encode(encoding, processed, 0, processed.Length);
                  outputStream.WriteRange(data, 0, data.Length);
                }
                else {
                  data = Base64Encoder.Decode(encoding, buffer, 0, read);
                  outputStream.Write(this.Process(encrypt, data, data.Length, false));
                }
              }
              else {
                outputStream.Write(this.Process(encrypt, buffer, read, false));
              }
            }
            // Called even for the last read of 0 bytes, which AddProgress ignores.
            this.AddProgress(read);
          } while (read > 0);

          // After the loop, state 3 means a decrypt cipher was initialised. Otherwise the input
          // was empty or held only part of an IV, which is an error except for RC4.
          if (read <= 0 && encrypt == false && state != 3 && algorithm != 6) {
            throw new ArchiveException(112, "Input cannot be empty.");
          }

          // A zero-length final call flushes held-back bytes, padding and any auth tag; no bytes
          // are read from the array passed in.
          buffer = this.Process(encrypt, ByteConstants.DefaultKey, 0, true);

          if (HasEncoding() == true && encrypt == true) {
            data = Base64Encoder.Encode(encoding, buffer, 0, buffer.Length);
          }
          else {
            data = buffer;
          }

          outputStream.WriteRange(data, 0, data.Length);
        }
        catch (System.IO.IOException ex) {
          throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.GetMessage(ex));
        }
      }
      finally {
        // Streams are closed even when processing throws, which also publishes any in-memory
        // output to outputBytes.
        CloseStreams();
      }
    }

    private void ResetState() {
      state = 0;
    }

    /// <summary>
    /// Maps the public padding value to the .NET PaddingMode enum: 0 is PKCS7, 1 Zeros, 2 None, 3
    /// ANSIX923 and 4 ISO10126. Any other value returns -1, which InitCipher rejects.
    /// </summary>
    private int MapPaddingMode(int mode) {
      this.ResetState();
      int result = -1;

      if (mode == 0) {
        result = (int) PaddingMode.PKCS7;
      } else if (mode == 1) {
        result = (int) PaddingMode.Zeros;
      } else if (mode == 2) {
        result = (int) PaddingMode.None;
      } else if (mode == 3) {
        result = (int) PaddingMode.ANSIX923;
      } else if (mode == 4) {
        result = (int) PaddingMode.ISO10126;
      }
      return result;
    }

    /// <summary>
    /// Maps the public mode to the number cast to CipherMode for the engine. Mode 6 (GCM) leaves 0,
    /// and modes 8 and 9 map to the plain numbers 6 and 7. Unknown modes throw 101.
    /// </summary>
    private int MapCipherMode(int mode) {
      this.ResetState();
      int result = 0;

      switch (mode) {
        case 0:
          result = (int) CipherMode.CBC;
          break;
        case 1:
          result = (int) CipherMode.ECB;
          break;
        case 2:
        case 5:
          result = (int) CipherMode.OFB;
          break;
        case 3:
        case 7:
          result = (int) CipherMode.CFB;
          break;
        case 4:
          result = (int) CipherMode.CTS;
          break;
        case 6:
          break;
        case 8:
          result = 6;
          break;
        case 9:
          result = 7;
          break;
        default:
          throw new ArchiveException(101, "Invalid CipherMode.");
      }

      return result;
    }

    /// <summary>
    /// Accepts names that start with "hmac" and contain one of the listed hash names, such as
    /// "HMAC-SHA256". Otherwise the name must be exactly sha1, md5 or md2 in any case, so the
    /// constructor's "MD5" passes.
    /// </summary>
    private void ValidateKeyPasswordAlgorithm() {
      TextBuilder name = new TextBuilder();
      name.SetText(keyPasswordAlgorithm.GetText());
      name.MakeLower();

      if (name.IndexOf("hmac") == 0 && (name.IndexOf("ripemd160") >= 0 || name.IndexOf("sha1") >= 0 || name.IndexOf("md5") >= 0 || name.IndexOf("sha224") >= 0 || name.IndexOf("sha256") >= 0 || name.IndexOf("sha384") >= 0 || name.IndexOf("sha512") >= 0)) {
        return;
      }
      if (!name.TextEquals("sha1") && !name.TextEquals("md5") && !name.TextEquals("md2")) {
        throw new ArchiveException(101, "Invalid KeyPasswordAlgorithm.");
      }
    }

    /// <summary>
    /// Returns bytes. GCM always uses 12. ChaCha20 uses the configured ivLength. Salsa20 variants 0
    /// and 1 use 8 and 24. Everything else uses the block size in bits divided by 8, so AES at 128
    /// bits gives 16.
    /// </summary>
    internal int GetIvLength(int bits) {
      if (this.IsGcmMode() == true) {
        return 12;
      }
      if (algorithm == 11) {
        return ivLength;
      }
      if (algorithm == 12) {
        if (salsaAlgorithm == 0) {
          return 8;
        }
        if (salsaAlgorithm == 1) {
          return 24;
        }
      }
      return bits / 8;
    }

    /// <summary>
    /// GCM is recognised only for AES (algorithm 0); mode 6 with other algorithms does not take the
    /// AEAD path.
    /// </summary>
    private bool IsGcmMode() {
      return cipherMode == 6 && algorithm == 0;
    }

    private bool IsXtsMode() {
      return cipherMode == 9 && algorithm == 0;
    }

    /// <summary>
    /// A non-empty name selects the AEAD path, and InitCipher uses it in place of algorithmName.
    /// </summary>
    private String GetAeadName() {
      if (this.IsGcmMode() == true) {
        return "aes-gcm";
      }
      if (algorithm == 11 && chachaAead == true) {
        return "chacha20-poly1305";
      }
      return "";
    }

    private bool HasEncoding() {
      return encoding != 0;
    }

    private bool IsStreamCipher() {
      return algorithm == 6 || algorithm == 11 || algorithm == 12;
    }

    private int GetDefaultBlockSize() {
      return CryptoFacade.GetSymmetricBlockSizeByName(algorithmName);
    }

    /// <summary>
    /// Runs only in FIPS mode. AES, and 3DES when the engine supports mode 2, skip the generic
    /// algorithm check. CTS is refused, and a password derivation must use SHA1 or an HMAC-SHA1,
    /// -SHA256, -SHA384 or -SHA512 name.
    /// </summary>
    internal void ValidateFipsSettings() {
      TextBuilder message;
      if (ByteConstants.FipsEnabled == true) {
        if (!(algorithm == 0 || (algorithm == 8 && CryptoFacade.IsSymmetricModeSupported(2)))) {
          Base64Encoder.CheckFipsAlgorithm(algorithmName);
        }
        if (cipherMode == 4) {
          throw new ArchiveException(501, "CTS mode is not supported in FIPS compliant mode.");
        }
        if (keyPassword.Length() > 0) {
          if (!keyPasswordAlgorithm.EqualsIgnoreCase("HMAC-SHA1") && !keyPasswordAlgorithm.EqualsIgnoreCase("HMAC-SHA256") && !keyPasswordAlgorithm.EqualsIgnoreCase("HMAC-SHA384") && !keyPasswordAlgorithm.EqualsIgnoreCase("HMAC-SHA512") && !keyPasswordAlgorithm.EqualsIgnoreCase("SHA1")) {
            message = new TextBuilder();
            message.AppendFormat("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", new object[] { keyPasswordAlgorithm.GetText() });
            message.Append("SHA1, ");
            message.Append("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
            throw new ArchiveException(501, message.GetText());
          }
        }
      }
    }

    /// <summary>
    /// The percentage is capped at 100 and is -1 when the total is unknown. For example, 262144
    /// bytes of a 1000000-byte input reports 26.
    /// </summary>
    public virtual void AddProgress(long count) {
      int percent;
      if (count > 0L) {
        processedBytes += count;
        percent = -1;
        if (totalBytes > 0L) {
          percent = (int) (processedBytes * 100L / totalBytes);
          if (percent > 100) {
            percent = 100;
          }
        }
        ReportProgress(processedBytes, percent);
      }
    }

    /// <summary>
    /// Messages and progress reach the caller only when the constructor's listener implements
    /// IRetryNotifier.
    /// </summary>
    public override void OnMessage(int code, String message) {
      if (this.notifier != null) {
        this.notifier.NotifyMessage(code, message);
      }
    }

    public virtual void ReportProgress(long bytesProcessed, int percent) {
      if (this.notifier != null) {
        this.notifier.NotifyProgress(bytesProcessed, percent);
      }
    }
    #endregion

  }
}
