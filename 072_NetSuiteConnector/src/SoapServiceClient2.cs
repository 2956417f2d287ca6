/*
 * Builds a SOAP 1.1 envelope from accumulated state, posts it over HTTP and returns the decoded
 * reply text. The same object is the client's response handler, recording the reply's charset,
 * cookies and body. Callers reset state with Connect, set the header, operation name, namespace
 * URI, body XML or element lists and the endpoint, and then call SendRequest. Body XML, when set,
 * is sent verbatim; otherwise the body is assembled from the additional, wrapper, bulk and raw
 * element lists. Of the handler callbacks, only ParseHeader, ReceiveBody and the collectors keep
 * anything.
 */
using System;
using System.Web;
using NetSuiteConnector;
namespace NetSuiteConnector {
	internal class SoapServiceClient2 : NetSuiteConnectorBase, IResponseHandler {
		private RequestContext requestContext = null;
		
		private byte[] body = null;

		private ColumnList extraEntries = new ColumnList();
		private string headerString = null;
		
		private string opElem = null;
		private string opNameSpace = null;
		private string warning = null;
		private string service_url = null;
		private string sOp = null;

		/// <summary>
		/// Entries of additionalElems, bulkElems and wrapperElems are ColumnMaps whose first key is
		/// the element name. The value under that key is text, or an attribute string for wrappers.
		/// rawElems holds ready-made XML strings.
		/// </summary>
		private ColumnList rawElems = new ColumnList();
		private ColumnList bulkElems = new ColumnList();
		private ColumnList additionalElems = new ColumnList();
		private ColumnList wrapperElems = new ColumnList();
		private ColumnMap xmlNSDeclarations = new ColumnMap();
		private ColumnList cookies = new ColumnList();
		private ColumnMap customHeaders = new ColumnMap();
		/// <summary>
		/// charset is filled from the reply's Content-Type header and is used for decoding only
		/// while useDefaultCharset is false.
		/// </summary>
		private String charset = "";
		private String defaultCharset = "utf-8";
		private bool useDefaultCharset = true;
		
		/// <summary>
		/// Passed to the HTTP client on each send.
		/// </summary>
		protected internal bool preserveConnection = false;
		
		public SoapServiceClient2(RequestContext ctx) {
			this.requestContext = ctx;
		}
		public String SendRequest() {
			// Without a context there are no connection settings to build the HTTP client from, so
			// the call fails at once.
			if(requestContext == null) {
				throw new ConnectorException("Internal MelmeTro error: ctx is null in call to ExecSoapService");
			}
			SearchRecord settings = requestContext.GetConnectionSettings();
			// Overrides are merged into the connection settings first, and authscheme is forced to
			// NONE afterwards, so no override can change it.
			settings.Merge(requestContext.GetOverrides());
			settings.Set("authscheme", "NONE");
			SoapServiceClient client = new SoapServiceClient(settings);
			client.SetResponseHandler(this);

			XmlStringBuilder builder = new XmlStringBuilder();
			builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			builder.Append("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"");
			for (IEnumerator2 nsIter = xmlNSDeclarations.Keys(); nsIter.HasNext();) {
				String o_ns = (String)nsIter.Next();
				builder.Append("");
				if(!ValueHelper.IsEmpty(o_ns)) {
					builder.Append(":");
					builder.Append(o_ns);
				}
				builder.Append("=\"");
				builder.Append((String)xmlNSDeclarations.Get(o_ns));
				builder.Append("\"");
			}
			builder.Append(">");		
			
			// A null or empty header omits the soap:Header element entirely instead of sending an
			// empty one.
			if(!ValueHelper.IsEmpty(headerString)) {
				builder.Append("  <soap:Header>\r\n");
				builder.Append(headerString);
				builder.Append("  </soap:Header>\r\n");
			}
			builder.Append("  <soap:Body>\r\n");
			
			// Body XML set through SetBodyXml takes precedence over all element lists.
			if(!ValueHelper.IsEmpty(this.GetBodyXml()))	{
				builder.Append(this.GetBodyXml());
			} else {
				builder.Append("<");
				builder.Append(this.sOp);
				builder.Append("");
				builder.Append(opNameSpace);
				builder.Append("\">");
				IEnumerator2 iter;
				ColumnMap amapentry;
				String avalelem;
				String value;
				//START: additionalElems
				for (iter = additionalElems.Iterator(); iter.HasNext();) {
					amapentry = (ColumnMap)iter.Next();
					avalelem = (String)amapentry.Keys().Next();
					value = (String)amapentry.Get(avalelem);
					if(value != null && !value.Equals("")) {
						builder.Append("<");
						builder.Append(avalelem);
						builder.Append(">");
						builder.Append(ValueHelper.Escape(value));
						builder.Append("</");
						builder.Append(avalelem);
						builder.Append(">");
					}
				}
				//END: additionalElems
				//START: opening tags
				for (iter = wrapperElems.Iterator(); iter.HasNext();) {
					amapentry = (ColumnMap)iter.Next();
					avalelem = (String)amapentry.Keys().Next();
					String attributes = (String)amapentry.Get(avalelem);
					builder.Append("<");
					builder.Append(avalelem);
					if(!ValueHelper.IsEmpty(attributes)) {
						builder.Append(" ");
						builder.Append(attributes);
					}
					builder.Append(">");
				}
				//END: opening tags
				//START: BulkElems
				for (iter = bulkElems.Iterator(); iter.HasNext();) {
					amapentry = (ColumnMap)iter.Next();
					avalelem = (String)amapentry.Keys().Next();
					value = (String)amapentry.Get(avalelem);
					if(value != null && !value.Equals("")) {
						builder.Append("<");
						builder.Append(avalelem);
						builder.Append(">");
						builder.Append(ValueHelper.Escape(value));
						builder.Append("</");
						builder.Append(avalelem);
						builder.Append(">");
					}
				}
				//END: Bulk Elems
				//START: raw elements
				for (iter = rawElems.Iterator(); iter.HasNext();) {
					builder.Append((String)iter.Next());
				}
				//END: raw elements
				//START: closing tags
				for (iter = wrapperElems.Iterator(); iter.HasNext();) {
					amapentry = (ColumnMap)iter.Next();
					avalelem = (String)amapentry.Keys().Next();
					builder.Append("</");
					builder.Append(avalelem);
					builder.Append(">");
				}
				//END: closing tags
				
				builder.Append("</");
				builder.Append(this.sOp);
				builder.Append(">");
			}
			
			builder.Append("  </soap:Body>\r\n");
			builder.Append("</soap:Envelope>");
			
			// SOAPAction carries the plain operation name; custom headers added with
			// AddTransportHeader follow, in key iteration order.
			client.SetHeader("SOAPAction", this.sOp);
			for (IEnumerator2 headerIter = customHeaders.Keys(); headerIter.HasNext();) {
				String akey = (String)headerIter.Next();
				client.AddHeader(akey, (String)customHeaders.Get(akey));
			}
			client.SetHttpVersion("1.0");
			// The content type declares utf-8, matching the XML declaration written at the start
			// of the envelope.
			client.SetContentType("text/xml; charset=utf-8");
			client.SetRequestBody(builder.ToString());
			client.SetPreserveConnection(preserveConnection);
			try {
				client.Post(GetServiceEndpoint());
			} catch(Exception e) {
				String detailedError = "";
				
				if(!ValueHelper.IsEmpty(client.GetDetail()))	{
					detailedError = this.ExtractFaultMessage(client.GetDetail());
				}
				
				if(!ValueHelper.IsEmpty(detailedError)) {
					throw new ConnectorException(detailedError);
				}
				
				throw new ConnectorException(ValueHelper.GetStackTrace(e));
			} finally {
				// Runs on both success and failure, closing the client unless it is already
				// destroyed.
				if(!client.IsDestroyed()) {
					client.Close();
				}
			}
			
			byte[] respBody = client.GetReplyBody();

			String bodyAsString = "";
			// The default utf-8 is used while the flag is set or no charset arrived. For a reply
			// with charset=ISO-8859-1 and the flag cleared, that charset is tried. A failed decode
			// falls back to utf-8 and sets the flag, so later sends go straight to utf-8.
			if(useDefaultCharset || ValueHelper.IsEmpty(charset)) {
				bodyAsString = ValueHelper.DecodeString(respBody, this.defaultCharset);
			} else {
				try	{
					bodyAsString = ValueHelper.DecodeString(respBody, charset);
				} catch(Exception) {
					useDefaultCharset = true;
					bodyAsString = ValueHelper.DecodeString(respBody, this.defaultCharset);
				}
			}
			string ret = bodyAsString;
			
			return ret;
		}
		/// <summary>
		/// Clears cookies, custom headers, warning, header, operation name, namespace URI, element
		/// lists, namespace declarations and endpoint, so a reused instance starts composing a new
		/// request from those blanks.
		/// </summary>
		public void Connect() {
			cookies = new ColumnList();
			customHeaders = new ColumnMap();
			AddWarning("");
			this.SetSoapHeaderXml("");
			this.SetOperationName("");
			SetNamespaceUri("");
			bulkElems = new ColumnList();
			additionalElems = new ColumnList();
			rawElems = new ColumnList();
			wrapperElems = new ColumnList();
			SetServiceEndpoint("");
			xmlNSDeclarations = new ColumnMap();
		}
		public void AddSoapNamespace(String anamespace, String value) {
			// A null or empty prefix is stored under the empty key.
			if (!ValueHelper.IsEmpty(anamespace)) {
				xmlNSDeclarations.Put(anamespace, value);
			} else {
				xmlNSDeclarations.Put("", value);
			}
		}
		public String GetSoapHeaderXml() {
			String ret = headerString;
			return ret;
		}
		public void SetSoapHeaderXml(String s) {
			headerString = s;
		}
		public String GetBodyXml() {
			String ret = this.opElem;
			return ret;
		}
		public void SetBodyXml(String s) {
			this.opElem = s;
		}
		public void SetOperationName(String s) {
			this.sOp = s;
		}
		public void SetNamespaceUri(String s) {
			opNameSpace = s;
		}
		public void AddWarning(String s) {
			this.warning = s;
		}
		public String GetServiceEndpoint() {
			String ret = service_url;
			return ret;
		}
		public void SetServiceEndpoint(String s) {
			service_url = s;
		}
		public ColumnList GetResponseCookies() {
			ColumnList ret = cookies;
			return ret;
		}
		public void AddTransportHeader(String key, String value) {
			customHeaders.Put(key, value);
		}
		public void SetPreserveConnection(bool b) {
			preserveConnection = b;
		}
		public void OnResponseStatus(int i, String name) {
		}
		public void OnTransferError(String s, int i, String name) {
		}
		public void OnResponseCode(int l, String r) {
		}
		public void OnRedirect(int i) {
		}
		public void OnHeaderLine(int l, String r) {
		}
		public void ParseHeader(String s, String v) {
			// Only the charset parameter is taken from Content-Type: "text/xml;
			// charset=ISO-8859-1" yields ISO-8859-1. A part like "charset" with no value, or with
			// more than one equals sign, is ignored.
			if (StringHelper.EqualsIgnoreCase(s, "content-type") && v != null) {
				String[] parts = ValueHelper.Split(v, ';');
				foreach (String part in parts) {
					String trimmedPart = part.Trim();
					if (trimmedPart.ToLower().StartsWith("charset")) {
						String[] subparts = ValueHelper.Split(trimmedPart, '=');
						if(subparts.Length == 2) {
							charset = subparts[1].Trim();
							break;
						}
					}
				}
			} else if (StringHelper.EqualsIgnoreCase(s, "set-cookie") && v != null) {
				// Set-Cookie values accumulate in arrival order until the next Connect and are
				// returned by GetResponseCookies.
				cookies.Add(v);
			}
		}
		public void OnAuthChallenge(String s, bool[] isKeySet) {
		}
		public void ReceiveBody(byte[] body, String originalContentURI, String contentURI, String contentType, bool[] isKeySet) {
			// Keeps the latest body bytes delivered by the client.
			this.body = body;
		}
		public void AddExtraEntry(String sHeader) {
			// Extra entries accumulate; Connect does not clear this list.
			this.extraEntries.Add(sHeader);
		}
		public void OnWarning(String a, String b, String c, String d, String e, bool f) {
		}
		public void OnRetry(int i) {
		}
		public void OnProgressInfo(String s, int i, String name) {
		}
		public void OnChunk(int i, long length, int offset, byte[] buffer) {
		}
	}
}
