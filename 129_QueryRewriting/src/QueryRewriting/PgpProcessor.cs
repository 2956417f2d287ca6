using System;

namespace QueryRewriting
{
	/// <summary>
	/// Performs the OpenPGP encoding and decoding operations and exposes their settings.
	/// </summary>
	internal sealed class PgpProcessor : ConfigurableBase, IProgressListener, IProcessorHost
	{
		// Internal member variables.
		private bool detachedSignature = false;
		private bool clearSign = false;
		private bool asciiArmor = false;
		private bool overwrite = false;
		private bool closeInputStream = true;
		private bool closeOutputStream = true;
		private int logLevel = 0;
		private bool requireValidSignature = false;
		private bool requireEncryption = false;
		private bool requireSignature = false;
		private bool signatureVerified = false;
		private bool messageDecrypted = false;
		private int currentOperation = 0;
		private int compressionLevel = 0;
		private bool useMemoryMode = false;
		private long totalBytes = 0;
		private long bytesProcessed = 0;
		private int progressThreshold = 0;
		private long bytesSinceProgress = 0;
		private bool autoSelectDsaHash = false;
		private int processingFlags = 0;
		private bool autoSelectCompression = false;
		private bool autoSelectEncryption = false;
		private bool autoSelectHash = false;
		private PgpZipArchiver zipArchiver = null;
		private bool readFromProgressEvent = false;
		private bool writeToProgressEvent = false;
		private bool progressInputDone = false;
		private bool allowEmptyInput = false;
		private bool splitHeaders = false;
		private bool recursiveDecode = false;
		private int recursiveDecryptMode = 0;
		private bool allowOldPacketType = false;
		private bool forceV3Signature = false;
		private bool useIntegrityProtection = false;
		private bool requireIntegrityProtected = false;
		private bool deleteOutputOnError = false;
		private bool interrupted = false;
		private int keySelectionMethod = 0;
		private EntryList signingKeys = new EntryList();
		private EntryList encryptionKeys = new EntryList();
		private EntryList keyEntries = new EntryList();
		private EntryList armorHeaders = new EntryList();
		private ByteBuffer signHashName = new ByteBuffer();
		private ByteBuffer signerId = new ByteBuffer();
		private ByteBuffer defaultEncryptionAlgorithm = new ByteBuffer();
		private ByteBuffer compressionName = new ByteBuffer();
		private ByteBuffer inputBytes = new ByteBuffer();
		private SymmetricCipher outputBytes = new SymmetricCipher();
		private ByteBuffer inputFilePath = new ByteBuffer();
		private ByteBuffer outputFilePath = new ByteBuffer();
		private bool ownsInput = false;
		private bool ownsOutput = false;
		private IDataStream input = null;
		private IDataStream output = null;
		private ByteBuffer detachedSignatureData = new ByteBuffer();
		private ByteBuffer publicKeyringFile = new ByteBuffer();
		private ByteBuffer secretKeyringFile = new ByteBuffer();
		private ByteBuffer selectedHashName = new ByteBuffer();
		private ByteBuffer selectedEncryptionAlgorithm = new ByteBuffer();
		private ByteBuffer selectedCompression = new ByteBuffer();
		private ByteBuffer zipDirectory = new ByteBuffer();
		private ByteBuffer fileName = new ByteBuffer();
		private ProcessingListener listener = null;

		//************************************************************
		// Constructors
		//************************************************************
		public PgpProcessor(object owner, object config):base(config)
		{
			if (owner is ProcessingListener)
				listener = (ProcessingListener)owner;

			zipArchiver = new PgpZipArchiver(owner, config);

			useMemoryMode = false;
			allowOldPacketType = false;
			forceV3Signature = false;
			recursiveDecode = false;
			requireEncryption = false;
			requireSignature = false;
			requireIntegrityProtected = false;
			deleteOutputOnError = false;
			keySelectionMethod = 2;
			closeInputStream = true;
			closeOutputStream = true;
			recursiveDecryptMode = 0;
			progressThreshold = 0;
			bytesSinceProgress = 0;

			ResetState();
		}

		//************************************************************
		// Public Methods
		//************************************************************

		/// <summary>
		/// Gets if the output should be ASCII armored.
		/// </summary>
		/// <returns>True if the output should be ASCII armored, false otherwise.</returns>
		public bool GetAsciiArmor()
		{
			bool result = asciiArmor;
			return result;
		}

		/// <summary>
		/// Sets if the output should be ASCII armored.
		/// </summary>
		/// <param name="value">True if the output should be ASCII armored, false otherwise.</param>
		public void SetAsciiArmor(bool value)
		{
			asciiArmor = value;
		}

		/// <summary>
		/// Sets if signed output should be clear signed.
		/// </summary>
		/// <param name="value">True if signed output should be clear signed, false otherwise.</param>
		public void SetClearSign(bool value)
		{
			clearSign = value;
		}

		/// <summary>
		/// Gets the compression algorithm to use. Supported compression algorithms are none, zip and zlib.
		/// </summary>
		/// <returns>The automatically selected compression algorithm, or the configured one.</returns>
		public string GetCompressionMethod()
		{
			string result;
			if (selectedCompression.GetLength() > 0)
			{
				result = selectedCompression.AsString();
			}
			else
			{
				result = GetCompressionName();
			}

			return result;
		}

		/// <summary>
		/// Gets the configured compression algorithm.
		/// </summary>
		/// <returns>The configured compression algorithm. Supported compression algorithms are none, zip and zlib.</returns>
		public string GetCompressionName()
		{
			string result = compressionName.AsString();
			return result;
		}

		/// <summary>
		/// Sets the compression algorithm to use.
		/// </summary>
		/// <param name="value">The compression algorithm to use. Supported compression algorithms are none, zip and zlib.</param>
		public void SetCompressionName(string value)
		{
			compressionName.Assign(value);
		}

		/// <summary>
		/// Sets if a detached signature should be created.
		/// </summary>
		/// <param name="value">True if a detached signature should be created, false otherwise.</param>
		public void SetDetachedSignature(bool value)
		{
			detachedSignature = value;
		}

		/// <summary>
		/// Gets the signer id setting.
		/// </summary>
		/// <returns>The signer id setting.</returns>
		public string GetSignerId()
		{
			string result = signerId.AsString();
			return result;
		}

		/// <summary>
		/// Sets the signer id setting.
		/// </summary>
		/// <param name="value">The signer id setting.</param>
		public void SetSignerId(string value)
		{
			signerId.Assign(value);
		}

		/// <summary>
		/// Gets the symmetric encryption algorithm to use. Supported encryption algorithms are none, tripledes, cast5, blowfish, aes128, aes192, aes256, twofish, idea and safer.
		/// </summary>
		/// <returns>The automatically selected symmetric encryption algorithm, or the configured one.</returns>
		public string GetEncryptionAlgorithm()
		{
			string result;
			if (selectedEncryptionAlgorithm.GetLength() > 0)
			{
				result = selectedEncryptionAlgorithm.AsString();
			}
			else
			{
				result = GetDefaultEncryptionAlgorithm();
			}

			return result;
		}

		/// <summary>
		/// Gets the configured symmetric encryption algorithm.
		/// </summary>
		/// <returns>The configured symmetric encryption algorithm.</returns>
		public string GetDefaultEncryptionAlgorithm()
		{
			string result = defaultEncryptionAlgorithm.AsString();
			return result;
		}

		/// <summary>
		/// Sets the symmetric encryption algorithm to use.
		/// </summary>
		/// <param name="value">The symmetric encryption algorithm to use. Supported encryption algorithms are none, tripledes, cast5, blowfish, aes128, aes192, aes256, twofish, idea and safer.</param>
		public void SetDefaultEncryptionAlgorithm(string value)
		{
			defaultEncryptionAlgorithm.Assign(value);
		}

		/// <summary>
		/// Sets if existing files may be overwritten.
		/// </summary>
		/// <param name="value">True if existing files may be overwritten, false otherwise.</param>
		public void SetOverwrite(bool value)
		{
			overwrite = value;
		}

		/// <summary>
		/// Sets which algorithms are selected automatically from the key preferences.
		/// </summary>
		/// <param name="value">The flags of the automatic selections.</param>
		public void SetProcessingFlags(int value)
		{
			processingFlags = value;
			ApplyProcessingFlags(processingFlags);
		}

		/// <summary>
		/// Gets if accepting public keys with Version 3 packets.
		/// </summary>
		/// <returns>True if accepting public keys with Version 3 packets, false otherwise.</returns>
		public bool GetAllowOldPacketType()
		{
			bool result = allowOldPacketType;
			return result;
		}

		/// <summary>
		/// Sets if accepting public keys with Version 3 packets.
		/// </summary>
		/// <param name="value">True if accepting public keys with Version 3 packets, false otherwise.</param>
		public void SetAllowOldPacketType(bool value)
		{
			allowOldPacketType = value;
		}

		/// <summary>
		/// Gets if must generating Version 3 signature.
		/// </summary>
		/// <returns>True if must generating Version 3 signature, false otherwise.</returns>
		public bool GetForceV3Signature()
		{
			bool result = forceV3Signature;
			return result;
		}

		/// <summary>
		/// Sets if must generating Version 3 signature.
		/// </summary>
		/// <param name="value">True if must generating Version 3 signature, false otherwise.</param>
		public void SetForceV3Signature(bool value)
		{
			forceV3Signature = value;
		}

		/// <summary>
		/// Gets if a symmetrically encrypted integrity protected data packet is required.
		/// </summary>
		/// <returns>True if a symmetrically encrypted integrity protected data packet is required, false otherwise.</returns>
		public bool GetRequireIntegrityProtected()
		{
			bool result = requireIntegrityProtected;
			return result;
		}

		/// <summary>
		/// Sets if a symmetrically encrypted integrity protected data packet is required.
		/// </summary>
		/// <param name="value">True if a symmetrically encrypted integrity protected data packet is required, false otherwise.</param>
		public void SetRequireIntegrityProtected(bool value)
		{
			requireIntegrityProtected = value;
		}

		/// <summary>
		/// Gets if encrypted input data is required when decoding an OpenPGP message.
		/// </summary>
		/// <returns>True if encrypted input data is required when decoding an OpenPGP message, false otherwise.</returns>
		public bool GetRequireEncryption()
		{
			bool result = requireEncryption;
			return result;
		}

		/// <summary>
		/// Sets if encrypted input data is required when decoding an OpenPGP message.
		/// </summary>
		/// <param name="value">True if encrypted input data is required when decoding an OpenPGP message, false otherwise.</param>
		public void SetRequireEncryption(bool value)
		{
			requireEncryption = value;
		}

		/// <summary>
		/// Gets if signed input data is required when decoding an OpenPGP message.
		/// </summary>
		/// <returns>True if signed input data is required when decoding an OpenPGP message, false otherwise.</returns>
		public bool GetRequireSignature()
		{
			bool result = requireSignature;
			return result;
		}

		/// <summary>
		/// Sets if signed input data is required when decoding an OpenPGP message.
		/// </summary>
		/// <param name="value">True if signed input data is required when decoding an OpenPGP message, false otherwise.</param>
		public void SetRequireSignature(bool value)
		{
			requireSignature = value;
		}

		/// <summary>
		/// Gets which method for automatically choosing the default keys for encryption or signing.
		/// </summary>
		/// <returns>Which method for automatically choosing the default keys for encryption or signing.</returns>
		public int GetKeySelectionMethod()
		{
			int result = keySelectionMethod;
			return result;
		}

		/// <summary>
		/// Sets which method for automatically choosing the default keys for encryption or signing.
		/// </summary>
		/// <param name="value">Which method for automatically choosing the default keys for encryption or signing.</param>
		public void SetKeySelectionMethod(int value)
		{
			keySelectionMethod = value;
		}

		/// <summary>
		/// Gets the keys used for signing and for decrypting the message.
		/// </summary>
		/// <returns>The signing keys.</returns>
		public EntryList GetSigningKeys()
		{
			EntryList result = signingKeys;
			return result;
		}

		/// <summary>
		/// Gets the recipients (encryption keys) of the message.
		/// </summary>
		/// <returns>The recipients (encryption keys) of the message.</returns>
		public EntryList GetEncryptionKeys()
		{
			EntryList result = encryptionKeys;
			return result;
		}

		/// <summary>
		/// Gets the keys used to verify signatures.
		/// </summary>
		/// <returns>The keys used to verify signatures.</returns>
		public EntryList GetKeyEntries()
		{
			EntryList result = keyEntries;
			return result;
		}

		/// <summary>
		/// Sets the OpenPGP message that needs to be processed.
		/// </summary>
		/// <param name="value">The OpenPGP message that needs to be processed.</param>
		public void SetInputBytes(byte[] value)
		{
			inputBytes.SetBytes(value);
		}

		/// <summary>
		/// Gets the output message generated.
		/// </summary>
		/// <returns>The output message generated.</returns>
		public byte[] GetOutputBytes()
		{
			byte[] result = outputBytes.GetBytes();
			return result;
		}

		/// <summary>
		/// Sets the output message.
		/// </summary>
		/// <param name="value">The output message.</param>
		public void SetOutputBytes(byte[] value)
		{
			outputBytes.SetBytes(value);
		}

		/// <summary>
		/// Sets the path of the input file.
		/// </summary>
		/// <param name="value">The path of the input file.</param>
		public void SetInputFilePath(string value)
		{
			inputFilePath.Assign(value);
		}

		/// <summary>
		/// Sets the path of the output file.
		/// </summary>
		/// <param name="value">The path of the output file.</param>
		public void SetOutputFilePath(string value)
		{
			outputFilePath.Assign(value);
		}

		/// <summary>
		/// Gets the configured signing hash algorithm. Supported algorithms are MD5, SHA1, RIPEMD160, MD2, TIGER192, HAVAL, SHA256, SHA384 and SHA512.
		/// </summary>
		/// <returns>The configured signing hash algorithm.</returns>
		public string GetSignHashName()
		{
			string result = signHashName.AsString();
			return result;
		}

		/// <summary>
		/// Sets the signing hash algorithm. Supported algorithms are MD5, SHA1, RIPEMD160, MD2, TIGER192, HAVAL, SHA256, SHA384 and SHA512.
		/// </summary>
		/// <param name="value">The signing hash algorithm.</param>
		public void SetSignHashName(string value)
		{
			signHashName.Assign(value);
		}

		/// <summary>
		/// Gets the signing hash algorithm to use.
		/// </summary>
		/// <returns>The automatically selected signing hash algorithm, or the configured one.</returns>
		public string GetSignHashAlgorithm()
		{
			string result;
			if (selectedHashName.GetLength() > 0)
			{
				result = selectedHashName.AsString();
			}
			else
			{
				result = GetSignHashName();
			}

			return result;
		}

		/// <summary>
		/// Sets the detached signature data, or the path of a file holding it.
		/// </summary>
		/// <param name="value">The detached signature data, or the path of a file holding it.</param>
		public void AppendDetachedSignature(string value)
		{
			detachedSignatureData.Assign(value);
			bool plain = detachedSignatureData.GetLength() < 2 || !PgpUtil.IsEncodedChar(detachedSignatureData.ByteAt(0)) || !PgpUtil.IsEncodedChar(detachedSignatureData.ByteAt(1)) || PgpUtil.FileExists(detachedSignatureData.AsString());
			if (!plain)
			{
				detachedSignatureData.Clear();
				PgpUtil.DecodeText(value, detachedSignatureData);
			}
		}

		/// <summary>
		/// Sets the log level parameter.
		/// </summary>
		/// <param name="value">The log level parameter.</param>
		public void SetLogLevel(int value)
		{
			logLevel = value;
		}

		/// <summary>
		/// Encodes the input message, encrypting it.
		/// </summary>
		public void EncodeSign()
		{
			RunOperation(2);
		}

		/// <summary>
		/// Resets the settings to their initial values.
		/// </summary>
		public void ResetOperation()
		{
			RunOperation(1);
		}

		/// <summary>
		/// Encodes the input message, signing it.
		/// </summary>
		public void EncodeEncrypt()
		{
			RunOperation(3);
		}

		/// <summary>
		/// Encodes the input message, encrypting and signing it.
		/// </summary>
		public void EncodeAndSign()
		{
			RunOperation(4);
		}

		/// <summary>
		/// Decodes the input message, verifying its signatures.
		/// </summary>
		public void DecodeMessage()
		{
			RunOperation(6);
		}

		/// <summary>
		/// Gets or sets a configuration setting.
		/// </summary>
		/// <param name="entry">The configuration setting to get or set.</param>
		/// <returns>The setting value when getting, otherwise an empty string.</returns>
		protected internal override string ApplyConfigEntry(ConfigSection entry)
		{
			if (entry.Matches("DetachedSignatureData") && !entry.IsGetRequest())
			{
				AppendDetachedSignature(entry.GetValue());
			}
			else if (entry.Matches("VersionHeader"))
			{
				if (entry.IsGetRequest())
					return PgpUtil.GetVersionHeader();
				PgpUtil.SetVersionHeader(entry.GetValue());
			}
			else if (entry.Matches("KeyIdLength"))
			{
				if (entry.IsGetRequest())
					return PgpUtil.KeyIdLength + "";
				PgpUtil.KeyIdLength = (entry.GetIntValue() == 8 ? (byte) 8 : (byte) 4);
			}
			else if (entry.Matches("CloseInputStreamAfterProcess") || entry.Matches("CloseInputStreamAfterProcessing"))
			{
				if (entry.IsGetRequest())
					return closeInputStream + "";
				closeInputStream = entry.GetBoolValue();
			}
			else if (entry.Matches("CloseOutputStreamAfterProcess") || entry.Matches("CloseOutputStreamAfterProcessing"))
			{
				if (entry.IsGetRequest())
					return closeOutputStream + "";
				closeOutputStream = entry.GetBoolValue();
			}
			else if (entry.Matches("RequireValidSignature"))
			{
				if (entry.IsGetRequest())
					return requireValidSignature + "";
				requireValidSignature = entry.GetBoolValue();
			}
			else if (entry.Matches("SignerKeyId"))
			{
				if (entry.IsGetRequest())
					return GetSignerId();
				SetSignerId(entry.GetValue());
			}
			else if (entry.Matches("LogLevel"))
			{
				if (entry.IsGetRequest())
					return logLevel + "";
				logLevel = entry.GetIntValue();
			}
			else if (entry.Matches("CompressionLevel"))
			{
				if (entry.IsGetRequest())
					return compressionLevel + "";
				compressionLevel = entry.GetIntValue();
			}
			else if (entry.Matches("UseMemoryMode"))
			{
				if (entry.IsGetRequest())
					return useMemoryMode + "";
				useMemoryMode = entry.GetBoolValue();
			}
			else if (entry.Matches("PublicKeyringFile"))
			{
				if (entry.IsGetRequest())
					return GetPublicKeyringFile();
				SetPublicKeyringFile(entry.GetValue());
			}
			else if (entry.Matches("SecretKeyringFile"))
			{
				if (entry.IsGetRequest())
					return secretKeyringFile.AsString();
				secretKeyringFile.Assign(entry.GetValue());
			}
			else if (entry.Matches("AutoSelectDSASignatureHashAlgorithm") || entry.Matches("EnsureValidDSASignatureHashAlgorithm"))
			{
				if (entry.IsGetRequest())
					return autoSelectDsaHash + "";
				autoSelectDsaHash = entry.GetBoolValue();
			}
			else if (entry.Matches("PGPZipDir"))
			{
				if (entry.IsGetRequest())
					return zipDirectory.AsString();
				zipDirectory.Assign(entry.GetValue());
			}
			else if (entry.Matches("ReadFromProgressEvent"))
			{
				if (entry.IsGetRequest())
					return readFromProgressEvent + "";
				readFromProgressEvent = entry.GetBoolValue();
			}
			else if (entry.Matches("WriteToProgressEvent"))
			{
				if (entry.IsGetRequest())
					return writeToProgressEvent + "";
				writeToProgressEvent = entry.GetBoolValue();
			}
			else if (entry.Matches("ProgressEventThreshold"))
			{
				if (entry.IsGetRequest())
					return progressThreshold + "";
				progressThreshold = entry.GetIntValue();
			}
			else if (entry.Matches("AllowEmptyInput"))
			{
				if (entry.IsGetRequest())
					return allowEmptyInput + "";
				allowEmptyInput = entry.GetBoolValue();
			}
			else if (entry.Matches("UseFipsCompliantAlgorithms"))
			{
				if (entry.IsGetRequest())
					return PgpUtil.GetUseFips() + "";
				PgpUtil.SetUseFips(entry.GetBoolValue());
			}
			else if (entry.Matches("RecursiveDecryptMode"))
			{
				if (entry.IsGetRequest())
					return recursiveDecryptMode + "";
				recursiveDecryptMode = entry.GetIntValue();
			}
			else if (entry.Matches("SplitHeaders"))
			{
				if (entry.IsGetRequest())
					return splitHeaders + "";
				splitHeaders = entry.GetBoolValue();
			}
			else if (entry.Matches("AllowOldPacketType"))
			{
				if (entry.IsGetRequest())
					return GetAllowOldPacketType() + "";
				SetAllowOldPacketType(entry.GetBoolValue());
			}
			else if (entry.Matches("ForceV3Signature"))
			{
				if (entry.IsGetRequest())
					return GetForceV3Signature() + "";
				SetForceV3Signature(entry.GetBoolValue());
			}
			else if (entry.Matches("RequireIntegrityProtectedPacket"))
			{
				if (entry.IsGetRequest())
					return GetRequireIntegrityProtected() + "";
				SetRequireIntegrityProtected(entry.GetBoolValue());
			}
			else if (entry.Matches("DeleteOutputFileOnError"))
			{
				if (entry.IsGetRequest())
					return deleteOutputOnError + "";
				deleteOutputOnError = entry.GetBoolValue();
			}
			else if (entry.Matches("RequireEncryption"))
			{
				if (entry.IsGetRequest())
					return GetRequireEncryption() + "";
				SetRequireEncryption(entry.GetBoolValue());
			}
			else if (entry.Matches("RequireSignature"))
			{
				if (entry.IsGetRequest())
					return GetRequireSignature() + "";
				SetRequireSignature(entry.GetBoolValue());
			}
			else if (entry.Matches("Filename"))
			{
				if (entry.IsGetRequest())
					return fileName.AsString() + "";
				fileName.Assign(entry.GetValue());
			}
			else if (entry.Matches("KeySelectionMethod"))
			{
				if (entry.IsGetRequest())
					return GetKeySelectionMethod() + "";
				SetKeySelectionMethod(entry.GetIntValue());
			}
			else if (entry.Matches("UsePlatformAES"))
			{
				if (entry.IsGetRequest())
					return PgpUtil.GetUsePlatformAes() + "";
				PgpUtil.SetUsePlatformAes(entry.GetBoolValue());
			}
			else
			{
				return base.ApplyConfigEntry(entry);
			}

			return "";
		}

		//************************************************************
		// Methods
		//************************************************************

		/// <summary>
		/// Performs the specific PGP operation.
		/// </summary>
		/// <param name="operation">The PGP operation to perform.</param>
		private void RunOperation(int operation)
		{
			// Local member variables.
			PgpException error = null;

			// Error condition.
			if (currentOperation != 0)
				throw new PgpException(129, PgpUtil.GetErrorText(129));

			try
			{
				currentOperation = operation;
				if (currentOperation != 0 && currentOperation != 1)
					OpenStreams();

				switch (currentOperation)
				{
					case 0:
					case 1:
						ResetState();
						break;
					case 2:
					case 3:
					case 4:
						LogInfo("Starting PGP message encoding");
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
					case 5:
					case 6:
					case 7:
					case 8:
						LogInfo("Starting PGP message decoding");
						if (recursiveDecryptMode == 2)
						{
							recursiveDecode = false;
						}
						else if (recursiveDecryptMode == 1)
						{
							recursiveDecode = true;
						}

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
						CheckRequirements(currentOperation);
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
					ReportError(error.GetCode(), error.GetText());

				if (currentOperation != 0 && currentOperation != 1)
					CloseStreams(error != null);

				currentOperation = 0;
			}

			if (error != null)
			{
				throw error;
			}
		}

		/// <summary>
		/// Sets the PGP class member variables to their initial values.
		/// </summary>
		private void ResetState()
		{
			currentOperation = 0;
			detachedSignature = false;
			clearSign = false;
			signHashName.Assign("SHA256");
			signerId.Clear();
			defaultEncryptionAlgorithm.Assign("AES128");
			compressionName.Assign("zip");
			inputBytes.Clear();
			outputBytes.Clear();
			inputFilePath.Clear();
			outputFilePath.Clear();
			publicKeyringFile.Clear();
			secretKeyringFile.Clear();
			selectedHashName.Clear();
			selectedEncryptionAlgorithm.Clear();
			selectedCompression.Clear();
			zipDirectory.Clear();
			zipArchiver.Reset();
			fileName.Clear();
			asciiArmor = false;
			overwrite = false;
			encryptionKeys.Clear();
			signingKeys.Clear();
			keyEntries.Clear();
			armorHeaders.Clear();
			ownsInput = false;
			ownsOutput = false;
			logLevel = 1;
			requireValidSignature = true;
			compressionLevel = 4;
			totalBytes = 0;
			bytesProcessed = 0;
			bytesSinceProgress = 0;
			autoSelectDsaHash = true;
			processingFlags = 0;
			autoSelectCompression = false;
			autoSelectEncryption = false;
			autoSelectHash = false;
			readFromProgressEvent = false;
			writeToProgressEvent = false;
			progressInputDone = false;
			allowEmptyInput = false;
			splitHeaders = true;
			useIntegrityProtection = true;
			signatureVerified = false;
			messageDecrypted = false;
			interrupted = false;
		}

		/// <summary>
		/// Sets up the various I/O.
		/// </summary>
		private void OpenStreams()
		{
			ByteBuffer message = new ByteBuffer();

			totalBytes = bytesProcessed = 0;
			bytesSinceProgress = 0;
			progressInputDone = false;

			// Error condition.
			if (!writeToProgressEvent && output == null && outputFilePath.GetLength() > 0 && !overwrite && PgpUtil.FileExists(outputFilePath.AsString()))
				throw new PgpException(135, "OutputFile already exists and Overwrite is False.");

			if (zipDirectory.GetLength() > 0 && (currentOperation == 2 || currentOperation == 3 || currentOperation == 4))
			{
				// Error condition.
				if (inputFilePath.GetLength() > 0 && !overwrite && PgpUtil.FileExists(inputFilePath.AsString()))
					throw new PgpException(135, "PGPZip temp file already exists and Overwrite is False.");

				zipArchiver.Reset();
				((IArchiveBuilder)zipArchiver).SetOverwrite(overwrite);
				message.Assign("Starting to compress PGPZip files \"");
				message.Append(zipDirectory.AsString());
				message.Append("\" to ");

				if (inputFilePath.GetLength() > 0)
				{
					zipArchiver.SetFilePath(inputFilePath.AsString());
					message.Append("\"");
					message.Append(inputFilePath.AsString());
					message.Append("\"");
				}
				else
				{
					inputBytes.Clear();
					zipArchiver.SetOutputBuffer(inputBytes);
					message.Append("memory");
				}

				LogInfo(message.AsString());
				((IArchiveBuilder)zipArchiver).SetSourceDirectory(zipDirectory.AsString());
				zipArchiver.Compress();
				LogInfo("Finished compressing PGPZip files");
			}

			ownsInput = ownsOutput = false;

			if (readFromProgressEvent)
			{
				LogVerbose("Starting to read data from Progress event");
				input = new ProgressDataSource(this);
				ownsInput = true;
			}
			else if (input == null)
			{
				if (inputFilePath.GetLength() > 0)
				{
					try
					{
						LogInfo("Starting to read data from \"" + inputFilePath.AsString() + '"');
						input = new FileDataSource(inputFilePath.AsString());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ex));
					}
				}
				else
				{
					LogVerbose("Starting to read data from InputMessage property");
					input = new MemoryDataSource(inputBytes.GetBytes());
				}

				ownsInput = true;
			}
			else
			{
				LogVerbose("Starting to read data from InputStream property");
				ownsInput = closeInputStream;
			}

			try
			{
				totalBytes = input.GetLength();
			}
			catch (Exception)
			{
				totalBytes = -1;
			}

			if (writeToProgressEvent)
			{
				LogVerbose("Starting to write data to Progress event");
				output = new ProgressDataSink(this);
				ownsOutput = true;
			}
			else if (output == null)
			{
				if (outputFilePath.GetLength() > 0)
				{
					try
					{
						LogInfo("Starting to write data to \"" + outputFilePath.AsString() + '"');
						output = new FileDataSink(outputFilePath.AsString());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new PgpException(116, "An I/O exception has occurred: " + PgpException.Describe(ex));
					}
				}
				else
				{
					LogVerbose("Starting to write data to OutputMessage property");
					output = new MemoryDataSink();
				}

				ownsOutput = true;
			}
			else
			{
				LogVerbose("Starting to write data to OutputStream property");
				ownsOutput = closeOutputStream;
			}
		}

		/// <summary>
		/// Cleans up the various I/O.
		/// </summary>
		/// <param name="failed">True if the operation failed.</param>
		private void CloseStreams(bool failed)
		{
			ByteBuffer message = new ByteBuffer();

			if (inputFilePath.GetLength() > 0)
			{
				message.Assign("Finished reading data from file \"");
				message.Append(inputFilePath.AsString());
				message.Append("\"");
				LogInfo(message.AsString());
			}
			else
			{
				LogVerbose("Finished reading data");
			}
			if (outputFilePath.GetLength() > 0)
			{
				message.Assign("Finished writing data to file \"");
				message.Append(outputFilePath.AsString());
				message.Append("\"");
				LogInfo(message.AsString());
			}
			else
			{
				LogVerbose("Finished writing data");
			}
			try
			{
				if (ownsInput && input != null)
				{
					LogDebug("Closing input stream");
					input.Close();
					input = null;
				}
				if (ownsOutput && output != null)
				{
					LogDebug("Closing output stream");
					if (output is MemoryDataSink)
					{
						outputBytes.SetBytes(((MemoryDataSink) output).GetBytes());
					}
					output.Close();
					try
					{
						if (deleteOutputOnError && failed && !writeToProgressEvent && output is FileDataSink && outputFilePath.GetLength() > 0)
						{
							PgpUtil.DeleteFile(outputFilePath.AsString());
						}
					}
					catch (Exception)
					{
					}
					output = null;
				}
			}
			catch (System.IO.IOException)
			{
				// Error condition.
				throw new PgpException(116, "Error writing data.");
			}

			if (zipDirectory.GetLength() > 0 && (currentOperation == 5 || currentOperation == 6 || currentOperation == 7))
			{
				zipArchiver.Reset();
				((IArchiveBuilder) zipArchiver).SetOverwrite(overwrite);
				zipArchiver.SetTargetDirectory(zipDirectory.AsString());
				message.Assign("Starting to extract PGPZip files from ");
				if (outputFilePath.GetLength() > 0)
				{
					zipArchiver.SetFilePath(outputFilePath.AsString());
					message.Append("\"");
					message.Append(outputFilePath.AsString());
					message.Append("\"");
				}
				else
				{
					zipArchiver.SetInputBytes(outputBytes.GetBytes());
					message.Append("memory");
				}

				message.Append(" to \"");
				message.Append(zipDirectory.AsString());
				message.Append("\"");
				bool opened = false;

				try
				{
					zipArchiver.Open();
					opened = true;
				}
				catch (PgpException)
				{
				}

				if (opened)
				{
					LogInfo(message.AsString());
					zipArchiver.Extract();
					LogInfo("Finished extracting PGPZip files");
				}
			}
		}

		/// <summary>
		/// Selects the algorithms to use, from the settings and the key preferences.
		/// </summary>
		private void SelectAlgorithms()
		{
			// Starts from the configured algorithms.
			selectedHashName.CopyFrom(signHashName);
			selectedCompression.CopyFrom(compressionName);
			selectedEncryptionAlgorithm.CopyFrom(defaultEncryptionAlgorithm);

			ByteBuffer buffer = new ByteBuffer();

			// Local member variables.
			byte compressionId = PgpUtil.GetCompressionId(GetCompressionName());
			bool signing = currentOperation == 3 || currentOperation == 4;
			bool encrypting = currentOperation == 2 || currentOperation == 4;

			// Error condition.
			if (encrypting && PgpUtil.GetSymmetricId(GetDefaultEncryptionAlgorithm()) == 0)
				encrypting = false;

			if (signing && (autoSelectDsaHash || autoSelectHash || autoSelectCompression))
			{
				byte hashId = 0;
				bool found = false;

				for (int index = 0; index < signingKeys.Count; index++)
				{
					KeyEntry key = (KeyEntry) signingKeys[index];
					if (!key.HasSecretKey())
						continue;

					found = true;
					if (autoSelectHash)
					{
						buffer.Clear();
						key.GetPreferredHashes(buffer);
						hashId = (byte) buffer.ByteAt(0);
					}
					if (!encrypting && autoSelectCompression)
					{
						buffer.Clear();
						key.GetPreferredCompression(buffer);
						compressionId = (byte) buffer.ByteAt(0);
					}
					if (autoSelectDsaHash)
					{
						if (hashId == 0)
						{
							hashId = PgpUtil.GetHashId(GetSignHashName());
						}

						hashId = PgpUtil.AdjustDsaHash(key.GetAlgorithm(), key.GetKeyBits(), hashId);
					}
				}

				if ((autoSelectDsaHash || autoSelectHash) && found)
				{
					selectedHashName.Assign(PgpUtil.GetHashName(hashId));
					buffer.Assign("Automatically selected signature hash algorithm: \"");
					buffer.Append(selectedHashName.AsString());
					buffer.Append("\"");
					LogInfo(buffer.AsString());
				}
			}

			if (encrypting)
			{
				byte symmetricId = 0;

				for (int index = 0; index < encryptionKeys.Count; index++)
				{
					KeyEntry key = (KeyEntry) encryptionKeys[index];
					if (!key.HasPublicKey() && !key.HasSecretKey())
						continue;

					if (autoSelectEncryption)
					{
						buffer.Clear();
						key.GetPreferredSymmetric(buffer);
						symmetricId = (byte) buffer.ByteAt(0);
					}

					if (autoSelectCompression)
					{
						buffer.Clear();
						key.GetPreferredCompression(buffer);
						compressionId = (byte) buffer.ByteAt(0);
					}

					if (allowOldPacketType)
					{
						int version = key.GetVersion();
						if (version == 0)
						{
							useIntegrityProtection = false;
						}
					}
				}

				if (autoSelectEncryption)
				{
					selectedEncryptionAlgorithm.Assign(PgpUtil.GetSymmetricName(symmetricId));
					buffer.Assign("Automatically selected encryption algorithm: \"");
					buffer.Append(selectedEncryptionAlgorithm.AsString());
					buffer.Append("\"");
					LogInfo(buffer.AsString());
				}
			}

			if (autoSelectCompression)
			{
				selectedCompression.Assign(PgpUtil.GetCompressionNameById(compressionId));
				buffer.Assign("Automatically selected compression method: \"");
				buffer.Append(selectedCompression.AsString());
				buffer.Append("\"");
				LogInfo(buffer.AsString());
			}
		}

		/// <summary>
		/// Decodes PGP message while reading it.
		/// </summary>
		private void DecodeStreaming()
		{
			bool detached = false;
			bool clearSigned = false;
			ArmorStream armor = new ArmorStream();

			armorHeaders.Clear();

			if (!(detachedSignatureData == null || detachedSignatureData.GetLength() <= 0 || currentOperation != 6 && currentOperation != 7))
			{
				detached = true;
				LogInfo("Detached signature specified.");

				if (PgpUtil.FileExists(detachedSignatureData.AsString()))
				{
					ByteBuffer message = new ByteBuffer();

					message.Assign("Read deatched signature data from: \"");
					message.AppendString(detachedSignatureData.AsString(), detachedSignatureData.GetLength());
					message.Append("\"");
					LogInfo(message.AsString());
					message.Clear();
					PgpUtil.ReadFile(detachedSignatureData.AsString(), message);
					detachedSignatureData.CopyFrom(message);
				}

				LogVerbose("Checking if detached signature is ASCII armored or not");

				if (PgpUtil.IsArmorStart(detachedSignatureData.GetBytes()[0]))
				{
					LogVerbose("Detached signature is ASCII armored, starting to decode");
					armor.ReadArmor(detachedSignatureData, false);
					LogVerbose("ASCII armored decoding complete");
					if (armor.GetArmorType() != 5)
						throw new PgpException(119, "Not a signature message.");

					VerifyDetachedSignature(armor.GetDataBytes(), armor.GetDataCount());
				}
				else
				{
					LogVerbose("Detached signature is not ASCII armored");
					VerifyDetachedSignature(detachedSignatureData.GetBytes(), detachedSignatureData.GetLength());
				}
				detachedSignatureData.Clear();
			}
			else
			{
				armor.SetProgressListener(this);
				armor.StartReading(input, allowEmptyInput);
			}

			if (armor.GetArmorType() != 99)
			{
				LogVerbose("Starting to read message headers");
				for (int index = 0; index < armor.HeaderCount(); index++)
				{
					armorHeaders.Add(new ArmorHeader(armor.GetHeaderName(index), armor.GetHeaderValue(index)));
				}
				LogVerbose("Finished reading message headers");
			}
			if (recursiveDecryptMode == 0)
			{
				recursiveDecode = false;
				int count = armor.HeaderCount();

				for (int index = 0; index < count; index++)
				{
					ByteBuffer value = new ByteBuffer();

					value.Assign(armor.GetHeaderValue(index));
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
				if (armor.GetArmorType() != 99)
				{
					LogVerbose("Message is ASCII armored, starting to decode");
					if (armor.GetArmorType() == 6)
					{
						clearSigned = true;
						VerifyClearSignedStream(armor);
					}
					else if (armor.GetArmorType() == 5)
					{
						LogInfo("Warning: Not a signed message.");
					}
				}
			}

			if (!(detached || clearSigned))
			{
				PacketContext context = new PacketContext();

				LogInfo("Starting to read packets");
				ReadPackets((IArmorEncoder) armor, currentOperation == 8, currentOperation == 5 || currentOperation == 7, currentOperation == 6 || currentOperation == 7, context);
				LogInfo("Finished reading packets");
			}
		}

		/// <summary>
		/// Reads and processes the packets of a PGP message.
		/// </summary>
		/// <param name="stream">The stream to read packets from.</param>
		/// <param name="listOnly">True if only the recipients are listed, false otherwise.</param>
		/// <param name="decrypt">True if decrypting is required, false otherwise.</param>
		/// <param name="verify">True if verifying is required, false otherwise.</param>
		/// <param name="context">The hashes collected for the signatures.</param>
		private void ReadPackets(IArmorEncoder stream, bool listOnly, bool decrypt, bool verify, PacketContext context)
		{
			int state = 0;
			EntryList packets = new EntryList();
			EntryList signatures = new EntryList();
			byte[] buffer = new byte[131072];
			int count = 0;

			for (;;)
			{
				// 1. Read next packet

				count = packets.Count;

				LogVerbose("Reading next packet");
				BlockCodec.DecodeStream(stream, packets);

				// No new packet means the end of packets stream is reached
				if (packets.Count <= count)
				{
					LogVerbose("No more packets");
					break;
				}

				PacketBase packet = (PacketBase) packets[count];

				LogPacket(packet);

				// Assumes message type
				// 1. Encrypted
				// 2. Signed
				// 3. Compressed
				// 4. Literal
				// 5. One-pass signed
				if (state == 0)
				{
					int type = packet.GetPacketType();
					if (type == 1 || type == 3 || type == 9 || type == 18)
					{
						state = 1;
						LogInfo("Found encrypted packet");
					}
					else if (type == 2)
					{
						state = 2;
						LogInfo("Found signed packet");
					}
					else if (type == 4)
					{
						state = 5;
						LogInfo("Found one-pass signature packet");
					}
					else if (type == 8)
					{
						state = 3;
						LogInfo("Found compressed packet");
					}
					else if (type == 11)
					{
						state = 4;
						LogInfo("Found literal packet");
					}
					else if (type == 10)
					{
						LogInfo("Skip marker packet");
					}
					else
					{
						// Error condition.
						throw new PgpException(123, "Unknown PGP message type");
					}
				}

				// Automatically dispatch packets if needed
				switch (state)
				{
					// Encrypted
					case 1:
					{
						ByteBuffer keyId = new ByteBuffer();

						if (packet.GetPacketType() == 1)
						{
							PublicKeyEncSessionPacket sessionPacket = (PublicKeyEncSessionPacket) packet;

							keyId.Clear();
							PgpUtil.FormatKeyId(sessionPacket.GetKeyId(), 8, keyId);
							OnRecipientInfo(keyId.AsString(), PgpUtil.GetPublicKeyAlgorithmName(sessionPacket.GetPublicKeyAlgorithm()));
						}
						else if (packet.GetPacketType() == 9 || packet.GetPacketType() == 18)
						{
							if (listOnly)
							{
								return;
							}

							DecryptPacketStream(packet, packets, listOnly, decrypt, verify, context);
						}
					}
						break;
					// Signed or literal
					case 2:
					case 4:
					{
						if (packet.GetPacketType() == 11)
						{
							LogInfo("Starting to output message");
							DocumentSignature literal = (DocumentSignature) packet;

							if (recursiveDecode)
							{
								try
								{
									LogInfo("trying to recursive decode.");
									PacketContext innerContext = new PacketContext();

									ReadPackets((IArmorEncoder) literal, listOnly, decrypt, verify, innerContext);
								}
								catch (Exception)
								{
									LogInfo("Recursive decode fail, rolling back.");
									((IEncryptionStream) literal).Rewind();
								}
							}

							try
							{
								int read;

								do
								{
									read = literal.ReadBytes(buffer, 131072);
									if (read > 0)
									{
										if (verify)
										{
											if (context.Hashes.Count <= 0)
											{
												for (int hashIndex = 0; hashIndex < PgpUtil.GetSupportedHashIds().Length; hashIndex++)
												{
													context.HashIds.AppendByte(PgpUtil.GetSupportedHashIds()[hashIndex]);

													RsaCipher newHash = PgpUtil.CreateHash(PgpUtil.GetSupportedHashIds()[hashIndex]);

													context.Hashes.Add(newHash);
												}
											}

											try
											{
												for (int hashIndex = 0; hashIndex < context.Hashes.Count; hashIndex++)
												{
													RsaCipher hash = (RsaCipher) context.Hashes[hashIndex];

													PgpUtil.UpdateHash(hash, buffer, 0, read);
												}
											}
											catch (System.Security.Cryptography.CryptographicException cryptoError)
											{
												throw new PgpException(cryptoError);
											}
										}

										output.Write(buffer, 0, read);
									}
								} while (read >= 0);
							}
							catch (System.IO.IOException ioError)
							{
								// Error condition.
								throw new PgpException(ioError, 116, "Error writing data.");
							}

							fileName.Assign(literal.GetFileName());
							LogInfo("Finished outputting message");

							for (int index = 0; index < signatures.Count; index++)
							{
								LogInfo("Starting to verify message");
								SignaturePacket signature = (SignaturePacket) signatures[index];

								VerifyWithHashes(signature, context.HashIds, context.Hashes);
								LogInfo("Finished verifying message");
							}
							signatures.Clear();
						}
						else if (packet.GetPacketType() == 2)
						{
							if (verify)
							{
								if (context.PendingOnePass > 0)
								{
									// A One-Pass Signature packet was read before.
									LogInfo("Starting to verify message");
									context.PendingOnePass--;

									SignaturePacket signature = (SignaturePacket) packet;

									VerifyWithHashes(signature, context.HashIds, context.Hashes);
									LogInfo("Finished verifying message");
								}
								else
								{
									SignaturePacket signature = (SignaturePacket) packet;

									int hashAlgorithm = signature.GetHashAlgorithm();

									signatures.Add(packet);
									context.HashIds.AppendByte((byte) (hashAlgorithm & 0x00FF));

									RsaCipher hash = PgpUtil.CreateHash(hashAlgorithm);

									context.Hashes.Add(hash);
								}
							}
							else
							{
								ReportError(119, "A signature was detected, but not verified.");
							}
						}
					}
						break;
					// 	Compressed
					case 3:
					{
						if (packet.GetPacketType() == 8)
						{
							LogInfo("Starting to decompress message");
							ReadPackets((IArmorEncoder) (CompressedPacket) packet, listOnly, decrypt, verify, context);
							LogInfo("Finished decompressing message");
						}
					}
						break;
					// One-pass signed
					case 5:
					{
						LogInfo("Found One-pass signature, starting to compute hash");

						if (verify)
						{
							context.PendingOnePass++;

							FourChunk onePass = (FourChunk) packet;

							context.HashIds.AppendByte((byte) (onePass.GetHashAlgorithm() & 0x00FF));

							RsaCipher hash = PgpUtil.CreateHash(onePass.GetHashAlgorithm());

							context.Hashes.Add(hash);
						}
						state = 0;
					}
						break;
				}
			}

			// Error condition.
			if (context.PendingOnePass > 0 || signatures.Count > 0)
				throw new PgpException(134, "Unsupported signature structure.");
		}

		/// <summary>
		/// Decrypts an encrypted data packet while reading it.
		/// </summary>
		/// <param name="encrypted">The encrypted data packet.</param>
		/// <param name="packets">The packets read so far.</param>
		/// <param name="listOnly">True if only the recipients are listed, false otherwise.</param>
		/// <param name="decrypt">True if decrypting is required, false otherwise.</param>
		/// <param name="verify">True if verifying is required, false otherwise.</param>
		/// <param name="context">The hashes collected for the signatures.</param>
		private void DecryptPacketStream(PacketBase encrypted, EntryList packets, bool listOnly, bool decrypt, bool verify, PacketContext context)
		{
			ByteBuffer keyId = new ByteBuffer();
			SymmetricCipher sessionKey = new SymmetricCipher();
			byte algorithm = 0;
			int index = 0;

			while (sessionKey.GetLength() <= 0 && index < packets.Count)
			{
				PacketBase packet = (PacketBase) packets[index];

				if (packet.GetPacketType() == 1)
				{
					// Decrypt public key encrypted session key packet.
					PublicKeyEncSessionPacket sessionPacket = (PublicKeyEncSessionPacket) packet;

					keyId.Clear();
					PgpUtil.FormatKeyId(sessionPacket.GetKeyId(), 8, keyId);

					// Get key by keyid
					KeyEntry key = FindDecryptionKey(keyId.AsString(), false);

					if (key != null)
					{
						key.SetContext(this);
						key.DecryptSessionKey(sessionPacket);
						sessionKey.SetBytes(sessionPacket.GetSessionKey(), sessionPacket.GetSessionKeyLength());
						algorithm = sessionPacket.GetSymmetricAlgorithm();
					}
				}
				else if (packet.GetPacketType() == 3)
				{
					// Decrypt symmetric key encrypted session key packet.
					if (!PgpUtil.IsBlank(GetSignerId()))
					{
						SymmetricKeyEncSessionPacket passphrasePacket = (SymmetricKeyEncSessionPacket) packet;

						passphrasePacket.DecryptSessionKey(GetSignerId(), sessionKey);
						algorithm = passphrasePacket.GetAlgorithm();
					}
				}

				index++;
			}

			ByteBuffer message = new ByteBuffer();

			message.Assign("Symmetric algorithm is: ");
			message.Append(PgpUtil.GetSymmetricName(algorithm));
			LogInfo(message.AsString());

			index = 0;
			while (sessionKey.GetLength() <= 0 && index < packets.Count)
			{
				PacketBase packet = (PacketBase) packets[index];

				if (packet.GetPacketType() == 1)
				{
					// Decrypt public key encrypted session key packet.
					PublicKeyEncSessionPacket sessionPacket = (PublicKeyEncSessionPacket) packet;

					keyId.Clear();
					PgpUtil.FormatKeyId(sessionPacket.GetKeyId(), 8, keyId);

					// Get wild key by keyid
					KeyEntry key = FindDecryptionKey(keyId.AsString(), true);

					if (key != null)
					{
						key.SetContext(this);
						key.DecryptSessionKey(sessionPacket);
						sessionKey.SetBytes(sessionPacket.GetSessionKey(), sessionPacket.GetSessionKeyLength());
					}
				}

				index++;
			}

			// Error condition.
			if (sessionKey.GetLength() <= 0)
				throw new PgpException(130, "The required decryption key was not specified.");

			// Error condition.
			if (!PgpUtil.ContainsId(PgpUtil.GetSupportedSymmetricIds(), algorithm))
			{
				ByteBuffer error = new ByteBuffer();
				error.Assign("Unsupported symmetric algorithm: ");
				error.Append(PgpUtil.GetSymmetricName(algorithm));
				error.Append(".");

				// Error condition.
				throw new PgpException(125, error.AsString());
			}

			LogVerbose("Decrypted packets:");

			if (encrypted.GetPacketType() == 9)
			{
				// Error condition.
				if (requireIntegrityProtected)
					throw new PgpException(146, "Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet.");

				SymmetricEncDataPacket dataPacket = (SymmetricEncDataPacket) encrypted;

				dataPacket.Decrypt(sessionKey.GetBytes(), sessionKey.GetLength(), algorithm);
				ReadPackets((IArmorEncoder) dataPacket, listOnly, decrypt, verify, context);
			}
			else if (encrypted.GetPacketType() == 18)
			{
				SymmetricEncIntegrityPacket protectedPacket = (SymmetricEncIntegrityPacket) encrypted;

				protectedPacket.Decrypt(sessionKey.GetBytes(), sessionKey.GetLength(), algorithm);
				ReadPackets((IArmorEncoder) protectedPacket, listOnly, decrypt, verify, context);
				protectedPacket.VerifyIntegrity();
			}

			messageDecrypted = true;
		}

		/// <summary>
		/// Parses PGP clear signature message while reading it.
		/// </summary>
		/// <param name="armor">The parsed ASCII armored message.</param>
		private void VerifyClearSignedStream(ArmorStream armor)
		{
			ByteBuffer message = new ByteBuffer();
			ByteBuffer hashNames = new ByteBuffer();

			hashNames.Assign(armor.GetHashes());

			EntryList hashes = new EntryList();
			ByteBuffer hashIds = new ByteBuffer();

			if (hashNames.GetLength() > 0)
			{
				int end = 0;
				int start = 0;
				ByteBuffer name = new ByteBuffer();

				do
				{
					start = end;

					end = hashNames.IndexOf(",", start);
					end = end < 0 ? hashNames.GetLength() : end;

					name.SetFrom(hashNames.SliceFrom(start), end - start);
					name.Trim();
					hashIds.AppendByte(PgpUtil.GetHashId(name.AsString()));

					RsaCipher hash = PgpUtil.CreateHash(PgpUtil.GetHashId(name.AsString()));

					hashes.Add(hash);
					end++;
				} while (end <= hashNames.GetLength());
			}
			else
			{
				for (int index = 0; index < PgpUtil.GetSupportedHashIds().Length; index++)
				{
					hashIds.AppendByte(PgpUtil.GetSupportedHashIds()[index]);

					RsaCipher hash = PgpUtil.CreateHash(PgpUtil.GetSupportedHashIds()[index]);

					hashes.Add(hash);
				}
			}

			byte[] buffer = new byte[131072];
			ByteBuffer canonical = new ByteBuffer();
			ByteBuffer pending = new ByteBuffer();
			int read = 0;

			do
			{
				try
				{
					read = armor.ReadBytesInternal(buffer, 131072, true);

					if (read > 0)
					{
						canonical.Clear();
						PgpUtil.CanonicalizeText(buffer, read, false, canonical, pending);

						for (int index = 0; index < hashes.Count; index++)
						{
							RsaCipher hash = (RsaCipher) hashes[index];

							PgpUtil.UpdateHash(hash, canonical.GetBytes(), 0, canonical.GetLength());
						}

						output.Write(buffer, 0, read);
					}
					else
					{
						ByteBuffer rest = new ByteBuffer();
						PgpUtil.FinishCanonical(pending, rest);
						if (rest.GetLength() > 0)
						{
							for (int index = 0; index < hashes.Count; index++)
							{
								RsaCipher hash = (RsaCipher) hashes[index];

								PgpUtil.UpdateHash(hash, rest.GetBytes(), rest.GetLength());
							}
						}
					}
				}
				catch (System.IO.IOException ioError)
				{
					throw new PgpException(ioError, 116, "Error writing data.");
				}
				catch (System.Security.Cryptography.CryptographicException cryptoError)
				{
					throw new PgpException(cryptoError);
				}
			} while (read >= 0);

			ByteBuffer signatureData = new ByteBuffer();

			do
			{
				read = armor.ReadBytesInternal(buffer, 131072, false);
				if (read > 0)
				{
					signatureData.AppendBytes(buffer, read);
				}
			} while (read >= 0);

			EntryList packets = new EntryList();

			BlockCodec.DecodeBuffer(packets, signatureData.GetBytes(), signatureData.GetLength());
			message.Assign("Packets in clear signature: count = ");
			message.AppendNumber(packets.Count);
			LogVerbose(message.AsString());

			LogPackets(packets);

			for (int index = 0; index < packets.Count; index++)
			{
				PacketBase packet = (PacketBase) packets[index];

				if (packet.GetPacketType() == 2)
				{
					SignaturePacket signature = (SignaturePacket) packet;

					VerifyWithHashes(signature, hashIds, hashes);
				}
			}
		}

		/// <summary>
		/// Verify signature packet.
		/// </summary>
		/// <param name="signature">The signature packet to be verified.</param>
		/// <param name="hash">The hash value for the signature packet.</param>
		private void VerifySignature(SignaturePacket signature, RsaCipher hash)
		{
			// Local member variables.
			ByteBuffer keyId = new ByteBuffer();

			PgpUtil.FormatKeyId(signature.GetIssuerKeyId(), 8, keyId);
			OnSignatureInfo(keyId.AsString(), PgpUtil.GetHashName(signature.GetHashAlgorithm()), PgpUtil.GetPublicKeyAlgorithmName(signature.GetPublicKeyAlgorithm()));

			// 2 for key not found
			// 1 for verification failed
			// 0 for verification success
			int result = 2;

			// Get key by keyid
			KeyEntry key = FindVerificationKey(keyId.AsString());

			if (key != null)
			{
				bool valid = key.VerifySignature(signature, keyId.AsString(), hash);

				result = valid ? 0 : 1;

				if (valid && key.GetPublicKey().IsRevoked(keyId.AsString()))
				{
					result = 3;
				}
			}

			if (requireValidSignature)
			{
				// Error condition.
				if (result == 2)
					throw new PgpException(114, "The required signer key could not be found.");
				if (result == 1)
					throw new PgpException(119, "The signature could not be verified.");
			}

			OnSignatureResult(keyId.AsString(), result);
		}

		/// <summary>
		/// Verifies a detached signature against the input data, which is copied to the output.
		/// </summary>
		/// <param name="data">The detached signature.</param>
		/// <param name="length">The length of the detached signature.</param>
		private void VerifyDetachedSignature(byte[] data, int length)
		{
			EntryList packets = new EntryList();
			ByteBuffer message = new ByteBuffer();

			BlockCodec.DecodeBuffer(packets, data, length);
			message.Assign("Packets in detached signature: count = ");
			message.AppendNumber(packets.Count);
			LogVerbose(message.AsString());

			LogPackets(packets);

			EntryList hashes = new EntryList();

			for (int index = 0; index < packets.Count; index++)
			{
				PacketBase packet = (PacketBase) packets[index];

				if (packet.GetPacketType() == 2)
				{
					SignaturePacket signature = (SignaturePacket) packet;
					RsaCipher hash = PgpUtil.CreateHash(signature.GetHashAlgorithm());

					hashes.Add(hash);
				}
			}

			try
			{
				byte[] buffer = new byte[131072];
				bool hasData = false;
				int read = 0;

				while ((read = input.Read(buffer)) > 0)
				{
					hasData = true;

					for (int index = 0; index < hashes.Count; index++)
					{
						RsaCipher hash = (RsaCipher) hashes[index];

						PgpUtil.UpdateHash(hash, buffer, 0, read);
					}

					output.Write(buffer, 0, read);

					AdvanceProgress(read);
				}

				if (!allowEmptyInput && !hasData)
					throw new PgpException(141, PgpUtil.GetErrorText(141));
			}
			catch (System.IO.IOException ioError)
			{
				throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ioError));
			}
			catch (System.Security.Cryptography.CryptographicException cryptoError)
			{
				throw new PgpException(cryptoError);
			}

			int hashIndex = 0;

			for (int index = 0; index < packets.Count; index++)
			{
				PacketBase packet = (PacketBase) packets[index];

				if (packet.GetPacketType() == 2)
				{
					SignaturePacket signature = (SignaturePacket) packet;
					RsaCipher hash = (RsaCipher) hashes[hashIndex++];

					VerifySignature(signature, hash);
				}
			}
		}

		/// <summary>
		/// Decodes a PGP message held in memory.
		/// </summary>
		private void DecodeInMemory()
		{
			ByteBuffer data = new ByteBuffer();
			bool detached = false;

			if (!(detachedSignatureData == null || detachedSignatureData.GetLength() <= 0 || currentOperation != 6 && currentOperation != 7))
			{
				detached = true;
				LogInfo("Detached signature specified, starting to verify detached signature");

				if (PgpUtil.FileExists(detachedSignatureData.AsString()))
				{
					ByteBuffer message = new ByteBuffer();

					message.Assign("Read deatched signature data from: \"");
					message.AppendString(detachedSignatureData.AsString(), detachedSignatureData.GetLength());
					message.Append("\"");
					LogInfo(message.AsString());
					message.Clear();
					PgpUtil.ReadFile(detachedSignatureData.AsString(), message);
					detachedSignatureData.CopyFrom(message);
				}

				data.CopyFrom(detachedSignatureData);
				detachedSignatureData.Clear();
			}
			else
			{
				ReadAll(input, data);

				// Error condition.
				if (!allowEmptyInput && data.GetLength() <= 0)
					throw new PgpException(141, PgpUtil.GetErrorText(141));
			}

			if (data.GetLength() <= 0)
				return;

			armorHeaders.Clear();

			if (PgpUtil.IsArmorStart(data.GetBytes()[0]))
			{
				ArmorStream armor = new ArmorStream();

				LogInfo("Message is ASCII armored, starting to decode ASCII armor");
				armor.ReadArmor(data, false);
				data.SetBytes(armor.GetDataBytes(), armor.GetDataCount());

				for (int index = 0; index < armor.HeaderCount(); index++)
				{
					armorHeaders.Add(new ArmorHeader(armor.GetHeaderName(index), armor.GetHeaderValue(index)));
				}

				if (armor.GetArmorType() == 6)
				{
					OutputClearSigned(armor.GetSignedText(), armor.GetDataBytes(), armor.GetDataCount());
					return;
				}

				if (armor.GetArmorType() == 5)
				{
					if (detached)
					{
						VerifyDetachedSignature(armor.GetDataBytes(), armor.GetDataCount());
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

						value.Assign(armor.GetHeaderValue(index));
						if (value.IndexOf("PGP Command Line") >= 0)
						{
							recursiveDecode = true;
							LogVerbose("Found special Version header, will recursive decode the message.");
							break;
						}
					}
				}
			}
			else
			{
				if (detached)
				{
					VerifyDetachedSignature(data.GetBytes(), data.GetLength());
				}
			}

			EntryList packets = new EntryList();

			BlockCodec.DecodeBuffer(packets, data.GetBytes(), data.GetLength());

			LogInfo("Starting to decode packets");
			LogPackets(packets);

			ProcessPackets(packets, currentOperation == 8, currentOperation == 5 || currentOperation == 7, currentOperation == 6 || currentOperation == 7);
			LogInfo("Finished decoding packets");
		}

		/// <summary>
		/// Parses PGP underlying data and signature message.
		/// </summary>
		/// <param name="packets">The packets to parse.</param>
		/// <param name="listOnly">True if only the recipients are listed, false otherwise.</param>
		/// <param name="decrypt">True if decrypting is required, false otherwise.</param>
		/// <param name="verify">True if verifying is required, false otherwise.</param>
		private void ProcessPackets(EntryList packets, bool listOnly, bool decrypt, bool verify)
		{
			if (packets == null || packets.Count <= 0)
				return;

			// Local member variables.
			int state = 0;
			int start = 0;
			ByteBuffer message = new ByteBuffer();
			int index = 0;

			while (index <= packets.Count)
			{
				PacketBase packet = index < packets.Count ? (PacketBase) packets[index] : null;

				switch (state)
				{
				case 0:
				{
					if (packet == null)
					{
						return;
					}
					// Assumes message type
					// 1. Encrypted
					// 2. Signed
					// 3. Compressed
					// 4. Literal
					int type = packet.GetPacketType();
					if (type == 1 || type == 3 || type == 9 || type == 18)
					{
						state = 1;
						LogInfo("Found encrypted packet");
					}
					else if (type == 2 || type == 4)
					{
						state = 2;
						LogInfo("Found signed packet");
					}
					else if (type == 8)
					{
						state = 3;
						LogInfo("Found compressed packet");
					}
					else if (type == 11)
					{
						state = 4;
						LogInfo("Found literal packet");
					}
					else if (type == 10)
					{
						LogInfo("Skip marker packet");
					}
					else
					{
						// Error condition.
						throw new PgpException(123, "Unknown PGP message type");
					}
					// Revisits the packet in the new state
					if (state != 0)
					{
						start = index;
						index--;
					}
				}
					break;
				// Decrypts
				case 1:
				{
					if (packet == null || (packet.GetPacketType() != 1 && packet.GetPacketType() != 3 && packet.GetPacketType() != 9 && packet.GetPacketType() != 18))
					{
						if (listOnly || decrypt)
						{
							EntryList decrypted = new EntryList();

							LogInfo("Starting to decrypt message");
							DecryptPackets(packets, start, index, listOnly, decrypted);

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
						state = 0;
						index--;
					}
				}
					break;
				// Verifies
				case 2:
				{
					if (packet == null)
					{
						break;
					}

					LogInfo("Starting to verify message");
					// Checks for One-Pass Signature
					if (packet.GetPacketType() == 4)
					{
						if (verify)
						{
							DocumentSignature literal = null;
							int depth = 0;
							int position = index;

							for (; position < packets.Count; position++)
							{
								PacketBase candidate = (PacketBase) packets[position];

								if (candidate.GetPacketType() == 4)
								{
									depth++;
								}
								else if (candidate.GetPacketType() == 11)
								{
									literal = (DocumentSignature) candidate;
								}
								else if (candidate.GetPacketType() == 2)
								{
									depth--;
									if (depth == 0)
									{
										break;
									}
								}
							}

							// Error condition.
							if (literal == null || position >= packets.Count)
								throw new PgpException(134, "Unsupported signature structure.");

							VerifyLiteral((SignaturePacket) packets[position], literal);
							packets.RemoveAt(position);
							packets.RemoveAt(index);
							state = 0;
							index--;
						}
					}
					else if (packet.GetPacketType() == 2)
					{
						if (verify)
						{
							// Gets the possible literal packet.
							if (index + 1 < packets.Count)
							{
								PacketBase next = (PacketBase) packets[index + 1];

								if (next.GetPacketType() == 11)
								{
									DocumentSignature literal = (DocumentSignature) next;

									VerifyLiteral((SignaturePacket) packet, literal);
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
				// Decompresses
				case 3:
				{
					if (packet == null || packet.GetPacketType() != 8)
					{
						break;
					}
					EntryList decompressed = new EntryList();
					ByteBuffer data = new ByteBuffer();

					LogInfo("Starting to decompress message");
					((CompressedPacket) packet).Decompress(data);
					BlockCodec.DecodeBuffer(decompressed, data.GetBytes(), data.GetLength());

					message.Assign("Decompressed packets: count = ");
					message.AppendNumber(decompressed.Count);
					LogVerbose(message.AsString());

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
				// Outputs
				case 4:
				{
					if (packet == null || packet.GetPacketType() != 11)
					{
						break;
					}
					LogInfo("Starting to output message");
					DocumentSignature literal = (DocumentSignature) packet;
					bool writeOutput = true;
					if (recursiveDecode)
					{
						try
						{
							LogInfo("trying to recursive decode.");
							EntryList inner = new EntryList();

							BlockCodec.DecodeBuffer(inner, literal.GetData(), literal.GetDataLength());
							LogInfo("Starting to decode packets");
							LogPackets(packets);
							ProcessPackets(inner, listOnly, decrypt, verify);
							writeOutput = false;
						}
						catch (Exception)
						{
							LogInfo("Recursive decode finished.");
						}
					}
					if (writeOutput)
					{
						try
						{
							output.Write(literal.GetData(), 0, literal.GetDataLength());
						}
						catch (System.IO.IOException ioError)
						{
							throw new PgpException(ioError, 116, "Error writing data.");
						}
						fileName.Assign(literal.GetFileName());
						LogInfo("Finished outputing message");
					}
				}
					break;
				}

				index++;
			}
		}

		/// <summary>
		/// Verifies signature packet.
		/// </summary>
		/// <param name="signature">The signature.</param>
		/// <param name="hashIds">The list of available hash algorithms.</param>
		/// <param name="hashes">The hash list.</param>
		private void VerifyWithHashes(SignaturePacket signature, ByteBuffer hashIds, EntryList hashes)
		{
			int index = 0;

			while (index <= hashIds.GetLength())
			{
				if (index >= hashIds.GetLength())
				{
					throw new PgpException(119, "Cannot find hash value.");
				}

				if (signature.GetHashAlgorithm() == (hashIds.ByteAt(index) & 0x00FF))
				{
					RsaCipher hash = (RsaCipher) hashes[index];
					RsaCipher copy = PgpUtil.CloneHash(hash);

					VerifySignature(signature, copy);

					return;
				}

				index++;
			}
		}

		/// <summary>
		/// Verifies signature packet.
		/// </summary>
		/// <param name="signature">The signature.</param>
		/// <param name="literal">The signed literal data.</param>
		private void VerifyLiteral(SignaturePacket signature, DocumentSignature literal)
		{
			// Local member variables.
			RsaCipher hash = PgpUtil.CreateHash(signature.GetHashAlgorithm());

			try
			{
				PgpUtil.UpdateHash(hash, literal.GetData(), literal.GetDataLength());
			}
			catch (System.Security.Cryptography.CryptographicException cryptoError)
			{
				throw new PgpException(cryptoError);
			}

			VerifySignature(signature, hash);
		}

		/// <summary>
		/// Outputs the clear signature message.
		/// </summary>
		/// <param name="signedText">The signed text.</param>
		/// <param name="data">The signature packets.</param>
		/// <param name="length">The length of the signature packets.</param>
		private void OutputClearSigned(string signedText, byte[] data, int length)
		{
			ByteBuffer text = new ByteBuffer();
			ByteBuffer message = new ByteBuffer();

			PgpUtil.SetText(text, signedText);

			try
			{
				output.Write(text.GetBytes(), 0, text.GetLength());
			}
			catch (System.IO.IOException ioError)
			{
				throw new PgpException(ioError, 116, "Error writing data.");
			}

			EntryList packets = new EntryList();

			BlockCodec.DecodeBuffer(packets, data, length);
			message.Assign("Packets in clear signature: count = ");
			message.AppendNumber(packets.Count);
			LogVerbose(message.AsString());

			LogPackets(packets);

			ByteBuffer canonical = new ByteBuffer();
			DocumentSignature literal = new DocumentSignature();

			PgpUtil.FinishCanonical(text, canonical);
			literal.SetData(canonical.GetBytes(), canonical.GetLength());
			literal.SetFormat(116);

			for (int index = 0; index < packets.Count; index++)
			{
				PacketBase packet = (PacketBase) packets[index];

				if (packet.GetPacketType() == 2)
				{
					SignaturePacket signature = (SignaturePacket) packet;

					VerifyLiteral(signature, literal);
				}
			}
		}

		/// <summary>
		/// Decrypts the encrypted packets of a message held in memory.
		/// </summary>
		/// <param name="packets">The packets to parse.</param>
		/// <param name="start">The starting index.</param>
		/// <param name="end">The stopping index.</param>
		/// <param name="listOnly">True if only the recipients are listed, false otherwise.</param>
		/// <param name="result">The output packet list.</param>
		private void DecryptPackets(EntryList packets, int start, int end, bool listOnly, EntryList result)
		{
			// Local member variables.
			ByteBuffer keyId = new ByteBuffer();

			for (int index = start; index < end; index++)
			{
				PacketBase packet = (PacketBase) packets[index];

				if (packet.GetPacketType() == 1)
				{
					PublicKeyEncSessionPacket sessionPacket = (PublicKeyEncSessionPacket) packet;

					keyId.Clear();
					PgpUtil.FormatKeyId(sessionPacket.GetKeyId(), 8, keyId);
					OnRecipientInfo(keyId.AsString(), PgpUtil.GetPublicKeyAlgorithmName(sessionPacket.GetPublicKeyAlgorithm()));
				}
			}

			if (listOnly)
			{
				return;
			}

			SymmetricCipher sessionKey = new SymmetricCipher();
			byte algorithm = 0;

			int position = start;

			while (sessionKey.GetLength() <= 0 && position < end)
			{
				PacketBase packet = (PacketBase) packets[position];

				if (packet.GetPacketType() == 1)
				{
					// Decrypt public key encrypted session key packet.
					PublicKeyEncSessionPacket sessionPacket = (PublicKeyEncSessionPacket) packet;

					keyId.Clear();
					PgpUtil.FormatKeyId(sessionPacket.GetKeyId(), 8, keyId);

					// Get key by keyid
					KeyEntry key = FindDecryptionKey(keyId.AsString(), false);

					if (key != null)
					{
						key.SetContext(this);
						key.DecryptSessionKey(sessionPacket);
						sessionKey.SetBytes(sessionPacket.GetSessionKey(), sessionPacket.GetSessionKeyLength());
						algorithm = sessionPacket.GetSymmetricAlgorithm();
					}
				}
				else if (packet.GetPacketType() == 3)
				{
					// Decrypt symmetric key encrypted session key packet.
					if (!PgpUtil.IsBlank(GetSignerId()))
					{
						SymmetricKeyEncSessionPacket passphrasePacket = (SymmetricKeyEncSessionPacket) packet;

						passphrasePacket.DecryptSessionKey(GetSignerId(), sessionKey);
						algorithm = passphrasePacket.GetAlgorithm();
					}
				}

				position++;
			}

			ByteBuffer message = new ByteBuffer();

			message.Assign("Symmetric algorithm is: ");
			message.Append(PgpUtil.GetSymmetricName(algorithm));

			LogInfo(message.AsString());

			position = start;
			while (sessionKey.GetLength() <= 0 && position < end)
			{
				PacketBase packet = (PacketBase) packets[position];

				if (packet.GetPacketType() == 1)
				{
					// Decrypt public key encrypted session key packet.
					PublicKeyEncSessionPacket sessionPacket = (PublicKeyEncSessionPacket) packet;

					keyId.Clear();
					PgpUtil.FormatKeyId(sessionPacket.GetKeyId(), 8, keyId);

					// Get wild key by keyid
					KeyEntry key = FindDecryptionKey(keyId.AsString(), true);

					if (key != null)
					{
						key.SetContext(this);
						key.DecryptSessionKey(sessionPacket);
						sessionKey.SetBytes(sessionPacket.GetSessionKey(), sessionPacket.GetSessionKeyLength());
					}
				}

				position++;
			}

			// Error condition.
			if (sessionKey.GetLength() <= 0)
				throw new PgpException(130, "The required decryption key was not specified.");

			// Error condition.
			if (!PgpUtil.ContainsId(PgpUtil.GetSupportedSymmetricIds(), algorithm))
			{
				ByteBuffer error = new ByteBuffer();
				error.Assign("Unsupported symmetric algorithm: ");
				error.Append(PgpUtil.GetSymmetricName(algorithm));
				error.Append(".");

				throw new PgpException(125, error.AsString());
			}

			LogVerbose("Decrypted packets:");
			ByteBuffer decrypted = new ByteBuffer();

			for (position = start; position < end; position++)
			{
				PacketBase packet = (PacketBase) packets[position];

				decrypted.Clear();

				if (packet.GetPacketType() == 9)
				{
					// Error condition.
					if (requireIntegrityProtected)
						throw new PgpException(146, "Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet.");

					SymmetricEncDataPacket dataPacket = (SymmetricEncDataPacket) packet;

					dataPacket.DecryptTo(sessionKey.GetBytes(), sessionKey.GetLength(), algorithm, decrypted);
				}
				else if (packet.GetPacketType() == 18)
				{
					SymmetricEncIntegrityPacket protectedPacket = (SymmetricEncIntegrityPacket) packet;

					protectedPacket.DecryptTo(sessionKey.GetBytes(), sessionKey.GetLength(), algorithm, decrypted);
					protectedPacket.VerifyIntegrity();
				}

				if (decrypted.GetLength() > 0)
				{
					BlockCodec.DecodeBuffer(result, decrypted.GetBytes(), decrypted.GetLength());
				}
			}

			messageDecrypted = true;

			LogPackets(result);
		}

		/// <summary>
		/// Builds and outputs PGP message while reading the input.
		/// </summary>
		private void EncodeStreaming()
		{
			bool signing = currentOperation == 3 || currentOperation == 4;

			// Clear signed message
			if (signing && clearSign)
			{
				LogInfo("Clear signature selected, encryption and compression will be ignored");
				ClearSignStreaming();
				return;
			}

			// Detached signature
			if (signing && detachedSignature)
			{
				EncodeInMemory();
				return;
			}

			ArmorStream armor = new ArmorStream();

			CopyHeaders(armor);

			armor.SetWrapLines(splitHeaders);
			armor.SetArmorType(GetAsciiArmor() ? 0 : 99);
			armor.StartWriting(output);

			bool compressing = PgpUtil.GetCompressionId(GetCompressionMethod()) != 0;
			bool encrypting = currentOperation == 2 || currentOperation == 4;

			// Error condition.
			if (encrypting && PgpUtil.GetSymmetricId(GetDefaultEncryptionAlgorithm()) == 0)
				encrypting = false;

			IArmorDecoder target = armor;
			ByteBuffer message = new ByteBuffer();
			SymmetricEncDataPacket dataPacket = new SymmetricEncDataPacket();
			SymmetricEncIntegrityPacket protectedPacket = new SymmetricEncIntegrityPacket();
			CompressedPacket compressed = new CompressedPacket();

			if (encrypting)
			{
				message.Assign("Starting to encrypt, encryption algorithm is ");
				message.Append(GetEncryptionAlgorithm());
				LogInfo(message.AsString());

				if (useIntegrityProtection)
				{
					protectedPacket.SetOutput(target);
					InitEncryption(target, (IEncryptionStream) protectedPacket);
					target = protectedPacket;
				}
				else
				{
					dataPacket.SetOutput(target);
					InitEncryption(target, (IEncryptionStream) dataPacket);
					target = dataPacket;
				}
			}

			if (compressing)
			{
				message.Assign("Starting to compress, compression algorithm is ");
				message.Append(GetCompressionMethod());
				LogInfo(message.AsString());

				compressed.SetOutput(target);
				compressed.SetLevel(compressionLevel);
				compressed.SetAlgorithm(PgpUtil.GetCompressionId(GetCompressionMethod()));
				LogPacket(compressed);
				target = compressed;
			}
			EntryList keys = signingKeys;
			RsaCipher hash = null;
			if (signing) // One-Pass Signature packet for signing operations.
			{
				message.Assign("Starting one pass signature, signing algorithm is ");
				message.Append(GetSignHashAlgorithm());
				LogInfo(message.AsString());

				byte hashId = PgpUtil.GetHashId(GetSignHashAlgorithm());

				if (!PgpUtil.ContainsId(PgpUtil.GetSupportedHashIds(), hashId))
				{
					ByteBuffer error = new ByteBuffer();

					error.Assign("Unsupported signing algorithm: ");
					error.Append(GetSignHashAlgorithm());
					error.Append(".");

					throw new PgpException(126, error.AsString());
				}

				ByteBuffer encoded = new ByteBuffer();
				EntryList onePassPackets = new EntryList();

				hash = PgpUtil.CreateHash(hashId);

				BuildSignatures(hash, keys, onePassPackets, true, false);
				LogPackets(onePassPackets);
				BlockCodec.EncodeList(onePassPackets, encoded);
				target.Write(encoded.GetBytes(), encoded.GetLength());
			}

			// Literal Data packet.
			LogInfo("Starting to write PGPLiteralDataPacket");
			DocumentSignature literal = new DocumentSignature();

			if (fileName.GetLength() > 0)
			{
				literal.SetFileName(fileName.AsString());
			}
			else if (inputFilePath.GetLength() > 0)
			{
				PgpUtil.GetFileName(inputFilePath.AsString(), fileName);
				literal.SetFileName(fileName.AsString());
			}

			literal.SetOutput(target);
			LogPacket(literal);

			int read = 0;
			byte[] buffer = new byte[131072];
			bool hasData = false;

			do
			{
				try
				{
					read = input.Read(buffer, 0, 131072);
				}
				catch (System.IO.IOException ioError)
				{
					throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ioError));
				}

				if (read > 0)
				{
					hasData = true;
					literal.Write(buffer, read);

					if (signing)
					{
						try
						{
							PgpUtil.UpdateHash(hash, buffer, read);
						}
						catch (System.Security.Cryptography.CryptographicException cryptoError)
						{
							throw new PgpException(cryptoError);
						}
					}
				}

				AdvanceProgress(read);
			} while (read >= 0);

			// Error condition.
			if (!allowEmptyInput && !hasData)
				throw new PgpException(141, PgpUtil.GetErrorText(141));

			literal.FinishWriting(false);
			LogInfo("Finished writing PGPLiteralDataPacket");

			if (signing)
			{
				message.Assign("Starting signing, signing algorithm is ");
				message.Append(GetSignHashAlgorithm());
				LogInfo(message.AsString());

				ByteBuffer encoded = new ByteBuffer();
				EntryList signatures = new EntryList();

				BuildSignatures(hash, keys, signatures, false, true);
				LogPackets(signatures);
				BlockCodec.EncodeList(signatures, encoded);
				target.Write(encoded.GetBytes(), encoded.GetLength());
				LogInfo("Finished signing");
			}

			target.FinishWriting(true);

			if (compressing)
			{
				LogInfo("Finished compressing data");
			}
			if (encrypting)
			{
				LogInfo("Finished encrypting data");
			}
		}

		/// <summary>
		/// Writes the session key packets and prepares the encryption.
		/// </summary>
		/// <param name="stream">The stream the session key packets are written to.</param>
		/// <param name="encryptor">The encrypted data stream.</param>
		private void InitEncryption(IArmorDecoder stream, IEncryptionStream encryptor)
		{
			byte algorithm = PgpUtil.GetSymmetricId(GetEncryptionAlgorithm());

			if (algorithm != 0)
			{
				// Error condition.
				if (!PgpUtil.ContainsId(PgpUtil.GetSupportedSymmetricIds(), algorithm))
				{
					ByteBuffer error = new ByteBuffer();

					error.Assign("Unsupported symmetric algorithm: ");
					error.Append(GetEncryptionAlgorithm());
					error.Append(".");

					throw new PgpException(125, error.AsString());
				}

				SymmetricCipher sessionKey = new SymmetricCipher();
				EntryList sessionPackets = new EntryList();

				BuildSessionKeyPackets(sessionPackets, sessionKey);
				LogPackets(sessionPackets);

				ByteBuffer encoded = new ByteBuffer();

				BlockCodec.EncodeList(sessionPackets, encoded);
				stream.Write(encoded.GetBytes(), encoded.GetLength());

				if (useIntegrityProtection)
				{
					((SymmetricEncIntegrityPacket) encryptor).PrepareEncrypt(sessionKey.GetBytes(), sessionKey.GetLength(), algorithm);
				}
				else
				{
					((SymmetricEncDataPacket) encryptor).PrepareEncrypt(sessionKey.GetBytes(), sessionKey.GetLength(), algorithm);
				}
			}
		}

		/// <summary>
		/// Builds and outputs a clear signed message while reading the input.
		/// </summary>
		private void ClearSignStreaming()
		{
			// Local member variables.
			byte hashId = PgpUtil.GetHashId(GetSignHashAlgorithm());

			// Error condition.
			if (!PgpUtil.ContainsId(PgpUtil.GetSupportedHashIds(), hashId))
			{
				ByteBuffer error = new ByteBuffer();

				error.Assign("Unsupported signing algorithm: ");
				error.Append(GetSignHashAlgorithm());
				error.Append(".");

				throw new PgpException(126, error.AsString());
			}

			ArmorStream armor = new ArmorStream();

			CopyHeaders(armor);
			armor.SetArmorType(6);

			armor.AddHash(GetSignHashAlgorithm());

			RsaCipher hash = PgpUtil.CreateHash(hashId);

			armor.StartWriting(output);
			LogInfo("Starting to write message");

			int read = 0;
			byte[] buffer = new byte[131072];
			bool hasData = false;
			ByteBuffer canonical = new ByteBuffer();
			ByteBuffer converted = new ByteBuffer();
			ByteBuffer pending = new ByteBuffer();

			do
			{
				try
				{
					read = input.Read(buffer, 0, 131072);
				}
				catch (System.IO.IOException ioError)
				{
					throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ioError));
				}

				if (read > 0)
				{
					hasData = true;

					armor.WriteBytesInternal(buffer, read, true);

					try
					{
						canonical.Clear();
						converted.Clear();

						PgpUtil.ConvertLineEnds(buffer, read, converted);
						PgpUtil.CanonicalizeText(converted.GetBytes(), converted.GetLength(), false, canonical, pending);
						PgpUtil.UpdateHash(hash, canonical.GetBytes(), canonical.GetLength());
					}
					catch (System.Security.Cryptography.CryptographicException cryptoError)
					{
						throw new PgpException(cryptoError);
					}
				}
				else
				{
					ByteBuffer rest = new ByteBuffer();

					converted.Clear();

					PgpUtil.ConvertLineEnds(pending.GetBytes(), pending.GetLength(), converted);
					PgpUtil.FinishCanonical(converted, rest);
					if (rest.GetLength() > 0)
					{
						try
						{
							PgpUtil.UpdateHash(hash, rest.GetBytes(), rest.GetLength());
						}
						catch (System.Security.Cryptography.CryptographicException cryptoError)
						{
							throw new PgpException(cryptoError);
						}
					}
				}

				AdvanceProgress(read);
			} while (read >= 0);

			// Error condition.
			if (!allowEmptyInput && !hasData)
				throw new PgpException(141, PgpUtil.GetErrorText(141));

			LogInfo("Finished writing message");

			ByteBuffer message = new ByteBuffer();

			message.Assign("Starting signing, signing algorithm is ");
			message.Append(GetSignHashAlgorithm());
			LogInfo(message.AsString());

			EntryList keys = signingKeys;
			EntryList signatures = new EntryList();

			BuildSignatures(hash, keys, signatures, false, true);

			LogInfo("Finished signing");

			ByteBuffer encoded = new ByteBuffer();

			BlockCodec.EncodeList(signatures, encoded);
			armor.Write(encoded.GetBytes(), encoded.GetLength());
			armor.FinishWriting(true);
		}

		/// <summary>
		/// Builds signature packets.
		/// </summary>
		/// <param name="hash">The hash of the signed data.</param>
		/// <param name="keys">The keys used to sign data.</param>
		/// <param name="result">The signature output.</param>
		/// <param name="onePass">True to build One-Pass Signature packets.</param>
		/// <param name="done">True to build the final signature packets.</param>
		private void BuildSignatures(RsaCipher hash, EntryList keys, EntryList result, bool onePass, bool done)
		{
			// Error condition.
			if (!onePass && !done)
				return;

			// Error condition.
			if (onePass && done)
				throw new PgpException(508, "Unexpected error condition.");

			byte hashId = PgpUtil.GetHashId(GetSignHashAlgorithm());

			int count = 0;

			for (int keyIndex = 0; keyIndex < keys.Count; keyIndex++)
			{
				KeyEntry key = (KeyEntry) keys[keyIndex];

				if (!key.HasSecretKey())
					continue;

				count++;

				if (onePass)
				{
					for (int index = 0; index < result.Count; index++)
					{
						PacketBase packet = (PacketBase) result[index];

						if (packet.GetPacketType() == 4)
						{
							FourChunk previous = (FourChunk) packet;

							previous.SetNested(true);
						}
					}

					FourChunk onePassPacket = new FourChunk();

					key.BuildOnePassSignature(hashId, onePassPacket, keySelectionMethod);
					result.Add(onePassPacket);
				}

				if (done)
				{
					SignaturePacket signature = new SignaturePacket();
					RsaCipher copy = PgpUtil.CloneHash(hash);

					key.SetContext(this);
					key.Sign(copy, hashId, signature, keySelectionMethod, forceV3Signature);
					result.Add(signature);
				}
			}

			// Error condition.
			if (count == 0)
				throw new PgpException(120, "A signing key was not specified.");
		}

		/// <summary>
		/// Builds and outputs PGP message in memory.
		/// </summary>
		private void EncodeInMemory()
		{
			bool signing = currentOperation == 3 || currentOperation == 4;

			// Clear signed message
			if (signing && clearSign)
			{
				LogInfo("Clear signature selected, encryption and compression will be ignored");
				ClearSignInMemory();
				return;
			}

			EntryList packets = new EntryList();

			// Detached signature
			if (detachedSignature)
			{
				LogInfo("Detached signature selected, encryption and compression will be ignored");
				BuildDetachedSignatures(packets);
			}
			else
			{
				bool compressing = PgpUtil.GetCompressionId(GetCompressionMethod()) != 0;
				bool encrypting = currentOperation == 2 || currentOperation == 4;

				// Error condition.
				if (encrypting && PgpUtil.GetSymmetricId(GetDefaultEncryptionAlgorithm()) == 0)
					encrypting = false;

				DocumentSignature literal = new DocumentSignature();
				ByteBuffer data = new ByteBuffer();

				LogInfo("Starting to build PGPLiteralDataPacket");
				ReadAll(input, data);

				// Error condition.
				if (!allowEmptyInput && data.GetLength() <= 0)
					throw new PgpException(141, PgpUtil.GetErrorText(141));

				if (fileName.GetLength() > 0)
				{
					literal.SetFileName(fileName.AsString());
				}
				else if (inputFilePath.GetLength() > 0)
				{
					PgpUtil.GetFileName(inputFilePath.AsString(), fileName);
					literal.SetFileName(fileName.AsString());
				}
				literal.SetData(data.GetBytes(), data.GetLength());
				LogPacket(literal);
				LogInfo("Finished building PGPLiteralDataPacket");

				ByteBuffer message = new ByteBuffer();

				if (signing)
				{
					message.Assign("Starting signing, signing algorithm is ");
					message.Append(GetSignHashAlgorithm());
					LogInfo(message.AsString());

					packets.Clear();

					SignLiteral(literal, packets);
					LogPackets(packets);

					LogInfo("Finished signing");
				}
				else
				{
					packets.Add(literal);
				}

				if (compressing)
				{
					message.Assign("Starting to compress, compression algorithm is ");
					message.Append(GetCompressionMethod());
					LogInfo(message.AsString());

					CompressedPacket compressed = new CompressedPacket();
					ByteBuffer encoded = new ByteBuffer();

					compressed.SetLevel(compressionLevel);
					compressed.SetAlgorithm(PgpUtil.GetCompressionId(GetCompressionMethod()));

					BlockCodec.EncodeList(packets, encoded);

					compressed.SetData(encoded.GetBytes(), encoded.GetLength());

					packets.Clear();
					packets.Add(compressed);
					LogPackets(packets);

					LogInfo("Finished compressing data");
				}

				if (encrypting)
				{
					message.Assign("Starting to encrypt, encryption algorithm is ");
					message.Append(GetEncryptionAlgorithm());
					LogInfo(message.AsString());

					EncryptPackets(packets);
					LogPackets(packets);

					LogInfo("Finished encrypting data");
				}
			}

			LogInfo("Starting to write output");
			LogPackets(packets);

			ByteBuffer result = new ByteBuffer();

			BlockCodec.EncodeList(packets, result);
			packets.Clear();

			if (GetAsciiArmor())
			{
				ArmorStream armor = new ArmorStream();

				CopyHeaders(armor);
				armor.SetWrapLines(splitHeaders);
				armor.SetArmorType(detachedSignature ? 5 : 0);
				armor.AddData(result.GetBytes(), result.GetLength());
				result.Clear();
				armor.WriteArmor(result);
			}

			try
			{
				output.Write(result.GetBytes(), 0, result.GetLength());
			}
			catch (System.IO.IOException ioError)
			{
				ByteBuffer error = new ByteBuffer();

				error.Assign("An I/O exception has occurred: ");
				error.Append(PgpException.Describe(ioError));
				throw new PgpException(116, error.AsString());
			}
			LogInfo("Finished writing output");
		}

		/// <summary>
		/// Adds the stored headers to the armored output.
		/// </summary>
		/// <param name="armor">The armored output.</param>
		private void CopyHeaders(ArmorStream armor)
		{
			for (int index = 0; index < armorHeaders.Count; index++)
			{
				ArmorHeader header = (ArmorHeader) armorHeaders[index];

				string name = header.GetName();
				string value = header.GetValue();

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
		/// Builds detached signature packets.
		/// </summary>
		/// <param name="result">The packet list.</param>
		private void BuildDetachedSignatures(EntryList result)
		{
			byte hashId = PgpUtil.GetHashId(GetSignHashAlgorithm());

			// Error condition.
			if (!PgpUtil.ContainsId(PgpUtil.GetSupportedHashIds(), hashId))
			{
				ByteBuffer error = new ByteBuffer();
				error.Assign("Unsupported signing algorithm: ");
				error.Append(GetSignHashAlgorithm());
				error.Append(".");

				throw new PgpException(126, error.AsString());
			}

			EntryList keys = signingKeys;
			int count = 0;
			EntryList hashes = new EntryList();
			ByteBuffer usable = new ByteBuffer();

			for (int index = 0; index < keys.Count; index++)
			{
				KeyEntry key = (KeyEntry) keys[index];

				if (key.HasSecretKey())
				{
					RsaCipher hash = PgpUtil.CreateHash(hashId);

					usable.AppendByte((byte) 1);
					hashes.Add(hash);
					count++;
				}
				else
				{
					hashes.Add(null);
					usable.AppendByte((byte) 0);
				}
			}

			// Error condition.
			if (count == 0)
				throw new PgpException(120, "A signing key was not specified.");

			try
			{
				byte[] buffer = new byte[131072];
				bool hasData = false;
				int read = 0;

				while ((read = input.Read(buffer)) > 0)
				{
					hasData = true;

					for (int index = 0; index < hashes.Count; index++)
					{
						if (usable.ByteAt(index) == 0 || hashes[index] == null)
						{
							continue;
						}
						RsaCipher hash = (RsaCipher) hashes[index];

						PgpUtil.UpdateHash(hash, buffer, 0, read);
					}

					AdvanceProgress(read);
				}
				if (!allowEmptyInput && !hasData)
					throw new PgpException(141, PgpUtil.GetErrorText(141));
			}
			catch (System.IO.IOException ioError)
			{
				throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ioError));
			}
			catch (System.Security.Cryptography.CryptographicException cryptoError)
			{
				throw new PgpException(cryptoError);
			}

			for (int index = 0; index < keys.Count; index++)
			{
				KeyEntry key = (KeyEntry) keys[index];

				if (key.HasSecretKey())
				{
					SignaturePacket signature = new SignaturePacket();

					key.SetContext(this);
					key.Sign((RsaCipher) hashes[index], hashId, signature, keySelectionMethod, forceV3Signature);
					result.Add(signature);
				}
			}
		}

		/// <summary>
		/// Builds and outputs a clear signed message in memory.
		/// </summary>
		/// <exception cref="PgpException">Thrown when error conditions such as
		///           unsupported signing algorithm, missing key, etc., occurred.</exception>
		private void ClearSignInMemory()
		{
			ByteBuffer text = new ByteBuffer();
			ByteBuffer canonical = new ByteBuffer();
			ByteBuffer converted = new ByteBuffer();
			DocumentSignature literal = new DocumentSignature();

			ReadAll(input, text);
			PgpUtil.ConvertLineEnds(text.GetBytes(), text.GetLength(), converted);
			PgpUtil.FinishCanonical(converted, canonical);

			// Error condition.
			if (!allowEmptyInput && canonical.GetLength() <= 0)
				throw new PgpException(141, PgpUtil.GetErrorText(141));

			literal.SetData(canonical.GetBytes(), canonical.GetLength());
			literal.SetFormat(116);

			EntryList signatures = new EntryList();
			EntryList packets = new EntryList();

			SignLiteral(literal, packets);

			for (int index = 0; index < packets.Count; index++)
			{
				PacketBase packet = (PacketBase) packets[index];

				if (packet.GetPacketType() == 2)
				{
					signatures.Add(packet);
				}
			}
			ArmorStream armor = new ArmorStream();
			ByteBuffer signedText = new ByteBuffer();
			ByteBuffer armored = new ByteBuffer();

			CopyHeaders(armor);
			armor.SetArmorType(6);

			PgpUtil.AppendText(signedText, text.GetBytes(), 0, text.GetLength());
			armor.AddSignedText(signedText.AsString());
			armor.AddHash(GetSignHashAlgorithm());

			converted.Clear();
			BlockCodec.EncodeList(signatures, converted);
			armor.AddData(converted.GetBytes(), converted.GetLength());
			armor.WriteArmor(armored);

			try
			{
				output.Write(armored.GetBytes(), 0, armored.GetLength());
			}
			catch (System.IO.IOException ioError)
			{
				ByteBuffer error = new ByteBuffer();

				error.Assign("An I/O exception has occurred: ");
				error.Append(PgpException.Describe(ioError));
				throw new PgpException(ioError, 116, error.AsString());
			}
		}

		/// <summary>
		/// Signs a literal packet, adding it and its signature packets to the packet list.
		/// </summary>
		/// <param name="literal">The literal packet.</param>
		/// <param name="packets">The packet list.</param>
		private void SignLiteral(DocumentSignature literal, EntryList packets)
		{
			byte hashId = PgpUtil.GetHashId(GetSignHashAlgorithm());

			// Error condition.
			if (!PgpUtil.ContainsId(PgpUtil.GetSupportedHashIds(), hashId))
			{
				ByteBuffer error = new ByteBuffer();

				error.Assign("Unsupported signing algorithm: ");
				error.Append(GetSignHashAlgorithm());
				error.Append(".");

				throw new PgpException(126, error.AsString());
			}

			EntryList keys = signingKeys;
			int count = 0;

			packets.Add(literal);

			for (int keyIndex = 0; keyIndex < keys.Count; keyIndex++)
			{
				KeyEntry key = (KeyEntry) keys[keyIndex];

				if (key.HasSecretKey())
				{
					FourChunk onePass = new FourChunk();

					key.BuildOnePassSignature(hashId, onePass, keySelectionMethod);

					RsaCipher hash = PgpUtil.CreateHash(hashId);

					try
					{
						PgpUtil.UpdateHash(hash, literal.GetData(), literal.GetDataLength());
					}
					catch (System.Security.Cryptography.CryptographicException cryptoError)
					{
						throw new PgpException(cryptoError);
					}

					SignaturePacket signature = new SignaturePacket();

					key.SetContext(this);
					key.Sign(hash, hashId, signature, keySelectionMethod, forceV3Signature);
					count++;

					for (int index = 0; index < packets.Count; index++)
					{
						PacketBase packet = (PacketBase) packets[index];

						if (packet.GetPacketType() == 4)
						{
							FourChunk previous = (FourChunk) packet;

							previous.SetNested(true);
						}
						else if (packet.GetPacketType() == 11)
						{
							packets.InsertAt(signature, index + 1);
							packets.InsertAt(onePass, index);
							break;
						}
					}
				}
			}

			// Error condition.
			if (count == 0)
				throw new PgpException(120, "A signing key was not specified.");
		}

		/// <summary>
		/// Replaces the packets with their encrypted form.
		/// </summary>
		/// <param name="packets">The packet list.</param>
		/// <exception cref="PgpException">Thrown when error conditions such as
		///           unsupported symmetric algorithm, missing key, etc., occurred.</exception>
		private void EncryptPackets(EntryList packets)
		{
			byte algorithm = PgpUtil.GetSymmetricId(GetEncryptionAlgorithm());

			if (algorithm != 0)
			{
				// Error condition.
				if (!PgpUtil.ContainsId(PgpUtil.GetSupportedSymmetricIds(), algorithm))
				{
					ByteBuffer error = new ByteBuffer();

					error.Assign("Unsupported symmetric algorithm: ");
					error.Append(GetEncryptionAlgorithm());
					error.Append(".");

					throw new PgpException(125, error.AsString());
				}

				ByteBuffer encoded = new ByteBuffer();

				BlockCodec.EncodeList(packets, encoded);
				packets.Clear();

				SymmetricCipher sessionKey = new SymmetricCipher();

				BuildSessionKeyPackets(packets, sessionKey);

				if (useIntegrityProtection)
				{
					SymmetricEncIntegrityPacket protectedPacket = new SymmetricEncIntegrityPacket();

					protectedPacket.EncryptTo(sessionKey.GetBytes(), sessionKey.GetLength(), algorithm, encoded.GetBytes(), encoded.GetLength());
					packets.Add(protectedPacket);
				}
				else
				{
					SymmetricEncDataPacket dataPacket = new SymmetricEncDataPacket();

					dataPacket.EncryptTo(sessionKey.GetBytes(), sessionKey.GetLength(), algorithm, encoded.GetBytes(), encoded.GetLength());
					packets.Add(dataPacket);
				}
			}
		}

		/// <summary>
		/// Builds the session key packets.
		/// </summary>
		/// <param name="packets">The packet list.</param>
		/// <param name="sessionKey">The session key.</param>
		/// <exception cref="PgpException">Thrown when error conditions such as
		///           missing key, etc., occurred.</exception>
		private void BuildSessionKeyPackets(EntryList packets, SymmetricCipher sessionKey)
		{
			// Local member variables.
			byte algorithm = PgpUtil.GetSymmetricId(GetEncryptionAlgorithm());

			if (!PgpUtil.IsBlank(GetSignerId()))
			{
				SymmetricKeyEncSessionPacket passphrasePacket = new SymmetricKeyEncSessionPacket();
				passphrasePacket.SetAlgorithm(algorithm);
				passphrasePacket.DecryptSessionKey(GetSignerId(), sessionKey);
				packets.Add(passphrasePacket);
			}
			else
			{
				int keyLength = PgpUtil.GetKeySizeBits(algorithm) / 8;

				sessionKey.Clear();
				PgpUtil.FillRandom(sessionKey, keyLength);

				EntryList keys = encryptionKeys;
				int count = 0;

				for (int index = 0; index < keys.Count; index++)
				{
					KeyEntry key = (KeyEntry) keys[index];

					if (key.HasPublicKey() || key.HasSecretKey())
					{
						count++;
						PublicKeyEncSessionPacket sessionPacket = new PublicKeyEncSessionPacket();

						sessionPacket.SetSymmetricAlgorithm(algorithm);
						sessionPacket.SetSessionKey(sessionKey.GetBytes(), sessionKey.GetLength());
						key.EncryptSessionKey(sessionPacket, keySelectionMethod);
						packets.Add(sessionPacket);
					}
				}

				// Error condition.
				if (count == 0)
					throw new PgpException(123, "An encryption key was not specified.");
			}
		}

		/// <summary>
		/// Gets the OpenPGP key that can verify signatures of the specified key id.
		/// </summary>
		/// <param name="keyId">The key id.</param>
		/// <returns>The OpenPGP key found, or null.</returns>
		private KeyEntry FindVerificationKey(string keyId)
		{
			EntryList keys = keyEntries;

			for (int index = 0; index < keys.Count; index++)
			{
				KeyEntry key = (KeyEntry) keys[index];

				if (key.MatchesId(keyId) && key.GetPublicKey() != null)
				{
					return key;
				}
			}

			ByteBuffer userId = new ByteBuffer();

			for (int index = 0; index < keys.Count; index++)
			{
				KeyEntry key = (KeyEntry) keys[index];

				userId.Assign(key.GetUserId());

				if (!userId.Contains("*"))
				{
					continue;
				}

				KeyEntry subkey = key.FindSubkey(keyId);

				if (subkey != null && subkey.GetPublicKey() != null)
				{
					return subkey;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the OpenPGP key with a secret key that matches the key id.
		/// </summary>
		/// <param name="keyId">The key id.</param>
		/// <param name="allowWildcard">True if wildcard keys are searched too, false otherwise.</param>
		/// <returns>The OpenPGP key found, or null.</returns>
		private KeyEntry FindDecryptionKey(string keyId, bool allowWildcard)
		{
			EntryList keys = signingKeys;

			for (int index = 0; index < keys.Count; index++)
			{
				KeyEntry key = (KeyEntry) keys[index];

				if (key.HasSecretKey() && key.MatchesId(keyId))
				{
					return key;
				}
			}

			if (!allowWildcard)
			{
				return null;
			}

			ByteBuffer userId = new ByteBuffer();

			for (int index = 0; index < keys.Count; index++)
			{
				KeyEntry key = (KeyEntry) keys[index];

				userId.Assign(key.GetUserId());

				if (!userId.Contains("*"))
				{
					continue;
				}

				KeyEntry subkey = key.FindSubkey(keyId);

				if (subkey != null && subkey.HasSecretKey())
				{
					return subkey;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the file name of the public keyring.
		/// </summary>
		/// <returns>The file name of the public keyring.</returns>
		private string GetPublicKeyringFile()
		{
			string result;

			if (publicKeyringFile.GetLength() == 0)
			{
				result = "pubring.kbx";
			}
			else
			{
				result = publicKeyringFile.AsString();
			}

			return result;
		}

		/// <summary>
		/// Sets the file name of the public keyring.
		/// </summary>
		/// <param name="value">The file name of the public keyring.</param>
		private void SetPublicKeyringFile(string value)
		{
			if (CompareNames("pubring.gpg", value) == 0)
			{
				publicKeyringFile.Clear();
			}
			else
			{
				publicKeyringFile.Assign(value);
			}
		}

		//************************************************************
		// Log Methods
		//************************************************************

		/// <summary>
		/// Writes log message when Log Level is at least 1.
		/// </summary>
		/// <param name="text">The log line.</param>
		private void LogInfo(string text)
		{
			if (logLevel >= 1)
			{
				EmitMessage(text);
			}
		}

		/// <summary>
		/// Writes log message when Log Level is at least 2.
		/// </summary>
		/// <param name="text">The log line.</param>
		private void LogVerbose(string text)
		{
			if (logLevel >= 2)
			{
				EmitMessage(text);
			}
		}

		/// <summary>
		/// Writes log message when Log Level is at least 3.
		/// </summary>
		/// <param name="text">The log line.</param>
		private void LogDebug(string text)
		{
			if (logLevel >= 3)
			{
				EmitMessage(text);
			}
		}

		/// <summary>
		/// Writes detailed log message of the packets being processed if Log Level is at least 2.
		/// </summary>
		/// <param name="packets">The packets being processed.</param>
		private void LogPackets(EntryList packets)
		{
			if (logLevel >= 2)
			{
				ByteBuffer text = new ByteBuffer();

				PacketBase.Describe(text, packets, logLevel >= 3);
				EmitMessage(text.AsString());
			}
		}

		/// <summary>
		/// Writes detailed log message of the packet being processed if Log Level is at least 2.
		/// </summary>
		/// <param name="packet">The packet being processed.</param>
		private void LogPacket(PacketBase packet)
		{
			if (logLevel >= 2)
			{
				EmitMessage(logLevel >= 3 ? packet.ToString() : packet.Summary());
			}
		}

		/// <summary>
		/// Computes the new progress number.
		/// </summary>
		/// <param name="count">The number of bytes read.</param>
		/// <returns>The progress percentage, or -1 if the total size is unknown.</returns>
		private int ComputePercent(long count)
		{
			bytesProcessed += count;

			int percent = -1;
			if (totalBytes > 0L)
			{
				percent = (int)(bytesProcessed * 100L / totalBytes);
				if (percent > 100)
				{
					percent = 100;
				}
			}

			return percent;
		}

		/// <summary>
		/// Sets which algorithms are selected automatically.
		/// </summary>
		/// <param name="flags">The flags of the automatic selections.</param>
		private void ApplyProcessingFlags(int flags)
		{
			autoSelectCompression = (flags & 1) == 1;
			autoSelectEncryption = (flags & 2) == 2;
			autoSelectHash = (flags & 4) == 4;
		}

		/// <summary>
		/// Perform post processing checkup.
		/// </summary>
		/// <param name="operation">The PGP operation performed.</param>
		private void CheckRequirements(int operation)
		{
			// Encryption checkup
			if (operation == 5 || operation == 7)
			{
				if (requireEncryption && !messageDecrypted)
					throw new PgpException(143, "The message is not encrypted.");
			}

			// Signing checkup
			if (operation == 6 || operation == 7)
			{
				if (requireSignature && !signatureVerified)
					throw new PgpException(142, "The message is not signed.");
			}
		}

		/// <summary>
		/// Gets the passphrase for a key.
		/// </summary>
		/// <param name="keyType">The type of key.</param>
		/// <param name="keyId">The id of the key.</param>
		/// <param name="passphrases">The array to hold at least one passphrase that will be tried.</param>
		/// <exception cref="PgpException">Thrown if error condition(s) occur.</exception>
		public override void OnPassphraseRequested(string keyType, string keyId, string[] passphrases)
		{
			PromptForPassphrase(keyType, keyId, passphrases);
		}

		//************************************************************
		// Progress Methods
		//************************************************************
		/// <summary>
		/// Gets the next input data from the external progress event.
		/// </summary>
		/// <param name="chunk">The data to be returned to the PGP object.</param>
		public void ReadProgressChunk(ByteBuffer chunk)
		{
			if (progressInputDone)
			{
				return;
			}

			// Error condition.
			if (!readFromProgressEvent)
			{
				throw new PgpException(508, "ReadFromProgressEvent is false, should not happen");
			}

			bool[] interrupt = new bool[1];

			interrupt[0] = progressInputDone;

			int percent = ComputePercent(0L);

			EmitProgress(bytesProcessed, percent, 1, interrupt);
			progressInputDone = interrupt[0];
			chunk.CopyFrom(inputBytes);
			inputBytes.Clear();
		}

		/// <summary>
		/// Passes output data to the external progress event.
		/// </summary>
		/// <param name="chunk">The data written by the PGP object.</param>
		public void WriteProgressChunk(ByteBuffer chunk)
		{
			// Error condition.
			if (!writeToProgressEvent)
				throw new PgpException(508, "WriteToProgressEvent is false, should not happen");

			outputBytes.AppendBytes(chunk.GetBytes(), chunk.GetLength());

			bool[] interrupt = new bool[1];

			interrupt[0] = chunk.GetLength() <= 0;

			int percent = ComputePercent(0L);

			if (MaybeFireProgress(outputBytes.GetLength(), bytesProcessed, percent, 2, interrupt))
			{
				outputBytes.Clear();
			}
		}

		//************************************************************
		// Helper Methods
		//************************************************************
		/// <summary>
		/// Writes all content read from a stream to a buffer.
		/// </summary>
		/// <param name="source">The stream to read from.</param>
		/// <param name="target">The buffer to write to.</param>
		/// <exception cref="PgpException">Thrown when error condition(s) occur.</exception>
		private static void ReadAll(IDataStream source, ByteBuffer target)
		{
			int read = 0;
			byte[] buffer = new byte[131072];

			try
			{
				while ((read = source.Read(buffer)) > 0)
				{
					target.AppendBytes(buffer, read);
				}
			}
			catch (System.IO.IOException ioError)
			{
				throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(ioError));
			}
		}

		/// <summary>
		/// Gets the passphrase for a key.
		/// </summary>
		/// <param name="keyType">The type of key, e.g. "Public", "Private".</param>
		/// <param name="keyId">The id of the key.</param>
		/// <param name="passphrases">The passphrases to try.</param>
		/// <exception cref="PgpException">Thrown if error condition(s) occur.</exception>
		public void PromptForPassphrase(string keyType, string keyId, string[] passphrases)
		{
			ByteBuffer normalized = new ByteBuffer();
			ByteBuffer message = new ByteBuffer();

			message.Assign("Trying passphrase for key(");
			message.Append(keyType);
			message.Append(", id=");
			message.Append(keyId);
			message.Append(")");
			LogVerbose(message.AsString());

			normalized.Assign(keyId);
			PgpUtil.NormalizeKeyId(normalized);
			ForwardPassphrase(keyType, normalized.AsString(), passphrases);
		}

		/// <summary>
		/// Get the key id and public key algorithm of a recipient that the message was encrypted with.
		/// </summary>
		/// <param name="keyId">The key id.</param>
		/// <param name="publicKeyAlgorithm">The public key encryption algorithm.</param>
		/// <exception cref="PgpException">Thrown if error condition(s) occur.</exception>
		public void OnRecipientInfo(string keyId, string publicKeyAlgorithm)
		{
			ByteBuffer normalized = new ByteBuffer();
			ByteBuffer message = new ByteBuffer();

			message.Assign("Found recipient info. Key id is \"");
			message.Append(keyId);
			message.Append("\", public key algorithm is \"");
			message.Append(publicKeyAlgorithm);
			message.Append("\"");
			LogVerbose(message.AsString());

			normalized.Assign(keyId);
			PgpUtil.NormalizeKeyId(normalized);
			ForwardRecipient(normalized.AsString(), publicKeyAlgorithm);
		}

		/// <summary>
		/// Gets the key id, public key and signature algorithm of a signer of the message.
		/// </summary>
		/// <param name="keyId">The key id.</param>
		/// <param name="hashAlgorithm">The hash algorithm.</param>
		/// <param name="publicKeyAlgorithm">The public key encryption algorithm.</param>
		/// <exception cref="PgpException">Thrown if error condition(s) occur.</exception>
		public void OnSignatureInfo(string keyId, string hashAlgorithm, string publicKeyAlgorithm)
		{
			ByteBuffer normalized = new ByteBuffer();
			ByteBuffer message = new ByteBuffer();

			message.Assign("Found signature info. Key id is \"");
			message.Append(keyId);
			message.Append("\", signing algorithm is \"");
			message.Append(hashAlgorithm);
			message.Append("\", public key algorithm is \"");
			message.Append(publicKeyAlgorithm);
			message.Append("\"");
			LogVerbose(message.AsString());

			normalized.Assign(keyId);
			PgpUtil.NormalizeKeyId(normalized);
			ForwardSignatureInfo(normalized.AsString(), hashAlgorithm, publicKeyAlgorithm);
		}

		/// <summary>
		/// Gets the key id and signature validity of the key that signed the message.
		/// </summary>
		/// <param name="keyId">The key id.</param>
		/// <param name="validity">The validity of the signature.</param>
		/// <exception cref="PgpException">Thrown if error condition(s) occur.</exception>
		public void OnSignatureResult(string keyId, int validity)
		{
			ByteBuffer normalized = new ByteBuffer();
			ByteBuffer message = new ByteBuffer();

			message.Assign("The signature of key(id=");
			message.Append(keyId);
			message.Append(") ");

			switch (validity)
			{
				// Valid signature.
				case 0:
					message.Append("verification succeeded");
					signatureVerified = true;
					break;
				// Invalid signature.
				case 1:
					message.Append("verification failed");
					break;
				// Signer key not found.
				case 2:
					message.Append("required key could not be found");
					break;
			}

			LogVerbose(message.AsString());

			normalized.Assign(keyId);
			PgpUtil.NormalizeKeyId(normalized);

			ForwardSignatureResult(normalized.AsString(), validity);
		}

		/// <summary>
		/// Logs and reports an error.
		/// </summary>
		/// <param name="code">The error code.</param>
		/// <param name="text">The error message.</param>
		/// <exception cref="PgpException">Thrown if error condition(s) occur.</exception>
		public void ReportError(int code, string text)
		{
			ByteBuffer message = new ByteBuffer();

			message.Assign("Error[");
			message.AppendNumber(code);
			message.Append("]: ");
			message.Append(text);

			LogInfo(message.AsString());

			OnError(code, text);
		}

		//************************************************************
		// Progress Helper Methods
		//************************************************************
		/// <summary>
		/// Fires progress update event if enough data had been processed.
		/// </summary>
		/// <param name="count">The number of bytes processed since the last call.</param>
		/// <param name="total">The number of bytes processed in total.</param>
		/// <param name="percent">The relative progress percentage.</param>
		/// <param name="processId">The process being performed, e.g. reading, writing, etc.</param>
		/// <param name="interrupt">True to interrupt, false otherwise.</param>
		/// <returns>True if the progress event is fired, false otherwise.</returns>
		private bool MaybeFireProgress(long count, long total, int percent, int processId, bool[] interrupt)
		{
			bytesSinceProgress += count;

			bool wait = bytesSinceProgress < progressThreshold && percent < 100 && !interrupt[0];
			if (!wait)
			{
				EmitProgress(total, percent, processId, interrupt);
				bytesSinceProgress = 0;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Advances the progress by the specified number of bytes.
		/// </summary>
		/// <param name="count">The number of bytes read.</param>
		public void AdvanceProgress(long count)
		{
			if (count <= 0L)
			{
				return;
			}

			bool[] interrupt = new bool[1];

			int percent = ComputePercent(count);

			MaybeFireProgress(count, bytesProcessed, percent, 0, interrupt);

			if (interrupted)
			{
				interrupted = false;
				throw new PgpException(301, "Interrupted");
			}
		}

		//************************************************************
		// External Event Entries
		//************************************************************
		/// <summary>
		/// Fires when an error has occurred.
		/// </summary>
		/// <param name="code">The error code.</param>
		/// <param name="text">The error message.</param>
		public override void OnError(int code, string text)
		{
			if (listener != null)
			{
				listener.OnError(code, text);
			}
		}

		/// <summary>
		/// Asks for the passphrase of a key.
		/// </summary>
		/// <param name="keyType">The type of key, e.g. "Public", "Private".</param>
		/// <param name="keyId">The id of the key.</param>
		/// <param name="passphrases">The passphrases to try.</param>
		public void ForwardPassphrase(string keyType, string keyId, string[] passphrases)
		{
			if (listener != null)
			{
				listener.OnPassphrase(keyType, keyId, passphrases);
			}
		}

		/// <summary>
		/// Fires when a key id and public key algorithm of a recipient that the message was encrypted with has been found.
		/// </summary>
		/// <param name="keyId">The key id.</param>
		/// <param name="publicKeyAlgorithm">The public key encryption algorithm.</param>
		public void ForwardRecipient(string keyId, string publicKeyAlgorithm)
		{
			if (listener != null)
			{
				listener.OnRecipient(keyId, publicKeyAlgorithm);
			}
		}

		/// <summary>
		/// Fires when a key id, public key encryption algorithm and signature hash algorithm
		/// of a signer of the message has been found.
		/// </summary>
		/// <param name="keyId">The key id.</param>
		/// <param name="hashAlgorithm">The hash algorithm.</param>
		/// <param name="publicKeyAlgorithm">The public key encryption algorithm.</param>
		public void ForwardSignatureInfo(string keyId, string hashAlgorithm, string publicKeyAlgorithm)
		{
			if (listener != null)
			{
				listener.OnSignatureInfo(keyId, hashAlgorithm, publicKeyAlgorithm);
			}
		}

		/// <summary>
		/// Fires when the key id and signature validity of the key that signed the message has been found.
		/// </summary>
		/// <param name="keyId">The key id.</param>
		/// <param name="validity">The validity of the signature.</param>
		public void ForwardSignatureResult(string keyId, int validity)
		{
			if (listener != null)
			{
				listener.OnSignatureResult(keyId, validity);
			}
		}

		/// <summary>
		/// Fires when a log is available.
		/// </summary>
		/// <param name="text">The log line.</param>
		public void EmitMessage(string text)
		{
			if (listener != null)
			{
				listener.OnLog(text);
			}
		}

		/// <summary>
		/// Fires when a progress is made.
		/// </summary>
		/// <param name="total">The number of bytes completed.</param>
		/// <param name="percent">The relative progress percentage.</param>
		/// <param name="processId">The process being performed, e.g. reading, writing, etc.</param>
		/// <param name="interrupt">True to interrupt, false otherwise.</param>
		public void EmitProgress(long total, int percent, int processId, bool[] interrupt)
		{
			if (listener != null)
			{
				listener.OnProgress(total, percent, processId, interrupt);
			}
		}
	}
}
