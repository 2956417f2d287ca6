/*
 * Encodes and decodes PGP messages between configurable inputs and outputs, and reports to an
 * optional IProcessingListener. Every public action goes through Run. Run uses the activity field
 * to refuse re-entry, opens the input and output from a caller stream, a file, memory or progress
 * events, and picks the algorithms. It then hands the work to a streaming or an in-memory encoder
 * or decoder, chosen by useMemoryMode, checks the decode requirements, and closes the streams even
 * when the action fails. Decoding classifies packets by tag and descends through compressed,
 * encrypted and literal layers, with one-pass signature, literal and signature packets sharing
 * hash state. Settings live in fields that the options and setters change between runs;
 * InitializeState restores many of them but not all.
 */
using System;

namespace Compression
{
	//----PgpMessageProcessor-----------------------------------------------------------------------
	internal sealed class PgpMessageProcessor : PgpKeyHandler, IPgpOptions, IPgpEvents
	{
		//----Constants-----------------------------------------------------------------------------

		private const int ActivityNone = 0;
		/// <summary>
		/// Values of the activity field. Run stores one for the length of a call, and any value
		/// other than ActivityNone makes a second Run throw ErrorBadState. An action started from a
		/// listener callback while a run is in progress is therefore refused.
		/// </summary>
		private const int ActivityInitialize = 1;
		private const int ActivityEncrypt = 2;
		private const int ActivitySign = 3;
		private const int ActivitySignEncrypt = 4;
		private const int ActivityDecrypt = 5;
		private const int ActivityVerify = 6;
		private const int ActivityDecryptVerify = 7;
		private const int ActivityArmorDecode = 8;

		/// <summary>
		/// States of the packet readers. StateNone means the next packet is classified by its tag;
		/// the other states say which kind of packet run is being handled. Only ReadPackets uses
		/// StateOnePassSignature.
		/// </summary>
		private const int StateNone = 0;
		private const int StateEncrypted = 1;
		private const int StateSigned = 2;
		private const int StateCompressed = 3;
		private const int StateLiteral = 4;
		private const int StateOnePassSignature = 5;

		/// <summary>
		/// Packet tag numbers compared with Packet.GetTag(); they follow the OpenPGP packet tag
		/// numbering.
		/// </summary>
		private const int TagPublicKeySessionKey = 1;
		private const int TagSignature = 2;
		private const int TagSymmetricKeySessionKey = 3;
		private const int TagOnePassSignature = 4;
		private const int TagCompressedData = 8;
		private const int TagSymmetricData = 9;
		private const int TagMarker = 10;
		private const int TagLiteralData = 11;
		private const int TagIntegrityProtectedData = 18;

		/// <summary>
		/// Armor block kinds set on and read from ArmoredStream. ArmorNone makes the streaming
		/// writer emit binary output and makes the decoders skip header handling.
		/// </summary>
		private const int ArmorMessage = 0;
		private const int ArmorSignature = 5;
		private const int ArmorClearSigned = 6;
		private const int ArmorNone = 99;

		/// <summary>
		/// Values of recursiveDecryptMode. Run applies Always and Never before decoding; under Auto
		/// the decoders set recursiveDecode themselves from the armor headers.
		/// </summary>
		private const int RecursiveDecryptAuto = 0;
		private const int RecursiveDecryptAlways = 1;
		private const int RecursiveDecryptNever = 2;

		/// <summary>
		/// Thresholds for the Log helpers. A message is sent when logLevel is at least the helper's
		/// level, so a logLevel of 2 gets info and verbose output but not debug output.
		/// </summary>
		private const int LogLevelInfo = 1;
		private const int LogLevelVerbose = 2;
		private const int LogLevelDebug = 3;

		/// <summary>
		/// Results passed to NotifySignatureResult and on to the listener; only VerifySuccess marks
		/// the message as verified.
		/// </summary>
		private const int VerifySuccess = 0;
		private const int VerifyFailed = 1;
		private const int VerifyNoKey = 2;
		private const int VerifyBadKey = 3;

		/// <summary>
		/// Bits of optionFlags decoded by ApplyOptionFlags. They combine freely: a value of 5 turns
		/// on key-chosen compression and hash but leaves key-chosen cipher off.
		/// </summary>
		private const int OptionKeyCompression = 1;
		private const int OptionKeyCipher = 2;
		private const int OptionKeyHash = 4;

		/// <summary>
		/// State values sent with progress notifications: AdvanceProgress sends None, ReadProgress
		/// sends Read and WriteProgress sends Write.
		/// </summary>
		private const int ProgressStateNone = 0;
		private const int ProgressStateRead = 1;
		private const int ProgressStateWrite = 2;

		/// <summary>
		/// Markers stored per signing key by CreateDetachedSignatures, so the hashing loop can skip
		/// keys that have no secret part.
		/// </summary>
		private const int HashSlotUnused = 0;
		private const int HashSlotUsed = 1;

		/// <summary>
		/// The two accepted KeyIdLength values; HandleOption turns any number other than 8 into 4.
		/// </summary>
		private const int KeyIdLengthLong = 8;
		private const int KeyIdLengthShort = 4;

		/// <summary>
		/// Start values for keySelectionMethod, which only the constructor sets, and for
		/// compressionLevel, which every InitializeState restores.
		/// </summary>
		private const int DefaultKeySelectionMethod = 2;
		private const int DefaultCompressionLevel = 4;

		/// <summary>
		/// Chunk size, 128 KiB, used by every read and write loop and by the buffers handed to
		/// literal and armor reads.
		/// </summary>
		private const int BufferLength = 131072;
		/// <summary>
		/// Passed to ERR.e along with each key id, and used to turn the bit length from ERR.xi into
		/// a byte count for the session key.
		/// </summary>
		private const int BitsPerByte = 8;
		/// <summary>
		/// Keeps the low eight bits when an int algorithm value is stored as a byte or compared
		/// with a stored byte.
		/// </summary>
		private const int ByteMask = 255;
		/// <summary>
		/// Algorithm byte meaning none. A cipher or compression name that maps to it turns that
		/// layer off, and a recipient key count equal to it disables integrity protection when old
		/// packet types are allowed.
		/// </summary>
		private const byte NoAlgorithm = 0;

		/// <summary>
		/// Codes carried by PgpException and passed to ReportError and the listener.
		/// </summary>
		private const int ErrorSignerKeyNotFound = 114;
		private const int ErrorInputFile = 115;
		private const int ErrorOutputFile = 116;
		private const int ErrorSignature = 119;
		private const int ErrorNoSigningKey = 120;
		private const int ErrorUnsupportedMessage = 123;
		private const int ErrorNoEncryptionKey = 123;
		private const int ErrorUnsupportedCipher = 125;
		private const int ErrorUnsupportedHash = 126;
		private const int ErrorBadState = 129;
		private const int ErrorNoDecryptionKey = 130;
		private const int ErrorSignatureStructure = 134;
		private const int ErrorOutputExists = 135;
		private const int ErrorInputEmpty = 141;
		private const int ErrorNotSigned = 142;
		private const int ErrorNotEncrypted = 143;
		private const int ErrorNoIntegrityProtection = 146;
		private const int ErrorInterrupted = 301;
		private const int ErrorUnexpected = 508;

		//----end Constants-------------------------------------------------------------------------

		//----PgpMessageProcessor()-----------------------------------------------------------------
		public PgpMessageProcessor(object owner, object config): base(config)
		{
			// The listener is taken only when the owner implements IProcessingListener; otherwise
			// every Notify method and RaiseError does nothing.
			if (owner is IProcessingListener)
			{
				listener = (IProcessingListener) owner;
			}
			// zipStream is created once here and reused by every run; InitializeState and the
			// PGPZip branches only close and reconfigure it.
			zipStream = new PacketOutputStream(owner, config);
			// Only the constructor sets these flags. InitializeState leaves them alone, so they
			// keep their values across Reset.
			this.useMemoryMode = false;
			allowOldPacketType = false;
			forceV3Signature = false;
			this.recursiveDecode = false;
			requireEncryption = false;
			requireSignature = false;
			requireIntegrityProtected = false;
			deleteOutputFileOnError = false;
			keySelectionMethod = DefaultKeySelectionMethod;
			// Both are set to true here, which overrides the false field initializers, so a
			// caller-supplied stream is closed after processing unless the options change it.
			closeInputStream = true;
			closeOutputStream = true;
			recursiveDecryptMode = RecursiveDecryptAuto;
			progressThreshold = 0;
			pendingProgressBytes = 0;
			// Sets the remaining defaults. It must come last because it also sets activity to
			// ActivityNone, which Run checks before starting.
			InitializeState();
		}
		//----end PgpMessageProcessor()-------------------------------------------------------------
		
		//----GetAsciiArmor()-----------------------------------------------------------------------
		public bool GetAsciiArmor()
		{
			bool result = asciiArmor;
			return result;
		}
		//----end GetAsciiArmor()-------------------------------------------------------------------

		//----SetAsciiArmor()-----------------------------------------------------------------------
		public void SetAsciiArmor(bool value)
		{
			// The streaming encoder reads this flag to choose ArmorMessage or ArmorNone, and the
			// in-memory encoder reads it to decide whether to wrap its output; InitializeState
			// resets it to false.
			asciiArmor = value;
		}
		//----end SetAsciiArmor()-------------------------------------------------------------------

		//----SetClearSignature()-------------------------------------------------------------------
		public void SetClearSignature(bool value)
		{
			// Takes effect only for sign actions, where it sends encoding down the clear-sign path
			// and ignores encryption and compression.
			clearSignature = value;
		}
		//----end SetClearSignature()---------------------------------------------------------------

		//----GetSelectedCompressionMethod()--------------------------------------------------------
		public string GetSelectedCompressionMethod()
		{
			string result;
			// Returns the method SelectAlgorithms settled on in the last encode when
			// selectedCompressionMethod.a() is above zero. Otherwise it falls back to the
			// configured method, which is the case after InitializeState clears the selected
			// value.
			if (selectedCompressionMethod.a() > 0)
			{
				result = selectedCompressionMethod.e();
			}
			else
			{
				result = GetCompressionMethodName();
			}
			return result;
		}
		//----end GetSelectedCompressionMethod()----------------------------------------------------

		//----GetCompressionMethodName()------------------------------------------------------------
		public string GetCompressionMethodName()
		{
			string result = compressionMethod.e();
			return result;
		}
		//----end GetCompressionMethodName()--------------------------------------------------------

		//----SetCompressionMethodName()------------------------------------------------------------
		public void SetCompressionMethodName(string value)
		{
			// Defaults to "zip" after InitializeState. The encoders map the name through ERR.RN,
			// and a name that maps to NoAlgorithm disables compression.
			compressionMethod.o(value);
		}
		//----end SetCompressionMethodName()--------------------------------------------------------

		//----SetDetachedSignature()----------------------------------------------------------------
		public void SetDetachedSignature(bool value)
		{
			// Read by both encoders and kept until InitializeState. When set, the output holds
			// only signature packets, armored as ArmorSignature.
			detachedSignature = value;
		}
		//----end SetDetachedSignature()------------------------------------------------------------

		//----GetSignatureHashName()----------------------------------------------------------------
		public string GetSignatureHashName()
		{
			// Reads the passphrase buffer, not hashAlgorithm. The decryptors and
			// CreateSessionKeyPackets use this value as the passphrase for symmetric session-key
			// packets.
			string result = passphrase.e();
			return result;
		}
		//----end GetSignatureHashName()------------------------------------------------------------

		//----SetSignatureHashName()----------------------------------------------------------------
		public void SetSignatureHashName(string value)
		{
			// Stores into passphrase, the same buffer GetSignatureHashName reads; InitializeState
			// clears it.
			passphrase.o(value);
		}
		//----end SetSignatureHashName()------------------------------------------------------------

		//----GetSelectedEncryptionAlgorithm()------------------------------------------------------
		public string GetSelectedEncryptionAlgorithm()
		{
			string result;
			// Same fallback as the compression getter: the cipher SelectAlgorithms chose from
			// recipient keys, or the configured name when nothing was chosen.
			if (selectedEncryptionAlgorithm.a() > 0)
			{
				result = selectedEncryptionAlgorithm.e();
			}
			else
			{
				result = GetEncryptionAlgorithmName();
			}
			return result;
		}
		//----end GetSelectedEncryptionAlgorithm()--------------------------------------------------

		//----GetEncryptionAlgorithmName()----------------------------------------------------------
		public string GetEncryptionAlgorithmName()
		{
			string result = encryptionAlgorithm.e();
			return result;
		}
		//----end GetEncryptionAlgorithmName()------------------------------------------------------

		//----SetEncryptionAlgorithmName()----------------------------------------------------------
		public void SetEncryptionAlgorithmName(string value)
		{
			// Defaults to "AES128". A name that ERR.RP maps to NoAlgorithm makes the encode
			// actions skip encryption, even when Encode() or EncodeSignedEncrypted() was called.
			encryptionAlgorithm.o(value);
		}
		//----end SetEncryptionAlgorithmName()------------------------------------------------------

		//----SetOverwriteOutput()------------------------------------------------------------------
		public void SetOverwriteOutput(bool value)
		{
			// Checked in OpenStreams before an output file or PGPZip archive target is opened, and
			// passed to zipStream for archive handling.
			overwrite = value;
		}
		//----end SetOverwriteOutput()--------------------------------------------------------------

		//----SetOptionFlags()----------------------------------------------------------------------
		public void SetOptionFlags(int value)
		{
			// Stores the value and decodes it into the three useKey flags in one step;
			// InitializeState zeroes both the value and the flags.
			optionFlags = value;
			ApplyOptionFlags(optionFlags);
		}
		//----end SetOptionFlags()------------------------------------------------------------------

		//----GetAllowOldPacketType()---------------------------------------------------------------
		public bool GetAllowOldPacketType()
		{
			bool result = allowOldPacketType;
			return result;
		}
		//----end GetAllowOldPacketType()-----------------------------------------------------------

		//----SetAllowOldPacketType()---------------------------------------------------------------
		public void SetAllowOldPacketType(bool value)
		{
			// Only SelectAlgorithms reads this flag. When it is set, a recipient key whose
			// GetKeyCount() equals NoAlgorithm turns integrity protection off for the encode.
			allowOldPacketType = value;
		}
		//----end SetAllowOldPacketType()-----------------------------------------------------------

		//----GetForceV3Signature()-----------------------------------------------------------------
		public bool GetForceV3Signature()
		{
			bool result = forceV3Signature;
			return result;
		}
		//----end GetForceV3Signature()-------------------------------------------------------------

		//----SetForceV3Signature()-----------------------------------------------------------------
		public void SetForceV3Signature(bool value)
		{
			// Passed to every key.Decrypt call that produces a signature packet, in all encoders.
			forceV3Signature = value;
		}
		//----end SetForceV3Signature()-------------------------------------------------------------

		//----GetRequireIntegrityProtected()--------------------------------------------------------
		public bool GetRequireIntegrityProtected()
		{
			bool result = requireIntegrityProtected;
			return result;
		}
		//----end GetRequireIntegrityProtected()----------------------------------------------------

		//----SetRequireIntegrityProtected()--------------------------------------------------------
		public void SetRequireIntegrityProtected(bool value)
		{
			// When set, both decryptors throw ErrorNoIntegrityProtection on a plain symmetrically
			// encrypted data packet; integrity-protected packets are not affected.
			requireIntegrityProtected = value;
		}
		//----end SetRequireIntegrityProtected()----------------------------------------------------

		//----GetRequireEncryption()----------------------------------------------------------------
		public bool GetRequireEncryption()
		{
			bool result = requireEncryption;
			return result;
		}
		//----end GetRequireEncryption()------------------------------------------------------------

		//----SetRequireEncryption()----------------------------------------------------------------
		public void SetRequireEncryption(bool value)
		{
			// Checked only after Decrypt and DecryptVerify actions, against messageDecrypted.
			requireEncryption = value;
		}
		//----end SetRequireEncryption()------------------------------------------------------------

		//----GetRequireSignature()-----------------------------------------------------------------
		public bool GetRequireSignature()
		{
			bool result = requireSignature;
			return result;
		}
		//----end GetRequireSignature()-------------------------------------------------------------

		//----SetRequireSignature()-----------------------------------------------------------------
		public void SetRequireSignature(bool value)
		{
			// Checked only after Verify and DecryptVerify actions, against signatureVerified,
			// which only a successful verification sets.
			requireSignature = value;
		}
		//----end SetRequireSignature()-------------------------------------------------------------

		//----GetKeySelectionMethod()---------------------------------------------------------------
		public int GetKeySelectionMethod()
		{
			int result = keySelectionMethod;
			return result;
		}
		//----end GetKeySelectionMethod()-----------------------------------------------------------

		//----SetKeySelectionMethod()---------------------------------------------------------------
		public void SetKeySelectionMethod(int value)
		{
			// Passed unchanged to key.Sign, key.Decrypt and key.EncryptFor; this setter does no
			// range check.
			keySelectionMethod = value;
		}
		//----end SetKeySelectionMethod()-----------------------------------------------------------

		//----GetSigningKeys()----------------------------------------------------------------------
		public HeaderCollection GetSigningKeys()
		{
			// Returns the field itself, so keys added to it are used by the next run.
			// FindSecretKey also searches this collection for decryption keys, and InitializeState
			// clears it.
			HeaderCollection result = signingKeys;
			return result;
		}
		//----end GetSigningKeys()------------------------------------------------------------------

		//----GetEncryptionKeys()-------------------------------------------------------------------
		public HeaderCollection GetEncryptionKeys()
		{
			// The live recipient collection, read by SelectAlgorithms and CreateSessionKeyPackets.
			HeaderCollection result = encryptionKeys;
			return result;
		}
		//----end GetEncryptionKeys()---------------------------------------------------------------

		//----GetKeyEntries()-----------------------------------------------------------------------
		public HeaderCollection GetKeyEntries()
		{
			// The live collection that FindVerificationKey searches when a signature is checked.
			HeaderCollection result = keyEntries;
			return result;
		}
		//----end GetKeyEntries()-------------------------------------------------------------------

		//----SetInputMessage()---------------------------------------------------------------------
		public void SetInputMessage(byte[] value)
		{
			// OpenStreams reads inputMessage when no stream or file is set. ReadProgress also
			// hands it out and clears it when input comes from progress events.
			inputMessage.j(value);
		}
		//----end SetInputMessage()-----------------------------------------------------------------

		//----GetOutputBuffer()---------------------------------------------------------------------
		public byte[] GetOutputBuffer()
		{
			// Filled by CloseStreams from the BufferStream when output went to memory, and written
			// by WriteProgress; PGPZip extraction reads it when there is no output file.
			byte[] result = outputBuffer.v();
			return result;
		}
		//----end GetOutputBuffer()-----------------------------------------------------------------

		//----SetOutputBuffer()---------------------------------------------------------------------
		public void SetOutputBuffer(byte[] value)
		{
			outputBuffer.v(value);
		}
		//----end SetOutputBuffer()-----------------------------------------------------------------

		//----SetInputFile()------------------------------------------------------------------------
		public void SetInputFile(string value)
		{
			// Besides naming the input, a set input file decides in OpenStreams where the PGPZip
			// archive is written. When Filename is unset, both encoders also derive the literal
			// packet's name from it.
			inputFile.o(value);
		}
		//----end SetInputFile()--------------------------------------------------------------------

		//----SetOutputFile()-----------------------------------------------------------------------
		public void SetOutputFile(string value)
		{
			// A set output file makes OpenStreams check whether it already exists. CloseStreams
			// then logs it, deletes it after a failed run when asked, and extracts PGPZip archives
			// from it.
			outputFile.o(value);
		}
		//----end SetOutputFile()-------------------------------------------------------------------

		//----GetHashAlgorithmName()----------------------------------------------------------------
		public string GetHashAlgorithmName()
		{
			string result = hashAlgorithm.e();
			return result;
		}
		//----end GetHashAlgorithmName()------------------------------------------------------------

		//----SetHashAlgorithmName()----------------------------------------------------------------
		public void SetHashAlgorithmName(string value)
		{
			// Defaults to "SHA256". SelectAlgorithms may pick another hash from the signing keys,
			// but it stores that choice separately and leaves this configured name unchanged.
			hashAlgorithm.o(value);
		}
		//----end SetHashAlgorithmName()------------------------------------------------------------

		//----GetSelectedSignatureHash()------------------------------------------------------------
		public string GetSelectedSignatureHash()
		{
			string result;
			// Same fallback as the other selected getters: the hash SelectAlgorithms picked, or
			// the configured name before any encode or after InitializeState.
			if (selectedHashAlgorithm.a() > 0)
			{
				result = selectedHashAlgorithm.e();
			}
			else
			{
				result = GetHashAlgorithmName();
			}
			return result;
		}
		//----end GetSelectedSignatureHash()--------------------------------------------------------

		//----SetDetachedSignatureData()------------------------------------------------------------
		public void SetDetachedSignatureData(string value)
		{
			// Stores the value, then rebuilds it through ERR.Py from the original string when
			// there are at least two entries, both of the first two pass ERR.xc, and ERR.xs is
			// false for the whole value. Any other input is kept as given. The decoders later load
			// the data with ERR.Q whenever ERR.xs holds for the stored value.
			detachedSignatureData.o(value);
			if (detachedSignatureData.a() >= 2 && ERR.xc(detachedSignatureData.gu(0)) &&
				ERR.xc(detachedSignatureData.gu(1)) &&
				!ERR.xs(detachedSignatureData.e()))
			{
				detachedSignatureData.D();
				ERR.Py(value, detachedSignatureData);
			}
		}
		//----end SetDetachedSignatureData()--------------------------------------------------------

		//----SetLogLevel()-------------------------------------------------------------------------
		public void SetLogLevel(int value)
		{
			// Compared with the LogLevel constants by each Log helper; InitializeState resets it
			// to LogLevelInfo.
			logLevel = value;
		}
		//----end SetLogLevel()---------------------------------------------------------------------

		//----Encode()------------------------------------------------------------------------------
		public void Encode()
		{
			// Runs the encrypt-only action. Encryption is still skipped when the cipher name maps
			// to NoAlgorithm, and compression still follows the selected method.
			Run(ActivityEncrypt);
		}
		//----end Encode()--------------------------------------------------------------------------

		//----Reset()-------------------------------------------------------------------------------
		public void Reset()
		{
			// Runs the initialize action, which opens no streams and only calls InitializeState.
			// Like every action, it throws ErrorBadState when called while another action is
			// running.
			Run(ActivityInitialize);
		}
		//----end Reset()---------------------------------------------------------------------------

		//----EncodeSigned()------------------------------------------------------------------------
		public void EncodeSigned()
		{
			// Signs without encrypting; clearSignature and detachedSignature pick the output form.
			Run(ActivitySign);
		}
		//----end EncodeSigned()--------------------------------------------------------------------

		//----EncodeSignedEncrypted()---------------------------------------------------------------
		public void EncodeSignedEncrypted()
		{
			// Signs and encrypts in one pass, and falls back to signing only when the cipher maps
			// to NoAlgorithm.
			Run(ActivitySignEncrypt);
		}
		//----end EncodeSignedEncrypted()-----------------------------------------------------------

		//----DecodeVerified()----------------------------------------------------------------------
		public void DecodeVerified()
		{
			// Decodes and checks signatures. The data is not decrypted, and armorOnly is false, so
			// encrypted content is handed on without a key search.
			Run(ActivityVerify);
		}
		//----end DecodeVerified()------------------------------------------------------------------

		//----HandleOption()------------------------------------------------------------------------
		internal protected override string HandleOption(ConfigReader option)
		{
			// In each branch, when option.X() is true the current value is returned as text, with
			// booleans rendered as "True" or "False". Otherwise the value from option.m(),
			// option.e() or option.a() is stored, and the method ends by returning an empty
			// string. DetachedSignatureData is tested together with !option.X(), so when X() is
			// true that name continues down the chain.
			if (option.a("DetachedSignatureData") && !option.X())
			{
				SetDetachedSignatureData(option.m());
			}
			else if (option.a("VersionHeader"))
			{
				if (option.X())
				{
					return ERR.j();
				}
				else
				{
					ERR.y(option.m());
				}
			}
			else if (option.a("KeyIdLength"))
			{
				if (option.X())
				{
					return ERR.kep+"";
				}
				else
				{
					// Only an exact 8 selects long ids; any other number, such as 16, stores
					// KeyIdLengthShort.
					ERR.kep = (option.e() == KeyIdLengthLong) ? KeyIdLengthLong : KeyIdLengthShort;
				}
			}
			else if (option.a("CloseInputStreamAfterProcess") ||
					 option.a("CloseInputStreamAfterProcessing"))
			{
				if (option.X())
				{
					return closeInputStream+"";
				}
				else
				{
					// Consulted only in OpenStreams, and only when the caller already set
					// inputStream; streams this class opens itself are always closed.
					closeInputStream = option.a();
				}
			}
			else if (option.a("CloseOutputStreamAfterProcess") ||
					 option.a("CloseOutputStreamAfterProcessing"))
			{
				if (option.X())
				{
					return closeOutputStream+"";
				}
				else
				{
					// Like closeInputStream, this affects only an outputStream the caller
					// supplied.
					closeOutputStream = option.a();
				}
			}
			else if (option.a("RequireValidSignature"))
			{
				if (option.X())
				{
					return requireValidSignature+"";
				}
				else
				{
					// When false, VerifySignature still reports failed and missing-key results to
					// the listener but does not throw; InitializeState sets it back to true.
					requireValidSignature = option.a();
				}
			}
			else if (option.a(""))
			{
				if (option.X())
				{
					return GetSignatureHashName();
				}
				else
				{
					SetSignatureHashName(option.m());
				}
			}
			else if (option.a("LogLevel"))
			{
				if (option.X())
				{
					return logLevel+"";
				}
				else
				{
					// Stored as given. Values above LogLevelDebug behave like debug, and values
					// below 1 silence all logging.
					logLevel = option.e();
				}
			}
			else if (option.a("CompressionLevel"))
			{
				if (option.X())
				{
					return compressionLevel+"";
				}
				else
				{
					// Passed to CompressedDataPacket.EnsureAvailable by both encoders; no range
					// check is done here.
					compressionLevel = option.e();
				}
			}
			else if (option.a("UseMemoryMode"))
			{
				if (option.X())
				{
					return useMemoryMode+"";
				}
				else
				{
					// Makes Run choose between the buffered encoders and decoders and the
					// streaming ones; the value survives InitializeState.
					useMemoryMode = option.a();
				}
			}
			else if (option.a("PublicKeyringFile"))
			{
				if (option.X())
				{
					// Returns "pubring.kbx" when nothing is stored; see GetPublicKeyringFile.
					return GetPublicKeyringFile();
				}
				else
				{
					SetPublicKeyringFile(option.m());
				}
			}
			else if (option.a("SecretKeyringFile"))
			{
				if (option.X())
				{
					return secretKeyringFile.e();
				}
				else
				{
					secretKeyringFile.o(option.m());
				}
			}
			else if (option.a("AutoSelectDSASignatureHashAlgorithm") ||
					 option.a("EnsureValidDSASignatureHashAlgorithm"))
			{
				if (option.X())
				{
					return autoSelectHash+"";
				}
				else
				{
					// Both option names drive one flag, which lets SelectAlgorithms adjust the
					// hash for each signing key through ERR.Q.
					autoSelectHash = option.a();
				}
			}
			else if (option.a("PGPZipDir"))
			{
				if (option.X())
				{
					return pgpZipDir.e();
				}
				else
				{
					// A set directory makes OpenStreams pack it into the input before an encode,
					// and makes CloseStreams unpack the decoded output into it after a decode.
					pgpZipDir.o(option.m());
				}
			}
			else if (option.a("ReadFromProgressEvent"))
			{
				if (option.X())
				{
					return readFromProgressEvent+"";
				}
				else
				{
					// Makes OpenStreams read through a PullReader instead of any caller stream,
					// file or InputMessage.
					readFromProgressEvent = option.a();
				}
			}
			else if (option.a("WriteToProgressEvent"))
			{
				if (option.X())
				{
					return writeToProgressEvent+"";
				}
				else
				{
					// Makes OpenStreams write through a PushWriter, and removes the output-exists
					// check and the delete-on-error step.
					writeToProgressEvent = option.a();
				}
			}
			else if (option.a("ProgressEventThreshold"))
			{
				if (option.X())
				{
					return progressThreshold+"";
				}
				else
				{
					// Number of pending bytes FireProgress waits for before it notifies; with 0,
					// every call notifies.
					progressThreshold = option.e();
				}
			}
			else if (option.a("AllowEmptyInput"))
			{
				if (option.X())
				{
					return allowEmptyInput+"";
				}
				else
				{
					// Lets empty input pass the checks in every encoder and decoder; with it set,
					// an empty in-memory decode returns without writing anything.
					allowEmptyInput = option.a();
				}
			}
			else if (option.a("UseFipsCompliantAlgorithms"))
			{
				if (option.X())
				{
					return ERR.i()+"";
				}
				else
				{
					ERR.h(option.a());
				}
			}
			else if (option.a("RecursiveDecryptMode"))
			{
				if (option.X())
				{
					return recursiveDecryptMode+"";
				}
				else
				{
					// Read at the start of each decode by Run and by the decoders; the value
					// survives InitializeState.
					recursiveDecryptMode = option.e();
				}
			}
			else if (option.a("SplitHeaders"))
			{
				if (option.X())
				{
					return splitHeaders+"";
				}
				else
				{
					// Passed to ArmoredStream.SetWrapHeaders by both encoders; InitializeState
					// sets it back to true.
					splitHeaders = option.a();
				}
			}
			else if (option.a("AllowOldPacketType"))
			{
				if (option.X())
				{
					return GetAllowOldPacketType()+"";
				}
				else
				{
					SetAllowOldPacketType(option.a());
				}
			}
			else if (option.a("ForceV3Signature"))
			{
				if (option.X())
				{
					return GetForceV3Signature()+"";
				}
				else
				{
					SetForceV3Signature(option.a());
				}
			}
			else if (option.a("RequireIntegrityProtectedPacket"))
			{
				if (option.X())
				{
					return GetRequireIntegrityProtected()+"";
				}
				else
				{
					SetRequireIntegrityProtected(option.a());
				}
			}
			else if (option.a("DeleteOutputFileOnError"))
			{
				if (option.X())
				{
					return deleteOutputFileOnError+"";
				}
				else
				{
					// CloseStreams acts on this only when the run failed, the output was a
					// FileOutputStream opened for an output file name, and progress-event output
					// is off. Any exception while deleting is swallowed.
					deleteOutputFileOnError = option.a();
				}
			}
			else if (option.a("RequireEncryption"))
			{
				if (option.X())
				{
					return GetRequireEncryption()+"";
				}
				else
				{
					SetRequireEncryption(option.a());
				}
			}
			else if (option.a("RequireSignature"))
			{
				if (option.X())
				{
					return GetRequireSignature()+"";
				}
				else
				{
					SetRequireSignature(option.a());
				}
			}
			else if (option.a("Filename"))
			{
				if (option.X())
				{
					return fileName.e() ?? "";
				}
				else
				{
					// The stored name goes into the literal packet when encoding. Decoding
					// replaces it with the name from the last literal packet written out.
					fileName.o(option.m());
				}
			}
			else if (option.a("KeySelectionMethod"))
			{
				if (option.X())
				{
					return GetKeySelectionMethod()+"";
				}
				else
				{
					SetKeySelectionMethod(option.e());
				}
			}
			else if (option.a("UsePlatformAES"))
			{
				if (option.X())
				{
					return ERR.m()+"";
				}
				else
				{
					ERR.o(option.a());
				}
			}
			else
			{
				// Names not matched above are handled by the base class.
				return base.HandleOption(option);
			}
			return "";
		}
		//----end HandleOption()--------------------------------------------------------------------

		//----Run()---------------------------------------------------------------------------------
		private void Run(int activityType)
		{
			PgpException error = null;
			// Refuses to start while another action is active. The check sits before the try, so
			// the running action's streams and state are left alone.
			if (activity != ActivityNone)
			{
				throw new PgpException(
					ErrorBadState,
					ERR.xQ(ErrorBadState));
			}
			try
			{
				// Set inside the try so that the finally block always resets it, even when
				// OpenStreams throws.
				activity = activityType;
				if (activity != ActivityNone &&
					activity != ActivityInitialize)
				{
					// The initialize action opens no streams, so Reset works with no input or
					// output configured.
					OpenStreams();
				}
				switch(activity)
				{
				case ActivityNone:
				case ActivityInitialize:
					InitializeState();
					break;
				case ActivityEncrypt:
				case ActivitySign:
				case ActivitySignEncrypt:
					LogInfo("Starting PGP message encoding");
					// Runs before the encoders so that the Get…Selected methods return this run's
					// choices while encoding.
					SelectAlgorithms();
					if (useMemoryMode)
					{
						EncodeInMemory();
					}
					else
					{
						EncodeStreaming();
					}
					LogInfo("Finished PGP message encoding");
					break;				
				case ActivityDecrypt:
				case ActivityVerify:
				case ActivityDecryptVerify:
				case ActivityArmorDecode:
					LogInfo("Starting PGP message decoding");
					// Always and Never are applied here; Auto is resolved later by the decoders
					// from the armor headers.
					if (recursiveDecryptMode == RecursiveDecryptNever)
					{
						recursiveDecode = false;
					}
					else if (recursiveDecryptMode == RecursiveDecryptAlways)
					{
						recursiveDecode = true;
					}
					// Cleared for each run so that CheckRequirements sees only what this decode
					// did.
					signatureVerified = false;
					messageDecrypted = false;
					if (useMemoryMode)
					{
						DecodeInMemory();
					}
					else
					{
						DecodeStreaming();
					}
					// Runs after decoding, so output may already be written when a requirement
					// throws; the finally block then closes the streams as failed.
					CheckRequirements(activity);
					LogInfo("Finished PGP message decoding");
					break;
				}
			}
			catch (PgpException ex)
			{
				// Only PgpException is caught. Other exceptions skip ReportError, but the finally
				// block still closes the streams and resets activity.
				error = ex;
			}
			finally
			{
				if (error != null)
				{
					// The listener is told about the error before the streams close, and the same
					// exception object is rethrown after the finally block.
					ReportError(error.y(), error.o());
				}
				if (activity != ActivityNone &&
					activity != ActivityInitialize)
				{
					// Passing whether the run failed lets CloseStreams delete a partial output
					// file. By C# rules, an exception thrown from here replaces the one Run was
					// about to rethrow.
					CloseStreams(error != null);
				}
				activity = ActivityNone;
			}
			if (error != null)
			{
				throw error;
			}
		}
		//----end Run()-----------------------------------------------------------------------------

		//----InitializeState()---------------------------------------------------------------------
		private void InitializeState()
		{
			// Restores per-run settings and clears the keys, buffers, headers and chosen
			// algorithms. It does not touch useMemoryMode, the require flags, allowOldPacketType,
			// forceV3Signature, deleteOutputFileOnError, keySelectionMethod, recursiveDecryptMode,
			// progressThreshold, the close-stream options, detachedSignatureData or
			// caller-supplied streams, so those keep their values.
			activity = ActivityNone;
			detachedSignature = false;
			clearSignature = false;
			hashAlgorithm.o("SHA256");
			passphrase.D();
			encryptionAlgorithm.o("AES128");
			compressionMethod.o("zip");
			inputMessage.D();
			outputBuffer.a();
			inputFile.D();
			outputFile.D();
			publicKeyringFile.D();
			secretKeyringFile.D();
			selectedHashAlgorithm.D();
			selectedEncryptionAlgorithm.D();
			selectedCompressionMethod.D();
			pgpZipDir.D();
			// Closes any PGPZip archive left open by an earlier run.
			zipStream.Close();
			fileName.D();
			asciiArmor = false;
			overwrite = false;
			encryptionKeys.Clear();
			signingKeys.Clear();
			keyEntries.Clear();
			// CopyHeaders copies the headers collected by a decode into later encodes, until this
			// method or the next decode clears them.
			headers.Clear();
			this.closeInput = false;
			closeOutput = false;
			logLevel = LogLevelInfo;
			requireValidSignature = true;
			compressionLevel = DefaultCompressionLevel;
			totalBytes = 0;
			processedBytes = 0;
			pendingProgressBytes = 0;
			autoSelectHash = true;
			optionFlags = 0;
			useKeyCompression = false;
			useKeyCipher = false;
			useKeyHash = false;
			readFromProgressEvent = false;
			writeToProgressEvent = false;
			readFinished = false;
			allowEmptyInput = false;
			splitHeaders = true;
			// Starts on. SelectAlgorithms may turn it off, and only this method turns it back on.
			useIntegrityProtection = true;
			signatureVerified = false;
			messageDecrypted = false;
			interrupted = false;
		}
		//----end InitializeState()-----------------------------------------------------------------

		//----OpenStreams()-------------------------------------------------------------------------
		private void OpenStreams()
		{
			TextBuffer message = new TextBuffer();
			// The progress counters and the read-finished flag restart for each run, so
			// percentages and progress-driven input start fresh.
			totalBytes = processedBytes = 0;
			pendingProgressBytes = 0;
			readFinished = false;
			// The existing-file check applies only when this class will open the output file
			// itself and Overwrite is off, and it runs before any stream is opened.
			if (writeToProgressEvent == false && outputStream == null &&
				outputFile.a() > 0 && 
				overwrite == false && ERR.xs(outputFile.e()))
			{
				throw new PgpException(ErrorOutputExists,
					"OutputFile already exists and Overwrite is False.");
			}
			// For encode actions with a PGPZip directory, the directory is packed first and the
			// archive becomes the input. It goes to the input file when one is named, and
			// otherwise into inputMessage, which the memory-input branch below then reads.
			if (pgpZipDir.a() > 0 && (activity == ActivityEncrypt ||
				activity == ActivitySign ||
				activity == ActivitySignEncrypt))
			{
				// Refuses to replace an existing archive target unless Overwrite is on.
				if (inputFile.a() > 0 && overwrite == false && ERR.xs(inputFile.e()))
				{
					throw new PgpException(ErrorOutputExists,
						"PGPZip temp file already exists and Overwrite is False.");
				}
				zipStream.Close();
				zipStream.i(overwrite);
				message.o("Starting to compress PGPZip files \"");
				message.w(pgpZipDir.e());
				message.w("\" to ");
				if (inputFile.a() > 0)
				{
					zipStream.qCJ(inputFile.e());
					message.w("\"");
					message.w(inputFile.e());
					message.w("\"");
				}
				else
				{
					// inputMessage is cleared and then given to zipStream as its target, so any
					// InputMessage the caller set is replaced by the archive.
					inputMessage.D();					
					zipStream.SetTarget(inputMessage);
					message.w("memory");
				}
				LogInfo(message.e());
				zipStream.v(pgpZipDir.e());
				zipStream.qCU();
				LogInfo("Finished compressing PGPZip files");
			}
			// closeInput and closeOutput tell CloseStreams which streams to close. Streams opened
			// here are always closed; caller streams are closed only when the close options say
			// so.
			closeInput = closeOutput = false;
			// Progress-event input takes priority over both a caller stream and a file.
			if (readFromProgressEvent)
			{
				LogVerbose("Starting to read data from Progress event");
				inputStream = new PullReader(this);
				closeInput = true;
			}
			else if (inputStream == null)
			{
				if (inputFile.a() > 0)
				{
					try
					{
						LogInfo("Starting to read data from \"" +
							inputFile.e() + "\"");

						// Only FileNotFoundException becomes ErrorInputFile here; other exceptions
						// from opening the file propagate unchanged.
						inputStream = new FileByteStream(inputFile.e());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new PgpException(ErrorInputFile,
							"An I/O exception has occurred: " +
							PgpException.o(ex));
					}
				}
				else
				{
					LogVerbose("Starting to read data from InputMessage property");
					// With no file or stream, input comes from inputMessage, which may be empty;
					// the empty-input checks in the encoders and decoders then apply.
					inputStream = new MemoryInputStream(inputMessage.w());
				}
				closeInput = true;
			}
			else
			{
				LogVerbose("Starting to read data from InputStream property");
				closeInput = closeInputStream;
			}
			try
			{
				// If the size query fails, totalBytes is set to -1, and UpdateProgress then
				// reports -1 instead of a percentage.
				totalBytes = inputStream.Zt();
			}
			catch(Exception)
			{
				totalBytes = -1;
			}
			if (writeToProgressEvent)
			{
				LogVerbose("Starting to write data to Progress event");
				// Progress-event output takes priority over a caller stream and a file, as on the
				// input side.
				outputStream = new PushWriter(this);
				closeOutput = true;
			}
			else if (outputStream == null)
			{
				if (outputFile.a() > 0)
				{
					try
					{
						LogInfo("Starting to write data to \"" + 
							outputFile.e() + "\"");

						outputStream = new FileOutputStream(outputFile.e());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new PgpException(ErrorOutputFile,
							"An I/O exception has occurred: " +
							PgpException.o(ex));
					}
				}
				else
				{
					LogVerbose("Starting to write data to OutputMessage property");
					// With no file or stream, output is collected in a BufferStream, whose content
					// CloseStreams copies into outputBuffer.
					outputStream = new BufferStream();
				}
				closeOutput = true;
			}
			else
			{
				LogVerbose("Starting to write data to OutputStream property");
				closeOutput = closeOutputStream;
			}
		}
		//----end OpenStreams()---------------------------------------------------------------------

		//----CloseStreams()------------------------------------------------------------------------
		private void CloseStreams(bool failed)
		{
			// Logs at info level when files were used and at verbose level otherwise, then closes
			// only the streams this run owns.
			TextBuffer message = new TextBuffer();
			if (inputFile.a() > 0)
			{
				message.o("Finished reading data from file \"");
				message.w(inputFile.e());
				message.w("\"");
				LogInfo(message.e());
			}
			else
			{
				LogVerbose("Finished reading data");
			}
			if (outputFile.a() > 0)
			{
				message.o("Finished writing data to file \"");
				message.w(outputFile.e());
				message.w("\"");
				LogInfo(message.e());
			}
			else
			{
				LogVerbose("Finished writing data");
			}
			try
			{
				// inputStream is set to null after closing so the next OpenStreams opens a fresh
				// source. A caller stream that is not closed stays in place and is reused by later
				// runs.
				if (closeInput && inputStream != null)
				{
					LogDebug("Closing input stream");
					inputStream.ZA();
					inputStream = null;
				}
				if (closeOutput && outputStream != null)
				{
					LogDebug("Closing output stream");
					// The buffered content is taken before outputStream.ZA() runs, so
					// GetOutputBuffer returns the bytes this run produced.
					if (outputStream is BufferStream)
					{
						outputBuffer.v(((BufferStream) outputStream).j());
					}
					outputStream.ZA();
					try
					{
						// Deletion is tried only after the stream has been released. Errors from
						// it are ignored, so the caller sees the original failure.
						if (deleteOutputFileOnError && failed && writeToProgressEvent == false &&
							outputStream is FileOutputStream &&
							outputFile.a() > 0)
						{
							ERR.xf(outputFile.e());
						}
					}
					catch (Exception)
					{
					}
					outputStream = null;
				}
			}
			catch (System.IO.IOException)
			{
				// An IOException while closing becomes ErrorOutputFile, even for a run whose
				// processing succeeded.
				throw new PgpException(
					ErrorOutputFile,
					"Error writing data.");
			}
			// For decode actions with a PGPZip directory, the decoded output is extracted into the
			// directory after the streams close. The source is the output file when one is named,
			// and outputBuffer otherwise.
			if (pgpZipDir.a() > 0 && (activity == ActivityDecrypt ||
				activity == ActivityVerify ||
				activity == ActivityDecryptVerify))
			{
				zipStream.Close();
				zipStream.i(overwrite);
				zipStream.k(pgpZipDir.e());
				message.o("Starting to extract PGPZip files from ");
				if (outputFile.a() > 0)
				{
					zipStream.qCJ(outputFile.e());
					message.w("\"");
					message.w(outputFile.e());
					message.w("\"");
				}
				else
				{
					zipStream.z(outputBuffer.v());
					message.w("memory");
				}
				message.w(" to \"");
				message.w(pgpZipDir.e());
				message.w("\"");
				bool opened = false;
				try
				{
					// If qCp throws a PgpException, extraction is skipped and no error is
					// reported.
					zipStream.qCp();
					opened = true;
				}
				catch (PgpException)
				{
				}
				if (opened)
				{
					LogInfo(message.e());
					zipStream.qCn();
					LogInfo("Finished extracting PGPZip files");
				}
			}
		}
		//----end CloseStreams()--------------------------------------------------------------------

		//----SelectAlgorithms()--------------------------------------------------------------------
		private void SelectAlgorithms()
		{
			// The chosen values start from the configured names; the branches below overwrite them
			// only when a key-driven option applies.
			selectedHashAlgorithm.gr(hashAlgorithm);
			selectedCompressionMethod.gr(compressionMethod);
			selectedEncryptionAlgorithm.gr(encryptionAlgorithm);
			TextBuffer message = new TextBuffer();
			// compression holds the configured method's byte until a key supplies another value.
			byte compression = ERR.RN(GetCompressionMethodName());
			bool sign = activity == ActivitySign ||
				activity == ActivitySignEncrypt;
			bool encrypt = activity == ActivityEncrypt ||
				activity == ActivitySignEncrypt;
			// A cipher name that maps to NoAlgorithm turns encryption off for the key scan, which
			// matches what the encoders will do.
			if (encrypt && ERR.RP(GetEncryptionAlgorithmName()) == NoAlgorithm)
			{
				encrypt = false;
			}
			// The signing keys are scanned only when some setting lets a key influence the hash or
			// the compression.
			if (sign && (autoSelectHash || useKeyHash || useKeyCompression))
			{
				byte hash = 0;
				bool hasSigningKey = false;
				HeaderCollection keys = signingKeys;
				// Every signing key with a secret part is visited and overwrites the values, so
				// with several signers the last one decides. With autoSelectHash the hash is also
				// chained: each key's ERR.Q result becomes the input for the next key.
				for (int index = 0; index < keys.Count; index++)
				{
					PgpKey key = (PgpKey)keys[index];
					if (!key.HasSecretKey())
					{
						continue;
					}
					hasSigningKey = true;
					if (useKeyHash)
					{
						message.D();
						key.ExportKeyId(message);
						// The entry read back with gu(0) after ExportKeyId becomes the hash byte.
						hash = (byte) message.gu(0);
					}
					// When encrypting, compression is left to the recipient scan below, which runs
					// later and would replace this value anyway.
					if (!encrypt && useKeyCompression)
					{
						message.D();
						key.ExportUserId(message);
						compression = (byte) message.gu(0);
					}
					if (autoSelectHash)
					{
						// If no key supplied a hash, ERR.Q starts from the byte for the configured
						// hash name.
						if (hash == NoAlgorithm)
						{
							hash = ERR.Ro(GetHashAlgorithmName());
						}
						hash = ERR.Q(key.GetKeyName(), key.GetKeySize(), hash);
					}
				}
				// Without any secret signing key the configured hash stays selected, and the
				// signing steps later throw ErrorNoSigningKey.
				if ((autoSelectHash || useKeyHash) && hasSigningKey)
				{
					selectedHashAlgorithm.o(ERR.Ri(hash));
					message.o("Automatically selected signature hash algorithm: \"");
					message.w(selectedHashAlgorithm.e());
					message.w("\"");
					LogInfo(message.e());
				}
			}
			if (encrypt)
			{
				byte cipher = 0;
				HeaderCollection keys = encryptionKeys;
				// Recipients need a public or a secret part. Each one overwrites cipher and
				// compression, so the last usable key decides.
				for (int index = 0; index < keys.Count; index++)
				{
					PgpKey key = (PgpKey)keys[index];
					if (!key.HasPublicKey() && !key.HasSecretKey())
					{
						continue;
					}
					if (useKeyCipher)
					{
						message.D();
						key.ExportFingerprint(message);
						cipher = (byte) message.gu(0);
					}
					if (useKeyCompression)
					{
						message.D();
						key.ExportUserId(message);
						compression = (byte) message.gu(0);
					}
					// A single recipient whose GetKeyCount() equals NoAlgorithm turns integrity
					// protection off for this encode and for later encodes, until InitializeState
					// runs.
					if (allowOldPacketType)
					{
						int features = key.GetKeyCount();
						if (features == NoAlgorithm)
						{
							useIntegrityProtection = false;
						}
					}
				}
				// With no usable recipient, cipher stays 0, and that is the value passed to
				// ERR.Rj.
				if (useKeyCipher)
				{
					selectedEncryptionAlgorithm.o(ERR.Rj(cipher));
					message.o("Automatically selected encryption algorithm: \"");
					message.w(selectedEncryptionAlgorithm.e());
					message.w("\"");
					LogInfo(message.e());
				}
			}
			// Applied whenever the flag is on, for plain signing as well as encryption. If no key
			// supplied a value, the configured method's byte is used.
			if (useKeyCompression)
			{
				selectedCompressionMethod.o(ERR.Rm(compression));
				message.o("Automatically selected compression method: \"");
				message.w(selectedCompressionMethod.e());
				message.w("\"");
				LogInfo(message.e());
			}
		}
		//----end SelectAlgorithms()----------------------------------------------------------------

		//----DecodeStreaming()---------------------------------------------------------------------
		private void DecodeStreaming()
		{
			bool detached = false;
			bool clearSigned = false;
			ArmoredStream armor = new ArmoredStream();
			// Headers from the previous decode are dropped, so only this message's armor headers
			// remain.
			headers.Clear();
			// A detached signature applies only to verify actions; for other decodes the stored
			// value is ignored and the input is read as a message.
			if (detachedSignatureData != null && detachedSignatureData.a() > 0 && (activity == ActivityVerify ||
				activity == ActivityDecryptVerify))
			{
				detached = true;
				LogInfo("Detached signature specified.");
				// When ERR.xs holds for the stored value, the data is loaded through ERR.Q and the
				// loaded content replaces the stored value.
				if (ERR.xs(detachedSignatureData.e()))
				{
					TextBuffer fileData = new TextBuffer();
					fileData.o("Read deatched signature data from: \"");
					fileData.m(detachedSignatureData.e(), detachedSignatureData.a());
					fileData.w("\"");
					LogInfo(fileData.e());
					fileData.D();
					ERR.Q(detachedSignatureData.e(), fileData);
					detachedSignatureData.gr(fileData);
				}
				LogVerbose("Checking if detached signature is ASCII armored or not");
				// The first entry of detachedSignatureData.w(), tested by ERR.T, decides whether
				// the data is armored. Armored data must decode to a signature block, or
				// ErrorSignature is thrown.
				if (ERR.T(detachedSignatureData.w()[0]))
				{
					LogVerbose("Detached signature is ASCII armored, starting to decode");
					armor.DecodeTextBlock(detachedSignatureData, false);
					LogVerbose("ASCII armored decoding complete");
					if (armor.GetBlockKind() != ArmorSignature)
					{
						throw new PgpException(
							ErrorSignature,
							"Not a signature message.");
					}
					// VerifyDetachedSignature then reads the whole input stream as the signed data
					// and copies it to the output.
					VerifyDetachedSignature(armor.GetBinaryData(), armor.GetBinaryLength());
				}
				else
				{
					LogVerbose("Detached signature is not ASCII armored");
					VerifyDetachedSignature(detachedSignatureData.w(), detachedSignatureData.a());
				}
				// Cleared after use, so a later verify needs the detached data to be set again.
				detachedSignatureData.D();
			}
			else
			{
				// Without a detached signature, the input is read through the armor reader, which
				// also reports progress to this object.
				armor.SetProgressListener(this);
				armor.InitializeReader(inputStream, allowEmptyInput);
			}
			if (armor.GetBlockKind() != ArmorNone)
			{
				LogVerbose("Starting to read message headers");
				for (int index = 0; index < armor.HeaderCount(); index++)
				{
					headers.Add(new ArmorHeader(armor.GetHeaderName(index), armor.GetHeaderValue(index)));
				}
				LogVerbose("Finished reading message headers");
			}
			// In Auto mode, recursion is turned on only when an armor header value gives a
			// non-negative gw result for "PGP Command Line"; the first such header ends the
			// search.
			if (recursiveDecryptMode == RecursiveDecryptAuto)
			{
				recursiveDecode = false;
				int count = armor.HeaderCount();
				for (int index = 0; index < count; index++)
				{
					TextBuffer value = new TextBuffer();
					value.o(armor.GetHeaderValue(index));
					if (value.gw("PGP Command Line") >= 0)
					{
						recursiveDecode = true;
						LogVerbose("Found special version header, "
							+ "will recursive decode the message.");
						break;
					}
				}
			}
			// A detached verify ends here, because the signature was already checked and the input
			// already copied out.
			if (!detached)
			{
				if (armor.GetBlockKind() != ArmorNone)
				{
					LogVerbose("Message is ASCII armored, starting to decode");
					if (armor.GetBlockKind() == ArmorClearSigned)
					{
						clearSigned = true;
						VerifyClearSignedStream(armor);
					}
					else if (armor.GetBlockKind() == ArmorSignature)
					{
						// A bare signature block without detached data is only logged; its packets
						// are still read below.
						LogInfo("Warning: Not a signed message.");
					}
				}
				// VerifyClearSignedStream handles clear-signed messages completely, so packet
				// reading covers all other messages.
				if (!detached && !clearSigned)
				{
					// One context carries hash state between the one-pass, literal and signature
					// packets across all nested reads of this message.
					VerificationContext context = new VerificationContext();
					LogInfo("Starting to read packets");
					ReadPackets(armor, activity == ActivityArmorDecode,
						(activity == ActivityDecrypt ||
							activity == ActivityDecryptVerify),
						(activity == ActivityVerify ||
							activity == ActivityDecryptVerify),
						context);
					LogInfo("Finished reading packets");
				}
			}
		}
		//----end DecodeStreaming()-----------------------------------------------------------------

		//----ReadPackets()-------------------------------------------------------------------------
		private void ReadPackets(IArmorReader reader, bool armorOnly, bool decrypt, bool verify, VerificationContext context)
		{
			// The state is chosen from the first packet of each run and then kept, so later
			// packets at this level are handled by the same case unless that case resets it.
			int state = StateNone;
			// packets keeps every packet read at this level, so DecryptStreaming can look back at
			// the session-key packets that came before the encrypted data.
			HeaderCollection packets = new HeaderCollection();
			// Signature packets that come before their literal data wait here until the data has
			// been hashed.
			HeaderCollection pendingSignatures = new HeaderCollection();
			byte[] buffer = new byte[BufferLength];
			int count = 0;
			while (true)
			{
				count = packets.Count;
				LogVerbose("Reading next packet");
				// DecodeStream appends the next packet; a count that does not grow means the
				// reader has no more packets.
				BlockFactory.DecodeStream(reader, packets);
				if (packets.Count <= count)
				{
					LogVerbose("No more packets");
					break;
				}
				Packet packet = (Packet) packets[count];
				LogPacket(packet);
				// Marker packets leave the state at StateNone and are skipped; any tag not listed
				// throws ErrorUnsupportedMessage.
				if (state == StateNone)
				{
					if (packet.GetTag() == TagPublicKeySessionKey ||
						packet.GetTag() == TagSymmetricKeySessionKey ||
						packet.GetTag() == TagSymmetricData ||
						packet.GetTag() == TagIntegrityProtectedData)
					{
						state = StateEncrypted;
						LogInfo("Found encrypted packet");
					}
					else if (packet.GetTag() == TagSignature)
					{
						state = StateSigned;
						LogInfo("Found signed packet");
					}
					else if (packet.GetTag() == TagOnePassSignature)
					{
						state = StateOnePassSignature;
						LogInfo("Found one-pass signature packet");
					}
					else if (packet.GetTag() == TagCompressedData)
					{
						state = StateCompressed;
						LogInfo("Found compressed packet");
					}
					else if (packet.GetTag() == TagLiteralData)
					{
						state = StateLiteral;
						LogInfo("Found literal packet");
					}
					else if (packet.GetTag() == TagMarker)
					{
						LogInfo("Skip marker packet");
					}
					else
					{
						throw new PgpException(
							ErrorUnsupportedMessage,
							"Unknown PGP message type");
					}
				}
				switch(state)
				{
				case StateEncrypted:
				{
					TextBuffer keyId = new TextBuffer();
					// Public-key session packets only announce their recipient here; they stay in
					// packets for DecryptStreaming.
					if (packet.GetTag() == TagPublicKeySessionKey)
					{
						PublicKeyEncryptedSessionKeyPacket sessionPacket = (PublicKeyEncryptedSessionKeyPacket) packet;
						keyId.D();
						ERR.e(sessionPacket.IsBuffering(), BitsPerByte, keyId);
						NotifyRecipientInfo(keyId.e(), ERR.Rc(sessionPacket.IsNewFormat()));
					}
					else if (packet.GetTag() == TagSymmetricData ||
							 packet.GetTag() == TagIntegrityProtectedData)
					{
						// Armor-only decoding stops at the encrypted data without decrypting it.
						if (armorOnly)
						{
							return;
						}
						// The decrypted content is read with the same context, so signatures that
						// span layers still find their hashes.
						DecryptStreaming(packet, packets, armorOnly, decrypt, verify, context);
					}
					break;
				}
				// Signed and literal runs share one case because a signature-first message
				// continues with literal data under the same state. For SIG then LIT: the
				// signature is queued with a hash for its algorithm, the literal is hashed and
				// written, and then the queued signature is verified.
				case StateSigned: case StateLiteral:
				{
					if (packet.GetTag() == TagLiteralData)
					{
						LogInfo("Starting to output message");
						LiteralDataPacket literal = (LiteralDataPacket) packet;
						// The literal's content is first tried as a nested message. If that
						// throws, literal.j() is called and the content is then written below as
						// plain data.
						if (recursiveDecode)
						{
							try
							{
								LogInfo("trying to recursive decode.");
								VerificationContext nested = new VerificationContext();
								ReadPackets(literal, armorOnly, decrypt, verify, nested);
							}
							catch (System.Exception)
							{
								LogInfo("Recursive decode fail, rolling back.");
								literal.j();
							}
						}
						try
						{
							int read = 0;
							do
							{
								// Reading stops only on a negative count, so a zero-length read
								// goes round the loop again.
								read = literal.Read(buffer, BufferLength);
								if (read > 0)
								{
									if (verify)
									{
										// When no one-pass or queued signature has added a hash
										// yet, one hash is created for each entry of ERR.a(), so a
										// later signature using any listed algorithm can be
										// matched.
										if (context.jxz.Count <= 0)
										{
											for (int index = 0; index < ERR.a().Length; index++)
											{
												context.jya.s(ERR.a()[index]);
												CfbCipher hash = ERR.B(ERR.a()[index]);
												context.jxz.Add(hash);
											}
										}
										try
										{
											for (int index = 0; index < context.jxz.Count; index++)
											{
												CfbCipher hash = (CfbCipher) context.jxz[index];
												ERR.c(hash, buffer, 0, read);
											}
										}
										catch (System.Security.Cryptography.CryptographicException ex)
										{
											throw new PgpException(ex);
										}
									}
									// Data is written out as it is hashed, so output exists before
									// any signature over it is checked.
									outputStream.CK(buffer, 0, read);
								}
							} while (read >= 0);
						}
						catch (System.IO.IOException ex)
						{
							throw new PgpException(
								ex,
								ErrorOutputFile,
								"Error writing data.");
						}
						// The name from the last literal packet written replaces any Filename set
						// earlier.
						fileName.o(literal.v());
						LogInfo("Finished outputting message");
						// Signatures queued before this literal are verified now, all against this
						// context's hashes.
						for (int index = 0; index < pendingSignatures.Count; index++)
						{
							LogInfo("Starting to verify message");
							SignaturePacket signature = (SignaturePacket) pendingSignatures[index];
							VerifyWithHash(signature, context.jya, context.jxz);
							LogInfo("Finished verifying message");
						}
						pendingSignatures.Clear();
					}
					else if (packet.GetTag() == TagSignature)
					{
						if (verify)
						{
							// context.W counts one-pass packets still waiting for their closing
							// signature. With none open, this signature is treated as a prefix
							// signature and queued.
							if (context.W <= 0)
							{
								SignaturePacket signature = (SignaturePacket) packet;
								int algorithm = signature.MarkFilled();
								pendingSignatures.Add(packet);
								context.jya.s((byte)(algorithm & ByteMask));
								CfbCipher hash = ERR.B(algorithm);
								context.jxz.Add(hash);
							}
							else
							{
								// A signature that follows a one-pass packet closes the most
								// recent open one and is verified at once against the data already
								// hashed.
								LogInfo("Starting to verify message");
								context.W--;
								SignaturePacket signature = (SignaturePacket) packet;
								VerifyWithHash(signature, context.jya, context.jxz);
								LogInfo("Finished verifying message");
							}
						}
						else
						{
							// A signature met while not verifying is reported to the listener, and
							// the decode carries on.
							ReportError(
								ErrorSignature,
								"A signature was detected, but not verified.");
						}
					}
					break;
				}
				case StateCompressed:
				{
					if (packet.GetTag() == TagCompressedData)
					{
						LogInfo("Starting to decompress message");
						// The compressed packet is read as a nested packet source with the same
						// flags and context. The state stays StateCompressed afterwards, so other
						// packets at this level are ignored.
						ReadPackets((CompressedDataPacket) packet, armorOnly, decrypt, verify, context);
						LogInfo("Finished decompressing message");
					}
					break;
				}
				case StateOnePassSignature:
				{
					// Each one-pass packet raises context.W and adds a hash for its algorithm
					// before the data arrives. The state then returns to StateNone, so the literal
					// or nested one-pass packet that follows is classified again.
					LogInfo("Found One-pass signature, starting to compute hash");
					if (verify)
					{
						context.W++;
						OnePassSignaturePacket onePass = (OnePassSignaturePacket) packet;
						context.jya.s((byte)(onePass.o() & ByteMask));
						CfbCipher hash = ERR.B(onePass.o());
						context.jxz.Add(hash);
					}
					state = StateNone;
					break;
				}
				}
			}
			// One-pass packets still open or signatures still queued after the last packet mean
			// the signatures could not be paired with data. OPS, LIT, SIG leaves W at 0 and
			// passes, while OPS, LIT ends with W at 1 and throws.
			if (context.W > 0 || pendingSignatures.Count > 0)
			{
				throw new PgpException(
					ErrorSignatureStructure,
					"Unsupported signature structure.");
			}
		}
		//----end ReadPackets()---------------------------------------------------------------------

		//----DecryptStreaming()--------------------------------------------------------------------
		private void DecryptStreaming(Packet encrypted, HeaderCollection packets, bool armorOnly, bool decrypt, bool verify, VerificationContext context)
		{
			TextBuffer keyId = new TextBuffer();
			ByteBuffer2 sessionKey = new ByteBuffer2();
			byte algorithm = 0;
			// The first pass over the packets seen so far tries public-key packets only against
			// exact key matches. It tries symmetric ones with the passphrase when ERR.xv is false
			// for it, and it ends as soon as sessionKey.f() is above zero.
			for (int index = 0; sessionKey.f() <= 0 && index < packets.Count; index++)
			{
				Packet packet = (Packet) packets[index];
				if (packet.GetTag() == TagPublicKeySessionKey)
				{
					PublicKeyEncryptedSessionKeyPacket sessionPacket = (PublicKeyEncryptedSessionKeyPacket) packet;
					keyId.D();
					ERR.e(sessionPacket.IsBuffering(), BitsPerByte, keyId);
					PgpKey key = null;
					key = FindSecretKey(keyId.e(), false);
					if (key != null)
					{
						key.SetHandler(this);
						key.ProtectWithPassphrase(sessionPacket);
						sessionKey.G(sessionPacket.GetEncryptedSessionKey(), sessionPacket.GetEncryptedSessionKeyLength());
						// The algorithm byte comes from the session-key packet that produced the
						// key.
						algorithm = sessionPacket.Reset();
					}
				}
				else if (packet.GetTag() == TagSymmetricKeySessionKey)
				{
					if (ERR.xv(GetSignatureHashName()) == false)
					{
						SymmetricKeyEncryptedSessionKeyPacket symmetricPacket = (SymmetricKeyEncryptedSessionKeyPacket) packet;
						symmetricPacket.DecryptSessionKey(GetSignatureHashName(), sessionKey);
						algorithm = symmetricPacket.Reset();
					}
				}
			}
			TextBuffer message = new TextBuffer();
			message.o("Symmetric algorithm is: ");
			message.w(ERR.Rj(algorithm));
			LogInfo(message.e());
			// The second pass runs only when the first found no key. It matches the public-key
			// packets again, this time allowing wildcard key entries.
			for (int index = 0; sessionKey.f() <= 0 && index < packets.Count; index++)
			{
				Packet packet = (Packet) packets[index];
				if (packet.GetTag() != TagPublicKeySessionKey)
				{
					continue;
				}
				PublicKeyEncryptedSessionKeyPacket sessionPacket = (PublicKeyEncryptedSessionKeyPacket) packet;
				keyId.D();
				ERR.e(sessionPacket.IsBuffering(), BitsPerByte, keyId);
				PgpKey key = null;
				key = FindSecretKey(keyId.e(), true);
				if (key != null)
				{
					key.SetHandler(this);
					key.ProtectWithPassphrase(sessionPacket);
					sessionKey.G(sessionPacket.GetEncryptedSessionKey(), sessionPacket.GetEncryptedSessionKeyLength());
				}
			}
			// With no session key from either pass, decryption cannot continue.
			if (sessionKey.f() <= 0)
			{
				throw new PgpException(
					ErrorNoDecryptionKey,
					"The required decryption key was not specified.");
			}
			// The cipher must be one of those ERR.c() lists.
			if (!ERR.Pb(ERR.c(), algorithm))
			{
				TextBuffer error = new TextBuffer();
				error.o("Unsupported symmetric algorithm: ");
				error.w(ERR.Rj(algorithm));
				error.w(".");
				throw new PgpException(
					ErrorUnsupportedCipher,
					error.e());
			}
			LogVerbose("Decrypted packets:");
			if (encrypted.GetTag() == TagSymmetricData)
			{
				// Plain symmetric data is refused when integrity protection is required.
				if (requireIntegrityProtected)
				{
					throw new PgpException(
						ErrorNoIntegrityProtection,
						"Found data that is not encrypted with "
						+ "Symmetrically Encrypted Integrity Protected Data packet.");
				}
				SymmetricEncryptedDataPacket dataPacket = (SymmetricEncryptedDataPacket) encrypted;
				dataPacket.InitDecryption(sessionKey.v(), sessionKey.f(), algorithm);
				ReadPackets(dataPacket, armorOnly, decrypt, verify, context);
			}
			else if (encrypted.GetTag() == TagIntegrityProtectedData)
			{
				SymmetricEncryptedIntegrityPacket integrityPacket = (SymmetricEncryptedIntegrityPacket) encrypted;
				integrityPacket.InitDecryption(sessionKey.v(), sessionKey.f(), algorithm);
				ReadPackets(integrityPacket, armorOnly, decrypt, verify, context);
				// The integrity check runs only after the nested read has consumed and written all
				// the content, so a failure here surfaces after output was produced. Run then
				// closes the streams as failed, which is when DeleteOutputFileOnError applies.
				integrityPacket.VerifyIntegrity();
			}
			// Set only once decryption has got through, for CheckRequirements.
			messageDecrypted = true;
		}
		//----end DecryptStreaming()----------------------------------------------------------------

		//----VerifyClearSignedStream()-------------------------------------------------------------
		private void VerifyClearSignedStream(ArmoredStream armor)
		{
			TextBuffer message = new TextBuffer();
			TextBuffer hashNames = new TextBuffer();
			// The armor's hash header names the hashes to compute over the clear text.
			hashNames.o(armor.GetHashHeader());
			HeaderCollection hashes = new HeaderCollection();
			TextBuffer hashIds = new TextBuffer();
			// The header is split at commas: end moves one past each comma, and a negative k
			// result is replaced by the length so the last name runs to the end. For
			// "SHA256,SHA1", the first name covers positions 0 to 5 and end becomes 7; the second
			// covers 7 to 10, end becomes 12, and the loop stops.
			if (hashNames.a() > 0)
			{
				int end = 0;
				int start = 0;
				TextBuffer name = new TextBuffer();
				do
				{
					start = end;
					end = hashNames.k(",", start);
					end = (end < 0) ? hashNames.a() : end;
					name.h(hashNames.gs(start), end-start);
					name.v();
					// hashIds and hashes grow together, so an id's position is also its hash's
					// position for VerifyWithHash.
					hashIds.s(ERR.Ro(name.e()));
					CfbCipher hash = ERR.B(ERR.Ro(name.e()));
					hashes.Add(hash);
					end++;
				} while (end <= hashNames.a());
			}
			else
			{
				// Without a hash header, one hash is computed for each entry of ERR.a().
				for (int index = 0; index < ERR.a().Length; index++)
				{
					hashIds.s(ERR.a()[index]);
					CfbCipher hash = ERR.B(ERR.a()[index]);
					hashes.Add(hash);
				}
			}
			byte[] buffer = new byte[BufferLength];
			TextBuffer line = new TextBuffer();
			TextBuffer pending = new TextBuffer();
			int read = 0;
			do
			{
				try
				{
					// The true argument reads the clear-text part. Each chunk goes through ERR.f,
					// with pending carrying data between chunks; the result is hashed and the raw
					// chunk is written out.
					read = armor.ReadBlockInternal(buffer, BufferLength, true);
					if (read > 0)
					{
						line.D();
						ERR.f(buffer, read, false, line, pending);
						for (int index = 0; index < hashes.Count; index++)
						{
							CfbCipher hash = (CfbCipher) hashes[index];
							ERR.c(hash, line.w(), 0, line.a());
						}
						outputStream.CK(buffer, 0, read);
					}
					else
					{
						// On a read of zero or less, whatever pending still holds is passed
						// through ERR.v and hashed.
						TextBuffer rest = new TextBuffer();
						ERR.v(pending, rest);
						if (rest.a() > 0)
						{
							for (int index = 0; index < hashes.Count; index++)
							{
								CfbCipher hash = (CfbCipher) hashes[index];
								ERR.y(hash, rest.w(), rest.a());
							}
						}
					}
				}
				catch (System.IO.IOException ex)
				{
					throw new PgpException(
						ex,
						ErrorOutputFile,
						"Error writing data.");
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					throw new PgpException(ex);
				}
			} while (read >= 0);
			TextBuffer signatureData = new TextBuffer();
			do
			{
				// The false argument reads the signature part that follows the clear text; it is
				// gathered whole and then decoded into packets.
				read = armor.ReadBlockInternal(buffer, BufferLength, false);
				if (read > 0)
				{
					signatureData.e(buffer, read);
				}
			} while (read >= 0);
			HeaderCollection packets = new HeaderCollection();
			BlockFactory.DecodeAll(packets, signatureData.w(), signatureData.a());
			message.o("Packets in clear signature: count = ");
			message.B(packets.Count);
			LogVerbose(message.e());
			LogPackets(packets);
			// Each signature packet is checked against the hash for its algorithm; other packets
			// are ignored.
			for (int index = 0; index < packets.Count; index++)
			{
				Packet packet = (Packet) packets[index];
				if (packet.GetTag() == TagSignature)
				{
					SignaturePacket signature = (SignaturePacket) packet;
					VerifyWithHash(signature, hashIds, hashes);
				}
			}
		}
		//----end VerifyClearSignedStream()---------------------------------------------------------

		//----VerifySignature()---------------------------------------------------------------------
		private void VerifySignature(SignaturePacket signature, CfbCipher hash)
		{
			TextBuffer keyId = new TextBuffer();
			// The issuer id is turned into the text key id used for notifications and for the key
			// lookup.
			ERR.e(signature.GetIssuerKeyId(), BitsPerByte, keyId);
			NotifySignatureInfo(keyId.e(), ERR.Ri(signature.MarkFilled()), ERR.Rc(signature.GetPublicKeyAlgorithm()));
			// Starts as VerifyNoKey, which is the result reported when no key is found.
			int result = VerifyNoKey;
			PgpKey key = null;
			key = FindVerificationKey(keyId.e());
			if (key != null)
			{
				bool valid = false;
				valid = key.VerifySignature(signature, keyId.e(), hash);
				result = (valid ? VerifySuccess :
					VerifyFailed);
				// A valid signature whose key's public part gives true for m(keyId) is downgraded
				// to VerifyBadKey. That result never throws and never marks the message as
				// verified.
				if (valid && key.GetOrCreatePublicKey().m(keyId.e()))
				{
					result = VerifyBadKey;
				}
			}
			// Only the no-key and failed results throw, and only when a valid signature is
			// required; in that case the listener gets no result notification for this signature.
			if (requireValidSignature)
			{
				if (result == VerifyNoKey)
				{
					throw new PgpException(
						ErrorSignerKeyNotFound,
						"The required signer key could not be found.");
				}
				else if (result == VerifyFailed)
				{
					throw new PgpException(
						ErrorSignature,
						"The signature could not be verified.");
				}
			}
			// A success passed here is what sets signatureVerified.
			NotifySignatureResult(keyId.e(), result);
		}
		//----end VerifySignature()-----------------------------------------------------------------

		//----VerifyDetachedSignature()-------------------------------------------------------------
		private void VerifyDetachedSignature(byte[] data, int length)
		{
			HeaderCollection packets = new HeaderCollection();
			TextBuffer message = new TextBuffer();
			BlockFactory.DecodeAll(packets, data, length);
			message.o("Packets in detached signature: count = ");
			message.B(packets.Count);
			LogVerbose(message.e());
			LogPackets(packets);
			HeaderCollection hashes = new HeaderCollection();
			// One hash per signature packet, created in packet order.
			for (int index = 0; index < packets.Count; index++)
			{
				Packet packet = (Packet) packets[index];
				if (packet.GetTag() == TagSignature)
				{
					SignaturePacket signature = (SignaturePacket) packet;
					CfbCipher hash = ERR.B(signature.MarkFilled());
					hashes.Add(hash);
				}
			}
			try
			{
				byte[] buffer = new byte[BufferLength];
				bool hasData = false;
				int read = 0;
				// The whole input is the signed data: each chunk feeds every hash, is copied to
				// the output and advances progress. Unlike the Cq loops, this loop ends on a zero
				// return.
				while ((read = inputStream.Lt(buffer)) > 0)
				{
					if (hasData == false)
					{
						hasData = true;
					}
					for (int index = 0; index < hashes.Count; index++)
					{
						CfbCipher hash = (CfbCipher) hashes[index];
						ERR.c(hash, buffer, 0, read);
					}
					outputStream.CK(buffer, 0, read);
					AdvanceProgress(read);
				}
				// Empty input throws unless it is allowed; when allowed, the signatures are
				// checked over no data.
				if (allowEmptyInput == false && hasData == false)
				{
					throw new PgpException(ErrorInputEmpty,
						ERR.xQ(ErrorInputEmpty));
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(
					ErrorInputFile,
					"An I/O exception has occurred: " +
					PgpException.o(ex));
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new PgpException(ex);
			}
			// hashIndex walks the hashes in the order they were created, so the n-th signature
			// packet gets the n-th hash.
			int hashIndex = 0;
			for (int index = 0; index < packets.Count; index++)
			{
				Packet packet = (Packet) packets[index];
				if (packet.GetTag() == TagSignature)
				{
					SignaturePacket signature = (SignaturePacket) packet;
					CfbCipher hash = (CfbCipher) hashes[hashIndex++];
					VerifySignature(signature, hash);
				}
			}
		}
		//----end VerifyDetachedSignature()---------------------------------------------------------

		//----DecodeInMemory()----------------------------------------------------------------------
		private void DecodeInMemory()
		{
			TextBuffer data = new TextBuffer();
			bool detached = false;
			TextBuffer fileData;
			// With detached data on a verify action, the buffered data is the signature, and the
			// message input is left for VerifyDetachedSignature to stream.
			if (detachedSignatureData != null && detachedSignatureData.a() > 0 && (activity == ActivityVerify ||
				activity == ActivityDecryptVerify))
			{
				detached = true;
				LogInfo("Detached signature specified, starting to verify detached signature");
				if (ERR.xs(detachedSignatureData.e()))
				{
					fileData = new TextBuffer();
					fileData.o("Read deatched signature data from: \"");
					fileData.m(detachedSignatureData.e(), detachedSignatureData.a());
					fileData.w("\"");
					LogInfo(fileData.e());
					fileData.D();
					ERR.Q(detachedSignatureData.e(), fileData);
					detachedSignatureData.gr(fileData);
				}
				data.gr(detachedSignatureData);
				detachedSignatureData.D();
			}
			else
			{
				// Otherwise the whole input is read into memory first.
				ReadAll(inputStream, data);
				if (allowEmptyInput == false)
				{
					if (data.a() <= 0)
					{
						throw new PgpException(
							ErrorInputEmpty,
							ERR.xQ(ErrorInputEmpty));
					}
				}
			}
			// Allowed empty input ends the decode with no output.
			if (data.a() <= 0)
			{
				return;
			}
			headers.Clear();
			// The first entry, tested by ERR.T, decides whether the data is armored. Armored data
			// is replaced by its binary content, and its headers are kept.
			if (ERR.T(data.w()[0]))
			{
				ArmoredStream armor = new ArmoredStream();
				LogInfo("Message is ASCII armored, starting to decode ASCII armor");
				armor.DecodeTextBlock(data, false);
				data.v(armor.GetBinaryData(), armor.GetBinaryLength());
				for (int index = 0; index < armor.HeaderCount(); index++)
				{
					headers.Add(new ArmorHeader(armor.GetHeaderName(index), armor.GetHeaderValue(index)));
				}
				// Clear-signed text is written out and verified, and nothing else is decoded.
				if (armor.GetBlockKind() == ArmorClearSigned)
				{
					VerifyClearSignedText(armor.GetClearText(), armor.GetBinaryData(), armor.GetBinaryLength());
					return;
				}
				else if (armor.GetBlockKind() == ArmorSignature)
				{
					// An armored signature block is verified against the input when detached data
					// was given; otherwise decoding continues with a warning.
					if (detached)
					{
						VerifyDetachedSignature(armor.GetBinaryData(), armor.GetBinaryLength());
						return;
					}
					else
					{
						LogInfo("Warning: Not a signed message.");
					}
				}
				// Auto recursion is resolved only for armored input, using the same header test as
				// the streaming decoder.
				if (recursiveDecryptMode == RecursiveDecryptAuto)
				{
					recursiveDecode = false;
					int count = armor.HeaderCount();
					for (int index = 0; index < count; index++)
					{
						TextBuffer value = new TextBuffer();
						value.o(armor.GetHeaderValue(index));
						if (value.gw("PGP Command Line") >= 0)
						{
							recursiveDecode = true;
							LogVerbose("Found special Version header, "
								+ "will recursive decode the message.");
							break;
						}
					}
				}
			}
			else
			{
				// Binary detached data is verified against the input, and its packets are then
				// also passed to ProcessPackets below.
				if (detached)
				{
					VerifyDetachedSignature(data.w(), data.a());
				}
			}
			// All packets are decoded up front, and ProcessPackets then rewrites the list in
			// place.
			HeaderCollection packets = new HeaderCollection();
			BlockFactory.DecodeAll(packets, data.w(), data.a());
			LogInfo("Starting to decode packets");
			LogPackets(packets);
			ProcessPackets(packets, activity == ActivityArmorDecode,
				(activity == ActivityDecrypt ||
					activity == ActivityDecryptVerify),
				(activity == ActivityVerify ||
					activity == ActivityDecryptVerify));
			LogInfo("Finished decoding packets");
		}
		//----end DecodeInMemory()------------------------------------------------------------------

		//----ProcessPackets()----------------------------------------------------------------------
		private void ProcessPackets(HeaderCollection packets, bool armorOnly, bool decrypt, bool verify)
		{
			// A null or empty collection is a no-op. Otherwise the given list is changed in place
			// as layers are unwrapped.
			if (packets == null || packets.Count <= 0)
			{
				return;
			}
			int state = StateNone;
			int start = 0;
			TextBuffer message = new TextBuffer();
			// The loop runs one step past the last packet with a null packet, so a run still open
			// at the end gets finished. A case that changes the list steps index back so the
			// current position is revisited.
			for (int index = 0; index <= packets.Count; index++)
			{
				Packet packet = (index < packets.Count) ? (Packet) packets[index] : null;
				switch(state)
				{
				case StateNone:
				{
					if (packet == null)
					{
						return;
					}
					if (packet.GetTag() == TagPublicKeySessionKey ||
						packet.GetTag() == TagSymmetricKeySessionKey ||
						packet.GetTag() == TagSymmetricData ||
						packet.GetTag() == TagIntegrityProtectedData)
					{
						state = StateEncrypted;
						LogInfo("Found encrypted packet");
					}
					else if (packet.GetTag() == TagSignature ||
							 packet.GetTag() == TagOnePassSignature)
					{
						state = StateSigned;
						LogInfo("Found signed packet");
					}
					else if (packet.GetTag() == TagCompressedData)
					{
						state = StateCompressed;
						LogInfo("Found compressed packet");
					}
					else if (packet.GetTag() == TagLiteralData)
					{
						state = StateLiteral;
						LogInfo("Found literal packet");
					}
					else if (packet.GetTag() == TagMarker)
					{
						LogInfo("Skip marker packet");
					}
					else
					{
						throw new PgpException(
							ErrorUnsupportedMessage,
							"Unknown PGP message type");
					}
					// On entering a state, start records where the run began, and index-- makes
					// the next step hand the same packet to the new state.
					if (state != StateNone)
					{
						start = index;
						index--;
					}
					break;
				}
				case StateEncrypted:
				{
					// The encrypted run ends at the first packet outside the four encryption tags,
					// or at the end of the list.
					if (packet == null || (!(packet.GetTag() == TagPublicKeySessionKey
							|| packet.GetTag() == TagSymmetricKeySessionKey
							|| packet.GetTag() == TagSymmetricData
							|| packet.GetTag() == TagIntegrityProtectedData)))
					{
						// When neither decrypting nor decoding armor only, the encrypted packets
						// stay in the list and are passed over.
						if (armorOnly || decrypt)
						{
							HeaderCollection decrypted = new HeaderCollection();
							LogInfo("Starting to decrypt message");
							// The run from start up to index is decrypted into decrypted and
							// removed, and the result is placed with WU where the run began, so
							// the next step reads the decrypted content. With armorOnly the run is
							// removed, but DecryptPackets adds nothing.
							DecryptPackets(packets, start, index, armorOnly, decrypted);
							while (index > start)
							{
								packets.RemoveAt(start);
								index--;
							}
							for (int offset = 0; offset < decrypted.Count; offset++)
							{
								packets.WU(decrypted[offset], index + offset);
							}
							LogInfo("Finished decrypting message");
						}
						state = StateNone;
						index--;
					}
					break;
				}
				case StateSigned:
				{
					if (packet != null)
					{
						LogInfo("Starting to verify message");
						if (packet.GetTag() == TagOnePassSignature)
						{
							if (verify)
							{
								LiteralDataPacket literal = null;
								int depth = 0;
								int position;
								// Scans forward from the one-pass packet to find the signature
								// that closes it, counting nested one-pass packets up and
								// signatures down, and remembers the last literal seen. For OPS_A,
								// OPS_B, LIT, SIG_B, SIG_A at positions 0 to 4, depth goes 1, 2,
								// 2, 1, 0, so position 4 pairs with OPS_A over LIT.
								for (position = index; position < packets.Count; position++)
								{
									Packet current = (Packet) packets[position];
									if (current.GetTag() == TagOnePassSignature)
									{
										depth++;
									}
									else if (current.GetTag() == TagLiteralData)
									{
										literal = (LiteralDataPacket) current;
									}
									else if (current.GetTag() == TagSignature)
									{
										depth--;
										if (depth == 0)
										{
											break;
										}
									}
								}
								// A missing literal, or no closing signature, throws
								// ErrorSignatureStructure.
								if (literal == null || position >= packets.Count)
								{
									throw new PgpException(
										ErrorSignatureStructure,
										"Unsupported signature structure.");
								}
								VerifyLiteralData((SignaturePacket) packets[position], literal);
								// The signature is removed first because it lies after index, so
								// index still points at the one-pass packet when that is removed.
								// The next step revisits whatever moved into index; in the
								// example, that leaves OPS_B, LIT, SIG_B to be handled the same
								// way.
								packets.RemoveAt(position);
								packets.RemoveAt(index);
								state = StateNone;
								index--;
							}
						}
						else if (packet.GetTag() == TagSignature)
						{
							if (verify)
							{
								// A prefix signature is verified only when literal data follows it
								// directly; otherwise it is left in place and the state stays
								// StateSigned.
								if ((index + 1) < packets.Count)
								{
									Packet next = (Packet) packets[index + 1];
									if (next.GetTag() == TagLiteralData)
									{
										LiteralDataPacket literal = (LiteralDataPacket) next;
										VerifyLiteralData((SignaturePacket) packet, literal);
										packets.RemoveAt(index);
										state = StateNone;
										index--;
									}
								}
							}
							else
							{
								// Without verification, the signature is reported and the decode
								// continues.
								ReportError(
									ErrorSignature,
									"A signature was detected, but not verified.");
							}
						}
						LogInfo("Finished verifying message");
					}
					break;
				}
				case StateCompressed:
				{
					if (packet != null && packet.GetTag() == TagCompressedData)
					{
						HeaderCollection decompressed = new HeaderCollection();
						TextBuffer data = new TextBuffer();
						LogInfo("Starting to decompress message");
						((CompressedDataPacket) packet).DecompressTo(data);
						// The decompressed content is decoded into packets, which replace the
						// compressed packet at the same index and are then revisited.
						BlockFactory.DecodeAll(decompressed, data.w(), data.a());
						message.o("Decompressed packets: count = ");
						message.B(decompressed.Count);
						LogVerbose(message.e());
						LogPackets(decompressed);
						packets.RemoveAt(index);
						for (int offset = 0; offset < decompressed.Count; offset++)
						{
							packets.WU(decompressed[offset], index + offset);
						}
						state = StateNone;
						index--;
						LogInfo("Finished decompressing message");
					}
					break;
				}
				case StateLiteral:
				{
					if (packet != null && packet.GetTag() == TagLiteralData)
					{
						LogInfo("Starting to output message");
						LiteralDataPacket literal = (LiteralDataPacket) packet;
						bool decoded = false;
						// With recursion on, the literal's content is tried as a message of its
						// own. If decoding or processing throws, the content is written out as
						// plain data instead.
						if (recursiveDecode)
						{
							try
							{
								LogInfo("trying to recursive decode.");
								HeaderCollection nested = new HeaderCollection();
								BlockFactory.DecodeAll(nested, literal.k(), literal.y());
								LogInfo("Starting to decode packets");
								LogPackets(packets);
								ProcessPackets(nested, armorOnly, decrypt, verify);
								decoded = true;
							}
							catch (System.Exception)
							{
								LogInfo("Recursive decode finished.");
							}
						}
						// The state stays StateLiteral afterwards, so later literal packets at
						// this level are written too and other tags are ignored.
						if (!decoded)
						{
							try
							{
								outputStream.CK(literal.k(), 0, literal.y());
							}
							catch (System.IO.IOException ex)
							{
								throw new PgpException(
									ex,
									ErrorOutputFile,
									"Error writing data.");
							}
							// The file name of the last literal written is kept for the Filename
							// option.
							fileName.o(literal.v());
							LogInfo("Finished outputing message");
						}
					}
					break;
				}
				}
			}
		}
		//----end ProcessPackets()------------------------------------------------------------------

		//----VerifyWithHash()----------------------------------------------------------------------
		private void VerifyWithHash(SignaturePacket signature, TextBuffer hashIds, HeaderCollection hashes)
		{
			// Walks hashIds one step past its end, and reaching that step without a match throws.
			// The first id equal to the signature's MarkFilled value, masked to a byte, picks the
			// hash at the same position: if the second id matches, hashes[1] is used.
			for (int index = 0; index <= hashIds.a(); index++)
			{
				if (index >= hashIds.a())
				{
					throw new PgpException(
						ErrorSignature,
						"Cannot find hash value.");
				}
				if (signature.MarkFilled() == (hashIds.gu(index) & ByteMask))
				{
					CfbCipher hash = (CfbCipher) hashes[index];
					// VerifySignature is given ERR.P(hash), not the entry held in hashes.
					CfbCipher copy = ERR.P(hash);
					VerifySignature(signature, copy);
					break;
				}
			}
		}
		//----end VerifyWithHash()------------------------------------------------------------------

		//----VerifyLiteralData()-------------------------------------------------------------------
		private void VerifyLiteralData(SignaturePacket signature, LiteralDataPacket literal)
		{
			// A new hash for the signature's algorithm is fed the literal's whole content, so each
			// call is independent of other signatures.
			CfbCipher hash = ERR.B(signature.MarkFilled());
			try
			{
				ERR.y(hash, literal.k(), literal.y());
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new PgpException(ex);
			}
			VerifySignature(signature, hash);
		}
		//----end VerifyLiteralData()---------------------------------------------------------------

		//----VerifyClearSignedText()---------------------------------------------------------------
		private void VerifyClearSignedText(string text, byte[] data, int length)
		{
			TextBuffer clearText = new TextBuffer();
			TextBuffer message = new TextBuffer();
			// The text passed through ERR.PP is written out before any signature is checked, so it
			// stays in the output even when verification fails.
			ERR.PP(clearText, text);
			try
			{
				outputStream.CK(clearText.w(), 0, clearText.a());
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(
					ex,
					ErrorOutputFile,
					"Error writing data.");
			}
			HeaderCollection packets = new HeaderCollection();
			BlockFactory.DecodeAll(packets, data, length);
			message.o("Packets in clear signature: count = ");
			message.B(packets.Count);
			LogVerbose(message.e());
			LogPackets(packets);
			// The signed form is rebuilt as a literal packet from ERR.v's output for the text, and
			// every signature packet is verified over it.
			TextBuffer canonical = new TextBuffer();
			LiteralDataPacket literal = new LiteralDataPacket();
			ERR.v(clearText, canonical);
			literal.y(canonical.w(), canonical.a());
			literal.m(116);
			for (int index = 0; index < packets.Count; index++)
			{
				Packet packet = (Packet) packets[index];
				if (packet.GetTag() == TagSignature)
				{
					SignaturePacket signature = (SignaturePacket) packet;
					VerifyLiteralData(signature, literal);
				}
			}
		}
		//----end VerifyClearSignedText()-----------------------------------------------------------

		//----DecryptPackets()----------------------------------------------------------------------
		private void DecryptPackets(HeaderCollection packets, int start, int end, bool armorOnly, HeaderCollection output)
		{
			TextBuffer keyId = new TextBuffer();
			// Every public-key packet in the run is announced first, even when the decode is
			// armor-only.
			for (int index = start; index < end; index++)
			{
				Packet packet = (Packet) packets[index];
				if (packet.GetTag() == TagPublicKeySessionKey)
				{
					PublicKeyEncryptedSessionKeyPacket sessionPacket = (PublicKeyEncryptedSessionKeyPacket) packet;
					keyId.D();
					ERR.e(sessionPacket.IsBuffering(), BitsPerByte, keyId);
					NotifyRecipientInfo(keyId.e(), ERR.Rc(sessionPacket.IsNewFormat()));
				}
			}
			// Armor-only decoding stops after the announcements, so output stays empty.
			if (!armorOnly)
			{
				ByteBuffer2 sessionKey = new ByteBuffer2();
				byte algorithm = NoAlgorithm;
				// The key search mirrors DecryptStreaming: exact key matches and the passphrase
				// first, then wildcard key entries, and each pass stops once sessionKey.f() is
				// above zero.
				for (int index = start; sessionKey.f() <= 0 && index < end; index++)
				{
					Packet packet = (Packet) packets[index];
					if (packet.GetTag() == TagPublicKeySessionKey)
					{
						PublicKeyEncryptedSessionKeyPacket sessionPacket = (PublicKeyEncryptedSessionKeyPacket) packet;
						keyId.D();
						ERR.e(sessionPacket.IsBuffering(), BitsPerByte, keyId);
						PgpKey key = null;
						key = FindSecretKey(keyId.e(), false);
						if (key != null)
						{
							key.SetHandler(this);
							key.ProtectWithPassphrase(sessionPacket);
							sessionKey.G(sessionPacket.GetEncryptedSessionKey(),
									 sessionPacket.GetEncryptedSessionKeyLength());
							algorithm = sessionPacket.Reset();
						}
					}
					else if (packet.GetTag() == TagSymmetricKeySessionKey)
					{
						if (ERR.xv(GetSignatureHashName()) == false)
						{
							SymmetricKeyEncryptedSessionKeyPacket symmetricPacket = (SymmetricKeyEncryptedSessionKeyPacket) packet;
							symmetricPacket.DecryptSessionKey(GetSignatureHashName(),
								 sessionKey);
							algorithm = symmetricPacket.Reset();
						}
					}
				}
				TextBuffer message = new TextBuffer();
				message.o("Symmetric algorithm is: ");
				message.w(ERR.Rj(algorithm));
				LogInfo(message.e());
				for (int index = start; sessionKey.f() <= 0 && index < end; index++)
				{
					Packet packet = (Packet) packets[index];
					if (packet.GetTag() == TagPublicKeySessionKey)
					{
						PublicKeyEncryptedSessionKeyPacket sessionPacket = (PublicKeyEncryptedSessionKeyPacket) packet;
						keyId.D();
						ERR.e(sessionPacket.IsBuffering(), BitsPerByte, keyId);
						PgpKey key = null;
						key = FindSecretKey(keyId.e(), true);
						if (key != null)
						{
							key.SetHandler(this);
							key.ProtectWithPassphrase(sessionPacket);
							sessionKey.G(sessionPacket.GetEncryptedSessionKey(),
									 sessionPacket.GetEncryptedSessionKeyLength());
						}
					}
				}
				if (sessionKey.f() <= 0)
				{
					throw new PgpException(
						ErrorNoDecryptionKey,
						"The required decryption key was not specified.");
				}
				if (!ERR.Pb(ERR.c(), algorithm))
				{
					TextBuffer error = new TextBuffer();
					error.o("Unsupported symmetric algorithm: ");
					error.w(ERR.Rj(algorithm));
					error.w(".");
					throw new PgpException(
						ErrorUnsupportedCipher,
						error.e());
				}
				LogVerbose("Decrypted packets:");
				TextBuffer plain = new TextBuffer();
				// Each data packet in the run is decrypted with the one session key and its plain
				// content is decoded into output, so several data packets yield their packets in
				// order.
				for (int index = start; index < end; index++)
				{
					Packet packet = (Packet) packets[index];
					plain.D();
					if (packet.GetTag() == TagSymmetricData)
					{
						if (requireIntegrityProtected)
						{
							throw new PgpException(
								ErrorNoIntegrityProtection,
								"Found data that is not encrypted with "
								+ "Symmetrically Encrypted Integrity Protected Data packet.");
						}
						SymmetricEncryptedDataPacket dataPacket = (SymmetricEncryptedDataPacket) packet;
						dataPacket.DecryptPacket(
							sessionKey.v(),
							sessionKey.f(), algorithm,
							plain);
					}
					else if (packet.GetTag() == TagIntegrityProtectedData)
					{
						SymmetricEncryptedIntegrityPacket integrityPacket = (SymmetricEncryptedIntegrityPacket) packet;
						integrityPacket.DecryptPacket(
							sessionKey.v(),
							sessionKey.f(), algorithm,
							plain);
						// In memory, integrity is checked right after decryption and before the
						// content is decoded.
						integrityPacket.VerifyIntegrity();
					}
					if (plain.a() > 0)
					{
						BlockFactory.DecodeAll(output, plain.w(), plain.a());
					}
				}
				messageDecrypted = true;
				LogPackets(output);
			}
		}
		//----end DecryptPackets()------------------------------------------------------------------

		//----EncodeStreaming()---------------------------------------------------------------------
		private void EncodeStreaming()
		{
			bool sign = activity == ActivitySign ||
				activity == ActivitySignEncrypt;
			// Clear signing bypasses the layered writers entirely.
			if (sign && clearSignature)
			{
				LogInfo("Clear signature selected, "
					+ "encryption and compression will be ignored");
				ClearSignStreaming();
				return;
			}
			// Detached signing always uses the in-memory encoder, even in streaming mode.
			if (sign && detachedSignature)
			{
				EncodeInMemory();
				return;
			}
			// The writers form a chain around outputStream: armor, then encryption, then
			// compression. writer always points at the innermost layer, which is where packets are
			// written.
			ArmoredStream armor = new ArmoredStream();
			CopyHeaders(armor);
			armor.SetWrapHeaders(splitHeaders);
			armor.SetBlockKind(GetAsciiArmor() ? ArmorMessage : ArmorNone);
			armor.InitializeWriter(outputStream);
			// Compression follows the selected method, while encryption is decided by the
			// configured cipher name, as in SelectAlgorithms.
			bool compress = ERR.RN(GetSelectedCompressionMethod()) != NoAlgorithm;
			bool encrypt = activity == ActivityEncrypt ||
				activity == ActivitySignEncrypt;
			if (encrypt && ERR.RP(GetEncryptionAlgorithmName()) == NoAlgorithm)
			{
				encrypt = false;
			}
			IArmorWriter writer = armor;
			TextBuffer message = new TextBuffer();
			SymmetricEncryptedDataPacket dataPacket = new SymmetricEncryptedDataPacket();
			SymmetricEncryptedIntegrityPacket integrityPacket = new SymmetricEncryptedIntegrityPacket();
			CompressedDataPacket compressedPacket = new CompressedDataPacket();
			if (encrypt)
			{
				message.o("Starting to encrypt, encryption algorithm is ");
				message.w(GetSelectedEncryptionAlgorithm());
				LogInfo(message.e());
				if (useIntegrityProtection)
				{
					integrityPacket.SetWriter(writer);
					// Session-key packets go to the outer writer before the encrypted packet
					// becomes the layer that receives everything else.
					WriteSessionKeys(writer, integrityPacket);
					writer = integrityPacket;
				}
				else
				{
					dataPacket.SetWriter(writer);
					WriteSessionKeys(writer, dataPacket);
					writer = dataPacket;
				}
			}
			if (compress)
			{
				message.o("Starting to compress, compression algorithm is ");
				message.w(GetSelectedCompressionMethod());
				LogInfo(message.e());
				compressedPacket.SetWriter(writer);
				// The compression level and algorithm are set before any data reaches the
				// compressed packet.
				compressedPacket.EnsureAvailable(compressionLevel);
				compressedPacket.SetAlgorithm(ERR.RN(GetSelectedCompressionMethod()));
				LogPacket(compressedPacket);
				writer = compressedPacket;
			}
			HeaderCollection keys = signingKeys;
			CfbCipher hash = null;
			if (sign)
			{
				message.o("Starting one pass signature, signing algorithm is ");
				message.w(GetSelectedSignatureHash());
				LogInfo(message.e());
				byte algorithm = ERR.Ro(GetSelectedSignatureHash());
				// The hash must be one of those ERR.a() lists.
				if (!ERR.Pb(ERR.a(), algorithm))
				{
					TextBuffer error = new TextBuffer();
					error.o("Unsupported signing algorithm: ");
					error.w(GetSelectedSignatureHash());
					error.w(".");
					throw new PgpException(
						ErrorUnsupportedHash,
						error.e());
				}
				TextBuffer encoded = new TextBuffer();
				HeaderCollection signaturePackets = new HeaderCollection();
				hash = ERR.B(algorithm);
				// One-pass packets, one per secret signing key, are written ahead of the literal
				// data.
				CreateSignaturePackets(hash, keys, signaturePackets, true, false);
				LogPackets(signaturePackets);
				BlockFactory.EncodeAll(signaturePackets, encoded);
				writer.xb(encoded.w(), encoded.a());
			}
			LogInfo("Starting to write PGPLiteralDataPacket");
			LiteralDataPacket literal = new LiteralDataPacket();
			// The literal's name is the Filename option, or else the one ERR.Pt derives from the
			// input file and also stores in fileName; with neither set, no name is given.
			if (fileName.a() > 0)
			{
				literal.e(fileName.e());
			}
			else if (inputFile.a() > 0)
			{
				ERR.Pt(inputFile.e(), fileName);
				literal.e(fileName.e());
			}
			literal.SetWriter(writer);
			LogPacket(literal);
			int read = 0;
			byte[] buffer = new byte[BufferLength];
			bool hasData = false;
			do
			{
				try
				{
					// The loop ends only on a negative count. Each positive chunk is written into
					// the literal packet and, when signing, fed to the hash as raw bytes.
					read = inputStream.Cq(buffer, 0, BufferLength);
				}
				catch (System.IO.IOException ex)
				{
					throw new PgpException(
						ErrorInputFile,
						"An I/O exception has occurred: " +
						PgpException.o(ex));
				}
				if (read > 0)
				{
					if (hasData == false)
					{
						hasData = true;
					}
					literal.Write(buffer, read);
					if (sign)
					{
						try
						{
							ERR.y(hash, buffer, read);
						}
						catch (System.Security.Cryptography.CryptographicException ex)
						{
							throw new PgpException(ex);
						}
					}
				}
				// AdvanceProgress ignores counts of zero or less, so the final read does not
				// change the progress figures.
				AdvanceProgress(read);
			} while (read >= 0);
			// This check comes after the session-key and one-pass packets were already passed to
			// writer.xb.
			if (allowEmptyInput == false && hasData == false)
			{
				throw new PgpException(ErrorInputEmpty,
					ERR.xQ(ErrorInputEmpty));
			}
			literal.Close(false);
			LogInfo("Finished writing PGPLiteralDataPacket");
			if (sign)
			{
				message.o("Starting signing, signing algorithm is ");
				message.w(GetSelectedSignatureHash());
				LogInfo(message.e());
				TextBuffer encoded = new TextBuffer();
				HeaderCollection signaturePackets = new HeaderCollection();
				// The closing signature packets are built from the hash of all the data, one per
				// secret key in key order.
				CreateSignaturePackets(hash, keys, signaturePackets, false, true);
				LogPackets(signaturePackets);
				BlockFactory.EncodeAll(signaturePackets, encoded);
				writer.xb(encoded.w(), encoded.a());
				LogInfo("Finished signing");
			}
			// Called only on the innermost writer once all packets are written; the compressed,
			// encrypted and armor layers are not finished separately here.
			writer.qFL(true);
			if (compress)
			{
				LogInfo("Finished compressing data");
			}
			if (encrypt)
			{
				LogInfo("Finished encrypting data");
			}
		}
		//----end EncodeStreaming()-----------------------------------------------------------------

		//----WriteSessionKeys()--------------------------------------------------------------------
		private void WriteSessionKeys(IArmorWriter writer, PacketStreamBase encryptedPacket)
		{
			// Uses the selected cipher, so a recipient-chosen cipher applies. NoAlgorithm skips
			// both the session-key packets and the encryption setup.
			byte algorithm = ERR.RP(GetSelectedEncryptionAlgorithm());
			if (algorithm != NoAlgorithm)
			{
				if (!ERR.Pb(ERR.c(), algorithm))
				{
					TextBuffer error = new TextBuffer();
					error.o("Unsupported symmetric algorithm: ");
					error.w(GetSelectedEncryptionAlgorithm());
					error.w(".");
					throw new PgpException(
						ErrorUnsupportedCipher,
						error.e());
				}
				ByteBuffer2 sessionKey = new ByteBuffer2();
				HeaderCollection sessionPackets = new HeaderCollection();
				// CreateSessionKeyPackets fills one new session key, which all recipients share.
				CreateSessionKeyPackets(sessionPackets, sessionKey);
				LogPackets(sessionPackets);
				TextBuffer encoded = new TextBuffer();
				BlockFactory.EncodeAll(sessionPackets, encoded);
				writer.xb(encoded.w(), encoded.a());
				// The cast follows useIntegrityProtection, the same flag EncodeStreaming used to
				// choose the packet, so the two always agree.
				if (useIntegrityProtection)
				{
					SymmetricEncryptedIntegrityPacket integrityPacket = (SymmetricEncryptedIntegrityPacket) encryptedPacket;
					integrityPacket.InitEncryption(sessionKey.v(), sessionKey.f(), algorithm);
				}
				else
				{
					SymmetricEncryptedDataPacket dataPacket = (SymmetricEncryptedDataPacket) encryptedPacket;
					dataPacket.InitEncryption(sessionKey.v(), sessionKey.f(), algorithm);
				}
			}
		}
		//----end WriteSessionKeys()----------------------------------------------------------------

		//----ClearSignStreaming()------------------------------------------------------------------
		private void ClearSignStreaming()
		{
			byte algorithm = ERR.Ro(GetSelectedSignatureHash());
			if (!ERR.Pb(ERR.a(), algorithm))
			{
				TextBuffer error = new TextBuffer();
				error.o("Unsupported signing algorithm: ");
				error.w(GetSelectedSignatureHash());
				error.w(".");
				throw new PgpException(
					ErrorUnsupportedHash,
					error.e());
			}
			// The armor is set up as clear-signed, with the selected hash named in its header,
			// which is where the decoder looks for it.
			ArmoredStream armor = new ArmoredStream();
			CopyHeaders(armor);
			armor.SetBlockKind(ArmorClearSigned);
			armor.SetHashHeader(GetSelectedSignatureHash());
			CfbCipher hash = ERR.B(algorithm);
			armor.InitializeWriter(outputStream);
			LogInfo("Starting to write message");
			int read = 0;
			byte[] buffer = new byte[BufferLength];
			bool hasData = false;
			TextBuffer line = new TextBuffer();
			TextBuffer canonical = new TextBuffer();
			TextBuffer pending = new TextBuffer();
			do
			{
				try
				{
					read = inputStream.Cq(buffer, 0, BufferLength);
				}
				catch (System.IO.IOException ex)
				{
					throw new PgpException(
						ErrorInputFile,
						"An I/O exception has occurred: " +
						PgpException.o(ex));
				}
				if (read > 0)
				{
					if (hasData == false)
					{
						hasData = true;
					}
					// Raw chunks go to the armor as clear text. The hash receives ERR.v's
					// conversion of each chunk after ERR.f, with pending carrying data over to the
					// next chunk.
					armor.WriteBlockInternal(buffer, read, true);
					try
					{
						line.D();
						canonical.D();
						ERR.v(buffer, read, canonical);
						ERR.f(canonical.w(), canonical.a(), false, line, pending);
						ERR.y(hash, line.w(), line.a());
					}
					catch (System.Security.Cryptography.CryptographicException ex)
					{
						throw new PgpException(ex);
					}
				}
				else
				{
					// On a read of zero or less, pending is converted and hashed so that the tail
					// of the last chunk is counted.
					TextBuffer rest = new TextBuffer();
					canonical.D();
					ERR.v(pending.w(), pending.a(), canonical);
					ERR.v(canonical, rest);
					if (rest.a() > 0)
					{
						try
						{
							ERR.y(hash, rest.w(), rest.a());
						}
						catch (System.Security.Cryptography.CryptographicException ex)
						{
							throw new PgpException(ex);
						}
					}
				}
				AdvanceProgress(read);
			} while (read >= 0);
			if (allowEmptyInput == false && hasData == false)
			{
				throw new PgpException(ErrorInputEmpty,
					ERR.xQ(ErrorInputEmpty));
			}
			LogInfo("Finished writing message");
			TextBuffer message = new TextBuffer();
			message.o("Starting signing, signing algorithm is ");
			message.w(GetSelectedSignatureHash());
			LogInfo(message.e());
			HeaderCollection keys = signingKeys;
			HeaderCollection signaturePackets = new HeaderCollection();
			// Signatures are made once all the text has been hashed, and are written as the block
			// that follows the clear text.
			CreateSignaturePackets(hash, keys, signaturePackets, false, true);
			LogInfo("Finished signing");
			TextBuffer encoded = new TextBuffer();
			BlockFactory.EncodeAll(signaturePackets, encoded);
			armor.WriteBlock(encoded.w(), encoded.a());
			armor.FinishWrite(true);
		}
		//----end ClearSignStreaming()--------------------------------------------------------------

		//----CreateSignaturePackets()--------------------------------------------------------------
		private void CreateSignaturePackets(CfbCipher hash, HeaderCollection keys, HeaderCollection output, bool onePass, bool signature)
		{
			// Exactly one mode must be requested: asking for neither returns with nothing added,
			// and asking for both throws ErrorUnexpected.
			if (onePass == false && signature == false)
			{
				return;
			}
			if (onePass && signature)
			{
				throw new PgpException(
					ErrorUnexpected,
					"Unexpected error condition.");
			}
			byte algorithm = ERR.Ro(GetSelectedSignatureHash());
			int signers = 0;
			// Keys without a secret part are skipped; if no usable key remains, ErrorNoSigningKey
			// is thrown after the loop.
			for (int index = 0; index < keys.Count; index++)
			{
				PgpKey key = (PgpKey) keys[index];
				if (!key.HasSecretKey())
				{
					continue;
				}
				++signers;
				if (onePass)
				{
					// Before each new one-pass packet is added, every one already in output gets
					// c(true), so all but the last one-pass packet carry that mark.
					for (int position = 0; position < output.Count; position++)
					{
						Packet packet = (Packet) output[position];
						if (packet.GetTag() == TagOnePassSignature)
						{
							OnePassSignaturePacket previous = (OnePassSignaturePacket) packet;
							previous.c(true);
						}
					}
					OnePassSignaturePacket onePassPacket = new OnePassSignaturePacket();
					key.Sign(algorithm, onePassPacket, keySelectionMethod);
					output.Add(onePassPacket);
				}
				if (signature)
				{
					SignaturePacket signaturePacket = new SignaturePacket();
					// Each key signs ERR.P(hash) rather than hash itself, and the same hash is
					// used for every key.
					CfbCipher copy = ERR.P(hash);
					key.SetHandler(this);
					key.Decrypt(copy, algorithm, signaturePacket, keySelectionMethod, forceV3Signature);
					output.Add(signaturePacket);
				}
			}
			if (signers <= 0)
			{
				throw new PgpException(
					ErrorNoSigningKey,
					"A signing key was not specified.");
			}
		}
		//----end CreateSignaturePackets()----------------------------------------------------------

		//----EncodeInMemory()----------------------------------------------------------------------
		private void EncodeInMemory()
		{
			bool sign = activity == ActivitySign ||
				activity == ActivitySignEncrypt;
			if (sign && clearSignature)
			{
				LogInfo("Clear signature selected, "
				+ "encryption and compression will be ignored");
				ClearSignInMemory();
				return;
			}
			HeaderCollection packets = new HeaderCollection();
			// This branch checks only detachedSignature. The output then holds just the signature
			// packets and is armored as ArmorSignature.
			if (detachedSignature)
			{
				LogInfo("Detached signature selected, "
					+ "encryption and compression will be ignored");
				CreateDetachedSignatures(packets);
			}
			else
			{
				bool compress = ERR.RN(GetSelectedCompressionMethod()) != NoAlgorithm;
				bool encrypt = activity == ActivityEncrypt ||
					activity == ActivitySignEncrypt;
				if (encrypt && ERR.RP(GetEncryptionAlgorithmName()) == NoAlgorithm)
				{
					encrypt = false;
				}
				LiteralDataPacket literal = new LiteralDataPacket();
				TextBuffer data = new TextBuffer();
				LogInfo("Starting to build PGPLiteralDataPacket");
				// The whole input is read before any packet is built.
				ReadAll(inputStream, data);
				if (allowEmptyInput == false)
				{
					if (data.a() <= 0)
					{
						throw new PgpException(
							ErrorInputEmpty,
							ERR.xQ(ErrorInputEmpty));
					}
				}
				if (fileName.a() > 0)
				{
					literal.e(fileName.e());
				}
				else if (inputFile.a() > 0)
				{
					ERR.Pt(inputFile.e(), fileName);
					literal.e(fileName.e());
				}
				literal.y(data.w(), data.a());
				LogPacket(literal);
				LogInfo("Finished building PGPLiteralDataPacket");
				TextBuffer message = new TextBuffer();
				// Layers are added from the inside out: the literal, then the signatures around
				// it, then compression of everything so far, then encryption of that.
				if (sign)
				{
					message.o("Starting signing, signing algorithm is ");
					message.w(GetSelectedSignatureHash());
					LogInfo(message.e());
					packets.Clear();
					SignLiteralData(literal, packets);
					LogPackets(packets);
					LogInfo("Finished signing");
				}
				else
				{
					packets.Add(literal);
				}
				if (compress)
				{
					message.o("Starting to compress, compression algorithm is ");
					message.w(GetSelectedCompressionMethod());
					LogInfo(message.e());
					CompressedDataPacket compressedPacket = new CompressedDataPacket();
					TextBuffer encoded = new TextBuffer();
					compressedPacket.EnsureAvailable(compressionLevel);
					compressedPacket.SetAlgorithm(ERR.RN(GetSelectedCompressionMethod()));
					// The packets so far are encoded to bytes and compressed into one packet that
					// replaces them.
					BlockFactory.EncodeAll(packets, encoded);
					compressedPacket.CompressData(encoded.w(), encoded.a());
					packets.Clear();
					packets.Add(compressedPacket);
					LogPackets(packets);
					LogInfo("Finished compressing data");
				}
				if (encrypt)
				{
					message.o("Starting to encrypt, encryption algorithm is ");
					message.w(GetSelectedEncryptionAlgorithm());
					LogInfo(message.e());
					EncryptPackets(packets);
					LogPackets(packets);
					LogInfo("Finished encrypting data");
				}
			}
			LogInfo("Starting to write output");
			LogPackets(packets);
			TextBuffer output = new TextBuffer();
			// The encoded packets are written to the output in a single call, armored first when
			// AsciiArmor is on.
			BlockFactory.EncodeAll(packets, output);
			packets.Clear();
			if (GetAsciiArmor())
			{
				ArmoredStream armor = new ArmoredStream();
				CopyHeaders(armor);
				armor.SetWrapHeaders(splitHeaders);
				armor.SetBlockKind(detachedSignature ? ArmorSignature
					: ArmorMessage);
				armor.SetBinaryData(output.w(), output.a());
				output.D();
				armor.WriteArmoredBlock(output);
			}
			try
			{
				outputStream.CK(output.w(), 0, output.a());
			}
			catch (System.IO.IOException ex)
			{
				TextBuffer error = new TextBuffer();
				error.o("An I/O exception has occurred: ");
				error.w(PgpException.o(ex));
				throw new PgpException(
					ErrorOutputFile,
					error.e());
			}
			LogInfo("Finished writing output");
		}
		//----end EncodeInMemory()------------------------------------------------------------------

		//----CopyHeaders()-------------------------------------------------------------------------
		private void CopyHeaders(ArmoredStream armor)
		{
			// Stored headers, such as those from the last decode, are added only when the armor
			// has no header of that name yet. For each one, count is the current HeaderCount,
			// RemoveHeader(count + 1) is called, and the name and value are set at slot count.
			for (int index = 0; index < headers.Count; index++)
			{
				string name = null;
				string value = null;
				ArmorHeader header = (ArmorHeader) headers[index];
				name = header.m();
				value = header.e();
				if (armor.FindHeaderIndex(name) < 0)
				{
					int count = armor.HeaderCount();
					armor.RemoveHeader(count + 1);
					armor.SetHeaderName(count, name);
					armor.SetHeaderValue(count, value);
				}
			}
		}
		//----end CopyHeaders()---------------------------------------------------------------------

		//----CreateDetachedSignatures()------------------------------------------------------------
		private void CreateDetachedSignatures(HeaderCollection output)
		{
			byte algorithm = ERR.Ro(GetSelectedSignatureHash());
			if (!ERR.Pb(ERR.a(), algorithm))
			{
				TextBuffer error = new TextBuffer();
				error.o("Unsupported signing algorithm: ");
				error.w(GetSelectedSignatureHash());
				error.w(".");
				throw new PgpException(
					ErrorUnsupportedHash,
					error.e());
			}
			HeaderCollection keys = signingKeys;
			int signers = 0;
			// hashes and slots run parallel to keys, holding null and HashSlotUnused for keys
			// without a secret part, so index n refers to the same key in all three.
			HeaderCollection hashes = new HeaderCollection();
			TextBuffer slots = new TextBuffer();
			for (int index = 0; index < keys.Count; index++)
			{
				PgpKey key = (PgpKey) keys[index];
				if (key.HasSecretKey())
				{
					CfbCipher hash = ERR.B(algorithm);
					slots.s(HashSlotUsed);
					hashes.Add(hash);
					signers++;
				}
				else
				{
					hashes.Add(null);
					slots.s(HashSlotUnused);
				}
			}
			if (signers <= 0)
			{
				throw new PgpException(
					ErrorNoSigningKey,
					"A signing key was not specified.");
			}
			try
			{
				byte[] buffer = new byte[BufferLength];
				bool hasData = false;
				int read = 0;
				// The input is hashed but not copied to the output, because only the signatures
				// are emitted; a zero return ends the loop.
				while ((read = inputStream.Lt(buffer)) > 0)
				{
					if (hasData == false)
					{
						hasData = true;
					}
					for (int index = 0; index < hashes.Count; index++)
					{
						if (slots.gu(index) == HashSlotUnused
							|| hashes[index] == null)
						{
							continue;
						}
						CfbCipher hash = (CfbCipher) hashes[index];
						ERR.c(hash, buffer, 0, read);
					}
					AdvanceProgress(read);
				}
				if (allowEmptyInput == false && hasData == false)
				{
					throw new PgpException(ErrorInputEmpty,
						ERR.xQ(ErrorInputEmpty));
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(
					ErrorInputFile,
					"An I/O exception has occurred: " +
					PgpException.o(ex));
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new PgpException(ex);
			}
			// Each secret key signs its own hash, so the hashes are passed without ERR.P.
			for (int index = 0; index < keys.Count; index++)
			{
				PgpKey key = (PgpKey) keys[index];
				if (key.HasSecretKey())
				{
					SignaturePacket signaturePacket = new SignaturePacket();
					key.SetHandler(this);
					key.Decrypt((CfbCipher) hashes[index], algorithm,
						signaturePacket,
						keySelectionMethod,
						forceV3Signature);
					output.Add(signaturePacket);
				}
			}
		}
		//----end CreateDetachedSignatures()--------------------------------------------------------

		//----ClearSignInMemory()-------------------------------------------------------------------
		private void ClearSignInMemory()
		{
			TextBuffer data = new TextBuffer();
			TextBuffer canonical = new TextBuffer();
			TextBuffer buffer = new TextBuffer();
			LiteralDataPacket literal = new LiteralDataPacket();
			ReadAll(inputStream, data);
			// The input is converted twice with ERR.v, and the empty check is made on the result
			// rather than on the raw bytes.
			ERR.v(data.w(), data.a(), buffer);
			ERR.v(buffer, canonical);
			if (allowEmptyInput == false && canonical.a() <= 0)
			{
				throw new PgpException(ErrorInputEmpty,
					ERR.xQ(ErrorInputEmpty));
			}
			literal.y(canonical.w(), canonical.a());
			literal.m(116);
			HeaderCollection signatures = new HeaderCollection();
			HeaderCollection packets = new HeaderCollection();
			// SignLiteralData builds one-pass, literal and signature packets; only the signature
			// packets are kept for the armor block.
			SignLiteralData(literal, packets);
			int index = 0;
			for (index = 0; index < packets.Count; index++)
			{
				Packet packet = (Packet) packets[index];
				if (packet.GetTag() != TagSignature)
				{
					continue;
				}
				signatures.Add(packet);
			}
			ArmoredStream armor = new ArmoredStream();
			TextBuffer clearText = new TextBuffer();
			TextBuffer output = new TextBuffer();
			CopyHeaders(armor);
			armor.SetBlockKind(ArmorClearSigned);
			// The armor's clear text comes from the raw input through ERR.f, not from the
			// converted form that was signed.
			ERR.f(clearText, data.w(), 0, data.a());
			armor.SetClearText(clearText.e());
			armor.SetHashHeader(GetSelectedSignatureHash());
			buffer.D();
			BlockFactory.EncodeAll(signatures, buffer);
			armor.SetBinaryData(buffer.w(), buffer.a());
			armor.WriteArmoredBlock(output);
			try
			{
				outputStream.CK(output.w(), 0, output.a());
			}
			catch (System.IO.IOException ex)
			{
				TextBuffer error = new TextBuffer();
				error.o("An I/O exception has occurred: ");
				error.w(PgpException.o(ex));
				throw new PgpException(
					ex,
					ErrorOutputFile,
					error.e());
			}
		}
		//----end ClearSignInMemory()---------------------------------------------------------------

		//----SignLiteralData()---------------------------------------------------------------------
		private void SignLiteralData(LiteralDataPacket literal, HeaderCollection output)
		{
			byte algorithm = ERR.Ro(GetSelectedSignatureHash());
			if (!ERR.Pb(ERR.a(), algorithm))
			{
				TextBuffer error = new TextBuffer();
				error.o("Unsupported signing algorithm: ");
				error.w(GetSelectedSignatureHash());
				error.w(".");
				throw new PgpException(
					ErrorUnsupportedHash,
					error.e());
			}
			HeaderCollection keys = signingKeys;
			int signers = 0;
			// The literal goes in first, and each signing key then wraps it. For keys A then B:
			// after A the list is OPS_A, LIT, SIG_A. For B, OPS_A gets c(true), SIG_B goes after
			// LIT and OPS_B before it, giving OPS_A, OPS_B, LIT, SIG_B, SIG_A, the nesting
			// ProcessPackets unwinds.
			output.Add(literal);
			for (int index = 0; index < keys.Count; index++)
			{
				PgpKey key = (PgpKey) keys[index];
				if (key.HasSecretKey())
				{
					OnePassSignaturePacket onePassPacket = new OnePassSignaturePacket();
					key.Sign(algorithm, onePassPacket, keySelectionMethod);
					CfbCipher hash = ERR.B(algorithm);
					try
					{
						// Each key hashes the whole literal content with a hash of its own.
						ERR.y(hash, literal.k(), literal.y());
					}
					catch (System.Security.Cryptography.CryptographicException ex)
					{
						throw new PgpException(ex);
					}
					SignaturePacket signaturePacket = new SignaturePacket();
					key.SetHandler(this);
					key.Decrypt(hash, algorithm,
						signaturePacket,
						keySelectionMethod,
						forceV3Signature);
					signers++;
					for (int position = 0; position < output.Count; position++)
					{
						Packet packet = (Packet) output[position];
						if (packet.GetTag() == TagOnePassSignature)
						{
							OnePassSignaturePacket previous = (OnePassSignaturePacket) packet;
							previous.c(true);
						}
						else if (packet.GetTag() == TagLiteralData)
						{
							output.WU(signaturePacket, position+1);
							output.WU(onePassPacket, position);
							break;
						}
					}
				}
			}
			if (signers <= 0)
			{
				throw new PgpException(
					ErrorNoSigningKey,
					"A signing key was not specified.");
			}
		}
		//----end SignLiteralData()-----------------------------------------------------------------

		//----EncryptPackets()----------------------------------------------------------------------
		private void EncryptPackets(HeaderCollection packets)
		{
			byte algorithm = ERR.RP(GetSelectedEncryptionAlgorithm());
			// With NoAlgorithm, the packets are left unencrypted.
			if (algorithm != NoAlgorithm)
			{
				if (!ERR.Pb(ERR.c(), algorithm))
				{
					TextBuffer error = new TextBuffer();
					error.o("Unsupported symmetric algorithm: ");
					error.w(GetSelectedEncryptionAlgorithm());
					error.w(".");
					throw new PgpException(
						ErrorUnsupportedCipher,
						error.e());
				}
				TextBuffer encoded = new TextBuffer();
				// The packets so far are encoded into one blob, and the list is replaced by the
				// session-key packets and one encrypted packet holding that blob.
				BlockFactory.EncodeAll(packets, encoded);
				packets.Clear();
				ByteBuffer2 sessionKey = new ByteBuffer2();
				CreateSessionKeyPackets(packets, sessionKey);
				if (useIntegrityProtection)
				{
					SymmetricEncryptedIntegrityPacket integrityPacket = new SymmetricEncryptedIntegrityPacket();
					integrityPacket.EncryptPacket(
						sessionKey.v(),
						sessionKey.f(), algorithm,
						encoded.w(),
						encoded.a());
					packets.Add(integrityPacket);
				}
				else
				{
					SymmetricEncryptedDataPacket dataPacket = new SymmetricEncryptedDataPacket();
					dataPacket.EncryptPacket(
						sessionKey.v(),
						sessionKey.f(), algorithm,
						encoded.w(),
						encoded.a());
					packets.Add(dataPacket);
				}
			}
		}
		//----end EncryptPackets()------------------------------------------------------------------

		//----CreateSessionKeyPackets()-------------------------------------------------------------
		private void CreateSessionKeyPackets(HeaderCollection packets, ByteBuffer2 sessionKey)
		{
			byte algorithm = ERR.RP(GetSelectedEncryptionAlgorithm());
			// A passphrase, meaning a value for which ERR.xv is false, gives one symmetric
			// session-key packet, and the recipient keys are not used.
			if (!ERR.xv(GetSignatureHashName()))
			{
				SymmetricKeyEncryptedSessionKeyPacket symmetricPacket = new SymmetricKeyEncryptedSessionKeyPacket();
				symmetricPacket.SetSymmetricAlgorithm(algorithm);
				symmetricPacket.DecryptSessionKey(GetSignatureHashName(), sessionKey);
				packets.Add(symmetricPacket);
			}
			else
			{
				// The key length is ERR.xi of the cipher divided by 8, so if ERR.xi gives 256 the
				// length is 32. sessionKey.a() runs first, then ERR.i is called with that length.
				int keyLength = ERR.xi(algorithm) / BitsPerByte;
				sessionKey.a();
				ERR.i(sessionKey, keyLength);
				HeaderCollection keys = encryptionKeys;
				int recipients = 0;
				// Each recipient with a public or secret part gets its own packet carrying the
				// same session key; with no such recipient, ErrorNoEncryptionKey is thrown.
				for (int index = 0; index < keys.Count; index++)
				{
					PgpKey key = (PgpKey) keys[index];
					if (key.HasPublicKey() || key.HasSecretKey())
					{
						++recipients;
						PublicKeyEncryptedSessionKeyPacket sessionPacket = new PublicKeyEncryptedSessionKeyPacket();
						sessionPacket.SetSymmetricAlgorithm(algorithm);
						sessionPacket.SetEncryptedSessionKey(sessionKey.v(),
								  sessionKey.f());
						key.EncryptFor(sessionPacket, keySelectionMethod);
						packets.Add(sessionPacket);
					}
				}
				if (recipients <= 0)
				{
					throw new PgpException(
						ErrorNoEncryptionKey,
						"An encryption key was not specified.");
				}
			}
		}
		//----end CreateSessionKeyPackets()---------------------------------------------------------

		//----FindVerificationKey()-----------------------------------------------------------------
		private PgpKey FindVerificationKey(string keyId)
		{
			// Exact matches with a public part win over wildcard entries. The first loop checks
			// HasKeyName, and only if it finds nothing does the second loop search with
			// FindKeyByUserId, covering each entry whose GetKeyId passes pattern.u("*").
			HeaderCollection keys = keyEntries;
			for (int index = 0; index < keys.Count; index++)
			{
				PgpKey key = (PgpKey) keys[index];
				if (key.HasKeyName(keyId) && key.GetOrCreatePublicKey() != null)
				{
					return key;
				}
			}
			TextBuffer pattern = new TextBuffer();
			for (int index = 0; index < keys.Count; index++)
			{
				PgpKey key = (PgpKey) keys[index];
				pattern.o(key.GetKeyId());
				if (!pattern.u("*"))
				{
					continue;
				}
				key = key.FindKeyByUserId(keyId);
				if (key != null && key.GetOrCreatePublicKey() != null)
				{
					return key;
				}
			}
			return null;
		}
		//----end FindVerificationKey()-------------------------------------------------------------

		//----FindSecretKey()-----------------------------------------------------------------------
		private PgpKey FindSecretKey(string keyId, bool searchWildcards)
		{
			// Searches signingKeys, the same collection used for signing. Exact matches with a
			// secret part come first; wildcard entries are searched only when searchWildcards is
			// true, which the decryptors pass only on their second pass.
			HeaderCollection keys = signingKeys;
			for (int index = 0; index < keys.Count; index++)
			{
				PgpKey key = (PgpKey) keys[index];
				if (key.HasSecretKey() && key.HasKeyName(keyId))
				{
					return key;
				}
			}
			if (!searchWildcards)
			{
				return null;
			}
			TextBuffer pattern = new TextBuffer();
			for (int index = 0; index < keys.Count; index++)
			{
				PgpKey key = (PgpKey) keys[index];
				pattern.o(key.GetKeyId());
				if (!pattern.u("*"))
				{
					continue;
				}
				key = key.FindKeyByUserId(keyId);
				if (key != null && key.HasSecretKey())
				{
					return key;
				}
			}
			return null;
		}
		//----end FindSecretKey()-------------------------------------------------------------------

		//----GetPublicKeyringFile()----------------------------------------------------------------
		private string GetPublicKeyringFile()
		{
			// An unset value reads back as "pubring.kbx".
			return (publicKeyringFile.a() == 0) ? "pubring.kbx"
				: publicKeyringFile.e();
		}
		//----end GetPublicKeyringFile()------------------------------------------------------------

		//----SetPublicKeyringFile()----------------------------------------------------------------
		private void SetPublicKeyringFile(string value)
		{
			// When the inherited j gives 0 for "pubring.gpg" and the value, the stored name is
			// cleared instead of kept.
			if (j("pubring.gpg", value) == 0)
			{
				publicKeyringFile.D();
			}
			else
			{
				publicKeyringFile.o(value);
			}
		}
		//----end SetPublicKeyringFile()------------------------------------------------------------

		//----LogInfo()-----------------------------------------------------------------------------
		private void LogInfo(string message)
		{
			// Info messages reach the listener at any log level of 1 or more.
			if (logLevel >= LogLevelInfo)
			{
				NotifyMessage(message);
			}
		}
		//----end LogInfo()-------------------------------------------------------------------------

		//----LogVerbose()--------------------------------------------------------------------------
		private void LogVerbose(string message)
		{
			if (logLevel >= LogLevelVerbose)
			{
				NotifyMessage(message);
			}
		}
		//----end LogVerbose()----------------------------------------------------------------------

		//----LogDebug()----------------------------------------------------------------------------
		private void LogDebug(string message)
		{
			if (logLevel >= LogLevelDebug)
			{
				NotifyMessage(message);
			}
		}
		//----end LogDebug()------------------------------------------------------------------------

		//----LogPackets()--------------------------------------------------------------------------
		private void LogPackets(HeaderCollection packets)
		{
			// Packet lists are logged at verbose level, with full detail at debug level.
			if (logLevel >= LogLevelVerbose)
			{
				TextBuffer message = new TextBuffer();
				Packet.WritePackets(message, packets, (logLevel >= LogLevelDebug));
				NotifyMessage(message.e());
			}
		}
		//----end LogPackets()----------------------------------------------------------------------

		//----LogPacket()---------------------------------------------------------------------------
		private void LogPacket(Packet packet)
		{
			if (logLevel >= LogLevelVerbose)
			{
				// Debug level shows the packet's ToString, and verbose level its shorter Describe
				// text.
				NotifyMessage((logLevel >= LogLevelDebug) ? packet.ToString() : packet.Describe());
			}
		}
		//----end LogPacket()-----------------------------------------------------------------------

		//----UpdateProgress()----------------------------------------------------------------------
		private int UpdateProgress(long count)
		{
			// Adds count to processedBytes and returns the share of totalBytes in percent, capped
			// at 100, or -1 when the size is unknown or zero. With 50,000 of 200,000 bytes it
			// returns 25; the product is formed as a long before the division.
			processedBytes += count;
			int percent = -1;
			if (totalBytes > 0)
			{
				percent = (int) (processedBytes * 100L / totalBytes);
				if (percent > 100)
				{
					percent = 100;
				}
			}
			return percent;
		}
		//----end UpdateProgress()------------------------------------------------------------------

		//----ApplyOptionFlags()--------------------------------------------------------------------
		private void ApplyOptionFlags(int flags)
		{
			// Each bit is read on its own, so setting 2 turns on only useKeyCipher and clears the
			// other two flags.
			useKeyCompression = ((flags & OptionKeyCompression) == OptionKeyCompression);
			useKeyCipher = ((flags & OptionKeyCipher) == OptionKeyCipher);
			useKeyHash = ((flags & OptionKeyHash) == OptionKeyHash);
		}
		//----end ApplyOptionFlags()----------------------------------------------------------------

		//----CheckRequirements()-------------------------------------------------------------------
		private void CheckRequirements(int activityType)
		{
			// Runs after a decode completes. Verify-only actions never check requireEncryption,
			// and decrypt-only actions never check requireSignature.
			if ((activityType == ActivityDecrypt ||
				activityType == ActivityDecryptVerify) &&
				requireEncryption && messageDecrypted == false)
			{
				throw new PgpException(
					ErrorNotEncrypted,
					"The message is not encrypted.");
			}
			if ((activityType == ActivityVerify ||
				activityType == ActivityDecryptVerify) &&
				requireSignature && signatureVerified == false)
			{
				throw new PgpException(
					ErrorNotSigned,
					"The message is not signed.");
			}
		}
		//----end CheckRequirements()---------------------------------------------------------------

		//----ImportKeys()--------------------------------------------------------------------------
		public override void ImportKeys(string userId, string keyId, string[] passphrases)
		{
			// Answers the base class's passphrase request by logging it and passing it to the
			// listener.
			RequestPassphrase(userId, keyId, passphrases);
		}
		//----end ImportKeys()----------------------------------------------------------------------

		//----ReadProgress()------------------------------------------------------------------------
		public void ReadProgress(TextBuffer data)
		{
			// Once the listener has reported the end of input, later calls return without filling
			// data.
			if (readFinished)
			{
				return;
			}
			// Meant only for progress-event input; any other use throws ErrorUnexpected.
			if (readFromProgressEvent == false)
			{
				throw new PgpException(ErrorUnexpected,
						"ReadFromProgressEvent "
								+ "is false, should not happen");
			}
			bool[] finished = null;
			int percent = 0;

			// The one-element array lets the listener set the finished flag. UpdateProgress(0)
			// gives the current percentage without counting new bytes.
			finished = new bool[] {readFinished};
			percent = UpdateProgress(0);
			NotifyProgress(processedBytes, percent, 
				ProgressStateRead,
				finished);
			readFinished = finished[0];
			// The listener's callback runs before this line, so whatever it stored with
			// SetInputMessage during the callback is what gets handed to data. inputMessage is
			// then cleared for the next request.
			data.gr(inputMessage);
			inputMessage.D();
		}
		//----end ReadProgress()--------------------------------------------------------------------

		//----WriteProgress()-----------------------------------------------------------------------
		public void WriteProgress(TextBuffer data)
		{
			// Meant only for progress-event output; any other use throws ErrorUnexpected.
			if (writeToProgressEvent == false)
			{
				throw new PgpException(ErrorUnexpected,
						"WriteToProgressEvent "
								+ "is false, should not happen");
			}
			// Written data collects in outputBuffer, and an empty data marks the end of output.
			outputBuffer.e(data.w(), data.a());
			bool[] finished = null;
			int percent = 0;

			finished = new bool[] {(data.a() <= 0)};
			percent = UpdateProgress(0);
			// FireProgress notifies only once its byte threshold, 100 percent or the end flag is
			// reached, and only then is outputBuffer.a() called; until then, written data keeps
			// collecting.
			if (FireProgress(outputBuffer.f(), processedBytes, percent,
				ProgressStateWrite, finished))
			{
				outputBuffer.a();
			}
		}
		//----end WriteProgress()-------------------------------------------------------------------

		//----ReadAll()-----------------------------------------------------------------------------
		private static void ReadAll(ByteStream stream, TextBuffer output)
		{
			int read = 0;
			byte[] buffer = new byte[BufferLength];
			try
			{
				// Reads until Lt returns zero or less and appends each chunk; an IOException
				// becomes ErrorInputFile.
				while ((read = stream.Lt(buffer)) > 0)
				{
					output.e(buffer, read);
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(
					ErrorInputFile,
					"An I/O exception has occurred: " +
					PgpException.o(ex));
			}
		}
		//----end ReadAll()-------------------------------------------------------------------------

		//----RequestPassphrase()-------------------------------------------------------------------
		public void RequestPassphrase(string userId, string keyId, string[] passphrases)
		{
			TextBuffer id = new TextBuffer();
			TextBuffer message = new TextBuffer();
			message.o("Trying passphrase for key(");
			message.w(userId);
			message.w(", id=");
			message.w(keyId);
			message.w(")");
			LogVerbose(message.e());
			// The listener receives id after ERR.s(id) has run on it, while the log line shows
			// keyId as passed in.
			id.o(keyId);
			ERR.s(id);
			NotifyPassphrase(userId, id.e(), passphrases);
		}
		//----end RequestPassphrase()---------------------------------------------------------------

		//----NotifyRecipientInfo()-----------------------------------------------------------------
		public void NotifyRecipientInfo(string keyId, string publicKeyAlgorithm)
		{
			TextBuffer id = new TextBuffer();
			TextBuffer message = new TextBuffer();
			message.o("Found recipient info. Key id is \"");
			message.w(keyId);
			message.w("\", public key algorithm is \"");
			message.w(publicKeyAlgorithm);
			message.w("\"");
			LogVerbose(message.e());
			// As in RequestPassphrase, the listener gets the id after ERR.s, and the log gets it
			// unchanged.
			id.o(keyId);
			ERR.s(id);
			NotifyKeyRecipient(id.e(), publicKeyAlgorithm);
		}
		//----end NotifyRecipientInfo()-------------------------------------------------------------

		//----NotifySignatureInfo()-----------------------------------------------------------------
		public void NotifySignatureInfo(string keyId, string hashAlgorithmName, string publicKeyAlgorithm)
		{
			TextBuffer id = new TextBuffer();
			TextBuffer message = new TextBuffer();
			message.o("Found signature info. Key id is \"");
			message.w(keyId);
			message.w("\", signing algorithm is \"");
			message.w(hashAlgorithmName);
			message.w("\", public key algorithm is \"");
			message.w(publicKeyAlgorithm);
			message.w("\"");
			LogVerbose(message.e());
			// The listener gets the id after ERR.s; the hash and public-key algorithm names are
			// passed through unchanged.
			id.o(keyId);
			ERR.s(id);
			NotifySignatureDetails(id.e(), hashAlgorithmName, publicKeyAlgorithm);
		}
		//----end NotifySignatureInfo()-------------------------------------------------------------

		//----NotifySignatureResult()---------------------------------------------------------------
		public void NotifySignatureResult(string keyId, int result)
		{
			TextBuffer id = new TextBuffer();
			TextBuffer message = new TextBuffer();
			message.o("The signature of key(id=");
			message.w(keyId);
			message.w(") ");
			int status = result;
			// Only VerifySuccess sets signatureVerified; VerifyBadKey adds no status text to the
			// log line.
			switch(status)
			{
			case VerifySuccess:
				message.w("verification succeeded");
				signatureVerified = true;
				break;
			case VerifyFailed:
				message.w("verification failed");
				break;
			case VerifyNoKey:
				message.w("required key could not be found");
				break;
			}
			LogVerbose(message.e());
			id.o(keyId);
			ERR.s(id);
			NotifyKeyStatus(id.e(), result);
		}
		//----end NotifySignatureResult()-----------------------------------------------------------

		//----ReportError()-------------------------------------------------------------------------
		public void ReportError(int code, string description)
		{
			// Logs the error and raises it to the listener but does not throw, so callers that
			// must stop throw themselves, as Run does.
			TextBuffer message = new TextBuffer();
			message.o("Error[");
			message.B(code);
			message.w("]: ");
			message.w(description);
			LogInfo(message.e());
			RaiseError(code, description);
		}
		//----end ReportError()---------------------------------------------------------------------

		//----FireProgress()------------------------------------------------------------------------
		private bool FireProgress(long count, long total, int percent, int state, bool[] cancel)
		{
			// Adds count to the pending total and notifies once that total reaches
			// progressThreshold, or at once at 100 percent or when cancel[0] is already true. The
			// pending total restarts at zero after each notification, and with a threshold of 0
			// every call notifies.
			pendingProgressBytes = pendingProgressBytes + count;
			if (pendingProgressBytes >= progressThreshold || percent >= 100 || cancel[0])
			{
				NotifyProgress(total, percent, state, cancel);
				pendingProgressBytes = 0;
				return true;
			}
			return false;
		}
		//----end FireProgress()--------------------------------------------------------------------

		//----AdvanceProgress()---------------------------------------------------------------------
		public void AdvanceProgress(long count)
		{
			// Counts of zero or less, such as the end-of-input reads, are ignored.
			if (count <= 0)
			{
				return;
			}
			else
			{
				// Stopping is signalled through the interrupted field, which is cleared before
				// ErrorInterrupted is thrown so the next run starts clean.
				bool[] cancel = new bool[] {false};
				int percent = UpdateProgress(count);
				FireProgress(count, processedBytes, percent, ProgressStateNone, cancel);
				if (interrupted)
				{
					interrupted = false;
					throw new PgpException(
						ErrorInterrupted,
						"Interrupted");
				}
			}
		}
		//----end AdvanceProgress()-----------------------------------------------------------------

		//----RaiseError()--------------------------------------------------------------------------
		public override void RaiseError(int code, string description)
		{
			// Without a listener this does nothing, and the same holds for every Notify method
			// below.
			if (listener != null)
			{
				listener.U(code, description);
			}
		}
		//----end RaiseError()----------------------------------------------------------------------

		//----NotifyPassphrase()--------------------------------------------------------------------
		public void NotifyPassphrase(string userId, string keyId, string[] passphrases)
		{
			if (listener != null)
			{
				listener.Ub(userId, keyId, passphrases);
			}
		}
		//----end NotifyPassphrase()----------------------------------------------------------------

		//----NotifyKeyRecipient()------------------------------------------------------------------
		public void NotifyKeyRecipient(string keyId, string publicKeyAlgorithm)
		{
			if (listener != null)
			{
				listener.Yb(keyId, publicKeyAlgorithm);
			}
		}
		//----end NotifyKeyRecipient()--------------------------------------------------------------

		//----NotifySignatureDetails()--------------------------------------------------------------
		public void NotifySignatureDetails(string keyId, string hashAlgorithmName, string publicKeyAlgorithm)
		{
			if (listener != null)
			{
				listener.UW(keyId, hashAlgorithmName, publicKeyAlgorithm);
			}
		}
		//----end NotifySignatureDetails()----------------------------------------------------------

		//----NotifyKeyStatus()---------------------------------------------------------------------
		public void NotifyKeyStatus(string keyId, int result)
		{
			if (listener != null)
			{
				listener.YW(keyId, result);
			}
		}
		//----end NotifyKeyStatus()-----------------------------------------------------------------

		//----NotifyMessage()-----------------------------------------------------------------------
		public void NotifyMessage(string message)
		{
			if (listener != null)
			{
				listener.qIR(message);
			}
		}
		//----end NotifyMessage()-------------------------------------------------------------------

		//----NotifyProgress()----------------------------------------------------------------------
		public void NotifyProgress(long bytesProcessed, int percent, int state, bool[] cancel)
		{
			if (listener != null)
			{
				listener.IL(bytesProcessed, percent, state, cancel);
			}
		}
		//----end NotifyProgress()------------------------------------------------------------------
		
		//----Fields--------------------------------------------------------------------------------

		private HeaderCollection signingKeys = new HeaderCollection();
		private HeaderCollection encryptionKeys = new HeaderCollection();
		private HeaderCollection keyEntries = new HeaderCollection();
		/// <summary>
		/// Armor headers from the last decode; CopyHeaders also writes them into later encodes.
		/// </summary>
		private HeaderCollection headers = new HeaderCollection();
		private TextBuffer hashAlgorithm = new TextBuffer();
		/// <summary>
		/// Read by GetSignatureHashName and used as the passphrase for symmetric session keys.
		/// </summary>
		private TextBuffer passphrase = new TextBuffer();
		private TextBuffer encryptionAlgorithm = new TextBuffer();
		private TextBuffer compressionMethod = new TextBuffer();
		private TextBuffer inputMessage = new TextBuffer();
		private ByteBuffer2 outputBuffer = new ByteBuffer2();
		private TextBuffer inputFile = new TextBuffer();
		private TextBuffer outputFile = new TextBuffer();
		/// <summary>
		/// Set for each run by OpenStreams to say whether CloseStreams closes the stream this run
		/// used.
		/// </summary>
		private bool closeInput = false;
		private bool closeOutput = false;
		/// <summary>
		/// Either set by the caller or opened by OpenStreams, and kept across runs when it is not
		/// closed.
		/// </summary>
		private ByteStream inputStream = null;
		private ByteStream outputStream = null;
		/// <summary>
		/// Consumed and cleared by a verify decode; InitializeState does not reset it.
		/// </summary>
		private TextBuffer detachedSignatureData = new TextBuffer();
		private TextBuffer publicKeyringFile = new TextBuffer();
		private TextBuffer secretKeyringFile = new TextBuffer();
		/// <summary>
		/// Chosen for each encode by SelectAlgorithms; while empty, the configured name applies.
		/// </summary>
		private TextBuffer selectedHashAlgorithm = new TextBuffer();
		private TextBuffer selectedEncryptionAlgorithm = new TextBuffer();
		private TextBuffer selectedCompressionMethod = new TextBuffer();
		private TextBuffer pgpZipDir = new TextBuffer();
		private TextBuffer fileName = new TextBuffer();
		private bool detachedSignature;
		private bool clearSignature;
		private bool asciiArmor;
		private bool overwrite;
		/// <summary>
		/// The constructor sets both to true.
		/// </summary>
		private bool closeInputStream = false;
		private bool closeOutputStream = false;
		private int logLevel;
		private bool requireValidSignature;
		private int keySelectionMethod;
		private int recursiveDecryptMode;
		private bool useMemoryMode;
		private bool requireEncryption;
		private bool requireSignature;
		/// <summary>
		/// Set by NotifySignatureResult on success, and cleared by Run at the start of each decode.
		/// </summary>
		private bool signatureVerified;
		private bool messageDecrypted;
		/// <summary>
		/// Not ActivityNone while Run is active, which blocks re-entry.
		/// </summary>
		private int activity;
		private int compressionLevel;
		/// <summary>
		/// totalBytes is -1 when the input size could not be read.
		/// </summary>
		private long totalBytes, processedBytes;
		private int progressThreshold;
		/// <summary>
		/// Bytes counted since the last progress notification.
		/// </summary>
		private long pendingProgressBytes;
		private bool autoSelectHash;
		private int optionFlags;
		private bool useKeyCompression;
		private bool useKeyCipher;
		private bool useKeyHash;
		private PacketOutputStream zipStream;
		private bool readFromProgressEvent;
		private bool writeToProgressEvent;
		private bool readFinished;
		private bool allowEmptyInput;
		private bool splitHeaders;
		/// <summary>
		/// Set for each decode by Run or by the decoders' Auto check.
		/// </summary>
		private bool recursiveDecode;
		private bool allowOldPacketType;
		private bool forceV3Signature;
		private bool useIntegrityProtection;
		private bool requireIntegrityProtected;
		private bool deleteOutputFileOnError;
		/// <summary>
		/// Checked and cleared by AdvanceProgress.
		/// </summary>
		private bool interrupted;
		/// <summary>
		/// Null when the owner is not an IProcessingListener.
		/// </summary>
		private IProcessingListener listener = null;

		//----end Fields----------------------------------------------------------------------------
	}
	//----end PgpMessageProcessor-------------------------------------------------------------------
}
