/*
 * Turns JSON parser events into rows. RegisterPaths creates the JsonPathReader with this object as
 * its event sink and records which paths repeat; ParseMarkup then feeds text, and the parser calls
 * HandleStart, HandleValue and HandleEnd. These handlers keep the current path in PathTracker,
 * capture CurrentValue, and open or close a row scope in Scopes when a registered repeat path is
 * reached; StoreNamedValue adds columns to the open scope. FlushResults turns completed rows into
 * Context rows for ResultSink or Context. RegisterPaths must run before parsing because it creates
 * Parser, and once a handler records an exception in LastError, later events are ignored.
 */
using System;
using System.Linq;

namespace QueryEngine
{
	internal class JsonStream : JsonParser, IJsonEventSink, IFileReaderEvents
	{
		/// <summary>
		/// Tracks the path of the current event; CurrentPath is the buffer taken from it in the
		/// constructor.
		/// </summary>
		protected internal PathBuilder PathTracker;

		protected internal TextBuilder CurrentPath;

		protected internal RequestContext2 Context;

		protected internal HeaderCollection PathAliases = null;

		protected internal bool TrackStackUpdates = true;

		/// <summary>
		/// Exact repeat paths: a scope opens when the current path equals one of them.
		/// </summary>
		protected internal ObjectList RootElements = new ObjectList();

		/// <summary>
		/// Repeat paths that contain WildcardEscape after the first character; they are matched
		/// through MatchNestedElement.
		/// </summary>
		protected internal ObjectList NestedElements = new ObjectList();

		protected internal ObjectList ExtraElements = new ObjectList();

		protected internal HeaderCollection NameElements = null;

		protected internal int InputFormat = 0;

		protected internal bool UnescapeValues = false;

		protected internal string PageFormat = "{0}";

		/// <summary>
		/// Path whose value becomes PageKey, set by SetCurrentKey in the same XPath form as the
		/// repeat paths.
		/// </summary>
		protected internal string LastKey = null;

		protected internal bool PagingEnabled = true;

		protected internal bool IgnoreCase = false;

		protected internal bool WriteOuterValue = false;

		protected internal JsonPathReader Parser;

		protected internal IProfileProvider ResultSink;

		protected internal bool CollapseValues = true;

		protected internal FlattenedTableBuilder Scopes = new FlattenedTableBuilder();

		protected internal string CurrentValue = null;

		protected internal StringInternPool ParseOptions = new StringInternPool(2, 1);

		protected internal bool HasPathAliases = false;

		protected internal bool HasNestedElements = false;

		protected internal bool TrackWildcard = false;

		/// <summary>
		/// Cache from a concrete path to the nested pattern it matched, so each path is scanned
		/// only once.
		/// </summary>
		protected internal HeaderCollection ResolvedRepeatPaths = new HeaderCollection();

		private bool HasNameElements = false;

		protected internal string WildcardPath = "";

		/// <summary>
		/// True from a "[" start until a value or another start arrives; if it is still true when
		/// the container closes, the container held nothing.
		/// </summary>
		protected internal bool PendingContainer = false;

		protected internal string PageKey = null;

		protected internal bool PageRequested = false;

		protected internal bool RootEnded = false;

		protected internal bool IsObjectStart = false;

		protected internal bool IsArrayStart = false;

		public JsonStream(RequestContext2 context)
		{
			if (context == null)
			{
				throw new SinkException("JsonStream", "The context must be specified for JsonStream to create items.");
			}
			Context = context;
			PathTracker = new PathBuilder(ParseOptions);
			CurrentPath = PathTracker.GetBuffer();
		}

		/// <summary>
		/// An empty path registers nothing, so RegisterPaths falls back to /json.
		/// </summary>
		public void ProcessNamedValue(string markup, string path)
		{
			TypedList<string> paths = new TypedList<string>();
			if (path.Length > 0)
			{
				paths.Add(path);
			}
			ProcessItems(markup, paths);
		}

		/// <summary>
		/// Order matters: the parser must exist before ParseMarkup, and CompleteInput resets the
		/// scopes and surfaces any error left by the handlers.
		/// </summary>
		public void ProcessItems(string markup, TypedList<string> paths)
		{
			RegisterPaths(paths);
			ParseMarkup(markup);
			CompleteInput();
		}

		/// <summary>
		/// Only registers paths; markup is supplied later through ParseMarkup or the chunk methods.
		/// </summary>
		public void ProcessValue(string path)
		{
			TypedList<string> paths = new TypedList<string>();
			if (path.Length > 0)
			{
				paths.Add(path);
			}
			RegisterPaths(paths);
		}

		/// <summary>
		/// A new parser is created on each call. With no paths, the whole document under /json
		/// forms one repeat element. Each path is converted with JsonParser.ToXPath and sorted into
		/// nested or exact lists; the lists are appended to, not cleared, so earlier registrations
		/// remain.
		/// </summary>
		public virtual void RegisterPaths(TypedList<string> paths)
		{
			Parser = new JsonPathReader((IFileReaderEvents)this);
			ConfigureParser();
			if (paths.CountItems() == 0)
			{
				RootElements.Add("/json");
			}
			else
			{
				Cursor2<string> cursor = paths.CreateEnumerator();
				try
				{
					while (cursor.MoveNext())
					{
						string xpath = JsonParser.ToXPath(cursor.Current, IgnoreCase);
						if (xpath.IndexOf(JsonParser.WildcardEscape) > 0)
						{
							NestedElements.Add(xpath);
						}
						else
						{
							RootElements.Add(xpath);
						}
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
			Scopes.Reset();
			// These flags record whether each lookup is non-empty, so the handlers can skip it.
			HasPathAliases = PathAliases != null && PathAliases.M() > 0;
			HasNestedElements = NestedElements != null && NestedElements.h() > 0;
		}

		private void ConfigureParser()
		{
			Parser.i(false);
			Parser.h("CacheContent=False");
			Parser.h("TrackNameStackIndexes=True");
			Parser.h("FireEndElementBeforeStackUpdate=True");
			Parser.h("Charset=" + EncodingName);
			Parser.h("InputFormat=" + InputFormat);
			// The handlers test names against "{", "[", "}" and "]", so they depend on bracket
			// events being requested here.
			Parser.h("FireEventsOnBrackets=True");
		}

		public void ResetParser()
		{
			Parser.k();
			ConfigureParser();
		}

		/// <summary>
		/// After the markup is loaded, a root name not contained in ExpectedType is rejected. Parse
		/// failures become 500 errors, and those whose message contains "Invalid JSON" are reworded
		/// as "Expected json".
		/// </summary>
		public void ParseMarkup(string markup)
		{
			ThrowIfError();
			ValidateMarkup();
			Parser.q(markup);
			if (ExpectedType != null && !ExpectedType.Contains(StringUtil.Qs(RootName, "json")))
			{
				throw ResourceMessages.CreateException("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { ExpectedType });
			}
			try
			{
				Parser.p();
			}
			catch (Exception ex)
			{
				if (StringUtil.vb(ex).Contains("Invalid JSON"))
				{
					throw ResourceMessages.CreateException("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.vb(ex) });
				}
				throw new SinkException("500", StringUtil.vb(ex));
			}
		}

		public void ParseMarkup(char[] buffer, int offset, int count)
		{
			ThrowIfError();
			ValidateMarkup();
			try
			{
				Parser.v(buffer, offset, count);
			}
			catch (Exception ex)
			{
				if (StringUtil.vb(ex).Contains("Invalid JSON"))
				{
					throw ResourceMessages.CreateException("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.vb(ex) });
				}
				throw new SinkException("500", StringUtil.vb(ex));
			}
		}

		public virtual void CompleteInput()
		{
			Scopes.Reset();
			ThrowIfError();
		}

		public virtual SynchronizedTable<string, string> GetFlattenedValues()
		{
			throw new SinkException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
		}

		public void SetResultSink(IProfileProvider sink)
		{
			ResultSink = sink;
		}

		public virtual void SetPathAliases(HeaderCollection aliases)
		{
			PathAliases = BuildLookup(aliases, Indent, IgnoreCase);
			HasPathAliases = aliases != null && aliases.M() > 0;
		}

		public void SetScopeIndex(int mode)
		{
			Scopes.SetValueMode(mode);
		}

		public virtual void PushName(string separator)
		{
			Scopes.SetValueSeparator(separator);
		}

		public virtual void SetNameElements(HeaderCollection elements)
		{
			NameElements = BuildLookup(elements, Indent, IgnoreCase);
			HasNameElements = elements != null && elements.M() > 0;
		}

		public virtual void SetIgnoreCase(bool ignoreCase)
		{
			IgnoreCase = ignoreCase;
			PathTracker.SetEscapeEnabled(ignoreCase);
		}

		public void SetCurrentKey(string key)
		{
			LastKey = JsonParser.ToXPath(key, IgnoreCase);
		}

		public void SetPagingEnabled(bool enabled)
		{
			PagingEnabled = enabled;
		}

		/// <summary>
		/// Parser.S() picks how the value is kept: 5 leaves CurrentValue null, 2 passes it through
		/// StringUtil.AR unless UnescapeValues is set, and any other kind keeps it as given.
		/// </summary>
		public virtual void HandleValue(string value)
		{
			if (LastError != null)
			{
				return;
			}
			try
			{
				if (Parser.S() == 5)
				{
					CurrentValue = null;
				}
				else if (Parser.S() == 2)
				{
					CurrentValue = UnescapeValues ? value : StringUtil.AR(value, true);
				}
				else
				{
					CurrentValue = value;
				}
				PendingContainer = false;
			}
			catch (Exception ex)
			{
				LastError = ex;
			}
		}

		public virtual void HandleStart(string name)
		{
			if (LastError != null)
			{
				return;
			}
			PendingContainer = false;
			name = ResolveName(name);
			try
			{
				if (TrackWildcard)
				{
					WildcardPath = PathTracker.ToString() + "/*";
				}
				IsObjectStart = false;
				IsArrayStart = false;
				if (name.Equals("{"))
				{
					IsObjectStart = true;
				}
				else if (name.Equals("["))
				{
					IsArrayStart = true;
					PendingContainer = true;
				}
				else
				{
					PathTracker.AppendSegment(name);
				}
				if (IsObjectStart || IsArrayStart)
				{
					EnterRepeatElement(name);
				}
				CurrentValue = null;
			}
			catch (Exception ex)
			{
				LastError = ex;
			}
		}

		public virtual void HandleEnd(string name)
		{
			if (LastError != null)
			{
				return;
			}
			name = ResolveName(name);
			bool isEmptyName = false;
			// A depth of zero marks the end of the root value.
			int depth = Parser.g() - 1;
			if (name.Equals("}") || name.Equals("]") || depth == 0)
			{
				// An empty container stores an empty value, unless the path matches the open scope
				// and the bracket check fails.
				if (PendingContainer)
				{
					if (!PathTracker.MatchesBuffer(Scopes.GetCurrentPath()) || JsonParser.IsOpenBracketAt(Parser, depth))
					{
						try
						{
							StoreValue("");
						}
						catch (Exception ex)
						{
							LastError = ex;
						}
					}
				}
				if (Scopes.HasParent())
				{
					// The open scope closes when its path is the current one, on a "}" or when the
					// bracket-before check is false.
					if (PathTracker.MatchesBuffer(Scopes.GetCurrentPath()) && (name.Equals("}") || !JsonParser.IsOpenBracketBefore(Parser, depth)))
					{
						try
						{
							Scopes.EndPath();
							if (PendingContainer && !Scopes.HasParent() && Scopes.HasRows() && !JsonParser.IsOpenBracketAt(Parser, depth))
							{
								Scopes.DequeueRow();
							}
						}
						catch (Exception ex)
						{
							LastError = ex;
						}
					}
				}
				PendingContainer = false;
				// At the root end, remaining scopes close and FlushResults emits every queued row.
				if (depth == 0)
				{
					try
					{
						RootEnded = true;
						if (Scopes.HasParent())
						{
							Scopes.EndPath();
						}
						FlushResults();
						PathTracker.RestoreLevel();
					}
					catch (Exception ex)
					{
						LastError = ex;
					}
				}
			}
			else
			{
				if (StringUtil.yv(name))
				{
					isEmptyName = true;
				}
				try
				{
					// Non-empty names for which Parser.S() reports 1 or 0 only drop their path
					// level; nothing is stored.
					if (!isEmptyName && (Parser.S() == 1 || Parser.S() == 0))
					{
						PathTracker.RestoreLevel();
						return;
					}
					// A named entry without a value that is itself a repeat element closes that
					// scope. OnPathEnd runs when values collapse; when they do not, a finished
					// top-level row is dequeued.
					if (CurrentValue == null && !isEmptyName && EnterRepeatElement(GetPathSegment(Parser.g() - 1, null)))
					{
						if (CollapseValues)
						{
							OnPathEnd();
						}
						Scopes.EndPath();
						if (!CollapseValues && !Scopes.HasParent())
						{
							Scopes.DequeueRow();
						}
						PathTracker.RestoreLevel();
						return;
					}
					if (isEmptyName && !(JsonParser.IsOpenBracketAt(Parser, depth) && Parser.C(depth) != 0) && EnterRepeatElement(name))
					{
						OnPathEnd();
					}
					StoreValue(name);
				}
				catch (Exception ex)
				{
					LastError = ex;
				}
				// For an empty name, the scope also closes when the path length equals the scope
				// path's length and the bracket check fails.
				if (isEmptyName && PathTracker.GetLength() == Scopes.GetCurrentPath().Length && !JsonParser.IsOpenBracketAt(Parser, depth))
				{
					try
					{
						Scopes.EndPath();
					}
					catch (Exception ex)
					{
						LastError = ex;
					}
				}
				CurrentValue = null;
				// Empty-named entries whose depth entry is "[" keep their path level; every other
				// end removes one level.
				if (!(isEmptyName && Parser.k(depth).Equals("[")))
				{
					PathTracker.RestoreLevel();
				}
			}
		}

		public void OnDepthValue(int depth, string value)
		{
		}

		public void OnProperty(string name)
		{
		}

		public void OnCharacters(string text)
		{
		}

		public void OnStartDocument()
		{
		}

		public void OnEndDocument()
		{
		}

		/// <summary>
		/// Nested patterns are tried first, and an exact path is used only when no pattern matches.
		/// Queued rows are flushed before a top-level scope opens, so earlier rows are not mixed
		/// with the new one. Returns true only when a scope was entered.
		/// </summary>
		private bool EnterRepeatElement(string name)
		{
			string path = PathTracker.ToString();
			string nested = HasNestedElements ? MatchNestedElement(path) : null;
			if (HasNestedElements && !StringUtil.yv(nested))
			{
				// Entering is skipped when the scope is already open for this pattern.
				if (!PathBuilder.EqualChars(Scopes.GetCurrentPath(), nested))
				{
					if (!Scopes.HasParent())
					{
						FlushResults();
					}
					Scopes.EnterPath(nested);
					PathTracker.AppendPath(nested);
					if (HasNameElements && NameElements.ContainsKey(nested))
					{
						int index = Parser.g() - 2;
						string segment = Parser.k(index);
						// Steps back past "[" and "{" entries to find the name of the enclosing
						// key, which becomes the name-element column.
						while (segment.Equals("[") || segment.Equals("{"))
						{
							index--;
							segment = GetPathSegment(index, null);
						}
						Scopes.AddPrefixedColumn(nested + "[nameElement]", (string)NameElements.M(nested), segment);
					}
					return true;
				}
			}
			else if (RootElements.Contains(path))
			{
				if (!Scopes.HasParent())
				{
					FlushResults();
				}
				Scopes.EnterPath(path);
				if (HasNameElements && NameElements.ContainsKey(path))
				{
					Scopes.AddPrefixedColumn(path, (string)NameElements.M(path), name);
				}
				return true;
			}
			return false;
		}

		protected internal virtual void StoreValue(string name)
		{
			StoreNamedValue(name, false);
		}

		protected internal virtual void StoreNamedValue(string name, bool skipDefault)
		{
			string path = PathTracker.ToString();
			// PageKey is captured from the first value whose path equals LastKey, as long as no
			// page has been requested yet.
			if (!PageRequested && !StringUtil.yv(LastKey) && PathBuilder.EqualChars(LastKey, path))
			{
				PageKey = CurrentValue;
			}
			if (HasPathAliases && PathAliases.ContainsKey(path))
			{
				Scopes.AddPrefixedColumn(path, (string)PathAliases.M(path), CurrentValue);
			}
			else if (HasNameElements && PathBuilder.IsWildcardPath(Scopes.GetCurrentPath(), IgnoreCase) && NameElements.ContainsKey(Scopes.GetCurrentPath() + "/" + JsonParser.WildcardEscape))
			{
				path = Scopes.GetCurrentPath() + "/" + JsonParser.WildcardEscape;
				bool entered = false;
				if (HasNestedElements && NestedElements.Contains(path))
				{
					Scopes.EnterPath(path);
					entered = true;
				}
				Scopes.AddPrefixedColumn(path + "[nameElement]", (string)NameElements.M(path), name);
				if (PathAliases != null && PathAliases.ContainsKey(path))
				{
					Scopes.AddPrefixedColumn(path, (string)PathAliases.M(path), CurrentValue);
				}
				if (entered)
				{
					Scopes.EndPath();
				}
			}
			else if (TrackStackUpdates && !skipDefault && Scopes.HasParent())
			{
				Scopes.AddColumnSimple(path, CurrentValue);
			}
		}

		protected internal virtual void FlushResults()
		{
			bool flushed = false;
			while (Scopes.HasRows())
			{
				RequestPage();
				ColumnSpec2 row = Context.Ns();
				row.eb(true);
				row.eD(Scopes.DequeueRow());
				row.ew(Scopes.GetColumnMap());
				flushed = true;
				if (ResultSink == null)
				{
					Context.Nb();
				}
				else
				{
					ResultSink.rl(Context);
				}
			}
			if (!flushed && RootEnded && WriteOuterValue)
			{
				ColumnSpec2 row = Context.Ns();
				Scopes.AddPrefixedColumn("/json/@isoutervalue", "@isoutervalue", "true");
				Scopes.CommitPath();
				row.eb(true);
				row.ew(Scopes.GetColumnMap());
				row.eD(Scopes.DequeueRow());
				if (ResultSink == null)
				{
					Context.Nb();
				}
				else
				{
					ResultSink.rl(Context);
				}
			}
		}

		protected internal string ResolveName(string name)
		{
			// Empty names are resolved from the parser's entry one level up.
			return StringUtil.yv(name) ? JsonParser.ResolveSegment(Parser, Parser.g() - 1, name) : name;
		}

		protected internal string GetPathSegment(int index, string fallback)
		{
			return JsonParser.ResolveSegment(Parser, index, fallback);
		}

		protected internal void RequestPage()
		{
			// Acts at most once per stream, and only when a PageKey was captured. With paging
			// disabled it still sets PageRequested, which also stops later PageKey captures.
			if (PageRequested || StringUtil.yv(PageKey))
			{
				return;
			}
			PageRequested = true;
			if (PagingEnabled)
			{
				IPageReader reader = (IPageReader)Context.eG("PAGEPROVIDER");
				reader.rQ(StringUtil.mI(PageFormat, PageKey));
			}
		}

		private string MatchNestedElement(string path)
		{
			// Returns the first candidate that StringUtil.SY accepts for the path. A candidate
			// ending in WildcardEscape is accepted only at the same depth as the path. Matches are
			// cached, and null means no pattern applies.
			if (ResolvedRepeatPaths.ContainsKey(path))
			{
				return (string)ResolvedRepeatPaths.M(path);
			}
			for (int index = 0; index < NestedElements.h(); index++)
			{
				string candidate = (string)NestedElements.E(index);
				if (StringUtil.SY(candidate, path, true))
				{
					if (!(candidate.EndsWith(JsonParser.WildcardEscape) && !PathBuilder.HaveSameDepth(path, candidate, IgnoreCase)))
					{
						ResolvedRepeatPaths.C(path, NestedElements.E(index));
						return candidate;
					}
				}
			}
			return null;
		}

		protected internal virtual void OnPathEnd()
		{
		}

		public void ParseCharArray(char[] buffer)
		{
			ParseMarkup(buffer, 0, buffer.Length);
		}

		public void ParseChunk(char[] buffer, int offset, int count)
		{
			ParseMarkup(buffer, offset, count);
		}

		public void ResetStream()
		{
			ResetParser();
		}

		public void CompleteStream()
		{
			CompleteInput();
		}

		public static int DefaultStackDepth = FlattenedTableBuilder.ValueModeList;

		public static int DefaultStackCapacity = FlattenedTableBuilder.ValueModeJoin;
	}
}
