/*
 * Consumes JSON parse events and turns matched values into column values on row nodes.
 * ProcessOpenToken extends three parallel paths and records their earlier levels on stacks:
 * PathBuffer holds concrete indexes, ElementPathBuffer holds generic "[i]" segments, and
 * PositionBuffer may be rebuilt from a wildcard. ProcessCloseToken checks those paths against the
 * configured lookups, stores the text that WriteScalar gathered in ValueBuffer, and then unwinds
 * the paths with PopPaths. When the element path reaches RootPath or ArrayPath, TryCompleteRow
 * flushes the buffered values and queues the finished nodes in PendingNodes. Exceptions are kept
 * in LastError, and WriteScalar, ProcessOpenToken and ProcessCloseToken return at once while it is
 * set.
 */
using System;

namespace SapConnector {

	/// Receives JSON tokens and writes the matched values into row nodes.
	internal class JsonXmlWriter : RequestHelper, IJsonEventSink
	{
		/// <summary>
		/// outputFormat is compared with these values to choose between the nested XML writer and
		/// the nested JSON builder.
		/// </summary>
		public  static string XmlFormat    = "xml";
		public  static string JsonFormat = "json";

		public  static string PushEachEntryMode = "pusheachentry";
		public  static string PushAsDelimitedMode = "pushasdelimited";

		/// <summary>
		/// generationStrategy is compared with these values; ArrayStrategy changes how array ends
		/// and repeated values are recorded.
		/// </summary>
		private static int DefaultStrategy = 0;
		private static int ArrayStrategy = 1;

		private int generationStrategy;
		protected internal Exception LastError;
		/// <summary>
		/// ElementPaths is looked up by the indexed PathBuffer text, and AttributePaths by the
		/// generic ElementPathBuffer text.
		/// </summary>
		protected internal NameIndex ElementPaths, AttributePaths;
		protected internal TableMap<string, ItemList<string>> RepeatedValues;
		protected internal TableMap<string, string> ArrayPaths, NamedPaths;
		protected internal ColumnSet<ColumnInfo2> PendingNodes, CompletedNodes;
		protected internal ColumnInfo2 CurrentNode;
		protected internal ColumnInfo2 CurrentAttributeNode;
		protected internal TextBuilder ValueBuffer;
		protected internal bool ValueIsNull;
		protected internal TextBuilder PathBuffer;
		protected internal TextBuilder ElementPathBuffer;
		protected internal TextBuilder PositionBuffer;
		/// <summary>
		/// Each push in ProcessOpenToken saves the level a buffer had before the push, and PopPaths
		/// consumes these entries in reverse order.
		/// </summary>
		protected internal ItemList<int> PathStackLevels, ElementStackLevels, PositionStack;
		protected internal string RootPath;
		protected internal string ArrayPath, LastKey;
		protected internal bool IsMatched, InArray;
		public bool UseRepeatedNames;
		protected internal bool RowMode;
		protected internal string namespacePrefix;
		protected internal ITableConnection nodeFactory;
		internal JsonPathTracker tokenPath;
		internal NameIndex keyIndex;
		internal TableMap<string, TextBuilder> PlainBuffers;
		internal TableMap<string, TextBuilder> InnerBuffers;
		internal TableMap<string, TextBuilder> ArrayBuffers;
		/// <summary>
		/// Placed between consecutive scalars in ValueBuffer and between entries appended to the
		/// per-column buffers.
		/// </summary>
		private string valueSeparator;
		private string outputFormat;
		private NameIndex nestedPaths;
		/// <summary>
		/// While isNesting is set, values go to a nested collector, and nestingStartDepth marks
		/// where its relative paths begin.
		/// </summary>
		private bool isNesting;
		private int nestingStartDepth;
		private JsonStringWriter nestedXmlWriter;
		private XPathJsonBuilder nestedJsonBuilder;
		private bool includeNames;
		private string lastElementName;
		/// <summary>
		/// lastElementName and lastCloseToken describe the previous close, so a name's close right
		/// after its own container's close can be told apart.
		/// </summary>
		private string lastCloseToken;
		private char pathSeparatorChar;
		internal TextBuilder IndexBuffer;
		internal TextBuilder RowBuffer;

		/// <summary>
		/// Builds a column name from the path below RootPath: the element path while in an array,
		/// the indexed path once matched, otherwise just "/". Slashes and '[' become
		/// pathSeparatorChar, and '.' and ']' are dropped; writing # for that character,
		/// "items/name[2]" becomes "items#name#2". The char array is sized to the input because the
		/// output is never longer.
		/// </summary>
		private string BuildColumnName()
		{
			string localPath = "/";
			if (InArray) {
				if (ArrayPath.Length <= ElementPathBuffer.f()) {
					localPath = StringSlicer.w(ElementPathBuffer, RootPath.Length + 1);
				}
			} else if (IsMatched) {
				string lastKnownFullPath          = PathBuffer.ToString();
				int rootPathStartPoint            = RootPath.LastIndexOf('/');
				int lastKnownFullPathStartPoint   = lastKnownFullPath.LastIndexOf('/');
				// The name is taken from the indexed path only when its last '/' lies below the
				// root and is not a trailing slash.
				if (lastKnownFullPathStartPoint > rootPathStartPoint && lastKnownFullPathStartPoint != lastKnownFullPath.Length - 1) {
					localPath = StringSlicer.x(lastKnownFullPath, rootPathStartPoint + 1);
					localPath = StringSlicer.x(localPath, localPath.IndexOf('/') + 1);
				}
			}
			char[] pathArray    = new char[localPath.Length];
			int cursor          = 0;
			int i               = 0;
			while (i < localPath.Length) {
				char c = localPath[i];
				if (c == '/' || c == '[') {
					pathArray[cursor]       = pathSeparatorChar;
					cursor++;
				} else if (c != '.' && c != ']') {
					pathArray[cursor]       = c;
					cursor++;
				}
				i++;
			}
			string newPath         = new string(pathArray, 0, cursor);
			return newPath;
		}

		public string Unquote(string sValue) {
			string sNewValue;
			// Strips one pair of surrounding quotes. An empty string is left as it is.
			if (sValue.Length > 1 && sValue[0] == '\"' && sValue[sValue.Length - 1] == '\"') {
				sNewValue   = StringSlicer.p(sValue, 1, sValue.Length - 1);
			} else {
				sNewValue   = sValue;
			}
			return sNewValue;
		}

		/// <summary>
		/// Appends one scalar's text to ValueBuffer. The literal null sets ValueIsNull and adds no
		/// text, although a separator is still added when the buffer already holds text. While
		/// nesting with JSON output, the raw token is kept unescaped and quoted, so the nested
		/// builder gets valid JSON text.
		/// </summary>
		public void WriteScalar(string sVal)
		{
			if (LastError != null) {
				return;
			}
			try {
				string sValue = "";
				if (!isNesting || outputFormat.Equals(XmlFormat))
				{
					string text = sVal;
					if (!text.Equals("null"))
					{
						sValue = Unquote(CommonHelpers.UnescapeJson(text));
						ValueIsNull = false;
					}
					else
					{
						sValue = null;
						ValueIsNull = true;
					}
				}
				else if (outputFormat.Equals(JsonFormat))
				{
					sValue = sVal;
				}
				// The separator joins several scalars gathered for one element, such as the items
				// of a scalar array.
				if (ValueBuffer.f() > 0)
				{
					ValueBuffer.VJ(valueSeparator);
				}
				if (sValue != null)
				{
					ValueBuffer.VJ(sValue);
				}
			} catch (Exception ex) {
				LastError   = ex;
			}
		}

		public void ProcessOpenToken(string token)
		{
			if (LastError != null)
			{
				return;
			}
			try
			{
				string wildcardPath = "";
				int depth = tokenPath.f().e() - 1;
				// Inside an array, index segments enter the paths only in RowMode; outside RowMode
				// nothing is pushed here, and the matching closes pop only in RowMode.
				if (IsParentArray(depth))
				{
					int index = tokenPath.I().c(depth - 1);
					if (RowMode)
					{
						// For an array inside an array, the indexed path gets "[n]" while the
						// element and position paths get a generic "[i]", so one configured path
						// matches every item.
						if (token.Equals("["))
						{
							PathStackLevels.Add(PathBuffer.f());
							ElementStackLevels.Add(ElementPathBuffer.f());
							PositionStack.Add(PositionBuffer.f());
							if (IsGrandparentArray(depth))
							{
								PathBuffer.VJ("/");
								ElementPathBuffer.VJ("/");
								PositionBuffer.VJ("/");
							}
							PathBuffer.VJ("[").VJ(index).VJ("]");
							ElementPathBuffer.VJ("[i]");
							PositionBuffer.VJ("[i]");
						}
						else if (IsGrandparentArray(depth))
						{
							PathStackLevels.Add(PathBuffer.f());
							PathBuffer.VJ("/").VJ("[").VJ(index).VJ("]");
							ElementStackLevels.Add(ElementPathBuffer.f());
							ElementPathBuffer.VJ("/[i]");
							PositionStack.Add(PositionBuffer.f());
							PositionBuffer.VJ("/[i]");
						}
						else if (index > 0 && !PathBuffer.ToString().Equals(RootPath))
						{
							PathStackLevels.Add(PathBuffer.f());
							if (!PathBuffer.ToString().Equals(ArrayPath))
							{
								PathBuffer.VJ("[").VJ(index).VJ("]");
							}
							ElementStackLevels.Add(ElementPathBuffer.f());
							PositionStack.Add(PositionBuffer.f());
						}
					}
				}
				else if (!token.Equals("{") && !token.Equals("["))
				{
					wildcardPath = PathBuffer + "/*";
					PathStackLevels.Add(PathBuffer.f());
					PathBuffer.VJ("/").VJ(token);
					ElementStackLevels.Add(ElementPathBuffer.f());
					ElementPathBuffer.VJ("/").VJ(token);
					PositionStack.Add(PositionBuffer.f());
					PositionBuffer.VJ("/").VJ(token);
				}
				// Matching starts only once per row. A wildcard hit rebuilds the position path and
				// its stack from the wildcard and the path stack, and RootPath becomes the current
				// element path.
				if (!IsMatched)
				{
					if (NamedPaths.ContainsKey(wildcardPath))
					{
						LastKey = wildcardPath;
						PositionBuffer.R(0);
						PositionStack.Clear();
						PositionStack.M(PathStackLevels);
						PositionStack.Add(PathBuffer.f());
						PositionBuffer.VJ(wildcardPath);
						RootPath = ElementPathBuffer.ToString();
						IsMatched = true;
					}
					else if (ArrayPaths.ContainsKey(PathBuffer.ToString()) || ArrayPaths.ContainsKey(ElementPathBuffer.ToString()))
					{
						IsMatched = true;
						RootPath = ElementPathBuffer.ToString();
					}
				}
				if (ElementPathBuffer.ToString().Equals(ArrayPath))
				{
					InArray = true;
				}
				// Nesting begins only at matched paths listed in nestedPaths; XML and JSON output
				// each get their own new collector.
				if (!isNesting && IsMatched && nestedPaths.f() > 0)
				{
					if (nestedPaths.ContainsKey(ElementPathBuffer.ToString()) || nestedPaths.ContainsKey(PositionBuffer.ToString()))
					{
						isNesting = true;
						nestingStartDepth = depth;
						if (outputFormat.Equals(XmlFormat))
						{
							nestedXmlWriter = new JsonStringWriter();
							nestedXmlWriter.d(false);
							nestedXmlWriter.l(true);
						}
						else if (outputFormat.Equals(JsonFormat))
						{
							nestedJsonBuilder = new XPathJsonBuilder();
							nestedJsonBuilder.SetIncludeNames(includeNames);
						}
					}
				}
				// Text still pending when an object or array opens belongs to the enclosing
				// element, so it is stored before the path goes deeper. In RowMode, when the
				// indexed path ends in ']', the name is cut at its last '_' so the index suffix is
				// not kept.
				if (ValueBuffer.f() > 0 && (token.Equals("{") || token.Equals("[")))
				{
					string columnName = BuildColumnName();
					if (RowMode && PathBuffer.k(PathBuffer.f() - 1) == ']')
					{
						columnName = StringSlicer.p(columnName, 0, columnName.LastIndexOf('_'));
					}
					AddColumnValue(columnName, ValueBuffer.ToString());
				}
				// A container that holds no scalar is then seen as null when it closes.
				ValueIsNull = true;
			}
			catch (Exception ex)
			{
				LastError = ex;
			}
		}

		public void ProcessCloseToken(string token)
		{
			if (LastError != null)
			{
				return;
			}
			int depth = tokenPath.f().e() - 1;
			// "]", "}" and "json" are structural closes; any other token, including an empty one,
			// is the close of a named or anonymous value.
			if (token.Equals("]") || token.Equals("}") || token.Equals("json"))
			{
				if (IsParentArray(depth))
				{
					// Array items inside arrays pushed index segments on open in RowMode, so they
					// are popped here.
					if (RowMode && IsGrandparentArray(depth))
					{
						PopPaths();
					}
					else
					{
						if (!isNesting)
						{
							try
							{
								if (TryCompleteRow(token))
								{
									ValueIsNull = true;
								}
							}
							catch (Exception ex)
							{
								LastError = ex;
							}
						}
						if (token.Equals("]"))
						{
							// Under ArrayStrategy, an array that closes right after a close with
							// an empty token stores its gathered text as one column.
							if (generationStrategy == ArrayStrategy && CommonHelpers.IsNullOrEmpty(lastCloseToken))
							{
								try
								{
									AddColumnValue(BuildColumnName(), ValueBuffer.ToString());
								}
								catch (Exception ex)
								{
									LastError = ex;
								}
							}
							if (RowMode)
							{
								PopPaths();
							}
						}
						else if (RowMode && tokenPath.I().c(depth - 1) >= 1 && !PathBuffer.ToString().Equals(RootPath))
						{
							PopPaths();
						}
					}
				}
				// Under ArrayStrategy, a keyed array's text is added to ArrayBuffers while in an
				// array, to InnerBuffers once matched, and to PlainBuffers otherwise; an existing
				// entry for the key is extended after valueSeparator.
				if (generationStrategy == ArrayStrategy && token.Equals("]") && lastCloseToken.Length == 0 && keyIndex.ContainsKey(ElementPathBuffer.ToString()))
				{
					string boundaryTag = (string)keyIndex.H(ElementPathBuffer.ToString());
					if (InArray)
					{
						if (ArrayBuffers.ContainsKey(boundaryTag))
						{
							ArrayBuffers.a(boundaryTag).VJ(valueSeparator).VJ(ValueBuffer.ToString());
						}
						else
						{
							ArrayBuffers.w(boundaryTag, new TextBuilder(ValueBuffer.ToString()));
						}
					}
					else if (IsMatched)
					{
						if (InnerBuffers.ContainsKey(boundaryTag))
						{
							InnerBuffers.a(boundaryTag).VJ(valueSeparator).VJ(ValueBuffer.ToString());
						}
						else
						{
							InnerBuffers.w(boundaryTag, new TextBuilder(ValueBuffer.ToString()));
						}
					}
					else
					{
						if (PlainBuffers.ContainsKey(boundaryTag))
						{
							PlainBuffers.a(boundaryTag).VJ(valueSeparator).VJ(ValueBuffer.ToString());
						}
						else
						{
							PlainBuffers.w(boundaryTag, new TextBuilder(ValueBuffer.ToString()));
						}
					}
				}
				// Records the enclosing name so that the next named close can tell that its
				// container was already handled.
				lastElementName = depth > 0 ? tokenPath.f().c(depth - 1) : "";
				lastCloseToken = token;
			}
			else
			{
				// An empty token takes its syntax element from the token path; if that element is
				// "[", the close ends an array, which changes buffering and skips PopPaths.
				string currentJsonSyntaxElement       = CommonHelpers.IsNullOrEmpty(token) ? tokenPath.f().c(depth) : token;
				bool endCitizenIsAnArray              = CommonHelpers.IsNullOrEmpty(token) && currentJsonSyntaxElement.Equals("[");
				string arrayLocationFactBufferKey     = PathBuffer.ToString();
				string elementLocationFactBufferKey   = ElementPathBuffer.ToString();
				try
				{
					string columnName = null;
					// Lookups run in this order: ElementPaths, AttributePaths, keyIndex, an
					// in-array ElementPaths check, then generated names. Before matching, values
					// go into RepeatedValues lists instead of columns, and under ArrayStrategy an
					// array end first clears the list so that only the latest array is kept.
					if (ElementPaths.ContainsKey(arrayLocationFactBufferKey))
					{
						if (!lastElementName.Equals(token))
						{
							columnName = (string)ElementPaths.H(arrayLocationFactBufferKey);
							if (!IsMatched)
							{
								if (!RepeatedValues.ContainsKey(columnName))
								{
									RepeatedValues.w(columnName, new ItemList<string>());
								}
								else if (endCitizenIsAnArray && generationStrategy == ArrayStrategy)
								{
									RepeatedValues.a(columnName).Clear();
								}
								RepeatedValues.a(columnName).Add(ValueBuffer.ToString());
								columnName = null;
							}
						}
					}
					else if (AttributePaths.ContainsKey(elementLocationFactBufferKey))
					{
						if (!lastElementName.Equals(token))
						{
							columnName = (string)AttributePaths.H(elementLocationFactBufferKey);
							if (!IsMatched)
							{
								if (!RepeatedValues.ContainsKey(columnName))
								{
									RepeatedValues.w(columnName, new ItemList<string>());
								}
								else if (endCitizenIsAnArray && generationStrategy == ArrayStrategy)
								{
									RepeatedValues.a(columnName).Clear();
								}
								RepeatedValues.a(columnName).Add(ValueBuffer.ToString());
								columnName = null;
							}
						}
					}
					else if (keyIndex.ContainsKey(elementLocationFactBufferKey))
					{
						// keyIndex values are gathered per column in the buffer that fits the
						// state; under ArrayStrategy the array end itself is skipped because the
						// "]" close stores it.
						if (!lastElementName.Equals(token))
						{
							columnName = (string)keyIndex.H(elementLocationFactBufferKey);
							if (InArray)
							{
								if (!(endCitizenIsAnArray && generationStrategy == ArrayStrategy))
								{
									if (ArrayBuffers.ContainsKey(columnName))
									{
										ArrayBuffers.a(columnName).VJ(valueSeparator).VJ(ValueBuffer.ToString());
									}
									else
									{
										ArrayBuffers.w(columnName, new TextBuilder(ValueBuffer.ToString()));
									}
								}
							}
							else if (IsMatched)
							{
								if (!(endCitizenIsAnArray && generationStrategy == ArrayStrategy))
								{
									if (InnerBuffers.ContainsKey(columnName))
									{
										InnerBuffers.a(columnName).VJ(valueSeparator).VJ(ValueBuffer.ToString());
									}
									else
									{
										InnerBuffers.w(columnName, new TextBuilder(ValueBuffer.ToString()));
									}
								}
							}
							else
							{
								if (!(endCitizenIsAnArray && generationStrategy == ArrayStrategy))
								{
									if (PlainBuffers.ContainsKey(columnName))
									{
										PlainBuffers.a(columnName).VJ(valueSeparator).VJ(ValueBuffer.ToString());
									}
									else
									{
										PlainBuffers.w(columnName, new TextBuilder(ValueBuffer.ToString()));
									}
								}
							}
							columnName = null;
						}
					}
					else if (InArray && ElementPaths.ContainsKey(elementLocationFactBufferKey))
					{
						columnName = (string)ElementPaths.H(elementLocationFactBufferKey);
					}
					else if (UseRepeatedNames && IsMatched && !isNesting)
					{
						columnName = BuildColumnName();
						if (!currentJsonSyntaxElement.Equals("["))
						{
							int index = tokenPath.I().c(depth - 1);
							IndexBuffer.R(0);
							IndexBuffer.VJ("_").VJ(index);
							if (index > 0)
							{
								columnName = StringSlicer.p(columnName, 0, columnName.Length - IndexBuffer.f());
							}
						}
					}
					// While nesting, the value goes to the nested collector instead of becoming a
					// column.
					if (isNesting)
					{
						WriteNestedElement(token, endCitizenIsAnArray);
					}
					else if (!CommonHelpers.IsNullOrEmpty(columnName))
					{
						// Each stored value also adds its column name under
						// "json:repeatElementOrder", which records the order of the values.
						// ArrayStrategy skips empty tokens and a null repeat of the last name;
						// DefaultStrategy skips a name whose container just closed with a
						// different token, unless an array is ending.
						if (generationStrategy == ArrayStrategy)
						{
							if (!CommonHelpers.IsNullOrEmpty(token) && !(lastElementName.Equals(token) && ValueIsNull))
							{
								AddColumnValue(columnName, ValueIsNull ? null : ValueBuffer.ToString());
								AddColumnValue("json:repeatElementOrder", columnName);
							}
						}
						else if (generationStrategy == DefaultStrategy)
						{
							if (!(lastElementName.Equals(token) && !currentJsonSyntaxElement.Equals(lastCloseToken) && !endCitizenIsAnArray))
							{
								AddColumnValue(columnName, ValueIsNull ? null : ValueBuffer.ToString());
								AddColumnValue("json:repeatElementOrder", columnName);
							}
						}
					}
					// Only a real name can complete a row here, through TryCompleteRow at the root
					// or array path.
					if (currentJsonSyntaxElement.Equals(token))
					{
						TryCompleteRow(token);
					}
				}
				catch (Exception ex)
				{
					LastError = ex;
				}
				// Under a non-default strategy, empty-token closes outside nesting keep
				// ValueBuffer, so array items pile up until the "]" close stores them.
				if (!(token.Equals("") && !isNesting && generationStrategy != DefaultStrategy))
				{
					ValueBuffer.R(0);
					ValueIsNull = true;
				}
				// Array-ending closes pushed nothing, so they must not pop.
				if (!endCitizenIsAnArray)
				{
					PopPaths();
					// After an object's name closes, lastElementName is cleared so that a later
					// sibling with the same name is not mistaken for it.
					if (lastElementName.Equals(token) && lastCloseToken.Equals("}"))
					{
						lastElementName = "";
					}
					else
					{
						lastElementName = currentJsonSyntaxElement;
					}
				}
				else
				{
					lastElementName = depth > 0 ? tokenPath.f().c(depth - 1) : "";
				}
				lastCloseToken = token;
			}
		}

		/// <summary>
		/// True when the entry one level up in the token path is "["; below depth 1 there is no
		/// parent.
		/// </summary>
		private bool IsParentArray(int depth)
		{
			if (depth < 1)
			{
				return false;
			}
			return tokenPath.f().c(depth - 1).Equals("[");
		}

		private bool IsGrandparentArray(int depth)
		{
			if (depth < 2)
			{
				return false;
			}
			return tokenPath.f().c(depth - 2).Equals("[");
		}

		/// <summary>
		/// Writes to CurrentAttributeNode while in an array and to CurrentNode otherwise. Names are
		/// slugged when IsEnabled is false, and namespacePrefix is added unless the name already
		/// contains ':'; "json:repeatElementOrder" is one such name. ValueBuffer is reset
		/// afterwards so a value is stored only once.
		/// </summary>
		private void AddColumnValue(string name, string value)
		{
			ColumnInfo2 node = CurrentNode;
			if (InArray)
			{
				node = CurrentAttributeNode;
			}
			if (!IsEnabled())
			{
				name = CommonHelpers.ToSimpleSlug(name);
			}
			if (CommonHelpers.IsNullOrEmpty(namespacePrefix) || name.Contains(":"))
			{
				node.mV(name, value);
			}
			else
			{
				node.mV(namespacePrefix + ":" + name, value);
			}
			ValueBuffer.R(0);
			ValueIsNull = true;
		}

		private bool TryCompleteRow(string token)
		{
			string elementPath = ElementPathBuffer.ToString();
			if (elementPath.Equals(RootPath))
			{
				if (IsEnabled())
				{
					InnerBuffers = RequestHelper.ToLowerKeys(InnerBuffers);
				}
				KeyEnumerator keys = InnerBuffers.H();
				while (keys.Cr())
				{
					string key = (string)keys.CS();
					AddColumnValue(key, InnerBuffers.a(key).ToString());
				}
				InnerBuffers.Clear();
				if (PathBuffer.ToString().EndsWith(token) && !CommonHelpers.IsNullOrEmpty(token))
				{
					IsMatched = false;
				}
				if (CompletedNodes.l() > 0)
				{
					IColumnEnumerator<ColumnInfo2> nodes = CompletedNodes.p();
					try
					{
						while (nodes.MoveNext())
						{
							ColumnInfo2 node = nodes.Current;
							CommonHelpers.CopyItems(CurrentNode, node, false);
							PendingNodes.Add(node);
						}
					}
					finally
					{
						if (nodes != null)
						{
							((IDisposable)nodes).Dispose();
						}
					}
					CompletedNodes = new ColumnSet<ColumnInfo2>();
				}
				else if ((IsMatched || HasPayload(CurrentNode)) && (CommonHelpers.IsNullOrEmpty(LastKey) || !(RootPath + "/*").Equals(LastKey)))
				{
					PendingNodes.Add(CurrentNode);
				}
				CurrentNode = PrepareRequest(nodeFactory, CurrentNode);
				return true;
			}
			if (elementPath.Equals(ArrayPath))
			{
				if (IsEnabled())
				{
					ArrayBuffers = RequestHelper.ToLowerKeys(ArrayBuffers);
				}
				KeyEnumerator keys = ArrayBuffers.H();
				while (keys.Cr())
				{
					string key = (string)keys.CS();
					AddColumnValue(key, ArrayBuffers.a(key).ToString());
				}
				ArrayBuffers.Clear();
				if (elementPath.EndsWith(token))
				{
					InArray = false;
				}
				if (InArray || HasPayload(CurrentAttributeNode))
				{
					CompletedNodes.Add(CurrentAttributeNode);
					CurrentAttributeNode = PrepareRequest(nodeFactory, CurrentAttributeNode);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a path relative to nestingStartDepth: "{" levels are skipped, "[" levels become
		/// "/Row" except an innermost array whose parent is not an array, names become "/name", and
		/// an empty name becomes "/~empty~", which JsonElement.WriteTo writes as an empty key.
		/// Indexes above 0 add "[n]", so "/a/b[2]" results for a second-indexed b. A name closing
		/// right after its own container, at index above 0, is not written again.
		/// </summary>
		private void WriteNestedElement(string token, bool closesArray)
		{
			int depth = tokenPath.f().e() - 1;
			if (!(lastElementName.Equals(token) && tokenPath.I().c(depth) > 0))
			{
				RowBuffer.R(0);
				for (int level = nestingStartDepth; level <= depth; level++)
				{
					if (!tokenPath.f().c(level).Equals("{"))
					{
						if (tokenPath.f().c(level).Equals("["))
						{
							if (!(level == depth && !tokenPath.f().c(level - 1).Equals("[")))
							{
								RowBuffer.VJ("/Row");
							}
						}
						else
						{
							RowBuffer.VJ("/");
							if (CommonHelpers.IsNullOrEmpty(tokenPath.f().c(level)))
							{
								RowBuffer.VJ("~empty~");
							}
							else
							{
								RowBuffer.VJ(tokenPath.f().c(level));
							}
						}
						if (tokenPath.I().c(level) > 0)
						{
							RowBuffer.VJ("[").VJ(tokenPath.I().c(level)).VJ("]");
						}
					}
				}
				if (outputFormat.Equals(XmlFormat))
				{
					nestedXmlWriter.v(RowBuffer.ToString(), ValueBuffer.ToString());
				}
				else if (outputFormat.Equals(JsonFormat))
				{
					// An array end, or a name closing right after its own "]", is typed as an
					// array; a name closing right after its own "}" is typed as an object;
					// anything else is a plain element.
					if (closesArray)
					{
						nestedJsonBuilder.AddTypedElement(RowBuffer.ToString(), ValueBuffer.ToString(), JsonElement.TypeArray);
					}
					else if (lastCloseToken.Equals("]") && lastElementName.Equals(token))
					{
						nestedJsonBuilder.AddTypedElement(RowBuffer.ToString(), ValueIsNull ? null : ValueBuffer.ToString(), JsonElement.TypeArray);
					}
					else if (lastCloseToken.Equals("}") && lastElementName.Equals(token))
					{
						nestedJsonBuilder.AddTypedElement(RowBuffer.ToString(), ValueIsNull ? null : ValueBuffer.ToString(), JsonElement.TypeObject);
					}
					else
					{
						nestedJsonBuilder.AddElement(RowBuffer.ToString(), ValueBuffer.ToString());
					}
				}
			}
			string elementPath = ElementPathBuffer.ToString();
			string position = PositionBuffer.ToString();
			// Back at the listed nested path, the collected output becomes one column and nesting
			// ends.
			if (IsMatched && !closesArray && (nestedPaths.ContainsKey(elementPath) || nestedPaths.ContainsKey(position)))
			{
				if (outputFormat.Equals(XmlFormat))
				{
					if (nestedPaths.ContainsKey(elementPath))
					{
						AddColumnValue((string)nestedPaths.H(elementPath), nestedXmlWriter.ToString());
					}
					else
					{
						AddColumnValue((string)nestedPaths.H(position), nestedXmlWriter.ToString());
					}
				}
				else if (outputFormat.Equals(JsonFormat))
				{
					if (nestedPaths.ContainsKey(elementPath))
					{
						AddColumnValue((string)nestedPaths.H(elementPath), nestedJsonBuilder.ToString());
					}
					else
					{
						AddColumnValue((string)nestedPaths.H(position), nestedJsonBuilder.ToString());
					}
				}
				isNesting = false;
			}
		}

		/// <summary>
		/// Restores all three buffers together, using the last saved level on each stack.
		/// </summary>
		private void PopPaths()
		{
			int last = PathStackLevels.e() - 1;
			PathBuffer.R(PathStackLevels.c(last));
			PathStackLevels.l(last);
			last = ElementStackLevels.e() - 1;
			ElementPathBuffer.R(ElementStackLevels.c(last));
			ElementStackLevels.l(last);
			last = PositionStack.e() - 1;
			PositionBuffer.R(PositionStack.c(last));
			PositionStack.l(last);
		}

		/// <summary>
		/// Number and string tokens are ignored here; values are gathered only through WriteScalar.
		/// </summary>
		public void OnNumberToken(int value, string text)
		{
		}

		public void OnStringToken(string text)
		{
		}
	}
}
