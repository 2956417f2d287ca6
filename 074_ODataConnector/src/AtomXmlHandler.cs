/*
 * Reads an OData service document, in Atom XML or JSON as chosen from the content type, and writes
 * one output row with href, name and kind for each collection, singleton or function import it
 * lists. WriteServiceDocument passes the document to JsonReader or AtomReader along with this
 * object. The IXmlHandler and IJsonHandler callbacks then track the open element or property names
 * in currentPath, create ServiceEntry objects in entries, and fill them from the text gathered by
 * AppendChunk. Exceptions in callbacks and output helpers are stored in error instead of being
 * thrown, and WriteServiceDocument rethrows them after parsing and again after output. Entries are
 * ordered by title before any row is written.
 */
using System;

namespace ODataConnector
{
    /// <summary>
    /// Holder of title, summary, category and alias strings and two EntryEnumerable&lt;string&gt;
    /// collections; every field starts non-null.
    /// </summary>
    sealed class RequestSettings
    {
        public string Title = "";
        public EntryEnumerable<string> Items = new EntryEnumerable<string>();
        public string Summary = "";
        public EntryEnumerable<string> Groups = new EntryEnumerable<string>();
        public string Category = "";
        public string Alias = "";
    }

    sealed class ServiceEntry
    {
        /// <summary>
        /// Atom entries always get Kind set from their element name, while JSON entries keep
        /// EntitySet unless a kind property is read.
        /// </summary>
        public string Kind = "EntitySet", Url = "", Title = "";
    }

    class ServiceDocumentReader : ODataService, IXmlHandler, IJsonHandler
    {
        internal ActionContext Output;

        /// <summary>
        /// Despite the names, JsonReader is the XmlParser used for Atom documents and AtomReader is
        /// the JsonTokenizer used for JSON ones.
        /// </summary>
        internal XmlParser JsonReader = new XmlParser();
        internal JsonTokenizer AtomReader = new JsonTokenizer();

        /// <summary>
        /// Slash-joined names of the open elements or named JSON properties, such as
        /// /service/workspace/collection; a start callback appends a segment and the matching end
        /// callback removes it.
        /// </summary>
        string currentPath = "";
        /// <summary>
        /// Character data gathered since the last end callback; each element or object end clears
        /// it, so it holds only the current leaf value.
        /// </summary>
        internal string text = "";
        /// <summary>
        /// Exception caught by a callback or output helper; while it is set, most handlers skip
        /// their work so parsing runs out without side effects.
        /// </summary>
        Exception error = null;

        /// <summary>
        /// ServiceEntry objects in document order; new entries are added as their start element or
        /// object appears, and later callbacks fill in the entry that entries.G() returns.
        /// </summary>
        internal ObjectList entries = new ObjectList();

        public ServiceDocumentReader(ActionContext output) 
        {
            Output = output;
        }

        /// <summary>
        /// A content type containing json in any letter case, such as application/json, selects
        /// JSON; any other value, and any for which IB returns true, selects ATOM.
        /// </summary>
        public void WriteServiceDocument(string document, string contentType) 
        {
            int index;
            if (PayloadUtil.IB(contentType) || !contentType.ToLower().Contains("json")) 
            {
                Format = "ATOM";
            }
            else 
            {
                Format = "JSON";
            }
            if (Format.Equals("ATOM")) 
            {
                // The cast to IXmlHandler picks which of this object's two handler roles is handed
                // to the XML parser; two boolean options are set false before the whole document
                // goes to hf.
                JsonReader.m((IXmlHandler)this);
                JsonReader.Y(false);
                JsonReader.N(false);
                JsonReader.hf(document);
            }
            else 
            {
                AtomReader.a(this);
                AtomReader.V(false);
                AtomReader.w(document);
            }
            // This check comes before output so that a parse failure writes no rows; a
            // ScriptException is rethrown as is, and any other exception is wrapped with code xml.
            if (error != null) 
            {
                if (error is ScriptException) 
                {
                    throw (ScriptException)error;
                }
                throw new ScriptException("xml", PayloadUtil.Vk(error));
            }
            // Sorting first makes rows come out in title order; each entry yields href, name and
            // kind values, and then returnColumn ends that row.
            entries = SortByTitle(entries);
            for (index = 0; index < entries.m(); index++) 
            {
                stringProperty("href", ((ServiceEntry)entries.o(index)).Url);
                stringProperty("name", ((ServiceEntry)entries.o(index)).Title);
                stringProperty("kind", ((ServiceEntry)entries.o(index)).Kind);

                returnColumn();
            }
            // stringProperty and returnColumn store their failures in error instead of throwing,
            // so this second check reports problems from the output stage.
            if (error != null) 
            {
                if (error is ScriptException) 
                {
                    throw (ScriptException)error;
                }
                throw new ScriptException("xml", PayloadUtil.Vk(error));
            }
        }

        /// <summary>
        /// A name with a colon goes to StringUtil.o with the position just past its first colon; a
        /// name without one is returned unchanged.
        /// </summary>
        string StripNamespacePrefix(string name) 
        {
            string result;

            if (name.IndexOf(':') != -1) 
            {
                result = StringUtil.o(name, name.IndexOf(':') + 1);
            }
            else 
            {
                result = name;
            }
            return result;
        }

        /// <summary>
        /// Builds a new list by placing each source entry in turn: it scans the entries already
        /// placed for the first whose Title is greater and gives E that position, and calls Add if
        /// none is greater. Because the test is strictly less than, an entry is never placed ahead
        /// of an equal title already there. CompareTo uses the current culture.
        /// </summary>
        ObjectList SortByTitle(ObjectList source) 
        {
            ObjectList sorted = new ObjectList();
            int i, j;
            string title;
            ServiceEntry entry, other;
            bool inserted;

            for (i = 0; i < source.m(); i++) 
            {
                inserted = false;

                entry = (ServiceEntry)source.o(i);

                title = entry.Title;

                for (j = 0; j < sorted.m(); j++) 
                {
                    other = (ServiceEntry)sorted.o(j);
                    
                    if (title.CompareTo(other.Title) < 0) 
                    {
                        sorted.E(entry, j);
                        inserted = true;
                        break;
                    }
                }

                if (!inserted) 
                {
                    sorted.Add(entry);
                }
            }

            return sorted;
        }

        /// <summary>
        /// Each chunk is converted with Charset through PayloadUtil.Xy and appended to text. After
        /// a failure, text is cleared, the exception is kept, and later chunks are ignored.
        /// </summary>
        public void AppendChunk(byte[] data) 
        {
            try 
            {
                if (error == null) 
                {
                    text += PayloadUtil.Xy(data, Charset);
                }
            }
            catch (Exception ex) 
            {
                text = "";
                error = ex;
            }
        }

        /// <summary>
        /// This and the other empty callbacks take no action; entries are built only by the element
        /// start and end callbacks and the object begin and end callbacks.
        /// </summary>
        public void OnBeginDocument(string name) 
        {
        }

        public void OnEndDocument(string name) 
        {
        }

        public void OnIntegerValue(int value, string name) 
        {
        }

        public void OnStringArray(string name, string[] values) 
        {
        }

        public void OnNullValue(string name) 
        {
        }

        public void OnBeginArray(string name) 
        {
        }

        public void OnEndArray(string name) 
        {
        }

        public void OnStringValue(string name, string value) 
        {
        }

        public void OnNamedString(string name, string value) 
        {
        }

        public void OnStartElement(string uri, string qualifiedName, string localName, bool isEmpty) 
        {
            string path, href;
            ServiceEntry entry;

            try 
            {
                if (error == null) 
                {
                    localName = StripNamespacePrefix(localName);

                    currentPath = currentPath + "/" + localName;

                    path = currentPath.ToLower();
                    // The path is matched in lower case, so Collection and collection are treated
                    // alike, and only elements exactly three levels under service count.
                    if (path.Equals("/service/workspace/collection") || path.Equals("/service/workspace/singleton") || path.Equals("/service/workspace/function-import")) 
                    {
                        href = JsonReader.hp("href");

                        // An href that does not start with http, such as People, becomes BaseUrl
                        // followed directly by People, with no separator inserted.
                        if (!href.StartsWith("http")) 
                        {
                            href = BaseUrl + href;
                        }

                        entry = new ServiceEntry();
                        entry.Url = href;

                        // The path test already guarantees one of these three names, so every
                        // entry created here gets its Kind set.
                        if (localName.ToLower().Equals("collection")) 
                        {
                            entry.Kind = "EntitySet";
                        }
                        else if (localName.ToLower().Equals("singleton")) 
                        {
                            entry.Kind = "Singleton";
                        }
                        else if (localName.ToLower().Equals("function-import")) 
                        {
                            entry.Kind = "FunctionImport";
                        }

                        entries.Add(entry);
                    }
                }
            }
            catch (Exception ex) 
            {
                error = ex;
            }
        }

        public void OnEndElement(string uri, string qualifiedName, string localName, bool isEmpty) 
        {
            try 
            {
                string path = currentPath.ToLower();

                ServiceEntry entry;

                // Title text is assigned before the path is shortened, while currentPath still
                // ends in title, and it goes to the entry that entries.G() returns.
                if (path.Equals("/service/workspace/collection/title") || path.Equals("/service/workspace/singleton/title") || path.Equals("/service/workspace/function-import/title")) 
                {
                    entry = (ServiceEntry)entries.G();
                    entry.Title = text;
                }

                if (error == null) 
                {
                    // currentPath and the index of its last slash go to StringUtil.H, undoing the
                    // segment appended when the element started.
                    currentPath = StringUtil.H(currentPath, 0, currentPath.LastIndexOf('/'));
                }
            }
            catch (Exception ex) 
            {
                error = ex; 
            }

            // Clearing text at every end stops character data from one element from carrying into
            // the next.
            text = "";
        }

        public void OnBeginObject(string name) 
        {
            try 
            {
                ServiceEntry entry;
                if (error == null) 
                {
                    // Named properties extend the path, but unnamed objects, such as items inside
                    // an array, do not.
                    if (!name.Equals("")) 
                    {
                        currentPath = currentPath + "/" + name;
                    }

                    // Two JSON layouts create entries: each unnamed object under /json/value, and
                    // each unnamed item under /json/d/entitysets.
                    if ((currentPath.ToLower().Equals("/json/value") || currentPath.ToLower().Equals("/json/d/entitysets")) && name.Equals("")) 
                    {
                        entry = new ServiceEntry();
                        entries.Add(entry);
                    }
                }
            }
            catch (Exception ex) 
            {
                error = ex;
            }
        }

        public void OnEndObject(string name) 
        {
            try 
            {
                ServiceEntry entry;
                // In the value layout, an entry's fields arrive as named properties; name, kind
                // and url fill Title, Kind and Url after quote trimming, and a url not starting
                // with http gets BaseUrl in front.
                if (currentPath.ToLower().StartsWith("/json/value/")) 
                {
                    entry = (ServiceEntry)entries.G();

                    if (currentPath.ToLower().Equals("/json/value/name")) 
                    {
                        entry.Title = TrimQuotes(PayloadUtil.IZ(text));
                    }
                    else if (currentPath.ToLower().Equals("/json/value/kind")) 
                    {
                        entry.Kind = TrimQuotes(PayloadUtil.IZ(text));
                    }
                    else if (currentPath.ToLower().Equals("/json/value/url")) 
                    {
                        string value = TrimQuotes(PayloadUtil.IZ(text));
                        if (!value.StartsWith("http")) 
                        {
                            value = BaseUrl + value;
                        }
                        entry.Url = TrimQuotes(PayloadUtil.IZ(value));
                    }
                }
                else if (currentPath.ToLower().Equals("/json/d/entitysets") && name.Equals("")) 
                {
                    entry = (ServiceEntry)entries.G();
                    entry.Title = TrimQuotes(PayloadUtil.IZ(text));
                    entry.Url = BaseUrl + entry.Title;
                }

                // Only named objects added a segment in OnBeginObject, so only they remove one;
                // removing a segment for an unnamed item would drop the array's own segment.
                if (error == null && !name.Equals("")) 
                {
                    currentPath = StringUtil.H(currentPath, 0, currentPath.LastIndexOf('/'));
                }
            }
            catch (Exception ex) 
            { 
                error = ex; 
            }

            text = "";
        }
        public void OnIntegerElement(int value, string name) 
        {
        }

        public void OnIntegerAttribute(string name, int value, string text) 
        {
        }

        public void OnIntegerText(int value, string name) 
        {
        }

        public void OnAttribute(string name, string value) 
        {
        }

        public void OnBooleanArray(string name, bool[] values) 
        {
        }

        public void OnLink(string rel, string href, string type, string title, string length, bool isEmpty) 
        {
        }

        public void OnNamedInteger(string name, int value, string text) 
        {
        }

        /// <summary>
        /// The value passes through PayloadUtil.Ir before Output.ML stores it under the column
        /// name; nothing is written once error is set.
        /// </summary>
        void stringProperty(string name, string value) 
        {
            try 
            {
                if (error == null) 
                {
                    value = PayloadUtil.Ir(value);
                    Output.ML(name, value);
                }
            }
            catch (Exception ex) 
            {
                error = ex;
            }
        }

        /// <summary>
        /// Called once per entry after its three properties, so each entry maps to one output row.
        /// </summary>
        void returnColumn() 
        {
            try 
            {
                if (error == null) 
                {
                    Output.Tg();
                }
            }
            catch (Exception ex) 
            { 
                error = ex; 
            }
        }
    }
}
