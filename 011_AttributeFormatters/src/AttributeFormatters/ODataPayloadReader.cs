/*
 * Converts an OData response body, in XML (Atom) or JSON, into property records for the execution
 * context. ProcessPayload chooses the format from its second argument and passes this object and
 * the body to AttributeReader or JsonInput. The begin, end and ReceiveBytes callbacks then keep
 * currentPath, buffer text in currentValue and write entry metadata and properties into
 * currentRecord through SetProperty. FlushRecord queues each finished record in records and starts
 * another; after parsing, ProcessPayload hands every queued record to context. Exceptions raised
 * in callbacks are held in error and thrown as OperationException only after parsing ends.
 */
using System;
namespace AttributeFormatters
{
	internal class ODataPayloadReader : ODataService, IXmlWriterBase, IPropertySink
	{
		/// <summary>
		/// Names taken from the "expand" setting with their parenthesised parts removed. This array
		/// is filled only in JSON mode, and IsExpanded compares against it case-insensitively.
		/// </summary>
		private string[] expandedProperties;
		internal IXmlSource AttributeReader;
		internal JsonDocumentReader JsonInput;
		private string format;
		/// <summary>
		/// Text gathered for the property being read. For a collection property it keeps growing
		/// item by item, as a JSON array or an XML element list, until WriteProperty closes it.
		/// </summary>
		private string currentValue;
		/// <summary>
		/// Path of the node whose children are entries, such as "/feed/entry" in XML or
		/// "/json/value" in JSON; it stays empty until one is seen.
		/// </summary>
		private string entryPath;
		private string currentPath;
		/// <summary>
		/// Path of the current entry's property container; GetPropertyName names properties by the
		/// part of currentPath below it. In XML it is set only while it is empty, so the first
		/// entry's path is reused for later entries.
		/// </summary>
		private string propertiesPath;
		private string currentType;
		private string inlineTitle;
		/// <summary>
		/// Value of the "null" attribute on the most recently opened XML element; WriteProperty
		/// drops the value when this is "true" in any case.
		/// </summary>
		private string nullAttribute;
		private string lastKey;
		/// <summary>
		/// Key predicate that WriteProperty builds from key properties, such as tableHref +
		/// "(Id=5". The JSON flush paths append ")", store it as entry:id and then clear it.
		/// </summary>
		private string entityId;
		private string tableHref;
		private string errorMessage;
		/// <summary>
		/// Path of the collection property being gathered, or empty when there is none; while it is
		/// set, new elements do not clear currentValue.
		/// </summary>
		private string collectionPath;
		private DescriptionBuilder inlineBuilder;
		private Exception error;
		private bool inProperties;
		/// <summary>
		/// Set when an entry has been read but not yet flushed. The next entry start or the end of
		/// ProcessPayload flushes it, so the last entry is kept.
		/// </summary>
		private bool entryPending;
		/// <summary>
		/// True while an expanded or inline payload is copied as text into inlineBuilder instead of
		/// being stored as properties.
		/// </summary>
		private bool inInline;
		/// <summary>
		/// Used only for JSON inline payloads. It is set after a key is written, so a named key
		/// that arrives before that key's value ends opens a nested object.
		/// </summary>
		private bool keyPending;
		/// <summary>
		/// The value -1 means no count was found; any other value is added to every record as
		/// odata:count.
		/// </summary>
		private int count;
		/// <summary>
		/// Keys whose nested objects are still open in inlineBuilder; when the top key ends, it is
		/// removed and "}," is appended.
		/// </summary>
		private ItemList<string> keyStack;
		/// <summary>
		/// Runs parallel to keyTypes. Both lists come from the keynames and keytypes settings and
		/// are filled only when those settings have the same number of entries.
		/// </summary>
		private ItemList<string> keyNames;
		private ItemList<string> keyTypes;
		/// <summary>
		/// Names of properties whose type started with "#Collection("; their values are gathered
		/// item by item.
		/// </summary>
		private ItemList<string> collectionProperties;
		public bool IsWrapped;
		public bool IsSingleton;
		public string ResultFormat;
		private ItemList<IPropertyBag> records;
		private IPropertyBag currentRecord;
		/// <summary>
		/// Nesting level inside the XML properties element: -1 outside it, 0 for a direct property,
		/// and higher for the parts of a complex value.
		/// </summary>
		private int depth;
		/// <summary>
		/// Local names of nested XML property elements joined with '_', used as the stored property
		/// name; for example, Address then City gives "Address_City".
		/// </summary>
		private string nestedName;
		public ODataPayloadReader(IExecutionContext d)
		{
			AttributeReader = new IXmlSource();
			JsonInput = new JsonDocumentReader();
			format = "";
			currentValue = "";
			entryPath = "";
			currentPath = "";
			propertiesPath = "";
			currentType = "";
			inlineTitle = "";
			nullAttribute = "";
			lastKey = "";
			entityId = "";
			tableHref = "";
			errorMessage = "";
			collectionPath = "";
			inlineBuilder = new DescriptionBuilder();
			error = null;
			inProperties = false;
			entryPending = false;
			inInline = false;
			keyPending = false;
			count = -1;
			keyStack = new ItemList<string>();
			keyNames = new ItemList<string>();
			keyTypes = new ItemList<string>();
			collectionProperties = new ItemList<string>();
			IsWrapped = false;
			IsSingleton = false;
			ResultFormat = "";
			records = new ItemList<IPropertyBag>();
			currentRecord = null;
			depth = -1;
			nestedName = "";
			context = d;
			// A record exists from the start, so SetProperty has somewhere to write before the
			// first FlushRecord.
			currentRecord = context.Nk();
		}
		public void ProcessPayload(string d, string m)
		{
			// The else branch below runs only for a tablehref value that ends in '/'; tableHref
			// later prefixes the entity key predicate.
			tableHref = context.Ld("tablehref");
			if (ParseHelper.ak(tableHref) || !tableHref.EndsWith("/"))
			{
			}
			else
			{
				tableHref = NameMatcher.J(tableHref, 0, tableHref.Length - 1);
			}
			// Any content type that contains "json" in any case selects JSON, for example
			// "application/json;odata=verbose"; every other value is read as XML.
			if (ParseHelper.ak(m) || !m.ToLower().Contains("json"))
			{
				format = "XML";
			}
			else
			{
				format = "JSON";
			}
			if (format.ToUpper().Equals("XML"))
			{
				// A ResultFormat set by the caller is kept; otherwise collections are rebuilt in
				// the same format as the input.
				if (ResultFormat.Equals(""))
				{
					ResultFormat = "xml";
				}
				AttributeReader.C(this);
				AttributeReader.J(false);
				AttributeReader.y(false);
				AttributeReader.XL(d);
				// The last entry has no following entry start to flush it, so it is flushed here,
				// before errors are checked.
				if (entryPending)
				{
					FlushRecord();
				}
				if (error != null)
				{
					// Text gathered from error message elements takes precedence over the stored
					// exception. When there is none, an OperationException is rethrown as it is,
					// and any other exception is wrapped with the code "500".
					if (ParseHelper.ak(errorMessage))
					{
						if (error is OperationException)
						{
							throw (OperationException)error;
						}
						throw new OperationException("500", ParseHelper.kg(error));
					}
					throw new OperationException("500", errorMessage);
				}
			}
			else if (format.Equals("JSON"))
			{
				if (ResultFormat.Equals(""))
				{
					ResultFormat = "json";
				}
				if (!ParseHelper.ak(context.Ld("keynames")))
				{
					string[] array = ParseHelper.Ia(context.Ld("keynames"), ',');
					string[] array2 = ParseHelper.Ia(context.Ld("keytypes"), ',');
					// When the counts differ, both key lists stay empty, so no key predicate is
					// built.
					if (array.Length == array2.Length)
					{
						for (int i = 0; i < array.Length; i++)
						{
							keyNames.Add((object)array[i]);
							keyTypes.Add((object)array2[i]);
						}
					}
				}
				if (!ParseHelper.ak(context.Ld("expand")))
				{
					string text = context.Ld("expand");
					// The loop runs only while a '(' appears after the first character. Each pass
					// rebuilds text from NameMatcher.J pieces split at the first '(' and the first
					// ')'.
					while (text.IndexOf('(') > 0)
					{
						string text2 = NameMatcher.J(text, 0, text.IndexOf('('));
						string text3 = "";
						if (text.IndexOf(')') > text.IndexOf('(') && text.IndexOf(')') < text.Length - 1)
						{
							text3 = NameMatcher.J(text, text.IndexOf(')') + 1, text.Length);
						}
						text = text2 + text3;
					}
					expandedProperties = ParseHelper.Ia(text, ',');
				}
				else
				{
					// Without an expand setting the array is empty, so IsExpanded returns false
					// for every name.
					expandedProperties = new string[0];
				}
				JsonInput.b(this);
				JsonInput.n(false);
				JsonInput.F(d);
				if (entryPending)
				{
					// A pending entry's key predicate is closed with ")" and stored as entry:id
					// before the final flush, just as between entries in BeginJsonProperty.
					if (!ParseHelper.ak(entityId))
					{
						entityId += ")";
						SetProperty("entry", "id", entityId);
						entityId = "";
					}
					FlushRecord();
				}
				if (error != null)
				{
					if (ParseHelper.ak(errorMessage))
					{
						if (error is OperationException)
						{
							throw (OperationException)error;
						}
						throw new OperationException("500", ParseHelper.kg(error));
					}
					throw new OperationException("500", errorMessage);
				}
			}
			else
			{
				throw new OperationException("500", "Formats other than XML, Atom, or JSON are not supported at this time.");
			}
			// Records are emitted only after the whole body has been parsed, so a count read
			// anywhere, such as 42, is added as "42" to every record.
			for (int i = 0; i < records.S(); i++)
			{
				IPropertyBag record = context.NN();
				record.LG(records.u(i));
				if (count >= 0)
				{
					record.QN("odata:count", string.Concat(count));
				}
				context.Nv();
			}
		}
		public void OnText(string d)
		{
		}
		public void OnWhitespace(string d)
		{
		}
		public void OnEntityReference(int d, string m)
		{
		}
		public void OnDeclaration(string d, string[] m)
		{
		}
		public void OnEvdefen(string d)
		{
		}
		public void OnDocType(string d)
		{
		}
		public void OnComment(string d)
		{
		}
		public void OnNamespace(string d, string m)
		{
		}
		public void OnProcessing(string d, string m)
		{
		}
		public void BeginXmlElement(string d, string m, string aa, bool ab)
		{
			// Inside the properties element each child raises depth. A direct property (depth 0)
			// starts nestedName afresh, while deeper elements append to it.
			if (inProperties)
			{
				currentPath = currentPath + "/" + LocalName(aa);
				depth++;
				if (depth > 0)
				{
					nestedName = nestedName + "_" + LocalName(aa);
				}
				else
				{
					nestedName = LocalName(aa);
				}
			}
			else
			{
				currentPath = currentPath + "/" + LocalName(aa);
			}
			// Setting error at the start of a message element sends ReceiveBytes into its
			// error-text branch and turns SetProperty and FlushRecord into no-ops.
			if (currentPath.Equals("/error/message") || currentPath.Equals("/error/innererror/message") || currentPath.Equals("/entry/content/properties/error/message") || currentPath.Equals("/entry/content/properties/error/innererror/message"))
			{
				if (error == null)
				{
					error = new Exception();
				}
			}
			// Each new element starts with an empty value unless a collection is being gathered.
			if (collectionPath.Equals(""))
			{
				currentValue = "";
			}
			if (currentPath.Equals("/feed/link") && AttributeReader.Xd("rel").Equals("next") && !ParseHelper.ak(AttributeReader.Xd("href")))
			{
				SetProperty("meta", "nextpage", ParseHelper.aT(AttributeReader.Xd("href")));
			}
			else if (currentPath.Equals("/feed/entry") || currentPath.Equals("/entry") || currentPath.Equals("/inline/feed/entry") || currentPath.Equals("/inline/entry"))
			{
				// The previous entry is flushed before this entry's etag is set, so the etag lands
				// on the new record.
				entryPath = currentPath;
				if (entryPending)
				{
					FlushRecord();
					entryPending = false;
				}
				SetProperty("entry", "entry@etag", AttributeReader.Xd("etag"));
			}
			if (!ParseHelper.ak(entryPath))
			{
				// The link's title is kept to name the inline payload that may follow inside the
				// link.
				if (currentPath.Equals(entryPath + "/link"))
				{
					inlineTitle = AttributeReader.Xd("title");
				}
				else if (currentPath.Equals(entryPath + "/link/inline"))
				{
					inInline = true;
				}
				// Once inside the inline element, every start tag is copied into inlineBuilder,
				// including the inline element's own tag.
				if (inInline)
				{
					AppendStartTag(aa);
				}
				if (propertiesPath.Equals("") && (currentPath.Equals(entryPath + "/content/properties") || currentPath.Equals(entryPath + "/properties")))
				{
					propertiesPath = currentPath;
				}
				if (currentPath.Equals(propertiesPath))
				{
					inProperties = true;
				}
				else if (inProperties && !aa.Equals("m:properties"))
				{
					// A property element takes its type from the "type" attribute through SetType;
					// without that attribute it counts as Edm.String.
					if (!ParseHelper.ak(AttributeReader.Xd("type")))
					{
						SetType(aa, AttributeReader.Xd("type"));
					}
					else
					{
						currentType = "Edm.String";
					}
				}
				// The raw element name, prefix included, is tested against collectionProperties. A
				// collection opens as "[" for JSON output or as a typed d: element for XML output.
				if (collectionProperties.Contains((object)aa))
				{
					collectionPath = currentPath;
					if (ResultFormat.Equals("json"))
					{
						currentValue += "[";
					}
					else
					{
						this.currentValue = this.currentValue + "<d:" + LocalName(aa) + " m:type=\"#Collection(" + currentType + ")\">\r\n";
					}
				}
			}
			// This is read on every start tag, so when a property ends it holds the attribute of
			// the element opened last.
			nullAttribute = AttributeReader.Xd("null");
		}
		public void EndXmlElement(string d, string m, string aa, bool ab)
		{
			if (inProperties && !aa.Equals("m:properties"))
			{
				// The end of the collection's own element writes the gathered list under the raw
				// name. Plain values are written under nestedName unless ContainsTrueValue rejects
				// them or a collection is still open.
				if (!ParseHelper.ak(collectionPath) && currentPath.Equals(collectionPath))
				{
					collectionPath = "";
					WriteProperty(aa);
				}
				else if (!ContainsTrueValue(AttributeReader) && collectionPath.Equals(""))
				{
					WriteProperty(nestedName);
				}
			}
			// The checks below test the parent path. An element that closes directly inside an
			// entry, such as id or updated, is therefore stored as entry:<local name>.
			currentPath = NameMatcher.J(currentPath, 0, currentPath.LastIndexOf('/'));
			if (currentPath.Equals("/feed/entry") || currentPath.Equals("/entry") || currentPath.Equals("/inline/feed/entry") || currentPath.Equals("/inline/entry"))
			{
				SetProperty("entry", aa, currentValue);
			}
			else if (NameMatcher.S(aa, "m:count"))
			{
				// int.Parse throws on a non-numeric count, and that exception is not caught here.
				count = int.Parse(currentValue);
			}
			else if (currentPath.Equals("/feed") || currentPath.Equals("") || currentPath.Equals("/inline/feed") || currentPath.Equals("/inline"))
			{
				// Closing an entry at feed level only marks it as pending; the flush happens at
				// the next entry start or at the end of ProcessPayload.
				if (aa.Equals("entry"))
				{
					entryPending = true;
				}
			}
			if (inProperties)
			{
				// Mirrors the depth and nestedName changes made in BeginXmlElement; closing the
				// properties element itself ends property reading.
				if (depth > 0)
				{
					nestedName = NameMatcher.J(nestedName, 0, nestedName.LastIndexOf('_'));
				}
				else
				{
					nestedName = "";
				}
				depth--;
				if (aa.Equals("m:properties"))
				{
					inProperties = false;
				}
			}
			// End tags are copied too. When m:inline closes, the whole fragment, wrapper included,
			// is stored under the odata prefix as Inline plus the link title's local name, and the
			// buffer is cleared.
			if (inInline)
			{
				inlineBuilder.LH("</" + aa + ">");
				if (aa.Equals("m:inline"))
				{
					SetProperty("", "Inline" + LocalName(inlineTitle), inlineBuilder.ToString());
					inlineTitle = "";
					inlineBuilder.n(0);
					inInline = false;
				}
			}
		}
		public void OnIntegerProperty(int d, string m)
		{
		}
		public void OnTypedProperty(string d, int m, string aa)
		{
		}
		public void OnIntValue(int d, string m)
		{
		}
		public void OnStringProperty(string d, string m)
		{
		}
		public void OnBooleanArray(string d, bool[] m)
		{
		}
		public void OnComplexProperty(string d, string m, string aa, string ab, string ac, bool ad)
		{
		}
		public void OnNamedInt(string d, int m, string aa)
		{
		}
		public void BeginJsonProperty(string d)
		{
			// A '/' inside a name becomes '_', so it adds no level to currentPath; for example,
			// "a/b" is appended as "/a_b".
			if (d.IndexOf('/') == -1)
			{
				currentPath = currentPath + "/" + d;
			}
			else
			{
				currentPath = currentPath + "/" + d.Replace('/', '_');
			}
			// Entering an error object sets error, so later text is gathered into errorMessage
			// rather than stored.
			if (currentPath.Equals("/json/odata.error") || currentPath.Equals("/json/error"))
			{
				if (error == null)
				{
					error = new Exception();
				}
			}
			// The value is kept while a collection property is being read, so its items
			// accumulate.
			string text = GetPropertyName();
			if (!collectionProperties.Contains((object)text))
			{
				currentValue = "";
			}
			// These paths hold the entries: verbose "d/results" feeds, a verbose single "d"
			// object, and "value" arrays.
			if (currentPath.Equals("/json/d/results") || currentPath.Equals("/json/d") || currentPath.Equals("/json/value"))
			{
				entryPath = currentPath;
			}
			else if ((IsWrapped || IsSingleton) && currentPath.Equals("/json") && entryPath.Length < currentPath.Length)
			{
				// For wrapped or singleton responses the root object is itself the entry, so its
				// properties sit directly under "/json".
				entryPath = "/";
				propertiesPath = "/json";
			}
			else if (!entryPath.Equals("") && currentPath.LastIndexOf('/') == entryPath.Length)
			{
				// This branch handles a child directly under entryPath. With entryPath
				// "/json/value" (11 characters), an unnamed item gives "/json/value/", whose last
				// '/' is at index 11, and that item becomes the new property container.
				if ((IsWrapped || IsSingleton) && currentPath.StartsWith(entryPath))
				{
					propertiesPath = entryPath;
				}
				else
				{
					propertiesPath = currentPath;
				}
				// An unnamed item that arrives while an entry is pending closes that entry: its
				// key predicate gets ")" and is stored as entry:id, and then the record is
				// flushed.
				if (entryPending && d.Equals(""))
				{
					if (!ParseHelper.ak(entityId))
					{
						entityId += ")";
						SetProperty("entry", "id", entityId);
						entityId = "";
					}
					FlushRecord();
					entryPending = false;
				}
			}
			else if (collectionProperties.Contains((object)d) && collectionPath.Equals(""))
			{
				// The collection opens as "[" for JSON output or as a typed d: element for XML
				// output; ReceiveBytes adds the items.
				collectionPath = currentPath;
				if (ResultFormat.Equals("json"))
				{
					currentValue += "[";
				}
				else
				{
					this.currentValue = this.currentValue + "<d:" + d + " m:type=\"#Collection(" + currentType + ")\">\r\n";
				}
			}
			else if (currentPath.Equals(propertiesPath + "/" + d) && !ParseHelper.ak(d))
			{
				// An expanded navigation property is buffered as JSON text that starts with a "d"
				// array header; EndJsonProperty finishes it.
				if (IsExpanded(d))
				{
					inlineBuilder.LH("{\r\n\"d\" : [\r\n");
					inInline = true;
					inlineTitle = d;
				}
			}
			else if (inInline)
			{
				// Inside an inline buffer the JSON is rebuilt piece by piece, and an unnamed item
				// opens an object.
				if (d.Equals(""))
				{
					inlineBuilder.LH("{\r\n");
					keyPending = false;
				}
				else if (!ParseHelper.ak(lastKey) && keyPending)
				{
					// A named key that arrives while the previous key still awaits its value means
					// the previous key holds an object. A brace is therefore opened and that key
					// is pushed onto keyStack.
					inlineBuilder.LH("{\r\n\"" + d + "\": ");
					keyStack.e(lastKey, keyStack.S());
					lastKey = d;
				}
				else
				{
					// A "results" key right after the header switches to the verbose form, with
					// "results" nested inside "d".
					if (d.Equals("results") && inlineBuilder.ToString().Equals("{\r\n\"d\" : [\r\n"))
					{
						inlineBuilder.n(0);
						inlineBuilder.LH("{\r\n\"d\" : { \"results\": [\r\n");
					}
					else
					{
						// The header is 12 characters long. A named key right after it means the
						// inline value is a single object, so the array header is replaced by an
						// object header.
						if (inlineBuilder.q() == 12 && inlineBuilder.ToString().Equals("{\r\n\"d\" : [\r\n"))
						{
							inlineBuilder.n(0);
							inlineBuilder.LH("{\r\n\"d\" : {\r\n");
						}
						inlineBuilder.LH("\"" + d + "\": ");
					}
					lastKey = d;
					keyPending = true;
				}
			}
		}
		public void EndJsonProperty(string d)
		{
			keyPending = false;
			string text = GetPropertyName();
			if (!ParseHelper.ak(currentValue) && !collectionProperties.Contains((object)text))
			{
				currentValue = Unquote(currentValue);
			}
			// Relative next links, such as "Products?$skip=20", get serviceUrl prepended; values
			// that start with "http" in any case are kept as they are.
			if (currentPath.Equals("/json/d/__next") || currentPath.Equals("/json/odata.nextLink") || currentPath.Equals("/json/@odata.nextLink"))
			{
				if (!currentValue.ToLower().StartsWith("http"))
				{
					currentValue = base.serviceUrl + currentValue;
				}
				SetProperty("meta", "nextpage", currentValue);
			}
			else if (currentPath.Equals("/json/d/__count") || currentPath.Equals("/json/@odata.count"))
			{
				count = int.Parse(currentValue);
			}
			// Entry ids come from __metadata uri or id, or from @odata.id, and are stored only
			// when HasEntryId finds none.
			if (currentPath.Equals(propertiesPath + "/__metadata/uri") || currentPath.Equals(propertiesPath + "/__metadata/id") || currentPath.Equals(propertiesPath + "/@odata.id"))
			{
				if (!HasEntryId())
				{
					SetProperty("entry", "id", currentValue);
				}
			}
			else if (currentPath.Equals(propertiesPath + "/__metadata/etag") || currentPath.Equals("/json/d/@odata.etag") || currentPath.Equals(propertiesPath + "/@odata.etag"))
			{
				SetProperty("entry", "entry@etag", currentValue);
			}
			else if (!propertiesPath.Equals("") && !d.Equals("") && NameMatcher.J(currentPath, 0, currentPath.LastIndexOf('/')).StartsWith(propertiesPath) && !ParseHelper.ak(currentValue) && !currentValue.Equals("null") && !currentValue.Equals("[]") && !d.EndsWith("@odata.type"))
			{
				// Any other named, non-empty value below propertiesPath is stored, except "null",
				// "[]" and @odata.type annotations; storing it marks the entry as pending.
				WriteCurrentProperty();
				entryPending = true;
			}
			if (inInline)
			{
				if (inlineBuilder.q() == inlineBuilder.a(",") + 1)
				{
					inlineBuilder.n(inlineBuilder.q() - 1);
					inlineBuilder.LH("\r\n");
				}
				// Closing an unnamed item, or the key on top of keyStack, closes its object with
				// "},"; other keys append ",".
				if (d.Equals(""))
				{
					inlineBuilder.LH("},");
				}
				else if (keyStack.S() > 0 && d.Equals(keyStack.D()))
				{
					keyStack.b(keyStack.S() - 1);
					inlineBuilder.LH("},");
				}
				else if (d.Equals(inlineTitle) && currentPath.Equals(propertiesPath + "/" + d))
				{
					// Closing the expanded property itself closes the header in the same form it
					// was opened with. The text is then stored as odata:Inline<name> and the
					// buffer is reset.
					if (inlineBuilder.ToString().StartsWith("{\r\n\"d\" : { \"results\": [\r\n"))
					{
						inlineBuilder.LH("]\r\n}");
						inlineBuilder.LH("\r\n}");
					}
					else if (inlineBuilder.ToString().StartsWith("{\r\n\"d\" : [\r\n"))
					{
						inlineBuilder.LH("]\r\n}");
					}
					else
					{
						inlineBuilder.LH("}\r\n}");
					}
					SetProperty("", "Inline" + inlineTitle, inlineBuilder.ToString());
					inlineTitle = "";
					inlineBuilder.n(0);
					inInline = false;
				}
				else
				{
					inlineBuilder.LH(",");
				}
			}
			// Clears currentValue and collectionPath when a direct property of the container ends,
			// that is, when its name equals the path-derived name. The same happens when the
			// collection's path ends under a name that is not a collection.
			if ((!collectionProperties.Contains((object)text) && currentPath.Equals(collectionPath)) || d.Equals(text))
			{
				currentValue = "";
				collectionPath = "";
			}
			currentPath = NameMatcher.J(currentPath, 0, currentPath.LastIndexOf('/'));
		}
		public void ReceiveBytes(byte[] d)
		{
			try
			{
				if (error == null)
				{
					// Inside an inline payload the raw text is copied unchanged into the buffer.
					if (inInline)
					{
						inlineBuilder.LH(ParseHelper.Im(d, base.charset));
					}
					else if (currentValue != null)
					{
						if (this.format.Equals("JSON"))
						{
							string text = GetPropertyName();
							// For collection items, "null" items are skipped. JSON output joins
							// items with ',' after the opening "[", so "[1" followed by 2 gives
							// "[1,2"; XML output wraps each item in m:element.
							if (collectionProperties.Contains((object)text))
							{
								string text2 = ParseHelper.Im(d, base.charset);
								if (!text2.Equals("null"))
								{
									if (ResultFormat.Equals("json"))
									{
										if (currentValue.Length > 1)
										{
											currentValue += ",";
										}
										currentValue += text2;
									}
									else
									{
										text2 = TrimQuotes(ParseHelper.an(text2));
										// Values in the "/Date(...)/" form are converted by
										// FormatJsonDate before they are stored.
										if (text2.StartsWith("/Date(") && text2.EndsWith(")/"))
										{
											text2 = FormatJsonDate(text2);
										}
										this.currentValue = this.currentValue + "  <m:element>" + ParseHelper.am(text2) + "</m:element>\r\n";
									}
								}
							}
							else
							{
								string text2 = TrimQuotes(ParseHelper.an(ParseHelper.Im(d, base.charset)));
								if (text2.StartsWith("/Date(") && text2.EndsWith(")/"))
								{
									text2 = FormatJsonDate(text2);
								}
								currentValue += text2;
								// An @odata.type annotation sets currentType for the property it
								// describes, and can register that property as a collection before
								// its value arrives.
								if (text.EndsWith("@odata.type"))
								{
									SetType(text, text2);
								}
							}
						}
						else if (!ParseHelper.ak(collectionPath))
						{
							string text = GetPropertyName();
							// In XML collections, only the text of child elements whose
							// path-derived name ends in "_element" is gathered.
							if (text.EndsWith("_element"))
							{
								if (ResultFormat.Equals("json"))
								{
									string text2 = ParseHelper.aT(ParseHelper.Im(d, base.charset));
									if (currentValue.Length > 1)
									{
										currentValue += ",";
									}
									currentValue += ParseHelper.aI(text2);
								}
								else
								{
									this.currentValue = this.currentValue + "  <m:element>" + ParseHelper.Im(d, base.charset) + "</m:element>\r\n";
								}
							}
						}
						else
						{
							currentValue += ParseHelper.aT(ParseHelper.Im(d, base.charset));
						}
					}
				}
				else if (currentPath.Equals("/json/odata.error/message/value") || currentPath.Equals("/json/odata.error/innererror/value") || currentPath.Equals("/json/error/message") || currentPath.Equals("/json/error/innererror/value") || currentPath.Equals("/json/odata.error/innererror/message") || currentPath.Equals("/error/message") || currentPath.Equals("/error/innererror/message") || currentPath.Equals("/entry/content/properties/error/message") || currentPath.Equals("/entry/content/properties/error/innererror/message"))
				{
					// Once error is set, text is gathered only on known message paths, with each
					// piece followed by a line break; the list covers both JSON and XML paths.
					if (!ParseHelper.ak(ParseHelper.Im(d, base.charset)))
					{
						if (this.format.Equals("JSON"))
						{
							errorMessage = errorMessage + Unquote(ParseHelper.an(ParseHelper.Im(d, base.charset))) + "\r\n";
							error = new Exception();
						}
						else
						{
							errorMessage = errorMessage + ParseHelper.aT(ParseHelper.Im(d, base.charset)) + "\r\n";
							error = new Exception();
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A failure clears the value, and the exception is kept for ProcessPayload to
				// throw.
				currentValue = "";
				error = ex;
			}
		}
		/// <summary>
		/// Stores a value under a key built as prefix + ":" + name + "#". The name has its prefix
		/// removed and ParseHelper.ac applied, and the branch taken on ParseHelper.ak uses "odata"
		/// as the prefix.
		/// </summary>
		private void SetProperty(string d, string m, string aa)
		{
			try
			{
				if (error == null)
				{
					m = LocalName(m);
					m = ParseHelper.ac(m);
					if (ParseHelper.ak(d))
					{
						d = "odata";
					}
					currentRecord.QN(d + ":" + m + "#", aa);
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}
		/// <summary>
		/// Any exception raised while checking is swallowed and reported as false, in which case
		/// the id is then stored.
		/// </summary>
		private bool HasEntryId()
		{
			bool result = false;
			try
			{
				if (context.NN().Lp("entry:id") > 0)
				{
					result = true;
				}
			}
			catch (Exception)
			{
			}
			return result;
		}
		/// <summary>
		/// After an error nothing is queued, so a failed parse adds no further records.
		/// </summary>
		private void FlushRecord()
		{
			try
			{
				if (error == null)
				{
					records.Add((object)currentRecord);
					currentRecord = context.Nk();
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}
		private void WriteCurrentProperty()
		{
			WriteProperty("");
		}
		/// <summary>
		/// Writes currentValue as a property named d, or under the name derived from currentPath
		/// when d is empty, and then clears currentValue in every case.
		/// </summary>
		private void WriteProperty(string d)
		{
			if (!nullAttribute.ToLower().Equals("true") && !ParseHelper.ak(currentValue))
			{
				if (d.Equals(""))
				{
					d = GetPropertyName();
				}
				string text = currentValue;
				// Collections are closed here. An empty JSON array "[]", or an XML list with no
				// m:element, is stored as null.
				if (collectionProperties.Contains((object)d))
				{
					if (ResultFormat.Equals("json"))
					{
						text += "]";
						if (text.Equals("[]"))
						{
							text = null;
						}
					}
					else
					{
						text = text + "</d:" + LocalName(d) + ">";
						if (text.IndexOf("<m:element>") == -1)
						{
							text = null;
						}
					}
				}
				else if (currentType.Equals("Edm.DateTime") || currentType.Equals("Edm.DateTimeOffset"))
				{
					// DateTime values are reformatted with FormatDateTime. On failure, an
					// OperationException with the code "datetime" is kept in error, which also
					// blocks the SetProperty call below.
					try
					{
						text = FormatDateTime(currentValue);
					}
					catch (Exception)
					{
						error = new OperationException("datetime", "Unable to determine the DateTime value of " + d + ". The value returned was: " + currentValue);
					}
				}
				SetProperty("properties", d, text);
				// The type applies to one property only and is cleared after use.
				currentType = "";
				// For key properties, currentValue is turned into an OData key literal based on
				// its type: Edm.Int64 gets an "l" suffix and Edm.Guid is wrapped as guid'...',
				// while types not listed, such as Edm.Int32, are left bare.
				if (keyNames.Contains((object)d))
				{
					string text2 = keyTypes.u(keyNames.IndexOf((object)d));
					if (text2.Equals("Edm.Int64"))
					{
						currentValue = ParseHelper.aV(currentValue) + "l";
					}
					else if (text2.Equals("Edm.Decimal"))
					{
						currentValue = ParseHelper.aV(currentValue) + "m";
					}
					else if (text2.Equals("Edm.Double"))
					{
						currentValue = ParseHelper.aV(currentValue) + "d";
					}
					else if (text2.Equals("Edm.Single") || text2.Equals("Edm.Float"))
					{
						currentValue = ParseHelper.aV(currentValue) + "f";
					}
					else if (text2.Equals("Edm.Binary"))
					{
						currentValue = "X'" + ParseHelper.aV(currentValue) + "'";
					}
					else if (text2.Equals("Edm.Guid"))
					{
						currentValue = "guid'" + ParseHelper.aV(currentValue) + "'";
					}
					else if (text2.Equals("Edm.DateTime"))
					{
						currentValue = "datetime'" + ParseHelper.aV(currentValue) + "'";
					}
					else if (text2.Equals("Edm.Time"))
					{
						currentValue = "time'" + ParseHelper.aV(currentValue) + "'";
					}
					else if (text2.Equals("Edm.DateTimeOffset"))
					{
						currentValue = "datetimeoffset'" + ParseHelper.aV(currentValue) + "'";
					}
					else if (text2.StartsWith("Edm.Geography"))
					{
						currentValue = "geography'" + ParseHelper.aV(currentValue) + "'";
					}
					else if (text2.Equals("Edm.String"))
					{
						currentValue = "'" + ParseHelper.aV(currentValue) + "'";
					}
					// The first key starts the predicate from tableHref and "(", and later keys
					// add ",name=value", giving the shape tableHref(K1=v1,K2=v2 before the closing
					// ")".
					if (entityId.Equals(""))
					{
						entityId = tableHref;
						this.entityId = this.entityId + "(" + ParseHelper.aV(d) + "=" + currentValue;
					}
					else
					{
						this.entityId = this.entityId + "," + ParseHelper.aV(d) + "=" + currentValue;
					}
				}
			}
			currentValue = "";
		}
		/// <summary>
		/// Copies a start tag into the inline buffer: "&lt;" and the name, then one quoted pair for
		/// each index below AttributeReader.V(), then "&gt;".
		/// </summary>
		private void AppendStartTag(string d)
		{
			inlineBuilder.LH("<" + d);
			for (int i = 0; i < AttributeReader.V(); i++)
			{
				inlineBuilder.LH(" " + AttributeReader.a(i) + "=\"" + AttributeReader.o(i) + "\"");
			}
			inlineBuilder.LH(">");
		}
		/// <summary>
		/// Passes the index after the last ':' to NameMatcher.l, so the position depends on the
		/// last colon rather than the first; a name without a colon comes back unchanged.
		/// </summary>
		private string LocalName(string d)
		{
			if (d.IndexOf(':') != -1)
			{
				return NameMatcher.l(d, d.LastIndexOf(':') + 1);
			}
			return d;
		}
		private string Unquote(string d)
		{
			if (d.IndexOf('"') == 0 && d.IndexOf('"') == d.Length - 1)
			{
				return NameMatcher.J(d, 1, d.Length - 1);
			}
			return d;
		}
		/// <summary>
		/// Performs a case-insensitive match against expandedProperties, which is assigned only in
		/// the JSON branch of ProcessPayload.
		/// </summary>
		private bool IsExpanded(string d)
		{
			bool result = false;
			d = d.ToLower();
			for (int i = 0; i < expandedProperties.Length; i++)
			{
				if (expandedProperties[i].ToLower().Equals(d))
				{
					result = true;
					break;
				}
			}
			return result;
		}
		private string FormatJsonDate(string d)
		{
			string text = NEW.ParseJsonDate(d).Format("");
			return text;
		}
		/// <summary>
		/// A "#Collection(" type registers the property in collectionProperties, with its name cut
		/// at '@' when an '@' follows the first character. A type without a '.' gets "Edm." in
		/// front, so "String" becomes "Edm.String".
		/// </summary>
		private void SetType(string d, string m)
		{
			if (m.IndexOf("#Collection(") == 0)
			{
				m = NameMatcher.J(m, 12, m.Length - 1);
				if (d.IndexOf('@') > 0)
				{
					d = NameMatcher.J(d, 0, d.IndexOf('@'));
				}
				if (!collectionProperties.Contains((object)d))
				{
					collectionProperties.Add((object)d);
				}
			}
			if (m.IndexOf('.') == -1)
			{
				m = "Edm." + m;
			}
			currentType = m;
		}
		/// <summary>
		/// Derives the name from the part of currentPath below propertiesPath, using ParseHelper.Kc
		/// with "/" and "_". Returns "" when currentPath is not strictly below propertiesPath.
		/// </summary>
		private string GetPropertyName()
		{
			string text = "";
			if (currentPath.StartsWith(propertiesPath) && currentPath.Length > propertiesPath.Length)
			{
				text = ParseHelper.Kc(NameMatcher.l(currentPath, propertiesPath.Length + 1), "/", "_");
				while (text.IndexOf('_') == text.Length - 1)
				{
					text = NameMatcher.J(text, 0, text.Length - 1);
				}
			}
			return text;
		}
	}
}
