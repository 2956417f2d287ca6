/*
 * Receives a GISB-style EDI post: it splits the raw request into MIME headers and body, reads the
 * multipart form fields (from, to, version, input-format, input-data and the receipt options),
 * unwraps OpenPGP signed or encrypted data through a CryptoEngine, and hands the result to the
 * EdiPayload and to any target the payload names. Execute runs ProcessRequest and then
 * FinalizeResponse. FinalizeResponse sits in a finally block, so a plain or acknowledgement
 * receipt carrying RequestStatus is built even when processing failed. Each failing check sets an
 * EEDM status text in RequestStatus before throwing a PgpException. The decrypted and
 * signatureVerified flags are set only through the WriteSummaryTriple and WriteSummaryQuad
 * callbacks and are then compared with the RequireEncryption and RequireSignature settings.
 */
using System;
using System.Globalization;
namespace QueryRewriting
{
	/// <summary>
	/// Implements ISummaryWriter by forwarding each call to the owner's summary writer when there
	/// is one; two of those callbacks also record state that the OpenPGP step later checks.
	/// </summary>
	internal sealed class GisbReceiver : ClientBase, IKeyedReader, ISummaryWriter
	{
		/// <summary>
		/// Option names are assigned in the static constructor; "all" anywhere in the option string
		/// enables every category.
		/// </summary>
		private static string LogAllOption;
		public string SenderId = "";
		public string RecipientId = "";
		public string Version = "";
		public string ServerId = "";
		public string Output = "";
		public string ReceiptDispositionTo = "";
		public string ReceiptSecurity = "";
		public string ReceiptReportType = "";
		public string RequestStatus = "";
		/// <summary>
		/// Accumulates progress text: ParseMessageHeaders appends a line each time it runs, and
		/// Reset clears it.
		/// </summary>
		private string parseTrace = "";
		public string TransactionId = "";
		/// <summary>
		/// Holds the name and text of every form part except input-data; ParseRequest fills it and
		/// ClearResponse empties it.
		/// </summary>
		private ObjectList2 headerFields = new ObjectList2();
		/// <summary>
		/// Holds the raw input-data part; after ProcessOpenPgp it holds the unwrapped content read
		/// back from the crypto engine.
		/// </summary>
		private byte[] inputData = CryptoSettings.a;
		public byte[] ResponseBytes = CryptoSettings.a;
		public string ResponseHeaders = "";
		/// <summary>
		/// True while MimeHeaders and MimeBody still need splitting and the content-type check; the
		/// MIME setters and Reset set it, and ParseMessageHeaders clears it.
		/// </summary>
		private bool headersPending = true;
		/// <summary>
		/// Gates the call to ParseRequest in ProcessRequest; Reset sets it back to true.
		/// </summary>
		private bool parsePending = true;
		public string Notes = "";
		protected internal MessageLogger Logger = null;
		private byte[] spareData = CryptoSettings.a;
		private string inputPartName = "";
		private string inputHeaders = "";
		/// <summary>
		/// Raw receipt-security-selection field, which CheckReceiptSecurity turns into
		/// ReceiptSecurity.
		/// </summary>
		private string receiptSecuritySelection = "";
		private EdiPayload payload = new EdiPayload();
		private string contentType = "";
		protected internal string MimeHeaders = "";
		protected internal byte[] MimeBody = CryptoSettings.a;
		private IByteWriter byteWriter = null;
		private ISummaryWriter summaryWriter = null;
		private CryptoEngine crypto = null;
		/// <summary>
		/// Format passed to MessageLogger.q for the time-c receipt field; it can be changed through
		/// the TimeCFormat option.
		/// </summary>
		private string timeFormat = "yyyyMMddHHmmss";
		private string timeQualifier = "";
		/// <summary>
		/// Set through the ContentTypeInPayload option; when true, FinalizeResponse moves the
		/// response content type into the body.
		/// </summary>
		private bool contentTypeInPayload = false;
		private bool requireEncryption = false;
		private bool requireSignature = false;
		/// <summary>
		/// Set only by WriteSummaryTriple and WriteSummaryQuad respectively, and cleared by
		/// ClearResponse and Reset; ProcessOpenPgp compares them with the require flags.
		/// </summary>
		private bool decrypted = false;
		private bool signatureVerified = false;
		private static string LogStatusOption;
		private static string LogErrorsOption;
		private static string LogRequestOption;
		private static string LogPayloadOption;
		private static string LogReceiptOption;
		/// <summary>
		/// Comma-separated categories matched by substring in HasLogOption; status and errors are
		/// on by default.
		/// </summary>
		private string logOptions = "status,errors";
		/// <summary>
		/// The owner is optional in each role: if it implements IByteWriter or ISummaryWriter it
		/// receives the forwarded calls, otherwise those calls do nothing. The logger and the
		/// crypto engine are both given this instance.
		/// </summary>
		public GisbReceiver(object owner, object context) : base(context)
		{
			bool skip = !(owner is IByteWriter);
			if (!skip)
			{
				byteWriter = (IByteWriter)owner;
			}
			skip = !(owner is ISummaryWriter);
			if (!skip)
			{
				summaryWriter = (ISummaryWriter)owner;
			}
			Logger = new MessageLogger(this);
			crypto = new CryptoEngine(this, context);
		}
		public string GetLogOptions()
		{
			string result = logOptions;
			return result;
		}
		public void SetLogOptions(string value)
		{
			logOptions = value;
		}
		protected internal bool HasLogOption(string option)
		{
			// Uses a plain substring test, so "all" anywhere enables every category. With
			// "status,errors", both "status" and "errors" match and "request" does not. The test
			// is case-sensitive; the LogOptions setting lowercases its value first.
			bool result = logOptions.IndexOf(LogAllOption, StringComparison.Ordinal) != -1 || !(logOptions.IndexOf(option, StringComparison.Ordinal) == -1);
			return result;
		}
		public string GetSenderId()
		{
			string result = SenderId;
			return result;
		}
		public string GetRecipientId()
		{
			string result = RecipientId;
			return result;
		}
		public string GetVersion()
		{
			string result = Version;
			return result;
		}
		public string GetOutput()
		{
			string result = Output;
			return result;
		}
		public EdiPayload GetPayload()
		{
			EdiPayload result = payload;
			return result;
		}
		public string GetLogDirectory()
		{
			string result = Logger.I();
			return result;
		}
		public string GetLogSuffix()
		{
			string result = Logger.O();
			return result;
		}
		public void SetLogTag(string value)
		{
			Logger.V(value);
		}
		public byte[] GetResponseBytes()
		{
			byte[] result = ResponseBytes;
			return result;
		}
		public string GetResponseHeaders()
		{
			string result = ResponseHeaders;
			return result;
		}
		public string GetReceiptSecurity()
		{
			string result = ReceiptSecurity;
			return result;
		}
		public void SetReceiptSecurity(string value)
		{
			ReceiptSecurity = value;
		}
		public string GetServerId()
		{
			string result = ServerId;
			return result;
		}
		public void SetServerId(string value)
		{
			ServerId = value;
		}
		public bool IsEncryptionRequired()
		{
			bool result = requireEncryption;
			return result;
		}
		public void SetEncryptionRequired(bool value)
		{
			requireEncryption = value;
		}
		public bool IsSignatureRequired()
		{
			bool result = requireSignature;
			return result;
		}
		public void SetSignatureRequired(bool value)
		{
			requireSignature = value;
		}
		/// <summary>
		/// A null body is reported as the empty array, so callers never receive null.
		/// </summary>
		public byte[] GetMimeBody()
		{
			byte[] result = ((MimeBody == null) ? CryptoSettings.a : MimeBody);
			return result;
		}
		public byte[] GetCryptoData()
		{
			byte[] result = crypto.p();
			return result;
		}
		public void SetCryptoInput(byte[] value)
		{
			crypto.Y(value);
		}
		public byte[] GetCryptoResult()
		{
			byte[] result = crypto.W();
			return result;
		}
		public void SetCryptoOutput(byte[] value)
		{
			crypto.S(value);
		}
		/// <summary>
		/// Replacing the body or the headers marks them for re-splitting on the next parse.
		/// </summary>
		public void SetMimeBody(byte[] value)
		{
			headersPending = true;
			MimeBody = value;
		}
		public string GetMimeHeaders()
		{
			string result = MimeHeaders;
			return result;
		}
		public void SetMimeHeaders(string value)
		{
			headersPending = true;
			MimeHeaders = value;
		}
		public string GetReceiptReportType()
		{
			string result = ReceiptReportType;
			return result;
		}
		public string GetRequestStatus()
		{
			string result = RequestStatus;
			return result;
		}
		public void SetRequestStatus(string value)
		{
			RequestStatus = value;
		}
		public string GetTransactionId()
		{
			string result = TransactionId;
			return result;
		}
		public void SetTransactionId(string value)
		{
			TransactionId = value;
		}
		public ObjectList2 GetHeaders()
		{
			ObjectList2 result = headerFields;
			return result;
		}
		public string GetLogFilePath()
		{
			string result = Logger.N();
			return result;
		}
		public void SetLogFilePath(string value)
		{
			Logger.R(value);
		}
		public override int GetLogLevel()
		{
			int result = crypto.R();
			return result;
		}
		public override void SetLogLevel(int value)
		{
			crypto.X(value);
		}
		public void SetCryptoParam(string name, string value)
		{
			crypto.R(name, value);
		}
		/// <summary>
		/// Answers only the TransactionId key, writing its current value to the writer; any other
		/// key returns false.
		/// </summary>
		public bool TryReadKeyed(HeaderWriter writer, string key)
		{
			bool result;
			bool notTransactionId = !StringHelper2.GM(key, "TransactionId");
			if (!notTransactionId)
			{
				writer.dCL(TransactionId);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Under status, the headers and body are written to .log between BEGIN and END REQUEST
		/// markers; under request, they go to .req without markers.
		/// </summary>
		private void LogRequest()
		{
			bool skip = !HasLogOption(LogStatusOption);
			if (!skip)
			{
				Logger.c(".log", "\r\n---BEGIN REQUEST---\r\n");
				Logger.c(".log", MimeHeaders + "\r\n");
				Logger.R(".log", MimeBody);
				Logger.c(".log", "\r\n---END REQUEST---\r\n");
			}
			skip = !HasLogOption(LogRequestOption);
			if (!skip)
			{
				Logger.c(".req", MimeHeaders + "\r\n");
				Logger.R(".req", MimeBody);
			}
		}
		/// <summary>
		/// Payloads over 1,000,000 bytes are written only under the status option: the first 10,000
		/// bytes go to .log with a truncation note, and the full data goes to .dat. Smaller
		/// payloads go to .log under status and to .dat under payload.
		/// </summary>
		private void LogPayload()
		{
			bool skip = !HasLogOption(LogStatusOption);
			if (!skip)
			{
				Logger.c(".log", "\r\n---BEGIN EDI DATA---\r\n");
			}
			byte[] data = payload.J();
			skip = data.Length <= 1000000;
			if (!skip)
			{
				byte[] array = new byte[10000];
				ArrayUtil.U(data, 0, array, 0, array.Length);
				skip = !HasLogOption(LogStatusOption);
				if (!skip)
				{
					Logger.R(".log", array);
					Logger.c(".log", "\r\n\r\nEDI data truncated at " + array.Length + " bytes. Full length was " + data.Length + " bytes. Please see the .dat file for the full data.");
					Logger.R(".dat", data);
					Logger.c(".log", "\r\n---END EDI DATA---\r\n");
				}
			}
			else
			{
				skip = !HasLogOption(LogStatusOption);
				if (!skip)
				{
					Logger.R(".log", data);
				}
				skip = !HasLogOption(LogPayloadOption);
				if (!skip)
				{
					Logger.R(".dat", data);
				}
			}
		}
		/// <summary>
		/// Writes the same message to .err under errors and to .log under status.
		/// </summary>
		private void LogError(string message)
		{
			bool skip = !HasLogOption(LogErrorsOption);
			if (!skip)
			{
				Logger.c(".err", "\r\nERROR: " + message + "\r\n");
			}
			skip = !HasLogOption(LogStatusOption);
			if (!skip)
			{
				Logger.c(".log", "\r\nERROR: " + message + "\r\n");
			}
		}
		/// <summary>
		/// EnsureRequest calls this hook when no body is set; it does nothing here, so
		/// EnsureRequest then throws 704.
		/// </summary>
		public void OnNoRequest()
		{
		}
		/// <summary>
		/// Parses MimeHeaders afresh on each call and looks the name up in the parsed list.
		/// </summary>
		private string GetHeaderValue(string name, bool strict)
		{
			ObjectList2 headers = new ObjectList2();
			HeaderParser.p(headers, MimeHeaders);
			string result = CmsSigner.E(headers, name);
			return result;
		}
		/// <summary>
		/// A Content-Type equal to multipart/form-data, ignoring case, is rejected with error 703.
		/// </summary>
		private void CheckContentType(bool strict)
		{
			contentType = GetHeaderValue("Content-Type", strict);
			bool flag = contentType.ToLower(CultureInfo.InvariantCulture).Equals("multipart/form-data");
			if (flag)
			{
				throw new PgpException(703, "Post does not appear to be a valid GISB post.");
			}
		}
		public void ThrowNoHttpEnvironment()
		{
			throw new PgpException(721, "There is no HTTP environment in which to send a response.");
		}
		/// <summary>
		/// Splits only when no headers were supplied separately; the body is then taken to hold
		/// headers and content together, and MimeParser separates them. A null body gives 704, and
		/// any parse exception becomes 702.
		/// </summary>
		private void SplitHeaders()
		{
			bool hasHeaders = !MimeHeaders.Equals("");
			if (!hasHeaders)
			{
				bool flag = MimeBody == null;
				if (flag)
				{
					throw new PgpException(704, "No message to process.");
				}
				try
				{
					MimeParser parser = new MimeParser(MimeBody);
					MimeHeaders = parser.F;
					MimeBody = parser.f;
				}
				catch (Exception)
				{
					throw new PgpException(702, "Request does not contain headers, or the headers could not be parsed.");
				}
			}
		}
		/// <summary>
		/// Splitting and the content-type check run once per body or header change because
		/// headersPending is cleared afterwards. EnsureRequest runs first, so an empty body fails
		/// before any parsing.
		/// </summary>
		public void ParseMessageHeaders()
		{
			EnsureRequest();
			bool skip = !headersPending;
			if (!skip)
			{
				SplitHeaders();
				CheckContentType(false);
				headersPending = false;
			}
			parseTrace += "[GISBReceiver] Finished parsing headers.\r\n";
		}
		/// <summary>
		/// Checks twice so that OnNoRequest gets a chance to supply a body; a body that is still
		/// null or zero-length throws 704.
		/// </summary>
		private void EnsureRequest()
		{
			bool hasRequest = MimeBody != null && MimeBody.Length != 0;
			if (!hasRequest)
			{
				OnNoRequest();
			}
			hasRequest = (MimeBody != null && MimeBody.Length != 0);
			if (!hasRequest)
			{
				throw new PgpException(704, "No request specified.");
			}
		}
		/// <summary>
		/// Finds name="value" in a header string and returns the text between the quotes, or ""
		/// when the attribute or its closing quote is missing. For name "name" and text form-data;
		/// name="from", start is the index just past the opening quote and the result is from.
		/// </summary>
		private string GetQuotedAttribute(string name, string text)
		{
			int position = text.IndexOf(name + "=\"", StringComparison.Ordinal);
			bool notFound = !(position != -1);
			string result;
			if (notFound)
			{
				result = "";
			}
			else
			{
				int start = position + name.Length + 2;
				bool done = false;
				int end = 0;
				int searchFrom = start;
				while (!done)
				{
					end = text.IndexOf("\"", searchFrom, StringComparison.Ordinal);
					bool missing = !(end != -1);
					if (missing)
					{
						result = "";
						return result;
					}
					// escape stays at -1, so the first quote found after start ends the loop.
					int escape = -1;
					bool closing = escape == -1 || !(escape < end);
					if (closing)
					{
						done = true;
					}
					else
					{
						searchFrom = end + 1;
					}
				}
				result = StringHelper2.Cg(text, start, end);
			}
			return result;
		}
		/// <summary>
		/// Returns every field to its constructor default, including the log options and time
		/// format, and replaces the crypto engine with a new one bound to this instance. The
		/// owner-supplied writers are kept.
		/// </summary>
		public void Reset()
		{
			SenderId = "";
			RecipientId = "";
			Version = "";
			ServerId = "";
			Output = "";
			ReceiptDispositionTo = "";
			ReceiptSecurity = "";
			ReceiptReportType = "";
			RequestStatus = "";
			parseTrace = "";
			TransactionId = "";
			headerFields = new ObjectList2();
			inputData = CryptoSettings.a;
			ResponseBytes = CryptoSettings.a;
			ResponseHeaders = "";
			headersPending = true;
			parsePending = true;
			Notes = "";
			Logger.t();
			Logger.V("");
			Logger.E("");
			spareData = CryptoSettings.a;
			inputPartName = "";
			inputHeaders = "";
			receiptSecuritySelection = "";
			payload = new EdiPayload();
			contentType = "";
			MimeHeaders = "";
			MimeBody = CryptoSettings.a;
			crypto = null;
			timeFormat = "yyyyMMddHHmmss";
			timeQualifier = "";
			signatureVerified = false;
			decrypted = false;
			logOptions = "status,errors";
			crypto = new CryptoEngine(this, x);
		}
		/// <summary>
		/// ParseRequest calls this before reading the form parts. It clears sender, recipient, data
		/// and receipt security, and sets Version to 1.4 so that a request with no version field
		/// counts as 1.4. It also draws a fresh transaction id for the receipt.
		/// </summary>
		private void ClearResponse()
		{
			ResponseBytes = null;
			ResponseHeaders = "";
			Output = "";
			SenderId = "";
			RecipientId = "";
			Output = "";
			inputData = null;
			ReceiptSecurity = "";
			headerFields.Clear();
			Version = "1.4";
			TransactionId = GenerateTransactionId();
			signatureVerified = false;
			decrypted = false;
		}
		/// <summary>
		/// Does nothing while no selection has been read. Otherwise the selection must contain
		/// pgp-signature, ignoring case, and ReceiptSecurity becomes pgp-signature; any other
		/// selection sets status EEDM113 and throws 663.
		/// </summary>
		private void CheckReceiptSecurity()
		{
			bool empty = !receiptSecuritySelection.Equals("");
			if (empty)
			{
				string selection = receiptSecuritySelection.ToLower(CultureInfo.InvariantCulture);
				bool known = !(selection.IndexOf("pgp-signature", StringComparison.Ordinal) == -1);
				if (!known)
				{
					RequestStatus = "EEDM113: Invalid \"receipt-security-selection\"";
					string message = "Did not understand receipt-security-selection in request: " + receiptSecuritySelection;
					throw new PgpException(663, message);
				}
				ReceiptSecurity = "pgp-signature";
			}
		}
		/// <summary>
		/// Checks run in the order from, to, input-format, input-data. The first missing field sets
		/// its EEDM10x status and throws 651, so later missing fields are not reported.
		/// </summary>
		private void ValidateRequiredFields()
		{
			bool present = !SenderId.Equals("");
			if (!present)
			{
				RequestStatus = "EEDM100: Missing \"from\" Common Code Identifier code";
				throw new PgpException(651, "From field not specified in message.");
			}
			present = !RecipientId.Equals("");
			if (!present)
			{
				RequestStatus = "EEDM101: Missing \"to\" Common Code Identifier";
				throw new PgpException(651, "To field not specified in message.");
			}
			present = !payload.F().Equals("");
			if (!present)
			{
				RequestStatus = "EEDM102: Missing input format";
				throw new PgpException(651, "Input format field not specified in message.");
			}
			present = inputData != null && inputData.Length != 0;
			if (!present)
			{
				RequestStatus = "EEDM103: Missing data file";
				throw new PgpException(651, "Input data field not specified in message.");
			}
		}
		/// <summary>
		/// Reads each multipart part by the lowercased name attribute of its headers. Names are
		/// compared in separate ifs, so a repeated part overwrites the earlier value. Every part
		/// except input-data is also kept in headerFields.
		/// </summary>
		public void ParseRequest()
		{
			ParseMessageHeaders();
			ClearResponse();
			MultipartBody body = new MultipartBody(null, new object());
			body.Ge(MimeHeaders);
			body.GH(MimeBody);
			body.Y();
			int index = 0;
			while (index < body.BE().Count)
			{
				string partHeaders = body.GD(index).U();
				string name = GetQuotedAttribute("name", partHeaders);
				name = name.ToLower(CultureInfo.InvariantCulture);
				byte[] data = body.GD(index).Z();
				bool flag = name.Equals("input-data");
				if (!flag)
				{
					headerFields.Add(new HeaderEntry3(name, StringHelper2.Uz(data)));
				}
				flag = !name.Equals("from");
				if (!flag)
				{
					SenderId = StringHelper2.Uz(data);
				}
				flag = !name.Equals("to");
				if (!flag)
				{
					RecipientId = StringHelper2.Uz(data);
				}
				flag = !name.Equals("input-format");
				if (!flag)
				{
					payload.c(StringHelper2.Uz(data));
				}
				flag = !name.Equals("input-data");
				if (!flag)
				{
					inputData = data;
					inputPartName = body.GD(index).N();
					inputHeaders = body.GD(index).W();
					// For input-data, also records the part's name and headers and the value
					// passed to payload.l, which the OpenPGP step and the payload write use.
					payload.l(body.GD(index).ddd());
				}
				flag = !name.Equals("version");
				if (!flag)
				{
					Version = StringHelper2.Uz(data);
				}
				// A receipt-disposition-to or receipt-report-type part raises an empty or 1.4
				// version to 1.6, but a version part that comes later still overwrites it. For
				// example, version=1.4 followed by receipt-report-type gives 1.6, while
				// receipt-report-type followed by version=1.4 leaves 1.4.
				flag = !name.Equals("receipt-disposition-to");
				if (!flag)
				{
					if (Version.Length == 0 || Version.Equals("1.4"))
					{
						Version = "1.6";
					}
					ReceiptDispositionTo = StringHelper2.Uz(data);
				}
				flag = !name.Equals("receipt-report-type");
				if (!flag)
				{
					if (Version.Length == 0 || Version.Equals("1.4"))
					{
						Version = "1.6";
					}
					ReceiptReportType = StringHelper2.Uz(data);
				}
				flag = !name.Equals("receipt-security-selection");
				if (!flag)
				{
					receiptSecuritySelection = StringHelper2.Uz(data);
				}
				// Runs after every part, so an unsupported selection stops parsing right after its
				// own part is read.
				CheckReceiptSecurity();
				// Any receipt-delivery-option part aborts with 771, whatever its value.
				flag = !name.Equals("receipt-delivery-option");
				if (!flag)
				{
					string message = "An asynchronous receipt was requested. This software only supports the sending of synchronous receipts";
					throw new PgpException(771, message);
				}
				index++;
			}
			ValidateRequiredFields();
		}
		/// <summary>
		/// Loads the input-data headers and bytes into the crypto engine and loops on the content
		/// type the engine reports. Signed content is verified and encrypted content is decrypted,
		/// and the type is read again after each step. The loop stops at the first failure, which
		/// it records, or at a type that is neither signed nor encrypted.
		/// </summary>
		private void ProcessOpenPgp()
		{
			PgpException error = null;
			crypto.Bp();
			crypto.G(inputHeaders);
			crypto.A(inputData);
			bool processed = false;
			while (true)
			{
				string type = crypto.U().ToLower(CultureInfo.InvariantCulture);
				bool isSigned = type.IndexOf("multipart/signed", StringComparison.Ordinal) != -1;
				if (isSigned)
				{
					processed = true;
					bool verified = true;
					try
					{
						verified = crypto.BF();
					}
					catch (PgpException)
					{
						verified = false;
					}
					bool failed = !verified;
					if (failed)
					{
						RequestStatus = "EEDM604: The signature could not be verified.";
						error = new PgpException(732, "The signature could not be validated.");
						break;
					}
				}
				else
				{
					bool isEncrypted = type.IndexOf("multipart/encrypted", StringComparison.Ordinal) != -1;
					if (isEncrypted)
					{
						processed = true;
						try
						{
							crypto.BW();
						}
						catch (PgpException ex)
						{
							RequestStatus = "EEDM699: Decryption Error";
							error = ex;
							break;
						}
					}
					else
					{
						// Runs only when no signed or encrypted layer has been seen. ASCII-armored
						// text is decrypted directly. Text holding a blank line and a signed or
						// encrypted type is split into headers and body at the first blank line
						// and fed back through the loop.
						bool notProcessed = !processed;
						if (notProcessed)
						{
							try
							{
								string text = StringHelper2.aU(crypto.F());
								bool armored = text.StartsWith("-----BEGIN PGP MESSAGE-----\r\n", StringComparison.Ordinal) && text.EndsWith("\r\n-----END PGP MESSAGE-----\r\n", StringComparison.Ordinal);
								if (armored)
								{
									crypto.BW();
								}
								else
								{
									bool embedded = text.Contains("\r\n\r\n") && (text.ToLower(CultureInfo.InvariantCulture).Contains("multipart/signed") || text.ToLower(CultureInfo.InvariantCulture).Contains("multipart/encrypted"));
									if (embedded)
									{
										int split = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
										crypto.G(StringHelper2.Cg(text, 0, split));
										// Adding 4 to split skips the four characters of the CRLF
										// CRLF separator.
										crypto.A(StringHelper2.al(StringHelper2.Gb(text, split + 4)));
										continue;
									}
								}
							}
							catch (PgpException ex)
							{
								RequestStatus = "EEDM699: Decryption Error";
								error = ex;
							}
						}
						break;
					}
				}
			}
			// Policy checks run only when unwrapping succeeded. The signature check comes second,
			// so if both checks fail, its status and error are the ones kept.
			bool noError = error == null;
			if (noError)
			{
				bool missing = IsEncryptionRequired() && !decrypted;
				if (missing)
				{
					RequestStatus = "EEDM602: File Not Encrypted.";
					error = new PgpException(666, "The transmission was not encrypted.");
				}
				missing = (IsSignatureRequired() && !signatureVerified);
				if (missing)
				{
					RequestStatus = "EEDM604: The transmission was not signed.";
					error = new PgpException(667, "The transmission was not signed.");
				}
			}
			// The unwrapped bytes are stored even when an error is pending, so the payload or
			// Output hold what was recovered before the error is thrown.
			inputData = crypto.F();
			// An input-format of error puts the data's text into Output instead of the payload.
			// When the data was neither decrypted nor verified, the part headers are prefixed with
			// exactly one blank line between: headers ending in CRLF get one more CRLF, and others
			// get two.
			bool isError = payload.F().ToLower(CultureInfo.InvariantCulture).Equals("error");
			if (isError)
			{
				Output = StringHelper2.Uz(inputData);
				isError = (!decrypted && !signatureVerified);
				if (isError)
				{
					Output = inputHeaders + ((inputHeaders.EndsWith("\r\n", StringComparison.Ordinal) ? "\r\n" : "\r\n\r\n") + Output);
				}
			}
			else
			{
				payload.S(inputData);
			}
			noError = error == null;
			if (noError)
			{
				RequestStatus = "ok";
				return;
			}
			throw error;
		}
		/// <summary>
		/// Runs the whole receive path: request check, header split, form parse, request logging,
		/// OpenPGP unwrapping, payload logging and the payload write. PgpExceptions are logged to
		/// the error targets and rethrown; other exception types pass through unlogged.
		/// </summary>
		public void ProcessRequest()
		{
			bool flag = !Logger.c();
			if (flag)
			{
				Logger.l();
			}
			else
			{
				Logger.t();
			}
			PgpException error = null;
			try
			{
				EnsureRequest();
				bool skip = !headersPending;
				if (!skip)
				{
					ParseMessageHeaders();
				}
				skip = !parsePending;
				if (!skip)
				{
					ParseRequest();
				}
				LogRequest();
				skip = !HasLogOption(LogStatusOption);
				if (!skip)
				{
					Logger.c(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
				}
				ProcessOpenPgp();
				skip = !HasLogOption(LogStatusOption);
				if (!skip)
				{
					Logger.c(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
				}
				LogPayload();
				// Writes when the payload has a target object or a non-empty file path; with only
				// a path, a CertificateFileWriter is created for that path.
				flag = (payload.l() != null || payload.b().Length > 0);
				if (flag)
				{
					CmsContent writer = payload.l();
					try
					{
						bool create = writer == null;
						if (create)
						{
							writer = new CertificateFileWriter(payload.b());
						}
						writer.dPz(payload.J());
					}
					catch (System.IO.IOException ex)
					{
						throw new PgpException(751, PgpException.D(ex));
					}
					finally
					{
						// The writer is closed and the payload data released whether or not the
						// write succeeded; a failure while closing is ignored.
						bool opened = writer != null;
						if (opened)
						{
							try
							{
								writer.djr();
							}
							catch (System.IO.IOException)
							{
							}
						}
						payload.S(null);
					}
				}
			}
			catch (PgpException ex)
			{
				LogError(PgpException.D(ex));
				error = ex;
			}
			bool failed = error != null;
			if (failed)
			{
				throw error;
			}
		}
		/// <summary>
		/// Builds a 15-digit decimal string. The first digit is 1 to 8 because the upper bound of
		/// Next is exclusive, and each of the other 14 digits is 0 to 8, so the id never starts
		/// with 0.
		/// </summary>
		private string GenerateTransactionId()
		{
			string text = "";
			Random random = new Random();
			text += (random.Next(0, 8) + 1);
			for (int index = 1; index < 15; index++)
			{
				text += random.Next(0, 9);
			}
			return text;
		}
		private void SetDefaultServerId()
		{
			ServerId = "Default Server";
		}
		/// <summary>
		/// Each field is written as name=value* followed by CRLF. server-id falls back to Default
		/// Server when unset, and time-c-qualifier appears only when configured. A successful
		/// request yields lines such as request-status=ok* and trans-id= followed by the 15-digit
		/// id.
		/// </summary>
		private string BuildReceiptFields()
		{
			bool flag = !ServerId.Equals("");
			if (!flag)
			{
				SetDefaultServerId();
			}
			string text = "";
			text = text + "time-c=" + MessageLogger.q(timeFormat) + "*\r\n";
			flag = (timeQualifier != null && timeQualifier.Length > 0);
			if (flag)
			{
				text = text + "time-c-qualifier=" + timeQualifier + "*\r\n";
			}
			text = text + "request-status=" + RequestStatus + "*\r\n";
			text = text + "server-id=" + GetServerId() + "*\r\n";
			return text + "trans-id=" + GetTransactionId() + "*\r\n";
		}
		/// <summary>
		/// Wraps the field lines in bare html tags and leaves ResponseHeaders unchanged.
		/// </summary>
		public void BuildPlainReceipt()
		{
			string text = "<html>\r\n";
			text += BuildReceiptFields();
			text += "</html>\r\n";
			ResponseBytes = StringHelper2.aG(text);
		}
		/// <summary>
		/// Builds a multipart/report body of report-type gisb-acknowledgement-receipt with an HTML
		/// part and a plain-text part holding the same fields. When ReceiptSecurity is
		/// pgp-signature, the assembled body and headers go through the crypto engine and its
		/// output becomes the response; otherwise the body and headers are used as they are.
		/// </summary>
		public void BuildAcknowledgementReceipt()
		{
			MultipartBody body = new MultipartBody(null, this);
			MultipartPart htmlPart = new MultipartPart();
			htmlPart.J("text/html");
			string text = "<HTML><HEAD><TITLE>Acknowledgement Receipt ";
			// The title reflects the status prefix: E is Error, W is Warning, anything else is
			// Success. An empty status, left when processing failed before one was set, is read
			// as E.
			char c = RequestStatus.Length > 0 ? RequestStatus[0] : 'E';
			char c2 = c;
			if (c2 != 'E')
			{
				if (c2 != 'W')
				{
					text += "Success";
				}
				else
				{
					text += "Warning";
				}
			}
			else
			{
				text += "Error";
			}
			text += "</TITLE></HEAD> <BODY><P>\r\n\r\n";
			text += BuildReceiptFields();
			text += "\r\n</P> </BODY></HTML>\r\n";
			htmlPart.MD(StringHelper2.aG(text));
			// Any parts already in the body are dropped, so the HTML part comes first.
			body.BE().Clear();
			body.BE().Add(htmlPart);
			MultipartPart textPart = new MultipartPart();
			textPart.J("text/plain");
			textPart.MD(StringHelper2.aG(BuildReceiptFields()));
			body.BE().Add(textPart);
			body.l("multipart/report");
			body.S("report-type=gisb-acknowledgement-receipt");
			body.Z();
			bool flag = !ReceiptSecurity.Equals("pgp-signature");
			if (!flag)
			{
				crypto.Bp();
				crypto.A(body.BJ());
				crypto.G(body.Bc());
				try
				{
					bool skip = !HasLogOption(LogStatusOption);
					if (!skip)
					{
						Logger.c(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
					}
					crypto.wG(true);
				}
				finally
				{
					// The closing marker is logged even when signing throws; the exception then
					// propagates and ResponseBytes keeps its earlier value.
					bool skip = !HasLogOption(LogStatusOption);
					if (!skip)
					{
						Logger.c(".log", "\r\n---END PROCESS OPENPGP---\r\n");
					}
				}
				ResponseBytes = crypto.F();
				ResponseHeaders = crypto.U();
			}
			else
			{
				ResponseBytes = body.BJ();
				ResponseHeaders = body.Bc();
			}
		}
		/// <summary>
		/// Picks the receipt type. Version 1.4, an empty receipt-disposition-to, or any report type
		/// other than gisb-acknowledgement-receipt each give the plain receipt. Only a later
		/// version with both fields set gives the acknowledgement.
		/// </summary>
		public void FinalizeResponse()
		{
			bool flag = !Version.Equals("1.4");
			if (!flag)
			{
				BuildPlainReceipt();
			}
			else
			{
				flag = !ReceiptDispositionTo.Equals("");
				if (!flag)
				{
					BuildPlainReceipt();
				}
				else
				{
					flag = !ReceiptReportType.Equals("gisb-acknowledgement-receipt");
					if (flag)
					{
						BuildPlainReceipt();
					}
					else
					{
						BuildAcknowledgementReceipt();
					}
				}
			}
			// Moves the content-type header into the start of the body: the header line, two
			// CryptoSettings.evr separators, then the old body. The header itself is then
			// rewritten to text/plain. Nothing changes when the headers hold no content-type.
			flag = contentTypeInPayload;
			if (flag)
			{
				ObjectList2 headers = new ObjectList2();
				HeaderParser.p(headers, ResponseHeaders);
				HeaderEntry entry = HeaderParser.b(headers, "content-type");
				flag = (entry != null);
				if (flag)
				{
					ByteBuffer2 buffer = new ByteBuffer2(entry.R() + ": " + entry.p());
					buffer.q(CryptoSettings.evr).q(CryptoSettings.evr);
					buffer.q(ResponseBytes);
					ResponseBytes = buffer.b();
					entry.p("text/plain");
					ResponseHeaders = HeaderParser.k(headers);
				}
			}
		}
		/// <summary>
		/// A processing error takes precedence over a receipt error. A receipt error on its own is
		/// rethrown, with exception types other than PgpException wrapped as 801.
		/// </summary>
		public void Execute()
		{
			PgpException error = null;
			try
			{
				ProcessRequest();
			}
			catch (PgpException ex)
			{
				error = ex;
			}
			finally
			{
				try
				{
					FinalizeResponse();
				}
				catch (Exception ex)
				{
					bool flag = error == null;
					if (flag)
					{
						bool flag2 = !(ex is PgpException);
						if (flag2)
						{
							error = new PgpException(801, PgpException.D(ex));
						}
						else
						{
							error = (PgpException)ex;
						}
					}
				}
			}
			bool failed = error != null;
			if (failed)
			{
				throw error;
			}
		}
		static GisbReceiver()
		{
			LogAllOption = "all";
			LogStatusOption = "status";
			LogErrorsOption = "errors";
			LogRequestOption = "request";
			LogPayloadOption = "payload";
			LogReceiptOption = "receipt";
		}
		/// <summary>
		/// Handles the named settings in turn. When reader.k() is true, the current value is
		/// returned as text; otherwise the new value is stored and an empty string returned.
		/// Boolean values print as True or False, and names not listed here go to the base class.
		/// </summary>
		protected internal override string ApplyOption(ConfigReader reader)
		{
			bool flag = reader.U("TimeCFormat");
			string result;
			if (flag)
			{
				bool isQuery = reader.k();
				if (isQuery)
				{
					result = timeFormat;
					return result;
				}
				timeFormat = reader.J();
			}
			else
			{
				flag = reader.U("TimeCQualifier");
				if (flag)
				{
					bool isQuery = reader.k();
					if (isQuery)
					{
						result = timeQualifier;
						return result;
					}
					timeQualifier = reader.J();
				}
				else
				{
					flag = reader.U("LogFilename");
					if (flag)
					{
						bool isQuery = reader.k();
						if (isQuery)
						{
							result = GetLogFilePath();
							return result;
						}
						SetLogFilePath(reader.J());
					}
					else
					{
						flag = reader.U("ContentTypeInPayload");
						if (flag)
						{
							bool isQuery = reader.k();
							if (isQuery)
							{
								result = contentTypeInPayload + "";
								return result;
							}
							contentTypeInPayload = reader.X();
						}
						else
						{
							flag = reader.U("VerifyHeaders");
							if (flag)
							{
								bool isQuery = reader.k();
								if (isQuery)
								{
									result = crypto.Y() + "";
									return result;
								}
								crypto.Z(reader.X());
							}
							else
							{
								flag = reader.U("ValidatePGPParams");
								if (flag)
								{
									bool isQuery = reader.k();
									if (isQuery)
									{
										result = crypto.c() + "";
										return result;
									}
									crypto.H(reader.X());
								}
								else
								{
									flag = reader.U("LogLevel");
									if (flag)
									{
										bool isQuery = reader.k();
										if (isQuery)
										{
											result = GetLogLevel() + "";
											return result;
										}
										SetLogLevel(reader.l());
									}
									else
									{
										flag = reader.U("RequireEncryption");
										if (flag)
										{
											bool isQuery = reader.k();
											if (isQuery)
											{
												result = IsEncryptionRequired() + "";
												return result;
											}
											SetEncryptionRequired(reader.X());
										}
										else
										{
											flag = reader.U("LogOptions");
											if (flag)
											{
												bool isQuery = reader.k();
												if (isQuery)
												{
													result = GetLogOptions();
													return result;
												}
												// The value is lowercased so that HasLogOption's
												// case-sensitive match works with mixed-case input.
												SetLogOptions(reader.m().ToLower(CultureInfo.InvariantCulture));
											}
											else
											{
												flag = reader.U("RequireSignature");
												if (flag)
												{
													bool isQuery = reader.k();
													if (isQuery)
													{
														result = IsSignatureRequired() + "";
														return result;
													}
													SetSignatureRequired(reader.X());
												}
												else
												{
													result = base.ApplyOption(reader);
													return result;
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
			result = "";
			return result;
		}
		/// <summary>
		/// Forwards to the owner and, under the status option, also logs the name followed by
		/// CryptoSettings.i.
		/// </summary>
		public void WriteSummaryName(string name)
		{
			bool flag = summaryWriter != null;
			if (flag)
			{
				summaryWriter.WriteSummaryName(name);
			}
			flag = !HasLogOption(LogStatusOption);
			if (!flag)
			{
				Logger.c(".log", name + CryptoSettings.i);
			}
		}
		public void WriteSummaryList(string first, string second, string third, string[] values)
		{
			bool flag = summaryWriter != null;
			if (flag)
			{
				summaryWriter.WriteSummaryList(first, third, second, values);
			}
		}
		/// <summary>
		/// Besides forwarding, sets decrypted, which ProcessOpenPgp checks when encryption is
		/// required.
		/// </summary>
		public void WriteSummaryTriple(string first, string second, string third)
		{
			bool flag = summaryWriter != null;
			if (flag)
			{
				summaryWriter.WriteSummaryTriple(first, second, third);
			}
			decrypted = true;
		}
		/// <summary>
		/// Besides forwarding, sets signatureVerified, which ProcessOpenPgp checks when a signature
		/// is required.
		/// </summary>
		public void WriteSummaryQuad(string first, string second, string third, string fourth)
		{
			bool flag = summaryWriter != null;
			if (flag)
			{
				summaryWriter.WriteSummaryQuad(first, second, third, fourth);
			}
			signatureVerified = true;
		}
		public void WriteSummaryCount(string first, string second, int count)
		{
			bool flag = summaryWriter != null;
			if (flag)
			{
				summaryWriter.WriteSummaryCount(first, second, count);
			}
		}
		public void WriteSummaryFlags(long value, int first, int second, bool[] flags)
		{
			bool flag = summaryWriter != null;
			if (flag)
			{
				summaryWriter.WriteSummaryFlags(value, first, second, flags);
			}
		}
		/// <summary>
		/// Forwarded to the owner's byte writer when there is one; otherwise ignored.
		/// </summary>
		public override void WriteSummaryCode(int code, string text)
		{
			bool flag = byteWriter != null;
			if (flag)
			{
				byteWriter.WriteByteTagText(code, text);
			}
		}
		public void ReadKeyedBytes(string key, byte[] data)
		{
			bool flag = byteWriter != null;
			if (flag)
			{
				byteWriter.WriteByteArray(key, data);
			}
		}
	}
}
