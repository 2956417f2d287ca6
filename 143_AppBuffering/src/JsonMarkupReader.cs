using System;

namespace App.Buffering
{
	/// <summary>
	/// Parses input JSON text (string) into a DOM (Document Object Model) structure that is navigable by path.
	/// </summary>
	internal sealed class JsonMarkupReader : IReceiver
	{
		/// <summary>
		/// Count of characters fed since the last reset; recorded as the start and end offset of
		/// DOM nodes.
		/// </summary>
		private int position = 0;
		/// <summary>
		/// Parser state: 0 start, 1 before root, 4 property name expected, 5 value expected, 6
		/// inside name, 7 inside string, 8 number, 9 literal, 10 colon expected, 11 after element,
		/// 13 after root.
		/// </summary>
		private int state = 0;
		/// <summary>
		/// Holds 2 for each open object and 3 for each open array, so a closing bracket can be
		/// checked against its opener.
		/// </summary>
		private IntStack containers = new IntStack();
		/// <summary>
		/// Open tag names, kept only when the DOM is not built, so closing tags can be matched
		/// without nodes.
		/// </summary>
		private ObjectList tagCache = new ObjectList();

		// Node under construction
		protected internal MarkupNode CurrentNode = null;
		// Node found by the last path selection
		protected internal MarkupNode SelectedNode = null;
		// Recorded input content
		private CharBuffer content = null;
		// Temporary storage for string values being built
		private CharBuffer valueBuffer = null;
		// true if DOM should be built
		private bool buildDom = false;
		// true to store the selected node's own path instead of the requested one
		private bool useNodePath = true;
		// Allowed extra whitespace characters
		private string extraWhitespace = "";
		private string selectedPath = "";
		// Previous character processed
		private char previousChar = '\0';
		// true while inside a JSONP wrapper
		private bool inJsonp = false;
		// Escape parsing controls
		private int escapeCount = 0;
		private bool unescapeStrings = false;
		// true to tolerate trailing content after the root element
		private bool allowTrailing = false;
		/// <summary>
		/// When true, brackets are reported as "{", "[" and closing "}" and "]" tags instead of
		/// being folded into element names.
		/// </summary>
		private bool emitting = false;
		private bool capturingValue = false;
		private bool strictMatch = false;
		// Value handed over unmodified while a captured value is emitted
		private string capturedValue = "";
		private IMarkupSink sink = null;

		// Constructor(s)
		public JsonMarkupReader(object sinkObject, object settings) : base(settings)
		{
			// Any other receiver type leaves the sink null, and every Emit call then does nothing.
			if (sinkObject is IMarkupSink)
			{
				sink = (IMarkupSink)sinkObject;
			}
			Reset();
		}

		// Resets this parser's state.
		private void Reset()
		{
			previousChar = '\0';
			escapeCount = 0;
			position = 0;
			state = 0;
			inJsonp = false;
			containers.Clear();
			tagCache.Clear();
			// Reset always turns recording back on, so a prior SetCaptureEnabled(false) does not
			// survive it.
			content = new CharBuffer();
			valueBuffer = new CharBuffer();
			CurrentNode = null;
			SelectedNode = null;
			L("utf-8");
		}

		/// <summary>
		/// Clears this parser's memory.
		/// </summary>
		public void Restart()
		{
			Reset();
			selectedPath = "";
			o((Exception)null);
		}

		protected internal override string ReadContent(ReadOptions options)
		{
			// Only the "CacheContent" option is handled here; anything else goes to the base
			// class.
			if (!options.b("CacheContent"))
			{
				return base.ReadContent(options);
			}
			if (options.T())
			{
				return string.Concat((object)IsCapturing());
			}
			SetCaptureEnabled(options.C());
			return "";
		}

		/// <summary>
		/// Sets whether the DOM is built.
		/// </summary>
		public void SetStreamingMode(bool enabled)
		{
			buildDom = enabled;
		}

		/// <summary>
		/// Sets whether the entire content (modified data content, not necessarily the raw input) should be recorded.
		/// </summary>
		public void SetCaptureEnabled(bool enabled)
		{
			// Disabling drops the recorded content outright; enabling starts a new empty 64K
			// buffer.
			content = enabled ? new CharBuffer(65536) : null;
		}

		/// <summary>
		/// Gets its escape parsing mode.
		/// </summary>
		public bool IsUnescapeEnabled()
		{
			return unescapeStrings;
		}

		/// <summary>
		/// Sets escape parsing mode.
		/// </summary>
		public void SetUnescapeStrings(bool enabled)
		{
			unescapeStrings = enabled;
		}

		/// <summary>
		/// Gets whether trailing content after the root element is tolerated.
		/// </summary>
		public bool GetAllowTrailing()
		{
			return allowTrailing;
		}

		/// <summary>
		/// Sets whether trailing content after the root element is tolerated.
		/// </summary>
		public void SetAllowTrailing(bool enabled)
		{
			allowTrailing = enabled;
		}

		/// <summary>
		/// Gets whether container brackets are emitted as tags.
		/// </summary>
		public bool IsEmitting()
		{
			return emitting;
		}

		/// <summary>
		/// Sets whether container brackets are emitted as tags.
		/// </summary>
		public void SetEmitting(bool enabled)
		{
			emitting = enabled;
		}

		/// <summary>
		/// Gets the matching flag used for node lookups.
		/// </summary>
		public bool IsStrictMatch()
		{
			return strictMatch;
		}

		/// <summary>
		/// Sets the matching flag used for node lookups.
		/// </summary>
		public void SetStrictMatch(bool enabled)
		{
			strictMatch = enabled;
		}

		/// <summary>
		/// Gets whether emitted values are captured unmodified.
		/// </summary>
		public bool IsCapturingValue()
		{
			return capturingValue;
		}

		/// <summary>
		/// Sets whether emitted values are captured unmodified.
		/// </summary>
		public void SetCapturingValue(bool enabled)
		{
			capturingValue = enabled;
		}

		/// <summary>
		/// Gets whether the input content is being recorded.
		/// </summary>
		public bool IsCapturing()
		{
			return content != null;
		}

		/// <summary>
		/// Retrieves the selected node's children, if available.
		/// </summary>
		public ObjectList GetSelectedChildren()
		{
			if (SelectedNode == null)
			{
				return new ObjectList();
			}
			return SelectedNode.M();
		}

		/// <summary>
		/// Retrieve node's name.
		/// </summary>
		public string GetSelectedName()
		{
			if (SelectedNode == null)
			{
				return "";
			}
			return SelectedNode.g();
		}

		/// <summary>
		/// Checks to see if there is a DOM node at the supplied path.
		/// </summary>
		public bool PathExists(string path)
		{
			// An empty path or "." never counts as a node, even when a tree exists.
			if (path == null || path.Equals("") || path.Equals("."))
			{
				return false;
			}
			if (CurrentNode == null)
			{
				return false;
			}
			return FindNode(path) != null;
		}

		/// <summary>
		/// Gets the path of the last selection.
		/// </summary>
		public string GetSelectedPath()
		{
			return selectedPath;
		}

		/// <summary>
		/// Selects the supplied path and fails when it does not resolve.
		/// </summary>
		public void ValidatePath(string path)
		{
			// Empty or "." paths pass without selecting anything; any other path must resolve.
			if (path != null && !path.Equals("") && !path.Equals("."))
			{
				if (!SelectPath(path))
				{
					throw new ConnectionException2(10233, "Invalid XPath.");
				}
			}
		}

		/// <summary>
		/// Selects the DOM node at the supplied path.
		/// </summary>
		public bool SelectPath(string path)
		{
			if (path == null || path.Equals("") || path.Equals("."))
			{
				return false;
			}
			if (CurrentNode == null)
			{
				// Lookups need the node tree, which exists only when the DOM was built while
				// parsing.
				throw new ConnectionException2(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			MarkupNode node = FindNode(path);
			if (node != null)
			{
				SelectedNode = node;
				if (useNodePath)
				{
					selectedPath = node.a();
				}
				else
				{
					selectedPath = path;
				}
			}
			return node != null;
		}

		/// <summary>
		/// Returns the result of path lookup.
		/// </summary>
		public MarkupNode FindNode(string path)
		{
			PathSegments segments = new PathSegments(path, "/");
			// A leading "/" or no prior selection searches from the root; otherwise the path is
			// relative to the selected node.
			bool fromRoot = path.StartsWith("/") || SelectedNode == null;
			MarkupNode node = fromRoot ? CurrentNode : SelectedNode;
			if (segments.s() && node != null)
			{
				node = node.K(segments, fromRoot, strictMatch);
			}
			return node;
		}

		/// <summary>
		/// Gets the value of the selected node.
		/// </summary>
		public string GetNodeValue()
		{
			if (SelectedNode == null)
			{
				// With no selection, the value given to the sink during capture is returned, and
				// only while it is being emitted.
				return capturingValue ? capturedValue : "";
			}
			return SelectedNode.agu.s();
		}

		public void FeedString(string text)
		{
			int length = text.Length;
			for (int index = 0; index < length; index++)
			{
				ProcessChar(text[index]);
			}
		}

		protected internal void ProcessChar(char c)
		{
			if (content != null)
			{
				content.Append(c);
			}
			position++;
			ParseChar(c);
		}

		/// <summary>
		/// Advances the parser's state machine by one character.
		/// </summary>
		private void ParseChar(char c)
		{
			string tag;
			switch (state)
			{
				// Parsing opening JSON element.
				case 0:
					// Ignore BOM
					if (c == 65279)
					{
						break;
					}
					state = 1;
					// Any other first character is handed straight to state 1 so it is parsed as
					// the root.
					if (c != '(')
					{
						ParseChar(c);
						return;
					}
					// JSONP
					inJsonp = true;
					break;
				case 1:
					if (IsWhitespace(c))
					{
						AppendValueChar(c);
						return;
					}
					// Whitespace gathered before a token is reported to the sink before the token
					// itself.
					FlushValue(1);
					switch (c)
					{
						case '{':
							OpenContainer(true, 2);
							break;
						case '[':
							OpenContainer(true, 3);
							break;
						default:
							throw new ConnectionException2(10232, "Invalid JSON markup.");
					}
					break;
				// Parsing property name
				case 4:
					escapeCount = 0;
					if (IsWhitespace(c))
					{
						AppendValueChar(c);
						return;
					}
					FlushValue(1);
					if (c == '}')
					{
						// Empty object
						state = 11;
						ParseChar(c);
						if (emitting)
						{
							CloseTag("}");
							if (buildDom)
							{
								CloseCurrentElement();
							}
							else
							{
								tag = (string)tagCache.g(tagCache.I() - 1);
								if (!tag.Equals("["))
								{
									CloseTag(tag);
								}
							}
						}
						else
						{
							CloseCurrentElement();
						}
					}
					else if (c == '"')
					{
						state = 6;
					}
					else
					{
						throw new ConnectionException2(10232, "Invalid JSON markup.");
					}
					break;
				// Parsing value
				case 5:
					escapeCount = 0;
					if (IsWhitespace(c))
					{
						AppendValueChar(c);
						return;
					}
					FlushValue(1);
					if (c == '"')
					{
						// String value
						AppendValueChar(c);
						state = 7;
					}
					else if (IsNumberChar(c))
					{
						// Numeric value
						AppendValueChar(c);
						state = 8;
					}
					else if (c == '{')
					{
						// Other Object
						OpenContainer(true, 2);
					}
					else if (c == '[')
					{
						// Another array
						OpenContainer(true, 3);
					}
					else if (c == ']')
					{
						// Empty array; Same as "{}"
						state = 11;
						ParseChar(c);
					}
					else
					{
						// Others of the form "true", "false", "null"
						AppendValueChar(c);
						state = 9;
					}
					break;
				// Expecting ':' after a property name
				case 10:
					if (IsWhitespace(c))
					{
						AppendValueChar(c);
						return;
					}
					FlushValue(1);
					if (c == ':')
					{
						state = 5;
					}
					else
					{
						throw new ConnectionException2(10232, "Invalid JSON markup.");
					}
					break;
				// Finalize element (, | })
				case 11:
					if (IsWhitespace(c))
					{
						AppendValueChar(c);
						return;
					}
					FlushValue(1);
					switch (c)
					{
						case ',':
							// A comma reopens the container on top of the stack without pushing,
							// so the depth stays the same.
							OpenContainer(false, containers.Peek());
							break;
						case '}':
							if (containers.Pop() != 2)
							{
								throw new ConnectionException2(10232, "Invalid JSON markup.");
							}
							// A "{" directly followed by "}" made no child, so the node made for
							// the object is dropped by stepping back to its parent.
							if (previousChar == '{')
							{
								if (buildDom)
								{
									CurrentNode = CurrentNode.N();
								}
							}
							else if (emitting)
							{
								CloseTag("}");
								if (buildDom)
								{
									CloseCurrentElement();
								}
								else
								{
									tag = (string)tagCache.g(tagCache.I() - 1);
									if (!tag.Equals("["))
									{
										CloseTag(tag);
									}
								}
							}
							else
							{
								CloseCurrentElement();
							}
							// Once the root container closes, only a JSONP ")" and whitespace
							// remain accepted unless trailing content is allowed.
							if (containers.Count() == 0)
							{
								state = 13;
							}
							break;
						case ']':
							if (containers.Pop() != 3)
							{
								throw new ConnectionException2(10232, "Invalid JSON markup.");
							}
							if (previousChar == '[')
							{
								if (!emitting)
								{
									CloseTag("");
								}
								if (buildDom)
								{
									CurrentNode = CurrentNode.N();
								}
							}
							if (emitting)
							{
								CloseTag("]");
								if (buildDom)
								{
									CloseCurrentElement();
								}
								else
								{
									tag = (string)tagCache.g(tagCache.I() - 1);
									if (!tag.Equals("["))
									{
										CloseTag(tag);
									}
								}
							}
							else
							{
								CloseCurrentElement();
							}
							if (containers.Count() == 0)
							{
								state = 13;
							}
							break;
						default:
							throw new ConnectionException2(10232, "Invalid JSON markup.");
					}
					break;
				// Property name
				case 6:
					if (escapeCount == 0)
					{
						if (c == '\\')
						{
							AppendValueChar(c);
							// One escaped character follows a backslash; a "u" turns this into
							// four hex digits, so quotes inside escapes never end the name.
							escapeCount = 1;
						}
						else if (c == '"')
						{
							if (CurrentNode != null)
							{
								CurrentNode.y(Unescape(valueBuffer.ToString()));
							}
							FlushValue(2);
							state = 10;
						}
						else
						{
							AppendValueChar(c);
						}
					}
					else
					{
						// here we have to resolve the escape handling
						AppendValueChar(c);
						escapeCount--;
						if (c == 'u')
						{
							escapeCount = 4;
						}
					}
					break;
				// String value
				case 7:
					AppendValueChar(c);
					if (escapeCount == 0)
					{
						if (c == '\\')
						{
							escapeCount = 1;
						}
						else if (c == '"')
						{
							FlushValue(0);
							if (emitting && !buildDom && ((string)tagCache.g(tagCache.I() - 1)).Equals("["))
							{
								CloseTag("");
							}
							else
							{
								CloseCurrentElement();
							}
							state = 11;
						}
					}
					else
					{
						escapeCount--;
						if (c == 'u')
						{
							escapeCount = 4;
						}
					}
					break;
				case 8:
					// The terminating character belongs to the enclosing container, so it is
					// parsed again in state 11 after the number is closed.
					if (IsWhitespace(c) || IsTerminator(c))
					{
						FlushValue(0);
						if (emitting && !buildDom && ((string)tagCache.g(tagCache.I() - 1)).Equals("["))
						{
							CloseTag("");
						}
						else
						{
							CloseCurrentElement();
						}
						state = 11;
						ParseChar(c);
					}
					else if (IsNumberChar(c))
					{
						AppendValueChar(c);
					}
					else
					{
						throw new ConnectionException2(10232, "Invalid JSON markup.");
					}
					break;
				case 9:
					if (IsWhitespace(c) || IsTerminator(c))
					{
						string literal = valueBuffer.ToString();
						// Only the three JSON literals are accepted once the token ends.
						if (!(StringUtil.VV(literal, "true") || StringUtil.VV(literal, "false") || StringUtil.VV(literal, "null")))
						{
							throw new ConnectionException2(10232, "Invalid JSON markup.");
						}
						FlushValue(0);
						if (emitting && !buildDom && ((string)tagCache.g(tagCache.I() - 1)).Equals("["))
						{
							CloseTag("");
						}
						else
						{
							CloseCurrentElement();
						}
						state = 11;
						ParseChar(c);
					}
					else if (valueBuffer.Length() < 5)
					{
						AppendValueChar(c);
					}
					else
					{
						throw new ConnectionException2(10232, "Invalid JSON markup.");
					}
					break;
				// Parsing trailing JSONP
				case 13:
					if (inJsonp && c == ')')
					{
						inJsonp = false;
					}
					else if (!allowTrailing && !IsWhitespace(c))
					{
						throw new ConnectionException2(10232, "Invalid JSON markup.");
					}
					break;
			}
			previousChar = c;
		}

		private string Unescape(string text)
		{
			// Text is returned as it is when unescaping is off.
			if (text == null || text.Length == 0 || !unescapeStrings)
			{
				return text;
			}
			CharBuffer result = new CharBuffer();
			for (int index = 0; index < text.Length; index++)
			{
				char ch = text[index];
				if (ch == '\\' && index < text.Length - 1)
				{
					index++;
					ch = text[index];
					switch (ch)
					{
						case '"':
						case '/':
						case '\\':
							result.Append(ch);
							continue;
						case 'b':
							result.Append('\b');
							continue;
						case 'f':
							result.Append('\f');
							continue;
						case 'n':
							result.Append('\n');
							continue;
						case 'r':
							result.Append('\r');
							continue;
						case 't':
							result.Append('\t');
							continue;
						case 'u':
							if (index < text.Length - 4)
							{
								byte high = (byte)(int.Parse(StringUtil.u(text, index + 1, index + 3), System.Globalization.NumberStyles.HexNumber) & 255);
								byte low = (byte)(int.Parse(StringUtil.u(text, index + 3, index + 5), System.Globalization.NumberStyles.HexNumber) & 255);
								result.Append((char)(high << 8 | low));
								index += 4;
								continue;
							}
							break;
					}
					// Unknown Unicode escape or other chars that are allowed to be escaped, but the JSON format generator does not really add these
					result.Append('\\');
					result.Append(ch);
				}
				else if (ch != '"' || (index != 0 && index != text.Length - 1))
				{
					result.Append(ch);
				}
			}
			return result.ToString();
		}

		private void OpenContainer(bool isNew, int kind)
		{
			if (isNew)
			{
				containers.Push(kind);
			}
			// The first container also makes a synthetic "json" root node and tag, so every
			// document has a single root.
			if (CurrentNode == null)
			{
				CurrentNode = new MarkupNode(CurrentNode, "json", position);
				OpenTag("json");
			}
			if (kind == 2)
			{
				if (buildDom)
				{
					CurrentNode = new MarkupNode(CurrentNode, position);
				}
				if (emitting && isNew)
				{
					OpenTag("{");
				}
				state = 4;
			}
			else
			{
				if (buildDom)
				{
					CurrentNode = new MarkupNode(CurrentNode, "", position);
				}
				//elemented
				if (emitting)
				{
					if (isNew)
					{
						OpenTag("[");
					}
				}
				else
				{
					OpenTag("");
				}
				state = 5;
			}
		}

		private void CloseCurrentElement()
		{
			CloseElement(CurrentNode == null ? "" : CurrentNode.g());
		}

		private void CloseElement(string name)
		{
			CloseTag(name);
			if (buildDom)
			{
				CurrentNode.agv = position;
				// The root has no parent, so the current node stays on it after the last close,
				// keeping the tree reachable.
				if (CurrentNode.N() != null)
				{
					CurrentNode.N().W(CurrentNode);
					CurrentNode = CurrentNode.N();
				}
			}
		}

		private void AppendValueChar(char c)
		{
			valueBuffer.Append(c);
		}

		private void FlushValue(int kind)
		{
			switch (kind)
			{
				// Values
				case 0:
					if (valueBuffer.Length() > 0)
					{
						string text = Unescape(valueBuffer.ToString());
						EmitValue(text);
						if (CurrentNode != null)
						{
							CurrentNode.agu.vZ(text);
						}
					}
					break;
				// Whitespace
				case 1:
					// Kind 1 carries buffered whitespace, which is passed to the sink unchanged.
					if (valueBuffer.Length() > 0)
					{
						EmitNumber(valueBuffer.ToString());
					}
					break;
				// Property names
				case 2:
					OpenTag(valueBuffer.ToString());
					break;
			}
			valueBuffer.Clear();
		}

		private bool IsWhitespace(char c)
		{
			return c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f' || extraWhitespace.IndexOf(c) != -1;
		}

		private bool IsNumberChar(char c)
		{
			return c >= '0' && c <= '9' || c == '-' || c == '+' || c == '.' || c == 'e' || c == 'E';
		}

		private bool IsTerminator(char c)
		{
			return c == ',' || c == '}' || c == ']';
		}

		private void OpenTag(string name)
		{
			if (!buildDom)
			{
				tagCache.Add(name);
			}
			EmitText(name);
		}

		private void CloseTag(string name)
		{
			if (!buildDom && tagCache.I() > 0)
			{
				if (emitting)
				{
					string last = (string)tagCache.g(tagCache.I() - 1);
					// In emitting mode the cached tag is removed only when it matches the closing
					// name or when "]" closes "[".
					bool keepCached = !last.Equals(name)
						&& !(name.Equals("]") && last.Equals("["))
						&& (!name.Equals("}") || !last.Equals("{") && last.Equals("["));
					if (!keepCached)
					{
						tagCache.X(tagCache.I() - 1);
					}
				}
				else
				{
					// deelemented
					name = (string)tagCache.g(tagCache.I() - 1);
					tagCache.X(tagCache.I() - 1);
				}
			}
			EmitName(name);
		}

		/// <summary>
		/// Passes a value to the sink.
		/// </summary>
		public void EmitValue(string text)
		{
			if (sink != null)
			{
				if (capturingValue)
				{
					capturedValue = text;
					// The text is kept in capturedValue during the sink call so GetNodeValue can
					// return it unmodified.
					sink.vu(IBaseSession.d);
					capturedValue = "";
				}
				else
				{
					sink.vu(StringUtil.VN(text, ((IBaseSession)this).W()));
				}
			}
		}

		/// <summary>
		/// Output Tag.
		/// </summary>
		public void EmitName(string name)
		{
			if (sink != null)
			{
				sink.vl(name);
			}
		}

		/// <summary>
		/// Passes an error to the sink.
		/// </summary>
		public override void OnError(int code, string message)
		{
			if (sink != null)
			{
				sink.O(code, message);
			}
		}

		/// <summary>
		/// Passes whitespace to the sink.
		/// </summary>
		public void EmitNumber(string text)
		{
			if (sink != null)
			{
				sink.vK(text);
			}
		}

		/// <summary>
		/// Passes an opening tag name to the sink.
		/// </summary>
		public void EmitText(string name)
		{
			if (sink != null)
			{
				sink.vx(name);
			}
		}
	}
}
