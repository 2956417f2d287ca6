/*
 * Builds a multipart/form-data post that carries EDI data, optionally PGP-signed and encrypted,
 * and parses the receipt that comes back. PrepareForPost checks the sender and recipient and loads
 * the EDI bytes, then BuildMultipartBody calls PreparePgpContent and stores the finished body in
 * MultipartBody; PostToFile writes that body with or without the request headers. A receipt goes
 * through LoadReceiptFile, which splits headers from payload, and then ParseReceipt, which checks
 * the signature and the reported status. One PgpMimeProcessor handles both the outgoing content
 * and receipt checking, and logOptions decides what each event override writes to the Logger.
 * Three small classes at the end only set fixed ids on their base classes.
 */
using System;

namespace DataProvider
{
	/// <summary>
	/// The owner object can also receive events: when it implements IEventSink or IPgpEventHandler,
	/// calls are forwarded to it; otherwise those events are dropped.
	/// </summary>
	internal sealed class GisbSender : DnsHttpTransportBase, IEdiSettings, IPgpEventHandler
	{
		private IEventSink eventSink;
		private IPgpEventHandler pgpHandler;
		public X12FileSettings EdiData = new X12FileSettings();
		public string DataFrom = "";
		public string DataTo = "";
		public string Version = "1.6";
		public string ReceiptDispositionTo = "";
		public string ReceiptReportType = "gisb-acknowledgement-receipt";
		public string ReceiptSecurity = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
		public string Description = "";
		public string SignatureContentType = "";
		/// <summary>
		/// Reset sets this to an empty array instead of this initial constant, so the two starting
		/// states differ.
		/// </summary>
		public byte[] ReceiptPayload = ByteConstants.DefaultKey;
		public bool SignEnabled = false;
		public bool EncryptEnabled = false;
		public string TransactionId = "";
		public string RequestStatus = "";
		protected internal FileLogger Logger = null;
		private string logOptions = "status,errors";
		public string ReceiptHeaders = "";
		private bool dontQuoteBoundary = false;
		private bool allowBlankLineBeforeHeaders = false;
		private bool dontFoldHeaders = false;
		private bool extractResponse = false;
		private ItemList extraFields = new ItemList();
		private ItemList headerNames = new ItemList();
		private ItemList headerValues = new ItemList();
		/// <summary>
		/// Public field with a plain setter, SetReceiptMessageId; Reset clears it.
		/// </summary>
		public string receiptMessageId = "";
		protected internal string ErrorLog = "";
		private PgpMimeProcessor pgp = null;
		private string contentType = "";
		private bool contentTypeInReceiptPayload = false;
		private bool combineSignAndEncrypt = false;
		private bool includeHeaders = true;
		/// <summary>
		/// Filled by PostToFile only when includeHeaders is false, and read back through the
		/// MessageHeaders setting.
		/// </summary>
		private string messageHeaders = "";
		private ItemList formNames = null;
		private ItemList formValues = null;
		/// <summary>
		/// Set by BuildMultipartBody and written out by PostToFile; null until a body has been
		/// built.
		/// </summary>
		protected internal byte[] MultipartBody = null;

		public GisbSender(object owner, object context) : base(owner, context)
		{
			// The casts are guarded by type tests, so an owner that implements neither interface
			// leaves both fields null and each forwarder below skips its call.
			bool notSink = !(owner is IEventSink);
			if (!notSink)
			{
				eventSink = (IEventSink)owner;
			}
			notSink = !(owner is IPgpEventHandler);
			if (!notSink)
			{
				pgpHandler = (IPgpEventHandler)owner;
			}
			pgp = new PgpMimeProcessor(this, context);
			this.pb("1.1");
			pK("IPWorks EDI GISBSender Component - www.vendor.example");
			this.Logger = new FileLogger(this);
			// Log files are named from a timestamp template, so each transmission gets its own
			// file unless LogFilename changes the template.
			this.Logger.SetFileNameTemplate("%Timestamp%-sent");
		}

		/// <summary>
		/// Sets the message fields back to their defaults, but leaves alone the flags set through
		/// ConfigurationSetting, such as dontQuoteBoundary, contentType and includeHeaders, and the
		/// Logger's templates.
		/// </summary>
		public override void Reset()
		{
			base.SJ();
			EdiData = new X12FileSettings();
			EdiData.r("X12");
			DataFrom = "";
			DataTo = "";
			Version = "1.6";
			ReceiptDispositionTo = "";
			ReceiptSecurity = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
			ReceiptReportType = "gisb-acknowledgement-receipt";
			Description = "";
			ReceiptPayload = new byte[0];
			SignatureContentType = "";
			ReceiptHeaders = "";
			SignEnabled = false;
			EncryptEnabled = false;
			this.TransactionId = "";
			receiptMessageId = "";
			logOptions = "status,errors";
			extraFields.Clear();
			headerNames.Clear();
			headerValues.Clear();
		}

		/// <summary>
		/// Each known key acts as both getter and setter: a bare key returns the current value as
		/// text, and a key with a value stores it and falls through to return "". Keys not matched
		/// here go to the base class.
		/// </summary>
		protected internal override string ConfigurationSetting(ConfigEntry entry)
		{
			if (entry.KeyIs("DontQuoteBoundary"))
			{
				if (entry.IsBareKey())
				{
					return "" + dontQuoteBoundary;
				}
				dontQuoteBoundary = entry.GetBoolean();
				// The flag is kept here for BuildMultipartBody and is also pushed to the PGP
				// processor, so both MIME layers use the same boundary style.
				pgp.SetBoundaryUnquoted(dontQuoteBoundary);
			}
			else if (entry.KeyIs("AllowBlankLineBeforeHeaders"))
			{
				if (entry.IsBareKey())
				{
					return "" + allowBlankLineBeforeHeaders;
				}
				allowBlankLineBeforeHeaders = entry.GetBoolean();
				pgp.SetArmorOutput(allowBlankLineBeforeHeaders);
			}
			else if (entry.KeyIs("DontFoldHeaders"))
			{
				if (entry.IsBareKey())
				{
					return "" + dontFoldHeaders;
				}
				dontFoldHeaders = entry.GetBoolean();
			}
			else if (entry.KeyIs("ExtractResponse"))
			{
				if (entry.IsBareKey())
				{
					return "" + extractResponse;
				}
				extractResponse = entry.GetBoolean();
			}
			else if (entry.KeyIs("ContentType"))
			{
				if (entry.IsBareKey())
				{
					return contentType;
				}
				contentType = entry.GetRawValue();
			}
			else if (entry.KeyIs("EncryptHeaders"))
			{
				if (entry.IsBareKey())
				{
					return "" + pgp.GetIncludeHeadersInSignature();
				}
				pgp.SetIncludeHeadersInSignature(entry.GetBoolean());
			}
			else if (entry.KeyIs("AuthScheme"))
			{
				if (entry.IsBareKey())
				{
					return "" + this.mO();
				}
				this.pe(entry.GetInt());
			}
			else if (entry.KeyIs("Password"))
			{
				if (entry.IsBareKey())
				{
					return Si();
				}
				this.Sb(entry.GetValue());
			}
			else if (entry.KeyIs("User"))
			{
				if (entry.IsBareKey())
				{
					return SO();
				}
				Su(entry.GetValue());
			}
			else if (entry.KeyIs("LogFilename"))
			{
				if (entry.IsBareKey())
				{
					return GetLogFilename();
				}
				SetLogFilename(entry.GetValue());
			}
			else if (entry.KeyIs("ContentTypeInReceiptPayload"))
			{
				if (entry.IsBareKey())
				{
					return "" + contentTypeInReceiptPayload;
				}
				contentTypeInReceiptPayload = entry.GetBoolean();
			}
			else if (entry.KeyIs("SignHeaders"))
			{
				if (entry.IsBareKey())
				{
					return "" + pgp.GetSigning();
				}
				pgp.SetSigning(entry.GetBoolean());
			}
			else if (entry.KeyIs("VerifyHeaders"))
			{
				if (entry.IsBareKey())
				{
					return "" + pgp.GetVerifyHeaders();
				}
				pgp.SetVerifyHeaders(entry.GetBoolean());
			}
			else if (entry.KeyIs("PGPProvider"))
			{
				if (entry.IsBareKey())
				{
					return this.GetPgpProvider();
				}
				SetPgpProvider(entry.GetRawValue());
			}
			else if (entry.KeyIs("PGPProviderType"))
			{
				if (entry.IsBareKey())
				{
					return "" + pgp.GetEncryptionMode();
				}
				pgp.SetEncryptionMode(entry.GetInt());
			}
			else if (entry.KeyIs("PGPCombineSignAndEncrypt"))
			{
				if (entry.IsBareKey())
				{
					return "" + combineSignAndEncrypt;
				}
				combineSignAndEncrypt = entry.GetBoolean();
			}
			else if (entry.KeyIs("ValidatePGPParams"))
			{
				if (entry.IsBareKey())
				{
					return "" + pgp.GetStrictMode();
				}
				pgp.SetStrictMode(entry.GetBoolean());
			}
			else if (entry.KeyIs("LogLevel"))
			{
				// LogLevel is stored in the PGP processor through SetProtocolVersion, not in the
				// Logger.
				if (entry.IsBareKey())
				{
					return "" + GetLogLevel();
				}
				SetLogLevel(entry.GetInt());
			}
			else if (entry.KeyIs("AllowOldPacketType"))
			{
				if (entry.IsBareKey())
				{
					return "" + pgp.GetTrustEnabled();
				}
				pgp.SetTrustEnabled(entry.GetBoolean());
			}
			else if (entry.KeyIs("ForceV3Signature"))
			{
				if (entry.IsBareKey())
				{
					return "" + pgp.GetCheckCertificates();
				}
				pgp.SetCheckCertificates(entry.GetBoolean());
			}
			else if (entry.KeyIs("PostToFile"))
			{
				// PostToFile and ProcessReceiptFile are actions: reading them returns "", and
				// giving a value runs the action with that value as a file path.
				if (entry.IsBareKey())
				{
					return "";
				}
				PostToFile(entry.GetRawValue());
			}
			else if (entry.KeyIs("LogOptions"))
			{
				if (entry.IsBareKey())
				{
					return GetLogOptions();
				}
				// Options are stored in lower case because LogOptionEnabled searches with ordinal,
				// case-sensitive matching.
				SetLogOptions(entry.GetRawValue().ToLower(System.Globalization.CultureInfo.InvariantCulture));
			}
			else if (entry.KeyIs("IncludeHeaders"))
			{
				if (entry.IsBareKey())
				{
					return (includeHeaders) ? "True" : "False";
				}
				includeHeaders = entry.GetBoolean();
			}
			else if (entry.KeyIs("MessageHeaders") && entry.IsBareKey())
			{
				return messageHeaders;
			}
			else if (entry.KeyIs("ProcessReceiptFile"))
			{
				if (entry.IsBareKey())
				{
					return "";
				}
				LoadReceiptFile(entry.GetRawValue());
				// Loading splits the file into ReceiptHeaders and ReceiptPayload, and ParseReceipt
				// needs both fields set before it runs.
				this.ParseReceipt();
			}
			else if (entry.KeyIs("IncludeMIMEHeadersForPayload"))
			{
				if (entry.IsBareKey())
				{
					return "" + pgp.GetIncludeContentHeaders();
				}
				pgp.SetIncludeContentHeaders(entry.GetBoolean());
			}
			else
			{
				return base.ConfigurationSetting(entry);
			}
			return "";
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

		/// <summary>
		/// Matches by substring, so "all" anywhere turns on every option. Example: with the default
		/// "status,errors", "status" and "errors" are found but "payload" is not, so the .dat copy
		/// is skipped.
		/// </summary>
		protected internal bool LogOptionEnabled(string option)
		{
			bool result = logOptions.IndexOf(LogAll, System.StringComparison.Ordinal) != -1 || !(logOptions.IndexOf(option, System.StringComparison.Ordinal) == -1);
			return result;
		}

		public string GetDataFrom()
		{
			string result = DataFrom;
			return result;
		}

		public void SetDataFrom(string value)
		{
			DataFrom = value;
		}

		public string GetDataTo()
		{
			string result = DataTo;
			return result;
		}

		public void SetDataTo(string value)
		{
			DataTo = value;
		}

		public string GetPgpProvider()
		{
			string result = pgp.GetProviderPath();
			return result;
		}

		public void SetPgpProvider(string value)
		{
			pgp.LoadProvider(value);
		}

		public void SetVersion(string value)
		{
			Version = value;
		}

		public void SetEncryptEnabled(bool value)
		{
			EncryptEnabled = value;
		}

		public void SetSignEnabled(bool value)
		{
			SignEnabled = value;
		}

		public string GetLogDirectory()
		{
			string result = this.Logger.GetDirectoryTemplate();
			return result;
		}

		public void SetLogDirectory(string value)
		{
			this.Logger.SetDirectoryTemplate(value);
		}

		public void SetReceiptSecurity(string value)
		{
			ReceiptSecurity = value;
		}

		public void SetReceiptDispositionTo(string value)
		{
			ReceiptDispositionTo = value;
		}

		public void SetReceiptReportType(string value)
		{
			ReceiptReportType = value;
		}

		public void SetReceiptMessageId(string value)
		{
			receiptMessageId = value;
		}

		public string GetLogFilename()
		{
			string result = this.Logger.GetFileNameTemplate();
			return result;
		}

		public void SetLogFilename(string value)
		{
			this.Logger.SetFileNameTemplate(value);
		}

		/// <summary>
		/// Reads the value kept in the PGP processor, the same value the LogLevel setting writes.
		/// </summary>
		public override int GetLogLevel()
		{
			int result = pgp.GetProtocolVersion();
			return result;
		}

		public override void SetLogLevel(int value)
		{
			pgp.SetProtocolVersion(value);
		}

		public void SetPgpSecretKeyData(byte[] value)
		{
			pgp.SetSignerCertificate(value);
		}

		public void SetPgpPublicKeyData(byte[] value)
		{
			pgp.SetCertificateBytes(value);
		}

		/// <summary>
		/// Each event override here passes its arguments to the owner's sink when one exists and
		/// does nothing otherwise.
		/// </summary>
		public override void OnResponseHeader(int index, string header)
		{
			bool noSink = eventSink == null;
			if (!noSink)
			{
				eventSink.ky(index, header);
			}
		}

		public override void OnRequestHeader(int index, string header)
		{
			bool noSink = eventSink == null;
			if (!noSink)
			{
				eventSink.kG(index, header);
			}
		}

		public override void OnStatus(int code, string text)
		{
			bool noSink = eventSink == null;
			if (!noSink)
			{
				eventSink.kt(code, text);
			}
		}

		public override void OnMessage(string name, string value)
		{
			bool noSink = eventSink == null;
			if (!noSink)
			{
				eventSink.kJ(name, value);
			}
		}

		public override void OnInfo(string message)
		{
			bool noSink = eventSink == null;
			if (!noSink)
			{
				eventSink.Q(message);
			}
		}

		public override void OnSignatureInfo(byte[] data, string first, string second, string third, bool[] flags)
		{
			bool noSink = eventSink == null;
			if (!noSink)
			{
				eventSink.u(data, first, second, third, flags);
			}
		}

		public override void OnRequestState(int state)
		{
			base.OnRequestState(state);
			// Only state 0 is logged; the catch-all keeps a logging failure from breaking the
			// request.
			bool notStart = !(state == 0);
			if (!notStart)
			{
				try
				{
					if (LogOptionEnabled(LogStatus))
					{
						this.Logger.WriteString(".log", "---BEGIN REQUEST---\r\n");
						this.Logger.WriteBytes(".log", eqi);
					}
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// State 0 closes the request section of the log and opens the response section. In later
		/// states, when extractResponse is set, the response parts are written here in one go,
		/// because OnBody then skips its streamed copy.
		/// </summary>
		public override void OnResponseState(int state)
		{
			bool logging = LogOptionEnabled(LogStatus);
			if (!logging)
			{
				return;
			}
			try
			{
				bool notStart = !(state == 0);
				if (!notStart)
				{
					this.Logger.WriteString(".log", "\r\n---END REQUEST---\r\n---BEGIN RESPONSE---\r\n");
				}
				else
				{
					bool notExtract = !extractResponse;
					if (!notExtract)
					{
						this.Logger.WriteString(".log", ms());
						this.Logger.WriteString(".log", "\r\n");
						this.Logger.WriteString(".log", Nm());
						this.Logger.WriteString(".log", "\r\n");
						this.Logger.WriteBytes(".log", Np());
					}
				}
			}
			catch (Exception) { }
		}

		public override void OnData(int kind, long position, int length, byte[] data)
		{
			bool noSink = eventSink == null;
			if (!noSink)
			{
				eventSink.wD(kind, position, length, data);
			}
		}

		public override void OnBody(byte[] data, bool last)
		{
			// When extractResponse is set, the body is logged by OnResponseState instead, so it is
			// not written twice.
			bool skip = extractResponse || !LogOptionEnabled(LogStatus);
			if (!skip)
			{
				try
				{
					this.Logger.WriteBytes(".log", data);
					if (last)
					{
						this.Logger.WriteBytes(".log", this.tI());
					}
				}
				catch (Exception) { }
			}
			// The base handler runs whether or not logging succeeded.
			base.OnBody(data, last);
		}

		public override void OnRawData(int kind, byte[] data)
		{
			bool skip = !LogOptionEnabled(LogStatus);
			if (!skip)
			{
				try
				{
					this.Logger.WriteBytes(".log", data);
				}
				catch (Exception) { }
			}
			base.OnRawData(kind, data);
		}

		public void NotifyFile(string name, byte[] data)
		{
			bool noSink = eventSink == null;
			if (!noSink)
			{
				eventSink.kM(name, data);
			}
		}

		/// <summary>
		/// The line goes to the PGP handler first, then to the log with ByteConstants.Q appended.
		/// </summary>
		public void WriteLogLine(string line)
		{
			bool noHandler = pgpHandler == null;
			if (!noHandler)
			{
				pgpHandler.WriteLogLine(line);
			}
			if (LogOptionEnabled(LogStatus))
			{
				this.Logger.WriteString(".log", line + ByteConstants.Q);
			}
		}

		public void ForwardMultipleHeaders(string name, string value, string[] values)
		{
			bool noHandler = pgpHandler == null;
			if (!noHandler)
			{
				pgpHandler.ForwardMultipleHeaders(name, value, values);
			}
		}

		public void ForwardHeader(string name, string value)
		{
			bool noHandler = pgpHandler == null;
			if (!noHandler)
			{
				pgpHandler.ForwardHeader(name, value);
			}
		}

		public void ForwardParameter(string name, string value, string extra)
		{
			bool noHandler = pgpHandler == null;
			if (!noHandler)
			{
				pgpHandler.ForwardParameter(name, value, extra);
			}
		}

		public void ForwardNumber(string name, int value)
		{
			bool noHandler = pgpHandler == null;
			if (!noHandler)
			{
				pgpHandler.ForwardNumber(name, value);
			}
		}

		public void ForwardFlags(long position, int first, int second, bool[] flags)
		{
			bool noHandler = pgpHandler == null;
			if (!noHandler)
			{
				pgpHandler.ForwardFlags(position, first, second, flags);
			}
		}

		/// <summary>
		/// Linear scan of the custom header names; the first match per StringHelper.sj wins, and -1
		/// means no such header.
		/// </summary>
		public int FindHeaderIndex(string name)
		{
			int index = 0;
			while (index < headerNames.Count)
			{
				if (StringHelper.sj(name, (string)headerNames[index]))
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		// Fills the HTTP headers Accept, From, Referer and Pragma from the custom headers.
		private void ApplyStandardHeaders()
		{
			int index;
			// Each of the four headers is looked up separately; a missing one is skipped and
			// leaves its transport value as it was.
			bool missing = (index = FindHeaderIndex("Accept")) == -1;
			if (!missing)
			{
				this.pf((string)headerValues[index]);
			}
			missing = (index = FindHeaderIndex("From")) == -1;
			if (!missing)
			{
				pu((string)headerValues[index]);
			}
			missing = (index = FindHeaderIndex("Referer")) == -1;
			if (!missing)
			{
				pO((string)headerValues[index]);
			}
			missing = (index = FindHeaderIndex("Pragma")) == -1;
			if (!missing)
			{
				pl((string)headerValues[index]);
			}
		}

		/// <summary>
		/// Returns true after appending TransactionId when the name matches "TransactionId", and
		/// returns false with the builder untouched for any other name.
		/// </summary>
		public bool ApplyTransactionIdHeader(TextBuilder2 builder, string name)
		{
			bool other = !StringHelper.sj(name, "TransactionId");
			if (!other)
			{
				builder.byu(this.TransactionId);
			}
			else
			{
				return false;
			}
			return true;
		}

		private void LogTransmissionInfo()
		{
			// The target line is written only when mm() returns a non-empty string.
			bool noTarget = this.mm().Equals("");
			if (!noTarget)
			{
				this.Logger.WriteString(".log", "OUTGOING TRANSMISSION TO " + this.mm() + "\r\n");
			}
			this.Logger.WriteString(".log", "Originator: " + GetDataFrom() + "\r\n");
			this.Logger.WriteString(".log", "Recipient: " + this.GetDataTo() + "\r\n");
			this.Logger.WriteString(".log", "Signature: " + (SignEnabled ? "on" : "off") + "\r\n");
			this.Logger.WriteString(".log", "Encryption: " + (EncryptEnabled ? "on" : "off") + "\r\n");
			bool noReceipt = ReceiptDispositionTo.Equals("");
			if (!noReceipt)
			{
				this.Logger.WriteString(".log", "Receipt Requested to " + ReceiptDispositionTo);
			}
		}

		private void LogEdiData()
		{
			this.Logger.WriteString(".log", "\r\n---BEGIN EDI DATA---\r\n");
			byte[] data = EdiData.U();
			byte[] truncated;
			// Very large payloads are cut down in the log. Example: 2,500,000 bytes is over the
			// 1,000,000 limit, so only the first 10,000 bytes are logged, followed by a note
			// giving both sizes. Exactly 1,000,000 bytes is logged in full.
			bool large = data.Length > 1000000;
			if (!large)
			{
				this.Logger.WriteBytes(".log", data);
			}
			else
			{
				truncated = new byte[10000];
				IoUtil.CopyRange(data, 0, truncated, 0, truncated.Length);
				this.Logger.WriteBytes(".log", truncated);
				this.Logger.WriteString(".log", "\r\n\r\nEDI data truncated at " + truncated.Length + " bytes. Full length was " + data.Length + " bytes.");
			}
			this.Logger.WriteString(".log", "\r\n---END EDI DATA---\r\n\r\n");
		}

		/// <summary>
		/// Reads the whole EDI source in 4096-byte chunks and stores the bytes back into EdiData,
		/// so later steps see it as in-memory data.
		/// </summary>
		public void LoadEdiStream()
		{
			try
			{
				ByteBuffer buffer = new ByteBuffer();
				byte[] chunk = new byte[4096];
				int read = 0;
				StreamWrapper input = EdiData.q();
				// With no stream in EdiData, the file named by EdiData.m() is opened instead.
				if (input == null)
				{
					input = new FileReadStream(EdiData.m());
				}
				while ((read = input.ReadBuffer(chunk)) > 0)
				{
					buffer.AppendRange(chunk, 0, read);
				}
				EdiData.U(buffer.ToArray());
				// A file opened here is always closed; a stream supplied through EdiData is closed
				// only when emc is set.
				if (EdiData.q() == null || emc)
				{
					input.CloseStream();
				}
			}
			catch (System.IO.IOException e)
			{
				// I/O failures are rethrown as error 751 with the original message.
				throw new ArchiveException(751, ArchiveException.A(e));
			}
		}

		private void AddFormField(string name, string value)
		{
			formNames.Add(name);
			formValues.Add(value);
		}

		/// <summary>
		/// Picks the payload content type: a configured ContentType wins, then
		/// "application/edi-x12" when the input format is "X12", and "application/octet-stream"
		/// otherwise.
		/// </summary>
		private void PreparePgpContent()
		{
			string type = "application/octet-stream";
			bool noCustomType = contentType.Length <= 0;
			if (!noCustomType)
			{
				type = contentType;
			}
			else
			{
				bool notX12 = !EdiData.A().Equals("X12");
				if (!notX12)
				{
					type = "application/edi-x12";
				}
			}
			pgp.SetContent(EdiData.U());
			pgp.SetContentType("Content-Type: " + type + "\r\n");
			// One combined call is made when both SignEnabled and EncryptEnabled are on and either
			// combineSignAndEncrypt is set or Version is "1.4"; otherwise signing and encryption
			// run one after the other. Example: Version "1.6", both enabled, combine off leads to
			// SignContent then EncryptContent(true, false).
			bool separate = !SignEnabled || !EncryptEnabled || !combineSignAndEncrypt && !Version.Equals("1.4");
			if (!separate)
			{
				// The first argument is true for every version except "1.4".
				pgp.EncryptContent(!Version.Equals("1.4"), true);
			}
			else
			{
				if (SignEnabled)
				{
					pgp.SignContent(!Version.Equals("1.4"));
				}
				if (EncryptEnabled)
				{
					pgp.EncryptContent(!Version.Equals("1.4"), false);
				}
			}
		}

		/// <summary>
		/// Field order in the body is fixed: from, to, version and the receipt-disposition fields
		/// (skipped for version 1.4), input-format, then the input-data part with the PGP output,
		/// then receipt-security-selection and any extra fields.
		/// </summary>
		private void BuildMultipartBody()
		{
			MimeDocument document = new MimeDocument(null, new object());
			document.SetLeadingBlankLine(false);
			document.SetDontQuoteBoundary(dontQuoteBoundary);
			document.SetDontFoldHeaders(dontFoldHeaders);
			// formNames and formValues are scratch lists: they are filled, turned into parts, and
			// cleared, so the fields after the data part start from an empty list.
			formNames = new ItemList();
			formValues = new ItemList();
			AddFormField("from", DataFrom);
			AddFormField("to", DataTo);
			int count;
			int index;
			string partHeader;
			byte[] partBytes;
			MimePart part;
			string fileName;
			string dataHeader;
			byte[] dataBytes;
			MimePart dataPart;
			EdiTextPair pair;
			bool oldVersion = Version.Equals("1.4");
			if (!oldVersion)
			{
				AddFormField("version", Version);
			}
			oldVersion = Version.Equals("1.4");
			if (!oldVersion)
			{
				bool noReceipt = ReceiptDispositionTo.Equals("");
				if (!noReceipt)
				{
					AddFormField("receipt-disposition-to", ReceiptDispositionTo);
					AddFormField("receipt-report-type", ReceiptReportType);
				}
			}
			AddFormField("input-format", EdiData.A());
			count = formNames.Count;
			for (index = 0; index < count; index++)
			{
				partHeader = "Content-Disposition: form-data; name=\"" + (string)formNames[index] + "\"\r\n";
				partBytes = StringHelper.rZ((string)formValues[index]);
				part = new MimePart(partHeader, 0, partBytes);
				document.GetPartList().Add(part);
			}
			formNames.Clear();
			formValues.Clear();
			// The PGP step must run before the data part is built, since its content and
			// Content-Type line come from the processor.
			this.PreparePgpContent();
			fileName = EdiData.n();
			// Without a file name in EdiData, the part is named "edi.dat".
			dataHeader = "Content-Disposition: form-data; name=\"input-data\"; filename=\"" + (fileName.Length > 0 ? fileName : "edi.dat") + "\"\r\n" + pgp.GetContentType();
			dataBytes = pgp.GetContent();
			dataPart = new MimePart(dataHeader, 0, dataBytes);
			document.GetPartList().Add(dataPart);
			// receipt-security-selection is sent only when the version is not "1.4", a disposition
			// address is set, and ReceiptSecurity is not empty.
			bool noSecurity = Version.Equals("1.4") || ReceiptDispositionTo.Equals("") || !(ReceiptSecurity.Length > 0);
			if (!noSecurity)
			{
				AddFormField("receipt-security-selection", ReceiptSecurity);
			}
			for (index = 0; index < extraFields.Count; index++)
			{
				pair = (EdiTextPair)extraFields[index];
				AddFormField(pair.GetLabel(), pair.GetCode());
			}
			count = formNames.Count;
			for (index = 0; index < count; index++)
			{
				partHeader = "Content-Disposition: form-data; name=\"" + (string)formNames[index] + "\"\r\n";
				partBytes = StringHelper.rZ((string)formValues[index]);
				part = new MimePart(partHeader, 0, partBytes);
				document.GetPartList().Add(part);
			}
			document.SaveToMemory();
			MultipartBody = document.GetContentBytes();
			// The boundary in the request Content-Type line is quoted unless dontQuoteBoundary is
			// set, matching the MimeDocument setting above.
			bool quoted = !dontQuoteBoundary;
			if (!quoted)
			{
				this.SD("Content-Type: multipart/form-data; boundary=" + document.GetBoundary());
			}
			else
			{
				this.SD("Content-Type: multipart/form-data; boundary=\"" + document.GetBoundary() + "\"");
			}
		}

		/// <summary>
		/// Must run before any send: it opens the log file, checks the required fields, loads the
		/// EDI data, and builds MultipartBody.
		/// </summary>
		public void PrepareForPost()
		{
			// With no log directory the logger's current path is reset, so no new log file is
			// created for this post.
			bool noDirectory = this.GetLogDirectory().Equals("");
			if (!noDirectory)
			{
				this.Logger.CreateLogFile();
			}
			else
			{
				this.Logger.ResetCurrentPath();
			}
			if (DataFrom.Equals(""))
			{
				throw new ArchiveException(651, "You must set DataFrom before posting.");
			}
			if (DataTo.Equals(""))
			{
				throw new ArchiveException(651, "You must set DataTo before posting.");
			}
			// Loading is skipped when bytes are already present, or when there is neither a stream
			// nor a file name. Example: empty bytes, no stream and m() = "in.edi" leads to
			// LoadEdiStream.
			bool loaded = EdiData.U().Length != 0 || EdiData.q() == null && EdiData.m().Equals("");
			if (!loaded)
			{
				LoadEdiStream();
			}
			// Also catches a source that was read but was empty, giving error 651.
			if (EdiData.U().Length == 0)
			{
				throw new ArchiveException(651, "You must set GISBData before posting.");
			}
			if (LogOptionEnabled(LogPayload))
			{
				if (EdiData.U().Length > 0)
				{
					this.Logger.WriteBytes(".dat", EdiData.U());
				}
			}
			pw(null);
			pY(0L);
			this.ApplyStandardHeaders();
			if (LogOptionEnabled(LogStatus))
			{
				LogTransmissionInfo();
				this.Logger.WriteString(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
			}
			this.BuildMultipartBody();
			if (LogOptionEnabled(LogStatus))
			{
				this.Logger.WriteString(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
				LogEdiData();
			}
		}

		/// <summary>
		/// Finds "key=" without regard to case and passes StringHelper.yN the position just after
		/// "=" and the position of the next "*". Example: in "request-status=ok*", the key is found
		/// at 0, so the value starts at 15 and the "*" is at 17. If either marker is missing, the
		/// result is "".
		/// </summary>
		private string ExtractReceiptValue(string text, string key)
		{
			string lower = text.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			int start = lower.IndexOf(key.ToLower(System.Globalization.CultureInfo.InvariantCulture) + "=", System.StringComparison.Ordinal);
			if (start == -1)
			{
				return "";
			}
			int end = lower.IndexOf("*", start, System.StringComparison.Ordinal);
			if (end == -1)
			{
				return "";
			}
			return StringHelper.yN(text, start + 1 + key.ToLower(System.Globalization.CultureInfo.InvariantCulture).Length, end);
		}

		/// <summary>
		/// Checks the receipt in ReceiptHeaders and ReceiptPayload, then replaces ReceiptPayload
		/// with headers plus body and sets RequestStatus and TransactionId. Any status other than
		/// "ok" throws.
		/// </summary>
		public void ParseReceipt()
		{
			// With this option, header lines at the start of the payload are scanned until the
			// first Content-Type line. Its value is merged into ReceiptHeaders, replacing an
			// existing content-type field or adding one, and the payload then starts after that
			// line. If no such line is found, ReceiptPayload is unchanged.
			if (contentTypeInReceiptPayload)
			{
				ByteBuffer payload = new ByteBuffer(ReceiptPayload);
				int lineEnd = payload.IndexOfBytes(ByteConstants.HeaderTerminator);
				// The loop ends at an empty line (index 0) or when no further separator is found
				// (-1).
				while (lineEnd > 0)
				{
					string line = payload.GetStringRange(0, lineEnd);
					string name = HeaderBlock.GetHeaderName(line);
					name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if (name.Equals("content-type"))
					{
						string value = HeaderBlock.UnfoldLines(HeaderBlock.GetHeaderValue(line));
						ItemList fields = new ItemList();
						HeaderBlock.ParseHeaders(fields, ReceiptHeaders);
						FtpCommand field = HeaderBlock.FindField(fields, "content-type");
						if (field != null)
						{
							field.SetText(value);
						}
						else
						{
							fields.Add(new FtpCommand(name, value));
						}
						ReceiptHeaders = HeaderBlock.FormatHeaders(fields);
						ReceiptPayload = payload.SliceFrom(lineEnd + ByteConstants.HeaderTerminator.Length);
						break;
					}
					payload = new ByteBuffer(payload.SliceFrom(lineEnd + ByteConstants.HeaderTerminator.Length));
					lineEnd = payload.IndexOfBytes(ByteConstants.HeaderTerminator);
				}
			}
			string headers = ReceiptHeaders;
			string lowerHeaders = ReceiptHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			int signedIndex = lowerHeaders.IndexOf("multipart/signed", System.StringComparison.Ordinal);
			if (signedIndex != -1)
			{
				// A multipart/signed receipt must name pgp-signature; any other protocol throws
				// 733 before any verification is tried.
				if (lowerHeaders.IndexOf("pgp-signature", System.StringComparison.Ordinal) == -1)
				{
					string message = "The receipt was signed with a protocol other than PGP.";
					throw new ArchiveException(733, message);
				}
				SignatureContentType = "application/pgp-signature";
				pgp.SetContent(ReceiptPayload);
				pgp.SetContentType(ReceiptHeaders);
				try
				{
					if (LogOptionEnabled(LogStatus))
					{
						this.Logger.WriteString(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
					}
					if (!pgp.VerifyContent())
					{
						throw new ArchiveException(732, "The signature could not be validated.");
					}
				}
				finally
				{
					if (LogOptionEnabled(LogStatus))
					{
						this.Logger.WriteString(".log", "\r\n---END PROCESS OPENPGP---\r\n");
					}
				}
				// After a good verification, the unwrapped content and its headers replace the
				// signed forms for the steps below.
				ReceiptPayload = pgp.GetContent();
				headers = pgp.GetContentType();
			}
			else if (!ReceiptDispositionTo.Equals("") && !ReceiptSecurity.Equals(""))
			{
				throw new ArchiveException(0, "A signed receipt was requested, but not provided.");
			}
			// The body text is taken before the headers are prepended, so the status search does
			// not look through the header text.
			string body = StringHelper.rf(ReceiptPayload);
			byte[] combined = (new ByteBuffer()).Append(StringHelper.rZ(headers)).Append(ReceiptPayload).ToArray();
			ReceiptPayload = combined;
			RequestStatus = ExtractReceiptValue(body, "request-status");
			this.TransactionId = ExtractReceiptValue(body, "trans-id");
			if (!RequestStatus.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("ok"))
			{
				throw new ArchiveException(662, "Bad request status reported by server: " + RequestStatus);
			}
		}

		/// <summary>
		/// PrepareForPost runs outside the try, so its errors reach the caller without the 1224
		/// wrapping.
		/// </summary>
		private void PostToFile(string path)
		{
			this.PrepareForPost();
			FileWriteStream output = null;
			try
			{
				output = new FileWriteStream(new FileHandle(path));
				// With includeHeaders the POST header block is written ahead of the body;
				// otherwise it is kept in messageHeaders and the file holds only the body.
				if (includeHeaders)
				{
					output.Write(Nl("POST"));
				}
				else
				{
					messageHeaders = Ns("POST");
				}
				output.WriteRange(MultipartBody, 0, MultipartBody.Length);
			}
			catch (Exception e)
			{
				// Write failures are recorded in ErrorLog and the .log and .err files according to
				// logOptions, then rethrown as error 1224.
				ErrorLog = ErrorLog + "[GISBSender] ERROR: " + ArchiveException.A(e) + "\r\n";
				if (LogOptionEnabled(LogStatus))
				{
					this.Logger.WriteString(".log", "\r\n\r\nFAILURE: " + ArchiveException.A(e) + "\r\n");
				}
				if (LogOptionEnabled(LogErrors))
				{
					this.Logger.WriteString(".err", "FAILURE: " + ArchiveException.A(e) + "\r\n");
				}
				throw new ArchiveException(1224, ArchiveException.A(e));
			}
			finally
			{
				try
				{
					if (output != null)
					{
						output.CloseStream();
					}
				}
				catch (System.IO.IOException) { }
			}
		}

		/// <summary>
		/// Reads the whole file in 4096-byte chunks, then splits it at the first header separator
		/// into ReceiptHeaders and ReceiptPayload.
		/// </summary>
		private void LoadReceiptFile(string path)
		{
			StreamWrapper input = null;
			ByteBuffer content = new ByteBuffer();
			try
			{
				input = new FileReadStream(path);
				byte[] chunk = new byte[4096];
				int read = input.ReadBuffer(chunk);
				while (read > 0)
				{
					content.AppendRange(chunk, 0, read);
					read = input.ReadBuffer(chunk);
				}
			}
			catch (ArchiveException e)
			{
				throw e;
			}
			catch (Exception e)
			{
				throw new ArchiveException(305, "Failed to process Receipt file (" + ArchiveException.A(e) + ").");
			}
			finally
			{
				if (input != null)
				{
					try
					{
						input.CloseStream();
						input = null;
					}
					catch (Exception) { }
				}
			}
			int separator = content.IndexOfBytes(ByteConstants.HeaderTerminator);
			// A separator at offset 0 gives empty headers and a payload made of everything after
			// it.
			if (separator >= 0)
			{
				ReceiptHeaders = StringHelper.rG(content.Slice(0, separator));
				ReceiptPayload = content.SliceFrom(separator + ByteConstants.HeaderTerminator.Length);
			}
			else
			{
				throw new ArchiveException(305, "Cannot find headers separator(CRLFCRLF) of Receipt file.");
			}
		}

		/// <summary>
		/// Tokens that LogOptionEnabled searches for as substrings of logOptions.
		/// </summary>
		private static string LogAll = "all";
		private static string LogStatus = "status";
		private static string LogErrors = "errors";
		private static string LogPayload = "payload";
	}

	/// <summary>
	/// Only passes the fixed standard id 5 to its base class.
	/// </summary>
	internal sealed class GisbSenderDefaults : EdiTransformBase
	{
		public GisbSenderDefaults(object owner, object context) : base(owner, context)
		{
			this.SetStandardId(5);
		}
	}

	internal sealed class GisbSenderTimer : EdiTranslator
	{
		public GisbSenderTimer(object owner, object context) : base(owner, context)
		{
			SetComponentType(4);
		}

		/// <summary>
		/// The component type is set again after the base reset so that resetting does not lose it.
		/// </summary>
		public override void ResetSettings()
		{
			base.ResetSettings();
			SetComponentType(4);
		}
	}

	/// <summary>
	/// Like GisbSenderDefaults, it only sets standard id 5, here on an EdiWriter base.
	/// </summary>
	internal sealed class GisbSenderOptions : EdiWriter
	{
		public GisbSenderOptions(object owner, object context) : base(owner, context)
		{
			this.SetStandardId(5);
		}
	}
}
