/*
 * Parses a WebDAV multistatus response from the base markup parser's callbacks. A small state
 * machine tracks the multistatus, response, propstat and prop nesting, and a depth counter skips
 * unrecognized subtrees. Results go to the session handler in one of two modes, chosen by its
 * isActive flag. When the flag is set, each propstat yields a resource built from href, display
 * name, content, last-modified and collection fields, and queried properties are appended to the
 * handler's property list. Otherwise each prop child is rebuilt as XML into a property, and each
 * response is reported with its href and collected XML. Namespace callbacks keep a handler-wide
 * binding list and a local scope list, which is echoed into rebuilt start tags.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// States run 0 (outside multistatus), 1 (in multistatus), 2 (in response), 3 (in propstat) and
    /// 4 (in prop). Start and end callbacks must arrive balanced, since each end tag undoes exactly
    /// one state step or one depth step.
    /// </summary>
    internal sealed class MultiStatusParser : MarkupParser
    {
        private DavSessionHandler sessionHandler;
        /// <summary>
        /// Outside state 4 this counts open elements being skipped, and callbacks only change it
        /// while it is above zero. In state 4 it counts nesting below DAV:prop, so 0 means directly
        /// inside prop and 1 means inside one property element.
        /// </summary>
        private int depth;

        /// <summary>
        /// Receives text nodes and accepted processing-instruction data; null discards them, and
        /// every start tag resets it to null.
        /// </summary>
        private TextBuilder2 currentText = null;
        /// <summary>
        /// Rebuilt XML of the current prop child when isActive is off; it is non-null only between
        /// that child's start and end tags.
        /// </summary>
        private TextBuilder2 elementText = null;
        /// <summary>
        /// Text of the current response's DAV:href; it is replaced at each response start and
        /// nulled at that response's end.
        /// </summary>
        private TextBuilder2 href = new TextBuilder2();
        private TextBuilder2 status = new TextBuilder2();
        private TextBuilder2 responseDescription = new TextBuilder2();
        /// <summary>
        /// Builders for the standard DAV properties. Each is swapped for the builder that collected
        /// its text when its element closes, and all are renewed after every propstat.
        /// </summary>
        private TextBuilder2 displayName = new TextBuilder2();
        private TextBuilder2 contentLanguage = new TextBuilder2();
        private TextBuilder2 contentLength = new TextBuilder2();
        private TextBuilder2 contentType = new TextBuilder2();
        private TextBuilder2 lastModified = new TextBuilder2();
        /// <summary>
        /// Set by a DAV:collection element two levels below prop, such as one inside resourcetype;
        /// it is reset after every propstat.
        /// </summary>
        private bool isCollection = false;
        /// <summary>
        /// Copy of the current response's markup, begun with its rebuilt start tag. It is null
        /// outside a response, which stops AppendText from copying into it.
        /// </summary>
        private ByteBuffer responseXml = null;
        private int state = 0;
        /// <summary>
        /// Handler property count at the current propstat's start, so that propstat's status is
        /// applied only to properties added within it; -1 outside a propstat.
        /// </summary>
        private int propStatStart = -1;
        /// <summary>
        /// Parallel lists in which an in-scope prefix and its URI share an index; OnNamespace adds
        /// or updates an entry, and OnNodeEnd removes it.
        /// </summary>
        private ItemList namespacePrefixes = new ItemList();
        private ItemList namespaceUris = new ItemList();
        /// <summary>
        /// Clone of the attributes of the last start tag rebuilt by BuildNamespaceAttributes; it is
        /// read and then cleared when a prop child ends in non-active mode.
        /// </summary>
        private ItemList savedAttributes = new ItemList();

        internal MultiStatusParser(DavSessionHandler handler, object context)
                : base(null, context)
        {
            // The handler is the sink for all results, and its isActive flag, checked at each
            // callback, picks the mode.
            sessionHandler = handler;
            SetBuildDom(false);
            SetTrackElements(true);
        }

        public override void AppendText(string text)
        {

            // Null or empty text is ignored. Each character is copied into the rebuilt property
            // XML and into the response XML when those buffers exist, and is also passed on to the
            // base class.
            if ((text != null) && (text.Length > 0))
            {
                for (int i = 0; i < text.Length; i++)
                {
                    char ch = text[i];
                    if (this.elementText != null)
                    {
                        this.elementText.Append(ch);
                    }
                    if (this.responseXml != null)
                    {
                        this.responseXml.AppendInt(ch);
                    }
                    base.AppendText(StringHelper.Substring(text, i, i + 1));
                }
            }
        }

        public override void ResetState()
        {
            // Returns the state machine to its outside-multistatus start after the base reset.
            base.ResetState();
            this.state = 0;
        }

        /// <summary>
        /// Returns the in-scope namespace declarations followed by the current element's
        /// attributes, each written as name="value", for echoing into rebuilt start tags. A failing
        /// declaration entry is skipped silently; an attribute that throws ArchiveException is
        /// reported through ReportError and skipped. It also snapshots the attributes into
        /// savedAttributes, so it must run at a property's start tag for the end tag to find them.
        /// </summary>
        private string BuildNamespaceAttributes()
        {
            TextBuilder2 builder = new TextBuilder2();
            for (int i = 0; i < this.namespacePrefixes.Count; i++)
            {
                try
                {
                    builder.Append("").Append((string)this.namespacePrefixes[i]).Append("=\"").Append((string)this.namespaceUris[i]).Append("\"");
                } catch(Exception) {}
            }
            for (int i = 0; i < attributes.Count; i++)
            {
                XmlAttribute attribute = (XmlAttribute)attributes[i];
                try
                {
                    builder.Append(attribute.GetLocalName()).Append("=\"").Append(attribute.GetValue()).Append("\"");
                }
                catch (ArchiveException e)
                {
                    this.ReportError(e);
                }
            }
            this.savedAttributes = ((ItemList)this.attributes.Clone());
            string s = builder.GetText();
            return s;
        }

        public override void OnStartElement(string namespaceUri, string localName, string qualifiedTag, bool isEmpty)
        {
            // Text goes nowhere until a recognized element below sets a target, so whitespace
            // between elements is not captured.
            this.currentText = null;

            // Inside a skipped subtree only the depth grows. State 4 is excluded because there
            // depth tracks property nesting, and the tag must reach the switch.
            if (this.depth > 0 && this.state != 4)
            {
                this.depth++;
            }
            else
            {

                // Matching joins the namespace URI to the local name, e.g. "DAV:" + "href" gives
                // "DAV:href", so a same-named element in another namespace is skipped.
                string qualifiedName = namespaceUri + localName;
                switch (this.state)
                {
                    case 0:
                        // multistatus
                        if (qualifiedName.Equals("DAV:multistatus"))
                        {
                            this.state = 1;
                        }
                        else
                        {
                            // Any root other than multistatus is skipped together with all its
                            // content.
                            this.depth++;
                        }
                        break;

                    case 1:
                        // response
                        if (qualifiedName.Equals("DAV:response"))
                        {
                            this.state = 2;
                            // Each response starts with an empty handler property list.
                            this.sessionHandler.ClearProperties();

                            this.responseXml = new ByteBuffer();
                            this.href = new TextBuilder2();
                            // The start tag is rebuilt with the current namespace declarations so
                            // the collected response XML carries its own bindings.
                            this.responseXml.AppendText("<").AppendText(qualifiedTag).AppendText(this.BuildNamespaceAttributes()).AppendText(">");
                        }
                        else
                        {
                            this.depth++;
                        }
                        break;

                    case 2:
                        // href, status, or others...
                        if (qualifiedName.Equals("DAV:href"))
                        {
                            this.currentText = this.href;
                            // Depth is raised so the href's end tag is absorbed by the depth
                            // branch of OnEndElementTag, while its text collects in href.
                            this.depth++;
                        }
                        else if (qualifiedName.Equals("DAV:propstat"))
                        {
                            this.state = 3;
                            // Properties appended after this count belong to this propstat, and
                            // its status message is applied to them when it ends.
                            this.propStatStart = this.sessionHandler.PropertyCount();
                            this.status = new TextBuilder2();
                        }
                        else
                        {
                            this.depth++;
                        }
                        break;

                    case 3:
                        // propstat
                        if (qualifiedName.Equals("DAV:status"))
                        {
                            this.currentText = this.status;
                            this.depth++;
                        }
                        else if (qualifiedName.Equals("DAV:prop"))
                        {
                            // Prop children are handled by state 4, with depth starting at 0.
                            this.state = 4;
                        }
                        else if (qualifiedName.Equals("DAV:responsedescription"))
                        {
                            // Only added to the status message when the status code is not 200.
                            this.currentText = this.responseDescription;
                            this.depth++;
                        }
                        else
                        {
                            this.depth++;
                        }
                        break;

                    case 4:
                        // in prop tag
                        if (this.depth == 0)
                        {
                            if (this.sessionHandler.isActive)
                            {
                                // Known DAV properties and names in the handler's queried list get
                                // a fresh builder. Other properties keep the null target, so their
                                // text is dropped. The queried lookup matches the local name only.
                                if (qualifiedName.Equals("DAV:displayname"))
                                {
                                    this.currentText = new TextBuilder2();
                                }
                                else if (qualifiedName.Equals("DAV:getcontentlanguage"))
                                {
                                    this.currentText = new TextBuilder2();
                                }
                                else if (qualifiedName.Equals("DAV:getcontentlength"))
                                {
                                    this.currentText = new TextBuilder2();
                                }
                                else if (qualifiedName.Equals("DAV:getcontenttype"))
                                {
                                    this.currentText = new TextBuilder2();
                                }
                                else if (qualifiedName.Equals("DAV:getlastmodified"))
                                {
                                    this.currentText = new TextBuilder2();
                                }
                                else if (this.sessionHandler.queryProperties.FindIndex(localName) >= 0)
                                {
                                    this.currentText = new TextBuilder2();
                                }
                            }
                            else
                            {
                                // The property's start tag is rebuilt, closed with "/>" for an
                                // empty element, and AppendText adds its characters until the end
                                // tag.
                                this.elementText = new TextBuilder2();
                                this.elementText.Append("<").Append(qualifiedTag).Append(this.BuildNamespaceAttributes()).Append(isEmpty ? "/>" : ">");
                            }
                        }
                        // Raised for every element inside prop, so depth 0 in the end handler
                        // means prop itself is closing.
                        this.depth++;
                        break;
                } // switch
            }
        }

        public override void OnEndElementTag(string namespaceUri, string localName, string qualifiedTag, bool isEmpty)
        {
            // Mirrors the start handler: an end tag inside a skipped subtree only lowers depth.
            if (this.depth > 0 && this.state != 4)
            {
                this.depth--;
            }
            else
            {

                switch (this.state)
                {

                    case 1:
                        // Closing multistatus returns to the start state, so a following
                        // multistatus element would be parsed again.
                        this.state = 0;
                        break;


                    case 2:
                        this.state = 1;
                        // In non-active mode the response is reported whole, with its href text
                        // and collected XML.
                        if (!this.sessionHandler.isActive)
                        {
                            this.sessionHandler.OnPropertyNotify(this.href.GetText(), this.responseXml.GetString());
                        }
                        // Nulling the buffer stops AppendText from copying once the response has
                        // ended.
                        this.href = null;
                        this.responseXml = null;
                        break;


                    case 3:
                        // At the end of a propstat, active mode adds one resource, and non-active
                        // mode applies a status message to the propstat's properties.
                        this.state = 2;
                        if (this.sessionHandler.isActive)
                        {
                            this.sessionHandler.AddResource(this.href.GetText(), this.displayName.GetText(), this.contentLanguage.GetText(), this.contentLength.GetText(), this.contentType.GetText(), this.lastModified.GetText(), this.isCollection);
                        }
                        else
                        {
                            try
                            {
                                // Example: if the status line "HTTP/1.1 404 Not Found" is split
                                // into space-separated tokens, the code is "404" and the message
                                // is "Not Found". Because the code is not 200, the message is
                                // extended with ": " and the response description when one was
                                // read.
                                String http_response = this.ParseStatusCode(this.status.GetText());
                                String http_status_message = this.ParseStatusReason(this.status.GetText());
                                if (!http_response.Equals("200") && this.responseDescription.GetLength() > 0)
                                {
                                    http_status_message = http_status_message + ": " + this.responseDescription.GetText();
                                }
                                // Runs only when a status was read and the propstat start was
                                // recorded; each property added since that start gets the message
                                // as its source.
                                if (this.propStatStart > -1 && this.status.GetLength() > 0)
                                {
                                    for (int i = this.propStatStart; i < this.sessionHandler.PropertyCount(); i++)
                                    {
                                        this.sessionHandler.GetProperty(i).SetSource(http_status_message);
                                    }
                                }
                            }
                            catch (ArchiveException)
                            {
                            }
                        }
                        // Per-propstat fields are renewed so values from one propstat never carry
                        // into the next resource.
                        this.displayName = new TextBuilder2();
                        this.contentLanguage = new TextBuilder2();
                        this.contentLength = new TextBuilder2();
                        this.contentType = new TextBuilder2();
                        this.lastModified = new TextBuilder2();
                        this.isCollection = false;
                        // In active mode, properties gathered during this propstat are dropped
                        // after the resource is added, so the next propstat starts with an empty
                        // list.
                        if (this.sessionHandler.queryProperties.GetCount() > 0 && this.sessionHandler.isActive)
                        {
                            this.sessionHandler.ClearProperties();
                        }
                        this.propStatStart = -1;
                        this.status = new TextBuilder2();
                        break;


                    case 4:
                        // Depth 0 at an end tag means DAV:prop itself is closing.
                        if (this.depth == 0)
                        {
                            this.state = 3;
                        }
                        else
                        {
                                this.depth--;
                                // Depth back at 0 means a direct child of prop, that is one
                                // property, has just closed.
                                if (this.depth == 0)
                                {
                                    String qualifiedName = namespaceUri + localName;
                                    try
                                    {
                                        // Handle each property...
                                        if (this.sessionHandler.isActive)
                                        {
                                            // Each known DAV property takes over the builder that
                                            // collected its text.
                                            if (qualifiedName.Equals("DAV:displayname"))
                                            {
                                                this.displayName = this.currentText;
                                            }
                                            else if (qualifiedName.Equals("DAV:getcontentlanguage"))
                                            {
                                                this.contentLanguage = this.currentText;
                                            }
                                            else if (qualifiedName.Equals("DAV:getcontentlength"))
                                            {
                                                this.contentLength = this.currentText;
                                            }
                                            else if (qualifiedName.Equals("DAV:getcontenttype"))
                                            {
                                                this.contentType = this.currentText;
                                            }
                                            else if (qualifiedName.Equals("DAV:getlastmodified"))
                                            {
                                                this.lastModified = this.currentText;
                                            }
                                            else if (this.sessionHandler.queryProperties.FindIndex(localName) >= 0)
                                            {
                                                // A queried property is appended at the end of the
                                                // handler list with its local name, its namespace
                                                // URI, and the collected text, or an empty string
                                                // when no text target was set.
                                                int size = this.sessionHandler.PropertyCount();
                                                this.sessionHandler.ResizeProperties(size + 1);
                                                WebDavProperty property = this.sessionHandler.GetProperty(size);

                                                property.SetLocalName(localName);
                                                property.SetNamespaceName(namespaceUri);
                                                property.SetTarget((this.currentText == null ? "" : this.currentText.GetText()));
                                            }
                                        }
                                        else
                                        {
                                            // Non-active mode appends every prop child as a
                                            // property, whatever its name.
                                            int size = this.sessionHandler.PropertyCount();
                                            this.sessionHandler.ResizeProperties(size + 1);
                                            WebDavProperty property = this.sessionHandler.GetProperty(size);

                                            string xml_attrs = "";
                                            // Saved attributes become the value, separated by
                                            // spaces. Each is written as GetIsDirectory, a colon,
                                            // the local name and the quoted value.
                                            for (int i = 0; i < this.savedAttributes.Count; i++)
                                            {
                                                if (i > 0)
                                                {
                                                    xml_attrs += " ";
                                                }
                                                XmlAttribute attribute = (XmlAttribute)this.savedAttributes[i];
                                                xml_attrs = xml_attrs
                                                        + attribute.GetIsDirectory() + ":" + attribute.GetLocalName()
                                                        + "=\"" + attribute.GetValue() + "\"";
                                            }
                                            // Cleared so the next property does not reuse these
                                            // attributes.
                                            this.savedAttributes.Clear();

                                            // The prefix before the tag's first colon, or an empty
                                            // prefix when there is none, is resolved through the
                                            // handler's namespace bindings.
                                            String element_prefix = ((qualifiedTag.IndexOf(":", StringComparison.Ordinal) >= 0) ? qualifiedTag.Substring(0, qualifiedTag.IndexOf(":", StringComparison.Ordinal)) : "");
                                            property.SetValue(xml_attrs);

                                            property.SetLocalName(localName);
                                            property.SetNamespaceName(this.LookupNamespace(element_prefix));

                                            this.elementText.Append("</").Append(qualifiedTag).Append(">");
                                            String xml_element = this.elementText.GetText();

                                            // The target is the text between the end of the start
                                            // tag and the final closing tag. Example:
                                            // "<D:x>abc</D:x>" gives start 5 and end 8, so "abc".
                                            // An empty element yields "<D:x/></D:x>", where end
                                            // equals start, so no target is set.
                                            int encapsulation_start = (xml_element.IndexOf(">", StringComparison.Ordinal) + 1);
                                            int encapsulation_end = xml_element.LastIndexOf("<", StringComparison.Ordinal);

                                            if (encapsulation_start > 0 && encapsulation_end > encapsulation_start)
                                            {
                                                property.SetTarget(StringHelper.Substring(xml_element, encapsulation_start, encapsulation_end));
                                            }
                                            // Nulled so AppendText stops adding characters after
                                            // the property.
                                            this.elementText = null;
                                        }
                                    }
                                    catch (ArchiveException)
                                    {
                                    }
                                }
                                else if (this.depth == 1 && this.sessionHandler.isActive)
                                {
                                    // Depth 1 after the decrement means an element two levels
                                    // below prop has closed, such as a collection element inside
                                    // resourcetype.
                                    String qualifiedName = namespaceUri + localName;
                                    if (qualifiedName.Equals("DAV:collection"))
                                    {
                                        this.isCollection = true;
                                    }
                                }
                            }
                        break;

                } // switch
            }
        }

        public override void OnEntity(string name, TextBuilder2 output)
        {
            // The buffer is cleared first, so an empty result after the checks marks an entity
            // that was not resolved.
            output.SetLength(0);
            if (name.Equals("lt"))
            {
                output.Append("<");
            }
            else if (name.Equals("gt"))
            {
                output.Append(">");
            }
            else if (name.Equals("amp"))
            {
                output.Append("&");
            }
            else if (name.Equals("apos"))
            {
                output.Append("'");
            }
            else if (name.Equals("quot"))
            {
                output.Append("\"");
            }
            else if (name.StartsWith("#", StringComparison.Ordinal))
            {
                // Numeric references are read as decimal, e.g. "#65" gives 'A'. A form that
                // Int32.Parse rejects, such as "#x41", leaves the output empty, and the reference
                // is written back unchanged.
                try
                {
                    char ch = (char)Int32.Parse(StringHelper.SubstringFrom(name, 1));
                    output.Append(ch);
                }
                catch (Exception)
                {
                }
            }

            if (output.GetLength() == 0)
            {
                // unknown entity - just output it as-is...
                output.Append("&" + name + ";");
            }
        }

        private String LookupNamespace(String prefix)
        {
            // Linear search of the handler's bindings; the first binding with an equal prefix
            // wins, and an unknown prefix yields an empty string rather than null.
            for (int i = 0; i < this.sessionHandler.GetNamespaces().Count; i++)
            {
                NameValuePair2 binding = (NameValuePair2)this.sessionHandler.GetNamespaces()[i];
                if (binding.GetPrefix().Equals(prefix))
                {
                    return binding.GetUri();
                }
            }
            return "";
        }

        /// <summary>
        /// Takes the second token of a status line as the code. If tokenizing throws, the code
        /// defaults to "200", which also keeps the response description out of the message.
        /// </summary>
        protected internal string ParseStatusCode(String statusLine)
        {
            PathSegment tokenizer = new PathSegment(statusLine);
            try
            {
                tokenizer.NextToken();
                return tokenizer.NextToken();
            }
            catch (Exception)
            {
                return "200";
            }
        }

        /// <summary>
        /// The reason is everything after the code and one following character. Example, assuming
        /// space-separated tokens: in "HTTP/1.1 404 Not Found" the code is found at 9, so i is 9 +
        /// 3 + 1 = 13 and the result is "Not Found". For "HTTP/1.1 200", i is 13, past the end, so
        /// "OK" is returned, as it is on any exception.
        /// </summary>
        protected internal string ParseStatusReason(String statusLine)
        {
            PathSegment tokenizer = new PathSegment(statusLine);
            try
            {
                tokenizer.NextToken();
                String m = tokenizer.NextToken();
                int i = statusLine.IndexOf(m, StringComparison.Ordinal) + m.Length + 1;
                if (i < statusLine.Length)
                {
                    return StringHelper.SubstringFrom(statusLine, i);
                }
                else
                {
                    return "OK";
                }
            }
            catch (Exception)
            {
                return "OK";
            }
        }

        /// <summary>
        /// Records a declaration in two places. In the handler's list a URI is added only once,
        /// whatever its prefix. In the local scope lists a redeclared prefix just has its URI
        /// replaced.
        /// </summary>
        public override void OnNamespace(string prefix, string uri)
        {
            ItemList xns = this.sessionHandler.GetNamespaces();
            bool alreadyBound = false;
            for (int i = 0; i < xns.Count; i++)
            {
                if (((NameValuePair2)xns[i]).GetUri().Equals(uri))
                {
                    alreadyBound = true;
                }
            }
            if (!alreadyBound)
            {
                this.sessionHandler.GetNamespaces().Add(new NameValuePair2(uri, prefix));
            }

            int pos = this.namespacePrefixes.IndexOf(prefix);
            if (pos < 0)
            {
                this.namespacePrefixes.Add(prefix);
                this.namespaceUris.Add(uri);
            }
            else
            {
                this.namespaceUris.SetAt(uri, pos);
            }
        }

        /// <summary>
        /// Drops the local binding of a prefix whose declaring element ended, so it is no longer
        /// echoed into rebuilt tags.
        /// </summary>
        public override void OnNodeEnd(string prefix)
        {
            int i = this.namespacePrefixes.IndexOf(prefix);
            if (i > -1)
            {
                this.namespacePrefixes.RemoveAt(i);
                this.namespaceUris.RemoveAt(i);
            }
        }

        /// <summary>
        /// Text arriving while no target is set is discarded.
        /// </summary>
        public override void OnTextNode(string text)
        {
            if (this.currentText != null)
            {
                this.currentText.Append(text);
            }
        }

        /// <summary>
        /// Only processing instructions with the target "EVDEFEN" add their data to the current
        /// text; all others are ignored.
        /// </summary>
        public override void OnProcessingInstruction(string target, string data)
        {
            if (this.currentText != null)
            {
                if (target.Equals("EVDEFEN"))
                {
                    this.currentText.Append(data);
                }
            }
        }
    }
}
