/*
 * Parses EDI input and lets callers query the result. Characters from a stream, file or string go
 * one at a time into an EdiTextBuffer. Separately, the IPayloadVisitor callbacks keep bit flags in
 * openState for an open interchange, group and transaction set. They also grow a node tree when
 * the syntax type is not 3, and forward each event to an optional ICommandWriter and, during
 * GenerateAcknowledgment, to an EdiWriter. Path strings then select a node in that tree, and the
 * GetSelected accessors read from it, or from the last segment when no tree is built.
 */
using System;
using System.IO;
using System.Text;

namespace QueryRewriting {
    internal class EdiDocumentProcessor : EdiComponentBase, IPayloadVisitor {
        /// <summary>
        /// Static, so every instance shares it; GetSelectedNodes returns it when no segment is
        /// available, so callers get an empty list rather than null.
        /// </summary>
        private static ObjectList2 EmptyElements = new ObjectList2();
        private string encoding;
        /// <summary>
        /// SetSyntaxType clamps this to 0..3. The value 3 turns off tree building (see
        /// IsDomEnabled), and the other values choose the insert indexes for new envelope nodes.
        /// </summary>
        private int syntaxType;
        /// <summary>
        /// Counts characters fed to the text buffer. ParseFile and ParseStream zero it through
        /// ResetState, but ParseText does not, so repeated ParseText calls keep adding to it.
        /// </summary>
        private long charCount;
        /// <summary>
        /// Bit flags: 1 while an interchange is open, 2 while a functional group is open, 4 while a
        /// transaction set is open. The Visit callbacks set and clear them; ValidateEndOfDocument
        /// and the delimiter setters read them.
        /// </summary>
        private int openState;
        private bool resolveXPathOnSet;
        /// <summary>
        /// True only while a parse runs, so EnsureNotBusy can reject a second parse; each file or
        /// stream parse clears it in a finally block.
        /// </summary>
        private bool busy;
        private string inputText;
        private string inputFilePath;
        private string xpath;
        private EdiTextBuffer textBuffer;
        /// <summary>
        /// Last segment passed to a Visit callback; the GetSelected accessors fall back to it when
        /// the tree is disabled.
        /// </summary>
        private SegmentInstance currentSegment;
        /// <summary>
        /// Tree root, created by the first interchange start and dropped by ResetState; path
        /// selection and lookup need it.
        /// </summary>
        private EdiNode rootNode;
        /// <summary>
        /// Node chosen by the last successful SelectXPath; relative paths start here.
        /// </summary>
        private EdiNode selectedNode;
        /// <summary>
        /// Insertion cursor for the tree: envelope openings and named nodes descend into the new
        /// node, and closings climb back to its parent.
        /// </summary>
        private EdiNode currentNode;
        private bool useSchemaId;
        private bool preserveWhitespace;
        /// <summary>
        /// Kept alongside the buffer setting so that ResetState can pass it to the buffer again.
        /// </summary>
        private bool allowShortIsa;
        private string isaDelimiter;
        /// <summary>
        /// When true, which is the default, the delimiter setters only work while an interchange is
        /// open.
        /// </summary>
        private bool changeDelimiterCheck;
        private ICommandWriter commandWriter;
        private EdiNodeFactory nodeFactory = new EdiNodeFactory();
        private CmsContent inputStream = null;
        /// <summary>
        /// Non-null only while GenerateAcknowledgment runs; the Visit callbacks and
        /// ReportDetailedError feed it when it is set.
        /// </summary>
        private EdiWriter ackWriter = null;

        /// <summary>
        /// obj becomes the command writer only if it implements ICommandWriter; otherwise every
        /// Notify method and ReportError does nothing.
        /// </summary>
        public EdiDocumentProcessor(object obj, object param) : base(param) {
            if (obj != null && obj is ICommandWriter) {
                commandWriter = (ICommandWriter)obj;
            }
            // The text buffer must exist before InitializeDefaults runs, because ResetState calls
            // into it.
            textBuffer     = new EdiTextBuffer(this);
            textBuffer.l((IRecordTransformer)this);
            InitializeDefaults();
            // Applied after the defaults, so ConfigureSyntax reads the default preserveWhitespace
            // value.
            ConfigureSyntax(0);
        }

        /// <summary>
        /// Restores the input, encoding, ISA, schema-id and whitespace settings, then the parse
        /// state. Because ResetToDefaults calls this, it also drops any stream, file path or text
        /// set earlier.
        /// </summary>
        private void InitializeDefaults() {
            syntaxType            = 0;
            useSchemaId           = false;
            preserveWhitespace    = false;
            allowShortIsa         = false;
            isaDelimiter          = "";
            inputStream           = null;
            inputText             = "";
            inputFilePath         = "";
            encoding              = "ASCII";
            changeDelimiterCheck  = true;
            ResetState();
        }

        /// <summary>
        /// Clears the counter, envelope flags, selection, tree and XPath before a new file or
        /// stream parse. After textBuffer.wb() it passes allowShortIsa and isaDelimiter to the
        /// buffer again, which is why their setters keep copies in fields.
        /// </summary>
        private void ResetState() {
            charCount      = 0L;
            busy           = false;
            openState      = 0;
            currentSegment = null;
            selectedNode   = null;
            rootNode       = null;
            currentNode    = null;
            textBuffer.wb();
            xpath          = "";
            textBuffer.J(allowShortIsa);
            textBuffer.R(isaDelimiter);
        }

        /// <summary>
        /// preserveWhitespace reaches the envelope only here, and only when the envelope's minimum
        /// element count is 2. Setting PreserveWhitespace later has no effect until ConfigureSyntax
        /// runs again. The text buffer is then given the envelope from R().
        /// </summary>
        public override void ConfigureSyntax(int n) {
            base.ConfigureSyntax(n);
            EdiEnvelopeBase envelope = R();
            if (envelope.GetMinElementCount() == 2) {
                EdiXmlHelper xmlHelper = (EdiXmlHelper)envelope;
                xmlHelper.W(preserveWhitespace);
            }
            textBuffer.W(R());
        }

        public string GetEncoding() {
            return encoding;
        }

        public void SetEncoding(string s) {
            encoding = s;
        }

        public int GetSyntaxType() {
            return syntaxType;
        }

        /// <summary>
        /// Out-of-range values fall back to 3: SetSyntaxType(7) and SetSyntaxType(-1) both store 3,
        /// which disables tree building.
        /// </summary>
        public void SetSyntaxType(int n) {
            syntaxType = n;
            if (syntaxType < 0 || syntaxType > 3) {
                syntaxType = 3;
            }
        }

        public long GetCharCount() {
            return charCount;
        }

        public string GetInputText() {
            return inputText;
        }

        public void SetInputText(string s) {
            inputText = s;
        }

        public string GetInputFilePath() {
            return inputFilePath;
        }

        public void SetInputFilePath(string s) {
            inputFilePath = s;
        }

        private bool GetResolveXPathOnSet() {
            return resolveXPathOnSet;
        }

        public void SetResolveXPathOnSet(bool b) {
            resolveXPathOnSet = b;
        }

        /// <summary>
        /// Returns textBuffer.wl(). The same call supplies the last argument of the envelope and
        /// segment notifications and the incomplete-segment check in ValidateEndOfDocument.
        /// </summary>
        public string GetOutputText() {
            return textBuffer.wl();
        }

        public string GetSegmentIndexPath() {
            if (textBuffer == null) {
                return "";
            }
            return textBuffer.wJ();
        }

        /// <summary>
        /// Climbs from the selected node to the nearest transaction-set node (type 5) and returns
        /// the envelope's GetSenderId for that node's segment. Returns empty when nothing is
        /// selected or no such ancestor exists.
        /// </summary>
        public string GetSelectedValue() {
            if (selectedNode != null) {
                EdiNode node = selectedNode;
                EdiEnvelopeBase envelope = R();
                while (node != null) {
                    if (node.GetNodeType() == 5) {
                        return envelope.GetSenderId(node.GetData());
                    }
                    node = node.GetParent();
                }
            }
            return "";
        }

        /// <summary>
        /// The selected node takes precedence. With the tree enabled and nothing selected, the
        /// result is empty even after segments have been parsed.
        /// </summary>
        public string GetSelectedName() {
            if (selectedNode != null) {
                return selectedNode.GetName();
            }
            if (!IsDomEnabled() && currentSegment != null) {
                return currentSegment.GetDisplayName();
            }
            return "";
        }

        public int GetSelectedAttributeCount() {
            if (selectedNode != null) {
                SegmentInstance segment = selectedNode.GetData();
                if (segment != null) {
                    return segment.GetCurrentIndex();
                }
            } else if (!IsDomEnabled() && currentSegment != null) {
                return currentSegment.GetCurrentIndex();
            }
            return 0;
        }

        public string GetSelectedText() {
            if (selectedNode != null) {
                return selectedNode.GetValue();
            }
            if (!IsDomEnabled() && currentSegment != null) {
                return currentSegment.GetTag();
            }
            return "";
        }

        public int GetSelectedPosition() {
            if (selectedNode != null) {
                return selectedNode.GetChildCount();
            }
            return 0;
        }

        /// <summary>
        /// The two sources use different code sets: a selected node is mapped by its node type in
        /// GetNodeXPathType, while the current segment is mapped by its tag in GetSegmentXPathType.
        /// </summary>
        public int GetSelectedCode() {
            if (selectedNode != null) {
                return GetNodeXPathType(selectedNode);
            }
            if (!IsDomEnabled() && currentSegment != null) {
                return GetSegmentXPathType(currentSegment);
            }
            return 0;
        }

        public string GetXPath() {
            return xpath;
        }

        /// <summary>
        /// Null, empty and "." are accepted without changing the selection. Any other path that
        /// matches nothing raises 1012, unless SelectXPath has already raised 1013 because no tree
        /// exists.
        /// </summary>
        public void ValidateXPath(string s) {
            if (s == null || s.Length == 0 || s.Equals(".")) {
                return;
            }
            if (!SelectXPath(s)) {
                throw new PgpException(1012, "Invalid XPath.");
            }
        }

        /// <summary>
        /// Takes the element list from the selected segment, or from the current segment when the
        /// tree is disabled, and calls O(useSchemaId) on each element before returning the list.
        /// </summary>
        public ObjectList2 GetSelectedNodes() {
            ObjectList2 elements = null;
            if (GetSelectedSegment() != null) {
                elements = GetSelectedSegment().GetElements();
            } else if (!IsDomEnabled() && currentSegment != null) {
                elements = currentSegment.GetElements();
            }
            if (elements == null) {
                elements = EmptyElements;
            }
            for (int index = 0; index < elements.Count; index++) {
                ((EdiElement)elements[index]).O(useSchemaId);
            }
            return elements;
        }

        /// <summary>
        /// After the incomplete-segment check, the open envelopes are checked innermost first: with
        /// openState 7 (all three open) the error names the transaction set. Remaining text that is
        /// only whitespace passes because of Trim.
        /// </summary>
        public void ValidateEndOfDocument() {
            EnsureNotBusy();
            if (textBuffer.wl().Trim().Length > 0) {
                throw new PgpException(1014, "Invalid input: Document contains incomplete segments.");
            }
            if ((openState & 4) != 0) {
                throw new PgpException(1015, "Invalid input: Document contains an open transaction set.");
            }
            if ((openState & 2) != 0) {
                throw new PgpException(1015, "Invalid input: Document contains an open functional group.");
            }
            if ((openState & 1) != 0) {
                throw new PgpException(1015, "Invalid input: Document contains an open interchange.");
            }
        }

        public void SetInputStream(CmsContent stream) {
            inputStream = stream;
        }

        /// <summary>
        /// A set stream takes precedence over a file path, and an empty path falls through to the
        /// text. SetInputStream(null) is therefore needed before a file or text can be parsed after
        /// a stream was set.
        /// </summary>
        public void ParseSource() {
            if (inputStream != null) {
                // Input stream is set.
                ParseStream(inputStream);
            } else if (inputFilePath != null && inputFilePath.Length > 0) {
                // Input file is set.
                ParseFile(inputFilePath);
            } else {
                // Document text is set.
                ParseText(inputText);
            }
        }

        public void ResetToDefaults() {
            InitializeDefaults();
        }

        /// <summary>
        /// Unlike HasPath, this returns false instead of throwing when no tree exists, and a match
        /// also moves the selection and the stored XPath.
        /// </summary>
        public bool PathExists(string s) {
            if (s == null || s.Equals("") || s.Equals(".")) {
                return false;
            }
            if (rootNode == null) {
                return false;
            }
            return SelectXPath(s);
        }

        /// <summary>
        /// Tests the path without changing the selection; throws 1013 when no tree exists.
        /// </summary>
        public bool HasPath(string s) {
            return ContainsXPath(s);
        }

        /// <summary>
        /// Prints each top-level child of the root in turn; the root node itself is not written.
        /// Returns empty before any interchange has been seen.
        /// </summary>
        public string GetDocumentXml() {
            string text = "";
            if (rootNode == null) {
                return text;
            }
            EdiNode node = rootNode.GetFirstChild();
            while (node != null) {
                text += PrintNode(node, 0);
                node  = node.GetNextSibling();
            }
            return text;
        }

        /// <summary>
        /// The type name is checked against c() before any input is read, so an unsupported or
        /// mismatched type fails with 202 at once. TA1, 997 and 999 need c() to return 0, and the
        /// two CONTRL types need 1. A null name throws at the first Equals.
        /// </summary>
        public string GenerateAcknowledgment(string s) {
            if (s.Equals("TA1")) {
                if (c() != 0) {
                    throw new PgpException(202, "TA1 only can be generated for X12");
                }
            } else if (s.Equals("997") || s.Equals("999")) {
                if (c() != 0) {
                    throw new PgpException(202, "997 or 999 only can be generated for X12");
                }
            } else if (s.Equals("CONTRL_Technical") || s.Equals("CONTRL_Functional")) {
                if (c() != 1) {
                    throw new PgpException(202, "CONTRL(Technical or Functional) only can be generated for EDIFACT");
                }
            } else {
                throw new PgpException(202, "Unsupported ackType value \"" + s + "\"");
            }
            // The writer is created before ParseSource so that the Visit callbacks and
            // ReportDetailedError feed it during the parse. The finally block clears it so later
            // ordinary parses do not.
            ackWriter = new EdiWriter(R());
            try {
                ParseSource();
                if (s.Equals("TA1")) {
                    return ackWriter.BuildTa1();
                }
                if (s.Equals("997")) {
                    return ackWriter.Build997();
                }
                if (s.Equals("999")) {
                    return ackWriter.Build999();
                }
                if (s.Equals("CONTRL_Technical")) {
                    return ackWriter.BuildInterchangeWithAcks();
                }
                if (s.Equals("CONTRL_Functional")) {
                    return ackWriter.BuildInterchange();
                }
                return "";
            } finally {
                ackWriter = null;
            }
        }

        /// <summary>
        /// For each recognised name, a true property.k() returns the current value as text.
        /// Otherwise the value from J(), X() or BR(property) goes through the matching setter and
        /// empty is returned. Names tied to a k() condition (HasXPath, PrintXElements, PrintXML,
        /// ExtraData, SegmentIdxPath) match in one direction only; the other direction falls
        /// through to base.GetPropertyValue.
        /// </summary>
        protected internal override string GetPropertyValue(ConfigReader property) {
            if (property.U("Encoding")) {
                if (property.k()) {
                    return GetEncoding();
                }
                SetEncoding(property.J());
            } else if (property.U("CrossFieldValidationEnabled")) {
                if (property.k()) {
                    return "" + GetCrossFieldValidation();
                }
                SetCrossFieldValidation(property.X());
            } else if (property.U("FieldDatatypeValidationEnabled")) {
                if (property.k()) {
                    return "" + GetFieldDatatypeValidation();
                }
                SetFieldDatatypeValidation(property.X());
            } else if (property.U("ResolveXPathOnSet")) {
                if (property.k()) {
                    return "" + GetResolveXPathOnSet();
                }
                SetResolveXPathOnSet(property.X());
            } else if (property.U("ElementDelimiter")) {
                if (property.k()) {
                    return "" + GetElementDelimiter();
                }
                // The delimiter setters throw 1100 unless ChangeDelimiterCheck is already false or
                // an interchange is open, so ChangeDelimiterCheck must be set first when
                // delimiters are configured before parsing.
                SetElementDelimiter(BR(property));
            } else if (property.U("SegmentDelimiter")) {
                if (property.k()) {
                    return "" + GetSegmentDelimiter();
                }
                SetSegmentDelimiter(BR(property));
            } else if (property.U("ComponentDelimiter")) {
                if (property.k()) {
                    return "" + GetComponentDelimiter();
                }
                SetComponentDelimiter(BR(property));
            } else if (property.U("ChangeDelimiterCheck")) {
                if (property.k()) {
                    return "" + changeDelimiterCheck;
                }
                changeDelimiterCheck = property.X();
            } else if (property.U("ReleaseChar")) {
                if (property.k()) {
                    return "" + GetReleaseChar();
                }
                SetReleaseChar(BR(property));
            } else if (property.U("ConvertToXML")) {
                if (property.k()) {
                    return "";
                }
                // ConvertToXML works when it is set and returns the XML; reading it returns empty.
                return ConvertToXml(property.m());
            } else if (property.U("HasXPath") && !property.k()) {
                return "" + ContainsXPath(property.J());
            } else if ((property.U("PrintXElements") || property.U("PrintXML")) && property.k()) {
                return GetDocumentXml();
            } else if (property.U("AllowShortISA")) {
                if (property.k()) {
                    return "" + GetAllowShortIsa();
                }
                SetAllowShortIsa(property.X());
            } else if (property.U("ISADelimiter")) {
                if (property.k()) {
                    return GetIsaDelimiter() ?? "";
                }
                SetIsaDelimiter(property.J());
            } else if (property.U("AllowTrailingSeparator")) {
                if (property.k()) {
                    return "" + GetAllowTrailingSeparator();
                }
                SetAllowTrailingSeparator(property.X());
            } else if (property.U("UseSchemaId")) {
                if (property.k()) {
                    return "" + useSchemaId;
                }
                useSchemaId = property.X();
            } else if (property.U("PreserveWhitespace")) {
                if (property.k()) {
                    return "" + preserveWhitespace;
                }
                preserveWhitespace = property.X();
            } else if (property.U("ExtraData") && property.k()) {
                return "" + GetOutputText();
            } else if (property.U("SegmentIdxPath") && property.k()) {
                return "" + GetSegmentIndexPath();
            } else {
                return base.GetPropertyValue(property);
            }
            return "";
        }

        // Parses input from a text string.
        protected internal void ParseText(string s) {
            // Unlike ParseFile and ParseStream, this does not call ResetState, wO() or wc(), and
            // does not select the root. The tree, flags and charCount therefore carry over between
            // calls.
            EnsureNotBusy();
            busy = true;
            try {
                int num = s.Length;
                for (int index = 0; index < num; index++) {
                    textBuffer.I(s[index]);
                    charCount += 1L;
                }
            } finally {
                busy = false;
            }
        }

        // Parses input from a text file.
        protected internal void ParseFile(string s) {
            // Reads through the TextReader from DictionaryHelper.G in blocks of 10000 characters.
            // Each character goes to the buffer, and djx(0) runs after every block.
            TextReader textReader = null;
            EnsureNotBusy();
            // EnsureNotBusy runs before ResetState, so a rejected call leaves the running parse's
            // tree and flags untouched.
            ResetState();
            busy = true;
            try {
                try {
                    FileReader fileReader = new FileReader(s);
                    textReader = DictionaryHelper.G(fileReader, encoding);
                    char[] array = new char[10000];
                    int num;
                    textBuffer.wO();
                    while ((num = textReader.Read(array, 0, 10000)) > 0) {
                        for (int index = 0; index < num; index++) {
                            charCount += 1L;
                            textBuffer.I(array[index]);
                        }
                        djx(0);
                    }
                    textBuffer.wc();
                    // With the tree enabled the root is selected at the end. If no interchange was
                    // seen there is no root, and ValidateXPath("/") throws 1013.
                    if (IsDomEnabled()) {
                        ValidateXPath("/");
                    }
                } catch (IOException ex) {
                    // Only I/O failures become error 303; exceptions raised from the callbacks
                    // propagate unchanged.
                    throw new PgpException(ex, 303, "Could not parse EDI file: " + PgpException.D(ex));
                }
            } finally {
                // Cleared before the reader is closed, so a failed parse does not leave the
                // component busy.
                busy = false;
                if (textReader != null) {
                    // Close errors are ignored so they cannot replace the parse result or its
                    // exception.
                    try {
                        textReader.Close();
                    } catch (IOException) {
                    }
                }
            }
        }

        // Parses input from a text stream.
        public void ParseStream(CmsContent stream) {
            EnsureNotBusy();
            ResetState();
            busy = true;
            try {
                // Encoding.GetEncoding throws for an unknown encoding name, and that exception is
                // not caught here.
                StreamReader reader      = new StreamReader((Stream)stream, Encoding.GetEncoding(encoding));
                char[] buffer            = new char[10000];
                int num;
                textBuffer.wO();
                while ((num = reader.Read(buffer, 0, buffer.Length)) > 0) {
                    for (int index = 0; index < num; index++) {
                        charCount += 1L;
                        textBuffer.I(buffer[index]);
                    }
                    djx(0);
                }
                textBuffer.wc();
                // Selects the root at the end, exactly as ParseFile does, with the same 1013 when
                // no interchange was seen.
                if (IsDomEnabled()) {
                    ValidateXPath("/");
                }
            } catch (IOException ex) {
                throw new PgpException(ex, 303, PgpException.D(ex));
            } finally {
                busy = false;
            }
        }

        private char GetComponentDelimiter() {
            return H().Y();
        }

        private void SetComponentDelimiter(char c) {
            // Example: with ChangeDelimiterCheck true, a call before any interchange start
            // (openState 0) throws 1100. Once VisitPayloadStart sets bit 1 the call succeeds, and
            // after VisitPayloadItem clears that bit it throws again.
            if (!changeDelimiterCheck || (openState & 1) != 0) {
                H().J(c);
                return;
            }
            throw new PgpException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
        }

        private char GetElementDelimiter() {
            return H().m();
        }

        private void SetElementDelimiter(char c) {
            // Guarded by the same interchange rule as SetComponentDelimiter; the segment delimiter
            // and release character setters below work the same way.
            if (!changeDelimiterCheck || (openState & 1) != 0) {
                H().X(c);
                return;
            }
            throw new PgpException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
        }

        private char GetSegmentDelimiter() {
            return H().X();
        }

        private void SetSegmentDelimiter(char c) {
            if (!changeDelimiterCheck || (openState & 1) != 0) {
                H().N(c);
                return;
            }
            throw new PgpException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
        }

        private char GetReleaseChar() {
            return H().c();
        }

        private void SetReleaseChar(char c) {
            if (!changeDelimiterCheck || (openState & 1) != 0) {
                H().E(c);
                return;
            }
            throw new PgpException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
        }

        // Get the current segment DOM node.
        protected internal SegmentInstance GetSelectedSegment() {
            // The selected node's segment comes first. The current segment counts only when the
            // tree is disabled.
            if (selectedNode != null) {
                return selectedNode.GetData();
            }
            if (!IsDomEnabled() && currentSegment != null) {
                return currentSegment;
            }
            return null;
        }

        public bool GetCrossFieldValidation() {
            return textBuffer.c();
        }

        public void SetCrossFieldValidation(bool v0) {
            textBuffer.D(v0);
        }

        private bool GetFieldDatatypeValidation() {
            return textBuffer.J();
        }

        protected internal void SetFieldDatatypeValidation(bool b) {
            textBuffer.X(b);
        }

        private bool GetAllowTrailingSeparator() {
            return textBuffer.G();
        }

        protected internal void SetAllowTrailingSeparator(bool b) {
            textBuffer.p(b);
        }

        private bool GetAllowShortIsa() {
            return textBuffer.X();
        }

        protected internal void SetAllowShortIsa(bool b) {
            allowShortIsa = b;
            textBuffer.J(b);
        }

        private string GetIsaDelimiter() {
            return textBuffer.p();
        }

        private void SetIsaDelimiter(string s) {
            isaDelimiter = s;
            textBuffer.R(s);
        }

        /// <summary>
        /// On a match it replaces the selection, calls ResetElements on the node's segment, and
        /// stores the path as given, or as node.GetPath() when ResolveXPathOnSet is on. On no match
        /// the previous selection and XPath stay and false is returned.
        /// </summary>
        private bool SelectXPath(string s) {
            if (s == null || s.Length == 0 || s.Equals(".")) {
                return false;
            }
            if (rootNode == null) {
                throw new PgpException(1013, "DOM tree unavailable (set BuildDOM and reparse).");
            }
            EdiNode node = FindNode(s);
            if (node != null) {
                selectedNode = node;
                SegmentInstance segment = selectedNode.GetData();
                if (segment != null) {
                    segment.ResetElements();
                }
                xpath = s;
                if (resolveXPathOnSet) {
                    xpath = node.GetPath();
                }
            }
            return node != null;
        }

        private bool ContainsXPath(string s) {
            if (s == null || s.Length == 0 || s.Equals(".")) {
                return false;
            }
            if (rootNode == null) {
                throw new PgpException(1013, "DOM tree unavailable (set BuildDOM and reparse).");
            }
            return FindNode(s) != null;
        }

        private int GetChildInsertIndex() {
            // Insert index for group and transaction-set nodes: 1 for syntax type 2 and 0 for
            // every other type.
            switch (GetSyntaxType()) {
            case 0:
            case 1:
                return 0;
            case 2:
                return 1;
            default:
                return 0;
            }
        }

        private int GetInterchangeInsertIndex() {
            // Insert index for new interchange nodes under the root: 0 for syntax types 0 and 3,
            // and 1 for types 1 and 2.
            switch (GetSyntaxType()) {
            case 0:
                return 0;
            case 1:
            case 2:
                return 1;
            default:
                return 0;
            }
        }

        private bool IsDomEnabled() {
            return GetSyntaxType() != 3;
        }

        private void MoveToInterchangeNode() {
            // Checks currentNode itself first, then its ancestors, and stops at the nearest
            // interchange node (type 3). It ends at null when none is found. The transaction and
            // group versions below do the same with types 5 and 4.
            while (currentNode != null && currentNode.GetNodeType() != 3) {
                currentNode = currentNode.GetParent();
            }
        }

        private void MoveToTransactionNode() {
            while (currentNode != null && currentNode.GetNodeType() != 5) {
                currentNode = currentNode.GetParent();
            }
        }

        private void MoveToGroupNode() {
            while (currentNode != null && currentNode.GetNodeType() != 4) {
                currentNode = currentNode.GetParent();
            }
        }

        private int GetTrailerCount(SegmentInstance segment) {
            // Returns 0 for a segment with no elements; otherwise the first element's k() text
            // goes through EdiStringHelper.V. The result is the count sent with the group and
            // transaction-set end notifications.
            if (segment.GetElementCount() <= 0) {
                return 0;
            }
            return EdiStringHelper.V(segment.GetElement(0).k());
        }

        /// <summary>
        /// An absolute path such as "/a/b" becomes "root/a/b" and starts at the root. A relative
        /// path starts at the current selection, or at the root when nothing is selected. If the
        /// path has no tokens, nothing is found.
        /// </summary>
        private EdiNode FindNode(string path) {
            bool absolute = false;
            if (path.StartsWith("/", StringComparison.Ordinal)) {
                absolute = true;
                path     = "root" + path;
            }
            EdiNode node;
            // A relative path with nothing selected also starts at the root, but without the
            // "root" prefix and with absolute false.
            if (absolute || selectedNode == null) {
                node = rootNode;
            } else {
                node = selectedNode;
            }
            LineReader reader = new LineReader(path, "/");
            reader.W(true);
            // SelectNode receives the absolute flag along with the tokens, and a null start node
            // gives null.
            if (reader.F() && node != null) {
                node = node.SelectNode(reader, absolute);
            } else {
                node = null;
            }
            return node;
        }

        /// <summary>
        /// Guards every parse entry point and ValidateEndOfDocument against running during a parse.
        /// </summary>
        private void EnsureNotBusy() {
            if (busy) {
                throw new PgpException(1100, "Component is busy.");
            }
        }

        // Get XPath type.
        private int GetNodeXPathType(EdiNode node) {
            // Node type to code: segment node 1 gives 7, interchange 3 gives 1, group 4 gives 2,
            // transaction set 5 gives 3, named node 2 gives 8. The root (6) and any other type
            // give 0.
            switch (node.GetNodeType()) {
            case 1:
                return 7;
            case 3:
                return 1;
            case 4:
                return 2;
            case 5:
                return 3;
            case 2:
                return 8;
            default:
                return 0;
            }
        }

        // Get XPath type by EDI segment id.
        private int GetSegmentXPathType(SegmentInstance segment) {
            // The tag is tested in order: interchange start gives 4, group start 11, group end 10,
            // message start 6, message end 9. Anything else gives 7, as does a missing envelope.
            string tag               = segment.GetTag();
            EdiEnvelopeBase envelope = R();
            if (envelope == null) {
                return 7;
            }
            if (envelope.IsInterchangeStart(tag)) {
                return 4;
            }
            if (envelope.IsGroupStart(tag)) {
                return 11;
            }
            if (envelope.IsGroupEnd(tag)) {
                return 10;
            }
            if (envelope.IsMessageStart(tag)) {
                return 6;
            }
            if (envelope.IsMessageEnd(tag)) {
                return 9;
            }
            return 7;
        }

        // Converts the current segment to XML.
        private string ConvertToXml(string s) {
            // Builds a fresh converter from V() and the given text, then maps c(): 0 to N(1), 1 to
            // N(0), 3 to N(2), 4 to N(3) and 5 to N(4), each followed by p(0). Any other value,
            // such as 2, leaves N and p uncalled before uW() runs.
            EdiToXmlConverter converter = new EdiToXmlConverter(null, new Object());
            converter.dry(V());
            converter.A(s);
            if (c() == 0) {
                converter.N(1);
                converter.p(0);
            } else if (c() == 1) {
                converter.N(0);
                converter.p(0);
            } else if (c() == 3) {
                converter.N(2);
                converter.p(0);
            } else if (c() == 4) {
                converter.N(3);
                converter.p(0);
            } else if (c() == 5) {
                converter.N(4);
                converter.p(0);
            }
            converter.uW();
            return converter.l();
        }

        /// <summary>
        /// Writes one node as an XML element indented two spaces per depth, so depth 2 gives four
        /// spaces. A tag attribute is added unless EdiStringHelper.p returns true for the value,
        /// then one attribute per segment element, named by U(), with Y() written through
        /// EdiXmlHelper.N. Childless nodes self-close; others recurse at depth+1 before the closing
        /// tag. Every line ends in CRLF.
        /// </summary>
        private string PrintNode(EdiNode node, int num) {
            StringBuilder stringBuilder = new StringBuilder();
            string text                = "";
            for (int index = 0; index < num; index++) {
                text += "  ";
            }
            stringBuilder.Append(text);
            stringBuilder.Append("<");
            stringBuilder.Append(node.GetName());
            if (!EdiStringHelper.p(node.GetValue())) {
                stringBuilder.Append(" tag=\"");
                stringBuilder.Append(node.GetValue());
                stringBuilder.Append("\"");
            }
            SegmentInstance segment = node.GetData();
            if (segment != null) {
                for (int index = 0; index < segment.GetElementCount(); index++) {
                    EdiElement element = segment.GetElement(index);
                    stringBuilder.Append(" ");
                    stringBuilder.Append(element.U());
                    stringBuilder.Append("=\"");
                    EdiXmlHelper.N(element.Y(), stringBuilder);
                    stringBuilder.Append("\"");
                }
            }
            EdiNode child = node.GetFirstChild();
            if (child == null) {
                stringBuilder.Append("/>\r\n");
            } else {
                stringBuilder.Append(">\r\n");
                while (child != null) {
                    stringBuilder.Append(PrintNode(child, num + 1));
                    child = child.GetNextSibling();
                }
                stringBuilder.Append(text);
                stringBuilder.Append("</");
                stringBuilder.Append(node.GetName());
                stringBuilder.Append(">\r\n");
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Opens an interchange: sets bit 1, creates the root on first use and makes the new
        /// interchange node current. Several interchanges therefore share one root until
        /// ResetState.
        /// </summary>
        public void VisitPayloadStart(SegmentInstance segment) {
            currentSegment = segment;
            openState  |= 1;
            if (IsDomEnabled()) {
                currentNode = nodeFactory.CreateNodeFor(3, segment);
                if (rootNode == null) {
                    rootNode = nodeFactory.CreateNode(6);
                }
                rootNode.InsertChild(currentNode, GetInterchangeInsertIndex());
            }
            string text;
            EdiEnvelopeBase envelope = R();
            // Any exception while reading the control reference is reported as error 10 and an
            // empty reference is used, so parsing continues.
            try {
                text    = envelope.GetControlReference(segment);
            } catch (Exception) {
                text = "";
                // The reported position is one past the last element: a segment with 5 elements
                // reports 6, with the line and column looked up for that same position.
                r(10, "IX Control Number is missing.", segment.GetCurrentIndex(), segment.GetTag(), "000", "8", "1", segment.GetElementCount() + 1, segment.GetLineNumber(segment.GetElementCount() + 1), segment.GetColumnNumber(segment.GetElementCount() + 1));
            }
            if (ackWriter != null) {
                ackWriter.BeginInterchange(segment);
            }
            NotifyInterchangeStart(segment.GetTag(), text, textBuffer.wl());
        }

        /// <summary>
        /// Closes the interchange: openState &amp; -2 clears bit 1, so 3 becomes 2. With the tree
        /// enabled, an interchange node must sit at or above currentNode, because the climb then
        /// steps to its parent. Only PgpException is caught here.
        /// </summary>
        public void VisitPayloadItem(SegmentInstance segment) {
            currentSegment = segment;
            openState &= -2;
            if (IsDomEnabled()) {
                MoveToInterchangeNode();
                currentNode = currentNode.GetParent();
            }
            string text;
            EdiEnvelopeBase envelope = R();
            try {
                text    = envelope.GetSegmentCode(segment);
            } catch (PgpException) {
                text = "";
                r(10, "IX End Control Number is missing.", segment.GetCurrentIndex(), segment.GetTag(), "000", "8", "1", segment.GetElementCount() + 1, segment.GetLineNumber(segment.GetElementCount() + 1), segment.GetColumnNumber(segment.GetElementCount() + 1));
            }
            if (ackWriter != null) {
                ackWriter.EndInterchange(segment);
            }
            NotifyInterchangeEnd(segment.GetTag(), text, textBuffer.wl());
        }

        /// <summary>
        /// Opens a group: sets bit 2, inserts the group node under the current node at
        /// GetChildInsertIndex, and descends into it.
        /// </summary>
        public void VisitPayloadKey(SegmentInstance segment) {
            currentSegment = segment;
            openState |= 2;
            if (IsDomEnabled()) {
                EdiNode node  = nodeFactory.CreateNodeFor(4, segment);
                currentNode.InsertChild(node, GetChildInsertIndex());
                currentNode   = node;
            }
            string text;
            EdiEnvelopeBase envelope = R();
            try {
                text    = envelope.GetTrailerValue(segment);
            } catch (PgpException ex) {
                if (ex.D() == 1011) {
                    text = "";
                    r(10, PgpException.D(ex), segment.GetCurrentIndex(), segment.GetTag(), "024", "8", "1", segment.GetElementCount() + 1, segment.GetLineNumber(segment.GetElementCount() + 1), segment.GetColumnNumber(segment.GetElementCount() + 1));
                } else {
                    throw ex;
                }
            }
            if (ackWriter != null) {
                ackWriter.SetHeaderSegment(segment);
            }
            NotifyGroupStart(segment.GetTag(), text, textBuffer.wl());
        }

        /// <summary>
        /// Closes a group: openState &amp; -3 clears bit 2, so 7 becomes 5. The cursor then climbs
        /// past the nearest group node.
        /// </summary>
        public void VisitPayloadValue(SegmentInstance segment) {
            currentSegment = segment;
            openState &= -3;
            if (IsDomEnabled()) {
                MoveToGroupNode();
                currentNode = currentNode.GetParent();
            }
            string text;
            EdiEnvelopeBase envelope = R();
            try {
                text    = envelope.GetSegmentCode(segment);
            } catch (PgpException) {
                text = "";
                r(10, "GS End Control Number is missing.", segment.GetCurrentIndex(), segment.GetTag(), "000", "8", "1", segment.GetElementCount() + 1, segment.GetLineNumber(segment.GetElementCount() + 1), segment.GetColumnNumber(segment.GetElementCount() + 1));
            }
            if (ackWriter != null) {
                ackWriter.SetGroupSegment(segment);
            }
            NotifyGroupEnd(segment.GetTag(), text, GetTrailerCount(segment), textBuffer.wl());
        }

        /// <summary>
        /// Opens a transaction set with bit 4. The header control number and sender id are read
        /// with no catch, so a failure there propagates out of the parse.
        /// </summary>
        public void VisitPayloadLabel(SegmentInstance segment) {
            currentSegment = segment;
            openState |= 4;
            if (IsDomEnabled()) {
                EdiNode node  = nodeFactory.CreateNodeFor(5, segment);
                currentNode.InsertChild(node, GetChildInsertIndex());
                currentNode   = node;
            }
            EdiEnvelopeBase envelope = R();
            string s = envelope.GetHeaderControlNumber(segment);
            string text = envelope.GetSenderId(segment);
            if (ackWriter != null) {
                ackWriter.SetMessageSegment(segment);
            }
            NotifyTransactionStart(segment.GetTag(), s, text, textBuffer.wl());
        }

        /// <summary>
        /// Closes the transaction set: openState &amp; -5 clears bit 4, so 7 becomes 3. The cursor
        /// climbs past the nearest transaction-set node.
        /// </summary>
        public void VisitPayloadCode(SegmentInstance segment) {
            currentSegment = segment;
            openState &= -5;
            if (IsDomEnabled()) {
                MoveToTransactionNode();
                currentNode = currentNode.GetParent();
            }
            string text;
            EdiEnvelopeBase envelope = R();
            try {
                text    = envelope.GetSegmentCode(segment);
            } catch (PgpException) {
                text = "";
                r(10, "TX End Control Number is missing.", segment.GetCurrentIndex(), segment.GetTag(), "000", "8", "1", segment.GetElementCount() + 1, segment.GetLineNumber(segment.GetElementCount() + 1), segment.GetColumnNumber(segment.GetElementCount() + 1));
            }
            if (ackWriter != null) {
                ackWriter.SetItemSegment(segment);
            }
            NotifyTransactionEnd(segment.GetTag(), text, GetTrailerCount(segment), textBuffer.wl());
        }

        /// <summary>
        /// Appends a node of type 2 named s and descends into it. VisitPayloadEnd climbs back one
        /// level, so the two calls must come in pairs.
        /// </summary>
        public void VisitPayloadName(string s) {
            if (IsDomEnabled()) {
                EdiNode node = nodeFactory.CreateNode(2, s);
                currentNode.AppendChild(node);
                currentNode = node;
            }
            NotifyText(s);
        }

        public void VisitPayloadEnd() {
            if (IsDomEnabled()) {
                currentNode = currentNode.GetParent();
            }
            NotifyNodeClosed();
        }

        /// <summary>
        /// Adds a segment node (type 1) under the current node without descending, so segments stay
        /// siblings inside their enclosing node.
        /// </summary>
        public void VisitPayloadTag(SegmentInstance segment) {
            currentSegment = segment;
            if (IsDomEnabled()) {
                EdiNode node = nodeFactory.CreateNodeFor(1, segment);
                currentNode.AppendChild(node);
            }
            NotifySegment(segment.GetTag(), segment.GetDisplayName(), segment.GetLoopName(), textBuffer.wl());
        }

        public void VisitPayloadText(string s) {
        }

        public void VisitPayloadFrame(SegmentInstance segment) {
        }

        /// <summary>
        /// Looks up the schema by name, asks the command writer for it through
        /// NotifySchemaRequested on a miss, and looks again. If it is still missing, ReportError
        /// receives 1005 without throwing, and textBuffer.k still receives null.
        /// </summary>
        public void VisitPayloadSource(EdiEnvelopeBase envelope, string name) {
            EdiSegment schema = Z(name);
            if (schema == null) {
                NotifySchemaRequested(name, base.G());
                schema = Z(name);
            }
            if (schema == null) {
                string text = "Could not find schema for transaction set " + name;
                ReportError(1005, text);
            }
            textBuffer.k(schema);
        }

        /// <summary>
        /// Only forwards to the command writer; with none set, the error is dropped and parsing
        /// continues.
        /// </summary>
        public override void ReportError(int i, string s) {
            if (commandWriter != null) {
                commandWriter.WriteCommandCode(i, s);
            }
        }

        public virtual void NotifySchemaRequested(string s, string s2) {
            if (commandWriter != null) {
                commandWriter.WriteCommandPair(s, s2);
            }
        }

        /// <summary>
        /// The acknowledgment writer receives all ten values, with the last two passed as k2 then
        /// j2; the command writer receives only the first eight. In the Visit callbacks, k is the
        /// element position, j2 the line and k2 the column.
        /// </summary>
        public override void ReportDetailedError(int i, string s, int j, string s2, string s3, string s4, string s5, int k, int j2, int k2) {
            if (ackWriter != null) {
                ackWriter.AddElementError(i, s, j, s2, s3, s4, s5, k, k2, j2);
            }
            if (commandWriter != null) {
                commandWriter.WriteCommandRecord(i, s, j, s2, s3, s4, s5, k);
            }
        }

        /// <summary>
        /// Each Notify method is virtual and only forwards its arguments to the matching command
        /// writer call; without a writer it does nothing.
        /// </summary>
        public virtual void NotifyInterchangeStart(string s, string s2, string s3) {
            if (commandWriter != null) {
                commandWriter.WriteCommandTriple(s, s2, s3);
            }
        }

        public virtual void NotifyGroupStart(string s, string s2, string s3) {
            if (commandWriter != null) {
                commandWriter.WriteCommandGroup(s, s2, s3);
            }
        }

        public virtual void NotifyTransactionStart(string s, string s2, string s3, string s4) {
            if (commandWriter != null) {
                commandWriter.WriteCommandQuad(s, s2, s3, s4);
            }
        }

        public virtual void NotifyText(string s) {
            if (commandWriter != null) {
                commandWriter.WriteCommandName(s);
            }
        }

        public virtual void NotifyNodeClosed() {
            if (commandWriter != null) {
                commandWriter.EndCommand();
            }
        }

        public virtual void NotifyTransactionEnd(string s, string s2, int i, string s3) {
            if (commandWriter != null) {
                commandWriter.WriteCommandIndexed(s, s2, i, s3);
            }
        }

        public virtual void NotifyGroupEnd(string s, string s2, int i, string s3) {
            if (commandWriter != null) {
                commandWriter.WriteCommandTagged(s, s2, i, s3);
            }
        }

        public virtual void NotifyInterchangeEnd(string s, string s2, string s3) {
            if (commandWriter != null) {
                commandWriter.WriteCommandLabel(s, s2, s3);
            }
        }

        public virtual void NotifySegment(string s, string s2, string s3, string s4) {
            if (commandWriter != null) {
                commandWriter.WriteCommandExtended(s, s2, s3, s4);
            }
        }
    }
}
