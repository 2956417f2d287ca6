/*
 * SOAP client built on a transport base class. Callers set a method name, method URI, parameters
 * and namespace prefixes. WriteRequest turns these into a SOAP 1.1 envelope when soapVersion is 0,
 * or a SOAP 1.2 envelope when it is 1, and hands it to the transport with GA. After a reply,
 * ReadResponseParameters parses it through a SoapMessageModel. It then either raises a fault error
 * or rebuilds the parameter list from the children of the first Body element. Execute lets only
 * one step run at a time: it takes a monitor on aav and uses currentOperation as a busy flag.
 * Parser callbacks are forwarded to an optional event sink.
 */
using System;
using System.Text;

namespace SapConnector
{
	
	internal class SoapClientCore:SoapTransportBase
	{
		/// <summary>
		/// The owner becomes the event sink only if it implements SoapEventSink. RfcExceptions
		/// thrown while setting up the message model are swallowed, so construction still
		/// completes.
		/// </summary>
		public SoapClientCore(System.Object owner, System.Object settings) : base(owner, settings)
		{
			if (owner is SoapEventSink)
			{
				eventSink = (SoapEventSink) owner;
			}
			pE(0L);
			messageModel = new SoapMessageModel(null, settings);
			try
			{
				messageModel.w(true);
				messageModel.B(true);
				SetParameterCount(0);
			}
			catch (RfcException)
			{
			}
			this.V(false);
		}
		/// <summary>
		/// 0 means idle; any other value is the running step number. It is read and written only
		/// while aav is locked.
		/// </summary>
		private int currentOperation = 0;
		/// <summary>
		/// 0 means escaped text, 1 means raw text and 2 means a wrapped element. The same value
		/// also decides how WriteRequest writes parameter types and values.
		/// </summary>
		private int outputFormat = 2;
		
		private string encodingStyleUri = "http://schemas.xmlsoap.org/soap/encoding/";
		private string headerXml = "";
		private string soapAction = "";
		private string methodUri = "";
		private string methodName = "";
		private int soapVersion = 0;
		private ObjectList parameters = new ObjectList();
		private string methodPrefix = "m";
		private string encodingStyleName = "encodingStyle";
		private string methodAttributes = "";
		private SoapMessageModel messageModel = null;
		private SoapEventSink eventSink = null;
		protected internal bool parseResponse = true;
		public override void Release(bool disposing)
		{
			if (messageModel != null)
			{
				messageModel.Dispose();
			}
			base.Release(disposing);
		}
		public string GetEnvelope()
		{
			string result = BufferHelper.II(this.oJ());
			return result;
		}
		/// <summary>
		/// For most names, a true U() returns the current value; otherwise the value from A() is
		/// stored and "" is returned. Four parser options are handed to the message model. XSubTree
		/// and RequestPacket can only be read; an attempt to set them falls through to the base
		/// class.
		/// </summary>
		protected internal override string ResolveSetting(RfcMetadataContext setting)
		{
			string result;
			if (setting.Q("IgnoreBadAttributePrefixes") || setting.Q("IgnoreBadElementPrefixes") || setting.Q("CacheContent") || setting.Q("PreserveWhitespace"))
			{
				result = messageModel.M(setting);
			}
			else if (setting.Q("MethodNamespacePrefix"))
			{
				if (setting.U())
				{
					result = methodPrefix;
				}
				else
				{
					methodPrefix = setting.A();
					result = "";
				}
			}
			else if (setting.Q("EncodingStyleNamespacePrefix"))
			{
				if (setting.U())
				{
					result = encodingStyleName;
				}
				else
				{
					encodingStyleName = setting.A();
					result = "";
				}
			}
			else if (setting.Q("XSubTree") && setting.U())
			{
				result = this.GetSoapNamespace();
			}
			else if (setting.Q("RequestPacket") && setting.U())
			{
				result = GetEnvelope();
			}
			else if (setting.Q("MethodAttributes"))
			{
				if (setting.U())
				{
					result = methodAttributes;
				}
				else
				{
					methodAttributes = setting.A();
					result = "";
				}
			}
			else if (setting.Q("ParseResponse"))
			{
				if (setting.U())
				{
					result = System.Convert.ToString(parseResponse);
				}
				else
				{
					parseResponse = setting.d();
					result = "";
				}
			}
			else
			{
				result = base.ResolveSetting(setting);
			}
			return result;
		}
		/// <summary>
		/// Step numbers for Execute: 3 sends only, 2 resets the call, and 1 sends and then
		/// receives.
		/// </summary>
		public void SendOnly()
		{
			RunStep(3);
		}
		public void ResetCall()
		{
			RunStep(2);
		}
		public void SendAndReceive()
		{
			RunStep(1);
		}
		public void AddParameter(string name, string value)
		{
			parameters.Add(new SoapParameter(name, value));
		}
		public void SetSoapAction(string value)
		{
			soapAction = (value != null)?value:"";
		}
		public string GetMethodName()
		{
			string result = this.methodName;
			return result;
		}
		/// <summary>
		/// Whenever either part is non-empty, soapAction is rebuilt as uri#name. This overwrites
		/// any value set through SetSoapAction, so a custom action has to be set after the name and
		/// URI. For example, "urn:x" and "Get" give "urn:x#Get", and a name alone gives "#Get".
		/// </summary>
		public void SetMethodName(string value)
		{
			this.methodName = (value != null)?value:"";
			if (methodUri.Length > 0 || this.methodName.Length > 0)
			{
				soapAction = (methodUri + "#") + this.methodName;
			}
		}
		public void SetMethodUri(string value)
		{
			methodUri = (value != null)?value:"";
			if (methodUri.Length > 0 || this.methodName.Length > 0)
			{
				soapAction = (methodUri + "#") + this.methodName;
			}
		}
		public int GetSoapVersion()
		{
			int result = soapVersion;
			return result;
		}
		public string GetSoapNamespace()
		{
			string result = messageModel.Rt();
			return result;
		}
		public ObjectList GetHeaders()
		{
			ObjectList result = messageModel.Ri();
			return result;
		}
		public ObjectList GetParameters()
		{
			ObjectList result = parameters;
			return result;
		}
		public int GetParameterCount()
		{
			int result = parameters.h();
			return result;
		}
		/// <summary>
		/// A negative count throws error 202; 0 empties the list. Both the reset step and response
		/// parsing rely on 0.
		/// </summary>
		private void SetParameterCount(int count)
		{
			if (count < 0)
			{
				throw new RfcException(202, "SOAPParamCount must be greater than or equal to 0.");
			}
			parameters.V(count);
		}
		/// <summary>
		/// When no reply bytes are held, this falls back to the same data GetEnvelope decodes.
		/// </summary>
		public string GetResponseText()
		{
			byte[] response = this.ov();
			string result = BufferHelper.II(((response.Length == 0))?this.oJ():response);
			return result;
		}
		public void SetOutputFormat(int format)
		{
			outputFormat = format;
		}
		public int GetResponseParamCount()
		{
			int result = messageModel.x().h();
			return result;
		}
		public string GetMessagePath()
		{
			string result = messageModel.Rf();
			return result;
		}
		public bool HasResponsePath(string path)
		{
			bool result = messageModel.i(path);
			return result;
		}
		public void SetResponsePath(string path)
		{
			messageModel.x(path);
		}
		/// <summary>
		/// Any outputFormat other than 0, 1 or 2 returns "".
		/// </summary>
		public string GetOutput()
		{
			string result = "";
			switch (outputFormat)
			{
				
				case 0: 
					result = EscapeXml(messageModel.Rh(), false);
					break;
				
				case 1: 
					result = messageModel.Rh();
					break;
				
				case 2: 
					result = this.BuildElement();
					break;
				
				default: 
					break;
				
			}
			return result;
		}
		/// <summary>
		/// Wraps the model's content (Rh) in a tag named by Rf. A name "Result" with content "5"
		/// gives "&lt;Result&gt;5&lt;/Result&gt;", and empty content gives "&lt;Result/&gt;".
		/// </summary>
		public string BuildElement()
		{
			string result;
			if (messageModel.Rh().Length > 0)
			{
				result = ((((("<" + messageModel.Rf()) + ">") + messageModel.Rh()) + "</") + messageModel.Rf()) + ">";
			}
			else
			{
				result = ("<" + messageModel.Rf()) + "/>";
			}
			return result;
		}
		public string GetEnvelopeNamespace()
		{
			string result;
			if (GetSoapVersion() == 1)
			{
				result = "http://www.w3.org/2003/05/soap-envelope";
			}
			else
			{
				result = "http://schemas.xmlsoap.org/soap/envelope/";
			}
			return result;
		}
		/// <summary>
		/// SOAP 1.2 carries the action inside the content type. SOAP 1.1 sends it as a separate
		/// header instead, through AppendSoapActionHeader.
		/// </summary>
		public string GetContentType()
		{
			string result;
			if (GetSoapVersion() == 1)
			{
				result = ("application/soap+xml; action=\"" + soapAction) + "\";charset=UTF-8";
			}
			else
			{
				result = "text/xml;charset=UTF-8";
			}
			return result;
		}
		public void RunStep(int step)
		{
			this.Execute(step);
		}
		/// <summary>
		/// Only &lt;, &gt; and &amp; are always escaped; a double quote is escaped only when
		/// escapeQuotes is true. For example, with false, a&lt;b &amp; "c" becomes a&amp;lt;b
		/// &amp;amp; "c".
		/// </summary>
		private static string EscapeXml(string text, bool escapeQuotes)
		{
			StringAccumulator accumulator = new StringAccumulator();
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				switch (ch)
				{
					
					case '"': 
						if (escapeQuotes)
						{
							accumulator.qH("&quot;");
						}
						else
						{
							accumulator.qH(ch);
						}
						break;
					
					case '<': 
						accumulator.qH("&lt;");
						break;
					
					case '>': 
						accumulator.qH("&gt;");
						break;
					
					case '&': 
						accumulator.qH("&amp;");
						break;
					
					case '\t': 
					case '\n': 
					case '\r': 
					case ' ': 
						accumulator.qH(ch);
						break;
					
					default: 
						accumulator.qH(ch);
						break;
					
				}
			}
			string result = accumulator.A();
			return result;
		}
		/// <summary>
		/// Step 0 runs without the lock or the busy check. For the other steps the lock is held
		/// only while the busy flag is tested and set, so a second caller gets error 168 at once
		/// instead of waiting, and the network work runs unlocked.
		/// </summary>
		private void Execute(int step)
		{
			if (step == 0)
			{
				((ColumnMapBase) this).R();
				return ;
			}
			System.Threading.Monitor.Enter(this.aav);
			try
			{
				if (currentOperation != 0)
				{
					throw new RfcException(168, "Busy performing current operation.");
				}
				base.s();
				currentOperation = step;
			}
			finally
			{
				System.Threading.Monitor.Exit(this.aav);
			}
			try
			{
				switch (step)
				{
					
					case 1: 
						this.WriteRequest();
						try
						{
							this.Gf(2);
						}
						catch (RfcException receiveError)
						{
							// For error 151, if ol() contains "xml", the reply bytes are loaded
							// and parsed so fault details can be read. A SOAP fault found there
							// throws error 173 in place of the original; otherwise the original
							// error is rethrown.
							if (receiveError.F() == 151)
							{
								if (this.ol().IndexOf("xml") >= 0)
								{
									this.GA(this.ov());
									this.ReadResponseParameters();
								}
							}
							throw receiveError;
						}
						// With parseResponse false, the raw reply stays available through
						// GetResponseText, but parameters are not rebuilt.
						if (parseResponse)
						{
							this.ReadResponseParameters();
						}
						break;
						
					// The reset step clears the transport data with aao, resets the model, empties
					// the parameter list and then calls Gf(4).
					case 2: 
						this.GA(ValueConverter.aao);
						messageModel.RC();
						this.SetParameterCount(0);
						this.Gf(4);
						break;
						
					case 3: 
						this.WriteRequest();
						break;
						
					case 4: 
						try
						{
							this.Gf(2);
						}
						catch (RfcException receiveError)
						{
							if (receiveError.F() == 151)
							{
								if (this.ol().IndexOf("xml") >= 0)
								{
									this.GA(this.ov());
									this.ReadResponseParameters();
								}
							}
							throw receiveError;
						}
						this.GA(ValueConverter.aao);
						break;
						
					case 5: 
						this.ReadResponseParameters();
						break;
						
					default: 
						break;
					
				}
			}
			catch (RfcException ex)
			{
				this.GA(ValueConverter.aao);
				this.i(ex);
			}
			finally
			{
				// The busy flag is cleared under the lock even after a failure, so the next call
				// is not refused.
				try
				{
					System.Threading.Monitor.Enter(this.aav);
					currentOperation = 0;
					if (((ValueConverter) this).G != null)
					{
						if (((ValueConverter) this).G.F() == 201)
						{
							mf();
						}
						((ValueConverter) this).V();
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(this.aav);
				}
			}
		}
		/// <summary>
		/// Only SOAP 1.1 (version 0) gets a SOAPAction header line.
		/// </summary>
		protected internal override void AppendSoapActionHeader(StringAccumulator header)
		{
			if (this.GetSoapVersion() == 0)
			{
				header.qH((new StringBuilder("SOAPAction: ")).Append(soapAction).Append("\r\n").ToString());
			}
		}
		/// <summary>
		/// Reuses a prefix already bound to the envelope namespace in the header namespace list;
		/// "SOAP-ENV" is used when none matches.
		/// </summary>
		private string GetEnvelopePrefix()
		{
			string envelopeUri = GetEnvelopeNamespace();
			for (int i = 0; i < GetHeaders().h(); i++)
			{
				SoapNamespaceEntry entry = (SoapNamespaceEntry) GetHeaders().O(i);
				if (BufferHelper.Wt(envelopeUri, entry.h()))
				{
					return entry.G();
				}
			}
			return "SOAP-ENV";
		}
		protected internal void WriteRequest()
		{
			// Both the method name and the method URI must be set before sending, or errors 171
			// and 172 are thrown before anything is written.
			if (this.methodName.Length == 0)
			{
				throw new RfcException(171, "No method name. Please specify a valid MethodName.");
			}
			if (methodUri.Length == 0)
			{
				throw new RfcException(172, "No method URI. Please specify a valid MethodURI.");
			}
			if (BufferHelper.IT(oo()))
			{
				Gn(GetContentType());
			}
			string prefix = GetEnvelopePrefix();
			string soapEnvelopeUri = GetEnvelopeNamespace();
			RowBuffer request = new RowBuffer();
			request.P("UTF-8");
			request.R("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			request.R((((((("<" + prefix) + ":Envelope xmlns:") + prefix) + "=\"") + soapEnvelopeUri) + "\""));
			if (encodingStyleUri.Length > 0)
			{
				request.R((((((" " + prefix) + ":") + encodingStyleName) + "=\"") + encodingStyleUri) + "\"");
			}
			// The envelope namespace was already declared with the prefix above, so any model
			// entry for it is skipped to avoid declaring it twice.
			for (int i = 0; i < this.messageModel.RR(); i++)
			{
				SoapNamespaceEntry entry = messageModel.R(i);
				if (!entry.J(soapEnvelopeUri))
				{
					request.R((((" xmlns:" + entry.G()) + "=\"") + entry.h()) + "\"");
				}
			}
			request.R(">");
			if (headerXml.Length > 0)
			{
				request.R((((("<" + prefix) + ":Header>") + headerXml) + "</") + prefix + ":Header>");
			}
			request.R("<" + prefix + ":Body><");
			if (methodPrefix.Length > 0)
			{
				request.R(methodPrefix + ":");
			}
			request.R(this.methodName);
			if (methodUri.Length > 0)
			{
				request.R("");
				if (methodPrefix.Length > 0)
				{
					request.R(":" + methodPrefix);
				}
				request.R("=\"" + methodUri + "\"");
			}
			if (this.methodAttributes != null && this.methodAttributes.Length > 0)
			{
				// A leading space is added when it is missing, so the attributes do not run into
				// the method name.
				if (!this.methodAttributes.StartsWith(" "))
				{
					request.R(" ");
				}
				request.R(this.methodAttributes);
			}
			request.R(">");
			// Null entries are skipped and null names become empty. A non-empty type string gets a
			// leading space, and is escaped including quotes only in format 1.
			for (int i = 0; i < parameters.h(); i++)
			{
				SoapParameter param = (SoapParameter) parameters.L(i);
				if (param == null)
				{
					continue;
				}
				string paramName = param.J();
				if (paramName == null)
				{
					paramName = "";
				}
				string paramType = param.m();
				if (paramType == null)
				{
					paramType = "";
				}
				else if (paramType.Length > 0)
				{
					if (outputFormat == 1)
					{
						paramType = EscapeXml(paramType, true);
					}
					paramType = " " + paramType;
				}
				request.R((("<" + paramName) + paramType) + ">");
				int valueSize = param.A();
				if (valueSize == 0)
				{
					request.R("");
				}
				else if (outputFormat == 0)
				{
					string valueStr = param.F();
					valueStr = EscapeXml(valueStr, false);
					request.R(valueStr);
				}
				else
				{
					// Raw values are copied in pieces of at most 65536 bytes; for example, 150000
					// bytes go in as 65536, 65536 and 18928.
					for (int valueIndex = 0, lenleft = valueSize;
						 lenleft > 0;
						 ) {
						int len = lenleft > 65536?65536:lenleft;
						request.h(param.U(valueIndex, len));
						lenleft -= len;
						valueIndex += len;
					}
				}
				request.R(((("</" + paramName) + ">")));
			}
			// The closing tag repeats the method prefix used in the opening tag.
			if (methodPrefix.Length > 0)
			{
				request.R((("</" + methodPrefix) + ":"));
			}
			else
			{
				request.R("</");
			}
			request.R(((((this.methodName + "></") + prefix) + ":Body>")));
			request.R(((("</" + prefix) + ":Envelope>")));
			GA(request.O());
		}
		protected internal void ReadResponse()
		{
			messageModel.T(this.GetResponseText(), false);
		}
		protected internal void ReadResponseParameters()
		{
			ReadResponse();
			// On a fault, the model is left pointing at the Fault element before error 173 is
			// thrown, so GetFaultCode and GetFaultString can read it.
			if (messageModel.i("/Envelope/Body/Fault"))
			{
				messageModel.x("/Envelope/Body/Fault");
				throw new RfcException(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
			}
			this.SetParameterCount(0);
			messageModel.x("/Envelope/Body/[1]");
			int count = messageModel.x().h();
			// The model's paths count from 1. Each child of the first Body element becomes a
			// parameter holding its name, its text and its attributes, joined as a="1" b="2".
			for (int i = 1; i <= count; i++)
			{
				messageModel.x("/Envelope/Body/[1]/[" + i + "]");
				StringAccumulator attributes = new StringAccumulator();
				bool atts = true;
				for (int j = 0; j < messageModel.ayq.h(); j++)
				{
					SoapHeaderAttribute attribute = (SoapHeaderAttribute) messageModel.ayq.L(j);
					if (atts)
					{
						atts = false;
					}
					else
					{
						attributes.qH(' ');
					}
					attributes.qH(attribute.m()).qH("=\"").qH(attribute.F()).qH("\"");
				}
				parameters.Add(new SoapParameter(messageModel.Rf(), messageModel.Rh(), attributes.A()));
			}
		}
		/// <summary>
		/// For SOAP 1.2, Code/Value is joined by a space with Subcode/Value when that exists, for
		/// example "Sender Invalid". SOAP 1.1 reads faultcode. "" is returned when no element is
		/// found.
		/// </summary>
		public string GetFaultCode()
		{
			string faultCode = "";
			if (GetSoapVersion() == 1)
			{
				if (messageModel.i("/Envelope/Body/Fault/Code/Value"))
				{
					messageModel.x("/Envelope/Body/Fault/Code/Value");
					faultCode = messageModel.Rh();
					if (messageModel.i("../Subcode/Value"))
					{
						messageModel.x("../Subcode/Value");
						faultCode = (faultCode + " ") + messageModel.Rh();
					}
				}
			}
			else
			{
				if (messageModel.i("/Envelope/Body/Fault/faultcode"))
				{
					messageModel.x("/Envelope/Body/Fault/faultcode");
					faultCode = messageModel.Rh();
				}
			}
			return faultCode;
		}
		public string GetFaultString()
		{
			string result;
			if (GetSoapVersion() == 1)
			{
				// SOAP 1.2 takes the reason from Fault/Reason/Text and returns "" if it is absent.
				if (messageModel.i("/Envelope/Body/Fault/Reason/Text"))
				{
					messageModel.x("/Envelope/Body/Fault/Reason/Text");
					result = messageModel.Rh();
				}
				else
				{
					result = "";
				}
			}
			else
			{
				if (messageModel.i(""))
				{
					messageModel.x("");
					result = messageModel.Rh();
				}
				else
				{
					result = "";
				}
			}
			return result;
		}
		/// <summary>
		/// Each parser callback is forwarded only when an event sink was given to the constructor.
		/// </summary>
		public override void OnStatus(int code, string message)
		{
			if (eventSink != null)
			{
				eventSink.J(code, message);
			}
		}
		/// <summary>
		/// The element value is not passed on to the sink.
		/// </summary>
		public override void OnStartElement(string name, int level, string namespaceUri, string value)
		{
			if (eventSink != null)
			{
				eventSink.o(name, level, namespaceUri);
			}
		}
		public override void OnFlags(string name, bool[] flags)
		{
			if (eventSink != null)
			{
				eventSink.a(name, flags);
			}
		}
		public override void OnValue(int code, string value)
		{
			// The base class handles the value first, and only then is the sink told.
			base.OnValue(code, value);
			if (eventSink != null)
			{
				eventSink.o(code, value);
			}
		}
		public override void OnAttribute(string name, string value)
		{
			if (eventSink != null)
			{
				eventSink.l(name, value);
			}
		}
		public override void OnDetailedElement(string name, string prefix, string namespaceUri, string value, string text, bool flag)
		{
			if (eventSink != null)
			{
				eventSink.M(name, prefix, namespaceUri, value, text, flag);
			}
		}
		/// <summary>
		/// Begin, binary and end events reach the sink only for direction 1.
		/// </summary>
		public override void OnBegin(int direction)
		{
			if (direction == 1)
			{
				if (eventSink != null)
				{
					eventSink.D(direction);
				}
			}
		}
		public override void OnBinary(int direction, long position, byte[] data)
		{
			if ((direction == 1))
			{
				if ((eventSink != null))
				{
					// The sink receives the data stored in W for that direction at position, not
					// the data argument.
					eventSink.e(direction, position, W[direction].Q(position));
				}
			}
		}
		public override void OnEnd(int direction)
		{
			if (direction == 1)
			{
				if (eventSink != null)
				{
					eventSink.E(direction);
				}
			}
		}
		public override void OnText(int code, string text)
		{
			if (eventSink != null)
			{
				eventSink.B(code, text);
			}
		}
	}
}
