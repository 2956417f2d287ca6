/*
 * Turns a streamed DynamoDB JSON response into flat rows. Text given to Write goes through a
 * JsonTokenReader that calls back StartElement, Value and EndElement. Until an Items name is seen,
 * the writer only tracks a dotted top-level path and stores values named in nameMap as result
 * attributes. Inside Items it keeps a StackEntry stack and a separator-joined path, adds one
 * name/value pair per scalar to row, captures subtrees as JSON text, and flushes one row per item
 * to the listener or, with none, to the editor. Start must precede Write.
 */
using System;

namespace QueryEngine
{
	class JsonItemWriter : ILogWriter, ITextBufferWriter
	{
		private readonly IDocumentEditor editor;
		private JsonTokenReader reader;

		private readonly string charset = "utf-8";

		private readonly SqlBuilder path = new SqlBuilder();
		private readonly KeyValueList row = new KeyValueList();
		/// <summary>
		/// Each entry holds a level, a kind and the arrayIndex at push time. Kind 7 marks Items,
		/// kind 4 an attribute name, and kind 6 a name below an attribute with its DynamoTypeMapper
		/// code as level.
		/// </summary>
		private readonly FrameStack<StackEntry> stack = new FrameStack<StackEntry>();
		/// <summary>
		/// JSON text of the subtree being captured, emitted under captureName when the subtree
		/// closes.
		/// </summary>
		private readonly SqlBuilder capture = new SqlBuilder();
		
		/// <summary>
		/// Position in the current array; saved in each kind-6 entry and restored from it when an
		/// array closes.
		/// </summary>
		protected internal int arrayIndex = 0;
		protected internal char separator = '.';

		private IPageListener listener = null;
		private IWriteCallback pathHandler = null;
		
		/// <summary>
		/// At -1 no array index counts as past the limit, since ExceedsMaxDepth needs a positive
		/// value.
		/// </summary>
		private int maxDepth = -1;
		
		private bool atRoot = true;
		private Exception error = null;
		
		private string currentValue = null;
		/// <summary>
		/// With a prefix, values are only emitted while the path is inside that prefix
		/// (insidePrefix).
		/// </summary>
		private string prefix = null;

		private bool hasPrefix = false;
		private bool insidePrefix = false;
		private bool capturing = false;
		private int captureLevel = 0;
		private string captureName = null;

		private bool useCustomName = false;
		private string customName = null;
		
		private ConnectionContext3 nameMap = new ConnectionContext3();
		private ConnectionContext3 resultAttributes = new ConnectionContext3();
		/// <summary>
		/// Dotted names seen outside Items, for example json.NextToken, matched against nameMap
		/// keys.
		/// </summary>
		private SqlBuilder topLevelPath = new SqlBuilder();

		/// <summary>
		/// Set once arrayIndex passes maxDepth; Emit drops values while it holds.
		/// </summary>
		internal bool inArrayRoot = false;

		public JsonItemWriter(IDocumentEditor i)
		{
			editor = i;
		}

		public void SetListener(IPageListener i)
		{
			listener = i;
		}

		public void Start()
		{
			// The reader is created only here, so Write before Start has no reader to feed.
			reader = new JsonTokenReader(this);

			ConfigureParser();

			stack.C();
		}

		public void SetSeparator(char i)
		{
			separator = i;
		}

		public void SetAttributes(ConnectionContext3 i)
		{
			row.SetMap(i);
		}

		public void SetAtRoot(bool i)
		{
			atRoot = i;
		}

		public void SetMaxDepth(int i)
		{
			maxDepth = i;
		}

		public void SetNameMap(ConnectionContext3 i)
		{
			nameMap = i;
		}

		public ConnectionContext3 GetResultAttributes()
		{
			ConnectionContext3 i = resultAttributes;
			return i;
		}

		public void SetPathHandler(IWriteCallback i)
		{
			pathHandler = i;
		}

		public void SetCustomName(string i)
		{
			customName = i;

			if (!StringUtil.wF(i))
			{
				useCustomName = true;
			}
		}

		public void SetPrefix(string i)
		{
			if (i != null)
			{
				hasPrefix = true;
				prefix = i;
			}
		}

		public void Write(char[] i, int m, int o)
		{
			// A failure stored by an earlier callback is thrown before more text is parsed.
			ThrowIfError();

			try
			{
				reader.d(i, m, o);
			}
			catch (Exception q)
			{
				RaiseParseError(q);
			}
		}

		public void Finish()
		{
			// Stack and row are cleared before any stored error is thrown, so the writer is reset
			// either way.
			stack.C();

			row.Reset();

			ThrowIfError();
		}

		private void ConfigureParser()
		{
			reader.F(false);
			reader.j("CacheContent=False");
			reader.j("TrackNameStackIndexes=True");
			reader.j("FireEndElementBeforeStackUpdate=True");
			reader.j("Charset=" + charset);
			reader.j("InputFormat=0");
			reader.j("FireEventsOnBrackets=True");
		}

		public void Restart()
		{
			reader.Y();

			ConfigureParser();
		}

		public void WriteChars(char[] i)
		{
			Write(i, 0, i.Length);
		}

		public void WriteRange(char[] i, int m, int o)
		{
			Write(i, m, o);
		}

		public void BeginDocument()
		{
			Restart();
		}

		public void EndDocument()
		{
			Finish();
		}

		public void StartElement(string i)
		{
			if (stack.V() == 0)
			{
				// Items pushes the kind-7 entry that sends later events to HandleStartElement and
				// HandleEndElement.
				if (i.Equals("Items"))
				{
					stack.S(new StackEntry(- 1, 7, 0));
				}

				if (!i.Equals("{") && !i.Equals("["))
				{
					// Names are joined with dots, so json then NextToken give json.NextToken.
					topLevelPath.Py(topLevelPath.C() == 0 ? "" : ".").Py(i);
				}
			}
			else
			{
				HandleStartElement(i);
			}
		}

		public void Value(string i)
		{
			if (error != null)
			{
				return;
			}

			try
			{
				// Reader type 5 stores null and type 2 goes through StringUtil.wq; an exception is
				// kept in error instead of escaping the callback.
				if (reader.T() == 5)
				{
					currentValue = null;
				}
				else if (reader.T() == 2)
				{
					currentValue = StringUtil.wq(i, true);
				}
				else
				{
					currentValue = i;
				}

				return;
			}
			catch (Exception m)
			{
				error = m;
			}
		}

		public void EndElement(string i)
		{
			if (stack.V() > 0)
			{
				HandleEndElement(i);
			}
			else
			{
				if (!i.Equals("}") && !i.Equals("]"))
				{
					// A value under a mapped path is stored by its mapped name, then the last name
					// and its dot are cut. For json.NextToken that passes 14-9-1=4 to W.
					if (nameMap.ContainsKey(topLevelPath.ToString()))
					{
						resultAttributes.R(nameMap.U(topLevelPath.ToString()), currentValue);
					}

					if (topLevelPath.C() == i.Length)
					{
						topLevelPath.W(0);
					}
					else
					{
						topLevelPath.W(topLevelPath.C() - i.Length - 1);
					}
				}
			}
		}

		public void OnStartObject()
		{
		}

		public void OnComment(int i, string m)
		{
		}

		public void OnWhitespace(string i)
		{
		}

		public void OnBoolean(string i)
		{
		}

		public void OnEndOfInput()
		{
		}

		private void HandleStartElement(string i)
		{
			int m = JsonItemWriter.TokenClassifier.GetTokenKind(i);
			int o = stack.x().GetKind();
			int q = stack.x().GetLevel();

			if (m == 0)
			{
				// Capture starts at an object directly under Items when a custom name is set. It
				// also starts, with atRoot false, under a kind-6 entry whose stack.e(V()-2) level
				// is not 0. It never starts while a prefix is set but not yet entered.
				if ((useCustomName && o == 7) || (!atRoot && q == 6 && stack.e(stack.V() - 2).GetLevel() != 0))
				{
					if (!capturing && !(hasPrefix && !insidePrefix))
					{
						BeginCapture();
					}
				}

				if (q == 0)
				{
					if (hasPrefix && !insidePrefix)
					{
						// An object met at exactly the prefix path enters it, resetting the row
						// before its elements are read.
						if (path.C() == prefix.Length && path.ToString().Equals(prefix))
						{
							row.Reset();

							insidePrefix = true;
						}
					}

					// Objects under a level-0 entry are array elements, so the path gets
					// [arrayIndex].
					AppendIndex();
				}
			}
			else if (m == 2)
			{
				// A new array counts from 0; the outer position survives in the kind-6 entry
				// pushed before it.
				arrayIndex = 0;

				if (q == 0 || q == 1 || q == 3 || q == 4)
				{
					if ((!atRoot && arrayIndex == maxDepth) || (atRoot && maxDepth == 0))
					{
						if (!capturing && !(hasPrefix && !insidePrefix))
						{
							BeginCapture();
						}
					}
				}
			}
			else if (o == 7 || q == 6)
			{
				// A name directly under Items or a level-6 entry is an attribute name: it pushes a
				// kind-4 entry and extends the path.
				stack.S(new StackEntry(- 1, 4, 0));

				AppendPath(StringUtil.ws(i));
			}
			else if (o == 4 || o == 6)
			{
				// A name under an attribute pushes a kind-6 entry that keeps the current
				// arrayIndex for restoring later.
				stack.S(new StackEntry(DynamoTypeMapper.GetDynamoTypeCode(i), 6, arrayIndex));
			}

			if (capturing && !IsSkippedToken(o, q, i, m))
			{
				if (capture.C() > 0)
				{
					char r = capture.V(capture.C() - 1);

					// A comma is added after } or ], or under a kind-6 or kind-7 entry after any
					// character other than {, [ or :.
					if (!(r != '}' && r != ']' && ((o != 6 && o != 7) || (r == '{' || r == '[' || r == ':'))))
					{
						capture.Py(",");
					}
				}

				if (m == - 1)
				{
					// Names are captured quoted and followed by a colon; brackets go in as they
					// are.
					capture.Py("\"").Py(i).Py("\":");
				}
				else
				{
					capture.Py(i);
				}
			}
		}

		private void HandleEndElement(string i)
		{
			int m = JsonItemWriter.TokenClassifier.GetTokenKind(i);
			int o = stack.x().GetKind();
			int q = stack.x().GetLevel();
			bool r;

			if (m == 1)
			{
				if (q == 0)
				{
					if (hasPrefix && insidePrefix)
					{
						// At the close of a prefix element, the path is the prefix plus [n], so
						// its element's _index value is emitted and the row flushed.
						r = path.C() == prefix.Length + IndexSuffixLength(arrayIndex);

						if (r)
						{
							AppendPath("_index");
							Emit(path.ToString(), "" + arrayIndex);
							RemovePathSegment("_index");
							FlushRow();
						}
					}
				}

				// An object closing directly under Items ends one item, which becomes a row unless
				// a custom name or prefix flushes rows elsewhere.
				if (stack.x().GetKind() == 7)
				{
					if (!useCustomName && !hasPrefix)
					{
						FlushRow();
					}

					row.Reset();
				}

				if (q == 0)
				{
					// RemoveIndex must run before arrayIndex++, because it cuts as many digits as
					// AppendIndex wrote for the same index.
					RemoveIndex();

					arrayIndex++;
					inArrayRoot = ExceedsMaxDepth();
				}

				if (capturing && !IsSkippedToken(o, q, i, m))
				{
					capture.Py(i);
				}

				if ((useCustomName && o == 7) || q == 6)
				{
					// Capture ends only at the stack depth where it began; the text is emitted and
					// the capture state cleared.
					if (captureLevel == stack.V())
					{
						Emit(captureName, capture.ToString());

						capturing = false;
						capture.W(0);
						captureLevel = 0;
						captureName = null;

						if (useCustomName)
						{
							FlushRow();
						}
					}
				}
			}
			else if (m == 3)
			{
				if (hasPrefix && insidePrefix)
				{
					if (path.ToString().StartsWith(prefix) && path.C() == prefix.Length)
					{
						insidePrefix = false;
					}
				}

				// Closing an array restores the index saved in the enclosing entry, so a parent
				// array continues from its own position.
				arrayIndex = stack.x().GetIndex();
				inArrayRoot = ExceedsMaxDepth();

				if (capturing)
				{
					if (!IsSkippedToken(o, q, i, m))
					{
						capture.Py(i);
					}

					if (captureLevel == stack.V())
					{
						Emit(captureName, capture.ToString());

						capturing = false;
						capture.W(0);
						captureLevel = 0;
						captureName = null;
					}
				}

				if (o == 7)
				{
					// Closing Items pops its entry, so later names go back to the top-level path.
					stack.k();
				}
			}
			else if (o == 6)
			{
				switch (q)
				{
					case 1:
					case 3:
					case 4:
						// An empty-name end under a level 1, 3 or 4 entry is one array element,
						// emitted with its own [index] and counted; a named end pops the entry.
						if (!i.Equals(""))
						{
							stack.k();
						}
						else
						{
							AppendIndex();

							if (!capturing)
							{
								Emit(path.ToString(), currentValue);
							}

							RemoveIndex();
							
							arrayIndex++;
							inArrayRoot = ExceedsMaxDepth();
							
							if (capturing)
							{
								// Tested after arrayIndex++, so the first element sees 1 (no
								// comma) and the second sees 2.
								if (arrayIndex > 1)
								{
									capture.Py(",");
								}

								AppendCapturedValue(q);
							}
						}
						break;
					default:
						// Level 0 and level 6 entries hold nested content and emit nothing when
						// they close.
						if (q != 0 && q != 6)
						{
							if (q == 9)
							{
								if (LikeMatcher.M(currentValue, "true"))
								{
									currentValue = null;
								}
							}

							if (!capturing)
							{
								Emit(path.ToString(), currentValue);
							}
							if (capturing)
							{
								AppendCapturedValue(DynamoTypeMapper.GetDynamoTypeCode(i));
							}
						}

						stack.k();
						break;
				}
			}
			else if (o == 4)
			{
				// Closing an attribute name removes it from the path and pops its entry.
				RemovePathSegment(StringUtil.ws(i));
				stack.k();
			}
		}

		private void BeginCapture()
		{
			// Stack depth at the start, compared on end events to find the matching close.
			captureLevel = stack.V();
			capturing = true;

			if (useCustomName)
			{
				captureName = this.customName;
			}
			else
			{
				captureName = path.ToString();
			}
		}

		private void AppendCapturedValue(int i)
		{
			// Null becomes null, codes 8 and 3 are written bare, and all others are quoted.
			if (currentValue == null)
			{
				capture.Py("null");
			}
			else if (i == 8 || i == 3)
			{
				capture.Py(currentValue);
			}
			else
			{
				capture.Py("\"").Py(currentValue).Py("\"");
			}
		}

		public virtual void AppendPath(string i)
		{
			// No separator goes before the first segment, so a then b give a.b with '.'.
			path.Py(path.C() == 0 ? i : separator + i);

			if (pathHandler != null)
			{
				pathHandler.PushName(i);
			}
		}

		public virtual void AppendIndex()
		{
			if (!hasPrefix || insidePrefix)
			{
				path.Py('[').Py("" + arrayIndex).Py(']');
			
				if (pathHandler != null)
				{
					pathHandler.PushIndex(arrayIndex);
				}
			}
		}

		public virtual void RemoveIndex()
		{
			if (!hasPrefix || insidePrefix)
			{
				// Cuts "[", the digits and "]": for index 12 that is 4 characters.
				path.W(path.C() - 2 - ("" + arrayIndex).Length);
				
				if (pathHandler != null)
				{
					pathHandler.PopIndex(arrayIndex);
				}
			}
		}

		public virtual void RemovePathSegment(string i)
		{
			if (path.C() == i.Length)
			{
				path.W(0);
			}
			else
			{
				// Cuts the segment and the separator before it, or the whole path when it is the
				// only segment.
				path.W(path.C() - 1 - i.Length);
			}

			if (pathHandler != null)
			{
				pathHandler.PopName(i);
			}
		}

		public virtual void Emit(string i, string m)
		{
			if (insidePrefix)
			{
				// Inside a prefix, names are rewritten through LikeMatcher, using
				// IndexSuffixLength to step over the element's [n].
				if (i.Length == (prefix.Length + IndexSuffixLength(arrayIndex)))
				{
					i = LikeMatcher.R(i, 0, prefix.Length);
				}
				else
				{
					i = prefix + LikeMatcher.F(i, prefix.Length + IndexSuffixLength(arrayIndex));
				}
			}

			// Values are kept only with no prefix or inside it, and while arrayIndex is within
			// maxDepth.
			if ((!hasPrefix || insidePrefix) && !inArrayRoot)
			{
				row.AddName(i);
				row.AddValue(m);
				row.AddIndex(stack.x().GetLevel());

				if (pathHandler != null)
				{
					pathHandler.AddMappedColumn(i, m, stack.x().GetLevel());
				}
			}
		}

		private bool IsSkippedToken(int i, int m, string o, int q)
		{
			bool s;

			// Tokens are left out of the capture under attribute-name entries, for objects under a
			// level-0 entry whose name maps to code 6, and under level-6 entries whose
			// stack.e(V()-2) has level 0.
			if ((i == 4) || (m == 0 && DynamoTypeMapper.GetDynamoTypeCode(o) == 6) || (m == 6 && stack.e(stack.V() - 2).GetLevel() == 0))
			{
				s = true;
			}
			else
			{
				s = false;
			}

			bool r = s;

			return r;
		}

		private void FlushRow()
		{
			try
			{
				// Without a listener the row goes to the editor; a CdcException is kept in error,
				// and the row is reset in every case.
				if (listener == null)
				{
					editor.NE().Gc(true);

					for (int i = 0; i < row.GetNames().CountItems(); i++)
					{
						editor.bm(row.GetNames().GetAt(i), row.GetValues().GetAt(i));
					}

					editor.Ni();
				}
				else
				{
					listener.AddRow(row);
				}
			}
			catch (CdcException m)
			{
				error = m;
			}

			row.Reset();
		}

		private int IndexSuffixLength(int i)
		{
			// Digits plus two brackets: 7 gives 3, 12 gives 4.
			int m = ("" + i).Length + 2;

			return m;
		}

		private void RaiseParseError(Exception i)
		{
			// Input the reader rejects as invalid JSON gets a message saying JSON was expected.
			if (StringUtil.jE(i).Contains("Invalid JSON"))
			{
				throw JsonErrorFactory.n("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.jE(i) });
			}
			else
			{
				throw new CdcException("500", StringUtil.jE(i));
			}
		}

		private bool ExceedsMaxDepth()
		{
			// With maxDepth 2, indexes 0 and 1 pass, while 2 and later exceed it.
			bool i = maxDepth > 0 && arrayIndex > maxDepth - 1;

			return i;
		}

		public void ThrowIfError()
		{
			if (error != null)
			{
				// A stored CdcException is rethrown unchanged; other exceptions are wrapped.
				if (error is CdcException)
				{
					throw (CdcException) error;
				}
				else
				{
					throw new CdcException("JSON parsing error.", StringUtil.jE(error));
				}
			}
		}

		private static class TokenClassifier
		{
			/// <summary>
			/// { and } give 0 and 1, [ and ] give 2 and 3, and any other text (a name) gives -1.
			/// </summary>
			public static int GetTokenKind(string i)
			{
				int m;

				if (i.Equals("{"))
				{
					m = 0;
				}
				else if (i.Equals("}"))
				{
					m = 1;
				}
				else if (i.Equals("["))
				{
					m = 2;
				}
				else if (i.Equals("]"))
				{
					m = 3;
				}
				else
				{
					m = - 1;
				}

				return m;
			}
		}

		private sealed class StackEntry
		{
			private readonly int level;
			private readonly int kind;
			private readonly int index;
			public StackEntry(int i, int o, int q)
			{
				level = i;
				kind = o;
				index = q;
			}

			public int GetLevel()
			{
				int i = level;

				return i;
			}

			public int GetKind()
			{
				int i = kind;

				return i;
			}

			public int GetIndex()
			{
				int i = index;

				return i;
			}
		}
	}
}
