/*
 * Holds the settings for a signing and encryption operation and exposes most of them by name
 * through ConfigureSetting. In each branch of that method, a true reader.X() returns the current
 * value as text. Otherwise a value taken from the reader is stored and "" is returned. Names that
 * no branch matches go to the base class. Log output goes to the LogWriter given to the
 * constructor and, when logDirectory is set, to a file. Reset restores the per-operation defaults
 * and runs from the constructor.
 */
using System;
using System.Globalization;

namespace Compression
{
	internal sealed class SignerSettings : ByteDefaults, IRecipientSink, ILogProvider
	{
		private string subjectName;

		private byte[] keyData;

		private string keyAlias;

		private byte[] auxiliaryData;

		private bool closeInputStream;

		private bool closeOutputStream;

		private bool isActive = true;

		private bool reservedFlag = false;

		private bool reservedOption = false;

		private bool includeSignatureTime = false;

		private bool generateTimestamp = true;

		private bool detachedSignature = false;

		private bool preserveHeaders = false;

		private bool requireOaep = false;

		private bool requirePss = false;

		private bool allowWeakKeys = false;

		private bool compressBeforeSign = false;

		private bool wrapDigestInfo = true;

		private bool includeHeaders = true;

		private bool useDefaults = true;

		private bool useRandomFilling = true;

		private bool reservedState = false;

		private bool includeInternalHeaders = true;

		private bool useAlgorithmOids = false;

		private HeaderCollection headers = new HeaderCollection();

		private HeaderCollection extraHeaders = new HeaderCollection();

		private HeaderCollection recipientHeaders = new HeaderCollection();

		private Certificate certificate = null;

		private string oaepHashAlgorithm = "sha256";

		private string mgf1HashAlgorithm = "";

		private string oaepParams = "";

		private string contentTypeOid = "1.2.840.113549.1.7.1";

		private string signatureTimestamp = "";

		private string encryptionAlgorithm = "";

		private string recipientKeyId = "";

		private string cspName = "";

		private string recipientCert = "";

		private string recipientCertFile = "";

		private string inputMessageHeaders = "";

		private string pendingText = "";

		private string outputMessageHeaders = "";

		private string inputContentType = "";

		private string inputTransferEncoding = "";

		private string logFileName = "";

		private string logDirectory = "";

		private string logPath = "";

		/// <summary>
		/// Values follow SetOutputFormat: 0 is SMIME, 1 is PEM and 2 is DER. The initial 1 is
		/// replaced by 0 when the constructor calls Reset.
		/// </summary>
		private int outputFormat = 1;

		private int chunkSize = 1;

		private int stage = 0;

		private int signerInfoType = 0;

		private int recipientInfoType = 0;

		/// <summary>
		/// A message is logged only when its level is at or below this value.
		/// </summary>
		private int logLevel = 1;

		private byte[] sessionKey = ByteDefaults.ekh;

		private ByteStream inputStream = null;

		private ByteStream outputStream = null;

		private LogWriter logWriter = null;

		private ByteStream dataStream = null;

		private ChunkSink chunkSink = null;

		/// <summary>
		/// A logger that is not a LogWriter is ignored, so the LogEvent and LogEntry calls then do
		/// nothing.
		/// </summary>
		public SignerSettings(object logger, object owner) : base(owner)
		{
			if (logger is LogWriter)
			{
				logWriter = (LogWriter)logger;
			}
			Reset();
		}

		/// <summary>
		/// Names are tested one after another. Boolean options read back as "True" or "False"
		/// because string.Concat uses bool.ToString.
		/// </summary>
		protected internal override string ConfigureSetting(ConfigReader reader)
		{
			string result;
			// GenerateSignatureTimestamp can be read or set only while y() is true. Otherwise it
			// throws code 10204.
			if (!reader.a("GenerateSignatureTimestamp"))
			{
				if (!reader.a("CloseInputStreamAfterProcess"))
				{
					if (!reader.a("CloseOutputStreamAfterProcess"))
					{
						if (!reader.a("CompressBeforeSign"))
						{
							if (!reader.a("ContentTypeOID"))
							{
								if (!reader.a("IncludeHeaders"))
								{
									if (!reader.a("IncludeInternalHeaders"))
									{
										if (!reader.a("InputContentType"))
										{
											if (!reader.a("InputContentTransferEncoding"))
											{
												if (!reader.a("InputMessageHeaders"))
												{
													if (!reader.a("LogDirectory"))
													{
														if (!reader.a("LogFileName"))
														{
															if (!reader.a("LogLevel"))
															{
																if (!reader.a("OutputMessageHeaders"))
																{
																	if (!reader.a("OAEPRSAHashAlgorithm"))
																	{
																		if (!reader.a("OAEPMGF1HashAlgorithm"))
																		{
																			if (!reader.a("OAEPParams"))
																			{
																				if (!reader.a("RecipientCert"))
																				{
																					if (!reader.a("RecipientCertFile"))
																					{
																						if (!reader.a("RecipientInfoType"))
																						{
																							if (!reader.a("RequireOAEP"))
																							{
																								if (!reader.a("RequirePSS"))
																								{
																									if (!reader.a("SignatureTimeStamp"))
																									{
																										if (!reader.a("SignerInfoType"))
																										{
																											if (!reader.a("UseAlgorithmOIDs"))
																											{
																												if (!reader.a("UseRandomFilling"))
																												{
																													if (!reader.a("WrapDigestInfo"))
																													{
																														if (!reader.a("UseFIPSCompliantAPI"))
																														{
																															if (!reader.a("UseCryptoAPI"))
																															{
																																if (!reader.a("CSP"))
																																{
																																	if (!reader.a("UseInternalSecurityAPI"))
																																	{
																																		result = base.ConfigureSetting(reader);
																																	}
																																	else if (reader.X())
																																	{
																																		result = string.Concat(y());
																																	}
																																	else
																																	{
																																		e(reader.a());
																																		result = "";
																																	}
																																}
																																else if (y())
																																{
																																	throw new PgpException(10204, "Getting the CSP is not available when not using the Crypto API.");
																																}
																																else if (reader.X())
																																{
																																	result = GetCspName();
																																}
																																else
																																{
																																	SetCspName(reader.m());
																																	result = "";
																																}
																															}
																															else if (reader.X())
																															{
																																result = string.Concat((!y()));
																															}
																															else
																															{
																																e(!reader.a());
																																result = "";
																															}
																														}
																														else if (reader.X())
																														{
																															result = base.ConfigureSetting(reader);
																														}
																														else
																														{
																															// The base class is called only when the requested
																															// value differs from ByteDefaults.ekm. If ekm is
																															// then true, the key encryption is "3DES" and
																															// CfbCipher.Cj(2) is false, the key encryption
																															// switches to "AESCBC256".
																															if (ByteDefaults.ekm != reader.a())
																															{
																																base.ConfigureSetting(reader);
																																if (ByteDefaults.ekm && this.encryptionAlgorithm.Equals("3DES") && !CfbCipher.Cj(2))
																																{
																																	this.encryptionAlgorithm = "AESCBC256";
																																}
																															}
																															result = "";
																														}
																													}
																													else if (reader.X())
																													{
																														result = string.Concat(wrapDigestInfo);
																													}
																													else
																													{
																														wrapDigestInfo = reader.a();
																														result = "";
																													}
																												}
																												else if (reader.X())
																												{
																													result = string.Concat(useRandomFilling);
																												}
																												else
																												{
																													useRandomFilling = reader.a();
																													result = "";
																												}
																											}
																											else if (reader.X())
																											{
																												result = string.Concat(this.useAlgorithmOids);
																											}
																											else
																											{
																												this.useAlgorithmOids = reader.a();
																												result = "";
																											}
																										}
																										else if (reader.X())
																										{
																											result = string.Concat(signerInfoType);
																										}
																										else
																										{
																											signerInfoType = reader.e();
																											result = "";
																										}
																									}
																									else if (reader.X())
																									{
																										result = signatureTimestamp;
																									}
																									else
																									{
																										signatureTimestamp = reader.o();
																										result = "";
																									}
																								}
																								else if (reader.X())
																								{
																									result = string.Concat(requirePss);
																								}
																								else
																								{
																									requirePss = reader.a();
																									result = "";
																								}
																							}
																							else if (reader.X())
																							{
																								result = string.Concat(requireOaep);
																							}
																							else
																							{
																								requireOaep = reader.a();
																								result = "";
																							}
																						}
																						else if (reader.X())
																						{
																							result = string.Concat(recipientInfoType);
																						}
																						else
																						{
																							recipientInfoType = reader.e();
																							result = "";
																						}
																					}
																					else if (reader.X())
																					{
																						result = this.recipientCertFile;
																					}
																					else
																					{
																						this.recipientCertFile = reader.o();
																						result = "";
																					}
																				}
																				else if (reader.X())
																				{
																					result = recipientCert;
																				}
																				else
																				{
																					recipientCert = reader.o();
																					result = "";
																				}
																			}
																			else if (reader.X())
																			{
																				// The three OAEP getters map null to "", so a null
																				// set through the setter reads back as an empty
																				// string.
																				result = GetOaepParams() ?? "";
																			}
																			else
																			{
																				SetOaepParams(reader.o());
																				result = "";
																			}
																		}
																		else if (reader.X())
																		{
																			result = GetMgf1HashAlgorithm() ?? "";
																		}
																		else
																		{
																			SetMgf1HashAlgorithm(reader.o());
																			result = "";
																		}
																	}
																	else if (reader.X())
																	{
																		result = GetOaepHashAlgorithm() ?? "";
																	}
																	else
																	{
																		SetOaepHashAlgorithm(reader.o());
																		result = "";
																	}
																}
																else if (reader.X())
																{
																	result = this.outputMessageHeaders;
																}
																else
																{
																	this.outputMessageHeaders = reader.o();
																	result = "";
																}
															}
															else if (reader.X())
															{
																result = string.Concat(logLevel);
															}
															else
															{
																logLevel = reader.e();
																result = "";
															}
														}
														else if (reader.X())
														{
															result = logFileName;
														}
														else
														{
															logFileName = reader.o();
															result = "";
														}
													}
													else if (reader.X())
													{
														result = logDirectory;
													}
													else
													{
														logDirectory = reader.o();
														result = "";
													}
												}
												else if (reader.X())
												{
													result = inputMessageHeaders;
												}
												else
												{
													inputMessageHeaders = reader.o();
													result = "";
												}
											}
											else if (reader.X())
											{
												// The input content settings are stored exactly as
												// given, and a null reads back as "".
												result = inputTransferEncoding ?? "";
											}
											else
											{
												inputTransferEncoding = reader.o();
												result = "";
											}
										}
										else if (reader.X())
										{
											result = inputContentType ?? "";
										}
										else
										{
											inputContentType = reader.o();
											result = "";
										}
									}
									else if (reader.X())
									{
										result = string.Concat(includeInternalHeaders);
									}
									else
									{
										includeInternalHeaders = reader.a();
										result = "";
									}
								}
								else if (reader.X())
								{
									result = string.Concat(includeHeaders);
								}
								else
								{
									includeHeaders = reader.a();
									result = "";
								}
							}
							else if (reader.X())
							{
								result = contentTypeOid;
							}
							else
							{
								contentTypeOid = reader.o();
								result = "";
							}
						}
						else if (reader.X())
						{
							result = string.Concat(compressBeforeSign);
						}
						else
						{
							compressBeforeSign = reader.a();
							result = "";
						}
					}
					else if (reader.X())
					{
						result = string.Concat(closeOutputStream);
					}
					else
					{
						closeOutputStream = reader.a();
						result = "";
					}
				}
				else if (reader.X())
				{
					result = string.Concat(closeInputStream);
				}
				else
				{
					closeInputStream = reader.a();
					result = "";
				}
			}
			else if (!this.y())
			{
				throw new PgpException(10204, "Generating timestamps is not configurable when using the Crypto API.");
			}
			else if (reader.X())
			{
				result = string.Concat(generateTimestamp);
			}
			else
			{
				generateTimestamp = reader.a();
				result = "";
			}
			return result;
		}

		public void SetSignatureTime(bool value)
		{
			includeSignatureTime = value;
		}

		public void SetSessionKey(byte[] value)
		{
			sessionKey = value;
		}

		public void SetKeyEncryption(string value)
		{
			encryptionAlgorithm = value;
		}

		/// <summary>
		/// Stores the result of uppercasing value with the invariant culture and passing it through
		/// ArrayUtilities.w and AlgorithmNames2.w, not value itself. A null value throws at
		/// ToUpper.
		/// </summary>
		public void SetRecipientKeyId(string value)
		{
			recipientKeyId = AlgorithmNames2.w(ArrayUtilities.w(value.ToUpper(CultureInfo.InvariantCulture)));
		}

		protected internal string GetCspName()
		{
			string result = cspName;
			return result;
		}

		protected internal void SetCspName(string value)
		{
			cspName = value;
		}

		public void SetPreserveHeaders(bool value)
		{
			preserveHeaders = value;
		}

		public void SetDetachedSignature(bool value)
		{
			detachedSignature = value;
		}

		public void SetOaepHashAlgorithm(string value)
		{
			oaepHashAlgorithm = value;
		}

		public string GetOaepHashAlgorithm()
		{
			string result = oaepHashAlgorithm;
			return result;
		}

		public void SetMgf1HashAlgorithm(string value)
		{
			mgf1HashAlgorithm = value;
		}

		public string GetMgf1HashAlgorithm()
		{
			string result = mgf1HashAlgorithm;
			return result;
		}

		public void SetOaepParams(string value)
		{
			oaepParams = value;
		}

		public string GetOaepParams()
		{
			string result = oaepParams;
			return result;
		}

		public void SetAllowWeakKeys(bool value)
		{
			allowWeakKeys = value;
		}

		public void SetChunkSize(int value)
		{
			chunkSize = value;
		}

		/// <summary>
		/// Leading and trailing spaces are trimmed before the comparison. A value matching none of
		/// the three names throws code 10220 and leaves outputFormat unchanged.
		/// </summary>
		public void SetOutputFormat(string value)
		{
			value = value.Trim();
			if (ArrayUtilities.VQ(value, "SMIME"))
			{
				outputFormat = 0;
				return;
			}
			if (ArrayUtilities.VQ(value, "PEM"))
			{
				outputFormat = 1;
				return;
			}
			if (ArrayUtilities.VQ(value, "DER"))
			{
				outputFormat = 2;
				return;
			}
			throw new PgpException(10220, "invalid format,  it should be in the format of 'SMIME', 'PEM' or 'DER' ");
		}

		public override void LogEvent(int code, string message)
		{
			if (logWriter != null)
			{
				logWriter.xY(code, message);
			}
		}

		public void LogEntryString(string first, string second, string third, string value)
		{
			if (logWriter != null)
			{
				logWriter.CU(first, second, third, value);
			}
		}

		public void LogEntryBytes(string first, string second, string third, byte[] value)
		{
			if (logWriter != null)
			{
				logWriter.Cp(first, second, third, value);
			}
		}

		public int GetLogLevel()
		{
			int result = logLevel;
			return result;
		}

		public void LogFormatted(int level, string message, string category)
		{
			// The writer and the file are separate outputs, and each needs logLevel >= level. For
			// example, with logLevel 1, a level-2 message goes nowhere and a level-1 message goes
			// to each output that is present.
			if ((logLevel < level || logWriter == null ? false : true))
			{
				logWriter.pL(level, message, category);
			}
			if (!(logLevel < level || ArrayUtilities.iV(logDirectory)))
			{
				// Each file entry is one line built from the DateUtil.y() value, the level, the
				// category and the message, ended by "\r\n".
				byte[] entry = ArrayUtilities.iU(TextBuffer.tn("[%s] [%d] [%s] %s\r\n", new object[] { DateUtil.y(), level, category, message }));
				this.WriteLogFile(".log", entry, 0, (int)entry.Length);
			}
		}

		public void WriteLogBytes(string suffix, byte[] data, int offset, int length)
		{
			this.WriteLogFile(suffix, data, offset, length);
		}

		public void AppendLogBytes(string suffix, byte[] data, int offset, int length)
		{
			WriteLogBytes(suffix, data, offset, length);
		}

		public bool IsLoggingEnabled()
		{
			// Always returns true, whatever logLevel is.
			return true;
		}

		/// <summary>
		/// Writing happens only when logDirectory passes the ArrayUtilities.iV check, but the file
		/// name is logPath plus suffix. A write failure is reported through LogEvent with code 304
		/// and not thrown. Errors while closing are swallowed.
		/// </summary>
		private void WriteLogFile(string suffix, byte[] data, int offset, int length)
		{
			FileOutputStream file;
			if (!ArrayUtilities.iV(logDirectory))
			{
				file = null;
				try
				{
					try
					{
						file = new FileOutputStream((string.Concat(logPath, suffix)), true);
						file.CK(data, offset, length);
						file.ZZ();
					}
					catch (Exception exception)
					{
						string message = string.Concat("Unable to write log file ", logPath, ": ");
						message = message + PgpException.o(exception);
						LogEvent(304, message);
					}
				}
				finally
				{
					if (file != null)
					{
						try
						{
							file.Close();
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}

		public void SetSubjectName(string value)
		{
			subjectName = value;
		}

		public void SetKeyData(byte[] value)
		{
			keyData = value;
		}

		public void SetKeyAlias(string value)
		{
			keyAlias = value;
		}

		/// <summary>
		/// Resets only per-operation state. The session key, key data and auxiliary data become
		/// ByteDefaults.ekh, both header collections are cleared and e(true) is called. The
		/// stream-closing flags and useRandomFilling are reset as well. Log settings, OAEP
		/// settings, contentTypeOid and the other options set by name are kept.
		/// </summary>
		public void Reset()
		{
			stage = 0;
			includeSignatureTime = false;
			sessionKey = ByteDefaults.ekh;
			keyData = ByteDefaults.ekh;
			auxiliaryData = ByteDefaults.ekh;
			extraHeaders.Clear();
			headers.Clear();
			e(true);
			// The default key encryption depends on ByteDefaults.ekm: "AESCBC256" when it is true,
			// otherwise "3DES".
			SetKeyEncryption((ByteDefaults.ekm ? "AESCBC256" : "3DES"));
			SetRecipientKeyId("SHA256");
			subjectName = "";
			keyAlias = "";
			pendingText = "";
			closeOutputStream = false;
			closeInputStream = false;
			useRandomFilling = true;
			useDefaults = true;
			// 0 selects SMIME, which differs from the field's initial value of 1.
			outputFormat = 0;
			dataStream = null;
		}
	}
}
