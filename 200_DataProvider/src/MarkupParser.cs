/*
 * Parses XML-like markup incrementally. Text passed to AppendText, AppendChars, ParseStream or
 * ParseFile is appended to buffer, and Scan walks it one character at a time through an integer
 * state machine, resuming where the previous chunk stopped. Recognised pieces (text, whitespace,
 * entities, tags, attributes, comments, declarations, sections) are reported through the virtual
 * On* methods, which forward to an IRssWriter listener when one was given. The offset fields into
 * buffer are the state that Scan and its helpers share. With BuildDom on, StartElement and
 * EndElement also grow an ElementDefinition tree that FindNode and TrySelectNode navigate by path.
 * FinishDocument checks the end state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DataProvider {

	internal class MarkupParser : ByteConstants {

		/// <summary>
		/// Splits the attribute part of a "&lt;?...?&gt;" declaration into pairs. Group 1 is the
		/// name and group 2 an optional opening quote. Group 3 is the value: up to the matching
		/// quote, or a run of word characters when unquoted. The trailing \2? consumes the closing
		/// quote.
		/// </summary>
		private static PatternMatcher AttributePattern;
		/// <summary>
		/// Holds one byte per UTF-16 code unit. Bit 1 marks whitespace, bit 2 a character that may
		/// start a name, and bit 4 one that may continue it. The value 6 sets both name bits, so
		/// every name-start character is also a name character. The table is shared by all
		/// instances.
		/// </summary>
		public static byte[] CharClassTable;
		private NamespaceScope namespaceScope;
		/// <summary>
		/// Holds the last string accepted by SetNameChars and is used only to answer GetNameChars.
		/// The characters themselves take effect through charTable.
		/// </summary>
		private string nameChars;
		private string whitespaceChars;
		/// <summary>
		/// Holds the result of the last FindNode, reused only for an absolute path equal to
		/// cachedXPath. Appends, DOM moves and resets empty cachedXPath to invalidate it.
		/// </summary>
		private ElementDefinition cachedNode;
		private string cachedXPath;
		/// <summary>
		/// tokenStart..tokenEnd is the raw text of the latest token, returned by GetTokenText
		/// (feature RawText). After each token is handled, tokenStart catches up to tokenEnd, and
		/// Compact may discard buffer up to tokenStart.
		/// </summary>
		private int tokenStart;
		private int tokenEnd;
		/// <summary>
		/// Counts the characters Compact has removed from the front of buffer, so discardedLength
		/// plus a buffer offset is a position in the whole input.
		/// </summary>
		private int discardedLength;
		/// <summary>
		/// textStart..textEnd is character data not yet reported. FlushText emits that span and
		/// then moves textStart forward.
		/// </summary>
		private int textStart;
		private int textEnd;
		/// <summary>
		/// markStart..markEnd spans the name or value the current state is reading: an element or
		/// attribute name, an attribute value, a comment body, or a declaration or section name.
		/// </summary>
		private int markStart;
		private int markEnd;
		/// <summary>
		/// Spans the entity name between '&amp;' and its terminator, both excluded; for "&amp;amp;"
		/// the span is "amp".
		/// </summary>
		private int entityStart;
		private int entityEnd;
		/// <summary>
		/// Holds the offset of the '&lt;' that opened the latest tag, set in state 2. It is used
		/// for DOM node ranges and for the CurrentElementOffset feature.
		/// </summary>
		private int elementStart;

		static MarkupParser() {
			AttributePattern = new PatternMatcher("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
			CharClassTable = new byte[65536];
			// The whitespace entries are space, tab, line feed, carriage return and form feed.
			CharClassTable[32] |= 1;
			CharClassTable[9] |= 1;
			CharClassTable[10] |= 1;
			CharClassTable[13] |= 1;
			CharClassTable[12] |= 1;
			// The name-start set built here follows the XML 1.0 NameStartChar production, as far
			// as it fits in one UTF-16 code unit.
			CharClassTable[58] |= 6;
			CharClassTable[95] |= 6;
			for (int i = 65; i <= 90; i++)
				CharClassTable[i] |= 6;
			for (int i = 97; i <= 122; i++)
				CharClassTable[i] |= 6;
			for (int i = 192; i <= 214; i++)
				CharClassTable[i] |= 6;
			for (int i = 216; i <= 246; i++)
				CharClassTable[i] |= 6;
			for (int i = 248; i <= 767; i++)
				CharClassTable[i] |= 6;
			for (int i = 880; i <= 893; i++)
				CharClassTable[i] |= 6;
			for (int i = 895; i <= 8191; i++)
				CharClassTable[i] |= 6;
			for (int i = 8204; i <= 8205; i++)
				CharClassTable[i] |= 6;
			for (int i = 8304; i <= 8591; i++)
				CharClassTable[i] |= 6;
			for (int i = 11264; i <= 12271; i++)
				CharClassTable[i] |= 6;
			for (int i = 12289; i <= 55295; i++)
				CharClassTable[i] |= 6;
			for (int i = 63744; i <= 64975; i++)
				CharClassTable[i] |= 6;
			for (int i = 65008; i <= 65533; i++)
				CharClassTable[i] |= 6;
			// These are the extra characters of the XML 1.0 NameChar production. They get bit 4
			// only, so they may continue a name but never start one.
			CharClassTable[45] |= 4;
			CharClassTable[46] |= 4;
			CharClassTable[183] |= 4;
			for (int i = 48; i <= 57; i++)
				CharClassTable[i] |= 4;
			for (int i = 768; i <= 879; i++)
				CharClassTable[i] |= 4;
			for (int i = 8255; i <= 8256; i++)
				CharClassTable[i] |= 4;
		}

		/// <summary>
		/// This static check reads the shared table, so characters added to one instance through
		/// SetNameChars or SetAllowLeadingDigit are not seen here.
		/// </summary>
		internal static bool IsNameStartChar(char c) {
			return (CharClassTable[(int)c] & 2) != 0;
		}

		internal static bool IsNameChar(char c) {
			return (CharClassTable[(int)c] & 4) != 0;
		}

		/// <summary>
		/// Points at the shared table until a setter needs a change. EnsurePrivateTable then swaps
		/// in a copy, so the customisation stays with this instance.
		/// </summary>
		private byte[] charTable = CharClassTable;
		/// <summary>
		/// Holds the Scan state: 0 is plain text, and 8 follows a closed tag, comment or
		/// declaration and skips whitespace. The other values are explained where Scan handles
		/// them.
		/// </summary>
		private int state = 0;
		private NameTable nameTable = null;
		private string elementName = null;
		private string attributeName = null;
		protected internal StringBuilder buffer = null;
		/// <summary>
		/// When on, the parser keeps elementStack and the namespace scope to check tag balance and
		/// resolve prefixes. It also turns on the strict checks described at IsLenient.
		/// </summary>
		private bool trackElements = false;
		private bool buildDom = false;
		/// <summary>
		/// When off, Compact drops handled text from buffer before each append. GetNodeValue and
		/// GetNodeRawValue then return empty strings, because node offsets no longer point into the
		/// whole text.
		/// </summary>
		private bool cacheContent = true;
		/// <summary>
		/// In strict mode, a '&lt;' that is not followed by a tag character throws 204 when this is
		/// set.
		/// </summary>
		private bool validateLessThanSign = true;
		private bool allowReservedCharacters = false;
		/// <summary>
		/// Set by every '&lt;' met in text. FinishDocument requires it while trackElements is on
		/// and clears it afterwards.
		/// </summary>
		private bool markupFound = false;
		private bool htmlComments = false;
		/// <summary>
		/// Holds the names of open elements; each end tag must match the last entry.
		/// </summary>
		protected internal ItemList elementStack = null;
		/// <summary>
		/// Holds the bindings declared on the tag being read. StartElement hands this list to the
		/// new DOM node and starts a fresh one.
		/// </summary>
		protected internal ItemList namespaces = null;
		private bool collectNamespaces = true;
		private string currentXPath = "";
		private bool resolveXPathOnSet = true;
		/// <summary>
		/// Holds the attributes of the tag being read. Unless streaming, each '&lt;' in text
		/// replaces the list, so a DOM node keeps the list it was given.
		/// </summary>
		protected internal ItemList attributes = null;
		protected internal ElementDefinition rootNode = null;
		protected internal ElementDefinition currentNode = null;
		/// <summary>
		/// Bit 1 ignores unknown attribute prefixes and bit 2 unknown element prefixes. The default
		/// 3 sets both, so such prefixes are reported through OnError instead of thrown.
		/// </summary>
		private int prefixFlags = 3;
		/// <summary>
		/// When on, every line feed in text flushes the text before it using FlushText mode 3.
		/// </summary>
		private bool trackLines = true;
		private bool inScript = false;
		private bool preserveWhitespace = false;
		private bool errorOnEmptyAttribute = false;
		/// <summary>
		/// The next buffer index Scan will read; everything before it has been scanned.
		/// </summary>
		private int position = 0;
		/// <summary>
		/// Collects the pieces of an attribute value that contains entities. hasEntityValue tells
		/// GetTextValue to use it.
		/// </summary>
		private TextBuilder2 valueBuilder = new TextBuilder2();
		private bool hasEntityValue = false;
		private IRssWriter listener = null;
		private bool checkPendingException = true;
		private bool allowLeadingDigit = false;
		private bool treatEntityAsText = false;
		protected internal bool namespaceSupport = true;
		private bool disableEntityEvent = false;
		private bool streaming = false;
		/// <summary>
		/// A value of 1 makes ResolveEntity decode entities even when no DOM is built.
		/// </summary>
		private int textMode = 0;
		private string detectedEncoding = "";
		/// <summary>
		/// Holds one ElementInfo per open start tag, pushed only while trackElements is on. The
		/// entry is popped at the matching end tag, and AddNamespace may update entries in place.
		/// </summary>
		private Stack<ElementInfo> elementInfoStack = new Stack<ElementInfo>();

		/// <summary>
		/// The listener is kept only if it implements IRssWriter; otherwise the On* methods report
		/// nothing unless a subclass overrides them. Initialize must run here, because ClearState
		/// creates buffer and nameTable.
		/// </summary>
		public MarkupParser(object eventListener, object owner) : base(owner) {
			if (eventListener is IRssWriter) {
				listener = (IRssWriter)eventListener;
			}
			Initialize();
		}

		/// <summary>
		/// Drops every collection and the buffer before the base reset. Only Initialize, which only
		/// the constructor calls, creates the lists again.
		/// </summary>
		public override void Reset(bool disposing) {
			elementStack = null;
			namespaceScope = null;
			attributes = null;
			namespaces = null;
			nameTable = null;
			rootNode = null;
			currentNode = null;
			buffer = null;
			base.Reset(disposing);
		}

		public void SetRootNode(ElementDefinition node) {
			rootNode = node;
		}

		/// <summary>
		/// A key without a value reads a setting and returns it as text. A key with a value sets
		/// it, and the method then returns an empty string. HasXPath works only with a value;
		/// XContents, RawText and CurrentElementOffset work only without one. Other forms fall
		/// through to later tests and finally to the base class.
		/// </summary>
		protected internal override string GetFeature(ConfigEntry entry) {
			if (entry.KeyIs("IgnoreBadAttributePrefixes")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(GetIgnoreBadAttributePrefixes());
				}
				SetIgnoreBadAttributePrefixes(entry.GetBoolean());
			} else if (entry.KeyIs("IgnoreBadElementPrefixes")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(GetIgnoreBadElementPrefixes());
				}
				SetIgnoreBadElementPrefixes(entry.GetBoolean());
			} else if (entry.KeyIs("CacheContent")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(GetCacheContent());
				}
				SetCacheContent(entry.GetBoolean());
			} else if (entry.KeyIs("DisableEvalEntityEvent")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(GetDisableEntityEvent());
				}
				SetDisableEntityEvent(entry.GetBoolean());
			} else if (entry.KeyIs("HTMLComments")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(htmlComments);
				}
				htmlComments = entry.GetBoolean();
			} else if (entry.KeyIs("ResolveXPathOnSet")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(resolveXPathOnSet);
				}
				resolveXPathOnSet = entry.GetBoolean();
			} else if (entry.KeyIs("CustomNamespace")) {
				if (entry.IsBareKey()) {
					return "";
				}
				AddNamespace(entry.GetValue());
			} else if (entry.KeyIs("PreserveWhitespace")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(preserveWhitespace);
				}
				preserveWhitespace = entry.GetBoolean();
			} else if (entry.KeyIs("ErrorOnEmptyAttr")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(errorOnEmptyAttribute);
				}
				errorOnEmptyAttribute = entry.GetBoolean();
			} else if (entry.KeyIs("HasXPath") && !entry.IsBareKey()) {
				return Convert.ToString(IsNodeAvailable(entry.GetValue()));
			} else if (entry.KeyIs("CheckPendingException")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(checkPendingException);
				}
				checkPendingException = entry.GetBoolean();
			} else if (entry.KeyIs("AllowLeadingDigit")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(GetAllowLeadingDigit());
				}
				SetAllowLeadingDigit(entry.GetBoolean());
			} else if (entry.KeyIs("XContents") && entry.IsBareKey()) {
				return GetNodeRawValue();
			} else if (entry.KeyIs("RawText") && entry.IsBareKey()) {
				return GetTokenText();
			} else if (entry.KeyIs("StringProcessingOptions")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(GetTextMode());
				}
				SetTextMode(entry.GetInt());
			} else if (entry.KeyIs("CurrentElementOffset") && entry.IsBareKey()) {
				// Without caching, buffer offsets restart after each Compact, so discardedLength
				// is added. For example, 4096 discarded characters plus an elementStart of 10 give
				// "4106".
				if (!cacheContent) {
					return Convert.ToString(discardedLength + elementStart);
				}
				return Convert.ToString(elementStart);
			} else if (entry.KeyIs("ValidateLessThanSign")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(validateLessThanSign);
				}
				validateLessThanSign = entry.GetBoolean();
			} else if (entry.KeyIs("AllowReservedCharacters")) {
				if (entry.IsBareKey()) {
					return allowReservedCharacters ? "True" : "False";
				}
				allowReservedCharacters = entry.GetBoolean();
			} else if (entry.KeyIs("TreatEntityAsText")) {
				if (entry.IsBareKey()) {
					return Convert.ToString(GetTreatEntityAsText());
				}
				SetTreatEntityAsText(entry.GetBoolean());
			} else {
				return base.GetFeature(entry);
			}
			return "";
		}

		protected internal bool GetPreserveWhitespace() {
			return preserveWhitespace;
		}

		protected internal void SetPreserveWhitespace(bool value) {
			preserveWhitespace = value;
		}

		protected internal bool GetTreatEntityAsText() {
			return treatEntityAsText;
		}

		protected internal void SetTreatEntityAsText(bool value) {
			treatEntityAsText = value;
		}

		protected internal bool GetNamespaceSupport() {
			return namespaceSupport;
		}

		protected internal void SetNamespaceSupport(bool value) {
			namespaceSupport = value;
		}

		protected internal bool GetDisableEntityEvent() {
			return disableEntityEvent;
		}

		protected internal void SetDisableEntityEvent(bool value) {
			disableEntityEvent = value;
		}

		protected internal bool GetStreaming() {
			return streaming;
		}

		protected internal void SetStreaming(bool value) {
			streaming = value;
		}

		protected internal int GetTextMode() {
			return textMode;
		}

		protected internal void SetTextMode(int value) {
			textMode = value;
		}

		/// <summary>
		/// A value with no colon is ignored. Otherwise the parts around the first colon form a
		/// prefix-to-URI binding, which is added to namespaces when collecting is on.
		/// </summary>
		public void AddNamespace(string value) {
			int index = value.IndexOf(":", StringComparison.Ordinal);
			if (index > -1) {
				string prefix = StringHelper.yN(value, 0, index);
				string uri = StringHelper.ss(value, index + 1);
				NameValuePair2 binding = new NameValuePair2(uri, prefix);
				if (collectNamespaces) {
					namespaces.Add(binding);
				}
				// With elements open, the binding updates matching entries on elementInfoStack
				// instead of entering namespaceScope.
				if (elementInfoStack.Count > 0) {
					foreach (ElementInfo info in elementInfoStack) {
						if (info.L.Equals(prefix) && info.b.Equals("")) {
							info.b = uri;
						}
					}
				} else {
					namespaceScope.Y(binding);
				}
			}
		}

		public bool GetResolveXPathOnSet() {
			return resolveXPathOnSet;
		}

		public void SetResolveXPathOnSet(bool value) {
			resolveXPathOnSet = value;
		}

		public void Ignore(string value) {
		}

		public void SetIgnoreBadAttributePrefixes(bool value) {
			// -2 has every bit set except 1, so the & clears only the attribute flag.
			prefixFlags = value ? prefixFlags | 1 : prefixFlags & -2;
		}

		public bool GetIgnoreBadAttributePrefixes() {
			return (prefixFlags & 1) != 0;
		}

		public void SetIgnoreBadElementPrefixes(bool value) {
			// -3 has every bit set except 2, so the & clears only the element flag.
			prefixFlags = value ? prefixFlags | 2 : prefixFlags & -3;
		}

		public bool GetIgnoreBadElementPrefixes() {
			return (prefixFlags & 2) != 0;
		}

		public void SetCollectNamespaces(bool value) {
			collectNamespaces = value;
		}

		public string GetTokenText() {
			return buffer.ToString(tokenStart, tokenEnd - tokenStart);
		}

		public string GetValueText() {
			return buffer.ToString(textStart, textEnd - textStart);
		}

		public string GetNameText() {
			return buffer.ToString(markStart, markEnd - markStart);
		}

		/// <summary>
		/// When the value held entities, the decoded pieces before the last entity are already in
		/// valueBuilder and only the rest of the span is added here. For "x&amp;amp;y" in double
		/// quotes, state 17 passes "x" and the resolved entity, and markStart sits after the ';',
		/// so "y" remains.
		/// </summary>
		public string GetTextValue() {
			if (hasEntityValue) {
				if (markStart < markEnd) {
					valueBuilder.byu(buffer.ToString(markStart, markEnd - markStart));
				}
				return valueBuilder.d();
			}
			return markEnd <= markStart ? "" : buffer.ToString(markStart, markEnd - markStart);
		}

		/// <summary>
		/// The end offset is exclusive, as in GetRange.
		/// </summary>
		public string GetSubstring(int start, int end) {
			return buffer.ToString(start, end - start);
		}

		private void Initialize() {
			elementStack = new ItemList();
			namespaceScope = new NamespaceScope();
			attributes = new ItemList();
			namespaces = new ItemList();
			ClearState();
		}

		/// <summary>
		/// Every offset returns to 0, and buffer and nameTable are replaced. Spans or names read
		/// before this call no longer refer to the new buffer.
		/// </summary>
		private void ClearState() {
			state = 0;
			inScript = false;
			elementName = "";
			attributeName = "";
			position = 0;
			elementStart = 0;
			tokenStart = 0;
			tokenEnd = 0;
			discardedLength = 0;
			textStart = 0;
			textEnd = 0;
			markStart = 0;
			markEnd = 0;
			entityStart = 0;
			entityEnd = 0;
			elementStack.Clear();
			elementInfoStack.Clear();
			namespaceScope.d();
			rootNode = null;
			currentNode = null;
			attributes.Clear();
			namespaces.Clear();
			nameTable = new NameTable();
			buffer = new StringBuilder();
			n("utf-8");
		}

		/// <summary>
		/// Only the first attribute whose local name matches is returned; prefix and namespace are
		/// ignored. A missing attribute gives "", which looks the same as an empty value unless
		/// ErrorOnEmptyAttr makes it throw 107.
		/// </summary>
		internal string FindAttributeValue(string name) {
			for (int i = 0; i < attributes.Count; i++) {
				XmlAttribute attribute = (XmlAttribute)attributes[i];
				if (attribute.GetLocalName().Equals(name)) {
					return attribute.GetValue();
				}
			}
			if (errorOnEmptyAttribute) {
				throw new ArchiveException(107, "Attribute does not exist.");
			}
			return "";
		}

		/// <summary>
		/// Needs a DOM and a current node. With detach the node is handed to its parent's T and the
		/// parent becomes current, or currentNode becomes null at the root. The path cache is
		/// emptied because relative lookups now start elsewhere.
		/// </summary>
		public void MoveToParentNode(bool detach) {
			if (!(buildDom && currentNode != null)) {
				throw new ArchiveException(210, "BuildDOM must have been enabled when parsing the file");
			}
			if (detach) {
				if (currentNode.bDi() == null) {
					currentNode = null;
				} else {
					ElementDefinition parent = currentNode.bDi();
					parent.T(currentNode);
					currentNode = parent;
				}
			} else {
				currentNode.bDS();
			}
			cachedNode = null;
			cachedXPath = "";
		}

		public string GetAttributeValue(string name) {
			return FindAttributeValue(name);
		}

		public virtual void EndDocument() {
			FinishDocument(true);
		}

		public virtual void WriteRawText(string text) {
			AppendText(text);
		}

		public void WriteChars(char[] chars, int offset, int count) {
			AppendChars(chars, offset, count);
		}

		/// <summary>
		/// Reads the first bytes to choose detectedEncoding, then reads on to the first '&gt;'. The
		/// consumed bytes, decoded, go to AppendText so they are not lost; the caller decodes the
		/// rest of the stream.
		/// </summary>
		private void DetectEncoding(StreamWrapper stream) {
			detectedEncoding = "";
			bool hasTwoByteMark = false;
			ByteBuffer header = new ByteBuffer();
			int first = stream.ReadNextByte() & 255;
			int second = stream.ReadNextByte() & 255;
			int third = stream.ReadNextByte() & 255;
			// The three-byte UTF-8 mark ends detection at once, and the mark itself is not passed
			// to the parser.
			if (first == 239 && second == 187 && third == 191) {
				detectedEncoding = "UTF-8";
				return;
			}
			int fourth = stream.ReadNextByte() & 255;
			if (first == 0 && second == 0 && third == 254 && fourth == 255) {
				detectedEncoding = "UTF-32BE";
			} else if (first == 255 && second == 254 && third == 0 && fourth == 0) {
				detectedEncoding = "UTF-32LE";
			} else if (first == 254 && second == 255) {
				detectedEncoding = "UTF-16BE";
				hasTwoByteMark = true;
			} else if (first == 255 && second == 254) {
				detectedEncoding = "UTF-16LE";
				hasTwoByteMark = true;
			}
			if (!StringHelper.yC(detectedEncoding)) {
				if (!hasTwoByteMark) {
					return;
				}
				header.Append(new byte[] { (byte)third, (byte)fourth });
			} else {
				if (first == 0 && second == 60 && third == 0 && fourth == 63) {
					detectedEncoding = "UTF-16BE";
				} else if (first == 60 && second == 0 && third == 63 && fourth == 0) {
					detectedEncoding = "UTF-16LE";
				} else {
					detectedEncoding = "UTF-8";
				}
				header.Append(new byte[] { (byte)first, (byte)second, (byte)third, (byte)fourth });
			}
			byte next;
			// Bytes are collected up to the first byte 62 or the end of the stream. For UTF-16LE
			// input this stops on the low byte of '>', so the loop below adds the following zero
			// byte until the decoded text ends in '>'.
			do {
				next = (byte)(stream.ReadNextByte() & 255);
				header.AppendByte(next);
			} while (next != 62 && stream.RemainingLength() > 0);
			string declaration = StringHelper.sw(header.ToArray(), detectedEncoding);
			while (!declaration.EndsWith(">", StringComparison.Ordinal) && stream.RemainingLength() > 0) {
				header.AppendByte((byte)(stream.ReadNextByte() & 255));
				declaration = StringHelper.sw(header.ToArray(), detectedEncoding);
			}
			AppendText(declaration);
		}

		/// <summary>
		/// Reads in 4096-character chunks, each scanned as it arrives. The stream is not closed
		/// here, and FinishDocument is not called, so EndDocument still has to validate the end
		/// state. IOException becomes code 305.
		/// </summary>
		public void ParseStream(StreamWrapper stream) {
			try {
				DetectEncoding(stream);
				n(detectedEncoding);
				StreamReader reader = IoUtil.CreateReader(stream, fD());
				char[] chars = new char[4096];
				int count;
				while ((count = reader.Read(chars, 0, chars.Length)) > 0) {
					AppendChars(chars, 0, count);
				}
			} catch (IOException ex) {
				throw new ArchiveException(ex, 305, ArchiveException.A(ex));
			}
		}

		/// <summary>
		/// Unlike ParseStream, this appends chunks directly and compacts first when caching is off.
		/// When a DOM was built, it selects the root at the end.
		/// </summary>
		public virtual void ParseFile(string path) {
			StreamWrapper fileStream = null;
			TextReader reader = null;
			cachedXPath = "";
			try {
				fileStream = new FileReadStream(path);
				DetectEncoding(fileStream);
				n(detectedEncoding);
				reader = SystemUtils.OpenReader(new ProgressWriteStream(fileStream), fD());
				char[] chars = new char[10000];
				int count;
				while ((count = reader.Read(chars, 0, chars.Length)) > 0) {
					if (cacheContent) {
						buffer.Append(chars, 0, count);
					} else {
						Compact();
						buffer.Append(chars, 0, count);
					}
					Advance(position + count);
					if (checkPendingException) {
						base.H();
					}
				}
				if (rootNode != null) {
					ValidateXPath("/");
				}
			} catch (IOException ex) {
				throw new ArchiveException(ex, 303, "Could not parse XML file: " + ArchiveException.A(ex));
			} finally {
				// Close errors are ignored. The file stream is closed directly only when no reader
				// was opened; otherwise only the reader is closed.
				if (reader != null) {
					try {
						reader.Close();
					} catch (IOException) {
					}
				}
				if (reader == null && fileStream != null) {
					try {
						fileStream.CloseStream();
					} catch (Exception) {
					}
				}
			}
		}

		public virtual void CloseDocument() {
			ResetState();
		}

		public void LoadFromFile(string path) {
			BinaryDocumentReader documentReader = new BinaryDocumentReader();
			documentReader.LoadFromFile(this, path);
		}

		public void LoadFromStream(StreamWrapper stream) {
			BinaryDocumentReader documentReader = new BinaryDocumentReader();
			documentReader.LoadFromStream(this, stream, false);
		}

		public virtual bool HasNode(string xpath) {
			return IsNodeAvailable(xpath);
		}

		/// <summary>
		/// Despite the name, a successful test also moves currentNode, because TrySelectNode is
		/// used.
		/// </summary>
		public bool CanSelect(string xpath) {
			if (xpath == null || xpath.Equals("") || xpath.Equals(".")) {
				return false;
			}
			if (rootNode == null) {
				return false;
			}
			return TrySelectNode(xpath);
		}

		public void SetCacheContent(bool value) {
			cacheContent = value;
		}

		public bool GetCacheContent() {
			return cacheContent;
		}

		public ItemList GetAttributes() {
			return attributes;
		}

		internal void AddAttribute(string prefix, string localName, string namespaceUri, string value) {
			attributes.Add(new XmlAttribute(prefix, localName, namespaceUri, value));
		}

		/// <summary>
		/// With no current node, a new empty list is returned on each call.
		/// </summary>
		public ItemList GetChildNodes() {
			if (currentNode == null) {
				return new ItemList();
			}
			return currentNode.bDf();
		}

		public NameValuePair2 GetNamespaceAt(int index) {
			CheckNamespaceIndex(index);
			return (NameValuePair2)namespaces[index];
		}

		internal void CheckNamespaceIndex(int index) {
			if (index < 0 || index >= namespaces.Count) {
				throw new ArchiveException(202, "Invalid NamespaceIndex.");
			}
		}

		public ItemList GetNamespaces() {
			return namespaces;
		}

		public int GetNamespaceCount() {
			return namespaces.Count;
		}

		public string GetNameChars() {
			return nameChars == null ? "" : nameChars;
		}

		/// <summary>
		/// Null or empty input is ignored. Characters are only ever added, and each gets both name
		/// bits, so it may start or continue a name.
		/// </summary>
		public void SetNameChars(string value) {
			if (value != null && value.Length != 0) {
				EnsurePrivateTable();
				for (int i = 0; i < value.Length; i++) {
					charTable[(int)value[i]] |= 6;
				}
				nameChars = value;
			}
		}

		public string GetWhitespaceChars() {
			return whitespaceChars == null ? "" : whitespaceChars;
		}

		public void SetWhitespaceChars(string value) {
			if (value != null && value.Length != 0) {
				EnsurePrivateTable();
				for (int i = 0; i < value.Length; i++) {
					charTable[(int)value[i]] |= 1;
				}
				whitespaceChars = value;
			}
		}

		public bool GetAllowLeadingDigit() {
			return allowLeadingDigit;
		}

		/// <summary>
		/// Digits already continue names; true also lets them start one. Passing false records the
		/// flag but leaves the start bit set on this instance's table.
		/// </summary>
		public void SetAllowLeadingDigit(bool value) {
			if (value) {
				EnsurePrivateTable();
				for (int i = 48; i < 58; i++) {
					charTable[i] |= 2;
				}
			}
			allowLeadingDigit = value;
		}

		public bool GetTrackLines() {
			return trackLines;
		}

		public void SetTrackLines(bool value) {
			trackLines = value;
		}

		/// <summary>
		/// Turning the DOM on forces element tracking and caching on. Turning it off also turns
		/// caching off, so a SetCacheContent call must come after this one to take effect.
		/// </summary>
		public void SetBuildDom(bool value) {
			buildDom = value;
			if (value) {
				trackElements = true;
				cacheContent = true;
			} else {
				cacheContent = false;
			}
		}

		public void SetTrackElements(bool value) {
			trackElements = value;
		}

		public int GetPosition() {
			return position;
		}

		public void WriteElementPath(string text, bool requireDom) {
			WriteElementWithEnd(text, requireDom, true);
		}

		/// <summary>
		/// reset starts a fresh document; without it the text continues the current parse state.
		/// The root is selected at the end, which throws if no element was built.
		/// </summary>
		public void WriteElementWithEnd(string text, bool requireDom, bool reset) {
			if (reset) {
				ResetState();
			}
			SetBuildDom(true);
			AppendText(text);
			FinishDocument(requireDom);
			ValidateXPath("/");
		}

		/// <summary>
		/// Each append is scanned immediately up to the new end. A tag split across two appends
		/// therefore continues in the saved state.
		/// </summary>
		public virtual void AppendText(string text) {
			cachedXPath = "";
			if (cacheContent) {
				buffer.Append(text);
			} else {
				Compact();
				buffer.Append(text);
			}
			int length = text.Length;
			Advance(position + length);
		}

		/// <summary>
		/// Null input or a negative offset is ignored, and count is cut to the array end. For
		/// example, a 10-element array with offset 8 and count 5 appends 2 characters.
		/// </summary>
		public virtual void AppendChars(char[] chars, int offset, int count) {
			if (chars == null || offset < 0) {
				return;
			}
			cachedXPath = "";
			if (offset + count > chars.Length) {
				count = chars.Length - offset;
			}
			if (cacheContent) {
				buffer.Append(chars, offset, count);
			} else {
				Compact();
				buffer.Append(chars, offset, count);
			}
			cachedXPath = "";
			Advance(position + count);
		}

		/// <summary>
		/// In states 0, 8 and 14, pending text is extended to position and emitted as text,
		/// including a half-read entity such as "&amp;am", before everything is cleared.
		/// </summary>
		public virtual void ResetState() {
			if (textStart >= textEnd && (state == 8 || state == 0 || state == 14)) {
				textEnd = position;
			}
			FlushText(0);
			ClearState();
			currentXPath = "";
			cachedXPath = "";
			cachedNode = null;
			ct(null);
			markupFound = false;
		}

		/// <summary>
		/// Trailing text is flushed in mode 2, so final whitespace is reported as whitespace. The
		/// checks then run in order: unbalanced elements (206), missing DOM (210), bad end state
		/// (205), and no markup (205).
		/// </summary>
		internal void FinishDocument(bool requireDom) {
			tokenEnd = position;
			if (textStart >= textEnd && (state == 8 || state == 0 || state == 14)) {
				textEnd = position;
			}
			FlushText(2);
			if (trackElements && elementStack.Count > 0) {
				throw new ArchiveException(206, "Document contains unbalanced elements.");
			}
			if (buildDom && requireDom && currentNode == null) {
				throw new ArchiveException(210, "DOM tree unavailable: no XML markup was found in input text.");
			}
			// Only states 0 and 8 are complete. Input ending inside a tag, such as "<a" (state 1),
			// throws here.
			if (state != 0 && state != 8) {
				throw new ArchiveException(205, "Invalid end state for parser.");
			}
			if (trackElements && !markupFound) {
				throw new ArchiveException(205, "no XML markup was found in input text.");
			}
			markupFound = false;
		}

		/// <summary>
		/// Without caching, buffer has been compacted, so the node's stored offsets cannot be read;
		/// an empty string is returned.
		/// </summary>
		public string GetNodeValue() {
			if (currentNode == null || !cacheContent) {
				return "";
			}
			return GetRange(currentNode.u, currentNode.b);
		}

		public string GetNodeRawValue() {
			if (currentNode == null || !cacheContent) {
				return "";
			}
			return GetRange(currentNode.e, currentNode.D);
		}

		public string GetRange(int start, int end) {
			return buffer.ToString(start, end - start);
		}

		public string GetNodeName() {
			if (currentNode == null) {
				return "";
			}
			return currentNode.bDG();
		}

		public string GetNodePrefix() {
			if (currentNode == null) {
				return "";
			}
			return currentNode.bDt();
		}

		public string GetParentName() {
			if (currentNode == null || currentNode.bDi() == null) {
				return "";
			}
			return currentNode.bDi().bDG();
		}

		public int GetNodeDepth() {
			if (currentNode == null) {
				return 0;
			}
			return currentNode.bDc();
		}

		public string GetNodeNamespace() {
			if (currentNode == null) {
				return "";
			}
			return currentNode.bDJ();
		}

		public string GetNodeContent() {
			if (currentNode == null) {
				return "";
			}
			return currentNode.bDZ();
		}

		public string GetCurrentXPath() {
			return currentXPath;
		}

		public bool IsNodeAvailable(string xpath) {
			if (xpath == null || xpath.Equals("") || xpath.Equals(".")) {
				return false;
			}
			if (rootNode == null) {
				return false;
			}
			return FindNode(xpath) != null;
		}

		public ElementDefinition GetCurrentNode() {
			return currentNode;
		}

		/// <summary>
		/// An absolute path starts at rootNode after its leading '/' is removed; a relative one
		/// starts at currentNode when there is one. The cache only serves absolute paths, because a
		/// relative result depends on currentNode.
		/// </summary>
		public ElementDefinition FindNode(string xpath) {
			if (xpath.Equals(cachedXPath) && cachedXPath.StartsWith("/", StringComparison.Ordinal)) {
				return cachedNode;
			}
			cachedXPath = xpath;
			bool absolute = false;
			if (xpath.StartsWith("/", StringComparison.Ordinal)) {
				absolute = true;
				xpath = StringHelper.ss(xpath, 1);
			}
			ElementDefinition node;
			if (!absolute && currentNode != null) {
				node = currentNode;
			} else {
				node = rootNode;
			}
			PathSegment path = new PathSegment(xpath, "/");
			if (path.p() && node != null) {
				node = node.r(path, absolute);
			}
			cachedNode = node;
			return node;
		}

		/// <summary>
		/// null, "" and "." are accepted without doing anything. Any other path that selects no
		/// node throws 207.
		/// </summary>
		public virtual void ValidateXPath(string xpath) {
			if (xpath != null && !xpath.Equals("") && !xpath.Equals(".")) {
				if (!TrySelectNode(xpath)) {
					throw new ArchiveException(207, "Invalid XPath.");
				}
			}
		}

		/// <summary>
		/// Unlike IsNodeAvailable, this throws 210 when no tree exists. On success the parser's
		/// attributes and namespaces become the selected node's lists, so FindAttributeValue reads
		/// that node.
		/// </summary>
		public bool TrySelectNode(string xpath) {
			if (xpath == null || xpath.Equals("") || xpath.Equals(".")) {
				return false;
			}
			if (rootNode == null) {
				throw new ArchiveException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			ElementDefinition node = FindNode(xpath);
			if (node != null) {
				currentNode = node;
				attributes = currentNode.t;
				namespaces = currentNode.P;
				// With resolveXPathOnSet, the path returned by the node is stored instead of the
				// caller's text.
				if (resolveXPathOnSet) {
					xpath = node.bDk();
				}
				currentXPath = xpath;
			}
			return node != null;
		}

		/// <summary>
		/// Every exception is swallowed, including an invalid path or a missing attribute under
		/// ErrorOnEmptyAttr. target is then left as it was after its first call.
		/// </summary>
		public void ReadAttribute(string xpath, string name, TextBuilder target) {
			try {
				target.s();
				if (IsNodeAvailable(xpath)) {
					ValidateXPath(xpath);
					target.C(FindAttributeValue(name));
				}
			} catch (Exception) {
			}
		}

		public void ReadNodeValue(string xpath, TextBuilder target) {
			try {
				target.s();
				if (IsNodeAvailable(xpath)) {
					ValidateXPath(xpath);
					target.C(GetNodeContent());
				}
			} catch (Exception) {
			}
		}

		protected internal bool IsWhitespace(char c) {
			return (charTable[(int)c] & 1) != 0;
		}

		/// <summary>
		/// Strict checks apply only while elements are tracked and reserved characters are not
		/// allowed.
		/// </summary>
		private bool IsLenient() {
			return !trackElements || allowReservedCharacters;
		}

		/// <summary>
		/// An empty entity result emits nothing and leaves the offsets as they are.
		/// </summary>
		private void EmitEntityText(string text) {
			if (text.Length > 0) {
				OnTextNode(text);
				if (buildDom && currentNode != null) {
					currentNode.xK(text);
				}
				tokenStart = tokenEnd;
				textStart = textEnd;
			}
		}

		/// <summary>
		/// Mode 0 emits all pending text as text and mode 1 as whitespace. Mode 2 splits off
		/// trailing whitespace unless preserveWhitespace is on. Mode 3 trims trailing whitespace
		/// but keeps it pending.
		/// </summary>
		private void FlushText(int mode) {
			if (textStart < textEnd) {
				string text;
				int end;
				switch (mode) {
				case 0:
					text = GetValueText();
					OnTextNode(text);
					if (buildDom && currentNode != null) {
						currentNode.xK(text);
					}
					break;
				case 1:
					OnWhitespace(GetValueText());
					break;
				// For "abc  " followed by '<', the text "abc" is emitted first and then "  " as
				// whitespace.
				case 2:
					end = textEnd;
					if (!preserveWhitespace) {
						while (end > textStart && (charTable[(int)buffer[end - 1]] & 1) != 0) {
							end--;
						}
					}
					if (end > textStart) {
						text = buffer.ToString(textStart, end - textStart);
						OnTextNode(text);
						if (buildDom && currentNode != null) {
							currentNode.xK(text);
						}
					}
					if (end < textEnd) {
						OnWhitespace(buffer.ToString(end, textEnd - end));
					}
					break;
				// Used at line feeds. For "ab \ncd<", this emits "ab" at the line feed and keeps "
				// \n" pending, so mode 2 later emits " \ncd".
				case 3:
					end = textEnd;
					while (end > textStart && (charTable[(int)buffer[end - 1]] & 1) != 0) {
						end--;
					}
					if (end > textStart) {
						text = buffer.ToString(textStart, end - textStart);
						OnTextNode(text);
						tokenStart = tokenEnd;
						if (buildDom && currentNode != null) {
							currentNode.xK(text);
						}
					}
					textStart = end;
					return;
				}
				tokenStart = tokenEnd;
				textStart = textEnd;
			} else if (preserveWhitespace || state != 8) {
				textStart = position;
			}
		}

		/// <summary>
		/// Matches the five predefined names character by character, and decimal or "#x" numeric
		/// references. Unknown names, and numbers that fail to parse, add nothing, so ResolveEntity
		/// falls back to the literal text.
		/// </summary>
		private void DecodeEntity(StringBuilder source, int start, int end, TextBuilder2 target) {
			int length = end - start;
			if (length == 2 && source[start] == 'l' && source[start + 1] == 't') {
				target.byu('<');
			} else if (length == 2 && source[start] == 'g' && source[start + 1] == 't') {
				target.byu('>');
			} else if (length == 3 && source[start] == 'a' && source[start + 1] == 'm' && source[start + 2] == 'p') {
				target.byu('&');
			} else if (length == 4 && source[start] == 'a' && source[start + 1] == 'p' && source[start + 2] == 'o' && source[start + 3] == 's') {
				target.byu('\'');
			} else if (length == 4 && source[start] == 'q' && source[start + 1] == 'u' && source[start + 2] == 'o' && source[start + 3] == 't') {
				target.byu('"');
			} else if (length > 0 && source[start] == '#') {
				try {
					if (source[start + 1] == 'x') {
						target.byu((char)StringHelper.wq(source.ToString(start + 2, end - (start + 2))));
					} else {
						target.byu((char)int.Parse(source.ToString(start + 1, end - (start + 1))));
					}
				} catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Decoding happens only with a DOM or textMode 1. Otherwise the entity is kept literally
		/// as '&amp;', the name and a ';' terminator, so "&amp;lt;" stays "&amp;lt;".
		/// </summary>
		private string ResolveEntity(char terminator) {
			TextBuilder2 result = new TextBuilder2(16);
			if (buildDom || textMode == 1) {
				DecodeEntity(buffer, entityStart, entityEnd, result);
			}
			if (result.I() == 0) {
				string name = GetSubstring(entityStart, entityEnd);
				if (!IsLenient() && StringHelper.yC(name)) {
					throw new ArchiveException(204, "Unescaped character " + buffer[entityStart - 1] + " in the XML");
				}
				result.byu('&');
				result.byu(name);
				// Only ';' belongs to the entity. Any other terminator is rescanned by Scan, so
				// appending it here would duplicate it.
				if (terminator == ';') {
					result.byu(terminator);
				}
			}
			// The listener gets the name and may replace the value through OnEntity.
			if (!disableEntityEvent) {
				string entityName = GetSubstring(entityStart, entityEnd);
				OnEntity(entityName, result);
			}
			return result.d();
		}

		/// <summary>
		/// The name is read from markStart..markEnd, and markStart moves on for the attributes.
		/// With tracking on, the name is pushed for the end-tag check.
		/// </summary>
		private void BeginElement() {
			elementName = nameTable.U(buffer, markStart, markEnd);
			markStart = position;
			attributeName = "";
			if (trackElements) {
				namespaceScope.T();
				elementStack.Add(elementName);
			}
		}

		private void ReadAttributeName() {
			attributeName = nameTable.U(buffer, markStart, markEnd);
			markStart = position;
		}

		/// <summary>
		/// Handles the attribute just read. A namespace declaration (with tracking) becomes a
		/// binding; in streaming mode the attribute goes to OnDeclaration; otherwise its prefix is
		/// resolved and it joins attributes.
		/// </summary>
		private void EndAttribute() {
			if (trackElements && attributeName.StartsWith("xmlns", StringComparison.Ordinal)) {
				string prefix = "";
				int index = attributeName.IndexOf(":", StringComparison.Ordinal);
				if (index > 0) {
					prefix = StringHelper.ss(attributeName, index + 1);
				}
				string uri = GetNameText();
				NameValuePair2 binding = new NameValuePair2(uri, prefix);
				if (collectNamespaces) {
					namespaces.Add(binding);
				}
				namespaceScope.Y(binding);
				for (int i = 0; i < attributes.Count; i++) {
					XmlAttribute attribute = (XmlAttribute)attributes[i];
					// Attributes read earlier in the same tag whose GetIsDirectory value equals
					// the declared prefix receive the URI, so the declaration may follow their
					// use.
					if (attribute != null && prefix.Equals(attribute.GetIsDirectory())) {
						attribute.SetNamespaceUri(uri);
					}
				}
				OnNamespace(prefix, uri);
			} else if (streaming) {
				OnDeclaration(attributeName, GetTextValue());
			} else {
				ElementInfo info;
				// A prefix that cannot be resolved, when not ignored, aborts the parse.
				try {
					info = ResolveAttributeName(attributeName);
				} catch (ArchiveException) {
					if (!GetIgnoreBadAttributePrefixes()) {
						throw;
					}
					info = new ElementInfo(attributeName);
				}
				AddAttribute(info.k, info.b, info.L, GetTextValue());
			}
			attributeName = "";
			markStart = position;
			hasEntityValue = false;
		}

		/// <summary>
		/// "&lt;a/&gt;" produces a start event and an end event, both with isEmpty true.
		/// </summary>
		private void CloseEmptyElement() {
			StartElement(true);
			EndElement(true);
		}

		/// <summary>
		/// Elements are tracked when trackElements is on; otherwise only the name, stripped of its
		/// prefix when namespaceSupport is off, reaches the listener. With a DOM, a new node spans
		/// elementStart..position, the start tag, and becomes current.
		/// </summary>
		private void StartElement(bool isEmpty) {
			if (elementName.Length == 6 && StringHelper.sj("SCRIPT", elementName)) {
				inScript = true;
			}
			if (buildDom || trackElements) {
				ElementInfo info;
				if (trackElements) {
					info = GetElementInfo(elementName, true);
				} else {
					info = new ElementInfo(namespaceSupport ? elementName : StripPrefix(elementName));
				}
				OnStartElement(info.b, info.k, elementName, isEmpty);
				if (buildDom) {
					currentNode = new ElementDefinition(currentNode, info, attributes, namespaces, elementStart, position);
					// A fresh list keeps the next element's declarations out of this node's list.
					namespaces = new ItemList();
					if (currentNode.bDi() == null) {
						rootNode = currentNode;
					} else {
						currentNode.bDi().Y(currentNode);
					}
					// A cached failed lookup is discarded so the path is searched again now that
					// the tree has grown.
					if (cachedNode == null && cachedXPath != null && cachedXPath.Length > 0) {
						cachedXPath = "";
					}
				}
			} else {
				OnStartElement("", namespaceSupport ? elementName : StripPrefix(elementName), elementName, isEmpty);
			}
			tokenStart = tokenEnd;
		}

		/// <summary>
		/// Pending text is flushed first so it reaches the listener before the end event. An empty
		/// element reuses elementName; otherwise the name comes from the end tag's mark span.
		/// </summary>
		private void EndElement(bool isEmpty) {
			FlushText(0);
			string name = isEmpty ? elementName : nameTable.U(buffer, markStart, markEnd);
			if (inScript && StringHelper.sj(name, "SCRIPT")) {
				inScript = false;
			}
			if (buildDom || trackElements) {
				ElementInfo info;
				if (trackElements) {
					info = GetElementInfo(name, false);
				} else {
					info = new ElementInfo(namespaceSupport ? name : StripPrefix(name));
				}
				if (buildDom && currentNode != null) {
					currentNode.b = position;
					// For an empty element D is set to e, so the e..D range read by
					// GetNodeRawValue is empty. Otherwise D stops at the "</" recorded in
					// elementStart.
					if (isEmpty) {
						currentNode.D = currentNode.e;
					} else {
						currentNode.D = elementStart;
					}
					if (preserveWhitespace && currentNode.bDZ().Length == 0) {
						if (currentNode.D > currentNode.e) {
							bool allWhitespace = true;
							for (int i = currentNode.e; allWhitespace && i < currentNode.D; i++) {
								if ((charTable[(int)buffer[i]] & 1) == 0) {
									allWhitespace = false;
								}
							}
							string content = GetRange(currentNode.e, currentNode.D);
							if (allWhitespace) {
								currentNode.xx(content);
							}
						}
					}
				}
				// The parent is taken before the event, but currentNode moves up only after the
				// listener has seen the end tag.
				ElementDefinition parent = currentNode == null ? null : currentNode.bDi();
				OnEndElementTag(info.b, info.k, name, isEmpty);
				if (buildDom && parent != null) {
					currentNode = parent;
				}
				if (trackElements) {
					// An end tag with no open element, or one that does not match the last open
					// name, throws 201.
					if (elementStack.IsEmpty() || !name.Equals(StackUtil.q(elementStack))) {
						throw new ArchiveException(201, "Unbalanced element tag: " + name);
					}
					elementStack.RemoveAt(elementStack.Count - 1);
					IList<NameValuePair2> bindings = namespaceScope.q();
					if (bindings != null) {
						for (int i = 0; i < bindings.Count; i++) {
							NameValuePair2 binding = bindings[i];
							OnNodeEnd(binding.B());
						}
					}
					namespaceScope.l();
				}
			} else {
				OnEndElementTag("", namespaceSupport ? name : StripPrefix(name), name, isEmpty);
			}
			markStart = position;
			tokenStart = tokenEnd;
		}

		private void EmitComment() {
			FlushText(0);
			OnCommentNode(GetNameText());
			tokenStart = tokenEnd;
		}

		/// <summary>
		/// The text after the first space is split into name/value pairs; an encoding pair also
		/// sets detectedEncoding. For &lt;?xml a="1" encoding='x'?&gt; the pairs are a=1 and
		/// encoding=x. Outside streaming, the pairs are readable through the attributes list only
		/// during OnXmlDeclaration.
		/// </summary>
		private void ProcessDeclaration() {
			FlushText(0);
			string declaration;
			if (markStart < markEnd) {
				declaration = GetSubstring(markStart, markEnd);
			} else {
				declaration = "";
			}
			int index = declaration.IndexOf(" ", StringComparison.Ordinal);
			if (index > -1) {
				string attributeText = StringHelper.ss(declaration, index + 1);
				MatchCursor match = AttributePattern.Matches(attributeText);
				if (match.HasMatch()) {
					do {
						string name = match.GetGroupValue(1);
						string value = match.GetGroupValue(3);
						if (StringHelper.sj(name, "encoding")) {
							detectedEncoding = value;
						}
						if (streaming) {
							OnDeclaration(name, value);
						} else {
							attributes.Add(new XmlAttribute(name, "", "", value));
						}
					} while (match.MoveNext());
				}
			}
			OnXmlDeclaration(declaration);
			if (!streaming) {
				attributes.Clear();
			}
			tokenStart = tokenEnd;
			markStart = position;
		}

		/// <summary>
		/// The reported text is everything between "&lt;!" and "&gt;", for example "DOCTYPE html".
		/// </summary>
		private void EmitDocType() {
			FlushText(0);
			OnDocType(GetNameText());
			tokenStart = tokenEnd;
		}

		/// <summary>
		/// The name is trimmed; content exists only in the "&lt;![name[content]]&gt;" form. Content
		/// of a section named EVDEFEN is also handed to the current DOM node.
		/// </summary>
		private void EmitSection() {
			string name = GetNameText();
			string content = "";
			if (textEnd > textStart) {
				content = GetValueText();
			}
			OnProcessingInstruction(name.Trim(), content);
			if (buildDom && name.Equals("EVDEFEN") && currentNode != null) {
				currentNode.xK(content);
			}
			tokenStart = tokenEnd;
			textStart = position;
			markStart = position;
		}

		/// <summary>
		/// A start tag pushes new info. An end tag pops the top entry if it is for the same name,
		/// otherwise it builds fresh info without popping. Peek on an empty stack throws, which
		/// becomes 201.
		/// </summary>
		private ElementInfo GetElementInfo(string name, bool isStart) {
			ElementInfo info = null;
			if (isStart) {
				info = CreateElementInfo(name);
				elementInfoStack.Push(info);
			} else {
				try {
					info = elementInfoStack.Peek();
				} catch (Exception) {
					throw new ArchiveException(201, "Unbalanced element tag: " + name);
				}
				if (info.g.Equals(name)) {
					elementInfoStack.Pop();
				} else {
					info = CreateElementInfo(name);
				}
			}
			return info;
		}

		/// <summary>
		/// A colon at index 0 does not count as a prefix separator, so ":a" is treated as an
		/// unprefixed name.
		/// </summary>
		private ElementInfo CreateElementInfo(string name) {
			int index = name.IndexOf(':');
			string localName;
			string prefix;
			if (index > 0) {
				localName = StringHelper.ss(name, index + 1);
				prefix = StringHelper.yN(name, 0, index);
			} else {
				localName = name;
				prefix = "";
			}
			string uri = ResolveElementNamespace(prefix);
			return new ElementInfo(prefix, localName, uri, name);
		}

		/// <summary>
		/// Even the empty prefix is looked up. A missing binding throws 202 unless element prefix
		/// errors are ignored, in which case OnError is called and the namespace is "".
		/// </summary>
		private string ResolveElementNamespace(string prefix) {
			NameValuePair2 binding = namespaceScope.H(prefix);
			if (binding == null) {
				string message = "Unknown element prefix (can't find namespace).";
				if (!GetIgnoreBadElementPrefixes()) {
					throw new ArchiveException(202, message);
				}
				OnError(202, message);
				return "";
			}
			return binding.s();
		}

		/// <summary>
		/// An empty prefix yields no namespace without any lookup, so unprefixed attributes stay
		/// outside any default namespace.
		/// </summary>
		private string ResolveAttributeNamespace(string prefix) {
			if (prefix == null || prefix.Length == 0) {
				return "";
			}
			NameValuePair2 binding = namespaceScope.H(prefix);
			if (binding == null) {
				string message = "Unknown attribute prefix (can't find namespace).";
				if (!GetIgnoreBadAttributePrefixes()) {
					throw new ArchiveException(203, message);
				}
				OnError(203, message);
				return "";
			}
			return binding.s();
		}

		private string StripPrefix(string name) {
			int index = name.IndexOf(':');
			if (index > 0) {
				return StringHelper.ss(name, index + 1);
			}
			return name;
		}

		/// <summary>
		/// When the parser is in text state with pending text behind tokenStart, only text before
		/// textStart is dropped, so the pending text survives. Otherwise everything before
		/// tokenStart is dropped. All offsets then shift down, with those inside the dropped part
		/// clamped to 0. For example, tokenStart 100, textStart 120 and position 150 become 0, 20
		/// and 50.
		/// </summary>
		private void Compact() {
			if (state == 0 && textStart < tokenStart) {
				buffer.Remove(0, textStart);
				tokenStart = textStart;
				discardedLength += textStart;
			} else if (tokenStart > 0) {
				int count = tokenStart < buffer.Length ? tokenStart : buffer.Length;
				buffer.Remove(0, count);
				discardedLength += count;
			}
			if (tokenStart > 0) {
				markStart = markStart < tokenStart ? 0 : markStart - tokenStart;
				markEnd = markEnd < tokenStart ? 0 : markEnd - tokenStart;
				textStart = textStart < tokenStart ? 0 : textStart - tokenStart;
				textEnd = textEnd < tokenStart ? 0 : textEnd - tokenStart;
				tokenEnd = tokenEnd < tokenStart ? 0 : tokenEnd - tokenStart;
				position = position < tokenStart ? 0 : position - tokenStart;
				elementStart = elementStart < tokenStart ? 0 : elementStart - tokenStart;
				entityStart = entityStart < tokenStart ? 0 : entityStart - tokenStart;
				entityEnd = entityEnd < tokenStart ? 0 : entityEnd - tokenStart;
				// Only the current node's e is shifted, and only while its D is still 0.
				// EndElement reads buffer from e when checking for whitespace-only content.
				if (preserveWhitespace && buildDom && currentNode != null && currentNode.D == 0 && currentNode.e >= tokenStart) {
					currentNode.e -= tokenStart;
				}
				tokenStart = 0;
			}
		}

		/// <summary>
		/// The "xml" prefix maps to its fixed XML namespace URI without a lookup; other prefixes go
		/// through ResolveAttributeNamespace.
		/// </summary>
		private ElementInfo ResolveAttributeName(string name) {
			string localName = name;
			string uri = "";
			string prefix = "";
			int index = name.IndexOf(':');
			if (index > 0) {
				prefix = StringHelper.yN(name, 0, index);
				if (prefix.Equals("xml")) {
					uri = "http://www.w3.org/XML/1998/namespace";
				}
				localName = StringHelper.ss(name, index + 1);
			}
			if (uri.Length == 0) {
				uri = ResolveAttributeNamespace(prefix);
			}
			return new ElementInfo(prefix, localName, uri, name);
		}

		private void Advance(int limit) {
			Scan(limit);
			if (checkPendingException) {
				base.H();
			}
		}

		/// <summary>
		/// The loop stops exactly at limit. Stopping in the middle of a token just leaves state and
		/// offsets for the next call.
		/// </summary>
		private void Scan(int limit) {
			string text;
			while (position != limit) {
				char c = buffer[position++];
				// State 8 skips whitespace after a tag. The skipped run is reported as whitespace
				// when '<' follows or whitespace is not preserved. The state becomes 0 and the
				// same character falls through to case 0.
				if (state == 8) {
					if ((charTable[(int)c] & 1) != 0) {
						continue;
					}
					if (c == '<' || !preserveWhitespace) {
						tokenEnd = position - 1;
						textEnd = position - 1;
						markStart = position - 1;
						FlushText(1);
					}
					state = 0;
				} else if (state == 2) {
					elementStart = position - 2;
					if ((charTable[(int)c] & 2) == 0 && c != '/' && c != '?' && c != '!') {
						textStart = position - 2;
						state = 0;
						position--;
						if (!IsLenient() && validateLessThanSign && buffer[position - 1] == '<') {
							throw new ArchiveException(204, "Unescaped character < in the XML");
						}
						continue;
					}
					state = 1;
				} else if (state == 13) {
					if (buffer[position - 2] == '/' && (charTable[(int)c] & 2) == 0) {
						textStart--;
						state = 0;
						position--;
						continue;
					}
					if ((charTable[(int)c] & 4) != 0) {
						continue;
					}
					state = 29;
					markEnd = position - 1;
				}
				switch (state) {
				case 0:
					switch (c) {
					// With treatEntityAsText on, '&' stays ordinary text. Otherwise the text
					// before it is closed and the entity name starts after it.
					case '&':
						if (!treatEntityAsText) {
							textEnd = position - 1;
							entityStart = position;
							state = 14;
						}
						break;
					// Text before '<' is flushed in mode 2 so trailing whitespace is reported
					// separately. Outside streaming, the tag gets a fresh attribute list.
					case '<':
						tokenEnd = position - 1;
						textEnd = position - 1;
						markStart = position;
						FlushText(2);
						state = 2;
						markupFound = true;
						if (!streaming) {
							attributes = new ItemList();
						}
						break;
					case '\n':
						if (trackLines) {
							tokenEnd = position;
							textEnd = position;
							FlushText(3);
						}
						break;
					}
					break;
				// Name characters and '#' extend the entity. The first other character ends it:
				// preceding text is flushed and the resolved entity is emitted as text.
				case 14:
					if ((charTable[(int)c] & 4) != 0 || c == '#') {
						break;
					}
					tokenEnd = position;
					entityEnd = position - 1;
					FlushText(0);
					text = ResolveEntity(c);
					textEnd = position;
					EmitEntityText(text);
					state = 0;
					if (c != ';') {
						// A terminator other than ';' is given back, for example "&amp " rescans
						// the space as text.
						textStart--;
						position--;
					}
					break;
				// States 15, 16 and 17 are entities inside unquoted, single-quoted and
				// double-quoted values. Each passes the value part before the '&' and the resolved
				// entity to valueBuilder, then returns to state 7, 11 or 12.
				case 15:
					if ((charTable[(int)c] & 4) != 0 || c == '#') {
						break;
					}
					tokenEnd = position;
					entityEnd = position - 1;
					text = ResolveEntity(c);
					if (markEnd > markStart) {
						valueBuilder.byu(GetSubstring(markStart, markEnd));
					}
					valueBuilder.byu(text);
					// After ';' the rest of the value starts past it. After any other terminator,
					// position steps back, so that character is read again as part of the value,
					// or ends it if it is whitespace or '>'.
					markStart = markEnd = entityEnd;
					state = 7;
					if (c != ';') {
						position--;
					} else {
						markStart = position;
					}
					break;
				case 16:
					if ((charTable[(int)c] & 4) != 0 || c == '#') {
						break;
					}
					tokenEnd = position;
					entityEnd = position - 1;
					text = ResolveEntity(c);
					valueBuilder.byu(GetSubstring(markStart, markEnd));
					valueBuilder.byu(text);
					markStart = markEnd = entityEnd;
					state = 11;
					if (c != ';') {
						position--;
					} else {
						markStart = position;
					}
					break;
				case 17:
					if ((charTable[(int)c] & 4) != 0 || c == '#') {
						break;
					}
					tokenEnd = position;
					entityEnd = position - 1;
					text = ResolveEntity(c);
					valueBuilder.byu(GetSubstring(markStart, markEnd));
					valueBuilder.byu(text);
					markStart = markEnd = entityEnd;
					state = 12;
					if (c != ';') {
						position--;
					} else {
						markStart = position;
					}
					break;
				// State 21 is inside "<?...". Only "?>" ends it, and markEnd stops before the '?'.
				case 21:
					if (c == '>' && buffer[position - 2] == '?') {
						tokenEnd = position;
						markEnd = position - 2;
						ProcessDeclaration();
						state = 8;
					}
					break;
				// States 19, 20, 30 and 31 read a comment. After "<!-" a second '-' starts the
				// body; then one '-' moves to 30 and a second to 31. Any other character in 30
				// returns to the body.
				case 19:
					if (c == '-') {
						markStart = position;
						state = 20;
					} else {
						state = 23;
					}
					break;
				case 20:
					if (c == '-') {
						state = 30;
					}
					break;
				case 30:
					if (c == '-') {
						state = 31;
					} else {
						state = 20;
					}
					break;
				case 31:
					// With htmlComments on, a further '-' restarts at 19. Whitespace right after
					// "--" emits the comment, with the body ending before the dashes.
					if (htmlComments) {
						if (c == '-') {
							state = 19;
							break;
						}
						if (char.IsWhiteSpace(c)) {
							if (buffer[position - 3] == '-' && buffer[position - 2] == '-') {
								tokenEnd = position;
								markEnd = position - 3;
								EmitComment();
							}
							break;
						}
					}
					// Otherwise "--" must be followed by '>'; any other character throws 204.
					if (c != '>') {
						throw new ArchiveException(204, "Invalid XML: extra characters in comment declaration.");
					}
					tokenEnd = position;
					markEnd = position - 3;
					EmitComment();
					textStart = position;
					state = 8;
					break;
				// After "<![": a second '[' starts section content, as in "<![EVDEFEN[".
				// markStart..markEnd is the section name and textStart is where the content
				// starts.
				case 25:
					if (c == '[') {
						state = 24;
						textStart = position;
						markEnd = position - 1;
					} else if (c == '>' && buffer[position - 2] == ']') {
						tokenEnd = position;
						markEnd = position - 2;
						EmitSection();
						state = 0;
					}
					break;
				case 24:
					if (c == '>' && buffer[position - 2] == ']' && buffer[position - 3] == ']') {
						tokenEnd = position;
						textEnd = position - 3;
						EmitSection();
						state = 0;
					}
					break;
				// State 22 follows "<!". '[' starts a section name, '-' a possible comment, and
				// '>' ends an empty declaration. Anything else is read as a document type
				// declaration.
				case 22:
					switch (c) {
					case '[':
						markStart = position;
						state = 25;
						break;
					case '-':
						state = 19;
						break;
					case '>':
						textStart = position;
						state = 8;
						break;
					default:
						state = 23;
						break;
					}
					break;
				// The document type ends at the first '>' outside brackets and quotes; states 28,
				// 27 and 26 skip "[...]", "..." and '...' parts.
				case 23:
					switch (c) {
					case '>':
						tokenEnd = position;
						markEnd = position - 1;
						EmitDocType();
						state = 8;
						break;
					case '[':
						state = 28;
						break;
					case '"':
						state = 27;
						break;
					case '\'':
						state = 26;
						break;
					}
					break;
				case 28:
					if (c == ']') {
						state = 23;
					}
					break;
				case 26:
					if (c == '\'') {
						state = 23;
					}
					break;
				case 27:
					if (c == '"') {
						state = 23;
					}
					break;
				// In state 1, the element name is read. '!' and '?' directly after '<' switch to
				// the declaration states, and '/' there starts an end tag. Any other non-name
				// character ends the name and starts the tag.
				case 1:
					if ((charTable[(int)c] & 4) != 0) {
						break;
					}
					tokenEnd = position;
					if (c == '!') {
						markStart = position;
						FlushText(0);
						state = 22;
						break;
					}
					if (c == '?') {
						markStart = position;
						FlushText(0);
						state = 21;
						break;
					}
					if (c == '/' && buffer[position - 2] == '<') {
						state = 13;
						markStart = position;
						break;
					}
					// While inScript, start tags are not recognised. The scan returns to text
					// state and rescans the character that ended the name.
					if (inScript) {
						textStart--;
						state = 0;
						position--;
						break;
					}
					markEnd = position - 1;
					BeginElement();
					if (c == '>') {
						textStart = position;
						if (buffer[position - 2] == '/') {
							CloseEmptyElement();
						} else {
							StartElement(false);
						}
						state = 8;
					} else {
						state = 3;
					}
					break;
				// State 3 is between attributes. Whitespace and '/' are skipped, with textStart
				// kept just past them; '>' after '/' closes an empty element. Any other character
				// starts an attribute name, which in strict mode must be a name-start character.
				case 3:
					if ((charTable[(int)c] & 1) != 0 || c == '/') {
						textStart = position;
						break;
					}
					if (c == '>') {
						tokenEnd = position;
						textStart = position;
						if (buffer[position - 2] == '/') {
							CloseEmptyElement();
						} else {
							StartElement(false);
						}
						state = 8;
					} else {
						if (!IsLenient() && (charTable[(int)c] & 2) == 0) {
							throw new ArchiveException(204, "Invalid character " + c + " used as the Attribute Name");
						}
						markStart = position - 1;
						state = 4;
					}
					break;
				// In state 4, the attribute name ends at whitespace, '=', '>' or '/'. At '>' or
				// '/' the attribute has no value, so it gets "" because markEnd is then below
				// markStart.
				case 4: {
					bool isSpace = (charTable[(int)c] & 1) != 0;
					bool isEnd = c == '>';
					bool isEquals = c == '=';
					bool isSlash = c == '/';
					if (isSpace || isEnd || isEquals || isSlash) {
						markEnd = position - 1;
						ReadAttributeName();
						if (isSpace) {
							state = 5;
							markStart = position;
						} else if (isEquals) {
							state = 6;
						} else {
							markEnd = position - 1;
							EndAttribute();
							if (isEnd) {
								textStart = position;
								if (buffer[position - 2] == '/') {
									CloseEmptyElement();
								} else {
									StartElement(false);
								}
								state = 8;
							} else {
								state = 3;
							}
						}
						break;
					}
					if (!IsLenient() && (charTable[(int)c] & 4) == 0) {
						throw new ArchiveException(204, "Invalid character " + c + " used as the Attribute Name");
					}
					break;
				}
				// In state 5, after a name and whitespace, '=' still leads to a value. Anything
				// else closes the valueless attribute; a new name then starts at that character.
				case 5:
					if ((charTable[(int)c] & 1) != 0) {
						break;
					}
					markStart = position - 1;
					switch (c) {
					case '>':
						tokenEnd = position;
						markEnd = position - 1;
						EndAttribute();
						if (buffer[position - 2] == '/') {
							CloseEmptyElement();
						} else {
							StartElement(false);
						}
						state = 8;
						break;
					case '=':
						state = 6;
						break;
					default:
						markEnd = position - 1;
						EndAttribute();
						markStart = position - 1;
						state = 4;
						break;
					}
					break;
				// In state 6, after '=', quotes choose state 11 or 12 and '&' starts an entity at
				// the value's head. A '>' gives an empty value, but throws 204 while tracking.
				case 6:
					if ((charTable[(int)c] & 1) != 0) {
						break;
					}
					switch (c) {
					case '>':
						if (trackElements) {
							throw new ArchiveException(204, "Invalid XML markup.");
						}
						tokenEnd = position;
						markEnd = position - 1;
						EndAttribute();
						if (buffer[position - 2] == '/') {
							CloseEmptyElement();
						} else {
							StartElement(false);
						}
						state = 8;
						break;
					case '\'':
						state = 11;
						markStart = position;
						break;
					case '"':
						state = 12;
						markStart = position;
						break;
					case '&':
						state = 15;
						entityStart = position;
						hasEntityValue = true;
						valueBuilder.o(0);
						break;
					default:
						markStart = position - 1;
						state = 7;
						break;
					}
					break;
				// An unquoted value ends at whitespace or '>'; '&' hands over to state 15.
				case 7: {
					bool isEnd = c == '>';
					if (c == '&') {
						if (!hasEntityValue) {
							hasEntityValue = true;
							valueBuilder.o(0);
						}
						markEnd = position - 1;
						state = 15;
						entityStart = position;
						break;
					}
					if ((charTable[(int)c] & 1) != 0 || isEnd) {
						markEnd = position - 1;
						// In <a b=c/> the '/' before '>' is excluded, so the value is "c" and the
						// element closes as empty.
						bool selfClosing = buffer[position - 2] == '/';
						if (isEnd && selfClosing) {
							markEnd = position - 2;
						}
						tokenEnd = position;
						EndAttribute();
						if (isEnd) {
							textStart = position;
							if (selfClosing) {
								CloseEmptyElement();
							} else {
								StartElement(false);
							}
							state = 8;
						} else {
							state = 3;
						}
					}
					break;
				}
				// Quoted values end only at their own quote, so whitespace and '>' inside are
				// kept. With treatEntityAsText on, '&' stays in the value literally.
				case 11:
					if (c == '&') {
						if (!treatEntityAsText) {
							if (!hasEntityValue) {
								hasEntityValue = true;
								valueBuilder.o(0);
							}
							markEnd = position - 1;
							entityStart = position;
							state = 16;
						}
					} else if (c == '\'') {
						markEnd = position - 1;
						EndAttribute();
						state = 3;
					}
					break;
				case 12:
					if (c == '&') {
						if (!treatEntityAsText) {
							if (!hasEntityValue) {
								hasEntityValue = true;
								valueBuilder.o(0);
							}
							markEnd = position - 1;
							entityStart = position;
							state = 17;
						}
					} else if (c == '"') {
						markEnd = position - 1;
						EndAttribute();
						state = 3;
					}
					break;
				// The first non-whitespace character after an end-tag name ends the element.
				// Anything but '>' leads to state 18.
				case 29:
					if ((charTable[(int)c] & 1) == 0) {
						tokenEnd = position;
						EndElement(false);
						state = c != '>' ? 18 : 8;
					}
					break;
				// In state 18, characters between an end-tag name and '>' throw 204 while
				// tracking. Otherwise they are skipped until '>'.
				case 18:
					if (trackElements) {
						throw new ArchiveException(204, "Invalid XML markup.");
					}
					if (c == '>') {
						state = 0;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Copies the shared table only once; later customisations write into the same private
		/// copy.
		/// </summary>
		private void EnsurePrivateTable() {
			if (charTable == CharClassTable) {
				charTable = new byte[CharClassTable.Length];
				IoUtil.CopyRange(CharClassTable, 0, charTable, 0, CharClassTable.Length);
			}
		}

		public virtual void OnTextNode(string text) {
			if (listener != null) {
				listener.buh(text);
			}
		}

		public virtual void OnNamespace(string prefix, string uri) {
			if (listener != null) {
				listener.Gh(prefix, uri);
			}
		}

		public virtual void OnNodeEnd(string prefix) {
			if (listener != null) {
				listener.bua(prefix);
			}
		}

		public virtual void OnWhitespace(string text) {
			if (listener != null) {
				listener.buy(text);
			}
		}

		/// <summary>
		/// The listener may replace the value through the one-element array, and the builder is
		/// refilled from what the array holds afterwards.
		/// </summary>
		public virtual void OnEntity(string name, TextBuilder2 value) {
			if (listener != null) {
				string[] values = new string[] { value.d() };
				listener.Gw(name, values);
				value.o(0);
				value.byu(values[0]);
			}
		}

		public virtual void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if (listener != null) {
				listener.DZ(namespaceUri, localName, qualifiedName, isEmpty);
			}
		}

		public virtual void OnEndElementTag(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if (listener != null) {
				listener.DS(namespaceUri, localName, qualifiedName, isEmpty);
			}
		}

		/// <summary>
		/// Receives streaming-mode attributes and declaration pairs; the base does nothing with
		/// them.
		/// </summary>
		public virtual void OnDeclaration(string name, string value) {
		}

		public virtual void OnXmlDeclaration(string text) {
			if (listener != null) {
				listener.but(text);
			}
		}

		public virtual void OnCommentNode(string text) {
			if (listener != null) {
				listener.buX(text);
			}
		}

		public virtual void OnProcessingInstruction(string name, string text) {
			if (listener != null) {
				listener.GQ(name, text);
			}
		}

		public virtual void OnDocType(string text) {
			if (listener != null) {
				listener.buG(text);
			}
		}

		/// <summary>
		/// Receives prefix errors that were ignored instead of thrown, with codes 202 and 203.
		/// </summary>
		public override void OnError(int code, string message) {
			if (listener != null) {
				listener.h(code, message);
			}
		}
	}
}
