/*
 * Runs CMS operations (encrypt, sign, sign-and-encrypt, decrypt, verify, decrypt keeping
 * signatures, list algorithms, read signature details) over a configurable input and output. Each
 * public operation goes through RunOperation, which records the operation code, calls OpenStreams
 * to pick input and output from caller streams, file paths or byte arrays, runs the matching
 * worker and then calls CloseStreams. Workers read fields set through the setters or
 * ResolveSetting. They build a CmsEnvelopeBuilder or CmsEnvelopeProcessor bound to base.x and to
 * this instance, and write results back into fields such as outputBytes, signatureResults and
 * symmetricAlgorithm. WriteFlag and WriteStream calls go to an optional CmsLogSink and, when a log
 * directory is set, to a file that PrepareLogFile chooses.
 */
using System;
using System.IO;
namespace QueryRewriting
{
	/// <summary>
	/// ResetState does not touch settings such as requireOaep, requirePss, strictVerification,
	/// logLevel, signerIdentifierType, includeHeaders or the log directory, so these keep their
	/// last value across operations and resets.
	/// </summary>
	internal sealed class CmsProcessor:CryptoSettings, IFlagWriter, IStreamWriter3
	{
		private string inputFilePath;
		private byte[] inputBytes;
		private string outputFilePath;
		private byte[] outputBytes;
		/// <summary>
		/// Stream the current operation reads. OpenStreams sets it, DetectMimeHeaders may replace
		/// it with a DecodingStream, and CloseStreams or the error path in RunOperation sets it
		/// back to null.
		/// </summary>
		private CmsContent inputStream;
		private CmsContent outputStream;
		private bool closeInputStream;
		private bool closeOutputStream;
		/// <summary>
		/// Passed to the builders as it is and also negated into builder.Z; UpdateEncodingMode sets
		/// it from messageFormat.
		/// </summary>
		private bool base64Output = true;
		/// <summary>
		/// True only when OpenStreams created the stream itself. Owned streams are closed after
		/// every run; a caller-supplied stream is closed only when the matching close flag is on,
		/// and only on the normal path.
		/// </summary>
		private bool ownsInputStream = false;
		private bool ownsOutputStream = false;
		private bool useSessionKey = false;
		private bool generateTimestamp = true;
		private bool detachedSignature = false;
		private bool includeSigningCertificate = false;
		private bool requireOaep = false;
		private bool requirePss = false;
		private bool strictVerification = false;
		private bool compressBeforeSign = false;
		private bool wrapDigestInfo = true;
		private bool includeHeaders = true;
		private bool overwrite = true;
		private bool useRandomFilling = true;
		private bool autoTransferEncoding = false;
		private bool includeInternalHeaders = true;
		private bool useAlgorithmOids = false;
		private bool useSigningCertificateV2 = false;
		private ObjectList2 certificates = new ObjectList2();
		private ObjectList2 signerCertificates = new ObjectList2();
		private ObjectList2 signatureResults = new ObjectList2();
		private Certificate additionalCertificate = null;
		/// <summary>
		/// 0 is SMIME, 1 PEM and 2 DER, as mapped by SetMessageFormat. The initializer value is
		/// replaced by 0 when the constructor calls ResetState.
		/// </summary>
		private int messageFormat = 1;
		private int signerIdentifierType = 1;
		/// <summary>
		/// Code of the running operation (1 encrypt, 2 sign, 3 sign and encrypt, 4 decrypt, 5
		/// verify, 6 decrypt keeping signatures, 7 list, 8 read details). BuildInternalHeaders
		/// reads it, and a successful run sets it back to 0.
		/// </summary>
		private int currentOperation = 0;
		private int signerInfoType = 0;
		private int recipientInfoType = 0;
		private int logLevel = 1;
		private string oaepRsaHashAlgorithm = "sha256";
		private string oaepMgf1HashAlgorithm = "";
		private string oaepParams = "";
		private string contentTypeOid = "1.2.840.113549.1.7.1";
		private string signatureTimestamp = "";
		private string symmetricAlgorithm = "";
		private byte[] sessionKey = CryptoSettings.a;
		private string digestAlgorithm = "";
		private string cspName = "";
		private string recipientCert = "";
		private string recipientCertFile = "";
		private string inputMessageHeaders = "";
		private string internalHeaders = "";
		private string outputMessageHeaders = "";
		private string inputContentType = "";
		private string inputContentTransferEncoding = "";
		private string logFileName = "";
		private string logDirectory = "";
		/// <summary>
		/// Log directory plus base file name without extension, chosen by PrepareLogFile;
		/// AppendToLog adds the suffix it is given.
		/// </summary>
		private string logFilePath = "";
		/// <summary>
		/// Caller-supplied streams. When set they take precedence over file paths and byte arrays
		/// in OpenStreams.
		/// </summary>
		private CmsContent inputStreamSource = null;
		private CmsContent outputStreamSource = null;
		private CmsLogSink logSink = null;
		/// <summary>
		/// Holds the opened input while inputStream reads the session key bytes. VerifyContent
		/// hands it to the verifier, and CloseStreams closes it whenever it is set.
		/// </summary>
		private CmsContent contentStream = null;
		/// <summary>
		/// Non-null only while VerifyContent runs, so AddSignerCertificate can pass the updated
		/// signer list to it.
		/// </summary>
		private CmsEnvelopeProcessor activeVerifier = null;
		/// <summary>
		/// z is kept as the log sink only when it is a CmsLogSink; any other object is ignored.
		/// ResetState then overrides several initializers: for example, messageFormat becomes 0 and
		/// the symmetric algorithm follows CryptoSettings.evv.
		/// </summary>
		public CmsProcessor(object z, object ae):base(ae)
		{
			bool af=!(z is CmsLogSink);
			if (!af)
			{
				this.logSink = (CmsLogSink) z;
			}
			this.ResetState();
		}
		/// <summary>
		/// Dispatches on the setting name tested with z.U. In each branch, when z.k() holds, the
		/// current value is returned as text, and booleans come out as "True" or "False" through
		/// string.Concat. Otherwise the field is assigned from z and an empty string is returned.
		/// Names not matched here fall through to the base class.
		/// </summary>
		protected internal override string ResolveSetting(ConfigReader z)
		{
			string ae;
			// Throws 10204 whenever b() is false, which IsUsingCryptoApi treats as the Crypto API.
			// This applies to reading as well as writing.
			if (z.U("GenerateSignatureTimestamp"))
			{
				if (!this.b())
				{
					throw new PgpException(10204, "Generating timestamps is not configurable when using the Crypto API.");
				}
				if (z.k())
				{
					ae = string.Concat(this.generateTimestamp);
				}
				else
				{
					this.generateTimestamp = z.X();
					ae = "";
				}
			}
			else if (z.U("UseSigningCertificateV2"))
			{
				if (z.k())
				{
					ae = string.Concat(this.useSigningCertificateV2);
				}
				else
				{
					this.useSigningCertificateV2 = z.X();
					ae = "";
				}
			}
			else if (z.U("CloseInputStreamAfterProcess"))
			{
				if (z.k())
				{
					ae = string.Concat(this.closeInputStream);
				}
				else
				{
					this.closeInputStream = z.X();
					ae = "";
				}
			}
			else if (z.U("CloseOutputStreamAfterProcess"))
			{
				if (z.k())
				{
					ae = string.Concat(this.closeOutputStream);
				}
				else
				{
					this.closeOutputStream = z.X();
					ae = "";
				}
			}
			else if (z.U("CompressBeforeSign"))
			{
				if (z.k())
				{
					ae = string.Concat(this.compressBeforeSign);
				}
				else
				{
					this.compressBeforeSign = z.X();
					ae = "";
				}
			}
			else if (z.U("ContentTypeOID"))
			{
				if (z.k())
				{
					ae = this.contentTypeOid;
				}
				else
				{
					this.contentTypeOid = z.m();
					ae = "";
				}
			}
			else if (z.U("IncludeHeaders"))
			{
				if (z.k())
				{
					ae = string.Concat(this.includeHeaders);
				}
				else
				{
					this.includeHeaders = z.X();
					ae = "";
				}
			}
			else if (z.U("IncludeInternalHeaders"))
			{
				if (z.k())
				{
					ae = string.Concat(this.includeInternalHeaders);
				}
				else
				{
					this.includeInternalHeaders = z.X();
					ae = "";
				}
			}
			else if (z.U("InputContentType"))
			{
				if (z.k())
				{
					ae = this.inputContentType??"";
				}
				else
				{
					this.inputContentType = z.m();
					ae = "";
				}
			}
			else if (z.U("InputContentTransferEncoding"))
			{
				if (z.k())
				{
					ae = this.inputContentTransferEncoding??"";
				}
				else
				{
					this.inputContentTransferEncoding = z.m();
					ae = "";
				}
			}
			else if (z.U("InputMessageHeaders"))
			{
				if (z.k())
				{
					ae = this.inputMessageHeaders;
				}
				else
				{
					this.inputMessageHeaders = z.m();
					ae = "";
				}
			}
			else if (z.U("LogDirectory"))
			{
				if (z.k())
				{
					ae = this.logDirectory;
				}
				else
				{
					this.logDirectory = z.m();
					ae = "";
				}
			}
			else if (z.U("LogFileName"))
			{
				if (z.k())
				{
					ae = this.logFileName;
				}
				else
				{
					this.logFileName = z.m();
					ae = "";
				}
			}
			else if (z.U("LogLevel"))
			{
				if (z.k())
				{
					ae = string.Concat(this.logLevel);
				}
				else
				{
					// The new level applies to later WriteStreamTriple calls, which drop messages
					// whose level is above it.
					this.logLevel = z.l();
					ae = "";
				}
			}
			else if (z.U("OutputMessageHeaders"))
			{
				if (z.k())
				{
					ae = this.outputMessageHeaders;
				}
				else
				{
					this.outputMessageHeaders = z.m();
					ae = "";
				}
			}
			else if (z.U("OAEPRSAHashAlgorithm"))
			{
				// These three settings go through the public accessors rather than the fields, and
				// a null value reads back as an empty string.
				if (z.k())
				{
					ae = this.GetOaepRsaHashAlgorithm()??"";
				}
				else
				{
					this.SetOaepRsaHashAlgorithm(z.m());
					ae = "";
				}
			}
			else if (z.U("OAEPMGF1HashAlgorithm"))
			{
				if (z.k())
				{
					ae = this.GetOaepMgf1HashAlgorithm()??"";
				}
				else
				{
					this.SetOaepMgf1HashAlgorithm(z.m());
					ae = "";
				}
			}
			else if (z.U("OAEPParams"))
			{
				if (z.k())
				{
					ae = this.GetOaepParams()??"";
				}
				else
				{
					this.SetOaepParams(z.m());
					ae = "";
				}
			}
			else if (z.U("RecipientCert"))
			{
				if (z.k())
				{
					ae = this.recipientCert;
				}
				else
				{
					this.recipientCert = z.m();
					ae = "";
				}
			}
			else if (z.U("RecipientCertFile"))
			{
				if (z.k())
				{
					ae = this.recipientCertFile;
				}
				else
				{
					this.recipientCertFile = z.m();
					ae = "";
				}
			}
			else if (z.U("RecipientInfoType"))
			{
				if (z.k())
				{
					ae = string.Concat(this.recipientInfoType);
				}
				else
				{
					this.recipientInfoType = z.l();
					ae = "";
				}
			}
			else if (z.U("RequireOAEP"))
			{
				if (z.k())
				{
					ae = string.Concat(this.requireOaep);
				}
				else
				{
					this.requireOaep = z.X();
					ae = "";
				}
			}
			else if (z.U("RequirePSS"))
			{
				if (z.k())
				{
					ae = string.Concat(this.requirePss);
				}
				else
				{
					this.requirePss = z.X();
					ae = "";
				}
			}
			else if (z.U("SignatureTimeStamp"))
			{
				if (z.k())
				{
					ae = this.signatureTimestamp;
				}
				else
				{
					this.signatureTimestamp = z.m();
					ae = "";
				}
			}
			else if (z.U("SignerInfoType"))
			{
				if (z.k())
				{
					ae = string.Concat(this.signerInfoType);
				}
				else
				{
					this.signerInfoType = z.l();
					ae = "";
				}
			}
			else if (z.U("UseAlgorithmOIDs"))
			{
				if (z.k())
				{
					ae = string.Concat(this.useAlgorithmOids);
				}
				else
				{
					this.useAlgorithmOids = z.X();
					ae = "";
				}
			}
			else if (z.U("UseRandomFilling"))
			{
				if (z.k())
				{
					ae = string.Concat(this.useRandomFilling);
				}
				else
				{
					this.useRandomFilling = z.X();
					ae = "";
				}
			}
			else if (z.U("WrapDigestInfo"))
			{
				if (z.k())
				{
					ae = string.Concat(this.wrapDigestInfo);
				}
				else
				{
					this.wrapDigestInfo = z.X();
					ae = "";
				}
			}
			else if (z.U("UseFIPSCompliantAPI"))
			{
				if (z.k())
				{
					ae = base.ResolveSetting(z);
				}
				else
				{
					// The base setting is touched only when the requested value differs from
					// CryptoSettings.evv. If evv holds after the base call and the algorithm is
					// 3DES, it becomes AESCBC256 unless CryptoEngine.IsFipsOrLegacyAllowed returns
					// true. Nothing here changes the algorithm when the value turns off.
					if (CryptoSettings.evv != z.X())
					{
						base.ResolveSetting(z);
						if (CryptoSettings.evv && this.symmetricAlgorithm.Equals("3DES") && !CryptoEngine.IsFipsOrLegacyAllowed())
						{
							this.symmetricAlgorithm = "AESCBC256";
						}
					}
					ae = "";
				}
			}
			else if (z.U("UseCryptoAPI"))
			{
				// UseCryptoAPI and UseInternalSecurityAPI are two views of one base flag. The
				// first reports !b() and passes the negated value to base.m; the second reports
				// b() and passes the value unchanged.
				if (z.k())
				{
					ae = string.Concat(!this.b());
				}
				else
				{
					base.m(!z.X());
					ae = "";
				}
			}
			else if (z.U("CSP"))
			{
				// The reverse of GenerateSignatureTimestamp: this throws when b() is true, that is
				// when IsUsingCryptoApi is false, for both reading and writing.
				if (this.b())
				{
					throw new PgpException(10204, "Getting the CSP is not available when not using the Crypto API.");
				}
				if (z.k())
				{
					ae = this.GetCspName();
				}
				else
				{
					// Unlike the other string settings, this value is read with z.J().
					this.SetCspName(z.J());
					ae = "";
				}
			}
			else if (z.U("UseInternalSecurityAPI"))
			{
				if (z.k())
				{
					ae = string.Concat(this.b());
				}
				else
				{
					base.m(z.X());
					ae = "";
				}
			}
			else
			{
				ae = base.ResolveSetting(z);
			}
			return ae;
		}
		public void SetInputStreamSource(CmsContent z)
		{
			this.inputStreamSource = z;
		}
		public void SetOutputStreamSource(CmsContent z)
		{
			this.outputStreamSource = z;
		}
		/// <summary>
		/// Each call appends a new Certificate built from the four arguments. Duplicates are kept,
		/// and only ResetState empties the list; DecryptContent and DecryptAndVerifyContent pass
		/// the first entry to the processor.
		/// </summary>
		public void AddRecipient(int z, string ae, string af, string ag)
		{
			Certificate ah = new Certificate(z, ae, af, ag);
			this.certificates.Add(ah);
		}
		/// <summary>
		/// Appends to signerCertificates, the list that EncryptContent and SignAndEncryptContent
		/// validate and pass to the builder with S. While VerifyContent runs, the whole list is
		/// also handed to the active verifier.
		/// </summary>
		public void AddSignerCertificate(byte[] z)
		{
			Certificate ae = new Certificate(z);
			this.signerCertificates.Add(ae);
			bool af=this.activeVerifier == null;
			if (!af)
			{
				this.activeVerifier.eS(this.signerCertificates);
			}
		}
		/// <summary>
		/// Each public operation maps to a code in RunOperation; note that Verify uses 5 and
		/// DecryptRetainingSignatures uses 6.
		/// </summary>
		public void Encrypt()
		{
			this.RunOperation(1);
		}
		public void Sign()
		{
			this.RunOperation(2);
		}
		public void SignAndEncrypt()
		{
			this.RunOperation(3);
		}
		public void Decrypt()
		{
			this.RunOperation(4);
		}
		public void DecryptRetainingSignatures()
		{
			this.RunOperation(6);
		}
		public void Verify()
		{
			this.RunOperation(5);
		}
		/// <summary>
		/// Code 0 skips OpenStreams and only runs ResetState.
		/// </summary>
		public void Reset()
		{
			this.RunOperation(0);
		}
		public void ListAlgorithms()
		{
			this.RunOperation(7);
		}
		public void ReadSignatureInfo()
		{
			this.RunOperation(8);
		}
		public void SetUseSessionKey(bool z)
		{
			this.useSessionKey = z;
		}
		public bool IsSessionKeyUsed()
		{
			bool z = this.useSessionKey;
			return z;
		}
		public void SetSessionKey(byte[] z)
		{
			this.sessionKey = z;
		}
		public byte[] GetSessionKey()
		{
			byte[] z = this.sessionKey;
			return z;
		}
		public void SetSymmetricAlgorithm(string z)
		{
			this.symmetricAlgorithm = z;
		}
		public string GetSymmetricAlgorithm()
		{
			string z = this.symmetricAlgorithm;
			return z;
		}
		public ObjectList2 GetRecipients()
		{
			ObjectList2 z = this.certificates;
			return z;
		}
		public ObjectList2 GetSigners()
		{
			ObjectList2 z = this.signerCertificates;
			return z;
		}
		public ObjectList2 GetSignatureResults()
		{
			ObjectList2 z = this.signatureResults;
			return z;
		}
		/// <summary>
		/// The name is upper-cased with the invariant culture before the two helper calls, so
		/// "sha256" and "SHA256" are stored alike. A null argument throws from ToUpper.
		/// </summary>
		public void SetDigestAlgorithm(string z)
		{
			this.digestAlgorithm = TextUtility.R(StringHelper2.H(z.ToUpper(System.Globalization.CultureInfo.InvariantCulture)));
		}
		/// <summary>
		/// Returns the stored digest algorithm name as set by SetDigestAlgorithm, not a computed
		/// digest.
		/// </summary>
		public string GetDigestValue()
		{
			string z = this.digestAlgorithm;
			return z;
		}
		protected internal string GetCspName()
		{
			string z = this.cspName;
			return z;
		}
		protected internal void SetCspName(string z)
		{
			this.cspName = z;
		}
		public bool IsSigningCertificateIncluded()
		{
			bool z = this.includeSigningCertificate;
			return z;
		}
		public void SetSigningCertificateIncluded(bool z)
		{
			this.includeSigningCertificate = z;
		}
		public bool IsDetachedSignature()
		{
			bool z = this.detachedSignature;
			return z;
		}
		public void SetDetachedSignature(bool z)
		{
			this.detachedSignature = z;
		}
		public void SetOaepRsaHashAlgorithm(string z)
		{
			this.oaepRsaHashAlgorithm = z;
		}
		public string GetOaepRsaHashAlgorithm()
		{
			string z = this.oaepRsaHashAlgorithm;
			return z;
		}
		public void SetOaepMgf1HashAlgorithm(string z)
		{
			this.oaepMgf1HashAlgorithm = z;
		}
		public string GetOaepMgf1HashAlgorithm()
		{
			string z = this.oaepMgf1HashAlgorithm;
			return z;
		}
		public void SetOaepParams(string z)
		{
			this.oaepParams = z;
		}
		public string GetOaepParams()
		{
			string z = this.oaepParams;
			return z;
		}
		public void SetStrictVerification(bool z)
		{
			this.strictVerification = z;
		}
		public bool IsStrictVerification()
		{
			bool z = this.strictVerification;
			return z;
		}
		public void SetSignerIdentifierType(int z)
		{
			this.signerIdentifierType = z;
		}
		public int GetSignerIdentifierType()
		{
			int z = this.signerIdentifierType;
			return z;
		}
		/// <summary>
		/// The text is trimmed before matching through StringHelper2.GM. Any other text throws
		/// 10220 and leaves the format unchanged, and a null argument throws from Trim.
		/// </summary>
		public void SetMessageFormat(string z)
		{
			z = z.Trim();
			if (StringHelper2.GM(z, "SMIME"))
			{
				this.messageFormat = 0;
			}
			else if (StringHelper2.GM(z, "PEM"))
			{
				this.messageFormat = 1;
			}
			else if (StringHelper2.GM(z, "DER"))
			{
				this.messageFormat = 2;
			}
			else
			{
				throw new PgpException(10220, "invalid format,  it should be in the format of 'SMIME', 'PEM' or 'DER' ");
			}
		}
		/// <summary>
		/// Returns an empty string for codes outside 0 to 2, which SetMessageFormat never stores.
		/// </summary>
		public string GetMessageFormat()
		{
			string z;
			if (this.messageFormat == 0)
			{
				z = "SMIME";
			}
			else if (this.messageFormat == 1)
			{
				z = "PEM";
			}
			else if (this.messageFormat == 2)
			{
				z = "DER";
			}
			else
			{
				z = "";
			}
			return z;
		}
		/// <summary>
		/// Flag writes are forwarded to logSink and dropped when the constructor received none;
		/// they never reach the log file.
		/// </summary>
		public override void WriteFlagCode(int z, string ae)
		{
			bool af=this.logSink != null;
			if (af)
			{
				this.logSink.fx(z, ae);
			}
		}
		public void WriteFlagQuad(string z, string ae, string af, string ag)
		{
			bool ah=this.logSink != null;
			if (ah)
			{
				this.logSink.gQ(z, ae, af, ag);
			}
		}
		public void WriteFlagBlob(string z, string ae, string af, byte[] ag)
		{
			bool ah=this.logSink != null;
			if (ah)
			{
				this.logSink.gr(z, ae, af, ag);
			}
		}
		/// <summary>
		/// Returns logLevel, the threshold that WriteStreamTriple compares message levels against.
		/// </summary>
		public int GetStreamPosition()
		{
			int z = this.logLevel;
			return z;
		}
		/// <summary>
		/// Both outputs keep a message only when its level z is at most logLevel. For example, with
		/// logLevel 1 a level 2 message is dropped and a level 1 message is kept. The file line
		/// holds timestamp, level, af and ae in that order and goes to the ".log" suffix of
		/// logFilePath.
		/// </summary>
		public void WriteStreamTriple(int z, string ae, string af)
		{
			byte[] ag;
			bool ah=this.logLevel < z || this.logSink == null;
			if (!ah)
			{
				this.logSink.sg(z, ae, af);
			}
			// File output depends only on the log directory check through StringHelper2.Ha, not on
			// whether a sink exists.
			ah = this.logLevel < z || StringHelper2.Ha(this.logDirectory);
			if (!ah)
			{
				string text="[%s] [%d] [%s] %s\r\n";
				object[] values = new object[4];
				values[0] = DateTimeValue.GetCurrentTimestamp();
				values[1] = z;
				values[2] = af;
				values[3] = ae;
				ag = StringHelper2.aY(TextBuilder2.Nt(text, values));
				this.AppendToLog(".log", ag, 0, ag.Length);
			}
		}
		/// <summary>
		/// Raw buffers go only to the log file, under logFilePath plus z, with no level filtering;
		/// the last three arguments are passed on unchanged.
		/// </summary>
		public void WriteStreamBuffer(string z, byte[] ae, int af, int ag)
		{
			this.AppendToLog(z, ae, af, ag);
		}
		public void WriteStreamSegment(string z, byte[] ae, int af, int ag)
		{
			this.WriteStreamBuffer(z, ae, af, ag);
		}
		/// <summary>
		/// Always reports true.
		/// </summary>
		public bool IsStreamOpen()
		{
			bool z = true;
			return z;
		}
		/// <summary>
		/// Does nothing when StringHelper2.Ha holds for logDirectory. A write failure is reported
		/// as flag code 304 through WriteFlagCode rather than rethrown. djr runs in finally
		/// whenever the writer was constructed, and any exception from it is discarded.
		/// </summary>
		private void AppendToLog(string z, byte[] ae, int af, int ag)
		{
			CertificateFileWriter ah;
			string ao;
			bool aq=!StringHelper2.Ha(this.logDirectory);
			if (aq)
			{
				ah = null;
				try
				{
					ah = new CertificateFileWriter(this.logFilePath + z, true);
					ah.uu(ae, af, ag);
					ah.djs();
				}
				catch (System.Exception am)
				{
					ao = "Unable to write log file " + this.logFilePath + ": " + PgpException.D(am);
					this.WriteFlagCode(304, ao);
				}
				finally
				{
					aq = ah == null;
					if (!aq)
					{
						try
						{
							ah.djr();
						}
						catch (System.Exception)
						{
						}
					}
				}
			}
		}
		/// <summary>
		/// Runs at the end of OpenStreams, so every operation chooses the file name again. The path
		/// from GG gets the separator FileHandle.Gb() appended if it does not already end with it,
		/// then GQ runs on it. Any failure here becomes error 306 naming the directory.
		/// </summary>
		private void PrepareLogFile()
		{
			object be = default(object);
			string z;
			FileHandle ae;
			string ag;
			string ah;
			string am;
			FileHandle ao;
			int aq;
			bool found;
			bool ax;
			bool ay=!StringHelper2.Ha(this.logDirectory);
			if (ay)
			{
				z = "";
				try
				{
					z = new FileHandle(this.logDirectory).GG();
					ay = z.EndsWith(string.Concat(FileHandle.Gb()), StringComparison.Ordinal);
					if (!ay)
					{
						z = string.Concat(z, FileHandle.Gb());
					}
					ae = new FileHandle(z);
					ae.GQ();
				}
				catch (System.Exception af)
				{
					ag = "Cannot create log directory \"" + z + "\": " + PgpException.D(af);
					throw new PgpException(306, ag);
				}
				// With no LogFileName, the base name is the current time in this pattern, down to
				// milliseconds.
				ah = this.logFileName;
				am = "yyyy-MM-dd-HH-mm-ss-fff";
				ay = !StringHelper2.Ha(ah);
				if (!ay)
				{
					ah = DateTimeValue.FormatNow(am);
				}
				ah = z + ah;
				ax = false;
				try
				{
					// Candidate selection runs under a lock on base.x, so other code locking on
					// the same object does not pick names at the same time.
					System.Threading.Monitor.Enter(be = base.x, ref ax);
					ao = new FileHandle(ah + ".log");
					try
					{
						// The base name is kept when c() is false and GH() is true for base.log.
						// Otherwise base-2.log up to base-2000.log are tried in order, and the
						// first that passes adds its suffix. For example, if run.log and run-2.log
						// fail but run-3.log passes, logFilePath ends in run-3. If all 1999
						// numbered names fail, error 306 is thrown.
						ay = !ao.c() && ao.GH();
						if (!ay)
						{
							found = false;
							for (aq = 2; aq <= 2000; aq++)
							{
								ao = new FileHandle(string.Concat(ah, "-", aq, ".log"));
								ay = ao.c() || !ao.GH();
								if (!ay)
								{
									found = true;
									break;
								}
							}
							if (!found)
							{
								ag = "Cannot create log file in directory \"" + z + "\": access denied or too many duplicate logs detected.";
								throw new PgpException(306, ag);
							}
							ah = string.Concat(ah, "-", aq);
						}
					}
					catch (System.IO.IOException au)
					{
						ag = "Cannot create log file in directory \"" + z + "\": " + PgpException.D(au);
						throw new PgpException(306, ag);
					}
				}
				finally
				{
					ay = !ax;
					if (!ay)
					{
						System.Threading.Monitor.Exit(be);
					}
				}
				this.logFilePath = ah;
			}
		}
		public void SetInputFilePath(string z)
		{
			this.inputFilePath = z;
		}
		public string GetInputFilePath()
		{
			string z = this.inputFilePath;
			return z;
		}
		public void SetInputBytes(byte[] z)
		{
			this.inputBytes = z;
		}
		public byte[] GetInputBytes()
		{
			byte[] z = this.inputBytes;
			return z;
		}
		public void SetOutputFilePath(string z)
		{
			this.outputFilePath = z;
		}
		public string GetOutputFilePath()
		{
			string z = this.outputFilePath;
			return z;
		}
		/// <summary>
		/// Returns outputBytes, which CloseStreams fills only when output went to the internal
		/// CmsAttributeSet, meaning neither an output source nor a path was set. It holds the
		/// result of whichever operation ran last, not only a decryption.
		/// </summary>
		public byte[] GetDecryptedBytes()
		{
			byte[] z = this.outputBytes;
			return z;
		}
		/// <summary>
		/// Clears per-operation inputs, both certificate lists, the session key and
		/// internalHeaders, and calls base.m(true) as UseInternalSecurityAPI set to true would. It
		/// then restores defaults: AESCBC256 when CryptoSettings.evv holds or 3DES otherwise,
		/// SHA256 and SMIME. signatureResults is left as it is.
		/// </summary>
		public void ResetState()
		{
			this.currentOperation = 0;
			this.useSessionKey = false;
			this.sessionKey = CryptoSettings.a;
			this.inputBytes = CryptoSettings.a;
			this.outputBytes = CryptoSettings.a;
			this.signerCertificates.Clear();
			this.certificates.Clear();
			base.m(true);
			this.SetSymmetricAlgorithm(CryptoSettings.evv?"AESCBC256":"3DES");
			this.SetDigestAlgorithm("SHA256");
			this.inputFilePath = "";
			this.outputFilePath = "";
			this.internalHeaders = "";
			this.closeOutputStream = false;
			this.closeInputStream = false;
			this.useRandomFilling = true;
			this.overwrite = true;
			this.messageFormat = 0;
			this.contentStream = null;
			this.useSigningCertificateV2 = false;
		}
		/// <summary>
		/// Records z in currentOperation before OpenStreams, so BuildInternalHeaders can read it. A
		/// code with no matching case opens and closes the streams and does nothing else.
		/// </summary>
		private void RunOperation(int z)
		{
			this.currentOperation = z;
			bool ag=z == 0;
			if (!ag)
			{
				this.OpenStreams();
			}
			try
			{
				int ah = z;
				switch (ah)
				{
				case 0:
					this.ResetState();
					return;
				case 1:
					this.EncryptContent();
					break;
				case 2:
					this.SignContent();
					break;
				case 3:
					this.SignAndEncryptContent();
					break;
				case 4:
					this.DecryptContent();
					break;
				case 5:
					this.VerifyContent();
					break;
				case 6:
					this.DecryptAndVerifyContent();
					break;
				case 7:
					this.ListContentAlgorithms();
					break;
				case 8:
					this.ReadSignatureDetails();
					break;
				}
			}
			catch (PgpException ae)
			{
				// Under the internal API only the streams this class opened are closed. Under the
				// Crypto API CloseStreams runs. The PgpException is rethrown in both cases.
				ag=this.IsUsingCryptoApi();
				if (!ag)
				{
					try
					{
						ag=!this.ownsInputStream;
						if (!ag)
						{
							this.inputStream.djr();
							this.inputStream=null;
						}
						ag=!this.ownsOutputStream;
						if (!ag)
						{
							this.outputStream.djr();
							this.outputStream=null;
						}
					}
					catch (System.Exception)
					{
					}
					throw ae;
				}
				try
				{
					this.CloseStreams();
				}
				catch (PgpException)
				{
				}
				throw ae;
			}
			// This is reached only on success; the Reset path returns
			// earlier and never opens or closes streams.
			this.CloseStreams();
			this.currentOperation = 0;
		}
		/// <summary>
		/// SMIME (0) leaves base64Output unchanged, so it keeps whatever an earlier PEM or DER run
		/// set, starting from true.
		/// </summary>
		private void UpdateEncodingMode()
		{
			if (this.messageFormat == 1)
			{
				this.base64Output = true;
			}
			else if (this.messageFormat == 2)
			{
				this.base64Output = false;
			}
		}
		/// <summary>
		/// Copies the builder result z to ae in 65536-byte chunks until dPM returns 0 or less. For
		/// format 0 with includeHeaders on, the headers ag are written first and
		/// outputMessageHeaders is cleared; otherwise ag stays readable through the
		/// OutputMessageHeaders setting. Format 1 wraps the body in BEGIN CMS and END CMS lines
		/// with CRLF endings.
		/// </summary>
		private void WriteOutput(CmsContent z, CmsContent ae, int af, string ag)
		{
			this.outputMessageHeaders = ag;
			this.WriteStreamTriple(1, "Using format: " + this.GetMessageFormat(), "INFO");
			int num;
			byte[] buffer;
			if (this.includeHeaders && af == 0)
			{
				ae.dPz(StringHelper2.al(ag));
				this.outputMessageHeaders = "";
			}
			else if (af == 1)
			{
				ae.dPz(StringHelper2.al("-----BEGIN CMS-----\r\n"));
			}
			buffer = new byte[65536];
			while ((num = z.dPM(buffer)) > 0)
			{
				ae.uu(buffer, 0, num);
			}
			if (af == 1)
			{
				ae.dPz(StringHelper2.al("\r\n-----END CMS-----\r\n"));
			}
		}
		/// <summary>
		/// Runs only when b() is true; with the Crypto API selected it returns before touching the
		/// streams. It validates signerCertificates, the list AddSignerCertificate fills, and
		/// passes it to the builder with S.
		/// </summary>
		private void EncryptContent()
		{
			this.UpdateEncodingMode();
			bool flag = !this.IsUsingCryptoApi();
			if (!flag)
			{
				return;
			}
			this.ValidateRecipients(this.signerCertificates);
			this.BuildInternalHeaders();
			CmsEnvelopeBuilder builder=new CmsEnvelopeBuilder(base.x);
			builder.H(this.symmetricAlgorithm);
			builder.S(this.signerCertificates);
			builder.U(this.detachedSignature);
			builder.R(this.GetOaepRsaHashAlgorithm());
			builder.G(this.GetOaepMgf1HashAlgorithm());
			builder.O(this.GetOaepParams());
			builder.Sf(this);
			builder.m(this.recipientInfoType);
			// internalHeaders is passed only when includeInternalHeaders is on.
			// BuildInternalHeaders refreshes it just above, but only when it produced headers. The
			// second argument is true and the fourth false here.
			CmsContent result=builder.U(this.inputStream, true, this.strictVerification, false, this.includeInternalHeaders?this.internalHeaders:"", this.base64Output,0);
			try
			{
				this.WriteOutput(result, this.outputStream, this.messageFormat, builder.X());
			}
			catch (System.IO.IOException ex)
			{
				// Only IOExceptions from writing become error 10220; exceptions from builder.U
				// itself pass through unchanged.
				throw new PgpException(10220, "Unable to encrypt stream(" + PgpException.D(ex, true) + ").");
			}
		}
		/// <summary>
		/// Returns at once under the Crypto API. It validates the certificates list, which
		/// AddRecipient fills, and passes it to the builder with Y; the final builder.U call gets
		/// false as its second argument and true as its fourth.
		/// </summary>
		private void SignContent()
		{
			this.UpdateEncodingMode();
			bool flag = !this.IsUsingCryptoApi();
			if (!flag)
			{
				return;
			}
			this.ValidateRecipients(this.certificates);
			this.BuildInternalHeaders();
			CmsEnvelopeBuilder builder=new CmsEnvelopeBuilder(base.x);
			builder.Z(!this.base64Output);
			builder.J(this.signerInfoType);
			builder.Y(this.certificates);
			builder.c(this.additionalCertificate);
			builder.Si(this.useSessionKey);
			builder.SS(this.generateTimestamp);
			builder.Sc(this.useSigningCertificateV2);
			builder.Sa(this.digestAlgorithm);
			builder.X(this.contentTypeOid);
			builder.l(this.messageFormat);
			// signerIdentifierType selects the values passed to Sk and SY: 0 gives false and
			// false, 1 gives true and false, 2 gives true and true. Any other value calls neither,
			// so the builder keeps its own state for both.
			if (this.signerIdentifierType == 0)
			{
				builder.Sk(false);
				builder.SY(false);
			}
			else if (this.signerIdentifierType == 1)
			{
				builder.Sk(true);
				builder.SY(false);
			}
			else if (this.signerIdentifierType == 2)
			{
				builder.Sk(true);
				builder.SY(true);
			}
			builder.Sw(this.wrapDigestInfo);
			builder.Sn(this.includeSigningCertificate);
			builder.U(this.detachedSignature);
			builder.D(this.autoTransferEncoding);
			builder.SJ(this.compressBeforeSign);
			builder.Sf(this);
			CmsContent result=builder.U(this.inputStream, false, this.strictVerification, true, this.includeInternalHeaders?this.internalHeaders:"", this.base64Output,0);
			try
			{
				this.WriteOutput(result, this.outputStream, this.messageFormat, builder.X());
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(10220, "Unable to sign stream(" + PgpException.D(ex, true) + ").");
			}
		}
		/// <summary>
		/// Combines both setups: certificates goes to Y as in SignContent, and signerCertificates,
		/// the list validated here, goes to S as in EncryptContent. Both the second and fourth
		/// arguments of the final builder.U call are true.
		/// </summary>
		private void SignAndEncryptContent()
		{
			this.UpdateEncodingMode();
			bool flag = !this.IsUsingCryptoApi();
			if (!flag)
			{
				return;
			}
			this.ValidateRecipients(this.signerCertificates);
			this.BuildInternalHeaders();
			CmsEnvelopeBuilder builder=new CmsEnvelopeBuilder(base.x);
			builder.Z(!this.base64Output);
			builder.Y(this.certificates);
			builder.c(this.additionalCertificate);
			builder.Si(this.useSessionKey);
			builder.H(this.symmetricAlgorithm);
			builder.SS(this.generateTimestamp);
			builder.Sc(this.useSigningCertificateV2);
			builder.Sa(this.digestAlgorithm);
			builder.X(this.contentTypeOid);
			builder.l(this.messageFormat);
			if (this.signerIdentifierType == 0)
			{
				builder.Sk(false);
				builder.SY(false);
			}
			else if (this.signerIdentifierType == 1)
			{
				builder.Sk(true);
				builder.SY(false);
			}
			else if (this.signerIdentifierType == 2)
			{
				builder.Sk(true);
				builder.SY(true);
			}
			builder.S(this.signerCertificates);
			builder.U(this.detachedSignature);
			builder.R(this.GetOaepRsaHashAlgorithm());
			builder.G(this.GetOaepMgf1HashAlgorithm());
			builder.O(this.GetOaepParams());
			builder.Sw(this.wrapDigestInfo);
			builder.Sn(this.includeSigningCertificate);
			builder.D(this.autoTransferEncoding);
			builder.SJ(this.compressBeforeSign);
			builder.Sf(this);
			builder.m(this.recipientInfoType);
			CmsContent result=builder.U(this.inputStream, true, this.strictVerification, true, this.includeInternalHeaders?this.internalHeaders:"", this.base64Output,0);
			try
			{
				this.WriteOutput(result, this.outputStream, this.messageFormat, builder.X());
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(10220, "Unable to encrypt stream (" + PgpException.D(ex, true) + ").");
			}
		}
		/// <summary>
		/// The header text starts as InputMessageHeaders and is replaced by headers read from the
		/// stream when DetectMimeHeaders finds them. ValidateRecipients runs before the API check,
		/// so an empty certificates list throws 10199 even under the Crypto API.
		/// </summary>
		private void DecryptContent()
		{
			string text=this.inputMessageHeaders;
			bool flag = !this.DetectMimeHeaders();
			if (!flag)
			{
				text=CmsProcessor.ReadTextContent(this.inputStream);
			}
			this.ValidateRecipients(this.certificates);
			flag=!this.IsUsingCryptoApi();
			if (flag)
			{
				CmsEnvelopeProcessor processor=new CmsEnvelopeProcessor(this,base.x, this.outputStream);
				processor.eD(this.useRandomFilling);
				processor.J(true);
				processor.eA(this.requireOaep);
				processor.eJ(this.requirePss);
				// Only the first entry of certificates reaches the processor; ValidateRecipients
				// above ensures the list is not empty.
				processor.X((Certificate)this.certificates[0]);
				processor.eI(this.recipientCert);
				processor.eW(this.recipientCertFile);
				processor.A(this);
				processor.fw(text, this.inputStream);
				// The algorithm found in the message replaces symmetricAlgorithm.
				// GetSymmetricAlgorithm then reports it, and a later encryption uses it unless
				// something resets it.
				this.SetSymmetricAlgorithm(processor.H());
				// Error 10192 is raised when wR() is true after processing.
				flag=!processor.wR();
				if (!flag)
				{
					throw new PgpException(10192, "Unable to decrypt message.");
				}
			}
		}
		/// <summary>
		/// Starts from empty header text rather than InputMessageHeaders. The processor is kept in
		/// activeVerifier while it runs, so AddSignerCertificate calls made meanwhile reach it, and
		/// finally clears it on every exit.
		/// </summary>
		private void VerifyContent()
		{
			string text="";
			int num;
			bool flag = !this.DetectMimeHeaders();
			if (!flag)
			{
				text=CmsProcessor.ReadTextContent(this.inputStream);
			}
			flag=!this.IsUsingCryptoApi();
			if (flag)
			{
				try
				{
					this.activeVerifier=new CmsEnvelopeProcessor(this,base.x, this.outputStream);
					this.activeVerifier.eX(true);
					this.activeVerifier.eA(this.requireOaep);
					this.activeVerifier.eJ(this.requirePss);
					this.activeVerifier.eS(this.signatureResults);
					this.activeVerifier.eY(this.contentStream);
					this.activeVerifier.A(this);
					this.activeVerifier.q(this.strictVerification);
					this.activeVerifier.fw(text, this.inputStream);
					// Output headers, the timestamp and the result list are copied back after fw
					// returns; signatureResults is replaced by the processor's list, not merged.
					this.outputMessageHeaders=this.activeVerifier.D();
					this.signatureTimestamp=this.activeVerifier.wV();
					this.signatureResults=this.activeVerifier.wJ();
				}
				catch (System.Exception ex)
				{
					// Failures other than PgpException become 10196. A PgpException keeps code
					// 10201, and any other code becomes 10196, so a 10192 would be rethrown as
					// 10196. The message gets the same prefix in every case.
					flag=(ex is PgpException);
					if (!flag)
					{
						throw new PgpException(10196, "Unable to verify signature: " + PgpException.D(ex));
					}
					num=((PgpException)ex).D();
					flag=(num == 10201);
					if (!flag)
					{
						num=10196;
					}
					throw new PgpException(num, "Unable to verify signature: " + PgpException.D(ex));
				}
				finally
				{
					this.activeVerifier=null;
				}
			}
		}
		/// <summary>
		/// Like DecryptContent with verification turned on through eX. Here ValidateRecipients sits
		/// inside the branch for b() true, so under the Crypto API nothing is checked or done after
		/// header detection.
		/// </summary>
		private void DecryptAndVerifyContent()
		{
			string text="";
			bool flag = !this.DetectMimeHeaders();
			if (!flag)
			{
				text=CmsProcessor.ReadTextContent(this.inputStream);
			}
			flag=!this.IsUsingCryptoApi();
			if (flag)
			{
				this.ValidateRecipients(this.certificates);
				CmsEnvelopeProcessor processor=new CmsEnvelopeProcessor(this,base.x, this.outputStream);
				processor.eD(this.useRandomFilling);
				processor.J(true);
				processor.eX(true);
				processor.eA(this.requireOaep);
				processor.eJ(this.requirePss);
				processor.X((Certificate)this.certificates[0]);
				processor.eI(this.recipientCert);
				processor.eW(this.recipientCertFile);
				processor.eS(this.signatureResults);
				processor.A(this);
				processor.q(this.strictVerification);
				processor.fw(text, this.inputStream);
				this.SetSymmetricAlgorithm(processor.H());
				this.signatureResults=processor.wJ();
				flag=!processor.wR();
				if (!flag)
				{
					throw new PgpException(10192, "Unable to decrypt message.");
				}
			}
		}
		/// <summary>
		/// Runs under either API and passes useAlgorithmOids to the writer.
		/// </summary>
		private void ListContentAlgorithms()
		{
			string text="";
			bool flag = !this.DetectMimeHeaders();
			if (!flag)
			{
				text=CmsProcessor.ReadTextContent(this.inputStream);
			}
			AlgorithmOidWriter writer=new AlgorithmOidWriter(this);
			writer.D(this.useAlgorithmOids);
			writer.U(text, this.inputStream);
		}
		/// <summary>
		/// Has no API check, so it runs under either API. It starts from InputMessageHeaders like
		/// DecryptContent and replaces signatureResults with the processor's list.
		/// </summary>
		private void ReadSignatureDetails()
		{
			string text=this.inputMessageHeaders;
			bool flag = !this.DetectMimeHeaders();
			if (!flag)
			{
				text=CmsProcessor.ReadTextContent(this.inputStream);
			}
			CmsEnvelopeProcessor processor=new CmsEnvelopeProcessor(this,base.x, this.outputStream);
			processor.eX(true);
			processor.A(this);
			processor.q(this.strictVerification);
			processor.D(true);
			processor.fw(text, this.inputStream);
			this.signatureResults=processor.wJ();
		}
		/// <summary>
		/// True exactly when b() is false; every Crypto API branch in this class depends on this
		/// inversion.
		/// </summary>
		private bool IsUsingCryptoApi()
		{
			return !this.b();
		}
		/// <summary>
		/// Input comes from inputStreamSource if set, otherwise from inputFilePath when non-empty,
		/// otherwise from inputBytes. Output likewise comes from outputStreamSource, outputFilePath
		/// or an in-memory CmsAttributeSet. Both paths must be non-null because of the Length
		/// checks, and ResetState sets them to empty strings.
		/// </summary>
		protected internal void OpenStreams()
		{
			// Throws 10289 only when no output source is set, a path is given, overwrite is off
			// and c() holds for that path. The check runs before any stream is opened.
			bool flag = (this.outputStreamSource != null || this.outputFilePath.Length <= 0 || this.overwrite || !new FileHandle(this.outputFilePath).c());
			if (!flag)
			{
				throw new PgpException(10289, "OutputFile already exists and Overwrite is False.");
			}
			this.ownsInputStream = (this.ownsOutputStream = false);
			this.inputStream = this.inputStreamSource;
			if (this.inputStream == null)
			{
				if (this.inputFilePath.Length > 0)
				{
					try
					{
						this.inputStream = new ReadStreamWrapper(new FileReader(this.inputFilePath));
					}
					catch (FileNotFoundException ex)
					{
						// A FileNotFoundException for the input file is wrapped in a PgpException.
						throw new PgpException(ex);
					}
				}
				else
				{
					this.inputStream = new CmsContentInfo(this.inputBytes);
				}
				// When a session key is enabled and non-empty, the opened input moves to
				// contentStream and inputStream reads the session key bytes instead. This happens
				// only when no caller input source is set.
				if (this.useSessionKey && this.sessionKey.Length > 0)
				{
					this.contentStream = this.inputStream;
					this.inputStream = new CmsContentInfo(this.sessionKey);
				}
				this.ownsInputStream = true;
			}
			this.outputStream = this.outputStreamSource;
			if (this.outputStream == null)
			{
				if (this.outputFilePath.Length > 0)
				{
					try
					{
						this.outputStream = new WriteStreamWrapper(new CertificateFileWriter(this.outputFilePath));
					}
					catch (FileNotFoundException ex2)
					{
						throw new PgpException(ex2);
					}
				}
				else
				{
					this.outputStream = new CmsAttributeSet();
				}
				this.ownsOutputStream = true;
			}
			this.PrepareLogFile();
		}
		/// <summary>
		/// Order matters here. outputBytes is taken from the CmsAttributeSet with N() before the
		/// output stream is closed, and only when this class created that stream. Input and output
		/// are closed when owned or when the matching close setting is on, contentStream whenever
		/// it is set, and IOExceptions become error 0.
		/// </summary>
		protected internal void CloseStreams()
		{
			try
			{
				if (this.ownsInputStream || this.closeInputStream)
				{
					this.inputStream.djr();
					this.inputStream = null;
				}
				if (this.ownsOutputStream && this.outputStream is CmsAttributeSet)
				{
					this.outputBytes = ((CmsAttributeSet)this.outputStream).N();
				}
				if (this.contentStream != null)
				{
					this.contentStream.djr();
					this.contentStream = null;
				}
				if (this.ownsOutputStream || this.closeOutputStream)
				{
					this.outputStream.djr();
					this.outputStream = null;
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(0,"Error writing data (" + PgpException.D(ex, true) + ").");
			}
		}
		/// <summary>
		/// Counts entries whose LA() value has a length above zero and throws 10199 when the count
		/// is zero, so an empty list also throws. Each entry is cast to Certificate, so the list
		/// must hold only Certificate objects.
		/// </summary>
		protected internal void ValidateRecipients(ObjectList2 z)
		{
			int num=0;
			for (int i=0; i < z.Count; i++)
			{
				bool flag=((Certificate)z[i]).LA().Length <= 0;
				if (!flag)
				{
					num++;
				}
			}
			bool flag2=num == 0;
			if (flag2)
			{
				throw new PgpException(10199, "An encryption certificate was not specified.");
			}
		}
		/// <summary>
		/// Reads up to 4096 bytes through a DecodingStream and returns true when CryptoSettings.d
		/// occurs in them and CmsEnvelopeProcessor.fa accepts the bytes before it. The bytes read
		/// are passed to decoder.D, and inputStream becomes the decoder even when nothing was read,
		/// so later reads go through it.
		/// </summary>
		private bool DetectMimeHeaders()
		{
			bool result=false;
			try
			{
				DecodingStream decoder=new DecodingStream(this.inputStream);
				byte[] array=new byte[4096];
				int num=decoder.dPM(array);
				bool flag=num > 0;
				if (flag)
				{
					ByteBuffer2 buffer=new ByteBuffer2(array, 0, num);
					int num2=buffer.vH(CryptoSettings.d);
					flag=(num2 < 0 || !CmsEnvelopeProcessor.fa(buffer.R(0, num2), true));
					if (!flag)
					{
						result=true;
					}
					decoder.D(buffer.b());
				}
				this.inputStream=decoder;
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(0,"Error reading data:" + PgpException.D(ex));
			}
			return result;
		}
		/// <summary>
		/// Reads one byte at a time until a line feed is followed by another line feed, with at
		/// most one carriage return between them, or until djQ returns a negative value. For
		/// example, from "A: 1\r\n\r\nbody" it collects "A: 1\r\n\r\n" and leaves "body" unread.
		/// The collected bytes are parsed with HeaderParser.p and rebuilt as text with
		/// HeaderParser.k.
		/// </summary>
		public static string ReadTextContent(CmsContent z)
		{
			string result;
			try
			{
				ByteBuffer2 buffer=new ByteBuffer2();
				for (int num=z.djQ(); num > -1; num=z.djQ())
				{
					buffer.S((byte)num);
					if (num == 10)
					{
						num=z.djQ();
						buffer.S((byte)num);
						if (num == 13)
						{
							num=z.djQ();
							buffer.S((byte)num);
						}
						if (num == 10)
						{
							break;
						}
					}
				}
				ObjectList2 headers=new ObjectList2();
				HeaderParser.p(headers, buffer.J());
				result= HeaderParser.k(headers);
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(0,"Error reading data:" + PgpException.D(ex));
			}
			return result;
		}
		/// <summary>
		/// Produces inner headers only for format 0 with includeInternalHeaders on; formats 1 and 2
		/// skip them. autoTransferEncoding is cleared on every call and set again only on the sign
		/// paths.
		/// </summary>
		private void BuildInternalHeaders()
		{
			this.autoTransferEncoding = false;
			bool flag = this.messageFormat != 0 || this.includeInternalHeaders;
			if (flag)
			{
				flag=(this.messageFormat == 1 || this.messageFormat == 2);
				if (!flag)
				{
					ObjectList2 headers=new ObjectList2();
					switch (this.currentOperation)
					{
					case 1:
					{
						// Encryption adds the text/plain and 8bit defaults only when
						// InputMessageHeaders is empty; otherwise nothing is added.
						flag=(this.inputMessageHeaders.Length == 0);
						if (flag)
						{
							headers.Add(new HeaderEntry("Content-Type", "text/plain; charset=\"iso-8859-1\""));
							headers.Add(new HeaderEntry("Content-Transfer-Encoding", "8bit"));
						}
						break;
					}
					case 2:
					case 3:
					{
						// MultipartPart.MN runs on the input path only with a session key enabled,
						// no caller input stream, and a path for which StringHelper2.Ha is false.
						// Its first entry serves as Content-Type and its second as
						// Content-Transfer-Encoding.
						flag=(this.useSessionKey && this.inputStreamSource == null && !StringHelper2.Ha(this.inputFilePath));
						string[] array = null;
						if (flag)
						{
							array=MultipartPart.MN(this.inputFilePath);
						}
						// autoTransferEncoding is set when a session key is enabled and at least
						// one holds: the lookup returned values, StringHelper2.Ha is false for
						// InputContentTransferEncoding, or InputMessageHeaders mention
						// Content-Transfer-Encoding.
						flag=(this.useSessionKey && !(array == null && StringHelper2.Ha(this.inputContentTransferEncoding) && !this.inputMessageHeaders.Contains("Content-Transfer-Encoding")));
						if (flag)
						{
							this.autoTransferEncoding=true;
						}
						// With no input headers, both headers are added, defaulting to text/plain
						// and 7bit. With input headers, only missing ones are added: 8bit is the
						// encoding default, and Content-Type is added only when the lookup
						// supplied one.
						flag=StringHelper2.Ha(this.inputMessageHeaders);
						if (flag)
						{
							headers.Add(new HeaderEntry("Content-Type", (array == null)?"text/plain; charset=\"iso-8859-1\"":array[0]));
							headers.Add(new HeaderEntry("Content-Transfer-Encoding", (array == null)?"7bit":array[1]));
						}
						else
						{
							flag=!this.inputMessageHeaders.Contains("Content-Transfer-Encoding");
							if (flag)
							{
								headers.Add(new HeaderEntry("Content-Transfer-Encoding", (array == null)?"8bit":array[1]));
							}
							flag=(array != null && !this.inputMessageHeaders.Contains("Content-Type"));
							if (flag)
							{
								headers.Add(new HeaderEntry("Content-Type", array[0]));
							}
						}
						break;
					}
					}
					// internalHeaders is overwritten only when something was added; otherwise the
					// previous value stays until ResetState clears it.
					flag=headers.Count > 0;
					if (flag)
					{
						this.internalHeaders=HeaderParser.k(headers);
					}
				}
			}
		}
	}
}
