/*
 * Incremental JSON reader: Write appends text to a buffer and ReadChar consumes it through a
 * numbered state machine. Input may arrive in chunks, because a state that runs out of characters
 * returns and resumes on the next Write. With buildTree set, values become JsonNode objects
 * reached through Current; otherwise they become entries on a StringStack. An IntStack records
 * whether each open container is an object (2) or an array (3). Recognized pieces go to the
 * optional JsonEventSink through the Notify methods, and Select walks the built tree by path.
 */
using System;
using System.Globalization;

namespace DataProvider
{
	internal sealed class JsonParser : ParserBase
	{
		protected internal JsonNode Current = null;
		protected internal JsonNode Root = null;
		private int position = 0;
		/// <summary>
		/// States: 0 start, 1 before the root value, 4 before a key or "}", 5 before a value or
		/// element, 6 inside a key, 7 inside a string value, 8 inside a number, 9 inside a bare
		/// word, 10 before ":", 11 after a value, 13 after the root.
		/// </summary>
		private int state = 0;
		private string buffer = null;
		private int escapeCount = 0;
		/// <summary>
		/// When 0, tokens are taken as read; otherwise they pass through Decode with stripQuotes
		/// and unescape.
		/// </summary>
		private int decodeMode = 0;
		/// <summary>
		/// Start of the pending token; CurrentToken reads from here up to position - 1.
		/// </summary>
		private int tokenStart;
		private bool stripQuotes = false;
		private bool unescape = false;
		private bool buildTree = false;
		/// <summary>
		/// Last character handled, used to spot "{}", "[]" and a "}" right after ",".
		/// </summary>
		private char previousChar = '\0';
		private bool inParentheses = false;
		private bool isScalarRoot = false;
		private bool lenientTrailing = false;
		private bool trackTokens = false;
		private bool matchDescendants = false;
		private bool appendMode = true;
		private bool countElements = false;
		private bool notifyFirst = false;
		/// <summary>
		/// Holds 2 for each open object and 3 for each open array, innermost on top.
		/// </summary>
		private IntStack containerStack = new IntStack();
		private StringStack tokenStack = null;
		private JsonEventSink sink = null;
		public JsonParser(object sink, object source) : base(source)
		{
			// A sink that is not a JsonEventSink leaves sink null, and every notification is then
			// dropped.
			this.sink = sink as JsonEventSink;
			Initialize();
		}

		private void Initialize()
		{
			previousChar = '\0';
			escapeCount = 0;
			position = 0;
			state = 0;
			inParentheses = false;
			isScalarRoot = false;
			containerStack.Reset();
			tokenStack = null;
			tokenStart = 1;
			buffer = null;
			Current = null;
			Root = null;
			((TextEncoderBase)this).Y("utf-8");
		}

		protected internal override string ReadContent(RequestContext context)
		{
			// Only the CacheContent key is handled here: depending on context.N() it either
			// returns appendMode as text or sets it from context.f(); other keys go to the base.
			if (!context.s("CacheContent"))
			{
				return base.ReadContent(context);
			}
			if (context.N())
			{
				return string.Concat(GetAppendMode());
			}
			SetAppendMode(context.f());
			return "";
		}

		public void SetBuildTree(bool value)
		{
			buildTree = value;
		}

		public void SetAppendMode(bool value)
		{
			appendMode = value;
		}

		public void SetMatchDescendants(bool value)
		{
			matchDescendants = value;
		}

		public bool GetAppendMode()
		{
			return appendMode;
		}

		public JsonNode SelectNode(string path)
		{
			return Select(path, false);
		}

		/// <summary>
		/// A leading "/" or "$", or a null Root, starts from Current instead of Root; for slash
		/// paths this flag is also passed as atRoot, so the first step must name the start node
		/// itself.
		/// </summary>
		public JsonNode Select(string path, bool useExpression)
		{
			bool fromTop;
			JsonNode node = Root;
			if (useExpression)
			{
				PathStep expression = new PathStep();
				expression.G(path);
				fromTop = path.StartsWith("$") || Root == null;
				if (fromTop)
				{
					node = Current;
				}
				if (expression.X() && node != null)
				{
					node = node.SelectExpression(expression);
				}
			}
			else
			{
				fromTop = path.StartsWith("/") || Root == null;
				PathTokenizer tokens = new PathTokenizer(path, "/");
				if (fromTop)
				{
					node = Current;
				}
				if (tokens.N() && node != null)
				{
					node = node.SelectPath(tokens, fromTop, matchDescendants);
				}
			}
			return node;
		}

		public void Write(string text)
		{
			if (buffer == null)
			{
				buffer = text;
			}
			else if (appendMode)
			{
				buffer += text;
			}
			else
			{
				TextBuilder builder = new TextBuilder();
				builder.tx(StringHelper2.N(buffer, tokenStart - 1));
				tokenStart = 1;
				position = builder.f();
				builder.tx(text);
				buffer = builder.ToString();
			}
			// end is fixed before the loop, and one ReadChar call may consume many characters, so
			// the loop runs until every character of the new text has been consumed.
			int end = position + text.Length;
			while (end > position)
			{
				ReadChar();
			}
		}

		private void ReadChar()
		{
			char ch = buffer[position];
			// Characters at or above 128 get class 8; lower ones are looked up in CharClasses.
			int charClass = 8;
			if (ch < 128)
			{
				charClass = CharClasses[ch];
			}
			position++;
			if (state == 0)
			{
				// A leading U+FEFF byte order mark is skipped while state stays 0.
				if (ch == '\uFEFF')
				{
					previousChar = ch;
					return;
				}
				state = 1;
				// A "(" before the root is remembered so that state 13 accepts one matching ")".
				if (ch == '(')
				{
					inParentheses = true;
					tokenStart = position;
					previousChar = ch;
					return;
				}
			}
			switch (state)
			{
				case 1:
				{
					// Class-1 characters are skipped; if the buffer ends first, the call returns
					// in the same state and the next Write resumes the scan. States 4, 5, 10 and
					// 11 use the same pattern.
					while (charClass == 1)
					{
						if (position >= buffer.Length)
						{
							return;
						}
						ch = buffer[position++];
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					FlushToken(1);
					switch (ch)
					{
						case '{':
						{
							OpenContainer(true, 2);
							break;
						}
						case '[':
						{
							OpenContainer(true, 3);
							break;
						}
						default:
						{
							// Any other first character makes a scalar root: a string, a run of
							// class-2 characters, or a bare word that must be true, false or null.
							isScalarRoot = true;
							tokenStart = position - 1;
							if (ch == '"')
							{
								state = 7;
							}
							else if (charClass == 2)
							{
								while (charClass == 2)
								{
									if (position >= buffer.Length)
									{
										// Running off the end pushes position one past the buffer
										// so CurrentToken's end index of position - 1 reaches the
										// final character; position is clamped back afterwards.
										position++;
										break;
									}
									ch = buffer[position++];
									charClass = ch < 128 ? CharClasses[ch] : 8;
								}
								FlushToken(0);
								if (position > buffer.Length)
								{
									position = buffer.Length;
									tokenStart = position;
								}
								state = 13;
								return;
							}
							else
							{
								while (charClass != 1)
								{
									if (position >= buffer.Length)
									{
										position++;
										break;
									}
									ch = buffer[position++];
									charClass = ch < 128 ? CharClasses[ch] : 8;
								}
								string word = CurrentToken();
								if (word.Equals("true") || word.Equals("false") || word.Equals("null"))
								{
									FlushToken(0);
									if (position > buffer.Length)
									{
										position = buffer.Length;
										tokenStart = position;
									}
									state = 13;
								}
								else
								{
									// Every syntax error throws ErrorMessages2 with code 10232.
									throw new ErrorMessages2(10232, "Invalid JSON markup.");
								}
							}
							break;
						}
					}
					break;
				}
				case 4:
				{
					while (charClass == 1)
					{
						if (position >= buffer.Length)
						{
							return;
						}
						ch = buffer[position++];
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					escapeCount = 0;
					FlushToken(1);
					switch (ch)
					{
						case '}':
						{
							// A "}" here goes back to state 11: position steps back and ReadChar
							// runs again, so an empty object closes there.
							state = 11;
							position--;
							ReadChar();
							break;
						}
						case '"':
						{
							state = 6;
							break;
						}
						default:
						{
							throw new ErrorMessages2(10232, "Invalid JSON markup.");
						}
					}
					break;
				}
				case 5:
				{
					while (charClass == 1)
					{
						if (position >= buffer.Length)
						{
							return;
						}
						ch = buffer[position++];
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					escapeCount = 0;
					FlushToken(1);
					// tokenStart moves back one so the value's first character, already consumed,
					// belongs to the token; in tree mode ValueOffset records that start.
					tokenStart--;
					if (buildTree)
					{
						Current.ValueOffset = tokenStart;
					}
					// A class-2 character starts a number (state 8), quotes and brackets are
					// handled below, and any other character starts a bare word (state 9).
					if (charClass == 2)
					{
						state = 8;
					}
					else
					{
						switch (ch)
						{
							case '"':
							{
								state = 7;
								break;
							}
							case '{':
							{
								OpenContainer(true, 2);
								break;
							}
							case '[':
							{
								OpenContainer(true, 3);
								break;
							}
							case ']':
							{
								state = 11;
								position--;
								ReadChar();
								break;
							}
							default:
							{
								state = 9;
								break;
							}
						}
					}
					break;
				}
				case 10:
				{
					while (charClass == 1)
					{
						if (position >= buffer.Length)
						{
							return;
						}
						ch = buffer[position++];
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					FlushToken(1);
					if (ch == ':')
					{
						state = 5;
					}
					else
					{
						throw new ErrorMessages2(10232, "Invalid JSON markup.");
					}
					break;
				}
				case 11:
				{
					while (charClass == 1)
					{
						if (position >= buffer.Length)
						{
							return;
						}
						ch = buffer[position++];
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					FlushToken(1);
					switch (ch)
					{
						// "," reopens the current container kind without pushing, so the next key
						// (state 4) or element (state 5) follows.
						case ',':
						{
							OpenContainer(false, containerStack.Peek());
							break;
						}
						case '}':
						{
							// The closing brace must match the innermost open container.
							if (containerStack.Pop() != 2)
							{
								throw new ErrorMessages2(10232, "Invalid JSON markup.");
							}
							// In tree mode, "{" and "," each create a pending member node; a "}"
							// right after them finds that node unfilled, so Current moves to its
							// parent and the node is never linked.
							if (buildTree && (previousChar == '{' || previousChar == ','))
							{
								Current = Current.GetParent();
							}
							if (trackTokens)
							{
								PopToken("}");
								if (buildTree)
								{
									CloseValue(0);
								}
								else
								{
									string top = tokenStack.Peek();
									if (!top.Equals("["))
									{
										tokenStack.SetFlag(0);
										PopToken(top);
									}
								}
							}
							else
							{
								CloseValue(0);
							}
							// An empty container stack means the root value is complete, and state
							// 13 applies from then on.
							if (containerStack.GetCount() == 0)
							{
								state = 13;
							}
							break;
						}
						case ']':
						{
							if (containerStack.Pop() != 3)
							{
								throw new ErrorMessages2(10232, "Invalid JSON markup.");
							}
							// For "[]" the pending element node is dropped in tree mode, and
							// without trackTokens the empty token pushed by OpenContainer is
							// popped.
							if (previousChar == '[')
							{
								if (!trackTokens)
								{
									PopToken("");
								}
								if (buildTree)
								{
									Current = Current.GetParent();
								}
							}
							if (trackTokens)
							{
								PopToken("]");
								if (buildTree)
								{
									CloseValue(1);
								}
								else
								{
									string top = tokenStack.Peek();
									if (!top.Equals("["))
									{
										if (countElements && previousChar == '"')
										{
											tokenStack.IncrementTopFlag();
										}
										tokenStack.SetFlag(1);
										PopToken(top);
									}
								}
							}
							else
							{
								CloseValue(1);
							}
							if (containerStack.GetCount() == 0)
							{
								state = 13;
							}
							break;
						}
						default:
						{
							throw new ErrorMessages2(10232, "Invalid JSON markup.");
						}
					}
					break;
				}
				case 6:
				{
					while (true)
					{
						if (escapeCount == 0)
						{
							if (ch == '\\')
							{
								escapeCount = 1;
							}
							else if (ch == '"')
							{
								if (Current != null)
								{
									// The key becomes the pending node's name; FlushToken(2)
									// pushes it as a token, and state 10 then expects ":".
									Current.SetName(decodeMode == 0 ? CurrentToken() : Decode(buffer, tokenStart, position - 1));
								}
								FlushToken(2);
								state = 10;
								break;
							}
						}
						else
						{
							escapeCount--;
							if (ch == 'u')
							{
								escapeCount = 4;
							}
						}
						if (position >= buffer.Length)
						{
							return;
						}
						ch = buffer[position++];
					}
					break;
				}
				case 7:
				{
					while (true)
					{
						if (escapeCount == 0)
						{
							if (ch == '\\')
							{
								escapeCount = 1;
							}
							else if (ch == '"')
							{
								// position is raised by one so the closing quote falls inside the
								// flushed token, then lowered again so the next read starts just
								// after the quote.
								position++;
								FlushToken(0);
								if (isScalarRoot)
								{
									position--;
									state = 13;
									return;
								}
								// When tokens are tracked without a tree and the innermost token
								// is "[", an array element goes to PopToken with an empty token
								// instead of CloseValue.
								if (trackTokens && !buildTree && tokenStack.Peek().Equals("["))
								{
									if (countElements)
									{
										tokenStack.IncrementTopFlag();
									}
									PopToken("");
								}
								else
								{
									CloseValue(2);
								}
								state = 11;
								position--;
								tokenStart = position;
								break;
							}
						}
						else
						{
							escapeCount--;
							if (ch == 'u')
							{
								escapeCount = 4;
							}
						}
						if (position >= buffer.Length)
						{
							return;
						}
						ch = buffer[position++];
					}
					break;
				}
				case 8:
				{
					// Classes 1 and 4 are the only ones that share a bit with 5 (1 & 5 = 1, 4 & 5
					// = 4, while 2 and 8 give 0), so they end the number; class 2 extends it, and
					// anything else is an error.
					if ((charClass & 5) > 0)
					{
						FlushToken(0);
						if (trackTokens && !buildTree && tokenStack.Peek().Equals("["))
						{
							if (countElements)
							{
								tokenStack.IncrementTopFlag();
							}
							PopToken("");
						}
						else
						{
							CloseValue(3);
						}
						state = 11;
						// Stepping back makes state 11 read the terminating character again.
						position--;
						tokenStart = position;
					}
					else if (charClass == 2)
					{
						do
						{
							if (position >= buffer.Length)
							{
								return;
							}
							ch = buffer[position++];
							charClass = ch < 128 ? CharClasses[ch] : 8;
						}
						while (charClass == 2);
						// Backs up so the character that ended the run is examined by the next
						// ReadChar, still in state 8.
						position--;
					}
					else
					{
						throw new ErrorMessages2(10232, "Invalid JSON markup.");
					}
					break;
				}
				case 9:
				{
					if ((charClass & 5) > 0)
					{
						string word = CurrentToken();
						int kind = 0;
						// Booleans close with kind 4 and null with kind 5; any other word is an
						// error.
						if (ColumnDefinitionBuilder.W(word, "true") || ColumnDefinitionBuilder.W(word, "false"))
						{
							kind = 4;
						}
						else if (ColumnDefinitionBuilder.W(word, "null"))
						{
							kind = 5;
						}
						else
						{
							throw new ErrorMessages2(10232, "Invalid JSON markup.");
						}
						FlushToken(0);
						if (trackTokens && !buildTree && tokenStack.Peek().Equals("["))
						{
							if (countElements)
							{
								tokenStack.IncrementTopFlag();
							}
							PopToken("");
						}
						else
						{
							CloseValue(kind);
						}
						state = 11;
						position--;
						tokenStart = position;
					}
					else if (position - tokenStart - 1 >= 5)
					{
						throw new ErrorMessages2(10232, "Invalid JSON markup.");
					}
					break;
				}
				case 13:
				{
					// After the root, class-1 characters and one ")" for a leading "(" are
					// accepted; anything else throws unless lenientTrailing is set.
					if (inParentheses && ch == ')')
					{
						inParentheses = false;
					}
					else if (!lenientTrailing && charClass != 1)
					{
						throw new ErrorMessages2(10232, "Invalid JSON markup.");
					}
					break;
				}
			}
			// Early returns at the buffer end skip this update.
			previousChar = ch;
		}

		private int IndexOf(char value, string text, int start, int end)
		{
			for (int i = start; i < end; i++)
			{
				if (value == text[i])
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Optionally drops one surrounding quote on each side; with unescape on, it rebuilds the
		/// text with JSON escapes replaced, keeping unknown escapes and a trailing lone backslash
		/// as written.
		/// </summary>
		private string Decode(string text, int start, int end)
		{
			if (stripQuotes)
			{
				if (start < end && text[start] == '"')
				{
					start++;
				}
				if (start < end && text[end - 1] == '"')
				{
					end--;
				}
			}
			if (end - start < 1)
			{
				return "";
			}
			if (!unescape)
			{
				return StringHelper2.v(text, start, end);
			}
			int slash = IndexOf('\\', text, start, end);
			if (slash < 0)
			{
				return StringHelper2.v(text, start, end);
			}
			TextBuilder builder = new TextBuilder();
			while (slash >= 0)
			{
				if (start < slash)
				{
					builder.tx(StringHelper2.v(text, start, slash));
				}
				slash++;
				start = slash + 1;
				if (slash >= end)
				{
					builder.tx('\\');
					break;
				}
				char escaped = text[slash];
				switch (escaped)
				{
					case '"':
					case '/':
					case '\\':
					{
						builder.tx(escaped);
						break;
					}
					case 'b':
					{
						builder.tx('\b');
						break;
					}
					case 'f':
					{
						builder.tx('\f');
						break;
					}
					case 'n':
					{
						builder.tx('\n');
						break;
					}
					case 'r':
					{
						builder.tx('\r');
						break;
					}
					case 't':
					{
						builder.tx('\t');
						break;
					}
					case 'u':
					{
						if (slash + 4 < end)
						{
							int high = int.Parse(StringHelper2.v(text, slash + 1, slash + 3), NumberStyles.HexNumber) & 255;
							int low = int.Parse(StringHelper2.v(text, slash + 3, slash + 5), NumberStyles.HexNumber) & 255;
							builder.tx((char)(high << 8 | low));
							start += 4;
						}
						else
						{
							builder.tx('\\');
							builder.tx(escaped);
						}
						break;
					}
					default:
					{
						builder.tx('\\');
						builder.tx(escaped);
						break;
					}
				}
				slash = IndexOf('\\', text, start, end);
			}
			if (start < end)
			{
				builder.tx(StringHelper2.v(text, start, end));
			}
			return builder.ToString();
		}

		/// <summary>
		/// isNew is true for "{" or "[" and pushes type 2 or 3; "," passes false and reuses the
		/// current type. Objects then go to state 4 and arrays to state 5, and tokenStart moves to
		/// position.
		/// </summary>
		private void OpenContainer(bool isNew, int type)
		{
			if (isNew)
			{
				containerStack.Push(type);
			}
			if (buildTree)
			{
				if (Current == null)
				{
					// In tree mode the first container gets a parentless "json" node as the top of
					// the tree.
					Current = new JsonNode(Current, "json", position - 1);
					PushToken("json");
				}
			}
			else if (tokenStack == null)
			{
				tokenStack = new StringStack();
				PushToken("json");
			}
			if (type == 2)
			{
				if (buildTree)
				{
					Current = new JsonNode(Current, position);
				}
				if (trackTokens && isNew)
				{
					if (!buildTree && countElements && tokenStack.Peek().Equals("["))
					{
						tokenStack.IncrementTopFlag();
					}
					PushToken("{");
				}
				state = 4;
			}
			else
			{
				if (buildTree)
				{
					Current = new JsonNode(Current, "", position);
				}
				if (trackTokens)
				{
					if (isNew)
					{
						if (!buildTree && countElements && tokenStack.Peek().Equals("["))
						{
							tokenStack.IncrementTopFlag();
						}
						PushToken("[");
					}
				}
				else
				{
					// Without trackTokens, each element start pushes an empty token, which
					// CloseValue pops when the element ends.
					PushToken("");
				}
				state = 5;
			}
			tokenStart = position;
		}

		/// <summary>
		/// Kinds: 0 object, 1 array, 2 string, 3 number, 4 boolean, 5 null. In tree mode the node
		/// gets its end offset and kind, is linked under its parent and replaced by the parent; the
		/// top node has no parent and stays Current. Otherwise the kind becomes the stack flag and
		/// the top token is popped.
		/// </summary>
		private void CloseValue(int kind)
		{
			if (buildTree)
			{
				Current.ContentEnd = position;
				Current.SetKind(kind);
				NotifyValue(Current.GetName());
				if (Current.GetParent() != null)
				{
					Current.GetParent().AppendChild(Current);
					Current = Current.GetParent();
				}
			}
			else
			{
				tokenStack.SetFlag(kind);
				PopToken(tokenStack.Peek());
			}
		}

		private string CurrentToken()
		{
			return StringHelper2.v(buffer, tokenStart, position - 1);
		}

		/// <summary>
		/// Mode 0 reports and stores a value, mode 1 reports skipped text, and mode 2 pushes a key.
		/// A token counts as non-empty when position - tokenStart &gt; 1, because position is
		/// already one past the current character.
		/// </summary>
		private void FlushToken(int mode)
		{
			switch (mode)
			{
				case 0:
				{
					if (position - tokenStart > 1)
					{
						string value = decodeMode == 0 ? CurrentToken() : Decode(buffer, tokenStart, position - 1);
						NotifyName(value);
						if (Current != null)
						{
							Current.Content.tx(value);
						}
					}
					break;
				}
				case 1:
				{
					if (position - tokenStart > 1)
					{
						NotifyText(CurrentToken());
					}
					break;
				}
				case 2:
				{
					PushToken(CurrentToken());
					break;
				}
			}
			tokenStart = position;
		}

		/// <summary>
		/// Tree mode only notifies; otherwise the token is stacked, and with countElements its
		/// counter starts at -1 for "[" and 0 otherwise.
		/// </summary>
		private void PushToken(string token)
		{
			if (!buildTree)
			{
				tokenStack.Push(token);
				if (countElements)
				{
					tokenStack.SetTopFlag(token.Equals("[") ? -1 : 0);
				}
			}
			NotifyToken(token);
		}

		/// <summary>
		/// notifyFirst decides whether the sink hears the token before or after the stack changes.
		/// With trackTokens the top is popped when it equals the token, when "]" meets "[", or when
		/// "}" meets anything but "[".
		/// </summary>
		private void PopToken(string token)
		{
			if (!buildTree && tokenStack.GetCount() > 0)
			{
				if (trackTokens)
				{
					if (notifyFirst)
					{
						NotifyValue(token);
					}
					string top = tokenStack.Peek();
					bool keep;
					if (top.Equals(token) || (token.Equals("]") && top.Equals("[")))
					{
						keep = false;
					}
					else
					{
						keep = !token.Equals("}") || !top.Equals("{") && top.Equals("[");
					}
					if (!keep)
					{
						tokenStack.Pop();
					}
				}
				else
				{
					if (notifyFirst)
					{
						NotifyValue(token);
					}
					tokenStack.Pop();
				}
			}
			if (!notifyFirst)
			{
				NotifyValue(token);
			}
		}

		public void NotifyName(string text)
		{
			if (sink != null)
			{
				sink.A(text);
			}
		}

		public void NotifyValue(string text)
		{
			if (sink != null)
			{
				sink.g(text);
			}
		}

		public override void ReportError(int code, string message)
		{
			if (sink != null)
			{
				sink.B(code, message);
			}
		}

		public void NotifyText(string text)
		{
			if (sink != null)
			{
				sink.k(text);
			}
		}

		public void NotifyToken(string text)
		{
			if (sink != null)
			{
				sink.i(text);
			}
		}

		/// <summary>
		/// Class of each character code below 128; ReadChar compares it with 1 and 2 or masks it
		/// with 5.
		/// </summary>
		private static readonly int[] CharClasses = new int[] {8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1, 8, 1, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8};
	}
}
