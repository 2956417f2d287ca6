/*
 * Reads an OData service document written as Atom/XML or as JSON and collects its collections,
 * singletons and function imports as WorkspaceCollection records. Text reaches WriteChars and goes
 * to whichever parser SetContentType chose. Parse events then arrive at StartElement/EndElement or
 * StartCollection/EndValue, which track a slash-joined path, with AppendText buffering the text
 * between events. WriteCollections runs after all input: it sorts the records by name and passes
 * each one's fields to M as indexed and named columns. Exceptions are caught into one error field,
 * which stops later work and is rethrown from WriteCollections.
 */
using System;
namespace DataProviderCore {
	internal class AtomServiceReader : IMarkupSink, IMetadataSink, IReaderListener, IEventSink
	{
		private MarkupWriter markupParser = null;
		private JsonStreamWriter jsonParser = null;
		/// <summary>
		/// Slash-joined local names of the open elements or named JSON members, such as
		/// "/service/workspace/collection", always compared lower-cased.
		/// </summary>
		private string path = "";
		/// <summary>
		/// First exception caught; while it is set, most handlers skip their work.
		/// </summary>
		private Exception error = null;
		private ItemList2<WorkspaceCollection> collections = new ItemList2<WorkspaceCollection>();
		private string text = "";
		private bool includeHeaders = false;
		private HeaderSource headerSource = null;
		/// <summary>
		/// Record for the feed itself, used only in metadata mode; it is nulled when a workspace
		/// collection has the same url, so it is not written twice.
		/// </summary>
		private WorkspaceCollection feedCollection = new WorkspaceCollection();
		private bool metadataMode = false;
		/// <summary>
		/// When false, WriteCollections still adds the feed record but writes no columns.
		/// </summary>
		private bool enabled = true;

		/// <summary>
		/// Registers this object with both parsers and sets CacheContent=false on each; M keeps the
		/// context for the write helpers.
		/// </summary>
		public AtomServiceReader(ConverterContext context)
		{
			M = context;
			markupParser = new MarkupWriter();
			markupParser.D((IReaderListener)this);
			markupParser.m(false);
			markupParser.W(false);
			markupParser.j("CacheContent=false");
			jsonParser = new JsonStreamWriter();
			jsonParser.X(this);
			jsonParser.y(false);
			jsonParser.u("CacheContent=false");
		}

		public void SetCharset(string charset)
		{
			markupParser.j("Charset=" + charset);
			jsonParser.u("Charset=" + charset);
		}

		/// <summary>
		/// "json" is matched case-insensitively, but "xml" and "atom" are matched case-sensitively,
		/// so "application/atom+xml" selects XML. Any other value is kept as given, and WriteChars
		/// then records an error.
		/// </summary>
		public void SetContentType(string contentType)
		{
			if (!StringUtil.xf(contentType) && contentType.ToLower().Contains("json"))
			{
				b = "JSON";
			}
			else if (!StringUtil.xf(contentType) && (contentType.Contains("xml") || contentType.Contains("atom")))
			{
				b = "XML";
			}
			else
			{
				b = contentType;
			}
		}

		public void SetIncludeHeaders(bool include)
		{
			includeHeaders = include;
		}

		public void SetHeaders(HeaderSource source)
		{
			headerSource = source;
		}

		public void SetNextLink(string link)
		{
		}

		/// <summary>
		/// Once error is set, further input is dropped. For JSON each chunk is followed by the
		/// argument-free e() call.
		/// </summary>
		public void WriteChars(char[] buffer, int offset, int count)
		{
			if (error == null)
			{
				if (b.Equals("JSON"))
				{
					jsonParser.e(buffer, offset, count);
					jsonParser.e();
				}
				else if (b.Equals("XML"))
				{
					markupParser.D(buffer, offset, count);
				}
				else
				{
					error = ErrorFactory3.D("500", "Invalid markup. Expected xml or json, but instead found [{0}].", new object[] { b });
				}
			}
		}

		public void WriteString(string value)
		{
			Dc(value);
		}

		public void SetEnabled(bool value)
		{
			enabled = value;
		}

		public void OnStartDocument(string value)
		{
		}

		public void WriteCollections()
		{
			// An error from parsing is thrown before any column is written; a MetadataException
			// passes through as is, and other exceptions are wrapped under "TablesReader".
			if (error != null)
			{
				if (error is MetadataException)
				{
					throw (MetadataException)error;
				}
				throw new MetadataException("TablesReader", StringUtil.iH(error));
			}
			if (metadataMode && feedCollection != null)
			{
				// When r ends with "/", the url comes from StringSlicer.j applied to r rather than
				// from r itself. StartElement compares collection urls with the same expression.
				feedCollection.url = r.EndsWith("/") ? StringSlicer.j(r, 0, r.Length - 1) : r;
				if (StringUtil.xf(feedCollection.name))
				{
					// With no name, the text after the url's last "/" is used, for example
					// "People" from ".../People", and it is cut further when it holds a "?".
					string name = feedCollection.url.Substring(feedCollection.url.LastIndexOf('/') + 1);
					if (name.Contains("?"))
					{
						name = StringSlicer.j(name, 0, name.IndexOf("?"));
					}
					feedCollection.name = name;
				}
				collections.Add(feedCollection);
			}
			if (enabled)
			{
				// SortByName keeps the input order of records that share a name.
				collections = SortByName(collections);
				for (int index = 0; index < collections.D(); index++)
				{
					// Each record's raw markup attributes are written first, then the fixed
					// columns; contenttype is b, the same for every record.
					JsonIterator attributeNames = collections.t(index).Attributes.U();
					while (attributeNames.QG())
					{
						string attributeName = (string)attributeNames.dZ();
						string attributeValue = (string)collections.t(index).Attributes.q(attributeName);
						WriteColumn(attributeName, attributeValue);
					}
					WriteColumn("href", collections.t(index).url);
					WriteColumn("name", collections.t(index).name);
					WriteColumn("title", collections.t(index).title);
					WriteColumn("kind", collections.t(index).kind);
					WriteColumn("contenttype", b);
					NameMap headers = null;
					NameMap cookies = null;
					// includeHeaders is cleared on first use, so only the first sorted record
					// carries headers and cookies.
					if (includeHeaders)
					{
						headers = headerSource.m();
						cookies = headerSource.U();
						includeHeaders = false;
					}
					// Headers are numbered from 1 and cookies follow as one extra pair, so two
					// headers use indexes 1 and 2 and "cookies" uses 3.
					int headerIndex = 0;
					if (headers != null)
					{
						JsonIterator headerNames = headers.U();
						while (headerNames.QG())
						{
							headerIndex++;
							string headerName = (string)headerNames.dZ();
							WriteIndexedColumn("odata:header_name", headerName, headerIndex);
							WriteIndexedColumn("odata:header_value", (string)headers.q(headerName), headerIndex);
						}
					}
					if (cookies != null)
					{
						PathCursor cookieText = new PathCursor();
						JsonIterator cookieNames = cookies.U();
						while (cookieNames.QG())
						{
							string cookieName = (string)cookieNames.dZ();
							// Cookie pairs go into one value as name=value, with "; " placed
							// before a pair whenever cookieText.i() is positive.
							cookieText.ch(cookieText.i() > 0 ? "; " : "").ch(cookieName).ch("=").ch(cookies.q(cookieName));
						}
						headerIndex++;
						WriteIndexedColumn("odata:header_name", "cookies", headerIndex);
						WriteIndexedColumn("odata:header_value", cookieText.ToString(), headerIndex);
					}
					EndRow();
				}
				// The write helpers only capture exceptions, so a failure during writing surfaces
				// here, after the loop.
				if (error != null)
				{
					if (error is MetadataException)
					{
						throw (MetadataException)error;
					}
					throw new MetadataException("TablesReader", StringUtil.iH(error));
				}
			}
		}

		/// <summary>
		/// Text accumulates until EndElement or EndValue clears it; if appending throws, the text
		/// is reset and the exception is stored.
		/// </summary>
		public void AppendText(string value)
		{
			try
			{
				if (error == null)
				{
					text += value;
				}
			}
			catch (Exception ex)
			{
				text = "";
				error = ex;
			}
		}

		public void OnProcessingInstruction(string value)
		{
		}

		public void OnComment(string value)
		{
		}

		public void OnEntityReference(int code, string name)
		{
		}

		public void OnDocumentType(string name, string[] identifiers)
		{
		}

		public void OnEvdefen(string value)
		{
		}

		public void OnWhitespace(string value)
		{
		}

		public void OnEndDocument(string value)
		{
		}

		public void OnAttributeDeclared(string name, string value)
		{
		}

		public void OnNamespaceDeclared(string prefix, string uri)
		{
		}

		public void StartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			try
			{
				if (error == null)
				{
					// Prefixes are stripped so that paths match whatever namespace prefix the
					// document uses, for example "app:collection" becomes "collection".
					qualifiedName = StripPrefix(qualifiedName);
					path = path + "/" + qualifiedName;
					string lowerPath = path.ToLower();
					if (lowerPath.Equals("/service"))
					{
						// At the service root the context attribute is copied as "@odata.context",
						// guarded by the StringUtil.xf check.
						if (!StringUtil.xf(markupParser.q("context")))
						{
							XmlElement element = DbTypeConverter.mr(M);
							DbTypeConverter.g(element, "@odata.context", markupParser.q("context"));
						}
					}
					else if (lowerPath.Equals("/service/workspace/collection") || lowerPath.Equals("/service/workspace/singleton") || lowerPath.Equals("/service/workspace/function-import"))
					{
						// Every attribute of the element is copied into Attributes before href and
						// name are read.
						WorkspaceCollection collection = new WorkspaceCollection();
						for (int index = 0; index < markupParser.k(); index++)
						{
							string attributeName = markupParser.V(index);
							string attributeValue = markupParser.U(index);
							collection.Attributes.k(attributeName, attributeValue);
						}
						string href = markupParser.q("href");
						if (!href.StartsWith("http"))
						{
							// An href not starting with "http" has r prepended.
							href = r + href;
						}
						collection.url = href;
						collection.name = markupParser.q("name");
						if (qualifiedName.ToLower().Equals("collection"))
						{
							collection.kind = "EntitySet";
						}
						else if (qualifiedName.ToLower().Equals("singleton"))
						{
							collection.kind = "Singleton";
						}
						else if (qualifiedName.ToLower().Equals("function-import"))
						{
							collection.kind = "FunctionImport";
						}
						collections.Add(collection);
						// In metadata mode, a collection whose url equals r (in the same trimmed
						// form as in WriteCollections) replaces the feed record.
						if (metadataMode && feedCollection != null && collection.url.Equals(r.EndsWith("/") ? StringSlicer.j(r, 0, r.Length - 1) : r))
						{
							feedCollection = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}

		public void EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			try
			{
				string lowerPath = path.ToLower();
				// Title text goes to the record returned by collections.U(); it becomes the name
				// only when the xf check on the current name passes.
				if (lowerPath.Equals("/service/workspace/collection/title") || lowerPath.Equals("/service/workspace/singleton/title") || lowerPath.Equals("/service/workspace/function-import/title"))
				{
					WorkspaceCollection collection = collections.U();
					if (StringUtil.xf(collection.name))
					{
						collection.name = text;
					}
					collection.title = text;
				}
				else if (lowerPath.Equals("/feed/title"))
				{
					feedCollection.name = text;
					feedCollection.title = text;
				}
				// The path is popped only while error is null, but the text is cleared either way.
				if (error == null)
				{
					path = StringSlicer.j(path, 0, path.LastIndexOf('/'));
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
			text = "";
		}

		public void StartCollection(string name)
		{
			// JSON events are ignored in metadata mode.
			if (!metadataMode)
			{
				try
				{
					if (error == null)
					{
						if (!name.Equals(""))
						{
							path = path + "/" + name;
						}
						// An unnamed array element under value or entitysets starts a new record,
						// so each array item yields one row.
						if ((path.ToLower().Equals("/json/value") || path.ToLower().Equals("/json/d/entitysets") || path.ToLower().Equals("/json/entitysets")) && name.Equals(""))
						{
							WorkspaceCollection collection = new WorkspaceCollection();
							collections.Add(collection);
						}
					}
				}
				catch (Exception ex)
				{
					error = ex;
				}
			}
		}

		public void EndValue(string name)
		{
			if (!metadataMode)
			{
				try
				{
					if (path.ToLower().StartsWith("/json/value/"))
					{
						// Fields under "/json/value/" fill the record from collections.U(); a
						// relative url has r prepended, as for XML hrefs.
						WorkspaceCollection collection = collections.U();
						if (path.ToLower().Equals("/json/value/name") || path.ToLower().Equals("/json/value/tablename"))
						{
							collection.name = StringUtil.gL(text, true);
						}
						else if (path.ToLower().Equals("/json/value/title"))
						{
							collection.title = StringUtil.gL(text, true);
						}
						else if (path.ToLower().Equals("/json/value/kind"))
						{
							collection.kind = StringUtil.gL(text, true);
						}
						else if (path.ToLower().Equals("/json/value/url"))
						{
							string url = StringUtil.gL(text, true);
							if (!url.StartsWith("http"))
							{
								url = r + url;
							}
							collection.url = StringUtil.gL(url, true);
						}
					}
					else if ((path.ToLower().Equals("/json/d/entitysets") || path.ToLower().Equals("/json/entitysets")) && name.Equals(""))
					{
						// Entity-set arrays hold bare strings, so each unnamed value becomes the
						// name and r plus that name becomes the url.
						WorkspaceCollection collection = collections.U();
						collection.name = StringUtil.gL(text, true);
						collection.url = r + collection.name;
					}
					else if (StringUtil.ov(path, "/json/@odata.context") || StringUtil.ov(path, "/json/odata.metadata"))
					{
						XmlElement element = DbTypeConverter.mr(M);
						DbTypeConverter.g(element, "@odata.context", StringUtil.gL(text, true));
					}
					// Only named values are popped, matching StartCollection, which pushes only
					// named ones.
					if (error == null && !name.Equals(""))
					{
						path = StringSlicer.j(path, 0, path.LastIndexOf('/'));
					}
				}
				catch (Exception ex)
				{
					error = ex;
				}
				text = "";
			}
		}

		/// <summary>
		/// The value passes through StringUtil.xe and then to M.bZ; after any error these calls do
		/// nothing.
		/// </summary>
		private void WriteColumn(string name, string value)
		{
			try
			{
				if (error == null)
				{
					value = StringUtil.xe(value);
					M.bZ(name, value);
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}

		private void WriteIndexedColumn(string name, string value, int index)
		{
			try
			{
				if (error == null)
				{
					value = StringUtil.xe(value);
					M.Mh(name, value, index);
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}

		private void EndRow()
		{
			try
			{
				if (error == null)
				{
					M.dF();
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}

		/// <summary>
		/// Insertion sort by string.CompareTo: each item goes before the first entry with a
		/// strictly greater name. For example, names b, a, b come out as a, b, b, with the two b
		/// records kept in their input order.
		/// </summary>
		private ItemList2<WorkspaceCollection> SortByName(ItemList2<WorkspaceCollection> source)
		{
			ItemList2<WorkspaceCollection> sorted = new ItemList2<WorkspaceCollection>();
			for (int index = 0; index < source.D(); index++)
			{
				WorkspaceCollection item = source.t(index);
				string name = item.name;
				bool inserted = false;
				for (int position = 0; position < sorted.D(); position++)
				{
					WorkspaceCollection other = sorted.t(position);
					if (name.CompareTo(other.name) < 0)
					{
						sorted.j(item, position);
						inserted = true;
						break;
					}
				}
				if (!inserted)
				{
					sorted.Add(item);
				}
			}
			return sorted;
		}

		/// <summary>
		/// Names without ":" come back unchanged; others go to StringSlicer.t with the index just
		/// past the first colon.
		/// </summary>
		private string StripPrefix(string name)
		{
			string result;
			if (name.IndexOf(':') != -1)
			{
				result = StringSlicer.t(name, name.IndexOf(':') + 1);
			}
			else
			{
				result = name;
			}
			return result;
		}

		public void OnEntityReferenceEnd(string name)
		{
		}

		public void OnStartAttribute()
		{
		}

		public void OnEndAttribute()
		{
		}

		public void OnEndElementValue()
		{
		}

		public void SetMetadataMode(bool value)
		{
			metadataMode = value;
		}
	}
 /// <summary>
 /// One record per collection; kind starts as "EntitySet", so JSON entries without a kind field
 /// keep that value.
 /// </summary>
 internal sealed class WorkspaceCollection
{
 public string kind = "EntitySet";
 public string url = "";
 public string name = "";
 public string title = "";
 /// <summary>
 /// Raw attributes from the markup element, written as columns ahead of the fixed ones.
 /// </summary>
 public NameMap Attributes = new NameMap();
 public WorkspaceCollection() {
}
 }
}
