/*
 * Turns parser callbacks from a JsonDocument into output rows: SetPaths builds the reader and
 * splits the requested paths into exact container paths and wildcard repeat paths, and ParseMarkup
 * or ParseChunk then feed it text. The reader calls back LogInfo when an element or bracket opens,
 * LogDebug with a scalar's text and LogWarning when an element or bracket closes, and these keep
 * PathBuilder in step with the current position. When a position matches a requested container,
 * OpenContainer opens a node in OutputBuffer, WriteValueAt adds values and attributes to it, and
 * FlushPending moves finished records into the context's current row for Context or Sink to emit.
 * Exceptions raised inside callbacks are stored in PendingException instead of being thrown, and
 * every callback returns at once after one is stored.
 */
using System;

namespace DataProvider
{
	/// <summary>
	/// Receives the JSON response as a character stream and maintains a path representation of
	/// the response, writing the matching rows to the request context or to the output sink.
	/// </summary>
	internal class JsonStream : JsonStreamBase, IJsonWriter, IErrorSink2
	{
		protected internal StringPool NameTable;
		protected internal PathBuilder PathBuilder;
		/// <summary>
		/// Buffer taken from PathBuilder in the constructor; it is what the envelope listener
		/// receives in BeginMessage and EndMessage.
		/// </summary>
		protected internal SqlBuilder CurrentPath;
		protected internal RequestContext Context;
		/// <summary>
		/// Created only by SetPaths, so SetPaths (directly or through WritePath, WriteValue or
		/// WritePaths) must run before ParseChunk, WriteChars or Reset2.
		/// </summary>
		protected internal JsonDocument Reader;
		protected internal IOutputSink Sink;
		/// <summary>
		/// Map from full path to attribute name, built by SetExpectedPaths; a scalar at one of
		/// these paths becomes a named attribute.
		/// </summary>
		protected internal CookieJar ExpectedPaths = null;
		protected internal bool KeepEmpty = true;
		/// <summary>
		/// Exact container paths from SetPaths, or "/json" alone when no path was given.
		/// </summary>
		protected internal ObjectList PendingNodes = new ObjectList();
		/// <summary>
		/// Requested paths containing the Wildcard marker, matched by FindRepeatPath.
		/// </summary>
		protected internal ObjectList RepeatPaths = new ObjectList();
		protected internal ObjectList Labels = new ObjectList();
		protected internal ObjectList Fragments = new ObjectList();
		protected internal CookieJar NameElements = null;
		private bool flatten = false;
		protected internal int InputFormat = 0;
		protected internal bool Unescape = false;
		private IEnvelopeWriter listener = null;
		protected internal String PageUrlFormat = "{0}";
		protected internal bool PageEnabled = true;
		protected internal bool NamespaceAware = false;
		protected internal bool OuterValueEnabled = false;
		protected internal bool AutoClose = true;
		protected internal JsonBuffer OutputBuffer = new JsonBuffer();
		/// <summary>
		/// Text of the scalar just read by LogDebug; reset to null after each element start and end
		/// so that an element with no value can be told apart.
		/// </summary>
		protected internal string currentValue = null;
		protected internal bool HasExpectedPaths = false;
		protected internal bool HasRepeatPaths = false;
		protected internal bool UseWildcard = false;
		/// <summary>
		/// Caches only successful repeat-path matches, keyed by concrete path; misses are searched
		/// again each time. Cleared by SetPaths.
		/// </summary>
		protected internal CookieJar PathCache = new CookieJar();
		private bool hasNameElements = false;
		protected internal string WildcardPath = "";
		/// <summary>
		/// Set when an array opens and cleared by any later value or element start, so it is still
		/// true at a closing bracket only when the array had nothing in it.
		/// </summary>
		protected internal bool PendingValue = false;
		protected internal string LastValue = null;
		protected internal bool Started = false;
		protected internal bool IsEndingDocument = false;
		protected internal bool IsObjectValue = false;
		protected internal bool IsArrayValue = false;

		/// <summary>
		/// Copied once from JsonBuffer when the type is initialized; changing JsonBuffer's values
		/// later does not update these.
		/// </summary>
		public static int HashSize = JsonBuffer.HashSize;
		public static int MaxDepth = JsonBuffer.MaxDepth;
		public static int BufferSize = JsonBuffer.BufferSize;
		public static int InitialCapacity = JsonBuffer.InitialCapacity;
		public static int DefaultFlags = JsonBuffer.DefaultFlags;
		
		public JsonStream(RequestContext c)
		{
			int tempHashingAlgorithm;
			
			if (c == null)
			{
				throw new DetailedException("JsonStream", "The context must be specified for JsonStream to create items.");
			}
			
			Context = c;
			
			// The option's value is read as an integer and falls back to 2 when the option is
			// absent or cannot be read.
			tempHashingAlgorithm = StringUtil.ToInt(Context.GetOption("XPathHashingAlgorithm"), 2);
			
			NameTable = new StringPool(tempHashingAlgorithm, 1);
			
			PathBuilder = new PathBuilder(NameTable);

			CurrentPath = PathBuilder.GetBuffer();
		}
		
		/// <summary>
		/// An empty path adds nothing to the list, so SetPaths falls back to the single container
		/// "/json".
		/// </summary>
		public void WriteValue(String markup, String path)
		{
			RecordList2<string> list = new RecordList2<string>();
			
			if (path.Length > 0)
			{
				list.Add(path);
			}
			
			WritePaths(markup, list);
		}
		
		/// <summary>
		/// SetPaths must come first because it creates the Reader that ParseMarkup uses. Flush then
		/// clears the buffer and surfaces any stored callback error.
		/// </summary>
		public void WritePaths(String markup, RecordList2<string> paths)
		{
			SetPaths(paths);
			
			ParseMarkup(markup);
			
			Flush();
		}
		
		public void WritePath(String path)
		{
			RecordList2<string> list = new RecordList2<string>();
			
			if (path.Length > 0)
			{
				list.Add(path);
			}
			
			SetPaths(list);
		}
		
		/// <summary>
		/// Each call discards the previous reader, container lists and path cache, so paths from an
		/// earlier document never carry over.
		/// </summary>
		public virtual void SetPaths(RecordList2<string> paths)
		{
			Reader = new JsonDocument((IErrorSink2) this);
			
			ConfigureReader();
			
			string nodeName, nodeNameNoAnnot;
			
			PendingNodes = new ObjectList();
			RepeatPaths = new ObjectList();
			PathCache = new CookieJar();
			
			if (paths.Length() == 0)
			{
				PendingNodes.Add("/json");
			}
			else 
			{
				using (ItemEnumerator<string> nodeitr = paths.CreateEnumerator())
				{
					while (nodeitr.MoveNext())
					{
						nodeName = nodeitr.Current;
						// Normalization depends on NamespaceAware, so SetNamespaceAware must be
						// called before this to affect matching.
						nodeNameNoAnnot = JsonStreamBase.NormalizeName(nodeName, NamespaceAware);
						
						// Only a marker found after the first character counts; a path beginning
						// with the Wildcard marker is treated as an exact container path.
						if (nodeNameNoAnnot.IndexOf(JsonStreamBase.Wildcard) > 0)
						{
							RepeatPaths.Add(nodeNameNoAnnot);
						}
						else 
						{
							PendingNodes.Add(nodeNameNoAnnot);
						}
					}
				}
			}
			
			OutputBuffer.Clear();
			
			// Recomputed here from the built map, so it stays correct even when SetExpectedPaths
			// ran before this reset.
			HasExpectedPaths = ExpectedPaths != null && ExpectedPaths.Size() > 0;
			
			HasRepeatPaths = RepeatPaths != null && RepeatPaths.Size() > 0;
		}
		
		private void ConfigureReader()
		{
			Reader.SetStoreContent(false);
			Reader.Config("CacheContent=False");
			Reader.Config("TrackNameStackIndexes=True");
			Reader.Config("FireEndElementBeforeStackUpdate=True");
			
			Reader.Config("Charset=" + Charset);
			
			Reader.Config("InputFormat=" + InputFormat);

			// Bracket events make LogInfo and LogWarning receive "{", "[", "}" and "]", which the
			// container logic depends on.
			Reader.Config("FireEventsOnBrackets=True");
		}
		
		/// <summary>
		/// Keeps the current reader but reapplies the configuration, which is otherwise lost on
		/// Reader.Reset.
		/// </summary>
		public void Reset2()
		{
			Reader.Reset();
			
			ConfigureReader();
		}
		
		public void ParseMarkup(string markup)
		{
			CheckException();
			CheckEntryConditions();
			
			Reader.SetMarkup(markup);
			
			// When a content type is known it must contain ExpectedFormat, or "json" when that is
			// null.
			if (ContentType != null && !ContentType.Contains(StringUtil.Coalesce(ExpectedFormat, "json")))
			{
				throw JsonErrorFactory.Create("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { ContentType });
			}
			
			try 
			{
				Reader.Parse();
			}
			catch (Exception e)
			{
				// Parser messages mentioning invalid JSON are reported through JsonErrorFactory;
				// every other failure becomes a DetailedException with code "500" and the same
				// message.
				if (StringUtil.GetMessage(e).Contains("Invalid JSON"))
				{
					throw JsonErrorFactory.Create("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.GetMessage(e) });
				}
				throw new DetailedException("500", StringUtil.GetMessage(e));
			}
		}
		
		/// <summary>
		/// Unlike ParseMarkup, no content type check is made here, so chunked input is parsed
		/// whatever its declared type.
		/// </summary>
		public void ParseChunk(char[] data, int offset, int data_len)
		{
			CheckException();
			CheckEntryConditions();
			
			try
			{
				Reader.Parse(data, offset, data_len);
			}
			catch (Exception e)
			{
				if (StringUtil.GetMessage(e).Contains("Invalid JSON"))
				{
					throw JsonErrorFactory.Create("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.GetMessage(e) });
				}
				throw new DetailedException("500", StringUtil.GetMessage(e));
			}
		}
		
		/// <summary>
		/// Rows are not emitted here; FlushPending runs during parsing, when a new container opens
		/// with no open node or when the root closes.
		/// </summary>
		public virtual void Flush()
		{
			OutputBuffer.Clear();
			CheckException();
		}
		
		public virtual ConnectionProperties<string, string> GetFlattenedPairs()
		{
			throw new DetailedException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
		}
		
		public void SetSink(IOutputSink handler)
		{
			this.Sink = handler;
		}
		
		public virtual void SetExpectedPaths(CookieJar paths)
		{
			ExpectedPaths = BuildPathMap(paths, NameMode, NamespaceAware);
			// Set from the input collection's size rather than the built map's.
			HasExpectedPaths = paths != null && paths.Size() > 0;
		}
		
		public virtual void AppendText(string text)
		{
			OutputBuffer.Append(text);
		}

		public virtual void SetNameElements(CookieJar paths)
		{
			NameElements = BuildPathMap(paths, NameMode, NamespaceAware);
			hasNameElements = paths != null && paths.Size() > 0;
		}
		
		public void SetFlatten(bool user)
		{
			flatten = user;
		}
		
		public virtual void SetNamespaceAware(bool user)
		{
			NamespaceAware = user;
			PathBuilder.SetEscapeMode(user);
		}

		/// <summary>
		/// Replaces any earlier fragment; a value read at this path before the first row is kept as
		/// LastValue and later drives StartPage.
		/// </summary>
		public void SetFragment(string fragment)
		{
			Fragments = new ObjectList();
			Fragments.Add(JsonStreamBase.NormalizeName(fragment, NamespaceAware));
		}
		
		public virtual void SetPageEnabled(bool user)
		{
			PageEnabled = user;
		}
		
		public String GetLastValue()
		{
			String use = LastValue;
			
			return use;
		}
		
		public void SetListener(IEnvelopeWriter envelopeWriter)
		{
			listener = envelopeWriter;
		}
		
		/// <summary>
		/// Stores the scalar text in currentValue. Peek type 5 stores null; for type 2 the text is
		/// passed through StringUtil.Unescape unless Unescape is set, in which case it is kept as
		/// received.
		/// </summary>
		public virtual void LogDebug(String text)
		{
			if (PendingException != null)
			{
				return;
			}
			
			try 
			{
				if (Reader.PeekType() == 5)
				{
					currentValue = null;
				}
				else 
				{
					if (Reader.PeekType() == 2)
					{
						if (Unescape)
						{
							currentValue = text;
						}
						else 
						{
							currentValue = StringUtil.Unescape(text, true);
						}
					}
					else 
					{
						currentValue = text;
					}
				}
				
				PendingValue = false;
			}
			catch (System.Exception e)
			{
				PendingException = e;
			}
		}
		
		/// <summary>
		/// Handles an element or bracket opening: named elements extend PathBuilder, while "{" and
		/// "[" leave the path as is and may open an output container.
		/// </summary>
		public virtual void LogInfo(String text)
		{
			if (PendingException != null)
			{
				return;
			}
			
			PendingValue = false;
			
			text = ResolveName(text);
			
			try 
			{
				// Records the wildcard child path of the position before this element's segment is
				// appended.
				if (UseWildcard)
				{
					WildcardPath = PathBuilder.ToString() + "/*";
				}
				
				IsObjectValue = false;
				IsArrayValue = false;
				
				if (text.Equals("{"))
				{
					IsObjectValue = true;
				}
				else 
				{
					if (text.Equals("["))
					{
						IsArrayValue = true;

						PendingValue = true;
					}
					else 
					{
						PathBuilder.AppendSegment(text);
					}
				}
				
				// Containers are opened only at a bracket, using the path already built by the
				// preceding named element.
				if (IsObjectValue || IsArrayValue)
				{
					OpenContainer(text);
				}
				
				if (listener != null)
				{
					listener.BeginMessage(CurrentPath);
				}
				
				currentValue = null;
			}
			catch (System.Exception e)
			{
				PendingException = e;
			}
		}

		/// <summary>
		/// Handles an element or bracket closing. Closing brackets and the root end flush or close
		/// nodes; named ends and unnamed array items write their value and then restore
		/// PathBuilder.
		/// </summary>
		public virtual void LogWarning(String id)
		{
			bool wasItem;
			int sizeminusone;

			if (PendingException != null)
			{
				return;
			}

			if (listener != null)
			{
				listener.EndMessage(CurrentPath, currentValue);
			}
			
			id = ResolveName(id);
			
			wasItem = false;
			// Stack depth minus one; zero means the root itself is ending, which triggers the
			// final flush.
			sizeminusone = Reader.GetStackSize() - 1;
			
			if (id.Equals("}") || id.Equals("]") || sizeminusone == 0)
			{
				// An empty array writes an empty value when the buffer is at another path or the
				// array is itself an item of an enclosing array.
				if (PendingValue)
				{
					if (!PathBuilder.EqualsBuffer(OutputBuffer.GetPath()) || JsonStreamBase.IsArrayItem(Reader, sizeminusone))
					{
						try
						{
							WriteCurrentValue("");
						}
						catch (Exception ex)
						{
							PendingException = ex;
						}
					}
				}
				
				if (OutputBuffer.HasOpenNode())
				{
					// The node closes only if the buffer is at this exact path and either an
					// object is closing or the position is not inside an array, so arrays of
					// objects stay in one node until the enclosing container ends.
					if (PathBuilder.EqualsBuffer(OutputBuffer.GetPath()) && (id.Equals("}") || !JsonStreamBase.IsInArray(Reader, sizeminusone)))
					{
						try
						{
							OutputBuffer.CloseNode();
							
							// After an empty array closes the last open node, the buffered record
							// is advanced unless the array was itself an array item.
							if (PendingValue && !OutputBuffer.HasOpenNode() && OutputBuffer.HasRecord() && !JsonStreamBase.IsArrayItem(Reader, sizeminusone))
							{
								OutputBuffer.NextRecord();
							}
						}
						catch (Exception ex)
						{
							PendingException = ex;
						}
					}
				}
				
				PendingValue = false;
				
				// Root end: marks the document as ending so FlushPending may add the outer value
				// row, then closes any open node and emits all records.
				if (sizeminusone == 0)
				{
					try
					{
						IsEndingDocument = true;
						if (OutputBuffer.HasOpenNode())
						{
							OutputBuffer.CloseNode();
						}
						FlushPending();
						PathBuilder.RevertToMark();
					}
					catch (Exception ex)
					{
						PendingException = ex;
					}
				}
			}
			else 
			{
				// An empty name means an unnamed array entry rather than a named property.
				if (StringUtil.IsNullOrEmpty(id))
				{
					wasItem = true;
				}
				
				try
				{
					if (!wasItem && (Reader.PeekType() == 1 || Reader.PeekType() == 0))
					{
						PathBuilder.RevertToMark();
						return;
					}
					
					// A named element that ended with no scalar and matches a container closes
					// that node directly instead of writing a value; when AutoClose is off and
					// nothing remains open, the record is advanced.
					if (currentValue == null && !wasItem && OpenContainer(ResolveNameAt(Reader.GetStackSize() - 1, null)))
					{
						if (AutoClose)
						{
							OnBeforeValue();
						}
						OutputBuffer.CloseNode();
						if (!AutoClose && !OutputBuffer.HasOpenNode())
						{
							OutputBuffer.NextRecord();
						}
						PathBuilder.RevertToMark();
						return;
					}
					
					// For an array item, the container is opened only when the item is not an
					// array entry past index 0, so later entries reuse the node opened for the
					// first.
					if (wasItem && !(JsonStreamBase.IsArrayItem(Reader, sizeminusone) && Reader.GetIndexAt(sizeminusone) != 0) && OpenContainer(id))
					{
						OnBeforeValue();
					}
					
					WriteCurrentValue(id);
				}
				catch (Exception e)
				{
					PendingException = e;
				}
				
				// An item whose path has the same length as the buffer's path closes the node
				// after its value is written, unless it is itself an array entry.
				if (wasItem && PathBuilder.GetLength() == OutputBuffer.GetPath().Length && !JsonStreamBase.IsArrayItem(Reader, sizeminusone))
				{
					try
					{
						OutputBuffer.CloseNode();
					}
					catch (Exception e)
					{
						PendingException = e;
					}
				}
				
				currentValue = null;
				
				// The mark is kept when the item's stack entry is an array bracket, so the path
				// stays at the array for its next entry.
				if (!(wasItem && Reader.PeekName(sizeminusone).Equals("[")))
				{
					PathBuilder.RevertToMark();
				}
			}
		}
		
		public virtual void Commit()
		{
		}
		
		public void LogCoded(int code, string message)
		{
		}
		
		public void LogError(string s)
		{
		}
		
		public void LogTrace(string s)
		{
		}
		
		public void Reset()
		{
		}

		/// <summary>
		/// Returns true only when it opened a node. A repeat pattern wins over exact container
		/// paths; when the buffer is already at the matching pattern nothing is opened and false is
		/// returned.
		/// </summary>
		private bool OpenContainer(string value)
		{
			string currentElement = PathBuilder.ToString();
			
			string valueContainer = HasRepeatPaths ? FindRepeatPath(currentElement) : null;
			
			if (HasRepeatPaths && !StringUtil.IsNullOrEmpty(valueContainer))
			{
				if (!PathBuilder.PatternEquals(OutputBuffer.GetPath(), valueContainer))
				{
					// Finished records are emitted before a new top-level node is opened, so rows
					// leave in document order.
					if (!OutputBuffer.HasOpenNode())
					{
						FlushPending();
					}
					
					if (flatten && !PathBuilder.PatternEquals(OutputBuffer.GetPath(), valueContainer))
					{
						OutputBuffer.Open(valueContainer);
						
						SqlBuilder repeatPath = new SqlBuilder();
						
						// Builds the concrete path from the reader stack, skipping bracket
						// entries, so flattened rows record where the repeat came from as well as
						// the pattern.
						for (int i = 0; i < Reader.GetStackSize(); i++)
						{
							string pathPart = ResolveNameAt(i, Reader.PeekName(i));
							if (!pathPart.Equals("[") && !pathPart.Equals("{"))
							{
								repeatPath.Append("/").Append(pathPart);
							}
						}
						
						OutputBuffer.AddAttribute(valueContainer + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
						OutputBuffer.AddAttribute(valueContainer + "[_wildcardrepeatpath]", "_wildcardrepeatpath", valueContainer);
					}
					else 
					{
						OutputBuffer.Open(valueContainer);
					}
					
					// From here PathBuilder holds the pattern rather than the concrete path, so
					// later comparisons with the buffer path are made against the pattern.
					PathBuilder.SetPath(valueContainer);
					
					if (hasNameElements && NameElements.ContainsKey(valueContainer))
					{
						int ix;
						
						// Starts below the container's own entry and walks down past bracket
						// entries to find the nearest real name, which becomes the name-element
						// attribute value.
						ix = Reader.GetStackSize() - 2;
						
						string lastGood = Reader.PeekName(ix);
						
						while (lastGood.Equals("[") || lastGood.Equals("{"))
						{
							ix--;
							lastGood = ResolveNameAt(ix, null);
						}
						OutputBuffer.AddAttribute(valueContainer + "[nameElement]", (string) NameElements.Get(valueContainer), lastGood);
					}
					
					return true;
				}
			}
			else 
			{
				// Without a repeat match, only an exact container path opens a node; the attribute
				// value for a name element here is the opening text passed in.
				if (PendingNodes.Contains(currentElement))
				{
					if (!OutputBuffer.HasOpenNode())
					{
						FlushPending();
					}
					
					if (flatten && !PathBuilder.PatternEquals(OutputBuffer.GetPath(), currentElement))
					{
						OutputBuffer.Open(currentElement);
						OutputBuffer.AddAttribute(currentElement + "[_repeatpath]", "_repeatpath", currentElement);
					}
					else 
					{
						OutputBuffer.Open(currentElement);
					}
					
					if (hasNameElements && NameElements.ContainsKey(currentElement))
					{
						OutputBuffer.AddAttribute(currentElement, (string) NameElements.Get(currentElement), value);
					}
					return true;
				}
			}
			return false;
		}

		protected internal virtual void WriteCurrentValue(string id)
		{
			WriteValueAt(id, false);
		}
		
		/// <summary>
		/// Exactly one case applies, in this order: an expected-path attribute, then a wildcard
		/// name-element attribute, then a plain value set on the open node.
		/// </summary>
		protected internal virtual void WriteValueAt(string id, bool allOuters)
		{
			string pathAsAString = PathBuilder.ToString();
			bool reopened;
			
			// Fragment values are captured only until the first page has started.
			if (!Started && Fragments.Size() > 0 && PathBuilder.MatchesAny(Fragments, pathAsAString))
			{
				LastValue = currentValue;
			}
			
			if (HasExpectedPaths && ExpectedPaths.ContainsKey(pathAsAString))
			{
				OutputBuffer.AddAttribute(pathAsAString, (string) ExpectedPaths.Get(pathAsAString), currentValue);
			}
			else if (hasNameElements && PathBuilder.IsWildcardPath(OutputBuffer.GetPath(), NamespaceAware) && NameElements.ContainsKey(OutputBuffer.GetPath() + "/" + JsonStreamBase.Wildcard))
			{
				// For a child of a wildcard container, the key name becomes the name-element
				// attribute; if the wildcard path is also a repeat path, a node is opened just for
				// these attributes and closed again.
				pathAsAString = OutputBuffer.GetPath() + "/" + JsonStreamBase.Wildcard;
				reopened = false;
				
				if (HasRepeatPaths && RepeatPaths.Contains(pathAsAString))
				{
					OutputBuffer.Open(pathAsAString);
					reopened = true;
				}
				
				OutputBuffer.AddAttribute(pathAsAString + "[nameElement]", (string) NameElements.Get(pathAsAString), id);
				
				if (ExpectedPaths != null && ExpectedPaths.ContainsKey(pathAsAString))
				{
					OutputBuffer.AddAttribute(pathAsAString, (string) ExpectedPaths.Get(pathAsAString), currentValue);
				}
				
				if (reopened)
				{
					OutputBuffer.CloseNode();
				}
			}
			else if (KeepEmpty && !allOuters && OutputBuffer.HasOpenNode())
			{
				// Plain values are stored only while a node is open and allOuters is false;
				// WriteCurrentValue always passes false.
				OutputBuffer.SetValue(pathAsAString, currentValue);
			}
		}
		
		/// <summary>
		/// Drains every complete buffered record into the context's current row, sending each to
		/// Sink when one is set and otherwise to Context.OutputRow.
		/// </summary>
		protected internal virtual void FlushPending()
		{
			bool wasStreamedOutSomething = false;
			AttributeCollection2 row;
			
			while (OutputBuffer.HasRecord())
			{
				StartPage();
				
				row = Context.GetCurrentRow();
				row.SetActive(true);
				row.SetRecord(OutputBuffer.NextRecord());
				row.SetValues(OutputBuffer.GetValues());
				
				wasStreamedOutSomething = true;
				
				if (Sink == null)
				{
					Context.OutputRow();
				}
				else 
				{
					Sink.Output(Context);
				}
			}
			
			// When a whole document produced no rows and OuterValueEnabled is set, a single row is
			// still emitted, marked with an isoutervalue attribute.
			if (!wasStreamedOutSomething && IsEndingDocument && OuterValueEnabled)
			{
				row = Context.GetCurrentRow();
				
				OutputBuffer.AddAttribute("/json/@isoutervalue", "@isoutervalue", "true");
				OutputBuffer.EndDocument();

				row.SetActive(true);
				row.SetValues(OutputBuffer.GetValues());
				row.SetRecord(OutputBuffer.NextRecord());
				
				if (Sink == null)
				{
					Context.OutputRow();
				}
				else 
				{
					Sink.Output(Context);
				}
			}
		}
		
		/// <summary>
		/// A null or empty name is replaced by the name of the reader's top stack entry, as happens
		/// for unnamed array items.
		/// </summary>
		protected internal String ResolveName(string name)
		{
			string str;
			if (!StringUtil.IsNullOrEmpty(name))
			{
				str = name;
			}
			else 
			{
				str = JsonStreamBase.GetNameAt(Reader, Reader.GetStackSize() - 1, name);
			}
			return str;
		}
		
		protected internal string ResolveNameAt(int stackIndex, string s)
		{
			string str = JsonStreamBase.GetNameAt(Reader, stackIndex, s);
			return str;
		}

		/// <summary>
		/// Runs at most once per stream: the first row with a non-empty LastValue sets Started, and
		/// when PageEnabled is set the page provider's command text becomes PageUrlFormat formatted
		/// with LastValue.
		/// </summary>
		protected internal virtual void StartPage()
		{
			IIdentifierSink pageProvider;
			
			if (!Started && !StringUtil.IsNullOrEmpty(LastValue))
			{
				Started = true;
				
				if (PageEnabled)
				{
					pageProvider = (IIdentifierSink) Context.GetObject("PAGEPROVIDER");
					
					pageProvider.SetCommandText(StringUtil.Format(PageUrlFormat, LastValue));
				}
			}
		}
		
		/// <summary>
		/// Returns the first repeat path, in the order given, that matches the concrete path, or
		/// null.
		/// </summary>
		private String FindRepeatPath(String fullname)
		{
			int loop;
			
			String parentSrc;
			
			if (PathCache.ContainsKey(fullname))
			{
				parentSrc = (String) PathCache.Get(fullname);
			}
			else 
			{
				parentSrc = null;
				for (loop = 0; loop < RepeatPaths.Size(); loop++)
				{
					if (StringUtil.MatchesWildcard((string) RepeatPaths.Get(loop), fullname, true))
					{
						// A pattern ending in the Wildcard marker is accepted only when both paths
						// have the same number of slashes, so deeper descendants do not match it.
						if (!((string) RepeatPaths.Get(loop)).EndsWith(JsonStreamBase.Wildcard) || PathBuilder.HasSameSlashCount(fullname, (string) RepeatPaths.Get(loop), NamespaceAware))
						{ 
							PathCache.Put(fullname, RepeatPaths.Get(loop));
							parentSrc = (String) RepeatPaths.Get(loop);
							break;
						}
					}
				}
			}
			return parentSrc;
		}
		
		/// <summary>
		/// Empty here; called just before a container's value is handled so that derived streams
		/// can act on it.
		/// </summary>
		protected internal virtual void OnBeforeValue()
		{
		}
		
		/// <summary>
		/// The char-writer entry points all route to ParseChunk, so the same order rule holds:
		/// paths must be set first.
		/// </summary>
		public void WriteChars(char[] values)
		{
			ParseChunk(values, 0, values.Length);
		}
		
		public void WriteChunk(char[] values, int offset, int data_len)
		{
			ParseChunk(values, offset, data_len);
		}
		
		public void ResetStream()
		{
			Reset2();
		}
		
		public void FlushOutput()
		{
			Flush();
		}
	}
}
