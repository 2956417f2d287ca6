/*
 * Signs, encrypts, decrypts and verifies MIME message streams. A caller sets keys, certificates,
 * algorithms and header options through setters or the name-based getCapability switch, then calls
 * encrypt, sign, decrypt or verifySignature. Each of these goes through runOperation, which
 * records the operation number in operationState, opens or adopts the input and output streams,
 * runs one worker method, then releases the streams and captures any in-memory output. Each worker
 * either hands off to a lazily created SmimeProcessor or builds the message itself with
 * SmimeMessage, SignedDataDecoder or EnvelopedDataEncoder, as usesPlatformProcessor decides.
 * Headers flow both ways: contentHeaders describe the input, and signedContentHeaders receive the
 * headers produced or found.
 */
namespace ConnectionProperties
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Text;
	/// <summary>
	/// Holds one configured processing session. All operations share the working inputStream and
	/// outputStream fields, so operations must run one at a time on an instance.
	/// </summary>
	internal sealed class SmimeProcessor2 : EmptyBytes
	{
		/// <summary>
		/// Number of the operation in progress (2 to 9), or 0 when idle. runOperation sets it
		/// before preparing streams because usesPlatformProcessor, prepareStreams and finishStreams
		/// branch on it.
		/// </summary>
		protected internal int operationState;
		/// <summary>
		/// Key length chosen by setEncryptionAlgorithm from the normalized algorithm name; 0 when
		/// the name matches none of the listed ones.
		/// </summary>
		protected internal int keySize;
		protected internal bool detachedSignature;
		protected internal bool includeSignerCerts;
		protected internal MessageHeaderSet headerCollection;
		private string inputFileName;
		/// <summary>
		/// Fallback input: prepareStreams reads from it when neither inputSource nor inputFileName
		/// is set.
		/// </summary>
		private byte[] inputBytes;
		private string outputFileName;
		/// <summary>
		/// Filled by finishStreams only when this object created an in-memory output sink; returned
		/// by getOutputBytes.
		/// </summary>
		private byte[] outputBytes;
		/// <summary>
		/// Working input for the current operation: either the caller's inputSource or a stream
		/// that prepareStreams opened. streamHasSignatureTag and the CRLF option may replace it
		/// with a wrapping stream.
		/// </summary>
		private ByteStream inputStream;
		private ByteStream outputStream;
		protected internal bool applyBase64Encoding = true;
		/// <summary>
		/// Kept as the inverse of applyBase64Encoding by the ApplyB64Encoding capability, and
		/// passed to SmimeMessage.SetIncludeSignerCert by the signing workers.
		/// </summary>
		protected internal bool applyBase64EncodingOff = false;
		/// <summary>
		/// Selects the digest used by setDigestAlgorithm(byte[]): 1 to 6 name a hash, and any other
		/// value, including the 0 the signing workers store, leaves messageDigest untouched.
		/// </summary>
		protected internal int hashAlgorithmCode = 0;
		/// <summary>
		/// True when prepareStreams created the working input itself; finishStreams and the error
		/// path in runOperation close only streams this object owns, unless the close-after-process
		/// options are set.
		/// </summary>
		protected internal bool ownsInputStream = false;
		protected internal bool ownsOutputStream = false;
		protected internal bool generateSignatureTimestamp = true;
		protected internal bool useOaepOutput = false;
		protected internal bool includeHeaders = false;
		protected internal bool includeInternalHeaders = true;
		protected internal bool parseInternalHeaders = true;
		protected internal bool useOaep = false;
		protected internal bool usePss = false;
		protected internal bool requireOaep = false;
		protected internal bool requirePss = false;
		protected internal bool useRandomFilling = true;
		protected internal bool allowSignatureChecks = true;
		/// <summary>
		/// Checked by prepareStreams only when output goes to a named file and no outputTarget is
		/// set.
		/// </summary>
		private bool overwriteOutput = true;
		private bool normalizeCrlf = false;
		private string oaepHashName = "sha256";
		private string mgf1HashName = "";
		private string oaepParameters = "";
		/// <summary>
		/// Header name/value pairs that describe the input content; readLineEndings fills it from
		/// the stream and prepareContentHeaders derives contentHeaderText from a copy of it.
		/// </summary>
		protected internal NodeList contentHeaders = new NodeList();
		/// <summary>
		/// Headers produced by the encrypting or signing workers, or recovered by the decoders,
		/// when they are not written into the output.
		/// </summary>
		protected internal NodeList signedContentHeaders = new NodeList();
		protected internal string inputContentType = "";
		protected internal string inputContentTransferEncoding = "";
		/// <summary>
		/// Reset to false at the start of each prepareContentHeaders call and set there for
		/// detached operations, so its value always reflects the most recent header preparation.
		/// </summary>
		private bool decodeTransferEncoding = false;
		private bool processTransferEncoding = true;
		private bool useAlgorithmOids = false;
		private int signerInfoType = 0;
		private int recipientInfoType = 0;
		protected internal NodeList recipientCertificates = new NodeList();
		protected internal NodeList verifiedCertificates = new NodeList();
		protected internal string encryptionAlgorithmOid = "";
		protected internal string digestAlgorithmOid = "";
		protected internal string contentHeaderText = "";
		protected internal string signatureScheme = "";
		protected internal string recipientCertificateText = "";
		protected internal string recipientCertificateFile = "";
		protected internal string smimeCapabilities = "";
		protected internal string signatureSchemeName = "";
		protected internal string encryptionPaddingScheme = "";
		/// <summary>
		/// Digest recorded by setDigestAlgorithm or verifySignatureBlobs; runOperation clears it at
		/// the start of every operation.
		/// </summary>
		protected internal byte[] messageDigest = EmptyBytes.f;
		/// <summary>
		/// Caller-supplied input stream; it takes precedence over inputFileName and inputBytes and
		/// is never closed unless closeInputStream is set.
		/// </summary>
		protected internal ByteStream inputSource = null;
		protected internal ByteStream outputTarget = null;
		protected internal CertificateEntry signerKey = null;
		protected internal CertificateEntry decryptionKey = null;
		protected internal CertificateEntry recipientKey = null;
		protected internal CertificateEntry signingCertificate = null;
		protected internal NodeList extraCertificates = new NodeList();
		/// <summary>
		/// Maps attribute OIDs to the short labels filled in by the constructor.
		/// </summary>
		protected internal System.Collections.Hashtable distinguishedNameLabels = new System.Collections.Hashtable();
		/// <summary>
		/// Lazily created SmimeProcessor, typed as object and created on first use by
		/// getSmimeProcessor.
		/// </summary>
		private System.Object processor = null;
		private IMessageSource messageSource = null;
		/// <summary>
		/// Decoder used by the local verifyDetached path. It is set only for the duration of that
		/// call, so setSigningCertificate can push updated certificates to a verification in
		/// progress.
		/// </summary>
		private SignedDataDecoder activeDecoder = null;
		private bool verifyCertChain = false;
		private bool normalizeMic = false;
		private bool closeInputStream = false;
		private bool closeOutputStream = false;
		public SmimeProcessor2(System.Object source, System.Object owner) : base(owner)
		{
			// The source is kept only if it implements IMessageSource; otherwise logMessage and
			// the encoders receive null.
			bool notSource = !(source is IMessageSource);
			if (!notSource)
			{
				this.messageSource = (IMessageSource) source;
			}
			this.headerCollection = new MessageHeaderSet(null, owner);
			// Defaults are applied before the label table is filled. resetState does not touch the
			// table, so later resets keep it.
			this.resetState();
			CollectionUtil.G(this.distinguishedNameLabels, "1.2.840.113549.1.9.1", "E");
			CollectionUtil.G(this.distinguishedNameLabels, "2.5.4.3", "CN");
			CollectionUtil.G(this.distinguishedNameLabels, "2.5.4.6", "C");
			CollectionUtil.G(this.distinguishedNameLabels, "2.5.4.7", "L");
			CollectionUtil.G(this.distinguishedNameLabels, "2.5.4.8", "S");
			CollectionUtil.G(this.distinguishedNameLabels, "2.5.4.9", "STREET");
			CollectionUtil.G(this.distinguishedNameLabels, "2.5.4.10", "O");
			CollectionUtil.G(this.distinguishedNameLabels, "2.5.4.11", "OU");
			CollectionUtil.G(this.distinguishedNameLabels, "2.5.4.12", "T");
			CollectionUtil.G(this.distinguishedNameLabels, "2.5.4.17", "PostalCode");
		}
		public string getCapabilityText(ChannelRequest request)
		{
			string result = this.getCapability(request);
			return result;
		}
		/// <summary>
		/// Handles one named setting per call by checking names in order through request.u. For
		/// most names, when request.l() is true the current value is returned as text and the
		/// method returns "". Otherwise the value from the request is stored and the method returns
		/// "". Names not matched here fall through to base.getCapability.
		/// </summary>
		protected internal override string getCapability(ChannelRequest request)
		{
			string result;
			// The timestamp flag is reachable only while base.H() is true; otherwise error 10204
			// is raised for both reading and writing.
			bool flag = !request.u("GenerateSignatureTimestamp");
			if (!flag)
			{
				flag = base.H();
				if (!flag)
				{
					throw new EdiException(10204, "Generating timestamps is not configurable when using the Crypto API.");
				}
				flag = request.l();
				if (!flag)
				{
					this.generateSignatureTimestamp = request.G();
					result = "";
				}
				else
				{
					result = "" + this.generateSignatureTimestamp;
				}
			}
			else
			{
				flag = !request.u("IncludeHeaders");
				if (!flag)
				{
					flag = request.l();
					if (!flag)
					{
						this.includeHeaders = request.G();
						result = "";
					}
					else
					{
						result = "" + this.includeHeaders;
					}
				}
				else
				{
					flag = !request.u("UseRandomFilling");
					if (!flag)
					{
						flag = request.l();
						if (!flag)
						{
							this.useRandomFilling = request.G();
							result = "";
						}
						else
						{
							result = "" + this.useRandomFilling;
						}
					}
					else
					{
						flag = !request.u("RecipientCert");
						if (!flag)
						{
							flag = request.l();
							if (!flag)
							{
								this.recipientCertificateText = request.t();
								result = "";
							}
							else
							{
								result = this.recipientCertificateText;
							}
						}
						else
						{
							flag = !request.u("RecipientCertFile");
							if (!flag)
							{
								flag = request.l();
								if (!flag)
								{
									this.recipientCertificateFile = request.t();
									result = "";
								}
								else
								{
									result = this.recipientCertificateFile;
								}
							}
							else
							{
								flag = !request.u("ApplyB64Encoding");
								if (!flag)
								{
									flag = request.l();
									if (!flag)
									{
										this.applyBase64Encoding = request.G();
										// Writing the flag also updates its inverse, so the
										// signing workers see both values consistently.
										this.applyBase64EncodingOff = !this.applyBase64Encoding;
										result = "";
									}
									else
									{
										result = "" + this.applyBase64Encoding;
									}
								}
								else
								{
									flag = !request.u("ParseInternalHeaders");
									if (!flag)
									{
										flag = request.l();
										if (!flag)
										{
											this.parseInternalHeaders = request.G();
											result = "";
										}
										else
										{
											result = "" + this.parseInternalHeaders;
										}
									}
									else
									{
										flag = !request.u("IncludeInternalHeaders");
										if (!flag)
										{
											flag = request.l();
											if (!flag)
											{
												this.includeInternalHeaders = request.G();
												result = "";
											}
											else
											{
												result = "" + this.includeInternalHeaders;
											}
										}
										else
										{
											// InputMessageSigned and InputMessageEncrypted are
											// read-only: the condition matches only when
											// request.l() is true, and a write attempt falls
											// through to the later names and finally to the base
											// class.
											flag = !request.u("InputMessageSigned") || !request.l();
											if (!flag)
											{
												result = "" + this.isInputSigned();
											}
											else
											{
												flag = !request.u("InputMessageEncrypted") || !request.l();
												if (!flag)
												{
													result = "" + this.isInputEncrypted();
												}
												else
												{
													flag = !request.u("useOAEP");
													if (!flag)
													{
														flag = request.l();
														if (!flag)
														{
															this.useOaep = request.G();
															result = "";
														}
														else
														{
															result = "" + this.useOaep;
														}
													}
													else
													{
														// This and the following OAEP and normalization
														// branches test !request.l(), so the read branch
														// comes first; the read/write meaning is the same as
														// in the earlier branches.
														flag = !request.u("OAEPRSAHashAlgorithm");
														if (!flag)
														{
															flag = !request.l();
															if (!flag)
															{
																result = (this.getOaepHashAlgorithm() + "");
															}
															else
															{
																this.setOaepHashAlgorithm(request.t());
																result = "";
															}
														}
														else
														{
															flag = !request.u("OAEPMGF1HashAlgorithm");
															if (!flag)
															{
																flag = !request.l();
																if (!flag)
																{
																	result = (this.getMgf1HashAlgorithm() + "");
																}
																else
																{
																	this.setMgf1HashAlgorithm(request.t());
																	result = "";
																}
															}
															else
															{
																flag = !request.u("OAEPParams");
																if (!flag)
																{
																	flag = !request.l();
																	if (!flag)
																	{
																		result = (this.getOaepParams() + "");
																	}
																	else
																	{
																		this.setOaepParams(request.t());
																		result = "";
																	}
																}
																else
																{
																	flag = !request.u("NormalizeMIC");
																	if (!flag)
																	{
																		flag = !request.l();
																		if (!flag)
																		{
																			result = "" + this.normalizeMic;
																		}
																		else
																		{
																			this.normalizeMic = request.G();
																			result = "";
																		}
																	}
																	else
																	{
																		flag = !request.u("NormalizeCRLF");
																		if (!flag)
																		{
																			flag = !request.l();
																			if (!flag)
																			{
																				result = "" + this.normalizeCrlf;
																			}
																			else
																			{
																				this.normalizeCrlf = request.G();
																				result = "";
																			}
																		}
																		else
																		{
																			flag = !request.u("UsePSS");
																			if (!flag)
																			{
																				flag = request.l();
																				if (!flag)
																				{
																					this.usePss = request.G();
																					result = "";
																				}
																				else
																				{
																					result = "" + this.usePss;
																				}
																			}
																			else
																			{
																				flag = !request.u("RequireOAEP");
																				if (!flag)
																				{
																					flag = request.l();
																					if (!flag)
																					{
																						this.requireOaep = request.G();
																						result = "";
																					}
																					else
																					{
																						result = "" + this.requireOaep;
																					}
																				}
																				else
																				{
																					flag = !request.u("RequirePSS");
																					if (!flag)
																					{
																						flag = request.l();
																						if (!flag)
																						{
																							this.requirePss = request.G();
																							result = "";
																						}
																						else
																						{
																							result = "" + this.requirePss;
																						}
																					}
																					else
																					{
																						// The WrapDigestInfo setting is stored in
																						// allowSignatureChecks through its accessor pair;
																						// both are also passed to
																						// SmimeMessage.SetIncludeAttributes.
																						flag = !request.u("WrapDigestInfo");
																						if (!flag)
																						{
																							flag = !request.l();
																							if (!flag)
																							{
																								result = "" + this.getAllowSignatureChecks();
																							}
																							else
																							{
																								this.setAllowSignatureChecks(request.G());
																								result = "";
																							}
																						}
																						else
																						{
																							flag = !request.u("CloseInputStreamAfterProcess");
																							if (!flag)
																							{
																								flag = !request.l();
																								if (!flag)
																								{
																									result = "" + this.closeInputStream;
																								}
																								else
																								{
																									this.closeInputStream = request.G();
																									result = "";
																								}
																							}
																							else
																							{
																								flag = !request.u("CloseOutputStreamAfterProcess");
																								if (!flag)
																								{
																									flag = !request.l();
																									if (!flag)
																									{
																										result = "" + this.closeOutputStream;
																									}
																									else
																									{
																										this.closeOutputStream = request.G();
																										result = "";
																									}
																								}
																								else
																								{
																									// SMIMECapabilities is written from request.i()
																									// rather than request.t(), unlike the other string
																									// settings; verification later overwrites it with
																									// the value the decoder reports.
																									flag = !request.u("SMIMECapabilities");
																									if (!flag)
																									{
																										flag = !request.l();
																										if (!flag)
																										{
																											result = this.smimeCapabilities;
																										}
																										else
																										{
																											this.smimeCapabilities = request.i();
																											result = "";
																										}
																									}
																									else
																									{
																										// SignatureScheme and EncryptionPaddingScheme are
																										// read-only results filled by verifySignatureBlobs
																										// and decryptAndVerify.
																										flag = !request.u("SignatureScheme") || !request.l();
																										if (!flag)
																										{
																											result = this.signatureSchemeName;
																										}
																										else
																										{
																											flag = !request.u("EncryptionPaddingScheme") || !request.l();
																											if (!flag)
																											{
																												result = this.encryptionPaddingScheme;
																											}
																											else
																											{
																												flag = !request.u("InputContentType");
																												if (!flag)
																												{
																													flag = !request.l();
																													if (!flag)
																													{
																														result = this.inputContentType;
																													}
																													else
																													{
																														this.inputContentType = request.t();
																														result = "";
																													}
																												}
																												else
																												{
																													flag = !request.u("InputContentTransferEncoding");
																													if (!flag)
																													{
																														flag = !request.l();
																														if (!flag)
																														{
																															result = this.inputContentTransferEncoding;
																														}
																														else
																														{
																															this.inputContentTransferEncoding = request.t();
																															result = "";
																														}
																													}
																													else
																													{
																														// The two info-type settings are stored as integers
																														// from request.a() and passed to
																														// SmimeMessage.SetEncryptionType and
																														// SetSigningDigest.
																														flag = !request.u("RecipientInfoType");
																														if (!flag)
																														{
																															flag = !request.l();
																															if (!flag)
																															{
																																result = "" + this.recipientInfoType;
																															}
																															else
																															{
																																this.recipientInfoType = request.a();
																																result = "";
																															}
																														}
																														else
																														{
																															flag = !request.u("SignerInfoType");
																															if (!flag)
																															{
																																flag = !request.l();
																																if (!flag)
																																{
																																	result = "" + this.signerInfoType;
																																}
																																else
																																{
																																	this.signerInfoType = request.a();
																																	result = "";
																																}
																															}
																															else
																															{
																																flag = !request.u("UseAlgorithmOIDS");
																																if (!flag)
																																{
																																	flag = !request.l();
																																	if (!flag)
																																	{
																																		result = "" + this.useAlgorithmOids;
																																	}
																																	else
																																	{
																																		this.useAlgorithmOids = request.G();
																																		result = "";
																																	}
																																}
																																else
																																{
																																	flag = !request.u("VerifyCertChain");
																																	if (!flag)
																																	{
																																		flag = !request.l();
																																		if (!flag)
																																		{
																																			result = "" + this.verifyCertChain;
																																		}
																																		else
																																		{
																																			this.verifyCertChain = request.G();
																																			result = "";
																																		}
																																	}
																																	else
																																	{
																																		// This is an action rather than a setting, and it
																																		// matches only when request.l() is false. The value
																																		// must split on commas into exactly two parts
																																		// (signed data, then signature), each converted with
																																		// StringUtil.B. For example, "x,y" yields two parts,
																																		// while "x" or "x,y,z" raises the invalid-parameters
																																		// error.
																																		flag = !request.u("VerifyMessageSignature") || request.l();
																																		if (!flag)
																																		{
																																			string[] parts = StringUtil.m(request.i(), ",", true);
																																			flag = parts.Length == 2;
																																			if (!flag)
																																			{
																																				throw new EdiException(0, "Invalid input parameters.");
																																			}
																																			byte[] signedData = StringUtil.B(parts[0]);
																																			byte[] signature = StringUtil.B(parts[1]);
																																			this.verifySignatureBlobs(signedData, signature);
																																			result = "";
																																		}
																																		else
																																		{
																																			// Also an action: the value is converted with
																																			// StringUtil.B and parsed as CMS data, and the
																																			// result lists one line of certificate text per
																																			// signer.
																																			flag = !request.u("SignerCertsThumbprint") || request.l();
																																			if (!flag)
																																			{
																																				byte[] data = StringUtil.B(request.i());
																																				result = this.computeThumbprintText(data);
																																			}
																																			else
																																			{
																																				flag = !request.u("ProcessTransferEncodingForResult");
																																				if (!flag)
																																				{
																																					flag = !request.l();
																																					if (!flag)
																																					{
																																						result = "" + this.processTransferEncoding;
																																					}
																																					else
																																					{
																																						this.processTransferEncoding = request.G();
																																						result = "";
																																					}
																																				}
																																				else
																																				{
																																					// Decompress runs immediately whether the request is
																																					// a read or a write, and manages its own streams
																																					// outside runOperation.
																																					flag = !request.u("Decompress");
																																					if (!flag)
																																					{
																																						this.decompress();
																																						result = "";
																																					}
																																					else
																																					{
																																						flag = !request.u("UseCryptoAPI");
																																						if (!flag)
																																						{
																																							flag = request.l();
																																							if (!flag)
																																							{
																																								// Enabling is rejected with 702 when EmptyBytes.j()
																																								// is false. Disabling is always accepted.
																																								flag = EmptyBytes.j() || !request.G();
																																								if (!flag)
																																								{
																																									throw new EdiException(702, "UseCryptoAPI is not supported on this operating system.");
																																								}
																																								// UseCryptoAPI is stored as the inverse of the base
																																								// flag that UseInternalSecurityAPI sets directly, so
																																								// the two names control one setting with opposite
																																								// polarity.
																																								base.t(!request.G());
																																								result = "";
																																							}
																																							else
																																							{
																																								result = "" + !base.H();
																																							}
																																						}
																																						else
																																						{
																																							flag = !request.u("CSP");
																																							if (!flag)
																																							{
																																								// The CSP setting is reachable only while base.H()
																																								// is false; it reads and writes the signatureScheme
																																								// field.
																																								flag = !base.H();
																																								if (!flag)
																																								{
																																									throw new EdiException(10204, "Getting the CSP is not available when not using the Crypto API.");
																																								}
																																								flag = request.l();
																																								if (!flag)
																																								{
																																									this.setSignatureScheme(request.i());
																																									result = "";
																																								}
																																								else
																																								{
																																									result = this.getSignatureScheme();
																																								}
																																							}
																																							else
																																							{
																																								flag = !request.u("UseInternalSecurityAPI");
																																								if (!flag)
																																								{
																																									flag = request.l();
																																									if (!flag)
																																									{
																																										base.t(request.G());
																																										result = "";
																																									}
																																									else
																																									{
																																										result = "" + base.H();
																																									}
																																								}
																																								else
																																								{
																																									flag = !request.u("UseFIPSCompliantAPI");
																																									if (!flag)
																																									{
																																										flag = request.l();
																																										if (!flag)
																																										{
																																											// Writes to UseFIPSCompliantAPI go to the base
																																											// class, while reads return EmptyBytes.dxl directly.
																																											result = base.getCapability(request);
																																										}
																																										else
																																										{
																																											result = "" + EmptyBytes.dxl;
																																										}
																																									}
																																									else
																																									{
																																										result = base.getCapability(request);
																																									}
																																								}
																																							}
																																						}
																																					}
																																				}
																																			}
																																		}
																																	}
																																}
																															}
																														}
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		public void setInputStream(ByteStream stream)
		{
			// The stream is stored but not opened or validated; prepareStreams adopts it at the
			// next operation.
			this.inputSource = stream;
		}
		public void setOutputStream(ByteStream stream)
		{
			this.outputTarget = stream;
		}
		/// <summary>
		/// Runs operation 2, which runOperation dispatches to signOnly.
		/// </summary>
		public void encrypt()
		{
			this.runOperation(2);
		}
		/// <summary>
		/// Runs operation 3, which runOperation dispatches to encryptAndSign.
		/// </summary>
		public void sign()
		{
			this.runOperation(3);
		}
		/// <summary>
		/// Runs operation 5, which runOperation dispatches to decryptAndVerify.
		/// </summary>
		public void decrypt()
		{
			this.runOperation(5);
		}
		/// <summary>
		/// Runs operation 6, which runOperation dispatches to verifyDetached.
		/// </summary>
		public void verifySignature()
		{
			this.runOperation(6);
		}
		/// <summary>
		/// Runs operation 1, which only calls resetState and skips all stream handling.
		/// </summary>
		public void reset()
		{
			this.runOperation(1);
		}
		public void setSignerKey(CertificateEntry certificate)
		{
			// Null clears the key. A non-null entry for which Yt() is true is rejected with 702
			// before anything is stored.
			bool allowed = certificate == null || !certificate.Yt();
			if (!allowed)
			{
				throw new EdiException(702, "The SecurityKey store type is not supported for this operation.");
			}
			this.signerKey = certificate;
		}
		public void setRecipientKey(CertificateEntry certificate)
		{
			this.recipientKey = certificate;
		}
		public void setDecryptionKey(CertificateEntry certificate)
		{
			this.decryptionKey = certificate;
		}
		/// <summary>
		/// When a verification is in progress, the decoder immediately receives the updated list of
		/// extra certificates plus this one.
		/// </summary>
		public void setSigningCertificate(CertificateEntry certificate)
		{
			this.signingCertificate = certificate;
			bool noDecoder = this.activeDecoder == null;
			if (!noDecoder)
			{
				this.activeDecoder.Aj(this.getVerificationCertificates());
			}
		}
		public CertificateEntry getSigningKey()
		{
			CertificateEntry certificate = this.signingCertificate;
			return certificate;
		}
		public NodeList getExtraCertificates()
		{
			NodeList certificates = this.extraCertificates;
			return certificates;
		}
		public void setDetachedSignature(bool value)
		{
			this.detachedSignature = value;
		}
		public void setAllowSignatureChecks(bool value)
		{
			this.allowSignatureChecks = value;
		}
		public bool getAllowSignatureChecks()
		{
			bool value = this.allowSignatureChecks;
			return value;
		}
		/// <summary>
		/// Derives both keySize and encryptionAlgorithmOid. The input is upper-cased, normalized
		/// through StringUtil.G, and compared against the listed names to set keySize. Only then is
		/// it replaced by its OID, so the name comparisons must come before the GetOid call. For
		/// example, a normalized "AESGCM192" gives keySize 192; a name outside the list gives 0.
		/// </summary>
		public void setEncryptionAlgorithm(string algorithm)
		{
			algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			this.encryptionAlgorithmOid = StringUtil.G(algorithm);
			bool other = !this.encryptionAlgorithmOid.Equals("RC2CBC40");
			if (!other)
			{
				this.keySize = 40;
			}
			else
			{
				other = !this.encryptionAlgorithmOid.Equals("RC2CBC64");
				if (!other)
				{
					this.keySize = 64;
				}
				else
				{
					other = !this.encryptionAlgorithmOid.Equals("RC2CBC128");
					if (!other)
					{
						this.keySize = 128;
					}
					else
					{
						other = !this.encryptionAlgorithmOid.Equals("AESCBC128") && !this.encryptionAlgorithmOid.Equals("AESGCM") && !this.encryptionAlgorithmOid.Equals("AESGCM128");
						if (!other)
						{
							this.keySize = 128;
						}
						else
						{
							other = !this.encryptionAlgorithmOid.Equals("AESCBC192") && !this.encryptionAlgorithmOid.Equals("AESGCM192");
							if (!other)
							{
								this.keySize = 192;
							}
							else
							{
								other = !this.encryptionAlgorithmOid.Equals("AESCBC256") && !this.encryptionAlgorithmOid.Equals("AESGCM256");
								if (!other)
								{
									this.keySize = 256;
								}
								else
								{
									this.keySize = 0;
								}
							}
						}
					}
				}
			}
			this.encryptionAlgorithmOid = AlgorithmOidMap.GetOid(this.encryptionAlgorithmOid);
			// Applies a 128 default only when the resulting OID is one of the two listed values
			// and no size was derived from the name.
			other = !this.encryptionAlgorithmOid.Equals("1.2.840.113549.3.2") && !this.encryptionAlgorithmOid.Equals("2.16.840.1.101.3.4.1.2") || this.keySize != 0;
			if (!other)
			{
				this.keySize = 128;
			}
		}
		public void setIncludeSignerCerts(bool value)
		{
			this.includeSignerCerts = value;
		}
		public void setUseOaepOutput(bool value)
		{
			this.useOaepOutput = value;
		}
		public void setIncludeHeaders(bool value)
		{
			this.includeHeaders = value;
		}
		public void setOverwrite(bool value)
		{
			this.overwriteOutput = value;
		}
		public string getContentHeaders()
		{
			string text = this.joinHeaders(this.contentHeaders);
			return text;
		}
		public void setContentHeaders(string text)
		{
			AttributeListHelper.G(this.contentHeaders, text);
		}
		/// <summary>
		/// Formats each header as "Name:" followed by " value" and CRLF; a header with an empty
		/// name gives just " value" and CRLF. For example, ("Content-Type", "text/plain") becomes
		/// "Content-Type: text/plain\r\n", and ("", "x") becomes " x\r\n". The result feeds
		/// isInputSigned, isInputEncrypted and the decoders.
		/// </summary>
		public string joinHeaders(NodeList headers)
		{
			string text = "";
			int index = 0;
			while (index < headers.Count)
			{
				bool hasName = ((ElementPair) headers[index]).YOY().Length > 0;
				if (hasName)
				{
					text = text + ((ElementPair) headers[index]).YOY() + ":";
				}
				text = text + " " + ((ElementPair) headers[index]).YOJ() + "\r\n";
				index++;
			}
			string result = text;
			return result;
		}
		public void setSignedHeaders(string text)
		{
			AttributeListHelper.G(this.signedContentHeaders, text);
		}
		public string getSignedHeaders()
		{
			string text = this.joinHeaders(this.signedContentHeaders);
			return text;
		}
		/// <summary>
		/// Uses a lowercase substring test over all input headers, so any of the three markers
		/// anywhere in a name or value counts; with no headers the result is false.
		/// </summary>
		public bool isInputSigned()
		{
			string headers = this.joinHeaders(this.contentHeaders).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			bool result;
			bool missing = headers.IndexOf("application/pkcs7-signature", System.StringComparison.Ordinal) == -1;
			if (!missing)
			{
				result = true;
			}
			else
			{
				missing = headers.IndexOf("application/x-pkcs7-signature", System.StringComparison.Ordinal) == -1;
				if (!missing)
				{
					result = true;
				}
				else
				{
					missing = headers.IndexOf("signed-data", System.StringComparison.Ordinal) == -1;
					if (!missing)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Same test as isInputSigned, using the enveloped-content markers.
		/// </summary>
		public bool isInputEncrypted()
		{
			string headers = this.joinHeaders(this.contentHeaders).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			bool result;
			bool missing = headers.IndexOf("application/pkcs7-mime", System.StringComparison.Ordinal) == -1;
			if (!missing)
			{
				result = true;
			}
			else
			{
				missing = headers.IndexOf("application/x-pkcs7-mime", System.StringComparison.Ordinal) == -1;
				if (!missing)
				{
					result = true;
				}
				else
				{
					missing = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("enveloped-data", System.StringComparison.Ordinal) == -1;
					if (!missing)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
		public NodeList getRecipientCertificates()
		{
			NodeList certificates = this.recipientCertificates;
			return certificates;
		}
		public string getDigestName()
		{
			string name = this.digestAlgorithmOid;
			return name;
		}
		/// <summary>
		/// The name is upper-cased and normalized before OID lookup, so the stored value is an OID,
		/// not the name given.
		/// </summary>
		public void setDigestAlgorithmName(string name)
		{
			name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			this.digestAlgorithmOid = AlgorithmOidMap.GetOid(StringUtil.G(name));
		}
		/// <summary>
		/// The append flag and ApplyB64Encoding share applyBase64Encoding.
		/// </summary>
		public bool getAppendFlag()
		{
			bool value = this.applyBase64Encoding;
			return value;
		}
		public void setAppendFlag(bool value)
		{
			this.applyBase64Encoding = value;
		}
		public void setHeaderFlag(bool value)
		{
			this.headerCollection.o(value);
		}
		protected internal string getSignatureScheme()
		{
			string scheme = this.signatureScheme;
			return scheme;
		}
		protected internal void setSignatureScheme(string scheme)
		{
			this.signatureScheme = scheme;
		}
		/// <summary>
		/// Unlike joinHeaders, writes "Name: value" with the space after the colon, and writes a
		/// nameless header as the bare value. ("", "x") therefore becomes "x\r\n". This form
		/// becomes contentHeaderText and is fed to the message builders.
		/// </summary>
		public string joinHeadersInterface(NodeList headers)
		{
			string text = "";
			int index = 0;
			while (index < headers.Count)
			{
				ElementPair header = (ElementPair) headers[index];
				bool hasName = header.YOY().Length > 0;
				if (hasName)
				{
					text = text + header.YOY() + ": ";
				}
				text = text + header.YOJ() + "\r\n";
				index++;
			}
			string result = text;
			return result;
		}
		public void setUseAlgorithmOidsFlag(bool value)
		{
			this.usePss = value;
		}
		public void setUseOaepFlag(bool value)
		{
			this.useOaep = value;
		}
		public void setOaepHashAlgorithm(string name)
		{
			this.oaepHashName = name;
		}
		public string getOaepHashAlgorithm()
		{
			string name = this.oaepHashName;
			return name;
		}
		public string getMgf1HashAlgorithm()
		{
			string name = this.mgf1HashName;
			return name;
		}
		public void setMgf1HashAlgorithm(string name)
		{
			this.mgf1HashName = name;
		}
		public void setOaepParams(string parameters)
		{
			this.oaepParameters = parameters;
		}
		public string getOaepParams()
		{
			string parameters = this.oaepParameters;
			return parameters;
		}
		/// <summary>
		/// Creates the SmimeProcessor on first use and reuses it for the life of this object.
		/// prepareStreams resets it and finishStreams cleans it up around each operation.
		/// </summary>
		private SmimeProcessor getSmimeProcessor()
		{
			bool exists = !(this.processor == null);
			if (!exists)
			{
				this.processor = new SmimeProcessor(this);
			}
			SmimeProcessor result = (SmimeProcessor) this.processor;
			return result;
		}
		/// <summary>
		/// Hashes data with the algorithm chosen by hashAlgorithmCode: for example, 4 gives
		/// "sha-256" and 3 gives "sha-224". Any code outside 1 to 6 returns at once and leaves
		/// messageDigest unchanged. Cryptographic failures are rethrown as EdiException.
		/// </summary>
		protected internal void setDigestAlgorithm(byte[] data)
		{
			string algorithm = "";
			bool other = !(this.hashAlgorithmCode == 2);
			if (!other)
			{
				algorithm = "md5";
			}
			else
			{
				other = !(this.hashAlgorithmCode == 1);
				if (!other)
				{
					algorithm = "sha1";
				}
				else
				{
					other = !(this.hashAlgorithmCode == 4);
					if (!other)
					{
						algorithm = "sha-256";
					}
					else
					{
						other = !(this.hashAlgorithmCode == 5);
						if (!other)
						{
							algorithm = "sha-384";
						}
						else
						{
							other = !(this.hashAlgorithmCode == 6);
							if (!other)
							{
								algorithm = "sha-512";
							}
							else
							{
								other = !(this.hashAlgorithmCode == 3);
								if (!other)
								{
									algorithm = "sha-224";
								}
								else
								{
									return ;
								}
							}
						}
					}
				}
			}
			try
			{
				this.messageDigest = DigestHelper.i(algorithm, data);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new EdiException(ex);
			}
		}
		internal void clearMessageDigest()
		{
			this.messageDigest = EmptyBytes.f;
		}
		/// <summary>
		/// Restores per-message defaults: detached signatures and signer certificates on, 3DES and
		/// SHA256 names, a text/plain header block, and empty header, recipient and file-name
		/// state. The stream objects, signer, decryption and recipient keys, and the OAEP/PSS flags
		/// keep their values.
		/// </summary>
		public void resetState()
		{
			this.operationState = 0;
			this.includeSignerCerts = true;
			this.detachedSignature = true;
			this.inputBytes = EmptyBytes.f;
			this.outputBytes = EmptyBytes.f;
			this.contentHeaders.Clear();
			this.signedContentHeaders.Clear();
			this.recipientCertificates.Clear();
			base.t(true);
			this.setEncryptionAlgorithm("3DES");
			this.setDigestAlgorithmName("SHA256");
			this.contentHeaderText = "Content-Type: text/plain\r\n";
			this.inputFileName = "";
			this.outputFileName = "";
			this.closeInputStream = false;
			this.closeOutputStream = false;
			this.useRandomFilling = true;
			this.inputContentType = "";
			this.inputContentTransferEncoding = "";
			this.signingCertificate = null;
			this.overwriteOutput = true;
			this.includeHeaders = false;
		}
		/// <summary>
		/// Runs one operation end to end. The digest is cleared and operationState is set first,
		/// because prepareStreams consults usesPlatformProcessor, which reads the state. Operations
		/// 0 and 1 only reset and return before any stream is touched. Operations 2 to 9 run inside
		/// prepareStreams/finishStreams, and operationState returns to 0 only after a successful
		/// run.
		/// </summary>
		internal void runOperation(int operation)
		{
			this.clearMessageDigest();
			this.operationState = operation;
			bool flag = (operation == 0) || (operation == 1);
			if (!flag)
			{
				this.prepareStreams();
			}
			try
			{
				switch (operation)
				{
				case 0:
				case 1:
					this.resetState();
					return ;
	
				case 2:
					this.signOnly();
					break;
	
				case 3:
					this.encryptAndSign();
					break;
	
				case 4:
					this.encryptOnly();
					break;
	
				case 5:
					this.decryptAndVerify();
					break;
	
				case 6:
					this.verifyDetached();
					break;
	
				case 7:
					this.decryptSigned();
					break;
	
				case 8:
					this.signDetachedEnvelope();
					break;
	
				case 9:
					this.decryptEnveloped();
					break;
				}
			}
			catch (EdiException ex)
			{
				// On failure, the platform path lets SmimeProcessor.Cleanup release its resources.
				// Otherwise only streams this object opened are closed, and close errors are
				// ignored so the original exception is the one rethrown.
				flag = !this.usesPlatformProcessor();
				if (!flag)
				{
					this.getSmimeProcessor().Cleanup();
				}
				else
				{
					try
					{
						flag = !this.ownsInputStream;
						if (!flag)
						{
							this.inputStream.ZL();
							this.inputStream = null;
						}
						flag = !this.ownsOutputStream;
						if (!flag)
						{
							this.outputStream.ZL();
							this.outputStream = null;
						}
					}
					catch (System.Exception)
					{
					}
				}
				throw ex;
			}
			this.finishStreams();
			this.operationState = 0;
		}
		/// <summary>
		/// Operation 8 writes through the encoder and never uses outputStream, so prepareStreams
		/// and finishStreams skip the SmimeProcessor steps and output capture for this state.
		/// </summary>
		public void signDetachedEnvelope()
		{
			EnvelopedDataEncoder encoder = new EnvelopedDataEncoder(this.messageSource);
			encoder.j(this.useAlgorithmOids);
			encoder.e(this.joinHeadersInterface(this.contentHeaders), this.inputStream);
		}
		public void decryptEnveloped()
		{
			// When includeHeaders is set, the probe is skipped and headers are always read from
			// the stream. Otherwise they are read only when the start of the data passes the
			// signature-tag check.
			bool flag = !this.includeHeaders && !this.streamHasSignatureTag();
			if (!flag)
			{
				this.readLineEndings();
			}
			SignedDataDecoder decoder = new SignedDataDecoder(this.messageSource, EmptyBytes.dxr, this.outputStream);
			decoder.AQ(true);
			decoder.Aw(true);
			decoder.w(this.getContentHeaders(), this.inputStream);
		}
		/// <summary>
		/// Operation 2: builds recipient-based output. It uses SmimeProcessor.Encrypt on the
		/// platform path. Otherwise it requires at least one recipient certificate, configures the
		/// cipher, recipients and OAEP options on an SmimeMessage, and streams the built MIME data
		/// into the output.
		/// </summary>
		public void signOnly()
		{
			bool flag = !this.usesPlatformProcessor();
			if (!flag)
			{
				this.getSmimeProcessor().Encrypt(this.inputStream, this.outputStream, this.contentHeaders, this.signedContentHeaders);
			}
			else
			{
				this.prepareContentHeaders(2);
				this.checkEncryptionCertificate();
				SmimeMessage message = new SmimeMessage(EmptyBytes.dxr);
				message.SetCipherAlgorithm(this.encryptionAlgorithmOid);
				message.SetRecipients(this.recipientCertificates);
				message.SetPadding(this.useOaep);
				message.SetDigestAlgorithm(this.getOaepHashAlgorithm());
				message.SetKeyLabel(this.getMgf1HashAlgorithm());
				message.SetCertPassword(this.getOaepParams());
				message.SetEncryptionType(this.recipientInfoType);
				// The header block is passed only when includeInternalHeaders is true; otherwise
				// an empty string is passed.
				ByteStream mimeStream = message.BuildMimeStream(this.inputStream, true, false, false, this.includeInternalHeaders ? this.contentHeaderText : "", this.applyBase64Encoding, 0);
				try
				{
					// With includeHeaders the MIME headers go at the front of the output;
					// otherwise they are kept in signedContentHeaders for the caller to read.
					bool skipHeaders = !this.includeHeaders;
					if (!skipHeaders)
					{
						this.outputStream.hY(StringUtil.kI(message.GetMimeHeaders()));
					}
					else
					{
						this.setSignedHeaders(message.GetMimeHeaders());
					}
					int count;
					// Copies in 64 KiB chunks until hO returns 0 or less; only the count actually
					// read is written each time.
					byte[] buffer = new byte[65536];
					while ((count = mimeStream.hO(buffer)) > 0)
					{
						this.outputStream.MA(buffer, 0, count);
					}
				}
				catch (IOException ex)
				{
					throw new EdiException(10220, "Unable to encrypt stream (" + EdiException.G(ex, true) + ").");
				}
			}
		}
		/// <summary>
		/// Operation 3: requires a usable signer key and configures an SmimeMessage with signer,
		/// digest, detached-signature and certificate-inclusion options. It runs locally whenever
		/// usesPlatformProcessor is false, which is always the case for state 3 once base.H() is
		/// true.
		/// </summary>
		public void encryptAndSign()
		{
			bool flag = !this.usesPlatformProcessor();
			if (!flag)
			{
				this.getSmimeProcessor().Sign(this.inputStream, this.outputStream, this.contentHeaders, this.signedContentHeaders);
			}
			else
			{
				this.prepareContentHeaders(3);
				this.checkDigitalIdPresent();
				// Zero makes setDigestAlgorithm a no-op, so no digest from an earlier state is
				// recomputed during this operation.
				this.hashAlgorithmCode = 0;
				SmimeMessage message = new SmimeMessage(EmptyBytes.dxr);
				message.SetIncludeSignerCert(this.applyBase64EncodingOff);
				message.SetSignerCertificate(this.signerKey);
				message.SetSigningDigest(this.signerInfoType);
				message.SetSecondaryCertificate(this.recipientKey);
				message.SetSignDetached(this.detachedSignature);
				message.SetKeepAttachments(this.generateSignatureTimestamp);
				message.SetHashName(this.digestAlgorithmOid);
				message.SetSignerCertsIncluded(this.includeSignerCerts);
				message.SetIncludeCrl(this.useOaepOutput);
				message.SetIncludeAttributes(this.allowSignatureChecks);
				message.SetHeadersOnly(this.usePss);
				message.SetDecodeTransferEncoding(this.decodeTransferEncoding);
				message.SetSignerSubject(this.smimeCapabilities);
				ByteStream mimeStream = message.BuildMimeStream(this.inputStream, false, false, true, this.includeInternalHeaders ? this.contentHeaderText : "", this.applyBase64Encoding, 0);
				try
				{
					bool skipHeaders = !this.includeHeaders;
					if (!skipHeaders)
					{
						this.outputStream.hY(StringUtil.kI(message.GetMimeHeaders()));
					}
					else
					{
						this.setSignedHeaders(message.GetMimeHeaders());
					}
					int count;
					byte[] buffer = new byte[65536];
					while ((count = mimeStream.hO(buffer)) > 0)
					{
						this.outputStream.MA(buffer, 0, count);
					}
				}
				catch (IOException ex)
				{
					throw new EdiException(10220, "Unable to encrypt stream (" + EdiException.G(ex, true) + ").");
				}
			}
		}
		/// <summary>
		/// Operation 4 combines the signing and recipient settings of the two previous workers.
		/// Unlike them, it always passes contentHeaderText, whatever includeInternalHeaders is set
		/// to.
		/// </summary>
		public void encryptOnly()
		{
			bool flag = !this.usesPlatformProcessor();
			if (!flag)
			{
				this.getSmimeProcessor().SignThenEncrypt(this.inputStream, this.outputStream, this.contentHeaders, this.signedContentHeaders);
			}
			else
			{
				this.prepareContentHeaders(4);
				this.checkEncryptionCertificate();
				this.hashAlgorithmCode = 0;
				SmimeMessage message = new SmimeMessage(EmptyBytes.dxr);
				message.SetIncludeSignerCert(this.applyBase64EncodingOff);
				message.SetSignerCertificate(this.signerKey);
				message.SetSecondaryCertificate(this.recipientKey);
				message.SetSignDetached(this.detachedSignature);
				message.SetCipherAlgorithm(this.encryptionAlgorithmOid);
				message.SetKeepAttachments(this.generateSignatureTimestamp);
				message.SetHashName(this.digestAlgorithmOid);
				message.SetSignerCertsIncluded(this.includeSignerCerts);
				message.SetIncludeCrl(this.useOaepOutput);
				message.SetRecipients(this.recipientCertificates);
				message.SetPadding(this.useOaep);
				message.SetDigestAlgorithm(this.getOaepHashAlgorithm());
				message.SetKeyLabel(this.getMgf1HashAlgorithm());
				message.SetCertPassword(this.getOaepParams());
				message.SetIncludeAttributes(this.allowSignatureChecks);
				message.SetHeadersOnly(this.usePss);
				message.SetDecodeTransferEncoding(this.decodeTransferEncoding);
				message.SetEncryptionType(this.recipientInfoType);
				message.SetSigningDigest(this.signerInfoType);
				message.SetSignerSubject(this.smimeCapabilities);
				ByteStream mimeStream = message.BuildMimeStream(this.inputStream, true, false, true, this.contentHeaderText, this.applyBase64Encoding, 0);
				try
				{
					bool skipHeaders = !this.includeHeaders;
					if (!skipHeaders)
					{
						this.outputStream.hY(StringUtil.kI(message.GetMimeHeaders()));
					}
					else
					{
						this.setSignedHeaders(message.GetMimeHeaders());
					}
					int count;
					byte[] buffer = new byte[65536];
					while ((count = mimeStream.hO(buffer)) > 0)
					{
						this.outputStream.MA(buffer, 0, count);
					}
				}
				catch (IOException ex)
				{
					throw new EdiException(10220, "Unable to encrypt stream (" + EdiException.G(ex, true) + ").");
				}
			}
		}
		/// <summary>
		/// Operation 5: after optional header extraction, decodes the input into the output. On the
		/// local path, results flow back into this object: signed headers, the encryption algorithm
		/// (which also recomputes keySize) and the padding scheme.
		/// </summary>
		public void decryptAndVerify()
		{
			bool flag = !this.includeHeaders && !this.streamHasSignatureTag();
			if (!flag)
			{
				this.readLineEndings();
			}
			flag = !this.usesPlatformProcessor();
			if (!flag)
			{
				this.getSmimeProcessor().Decrypt(this.inputStream, this.outputStream, this.contentHeaders, this.signedContentHeaders);
			}
			else
			{
				SignedDataDecoder decoder = new SignedDataDecoder(this.messageSource, EmptyBytes.dxr, this.outputStream);
				decoder.xH(this.useRandomFilling);
				decoder.j(true);
				decoder.xk(this.requireOaep);
				decoder.xo(this.requirePss);
				decoder.o(this.signerKey);
				decoder.D(this.decryptionKey);
				decoder.AH(this.recipientCertificateText);
				decoder.Al(this.recipientCertificateFile);
				decoder.xQ(this.processTransferEncoding);
				decoder.Ao(this.parseInternalHeaders);
				decoder.w(this.getContentHeaders(), this.inputStream);
				this.setSignedHeaders(decoder.C());
				this.setEncryptionAlgorithm(decoder.B());
				this.encryptionPaddingScheme = decoder.l();
				// The decoder finishes reading before this check; when Xe() is true, the operation
				// fails with 10192 even though output may already have been written.
				flag = !decoder.Xe();
				if (!flag)
				{
					throw new EdiException(10192, "Unable to decrypt message.");
				}
			}
		}
		/// <summary>
		/// Runs outside runOperation and calls prepareStreams and finishStreams itself, so
		/// operationState and messageDigest are not touched by this call.
		/// </summary>
		private void decompress()
		{
			this.prepareStreams();
			bool flag = !this.includeHeaders && !this.streamHasSignatureTag();
			if (!flag)
			{
				this.readLineEndings();
			}
			SignedDataDecoder decoder = new SignedDataDecoder(this.messageSource, EmptyBytes.dxr, this.outputStream);
			decoder.xQ(this.processTransferEncoding);
			decoder.Ao(this.parseInternalHeaders);
			decoder.w(this.getContentHeaders(), this.inputStream);
			this.setSignedHeaders(decoder.C());
			this.finishStreams();
		}
		/// <summary>
		/// Operation 6: verifies a signed message. The platform path uses SmimeProcessor.Verify.
		/// Otherwise the configured decoder is kept in activeDecoder while it runs, and the signer,
		/// verified certificates and capabilities it reports replace the current values.
		/// </summary>
		public void verifyDetached()
		{
			bool flag = !this.includeHeaders && !this.streamHasSignatureTag();
			if (!flag)
			{
				this.readLineEndings();
			}
			flag = !this.usesPlatformProcessor();
			if (!flag)
			{
				this.getSmimeProcessor().Verify(this.inputStream, this.outputStream, this.contentHeaders, this.signedContentHeaders);
			}
			else
			{
				try
				{
					this.activeDecoder = new SignedDataDecoder(this.messageSource, EmptyBytes.dxr, this.outputStream);
					this.activeDecoder.AQ(true);
					this.activeDecoder.xk(this.requireOaep);
					this.activeDecoder.xo(this.requirePss);
					this.activeDecoder.Aj(this.getVerificationCertificates());
					this.activeDecoder.Ao(this.parseInternalHeaders);
					this.activeDecoder.Ak(this.verifyCertChain);
					this.activeDecoder.xw(this.normalizeMic);
					this.activeDecoder.w(this.getContentHeaders(), this.inputStream);
					this.setSignedHeaders(this.activeDecoder.C());
					this.signingCertificate = this.activeDecoder.Xf();
					this.verifiedCertificates = this.activeDecoder.Xq();
					this.smimeCapabilities = this.activeDecoder.XX();
				}
				catch (System.Exception ex)
				{
					// Every failure becomes a SmimeCertificateException. Code 10201 from an
					// EdiException is kept, and every other code or exception type becomes 10196.
					flag = !(ex is EdiException);
					if (!flag)
					{
						int code = ((EdiException) ex).G();
						flag = code == 10201;
						if (!flag)
						{
							code = 10196;
						}
						throw new SmimeCertificateException(ex, code, "Unable to verify signature: " + EdiException.G(ex));
					}
					throw new SmimeCertificateException(ex, 10196, "Unable to verify signature: " + EdiException.G(ex));
				}
				finally
				{
					// Cleared in all cases so setSigningCertificate stops forwarding to a finished
					// decoder.
					this.activeDecoder = null;
				}
			}
		}
		/// <summary>
		/// Verifies a signature over separately supplied data without touching the streams.
		/// Verified certificates are appended to the existing list, while signer, digest name,
		/// digest, capabilities and scheme name are replaced by what SignatureVerifier returns.
		/// Errors map to codes as in verifyDetached.
		/// </summary>
		public void verifySignatureBlobs(byte[] signedData, byte[] signature)
		{
			try
			{
				SignatureVerifier verifier = new SignatureVerifier(null, null, this.getVerificationCertificates(), "");
				verifier.X(this.requirePss);
				SignatureRequest info = verifier.o(signedData, signature, false);
				this.verifiedCertificates.AddRange(verifier.V());
				this.signingCertificate = info.Signer;
				this.setDigestAlgorithmName(info.Reason);
				this.messageDigest = info.Content;
				this.smimeCapabilities = info.Location;
				this.signatureSchemeName = info.ContactInfo;
			}
			catch (System.Exception ex)
			{
				bool other = !(ex is EdiException);
				if (!other)
				{
					int code = ((EdiException) ex).G();
					other = code == 10201;
					if (!other)
					{
						code = 10196;
					}
					throw new SmimeCertificateException(ex, code, "Unable to verify signature: " + EdiException.G(ex));
				}
				throw new SmimeCertificateException(ex, 10196, "Unable to verify signature: " + EdiException.G(ex));
			}
		}
		/// <summary>
		/// Parses data as a CMS document and lists, one per line, the YN() text of each signer's
		/// certificate. The certificate is taken from signerInfo.K, or else from signerInfo.hav,
		/// and signers with neither are skipped. CRLF goes only between entries, so a single signer
		/// gives one line with no trailing break.
		/// </summary>
		public string computeThumbprintText(byte[] data)
		{
			CmsDocument document = new CmsDocument();
			document.t(data);
			CmsSignerInfos signerInfos = (CmsSignerInfos) document.k.H;
			TextBuilder2 builder = new TextBuilder2();
			int index = 0;
			while (index < signerInfos.hbd.k())
			{
				CmsSignerInfo signerInfo = (CmsSignerInfo) signerInfos.hbd.N(index);
				CertificateEntry certificate = null;
				bool missing = signerInfo.K == null;
				if (!missing)
				{
					certificate = new CertificateEntry(signerInfo.K.H());
				}
				else
				{
					missing = signerInfo.hav == null;
					if (!missing)
					{
						certificate = new CertificateEntry(signerInfo.hav.G.K.H());
					}
				}
				missing = certificate == null;
				if (!missing)
				{
					missing = builder.G() <= 0;
					if (!missing)
					{
						builder.YLb("\r\n");
					}
					builder.YLb(certificate.YN());
				}
				index++;
			}
			string text = builder.i();
			return text;
		}
		/// <summary>
		/// Always builds a new list with the extra certificates first and the signing certificate
		/// last, so decoders never hold the extraCertificates field itself.
		/// </summary>
		private NodeList getVerificationCertificates()
		{
			NodeList certificates = new NodeList();
			bool none = this.extraCertificates == null || !(this.extraCertificates.Count > 0);
			if (!none)
			{
				certificates.AddRange(this.extraCertificates);
			}
			none = this.signingCertificate == null;
			if (!none)
			{
				certificates.Add(this.signingCertificate);
			}
			NodeList result = certificates;
			return result;
		}
		/// <summary>
		/// Operation 7: decrypts and verifies in one pass. It requires a signer key and gives the
		/// decoder both decryption and verification settings, then records signed headers, signer
		/// and verified certificates. Xe() being true raises 10192 afterward.
		/// </summary>
		public void decryptSigned()
		{
			bool flag = !this.includeHeaders && !this.streamHasSignatureTag();
			if (!flag)
			{
				this.readLineEndings();
			}
			flag = !this.usesPlatformProcessor();
			if (!flag)
			{
				this.getSmimeProcessor().DecryptAndVerify(this.inputStream, this.outputStream, this.contentHeaders, this.signedContentHeaders);
			}
			else
			{
				this.checkDigitalIdPresent();
				SignedDataDecoder decoder = new SignedDataDecoder(this.messageSource, EmptyBytes.dxr, this.outputStream);
				decoder.xH(this.useRandomFilling);
				decoder.j(true);
				decoder.AQ(true);
				decoder.xQ(this.processTransferEncoding);
				decoder.xk(this.requireOaep);
				decoder.xo(this.requirePss);
				decoder.o(this.signerKey);
				decoder.AH(this.recipientCertificateText);
				decoder.Al(this.recipientCertificateFile);
				decoder.Aj(this.getVerificationCertificates());
				decoder.Ak(this.verifyCertChain);
				decoder.w(this.getContentHeaders(), this.inputStream);
				this.setSignedHeaders(decoder.C());
				this.signingCertificate = decoder.Xf();
				this.verifiedCertificates = decoder.Xq();
				flag = !decoder.Xe();
				if (!flag)
				{
					throw new EdiException(10192, "Unable to decrypt message.");
				}
			}
		}
		/// <summary>
		/// Peeks at up to 8192 bytes to decide whether the data starts with a tagged signature
		/// header. It looks for EmptyBytes.Y in the buffer and passes the bytes before it to
		/// SignedDataDecoder.F. The bytes read are prepended back onto the wrapper stream, and
		/// inputStream is replaced by that wrapper, so later readers still see the full input.
		/// </summary>
		public bool streamHasSignatureTag()
		{
			bool found;
			try
			{
				found = false;
				CrlfNormalizingStream stream = null;
				bool wrap = !(this.inputStream is CrlfNormalizingStream);
				if (!wrap)
				{
					stream = (CrlfNormalizingStream) this.inputStream;
				}
				else
				{
					stream = new CrlfNormalizingStream(this.inputStream);
				}
				byte[] buffer = new byte[8192];
				int count = stream.Read(buffer);
				bool hasData = count > 0;
				if (hasData)
				{
					ByteBuffer2 data = new ByteBuffer2(buffer, 0, count);
					int end = data.D(EmptyBytes.Y);
					// A chunk without the EmptyBytes.Y sequence counts as untagged, as does an
					// empty stream.
					bool notTagged = end < 0 || !SignedDataDecoder.F(data.e(0, end), true);
					if (!notTagged)
					{
						found = true;
					}
					stream.Prepend(data.X());
				}
				this.inputStream = stream;
				bool result = found;
				return result;
			}
			catch (System.IO.IOException ex)
			{
				throw new EdiException(0, "Error reading data:" + EdiException.G(ex));
			}
		}
		/// <summary>
		/// Reads single bytes until a blank line ends the header block: LF followed by LF, or LF
		/// followed by CR LF. For "A: b\r\n\r\nbody" it stops after the second LF, having buffered
		/// "A: b\r\n\r\n", and leaves "body" in the stream. The buffered text is then parsed into
		/// contentHeaders.
		/// </summary>
		public void readLineEndings()
		{
			try
			{
				ByteBuffer2 buffer = new ByteBuffer2();
				int value;
				while ((value = this.inputStream.ZI()) > -1)
				{
					buffer.N((byte) value);
					bool other = !(value == 10);
					if (!other)
					{
						value = this.inputStream.ZI();
						buffer.N((byte) value);
						other = !(value == 13);
						if (!other)
						{
							value = this.inputStream.ZI();
							buffer.N((byte) value);
							other = !(value == 10);
							if (!other)
							{
								break;
							}
						}
						else
						{
							other = !(value == 10);
							if (!other)
							{
								break;
							}
						}
					}
				}
				this.setContentHeaders(buffer.C());
			}
			catch (System.IO.IOException ex)
			{
				throw new EdiException(0, "Error reading data:" + EdiException.G(ex));
			}
		}
		/// <summary>
		/// Chooses the SmimeProcessor path. It is false when EmptyBytes.j() is false and true when
		/// base.H() is false. With base.H() true, states 3 and 6 never use it, and other states use
		/// it only when the signer key or signing certificate reports "IdEcPublicKey" from QV().
		/// </summary>
		private bool usesPlatformProcessor()
		{
			bool result;
			bool flag = EmptyBytes.j();
			if (!flag)
			{
				result = false;
			}
			else
			{
				flag = base.H();
				if (!flag)
				{
					result = true;
				}
				else
				{
					flag = this.operationState == 3 || this.operationState == 6;
					if (!flag)
					{
						result = this.signerKey != null && this.signerKey.QV() == "IdEcPublicKey" || this.signingCertificate != null && this.signingCertificate.QV() == "IdEcPublicKey";
					}
					else
					{
						result = false;
					}
				}
			}
			bool value = result;
			return value;
		}
		/// <summary>
		/// Resolves the working streams for one operation. Input comes from inputSource, else a
		/// file, else inputBytes; output comes from outputTarget, else a file, else a memory sink.
		/// Streams created here are marked as owned so finishStreams closes them and captures
		/// memory output.
		/// </summary>
		protected internal void prepareStreams()
		{
			bool flag = !this.usesPlatformProcessor() || this.operationState == 8;
			if (!flag)
			{
				this.getSmimeProcessor().Reset();
			}
			// The overwrite error applies only when output goes to a named file with no
			// outputTarget and Overwrite is off, and the FileLocator check on that name holds.
			flag = this.outputTarget != null || this.outputFileName.Length <= 0 || this.overwriteOutput || !new FileLocator(this.outputFileName).o();
			if (!flag)
			{
				throw new EdiException(10289, "OutputFile already exists and Overwrite is False.");
			}
			this.ownsInputStream = this.ownsOutputStream = false;
			this.inputStream = this.inputSource;
			flag = this.inputStream != null;
			if (!flag)
			{
				// A file is opened only when StringUtil.Gp rejects inputFileName; otherwise
				// inputBytes are read from memory.
				flag = StringUtil.Gp(this.inputFileName);
				if (!flag)
				{
					try
					{
						this.inputStream = new BufferedOutputStream(new FileInputSource(this.inputFileName));
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new EdiException(ex);
					}
				}
				else
				{
					this.inputStream = new MemoryInputSource(this.inputBytes);
				}
				this.ownsInputStream = true;
			}
			// CRLF normalization wraps whichever input was chosen, including a caller-supplied
			// stream.
			flag = !this.normalizeCrlf;
			if (!flag)
			{
				this.inputStream = new CrlfNormalizingStream(this.inputStream, true);
			}
			this.outputStream = this.outputTarget;
			flag = this.outputStream != null;
			if (!flag)
			{
				flag = StringUtil.Gp(this.outputFileName);
				if (!flag)
				{
					try
					{
						this.outputStream = new FileOutputSink(new FileOutputStream(this.outputFileName));
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new EdiException(ex);
					}
				}
				else
				{
					this.outputStream = new MemoryOutputSink();
				}
				this.ownsOutputStream = true;
			}
		}
		/// <summary>
		/// Releases the streams after a successful operation. Input is closed when owned or when
		/// closeInputStream is set. For owned output outside state 8, the bytes are copied into
		/// outputBytes from either a MemoryStream base or a MemoryOutputSink before the output is
		/// closed, because the capture must happen first.
		/// </summary>
		protected internal void finishStreams()
		{
			bool flag = !this.usesPlatformProcessor() || this.operationState == 8;
			if (!flag)
			{
				this.getSmimeProcessor().Cleanup();
			}
			try
			{
				flag = !this.ownsInputStream && !this.closeInputStream;
				if (!flag)
				{
					this.inputStream.ZL();
					this.inputStream = null;
				}
				flag = !this.ownsOutputStream;
				if (!flag)
				{
					flag = this.operationState == 8;
					if (!flag)
					{
						flag = this.outputStream == null;
						if (!flag)
						{
							Stream baseStream = this.outputStream.s;
							flag = !(baseStream is System.IO.MemoryStream);
							if (!flag)
							{
								this.outputBytes = ((System.IO.MemoryStream) baseStream).ToArray();
							}
						}
						flag = !(this.outputStream is MemoryOutputSink);
						if (!flag)
						{
							this.outputBytes = ((MemoryOutputSink) this.outputStream).Q();
						}
					}
				}
				flag = !this.ownsOutputStream && !this.closeOutputStream;
				if (!flag)
				{
					this.outputStream.ZL();
					this.outputStream = null;
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new EdiException(0, "Error writing data (" + EdiException.G(ex, true) + ").");
			}
		}
		/// <summary>
		/// Requires a signer key for which Qt() is true; otherwise fails with 10222 before any
		/// output is produced.
		/// </summary>
		protected internal void checkDigitalIdPresent()
		{
			bool present = this.signerKey != null && this.signerKey.Qt();
			if (!present)
			{
				throw new EdiException(10222, "No digital id was specified.");
			}
		}
		/// <summary>
		/// Counts recipient certificates whose X() value is non-empty. For example, two entries
		/// where one has empty X() give a count of 1 and pass, while an empty list or all-empty
		/// entries raise 10199.
		/// </summary>
		protected internal void checkEncryptionCertificate()
		{
			int count = 0;
			int index = 0;
			while (index < this.recipientCertificates.Count)
			{
				bool hasData = ((CertificateEntry) this.recipientCertificates[index]).X().Length > 0;
				if (hasData)
				{
					count++;
				}
				index++;
			}
			bool none = count == 0;
			if (none)
			{
				throw new EdiException(10199, "An encryption certificate was not specified.");
			}
		}
		/// <summary>
		/// Messages are dropped when the constructor's source did not implement IMessageSource.
		/// </summary>
		public override void logMessage(int level, string message)
		{
			bool noSource = this.messageSource == null;
			if (!noSource)
			{
				this.messageSource.L(level, message);
			}
		}
		/// <summary>
		/// Returns "" when either the name or the value is empty. Otherwise it folds "Name: " plus
		/// the value to the given width with LineFolder.D and ends the line with CRLF.
		/// </summary>
		public static string buildHeaderLine(string name, string value, int width)
		{
			string line;
			bool empty = value.Equals("") || name.Equals("");
			if (!empty)
			{
				line = LineFolder.D(name + ": ", value, width, "") + "\r\n";
			}
			else
			{
				line = "";
			}
			return line;
		}
		/// <summary>
		/// Int32.MaxValue as the width, for a header line that should not be folded.
		/// </summary>
		public static string buildHeaderLineDefault(string name, string value)
		{
			string line = SmimeProcessor2.buildHeaderLine(name, value, System.Int32.MaxValue);
			return line;
		}
		public static string buildHeaderBlock(NodeList headers, string name)
		{
			string block = LineFolder.C(AttributeListHelper.m(AttributeListHelper.m(headers, name)));
			return block;
		}
		public void setInputFileName(string fileName)
		{
			this.inputFileName = fileName;
		}
		public void setInputBytes(byte[] data)
		{
			this.inputBytes = data;
		}
		public void setOutputFileName(string fileName)
		{
			this.outputFileName = fileName;
		}
		public byte[] getOutputBytes()
		{
			byte[] data = this.outputBytes;
			return data;
		}
		/// <summary>
		/// Builds contentHeaderText from a copy of contentHeaders, so the caller's list is never
		/// changed. Operation 2 adds only text/plain and 8bit defaults to an empty list. Operations
		/// 3 and 4 also fill missing headers from file detection, then let inputContentType and
		/// inputContentTransferEncoding override. Any other operation number joins the copy
		/// unchanged.
		/// </summary>
		private void prepareContentHeaders(int operation)
		{
			this.decodeTransferEncoding = false;
			NodeList headers = (NodeList) this.contentHeaders.Clone();
			switch (operation)
			{
			case 2:
			{
				bool flag = !(headers.Count == 0);
				if (!flag)
				{
					headers.Add(new ElementPair("Content-Type", "text/plain; charset=\"iso-8859-1\""));
					headers.Add(new ElementPair("Content-Transfer-Encoding", "8bit"));
				}
				break;
			}

			case 3:
			case 4:
			{
				string[] detected = null;
				// File-based content detection is attempted only for detached signatures whose
				// input comes from inputFileName, not from a stream.
				bool flag = !this.detachedSignature || this.inputSource != null || StringUtil.Gp(this.inputFileName);
				if (!flag)
				{
					detected = MimeEntity.gi(this.inputFileName);
				}
				// Transfer-encoding decoding is enabled for detached signatures when there is any
				// source for an encoding: a detected type, an explicit
				// inputContentTransferEncoding, or an existing header. For example, a detached run
				// with none of these, such as no file name and empty headers, leaves it false.
				flag = !this.detachedSignature || detected == null && StringUtil.Gp(this.inputContentTransferEncoding) && this.findHeader(headers, "Content-Transfer-Encoding") < 0;
				if (!flag)
				{
					this.decodeTransferEncoding = true;
				}
				flag = !(headers.Count == 0);
				if (!flag)
				{
					// Default for empty input headers: Content-Type text/plain with iso-8859-1
					// charset and 7bit encoding, or the detected pair when detection succeeded.
					headers.Add(new ElementPair("Content-Type", detected == null?"text/plain; charset=\"iso-8859-1\"":detected[0]));
					headers.Add(new ElementPair("Content-Transfer-Encoding", detected == null?"7bit":detected[1]));
				}
				else
				{
					flag = this.findHeader(headers, "Content-Transfer-Encoding") >= 0;
					if (!flag)
					{
						// A non-empty header list missing the encoding gets 8bit rather than the
						// 7bit used for an empty list.
						headers.Add(new ElementPair("Content-Transfer-Encoding", detected == null?"8bit":detected[1]));
					}
					flag = detected == null || !(this.findHeader(headers, "Content-Type") < 0);
					if (!flag)
					{
						headers.Add(new ElementPair("Content-Type", detected[0]));
					}
				}
				// An explicit inputContentType replaces an existing Content-Type value in place
				// rather than adding a second header.
				flag = StringUtil.Gp(this.inputContentType);
				if (!flag)
				{
					int position = this.findHeader(headers, "Content-Type");
					flag = position >= 0;
					if (!flag)
					{
						headers.Add(new ElementPair("Content-Type", this.inputContentType));
					}
					else
					{
						((ElementPair) headers[position]).w(this.inputContentType);
					}
				}
				flag = StringUtil.Gp(this.inputContentTransferEncoding);
				if (!flag)
				{
					int position = this.findHeader(headers, "Content-Transfer-Encoding");
					flag = position >= 0;
					if (!flag)
					{
						headers.Add(new ElementPair("Content-Transfer-Encoding", this.inputContentTransferEncoding));
					}
					else
					{
						((ElementPair) headers[position]).w(this.inputContentTransferEncoding);
					}
				}
				break;
			}
			}
			this.contentHeaderText = this.joinHeadersInterface(headers);
		}
		/// <summary>
		/// Returns the index of the first header whose name equals the given name ignoring case, or
		/// -1. Null entries are skipped, and the comparison lowercases both sides with the
		/// invariant culture before calling StringUtil.AR.
		/// </summary>
		private int findHeader(NodeList headers, string name)
		{
			int index = 0;
			while (index < headers.Count)
			{
				ElementPair header = (ElementPair) headers[index];
				bool differs = header == null || StringUtil.AR(header.YOY().ToLower(System.Globalization.CultureInfo.InvariantCulture), name.ToLower(System.Globalization.CultureInfo.InvariantCulture)) != 0;
				if (!differs)
				{
					return index;
				}
				index++;
			}
			int notFound = -1;
			return notFound;
		}
	}
}
