/*
 * Parses XML, and loosely HTML, one character at a time with an integer state machine in
 * ProcessChar. Text, elements, attributes, namespace declarations, entities, comments,
 * declarations and marked sections go to the optional ISqlWriter given to the constructor.
 * FeedChars and WriteChar drive ProcessChar; each character is copied into captureBuffer and
 * rawBuffer when they exist and advances position, which recorded node offsets refer to. With
 * buildDom on, OpenElement and CloseElement grow an XmlNode tree through domCurrent, which
 * FindNode and SelectXPathNode then query with slash-separated paths, setting xpathContext for the
 * Get* accessors. Options arrive through GetPropertyValue.
 */
using System;
using System.Collections;

namespace SapConnector
{
    /// <summary>
    /// Character-driven XML parser. It reports markup events to an optional writer
    /// and can build a node tree that supports simple path selection.
    /// </summary>
    internal sealed class XmlStreamParser : EmptyBuffers
    {
        /// <summary>
        /// Current state of the machine in ProcessChar. 0 is plain text and 8 follows a finished
        /// tag, comment or declaration, where leading whitespace is gathered; ValidateEndState
        /// accepts only these two states once input ends.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// The two characters handled before the current one, updated at the end of ProcessChar;
        /// states compare them to spot two- and three-character endings such as "?&gt;", "/&gt;",
        /// "--" and "]]&gt;".
        /// </summary>
        private char lastChar = '\0';
        private char previousChar = '\0';
        // collects text content
        private TextBuilder textBuffer = null;
        // collects entity names between '&' and ';'
        private TextBuilder entityBuffer = null;
        // collects delimited content such as tag names and attribute values
        private TextBuilder tokenBuffer = null;
        /// <summary>
        /// Receives the replacement text built by ResolveEntity, which is then appended to the text
        /// run or to the attribute value being collected in tokenBuffer.
        /// </summary>
        private TextBuilder entityValueBuffer = null;
        /// <summary>
        /// When not null, every fed character is also appended here, and HasRawBuffer switches
        /// entity and comment handling to keep references unresolved and to report comments at the
        /// closing '&gt;'.
        /// </summary>
        private TextBuilder rawBuffer = null;
        /// <summary>
        /// Copy of the input fed since the last reset, sliced by GetRawText with node offsets; null
        /// when content caching is off, which makes GetCurrentName and GetCurrentValue return an
        /// empty string.
        /// </summary>
        protected internal TextBuilder captureBuffer = null;
        /// <summary>
        /// Name of the start tag being read, set by StartElementName and emptied by OpenElement
        /// once the element has been reported.
        /// </summary>
        private string currentElementName = null;
        /// <summary>
        /// Name of the attribute whose value is being collected; CompleteAttribute reads it
        /// together with the value in tokenBuffer and then empties it.
        /// </summary>
        private string currentAttributeName = null;
        /// <summary>
        /// When true, element names are resolved against namespace scopes, start tags are recorded
        /// in openElements for the balance check in CloseElement, xmlns attributes become bindings,
        /// and some loose markup throws instead of being tolerated. SetBuildDom(true) forces it on.
        /// </summary>
        private bool trackElements = false;
        /// <summary>
        /// When true, OpenElement creates an XmlNode per element, text is appended to the current
        /// node, and entities are resolved by ResolveEntity.
        /// </summary>
        private bool buildDom = false;
        /// <summary>
        /// Lets state 31 accept extra '-' characters and whitespace between "--" and the closing
        /// '&gt;' of a comment instead of throwing.
        /// </summary>
        private bool htmlComments = false;
        /// <summary>
        /// Names of the open start tags when trackElements is on; CloseElement compares each end
        /// tag with it and ValidateEndState requires none left over.
        /// </summary>
        protected internal ObjectList openElements = null;
        /// <summary>
        /// One slot per open element, pushed as null by StartElementName and filled with a list of
        /// NamespaceBinding only when that element declares a namespace; FindNamespace searches
        /// these slots.
        /// </summary>
        protected internal ObjectList namespaceScopes = null;
        /// <summary>
        /// Bindings declared for the element being opened; OpenElement hands the list to the new
        /// XmlNode and starts a fresh one. After a selection it refers to the selected node's g
        /// list.
        /// </summary>
        protected internal ObjectList declaredNamespaces = null;
        /// <summary>
        /// Resolved QualifiedName objects keyed by qualified name and, when a namespace is known,
        /// also by "qualifiedName:uri", so repeated names are not split and looked up again.
        /// </summary>
        protected internal Hashtable namespaceCache = new Hashtable();
        /// <summary>
        /// When true, every new binding from RegisterNamespace or an xmlns attribute is also added
        /// to declaredNamespaces.
        /// </summary>
        private bool collectNamespaces = true;
        /// <summary>
        /// Path of the last successful selection, either as passed in or, with resolveXPathOnSet,
        /// as returned by the node's u().
        /// </summary>
        private string currentXPath = "";
        /// <summary>
        /// When true, SelectXPathNode stores the node's u() result in currentXPath instead of the
        /// path text the caller gave.
        /// </summary>
        private bool resolveXPathOnSet = true;
        /// <summary>
        /// Attributes gathered for the start tag being read. OpenElement passes the list to the new
        /// node and starts another; after a selection it refers to that node's A list, so
        /// GetAttributeList reads the node.
        /// </summary>
        protected internal ObjectList pendingAttributes = null;
        /// <summary>
        /// Innermost open node while parsing. CloseElement moves it to the parent after each end
        /// tag but stops at a node without a parent, so after a balanced document it is left on the
        /// outermost element.
        /// </summary>
        protected internal XmlNode domCurrent = null;
        /// <summary>
        /// Node chosen by SelectXPathNode; the Get* accessors read from it and relative paths in
        /// FindNode start from it.
        /// </summary>
        protected internal XmlNode xpathContext = null;
        /// <summary>
        /// Extra characters accepted by IsNameChar on top of the built-in ranges.
        /// </summary>
        private string extraNameChars = "";
        /// <summary>
        /// Extra characters treated as whitespace by IsWhitespace.
        /// </summary>
        private string extraWhitespaceChars = "";
        /// <summary>
        /// Bit 1 ignores unknown attribute prefixes and bit 2 unknown element prefixes; the
        /// starting value 3 has both bits set, so unknown prefixes are tolerated by default.
        /// </summary>
        private int prefixFlags = 3;
        /// <summary>
        /// When true, each '\n' in text calls FlushText(3), so text reaches the writer line by line
        /// rather than in one run up to the next tag.
        /// </summary>
        private bool normalizeNewlines = true;
        /// <summary>
        /// Set when a SCRIPT element opens and cleared at its end tag; while set, ProcessTagName
        /// puts start-tag-like text back into the text run.
        /// </summary>
        private bool inScript = false;
        /// <summary>
        /// When true, text keeps its trailing whitespace in FlushText(2), and whitespace after
        /// markup stays part of the next text run instead of being reported separately.
        /// </summary>
        private bool preserveWhitespace = false;
        private bool errorOnEmptyAttr = false;
        /// <summary>
        /// Count of characters fed since the last reset. WriteChar increments it before processing,
        /// so during ProcessChar it equals the 1-based index of the current character.
        /// </summary>
        private int position = 0;
        /// <summary>
        /// Offset of the '&lt;' that began the current tag, set from position on the character
        /// after it; for "&lt;a&gt;" the 'a' is character 2, giving 0.
        /// </summary>
        private int elementStart = 0;
        /// <summary>
        /// Receiver of all Report* calls; null means parsing still runs but nothing is reported.
        /// </summary>
        private ISqlWriter writer = null;
        /// <summary>
        /// When true, base.w() is called after each processed character.
        /// </summary>
        private bool checkPendingException = true;
        /// <summary>
        /// When true, IsNameStartChar also accepts ASCII digits, so tags like "&lt;5x&gt;" are
        /// parsed as elements rather than text.
        /// </summary>
        private bool allowLeadingDigit = false;

        /// <summary>
        /// A target that is not an ISqlWriter leaves writer null and turns every Report method into
        /// a no-op. Content caching starts on because captureBuffer is created before
        /// InitializeBuffers, whose ResetState only empties it.
        /// </summary>
        public XmlStreamParser(object target, object owner) : base(owner)
        {
            writer = target as ISqlWriter;
            captureBuffer = new TextBuilder();
            InitializeBuffers();
        }

        /// <summary>
        /// Handles one option per call, choosing the branch whose name passes property.f. When
        /// property.hG() is true the option's current value is returned with ToString, for example
        /// "True"; otherwise it is set from hW() or hS() and an empty string is returned. Unknown
        /// names go to the base class.
        /// </summary>
        protected internal override string GetPropertyValue(ColumnContext property)
        {
            if (property.f("IgnoreBadAttributePrefixes"))
            {
                if (property.hG())
                {
                    return GetIgnoreBadAttributePrefixes().ToString();
                }
                SetIgnoreBadAttributePrefixes(property.hW());
            }
            else if (property.f("IgnoreBadElementPrefixes"))
            {
                if (property.hG())
                {
                    return GetIgnoreBadElementPrefixes().ToString();
                }
                SetIgnoreBadElementPrefixes(property.hW());
            }
            else if (property.f("CacheContent"))
            {
                if (property.hG())
                {
                    return GetCacheContent().ToString();
                }
                SetCacheContent(property.hW());
            }
            else if (property.f("HTMLComments"))
            {
                if (property.hG())
                {
                    return htmlComments.ToString();
                }
                htmlComments = property.hW();
            }
            else if (property.f("ResolveXPathOnSet"))
            {
                if (property.hG())
                {
                    return resolveXPathOnSet.ToString();
                }
                resolveXPathOnSet = property.hW();
            }
            else if (property.f("CustomNamespace"))
            {
                // Reads back as an empty string; a set registers the "prefix:uri" text through
                // RegisterNamespace.
                if (property.hG())
                {
                    return "";
                }
                RegisterNamespace(property.hS());
            }
            else if (property.f("PreserveWhitespace"))
            {
                if (property.hG())
                {
                    return preserveWhitespace.ToString();
                }
                preserveWhitespace = property.hW();
            }
            else if (property.f("ErrorOnEmptyAttr"))
            {
                if (property.hG())
                {
                    return errorOnEmptyAttr.ToString();
                }
                errorOnEmptyAttr = property.hW();
            }
            else if (property.f("HasXPath") && !property.hG())
            {
                return CanSelectPath(property.hS()).ToString();
            }
            else if (property.f("CheckPendingException"))
            {
                if (property.hG())
                {
                    return checkPendingException.ToString();
                }
                checkPendingException = property.hW();
            }
            else if (property.f("AllowLeadingDigit"))
            {
                if (property.hG())
                {
                    return allowLeadingDigit.ToString();
                }
                allowLeadingDigit = property.hW();
            }
            else
            {
                return base.GetPropertyValue(property);
            }
            return "";
        }

        /// <summary>
        /// Registers a namespace given as "prefix:uri".
        /// </summary>
        public void RegisterNamespace(string definition)
        {
            // The split point is the first colon, so a definition without any colon is ignored and
            // later colons stay in the second part.
            int separator = definition.IndexOf(":");
            if (separator <= -1)
            {
                return;
            }
            string prefix = CertificateEncoder.k(definition, 0, separator);
            string uri = CertificateEncoder.qq(definition, separator + 1);
            NamespaceBinding binding = new NamespaceBinding(uri, prefix);
            if (collectNamespaces)
            {
                declaredNamespaces.Add(binding);
            }
            if (BufferCopier.H(namespaceCache) > 0)
            {
                IEnumerator keys = BufferCopier.w(namespaceCache);
                while (keys.MoveNext())
                {
                    string key = (string)keys.Current;
                    QualifiedName name = (QualifiedName)BufferCopier.Y(namespaceCache, key);
                    if (name.I.Equals(prefix) && name.U.Equals(""))
                    {
                        name.U = uri;
                    }
                }
            }
            else
            {
                // With an empty cache the binding goes into the last scope slot, creating a root
                // slot first when there is none, so it applies to elements parsed afterwards until
                // that slot is popped or ResetState clears the scopes.
                if (namespaceScopes.Y() == 0)
                {
                    namespaceScopes.Add(null);
                }
                int last = namespaceScopes.Y() - 1;
                ObjectList scope = (ObjectList)namespaceScopes.d(last);
                if (scope == null)
                {
                    scope = new ObjectList();
                    namespaceScopes.r(scope, last);
                }
                scope.Add(binding);
            }
        }

        public void SetIgnoreBadAttributePrefixes(bool value)
        {
            // Sets or clears bit 1 only. Starting from 3, passing false gives 3 & -2 = 2, which
            // leaves only the element-prefix bit.
            prefixFlags = value ? prefixFlags | 1 : prefixFlags & -2;
        }

        public bool GetIgnoreBadAttributePrefixes()
        {
            return (prefixFlags & 1) != 0;
        }

        public void SetIgnoreBadElementPrefixes(bool value)
        {
            // Sets or clears bit 2 only. Starting from 3, passing false gives 3 & -3 = 1, which
            // leaves only the attribute-prefix bit.
            prefixFlags = value ? prefixFlags | 2 : prefixFlags & -3;
        }

        public bool GetIgnoreBadElementPrefixes()
        {
            return (prefixFlags & 2) != 0;
        }

        /// <summary>
        /// When true, entity references in text and single-quoted attribute values are copied
        /// unresolved, and comments are reported at their closing '&gt;' rather than at the second
        /// '-'.
        /// </summary>
        public bool HasRawBuffer()
        {
            return rawBuffer != null;
        }

        /// <summary>
        /// Builds all working buffers and lists, then lets ResetState put them into the starting
        /// state; the constructor calls it once.
        /// </summary>
        private void InitializeBuffers()
        {
            textBuffer = new TextBuilder();
            entityBuffer = new TextBuilder(16);
            tokenBuffer = new TextBuilder(16);
            entityValueBuffer = new TextBuilder(16);
            openElements = new ObjectList();
            namespaceScopes = new ObjectList();
            pendingAttributes = new ObjectList();
            declaredNamespaces = new ObjectList();
            ResetState();
        }

        /// <summary>
        /// Returns the machine to text state and drops open elements, scopes, the tree, the
        /// selection and gathered attributes. The remembered characters become ' ', so a first
        /// '&gt;' or '-' cannot pair with a character left from earlier input. captureBuffer and
        /// rawBuffer keep their objects but lose their contents.
        /// </summary>
        private void ResetState()
        {
            state = 0;
            lastChar = ' ';
            previousChar = ' ';
            inScript = false;
            textBuffer.t(0);
            entityBuffer.t(0);
            tokenBuffer.t(0);
            entityValueBuffer.t(0);
            currentElementName = "";
            currentAttributeName = "";
            position = 0;
            elementStart = 0;
            openElements.Clear();
            namespaceScopes.Clear();
            domCurrent = null;
            xpathContext = null;
            pendingAttributes.Clear();
            declaredNamespaces.Clear();
            if (captureBuffer != null)
            {
                captureBuffer.t(0);
            }
            if (rawBuffer != null)
            {
                rawBuffer.t(0);
            }
            j("utf-8");
        }

        public void FeedText(string text)
        {
            FeedChars(text);
        }

        /// <summary>
        /// Public entry to ResetParser; both reset the parser between documents.
        /// </summary>
        public void Reset()
        {
            ResetParser();
        }

        public void SetCacheContent(bool value)
        {
            // Turning caching on replaces any buffer with a new one, so offsets already stored on
            // nodes no longer match its contents; turning it off discards the buffer.
            captureBuffer = value ? new TextBuilder(65536) : null;
        }

        public bool GetCacheContent()
        {
            return captureBuffer != null;
        }

        public ObjectList GetAttributeList()
        {
            // With a selected node, returns that node's A list; otherwise the attributes gathered
            // for the start tag in progress.
            return xpathContext != null ? xpathContext.A : pendingAttributes;
        }

        internal void AddAttribute(string localName, string namespaceUri, string prefix, string value)
        {
            // Adds to the current pendingAttributes list, which is the selected node's own list
            // after a successful selection.
            pendingAttributes.Add(new SecurityToken(localName, namespaceUri, prefix, value));
        }

        public ObjectList GetChildNodes()
        {
            // Returns a new empty list when nothing is selected, so callers always get a list.
            if (xpathContext == null)
            {
                return new ObjectList();
            }
            return xpathContext.B();
        }

        public NamespaceBinding GetNamespaceAt(int index)
        {
            // Throws 202 for an out-of-range index before reading the list.
            CheckNamespaceIndex(index);
            return (NamespaceBinding)declaredNamespaces.M(index);
        }

        internal void CheckNamespaceIndex(int index)
        {
            // Valid indexes run from 0 to one less than declaredNamespaces.Y(); after a selection
            // that list belongs to the selected node.
            if (index < 0 || index >= declaredNamespaces.Y())
            {
                throw new RfcException2(202, "Invalid NamespaceIndex.");
            }
        }

        public ObjectList GetNamespaces()
        {
            return declaredNamespaces;
        }

        public int GetNamespaceCount()
        {
            return declaredNamespaces.Y();
        }

        public void SetNormalizeNewlines(bool value)
        {
            normalizeNewlines = value;
        }

        public void SetBuildDom(bool value)
        {
            // Building a tree needs names resolved and elements tracked, so turning it on also
            // turns on trackElements; turning it off leaves tracking as it was.
            buildDom = value;
            if (value)
            {
                trackElements = true;
            }
        }

        public void SetTrackElements(bool value)
        {
            trackElements = value;
        }

        public void ParseFragment(string text, bool requireDom)
        {
            // Parses a complete text in one call, always resetting first.
            BeginParse(text, requireDom, true);
        }

        /// <summary>
        /// Always turns on tree building and element tracking, feeds the whole text, checks the end
        /// state, then selects "/". That selection throws 210 when no element was built, even if
        /// requireDom is false, because SelectXPathNode requires a tree.
        /// </summary>
        public void BeginParse(string text, bool requireDom, bool reset)
        {
            if (reset)
            {
                ResetParser();
            }
            SetBuildDom(true);
            FeedChars(text);
            ValidateEndState(requireDom);
            ValidateXPath("/");
        }

        public void FeedChars(string text)
        {
            // A null text throws when its Length is read; an empty text feeds nothing.
            int length = text.Length;
            for (int index = 0; index < length; index++)
            {
                WriteChar(text[index]);
            }
        }

        /// <summary>
        /// Clears all parsing state and buffers.
        /// </summary>
        public void ResetParser()
        {
            // FlushText(0) runs first so text still pending reaches the writer before ResetState
            // discards it; the selected path and l(null) are reset afterwards.
            FlushText(0);
            ResetState();
            currentXPath = "";
            l(null);
        }

        internal void ValidateEndState(bool requireDom)
        {
            // FlushText(2) emits text left at the end, with trailing whitespace reported
            // separately. The checks then run in order: unclosed elements (206) when tracking, a
            // missing tree (210) when both buildDom and requireDom are set, and a state other than
            // 0 or 8 (205), for example input ending inside a tag or comment.
            FlushText(2);
            if (trackElements && openElements.Y() > 0)
            {
                throw new RfcException2(206, "Document contains unbalanced elements.");
            }
            if (buildDom && requireDom && domCurrent == null)
            {
                throw new RfcException2(210, "DOM tree unavailable: no XML markup was found in input text.");
            }
            if (state != 0 && state != 8)
            {
                throw new RfcException2(205, "Invalid end state for parser.");
            }
        }

        public string GetCurrentName()
        {
            // Returns an empty string without a selection or with caching off; otherwise the
            // captured input between the selected node's O and Q offsets.
            if (xpathContext == null || captureBuffer == null)
            {
                return "";
            }
            return GetRawText(xpathContext.O, xpathContext.Q);
        }

        public string GetCurrentValue()
        {
            if (xpathContext == null || captureBuffer == null)
            {
                return "";
            }
            // Same guards as GetCurrentName, but slices between the node's azu and X offsets.
            return GetRawText(xpathContext.azu, xpathContext.X);
        }

        public string GetRawText(int start, int end)
        {
            // Offsets are character counts from the last reset, matching captureBuffer only when
            // caching stayed on since that reset.
            return CertificateEncoder.H(captureBuffer, start, end);
        }

        public string GetNodeName()
        {
            return xpathContext == null ? "" : xpathContext.d();
        }

        public string GetNodeValue()
        {
            return xpathContext == null ? "" : xpathContext.w();
        }

        public string GetParentNodeName()
        {
            if (xpathContext == null || xpathContext.I() == null)
            {
                return "";
            }
            return xpathContext.I().d();
        }

        public int GetNodeType()
        {
            return xpathContext == null ? 0 : xpathContext.c();
        }

        public string GetNodePrefix()
        {
            return xpathContext == null ? "" : xpathContext.s();
        }

        public string GetNodeNamespace()
        {
            return xpathContext == null ? "" : xpathContext.U.H();
        }

        public string GetXPath()
        {
            return currentXPath;
        }

        public bool CanSelectPath(string path)
        {
            // Null, empty and "." give false, as does a missing tree, so unlike SelectXPathNode
            // this never throws 210 and never changes the selection.
            if (path == null || path.Equals("") || path.Equals("."))
            {
                return false;
            }
            if (domCurrent == null)
            {
                return false;
            }
            return FindNode(path) != null;
        }

        public XmlNode FindNode(string path)
        {
            // A leading '/' marks the path absolute and starts at domCurrent; a relative path
            // starts at the selected node if there is one, else at domCurrent. The rest is split
            // on '/' by PathTokenizer and passed to node.k with the absolute flag; when tokens.d()
            // is false the starting node itself is returned.
            bool absolute = false;
            if (path.StartsWith("/"))
            {
                absolute = true;
                path = CertificateEncoder.qq(path, 1);
            }
            XmlNode node = (!absolute && xpathContext != null) ? xpathContext : domCurrent;
            PathTokenizer tokens = new PathTokenizer(path, "/");
            if (tokens.d() && node != null)
            {
                node = node.k(tokens, absolute);
            }
            return node;
        }

        public void ValidateXPath(string path)
        {
            // Null, empty and "." are silent no-ops; any other path that selects nothing throws
            // 207.
            if (path == null || path.Equals("") || path.Equals("."))
            {
                return;
            }
            if (!SelectXPathNode(path))
            {
                throw new RfcException2(207, "Invalid XPath.");
            }
        }

        public bool SelectXPathNode(string path)
        {
            // On success the node becomes xpathContext and pendingAttributes and
            // declaredNamespaces are rebound to its A and g lists, so the attribute and namespace
            // accessors describe it. On failure the previous selection and currentXPath stay
            // unchanged and false is returned.
            if (path == null || path.Equals("") || path.Equals("."))
            {
                return false;
            }
            // A tree is needed for any real path, so its absence is an error here rather than a
            // false result.
            if (domCurrent == null)
            {
                throw new RfcException2(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
            }
            XmlNode node = FindNode(path);
            if (node != null)
            {
                xpathContext = node;
                pendingAttributes = xpathContext.A;
                declaredNamespaces = xpathContext.g;
                if (resolveXPathOnSet)
                {
                    path = node.u();
                }
                currentXPath = path;
            }
            return node != null;
        }

        protected internal bool IsWhitespace(char value)
        {
            // Space, tab, line feed, carriage return and form feed, plus any character in
            // extraWhitespaceChars.
            return value == ' ' || value == '\t' || value == '\n' || value == '\r' || value == '\f' || extraWhitespaceChars.IndexOf(value) != -1;
        }

        protected internal bool IsNameChar(char value)
        {
            // Accepts every name-start character, plus '-', '.', ASCII digits, the listed code
            // points and ranges, and any character in extraNameChars.
            return IsNameStartChar(value) || value == '-' || value == '.' || (value >= '0' && value <= '9') || value == 183 ||
                   (value >= 768 && value <= 879) || (value >= 8255 && value <= 8256) || extraNameChars.IndexOf(value) != -1;
        }

        protected internal bool IsNameStartChar(char value)
        {
            // ':' counts as a name character, so a prefixed name such as "p:item" is read whole
            // and split into prefix and local name during resolution.
            if (value == ':' || (value >= 'A' && value <= 'Z') || value == '_' || (value >= 'a' && value <= 'z') ||
                (value >= 192 && value <= 214) || (value >= 216 && value <= 246) || (value >= 248 && value <= 767) ||
                (value >= 880 && value <= 893) || (value >= 895 && value <= 8191) || (value >= 8204 && value <= 8205) ||
                (value >= 8304 && value <= 8591) || (value >= 11264 && value <= 12271) || (value >= 12289 && value <= 55295) ||
                (value >= 63744 && value <= 64975) || (value >= 65008 && value <= 65533))
            {
                return true;
            }
            // Digits count only when allowLeadingDigit is set; otherwise "<5" fails in
            // ProcessTagStart and the '<' stays as text.
            return allowLeadingDigit && value >= '0' && value <= '9';
        }

        private void AppendText(char value)
        {
            textBuffer.mC(value);
        }

        private void AppendText(string value)
        {
            textBuffer.mC(value);
        }

        /// <summary>
        /// Reports the collected text. Mode 0 reports all of it, 1 reports it as whitespace,
        /// 2 splits off trailing whitespace, 3 reports up to trailing whitespace and keeps the rest.
        /// </summary>
        private void FlushText(int mode)
        {
            // With nothing collected, no mode reports anything, and mode 3 does not replace the
            // buffer.
            if (textBuffer.Y() == 0)
            {
                return;
            }
            string text;
            int end;
            switch (mode)
            {
                // Mode 0 reports the whole run as characters and, with a tree being built, also
                // passes it to the current node's U.
                case 0:
                    text = textBuffer.H();
                    ReportCharacters(text);
                    if (buildDom && domCurrent != null)
                    {
                        domCurrent.U.mC(text);
                    }
                    break;
                // Mode 1 reports the whole run as whitespace, used for whitespace after markup.
                case 1:
                    ReportWhitespace(textBuffer.H());
                    break;
                // Mode 2 moves end back over trailing whitespace. For "ab  " end goes from 4 to 2,
                // so "ab" is reported as characters and "  " as whitespace; a run of only
                // whitespace is reported entirely as whitespace.
                case 2:
                    end = textBuffer.Y();
                    while (end > 0 && IsWhitespace(CertificateEncoder.z(textBuffer, end - 1)))
                    {
                        end--;
                    }
                    // Preserving whitespace moves end back to the full length, so the whole run,
                    // trailing whitespace included, is reported as characters.
                    if (preserveWhitespace)
                    {
                        end = textBuffer.Y();
                    }
                    if (end > 0)
                    {
                        text = CertificateEncoder.H(textBuffer, 0, end);
                        ReportCharacters(text);
                        if (buildDom && domCurrent != null)
                        {
                            domCurrent.U.mC(text);
                        }
                    }
                    if (end < textBuffer.Y())
                    {
                        ReportWhitespace(CertificateEncoder.qi(textBuffer, end));
                    }
                    break;
                // Mode 3 reports the text before trailing whitespace and keeps the whitespace as a
                // new buffer. For "line  \n" "line" is reported and "  \n" starts the next run. It
                // ignores preserveWhitespace and returns before the buffer is emptied.
                case 3:
                    end = textBuffer.Y();
                    while (end > 0 && IsWhitespace(CertificateEncoder.z(textBuffer, end - 1)))
                    {
                        end--;
                    }
                    if (end > 0)
                    {
                        text = CertificateEncoder.H(textBuffer, 0, end);
                        ReportCharacters(text);
                        if (buildDom && domCurrent != null)
                        {
                            domCurrent.U.mC(text);
                        }
                    }
                    textBuffer = new TextBuilder(CertificateEncoder.qi(textBuffer, end));
                    return;
            }
            textBuffer.t(0);
        }

        /// <summary>
        /// Pending text is flushed first so text before the reference is reported separately.
        /// Replacements are made only while building a tree: the five named entities and numeric
        /// references in "#x" hex or "#" decimal form. A numeric parse that fails is swallowed and
        /// leaves the replacement empty.
        /// </summary>
        private void ResolveEntity(char terminator)
        {
            FlushText(0);
            entityValueBuffer.t(0);
            string name = entityBuffer.H();
            if (buildDom)
            {
                if (name.Equals("lt"))
                {
                    entityValueBuffer.mC("<");
                }
                else if (name.Equals("gt"))
                {
                    entityValueBuffer.mC(">");
                }
                else if (name.Equals("amp"))
                {
                    entityValueBuffer.mC("&");
                }
                else if (name.Equals("apos"))
                {
                    entityValueBuffer.mC("'");
                }
                else if (name.Equals("quot"))
                {
                    entityValueBuffer.mC("\"");
                }
                else if (name.StartsWith("#"))
                {
                    try
                    {
                        char value;
                        if (name.StartsWith("#x"))
                        {
                            value = (char)CertificateEncoder.vX(CertificateEncoder.qq(name, 2));
                        }
                        else
                        {
                            value = (char)int.Parse(CertificateEncoder.qq(name, 1));
                        }
                        entityValueBuffer.mC(value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // unknown entities are kept as written
            if (entityValueBuffer.Y() == 0)
            {
                // An empty replacement means the reference is kept as written. "&nbsp;" stays
                // "&nbsp;", while "&foo" ended by a space gives "&foo" without a ';'.
                entityValueBuffer.mC('&');
                entityValueBuffer.mC(name);
                if (terminator == ';')
                {
                    entityValueBuffer.mC(terminator);
                }
            }
            // The writer may change the replacement through ReportEntityReference, and its version
            // is what the caller appends afterwards.
            ReportEntityReference(name, entityValueBuffer);
            entityBuffer.t(0);
        }

        /// <summary>
        /// Text before the tag is flushed, then a null scope slot is pushed for this element before
        /// its attributes are read, so xmlns attributes declared on it land in its own slot. With
        /// tracking, the name is passed to openElements.g.
        /// </summary>
        private void StartElementName()
        {
            FlushText(0);
            currentElementName = tokenBuffer.H();
            tokenBuffer.t(0);
            currentAttributeName = "";
            PushNamespaceScope();
            if (trackElements)
            {
                openElements.g(currentElementName);
            }
        }

        private void EndAttributeName()
        {
            // The collected name is moved out of tokenBuffer so the same buffer can collect the
            // value.
            currentAttributeName = tokenBuffer.H();
            tokenBuffer.t(0);
        }

        private void CompleteAttribute()
        {
            // Only with tracking does an attribute starting with "xmlns" become a binding: "xmlns"
            // gives prefix "" and "xmlns:p" gives "p". The binding goes into declaredNamespaces,
            // the element's scope slot and the writer, but not into pendingAttributes.
            if (trackElements && currentAttributeName.StartsWith("xmlns"))
            {
                string prefix = "";
                int separator = currentAttributeName.IndexOf(":");
                if (separator > 0)
                {
                    prefix = CertificateEncoder.qq(currentAttributeName, separator + 1);
                }
                string uri = tokenBuffer.H();
                NamespaceBinding binding = new NamespaceBinding(uri, prefix);
                if (collectNamespaces)
                {
                    declaredNamespaces.Add(binding);
                }
                AddScopedNamespace(binding);
                ReportNamespace(prefix, uri);
            }
            else
            {
                QualifiedName name;
                try
                {
                    // Other attributes get their prefix resolved. A 202 thrown while resolving is
                    // rethrown unless attribute prefixes are ignored, in which case a
                    // QualifiedName is built from the raw name.
                    name = ResolveAttributeName(currentAttributeName);
                }
                catch (RfcException2)
                {
                    if (!GetIgnoreBadAttributePrefixes())
                    {
                        throw;
                    }
                    name = new QualifiedName(currentAttributeName);
                }
                AddAttribute(name.e, name.U, name.I, tokenBuffer.H());
            }
            currentAttributeName = "";
            tokenBuffer.t(0);
        }

        private void EmitEmptyElement()
        {
            // Serves "<br/>" and "<a x='1'/>" alike. tokenBuffer is refilled with the element name
            // because CloseElement reads the end-tag name from it; the element is then opened and
            // closed at once with isEmpty true.
            tokenBuffer.t(0);
            tokenBuffer.mC(currentElementName);
            OpenElement(emptyElement);
            CloseElement(emptyElement);
        }

        private void OpenElement(bool isEmpty)
        {
            QualifiedName name;
            if (trackElements)
            {
                // Names are resolved here, after all attributes, so an xmlns declared on the same
                // tag already applies to the element's own name.
                name = ResolveElementName(currentElementName);
            }
            else
            {
                name = new QualifiedName(currentElementName);
            }
            // Starting an element whose six-character name matches "SCRIPT" through qr turns on
            // inScript, after which ProcessTagName treats start-tag text as plain text until the
            // matching end tag.
            if (currentElementName.Length == 6 && CertificateEncoder.qr(currentElementName, "SCRIPT"))
            {
                inScript = true;
            }
            ReportStartElement(name.U, name.e, currentElementName, isEmpty);
            if (buildDom)
            {
                // The new node gets the current node as parent, the gathered attributes and
                // bindings, and the tag's start and current positions. declaredNamespaces is then
                // replaced so the node keeps its own list.
                domCurrent = new XmlNode(domCurrent, name, pendingAttributes, declaredNamespaces, elementStart, position);
                declaredNamespaces = new ObjectList();
            }
            // Replaced even without a tree, so the next start tag begins with no attributes.
            pendingAttributes = new ObjectList();
            currentElementName = "";
        }

        private void CloseElement(bool isEmpty)
        {
            // The end-tag name is read from tokenBuffer, where state 13 or EmitEmptyElement placed
            // it.
            FlushText(0);
            string elementName = tokenBuffer.H();
            QualifiedName name;
            if (trackElements)
            {
                name = ResolveElementName(elementName);
            }
            else
            {
                name = new QualifiedName(elementName);
            }
            if (inScript && CertificateEncoder.qr(elementName, "SCRIPT"))
            {
                inScript = false;
            }
            ReportElementEnd(name.U, name.e, elementName, isEmpty);
            // Q becomes the current position, just past the end tag's '>'. For "<a></a>" the '>'
            // is character 7, so Q is 7 and elementStart, the offset of "</", is 3. Empty elements
            // take X from azu, others from elementStart. The node is passed to its parent's l and
            // domCurrent moves to that parent; a node without a parent stays current.
            if (buildDom && domCurrent != null)
            {
                domCurrent.Q = position;
                if (isEmpty)
                {
                    domCurrent.X = domCurrent.azu;
                }
                else
                {
                    domCurrent.X = elementStart;
                }
                if (domCurrent.I() != null)
                {
                    domCurrent.I().l(domCurrent);
                    domCurrent = domCurrent.I();
                }
            }
            // With tracking, the end name must equal openElements.v(), otherwise 201 is thrown.
            // Bindings in the element's scope slot are reported through ReportEndElement by their
            // j() before the slot is popped.
            if (trackElements)
            {
                if (openElements.w() || !elementName.Equals(openElements.v()))
                {
                    throw new RfcException2(201, "Unbalanced element tag: " + elementName);
                }
                openElements.x(openElements.Y() - 1);
                ObjectList scope = (ObjectList)namespaceScopes.d(namespaceScopes.Y() - 1);
                if (scope != null)
                {
                    for (int index = 0; index < scope.Y(); index++)
                    {
                        NamespaceBinding binding = (NamespaceBinding)scope.d(index);
                        ReportEndElement(binding.j());
                    }
                }
            }
            // Runs with or without tracking, pairing with the slot that StartElementName pushed.
            PopNamespaceScope();
            tokenBuffer.t(0);
        }

        private void EmitComment()
        {
            // Pending text is flushed first so the comment is reported in document order.
            FlushText(0);
            ReportCommentText(tokenBuffer.H());
            tokenBuffer.t(0);
        }

        /// <summary>
        /// Handles every "&lt;?name ...?&gt;". Text after the first space is matched with
        /// attributePattern; each pair is added to pendingAttributes only for the duration of the
        /// writer call, and an "encoding" value, compared through qr, is passed to j.
        /// </summary>
        private void EmitXmlDeclaration()
        {
            FlushText(0);
            string declaration = tokenBuffer.H();
            int separator = declaration.IndexOf(" ");
            if (separator > -1)
            {
                string attributes = CertificateEncoder.qq(declaration, separator + 1);
                KeyDataReader match = attributePattern.g(attributes);
                if (match.d())
                {
                    do
                    {
                        string name = match.d(1);
                        string value = match.d(3);
                        if (CertificateEncoder.qr(name, "encoding"))
                        {
                            j(value);
                        }
                        pendingAttributes.Add(new SecurityToken(name, "", "", value));
                    }
                    while (match.k());
                }
            }
            ReportXmlDeclaration(declaration);
            // The pairs are cleared so they do not become attributes of the next element.
            pendingAttributes.Clear();
            tokenBuffer.t(0);
        }

        private void EmitDocType()
        {
            FlushText(0);
            // The whole collected declaration text, without "<!" and the final '>', goes to the
            // writer in one call.
            ReportDocType(tokenBuffer.H());
            tokenBuffer.t(0);
        }

        private void EmitMarkedSection()
        {
            // For "<![KEYWORD[content]]>" the keyword collected in state 25 and the content
            // collected in state 24 go to the writer as a pair.
            ReportProcessingInstruction(tokenBuffer.H().Trim(), textBuffer.H());
            // Content is added to the current node's text only for this exact untrimmed keyword;
            // other sections reach the writer only.
            if (buildDom && tokenBuffer.H().Equals("EVDEFEN") && domCurrent != null)
            {
                domCurrent.U.mC(textBuffer);
            }
            tokenBuffer.t(0);
            textBuffer.t(0);
        }

        private QualifiedName ResolveElementName(string qualifiedName)
        {
            // A cached name is checked against the current scopes because the same prefix may be
            // bound to another namespace elsewhere; a different uri fetches or creates the entry
            // for that uri.
            QualifiedName name = FindCachedName(qualifiedName);
            if (name != null)
            {
                string uri = LookupElementNamespace(name.I);
                if (uri != name.U)
                {
                    name = GetOrAddQualifiedName(qualifiedName, name.I, name.e, uri);
                }
            }
            else
            {
                // An uncached name is split at its first colon; without a colon, or with a colon
                // in first place, the prefix is empty and the default namespace applies.
                int separator = qualifiedName.IndexOf(':');
                string localName = CertificateEncoder.qq(qualifiedName, separator + 1);
                string prefix = "";
                if (separator > 0)
                {
                    prefix = CertificateEncoder.k(qualifiedName, 0, separator);
                }
                string uri = LookupElementNamespace(prefix);
                name = GetOrAddQualifiedName(qualifiedName, prefix, localName, uri);
            }
            return name;
        }

        private string LookupElementNamespace(string prefix)
        {
            NamespaceBinding binding = FindNamespace(prefix);
            if (binding == null)
            {
                if (prefix == null || prefix.Length == 0)
                {
                    return "";
                }
                RfcException2 error = new RfcException2(202, "Unknown element prefix (can't find namespace).");
                if (!GetIgnoreBadElementPrefixes())
                {
                    throw error;
                }
                I(error);
                return "";
            }
            return binding.o();
        }

        private string LookupAttributeNamespace(string prefix)
        {
            // Unprefixed attributes never take the default namespace, so an empty prefix gives ""
            // without a lookup.
            if (prefix == null || prefix.Length == 0)
            {
                return "";
            }
            NamespaceBinding binding = FindNamespace(prefix);
            if (binding == null)
            {
                RfcException2 error = new RfcException2(203, "Unknown attribute prefix (can't find namespace).");
                if (!GetIgnoreBadAttributePrefixes())
                {
                    throw error;
                }
                I(error);
                return "";
            }
            return binding.o();
        }

        private QualifiedName FindCachedName(string qualifiedName)
        {
            // Looks the name up in namespaceCache; a null result means the name has not been
            // resolved yet.
            return (QualifiedName)BufferCopier.Y(namespaceCache, qualifiedName);
        }

        internal QualifiedName GetOrAddQualifiedName(string qualifiedName, string prefix, string localName, string namespaceUri)
        {
            // Names with a namespace are keyed as "qualifiedName:uri". For "p:item" in "urn:x" the
            // key is "p:item:urn:x", and a newly created entry is also stored under "p:item" so
            // FindCachedName finds it by the plain name.
            string key = qualifiedName;
            if (namespaceUri != null && namespaceUri.Length > 0)
            {
                key = key + ":" + namespaceUri;
            }
            QualifiedName name = (QualifiedName)BufferCopier.Y(namespaceCache, key);
            if (name == null)
            {
                name = new QualifiedName(prefix, localName, namespaceUri, qualifiedName);
                BufferCopier.p(namespaceCache, key, name);
                if (namespaceUri != null && namespaceUri.Length > 0)
                {
                    BufferCopier.p(namespaceCache, qualifiedName, name);
                }
            }
            return name;
        }

        private void PopNamespaceScope()
        {
            // Does nothing when no slot exists, which can happen for an end tag with no matching
            // start tag when tracking is off.
            if (namespaceScopes.Y() > 0)
            {
                namespaceScopes.x(namespaceScopes.Y() - 1);
            }
        }

        private void PushNamespaceScope()
        {
            // A null slot costs nothing until the element declares a namespace through
            // AddScopedNamespace.
            namespaceScopes.Add(null);
        }

        private void AddScopedNamespace(NamespaceBinding binding)
        {
            // Writes into the slot pushed by StartElementName for the element being read,
            // replacing a null slot with a new list on its first binding.
            int last = namespaceScopes.Y() - 1;
            ObjectList scope = (ObjectList)namespaceScopes.d(last);
            if (scope == null)
            {
                scope = new ObjectList();
                namespaceScopes.r(scope, last);
            }
            scope.Add(binding);
        }

        private NamespaceBinding FindNamespace(string prefix)
        {
            // A null prefix is treated as "", so default-namespace bindings match both.
            prefix = prefix == null ? "" : prefix;
            // Slots are searched from index Y() - 1 down to 0 and the first binding whose j()
            // equals the prefix wins, so a binding in a later slot shadows an earlier one with the
            // same prefix.
            for (int level = namespaceScopes.Y() - 1; level >= 0; level--)
            {
                ObjectList scope = (ObjectList)namespaceScopes.d(level);
                if (scope == null)
                {
                    continue;
                }
                for (int index = 0; index < scope.Y(); index++)
                {
                    NamespaceBinding binding = (NamespaceBinding)scope.d(index);
                    if (prefix.Equals(binding.j()))
                    {
                        return binding;
                    }
                }
            }
            return null;
        }

        private QualifiedName ResolveAttributeName(string qualifiedName)
        {
            QualifiedName name = FindCachedName(qualifiedName);
            if (name != null)
            {
                // The "xml" prefix always maps to the fixed XML namespace URI without any
                // declaration; other prefixes are looked up again in the current scopes.
                string uri = "xml".Equals(name.I) ? "http://www.w3.org/XML/1998/namespace" : LookupAttributeNamespace(name.I);
                if (uri != name.U)
                {
                    name = GetOrAddQualifiedName(qualifiedName, name.I, name.e, uri);
                }
            }
            else
            {
                string localName = qualifiedName;
                string prefix = "";
                string uri;
                int separator = qualifiedName.IndexOf(':');
                if (separator > 0)
                {
                    prefix = CertificateEncoder.k(qualifiedName, 0, separator);
                    localName = CertificateEncoder.qq(qualifiedName, separator + 1);
                }
                // Same fixed mapping for "xml" when the name is resolved for the first time.
                if (prefix.Equals("xml"))
                {
                    uri = "http://www.w3.org/XML/1998/namespace";
                }
                else
                {
                    uri = LookupAttributeNamespace(prefix);
                }
                name = GetOrAddQualifiedName(qualifiedName, prefix, localName, uri);
            }
            return name;
        }

        /// <summary>
        /// Feeds a single character to the parser.
        /// </summary>
        protected internal void WriteChar(char value)
        {
            // Capturing and counting come before ProcessChar, so any offset recorded while this
            // character is processed already includes it.
            if (captureBuffer != null)
            {
                captureBuffer.mC(value);
            }
            if (rawBuffer != null)
            {
                rawBuffer.mC(value);
            }
            position++;
            ProcessChar(value);
        }

        private void ProcessChar(char value)
        {
            // Several branches switch state and call ProcessChar again with the same character.
            // Where such a branch returns straight away, only the inner call updates lastChar,
            // previousChar and the base.w() check.
            switch (state)
            {
                // State 8 gathers whitespace after markup. At the first other character the
                // whitespace is reported with FlushText(1) if that character is '<' or whitespace
                // is not preserved; otherwise it stays as leading text. With preserveWhitespace,
                // "<a>  b" yields the single text "  b".
                case 8:
                    if (IsWhitespace(value))
                    {
                        AppendText(value);
                        break;
                    }
                    if (value == '<' || !preserveWhitespace)
                    {
                        FlushText(1);
                    }
                    state = 0;
                    ProcessTextChar(value);
                    break;
                case 0:
                    ProcessTextChar(value);
                    break;
                // Entity in text. Name characters and '#' extend the name and the first other
                // character ends it. A ';' is consumed; any other terminator is processed again as
                // text.
                case 14:
                    // entity reference in text
                    if (IsNameChar(value) || value == '#')
                    {
                        entityBuffer.mC(value);
                        break;
                    }
                    // Without rawBuffer the reference is resolved and its replacement joins the
                    // text; with rawBuffer the name and terminator are copied instead.
                    if (!HasRawBuffer())
                    {
                        ResolveEntity(value);
                        AppendText(entityValueBuffer.H());
                        if (entityValueBuffer.Y() > 0 && IsWhitespace(entityValueBuffer.w(entityValueBuffer.Y() - 1)))
                        {
                            FlushText(0);
                        }
                    }
                    else
                    {
                        AppendText(entityBuffer.H());
                        AppendText(value);
                        entityBuffer.t(0);
                    }
                    state = 0;
                    if (value != ';')
                    {
                        ProcessChar(value);
                        return;
                    }
                    break;
                // Entity in an unquoted attribute value: resolved into tokenBuffer, then back to
                // state 7; a terminator other than ';' is processed again as part of the value.
                case 15:
                    // entity reference in an unquoted attribute value
                    if (IsNameChar(value) || value == '#')
                    {
                        entityBuffer.mC(value);
                        break;
                    }
                    ResolveEntity(value);
                    tokenBuffer.mC(entityValueBuffer.H());
                    state = 7;
                    if (value != ';')
                    {
                        ProcessChar(value);
                        return;
                    }
                    break;
                // Entity in a single-quoted value. It is resolved only without rawBuffer;
                // otherwise '&', the name and the terminator are copied literally, so "&x;" stays
                // "&x;". It then returns to state 11.
                case 16:
                    // entity reference in a single-quoted attribute value
                    if (IsNameChar(value) || value == '#')
                    {
                        entityBuffer.mC(value);
                        break;
                    }
                    if (!HasRawBuffer())
                    {
                        ResolveEntity(value);
                        tokenBuffer.mC(entityValueBuffer.H());
                    }
                    else
                    {
                        tokenBuffer.mC("&");
                        tokenBuffer.mC(entityBuffer.H());
                        tokenBuffer.mC(value);
                        entityBuffer.t(0);
                    }
                    state = 11;
                    if (value != ';')
                    {
                        ProcessChar(value);
                        return;
                    }
                    break;
                // Entity in a double-quoted value: always resolved into tokenBuffer, then back to
                // state 12.
                case 17:
                    // entity reference in a double-quoted attribute value
                    if (IsNameChar(value) || value == '#')
                    {
                        entityBuffer.mC(value);
                        break;
                    }
                    ResolveEntity(value);
                    tokenBuffer.mC(entityValueBuffer.H());
                    state = 12;
                    if (value != ';')
                    {
                        ProcessChar(value);
                        return;
                    }
                    break;
                // Collects everything after "<?" up to "?>". The '?' was already appended when the
                // '>' arrives, so it is dropped from tokenBuffer before EmitXmlDeclaration.
                case 21:
                    // "<?" ... "?>"
                    if (value == '>' && lastChar == '?')
                    {
                        if (tokenBuffer.Y() > 0)
                        {
                            tokenBuffer.t(tokenBuffer.Y() - 1);
                        }
                        EmitXmlDeclaration();
                        state = 8;
                        break;
                    }
                    tokenBuffer.mC(value);
                    break;
                // After "<!-": a second '-' empties tokenBuffer and starts comment text. Any other
                // character turns the markup into a declaration handled by state 23, keeping the
                // '-'. State 31 also comes here when htmlComments accepts an extra '-'.
                case 19:
                    if (value == '-')
                    {
                        tokenBuffer.t(0);
                        state = 20;
                        break;
                    }
                    state = 23;
                    tokenBuffer.mC(value);
                    break;
                // Comment text runs until a '-', which may start the closing "--".
                case 20:
                    // comment text
                    if (value == '-')
                    {
                        state = 30;
                        break;
                    }
                    tokenBuffer.mC(value);
                    break;
                // A lone '-' inside a comment is put back: lastChar, which is that '-', and the
                // current character are appended, so "a-b" is kept as "a-b". A second '-' ends the
                // text, and the comment is reported now unless rawBuffer exists.
                case 30:
                    if (value == '-')
                    {
                        if (!HasRawBuffer())
                        {
                            EmitComment();
                        }
                        state = 31;
                        break;
                    }
                    tokenBuffer.mC(lastChar);
                    tokenBuffer.mC(value);
                    state = 20;
                    break;
                // In strict mode only '>' may follow "--", otherwise 204 is thrown; with
                // htmlComments, whitespace is skipped and a further '-' goes back to state 19.
                case 31:
                    // after "--"
                    if (htmlComments)
                    {
                        if (value == '-')
                        {
                            state = 19;
                            break;
                        }
                        if (char.IsWhiteSpace(value))
                        {
                            break;
                        }
                    }
                    if (value != '>')
                    {
                        throw new RfcException2(204, "Invalid XML: extra characters in comment declaration.");
                    }
                    // With rawBuffer the comment was not reported at "--", so it is reported here
                    // at the final '>'.
                    if (HasRawBuffer())
                    {
                        EmitComment();
                    }
                    state = 8;
                    break;
                // Reads the keyword after "<![" until the '[' that opens the content. A "]>" met
                // before any '[' ends the section with only a keyword.
                case 25:
                    // "<![" section keyword
                    if (value == '[')
                    {
                        state = 24;
                        break;
                    }
                    if (value == '>' && lastChar == ']')
                    {
                        tokenBuffer.t(tokenBuffer.Y() - 1);
                        EmitMarkedSection();
                        state = 0;
                    }
                    else
                    {
                        tokenBuffer.mC(value);
                    }
                    break;
                // The end "]]>" is found by checking the current '>' together with lastChar and
                // previousChar; both ']' are already in textBuffer when it is seen.
                case 24:
                    // marked section content up to "]]>"
                    if (value == '>' && lastChar == ']' && previousChar == ']')
                    {
                        textBuffer.t(textBuffer.Y() - 2);
                        EmitMarkedSection();
                        state = 0;
                        break;
                    }
                    textBuffer.mC(value);
                    break;
                // After "<!": '[' starts a marked section, '-' a comment, '>' closes an empty
                // "<!>" without reporting it, and anything else starts a declaration.
                case 22:
                    // after "<!"
                    if (value == '[')
                    {
                        state = 25;
                        break;
                    }
                    if (value == '-')
                    {
                        tokenBuffer.mC(value);
                        state = 19;
                        break;
                    }
                    if (value == '>')
                    {
                        state = 8;
                        break;
                    }
                    state = 23;
                    tokenBuffer.mC(value);
                    break;
                // Declaration body. '[', '"' and '\'' switch to states 28, 27 and 26 so a '>'
                // inside them does not end it; in "<!DOCTYPE a [<!ENTITY x 'y'>]>" only the final
                // '>' ends the declaration.
                case 23:
                    // document type declaration
                    if (value == '>')
                    {
                        state = 8;
                        EmitDocType();
                        break;
                    }
                    if (value == '[')
                    {
                        state = 28;
                    }
                    else if (value == '"')
                    {
                        state = 27;
                    }
                    else if (value == '\'')
                    {
                        state = 26;
                    }
                    tokenBuffer.mC(value);
                    break;
                // Internal subset: everything is kept until ']', which returns to state 23.
                case 28:
                    if (value == ']')
                    {
                        state = 23;
                    }
                    tokenBuffer.mC(value);
                    break;
                // Single-quoted part of a declaration, kept until the closing quote.
                case 26:
                    if (value == '\'')
                    {
                        state = 23;
                    }
                    tokenBuffer.mC(value);
                    break;
                // Double-quoted part of a declaration, kept until the closing quote.
                case 27:
                    if (value == '"')
                    {
                        state = 23;
                    }
                    tokenBuffer.mC(value);
                    break;
                // First character after '<'; a false result means it was processed again in
                // another state, so this call must not update the remembered characters.
                case 2:
                    if (!ProcessTagStart(value))
                    {
                        return;
                    }
                    break;
                // Tag name characters; a false result means the character was processed again as
                // text.
                case 1:
                    if (!ProcessTagName(value))
                    {
                        return;
                    }
                    break;
                // Inside a start tag: whitespace and '/' are skipped. '>' ends the tag, as an
                // empty element when the previous character was '/', so "<a />" is empty. Any
                // other character starts an attribute name.
                case 3:
                    // inside a start tag, before an attribute
                    if (IsWhitespace(value) || value == '/')
                    {
                        break;
                    }
                    if (value == '>')
                    {
                        if (lastChar == '/')
                        {
                            EmitEmptyElement();
                        }
                        else
                        {
                            OpenElement(nonEmptyElement);
                        }
                        state = 8;
                        break;
                    }
                    tokenBuffer.mC(value);
                    state = 4;
                    break;
                // Attribute name. Whitespace moves to state 5 to wait for '='. '=' moves to state
                // 6. '>' or '/' completes the attribute without a value, so "<a b>" gives
                // attribute b with an empty value.
                case 4:
                    // attribute name
                    if (IsWhitespace(value) || value == '>' || value == '=' || value == '/')
                    {
                        EndAttributeName();
                        if (IsWhitespace(value))
                        {
                            state = 5;
                            break;
                        }
                        if (value != '=')
                        {
                            CompleteAttribute();
                        }
                        if (value == '>')
                        {
                            if (lastChar == '/')
                            {
                                EmitEmptyElement();
                            }
                            else
                            {
                                OpenElement(nonEmptyElement);
                            }
                            state = 8;
                            break;
                        }
                        state = value == '=' ? 6 : 3;
                    }
                    else
                    {
                        tokenBuffer.mC(value);
                    }
                    break;
                // After an attribute name and whitespace: '=' still leads to the value, '>' closes
                // the tag, and any other character completes the previous attribute without a
                // value and starts a new name.
                case 5:
                    // after an attribute name
                    if (IsWhitespace(value))
                    {
                        break;
                    }
                    switch (value)
                    {
                        case '>':
                            CompleteAttribute();
                            if (lastChar == '/')
                            {
                                EmitEmptyElement();
                            }
                            else
                            {
                                OpenElement(nonEmptyElement);
                            }
                            state = 8;
                            break;
                        case '=':
                            state = 6;
                            break;
                        default:
                            CompleteAttribute();
                            tokenBuffer.mC(value);
                            state = 4;
                            break;
                    }
                    break;
                // After '=': quotes choose states 11 and 12, '&' starts an entity, and any other
                // character starts an unquoted value.
                case 6:
                    // after "="
                    if (IsWhitespace(value))
                    {
                        break;
                    }
                    switch (value)
                    {
                        // A '>' straight after '=' throws 204 with tracking; otherwise the
                        // attribute is kept with an empty value.
                        case '>':
                            if (trackElements)
                            {
                                throw new RfcException2(204, "Invalid XML markup.");
                            }
                            CompleteAttribute();
                            if (lastChar == '/')
                            {
                                EmitEmptyElement();
                            }
                            else
                            {
                                OpenElement(nonEmptyElement);
                            }
                            state = 8;
                            break;
                        case '\'':
                            state = 11;
                            break;
                        case '"':
                            state = 12;
                            break;
                        case '&':
                            entityBuffer.t(0);
                            state = 15;
                            break;
                        default:
                            tokenBuffer.mC(value);
                            state = 7;
                            break;
                    }
                    break;
                // Unquoted value, ended by whitespace or '>'. When '>' follows '/', the '/'
                // collected into tokenBuffer belongs to the empty-tag ending and tokenBuffer is
                // shortened before the attribute is completed.
                case 7:
                    // unquoted attribute value
                    if (value == '&')
                    {
                        entityBuffer.t(0);
                        state = 15;
                    }
                    else if (IsWhitespace(value) || value == '>')
                    {
                        if (value == '>' && lastChar == '/')
                        {
                            tokenBuffer.t(tokenBuffer.Y() - 1);
                        }
                        CompleteAttribute();
                        if (value == '>')
                        {
                            if (lastChar == '/')
                            {
                                EmitEmptyElement();
                            }
                            else
                            {
                                OpenElement(nonEmptyElement);
                            }
                            state = 8;
                            break;
                        }
                        state = 3;
                    }
                    else
                    {
                        tokenBuffer.mC(value);
                    }
                    break;
                // Single-quoted value: whitespace, '>' and '"' are kept as they are; only '&' and
                // the closing quote are special.
                case 11:
                    // single-quoted attribute value
                    switch (value)
                    {
                        case '&':
                            entityBuffer.t(0);
                            state = 16;
                            break;
                        case '\'':
                            CompleteAttribute();
                            state = 3;
                            break;
                        default:
                            tokenBuffer.mC(value);
                            break;
                    }
                    break;
                // Double-quoted value: same rules as the single-quoted one, with '"' as the
                // closing quote.
                case 12:
                    // double-quoted attribute value
                    switch (value)
                    {
                        case '&':
                            entityBuffer.t(0);
                            state = 17;
                            break;
                        case '"':
                            CompleteAttribute();
                            state = 3;
                            break;
                        default:
                            tokenBuffer.mC(value);
                            break;
                    }
                    break;
                // End tag name. If the first character after "</" cannot start a name, as in "</ "
                // or "</1", "</" goes back into the text and the character is processed again in
                // text state. Name characters build the name, and the first other character moves
                // to state 29 and is processed there.
                case 13:
                    // end tag name
                    if (lastChar == '/' && !IsNameStartChar(value))
                    {
                        AppendText("</");
                        state = 0;
                        ProcessChar(value);
                    }
                    else if (IsNameChar(value))
                    {
                        tokenBuffer.mC(value);
                    }
                    else
                    {
                        state = 29;
                        ProcessChar(value);
                    }
                    break;
                // Whitespace after an end-tag name is skipped. The first other character closes
                // the element; '>' leads to state 8, anything else to state 18, as in "</a x>".
                case 29:
                    if (!IsWhitespace(value))
                    {
                        CloseElement(nonEmptyElement);
                        state = value != '>' ? 18 : 8;
                    }
                    break;
                // Leftover characters in an end tag throw 204 with tracking; without it they are
                // skipped up to '>'.
                case 18:
                    if (trackElements)
                    {
                        throw new RfcException2(204, "Invalid XML markup.");
                    }
                    if (value == '>')
                    {
                        state = 0;
                    }
                    break;
                default:
                    break;
            }
            previousChar = lastChar;
            lastChar = value;
            // Runs after every fully processed character, so a pending condition is raised at the
            // character that caused it.
            if (checkPendingException)
            {
                base.w();
            }
        }

        /// <summary>
        /// '&amp;' starts an entity; '&lt;' first flushes text with FlushText(2) so trailing
        /// whitespace before a tag is reported as whitespace; with normalizeNewlines each '\n'
        /// flushes the line.
        /// </summary>
        private void ProcessTextChar(char value)
        {
            switch (value)
            {
                case '&':
                    entityBuffer.t(0);
                    state = 14;
                    break;
                case '<':
                    FlushText(2);
                    tokenBuffer.t(0);
                    state = 2;
                    break;
                case '\n':
                    AppendText(value);
                    if (normalizeNewlines)
                    {
                        FlushText(3);
                    }
                    break;
                default:
                    AppendText(value);
                    break;
            }
        }

        /// <summary>
        /// Handles the first character after "&lt;". Returns false when the character was handed on.
        /// </summary>
        private bool ProcessTagStart(char value)
        {
            // position already counts '<' and the current character, so subtracting 2 gives the
            // 0-based offset of '<'; in "x<a" the 'a' is character 3, giving 1.
            elementStart = position - 2;
            // A character that cannot begin a name or markup, as in "a < b", puts '<' back into
            // the text and processes the character again as text.
            if (!(IsNameStartChar(value) || value == '/' || value == '?' || value == '!'))
            {
                AppendText('<');
                state = 0;
                ProcessChar(value);
                return false;
            }
            state = 1;
            return ProcessTagName(value);
        }

        /// <summary>
        /// Handles a character of a tag name. Returns false when the character was handed on.
        /// </summary>
        private bool ProcessTagName(char value)
        {
            // Name characters extend the tag name. '!' and '?' switch to declaration and
            // processing-instruction states, and '/' right after '<' switches to the end-tag
            // state.
            if (IsNameChar(value))
            {
                tokenBuffer.mC(value);
                return true;
            }
            if (value == '!')
            {
                tokenBuffer.t(0);
                FlushText(0);
                state = 22;
                return true;
            }
            if (value == '?')
            {
                tokenBuffer.t(0);
                FlushText(0);
                state = 21;
                return true;
            }
            if (value == '/' && lastChar == '<')
            {
                state = 13;
                return true;
            }
            // Inside SCRIPT, start tags are not parsed: "<b>" becomes the text "<b" followed by
            // '>'; end tags are still handled.
            if (inScript)
            {
                AppendText('<');
                AppendText(tokenBuffer.H());
                state = 0;
                ProcessChar(value);
                return false;
            }
            // The name ends at the first other character. In "<br/>" the '/' does not follow '<',
            // so it ends the name, state 3 skips it, and the '>' that follows marks the element
            // empty.
            StartElementName();
            if (value == '>')
            {
                if (lastChar == '/')
                {
                    EmitEmptyElement();
                }
                else
                {
                    OpenElement(nonEmptyElement);
                }
                state = 8;
            }
            else
            {
                state = 3;
            }
            return true;
        }

        public void ReportCharacters(string text)
        {
            if (writer != null)
            {
                // Text is passed through CertificateEncoder.qf with R() before it reaches the
                // writer.
                writer.WriteSqlBytes(CertificateEncoder.qf(text, R()));
            }
        }

        public void ReportNamespace(string prefix, string uri)
        {
            if (writer != null)
            {
                writer.WriteSqlDefault(prefix, uri);
            }
        }

        public void ReportEndElement(string name)
        {
            if (writer != null)
            {
                writer.WriteSqlKey(name);
            }
        }

        public void ReportWhitespace(string text)
        {
            if (writer != null)
            {
                writer.WriteSqlName(text);
            }
        }

        /// <summary>
        /// The writer receives a one-element array and may replace its entry; entityValue is then
        /// rebuilt from values[0], so the caller appends the writer's version. Without a writer the
        /// replacement is left as it is.
        /// </summary>
        public void ReportEntityReference(string name, TextBuilder entityValue)
        {
            if (writer != null)
            {
                string[] values = new string[] { entityValue.H() };
                writer.WriteSqlList(name, values);
                entityValue.t(0);
                entityValue.mC(values[0]);
            }
        }

        public void ReportStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            if (writer != null)
            {
                writer.WriteSqlOption(namespaceUri, localName, qualifiedName, isEmpty);
            }
        }

        public void ReportElementEnd(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            if (writer != null)
            {
                writer.WriteSqlStatement(namespaceUri, localName, qualifiedName, isEmpty);
            }
        }

        public void ReportXmlDeclaration(string text)
        {
            if (writer != null)
            {
                writer.WriteSqlEnd(text);
            }
        }

        public void ReportCommentText(string text)
        {
            if (writer != null)
            {
                writer.WriteSqlText(text);
            }
        }

        public void ReportProcessingInstruction(string name, string text)
        {
            if (writer != null)
            {
                writer.WriteSqlPair(name, text);
            }
        }

        public void ReportDocType(string text)
        {
            if (writer != null)
            {
                writer.WriteSqlTail(text);
            }
        }

        /// <summary>
        /// Messages from the base class go to the writer's indexed call with their code.
        /// </summary>
        public override void ReportMessage(int code, string message)
        {
            if (writer != null)
            {
                writer.WriteSqlIndexed(code, message);
            }
        }

        /// <summary>
        /// Named values for the isEmpty arguments of OpenElement and CloseElement.
        /// </summary>
        private static bool emptyElement = true;
        private static bool nonEmptyElement = false;
        /// <summary>
        /// Group 1 captures the attribute name, group 2 an optional quote and group 3 the value:
        /// text up to a matching quote when quoted, otherwise word characters. It matches both
        /// version="1.0" and bare pairs.
        /// </summary>
        private static CompiledPattern attributePattern = new CompiledPattern("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
    }
}
