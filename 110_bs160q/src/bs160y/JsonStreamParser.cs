/*
 * Streaming JSON parser. Input passes each character to InputChar, which can append it to
 * contentCache, advances position and runs the ProcessChar state machine. The machine keeps object
 * and array nesting on containerStack and collects keys and scalars in tokenBuffer. It reports
 * starts, ends, text and whitespace through the Fire methods to handler. Without buildDom,
 * elementPath and elementIndexes track the current path; with it, JuQ nodes are built from
 * domNode. After a DOM parse, TrySetXPath chooses selectedNode, and GetCurrentContent reads that
 * node's range from the cached text.
 */
using System;

namespace bs160y
{
	internal sealed class JsonStreamParser : Juw
	{
		/// <summary>
		/// A handlerObject that is not a Jew leaves handler null, and the Fire methods then do
		/// nothing. Reset must run here because it creates tokenBuffer, which the state machine
		/// writes to.
		/// </summary>
		public JsonStreamParser(object handlerObject, object owner) : base(owner)
		{
			bool flag = !(handlerObject is Jew);
			if (flag)
			{
			}
			else
			{
				this.handler = (Jew)handlerObject;
			}
			this.Reset();
		}

		/// <summary>
		/// Returns to state 0 with no nesting or path. It installs a fresh 16-char contentCache, so
		/// caching is on until SetCacheContent(false) is called.
		/// </summary>
		private void Reset()
		{
			this.previousChar = '\0';
			this.escapeCount = 0;
			this.position = 0;
			this.state = 0;
			this.inParenthesis = false;
			this.containerStack.Clear();
			this.elementPath.Clear();
			this.contentCache = new CharBuffer();
			this.tokenBuffer = new CharBuffer();
			this.domNode = null;
			this.selectedNode = null;
			this.c("utf-8");
		}

		/// <summary>
		/// Handles "CacheContent" itself when option.f says so. If option.T() is false it reports
		/// IsCachingContent as "True" or "False"; otherwise it sets caching from option.B() and
		/// returns "".
		/// </summary>
		protected internal override string At(Jui option)
		{
			bool flag = !option.f("CacheContent");
			string result;
			if (flag)
			{
				result = base.At(option);
			}
			else
			{
				bool flag2 = !option.T();
				if (flag2)
				{
					result = string.Concat(this.IsCachingContent());
				}
				else
				{
					this.SetCacheContent(option.B());
					result = "";
				}
			}
			return result;
		}

		public void SetBuildDom(bool value)
		{
			this.buildDom = value;
		}

		public void SetCacheContent(bool value)
		{
			// Turning caching on discards earlier cached text. Turning it off makes
			// GetCurrentContent return "", and GetContent then has no buffer to read.
			this.contentCache = (value ? new CharBuffer(65536) : null);
		}

		public void SetExpandArrays(bool value)
		{
			this.expandArrays = value;
		}

		public void SetRelaxedMatching(bool value)
		{
			this.relaxedMatching = value;
		}

		public bool IsCachingContent()
		{
			bool result = this.contentCache != null;
			return result;
		}

		public Jdg<string> GetElementPath()
		{
			Jdg<string> jdg = this.elementPath;
			return jdg;
		}

		public Jdg<int> GetElementIndexes()
		{
			Jdg<int> jdg = this.elementIndexes;
			return jdg;
		}

		/// <summary>
		/// null, "" and "." are ignored without error. Any other path that TrySetXPath cannot
		/// resolve raises error 10233.
		/// </summary>
		public void SetXPath(string xpath)
		{
			bool flag = xpath == null || xpath.Equals("") || xpath.Equals(".");
			if (flag)
			{
			}
			else
			{
				flag = !this.TrySetXPath(xpath);
				if (flag)
				{
					throw new JeJ(10233, "Invalid XPath.");
				}
			}
		}

		/// <summary>
		/// Requires a DOM from a parse with buildDom on, otherwise error 10234. On success
		/// currentXPath becomes node.h() while useNodePath is true (the default), or else the given
		/// string. On failure neither selectedNode nor currentXPath changes.
		/// </summary>
		public bool TrySetXPath(string xpath)
		{
			bool flag = xpath == null || xpath.Equals("") || xpath.Equals(".");
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				flag = this.domNode == null;
				if (flag)
				{
					throw new JeJ(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");
				}
				JuQ node = this.FindNode(xpath);
				flag = node != null;
				if (flag)
				{
					this.selectedNode = node;
					flag = this.useNodePath;
					if (flag)
					{
						this.currentXPath = node.h();
					}
					else
					{
						this.currentXPath = xpath;
					}
				}
				result = (node != null);
			}
			return result;
		}

		/// <summary>
		/// A path starting with "/", or a call with nothing selected, starts from domNode;
		/// otherwise it starts from selectedNode. The start node itself is returned when
		/// segments.k() is false or there is no start node.
		/// </summary>
		public JuQ FindNode(string xpath)
		{
			Jdu segments = new Jdu(xpath, "/");
			bool flag = xpath.StartsWith("/") || this.selectedNode == null;
			JuQ node = this.selectedNode;
			if (flag)
			{
				node = this.domNode;
			}
			bool flag2 = (!segments.k() || node == null);
			JuQ result;
			if (flag2)
			{
				result = node;
			}
			else
			{
				result = node.v(segments, flag, this.relaxedMatching);
			}
			return result;
		}

		/// <summary>
		/// Returns "" when there is no selection or caching is off. Otherwise it returns the cached
		/// text between the node's a and K.
		/// </summary>
		public string GetCurrentContent()
		{
			bool flag = this.selectedNode == null || this.contentCache == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				result = this.GetContent(this.selectedNode.a, this.selectedNode.K);
			}
			return result;
		}

		public string GetContent(int start, int end)
		{
			string result = this.contentCache.Substring(start, end);
			return result;
		}

		public void Input(string text)
		{
			int length = text.Length;
			int num = 0;
			while (num < length)
			{
				this.InputChar(text[num]);
				num++;
			}
		}

		/// <summary>
		/// position is raised before the character is handled, so during ProcessChar it counts the
		/// characters read including this one: 1 for the first.
		/// </summary>
		protected internal void InputChar(char ch)
		{
			bool flag = this.contentCache != null;
			if (flag)
			{
				this.contentCache.Append(ch);
			}
			this.position++;
			this.ProcessChar(ch);
		}

		/// <summary>
		/// States: 0 start, 1 root '{' or '[', 4 key or '}', 6 inside key, 10 expects ':', 5 value
		/// start, 7 string value, 8 number, 9 true/false/null, 11 after a value, 13 after the root
		/// closed. Some branches change state and call ProcessChar again so the same character is
		/// judged in the new state.
		/// </summary>
		private void ProcessChar(char ch)
		{
			switch (this.state)
			{
			case 0:
			{
				bool flag = ch == '\ufeff';
				if (flag)
				{
					break;
				}
				this.state = 1;
				// Any character other than '(' is re-run in state 1. A '(' is consumed and
				// remembered, so state 13 accepts one matching ')'.
				flag = ch != '(';
				if (flag)
				{
					this.ProcessChar(ch);
					return;
				}
				this.inParenthesis = true;
				break;
			}
			case 1:
			{
				// Whitespace between tokens is kept for FireIgnorable and returns early without
				// updating previousChar. This is what lets "{ }" and "[ ]" count as empty in state
				// 11.
				bool flag = this.IsWhitespace(ch);
				if (flag)
				{
					this.AppendToken(ch);
					return;
				}
				this.FlushToken(1);
				flag = ch == '{';
				if (flag)
				{
					this.OpenContainer(true, 2);
				}
				else
				{
					flag = ch == '[';
					if (flag)
					{
						this.OpenContainer(true, 3);
					}
					else
					{
						throw new JeJ(10232, "Invalid JSON markup.");
					}
				}
				break;
			}
			case 4:
			{
				this.escapeCount = 0;
				bool flag = this.IsWhitespace(ch);
				if (flag)
				{
					this.AppendToken(ch);
					return;
				}
				this.FlushToken(1);
				flag = ch == '}';
				if (flag)
				{
					// The '}' is handed to state 11, which pops and checks the container. This
					// branch then ends the element again, in expand mode through FinishElement
					// calls.
					this.state = 11;
					this.ProcessChar(ch);
					bool flag2 = this.expandArrays;
					if (flag2)
					{
						this.FinishElement("}");
						flag2 = this.buildDom;
						if (flag2)
						{
							this.CloseElement();
						}
						else
						{
							string text = this.elementPath.n(this.elementPath.P() - 1);
							flag2 = !text.Equals("[");
							if (flag2)
							{
								this.FinishElement(text);
							}
						}
					}
					else
					{
						this.CloseElement();
					}
				}
				else
				{
					flag = ch == '"';
					if (flag)
					{
						this.state = 6;
					}
					else
					{
						throw new JeJ(10232, "Invalid JSON markup.");
					}
				}
				break;
			}
			// The first character picks the value kind. '"' starts a string and stays in the
			// token, a number character starts a number, '{' or '[' opens a nested container, ']'
			// closes an empty array, and anything else is collected as a literal.
			case 5:
			{
				this.escapeCount = 0;
				bool flag = this.IsWhitespace(ch);
				if (flag)
				{
					this.AppendToken(ch);
					return;
				}
				this.FlushToken(1);
				flag = ch == '"';
				if (flag)
				{
					this.AppendToken(ch);
					this.state = 7;
				}
				else if (this.IsNumberChar(ch))
				{
					this.AppendToken(ch);
					this.state = 8;
				}
				else if (ch == '{')
				{
					this.OpenContainer(true, 2);
				}
				else if (ch == '[')
				{
					this.OpenContainer(true, 3);
				}
				else if (ch == ']')
				{
					this.state = 11;
					this.ProcessChar(ch);
				}
				else
				{
					this.AppendToken(ch);
					this.state = 9;
				}
				break;
			}
			case 10:
			{
				bool flag2 = this.IsWhitespace(ch);
				if (flag2)
				{
					this.AppendToken(ch);
					return;
				}
				this.FlushToken(1);
				bool flag = ch == ':';
				if (!flag)
				{
					throw new JeJ(10232, "Invalid JSON markup.");
				}
				this.state = 5;
				break;
			}
			// After a value, ',' reopens the container on top of the stack for its next member: an
			// object goes to state 4, an array to state 5. '}' must pop kind 2 and ']' must pop
			// kind 3, else error 10232.
			case 11:
			{
				bool flag2 = this.IsWhitespace(ch);
				if (flag2)
				{
					this.AppendToken(ch);
					return;
				}
				this.FlushToken(1);
				bool flag = ch == ',';
				if (flag)
				{
					this.OpenContainer(false, this.containerStack.Peek());
				}
				else
				{
					flag = ch == '}';
					if (flag)
					{
						int num = this.containerStack.Pop();
						flag2 = (num != 2);
						if (flag2)
						{
							throw new JeJ(10232, "Invalid JSON markup.");
						}
						// previousChar '{' means the object had no members, so no element is
						// closed here. With DOM, domNode moves to domNode.j().
						flag = (this.previousChar == '{');
						if (flag)
						{
							flag2 = this.buildDom;
							if (flag2)
							{
								this.domNode = this.domNode.j();
							}
						}
						else
						{
							flag2 = this.expandArrays;
							if (flag2)
							{
								this.FinishElement("}");
								flag2 = this.buildDom;
								if (flag2)
								{
									this.CloseElement();
								}
								else
								{
									string text = this.elementPath.n(this.elementPath.P() - 1);
									flag2 = text.Equals("json");
									if (flag2)
									{
										this.FinishElement(text);
									}
									else
									{
										flag2 = !text.Equals("[");
										if (flag2)
										{
											this.FinishElement(text);
										}
									}
								}
							}
							else
							{
								this.CloseElement();
							}
						}
						bool flag3 = this.containerStack.Count() == 0;
						if (flag3)
						{
							this.state = 13;
						}
					}
					else
					{
						flag = ch == ']';
						if (flag)
						{
							int num = this.containerStack.Pop();
							flag2 = (num != 3);
							if (flag2)
							{
								throw new JeJ(10232, "Invalid JSON markup.");
							}
							// For an empty array outside expand mode, the "" item element that
							// OpenContainer started is ended here.
							flag = (this.previousChar == '[');
							if (flag)
							{
								flag2 = !this.expandArrays;
								if (flag2)
								{
									this.FinishElement("");
								}
								flag2 = this.buildDom;
								if (flag2)
								{
									this.domNode = this.domNode.j();
								}
							}
							flag2 = this.expandArrays;
							if (flag2)
							{
								this.FinishElement("]");
								flag2 = this.buildDom;
								if (flag2)
								{
									this.CloseElement();
								}
								else
								{
									int num2 = this.elementIndexes.P() - 1;
									string text = this.elementPath.n(num2);
									flag2 = !text.Equals("[");
									if (flag2)
									{
										// A closing quote just before ']' means the last item was
										// a string. Y then gets T(num2) + 1 for num2 before the
										// element ends.
										flag = (this.previousChar == '"');
										if (flag)
										{
											this.elementIndexes.Y(this.elementIndexes.T(num2) + 1, num2);
										}
										this.FinishElement(text);
									}
								}
							}
							else
							{
								this.CloseElement();
							}
							bool flag3 = this.containerStack.Count() == 0;
							if (flag3)
							{
								this.state = 13;
							}
						}
						else
						{
							throw new JeJ(10232, "Invalid JSON markup.");
						}
					}
				}
				break;
			}
			case 6:
			{
				bool flag = this.escapeCount == 0;
				if (flag)
				{
					flag = (ch == '\\');
					if (flag)
					{
						this.AppendToken(ch);
						this.escapeCount = 1;
					}
					else
					{
						flag = (ch == '"');
						if (flag)
						{
							bool flag2 = this.domNode != null;
							if (flag2)
							{
								// domNode.D receives the key after Unescape, while FlushToken(2)
								// starts the element with the raw token, escapes included.
								this.domNode.D(this.Unescape(this.tokenBuffer.ToString()));
							}
							this.FlushToken(2);
							this.state = 10;
						}
						else
						{
							this.AppendToken(ch);
						}
					}
				}
				else
				{
					this.AppendToken(ch);
					this.escapeCount--;
					flag = (ch == 'u');
					if (flag)
					{
						this.escapeCount = 4;
					}
				}
				break;
			}
			// String value, collected with both quotes and with escapes counted as in state 6. On
			// the closing quote the text is flushed as characters, the element is ended and state
			// 11 follows.
			case 7:
			{
				this.AppendToken(ch);
				bool flag = this.escapeCount == 0;
				if (flag)
				{
					flag = (ch == '\\');
					if (flag)
					{
						this.escapeCount = 1;
					}
					else
					{
						flag = (ch == '"');
						if (flag)
						{
							this.FlushToken(0);
							// In expand mode without DOM, a scalar directly under a "[" path entry
							// does not close an element. Y gets T(num2) + 1, and FinishElement("")
							// fires an end event without matching the "[" entry.
							bool flag2 = this.expandArrays && !this.buildDom;
							if (flag2)
							{
								string text = this.elementPath.n(this.elementPath.P() - 1);
								flag2 = text.Equals("[");
								if (flag2)
								{
									int num2 = this.elementIndexes.P() - 1;
									this.elementIndexes.Y(this.elementIndexes.T(num2) + 1, num2);
									this.FinishElement("");
								}
								else
								{
									this.CloseElement();
								}
							}
							else
							{
								this.CloseElement();
							}
							this.state = 11;
						}
					}
				}
				else
				{
					this.escapeCount--;
					flag = (ch == 'u');
					if (flag)
					{
						this.escapeCount = 4;
					}
				}
				break;
			}
			// Each character is checked on its own against IsNumberChar; their order is not
			// checked here. Whitespace, ',', '}' or ']' ends the number, and that character is
			// re-run in state 11.
			case 8:
			{
				bool flag2 = this.IsWhitespace(ch) || this.IsValueTerminator(ch);
				if (flag2)
				{
					this.FlushToken(0);
					bool flag4 = this.expandArrays && !this.buildDom;
					if (flag4)
					{
						string text = this.elementPath.n(this.elementPath.P() - 1);
						flag4 = text.Equals("[");
						if (flag4)
						{
							int num2 = this.elementIndexes.P() - 1;
							this.elementIndexes.Y(this.elementIndexes.T(num2) + 1, num2);
							this.FinishElement("");
						}
						else
						{
							this.CloseElement();
						}
					}
					else
					{
						this.CloseElement();
					}
					this.state = 11;
					this.ProcessChar(ch);
				}
				else
				{
					bool flag3 = this.IsNumberChar(ch);
					if (flag3)
					{
						this.AppendToken(ch);
					}
					else
					{
						throw new JeJ(10232, "Invalid JSON markup.");
					}
				}
				break;
			}
			// On a terminator the token must match "true", "false" or "null" under Jxg.T, else
			// error 10232. Tokens are capped at five characters, the length of "false".
			case 9:
			{
				bool flag2 = this.IsWhitespace(ch) || this.IsValueTerminator(ch);
				if (flag2)
				{
					string text = this.tokenBuffer.ToString();
					flag2 = (!Jxg.T(text, "true") && !Jxg.T(text, "false") && !Jxg.T(text, "null"));
					if (flag2)
					{
						throw new JeJ(10232, "Invalid JSON markup.");
					}
					this.FlushToken(0);
					bool flag4 = this.expandArrays && !this.buildDom;
					if (flag4)
					{
						string text2 = this.elementPath.n(this.elementPath.P() - 1);
						flag4 = text2.Equals("[");
						if (flag4)
						{
							int num2 = this.elementIndexes.P() - 1;
							this.elementIndexes.Y(this.elementIndexes.T(num2) + 1, num2);
							this.FinishElement("");
						}
						else
						{
							this.CloseElement();
						}
					}
					else
					{
						this.CloseElement();
					}
					this.state = 11;
					this.ProcessChar(ch);
				}
				else
				{
					bool flag = (this.tokenBuffer.Length < 5);
					if (flag)
					{
						this.AppendToken(ch);
					}
					else
					{
						throw new JeJ(10232, "Invalid JSON markup.");
					}
				}
				break;
			}
			// After the root, one ')' closes a leading '('. Anything else except whitespace raises
			// error 10232 unless allowTrailingContent is set.
			case 13:
			{
				bool flag = (this.inParenthesis && ch == ')');
				if (flag)
				{
					this.inParenthesis = false;
				}
				else
				{
					bool flag2 = !this.allowTrailingContent && !this.IsWhitespace(ch);
					if (flag2)
					{
						throw new JeJ(10232, "Invalid JSON markup.");
					}
				}
				break;
			}
			}
			this.previousChar = ch;
		}

		/// <summary>
		/// Returns the text unchanged when unescapeStrings is off or the text is null or empty.
		/// Otherwise it decodes the standard JSON escapes and keeps unknown escapes and a final
		/// lone backslash as written. An unescaped '"' is dropped only at the first or last index,
		/// so a quoted value loses its quotes.
		/// </summary>
		private string Unescape(string text)
		{
			bool flag = text == null || text.Length == 0 || !this.unescapeStrings;
			string result;
			if (flag)
			{
				result = text;
			}
			else
			{
				CharBuffer buffer = new CharBuffer();
				int num = 0;
				while (num < text.Length)
				{
					char c = text[num];
					bool flag2 = c == '\\' && num < text.Length - 1;
					if (flag2)
					{
						num++;
						c = text[num];
						switch (c)
						{
						case '"':
						case '/':
						case '\\':
							buffer.Append(c);
							break;
						case 'b':
							buffer.Append('\b');
							break;
						case 'f':
							buffer.Append('\f');
							break;
						case 'n':
							buffer.Append('\n');
							break;
						case 'r':
							buffer.Append('\r');
							break;
						case 't':
							buffer.Append('\t');
							break;
						case 'u':
						{
							// Needs four characters after the 'u'. Two pieces from JuZ.c are
							// parsed as hex, masked to bytes and joined high byte first, so pieces
							// 0x00 and 0x41 give 'A'. int.Parse throws FormatException on non-hex
							// input.
							bool flag3 = num < text.Length - 4;
							if (flag3)
							{
								byte[] array = new byte[2];
								array[0] = (byte)(int.Parse(JuZ.c(text, num + 1, num + 3), System.Globalization.NumberStyles.HexNumber) & 255);
								array[1] = (byte)(int.Parse(JuZ.c(text, num + 3, num + 5), System.Globalization.NumberStyles.HexNumber) & 255);
								byte[] array2 = array;
								buffer.Append((char)(((int)(array2[0] & byte.MaxValue) << 8) | (int)(array2[1] & byte.MaxValue)));
								num += 4;
							}
							else
							{
								buffer.Append('\\');
								buffer.Append(c);
							}
							break;
						}
						default:
							buffer.Append('\\');
							buffer.Append(c);
							break;
						}
					}
					else
					{
						flag2 = (c != '"' || (num != 0 && num != text.Length - 1));
						if (flag2)
						{
							buffer.Append(c);
						}
					}
					num++;
				}
				result = buffer.ToString();
			}
			return result;
		}

		/// <summary>
		/// isNew pushes kind for a fresh '{' (2) or '[' (3). False is the ',' path that reuses the
		/// kind already on the stack. The first call also creates the "json" root node and starts a
		/// "json" element.
		/// </summary>
		private void OpenContainer(bool isNew, int kind)
		{
			bool flag = isNew;
			if (flag)
			{
				this.containerStack.Push(kind);
			}
			flag = (this.domNode == null);
			if (flag)
			{
				this.domNode = new JuQ(this.domNode, "json", this.position);
				this.StartElement("json");
			}
			flag = (kind == 2);
			if (flag)
			{
				bool flag2 = this.buildDom;
				if (flag2)
				{
					this.domNode = new JuQ(this.domNode, this.position);
				}
				// In expand mode, a new container under a "[" path entry first passes T(num) + 1
				// to Y for that entry, then starts its own "{" or "[" element.
				flag2 = (this.expandArrays && isNew);
				if (flag2)
				{
					int num = this.elementPath.P() - 1;
					flag2 = num >= 0 && this.elementPath.T(num).Equals("[");
					if (flag2)
					{
						int value = this.elementIndexes.T(num) + 1;
						this.elementIndexes.Y(value, num);
					}
					this.StartElement("{");
				}
				this.state = 4;
			}
			else
			{
				bool flag2 = this.buildDom;
				if (flag2)
				{
					this.domNode = new JuQ(this.domNode, "", this.position);
				}
				flag2 = this.expandArrays;
				if (flag2)
				{
					flag2 = isNew;
					if (flag2)
					{
						int num = this.elementPath.P() - 1;
						flag2 = num >= 0 && this.elementPath.T(num).Equals("[");
						if (flag2)
						{
							int value = this.elementIndexes.T(num) + 1;
							this.elementIndexes.Y(value, num);
						}
						this.StartElement("[");
					}
				}
				else
				{
					// Outside expand mode, every array item, the first included, starts its own ""
					// element.
					this.StartElement("");
				}
				this.state = 5;
			}
		}

		private void CloseElement()
		{
			this.EndElement((this.domNode == null) ? "" : this.domNode.c());
		}

		/// <summary>
		/// With DOM, stores position in K. If j() returns a node, the current node is passed to its
		/// h and that node becomes current.
		/// </summary>
		private void EndElement(string name)
		{
			this.FinishElement(name);
			bool flag = this.buildDom;
			if (flag)
			{
				this.domNode.K = this.position;
				flag = (this.domNode.j() != null);
				if (flag)
				{
					this.domNode.j().h(this.domNode);
					this.domNode = this.domNode.j();
				}
			}
		}

		private void AppendToken(char ch)
		{
			this.tokenBuffer.Append(ch);
		}

		/// <summary>
		/// Kind 0 sends the unescaped value to FireCharacters and domNode.n.Ab. Kind 1 sends
		/// non-empty whitespace to FireIgnorable. Kind 2 starts an element named by the key, even
		/// an empty one. The token is always cleared.
		/// </summary>
		private void FlushToken(int kind)
		{
			switch (kind)
			{
			case 0:
			{
				bool flag = this.tokenBuffer.Length > 0;
				if (flag)
				{
					string text = this.Unescape(this.tokenBuffer.ToString());
					this.FireCharacters(text);
					bool flag2 = this.domNode != null;
					if (flag2)
					{
						this.domNode.n.Ab(text);
					}
				}
				break;
			}
			case 1:
			{
				bool flag = this.tokenBuffer.Length > 0;
				if (flag)
				{
					this.FireIgnorable(this.tokenBuffer.ToString());
				}
				break;
			}
			case 2:
				this.StartElement(this.tokenBuffer.ToString());
				break;
			}
			this.tokenBuffer.Clear();
		}

		private bool IsWhitespace(char ch)
		{
			bool result = ch == ' ' || ch == '\t' || ch == '\n' || ch == '\r' || ch == '\f' || this.extraWhitespace.IndexOf(ch) != -1;
			return result;
		}

		private bool IsNumberChar(char ch)
		{
			bool result = (ch >= '0' && ch <= '9') || (ch == '-' || ch == '+' || ch == '.' || ch == 'e') || ch == 'E';
			return result;
		}

		private bool IsValueTerminator(char ch)
		{
			bool result = ch == ',' || ch == '}' || ch == ']';
			return result;
		}

		/// <summary>
		/// Without DOM, the name is added to elementPath, with index -1 for "[" so that the first
		/// item's +1 makes it 0, and 0 for any other name.
		/// </summary>
		private void StartElement(string name)
		{
			bool flag = !this.buildDom;
			if (flag)
			{
				this.elementPath.Add(name);
				this.elementIndexes.Add(name.Equals("[") ? -1 : 0);
			}
			this.FireStartElement(name);
		}

		/// <summary>
		/// In DOM mode or with an empty path, only the event fires. In expand mode c runs on both
		/// lists only if the last entry matches: the same name, "]" for "[", or "}" for anything
		/// but "[". Otherwise the reported name comes from the path and c always runs.
		/// </summary>
		private void FinishElement(string name)
		{
			bool flag = this.buildDom || this.elementPath.P() <= 0;
			if (flag)
			{
				this.FireEndElement(name);
			}
			else
			{
				flag = this.expandArrays;
				if (flag)
				{
					this.FireEndElement(name);
					string last = this.elementPath.n(this.elementPath.P() - 1);
					flag = (last.Equals(name) || (name.Equals("]") && last.Equals("[")) || (name.Equals("}") && !last.Equals("[")));
					if (flag)
					{
						this.elementPath.c(this.elementPath.P() - 1);
						this.elementIndexes.c(this.elementIndexes.P() - 1);
					}
				}
				else
				{
					name = this.elementPath.n(this.elementPath.P() - 1);
					this.FireEndElement(name);
					this.elementPath.c(this.elementPath.P() - 1);
					this.elementIndexes.c(this.elementIndexes.P() - 1);
				}
			}
		}

		/// <summary>
		/// The Fire methods and rr forward to handler, and do nothing when it is null.
		/// </summary>
		public void FireCharacters(string text)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.Am(text);
			}
		}

		public void FireEndElement(string name)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.AI(name);
			}
		}

		public override void rr(int code, string message)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.ro(code, message);
			}
		}

		public void FireIgnorable(string text)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.AK(text);
			}
		}

		public void FireStartElement(string name)
		{
			bool flag = this.handler != null;
			if (flag)
			{
				this.handler.AN(name);
			}
		}

		/// <summary>
		/// Characters passed to InputChar since Reset. It is given to new JuQ nodes and stored in K
		/// when they end.
		/// </summary>
		private int position = 0;

		private int state = 0;

		/// <summary>
		/// Kinds of open containers: 2 for object, 3 for array.
		/// </summary>
		private IntStack containerStack = new IntStack();

		/// <summary>
		/// Filled only without DOM. It holds one name per open element, and elementIndexes keeps a
		/// number for each.
		/// </summary>
		private Jdg<string> elementPath = new Jdg<string>();

		private Jdg<int> elementIndexes = new Jdg<int>();

		protected internal JuQ domNode = null;

		protected internal JuQ selectedNode = null;

		private CharBuffer contentCache = null;

		private CharBuffer tokenBuffer = null;

		private bool buildDom = false;

		private bool useNodePath = true;

		private string extraWhitespace = "";

		private string currentXPath = "";

		private char previousChar = '\0';

		private bool inParenthesis = false;

		private int escapeCount = 0;

		private bool unescapeStrings = false;

		private bool allowTrailingContent = false;

		private bool expandArrays = false;

		private bool relaxedMatching = false;

		private Jew handler = null;
	}
}
