/*
 * Turns a stream of JSON characters into items for configured paths. StartPaths (or SetPath) sorts
 * the requested paths into exact key paths and repeat paths and creates the JsonTokenReader, so it
 * must run before WriteChars, Reinitialize or BeginDocument. WriteChars feeds text to that reader.
 * The reader calls back into Value, StartElement and EndElement, which keep the current path in
 * PathState, start an item in Writer when the path matches a key or repeat path, and write mapped
 * or plain values into it. FlushPendingElements turns each ready item into a node from the Context
 * and delivers it through the Handler or Context.Ni(). Exceptions caught inside the callbacks are
 * stored in dhd, and from then on every callback returns at once.
 */
namespace QueryEngine
{
	#region [internal class JsonStream]
	/// <summary>
	/// This class reads JSON data and creates items for the requested paths.
	/// </summary>
    internal class JsonStream : JsonPathHelper, ITextBufferWriter, ILogWriter
	{
		#region Variables and Properties section

        /// <summary>
        /// Holds the path of the element being parsed. Its ToString() value is the key matched
        /// against KeyPaths, RepeatPaths, ExcludedPaths and ElementMap.
        /// </summary>
        protected internal JsonPathBuilder PathState;
        protected internal SqlBuilder Cursor;
        protected internal IDocumentEditor Context;
        protected internal JsonTokenReader Parser;
        protected internal IFrameSender Handler;
        /// <summary>
        /// Map from paths to output names for element values. It is stored after conversion by
        /// base.C, using the IgnoreCase value in force when SetElementMap ran.
        /// </summary>
        protected internal ConnectionContext3 ElementMap = null;
        protected internal bool EmitNames = true;
        /// <summary>
        /// Paths matched by exact string comparison with the current path; a match starts an item.
        /// </summary>
        protected internal StringList KeyPaths = new StringList();
        /// <summary>
        /// Paths that contain JsonPathHelper.X after their first character. They are matched
        /// through FindRepeatPath rather than by exact comparison.
        /// </summary>
        protected internal StringList RepeatPaths = new StringList();
        protected internal StringList PendingPaths = new StringList();
        /// <summary>
        /// Before the page has started, a value whose path matches one of these is kept in
        /// LastValue for the page token.
        /// </summary>
        protected internal StringList ExcludedPaths = new StringList();
        /// <summary>
        /// Converted the same way as ElementMap. Entries here cause an element name or a parent
        /// name to be written as a "[nameElement]" entry.
        /// </summary>
        protected internal ConnectionContext3 NameMap = null;
        private bool markRepeatPaths = false;
        protected internal int InputFormat = 0;
        protected internal bool EncodeValues = false;
        private EventListener listener = null;
        /// <summary>
        /// Passed with LastValue to StringUtil.wl to build the page token in EnsurePageStarted.
        /// </summary>
        protected internal string ValueFormat = "{0}";
        protected internal bool UsePageProvider = true;
        protected internal bool IgnoreCase = false;
        protected internal bool EmitOuterValue = false;
        /// <summary>
        /// When true, EndElement calls OnBeforeElement before Writer.d(). When false, it may call
        /// Writer.W() afterwards instead.
        /// </summary>
        protected internal bool AutoCloseValues = true;
        protected internal JsonRowWriter Writer = new JsonRowWriter();
        /// <summary>
        /// Value last reported by Value. StartElement resets it to null, and EndElement resets it
        /// after a named or unnamed element is handled.
        /// </summary>
        protected internal string PendingValue = null;
        protected internal ParserOptions Options = new ParserOptions(2, 1);
        protected internal bool HasElementMap = false;
        protected internal bool HasRepeatPaths = false;
        protected internal bool TrackWildcards = false;
        /// <summary>
        /// Cache of FindRepeatPath results keyed by the current path; only successful lookups are
        /// stored.
        /// </summary>
        protected internal ConnectionContext3 ResolvedPaths = new ConnectionContext3();
        private bool hasNameMap = false;
        protected internal string WildcardPath = "";
        /// <summary>
        /// Set when "[" opens and cleared when a value arrives. An array that closes with no value
        /// therefore still writes an empty value in EndElement.
        /// </summary>
        protected internal bool ValuePending = false;
        protected internal string LastValue = null;
        protected internal bool PageStarted = false;
        /// <summary>
        /// Set when the depth-0 element ends. FlushPendingElements reads it to decide whether to
        /// emit the outer value node.
        /// </summary>
        protected internal bool RootFinished = false;
        protected internal bool ObjectOpened = false;
        protected internal bool ArrayOpened = false;

		#endregion

		/// <summary>
		/// Initializes a new instance of the JsonStream class with the specified context.
		/// </summary>
		/// <param name="context">The context.</param>
        public JsonStream(IDocumentEditor context)
        {
            // Without a context, FlushPendingElements could create no nodes, so construction fails
            // at once.
            if (context == null)
            {
                throw new CdcException("JsonStream", "The context must be specified for JsonStream to create items.");
            }
            this.Context = context;
            // PathState shares Options with this instance. Cursor is taken from it once and later
            // passed to the listener.
            PathState = new JsonPathBuilder(this.Options);
            Cursor = PathState.Y();
        }

        /// <summary>
        /// An empty path gives an empty list, so StartPaths falls back to "/json". A null path
        /// throws NullReferenceException at path.Length.
        /// </summary>
        public void SetPath(string path)
        {
            ItemList<string> paths = new ItemList<string>();
            if (path.Length > 0)
            {
                paths.Add(path);
            }
            StartPaths(paths);
        }

        public virtual void StartPaths(ItemList<string> paths)
        {
            // A new reader is created on every call and bound to this instance for its callbacks.
            // Reinitialize and WriteChars depend on it existing.
            Parser = new JsonTokenReader(this);
            ConfigureParser();
            // KeyPaths and RepeatPaths are only ever added to, so repeated calls accumulate paths.
            if (paths.CountItems() == 0)
            {
                KeyPaths.Add("/json");
            }
            else
            {
                using (ColumnEnumerator<string> items = paths.CreateEnumerator())
                {
                    while (items.MoveNext())
                    {
                        string path = JsonPathHelper.F(items.Current, IgnoreCase);
                        // An occurrence of JsonPathHelper.X at index 0 does not count; such a path
                        // is stored as an exact key path.
                        if (path.IndexOf(JsonPathHelper.X) > 0)
                        {
                            RepeatPaths.Add(path);
                        }
                        else
                        {
                            KeyPaths.Add(path);
                        }
                    }
                }
            }
            Writer.T();
            // Recomputed here so the flags reflect any element map and repeat paths set before
            // this call.
            HasElementMap = ElementMap != null && ElementMap.g() > 0;
            HasRepeatPaths = RepeatPaths != null && RepeatPaths.L() > 0;
        }

        /// <summary>
        /// Runs after each reader creation or reset. InputFormat and Q are read at this moment, so
        /// later changes to them take effect only after Reinitialize.
        /// </summary>
        private void ConfigureParser()
        {
            Parser.F(false);
            Parser.j("CacheContent=False");
            Parser.j("TrackNameStackIndexes=True");
            Parser.j("FireEndElementBeforeStackUpdate=True");
            Parser.j("Charset=" + Q);
            Parser.j("InputFormat=" + InputFormat);
            Parser.j("FireEventsOnBrackets=True");
        }

        public void Reinitialize()
        {
            // Parser is null until StartPaths runs, so calling this earlier throws
            // NullReferenceException.
            Parser.Y();
            ConfigureParser();
        }

        public void WriteChars(char[] buffer, int offset, int count)
        {
            g();
            base.p();
            try
            {
                // Only exceptions escaping Parser.d are rewrapped here, all with code "500".
                // Exceptions the callbacks catch stay in dhd instead.
                Parser.d(buffer, offset, count);
            }
            catch (System.Exception ex)
            {
                // A message containing "Invalid JSON" goes through JsonErrorFactory with the
                // original text inserted into the format. Any other message becomes a CdcException
                // carrying that text.
                if (StringUtil.jE(ex).Contains("Invalid JSON"))
                {
                    throw JsonErrorFactory.n("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.jE(ex) });
                }
                throw new CdcException("500", StringUtil.jE(ex));
            }
        }

        public virtual void CloseStream()
        {
            // EndDocument routes here, so ending a document calls Writer.T() and then g().
            Writer.T();
            g();
        }

        public virtual SyncHashtable<string, string> GetStreamContent()
        {
            // Always throws; this class produces no flattened content.
            throw new CdcException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
        }

        public void SetResultHandler(IFrameSender handler)
        {
            Handler = handler;
        }

        public virtual void SetElementMap(ConnectionContext3 map)
        {
            // Call SetIgnoreCase first, because the map is converted with the IgnoreCase value
            // current at this call.
            ElementMap = base.C(map, base.f, IgnoreCase);
            HasElementMap = map != null && map.g() > 0;
        }

        public virtual void WriteRaw(string text)
        {
            Writer.Q(text);
        }

        public virtual void SetNameMap(ConnectionContext3 map)
        {
            // As with SetElementMap, the case setting applied is the one in force at this call.
            NameMap = base.C(map, base.f, IgnoreCase);
            hasNameMap = map != null && map.g() > 0;
        }

        public virtual void SetIgnoreCase(bool ignoreCase)
        {
            IgnoreCase = ignoreCase;
            // Keeps path comparison in PathState in line with the case setting used for the maps
            // and for StartPaths.
            PathState.A(ignoreCase);
        }

        /// <summary>
        /// Only stores the value; EndElement writes it when the element closes.
        /// </summary>
        public virtual void Value(string value)
        {
            if (dhd != null)
            {
                return;
            }
            try
            {
                // Parser.T() decides how the text is kept. A result of 5 gives null; 2 passes the
                // text through StringUtil.wq unless EncodeValues is set; any other result stores
                // it unchanged.
                if (Parser.T() == 5)
                {
                    PendingValue = null;
                }
                else if (Parser.T() == 2 && !EncodeValues)
                {
                    PendingValue = StringUtil.wq(value, true);
                }
                else
                {
                    PendingValue = value;
                }
                // A value has arrived, so an enclosing array is no longer counted as empty.
                ValuePending = false;
            }
            catch (System.Exception ex)
            {
                dhd = ex;
            }
        }

        public virtual void StartElement(string name)
        {
            if (dhd != null)
            {
                return;
            }
            ValuePending = false;
            name = ResolveCurrentName(name);
            try
            {
                if (this.TrackWildcards)
                {
                    WildcardPath = PathState.ToString() + "/*";
                }
                ObjectOpened = false;
                ArrayOpened = false;
                // Brackets are not passed to PathState. Only brackets can start an item from here;
                // named elements start items in EndElement.
                if (name.Equals("{"))
                {
                    ObjectOpened = true;
                }
                else if (name.Equals("["))
                {
                    ArrayOpened = true;
                    ValuePending = true;
                }
                else
                {
                    PathState.I(name);
                }
                if (ObjectOpened || ArrayOpened)
                {
                    TryStartItem(name);
                }
                if (listener != null)
                {
                    listener.ol(Cursor);
                }
                // Clears the previous sibling's value so it cannot carry over to this element.
                PendingValue = null;
            }
            catch (System.Exception ex)
            {
                dhd = ex;
            }
        }

        public virtual void EndElement(string name)
        {
            if (dhd != null)
            {
                return;
            }
            if (listener != null)
            {
                listener.yJ(Cursor, PendingValue);
            }
            name = ResolveCurrentName(name);
            bool unnamed = false;
            // depth is one less than Parser.I(); a depth of 0 means the root element is closing.
            int depth = Parser.I() - 1;
            if (name.Equals("}") || name.Equals("]") || depth == 0)
            {
                // An array that opened but received no value writes an empty string, subject to
                // the PathState.e and JsonPathHelper.H checks.
                if (ValuePending && !(PathState.e(Writer.n()) && !JsonPathHelper.H(Parser, depth)))
                {
                    try
                    {
                        WriteValue("");
                    }
                    catch (System.Exception ex)
                    {
                        dhd = ex;
                    }
                }
                if (Writer.x() && PathState.e(Writer.n()) && (name.Equals("}") || !JsonPathHelper.Y(Parser, depth)))
                {
                    try
                    {
                        Writer.d();
                        if (ValuePending && !Writer.x() && Writer.I() && !JsonPathHelper.H(Parser, depth))
                        {
                            Writer.W();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        dhd = ex;
                    }
                }
                ValuePending = false;
                // At the root's end, any item still open is finished and all ready items are
                // flushed before PathState.R() runs.
                if (depth == 0)
                {
                    try
                    {
                        RootFinished = true;
                        if (Writer.x())
                        {
                            Writer.d();
                        }
                        this.FlushPendingElements();
                        PathState.R();
                    }
                    catch (System.Exception ex)
                    {
                        dhd = ex;
                    }
                }
            }
            else
            {
                if (StringUtil.wF(name))
                {
                    unnamed = true;
                }
                try
                {
                    // Named elements for which Parser.T() is 0 or 1 write nothing; only
                    // PathState.R() runs.
                    if (!unnamed && (Parser.T() == 1 || Parser.T() == 0))
                    {
                        PathState.R();
                        return;
                    }
                    // A named element with no pending value whose name at the parent index matches
                    // a key or repeat path starts and finishes an item here.
                    if (PendingValue == null && !unnamed && TryStartItem(ResolveNameAt(Parser.I() - 1, null)))
                    {
                        if (AutoCloseValues)
                        {
                            this.OnBeforeElement();
                        }
                        Writer.d();
                        if (!AutoCloseValues && !Writer.x())
                        {
                            Writer.W();
                        }
                        PathState.R();
                        return;
                    }
                    // An unnamed element can start an item itself, unless JsonPathHelper.H holds
                    // and Parser.I(depth) is nonzero.
                    if (unnamed && !(JsonPathHelper.H(Parser, depth) && Parser.I(depth) != 0) && TryStartItem(name))
                    {
                        this.OnBeforeElement();
                    }
                    WriteValue(name);
                }
                catch (System.Exception ex)
                {
                    dhd = ex;
                }
                if (unnamed && PathState.S() == Writer.n().Length && !JsonPathHelper.H(Parser, depth))
                {
                    try
                    {
                        Writer.d();
                    }
                    catch (System.Exception ex)
                    {
                        dhd = ex;
                    }
                }
                PendingValue = null;
                // PathState.R() is skipped for unnamed elements whose token at depth is "[".
                if (!(unnamed && Parser.C(depth).Equals("[")))
                {
                    PathState.R();
                }
            }
        }

        /// <summary>
        /// Does nothing; item output depends only on Value, StartElement and EndElement.
        /// </summary>
        public void OnComment(int kind, string text)
        {
        }

        public void OnWhitespace(string text)
        {
        }

        public void OnBoolean(string text)
        {
        }

        public void OnStartObject()
        {
        }

        public void OnEndOfInput()
        {
        }

        /// <summary>
        /// Returns true only when a new item was started for the current path. Repeat paths take
        /// precedence: if one matches but JsonPathBuilder.C(Writer.n(), repeatPath) already holds,
        /// the method returns false without checking KeyPaths.
        /// </summary>
        private bool TryStartItem(string name)
        {
            string current = PathState.ToString();
            string repeatPath = HasRepeatPaths ? FindRepeatPath(current) : null;
            if (HasRepeatPaths && !StringUtil.wF(repeatPath))
            {
                if (!JsonPathBuilder.C(Writer.n(), repeatPath))
                {
                    // Before a new item begins, ready items are flushed unless Writer.x() reports
                    // true.
                    if (!Writer.x())
                    {
                        this.FlushPendingElements();
                    }
                    if (markRepeatPaths && !JsonPathBuilder.C(Writer.n(), repeatPath))
                    {
                        Writer.e(repeatPath);
                        Writer.R(repeatPath + "[_repeatpath]", "_repeatpath", repeatPath);
                    }
                    else
                    {
                        Writer.e(repeatPath);
                    }
                    PathState.L(repeatPath);
                    if (hasNameMap && NameMap.ContainsKey(repeatPath))
                    {
                        // Starts two tokens above the current depth and walks back past "[" and
                        // "{" tokens, so the recorded parent name is never a bracket.
                        int index = Parser.I() - 2;
                        string parentName = Parser.C(index);
                        while (parentName.Equals("[") || parentName.Equals("{"))
                        {
                            index--;
                            parentName = ResolveNameAt(index, null);
                        }
                        Writer.R(repeatPath + "[nameElement]", (string)NameMap.U(repeatPath), parentName);
                    }
                    return true;
                }
            }
            else if (KeyPaths.Contains(current))
            {
                if (!Writer.x())
                {
                    this.FlushPendingElements();
                }
                if (markRepeatPaths && !JsonPathBuilder.C(Writer.n(), current))
                {
                    Writer.e(current);
                    Writer.R(current + "[_repeatpath]", "_repeatpath", current);
                }
                else
                {
                    Writer.e(current);
                }
                if (hasNameMap && NameMap.ContainsKey(current))
                {
                    Writer.R(current, (string)NameMap.U(current), name);
                }
                return true;
            }
            return false;
        }

        protected internal virtual void WriteValue(string name)
        {
            WriteNamedValue(name, false);
        }

        /// <summary>
        /// Picks one output, checked in this order: an ElementMap entry for the exact path; a
        /// NameMap entry for Writer.n() + "/" + JsonPathHelper.X; or a plain path/value pair when
        /// EmitNames is on, skipValue is false and Writer.x() holds.
        /// </summary>
        protected internal virtual void WriteNamedValue(string name, bool skipValue)
        {
            string key = PathState.ToString();
            // This applies only before the page starts. Each match overwrites LastValue, so the
            // last match before the first flush wins.
            if (!PageStarted && ExcludedPaths.L() > 0 && JsonPathBuilder.T(ExcludedPaths, key))
            {
                LastValue = PendingValue;
            }
            if (HasElementMap && ElementMap.ContainsKey(key))
            {
                Writer.R(key, (string)ElementMap.U(key), PendingValue);
            }
            else if (hasNameMap && JsonPathBuilder.g(Writer.n(), IgnoreCase) && NameMap.ContainsKey(Writer.n() + "/" + JsonPathHelper.X))
            {
                key = Writer.n() + "/" + JsonPathHelper.X;
                bool opened = false;
                // If the wildcard key is also a repeat path, a separate Writer.e/Writer.d pair
                // surrounds just these entries.
                if (HasRepeatPaths && RepeatPaths.Contains(key))
                {
                    Writer.e(key);
                    opened = true;
                }
                Writer.R(key + "[nameElement]", (string)NameMap.U(key), name);
                if (ElementMap != null && ElementMap.ContainsKey(key))
                {
                    Writer.R(key, (string)ElementMap.U(key), PendingValue);
                }
                if (opened)
                {
                    Writer.d();
                }
            }
            else if (EmitNames && !skipValue && Writer.x())
            {
                Writer.x(key, PendingValue);
            }
        }

        /// <summary>
        /// Each loop pass takes one ready item from Writer (Writer.W() and Writer.k()) into a new
        /// node from Context.NE(). The node is delivered through Handler or, with no handler,
        /// Context.Ni(). EnsurePageStarted runs first, so the page token is set before the first
        /// node goes out.
        /// </summary>
        protected internal virtual void FlushPendingElements()
        {
            bool flushed = false;
            IDocumentNode node;
            while (Writer.I())
            {
                EnsurePageStarted();
                node = this.Context.NE();
                node.Gc(true);
                node.Gm(Writer.W());
                node.Gf(Writer.k());
                flushed = true;
                if (Handler == null)
                {
                    this.Context.Ni();
                }
                else
                {
                    Handler.ParseTableDescription(this.Context);
                }
            }
            // If the root has ended and this call flushed nothing, EmitOuterValue produces one
            // node marked "@isoutervalue" = "true".
            if (!flushed && RootFinished && EmitOuterValue)
            {
                node = this.Context.NE();
                Writer.R("/json/@isoutervalue", "@isoutervalue", "true");
                Writer.H();
                node.Gc(true);
                node.Gf(Writer.k());
                node.Gm(Writer.W());
                if (Handler == null)
                {
                    this.Context.Ni();
                }
                else
                {
                    Handler.ParseTableDescription(this.Context);
                }
            }
        }

        /// <summary>
        /// A name for which StringUtil.wF holds is replaced by JsonPathHelper.W's result at the
        /// current depth; any other name is returned as given.
        /// </summary>
        protected internal string ResolveCurrentName(string name)
        {
            if (StringUtil.wF(name))
            {
                return JsonPathHelper.W(Parser, Parser.I() - 1, name);
            }
            return name;
        }

        protected internal string ResolveNameAt(int index, string name)
        {
            return JsonPathHelper.W(Parser, index, name);
        }

        /// <summary>
        /// The body runs at most once, the first time StringUtil.wF rejects LastValue. The Context
        /// entry "PAGEPROVIDER" must be a PageProvider, or the cast throws InvalidCastException.
        /// </summary>
        protected internal void EnsurePageStarted()
        {
            if (!PageStarted && !StringUtil.wF(LastValue))
            {
                PageStarted = true;
                if (this.UsePageProvider)
                {
                    PageProvider provider = (PageProvider)this.Context.Gi("PAGEPROVIDER");
                    provider.SetToken(StringUtil.wl(ValueFormat, LastValue));
                }
            }
        }

        /// <summary>
        /// Returns the first candidate, in RepeatPaths order, that StringUtil.TL accepts. A
        /// candidate ending in JsonPathHelper.X must also pass JsonPathBuilder.A. Hits are cached
        /// in ResolvedPaths; misses are searched again on every call.
        /// </summary>
        private string FindRepeatPath(string path)
        {
            if (ResolvedPaths.ContainsKey(path))
            {
                return (string)ResolvedPaths.U(path);
            }
            for (int index = 0; index < RepeatPaths.L(); index++)
            {
                string candidate = (string)RepeatPaths.W(index);
                if (StringUtil.TL(candidate, path, true))
                {
                    if (!(candidate.EndsWith(JsonPathHelper.X) && !JsonPathBuilder.A(path, candidate, IgnoreCase)))
                    {
                        ResolvedPaths.R(path, candidate);
                        return candidate;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Empty hook that EndElement calls when an item starts at an element's end; derived
        /// classes may override it.
        /// </summary>
        protected internal virtual void OnBeforeElement()
        {
        }

        public void WriteChars(char[] buffer)
        {
            // A null buffer throws NullReferenceException at buffer.Length.
            WriteChars(buffer, 0, buffer.Length);
        }

        public void WriteRange(char[] buffer, int offset, int count)
        {
            WriteChars(buffer, offset, count);
        }

        public void BeginDocument()
        {
            // Resets the existing reader, so StartPaths must already have created it.
            Reinitialize();
        }

        public void EndDocument()
        {
            CloseStream();
        }

        /// <summary>
        /// These are int copies taken from JsonRowWriter at type initialization, so assigning to
        /// them later leaves JsonRowWriter's values unchanged.
        /// </summary>
        public static int BaseFlags = JsonRowWriter.y;
        public static int ExtraFlags = JsonRowWriter.i;
    }
    #endregion
}
