/*
 * Builds a SOAP envelope from the configured action, namespace, header, parameters and raw
 * fragments, posts it over HTTP, and turns the XML reply into rows. Reply bytes arrive through a
 * and are either buffered whole or decoded and fed to an event parser. Its start-element, text and
 * end-element callbacks track the current XPath, and elements below the result XPath become
 * columns of a row. In update mode a stack of meta classes qualifies nested field names and splits
 * sub-record collections into separate rows that inherit the parent's columns. Finished rows wait
 * in bufferedResults until R emits them. U must run before Q(true), which creates the parser, and
 * Q(true) must run before D for the reply to be parsed.
 */
using System;

using rfo200D;

namespace rfo200D
{
	internal class WSN : fi, kU, gz
	{
		private bool isUpdate;
		/// <summary>
		/// Lowercased relationship element names mapped to a class name that may be empty; filled
		/// by Jc and consulted only in update mode.
		/// </summary>
		private ffW<string, string> metaNames;
		private string subQueryColumn;
		private ei statusCallback;
		private fRY pstmt = null;
		private string resultXPath = null;
		private string messageBuf = "";
		private byte[] byteBuf = null;
		private fLN declaredNames = new fLN();
		private string soapHeader = null;
		private string soapBody = null;
		private string soapNamespace = null;
		private string soapMethod = null;
		private string serviceUrl = null;
		private string soapAction = null;
		private fLN payloadExtraAttributes = new fLN();
		private fLN payloadHeaders = new fLN();
		private fLN payloadBody = new fLN();
		private fLN payloadExtraData = new fLN();
		private fjX nsDecl = new fjX();
		private fjX httpHeaders = new fjX();
		private kvt xmlParser = null;
		private fjX bodyParameters = null;
		private fjL xPath = new fjL();
		private fLN resultSet = null;	// current result set row
		private fLN subResultSet = null;	// current sub record row
		private string currentColumn = null;
		private string columnAliases = null;
		private fjL fieldName = new fjL();
		private bool shouldAppendFieldName = false;
		/// <summary>
		/// Column name to column index, assigned by putParameter in first-seen order; Q does not
		/// reset it, so indexes persist across requests on the same instance.
		/// </summary>
		private fjX resultCols = new fjX();
		/// <summary>
		/// Result of mergeMaps; it is never cleared, so each call adds to whatever earlier calls
		/// left.
		/// </summary>
		private fjX mappedCols = new fjX();
		private int resultColIndexCounter = -1;
		private fjg classStack = null;		// meta classes stack
		/// <summary>
		/// Finished sub-record rows of the current result row, flushed when that row closes.
		/// </summary>
		private fLN subRecordRows = null;
		private fLN bufferedResults = null;
		private string recordCount = null;
		private string done = null;
		private string queryLocator = null;
		/// <summary>
		/// First error raised inside a parser or transfer callback; callbacks skip their work once
		/// it is set, and D throws it after the connection is closed.
		/// </summary>
		private gS ioException = null;
		private DM utf8Decoder = null;
		private bool inSubRecords = false;
		private int doneCounter = 0;
		private bool parseResponse = false;
		private bool isSingleResultSet = false;
		private bool isQueryServiceMode = false;
		private bool hasSubClass = false;
		private bool hasRows = false;
		private bool isUseDigest = false;
		private bool isStreamParsed = false;
		private Xqv pageProvider = null;
		private DA responseBuffer = new DA();
		/// <summary>
		/// Element names whose text is gathered as one sub-query column, set from semicolon lists
		/// by Jo and Ji.
		/// </summary>
		private Xki<string> subQueryParentOf = new Xki<string>();
		private Xki<string> subQuerySiblingOf = new Xki<string>();
		/// <summary>
		/// Tracks whether a sub-query element is open and of which kind; putSubquery returns it to
		/// None.
		/// </summary>
		private SubQueryState subQueryState = SubQueryState.None;
		private fjL subQueryData = new fjL();
		private kR headerBuffer = null;
		private bool hasSubQueries = false;
		
		/// <summary>
		/// pstmt has to be assigned before Q runs, because Q looks up the page provider on it.
		/// </summary>
		public WSN(fRY pstmt)
		{
			this.pstmt = pstmt;
			this.Q();
		}

		/// <summary>
		/// Resets the request to an empty action, namespace, header, method and URL with no
		/// parameters, and resets the row-parsing state; resultCols, mappedCols, httpHeaders and
		/// resultXPath keep their values.
		/// </summary>
		public void Q()
		{
			m("");
			s("");
			X("");
			E("");
			
			payloadHeaders = new fLN();
			payloadBody = new fLN();
			payloadExtraAttributes = new fLN();
			payloadExtraData = new fLN();
			L("");
			
			nsDecl = new fjX();
			bodyParameters = new fjX();
			
			parseResponse = false;
			metaNames = new ffW<string, string>();
			xPath = new fjL();
			resultSet = null;
			subResultSet = null;
			currentColumn = null;
			fieldName = new fjL();
			shouldAppendFieldName = false;
			
			// Meta classes stack
			classStack = new fjg();
			resultColIndexCounter = 0;
			
			subRecordRows = new fLN();
			bufferedResults = new fLN();
			
			// A missing page provider, or one of another type, is ignored and leaves the field
			// unchanged.
			try {
				pageProvider = (Xqv) pstmt.ek("pageprovider");
			}
			catch (Exception) { }
			
			utf8Decoder = new DM("utf-8", this);
		}

		private string Payload
		{
			// The envelope is rebuilt on every read, so parameters added after one read show up in
			// the next; soapAction must be non-null, which Q ensures by setting it to an empty
			// string.
			get {
				fjL payBuffer = new fjL();				
				payBuffer.dV("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
				
				// Only the merge action gets the xsi namespace on the envelope.
				if (soapAction.Equals("merge"))
				{
					payBuffer.dV("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"");
				}
				else
				{
					payBuffer.dV("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"");
				}
				
				// Put namespaces declarations in the envelope element
				fLp ignsd = nsDecl.R();
				// Each declared namespace becomes an envelope attribute, and an empty prefix
				// yields a default xmlns declaration.
				while(ignsd.uq())
				{
					string prefix = (string) ignsd.ua();
					payBuffer.dV(" xmlns");
					if(!Dz.CT(prefix))
					{
						payBuffer.dV(":");
						payBuffer.dV(prefix);
					}
					
					payBuffer.dV("=\"");
					payBuffer.dV((string) nsDecl.h(prefix));
					payBuffer.dV("\"");
				}
				
				payBuffer.dV(">");

				if(!Dz.CT(soapHeader))
				{
					payBuffer.dV("<SOAP-ENV:Header>");
					payBuffer.dV(soapHeader);
					payBuffer.dV("</SOAP-ENV:Header>");
				}
				
				payBuffer.dV("<SOAP-ENV:Body>");
				// A preset body replaces everything that would otherwise be built from the
				// parameter lists.
				if(!Dz.CT(v()))
					payBuffer.dV(v());
				else
				{
					// Add soap method element
					payBuffer.dV("<");
					payBuffer.dV(soapAction);
					payBuffer.dV("");
					payBuffer.dV(soapNamespace);
					payBuffer.dV("\">");
					
					// Add request parameters
					fLp ike = payloadBody.D();
					// Each entry is a one-pair map, so only its first key is read; entries whose
					// value is null or empty are left out.
					while(ike.uq())
					{
						fjX payloadElementName = (fjX) ike.ua();
						fLp ikee = payloadElementName.R();
						
						string key = (string) ikee.ua();
						string val = (string) payloadElementName.h(key);
						
						if(val != null && !val.Equals(""))
						{
							payBuffer.dV("<");
							payBuffer.dV(key);							
							payBuffer.dV(">");
							payBuffer.dV(Dz.XI(val));
							payBuffer.dV("</");
							payBuffer.dV(key);
							payBuffer.dV(">");
						}
					}
					
					// Extra-data elements are opened here with their value written raw as
					// attribute text, and stay open until the closing loop below, so header
					// parameters and raw fragments end up inside them.
					ike = payloadExtraData.D();
					while(ike.uq())
					{
						fjX extrapayloadElementName = (fjX) ike.ua();
						fLp ikee = extrapayloadElementName.R();
						
						string key = (string) ikee.ua();
						string val = (string) extrapayloadElementName.h(key);
						payBuffer.dV("<");
						payBuffer.dV(key);
						if(!Dz.CT(val))
						{
							payBuffer.dV(" ");
							payBuffer.dV(val);
						}
						payBuffer.dV(">");
					}
					
					ike = payloadHeaders.D();
					while(ike.uq())
					{
						fjX payloadElementName = (fjX) ike.ua();
						fLp ikee = payloadElementName.R();
						
						string key = (string) ikee.ua();
						string val = (string) payloadElementName.h(key);
						
						if(val != null && !val.Equals(""))
						{
							payBuffer.dV("<");
							payBuffer.dV(key);
							payBuffer.dV(">");
							payBuffer.dV(Dz.XI(val));
							payBuffer.dV("</");
							payBuffer.dV(key);
							payBuffer.dV(">");
						}
					}
					
					// Add extra raw XML data if there is any
					ike = payloadExtraAttributes.D();
					while(ike.uq())
					{
						string soapparamtag = (string) ike.ua();
						payBuffer.dV(soapparamtag);
					}
					
					// Close the extra data tags
					ike = payloadExtraData.D();
					// Closing tags are written in the order the elements were added.
					while(ike.uq())
					{
						fjX extrapayloadElementName = (fjX) ike.ua();
						fLp ikee = extrapayloadElementName.R();
						
						string key = (string) ikee.ua();
						payBuffer.dV("</");
						payBuffer.dV(key);
						payBuffer.dV(">");
					}
					
					payBuffer.dV("</");
					payBuffer.dV(soapAction);
					payBuffer.dV(">");
				}
				
				payBuffer.dV("</SOAP-ENV:Body>");
				
				payBuffer.dV("</SOAP-ENV:Envelope>");
				
				string strPayload = payBuffer.ToString();				
				
				return strPayload;
			}
		}

		public void Q(bool parse)
		{
			parseResponse = parse;
			
			if (parse)
			{
				xmlParser = new kvt();
				// Registers this instance for the parser's start-element, text and end-element
				// callbacks.
				xmlParser.h(this);
				xmlParser.J(false);
				xmlParser.g(false);
				xmlParser.wd("CacheContent=false");
				xmlParser.wd("CheckPendingException=false");
				
				// Trims a trailing slash so the result XPath can equal the built path, which never
				// ends in one; for example "/a/records/" becomes "/a/records".
				if (resultXPath.EndsWith("/"))
				{
					resultXPath = fjR.g(resultXPath, 0, resultXPath.Length - 1);
				}
				
				// Every parsed request starts with fresh declared names, buffered rows and
				// response bytes.
				declaredNames = new fLN();
				bufferedResults = new fLN();
				responseBuffer = new DA();
				// H tracks sub-queries only when at least one parent or sibling node name has been
				// registered.
				hasSubQueries = subQueryParentOf.kd() + subQuerySiblingOf.kd() > 0;
			}
		}

		public void J(string aliases)
		{
			columnAliases = aliases;
		}

		public void W()
		{
			this.D(true);
		}
		
		public void D(bool waitforResult)
		{
			if (pstmt == null) {
			    throw WSj.X("SoapException", "Internal MelmeTro error: ctx is null in call to ExecSoapService");
			}
			
			WX realweb = new WX(pstmt.dH());
			
			// Queued HTTP headers apply to this request only and are cleared afterwards.
			fLp iHp = httpHeaders.R();
			while(iHp.uq())
			{
				string key = (string) iHp.ua();
				string val = (string) httpHeaders.h(key);
				realweb.n(key, val);
			}
			httpHeaders.Clear();				
			
			WtN.D(realweb, isUseDigest);
			realweb.iB(F());
			realweb.aK("text/xml; charset=utf-8");
			// For example, namespace "urn:x" and action "query" give a SOAPAction of
			// "urn:x/query".
			realweb.n("SOAPAction", soapNamespace + "/" + soapAction);
			fL httpget = new fL(realweb, waitforResult);
			
			// Registers this instance to receive transfer data through a and errors through e.
			httpget.p(this);
			
			try
			{
				try
				{
					httpget.n(Payload);
					httpget.c();
				}
				catch (DS e)
				{
					// responseBuffer holds the reply only when stream parsing is off, since a
					// writes to it only then.
					string response = responseBuffer.L();
					
					// Extract the fault out of the returned SOAP message
					if (!Dz.CT(e.F()))
					{
						kvA xmlSubParser = new kvA();
						
						xmlSubParser.Y(true);
						xmlSubParser.Q(true);
						
						try
						{
							xmlSubParser.I(response);
							xmlSubParser.Y();
							
							xmlSubParser.D("/soapenv:envelope/soapenv:body/soapenv:fault/faultstring");
						}
						catch (Exception)
						{
							throw new DS(e.F());
						}
						
						string msgReasons = xmlSubParser.J();
						// For the two invalid-session faults the OAuth tokens are refreshed, but
						// only when no token property is set explicitly and InitiateOAuth is
						// GETANDREFRESH; the Dj with code 300 tells the caller to retry.
						if (msgReasons.Contains("INVALID_SESSION_ID: Invalid Session ID found in SessionHeader: Illegal Session. Session not found, missing session hash")
							|| msgReasons.Contains("INVALID_SESSION_ID: This session is not valid for use with the API"))
						{
							// Refresh the OAuth tokens and let the caller retry the request.
							Yg connection = (Yg)pstmt.ek("connection");
							if (!HasConfiguredValue(connection) && Dz.ly(connection.qH("InitiateOAuth"), "GETANDREFRESH")) 
							{
								Wki.T(connection);
								connection.fa();
								throw new Dj("300", "Invalid session. Retry.");
							} 
						}
						
						// Any other fault, or a session fault that cannot be refreshed, surfaces
						// as its faultstring.
						throw new DS(msgReasons);
					}
					
					// A failure with an empty message is swallowed; when parsing is off, the raw
					// reply is kept in messageBuf.
					if (!parseResponse)
					{
						messageBuf = response;
					}
				}
			}
			finally
			{
				// The connection is always closed first; a callback error then replaces any
				// exception already leaving the try block.
				httpget.l();
				
				if (ioException != null)
				{
				    throw ioException;
				}
			}
		}

		/// <summary>
		/// Reads a comma-separated list of property names from the connection and returns true as
		/// soon as one of them has a non-blank value; an empty list gives false.
		/// </summary>
		private static bool HasConfiguredValue(Yg connection) {
		    string names = connection.Vy(XjL.OAuthTokenProperties);
		    if (!Dz.CT(names))
		    {
				string[] parts = Dz.gS(names, true, ',');
				for (int index = 0; index < parts.Length; index++)
				{
					string part = parts[index];
					string prop = connection.qH(part);
					
					if (prop != null && prop.Trim().Length > 0)
					{
						return true;
					}
				}
		    }
		    
		    return false;
		}

		public void R(fRY q)
		{
			// Each buffered row is handed to the statement as a fresh output row filled with the
			// row's values and the column map from T, then emitted through dk.
			fjX columns = T(columnAliases);
			
			try
			{
				for (int i = 0; i < bufferedResults.L(); i++)
				{
					fYC row = pstmt.dM();
					((fYN) row).eG(true);
					((fYN) row).eP((fLN) bufferedResults.F(i));
					((fYN) row).et(columns);
					hasRows = true;
					pstmt.dk();
				}
			}
			catch (gS) { }
			
			// A gS while emitting silently stops the remaining rows, and the buffer is cleared
			// either way.
			bufferedResults.Clear();
		}

		public fjX T(string aliases)
		{
			// Parses aliases of the form "a=x;b=y" and merges them with resultCols. Keys must be
			// lowercase to match, because mergeMaps lowercases column names; for example
			// "name=AccountName" with resultCols {Name→0} maps AccountName→0.
			fjX aliasMap = new fjX();
			
			if (!Dz.CT(aliases))
			{
				string[] pairs = Dz.gD(aliases, true, ";");
				foreach (string item in pairs)
				{
					string[] pair = Dz.gD(item, true, "=");
					aliasMap.X(pair[0], pair[1]);
				}
			}
			
			return mergeMaps(resultCols, aliasMap);
		}
		
		public void I(string paramName, string paramVal)
		{
			// Each call adds its own one-pair map, so the same name can appear more than once, in
			// call order; g behaves the same way for body parameters.
			fjX headerElement= new fjX();
			headerElement.X(paramName, paramVal);
			payloadHeaders.Add(headerElement);
		}
		
		public void g(string paramName, string paramVal)
		{
			fjX soapparam = new fjX();
			soapparam.X(paramName, paramVal);
			payloadBody.Add(soapparam);
		}
		
		public void v(string paramraw)
		{
			// The raw XML is appended unescaped after the header parameters.
			payloadExtraAttributes.Add(paramraw);
		}
		
		public void o(string parameter, string parameterValue)
		{
			// Queues an element that wraps the header parameters and raw fragments, with
			// parameterValue written as raw attribute text.
			fjX extrasoapParam= new fjX();
			extrasoapParam.X(parameter, parameterValue);
			payloadExtraData.Add(extrasoapParam);
		}

		public void T(string prefix, string ns)
		{
			// An empty or null prefix declares the default namespace, as o(string) does.
			if (!Dz.CT(prefix))
			{
				nsDecl.X(prefix, ns);
			}
			else
			{
				nsDecl.X("", ns);
			}
		}

		public void o(string ns)
		{
			nsDecl.X("", ns);
		}

		public void U(string xpath)
		{
			resultXPath = xpath;
		}

		public void h(bool streamParsed)
		{
			isStreamParsed = streamParsed;
		}
		
		public string p()
		{
			// Response text is collected only when stream parsing is off.
			return responseBuffer.L();
		}
		
		public string h()
		{
			return soapHeader;
		}
		
		public void s(string value)
		{
			soapHeader = value;
		}
		
		public string v()
		{
			return soapBody;
		}
		
		public void n(string value)
		{
			soapBody = value;
		}
		
		public void X(string value)
		{
			soapAction = value;
		}
		
		public void E(string value)
		{
			soapNamespace = value;
		}
		
		public void m(string value)
		{
			soapMethod = value;
		}
		
		public string F()
		{
			return serviceUrl;
		}
		
		public void L(string value)
		{
			serviceUrl = value;
		}
		
		public void JQ(bool useDigest)
		{
			isUseDigest = useDigest;
		}
		
		public fLN L()
		{
			return declaredNames;
		}
		
		public byte[] o()
		{
			return byteBuf;
		}
		
		/*------------------- Utils -------------------*/

		private fjX mergeMaps(fjX from, fjX aliases)
		{
			// Returns null when from is null; otherwise each string column is renamed to its alias
			// or to its lowercased name, so "Id" with no alias becomes "id", and non-string keys
			// are copied as they are.
			if (from == null) return null;
			
			fLp it = Dz.GP (from);
			
			while (it.uq())
			{
				object key = it.ua();
				object val = from.h(key);
				
				if (key is string)
				{
					string lowerKey = ((string) key).ToLower();
					string colloquialKey = "";
					
					if (aliases.ContainsKey(lowerKey))
					{
						colloquialKey = "" + aliases.h(lowerKey);
					}
					else
					{
						colloquialKey = lowerKey;
					}
					
					mappedCols.X(colloquialKey, val);
				} else
				{
					mappedCols.X(key, val);
				}
			}
			
			return mappedCols;
		}
		
		private void setFilledList(fLN list, object value, int pos)
		{
			// Pads the list with nulls up to pos and then sets pos; with a list of 2 entries and
			// pos 4, nulls are added at 2, 3 and 4, and index 4 then gets the value.
			for (int i = list.L(); i <= pos; i++)
				list.Add(null);
			
			list.X(value, pos);
		}
		
		private void addResultSetToBuffer (fLN toAdd)
		{
			bufferedResults.Add (toAdd);
			// doneCounter counts every row that is buffered.
			++doneCounter;
		}
		
		private void putParameter (fLN rowToUpdate, string name, string val)
		{
			// A new column takes the next index, so the first column seen is 0 and the next is 1;
			// every row stores its value at the column's index, padded with nulls.
			object containsName = resultCols.h(name);
			int index;
			if (containsName == null)
			{
				index = resultColIndexCounter++;
				resultCols.X(name, index);
			}
			else
			{
				index = ((int)containsName);
			}
			
			setFilledList(rowToUpdate, val, index);
		}
		
		/*------------------- Parser callbacks -------------------*/
		
		public void y(int len, string val)
		{
		}
		
		public void S(string elem, int len, string val)
		{
		}
		
		public void e(int direction, string val)
		{
			// Only the first error is kept, and only for a non-zero direction.
			if (direction != 0 && ioException == null)
				ioException = new gS("0", val);
		}
		
		public void e(int dir)
		{
		}
		
		public void d(int dir, string ns)
		{
		}
		
		public void u(string a, string b)
		{
		}
		
		public void j(int dir, string ns, string type)
		{
		}

		public void l(string prefix, bool[] isNull)
		{
		}
		
		public void a(byte[] val, string localname, string uri, string qname, bool[] isNull)
		{
			// Only the most recent binary value is kept.
			byteBuf = val;
		}

		public void d(string name)
		{
			declaredNames.Add (name);
		}

		public void q (string elem, string type, string localname, string uri, string qname, bool isNull)
		{
		}
		
		public void u(int level)
		{
		}
		
		public void x(string elem, int len, string val)
		{
		}
		
		public void NV(string val)
		{
			try
			{
				// Text is collected only between a start element and its end, and only while no
				// error is recorded; several chunks for one element are joined.
				if (shouldAppendFieldName && ioException == null)
				{
					fieldName.dV(Dz.XE(val));
				}
			}
			catch (Exception)
			{
				// On a conversion failure the text is dropped and the error is kept for D to
				// throw.
				fieldName.K(0);
				ioException = WSj.X("soap", "Unable to process SOAP response, " +
				    "conversion from byte to string failed.");
			}
		}

		public void Nk(string val)
		{
		}
		
		// End Element
		public void f(string namespaceProp, string name, string prefix, bool nullbln)
		{
			// Prefixes are removed so the name matches what H appended to the path.
			name = dischargeNamespace(name);
			
			string xpathStr = xPath.ToString();
			
			// End of a result row
			if (xpathStr.Equals(resultXPath))
			{
				// A locator that was read before this row closed is stored in the row as column
				// rows@next.
				if (queryLocator != null && resultSet != null)
				{
					putParameter(resultSet, "rows@next", queryLocator);
				}
				
				// When sub records were collected, each becomes its own row carrying the parent's
				// non-null columns at the same indexes, and the parent row itself is not buffered.
				if (subRecordRows.L() > 0)
				{
					// Copy the parent columns into each sub record row
					for (int i = 0; i < subRecordRows.L(); i++)
					{
						fLN subRow = (fLN) subRecordRows.T(i);
						
						if (resultSet != null)
						{
							for (int j = 0; j < resultSet.L(); j++)
							{
								object tmpObj = resultSet.T(j);
								if (tmpObj != null)
								{
									setFilledList(subRow, tmpObj, j);
								}
							}
						}
						
						addResultSetToBuffer(subRow);
					}
					
					subRecordRows = new fLN();
				}
				else if (resultSet != null && !isSingleResultSet)
				{
					WSC currMeta = classStack.Q() == 0 ? null : (WSC) classStack.K();
					if (!(isUpdate && !hasSubClass && isQueryServiceMode && (currMeta == null || !currMeta.S)))
					{
						addResultSetToBuffer(resultSet);
					}
				}
				
				resultSet = null;
				hasSubClass = false;
				
				if (isUpdate)
				{
					// Pops the class that was pushed when the row started.
					classStack.L();
				}
			}
			
			// In update mode, closing the top class's element pops it, and a closing records
			// element inside sub records completes a sub row.
			if (isUpdate)
			{
				WSC lastMeta = classStack.Q() == 0 ? null : (WSC) classStack.K();
				if (lastMeta != null && lastMeta.q.Equals(name))
				{
					classStack.L();
					
					if (lastMeta.q.Equals("records") && inSubRecords)
					{
						subRecordRows.Add(subResultSet);
						subResultSet = null;
					}
				}
				else if (metaNames.ContainsKey(name.ToLower()))
				{
					inSubRecords = false;
				}
			}
			
			// Outside a row, the done, queryLocator and size values are read when the current path
			// contains "result/" followed by that name.
			if (name.Equals("done") && resultSet == null && xPath.Y("result/done") != -1)
			{
				done = fieldName.ToString();
			}
			else if (name.Equals("queryLocator") && resultSet == null && xPath.Y("result/queryLocator") != -1)
			{
				// The locator is kept for paging rows only when the query check succeeds;
				// otherwise it goes to the page provider, if there is one.
				if (isNotSaveCallResponse())
				{
					queryLocator = fieldName.ToString();
				}
				else if (pageProvider != null)
				{
					pageProvider.bH(fieldName.ToString());
				}
			}
			else if (name.Equals("size") && resultSet == null && xPath.Y("result/size") != -1)
			{
				recordCount = fieldName.ToString();
			}
			else if (resultSet != null && currentColumn != null && shouldAppendFieldName)
			{
				// Any other element that has a column inside a row stores its text, in the sub row
				// while sub records are open.
				fLN rowToUpdate = inSubRecords ? subResultSet : resultSet;
				
				if (rowToUpdate != null)
				{
					string data = fieldName.ToString();
					putParameter(rowToUpdate, currentColumn, data);
					
					// Non-empty text inside an open sub-query is also added to the sub-query text;
					// errors are reported to the status callback as code 3 instead of being
					// thrown.
					if (!Dz.CT(data) && subQueryState != SubQueryState.None)
					{
						try
						{
							parseUpdateContinuation();
						}
						catch (gS e)
						{
							if (statusCallback != null)
							{
								statusCallback.af(3, "300", e);
							}
						}
					}
				}
			}
				
			// Remove the element from the XPATH, taking into account the separator
			int truncVal = xPath.L() - (name.Length + 1);
			xPath.K(truncVal);
			
			fieldName.K(0);
			shouldAppendFieldName = false;
			
			// Closing a registered sub-query node stores its collected text as a single column of
			// the row; this runs after the path has been cut.
			if (subQueryState != SubQueryState.None && resultSet != null &&
				(subQueryParentOf.Contains(name) || subQuerySiblingOf.Contains(name)))
			{
				putSubquery();
			}
			
			currentColumn = null;
		}
		
		private string dischargeNamespace (string name)
		{
			string returnString = name;
			
			// Keeps the part after the first colon, so "ns:Id" gives "Id".
			int indexOf = name.IndexOf (":");
			
			if (indexOf != -1)
			{
				// strip off element namespaces
				returnString = fjR.X (name, indexOf + 1);
			}
			
			return returnString;
		}
		
		public void NS(string elem)
		{
		}
		
		public void Nw(string elem, string[] val)
		{
		}

		public void Nj(string elem)
		{
		}

		public void Nx(string elem)
		{
		}

		public void Ny(string elem)
		{
		}
		
		public void NN(string elem, string val)
		{
		}
		
		// Start Element
		public void H(string namespaceProp, string name, string prefix, bool nullbln)
		{
			// Update the XPath
			name = dischargeNamespace (name);
			// Every start element adds "/name" to the path, and f removes it again.
			xPath.dV("/" + name);
			
			string xpathStr = xPath.ToString();
			
			// Start of a result row
			if (xpathStr.Equals(resultXPath))
			{
				resultSet = new fLN();
				
				if (isUpdate)
				{
					pushMetaClass(name);
				}
			}
			
			// Inside a row the column is the path below the result path, so result path
			// "/r/records" and path "/r/records/Account/Name" give column "Account/Name"; update
			// mode replaces this below.
			if (xPath.Y(resultXPath) != -1 && xPath.L() > resultXPath.Length && resultSet != null)
			{
				currentColumn = fjR.s(xPath, resultXPath.Length + 1);
				
				if (isUpdate)
				{
					string lowerName = name.ToLower();
					
					// A relationship listed in metaNames that is not a custom __c name pushes a
					// class. If no type is found, sub-record mode starts; otherwise the row gains
					// a nested class. Either way the element itself is not a column.
					if (!lowerName.EndsWith("__c") && metaNames.ContainsKey(lowerName))
					{
						WSC meta = pushMetaClass(name);
						if (meta == null)
						{
							inSubRecords = true;
						}
						else
						{
							hasSubClass = true;
						}
						
						currentColumn = null;
					}
					else if (inSubRecords)
					{
						// Inside sub records, each records element starts a new sub row, and other
						// fields are qualified by the class on top, such as "Contacts.LastName".
						if (name.Equals("records"))
						{
							currentColumn = null;
							pushMetaClass(name);
							subResultSet = new fLN();
						}
						else
						{
							WSC parentMeta = (WSC) classStack.K();
							currentColumn = parentMeta.k + "." + name;
						}
					}
					else
					{
						// Outside sub records, fields of an aggregate class keep their bare names,
						// while others get the class name as a prefix, such as "Account.Name".
						WSC parentMeta = (WSC) classStack.K();
						if (parentMeta.S)
						{
							currentColumn = name;
						}
						else
						{
							currentColumn = parentMeta.k + "." + name;
						}
					}
				}
			}
			else
			{
				currentColumn = null;
			}
			
			// Clears the text buffer for this element and opens it for text.
			fieldName.K(0);
			shouldAppendFieldName = true;
			
			// Sub-query errors are reported to the status callback as code 3 instead of stopping
			// the parse.
			if (hasSubQueries)
			{
				try
				{
					startSubQuery(name);
				}
				catch (gS e)
				{
					if (statusCallback != null)
					{
						statusCallback.af(3, "300", e);
					}
				}
			}
		}
		
		// Puts a new meta class for the element on the classes stack
		private WSC pushMetaClass(string name)
		{
			// Elements named owner, who and what get a class named after the element itself,
			// whatever their type.
			if (name.ToLower().Equals("owner") || name.ToLower().Equals("who") ||
				name.ToLower().Equals("what"))
			{
				WSC c = new WSC();
				c.q = name;
				c.k = name;
				
				classStack.v(c);
				return c;
			}
			
			string elemUri = null;
			string elemName = null;
			
			// Determine the element type from its attributes
			for (int p = 0; p < xmlParser.R(); p++)
			{
				elemUri = xmlParser.F(p);
				
				if (elemUri.Equals("type"))
				{
					elemName = xmlParser.E(p);
				}
				
				if (elemName != null)
				{
					int paramIndex = elemName.IndexOf(":");
					string elemTag = fjR.X(elemName, paramIndex + 1);
					
					string nametotest = name.Equals("records") ? elemTag : name;
					
					if (paramIndex != -1)
					{
						WSC currMeta = new WSC();
						
						currMeta.q = name;
						string translatedMetaName = metaNames.n(nametotest.ToLower());
						if (translatedMetaName != null && !translatedMetaName.Equals(""))
						{
							currMeta.k = translatedMetaName;
						} else {
							currMeta.k = elemTag;
						}
						
						// An AggregateResult class sets S, which makes its fields unqualified
						// columns.
						if (currMeta.k.Equals("AggregateResult"))
						{
							currMeta.S = true;
						}
						
						classStack.v(currMeta);
						return currMeta;
					}
				}
			}
			
			// Without a prefixed type nothing is pushed and null is returned.
			return null;
		}
		
		public void Na(string a, string b)
		{
		}
		
		public void JR(bool isupdate)
		{
			isUpdate = isupdate;
		}
		
		public void Jc(string pairs)
		{
			// For "Contacts=Contact,Owner", metaNames gets contacts→Contact and owner→empty; an
			// empty translation lets pushMetaClass fall back to the type tag.
			string[] items = Dz.gD (pairs, true, ",");
			
			foreach (string item in items)
			{
				string[] pair = Dz.gD (item, true, "=");
				metaNames.K (pair[0].ToLower (), pair.Length > 1 ? pair[1] : "");
			}
		}
		
		public void Jb (bool b)
		{
			isSingleResultSet = b;
		}
		
		public void JT (bool b)
		{
			isQueryServiceMode = b;
		}
		
		public void P(char[] buf, int offs, int len)
		{
			// Forwards decoded characters to the parser and does nothing when parsing was not
			// enabled.
			if (xmlParser != null)
			{
				xmlParser.Y (buf, offs, len);
			}
		}
		
		public void a(int direction, byte[] buffer, int offs, int len)
		{
			// Only direction 1 data is handled, buffered whole or decoded when stream parsing is
			// on. Failures are stored rather than thrown, and later data is ignored once an error
			// exists.
			if (direction == 1 && ioException == null)
			{
				try
				{
					if (!isStreamParsed)
					{
						responseBuffer.p(buffer, offs, len);
					}
					else
					{
						utf8Decoder.F (buffer, offs, len);
					}
				}
				catch (Exception e)
				{
					if (e is gS)
					{
						ioException = ((gS) e);
					}
					else
					{
						ioException = new gS("TextDecoder", Dz.GY(e));
					}
				}
			}
		}

		public void Jv(ei statusCallback)
		{
			this.statusCallback = statusCallback;
		}
		
		public void Jo (string names)
		{
			setSubQueryParentNodes (subQueryParentOf, names);
		}
		
		public void Ji(string names)
		{
			setSubQueryParentNodes (subQuerySiblingOf, names);
		}
		
		private static void setSubQueryParentNodes(Xki<string> nodes, string names)
		{
			string[] items = Dz.gD(names, true, ";");
			Dz.hC(nodes, items);
		}
		
		#region Sub Queries
		private void startSubQuery(string name)
		{
			// Entering a parent node resets the collected text, and entering a sibling node reuses
			// one headerBuffer, created on first use. The sub-query column is the current column,
			// or the element name when there is none.
			if (subQueryParentOf.Contains(name))
			{
				subQueryState = SubQueryState.Parent;
			}
			else if (subQuerySiblingOf.Contains(name))
			{
				subQueryState = SubQueryState.Sibling;
			}
			else
			{
				return;
			}
			
			subQueryColumn = currentColumn != null ? currentColumn : name;
			
			if (subQueryState == SubQueryState.Parent)
			{
				subQueryData.K(0);
			}
			else if (headerBuffer == null)
			{
				headerBuffer = new kR();
				headerBuffer.Y(false);
			}
			else
			{
				headerBuffer.v();
			}
		}
		
		private void parseUpdateContinuation ()
		{
			// Runs from f before the element leaves the path. A sibling records the path from the
			// sub-query column onward with its text, so path "/r/records/Notes/x/Body" and column
			// "Notes" give "Notes/x/Body"; a parent only appends the text.
			if (subQueryState == SubQueryState.Sibling)
			{
				string currXPath = xPath.ToString ();
				int indexOf = currXPath.IndexOf (subQueryColumn);
				if (indexOf >= 0)
				{
					string childPath = fjR.X (currXPath, indexOf);
					
					headerBuffer.J (childPath,
						fieldName.ToString ());
				}
			} else
			{
				subQueryData.dV (fieldName.ToString ());
			}
		}
		
		private void putSubquery ()
		{
			string settext = (subQueryState == SubQueryState.Parent) ? subQueryData.ToString () : headerBuffer.ToString ();
			// Empty collected text is stored as null.
			putParameter (resultSet, subQueryColumn, settext.Length == 0 ? null : settext);
			subQueryState = SubQueryState.None;
			subQueryColumn = null;
		}
		#endregion

		private bool isNotSaveCallResponse ()
		{
			// Any failure, including a missing query or one of another type, counts as false.
			try
			{
				return ((Xtz) pstmt.ek ("query")).g();
			}
			catch (Exception)
			{
				return false;
			}
		}
		
		private enum SubQueryState
		{
			None,
			Parent,
			Sibling
		}
	}
}
