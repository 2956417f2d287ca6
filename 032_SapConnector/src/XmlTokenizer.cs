/*
 * Tokenizes XML-like markup one character at a time with a state machine, reports each token to an
 * optional ILogWriter and, when DOM building is on, assembles a tree of XmlElement nodes that can
 * later be queried by slash-separated paths. Input enters through ParseText or AppendText, passes
 * through ProcessChar for position tracking, and is dispatched by HandleChar on the current state
 * to helpers that open and close elements, finish attributes, resolve entities and emit comments,
 * declarations and sections. The helpers share several buffers: nameBuffer holds names, values and
 * markup bodies in turn; textBuffer holds character data; a stack of namespace scopes gets one
 * slot per open element. SetBuildDom(true) also turns on strict parsing, and TrySelectPath works
 * only after a DOM-building parse has set currentNode. Finish or ResetDocument flushes pending
 * text and returns every parse field to the Text starting state.
 */
using System;
using System.Collections;

namespace SapConnector
{
    /// <summary>
    /// All parse progress lives in instance fields. Chunks passed to separate AppendText calls
    /// therefore continue one stream, until ResetState returns the tokenizer to Text.
    /// </summary>
    internal sealed class XmlTokenizer : ParserBase
    {
        /// <summary>
        /// These state numbers are only compared inside HandleChar's switch, so gaps such as 9 and
        /// 10 have no effect.
        /// </summary>
        private const int Text = 0;
        private const int TagName = 1;
        private const int TagOpen = 2;
        private const int InTag = 3;
        private const int AttributeName = 4;
        private const int AfterAttributeName = 5;
        private const int BeforeAttributeValue = 6;
        private const int UnquotedValue = 7;
        /// <summary>
        /// This state follows the '&gt;' that closes a tag, comment or declaration. Whitespace seen
        /// here is gathered apart so it can be reported as whitespace rather than text.
        /// </summary>
        private const int AfterTagEnd = 8;
        private const int SingleQuotedValue = 11;
        private const int DoubleQuotedValue = 12;
        private const int EndTagName = 13;
        /// <summary>
        /// Each of the four entity states remembers the context that the '&amp;' interrupted, so
        /// the resolved value goes back to text or to the right kind of attribute value.
        /// </summary>
        private const int TextEntity = 14;
        private const int UnquotedValueEntity = 15;
        private const int SingleQuotedValueEntity = 16;
        private const int DoubleQuotedValueEntity = 17;
        private const int AfterEndTag = 18;
        /// <summary>
        /// This state is reached after "&lt;!-"; a second '-' opens a comment body.
        /// </summary>
        private const int CommentStart = 19;
        private const int Comment = 20;
        private const int ProcessingInstruction = 21;
        private const int MarkupDeclaration = 22;
        private const int Declaration = 23;
        private const int SectionContent = 24;
        private const int SectionName = 25;
        private const int DeclarationSingleQuote = 26;
        private const int DeclarationDoubleQuote = 27;
        private const int DeclarationBracket = 28;
        private const int EndTagEnd = 29;
        /// <summary>
        /// CommentDash follows one '-' inside a comment, and CommentEnd follows "--", where only
        /// '&gt;' is accepted unless HTML comments are enabled.
        /// </summary>
        private const int CommentDash = 30;
        private const int CommentEnd = 31;

        /// <summary>
        /// GetAttributeNamespace returns this URI for the "xml" prefix without searching the
        /// declared scopes.
        /// </summary>
        private const string XmlNamespaceUri = "http://www.w3.org/XML/1998/namespace";

        /// <summary>
        /// ResetState installs this declaration as the default namespace at the start of every
        /// document.
        /// </summary>
        private XmlNamespaceDecl emptyNamespaceDecl = new XmlNamespaceDecl("", "");
        private int state = 0;
        /// <summary>
        /// These two fields are updated at the end of HandleChar. They let later states detect two-
        /// and three-character markers such as "/&gt;", "?&gt;", "&lt;/" and "]]&gt;".
        /// </summary>
        private char previousChar = '\0';
        private char beforePreviousChar = '\0';
        private TextBuilder textBuffer = null;
        /// <summary>
        /// Holds the characters after '&amp;' until a character that is neither a name character
        /// nor '#' ends the entity.
        /// </summary>
        private TextBuilder entityBuffer = null;
        /// <summary>
        /// This one buffer serves in turn as the tag name, the attribute name, the attribute value,
        /// the comment body and the declaration text. For that reason each step that finishes one
        /// of them hands it on through R(0) before the next use.
        /// </summary>
        private TextBuilder nameBuffer = null;
        private TextBuilder entityValue = null;
        private TextBuilder rawBuffer = null;
        /// <summary>
        /// When non-null, ProcessChar passes every input character here before any state handling,
        /// so the capture includes markup as well as text.
        /// </summary>
        protected internal TextBuilder captureBuffer = null;
        private string elementName = null;
        private string attributeName = null;
        /// <summary>
        /// Under strict parsing, names are resolved against namespaces and tags must balance, and
        /// several malformed constructs throw instead of being tolerated. In the code shown, only
        /// SetBuildDom(true) sets it.
        /// </summary>
        private bool strictParsing = false;
        private bool buildDom = false;
        private bool htmlComments = false;
        /// <summary>
        /// Holds the names of open elements for the balance check in CloseElement; it is used only
        /// under strict parsing.
        /// </summary>
        protected internal ColumnIndex openElements = null;
        /// <summary>
        /// Holds one slot per open element, pushed in BeginElement and popped in CloseElement. A
        /// slot stays null until a namespace declaration is added to it.
        /// </summary>
        protected internal ColumnIndex namespaceScopes = null;
        /// <summary>
        /// Collects the declarations of the element being built. OpenElement hands it to the new
        /// XmlElement and starts a fresh one, and TrySelectPath repoints it at the selected
        /// element's Namespaces.
        /// </summary>
        protected internal ColumnIndex namespaceDecls = null;
        /// <summary>
        /// Caches name lookups. RegisterPrefix keys it both by the qualified name and by the
        /// qualified name plus ':' and the URI.
        /// </summary>
        protected internal NameIndex prefixMap = new NameIndex();
        private bool collectNamespaces = true;
        private string currentXPath = "";
        private bool resolveXPathOnSet = true;
        /// <summary>
        /// Holds the attributes of the start tag being parsed. OpenElement replaces it after each
        /// element, so each XmlElement keeps the collection that was current when it opened.
        /// </summary>
        protected internal ColumnIndex currentNodes = null;
        /// <summary>
        /// Points at the innermost element while a DOM is built. CloseElement steps up to the
        /// parent only when one exists, so after the root closes the root stays here.
        /// </summary>
        protected internal XmlElement currentNode = null;
        protected internal XmlElement selectedNode = null;
        private XmlNamespaceDecl defaultNamespaceDecl = null;
        private string extraNameChars = "";
        private string extraWhitespaceChars = "";
        /// <summary>
        /// Bit 1 allows unknown attribute prefixes and bit 2 allows unknown element prefixes. The
        /// starting value 3 sets both.
        /// </summary>
        private int prefixFlags = 3;
        /// <summary>
        /// When true, each newline in text triggers FlushText(3), so text is reported line by line
        /// instead of only at the next markup.
        /// </summary>
        private bool splitTextOnNewline = true;
        private bool inScript = false;
        private bool preserveWhitespace = false;
        private bool errorOnEmptyAttr = false;
        internal int charCount = 0;
        /// <summary>
        /// Holds the zero-based input position of the '&lt;' that began the current tag, derived
        /// from charCount in HandleTextChar and TagOpen.
        /// </summary>
        private int elementStart = 0;
        private ILogWriter logWriter = null;
        private bool checkPendingException = true;
        internal int lineNumber = 1;
        internal int lineOffset = 0;
        internal int linePosition = 0;
        internal string textMarker = "string-data";
        internal string outerPrefix = "";
        private string elementNameFilter = null;

        /// <summary>
        /// These named booleans make the calls OpenElement(SelfClosing) and
        /// CloseElement(NotSelfClosing) readable.
        /// </summary>
        private static readonly bool SelfClosing = true;
        private static readonly bool NotSelfClosing = false;
        /// <summary>
        /// Matches name=value pairs in an XML declaration. Group 1 is the name, group 2 the
        /// optional opening quote and group 3 the value, and "\2?" requires the same quote to close
        /// it. For encoding='utf-8', group 1 is "encoding" and group 3 is "utf-8", because the
        /// lookbehind (?&lt;=') admits [^']* only directly after a single quote.
        /// </summary>
        private static readonly PatternWrapper AttributePattern = new PatternWrapper("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");

        /// <summary>
        /// When the listener does not implement ILogWriter, logWriter stays null and every Report
        /// method returns without effect.
        /// </summary>
        public XmlTokenizer(object listener, object options) : base(options)
        {
            logWriter = listener as ILogWriter;
            Initialize();
        }

        /// <summary>
        /// Each recognised option name has two paths. When option.t() holds, the current setting is
        /// returned as a string; otherwise the setting is taken from option.I() or option.f(), and
        /// the method returns "". Names not matched here go to the base class.
        /// </summary>
        protected internal override string GetParserFeature(ParserOptions option)
        {
            if (option.N("IgnoreBadAttributePrefixes"))
            {
                if (option.t())
                    return GetIgnoreBadAttributePrefixes().ToString();
                SetIgnoreBadAttributePrefixes(option.I());
            }
            else if (option.N("IgnoreBadElementPrefixes"))
            {
                if (option.t())
                    return GetIgnoreBadElementPrefixes().ToString();
                SetIgnoreBadElementPrefixes(option.I());
            }
            else if (option.N("CacheContent"))
            {
                if (option.t())
                    return IsCapturingContent().ToString();
                SetCaptureContent(option.I());
            }
            else if (option.N("HTMLComments"))
            {
                if (option.t())
                    return htmlComments.ToString();
                htmlComments = option.I();
            }
            else if (option.N("ResolveXPathOnSet"))
            {
                if (option.t())
                    return resolveXPathOnSet.ToString();
                resolveXPathOnSet = option.I();
            }
            else if (option.N("CustomNamespace"))
            {
                // No value can be read back for CustomNamespace, so a query gets "", while a set
                // is passed to DeclareNamespace.
                if (option.t())
                    return "";
                DeclareNamespace(option.f());
            }
            else if (option.N("PreserveWhitespace"))
            {
                if (option.t())
                    return preserveWhitespace.ToString();
                preserveWhitespace = option.I();
            }
            else if (option.N("ErrorOnEmptyAttr"))
            {
                if (option.t())
                    return errorOnEmptyAttr.ToString();
                errorOnEmptyAttr = option.I();
            }
            else if (option.N("HasXPath") && !option.t())
            {
                return NodeExists(option.f()).ToString();
            }
            else if (option.N("CheckPendingException"))
            {
                if (option.t())
                    return checkPendingException.ToString();
                checkPendingException = option.I();
            }
            else
            {
                return base.GetParserFeature(option);
            }
            return "";
        }

        /// <summary>
        /// Takes a "prefix:uri" string split through StringSlicer at the first colon, and ignores
        /// any string without a colon. If DictionaryHelper.k(prefixMap) is positive, cached entries
        /// whose G equals the prefix and whose M is empty get M set to the URI. Otherwise the
        /// declaration is added to the innermost namespace scope.
        /// </summary>
        public void DeclareNamespace(string declaration)
        {
            int colon = declaration.IndexOf(":");
            if (colon <= -1)
                return;

            string prefix = StringSlicer.p(declaration, 0, colon);
            string uri = StringSlicer.x(declaration, colon + 1);
            XmlNamespaceDecl decl = new XmlNamespaceDecl(uri, prefix);
            if (collectNamespaces)
                namespaceDecls.Add(decl);

            if (DictionaryHelper.k(prefixMap) > 0)
            {
                IEnumerator keys = DictionaryHelper.l(prefixMap);
                while (keys.MoveNext())
                {
                    string key = (string)keys.Current;
                    NamespaceEntry entry = (NamespaceEntry)DictionaryHelper.H((IDictionary)prefixMap, key);
                    if (entry.G.Equals(prefix) && entry.M.Equals(""))
                        entry.M = uri;
                }
            }
            else
            {
                // When no element is open, a null slot is pushed first so the declaration has a
                // scope to live in; that slot is then filled below.
                if (namespaceScopes.w() == 0)
                    namespaceScopes.Add(null);
                int last = namespaceScopes.w() - 1;
                ColumnIndex scope = (ColumnIndex)namespaceScopes.g(last);
                if (scope == null)
                {
                    scope = new ColumnIndex();
                    namespaceScopes.H(scope, last);
                }
                scope.Add(decl);
            }
        }

        /// <summary>
        /// A worked case: from the starting value 3, passing false computes 3 &amp; -2 = 2, which
        /// clears bit 1 and keeps the element bit.
        /// </summary>
        public void SetIgnoreBadAttributePrefixes(bool value)
        {
            prefixFlags = value ? prefixFlags | 1 : prefixFlags & -2;
        }

        public bool GetIgnoreBadAttributePrefixes()
        {
            return (prefixFlags & 1) != 0;
        }

        /// <summary>
        /// A worked case: from 3, passing false computes 3 &amp; -3 = 1, which clears bit 2 and
        /// keeps the attribute bit.
        /// </summary>
        public void SetIgnoreBadElementPrefixes(bool value)
        {
            prefixFlags = value ? prefixFlags | 2 : prefixFlags & -3;
        }

        public bool GetIgnoreBadElementPrefixes()
        {
            return (prefixFlags & 2) != 0;
        }

        /// <summary>
        /// Several comment and entity branches in HandleChar take a different path when rawBuffer
        /// is non-null.
        /// </summary>
        public bool HasRawCapture()
        {
            return rawBuffer != null;
        }

        /// <summary>
        /// The buffers and collections must exist before ResetState runs, because ResetState calls
        /// R and Clear on them.
        /// </summary>
        private void Initialize()
        {
            textBuffer = new TextBuilder();
            entityBuffer = new TextBuilder(16);
            nameBuffer = new TextBuilder(16);
            entityValue = new TextBuilder(16);
            openElements = new ColumnIndex();
            namespaceScopes = new ColumnIndex();
            currentNodes = new ColumnIndex();
            namespaceDecls = new ColumnIndex();
            ResetState();
        }

        /// <summary>
        /// This resets only per-document state. lineNumber, prefixMap, the option fields and the
        /// existence of captureBuffer and rawBuffer carry over to the next document. It ends by
        /// passing "utf-8" to I, the same method EmitXmlDeclaration calls with a declared encoding.
        /// </summary>
        private void ResetState()
        {
            state = Text;
            previousChar = ' ';
            beforePreviousChar = ' ';
            inScript = false;
            textBuffer.R(0);
            entityBuffer.R(0);
            nameBuffer.R(0);
            entityValue.R(0);
            elementName = "";
            attributeName = "";
            charCount = 0;
            elementStart = 0;
            openElements.Clear();
            namespaceScopes.Clear();
            currentNode = null;
            selectedNode = null;
            currentNodes.Clear();
            namespaceDecls.Clear();
            defaultNamespaceDecl = emptyNamespaceDecl;
            if (captureBuffer != null)
                captureBuffer.R(0);
            if (rawBuffer != null)
                rawBuffer.R(0);
            I("utf-8");
        }

        /// <summary>
        /// This counts currentNodes, which holds the attributes of the tag being parsed, or those
        /// of the selected element after TrySelectPath.
        /// </summary>
        internal int GetNodeCount()
        {
            return currentNodes.w();
        }

        internal string GetAttributeText(int index)
        {
            XmlAttribute attribute = (XmlAttribute)currentNodes.s(index);
            return attribute.GetLocalName();
        }

        internal string GetAttributeRaw(int index)
        {
            XmlAttribute attribute = (XmlAttribute)currentNodes.s(index);
            return attribute.GetValue();
        }

        public void ParseText(string text)
        {
            AppendText(text);
        }

        /// <summary>
        /// Finishing a parse goes through ResetDocument, so text pending after the last tag is
        /// reported before the state is cleared.
        /// </summary>
        public void Finish()
        {
            ResetDocument();
        }

        /// <summary>
        /// Turning capture on replaces any existing capture with a new buffer, and turning it off
        /// drops the buffer, so earlier captured input is lost either way.
        /// </summary>
        public void SetCaptureContent(bool value)
        {
            captureBuffer = value ? new TextBuilder(65536) : null;
        }

        public bool IsCapturingContent()
        {
            return captureBuffer != null;
        }

        /// <summary>
        /// Once a path has been selected, the selected element's attributes are used; otherwise the
        /// attributes collected by the parser are used.
        /// </summary>
        public ColumnIndex GetCurrentNodes()
        {
            return selectedNode != null ? selectedNode.Attributes : currentNodes;
        }

        public string GetNodeValue(int index)
        {
            return ((XmlAttribute)GetCurrentNodes().g(index)).GetLocalName();
        }

        public string GetNodeRaw(int index)
        {
            return ((XmlAttribute)GetCurrentNodes().g(index)).GetValue();
        }

        internal void AddNode(string name, string namespaceUri, string prefix, string value)
        {
            currentNodes.Add(new XmlAttribute(name, namespaceUri, prefix, value));
        }

        public int GetAttributeCount()
        {
            return namespaceDecls.w();
        }

        /// <summary>
        /// Passing false leaves strictParsing as it was, so strict parsing stays on after DOM
        /// building is switched off.
        /// </summary>
        public void SetBuildDom(bool value)
        {
            buildDom = value;
            if (value)
                strictParsing = true;
        }

        public int GetCharCount()
        {
            return charCount;
        }

        /// <summary>
        /// This may be called repeatedly with consecutive pieces of one input. Because all state
        /// persists in fields, a tag split across two calls is completed by the second call.
        /// </summary>
        public void AppendText(string text)
        {
            int length = text.Length;
            for (int index = 0; index < length; index++)
                ProcessChar(text[index]);
        }

        /// <summary>
        /// FlushText(0) must run before ResetState, which would otherwise clear textBuffer and lose
        /// trailing text. The reset also clears currentNode and selectedNode, so the built tree is
        /// released and later path queries return false.
        /// </summary>
        public void ResetDocument()
        {
            FlushText(0);
            ResetState();
            currentXPath = "";
            NodeExists(null);
        }

        public string GetSelectedValue()
        {
            if (selectedNode == null)
                return "";
            return selectedNode.GetLocalName();
        }

        public string GetSelectedText()
        {
            if (selectedNode == null)
                return "";
            return selectedNode.Text.ToString();
        }

        /// <summary>
        /// A null, empty or "." path counts as not found, and so does any path when no tree was
        /// built. TrySelectPath throws in that second case instead.
        /// </summary>
        public bool NodeExists(string path)
        {
            if (path == null || path.Equals("") || path.Equals("."))
                return false;
            if (currentNode == null)
                return false;
            return SelectNode(path) != null;
        }

        /// <summary>
        /// A leading '/' is stripped and starts the walk at currentNode. A relative path starts at
        /// selectedNode when one exists. When parts.g() is false or there is no start node, the
        /// start node itself is returned.
        /// </summary>
        public XmlElement SelectNode(string path)
        {
            bool absolute = false;
            if (path.StartsWith("/"))
            {
                absolute = true;
                path = StringSlicer.x(path, 1);
            }

            XmlElement node;
            if (!absolute && selectedNode != null)
                node = selectedNode;
            else
                node = currentNode;

            PathSplitter parts = new PathSplitter(path, "/");
            if (parts.g() && node != null)
                node = node.Select(parts, absolute);
            return node;
        }

        /// <summary>
        /// This throws error 207 when a non-trivial path selects nothing; on success, the selection
        /// changes as in TrySelectPath.
        /// </summary>
        public void ValidateXPath(string path)
        {
            if (path == null || path.Equals("") || path.Equals("."))
                return;
            if (!TrySelectPath(path))
                throw new ExceptionText(207, "Invalid XPath.");
        }

        /// <summary>
        /// A successful selection repoints currentNodes and namespaceDecls to the chosen element's
        /// collections, so later attribute reads and AddNode calls act on that element. A failed
        /// selection changes nothing. When resolveXPathOnSet is on, the element's own GetPath
        /// result is stored instead of the path given.
        /// </summary>
        public bool TrySelectPath(string path)
        {
            if (path == null || path.Equals("") || path.Equals("."))
                return false;
            if (currentNode == null)
                throw new ExceptionText(210, "DOM tree unavailable (set BuildDOM to true and reparse).");

            XmlElement node = SelectNode(path);
            if (node != null)
            {
                selectedNode = node;
                currentNodes = selectedNode.Attributes;
                namespaceDecls = selectedNode.Namespaces;
                if (resolveXPathOnSet)
                    path = node.GetPath();
                currentXPath = path;
            }
            return node != null;
        }

        public void SetNamespaceFilter(string filter)
        {
            elementNameFilter = filter;
        }

        /// <summary>
        /// Only the five ASCII whitespace characters count, plus any in extraWhitespaceChars, so
        /// other Unicode spaces are treated as text.
        /// </summary>
        protected internal bool IsWhitespace(char c)
        {
            return c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f' || extraWhitespaceChars.IndexOf(c) != -1;
        }

        /// <summary>
        /// Adds digits, '-', '.', U+00B7 and two combining ranges to the start set; such characters
        /// may continue a name but not begin one.
        /// </summary>
        protected internal bool IsNameChar(char c)
        {
            return IsNameStartChar(c) || c == '-' || c == '.' || (c >= '0' && c <= '9') || c == '\u00B7'
                || (c >= '\u0300' && c <= '\u036F') || (c >= '\u203F' && c <= '\u2040')
                || extraNameChars.IndexOf(c) != -1;
        }

        /// <summary>
        /// ':' is accepted as a name character, so a prefixed name such as a:b is read as one name
        /// and split later by the namespace resolvers.
        /// </summary>
        protected internal bool IsNameStartChar(char c)
        {
            return c == ':'
                || (c >= 'A' && c <= 'Z')
                || c == '_'
                || (c >= 'a' && c <= 'z')
                || (c >= '\u00C0' && c <= '\u00D6')
                || (c >= '\u00D8' && c <= '\u00F6')
                || (c >= '\u00F8' && c <= '\u02FF')
                || (c >= '\u0370' && c <= '\u037D')
                || (c >= '\u037F' && c <= '\u1FFF')
                || (c >= '\u200C' && c <= '\u200D')
                || (c >= '\u2070' && c <= '\u218F')
                || (c >= '\u2C00' && c <= '\u2FEF')
                || (c >= '\u3001' && c <= '\uD7FF')
                || (c >= '\uF900' && c <= '\uFDCF')
                || (c >= '\uFDF0' && c <= '\uFFFD');
        }

        /// <summary>
        /// A null filter admits every name; otherwise a tag name must start with the filter text.
        /// Callers turn unmatched tags back into literal text.
        /// </summary>
        private bool MatchesFilter(TextBuilder name)
        {
            return elementNameFilter == null || name.ToString().StartsWith(elementNameFilter);
        }

        private void AppendTextChar(char c)
        {
            textBuffer.VJ(c);
        }

        private void AppendTextString(string text)
        {
            textBuffer.VJ(text);
        }

        /// <summary>
        /// Mode 0 reports the whole buffer as text and mode 1 reports it as whitespace. Mode 2
        /// reports text up to the last non-whitespace character and the rest as whitespace, unless
        /// preserveWhitespace keeps it all as text. Mode 3 reports the same leading part but
        /// carries the trailing whitespace into a new buffer. In modes 0, 2 and 3, any text
        /// reported is also added to the current DOM element.
        /// </summary>
        private void FlushText(int mode)
        {
            if (textBuffer.f() == 0)
                return;

            string text;
            int end;
            switch (mode)
            {
                case 0:
                    text = textBuffer.ToString();
                    ReportText(text);
                    if (buildDom && currentNode != null)
                        currentNode.Text.VJ(text);
                    break;
                case 1:
                    ReportWhitespace(textBuffer.ToString());
                    break;
                case 2:
                    // end moves down from textBuffer.f() while IsWhitespace holds; at the first
                    // non-whitespace position it steps back up by one and stops. If every position
                    // tests as whitespace, end reaches 0 and nothing is reported as text.
                    end = textBuffer.f();
                    while (end > 0)
                    {
                        end--;
                        if (!IsWhitespace(BufferUtil.j(textBuffer, end)))
                        {
                            end++;
                            break;
                        }
                    }
                    if (preserveWhitespace)
                        end = textBuffer.f();
                    if (end > 0)
                    {
                        text = BufferUtil.f(textBuffer, 0, end);
                        ReportText(text);
                        if (buildDom && currentNode != null)
                            currentNode.Text.VJ(text);
                    }
                    if (end < textBuffer.f())
                        ReportWhitespace(BufferUtil.g(textBuffer, end));
                    break;
                case 3:
                    end = textBuffer.f();
                    while (end > 0)
                    {
                        end--;
                        if (!IsWhitespace(BufferUtil.j(textBuffer, end)))
                        {
                            end++;
                            break;
                        }
                    }
                    if (end > 0)
                    {
                        text = BufferUtil.f(textBuffer, 0, end);
                        ReportText(text);
                        if (buildDom && currentNode != null)
                            currentNode.Text.VJ(text);
                    }
                    // Mode 3 returns here instead of reaching the final R(0), so the trailing
                    // whitespace stays pending and joins the next line's text or is split off at
                    // the next tag.
                    textBuffer = new TextBuilder(BufferUtil.g(textBuffer, end));
                    return;
            }
            textBuffer.R(0);
        }

        /// <summary>
        /// Pending text is flushed first, so text before the '&amp;' is reported on its own. Named
        /// and numeric references are only resolved while buildDom is on. Any other case, and any
        /// numeric form that fails to parse, falls back to '&amp;', the name and, only when ';' was
        /// the terminator, ';'. So "&amp;foo;" keeps its semicolon while "&amp;foo " does not, and
        /// the space is then handled by the caller.
        /// </summary>
        private void ResolveEntity(char terminator)
        {
            FlushText(0);
            entityValue.R(0);
            string name = entityBuffer.ToString();
            if (buildDom)
            {
                if (name.Equals("lt"))
                    entityValue.VJ("<");
                else if (name.Equals("gt"))
                    entityValue.VJ(">");
                else if (name.Equals("amp"))
                    entityValue.VJ("&");
                else if (name.Equals("apos"))
                    entityValue.VJ("'");
                else if (name.Equals("quot"))
                    entityValue.VJ("\"");
                else if (name.StartsWith("#"))
                {
                    // A malformed numeric reference throws inside this block. The exception is
                    // swallowed, which leaves entityValue for the fallback check below.
                    try
                    {
                        char value;
                        if (name.StartsWith("#x"))
                            value = (char)BufferUtil.k(BufferUtil.B(name, 2));
                        else
                            value = (char)int.Parse(BufferUtil.B(name, 1));
                        entityValue.VJ(value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (entityValue.f() == 0)
            {
                entityValue.VJ('&');
                entityValue.VJ(name);
                if (terminator == ';')
                    entityValue.VJ(terminator);
            }
            // The listener sees the value before the caller uses it. ReportEntity writes the
            // listener's array entry back into entityValue.
            ReportEntity(name, entityValue);
            entityBuffer.R(0);
        }

        /// <summary>
        /// Runs when the tag name ends, before any attribute. The scope slot is pushed here so that
        /// xmlns attributes of this same tag belong to this element's scope.
        /// </summary>
        private void BeginElement()
        {
            FlushText(0);
            elementName = nameBuffer.ToString();
            nameBuffer.R(0);
            attributeName = "";
            PushNamespaceScope();
            if (strictParsing)
                openElements.I(elementName);
        }

        private void EndAttributeName()
        {
            attributeName = nameBuffer.ToString();
            nameBuffer.R(0);
        }

        /// <summary>
        /// Under strict parsing, an attribute whose name starts with "xmlns" becomes a namespace
        /// declaration: its prefix is the text after the colon, or "" for a default declaration,
        /// and the attribute value is the URI. Every other attribute, and every attribute when
        /// parsing is not strict, is resolved and stored as a node with its value.
        /// </summary>
        private void EndAttribute()
        {
            if (strictParsing && attributeName.StartsWith("xmlns"))
            {
                string prefix = "";
                int colon = attributeName.IndexOf(':');
                if (colon > 0)
                    prefix = StringSlicer.x(attributeName, colon + 1);
                string uri = nameBuffer.ToString();
                XmlNamespaceDecl decl = new XmlNamespaceDecl(uri, prefix);
                if (prefix.Equals("xmlns"))
                    defaultNamespaceDecl = decl;
                if (collectNamespaces)
                    namespaceDecls.Add(decl);
                AddNamespaceToScope(decl);
                ReportNamespace(prefix, uri);
            }
            else
            {
                NamespaceEntry entry;
                // An unresolvable prefix stops parsing unless IgnoreBadAttributePrefixes is set.
                try
                {
                    entry = ResolveAttributeName(attributeName);
                }
                catch (ExceptionText)
                {
                    if (!GetIgnoreBadAttributePrefixes())
                    {
                        throw;
                    }
                    entry = new NamespaceEntry(attributeName);
                }
                AddNode(entry.r, entry.M, entry.G, nameBuffer.ToString());
            }
            attributeName = "";
            nameBuffer.R(0);
        }

        /// <summary>
        /// OpenElement clears elementName, and CloseElement reads the name from nameBuffer. The
        /// name is therefore copied into nameBuffer first, so both halves of "&lt;a/&gt;" see the
        /// same name.
        /// </summary>
        private void CloseEmptyElement()
        {
            nameBuffer.R(0);
            nameBuffer.VJ(elementName);
            OpenElement(SelfClosing);
            CloseElement(SelfClosing);
        }

        /// <summary>
        /// InTag skips '/', so for "&lt;a/&gt;" previousChar is still '/' when '&gt;' arrives; this
        /// is how a self-closing tag is recognised here.
        /// </summary>
        private void EndStartTag()
        {
            if (previousChar == '/')
                CloseEmptyElement();
            else
                OpenElement(NotSelfClosing);
            state = AfterTagEnd;
        }

        /// <summary>
        /// Without strict parsing, no namespace lookup is done and the element gets a plain entry.
        /// An element named SCRIPT sets inScript, so later '&lt;' characters are kept as text until
        /// the matching end tag.
        /// </summary>
        private void OpenElement(bool selfClosing)
        {
            NamespaceEntry entry;
            if (strictParsing)
                entry = ResolveElementName(elementName);
            else
                entry = new NamespaceEntry(elementName);

            if (elementName.Length == 6 && StringSlicer.j(elementName, "SCRIPT"))
                inScript = true;

            ReportStartElement(entry.M, entry.r, elementName, selfClosing);
            if (buildDom)
            {
                // The new element takes the attributes and namespace declarations collected for
                // this tag, and the collections are then replaced so the next tag starts empty.
                currentNode = new XmlElement(currentNode, entry, currentNodes, namespaceDecls, elementStart, charCount, this, lineNumber);
                namespaceDecls = new ColumnIndex();
            }
            currentNodes = new ColumnIndex();
            elementName = "";
        }

        /// <summary>
        /// Pending text is flushed first so it belongs to the element being closed. With a DOM, the
        /// element gets its end position and Level and is added to its parent, which becomes
        /// current. Under strict parsing, a name that does not match the innermost open element
        /// throws error 201. Namespace ends are reported for the element's own scope before the
        /// scope is popped.
        /// </summary>
        private void CloseElement(bool selfClosing)
        {
            FlushText(0);
            string name = nameBuffer.ToString();
            NamespaceEntry entry;
            if (strictParsing)
                entry = ResolveElementName(name);
            else
                entry = new NamespaceEntry(name);

            if (inScript && StringSlicer.j(name, "SCRIPT"))
                inScript = false;

            ReportEndElement(entry.M, entry.r, name, selfClosing);
            if (buildDom && currentNode != null)
            {
                currentNode.cle = charCount;
                if (selfClosing)
                    currentNode.Level = currentNode.ColumnNumber;
                else
                    currentNode.Level = elementStart;
                if (currentNode.GetParent() != null)
                {
                    currentNode.GetParent().AppendChild(currentNode);
                    currentNode = currentNode.GetParent();
                }
            }

            if (strictParsing)
            {
                // This fails when openElements.d() is true or the name differs from
                // openElements.s(). For example, "<a><b></a>" throws on "</a>" while b is still
                // open.
                if (openElements.d() || !name.Equals(openElements.s()))
                    throw new ExceptionText(201, "Unbalanced element tag: " + name);
                openElements.H(openElements.w() - 1);
                ColumnIndex scope = (ColumnIndex)namespaceScopes.g(namespaceScopes.w() - 1);
                if (scope != null)
                {
                    for (int index = 0; index < scope.w(); index++)
                    {
                        XmlNamespaceDecl decl = (XmlNamespaceDecl)scope.g(index);
                        ReportNamespaceEnd(decl.GetNamespaceUri());
                    }
                }
            }
            PopNamespaceScope();
            // After the pop, the default namespace is looked up again in the remaining scopes. The
            // result may be null when no enclosing element declared one.
            defaultNamespaceDecl = FindNamespace("");
            nameBuffer.R(0);
        }

        private void EmitComment()
        {
            FlushText(0);
            ReportComment(nameBuffer.ToString());
            nameBuffer.R(0);
        }

        /// <summary>
        /// Used for every "&lt;?...?&gt;" construct. Text after the first space is matched as
        /// name=value pairs, and an "encoding" pair is passed to I. The pairs are held in
        /// currentNodes only while ReportXmlDeclaration runs and are cleared afterwards. For the
        /// body xml version='1.0', one pair is produced: version with value 1.0.
        /// </summary>
        private void EmitXmlDeclaration()
        {
            FlushText(0);
            string text = nameBuffer.ToString();
            int space = text.IndexOf(' ');
            if (space > -1)
            {
                string attributes = StringSlicer.x(text, space + 1);
                PatternMatcher2 match = AttributePattern.w(attributes);
                if (match.Y())
                {
                    do
                    {
                        string name = match.o(1);
                        string value = match.o(3);
                        if (StringSlicer.j(name, "encoding"))
                            I(value);
                        currentNodes.Add(new XmlAttribute(name, "", "", value));
                    } while (match.q());
                }
            }
            ReportXmlDeclaration(text);
            currentNodes.Clear();
            nameBuffer.R(0);
        }

        /// <summary>
        /// Carries the body of "&lt;!...&gt;" declarations such as a document type declaration.
        /// </summary>
        private void EmitMarkupDeclaration()
        {
            FlushText(0);
            ReportProcessingInstruction(nameBuffer.ToString());
            nameBuffer.R(0);
        }

        /// <summary>
        /// The section name is reported trimmed, and the body comes from textBuffer. The body is
        /// added to the DOM only when the untrimmed name equals EVDEFEN and an element is open.
        /// </summary>
        private void EmitSection()
        {
            ReportDeclaration(nameBuffer.ToString().Trim(), textBuffer.ToString());
            if (buildDom && nameBuffer.ToString().Equals("EVDEFEN") && currentNode != null)
                currentNode.Text.VJ(textBuffer);
            nameBuffer.R(0);
            textBuffer.R(0);
        }

        /// <summary>
        /// A cached entry is reused, but it is registered again when the namespace now in scope for
        /// its prefix differs. A new name is split at its first colon, and a name with no prefix
        /// takes the default namespace in scope.
        /// </summary>
        private NamespaceEntry ResolveElementName(string name)
        {
            NamespaceEntry entry = LookupName(name);
            if (entry != null)
            {
                string uri = GetElementNamespace(entry.G);
                if (uri != entry.M)
                    entry = RegisterPrefix(name, entry.G, entry.r, uri);
            }
            else
            {
                int colon = name.IndexOf(':');
                string localName = StringSlicer.x(name, colon + 1);
                string prefix = "";
                if (colon > 0)
                    prefix = StringSlicer.p(name, 0, colon);
                string uri = GetElementNamespace(prefix);
                entry = RegisterPrefix(name, prefix, localName, uri);
            }
            return entry;
        }

        /// <summary>
        /// An unprefixed name with no default declaration gets "". An undeclared prefix throws
        /// error 202, unless bad element prefixes are allowed; in that case the error goes to f and
        /// "" is returned.
        /// </summary>
        private string GetElementNamespace(string prefix)
        {
            XmlNamespaceDecl decl = FindNamespace(prefix);
            if (decl == null)
            {
                if (prefix == null || prefix.Length == 0)
                    return "";
                ExceptionText error = new ExceptionText(202, "Unknown element prefix (can't find namespace).");
                if (!GetIgnoreBadElementPrefixes())
                    throw error;
                f(error);
                return "";
            }
            return decl.GetNamespaceUri();
        }

        /// <summary>
        /// Unprefixed attributes get "" even when a default namespace is declared. Only prefixed
        /// attributes are looked up, and an undeclared prefix gives error 203 under the same rule
        /// as elements.
        /// </summary>
        private string GetAttributeNamespace(string prefix)
        {
            if (prefix == null || prefix.Length == 0)
                return "";
            if (prefix.Equals("xml"))
                return XmlNamespaceUri;

            XmlNamespaceDecl decl = FindNamespace(prefix);
            if (decl == null)
            {
                ExceptionText error = new ExceptionText(203, "Unknown attribute prefix (can't find namespace).");
                if (!GetIgnoreBadAttributePrefixes())
                    throw error;
                f(error);
                return "";
            }
            return decl.GetNamespaceUri();
        }

        private NamespaceEntry LookupName(string name)
        {
            return (NamespaceEntry)DictionaryHelper.H((IDictionary)prefixMap, name);
        }

        /// <summary>
        /// A worked case: name "a:b" with URI "urn:x" gives the key "a:b:urn:x". The new entry is
        /// stored with that key and, when a URI exists, also with "a:b", so a later LookupName
        /// finds the most recent binding. With an empty URI, the key is just the name.
        /// </summary>
        internal NamespaceEntry RegisterPrefix(string name, string prefix, string localName, string namespaceUri)
        {
            string key = name;
            if (namespaceUri != null && namespaceUri.Length > 0)
                key = key + ":" + namespaceUri;

            NamespaceEntry entry = (NamespaceEntry)DictionaryHelper.H((IDictionary)prefixMap, key);
            if (entry == null)
            {
                entry = new NamespaceEntry(prefix, localName, namespaceUri, name);
                DictionaryHelper.H((IDictionary)prefixMap, key, entry);
                if (namespaceUri != null && namespaceUri.Length > 0)
                    DictionaryHelper.H((IDictionary)prefixMap, name, entry);
            }
            return entry;
        }

        /// <summary>
        /// The guard makes an end tag with no open scope do nothing here, rather than indexing an
        /// empty stack.
        /// </summary>
        private void PopNamespaceScope()
        {
            if (namespaceScopes.w() > 0)
                namespaceScopes.H(namespaceScopes.w() - 1);
        }

        private void PushNamespaceScope()
        {
            namespaceScopes.Add(null);
        }

        /// <summary>
        /// This relies on BeginElement having pushed a slot for the current tag. The slot starts
        /// null and gets its collection on the first declaration.
        /// </summary>
        private void AddNamespaceToScope(XmlNamespaceDecl decl)
        {
            int last = namespaceScopes.w() - 1;
            ColumnIndex scope = (ColumnIndex)namespaceScopes.g(last);
            if (scope == null)
            {
                scope = new ColumnIndex();
                namespaceScopes.H(scope, last);
            }
            scope.Add(decl);
        }

        /// <summary>
        /// Searches from the innermost scope outward and returns the first declaration with the
        /// prefix, so an inner xmlns hides an outer one with the same prefix. A null prefix is
        /// treated as "".
        /// </summary>
        private XmlNamespaceDecl FindNamespace(string prefix)
        {
            prefix = prefix == null ? "" : prefix;
            for (int level = namespaceScopes.w() - 1; level >= 0; level--)
            {
                ColumnIndex scope = (ColumnIndex)namespaceScopes.g(level);
                if (scope == null)
                    continue;
                for (int index = 0; index < scope.w(); index++)
                {
                    XmlNamespaceDecl decl = (XmlNamespaceDecl)scope.g(index);
                    if (prefix.Equals(decl.GetPrefix()))
                        return decl;
                }
            }
            return null;
        }

        /// <summary>
        /// This mirrors ResolveElementName for attributes. Only a colon after the first character
        /// splits the name, so ":x" keeps the whole name as its local part with no prefix.
        /// </summary>
        private NamespaceEntry ResolveAttributeName(string name)
        {
            NamespaceEntry entry = LookupName(name);
            if (entry != null)
            {
                string uri = GetAttributeNamespace(entry.G);
                if (uri != entry.M)
                    entry = RegisterPrefix(name, entry.G, entry.r, uri);
            }
            else
            {
                string localName = name;
                string prefix = "";
                int colon = name.IndexOf(':');
                if (colon > 0)
                {
                    prefix = StringSlicer.p(name, 0, colon);
                    localName = StringSlicer.x(name, colon + 1);
                }
                string uri = GetAttributeNamespace(prefix);
                entry = RegisterPrefix(name, prefix, localName, uri);
            }
            return entry;
        }

        /// <summary>
        /// charCount rises before dispatch, so inside the handlers it is the one-based position of
        /// c. For "&lt;a&gt;", charCount is 1 while '&lt;' is handled. lineNumber counts '\n'
        /// characters only.
        /// </summary>
        protected internal void ProcessChar(char c)
        {
            if (captureBuffer != null)
                captureBuffer.VJ(c);
            if (rawBuffer != null)
                rawBuffer.VJ(c);
            if (c == '\n')
                lineNumber++;
            charCount++;
            HandleChar(c);
        }

        /// <summary>
        /// At '&lt;', FlushText(2) separates trailing whitespace from the text before the tag.
        /// elementStart is set to charCount - 1, the zero-based position of '&lt;'. At a newline
        /// with splitTextOnNewline on, the line is reported at once.
        /// </summary>
        private void HandleTextChar(char c)
        {
            switch (c)
            {
                case '&':
                    entityBuffer.R(0);
                    state = TextEntity;
                    break;
                case '<':
                    elementStart = charCount - 1;
                    FlushText(2);
                    nameBuffer.R(0);
                    state = TagOpen;
                    break;
                case '\n':
                    AppendTextChar(c);
                    if (splitTextOnNewline)
                        FlushText(3);
                    break;
                default:
                    AppendTextChar(c);
                    break;
            }
        }

        /// <summary>
        /// Returns false only when c has already been handled again through HandleChar in Text
        /// state. The caller must then return at once, because the nested call has already updated
        /// previousChar. '!' and '?' start markup declarations and processing instructions, and '/'
        /// directly after '&lt;' starts an end tag.
        /// </summary>
        private bool HandleTagNameChar(char c)
        {
            if (IsNameChar(c))
            {
                nameBuffer.VJ(c);
                return true;
            }
            if (c == '!')
            {
                nameBuffer.R(0);
                FlushText(0);
                state = MarkupDeclaration;
                return true;
            }
            if (c == '?')
            {
                nameBuffer.R(0);
                FlushText(0);
                state = ProcessingInstruction;
                return true;
            }
            if (c == '/' && previousChar == '<')
            {
                state = EndTagName;
                return true;
            }
            // Inside a SCRIPT element, or when the name fails the filter, the '<' and the name
            // read so far become literal text. For example, "<b>" under the filter "ns:" is kept
            // as text.
            if (inScript || !MatchesFilter(nameBuffer))
            {
                AppendTextChar('<');
                AppendTextString(nameBuffer.ToString());
                state = Text;
                HandleChar(c);
                return false;
            }
            BeginElement();
            if (c == '>')
                EndStartTag();
            else
                state = InTag;
            return true;
        }

        /// <summary>
        /// This is the main dispatch on state. Branches that re-dispatch c to a new state return
        /// right after the nested call, so the previous-character update and the k check at the
        /// bottom run once for that character.
        /// </summary>
        private void HandleChar(char c)
        {
            switch (state)
            {
                // Whitespace after a tag is held in textBuffer. At the first other character, it
                // is reported as whitespace if that character is '<' or preserveWhitespace is off.
                // Otherwise it stays and becomes the start of the following text.
                case AfterTagEnd:
                    if (IsWhitespace(c))
                    {
                        AppendTextChar(c);
                        break;
                    }
                    if (c == '<' || !preserveWhitespace)
                        FlushText(1);
                    state = Text;
                    HandleTextChar(c);
                    break;
                case Text:
                    HandleTextChar(c);
                    break;
                case TextEntity:
                    if (IsNameChar(c) || c == '#')
                    {
                        entityBuffer.VJ(c);
                        break;
                    }
                    // With raw capture active, the entity name is put back into the text
                    // unresolved and the entity buffer is emptied.
                    if (!HasRawCapture())
                    {
                        ResolveEntity(c);
                        AppendTextString(entityValue.ToString());
                    }
                    else
                    {
                        AppendTextString(entityBuffer.ToString());
                        AppendTextChar(c);
                        entityBuffer.R(0);
                    }
                    // Any character other than ';' ends the entity without being consumed, so it
                    // is handled again in the state the entity returned to. For example, "&amp<"
                    // reports "amp" and then opens a tag at '<'.
                    state = Text;
                    // Any character other than ';' ends the entity without being consumed, so it
                    // is handled again in the state the entity returned to. For example, "&amp<"
                    // reports "amp" and then opens a tag at '<'.
                    if (c != ';')
                    {
                        HandleChar(c);
                        return;
                    }
                    break;
                case UnquotedValueEntity:
                    if (IsNameChar(c) || c == '#')
                    {
                        entityBuffer.VJ(c);
                        break;
                    }
                    // In unquoted values the entity is resolved even with raw capture active, and
                    // the result goes into nameBuffer as part of the value.
                    ResolveEntity(c);
                    nameBuffer.VJ(entityValue.ToString());
                    state = UnquotedValue;
                    if (c != ';')
                    {
                        HandleChar(c);
                        return;
                    }
                    break;
                case SingleQuotedValueEntity:
                    if (IsNameChar(c) || c == '#')
                    {
                        entityBuffer.VJ(c);
                        break;
                    }
                    // With raw capture active, the '&', the name and the terminator go into the
                    // value as written instead of being resolved.
                    if (!HasRawCapture())
                    {
                        ResolveEntity(c);
                        nameBuffer.VJ(entityValue.ToString());
                    }
                    else
                    {
                        nameBuffer.VJ("&");
                        nameBuffer.VJ(entityBuffer.ToString());
                        nameBuffer.VJ(c);
                        entityBuffer.R(0);
                    }
                    state = SingleQuotedValue;
                    if (c != ';')
                    {
                        HandleChar(c);
                        return;
                    }
                    break;
                case DoubleQuotedValueEntity:
                    if (IsNameChar(c) || c == '#')
                    {
                        entityBuffer.VJ(c);
                        break;
                    }
                    ResolveEntity(c);
                    nameBuffer.VJ(entityValue.ToString());
                    state = DoubleQuotedValue;
                    if (c != ';')
                    {
                        HandleChar(c);
                        return;
                    }
                    break;
                // '>' ends the instruction only when the character before it was '?'. A lone '>'
                // inside the body is kept as content.
                case ProcessingInstruction:
                    if (c == '>' && previousChar == '?')
                    {
                        if (nameBuffer.f() > 0)
                            nameBuffer.R(nameBuffer.f() - 1);
                        EmitXmlDeclaration();
                        state = AfterTagEnd;
                        break;
                    }
                    nameBuffer.VJ(c);
                    break;
                // The '-' that led here is already in nameBuffer. A second '-' discards it and
                // opens a comment, while any other character turns the construct into an ordinary
                // declaration.
                case CommentStart:
                    if (c == '-')
                    {
                        nameBuffer.R(0);
                        state = Comment;
                        break;
                    }
                    state = Declaration;
                    nameBuffer.VJ(c);
                    break;
                case Comment:
                    if (c == '-')
                    {
                        state = CommentDash;
                        break;
                    }
                    nameBuffer.VJ(c);
                    break;
                // A single '-' inside the body is restored, together with the following character,
                // since previousChar is that '-'. "--" ends the body, which is emitted at once
                // unless raw capture is active; in that case emission waits for the '>'.
                case CommentDash:
                    if (c == '-')
                    {
                        if (!HasRawCapture())
                            EmitComment();
                        state = CommentEnd;
                        break;
                    }
                    nameBuffer.VJ(previousChar);
                    nameBuffer.VJ(c);
                    state = Comment;
                    break;
                // After "--", only '>' is accepted, otherwise error 204 is thrown. With
                // htmlComments on, whitespace is skipped and another '-' returns to CommentStart,
                // so runs of dashes before '>' are tolerated.
                case CommentEnd:
                    if (htmlComments)
                    {
                        if (c == '-')
                        {
                            state = CommentStart;
                            break;
                        }
                        if (char.IsWhiteSpace(c))
                            break;
                    }
                    if (c != '>')
                        throw new ExceptionText(204, "Invalid XML: extra characters in comment declaration.");
                    if (HasRawCapture())
                        EmitComment();
                    state = AfterTagEnd;
                    break;
                // Reached after "<!["; the name runs up to the next '['. A "<![name]>" form with
                // no body is emitted directly.
                case SectionName:
                    if (c == '[')
                    {
                        state = SectionContent;
                        break;
                    }
                    if (c == '>' && previousChar == ']')
                    {
                        nameBuffer.R(nameBuffer.f() - 1);
                        EmitSection();
                        state = Text;
                    }
                    else
                    {
                        nameBuffer.VJ(c);
                    }
                    break;
                // The body collects in textBuffer, which was flushed when '!' was seen, so it
                // holds only this section. The section ends at "]]>", found through previousChar
                // and beforePreviousChar, and the two ']' already collected are taken off before
                // EmitSection.
                case SectionContent:
                    if (c == '>' && previousChar == ']' && beforePreviousChar == ']')
                    {
                        textBuffer.R(textBuffer.f() - 2);
                        EmitSection();
                        state = Text;
                        break;
                    }
                    textBuffer.VJ(c);
                    break;
                // This decides what "<!" introduces: '[' a section, '-' a possible comment, '>' an
                // empty "<!>" that is dropped, and anything else a declaration.
                case MarkupDeclaration:
                    if (c == '[')
                    {
                        state = SectionName;
                        break;
                    }
                    if (c == '-')
                    {
                        nameBuffer.VJ(c);
                        state = CommentStart;
                        break;
                    }
                    if (c == '>')
                    {
                        state = AfterTagEnd;
                        break;
                    }
                    state = Declaration;
                    nameBuffer.VJ(c);
                    break;
                // Quotes and '[' move to states where '>' does not end the declaration, so an
                // internal subset such as "[<!ENTITY x 'y'>]" stays inside one declaration.
                case Declaration:
                    if (c == '>')
                    {
                        state = AfterTagEnd;
                        EmitMarkupDeclaration();
                        break;
                    }
                    if (c == '[')
                        state = DeclarationBracket;
                    else if (c == '"')
                        state = DeclarationDoubleQuote;
                    else if (c == '\'')
                        state = DeclarationSingleQuote;
                    nameBuffer.VJ(c);
                    break;
                case DeclarationBracket:
                    if (c == ']')
                        state = Declaration;
                    nameBuffer.VJ(c);
                    break;
                case DeclarationSingleQuote:
                    if (c == '\'')
                        state = Declaration;
                    nameBuffer.VJ(c);
                    break;
                case DeclarationDoubleQuote:
                    if (c == '"')
                        state = Declaration;
                    nameBuffer.VJ(c);
                    break;
                // '<' was the previous character, so charCount - 2 is its zero-based position; for
                // "<a", charCount is 2 at 'a' and elementStart becomes 0. A character that cannot
                // start a name, as in "a < b", turns the '<' back into text and is handled again.
                case TagOpen:
                    elementStart = charCount - 2;
                    if (!(IsNameStartChar(c) || c == '/' || c == '?' || c == '!'))
                    {
                        AppendTextChar('<');
                        state = Text;
                        HandleChar(c);
                        return;
                    }
                    state = TagName;
                    if (!HandleTagNameChar(c))
                        return;
                    break;
                case TagName:
                    if (!HandleTagNameChar(c))
                        return;
                    break;
                // Whitespace and '/' between attributes are skipped, but '/' is still recorded as
                // previousChar; EndStartTag relies on that to detect a self-closing tag.
                case InTag:
                    if (IsWhitespace(c) || c == '/')
                        break;
                    if (c == '>')
                    {
                        EndStartTag();
                        break;
                    }
                    nameBuffer.VJ(c);
                    state = AttributeName;
                    break;
                // A name ended by whitespace may still be followed by '='. A name ended by '>' or
                // '/' has no value and is finished with an empty one, as in "<input disabled>".
                case AttributeName:
                    if (IsWhitespace(c) || c == '>' || c == '=' || c == '/')
                    {
                        EndAttributeName();
                        if (IsWhitespace(c))
                        {
                            state = AfterAttributeName;
                            break;
                        }
                        if (c != '=')
                            EndAttribute();
                        if (c == '>')
                        {
                            EndStartTag();
                            break;
                        }
                        state = c == '=' ? BeforeAttributeValue : AfterAttributeName;
                    }
                    else
                    {
                        nameBuffer.VJ(c);
                    }
                    break;
                // Spaces around '=' are allowed, as in "a = 'x'". A new name character instead
                // means the previous attribute had no value.
                case AfterAttributeName:
                    if (IsWhitespace(c))
                        break;
                    switch (c)
                    {
                        case '>':
                            EndAttribute();
                            EndStartTag();
                            break;
                        case '=':
                            state = BeforeAttributeValue;
                            break;
                        default:
                            EndAttribute();
                            nameBuffer.VJ(c);
                            state = AttributeName;
                            break;
                    }
                    break;
                // A '>' right after '=' throws error 204 under strict parsing; otherwise the
                // attribute is finished with an empty value.
                case BeforeAttributeValue:
                    if (IsWhitespace(c))
                        break;
                    switch (c)
                    {
                        case '>':
                            if (strictParsing)
                                throw new ExceptionText(204, "Invalid XML markup.");
                            EndAttribute();
                            EndStartTag();
                            break;
                        case '\'':
                            state = SingleQuotedValue;
                            break;
                        case '"':
                            state = DoubleQuotedValue;
                            break;
                        case '&':
                            entityBuffer.R(0);
                            state = UnquotedValueEntity;
                            break;
                        default:
                            nameBuffer.VJ(c);
                            state = UnquotedValue;
                            break;
                    }
                    break;
                // An unquoted value ends at whitespace or '>'. In "<a b=c/>", the '/' first joins
                // the value, and the R call on nameBuffer before EndAttribute handles it when '>'
                // follows it.
                case UnquotedValue:
                    if (c == '&')
                    {
                        entityBuffer.R(0);
                        state = UnquotedValueEntity;
                    }
                    else if (IsWhitespace(c) || c == '>')
                    {
                        if (c == '>' && previousChar == '/')
                            nameBuffer.R(nameBuffer.f() - 1);
                        EndAttribute();
                        if (c == '>')
                        {
                            EndStartTag();
                            break;
                        }
                        state = InTag;
                    }
                    else
                    {
                        nameBuffer.VJ(c);
                    }
                    break;
                // Inside a quoted value, only '&' and the matching quote are special, so '<', '>'
                // and the other quote character are kept as value characters.
                case SingleQuotedValue:
                    switch (c)
                    {
                        case '&':
                            entityBuffer.R(0);
                            state = SingleQuotedValueEntity;
                            break;
                        case '\'':
                            EndAttribute();
                            state = InTag;
                            break;
                        default:
                            nameBuffer.VJ(c);
                            break;
                    }
                    break;
                case DoubleQuotedValue:
                    switch (c)
                    {
                        case '&':
                            entityBuffer.R(0);
                            state = DoubleQuotedValueEntity;
                            break;
                        case '"':
                            EndAttribute();
                            state = InTag;
                            break;
                        default:
                            nameBuffer.VJ(c);
                            break;
                    }
                    break;
                // previousChar is '/' only for the first character after "</". If that character
                // cannot start a name, as in "</ ", the "</" becomes text. Otherwise the name
                // collects until a non-name character, which is handled again in EndTagEnd.
                case EndTagName:
                    if (previousChar == '/' && !IsNameStartChar(c))
                    {
                        AppendTextString("</");
                        state = Text;
                        HandleChar(c);
                    }
                    else if (IsNameChar(c))
                    {
                        nameBuffer.VJ(c);
                    }
                    else
                    {
                        state = EndTagEnd;
                        HandleChar(c);
                    }
                    break;
                // Whitespace after the end-tag name is skipped. A name failing the filter is
                // restored as literal text. Anything other than '>' after the name moves to
                // AfterEndTag.
                case EndTagEnd:
                    if (!IsWhitespace(c))
                    {
                        if (!MatchesFilter(nameBuffer))
                        {
                            AppendTextString("</");
                            AppendTextString(nameBuffer.ToString());
                            state = Text;
                            HandleChar(c);
                            return;
                        }
                        CloseElement(NotSelfClosing);
                        state = c != '>' ? AfterEndTag : AfterTagEnd;
                    }
                    break;
                // Under strict parsing, extra content in an end tag throws error 204. Otherwise
                // characters are dropped up to '>', which returns to Text instead of AfterTagEnd.
                case AfterEndTag:
                    if (strictParsing)
                        throw new ExceptionText(204, "Invalid XML markup.");
                    if (c == '>')
                        state = Text;
                    break;
                default:
                    break;
            }
            beforePreviousChar = previousChar;
            previousChar = c;
            // The CheckPendingException option controls whether k runs after each character.
            if (checkPendingException)
                k();
        }

        /// <summary>
        /// Each Report method forwards to one fixed ILogWriter method and does nothing when no
        /// listener was given.
        /// </summary>
        public void ReportText(string text)
        {
            if (logWriter != null)
                logWriter.LogInfo(text);
        }

        public void ReportNamespace(string prefix, string uri)
        {
            if (logWriter != null)
                logWriter.LogMessage(prefix, uri);
        }

        public void ReportNamespaceEnd(string uri)
        {
            if (logWriter != null)
                logWriter.LogError(uri);
        }

        public void ReportWhitespace(string text)
        {
            if (logWriter != null)
                logWriter.LogDebug(text);
        }

        /// <summary>
        /// The value goes to the listener in a one-element array, and the array entry is then
        /// written back into value through R and VJ; this lets the listener's entry replace the
        /// text the caller uses.
        /// </summary>
        public void ReportEntity(string name, TextBuilder value)
        {
            if (logWriter != null)
            {
                string[] values = new string[] { value.ToString() };
                logWriter.LogList(name, values);
                value.R(0);
                value.VJ(values[0]);
            }
        }

        public void ReportStartElement(string namespaceUri, string localName, string qualifiedName, bool selfClosing)
        {
            if (logWriter != null)
                logWriter.LogDetail(namespaceUri, localName, qualifiedName, selfClosing);
        }

        public void ReportEndElement(string namespaceUri, string localName, string qualifiedName, bool selfClosing)
        {
            if (logWriter != null)
                logWriter.LogEntry(namespaceUri, localName, qualifiedName, selfClosing);
        }

        public void ReportXmlDeclaration(string text)
        {
            if (logWriter != null)
                logWriter.LogFatal(text);
        }

        public void ReportComment(string text)
        {
            if (logWriter != null)
                logWriter.LogWarning(text);
        }

        public void ReportDeclaration(string name, string text)
        {
            if (logWriter != null)
                logWriter.LogPair(name, text);
        }

        public void ReportProcessingInstruction(string text)
        {
            if (logWriter != null)
                logWriter.LogTrace(text);
        }

        /// <summary>
        /// Forwards the code and the message unchanged to the listener's LogCode.
        /// </summary>
        public override void ReportPosition(int code, string message)
        {
            if (logWriter != null)
                logWriter.LogCode(code, message);
        }
    }
}
