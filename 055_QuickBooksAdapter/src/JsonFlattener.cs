/*
 * Turns events from a JsonReader into PathState entries and named values. OnStartElement extends
 * CurrentPath for names and, on "{" or "[", asks TryStartRow whether the path is one of the
 * RootPaths or NamedPaths. SetValue holds the element's value, and OnEndElement passes it through
 * WriteValue and WriteNamedValue to PathState before popping the path segment. EmitEvents drains
 * PathState while PathState.yN() holds, sending each entry to EventSink directly or through
 * EventDispatcher. The start, value and end handlers store their exception in base.f and return at
 * once when it is already set.
 */
using System;

namespace QuickBooksAdapter
{
	internal class JsonFlattener : JsonHandlerBase, IJsonSink, IJsonEvents
        {
                /// <summary>
                /// Maps a resolved path to the column name passed to PathState.s; SetPathValues
                /// sets it through B(values, dqc).
                /// </summary>
                protected internal NameValueMap PathValues = null;
                /// <summary>
                /// When true, WriteNamedValue passes values with no mapping to PathState.GI while
                /// PathState.yS() holds, unless skipRepeat is set.
                /// </summary>
                protected internal bool IsRepeating = false;
                /// <summary>
                /// Filled by Initialize from the requested paths.
                /// </summary>
                protected internal PathList RootPaths;
                protected internal PathList NamedPaths;
                /// <summary>
                /// Maps a path to the column that receives an element name, written under path +
                /// "[nameElement]" or, for root paths, under the path itself.
                /// </summary>
                protected internal NameValueMap NameMap = null;
                /// <summary>
                /// When true, switching to a path different from PathState.yp() also stores the
                /// path under path + "[_repeatpath]" with the column "_repeatpath".
                /// </summary>
                private bool TrackRepeatPath = false;
                protected internal int InputFormat = 0;
                public static int DefaultFormat = JsonPathState.F;
                public static int DefaultCapacity = JsonPathState.drq;
                protected internal bool ValueUnescape = false;
                private IPathObserver PathObserver = null;
                /// <summary>
                /// Combined with Charset by StringHelper2.Kp when PreparePaging hands a key to the
                /// page provider.
                /// </summary>
                protected internal string PageKeyPrefix = null;
                /// <summary>
                /// Path whose value is copied into Charset until paging starts; the caching
                /// subclass also captures a whole object or array here.
                /// </summary>
                protected internal string LastPath = null;
                protected internal bool UseContentProvider = false;
                protected internal JsonPathState PathState = null;
                /// <summary>
                /// Value of the element being closed: set by SetValue, and cleared when an element
                /// opens and after each name end.
                /// </summary>
                protected internal string CurrentValue = null;
                /// <summary>
                /// Built by PushPath as separator plus name and cut back by PopPath; TryStartRow
                /// can replace it with a named path.
                /// </summary>
                protected internal QbXmlBuffer CurrentPath = null;
                /// <summary>
                /// PathOffsets[d] holds CurrentPath.B() from before segment d was appended, so
                /// PopPath can cut back to it.
                /// </summary>
                private int[] PathOffsets;
                /// <summary>
                /// -1 means no segment is recorded.
                /// </summary>
                private int PathDepth = -1;
                protected internal bool HasValueMap = false;
                protected internal bool HasNamedPaths = false;
                protected internal bool UseWildcardPath = false;
                /// <summary>
                /// Caches FindNamedPath hits by path; misses are not stored and are rescanned on
                /// every call.
                /// </summary>
                protected internal NameValueMap ResolvedPathCache = null;
                private bool HasNameMap = false;
                protected internal string WildcardPath;
                /// <summary>
                /// Set when "[" opens and cleared by SetValue or the next start. If it is still set
                /// at "]" or "}", the array got no value and an empty one may be written.
                /// </summary>
                protected internal bool PendingElement = false;
                /// <summary>
                /// Holds the value taken at LastPath; PreparePaging acts on it the first time
                /// StringHelper2.No(Charset) is false.
                /// </summary>
                protected internal string Charset;
                /// <summary>
                /// Set by PreparePaging; after that, LastPath no longer updates Charset.
                /// </summary>
                protected internal bool PagingStarted = false;
                protected internal RequestContext EventSink = null;
                protected internal JsonReader Reader = null;
                protected internal EventDispatcher EventDispatcher = null;
                protected internal PathResolver PathResolver;
                /// <summary>
                /// Reset on every OnStartElement and then set for "{" or "[" respectively;
                /// subclasses read them right after base.OnStartElement.
                /// </summary>
                protected internal bool IsObjectOpen = false;
                protected internal bool IsArrayOpen = false;
                /// <summary>
                /// Creates the reader with this object as its handler and applies the options, then
                /// sorts the requested paths. With no paths, "/json" is the only root path.
                /// HasValueMap and HasNamedPaths are recomputed at the end from PathValues and
                /// NamedPaths.
                /// </summary>
                public virtual void Initialize(JsonFragmentList<string> paths)
                {
                        this.Reader = new JsonReader(this);
                        ConfigureReader();

                        if (paths.LS() == 0)
                        {
                                RootPaths.Add("/json");
                        }
                        else
                        {
                                SequenceEnumerator<string> enumerator = paths.A();

                                try
                                {
                                        while (enumerator.MoveNext())
                                        {
                                                string path = enumerator.Current;
                                                string normalized = JsonHandlerBase.l(path);

                                                // Each path is normalized by JsonHandlerBase.l. An
                                                // index of JsonHandlerBase.k greater than 0 sends it
                                                // to NamedPaths, while an index of 0 or no match
                                                // sends it to RootPaths.
                                                if (normalized.IndexOf(JsonHandlerBase.k) > 0)
                                                {
                                                        NamedPaths.Add(normalized);
                                                }
                                                else
                                                {
                                                        RootPaths.Add(normalized);
                                                }
                                        }
                                }
                                finally
                                {
                                        // The enumerator is disposed in finally, even when adding
                                        // a path throws.
                                        if (enumerator != null)
                                        {
                                                ((IDisposable)enumerator).Dispose();
                                        }
                                }
                        }

                        PathState.yL();
                        this.HasValueMap = PathValues != null && PathValues.g() > 0;
                        HasNamedPaths = NamedPaths != null && NamedPaths.x() > 0;
                }

                /// <summary>
                /// Reset reapplies these after Reader.Y(). OnStartElement and OnEndElement test
                /// names against "{", "[", "}" and "]" and read reader levels during end events,
                /// alongside the FireEventsOnBrackets and FireEndElementBeforeStackUpdate options
                /// set here. The Charset option takes base.o, and InputFormat takes this instance's
                /// field.
                /// </summary>
                private void ConfigureReader()
                {
                        this.Reader.x(false);
                        this.Reader.P("CacheContent=False");
                        this.Reader.P("TrackNameStackIndexes=True");
                        this.Reader.P("FireEndElementBeforeStackUpdate=True");
                        this.Reader.P("Charset=" + base.o);
                        this.Reader.P("InputFormat=" + InputFormat);
                        this.Reader.P("FireEventsOnBrackets=True");
                }

                public void Reset()
                {
                        this.Reader.Y();
                        ConfigureReader();
                }

                /// <summary>
                /// Exceptions from Reader.O are rethrown with code "500". A message containing
                /// "Invalid JSON" goes through ErrorFactory.i with the "Expected json" format, and
                /// any other message becomes a QbException.
                /// </summary>
                public void WriteChars(char[] buffer, int offset, int length)
                {
                        s();
                        base.v();

                        try
                        {
                                this.Reader.O(buffer, offset, length);
                        }
                        catch (Exception e)
                        {
                                if (StringHelper2.gW(e).Contains("Invalid JSON"))
                                {
                                        throw ErrorFactory.i("500", "{0} Expected json, but could not parse the response.", StringHelper2.gW(e));
                                }

                                throw new QbException("500", StringHelper2.gW(e));
                        }
                }

                public virtual void Finish()
                {
                        PathState.yL();
                        s();
                }

                /// <summary>
                /// Always throws, so callers cannot get flattened values from this class.
                /// </summary>
                public virtual KeyValueMap<string, string> GetFlattenedValues()
                {
                        throw new QbException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
                }

                /// <summary>
                /// HasValueMap is computed from the argument, not from the map B(values, dqc)
                /// returns.
                /// </summary>
                public virtual void SetPathValues(NameValueMap values)
                {
                        PathValues = this.B(values, dqc);
                        this.HasValueMap = values != null && values.g() > 0;
                }

                public virtual void SetRootPath(string path)
                {
                        PathState.v(path);
                }

                public virtual void SetNameMap(NameValueMap names)
                {
                        NameMap = this.B(names, dqc);
                        HasNameMap = names != null && names.g() > 0;
                }

                /// <summary>
                /// Reader.l() decides what is stored: 5 stores null, 2 passes the value through
                /// StringHelper2.su(value, true) unless ValueUnescape is set, and any other result
                /// stores it as given. Clearing PendingElement marks the open array as having a
                /// value, so OnEndElement will not write an empty one.
                /// </summary>
                public virtual void SetValue(string value)
                {
                        if (base.f != null)
                        {
                                return;
                        }

                        try
                        {
                                if (this.Reader.l() == 5)
                                {
                                        this.CurrentValue = null;
                                }
                                else if (this.Reader.l() == 2)
                                {
                                        if (ValueUnescape)
                                        {
                                                this.CurrentValue = value;
                                        }
                                        else
                                        {
                                                this.CurrentValue = StringHelper2.su(value, true);
                                        }
                                }
                                else
                                {
                                        this.CurrentValue = value;
                                }

                                PendingElement = false;
                        }
                        catch (Exception e)
                        {
                                base.f = e;
                        }
                }

                /// <summary>
                /// Classifies the started element. Brackets set IsObjectOpen or IsArrayOpen and go
                /// to TryStartRow, and any other name is pushed as "/" + name. CurrentValue is
                /// cleared at the end so that a value from an earlier element is not written for
                /// this one.
                /// </summary>
                public virtual void OnStartElement(string name)
                {
                        if (base.f != null)
                        {
                                return;
                        }

                        this.PendingElement = false;

                        try
                        {
                                // Growing when PathDepth equals PathOffsets.Length - 1 leaves room
                                // for the PushPath below; with 8 slots and PathDepth 7, the array
                                // becomes 16 long.
                                if (this.PathDepth == PathOffsets.Length - 1)
                                {
                                        GrowPathOffsets();
                                }

                                if (UseWildcardPath)
                                {
                                        WildcardPath = PathResolver.O(CurrentPath) + "/*";
                                }

                                IsObjectOpen = false;
                                IsArrayOpen = false;

                                if (name.Equals("{"))
                                {
                                        IsObjectOpen = true;
                                }
                                else if (name.Equals("["))
                                {
                                        IsArrayOpen = true;
                                        PendingElement = true;
                                }
                                else
                                {
                                        this.PushPath("/", name);
                                }

                                if (IsObjectOpen || IsArrayOpen)
                                {
                                        this.TryStartRow(name);
                                }

                                // The observer sees CurrentPath after any push and after
                                // TryStartRow may have replaced it.
                                if (PathObserver != null)
                                {
                                        PathObserver.yp(CurrentPath);
                                }

                                this.CurrentValue = null;
                        }
                        catch (Exception e)
                        {
                                base.f = e;
                        }
                }

                /// <summary>
                /// Closing brackets, and any end at the outermost level, settle PathState and may
                /// emit. Any other end writes the value for the name and pops its segment.
                /// </summary>
                public virtual void OnEndElement(string name)
                {
                        if (base.f != null)
                        {
                                return;
                        }

                        if (PathObserver != null)
                        {
                                PathObserver.GQ(CurrentPath, CurrentValue);
                        }

                        bool isEmpty = false;
                        // depth is Reader.v() - 1; depth 0 is the outermost level, where remaining
                        // entries are closed and emitted.
                        int depth = this.Reader.v() - 1;

                        if (name.Equals("}") || name.Equals("]") || depth == 0)
                        {
                                // An array that got no value writes "" through WriteValue, unless
                                // CurrentPath equals PathState.yp() while JsonHandlerBase.i is
                                // false at this depth.
                                if (this.PendingElement)
                                {
                                        if (!this.PathMatches(CurrentPath, PathState.yp()) || JsonHandlerBase.i(this.Reader, depth))
                                        {
                                                try
                                                {
                                                        this.WriteValue("");
                                                }
                                                catch (Exception e)
                                                {
                                                        base.f = e;
                                                }
                                        }
                                }

                                if (PathState.yS())
                                {
                                        // When CurrentPath equals PathState.yp(), a "}" (or a "]"
                                        // with JsonHandlerBase.Y false) calls PathState.yC(). If
                                        // PathState.yS() is then false while PendingElement and
                                        // PathState.yN() hold and JsonHandlerBase.i is false,
                                        // PathState.yU() is also called.
                                        if (this.PathMatches(CurrentPath, PathState.yp()) && (name.Equals("}") || !JsonHandlerBase.Y(this.Reader, depth)))
                                        {
                                                try
                                                {
                                                        PathState.yC();
                                                        if (PendingElement && !PathState.yS() && PathState.yN() && !JsonHandlerBase.i(this.Reader, depth))
                                                        {
                                                                PathState.yU();
                                                        }
                                                }
                                                catch (Exception e)
                                                {
                                                        base.f = e;
                                                }
                                        }
                                }

                                // Cleared here so the flag never lasts past its closing bracket.
                                this.PendingElement = false;

                                // At the outermost level, an open PathState scope is closed with
                                // yC, everything queued is emitted through EmitEvents, and the
                                // last segment is popped.
                                if (depth == 0)
                                {
                                        try
                                        {
                                                if (PathState.yS())
                                                {
                                                        PathState.yC();
                                                }

                                                this.EmitEvents();
                                                PopPath();
                                        }
                                        catch (Exception e)
                                        {
                                                base.f = e;
                                        }
                                }
                        }
                        else
                        {
                                if (StringHelper2.No(name))
                                {
                                        isEmpty = true;
                                }

                                try
                                {
                                        // A name that fails StringHelper2.No while Reader.l() is 0
                                        // or 1 only pops its segment; no value is written.
                                        if (!isEmpty && (this.Reader.l() == 1 || this.Reader.l() == 0))
                                        {
                                                PopPath();
                                                return;
                                        }

                                        // A name with no value and no StringHelper2.No match, for
                                        // which TryStartRow matches on the Reader.d entry one
                                        // level below Reader.v(), calls FlushPending and
                                        // PathState.yC() and then pops, without writing a value.
                                        if (CurrentValue == null && !isEmpty && this.TryStartRow(this.Reader.d(this.Reader.v() - 1)))
                                        {
                                                FlushPending();
                                                PathState.yC();
                                                PopPath();
                                                return;
                                        }

                                        // For an isEmpty name, TryStartRow(name) is tried when
                                        // JsonHandlerBase.i is false at this depth or
                                        // Reader.E(depth) is 0. A match runs FlushPending before
                                        // the value is written.
                                        if (isEmpty && (!JsonHandlerBase.i(this.Reader, depth) || this.Reader.E(depth) == 0) && this.TryStartRow(name))
                                        {
                                                FlushPending();
                                        }

                                        this.WriteValue(name);
                                }
                                catch (Exception e)
                                {
                                        base.f = e;
                                }

                                // An isEmpty name where CurrentPath.B() equals the length of
                                // PathState.yp() and JsonHandlerBase.i is false also calls
                                // PathState.yC() after the write.
                                if (isEmpty && CurrentPath.B() == PathState.yp().Length && !JsonHandlerBase.i(this.Reader, depth))
                                {
                                        PathState.yC();
                                }

                                this.CurrentValue = null;

                                // The segment is popped in every case except an isEmpty name whose
                                // reader level is "["; that case leaves CurrentPath unchanged.
                                if (!isEmpty || !this.Reader.d(depth).Equals("["))
                                {
                                        PopPath();
                                }
                        }
                }

                /// <summary>
                /// OnNumber, OnString, OnKey, OnNull and OnBoolean do nothing; values are handled
                /// in SetValue and in the start and end handlers.
                /// </summary>
                public void OnNumber(int type, string value)
                {
                }

                public void OnString(string value)
                {
                }

                public void OnKey(string name)
                {
                }

                public void OnNull()
                {
                }

                public void OnBoolean()
                {
                }

                /// <summary>
                /// Returns true when the resolved CurrentPath switches PathState to a new path:
                /// either a FindNamedPath result that differs from PathState.yp(), or an exact
                /// entry of RootPaths. Before switching, queued entries are emitted unless
                /// PathState.yS() holds. A named match that already equals PathState.yp() returns
                /// false without trying RootPaths.
                /// </summary>
                private bool TryStartRow(string name)
                {
                        string path = PathResolver.O(CurrentPath);
                        string namedPath = HasNamedPaths ? FindNamedPath(path) : null;

                        if (HasNamedPaths && !StringHelper2.No(namedPath))
                        {
                                if (!PathState.yp().Equals(namedPath))
                                {
                                        if (!PathState.yS())
                                        {
                                                this.EmitEvents();
                                        }

                                        if (TrackRepeatPath && !PathState.yp().Equals(namedPath))
                                        {
                                                PathState.c(namedPath);
                                                PathState.s(namedPath + "[_repeatpath]", "_repeatpath", namedPath);
                                        }
                                        else
                                        {
                                                PathState.c(namedPath);
                                        }

                                        // CurrentPath is replaced by namedPath, and PathOffsets is
                                        // rebuilt from each '/' position so that later PopPath
                                        // calls cut back along namedPath's segments. For "/a/b",
                                        // the slashes at 0 and 2 give PathOffsets[0]=0,
                                        // PathOffsets[1]=2 and PathDepth=1.
                                        CurrentPath.c(0);
                                        CurrentPath.wX(namedPath);
                                        int index = -1;

                                        this.PathDepth = -1;

                                        do
                                        {
                                                index++;
                                                index = namedPath.IndexOf('/', index);

                                                if (index >= 0)
                                                {
                                                        this.PathDepth++;
                                                        PathOffsets[this.PathDepth] = index;
                                                }
                                        }
                                        while (index >= 0);

                                        // For a NameMap entry, level starts two below Reader.v()
                                        // and is lowered while Reader.d(level) is "[" or "{". The
                                        // first other entry is stored under namedPath +
                                        // "[nameElement]".
                                        if (HasNameMap && NameMap.ContainsKey(namedPath))
                                        {
                                                int level = this.Reader.v() - 2;
                                                string parent = this.Reader.d(level);

                                                while (parent.Equals("[") || parent.Equals("{"))
                                                {
                                                        level--;
                                                        parent = this.Reader.d(level);
                                                }

                                                PathState.s(namedPath + "[nameElement]", (string)NameMap.J(namedPath), parent);
                                        }

                                        return true;
                                }
                        }
                        else
                        {
                                if (RootPaths.Contains(path))
                                {
                                        if (!PathState.yS())
                                        {
                                                this.EmitEvents();
                                        }

                                        if (TrackRepeatPath && !PathState.yp().Equals(path))
                                        {
                                                PathState.c(path);
                                                PathState.s(path + "[_repeatpath]", "_repeatpath", path);
                                        }
                                        else
                                        {
                                                PathState.c(path);
                                        }

                                        // For a root path with a NameMap entry, the bracket name
                                        // passed in is stored under the path itself.
                                        if (HasNameMap && NameMap.ContainsKey(path))
                                        {
                                                PathState.s(path, (string)NameMap.J(path), name);
                                        }

                                        return true;
                                }
                        }

                        return false;
                }

                /// <summary>
                /// Subclasses override this to add indexed keys, and they call WriteNamedValue with
                /// skipRepeat true.
                /// </summary>
                protected internal virtual void WriteValue(string name)
                {
                        this.WriteNamedValue(name, false);
                }

                /// <summary>
                /// The first matching case wins. First, a PathValues entry for the resolved path.
                /// Next, when PathState.yp() ends in "/" + JsonHandlerBase.k and NameMap holds yp()
                /// + "/" + JsonHandlerBase.k, the name and any PathValues entry under that path.
                /// Last, with IsRepeating set and skipRepeat false, PathState.GI while
                /// PathState.yS() holds.
                /// </summary>
                protected internal virtual void WriteNamedValue(string name, bool skipRepeat)
                {
                        string path = PathResolver.O(CurrentPath);

                        // Before paging starts, a value at LastPath is copied to Charset,
                        // whichever case below applies.
                        if (!this.PagingStarted && !StringHelper2.No(LastPath) && LastPath.Equals(path))
                        {
                                Charset = this.CurrentValue;
                        }

                        if (this.HasValueMap && PathValues.ContainsKey(path))
                        {
                                PathState.s(path, (string)PathValues.J(path), this.CurrentValue);
                        }
                        else if (HasNameMap && PathState.yp().EndsWith("/" + JsonHandlerBase.k) && NameMap.ContainsKey(PathState.yp() + "/" + JsonHandlerBase.k))
                        {
                                path = PathState.yp() + "/" + JsonHandlerBase.k;

                                bool pushed = false;

                                // A path listed in NamedPaths is pushed with PathState.c for these
                                // writes and closed with PathState.yC() afterwards, so that scope
                                // does not outlast this call.
                                if (HasNamedPaths && NamedPaths.Contains(path))
                                {
                                        PathState.c(path);
                                        pushed = true;
                                }

                                PathState.s(path + "[nameElement]", (string)NameMap.J(path), name);

                                if (PathValues != null && PathValues.ContainsKey(path))
                                {
                                        PathState.s(path, (string)PathValues.J(path), this.CurrentValue);
                                }

                                if (pushed)
                                {
                                        PathState.yC();
                                }
                        }
                        else if (IsRepeating && !skipRepeat && PathState.yS())
                        {
                                PathState.GI(path, this.CurrentValue);
                        }
                }

                /// <summary>
                /// Records CurrentPath.B() before appending, so PopPath can restore it with
                /// CurrentPath.c. PathOffsets must have room at PathDepth + 1, which OnStartElement
                /// ensures before calling this.
                /// </summary>
                protected internal void PushPath(string separator, string name)
                {
                        this.PathDepth++;
                        PathOffsets[this.PathDepth] = CurrentPath.B();
                        CurrentPath.wX(separator).wX(name);
                }

                /// <summary>
                /// Restores the offset saved by the matching PushPath, or by the rebuild in
                /// TryStartRow, and lowers PathDepth; each call needs a recorded segment.
                /// </summary>
                protected internal void PopPath()
                {
                        CurrentPath.c(PathOffsets[this.PathDepth]);
                        this.PathDepth--;
                }

                /// <summary>
                /// Compares without building a string: a mismatch between buffer.B() and
                /// path.Length returns false at once, and otherwise the characters from buffer.Y(i)
                /// are checked from the last index down.
                /// </summary>
                protected internal bool PathMatches(QbXmlBuffer buffer, string path)
                {
                        if (buffer.B() != path.Length)
                        {
                                return false;
                        }

                        for (int i = path.Length - 1; i >= 0; i--)
                        {
                                if (buffer.Y(i) != path[i])
                                {
                                        return false;
                                }
                        }

                        return true;
                }

                /// <summary>
                /// Each pass calls PreparePaging, gets the store from EventSink.Fy(), and passes it
                /// true, PathState.yU() and PathState.yI(). It then calls EventSink.FI(), or
                /// EventDispatcher.S(EventSink) when a dispatcher is set.
                /// </summary>
                protected internal virtual void EmitEvents()
                {
                        while (PathState.yN())
                        {
                                PreparePaging();
                                IStringStore store = EventSink.Fy();

                                store.bL(true);
                                store.bT(PathState.yU());
                                store.be(PathState.yI());

                                if (EventDispatcher == null)
                                {
                                        EventSink.FI();
                                }
                                else
                                {
                                        EventDispatcher.S(EventSink);
                                }
                        }
                }

                /// <summary>
                /// The body runs only while PagingStarted is false and StringHelper2.No(Charset) is
                /// false, and it sets PagingStarted. Since EmitEvents calls this before every
                /// dispatch, the page provider gets StringHelper2.Kp(PageKeyPrefix, Charset) before
                /// the first dispatch that follows Charset being set.
                /// </summary>
                protected internal void PreparePaging()
                {
                        if (!this.PagingStarted && !StringHelper2.No(Charset))
                        {
                                this.PagingStarted = true;

                                if (UseContentProvider)
                                {
                                        ContentProvider provider = (ContentProvider)EventSink.bj("PAGEPROVIDER");

                                        provider.UG(StringHelper2.Kp(PageKeyPrefix, Charset));
                                }
                        }
                }

                /// <summary>
                /// Doubles the array and copies entries 0 through PathDepth; higher entries are
                /// left out because PushPath writes them before any read.
                /// </summary>
                private void GrowPathOffsets()
                {
                        int size = PathOffsets.Length * 2;
                        int[] offsets = new int[size];

                        for (int i = 0; i <= this.PathDepth; i++)
                        {
                                offsets[i] = PathOffsets[i];
                        }

                        PathOffsets = offsets;
                }

                /// <summary>
                /// Returns the first NamedPaths entry, in list order, that passes StringHelper2.Ku
                /// against path, ends with JsonHandlerBase.k and fails v(path, entry). Hits are
                /// cached in ResolvedPathCache; otherwise null is returned.
                /// </summary>
                private string FindNamedPath(string path)
                {
                        if (ResolvedPathCache.ContainsKey(path))
                        {
                                return (string)ResolvedPathCache.J(path);
                        }

                        for (int i = 0; i < NamedPaths.x(); i++)
                        {
                                if (StringHelper2.Ku((string)NamedPaths.q(i), path))
                                {
                                        if (((string)NamedPaths.q(i)).EndsWith(JsonHandlerBase.k) && !v(path, (string)NamedPaths.q(i)))
                                        {
                                                ResolvedPathCache.l(path, NamedPaths.q(i));

                                                return (string)NamedPaths.q(i);
                                        }
                                }
                        }

                        return null;
                }

                /// <summary>
                /// Does nothing here; JsonIndexedFlattener overrides it to call
                /// ResolveIndexedName(false).
                /// </summary>
                protected internal virtual void FlushPending()
                {
                }

                /// <summary>
                /// WriteBuffer, WriteBlock, Restart and Complete forward to WriteChars, Reset and
                /// Finish.
                /// </summary>
                public void WriteBuffer(char[] buffer)
                {
                        WriteChars(buffer, 0, buffer.Length);
                }

                public void WriteBlock(char[] buffer, int offset, int length)
                {
                        WriteChars(buffer, offset, length);
                }

                public void Restart()
                {
                        Reset();
                }

                public void Complete()
                {
                        Finish();
                }
        }
}
