/*
 * Parses EDI input character by character through an EdiTokenizer that calls back into the On*
 * handlers below. Depending on the parse state, these handlers either build a tree of interchange,
 * group, transaction and segment nodes, or keep only the last segment for streaming. While
 * building, they track which envelopes are open and forward each event to an optional IEdiListener
 * and, during GenerateAck, to an acknowledgment generator. After a parse, callers navigate the
 * tree with path strings and read the current node's name, tag, elements and code. Configuration
 * reaches the class as named properties through HandleProperty.
 */
namespace QueryRewriting
{
	internal class EdiDocument : EdiHandlerBase, IEdiSegmentHandler
	{
		/// <summary>
		/// Clears configuration as well as parse state: encoding falls back to "ASCII",
		/// delimiter-change checking is switched back on, and all input sources are dropped, so
		/// ParseInput has nothing but an empty inputText to parse until new input is set.
		/// </summary>
		private void ResetAll()
		{
			parseState = 0;
			useSchemaId = false;
			preserveWhitespace = false;
			allowShortIsa = false;
			isaDelimiter = "";
			inputStream = null;
			this.inputText = "";
			inputData = "";
			this.encoding = "ASCII";
			changeDelimiterCheck = true;
			this.ResetParseState();
		}

		/// <summary>
		/// Called at the start of ParseFile and ParseStream, but not ParseText. It clears the
		/// envelope bits, every tree pointer and the character count.
		/// </summary>
		private void ResetParseState()
		{
			this.charCount = 0L;
			this.busy = false;
			envelopeState = 0;
			lastSegment = null;
			this.currentNode = null;
			rootNode = null;
			buildNode = null;
			// The stored allowShortIsa and isaDelimiter are pushed to the tokenizer again after
			// E() on every reset. This is why SetAllowShortIsa and SetIsaDelimiter also keep the
			// values in fields.
			tokenizer.E();
			currentXPath = "";
			tokenizer.D(allowShortIsa);
			tokenizer.A(isaDelimiter);
		}

		/// <summary>
		/// The preserveWhitespace field reaches the syntax object only here, and only when Vpp() of
		/// that syntax returns 2. A value set later through the PreserveWhitespace property takes
		/// effect the next time Initialize runs.
		/// </summary>
		public override void Initialize(int mode)
		{
			base.Initialize(mode);
			EdiSyntax syntax = Vpn();
			if (syntax.Vpp() == 2)
			{
				EdiFormatOptions options = (EdiFormatOptions)syntax;
				options.L(preserveWhitespace);
			}
			tokenizer.W(Vpn());
		}

		public string GetEncoding()
		{
			string result = this.encoding;
			return result;
		}

		public void SetEncoding(string encodingName)
		{
			this.encoding = encodingName;
		}

		public int GetParseState()
		{
			int result = parseState;
			return result;
		}

		/// <summary>
		/// Valid states are 0 to 3. Any other value is clamped to 3, the state in which BuildsTree
		/// is false and no tree is built. For example, SetParseState(-1) ends with parseState 3.
		/// </summary>
		public void SetParseState(int state)
		{
			parseState = state;
			if (!(parseState >= 0 && parseState <= 3))
			{
				parseState = 3;
			}
		}

		public long GetCharCount()
		{
			long result = this.charCount;
			return result;
		}

		public string GetInputText()
		{
			string result = this.inputText;
			return result;
		}

		public void SetInputText(string text)
		{
			this.inputText = text;
		}

		public string GetInputData()
		{
			string result = inputData;
			return result;
		}

		public void SetInputData(string data)
		{
			inputData = data;
		}

		private bool GetResolveOnSet()
		{
			bool result = resolveOnSet;
			return result;
		}

		public void SetResolveOnSet(bool value)
		{
			resolveOnSet = value;
		}

		public string GetBufferedText()
		{
			string result = tokenizer.j();
			return result;
		}

		/// <summary>
		/// Returns an empty string rather than failing when no tokenizer exists.
		/// </summary>
		public string GetSegmentIdxPath()
		{
			string result;
			if (tokenizer == null)
			{
				result = "";
			}
			else
			{
				result = tokenizer.gM();
			}
			return result;
		}

		/// <summary>
		/// Climbs from the current node along j() links, the same links the Move* helpers use to
		/// climb, until it reaches a node with VUZ() 5. That is the kind OnTransactionStart
		/// creates. It returns syntax.Vlg of that node's segment, which is the value reported as
		/// the code at transaction start. Without a current node, or with no such ancestor, the
		/// result is empty.
		/// </summary>
		public string GetCurrentElementValue()
		{
			if (this.currentNode != null)
			{
				EdiSyntax syntax = Vpn();
				for (EdiTreeNode node = this.currentNode; node != null; node = node.j())
				{
					if (node.VUZ() == 5)
					{
						string value = syntax.Vlg(node.VpT());
						return value;
					}
				}
			}
			string result = "";
			return result;
		}

		/// <summary>
		/// The current tree node wins. The last parsed segment is used only when no tree is being
		/// built (parse state 3), so a tree-mode parse with nothing selected yields an empty name.
		/// </summary>
		public string GetCurrentName()
		{
			string result;
			if (this.currentNode != null)
			{
				result = this.currentNode.VUX();
			}
			else
			{
				if (!BuildsTree() && lastSegment != null)
				{
					result = lastSegment.q();
				}
				else
				{
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Returns 0 both when nothing is selected and when the selected node carries no segment,
		/// as the root does.
		/// </summary>
		public int GetCurrentIndex()
		{
			if (this.currentNode != null)
			{
				EdiSegment segment = this.currentNode.VpT();
				if (segment != null)
				{
					int result = segment.L();
					return result;
				}
			}
			else
			{
				if (!BuildsTree() && lastSegment != null)
				{
					int result = lastSegment.L();
					return result;
				}
			}
			return 0;
		}

		public string GetCurrentTag()
		{
			string result;
			if (this.currentNode != null)
			{
				result = this.currentNode.VUH();
			}
			else
			{
				if (!BuildsTree() && lastSegment != null)
				{
					result = lastSegment.o();
				}
				else
				{
					result = "";
				}
			}
			return result;
		}

		public int GetCurrentDepth()
		{
			int result;
			if (this.currentNode != null)
			{
				result = this.currentNode.VUm();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Tree nodes are mapped by GetNodeCode and streamed segments by GetSegmentCode, so the two
		/// modes can report different numbers for the same segment.
		/// </summary>
		public int GetCurrentCode()
		{
			int result;
			if (this.currentNode != null)
			{
				result = this.GetNodeCode(this.currentNode);
			}
			else
			{
				if (!BuildsTree() && lastSegment != null)
				{
					result = this.GetSegmentCode(lastSegment);
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}

		public string GetCurrentXPath()
		{
			string result = currentXPath;
			return result;
		}

		/// <summary>
		/// Null, empty and "." are accepted silently. Any other path must resolve, and on success
		/// it also moves the current node. If it does not resolve, 1012 is thrown. With no tree,
		/// SelectPath itself throws 1013.
		/// </summary>
		public void ValidateXPath(string xpath)
		{
			if (!(((xpath != null) && (xpath.Length != 0)) && (!xpath.Equals("."))))
			{
				return;
			}
			if (!this.SelectPath(xpath))
			{
				throw new As4Exception(1012, "Invalid XPath.");
			}
		}

		/// <summary>
		/// When no segment is available, the shared static EmptyElements instance is returned, so
		/// every caller in that case receives the same list object. Each element is re-flagged with
		/// the current useSchemaId on every call, so toggling UseSchemaId affects lists that have
		/// already been fetched.
		/// </summary>
		public AssertionList GetSegmentElements()
		{
			AssertionList elements = null;
			if (GetCurrentSegment() != null)
			{
				elements = GetCurrentSegment().j();
			}
			else
			{
				if (!BuildsTree() && lastSegment != null)
				{
					elements = lastSegment.j();
				}
			}
			if (elements == null)
			{
				elements = EmptyElements;
			}
			for (int index = 0; index < elements.Count; index++)
			{
				((EdiElement)elements[index]).VyS(useSchemaId);
			}
			return elements;
		}

		/// <summary>
		/// Checks run innermost first: leftover buffered text, then an open transaction (bit 4), an
		/// open group (bit 2) and finally an open interchange (bit 1). Only the first problem found
		/// is reported.
		/// </summary>
		public void ValidateEnvelopeClosed()
		{
			EnsureNotBusy();
			string remaining = tokenizer.j().Trim();
			if (remaining.Length > 0)
			{
				throw new As4Exception(1014, "Invalid input: Document contains incomplete segments.");
			}
			if ((envelopeState & 4) != 0)
			{
				throw new As4Exception(1015, "Invalid input: Document contains an open transaction set.");
			}
			if ((envelopeState & 2) != 0)
			{
				throw new As4Exception(1015, "Invalid input: Document contains an open functional group.");
			}
			if ((envelopeState & 1) != 0)
			{
				throw new As4Exception(1015, "Invalid input: Document contains an open interchange.");
			}
		}

		public void SetInputStream(CipherStream stream)
		{
			inputStream = stream;
		}

		/// <summary>
		/// The sources are tried in this order: a set stream, then a non-empty inputData treated as
		/// a file path, then inputText. Setting a stream therefore hides any path or text until
		/// Reset clears it.
		/// </summary>
		public void ParseInput()
		{
			if (inputStream != null)
			{
				ParseStream(inputStream);
			}
			else if ((inputData != null) && (inputData.Length > 0))
			{
				this.ParseFile(inputData);
			}
			else
			{
				this.ParseText(this.inputText);
			}
		}

		public void Reset()
		{
			ResetAll();
		}

		/// <summary>
		/// Unlike SelectPath, this returns false instead of throwing when there is no tree, and
		/// also for null, "" or "." as judged by EdiStrings.i.
		/// </summary>
		public bool TrySelectPath(string xpath)
		{
			if (((xpath == null) || (EdiStrings.i(xpath, "") || EdiStrings.i(xpath, "."))) || (rootNode == null))
			{
				return false;
			}
			return this.SelectPath(xpath);
		}

		public bool PathExists(string xpath)
		{
			bool result = this.HasPath(xpath);
			return result;
		}

		/// <summary>
		/// The root node itself is not printed. Its children are visited starting at VUa() and
		/// following x(), and each is formatted from depth 0.
		/// </summary>
		public string GetDocumentXml()
		{
			string xml = "";
			if (rootNode != null)
			{
				EdiTreeNode child;
				for (child = rootNode.VUa(); child != null; child = child.x())
				{
					xml += this.FormatNode(child, 0);
				}
			}
			return xml;
		}

		/// <summary>
		/// ackType is checked against VUa() before any parsing: TA1, 997 and 999 require 0, and
		/// both CONTRL variants require 1. Any other name throws 202. During ParseInput the On*
		/// handlers feed the generator created here. The finally block clears it, so later parses
		/// do not report to a stale generator even if parsing throws.
		/// </summary>
		public string GenerateAck(string ackType)
		{
			if (ackType.Equals("TA1"))
			{
				if (VUa() != 0)
				{
					throw new As4Exception(202, "TA1 only can be generated for X12");
				}
			}
			else if (ackType.Equals("997") || ackType.Equals("999"))
			{
				if (VUa() != 0)
				{
					throw new As4Exception(202, "997 or 999 only can be generated for X12");
				}
			}
			else if (ackType.Equals("CONTRL_Technical") || ackType.Equals("CONTRL_Functional"))
			{
				if (VUa() != 1)
				{
					throw new As4Exception(202, "CONTRL(Technical or Functional) only can be generated for EDIFACT");
				}
			}
			else
			{
				throw new As4Exception(202, "Unsupported ackType value \"" + ackType + "\"");
			}
			this.ackGenerator = new EdiAckGenerator(Vpn());
			string result;
			try
			{
				ParseInput();
				if (ackType.Equals("TA1"))
				{
					result = this.ackGenerator.M();
					return result;
				}
				if (ackType.Equals("997"))
				{
					result = this.ackGenerator.t();
					return result;
				}
				if (ackType.Equals("999"))
				{
					result = this.ackGenerator.D();
					return result;
				}
				if (ackType.Equals("CONTRL_Technical"))
				{
					result = this.ackGenerator.i();
					return result;
				}
				if (ackType.Equals("CONTRL_Functional"))
				{
					result = this.ackGenerator.G();
					return result;
				}
				result = "";
			}
			finally
			{
				this.ackGenerator = null;
			}
			return result;
		}

		/// <summary>
		/// Each branch matches a property name with k(name). When q() is true, the branch returns
		/// the current value, with booleans rendered as "True" or "False". Otherwise it applies the
		/// new value and falls through to return "". A name that matches none of the branches is
		/// passed to the base class.
		/// </summary>
		protected internal override string HandleProperty(ConfigReader2 property)
		{
			if (property.k("Encoding"))
			{
				if (property.q())
				{
					return this.GetEncoding();
				}
				this.SetEncoding(property.k());
			}
			else if (property.k("CrossFieldValidationEnabled"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {GetCrossFieldValidationEnabled()});
				}
				this.SetCrossFieldValidationEnabled(property.W());
			}
			else if (property.k("FieldDatatypeValidationEnabled"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {GetFieldDatatypeValidationEnabled()});
				}
				this.SetFieldDatatypeValidationEnabled(property.W());
			}
			else if (property.k("ResolveXPathOnSet"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {GetResolveOnSet()});
				}
				this.SetResolveOnSet(property.W());
			}
			else if (property.k("ElementDelimiter"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {GetElementDelimiter()});
				}
				this.SetElementDelimiter(this.v(property));
			}
			else if (property.k("SegmentDelimiter"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {GetSegmentDelimiter()});
				}
				this.SetSegmentDelimiter(this.v(property));
			}
			else if (property.k("ComponentDelimiter"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {GetComponentDelimiter()});
				}
				SetComponentDelimiter(this.v(property));
			}
			else if (property.k("ChangeDelimiterCheck"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {changeDelimiterCheck});
				}
				changeDelimiterCheck = property.W();
			}
			else if (property.k("ReleaseChar"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {GetReleaseChar()});
				}
				SetReleaseChar(this.v(property));
			}
			else if (property.k("ConvertToXML"))
			{
				if (property.q())
				{
					return "";
				}
				return ConvertToXml(property.P());
			}
			else if (property.k("HasXPath") && !property.q())
			{
				return string.Concat(new object[] {this.HasPath(property.k())});
			}
			else if ((property.k("PrintXElements") || property.k("PrintXML")) && property.q())
			{
				return GetDocumentXml();
			}
			else if (property.k("AllowShortISA"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {GetAllowShortIsa()});
				}
				SetAllowShortIsa(property.W());
			}
			else if (property.k("ISADelimiter"))
			{
				if (property.q())
				{
					return GetIsaDelimiter() ?? "";
				}
				SetIsaDelimiter(property.k());
			}
			else if (property.k("AllowTrailingSeparator"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {GetAllowTrailingSeparator()});
				}
				this.SetAllowTrailingSeparator(property.W());
			}
			else if (property.k("UseSchemaId"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {useSchemaId});
				}
				useSchemaId = property.W();
			}
			else if (property.k("PreserveWhitespace"))
			{
				if (property.q())
				{
					return string.Concat(new object[] {preserveWhitespace});
				}
				preserveWhitespace = property.W();
			}
			else if (property.k("ExtraData") && property.q())
			{
				return GetBufferedText();
			}
			else if (property.k("SegmentIdxPath") && property.q())
			{
				return GetSegmentIdxPath();
			}
			else
			{
				return base.HandleProperty(property);
			}
			return "";
		}

		/// <summary>
		/// Feeds the text to the tokenizer without resetting state first, so repeated calls
		/// continue the same document and charCount keeps growing. The busy flag makes any parse
		/// call that arrives while this loop runs throw 1100.
		/// </summary>
		protected internal void ParseText(string text)
		{
			EnsureNotBusy();
			this.busy = true;
			try
			{
				int length = text.Length;
				for (int index = 0; index < length; index++)
				{
					tokenizer.gE(text[index]);
					this.charCount++;
				}
			}
			finally
			{
				this.busy = false;
			}
		}

		/// <summary>
		/// Order matters here. The state is reset and busy is set before reading, and
		/// tokenizer.gt() runs before the first character. The file is read in blocks of up to
		/// 10000 characters, with VVl(0) called after each block, and tokenizer.gq() runs after the
		/// last one. An IOException becomes As4Exception 303, and errors while closing the reader
		/// are ignored.
		/// </summary>
		protected internal void ParseFile(string path)
		{
			CipherStream stream = null;
			System.IO.TextReader reader = null;
			EnsureNotBusy();
			this.ResetParseState();
			this.busy = true;
			try
			{
				stream = new FileReaderStream(path);
				reader = DictionaryHelper.B(stream, this.encoding);
				char[] buffer = new char[10000];
				int count;
				tokenizer.gt();
				while (((count = reader.Read(buffer, 0, 10000)) > 0))
				{
					for (int index = 0; index < count; index++)
					{
						this.charCount++;
						tokenizer.gE(buffer[index]);
					}
					VVl(0);
				}
				tokenizer.gq();
				// In tree mode, selecting "/" makes the root the current node. If no interchange
				// ever started, rootNode is still null and SelectPath throws 1013.
				if (BuildsTree())
				{
					this.ValidateXPath("/");
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new As4Exception(ex, 303, "Could not parse EDI file: " + As4Exception.t(ex));
			}
			finally
			{
				this.busy = false;
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Follows the same sequence as ParseFile, but decodes the caller's stream with
		/// System.Text.Encoding.GetEncoding(encoding). An unknown encoding name therefore fails
		/// here rather than during reading.
		/// </summary>
		public void ParseStream(CipherStream stream)
		{
			EnsureNotBusy();
			this.ResetParseState();
			this.busy = true;
			System.IO.StreamReader reader = null;
			try
			{
				reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(this.encoding));
				char[] buffer = new char[10000];
				int count;
				tokenizer.gt();
				while (((count = reader.Read(buffer, 0, buffer.Length)) > 0))
				{
					for (int index = 0; index < count; index++)
					{
						this.charCount++;
						tokenizer.gE(buffer[index]);
					}
					VVl(0);
				}
				tokenizer.gq();
				if (BuildsTree())
				{
					this.ValidateXPath("/");
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new As4Exception(ex, 303, As4Exception.t(ex));
			}
			finally
			{
				this.busy = false;
			}
		}

		private char GetComponentDelimiter()
		{
			char result = Vpp().s();
			return result;
		}

		/// <summary>
		/// While changeDelimiterCheck is on, a delimiter can be changed only after interchange bit
		/// 1 of envelopeState is set, meaning after OnInterchangeStart and before the matching
		/// OnInterchangeEnd. The other three setters apply the same rule.
		/// </summary>
		private void SetComponentDelimiter(char delimiter)
		{
			if (changeDelimiterCheck && ((envelopeState & 1) == 0))
			{
				throw new As4Exception(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}
			Vpp().v(delimiter);
		}

		private char GetElementDelimiter()
		{
			char result = Vpp().W();
			return result;
		}

		private void SetElementDelimiter(char delimiter)
		{
			if (changeDelimiterCheck && ((envelopeState & 1) == 0))
			{
				throw new As4Exception(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}
			Vpp().u(delimiter);
		}

		private char GetSegmentDelimiter()
		{
			char result = Vpp().k();
			return result;
		}

		private void SetSegmentDelimiter(char delimiter)
		{
			if (changeDelimiterCheck && ((envelopeState & 1) == 0))
			{
				throw new As4Exception(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}
			Vpp().L(delimiter);
		}

		private char GetReleaseChar()
		{
			char result = Vpp().L();
			return result;
		}

		private void SetReleaseChar(char releaseChar)
		{
			if (changeDelimiterCheck && ((envelopeState & 1) == 0))
			{
				throw new As4Exception(1100, "Cannot change delimiter before the 'StartInterchange' event is fired.");
			}
			Vpp().r(releaseChar);
		}

		/// <summary>
		/// Follows the same precedence as the GetCurrent* readers: the selected node's segment
		/// first, then the last segment only when no tree is built. Otherwise the result is null.
		/// </summary>
		protected internal EdiSegment GetCurrentSegment()
		{
			EdiSegment result;
			if (this.currentNode != null)
			{
				result = this.currentNode.VpT();
			}
			else
			{
				if (!BuildsTree() && (lastSegment != null))
				{
					result = lastSegment;
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		public bool GetCrossFieldValidationEnabled()
		{
			bool result = tokenizer.W();
			return result;
		}

		public void SetCrossFieldValidationEnabled(bool enabled)
		{
			tokenizer.t(enabled);
		}

		private bool GetFieldDatatypeValidationEnabled()
		{
			bool result = tokenizer.L();
			return result;
		}

		protected internal void SetFieldDatatypeValidationEnabled(bool enabled)
		{
			tokenizer.M(enabled);
		}

		private bool GetAllowTrailingSeparator()
		{
			bool result = tokenizer.Y();
			return result;
		}

		protected internal void SetAllowTrailingSeparator(bool allowed)
		{
			tokenizer.B(allowed);
		}

		private bool GetAllowShortIsa()
		{
			bool result = tokenizer.r();
			return result;
		}

		/// <summary>
		/// Stored in a field as well so that ResetParseState can push it back to the tokenizer
		/// after every reset.
		/// </summary>
		protected internal void SetAllowShortIsa(bool allowed)
		{
			this.allowShortIsa = allowed;
			tokenizer.D(allowed);
		}

		private string GetIsaDelimiter()
		{
			string result = tokenizer.h();
			return result;
		}

		private void SetIsaDelimiter(string delimiter)
		{
			isaDelimiter = delimiter;
			tokenizer.A(delimiter);
		}

		/// <summary>
		/// When a node is found, it becomes current, r() is called on its segment, and currentXPath
		/// records either the caller's string or, with resolveOnSet, node.F(). When nothing is
		/// found, the current node and path are left unchanged and the result is false.
		/// </summary>
		private bool SelectPath(string xpath)
		{
			if (((xpath != null) && (xpath.Length != 0)) && (!xpath.Equals(".")))
			{
				if (rootNode == null)
				{
					throw new As4Exception(1013, "DOM tree unavailable (set BuildDOM and reparse).");
				}
				EdiTreeNode node = this.FindNode(xpath);
				if (node != null)
				{
					this.currentNode = node;
					EdiSegment segment = this.currentNode.VpT();
					if (segment != null)
					{
						segment.r();
					}
					currentXPath = xpath;
					if (resolveOnSet)
					{
						currentXPath = node.F();
					}
				}
				return node != null;
			}
			return false;
		}

		/// <summary>
		/// Performs the same lookup as SelectPath without moving the current node.
		/// </summary>
		private bool HasPath(string xpath)
		{
			if (((xpath != null) && (xpath.Length != 0)) && (!xpath.Equals(".")))
			{
				if (rootNode == null)
				{
					throw new As4Exception(1013, "DOM tree unavailable (set BuildDOM and reparse).");
				}
				return this.FindNode(xpath) != null;
			}
			return false;
		}

		/// <summary>
		/// Maps parse state 2 to 1 and every other state to 0. The result is the position argument
		/// passed to Jp when group and transaction nodes are attached.
		/// </summary>
		private int GetChildPosition()
		{
			int result;
			switch (GetParseState())
			{
			case 0:
			case 1:
				result = 0;
				break;
			case 2:
				result = 1;
				break;
			default:
				result = 0;
				break;
			}
			return result;
		}

		/// <summary>
		/// Maps parse states 1 and 2 to 1 and every other state to 0. The result is the position
		/// argument passed to Jp when an interchange node is attached to the root.
		/// </summary>
		private int GetRootPosition()
		{
			int result;
			switch (GetParseState())
			{
			case 0:
				result = 0;
				break;
			case 1:
			case 2:
				result = 1;
				break;
			default:
				result = 0;
				break;
			}
			return result;
		}

		private bool BuildsTree()
		{
			bool result = !(GetParseState() == 3);
			return result;
		}

		/// <summary>
		/// Climbs j() links until it reaches a node of kind 3, the kind OnInterchangeStart creates.
		/// If no such node exists, buildNode ends up null.
		/// </summary>
		private void MoveToInterchangeNode()
		{
			while (buildNode != null)
			{
				if (buildNode.VUZ() == 3)
				{
					return;
				}
				buildNode = buildNode.j();
			}
		}

		private void MoveToTransactionNode()
		{
			while (buildNode != null)
			{
				if (buildNode.VUZ() == 5)
				{
					return;
				}
				buildNode = buildNode.j();
			}
		}

		private void MoveToGroupNode()
		{
			while (buildNode != null)
			{
				if (buildNode.VUZ() == 4)
				{
					return;
				}
				buildNode = buildNode.j();
			}
		}

		/// <summary>
		/// Reads the first element with EdiStrings.t, giving 0 when the segment has no elements.
		/// The value is reported as the count on group and transaction end.
		/// </summary>
		private int GetFirstElementCount(EdiSegment segment)
		{
			if (segment.F() > 0)
			{
				EdiElement element = segment.o(0);
				return EdiStrings.t(element.u());
			}
			return 0;
		}

		/// <summary>
		/// An absolute path is prefixed with "root", so "/A/B" becomes "root/A/B", and the search
		/// starts at rootNode. A relative path starts from the current node, or from the root when
		/// nothing is selected. The result is null when there is no start node or when the
		/// splitter's VlT() check fails.
		/// </summary>
		private EdiTreeNode FindNode(string xpath)
		{
			bool absolute = false;
			if (xpath.StartsWith("/", System.StringComparison.Ordinal))
			{
				absolute = true;
				xpath = "root" + xpath;
			}
			EdiTreeNode start = null;
			if (absolute || (this.currentNode == null))
			{
				start = rootNode;
			}
			else
			{
				start = this.currentNode;
			}
			LineReader parts = new LineReader(xpath, "/");
			parts.t(true);
			if (parts.VlT() && (start != null))
			{
				start = start.C(parts, absolute);
			}
			else
			{
				start = null;
			}
			EdiTreeNode result = start;
			return result;
		}

		private void EnsureNotBusy()
		{
			if (this.busy)
			{
				throw new As4Exception(1100, "Component is busy.");
			}
		}

		/// <summary>
		/// Maps the node kinds created by the On* handlers: 1 gives 7, 3 gives 1, 4 gives 2, 5
		/// gives 3 and 2 gives 8. The root, kind 6, and any other kind give 0.
		/// </summary>
		private int GetNodeCode(EdiTreeNode node)
		{
			if (node.VUZ() == 1)
			{
				return 7;
			}
			if (node.VUZ() == 3)
			{
				return 1;
			}
			if (node.VUZ() == 4)
			{
				return 2;
			}
			if (node.VUZ() == 5)
			{
				return 3;
			}
			if (node.VUZ() == 2)
			{
				return 8;
			}
			return 0;
		}

		/// <summary>
		/// Without a syntax object the result is 7. Otherwise the first syntax predicate that
		/// accepts the tag selects the code, and a tag that none of them accepts also gives 7.
		/// </summary>
		private int GetSegmentCode(EdiSegment segment)
		{
			string tag = segment.o();
			EdiSyntax syntax = Vpn();
			if (syntax == null)
			{
				return 7;
			}
			if (syntax.L(tag))
			{
				return 4;
			}
			if (syntax.M(tag))
			{
				return 11;
			}
			if (syntax.M(tag))
			{
				return 5;
			}
			if (syntax.o(tag))
			{
				return 10;
			}
			if (syntax.v(tag))
			{
				return 6;
			}
			if (syntax.q(tag))
			{
				return 9;
			}
			return 7;
		}

		/// <summary>
		/// Uses a new converter on every call. VUa() values 0, 1, 3, 4 and 5 select G arguments 1,
		/// 0, 2, 3 and 4 respectively, each followed by x(0). Any other value leaves both calls
		/// out.
		/// </summary>
		private string ConvertToXml(string data)
		{
			EdiToXmlConverter converter = new EdiToXmlConverter(null, new object());
			converter.VyR(VpU());
			converter.N(data);
			if (VUa() == 0)
			{
				converter.G(1);
				converter.x(0);
			}
			else if (VUa() == 1)
			{
				converter.G(0);
				converter.x(0);
			}
			else if (VUa() == 3)
			{
				converter.G(2);
				converter.x(0);
			}
			else if (VUa() == 4)
			{
				converter.G(3);
				converter.x(0);
			}
			else if (VUa() == 5)
			{
				converter.G(4);
				converter.x(0);
			}
			converter.gt();
			string result = converter.o();
			return result;
		}

		/// <summary>
		/// Indents two spaces per depth level, so depth 2 writes four spaces. Each segment element
		/// becomes an attribute named by k(), with its value written through EdiFormatOptions.Jl. A
		/// node without children is self-closed. Every line ends in CRLF.
		/// </summary>
		private string FormatNode(EdiTreeNode node, int depth)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			string indent = "";
			for (int level = 0; level < depth; level++)
			{
				indent += "  ";
			}
			builder.Append(indent);
			builder.Append("<");
			builder.Append(node.VUX());
			if (!EdiStrings.i(node.VUH()))
			{
				builder.Append(" tag=\"");
				builder.Append(node.VUH());
				builder.Append("\"");
			}
			EdiSegment segment = node.VpT();
			if (segment != null)
			{
				for (int index = 0; index < segment.F(); index++)
				{
					EdiElement element = segment.o(index);
					builder.Append(" ");
					builder.Append(element.k());
					builder.Append("=\"");
					EdiFormatOptions.Jl(element.t(), builder);
					builder.Append("\"");
				}
			}
			EdiTreeNode child = node.VUa();
			if (child == null)
			{
				builder.Append("/>\r\n");
			}
			else
			{
				builder.Append(">\r\n");
				while (child != null)
				{
					builder.Append(this.FormatNode(child, depth + 1));
					child = child.x();
				}
				builder.Append(indent);
				builder.Append("</");
				builder.Append(node.VUX());
				builder.Append(">\r\n");
			}
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// The root, of kind 6, is created lazily on the first interchange, so several interchanges
		/// share one root. A failure to read the control number is reported through y with code 10
		/// instead of being thrown, and an empty control number is passed on.
		/// </summary>
		public void OnInterchangeStart(EdiSegment segment)
		{
			lastSegment = segment;
			envelopeState = envelopeState | 1;
			if (BuildsTree())
			{
				buildNode = this.nodeFactory.r(3, segment);
				if (rootNode == null)
				{
					rootNode = this.nodeFactory.t(6);
				}
				rootNode.Jp(buildNode, GetRootPosition());
			}
			string controlNumber = "";
			EdiSyntax syntax = Vpn();
			try
			{
				controlNumber = syntax.Vly(segment);
			}
			catch (System.Exception)
			{
				y(10, "IX Control Number is missing.", segment.L(), segment.o(), "000", "8", "1", segment.F() + 1, segment.q(segment.F() + 1), segment.Ix(segment.F() + 1));
			}
			if (this.ackGenerator != null)
			{
				this.ackGenerator.h(segment);
			}
			this.NotifyInterchangeStart(segment.o(), controlNumber, tokenizer.j());
		}

		/// <summary>
		/// Clears bit 1 of envelopeState: -2 has every bit set except the lowest, so 7 becomes 6.
		/// buildNode climbs to the interchange node, then one link further, so the next interchange
		/// is attached above it.
		/// </summary>
		public void OnInterchangeEnd(EdiSegment segment)
		{
			lastSegment = segment;
			envelopeState = envelopeState & -2;
			if (BuildsTree())
			{
				MoveToInterchangeNode();
				buildNode = buildNode.j();
			}
			string controlNumber = "";
			EdiSyntax syntax = Vpn();
			try
			{
				controlNumber = syntax.VlJ(segment);
			}
			catch (As4Exception)
			{
				y(10, "IX End Control Number is missing.", segment.L(), segment.o(), "000", "8", "1", segment.F() + 1, segment.q(segment.F() + 1), segment.Ix(segment.F() + 1));
			}
			if (this.ackGenerator != null)
			{
				this.ackGenerator.B(segment);
			}
			NotifyInterchangeEnd(segment.o(), controlNumber, tokenizer.j());
		}

		/// <summary>
		/// Only a control-number failure with error code 1011 is downgraded to a y report. Any
		/// other As4Exception stops the parse.
		/// </summary>
		public void OnGroupStart(EdiSegment segment)
		{
			lastSegment = segment;
			envelopeState = envelopeState | 2;
			if (BuildsTree())
			{
				EdiTreeNode node = this.nodeFactory.r(4, segment);
				buildNode.Jp(node, GetChildPosition());
				buildNode = node;
			}
			string controlNumber = "";
			EdiSyntax syntax = Vpn();
			try
			{
				controlNumber = syntax.Vll(segment);
			}
			catch (As4Exception ex)
			{
				if (ex.N() == 1011)
				{
					y(10, As4Exception.t(ex), segment.L(), segment.o(), "024", "8", "1", segment.F() + 1, segment.q(segment.F() + 1), segment.Ix(segment.F() + 1));
				}
				else
				{
					throw ex;
				}
			}
			if (this.ackGenerator != null)
			{
				this.ackGenerator.P(segment);
			}
			NotifyGroupStart(segment.o(), controlNumber, tokenizer.j());
		}

		/// <summary>
		/// Clears bit 2 of envelopeState: for example, 7 &amp; -3 is 5, leaving the interchange and
		/// transaction bits untouched. buildNode climbs past the group node to the node above it.
		/// </summary>
		public void OnGroupEnd(EdiSegment segment)
		{
			lastSegment = segment;
			envelopeState = envelopeState & -3;
			if (BuildsTree())
			{
				MoveToGroupNode();
				buildNode = buildNode.j();
			}
			string controlNumber = "";
			EdiSyntax syntax = Vpn();
			try
			{
				controlNumber = syntax.VlJ(segment);
			}
			catch (As4Exception)
			{
				y(10, "GS End Control Number is missing.", segment.L(), segment.o(), "000", "8", "1", segment.F() + 1, segment.q(segment.F() + 1), segment.Ix(segment.F() + 1));
			}
			if (this.ackGenerator != null)
			{
				this.ackGenerator.t(segment);
			}
			NotifyGroupEnd(segment.o(), controlNumber, this.GetFirstElementCount(segment), tokenizer.j());
		}

		/// <summary>
		/// Unlike the other start handlers, this one does not catch lookup errors, so a failure in
		/// VlQ or Vlg propagates out of the tokenizer and the parse.
		/// </summary>
		public void OnTransactionStart(EdiSegment segment)
		{
			lastSegment = segment;
			envelopeState = envelopeState | 4;
			if (BuildsTree())
			{
				EdiTreeNode node = this.nodeFactory.r(5, segment);
				buildNode.Jp(node, GetChildPosition());
				buildNode = node;
			}
			EdiSyntax syntax = Vpn();
			string controlNumber = syntax.VlQ(segment);
			string code = syntax.Vlg(segment);
			if (this.ackGenerator != null)
			{
				this.ackGenerator.G(segment);
			}
			NotifyTransactionStart(segment.o(), controlNumber, code, tokenizer.j());
		}

		/// <summary>
		/// Clears bit 4 of envelopeState, so 7 becomes 3. buildNode climbs to the transaction node,
		/// then one link further, so the next transaction is attached to the same parent.
		/// </summary>
		public void OnTransactionEnd(EdiSegment segment)
		{
			lastSegment = segment;
			envelopeState = envelopeState & -5;
			if (BuildsTree())
			{
				MoveToTransactionNode();
				buildNode = buildNode.j();
			}
			string controlNumber = "";
			EdiSyntax syntax = Vpn();
			try
			{
				controlNumber = syntax.VlJ(segment);
			}
			catch (As4Exception)
			{
				y(10, "TX End Control Number is missing.", segment.L(), segment.o(), "000", "8", "1", segment.F() + 1, segment.q(segment.F() + 1), segment.Ix(segment.F() + 1));
			}
			if (this.ackGenerator != null)
			{
				this.ackGenerator.s(segment);
			}
			NotifyTransactionEnd(segment.o(), controlNumber, this.GetFirstElementCount(segment), tokenizer.j());
		}

		/// <summary>
		/// The text node is added with VlK, and buildNode then moves into it, so later segment
		/// nodes are added beneath it until an end handler climbs out.
		/// </summary>
		public void OnSegmentText(string text)
		{
			if (BuildsTree())
			{
				EdiTreeNode node = this.nodeFactory.j(2, text);
				buildNode.VlK(node);
				buildNode = node;
			}
			this.NotifySegmentText(text);
		}

		/// <summary>
		/// Steps buildNode up one j() link.
		/// </summary>
		public void OnDocumentEnd()
		{
			if (BuildsTree())
			{
				buildNode = buildNode.j();
			}
			NotifyDocumentEnd();
		}

		/// <summary>
		/// A plain segment node is added with VlK under buildNode without changing buildNode, so
		/// sibling segments accumulate under the same parent.
		/// </summary>
		public void OnSegment(EdiSegment segment)
		{
			lastSegment = segment;
			if (BuildsTree())
			{
				EdiTreeNode node = this.nodeFactory.r(1, segment);
				buildNode.VlK(node);
			}
			NotifySegment(segment.o(), segment.q(), segment.v(), tokenizer.j());
		}

		public void OnIgnoredText(string text)
		{
		}

		public void OnSegmentSkipped(EdiSegment segment)
		{
		}

		/// <summary>
		/// If the schema is missing, the listener is asked for it once and the lookup is retried.
		/// When it is still missing, OnError only notifies the listener, so tokenizer.r is reached
		/// in every case.
		/// </summary>
		public void LoadSchema(EdiSyntax syntax, string transactionCode)
		{
			TransactionSchema schema = F(transactionCode);
			if (schema == null)
			{
				NotifySchemaRequested(transactionCode, VUm());
				schema = F(transactionCode);
			}
			if (schema == null)
			{
				string message = "Could not find schema for transaction set " + transactionCode;
				OnError(1005, message);
			}
			tokenizer.r(schema);
		}

		public override void OnError(int code, string message)
		{
			if (listener != null)
			{
				listener.Jl(code, message);
			}
		}

		public virtual void NotifySchemaRequested(string transactionCode, string standard)
		{
			if (listener != null)
			{
				listener.JQ(transactionCode, standard);
			}
		}

		/// <summary>
		/// During GenerateAck the full error detail goes to the generator. The listener receives
		/// only the fields up to the element position.
		/// </summary>
		public override void OnErrorDetail(int code, string message, int segmentIndex, string segmentTag, string syntaxErrorCode, string errorCategory, string errorLevel, int elementPosition, int componentPosition, int repetitionPosition)
		{
			if (this.ackGenerator != null)
			{
				this.ackGenerator.c(code, message, segmentIndex, segmentTag, syntaxErrorCode, errorCategory, errorLevel, elementPosition, repetitionPosition, componentPosition);
			}
			if (listener != null)
			{
				listener.O(code, message, segmentIndex, segmentTag, syntaxErrorCode, errorCategory, errorLevel, elementPosition);
			}
		}

		public virtual void NotifyInterchangeStart(string tag, string controlNumber, string rawText)
		{
			if (listener != null)
			{
				listener.yU(tag, controlNumber, rawText);
			}
		}

		public virtual void NotifyGroupStart(string tag, string controlNumber, string rawText)
		{
			if (listener != null)
			{
				listener.yp(tag, controlNumber, rawText);
			}
		}

		public virtual void NotifyTransactionStart(string tag, string controlNumber, string code, string rawText)
		{
			if (listener != null)
			{
				listener.pb(tag, controlNumber, code, rawText);
			}
		}

		public virtual void NotifySegmentText(string text)
		{
			if (listener != null)
			{
				listener.VlX(text);
			}
		}

		public virtual void NotifyDocumentEnd()
		{
			if (listener != null)
			{
				listener.Vpf();
			}
		}

		public virtual void NotifyTransactionEnd(string tag, string controlNumber, int count, string rawText)
		{
			if (listener != null)
			{
				listener.pJ(tag, controlNumber, count, rawText);
			}
		}

		public virtual void NotifyGroupEnd(string tag, string controlNumber, int count, string rawText)
		{
			if (listener != null)
			{
				listener.pf(tag, controlNumber, count, rawText);
			}
		}

		public virtual void NotifyInterchangeEnd(string tag, string controlNumber, string rawText)
		{
			if (listener != null)
			{
				listener.yn(tag, controlNumber, rawText);
			}
		}

		public virtual void NotifySegment(string tag, string name, string code, string rawText)
		{
			if (listener != null)
			{
				listener.pS(tag, name, code, rawText);
			}
		}

		/// <summary>
		/// Creates every tree node. Its first argument is the node kind that VUZ() is later
		/// compared against.
		/// </summary>
		private EdiNodeFactory nodeFactory = new EdiNodeFactory();
		private CipherStream inputStream = null;
		/// <summary>
		/// Non-null only inside GenerateAck, and every event handler checks it before forwarding.
		/// </summary>
		private EdiAckGenerator ackGenerator = null;

		/// <summary>
		/// The tokenizer must exist before ResetAll, because ResetParseState calls into it. A
		/// listener argument that does not implement IEdiListener is ignored, which leaves every
		/// Notify* method a no-op.
		/// </summary>
		public EdiDocument(object eventListener, object owner) : base(owner)
		{
			if ((eventListener != null) && (eventListener is IEdiListener))
			{
				listener = (IEdiListener)eventListener;
			}
			tokenizer = new EdiTokenizer(this);
			tokenizer.N(this);
			ResetAll();
			Initialize(0);
		}

		private string encoding;

		private int parseState;

		/// <summary>
		/// Counts characters fed to the tokenizer. It is reset only by ResetParseState, so
		/// consecutive ParseText calls accumulate.
		/// </summary>
		private long charCount;

		/// <summary>
		/// Bit flags for open envelopes: 1 for an interchange, 2 for a group and 4 for a
		/// transaction. The start handlers set them, the end handlers clear them, and
		/// ValidateEnvelopeClosed and the delimiter setters read them.
		/// </summary>
		private int envelopeState;

		private bool resolveOnSet;

		/// <summary>
		/// Set for the duration of ParseText, ParseFile and ParseStream and cleared in their
		/// finally blocks. EnsureNotBusy rejects new parses while it is set.
		/// </summary>
		private bool busy;

		private string inputText;

		private string inputData;

		private string currentXPath;

		private EdiTokenizer tokenizer;

		/// <summary>
		/// Set by every handler that receives a segment. The GetCurrent* readers use it only in
		/// parse state 3.
		/// </summary>
		private EdiSegment lastSegment;

		private EdiTreeNode rootNode;

		private EdiTreeNode currentNode;

		/// <summary>
		/// The insertion point while the tree is built. Start handlers and OnSegmentText move it
		/// down, and end handlers and OnDocumentEnd move it up.
		/// </summary>
		private EdiTreeNode buildNode;

		private bool useSchemaId;

		private bool preserveWhitespace;

		private bool allowShortIsa;

		private string isaDelimiter;

		private bool changeDelimiterCheck;

		private IEdiListener listener;

		/// <summary>
		/// Shared by every instance and returned directly by GetSegmentElements when a segment has
		/// no elements.
		/// </summary>
		private static AssertionList EmptyElements = new AssertionList();
	}
}
