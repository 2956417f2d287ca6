namespace DataProvider {
  using System;
  using System.Text;

  /// <summary>
  /// Event sink for the reader: tracks interchange, group and transaction nesting, optionally
  /// builds a PathNode tree under a synthetic root, and forwards each event to the optional
  /// EdiEventSink.
  /// </summary>
  internal class EdiTransformBase : X12ParserSettings, IEdiEventSink {
    private string encoding;
    private int nestingLevel;
    private long offset;
    private int stateFlags;
    private bool resolveXPathOnSet;
    private bool pendingFlag;
    private string pendingValue;
    private string secondaryValue;
    private string currentXPath;
    private EdiReader2 reader;
    private EdiLoop currentLoop;
    private PathNode rootNode;
    private PathNode currentNode;
    private PathNode cursorNode;
    private bool useSchemaId;
    private bool preserveWhitespace;
    private bool allowShortIsa;
    private string isaDelimiter;
    private bool changeDelimiterCheck;
    private EdiEventSink eventSink;        // Reference to the parser's event delegate.

    private NodeFactory2 nodeFactory = new NodeFactory2();
    private StreamWrapper stream = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="oP">Parser event delegate.</param>
    /// <param name="od">External context.</param>
    public EdiTransformBase(object oP, object od): base(od) {
      // Any other delegate type is ignored, so every Raise method must tolerate a null eventSink.
      if (oP != null && oP is EdiEventSink) {
        eventSink = (EdiEventSink) oP;
      }

      // The reader is created before Initialize because ResetState calls into it.
      reader = new EdiReader2(this);
      reader.SetErrorSink((ErrorSink) this);

      Initialize();
      // Standard 0 is applied last so the reader receives the syntax handler only after its
      // options are set.
      SetStandardId(0);
    }

    /// <summary>Initialize the object.</summary>
    private void Initialize() {
      nestingLevel = 0;
      useSchemaId = false;
      preserveWhitespace = false;
      allowShortIsa = false;
      isaDelimiter = "";
      stream = null;
      pendingValue = "";
      secondaryValue = "";
      encoding = "ASCII";
      changeDelimiterCheck = true;
      ResetState();
    }

    /// <summary>
    /// Clears per-parse state and the built tree, then reapplies the short-ISA and terminator
    /// options, because reader.Reset would otherwise drop them.
    /// </summary>
    private void ResetState() {
      offset = 0;
      pendingFlag = false;
      stateFlags = 0;
      currentLoop = null;
      currentNode = null;
      rootNode = null;
      cursorNode = null;
      reader.Reset();
      currentXPath = "";
      reader.SetTrimWhitespace(allowShortIsa);
      reader.SetTerminator(isaDelimiter);
    }

    /// <summary>
    /// Set the standard of the incoming transmission.
    /// </summary>
    /// <param name="Form">The standard identifier.</param>
    public override void SetStandardId(int Form) {
      base.SetStandardId(Form);

      SyntaxBase uD = GetStandardHandler();
      // Only syntax version 2 handlers take the whitespace option, and the cast assumes such a
      // handler is an X12XmlConverter.
      if (uD.GetSyntaxVersion() == 2) {
        X12XmlConverter uDCast = (X12XmlConverter) uD;
        uDCast.SetValidateSchema(preserveWhitespace);
      }

      // Re-sent on every standard change so the reader never keeps a stale handler.
      reader.SetSyntax(GetStandardHandler());

    }

    /// <summary>
    /// Get the input text encoding.
    /// </summary>
    /// <returns> The input text encoding.</returns>
    public String GetEncoding() {
      String rval = encoding;
      return rval;
    }

    /// <summary>
    /// Set the input text encoding.
    /// </summary>
    /// <param name="strEncoding">The input text encoding.</param>
    public void SetEncoding(String strEncoding) {
      encoding = strEncoding;
    }

    /// <summary>
    /// Get the tree building mode.
    /// Default = 0.
    /// </summary>
    /// <returns> The tree building mode.</returns>
    public int GetNestingLevel() {
      int rval = nestingLevel;
      return rval;
    }

    /// <summary>
    /// Set the tree building mode.
    /// Values outside 0 to 3 are treated as 3.
    /// </summary>
    /// <param name="iType">The tree building mode.</param>
    public void SetNestingLevel(int iType) {
      // Out-of-range values fall back to 3, which turns tree building off; for example -1 or 7
      // both become 3.
      nestingLevel = iType;

      if (nestingLevel < 0 || nestingLevel > 3) {
        nestingLevel = 3;
      }
    }

    /// <summary>
    /// Set the pending value.
    /// </summary>
    /// <param name="strTSet">The pending value.</param>
    public void SetPendingValue(string strTSet) {
      pendingValue = strTSet;
    }

    /// <summary>
    /// Get the 'resolve XPath on set' flag.
    /// Default = false.
    /// </summary>
    /// <returns> The 'resolve XPath on set' flag.</returns>
    private bool GetResolveXPathOnSet() {
      bool rval = resolveXPathOnSet;
      return rval;
    }

    /// <summary>
    /// Set the 'resolve XPath on set' flag.
    /// Default = false.
    /// </summary>
    /// <param name="fAllow">The 'resolve XPath on set' flag.</param>
    public void SetResolveXPathOnSet(bool fAllow) {
      resolveXPathOnSet = fAllow;
    }

    /// <summary>
    /// Get the reader's extra data. May be null.
    /// </summary>
    /// <returns> The extra data.</returns>
    public String GetExtraData() {
      String rval = reader.GetRawSegment();
      return rval;
    }

    /// <summary>
    /// Select the DOM node at the argument XPath. 
    /// Empty, null or "." are ignored.
    /// </summary>
    /// <param name="strXPath">The destination XPath.</param>
    public void ValidateXPath(String strXPath) {
      // These inputs are a no-op here, whereas SelectXPath would return false and raise error
      // 1012.
      if (strXPath == null || strXPath.Length == 0 || strXPath.Equals(".")) {
        return;
      }

      if (!SelectXPath(strXPath)) {
        throw new ArchiveException(1012, "Invalid XPath.");
      }
    }

    /// <summary>
    /// Generate an XML string from the DOM tree.
    /// </summary>
    /// <returns>An XML string.</returns>
    public String ToXmlString() {
      String sXML = "";

      // The root is synthetic, so only its children are printed, each starting at depth 0; with no
      // tree the result is empty.
      if (rootNode != null) {
        PathNode node = rootNode.GetFirstChild();
        while (node != null) {
          sXML += BuildXml(node, 0);
          node = node.GetNextSibling();
        }
      }

      return sXML;
    }
    /// <summary>Read or write a configuration setting.</summary>
    protected internal override String ReadSetting(ConfigEntry uC) {

      // Encoding declaration processing.
      if (uC.KeyIs("Encoding")) {
        if (uC.IsBareKey()) {
          return GetEncoding();
        }
        SetEncoding(uC.GetValue());
      }

      // Cross field validation allowance processing.
      else if (uC.KeyIs("CrossFieldValidationEnabled")) {
        if (uC.IsBareKey()) {
          return "" + GetJsonElementPrefix();
        }
        SetCheckIsaQualifiers(uC.GetBoolean());
      }

      // Field data type validation allowance processing.
      else if (uC.KeyIs("FieldDatatypeValidationEnabled")) {
        if (uC.IsBareKey()) {
          return "" + GetFieldDatatypeValidation();
        }
        SetFieldDatatypeValidation(uC.GetBoolean());
      }

      // Resolve XPath settings.
      else if (uC.KeyIs("ResolveXPathOnSet")) {
        if (uC.IsBareKey()) {
          return "" + GetResolveXPathOnSet();
        }
        SetResolveXPathOnSet(uC.GetBoolean());
      }
  
      // Element delimiter processing.
      else if (uC.KeyIs("ElementDelimiter")) {
        if (uC.IsBareKey()) {
          return "" + GetElementDelimiter();
        }
        // Delimiter writes throw 1100 outside an interchange unless ChangeDelimiterCheck is off.
        SetElementDelimiter(ReadOptionalChar(uC));
      }
  
      // Segment delimiter processing.
      else if (uC.KeyIs("SegmentDelimiter")) {
        if (uC.IsBareKey()) {
          return "" + GetSegmentDelimiter();
        }
        SetSegmentDelimiter(ReadOptionalChar(uC));
      }
  
      // Component delimiter processing.
      else if (uC.KeyIs("ComponentDelimiter")) {
        if (uC.IsBareKey()) {
          return "" + GetComponentDelimiter();
        }
        SetComponentDelimiter(ReadOptionalChar(uC));
      }
  
      // Change delimiter checking.
      else if (uC.KeyIs("ChangeDelimiterCheck")) {
        if (uC.IsBareKey()) {
          return "" + changeDelimiterCheck;
        }
        changeDelimiterCheck = uC.GetBoolean();
      }

      // Release delimiter processing.
      else if (uC.KeyIs("ReleaseChar")) {
        if (uC.IsBareKey()) {
          return "" + GetReleaseChar();
        }
        SetReleaseChar(ReadOptionalChar(uC));
      }

      // ConvertToXML - parse and return.
      else if (uC.KeyIs("ConvertToXML")) {
        if (uC.IsBareKey()) {
          return "";
        }
        // Translates the raw value as an input file name rather than parsing it as document text.
        return ConvertToXml(uC.GetRawValue());
      }
  
      // HasXPath - supported XPath query.
      else if (uC.KeyIs("HasXPath") && !uC.IsBareKey()) {
        // HasXPath and the print keys only apply in one form; the other form falls to the base
        // class.
        return "" + HasXPath(uC.GetValue()) + "";
      }
  
      // PrintXML/ PrintXElements.
      else if ((uC.KeyIs("PrintXElements") || uC.KeyIs("PrintXML")) && uC.IsBareKey()) {
        return ToXmlString();
      }

      // Is AllowShortISA enabled?
      else if (uC.KeyIs("AllowShortISA")) {
        if (uC.IsBareKey()) {
          return "" + GetAllowShortIsa();
        }
        SetAllowShortIsa(uC.GetBoolean());
      }

      // ISADelimiter processing.
      else if (uC.KeyIs("ISADelimiter")) {
        if (uC.IsBareKey()) {
          return "" + (GetIsaDelimiter() ?? "");
        }
        // Stored locally as well so that ResetState can restore it on the reader.
        SetIsaDelimiter(uC.GetValue());
      }

      // Is AllowTrailingSeparator enabled?
      else if (uC.KeyIs("AllowTrailingSeparator")) {
        if (uC.IsBareKey()) {
          return "" + GetAllowTrailingSeparator();
        }
        SetAllowTrailingSeparator(uC.GetBoolean());
      }

      // Use schema id.
      else if (uC.KeyIs("UseSchemaId")) {
        if (uC.IsBareKey()) {
          return "" + useSchemaId;
        }
        useSchemaId = uC.GetBoolean();
      }

      // Preserve whitespace.
      else if (uC.KeyIs("PreserveWhitespace")) {
        if (uC.IsBareKey()) {
          return "" + preserveWhitespace;
        }
        preserveWhitespace = uC.GetBoolean();
      }

      // Extra data.
      else if (uC.KeyIs("ExtraData") && uC.IsBareKey()) {
        return GetExtraData();
      } else {
        return base.ReadSetting(uC);
      }

      return "";
    }

    /// <summary>
    /// Get the current component delimiter.
    /// </summary>
    /// <returns>The character delimiter.</returns>
    private char GetComponentDelimiter() {
      char rval = GetEnvelope().j();
      return rval;
    }

    /// <summary>
    /// Set the current component delimiter.
    /// </summary>
    /// <param name="cDelim">The character delimiter.</param>
    private void SetComponentDelimiter(char cDelim) {
      // Bit 0 of stateFlags is set only between StartInterchange and EndInterchange.
      if (changeDelimiterCheck && (stateFlags & 1) == 0) {
        throw new ArchiveException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
      }

      GetEnvelope().H(cDelim);
    }

    /// <summary>
    /// Get the current element delimiter.
    /// </summary>
    /// <returns>The character delimiter.</returns>
    private char GetElementDelimiter() {
      char rval = GetEnvelope().T();
      return rval;
    }

    /// <summary>
    /// Set the current element delimiter.
    /// </summary>
    /// <param name="cDelim">The character delimiter.</param>
    private void SetElementDelimiter(char cDelim) {
      if (changeDelimiterCheck && (stateFlags & 1) == 0) {
        throw new ArchiveException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
      }

      GetEnvelope().B(cDelim);
    }

    /// <summary>
    /// Get the current segment delimiter.
    /// </summary>
    /// <returns>The segment delimiter.</returns>
    private char GetSegmentDelimiter() {
      char rval = GetEnvelope().m();
      return rval;
    }

    /// <summary>
    /// Get the current release character.
    /// </summary>
    /// <returns>The release character.</returns>
    private char GetReleaseChar() {
      char rval = GetEnvelope().I();
      return rval;
    }

    /// <summary>
    /// Set the current segment delimiter.
    /// </summary>
    /// <param name="cDelim">The character delimiter.</param>
    private void SetSegmentDelimiter(char cDelim) {
      if (changeDelimiterCheck && (stateFlags & 1) == 0) {
        throw new ArchiveException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
      }

      GetEnvelope().j(cDelim);
    }

    /// <summary>
    /// Set the current release character.
    /// </summary>
    /// <param name="cDelim">The release character.</param>
    private void SetReleaseChar(char cDelim) {
      if (changeDelimiterCheck && (stateFlags & 1) == 0) {
        throw new ArchiveException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
      }

      GetEnvelope().r(cDelim);
    }

    /// <summary>
    /// Get the 'enable cross-field validation' flag.
    /// </summary>
    /// <returns>The validation flag.</returns>
    public bool GetJsonElementPrefix() {
      bool rval = reader.IsValidationSkipped();
      return rval;
    }

    /// <summary>
    /// Set the 'enable cross-field validation' flag.
    /// </summary>
    /// <param name="bollValidate">The validation flag.</param>
    public void SetCheckIsaQualifiers(bool bollValidate) {
      reader.SetValidationSkipped(bollValidate);
    }

    /// <summary>
    /// Get the 'enable field-level datatype validation' flag.
    /// </summary>
    /// <returns>The validation flag.</returns>
    private bool GetFieldDatatypeValidation() {
      bool rval = reader.IsInterchangeEnded();
      return rval;
    }

    /// <summary>
    /// Set the 'enable field-level datatype validation' flag.
    /// </summary>
    /// <param name="bollValidate">The validation flag.</param>
    protected internal void SetFieldDatatypeValidation(bool bollValidate) {
      reader.SetInterchangeEnded(bollValidate);
    }

    /// <summary>
    /// Get the "Allow Trailing Separator" flag.
    /// </summary>
    /// <returns>The flag.</returns>
    private bool GetAllowTrailingSeparator() {
      bool rval = reader.IsEmitEmptyElements();
      return rval;
    }

    /// <summary>
    /// Set the "Allow Trailing Separator" flag.
    /// </summary>
    /// <param name="allowTS">The flag.</param>
    protected internal void SetAllowTrailingSeparator(bool allowTS) {
      reader.SetEmitEmptyElements(allowTS);
    }

    /// <summary>
    /// Get the "Allow Short ISA" flag.
    /// </summary>
    /// <returns>The flag.</returns>
    private bool GetAllowShortIsa() {
      bool rval = reader.IsTrimWhitespace();
      return rval;
    }

    /// <summary>
    /// Set the "Allow Short ISA" flag.
    /// </summary>
    /// <param name="allowShortISA">The flag.</param>
    protected internal void SetAllowShortIsa(bool allowShortISA) {
      allowShortIsa = allowShortISA;
      reader.SetTrimWhitespace(allowShortISA);
    }

    /// <summary>
    /// Get the ISA delimiter.
    /// </summary>
    /// <returns>The delimiter.</returns>
    private String GetIsaDelimiter() {
      String rval = reader.GetTerminator();
      return rval;
    }

    /// <summary>
    /// Set the ISA delimiter.
    /// </summary>
    /// <param name="val">The new delimiter.</param>
    private void SetIsaDelimiter(String val) {
      isaDelimiter = val;
      reader.SetTerminator(val);
    }

    /// <summary>Determine if the argument query exists.
    /// <para>Identify and set the current node.</para></summary>
    /// <param name="sXPath">An XPath search query.</param>
    private bool SelectXPath(String sXPath) {
      // Returns false instead of throwing for empty input; a missing tree still throws 1013.
      if (sXPath == null || sXPath.Length == 0 || sXPath.Equals(".")) {
        return false;
      }

      if (rootNode == null) {
        throw new ArchiveException(1013, "DOM tree unavailable (set BuildDOM and reparse).");
      }

      PathNode node = FindNode(sXPath);
      if (node != null) { 
        currentNode = node;

        // Counters on the selected loop restart so later reads start from its first segment.
        EdiLoop tree = currentNode.GetSourceItem();
        if (tree != null) {
          tree.ResetSegmentCounters();
        }

        currentXPath = sXPath;
        // When enabled, the stored path is the one reported by the node instead of the query as
        // written.
        if (resolveXPathOnSet) {
          currentXPath = node.GetIsDirectory();
        }
      }
      return !(node == null);
    }

    /// <summary>Determine if the argument query exists in the DOM.</summary>
    /// <param name="sXPath">An XPath search query.</param>
    private bool HasXPath(String sXPath) {
      if (sXPath == null || sXPath.Length == 0 || sXPath.Equals(".")) {
        return false;
      }

      if (rootNode == null) {
        throw new ArchiveException(1013, "DOM tree unavailable (set BuildDOM and reparse).");
      }

      return !(FindNode(sXPath)== null);
    }

    /// <summary>
    /// Mode for groups and transactions: 1 only at nesting level 2, otherwise 0.
    /// </summary>
    private int GetChildInsertMode() {
      int fillType;

      switch (GetNestingLevel()) {
        case 0:
        case 1:
          fillType = 0;
          break;
        case 2:
          fillType = 1;
          break;
        default:
          fillType = 0;
          break;
      }

      return fillType;
    }

    /// <summary>
    /// Mode for interchanges under the root: 1 at levels 1 and 2, otherwise 0.
    /// </summary>
    private int GetRootInsertMode() {
      int fillType;

      switch (GetNestingLevel()) {
        case 0:
          fillType = 0;
          break;
        case 1:
        case 2:
          fillType = 1;
          break;
        default:
          fillType = 0;
          break;
      }

      return fillType;
    }

    private bool IsTreeEnabled() {
      bool fResult = (GetNestingLevel() != 3);
      return fResult;
    }

    /// <summary>
    /// Walks up to the nearest interchange node (type 3), or to null when there is none.
    /// </summary>
    private void FindInterchangeNode() {
      while (cursorNode != null && cursorNode.GetNodeType() != 3) {
        cursorNode = cursorNode.GetParent();
      }
    }

    private void FindTransactionNode() {
      while (cursorNode != null && cursorNode.GetNodeType() != 5) {
        cursorNode = cursorNode.GetParent();
      }
    }

    private void FindGroupNode() {
      while (cursorNode != null && cursorNode.GetNodeType() != 4) {
        cursorNode = cursorNode.GetParent();
      }
    }

    /// <summary>Read the count from the first element of a trailer segment.</summary>
    /// <param name="startNode">The trailer segment.</param>
    /// <returns>The count.</returns>
    private int GetTrailerCount(EdiLoop startNode) {
      // An empty trailer gives 0 rather than failing.
      if (startNode.GetSegmentCount() <= 0) {
        return 0;
      }

      RepeatingFieldState atn = startNode.GetSegment(0);
      return EdiHelpers.ParseInt(atn.GetValueText());
    }

    /// <summary>Perform Xpath node retrieval.</summary>
    /// <param name="sXPath">The Xpath query.</param>
    /// <returns>The search result.</returns>
    private PathNode FindNode(String sXPath) {
      bool fAbsolute = false;  // Is start XPath.

      // Translate the absolute XPath query.
      if (sXPath.StartsWith("/", StringComparison.Ordinal)) {
        fAbsolute = true;
        sXPath = "root" + sXPath;
      }

      // Locate requested node in the current or absolute tree.
      PathNode startNode = null;
      // A relative path starts at the selected node, or at the root when nothing is selected yet.
      if (fAbsolute || currentNode == null) {
        startNode = rootNode;
      } else {
        startNode = currentNode;
      }

      // Query using a single pass through the tree.
      Tokenizer sPath = new Tokenizer(sXPath, "/");
      // Quoted tokens keep embedded slashes, for example inside predicate values.
      sPath.SetHonorQuotes(true);
      if (sPath.HasMoreTokens() && startNode != null) {
        startNode = startNode.EvaluateStep(sPath, fAbsolute);
      }
      return startNode;
    }

    /// <summary>Translate the argument input to XML.</summary>
    /// <param name="transNumber">The input to translate.</param>
    /// <returns>The translation result. May be null.</returns>
    private String ConvertToXml(String transNumber) {
      EdiTranslator node = new EdiTranslator(null, new Object());
      node.SetSchemaDocument(GetSchemaDocument());
      node.SetInputFileName(transNumber);

      // Standard 2 and values above 5 leave the translator's component type and input format at
      // their defaults.
      if (GetStandardId() == 0) {
        node.SetComponentType(1);
        node.SetInputFormat(0);
      } else if (GetStandardId() == 1) {
        node.SetComponentType(0);
        node.SetInputFormat(0);
      } else if (GetStandardId() == 3) {
        node.SetComponentType(2);
        node.SetInputFormat(0);
      } else if (GetStandardId() == 4) {
        node.SetComponentType(3);
        node.SetInputFormat(0);
      } else if (GetStandardId() == 5) {
        node.SetComponentType(4);
        node.SetInputFormat(0);
      }

      node.Translate();

      String xpath = node.GetUseXmlComments();
      return xpath;
    }

    /// <summary>Build an XML String from the argument.</summary>
    /// <param name="aNode">The node to translate.</param>
    /// <param name="dLvl">The starting element depth.</param>
    /// <returns>An XML string.</returns>
    private String BuildXml(PathNode aNode, int dLvl) {
      StringBuilder buf = new StringBuilder();

      String tabs = "";
      // Two spaces for each level; depth 3 indents by six spaces.
      for (int i = 0; i < dLvl; i++) {
        tabs += "  ";
      }

      buf.Append(tabs);

      // Add the begin tag.
      buf.Append("<");
      buf.Append(aNode.GetNodeName());

      if (!EdiHelpers.IsEmpty(aNode.GetNodeValue())) {
        buf.Append(" tag=\"");
        buf.Append(aNode.GetNodeValue());
        buf.Append("\"");
      }

      // Add the node attributes.
      EdiLoop hsn = aNode.GetSourceItem();
      if (hsn != null) {
        // Each segment of the source loop becomes an attribute; only the values are XML-escaped.
        for (int i = 0; i < hsn.GetSegmentCount(); i++) {
          RepeatingFieldState nsn = hsn.GetSegment(i);
          buf.Append(" ");
          buf.Append(nsn.ResolveValue());
          buf.Append("=\"");
          X12XmlConverter.EscapeXml(nsn.CurrentValue(), buf);
          buf.Append("\"");
        }
      }

      // Add the node children.
      PathNode child = aNode.GetFirstChild();
      if (child == null) {
        buf.Append("/>\r\n");
      } else {
        buf.Append(">\r\n");
        while (child != null) {
          buf.Append(BuildXml(child, dLvl + 1));
          child = child.GetNextSibling();
        }

        // Add the end tag.
        buf.Append(tabs);
        buf.Append("</");
        buf.Append(aNode.GetNodeName());
        buf.Append(">\r\n");
      }

      return buf.ToString();
    }

    /// <summary>Handle the begin interchange event.</summary>
    public void StartInterchange(EdiLoop aNode) {
      currentLoop = aNode;
      // Bit 0 marks an open interchange, bit 1 a group and bit 2 a transaction.
      stateFlags |= 1 << 0;

      if (IsTreeEnabled()) {
        cursorNode = nodeFactory.CreateItemNode(3, aNode);
        // The root (type 6) is made once and persists across interchanges until ResetState.
        if (rootNode == null) {
          rootNode = nodeFactory.CreateEmptyNode(6);
        }

        rootNode.InsertChild(cursorNode, GetRootInsertMode());
      }

      string sWarn = "";
      SyntaxBase cn = GetStandardHandler();
      try {
        sWarn = cn.ReadControlNumber(aNode);
      } catch (Exception) {
        WriteSegment(10, "IX Control Number is missing.", 
          aNode.GetCurrentIndex(), aNode.GetName(), "000", "8", "1",  aNode.GetSegmentCount() + 1, aNode.GetStartLine(aNode.GetSegmentCount() + 1), aNode.GetStartOffset(aNode.GetSegmentCount() + 1));
      }

      RaiseInterchangeStart(aNode.GetName(), sWarn, reader.GetRawSegment());
    }

    /// <summary>Handle the end interchange event.</summary>
    public void EndInterchange(EdiLoop aNode) {
      currentLoop = aNode;
      stateFlags &= ~(1 << 0);

      // Find the Interchange Header.
      if (IsTreeEnabled()) {
        // The cursor climbs to the interchange node and then to its parent, so any unclosed group
        // or transaction nodes are skipped.
        FindInterchangeNode();
        cursorNode = cursorNode.GetParent();
      }

      string sWarn = "";
      SyntaxBase cn = GetStandardHandler();
      try {
        sWarn = cn.ReadInterchangeField(aNode);
      } catch (ArchiveException) {
        WriteSegment(10, "IX End Control Number is missing.", 
          aNode.GetCurrentIndex(), aNode.GetName(), "000", "8", "1", aNode.GetSegmentCount() + 1, aNode.GetStartLine(aNode.GetSegmentCount() + 1), aNode.GetStartOffset(aNode.GetSegmentCount() + 1));
      }

      RaiseInterchangeEnd(aNode.GetName(), sWarn, reader.GetRawSegment());
    }

    /// <summary>Handle the begin functional group event.</summary>
    public void StartFunctionalGroup(EdiLoop aNode) {
      currentLoop = aNode;
      stateFlags |= 1 << 1;

      if (IsTreeEnabled()) {
        PathNode ntg = nodeFactory.CreateItemNode(4, aNode);
        cursorNode.InsertChild(ntg, GetChildInsertMode());
        cursorNode = ntg;
      }

      String sWarn = "";
      SyntaxBase cn = GetStandardHandler();
      try {
        sWarn = cn.ReadTrailerCount(aNode);
      } catch (ArchiveException cv) {
        // Only error 1011 is downgraded to a warning; every other error is rethrown.
        if (cv.U() == 1011) {
          WriteSegment(10, ArchiveException.A(cv), 
            aNode.GetCurrentIndex(), aNode.GetName(), "024", "8", "1",  aNode.GetSegmentCount() + 1, aNode.GetStartLine(aNode.GetSegmentCount() + 1), aNode.GetStartOffset(aNode.GetSegmentCount() + 1));
        }
        else {
          throw cv;
        }
      }

      RaiseGroupStart(aNode.GetName(), sWarn, reader.GetRawSegment());
    }

    /// <summary>Handle the end functional group event.</summary>
    public void EndFunctionalGroup(EdiLoop aNode) {
      currentLoop = aNode;
      stateFlags &= ~(1 << 1);

      // Find the Group Header.
      if (IsTreeEnabled()) {
        FindGroupNode();
        cursorNode = cursorNode.GetParent();
      }

      string sWarn = "";
      SyntaxBase cn = GetStandardHandler();
      try {
        sWarn = cn.ReadInterchangeField(aNode);
      } catch (ArchiveException) {
        WriteSegment(10, "GS End Control Number is missing.", 
          aNode.GetCurrentIndex(), aNode.GetName(), "000", "8", "1", aNode.GetSegmentCount() + 1, aNode.GetStartLine(aNode.GetSegmentCount() + 1), aNode.GetStartOffset(aNode.GetSegmentCount() + 1));
      }

      // The count passed on is the first element of the trailer, or 0 when it has no segments.
      RaiseGroupEnd(aNode.GetName(), sWarn, GetTrailerCount(aNode), reader.GetRawSegment());
    }

    /// <summary>Handle the begin transaction set event.</summary>
    public void StartTransactionSet(EdiLoop aNode) {
      currentLoop = aNode;
      stateFlags |= 1 << 2;

      if (IsTreeEnabled()) {
        PathNode nst = nodeFactory.CreateItemNode(5, aNode);
        cursorNode.InsertChild(nst, GetChildInsertMode());
        cursorNode = nst;
      }

      SyntaxBase cn = GetStandardHandler();
      // These reads are not guarded, so a failure here is thrown before the start event fires.
      String tSetIdn = cn.ReadReleaseCode(aNode);
      String tsetVSN = cn.ReadSegmentCode(aNode);
      RaiseTransactionStart(aNode.GetName(), tSetIdn, tsetVSN, reader.GetRawSegment());
    }

    /// <summary>Handle the end transaction set event.</summary>
    public void EndTransactionSet(EdiLoop aNode) {
      currentLoop = aNode;
      stateFlags &= ~(1 << 2);

      // Find the Transaction Header.
      if (IsTreeEnabled()) {
        FindTransactionNode();
        cursorNode = cursorNode.GetParent();
      }

      string sWarn = "";
      SyntaxBase cn = GetStandardHandler();
      try {
        sWarn = cn.ReadInterchangeField(aNode);
      } catch (ArchiveException) {
        WriteSegment(10, "TX End Control Number is missing.", 
          aNode.GetCurrentIndex(), aNode.GetName(), "000", "8", "1",  aNode.GetSegmentCount() + 1, aNode.GetStartLine(aNode.GetSegmentCount() + 1), aNode.GetStartOffset(aNode.GetSegmentCount() + 1));
      }

      RaiseTransactionEnd(aNode.GetName(), sWarn, GetTrailerCount(aNode), reader.GetRawSegment());
    }

    /// <summary>Handle the character data event.</summary>
    public void AddText(String sData) {
      if (IsTreeEnabled()) {
        // The text node becomes the cursor until EndText moves back to its parent, so the two
        // calls must be paired.
        PathNode node = nodeFactory.CreateNamedNode(2, sData);
        cursorNode.AddChild(node);
        cursorNode = node;
      }
      RaiseTextAdded(sData);
    }

    /// <summary>Handle the end element event.</summary>
    public void EndText() {

      if (IsTreeEnabled()) {
        cursorNode = cursorNode.GetParent();
      }

      RaiseTextEnd();
 }

    /// <summary>Handle the segment event.</summary>
    public void AddSegment(EdiLoop hs) {
      currentLoop = hs;

      if (IsTreeEnabled()) {
        // Segments are added as leaves and the cursor stays where it is.
        PathNode node = nodeFactory.CreateItemNode(1, hs);
        cursorNode.AddChild(node);
      }

      RaiseSegment(hs.GetName(), hs.GetDisplayName(), hs.GetIsDirectory(), reader.GetRawSegment());
    }

    /// <summary>Handle a text notification.</summary>
    /// <param name="bSegmentID"> The text.</param>
    public void NoteText(string bSegmentID) {
      // No implementation supplied.
    }

    /// <summary>Handle a segment notification.</summary>
    /// <param name="aValue"> The segment.</param>
    public void NoteSegment(EdiLoop aValue) {
      // No implementation supplied.
    }

    /// <summary>Set the parsing schema.</summary>
    /// <param name="loader">The syntax handler.</param>
    /// <param name="ts">Transaction set identifier.</param>
    public void ApplySchema(SyntaxBase loader, String ts) {
      // When no schema is found, a schema request is raised and the lookup is tried again. If it
      // is still missing, error 1005 is raised and a null schema is passed on.
      EdiReader obj = FindSegment(ts);
      if (obj == null) {
        RaiseSchemaRequest(ts, GetName());
        obj = FindSegment(ts);
      }
      if (obj == null) {
        string sMsg = "Could not find schema for transaction set " + ts;
        RaiseError(1005, sMsg);
      }

      reader.SetMessageSchema(obj);
    }

    /// <summary>Fire an Error event.</summary>
    /// <param name="sCode">The error code.</param>
    /// <param name="sMsg">The error message.</param>
    public override void RaiseError(int sCode, string sMsg) {
      if (eventSink != null) {
        eventSink.kV(sCode, sMsg);
      }
    }

    /// <summary>Fire a schema request event.</summary>
    /// <param name="sInfo">The transaction set identifier.</param>
    /// <param name="sMsg">Additional text.</param> 
    public virtual void RaiseSchemaRequest(string sInfo, string sMsg) {
      if (eventSink != null) {
        eventSink.kw(sInfo, sMsg);
      }
    }

    /// <summary>Fire a Warning event.</summary>
    /// <param name="sCode">The warning code.</param>
    /// <param name="sMsg">The warning message.</param>
    /// <param name="iLoc">The document location.</param>
    /// <param name="sEvdeFen">The data associated with the warning.</param>
    /// <param name="cDelim">First additional value.</param>
    /// <param name="sDelim">Second additional value.</param>
    /// <param name="nDelim">Third additional value.</param>
    /// <param name="iLen">First additional number.</param>
    /// <param name="nLen">Second additional number.</param>
    /// <param name="mLen">Third additional number.</param>
    public override void EmitSegment(
        int sCode, string sMsg, int iLoc, string sEvdeFen, 
        string cDelim, string sDelim, string nDelim, 
        int iLen, int nLen, int mLen) {
      if (eventSink != null) {
        // The last two numbers are not passed to the sink.
        eventSink.R(sCode, sMsg, iLoc, sEvdeFen, cDelim, sDelim, nDelim, iLen);
      }
    }

    /// <summary>Fire a StartInterchange event.</summary>
    /// <param name="iCtlID">The control ID.</param>
    /// <param name="sWarn">Warning that accompany this event.</param>
    /// <param name="sSuffix">Tag suffix.</param>
    public virtual void RaiseInterchangeStart(string iCtlID, string sWarn, string sSuffix) {
      if (eventSink != null) {
        eventSink.Xb(iCtlID, sWarn, sSuffix);
      }
    }

    /// <summary>Fire a StartGroup event.</summary>
    /// <param name="iCtlID">The control ID.</param>
    /// <param name="sWarn">Warning that accompany this event.</param>
    /// <param name="sSuffix">Tag suffix.</param>
    public virtual void RaiseGroupStart(string iCtlID, string sWarn, string sSuffix) {
      if (eventSink != null) {
        eventSink.Xe(iCtlID, sWarn, sSuffix);
      }
    }

    /// <summary>Fire a StartTransaction event.</summary>
    /// <param name="iCtlID">The control ID.</param>
    /// <param name="tSetIdn">Transaction set identifier code.</param>
    /// <param name="tsetVSN">Transaction set version/standard/release code.</param>
    /// <param name="sSuffix">Tag suffix.</param>
    public virtual void RaiseTransactionStart(string iCtlID, string tSetIdn, string tsetVSN, string sSuffix) {
      if (eventSink != null) {
        eventSink.VP(iCtlID, tSetIdn, tsetVSN, sSuffix);
      }
    }

    /// <summary>Fire a Characters event.</summary>
    /// <param name="sContent">The data.</param>
    public virtual void RaiseTextAdded(string sContent) {
      if (eventSink != null) {
        eventSink.bQV(sContent);
      }
    }

    /// <summary>Fire an EndElement event.</summary>
    public virtual void RaiseTextEnd() {
      if (eventSink != null) {
        eventSink.bwS();
      }
    }

    /// <summary>Fire an EndTransaction event.</summary>
    /// <param name="iCtlID">The control ID.</param>
    /// <param name="sWarn">Warning that accompany this event.</param>
    /// <param name="iSegC">Count read from the trailer.</param>
    /// <param name="sSuffix">Tag suffix.</param>
    public virtual void RaiseTransactionEnd(string iCtlID, string sWarn, int iSegC, string sSuffix) {
      if (eventSink != null) {
        eventSink.Vc(iCtlID, sWarn, iSegC, sSuffix);
      }
    }

    /// <summary>Fire an EndGroup event.</summary>
    /// <param name="iCtlID">The group control ID.</param>
    /// <param name="sWarn">Warning that accompany this event.</param>
    /// <param name="setCount">Count read from the trailer.</param>
    /// <param name="sSuffix">Tag suffix.</param>
    public virtual void RaiseGroupEnd(string iCtlID, string sWarn, int setCount, string sSuffix) {
      if (eventSink != null) {
        eventSink.Vf(iCtlID, sWarn, setCount, sSuffix);
      }
    }

    /// <summary>Fire an EndInterchange event.</summary>
    /// <param name="sTag">The control ID.</param>
    /// <param name="sSuffix">Warning that accompany this event.</param>
    /// <param name="sWarn">Tag suffix.</param>
    public virtual void RaiseInterchangeEnd(string sTag, string sSuffix, string sWarn) {
      if (eventSink != null) {
        eventSink.XD(sTag, sSuffix, sWarn);
      }
    }

    /// <summary> Fire a Segment event.</summary>
    /// <param name="sTag">The segment tag.</param>
    /// <param name="sSuffix">The display name.</param>
    /// <param name="sXSD">Additional segment text.</param> 
    /// <param name="sWarn">Tag suffix.</param>
    public virtual void RaiseSegment(string sTag, string sSuffix, string sXSD, string sWarn) {
      if (eventSink != null) {
        eventSink.VS(sTag, sSuffix, sXSD, sWarn);
      }
    }

    private static ItemList items = new ItemList();
  }

}
