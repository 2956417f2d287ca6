using System;
using System.Globalization;
using System.IO;

namespace NetSuiteConnector
{
/// <summary>  Sends EDI documents to a destination system through GISB.  
/// </summary>
/// <remarks>   Sends EDI documents to a destination system through GISB.
/// </remarks>
	internal sealed class GisbSender:SenderBase,ISenderContext,IReceiptEvents
	{
		/// <summary>
		/// The owner gets events and receipt events only if it implements the matching interfaces;
		/// otherwise those notifications are dropped.
		/// </summary>
		public GisbSender(System.Object owner, System.Object context):base(owner, context)
		{
			if (owner is IGisbEvents)
			{
				this.events = (IGisbEvents) owner;
			}
			if (owner is IReceiptEvents)
			{
				this.receiptEvents = (IReceiptEvents) owner;
			}
			this.pgp = new PgpMessageHelper(this, context);
			this.NZ("1.1");
			this.Nu("IPWorks EDI GISBSender Component - www.edi-components.example");
			this.Log = new LogSink(this);
			this.Log.s("%Timestamp%-sent");
		}
		
		/// <summary>
		/// Resets all settings to the same defaults as the field initialisers.
		/// </summary>
		public override void XB()
		{
			base.Bz();
			this.ediData = new EdiData();
			this.ediData.r("X12");
			this.DataFrom = "";
			this.DataTo = "";
			this.ProtocolVersion = "1.6";
			this.ReceiptTo = "";
			this.ReceiptSecurity = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
			this.ReceiptReportType = "gisb-acknowledgement-receipt";
			this.Subject = ("");
			this.ResponseData = new byte[0];
			this.SignatureContentType = "";
			this.receivedHeaders = "";
			this.SignRequests = false;
			this.EncryptRequests = false;
			this.TransactionId = "";
			this.processingHeader = "";
			this.logOptions = "status,errors";
			this.formFields.Clear();
			this.headerNames.Clear();
			this.headerValues.Clear();
		}
		
		/// <summary>
		/// Reads a named setting when J() is true and writes it otherwise; names not handled here
		/// go to the base class.
		/// </summary>
		protected internal override System.String ID(SyncSource ov)
		{
			if (ov.d("DontQuoteBoundary"))
			{
				if (ov.J())
					return System.Convert.ToString(this.dontQuoteBoundary);
				else
				{
					// The boundary and blank-line options are also copied to the PGP helper so
					// that it builds MIME the same way.
					this.dontQuoteBoundary = ov.s();
					this.pgp.r(this.dontQuoteBoundary);
				}
			}
			else if (ov.d("AllowBlankLineBeforeHeaders"))
			{
				if (ov.J())
					return System.Convert.ToString(this.allowBlankLineBeforeHeaders);
				else
				{
					this.allowBlankLineBeforeHeaders = ov.s();
					this.pgp.T(this.allowBlankLineBeforeHeaders);
				}
			}
			else if (ov.d("DontFoldHeaders"))
			{
				if (ov.J())
					return System.Convert.ToString(this.dontFoldHeaders);
				else
					this.dontFoldHeaders = ov.s();
			}
			else if (ov.d("ExtractResponse"))
			{
				if (ov.J())
					return System.Convert.ToString(this.extractResponse);
				else
					this.extractResponse = ov.s();
			}
			else if (ov.d("ContentType"))
			{
				if (ov.J())
					return this.payloadContentType;
				else
					this.payloadContentType = ov.H();
			}
			else if (ov.d("EncryptHeaders"))
			{
				if (ov.J())
					return System.Convert.ToString(this.pgp.kDz());
				else
				{
					this.pgp.p(ov.s());
				}
			}
			else if (ov.d("AuthScheme"))
			{
				if (ov.J())
					return System.Convert.ToString(this.mH());
				else
				{
					this.Nv(ov.b());
				}
			}
			else if (ov.d("Password"))
			{
				if (ov.J())
					return UD();
				else
					this.XF(ov.x());
			}
			else if (ov.d("User"))
			{
				if (ov.J())
					return Ua();
				else
					this.Xn(ov.x());
			}
			else if (ov.d("LogFilename"))
			{
				if (ov.J())
					return GetLogFilename();
				else
					this.SetLogFilename(ov.x());
			}
			else if (ov.d("ContentTypeInReceiptPayload"))
			{
				if (ov.J())
					return System.Convert.ToString(this.contentTypeInReceiptPayload);
				else
					this.contentTypeInReceiptPayload = ov.s();
			}
			else if (ov.d("SignHeaders"))
			{
				if (ov.J())
					return System.Convert.ToString(this.pgp.kmW());
				else
				{
					this.pgp.i(ov.s());
				}
			}
			else if (ov.d("VerifyHeaders"))
			{
				if (ov.J())
					return System.Convert.ToString(this.pgp.kmL());
				else
				{
					this.pgp.G(ov.s());
				}
			}
			else if (ov.d("PGPProvider"))
			{
				if (ov.J())
					return System.Convert.ToString(this.GetPgpProvider());
				else
				{
					this.SetPgpProvider(ov.H());
				}
			}
			else if (ov.d("PGPProviderType"))
			{
				if (ov.J())
					return System.Convert.ToString(this.pgp.kmY());
				else
				{
					this.pgp.N(ov.b());
				}
			}
			else if (ov.d("PGPCombineSignAndEncrypt"))
			{
				if (ov.J())
					return System.Convert.ToString(this.combineSignAndEncrypt);
				else
					this.combineSignAndEncrypt = ov.s();
			}
			else if (ov.d("ValidatePGPParams"))
			{
				if (ov.J())
					return System.Convert.ToString(this.pgp.kmk());
				else
				{
					this.pgp.e(ov.s());
				}
			}
			else if (ov.d("LogLevel"))
			{
				if (ov.J())
					return System.Convert.ToString(this.Xh());
				else
				{
					this.Ij(ov.b());
				}
			}
			else if (ov.d("AllowOldPacketType"))
			{
				if (ov.J())
					return System.Convert.ToString(this.pgp.kma());
				else
				{
					this.pgp.u(ov.s());
				}
			}
			else if (ov.d("ForceV3Signature"))
			{
				if (ov.J())
					return System.Convert.ToString(this.pgp.kmD());
				else
				{
					this.pgp.b(ov.s());
				}
			}
			else if (ov.d("PostToFile"))
			{
				// Action settings only act when set; reading them returns "".
				if (ov.J())
					return "";
				else
				{
					this.PostToFile(ov.H());
				}
			}
			else if (ov.d("LogOptions"))
			{
				if (ov.J())
					return this.GetLogOptions();
				else
				{
					// Log options are lowercased so they match the lowercase type names checked by
					// IsLogEnabled.
					this.SetLogOptions(ov.H().ToLower(CultureInfo.InvariantCulture));
				}
			}
			else if (ov.d("IncludeHeaders"))
			{
				if (ov.J())
					return includeHeaders ? "True" : "False";
				else
				{
					this.includeHeaders = ov.s();
				}
			}
			else if (ov.d("MessageHeaders") && ov.J())
			{
				return this.messageHeaders;
			}
			else if (ov.d("ProcessReceiptFile"))
			{
				if (ov.J())
					return "";
				else
				{
					// The receipt file is loaded and then checked right away, so any error
					// surfaces from this setter.
					this.LoadReceiptFile(ov.H()); ParseReceipt();
				}
			}
			else if (ov.d("IncludeMIMEHeadersForPayload"))
			{
				if (ov.J())
					return System.Convert.ToString(this.pgp.kDU());
				else
				{
					this.pgp.d(ov.s());
				}
			}
			else
			{
				return base.ID(ov);
			}
			// Every handled setter returns "".
			return "";
		}
		
		/// <summary>  Sets which mechanism to use to log incoming and outgoing data into separate individual files, suffixed with '.log'.  
		/// </summary>
		/// <remarks>Sets which mechanism to use to log incoming and outgoing data into separate individual files, suffixed with '.log'.</remarks>
		public System.String GetLogOptions()
		{
			System.String retVal_Renamed = this.logOptions;
			return retVal_Renamed;
		}
		/// <summary>  Sets which mechanism to use to log incoming and outgoing data into separate individual files, suffixed with '.log'.  
		/// </summary>
		/// <remarks>Sets which mechanism to use to log incoming and outgoing data into separate individual files, suffixed with '.log'.</remarks>
		public void  SetLogOptions(System.String value)
		{
			this.logOptions = value;
		}
		
		/// <summary>Tells whether the specified log type is enabled.</summary>
		protected internal bool IsLogEnabled(System.String strLogType)
		{
			// This is a plain substring test, so "all" anywhere in the options enables every log
			// type. For example, "status,errors" enables "status" but not "payload".
			return this.logOptions.IndexOf(LogAll, System.StringComparison.Ordinal) != - 1 || (this.logOptions.IndexOf(strLogType, System.StringComparison.Ordinal) != - 1);
		}
		
		/// <summary>  Identifies the system that is sending the EDI documents (a network address or any other identifier)  
		/// </summary>
		/// <remarks>Identifies the system that is sending the EDI documents (a network address or any other identifier)</remarks>
		public System.String GetDataFrom()
		{
			System.String retVal_Renamed = this.DataFrom;
			return retVal_Renamed;
		}
		/// <summary>  Identifies the system that is sending the EDI documents (a network address or any other identifier)  
		/// </summary>
		/// <remarks>Identifies the system that is sending the EDI documents (a network address or any other identifier)</remarks>
		public void  SetDataFrom(System.String value)
		{
			this.DataFrom = value;
		}
		
		/// <summary>  Identifies the system that will be receiving the EDI documents (a network address or any other identifier)  
		/// </summary>
		/// <remarks>Identifies the system that will be receiving the EDI documents (a network address or any other identifier)</remarks>
		public System.String GetDataTo()
		{
			System.String retVal_Renamed = this.DataTo;
			return retVal_Renamed;
		}
		/// <summary>  Identifies the system that will be receiving the EDI documents (a network address or any other identifier)  
		/// </summary>
		/// <remarks>Identifies the system that will be receiving the EDI documents (a network address or any other identifier)</remarks>
		public void  SetDataTo(System.String value)
		{
			this.DataTo = value;
		}
		
		/// <summary>Provider of the PGP implementation to use.</summary>
		public System.String GetPgpProvider()
		{
			System.String retVal_Renamed = this.pgp.kmm();
			return retVal_Renamed;
		}
		/// <summary>Provider of the PGP implementation to use.</summary>
		public void  SetPgpProvider(System.String value)
		{
			this.pgp.K(value);
		}
		
		/// <summary>  Specifies the GISB Protocol version to be used when creating headers in send-edi request.  
		/// </summary>
		/// <remarks>Specifies the GISB Protocol version to be used when creating headers in send-edi request.</remarks>
		public void  SetProtocolVersion(System.String value)
		{
			this.ProtocolVersion = value;
		}
		
		/// <summary>  Indicates if the data request should be encrypted to the destination system.  
		/// </summary>
		/// <remarks>Indicates if the data request should be encrypted to the destination system.</remarks>
		public void  SetEncryptRequests(bool value)
		{
			this.EncryptRequests = value;
		}
		
		/// <summary>  Indicates if the data request should be signed by the originating system.  
		/// </summary>
		/// <remarks>Indicates if the data request should be signed by the originating system.</remarks>
		public void  SetSignRequests(bool value)
		{
			this.SignRequests = value;
		}
		
		/// <summary>Directory in which the log files are written.</summary>
		public System.String GetLogDirectory()
		{
			System.String retVal_Renamed = this.Log.O();
			return retVal_Renamed;
		}
		/// <summary>Directory in which the log files are written.</summary>
		public void  SetLogDirectory(System.String value)
		{
			this.Log.J(value);
		}
		
		/// <summary>  A comma delimited list of values on how the object must be secured.  
		/// </summary>
		/// <remarks>A comma delimited list of values on how the object must be secured.</remarks>
		public void  SetReceiptSecurity(System.String value)
		{
			this.ReceiptSecurity = value;
		}
		
		/// <summary>  Address that acknowledgment should be mailed to.  
		/// </summary>
		/// <remarks>Address that acknowledgment should be mailed to.</remarks>
		public void  SetReceiptTo(System.String value)
		{
			this.ReceiptTo = value;
		}
		
		/// <summary>Type of acknowledgement (receipt) to require from the receiving end.</summary>
		public void  SetReceiptReportType(System.String value)
		{
			this.ReceiptReportType = value;
		}
		
		public void  SetProcessingHeader(System.String value)
		{
			this.processingHeader = value;
		}
		
		/// <summary>Name of the file to be used for logging incoming and outgoing data.</summary>
		public System.String GetLogFilename()
		{
			System.String retVal_Renamed = this.Log.J();
			return retVal_Renamed;
		}
		/// <summary>Name of the file to be used for logging incoming and outgoing data.</summary>
		public void  SetLogFilename(System.String value)
		{
			this.Log.s(value);
		}

		/// <summary>level of log, when >0, specific data is logged; the higher the level the more is logged</summary>

		public override int Xh()
		{
			int retVal_Renamed = this.pgp.kDI();
			return retVal_Renamed;
		}
		/// <summary>level of log, when >0, specific data is logged; the higher the level the more is logged</summary>

		public override void Ij(int value)
		{
			this.pgp.w(value);
		}
		
		public void  SetPgpPayload(byte[] value)
		{
			this.pgp.O(value);
		}
		
		public void  SetPgpKeyData(byte[] value)
		{
			this.pgp.l(value);
		}
		
		public override void  cB(int errorCode, System.String description)
		{
			if (events != null)
				events.hI(errorCode, description);
		}
		
		public override void  gY(int HTTPVersion, System.String StatusCode)
		{
			if (events != null)
				events.hX(HTTPVersion, StatusCode);
		}
		
		public override void  R(int Debuglevel, System.String Message)
		{
			if (events != null)
				events.hB(Debuglevel, Message);
		}
		
		public override void  cR(System.String Direction, System.String Message)
		{
			if (events != null)
				events.hU(Direction, Message);
		}
		
		public override void  j(System.String Message)
		{
			if (events != null)
				events.j(Message);
		}
		
		public override void  Y(byte[] respBody, System.String respStatusLine, System.String respStatus, System.String responseContentType, bool[] cancel)
		{
			if (events != null)
				events.Y(respBody, respStatusLine, respStatus, responseContentType, cancel);
		}
		
		public override void  g(int Direction)
		{
			base.g(Direction);
			// Direction 0 is the outgoing request. A copy goes to the log when status logging is
			// on and to requestCopy when it exists.
			if (Direction == 0)
			{
				try
				{
					if (this.IsLogEnabled(LogStatus))
					{
						this.Log.u(".log", "---BEGIN REQUEST---\r\n");
						this.Log.C(".log", this.eip);
					}
					if (this.requestCopy != null)
						this.requestCopy.A(this.eip);
				}
				catch (System.Exception e)
				{
				}
			}
		}
		
		public override void  c(int Direction)
		{
			if (!this.IsLogEnabled(LogStatus))
				return ;
			try
			{
				if (Direction == 0)
				{
					this.Log.u(".log", "\r\n---END REQUEST---\r\n---BEGIN RESPONSE---\r\n");
				}
				else
				{
					// With ExtractResponse on, the response is logged here from its parts;
					// otherwise the raw headers are logged in cU.
					if (this.extractResponse)
					{
						this.Log.u(".log", this.mT());
						this.Log.u(".log", "\r\n");
						this.Log.u(".log", this.Nm());
						this.Log.u(".log", "\r\n");
						this.Log.C(".log", this.NX());
					}
				}
			}
			catch (System.Exception e)
			{
			}
		}
		
		public override void  k(int direction, long currentBytes, int percentComplete, byte[] bytesCompleted)
		{
			if (events != null)
				events.DP(direction, currentBytes, percentComplete, bytesCompleted);
		}
		
		public override void  cU(byte[] ResponseHeaders, bool Data)
		{
			if (this.responseCopy != null)
			{
				this.responseCopy.A(ResponseHeaders);
				if (Data)
				{
					this.responseCopy.A(this.YE());
				}
			}
			// This raw logging is skipped when ExtractResponse is on, so the response is not
			// logged twice.
			if (!this.extractResponse && this.IsLogEnabled(LogStatus))
			{
				try
				{
					this.Log.C(".log", ResponseHeaders);
					if (Data)
					{
						this.Log.C(".log", this.YE());
					}
				}
				catch (System.Exception e)
				{
				}
			}
			base.cU(ResponseHeaders, Data);
		}
		
		public override void  cz(int Direction, byte[] Message)
		{
			if (this.requestCopy != null)
				this.requestCopy.A(Message);
			if (this.IsLogEnabled(LogStatus))
			{
				try
				{
					this.Log.C(".log", Message);
				}
				catch (System.Exception e)
				{
				}
			}
			base.cz(Direction, Message);
		}
		
		public  void  NotifyOutput(System.String resp, byte[] bytes)
		{
			if (events != null)
				events.hz(resp, bytes);
		}
		
		public  void  WriteLogLine(System.String Message)
		{
			if (this.receiptEvents != null)
				this.receiptEvents.WriteLogLine(Message);
			if (!this.IsLogEnabled(LogStatus))
			{
				return ;
			}
			// The receipt owner gets every line, but the log file gets it only when status logging
			// is on.
			this.Log.u(".log", (Message + Buffers.O));
		}
		
		public  void  NotifyReceiptHeaders(System.String EventName, System.String QueryName, System.String[] QueryValues)
		{
			if (this.receiptEvents != null)
				this.receiptEvents.NotifyReceiptHeaders(EventName, QueryName, QueryValues);
		}
		
		public  void  NotifyReceiptLine(System.String EventName, System.String QueryName)
		{
			if (this.receiptEvents != null)
				this.receiptEvents.NotifyReceiptLine(EventName, QueryName);
		}
		
		public  void  NotifyReceiptStatus(System.String EventName, System.String QueryName, System.String QueryValue)
		{
			if (this.receiptEvents != null)
				this.receiptEvents.NotifyReceiptStatus(EventName, QueryName, QueryValue);
		}
		
		public  void  NotifyReceiptCount(System.String EventName, int QueryCount)
		{
			if (this.receiptEvents != null)
				this.receiptEvents.NotifyReceiptCount(EventName, QueryCount);
		}
		
		public  void  NotifyReceiptChunk(long Context, int BufferLength, int BytesRead, bool[] Cancel)
		{
			if (this.receiptEvents != null)
				this.receiptEvents.NotifyReceiptChunk(Context, BufferLength, BytesRead, Cancel);
		}
		
		private IGisbEvents events;
		private IReceiptEvents receiptEvents;
		public EdiData ediData = new EdiData();
		public System.String DataFrom = "";
		public System.String DataTo = "";
		public System.String ProtocolVersion = "1.6";
		public System.String ReceiptTo = "";
		public System.String ReceiptReportType = "gisb-acknowledgement-receipt";
		public System.String ReceiptSecurity = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
		public System.String Subject = "";
		public System.String SignatureContentType = "";
		public byte[] ResponseData = Buffers.D;
		public bool SignRequests = false;
		public bool EncryptRequests = false;
		public System.String TransactionId = "";
		public System.String RequestStatus = "";
		protected internal LogSink Log = null;
		private System.String logOptions = "status,errors";
		public System.String receivedHeaders = "";
		private bool dontQuoteBoundary = false;
		private bool allowBlankLineBeforeHeaders = false;
		private bool dontFoldHeaders = false;
		private bool extractResponse = false;
		private ObjectList formFields = new ObjectList();
		private ObjectList headerNames = new ObjectList();
		private ObjectList headerValues = new ObjectList();
		public System.String processingHeader = "";
		protected internal System.String errorLog = "";
		private PgpMessageHelper pgp = null;
		private System.String payloadContentType = "";
		private bool contentTypeInReceiptPayload = false;
		private bool combineSignAndEncrypt = false;
		private bool includeHeaders = true;
		private System.String messageHeaders = "";
		private ByteBuffer requestCopy = null;
		private ByteBuffer responseCopy = null;
		private static System.String LogAll = "all";
		private static System.String LogStatus = "status";
		private static System.String LogErrors = "errors";
		private static System.String LogRequest = "request";
		private static System.String LogPayload = "payload";
		private static System.String LogReceipt = "receipt";
		private ObjectList partNames = null;
		private ObjectList partValues = null;
		protected internal byte[] postBody = null;
		
		/// <summary>returns index of header found; -1 if not found</summary>
		public int IndexOfRequestHeader(System.String respHeaderName)
		{
			for (int i = 0; i < this.headerNames.Count; i++)
			{
				if (EdiText.ue(respHeaderName, (System.String) headerNames[i]))
				{
					return i;
				}
			}
			return -1;
		}
		
		private void  ApplyRequestHeaders()
		{
			int index;
			if ((index = this.IndexOfRequestHeader("Accept")) != - 1)
				this.Nb((System.String) headerValues[index]);
			if ((index = this.IndexOfRequestHeader("From")) != - 1)
				this.NG((System.String) headerValues[index]);
			if ((index = this.IndexOfRequestHeader("Referer")) != - 1)
				this.NJ((System.String) headerValues[index]);
			if ((index = this.IndexOfRequestHeader("Pragma")) != - 1)
				this.Nm((System.String) headerValues[index]);
		}
		
		
		public  bool TryAddTransactionId(TextBuilder r, System.String s)
		{
			if (EdiText.ue(s, "TransactionId"))
				r.kqI(this.TransactionId);
			else
				return false;
			return true;
		}


		/// <summary>  Writes a log of what is about to be sent.  
		/// </summary>
		/// <remarks>  Writes a log of what is about to be sent.  
		/// </remarks>
		private void  WriteTransmissionLog()
		{
			if (!this.XH().Equals(""))
				this.Log.u(".log", ("OUTGOING TRANSMISSION TO " + this.XH() + "\r\n"));
			this.Log.u(".log", ("Originator: " + this.GetDataFrom() + "\r\n"));
			this.Log.u(".log", ("Recipient: " + this.GetDataTo() + "\r\n"));
			this.Log.u(".log", ("Signature: " + (this.SignRequests?"on":"off") + "\r\n"));
			this.Log.u(".log", ("Encryption: " + (this.EncryptRequests?"on":"off") + "\r\n"));
			if (!this.ReceiptTo.Equals(""))
				this.Log.u(".log", "Receipt Requested to " + this.ReceiptTo);
		}
		
		/// <summary>  Writes EDI Data.  
		/// </summary>
		/// <remarks>  Writes EDI Data.  
		/// </remarks>
		private void  WriteEdiDataLog()
		{
			this.Log.u(".log", "\r\n---BEGIN EDI DATA---\r\n");
			byte[] data;
			// Data over 1,000,000 bytes is logged only in its first 10,000 bytes, followed by a
			// note giving the full length.
			if ((data = this.ediData.s()).Length > 1000000)
			{
				byte[] temp = new byte[10000];
				ArrayCopier.N(data, 0, temp, 0, temp.Length);
				this.Log.C(".log", temp);
				this.Log.u(".log", ("\r\n\r\nEDI data truncated at " + temp.Length + " bytes. Full length was " + data.Length + " bytes."));
			}
			else
			{
				this.Log.C(".log", data);
			}
			this.Log.u(".log", "\r\n---END EDI DATA---\r\n\r\n");
		}
		
		/// <summary>  Reads the EDI input source until EOF and stores the bytes read in the EDI object.  
		/// </summary>
		/// <remarks>  Reads the EDI input source until EOF and stores the bytes read in the EDI object.  
		/// </remarks>
		public void  EncodeEdiData()
		{
			try
			{
				ByteBuffer ba = new ByteBuffer();
				byte[] buf = new byte[4096];
				int num = 0;
				ByteSink source = this.ediData.e();
				if (source == null)
				{
					source = new FileByteReader(this.ediData.C());
				}
				while ((num = source.Uc(buf)) > 0)
				{
					ba.N(buf, 0, num);
				}
				this.ediData.w(ba.u());
				// A file reader opened here is always closed; a caller's stream is closed only
				// when ees is set.
				if (this.ediData.e() == null || ees)
					source.kYS();
			}
			catch (System.IO.IOException ex)
			{
				// IO failures are rethrown as error 751.
				throw new EdiException(751, EdiException.O(ex));
			}
		}
		
		private void AddPart(System.String name, System.String value)
		{
			partNames.Add(name);
			partValues.Add(value);
		}
		
		/// <summary>  Builds the MIME headers and body for the request.  
		/// </summary>
		/// <remarks>  Builds the MIME headers and body for the request.  
		/// </remarks>
		private void  BuildRequestBody()
		{
			ContextBase builder = new ContextBase(null, new System.Object());
			builder.KC(false);

			builder.i(this.dontQuoteBoundary);
			builder.p(this.dontFoldHeaders);
			
			this.partNames = new ObjectList();
			this.partValues = new ObjectList();
			
			AddPart("from", this.DataFrom);
			AddPart("to", this.DataTo);
			
			// Protocol version 1.4 sends no version part and never asks for a receipt.
			if (!this.ProtocolVersion.Equals("1.4"))
				AddPart("version", this.ProtocolVersion);
			
			if (!this.ProtocolVersion.Equals("1.4"))
			{
				if (!(this.ReceiptTo.Equals("")))
				{
					AddPart("receipt-disposition-to", this.ReceiptTo);
					AddPart("receipt-report-type", this.ReceiptReportType);
				}
			}
			
			AddPart("input-format", this.ediData.d());
				
			// The fixed parts are written before the payload part; the receipt-security part and
			// the user form fields come after it.
			for (int i = 0, count = partNames.Count; i < count; i++)
			{
				System.String disposition = ("Content-Disposition: form-data; name=\"" + ((System.String) partNames[i]) + "\"\r\n");
				
				// Data
				byte[] pbyValue = EdiText.ee((System.String) partValues[i]);
				System.Object pvText = new ContextHandler(disposition, 0, pbyValue);
				
				builder.Hj().Add(pvText);
			}
			
			// The lists are cleared so the second loop sends only the parts added after the
			// payload.
			partNames.Clear();
			partValues.Clear();
			
			PreparePayload();
				
			System.String filename;
			
			filename = this.ediData.K();
			// With no EDI file name the part is called "edi.dat". The PGP layer supplies the
			// payload's own headers after the disposition line.
			filename = ("Content-Disposition: form-data; name=\"input-data\"; filename=\"" + (filename.Length > 0?filename:"edi.dat") + "\"\r\n" + pgp.kDB());
				
			byte[] idata = pgp.kDX();
			System.Object fText = new ContextHandler(filename, 0, idata);
			builder.Hj().Add(fText);
				
			if (!(this.ProtocolVersion.Equals("1.4")) && (!(this.ReceiptTo.Equals(""))) && (this.ReceiptSecurity.Length > 0))
				AddPart("receipt-security-selection", this.ReceiptSecurity);
				
			for (int i = 0; i < this.formFields.Count; i++)
			{
				FormField field = (FormField) this.formFields[i];
				AddPart(field.J(), field.V());
			}
				
			for (int i = 0, count = partNames.Count; i < count; i++)
			{
				System.String disposition = ("Content-Disposition: form-data; name=\"" + ((System.String) partNames[i]) + "\"\r\n");
				
				// Data
				byte[] pbyValue = EdiText.ee((System.String) partValues[i]);
				System.Object pvText = new ContextHandler(disposition, 0, pbyValue);
				
				builder.Hj().Add(pvText);
			}
			
			builder.HH();
			
			postBody = builder.HP();
			
			// The DontQuoteBoundary setting decides whether the boundary is quoted; it must match
			// the quoting the builder was given.
			if (this.dontQuoteBoundary)
				this.XE("Content-Type: multipart/form-data; boundary=" + builder.Hr());
			else
				this.XE("Content-Type: multipart/form-data; boundary=\"" + builder.Hr() + "\"");
		}

		private void PreparePayload()
		{
			System.String contentType = "application/octet-stream";
				
			// An explicit ContentType wins; then X12 data is sent as application/edi-x12, and
			// anything else as octet-stream.
			if (payloadContentType.Length > 0)
				contentType = payloadContentType;
			else if (ediData.d().Equals("X12"))
				contentType = "application/edi-x12";

			pgp.J(ediData.s());
			pgp.x("Content-Type: " + contentType + "\r\n");
				
			// Sign and encrypt are combined into one PGP step when asked to or under version 1.4.
			// Otherwise signing runs before encryption.
			if (this.SignRequests && this.EncryptRequests && (combineSignAndEncrypt || ProtocolVersion.Equals("1.4")))
			{
				// The first flag is false only for version 1.4.
				pgp.s(!ProtocolVersion.Equals("1.4"), true);
			}
			else
			{
				if (this.SignRequests)
					pgp.Ow(!ProtocolVersion.Equals("1.4"));
				if (this.EncryptRequests)
					pgp.s(!ProtocolVersion.Equals("1.4"), false);
			}
		}

		public  void  PrepareRequest()
		{
			if (!this.GetLogDirectory().Equals(""))
				this.Log.ky();
			else
				this.Log.e();
			
			if (this.DataFrom.Equals(""))
				throw new EdiException(651, "You must set DataFrom before posting.");
			
			if (this.DataTo.Equals(""))
				throw new EdiException(651, "You must set DataTo before posting.");
			
			// Data is read from the stream or file only if no bytes are already set, and an empty
			// result is still rejected.
			if (this.ediData.s().Length == 0 && (this.ediData.e() != null || !this.ediData.C().Equals("")))
				this.EncodeEdiData();
			
			if (this.ediData.s().Length == 0)
				throw new EdiException(651, "You must set GISBData before posting.");
			
			if (this.IsLogEnabled(LogPayload))
			{
				if (this.ediData.s().Length > 0)
					this.Log.C(".dat", this.ediData.s());
			}
			// The request state is reset before the headers and body are rebuilt for this post.
			this.NX(null);
			this.Ho(0);
			this.ApplyRequestHeaders();
			if (this.IsLogEnabled(LogStatus))
			{
				this.WriteTransmissionLog();
				this.Log.u(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
			}
			// The OpenPGP log markers surround BuildRequestBody because signing and encryption
			// happen inside it.
			this.BuildRequestBody();
			if (this.IsLogEnabled(LogStatus))
			{
				this.Log.u(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
				this.WriteEdiDataLog();
			}
		}
		
		/// <summary>  Parses the incoming string and returns the value associated with the specified name.  Note that this method is case-insensitive.  
		/// </summary>
		/// <remarks>  Parses the incoming string and returns the value associated with the specified name.  Note that this method is case-insensitive.  
		/// </remarks>
		private System.String GetParameterValue(System.String instring, System.String name)
		{
			// The match ignores case, and the value runs from just after "name=" up to the next
			// '*'. For "request-status=ok*" this returns "ok". A missing name or terminator gives
			// "".
			System.String lowerInput = instring.ToLower(CultureInfo.InvariantCulture);
			System.String nameValue = name.ToLower(CultureInfo.InvariantCulture) + "=";
			int nameStart = lowerInput.IndexOf(nameValue, System.StringComparison.Ordinal);
			
			if (nameStart == - 1)
				return "";
			
			int nameEnd = lowerInput.IndexOf("*", nameStart, System.StringComparison.Ordinal);
			
			if (nameEnd == - 1)
				return "";

			// The start offset is nameStart plus the length of "name=".
			System.String @value = EdiText.i(instring,(nameStart + 1 + nameValue.Length - 1), nameEnd);
			
			return @value;
		}
		
		/// <remarks>  Checks for and validates a signed return receipt, if one was requested.  
		/// </remarks>
		public  void  ParseReceipt()
		{
			// When the content type is carried inside the receipt payload, header blocks are
			// skipped one by one until a content-type header is found. That value then replaces or
			// adds the content-type in receivedHeaders, and the payload is cut to what follows it.
			if (this.contentTypeInReceiptPayload)
			{
				ByteBuffer ba = new ByteBuffer(this.ResponseData);
				
				int index = ba.dd(Buffers.j);
				// A separator at offset 0 stops the loop, so an empty leading block is never
				// examined.
				while (index > 0)
				{
					System.String s = ba.s(0, index);
					System.String headerName = Base64Decoder.A(s).ToLower(CultureInfo.InvariantCulture);
					if (headerName.Equals("content-type"))
					{
						System.String ContentHeader = Base64Decoder.e(Base64Decoder.y(s));
						ObjectList headers = new ObjectList();
						Base64Decoder.u(headers, receivedHeaders);
						HeaderField nvp = Base64Decoder.J(headers, "content-type");
						if (nvp != null)
							nvp.i(ContentHeader);
						else
							headers.Add(new HeaderField(headerName, ContentHeader));
						receivedHeaders = Base64Decoder.p(headers);
						
						this.ResponseData = ba.dO(index + Buffers.j.Length);
						break;
					}
					else
					{
						ba = new ByteBuffer(ba.dO(index + Buffers.j.Length));
						index = ba.dd(Buffers.j);
					}
				}
			}
			
			// validate signed receipt
			System.String upperContentType = receivedHeaders;
			System.String lowerContentType = receivedHeaders.ToLower(CultureInfo.InvariantCulture);
			int signedIndex = lowerContentType.IndexOf("multipart/signed", System.StringComparison.Ordinal);
			// Only PGP signatures are accepted, and a signature that fails to verify raises error
			// 732. After a good check, ResponseData and the content type come from the verified
			// inner message.
			if (signedIndex != - 1)
			{
				if (!(lowerContentType.IndexOf("pgp-signature", System.StringComparison.Ordinal) != -1))
				{
					System.String err = "";
					err = "The receipt was signed with a protocol other than PGP.";
					throw new EdiException(733, err);
				}
				
				SignatureContentType = "application/pgp-signature";
				this.pgp.J(this.ResponseData);
				this.pgp.x(this.receivedHeaders);
				
				// The finally block closes the OpenPGP log section even when verification throws.
				try
				{
					if (this.IsLogEnabled(LogStatus))
					{
						this.Log.u(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
					}
					if (!this.pgp.kmj())
					{
						throw new EdiException(732, "The signature could not be validated.");
					}
				}
				finally
				{
					if (this.IsLogEnabled(LogStatus))
					{
						this.Log.u(".log", "\r\n---END PROCESS OPENPGP---\r\n");
					}
				}
				this.ResponseData = this.pgp.kDX();
				
				upperContentType = this.pgp.kDB();
				lowerContentType = this.pgp.kDB().ToLower(CultureInfo.InvariantCulture);
			}
			else
			{
				// If a receipt address and a security selection were both set, a receipt without a
				// signature is an error.
				if (!(this.ReceiptTo.Equals("")) && (!(this.ReceiptSecurity.Equals(""))))
				{
					throw new EdiException(0, "A signed receipt was requested, but not provided.");
				}
			}
			
			System.String receiptText = EdiText.ey(this.ResponseData);
			// ResponseData ends up as the content-type text followed by the body, while
			// receiptText is read from the body alone.
			byte[] totalHeader = new ByteBuffer().A(EdiText.ee(upperContentType)).A(ResponseData).u();
			this.ResponseData = totalHeader;

			this.RequestStatus = this.GetParameterValue(receiptText, "request-status");
			this.TransactionId = this.GetParameterValue(receiptText, "trans-id");
			// The status check ignores case, so "OK" and "ok" both pass; any other value,
			// including empty, raises error 662.
			if (!(this.RequestStatus.ToLower(CultureInfo.InvariantCulture).Equals("ok")))
			{
				throw new EdiException(662, "Bad request status reported by server: " + this.RequestStatus);
			}
		}
		
		/// <summary>  Sends the request to a file.  
		/// </summary>
		/// <remarks>  Sends the request to a file.  
		/// </remarks>
		private void  PostToFile(System.String fileName)
		{
			// Builds the body and content-type header first, so postBody is set before it is
			// written below.
			this.PrepareRequest();// write file and build header
				
			FileOutputStream os = null;
			try
			{
				os = new FileOutputStream(new FileLocation(fileName));
				// With IncludeHeaders off, the request headers are kept in MessageHeaders for the
				// caller instead of going into the file.
				if (includeHeaders)
				{
					os.Ug(this.oC("POST"));
				}
				else
				{
					messageHeaders = this.oN("POST");
				}
				os.mk(postBody, 0, postBody.Length);
			}
			catch (System.Exception ex)
			{
				// Every failure is added to errorLog, logged to .log and .err when those options
				// allow, then rethrown as error 1224.
				this.errorLog = this.errorLog + "[GISBSender] ERROR: " + EdiException.O(ex) + "\r\n";
				if (this.IsLogEnabled(LogStatus))
				{
					this.Log.u(".log", ("\r\n\r\nFAILURE: " + EdiException.O(ex) + "\r\n"));
				}
				if (this.IsLogEnabled(LogErrors))
				{
					this.Log.u(".err", ("FAILURE: " + EdiException.O(ex) + "\r\n"));
				}
				throw new EdiException(1224, EdiException.O(ex));
			}
			finally
			{
				// A close failure is swallowed so that it cannot hide the exception already being
				// thrown.
				try
				{
					if (os != null)
					{
						os.kYS();
					}
				}
				catch (System.IO.IOException e)
				{
				}
			}
		}
		
		/// <summary>  Processes a request stored in a file.  
		/// </summary>
		/// <remarks>  Processes a request stored in a file.  
		/// </remarks>
		private void  LoadReceiptFile(System.String fileName)
		{
			
			ByteSink fis = null;
			ByteBuffer content = new ByteBuffer();
			try
			{
				fis = new FileByteReader(fileName);
				byte[] temp = new byte[4096];
				int byteread = 0;
				while ((byteread = fis.Uc(temp)) > 0)
				{
					content.N(temp, 0, byteread);
				}
			}
			catch (EdiException wex)
			{
				// An EdiException passes through unchanged; any other failure is wrapped as error
				// 305.
				throw wex;
			}
			catch (System.Exception ex)
			{
				throw new EdiException(305, "Failed to process Receipt file (" + EdiException.O(ex) + ").");
			}
			finally
			{
				if (fis != null)
				{
					try
					{
						fis.kYS();
						fis = null;
					}
					catch (System.Exception ex)
					{
					}
				}
			}
			
			// The receipt file must hold a header block, a blank line, then the body; without the
			// separator it is rejected with error 305.
			int index = content.dd(Buffers.j);
			if (index >= 0)
			{
				this.receivedHeaders = EdiText.ek(content.e(0, index));
				this.ResponseData = content.dO(index + Buffers.j.Length);
			}
			else
			{
				throw new EdiException(305, "Cannot find headers separator(CRLFCRLF) of Receipt file.");
			}
		}
	}
}
