/*
 * Keeps the configuration and last-result state for S/MIME signing, encryption and detached
 * signature verification, and exposes it through typed setters and a string option dispatcher.
 * GetHeaderValue matches an option name against a long chain and either stores a new value or
 * returns the current one as text, passing unmatched names to the base class. The content-type
 * checks format InputHeaders and search them for PKCS#7 media types, VerifySignature runs
 * SmimeVerifier and copies its result into this object, and ResetState restores per-message
 * defaults. EnvelopeProcessor and SigningProcessor each own one instance as Core and route
 * security options to it.
 */
using System;

namespace QueryEngine
{
	internal sealed class CmsProcessor : ByteConstants
	{
		protected internal int Flags;
		/// <summary>
		/// Key size in bits chosen by SetEncryptionAlgorithm: 40, 64, 128, 192 or 256 for the sized
		/// names, 128 for a plain RC2 or AES OID, otherwise 0.
		/// </summary>
		protected internal int KeySize;
		protected internal bool ApplyBase64Encoding;
		protected internal bool Base64Unencoded;
		protected internal int Revision;
		protected internal bool UseTimestamp;
		protected internal bool ChunkedOutput;
		protected internal bool DetachedMode;
		protected internal bool SignatureTimestamp;
		protected internal bool ProcessTransfer;
		protected internal bool AllowUnsignedContent;
		protected internal bool IncludeHeaders;
		protected internal bool IncludeInternalHeaders;
		protected internal bool ParseInternalHeaders;
		protected internal bool OaepPadding;
		protected internal bool UsePss;
		protected internal bool RequireOaep;
		protected internal bool RequirePss;
		protected internal bool RandomFilling;
		protected internal bool WrapDigestInfo;
		private bool processTransferEncoding;
		private bool useAlgorithmOids;
		private bool verifyCertChain;
		private bool normalizeMic;
		private System.String oaepRsaHashAlgorithm;
		private System.String oaepMgf1HashAlgorithm;
		private System.String oaepParams;
		/// <summary>
		/// Headers of the message being processed; AddHeader appends to it, IsSignedContent and
		/// IsEncryptedContent search its formatted text, and ResetState clears it.
		/// </summary>
		protected internal LinkCollection InputHeaders;
		protected internal LinkCollection OutputHeaders;
		protected internal System.String InputContentType;
		protected internal System.String InputContentTransferEncoding;
		private bool processed;
		private bool processTransferEncodingForResult;
		private int signerInfoType;
		private int recipientInfoType;
		protected internal LinkCollection Certificates;
		protected internal LinkCollection VerificationLog;
		protected internal System.String DigestAlgorithmName;
		protected internal System.String ProcessedHeaders;
		protected internal System.String ContentDescription;
		protected internal System.String EncryptionAlgorithmOid;
		protected internal System.String DigestAlgorithmOid;
		protected internal System.String DefaultContentHeader;
		protected internal System.String CspName;
		protected internal System.String RecipientCertificate;
		protected internal System.String RecipientCertFilePath;
		protected internal System.String SmimeCapabilities;
		protected internal System.String SignatureSchemeName;
		protected internal System.String EncryptionPaddingName;
		protected internal byte[] SignatureBytes;
		protected internal ContentType SignerCertificate;
		protected internal ContentType EncryptionCertificate;
		protected internal CmsEngine CmsEngine;
		protected internal ByteStream InputStream;
		protected internal ByteStream ResultContent;
		protected internal ByteStream DetachedContent;
		protected internal ByteStream EncryptedContent;
		protected internal LinkCollection ExtraCertificates;
		/// <summary>
		/// Handed, together with each OID and short-name pair, to StreamUtil.a in the constructor;
		/// ResetState does not touch it, so these pairs outlive resets.
		/// </summary>
		protected internal System.Collections.Hashtable OidNameMap;
		private object tag;
		/// <summary>
		/// Set only when the constructor's listener argument is a ProgressListener; ReportProgress
		/// drops messages while it is null.
		/// </summary>
		private ProgressListener progressListener;
		private System.String contentName;
		/// <summary>
		/// resultKey and secondaryKey are both set back to ByteConstants.M by ResetState.
		/// </summary>
		private byte[] resultKey;
		private System.String clientIdentity;
		private byte[] secondaryKey;
		private bool closeInputStreamAfterProcess;
		private bool closeOutputStreamAfterProcess;
		
		/// <summary>
		/// The owner goes to the base class and to the CmsEngine, and a listener that is not a
		/// ProgressListener is ignored. Field defaults come first because ResetState clears
		/// InputHeaders, OutputHeaders and Certificates, which would throw while still null;
		/// ResetState then overrides several of these defaults, for example DetachedMode becomes
		/// true and the algorithms become 3DES and SHA256.
		/// </summary>
		public CmsProcessor(object listener, object owner) : base(owner)
		{
			ApplyBase64Encoding = true;
			Base64Unencoded = false;
			this.Revision = 0;
			UseTimestamp = false;
			ChunkedOutput = false;
			SignatureTimestamp = true;
			AllowUnsignedContent = false;
			this.IncludeHeaders = false;
			IncludeInternalHeaders = true;
			ParseInternalHeaders = true;
			OaepPadding = false;
			UsePss = false;
			RequireOaep = false;
			RequirePss = false;
			RandomFilling = true;
			WrapDigestInfo = true;
			processTransferEncoding = true;
			useAlgorithmOids = false;
			verifyCertChain = false;
			normalizeMic = false;
			oaepRsaHashAlgorithm = "sha256";
			oaepMgf1HashAlgorithm = "";
			oaepParams = "";
			InputHeaders = new LinkCollection();
			OutputHeaders = new LinkCollection();
			InputContentType = "";
			InputContentTransferEncoding = "";
			processed = false;
			processTransferEncodingForResult = true;
			signerInfoType = 0;
			recipientInfoType = 0;
			Certificates = new LinkCollection();
			VerificationLog = new LinkCollection();
			DigestAlgorithmName = "";
			ProcessedHeaders = "";
			ContentDescription = "";
			EncryptionAlgorithmOid = "";
			DigestAlgorithmOid = "";
			DefaultContentHeader = "";
			CspName = "";
			RecipientCertificate = "";
			RecipientCertFilePath = "";
			SmimeCapabilities = "";
			SignatureSchemeName = "";
			EncryptionPaddingName = "";
			SignatureBytes = ByteConstants.M;
			SignerCertificate = null;
			EncryptionCertificate = null;
			InputStream = null;
			ResultContent = null;
			DetachedContent = null;
			EncryptedContent = null;
			ExtraCertificates = new LinkCollection();
			OidNameMap = new System.Collections.Hashtable();
			tag = null;
			progressListener = null;
			dhc = null;
			if (listener is ProgressListener)
			{
				progressListener = (ProgressListener) listener;
            }
			
			CmsEngine = new CmsEngine(null, owner);
			this.ResetState();
			StreamUtil.a(OidNameMap, "1.2.840.113549.1.9.1", "E");
			StreamUtil.a(OidNameMap, "2.5.4.3", "CN");
			StreamUtil.a(OidNameMap, "2.5.4.6", "C");
			StreamUtil.a(OidNameMap, "2.5.4.7", "L");
			StreamUtil.a(OidNameMap, "2.5.4.8", "S");
			StreamUtil.a(OidNameMap, "2.5.4.9", "STREET");
			StreamUtil.a(OidNameMap, "2.5.4.10", "O");
			StreamUtil.a(OidNameMap, "2.5.4.11", "OU");
			StreamUtil.a(OidNameMap, "2.5.4.12", "T");
			StreamUtil.a(OidNameMap, "2.5.4.17", "PostalCode");
		}
		
		/// <summary>
		/// Public forwarder to GetHeaderValue, used by EnvelopeProcessor and SigningProcessor
		/// through their Core field.
		/// </summary>
		public System.String ProcessOption(OptionQuery query)
		{
			System.String value = this.GetHeaderValue(query);
			return value;
		}
		
		/// <summary>
		/// Matches the option name with query.u(name) in a fixed order and stops at the first
		/// match. Most options follow one pattern: when query.g() is false the field is set from
		/// query.B(), query.u(), query.k() or query.d() and an empty string is returned; when it is
		/// true the current value comes back as text, booleans as True or False through
		/// string.Concat.
		/// </summary>
		protected internal override System.String GetHeaderValue(OptionQuery query)
		{
			System.String result;
			// Both reading and writing this option throw unless J() returns true, which is the
			// value the UseInternalSecurityAPI option reports.
			bool flag = !query.u("GenerateSignatureTimestamp");
			if (!flag)
			{
				flag = J();
				if (!flag)
				{
					throw new CodecException(ErrorCodes.V, "Generating timestamps is not configurable when using the Crypto API.");
				}
				flag = query.g();
				if (!flag)
				{
					SignatureTimestamp = query.B();
					result = "";
                }
				else
				{
					result = string.Concat((object)SignatureTimestamp);
				}
            }
			else
			{
				flag = !query.u("IncludeHeaders");
				if (!flag)
				{
					flag = query.g();
					if (!flag)
					{
						this.IncludeHeaders = query.B();
						result = "";
                    }
					else
					{
						result = string.Concat((object)this.IncludeHeaders);
					}
                }
				else
				{
					flag = !query.u("UseRandomFilling");
					if (!flag)
					{
						flag = query.g();
						if (!flag)
						{
							RandomFilling = query.B();
							result = "";
                        }
						else
						{
							result = string.Concat((object)RandomFilling);
						}
                    }
					else
					{
						flag = !query.u("RecipientCert");
						if (!flag)
						{
							flag = query.g();
							if (!flag)
							{
								RecipientCertificate = query.u();
								result = "";
                            }
							else
							{
								result = RecipientCertificate;
							}
							return result;
						}
						flag = !query.u("RecipientCertFile");
						if (!flag)
						{
							flag = query.g();
							if (!flag)
							{
								RecipientCertFilePath = query.u();
								result = "";
                            }
							else
							{
								result = RecipientCertFilePath;
							}
						}
						else
						{
							flag = !query.u("ApplyB64Encoding");
							if (!flag)
							{
								flag = query.g();
								if (!flag)
								{
									ApplyBase64Encoding = query.B();
									// Writing this option keeps Base64Unencoded as the negation of
									// the new value, so writing true leaves ApplyBase64Encoding
									// true and Base64Unencoded false.
									Base64Unencoded = !ApplyBase64Encoding;
									result = "";
                                }
								else
								{
									result = string.Concat((object)ApplyBase64Encoding);
								}
							}
							else
							{
								flag = !query.u("ParseInternalHeaders");
								if (!flag)
								{
									flag = query.g();
									if (!flag)
									{
										ParseInternalHeaders = query.B();
										result = "";
                                    }
									else
									{
										result = string.Concat((object)ParseInternalHeaders);
									}
                                }
								else
								{
									flag = !query.u("IncludeInternalHeaders");
									if (!flag)
									{
										flag = query.g();
										if (!flag)
										{
											IncludeInternalHeaders = query.B();
											result = "";
                                        }
										else
										{
											result = string.Concat((object)IncludeInternalHeaders);
										}
                                    }
									else
									{
										// InputMessageSigned and InputMessageEncrypted answer only
										// when query.g() is true, computed from InputHeaders at
										// call time; when it is false the name matches nothing
										// further and reaches the base class at the end.
										flag = !query.u("InputMessageSigned") || !query.g();
										if (!flag)
										{
											return string.Concat((object)this.IsSignedContent());
										}
										flag = !query.u("InputMessageEncrypted") || !query.g();
										if (!flag)
										{
											return string.Concat((object)IsEncryptedContent());
										}
										flag = !query.u("useOAEP");
										if (!flag)
										{
											flag = query.g();
											if (!flag)
											{
												OaepPadding = query.B();
												result = "";
                                            }
											else
											{
												result = string.Concat((object)OaepPadding);
											}
                                        }
										else
										{
											flag = !query.u("OAEPRSAHashAlgorithm");
											if (!flag)
											{
												flag = !query.g();
												if (!flag)
												{
													// The OAEP hash and parameter getters return an
													// empty string in place of null; their setters do
													// not return here and continue to the base call
													// after this chain.
													return GetRsaHashAlgorithm() ?? "";
                                                }
												SetRsaHashAlgorithm(query.u());
                                            }
											else
											{
												flag = !query.u("OAEPMGF1HashAlgorithm");
												if (!flag)
												{
													flag = !query.g();
													if (!flag)
													{
														return GetOaepMgf1HashAlgorithm() ?? "";
                                                    }
													this.SetOaepMgf1HashAlgorithm(query.u());
                                                }
												else
												{
													flag = !query.u("OAEPParams");
													if (!flag)
													{
														flag = !query.g();
														if (!flag)
														{
															return GetOaepParams() ?? "";
                                                        }
														this.SetOaepParams(query.u());
                                                    }
													else
													{
														flag = !query.u("ApplyB64Encoding");
														if (!flag)
														{
															flag = !query.g();
															if (!flag)
															{
																return string.Concat((object)ApplyBase64Encoding);
                                                            }
															ApplyBase64Encoding = query.B();
                                                        }
														else
														{
															flag = !query.u("NormalizeMIC");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return string.Concat((object)normalizeMic);
                                                                }
																normalizeMic = query.B();
																return "";
                                                            }
															flag = !query.u("UsePSS");
															if (!flag)
															{
																flag = query.g();
																if (!flag)
																{
																	UsePss = query.B();
																	return "";
                                                                }
																return string.Concat((object)UsePss);
															}
															flag = !query.u("RequireOAEP");
															if (!flag)
															{
																flag = query.g();
																if (!flag)
																{
																	RequireOaep = query.B();
																	return "";
                                                                }
																return string.Concat((object)RequireOaep);
															}
															flag = !query.u("RequirePSS");
															if (!flag)
															{
																flag = query.g();
																if (!flag)
																{
																	RequirePss = query.B();
																	return "";
                                                                }
																return string.Concat((object)RequirePss);
															}
															flag = !query.u("WrapDigestInfo");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return string.Concat((object)this.ShouldWrapDigestInfo());
                                                                }
																SetWrapDigestInfo(query.B());
																return "";
															}
															flag = !query.u("CloseInputStreamAfterProcess");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return string.Concat((object)closeInputStreamAfterProcess);
                                                                }
																closeInputStreamAfterProcess = query.B();
																return "";
															}
															flag = !query.u("CloseOutputStreamAfterProcess");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return string.Concat((object)closeOutputStreamAfterProcess);
                                                                }
																closeOutputStreamAfterProcess = query.B();
																return "";
															}
															flag = !query.u("SMIMECapabilities");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return SmimeCapabilities;
                                                                }
																SmimeCapabilities = query.k();
																return "";
															}
															flag = !query.u("SignatureScheme") || !query.g();
															if (!flag)
															{
																return SignatureSchemeName;
															}
															flag = !query.u("EncryptionPaddingScheme") || !query.g();
															if (!flag)
															{
																return EncryptionPaddingName;
															}
															flag = !query.u("InputContentType");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return InputContentType;
                                                                }
																InputContentType = query.u();
																return "";
															}
															flag = !query.u("InputContentTransferEncoding");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return InputContentTransferEncoding;
                                                                }
																InputContentTransferEncoding = query.u();
																return "";
															}
															flag = !query.u("RecipientInfoType");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return string.Concat((object)recipientInfoType);
																}
																recipientInfoType = query.d();
																return "";
															}
															flag = !query.u("SignerInfoType");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return string.Concat((object)signerInfoType);
																}
																signerInfoType = query.d();
																return "";
															}
															flag = !query.u("UseAlgorithmOIDS");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return string.Concat((object)useAlgorithmOids);
                                                                }
																useAlgorithmOids = query.B();
																return "";
															}
															flag = !query.u("VerifyCertChain");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return string.Concat((object)verifyCertChain);
                                                                }
																verifyCertChain = query.B();
																return "";
															}
															flag = !query.u("VerifyMessageSignature") || query.g();
															if (!flag)
															{
																// Handled only when query.g() is false: the
																// query.k() text must split through AsciiBytes.k on
																// commas into exactly two parts, else CodecException
																// code 0 is thrown; each part goes through
																// AsciiBytes.n and the pair is verified as content
																// then signature.
																System.String[] parts = AsciiBytes.k(query.k(), ",", true);
																flag = parts.Length == 2;
																if (!flag)
																{
																	throw new CodecException(0, "Invalid input parameters.");
																}
																byte[] content = AsciiBytes.n(parts[0]);
																byte[] signature = AsciiBytes.n(parts[1]);
																VerifySignature(content, signature);
																return "";
															}
															// Also handled only when query.g() is false: the
															// query text is converted with AsciiBytes.n and
															// parsed by BuildSignerCertificateList, whose
															// CRLF-separated result is returned.
															flag = !query.u("SignerCertsThumbprint") || query.g();
															if (!flag)
															{
																byte[] signedData = AsciiBytes.n(query.k());
																return BuildSignerCertificateList(signedData);
															}
															flag = !query.u("ProcessTransferEncodingForResult");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return string.Concat((object)processTransferEncodingForResult);
                                                                }
																processTransferEncodingForResult = query.B();
																return "";
															}
															flag = !query.u("UseNewErrorCodes");
															if (!flag)
															{
																flag = !query.g();
																if (!flag)
																{
																	return string.Concat((object)ErrorCodes.h());
                                                                }
																ErrorCodes.h(query.B());
																return "";
															}
															flag = !query.u("UseCryptoAPI");
															if (!flag)
															{
																flag = query.g();
																if (!flag)
																{
																	// UseCryptoAPI and UseInternalSecurityAPI drive the
																	// same O and J pair with opposite sense: writing
																	// UseCryptoAPI true calls O(false), and reading it
																	// returns the inverse of J().
																	O(!query.B());
																	return "";
                                                                }
																return string.Concat((object)!J());
															}
															flag = !query.u("CSP");
															if (!flag)
															{
																// Throws when J() returns true, that is while
																// UseInternalSecurityAPI reports true; otherwise
																// CspName is read or written.
																flag = !J();
																if (!flag)
																{
																	throw new CodecException(ErrorCodes.V, "Getting the CSP is not available when not using the Crypto API.");
																}
																flag = query.g();
																if (!flag)
																{
																	SetCspName(query.k());
																	return "";
                                                                }
																return GetCspName();
															}
															flag = !query.u("UseInternalSecurityAPI");
															if (!flag)
															{
																flag = query.g();
																if (!flag)
																{
																	O(query.B());
																	return "";
                                                                }
																return string.Concat((object)J());
															}
															flag = !query.u("UseFIPSCompliantAPI");
															if (!flag)
															{
																flag = query.g();
																if (!flag)
																{
																	// Writing UseFIPSCompliantAPI goes to the base
																	// class, while reading returns ByteConstants.aso as
																	// text.
																	return base.GetHeaderValue(query);
                                                                }
																return string.Concat((object)ByteConstants.aso);
															}
														}
													}
												}
                                            }
											// Names that match none of the checks end here, as do
											// the writes of OAEPRSAHashAlgorithm,
											// OAEPMGF1HashAlgorithm and OAEPParams after their
											// setters run, so the base class result is what the
											// caller receives for them.
											result = base.GetHeaderValue(query);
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
		
		/// <summary>
		/// Returns ResultContent, which VerifySignature fills from the verifier output and
		/// ResetState sets to null.
		/// </summary>
		public ByteStream GetResultStream()
		{
			ByteStream stream = ResultContent;
			return stream;
		}
		
		public void SetDetachedMode(bool value)
		{
			DetachedMode = value;
        }
		
		public void SetWrapDigestInfo(bool value)
		{
			WrapDigestInfo = value;
		}
		
		public bool ShouldWrapDigestInfo()
		{
			bool wrap = WrapDigestInfo;
			return wrap;
		}

		/// <summary> Establece el algoritmo de encriptación-desencriptación</summary>
		/// <param name="name"> Nombre del algoritmo con el que se desea encriptar o desencriptar</param>
		public void SetEncryptionAlgorithm(System.String name)
		{
			// A null name throws NullReferenceException here. The name is uppercased with the
			// invariant culture and passed through AsciiBytes.B before the exact comparisons
			// below.
			name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			EncryptionAlgorithmOid = AsciiBytes.B(name);
			
			// The sized names fix KeySize before OID resolution and any other name sets it to 0;
			// RC2CBC40 gets 40, then resolves to the RC2 OID, where the nonzero size is kept.
			bool matches = EncryptionAlgorithmOid.Equals("RC2CBC40");
			if (matches)
			{
				KeySize = 40;
            }
			else
			{
				matches = EncryptionAlgorithmOid.Equals("RC2CBC64");
				if (matches)
				{
					KeySize = 64;
                }
				else
				{
					matches = EncryptionAlgorithmOid.Equals("RC2CBC128");
					if (matches)
					{
						KeySize = 128;
                    }
					else
					{
						matches = EncryptionAlgorithmOid.Equals("AESCBC128");
						if (matches)
						{
							KeySize = 128;
                        }
						else
						{
							matches = EncryptionAlgorithmOid.Equals("AESCBC192");
							if (matches)
							{
								KeySize = 192;
                            }
							else
							{
								matches = EncryptionAlgorithmOid.Equals("AESCBC256");
								if (matches)
								{
									KeySize = 256;
                                }
								else
								{
									KeySize = 0;
								}
							}
						}
					}
				}
			}
			
			// From here EncryptionAlgorithmOid holds the OID when the table knows the name, or the
			// processed name itself when it does not.
			EncryptionAlgorithmOid = AlgorithmOidEntry.ResolveOid(EncryptionAlgorithmOid);
			// A plain RC2 or AES name, or an OID equal to one of these, arrives with KeySize 0 and
			// gets 128; AESCBC192 and AESCBC256 resolve to other OIDs and keep their sizes, and
			// 3DES stays at 0.
			matches = EncryptionAlgorithmOid.Equals("1.2.840.113549.3.2") || EncryptionAlgorithmOid.Equals("2.16.840.1.101.3.4.1.2");
			if (matches)
			{
				if (KeySize == 0)
				{
					KeySize = 128;
                }
			}
		}

		public void SetProcessTransfer(bool value)
		{
			ProcessTransfer = value;
		}
		
		public void SetAllowUnsignedContent(bool value)
		{
			AllowUnsignedContent = value;
		}
		
		/// <summary> Establece si se quieren incluir cabeceras mime</summary>
		public void SetIncludeHeaders(bool value)
		{
			this.IncludeHeaders = value;
		}
		
		public void SetProcessTransferEncoding(bool value)
		{
			processTransferEncoding = value;
		}

		/// <summary>
		/// Passes InputHeaders and the raw header text to HeaderParser.M; the content-type checks
		/// see only what has been added here since the last ResetState.
		/// </summary>
		public void AddHeader(System.String header)
		{
			HeaderParser.M(InputHeaders, header);
		}

		/// <summary> Devuelve los headers</summary>
		public System.String FormatHeaders(LinkCollection headers)
		{
			// Builds one line per entry: d() text and a colon when d() is non-empty, then a space,
			// L() text and CRLF. An entry with d() Content-Type and L() text/plain gives
			// Content-Type: text/plain followed by CRLF, and an empty collection gives an empty
			// string.
			System.String text = "";
			int index = 0;
			
			bool hasName;
			while (index < headers.u())
			{
				hasName = ((HeaderEntry)headers.R(index)).d().Length > 0;
				if (hasName)
				{
					text = text + ((HeaderEntry)headers.R(index)).d() + ":";
                }
				text = text + " " + ((HeaderEntry)headers.R(index)).L() + "\r\n";
				++index;
			}
			
			string formatted = text;
			return formatted;
		}
		
		/// <summary> Verifica si los datos son un signed data</summary>
		public bool IsSignedContent()
		{
			// The formatted headers are lowercased with the invariant culture and searched
			// ordinally, so matches ignore case and may come from a header name or any part of a
			// value, such as a parameter; any one of the three substrings is enough.
			string headers = this.FormatHeaders(InputHeaders).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			bool found;
			int signatureIndex;
			signatureIndex = headers.IndexOf("application/pkcs7-signature", System.StringComparison.Ordinal);
			if (signatureIndex != - 1)
			{
				found = true;
			}
			else
			{
				int legacyIndex;
				legacyIndex = headers.IndexOf("application/x-pkcs7-signature", System.StringComparison.Ordinal);
				if (legacyIndex != - 1)
				{
					found = true;
				}
				else
				{
					int signedDataIndex;
					signedDataIndex = headers.IndexOf("signed-data", System.StringComparison.Ordinal);
					if (signedDataIndex != - 1)
					{
						found = true;
					}
					else
					{
						found = false;
					}
				}
			}
			return found;
		}
		
		/// <summary> Verifica si los datos son un enveloped data</summary>
		public bool IsEncryptedContent()
		{
			// Works the same way as IsSignedContent with the enveloped media types; headers
			// carrying both signed and enveloped markers make both checks true.
			string headers = this.FormatHeaders(InputHeaders).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			bool found;
			int mimeIndex;
			mimeIndex = headers.IndexOf("application/pkcs7-mime", System.StringComparison.Ordinal);
			if (mimeIndex != - 1)
			{
				found = true;
			}
			else
			{
				int legacyIndex;
				legacyIndex = headers.IndexOf("application/x-pkcs7-mime", System.StringComparison.Ordinal);
				if (legacyIndex != - 1)
				{
					found = true;
				}
				else
				{
					int envelopedIndex;
					envelopedIndex = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("enveloped-data", System.StringComparison.Ordinal);
					if (envelopedIndex != - 1)
					{
						found = true;
					}
					else
					{
						found = false;
					}
				}
			}
			return found;
		}
		
		public void SetDigestAlgorithm(System.String name)
		{
			// Uppercased like SetEncryptionAlgorithm and resolved through the table; a name the
			// table lacks, such as one already given as an OID, is stored as it leaves
			// AsciiBytes.B. VerifySignature also calls this with the verifier's hash name, so a
			// verification replaces the configured digest.
			name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			DigestAlgorithmOid = AlgorithmOidEntry.ResolveOid(AsciiBytes.B(name));
		}
		
		/// <summary> Obtiene el CSP</summary>
		protected internal System.String GetCspName()
		{
			System.String name = CspName;
			return name;
		}
		
		
		/// <summary> Establece el CSP</summary>
		protected internal void SetCspName(System.String name)
		{
			CspName = name;
		}
		
		public void SetUsePss(bool value)
		{
			UsePss = value;
		}
		
		/// <summary> Establece si se utiliza RSAES-OAEP</summary>
		/// <param name="value">
		/// true para usar RSAES-OAEP, por defecto RSAES-OAEP es false
		/// </param>
		public void SetUseOaep(bool value)
		{
			OaepPadding = value;
		}
		
		/// <summary> Establece el algoritmo RSA usado por RSAES-OAEP</summary>
		public void SetRsaHashAlgorithm(System.String name)
		{
			oaepRsaHashAlgorithm = name;
		}
		
		/// <summary> Obtiene el algoritmo RSA usado por RSAES-OAEP</summary>
		public System.String GetRsaHashAlgorithm()
		{
			System.String name = oaepRsaHashAlgorithm;
			return name;
		}
		
		/// <summary> Obtiene MGF1 hash utilizado por RSAES-OAEP</summary>
		public System.String GetOaepMgf1HashAlgorithm()
		{
			System.String name = oaepMgf1HashAlgorithm;
			return name;
		}
		
		/// <summary> Establece MGF1 hash utilizado por RSAES-OAEP</summary>
		public void SetOaepMgf1HashAlgorithm(System.String name)
		{
			oaepMgf1HashAlgorithm = name;
		}
		
		/// <summary> Establece parámetros usado por RSAES-OAEP</summary>
		public void SetOaepParams(System.String value)
		{
			oaepParams = value;
		}
		
		/// <summary> Obtiene parámetros usado por RSAES-OAEP</summary>
		public System.String GetOaepParams()
		{
			System.String value = oaepParams;
			return value;
		}
		
		/// <summary>
		/// Restores per-message defaults: 3DES encryption, SHA256 digest, detached mode, transfer
		/// processing, a text/plain default header, and empty header, certificate and key state.
		/// OAEP, PSS and CSP settings, OidNameMap, VerificationLog and ExtraCertificates are left
		/// as they are.
		/// </summary>
		public void ResetState()
		{
			Flags = 0;
			ProcessTransfer = true;
			DetachedMode = true;
			resultKey = ByteConstants.M;
			secondaryKey = ByteConstants.M;
			InputHeaders.Clear();
			OutputHeaders.Clear();
			Certificates.Clear();
			// Same call the UseInternalSecurityAPI option makes when written true, so a reset has
			// the same effect on that option as writing true.
			this.O(true);
			// KeySize is recomputed on every reset; 3DES matches no sized name and is not an RC2
			// or AES OID, so it ends as 0.
			this.SetEncryptionAlgorithm("3DES");
			this.SetDigestAlgorithm("SHA256");
			DefaultContentHeader = "Content-Type: text/plain\r\n";
			contentName = "";
			this.clientIdentity = "";
			closeInputStreamAfterProcess = false;
			closeOutputStreamAfterProcess = false;
			RandomFilling = true;
			InputContentType = "";
			InputContentTransferEncoding = "";
			ResultContent = null;
			processTransferEncoding = true;
			this.IncludeHeaders = false;
		}
		
		/// <summary> Verifica signed</summary>
		public void VerifySignature(byte[] content, byte[] signature)
		{
			try
			{
				// The verifier gets no listener or handler, the certificates from
				// BuildCertificateList and an empty string, and RequirePss is handed to it before
				// verification.
				SmimeVerifier verifier = new SmimeVerifier((ProgressListener) null, (IMimeHandler) null, BuildCertificateList(), "");
				verifier.SetRequireRsaPss(RequirePss);
				
				VerificationOutput output = verifier.VerifyDetached(content, signature);

                // Fields are updated in this order only after VerifyDetached returns; if a later
                // step throws, for example SetDigestAlgorithm on a null hash name, VerificationLog
                // and ResultContent already hold the new values.
                this.VerificationLog.B(verifier.GetCollectedSigners());
				ResultContent = output.Content;
				this.SetDigestAlgorithm(output.HashAlgorithm);
				SignatureBytes = output.DigestBytes;
				SmimeCapabilities = output.Capabilities;
				SignatureSchemeName = output.SigningScheme;
            }
			catch (System.Exception error)
			{
				// Every failure is rethrown as WrappedCodedException with the message prefixed. A
				// CodecException keeps its code only when it equals ErrorCodes.R; any other code,
				// and any exception of another type, is reported with ErrorCodes.w.
				int code;
				bool notCodecError = !(error is CodecException);
				if (!notCodecError)
				{
					code = ((CodecException) error).R();
					notCodecError = code == ErrorCodes.R;
					if (!notCodecError)
					{
						code = ErrorCodes.w;
					}
					throw new WrappedCodedException(error, code, "Unable to verify signature: " + CodecException.R(error));
				}
				throw new WrappedCodedException(error, ErrorCodes.w, "Unable to verify signature: " + CodecException.R(error));
			}
		}

        /// <summary>
        /// Decodes the bytes with Asn1Decoder and casts decoder.i.e to CmsSignedData, which throws
        /// InvalidCastException if the decoded object is of another type. Each element of
        /// signedData.j adds the Dz() text of a ByteStream built from choice.x or, failing that,
        /// choice.cnd, with CRLF between entries; elements with neither are skipped.
        /// </summary>
        public System.String BuildSignerCertificateList(byte[] data)
        {
            Asn1Decoder decoder = new Asn1Decoder();
            decoder.E(data);
            CmsSignedData signedData = (CmsSignedData) decoder.i.e;
			StringAccumulator builder = new StringAccumulator();

            for (int i = 0; i < signedData.j.i(); ++i)
            {
                CertificateChoice choice = (CertificateChoice)signedData.j.k(i);
                ByteStream certificate = null;

                if (choice.x != null)
                {
                    certificate = new ByteStream(choice.x.q());
                }
                else if (choice.cnd != null)
                {
                    certificate = new ByteStream(choice.cnd.u.h.q());
                }

                if (certificate != null)
                {
                    if (builder.g() > 0)
                        builder.ly("\r\n");

                    builder.ly(certificate.Dz());

                }
            }

            System.String list = builder.h();
			return list;
		}
		
		/// <summary>
		/// Gathers the certificates for the verifier: ExtraCertificates when non-empty, then
		/// ResultContent when set, which holds whatever the previous verification produced and is
		/// null after ResetState.
		/// </summary>
		private LinkCollection BuildCertificateList()
		{
            LinkCollection list = new LinkCollection();
            LinkCollection result;
			bool empty = ExtraCertificates == null || !(ExtraCertificates.u() > 0);
			if (!empty)
			{
				list.B(ExtraCertificates);
            }
			empty = ResultContent == null;
			if (!empty)
			{
				list.Add((object)ResultContent);
            }
			result = list;
			return result;
		}

        /// <summary>
        /// Forwards code and message to the listener's TP method; when no ProgressListener was
        /// given to the constructor, nothing happens.
        /// </summary>
        public override void ReportProgress(int code, System.String message)
        {
            bool noListener = progressListener == null;
            if (!noListener)
            {
                progressListener.TP(code, message);
            }
		}
		
		
		/// <summary>
		/// Static and reads no instance state: the HeaderParser.W result for name in headers goes
		/// through HeaderParser.O, and the Base64Encoder.L text of that is returned.
		/// </summary>
		public static System.String ComputeSignatureDigest(LinkCollection headers, System.String name)
		{
			string digest = Base64Encoder.L(HeaderParser.O(HeaderParser.W(headers, name)));
			return digest;
		}
		
		/// <summary>
		/// contentName and clientIdentity are both cleared by ResetState.
		/// </summary>
		public void SetContentName(System.String name)
		{
            contentName = name;
        }
		
		/// <summary>
		/// Stores the caller's array reference without copying, so later changes to that array show
		/// here; ResetState replaces it.
		/// </summary>
		public void SetResultKey(byte[] key)
		{
			resultKey = key;
		}

        public void SetClientIdentity(System.String identity)
        {
            clientIdentity = identity;
        }
    }
}
