/*
 * Receives an OData service document or feed in chunks, as XML or JSON, and turns each listed
 * collection, singleton or function import into a FeedEntry. The content type picks which parser
 * gets the text, and both parsers call back into this same object. Those callbacks track the
 * nesting of names as a slash path and gather text until each element or value ends. Errors raised
 * inside callbacks are stored rather than thrown, and Flush rethrows them. Callers set the content
 * type before WriteChars and call Flush last; Flush sorts the entries by name and commits one
 * Context row per entry.
 */
namespace Compression {

  class FeedReader : ODataService, IMetadataSink, IMarkupListener, IReaderHandler {
    private DigestParser xmlParser = null;
    private JsonParser jsonParser = null;
    /// <summary>
    /// Holds the names of open elements or properties joined by slashes, such as
    /// "/service/workspace/collection", and is compared in lower case.
    /// </summary>
    private string elementPath = "";
    /// <summary>
    /// Holds a captured error. Most callbacks skip their work once it is set, and Flush rethrows
    /// it.
    /// </summary>
    private System.Exception pendingException = null;
    private EntryList<FeedEntry> entries = new EntryList<FeedEntry>();
    private string textBuffer = "";
    private bool headersEnabled = false;
    private ContentKind headerSource = null;
    /// <summary>
    /// Represents the service URL itself and is used only in feed mode. It is set to null when the
    /// service document lists that same URL, so no duplicate is added.
    /// </summary>
    private FeedEntry currentEntry = new FeedEntry();
    private bool feedMode = false;
    private bool autoFollow = true;
    /// <summary>
    /// Both parsers report to this instance. Only the parser that matches Format ever receives
    /// text.
    /// </summary>
    public FeedReader(IRequestContext context) {
      Context = context;
      xmlParser = new DigestParser();
      xmlParser.SetListener(this);
      xmlParser.SetNamespaceAware(false);
      xmlParser.SetValidating(false);
      xmlParser.SetParsingOptions("CacheContent=false");
      jsonParser = new JsonParser();
      jsonParser.SetHandler(this);
      jsonParser.SetStrict(false);
      jsonParser.SetParsingOptions("CacheContent=false");
    }
    public void SetCharset(string charSet) {
      xmlParser.SetParsingOptions("Charset=" + charSet);
      jsonParser.SetParsingOptions("Charset=" + charSet);
    }
    /// <summary>
    /// For example, "application/json" gives JSON and "application/atom+xml" gives XML. "json"
    /// matches in any case, but "xml" and "atom" match only in lower case. Anything else is stored
    /// as given, and WriteChars then rejects it.
    /// </summary>
    public void SetContentType(string format) {
      if (!StringUtil.IsNullOrWhitespace(format) && format.ToLower().Contains("json")) {
        Format = "JSON";
      }
      else {
        if (!StringUtil.IsNullOrWhitespace(format) && (format.Contains("xml") || format.Contains("atom"))) {
          Format = "XML";
        }
        else {
          Format = format;
        }
      }
    }
    public void SetHeadersEnabled(bool isEnabled) {
      headersEnabled = isEnabled;
    }
    public void SetHeaderSource(ContentKind source) {
      headerSource = source;
    }
    public void OnNamespace(string value) {
    }
    /// <summary>
    /// Once an error is pending, further input is dropped. JSON text is appended and parsed as it
    /// arrives. Any format other than JSON or XML records a 500 error, which surfaces at Flush.
    /// </summary>
    public void WriteChars(char[] data, int start, int length) {
      if (pendingException != null) {
        return;
      }
      if (Format.Equals("JSON")) {
        jsonParser.AppendChars(data, start, length);
        jsonParser.Parse();
      }
      else if (Format.Equals("XML")) {
        xmlParser.Write(data, start, length);
      }
      else {
        object[] args = new object[] { Format };
        pendingException = ErrorFactory.Create("500", "Invalid markup. Expected xml or json, but instead found [{0}].", args);
      }
    }
    public void OnWhitespace(string value) {
      SetODataVersion(value);
    }
    public void SetAutoFollow(bool value) {
      autoFollow = value;
    }
    public void OnEntityName(string name) {
    }
    public void Flush() {
      if (pendingException != null) {
        if (pendingException is CodedException) {
          throw (CodedException)pendingException;
        }
        throw new CodedException("TablesReader", StringUtil.GetMessage(pendingException));
      }
      if (feedMode && currentEntry != null) {
        currentEntry.Url = ServiceUrl.EndsWith("/") ? StringHelper2.Slice(ServiceUrl, 0, ServiceUrl.Length - 1) : ServiceUrl;
        if (StringUtil.IsNullOrWhitespace(currentEntry.Name)) {
          string name = currentEntry.Url.Substring(currentEntry.Url.LastIndexOf('/') + 1);
          if (name.Contains("?")) {
            name = StringHelper2.Slice(name, 0, name.IndexOf("?"));
          }
          currentEntry.Name = name;
        }
        entries.Add(currentEntry);
      }
      if (!autoFollow) {
        return;
      }
      entries = SortByName(entries);
      for (int i = 0; i < entries.Count(); i++) {
        FeedEntry entry = entries.Get(i);
        // The raw XML attributes of the entry are written before the fixed columns.
        KeyEnumerator keys = entry.Headers.GetKeys();
        while (keys.MoveNext()) {
          string key = (string)keys.Current();
          string value = (string)entry.Headers.Get(key);
          WriteAttribute(key, value);
        }
        WriteAttribute("href", entry.Url);
        WriteAttribute("name", entry.Name);
        WriteAttribute("title", entry.Title);
        WriteAttribute("kind", entry.Kind);
        WriteAttribute("contenttype", Format);
        ColumnSchema responseHeaders = null;
        ColumnSchema cookies = null;
        if (headersEnabled) {
          responseHeaders = headerSource.GetResponseHeaders();
          cookies = headerSource.GetCookies();
          // Clearing the flag means only the first entry in sorted order carries the response
          // headers and cookies.
          headersEnabled = false;
        }
        // Name and value share the same position number, so each header stays paired. For two
        // headers plus cookies, the positions are 1, 2 and 3.
        int headerIndex = 0;
        if (responseHeaders != null) {
          KeyEnumerator headerKeys = responseHeaders.GetKeys();
          while (headerKeys.MoveNext()) {
            headerIndex++;
            string headerName = (string)headerKeys.Current();
            WriteAttribute("odata:header_name", headerName, headerIndex);
            WriteAttribute("odata:header_value", (string)responseHeaders.Get(headerName), headerIndex);
          }
        }
        if (cookies != null) {
          DecimalBuilder builder = new DecimalBuilder();
          KeyEnumerator cookieKeys = cookies.GetKeys();
          while (cookieKeys.MoveNext()) {
            string cookieName = (string)cookieKeys.Current();
            // For example, cookies a=1 and b=2 are joined into "a=1; b=2" and written as a single
            // header named "cookies".
            builder.Append(builder.Length() > 0 ? "; " : "").Append(cookieName).Append("=").Append(cookies.Get(cookieName));
          }
          headerIndex++;
          WriteAttribute("odata:header_name", "cookies", headerIndex);
          WriteAttribute("odata:header_value", builder.ToString(), headerIndex);
        }
        EndRow();
      }
      // This catches errors raised while the rows were being written.
      if (pendingException != null) {
        if (pendingException is CodedException) {
          throw (CodedException)pendingException;
        }
        throw new CodedException("TablesReader", StringUtil.GetMessage(pendingException));
      }
    }
    /// <summary>
    /// Text can arrive in several chunks, so it is concatenated here. Each element or value end
    /// clears it.
    /// </summary>
    public void AppendText(string value) {
      try {
        if (pendingException == null) {
          textBuffer += value;
        }
      }
      catch (System.Exception e) {
        textBuffer = "";
        pendingException = e;
      }
    }
    public void OnDocumentStart(string value) {
    }
    public void OnDocumentEnd(string value) {
    }
    public void OnError(int code, string message) {
    }
    public void OnAttributes(string name, string[] values) {
    }
    public void OnCharacters(string value) {
    }
    public void OnStartElement(string name) {
    }
    public void OnEndElement(string name) {
    }
    public void OnProperty(string name, string value) {
    }
    public void OnPropertyValue(string name, string value) {
    }
    public void BeginElement(string namespaceUri, string localName, string qualifiedName, bool isEmptyElement) {
      try {
        if (pendingException != null) {
          return;
        }
        string name = StripPrefix(qualifiedName);
        elementPath = elementPath + "/" + name;
        string path = elementPath.ToLower();
        if (path.Equals("/service")) {
          if (!StringUtil.IsNullOrWhitespace(xmlParser.GetAttribute("context"))) {
            PropertySet properties = UriFormatter.GetProperties(Context);
            UriFormatter.SetProperty(properties, "@odata.context", xmlParser.GetAttribute("context"));
          }
        }
        else if (path.Equals("/service/workspace/collection") || path.Equals("/service/workspace/singleton") || path.Equals("/service/workspace/function-import")) {
          FeedEntry entry = new FeedEntry();
          for (int i = 0; i < xmlParser.GetAttributeCount(); i++) {
            string attributeName = xmlParser.GetAttributeName(i);
            string attributeValue = xmlParser.GetAttributeValue(i);
            entry.Headers.Set(attributeName, attributeValue);
          }
          string href = xmlParser.GetAttribute("href");
          if (!href.StartsWith("http")) {
            href = ServiceUrl + href;
          }
          entry.Url = href;
          entry.Name = xmlParser.GetAttribute("name");
          if (name.ToLower().Equals("collection")) {
            entry.Kind = "EntitySet";
          }
          else if (name.ToLower().Equals("singleton")) {
            entry.Kind = "Singleton";
          }
          else if (name.ToLower().Equals("function-import")) {
            entry.Kind = "FunctionImport";
          }
          entries.Add(entry);
          // The listed URL is compared with the service URL without its trailing slash. A match
          // means the service document already lists the current entry.
          if (feedMode && currentEntry != null && entry.Url.Equals(ServiceUrl.EndsWith("/") ? StringHelper2.Slice(ServiceUrl, 0, ServiceUrl.Length - 1) : ServiceUrl)) {
            currentEntry = null;
          }
        }
      }
      catch (System.Exception e) {
        pendingException = e;
      }
    }
    /// <summary>
    /// The path is read before the last segment is removed, so it still names the element that is
    /// ending. A title sets the entry's Name only when no name attribute gave one.
    /// </summary>
    public void EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmptyElement) {
      try {
        string path = elementPath.ToLower();
        if (path.Equals("/service/workspace/collection/title") || path.Equals("/service/workspace/singleton/title") || path.Equals("/service/workspace/function-import/title")) {
          FeedEntry entry = entries.GetLast();
          if (StringUtil.IsNullOrWhitespace(entry.Name)) {
            entry.Name = textBuffer;
          }
          entry.Title = textBuffer;
        }
        else if (path.Equals("/feed/title")) {
          currentEntry.Name = textBuffer;
          currentEntry.Title = textBuffer;
        }
        if (pendingException == null) {
          elementPath = StringHelper2.Slice(elementPath, 0, elementPath.LastIndexOf('/'));
        }
      }
      catch (System.Exception exceptionInfo) {
        pendingException = exceptionInfo;
      }
      // The buffer is cleared even after an error, so text from one element never carries into the
      // next.
      textBuffer = "";
    }
    /// <summary>
    /// In feed mode all JSON callbacks are ignored. An unnamed property leaves the path as it is.
    /// Under value or entitysets, each unnamed item starts a new entry, which the following values
    /// then fill.
    /// </summary>
    public void BeginJsonProperty(string name) {
      if (feedMode) {
        return;
      }
      try {
        if (pendingException != null) {
          return;
        }
        if (!name.Equals("")) {
          elementPath = elementPath + "/" + name;
        }
        string path = elementPath.ToLower();
        if ((path.Equals("/json/value") || path.Equals("/json/d/entitysets") || path.Equals("/json/entitysets")) && name.Equals("")) {
          entries.Add(new FeedEntry());
        }
      }
      catch (System.Exception e) {
        pendingException = e;
      }
    }
    /// <summary>
    /// Under "/json/value/", the named fields fill the newest entry. A bare string under entitysets
    /// becomes both the name and the URL suffix. The context is matched in any case under either of
    /// its two property names.
    /// </summary>
    public void EndJsonValue(string name) {
      if (feedMode) {
        return;
      }
      try {
        string path = elementPath.ToLower();
        if (path.StartsWith("/json/value/")) {
          FeedEntry entry = entries.GetLast();
          if (path.Equals("/json/value/name") || path.Equals("/json/value/tablename")) {
            entry.Name = StringUtil.Unquote(textBuffer, true);
          }
          else if (path.Equals("/json/value/title")) {
            entry.Title = StringUtil.Unquote(textBuffer, true);
          }
          else if (path.Equals("/json/value/kind")) {
            entry.Kind = StringUtil.Unquote(textBuffer, true);
          }
          else if (path.Equals("/json/value/url")) {
            string url = StringUtil.Unquote(textBuffer, true);
            if (!url.StartsWith("http")) {
              url = ServiceUrl + url;
            }
            entry.Url = StringUtil.Unquote(url, true);
          }
        }
        else if ((path.Equals("/json/d/entitysets") || path.Equals("/json/entitysets")) && name.Equals("")) {
          FeedEntry entry = entries.GetLast();
          entry.Name = StringUtil.Unquote(textBuffer, true);
          entry.Url = ServiceUrl + entry.Name;
        }
        else if (StringUtil.EqualsIgnoreCase(elementPath, "/json/@odata.context") || StringUtil.EqualsIgnoreCase(elementPath, "/json/odata.metadata")) {
          PropertySet properties = UriFormatter.GetProperties(Context);
          UriFormatter.SetProperty(properties, "@odata.context", StringUtil.Unquote(textBuffer, true));
        }
        // Only named values added a path segment, so only they remove one. This mirrors
        // BeginJsonProperty.
        if (pendingException == null && !name.Equals("")) {
          elementPath = StringHelper2.Slice(elementPath, 0, elementPath.LastIndexOf('/'));
        }
      }
      catch (System.Exception e) {
        pendingException = e;
      }
      textBuffer = "";
    }
    /// <summary>
    /// The value is sanitized and added to the current Context row. A failure is stored rather than
    /// thrown.
    /// </summary>
    private void WriteAttribute(string key, string value) {
      try {
        if (pendingException == null) {
          value = StringUtil.Sanitize(value);
          Context.AddAttribute(key, value);
        }
      }
      catch (System.Exception e) {
        pendingException = e;
      }
    }
    /// <summary>
    /// This is the positioned variant that multi-valued header columns need.
    /// </summary>
    private void WriteAttribute(string key, string value, int multiValuePosition) {
      try {
        if (pendingException == null) {
          value = StringUtil.Sanitize(value);
          Context.AddAttribute(key, value, multiValuePosition);
        }
      }
      catch (System.Exception e) {
        pendingException = e;
      }
    }
    private void EndRow() {
      try {
        if (pendingException == null) {
          Context.CommitRow();
        }
      }
      catch (System.Exception exceptionInfo) {
        pendingException = exceptionInfo;
      }
    }
    /// <summary>
    /// Each entry is inserted before the first sorted entry whose name is strictly greater. Equal
    /// names therefore keep their input order: B, A, B2 (with the same name as B) ends up as A, B,
    /// B2. String.CompareTo uses culture-sensitive ordering.
    /// </summary>
    private EntryList<FeedEntry> SortByName(EntryList<FeedEntry> arrayToSort) {
      EntryList<FeedEntry> sortedResult = new EntryList<FeedEntry>();
      for (int i = 0; i < arrayToSort.Count(); i++) {
        FeedEntry currentEntryToSort = arrayToSort.Get(i);
        string tableName = currentEntryToSort.Name;
        bool added = false;
        for (int x = 0; x < sortedResult.Count(); x++) {
          FeedEntry currentSortedEntry = sortedResult.Get(x);
          if (tableName.CompareTo(currentSortedEntry.Name) < 0) {
            sortedResult.Insert(currentEntryToSort, x);
            added = true;
            break;
          }
        }
        if (!added) {
          sortedResult.Add(currentEntryToSort);
        }
      }
      return sortedResult;
    }
    /// <summary>
    /// Only the text after the first colon is kept, so "app:collection" becomes "collection", and a
    /// name without a colon is returned unchanged.
    /// </summary>
    private string StripPrefix(string elementName) {
      string returnValue = elementName.IndexOf(':') == -1 ? elementName : StringHelper2.SliceFrom(elementName, elementName.IndexOf(':') + 1);
      return returnValue;
    }
    public void OnWarning(string message) {
    }
    public void OnStart() {
    }
    public void OnFinish() {
    }
    public void OnReset() {
    }
    public void SetFeedMode(bool isFeed) {
      feedMode = isFeed;
    }
  }
  /// <summary>
  /// Kind defaults to EntitySet, so JSON items without a kind and the feed-mode entry are both
  /// reported as entity sets.
  /// </summary>
  sealed class FeedEntry {
    public string Url = "";
    public string Kind = "EntitySet";
    public string Name = "";
    public string Title = "";
    public ColumnSchema Headers = new ColumnSchema();
    public FeedEntry() {
    }
  }

}
