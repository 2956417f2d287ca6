/*
 * Drives an EdiInterchangeParser over a stream, a string source or a text buffer, and receives its
 * callbacks for envelope headers, trailers, segments and text. Open envelopes are tracked in a bit
 * mask. Unless the parse state is 3, the callbacks also grow a node tree under one root node. Each
 * event and error is forwarded to the owner when the owner implements IDocumentSettings, and is
 * dropped otherwise. After a parse, path selection over the tree sets the node that the value,
 * code, index and element accessors read. When no tree is built, those accessors fall back to the
 * last parsed segment. A busy flag rejects a parse started while another feed or parse is running.
 */
using System;
using System.IO;
using System.Runtime;
using System.Text;

namespace Archiving
{
 class EdiReader2 : EdiEngineBase, IEdiParser
	{
		/// <summary>
		/// Encoding name given to Encoding.GetEncoding in ParseStream and to the reader helper in
		/// ParseString; ResetSettings restores "ASCII".
		/// </summary>
		private String encoding = "ASCII";
		/// <summary>
		/// Kept in 0..3: SetParseState stores 3 for anything out of range, and 3 turns tree
		/// building off (see IsBuildingDom).
		/// </summary>
		private int parseState = 0;
		/// <summary>
		/// Cleared by ResetParseState at the start of ParseString and ParseStream but not by
		/// FeedCharacters, so direct feeds keep adding to the previous total.
		/// </summary>
		private long charCount = 0;
		/// <summary>
		/// Bit mask of open envelopes: 1 interchange, 2 group, 4 transaction. Header callbacks set
		/// the bits and trailer callbacks clear them; ValidateCompletion rejects any bit still set,
		/// and the delimiter setters need bit 1.
		/// </summary>
		private int openFlags = 0;
		/// <summary>
		/// When true, SelectPath stores the node's own H() path instead of the string the caller
		/// passed.
		/// </summary>
		private bool resolveXPath = false;
		/// <summary>
		/// Set for the length of a feed or parse and cleared in finally; a callback that starts
		/// another parse meanwhile gets error 1100.
		/// </summary>
		private bool busy = false;
		private String bufferText = "";
		private String sourceText = "";
		private String currentPath = "";
		private EdiInterchangeParser parser;
		/// <summary>
		/// Latest segment from any callback; the accessors read it only when nothing is selected
		/// and no tree is being built.
		/// </summary>
		private EdiSegment lastSegment = null;
		/// <summary>
		/// Created on the first interchange header of a parse; ToXml emits its children but not the
		/// root itself.
		/// </summary>
		private EdiNode root = null;
		private EdiNode selectedNode = null;
		/// <summary>
		/// Cursor that header callbacks attach new nodes under and that trailer callbacks move away
		/// from.
		/// </summary>
		private EdiNode buildNode = null;
		/// <summary>
		/// Copied onto every FieldCursor that GetNodeList returns.
		/// </summary>
		private bool useSchemaId = false;
		private bool preserveWhitespace = false;
		/// <summary>
		/// Kept, along with isaDelimiter, so ResetParseState can reapply them to the parser after
		/// parser.Reset().
		/// </summary>
		private bool allowShortIsa = false;
		private String isaDelimiter = "";
		/// <summary>
		/// Takes priority over sourceText and bufferText in ParseCurrentInput.
		/// </summary>
		private NativeStream inputStream = null;
		private bool changeDelimiterCheck = true;

		/// <summary>
		/// Stays null unless the owner implements IDocumentSettings; every notification method
		/// checks for null first.
		/// </summary>
		private IDocumentSettings settings;

		private EdiNodeFactory nodeFactory = new EdiNodeFactory();
		
		
				public EdiReader2(Object owner, Object context) : base(context) {
			if (owner != null && owner is IDocumentSettings) {
				this.settings = (IDocumentSettings)(owner);
			}
			
			parser = new EdiInterchangeParser(this);
			parser.SetErrorListener(this);
			
			// ResetSettings calls into the parser, so it must run after the parser is created
			// above.
			ResetSettings();
			SetParseMode(0);			
		}
		
				/// <summary>
				/// Puts the options below back to their defaults, then clears per-parse state;
				/// Reset uses this, so configuration is lost along with the tree.
				/// </summary>
				private void ResetSettings() {
			parseState = 0;
			useSchemaId = false;
			preserveWhitespace = false;
			allowShortIsa = false;
			isaDelimiter = "";
			inputStream = null;
			bufferText = "";
			sourceText = "";
			encoding = "ASCII";
			changeDelimiterCheck = true;
			
			ResetParseState();
		}
		
				/// <summary>
				/// Clears the tree, selection and counters, then reapplies allowShortIsa and
				/// isaDelimiter because parser.Reset() runs first and those options must survive
				/// between parses.
				/// </summary>
				private void ResetParseState() {
			charCount = 0;
			busy = false;
			openFlags = 0;
			lastSegment = null;
			selectedNode = null;
			root = null;
			this.buildNode = null;
			parser.Reset();
			currentPath = "";
			parser.SetAwaitingTerminator(allowShortIsa);
			parser.SetTrailer(isaDelimiter);
		}
		
				/// <summary>
				/// When the validator's dkR() is 2 it is cast to EdiSchemaBuilder and given
				/// preserveWhitespace. That setting is applied only here, so changing
				/// PreserveWhitespace takes effect at the next SetParseMode call.
				/// </summary>
				public override void SetParseMode(int mode) {
			base.SetParseMode(mode);
			EdiValidator validator = this.q();
			if (validator.dkR() == 2) {
				EdiSchemaBuilder builder = (EdiSchemaBuilder)(validator);
				builder.y(preserveWhitespace);
			}
			parser.SetGrammar(this.q());
		}
		
		public String GetEncoding() {
			String result = encoding;
			return result;
		}
		
		public void SetEncoding(String value) {
			encoding = value;
		}
		
				public int GetParseState() {
			int result = parseState;
			return result;
		}
		
				/// <summary>
				/// Example: SetParseState(7) or SetParseState(-1) stores 3, which disables tree
				/// building.
				/// </summary>
				public void SetParseState(int value) {
			parseState = value;
			if (parseState < 0 || parseState > 3) {
				parseState = 3;
			}
		}
		
				public long GetCharCount() {
			long result = charCount;
			return result;
		}
		
				public String GetBufferText() {
			String result = bufferText;
			return result;
		}
		
				public void SetBufferText(String value) {
			bufferText = value;
		}
		
				public String GetSourceText() {
			String result = sourceText;
			return result;
		}
		
				public void SetSourceText(String value) {
			sourceText = value;
		}
		
				private bool IsResolvingXPath() {
			bool result = resolveXPath;
			return result;
		}
		
				public void SetResolvingXPath(bool value) {
			resolveXPath = value;
		}
		
				/// <summary>
				/// ValidateCompletion treats any non-blank text left here after a parse as an
				/// incomplete segment.
				/// </summary>
				public String GetTokenizerText() {
			String result = parser.RawText();
			return result;
		}
		
				/// <summary>
				/// Starting at the selected node and following V(), finds the first node whose
				/// dkm() is 5, the kind that OnTransactionHeader creates. The validator derives the
				/// value from that node's segment; the result is "" when nothing is selected or no
				/// such node is reached.
				/// </summary>
				public String GetCurrentValue() {
			EdiNode node;
			EdiValidator validator;
			
			if (selectedNode != null) {
				node = selectedNode;
				validator = this.q();
				while (node != null) {
					if (node.dkm() == 5) {
						return validator.dBk(node.dkd());
					}
					node = node.V();
				}
			}
			
			return "";
		}
		
				/// <summary>
				/// The lastSegment fallback applies only in parse state 3, when no tree exists to
				/// select from.
				/// </summary>
				public String GetCurrentSegmentId() {
			if (selectedNode != null) {
				return selectedNode.dhv();
			} else if (!IsBuildingDom() && lastSegment != null) {
				return lastSegment.dkR();
			} 
			return "";
		}
		
				/// <summary>
				/// A selected node without a segment yields 0; in that case it does not fall back
				/// to lastSegment.
				/// </summary>
				public int GetElementCount() {
			EdiSegment segment;
			
			if (selectedNode != null) {
				segment = selectedNode.dkd();
				if (segment != null) {
					return segment.dkg();
				} 
			} else if (!IsBuildingDom() && lastSegment != null) {
				return lastSegment.dkg();
			} 
			return 0;
		}
		
				public String GetCurrentValueText() {
			if (selectedNode != null) {
				return selectedNode.dhz();
			} else if (!IsBuildingDom() && lastSegment != null) {
				return lastSegment.dkT();
			} 
			return "";
		}
		
				public int GetCurrentIndex() {
			if (selectedNode != null) {
				return selectedNode.dhF();
			} 
			return 0;
		}
		
				public int GetCurrentCode() {
			if (selectedNode != null) {
				return GetNodeCode(selectedNode);
			} else if (!IsBuildingDom() && lastSegment != null) { 
				return GetSegmentCode(lastSegment);
			} 
			return 0;
		}
		
				public String GetCurrentPath() {
			String result = currentPath;
			return result;
		}
		
				/// <summary>
				/// Null, "" and "." are accepted without selecting anything. A tree-building parse
				/// calls this with "/"; if no interchange header was seen, root is null and
				/// SelectPath throws 1013.
				/// </summary>
				public void ValidateXPath(String path) {
			if (path == null || path.Length == 0 || path.Equals(".")) { return; }
		
			if (!SelectPath(path)) { 
				throw new EdiException(1012, "Invalid XPath."); 
			}
		}
		
				/// <summary>
				/// Entries are cast to FieldCursor and take the useSchemaId preference. With no
				/// segment, the shared static EmptyList is returned.
				/// </summary>
				public ObjectList GetNodeList() {
			ObjectList list = null;
			int i;
			
			if (GetCurrentSegment() != null) {
				list = GetCurrentSegment().dki();
			} else if (!IsBuildingDom() && lastSegment != null) {
				list = lastSegment.dki();
			} 
			
			if (list == null) {			 
				list = EmptyList;			 
			}
			
			for (i = 0; i < list.Count; i++) {
				((FieldCursor)(list[i])).SetPreferAlternate(useSchemaId);
			}
			return list;
		}
		
				/// <summary>
				/// Checks run in a fixed order: leftover raw text (1014), then transaction, group,
				/// interchange (1015). Example: openFlags 6 reports the open transaction set, the
				/// innermost envelope.
				/// </summary>
				public void ValidateCompletion() {
			CheckNotBusy();
			
			String remaining = parser.RawText().Trim();
			if (remaining.Length > 0) {
				throw new EdiException(1014, "Invalid input: Document contains incomplete segments.");
			}
			
			if ((openFlags & 4) != 0) {
				throw new EdiException(1015, "Invalid input: Document contains an open transaction set.");
			}
			
			if ((openFlags & 2) != 0) {
				throw new EdiException(1015, "Invalid input: Document contains an open functional group.");
			}
			
			if ((openFlags & 1) != 0) {
				throw new EdiException(1015, "Invalid input: Document contains an open interchange.");
			}
		}
		
				public void SetInputStream(NativeStream stream) {
			inputStream = stream;
		}
		
				/// <summary>
				/// Precedence is stream, then non-empty sourceText, then bufferText. Only the
				/// buffer path skips ResetParseState, so it continues the previous parse state.
				/// </summary>
				public void ParseCurrentInput() {
			if (inputStream != null) {
				ParseStream(inputStream);
			} else if (sourceText != null && sourceText.Length > 0) {
				ParseString(sourceText);
			} else {
				FeedCharacters(bufferText);
			}
		}
		
				public void Reset() {
			ResetSettings();
		}
		
				/// <summary>
				/// Unlike SelectPath, this returns false instead of throwing when no tree exists;
				/// on a match it also changes the selection.
				/// </summary>
				public bool CanSelectPath(String path) {
			if (path == null || path.Equals("") || path.Equals(".")) {
				return false;
			} else if (root == null) {
				return false;
			}
			return SelectPath(path);
		}
		
				public bool HasNode(String path) {
			return NodeExists(path);
		}
		
				public String ToXml() {
			String xml = "";
			EdiNode node;
			
			if (root != null) {
				for (node = root.dho(); node != null; node = node.n()) {
					xml += NodeToXml(node, 0);
				}
			}
			return xml;
		}
		
				public String NotSupported() {
			throw new EdiException(702, "This functionality is not yet implemented.");
		}
		
				/// <summary>
				/// Each branch matches the item name with dCh. When dlz() holds, the current value
				/// is returned; otherwise the new value is applied and "" is returned.
				/// ConvertToXML, HasXPath, PrintXML/PrintXElements and ExtraData only match one
				/// way, so a request in the other direction falls through to base.ReadProperty. For
				/// example, HasXPath with dlz() true reaches the base. Delimiter writes go through
				/// setters that throw 1100 before an interchange opens unless ChangeDelimiterCheck
				/// is false.
				/// </summary>
				protected internal override String ReadProperty(ConfigItem item) {
			if (item.dCh("Encoding")) {
				if (item.dlz()) {
					return GetEncoding();
				} 
				SetEncoding(item.dSd());
			} else if (item.dCh("CrossFieldValidationEnabled")) {
				if (item.dlz()) {
					return "" + (GetCrossFieldValidation());
				} 
				SetCrossFieldValidation(item.dSi());
			} else if (item.dCh("FieldDatatypeValidationEnabled")) {
				if (item.dlz()) {
					return "" + (GetFieldDatatypeValidation());
				} 
				SetFieldDatatypeValidation(item.dSi());
			} else if (item.dCh("ResolveXPathOnSet")) {
				if (item.dlz()) {
					return "" + (IsResolvingXPath());
				} 
				SetResolvingXPath(item.dSi());
			} else if (item.dCh("ElementDelimiter")) {
				if (item.dlz()) {
					return "" + (GetElementDelimiter());
				} 
				SetElementDelimiter(s(item));
			} else if (item.dCh("SegmentDelimiter")) {
				if (item.dlz()) {
					return "" + (GetSegmentDelimiter());
				} 
				SetSegmentDelimiter(s(item));
			} else if (item.dCh("ComponentDelimiter")) {
				if (item.dlz()) {
					return "" + (GetComponentDelimiter());
				} 
				SetComponentDelimiter(s(item));
			} else if (item.dCh("ChangeDelimiterCheck")) {
				if (item.dlz()) {
					return "" + (changeDelimiterCheck);
				} 
				changeDelimiterCheck = item.dSi();
			} else if (item.dCh("ReleaseChar")) {
				if (item.dlz()) {
					return "" + (GetReleaseChar());
				} 
				SetReleaseChar(s(item));
			} else if (item.dCh("ConvertToXML")) {
				if (item.dlz()) {
					return "";
				} 
				return ConvertToXml(item.dSW());
			} else if (item.dCh("HasXPath") && !item.dlz()) {
				return "" + NodeExists(item.dSd());
			} else if ((item.dCh("PrintXElements") || item.dCh("PrintXML")) && item.dlz()) {
				return ToXml();
			} else if (item.dCh("AllowShortISA")) {
				if (item.dlz()) {
					return "" + (GetAllowShortIsa());
				}  
				SetAllowShortIsa(item.dSi());
			} else if (item.dCh("ISADelimiter")) {
				if (item.dlz()) {
					String delimiter = GetIsaDelimiter();
					return (delimiter != null ? delimiter : "");
				}
				SetIsaDelimiter(item.dSd());
			} else if (item.dCh("AllowTrailingSeparator")) {
				if (item.dlz()) {
					return "" + (GetAllowTrailingSeparator());
				}  
				SetAllowTrailingSeparator(item.dSi());
			} else if (item.dCh("UseSchemaId")) {
				if (item.dlz()) {
					return "" + (useSchemaId);
				}  
				useSchemaId = item.dSi();
			} else if (item.dCh("PreserveWhitespace")) {
				if (item.dlz()) {
					return "" + (preserveWhitespace);
				}  
				preserveWhitespace = item.dSi();
			} else if (item.dCh("ExtraData") && item.dlz()) {
				return GetTokenizerText();
			} else { 
				return base.ReadProperty(item);
			}
			return "";
		}
		
				/// <summary>
				/// Sends characters straight to the parser without a reset, StartSegment or
				/// FlushPending. Each character is counted after the parser accepts it, and busy is
				/// cleared even if the parser throws.
				/// </summary>
				protected internal void FeedCharacters(String text) {
			CheckNotBusy();
			
			busy = true;
			
			try {
				int length = text.Length;
				for (int i = 0; i < length; i++) {
					parser.ProcessCharacter(text[i]);
					charCount++;
				}
			} finally {
				busy = false;
			}
		}
		
				/// <summary>
				/// The argument is wrapped in a ContentReader and decoded with the configured
				/// encoding. Input is read in chunks of 10000 characters, with ddC(0) after each
				/// chunk and FlushPending once at the end. I/O errors become EdiException 303, and
				/// errors while closing the reader are ignored.
				/// </summary>
				protected internal void ParseString(String path) {
			NativeStream stream = null;
			TextReader reader = null;
			char[] buffer;
			int read;
			
			CheckNotBusy();
			ResetParseState();
			
			busy = true;
			
			try {
				stream = new ContentReader(path);
				reader = CollectionUtil.t(stream, encoding);
				
				buffer = new char[10000];
				parser.StartSegment();
				// Characters are counted before ProcessCharacter, so a character that makes the
				// parser throw is included in charCount.
				while ((read = reader.Read(buffer, 0, 10000)) > 0) {
					for (int i = 0; i < read; i++) {
						charCount++;
						parser.ProcessCharacter(buffer[i]);
					}
					ddC(0);
				}
				parser.FlushPending();
				if (IsBuildingDom()) {
					ValidateXPath("/");
				}
			} catch (IOException error) {
				throw new EdiException(error, 303, "Could not parse EDI file: " + (EdiException.j(error)));
			} finally { 
				busy = false;
				
				if (reader != null) {
					try {
						reader.Close();
					} catch (IOException) {}
				}
			}
		}
		
				/// <summary>
				/// Same flow as ParseString, but decodes with Encoding.GetEncoding(encoding). An
				/// unknown encoding name raises ArgumentException, which the IOException handler
				/// does not catch.
				/// </summary>
				public void ParseStream(NativeStream stream) {
			CheckNotBusy();
			ResetParseState();
			
			busy = true;
					
			StreamReader reader = null;
			
			try {
				reader = new StreamReader(stream, Encoding.GetEncoding(encoding));
				char[] buffer = new char[10000];
				int read;
				
				parser.StartSegment();
				while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
					for (int i = 0; i < read; i++) {
						charCount++;
						parser.ProcessCharacter(buffer[i]);
					}
					ddC(0);
				}
				parser.FlushPending();
				if (IsBuildingDom()) {
					ValidateXPath("/");
				}
			} catch (IOException error) {
				throw new EdiException(error, 303, (EdiException.j(error)));
			} finally {
				busy = false;
			}
		}
		
		
		
		private char GetComponentDelimiter() {
			char result = this.e().dkR();
			return result;
		}
		
		
		
		
		/// <summary>
		/// Each delimiter setter throws 1100 while the interchange bit is clear unless
		/// changeDelimiterCheck is false; the getters have no such condition.
		/// </summary>
		private void SetComponentDelimiter(char value) {
			if (changeDelimiterCheck && (openFlags & 1) == 0) {
				throw new EdiException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}				
			this.e().w(value);
		}
		
		
		
		private char GetElementDelimiter() {
			char result = this.e().dkl();
			return result;
		}
		
		
		
		
		private void SetElementDelimiter(char value) {
			if (changeDelimiterCheck && (openFlags & 1) == 0) {
				throw new EdiException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}				
			this.e().s(value);
		}
		
		
		
		
		
		
		private char GetSegmentDelimiter() {
			char result = this.e().dkS();
			return result;
		}
		
		
		
		private void SetSegmentDelimiter(char value) {
			if (changeDelimiterCheck && (openFlags & 1) == 0) {
				throw new EdiException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}				
			this.e().H(value);
		}
		
		
		
		
		private char GetReleaseChar() {
			char result = this.e().dkh();
			return result;
		}
		
		
		
		private void SetReleaseChar(char value) {
			if (changeDelimiterCheck && (openFlags & 1) == 0) {
				throw new EdiException(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}				
			this.e().D(value);
		}
		
		
				/// <summary>
				/// Same rule as the scalar accessors: the selected node's segment, else lastSegment
				/// only when no tree is being built, else null.
				/// </summary>
				protected internal EdiSegment GetCurrentSegment() {
			EdiSegment segment;
			
			if (selectedNode != null) {
				segment = selectedNode.dkd();
			} else if (!IsBuildingDom() && lastSegment != null) {
				segment = lastSegment;
			} else {
				segment = null;
			}
			return segment;
		}
		
				/// <summary>
				/// The value is the parser's SkipValidation flag, passed through unchanged in both
				/// directions.
				/// </summary>
				public bool GetCrossFieldValidation() {
			bool result = parser.SkipValidation();
			return result;
		}
		
				public void SetCrossFieldValidation(bool value) {
			parser.SetSkipValidation(value);
		}
		
				private bool GetFieldDatatypeValidation() {
			bool result = parser.IsStrictMode();
			return result;
		}
		
				protected internal void SetFieldDatatypeValidation(bool value) {
			parser.SetStrictMode(value);
		}
		
		
		
		/// <summary>
		/// The value is the parser's ValidateContent flag, passed through unchanged in both
		/// directions.
		/// </summary>
		private bool GetAllowTrailingSeparator() {
			bool result = parser.ValidateContent();
			return result;
		}
		
		
		
		
		protected internal void SetAllowTrailingSeparator(bool value) {
			parser.SetValidateContent(value);
		}
		
				private bool GetAllowShortIsa() {
			bool result = parser.IsAwaitingTerminator();
			return result;
		}
		
				/// <summary>
				/// Also stored in allowShortIsa so ResetParseState can restore it on the parser.
				/// </summary>
				protected internal void SetAllowShortIsa(bool value) {
			allowShortIsa = value;
			
			parser.SetAwaitingTerminator(value);
		}			
		
				private String GetIsaDelimiter() {
			String result = parser.Trailer();
			return result;
		}
		
				private void SetIsaDelimiter(String value) {
			isaDelimiter = value;
			
			parser.SetTrailer(value);
		}
		
				/// <summary>
				/// On a match, the node becomes the selection, dkC() is called on its segment and
				/// currentPath is updated. On no match, the previous selection and path are kept.
				/// </summary>
				private bool SelectPath(String path) {
			EdiNode node;
			EdiSegment segment;
			
			if (path == null || path.Length == 0 || path.Equals(".")) {
				return false;
			} else if (root == null) {
				throw new EdiException(1013, "DOM tree unavailable (set BuildDOM and reparse).");
			}
			
			node = FindNode(path);
			if (node != null) {
				selectedNode = node;
				segment = selectedNode.dkd();
				if (segment != null) {
					segment.dkC();
				} 
				currentPath = path;
				if (resolveXPath) {
					currentPath = node.H();
				}
			}
			return (node != null);
		}
		
				private bool NodeExists(String path) {
			if (path == null || path.Length == 0 || path.Equals(".")) {
				return false;
			} else if (root == null) {
				throw new EdiException(1013, "DOM tree unavailable (set BuildDOM and reparse).");
			}
			return (FindNode(path) != null);
		}
		
				/// <summary>
				/// Parse state 2 gives 1 and every other state gives 0. The result is passed to
				/// ui() when group and transaction nodes are attached.
				/// </summary>
				private int GetChildInsertMode() {
			
			switch (GetParseState()) {
				case 0: 	
						return 0;
				case 1: 	
						return 0;
				case 2: 	
						return 1;
				default: 	
						return 0;
			}
		}
		
				/// <summary>
				/// Parse states 1 and 2 give 1, others give 0; used when interchange nodes are
				/// attached to the root.
				/// </summary>
				private int GetRootInsertMode() {
			
			switch (GetParseState()) {
				case 0: 	
						return 0;
				case 1: 	
						return 1;
				case 2: 	
						return 1;
				default: 	
						return 0;
			}
		}
		
				private bool IsBuildingDom() {
			bool result = (GetParseState() != 3);
			return result;
		}
		
				/// <summary>
				/// Steps buildNode with V() until dkm() is 3. If none matches, the loop ends with
				/// buildNode null. The group and transaction variants below do the same for kinds 4
				/// and 5.
				/// </summary>
				private void MoveToInterchangeNode() {
			while (buildNode != null) {
				if (buildNode.dkm() == 3) {
					break;
				}
				buildNode = buildNode.V();
			}
		}
		
				private void MoveToTransactionNode() {
			while (buildNode != null) {
				if (buildNode.dkm() == 5) {
					break;
				}
				buildNode = buildNode.V();
			}
		}
		
				private void MoveToGroupNode() {
			while (buildNode != null) {
				if (buildNode.dkm() == 4) {
					break;
				}
				buildNode = buildNode.V();
			}
		}
		
				/// <summary>
				/// Returns 0 when the segment has no fields; otherwise the first field's text is
				/// converted by EdiUtility.dBY.
				/// </summary>
				private int GetTrailerCount(EdiSegment segment) {
			FieldCursor field;
			if (segment.dkN() <= 0) {
				return 0;
			}
			field = segment.H(0);
			return EdiUtility.dBY(field.GetCurrentText());
		}
		
				/// <summary>
				/// A leading "/" marks an absolute path and is prefixed with "root": "/a/b" becomes
				/// "root/a/b" and the search starts at root. A relative path starts at the selected
				/// node, or at root when nothing is selected. The result is null if pathParser.M()
				/// fails or there is no start node.
				/// </summary>
				private EdiNode FindNode(String path) {
			bool absolute = false;
			EdiNode node;
			EdiPathParser pathParser;
			
			if (path.StartsWith("/", System.StringComparison.Ordinal)) {
				absolute = true;
				path = "root" + path;
			}
			
			node = null;
			if (absolute || selectedNode == null) {
				node = root;
			} else {
				node = selectedNode;
			}
			
			pathParser = new EdiPathParser(path, "/");
			pathParser.r(true);
			if (pathParser.M() && node != null) {
				node = node.w(pathParser, absolute);
			} else {
				node = null;
			}
			return node;
		}
		
				private void CheckNotBusy() {
			if (busy) {
				throw new EdiException(1100, "Component is busy.");
			}
		}
		
				/// <summary>
				/// Maps node kinds to codes: 1→7, 3→1, 4→2, 5→3, 2→8. Any other kind, such as the
				/// root's 6, gives 0.
				/// </summary>
				private int GetNodeCode(EdiNode node) {
			if (node.dkm() == 1) {
				return 7;
			} else if (node.dkm() == 3) {
				return 1;
			} else if (node.dkm() == 4) {
				return 2;
			} else if (node.dkm() == 5) {
				return 3;
			} else if (node.dkm() == 2) {
				return 8;
			}
			return 0;
		}
		
				/// <summary>
				/// Without a validator the code is 7. Otherwise the first matching test decides,
				/// and 7 is returned when none match.
				/// </summary>
				private int GetSegmentCode(EdiSegment segment) {
			String segmentId = segment.dkT();
			EdiValidator validator = this.q();
			if (validator == null) {
				return 7;
			}
			
			if (validator.M(segmentId)) {
				return 4;
			} else if (validator.n(segmentId)) {
				return 11;
			} else if (validator.n(segmentId)) {
				return 5;
			} else if (validator.I(segmentId)) {
				return 10;
			} else if (validator.V(segmentId)) {
				return 6;
			} else if (validator.f(segmentId)) {
				return 9;
			}
			return 7;
		}
		
				/// <summary>
				/// Uses a new translator with base.H() as the schema and the input argument as its
				/// file. M() values 0, 1, 3, 4, 5 select component types 1, 0, 2, 3, 4 with input
				/// format 0; any other value leaves the translator's own settings.
				/// </summary>
				private String ConvertToXml(String input) {
			EdiTranslator translator = new EdiTranslator(null, new Object());
			translator.HandleSchema(base.H());
			translator.SetInputFile(input);
			
			if (M() == 0) {
				translator.SetComponentType(1);
				translator.SetInputFormat(0);
			} else if (M() == 1) {
				translator.SetComponentType(0);
				translator.SetInputFormat(0);
			} else if (M() == 3) {
				translator.SetComponentType(2);
				translator.SetInputFormat(0);
			} else if (M() == 4) {
				translator.SetComponentType(3);
				translator.SetInputFormat(0);
			} else if (M() == 5) {
				translator.SetComponentType(4);
				translator.SetInputFormat(0);
			}
			
			translator.Translate();
			String xml = translator.GetOutputText();
			
			return xml;
		}
		
				/// <summary>
				/// Indents two spaces per depth, so depth 2 gives four spaces. Each field becomes
				/// an attribute named by its effective text, with the value written through
				/// EdiSchemaBuilder.ul. Childless nodes self-close, and every line ends with CRLF.
				/// </summary>
				private String NodeToXml(EdiNode node, int depth) {
			StringBuilder builder = new StringBuilder();
			
			String indent = "";
			for (int i = 0; i < depth; i++) {
				indent += "  ";
			}
			builder.Append(indent);
			builder.Append("<");
			builder.Append(node.dhv());
			if (!EdiUtility.dBJ(node.dhz())) {
				builder.Append(" tag=\"");
				builder.Append(node.dhz());
				builder.Append("\"");
			}
			
			EdiSegment segment = node.dkd();
			if (segment != null) {
				for (int i = 0; i < segment.dkN(); i++) {
					FieldCursor field = segment.H(i);
					builder.Append(" ");
					builder.Append(field.GetEffectiveText());
					builder.Append("=\"");
					EdiSchemaBuilder.ul(field.GetCurrentValue(), builder);
					builder.Append("\"");
				}
			}
			
			EdiNode child = node.dho();
			if (child == null) {
				builder.Append("/>\r\n");
			} else {
				builder.Append(">\r\n");
				for (; child != null; child = child.n()) {
					builder.Append(this.NodeToXml(child, depth + 1));
				}
				builder.Append(indent);
				builder.Append("</");
				builder.Append(node.dhv());
				builder.Append(">\r\n");
			}
			
			String xml = builder.ToString();
			return xml;
		}
		
				/// <summary>
				/// Bit 1 is set before the start event, so delimiter changes made while handling it
				/// pass the setters' check. The root (kind 6) is created once per parse, and each
				/// interchange node attached to it becomes buildNode. Any exception from the
				/// control-number lookup is reported through T, and the event still fires with "".
				/// </summary>
				public void OnInterchangeHeader(EdiSegment segment) {
			lastSegment = segment;
			openFlags |= 1;
			
			if (IsBuildingDom()) {
				buildNode = nodeFactory.uh(3, segment);
				if (root == null) {
					root = nodeFactory.dBd(6);
				}
				root.ui(buildNode, GetRootInsertMode());
			}
			
			String controlNumber = "";
			
			EdiValidator validator = this.q();
			try {
				controlNumber = validator.dBR(segment);
			} catch (System.Exception)
			{
				T(10, "IX Control Number is missing.", segment.dkg(), segment.dkT(), "000", "8", "1", segment.dkN() + 1, segment.ae(segment.dkN() + 1), segment.an(segment.dkN() + 1));		
			}
				
			OnInterchangeStart(segment.dkT(), controlNumber, parser.RawText());
		}
		
				/// <summary>
				/// Only EdiException from the lookup is reported here; other exceptions propagate.
				/// </summary>
				public void OnInterchangeTrailer(EdiSegment segment) {
			lastSegment = segment;
			openFlags &= ~1;
			
			if (IsBuildingDom()) {
				MoveToInterchangeNode();
				buildNode = buildNode.V();
			}
			
			String controlNumber = "";
			
			EdiValidator validator = this.q();
			try {
				controlNumber = validator.dBu(segment);
			} catch (EdiException)
			{
				T(10, "IX End Control Number is missing.", segment.dkg(), segment.dkT(), "000", "8", "1", segment.dkN() + 1, segment.ae(segment.dkN() + 1), segment.an(segment.dkN() + 1));		
			}
				
			OnInterchangeEnd(segment.dkT(), controlNumber, parser.RawText());
		}
		
				/// <summary>
				/// Error 1011 from the control-number lookup is reported and parsing continues; any
				/// other EdiException is rethrown.
				/// </summary>
				public void OnGroupHeader(EdiSegment segment) {
			lastSegment = segment;
			openFlags |= 2;
			
			EdiNode node;
			if (IsBuildingDom()) {
				node = nodeFactory.uh(4, segment);
				buildNode.ui(node, GetChildInsertMode());
				buildNode = node;
			}
			
			String controlNumber = "";
			EdiValidator validator = this.q();
			try {
				controlNumber = validator.dBT(segment);
			} catch (EdiException error) {
        if (error.G() == 1011) {
				   T(10, EdiException.j(error), segment.dkg(), segment.dkT(), "024", "8", "1", segment.dkN() + 1, segment.ae(segment.dkN() + 1), segment.an(segment.dkN() + 1));
        } else {
          throw error;
        }
			}
				
			OnGroupStart(segment.dkT(), controlNumber, parser.RawText());
		}
		
				/// <summary>
				/// The count passed to OnGroupEnd is the trailer's first field, converted by
				/// GetTrailerCount.
				/// </summary>
				public void OnGroupTrailer(EdiSegment segment) {
			lastSegment = segment;
			openFlags &= ~2;
			
			if (IsBuildingDom()) {
				MoveToGroupNode();
				buildNode = buildNode.V();
			}
			
			String controlNumber = "";
			
			EdiValidator validator = this.q();
			try {
				controlNumber = validator.dBu(segment);
			} catch (EdiException)
			{
				T(10, "GS End Control Number is missing.", segment.dkg(), segment.dkT(), "000", "8", "1", segment.dkN() + 1, segment.ae(segment.dkN() + 1), segment.an(segment.dkN() + 1));		
			}	
			
			OnGroupEnd(segment.dkT(), controlNumber, GetTrailerCount(segment), parser.RawText());
		}
		
				/// <summary>
				/// Neither lookup is guarded, so a failure here stops the parse before
				/// OnTransactionStart.
				/// </summary>
				public void OnTransactionHeader(EdiSegment segment) {
			lastSegment = segment;
			openFlags |= 4;
			
			if (IsBuildingDom()) {
				EdiNode node = nodeFactory.uh(5, segment);
				buildNode.ui(node, GetChildInsertMode());
				buildNode = node;
			}
			
			EdiValidator validator = this.q();
			String controlNumber = validator.dBl(segment);
			String transactionCode = validator.dBk(segment);
			
			OnTransactionStart(segment.dkT(), controlNumber, transactionCode, parser.RawText());
		}
		
				public void OnTransactionTrailer(EdiSegment segment) {
			lastSegment = segment;
			openFlags &= ~4;
			
			if (IsBuildingDom()) {
				MoveToTransactionNode();
				buildNode = buildNode.V();
			}
			
			String controlNumber = "";
			
			EdiValidator validator = this.q();
			try {
				controlNumber = validator.dBu(segment);
			} catch (EdiException)
			{
				T(10, "TX End Control Number is missing.", segment.dkg(), segment.dkT(), "000", "8", "1", segment.dkN() + 1, segment.ae(segment.dkN() + 1), segment.an(segment.dkN() + 1));		
			}
				
			OnTransactionEnd(segment.dkT(), controlNumber, GetTrailerCount(segment), parser.RawText());
		}
		
				/// <summary>
				/// The text node is added with dSz and becomes buildNode; OnDocumentEnd later steps
				/// buildNode on with V().
				/// </summary>
				public void OnTextValue(String text) {
			if (IsBuildingDom()) {
				EdiNode node = nodeFactory.ug(2, text);
				buildNode.dSz(node);
				buildNode = node;
			}		
			OnText(text);
		}
		
				public void OnDocumentEnd() {
			if (IsBuildingDom()) {
				buildNode = buildNode.V();
			}		
			NotifyDocumentEnd();
		}
		
				/// <summary>
				/// buildNode is not moved, so every later segment is added to the same envelope
				/// node until a header or trailer changes it.
				/// </summary>
				public void OnElementSegment(EdiSegment segment) {
			lastSegment = segment;
			if (IsBuildingDom()) {
				EdiNode node = nodeFactory.uh(1, segment);
				buildNode.dSz(node);
			}
			OnSegment(segment.dkT(), segment.dkR(), segment.dkk(), parser.RawText());
		}
		
				/// <summary>
				/// Ignored text and segments produce neither a node nor an owner event.
				/// </summary>
				public void OnIgnoredText(String text) {
		}
		
				public void OnIgnoredSegment(EdiSegment segment) {
		}
		
				/// <summary>
				/// On a cache miss, the owner is notified with base.j() and the lookup is retried
				/// once. If it still fails, error 1005 goes to the owner rather than being thrown.
				/// </summary>
				public void LoadTransactionSchema(EdiValidator validator, String transactionId) {
			EdiTransactionSchema schema = e(transactionId);
			String message;
			if (schema == null) {
				NotifySchemaLoad(transactionId, base.j());
				schema = e(transactionId);
			}
			if (schema == null) {
				message = "Could not find schema for transaction set " + transactionId;
				RaiseError(1005, message);
			}
			parser.SetSchema(schema);
		}
		
				public override void RaiseError(int code, String message) {
			if (this.settings != null) {
				this.settings.Ch(code, message);
			}
		}
		
				public virtual void NotifySchemaLoad(String transactionId, String schemaPath) {
			if (this.settings != null) {
				this.settings.Ck(transactionId, schemaPath);
			}
		}
		
				/// <summary>
				/// Only the first eight values reach the owner; the component and repeat indexes
				/// are not passed on.
				/// </summary>
				public override void RaiseSegmentError(int code, String message, int segmentNumber, String segmentId, String errorCode, String severity, String position, int elementIndex, int componentIndex, int repeatIndex) {
			if (this.settings != null) {
				this.settings.W(code, message, segmentNumber, segmentId, errorCode, severity, position, elementIndex);
			}
		}
		
				/// <summary>
				/// These virtual hooks each forward to the owner when present, so a subclass can
				/// override one to intercept a single event.
				/// </summary>
				public virtual void OnInterchangeStart(String tag, String controlNumber, String rawText) {
			if (this.settings != null) {
				this.settings.lg(tag, controlNumber, rawText);
			}
		}
		
				public virtual void OnGroupStart(String tag, String controlNumber, String rawText) {
			if (this.settings != null) {
				this.settings.lh(tag, controlNumber, rawText);
			}
		}
		
				public virtual void OnTransactionStart(String tag, String controlNumber, String transactionCode, String rawText) {
			if (this.settings != null) {
				this.settings.kl(tag, controlNumber, transactionCode, rawText);
			}
		}
		
				public virtual void OnText(String text) {
			if (this.settings != null) {
				this.settings.dNi(text);
			}
		}
		
				public virtual void NotifyDocumentEnd() {
			if (this.settings != null) {
				this.settings.dkY();
			}
		}
		
				public virtual void OnTransactionEnd(String tag, String controlNumber, int count, String rawText) {
			if (this.settings != null) {
				this.settings.kS(tag, controlNumber, count, rawText);
			}
		}
		
				public virtual void OnGroupEnd(String tag, String controlNumber, int count, String rawText) {
			if (this.settings != null) {
				this.settings.kB(tag, controlNumber, count, rawText);
			}
		}
		
				public virtual void OnInterchangeEnd(String tag, String controlNumber, String rawText) {
			if (this.settings != null) {
				this.settings.lk(tag, controlNumber, rawText);
			}
		}
		
				public virtual void OnSegment(String tag, String segmentId, String name, String rawText) {
			if (this.settings != null) {
				this.settings.kN(tag, segmentId, name, rawText);
			}
		}
		
		/// <summary>
		/// One shared instance is returned by GetNodeList whenever no segment is available.
		/// </summary>
		private static ObjectList EmptyList = new ObjectList();
	}
}
