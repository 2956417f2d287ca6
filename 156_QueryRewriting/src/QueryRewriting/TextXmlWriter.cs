/*
 * Turns a sequence of writer calls into XML text, sending it to a file, to a caller-supplied
 * stream, or to an in-memory buffer when neither is set. Every public write method first calls
 * PrepareFor with an action code. PrepareFor opens the destination lazily, closes a pending start
 * tag, handles indentation and depth, and rejects calls made out of order. A stack of element
 * scopes holds the open elements and their namespace mappings, which are written when each start
 * tag is closed. WriteEndDocument or Reset closes the destination and clears the nesting state so
 * that another document can be written.
 */
namespace QueryRewriting
{
    using System;
    using System.IO;

    internal sealed class TextXmlWriter : ClientBase
    {
        /// <summary>
        /// Set only when the owner passed to the constructor implements IStatusWriter; otherwise
        /// ReportError has nowhere to send messages.
        /// </summary>
        private IStatusWriter statusWriter;
        /// <summary>
        /// Never null. A non-empty value wins over outputStream when PrepareFor opens the
        /// destination, and it is kept after CloseOutput, so the next document reopens the same
        /// file.
        /// </summary>
        private string outputFile = "";
        private string indentString = "\t";
        private string newLine = "\r\n";
        /// <summary>
        /// The stream given by SetOutputStream. It is copied into stream on first use and cleared
        /// by CloseOutput, so it must be set again for each document.
        /// </summary>
        private CmsContent outputStream = null;
        /// <summary>
        /// The destination currently written to. While it is null, WriteBytes appends to buffer
        /// instead.
        /// </summary>
        private CmsContent stream = null;
        private bool closeOutputStream = true;
        /// <summary>
        /// Whether CloseOutput closes stream. It is always true for a file this class opened, and
        /// copied from closeOutputStream for a supplied stream.
        /// </summary>
        private bool closeStream = true;
        private ByteBuffer2 buffer = new ByteBuffer2();
        /// <summary>
        /// Stack of XmlElementScope, one per open element. The top is the element whose start tag
        /// or content is being written.
        /// </summary>
        private ObjectStack elements = new ObjectStack();
        /// <summary>
        /// Code of the previous write, used by PrepareFor: 0 none, 1 start element, 2 end element,
        /// 3 attribute, 4 text, 5 comment, 6 CDATA, 7 declaration, 8 raw, 9 processing instruction.
        /// </summary>
        private int lastAction = 0;
        /// <summary>
        /// Indentation level. It is raised after a start tag's indent is written and lowered before
        /// an end tag's indent is written.
        /// </summary>
        private int depth = 0;
        private char quoteChar = '"';
        /// <summary>
        /// True once any bytes have gone out since the destination was opened. It keeps WriteIndent
        /// from putting a newline before the very first markup.
        /// </summary>
        private bool hasOutput = false;
        /// <summary>
        /// When false, namespace mappings are not tracked or emitted, and attributes are written
        /// without ordering checks.
        /// </summary>
        private bool conformanceChecks = true;

        public TextXmlWriter(object owner, object config) : base(config)
        {
            if (owner is IStatusWriter)
            {
                this.statusWriter = (IStatusWriter) owner;
            }
            this.SetCharset("utf-8");
        }

        private bool IsNullOrEmpty(string text)
        {
            return ((text == null) || (text.Length == 0));
        }

        /// <summary>
        /// Escape turns both double and single quotes into entities, so the value cannot end the
        /// attribute early whether the quote character is " or '.
        /// </summary>
        private void WriteQuoted(string text)
        {
            this.WriteText(this.quoteChar + this.Escape(text) + this.quoteChar);
        }

        /// <summary>
        /// Central state machine. It opens the destination if needed, finishes any start tag that
        /// is still open, and checks that the requested action may follow lastAction. It throws
        /// PgpException for illegal orders and records the new action only when the checks pass.
        /// </summary>
        private void PrepareFor(int action)
        {
            // The destination is opened lazily on the first write of a document. If neither a file
            // nor a stream is set, stream stays null and output goes to the buffer.
            if (this.stream == null)
            {
                if (this.outputFile.Length > 0)
                {
                    try
                    {
                        this.stream = (CmsContent) (Stream) new WriteStreamWrapper(new CertificateFileWriter(this.outputFile));
                        this.closeStream = true;
                        this.hasOutput = false;
                    }
                    catch (IOException)
                    {
                        string message = "Cannot open file \"" + this.outputFile + "\".";
                        throw new PgpException(0x132, message);
                    }
                }
                else if (this.outputStream != null)
                {
                    this.stream = this.outputStream;
                    this.closeStream = this.closeOutputStream;
                    this.hasOutput = false;
                }
            }
            // current is null at top level. The cases that need an open element either check the
            // stack first or rely on the caller having one open.
            XmlElementScope current = this.elements.IsEmpty() ? null : ((XmlElementScope) this.elements.Peek());
            switch (action)
            {
                case 1:
                    // A start tag is left open after "<name" and its attributes. Any new markup
                    // must first write its ">".
                    if ((this.lastAction == 1) || (this.lastAction == 3))
                    {
                        this.CloseStartTag(false);
                    }
                    this.WriteIndent();
                    this.depth++;
                    break;

                // Closing an element right after its start tag or attributes produces a
                // self-closing tag, e.g. <a /> rather than <a></a>. Otherwise a separate end tag
                // is written on its own indented line.
                case 2:
                    if (!this.elements.IsEmpty())
                    {
                        if ((this.lastAction == 1) || (this.lastAction == 3))
                        {
                            this.CloseStartTag(true);
                            this.depth--;
                        }
                        else
                        {
                            this.depth--;
                            this.WriteIndent();
                            this.WriteText("</" + current.GetName() + ">");
                        }
                        break;
                    }
                    throw new PgpException(0x191, "No elements are currently open.");

                // Attributes are only accepted while the start tag is still open, that is,
                // directly after a start element or another attribute.
                case 3:
                    if ((this.lastAction != 1) && (this.lastAction != 3))
                    {
                        throw new PgpException(0x191, "Attributes cannot be written at this time.");
                    }
                    break;

                case 4:
                    if (this.elements.IsEmpty())
                    {
                        throw new PgpException(0x191, "Can't write content text here.");
                    }
                    // Text marks the element as having content, which turns off WriteIndent inside
                    // it so that no whitespace is added to mixed content.
                    if ((this.lastAction == 1) || (this.lastAction == 3))
                    {
                        this.CloseStartTag(false);
                    }
                    current.HasContent = true;
                    break;

                case 5:
                case 9:
                    if ((this.lastAction == 1) || (this.lastAction == 3))
                    {
                        this.CloseStartTag(false);
                    }
                    this.WriteIndent();
                    break;

                case 6:
                    if ((this.lastAction == 1) || (this.lastAction == 3))
                    {
                        this.CloseStartTag(false);
                    }
                    current.HasContent = true;
                    break;

                // An XML declaration is only allowed before anything else is written or right
                // after an end element.
                case 7:
                    if ((this.lastAction != 0) && (this.lastAction != 2))
                    {
                        throw new PgpException(0x191, "Cannot write an XML declaration at this time.");
                    }
                    break;

                // Raw text may also appear at top level. In that case no element is marked as
                // having content.
                case 8:
                    if ((this.lastAction == 1) || (this.lastAction == 3))
                    {
                        this.CloseStartTag(false);
                    }
                    if (current != null)
                    {
                        current.HasContent = true;
                    }
                    break;
            }
            this.lastAction = action;
        }

        /// <summary>
        /// Checks the name with DavXmlReader's name-start rule for the first character and its
        /// name-character rule for the rest. An empty name is invalid.
        /// </summary>
        private bool IsValidName(string name)
        {
            if (name.Length == 0)
            {
                return false;
            }
            if (!DavXmlReader.IsNameStartChar(name[0]))
            {
                return false;
            }
            for (int i = 1; i < name.Length; i++)
            {
                if (!DavXmlReader.IsNameChar(name[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handles the "CloseStream" and "QuoteChar" settings and passes every other setting to the
        /// base class. A query returns the current value as text; an assignment returns "".
        /// </summary>
        protected internal override string ResolveSetting(ConfigReader setting)
        {
            if (setting.Matches("CloseStream"))
            {
                if (setting.IsQuery())
                {
                    return ("" + this.GetCloseOutputStream());
                }
                this.SetCloseOutputStream(setting.GetBoolValue());
            }
            else
            {
                if (!setting.Matches("QuoteChar"))
                {
                    return base.ResolveSetting(setting);
                }
                if (setting.IsQuery())
                {
                    return ("" + this.GetQuoteChar());
                }
                // Only the first character of the value becomes the quote character. An empty
                // value leaves the current one unchanged.
                string quoteText = setting.GetValue();
                if (quoteText.Length > 0)
                {
                    this.SetQuoteChar(quoteText[0]);
                }
            }
            return "";
        }

        /// <summary>
        /// Finishes the open start tag. With conformance checks on, it first writes each namespace
        /// mapping of the top scope not yet marked declared, then marks it declared so it is
        /// written only once.
        /// </summary>
        private void CloseStartTag(bool selfClosing)
        {
            XmlElementScope scope = (XmlElementScope) this.elements.Peek();
            if (this.conformanceChecks)
            {
                for (int i = 0; i < scope.Namespaces.Count; i++)
                {
                    XmlElementNode declaration = (XmlElementNode) scope.Namespaces[i];
                    if (!declaration.IsDeclared())
                    {
                        declaration.SetDeclared(true);
                        this.WriteText("");
                        if (declaration.GetPrefix().Length > 0)
                        {
                            this.WriteText(":" + declaration.GetPrefix());
                        }
                        this.WriteText("=");
                        this.WriteQuoted(declaration.GetNamespaceUri());
                    }
                }
                this.WriteText(selfClosing ? " />" : ">");
            }
            else
            {
                this.WriteText(selfClosing ? " />" : ">");
            }
        }

        private void WriteText(string text)
        {
            this.WriteEncoded(text, false);
        }

        public void WriteProcessingInstruction(string text)
        {
            if ((text != null) && (text.Length > 0))
            {
                this.PrepareFor(9);
                this.WriteText("<?" + text + "?>");
            }
        }

        private void CloseOutput()
        {
            // The file this class opened is always closed. A supplied stream is closed only if
            // SetCloseOutputStream(true) was in effect when it was taken. IOException from Close
            // is ignored.
            if (this.closeStream && (this.stream != null))
            {
                try
                {
                    this.stream.Close();
                }
                catch (IOException)
                {
                }
            }
            this.outputStream = this.stream = null;
            this.hasOutput = false;
        }

        /// <summary>
        /// "&amp;" must be replaced first. Otherwise the "&amp;" in the "&amp;lt;" produced by a
        /// later step would become "&amp;amp;lt;". For example, "a&lt;b" becomes "a&amp;lt;b".
        /// </summary>
        private string Escape(string text)
        {
            text = text.Replace("&", "&amp;");
            text = text.Replace("<", "&lt;");
            text = text.Replace(">", "&gt;");
            text = text.Replace("\"", "&quot;");
            return text.Replace("'", "&apos;");
        }

        public void WriteComment(string text)
        {
            if ((text != null) && (text.Length > 0))
            {
                // A comment may appear anywhere, including at top level. It is placed on its own
                // indented line, and its text is escaped like content.
                this.PrepareFor(5);
                this.WriteText("<!-- ");
                this.WriteEncoded(text, true);
                this.WriteText(" -->");
            }
        }

        /// <summary>
        /// The version value is escaped and quoted. The encoding value is the name reported by
        /// Ascii, which is the same encoder WriteEncoded uses for the bytes.
        /// </summary>
        public void WriteStartDocument(string version, bool writeEncoding, bool standalone)
        {
            this.PrepareFor(7);
            this.WriteText("<?xml version=");
            this.WriteQuoted(version);
            if (writeEncoding)
            {
                this.WriteText(" encoding=");
                this.WriteQuoted(Ascii.GetEncodingName());
            }
            if (standalone)
            {
                this.WriteText(" standalone=");
                this.WriteQuoted("yes");
            }
            this.WriteText("?>");
        }

        public bool GetCloseOutputStream()
        {
            bool closeOutputStream = this.closeOutputStream;
            return closeOutputStream;
        }

        /// <summary>
        /// Null or empty text writes nothing. Otherwise the text, escaped if requested, is
        /// converted by Ascii and passed to WriteBytes.
        /// </summary>
        private void WriteEncoded(string text, bool escape)
        {
            if ((text != null) && (text.Length > 0))
            {
                string encoded;
                if (escape)
                {
                    encoded = this.Escape(text);
                }
                else
                {
                    encoded = text;
                }
                this.WriteBytes(Ascii.GetBytes(encoded));
            }
        }

        public void SetCloseOutputStream(bool close)
        {
            this.closeOutputStream = close;
        }

        /// <summary>
        /// Flushes only the stream given by SetOutputStream. An IOException is rethrown wrapped in
        /// PgpException.
        /// </summary>
        public void FlushStream()
        {
            if (this.outputStream != null)
            {
                try
                {
                    this.outputStream.Flush();
                }
                catch (IOException exception)
                {
                    throw new PgpException(exception);
                }
            }
        }

        private void WriteIndent()
        {
            // No newline is written before the first output. None is written inside an element
            // that has text, CDATA or raw content either. For example, at depth 2 with the
            // defaults, "\r\n\t\t" is written.
            if (this.hasOutput)
            {
                bool empty = this.elements.IsEmpty();
                if (empty || !(((XmlElementScope) this.elements.Peek()).HasContent))
                {
                    if (this.newLine.Length > 0)
                    {
                        this.WriteText(this.newLine);
                    }
                    if (this.indentString.Length > 0)
                    {
                        for (int i = 0; i < this.depth; i++)
                        {
                            this.WriteText(this.indentString);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes every open element, then always closes the destination and resets the nesting
        /// state, even if an end element failed. The first error is rethrown only after that
        /// cleanup.
        /// </summary>
        public void WriteEndDocument()
        {
            PgpException error = null;
            try
            {
                while (this.elements.GetCount() > 0)
                {
                    this.WriteEndElement();
                }
            }
            catch (PgpException exception)
            {
                error = exception;
            }
            this.CloseOutput();
            this.elements.Clear();
            this.lastAction = 0;
            this.depth = 0;
            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Holds output only for writes made while no destination stream was open. Reset clears it;
        /// WriteEndDocument does not.
        /// </summary>
        public byte[] GetBuffer()
        {
            return this.buffer.ToArray();
        }

        /// <summary>
        /// Setting a non-empty file name drops any supplied stream. Null or empty clears the file
        /// name but leaves the stream.
        /// </summary>
        public void SetOutputFile(string fileName)
        {
            this.outputFile = (fileName != null) ? fileName : "";
            if (this.outputFile.Length > 0)
            {
                this.outputStream = null;
            }
        }

        public void WriteStartElement(string name, string namespaceUri)
        {
            // Single-element arrays act as out parameters for SplitName. The name is validated
            // before PrepareFor, so an invalid name throws without changing any writer state.
            string[] localName = new string[1];
            string[] prefix = new string[1];
            this.SplitName(name, prefix, localName);
            this.PrepareFor(1);
            XmlElementScope scope = new XmlElementScope(prefix[0], localName[0], namespaceUri);
            // The root scope gets an empty-prefix, empty-URI mapping already marked declared. An
            // unprefixed element with no namespace therefore never writes a declaration.
            if (this.elements.IsEmpty())
            {
                scope.AddNamespace("", "").SetDeclared(true);
            }
            this.elements.Push(scope);
            // The scope is pushed before the lookup, so FindNamespace also sees the new element. A
            // mapping is added only if none in effect already binds this prefix to this URI, and
            // it is written when the start tag closes.
            if (this.conformanceChecks && (this.FindNamespace(prefix[0], namespaceUri, true) == null))
            {
                scope.AddNamespace(prefix[0], namespaceUri);
            }
            this.WriteText("<" + name);
        }

        public string GetIndentString()
        {
            return this.indentString;
        }

        public void SetConformanceChecks(bool enabled)
        {
            this.conformanceChecks = enabled;
        }

        public void SetIndentString(string indent)
        {
            this.indentString = (indent != null) ? indent : "";
        }

        public string GetNewLine()
        {
            return this.newLine;
        }

        public void SetNewLine(string text)
        {
            this.newLine = (text != null) ? text : "";
        }

        public void WriteAttributeString(string name, string namespaceUri, string value)
        {
            if (!this.conformanceChecks)
            {
                this.WriteText(" " + name + "=");
                this.WriteQuoted(value);
            }
            else
            {
                string[] localName = new string[1];
                string[] prefix = new string[1];
                this.SplitName(name, prefix, localName);
                this.PrepareFor(3);
                // Attributes with the "xml" prefix are written as given and take no part in
                // namespace tracking.
                if (this.IsReservedPrefix(prefix[0], localName[0]))
                {
                    this.WriteText(" " + name + "=");
                    this.WriteQuoted(value);
                }
                else if (this.IsNamespaceDeclaration(prefix, localName))
                {
                    if (this.FindNamespace(localName[0], value, true) == null)
                    {
                        ((XmlElementScope) this.elements.Peek()).AddNamespace(localName[0], value);
                    }
                }
                else
                {
                    this.WriteText(" " + name + "=");
                    this.WriteQuoted(value);
                    // For a prefixed or namespaced attribute, an unprefixed name borrows the
                    // element's prefix. A conflicting mapping of that prefix in the scope at index
                    // 0 throws, because redefinition is not allowed here.
                    if (!this.IsNullOrEmpty(prefix[0]) || !this.IsNullOrEmpty(namespaceUri))
                    {
                        if (this.IsNullOrEmpty(prefix[0]))
                        {
                            prefix[0] = ((XmlElementScope) this.elements.Peek()).Prefix;
                        }
                        if (this.FindNamespace(prefix[0], namespaceUri, false) == null)
                        {
                            ((XmlElementScope) this.elements.Peek()).AddNamespace(prefix[0], namespaceUri);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The text is written without escaping, so the caller must supply well-formed markup.
        /// </summary>
        public void WriteRaw(string text)
        {
            if ((text != null) && (text.Length > 0))
            {
                this.PrepareFor(8);
                this.WriteEncoded(text, false);
            }
        }

        /// <summary>
        /// The text is not escaped, since CDATA content is taken literally.
        /// </summary>
        public void WriteCDataSection(string text)
        {
            if ((text != null) && (text.Length > 0))
            {
                this.PrepareFor(6);
                this.WriteEncoded("<![CDATA[" + text + "]]>", false);
            }
        }

        /// <summary>
        /// A non-null stream drops any file name. Null leaves the file name unchanged.
        /// </summary>
        public void SetOutputStream(CmsContent output)
        {
            this.outputStream = output;
            if (this.outputStream != null)
            {
                this.outputFile = "";
            }
        }

        public char GetQuoteChar()
        {
            return this.quoteChar;
        }

        public void SetQuoteChar(char quote)
        {
            this.quoteChar = quote;
        }

        /// <summary>
        /// Null or empty text is ignored without checking state. Otherwise an element must be open,
        /// and the text is escaped.
        /// </summary>
        public void WriteString(string text)
        {
            if ((text != null) && (text.Length > 0))
            {
                this.PrepareFor(4);
                this.WriteEncoded(text, true);
            }
        }

        /// <summary>
        /// Discards everything: the destination is closed, the buffer and element stack are
        /// cleared, and errors from closing are ignored. The file name and other settings stay as
        /// they were.
        /// </summary>
        public void Reset()
        {
            try
            {
                this.CloseOutput();
            }
            catch (PgpException)
            {
            }
            this.buffer.Clear();
            this.elements.Clear();
            this.lastAction = 0;
            this.depth = 0;
            this.hasOutput = false;
        }

        /// <summary>
        /// May change localName[0]. For a bare "xmlns" it is set to "", so the caller treats the
        /// attribute as declaring the default namespace. For "xmlns:p" the local name "p" is the
        /// prefix being declared.
        /// </summary>
        private bool IsNamespaceDeclaration(string[] prefix, string[] localName)
        {
            if (prefix[0].Equals("xmlns"))
            {
                return true;
            }
            if ((prefix[0].Length == 0) && localName[0].Equals("xmlns"))
            {
                localName[0] = "";
                return true;
            }
            return false;
        }

        /// <summary>
        /// PrepareFor writes the end tag using the top scope before it is popped, and throws if no
        /// element is open.
        /// </summary>
        public void WriteEndElement()
        {
            this.PrepareFor(2);
            this.elements.Pop();
        }

        /// <summary>
        /// With empty or null text the element is closed right away, so it comes out self-closing.
        /// </summary>
        public void WriteElementString(string name, string namespaceUri, string text)
        {
            this.WriteStartElement(name, namespaceUri);
            this.WriteString(text);
            this.WriteEndElement();
        }

        /// <summary>
        /// The first scope that has the prefix decides the result. It returns that mapping if it
        /// has the same URI. If the URI differs, it throws only when that scope is at index 0 and
        /// redefinition is not allowed; otherwise it returns null.
        /// </summary>
        private XmlElementNode FindNamespace(string prefix, string namespaceUri, bool allowRedefine)
        {
            for (int i = 0; i < this.elements.GetCount(); i++)
            {
                XmlElementScope scope = (XmlElementScope) this.elements.PeekAt(i);
                XmlElementNode declaration = scope.FindPrefix(prefix);
                if (declaration != null)
                {
                    if (declaration.IsNamespace(namespaceUri))
                    {
                        return declaration;
                    }
                    if ((i == 0) && !allowRedefine)
                    {
                        string[] parts = new string[] { 
                            "The prefix \"", prefix, "\" cannot be mapped to namespace \"", namespaceUri, "\" because it has already been mapped to \"", declaration.GetNamespaceUri(), "\"."
                         };
                        string message = string.Concat(parts);
                        throw new PgpException(0x191, message);
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// A colon at position 0 leaves valid false, so the name is rejected. For example, "a:b"
        /// gives prefix "a" and local name "b", ":b" throws, and "b" gives prefix "".
        /// </summary>
        private void SplitName(string name, string[] prefix, string[] localName)
        {
            prefix[0] = "";
            localName[0] = name;
            bool valid = false;
            int index = name.IndexOf(':');
            if (index > 0)
            {
                prefix[0] = name.Substring(0, index);
                localName[0] = name.Substring(index + 1);
                valid = this.IsValidName(prefix[0]);
                valid = valid && this.IsValidName(localName[0]);
            }
            else if (index < 0)
            {
                valid = this.IsValidName(localName[0]);
            }
            if (!valid)
            {
                throw new PgpException(0x192, "Invalid XML name: \"" + name + "\".");
            }
        }

        public string GetOutputFile()
        {
            string outputFile = this.outputFile;
            return outputFile;
        }

        private bool IsReservedPrefix(string prefix, string localName)
        {
            return prefix.Equals("xml");
        }

        /// <summary>
        /// Errors are dropped when the owner did not implement IStatusWriter.
        /// </summary>
        public override void ReportError(int code, string message)
        {
            if (this.statusWriter != null)
            {
                this.statusWriter.WriteStatus(code, message);
            }
        }

        /// <summary>
        /// hasOutput is set even when the bytes go to the buffer. The destination stream's
        /// IOException is rethrown wrapped in PgpException.
        /// </summary>
        private void WriteBytes(byte[] data)
        {
            this.hasOutput = true;
            if (this.stream != null)
            {
                try
                {
                    this.stream.Write(data, 0, data.Length);
                }
                catch (IOException exception)
                {
                    throw new PgpException(exception);
                }
            }
            else
            {
                this.buffer.Append(data);
            }
        }
    }
}
