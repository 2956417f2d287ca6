/*
 * Builds a SOAP envelope from a method name, namespace URI, optional header and parameter list,
 * sends it through the base transport, and loads the reply into a MarkupParser to rebuild response
 * parameters. RunOperationState maps phase numbers onto steps: 0 resets, 1 builds, sends and
 * parses, 2 clears state and runs base phase 4, 3 only builds, 4 only sends, and 5 only parses.
 * operationPhase, guarded by a lock on P, rejects a second phase while one is running and is
 * cleared in a finally block. Parse events from the transport are forwarded to the socket object
 * when it is a ConnectionBase. Prefixes, method attributes and the parse flag are read and written
 * as named options.
 */
#pragma warning disable

namespace DataProvider
{
	using System;

	/// <summary>
	/// Class used to build SOAP requests.
	/// </summary>
        internal sealed class SoapRequest : DnsHttpTransportBase
        {

		// The operation phase currently being performed.
		private int operationPhase = 0;

		// The SOAP message version number.
		private int soapVersion = 0;

		// The mode used for SOAP header and parameters.
		private int mode = 1;

		// The URI for the SOAP encoding namespace.
		private string soapEncodingURI = "http://schemas.xmlsoap.org/soap/encoding/";

		// The contents of the SOAP header.
		private string header = "";

		// The SOAP method name.
		private string methodName = "";

		// The SOAP method namespace URI.
		private string methodNamespaceURI = "";

		// The SOAP method namespace prefix.
		private string methodNamespacePrefix = "m";

		// The prefix of the encodingStyle attribute.
		private string encodingStyleNamespacePrefix = "encodingStyle";

		// The value of the SOAPAction header.
		private string soapAction = "";

		// The attributes to add to the method element.
		private string elementName = "";

		// Whether the response is parsed after sending.
		protected internal bool parseResponse = true;

		// Handles the XML side
		private MarkupParser subTree = null;

		// The connection that receives the parse events
		private ConnectionBase methodStack = null;

		// The parameter stack
		private ItemList parameters = new ItemList();

		/// <summary>
		/// When the socket is a ConnectionBase, it also becomes the target of the forwarded parse
		/// events. The parser tracks elements and builds a DOM so that ParseResponseBody can walk
		/// the reply by path. An ArchiveException thrown during setup is ignored.
		/// </summary>
		public SoapRequest(object socket, object @lock) : base(socket, @lock) 
		{
			if (socket is ConnectionBase)
			{
				methodStack = (ConnectionBase) socket;
			}
			pY(0L);
			subTree = new MarkupParser(null, @lock);
			try
			{
				subTree.SetTrackElements(true);
				subTree.SetBuildDom(true);

				this.SetParameterCount(0);
			}
			catch (ArchiveException e)
			{
			}
			p(true);
		}

		/// <summary>
		/// The parser is disposed before the base class releases its own stream.
		/// </summary>
		public override void ReleaseXmlStream(bool bye)
		{
			if (subTree != null)
			{
				subTree.Dispose();
			}

			base.ReleaseXmlStream(bye);
		}
		public string GetRequestPacket()
		{
			string requestPacket = StringHelper.rO(mQ());
			return requestPacket;
		}

		/// <summary>
		/// A bare key reads an option. A key with a value stores it and returns "". XSubTree and
		/// RequestPacket are read only when bare; with a value they fall through to the base class.
		/// </summary>
		protected internal override string GetOptionValue(ConfigEntry source)
		{
			if (source.KeyIs("IgnoreBadAttributePrefixes") || source.KeyIs("IgnoreBadElementPrefixes") || source.KeyIs("CacheContent") || source.KeyIs("PreserveWhitespace"))
			{
				return subTree.GetFeature(source);
			}

			if (source.KeyIs("MethodNamespacePrefix"))
			{
				if (source.IsBareKey())
				{
					return methodNamespacePrefix;
				}
				methodNamespacePrefix = source.GetRawValue();
			}
			else if (source.KeyIs("EncodingStyleNamespacePrefix"))
			{
				if (source.IsBareKey())
				{
					return encodingStyleNamespacePrefix;
				}
				encodingStyleNamespacePrefix = source.GetRawValue();
			}
			else if (source.KeyIs("XSubTree") && source.IsBareKey())
			{
				return GetResponseXml();
			}
			else if (source.KeyIs("RequestPacket") && source.IsBareKey())
			{
				return GetRequestPacket();
			}
			else if (source.KeyIs("MethodAttributes"))
			{
				if (source.IsBareKey())
				{
					return elementName;
				}

				elementName = source.GetRawValue();
			}
			else if (source.KeyIs("ParseResponse"))
			{
				if (source.IsBareKey())
				{
					// string.Concat of a bool yields "True" or "False".
					return string.Concat(parseResponse);
				}

				parseResponse = source.GetBoolean();
			}
			else
			{
				return base.GetOptionValue(source);
			}

			return "";
		}


		public override void ResetOperation()
		{
			RunOperationState(0);
		}

		public override void ExecuteOperation()
		{
			RunOperationState(2);
		}

		public override int GetOperationState()
		{
			int i = operationPhase;
			return i;
		}

		public void SetSoapAction(string method)
		{
			soapAction = (method != null ? method : "");
		}

		public void SetMethodName(string name)
		{
			// Setting the name or the namespace rebuilds soapAction as namespace#name; for
			// example, "urn:x" and "Add" give "urn:x#Add". This overwrites an earlier
			// SetSoapAction value, so call SetSoapAction after these setters.
			methodName = (name != null ? name : "");
			if ((methodNamespaceURI.Length > 0) || (methodName.Length > 0))
			{
				soapAction = methodNamespaceURI + "#" + methodName;
			}
		}

		public void SetMethodNamespace(string namespaceURI)
		{
			methodNamespaceURI = (namespaceURI != null ? namespaceURI : "");
			if ((methodNamespaceURI.Length > 0) || (methodName.Length > 0))
			{
				soapAction = methodNamespaceURI + "#" + methodName;
			}
		}

		public int GetSoapVersion()
		{
			int i = soapVersion;
			return i;
		}

		/// <summary>
		/// Gets the response as a string.
		/// </summary>
		public string GetResponseXml()
		{
			string response = subTree.GetNodeValue();
			return response;
		}

		/// <summary>
		/// Gets a list containing the namespaces.
		/// </summary>
		public ItemList GetParameters()
		{
			ItemList namespaces = subTree.GetNamespaces();
			return namespaces;
		}

		private void SetParameterCount(int paramCount)
		{
			// A negative count throws 202. A count of 0 empties the list, which is how parameters
			// are cleared.
			if (paramCount < 0)
			{
				throw new ArchiveException(202, "SOAPParamCount must be greater than or equal to 0.");
			}

			this.parameters.Resize(paramCount);
		}

		public void SetEncodingNamespace(string encodingScheme)
		{
			soapEncodingURI = (encodingScheme != null ? encodingScheme : "");
		}

		public string GetPayload()
		{
			// Uses the bytes from Np when there are any, otherwise those from mQ.
			byte[] b = Np();
			string request = StringHelper.rO(b.Length != 0 ? b : mQ());
			return request;
		}

		public void SelectPath(string pEncoding)
		{
			subTree.ValidateXPath(pEncoding);
		}

		/// <summary>
		/// The namespace of the SOAP envelope
		/// </summary>
		public string GetEnvelopeNamespace()
		{
			// Version 1 selects the SOAP 1.2 envelope namespace and content type, which carries
			// the action. Any other value selects the SOAP 1.1 forms, where the action goes in a
			// separate SOAPAction header.
			if (GetSoapVersion() == 1)
			{
				return "http://www.w3.org/2003/05/soap-envelope";
			}
			else
			{
				return "http://schemas.xmlsoap.org/soap/envelope/";
			}
		}

		public string GetContentType()
		{
			if (GetSoapVersion() == 1)
			{
				return "application/soap+xml; action=\"" + this.soapAction + "\";charset=UTF-8";
			}
			else
			{
				return "text/xml;charset=UTF-8";
			}
		}

		/// <summary>
		/// Overridden from base class.
		/// Goes thru phases.
		/// </summary>
		/// <param name="pUserPhase"> </param>
		/// <exception cref="ArchiveException"> </exception>
		public override void RunOperationState(int pUserPhase)
		{
			method(pUserPhase);
		}

		// Escapes &, < and > in the text; double quotes are escaped only
		// when isPostData is set.
		private static string URLEncode(string data, bool isPostData)
		{
			// For example, with isPostData true, a<b & "c" becomes a&lt;b &amp; &quot;c&quot;.
			// Parentheses pass through unchanged.
			TextBuilder2 sb = new TextBuilder2();
			for (int i = 0; i < data.Length; i++)
			{
				char x = data[i];
				switch (x)
				{
					case '\t':
					case '\n':
					case '\r':
					case ' ':
					case '!':
					case '-':
					case '\'':
					case '*':
					case '=':
						sb.byu(x);
						break;

					case '"':
						if (isPostData)
						{
							sb.byu("&quot;");
						}
						else
						{
							sb.byu(x);
						}

						break;

					case '(':
					case ')':
					case '>':
					case '<':
					case '&':
						sb.byu((x == '&') ? "&amp;" : (x == '>') ? "&gt;" : (x == '<') ? "&lt;" : Convert.ToString(x));
						break;

					default:
						sb.byu(x);
						break;
				}
			}
			string t = sb.d();
			return t;
		}

		/// <summary>
		/// Runs the given operation phase.
		/// </summary>
		/// <param name="userPhase"> </param>
		/// <exception cref="ArchiveException"> </exception>
		private void method(int userPhase)
		{
			// Phase 0 resets without taking the lock or checking whether the object is busy.
			if (userPhase == 0)
			{
				this.fX();
				return;
			}

			// The busy check and the setting of the phase happen under one lock, so two callers
			// cannot both start a phase.
			lock (((ByteConstants)this).P)
			{
				if (operationPhase != 0)
				{
					throw new ArchiveException(168, "Busy performing current operation.");
				}

				fQ();
				operationPhase = userPhase;
			}

			try
			{
				switch (userPhase)
				{

					case 1:
						BuildEnvelope();
						try
						{
							base.RunOperationState(2);
						}
						catch (ArchiveException x)
						{
							// If the send fails with 151 or 163 and mh() contains "xml", the body
							// is captured and parsed first. A SOAP fault in that body then throws
							// 173 from ParseResponseBody before the original error is rethrown.
							if (x.U() == 151 || x.U() == 163)
							{
								// If response content is present, capture it before rethrowing.
								var map = this.mh();
								if (map.IndexOf("xml", System.StringComparison.Ordinal) >= 0)
								{
									pw(Np());
									ParseResponseBody();
								}
							}
							throw x;
						}

						if (parseResponse)
						{
							ParseResponseBody();
						}
						break;

					case 2:
						// Phase 2 resets the parser and the parameter list before running base
						// phase 4.
						pw(ByteConstants.DefaultKey);

						subTree.ResetState();

						// Clear out parameters
						this.SetParameterCount(0);

						base.RunOperationState(4);
						break;

					case 3:
						BuildEnvelope();
						break;

					case 4:
						try
						{
							base.RunOperationState(2);
						}
						catch (ArchiveException x)
						{
							if (x.U() == 151 || x.U() == 163)
							{
								// If response content is present, capture it before rethrowing.
								var map = this.mh();
								if (map.IndexOf("xml", System.StringComparison.Ordinal) >= 0)
								{
									pw(Np());
									ParseResponseBody();
								}
							}
							throw x;
						}

						// Clear out buffer
						pw(ByteConstants.DefaultKey);
						break;

					case 5:
						ParseResponseBody();
						break;
					default:
						break;
				}
			}
			catch (ArchiveException x)
			{
				pw(ByteConstants.DefaultKey);
				this.ct(x);
			}
			finally
			{
				lock (((ByteConstants)this).P)
				{
					// Clearing the phase here means the next call is not rejected with error 168
					// after a failure.
					operationPhase = 0;
					if (ekk != null)
					{
						if (ekk.U() == 201)
						{
							tK();
						}

						base.H();
					}
				}
			}


		}

		/// <summary>
		/// Adds the SOAPAction header.
		/// </summary>
		protected internal override void WriteSoapActionHeader(TextBuilder2 buf)
		{
			// Only version 0 writes this header; version 1 carries the action in the Content-Type
			// instead.
			if (this.GetSoapVersion() == 0)
			{
				buf.byu("SOAPAction: " + this.soapAction + "\r\n");
			}
		}

		/// <summary>
		/// Returns the prefix bound to the envelope namespace.
		/// </summary>
		/// <returns></returns>
		private string GetEnvelopePrefix()
		{
			string soapVersionURL = this.GetEnvelopeNamespace();
			int index = 0;
			// Returns B() of the first parser namespace whose s() equals the envelope namespace,
			// or "SOAP-ENV" when none matches.
			while (index < this.GetParameters().Count)
			{
				NameValuePair2 ns = (NameValuePair2)this.GetParameters()[index];
				if (StringHelper.sj(soapVersionURL, ns.s()))
				{
					return ns.B();
				}
				index++;
			}
			return "SOAP-ENV";
		}
		/// <summary>
		/// Serializes the SOAP buffer
		/// @throws ArchiveException
		/// </summary>
		protected internal void BuildEnvelope()
		{
			// A method name and a namespace URI are both required before any XML is written.
			if (this.methodName.Length == 0)
			{
				throw new ArchiveException(171, "No method name. Please specify a valid MethodName.");
			}

			if (this.methodNamespaceURI.Length == 0)
			{
				throw new ArchiveException(172, "No method URI. Please specify a valid MethodURI.");
			}

			if (StringHelper.yC(this.SL()))
			{
				this.fZ(GetContentType());
			}

			string pfix = GetEnvelopePrefix();
			string vURL = this.GetEnvelopeNamespace();
			ByteBuffer sb = new ByteBuffer();
			sb.WithEncoding("UTF-8");

			// Insert xml declaration
			sb.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			sb.AppendText("<" + pfix + ":Envelope xmlns:" + pfix + "=\"" + vURL + "\"");
			if (this.soapEncodingURI.Length > 0)
			{
				sb.AppendText(" " + pfix + ":" + this.encodingStyleNamespacePrefix + "=\"" + this.soapEncodingURI + "\"");
			}

			int i = 0;
			// Parser namespaces are re-declared on the Envelope, except those for which beN(vURL)
			// returns true.
			while (i < this.subTree.GetNamespaceCount())
			{
				NameValuePair2 ns = this.subTree.GetNamespaceAt(i);

				if (!ns.beN(vURL))
				{
					sb.AppendText(" xmlns:" + ns.B() + "=\"" + ns.s() + "\"");
				}
				i++;
			}
			sb.AppendText(">");

			if (header.Length > 0)
			{
				sb.AppendText("<" + pfix + ":Header>" + header + "</" + pfix + ":Header>");
			}

			sb.AppendText("<" + pfix + ":Body><");

			if ((this.methodNamespacePrefix.Length > 0))
			{
				sb.AppendText(this.methodNamespacePrefix + ":");
			}
			sb.AppendText(this.methodName);

			if ((this.methodNamespaceURI.Length > 0))
			{
				sb.AppendText("");

				if ((this.methodNamespacePrefix.Length > 0))
				{
					sb.AppendText(":" + this.methodNamespacePrefix);
				}
				sb.AppendText("=\"" + this.methodNamespaceURI + "\"");
			}

			// Extra method attributes get a leading space only when they lack one.
			if (this.elementName != null && this.elementName.Length > 0)
			{
				if (!this.elementName.StartsWith(" ", System.StringComparison.Ordinal))
				{
					sb.AppendText(" ");
				}
				sb.AppendText(this.elementName);
			}

			sb.AppendText(">");

			int j = 0;
			// Null entries are skipped. In mode 1 the attribute text is escaped, including quotes.
			// In mode 0 the value text is escaped; otherwise the raw bytes are copied in chunks of
			// up to 65536, so 150000 bytes go as 65536, 65536 and 18928.
			while (j < this.parameters.Count)
			{
				SoapParameter param = (SoapParameter) this.parameters[j];
				if (param == null)
				{
					j++;
					continue;
				}

				string pName = param.IsEnabled();
				if (pName == null)
				{
					pName = "";
				}

				string pType = param.GetAttributeXml();
				if (pType == null)
				{
					pType = "";
				}
				else
				{
					if (pType.Length > 0)
					{
						if (this.mode == 1)
						{
							pType = URLEncode(pType, true);
						}
						pType = " " + pType;
					}
				}

				sb.AppendText("<" + pName + pType + ">");

				int len = param.GetValueLength();
				if (len == 0)
				{
					sb.AppendText("");
				}
				else
				{
					if ((this.mode == 0))
					{
						string buf = param.GetValueText();
						buf = URLEncode(buf, false);
						sb.AppendText(buf);
					}
					else
					{
						int pos = 0;
						while (len > 0)
						{
							int PM_BLOCKSIZE = 65536;
							int wSize = len > PM_BLOCKSIZE ? PM_BLOCKSIZE : len;
							sb.Append(param.GetValueBytes(pos, wSize));
							len = len - wSize;
							pos = pos + wSize;
						}
					}
				}

				sb.AppendText("</" + pName + ">");
				j++;
			}

			// The closing method tag repeats the opening prefix, so both tags match.
			if (this.methodNamespacePrefix.Length > 0)
			{
				sb.AppendText("</" + this.methodNamespacePrefix + ":");
			}
			else
			{
				sb.AppendText("</");
			}
			sb.AppendText(this.methodName + "></" + pfix + ":Body>");

			sb.AppendText("</" + pfix + ":Envelope>");

			// The finished envelope is stored through pw and sent by the following base phase.
			pw(sb.ToArray());
		}

		/// <summary>
		/// Loads the response into the XML parser.
		/// </summary>
		protected internal void LoadResponse()
		{
			subTree.WriteElementPath(GetPayload(), false);
		}

		/// <summary>
		/// Builds up the serialized children of /Envelope/Body/[1].
		/// Throws if the response is a SOAP fault.
		/// </summary>
		protected internal void ParseResponseBody()
		{
			// If the body holds a Fault, the parser is left positioned on it and error 173 is
			// thrown. Otherwise the parameters are cleared and rebuilt from the children of the
			// first body element. For example, <r><a x="1">3</a><b>4</b></r> gives a (x="1", "3")
			// and b ("", "4"). An empty body leaves the list empty.
			LoadResponse();
			if (subTree.IsNodeAvailable("/Envelope/Body/Fault"))
			{
				subTree.ValidateXPath("/Envelope/Body/Fault");
				throw new ArchiveException(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
			}

			// Clear out parameters
			this.SetParameterCount(0);

			if (!subTree.CanSelect("/Envelope/Body/[1]"))
			{
				return;
			}

			int childrenCount = subTree.GetChildNodes().Count;

			for (int index = 1; index <= childrenCount; index++)
			{
				// Each child is selected by its 1-based position, so attributes, node name and
				// content below all refer to that child.
				if (!subTree.CanSelect("/Envelope/Body/[1]/[" + index + "]"))
				{
					break;
				}

				TextBuilder2 attributes = new TextBuilder2();
				bool first = true;

				for (int i = 0; i < subTree.attributes.Count; ++i)
				{
					XmlAttribute attribute = (XmlAttribute) subTree.attributes[i];

					if (!first)
					{
						attributes.byu(' ');
					}

					attributes.byu(attribute.GetLocalName()).byu("=\"").byu(attribute.GetValue()).byu("\"");

					first = false;
				}

				this.parameters.Add(new SoapParameter(subTree.GetNodeName(), subTree.GetNodeContent(), attributes.d()));
			}
		}

		public override void OnNamedInt(int childType, string name)
		{
			// Each handler forwards only when a ConnectionBase was supplied at construction;
			// otherwise the event is dropped.
			if (methodStack != null)
			{
				methodStack.tf(childType, name);
			}
		}

		public override void OnNamedEntry(string space, int code, string ns, string name)
		{
			if (methodStack != null)
			{
				// The name argument is not forwarded.
				methodStack.hu(space, code, ns);
			}
		}

		public override void OnBoolArray(string typeName, bool[] elemInfo)
		{
			if (methodStack != null)
			{
				methodStack.Ju(typeName, elemInfo);
			}
		}

		public override void OnIntString(int childType, string name)
		{
			// The base class handles this event first, then it is forwarded.
			base.OnIntString(childType, name);
			if (methodStack != null)
			{
				methodStack.tS(childType, name);
			}
		}

		public override void OnStringPair(string data, string name)
		{
			if (methodStack != null)
			{
				methodStack.tZ(data, name);
			}
		}

		public override void OnElementStart(string elem, string attr, string val, string space, string called, bool mustUnderstand)
		{
			if (methodStack != null)
			{
				methodStack.bw(elem, attr, val, space, called, mustUnderstand);
			}
		}

		public override void OnIntOnly(int type)
		{
			// Only type 1 events are forwarded; other types are dropped.
			if (type == 1) // start of array
			{
				if (methodStack != null)
				{
					methodStack.bDb(type);
				}
			}
		}

		public override void OnBinaryValue(int type, long length, byte[] data)
		{
			if (type == 1)
			{
				if (methodStack != null)
				{
					// Passes the value from eoj[type] for this length instead of the data
					// argument.
					methodStack.he(type, length, eoj[type].x(length));
				}
			}
		}

		public override void OnIntMarker(int type)
		{
			if (type == 1) // end of an array
			{
				if (methodStack != null)
				{
					methodStack.bDe(type);
				}
			}
		}

		public override void OnIntText(int numElements, string ns)
		{
			if (methodStack != null)
			{
				methodStack.Jb(numElements, ns);
			}
		}

	    public override void OnTripleText(int id, string path, string name)
		{
			if (methodStack != null)
			{
				methodStack.hD(id, path, name);
			}
		}
	}
}
