/*
 * Builds a SOAP envelope from a method name, a method namespace and a parameter list, hands the
 * bytes to the base connection through NA, and reads the reply back into that same parameter list.
 * RunStep is the entry point for every step except 0. It refuses to start while another step is
 * running, dispatches on the step number and clears the busy state in a finally block. The
 * DavXmlReader holds the parsed reply and the header list. The fault getters, node getters and
 * GetEncodedValue read from its current selection. Parser callbacks are forwarded to an
 * IBlockWriter2 when the connection object passed in implements one.
 */
using System;


namespace QueryRewriting{
internal sealed class SoapClient : IProviderConnection{

		#region InitSoapMessage

		/// <summary>
		/// If http implements IBlockWriter2, it receives the Notify* callbacks; otherwise they
		/// forward nothing. A PgpException raised during parser setup is swallowed, so construction
		/// still reaches R(true).
		/// </summary>
		public SoapClient(object http, object s) : base(http, s) {
			if (http is IBlockWriter2) {
				m_httpTunnel = (IBlockWriter2) http;
			}
			RX(0L);
			parser = new DavXmlReader(null, s);

			try {
				parser.qP(true);
				parser.qm(true);
				SetParameterCount(0);
			} catch(PgpException) {
			}
			R(true);
		} // constructor

	    #endregion

		#region ReleaseResources

		public override void ReleaseResources(bool bKeepSessionHandle) {
			// The parser is disposed before the base class releases its resources. The null check
			// covers an instance whose parser was never assigned.
			if (this.parser != null) this.parser.Dispose();
			base.ReleaseResources(bKeepSessionHandle);
		} // ReleaseResources

		#endregion


		/// <summary>
		/// 0 while idle; otherwise the step number RunStep is currently executing.
		/// </summary>
		private int m_iOperationState = 0;
		/// <summary>
		/// Mode 0 XML-escapes values, mode 1 writes them as stored, and mode 2 makes
		/// GetEncodedValue return a whole element. BuildRequestXml escapes attribute text only in
		/// mode 1.
		/// </summary>
		private int m_iEncodingMode = 1;
		private String m_sEncodingNamespace = "http://schemas.xmlsoap.org/soap/encoding/";
		private String m_sHeaderXml = "" ;
		private String m_sMethodName = "";
		private String m_sMethodNamespace = "" ;
		private String m_sSoapAction = "" ;
		/// <summary>
		/// Changing the separator does not rebuild m_sSoapAction. The new value applies only on the
		/// next SetMethodName or SetMethodNamespace call.
		/// </summary>
		private String m_sActionSeparator = "#";
		private int m_iSoapVersion = 0;
		private ObjectList2 m_parameters = new ObjectList2();

		/// <summary>
		/// When empty, the method element is written with no prefix in both its opening and closing
		/// tags.
		/// </summary>
		private String m_sMethodPrefix = "m";
		private String m_sEncodingStyle = "encodingStyle";
		private String m_sMethodAttributes = "";

		private DavXmlReader parser = null;
		private IBlockWriter2 m_httpTunnel = null;

		/// <summary>
		/// Only the normal path of step 1 checks this. Step 5 and the error paths of steps 1 and 4
		/// parse regardless.
		/// </summary>
		protected internal bool ResponseParsing = true;


		#region GetRequestText

		public String GetRequestText() {
			String sToReturn = StringHelper2.aH(this.MY());
			return sToReturn;
		} // GetRequestText

		#endregion


		#region GetOption

		/// <summary>
		/// Each recognised name either returns the stored value or replaces it from ve.m(),
		/// depending on ve.k(). A branch that stores a value ends in the final return of "".
		/// </summary>
		protected internal override String GetOption(ConfigReader ve) {
			if (ve.U("IgnoreBadAttributePrefixes") || ve.U("IgnoreBadElementPrefixes") || ve.U("CacheContent") || ve.U("PreserveWhitespace")){
				return this.parser.dji(ve);

			} else if (ve.U("MethodNamespacePrefix")) {
				if (ve.k()) {
					return m_sMethodPrefix;
				}
				else {
					m_sMethodPrefix = ve.m();
				}

			} else if (ve.U("EncodingStyleNamespacePrefix")) {
				if (ve.k()) {
					return this.m_sEncodingStyle;
				} else {
					m_sEncodingStyle = ve.m();
				}
			} else if (ve.U("XSubTree") && ve.k()) {
				return GetParsedXml();
			} else if (ve.U("RequestPacket") && ve.k()) {
				return GetRequestText();
			} else if (ve.U("MethodAttributes")) {
				if (ve.k()) {
					return m_sMethodAttributes;
				} else {
					m_sMethodAttributes = ve.m();
				}
			} else if (ve.U("ActionURISeparator")) {
				if (ve.k()) {
					return m_sActionSeparator;
				} else {
					m_sActionSeparator = (ve.m() != null) ? ve.m() : "";
				}
			} else if (ve.U("ParseResponse")) {
				if(ve.k()) {
					return ResponseParsing.ToString();
				} else {
					ResponseParsing = ve.X();
				}
			} else {
				return base.GetOption(ve);
			}
			return "";
		} // GetOption

		#endregion

		#region ExecuteStepThree

		public void ExecuteStepThree() {
			this.ExecuteStep(3);
		} // ExecuteStepThree

		#endregion

		#region ExecuteStepFive

		public void ExecuteStepFive() {
			this.ExecuteStep(5);
		} // ExecuteStepFive

		#endregion

		#region ExecuteStepZero

		public override void ExecuteStepZero() {
			this.ExecuteStep(0);
		} // ExecuteStepZero

		#endregion

		#region ExecuteStepTwo

		public override void ExecuteStepTwo() {
			this.ExecuteStep(2);
		} // ExecuteStepTwo

		#endregion

		#region ExecuteStepFour

		public void ExecuteStepFour() {
			this.ExecuteStep(4);
		} // ExecuteStepFour

		#endregion

		#region ExecuteStepOne

		public void ExecuteStepOne() {
			this.ExecuteStep(1);
		} // ExecuteStepOne

		#endregion

		#region GetParameterValue

		public String GetParameterValue(String Name) {
			// Returns the first entry whose name matches exactly and case-sensitively. If none
			// matches, it throws PgpException 174.
			for (int iCountLoop = 0; iCountLoop < m_parameters.Count; iCountLoop++) {
				SoapParameter oCurrParamEntry = (SoapParameter)m_parameters[iCountLoop];
				if (oCurrParamEntry.GetName().Equals(Name)){
					return oCurrParamEntry.GetValue();
				}
			} // for
			throw new PgpException(174, "The requested parameter was not found.");
		} // GetParameterValue

		#endregion

		#region AddHeader

		public void AddHeader(String v, String Id) {
			// Entries land in the same list that GetHeaders returns and that GetEnvelopePrefix
			// searches.
			parser.YP().Add(new XmlElementNode(Id, v));
		} // AddHeader

		#endregion

		#region AddParameter

		public void AddParameter(String name, String value) {
			m_parameters.Add(new SoapParameter(name, value));
		} // AddParameter

		#endregion

		#region GetOperationState

		public override int GetOperationState() {
			int iToReturn = m_iOperationState;
			return iToReturn;
		} // GetOperationState

		#endregion

		#region GetSoapAction

		public String GetSoapAction() {
			String sToReturn = m_sSoapAction;
			return sToReturn;
		} // GetSoapAction

		#endregion

		#region SetSoapAction

		public void SetSoapAction(String v) {
			m_sSoapAction = (v == null) ? "" : v;
		} // SetSoapAction

		#endregion

		#region GetMethodName

		public String GetMethodName() {
			return m_sMethodName;
		} // GetMethodName

		#endregion

		#region SetMethodName

		public void SetMethodName(String v) {
			m_sMethodName = (v == null) ? "" : v;
			// Example: namespace "urn:calc", separator "#", name "Add" gives "urn:calc#Add". When
			// both parts are empty, the old action is kept.
			if((m_sMethodNamespace.Length > 0) || (m_sMethodName.Length > 0)) {
				m_sSoapAction = m_sMethodNamespace + m_sActionSeparator + m_sMethodName;
			}
		} // SetMethodName

		#endregion

		#region GetMethodNamespace

		public String GetMethodNamespace() {
			return m_sMethodNamespace;
		} // GetMethodNamespace

		#endregion

		#region SetMethodNamespace

		public void SetMethodNamespace(String v) {
			m_sMethodNamespace = (v == null) ? "" : v;
			if((m_sMethodNamespace.Length > 0) || (m_sMethodName.Length > 0)) {
				m_sSoapAction = m_sMethodNamespace + m_sActionSeparator + m_sMethodName;
			}
		} // SetMethodNamespace


		#endregion

		#region GetSoapVersion

		public int GetSoapVersion() {
			return m_iSoapVersion;
		} // GetSoapVersion

		#endregion

		#region GetParsedXml

		public String GetParsedXml() {
			String sToReturn = parser.YJ();
			return sToReturn;
		} // GetParsedXml

		#endregion

		#region GetHeaders

		public ObjectList2 GetHeaders() {
			ObjectList2 headers = parser.YP();
			return headers;
		} // GetHeaders

		#endregion

		#region GetParameters

		public ObjectList2 GetParameters() {
			ObjectList2 parameters = m_parameters;
			return parameters;
		} // GetParameters

		#endregion

		#region SetParameterCount

		private void SetParameterCount(int iCount) {
			// A negative count throws PgpException 202 before the list is touched.
			if (iCount < 0) throw new PgpException(202, "SOAPParamCount must be greater than or equal to 0.");

			m_parameters.N(iCount);
		} // SetParameterCount

		#endregion

		#region GetNodeText

		public String GetNodeText(String v) {
			String sToReturn = parser.Tm(v);
			return sToReturn;
		} // GetNodeText

		#endregion

		#region HasNode

		public Boolean HasNode(String v) {
			Boolean bToReturn = parser.TG(v);
			return bToReturn;
		} // HasNode

		#endregion

		#region NodeExists

		public bool NodeExists(String v) {
			bool bExists = parser.TA(v);
			return bExists;
		} // NodeExists

		#endregion

		#region GetFirstParameterValue

		public String GetFirstParameterValue() {
			// Gives "" both for an empty list and when the first entry is null.
			if(m_parameters.Count == 0) return "";

			SoapParameter paramEntry = (SoapParameter) m_parameters[0];
			return((paramEntry != null) ? paramEntry.GetValue() : "");
		} // GetFirstParameterValue

		#endregion

		#region GetEncodingNamespace

		public String GetEncodingNamespace() {
			String sToReturn = this.m_sEncodingNamespace;
			return sToReturn;
		} // GetEncodingNamespace

		#endregion

		#region SetEncodingNamespace

		public void SetEncodingNamespace(String y) {
			this.m_sEncodingNamespace = (y != null) ? y : "";
		} // SetEncodingNamespace

		#endregion

		#region GetHeaderXml

		public String GetHeaderXml() {
			return m_sHeaderXml;
		} // GetHeaderXml

		#endregion

		#region SetHeaderXml

		public void SetHeaderXml(String y) {
			m_sHeaderXml = (y != null) ? y : "";
		} // SetHeaderXml

		#endregion

		#region GetRawRequestText

		public String GetRawRequestText() {
			byte[] bq = IK();
			// The bytes from IK() win when they are non-empty; otherwise MY() is used.
			String sToReturn = StringHelper2.aH((bq.Length != 0) ? bq : this.MY());
			return sToReturn;
		 } // GetRawRequestText

		#endregion

		#region SetRawRequest

		public void SetRawRequest(String msg) {
			// A null message is stored as CryptoSettings.a instead of being converted.
			NA((msg != null) ? StringHelper2.aY(msg) : CryptoSettings.a);
		} // SetRawRequest

		#endregion

		#region GetEncodingMode

		public int GetEncodingMode() {
			return m_iEncodingMode;
		} // GetEncodingMode

		#endregion

		#region SetEncodingMode

		public void SetEncodingMode(int iParamType) {
			m_iEncodingMode = iParamType;
		} // SetEncodingMode

		#endregion

		#region GetHeaderNodes

		public ObjectList2 GetHeaderNodes() {
			ObjectList2 nodes = parser.Ys();
			return nodes;
		} // GetHeaderNodes

		#endregion

		#region GetChildNodes

		public ObjectList2 GetChildNodes() {
			ObjectList2 nodes = parser.YI();
			return nodes;
		} // GetChildNodes

		#endregion

		#region GetNodeName

		public String GetNodeName() {
			String sToReturn = parser.Yz();
			return sToReturn;
		} // GetNodeName

		#endregion

		#region GetNodeNamespace

		public String GetNodeNamespace() {
			String sToReturn = parser.nY();
			return sToReturn;
		} // GetNodeNamespace

		#endregion

		#region GetNodeType

		public String GetNodeType() {
			String sToReturn = parser.nU();
			return sToReturn;
		} // GetNodeType

		#endregion

		#region GetNodeKind

		public String GetNodeKind() {
			String sToReturn = parser.nH();
			return sToReturn;
		} // GetNodeKind

		#endregion

		#region SelectNode

		public void SelectNode(String v) {
			parser.qR(v);
		} // SelectNode

		#endregion

		#region GetNodeContent

		public String GetNodeContent() {
			String sToReturn = parser.nI();
			return sToReturn;
		} // GetNodeContent

		#endregion

		#region GetEncodedValue

		public String GetEncodedValue() {
			String result = "";
			// Any mode other than 0, 1 or 2 yields "".
			switch (m_iEncodingMode) {
				case 0:
					result = XmlEncode(parser.nW(), false);
				break;

				case 1:
					result = parser.nW();
				break;

				case 2:
					result = this.BuildElementXml();
				break;
			}
			return result;
		} // GetEncodedValue

		#endregion

		#region BuildElementXml

		public String BuildElementXml() {
			// For an element named "x": text "5" gives "<x>5</x>", and no text gives "<x/>".
			if(parser.nW().Length > 0) {
				return("<" + parser.Yz() + ">" + parser.nW() + "</" + parser.Yz() + ">");
			} else {
				return("<" + parser.Yz() + "/>");
			}
		} // BuildElementXml

		#endregion

		#region GetEnvelopeNamespace

		public String GetEnvelopeNamespace() {
			// Envelope version
			return((GetSoapVersion() == 1) ? "http://www.w3.org/2003/05/soap-envelope" : "http://schemas.xmlsoap.org/soap/envelope/");
		} // GetEnvelopeNamespace

		#endregion

		#region GetContentType

		public String GetContentType() {
			return((GetSoapVersion() == 1) ? "application/soap+xml; action=\"" + m_sSoapAction + "\";charset=UTF-8" : "text/xml;charset=UTF-8");
		} // GetContentType

		#endregion

		#region ExecuteStep

        public override void ExecuteStep(int iNature) {
            RunStep(iNature);
        } // ExecuteStep

		#endregion

		#region XmlEncode

		/// <summary>
		/// Only &lt;, &gt; and &amp; are always escaped; a double quote is escaped only when
		/// bQuotes is true. With bQuotes false, a&lt;"b" becomes a&amp;lt;"b".
		/// </summary>
		private static String XmlEncode(String s, bool bQuotes) {
			HeaderWriter sb = new HeaderWriter();
			for (int i = 0; i < s.Length; i++) {
				char ch = s[i];
				switch (ch) {
					case '<':
						sb.dCL("&lt;");
						break;
					case '>':
						sb.dCL("&gt;");
						break;
					case '&':
						sb.dCL("&amp;");
						break;
					case '"':
						if (bQuotes) sb.dCL("&quot;");
						else sb.dCL(ch);
						break;
					default:
						sb.dCL(ch);
						break;
				}
			}
			return sb.W();
		} // XmlEncode

		#endregion

		#region RunStep

		/// <summary>
		/// Step 0 goes straight to aQ(). It skips the busy check and never touches
		/// m_iOperationState.
		/// </summary>
		private void RunStep(int iStep) {
			if (iStep == 0) {
				this.aQ();
				return;
			}

			CryptoSettings state = this;
			// Checking and setting the state inside one lock on state.x means two threads can't
			// both pass the check. A second caller gets PgpException 168.
			lock (state.x) {
				if (m_iOperationState != 0) throw new PgpException(168, "Busy performing current operation.");
				au();
				m_iOperationState = iStep;
			}

			try {
				try {
					// Step 1 builds, runs base step 2 and parses. Step 2 empties the parameters
					// and runs base steps 4 and djf(60). Step 3 only builds. Step 4 only runs base
					// step 2. Step 5 only parses.
					switch (iStep) {
						case 1:
							BuildRequestXml();
							try {
								base.ExecuteStep(2);
							} catch (PgpException ex) {
								// Failure codes 151 and 163 with "xml" in MN() get the body from
								// IK() parsed before rethrowing, so fault details can be read. If
								// that parse finds a Fault, PgpException 173 is thrown in place of
								// the original.
								if ((ex.D() == 151 || ex.D() == 163) && MN().IndexOf("xml", StringComparison.Ordinal) >= 0) {
									NA(IK());
									ParseResponseParameters();
								}
								throw ex;
							}
							if (ResponseParsing) ParseResponseParameters();
							break;
						case 2:
							NA(CryptoSettings.a);
							parser.dnv();
							SetParameterCount(0);
							base.ExecuteStep(4);
							base.djf(60);
							break;
						case 3:
							BuildRequestXml();
							break;
						case 4:
							try {
								base.ExecuteStep(2);
							} catch (PgpException ex) {
								if ((ex.D() == 151 || ex.D() == 163) && MN().IndexOf("xml", StringComparison.Ordinal) >= 0) {
									NA(IK());
									ParseResponseParameters();
								}
								throw ex;
							}
							NA(CryptoSettings.a);
							break;
						case 5:
							ParseResponseParameters();
							break;
					}
				} catch (PgpException ex) {
					NA(CryptoSettings.a);
					djC(ex);
				}
			} finally {
				// Clearing the state here lets the next step start even after a failure.
				lock (state.x) {
					m_iOperationState = 0;
					if (state.Q != null) {
						if (state.Q.D() == 201) this.rc();
						state.D();
					}
				}
			}
		} // RunStep

		#endregion

	#region WriteSoapActionHeader

        protected internal override void WriteSoapActionHeader(HeaderWriter m) {
		// The SOAPAction header is written only for version 0. Version 1 carries the action inside
		// the content type instead.
		if(GetSoapVersion() == 0)
			m.dCL("SOAPAction: " + m_sSoapAction + "\r\n");
	} // WriteSoapActionHeader

	#endregion

	#region GetEnvelopePrefix

	/// <summary>
	/// If an entry in GetHeaders() matches the envelope namespace through StringHelper2.GM, its U()
	/// becomes the envelope prefix; otherwise "SOAP-ENV" is used.
	/// </summary>
	private String GetEnvelopePrefix() {
		String soapStr = GetEnvelopeNamespace();
		for(int i = 0; i < GetHeaders().Count; i++) {
			XmlElementNode nsi = (XmlElementNode) GetHeaders()[i];
			if(StringHelper2.GM(soapStr, nsi.p())) return nsi.U();
		}
		return "SOAP-ENV";
	} // GetEnvelopePrefix

	#endregion

	#region BuildRequestXml

	protected internal void BuildRequestXml() {
		// Both the method name and the method namespace must be set, or PgpException 171 or 172 is
		// thrown before anything is built.
		if(m_sMethodName.Length == 0) throw new PgpException(171, "No method name. Please specify a valid MethodName.");
		if(m_sMethodNamespace.Length == 0) throw new PgpException(172, "No method URI. Please specify a valid MethodURI.");

		// The content type from GetContentType is applied only when StringHelper2.Ha(Bv()) holds.
		if(StringHelper2.Ha(Bv())) {
			this.dnn(this.GetContentType());
		}

		String namePrefix = GetEnvelopePrefix();

		String soapEnvNS = this.GetEnvelopeNamespace();
		ByteBuffer2 soap_env = new ByteBuffer2();
		soap_env.W("UTF-8");
		soap_env.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
		soap_env.l("<" + namePrefix + ":Envelope xmlns:" + namePrefix + "=\"" + soapEnvNS + "\"");
		if(this.m_sEncodingNamespace.Length > 0) {
			soap_env.l(" " + namePrefix + ":" + this.m_sEncodingStyle + "=\"" + this.m_sEncodingNamespace + "\"");
		}
		// add namespace prefix declarations
		for(int int_i = 0; int_i < parser.YW(); int_i++) {
			// Each namespace entry from the parser is declared on the Envelope element, except
			// those for which F(soapEnvNS) is true.
			XmlElementNode ns = parser.qq(int_i);

			// ignore standard namespaces
			if(ns.F(soapEnvNS)) continue;

			soap_env.l(" xmlns:" + ns.U() + "=\"" + ns.p() + "\"");
		}
		soap_env.l(">");

		// The header XML is inserted verbatim, and the Header element is written only when that
		// text is non-empty.
		if(this.m_sHeaderXml.Length > 0) {
			soap_env.l("<" + namePrefix + ":Header>" + this.m_sHeaderXml + "</" + namePrefix + ":Header>");
		}

		soap_env.l("<" + namePrefix + ":Body><");
		if(m_sMethodPrefix.Length > 0) soap_env.l(m_sMethodPrefix + ":");
		soap_env.l(m_sMethodName);
		if(m_sMethodNamespace.Length > 0) {
			soap_env.l("");
			if(m_sMethodPrefix.Length > 0) soap_env.l(":" + m_sMethodPrefix);
			soap_env.l("=\"" + m_sMethodNamespace + "\"");
		}
		if(m_sMethodAttributes!=null && m_sMethodAttributes.Length > 0) {
			// Attribute text gets a separating space unless it already starts with one.
			if(!m_sMethodAttributes.StartsWith(" ", StringComparison.Ordinal)) soap_env.l(" ");
			soap_env.l(m_sMethodAttributes);
		}
		soap_env.l(">");

		SoapParameter param;
		for(int i = 0; i < m_parameters.Count; i++) {
			param = (SoapParameter) m_parameters[i];
			// Null entries are skipped, and a null name is written as an empty element name.
			if(param == null) continue;

			String sName = param.GetName();
			if(sName == null) sName = "";

			String sAttributes = param.GetElementType();
			if(sAttributes==null) sAttributes = "";
			else if(sAttributes.Length > 0) {
				// Attribute text is escaped, quotes included, only in encoding mode 1. In every
				// mode it is prefixed with a space.
				if(m_iEncodingMode == 1)
					sAttributes = XmlEncode(sAttributes, true);
				sAttributes = " " + sAttributes;
			}

			soap_env.l("<" + sName + sAttributes + ">");

			int len = param.GetValueLength();

			// An empty value writes nothing between the tags. Mode 0 escapes the value as text.
			// Modes 1 and 2 copy the stored bytes unchanged.
			if(len == 0) {
				soap_env.l("");
			}
			else if(m_iEncodingMode == 0) {			// translate encoded to XML format (&<>)
				String sValue = param.GetValue();
				sValue = XmlEncode(sValue, false);
				soap_env.l(sValue);
			}
			else {
				// Write Data
				int lenWritten = 0;
				int left = len;

				while (left > 0)
				{
					// Values are copied in pieces of at most 65536 bytes. A 150000-byte value goes
					// as 65536, 65536 and then 18928.
					int write = (left > 65536) ? 65536 : left;

					soap_env.q(param.GetValueChunk(lenWritten, write));

					left-= write;
					lenWritten+= write;
				}
			}

			soap_env.l("</" + sName + ">");
		} // for

		// The closing tag uses the same prefix rule as the opening tag, so the two names match.
		if (m_sMethodPrefix.Length > 0){
			soap_env.l("</" + m_sMethodPrefix + ":");
		}
		else{
			soap_env.l("</");
		}

		soap_env.l(m_sMethodName + "></" + namePrefix + ":Body>");
		soap_env.l("</" + namePrefix + ":Envelope>");
		NA(soap_env.b());
	} // BuildRequestXml

	#endregion

	#region ParseRequestXml

	protected internal void ParseRequestXml() {
		parser.W(this.GetRawRequestText(), false);
	} // ParseRequestXml

	#endregion

	#region ParseResponseParameters

	/// <summary>
	/// Parses the text from GetRawRequestText, so the IK() bytes are read when they are present.
	/// </summary>
	protected internal void ParseResponseParameters() {
		// Convert Message string to structure
		ParseRequestXml();

		// The Fault node is selected before PgpException 173 is thrown, so the parser is left on
		// it.
		if(parser.qh("/Envelope/Body/Fault")) {
			// Assign Server Fault
			parser.qR("/Envelope/Body/Fault");
			throw new PgpException(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
		} // if SOAP

		// The parameter list is emptied even when the Body turns out to have no method element.
		SetParameterCount(0);

		// Check for method response
		if(!parser.TA("/Envelope/Body/[1]")) return;

		// Return values
		int len = parser.YI().Count;

		// For each element (Parameters or return values)
		for(int i = 1; i <= len; i++) {
			// Check sub elements
			if(!parser.TA("/Envelope/Body/[1]/[" + i + "]")) break;

			// Get any attributes
			HeaderWriter attrbuff = new HeaderWriter();
			// Each child of the first Body element becomes one SoapParameter. Its attributes
			// become S()="Y()" pairs joined by single spaces, so two attributes give a="1" b="2".
			// The loop stops at the first missing index.
			bool first = true;
			for(int j = 0; j < parser.hyf.Count; j++) {
				XmlAttribute attr = (XmlAttribute) parser.hyf[j];
				if(!first) attrbuff.dCL(' ');
				attrbuff.dCL(attr.S()).dCL("=\"").dCL(attr.Y()).dCL("\"");
				first = false;
			} // for

			// Add sub element as parameter
			m_parameters.Add(new SoapParameter(parser.Yz(), parser.nW(), attrbuff.W()));
		} // for
        } // ParseResponseParameters

        #endregion

        #region GetFaultCode

        /// <summary>
        /// Returns "" when no code node exists. Version 1 reads Code/Value, version 0 reads
        /// faultcode.
        /// </summary>
        public String GetFaultCode() {
		String sToReturn = "";

		if(GetSoapVersion() == 1) {
			// Get fault code
			if(parser.qh("/Envelope/Body/Fault/Code/Value")) {
				parser.qR("/Envelope/Body/Fault/Code/Value");
				sToReturn = parser.nW();

				// Get subcode
				if(parser.qh("../Subcode/Value")) {
					// The path is relative to the selected Value node. The subcode follows after
					// one space, so codes X and Y give "X Y".
					parser.qR("../Subcode/Value");
					sToReturn = sToReturn + " " + parser.nW();
				}

			}
		} else {
			if(parser.qh("/Envelope/Body/Fault/faultcode")) {
				parser.qR("/Envelope/Body/Fault/faultcode");
				sToReturn = parser.nW();
			}
		}

		return sToReturn;
	} // GetFaultCode

	#endregion

	#region GetFaultString

	/// <summary>
	/// Version 1 reads Reason/Text, version 0 reads faultstring. The result is "" when the node is
	/// absent.
	/// </summary>
	public String GetFaultString() {
		if(GetSoapVersion() == 1) {
			if(parser.qh("/Envelope/Body/Fault/Reason/Text")) {
				parser.qR("/Envelope/Body/Fault/Reason/Text");
				return parser.nW();
			}
		} else {
			if(parser.qh("/Envelope/Body/Fault/faultstring")) {
				parser.qR("/Envelope/Body/Fault/faultstring");
				return parser.nW();
			}
		}

		return "";
	} // GetFaultString

	#endregion

	#region GetFaultActor

	/// <summary>
	/// Version 1 reads Role, version 0 reads faultactor. The result is "" when the node is absent.
	/// </summary>
	public String GetFaultActor() {
		if(GetSoapVersion() == 1) {
			if(parser.qh("/Envelope/Body/Fault/Role")) {
				parser.qR("/Envelope/Body/Fault/Role");
				return parser.nW();
			}
		} else {
			if(parser.qh("/Envelope/Body/Fault/faultactor")) {
				parser.qR("/Envelope/Body/Fault/faultactor");
				return parser.nW();
			}
		}

		return "";
	} // GetFaultActor

	#endregion

	#region NotifyStartTag

        /// <summary>
        /// Every Notify* override forwards to m_httpTunnel only when the constructor received an
        /// IBlockWriter2.
        /// </summary>
        public override void NotifyStartTag(int iParam, String sText) {
            if (m_httpTunnel != null) m_httpTunnel.WriteBlockCode(iParam, sText);
        } // NotifyStartTag

        #endregion

        #region NotifyAttribute

        public override void NotifyAttribute(string sName, int iParam, String sValue, String sExtra) {
		if(m_httpTunnel != null) m_httpTunnel.WriteBlockValue(sName, iParam, sValue);
        } // NotifyAttribute

        #endregion

        #region NotifyEmptyElement

        public override void NotifyEmptyElement(String sName, bool[] bInUse) {
            if (m_httpTunnel != null) m_httpTunnel.WriteBlockFlags(sName, bInUse);
        } // NotifyEmptyElement

        #endregion

        #region NotifyText

        public override void NotifyText(int iParam, String sText) {
            // The base handler runs first, whether or not there is a tunnel.
            base.NotifyText(iParam, sText);
            if (m_httpTunnel != null) m_httpTunnel.WriteBlockTag(iParam, sText);
        } // NotifyText

        #endregion

        #region NotifyComment

        public override void NotifyComment(String sFirst, String sSecond) {
		if(m_httpTunnel != null) m_httpTunnel.WriteBlockPair(sFirst, sSecond);
        } // NotifyComment

        #endregion

        #region NotifyElement

        public override void NotifyElement(String sName, String sPrefix, String sNamespace, String sLocalName, String sAttributes, bool bFlag) {
		if(m_httpTunnel != null) m_httpTunnel.WriteBlockRecord(sName, sPrefix, sNamespace, sLocalName, sAttributes, bFlag);
        } // NotifyElement

        #endregion

        #region NotifyEndTag

        public override void NotifyEndTag(int iParam) {
		// Only iParam 1 is forwarded; other values are ignored.
		if (iParam == 1) {
			if (m_httpTunnel != null) m_httpTunnel.WriteBlockCount(iParam);
		}
        } // NotifyEndTag

        #endregion

        #region NotifyBinary

        public override void NotifyBinary(int iParam, long ptr_x, byte[] value) {
		// Only iParam 1 is forwarded, with the span read from f[iParam] at ptr_x.
		if (iParam == 1) {
			if(m_httpTunnel != null){
				m_httpTunnel.WriteBlockSpan(iParam, ptr_x, f[iParam].p(ptr_x));
			}
		}

        } // NotifyBinary


        #endregion

        #region NotifyEndElement

        public override  void NotifyEndElement(int iParam) {
		// Only iParam 1 is forwarded to WriteBlockEnd.
		if (iParam == 1) {
			if (m_httpTunnel != null) m_httpTunnel.WriteBlockEnd(iParam);
		}
        } // NotifyEndElement

        #endregion

        #region NotifyProcessingInstruction
        public override void NotifyProcessingInstruction(int v, String sText) {
            if (m_httpTunnel != null) m_httpTunnel.WriteBlockText(v, sText);
        } // NotifyProcessingInstruction
        #endregion

        #region NotifyEntity

        public override void NotifyEntity(int iParamType, String sName, String sValue) {
		if(m_httpTunnel != null) m_httpTunnel.WriteBlockTriple(iParamType, sName, sValue);
        } // NotifyEntity

	#endregion

	}
}
