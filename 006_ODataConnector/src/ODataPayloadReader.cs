/*
 * Turns an OData response body into entity records by acting as the event sink for either the XML
 * or the JSON stream parser, chosen in ReadPayload from the content type. The parser's callbacks
 * track the element or property path in currentXPath, gather text in parsedValue, and write fields
 * into currentEntry through save. Finished entries are moved into pipelineBuffer by
 * operationComplete and handed to the context only after parsing ends. Errors are not thrown
 * mid-parse: they are stored in the exception field, later callbacks skip their work once it is
 * set, and ReadPayload turns it into a PayloadException. Expanded inline entities are copied as
 * raw text into inLineXML and stored as a single "Inline" field.
 */
using System;

namespace ODataConnector
{
	/// <summary>Converts an OData response in Atom/XML or JSON format into entity records.
	/// </summary>
	internal class ODataPayloadReader : PayloadReaderBase, IXmlEventSink, IJsonEventSink
	 {
		/// <summary>The links named in the expand option. </summary>
		private String[] expandedLinks;
		
		/// <summary>The parser used for XML documents. </summary>
		internal XmlStreamParser XmlParser = new XmlStreamParser();
		
		/// <summary>The parser used for JSON documents. </summary>
		internal JsonStreamParser JsonParser = new JsonStreamParser();
		
		/// <summary>The format of the response, either "JSON" or "XML". </summary>
		private String format = "";
		
		/// <summary>Temporary holder of the value of the element being processed during parsing </summary>
		private String parsedValue = "";
		
		/// <summary>The path of the entry being parsed. </summary>
		private String entryID = "";
		
		/// <summary>Temporary holder for the xpath </summary>
		private String currentXPath = "";
		
		/// <summary>The path of the properties of the entry being parsed. </summary>
		private String entryEntity = "";
		
		/// <summary>The type of the property being parsed. </summary>
		private String xsdType = "";
		
		/// <summary>The name of the inline entity if there is one </summary>
		private String inLineEntityName = "";
		
		/// <summary>The value of the null attribute of the element being parsed. </summary>
		private String xsdNULL = "";
		
		/// <summary>The name of the last property written to the inline JSON content. </summary>
		private String convLnk = "";
		
		/// <summary>The entry id that is built from the key properties. </summary>
		private String keyPredicate = "";
		
		/// <summary>The address of the table. </summary>
		private String convUri = "";
		
		/// <summary>The error message returned by the service. </summary>
		private String errorMessage = "";
		
		/// <summary>The path of the collection property being parsed. </summary>
		private String typeValue = "";
		
		/// <summary>Inline content of an expanded entity </summary>
		private TextBuilder inLineXML = new TextBuilder();
		
		/// <summary>This holds the exception created during parsing. </summary>
		private System.Exception exception = null;

		/// <summary>
		/// True while the XML parser is inside the properties element of an entry; only
		/// StartElement and EndElement change it, so the JSON path leaves it false.
		/// </summary>
		private bool inProperties = false;
		
		/// <summary>This is true when an entry has been read and still has to be stored. </summary>
		private bool entryPending = false;
		
		/// <summary>
		/// True while an expanded inline entity is being copied; AppendChunk then sends all text to
		/// inLineXML instead of parsedValue.
		/// </summary>
		private bool inEntity = false;
		/// <summary>
		/// Set after a property name has been written into the inline JSON and cleared at each
		/// property end; StartJsonProperty uses it to decide whether a new name opens a nested
		/// object.
		/// </summary>
		private bool jsonUsed = false;
		
		/// <summary>The count returned by the service. </summary>
		private int count = - 1;
		
		/// <summary>
		/// Names of properties whose nested objects were opened in the inline JSON; EndJsonProperty
		/// compares an ending name with it to decide where to write a closing "},".
		/// </summary>
		private TrackedList<String> lastName = new TrackedList<String>();
		/// <summary>
		/// Parallel to keyTypes by index; both are filled only in the JSON branch of ReadPayload,
		/// so XML payloads never build a keyPredicate.
		/// </summary>
		private TrackedList<String> keyNames = new TrackedList<String>();
		private TrackedList<String> keyTypes = new TrackedList<String>();
		/// <summary>
		/// Names of properties declared as collections by setElementType; for these, item text is
		/// joined into one list value instead of replacing parsedValue.
		/// </summary>
		private TrackedList<String> collTypes = new TrackedList<String>();

		/// <summary>
		/// When either flag is set, the JSON root "/json" itself is treated as the entry container.
		/// </summary>
		public bool UseEnvelope = false;
		public bool UseMetadata = false;
		/// <summary>
		/// Chooses how collection values are rendered ("json" gives a bracketed list, anything else
		/// an XML wrapper); when left empty, ReadPayload sets it from the detected format.
		/// </summary>
		public String OutputFormat = "";
		
		/// <summary>The entries read so far. </summary>
		private TrackedList<EntityRecord> pipelineBuffer = new TrackedList<EntityRecord>();
		/// <summary>
		/// Record being filled for the current entry; operationComplete replaces it with a new
		/// record from the context after each stored entry.
		/// </summary>
		private EntityRecord currentEntry = null;
		
		/// <summary>
		/// Nesting level inside the properties element, starting at -1; propertyName joins the
		/// names of the open nested elements with "_".
		/// </summary>
		private int propertyDepth = -1;
		private String propertyName = "";
		
		/// <summary>Create a new <code>ODataPayloadReader</code> instance.
		/// </summary>
		/// <param name="_otdAdapter">The context that receives the entries
		/// </param>
		public ODataPayloadReader(ReaderContext _otdAdapter)
		{
			ckf = _otdAdapter;
			// An entry record is taken from the context at construction, so the first entry's
			// fields have a target before any callback runs.
			currentEntry = ckf.Vr();
		}
		
		/// <summary>Submit a response to the processor.
		/// </summary>
		/// <param name="xml">The response body
		/// </param>
		/// <param name="contentType">The content type of the response
		/// </param>
		public virtual void  ReadPayload(System.String xml, System.String contentType)
		{
		    // The table address from the "tablehref" setting, with one trailing '/' removed,
		    // becomes the start of every key predicate built in saveProperty.
		    convUri = ckf.Vi("tablehref");
		    if (!DelimitedListParser.yA(convUri) && convUri.EndsWith("/"))
		    {
		        convUri = StringHelper.n(convUri, 0, convUri.Length - 1);
		    }
			// Any content type containing "json" in any letter case selects the JSON parser; every
			// other value, including an empty one, is treated as XML.
			if (!DelimitedListParser.yA(contentType) && contentType.ToLower().Contains("json"))
			{
				format = "JSON";
			}
			else
			{
				format = "XML";
			}
			if (format.ToUpper().Equals("XML"))
			{
			    if (this.OutputFormat.Equals(""))
			    {
			        this.OutputFormat = "xml";
			    }
				XmlParser.L(this);
				XmlParser.P(false);
				XmlParser.E(false);
				XmlParser.sr(xml);
				// An XML entry is only marked pending when it ends and is stored when the next
				// entry starts, so the last entry of the document is flushed here.
				if (entryPending)
				{
				    operationComplete();
				}
				// A message collected from the service's error element wins; otherwise a
				// PayloadException raised during parsing is rethrown as is, and any other
				// exception is wrapped with code "500".
				if (this.exception != null)
				{
					if (!DelimitedListParser.yA(errorMessage))
					{
						throw new PayloadException("500", this.errorMessage);
					}
					else if (this.exception is PayloadException)
					{
						throw (PayloadException) this.exception;
					}
					else
					{
						throw new PayloadException("500", DelimitedListParser.dq(this.exception));
					}
				}
			}
			else if (format.Equals("JSON"))
			{
			    if (this.OutputFormat.Equals(""))
			    {
			        this.OutputFormat = "json";
			    }
			    // Key names and types come as comma-separated settings; if their counts differ,
			    // neither list is filled and no key predicate is built.
			    if (!DelimitedListParser.yA(ckf.Vi("keynames")))
			    {
			        String[] names = DelimitedListParser.WC(ckf.Vi("keynames"), ',');
			        String[] types = DelimitedListParser.WC(ckf.Vi("keytypes"), ',');
			        if (names.Length == types.Length)
			        {
			            for (int k = 0; k < names.Length; k++)
			            {
			                this.keyNames.Add(names[k]);
			                this.keyTypes.Add(types[k]);
			            }
			        }
			    }
			    if (!DelimitedListParser.yA(ckf.Vi("expand")))
			    {
			        String expandStr = ckf.Vi("expand");
			        // Parenthesised options inside the expand setting are removed before splitting
			        // on commas. The loop runs only while a '(' exists beyond index 0; the text
			        // after the matching ')' is kept only when that ')' comes after the '(' and is
			        // not the last character, otherwise everything from the '(' on is dropped.
			        while (expandStr.IndexOf('(') > 0)
			        {
			            String cur = StringHelper.n(expandStr, 0, expandStr.IndexOf('('));
			            String end = "";
			            if (expandStr.IndexOf(')') > expandStr.IndexOf('(') && expandStr.IndexOf(')') < (expandStr.Length - 1))
			            {
			                end = StringHelper.n(expandStr, expandStr.IndexOf(')') + 1, expandStr.Length);
			            }
			            expandStr = cur + end;
			        }

			        expandedLinks = DelimitedListParser.WC(expandStr, ',');
			    }
			    else
			    {
			        // An empty array lets isExpandedLink run its loop zero times when no expand
			        // option was given.
			        expandedLinks = new String[0];
			    }
			    JsonParser.H(this);
			    JsonParser.R(false);
			    JsonParser.k(xml);
			    // The last JSON entry is still pending after parsing; its open key predicate is
			    // closed with ")" and saved as the entry id before the entry is stored.
			    if (entryPending)
			    {
			        if (!DelimitedListParser.yA(keyPredicate))
			        {
			            keyPredicate += ")";
			            save("entry", "id", keyPredicate);
			            keyPredicate = "";
			        }
			        operationComplete();
			    }
			    if (this.exception != null)
			    {
			        if (!DelimitedListParser.yA(errorMessage))
			        {
			            throw new PayloadException("500", this.errorMessage);
			        }
			        else if (this.exception is PayloadException)
			        {
			            throw (PayloadException) this.exception;
			        }
			        else
			        {
			            throw new PayloadException("500", DelimitedListParser.dq(this.exception));
			        }
			    }
			}
			else
			{
				throw new PayloadException("500", "Formats other than XML, Atom, or JSON are not supported at this time.");
			}
			// Buffered entries reach the context only after the whole payload parsed without
			// error; a count is attached to each as "odata:count" only when the service sent one,
			// since count starts at -1.
			for (int i = 0; i < pipelineBuffer.R(); i++)
			{
			    EntityRecord otdi = ckf.Vo();
				otdi.rg(pipelineBuffer.E(i));
				if (count >= 0)
				{
				    otdi.Ao("odata:count", count.ToString());
				}
				ckf.Ve();
			}
		}
		
		public virtual void  OnComment(System.String cmtText)
		{
		}
		
		public virtual void  OnEntityRef(System.String name)
		{
		}
		
		public virtual void  OnCharRef(int code, System.String text)
		{
		}
		
		public virtual void  OnAttributeList(System.String name, System.String[] args)
		{
		}
		
		public virtual void  OnWhitespace(System.String text)
		{
		}
		
		public virtual void  OnEvdefen(System.String text)
		{
		}
		
		public virtual void  OnText(System.String text)
		{
		}
		
		public virtual void  OnNamespaceDeclared(System.String prefix, System.String uri)
		{
		}
		
		public virtual void  OnAttributeDeclared(System.String name, System.String value)
		{
		}

		/// <summary>Called at the start of an XML element.
		/// </summary>
		/// <param name="ns">the namespace
		/// </param>
		/// <param name="prefix">The prefix in the prefix:localname of an element
		/// </param>
		/// <param name="localName">The name of the XML element
		/// </param>
		/// <param name="isEmpty">indicates if the element has no terminating tag
		/// </param>
		public virtual void  StartElement(System.String ns, System.String prefix, System.String localName, bool isEmpty)
		{
			// Inside properties, depth 0 starts a new property name and deeper levels extend it:
			// with propertyDepth at -1, an Address element gives depth 0 and name "Address", and a
			// City inside it gives depth 1 and "Address_City".
			if (inProperties)
			{
				this.currentXPath = currentXPath + "/" + getNameWOPrefix(localName);
				propertyDepth++;
				if (propertyDepth > 0)
				{
					propertyName = propertyName + "_" + getNameWOPrefix(localName);
				}
				else
				{
					propertyName = getNameWOPrefix(localName);
				}
			}
			else
			{
				this.currentXPath = currentXPath + "/" + getNameWOPrefix(localName);
			}
			// A placeholder exception is set when an error message element opens, so AppendChunk
			// switches to its error branch and collects the message text into errorMessage.
			if ((currentXPath.Equals("/error/message") || currentXPath.Equals("/error/innererror/message") || currentXPath.Equals("/entry/content/properties/error/message") || currentXPath.Equals("/entry/content/properties/error/innererror/message")) && exception == null)
			{
				exception = new System.Exception();
			}
			// While a collection is open (typeValue set), parsedValue is kept across child
			// elements so each item can be appended to it.
			if (typeValue.Equals(""))
			{
				parsedValue = "";
			}
			// The feed's next-page link is stored as meta field "nextpage" when its "rel" value is
			// "next" and its "href" value is not empty.
			if (currentXPath.Equals("/feed/link") && XmlParser.sv("rel").Equals("next") && !DelimitedListParser.yA(XmlParser.sv("href")))
			{
				save("meta", "nextpage", DelimitedListParser.yu(XmlParser.sv("href")));
			}
			else if (currentXPath.Equals("/feed/entry") || currentXPath.Equals("/entry") || currentXPath.Equals("/inline/feed/entry") || currentXPath.Equals("/inline/entry"))
			{
				entryID = currentXPath;
				if (entryPending)
				{
					operationComplete();
					entryPending = false;
				}
				save("entry", "entry@etag", XmlParser.sv("etag"));
			}
			if (!DelimitedListParser.yA(entryID))
			{
				// A link's "title" value names the expanded entity; its inline child starts the
				// copying into inLineXML, and the inline start tag itself is included in the copy.
				if (currentXPath.Equals(entryID + "/link"))
				{
					inLineEntityName = XmlParser.sv("title");
				}
				else if (currentXPath.Equals(entryID + "/link/inline"))
				{
					inEntity = true;
				}
				if (inEntity)
				{
					appendInlineStartTag(localName);
				}
				// entryEntity is set once, from the first properties path seen, and then matches
				// the same path in later entries of a feed.
				if (entryEntity.Equals("") && (currentXPath.Equals(entryID + "/content/properties") || currentXPath.Equals(entryID + "/properties")))
				{
					entryEntity = currentXPath;
				}
				if (currentXPath.Equals(entryEntity))
				{
					inProperties = true;
				}
				else if (inProperties && !localName.Equals("m:properties"))
				{
					if (!DelimitedListParser.yA(XmlParser.sv("type")))
					{
						setElementType(localName, XmlParser.sv("type"));
					}
					else
					{
						xsdType = "Edm.String";
					}
				}
                // Starting a collection property records its path in typeValue and opens
                // parsedValue with "[" or with a collection wrapper tag carrying the item type.
                if (this.collTypes.Contains(localName))
                {
                    this.typeValue = currentXPath;
                    if (this.OutputFormat.Equals("json"))
                    {
                        this.parsedValue += "[";
                    }
                    else
                    {
                        this.parsedValue += "<d:" + this.getNameWOPrefix(localName) + " m:type=\"#Collection(" + this.xsdType + ")\">\r\n";
                    }
                }
			}
			// The "null" value of every element is kept so saveProperty can skip properties marked
			// null="true".
			this.xsdNULL = XmlParser.sv("null");
		}

        /// <summary>Called at the end of an XML element.
        /// </summary>
        /// <param name="ns">the namespace
        /// </param>
        /// <param name="prefix">The prefix in the prefix:localname of an element
        /// </param>
        /// <param name="localName">The name of the XML element
        /// </param>
        /// <param name="isEmpty">indicates if the element has no terminating tag
        /// </param>
        public virtual void  EndElement(System.String ns, System.String prefix, System.String localName, bool isEmpty)
		{
			// The collection's own closing element stores the joined list under its local name;
			// other property ends store the value under the composed propertyName, but only when
			// no collection is open.
			if (inProperties && !localName.Equals("m:properties"))
			{
                if (!DelimitedListParser.yA(this.typeValue) && this.currentXPath.Equals(this.typeValue))
                {
                    typeValue = "";
                    saveProperty(localName);
                }
                else if (!H(XmlParser) && this.typeValue.Equals(""))
                {
                    saveProperty(propertyName);
				}
			}
			this.currentXPath = StringHelper.n(this.currentXPath, 0, this.currentXPath.LastIndexOf('/'));
			if (currentXPath.Equals("/feed/entry") || currentXPath.Equals("/entry") || currentXPath.Equals("/inline/feed/entry") || currentXPath.Equals("/inline/entry"))
			{
			    // Direct children of an entry, such as its id or title, are stored in the "entry"
			    // group under their local name.
			    save("entry", localName, parsedValue);
			}
			else if (StringHelper.L(localName, "m:count"))
			{
			    // Int32.Parse throws a FormatException when the count text is not an integer, for
			    // example when it is empty.
			    count = Int32.Parse(parsedValue);
			}
            else if ((currentXPath.Equals("/feed") || currentXPath.Equals("") || currentXPath.Equals("/inline/feed") || currentXPath.Equals("/inline")) && localName.Equals("entry"))
			{
			    // The entry is only marked pending here; it is stored when the next entry starts
			    // or after parsing ends.
			    entryPending = true;
			}
			// The name and depth are unwound in step with StartElement; the closing m:properties
			// ends properties mode.
			if (inProperties)
			{
				if (propertyDepth > 0)
				{
				    propertyName = StringHelper.n(propertyName, 0, propertyName.LastIndexOf('_'));
				}
				else
				{
				    propertyName = "";
				}
				propertyDepth--;
				if (localName.Equals("m:properties"))
				{
					inProperties = false;
				}
			}
			// Closing tags are copied too, so the inline text stays balanced; at the end of
			// m:inline the whole copy is stored as "Inline" plus the link title's local name, and
			// the buffer is reset for the next link.
			if (inEntity)
			{
				inLineXML.rQ("</" + localName + ">");
				if (localName.Equals("m:inline")) //process the properties and so on
				{
				    save("", "Inline" + getNameWOPrefix(inLineEntityName), inLineXML.ToString());
				    inLineEntityName = "";
					inLineXML.a(0);
					inEntity = false;
				}
			}
		}
		
		public virtual void  OnIntegerLiteral(int value, System.String text)
		{
		}
		
		public virtual void  OnNamedInteger(System.String name, int value, System.String text)
		{
		}
		
		public virtual void  OnNumericText(int value, System.String text)
		{
		}
		
		public virtual void  OnTypedText(System.String type, System.String text)
		{
		}
		
		public virtual void  OnBooleanArray(System.String name, bool[] value)
		{
		}
		
		public virtual void  OnQualifiedValue(System.String tag, System.String type, System.String evdefen, System.String sequence, System.String arrayIndex, bool json)
		{
		}
		
		public virtual void  OnIndexedValue(System.String name, int index, System.String value)
		{
		}
		
		/// <summary>Process a property start state for a JSON model.
		/// </summary>
		/// <param name="name">the property name
		/// </param>
		public virtual void  StartJsonProperty(System.String name)
		{
			String xPath;
			// A '/' inside a property name is replaced by '_' so that one property adds exactly
			// one path segment; the paths checked below start with "/json".
			if (name.IndexOf('/') == -1)
			{
				currentXPath = currentXPath + "/" + name;
			}
			else
			{
				currentXPath = currentXPath + "/" + name.Replace('/', '_');
			}
			// A placeholder exception marks an error payload so that AppendChunk collects the
			// error text instead of property values.
			if ((currentXPath.Equals("/json/odata.error") || currentXPath.Equals("/json/error")) && exception == null)
			{
				this.exception = new System.Exception();
			}
			xPath = getXPath();
			// Values of an open collection property are kept so that its items accumulate in
			// parsedValue.
			if (!collTypes.Contains(xPath))
			{
				parsedValue = "";
			}
			// The results array, "d" object or "value" array becomes entryID; the entries are its
			// direct children.
			if (currentXPath.Equals("/json/d/results") || currentXPath.Equals("/json/d") || currentXPath.Equals("/json/value"))
			{
				entryID = currentXPath;
			}
			else if ((UseEnvelope || UseMetadata) && currentXPath.Equals("/json") && (entryID.Length < currentXPath.Length))
			{
				entryID = "/";
				entryEntity = "/json";
			}
			else if (!entryID.Equals("") && currentXPath.LastIndexOf('/') == entryID.Length)
			{
				if ((UseEnvelope || UseMetadata) && currentXPath.StartsWith(entryID))
				{
					entryEntity = entryID;
				}
				else
				{
					entryEntity = currentXPath;
				}
				if (entryPending && name.Equals(""))
				{
					if (!DelimitedListParser.yA(keyPredicate))
					{
						keyPredicate += ")";
						save("entry", "id", keyPredicate);
						keyPredicate = "";
					}
					operationComplete(); //Save the last entity being parsed
					entryPending = false;
				}
			}
			else if (this.collTypes.Contains(name) && typeValue.Equals(""))
			{
				typeValue = currentXPath;
				if (OutputFormat.Equals("json"))
				{
					parsedValue += "[";
				}
				else
				{
					parsedValue += "<d:" + name + " m:type=\"#Collection(" + xsdType + ")\">\r\n";
				}
			}
			else if (currentXPath.Equals(entryEntity + "/" + name) && !DelimitedListParser.yA(name))
			{
				if (this.isExpandedLink(name))
				{
				    inLineXML.rQ("{\r\n\"d\" : [\r\n");
					inEntity = true;
					inLineEntityName = name;
				}
			}
			else if (inEntity)
			{
				// An empty name marks an array item and opens a new object; a name following an
				// already written name opens a nested object and pushes the previous name onto
				// lastName.
				if (name.Equals(""))
				{
				    inLineXML.rQ("{\r\n");
				    jsonUsed = false;
				}
				else if (!DelimitedListParser.yA(convLnk) && jsonUsed)
				{
				    inLineXML.rQ("{\r\n\"" + name + "\": ");
					lastName.v(convLnk, lastName.R());
					convLnk = name;
				}
				else
				{
					// A "results" property right after the opening turns the buffer into the {"d":
					// {"results": [ form; the plain opening text is exactly 12 characters, and in
					// that state any other name turns the array into a single object before the
					// name is written.
					if (name.Equals("results") && inLineXML.ToString().Equals("{\r\n\"d\" : [\r\n"))
					{
					    inLineXML.a(0);
					    inLineXML.rQ("{\r\n\"d\" : { \"results\": [\r\n");
					}
					else
					{
						if (this.inLineXML.F() == 12 && inLineXML.ToString().Equals("{\r\n\"d\" : [\r\n"))
						{
						    inLineXML.a(0);
						    inLineXML.rQ("{\r\n\"d\" : {\r\n");
						}
                        inLineXML.rQ("\"" + name + "\": ");
					}
                    convLnk = name;
                    jsonUsed = true;
				}
			}
		}
		
		/// <summary>Process a property end state for a JSON model.
		/// </summary>
		/// <param name="name">the property name
		/// </param>
		public virtual void  EndJsonProperty(System.String name)
		{
            // Values are unquoted unless they belong to a collection, whose text is already
            // formatted as list items.
            jsonUsed = false;
            String xPath = getXPath();
            bool test = DelimitedListParser.yA(parsedValue) || collTypes.Contains(xPath);
            if (!test)
            {
                parsedValue = unquote(parsedValue);
            }
            test = currentXPath.Equals("/json/d/__next") || currentXPath.Equals("/json/odata.nextLink") || currentXPath.Equals("/json/@odata.nextLink");
            if (test)
            {
                test = parsedValue.ToLower().StartsWith("http");
                if (!test)
                {
                    // A next-page link that does not start with "http" is prefixed with cki before
                    // it is stored.
                    parsedValue = cki + parsedValue;
                }
                save("meta", "nextpage", parsedValue); //Save the next page information
            }
            else
            {
                test = currentXPath.Equals("/json/d/__count") || currentXPath.Equals("/json/@odata.count");
                if (test)
                {
                    count = Int32.Parse(parsedValue);
                }
            }
            // The entry id from __metadata or @odata.id is stored only when hasEntryId finds none
            // yet.
            test = (currentXPath.Equals(entryEntity + "/__metadata/uri") || currentXPath.Equals(entryEntity + "/__metadata/id") || currentXPath.Equals(entryEntity + "/@odata.id"));
            if (test)
            {
                test = hasEntryId();
                if (!test)
                {
                    save("entry", "id", parsedValue);
                }
            }
            else
            {
                test = (currentXPath.Equals(entryEntity + "/__metadata/etag") || currentXPath.Equals("/json/d/@odata.etag") || currentXPath.Equals(entryEntity + "/@odata.etag"));
                if (test)
                {
                    save("entry", "entry@etag", parsedValue);
                }
                else
                {
                    // Ordinary properties below the entry are stored unless empty, the literal
                    // "null", an empty list "[]", or an @odata.type annotation; storing one marks
                    // the entry as pending.
                    test = !entryEntity.Equals("") && !name.Equals("") && StringHelper.n(currentXPath, 0, currentXPath.LastIndexOf('/')).StartsWith(entryEntity);
                    if (test)
                    {
                        test = !DelimitedListParser.yA(parsedValue) && !parsedValue.Equals("null") && !parsedValue.Equals("[]") && !name.EndsWith("@odata.type");
                        if (test)
                        {
                            saveCurrentProperty();
                            entryPending = true;
                        }
                    }
                }
            }
            // Inline JSON is closed in steps: an array item ends with "},", a nested object whose
            // name is on top of lastName ends with "}," and pops it, and the expanded property
            // itself closes its wrapper in the shape matching its opening text before being stored
            // as "Inline" plus its name.
            test = inEntity;
            if (test)
            {
                test = inLineXML.F() == (inLineXML.n(",") + 1);
                if (test)
                {
                    inLineXML.a(inLineXML.F() - 1);
                    inLineXML.rQ("\r\n");
                }
                test = name.Equals("");
                if (test)
                {
                    inLineXML.rQ("},");
                }
                else
                {
                    test = lastName.R() > 0 && name.Equals(lastName.d());
                    if (test)
                    {
                        lastName.t(lastName.R() - 1);
                        inLineXML.rQ("},");
                    }
                    else
                    {
                        test = name.Equals(inLineEntityName) && currentXPath.Equals(entryEntity + "/" + name);
                        if (test)
                        {
                            test = inLineXML.ToString().StartsWith("{\r\n\"d\" : { \"results\": [\r\n");
                            if (test)
                            {
                                inLineXML.rQ("]\r\n}");
                                inLineXML.rQ("\r\n}");
                            }
                            else
                            {
                                test = inLineXML.ToString().StartsWith("{\r\n\"d\" : [\r\n");
                                if (test)
                                {
                                    inLineXML.rQ("]\r\n}");
                                }
                                else
                                {
                                    inLineXML.rQ("}\r\n}");
                                }
                            }
                            save("", "Inline" + inLineEntityName, inLineXML.ToString());
                            inLineEntityName = "";
                            inLineXML.a(0);
                            inEntity = false;
                        }
                        else
                        {
                            inLineXML.rQ(",");
                        }
                    }
                }
            }
            // The collection's state is cleared when its own property ends, so the next property
            // starts with an empty value.
            test = (!collTypes.Contains(xPath) && currentXPath.Equals(typeValue)) || name.Equals(xPath);
            if (test)
            {
                parsedValue = "";
                typeValue = "";
            }
            this.currentXPath = StringHelper.n(this.currentXPath, 0, this.currentXPath.LastIndexOf('/'));
		}
		
		/// <summary>Receives a chunk of character data.
		/// </summary>
		/// <param name="data">data
		/// </param>
		public virtual void  AppendChunk(byte[] data)
		{
			// Once an exception is stored, only text at known error-message paths is used; any
			// failure here clears parsedValue and stores the exception, so later callbacks skip
			// their work.
			try
			{
				bool test = !(this.exception == null);
				if (!test)
				{
					if (inEntity)
					{
						this.inLineXML.rQ(DelimitedListParser.qA(data, base.c));
					}
					else if (parsedValue != null)
					{
						if (format.Equals("JSON"))
						{
						    String xPath = getXPath();
						    test = collTypes.Contains(xPath);
						    if (test)
						    {
						        String value = DelimitedListParser.qA(data, base.c);
						        if (!value.Equals("null"))
						        {
						            if (OutputFormat.Equals("json"))
						            {
						                // Collection items are joined into a JSON list:
						                // parsedValue starts as "[", so the first item gives "[1"
						                // and the next gives "[1,2"; saveProperty later adds the
						                // closing "]".
						                if (parsedValue.Length > 1)
						                {
						                    parsedValue += ",";
						                }
						                parsedValue += value;
						            }
						            else
						            {
						                value = q(DelimitedListParser.yT(value));
						                // Values in the /Date(...)/ form are passed through
						                // formatJsonDate before being added to a value.
						                if (value.StartsWith("/Date(") && value.EndsWith(")/"))
						                {
						                    value = formatJsonDate(value);
						                }
						                parsedValue = parsedValue + "  <m:element>" + DelimitedListParser.yg(value) + "</m:element>\r\n";
						            }
						        }
						    }
						    else
						    {
                                String value = q(DelimitedListParser.yT(DelimitedListParser.qA(data, base.c)));
						        if (value.StartsWith("/Date(") && value.EndsWith(")/"))
						        {
						            value = formatJsonDate(value);
						        }

						        parsedValue += value;

						        // An @odata.type annotation's text is also recorded through
						        // setElementType, which can mark the annotated property as a
						        // collection.
						        if (xPath.EndsWith("@odata.type"))
						        {
						            setElementType(xPath, value);
						        }
						    }
						}
						else
						{
							// With an XML collection open, only text of item elements (paths
							// ending in "_element") is added; text at other paths inside the
							// collection is dropped.
							if (!DelimitedListParser.yA(typeValue))
							{
							    String xPath = getXPath();
							    if (xPath.EndsWith("_element"))
							    {
							        if (OutputFormat.Equals("json"))
							        {
							            String value = DelimitedListParser.yu(DelimitedListParser.qA(data, base.c));
							            if (parsedValue.Length > 1)
							            {
							                parsedValue += ",";
							            }
							            parsedValue += DelimitedListParser.yN(value);
							        }
							        else
							        {
							            parsedValue = parsedValue + "  <m:element>" + DelimitedListParser.qA(data, base.c) + "</m:element>\r\n";
							        }
							    }
							}
							else
							{
							    parsedValue += DelimitedListParser.yu(DelimitedListParser.qA(data, base.c));
							}
						}
					}
				}
				else
				{
				    test = currentXPath.Equals("/json/odata.error/message/value")
				           || currentXPath.Equals("/json/odata.error/innererror/value")
				           || currentXPath.Equals("/json/error/message")
				           || currentXPath.Equals("/json/error/innererror/value")
				           || currentXPath.Equals("/json/odata.error/innererror/message")
				           || currentXPath.Equals("/error/message")
				           || currentXPath.Equals("/error/innererror/message")
				           || currentXPath.Equals("/entry/content/properties/error/message")
				           || currentXPath.Equals("/entry/content/properties/error/innererror/message")
				           ;
				    test = test && !DelimitedListParser.yA(DelimitedListParser.qA(data, base.c));
				    if (test)
				    {
				        if (format.Equals("JSON"))
				        {
				            // Each piece of error text adds a line to errorMessage, and the stored
				            // exception makes ReadPayload throw that message with code "500".
				            this.errorMessage = this.errorMessage + unquote(DelimitedListParser.yT(DelimitedListParser.qA(data, base.c))) + "\r\n";
				            exception = new System.Exception();
				        }
				        else
				        {
				            this.errorMessage = this.errorMessage + DelimitedListParser.yu(DelimitedListParser.qA(data, base.c)) + "\r\n";
				            exception = new System.Exception();
				        }
				    }
				}
			}
			catch (System.Exception ex)
			{
				this.parsedValue = "";
				this.exception = ex;
			}
		}
		
		private void  save(String ns, String localName, String value)
		{
			try
			{
				// Nothing is written after an exception is stored; an empty group name falls back
				// to "odata", and the field key is the group, a colon, the cleaned name and "#".
				if (this.exception == null)
				{
					localName = getNameWOPrefix(localName);
					localName = DelimitedListParser.ys(localName);
					if (DelimitedListParser.yA(ns))
					{
						ns = "odata";
					}
					currentEntry.Ao(ns + ":" + localName + "#", value);
				}
			}
			catch (System.Exception ex)
			{
				this.exception = ex;
			}
		}
		
		private bool hasEntryId()
		{
			bool found = false;
			try
			{
				// Any exception while looking up the id counts as no id being present.
				if (ckf.Vo().rf("entry:id") > 0)
				{
					found = true;
				}
			}
			catch (System.Exception)
			{
			}
			return found;
		}
		
		private void  operationComplete()
		{
			try
			{
				// After an exception, the current entry is neither buffered nor replaced.
				if (this.exception == null)
				{
					pipelineBuffer.Add(currentEntry);
					currentEntry = ckf.Vr();
				}
			}
			catch (System.Exception ex)
			{
				this.exception = ex;
			}
		}
		
		private void  saveCurrentProperty()
		{
			saveProperty("");
		}
		
		private void  saveProperty(String name)
		{
			// Values marked null="true" and empty values are not stored, but parsedValue is still
			// cleared at the end so the next property starts empty.
			if (!xsdNULL.ToLower().Equals("true") && !DelimitedListParser.yA(parsedValue))
			{
				// A JSON property's name comes from its path below the entry, with nested names
				// joined by "_".
				if (name.Equals(""))
				{
					name = getXPath();
				}
				String value = parsedValue;
				// Collections are closed here; an empty JSON list "[]" or an XML wrapper without
				// any item element is stored as null.
				if (collTypes.Contains(name))
				{
					if (OutputFormat.Equals("json"))
					{
						value += "]";
						if (value.Equals("[]"))
						{
							value = null;
						}
					}
					else
					{
						value = value + "</d:" + getNameWOPrefix(name) + ">";
						if (value.IndexOf("<m:element>") == -1)
						{
							value = null;
						}
					}
				}
				else if (xsdType.Equals("Edm.DateTime") || xsdType.Equals("Edm.DateTimeOffset"))
				{
					// A date value that cannot be converted stores a PayloadException naming the
					// property and the raw value; because save checks the exception first, the
					// property itself is then not written.
					try
					{
						value = L(parsedValue);
					}
					catch (System.Exception)
					{
						exception = new PayloadException("datetime", "Unable to determine the DateTime value of " + name + ". The value returned was: " + parsedValue);
					}
				}
				save("properties", name, value);
				xsdType = "";
				// Key properties add an OData literal to keyPredicate: the value gets a type
				// suffix or a typed quote form, and types not listed, such as Edm.Int32, keep the
				// value as it is. The first key starts the predicate with convUri and "(", and
				// further keys are joined with ",".
				if (keyNames.Contains(name))
				{
					String keyType = keyTypes.E(keyNames.IndexOf(name));
					if (keyType.Equals("Edm.Int64"))
					{
						parsedValue = DelimitedListParser.yi(parsedValue) + "l";
					}
					else if (keyType.Equals("Edm.Decimal"))
					{
						parsedValue = DelimitedListParser.yi(parsedValue) + "m";
					}
					else if (keyType.Equals("Edm.Double"))
					{
						parsedValue = DelimitedListParser.yi(parsedValue) + "d";
					}
					else if (keyType.Equals("Edm.Single") || keyType.Equals("Edm.Float"))
					{
						parsedValue = DelimitedListParser.yi(parsedValue) + "f";
					}
					else if (keyType.Equals("Edm.Binary"))
					{
						parsedValue = "X'" + DelimitedListParser.yi(parsedValue) + "'";
					}
					else if (keyType.Equals("Edm.Guid"))
					{
						parsedValue = "guid'" + DelimitedListParser.yi(parsedValue) + "'";
					}
					else if (keyType.Equals("Edm.DateTime"))
					{
						parsedValue = "datetime'" + DelimitedListParser.yi(parsedValue) + "'";
					}
					else if (keyType.Equals("Edm.Time"))
					{
						parsedValue = "time'" + DelimitedListParser.yi(parsedValue) + "'";
					}
					else if (keyType.Equals("Edm.DateTimeOffset"))
					{
						parsedValue = "datetimeoffset'" + DelimitedListParser.yi(parsedValue) + "'";
					}
					else if (keyType.StartsWith("Edm.Geography"))
					{
						parsedValue = "geography'" + DelimitedListParser.yi(parsedValue) + "'";
					}
					else if (keyType.Equals("Edm.String"))
					{
						parsedValue = "'" + DelimitedListParser.yi(parsedValue) + "'";
					}
					if (keyPredicate.Equals(""))
					{
						keyPredicate = convUri;
						keyPredicate = keyPredicate + "(" + DelimitedListParser.yi(name) + "=" + parsedValue;
					}
					else
					{
						keyPredicate = keyPredicate + "," + DelimitedListParser.yi(name) + "=" + parsedValue;
					}
				}
			}
			parsedValue = "";
		}
		
		private void  appendInlineStartTag(String localName)
		{
			// The start tag is rebuilt from the parser's attribute list, with each value written
			// between double quotes as received.
			inLineXML.rQ("<" + localName);
			for (int k = 0; k < XmlParser.C(); k++)
			{
				inLineXML.rQ(" " + XmlParser.X(k) + "=\"" + XmlParser.sQ(k) + "\"");
			}
			inLineXML.rQ(">");
		}
		
		private String getNameWOPrefix(String origName)
		{
			String nameWOPrefix;
			// Only names containing a colon go through StringHelper.k, using the position just
			// after the last colon; other names are returned unchanged.
			if (origName.IndexOf(':') != -1)
			{
				nameWOPrefix = StringHelper.k(origName, origName.LastIndexOf(':') + 1);
			}
			else
			{
				nameWOPrefix = origName;
			}
			return nameWOPrefix;
		}
		
		private String unquote(String value)
		{
			String result;
			if (value.IndexOf('"') == 0 && value.IndexOf('"') == value.Length - 1)
			{
				result = StringHelper.n(value, 1, value.Length - 1);
			}
			else
			{
				result = value;
			}
			return result;
		}
		
		private bool isExpandedLink(String name)
		{
			bool found = false;
			// Matching against the expand list ignores letter case.
			name = name.ToLower();
			for (int k = 0; k < expandedLinks.Length; k++)
			{
				if (expandedLinks[k].ToLower().Equals(name))
				{
					found = true;
					break;
				}
			}
			return found;
		}
		
		private String formatJsonDate(String value)
		{
			String result = DateFormatter.Lt(value).LB("");
			return result;
		}
		
		private void  setElementType(String name, String type)
		{
			// The "#Collection(" prefix is 12 characters; the property name, up to any '@', is
			// added once to collTypes, and a type without a '.' is qualified, so "Int32" becomes
			// "Edm.Int32".
			if (type.IndexOf("#Collection(") == 0)
			{
				type = StringHelper.n(type, 12, type.Length - 1);
				if (name.IndexOf('@') > 0)
				{
					name = StringHelper.n(name, 0, name.IndexOf('@'));
				}
				if (!collTypes.Contains(name))
				{
					collTypes.Add(name);
				}
			}
			if (type.IndexOf('.') == -1)
			{
				type = "Edm." + type;
			}
			xsdType = type;
		}
		
		private String getXPath()
		{
			String xPath = "";
			// Returns "" unless currentXPath lies strictly below entryEntity; otherwise the
			// relative path has '/' turned into '_', and trailing underscores are removed while
			// the first '_' is the last character.
			if (currentXPath.StartsWith(entryEntity) && currentXPath.Length > entryEntity.Length)
			{
				xPath = DelimitedListParser.C(StringHelper.k(currentXPath, entryEntity.Length + 1), "/", "_");
				while (xPath.IndexOf('_') == xPath.Length - 1)
				{
					xPath = StringHelper.n(xPath, 0, xPath.Length - 1);
				}
			}
			return xPath;
		}
	}
}
