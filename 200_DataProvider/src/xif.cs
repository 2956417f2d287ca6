/*
 * Holds three parts of a data-exchange stack. The first is a schema tree whose nodes carry
 * occurrence limits, report missing or wrongly repeated items to an error sink, and write
 * themselves out as element definitions. The second is a MIME message that pulls out its signing
 * protocol, body text and disposition-notification fields. The third is a pair of MLLP receivers
 * that run the same four-state byte parser. That parser waits for a start character, uses four
 * bytes to tell an ACK or NAK frame from a data block, sends the payload to a stream, a file or a
 * memory buffer until the end character, then checks for EOL and may send a commit reply. State,
 * pending bytes and the open file persist between calls, so chunks must be fed in arrival order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace DataProvider {
	/// <summary>
	/// A schema tree node. nodeKind separates the kinds: the constructor sets 1, AnySegmentGroup
	/// resets itself to 3, and the reporting methods treat 2 as a loop. Limits start at 1, index at
	/// -1 and marked at false.
	/// </summary>
	internal class SchemaNode2 : BaseComponent {
		private SchemaNode2 parent;
		private int minOccurs;
		private int maxOccurs;
		private int nodeKind;
		private bool marked;
		private int index;
		/// <summary>
		/// Children keep insertion order, and the positions given to GetChild and the typed getters
		/// index this list directly.
		/// </summary>
		private IList<SchemaNode2> children = new List<SchemaNode2>();
		private string name = "";
		private string path = "";
		public SchemaNode2() {
			nodeKind = 1;
			parent = null;
			minOccurs = 1;
			maxOccurs = 1;
			marked = false;
			index = -1;
		}
		/// <summary>
		/// Reuses the node as a fresh one of the given kind: the child list is emptied and name,
		/// path, limits, mark and index return to the constructor's defaults.
		/// </summary>
		public void Reset(int kind) {
			children.Clear();
			name = "";
			path = "";
			parent = null;
			minOccurs = 1;
			maxOccurs = 1;
			marked = false;
			index = -1;
			nodeKind = kind;
		}
		public int GetNodeKind() {
			int result = nodeKind;
			return result;
		}
		public virtual string DisplayTag() {
			string result = "";
			return result;
		}
		public string GetName() {
			string result = name;
			return result;
		}
		public void SetName(string value) {
			name = value;
		}
		public int GetMinOccurs() {
			int result = minOccurs;
			return result;
		}
		public void SetMinOccurs(int value) {
			minOccurs = value;
		}
		public int GetMaxOccurs() {
			int result = maxOccurs;
			return result;
		}
		public void SetMaxOccurs(int value) {
			maxOccurs = value;
		}
		/// <summary>
		/// A minOccurs of 0 or below makes the node optional, while the default of 1 makes it
		/// required.
		/// </summary>
		public bool IsOptional() {
			bool result = (GetMinOccurs() <= 0);
			return result;
		}
		public bool IsMarked() {
			bool result = marked;
			return result;
		}
		public void SetMarked(bool value) {
			marked = value;
		}
		public int GetIndex() {
			int result = index;
			return result;
		}
		public void SetIndex(int value) {
			index = value;
		}
		public string GetPath() {
			string result = path;
			return result;
		}
		/// <summary>
		/// SetTag writes the field that GetPath reads; DisplayTag does not use it.
		/// </summary>
		public void SetTag(string value) {
			path = value;
		}
		public SchemaNode2 GetParent() {
			SchemaNode2 result = parent;
			return result;
		}
		protected internal void SetParent(SchemaNode2 value) {
			parent = value;
		}
		public int GetChildCount() {
			int result = children.Count;
			return result;
		}
		/// <summary>
		/// The parent link is set before the child is stored, so the child's GetParent is already
		/// correct once the child is reachable from this node.
		/// </summary>
		public void AddChild(SchemaNode2 child) {
			child.SetParent(this);
			children.Add(child);
		}
		/// <summary>
		/// There is no bounds check here; the List indexer throws ArgumentOutOfRangeException for a
		/// position outside 0 to GetChildCount() - 1.
		/// </summary>
		public SchemaNode2 GetChild(int position) {
			SchemaNode2 child = children[position];
			return child;
		}
		/// <summary>
		/// The typed getters only cast the child, so a child of another type throws
		/// InvalidCastException; IsLoopAt and IsGroupAt let a caller test the kind first.
		/// </summary>
		public EdiNodeValue GetSegment(int position) {
			EdiNodeValue child = (EdiNodeValue) GetChild(position);
			return child;
		}
		public LoopElement GetElement(int position) {
			LoopElement child = (LoopElement) GetChild(position);
			return child;
		}
		public AnySegmentGroup GetGroup(int position) {
			AnySegmentGroup child = (AnySegmentGroup) GetChild(position);
			return child;
		}
		/// <summary>
		/// Tests nodeKind rather than the runtime type and allows a null entry in the list, but an
		/// out-of-range position still throws from GetChild.
		/// </summary>
		public bool IsLoopAt(int position) {
			SchemaNode2 child = GetChild(position);
			bool result = (child != null && child.GetNodeKind() == 2);
			return result;
		}
		public bool IsGroupAt(int position) {
			SchemaNode2 child = GetChild(position);
			bool result = (child != null && child.GetNodeKind() == 3);
			return result;
		}
		/// <summary>
		/// With no sink nothing is reported. The message says loop only for kind 2, but the code
		/// chosen depends on kind 1: kind 1 gives code 30 with "3", and kinds 2 and 3 give code 31
		/// with "I7". A non-empty segmentText is appended in parentheses.
		/// </summary>
		public void ReportMissingSegment(ErrorSink sink, int position, string segmentText, int line, int column) {
			if (sink == null) {
				return;
			}
			String message = ("The " + ((GetNodeKind() == 2) ? "loop" : "segment") + " " + GetName() + " with tag " + DisplayTag() + " is required, but was not found.");
			if (!EdiHelpers.IsEmpty(segmentText)) {
				message = message + "(Error processing segment: " + segmentText + ")";
			}
			if (GetNodeKind() == 1) {
				sink.X(30, message, position, segmentText, "000", "3", "", 0, line, column);
			} else {
				sink.X(31, message, position, segmentText, "000", "I7", "", 0, line, column);
			}
		}
		/// <summary>
		/// Reports at most one problem. Too many is reported only when maxOccurs is positive and
		/// count is exactly maxOccurs + 1: with maxOccurs 3, count 4 gives code 32, counts 5 and 6
		/// give nothing, and maxOccurs 0 never reports. Otherwise a count below minOccurs gives
		/// code 33, as with minOccurs 2 and count 1. Kind 2 passes "4" or "I7", other kinds pass
		/// "5" or "I8".
		/// </summary>
		public void ReportOccurrenceError(ErrorSink sink, int count, int position, string segmentText, int line, int column) {
			if (sink == null) {
				return;
			}
			String message = ((GetNodeKind() == 2) ? "Loop" : "Segment") + " " + GetName();
			if (GetMaxOccurs() > 0 && count == GetMaxOccurs() + 1) {
				message = message + " has more occurences that allowed by schema (" + GetMaxOccurs() + ")";
				sink.X(32, message, position, segmentText, "000", GetNodeKind() == 2 ? "4" : "5", "", 0, line, column);
			} else {
				if (count < GetMinOccurs()) {
					message = message + " has fewer occurences that allowed by schema (" + GetMinOccurs() + ")";
					sink.X(33, message, position, segmentText, "000", GetNodeKind() == 2 ? "I7" : "I8", "", 0, line, column);
				}
			}
		}
		/// <summary>
		/// The base tag is empty, so a fresh node prints "[1,1]".
		/// </summary>
		public override string ToString() {
			string result = "" + DisplayTag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "]";
			return result;
		}
		/// <summary>
		/// The base returns null and AnySegmentGroup overrides it. A child that keeps this version
		/// hands null to element.Y in WriteChildren.
		/// </summary>
		public virtual ElementDefinition ToElement() {
			ElementDefinition result = null;
			return result;
		}
		/// <summary>
		/// Passes each child's ToElement result to element.Y in list order, so the output keeps the
		/// schema's child order.
		/// </summary>
		protected internal void WriteChildren(ElementDefinition element) {
			int i = 0; while (i < GetChildCount()) {
				element.Y(GetChild(i).ToElement());
				i++;
			}
		}
	}
	
	/// <summary>
	/// A wildcard group node of kind 3 named "*"; its tag and its written form come from its
	/// children.
	/// </summary>
	sealed class AnySegmentGroup : SchemaNode2 {
		public AnySegmentGroup() : base() {
			Reset(3);
			SetName("*");
		}
		/// <summary>
		/// Follows the first child. A group at position 0 gives its own tag, which it in turn takes
		/// from its first child, so nested groups resolve to the tag of the first non-group
		/// descendant. With no children the tag is empty.
		/// </summary>
		public override string DisplayTag() {
			string tag;
			if (GetChildCount() > 0 && IsGroupAt(0)) {
				tag = GetGroup(0).DisplayTag();
			} else {
				if (GetChildCount() > 0) {
					tag = GetChild(0).DisplayTag();
				} else {
					tag = "";
				}
			}
			return tag;
		}
		/// <summary>
		/// Braces mark the group: a group whose first child shows "AB", with limits 0 and 1, prints
		/// "{ AB[0,1] }".
		/// </summary>
		public override string ToString() {
			string result = "{ " + DisplayTag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "] }";
			return result;
		}

		/// <summary>
		/// Writes a "loop" element with name, minOccurs and maxOccurs attributes, then adds the
		/// children beneath it in order.
		/// </summary>
		public override ElementDefinition ToElement() {
			ItemList attributes = new ItemList();
			attributes.Add(NodeFactory.CreateAttribute("name", GetName()));
			attributes.Add(NodeFactory.CreateIntAttribute("minOccurs", GetMinOccurs()));
			attributes.Add(NodeFactory.CreateIntAttribute("maxOccurs", GetMaxOccurs()));
			ElementDefinition element = NodeFactory.CreateNode("loop", attributes, "");
			WriteChildren(element);
			return element;
		}
	}
	
	/// <summary>
	/// A received MIME message. When the internal constructor builds it, it also keeps the first
	/// text/ part, the first disposition-notification part, the MIC and original message id from
	/// that notification, and the signing protocol.
	/// </summary>
	sealed class MimeMessage : BaseComponent {
		private string dispositionText = "";
		private string text = "";
		private string receivedMic = "";
		private string originalMessageId = "";
		private string headers = "";
		private byte[] content = EnvironmentInfo.v;
		private string note = "";
		private bool signed = false;
		private string protocol = "";
		private ItemList headerList = new ItemList();
		private int state = 0;
		public MimeMessage() {
		}
		/// <summary>
		/// Order matters here. The body is decoded before parsing, and a signed message is
		/// re-parsed from its first part. Every part's bytes are loaded before part types are read,
		/// and only then are the text and notification parts chosen.
		/// </summary>
		internal MimeMessage(string headerText, byte[] data, bool decode) {
			// This step runs when decode is set and StringHelper.yC(headerText) is false, and a
			// Content-Encoding field makes it call CipherSettings.m. On true, the decoded bytes
			// replace data, Content-Encoding is removed, Content-Length is rewritten to the new
			// byte count and the headers are re-rendered. On false, data and headers stay as
			// received.
			if (decode && !StringHelper.yC(headerText)) {
				ItemList fields = new ItemList();
				HeaderBlock.ParseHeaders(fields, headerText);
				FtpCommand field = HeaderBlock.FindField(fields, "Content-Encoding");
				if (field != null) {
					MemoryOutputStream decoded = new MemoryOutputStream();
					if (CipherSettings.m(data, field.GetText(), decoded)) {
						data = decoded.x();
						fields.RemoveItem(field);
						field = HeaderBlock.FindField(fields, "Content-Length");
						if (field != null) {
							field.SetText(data.Length + "");
						}
						headerText = HeaderBlock.FormatHeaders(fields);
					}
				}
			}
			headers = headerText;
			content = data;
			// The root name and headers are replaced by what parsing returns, so headers and
			// headerList reflect the parsed form rather than the raw input.
			MimeDocument document = new MimeDocument(null, new Object());
			document.SetRootName(headers);
			document.SetContentBytes(content);
			document.ProcessMemory();
			headers = document.GetRootName();
			headerList.Clear();
			headerList.AddRange(document.GetRootHeaders());
			// The whole header text is lower-cased and searched anywhere in it, so
			// multipart/signed in any letter case marks the message as signed.
			signed = !(headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal) == -1);
			if (signed) {
				protocol = "";
				ItemList fields = new ItemList();
				HeaderBlock.ParseHeaders(fields, headers);
				String contentType = SmimeProcessor2.GetHeaderValue(fields, "Content-Type");
				// Keeps the Content-Type text after the first semicolon. With no semicolon IndexOf
				// returns -1, the start becomes 0 and the whole value is parsed. For
				// "multipart/signed; protocol=x; micalg=y" the facts are protocol and micalg. If
				// protocol appears more than once, the last one wins.
				contentType = StringHelper.ss(contentType, contentType.IndexOf(";", StringComparison.Ordinal) + 1);
				ItemList facts = MlstFact.ParseFacts(contentType);
				int i = 0;
				while (i < facts.Count) {
					MlstFact fact = (MlstFact) facts[i];
					if (fact.KeyMatches("protocol")) {
						protocol = fact.GetValue();
					}
					i++;
				}
				// For a signed message the first part becomes the new root content and is parsed
				// again, so the searches below look inside the signed content rather than at the
				// multipart/signed wrapper.
				document.GetPartBytes(0);
				MimePart signedPart = document.GetPart(0);
				document.SetRootName(signedPart.v());
				document.SetContentBytes(signedPart.qc());
				document.ProcessMemory();
			}
			// Loads every part's bytes before the search loops read part types and content.
			int part = 0; while (part < document.GetPartList().Count) {
				document.GetPartBytes(part);
				part++;
			}
			// Only the first part whose type starts with text/ is kept.
			part = 0; while (part < document.GetPartList().Count) {
				if (document.GetPart(part).s().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("text/", StringComparison.Ordinal)) {
					text = StringHelper.rf(document.GetPart(part).qc());
					break;
				}
				part++;
			}
			int report = 0; while (report < document.GetPartList().Count) {
				if (document.GetPart(report).s().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("message/disposition-notification")) {
					dispositionText = StringHelper.rf(document.GetPart(report).qc());
					break;
				}
				report++;
			}
			// With no notification part, dispositionText stays empty and both header lookups below
			// run over no fields.
			ItemList reportFields = new ItemList();
			HeaderBlock.ParseHeaders(reportFields, dispositionText);
			receivedMic = SmimeProcessor2.GetHeaderValue(reportFields, "Received-Content-MIC");
			String messageId = SmimeProcessor2.GetHeaderValue(reportFields, "Original-Message-ID");
			// For "<abc@host>", start becomes 1 and end becomes length - 1, so the bounds passed
			// to StringHelper.yN leave out the first and last character.
			int start = 0;
			int end = messageId.Length;
			if (messageId.StartsWith("<", StringComparison.Ordinal)) {
				start = start + 1;
			}
			if (messageId.StartsWith("<", StringComparison.Ordinal)) {
				end = end - 1;
			}
			originalMessageId = StringHelper.yN(messageId, start, end);
		}
		/// <summary>
		/// Builds a message from ready-made values without parsing a body. headerList comes from
		/// headerText only, and signed, protocol and the original message id keep their defaults.
		/// </summary>
		public MimeMessage(string headerText, byte[] data, string disposition, string bodyText, string mic) {
			headers = headerText;
			content = data;
			dispositionText = disposition;
			text = bodyText;
			receivedMic = mic;
			LoadHeaders();
		}
		public string GetContent() {
			string result = headers;
			return result;
		}
		public byte[] GetContentBytes() {
			byte[] result = content;
			return result;
		}
		public string GetIsDirectory() {
			string result = dispositionText;
			return result;
		}
		public string GetOriginalMessageId() {
			string result = originalMessageId;
			return result;
		}
		public bool IsSigned() {
			bool result = signed;
			return result;
		}
		public string GetProtocol() {
			string result = protocol;
			return result;
		}
		public void SetNote(string value) {
			note = value;
		}
		public string GetNote() {
			string result = note;
			return result;
		}
		/// <summary>
		/// headerList is emptied first, so it is empty rather than stale when the StringHelper.yC
		/// check returns early.
		/// </summary>
		private void LoadHeaders() {
			headerList.Clear();
			if (StringHelper.yC(headers)) {
				return;
			}
			HeaderBlock.ParseHeaders(headerList, headers);
		}
	}
	/// <summary>
	/// An MLLP receiver for one channel. Parser state, the open file and partial frame bytes are
	/// kept in fields between OnDataReceived calls.
	/// </summary>
	sealed class MllpReceiver : ChannelInfo {
		private string fileName = "";
		private StreamWrapper outputStream = null;
		private TextBuffer outputData = new TextBuffer();
		private StreamWrapper fileStream = null;
		private TextBuffer pendingBytes = new TextBuffer();
		private string pendingText = "";
		private StreamWrapper auxStream = null;
		private byte[] keyData = ByteConstants.DefaultKey;
		/// <summary>
		/// State 3 sends commit replies only while this field is 2.
		/// </summary>
		private int mllpVersion = 2;
		/// <summary>
		/// Each framing byte has a matching text field, which ReadSetting returns in the form in
		/// which it was set.
		/// </summary>
		private byte startBlockChar = 11;
		private byte endBlockChar = 28;
		private byte eolChar = 13;
		private byte ackChar = 6;
		private byte nakChar = 21;
		private bool ackReceived = false;
		private bool nakReceived = false;
		/// <summary>
		/// Parser state: 0 waits for a start character, 1 has seen the start but not yet classified
		/// the bytes after it, 2 is inside a data block, and 3 has seen the end character and
		/// expects EOL.
		/// </summary>
		private int state = 0;
		/// <summary>
		/// Holds -1 until a block starts, then the running count of payload bytes in the current
		/// block.
		/// </summary>
		private int bytesReceived = -1;
		/// <summary>
		/// An absolute deadline in milliseconds from IoUtil.UtcNowMillis, or -1 for no deadline.
		/// </summary>
		private long timeout = -1;
		private int receiveTimeout = 0;
		private int logLevel = 1;
		private string startBlockText = "0x0B";
		private string endBlockText = "0x1C";
		private string eolText = "0x0D";
		private string ackText = "0x06";
		private string nakText = "0x15";
		private ReceiverListener listener = null;
		/// <summary>
		/// An owner that does not implement ReceiverListener leaves listener null, and every
		/// listener call below is then skipped.
		/// </summary>
		public MllpReceiver(object owner, object context) : base(owner, context) {
			if (owner is ReceiverListener) {
				listener = (ReceiverListener) owner;
			}
		}
		public string GetFileName() {
			string result = fileName;
			return result;
		}
		public StreamWrapper GetOutputStream() {
			StreamWrapper result = outputStream;
			return result;
		}
		public long GetTimeout() {
			long result = timeout;
			return result;
		}
		/// <summary>
		/// Turns seconds into an absolute deadline: 30 seconds at a clock of 1,000,000 ms gives
		/// 1,030,000.
		/// </summary>
		public void SetTimeout(long seconds) {
			timeout = IoUtil.UtcNowMillis() + seconds * 1000;
		}
		/// <summary>
		/// Each known key works both ways. When entry.IsBareKey() is false, the current text is
		/// returned and nothing changes. Otherwise the value is stored and "" is returned. A
		/// framing byte keeps only the low 8 bits, so 267 (0x10B) becomes 0x0B, while the raw text
		/// is kept as given. Unknown keys go to the base class.
		/// </summary>
		protected internal override string ReadSetting(ConfigEntry entry) {
			if (entry.KeyIs("StartBlockChar")) {
				if (!entry.IsBareKey()) {
					return startBlockText;
				}
				startBlockChar = (byte) (entry.GetInt() & 255);
				startBlockText = entry.GetRawValue();
			} else if (entry.KeyIs("EndBlockChar")) {
				if (!entry.IsBareKey()) {
					return endBlockText;
				}
				endBlockChar = (byte) (entry.GetInt() & 255);
				endBlockText = entry.GetRawValue();
			} else if (entry.KeyIs("EOLChar")) {
				if (!entry.IsBareKey()) {
					return eolText;
				}
				eolChar = (byte) (entry.GetInt() & 255);
				eolText = entry.GetRawValue();
			} else if (entry.KeyIs("ACKChar")) {
				if (!entry.IsBareKey()) {
					return ackText;
				}
				ackChar = (byte) (entry.GetInt() & 255);
				ackText = entry.GetRawValue();
			} else if (entry.KeyIs("NAKChar")) {
				if (!entry.IsBareKey()) {
					return nakText;
				}
				nakChar = (byte) (entry.GetInt() & 255);
				nakText = entry.GetRawValue();
			} else if (entry.KeyIs("ReceiveTimeout")) {
				if (!entry.IsBareKey()) {
					return "" + receiveTimeout;
				}
				receiveTimeout = entry.GetInt();
			} else if (entry.KeyIs("LogLevel")) {
				if (!entry.IsBareKey()) {
					return "" + logLevel;
				}
				logLevel = entry.GetInt();
			} else {
				return base.ReadSetting(entry);
			}
			return "";
		}
		/// <summary>
		/// Restores the framing defaults and clears the output settings, state and deadline.
		/// pendingBytes is left alone here; the next start character clears it.
		/// </summary>
		public override void Reset() {
			base.Reset();
			auxStream = null;
			pendingText = "";
			keyData = null;
			mllpVersion = 2;
			startBlockChar = 11;
			endBlockChar = 28;
			eolChar = 13;
			ackChar = 6;
			nakChar = 21;
			ackReceived = false;
			nakReceived = false;
			startBlockText = "0x0B";
			endBlockText = "0x1C";
			eolText = "0x0D";
			ackText = "0x06";
			nakText = "0x15";
			outputStream = null;
			fileName = "";
			outputData.Clear();
			state = 0;
			bytesReceived = -1;
			receiveTimeout = 0;
			timeout = -1;
			logLevel = 1;
		}
		/// <summary>
		/// A deadline of -1 never exceeds the clock, so only a deadline that has been set and has
		/// passed counts.
		/// </summary>
		internal override void OnTimerTick(int tick) {
			base.OnTimerTick(tick);
			// A timeout resets the parser to state 0 and closes an open file. Bytes already written
			// to a file or OutputData stay there.
			if (GetTimeout() > 0 && IoUtil.UtcNowMillis() > GetTimeout()) {
				OnError(671, "Receive Timeout. Server failed to send full data block; data received as part of the current incoming transfer may be invalid and will be ignored.");
				state = 0;
				timeout = -1;
				if (fileStream != null) {
					try {
						fileStream.CloseStream();
					} catch (Exception ) {
					} finally { fileStream = null; }
				}
			}
		}
		/// <summary>
		/// Each chunk pushes the deadline forward when a receive timeout is set, so the timeout
		/// measures the gap since the last chunk rather than the length of the whole block. Parse
		/// and write exceptions, including a rethrown file write error, are passed to ct.
		/// </summary>
		public override void OnDataReceived(byte[] data, bool flag) {
			try {
				if (receiveTimeout > 0) {
					SetTimeout((long) receiveTimeout);
				}
				ProcessData(data);
			} catch (Exception ex) {
				ct(ex);
			}
		}
		/// <summary>
		/// Each case moves pos forward or returns, so the loop ends. Example with default framing
		/// and a single chunk 0B 'H' 'I' 1C 0D: state 0 finds 0B at 0. State 1 sees 0B 'H' 'I' 1C,
		/// which is neither ACK nor NAK, so pos becomes 1 and state 2. State 2 finds 1C at 3 and
		/// writes 'H' 'I', giving bytesReceived 2. State 3 sees 0D and sends the commit ACK.
		/// </summary>
		private void ProcessData(byte[] data) {
			LogVerbose("Receiving " + data.Length + " bytes of data.");
			int pos = 0;
			while (pos < data.Length) {
				int found;
				switch (state) {
					case 0:
					// Bytes before the start character are reported as error 671 in hex and
					// dropped. If the rest of the chunk has no start character, all of it is
					// dropped, the deadline is cleared and the method returns.
					found = IndexOfByte(data, startBlockChar, pos);
					if (found != pos) {
						byte[] skipped = found < 0 ? StringHelper.yV(data, pos, data.Length - pos) : StringHelper.yV(data, pos, found - pos);
						OnError(671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringHelper.rP(skipped) + ").");
						LogInfo("Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringHelper.rP(skipped) + ").");
						if (found < 0) {
							timeout = -1;
							return;
						}
					}
					LogVerbose("Received a start block character.");
					bytesReceived = 0;
					outputData.Clear();
					pendingBytes.Clear();
					// pos stays on the start character, so state 1 reads it as the first byte of a
					// possible four-byte ACK or NAK frame.
					pos = found;
					state = 1;
					break;
					case 1:
					// Fewer than four bytes cannot be classified, so they are held. For example, a
					// chunk ending in 0B 06 leaves two bytes pending. A following chunk 1C 0D
					// brings the total to four, the joined buffer replaces data with pos 0, and
					// the frame matches the ACK.
					if (pendingBytes.Length() + data.Length - pos < 4) {
						pendingBytes.AppendBytes(StringHelper.yV(data, pos, data.Length - pos));
						pos = data.Length;
					} else {
						if (pendingBytes.Length() > 0) {
							pendingBytes.AppendBytes(StringHelper.yV(data, pos, data.Length - pos));
							data = pendingBytes.GetBytes();
							pendingBytes.Clear();
							pos = 0;
						}
						byte[] frame = StringHelper.yV(data, pos, 4);
						// An ACK or NAK frame from the peer is consumed whole, and the parser
						// returns to state 0 without opening any output.
						if (StringHelper.Ox(frame, BuildAck())) {
							ackReceived = true;
							state = 0;
							NotifyAck(true);
							pos = pos + 4;
						} else if (StringHelper.Ox(frame, BuildNak())) {
							nakReceived = true;
							state = 0;
							NotifyAck(false);
							pos = pos + 4;
						} else {
							// For a data block, the listener is told before any payload arrives. A
							// file is opened only when no output stream is set and a file name
							// exists, and pos skips the start character. A block of fewer than
							// four bytes in total stays pending until more data arrives.
							NotifyBlockEnd();
							if (GetOutputStream() == null && GetFileName().Length > 0) {
								fileStream = new FileWriteStream(GetFileName());
							}
							pos += 1;
							state = 2;
						}
					}
					break;
					case 2:
					found = IndexOfByte(data, endBlockChar, pos);
					// The payload runs up to but not including the end character: pos 1 with the
					// end character at 10 gives count 9. With no end character the rest of the
					// chunk is payload and the block continues in the next chunk.
					int count = found < 0 ? data.Length - pos : found - pos;
					byte[] chunk = StringHelper.yV(data, pos, count);
					bytesReceived = bytesReceived + count;
					LogVerbose("Received " + count + " bytes of data.");
					NotifyData(bytesReceived, chunk);
					// The file is closed after the chunk containing the end character has been
					// written.
					WriteReceived(chunk, (found >= 0));
					if (found >= 0) {
						LogVerbose("Received an end block character.");
						state = 3;
					}
					pos = found >= 0 ? found + 1 : data.Length;
					break;
					case 3:
					// committed is a one-element array, so the listener can change it in
					// NotifyCommit before committed[0] chooses between ACK and NAK.
					bool[] committed = new bool[1] { true };
					// The while condition guarantees a byte at pos, so if the end character was
					// the last byte of a chunk, this check waits for the next chunk. A wrong byte
					// is not consumed, so state 0 examines it again as a possible start character.
					if (data[pos] != eolChar) {
						OnError(671, "An EOL character was not received immediately after the end block character.");
						LogInfo("An EOL character was not received immediately after the end block character.");
						committed = new bool[1] { false };
					} else {
						LogVerbose("Received an EOL character.");
						pos += 1;
					}
					NotifyEndOfBlock();
					if (mllpVersion == 2) {
						NotifyCommit(committed);
						if (committed[0]) {
							LogInfo("MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
							cS(new byte[] { startBlockChar, ackChar, endBlockChar, eolChar });
						} else {
							LogInfo("MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
							cS(new byte[] { startBlockChar, nakChar, endBlockChar, eolChar });
						}
					}
					LogInfo("Received data successfully.");
					state = 0;
					break;
				}
			}
			// No deadline is kept between blocks, so a connection that goes idle after a complete
			// block does not trigger the receive timeout.
			if (state == 0) {
				timeout = -1;
			}
		}
		/// <summary>
		/// Output goes to exactly one target, in this order of preference: the output stream, then
		/// an open file, then the in-memory OutputData buffer.
		/// </summary>
		private void WriteReceived(byte[] data, bool lastChunk) {
			if (GetOutputStream() != null) {
				LogInfo("Writing received data to the output stream.");
				GetOutputStream().Write(data);
			} else {
				if (fileStream != null) {
					try {
						LogInfo("Writing received data to the output file \"" + GetFileName() + "\".");
						fileStream.Write(data);
					} catch (Exception ex) {
						try {
							fileStream.CloseStream();
						} catch (Exception ) {
						} finally { fileStream = null; }
						throw ex;
					} finally {
						if (lastChunk && fileStream != null) {
							try {
								fileStream.CloseStream();
							} catch (Exception ) {
							} finally { fileStream = null; }
						}
					}
				} else {
					LogInfo("Writing received data to OutputData.");
					outputData.AppendBytes(data);
				}
			}
		}
		public override void OnConnected(int code, string description) {
			LogInfo("Remote host connected.");
			if (listener != null) {
				listener.kk(code, description);
			}
		}
		public override void OnFileEvent(string name, int code, string description, string extra) {
			if (listener != null) {
				listener.XQ(name, code, description);
			}
		}
		public override void OnError(int code, string description) {
			if (listener != null) {
				listener.kN(code, description);
			}
		}
		/// <summary>
		/// A disconnect in the middle of a block abandons it: an open file is closed with error 672
		/// and the parser returns to waiting. Between blocks only the listener is told.
		/// </summary>
		public override void OnDisconnected(int code, string description) {
			base.OnDisconnected(code, description);
			LogInfo("Remote host disconnected.");
			if (state != 0) {
				if (fileStream != null) {
					OnError(672, "A network interruption forced the closure of the file stream.");
					try {
						fileStream.CloseStream();
					} catch (Exception ) {
					} finally { fileStream = null; }
				}
				state = 0;
				timeout = -1;
			}
			if (listener != null) {
				listener.kL(code, description);
			}
		}
		public override void OnTrace(int level, string message, string levelName) {
			if (listener != null) {
				listener.Xh(level, message, levelName);
			}
		}
		/// <summary>
		/// Each Notify method passes its arguments on to the listener and does nothing when there
		/// is no listener.
		/// </summary>
		public void NotifyAck(bool accepted) {
			if (listener != null) {
				listener.bQX(accepted);
			}
		}
		public void NotifyCommit(bool[] accept) {
			if (listener != null) {
				listener.bQa(accept);
			}
		}
		public void NotifyBlockEnd() {
			if (listener != null) {
				listener.bQb();
			}
		}
		public void NotifyData(long total, byte[] data) {
			if (listener != null) {
				listener.kO(total, data);
			}
		}
		public void NotifyEndOfBlock() {
			if (listener != null) {
				listener.bQu();
			}
		}
		/// <summary>
		/// Returns the first index at or after start that holds value, or -1 for null or empty data
		/// or a start past the end.
		/// </summary>
		private int IndexOfByte(byte[] data, byte value, int start) {
			if (data == null || data.Length < 1 || start >= data.Length) {
				return -1;
			}
			int i; for (i = start; i < data.Length; i++) {
				if (data[i] == value) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Frames are rebuilt from the current settings on every call, so changing StartBlockChar
		/// or ACKChar changes the frames that state 1 recognises.
		/// </summary>
		private byte[] BuildAck() {
			byte[] frame = new byte[4] { startBlockChar, ackChar, endBlockChar, eolChar };
			return frame;
		}
		private byte[] BuildNak() {
			byte[] frame = new byte[4] { startBlockChar, nakChar, endBlockChar, eolChar };
			return frame;
		}
		private void LogInfo(string message) {
			LogAtLevel(1, message, "INFO");
		}
		private void LogVerbose(string message) {
			LogAtLevel(2, message, "VERBOSE");
		}
		/// <summary>
		/// A message passes only when its level is at most logLevel, so the default of 1 hides
		/// VERBOSE and 0 hides everything.
		/// </summary>
		private void LogAtLevel(int level, string message, string levelName) {
			if (level > logLevel) {
				return;
			}
			OnTrace(level, message, levelName);
		}
	}
	/// <summary>
	/// A per-connection MLLP receiver run by a TransferServer. It uses the same parser as
	/// MllpReceiver, but the framing bytes, the receive timeout and the commit-reply flag come from
	/// the server. Events are reported to the server under the name from base.GetName().
	/// </summary>
	sealed class MllpSocketReceiver : ConnectionHandler {
		private string fileName = "";
		private StreamWrapper outputStream = null;
		private TextBuffer outputData = new TextBuffer();
		private TransferServer server = null;
		private StreamWrapper fileStream = null;
		private long timeout = -1;
		private long bytesReceived = -1;
		private int state = 0;
		private string extraText = "";
		private StreamWrapper auxStream = null;
		private byte[] keyData = ByteConstants.DefaultKey;
		private bool ackReceived = false;
		private bool nakReceived = false;
		private TextBuffer pendingBytes = new TextBuffer();
		internal MllpSocketReceiver(TransferServer owner, System.Net.Sockets.Socket socket, object context, string name) : base(owner, socket, context, name) {
			server = owner;
		}
		public override void ReceiveData(byte[] data, bool flag) {
			// The whole call holds a lock on base.P, so calls that lock the same object run one at
			// a time and cannot interleave changes to state, pendingBytes and the open file.
			bool locked = false; object syncRoot = base.P;
			try {
				System.Threading.Monitor.Enter(syncRoot, ref locked);
				base.ReceiveData(data, flag);
				try {
					if (server.GetReceiveTimeout() > 0) {
						SetTimeout((long) server.GetReceiveTimeout());
					}
					ProcessData(data);
				} catch (Exception ex) {
					ct(ex);
				}
			} finally { if (locked) System.Threading.Monitor.Exit(syncRoot); }
		}
		private void ProcessData(byte[] data) {
			server.LogVerbose(base.GetName(), "Receiving " + data.Length + " bytes of data.");
			int pos = 0;
			while (pos < data.Length) {
				int found;
				switch (state) {
					case 0:
					// The start character is the byte from server.GetMaxLineLength(), read anew
					// for each chunk, so a change on the server applies from the next chunk.
					found = IndexOfByte(data, server.GetMaxLineLength(), pos);
					if (found != pos) {
						byte[] skipped = found < 0 ? StringHelper.yV(data, pos, data.Length - pos) : StringHelper.yV(data, pos, found - pos);
						server.NotifyError(base.GetName(), 671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringHelper.rP(skipped) + ").");
						server.LogInfo(base.GetName(), "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + StringHelper.rP(skipped) + ").");
						if (found < 0) {
							timeout = -1;
							return;
						}
					}
					server.LogVerbose(base.GetName(), "Received a start block character.");
					bytesReceived = 0;
					outputData.Clear();
					pendingBytes.Clear();
					pos = found;
					state = 1;
					break;
					case 1:
					if (pendingBytes.Length() + data.Length - pos < 4) {
						pendingBytes.AppendBytes(StringHelper.yV(data, pos, data.Length - pos));
						pos = data.Length;
					} else {
						if (pendingBytes.Length() > 0) {
							pendingBytes.AppendBytes(StringHelper.yV(data, pos, data.Length - pos));
							data = pendingBytes.GetBytes();
							pendingBytes.Clear();
							pos = 0;
						}
						byte[] frame = StringHelper.yV(data, pos, 4);
						if (StringHelper.Ox(frame, BuildAck())) {
							ackReceived = true;
							state = 0;
							server.NotifyFlagChanged(base.GetName(), true);
							pos = pos + 4;
						} else if (StringHelper.Ox(frame, BuildNak())) {
							nakReceived = true;
							state = 0;
							server.NotifyFlagChanged(base.GetName(), false);
							pos = pos + 4;
						} else {
							server.NotifyPeerGone(base.GetName());
							// In this class GetName() returns outputStream rather than the
							// connection name, so a file is opened only when no output stream is
							// set and a file name exists.
							if (GetName() == null && GetFileName().Length > 0) {
								fileStream = new FileWriteStream(GetFileName());
							}
							pos += 1;
							state = 2;
						}
					}
					break;
					case 2:
					// The end character comes from server.Stop(), and state 3 expects the EOL byte
					// from server.GetIdleTimeout(). BuildAck and BuildNak use the same server
					// values.
					found = IndexOfByte(data, server.Stop(), pos);
					int count = found < 0 ? data.Length - pos : found - pos;
					byte[] chunk = StringHelper.yV(data, pos, count);
					bytesReceived = bytesReceived + count;
					server.LogVerbose(base.GetName(), "Received " + count + " bytes of data.");
					server.NotifyDataReceived(base.GetName(), bytesReceived, chunk);
					WriteReceived(chunk, (found >= 0));
					if (found >= 0) {
						server.LogVerbose(base.GetName(), "Received an end block character.");
						state = 3;
					}
					pos = found >= 0 ? found + 1 : data.Length;
					break;
					case 3:
					bool[] committed = new bool[1] { true };
					if (data[pos] != server.GetIdleTimeout()) {
						server.NotifyError(base.GetName(), 671, "An EOL character was not received immediately after the end block character.");
						server.LogInfo(base.GetName(), "An EOL character was not received immediately after the end block character.");
						committed = new bool[1] { false };
					} else {
						server.LogVerbose(base.GetName(), "Received an EOL character.");
						pos += 1;
					}
					server.NotifyPeerReady(base.GetName());
					// Commit replies are sent only when server.GetAllowedClients() returns true.
					// The server receives committed through NotifyFlagArrayChanged before
					// committed[0] chooses the reply.
					if (server.GetAllowedClients()) {
						server.NotifyFlagArrayChanged(base.GetName(), committed);
						if (committed[0]) {
							server.LogInfo(base.GetName(), "MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
							cS(BuildAck());
						} else {
							server.LogInfo(base.GetName(), "MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
							cS(BuildNak());
						}
					}
					server.LogInfo(base.GetName(), "Received data successfully.");
					state = 0;
					break;
				}
			}
			if (state == 0) {
				timeout = -1;
			}
		}
		/// <summary>
		/// Uses the same order of preference as MllpReceiver: the stream from GetName(), then an
		/// open file, then OutputData. A failed file write closes the file and is rethrown.
		/// </summary>
		private void WriteReceived(byte[] data, bool lastChunk) {
			if (GetName() != null) {
				server.LogInfo(base.GetName(), "Writing received data to the output stream.");
				GetName().Write(data);
			} else {
				if (fileStream != null) {
					try {
						server.LogInfo(base.GetName(), "Writing received data to the output file \"" + GetFileName() + "\").");
						fileStream.Write(data);
					} catch (Exception ex) {
						try {
							fileStream.CloseStream();
						} catch (Exception ) {
						} finally { fileStream = null; }
						throw ex;
					} finally {
						if (lastChunk && fileStream != null) {
							try {
								fileStream.CloseStream();
							} catch (Exception ) {
							} finally { fileStream = null; }
						}
					}
				} else {
					server.LogInfo(base.GetName(), "Writing received data to OutputData.");
					outputData.AppendBytes(data);
				}
			}
		}
		/// <summary>
		/// This returns the parser to waiting for a start character and closes an open file. Any
		/// bytes still held in pendingBytes are kept.
		/// </summary>
		public void ResetState() {
			timeout = -1;
			bytesReceived = -1;
			state = 0;
			if (fileStream != null) {
				try {
					fileStream.CloseStream();
				} catch (Exception ) {
				} finally { fileStream = null; }
			}
		}
		/// <summary>
		/// After the base reply, an open file belonging to an unfinished block is closed with error
		/// 672, and state and the deadline stay as they were.
		/// </summary>
		public override void SendReply(int code, string description) {
			base.SendReply(code, description);
			if (state != 0) {
				if (fileStream != null) {
					server.NotifyError(base.GetName(), 672, "A network interruption forced the closure of the file stream.");
					try {
						fileStream.CloseStream();
					} catch (Exception ) {
					} finally { fileStream = null; }
				}
			}
		}
		public string GetFileName() {
			string result = fileName;
			return result;
		}
		public StreamWrapper GetName() {
			StreamWrapper result = outputStream;
			return result;
		}
		public long GetTimeout() {
			long result = timeout;
			return result;
		}
		/// <summary>
		/// The deadline is absolute milliseconds: 10 seconds at a clock of 5,000 gives 15,000.
		/// </summary>
		public void SetTimeout(long seconds) {
			timeout = IoUtil.UtcNowMillis() + seconds * 1000;
		}
		private int IndexOfByte(byte[] data, byte value, int start) {
			if (data == null || data.Length < 1 || start >= data.Length) {
				return -1;
			}
			int i; for (i = start; i < data.Length; i++) {
				if (data[i] == value) {
					return i;
				}
			}
			return -1;
		}
		private byte[] BuildAck() {
			// The second byte comes from server.GetConnections() for ACK and from
			// server.GetNakCode() for NAK. The other three bytes are the start, end and EOL values
			// also used by ProcessData.
			byte[] frame = new byte[4] { server.GetMaxLineLength(), server.GetConnections(), server.Stop(), server.GetIdleTimeout() };
			return frame;
		}
		private byte[] BuildNak() {
			byte[] frame = new byte[4] { server.GetMaxLineLength(), server.GetNakCode(), server.Stop(), server.GetIdleTimeout() };
			return frame;
		}
	}
}
