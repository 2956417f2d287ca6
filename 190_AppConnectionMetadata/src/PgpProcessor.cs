/*
 * Encodes and decodes PGP messages, one operation per call. The public Encode and Decode methods
 * each pass a mode number to RunOperation. RunOperation opens the input and output streams, runs
 * the matching path, reports any PgpException, closes the streams it owns and marks the processor
 * idle again. Encoding first fixes algorithms in SelectAlgorithms, then either pipes the input
 * through nested literal, compression, encryption and armor writers or builds whole packet lists
 * in memory. Decoding either walks packets as they are read or parses all input into a list that a
 * state machine rewrites in place, with results recorded in flags that CheckRequirements tests.
 * Settings come from setters or by name through ProcessProperty, and log, progress, passphrase and
 * result events go to the owner's IPgpCallbacks when it has one.
 */
using System;
using System.IO;

namespace App.ConnectionMetadata
{
    /// <summary>
    /// All settings and per-run state live in instance fields, so one instance runs one operation
    /// at a time; RunOperation refuses to start while operation is nonzero.
    /// </summary>
    internal sealed class PgpProcessor : PgpOperationBase, IPgpOperationSink, IPgpEventSink
    {
        /// <summary>
        /// When set, the in-memory encode path emits only signature packets under armor type 5
        /// instead of wrapping the data; EncodeStreaming hands signed detached runs to that path.
        /// </summary>
        private bool detachedSignature;
        /// <summary>
        /// Consulted only in signing modes (3 and 4); there it takes precedence over detached
        /// output, compression and encryption.
        /// </summary>
        private bool clearSign;
        private bool armored;
        private bool overwrite;
        /// <summary>
        /// Entries are cast to KeyEntry, and only those whose CanSign is true produce signatures;
        /// FindDecryptionKey also searches this list when recovering session keys.
        /// </summary>
        private PacketList signingKeys = new PacketList();
        /// <summary>
        /// CreateSessionKeyPackets wraps the session key for each entry here that can encrypt or
        /// sign, unless a passphrase is set, in which case this list is not used.
        /// </summary>
        private PacketList encryptionKeys = new PacketList();
        /// <summary>
        /// Only FindVerificationKey reads this list: first by exact key id, then through entries
        /// whose key id is "*".
        /// </summary>
        private PacketList keyRings = new PacketList();
        /// <summary>
        /// Armor header name and value pairs; decoding refills it from the input, and CopyHeaders
        /// copies it into the output armor when encoding.
        /// </summary>
        private PacketList headers = new PacketList();
        /// <summary>
        /// Default algorithm names set by InitializeDefaults; SelectAlgorithms copies them into
        /// signingHash, compressionMethod and encryptionMethod at the start of every encode before
        /// any automatic override.
        /// </summary>
        private ByteBuffer defaultSigningHash = new ByteBuffer();
        private ByteBuffer passphrase = new ByteBuffer();
        private ByteBuffer defaultEncryption = new ByteBuffer();
        private ByteBuffer defaultCompression = new ByteBuffer();
        /// <summary>
        /// Input used when there is no input stream or file; it also receives a PGPZip archive
        /// built in memory, and OnReadProgress moves data from here into the reader's buffer.
        /// </summary>
        private ByteBuffer inputMessage = new ByteBuffer();
        /// <summary>
        /// Receives the bytes of a MemoryOutputStream when it is closed, or, with
        /// WriteToProgressEvent, accumulates the data passed to OnWriteProgress until a fired
        /// progress event clears it.
        /// </summary>
        private HashState outputMessage = new HashState();
        /// <summary>
        /// Path read when no input stream is set; SetPgpZipFile writes this same field, so a PGPZip
        /// archive path is also the input file path.
        /// </summary>
        private ByteBuffer inputFile = new ByteBuffer();
        private ByteBuffer outputFile = new ByteBuffer();
        /// <summary>
        /// Tells CloseStreams whether it must close a stream: true for every stream OpenStreams
        /// created, and equal to the close-after flag for a stream the caller supplied.
        /// </summary>
        private bool ownsInputStream = false;
        private bool ownsOutputStream = false;
        /// <summary>
        /// A non-null value when OpenStreams starts is treated as caller-supplied. CloseStreams
        /// resets the field to null only for streams it closes, so a stream it does not own is used
        /// again by the next operation.
        /// </summary>
        private ByteStream inputStream = null;
        private ByteStream outputStream = null;
        /// <summary>
        /// Set in the constructor and through ProcessProperty only, so these two flags keep their
        /// values through InitializeDefaults.
        /// </summary>
        private bool closeInputStream;
        private bool closeOutputStream;
        /// <summary>
        /// Holds either a file path or raw signature bytes that SetDetachedSignatureData
        /// hex-decoded. Decoding replaces a path with the file's bytes and clears the field after
        /// use, so it applies to a single operation.
        /// </summary>
        private ByteBuffer detachedSignatureData = new ByteBuffer();
        /// <summary>
        /// Level 1 logs info, 2 adds verbose text and packet summaries, and 3 adds debug text and
        /// full packet dumps; InitializeDefaults sets 1.
        /// </summary>
        private int logLevel;
        /// <summary>
        /// When true (the value after a reset), VerifySignature throws on any status other than 0
        /// instead of only reporting the status.
        /// </summary>
        private bool requireValidSignature;
        private bool requireEncryption;
        private bool requireSignature;
        /// <summary>
        /// Both flags are cleared when a decode starts. signatureVerified is set only by
        /// HandleVerificationResult on status 0, and messageDecrypted only after data was
        /// decrypted; CheckRequirements reads both once the decode ends.
        /// </summary>
        private bool signatureVerified;
        private bool messageDecrypted;
        /// <summary>
        /// 0 means idle. RunOperation stores the running mode here: 1 resets, 2 to 4 encode and 5
        /// to 8 decode. The helper methods test this value to decide whether to sign, encrypt,
        /// decrypt, verify or handle PGPZip.
        /// </summary>
        private int operation;
        private int compressionLevel;
        private bool useMemoryMode;
        /// <summary>
        /// Input length taken from the stream, or -1 when GetLength throws; UpdateProgress gives -1
        /// percent unless this is positive.
        /// </summary>
        private long totalBytes;
        private long processedBytes;
        /// <summary>
        /// Minimum byte count between progress events. The constructor sets 0, which makes every
        /// progress call fire because bytesSinceProgress is never negative.
        /// </summary>
        private int progressThreshold;
        private long bytesSinceProgress;
        private ByteBuffer publicKeyringFile = new ByteBuffer();
        private bool autoSelectDsaHash;
        /// <summary>
        /// Bit 1 selects automatic compression, bit 2 automatic encryption and bit 4 an automatic
        /// signing hash from key preferences; ApplyAutomaticFlags splits the value into the three
        /// booleans below.
        /// </summary>
        private int automaticFlags;
        private bool autoCompression;
        private bool autoEncryption;
        private bool autoSigningHash;
        private ByteBuffer secretKeyringFile = new ByteBuffer();
        private ByteBuffer signingHash = new ByteBuffer();
        private ByteBuffer encryptionMethod = new ByteBuffer();
        private ByteBuffer compressionMethod = new ByteBuffer();
        /// <summary>
        /// Directory that is zipped into the input before encoding, or that the decoded output is
        /// extracted into after decode modes 5 to 7.
        /// </summary>
        private ByteBuffer pgpZipDir = new ByteBuffer();
        private PgpZipProcessor zipProcessor;
        /// <summary>
        /// With these set, input comes from a ProgressInputStream and output goes to a
        /// ProgressOutputStream; the data passes through OnReadProgress and OnWriteProgress.
        /// </summary>
        private bool readFromProgressEvent;
        private bool writeToProgressEvent;
        /// <summary>
        /// Set once the read progress callback flags the end of the data; OnReadProgress then
        /// returns at once without raising another event.
        /// </summary>
        private bool inputEnded;
        private bool allowEmptyInput;
        /// <summary>
        /// Passed to SetWrapHeaders on the output armor; a reset sets it to true.
        /// </summary>
        private bool splitHeaders;
        /// <summary>
        /// Name stored in the literal packet when encoding, and set from the last literal packet
        /// written out when decoding; the Filename property reads and writes it.
        /// </summary>
        private ByteBuffer fileName = new ByteBuffer();
        /// <summary>
        /// recursiveDecryptMode 1 forces recursiveDecode on, 2 forces it off, and 0 lets the
        /// decoder turn it on when an armor header value contains "PGP Command Line". When it is
        /// on, the contents of a literal packet are first parsed as a nested message.
        /// </summary>
        private bool recursiveDecode;
        private int recursiveDecryptMode;
        /// <summary>
        /// When set, SelectAlgorithms turns off integrity protection as soon as any recipient key
        /// reports zero features.
        /// </summary>
        private bool allowOldPacketType;
        private bool forceV3Signature;
        /// <summary>
        /// Chooses integrity-protected data packets over plain symmetric ones when encrypting.
        /// SelectAlgorithms may clear it, and only InitializeDefaults sets it back to true.
        /// </summary>
        private bool useIntegrityProtection;
        /// <summary>
        /// When set, decryption throws 146 on plain symmetric data packets instead of decrypting
        /// them.
        /// </summary>
        private bool requireIntegrityProtected;
        /// <summary>
        /// Lets CloseStreams delete an output file this class opened when the run failed.
        /// </summary>
        private bool deleteOutputFileOnError;
        /// <summary>
        /// Tested after each progress report; when set, it is cleared and the operation stops with
        /// error 301.
        /// </summary>
        private bool interrupted;
        /// <summary>
        /// Passed unchanged to KeyEntry when signing, creating one-pass headers and wrapping
        /// session keys; the constructor sets 2 and a reset keeps the current value.
        /// </summary>
        private int keySelectionMethod;
        /// <summary>
        /// Null unless the owner implements IPgpCallbacks; every Notify, Ask and Emit method does
        /// nothing in that case.
        /// </summary>
        private IPgpCallbacks callbacks = null;

        /// <summary>
        /// Sets once the fields that InitializeDefaults leaves alone. zipProcessor must exist
        /// before InitializeDefaults runs, because that method calls zipProcessor.Reset.
        /// </summary>
        public PgpProcessor(object owner, object context) : base(context)
        {
            if (owner is IPgpCallbacks)
            {
                callbacks = (IPgpCallbacks)owner;
            }
            zipProcessor = new PgpZipProcessor(owner, context);
            this.useMemoryMode = false;
            allowOldPacketType = false;
            forceV3Signature = false;
            recursiveDecode = false;
            requireEncryption = false;
            requireSignature = false;
            this.requireIntegrityProtected = false;
            deleteOutputFileOnError = false;
            keySelectionMethod = 2;
            closeInputStream = true;
            closeOutputStream = true;
            recursiveDecryptMode = 0;
            progressThreshold = 0;
            bytesSinceProgress = 0L;
            this.InitializeDefaults();
        }

        public bool IsArmored()
        {
            bool result = armored;
            return result;
        }

        public void SetArmored(bool value)
        {
            armored = value;
        }

        public void SetClearSign(bool value)
        {
            clearSign = value;
        }

        /// <summary>
        /// Returns the effective name chosen by the latest SelectAlgorithms run, or the default
        /// while no name has been chosen since the last reset. The effective name is kept after an
        /// encode, so it is still returned until the next encode or reset replaces it.
        /// </summary>
        public string GetCompressionMethod()
        {
            string result;
            if (compressionMethod.Length() > 0)
            {
                result = compressionMethod.GetText();
            }
            else
            {
                result = this.GetDefaultCompression();
            }
            return result;
        }

        /// <summary>
        /// Only the default. The effective name used by the encoders comes from
        /// GetCompressionMethod.
        /// </summary>
        public string GetDefaultCompression()
        {
            string result = defaultCompression.GetText();
            return result;
        }

        public void SetDefaultCompression(string value)
        {
            defaultCompression.SetText(value);
        }

        public void SetDetachedSignature(bool value)
        {
            detachedSignature = value;
        }

        /// <summary>
        /// An empty passphrase makes CreateSessionKeyPackets wrap the session key with public keys,
        /// and makes decryption skip passphrase-protected session keys.
        /// </summary>
        public string GetPassphrase()
        {
            string result = passphrase.GetText();
            return result;
        }

        public void SetPassphrase(string value)
        {
            passphrase.SetText(value);
        }

        /// <summary>
        /// Same fallback as GetCompressionMethod, applied to the symmetric cipher name.
        /// </summary>
        public string GetEncryptionMethod()
        {
            string result;
            if (encryptionMethod.Length() > 0)
            {
                result = encryptionMethod.GetText();
            }
            else
            {
                result = this.GetDefaultEncryption();
            }
            return result;
        }

        public string GetDefaultEncryption()
        {
            string result = defaultEncryption.GetText();
            return result;
        }

        public void SetDefaultEncryption(string value)
        {
            defaultEncryption.SetText(value);
        }

        public void SetOverwrite(bool value)
        {
            overwrite = value;
        }

        /// <summary>
        /// The value is split into the automatic booleans at once. For example, 5 turns on
        /// automatic compression and an automatic signing hash but not automatic encryption.
        /// InitializeDefaults later clears both the value and the booleans.
        /// </summary>
        public void SetAutomaticFlags(int value)
        {
            automaticFlags = value;
            ApplyAutomaticFlags(automaticFlags);
        }

        public bool GetAllowOldPacketType()
        {
            bool result = allowOldPacketType;
            return result;
        }

        /// <summary>
        /// Only SelectAlgorithms reads this flag, so it matters only for encoding to recipient
        /// keys.
        /// </summary>
        public void SetAllowOldPacketType(bool value)
        {
            allowOldPacketType = value;
        }

        public bool IsForceV3Signature()
        {
            bool result = forceV3Signature;
            return result;
        }

        /// <summary>
        /// Passed to KeyEntry.Sign for every signature this class creates.
        /// </summary>
        public void SetForceV3Signature(bool value)
        {
            forceV3Signature = value;
        }

        public bool GetRequireIntegrityProtected()
        {
            bool result = this.requireIntegrityProtected;
            return result;
        }

        /// <summary>
        /// Read by both decryption paths, which reject plain symmetric data packets when it is set.
        /// </summary>
        public void SetRequireIntegrityProtected(bool value)
        {
            this.requireIntegrityProtected = value;
        }

        public bool GetRequireEncryption()
        {
            bool result = requireEncryption;
            return result;
        }

        /// <summary>
        /// CheckRequirements tests it only in decode modes 5 and 7.
        /// </summary>
        public void SetRequireEncryption(bool value)
        {
            requireEncryption = value;
        }

        public bool GetRequireSignature()
        {
            bool result = requireSignature;
            return result;
        }

        /// <summary>
        /// CheckRequirements tests it only in decode modes 6 and 7, against signatureVerified.
        /// </summary>
        public void SetRequireSignature(bool value)
        {
            requireSignature = value;
        }

        public int GetKeySelectionMethod()
        {
            int result = keySelectionMethod;
            return result;
        }

        public void SetKeySelectionMethod(int value)
        {
            keySelectionMethod = value;
        }

        /// <summary>
        /// Returns the field itself for the caller to fill; InitializeDefaults clears it, so keys
        /// must be added again after a reset.
        /// </summary>
        public PacketList GetSigningKeys()
        {
            PacketList result = signingKeys;
            return result;
        }

        public PacketList GetEncryptionKeys()
        {
            PacketList result = encryptionKeys;
            return result;
        }

        public PacketList GetKeyRings()
        {
            PacketList result = keyRings;
            return result;
        }

        /// <summary>
        /// Read only when no input stream, input file or progress-event input is in use.
        /// </summary>
        public void SetInputMessage(byte[] value)
        {
            inputMessage.SetBytes(value);
        }

        /// <summary>
        /// Filled when CloseStreams closes a MemoryOutputStream, or by OnWriteProgress; it stays
        /// empty when the output went to a file or to a caller's stream.
        /// </summary>
        public byte[] GetOutputMessage()
        {
            byte[] result = outputMessage.GetBytes();
            return result;
        }

        public void SetOutputMessage(byte[] value)
        {
            outputMessage.SetBytes(value);
        }

        /// <summary>
        /// Writes the input file path: OpenStreams writes the PGPZip archive to this path and then
        /// reads it back as the message input.
        /// </summary>
        public void SetPgpZipFile(string value)
        {
            inputFile.SetText(value);
        }

        /// <summary>
        /// OpenStreams refuses to start when this file already exists and Overwrite is false.
        /// </summary>
        public void SetOutputFile(string value)
        {
            outputFile.SetText(value);
        }

        public string GetDefaultSigningHash()
        {
            string result = defaultSigningHash.GetText();
            return result;
        }

        public void SetDefaultSigningHash(string value)
        {
            defaultSigningHash.SetText(value);
        }

        /// <summary>
        /// Same fallback as GetCompressionMethod. CreateSignaturePackets and SignLiteralPacket read
        /// the hash id from this name, so it must match the hash the signatures are computed with.
        /// </summary>
        public string GetSigningHash()
        {
            string result;
            if (signingHash.Length() > 0)
            {
                result = signingHash.GetText();
            }
            else
            {
                result = this.GetDefaultSigningHash();
            }
            return result;
        }

        public void SetDetachedSignatureData(string value)
        {
            detachedSignatureData.SetText(value);
            // The text is kept as it is unless it has at least two characters, starts with two hex
            // digits and names no existing file; only then is it replaced by its hex-decoded
            // bytes. For example, an existing path stays a path even when it starts with hex
            // digits, while hex text that is no file name becomes raw signature bytes.
            if (!(detachedSignatureData.Length() < 2 || !PgpUtil.IsHexDigit(detachedSignatureData.ByteAt(0)) || !PgpUtil.IsHexDigit(detachedSignatureData.ByteAt(1)) || PgpUtil.FileExists(detachedSignatureData.GetText())))
            {
                detachedSignatureData.Clear();
                PgpUtil.DecodeHex(value, detachedSignatureData);
            }
        }

        public void SetLogLevel(int value)
        {
            logLevel = value;
        }

        public void EncodeMessage()
        {
            // Mode 2 encrypts (with compression when configured) but does not sign. Mode 3 signs
            // only, and mode 4 signs and encrypts.
            RunOperation(2);
        }

        public void ResetState()
        {
            // Mode 1 opens no streams and only restores the defaults.
            RunOperation(1);
        }

        public void EncodeSignedMessage()
        {
            RunOperation(3);
        }

        public void EncodeEncryptedMessage()
        {
            RunOperation(4);
        }

        public void DecodeMessage()
        {
            // Mode 6 passes verify true and decrypt false to the packet walkers.
            RunOperation(6);
        }

        /// <summary>
        /// Each property name has a read branch, taken when IsSet is false, that returns the value
        /// as text, and a write branch that stores the value and returns "". Unknown names go to
        /// the base class. Some settings answer to two names, such as the
        /// CloseInputStreamAfterProcess and CloseInputStreamAfterProcessing pair.
        /// </summary>
        protected internal override string ProcessProperty(PropertyQuery property)
        {
            if (property.Is("DetachedSignatureData") && !property.IsSet())
            {
                SetDetachedSignatureData(property.GetValue());
            }
            else if (property.Is("VersionHeader") && !property.IsSet())
            {
                return PgpUtil.GetVersionHeader();
            }
            else if (property.Is("VersionHeader"))
            {
                PgpUtil.SetVersionHeader(property.GetValue());
            }
            else if (property.Is("KeyIdLength") && !property.IsSet())
            {
                return string.Concat((object)PgpUtil.KeyIdLength);
            }
            else if (property.Is("KeyIdLength"))
            {
                // Any value other than 8 is stored as 4; for example 16 becomes 4.
                PgpUtil.KeyIdLength = (property.GetInt() == 8) ? 8 : 4;
            }
            else if ((property.Is("CloseInputStreamAfterProcess") || property.Is("CloseInputStreamAfterProcessing")) && !property.IsSet())
            {
                return string.Concat((object)closeInputStream);
            }
            else if (property.Is("CloseInputStreamAfterProcess") || property.Is("CloseInputStreamAfterProcessing"))
            {
                // Takes effect at the next OpenStreams, and only for an input stream the caller
                // supplied.
                closeInputStream = property.GetBool();
            }
            else if ((property.Is("CloseOutputStreamAfterProcess") || property.Is("CloseOutputStreamAfterProcessing")) && !property.IsSet())
            {
                return string.Concat((object)closeOutputStream);
            }
            else if (property.Is("CloseOutputStreamAfterProcess") || property.Is("CloseOutputStreamAfterProcessing"))
            {
                closeOutputStream = property.GetBool();
            }
            else if (property.Is("RequireValidSignature") && !property.IsSet())
            {
                return string.Concat((object)requireValidSignature);
            }
            else if (property.Is("RequireValidSignature"))
            {
                // The value is kept across resets only until InitializeDefaults sets it back to
                // true.
                requireValidSignature = property.GetBool();
            }
            else if (property.Is("") && !property.IsSet())
            {
                return this.GetPassphrase();
            }
            else if (property.Is(""))
            {
                SetPassphrase(property.GetValue());
            }
            else if (property.Is("LogLevel") && !property.IsSet())
            {
                return string.Concat((object)logLevel);
            }
            else if (property.Is("LogLevel"))
            {
                // Reset returns the level to 1, so it has to be set again after ResetState.
                logLevel = property.GetInt();
            }
            else if (property.Is("CompressionLevel") && !property.IsSet())
            {
                return string.Concat((object)compressionLevel);
            }
            else if (property.Is("CompressionLevel"))
            {
                // Passed to CompressedDataPacket.SetCompressionLevel in both encode paths; a reset
                // restores 4.
                compressionLevel = property.GetInt();
            }
            else if (property.Is("UseMemoryMode") && !property.IsSet())
            {
                return string.Concat((object)this.useMemoryMode);
            }
            else if (property.Is("UseMemoryMode"))
            {
                // Chooses between the streaming and in-memory encode and decode paths, and keeps
                // its value through resets.
                this.useMemoryMode = property.GetBool();
            }
            else if (property.Is("PublicKeyringFile") && !property.IsSet())
            {
                // Reading returns "pubring.kbx" when nothing was set or when "pubring.gpg" was
                // written; see SetPublicKeyringFile.
                return this.GetPublicKeyringFile();
            }
            else if (property.Is("PublicKeyringFile"))
            {
                SetPublicKeyringFile(property.GetValue());
            }
            else if (property.Is("SecretKeyringFile") && !property.IsSet())
            {
                return secretKeyringFile.GetText();
            }
            else if (property.Is("SecretKeyringFile"))
            {
                secretKeyringFile.SetText(property.GetValue());
            }
            else if ((property.Is("AutoSelectDSASignatureHashAlgorithm") || property.Is("EnsureValidDSASignatureHashAlgorithm")) && !property.IsSet())
            {
                return string.Concat((object)autoSelectDsaHash);
            }
            else if (property.Is("AutoSelectDSASignatureHashAlgorithm") || property.Is("EnsureValidDSASignatureHashAlgorithm"))
            {
                // When true, SelectAlgorithms passes each signing key's algorithm and size to
                // PgpUtil.SelectDsaHash to adjust the hash.
                autoSelectDsaHash = property.GetBool();
            }
            else if (property.Is("PGPZipDir") && !property.IsSet())
            {
                return pgpZipDir.GetText();
            }
            else if (property.Is("PGPZipDir"))
            {
                // Encoding zips this directory into the input first; decode modes 5 to 7 extract
                // the output into it afterwards.
                pgpZipDir.SetText(property.GetValue());
            }
            else if (property.Is("ReadFromProgressEvent") && !property.IsSet())
            {
                return string.Concat((object)readFromProgressEvent);
            }
            else if (property.Is("ReadFromProgressEvent"))
            {
                readFromProgressEvent = property.GetBool();
            }
            else if (property.Is("WriteToProgressEvent") && !property.IsSet())
            {
                return string.Concat((object)writeToProgressEvent);
            }
            else if (property.Is("WriteToProgressEvent"))
            {
                writeToProgressEvent = property.GetBool();
            }
            else if (property.Is("ProgressEventThreshold") && !property.IsSet())
            {
                return string.Concat((object)progressThreshold);
            }
            else if (property.Is("ProgressEventThreshold"))
            {
                // Compared with the bytes counted since the last fired event; see FireProgress.
                progressThreshold = property.GetInt();
            }
            else if (property.Is("AllowEmptyInput") && !property.IsSet())
            {
                return string.Concat((object)allowEmptyInput);
            }
            else if (property.Is("AllowEmptyInput"))
            {
                // Without it, every encode and decode path throws 141 when the input turns out to
                // be empty.
                allowEmptyInput = property.GetBool();
            }
            else if (property.Is("UseFipsCompliantAlgorithms") && !property.IsSet())
            {
                return string.Concat((object)PgpUtil.GetUseFips());
            }
            else if (property.Is("UseFipsCompliantAlgorithms"))
            {
                PgpUtil.SetUseFips(property.GetBool());
            }
            else if (property.Is("RecursiveDecryptMode") && !property.IsSet())
            {
                return string.Concat((object)recursiveDecryptMode);
            }
            else if (property.Is("RecursiveDecryptMode"))
            {
                // Read when each decode starts; values 1 and 2 fix recursiveDecode, and 0 leaves
                // the choice to the armor headers.
                recursiveDecryptMode = property.GetInt();
            }
            else if (property.Is("SplitHeaders") && !property.IsSet())
            {
                return string.Concat((object)splitHeaders);
            }
            else if (property.Is("SplitHeaders"))
            {
                // Passed to SetWrapHeaders on the output armor in both encode paths.
                splitHeaders = property.GetBool();
            }
            else if (property.Is("AllowOldPacketType") && !property.IsSet())
            {
                return string.Concat((object)this.GetAllowOldPacketType());
            }
            else if (property.Is("AllowOldPacketType"))
            {
                SetAllowOldPacketType(property.GetBool());
            }
            else if (property.Is("ForceV3Signature") && !property.IsSet())
            {
                return string.Concat((object)IsForceV3Signature());
            }
            else if (property.Is("ForceV3Signature"))
            {
                SetForceV3Signature(property.GetBool());
            }
            else if (property.Is("RequireIntegrityProtectedPacket") && !property.IsSet())
            {
                return string.Concat((object)GetRequireIntegrityProtected());
            }
            else if (property.Is("RequireIntegrityProtectedPacket"))
            {
                SetRequireIntegrityProtected(property.GetBool());
            }
            else if (property.Is("DeleteOutputFileOnError") && !property.IsSet())
            {
                return string.Concat((object)deleteOutputFileOnError);
            }
            else if (property.Is("DeleteOutputFileOnError"))
            {
                // Used by CloseStreams only when the run failed and the output went to a file this
                // class opened.
                deleteOutputFileOnError = property.GetBool();
            }
            else if (property.Is("RequireEncryption") && !property.IsSet())
            {
                return string.Concat((object)this.GetRequireEncryption());
            }
            else if (property.Is("RequireEncryption"))
            {
                this.SetRequireEncryption(property.GetBool());
            }
            else if (property.Is("RequireSignature") && !property.IsSet())
            {
                return string.Concat((object)GetRequireSignature());
            }
            else if (property.Is("RequireSignature"))
            {
                SetRequireSignature(property.GetBool());
            }
            else if (property.Is("Filename") && !property.IsSet())
            {
                return fileName.GetText() ?? "";
            }
            else if (property.Is("Filename"))
            {
                fileName.SetText(property.GetValue());
            }
            else if (property.Is("KeySelectionMethod") && !property.IsSet())
            {
                return string.Concat((object)GetKeySelectionMethod());
            }
            else if (property.Is("KeySelectionMethod"))
            {
                // Stored as given; the value is only passed on to KeyEntry calls.
                SetKeySelectionMethod(property.GetInt());
            }
            else if (property.Is("UsePlatformAES") && !property.IsSet())
            {
                return string.Concat((object)PgpUtil.GetUsePlatformAes());
            }
            else if (property.Is("UsePlatformAES"))
            {
                PgpUtil.SetUsePlatformAes(property.GetBool());
            }
            else
            {
                // Names not handled here are left to the base class, whose result is returned
                // unchanged.
                return base.ProcessProperty(property);
            }
            return "";
        }

        /// <summary>
        /// Runs one mode from start to finish with cleanup in the finally block. Streams are closed
        /// and operation returns to 0 whether the mode succeeds, throws a PgpException (reported,
        /// then rethrown) or throws anything else (passed on without a report).
        /// </summary>
        private void RunOperation(int mode)
        {
            PgpException error;
            // A nonzero value means a run is in progress, including a nested call made from a
            // callback, so the second call fails with 129 before any state changes.
            if (operation != 0)
            {
                throw new PgpException(129, PgpUtil.GetErrorMessage(129));
            }
            error = null;
            try
            {
                // Stored before OpenStreams because OpenStreams, CloseStreams and every encode and
                // decode helper read operation to decide what to do.
                operation = mode;
                if (operation != 0 && operation != 1)
                {
                    OpenStreams();
                }
                switch (operation)
                {
                    case 0:
                    case 1:
                        // The reset also sets operation to 0; the finally block sets 0 again in
                        // any case.
                        this.InitializeDefaults();
                        break;
                    case 2:
                    case 3:
                    case 4:
                        LogInfo("Starting PGP message encoding");
                        // Algorithm choice must come before both encode paths, because they read
                        // the effective names it fills in.
                        SelectAlgorithms();
                        if (!this.useMemoryMode)
                        {
                            EncodeStreaming();
                        }
                        else
                        {
                            EncodeInMemory();
                        }
                        LogInfo("Finished PGP message encoding");
                        break;
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        LogInfo("Starting PGP message decoding");
                        // Resolved for each decode: modes 1 and 2 fix recursiveDecode here, while
                        // mode 0 leaves it to the header scan in the decoders.
                        if (recursiveDecryptMode == 2)
                        {
                            recursiveDecode = false;
                        }
                        else if (recursiveDecryptMode == 1)
                        {
                            recursiveDecode = true;
                        }
                        // Cleared so that CheckRequirements sees only the results of this run.
                        signatureVerified = false;
                        messageDecrypted = false;
                        if (!this.useMemoryMode)
                        {
                            this.DecodeStreaming();
                        }
                        else
                        {
                            DecodeInMemory();
                        }
                        // Reached only when the decode did not throw. For example, with
                        // RequireSignature set and an unsigned message, signatureVerified stays
                        // false and mode 6 throws 142 here.
                        CheckRequirements(operation);
                        LogInfo("Finished PGP message decoding");
                        break;
                }
            }
            catch (PgpException ex)
            {
                error = ex;
            }
            finally
            {
                if (error != null)
                {
                    // The error is reported before the streams close, so the error callback runs
                    // while the output is still open.
                    ReportError(error.GetCode(), error.GetText());
                }
                if (operation != 0 && operation != 1)
                {
                    // The failure flag lets CloseStreams delete a partial output file when
                    // DeleteOutputFileOnError is set.
                    CloseStreams(error != null);
                }
                operation = 0;
            }
            if (error != null)
            {
                // Thrown again after cleanup, so the caller receives the same exception object.
                throw error;
            }
        }

        /// <summary>
        /// Restores the settings and per-run fields. Stream references, the close-after flags, the
        /// require flags, memory mode, key selection method, recursive mode, progress threshold,
        /// the old packet type option and the V3 signature option keep their current values.
        /// </summary>
        private void InitializeDefaults()
        {
            operation = 0;
            detachedSignature = false;
            clearSign = false;
            // The defaults are SHA256 for the signing hash, AES128 for encryption and zip for
            // compression; the effective names are cleared below, so the getters fall back to
            // these.
            defaultSigningHash.SetText("SHA256");
            passphrase.Clear();
            defaultEncryption.SetText("AES128");
            defaultCompression.SetText("zip");
            inputMessage.Clear();
            outputMessage.Clear();
            inputFile.Clear();
            outputFile.Clear();
            publicKeyringFile.Clear();
            secretKeyringFile.Clear();
            signingHash.Clear();
            encryptionMethod.Clear();
            compressionMethod.Clear();
            pgpZipDir.Clear();
            zipProcessor.Reset();
            fileName.Clear();
            armored = false;
            overwrite = false;
            encryptionKeys.Clear();
            signingKeys.Clear();
            keyRings.Clear();
            headers.Clear();
            // Ownership is cleared, but inputStream and outputStream are left as they are.
            ownsInputStream = false;
            ownsOutputStream = false;
            logLevel = 1;
            requireValidSignature = true;
            compressionLevel = 4;
            totalBytes = 0L;
            processedBytes = 0L;
            bytesSinceProgress = 0L;
            autoSelectDsaHash = true;
            automaticFlags = 0;
            autoCompression = false;
            autoEncryption = false;
            this.autoSigningHash = false;
            readFromProgressEvent = false;
            writeToProgressEvent = false;
            inputEnded = false;
            allowEmptyInput = false;
            splitHeaders = true;
            this.useIntegrityProtection = true;
            signatureVerified = false;
            messageDecrypted = false;
            interrupted = false;
        }

        /// <summary>
        /// Prepares the streams for an encode or decode in a fixed order: refuse an existing output
        /// file, build the PGPZip archive if one is configured, then pick the input and the output.
        /// The archive must be built first, because it becomes the input that is opened next.
        /// </summary>
        private void OpenStreams()
        {
            ByteBuffer message = new ByteBuffer();
            totalBytes = processedBytes = 0L;
            bytesSinceProgress = 0L;
            inputEnded = false;
            // The check is skipped for a caller-supplied stream and for progress-event output,
            // since neither writes to OutputFile.
            if (!writeToProgressEvent && this.outputStream == null && outputFile.Length() > 0 && !overwrite && PgpUtil.FileExists(outputFile.GetText()))
            {
                throw new PgpException(135, "OutputFile already exists and Overwrite is False.");
            }
            // Only encode modes zip a directory; decode modes extract in CloseStreams instead.
            if (pgpZipDir.Length() > 0 && (operation == 2 || operation == 3 || operation == 4))
            {
                if (inputFile.Length() > 0 && !overwrite && PgpUtil.FileExists(inputFile.GetText()))
                {
                    // An existing archive file is not overwritten unless Overwrite is set.
                    throw new PgpException(135, "PGPZip temp file already exists and Overwrite is False.");
                }
                zipProcessor.Reset();
                zipProcessor.SetOverwrite(overwrite);
                message.SetText("Starting to compress PGPZip files \"");
                message.Append(pgpZipDir.GetText());
                message.Append("\" to ");
                // With an archive path, the zip is written to inputFile and read back below;
                // without one, it replaces inputMessage in memory.
                if (inputFile.Length() > 0)
                {
                    zipProcessor.SetArchiveFile(inputFile.GetText());
                    message.Append("\"");
                    message.Append(inputFile.GetText());
                    message.Append("\"");
                }
                else
                {
                    inputMessage.Clear();
                    zipProcessor.SetOutputBuffer(inputMessage);
                    message.Append("memory");
                }
                LogInfo(message.GetText());
                zipProcessor.AddDirectory(pgpZipDir.GetText());
                zipProcessor.Compress();
                LogInfo("Finished compressing PGPZip files");
            }
            // Ownership is worked out again on every run.
            ownsInputStream = ownsOutputStream = false;
            // Input is chosen in this order: progress event, then an existing InputStream, then
            // InputFile, then InputMessage.
            if (readFromProgressEvent)
            {
                LogVerbose("Starting to read data from Progress event");
                inputStream = new ProgressInputStream(this);
                ownsInputStream = true;
            }
            else if (inputStream == null)
            {
                if (inputFile.Length() > 0)
                {
                    try
                    {
                        LogInfo("Starting to read data from \"" + inputFile.GetText() + "\"");
                        inputStream = new FileInputStream(inputFile.GetText());
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ex));
                    }
                }
                else
                {
                    LogVerbose("Starting to read data from InputMessage property");
                    inputStream = new MemoryInputStream(inputMessage.GetBytes());
                }
                // Streams created here are always closed by CloseStreams.
                ownsInputStream = true;
            }
            else
            {
                LogVerbose("Starting to read data from InputStream property");
                // A stream the caller supplied is closed afterwards only when
                // CloseInputStreamAfterProcessing is true.
                ownsInputStream = closeInputStream;
            }
            try
            {
                // The length sets the percentages: with 1000 bytes reported and 250 processed,
                // progress events carry 25.
                totalBytes = inputStream.GetLength();
            }
            catch (Exception)
            {
                // When the stream cannot give a length, -1 is stored and every percentage becomes
                // -1.
                totalBytes = -1L;
            }
            // Output is chosen in the same order as input: progress event, existing OutputStream,
            // OutputFile, then an in-memory buffer.
            if (writeToProgressEvent)
            {
                LogVerbose("Starting to write data to Progress event");
                this.outputStream = new ProgressOutputStream(this);
                ownsOutputStream = true;
            }
            else if (this.outputStream == null)
            {
                if (outputFile.Length() > 0)
                {
                    try
                    {
                        LogInfo("Starting to write data to \"" + outputFile.GetText() + "\"");
                        this.outputStream = new FileOutputStream(outputFile.GetText());
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new PgpException(116, "An I/O exception has occurred: " + PgpException.Describe(ex));
                    }
                }
                else
                {
                    LogVerbose("Starting to write data to OutputMessage property");
                    this.outputStream = new MemoryOutputStream();
                }
                ownsOutputStream = true;
            }
            else
            {
                LogVerbose("Starting to write data to OutputStream property");
                // A stream the caller supplied is closed afterwards only when
                // CloseOutputStreamAfterProcessing is true.
                ownsOutputStream = closeOutputStream;
            }
        }

        /// <summary>
        /// Logs completion, closes the streams this class owns, keeps in-memory output, deletes a
        /// failed output file when configured, and for decode modes 5 to 7 with PGPZipDir extracts
        /// an archive from the result. Streams it does not own stay open and keep their field
        /// values.
        /// </summary>
        private void CloseStreams(bool failed)
        {
            ByteBuffer message = new ByteBuffer();
            if (inputFile.Length() > 0)
            {
                message.SetText("Finished reading data from file \"");
                message.Append(inputFile.GetText());
                message.Append("\"");
                LogInfo(message.GetText());
            }
            else
            {
                LogVerbose("Finished reading data");
            }
            if (outputFile.Length() > 0)
            {
                message.SetText("Finished writing data to file \"");
                message.Append(outputFile.GetText());
                message.Append("\"");
                LogInfo(message.GetText());
            }
            else
            {
                LogVerbose("Finished writing data");
            }
            try
            {
                if (ownsInputStream && inputStream != null)
                {
                    LogDebug("Closing input stream");
                    inputStream.Close();
                    inputStream = null;
                }
                if (ownsOutputStream && this.outputStream != null)
                {
                    LogDebug("Closing output stream");
                    // The memory buffer is copied into outputMessage before Close, so
                    // GetOutputMessage returns the bytes written in this run.
                    if (this.outputStream is MemoryOutputStream)
                    {
                        outputMessage.SetBytes(((MemoryOutputStream)this.outputStream).ToByteArray());
                    }
                    this.outputStream.Close();
                    try
                    {
                        // Deletion needs DeleteOutputFileOnError, a failed run, and a file stream
                        // this class opened for OutputFile. Any error while deleting is ignored,
                        // so the original failure is the one that surfaces.
                        if (deleteOutputFileOnError && failed && !writeToProgressEvent && this.outputStream is FileOutputStream && outputFile.Length() > 0)
                        {
                            PgpUtil.DeleteFile(outputFile.GetText());
                        }
                    }
                    catch (Exception)
                    {
                    }
                    this.outputStream = null;
                }
            }
            catch (IOException)
            {
                // An IOException while closing becomes error 116.
                throw new PgpException(116, "Error writing data.");
            }
            // Extraction starts only after the output is closed, so it reads the finished archive;
            // mode 8 is not included.
            if (pgpZipDir.Length() > 0 && (operation == 5 || operation == 6 || operation == 7))
            {
                zipProcessor.Reset();
                zipProcessor.SetOverwrite(overwrite);
                zipProcessor.SetExtractDirectory(pgpZipDir.GetText());
                message.SetText("Starting to extract PGPZip files from ");
                if (outputFile.Length() > 0)
                {
                    zipProcessor.SetArchiveFile(outputFile.GetText());
                    message.Append("\"");
                    message.Append(outputFile.GetText());
                    message.Append("\"");
                }
                else
                {
                    // Without an output file, the archive bytes come from outputMessage, which was
                    // filled just above.
                    zipProcessor.SetArchiveData(outputMessage.GetBytes());
                    message.Append("memory");
                }
                message.Append(" to \"");
                message.Append(pgpZipDir.GetText());
                message.Append("\"");
                // When the decoded output cannot be opened as an archive, the PgpException from
                // Open is dropped and extraction is skipped without an error.
                bool opened = false;
                try
                {
                    zipProcessor.Open();
                    opened = true;
                }
                catch (PgpException)
                {
                }
                if (opened)
                {
                    LogInfo(message.GetText());
                    zipProcessor.Extract();
                    LogInfo("Finished extracting PGPZip files");
                }
            }
        }

        /// <summary>
        /// Fills the effective signing hash, compression and encryption names from the defaults,
        /// then overrides them with key preferences when the automatic options ask for that. When
        /// several keys qualify, each one overwrites the previous choice, so the last usable key in
        /// the list decides.
        /// </summary>
        private void SelectAlgorithms()
        {
            signingHash.CopyFrom(defaultSigningHash);
            compressionMethod.CopyFrom(defaultCompression);
            encryptionMethod.CopyFrom(defaultEncryption);
            ByteBuffer preferences = new ByteBuffer();
            byte compression = PgpUtil.GetCompressionId(this.GetDefaultCompression());
            // Mode 3 signs, mode 2 encrypts, and mode 4 does both.
            bool sign = operation == 3 || operation == 4;
            bool encrypt = operation == 2 || operation == 4;
            // A default cipher name whose id is 0 turns encryption off for the selection, the same
            // test the encode paths apply.
            if (encrypt && PgpUtil.GetSymmetricAlgorithmId(this.GetDefaultEncryption()) == 0)
            {
                encrypt = false;
            }
            // Signing keys are scanned only when a signing-side option needs them. Compression
            // comes from signing keys only when not encrypting; otherwise the recipient keys below
            // supply it.
            if (sign && (autoSelectDsaHash || this.autoSigningHash || autoCompression))
            {
                byte hashId = 0;
                bool found = false;
                PacketList keys = signingKeys;
                for (int index = 0; index < keys.Count; index++)
                {
                    KeyEntry key = (KeyEntry)keys[index];
                    if (!key.CanSign())
                    {
                        continue;
                    }
                    found = true;
                    if (this.autoSigningHash)
                    {
                        preferences.Clear();
                        key.GetPreferredHashAlgorithms(preferences);
                        // Only the first entry of the key's preference list is used.
                        hashId = (byte)preferences.ByteAt(0);
                    }
                    if (!encrypt && autoCompression)
                    {
                        preferences.Clear();
                        key.GetPreferredCompressionAlgorithms(preferences);
                        compression = (byte)preferences.ByteAt(0);
                    }
                    if (autoSelectDsaHash)
                    {
                        // hashId is not reset between keys, so with only DSA selection on, the
                        // second key starts from the first key's adjusted hash instead of the
                        // default. For example, with default SHA256 and two DSA keys, the first
                        // adjustment's output is the second one's input.
                        if (hashId == 0)
                        {
                            hashId = PgpUtil.GetHashAlgorithmId(this.GetDefaultSigningHash());
                        }
                        hashId = PgpUtil.SelectDsaHash(key.GetPublicKeyAlgorithm(), key.GetKeySize(), hashId);
                    }
                }
                // found is false when no key can sign, and then signingHash keeps the default
                // name.
                if ((autoSelectDsaHash || this.autoSigningHash) && found)
                {
                    signingHash.SetText(PgpUtil.GetHashAlgorithmName(hashId));
                    preferences.SetText("Automatically selected signature hash algorithm: \"");
                    preferences.Append(signingHash.GetText());
                    preferences.Append("\"");
                    LogInfo(preferences.GetText());
                }
            }
            if (encrypt)
            {
                byte symmetricId = 0;
                PacketList keys = encryptionKeys;
                for (int index = 0; index < keys.Count; index++)
                {
                    KeyEntry key = (KeyEntry)keys[index];
                    // A key that can either encrypt or sign counts as a recipient, the same test
                    // CreateSessionKeyPackets uses.
                    if (!key.CanEncrypt() && !key.CanSign())
                    {
                        continue;
                    }
                    if (autoEncryption)
                    {
                        preferences.Clear();
                        key.GetPreferredSymmetricAlgorithms(preferences);
                        symmetricId = (byte)preferences.ByteAt(0);
                    }
                    if (autoCompression)
                    {
                        preferences.Clear();
                        key.GetPreferredCompressionAlgorithms(preferences);
                        compression = (byte)preferences.ByteAt(0);
                    }
                    if (allowOldPacketType)
                    {
                        int features = key.GetFeatures();
                        // One key reporting no features at all is enough to turn integrity
                        // protection off, and it stays off until the next reset.
                        if (features == 0)
                        {
                            this.useIntegrityProtection = false;
                        }
                    }
                }
                // The name is taken from the last recipient that supplied a preference.
                if (autoEncryption)
                {
                    encryptionMethod.SetText(PgpUtil.GetSymmetricAlgorithmName(symmetricId));
                    preferences.SetText("Automatically selected encryption algorithm: \"");
                    preferences.Append(encryptionMethod.GetText());
                    preferences.Append("\"");
                    LogInfo(preferences.GetText());
                }
            }
            // When no key supplied a compression preference, compression still holds the default's
            // id, so the name converts back to the default.
            if (autoCompression)
            {
                compressionMethod.SetText(PgpUtil.GetCompressionName(compression));
                preferences.SetText("Automatically selected compression method: \"");
                preferences.Append(compressionMethod.GetText());
                preferences.Append("\"");
                LogInfo(preferences.GetText());
            }
        }

        /// <summary>
        /// Decodes from inputStream without holding it all in memory. A detached signature is
        /// checked against the raw input, a clear-signed armor is verified while its text is copied
        /// out, and any other input goes packet by packet to ProcessPacketStream.
        /// </summary>
        private void DecodeStreaming()
        {
            bool detached = false;
            bool clearSigned = false;
            ArmoredStream armor = new ArmoredStream();
            headers.Clear();
            // Detached verification applies only in modes 6 and 7; other modes leave the detached
            // data untouched.
            if (detachedSignatureData != null && detachedSignatureData.Length() > 0 && (operation == 6 || operation == 7))
            {
                detached = true;
                LogInfo("Detached signature specified.");
                // The field may hold a path; the file's contents then replace it, so the checks
                // below see signature bytes.
                if (PgpUtil.FileExists(detachedSignatureData.GetText()))
                {
                    ByteBuffer fileData = new ByteBuffer();
                    fileData.SetText("Read deatched signature data from: \"");
                    fileData.Append(detachedSignatureData.GetText(), detachedSignatureData.Length());
                    fileData.Append("\"");
                    LogInfo(fileData.GetText());
                    fileData.Clear();
                    PgpUtil.ReadFile(detachedSignatureData.GetText(), fileData);
                    detachedSignatureData.CopyFrom(fileData);
                }
                LogVerbose("Checking if detached signature is ASCII armored or not");
                // Only the first byte is tested to tell armored signature data from binary.
                if (PgpUtil.IsArmorStart(detachedSignatureData.GetBytes()[0]))
                {
                    LogVerbose("Detached signature is ASCII armored, starting to decode");
                    armor.ParseArmor(detachedSignatureData, false);
                    LogVerbose("ASCII armored decoding complete");
                    // Armor type 5 marks a signature block; any other armored type is rejected
                    // with 119.
                    if (armor.ArmorType() != 5)
                    {
                        throw new PgpException(119, "Not a signature message.");
                    }
                    this.VerifyDetachedSignature(armor.Data(), armor.DataLength());
                }
                else
                {
                    LogVerbose("Detached signature is not ASCII armored");
                    this.VerifyDetachedSignature(detachedSignatureData.GetBytes(), detachedSignatureData.Length());
                }
                // Cleared so that the next operation does not use this signature again.
                detachedSignatureData.Clear();
            }
            else
            {
                armor.SetListener(this);
                armor.OpenReader(inputStream, allowEmptyInput);
            }
            // Type 99 means the input has no armor and therefore no headers to keep.
            if (armor.ArmorType() != 99)
            {
                LogVerbose("Starting to read message headers");
                for (int index = 0; index < armor.HeaderCount(); index++)
                {
                    headers.Add(new HeaderEntry(armor.GetHeaderName(index), armor.GetHeaderValue(index)));
                }
                LogVerbose("Finished reading message headers");
            }
            // With mode 0 the recursion choice is made per message from the header values; the
            // first header containing the text decides.
            if (recursiveDecryptMode == 0)
            {
                recursiveDecode = false;
                int count = armor.HeaderCount();
                for (int index = 0; index < count; index++)
                {
                    ByteBuffer value = new ByteBuffer();
                    value.SetText(armor.GetHeaderValue(index));
                    if (value.IndexOf("PGP Command Line") >= 0)
                    {
                        recursiveDecode = true;
                        LogVerbose("Found special version header, will recursive decode the message.");
                        break;
                    }
                }
            }
            if (!detached)
            {
                if (armor.ArmorType() != 99)
                {
                    LogVerbose("Message is ASCII armored, starting to decode");
                    // Type 6 is a clear-signed block; VerifyClearSignatureStreaming handles its
                    // text and signatures completely, so packet reading is skipped below.
                    if (armor.ArmorType() == 6)
                    {
                        clearSigned = true;
                        VerifyClearSignatureStreaming(armor);
                    }
                    else if (armor.ArmorType() == 5)
                    {
                        // An armored signature block without detached mode is only logged, and its
                        // packets are still read below.
                        LogInfo("Warning: Not a signed message.");
                    }
                }
            }
            if (!detached && !clearSigned)
            {
                PacketCollector collector = new PacketCollector();
                LogInfo("Starting to read packets");
                // The flags come from the mode: 8 only lists recipients, 5 and 7 decrypt, and 6
                // and 7 verify.
                ProcessPacketStream((IArmorReader)armor, operation == 8, operation == 5 || operation == 7, operation == 6 || operation == 7, collector);
                LogInfo("Finished reading packets");
            }
        }

        /// <summary>
        /// Reads packets one at a time from reader and acts on them through a small state machine.
        /// The first packet fixes the state (1 encrypted, 2 signed, 3 compressed, 4 literal, 5
        /// one-pass header), and later packets are handled in that state. Compressed and encrypted
        /// payloads recurse with the inner packet as reader, sharing collector so hashes and
        /// one-pass counts carry across levels.
        /// </summary>
        private void ProcessPacketStream(IArmorReader reader, bool recipientsOnly, bool decrypt, bool verify, PacketCollector collector)
        {
            int state = 0;
            PacketList packets = new PacketList();
            PacketList pendingSignatures = new PacketList();
            // A buffer of 0x20000 (131072) bytes is reused for every chunk of literal data.
            byte[] buffer = new byte[0x20000];
            int previousCount = 0;
            while (true)
            {
                previousCount = packets.Count;
                LogVerbose("Reading next packet");
                // A call that adds no packet to the list means the reader is exhausted.
                BlockCodec.DecodeStream(reader, packets);
                if (packets.Count <= previousCount)
                {
                    LogVerbose("No more packets");
                    break;
                }
                // The packet read in this round is the first one added, at index previousCount.
                MpiWriter packet = (MpiWriter)packets[previousCount];
                LogPacket(packet);
                if (state == 0)
                {
                    // Tags 1 and 3 carry session keys and 9 and 18 carry encrypted data, so any of
                    // them opens the encrypted state.
                    if (packet.GetTag() == 1 || packet.GetTag() == 3 || packet.GetTag() == 9 || packet.GetTag() == 18)
                    {
                        state = 1;
                        LogInfo("Found encrypted packet");
                    }
                    else if (packet.GetTag() == 2)
                    {
                        state = 2;
                        LogInfo("Found signed packet");
                    }
                    else if (packet.GetTag() == 4)
                    {
                        // State 5 lasts for one packet only; it returns to 0 below, so each header
                        // is classified on its own.
                        state = 5;
                        LogInfo("Found one-pass signature packet");
                    }
                    else if (packet.GetTag() == 8)
                    {
                        state = 3;
                        LogInfo("Found compressed packet");
                    }
                    else if (packet.GetTag() == 11)
                    {
                        state = 4;
                        LogInfo("Found literal packet");
                    }
                    else if (packet.GetTag() == 10)
                    {
                        // A marker packet leaves the state at 0, so the next packet is classified
                        // instead.
                        LogInfo("Skip marker packet");
                    }
                    else
                    {
                        // Any other first packet ends decoding with 123.
                        throw new PgpException(123, "Unknown PGP message type");
                    }
                }
                switch (state)
                {
                    case 1:
                        {
                            ByteBuffer keyId = new ByteBuffer();
                            // Session-key packets are only reported to the callback here.
                            // DecryptPacketStream scans them again through packets when the data
                            // packet arrives, so they must stay in the list.
                            if (packet.GetTag() == 1)
                            {
                                PublicKeyEncryptedSessionKey sessionKey = (PublicKeyEncryptedSessionKey)packet;
                                keyId.Clear();
                                PgpUtil.ToHex(sessionKey.GetKeyId(), 8, keyId);
                                this.HandleRecipientInfo(keyId.GetText(), PgpUtil.GetPublicKeyAlgorithmName(sessionKey.GetPublicKeyAlgorithm()));
                            }
                            else if (packet.GetTag() == 9 || packet.GetTag() == 18)
                            {
                                // Mode 8 stops at the first encrypted data packet, after the
                                // recipients before it have been reported.
                                if (recipientsOnly)
                                {
                                    return;
                                }
                                this.DecryptPacketStream(packet, packets, recipientsOnly, decrypt, verify, collector);
                            }
                            break;
                        }
                    case 2:
                    case 4:
                        if (packet.GetTag() == 11)
                        {
                            LogInfo("Starting to output message");
                            LiteralDataPacket literal = (LiteralDataPacket)packet;
                            // With recursion on, the literal's contents are first decoded as a
                            // nested message; if that throws, the literal is rewound so the loop
                            // below reads it from the start.
                            if (recursiveDecode)
                            {
                                try
                                {
                                    LogInfo("trying to recursive decode.");
                                    PacketCollector innerCollector = new PacketCollector();
                                    ProcessPacketStream((IArmorReader)literal, recipientsOnly, decrypt, verify, innerCollector);
                                }
                                catch (Exception)
                                {
                                    LogInfo("Recursive decode fail, rolling back.");
                                    literal.Rewind();
                                }
                            }
                            try
                            {
                                int count = 0;
                                do
                                {
                                    // The loop ends only when ReadBytes returns a negative count;
                                    // a zero count just skips hashing and writing.
                                    count = literal.ReadBytes(buffer, 131072);
                                    if (count > 0)
                                    {
                                        if (verify)
                                        {
                                            // With no earlier signature packets there are no
                                            // hashes yet, so one is started for every supported
                                            // algorithm, filled in the same order as the algorithm
                                            // bytes.
                                            if (collector.Hashes.Count <= 0)
                                            {
                                                for (int index = 0; index < PgpUtil.GetSupportedHashAlgorithms().Length; index++)
                                                {
                                                    collector.HashAlgorithms.AppendByte(PgpUtil.GetSupportedHashAlgorithms()[index]);
                                                    CfbBlockCipher hash = PgpUtil.CreateHash(PgpUtil.GetSupportedHashAlgorithms()[index]);
                                                    collector.Hashes.Add(hash);
                                                }
                                            }
                                            try
                                            {
                                                for (int index = 0; index < collector.Hashes.Count; index++)
                                                {
                                                    CfbBlockCipher hash = (CfbBlockCipher)collector.Hashes[index];
                                                    PgpUtil.UpdateHash(hash, buffer, 0, count);
                                                }
                                            }
                                            catch (System.Security.Cryptography.CryptographicException ex)
                                            {
                                                throw new PgpException(ex);
                                            }
                                        }
                                        // Each chunk is written after it has been added to every
                                        // hash.
                                        this.outputStream.Write(buffer, 0, count);
                                    }
                                } while (count >= 0);
                            }
                            catch (IOException ex)
                            {
                                throw new PgpException(ex, 116, "Error writing data.");
                            }
                            fileName.SetText(literal.GetFileName());
                            LogInfo("Finished outputting message");
                            // Signatures that came before the literal are checked now that every
                            // data byte has been hashed.
                            for (int index = 0; index < pendingSignatures.Count; index++)
                            {
                                LogInfo("Starting to verify message");
                                SignaturePacket signature = (SignaturePacket)pendingSignatures[index];
                                this.VerifySignatureWithHashes(signature, collector.HashAlgorithms, collector.Hashes);
                                LogInfo("Finished verifying message");
                                pendingSignatures.Clear();
                            }
                        }
                        else if (packet.GetTag() == 2)
                        {
                            if (verify)
                            {
                                // A signature with no open one-pass header comes before the data:
                                // it is queued and a hash for its algorithm started. Otherwise it
                                // closes a one-pass header and is checked at once against the
                                // hashes already filled.
                                if (collector.OnePassCount <= 0)
                                {
                                    SignaturePacket signature = (SignaturePacket)packet;
                                    int hashAlgorithm = signature.GetHashAlgorithm();
                                    pendingSignatures.Add(packet);
                                    collector.HashAlgorithms.AppendByte((byte)(hashAlgorithm & 0xFF));
                                    CfbBlockCipher hash = PgpUtil.CreateHash(hashAlgorithm);
                                    collector.Hashes.Add(hash);
                                }
                                else
                                {
                                    LogInfo("Starting to verify message");
                                    collector.OnePassCount--;
                                    SignaturePacket signature = (SignaturePacket)packet;
                                    this.VerifySignatureWithHashes(signature, collector.HashAlgorithms, collector.Hashes);
                                    LogInfo("Finished verifying message");
                                }
                            }
                            else
                            {
                                // Outside the verify modes a signature is only reported as an
                                // error event, and decoding goes on.
                                ReportError(119, "A signature was detected, but not verified.");
                            }
                        }
                        break;
                    case 3:
                        if (packet.GetTag() == 8)
                        {
                            LogInfo("Starting to decompress message");
                            // Decompression recurses with the compressed packet as the reader and
                            // keeps the same collector.
                            ProcessPacketStream((IArmorReader)(CompressedDataPacket)packet, recipientsOnly, decrypt, verify, collector);
                            LogInfo("Finished decompressing message");
                        }
                        break;
                    case 5:
                        // Each one-pass header adds a hash for its algorithm and raises the count
                        // that later signatures lower again.
                        LogInfo("Found One-pass signature, starting to compute hash");
                        if (verify)
                        {
                            collector.OnePassCount++;
                            OnePassSignaturePacket onePass = (OnePassSignaturePacket)packet;
                            collector.HashAlgorithms.AppendByte((byte)(onePass.GetHashAlgorithm() & 0xFF));
                            CfbBlockCipher hash = PgpUtil.CreateHash(onePass.GetHashAlgorithm());
                            collector.Hashes.Add(hash);
                        }
                        state = 0;
                        break;
                }
            }
            // Open one-pass headers or queued signatures left at the end mean signatures and data
            // did not pair up; this is reported as 134.
            if (collector.OnePassCount > 0 || pendingSignatures.Count > 0)
            {
                throw new PgpException(134, "Unsupported signature structure.");
            }
        }

        /// <summary>
        /// Recovers the session key from the session-key packets read before encrypted, then
        /// decrypts encrypted and feeds its plaintext back into ProcessPacketStream. The first pass
        /// tries exact key id matches and the passphrase; the second pass runs only when that gave
        /// no key and also searches wildcard key entries.
        /// </summary>
        private void DecryptPacketStream(MpiWriter encrypted, PacketList packets, bool recipientsOnly, bool decrypt, bool verify, PacketCollector collector)
        {
            ByteBuffer keyId = new ByteBuffer();
            HashState sessionKey = new HashState();
            byte algorithm = 0;
            // Each loop stops as soon as a session key has been obtained, so the first usable
            // packet wins.
            for (int index = 0; index < packets.Count && sessionKey.Length() <= 0; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                if (packet.GetTag() == 1)
                {
                    PublicKeyEncryptedSessionKey keyPacket = (PublicKeyEncryptedSessionKey)packet;
                    keyId.Clear();
                    PgpUtil.ToHex(keyPacket.GetKeyId(), 8, keyId);
                    KeyEntry key = null;
                    key = this.FindDecryptionKey(keyId.GetText(), false);
                    if (key != null)
                    {
                        key.SetOperation(this);
                        key.DecryptSessionKey(keyPacket);
                        sessionKey.SetBytes(keyPacket.GetSessionKey(), keyPacket.GetSessionKeyLength());
                        algorithm = keyPacket.GetSymmetricAlgorithm();
                    }
                }
                else if (packet.GetTag() == 3)
                {
                    // Passphrase-protected session keys are tried only when a passphrase was set.
                    if (!PgpUtil.IsNullOrEmpty(this.GetPassphrase()))
                    {
                        SymmetricKeyEncryptedSessionKeyPacket symmetricPacket = (SymmetricKeyEncryptedSessionKeyPacket)packet;
                        symmetricPacket.EncryptSessionKey(this.GetPassphrase(), sessionKey);
                        algorithm = symmetricPacket.GetSymmetricAlgorithm();
                    }
                }
            }
            ByteBuffer message = new ByteBuffer();
            message.SetText("Symmetric algorithm is: ");
            message.Append(PgpUtil.GetSymmetricAlgorithmName(algorithm));
            LogInfo(message.GetText());
            for (int index = 0; index < packets.Count && sessionKey.Length() <= 0; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                if (packet.GetTag() == 1)
                {
                    PublicKeyEncryptedSessionKey keyPacket = (PublicKeyEncryptedSessionKey)packet;
                    keyId.Clear();
                    PgpUtil.ToHex(keyPacket.GetKeyId(), 8, keyId);
                    KeyEntry key = null;
                    key = this.FindDecryptionKey(keyId.GetText(), true);
                    if (key != null)
                    {
                        key.SetOperation(this);
                        key.DecryptSessionKey(keyPacket);
                        sessionKey.SetBytes(keyPacket.GetSessionKey(), keyPacket.GetSessionKeyLength());
                    }
                }
            }
            // No key from either pass ends decoding with 130.
            if (sessionKey.Length() <= 0)
            {
                throw new PgpException(130, "The required decryption key was not specified.");
            }
            // The cipher must be one of the supported ones, or decoding stops with 125.
            if (!PgpUtil.Contains(PgpUtil.GetSupportedSymmetricAlgorithms(), algorithm))
            {
                ByteBuffer error = new ByteBuffer();
                error.SetText("Unsupported symmetric algorithm: ");
                error.Append(PgpUtil.GetSymmetricAlgorithmName(algorithm));
                error.Append(".");
                throw new PgpException(125, error.GetText());
            }
            LogVerbose("Decrypted packets:");
            if (encrypted.GetTag() == 9)
            {
                // Plain symmetric data is refused when integrity protection is required.
                if (this.requireIntegrityProtected)
                {
                    throw new PgpException(146, "Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet.");
                }
                SymmetricEncryptedDataPacket dataPacket = (SymmetricEncryptedDataPacket)encrypted;
                dataPacket.Decrypt(sessionKey.GetBytes(), sessionKey.Length(), algorithm);
                ProcessPacketStream((IArmorReader)dataPacket, recipientsOnly, decrypt, verify, collector);
            }
            else if (encrypted.GetTag() == 18)
            {
                SymmetricIntegrityProtectedDataPacket protectedPacket = (SymmetricIntegrityProtectedDataPacket)encrypted;
                protectedPacket.InitDecryption(sessionKey.GetBytes(), sessionKey.Length(), algorithm);
                ProcessPacketStream((IArmorReader)protectedPacket, recipientsOnly, decrypt, verify, collector);
                // Integrity is confirmed only after the inner packets have all been read through.
                protectedPacket.VerifyIntegrity();
            }
            // Reaching this line means data was decrypted, which RequireEncryption checks later.
            messageDecrypted = true;
        }

        /// <summary>
        /// Copies clear-signed text to the output while hashing its canonical form with each
        /// algorithm the armor Hash header names, or with every supported algorithm when it names
        /// none. It then decodes the signature block that follows and checks each signature against
        /// the hash for its algorithm.
        /// </summary>
        private void VerifyClearSignatureStreaming(ArmoredStream armor)
        {
            ByteBuffer message = new ByteBuffer();
            ByteBuffer hashHeader = new ByteBuffer();
            hashHeader.SetText(armor.HashHeader());
            PacketList hashes = new PacketList();
            ByteBuffer algorithms = new ByteBuffer();
            // The header is split at commas and each name trimmed. For "SHA256, SHA512" (14
            // characters): first start 0 and end 6 give "SHA256" and end becomes 7; then no comma
            // is found, end becomes 14, " SHA512" is trimmed to "SHA512", and end 15 stops the
            // loop.
            if (hashHeader.Length() > 0)
            {
                int end = 0;
                int start = 0;
                ByteBuffer name = new ByteBuffer();
                do
                {
                    start = end;
                    end = hashHeader.IndexOf(",", start);
                    end = end < 0 ? hashHeader.Length() : end;
                    name.SetFrom(hashHeader.Slice(start), end - start);
                    name.Trim();
                    algorithms.AppendByte(PgpUtil.GetHashAlgorithmId(name.GetText()));
                    CfbBlockCipher hash = PgpUtil.CreateHash(PgpUtil.GetHashAlgorithmId(name.GetText()));
                    hashes.Add(hash);
                    end++;
                } while (end <= hashHeader.Length());
            }
            else
            {
                // algorithms and hashes are filled in step, so index i in one matches index i in
                // the other.
                for (int index = 0; index < PgpUtil.GetSupportedHashAlgorithms().Length; index++)
                {
                    algorithms.AppendByte(PgpUtil.GetSupportedHashAlgorithms()[index]);
                    CfbBlockCipher hash = PgpUtil.CreateHash(PgpUtil.GetSupportedHashAlgorithms()[index]);
                    hashes.Add(hash);
                }
            }
            byte[] buffer = new byte[0x20000];
            ByteBuffer canonical = new ByteBuffer();
            ByteBuffer remainder = new ByteBuffer();
            int count = 0;
            do
            {
                try
                {
                    // True reads the text part of the armor here; the second loop passes false to
                    // read the signature part.
                    count = armor.ReadInto(buffer, 131072, true);
                    if (count > 0)
                    {
                        canonical.Clear();
                        // Each chunk is canonicalized for hashing, while the output receives the
                        // bytes as read; remainder carries whatever CanonicalizeText holds back
                        // from one chunk to the next.
                        PgpUtil.CanonicalizeText(buffer, count, false, canonical, remainder);
                        for (int index = 0; index < hashes.Count; index++)
                        {
                            CfbBlockCipher hash = (CfbBlockCipher)hashes[index];
                            PgpUtil.UpdateHash(hash, canonical.GetBytes(), 0, canonical.Length());
                        }
                        this.outputStream.Write(buffer, 0, count);
                    }
                    else
                    {
                        // At the end of the text, the held-back tail is trimmed of trailing spaces
                        // and hashed last.
                        ByteBuffer trimmed = new ByteBuffer();
                        PgpUtil.TrimTrailingSpaces(remainder, trimmed);
                        if (trimmed.Length() > 0)
                        {
                            for (int index = 0; index < hashes.Count; index++)
                            {
                                CfbBlockCipher hash = (CfbBlockCipher)hashes[index];
                                PgpUtil.UpdateHash(hash, trimmed.GetBytes(), trimmed.Length());
                            }
                        }
                    }
                }
                catch (IOException ex)
                {
                    throw new PgpException(ex, 116, "Error writing data.");
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new PgpException(ex);
                }
            } while (count >= 0);
            ByteBuffer signatureData = new ByteBuffer();
            do
            {
                count = armor.ReadInto(buffer, 131072, false);
                if (count > 0)
                {
                    signatureData.AppendBytes(buffer, count);
                }
            } while (count >= 0);
            PacketList packets = new PacketList();
            // Only signature packets in the block are checked; any others are ignored.
            BlockCodec.DecodeBlockList(packets, signatureData.GetBytes(), signatureData.Length());
            message.SetText("Packets in clear signature: count = ");
            message.AppendNumber(packets.Count);
            LogVerbose(message.GetText());
            LogPackets(packets);
            for (int index = 0; index < packets.Count; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                if (packet.GetTag() == 2)
                {
                    SignaturePacket signature = (SignaturePacket)packet;
                    this.VerifySignatureWithHashes(signature, algorithms, hashes);
                }
            }
        }

        /// <summary>
        /// Looks up the issuer key, checks the signature against hash and maps the result to a
        /// status: 0 valid, 1 invalid, 2 key not found, 3 valid but revoked. With
        /// RequireValidSignature any nonzero status throws before the result event; otherwise the
        /// status is reported and decoding goes on.
        /// </summary>
        private void VerifySignature(SignaturePacket signature, CfbBlockCipher hash)
        {
            ByteBuffer keyId = new ByteBuffer();
            PgpUtil.ToHex(signature.GetIssuerKeyId(), 8, keyId);
            // Signature details are announced before the key lookup, so the callback hears about a
            // signature even when no key is found.
            HandleSignatureInfo(keyId.GetText(), PgpUtil.GetHashAlgorithmName(signature.GetHashAlgorithm()), PgpUtil.GetPublicKeyAlgorithmName(signature.GetPublicKeyAlgorithm()));
            int status = 2;
            KeyEntry key = null;
            key = FindVerificationKey(keyId.GetText());
            if (key != null)
            {
                bool valid = false;
                valid = key.Verify(signature, keyId.GetText(), hash);
                status = valid ? 0 : 1;
                // Revocation is checked only for signatures that verified.
                if (valid && key.GetPublicKey().IsRevoked(keyId.GetText()))
                {
                    status = 3;
                }
            }
            if (requireValidSignature)
            {
                if (status == 2)
                {
                    throw new PgpException(114, "The required signer key could not be found.");
                }
                if (status == 1)
                {
                    throw new PgpException(119, "The signature could not be verified.");
                }
                if (status == 3)
                {
                    throw new PgpException(119, "The signer key has been revoked.");
                }
            }
            HandleVerificationResult(keyId.GetText(), status);
        }

        /// <summary>
        /// Decodes the signature packets in data, starts one hash per signature packet, streams the
        /// whole input through all of them while copying it to the output, then checks each
        /// signature with its own hash.
        /// </summary>
        private void VerifyDetachedSignature(byte[] data, int length)
        {
            PacketList packets = new PacketList();
            ByteBuffer message = new ByteBuffer();
            BlockCodec.DecodeBlockList(packets, data, length);
            message.SetText("Packets in detached signature: count = ");
            message.AppendNumber(packets.Count);
            LogVerbose(message.GetText());
            LogPackets(packets);
            PacketList hashes = new PacketList();
            for (int index = 0; index < packets.Count; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                if (packet.GetTag() == 2)
                {
                    SignaturePacket signature = (SignaturePacket)packet;
                    CfbBlockCipher hash = PgpUtil.CreateHash(signature.GetHashAlgorithm());
                    hashes.Add(hash);
                }
            }
            try
            {
                byte[] buffer = new byte[0x20000];
                bool hasData = false;
                int count = 0;
                // This loop stops at the first count that is not positive.
                while ((count = inputStream.Read(buffer)) > 0)
                {
                    if (!hasData)
                    {
                        hasData = true;
                    }
                    for (int index = 0; index < hashes.Count; index++)
                    {
                        CfbBlockCipher hash = (CfbBlockCipher)hashes[index];
                        PgpUtil.UpdateHash(hash, buffer, 0, count);
                    }
                    this.outputStream.Write(buffer, 0, count);
                    // Progress counts input bytes as they pass through to the output.
                    ReportProgress(count);
                }
                // Empty input is an error (141) unless AllowEmptyInput is set.
                if (!allowEmptyInput && !hasData)
                {
                    throw new PgpException(141, PgpUtil.GetErrorMessage(141));
                }
            }
            catch (IOException ex)
            {
                throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ex));
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new PgpException(ex);
            }
            int hashIndex = 0;
            for (int index = 0; index < packets.Count; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                if (packet.GetTag() == 2)
                {
                    SignaturePacket signature = (SignaturePacket)packet;
                    // hashIndex moves on only at signature packets, the same order in which the
                    // hashes were created above.
                    CfbBlockCipher hash = (CfbBlockCipher)hashes[hashIndex++];
                    this.VerifySignature(signature, hash);
                }
            }
        }

        /// <summary>
        /// Reads the whole input, or the detached signature data, into memory, strips ASCII armor
        /// if present and keeps its headers. It then either verifies a clear-signed or detached
        /// signature directly, or decodes the packets and hands the list to ProcessPacketList.
        /// </summary>
        private void DecodeInMemory()
        {
            ByteBuffer input = new ByteBuffer();
            bool detached = false;
            if (detachedSignatureData != null && detachedSignatureData.Length() > 0 && (operation == 6 || operation == 7))
            {
                detached = true;
                LogInfo("Detached signature specified, starting to verify detached signature");
                if (PgpUtil.FileExists(detachedSignatureData.GetText()))
                {
                    ByteBuffer fileData = new ByteBuffer();
                    fileData.SetText("Read deatched signature data from: \"");
                    fileData.Append(detachedSignatureData.GetText(), detachedSignatureData.Length());
                    fileData.Append("\"");
                    LogInfo(fileData.GetText());
                    fileData.Clear();
                    PgpUtil.ReadFile(detachedSignatureData.GetText(), fileData);
                    detachedSignatureData.CopyFrom(fileData);
                }
                // In detached mode the buffer holds the signature, not the message;
                // VerifyDetachedSignature reads the message from inputStream.
                input.CopyFrom(detachedSignatureData);
                detachedSignatureData.Clear();
            }
            else
            {
                ReadAll(inputStream, input);
                if (!allowEmptyInput && input.Length() <= 0)
                {
                    throw new PgpException(141, PgpUtil.GetErrorMessage(141));
                }
            }
            // An allowed empty input produces no output and raises no events.
            if (input.Length() > 0)
            {
                headers.Clear();
                if (PgpUtil.IsArmorStart(input.GetBytes()[0]))
                {
                    ArmoredStream armor = new ArmoredStream();
                    LogInfo("Message is ASCII armored, starting to decode ASCII armor");
                    armor.ParseArmor(input, false);
                    // From here on, input holds the binary packets taken out of the armor.
                    input.SetBytes(armor.Data(), armor.DataLength());
                    for (int index = 0; index < armor.HeaderCount(); index++)
                    {
                        headers.Add(new HeaderEntry(armor.GetHeaderName(index), armor.GetHeaderValue(index)));
                    }
                    if (armor.ArmorType() == 6)
                    {
                        // Clear-signed text is written out and verified, and no packet processing
                        // follows.
                        this.VerifyClearSignature(armor.ClearText(), armor.Data(), armor.DataLength());
                        return;
                    }
                    if (armor.ArmorType() == 5)
                    {
                        if (detached)
                        {
                            // An armored signature block with a detached run is verified against
                            // the message stream, and the method ends.
                            this.VerifyDetachedSignature(armor.Data(), armor.DataLength());
                            return;
                        }
                        LogInfo("Warning: Not a signed message.");
                    }
                    if (recursiveDecryptMode == 0)
                    {
                        recursiveDecode = false;
                        int count = armor.HeaderCount();
                        for (int index = 0; index < count; index++)
                        {
                            ByteBuffer value = new ByteBuffer();
                            value.SetText(armor.GetHeaderValue(index));
                            if (value.IndexOf("PGP Command Line") >= 0)
                            {
                                recursiveDecode = true;
                                LogVerbose("Found special Version header, will recursive decode the message.");
                                break;
                            }
                        }
                    }
                }
                else if (detached)
                {
                    this.VerifyDetachedSignature(input.GetBytes(), input.Length());
                }
                PacketList packets = new PacketList();
                BlockCodec.DecodeBlockList(packets, input.GetBytes(), input.Length());
                LogInfo("Starting to decode packets");
                LogPackets(packets);
                // The flags come from the mode, the same way as in the streaming path.
                ProcessPacketList(packets, operation == 8, operation == 5 || operation == 7, operation == 6 || operation == 7);
                LogInfo("Finished decoding packets");
            }
        }

        /// <summary>
        /// Rewrites packets in place until only literal output is left: an encrypted run is
        /// replaced by its decrypted packets, a compressed packet by its contents, and a verified
        /// signature pair is removed. After each rewrite the state returns to 0 and index steps
        /// back, so the loop visits the same position again. index runs one past the end with a
        /// null packet, so a run at the end of the list still gets closed.
        /// </summary>
        private void ProcessPacketList(PacketList packets, bool recipientsOnly, bool decrypt, bool verify)
        {
            if (packets == null || packets.Count <= 0)
            {
                return;
            }
            int state = 0;
            int start = 0;
            ByteBuffer message = new ByteBuffer();
            // Example: for [session key, encrypted data], index 0 sets state 1 and steps back;
            // state 1 accepts indexes 0 and 1; at index 2 (null) both are decrypted, removed and
            // replaced by the plaintext packets from position 0, and the scan starts again there.
            for (int index = 0; index <= packets.Count; index++)
            {
                MpiWriter packet = index < packets.Count ? (MpiWriter)packets[index] : null;
                switch (state)
                {
                    case 0:
                        if (packet == null)
                        {
                            break;
                        }
                        if (packet.GetTag() == 1 || packet.GetTag() == 3 || packet.GetTag() == 9 || packet.GetTag() == 18)
                        {
                            state = 1;
                            LogInfo("Found encrypted packet");
                        }
                        else if (packet.GetTag() == 2 || packet.GetTag() == 4)
                        {
                            state = 2;
                            LogInfo("Found signed packet");
                        }
                        else if (packet.GetTag() == 8)
                        {
                            state = 3;
                            LogInfo("Found compressed packet");
                        }
                        else if (packet.GetTag() == 11)
                        {
                            state = 4;
                            LogInfo("Found literal packet");
                        }
                        else if (packet.GetTag() == 10)
                        {
                            LogInfo("Skip marker packet");
                        }
                        else
                        {
                            throw new PgpException(123, "Unknown PGP message type");
                        }
                        // Stepping back reads the same packet again under the new state; start
                        // marks where the run began.
                        if (state != 0)
                        {
                            start = index;
                            index--;
                        }
                        break;
                    case 1:
                        // A run of encryption packets ends at the first packet of another kind or
                        // at the end of the list.
                        if (packet == null || (packet.GetTag() != 1 && packet.GetTag() != 3 && packet.GetTag() != 9 && packet.GetTag() != 18))
                        {
                            if (recipientsOnly || decrypt)
                            {
                                PacketList decrypted = new PacketList();
                                LogInfo("Starting to decrypt message");
                                DecryptPackets(packets, start, index, recipientsOnly, decrypted);
                                // Removing at start while counting index down leaves index equal
                                // to start, which is where the decrypted packets go.
                                while (index > start)
                                {
                                    packets.RemoveAt(start);
                                    index--;
                                }
                                for (int offset = 0; offset < decrypted.Count; offset++)
                                {
                                    packets.InsertAt(decrypted[offset], index + offset);
                                }
                                LogInfo("Finished decrypting message");
                            }
                            // Without decrypt or recipients-only, the encrypted run stays in the
                            // list, and scanning goes on with the packet that ended it.
                            state = 0;
                            index--;
                        }
                        break;
                    case 2:
                        if (packet != null)
                        {
                            LogInfo("Starting to verify message");
                            if (packet.GetTag() == 4)
                            {
                                if (verify)
                                {
                                    LiteralDataPacket literal = null;
                                    int depth = 0;
                                    int position;
                                    // One-pass headers and signatures nest, so depth pairs a
                                    // header with its own signature. For [OPS, OPS, Literal, Sig,
                                    // Sig], depth goes 1, 2, then 1 and 0 at index 4, so the last
                                    // signature closes the first header.
                                    for (position = index; position < packets.Count; position++)
                                    {
                                        MpiWriter next = (MpiWriter)packets[position];
                                        if (next.GetTag() == 4)
                                        {
                                            depth++;
                                        }
                                        else if (next.GetTag() == 11)
                                        {
                                            literal = (LiteralDataPacket)next;
                                        }
                                        else if (next.GetTag() == 2)
                                        {
                                            if (--depth == 0)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    // A missing literal or a missing closing signature means the
                                    // pairing cannot be resolved, reported as 134.
                                    if (literal == null || position >= packets.Count)
                                    {
                                        throw new PgpException(134, "Unsupported signature structure.");
                                    }
                                    VerifyLiteralSignature((SignaturePacket)packets[position], literal);
                                    // The later index is removed first so that index still points
                                    // at the one-pass header.
                                    packets.RemoveAt(position);
                                    packets.RemoveAt(index);
                                    state = 0;
                                    index--;
                                }
                            }
                            else if (packet.GetTag() == 2)
                            {
                                if (verify)
                                {
                                    // A signature is checked only when the very next packet is a
                                    // literal; it is then removed and scanning starts again at the
                                    // same index.
                                    if (index + 1 < packets.Count)
                                    {
                                        MpiWriter next = (MpiWriter)packets[index + 1];
                                        if (next.GetTag() == 11)
                                        {
                                            LiteralDataPacket literal = (LiteralDataPacket)next;
                                            VerifyLiteralSignature((SignaturePacket)packet, literal);
                                            packets.RemoveAt(index);
                                            state = 0;
                                            index--;
                                        }
                                    }
                                }
                                else
                                {
                                    ReportError(119, "A signature was detected, but not verified.");
                                }
                            }
                            LogInfo("Finished verifying message");
                        }
                        break;
                    case 3:
                        if (packet != null && packet.GetTag() == 8)
                        {
                            PacketList decompressed = new PacketList();
                            ByteBuffer data = new ByteBuffer();
                            LogInfo("Starting to decompress message");
                            ((CompressedDataPacket)packet).Decompress(data);
                            BlockCodec.DecodeBlockList(decompressed, data.GetBytes(), data.Length());
                            message.SetText("Decompressed packets: count = ");
                            message.AppendNumber(decompressed.Count);
                            LogVerbose(message.GetText());
                            LogPackets(decompressed);
                            packets.RemoveAt(index);
                            for (int offset = 0; offset < decompressed.Count; offset++)
                            {
                                packets.InsertAt(decompressed[offset], index + offset);
                            }
                            state = 0;
                            index--;
                            LogInfo("Finished decompressing message");
                        }
                        break;
                    case 4:
                        if (packet != null && packet.GetTag() == 11)
                        {
                            LogInfo("Starting to output message");
                            LiteralDataPacket literal = (LiteralDataPacket)packet;
                            // When the literal's contents decode as a nested message, break skips
                            // writing the literal itself; any exception falls back to writing it.
                            if (recursiveDecode)
                            {
                                try
                                {
                                    LogInfo("trying to recursive decode.");
                                    PacketList inner = new PacketList();
                                    BlockCodec.DecodeBlockList(inner, literal.GetData(), literal.GetDataLength());
                                    LogInfo("Starting to decode packets");
                                    LogPackets(packets);
                                    ProcessPacketList(inner, recipientsOnly, decrypt, verify);
                                    break;
                                }
                                catch (Exception)
                                {
                                    LogInfo("Recursive decode finished.");
                                }
                            }
                            try
                            {
                                this.outputStream.Write(literal.GetData(), 0, literal.GetDataLength());
                            }
                            catch (IOException ex)
                            {
                                throw new PgpException(ex, 116, "Error writing data.");
                            }
                            fileName.SetText(literal.GetFileName());
                            LogInfo("Finished outputing message");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Finds the first collected hash whose algorithm byte equals the signature's hash
        /// algorithm; algorithms and hashes share indexes. It checks against a clone, leaving the
        /// collected hash untouched for other signatures. Example: with algorithm bytes 2 and 8 and
        /// a signature naming 8, hashes[1] is used. No match throws 119.
        /// </summary>
        private void VerifySignatureWithHashes(SignaturePacket signature, ByteBuffer algorithms, PacketList hashes)
        {
            int index = 0;
            while (true)
            {
                if (index >= algorithms.Length())
                {
                    throw new PgpException(119, "Cannot find hash value.");
                }
                if (signature.GetHashAlgorithm() == (algorithms.ByteAt(index) & 0xFF))
                {
                    CfbBlockCipher hash = (CfbBlockCipher)hashes[index];
                    CfbBlockCipher copy = PgpUtil.CloneHash(hash);
                    this.VerifySignature(signature, copy);
                    break;
                }
                index++;
            }
        }

        /// <summary>
        /// Hashes the literal's whole data with the signature's algorithm in one call, then checks
        /// the signature.
        /// </summary>
        private void VerifyLiteralSignature(SignaturePacket signature, LiteralDataPacket literal)
        {
            CfbBlockCipher hash = PgpUtil.CreateHash(signature.GetHashAlgorithm());
            try
            {
                PgpUtil.UpdateHash(hash, literal.GetData(), literal.GetDataLength());
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new PgpException(ex);
            }
            this.VerifySignature(signature, hash);
        }

        /// <summary>
        /// Writes the clear text out as given, then checks each signature against that text with
        /// trailing spaces trimmed, wrapped as a literal with format 116, the same form
        /// ClearSignInMemory signs.
        /// </summary>
        private void VerifyClearSignature(string clearText, byte[] data, int length)
        {
            ByteBuffer text = new ByteBuffer();
            ByteBuffer message = new ByteBuffer();
            PgpUtil.EncodeText(text, clearText);
            try
            {
                this.outputStream.Write(text.GetBytes(), 0, text.Length());
            }
            catch (IOException ex)
            {
                throw new PgpException(ex, 116, "Error writing data.");
            }
            PacketList packets = new PacketList();
            BlockCodec.DecodeBlockList(packets, data, length);
            message.SetText("Packets in clear signature: count = ");
            message.AppendNumber(packets.Count);
            LogVerbose(message.GetText());
            LogPackets(packets);
            ByteBuffer trimmed = new ByteBuffer();
            LiteralDataPacket literal = new LiteralDataPacket();
            PgpUtil.TrimTrailingSpaces(text, trimmed);
            literal.SetData(trimmed.GetBytes(), trimmed.Length());
            literal.SetFormat(116);
            for (int index = 0; index < packets.Count; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                if (packet.GetTag() == 2)
                {
                    SignaturePacket signature = (SignaturePacket)packet;
                    VerifyLiteralSignature(signature, literal);
                }
            }
        }

        /// <summary>
        /// In-memory counterpart of DecryptPacketStream for packets from start up to end. It
        /// reports every recipient and stops there in recipients-only mode. Otherwise it recovers
        /// the session key in two passes, exact matches and passphrase first and then wildcard
        /// entries, decrypts each data packet in the range and parses the plaintext into output.
        /// </summary>
        private void DecryptPackets(PacketList packets, int start, int end, bool recipientsOnly, PacketList output)
        {
            ByteBuffer keyId = new ByteBuffer();
            for (int index = start; index < end; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                if (packet.GetTag() == 1)
                {
                    PublicKeyEncryptedSessionKey keyPacket = (PublicKeyEncryptedSessionKey)packet;
                    keyId.Clear();
                    PgpUtil.ToHex(keyPacket.GetKeyId(), 8, keyId);
                    this.HandleRecipientInfo(keyId.GetText(), PgpUtil.GetPublicKeyAlgorithmName(keyPacket.GetPublicKeyAlgorithm()));
                }
            }
            // Recipients are reported before this return, so mode 8 sees every recipient without
            // needing a key.
            if (recipientsOnly)
            {
                return;
            }
            HashState sessionKey = new HashState();
            byte algorithm = 0;
            for (int index = start; index < end && sessionKey.Length() <= 0; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                if (packet.GetTag() == 1)
                {
                    PublicKeyEncryptedSessionKey keyPacket = (PublicKeyEncryptedSessionKey)packet;
                    keyId.Clear();
                    PgpUtil.ToHex(keyPacket.GetKeyId(), 8, keyId);
                    KeyEntry key = null;
                    key = this.FindDecryptionKey(keyId.GetText(), false);
                    if (key != null)
                    {
                        key.SetOperation(this);
                        key.DecryptSessionKey(keyPacket);
                        sessionKey.SetBytes(keyPacket.GetSessionKey(), keyPacket.GetSessionKeyLength());
                        algorithm = keyPacket.GetSymmetricAlgorithm();
                    }
                }
                else if (packet.GetTag() == 3)
                {
                    if (!PgpUtil.IsNullOrEmpty(this.GetPassphrase()))
                    {
                        SymmetricKeyEncryptedSessionKeyPacket symmetricPacket = (SymmetricKeyEncryptedSessionKeyPacket)packet;
                        symmetricPacket.EncryptSessionKey(this.GetPassphrase(), sessionKey);
                        algorithm = symmetricPacket.GetSymmetricAlgorithm();
                    }
                }
            }
            ByteBuffer message = new ByteBuffer();
            message.SetText("Symmetric algorithm is: ");
            message.Append(PgpUtil.GetSymmetricAlgorithmName(algorithm));
            LogInfo(message.GetText());
            for (int index = start; index < end && sessionKey.Length() <= 0; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                if (packet.GetTag() == 1)
                {
                    PublicKeyEncryptedSessionKey keyPacket = (PublicKeyEncryptedSessionKey)packet;
                    keyId.Clear();
                    PgpUtil.ToHex(keyPacket.GetKeyId(), 8, keyId);
                    KeyEntry key = null;
                    key = this.FindDecryptionKey(keyId.GetText(), true);
                    if (key != null)
                    {
                        key.SetOperation(this);
                        key.DecryptSessionKey(keyPacket);
                        sessionKey.SetBytes(keyPacket.GetSessionKey(), keyPacket.GetSessionKeyLength());
                    }
                }
            }
            if (sessionKey.Length() <= 0)
            {
                throw new PgpException(130, "The required decryption key was not specified.");
            }
            if (!PgpUtil.Contains(PgpUtil.GetSupportedSymmetricAlgorithms(), algorithm))
            {
                ByteBuffer error = new ByteBuffer();
                error.SetText("Unsupported symmetric algorithm: ");
                error.Append(PgpUtil.GetSymmetricAlgorithmName(algorithm));
                error.Append(".");
                throw new PgpException(125, error.GetText());
            }
            LogVerbose("Decrypted packets:");
            ByteBuffer plain = new ByteBuffer();
            // Every data packet in the range is decrypted with the same key; other packets leave
            // plain empty and add nothing.
            for (int index = start; index < end; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                plain.Clear();
                if (packet.GetTag() == 9)
                {
                    if (this.requireIntegrityProtected)
                    {
                        throw new PgpException(146, "Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet.");
                    }
                    SymmetricEncryptedDataPacket dataPacket = (SymmetricEncryptedDataPacket)packet;
                    dataPacket.DecryptInto(sessionKey.GetBytes(), sessionKey.Length(), algorithm, plain);
                }
                else if (packet.GetTag() == 18)
                {
                    SymmetricIntegrityProtectedDataPacket protectedPacket = (SymmetricIntegrityProtectedDataPacket)packet;
                    protectedPacket.DecryptInto(sessionKey.GetBytes(), sessionKey.Length(), algorithm, plain);
                    // Integrity is checked right after each packet is decrypted and before its
                    // contents are parsed.
                    protectedPacket.VerifyIntegrity();
                }
                if (plain.Length() > 0)
                {
                    BlockCodec.DecodeBlockList(output, plain.GetBytes(), plain.Length());
                }
            }
            messageDecrypted = true;
            LogPackets(output);
        }

        /// <summary>
        /// Builds a chain of writers around the output: armor outermost, then the encrypted data
        /// packet, then compression, with the literal packet writing into the innermost layer.
        /// Session keys are written before the encrypted layer takes over. One-pass headers go
        /// before the literal and signatures after it, all through the innermost writer, so they
        /// end up inside compression and encryption.
        /// </summary>
        private void EncodeStreaming()
        {
            bool sign = operation == 3 || operation == 4;
            ArmoredStream armor;
            if (sign && clearSign)
            {
                LogInfo("Clear signature selected, encryption and compression will be ignored");
                this.ClearSignStreaming();
                return;
            }
            // Detached signatures are produced by EncodeInMemory, which reads from the streams
            // already opened.
            if (sign && detachedSignature)
            {
                EncodeInMemory();
                return;
            }
            armor = new ArmoredStream();
            CopyHeaders(armor);
            armor.SetWrapHeaders(splitHeaders);
            // Armor type 0 writes an armored message; 99 passes the bytes through without armor.
            armor.SetArmorType(this.IsArmored() ? 0 : 99);
            armor.StartWriting(this.outputStream);
            // A compression name whose id is 0 means no compression layer.
            bool compress = PgpUtil.GetCompressionId(this.GetCompressionMethod()) != 0;
            bool encrypt = operation == 2 || operation == 4;
            // The test uses the default cipher name, the same check SelectAlgorithms makes.
            if (encrypt && PgpUtil.GetSymmetricAlgorithmId(this.GetDefaultEncryption()) == 0)
            {
                encrypt = false;
            }
            IArmorWriter writer = armor;
            ByteBuffer message = new ByteBuffer();
            SymmetricEncryptedDataPacket encryptedPacket = new SymmetricEncryptedDataPacket();
            SymmetricIntegrityProtectedDataPacket protectedPacket = new SymmetricIntegrityProtectedDataPacket();
            CompressedDataPacket compressedPacket = new CompressedDataPacket();
            if (encrypt)
            {
                message.SetText("Starting to encrypt, encryption algorithm is ");
                message.Append(this.GetEncryptionMethod());
                LogInfo(message.GetText());
                // The session-key packets go to the current writer before writer is replaced, so
                // they sit outside the encrypted packet.
                if (useIntegrityProtection)
                {
                    protectedPacket.SetOutput(writer);
                    WriteSessionKeyPackets(writer, (EncryptedPacketBase)protectedPacket);
                    writer = protectedPacket;
                }
                else
                {
                    encryptedPacket.SetOutput(writer);
                    WriteSessionKeyPackets(writer, (EncryptedPacketBase)encryptedPacket);
                    writer = encryptedPacket;
                }
            }
            if (compress)
            {
                message.SetText("Starting to compress, compression algorithm is ");
                message.Append(this.GetCompressionMethod());
                LogInfo(message.GetText());
                compressedPacket.SetOutput(writer);
                compressedPacket.SetCompressionLevel(compressionLevel);
                compressedPacket.SetAlgorithm(PgpUtil.GetCompressionId(this.GetCompressionMethod()));
                LogPacket(compressedPacket);
                writer = compressedPacket;
            }
            PacketList keys = signingKeys;
            CfbBlockCipher hash = null;
            if (sign)
            {
                message.SetText("Starting one pass signature, signing algorithm is ");
                message.Append(this.GetSigningHash());
                LogInfo(message.GetText());
                byte hashId = PgpUtil.GetHashAlgorithmId(this.GetSigningHash());
                // An unknown or unsupported hash name stops encoding with 126 before any data is
                // read.
                if (!PgpUtil.Contains(PgpUtil.GetSupportedHashAlgorithms(), hashId))
                {
                    ByteBuffer error = new ByteBuffer();
                    error.SetText("Unsupported signing algorithm: ");
                    error.Append(this.GetSigningHash());
                    error.Append(".");
                    throw new PgpException(126, error.GetText());
                }
                ByteBuffer encoded = new ByteBuffer();
                PacketList signaturePackets = new PacketList();
                hash = PgpUtil.CreateHash(hashId);
                // The same hash object is updated with every input chunk below and cloned for each
                // signer at the end.
                CreateSignaturePackets(hash, keys, signaturePackets, true, false);
                LogPackets(signaturePackets);
                BlockCodec.EncodeBlockList(signaturePackets, encoded);
                writer.WriteBytes(encoded.GetBytes(), encoded.Length());
            }
            LogInfo("Starting to write PGPLiteralDataPacket");
            LiteralDataPacket literal = new LiteralDataPacket();
            // An explicit Filename wins; otherwise the input file's name is used and also stored
            // in fileName.
            if (fileName.Length() > 0)
            {
                literal.SetFileName(fileName.GetText());
            }
            else if (inputFile.Length() > 0)
            {
                PgpUtil.GetFileName(inputFile.GetText(), fileName);
                literal.SetFileName(fileName.GetText());
            }
            literal.SetOutput(writer);
            LogPacket(literal);
            int count = 0;
            byte[] buffer = new byte[0x20000];
            bool hasData = false;
            do
            {
                try
                {
                    // The loop continues until Read returns a negative count.
                    count = inputStream.Read(buffer, 0, 131072);
                }
                catch (IOException ex)
                {
                    throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ex));
                }
                if (count > 0)
                {
                    if (!hasData)
                    {
                        hasData = true;
                    }
                    literal.WriteBytes(buffer, count);
                    if (sign)
                    {
                        try
                        {
                            PgpUtil.UpdateHash(hash, buffer, count);
                        }
                        catch (System.Security.Cryptography.CryptographicException ex)
                        {
                            throw new PgpException(ex);
                        }
                    }
                }
                // ReportProgress ignores counts that are not positive, including the final
                // end-of-stream value.
                ReportProgress(count);
            } while (count >= 0);
            if (!allowEmptyInput && !hasData)
            {
                throw new PgpException(141, PgpUtil.GetErrorMessage(141));
            }
            // The literal packet is closed before the signatures are written, so they follow it as
            // separate packets.
            literal.FinishWriting(false);
            LogInfo("Finished writing PGPLiteralDataPacket");
            if (sign)
            {
                message.SetText("Starting signing, signing algorithm is ");
                message.Append(this.GetSigningHash());
                LogInfo(message.GetText());
                ByteBuffer encoded = new ByteBuffer();
                PacketList signaturePackets = new PacketList();
                CreateSignaturePackets(hash, keys, signaturePackets, false, true);
                LogPackets(signaturePackets);
                BlockCodec.EncodeBlockList(signaturePackets, encoded);
                writer.WriteBytes(encoded.GetBytes(), encoded.Length());
                LogInfo("Finished signing");
            }
            // Called on the innermost writer once the literal and any signatures have been
            // written.
            writer.FinishWriting(true);
            if (compress)
            {
                LogInfo("Finished compressing data");
            }
            if (encrypt)
            {
                LogInfo("Finished encrypting data");
            }
        }

        /// <summary>
        /// Generates or derives the session key, writes the session-key packets through writer,
        /// then keys encryptedPacket with the same key. The cast must match useIntegrityProtection,
        /// which is also how EncodeStreaming chose the packet type.
        /// </summary>
        private void WriteSessionKeyPackets(IArmorWriter writer, EncryptedPacketBase encryptedPacket)
        {
            byte algorithm = PgpUtil.GetSymmetricAlgorithmId(GetEncryptionMethod());
            // An effective cipher name whose id is 0 writes nothing here.
            if (algorithm != 0)
            {
                if (!PgpUtil.Contains(PgpUtil.GetSupportedSymmetricAlgorithms(), algorithm))
                {
                    ByteBuffer error = new ByteBuffer();
                    error.SetText("Unsupported symmetric algorithm: ");
                    error.Append(GetEncryptionMethod());
                    error.Append(".");
                    throw new PgpException(125, error.GetText());
                }
                HashState sessionKey = new HashState();
                PacketList keyPackets = new PacketList();
                CreateSessionKeyPackets(keyPackets, sessionKey);
                LogPackets(keyPackets);
                ByteBuffer encoded = new ByteBuffer();
                BlockCodec.EncodeBlockList(keyPackets, encoded);
                writer.WriteBytes(encoded.GetBytes(), encoded.Length());
                if (useIntegrityProtection)
                {
                    SymmetricIntegrityProtectedDataPacket protectedPacket = (SymmetricIntegrityProtectedDataPacket)encryptedPacket;
                    protectedPacket.InitEncryption(sessionKey.GetBytes(), sessionKey.Length(), algorithm);
                }
                else
                {
                    SymmetricEncryptedDataPacket dataPacket = (SymmetricEncryptedDataPacket)encryptedPacket;
                    dataPacket.Encrypt(sessionKey.GetBytes(), sessionKey.Length(), algorithm);
                }
            }
        }

        /// <summary>
        /// Writes a clear-signed armor: the input text is copied into the armor as it is read, a
        /// normalized and canonical copy is hashed, and the signature packets built from that hash
        /// are appended as the armor's data.
        /// </summary>
        private void ClearSignStreaming()
        {
            byte hashId = PgpUtil.GetHashAlgorithmId(this.GetSigningHash());
            if (!PgpUtil.Contains(PgpUtil.GetSupportedHashAlgorithms(), hashId))
            {
                ByteBuffer error = new ByteBuffer();
                error.SetText("Unsupported signing algorithm: ");
                error.Append(this.GetSigningHash());
                error.Append(".");
                throw new PgpException(126, error.GetText());
            }
            ArmoredStream armor = new ArmoredStream();
            CopyHeaders(armor);
            armor.SetArmorType(6);
            armor.SetHashHeader(this.GetSigningHash());
            CfbBlockCipher hash = PgpUtil.CreateHash(hashId);
            armor.StartWriting(this.outputStream);
            LogInfo("Starting to write message");
            int count = 0;
            byte[] buffer = new byte[0x20000];
            bool hasData = false;
            ByteBuffer canonical = new ByteBuffer();
            ByteBuffer normalized = new ByteBuffer();
            ByteBuffer remainder = new ByteBuffer();
            do
            {
                try
                {
                    count = inputStream.Read(buffer, 0, 131072);
                }
                catch (IOException ex)
                {
                    throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ex));
                }
                if (count > 0)
                {
                    if (!hasData)
                    {
                        hasData = true;
                    }
                    // The raw chunk goes to the armor as clear text, while a copy with normalized
                    // line endings and canonical form feeds the hash.
                    armor.BufferWrite(buffer, count, true);
                    try
                    {
                        canonical.Clear();
                        normalized.Clear();
                        PgpUtil.NormalizeLineEndings(buffer, count, normalized);
                        PgpUtil.CanonicalizeText(normalized.GetBytes(), normalized.Length(), false, canonical, remainder);
                        PgpUtil.UpdateHash(hash, canonical.GetBytes(), canonical.Length());
                    }
                    catch (System.Security.Cryptography.CryptographicException ex)
                    {
                        PgpException error = new PgpException(ex);
                        throw error;
                    }
                }
                else
                {
                    ByteBuffer trimmed = new ByteBuffer();
                    normalized.Clear();
                    // At the end of input the held-back tail is normalized, trimmed of trailing
                    // spaces and hashed last.
                    PgpUtil.NormalizeLineEndings(remainder.GetBytes(), remainder.Length(), normalized);
                    PgpUtil.TrimTrailingSpaces(normalized, trimmed);
                    if (trimmed.Length() > 0)
                    {
                        try
                        {
                            PgpUtil.UpdateHash(hash, trimmed.GetBytes(), trimmed.Length());
                        }
                        catch (System.Security.Cryptography.CryptographicException ex)
                        {
                            PgpException error = new PgpException(ex);
                            throw error;
                        }
                    }
                }
                ReportProgress(count);
            } while (count >= 0);
            if (!allowEmptyInput && !hasData)
            {
                throw new PgpException(141, PgpUtil.GetErrorMessage(141));
            }
            LogInfo("Finished writing message");
            ByteBuffer message = new ByteBuffer();
            message.SetText("Starting signing, signing algorithm is ");
            message.Append(this.GetSigningHash());
            LogInfo(message.GetText());
            PacketList keys = signingKeys;
            PacketList signaturePackets = new PacketList();
            // Only final signature packets are created; clear-signed output has no one-pass
            // headers.
            CreateSignaturePackets(hash, keys, signaturePackets, false, true);
            LogInfo("Finished signing");
            ByteBuffer encoded = new ByteBuffer();
            BlockCodec.EncodeBlockList(signaturePackets, encoded);
            armor.WriteBytes(encoded.GetBytes(), encoded.Length());
            armor.FinishWriting(true);
        }

        /// <summary>
        /// Builds the one-pass headers (onePass) or the final signatures (finalPass) for every
        /// signing-capable key. Passing neither does nothing and passing both throws 508. With no
        /// signing-capable key, 120 is thrown after the loop.
        /// </summary>
        private void CreateSignaturePackets(CfbBlockCipher hash, PacketList keys, PacketList output, bool onePass, bool finalPass)
        {
            if (!onePass && !finalPass)
            {
                return;
            }
            if (onePass && finalPass)
            {
                throw new PgpException(508, "Unexpected error condition.");
            }
            byte hashId = PgpUtil.GetHashAlgorithmId(this.GetSigningHash());
            int signerCount = 0;
            for (int index = 0; index < keys.Count; index++)
            {
                KeyEntry key = (KeyEntry)keys[index];
                if (!key.CanSign())
                {
                    continue;
                }
                signerCount++;
                if (onePass)
                {
                    // Earlier headers are marked nested before each new one is added. With two
                    // keys, [OPS1] becomes [OPS1 nested, OPS2], so only the last header is not
                    // nested.
                    for (int position = 0; position < output.Count; position++)
                    {
                        MpiWriter packet = (MpiWriter)output[position];
                        if (packet.GetTag() == 4)
                        {
                            OnePassSignaturePacket previous = (OnePassSignaturePacket)packet;
                            previous.SetNested(true);
                        }
                    }
                    OnePassSignaturePacket onePassPacket = new OnePassSignaturePacket();
                    key.InitOnePassSignature(hashId, onePassPacket, keySelectionMethod);
                    output.Add(onePassPacket);
                }
                if (finalPass)
                {
                    SignaturePacket signature = new SignaturePacket();
                    // Each signer gets a clone, so one running hash serves every key.
                    CfbBlockCipher copy = PgpUtil.CloneHash(hash);
                    key.SetOperation(this);
                    key.Sign(copy, hashId, signature, keySelectionMethod, forceV3Signature);
                    output.Add(signature);
                }
            }
            if (signerCount == 0)
            {
                throw new PgpException(120, "A signing key was not specified.");
            }
        }

        /// <summary>
        /// Builds the whole message as a packet list: literal, then signature packets, then
        /// compression, then encryption, each stage wrapping the list the previous one produced.
        /// The list is encoded to bytes, armored if requested and written out in one call.
        /// </summary>
        private void EncodeInMemory()
        {
            bool sign = operation == 3 || operation == 4;
            PacketList packets;
            if (sign && clearSign)
            {
                LogInfo("Clear signature selected, encryption and compression will be ignored");
                ClearSignInMemory();
                return;
            }
            packets = new PacketList();
            // This branch is taken whenever DetachedSignature is set, in any encode mode, and it
            // skips compression and encryption.
            if (detachedSignature)
            {
                LogInfo("Detached signature selected, encryption and compression will be ignored");
                CreateDetachedSignature(packets);
            }
            else
            {
                bool compress = PgpUtil.GetCompressionId(this.GetCompressionMethod()) != 0;
                bool encrypt = operation == 2 || operation == 4;
                if (encrypt && PgpUtil.GetSymmetricAlgorithmId(this.GetDefaultEncryption()) == 0)
                {
                    encrypt = false;
                }
                LiteralDataPacket literal = new LiteralDataPacket();
                ByteBuffer input = new ByteBuffer();
                LogInfo("Starting to build PGPLiteralDataPacket");
                // The whole input is read into memory before any packet is built.
                ReadAll(inputStream, input);
                if (!allowEmptyInput && input.Length() <= 0)
                {
                    throw new PgpException(141, PgpUtil.GetErrorMessage(141));
                }
                if (fileName.Length() > 0)
                {
                    literal.SetFileName(fileName.GetText());
                }
                else if (inputFile.Length() > 0)
                {
                    PgpUtil.GetFileName(inputFile.GetText(), fileName);
                    literal.SetFileName(fileName.GetText());
                }
                literal.SetData(input.GetBytes(), input.Length());
                LogPacket(literal);
                LogInfo("Finished building PGPLiteralDataPacket");
                ByteBuffer message = new ByteBuffer();
                // Signing replaces the list with the one-pass, literal and signature packets that
                // SignLiteralPacket arranges.
                if (sign)
                {
                    message.SetText("Starting signing, signing algorithm is ");
                    message.Append(this.GetSigningHash());
                    LogInfo(message.GetText());
                    packets.Clear();
                    SignLiteralPacket(literal, packets);
                    LogPackets(packets);
                    LogInfo("Finished signing");
                }
                else
                {
                    packets.Add(literal);
                }
                // Compression wraps the already signed packets, and encryption below wraps the
                // compressed packet.
                if (compress)
                {
                    message.SetText("Starting to compress, compression algorithm is ");
                    message.Append(this.GetCompressionMethod());
                    LogInfo(message.GetText());
                    CompressedDataPacket compressedPacket = new CompressedDataPacket();
                    ByteBuffer encoded = new ByteBuffer();
                    compressedPacket.SetCompressionLevel(compressionLevel);
                    compressedPacket.SetAlgorithm(PgpUtil.GetCompressionId(this.GetCompressionMethod()));
                    BlockCodec.EncodeBlockList(packets, encoded);
                    compressedPacket.SetData(encoded.GetBytes(), encoded.Length());
                    packets.Clear();
                    packets.Add(compressedPacket);
                    LogPackets(packets);
                    LogInfo("Finished compressing data");
                }
                if (encrypt)
                {
                    message.SetText("Starting to encrypt, encryption algorithm is ");
                    message.Append(this.GetEncryptionMethod());
                    LogInfo(message.GetText());
                    EncryptPackets(packets);
                    LogPackets(packets);
                    LogInfo("Finished encrypting data");
                }
            }
            LogInfo("Starting to write output");
            LogPackets(packets);
            ByteBuffer output = new ByteBuffer();
            BlockCodec.EncodeBlockList(packets, output);
            packets.Clear();
            if (this.IsArmored())
            {
                ArmoredStream armor = new ArmoredStream();
                CopyHeaders(armor);
                armor.SetWrapHeaders(splitHeaders);
                // Detached output uses armor type 5, the type the decoder requires for signature
                // blocks.
                armor.SetArmorType(detachedSignature ? 5 : 0);
                armor.AppendData(output.GetBytes(), output.Length());
                output.Clear();
                armor.WriteArmor(output);
            }
            try
            {
                this.outputStream.Write(output.GetBytes(), 0, output.Length());
            }
            catch (IOException ex)
            {
                ByteBuffer error = new ByteBuffer();
                error.SetText("An I/O exception has occurred: ");
                error.Append(PgpException.Describe(ex));
                throw new PgpException(116, error.GetText());
            }
            LogInfo("Finished writing output");
        }

        /// <summary>
        /// Adds each stored header to armor unless a header of that name is already there, so the
        /// first occurrence of a name wins.
        /// </summary>
        private void CopyHeaders(ArmoredStream armor)
        {
            for (int index = 0; index < headers.Count; index++)
            {
                string name = null;
                string value = null;
                HeaderEntry header = (HeaderEntry)headers[index];
                name = header.GetName();
                value = header.GetValue();
                if (armor.FindHeader(name) < 0)
                {
                    int count = armor.HeaderCount();
                    armor.SetHeaderCount(count + 1);
                    armor.SetHeaderName(count, name);
                    armor.SetHeaderValue(count, value);
                }
            }
        }

        /// <summary>
        /// Makes one detached signature per signing-capable key over the raw input, without writing
        /// the data itself. The hash name is checked first, then the whole input is read through
        /// every hash and each key signs its own hash.
        /// </summary>
        private void CreateDetachedSignature(PacketList output)
        {
            byte hashId = PgpUtil.GetHashAlgorithmId(this.GetSigningHash());
            if (!PgpUtil.Contains(PgpUtil.GetSupportedHashAlgorithms(), hashId))
            {
                ByteBuffer error = new ByteBuffer();
                error.SetText("Unsupported signing algorithm: ");
                error.Append(this.GetSigningHash());
                error.Append(".");
                throw new PgpException(126, error.GetText());
            }
            PacketList keys = signingKeys;
            int signerCount = 0;
            PacketList hashes = new PacketList();
            // hashes and active run in step with keys, so index i always refers to keys[i]; keys
            // that cannot sign hold null and are skipped.
            ByteBuffer active = new ByteBuffer();
            for (int index = 0; index < keys.Count; index++)
            {
                KeyEntry key = (KeyEntry)keys[index];
                if (key.CanSign())
                {
                    CfbBlockCipher hash = PgpUtil.CreateHash(hashId);
                    active.AppendByte((byte)1);
                    hashes.Add(hash);
                    signerCount++;
                }
                else
                {
                    hashes.Add(null);
                    active.AppendByte((byte)0);
                }
            }
            // No signing-capable key stops the run with 120 before any input is read.
            if (signerCount == 0)
            {
                throw new PgpException(120, "A signing key was not specified.");
            }
            try
            {
                byte[] buffer = new byte[0x20000];
                bool hasData = false;
                int count = 0;
                while ((count = inputStream.Read(buffer)) > 0)
                {
                    if (!hasData)
                    {
                        hasData = true;
                    }
                    for (int index = 0; index < hashes.Count; index++)
                    {
                        if (active.ByteAt(index) == 0 || hashes[index] == null)
                        {
                            continue;
                        }
                        CfbBlockCipher hash = (CfbBlockCipher)hashes[index];
                        PgpUtil.UpdateHash(hash, buffer, 0, count);
                    }
                    ReportProgress(count);
                }
                if (!allowEmptyInput && !hasData)
                {
                    throw new PgpException(141, PgpUtil.GetErrorMessage(141));
                }
            }
            catch (IOException ex)
            {
                throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ex));
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new PgpException(ex);
            }
            for (int index = 0; index < keys.Count; index++)
            {
                KeyEntry key = (KeyEntry)keys[index];
                if (key.CanSign())
                {
                    SignaturePacket signature = new SignaturePacket();
                    key.SetOperation(this);
                    key.Sign((CfbBlockCipher)hashes[index], hashId, signature, keySelectionMethod, forceV3Signature);
                    output.Add(signature);
                }
            }
        }

        /// <summary>
        /// Signs the text in memory and writes a clear-signed armor holding the original text and
        /// the signature packets.
        /// </summary>
        private void ClearSignInMemory()
        {
            ByteBuffer input = new ByteBuffer();
            ByteBuffer text = new ByteBuffer();
            ByteBuffer normalized = new ByteBuffer();
            LiteralDataPacket literal = new LiteralDataPacket();
            ReadAll(inputStream, input);
            // The signed form has normalized line endings and trailing spaces trimmed, while the
            // armor carries the original text decoded from input.
            PgpUtil.NormalizeLineEndings(input.GetBytes(), input.Length(), normalized);
            PgpUtil.TrimTrailingSpaces(normalized, text);
            if (!allowEmptyInput && text.Length() <= 0)
            {
                throw new PgpException(141, PgpUtil.GetErrorMessage(141));
            }
            literal.SetData(text.GetBytes(), text.Length());
            literal.SetFormat(116);
            // Only signature packets are kept; the one-pass headers and literal that
            // SignLiteralPacket adds are dropped.
            PacketList signatures = new PacketList();
            PacketList packets = new PacketList();
            SignLiteralPacket(literal, packets);
            for (int index = 0; index < packets.Count; index++)
            {
                MpiWriter packet = (MpiWriter)packets[index];
                if (packet.GetTag() == 2)
                {
                    signatures.Add(packet);
                }
            }
            ArmoredStream armor = new ArmoredStream();
            ByteBuffer clearText = new ByteBuffer();
            ByteBuffer output = new ByteBuffer();
            CopyHeaders(armor);
            armor.SetArmorType(6);
            PgpUtil.DecodeText(clearText, input.GetBytes(), 0, input.Length());
            armor.SetClearText(clearText.GetText());
            armor.SetHashHeader(this.GetSigningHash());
            normalized.Clear();
            BlockCodec.EncodeBlockList(signatures, normalized);
            armor.AppendData(normalized.GetBytes(), normalized.Length());
            armor.WriteArmor(output);
            try
            {
                this.outputStream.Write(output.GetBytes(), 0, output.Length());
            }
            catch (IOException ex)
            {
                ByteBuffer error = new ByteBuffer();
                error.SetText("An I/O exception has occurred: ");
                error.Append(PgpException.Describe(ex));
                throw new PgpException(ex, 116, error.GetText());
            }
        }

        /// <summary>
        /// Signs literal once per signing-capable key and nests the results around it. Starting
        /// from [L], the first key gives [O1, L, S1]; the second marks O1 nested and gives [O1, O2,
        /// L, S2, S1]. The last key's pair therefore sits closest to the literal.
        /// </summary>
        private void SignLiteralPacket(LiteralDataPacket literal, PacketList packets)
        {
            byte hashId = PgpUtil.GetHashAlgorithmId(this.GetSigningHash());
            if (!PgpUtil.Contains(PgpUtil.GetSupportedHashAlgorithms(), hashId))
            {
                ByteBuffer error = new ByteBuffer();
                error.SetText("Unsupported signing algorithm: ");
                error.Append(this.GetSigningHash());
                error.Append(".");
                throw new PgpException(126, error.GetText());
            }
            PacketList keys = signingKeys;
            int signerCount = 0;
            packets.Add(literal);
            for (int index = 0; index < keys.Count; index++)
            {
                KeyEntry key = (KeyEntry)keys[index];
                if (!key.CanSign())
                {
                    continue;
                }
                OnePassSignaturePacket onePassPacket = new OnePassSignaturePacket();
                key.InitOnePassSignature(hashId, onePassPacket, keySelectionMethod);
                CfbBlockCipher hash = PgpUtil.CreateHash(hashId);
                try
                {
                    PgpUtil.UpdateHash(hash, literal.GetData(), literal.GetDataLength());
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new PgpException(ex);
                }
                SignaturePacket signature = new SignaturePacket();
                key.SetOperation(this);
                key.Sign(hash, hashId, signature, keySelectionMethod, forceV3Signature);
                signerCount++;
                for (int position = 0; position < packets.Count; position++)
                {
                    MpiWriter packet = (MpiWriter)packets[position];
                    if (packet.GetTag() == 4)
                    {
                        OnePassSignaturePacket previous = (OnePassSignaturePacket)packet;
                        previous.SetNested(true);
                    }
                    else if (packet.GetTag() == 11)
                    {
                        // The signature is inserted first so that position + 1 still points just
                        // after the literal.
                        packets.InsertAt(signature, position + 1);
                        packets.InsertAt(onePassPacket, position);
                        break;
                    }
                }
            }
            if (signerCount == 0)
            {
                throw new PgpException(120, "A signing key was not specified.");
            }
        }

        /// <summary>
        /// Replaces the packet list with its encrypted form: the list is encoded to bytes, then
        /// becomes the session-key packets followed by one data packet holding those bytes under
        /// the session key.
        /// </summary>
        private void EncryptPackets(PacketList packets)
        {
            byte algorithm = PgpUtil.GetSymmetricAlgorithmId(GetEncryptionMethod());
            // An effective cipher name whose id is 0 leaves the packets unencrypted.
            if (algorithm != 0)
            {
                if (!PgpUtil.Contains(PgpUtil.GetSupportedSymmetricAlgorithms(), algorithm))
                {
                    ByteBuffer error = new ByteBuffer();
                    error.SetText("Unsupported symmetric algorithm: ");
                    error.Append(GetEncryptionMethod());
                    error.Append(".");
                    throw new PgpException(125, error.GetText());
                }
                ByteBuffer encoded = new ByteBuffer();
                BlockCodec.EncodeBlockList(packets, encoded);
                packets.Clear();
                HashState sessionKey = new HashState();
                CreateSessionKeyPackets(packets, sessionKey);
                if (useIntegrityProtection)
                {
                    SymmetricIntegrityProtectedDataPacket protectedPacket = new SymmetricIntegrityProtectedDataPacket();
                    protectedPacket.EncryptWithDigest(sessionKey.GetBytes(), sessionKey.Length(), algorithm, encoded.GetBytes(), encoded.Length());
                    packets.Add(protectedPacket);
                }
                else
                {
                    SymmetricEncryptedDataPacket dataPacket = new SymmetricEncryptedDataPacket();
                    dataPacket.EncryptBlock(sessionKey.GetBytes(), sessionKey.Length(), algorithm, encoded.GetBytes(), encoded.Length());
                    packets.Add(dataPacket);
                }
            }
        }

        /// <summary>
        /// Fills sessionKey and adds the packets that carry it. With no passphrase, a random key of
        /// the cipher's size is wrapped for each recipient. With a passphrase, a single passphrase
        /// packet is used and encryptionKeys is ignored.
        /// </summary>
        private void CreateSessionKeyPackets(PacketList packets, HashState sessionKey)
        {
            byte algorithm = PgpUtil.GetSymmetricAlgorithmId(GetEncryptionMethod());
            if (PgpUtil.IsNullOrEmpty(this.GetPassphrase()))
            {
                // The key length in bytes is the cipher's bit size over 8; a 128-bit cipher gives
                // 16 bytes.
                int keyLength = PgpUtil.GetKeyBits(algorithm) / 8;
                sessionKey.Clear();
                PgpUtil.GenerateSessionKey(sessionKey, keyLength);
                PacketList keys = encryptionKeys;
                int recipientCount = 0;
                for (int index = 0; index < keys.Count; index++)
                {
                    KeyEntry key = (KeyEntry)keys[index];
                    if (key.CanEncrypt() || key.CanSign())
                    {
                        recipientCount++;
                        PublicKeyEncryptedSessionKey keyPacket = new PublicKeyEncryptedSessionKey();
                        keyPacket.SetSymmetricAlgorithm(algorithm);
                        keyPacket.SetSessionKey(sessionKey.GetBytes(), sessionKey.Length());
                        key.EncryptSessionKey(keyPacket, keySelectionMethod);
                        packets.Add(keyPacket);
                    }
                }
                // No usable recipient stops encoding with 123.
                if (recipientCount == 0)
                {
                    throw new PgpException(123, "An encryption key was not specified.");
                }
            }
            else
            {
                SymmetricKeyEncryptedSessionKeyPacket symmetricPacket = new SymmetricKeyEncryptedSessionKeyPacket();
                symmetricPacket.SetSymmetricAlgorithm(algorithm);
                symmetricPacket.EncryptSessionKey(this.GetPassphrase(), sessionKey);
                packets.Add(symmetricPacket);
            }
        }

        /// <summary>
        /// Returns the first key-ring entry with this key id and a public key, or else a matching
        /// subkey with a public key from an entry whose id is "*"; null when neither exists.
        /// </summary>
        private KeyEntry FindVerificationKey(string keyId)
        {
            PacketList keys = keyRings;
            for (int index = 0; index < keys.Count; index++)
            {
                KeyEntry key = (KeyEntry)keys[index];
                if (!key.MatchesKeyId(keyId) || key.GetPublicKey() == null)
                {
                    continue;
                }
                return key;
            }
            ByteBuffer id = new ByteBuffer();
            for (int index = 0; index < keys.Count; index++)
            {
                KeyEntry key = (KeyEntry)keys[index];
                id.SetText(key.GetKeyId());
                if (!id.EqualsText("*"))
                {
                    continue;
                }
                key = key.FindSubkey(keyId);
                if (key != null && key.GetPublicKey() != null)
                {
                    return key;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the signing key list for an entry that can sign and matches keyId. Only when
        /// allowWildcard is true does it then look for such a subkey under entries whose id is "*".
        /// </summary>
        private KeyEntry FindDecryptionKey(string keyId, bool allowWildcard)
        {
            PacketList keys = signingKeys;
            for (int index = 0; index < keys.Count; index++)
            {
                KeyEntry key = (KeyEntry)keys[index];
                if (!key.CanSign() || !key.MatchesKeyId(keyId))
                {
                    continue;
                }
                return key;
            }
            if (!allowWildcard)
            {
                return null;
            }
            ByteBuffer id = new ByteBuffer();
            for (int index = 0; index < keys.Count; index++)
            {
                KeyEntry key = (KeyEntry)keys[index];
                id.SetText(key.GetKeyId());
                if (!id.EqualsText("*"))
                {
                    continue;
                }
                key = key.FindSubkey(keyId);
                if (key != null && key.CanSign())
                {
                    return key;
                }
            }
            return null;
        }

        /// <summary>
        /// With nothing stored, the default name is returned.
        /// </summary>
        private string GetPublicKeyringFile()
        {
            string result;
            if (publicKeyringFile.Length() == 0)
            {
                result = "pubring.kbx";
            }
            else
            {
                result = publicKeyringFile.GetText();
            }
            return result;
        }

        /// <summary>
        /// "pubring.gpg" is not stored: it clears the field, so the getter then returns
        /// "pubring.kbx".
        /// </summary>
        private void SetPublicKeyringFile(string file)
        {
            if (this.CompareText("pubring.gpg", file) == 0)
            {
                publicKeyringFile.Clear();
            }
            else
            {
                publicKeyringFile.SetText(file);
            }
        }

        /// <summary>
        /// LogInfo, LogVerbose and LogDebug pass text on at levels 1, 2 and 3 and above
        /// respectively.
        /// </summary>
        private void LogInfo(string text)
        {
            if (logLevel >= 1)
            {
                EmitLog(text);
            }
        }

        private void LogVerbose(string text)
        {
            if (logLevel >= 2)
            {
                EmitLog(text);
            }
        }

        private void LogDebug(string text)
        {
            if (logLevel >= 3)
            {
                EmitLog(text);
            }
        }

        /// <summary>
        /// At level 2 the packets are summarized; level 3 asks DescribePackets for full detail.
        /// </summary>
        private void LogPackets(PacketList packets)
        {
            if (logLevel >= 2)
            {
                ByteBuffer description = new ByteBuffer();
                MpiWriter.DescribePackets(description, packets, (logLevel >= 3));
                EmitLog(description.GetText());
            }
        }

        private void LogPacket(MpiWriter packet)
        {
            if (logLevel >= 2)
            {
                EmitLog(logLevel >= 3 ? packet.ToString() : packet.GetSummary());
            }
        }

        /// <summary>
        /// Adds count to the processed total and returns a percentage clamped to 100, or -1 when
        /// the total is unknown. For example, 2000 total bytes and 500 processed give 25;
        /// processing past the total stays at 100.
        /// </summary>
        private int UpdateProgress(long count)
        {
            processedBytes += count;
            int percent = -1;
            if (totalBytes > 0L)
            {
                percent = (int)((processedBytes * 100L) / totalBytes);
                if (percent > 100)
                {
                    percent = 100;
                }
            }
            return percent;
        }

        /// <summary>
        /// Each bit is tested on its own, so 7 turns on all three options and 0 turns them all off.
        /// </summary>
        private void ApplyAutomaticFlags(int flags)
        {
            autoCompression = (flags & 1) == 1;
            autoEncryption = (flags & 2) == 2;
            this.autoSigningHash = (flags & 4) == 4;
        }

        /// <summary>
        /// Mode 5 checks only encryption, mode 6 only the signature, and mode 7 both; mode 8 checks
        /// neither.
        /// </summary>
        private void CheckRequirements(int mode)
        {
            if (mode == 5 || mode == 7)
            {
                if (requireEncryption && !messageDecrypted)
                {
                    throw new PgpException(143, "The message is not encrypted.");
                }
            }
            if (mode == 6 || mode == 7)
            {
                if (requireSignature && !signatureVerified)
                {
                    throw new PgpException(142, "The message is not signed.");
                }
            }
        }

        /// <summary>
        /// Passphrase requests go through ProvidePassphrase, which logs the request and formats the
        /// key id before asking the callback.
        /// </summary>
        public override void RequestPassphrase(string userId, string keyId, string[] result)
        {
            ProvidePassphrase(userId, keyId, result);
        }

        /// <summary>
        /// Pulls the next input chunk for ProgressInputStream. The progress callback (direction 1)
        /// may place data in inputMessage and set ended; that data is then moved into buffer and
        /// inputMessage emptied for the next round.
        /// </summary>
        public void OnReadProgress(ByteBuffer buffer)
        {
            if (inputEnded)
            {
                return;
            }
            if (!readFromProgressEvent)
            {
                // This method must only be reached when ReadFromProgressEvent is on; anything else
                // is reported as 508.
                throw new PgpException(508, "ReadFromProgressEvent is false, should not happen");
            }
            bool[] ended = { inputEnded };
            int percent = UpdateProgress(0L);
            NotifyProgress(processedBytes, percent, 1, ended);
            inputEnded = ended[0];
            buffer.CopyFrom(inputMessage);
            inputMessage.Clear();
        }

        /// <summary>
        /// Collects output chunks for WriteToProgressEvent. An empty buffer marks the end, and
        /// outputMessage is cleared only when a progress event actually fired.
        /// </summary>
        public void OnWriteProgress(ByteBuffer buffer)
        {
            if (!writeToProgressEvent)
            {
                throw new PgpException(508, "WriteToProgressEvent is false, should not happen");
            }
            outputMessage.Append(buffer.GetBytes(), buffer.Length());
            bool[] ended = { buffer.Length() <= 0 };
            int percent = UpdateProgress(0L);
            // The count passed is the whole accumulated length. With threshold 65536 and
            // 16384-byte writes, the running sums are 16384, 49152 and then 98304, so the third
            // write fires.
            if (this.FireProgress((long)outputMessage.Length(), processedBytes, percent, 2, ended))
            {
                outputMessage.Clear();
            }
        }

        /// <summary>
        /// Appends everything from stream to output, stopping at the first count that is not
        /// positive; an IOException becomes error 115.
        /// </summary>
        private static void ReadAll(ByteStream stream, ByteBuffer output)
        {
            int count = 0;
            byte[] buffer = new byte[0x20000];
            try
            {
                while ((count = stream.Read(buffer)) > 0)
                {
                    output.AppendBytes(buffer, count);
                }
            }
            catch (IOException ex)
            {
                throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ex));
            }
        }

        /// <summary>
        /// Logs the request with the raw key id, then passes the formatted id to the passphrase
        /// callback, which writes its answer into result.
        /// </summary>
        public void ProvidePassphrase(string userId, string keyId, string[] result)
        {
            ByteBuffer formattedId = new ByteBuffer();
            ByteBuffer message = new ByteBuffer();
            message.SetText("Trying passphrase for key(");
            message.Append(userId);
            message.Append(", id=");
            message.Append(keyId);
            message.Append(")");
            LogVerbose(message.GetText());
            formattedId.SetText(keyId);
            PgpUtil.FormatKeyId(formattedId);
            AskPassphrase(userId, formattedId.GetText(), result);
        }

        /// <summary>
        /// Logs the recipient with the raw key id and notifies the callback with the formatted id.
        /// </summary>
        public void HandleRecipientInfo(string keyId, string publicKeyAlgorithm)
        {
            ByteBuffer formattedId = new ByteBuffer();
            ByteBuffer message = new ByteBuffer();
            message.SetText("Found recipient info. Key id is \"");
            message.Append(keyId);
            message.Append("\", public key algorithm is \"");
            message.Append(publicKeyAlgorithm);
            message.Append("\"");
            LogVerbose(message.GetText());
            formattedId.SetText(keyId);
            PgpUtil.FormatKeyId(formattedId);
            NotifyRecipient(formattedId.GetText(), publicKeyAlgorithm);
        }

        /// <summary>
        /// Logs the signature details with the raw key id and notifies the callback with the
        /// formatted id.
        /// </summary>
        public void HandleSignatureInfo(string keyId, string signingAlgorithm, string publicKeyAlgorithm)
        {
            ByteBuffer formattedId = new ByteBuffer();
            ByteBuffer message = new ByteBuffer();
            message.SetText("Found signature info. Key id is \"");
            message.Append(keyId);
            message.Append("\", signing algorithm is \"");
            message.Append(signingAlgorithm);
            message.Append("\", public key algorithm is \"");
            message.Append(publicKeyAlgorithm);
            message.Append("\"");
            LogVerbose(message.GetText());
            formattedId.SetText(keyId);
            PgpUtil.FormatKeyId(formattedId);
            this.NotifySignature(formattedId.GetText(), signingAlgorithm, publicKeyAlgorithm);
        }

        /// <summary>
        /// Logs and reports one verification status. Only status 0 sets signatureVerified, which
        /// CheckRequirements depends on; status 3 adds no text to the log line.
        /// </summary>
        public void HandleVerificationResult(string keyId, int status)
        {
            ByteBuffer formattedId = new ByteBuffer();
            ByteBuffer message = new ByteBuffer();
            message.SetText("The signature of key(id=");
            message.Append(keyId);
            message.Append(") ");
            switch (status)
            {
                case 0:
                    message.Append("verification succeeded");
                    signatureVerified = true;
                    break;
                case 1:
                    message.Append("verification failed");
                    break;
                case 2:
                    message.Append("required key could not be found");
                    break;
            }
            LogVerbose(message.GetText());
            formattedId.SetText(keyId);
            PgpUtil.FormatKeyId(formattedId);
            NotifyVerificationResult(formattedId.GetText(), status);
        }

        /// <summary>
        /// Logs the error at info level and forwards it; RunOperation calls this for every
        /// PgpException before rethrowing it.
        /// </summary>
        public void ReportError(int code, string description)
        {
            ByteBuffer message = new ByteBuffer();
            message.SetText("Error[");
            message.AppendNumber(code);
            message.Append("]: ");
            message.Append(description);
            LogInfo(message.GetText());
            NotifyError(code, description);
        }

        /// <summary>
        /// Adds count to the bytes since the last event and fires when that sum reaches the
        /// threshold, the percentage reaches 100 or ended is set; firing resets the sum to 0. With
        /// threshold 0 every call fires.
        /// </summary>
        private bool FireProgress(long count, long processed, int percent, int direction, bool[] ended)
        {
            bytesSinceProgress = bytesSinceProgress + count;
            bool fire;
            if (!(bytesSinceProgress >= progressThreshold || percent >= 100 || ended[0]))
            {
                fire = false;
            }
            else
            {
                fire = true;
            }
            bool fired;
            if (fire)
            {
                NotifyProgress(processed, percent, direction, ended);
                bytesSinceProgress = 0L;
                fired = true;
            }
            else
            {
                fired = false;
            }
            return fired;
        }

        /// <summary>
        /// Called with the byte count of each chunk; counts that are not positive are ignored.
        /// After the event, a set interrupted flag is cleared and the run stops with 301.
        /// </summary>
        public void ReportProgress(long count)
        {
            if (count <= 0L)
            {
                return;
            }
            bool[] ended = new bool[1];
            int percent = UpdateProgress(count);
            this.FireProgress(count, processedBytes, percent, 0, ended);
            if (interrupted)
            {
                interrupted = false;
                throw new PgpException(301, "Interrupted");
            }
        }

        /// <summary>
        /// Forwards to the callback only when the owner implements IPgpCallbacks.
        /// </summary>
        public override void NotifyError(int code, string description)
        {
            if (callbacks != null)
            {
                callbacks.OnError(code, description);
            }
        }

        /// <summary>
        /// Without callbacks, result is left as it was passed in.
        /// </summary>
        public void AskPassphrase(string userId, string keyId, string[] result)
        {
            if (callbacks != null)
            {
                callbacks.OnPassphraseRequest(userId, keyId, result);
            }
        }

        public void NotifyRecipient(string keyId, string publicKeyAlgorithm)
        {
            if (callbacks != null)
            {
                callbacks.OnRecipientInfo(keyId, publicKeyAlgorithm);
            }
        }

        public void NotifySignature(string keyId, string signingAlgorithm, string publicKeyAlgorithm)
        {
            if (callbacks != null)
            {
                callbacks.OnSignatureInfo(keyId, signingAlgorithm, publicKeyAlgorithm);
            }
        }

        public void NotifyVerificationResult(string keyId, int status)
        {
            if (callbacks != null)
            {
                callbacks.OnVerificationStatus(keyId, status);
            }
        }

        public void EmitLog(string text)
        {
            if (callbacks != null)
            {
                callbacks.OnLog(text);
            }
        }

        /// <summary>
        /// The callback may change ended[0]; OnReadProgress reads it back to learn that input has
        /// ended.
        /// </summary>
        public void NotifyProgress(long processed, int percent, int direction, bool[] ended)
        {
            if (callbacks != null)
            {
                callbacks.OnProgress(processed, percent, direction, ended);
            }
        }
    }
}
