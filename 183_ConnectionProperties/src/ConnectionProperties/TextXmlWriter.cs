/*
 * Writes XML markup as text, sending the bytes to a file, to a caller's BodyStream, or to an
 * in-memory ByteBuffer when neither is set. Each public write method calls BeginAction with an
 * action code before emitting anything. BeginAction opens the output on first use, closes any
 * start tag still open, adjusts indentation depth and rejects calls that may not follow the
 * previous action. Open elements are held as ElementFrame objects on an ElementStack, and the
 * namespace mappings recorded on them are written as xmlns attributes when the start tag closes.
 * WriteEndDocument or Reset ends a run and clears this state.
 */
namespace ConnectionProperties {
	using System;
	using System.Data;

	internal sealed class TextXmlWriter : TimedConfigurableBase {
		private IMarkupSink sink;
		private string filePath = "";
		private string indentString = "\t";
		private string newLine = "\r\n";
		private BodyStream outputStream = null;
		/// <summary>
		/// The stream actually written to. BeginAction fills it lazily from filePath or
		/// outputStream; it is null before that and after CloseOutput.
		/// </summary>
		private BodyStream activeStream = null;
		private bool closeStream = true;
		/// <summary>
		/// Whether CloseOutput closes activeStream: true for a file the writer opened itself, and
		/// copied from closeStream for a caller's stream.
		/// </summary>
		private bool closeActiveStream = true;
		/// <summary>
		/// Receives the bytes whenever no stream is active; ThrowPendingErrors returns its
		/// contents.
		/// </summary>
		private ByteBuffer buffer = new ByteBuffer();
		private ElementStack elements = new ElementStack();
		/// <summary>
		/// Code of the previous BeginAction call: 1 start element, 2 end element, 3 attribute, 4
		/// text, 7 declaration, 8 raw, and 0 at the start. Values 1 and 3 mean a start tag is still
		/// open.
		/// </summary>
		private int lastAction = 0;
		private int depth = 0;
		private char quoteChar = '"';
		/// <summary>
		/// Set by WriteBytes. While it is false WriteIndent writes nothing, so the first markup
		/// does not begin with a line break.
		/// </summary>
		private bool hasOutput = false;

		public TextXmlWriter(Object owner, Object config) : base(config) {
			// owner becomes the target of NotifyStatus only if it implements IMarkupSink;
			// otherwise sink stays null and notifications are dropped.
			bool notSink = !(owner is IMarkupSink);
			if (!notSink) {
				this.sink = (IMarkupSink)owner;
			}
			// This calls the base class SetCharset, not the text-writing SetCharset declared
			// below.
			base.SetCharset("utf-8");
		}

		/// <summary>
		/// A file path and an output stream exclude each other: a non-empty path drops any stream
		/// set by SetOutput, and SetOutput does the reverse. A null path is stored as empty.
		/// </summary>
		public void SetFilePath(string path) {
			this.filePath = (path != null) ? path : "";
			bool empty = this.filePath.Length <= 0;
			if (!empty) {
				this.outputStream = null;
			}
		}

		public string GetSyncRoot() {
			string value = this.indentString;
			return value;
		}

		/// <summary>
		/// An empty indent string keeps the line breaks but writes no indentation.
		/// </summary>
		public void SetIndentString(string value) {
			this.indentString = (value != null) ? value : "";
		}

		public string GetCharsetMode() {
			string value = this.newLine;
			return value;
		}

		/// <summary>
		/// Sets the line break WriteIndent writes; an empty value puts all markup on one line.
		/// </summary>
		public void MeasureLength(string value) {
			this.newLine = (value != null) ? value : "";
		}

		public bool GetRecordFileName() {
			bool value = this.closeStream;
			return value;
		}

		/// <summary>
		/// Affects only a stream passed to SetOutput, because a file opened from filePath is closed
		/// in every case.
		/// </summary>
		public void SetUseMasterThread(bool value) {
			this.closeStream = value;
		}

		public char GetTimeoutValue() {
			char value = this.quoteChar;
			return value;
		}

		public void SetQuoteChar(char value) {
			this.quoteChar = value;
		}

		/// <summary>
		/// Returns what was written while no file or stream was active.
		/// </summary>
		public byte[] ThrowPendingErrors() {
			byte[] value = this.buffer.ToArray();
			return value;
		}

		/// <summary>
		/// Handles the CloseStream and QuoteChar settings and passes any other key to the base
		/// class. A name-only entry reads the current value back as text, for example "True" for
		/// CloseStream. An entry with a value sets the setting and returns an empty string.
		/// </summary>
		protected internal override string ApplyConfig(SettingEntry entry) {
			String result;
			bool notMatched = !entry.MatchesKey("CloseStream");
			if (!notMatched) {
				notMatched = !entry.IsNameOnly();
				if (!notMatched) {
					result = GetRecordFileName() + "";
				} else {
					SetUseMasterThread(entry.GetBool());
					result = "";
				}
			} else {
				notMatched = !entry.MatchesKey("QuoteChar");
				if (!notMatched) {
					notMatched = !entry.IsNameOnly();
					if (!notMatched) {
						result = GetTimeoutValue() + "";
					} else {
						// Only the first character of the value is used.
						SetQuoteChar(entry.GetValue()[0]);
						result = "";
					}
				} else {
					result = base.ApplyConfig(entry);
				}
			}
			return result;
		}

		/// <summary>
		/// Any PgpException from closing is discarded, so the rest of the state is still cleared.
		/// Unlike WriteEndDocument, this also empties the buffer.
		/// </summary>
		public void Reset() {
			try {
				this.CloseOutput();
			} catch (PgpException) {
			}
			this.buffer.Reset();
			this.elements.N();
			this.lastAction = 0;
			this.depth = 0;
			this.hasOutput = false;
		}

		/// <summary>
		/// Ends every open element, then closes the output, and resets element and depth state even
		/// if either step fails. The first exception caught is rethrown at the end. The buffer is
		/// kept, so ThrowPendingErrors still returns the document afterwards.
		/// </summary>
		public void WriteEndDocument() {
			PgpException error = null;
			try {
				while (this.elements.g() > 0) {
					this.WriteEndElement();
				}
			} catch (PgpException ex) {
				error = ex;
			}
			try {
				this.CloseOutput();
			} catch (PgpException ex) {
				if (error == null) {
					error = ex;
				}
			}
			this.elements.N();
			this.lastAction = 0;
			this.depth = 0;
			bool failed = error != null;
			if (failed) {
				throw error;
			}
		}

		/// <summary>
		/// Takes effect only at a BeginAction that finds no stream active yet.
		/// </summary>
		public void SetOutput(BodyStream stream) {
			this.outputStream = stream;
			bool hasStream = this.outputStream != null;
			if (hasStream) {
				this.filePath = "";
			}
		}

		/// <summary>
		/// BeginAction runs before the new frame is pushed, so it closes the parent's open start
		/// tag and indents at the parent's depth. Example: after "&lt;root", adding a child writes
		/// "&gt;", then newLine and one indent string (depth 1), then "&lt;child", and depth
		/// becomes 2.
		/// </summary>
		public void WriteStartElement(String name, String ns) {
			String[] localName = new String[1];
			String[] prefix = new String[1];

			this.SplitName(name, prefix, localName);
			this.BeginAction(1);
			ElementFrame frame = new ElementFrame(prefix[0], localName[0], ns);
			// This runs when elements.c() is true, which is the same test that makes BeginAction
			// take no frame.
			bool skip = !this.elements.c();
			if (!skip) {
				frame.a("", "").a(true);
			}
			this.elements.U(frame);

			// The element's own prefix is recorded on its frame only when FindNamespace returns
			// null. CloseStartTag later writes it as an xmlns attribute.
			skip = !(this.FindNamespace(prefix[0], ns, true) == null);
			if (!skip) {
				frame.a(prefix[0], ns);
			}
			// The start tag is left open so attributes can follow; a later action writes the
			// closing ">" or " />".
			this.Write("<" + name);
		}

		public void WriteEndElement() {
			// BeginAction needs the current frame to write the end tag, so the frame is removed
			// only afterwards.
			this.BeginAction(2);
			this.elements.U();
		}

		public void WriteElementString(String name, String ns, String text) {
			// If text is null or empty, no text action is taken, so the element closes as "<name
			// />".
			this.WriteStartElement(name, ns);
			this.SetCharset(text);
			this.WriteEndElement();
		}

		/// <summary>
		/// There are three cases. A name with the xml prefix is written directly. An xmlns
		/// declaration is not written but recorded on the current frame for CloseStartTag. Any
		/// other attribute is written, and its namespace is recorded if it has a prefix or a
		/// namespace.
		/// </summary>
		public void WriteAttributeString(String name, String ns, String value) {
			String[] localName = new String[1];
			String[] prefix = new String[1];
			this.SplitName(name, prefix, localName);
			this.BeginAction(3);
			bool skip = !this.IsReservedPrefix(prefix[0], localName[0]);
			if (!skip) {
				this.Write(" " + name + "=");
				this.WriteQuoted(value);
				return;
			}
			skip = !this.IsNamespaceDeclaration(prefix, localName);
			if (!skip) {
				skip = !(this.FindNamespace(localName[0], value, true) == null);
				if (!skip) {
					((ElementFrame)this.elements.x()).a(localName[0], value);
				}
				return;
			}
			this.Write(" " + name + "=");
			this.WriteQuoted(value);
			// With neither a prefix nor a namespace there is nothing to record. An unprefixed
			// attribute in a namespace takes the frame's r value as its prefix.
			skip = this.IsEmpty(prefix[0]) && this.IsEmpty(ns);
			if (!skip) {
				skip = !this.IsEmpty(prefix[0]);
				if (!skip) {
					prefix[0] = ((ElementFrame)this.elements.x()).r;
				}
				skip = !(this.FindNamespace(prefix[0], ns, false) == null);
				if (!skip) {
					((ElementFrame)this.elements.x()).a(prefix[0], ns);
				}
			}
		}

		/// <summary>
		/// Writes escaped character content; this is unrelated to the base class SetCharset called
		/// in the constructor.
		/// </summary>
		public void SetCharset(String text) {
			bool empty = text == null || !(text.Length > 0);
			if (!empty) {
				this.BeginAction(4);
				this.WriteText(text, true);
			}
		}

		/// <summary>
		/// Writes the text as given, without escaping.
		/// </summary>
		public void WriteRaw(String text) {
			bool empty = text == null || !(text.Length > 0);
			if (!empty) {
				this.BeginAction(8);
				this.WriteText(text, false);
			}
		}

		public void WriteStartDocument(String version, bool withEncoding, bool standalone) {
			this.BeginAction(7);
			this.Write("<?xml version=");
			this.WriteQuoted(version);
			bool skip = !withEncoding;
			if (!skip) {
				this.Write(" encoding=");
				// The encoding value comes from Config.T().
				this.WriteQuoted(this.Config.T());
			}
			skip = !standalone;
			if (!skip) {
				this.Write(" standalone=");
				this.WriteQuoted("yes");
			}
			this.Write("?>");
		}

		private bool IsEmpty(String value) {
			bool empty = value == null || value.Length == 0;
			return empty;
		}

		/// <summary>
		/// If a colon follows the first character, the name is split there through StringUtil.wt
		/// and StringUtil.DB, and both parts must pass IsValidName. A name without a colon is
		/// checked whole. A leading colon, as in ":b", leaves valid false and throws 402.
		/// </summary>
		private void SplitName(String name, String[] prefix, String[] localName) {
			prefix[0] = "";
			localName[0] = name;
			bool valid = false;
			int colon = name.IndexOf(':');
			bool noPrefix = colon <= 0;
			if (!noPrefix) {
				prefix[0] = StringUtil.wt(name, 0, colon);
				localName[0] = StringUtil.DB(name, colon + 1);
				valid = this.IsValidName(prefix[0]);
				valid = (valid && this.IsValidName(localName[0]));
			} else {
				noPrefix = colon >= 0;
				if (!noPrefix) {
					valid = this.IsValidName(localName[0]);
				}
			}
			noPrefix = valid;
			if (!noPrefix) {
				throw new PgpException(402, "Invalid XML name: \"" + name + "\".");
			}
		}

		/// <summary>
		/// An empty name is invalid. Otherwise the first character must pass SoapDocument.j and
		/// every later one SoapDocument.s.
		/// </summary>
		private bool IsValidName(String name) {
			int index;
			bool result;
			bool check = !(name.Length == 0);
			if (!check) {
				result = false;
			} else {
				check = SoapDocument.j(name[0]);
				if (!check) {
					result = false;
				} else {
					result = true;
					for (index = 1; index < name.Length; index++) {
						check = !SoapDocument.s(name[index]);
						if (check) {
							result = false;
							break;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Both "xmlns:p" and a bare "xmlns" count. For the bare form localName is set to empty, so
		/// the caller records the mapping under the empty prefix.
		/// </summary>
		private bool IsNamespaceDeclaration(String[] prefix, String[] localName) {
			bool result;
			bool check = !prefix[0].Equals("xmlns");
			if (!check) {
				result = true;
			} else {
				check = !(prefix[0].Length == 0 && localName[0].Equals("xmlns"));
				if (!check) {
					localName[0] = "";
					result = true;
				} else {
					result = false;
				}
			}
			return result;
		}

		private bool IsReservedPrefix(String prefix, String localName) {
			bool result = prefix.Equals("xml");
			return result;
		}

		/// <summary>
		/// Opens the output on the first action after a close. A file path is checked before
		/// outputStream, and with neither set, bytes go to the buffer. Each case then closes a
		/// start tag left open by action 1 or 3, or throws PgpException 401 when the action may not
		/// follow lastAction.
		/// </summary>
		private void BeginAction(int action) {
			bool check;
			bool hasStream = this.activeStream != null;
			if (!hasStream) {
				check = this.filePath.Length <= 0;
				if (!check) {
					try {
						// A file the writer opens itself is always closed by CloseOutput.
						this.activeStream = (BodyStream)(System.IO.Stream)new StreamWrapper((System.IO.Stream)(BodyStream)new FileOutputSink(this.filePath));
						this.closeActiveStream = true;
						this.hasOutput = false;
					} catch (System.IO.IOException) {
						string message = "Cannot open file \"" + this.filePath + "\".";
						throw new PgpException(306, message);
					}
				} else {
					check = this.outputStream == null;
					if (!check) {
						this.activeStream = this.outputStream;
						this.closeActiveStream = this.closeStream;
						this.hasOutput = false;
					}
				}
			}
			// frame is null when elements.c() is true; case 8 tests for null before using it.
			ElementFrame frame = !this.elements.c() ? ((ElementFrame)this.elements.x()) : null;
			switch (action) {
			case 1:
				check = this.lastAction != 1 && this.lastAction != 3;
				if (!check) {
					this.CloseStartTag(false);
				}
				this.WriteIndent();
				this.depth++;
				break;
			case 2:
				check = !this.elements.c();
				if (!check) {
					throw new PgpException(401, "No elements are currently open.");
				}
				check = this.lastAction != 1 && this.lastAction != 3;
				if (!check) {
					// Nothing was written after the start tag, so the element is closed as " />"
					// instead of with a separate end tag.
					this.CloseStartTag(true);
					this.depth--;
				} else {
					// depth drops before the indent so the end tag lines up with its start tag.
					this.depth--;
					this.WriteIndent();
					this.Write("</" + frame.F() + ">");
				}
				break;
			case 4:
				check = !this.elements.c();
				if (!check) {
					throw new PgpException(401, "Can't write content text here.");
				}
				check = this.lastAction != 1 && this.lastAction != 3;
				if (!check) {
					this.CloseStartTag(false);
				}
				// Setting B stops WriteIndent from adding whitespace inside this element, where it
				// would become part of the element's text.
				frame.B = true;
				break;
			case 3:
				// Attributes are accepted only while a start tag is still open.
				check = this.lastAction == 1 || this.lastAction == 3;
				if (!check) {
					throw new PgpException(401, "Attributes cannot be written at this time.");
				}
				break;
			case 5:
				check = this.lastAction != 1 && this.lastAction != 3;
				if (!check) {
					this.CloseStartTag(false);
				}
				this.WriteIndent();
				break;
			case 6:
				check = this.lastAction != 1 && this.lastAction != 3;
				if (!check) {
					this.CloseStartTag(false);
				}
				frame.B = true;
				break;
			case 7:
				// A declaration may come only first or right after an end element.
				check = this.lastAction == 0 || this.lastAction == 2;
				if (!check) {
					throw new PgpException(401, "Cannot write an XML declaration at this time.");
				}
				break;
			case 8:
				check = this.lastAction != 1 && this.lastAction != 3;
				if (!check) {
					this.CloseStartTag(false);
				}
				check = frame == null;
				if (!check) {
					frame.B = true;
				}
				break;
			}
			this.lastAction = action;
		}

		/// <summary>
		/// Writes each frame.k entry whose y() returns false as xmlns or xmlns:prefix, calling
		/// a(true) on it first, and then ends the tag.
		/// </summary>
		private void CloseStartTag(bool selfClose) {
			ElementFrame frame = (ElementFrame)this.elements.x();
			for (int index = 0; index < frame.k.Count; index++) {
				XmlAttribute entry = (XmlAttribute)frame.k[index];
				bool written = entry.y();
				if (!written) {
					entry.a(true);
					this.Write(" xmlns");
					bool noPrefix = entry.R().Length <= 0;
					if (!noPrefix) {
						this.Write(":" + entry.R());
					}
					this.Write("=");
					this.WriteQuoted(entry.U());
				}
			}
			this.Write(selfClose ? " />" : ">");
		}

		/// <summary>
		/// Walks the frames from elements.i(0) up to g(). The first frame with an entry for the
		/// prefix decides the result. A matching namespace returns that entry. A different
		/// namespace returns null, except at level 0 for an attribute, where PgpException 401 is
		/// thrown. A null result tells the caller to record the mapping.
		/// </summary>
		private XmlAttribute FindNamespace(String prefix, String ns, bool forElement) {
			for (int level = 0; level < this.elements.g(); level++) {
				ElementFrame frame = (ElementFrame)this.elements.i(level);
				XmlAttribute entry = frame.F(prefix);
				bool notFound = entry == null;
				if (!notFound) {
					bool differs = !entry.M(ns);
					if (!differs) {
						return entry;
					}
					if (level != 0 || forElement) {
						return null;
					}
					string[] parts = new string[] {
						"The prefix \"",
						prefix,
						"\" cannot be mapped to namespace \"",
						ns,
						"\" because it has already been mapped to \"",
						entry.U(),
						"\"."
					};
					string message = string.Concat(parts);
					throw new PgpException(401, message);
				}
			}
			return null;
		}

		/// <summary>
		/// Writes nothing before any output and nothing inside an element whose B flag is set.
		/// Otherwise it writes newLine followed by depth copies of indentString.
		/// </summary>
		private void WriteIndent() {
			bool written = this.hasOutput;
			if (!written) {
				return;
			}
			bool empty = this.elements.c();
			if (!empty) {
				ElementFrame frame = (ElementFrame)this.elements.x();
				if (frame.B) {
					return;
				}
			}
			bool skip = this.newLine.Length <= 0;
			if (!skip) {
				this.Write(this.newLine);
			}
			skip = this.indentString.Length <= 0;
			if (!skip) {
				for (int level = 0; level < this.depth; level++) {
					this.Write(this.indentString);
				}
			}
		}

		private void WriteQuoted(String value) {
			// Escape replaces both quote characters, so the value cannot close the attribute early
			// whether quoteChar is ' or ".
			this.Write(this.quoteChar + this.Escape(value) + this.quoteChar);
		}

		private void Write(String text) {
			this.WriteText(text, false);
		}

		private void WriteText(String text, bool escape) {
			// Empty text writes nothing and so leaves hasOutput unchanged.
			bool empty = text == null || !(text.Length > 0);
			if (!empty) {
				String output = escape ? this.Escape(text) : text;
				this.WriteBytes(this.Config.a(output));
			}
		}

		/// <summary>
		/// An IOException from the stream is rethrown wrapped in PgpException.
		/// </summary>
		private void WriteBytes(byte[] data) {
			this.hasOutput = true;
			bool hasStream = this.activeStream != null;
			if (!hasStream) {
				this.buffer.Append(data);
				return;
			}
			try {
				this.activeStream.pY(data, 0, data.Length);
			} catch (System.IO.IOException ex) {
				throw new PgpException(ex);
			}
		}

		/// <summary>
		/// Both stream fields are cleared even if closing fails, and the error is thrown only
		/// afterwards. The next action therefore opens output afresh, and a stream from SetOutput
		/// has to be set again.
		/// </summary>
		private void CloseOutput() {
			bool close = this.closeActiveStream && this.activeStream != null;
			System.IO.IOException closeError = null;
			if (close) {
				try {
					this.activeStream.Yml();
				} catch (System.IO.IOException ex) {
					closeError = ex;
				}
			}
			this.outputStream = (this.activeStream = null);
			this.hasOutput = false;
			if (closeError != null) {
				throw new PgpException(closeError);
			}
		}

		private String Escape(String text) {
			// Ampersand must be replaced first; otherwise the "&" in entities produced by the
			// later replacements would itself be escaped again, e.g. "<" would become "&amp;lt;".
			text = text.Replace("&", "&amp;");
			text = text.Replace("<", "&lt;");
			text = text.Replace(">", "&gt;");
			text = text.Replace("\"", "&quot;");
			text = text.Replace("'", "&apos;");
			String result = text;
			return result;
		}

		public override void NotifyStatus(int code, string message) {
			// Forwards the notification to the sink passed to the constructor, if there is one.
			bool hasSink = this.sink != null;
			if (hasSink) {
				this.sink.t(code, message);
			}
		}
	}
}
