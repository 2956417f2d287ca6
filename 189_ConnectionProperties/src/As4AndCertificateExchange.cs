/*
 * Adapts a shared EDI component into AS4 client and server roles, and models the XML documents
 * used to exchange trust certificates. The client and server handle named settings in
 * ParseSetting: a query returns the stored value as text, a set stores it, and any name not
 * matched goes to the base class. Component callbacks reach an event sink only when the owner
 * given to the constructor implements that sink type. CemExchangeDocument builds or parses a
 * request or response that holds a list of CertificateExchangeItem objects, and each item writes
 * or reads one TrustRequest or TrustResponse element. AttachCertificate routes attachment data to
 * the item whose content id matches, and that item finds its certificate in the P7B data and
 * writes it to a file.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;

namespace ConnectionProperties
{
	/// <summary>
	/// Client role: keeps client settings in its fields and relays component callbacks to an
	/// optional ClientEventSink.
	/// </summary>
	internal sealed class As4Client : EdiComponent
	{
		/// <summary>
		/// eventSink is set only when owner is a ClientEventSink. Otherwise every Fire call below
		/// is skipped, and the Forward methods then do nothing.
		/// </summary>
		public As4Client(object owner, object context) : base("AS4Client", owner, context)
		{
			if (owner is ClientEventSink)
			{
				this.eventSink = (ClientEventSink)owner;
			}
		}

		/// <summary>
		/// The parsed receipt is stored in ReceiptList before it is returned, so other members can
		/// read it after parsing.
		/// </summary>
		protected internal override PartyIdentifier ParseReceiptSignal(AtomXmlWriter reader, ElementNode node, int start, int end)
		{
			this.ReceiptList = base.ParseReceiptSignal(reader, node, start, end);
			PartyIdentifier result = this.ReceiptList;
			return result;
		}

		/// <summary>
		/// The order matters: SendMessage, then ParseRequest, then ThrowReceiveErrors with the id
		/// from PullMessageId2. The ResponseFile setting calls this only after it has assigned
		/// InputStream.
		/// </summary>
		private void ProcessResponse()
		{
			this.SendMessage();
			this.ParseRequest();
			this.ThrowReceiveErrors(this.PullMessageId2());
		}

		/// <summary>
		/// Each branch either answers a query or stores the new value and falls through to return
		/// "". Settings that have no branch here go to base.ParseSetting.
		/// </summary>
		protected internal override string ParseSetting(ChannelRequest request)
		{
			if (request.Matches("AuthScheme"))
			{
				if (request.IsQuery())
				{
					// Concatenating with "" turns the integer scheme into its decimal text.
					return "" + this.GetAuthScheme();
				}
				base.SetAuthScheme(request.GetInt());
			}
			else if (request.Matches("User"))
			{
				if (request.IsQuery())
				{
					string result = this.GetUser();
					// A null user is reported as an empty string. Password and PostToFile follow
					// the same pattern, except that postToFile is returned as is and may still be
					// null.
					return result ?? "";
				}
				base.SetUser(request.GetString());
			}
			else if (request.Matches("Password"))
			{
				if (request.IsQuery())
				{
					string result = this.GetPassword();
					return result ?? "";
				}
				base.SetPassword(request.GetString());
			}
			else if (request.Matches("PostToFile"))
			{
				if (request.IsQuery())
				{
					return this.postToFile;
				}
				this.postToFile = request.GetString();
			}
			else if (request.Matches("IncludeHeaders"))
			{
				if (request.IsQuery())
				{
					return this.includeHeaders ? "True" : "False";
				}
				this.includeHeaders = request.GetBool();
			}
			else
			{
				// MessageHeaders is handled here only as a query. Setting it matches none of the
				// branches below, so the request reaches base.ParseSetting.
				if (request.Matches("MessageHeaders") && request.IsQuery())
				{
					return this.messageHeaders;
				}
				if (request.Matches("ResponseHeaders"))
				{
					if (request.IsQuery())
					{
						return this.responseHeaders;
					}
					this.responseHeaders = request.GetString();
				}
				else if (request.Matches("ResponseFile"))
				{
					if (request.IsQuery())
					{
						return this.responseFile;
					}
					// Setting ResponseFile opens the file and runs the whole response pipeline
					// immediately, so this setting acts as a command, not only as stored state.
					ByteStream input = null;
					this.responseFile = request.GetString();
					try
					{
						input = new FileInputSource(this.responseFile);
						// Headers are read from the file only when none were set earlier through
						// ResponseHeaders. A value set earlier takes priority, and the file is
						// then read from its start.
						if (StringUtil.IsNullOrEmpty(this.responseHeaders))
						{
							this.responseHeaders = "";
							// Lines are collected up to the first empty line, each followed by
							// CRLF. The do-while reads at least one line before Available is
							// checked.
							do
							{
								string line = EdiComponent.ReadLine(input);
								if (line.Length <= 0)
								{
									break;
								}
								this.responseHeaders = this.responseHeaders + line + "\r\n";
							}
							while (input.Available() > 0L);
						}
						base.DebugSymmetricKeys(this.responseHeaders);
						// ProcessResponse reads from InputStream, so InputStream must be assigned
						// first.
						this.InputStream = input;
						this.ProcessResponse();
					}
					catch (Exception ex)
					{
						// Any failure, including a missing file or an error inside
						// ProcessResponse, reaches the caller as an EdiException.
						throw new EdiException(ex);
					}
					finally
					{
						// The file is closed whether or not processing succeeded. An IOException
						// during Close is ignored so that it cannot replace the original result.
						if (input != null)
						{
							try
							{
								input.Close();
								input = null;
							}
							catch (IOException)
							{
							}
						}
					}
				}
				else
				{
					return base.ParseSetting(request);
				}
			}
			return "";
		}

		protected internal override void ResetReceiptState()
		{
			base.ResetReceiptState();
		}

		protected internal override void ResetState()
		{
			base.ResetState();
		}

		/// <summary>
		/// The base logger runs first and the sink second. The signing events below use the
		/// opposite order: the sink first, then the base.
		/// </summary>
		public override void OnLog(string level, string message)
		{
			base.OnLog(level, message);
			if (this.eventSink != null)
			{
				this.eventSink.FireLog(level, message);
			}
		}

		public override void OnSigningCert(string issuer, string serial, string subject, string encoded)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireSigningCert(issuer, serial, subject, encoded);
			}
			base.OnSigningCert(issuer, serial, subject, encoded);
		}

		public override void OnSigningData(string issuer, string serial, string subject, byte[] data)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireSigningData(issuer, serial, subject, data);
			}
			base.OnSigningData(issuer, serial, subject, data);
		}

		/// <summary>
		/// None of the Forward methods call the base class, so when there is no sink these events
		/// go nowhere.
		/// </summary>
		public override void ForwardIndexedText(int index, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireIndexedText(index, text);
			}
		}

		public override void ForwardIndexedName(int index, string name)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireIndexedName(index, name);
			}
		}

		public override void ForwardCode(int code)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireCode(code);
			}
		}

		public override void ForwardMessageNumber(int number, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireMessageNumber(number, text);
			}
		}

		public override void ForwardPair(string name, string value)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FirePair(name, value);
			}
		}

		public override void ForwardDetails(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireDetails(first, second, third, fourth, fifth, flag);
			}
		}

		public override void ForwardStatus(int status)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireStatus(status);
			}
		}

		public override void ForwardBlock(int index, long position, int length, byte[] data)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireBlock(index, position, length, data);
			}
		}

		public override void OnAttachmentInfo(string id, string[] headers, string file, bool[] flags)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireAttachmentInfo(id, headers, file, flags);
			}
		}

		/// <summary>
		/// Null unless the owner passed to the constructor is a ClientEventSink.
		/// </summary>
		private ClientEventSink eventSink = null;

		private string postToFile = null;

		/// <summary>
		/// Reported as "True" or "False". The default is true.
		/// </summary>
		private bool includeHeaders = true;

		private string messageHeaders = null;

		private string responseFile = null;

		private string responseHeaders = null;
	}

	/// <summary>
	/// Server role: keeps server response settings and relays a smaller set of callbacks to an
	/// optional ServerEventSink.
	/// </summary>
	internal sealed class As4Server : EdiComponent
	{
		public As4Server(object owner, object context) : base("AS4Server", owner, context)
		{
			if (owner is ServerEventSink)
			{
				this.eventSink = (ServerEventSink)owner;
			}
		}

		/// <summary>
		/// The setting names here are passed to Matches exactly as written, including lower-case
		/// names such as responseToFile. Names not handled here go to base.ParseSetting.
		/// </summary>
		protected internal override string ParseSetting(ChannelRequest request)
		{
			if (request.Matches("UsePrintWriter"))
			{
				if (request.IsQuery())
				{
					// Boolean settings are reported through string concatenation, so they read
					// "True" or "False".
					return "" + this.usePrintWriter;
				}
				this.usePrintWriter = request.GetBool();
			}
			else if (request.Matches("responseToFile"))
			{
				if (request.IsQuery())
				{
					return this.responseToFile ?? "";
				}
				this.responseToFile = request.GetString();
			}
			else if (request.Matches("responseToString"))
			{
				if (request.IsQuery())
				{
					return "" + this.responseToString;
				}
				this.responseToString = request.GetBool();
				// Turning responseToString on also calls ContentTransferEncoding2(2). Turning it
				// off leaves that encoding as it was.
				if (this.responseToString)
				{
					base.ContentTransferEncoding2(2);
				}
			}
			else if (request.Matches("responseHeaders"))
			{
				if (request.IsQuery())
				{
					return this.responseHeaders ?? "";
				}
				this.responseHeaders = request.GetString();
			}
			else if (request.Matches("responseBody"))
			{
				if (request.IsQuery())
				{
					return this.responseBody ?? "";
				}
				this.responseBody = request.GetString();
			}
			else if (request.Matches("RequestFile"))
			{
				if (request.IsQuery())
				{
					return this.requestFile ?? "";
				}
				this.requestFile = request.GetString();
			}
			else if (request.Matches("updateOriginalSoapMessage"))
			{
				if (request.IsQuery())
				{
					return "" + this.updateOriginalSoapMessage;
				}
				this.updateOriginalSoapMessage = request.GetBool();
			}
			else if (request.Matches("UseResponseEnd"))
			{
				if (request.IsQuery())
				{
					return "" + this.useResponseEnd;
				}
				this.useResponseEnd = request.GetBool();
			}
			else
			{
				return base.ParseSetting(request);
			}
			return "";
		}

		/// <summary>
		/// After the base reset, the pull message id and timestamp are cleared to empty strings
		/// rather than null.
		/// </summary>
		protected internal override void ResetReceiptState()
		{
			base.ResetReceiptState();
			this.PullMessageId = "";
			this.PullMessageTimestamp = "";
		}

		public override void OnLog(string level, string message)
		{
			base.OnLog(level, message);
			if (this.eventSink != null)
			{
				this.eventSink.FireLog(level, message);
			}
		}

		public override void OnSigningCert(string issuer, string serial, string subject, string encoded)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireSigningCert(issuer, serial, subject, encoded);
			}
			base.OnSigningCert(issuer, serial, subject, encoded);
		}

		public override void OnSigningData(string issuer, string serial, string subject, byte[] data)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireSigningData(issuer, serial, subject, data);
			}
			base.OnSigningData(issuer, serial, subject, data);
		}

		/// <summary>
		/// The server relays only message numbers and attachment info. Other Forward callbacks keep
		/// the base behaviour.
		/// </summary>
		public override void ForwardMessageNumber(int number, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireMessageNumber(number, text);
			}
		}

		public override void OnAttachmentInfo(string id, string[] headers, string file, bool[] flags)
		{
			if (this.eventSink != null)
			{
				this.eventSink.FireAttachmentInfo(id, headers, file, flags);
			}
		}

		/// <summary>
		/// Passes the keys text straight to DebugSymmetricKeys.
		/// </summary>
		public void PullRefToMessageId2(string keys)
		{
			base.DebugSymmetricKeys(keys);
		}

		/// <summary>
		/// Defaults: the print writer is used, and the response-to-string, original SOAP update and
		/// response end options are off. The string settings start empty, so queries never return
		/// null.
		/// </summary>
		private bool usePrintWriter = true;
		private string responseToFile = "";
		private bool responseToString = false;
		private string responseHeaders = "";
		private string responseBody = "";
		private string requestFile = "";
		private bool updateOriginalSoapMessage = false;
		private bool useResponseEnd = false;
		private ServerEventSink eventSink = null;
	}

	/// <summary>
	/// One certificate entry in an exchange. It holds the identifiers written to XML (issuer,
	/// decimal serial, content id), the request and response data (usage flags, status, reason),
	/// and a store locator (storeType, store, storePassword, subject). The locator is turned into a
	/// CertificateEntry whenever the certificate itself is needed.
	/// </summary>
	internal sealed class CertificateExchangeItem : CertificateItemBase
	{
		/// <summary>
		/// Items created locally get a fresh content id. Items built from parsed XML use the false
		/// overload and take their id from the document instead.
		/// </summary>
		public CertificateExchangeItem() : this(true)
		{
		}

		public CertificateExchangeItem(bool createContentId)
		{
			if (createContentId)
			{
				// A constructor-generated id ends in ".p7b". Ids generated later by
				// LoadCertificateInfo or EnsureCertificateInfo have no suffix.
				this.contentId.SetValue(CemExchangeDocument.NewContentId() + ".p7b");
			}
		}

		public string GetIssuerName()
		{
			string result = this.issuerName.GetValue();
			return result;
		}

		public string GetSerialNumber()
		{
			string result = this.serialNumber.GetValue();
			return result;
		}

		public byte[] GetCertificateBytes()
		{
			byte[] result = this.certificateBytes;
			return result;
		}

		public string GetContentId()
		{
			string result = this.contentId.GetValue();
			return result;
		}

		/// <summary>
		/// Reads the data as a store of type 12 with subject "*", then lists every certificate in
		/// it. The certificate whose serial and issuer match this item is exported to path, and the
		/// locator is switched to type 8 holding the path bytes with subject "*". If the write
		/// fails, found is still true, so no exception is raised, and the locator keeps type 12
		/// with the matched subject.
		/// </summary>
		public void LoadFromP7b(byte[] data, string path)
		{
			this.certificateBytes = data;
			this.subject = "*";
			this.store = this.certificateBytes;
			this.storeType = 12;
			this.storePassword = "";
			CertificateEntry entry = new CertificateEntry(this.storeType, this.store, this.storePassword, this.subject);
			CertificateEntry[] certificates = entry.GetCertificates();
			bool found = false;
			string certificateList = "";
			for (int i = 0; i < certificates.Length; i++)
			{
				// Serials are compared in decimal, because serialNumber holds the decimal form
				// written to or read from the XML.
				string serial = CertificateExchangeItem.HexToDecimalString(certificates[i].GetSerialHex());
				string issuer = certificates[i].GetIssuer();
				// Builds the text used in the error message. For example, after two certificates
				// it reads " Cert 0 (Serial=\"255\" Issuer=\"CN=A\"). Cert 1 (...)".
				object previous = certificateList;
				object[] parts = new object[]
				{
					previous,
					" Cert ",
					i,
					" (Serial=\"",
					serial,
					"\" Issuer=\"",
					issuer,
					"\")."
				};
				certificateList = string.Concat(parts);
				if (this.SerialNumbersMatch(serial, this.GetSerialNumber()) && this.DistinguishedNamesMatch(issuer, this.GetIssuerName()))
				{
					found = true;
					this.subject = certificates[i].GetSubject();
					entry = new CertificateEntry(this.storeType, this.store, this.storePassword, this.subject);
					if (!this.WriteFile(path, entry.ExportBytes()))
					{
						break;
					}
					this.storeType = 8;
					this.store = StringUtil.ToBytes(path);
					this.subject = "*";
					break;
				}
			}
			// Reached when no certificate matched. The message lists every serial and issuer
			// found, to help spot a mismatch.
			if (!found)
			{
				throw new EdiException(508, string.Concat(new string[]
				{
					"CEM Error: Cannot find the certificate (Serial=\"",
					this.GetSerialNumber(),
					"\" Issuer=\"",
					this.GetIssuerName(),
					"\") in P7B file. P7B contains certificates: ",
					certificateList
				}));
			}
		}

		/// <summary>
		/// Always reloads the certificate first, so the issuer and serial written here replace any
		/// earlier values. Only the issuer name is XML-escaped; the date, URL, serial and content
		/// id are appended as stored.
		/// </summary>
		public string BuildTrustRequestXml(bool reverseDn)
		{
			this.LoadCertificateInfo(reverseDn);
			TextBuilder2 builder = new TextBuilder2();
			builder.Append("  <TrustRequest>\r\n");
			builder.Append(this.BuildCertUsageXml());
			builder.Append("    <RespondByDate>" + this.respondByDate.GetValue() + "</RespondByDate>\r\n");
			builder.Append("    <ResponseURL>" + this.responseUrl.GetValue() + "</ResponseURL>\r\n");
			builder.Append("    <EndEntity>\r\n");
			builder.Append("      <CertificateIdentifier>\r\n");
			builder.Append("        <ds:X509IssuerName>" + System.Security.SecurityElement.Escape(this.issuerName.GetValue()) + "</ds:X509IssuerName>\r\n");
			builder.Append("        <ds:X509SerialNumber>" + this.serialNumber.GetValue() + "</ds:X509SerialNumber>\r\n");
			builder.Append("      </CertificateIdentifier>\r\n");
			builder.Append("      <CertificateContentID>\r\n");
			builder.Append("        " + this.contentId.GetValue() + "\r\n");
			builder.Append("      </CertificateContentID>\r\n");
			builder.Append("    </EndEntity>\r\n");
			builder.Append("  </TrustRequest>\r\n");
			string result = builder.GetText();
			return result;
		}

		/// <summary>
		/// Unlike the request builder, this one fills in issuer and serial only when they are
		/// empty. Values parsed from an incoming request are therefore echoed back unchanged.
		/// </summary>
		public string BuildTrustResponseXml(bool reverseDn)
		{
			TextBuilder2 builder = new TextBuilder2();
			this.EnsureCertificateInfo(reverseDn);
			builder.Append("  <TrustResponse>\r\n");
			builder.Append(this.BuildCertStatusXml());
			builder.Append("    <CertificateReference>\r\n");
			builder.Append("      <ds:X509IssuerName>" + System.Security.SecurityElement.Escape(this.issuerName.GetValue()) + "</ds:X509IssuerName>\r\n");
			builder.Append("      <ds:X509SerialNumber>" + System.Security.SecurityElement.Escape(this.serialNumber.GetValue()) + "</ds:X509SerialNumber>\r\n");
			builder.Append("    </CertificateReference>\r\n");
			builder.Append("  </TrustResponse>\r\n");
			string result = builder.GetText();
			return result;
		}

		/// <summary>
		/// Receives only the raw TrustRequest element cut out by CemExchangeDocument, which is why
		/// every path starts at /TrustRequest.
		/// </summary>
		public void ParseTrustRequest(string xml)
		{
			AtomXmlWriter reader = new AtomXmlWriter(null, new object());
			reader.SetBuildDom(true);
			reader.Input(xml);
			this.ParseCertUsage(reader);
			reader.ReadText("/TrustRequest/RespondByDate", this.respondByDate);
			reader.ReadText("/TrustRequest/ResponseURL", this.responseUrl);
			reader.ReadText("/TrustRequest/EndEntity/CertificateIdentifier/X509IssuerName", this.issuerName);
			reader.ReadText("/TrustRequest/EndEntity/CertificateIdentifier/X509SerialNumber", this.serialNumber);
			reader.ReadText("/TrustRequest/EndEntity/CertificateContentID", this.contentId);
		}

		/// <summary>
		/// The rejection reason is read into the same field that BuildCertStatusXml writes out.
		/// </summary>
		public void ParseTrustResponse(string xml)
		{
			AtomXmlWriter reader = new AtomXmlWriter(null, new object());
			reader.SetBuildDom(true);
			reader.Input(xml);
			this.ParseCertStatus(reader);
			reader.ReadText("/TrustResponse/CertificateReference/X509IssuerName", this.issuerName);
			reader.ReadText("/TrustResponse/CertificateReference/X509SerialNumber", this.serialNumber);
			reader.ReadText("/TrustResponse/ReasonForRejection", this.rejectionReason);
		}

		/// <summary>
		/// certUsage is a bit set: 1 tlsClient, 2 tlsServer, 4 keyEncipherment, 8 digitalSignature.
		/// For example, 5 produces the tlsClient and keyEncipherment elements, and the default of
		/// 15 produces all four.
		/// </summary>
		private string BuildCertUsageXml()
		{
			TextBuilder2 builder = new TextBuilder2();
			if ((this.certUsage & 1) == 1)
			{
				builder.Append("    <CertUsage>tlsClient</CertUsage>\r\n");
			}
			if ((this.certUsage & 2) == 2)
			{
				builder.Append("    <CertUsage>tlsServer</CertUsage>\r\n");
			}
			if ((this.certUsage & 4) == 4)
			{
				builder.Append("    <CertUsage>keyEncipherment</CertUsage>\r\n");
			}
			if ((this.certUsage & 8) == 8)
			{
				builder.Append("    <CertUsage>digitalSignature</CertUsage>\r\n");
			}
			string result = builder.GetText();
			return result;
		}

		/// <summary>
		/// Status 0 writes an empty CertStatus element, 1 writes Accepted, and 2 writes Rejected,
		/// plus ReasonForRejection only if a reason is set. Any other value writes nothing.
		/// </summary>
		private string BuildCertStatusXml()
		{
			TextBuilder2 builder = new TextBuilder2();
			if (this.certStatus == 0)
			{
				builder.Append("    <CertStatus></CertStatus>\r\n");
			}
			if (this.certStatus == 1)
			{
				builder.Append("    <CertStatus>Accepted</CertStatus>\r\n");
			}
			if (this.certStatus == 2)
			{
				builder.Append("    <CertStatus>Rejected</CertStatus>\r\n");
				if (this.rejectionReason.GetLength() > 0)
				{
					builder.Append("    <ReasonForRejection>" + this.rejectionReason.GetValue() + "</ReasonForRejection>\r\n");
				}
			}
			string result = builder.GetText();
			return result;
		}

		/// <summary>
		/// certUsage is reset to 0 and then built by OR-ing one flag per recognised CertUsage
		/// child, compared without case. A request with no CertUsage elements therefore yields 0,
		/// not the default 15, and unknown values are ignored.
		/// </summary>
		private void ParseCertUsage(AtomXmlWriter reader)
		{
			string value = "/TrustRequest";
			this.certUsage = 0;
			if (reader.HasXPath(value))
			{
				reader.SetXPath(value);
				int count = reader.ChildCount();
				for (int i = 0; i < count; i++)
				{
					ElementNode node = (ElementNode)reader.GetChildren()[i];
					string left = node.GetName();
					if (StringUtil.EqualsIgnoreCase(left, "CertUsage"))
					{
						string text = node.GetText();
						if (StringUtil.EqualsIgnoreCase(text, "tlsClient"))
						{
							this.certUsage |= 1;
						}
						else if (StringUtil.EqualsIgnoreCase(text, "tlsServer"))
						{
							this.certUsage |= 2;
						}
						else if (StringUtil.EqualsIgnoreCase(text, "keyEncipherment"))
						{
							this.certUsage |= 4;
						}
						else if (StringUtil.EqualsIgnoreCase(text, "digitalSignature"))
						{
							this.certUsage |= 8;
						}
					}
				}
			}
		}

		/// <summary>
		/// Anything other than Accepted or Rejected, including a missing element, leaves certStatus
		/// at 0.
		/// </summary>
		private void ParseCertStatus(AtomXmlWriter reader)
		{
			TextBuilder status = new TextBuilder();
			reader.ReadText("/TrustResponse/CertStatus", status);
			this.certStatus = 0;
			if (status.EqualsText("Accepted"))
			{
				this.certStatus = 1;
			}
			else if (status.EqualsText("Rejected"))
			{
				this.certStatus = 2;
			}
		}

		/// <summary>
		/// Builds a CertificateEntry from the current locator and stores its encoded bytes, its
		/// issuer (passed through NormalizeDn when reverseDn is true) and its serial converted to
		/// decimal. Any failure becomes EdiException 508.
		/// </summary>
		private void LoadCertificateInfo(bool reverseDn)
		{
			try
			{
				CertificateEntry entry = new CertificateEntry(this.storeType, this.store, this.storePassword, this.subject);
				this.certificateBytes = entry.GetEncoded();
				this.issuerName.SetValue(reverseDn ? this.NormalizeDn(entry.GetIssuer()) : entry.GetIssuer());
				this.serialNumber.SetValue(CertificateExchangeItem.HexToDecimalString(entry.GetSerialHex()));
			}
			catch (Exception exception)
			{
				throw new EdiException(508, "Failed to initialize certificate information: " + EdiException.GetMessage(exception));
			}
			// A content id is created only if none exists yet, so an id set by the constructor or
			// read from XML is kept.
			if (this.contentId.GetLength() == 0)
			{
				this.contentId.SetValue(CemExchangeDocument.NewContentId());
			}
		}

		/// <summary>
		/// The CertificateEntry is created lazily and at most once. If both issuer and serial are
		/// already set, the certificate store is never touched.
		/// </summary>
		private void EnsureCertificateInfo(bool reverseDn)
		{
			try
			{
				CertificateEntry entry = null;
				if (this.issuerName.GetLength() == 0)
				{
					entry = new CertificateEntry(this.storeType, this.store, this.storePassword, this.subject);
					this.issuerName.SetValue(reverseDn ? this.NormalizeDn(entry.GetIssuer()) : entry.GetIssuer());
				}
				if (this.serialNumber.GetLength() == 0)
				{
					if (entry == null)
					{
						entry = new CertificateEntry(this.storeType, this.store, this.storePassword, this.subject);
					}
					this.serialNumber.SetValue(CertificateExchangeItem.HexToDecimalString(entry.GetSerialHex()));
				}
			}
			catch (Exception exception)
			{
				throw new EdiException(508, "Failed to initialize certificate information: " + EdiException.GetMessage(exception));
			}
			if (this.contentId.GetLength() == 0)
			{
				this.contentId.SetValue(CemExchangeDocument.NewContentId());
			}
		}

		/// <summary>
		/// Splits the name on commas and then on '=', and rewrites the short attribute names E, S
		/// and T as EMAIL, ST and TITLE. Component order and all other names are kept, for example
		/// "CN=A,E=x" becomes "CN=A,EMAIL=x". A component that does not split into exactly two
		/// pieces is dropped, but its separating comma is still written.
		/// </summary>
		private string NormalizeDn(string dn)
		{
			string[] parts = StringUtil.Split(dn, ",", true, false);
			TextBuilder2 builder = new TextBuilder2();
			for (int i = 0; i < parts.Length; i++)
			{
				if (i > 0)
				{
					builder.Append(",");
				}
				string[] pair = StringUtil.Split(parts[i], "=", true, false);
				if (pair.Length == 2)
				{
					string text = pair[0].Trim().ToUpper(CultureInfo.InvariantCulture);
					if (text.Equals("E"))
					{
						builder.Append("EMAIL");
					}
					else if (text.Equals("S"))
					{
						builder.Append("ST");
					}
					else if (text.Equals("T"))
					{
						builder.Append("TITLE");
					}
					else
					{
						builder.Append(pair[0]);
					}
					builder.Append("=");
					builder.Append(pair[1]);
				}
			}
			string result = builder.GetText();
			return result;
		}

		/// <summary>
		/// Hex strings shorter than 16 characters are parsed as a long. Longer ones are converted
		/// byte by byte into a BigNumber, so that a value such as "FFFFFFFFFFFFFFFF" yields
		/// 18446744073709551615.
		/// </summary>
		public static string HexToDecimalString(string hex)
		{
			string result;
			try
			{
				if (hex.Length < 16)
				{
					result = "" + StringUtil.ParseHexLong(hex);
				}
				else
				{
					// An odd length is padded with a leading zero so that the string splits into
					// whole bytes. For example, "ABC" becomes "0ABC", which gives the bytes 0A and
					// BC.
					if (hex.Length % 2 != 0)
					{
						hex = "0" + hex;
					}
					ByteBuffer2 buffer = new ByteBuffer2();
					byte[] bytes = new byte[1];
					// Pairs are taken from the end, so the buffer holds the bytes least
					// significant first. The loop below reverses them into big-endian order after
					// a leading zero byte.
					while (hex.Length > 0)
					{
						string s = StringUtil.SubstringFrom(hex, hex.Length - 2);
						hex = StringUtil.SubstringRange(hex, 0, hex.Length - 2);
						bytes[0] = (byte)StringUtil.ParseHex(s);
						buffer.Append(bytes);
					}
					bytes = new byte[buffer.Size() + 1];
					bytes[0] = 0;
					for (int i = 1; i < bytes.Length; i++)
					{
						bytes[i] = buffer.ByteAt(buffer.Size() - i);
					}
					result = new BigNumber(bytes) + "";
				}
			}
			catch (Exception)
			{
				// hex is shortened inside the loop, so for a long input the message shows only the
				// part not yet consumed when the failure happened.
				throw new EdiException(508, "Failed to convert hex string to decimal string (hex=" + hex + ").");
			}
			return result;
		}

		/// <summary>
		/// Trims both values and left-pads the shorter one with zeros, then compares without case.
		/// For example, "0123" and "123" match.
		/// </summary>
		private bool SerialNumbersMatch(string first, string second)
		{
			first = first.Trim();
			second = second.Trim();
			while (first.Length < second.Length)
			{
				first = "0" + first;
			}
			while (second.Length < first.Length)
			{
				second = "0" + second;
			}
			bool result = StringUtil.EqualsIgnoreCase(first, second);
			return result;
		}

		/// <summary>
		/// The two names must have the same number of components. Each component of the first needs
		/// a component in the second with an equal value (case-sensitive) and an equivalent
		/// attribute name. Component order does not matter.
		/// </summary>
		private bool DistinguishedNamesMatch(string first, string second)
		{
			string[] firstParts = StringUtil.Split(first, ",", true, false);
			string[] secondParts = StringUtil.Split(second, ",", true, false);
			bool result;
			if (firstParts.Length != secondParts.Length)
			{
				result = false;
			}
			else
			{
				string[] firstNames = new string[firstParts.Length];
				string[] firstValues = new string[firstParts.Length];
				string[] secondNames = new string[secondParts.Length];
				string[] secondValues = new string[secondParts.Length];
				for (int i = 0; i < firstParts.Length; i++)
				{
					string[] pair = StringUtil.Split(firstParts[i], "=", true, false);
					firstNames[i] = pair[0];
					firstValues[i] = pair[1];
				}
				for (int j = 0; j < secondParts.Length; j++)
				{
					string[] pair = StringUtil.Split(secondParts[j], "=", true, false);
					secondNames[j] = pair[0];
					secondValues[j] = pair[1];
				}
				for (int j = 0; j < firstParts.Length; j++)
				{
					bool matched = false;
					for (int k = 0; k < secondParts.Length; k++)
					{
						if (firstValues[j].Equals(secondValues[k]) && CertificateExchangeItem.AttributeNamesMatch(firstNames[j], secondNames[k]))
						{
							matched = true;
							break;
						}
					}
					if (!matched)
					{
						return false;
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Compares attribute names without case, and treats E/EMAIL, S/ST and T/TITLE as equal in
		/// either direction.
		/// </summary>
		private static bool AttributeNamesMatch(string first, string second)
		{
			first = first.ToUpper(CultureInfo.InvariantCulture);
			second = second.ToUpper(CultureInfo.InvariantCulture);
			bool result;
			if (first.Equals(second))
			{
				result = true;
			}
			else if (first.Equals("EMAIL") && second.Equals("E"))
			{
				result = true;
			}
			else if (first.Equals("E") && second.Equals("EMAIL"))
			{
				result = true;
			}
			else if (first.Equals("S") && second.Equals("ST"))
			{
				result = true;
			}
			else if (first.Equals("ST") && second.Equals("S"))
			{
				result = true;
			}
			else if (first.Equals("T") && second.Equals("TITLE"))
			{
				result = true;
			}
			else if (first.Equals("TITLE") && second.Equals("T"))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Reports failure by returning false instead of throwing. The stream is closed in both
		/// paths, and errors during that close are ignored.
		/// </summary>
		private bool WriteFile(string path, byte[] data)
		{
			FileOutputStream output = null;
			bool result;
			try
			{
				output = new FileOutputStream(path);
				output.Write(data);
				output.Flush();
				output.Close();
				output = null;
				result = true;
			}
			catch (Exception)
			{
				if (output != null)
				{
					try
					{
						output.Close();
						output = null;
					}
					catch (Exception)
					{
					}
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Copies the identifying, status and locator fields into a new item. The content id
		/// generated by that item's constructor is overwritten, and store is duplicated with
		/// CopyBytes. certificateBytes is not copied, so it keeps the new item's empty default. If
		/// any step throws, base.Clone is returned instead.
		/// </summary>
		public override object Clone()
		{
			object result;
			try
			{
				CertificateExchangeItem copy = new CertificateExchangeItem();
				copy.issuerName.SetValue(this.issuerName.GetValue());
				copy.serialNumber.SetValue(this.serialNumber.GetValue());
				copy.contentId.SetValue(this.contentId.GetValue());
				copy.respondByDate.SetValue(this.respondByDate.GetValue());
				copy.responseUrl.SetValue(this.responseUrl.GetValue());
				copy.rejectionReason.SetValue(this.rejectionReason.GetValue());
				copy.certUsage = this.certUsage;
				copy.certStatus = this.certStatus;
				copy.storeType = this.storeType;
				copy.store = StringUtil.CopyBytes(this.store);
				copy.storePassword = this.storePassword;
				copy.subject = this.subject;
				result = copy;
			}
			catch (Exception)
			{
				result = base.Clone();
			}
			return result;
		}

		private TextBuilder issuerName = new TextBuilder();

		private TextBuilder serialNumber = new TextBuilder();

		private byte[] certificateBytes = new byte[0];

		private TextBuilder contentId = new TextBuilder();

		private TextBuilder respondByDate = new TextBuilder();

		private TextBuilder responseUrl = new TextBuilder();

		/// <summary>
		/// The default of 15 sets all four usage flags.
		/// </summary>
		private int certUsage = 15;

		/// <summary>
		/// 0 means no status, 1 Accepted, 2 Rejected.
		/// </summary>
		private int certStatus = 0;

		private TextBuilder rejectionReason = new TextBuilder();

		/// <summary>
		/// storeType, store, storePassword and subject are always passed together to build a
		/// CertificateEntry. LoadFromP7b replaces them after a successful export.
		/// </summary>
		private int storeType = 0;

		private byte[] store = StringUtil.ToBytes("MY");

		private string storePassword = "";

		private string subject = "";
	}

	/// <summary>
	/// One certificate exchange message: the request id, the partner name, the origination text and
	/// the list of trust items. It can be built as request or response XML, or filled by parsing
	/// either kind.
	/// </summary>
	internal sealed class CemExchangeDocument
	{
		/// <summary>
		/// The id is generated once and then kept, so every document built from this instance
		/// carries the same requestId.
		/// </summary>
		public string GetOrCreateRequestId()
		{
			if (this.requestId.GetLength() == 0)
			{
				this.requestId.SetValue(CemExchangeDocument.NewContentId());
			}
			string result = this.requestId.GetValue();
			return result;
		}

		public NodeList GetTrustItems()
		{
			NodeList result = this.trustItems;
			return result;
		}

		public bool GetReverseIssuerDn()
		{
			bool result = this.reverseIssuerDn;
			return result;
		}

		public void SetPartnerName(string name)
		{
			this.partnerName.SetValue(name);
		}

		public void SetReverseIssuerDn(bool value)
		{
			this.reverseIssuerDn = value;
		}

		/// <summary>
		/// Each item rebuilds its certificate info while it is written, so building the request can
		/// throw EdiException 508 for any item whose store cannot be read.
		/// </summary>
		public string BuildRequestXml()
		{
			TextBuilder2 builder = new TextBuilder2();
			builder.Append("<?xml version=\"1.0\" standalone=\"yes\"?>\r\n");
			builder.Append("<EDIINTCertificateExchangeRequest\r\n");
			builder.Append("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
			builder.Append("   xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"\r\n");
			builder.Append("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
			builder.Append("   requestId=\"" + System.Security.SecurityElement.Escape(this.GetOrCreateRequestId()) + "\">\r\n");
			builder.Append("  <TradingPartnerInfo>\r\n");
			builder.Append("    <Name qualifier=\"AS2\">" + System.Security.SecurityElement.Escape(this.partnerName.GetValue()) + "</Name>\r\n");
			builder.Append("    <MessageOriginated>\r\n");
			builder.Append("      " + this.GetMessageOriginated() + "\r\n");
			builder.Append("    </MessageOriginated>\r\n");
			builder.Append("  </TradingPartnerInfo>\r\n");
			for (int i = 0; i < this.trustItems.Count; i++)
			{
				builder.Append(((CertificateExchangeItem)this.trustItems[i]).BuildTrustRequestXml(this.reverseIssuerDn));
			}
			builder.Append("</EDIINTCertificateExchangeRequest>");
			string result = builder.GetText();
			return result;
		}

		/// <summary>
		/// Follows the same layout as the request. It differs in the declaration, the root name,
		/// the TrustResponse items and a trailing CRLF.
		/// </summary>
		public string BuildResponseXml()
		{
			TextBuilder2 builder = new TextBuilder2();
			builder.Append("<?xml version=\"1.0\"?>\r\n");
			builder.Append("<EDIINTCertificateExchangeResponse\r\n");
			builder.Append("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
			builder.Append("   xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"\r\n");
			builder.Append("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
			builder.Append("   requestId=\"" + System.Security.SecurityElement.Escape(this.GetOrCreateRequestId()) + "\">\r\n");
			builder.Append("  <TradingPartnerInfo>\r\n");
			builder.Append("    <Name qualifier=\"AS2\">" + System.Security.SecurityElement.Escape(this.partnerName.GetValue()) + "</Name>\r\n");
			builder.Append("    <MessageOriginated>\r\n");
			builder.Append("      " + this.GetMessageOriginated() + "\r\n");
			builder.Append("    </MessageOriginated>\r\n");
			builder.Append("  </TradingPartnerInfo>\r\n");
			for (int i = 0; i < this.trustItems.Count; i++)
			{
				builder.Append(((CertificateExchangeItem)this.trustItems[i]).BuildTrustResponseXml(this.reverseIssuerDn));
			}
			builder.Append("</EDIINTCertificateExchangeResponse>\r\n");
			string result = builder.GetText();
			return result;
		}

		/// <summary>
		/// Returns 1 for a request document, 2 for a response, and 0 if neither root is present.
		/// Parsed items are appended to trustItems without clearing earlier ones.
		/// </summary>
		public int ParseDocument(string xml)
		{
			AtomXmlWriter reader = new AtomXmlWriter(null, new object());
			reader.SetBuildDom(true);
			reader.Input(xml);
			int result;
			if (reader.HasXPath("/EDIINTCertificateExchangeRequest"))
			{
				this.ParseRequestDocument(reader);
				result = 1;
			}
			else if (reader.HasXPath("/EDIINTCertificateExchangeResponse"))
			{
				this.ParseResponseDocument(reader);
				result = 2;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// One leading '&lt;' and one trailing '&gt;' are removed before the content id is compared
		/// without case. Only the first matching item receives the data. If none matches, an
		/// EdiException is thrown.
		/// </summary>
		public void AttachCertificate(string contentId, byte[] data, string path)
		{
			if (contentId.StartsWith("<", StringComparison.Ordinal))
			{
				contentId = StringUtil.SubstringFrom(contentId, 1);
			}
			if (contentId.EndsWith(">", StringComparison.Ordinal))
			{
				contentId = StringUtil.SubstringRange(contentId, 0, contentId.Length - 1);
			}
			for (int i = 0; i < this.trustItems.Count; i++)
			{
				CertificateExchangeItem item = (CertificateExchangeItem)this.trustItems[i];
				if (StringUtil.EqualsIgnoreCase(contentId, item.GetContentId()))
				{
					item.LoadFromP7b(data, path);
					return;
				}
			}
			throw new EdiException(508, "CEM Error: The certificate's ContentId cannot be found in the CEM XML. ContentId=" + contentId);
		}

		/// <summary>
		/// Each TrustRequest child is cut out as raw XML and parsed by a new item created with
		/// createContentId false, so its content id comes only from the document.
		/// </summary>
		private void ParseRequestDocument(AtomXmlWriter reader)
		{
			reader.ReadAttribute("/EDIINTCertificateExchangeRequest", "requestId", this.requestId);
			reader.ReadText("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/Name", this.partnerName);
			reader.ReadText("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/MessageOriginated", this.messageOriginated);
			string value = "/EDIINTCertificateExchangeRequest";
			if (reader.HasXPath(value))
			{
				reader.SetXPath(value);
				int count = reader.ChildCount();
				for (int i = 0; i < count; i++)
				{
					ElementNode node = (ElementNode)reader.GetChildren()[i];
					string left = node.GetName();
					if (StringUtil.EqualsIgnoreCase(left, "TrustRequest"))
					{
						string name = reader.GetRawXml(node.StartIndex, node.EndIndex);
						this.trustItems.Add(new CertificateExchangeItem(false));
						CertificateExchangeItem item = (CertificateExchangeItem)this.trustItems[this.trustItems.Count - 1];
						item.ParseTrustRequest(name);
					}
				}
			}
		}

		/// <summary>
		/// The response counterpart of ParseRequestDocument: each TrustResponse child becomes a new
		/// item parsed with ParseTrustResponse.
		/// </summary>
		private void ParseResponseDocument(AtomXmlWriter reader)
		{
			reader.ReadAttribute("/EDIINTCertificateExchangeResponse", "requestId", this.requestId);
			reader.ReadText("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/Name", this.partnerName);
			reader.ReadText("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/MessageOriginated", this.messageOriginated);
			string value = "/EDIINTCertificateExchangeResponse";
			if (reader.HasXPath(value))
			{
				reader.SetXPath(value);
				int count = reader.ChildCount();
				for (int i = 0; i < count; i++)
				{
					ElementNode node = (ElementNode)reader.GetChildren()[i];
					string left = node.GetName();
					if (StringUtil.EqualsIgnoreCase(left, "TrustResponse"))
					{
						string name = reader.GetRawXml(node.StartIndex, node.EndIndex);
						this.trustItems.Add(new CertificateExchangeItem(false));
						CertificateExchangeItem item = (CertificateExchangeItem)this.trustItems[this.trustItems.Count - 1];
						item.ParseTrustResponse(name);
					}
				}
			}
		}

		/// <summary>
		/// The origination text is created from MessageOriginator once and cached. Parsed documents
		/// keep the value that was read, so later builds repeat it.
		/// </summary>
		private string GetMessageOriginated()
		{
			string result;
			if (this.messageOriginated.GetLength() == 0)
			{
				MessageOriginator originator = new MessageOriginator();
				string value = originator.GetPrefix("") + originator.GetSuffix();
				this.messageOriginated.SetValue(value);
				result = this.messageOriginated.GetValue();
			}
			else
			{
				result = this.messageOriginated.GetValue();
			}
			return result;
		}

		/// <summary>
		/// Supplies both request ids and certificate content ids.
		/// </summary>
		public static string NewContentId()
		{
			string result = StringUtil.NewId();
			return result;
		}

		private TextBuilder requestId = new TextBuilder();

		private TextBuilder partnerName = new TextBuilder();

		private TextBuilder messageOriginated = new TextBuilder();

		private NodeList trustItems = new NodeList();

		/// <summary>
		/// Defaults to true and is passed to every item while XML is built, where it decides
		/// whether issuer names go through NormalizeDn.
		/// </summary>
		private bool reverseIssuerDn = true;
	}
}
