/*
 * Holds the settings for S/MIME style encrypt, sign, decrypt and verify work over byte streams and
 * runs one operation at a time. Callers configure it through setters or through ReadSetting key
 * entries, then call a verb that passes an operation code to ExecuteOperation. ExecuteOperation
 * opens the input and output streams, dispatches to a *ToStream method, and closes the streams
 * afterwards. Each *ToStream method either hands the streams to a lazily created SmimeProcessor
 * (Crypto API mode) or drives an SmimeBuilder or SecureMimeDecoder itself. Header text travels
 * through InputHeaders, PreparedHeaders and InternalHeaders, and the inputStream and outputStream
 * fields are valid only while an operation is running.
 */
namespace DataProvider {
	using System;
    using System.Text;
    
    
    /// <summary>
    /// This class is for internal use only.
    /// </summary>
    internal sealed class SmimeProcessor2 : ByteConstants {
		
		// The current operation
		protected internal int CurrentOperation;

		/// <summary>
		/// Key length in bits chosen by SetCipherAlgorithm from the cipher name; it stays 0 when
		/// the name matches none of the listed ciphers and no OID fallback applies.
		/// </summary>
		protected internal int KeySize;
		
		// If data should be base64 encoded
		protected internal bool ApplyBase64Encoding = true;
		
		/// <summary>
		/// Kept as the inverse of ApplyBase64Encoding only when the value arrives through the
		/// "ApplyB64Encoding" setting; SetApplyBase64 does not update it. The sign paths pass it to
		/// the builder's SetIncludeCertificates.
		/// </summary>
		protected internal bool NoBase64Wrapping = false;

		/// <summary>
		/// Selects the digest in ComputeDigest: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6
		/// sha-512. Any other value leaves ComputedDigest untouched, and both sign paths set it to
		/// 0.
		/// </summary>
		protected internal int HashAlgorithmCode = 0;
		
		// Read the headers from the input before processing?
		protected internal bool BufferInput = false;
		
		/// <summary>
		/// Passed to the builder as SetIncludeSigningTime; ReadSetting refuses both reading and
		/// writing it when base.o() returns false.
		/// </summary>
		protected internal bool GenerateSignatureTimestamp = true;
		
		// Parse the header information found in the decoded content?
		protected internal bool ParseInternalHeaders = true;
		
		// Include headers into the encrypted output
		protected internal bool IncludeInternalHeaders = true;
		
		// Use OAEP for encryption
		protected internal bool UseOaep = false;
		
		/// <summary>
		/// ResetDefaults sets this to true. The sign paths pass it to SetDetached, and
		/// PrepareHeaders looks at it to decide whether to detect the content type and encoding.
		/// </summary>
		protected internal bool UseTransferEncoding;

		/// <summary>
		/// Passed to the builder's SetIncludeSmimeCaps in the sign paths; ResetDefaults sets it to
		/// true.
		/// </summary>
		protected internal bool UseBase64;

		/// <summary>
		/// Passed to the builder's SetIncludeChain when signing.
		/// </summary>
		protected internal bool IncludeCertificates = false;

		// Whether the streams were opened by this class
		protected internal bool InputOwned = false;
		protected internal bool OutputOwned = false;
		
		/// <summary>
		/// Read and written through Get/SetIncludeSignatureHeaders and the "WrapDigestInfo" setting
		/// key; the sign paths pass it to SetIncludeHeaders.
		/// </summary>
		protected internal bool IncludeEncryptionHeaders = true;
		
		// Close the input stream
		private bool closeInputStream;
		
		// Close the output stream
		private bool closeOutputStream;
		
		// The OAEP hash algorithm
		private string oaepHashAlgorithm = "sha256";
		
		// The OAEP MGF1 hash algorithm
		private string mgf1HashAlgorithm = "";
		
		// The OAEP Params
		private string oaepParams = "";
		
		/// <summary>
		/// Passed to the decoder's SetStreamingDecrypt in both decrypt paths; ResetDefaults sets it
		/// back to true.
		/// </summary>
		protected internal bool UseRandomFilling = true;

		// Overwrite an existing output file.
		private bool overwriteOutput = true;

		/// <summary>
		/// Goes to the decryptor's SetSkipKeyLookup in ListSignatures.
		/// </summary>
		private bool useAlgorithmOids = false;
		/// <summary>
		/// Goes to the decoder's SetCheckRevocation when verifying.
		/// </summary>
		private bool verifyCertChain = false;
		/// <summary>
		/// Goes to the decoder's SetAllowLegacySignatures in VerifyToStream.
		/// </summary>
		private bool normalizeMic = false;
		/// <summary>
		/// When true, OpenStreams wraps the input, including a caller's override stream, in a
		/// BufferedLineStream built with true.
		/// </summary>
		private bool normalizeCrlf = false;
		
		// The headers to include
		protected internal ItemList InputHeaders = new ItemList();
		/// <summary>
		/// Filled from the builder's header text when BufferInput is false, or from the decoder's
		/// original headers after decoding; callers read it back through GetInternalHeaders.
		/// </summary>
		protected internal ItemList InternalHeaders = new ItemList();
		
		// The Content Type
		protected internal string InputContentType = "";
		/// <summary>
		/// When non-empty, PrepareHeaders uses it to replace or add the Content-Transfer-Encoding
		/// header for the sign paths.
		/// </summary>
		protected internal string InputContentTransferEncoding = "";
		
		/// <summary>
		/// The sign paths pass it to the builder's SetAddSmimeHeaders.
		/// </summary>
		protected internal bool UsePss = false;
		
		/// <summary>
		/// Recomputed by PrepareHeaders on every build; it is false unless transfer encoding is on
		/// and some encoding source exists.
		/// </summary>
		private bool autoDetectEncoding = false;
		/// <summary>
		/// Passed to the decoder's SetAllowTransferDecoding in the decrypt and decompress paths.
		/// </summary>
		private bool processTransferEncodingForResult = true;
		/// <summary>
		/// Integer from the "SignerInfoType" setting, passed to the builder's SetChunkSize.
		/// </summary>
		private int signerInfoType = 0;
		/// <summary>
		/// Integer from the "RecipientInfoType" setting, passed to the builder's SetKeyIdType.
		/// </summary>
		private int recipientInfoType = 0;

		// The Recipients
		protected internal ItemList EncryptionCertificates = new ItemList();
		/// <summary>
		/// Replaced by the decoder's signer list after a verify, but appended to by
		/// VerifyDetachedSignature, so repeated detached checks accumulate entries.
		/// </summary>
		protected internal ItemList VerifiedCertificates = new ItemList();
		
		protected internal string PendingMetadata = "";
		protected internal string PreviousMessageHeaders = "";
		protected internal string CachedDigestName = "";
		/// <summary>
		/// Holds the OID that AlgorithmTable.GetOid returns, not the short name given to
		/// SetCipherAlgorithm.
		/// </summary>
		protected internal string CipherAlgorithmName = "";
		
		/// <summary>
		/// Passed to the decoders' SetRequireIntegrityCheck.
		/// </summary>
		protected internal bool RequireOaep = false;
		
		/// <summary>
		/// Passed to the decoders' SetCheckCertChain and to the detached verifier's
		/// SetRejectNonPssSignatures.
		/// </summary>
		protected internal bool RequirePss = false;
		
		/// <summary>
		/// OID form of the signing hash name, set through SetHashAlgorithm.
		/// </summary>
		protected internal string HashAlgorithmName = "";
		/// <summary>
		/// Header block that PrepareHeaders builds and that is handed to BuildMessage;
		/// ResetDefaults sets it to a single text/plain Content-Type line.
		/// </summary>
		protected internal string PreparedHeaders = "";
		protected internal string CryptoServiceProvider = "";
		/// <summary>
		/// Certificate name and file path handed unchanged to the decoder in both decrypt paths.
		/// </summary>
		protected internal string RecipientCert = "";
		protected internal string RecipientCertFilePath = "";
		
		// The SMIME Capabilities
		protected internal string SmimeCapabilities = "";
		/// <summary>
		/// Set only by VerifyDetachedSignature from the verifier result; it is read-only through
		/// the "SignatureScheme" key.
		/// </summary>
		protected internal string SignatureSchemeName = "";
		/// <summary>
		/// Set after a non Crypto API decrypt from the decoder's metadata; it is read-only through
		/// the "EncryptionPaddingScheme" key.
		/// </summary>
		protected internal string EncryptionPaddingName = "";
		
		// The MIC.
		protected internal byte[] ComputedDigest = ByteConstants.DefaultKey;

		// The stream to read the input from
		protected internal StreamWrapper InputStreamOverride = null;
		
		// The stream to write the result to
		protected internal StreamWrapper OutputStreamOverride = null;
		
		/// <summary>
		/// Used as the signer in builds and as the recipient certificate in decrypts;
		/// CheckDigitalIdPresent requires it for signing and for decrypt-verify.
		/// </summary>
		protected internal CertStoreSettings SigningCertificate = null;
		
		/// <summary>
		/// Added last to every BuildCertificateList result, and overwritten with the verifier
		/// certificate after a verify.
		/// </summary>
		protected internal CertStoreSettings SignerCertificate = null;
		
		/// <summary>
		/// Passed to the decoder's SetRolloverCert in DecryptToStream.
		/// </summary>
		protected internal CertStoreSettings VerificationCertificate = null;

		/// <summary>
		/// Passed to the builder's SetSignerCertificate in both sign paths.
		/// </summary>
		protected internal CertStoreSettings RecipientCertificate = null;
		
		// The extra certificates
		protected internal ItemList Recipients = new ItemList();

		// The Dn Name lookups
		protected internal System.Collections.Hashtable OidNameMap = new System.Collections.Hashtable();

		/// <summary>
		/// Created in the constructor; SetBufferedMode drives its SetDontFoldHeaders.
		/// </summary>
		protected internal MimeDocument Buffer;
		
		// The Pkcs7 object
		private object smimeProcessor = null;
		
		// The associated Context
		private LogSinkBase logSink = null;
		
		// The decoder of the running verification
		private SecureMimeDecoder activeDecoder = null;

		/// <summary>
		/// Input precedence in OpenStreams: InputStreamOverride first, then inputFile, then
		/// inputBytes. outputBytes is filled only by CloseStreams for owned output streams.
		/// </summary>
		private string inputFile;
		private byte[] inputBytes;
		private string outputFile;
		private byte[] outputBytes;
		private StreamWrapper inputStream;
		private StreamWrapper outputStream;

		/// <summary>
		/// 
		///            SMIMECore constructor
		///            
		/// </summary>
		/// <param name="owner"> </param>
		/// <param name="context"> </param>
		public SmimeProcessor2(object owner, object context) : base(context) {
			
			// The log sink is kept only when the owner is a LogSinkBase; otherwise ReportProgress
			// drops its messages.
			if (owner is LogSinkBase) {
				logSink = (LogSinkBase) owner;
			}
			Buffer = new MimeDocument(null, context);
			
			// Runs before the OID map is filled, so the map stays populated after the reset.
			this.ResetDefaults();
			
			SystemUtils.SyncSet(OidNameMap, "1.2.840.113549.1.9.1", "E");
			SystemUtils.SyncSet(OidNameMap, "2.5.4.3", "CN");
			SystemUtils.SyncSet(OidNameMap, "2.5.4.6", "C");
			SystemUtils.SyncSet(OidNameMap, "2.5.4.7", "L");
			SystemUtils.SyncSet(OidNameMap, "2.5.4.8", "S");
			SystemUtils.SyncSet(OidNameMap, "2.5.4.9", "STREET");
			SystemUtils.SyncSet(OidNameMap, "2.5.4.10", "O");
			SystemUtils.SyncSet(OidNameMap, "2.5.4.11", "OU");
			SystemUtils.SyncSet(OidNameMap, "2.5.4.12", "T");
			SystemUtils.SyncSet(OidNameMap, "2.5.4.17", "PostalCode");
		}

		/// <summary>
		/// 
		///            Gets or sets a setting value.
		/// </summary>
		/// <param name="entry">
		/// </param>
		/// <returns> 
		///  </returns>
		public string GetSettingValue(ConfigEntry entry) {
			// ReadSetting handles both directions: a bare key reads a value, and a key that
			// carries a value writes it and returns an empty string.
			string value = this.ReadSetting(entry);
			return value;
		} 
		
		/// <summary>
		/// 
		///            Process the setting entry.
		/// </summary>
		/// <param name="entry">
		/// </param>
		/// <returns> @ </returns>
		protected internal override string ReadSetting(ConfigEntry entry) {
			
			
			// The items that can be set
			if (entry.KeyIs("GenerateSignatureTimestamp")) {
				// This check runs before both the get and the set branch, so when base.o() returns
				// false even reading the flag throws 10204.
				if (!base.o()) {
 				    throw new ArchiveException(10204, "Generating timestamps is not configurable when using the Crypto API.");
 				}
				if (!entry.IsBareKey()) {
					this.GenerateSignatureTimestamp = entry.GetBoolean();
					return "";
				} else {
					return this.GenerateSignatureTimestamp.ToString();
				}
			} else if (entry.KeyIs("IncludeHeaders")) {
				// The "IncludeHeaders" key maps to BufferInput, not to any header list.
				if (!entry.IsBareKey()) {
					this.BufferInput = entry.GetBoolean();
					return "";
				} else {
					return this.BufferInput.ToString();
				}
			} else if (entry.KeyIs("UseRandomFilling")) {
				if (!entry.IsBareKey()) {
					this.UseRandomFilling = entry.GetBoolean();
					return "";
				} else {
					return this.UseRandomFilling.ToString();
				}
			} else if (entry.KeyIs("RecipientCert")) {
				if (!entry.IsBareKey()) {
					this.RecipientCert = entry.GetRawValue();
					return "";
				}
				return this.RecipientCert;
			} else if (entry.KeyIs("RecipientCertFile")) {
				if (!entry.IsBareKey()) {
					this.RecipientCertFilePath = entry.GetRawValue();
					return "";
				} else {
					return this.RecipientCertFilePath;
				}
			} else if (entry.KeyIs("ApplyB64Encoding")) {
				if (!entry.IsBareKey()) {
					this.ApplyBase64Encoding = entry.GetBoolean();
					// Keeps NoBase64Wrapping as the inverse, so setting false here makes the sign
					// builders receive true.
					this.NoBase64Wrapping = !this.ApplyBase64Encoding;
					return "";
				} else {
					return this.ApplyBase64Encoding.ToString();
				}
			} else if (entry.KeyIs("ParseInternalHeaders")) {
				if (!entry.IsBareKey()) {
					this.ParseInternalHeaders = entry.GetBoolean();
					return "";
				} else {
					return this.ParseInternalHeaders.ToString();
				}
			} else if (entry.KeyIs("IncludeInternalHeaders")) {
				if (!entry.IsBareKey()) {
					this.IncludeInternalHeaders = entry.GetBoolean();
					return "";
				} else {
					return this.IncludeInternalHeaders.ToString();
				}
			} else if (entry.KeyIs("InputMessageSigned") && entry.IsBareKey()) {
				// These two keys are answered only in bare form; a key that carries a value falls
				// through to base.ReadSetting.
				return this.IsSignedMessage().ToString();
			} else if (entry.KeyIs("InputMessageEncrypted") && entry.IsBareKey()) {
				return this.IsEncryptedMessage().ToString();
			} else if (entry.KeyIs("useOAEP")) {
				if (!entry.IsBareKey()) {
					this.UseOaep = entry.GetBoolean();
					return "";
				} else {
					return this.UseOaep.ToString();
				}
			} else if (entry.KeyIs("OAEPRSAHashAlgorithm")) {
				if (entry.IsBareKey()) {
					// A null algorithm is reported as an empty string, never as null.
					return GetOaepHashAlgorithm() == null ? "" : this.GetOaepHashAlgorithm();
				} else {
					this.SetOaepHashAlgorithm(entry.GetRawValue());
					return "";
				}
			} else if (entry.KeyIs("OAEPMGF1HashAlgorithm")) {
				if (entry.IsBareKey()) {
					return this.GetMgf1HashAlgorithm() == null ? "" : this.GetMgf1HashAlgorithm();
				} else {
					this.SetMgf1HashAlgorithm(entry.GetRawValue());
					return "";
				}
			} else if (entry.KeyIs("OAEPParams")) {
				if (entry.IsBareKey()) {
					return GetOaepParams() == null ? "" : this.GetOaepParams();
				} else {
					this.SetOaepParams(entry.GetRawValue());
					return "";
				}
			} else if (entry.KeyIs("NormalizeMIC")) {
				if (entry.IsBareKey()) {
					return this.normalizeMic.ToString();
				} else {
					this.normalizeMic = entry.GetBoolean();
					return "";
				}
			} else if (entry.KeyIs("NormalizeCRLF")) {
				if (entry.IsBareKey()) {
					return this.normalizeCrlf.ToString();
				} else {
					this.normalizeCrlf = entry.GetBoolean();
					return "";
				}
			} else if (entry.KeyIs("UsePSS")) {
				if (!entry.IsBareKey()) {
					this.UsePss = entry.GetBoolean();
					return "";
				} else {
					return this.UsePss.ToString();
				}
			} else if (entry.KeyIs("RequireOAEP")) {
				if (!entry.IsBareKey()) {
					this.RequireOaep = entry.GetBoolean();
					return "";
				} else {
					return this.RequireOaep.ToString();
				}
			} else if (entry.KeyIs("RequirePSS")) {
				if (!entry.IsBareKey()) {
					this.RequirePss = entry.GetBoolean();
					return "";
				} else {
					return this.RequirePss.ToString();
				}
			} else if (entry.KeyIs("WrapDigestInfo")) {
				// The "WrapDigestInfo" key reads and writes IncludeEncryptionHeaders through its
				// accessor pair.
				if (entry.IsBareKey()) {
					return GetIncludeSignatureHeaders().ToString();
				} else {
					SetIncludeSignatureHeaders(entry.GetBoolean());
					return "";
				}
			} else if (entry.KeyIs("CloseInputStreamAfterProcess")) {
				if (entry.IsBareKey()) {
					return this.closeInputStream.ToString();
				} else {
					this.closeInputStream = entry.GetBoolean();
					return "";
				}
			} else if (entry.KeyIs("CloseOutputStreamAfterProcess")) {
				if (entry.IsBareKey()) {
					return this.closeOutputStream.ToString();
				} else {
					this.closeOutputStream = entry.GetBoolean();
					return "";
				}
			}  else if (entry.KeyIs("SMIMECapabilities")) {
				if (entry.IsBareKey()) {
					return this.SmimeCapabilities; 
				} else {
					this.SmimeCapabilities = entry.GetValue();
					return "";
				}
			} else if (entry.KeyIs("SignatureScheme") && entry.IsBareKey()) {
				return this.SignatureSchemeName;
			} else if (entry.KeyIs("EncryptionPaddingScheme") && entry.IsBareKey()) {
				return this.EncryptionPaddingName;
			} else if (entry.KeyIs("InputContentType")) {
				if (entry.IsBareKey()) {
					return this.InputContentType;
				} else {
					this.InputContentType = entry.GetRawValue();
					return "";
				}
			} else if (entry.KeyIs("InputContentTransferEncoding")) {
				if (entry.IsBareKey()) {
					return this.InputContentTransferEncoding;
				} else {
					this.InputContentTransferEncoding = entry.GetRawValue();
					return "";
				}
			} else if (entry.KeyIs("RecipientInfoType")) {
					if (entry.IsBareKey()) {
						return this.recipientInfoType.ToString();
					} else {
						// Parsed with entry.GetInt, so how a non-numeric value fails depends on
						// that method.
						recipientInfoType = entry.GetInt();
						return "";
					}
			} else if (entry.KeyIs("SignerInfoType")) {
					if (entry.IsBareKey()) {
						return this.signerInfoType.ToString();
					} else {
						signerInfoType = entry.GetInt();
						return "";
					}
			} else if (entry.KeyIs("UseAlgorithmOIDS")) {
				if (entry.IsBareKey()) {
					return this.useAlgorithmOids.ToString();
				} else {
					this.useAlgorithmOids = entry.GetBoolean();
					return "";
				}
			} else if (entry.KeyIs("VerifyCertChain")) {
				if (entry.IsBareKey()) {
					return this.verifyCertChain.ToString();
				} else {
					this.verifyCertChain = entry.GetBoolean();
					return "";
				}
			} else if (entry.KeyIs("VerifyMessageSignature") && !entry.IsBareKey()) {
					// The value must split on commas into exactly two parts, signature then
					// content, each converted to bytes by StringHelper.A; for example "x,y" gives
					// two arrays, while "x" or "x,y,z" throws code 0.
					string[] parts = StringHelper.yJ(entry.GetValue(), ",", true);
					if (parts.Length != 2) {
						throw new ArchiveException(0, "Invalid input parameters.");
					}
					byte[] signature = StringHelper.A(parts[0]);
					byte[] content = StringHelper.A(parts[1]);
					this.VerifyDetachedSignature(signature, content);
					return "";
			} else if (entry.KeyIs("SignerCertsThumbprint") && !entry.IsBareKey()) {
				
				// The set form of this key returns data instead of an empty string: the joined
				// certificate strings from GetCertificateSubjects.
				byte[] data = StringHelper.A(entry.GetValue());
				return this.GetCertificateSubjects(data);
				
			} else if (entry.KeyIs("ProcessTransferEncodingForResult")) {
				if (entry.IsBareKey()) {
					return this.processTransferEncodingForResult.ToString();
				} else {
					this.processTransferEncodingForResult = entry.GetBoolean();
					return "";
				}
			} else if (entry.KeyIs("Decompress")) {
				// Runs the decompress path whether or not the key carries a value;
				// DecompressToStream opens and closes its own streams because it runs outside
				// ExecuteOperation.
				this.DecompressToStream();
				return "";
			} else if (entry.KeyIs("UseCryptoAPI")) {
				if (!entry.IsBareKey()) {
					// Enabling the Crypto API throws 702 when ByteConstants.W() returns false;
					// otherwise l receives the negation of the value given.
					if (!ByteConstants.W() && entry.GetBoolean()) {
						throw new ArchiveException(702, "UseCryptoAPI is not supported on this operating system.");
					}
					this.l(!entry.GetBoolean());
					return "";
				} else {
					// Reports the negation of base.o(), mirroring the way the set branch passes
					// the negated value to l.
					return (!base.o()).ToString();
				}
			} else if (entry.KeyIs("CSP")) {
				// The CSP key is usable only while base.o() returns false, for both get and set.
				if (base.o()) {
					throw new ArchiveException(10204, "Getting the CSP is not available when not using the Crypto API.");
				}
				if (!entry.IsBareKey()) {
					SetCryptoServiceProvider(entry.GetValue());
					return "";
				} else {
					return this.GetCryptoServiceProvider();
				}
			} else if (entry.KeyIs("UseInternalSecurityAPI")) {
				if (!entry.IsBareKey()) {
					
					// Unlike "UseCryptoAPI", this key passes its value to l without negation.
					l(entry.GetBoolean());
					return "";
				} else {
					return (base.o()).ToString();
				}
				
				
			} else if (entry.KeyIs("UseFIPSCompliantAPI")) {
				if (!entry.IsBareKey()) {
					
					// Writes go to the base class, while reads are answered here from
					// ByteConstants.AllowLegacyHash.
					return base.ReadSetting(entry);
					
				} else {
					return ByteConstants.AllowLegacyHash.ToString();
				}
				
			} else {
				// Any key not matched above is handled by the base class.
				return base.ReadSetting(entry);
			}
		}
		
		/// <summary>
		/// 
		///            Set the stream to read the input from.
		/// </summary>
		/// <param name="stream"> </param>
		public void SetInputStream(StreamWrapper stream) {
			// An override stream is not owned, so it is closed after an operation only when
			// CloseInputStreamAfterProcess is set.
			InputStreamOverride = stream;
		}
		
		
		/// <summary>
		/// 
		///            Set the stream to write the result to.
		/// </summary>
		/// <param name="stream"> </param>
		public void SetOutputStream(StreamWrapper stream) {
			OutputStreamOverride = stream;
		}
		
		/// <summary>
		/// 
		///            Perform an encryption operation.
		/// </summary>
		public void Encrypt() {
			// Operation codes used by ExecuteOperation: 1 reset, 2 encrypt, 3 sign, 4 encrypt and
			// sign, 5 decrypt, 6 verify, 7 decrypt and verify, 8 list, 9 verify only.
			ExecuteOperation(2);
		}

		/// <summary>
		/// 
		///            Perform a signature operation.
		/// </summary>
		public void Sign() {
			ExecuteOperation(3);
		}

		/// <summary>
		/// 
		///            Perform a decryption operation.
		/// </summary>
		public void Decrypt() {
			ExecuteOperation(5);
		}

		/// <summary>
		/// 
		///            Perform a verify operation.
		/// </summary>
		public void Verify() {
			ExecuteOperation(6);
		}

		/// <summary>
		/// 
		///            Reset the state.
		///            
		/// </summary>
		public void Reset() {
			ExecuteOperation(1);
		}
		
		/// <summary>
		/// 
		///            Set the certificate with the private key used for signing and decryption.
		/// </summary>
		/// <param name="cert"> </param>
		public void SetSigningCertificate(CertStoreSettings cert) {
			// A certificate whose WK() returns true is rejected with 702; passing null is allowed
			// and clears the certificate.
			if (cert != null && cert.WK()) {
				throw new ArchiveException(702, "The SecurityKey store type is not supported for this operation.");
			}
			
			SigningCertificate = cert;
		}
		
		/// <summary>
		/// 
		///            Set the Root Certificate.
		/// </summary>
		/// <param name="cert"> </param>
		public void SetRecipientCertificate(CertStoreSettings cert) {
			RecipientCertificate = cert;
		}
		
		/// <summary>
		/// 
		///            Set the Alternate Certificate.
		/// </summary>
		/// <param name="cert"> </param>
		public void SetVerificationCertificate(CertStoreSettings cert) {
			VerificationCertificate = cert;
		}

		/// <summary>
		/// 
		///            Set the Verification Certificate.
		/// </summary>
		/// <param name="cert"> </param>
		public void SetSignerCertificate(CertStoreSettings cert) {
			SignerCertificate = cert;
			
            // When a verify is running, the rebuilt list goes straight to the live decoder, so a
            // certificate set during ProcessMimeStream reaches the verification in progress.
            if (activeDecoder != null)
            {
               activeDecoder.SetSignerCertificates(BuildCertificateList());
            }
		}
		
		/// <summary>
		/// 
		///            Get the certificate associated with the verified
		///            signature.
		/// </summary>
		/// <returns> @ </returns>
		public CertStoreSettings GetSignerCertificate() {
			CertStoreSettings cert = SignerCertificate;
			return cert;
		}
		
		/// <summary>
		/// 
		///            Returns the extra certificates.
		///            
		/// </summary>
		/// <returns> @ </returns>
		public ItemList GetRecipients() {
			ItemList list = Recipients;
			return list;
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"> </param>
		public void SetUseTransferEncoding(bool value) {
			UseTransferEncoding = value;
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"> </param>
		public void SetIncludeSignatureHeaders(bool value) {
			IncludeEncryptionHeaders = value;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns> @ </returns>
		public bool GetIncludeSignatureHeaders() {
			bool value = IncludeEncryptionHeaders;
			return value;
		}
		
		/// <summary>
		/// 
		///            Set the Encryption Algorithm (using the algorithms short name.)
		/// </summary>
		/// <param name="name"> </param>
		public void SetCipherAlgorithm(string name) {
			// Uppercases with the invariant culture and normalizes with StringHelper.C, picks
			// KeySize from the name, and then replaces the name with its OID. For example, a
			// normalized name of "AESCBC192" gives KeySize 192. A null name throws here.
			name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			this.CipherAlgorithmName = StringHelper.C(name);
			if (this.CipherAlgorithmName.Equals("RC2CBC40")) {
				KeySize = 40;
			} else if (this.CipherAlgorithmName.Equals("RC2CBC64")) {
				KeySize = 64;
			} else if (this.CipherAlgorithmName.Equals("RC2CBC128")) {
				KeySize = 128;
			} else if (
				this.CipherAlgorithmName.Equals("AESCBC128") ||
				this.CipherAlgorithmName.Equals("AESGCM") ||
				this.CipherAlgorithmName.Equals("AESGCM128")
			) {
				KeySize = 128;
			} else if (
				this.CipherAlgorithmName.Equals("AESCBC192") ||
				this.CipherAlgorithmName.Equals("AESGCM192")
			) {
				KeySize = 192;
			} else if (
				this.CipherAlgorithmName.Equals("AESCBC256") ||
				this.CipherAlgorithmName.Equals("AESGCM256")
			) {
				KeySize = 256;
			} else {
				// Names outside the list, such as the "3DES" default set by ResetDefaults, leave
				// KeySize at 0 unless the OID check below sets it.
				KeySize = 0;
			}
			this.CipherAlgorithmName = AlgorithmTable.GetOid(this.CipherAlgorithmName);
			// For these two OIDs, a KeySize still at 0 after name matching defaults to 128.
			if (
				(
					this.CipherAlgorithmName.Equals("1.2.840.113549.3.2") ||
					this.CipherAlgorithmName.Equals("2.16.840.1.101.3.4.1.2")
				) &&
				this.KeySize == 0
			)  {
				KeySize = 128;
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"> </param>
		public void SetUseBase64(bool value) {
			UseBase64 = value;
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"> </param>
		public void SetIncludeCertificates(bool value) {
			IncludeCertificates = value;
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"> </param>
		public void SetBufferInput(bool value) {
			this.BufferInput = value;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"> </param>
		public void SetOverwriteOutput(bool value) {
			overwriteOutput = value;
		}

		/// <summary>
		/// 
		///            Get the headers associated with the message. Works before or
		///            after the message is processed.
		/// </summary>
		/// <returns> a string containing the headers </returns>
		public string GetHeaders() {
			string headers = this.FormatHeaders(InputHeaders);
			return headers;
		}
		
		/// <summary>
		/// 
		///            Sets the respective headers for the message.
		/// </summary>
		/// <param name="headers"> </param>
		public void SetHeaders(string headers) {
			HeaderBlock.ParseHeaders(InputHeaders, headers);
		}
		
		/// <summary>
		/// 
		///            Formats a list of headers.
		/// </summary>
		/// <returns> a string containing the headers </returns>
		public string FormatHeaders(ItemList headers) {
			// Builds one line per header as "Name: value\r\n" using IsEnabled() as the name part.
			// An entry with an empty name yields " value\r\n" with a leading space, unlike
			// FormatSettingsLines.
			string text = "";
			for (int index = 0; index < headers.Count; index++) {

				if (((FtpCommand) headers[index]).IsEnabled().Length > 0) {
					text = text + ((FtpCommand) headers[index]).IsEnabled() + ":";
				}
				text = text + " " + ((FtpCommand) headers[index]).GetText() + "\r\n";
			}
			return text;
		}
		
		/// <summary>
		/// 
		///            Sets the respective internal headers for the message.
		/// </summary>
		/// <param name="headers"> </param>
		public void SetInternalHeaders(string headers) {
			HeaderBlock.ParseHeaders(InternalHeaders, headers);
		}
		
		/// <summary>
		/// 
		///            Get the internal headers associated with the message. Works before or
		///            after the message is processed.
		/// </summary>
		/// <returns> a string containing the headers </returns>
		public string GetInternalHeaders() {
			string headers = this.FormatHeaders(InternalHeaders);
			return headers;
		}
		
		/// <summary>
		/// 
		///            Returns whether or not a message is signed.
		/// </summary>
		/// <returns> if the message is signed. </returns>
		public bool IsSignedMessage() {
			// The whole header text is lowercased and searched for substrings, so a match anywhere
			// counts. For example, "application/pkcs7-mime; smime-type=signed-data" makes both
			// this method and IsEncryptedMessage return true. The result depends on InputHeaders
			// having been filled by SetHeaders or ReadHeadersToBuffer.
			string headers = this.FormatHeaders(InputHeaders).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			
			if (headers.IndexOf("application/pkcs7-signature", System.StringComparison.Ordinal) != -1)
			{
				return true;
			}
			else if (headers.IndexOf("application/x-pkcs7-signature", System.StringComparison.Ordinal) != -1)
			{
				return true;
			}
			else if (headers.IndexOf("signed-data", System.StringComparison.Ordinal) != -1)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// 
		///            Returns whether or not a message is encrypted.
		/// </summary>
		/// <returns> if the message is encrypted. </returns>
		public bool IsEncryptedMessage() {
			// Uses the same substring test as IsSignedMessage, with the MIME and enveloped-data
			// markers.
			string headers = this.FormatHeaders(InputHeaders).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (headers.IndexOf("application/pkcs7-mime", System.StringComparison.Ordinal) != -1)
			{
				return true;
			}
			else if (headers.IndexOf("application/x-pkcs7-mime", System.StringComparison.Ordinal) != -1)
			{
				return true;
			}
			else if (headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("enveloped-data", System.StringComparison.Ordinal) != -1)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// 
		///            Get a list of recipients used for encryption.
		/// </summary>
		/// <returns> @ </returns>
		public ItemList GetEncryptionCertificates() {
			ItemList list = this.EncryptionCertificates;
			return list;
		}
		

		/// <summary>
		/// 
		///            Get the signing algorithm.
		/// </summary>
		/// <returns> the algorithm </returns>
		public string GetHashAlgorithm() {
			string name = HashAlgorithmName;
			return name;
		}
		
		/// <summary>
		/// 
		///            Sets the Signing Algorithm.
		/// </summary>
		public void SetHashAlgorithm(string name) {
			// Normalizes in the same way as SetCipherAlgorithm, so HashAlgorithmName always ends
			// up holding the OID that AlgorithmTable.GetOid returns.
			name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			HashAlgorithmName = AlgorithmTable.GetOid(StringHelper.C(name));
		}

		/// <summary>
		/// 
		///            Returns whether or not the data should be Base64 encoded.
		/// </summary>
		/// <returns> if data is base64 encoded. </returns>
		public bool GetApplyBase64() {
			bool value = ApplyBase64Encoding;
			return value;
		}
		
		/// <summary>
		/// 
		///            Sets whether or not data should be Base64 encoded.
		/// </summary>
		/// <param name="value"> </param>
		public void SetApplyBase64(bool value) {
			ApplyBase64Encoding = value;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"> </param>
		public void SetBufferedMode(bool value) {
			// Only forwards the flag to the MimeDocument; it does not change how the streams in
			// this class are processed.
			Buffer.SetDontFoldHeaders(value);
		}

		/// <summary>
		/// 
		///            Get the CSP container Name
		/// </summary>
		/// <returns> @ </returns>
		protected internal string GetCryptoServiceProvider() {
			string name = CryptoServiceProvider;
			return name;
		}

		/// <summary>
		/// 
		///            Set the CSP container name
		/// </summary>
		protected internal void SetCryptoServiceProvider(string name) {
			CryptoServiceProvider = name;
		}

		/// <summary>
		/// 
		///            Formats a list of headers as "Name: value" lines.
		/// </summary>
		/// <returns> @ </returns>
		public string FormatSettingsLines(ItemList headers) {
			// Like FormatHeaders, but it puts the space after the colon, so a nameless entry
			// becomes "value\r\n" with no leading space; PrepareHeaders and ListSignatures use
			// this form.
			string text = "";
			for (int index = 0; index < headers.Count; index++) {
				FtpCommand header = (FtpCommand) headers[index];
				if (header.IsEnabled().Length > 0) {
					text = text + header.IsEnabled() + ": ";
				}
				text = text + header.GetText() + "\r\n";
			}
			return text;
		}
		
		/// <summary>
		/// 
		///            Set whether or not PSS should be used.
		/// </summary>
		/// <param name="value"> </param>
		public void SetUsePss(bool value) {
			UsePss = value;
		}

		
		/// <summary>
		/// 
		///            Sets whether or not OAEP should be used for encryption.
		/// </summary>
		/// <param name="value"> </param>
		public void SetUseOaep(bool value) {
			UseOaep = value;
		}
		
		/// <summary>
		/// 
		///            Sets the hash algorithm to be used for the "OAEP With RSA" operation.
		/// </summary>
		/// <param name="name"> </param>
		public void SetOaepHashAlgorithm(string name) {
			oaepHashAlgorithm = name;
		}
		
		/// <summary>
		/// 
		///            Gets the hash algorithm to be used for the "OAEP With RSA" operation.
		/// </summary>
		/// <returns> @ </returns>
		public string GetOaepHashAlgorithm() {
			string name = oaepHashAlgorithm;
			return name;
		}
		
		/// <summary>
		/// 
		///            Gets the Mask Generation Function (MGF1) Hash algorithm to be used for the 
		///            "OAEP With RSA" operation.
		///            
		/// </summary>
		/// <returns> @ </returns>
		public string GetMgf1HashAlgorithm() {
			string name = mgf1HashAlgorithm;
			return name;
		}
		
		/// <summary>
		/// 
		///            Sets the Mask Generation Function (MGF1) Hash Algorithm to be used during
		///            an "OAEP With RSA" operation.
		///            
		/// </summary>
		/// <param name="name"> </param>
		public void SetMgf1HashAlgorithm(string name) {
			mgf1HashAlgorithm = name;
		}
		
		/// <summary>
		/// 
		///            Set the OAEPParams.
		///            
		/// </summary>
		/// <param name="value"> </param>
		public void SetOaepParams(string value) {
			this.oaepParams = value;
		}

		/// <summary>
		/// 
		///            Get the OAEPParams.
		///            
		/// </summary>
		/// <returns> @ </returns>
		public string GetOaepParams() {
			string value = this.oaepParams;
			return value;
		}

		/// <summary>
		/// 
		///            Helper function to access the Pkcs7 object.
		/// </summary>
		/// <returns> @ </returns>
		private SmimeProcessor GetSmimeProcessor() {
			SmimeProcessor processor;
			// Created once and kept for the life of this object, so later operations reuse the
			// same processor and its Initialize and Cleanup pairing.
			if (smimeProcessor == null) {
				smimeProcessor = new SmimeProcessor(this);
			}
			processor = (SmimeProcessor) smimeProcessor;
			return processor;
		}
		
		protected internal void ComputeDigest(byte[] data) {
			string algorithm = "";
			// Codes outside 1 to 6 return early and leave ComputedDigest as it was; a
			// CryptographicException from the digest call is rethrown as an ArchiveException.
			if (HashAlgorithmCode == 2) {
				algorithm = "md5";
			} else if (HashAlgorithmCode == 1) {
				algorithm = "sha1";
			} else if (HashAlgorithmCode == 4) {
				algorithm = "sha-256";
			} else if (HashAlgorithmCode == 5) {
				algorithm = "sha-384";
			} else if (HashAlgorithmCode == 6) {
				algorithm = "sha-512";
			} else if (HashAlgorithmCode == 3) {
				algorithm = "sha-224";
			} else {
				return;
			}
			try {
				ComputedDigest = Digest.U(algorithm, data);
			} catch (System.Security.Cryptography.CryptographicException ex) {
				throw new ArchiveException(ex);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		internal void ClearOutputBuffer() {
			// Resets only the digest; outputBytes keeps the previous result until CloseStreams
			// replaces it.
			ComputedDigest = ByteConstants.DefaultKey;
		}

		/// <summary>
		/// 
		///            Initialize the variables.
		/// </summary>
		public void ResetDefaults() {
			
			// Leaves the override streams, the signing, recipient and verification certificates,
			// Recipients, the OAEP strings and the Require flags untouched; only SignerCertificate
			// among the certificates is cleared.
			CurrentOperation = 0;
			UseBase64 = true;
			UseTransferEncoding = true;
			inputBytes = ByteConstants.DefaultKey;
			outputBytes = ByteConstants.DefaultKey;
			InputHeaders.Clear();
			InternalHeaders.Clear();
			this.EncryptionCertificates.Clear();
			l(true);
			// Goes through the setters, so KeySize, CipherAlgorithmName and HashAlgorithmName are
			// recomputed, not assigned directly.
			SetCipherAlgorithm("3DES");
			this.SetHashAlgorithm("SHA256");
			PreparedHeaders = "Content-Type: text/plain\r\n";
			inputFile = "";
			outputFile = "";
			closeInputStream = false;
			closeOutputStream = false;
			UseRandomFilling = true;
			InputContentType = "";
			this.InputContentTransferEncoding = "";
			SignerCertificate = null;
			overwriteOutput = true;
			BufferInput = false;
		}

		/// <summary>
		/// 
		///            Execute an operation.
		/// </summary>
		/// <param name="operation">
		///            the operation type </param>
		/// <exception cref="ArchiveException"> </exception>
		internal void ExecuteOperation(int operation) {
			// CurrentOperation must be set before OpenStreams, because IsCryptoApiMode reads it to
			// decide whether to initialize the processor.
			ClearOutputBuffer();
			CurrentOperation = operation;
			// Reset codes 0 and 1 never open streams and return before CloseStreams runs. Codes
			// not listed in the switch still open and close streams without processing anything.
			if (operation != 0 && operation != 1) {
				OpenStreams();
			}
			try {
				switch (operation) {
					case 0:
					case 1:
						ResetDefaults();
						return;

					case 2:
						EncryptToStream();
						break;

					case 3:
						SignToStream();
						break;
					
					case 4:
						EncryptAndSignToStream();
						break;
					
					case 5:
						DecryptToStream();
						break;

					case 6:
						VerifyToStream();
						break;

					case 7:
						DecryptSignedToStream();
						break;
					
					case 8:
						ListSignatures();
						break;
					
					case 9:
						VerifySignatureOnly();
						break;
				}
			} catch (ArchiveException) {
				if (IsCryptoApiMode()) {
					GetSmimeProcessor().Cleanup();
				} else {
					try {
						if (InputOwned) {
							inputStream.CloseStream();
							inputStream = null;
						}
						if (this.OutputOwned) {
							outputStream.CloseStream();
							outputStream = null;
						}
					} catch (Exception) {
					}
				}
				throw;
			}
			// On success the streams are closed and outputBytes captured before the operation code
			// returns to 0.
			CloseStreams();
			CurrentOperation = 0;
			
		}

		/// <summary>
		/// 
		///            Execute a list operation on the enveloped data.
		/// </summary>
		public void ListSignatures() {
			
			// Writes nothing to the output stream; the decryptor receives the formatted input
			// headers and reads the input directly.
			EnvelopedDataDecryptor decryptor = new EnvelopedDataDecryptor(logSink);
			decryptor.SetSkipKeyLookup(useAlgorithmOids);
			decryptor.DecryptFrom(FormatSettingsLines(InputHeaders), inputStream);
		}
		
		/// <summary>
		/// 
		/// </summary>
		public void VerifySignatureOnly() {
			
			// Headers are consumed from the input only when BufferInput is set or the first block
			// looks like MIME; otherwise the decoder starts at the first byte. The same test
			// appears in every decoding path.
			if (this.BufferInput || PeekInputIsMime()) {
				ReadHeadersToBuffer();
			}
			
			// Requires a valid chain but stores none of the decoder's results in this object.
			SecureMimeDecoder decoder = new SecureMimeDecoder(logSink, base.P, outputStream);
			decoder.SetVerificationStarted(true);
			decoder.SetRequireValidChain(true);
			decoder.ProcessMimeStream(this.GetHeaders(), inputStream);

		}

		/// <summary>
		/// 
		///            Execute an encrypt operation.
		/// </summary>
		public void EncryptToStream() {
			if (IsCryptoApiMode()) {
				// The Crypto API path receives both header lists and does its own header handling,
				// so PrepareHeaders is not run.
				GetSmimeProcessor().EncryptMessage(inputStream, outputStream, InputHeaders, InternalHeaders);
			} else {
				// Headers are prepared first so PreparedHeaders reflects the current InputHeaders,
				// and then at least one usable recipient certificate is required.
				PrepareHeaders(2);
				this.CheckEncryptionCertPresent();
				SmimeBuilder builder = new SmimeBuilder(base.P);
				builder.SetCipher(this.CipherAlgorithmName);
				builder.SetRecipients(this.EncryptionCertificates);
				builder.SetUseOaep(UseOaep);
				// The three OAEP strings are passed to the builder in this order: hash, MGF1 hash
				// and params.
				builder.SetHashAlgorithm(GetOaepHashAlgorithm());
				builder.SetRecipientKeyId(GetMgf1HashAlgorithm());
				builder.SetOriginatorKeyId(GetOaepParams());
				builder.SetKeyIdType(recipientInfoType);
				// Internal headers are embedded only when IncludeInternalHeaders is true;
				// otherwise an empty header block is passed.
				StreamWrapper result = builder.BuildMessage(inputStream, true, false, false, IncludeInternalHeaders ? this.PreparedHeaders : "", ApplyBase64Encoding, 0);
				try {
					// With BufferInput the builder's header text is written to the output before
					// the body, producing a complete message; without it, the text is parsed into
					// InternalHeaders for the caller to read.
					if (this.BufferInput) {
						outputStream.Write(StringHelper.rZ(builder.GetHeaderText()));
					} else {
						SetInternalHeaders(builder.GetHeaderText());
					}
					int count = 0;
					// Copies the built message in 64 KiB chunks until ReadBuffer returns 0 or
					// less; an IOException becomes error 10220.
					byte[] chunk = new byte[65536];
					while ((count = result.ReadBuffer(chunk)) > 0) {
						outputStream.WriteRange(chunk, 0, count);
					}
				} catch (System.IO.IOException ex) {
					throw new ArchiveException(10220, "Unable to encrypt stream (" + ArchiveException.r(ex, true) + ").");
				}
			}
		}
		
		/// <summary>
		/// 
		///            Execute a sign operation.
		/// </summary>
		public void SignToStream() {
			if (IsCryptoApiMode()) {
				GetSmimeProcessor().SignMessage(inputStream, outputStream, InputHeaders, InternalHeaders);
			} else {
				PrepareHeaders(3);
				this.CheckDigitalIdPresent();
				// Resetting the code makes ComputeDigest do nothing for this run unless the code
				// is set again.
				HashAlgorithmCode = 0;
				
				SmimeBuilder builder = new SmimeBuilder(base.P);
				builder.SetIncludeCertificates(NoBase64Wrapping);
				builder.AddSignerCertificate(SigningCertificate);
				builder.SetChunkSize(signerInfoType);
				builder.SetSignerCertificate(RecipientCertificate);
				builder.SetDetached(UseTransferEncoding);
				builder.SetIncludeSigningTime(GenerateSignatureTimestamp);
				builder.SetHashAlgorithmName(HashAlgorithmName);
				builder.SetIncludeSmimeCaps(UseBase64);
				builder.SetIncludeChain(IncludeCertificates);
				builder.SetIncludeHeaders(IncludeEncryptionHeaders);
				builder.SetAddSmimeHeaders(UsePss);
				builder.SetAutoDetectEncoding(autoDetectEncoding);
				builder.SetMessageId(SmimeCapabilities);
				// Compared with encryption, the second and fourth BuildMessage flags are swapped
				// (false and true).
				StreamWrapper result = builder.BuildMessage(inputStream, false, false, true, IncludeInternalHeaders ? this.PreparedHeaders : "", ApplyBase64Encoding, 0);
				try {
					if (this.BufferInput) {
						outputStream.Write(StringHelper.rZ(builder.GetHeaderText()));
					} else {
						SetInternalHeaders(builder.GetHeaderText());
					}
					int count = 0;
					byte[] chunk = new byte[65536];
					while ((count = result.ReadBuffer(chunk)) > 0) {
						outputStream.WriteRange(chunk, 0, count);
					}
				} catch (System.IO.IOException ex) {
					throw new ArchiveException(10220, "Unable to encrypt stream (" + ArchiveException.r(ex, true) + ").");
				}
			}
		}

		/// <summary>
		/// 
		///            Execute a encrypt/sign operation.
		/// </summary>
		public void EncryptAndSignToStream() {
			if (IsCryptoApiMode()) {
				GetSmimeProcessor().SignThenEncrypt(inputStream, outputStream, InputHeaders, InternalHeaders);
			} else {
				// Only the recipient list is checked up front in this path; all sign and encrypt
				// settings go to one builder.
				PrepareHeaders(4);
				this.CheckEncryptionCertPresent();

				HashAlgorithmCode = 0;
				SmimeBuilder builder = new SmimeBuilder(base.P);
				builder.SetIncludeCertificates(NoBase64Wrapping);
				builder.AddSignerCertificate(SigningCertificate);
				builder.SetSignerCertificate(RecipientCertificate);
				builder.SetDetached(UseTransferEncoding);
				builder.SetCipher(this.CipherAlgorithmName);
				
				builder.SetIncludeSigningTime(GenerateSignatureTimestamp);
				builder.SetHashAlgorithmName(HashAlgorithmName);
				builder.SetIncludeSmimeCaps(UseBase64);
				builder.SetIncludeChain(IncludeCertificates);
				builder.SetRecipients(this.EncryptionCertificates);
				builder.SetUseOaep(UseOaep);
				builder.SetHashAlgorithm(GetOaepHashAlgorithm());
				builder.SetRecipientKeyId(GetMgf1HashAlgorithm());
				builder.SetOriginatorKeyId(GetOaepParams());
				
				builder.SetIncludeHeaders(IncludeEncryptionHeaders);
				builder.SetAddSmimeHeaders(UsePss);
				builder.SetAutoDetectEncoding(autoDetectEncoding);
				builder.SetKeyIdType(recipientInfoType);
				builder.SetChunkSize(signerInfoType);
				builder.SetMessageId(SmimeCapabilities);
				// PreparedHeaders is always passed in this path, whatever the value of
				// IncludeInternalHeaders.
				StreamWrapper result = builder.BuildMessage(inputStream, true, false, true, this.PreparedHeaders, ApplyBase64Encoding, 0);
				try {
					if (this.BufferInput) {
						outputStream.Write(StringHelper.rZ(builder.GetHeaderText()));
					} else {
						SetInternalHeaders(builder.GetHeaderText());
					}
					int count = 0;
					byte[] chunk = new byte[65536];
					while ((count = result.ReadBuffer(chunk)) > 0) {
						outputStream.WriteRange(chunk, 0, count);
					}
				} catch (System.IO.IOException ex) {
					throw new ArchiveException(10220, "Unable to encrypt stream (" + ArchiveException.r(ex, true) + ").");
				}
			}
		}

		/// <summary>
		/// 
		///            Execute a decrypt operation.
		/// </summary>
		/// <exception cref="ArchiveException"> </exception>
		public void DecryptToStream() {

			// Reading the headers must happen before decoding, because the bytes are consumed here
			// and reach the decoder only through GetHeaders().
			if (this.BufferInput || PeekInputIsMime()) {
				ReadHeadersToBuffer();
			}

			if (IsCryptoApiMode()) {
				GetSmimeProcessor().DecryptMessage(inputStream, outputStream, InputHeaders, InternalHeaders);
			} else {
				SecureMimeDecoder decoder = new SecureMimeDecoder(logSink, base.P, outputStream);
				decoder.SetStreamingDecrypt(UseRandomFilling);
				decoder.SetDecryptionStarted(true);
				decoder.SetRequireIntegrityCheck(RequireOaep);
				decoder.SetCheckCertChain(this.RequirePss);
				decoder.SetRecipientCert(SigningCertificate);
				decoder.SetRolloverCert(VerificationCertificate);
				decoder.SetRecipientCertName(this.RecipientCert);
				decoder.SetRecipientCertFile(this.RecipientCertFilePath);
				decoder.SetAllowTransferDecoding(this.processTransferEncodingForResult);
				decoder.SetAllowPartialRead(this.ParseInternalHeaders);
				decoder.ProcessMimeStream(this.GetHeaders(), inputStream);
				// Afterwards the recovered inner headers, cipher and padding metadata are stored.
				// SetCipherAlgorithm also recomputes KeySize from the reported name.
				SetInternalHeaders(decoder.GetOriginalHeaders());
				this.SetCipherAlgorithm(decoder.GetDecryptionReport());
				this.EncryptionPaddingName = decoder.GetDecryptorMetadata();
				// A true result from IsAuthenticated is turned into error 10192.
				if (decoder.IsAuthenticated()) {
					throw new ArchiveException(10192, "Unable to decrypt message.");
				}
			}
		}

		/// <summary>
		/// 
		///            Execute a decompress operation.
		/// </summary>
		/// <exception cref="ArchiveException"> </exception>
		private void DecompressToStream() {

			// CurrentOperation is not changed here, so IsCryptoApiMode and CloseStreams see
			// whatever value it already held, normally 0.
			this.OpenStreams();

			if (this.BufferInput || PeekInputIsMime()) {
				ReadHeadersToBuffer();
			}

			SecureMimeDecoder decoder = new SecureMimeDecoder(logSink, base.P, outputStream);
			decoder.SetAllowTransferDecoding(this.processTransferEncodingForResult);
			decoder.SetAllowPartialRead(this.ParseInternalHeaders);

			decoder.ProcessMimeStream(this.GetHeaders(), inputStream);
			SetInternalHeaders(decoder.GetOriginalHeaders());
			this.CloseStreams();

		}

		/// <summary>
		/// 
		///            Execute a verify operation.
		/// </summary>
		public void VerifyToStream() {
			
			if (this.BufferInput || PeekInputIsMime()) {
				ReadHeadersToBuffer();
			}

			if (IsCryptoApiMode()) {
				GetSmimeProcessor().VerifyMessage(inputStream, outputStream, InputHeaders, InternalHeaders);
			} else {

				try {
					try {
						// The decoder is kept in a field for the length of the call, so
						// SetSignerCertificate can update it; the finally block clears the field
						// on success and on failure.
						activeDecoder = new SecureMimeDecoder(logSink, base.P, outputStream);
						activeDecoder.SetVerificationStarted(true);
						activeDecoder.SetRequireIntegrityCheck(RequireOaep);
						activeDecoder.SetCheckCertChain(this.RequirePss);
						activeDecoder.SetSignerCertificates(BuildCertificateList());
						activeDecoder.SetAllowPartialRead(this.ParseInternalHeaders);
						activeDecoder.SetCheckRevocation(this.verifyCertChain);
						activeDecoder.SetAllowLegacySignatures(this.normalizeMic);
						activeDecoder.ProcessMimeStream(this.GetHeaders(), inputStream);		
						
						// Store the decoded headers
						SetInternalHeaders(activeDecoder.GetOriginalHeaders());

						// Get the verification certificate
						SignerCertificate = activeDecoder.GetVerifierCertificate();

						// Get the signer certificates
						VerifiedCertificates = activeDecoder.GetSignerCertList();
						
						// Get the SMIMECapabilities
						SmimeCapabilities = activeDecoder.GetCertificateInfo();
					} catch (System.Exception ex) {
						// An ArchiveException keeps its code only when it is 10201; every other
						// failure, of any type, is reported as 10196 inside an SmimeAuxException.
						if (ex is ArchiveException) {
							int code = ((ArchiveException) ex).U();
							if (code != 10201) {
								code = 10196;
							}
							throw new SmimeAuxException(ex, code, "Unable to verify signature: " + ArchiveException.A(ex));
							
						} else {
							throw new SmimeAuxException(ex, 10196, "Unable to verify signature: " + ArchiveException.A(ex));
						}
					}
				} finally {
					activeDecoder = null;
				}
			}
		}
		
		/// <summary>
		/// Verify a detached signature against its content and store the signer
		/// certificate, algorithm and digest information.
		/// </summary>
		/// <param name="signature"></param>
		/// <param name="content"></param>
		public void VerifyDetachedSignature(byte[] signature, byte[] content) {
			try {
				// The verifier gets the same certificate list as the streaming verify, Recipients
				// followed by SignerCertificate.
				SignedMimeVerifier verifier = new SignedMimeVerifier(null, null, this.BuildCertificateList(), "");
				verifier.SetRejectNonPssSignatures(RequirePss);
				SigningRequest result = verifier.VerifyDetachedSignature(signature, content, false);
				
				// Result fields are mapped as follows: description becomes the hash OID, content
				// becomes ComputedDigest, reason becomes SmimeCapabilities, and location becomes
				// SignatureSchemeName.
				this.VerifiedCertificates.AddRange(verifier.GetMatchedCertificates());
				this.SignerCertificate = result.Signer;
				SetHashAlgorithm(result.description);
				this.ComputedDigest = result.content;
				this.SmimeCapabilities = result.reason;
				this.SignatureSchemeName = result.location;
			} catch (System.Exception ex) {
				// Uses the same code mapping as VerifyToStream: only 10201 is kept and everything
				// else becomes 10196.
				if (ex is ArchiveException)
				{
					int code = ((ArchiveException) ex).U();
					if (code != 10201)
					{
						code = 10196;
					}
					throw new SmimeAuxException(ex, code, "Unable to verify signature: " + ArchiveException.A(ex));
					
				}
				else
				{
					throw new SmimeAuxException(ex, 10196, "Unable to verify signature: " + ArchiveException.A(ex));
				}
			}
		}
		
		/// <summary>
		/// 
		///            Returns the subjects of the certificates held in the signed data.
		/// </summary>
		/// <param name="data"> </param>
		public string GetCertificateSubjects(byte[] data) {
			
			// The bytes must decode to a ContentInfo whose content is SignedData; any other
			// content type fails at the cast.
			ContentInfoDecoder decoder = new ContentInfoDecoder();
			decoder.F(data);
			SignedData signedData = (SignedData) decoder.ContentField.k;
			
			TextBuilder2 subjects = new TextBuilder2();
			// Each plain or extended certificate is wrapped in a CertStoreSettings, and entries
			// with neither are skipped. The Wd() strings are joined with CRLF only between items,
			// so two certificates give "A\r\nB" and none gives an empty string.
			for (int index = 0; index < signedData.Certificates.I(); index++) {
				ExtendedCertificateOrCertificate item = (ExtendedCertificateOrCertificate) signedData.Certificates.l(index);
				CertStoreSettings cert = null;
				if (item.Certificate != null) {
					cert = new CertStoreSettings(item.Certificate.r());
				} else if (item.ExtendedCertificate != null) {
					cert = new CertStoreSettings(item.ExtendedCertificate.D.u.r());
				}
				if (cert != null) {
					if (subjects.I() > 0) {
						subjects.byu("\r\n");
					}
					subjects.byu(cert.Wd());
				}
			}
			return subjects.d();
		}
				

		/// <summary>
		/// 
		///            Helper function to collect the extra certificates and the
		///            verification certificate.
		/// </summary>
		/// <returns> @ </returns>
		private ItemList BuildCertificateList() {
			// A new list is built on every call, so callers can change it freely. Recipients come
			// first and SignerCertificate last; for example, two recipients plus a signer give
			// three entries in that order.
			ItemList certificates = new ItemList();
			if (Recipients != null && Recipients.Count > 0) {
				certificates.AddRange(Recipients);
			}
			if (SignerCertificate != null) {
				certificates.Add(SignerCertificate);
			}
			ItemList result = certificates;
			return result;
		}

		/// <summary>
		/// 
		///            Execute a decrypt/verify operation.
		/// </summary>
		public void DecryptSignedToStream() {
			
			
			if (this.BufferInput || PeekInputIsMime()) {
				ReadHeadersToBuffer();
			}
			if (IsCryptoApiMode()) {
				GetSmimeProcessor().DecryptAndVerify(inputStream, outputStream, InputHeaders, InternalHeaders);
			} else {

				// A signing certificate with XE() true is required before decoding, because it
				// acts as the recipient key.
				CheckDigitalIdPresent();
				SecureMimeDecoder decoder = new SecureMimeDecoder(logSink, base.P, outputStream);
				decoder.SetStreamingDecrypt(UseRandomFilling);
				decoder.SetDecryptionStarted(true);
				decoder.SetVerificationStarted(true);
				decoder.SetAllowTransferDecoding(processTransferEncodingForResult);
				decoder.SetRequireIntegrityCheck(RequireOaep);
				decoder.SetCheckCertChain(this.RequirePss);
				decoder.SetRecipientCert(SigningCertificate);
				decoder.SetRecipientCertName(this.RecipientCert);
				decoder.SetRecipientCertFile(this.RecipientCertFilePath);
				decoder.SetSignerCertificates(BuildCertificateList());
				decoder.SetCheckRevocation(this.verifyCertChain);
				
				decoder.ProcessMimeStream(this.GetHeaders(), inputStream);
				SetInternalHeaders(decoder.GetOriginalHeaders());
				SignerCertificate = decoder.GetVerifierCertificate();
				VerifiedCertificates = decoder.GetSignerCertList();
				
				// Same 10192 mapping as DecryptToStream, applied after the signer results are
				// stored.
				if (decoder.IsAuthenticated()) {
					throw new ArchiveException(10192, "Unable to decrypt message.");
				}
			}
		}

		/// <summary>
		/// 
		///            Detect any headers in the input stream.
		/// </summary>
		/// <returns> @ </returns>
		/// <exception cref="ArchiveException"> </exception>
		public bool PeekInputIsMime() {
			
			bool isMime;
			
			try {
				// Reads up to 8192 bytes, looks for the header terminator, and tests only the
				// bytes before it. A header block longer than the sample, or an empty input,
				// yields false.
				isMime = false;
				BufferedLineStream reader = null;
				if (inputStream is BufferedLineStream) {
					reader = (BufferedLineStream) inputStream;
				} else {
					reader = new BufferedLineStream(inputStream);
				}
				byte[] sample = new byte[8192];
				int count = reader.ReadBuffer(sample);
				if (count > 0) {
					ByteBuffer data = new ByteBuffer(sample, 0, count);
					int end = data.IndexOfBytes(ByteConstants.HeaderTerminator);
					if (end >= 0) {
						if (SecureMimeDecoder.LooksLikeHeaders(data.Slice(0, end), true)) {
							isMime = true;
						}
					}
					// Every sampled byte is pushed back, and inputStream is replaced by the
					// wrapper, so later reads still start at the first byte of the input.
					reader.Unread(data.ToArray());
				}
				inputStream = reader;
			} catch (System.IO.IOException ex) {
				throw new ArchiveException(0, "Error reading data:" + ArchiveException.A(ex));
			}
			
			return isMime;
		}
		
		/// <summary>
		/// 
		///            Read the headers from the input stream up to the first blank line.
		/// </summary>
		/// <exception cref="ArchiveException"> </exception>
		public void ReadHeadersToBuffer() {
			
			try {
				
				// Reads one byte at a time until a blank line, either "\n\r\n" or "\n\n", and
				// keeps the terminator. For example, "A: b\r\n\r\nbody" stops after the second
				// CRLF and leaves "body" in the stream.
				ByteBuffer headers = new ByteBuffer();
				int value = 0;
				while ((value = inputStream.ReadNextByte()) > -1) {
					headers.AppendInt((byte) value);
					if (value == '\n') {
						value = inputStream.ReadNextByte();
						headers.AppendInt((byte) value);
						if (value == '\r') {
							value = inputStream.ReadNextByte();
							headers.AppendInt((byte) value);
							if (value == '\n') {
								break;
							}
						} else if (value == '\n') {
							break;
						}
					}
				}
				SetHeaders(headers.GetText());
			} catch (System.IO.IOException ex) {
				throw new ArchiveException(0, "Error reading data:" + ArchiveException.A(ex));
			}
		}

		/// <summary>
		/// 
		///            Detect if the Crypto API should be used.
		/// </summary>
		/// <returns> @ </returns>
		private bool IsCryptoApiMode() {
			
			bool result;
			// When W() and o() both return true, only operations other than sign (3) and verify
			// (6) switch to the Crypto API, and only when either certificate's XH() equals
			// "IdEcPublicKey". For example, a decrypt (5) with such a signing certificate returns
			// true.
			if (!ByteConstants.W()) {
				result = false;
			} else if (!base.o()) {
				result = true;
			} else if (CurrentOperation != 3 && CurrentOperation != 6) {
				if (SigningCertificate != null && SigningCertificate.XH() == "IdEcPublicKey") {
					return true;
				}
				if (SignerCertificate != null && SignerCertificate.XH() == "IdEcPublicKey") {
					return true;
				}
				result = false;
			} else {
				result = false;
			}

			return result;
		}
		
		/// <summary>
		/// 
		///            Open the streams.
		/// </summary>
		/// <exception cref="ArchiveException"> </exception>
		protected internal void OpenStreams() {
			// The list operation (8) never initializes the processor, matching the same exclusion
			// in CloseStreams.
			if (IsCryptoApiMode() && CurrentOperation != 8) {
				GetSmimeProcessor().Initialize();
			}
			
			// The overwrite check applies only to file output without an override stream.
			if (OutputStreamOverride == null && outputFile.Length > 0 && !this.overwriteOutput && new FileHandle(outputFile).H()) {
				throw new ArchiveException(10289, "OutputFile already exists and Overwrite is False.");
			}


			// Ownership is reset on every open, so flags from an earlier operation cannot cause a
			// caller's stream to be closed.
			InputOwned = this.OutputOwned = false;
			inputStream = InputStreamOverride;
			if (inputStream == null) {

				if (!StringHelper.yC(inputFile)) {
					try {
						inputStream = new ProgressWriteStream(new FileReadStream(inputFile));
					} catch (System.IO.FileNotFoundException ex) {
						throw new ArchiveException(ex);
					}
				} else {
					inputStream = new BufferStream(inputBytes);
				}
				InputOwned = true;
			}
			
			if (normalizeCrlf)
            {
				inputStream = new BufferedLineStream(inputStream, true);
			}
			

			// Output precedence matches input: override stream, then outputFile, then an in-memory
			// stream whose bytes CloseStreams copies into outputBytes.
			outputStream = OutputStreamOverride;
			if (outputStream == null) {

				if (!StringHelper.yC(outputFile)) {
					try {
						outputStream = new ProgressStream2(new FileWriteStream(outputFile));
					} catch (System.IO.FileNotFoundException ex) {
						throw new ArchiveException(ex);
					}
				} else {
					outputStream = new MemoryOutputStream();
				}
				this.OutputOwned = true;
			}
		}
		
		/// <summary>
		/// 
		///            Close the streams.
		/// </summary>
		/// <exception cref="ArchiveException"> </exception>
		protected internal void CloseStreams() {
			if (IsCryptoApiMode() && CurrentOperation != 8) {
				GetSmimeProcessor().Cleanup();
			}
			try {
				// The input is closed when it is owned or when CloseInputStreamAfterProcess asks
				// for it.
				if (InputOwned || closeInputStream) {
					inputStream.CloseStream();
					inputStream = null;
				}
				if (this.OutputOwned) {
					// Bytes are captured before the output is closed, and only for owned streams
					// outside the list operation; with an override stream outputBytes keeps its
					// earlier value.
					if (CurrentOperation != 8) {
						// See if we need to load back the byte array
						if (outputStream != null) {
							System.IO.Stream inner = outputStream.stream;
							if (inner is System.IO.MemoryStream) {
								outputBytes = ((System.IO.MemoryStream) inner).ToArray();
							}
						}
						if (outputStream is MemoryOutputStream) {
							outputBytes = ((MemoryOutputStream)outputStream).x();
						}
					}
				}
				// If written to an output file, close it.
				if (this.OutputOwned || closeOutputStream) {
					outputStream.CloseStream();
					outputStream = null;
				}
			} catch (System.IO.IOException ex) {
				throw new ArchiveException(0, "Error writing data (" + ArchiveException.r(ex, true) + ").");
			}
		}

		protected internal void CheckDigitalIdPresent() {
			// Throws 10222 when there is no signing certificate or its XE() returns false.
			if (SigningCertificate == null || !SigningCertificate.XE()) {
				throw new ArchiveException(10222, "No digital id was specified.");
			}
		}

		protected internal void CheckEncryptionCertPresent() {
			int found = 0;
			// Counts recipients whose v() is non-empty, so an empty list or a list of certificates
			// without that value throws 10199. Every entry must be a CertStoreSettings or the cast
			// fails.
			for (int index = 0; index < this.EncryptionCertificates.Count; index++) {
				if (((CertStoreSettings) this.EncryptionCertificates[index]).v().Length > 0) {
					found++;
				}
			}
			if (found == 0) {
				throw new ArchiveException(10199, "An encryption certificate was not specified.");
			}
		}

		public override void ReportProgress(int code, string message) {
			// Messages are dropped when the owner given to the constructor was not a LogSinkBase.
			if (logSink != null) {
				logSink.h(code, message);
			}
		}

		/// <summary>
		/// 
		///            Static method to format a header line.
		///            
		/// </summary>
		/// <param name="name"> </param>
		/// <param name="value"> </param>
		/// <param name="maxLength">
		///            maximum characters per line </param>
		/// <returns> @ </returns>
		public static string FormatHeaderLine(string name, string value, int maxLength) {
			
			// Returns an empty string when either the name or the value is empty; otherwise it
			// encodes the value after "Name: " within maxLength and adds CRLF.
			if (!value.Equals("") && !name.Equals("")) {
				return MimeHeaderEncoder.EncodeWords(name + ": ", value, maxLength, "") + "\r\n";
			} else {
				return "";
			}
		}
		
		/// <summary>
		/// 
		///            Static method to format a header line without a line length limit.
		///            
		/// </summary>
		/// <param name="name"> </param>
		/// <param name="value"> </param>
		/// <returns> @ </returns>
		public static string FormatHeaderLineUnbounded(string name, string value) {
			// int.MaxValue as the limit means the encoder is never asked to wrap at a fixed width.
			string line = SmimeProcessor2.FormatHeaderLine(name, value, int.MaxValue);
			return line;
		}

		/// <summary>
		/// 
		///             Takes a list of SMIME headers and extracts a header
		///             and outputs the unwrapped value.
		///            
		/// </summary>
		/// <param name="headers"> </param>
		/// <param name="name"> </param>
		/// <returns> @ </returns>
		public static string GetHeaderValue(ItemList headers, string name) {
			// Finds the named field, unfolds continuation lines, and then decodes encoded words,
			// in that order.
			string value = MimeHeaderEncoder.DecodeWords(HeaderBlock.UnfoldLines(HeaderBlock.FindFieldValue(headers, name)));
			return value;
		}
		
		/// <summary>
		/// 
		///            Sets a filename to process.
		/// </summary>
		/// <param name="fileName"> </param>
		public void SetInputFile(string fileName) {
			inputFile = fileName;
		}
		
		/// <summary>
		/// 
		///            Sets the raw data to process.
		/// </summary>
		/// <param name="data"> </param>
		public void SetInputBytes(byte[] data) {
			inputBytes = data;
		}
		
		/// <summary>
		/// 
		///            Sets the output filename.
		/// </summary>
		/// <param name="fileName"> </param>
		public void SetOutputFile(string fileName) {
			outputFile = fileName;
		}
		
		/// <summary>
		/// 
		///            Get the processed message in raw form.
		/// </summary>
		/// <returns> @ </returns>
		public byte[] GetOutputBytes() {
			// Holds the result only after an operation whose output stream this object created;
			// with an override stream it is left unchanged.
			byte[] data = outputBytes;
			return data;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="operation"> </param>
		private void PrepareHeaders(int operation) {
			// Works on a clone, so InputHeaders and GetHeaders() are never changed by the defaults
			// added here.
			autoDetectEncoding = false;
			ItemList headers = (ItemList) InputHeaders.Clone();
            string[] detected;
            int typeIndex;
            int encodingIndex;
            switch (operation) {
				case 2:
					// For encryption, defaults are added only when no headers exist; a partial
					// header set is used as it is.
					if (headers.Count == 0) {
                        headers.Add(new FtpCommand("Content-Type", "text/plain; charset=\"iso-8859-1\""));
                        headers.Add(new FtpCommand("Content-Transfer-Encoding", "8bit"));
					}
					break;

				case 3:
				case 4:
                    detected = null;
					// Content type and encoding detection from the input file runs only with
					// transfer encoding on, no override stream, and a file name set; detected[0]
					// is the type and detected[1] the encoding.
					if (UseTransferEncoding && InputStreamOverride == null && !StringHelper.yC(inputFile)) {
						detected = MimePart.sO(inputFile);
					}
					// Auto detection turns on when transfer encoding is on and any encoding source
					// exists: a detected value, an explicit InputContentTransferEncoding, or an
					// existing Content-Transfer-Encoding header.
					if (UseTransferEncoding && !(detected == null && StringHelper.yC(this.InputContentTransferEncoding) && FindHeader(headers, "Content-Transfer-Encoding") < 0)) {
						autoDetectEncoding = true;
					}
					// With no headers, no file and no explicit values, the result is a text/plain
					// iso-8859-1 Content-Type with 7bit; an existing header set without an
					// encoding gets 8bit added instead.
					if (headers.Count == 0) {
                        headers.Add(new FtpCommand("Content-Type", detected == null ? "text/plain; charset=\"iso-8859-1\"" : detected[0]));
                        headers.Add(new FtpCommand("Content-Transfer-Encoding", detected == null ? "7bit" : detected[1]));
					} else {
						if (FindHeader(headers, "Content-Transfer-Encoding") < 0) {
                            headers.Add(new FtpCommand("Content-Transfer-Encoding", detected == null ? "8bit" : detected[1]));
						}
						if (detected != null && FindHeader(headers, "Content-Type") < 0) {
                            headers.Add(new FtpCommand("Content-Type", detected[0]));
						}
					}
					// Explicit InputContentType and InputContentTransferEncoding values are
					// applied last, so they override both detected values and headers the caller
					// supplied.
					if (!StringHelper.yC(InputContentType)) {
						typeIndex = FindHeader(headers, "Content-Type");
						if (typeIndex < 0) {
                            headers.Add(new FtpCommand("Content-Type", InputContentType));
						} else {
							((FtpCommand) headers[typeIndex]).SetText(InputContentType);
						}
					}
					if (!StringHelper.yC(this.InputContentTransferEncoding)) {
						encodingIndex = FindHeader(headers, "Content-Transfer-Encoding");
						if (encodingIndex < 0) {
                            headers.Add(new FtpCommand("Content-Transfer-Encoding", this.InputContentTransferEncoding));
						} else {
							((FtpCommand) headers[encodingIndex]).SetText(this.InputContentTransferEncoding);
						}
					}
					break;
			}
			
			// Codes other than 2, 3 and 4 format the cloned headers unchanged.
			PreparedHeaders = FormatSettingsLines(headers);
        }
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="headers"> </param>
		/// <param name="name"> </param>
		/// <returns> @ </returns>
		private int FindHeader(ItemList headers, string name) {
			// Compares lowercased names with StringHelper.sx, skips null entries, and returns the
			// first matching index, or -1 when there is no match.
			for (int index = 0; index < headers.Count; index++) {
				FtpCommand header = (FtpCommand) headers[index];
				if (header != null && StringHelper.sx(header.IsEnabled().ToLower(System.Globalization.CultureInfo.InvariantCulture), name.ToLower(System.Globalization.CultureInfo.InvariantCulture)) == 0) {
					return index;
				}
			}
			return -1;
		}
	}
}
