/*
 * Turns the structure callbacks of an X12 index parser into listener events and, optionally, into
 * a tree of X12Element nodes. The parser registers itself as the index parser's handler. Its
 * Start/End methods for interchange, functional group, transaction and loop, and SegmentParsed,
 * each record the current segment and update the openControls bit mask. Unless the parse level is
 * 3, they also move a build cursor through the tree. Each then forwards the event to the listener,
 * if the constructor received one. After a parse, SetXPath and HasXPath search that tree, and
 * CustomNotification reads or writes named settings, passing most of them to the index parser or
 * the delimiter set.
 */
namespace dds240O
{
	using System;
	
	/// <summary>  Represents the X12 parsing engine.</summary>
	/// <seealso cref="dds240O.X12ParserX12Parser">
	/// </seealso>
	internal class X12Parser : X12Event, X12Hierarchy
	{
		private string encoding;
		/// <summary>
		/// Kept in 0..3 by SetParseLevel; 3 means no tree is built, and 0 to 2 choose the level
		/// values handed to AddChild for interchange, group and transaction nodes.
		/// </summary>
		private int parseLevel;
		private long position;
		/// <summary>
		/// Bit mask of open control structures: 1 interchange, 2 functional group, 4 transaction
		/// set; each Start method sets its bit and each End method clears it.
		/// </summary>
		private int openControls;
		/// <summary>
		/// When true, ResolveXPath stores the matched node's index path in currentXPath instead of
		/// the expression it was given.
		/// </summary>
		private bool resolveXPathOnSet;
		private bool finished;
		private string schemaName;
		private string pendingData;
		private string currentXPath;
		private XPath_Index_Parser indexParser;
		private X12Segment currentSegment;
		/// <summary>
		/// Synthetic root created by the first StartInterchange of a document; while it is null,
		/// ResolveXPath and HasXPath throw error 1013.
		/// </summary>
		private X12Element root;
		/// <summary>
		/// Node set by a successful ResolveXPath; relative paths in FindNode start here, and
		/// absolute ones start at root.
		/// </summary>
		private X12Element currentNode;
		/// <summary>
		/// Cursor that new tree nodes attach to; Start methods move it down to the new control or
		/// loop node, and End methods and EndLoop move it back up.
		/// </summary>
		private X12Element buildNode;
		private bool useSchemaId;
		private bool preserveWhitespace;
		/// <summary>
		/// Kept here as well as in the index parser so that ResetDocument can push the value again
		/// after resetting the index parser.
		/// </summary>
		private bool allowShortISA;
		private string isaDelimiter;
		/// <summary>
		/// When true (the Reset default), delimiter and release character setters throw 1100 unless
		/// the interchange bit of openControls is set.
		/// </summary>
		private bool changeDelimiterCheck;
		/// <summary>
		/// Stays null when the event object is not an X12Listener; every Fire method then does
		/// nothing.
		/// </summary>
		private X12Listener listener;
		private X12ElementFactory elementFactory = new X12ElementFactory();
		private DataElementHandler dataElementHandler = null;
		
		/// <summary>
		/// Order matters here: the index parser must exist before Reset, because ResetDocument
		/// calls into it, and before SetMode, which hands it the X12 object.
		/// </summary>
		public X12Parser(object eventObject, object source) : base(source)
		{
			// The `is` test is already false for null, so any object that is not a listener leaves
			// events unsent without an error.
			bool hasListener = eventObject != null && eventObject is X12Listener;
			if (hasListener)
			{
				this.listener = (X12Listener) eventObject;
			}
			this.indexParser = new XPath_Index_Parser(this);
			this.indexParser.SetHandler(this);
			// Reset runs before SetMode so that preserveWhitespace is already false when SetMode
			// passes it to an interchange handler.
			Reset();
			SetMode(0);
		}
		
		/// <summary>
		/// Restores every option to its default and then clears the per-document state, in that
		/// order, so that ResetDocument pushes the default short-ISA flag and ISA delimiter to the
		/// index parser.
		/// </summary>
		private void  Reset()
		{
			this.parseLevel = 0;
			this.useSchemaId = false;
			this.preserveWhitespace = false;
			this.allowShortISA = false;
			this.isaDelimiter = "";
			this.dataElementHandler = null;
			this.schemaName = "";
			this.pendingData = "";
			this.encoding = "ASCII";
			this.changeDelimiterCheck = true;
			this.ResetDocument();
		}
		
		/// <summary>
		/// Clears the tree, cursor, current node, open-control bits and position for a new
		/// document. After resetting the index parser, it sends the short-ISA flag and ISA
		/// delimiter stored here, so both survive the reset.
		/// </summary>
		private void  ResetDocument()
		{
			this.position = 0;
			this.finished = false;
			this.openControls = 0;
			this.currentSegment = null;
			this.currentNode = null;
			this.root = null;
			this.buildNode = null;
			this.indexParser.Reset();
			this.currentXPath = "";
			this.indexParser.SetAllowShortISA(this.allowShortISA);
			this.indexParser.SetISADelimiter(this.isaDelimiter);
		}
		
		/// <summary>
		/// After the base class switches mode, an X12 object of type 2 is treated as an interchange
		/// handler and given the current preserveWhitespace flag. The PreserveWhitespace option
		/// only updates the field, so a change reaches the handler at the next SetMode call. The
		/// index parser is then pointed at the object for the new mode.
		/// </summary>
		public override void  SetMode(int mode)
		{
			base.SetMode(mode);
			X12Object x12Object = GetX12Object();
			if (x12Object.GetObjectType() == 2)
			{
				X12InterchangeHandler interchange = (X12InterchangeHandler) x12Object;
				interchange.SetPreserveWhitespace(this.preserveWhitespace);
			}
			this.indexParser.SetX12Object(GetX12Object());
		}
		
		/// <summary>  Returns the encoding used to read input data. The default encoding is ASCII. </summary>
		/// <returns> encoding
		/// </returns>
		public string GetEncoding()
		{
			string encoding = this.encoding;
			return encoding;
		}
		
		/// <summary>  Sets the encoding to use while reading input data. If this setting is not set, the engine
		/// defaults to the ASCII encoding.
		/// </summary>
		/// <param name="encoding">the encoding to use.
		/// </param>
		public void  SetEncoding(string encoding)
		{
			this.encoding = encoding;
		}
		
		/// <summary>  Returns the level up to which the parse tree is built.</summary>
		/// <returns> the parse level.
		/// </returns>
		public int GetParseLevel()
		{
			int level = this.parseLevel;
			return level;
		}

	    /// <summary>  Sets the level up to which the parse tree is built. Values outside 0 to 3
	    /// fall back to 3; at level 3 no tree is built.
	    /// </summary>
	    /// <param name="level">the level to which to parse.
	    /// </param>
	    public void  SetParseLevel(int level)
		{
			// Out-of-range values are clamped to 3 rather than rejected: SetParseLevel(-1) or
			// SetParseLevel(7) both give level 3, so no tree is built.
			this.parseLevel = level;
			if (this.parseLevel < 0 || this.parseLevel > 3)
			{
				this.parseLevel = 3;
			}
		}
		
		public void  SetSchemaName(string name)
		{
			this.schemaName = name;
		}

	    private bool IsResolveXPathOnSet()
		{
			bool resolveFlag = this.resolveXPathOnSet;
			return resolveFlag;
		}
		
		/// <summary>  Sets whether a resolved XPath is stored as the index path of the matching node.</summary>
		/// <param name="resolveFlag">whether to store the index path.
		/// </param>
		public void  SetResolveXPathOnSet(bool resolveFlag)
		{
			this.resolveXPathOnSet = resolveFlag;
		}
		
		public string GetExtraData()
		{
			string extraData = this.indexParser.GetExtraData();
			return extraData;
		}

        /// <summary>  Sets the currently resolved node by an XPath expression.
        /// </summary>
        /// <param name="exp">represents an XPath expression to resolve the node.
        /// </param>
        public void  SetXPath(string exp)
		{
			// Null, empty and "." keep the current node as it is and raise no error.
			if (exp == null || exp.Length == 0 || exp.Equals("."))
			{
			}
			else
			{
				// ResolveXPath throws 1013 itself when no tree exists; a false result here means
				// the expression matched nothing or was not a valid path.
				bool isResolved = ResolveXPath(exp);
				if (!isResolved)
				{
					throw new X12Exception(1012, "Invalid XPath.");
				}
			}
		}

        /// <summary>  For debugging purposes, this method prints out the built X12 elements
        /// in an XML-DOM-like fashion.
        /// </summary>
        /// <returns>the X12 data in XML format
        /// </returns>
        public string PrintXElements()
		{
			// The synthetic root is not printed; each of its children is printed from indent 0,
			// and an empty string comes back when no tree has been built.
			string s = "";
			if (this.root != null)
			{
				X12Element el = this.root.GetFirstChild();
				while (el != null)
				{
					s += PrintElement(el, 0);
					el = el.GetNextSibling();
				}
			}
			return s;
		}
		
		/// <summary>
		/// Dispatches a named option: IsGet picks read or write. Reads return the value as a
		/// string, so booleans come back as "True" or "False" from C# bool formatting. Writes fall
		/// through to the empty string at the end. Names that match no branch, or that are used in
		/// an unsupported direction, go to the base class.
		/// </summary>
		protected internal  override string CustomNotification(OpCodeGetOptions getOptions)
		{
			System.String returnVal;
			if (getOptions.IsMatching("Encoding"))
			{
				if (getOptions.IsGet())
				{
					returnVal = GetEncoding();
					return returnVal;
				}
				else
				{
					SetEncoding(getOptions.GetStringValue());
				}
			}
			else if (getOptions.IsMatching("CrossFieldValidationEnabled"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + IsCrossFieldValidationEnabled();
					return returnVal;
				}
				else
				{
					SetCrossFieldValidationEnabled(getOptions.GetBoolValue());
				}
			}
			else if (getOptions.IsMatching("FieldDatatypeValidationEnabled"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + IsFieldDatatypeValidationEnabled();
					return returnVal;
				}
				else
				{
					SetFieldDatatypeValidationEnabled(getOptions.GetBoolValue());
				}
			}
			else if (getOptions.IsMatching("ResolveXPathOnSet"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + IsResolveXPathOnSet();
					return returnVal;
				}
				else
				{
					SetResolveXPathOnSet(getOptions.GetBoolValue());
				}
			}
			else if (getOptions.IsMatching("ElementDelimiter"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + GetElementDelimiter();
					return returnVal;
				}
				else
				{
					SetElementDelimiter(GetCharValue(getOptions));
				}
			}
			else if (getOptions.IsMatching("SegmentDelimiter"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + GetSegmentDelimiter();
					return returnVal;
				}
				else
				{
					SetSegmentDelimiter(GetCharValue(getOptions));
				}
			}
			else if (getOptions.IsMatching("ComponentDelimiter"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + GetComponentDelimiter();
					return returnVal;
				}
				else
				{
					SetComponentDelimiter(GetCharValue(getOptions));
				}
			}
			else if (getOptions.IsMatching("ChangeDelimiterCheck"))
			{
				if (getOptions.IsGet())
				{
					// Turning this off lets the delimiter setters below work before
					// StartInterchange has set the interchange bit.
					returnVal = "" + changeDelimiterCheck;
					return returnVal;
				}
				else
				{
					changeDelimiterCheck = getOptions.GetBoolValue();
				}
			}
			else if (getOptions.IsMatching("ReleaseChar"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + GetReleaseChar();
					return returnVal;
				}
				else
				{
					SetReleaseChar(GetCharValue(getOptions));
				}
			}
			else if (getOptions.IsMatching("ConvertToXML"))
			{
				// ConvertToXML is driven by a write: the written value is the X12 input and the
				// XML is returned; a read only gives an empty string.
				if (getOptions.IsGet())
				{
					returnVal = "";
					return returnVal;
				}
				else
				{
					returnVal = ConvertToXml(getOptions.GetValue());
					return returnVal;
				}
			}
			else if (getOptions.IsMatching("HasXPath") && !getOptions.IsGet())
			{
				// HasXPath is a write whose value is the expression; the answer comes back as
				// "True" or "False" and the current node does not move.
				returnVal = "" + HasXPath(getOptions.GetStringValue());
				return returnVal;
			}
			else if ((getOptions.IsMatching("PrintXElements") || getOptions.IsMatching("PrintXML")) && getOptions.IsGet())
			{
				returnVal = PrintXElements();
				return returnVal;
			}
			else if (getOptions.IsMatching("AllowShortISA"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + IsAllowShortISA();
					return returnVal;
				}
				else
				{
					// SetAllowShortISA also stores the flag locally, so the setting outlives a
					// ResetDocument.
					SetAllowShortISA(getOptions.GetBoolValue());
				}
			}
			else if (getOptions.IsMatching("ISADelimiter"))
			{
				if (getOptions.IsGet())
				{
					// A null ISA delimiter from the index parser becomes an empty string so that
					// callers always get a string.
					returnVal = GetISADelimiter() ?? "";
					return returnVal;
				}
				else
				{
					SetISADelimiter(getOptions.GetStringValue());
				}
			}
			else if (getOptions.IsMatching("AllowTrailingSeparator"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + IsAllowTrailingSeparator();
					return returnVal;
				}
				else
				{
					SetAllowTrailingSeparator(getOptions.GetBoolValue());
				}
			}
			else if (getOptions.IsMatching("UseSchemaId"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + useSchemaId;
					return returnVal;
				}
				else
				{
					useSchemaId = getOptions.GetBoolValue();
				}
			}
			else if (getOptions.IsMatching("PreserveWhitespace"))
			{
				if (getOptions.IsGet())
				{
					returnVal = "" + preserveWhitespace;
					return returnVal;
				}
				else
				{
					// Only the field changes here; SetMode is what passes it to an interchange
					// handler.
					preserveWhitespace = getOptions.GetBoolValue();
				}
			}
			else if (getOptions.IsMatching("ExtraData") && getOptions.IsGet())
			{
				returnVal = GetExtraData();
				return returnVal;
			}
			else
			{
				returnVal = base.CustomNotification(getOptions);
				return returnVal;
			}
			
			// Reached by every write branch that does not return its own value.
			return "";
		}
		
		private char GetComponentDelimiter()
		{
			char replyValue = base.GetDelimiters().GetComponentDelimiter();
			return replyValue;
		}
		
		private void SetComponentDelimiter(char delimiter)
		{
			// Throws while the check is on and bit 1 of openControls is clear. For example,
			// openControls = 6 (group and transaction bits set, interchange bit clear) still
			// throws. The other three delimiter setters below apply the same rule.
			bool beforeInterchange = this.changeDelimiterCheck && (this.openControls & 1) == 0;
			if (beforeInterchange)
			{
				throw new X12Exception(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}
			base.GetDelimiters().SetComponentDelimiter(delimiter);
		}
		
		private char GetElementDelimiter()
		{
			char replyValue = base.GetDelimiters().GetElementDelimiter();
			return replyValue;
		}
		
		private void SetElementDelimiter(char delimiter)
		{
			bool beforeInterchange = this.changeDelimiterCheck && (this.openControls & 1) == 0;
			if (beforeInterchange)
			{
				throw new X12Exception(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}
			base.GetDelimiters().SetElementDelimiter(delimiter);
		}
		
		private char GetSegmentDelimiter()
		{
			char replyValue = base.GetDelimiters().GetSegmentDelimiter();
			return replyValue;
		}
		
		private void  SetSegmentDelimiter(char delimiter)
		{
			bool beforeInterchange = this.changeDelimiterCheck && (this.openControls & 1) == 0;
			if (beforeInterchange)
			{
				throw new X12Exception(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}
			base.GetDelimiters().SetSegmentDelimiter(delimiter);
		}
		
		private char GetReleaseChar()
		{
			char replyValue = base.GetDelimiters().GetReleaseChar();
			return replyValue;
		}
		
		private void SetReleaseChar(char delimiter)
		{
			bool beforeInterchange = this.changeDelimiterCheck && (this.openControls & 1) == 0;
			if (beforeInterchange)
			{
				throw new X12Exception(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}
			base.GetDelimiters().SetReleaseChar(delimiter);
		}
		
		/// <summary>  Returns whether the parser performs field-level cross-reference validation.
		/// </summary>
		/// <returns> whether cross validation is enabled.
		/// </returns>
		public bool IsCrossFieldValidationEnabled()
		{
			bool state = this.indexParser.IsCrossFieldValidationEnabled();
			return state;
		}
		
		public void  SetCrossFieldValidationEnabled(bool state)
		{
			this.indexParser.SetCrossFieldValidationEnabled(state);
		}
		
		/// <summary>  Returns whether engine performs field data type validation. A <code>false</code>
		/// returned by this method indicates that the engine does not perform
		/// data type validation.
		/// </summary>
		/// <returns> whether data-type validation is enabled
		/// </returns>
		private bool IsFieldDatatypeValidationEnabled()
		{
			bool state = this.indexParser.IsFieldDatatypeValidationEnabled();
			return state;
		}
		
		protected internal void  SetFieldDatatypeValidationEnabled(bool state)
		{
			this.indexParser.SetFieldDatatypeValidationEnabled(state);
		}
		
		/// <summary>  Returns whether the engine allows a trailing separator for non-composite
		/// elements.
		/// </summary>
		/// <returns> whether trailing separators are allowed for non-composite fields.
		/// </returns>
		private bool IsAllowTrailingSeparator()
		{
			bool state = this.indexParser.IsAllowTrailingSeparator();
			return state;
		}
		
		protected internal void  SetAllowTrailingSeparator(bool state)
		{
			this.indexParser.SetAllowTrailingSeparator(state);
		}
		
		private bool IsAllowShortISA()
		{
			bool state = this.indexParser.IsAllowShortISA();
			return state;
		}
		
		/// <summary>
		/// Stored locally and in the index parser so that ResetDocument can apply it again.
		/// </summary>
		protected internal void  SetAllowShortISA(bool state)
		{
			allowShortISA = state;
			this.indexParser.SetAllowShortISA(state);
		}
		
		private string GetISADelimiter()
		{
			string val = this.indexParser.GetISADelimiter();
			return val;
		}
		
		/// <summary>  The Delimiter Setting to which the X12 data must comply.</summary>
		private void  SetISADelimiter(string val)
		{
			// Stored locally and in the index parser so that ResetDocument can apply it again.
			isaDelimiter = val;
			this.indexParser.SetISADelimiter(val);
		}
		
		/// <summary>
		/// On a match, the matched node becomes current and its segment, if any, is parsed before
		/// currentXPath is updated. On no match, the current node and path are left alone and false
		/// is returned. Null, empty and "." return false without needing a tree.
		/// </summary>
		private bool ResolveXPath(string exp)
		{
			bool resolved = false;
			if (exp != null && exp.Length != 0 && !exp.Equals("."))
			{
				if (this.root == null)
				{
					throw new X12Exception(1013, "DOM tree unavailable (set BuildDOM and reparse).");
				}
				X12Element match = FindNode(exp);
				if (match != null)
				{
					this.currentNode = match;
					X12Segment segment = this.currentNode.GetSegment();
					if (segment != null)
					{
						segment.Parse();
					}
					this.currentXPath = exp;
					if (this.resolveXPathOnSet)
					{
						this.currentXPath = match.GetIndexPath();
					}
				}
				resolved = match != null;
			}
			return resolved;
		}
		
		/// <summary>
		/// Runs the same search as ResolveXPath but leaves the current node, current path and
		/// segments untouched.
		/// </summary>
		private bool HasXPath(string exp)
		{
			bool hasXpath = false;
			if (exp != null && exp.Length != 0 && !exp.Equals("."))
			{
				if (this.root == null)
				{
					throw new X12Exception(1013, "DOM tree unavailable (set BuildDOM and reparse).");
				}
				hasXpath = FindNode(exp) != null;
			}
			return hasXpath;
		}
		
		/// <summary>
		/// Level passed to AddChild for group and transaction nodes: parse level 2 gives 1, and
		/// levels 0, 1 and 3 give 0.
		/// </summary>
		private int GetControlLevel()
		{
			int level;
			switch (GetParseLevel())
			{
				
				case 0: 
				case 1: 
					level = 0;
					break;
				
				case 2: 
					level = 1;
					break;
				
				default: 
					level = 0;
					break;
				
			}
			return level;
		}
		
		/// <summary>
		/// Level passed to AddChild for interchange nodes: parse levels 1 and 2 give 1, and levels
		/// 0 and 3 give 0.
		/// </summary>
		private int GetInterchangeLevel()
		{
			int level;
			switch (GetParseLevel())
			{
				
				case 0: 
					level = 0;
					break;
				
				case 1: 
				case 2: 
					level = 1;
					break;
				
				default: 
					level = 0;
					break;
				
			}
			return level;
		}
		
		/// <summary>
		/// True for parse levels 0 to 2.
		/// </summary>
		private bool IsBuildingTree()
		{
			bool building = !(GetParseLevel() == 3);
			return building;
		}
		
		/// <summary>
		/// Climbs from the cursor to the nearest node of type 3, the type StartInterchange gives
		/// its nodes, or to null if there is none.
		/// </summary>
		private void  MoveToInterchange()
		{
			while (this.buildNode != null && this.buildNode.GetNodeType() != 3)
			{
				this.buildNode = this.buildNode.GetParent();
			}
		}
		
		/// <summary>
		/// Climbs to the nearest node of type 5, the type StartTransaction creates, so loops still
		/// open inside the transaction are left behind.
		/// </summary>
		private void  MoveToTransaction()
		{
			while (this.buildNode != null && this.buildNode.GetNodeType() != 5)
			{
				this.buildNode = this.buildNode.GetParent();
			}
		}
		
		/// <summary>
		/// Climbs to the nearest node of type 4, the type StartFunctionalGroup creates.
		/// </summary>
		private void  MoveToGroup()
		{
			while (this.buildNode != null && this.buildNode.GetNodeType() != 4)
			{
				this.buildNode = this.buildNode.GetParent();
			}
		}
		
		/// <summary>
		/// Reads the first data element of a trailer as an integer, for example "12" in an SE
		/// segment gives 12; a segment with no elements gives 0.
		/// </summary>
		private int GetCount(X12Segment segment)
		{
			int count;
			if (segment.GetElementCount() > 0)
			{
				X12DataElement first = segment.GetElement(0);
				count = X12Util.ToInt(first.GetText());
			}
			else
			{
				count = 0;
			}
			return count;
		}
		
		/// <summary>
		/// A leading "/" marks an absolute path and is prefixed with "root", so "/ISA/GS" becomes
		/// "root/ISA/GS" and is searched from the root. Other paths start at the current node, or
		/// at the root when none is set. An invalid path or a missing start node gives null.
		/// </summary>
		private X12Element FindNode(string exp)
		{
			bool isAbsolutePath = false;
			X12Element matchStart;
			IXPath path;
			if (exp.StartsWith("/", StringComparison.Ordinal))
			{
				isAbsolutePath = true;
				exp = "root" + exp;
			}
			if (!isAbsolutePath && this.currentNode != null)
			{
				matchStart = this.currentNode;
			}
			else
			{
				matchStart = this.root;
			}
			path = new IXPath(exp, "/");
			path.SetLenient(true);
			if (path.IsValid() && matchStart != null)
			{
				matchStart = matchStart.Find(path, isAbsolutePath);
			}
			else
			{
				matchStart = null;
			}
			return matchStart;
		}
		
		private string ConvertToXml(string data)
		{
			// A separate converter with no event object but the same schema registry, so the
			// conversion does not disturb this parser's tree or state.
			X12XmlConverter converter = new X12XmlConverter(null, new object());
			converter.SetSchemaRegistry(GetSchemaRegistry());
			converter.SetInputData(data);
			// Maps this object's output level to the converter's: 0→1, 1→0, 3→2, 4→3, 5→4. Any
			// other level, such as 2, leaves the converter's own level and flags unchanged.
			if (base.GetOutputLevel() == 0)
			{
				converter.SetOutputLevel(1);
				converter.SetFlags(0);
			}
			else if (base.GetOutputLevel() == 1)
			{
				converter.SetOutputLevel(0);
				converter.SetFlags(0);
			}
			else if (base.GetOutputLevel() == 3)
			{
				converter.SetOutputLevel(2);
				converter.SetFlags(0);
			}
			else if (base.GetOutputLevel() == 4)
			{
				converter.SetOutputLevel(3);
				converter.SetFlags(0);
			}
			else if (base.GetOutputLevel() == 5)
			{
				converter.SetOutputLevel(4);
				converter.SetFlags(0);
			}
			converter.Run();
			string xml = converter.GetResult();
			return xml;
		}
		
		/// <summary>
		/// Recursively renders a node as an XML-like element with two spaces of indent per level,
		/// so level 2 gives four spaces. A non-empty tag becomes a tag attribute, and each data
		/// element of the node's segment becomes an escaped name="value" attribute. Childless nodes
		/// are self-closed, and every line ends in CRLF.
		/// </summary>
		private string PrintElement(X12Element el, int level)
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			
			System.String pad = "";
			int i = 0;
			while (i < level)
			{
				pad += "  ";
				i++;
			}
			s.Append(pad);
			s.Append("<");
			s.Append(el.GetName());
			bool containsTag = !X12Util.IsEmpty(el.GetTag());
			if (containsTag)
			{
				s.Append(" tag=\"");
				s.Append(el.GetTag());
				s.Append("\"");
			}
			X12Segment attrs = el.GetSegment();
			bool hasAtts = attrs != null;
			if (hasAtts)
			{
				i = 0;
				while (i < attrs.GetElementCount())
				{
					X12DataElement pair = attrs.GetElement(i);
					s.Append(" ");
					s.Append(pair.GetName());
					s.Append("=\"");
					X12InterchangeHandler.XMLEscape(pair.GetValue(), s);
					s.Append("\"");
					i++;
				}
			}
			X12Element childEl = el.GetFirstChild();
			if (childEl == null)
			{
				s.Append("/>\r\n");
			}
			else
			{
				s.Append(">\r\n");
				while (childEl != null)
				{
					s.Append(PrintElement(childEl, level + 1));
					childEl = childEl.GetNextSibling();
				}
				s.Append(pad);
				s.Append("</");
				s.Append(el.GetName());
				s.Append(">\r\n");
			}
			return s.ToString();
		}

        /// <summary>  Method to indicate the start of an interchange (ISA).</summary>
        /// <param name="isaSegment">a handle (opaque to you) to the ISA segment.
        /// </param>
        public void StartInterchange(X12Segment isaSegment)
		{
			this.currentSegment = isaSegment;
			// The bit is set before the listener is notified, so delimiter changes made while
			// handling OnStartInterchange pass the check.
			this.openControls |= 1;
			if (IsBuildingTree())
			{
				// The interchange node becomes the cursor. The root is made only once per
				// document, so later interchanges become siblings under the same root.
				this.buildNode = this.elementFactory.MakeElement(3, isaSegment);
				if (this.root == null)
				{
					this.root = this.elementFactory.MakeRoot(6);
				}
				this.root.AddChild(this.buildNode, GetInterchangeLevel());
			}
			// store isa delimiters
			string s1 = "";
			X12Object xObject = GetX12Object();
			// Any exception while reading the ISA delimiters is reported as error 10. The element
			// index is one past the last element, and the event still fires with an empty string
			// in place of the delimiters.
			try
			{
				s1 = xObject.getISADelimiters(isaSegment);
			}
			catch (System.Exception)
			{
				ReportError(10, "IX Control Number is missing.", isaSegment.GetPosition(), isaSegment.GetSegmentId(), "000", "8", "1", isaSegment.GetElementCount() + 1, isaSegment.GetElementOffset(isaSegment.GetElementCount() + 1), isaSegment.GetElementLength(isaSegment.GetElementCount() + 1));
			}
			FireStartInterchange(isaSegment.GetSegmentId(), s1, this.indexParser.GetExtraData());
		}
		
		/// <summary>  Method to indicate the end of an interchange (IEA).</summary>
		/// <param name="ieaSegment">a handle (opaque to you) to the IEA segment.
		/// </param>
		public void  EndInterchange(X12Segment ieaSegment)
		{
			this.currentSegment = ieaSegment;
			// The bit is cleared before the listener is notified, so while the check is on,
			// delimiters can no longer be changed from OnEndInterchange.
			this.openControls &= ~ 1;
			if (IsBuildingTree())
			{
				// Climbs to the interchange node and then one step past it, to the root,
				// discarding any group, transaction or loop left open inside it.
				MoveToInterchange();
				this.buildNode = this.buildNode.GetParent();
			}
			string s1 = "";
			X12Object xObject = GetX12Object();
			try
			{
				s1 = xObject.getTrailerControlNumber(ieaSegment);
			}
			catch (X12Exception)
			{
				ReportError(10, "IX End Control Number is missing.", ieaSegment.GetPosition(), ieaSegment.GetSegmentId(), "000", "8", "1", ieaSegment.GetElementCount() + 1, ieaSegment.GetElementOffset(ieaSegment.GetElementCount() + 1), ieaSegment.GetElementLength(ieaSegment.GetElementCount() + 1));
			}
			FireEndInterchange(ieaSegment.GetSegmentId(), s1, this.indexParser.GetExtraData());
		}
		
		/// <summary>  Method to indicate the start of a functional group (GS).</summary>
		/// <param name="gsSegment">a handle (opaque to you) to the GS segment.
		/// </param>
		public void  StartFunctionalGroup(X12Segment gsSegment)
		{
			this.currentSegment = gsSegment;
			this.openControls |= 2;
			if (IsBuildingTree())
			{
				// The group node is added under the current cursor, normally the interchange node,
				// and then becomes the cursor.
				X12Element child = this.elementFactory.MakeElement(4, gsSegment);
				this.buildNode.AddChild(child, GetControlLevel());
				this.buildNode = child;
			}
			string s1 = "";
			X12Object xObject = GetX12Object();
			try
			{
				s1 = xObject.getGroupControlNumber(gsSegment);
			}
			catch (X12Exception e)
			{
				// Only error 1011 is downgraded to a reported error 10 with an empty control
				// number; any other X12Exception stops processing of this GS.
				if (e.GetErrorCode() == 1011)
				{
					ReportError(10, X12Exception.GetMessage(e), gsSegment.GetPosition(), gsSegment.GetSegmentId(), "024", "8", "1", gsSegment.GetElementCount() + 1, gsSegment.GetElementOffset(gsSegment.GetElementCount() + 1), gsSegment.GetElementLength(gsSegment.GetElementCount() + 1));
				}
				else
				{
					throw e;
				}
			}
			FireStartFunctionalGroup(gsSegment.GetSegmentId(), s1, this.indexParser.GetExtraData());
		}
		
		/// <summary>  Method to indicate the end of a functional group (GE).</summary>
		/// <param name="geSegment">a handle (opaque to you) to the GE segment.
		/// </param>
		public void  EndFunctionalGroup(X12Segment geSegment)
		{
			this.currentSegment = geSegment;
			this.openControls &= ~ 2;
			if (IsBuildingTree())
			{
				// Climbs to the group node and then to its parent, so anything left open inside
				// the group is closed along with it.
				MoveToGroup();
				this.buildNode = this.buildNode.GetParent();
			}
			string s1 = "";
			X12Object xObject = GetX12Object();
			try
			{
				s1 = xObject.getTrailerControlNumber(geSegment);
			}
			catch (X12Exception)
			{
				ReportError(10, 
					"GS End Control Number is missing.", 
					geSegment.GetPosition(), 
					geSegment.GetSegmentId(), 
					"000", 
					"8", "1", 
					geSegment.GetElementCount() + 1, 
					geSegment.GetElementOffset(geSegment.GetElementCount() + 1), 
					geSegment.GetElementLength(geSegment.GetElementCount() + 1));
			}
			// The count passed on is the GE segment's first element, as read by GetCount.
			FireEndFunctionalGroup(geSegment.GetSegmentId(), s1, GetCount(geSegment), this.indexParser.GetExtraData());
		}
		
		/// <summary>  Method to indicate the start of a transaction set (ST).</summary>
		/// <param name="stSegment">a handle (opaque to you) to the ST segment.
		/// </param>
		public void  StartTransaction(X12Segment stSegment)
		{
			this.currentSegment = stSegment;
			this.openControls |= 4;
			if (IsBuildingTree())
			{
				// The transaction node is added under the cursor, normally the group node, and
				// then becomes the cursor.
				X12Element child = this.elementFactory.MakeElement(5, stSegment);
				this.buildNode.AddChild(child, GetControlLevel());
				this.buildNode = child;
			}
			X12Object xObject = GetX12Object();
			// Unlike the other control handlers, errors reading the ST control number or version
			// are not caught and propagate to the caller.
			string s1 = xObject.getControlNumber(stSegment);
			string version = xObject.getTransactionSetVersion(stSegment);
			FireStartTransaction(stSegment.GetSegmentId(), s1, version, this.indexParser.GetExtraData());
		}
		
		/// <summary>  Method to indicate the end of a transaction set (SE).</summary>
		/// <param name="seSegment">a handle (opaque to you) to the SE segment.
		/// </param>
		public void  EndTransaction(X12Segment seSegment)
		{
			this.currentSegment = seSegment;
			this.openControls &= ~ 4;
			if (IsBuildingTree())
			{
				// Climbs to the transaction node and then one step past it, so loops still open at
				// the SE are closed too.
				MoveToTransaction();
				this.buildNode = this.buildNode.GetParent();
			}
			string s1 = "";
			X12Object xObject = GetX12Object();
			try
			{
				s1 = xObject.getTrailerControlNumber(seSegment);
			}
			catch (X12Exception)
			{
				ReportError(10, "TX End Control Number is missing.", seSegment.GetPosition(), seSegment.GetSegmentId(), "000", "8", "1", seSegment.GetElementCount() + 1, seSegment.GetElementOffset(seSegment.GetElementCount() + 1), seSegment.GetElementLength(seSegment.GetElementCount() + 1));
			}
			// The count passed on is the SE segment's first element, as read by GetCount.
			FireEndTransaction(seSegment.GetSegmentId(), s1, GetCount(seSegment), this.indexParser.GetExtraData());
		}
		
		/// <summary>  Method to indicate the start of a loop.</summary>
		/// <param name="loopId">the id of the loop.
		/// </param>
		public void  StartLoop(string loopId)
		{
			X12Element child;
			if (IsBuildingTree())
			{
				// Loop nodes are built from the loop id text and appended without a level; each
				// one becomes the cursor until the matching EndLoop moves it back to the parent.
				child = this.elementFactory.MakeTextElement(2, loopId);
				this.buildNode.AppendChild(child);
				this.buildNode = child;
			}
			FireStartLoop(loopId);
		}
		
		/// <summary>  Method to indicate the end of a loop.</summary>
		public void  EndLoop()
		{
			if (IsBuildingTree())
			{
				this.buildNode = this.buildNode.GetParent();
			}
			FireEndLoop();
		}
		
		/// <summary>  Method to indicate a segment that is being parsed (XYZ).
		/// </summary>
		/// <param name="xyzSegment">a handle (opaque to you) to the segment.
		/// </param>
		public void  SegmentParsed(X12Segment xyzSegment)
		{
			this.currentSegment = xyzSegment;
			X12Element child;
			if (IsBuildingTree())
			{
				// Segment nodes are appended but never become the cursor, so segments are always
				// leaves of the current loop, transaction or group.
				child = this.elementFactory.MakeElement(1, xyzSegment);
				this.buildNode.AppendChild(child);
			}
			FireSegment(xyzSegment.GetSegmentId(), xyzSegment.GetName(), xyzSegment.GetData(), this.indexParser.GetExtraData());
		}
		
		/// <summary>
		/// Skipped data produces no event and no tree node.
		/// </summary>
		public void  SkippedData(string text)
		{
		}
		
		/// <summary>
		/// An invalid segment produces no event and no tree node.
		/// </summary>
		public void  InvalidSegment(X12Segment xyzSegment)
		{
		}
		
		/// <summary>  Looks up the schema for a transaction set, asking the listener for it when it is not loaded.</summary>
		/// <param name="x12Object">the X12 object being parsed.
		/// </param>
		/// <param name="transactionSetId">the transaction set id.
		/// </param>
		public void  ResolveSchema(X12Object x12Object, string transactionSetId)
		{
			// When the schema is not loaded, the listener is asked to resolve it from the schema
			// location and the lookup is tried once more. If it is still missing, error 1005 goes
			// to the listener, and the null schema is still handed to the index parser.
			X12Schema schema = base.GetSchema(transactionSetId);
			if (schema == null)
			{
				FireResolveSchema(transactionSetId, base.GetSchemaLocation());
				schema = base.GetSchema(transactionSetId);
			}
			if (schema == null)
			{
				string message = "Could not find schema for transaction set " + transactionSetId;
				FireError(1005, message);
			}
			this.indexParser.SetSchema(schema);
		}
		
		/// <summary>
		/// Errors go only to the listener; no exception is thrown, so an error with no listener
		/// attached has no visible effect.
		/// </summary>
		public override void  FireError(int code, string message)
		{
			if (this.listener != null)
			{
				this.listener.OnError(code, message);
			}
		}
		
		public virtual void  FireResolveSchema(string transactionSetId, string location)
		{
			if (this.listener != null)
			{
				this.listener.OnResolveSchema(transactionSetId, location);
			}
		}
		
		public override void  FireValidationError(int code, string message, int segmentNumber, string segmentId, string errorCode, string severity, string field, int elementIndex, int offset, int length)
		{
			if (this.listener != null)
			{
				this.listener.OnValidationError(code, message, segmentNumber, segmentId, errorCode, severity, field, elementIndex);
			}
		}
		
		/// <summary>
		/// Each Fire method forwards its arguments unchanged to the matching listener callback, and
		/// does nothing when no listener was supplied.
		/// </summary>
		public virtual void  FireStartInterchange(string tag, string controlNumber, string extraData)
		{
			if (this.listener != null)
			{
				this.listener.OnStartInterchange(tag, controlNumber, extraData);
			}
		}
		
		public virtual void  FireStartFunctionalGroup(string tag, string controlNumber, string extraData)
		{
			if (this.listener != null)
			{
				this.listener.OnStartFunctionalGroup(tag, controlNumber, extraData);
			}
		}
		
		public virtual void  FireStartTransaction(string tag, string controlNumber, string version, string extraData)
		{
			if (this.listener != null)
			{
				this.listener.OnStartTransaction(tag, controlNumber, version, extraData);
			}
		}
		
		public virtual void  FireStartLoop(string loopId)
		{
			if (this.listener != null)
			{
				this.listener.OnStartLoop(loopId);
			}
		}
		
		public virtual void  FireEndLoop()
		{
			if (this.listener != null)
			{
				this.listener.OnEndLoop();
			}
		}
		
		public virtual void  FireEndTransaction(string tag, string controlNumber, int count, string extraData)
		{
			if (this.listener != null)
			{
				this.listener.OnEndTransaction(tag, controlNumber, count, extraData);
			}
		}
		
		public virtual void  FireEndFunctionalGroup(string tag, string controlNumber, int count, string extraData)
		{
			if (this.listener != null)
			{
				this.listener.OnEndFunctionalGroup(tag, controlNumber, count, extraData);
			}
		}
		
		public virtual void  FireEndInterchange(string tag, string controlNumber, string extraData)
		{
			if (this.listener != null)
			{
				this.listener.OnEndInterchange(tag, controlNumber, extraData);
			}
		}
		
		public virtual void  FireSegment(string tag, string name, string data, string extraData)
		{
			if (this.listener != null)
			{
				this.listener.OnSegment(tag, name, data, extraData);
			}
		}
		
		private static X12Resources resources = new X12Resources();
	}
}
