/*
 * Joins a MarkupParser for reading and a TextXmlWriter for writing behind one component, passing
 * itself to both so their callbacks reach the Raise methods and an optional listener. ProcessInput
 * feeds the parser from a file, a stream or plain text. Output starts lazily: on the first write
 * call, EnsureOutputStarted checks the output file, configures the writer and writes the
 * declaration once. ResetOpened ends the document so the next write starts output again, and Reset
 * clears per-run input and state; GetOption reads or sets named options, most of which belong to
 * the parser or writer.
 */
using System.IO;
using System.Text;

namespace DataProvider {
    internal sealed class XmlDocumentWriter : ByteConstants, IRssWriter, IWriterCallbacks {
        private MarkupParser parser;

        private TextXmlWriter writer;

        private bool overwrite;

        private XmlDeclaration declaration = new XmlDeclaration();

        private string inputText = "";

        private StringBuilder buffer = new StringBuilder();

        private string inputFile = "";

        private string outputFile = "";

        /// <summary>
        /// True when ProcessInput must close inputStream afterwards: always for a file it opened
        /// itself, otherwise whatever closeInputStream says.
        /// </summary>
        private bool ownsInputStream = false;

        private StreamWrapper inputStream = null;

        private StreamWrapper outputStream = null;

        private bool closeInputStream = true;

        private bool closeOutputStream = true;

        /// <summary>
        /// Set by EnsureOutputStarted and cleared by ResetOpened and Reset. It guards the one-time
        /// writer setup and declaration.
        /// </summary>
        private bool outputStarted = false;

        private bool includeDeclaration = true;

        private XmlEventListener listener = null;

        public XmlDocumentWriter(object owner, object context) : base(context) {
            // An owner that is not an XmlEventListener leaves listener null, and every Raise
            // method then does nothing.
            listener = owner as XmlEventListener;
            this.parser = new MarkupParser(this, context);
            this.writer = new TextXmlWriter(this, context);
            // Reset can throw ArchiveException; here that is ignored, so construction always
            // completes.
            try {
                Reset();
            } catch (ArchiveException) {
            }
        }

        public override void SetFormatting(bool value) {
            this.parser.Reset(value);
            this.writer.cX(value);
            base.SetFormatting(value);
        }

        public void SetRootStarted(bool value) {
            this.parser.SetBuildDom(value);
        }

        public void SetInputText(string text) {
            inputText = text;
        }

        public string GetRawFlagText() {
            return StringHelper.rO(this.writer.GetBytes());
        }

        public void ResetBuffer(string text) {
            buffer = new StringBuilder();
            buffer.Append(text);
        }

        public void SetInputFile(string path) {
            inputFile = path;
        }

        public void SetOutputFile(string path) {
            outputFile = path;
        }

        public void SetOverwrite(bool value) {
            overwrite = value;
        }

        public void SetFlushOnWrite(bool value) {
            this.parser.SetTrackElements(value);
        }

        public int GetDepth() {
            return this.parser.GetNodeDepth();
        }

        public ItemList GetAttributes() {
            return this.parser.GetChildNodes();
        }

        public string GetCurrentName() {
            return this.parser.GetNodeName();
        }

        public void RequireSupportedInput(string value) {
            // Throws code 702 for any value StringHelper.yC rejects; the other Require methods
            // apply the same check.
            if (!StringHelper.yC(value)) {
                throw new ArchiveException(702, "Not yet implemented.");
            }
        }

        public string GetNodeValue() {
            return this.parser.GetParentName();
        }

        public string GetNamespace() {
            return this.parser.GetCurrentXPath();
        }

        public void SetDefaultNamespace(string value) {
            this.parser.ValidateXPath(value);
        }

        public string GetEncodingName() {
            return this.parser.GetNodeValue();
        }

        public string GetBufferedOutput() {
            return this.parser.GetNodeContent();
        }

        public void RequireSupportedOutput(string value) {
            if (!StringHelper.yC(value)) {
                throw new ArchiveException(702, "Not yet implemented.");
            }
        }

        public void RequireSupportedMode(string value) {
            if (!StringHelper.yC(value)) {
                throw new ArchiveException(702, "Not yet implemented.");
            }
        }

        public void RequireSupportedFeature(string value) {
            if (!StringHelper.yC(value)) {
                throw new ArchiveException(702, "Not yet implemented.");
            }
        }

        public ItemList GetElementStack() {
            return this.parser.GetAttributes();
        }

        public void Reset() {
            // Does not touch outputStream, listener or the two close flags, so those carry over to
            // the next run.
            inputText = "";
            buffer = new StringBuilder();
            inputFile = "";
            outputFile = "";
            declaration.IsEnabled();
            overwrite = false;
            ownsInputStream = false;
            outputStarted = false;
            includeDeclaration = true;
            this.parser.CloseDocument();
            this.writer.Reset();
        }

        public void ProcessInput() {
            // Plain text is used only when no input stream is set and m(inputFile) is not
            // positive; the parser then gets inputText in a single call.
            if (inputStream == null && !(this.m(inputFile) > 0)) {
                this.parser.WriteRawText(inputText);
                return;
            }

            try {
                // The parser's current document is closed first, so file or stream content does
                // not mix with earlier input.
                this.parser.CloseDocument();
                if (this.m(inputFile) > 0) {
                    inputStream = new FileReadStream(inputFile);
                    ownsInputStream = true;
                } else {
                    // A stream supplied from outside is closed only if
                    // CloseInputStreamAfterProcess is true.
                    ownsInputStream = closeInputStream;
                }

                TextReader reader = SystemUtils.OpenReader(inputStream, base.J.o());
                // Text is read in chunks of 131072 characters, each passed to the parser as it
                // arrives, so the whole input is never held at once.
                char[] chunk = new char[131072];
                int count;
                while ((count = reader.Read(chunk, 0, chunk.Length)) > 0) {
                    this.parser.WriteRawText(new string(chunk, 0, count));
                }
            } catch (IOException ex) {
                // Read errors become code 305 naming the input file; the finally block still
                // closes an owned stream.
                throw new ArchiveException(305, "Can't read file \"" + inputFile + "\": " + ArchiveException.A(ex));
            } finally {
                if (ownsInputStream && inputStream != null) {
                    try {
                        inputStream.CloseStream();
                    } catch (IOException) {
                    }

                    // Cleared so a closed stream is not reused by the next call.
                    inputStream = null;
                }
            }
        }

        public void ResetOpened() {
            // Ends the writer's document. The next write then repeats EnsureOutputStarted,
            // including the existing-file check and the declaration.
            this.writer.EndDocument();
            outputStarted = false;
        }

        public void WriteAttribute(string name, string value) {
            // Every write method first starts output if needed, then forwards to the writer.
            EnsureOutputStarted();
            this.writer.StartElement(name, value);
        }

        public void FinishDocument() {
            EnsureOutputStarted();
            this.writer.EndElement();
        }

        public void WriteElementStart(string name, string uri, string value) {
            EnsureOutputStarted();
            this.writer.WriteAttribute(name, uri, value);
        }

        public void WriteStartElement(string name, string uri, string value) {
            EnsureOutputStarted();
            this.writer.WriteElementString(name, uri, value);
        }

        public void WriteText(string text) {
            EnsureOutputStarted();
            this.writer.WriteString(text);
        }

        public void SetOutputStream(StreamWrapper stream) {
            outputStream = stream;
        }

        public bool ContainsPrefix(string value) {
            return this.parser.IsNodeAvailable(value);
        }

        public bool IsDefinedNamespace(string value) {
            return this.parser.CanSelect(value);
        }

        public string LookupPrefix(string value) {
            return this.parser.GetAttributeValue(value);
        }

        protected internal override string GetOption(ConfigEntry entry) {
            // These six keys are answered entirely by the parser's GetFeature, for both reading
            // and setting.
            if (entry.KeyIs("HTMLComments") || entry.KeyIs("ErrorOnEmptyAttr") || entry.KeyIs("CheckPendingException") || entry.KeyIs("CurrentElementOffset") || entry.KeyIs("ValidateLessThanSign") || entry.KeyIs("AllowReservedCharacters")) {
                return this.parser.GetFeature(entry);
            }

            if (entry.KeyIs("IgnoreBadAttributePrefixes")) {
                // For each read/write option, a bare key returns the current value as text (for
                // example "True" or "False" for a flag). A key with a value sets the option and
                // returns "".
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetIgnoreBadAttributePrefixes());
                }

                this.parser.SetIgnoreBadAttributePrefixes(entry.GetBoolean());
                return "";
            }

            if (entry.KeyIs("IgnoreBadElementPrefixes")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetIgnoreBadElementPrefixes());
                }

                this.parser.SetIgnoreBadElementPrefixes(entry.GetBoolean());
                return "";
            }

            if (entry.KeyIs("CacheContent")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetCacheContent());
                }

                this.parser.SetCacheContent(entry.GetBoolean());
                return "";
            }

            if (entry.KeyIs("ResolveXPathOnSet")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetResolveXPathOnSet());
                }

                this.parser.SetResolveXPathOnSet(entry.GetBoolean());
                return "";
            }

            if (entry.KeyIs("CustomNamespace")) {
                if (entry.IsBareKey()) {
                    // CustomNamespace can only be set: reading it returns "", and each set hands
                    // one value to AddNamespace.
                    return "";
                }

                this.parser.AddNamespace(entry.GetValue());
                return "";
            }

            if (entry.KeyIs("PreserveWhitespace")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetPreserveWhitespace());
                }

                this.parser.SetPreserveWhitespace(entry.GetBoolean());
                return "";
            }

            // HasXPath takes an expression and returns whether the parser reports it available.
            // The bare form matches no later key and ends up in the base class.
            if (entry.KeyIs("HasXPath") && !entry.IsBareKey()) {
                return string.Concat(this.parser.IsNodeAvailable(entry.GetValue()));
            }

            if (entry.KeyIs("AllowLeadingDigit")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetAllowLeadingDigit());
                }

                this.parser.SetAllowLeadingDigit(entry.GetBoolean());
                return "";
            }

            if (entry.KeyIs("FlushOnEOL")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetTrackLines());
                }

                this.parser.SetTrackLines(entry.GetBoolean());
                return "";
            }

            // XContents and RawText are read-only; a set falls through to the base class.
            if (entry.KeyIs("XContents") && entry.IsBareKey()) {
                return this.parser.GetNodeRawValue();
            }

            if (entry.KeyIs("CloseInputStreamAfterProcess")) {
                if (entry.IsBareKey()) {
                    return string.Concat(closeInputStream);
                }

                closeInputStream = entry.GetBoolean();
                return "";
            }

            // CloseStream is an alias for CloseOutputStreamAfterProcess. The flag reaches the
            // writer only in EnsureOutputStarted, so a change after output has started applies
            // from the next start.
            if (entry.KeyIs("CloseStream") || entry.KeyIs("CloseOutputStreamAfterProcess")) {
                if (entry.IsBareKey()) {
                    return string.Concat(closeOutputStream);
                }

                closeOutputStream = entry.GetBoolean();
                return "";
            }

            if (entry.KeyIs("QuoteChar")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.writer.GetQuoteChar());
                }

                string quoteText = entry.GetValue();
                // Only the first character is used, and an empty value leaves the quote character
                // unchanged.
                if (quoteText.Length > 0) {
                    this.writer.SetQuoteChar(quoteText[0]);
                }
                return "";
            }

            if (entry.KeyIs("EOL")) {
                if (entry.IsBareKey()) {
                    return this.writer.GetNewLine() ?? "";
                }

                this.writer.SetNewLine(entry.GetValue());
                return "";
            }

            if (entry.KeyIs("IncludeXMLDeclaration")) {
                if (entry.IsBareKey()) {
                    return string.Concat(includeDeclaration);
                }

                includeDeclaration = entry.GetBoolean();
                return "";
            }

            if (entry.KeyIs("Indent")) {
                if (entry.IsBareKey()) {
                    return this.writer.GetIndentString() ?? "";
                }

                this.writer.SetIndentString(entry.GetValue());
                return "";
            }

            if (entry.KeyIs("ExtraSpaceChars")) {
                if (entry.IsBareKey()) {
                    return this.parser.GetWhitespaceChars() ?? "";
                }

                this.parser.SetWhitespaceChars(entry.GetValue());
                return "";
            }

            if (entry.KeyIs("ExtraNameChars")) {
                if (entry.IsBareKey()) {
                    return this.parser.GetNameChars() ?? "";
                }

                this.parser.SetNameChars(entry.GetValue());
                return "";
            }

            if (entry.KeyIs("Offset")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetPosition());
                }

                // Offset is read-only; a given value is ignored and "" returned.
                return "";
            }

            if (entry.KeyIs("IncludeElementPrefix")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetNamespaceSupport());
                }

                this.parser.SetNamespaceSupport(entry.GetBoolean());
                return "";
            }

            if (entry.KeyIs("DisableEvalEntityEvent")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetDisableEntityEvent());
                }

                this.parser.SetDisableEntityEvent(entry.GetBoolean());
                return "";
            }

            if (entry.KeyIs("FireAttributeEvent")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetStreaming());
                }

                this.parser.SetStreaming(entry.GetBoolean());
                return "";
            }

            if (entry.KeyIs("StringProcessingOptions")) {
                if (entry.IsBareKey()) {
                    return string.Concat(this.parser.GetTextMode());
                }

                // StringProcessingOptions is the only option here taken as an integer.
                this.parser.SetTextMode(entry.GetInt());
                return "";
            }

            if (entry.KeyIs("RawText") && entry.IsBareKey()) {
                return this.parser.GetTokenText();
            }

            // Keys not recognized above are handled by the base class.
            return base.GetOption(entry);
        }

        private void EnsureOutputStarted() {
            if (outputStarted) {
                return;
            }

            // With Overwrite off and file.H() true, code 304 is thrown before the writer is
            // configured. outputStarted stays false, so the next write call checks again.
            if (this.m(outputFile) > 0) {
                FileHandle file = new FileHandle(outputFile);
                if (!overwrite && file.H()) {
                    throw new ArchiveException(304, "OutputFile already exists and Overwrite is False.");
                }
            }

            this.writer.SetFilePath(outputFile);
            this.writer.SetOutput(outputStream);
            this.writer.SetCloseStream(closeOutputStream);
            // The declaration is written only when its version is non-empty and
            // IncludeXMLDeclaration is on. It precedes all content because this runs before the
            // first write is forwarded.
            if (!declaration.HasEmptyVersion() && includeDeclaration) {
                this.writer.WriteXmlDeclaration(declaration.GetText(), !StringHelper.yC(declaration.GetPath()), declaration.GetIsDirectory());
            }

            outputStarted = true;
        }

        public void RaiseElementOpen(string value) {
            // Each Raise method forwards its arguments unchanged to the listener when there is
            // one, and otherwise does nothing.
            if (listener != null) {
                listener.bDV(value);
            }
        }

        public void RaiseAttributeAdded(string name, string value) {
            if (listener != null) {
                listener.Jt(name, value);
            }
        }

        public void RaiseTextNode(string value) {
            if (listener != null) {
                listener.bDQ(value);
            }
        }

        public void RaiseEvdeFenNode(string value) {
            if (listener != null) {
                listener.bDh(value);
            }
        }

        public void RaiseProcessingInstruction(string name, string[] values) {
            if (listener != null) {
                listener.Jy(name, values);
            }
        }

        public void RaiseNamespaceBegin(string first, string second, string third, bool flag) {
            if (listener != null) {
                listener.RN(first, second, third, flag);
            }
        }

        public void RaiseNamespaceEnd(string first, string second, string third, bool flag) {
            if (listener != null) {
                listener.RL(first, second, third, flag);
            }
        }

        public void RaiseEntityReference(string value) {
            if (listener != null) {
                listener.bDa(value);
            }
        }

        public void RaiseCommentNode(string value) {
            if (listener != null) {
                listener.bDw(value);
            }
        }

        public void RaiseDocTypeNode(string name, string value) {
            if (listener != null) {
                listener.JG(name, value);
            }
        }

        public void RaiseWhitespace(string value) {
            if (listener != null) {
                listener.bDX(value);
            }
        }

        public override void RaiseErrorEvent(int code, string message) {
            if (listener != null) {
                listener.Ja(code, message);
            }
        }

        public void RaiseElementClose(string value) {
            if (listener != null) {
                listener.bDy(value);
            }
        }
    }
}
