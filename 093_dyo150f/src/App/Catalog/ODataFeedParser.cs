/*
 * Parses an OData response body into rows of attributes, reading XML (Atom) unless the content
 * type mentions JSON. The parser callbacks keep a slash-joined currentPath, work out where an
 * entry and its properties begin, gather text into currentValue, and store values on currentRow as
 * "prefix:name#" attributes. FlushRow queues each finished row. Collections, expanded inline
 * content, entry ids built from key properties, next-page links and counts each have their own
 * handling. Callback failures are held in error, and WriteResponse throws one ConnectorException
 * after parsing, preferring a collected errorMessage; otherwise it copies the queued rows onto
 * builder rows.
 */
using System;

namespace App.Catalog
{
	internal class ODataFeedParser : ValueFormatterBase, IXmlEventSink, IJsonEventSink
	{
		/// <summary>
		/// Set only on the JSON path from the "expand" setting, with parenthesised groups removed;
		/// IsExpanded compares against it without regard to case.
		/// </summary>
		private string[] expandedNames;

		internal XmlPullParser xmlParser = new XmlPullParser();

		internal JsonPullParser jsonParser = new JsonPullParser();

		private string format = "";

		/// <summary>
		/// Text of the property being read; inside a collection it holds the array or XML
		/// collection markup being built.
		/// </summary>
		private string currentValue = "";

		/// <summary>
		/// Path at which an entry starts, for example "/feed/entry" in XML or "/json/value" in
		/// JSON.
		/// </summary>
		private string entryPath = "";

		private string currentPath = "";

		/// <summary>
		/// Path under which an entry's properties sit; in XML it is taken only while still empty,
		/// so the first entry fixes it.
		/// </summary>
		private string propertiesPath = "";

		private string currentType = "";

		private string inlineName = "";

		/// <summary>
		/// Value of the "null" attribute on the most recently entered XML element; AddProperty
		/// skips the property when it reads "true" in any case.
		/// </summary>
		private string nullAttribute = "";

		private string lastJsonProperty = "";

		/// <summary>
		/// Built from key property values as tableHref, "(", and then name=value pairs joined by
		/// ","; the JSON path closes it with ")" before flushing the row.
		/// </summary>
		private string entryId = "";

		private string tableHref = "";

        private string errorMessage = "";

		private string collectionPath = "";

		private DescriptionBuilder inlineBuilder = new DescriptionBuilder();

		private Exception error = null;

		private bool inProperties = false;

		/// <summary>
		/// Set when an entry's data is waiting; the row is flushed at the next entry start or after
		/// parsing ends.
		/// </summary>
		private bool pendingRow = false;

		private bool inInline = false;

		private bool afterProperty = false;

		/// <summary>
		/// A value of -1 means no count was parsed; any other value is written as odata:count on
		/// every output row.
		/// </summary>
		private int totalCount = -1;

		/// <summary>
		/// Names of inline JSON members whose nested objects have been opened and still need
		/// closing text.
		/// </summary>
		private ValueList<string> nestedProperties = new ValueList<string>();

		/// <summary>
		/// keyNames and keyTypes are parallel lists: the type at an index belongs to the name at
		/// the same index.
		/// </summary>
		private ValueList<string> keyNames = new ValueList<string>();

		private ValueList<string> keyTypes = new ValueList<string>();

		/// <summary>
		/// Names declared with a "#Collection(...)" type; their values are gathered as arrays or as
		/// XML element lists.
		/// </summary>
		private ValueList<string> collectionNames = new ValueList<string>();

		public bool IsNested = false;

		public bool IsFlat = false;

		public string OutputFormat = "";

		private ValueList<IRowData> rows = new ValueList<IRowData>();

		private IRowData currentRow = null;

		/// <summary>
		/// Nesting level inside the properties element; it starts at -1, so the first property
		/// entered is at level 0.
		/// </summary>
		private int depth = -1;

		/// <summary>
		/// Names inside properties joined with "_", for example entering "d:Address" and then
		/// "d:City" gives "Address_City".
		/// </summary>
		private string nestedName = "";

		public ODataFeedParser(IFeedBuilder builder)
		{
			this.csi = builder;
			// A first row is fetched from the builder up front, so callbacks can store values
			// before any entry is flushed.
			this.currentRow = this.csi.fl();
		}

		public void WriteResponse(string data, string contentType)
		{
			this.tableHref = this.csi.DV("tablehref");
			// A trailing "/" is removed from tablehref so the entry id can be built by appending
			// "(" directly.
			if (!(ApiHelper.dg(this.tableHref) || !this.tableHref.EndsWith("/")))
			{
				this.tableHref = StringSlicer.P(this.tableHref, 0, this.tableHref.Length - 1);
			}
			// An empty content type, or one that does not contain "json" in any case, selects XML.
			if (ApiHelper.dg(contentType) || !contentType.ToLower().Contains("json"))
			{
				this.format = "XML";
			}
			else
			{
				this.format = "JSON";
			}
			if (this.format.ToUpper().Equals("XML"))
			{
				// OutputFormat is defaulted only when the caller has not set it; it decides
				// whether collections are written as JSON arrays or XML markup.
				if (this.OutputFormat.Equals(""))
				{
					this.OutputFormat = "xml";
				}
				this.xmlParser.W(this);
				this.xmlParser.x(false);
				this.xmlParser.Y(false);
				this.xmlParser.Wa(data);
				// The last entry has no following entry start to flush it, so it is flushed here.
				if (this.pendingRow)
				{
					this.FlushRow();
				}
				if (this.error != null)
				{
					// A message gathered from the service's error payload takes precedence over
					// the stored exception.
					if (!ApiHelper.dg(this.errorMessage))
					{
						throw new ConnectorException("500", this.errorMessage);
					}
					if (this.error is ConnectorException)
					{
						throw ((ConnectorException)this.error);
					}
					throw new ConnectorException("500", ApiHelper.@or(this.error));
				}
			}
			else if (this.format.Equals("JSON"))
			{
				if (this.OutputFormat.Equals(""))
				{
					this.OutputFormat = "json";
				}
				// Key names and key types are paired by position, for example "Id,Code" with
				// "Edm.Int32,Edm.String"; if the counts differ, neither list is filled and no
				// entry id is built.
				if (!ApiHelper.dg(this.csi.DV("keynames")))
				{
					string[] array = ApiHelper.dm(this.csi.DV("keynames"), ',');
					string[] array2 = ApiHelper.dm(this.csi.DV("keytypes"), ',');
					if (array.Length == array2.Length)
					{
						for (int i = 0; i < array.Length; i++)
						{
							this.keyNames.Add(array[i]);
							this.keyTypes.Add(array2[i]);
						}
					}
				}
				if (!ApiHelper.dg(this.csi.DV("expand")))
				{
					string text = this.csi.DV("expand");
					// The loop runs while a "(" appears after index 0, keeping the text before it
					// joined to the text after its ")"; a "(" at index 0 ends the loop.
					while (text.IndexOf('(') > 0)
					{
						string text2 = StringSlicer.P(text, 0, text.IndexOf('('));
						string text3 = "";
						int close = text.IndexOf(')', text.IndexOf('('));
						if (close != -1 && close < text.Length - 1)
						{
							text3 = StringSlicer.P(text, close + 1, text.Length);
						}
						text = text2 + text3;
					}
					this.expandedNames = ApiHelper.dm(text, ',');
				}
				else
				{
					this.expandedNames = new string[0];
				}
				this.jsonParser.C((IJsonEventSink)this);
				this.jsonParser.R(false);
				this.jsonParser.O(data);
				if (this.pendingRow)
				{
					// The JSON entry id is still open, so ")" is added before it is stored as
					// entry:id.
					if (!ApiHelper.dg(this.entryId))
					{
						this.entryId += ")";
						this.SetValue("entry", "id", this.entryId);
						this.entryId = "";
					}
					this.FlushRow();
				}
				if (this.error != null)
				{
					if (!ApiHelper.dg(this.errorMessage))
					{
						throw new ConnectorException("500", this.errorMessage);
					}
					if (this.error is ConnectorException)
					{
						throw ((ConnectorException)this.error);
					}
					throw new ConnectorException("500", ApiHelper.@or(this.error));
				}
			}
			else
			{
				throw new ConnectorException("500", "Formats other than XML, Atom, or JSON are not supported at this time.");
			}
			// Each pass takes rows.F(i), copies it onto the object returned by csi.ff(), adds the
			// count when one was parsed, and then calls csi.fw().
			for (int i = 0; i < this.rows.L(); i++)
			{
				IRowData row = this.csi.ff();
				row.CopyFrom(this.rows.F(i));
				if (this.totalCount >= 0)
				{
					row.SetAttr("odata:count", string.Concat(this.totalCount));
				}
				this.csi.fw();
			}
		}

		/// <summary>
		/// The events below carry nothing this parser uses, so their handlers are empty.
		/// </summary>
		public void OnComment(string text)
		{
		}

		public void OnProcessingInstruction(string text)
		{
		}

		public void OnNumber(int value, string text)
		{
		}

		public void OnArray(string name, string[] values)
		{
		}

		public void OnDocumentStart(string text)
		{
		}

		public void OnDocumentEnd(string text)
		{
		}

		public void OnNull(string text)
		{
		}

		public void OnAttribute(string name, string value)
		{
		}

		public void OnEntity(string name, string value)
		{
		}

		public void EnterXmlElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			// Depth and nestedName are tracked only inside properties; outside them, only the path
			// grows.
			if (!this.inProperties)
			{
				this.currentPath = this.currentPath + "/" + StripPrefix(qualifiedName);
			}
			else
			{
				this.currentPath = this.currentPath + "/" + StripPrefix(qualifiedName);
				this.depth++;
				if (this.depth <= 0)
				{
					this.nestedName = StripPrefix(qualifiedName);
				}
				else
				{
					this.nestedName = this.nestedName + "_" + StripPrefix(qualifiedName);
				}
			}
			// Reaching an error message element sets error to a placeholder exception, and every
			// later value-storing step checks error and stops.
			if ((this.currentPath.Equals("/error/message") || this.currentPath.Equals("/error/innererror/message") || this.currentPath.Equals("/entry/content/properties/error/message") || this.currentPath.Equals("/entry/content/properties/error/innererror/message")) && this.error == null)
			{
				this.error = new Exception();
			}
			// Inside a collection, element starts do not clear currentValue, so the items keep
			// accumulating.
			if (this.collectionPath.Equals(""))
			{
				this.currentValue = "";
			}
			// A feed link with rel="next" and an href is stored as meta:nextpage.
			if (this.currentPath.Equals("/feed/link") && this.xmlParser.WW("rel").Equals("next") && !ApiHelper.dg(this.xmlParser.WW("href")))
			{
				this.SetValue("meta", "nextpage", ApiHelper.dp(this.xmlParser.WW("href")));
			}
			else if (this.currentPath.Equals("/feed/entry") || this.currentPath.Equals("/entry") || this.currentPath.Equals("/inline/feed/entry") || this.currentPath.Equals("/inline/entry"))
			{
				this.entryPath = this.currentPath;
				// A new entry first flushes the previous pending one, so each entry gets its own
				// row before its etag attribute is recorded.
				if (this.pendingRow)
				{
					this.FlushRow();
					this.pendingRow = false;
				}
				this.SetValue("entry", "entry@etag", this.xmlParser.WW("etag"));
			}
			if (!ApiHelper.dg(this.entryPath))
			{
				// The link title names the inline content; from the link's inline child onward,
				// every start tag with its attributes goes into inlineBuilder.
				if (this.currentPath.Equals(this.entryPath + "/link"))
				{
					this.inlineName = this.xmlParser.WW("title");
				}
				else if (this.currentPath.Equals(this.entryPath + "/link/inline"))
				{
					this.inInline = true;
				}
				if (this.inInline)
				{
					this.AppendElementStart(qualifiedName);
				}
				if (this.propertiesPath.Equals("") && (this.currentPath.Equals(this.entryPath + "/content/properties") || this.currentPath.Equals(this.entryPath + "/properties")))
				{
					this.propertiesPath = this.currentPath;
				}
				// Any element other than m:properties met while inside properties is a property;
				// its type attribute goes to SetType, and Edm.String is the default.
				if (this.currentPath.Equals(this.propertiesPath))
				{
					this.inProperties = true;
				}
				else if (this.inProperties && !qualifiedName.Equals("m:properties"))
				{
					if (!ApiHelper.dg(this.xmlParser.WW("type")))
					{
						this.SetType(qualifiedName, this.xmlParser.WW("type"));
					}
					else
					{
						this.currentType = "Edm.String";
					}
				}
				// For a collection, JSON output starts with "[", and XML output opens an element
				// such as <d:Tags m:type="#Collection(Edm.String)">.
				if (this.collectionNames.Contains(qualifiedName))
				{
					this.collectionPath = this.currentPath;
					if (this.OutputFormat.Equals("json"))
					{
						this.currentValue += "[";
					}
					else
					{
						this.currentValue = this.currentValue + "<d:" + StripPrefix(qualifiedName) + " m:type=\"#Collection(" + this.currentType + ")\">\r\n";
					}
				}
			}
			// Read at every element start, so for a leaf property it holds that property's own
			// null attribute.
			this.nullAttribute = this.xmlParser.WW("null");
		}

		public void LeaveXmlElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (this.inProperties && !qualifiedName.Equals("m:properties"))
			{
				// Leaving the collection element itself stores its markup in full; other property
				// ends are stored under nestedName only outside a collection and when R(xmlParser)
				// is false.
				if (!ApiHelper.dg(this.collectionPath) && this.currentPath.Equals(this.collectionPath))
				{
					this.collectionPath = "";
					this.AddProperty(qualifiedName);
				}
				else if (!(this.R(this.xmlParser) || !this.collectionPath.Equals("")))
				{
					this.AddProperty(this.nestedName);
				}
			}
			// The path is popped before the tests below, so they check the parent: a child of an
			// entry is stored as entry:<its name>.
			this.currentPath = StringSlicer.P(this.currentPath, 0, this.currentPath.LastIndexOf('/'));
			if (this.currentPath.Equals("/feed/entry") || this.currentPath.Equals("/entry") || this.currentPath.Equals("/inline/feed/entry") || this.currentPath.Equals("/inline/entry"))
			{
				this.SetValue("entry", qualifiedName, this.currentValue);
			}
			else if (StringSlicer.u(qualifiedName, "m:count"))
			{
				// int.Parse throws on text that is not a number, and nothing in this callback
				// catches it.
				this.totalCount = int.Parse(this.currentValue);
			}
			else if (this.currentPath.Equals("/feed") || this.currentPath.Equals("") || this.currentPath.Equals("/inline/feed") || this.currentPath.Equals("/inline"))
			{
				// Closing an entry directly under a feed or the root marks a row as pending.
				if (qualifiedName.Equals("entry"))
				{
					this.pendingRow = true;
				}
			}
			if (this.inProperties)
			{
				// nestedName is unwound by one segment, or cleared at level 0, before depth drops;
				// leaving m:properties ends properties mode.
				if (this.depth > 0)
				{
					this.nestedName = StringSlicer.P(this.nestedName, 0, this.nestedName.LastIndexOf('_'));
				}
				else
				{
					this.nestedName = "";
				}
				this.depth--;
				if (qualifiedName.Equals("m:properties"))
				{
					this.inProperties = false;
				}
			}
			if (this.inInline)
			{
				this.inlineBuilder.Dn("</" + qualifiedName + ">");
				// Closing m:inline stores the captured XML under "Inline" plus the link title
				// without its prefix, then resets the capture.
				if (qualifiedName.Equals("m:inline"))
				{
					this.SetValue("", "Inline" + this.StripPrefix(this.inlineName), this.inlineBuilder.ToString());
					this.inlineName = "";
					this.inlineBuilder.Q(0);
					this.inInline = false;
				}
			}
		}

		public void OnIntegerValue(int value, string text)
		{
		}

		public void OnPrefixedValue(string prefix, int value, string text)
		{
		}

		public void OnIndexedValue(int index, string text)
		{
		}

		public void OnStringValue(string name, string value)
		{
		}

		public void OnBooleanArray(string name, bool[] values)
		{
		}

		public void OnTypedValue(string name, string type, string value, string prefix, string suffix, bool isNull)
		{
		}

		public void OnNamedInteger(string name, int value, string text)
		{
		}

		public void OnJsonProperty(string name)
		{
			// Slashes inside a member name become "_" so each name stays one path segment.
			if (name.IndexOf('/') == -1)
			{
				this.currentPath = this.currentPath + "/" + name;
			}
			else
			{
				this.currentPath = this.currentPath + "/" + name.Replace('/', '_');
			}
			// An odata.error or error member marks error, which stops later values from being
			// stored.
			if ((this.currentPath.Equals("/json/odata.error") || this.currentPath.Equals("/json/error")) && this.error == null)
			{
				this.error = new Exception();
			}
			string text = PropertyName();
			// currentValue is kept across members only while inside a collection property.
			if (!this.collectionNames.Contains(text))
			{
				this.currentValue = "";
			}
			if (this.currentPath.Equals("/json/d/results") || this.currentPath.Equals("/json/d") || this.currentPath.Equals("/json/value"))
			{
				this.entryPath = this.currentPath;
			}
			else if ((this.IsNested || this.IsFlat) && this.currentPath.Equals("/json") && this.entryPath.Length < this.currentPath.Length)
			{
				this.entryPath = "/";
				this.propertiesPath = "/json";
			}
			else if (!this.entryPath.Equals("") && this.currentPath.LastIndexOf('/') == this.entryPath.Length)
			{
				if ((this.IsNested || this.IsFlat) && this.currentPath.StartsWith(this.entryPath))
				{
					this.propertiesPath = this.entryPath;
				}
				else
				{
					this.propertiesPath = this.currentPath;
				}
				// An unnamed item after a pending one starts a new entry, so the previous entry's
				// id is closed and its row flushed.
				if (this.pendingRow && name.Equals(""))
				{
					if (!ApiHelper.dg(this.entryId))
					{
						this.entryId += ")";
						this.SetValue("entry", "id", this.entryId);
						this.entryId = "";
					}
					this.FlushRow();
					this.pendingRow = false;
				}
			}
			else if (this.collectionNames.Contains(name) && this.collectionPath.Equals(""))
			{
				this.collectionPath = this.currentPath;
				if (this.OutputFormat.Equals("json"))
				{
					this.currentValue += "[";
				}
				else
				{
					this.currentValue = this.currentValue + "<d:" + name + " m:type=\"#Collection(" + this.currentType + ")\">\r\n";
				}
			}
			else if (this.currentPath.Equals(this.propertiesPath + "/" + name) && !ApiHelper.dg(name))
			{
				if (this.IsExpanded(name))
				{
					this.inlineBuilder.Dn("");
					this.inInline = true;
					this.inlineName = name;
				}
			}
			else if (this.inInline)
			{
				// While capturing, JSON text is rebuilt: an unnamed item gets "{"; a name right
				// after another property opens a nested object and records the earlier name;
				// otherwise it writes "name": .
				if (name.Equals(""))
				{
					this.inlineBuilder.Dn("{\r\n");
					this.afterProperty = false;
				}
				else if (!ApiHelper.dg(this.lastJsonProperty) && this.afterProperty)
				{
					this.inlineBuilder.Dn("{\r\n\"" + name + "\": ");
					this.nestedProperties.L(this.lastJsonProperty, this.nestedProperties.L());
					this.lastJsonProperty = name;
				}
				else if (name.Equals("results") && this.inlineBuilder.ToString().Equals("{\r\n\"d\" : [\r\n"))
				{
					this.inlineBuilder.Q(0);
					this.inlineBuilder.Dn("{\r\n\"d\" : { \"results\": [\r\n");
					this.lastJsonProperty = name;
					this.afterProperty = true;
				}
				else
				{
					if (this.inlineBuilder.t() == 12 && this.inlineBuilder.ToString().Equals("{\r\n\"d\" : [\r\n"))
					{
						this.inlineBuilder.Q(0);
						this.inlineBuilder.Dn("");
					}
					this.inlineBuilder.Dn("\"" + name + "\": ");
					this.lastJsonProperty = name;
					this.afterProperty = true;
				}
			}
		}

		public void OnJsonPropertyEnd(string name)
		{
			this.afterProperty = false;
			string text = this.PropertyName();
			if (!(ApiHelper.dg(this.currentValue) || this.collectionNames.Contains(text)))
			{
				this.currentValue = this.StripQuotes(this.currentValue);
			}
			// A next link that does not begin with "http" in any case gets base.T in front of it
			// before being stored as meta:nextpage.
			if (this.currentPath.Equals("/json/d/__next") || this.currentPath.Equals("/json/odata.nextLink") || this.currentPath.Equals("/json/@odata.nextLink"))
			{
				if (!this.currentValue.ToLower().StartsWith("http"))
				{
					this.currentValue = base.T + this.currentValue;
				}
				this.SetValue("meta", "nextpage", this.currentValue);
			}
			else if (this.currentPath.Equals("/json/d/__count") || this.currentPath.Equals("/json/@odata.count"))
			{
				// int.Parse throws on text that is not a number, and nothing in this callback
				// catches it.
				this.totalCount = int.Parse(this.currentValue);
			}
			if (this.currentPath.Equals(this.propertiesPath + "/__metadata/uri") || this.currentPath.Equals(this.propertiesPath + "/__metadata/id") || this.currentPath.Equals(this.propertiesPath + "/@odata.id"))
			{
				// An id from __metadata or @odata.id is stored only when HasEntryId finds none.
				if (!this.HasEntryId())
				{
					this.SetValue("entry", "id", this.currentValue);
				}
			}
			else if (this.currentPath.Equals(this.propertiesPath + "/__metadata/etag") || this.currentPath.Equals("/json/d/@odata.etag") || this.currentPath.Equals(this.propertiesPath + "/@odata.etag"))
			{
				this.SetValue("entry", "entry@etag", this.currentValue);
			}
			else if (!(this.propertiesPath.Equals("") || name.Equals("") || !StringSlicer.P(this.currentPath, 0, this.currentPath.LastIndexOf('/')).StartsWith(this.propertiesPath) || ApiHelper.dg(this.currentValue) || this.currentValue.Equals("null") || this.currentValue.Equals("[]") || name.EndsWith("@odata.type")))
			{
				AddCurrentProperty();
				this.pendingRow = true;
			}
			if (this.inInline)
			{
				if (this.inlineBuilder.t() == this.inlineBuilder.O(",") + 1)
				{
					this.inlineBuilder.Q(this.inlineBuilder.t() - 1);
					this.inlineBuilder.Dn("\r\n");
				}
				if (name.Equals(""))
				{
					this.inlineBuilder.Dn("},");
				}
				else if (this.nestedProperties.L() > 0 && name.Equals(this.nestedProperties.d()))
				{
					this.nestedProperties.v(this.nestedProperties.L() - 1);
					this.inlineBuilder.Dn("},");
				}
				else if (name.Equals(this.inlineName) && this.currentPath.Equals(this.propertiesPath + "/" + name))
				{
					if (this.inlineBuilder.ToString().StartsWith("{\r\n\"d\" : { \"results\": [\r\n"))
					{
						this.inlineBuilder.Dn("]\r\n}");
						this.inlineBuilder.Dn("\r\n}");
					}
					else if (this.inlineBuilder.ToString().StartsWith("{\r\n\"d\" : [\r\n"))
					{
						this.inlineBuilder.Dn("]\r\n}");
					}
					else
					{
						this.inlineBuilder.Dn("}\r\n}");
					}
					this.SetValue("", "Inline" + this.inlineName, this.inlineBuilder.ToString());
					this.inlineName = "";
					this.inlineBuilder.Q(0);
					this.inInline = false;
				}
				else
				{
					this.inlineBuilder.Dn(",");
				}
			}
			// Ends a collection when its member closes, and clears the value for a member directly
			// under propertiesPath, whose name equals PropertyName().
			if ((!this.collectionNames.Contains(text) && this.currentPath.Equals(this.collectionPath)) || name.Equals(text))
			{
				this.currentValue = "";
				this.collectionPath = "";
			}
			// The path is popped last, so every test above sees the member's own path.
			this.currentPath = StringSlicer.P(this.currentPath, 0, this.currentPath.LastIndexOf('/'));
		}

		public void AppendBytes(byte[] data)
		{
			try
			{
				if (this.error == null)
				{
					// During inline capture, chunk text goes straight into inlineBuilder and is
					// not added to currentValue.
					if (this.inInline)
					{
						this.inlineBuilder.Dn(ApiHelper.dN(data, csk));
					}
					else if (this.currentValue != null)
					{
						if (this.format.Equals("JSON"))
						{
							string text = PropertyName();
							// JSON collection items that read "null" are skipped. JSON output puts
							// "," before every item after the opening "[", and XML output wraps
							// each item in m:element.
							if (this.collectionNames.Contains(text))
							{
								string text2 = ApiHelper.dN(data, csk);
								if (!text2.Equals("null"))
								{
									if (this.OutputFormat.Equals("json"))
									{
										if (this.currentValue.Length > 1)
										{
											this.currentValue += ",";
										}
										this.currentValue += text2;
									}
									else
									{
										text2 = base.O(ApiHelper.du(text2));
										// Values shaped like /Date(...)/ pass through DecodeText
										// before they are stored.
										if (text2.StartsWith("/Date(") && text2.EndsWith(")/"))
										{
											text2 = this.DecodeText(text2);
										}
										this.currentValue = this.currentValue + "  <m:element>" + ApiHelper.dJ(text2) + "</m:element>\r\n";
									}
								}
							}
							else
							{
								string text2 = base.O(ApiHelper.du(ApiHelper.dN(data, csk)));
								if (text2.StartsWith("/Date(") && text2.EndsWith(")/"))
								{
									text2 = this.DecodeText(text2);
								}
								this.currentValue += text2;
								// An annotation member ending in @odata.type sets the type used
								// for the property it annotates.
								if (text.EndsWith("@odata.type"))
								{
									SetType(text, text2);
								}
							}
						}
						else if (!ApiHelper.dg(this.collectionPath))
						{
							string text = PropertyName();
							// In XML collections, only text under names ending in "_element" is
							// gathered as items.
							if (text.EndsWith("_element"))
							{
								if (this.OutputFormat.Equals("json"))
								{
									string value = ApiHelper.dp(ApiHelper.dN(data, csk));
									if (this.currentValue.Length > 1)
									{
										this.currentValue += ",";
									}
									this.currentValue += ApiHelper.dh(value);
								}
								else
								{
									this.currentValue = this.currentValue + "  <m:element>" + ApiHelper.dN(data, csk) + "</m:element>\r\n";
								}
							}
						}
						else
                        {
							this.currentValue += ApiHelper.dp(ApiHelper.dN(data, csk));
						}
					}
				}
				else if (!(this.currentPath.Equals("/json/odata.error/message/value") || this.currentPath.Equals("/json/odata.error/innererror/value") || this.currentPath.Equals("/json/error/message") || this.currentPath.Equals("/json/error/innererror/value") || this.currentPath.Equals("/json/odata.error/innererror/message") || this.currentPath.Equals("/error/message") || this.currentPath.Equals("/error/innererror/message") || this.currentPath.Equals("/entry/content/properties/error/message") || this.currentPath.Equals("/entry/content/properties/error/innererror/message") || ApiHelper.dg(ApiHelper.dN(data, csk))))
				{
					if (this.format.Equals("JSON"))
					{
						this.errorMessage = this.errorMessage + this.StripQuotes(ApiHelper.du(ApiHelper.dN(data, csk))) + "\r\n";
						this.error = new Exception();
					}
					else
					{
						this.errorMessage = this.errorMessage + ApiHelper.dp(ApiHelper.dN(data, csk)) + "\r\n";
						this.error = new Exception();
					}
				}
			}
			catch (Exception ex)
			{
				// On failure, the partial value is dropped and the exception is recorded.
				this.currentValue = "";
				this.error = ex;
			}
		}

		private void SetValue(string prefix, string name, string value)
		{
			try
			{
				if (this.error == null)
				{
					name = StripPrefix(name);
					name = ApiHelper.ds(name);
					// When ApiHelper.dg(prefix) holds, "odata" is used as the prefix, which is
					// where Inline values stored with "" end up.
					if (ApiHelper.dg(prefix))
					{
						prefix = "odata";
					}
					this.currentRow.SetAttr(prefix + ":" + name + "#", value);
				}
			}
			catch (Exception ex)
			{
				this.error = ex;
			}
		}

		private bool HasEntryId()
		{
			// Any exception while checking leaves the result false.
			bool flag = false;
			try
			{
				if (this.csi.ff().GetAttrCount("entry:id") > 0)
				{
					flag = true;
				}
			}
			catch (Exception)
			{
			}
			return flag;
		}

		private void FlushRow()
		{
			try
			{
				if (this.error == null)
				{
					// The current row is queued and a fresh one is fetched; once error is set,
					// nothing is queued.
					this.rows.Add(this.currentRow);
					this.currentRow = this.csi.fl();
				}
			}
			catch (Exception ex)
			{
				this.error = ex;
			}
		}

		private void AddCurrentProperty()
		{
			this.AddProperty("");
		}

		private void AddProperty(string name)
		{
			// Nothing is stored when the null attribute is "true" or ApiHelper.dg(currentValue)
			// holds, but currentValue is still cleared at the end.
			if (!(this.nullAttribute.ToLower().Equals("true") || ApiHelper.dg(this.currentValue)))
			{
				if (name.Equals(""))
				{
					name = PropertyName();
				}
				string text = this.currentValue;
				if (this.collectionNames.Contains(name))
				{
					// Collections are closed here: a JSON array that ends as "[]" and XML markup
					// with no m:element both become null.
					if (this.OutputFormat.Equals("json"))
					{
						text += "]";
						if (text.Equals("[]"))
						{
							text = null;
						}
					}
					else
					{
						text = text + "</d:" + StripPrefix(name) + ">";
						if (text.IndexOf("<m:element>") == -1)
						{
							text = null;
						}
					}
				}
				else if (this.currentType.Equals("Edm.DateTime") || this.currentType.Equals("Edm.DateTimeOffset"))
				{
					try
					{
						text = base.A(this.currentValue);
					}
					catch (Exception)
					{
						// If the date value cannot be converted, the raw text is stored and a
						// "datetime" ConnectorException is recorded.
						this.error = new ConnectorException("datetime", "Unable to determine the DateTime value of " + name + ". The value returned was: " + this.currentValue);
					}
				}
				this.SetValue("properties", name, text);
				this.currentType = "";
				// Key formatting happens after the property is stored, so only entryId sees the
				// literal form, for example an Edm.Int64 key gets an "l" suffix and an Edm.Guid
				// key is wrapped as guid'...'.
				if (this.keyNames.Contains(name))
				{
					string keyType = this.keyTypes.F(this.keyNames.IndexOf(name));
					// Edm.Int32, Edm.Int16 and Edm.Boolean keys keep their raw text.
					if (!(keyType.Equals("Edm.Int32") || keyType.Equals("Edm.Int16") || keyType.Equals("Edm.Boolean")))
					{
						if (keyType.Equals("Edm.Int64"))
						{
							this.currentValue = ApiHelper.dk(this.currentValue) + "l";
						}
						else if (keyType.Equals("Edm.Decimal"))
						{
							this.currentValue = ApiHelper.dk(this.currentValue) + "m";
						}
						else if (keyType.Equals("Edm.Double"))
						{
							this.currentValue = ApiHelper.dk(this.currentValue) + "d";
						}
						else if (keyType.Equals("Edm.Single") || keyType.Equals("Edm.Float"))
						{
							this.currentValue = ApiHelper.dk(this.currentValue) + "f";
						}
						else if (keyType.Equals("Edm.Binary"))
						{
							this.currentValue = "X'" + ApiHelper.dk(this.currentValue) + "'";
						}
						else if (keyType.Equals("Edm.Guid"))
						{
							this.currentValue = "guid'" + ApiHelper.dk(this.currentValue) + "'";
						}
						else if (keyType.Equals("Edm.DateTime"))
						{
							this.currentValue = "datetime'" + ApiHelper.dk(this.currentValue) + "'";
						}
						else if (keyType.Equals("Edm.Time"))
						{
							this.currentValue = "time'" + ApiHelper.dk(this.currentValue) + "'";
						}
						else if (keyType.Equals("Edm.DateTimeOffset"))
						{
							this.currentValue = "datetimeoffset'" + ApiHelper.dk(this.currentValue) + "'";
						}
						else if (keyType.StartsWith("Edm.Geography"))
						{
							this.currentValue = "geography'" + ApiHelper.dk(this.currentValue) + "'";
						}
						else if (keyType.Equals("Edm.String"))
						{
							this.currentValue = "'" + ApiHelper.dk(this.currentValue) + "'";
						}
					}
					// The first key opens the id with tableHref and "("; each later key adds
					// ",name=value".
					if (this.entryId.Equals(""))
					{
						this.entryId = this.tableHref;
						this.entryId = this.entryId + "(" + ApiHelper.dk(name) + "=" + this.currentValue;
					}
					else
					{
						this.entryId = this.entryId + "," + ApiHelper.dk(name) + "=" + this.currentValue;
					}
				}
			}
			this.currentValue = "";
		}

		private void AppendElementStart(string name)
		{
			this.inlineBuilder.Dn("<" + name);
			// Attributes are written in the parser's index order as name="value".
			for (int i = 0; i < this.xmlParser.d(); i++)
			{
				this.inlineBuilder.Dn(" " + this.xmlParser.S(i) + "=\"" + this.xmlParser.C(i) + "\"");
			}
			this.inlineBuilder.Dn(">");
		}
		private string StripPrefix(string name)
		{
			string result;
			if (name.IndexOf(':') != -1)
			{
				result = StringSlicer.L(name, name.LastIndexOf(':') + 1);
			}
			else
			{
				result = name;
			}
			return result;
		}

		private string StripQuotes(string value)
		{
			string result;
			if (value.IndexOf('"') == 0 && value.IndexOf('"') == value.Length - 1)
			{
				result = StringSlicer.P(value, 1, value.Length - 1);
			}
			else
			{
				result = value;
			}
			return result;
		}

		private bool IsExpanded(string name)
		{
			bool result = false;
			name = name.ToLower();
			// Runs only on the JSON path, which always sets expandedNames before parsing.
			for (int i = 0; i < this.expandedNames.Length; i++)
			{
				if (this.expandedNames[i].ToLower().Equals(name))
				{
					result = true;
					break;
				}
			}
			return result;
		}

		private string DecodeText(string value)
		{
			string result = TextDecoder.Dk(value).DS("");
			return result;
		}

		private void SetType(string name, string type)
		{
			// "#Collection(" is 12 characters long; the text after it is kept as the element type,
			// and the name, up to any "@" after its first character, is registered once as a
			// collection.
			if (type.IndexOf("#Collection(") == 0)
			{
				type = StringSlicer.P(type, 12, type.Length - 1);
				if (name.IndexOf('@') > 0)
				{
					name = StringSlicer.P(name, 0, name.IndexOf('@'));
				}
				if (!this.collectionNames.Contains(name))
				{
					this.collectionNames.Add(name);
				}
			}
			// A type without a dot gets the "Edm." prefix, so "String" becomes "Edm.String".
			if (type.IndexOf('.') == -1)
			{
				type = "Edm." + type;
			}
			this.currentType = type;
		}

		private string PropertyName()
		{
			string text = "";
			string result;
			// Returns "" unless currentPath extends beyond propertiesPath.
			if (this.currentPath.StartsWith(this.propertiesPath) && this.currentPath.Length > this.propertiesPath.Length)
			{
				text = ApiHelper.yX(StringSlicer.L(this.currentPath, this.propertiesPath.Length + 1), "/", "_");
				while (text.IndexOf('_') == text.Length - 1)
				{
					text = StringSlicer.P(text, 0, text.Length - 1);
				}
			}
			result = text;
			return result;
		}

	}
}
