/*
 * Receives parse events for interchanges, functional groups, transactions, segments and text, and
 * forwards each one to an optional IX12Listener, passing along the writer's u() text. When the
 * parse mode allows, it also builds an X12Node tree. The tree hangs under a root node that is
 * created lazily, and a moving currentNode cursor marks where new nodes attach. The openLevels bit
 * flags track which envelopes are open, and the delimiter setters rely on them. ReadSetting
 * exposes the options as named text settings. XPath-like queries over the built tree support
 * select, test and an indented XML-style dump.
 */
using System;
using System.Text;

namespace ConnectionProperties
{
      class X12ParserHandler : X12Options, IEdiSettings
    {
        /// <summary>
        /// Defaults to "ASCII" and is only stored and returned through the "Encoding" setting.
        /// </summary>
        private String encodingName;
        /// <summary>
        /// Kept in the range 0 to 3 by SetParseMode. Mode 3 turns off tree building, and the other
        /// modes pick how new nodes attach.
        /// </summary>
        private int parseMode;
        private long position;
        /// <summary>
        /// Bit flags: 1 is set between StartInterchange and EndInterchange, 2 inside a functional
        /// group, and 4 inside a transaction.
        /// </summary>
        private int openLevels;
        /// <summary>
        /// When true, SelectXPath stores the node's own i() path in currentXPath instead of the
        /// path text the caller passed in.
        /// </summary>
        private bool resolveXPathOnSet;
        private bool finished;
        private String basePath;
        private String pendingText;
        private String currentXPath;
        private SegmentWriter writer;
        private ControlNode currentControl;
        private X12Node root;
        /// <summary>
        /// This is the start node for relative paths in FindNode. When it is null, relative paths
        /// start from root.
        /// </summary>
        private X12Node selectedNode;
        private readonly X12NodeFactory nodeFactory = new X12NodeFactory();
        private ByteStream stream = null;
        /// <summary>
        /// Tree cursor. Start events descend into the new node, end events climb back through G(),
        /// and segments attach beneath it.
        /// </summary>
        private X12Node currentNode;
        private bool useSchemaId;
        private bool preserveWhitespace;
        /// <summary>
        /// Kept here as well as in the writer so that ResetState can apply the same value to the
        /// writer again.
        /// </summary>
        private bool allowShortIsa;
        private String isaDelimiter;
        /// <summary>
        /// When true, the delimiter and release-character setters throw until an interchange is
        /// open.
        /// </summary>
        private bool changeDelimiterCheck;
        /// <summary>
        /// Stays null unless the source object implements IX12Listener. In that case every Raise
        /// method does nothing.
        /// </summary>
        private IX12Listener listener;
        public X12ParserHandler(Object listenerSource, Object options) : 
                
                
                base(options)
        {
            // Any other object type is ignored and no error is raised, so events from this handler
            // go nowhere.
            if (!(listenerSource == null) && (listenerSource is IX12Listener)) {
                listener = (IX12Listener) listenerSource;
            }
            // The writer must exist before InitializeDefaults runs, because ResetState calls into
            // it.
            this.writer = new SegmentWriter(this);
            this.writer.w(this);
            this.InitializeDefaults();
            // Standard 0 is the default. A subclass can override it with its own SetStandard call
            // after this constructor returns.
            this.SetStandard(0);
        }
        private void InitializeDefaults()
        {
            // Parse mode 0 means tree building is on, with attach mode 0 for both root and group
            // levels.
            this.parseMode = 0;
            this.useSchemaId = false;
            this.preserveWhitespace = false;
            this.allowShortIsa = false;
            this.isaDelimiter = "";
            this.stream = null;
            this.basePath = "";
            this.pendingText = "";
            this.encodingName = "ASCII";
            this.changeDelimiterCheck = true;
            // Clears the per-parse state and then passes the stored allowShortIsa and isaDelimiter
            // values to the writer again.
            this.ResetState();
        }
        private void ResetState()
        {
            this.position = 0L;
            this.finished = false;
            this.openLevels = 0;
            this.currentControl = null;
            this.selectedNode = null;
            // Clearing root means the next StartInterchange creates a fresh root node, and XPath
            // queries throw 1013 until then.
            this.root = null;
            this.currentNode = null;
            this.writer.N();
            this.currentXPath = "";
            this.writer.F(this.allowShortIsa);
            this.writer.e(this.isaDelimiter);
        }
        public override void SetStandard(int standard)
        {
            // The base call runs first, so GetActiveRule returns the rule for the new standard.
            base.SetStandard(standard);
            EdiDialect dialect = this.GetActiveRule();
            // Only a dialect with id 2 is cast to GsRule. It receives preserveWhitespace as it
            // stands now, so a later "PreserveWhitespace" setting only takes effect at the next
            // SetStandard call.
            if (dialect.GetDialectId() == 2) {
                GsRule rule = (GsRule) dialect;
                rule.w(this.preserveWhitespace);
            }
            this.writer.Q(this.GetActiveRule());
        }
        public String GetEncodingName()
        {
            String value = this.encodingName;
            return value;
        }
        public void SetEncodingName(String value)
        {
            this.encodingName = value;
        }
        public int GetParseMode()
        {
            int value = this.parseMode;
            return value;
        }
        public void SetParseMode(int value)
        {
            this.parseMode = value;
            // Out-of-range values are clamped to 3 rather than rejected. For example, -1 and 7
            // both become 3, which disables tree building.
            if (this.parseMode < 0 || this.parseMode > 3) {
                this.parseMode = 3;
            }
        }
        public void SetBasePath(String value)
        {
            this.basePath = value;
        }
        private bool IsResolveOnSet()
        {
            bool value = this.resolveXPathOnSet;
            return value;
        }
        public void SetResolveOnSet(bool value)
        {
            this.resolveXPathOnSet = value;
        }
        public String GetCurrentXml()
        {
            String value = this.writer.u();
            return value;
        }
        public void ValidateXPath(String xpath)
        {
            // An empty path, a null path and "." are accepted without any lookup, which leaves the
            // selection unchanged.
            if (xpath == null || xpath.Length == 0 || xpath.Equals(".")) {
                return;
            }
            if (!(this.SelectXPath(xpath))) {
                // A path that matches no node raises error 1012. A tree that was never built
                // raises 1013 from SelectXPath instead.
                throw new EdiException(1012, "Invalid XPath.");
            }
        }
        /// <summary>
        /// Despite its name, this method returns the XML-style dump that the "PrintXML" and
        /// "PrintXElements" settings expose. It formats each node reached from root.Yqq() through
        /// successive D() calls at depth 0. With no tree it returns an empty string.
        /// </summary>
        public String IsSpaceDelimiterAllowed()
        {
            String text = "";
            if (this.root != null) {
                X12Node child = this.root.Yqq();
                while (!(child == null))
                {
                    text += this.FormatNode(child, 0);
                    child = child.D();
                }
            }
            String result = text;
            return result;
        }
        /// <summary>
        /// Each branch matches a setting name with request.u. When request.l() is true, the branch
        /// returns the current value as text. Otherwise it applies the value carried by the request
        /// and leaves the result empty. Booleans are rendered with C# ToString, so true becomes
        /// "True". Names that no branch matches fall through to the base class.
        /// </summary>
        protected internal override String ReadSetting(ChannelRequest request)
        {
            String result = "";
            if (request.u("Encoding")) {
                if (request.l()) {
                    result = this.GetEncodingName();
                } else {
                    this.SetEncodingName(request.i());
                }
            } else if (request.u("CrossFieldValidationEnabled")) {
                if (request.l()) {
                    // The value comes from the writer's G() flag, which the
                    // "CrossFieldValidationEnabled" setting writes through j().
                    result = "" + this.IsCheckingIsaQualifiers();
                } else {
                    this.SetCrossFieldValidation(request.G());
                }
            } else if (request.u("FieldDatatypeValidationEnabled")) {
                if (request.l()) {
                    result = "" + this.IsDatatypeValidationEnabled();
                } else {
                    this.SetDatatypeValidation(request.G());
                }
            } else if (request.u("ResolveXPathOnSet")) {
                if (request.l()) {
                    result = "" + this.IsResolveOnSet();
                } else {
                    this.SetResolveOnSet(request.G());
                }
            } else if (request.u("ElementDelimiter")) {
                if (request.l()) {
                    result = "" + this.GetElementDelimiter();
                } else {
                    this.SetElementDelimiter(this.ReadCharProperty(request));
                }
            } else if (request.u("SegmentDelimiter")) {
                if (request.l()) {
                    result = "" + this.GetSegmentDelimiter();
                } else {
                    this.SetSegmentDelimiter(this.ReadCharProperty(request));
                }
            } else if (request.u("ComponentDelimiter")) {
                if (request.l()) {
                    result = "" + this.GetComponentDelimiter();
                } else {
                    this.SetComponentDelimiter(this.ReadCharProperty(request));
                }
            } else if (request.u("ChangeDelimiterCheck")) {
                if (request.l()) {
                    result = "" + this.changeDelimiterCheck;
                } else {
                    this.changeDelimiterCheck = request.G();
                }
            } else if (request.u("ReleaseChar")) {
                if (request.l()) {
                    result = "" + this.GetReleaseChar();
                } else {
                    this.SetReleaseChar(this.ReadCharProperty(request));
                }
            } else if (request.u("ConvertToXML")) {
                if (request.l()) {
                    // Reading this setting always yields an empty string. Only the write path does
                    // any work, converting the request's t() input and returning the output.
                    result = "";
                } else {
                    result = this.ConvertToXml(request.t());
                }
            } else if (request.u("HasXPath") && !request.l()) {
                result = "" + this.HasXPath(request.i());
            } else if ((request.u("PrintXElements") || request.u("PrintXML")) && request.l()) {
                result = this.IsSpaceDelimiterAllowed();
            } else if (request.u("AllowShortISA")) {
                if (request.l()) {
                    result = "" + this.IsShortIsaAllowed();
                } else {
                    this.SetAllowShortIsa(request.G());
                }
            } else if (request.u("ISADelimiter")) {
                if (request.l()) {
                    // A null delimiter from the writer is reported as an empty string.
                    result = this.GetIsaDelimiter() ?? "";
                } else {
                    this.SetIsaDelimiter(request.i());
                }
            } else if (request.u("AllowTrailingSeparator")) {
                if (request.l()) {
                    result = "" + this.IsTrailingSeparatorAllowed();
                } else {
                    this.SetAllowTrailingSeparator(request.G());
                }
            } else if (request.u("UseSchemaId")) {
                if (request.l()) {
                    result = "" + this.useSchemaId;
                } else {
                    this.useSchemaId = request.G();
                }
            } else if (request.u("PreserveWhitespace")) {
                if (request.l()) {
                    result = "" + this.preserveWhitespace;
                } else {
                    this.preserveWhitespace = request.G();
                }
            } else if (request.u("ExtraData") && request.l()) {
                result = this.GetCurrentXml();
            } else {
                result = base.ReadSetting(request);
            }
            return result;
        }
        private char GetComponentDelimiter()
        {
            char value = base.GetCurrentSegment().a();
            return value;
        }
        private void SetComponentDelimiter(char value)
        {
            // Changing a delimiter is allowed only while bit 1 is set, that is, inside an
            // interchange. For example, openLevels 6 (group and transaction bits only) gives 6 & 1
            // = 0 and throws 1100. Setting changeDelimiterCheck to false skips this check.
            if (this.changeDelimiterCheck && (this.openLevels & 1) == 0) {
                throw new EdiException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            }
            base.GetCurrentSegment().y(value);
        }
        private char GetElementDelimiter()
        {
            char value = base.GetCurrentSegment().j();
            return value;
        }
        private void SetElementDelimiter(char value)
        {
            // Same interchange-open rule as SetComponentDelimiter, with error 1100 when bit 1 is
            // clear.
            if (this.changeDelimiterCheck && (this.openLevels & 1) == 0) {
                throw new EdiException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            }
            base.GetCurrentSegment().t(value);
        }
        private char GetSegmentDelimiter()
        {
            char value = base.GetCurrentSegment().i();
            return value;
        }
        private void SetSegmentDelimiter(char value)
        {
            // Same interchange-open rule as SetComponentDelimiter, with error 1100 when bit 1 is
            // clear.
            if (this.changeDelimiterCheck && (this.openLevels & 1) == 0) {
                throw new EdiException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            }
            base.GetCurrentSegment().D(value);
        }
        private char GetReleaseChar()
        {
            char value = base.GetCurrentSegment().o();
            return value;
        }
        private void SetReleaseChar(char value)
        {
            // The release character follows the same interchange-open rule as the delimiters.
            if (this.changeDelimiterCheck && (this.openLevels & 1) == 0) {
                throw new EdiException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
            }
            base.GetCurrentSegment().G(value);
        }
        public bool IsCheckingIsaQualifiers()
        {
            bool value = this.writer.G();
            return value;
        }
        public void SetCrossFieldValidation(bool value)
        {
            this.writer.j(value);
        }
        private bool IsDatatypeValidationEnabled()
        {
            bool value = this.writer.H();
            return value;
        }
        protected internal void SetDatatypeValidation(bool value)
        {
            this.writer.i(value);
        }
        private bool IsTrailingSeparatorAllowed()
        {
            bool value = this.writer.p();
            return value;
        }
        protected internal void SetAllowTrailingSeparator(bool value)
        {
            this.writer.V(value);
        }
        private bool IsShortIsaAllowed()
        {
            bool value = this.writer.i();
            return value;
        }
        protected internal void SetAllowShortIsa(bool value)
        {
            // The field copy lets ResetState apply the value to the writer again later.
            this.allowShortIsa = value;
            this.writer.F(value);
        }
        private String GetIsaDelimiter()
        {
            String value = this.writer.X();
            return value;
        }
        private void SetIsaDelimiter(String value)
        {
            // As with allowShortIsa, the field copy lets ResetState pass this value to the writer
            // again.
            this.isaDelimiter = value;
            this.writer.e(value);
        }
        /// <summary>
        /// Empty, null and "." return false without touching the selection. Any other path needs a
        /// built tree, or error 1013 is thrown. When a match is found it becomes selectedNode, so
        /// later relative paths start from it. Its control node, if any, gets z(). A miss leaves
        /// the previous selection and currentXPath unchanged.
        /// </summary>
        private bool SelectXPath(String xpath)
        {
            bool found;
            if (xpath == null || xpath.Length == 0 || xpath.Equals(".")) {
                found = false;
            } else {
                if (this.root == null) {
                    throw new EdiException(1013, "DOM tree unavailable (set BuildDOM and reparse).");
                }
                X12Node node = this.FindNode(xpath);
                if (!(node == null)) {
                    this.selectedNode = node;
                    ControlNode control = this.selectedNode.YqK();
                    if (!(control == null)) {
                        control.z();
                    }
                    this.currentXPath = xpath;
                    if (this.resolveXPathOnSet) {
                        this.currentXPath = node.i();
                    }
                }
                found = !(node == null);
            }
            return found;
        }
        /// <summary>
        /// Uses the same lookup as SelectXPath but never changes selectedNode or currentXPath.
        /// </summary>
        private bool HasXPath(String xpath)
        {
            bool found;
            if (xpath == null || xpath.Length == 0 || xpath.Equals(".")) {
                found = false;
            } else {
                if (this.root == null) {
                    throw new EdiException(1013, "DOM tree unavailable (set BuildDOM and reparse).");
                }
                found = !(this.FindNode(xpath) == null);
            }
            return found;
        }
        /// <summary>
        /// Maps parse mode 2 to attach mode 1 and every other mode to 0. This mode is used when
        /// group and transaction nodes attach under their parent.
        /// </summary>
        private int GetGroupAttachMode()
        {
            int mode;
            switch (this.GetParseMode())
            {
                case 0:
                
                case 1:
                        mode = 0;
                        break;
                case 2:
                        mode = 1;
                        break;
                default:
                        mode = 0;
                        break;
            }
            return mode;
        }
        /// <summary>
        /// Maps parse modes 1 and 2 to attach mode 1, and modes 0 and 3 to 0. This mode is used
        /// when an interchange node attaches to the root.
        /// </summary>
        private int GetRootAttachMode()
        {
            int mode;
            switch (this.GetParseMode()) {
                    case 0:
                        mode = 0;
                        break;
                    
                    case 1:
                    
                    case 2:
                        mode = 1;
                        break;
                    default:
                        mode = 0;
                        break;
            }
            return mode;
        }
        private bool IsBuildingTree()
        {
            bool value = !(this.GetParseMode() == 3);
            return value;
        }
        /// <summary>
        /// Climbs through G() until reaching a node whose YqL() is 3, the kind StartInterchange
        /// creates, or until running out of nodes.
        /// </summary>
        private void MoveToInterchangeNode()
        {
            while (!(this.currentNode == null) && (this.currentNode.YqL() != 3))
            {
                this.currentNode = this.currentNode.G();
            }
        }
        /// <summary>
        /// Climbs until YqL() is 5, the kind StartTransaction creates.
        /// </summary>
        private void MoveToTransactionNode()
        {
            while (!(this.currentNode == null) && (this.currentNode.YqL() != 5))
            {
                this.currentNode = this.currentNode.G();
            }
        }
        /// <summary>
        /// Climbs until YqL() is 4, the kind StartFunctionalGroup creates.
        /// </summary>
        private void MoveToGroupNode()
        {
            while (!(this.currentNode == null) && (this.currentNode.YqL() != 4))
            {
                this.currentNode = this.currentNode.G();
            }
        }
        /// <summary>
        /// Returns 0 when V() is zero or below. Otherwise it converts the current text of field
        /// i(0) with EdiStrings.o. The end-group and end-transaction events report this value.
        /// </summary>
        private int GetCountValue(ControlNode node)
        {
            int count;
            if (node.V() <= 0) {
                count = 0;
            } else {
                FieldRepetitions field = node.i(0);
                count = EdiStrings.o(field.CurrentText());
            }
            return count;
        }
        /// <summary>
        /// A leading "/" makes the path absolute and prefixes it with "root", so "/ISA/GS" becomes
        /// "root/ISA/GS" and the search starts at root. A relative path starts at selectedNode, or
        /// at root when nothing is selected. The walk is handed to start.i with the "/"-split
        /// tokens. When tokens.G() is false or there is no start node, the result is null.
        /// </summary>
        private X12Node FindNode(String path)
        {
            bool absolute = false;
            if (path.StartsWith("/", StringComparison.Ordinal)) {
                absolute = true;
                path = "root" + path;
            }
            X12Node start = null;
            if (absolute || this.selectedNode == null) {
                start = this.root;
            } else {
                start = this.selectedNode;
            }
            HeaderReader tokens = new HeaderReader(path, "/");
            tokens.F(true);
            if (tokens.G() && (!(start == null))) {
                start = start.i(tokens, absolute);
            } else {
                start = null;
            }
            X12Node result = start;
            return result;
        }
        /// <summary>
        /// Runs a separate EdiTranslator over the given input, sharing this handler's schema
        /// registry. Standards 0, 1, 3, 4 and 5 map to component types 1, 0, 2, 3 and 4, each with
        /// format code 0. Standard 2 and any other value keep the translator's own defaults. The
        /// translator's GetStandard() text is returned as the result.
        /// </summary>
        private String ConvertToXml(String input)
        {
            EdiTranslator translator = new EdiTranslator(null, new Object());
            translator.SetSchemaRegistry(this.GetSchemaRegistry());
            translator.SetInputFile(input);
            if (this.GetStandard() == 0) {
                translator.SetComponentType(1);
                translator.SetFormatCode(0);
            } else {
                if (this.GetStandard() == 1) {
                    translator.SetComponentType(0);
                    translator.SetFormatCode(0);
                } else {
                    if (this.GetStandard() == 3) {
                        translator.SetComponentType(2);
                        translator.SetFormatCode(0);
                    } else {
                        if (this.GetStandard() == 4) {
                            translator.SetComponentType(3);
                            translator.SetFormatCode(0);
                        } else {
                            if (this.GetStandard() == 5) {
                                translator.SetComponentType(4);
                                translator.SetFormatCode(0);
                            }
                        }
                    }
                }
            }
            translator.GetDepth();
            String result = translator.GetStandard();
            return result;
        }
        private String FormatNode(X12Node node, int depth)
        {
            StringBuilder builder = new StringBuilder();
            String indent = "";
            // Adds two spaces per depth level, so depth 2 gives a four-space indent.
            for (int i = 0; (i < depth); i++) {
                indent += "  ";
            }
            builder.Append(indent);
            builder.Append("<");
            builder.Append(node.Yqs());
            // The tag attribute is written only when EdiStrings.D rejects YqI(). Each field of the
            // node's control then becomes a name="value" attribute, with the value emitted through
            // GsRule.S.
            if (!(EdiStrings.D(node.YqI()))) {
                builder.Append(" tag=\"");
                builder.Append(node.YqI());
                builder.Append("\"");
            }
            ControlNode control = node.YqK();
            if (!(control == null)) {
                for (int i = 0; (i < control.V()); i++) {
                    FieldRepetitions field = control.i(i);
                    builder.Append(" ");
                    builder.Append(field.DisplayName());
                    builder.Append("=\"");
                    GsRule.S(field.CurrentValue(), builder);
                    builder.Append("\"");
                }
            }
            X12Node child = node.Yqq();
            // A node without children is written as a self-closing element. Otherwise its children
            // follow one level deeper, then a closing tag at this node's own indent. Every line
            // ends in CRLF.
            if (child == null) {
                builder.Append("/>\r\n");
            } else {
                builder.Append(">\r\n");
                while (!(child == null))
                {
                    builder.Append(this.FormatNode(child, (depth + 1)));
                    child = child.D();
                }
                builder.Append(indent);
                builder.Append("</");
                builder.Append(node.Yqs());
                builder.Append(">\r\n");
            }
            String result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Bit 1 is set before the event fires, so the listener's StartInterchange handler can
        /// already change delimiters.
        /// </summary>
        public void StartInterchange(ControlNode node)
        {
            this.currentControl = node;
            this.openLevels |= 1;
            if (this.IsBuildingTree()) {
                this.currentNode = this.nodeFactory.Q(3, node);
                // The root (kind 6) is created only once per reset. Later interchanges attach to
                // the same root using the root attach mode.
                if (this.root == null) {
                    this.root = this.nodeFactory.S(6);
                }
                this.root.Px(this.currentNode, this.GetRootAttachMode());
            }
            String controlNumber = "";
            EdiDialect dialect = this.GetActiveRule();
            try
            {
                controlNumber = dialect.GetFunctionalId(node);
            } catch (Exception ) {
                this.ValidateAndWrite(10, "IX Control Number is missing.", node.u(), node.B(), "000", "8", "1", (node.V() + 1), node.r((node.V() + 1)), node.w((node.V() + 1)));
            }
            this.RaiseStartInterchange(node.B(), controlNumber, this.writer.u());
        }
        public void EndInterchange(ControlNode node)
        {
            this.currentControl = node;
            // Clearing bit 1 blocks delimiter changes again once the interchange closes.
            this.openLevels &= (~1);
            if (this.IsBuildingTree()) {
                // Climbs to the interchange node first, so unclosed groups or transactions beneath
                // it are skipped over. Then it steps one level above the interchange.
                this.MoveToInterchangeNode();
                this.currentNode = this.currentNode.G();
            }
            String controlNumber = "";
            EdiDialect dialect = this.GetActiveRule();
            try
            {
                controlNumber = dialect.GetSegmentTag(node);
            } catch (EdiException ) {
                this.ValidateAndWrite(10, "IX End Control Number is missing.", node.u(), node.B(), "000", "8", "1", (node.V() + 1), node.r((node.V() + 1)), node.w((node.V() + 1)));
            }
            this.RaiseEndInterchange(node.B(), controlNumber, this.writer.u());
        }
        public void StartFunctionalGroup(ControlNode node)
        {
            this.currentControl = node;
            this.openLevels |= 2;
            if (this.IsBuildingTree()) {
                // The group node is attached to the current cursor with the group attach mode and
                // becomes the new cursor.
                X12Node groupNode = this.nodeFactory.Q(4, node);
                this.currentNode.Px(groupNode, this.GetGroupAttachMode());
                this.currentNode = groupNode;
            }
            String controlNumber = "";
            EdiDialect dialect = this.GetActiveRule();
            try
            {
                controlNumber = dialect.GetSecondaryId(node);
            } catch (EdiException ex) {
                // Only error 1011 is turned into a validation record, and the event then fires
                // with an empty control number. Any other EdiException is rethrown, so
                // RaiseStartGroup does not run.
                if (ex.G() == 1011) {
                    this.ValidateAndWrite(10, EdiException.G(ex), node.u(), node.B(), "024", "8", "1", 
                        (node.V() + 1), node.r((node.V() + 1)), node.w((node.V() + 1)));
                } else {
                    throw ex;
                }
            }
            this.RaiseStartGroup(node.B(), controlNumber, this.writer.u());
        }
        public void EndFunctionalGroup(ControlNode node)
        {
            this.currentControl = node;
            this.openLevels &= (~2);
            if (this.IsBuildingTree()) {
                // Climbs to the nearest group node (kind 4), then moves to its parent.
                this.MoveToGroupNode();
                this.currentNode = this.currentNode.G();
            }
            String controlNumber = "";
            EdiDialect dialect = this.GetActiveRule();
            try
            {
                controlNumber = dialect.GetSegmentTag(node);
            } catch (EdiException ) {
                this.ValidateAndWrite(10, "GS End Control Number is missing.", node.u(), node.B(), "000", "8", "1", (node.V() + 1), node.r((node.V() + 1)), node.w((node.V() + 1)));
            }
            // The count passed to the listener comes from GetCountValue, which is 0 when V() is
            // zero or below.
            this.RaiseEndGroup(node.B(), controlNumber, this.GetCountValue(node), this.writer.u());
        }
        public void StartTransaction(ControlNode node)
        {
            this.currentControl = node;
            this.openLevels |= 4;
            if (this.IsBuildingTree()) {
                X12Node transactionNode = this.nodeFactory.Q(5, node);
                this.currentNode.Px(transactionNode, this.GetGroupAttachMode());
                this.currentNode = transactionNode;
            }
            // Nothing here catches exceptions, so a failure in GetControlNumber or GetFirstElement
            // stops the event and propagates.
            EdiDialect dialect = this.GetActiveRule();
            String controlNumber = dialect.GetControlNumber(node);
            String firstElement = dialect.GetFirstElement(node);
            this.RaiseStartTransaction(node.B(), controlNumber, firstElement, this.writer.u());
        }
        public void EndTransaction(ControlNode node)
        {
            this.currentControl = node;
            this.openLevels &= (~4);
            if (this.IsBuildingTree()) {
                // Climbs to the nearest transaction node (kind 5), then moves to its parent.
                this.MoveToTransactionNode();
                this.currentNode = this.currentNode.G();
            }
            String controlNumber = "";
            EdiDialect dialect = this.GetActiveRule();
            try
            {
                controlNumber = dialect.GetSegmentTag(node);
            } catch (EdiException ) {
                this.ValidateAndWrite(10, "TX End Control Number is missing.", node.u(), node.B(), "000", "8", "1", (node.V() + 1), node.r((node.V() + 1)), node.w((node.V() + 1)));
            }
            this.RaiseEndTransaction(node.B(), controlNumber, this.GetCountValue(node), this.writer.u());
        }
        public void ProcessText(String text)
        {
            if (this.IsBuildingTree()) {
                // The text node (kind 2) is appended with YxK and becomes the cursor, so later
                // segments attach beneath it until a climb moves the cursor away.
                X12Node textNode = this.nodeFactory.p(2, text);
                this.currentNode.YxK(textNode);
                this.currentNode = textNode;
            }
            this.RaiseText(text);
        }
        public void EndDocument()
        {
            if (this.IsBuildingTree()) {
                // Moves the cursor back one level through G().
                this.currentNode = this.currentNode.G();
            }
            this.RaiseEndDocument();
        }
        public void ProcessSegment(ControlNode node)
        {
            this.currentControl = node;
            if (this.IsBuildingTree()) {
                // The segment node is appended with YxK, but the cursor stays put, so consecutive
                // segments become siblings under the same parent.
                X12Node segmentNode = this.nodeFactory.Q(1, node);
                this.currentNode.YxK(segmentNode);
            }
            this.RaiseSegment(node.B(), node.a(), node.e(), this.writer.u());
        }
        /// <summary>
        /// Receives text and discards it. No tree node is created and no event is raised.
        /// </summary>
        public void IgnoreText(String text)
        {
        }
        /// <summary>
        /// Receives a segment and discards it. No tree node is created and no event is raised.
        /// </summary>
        public void IgnoreSegment(ControlNode node)
        {
        }
        public void LoadSchema(EdiDialect dialect, String transactionSet)
        {
            // On a miss, the listener is asked for the schema and the lookup runs once more. Error
            // 1005 is raised only when both lookups fail.
            EdiLoop loop = this.FindLoop(transactionSet);
            if (loop == null) {
                this.RaiseSchemaRequest(transactionSet, this.GetRuleName());
                loop = this.FindLoop(transactionSet);
            }
            if (loop == null) {
                String message = "Could not find schema for transaction set " + transactionSet;
                this.RaiseError(1005, message);
            }
            // RaiseError here only notifies the listener and does not throw, so the loop reaches
            // the writer whether or not it was found.
            this.writer.a(loop);
        }
        public override void RaiseError(int code, String message)
        {
            if (!(this.listener == null)) {
                this.listener.dM(code, message);
            }
        }
        public virtual void RaiseSchemaRequest(String transactionSet, String ruleName)
        {
            if (!(this.listener == null)) {
                this.listener.ds(transactionSet, ruleName);
            }
        }
        /// <summary>
        /// Only the first eight arguments reach the listener. The start and end values are not
        /// passed on.
        /// </summary>
        public override void WriteRecord(int code, String message, int line, String segment, String errorCode, String severity, String level, int position, int start, int end)
        {
            if (!(this.listener == null)) {
                this.listener.J(code, message, line, segment, errorCode, severity, level, position);
            }
        }
        public virtual void RaiseStartInterchange(String tag, String controlNumber, String xml)
        {
            if (!(this.listener == null)) {
                this.listener.LL(tag, controlNumber, xml);
            }
        }
        public virtual void RaiseStartGroup(String tag, String controlNumber, String xml)
        {
            if (!(this.listener == null)) {
                this.listener.LK(tag, controlNumber, xml);
            }
        }
        public virtual void RaiseStartTransaction(String tag, String controlNumber, String code, String xml)
        {
            if (!(this.listener == null)) {
                this.listener.Mb(tag, controlNumber, code, xml);
            }
        }
        public virtual void RaiseText(String text)
        {
            if (!(this.listener == null)) {
                this.listener.Yqv(text);
            }
        }
        public virtual void RaiseEndDocument()
        {
            if (!(this.listener == null)) {
                this.listener.YMY();
            }
        }
        public virtual void RaiseEndTransaction(String tag, String controlNumber, int count, String xml)
        {
            if (!(this.listener == null)) {
                this.listener.MW(tag, controlNumber, count, xml);
            }
        }
        public virtual void RaiseEndGroup(String tag, String controlNumber, int count, String xml)
        {
            if (!(this.listener == null)) {
                this.listener.Mv(tag, controlNumber, count, xml);
            }
        }
        public virtual void RaiseEndInterchange(String tag, String controlNumber, String xml)
        {
            if (!(this.listener == null)) {
                this.listener.Lf(tag, controlNumber, xml);
            }
        }
        public virtual void RaiseSegment(String tag, String name, String text, String xml)
        {
            if (!(this.listener == null)) {
                this.listener.MP(tag, name, text, xml);
            }
        }

        private static NodeList sharedList = new NodeList();
    }
}
