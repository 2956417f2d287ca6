/*
 * Turns streamed JSON into records. LoadPaths creates a JsonReader hosted by this object and sorts
 * the requested item paths into SingleValuePaths and MultiValuePaths. ParseJsonText or
 * ParseJsonChars then feed the reader. The start, value and end handlers keep pathStack in step,
 * start items through TryStartItem and write values through WriteValueToPath. CompleteDocument
 * hands each finished item to ResultHandler or OwningContext. A handler exception is kept in dul,
 * after which every handler does nothing. Call LoadPaths before parsing and FinishParsing
 * afterwards.
 */
using System;

namespace AmazonS3Metadata
{
    internal class JsonStream : JsonPathHelper, IJsonStreamSink, IJsonParserHost
    {
        protected internal PathBuffer pathStack;
        /// <summary>
        /// Obtained from pathStack in the constructor; listeners and subclasses read the current
        /// path through it.
        /// </summary>
        protected internal IntStack RootPath;
        protected internal IActionContext OwningContext;
        protected internal JsonReader Reader;
        protected internal IExecutable ResultHandler;
        /// <summary>
        /// Path-to-name map checked first by WriteValueToPath; HasPathMappings records whether it
        /// has entries.
        /// </summary>
        protected internal KeyDictionary PathValueMap = null;
        protected internal bool KeepEmptyElements = true;
        /// <summary>
        /// Filled by LoadPaths. SingleValuePaths holds exact item paths; MultiValuePaths holds
        /// patterns with JsonPathHelper.G after position 0, which are matched through
        /// FindRepeatedPath.
        /// </summary>
        protected internal StringList SingleValuePaths = new StringList();
        protected internal StringList MultiValuePaths = new StringList();
        protected internal StringList ReservedPaths = new StringList();
        protected internal KeyDictionary NameMap = null;
        private bool markRepeatPaths = false;
        protected internal int InputFormat = 0;
        protected internal bool UnescapeValues = false;
        private IJsonPathListener eventListener = null;
        protected internal string PageLinkFormat = "{0}";
        protected internal string RootName = null;
        protected internal bool PaginationEnabled = true;
        protected internal bool CaseSensitive = false;
        protected internal bool EmitOuterValue = false;
        /// <summary>
        /// When true, HandleEndElement calls OnArrayItemEnd before closing an item that was started
        /// at an element end.
        /// </summary>
        protected internal bool AppendPending = true;
        protected internal JsonPathBuilder PathBuilder = new JsonPathBuilder();
        /// <summary>
        /// Set by HandleValue and cleared on each start and after each non-bracket end, so it only
        /// ever holds the value of the element being closed.
        /// </summary>
        protected internal string CurrentValue = null;
        protected internal BufferSettings BufferSettings = new BufferSettings(2, 1);
        protected internal bool HasPathMappings = false;
        protected internal bool HasRepeatedPaths = false;
        protected internal bool IsTopLevelSchema = false;
        /// <summary>
        /// Cache of FindRepeatedPath hits per concrete path; misses are not stored.
        /// </summary>
        protected internal KeyDictionary RepeatedPathCache = new KeyDictionary();
        private bool hasNameMap = false;
        protected internal string WildcardPath = "";
        /// <summary>
        /// True from a "[" start until a value or another start arrives. If it is still true at the
        /// matching end, nothing was inside the array, and HandleEndElement may write an empty
        /// value.
        /// </summary>
        protected internal bool PendingArrayStart = false;
        /// <summary>
        /// WriteValueToPath captures it under RootName until EmitPageLink has reported it, after
        /// which IsPageEmitted stops further captures.
        /// </summary>
        protected internal string LastValue = null;
        protected internal bool IsPageEmitted = false;
        /// <summary>
        /// Set when Reader.H() - 1 is 0 at an end, which allows CompleteDocument's outer-value
        /// record.
        /// </summary>
        protected internal bool OuterValueRequested = false;
        protected internal bool IsObjectOpened = false;
        protected internal bool IsArrayOpened = false;

        /// <summary>
        /// A null context throws FlattenException. Field initializers run before this body, so
        /// BufferSettings is already set when pathStack is built.
        /// </summary>
        public JsonStream(IActionContext b)
        {
            bool d = !(b == null);
            if (!d)
            {
                throw new FlattenException("JsonStream", "The context must be specified for JsonStream to create items.");
            }
            OwningContext = b;
            this.pathStack = new PathBuffer(BufferSettings);
            RootPath = this.pathStack.G();
        }

        
        /// <summary>
        /// b is parsed as JSON text and d is the single item path. An empty d leaves the list
        /// empty, so LoadPaths falls back to "/json"; a null d throws NullReferenceException at
        /// d.Length.
        /// </summary>
        public void WriteNamedValue(string b, string d)
        {
            StringCollection<string> q = new StringCollection<string>();
            bool t = d.Length <= 0;
            if (!t)
            {
                q.Add(d);
            }
            ParseWithItems(b, q);
        }

        
        /// <summary>
        /// The order matters: LoadPaths creates the Reader that ParseJsonText uses.
        /// </summary>
        public void ParseWithItems(string b, StringCollection<string> d)
        {
            LoadPaths(d);
            ParseJsonText(b);
            this.FinishParsing();
        }

        
        /// <summary>
        /// Only loads b as the item path, or "/json" when b is empty. Nothing is parsed, so
        /// ParseJsonText or ParseJsonChars must follow.
        /// </summary>
        public void ParseValue(string b)
        {
            StringCollection<string> d = new StringCollection<string>();
            bool q = b.Length <= 0;
            if (!q)
            {
                d.Add(b);
            }
            LoadPaths(d);
        }

        
        /// <summary>
        /// Each call replaces Reader but appends to the path lists, so paths from earlier calls
        /// stay. Paths are normalized with the current CaseSensitive, so SetCaseSensitive must come
        /// first. A normalized path with JsonPathHelper.G at an index above 0 counts as repeated;
        /// one with it only at index 0, or without it, counts as single. Both flags are recomputed
        /// from PathValueMap.G() and MultiValuePaths.R() being positive.
        /// </summary>
        public virtual void LoadPaths(StringCollection<string> b)
        {
            Reader = new JsonReader((IJsonParserHost)this);
            ConfigureReader();
            string d;
            string q;
            bool t = b.hO() == 0;
            if (t)
            {
                SingleValuePaths.Add((object)"/json");
            }
            else
            {
                ListItemEnumerator<string> o = b.N();
                try
                {
                    while (o.MoveNext())
                    {
                        d = o.Current;
                        q = JsonPathHelper.i(d, CaseSensitive);
                        t = q.IndexOf(JsonPathHelper.G) > 0;
                        if (t)
                        {
                            MultiValuePaths.Add((object)q);
                        }
                        else
                        {
                            SingleValuePaths.Add((object)q);
                        }
                    }
                }
                finally
                {
                    t = o != null;
                    if (t)
                    {
                        ((System.IDisposable)o).Dispose();
                    }
                }
            }
            PathBuilder.P();
            HasPathMappings = (PathValueMap != null && PathValueMap.G() > 0);
            this.HasRepeatedPaths = (MultiValuePaths != null && MultiValuePaths.R() > 0);
        }

        
        /// <summary>
        /// Reapplied after every new or reset reader; ResetReader calls Reader.x() before these
        /// options are set again.
        /// </summary>
        private void ConfigureReader()
        {
            Reader.G(false);
            Reader.l("CacheContent=False");
            Reader.l("TrackNameStackIndexes=True");
            Reader.l("FireEndElementBeforeStackUpdate=True");
            Reader.l("Charset=" + K);
            Reader.l("InputFormat=" + InputFormat);
            Reader.l("FireEventsOnBrackets=True");
        }

        
        public void ResetReader()
        {
            Reader.x();
            ConfigureReader();
        }

        
        /// <summary>
        /// Before reading, W must be null or contain ResponseDecoder.ke(base.L, "json"); otherwise
        /// a "500" error naming W is thrown. A reader error whose ResponseDecoder.yp text contains
        /// "Invalid JSON" becomes a "500" JsonErrorBuilder error carrying that text. Any other
        /// error becomes a FlattenException with code "500".
        /// </summary>
        public void ParseJsonText(string b)
        {
            Iz();
            dC();
            Reader.e(b);
            bool q = W == null || W.Contains(ResponseDecoder.ke(base.L, "json"));
            if (!q)
            {
                string z = "500";
                string aa = "Invalid JSON markup. Expected json, but instead found [{0}].";
                object[] t = new object[1];
                t[0] = W;
                throw JsonErrorBuilder.N(z, aa, t);
            }
            try
            {
                Reader.o();
            }
            catch (System.Exception d)
            {
                q = ResponseDecoder.yp(d).Contains("Invalid JSON");
                if (q)
                {
                    string ac = "500";
                    string ae = "{0} Expected json, but could not parse the response.";
                    object[] t = new object[1];
                    t[0] = ResponseDecoder.yp(d);
                    throw JsonErrorBuilder.N(ac, ae, t);
                }
                throw new FlattenException("500", ResponseDecoder.yp(d));
            }
        }

        
        /// <summary>
        /// Passes b, d and q to Reader.B unchanged and uses the same error mapping as
        /// ParseJsonText, without the W check.
        /// </summary>
        public void ParseJsonChars(char[] b, int d, int q)
        {
            Iz();
            dC();
            try
            {
                Reader.B(b, d, q);
            }
            catch (System.Exception t)
            {
                bool w = ResponseDecoder.yp(t).Contains("Invalid JSON");
                if (w)
                {
                    string ab = "500";
                    string ac = "{0} Expected json, but could not parse the response.";
                    object[] z = new object[1];
                    z[0] = ResponseDecoder.yp(t);
                    throw JsonErrorBuilder.N(ab, ac, z);
                }
                throw new FlattenException("500", ResponseDecoder.yp(t));
            }
        }

        
        public virtual void FinishParsing()
        {
            PathBuilder.P();
            Iz();
        }

        
        /// <summary>
        /// Always throws; this type builds no flattened map.
        /// </summary>
        public virtual MessageDictionary<string, string> GetFlattenedItems()
        {
            throw new FlattenException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
        }

        
        public void SetResultHandler(IExecutable b)
        {
            this.ResultHandler = b;
        }

        
        /// <summary>
        /// The stored map is B(b, duk, CaseSensitive), while HasPathMappings is judged from the map
        /// passed in; SetNameMap follows the same pattern.
        /// </summary>
        public virtual void SetValueMap(KeyDictionary b)
        {
            PathValueMap = B(b, duk, CaseSensitive);
            HasPathMappings = (b != null && b.G() > 0);
        }

        
        public virtual void SetPathPrefix(string b)
        {
            PathBuilder.x(b);
        }

        
        public virtual void SetNameMap(KeyDictionary b)
        {
            NameMap = B(b, duk, CaseSensitive);
            hasNameMap = (b != null && b.G() > 0);
        }

        
        /// <summary>
        /// Call this before LoadPaths, SetRootName and the map setters, because they normalize
        /// paths with CaseSensitive at call time.
        /// </summary>
        public virtual void SetCaseSensitive(bool b)
        {
            CaseSensitive = b;
            pathStack.S(b);
        }

        
        public void SetRootName(string b)
        {
            RootName = JsonPathHelper.i(b, CaseSensitive);
        }

        
        public void SetPaginationEnabled(bool b)
        {
            PaginationEnabled = b;
        }

        
        public string GetLastValue()
        {
            string b = LastValue;
            return b;
        }

        
        public void SetEventListener(IJsonPathListener b)
        {
            eventListener = b;
        }

        
        /// <summary>
        /// When Reader.V() equals 5, null is stored. When it equals 2, b is kept as given if
        /// UnescapeValues is true and passed through ResponseDecoder.Ra otherwise. Any other code
        /// keeps b. Clearing PendingArrayStart marks the open array as non-empty.
        /// </summary>
        public virtual void HandleValue(string b)
        {
            bool q = dul == null;
            if (!q)
            {
            }
            else
            {
                try
                {
                    q = Reader.V().Equals(5);
                    if (q)
                    {
                        CurrentValue = null;
                    }
                    else
                    {
                        q = Reader.V().Equals(2);
                        if (q)
                        {
                            q = UnescapeValues;
                            if (q)
                            {
                                CurrentValue = b;
                            }
                            else
                            {
                                CurrentValue = ResponseDecoder.Ra(b, true);
                            }
                        }
                        else
                        {
                            CurrentValue = b;
                        }
                    }
                    PendingArrayStart = false;
                }
                catch (System.Exception d)
                {
                    dul = d;
                }
            }
        }

        
        /// <summary>
        /// Only names other than "{" and "[" go to pathStack.e, so brackets add no path segment and
        /// instead try to start an item at the current path. Resetting CurrentValue keeps a
        /// container from carrying the previous scalar.
        /// </summary>
        public virtual void HandleStartElement(string b)
        {
            bool q = dul == null;
            if (!q)
            {
            }
            else
            {
                PendingArrayStart = false;
                b = ResolveElementName(b);
                try
                {
                    q = IsTopLevelSchema;
                    if (q)
                    {
                        WildcardPath = pathStack.ToString() + "/*";
                    }
                    IsObjectOpened = false;
                    IsArrayOpened = false;
                    q = b.Equals("{");
                    if (q)
                    {
                        IsObjectOpened = true;
                    }
                    else
                    {
                        q = b.Equals("[");
                        if (q)
                        {
                            IsArrayOpened = true;
                            PendingArrayStart = true;
                        }
                        else
                        {
                            pathStack.e(b);
                        }
                    }
                    q = IsObjectOpened || IsArrayOpened;
                    if (q)
                    {
                        TryStartItem(b);
                    }
                    q = eventListener != null;
                    if (q)
                    {
                        eventListener.wY(RootPath);
                    }
                    CurrentValue = null;
                }
                catch (System.Exception d)
                {
                    dul = d;
                }
            }
        }

        
        /// <summary>
        /// The listener sees the value before anything changes, and q is Reader.H() - 1. Bracket
        /// ends and q == 0 close containers. An array still marked PendingArrayStart writes an
        /// empty value when pathStack.f(PathBuilder.V()) is false or JsonPathHelper.j holds, so
        /// "tags": [] yields an empty tags value. An open item may then close through
        /// PathBuilder.q(). Other ends write the value and call pathStack.y(), except for a JJ name
        /// whose V(q) is "[".
        /// </summary>
        public virtual void HandleEndElement(string b)
        {
            bool d;
            int q;
            System.Exception t;
            bool o = dul == null;
            if (!o)
            {
            }
            else
            {
                o = eventListener != null;
                if (o)
                {
                    eventListener.FJ(RootPath, CurrentValue);
                }
                b = ResolveElementName(b);
                d = false;
                q = Reader.H() - 1;
                o = b.Equals("}") || b.Equals("]") || q == 0;
                if (o)
                {
                    o = PendingArrayStart;
                    if (o)
                    {
                        o = !pathStack.f(PathBuilder.V()) || JsonPathHelper.j(Reader, q);
                        if (o)
                        {
                            try
                            {
                                WriteValue("");
                            }
                            catch (System.Exception ab)
                            {
                                t = ab;
                                dul = t;
                            }
                        }
                    }
                    o = PathBuilder.G();
                    if (o)
                    {
                        o = pathStack.f(PathBuilder.V()) && (b.Equals("}") || !JsonPathHelper.D(Reader, q));
                        if (o)
                        {
                            try
                            {
                                PathBuilder.q();
                                o = PendingArrayStart
                                    && !PathBuilder.G() &&
                                    PathBuilder.B() && !JsonPathHelper.j(Reader, q);
                                if (o)
                                {
                                    PathBuilder.H();
                                }
                            }
                            catch (System.Exception ag)
                            {
                                t = ag;
                                dul = t;
                            }
                        }
                    }
                    PendingArrayStart = false;
                    o = q == 0;
                    // OuterValueRequested is set before CompleteDocument, so CompleteDocument can
                    // emit the outer-value record when no item was produced.
                    if (o)
                    {
                        try
                        {
                            OuterValueRequested = true;
                            o = PathBuilder.G();
                            if (o)
                            {
                                PathBuilder.q();
                            }
                            CompleteDocument();
                            pathStack.y();
                        }
                        catch (System.Exception ah)
                        {
                            t = ah;
                            dul = t;
                        }
                    }
                }
                else
                {
                    o = ResponseDecoder.JJ(b);
                    if (o)
                    {
                        d = true;
                    }
                    try
                    {
                        // A name that is not JJ, with Reader.V() at 1 or 0, writes nothing.
                        o = !d
                            && (Reader.V().Equals(1) || Reader.V().Equals(0));
                        if (o)
                        {
                            pathStack.y();
                            return;
                        }
                        // With no value, a successful TryStartItem for the segment at Reader.H() -
                        // 1 starts an item at this end and closes it at once; the method returns
                        // without WriteValue.
                        o = !(CurrentValue != null) &&
                            !d &&
                            TryStartItem(GetPathSegment(Reader.H() - 1, (string)null));
                        if (o)
                        {
                            o = AppendPending;
                            if (o)
                            {
                                OnArrayItemEnd();
                            }
                            PathBuilder.q();
                            o = !AppendPending && !PathBuilder.G();
                            if (o)
                            {
                                PathBuilder.H();
                            }
                            pathStack.y();
                            return;
                        }
                        o = d && !(JsonPathHelper.j(Reader, q) && Reader.M(q) != 0) && TryStartItem(b);
                        if (o)
                        {
                            OnArrayItemEnd();
                        }
                        // The written value is CurrentValue; b only serves as a name in
                        // name-mapped writes.
                        WriteValue(b);
                    }
                    catch (System.Exception ao)
                    {
                        t = ao;
                        dul = t;
                    }
                    o = d && pathStack.c() == PathBuilder.V().Length &&
                        !JsonPathHelper.j(Reader, q);
                    if (o)
                    {
                        try
                        {
                            PathBuilder.q();
                        }
                        catch (System.Exception aq)
                        {
                            t = aq;
                            dul = t;
                        }
                    }
                    CurrentValue = null;
                    o = d && Reader.V(q).Equals("[");
                    if (!o)
                    {
                        pathStack.y();
                    }
                }
            }
        }

        
        /// <summary>
        /// These sink notifications are accepted and ignored.
        /// </summary>
        public void OnDataChunk(int b, string d)
        {
        }

        
        public void OnWhitespace(string b)
        {
        }

        
        public void OnComment(string b)
        {
        }

        
        public void OnStreamStart()
        {
        }

        
        public void OnStreamEnd()
        {
        }

        
        /// <summary>
        /// When repeated paths exist and FindRepeatedPath gives a q for which JJ is false, an item
        /// starts only if PathBuffer.H(PathBuilder.V(), q) is false, and a matched pattern never
        /// falls back to SingleValuePaths. Otherwise the exact path must be in SingleValuePaths,
        /// such as the default "/json". Before starting, CompleteDocument runs when PathBuilder.G()
        /// is false. Returns true only when an item was started.
        /// </summary>
        private bool TryStartItem(string b)
        {
            string d = pathStack.ToString();
            string q = HasRepeatedPaths ? FindRepeatedPath(d) : null;
            bool o = HasRepeatedPaths &&
                !ResponseDecoder.JJ(q);
            if (o)
            {
                o = !PathBuffer.H(PathBuilder.V(), q);
                if (o)
                {
                    o = !PathBuilder.G();
                    if (o)
                    {
                        CompleteDocument();
                    }
                    o = markRepeatPaths && !PathBuffer.H(PathBuilder.V(), q);
                    if (o)
                    {
                        PathBuilder.B(q);
                        PathBuilder.B(q + "[_repeatpath]", "_repeatpath", q);
                    }
                    else
                    {
                        PathBuilder.B(q);
                    }
                    pathStack.N(q);
                    o = hasNameMap && NameMap.ContainsKey(q);
                    if (o)
                    {
                        int t = Reader.H() - 2;
                        string w = Reader.V(t);
                        // The loop steps back from Reader.H() - 2 over "[" and "{" entries to
                        // reach a name, which is recorded as the nameElement for the mapped path.
                        while (w.Equals("[") || w.Equals("{"))
                        {
                            t--;
                            w = GetPathSegment(t, (string)null);
                        }
                        PathBuilder.B(q + "[nameElement]", (string)NameMap.B(q),
                            w);
                    }
                    return true;
                }
            }
            else
            {
                o = SingleValuePaths.Contains(d);
                if (o)
                {
                    o = !PathBuilder.G();
                    if (o)
                    {
                        CompleteDocument();
                    }
                    o = markRepeatPaths && !PathBuffer.H(PathBuilder.V(), d);
                    if (o)
                    {
                        PathBuilder.B(d);
                        PathBuilder.B(d + "[_repeatpath]", "_repeatpath", d);
                    }
                    else
                    {
                        PathBuilder.B(d);
                    }
                    o = hasNameMap && NameMap.ContainsKey(d);
                    if (o)
                    {
                        PathBuilder.B(d, (string)NameMap.B(
                            d), b);
                    }
                    return true;
                }
            }
            return false;
        }

        
        protected internal virtual void WriteValue(string b)
        {
            WriteValueToPath(b, false);
        }

        
        /// <summary>
        /// The rules apply in order. First comes an exact PathValueMap entry. Next comes a NameMap
        /// entry for PathBuilder.V() + "/" + JsonPathHelper.G, which records b as nameElement and
        /// opens and closes a sub-item when that path is repeated. Last, a plain PathBuilder.e
        /// write happens when KeepEmptyElements is true, d is false and PathBuilder.G() holds.
        /// LastValue is captured first when the path is under RootName and no page link has been
        /// emitted.
        /// </summary>
        protected internal virtual void WriteValueToPath(string b, bool d)
        {
            string q = pathStack.ToString();
            bool o = IsPageEmitted || ResponseDecoder.JJ(RootName) || !PathBuffer.H(RootName, q);
            if (!o)
            {
                LastValue = CurrentValue;
            }
            o = HasPathMappings && PathValueMap.ContainsKey(q);
            if (o)
            {
                PathBuilder.B(q, (string)PathValueMap.B(q), CurrentValue);
            }
            else
            {
                o = hasNameMap && PathBuffer.i(PathBuilder.V(), CaseSensitive) && NameMap.ContainsKey(PathBuilder.V() + "/" + JsonPathHelper.G);
                if (o)
                {
                    q = PathBuilder.V() + "/" + JsonPathHelper.G;
                    bool t = false;
                    o = HasRepeatedPaths && MultiValuePaths.Contains(q);
                    if (o)
                    {
                        PathBuilder.B(q);
                        t = true;
                    }
                    PathBuilder.B(q + "[nameElement]", (string)NameMap.B(q),
                        b);
                    o = PathValueMap != null && PathValueMap.ContainsKey(q);
                    if (o)
                    {
                        PathBuilder.B(q, (string)PathValueMap.B(q), CurrentValue);
                    }
                    o = t;
                    if (o)
                    {
                        PathBuilder.q();
                    }
                }
                else
                {
                    o = KeepEmptyElements && !d && PathBuilder.G();
                    if (o)
                    {
                        PathBuilder.e(q, CurrentValue);
                    }
                }
            }
        }

        
        protected internal virtual void CompleteDocument()
        {
            bool q = false;
            IPropertyBag d;
            bool o;
            while (PathBuilder.B())
            {
                EmitPageLink();
                d = OwningContext.OF();
                d.On(true);
                d.Ob(PathBuilder.H());
                d.OX(PathBuilder.e());
                q = true;
                o = ResultHandler == null;
                if (o)
                {
                    OwningContext.Ob();
                }
                else
                {
                    ResultHandler.wh(OwningContext);
                }
            }
            o = !q && OuterValueRequested && EmitOuterValue;
            if (o)
            {
                d = OwningContext.OF();
                PathBuilder.B("/json/@isoutervalue", "@isoutervalue", "true");
                PathBuilder.R();
                d.On(true);
                d.OX(PathBuilder.e());
                d.Ob(PathBuilder.H());
                o = ResultHandler == null;
                if (o)
                {
                    OwningContext.Ob();
                }
                else
                {
                    ResultHandler.wh(OwningContext);
                }
            }
        }

        
        /// <summary>
        /// Names for which ResponseDecoder.JJ holds are replaced with JsonPathHelper.M(Reader,
        /// Reader.H() - 1, b); other names pass through unchanged.
        /// </summary>
        protected internal string ResolveElementName(string b)
        {
            string d;
            bool q = !ResponseDecoder.JJ(b);
            if (q)
            {
                d = b;
            }
            else
            {
                d = JsonPathHelper.M(Reader, Reader.H() - 1, b);
            }
            return d;
        }

        
        protected internal string GetPathSegment(int b, string d)
        {
            string q = JsonPathHelper.M(Reader, b, d);
            return q;
        }

        
        /// <summary>
        /// Runs at most once per instance. IsPageEmitted is set as soon as LastValue qualifies,
        /// even with pagination off, so turning pagination on later emits nothing. The provider
        /// comes from the context under "PAGEPROVIDER" and receives
        /// ResponseDecoder.Rz(PageLinkFormat, LastValue).
        /// </summary>
        protected internal void EmitPageLink()
        {
            IPageProvider b;
            bool d = IsPageEmitted || ResponseDecoder.JJ(LastValue);
            if (!d)
            {
                IsPageEmitted = true;
                d = PaginationEnabled;
                if (d)
                {
                    b = (IPageProvider)OwningContext.pr("PAGEPROVIDER");
                    b.Lb(ResponseDecoder.Rz(PageLinkFormat, LastValue));
                }
            }
        }

        
        /// <summary>
        /// Patterns are tried in list order with ResponseDecoder.JN(pattern, b, true), and the
        /// first accepted one is cached for b. A pattern ending in JsonPathHelper.G is skipped
        /// unless PathBuffer.As(b, pattern, CaseSensitive) holds. A miss returns null and is not
        /// cached, so it is scanned again next time.
        /// </summary>
        private string FindRepeatedPath(string b)
        {
            int d;
            string q;
            bool t = RepeatedPathCache.ContainsKey(b);
            if (t)
            {
                q = (string)RepeatedPathCache.B(b);
            }
            else
            {
                for (d = 0; d < MultiValuePaths.R(); d++)
                {
                    t = ResponseDecoder.JN((string)MultiValuePaths.i(d), b, true);
                    if (t)
                    {
                        t = ((string)MultiValuePaths.i(d)).EndsWith(JsonPathHelper.G) &&
                            !PathBuffer.As(b, (string)MultiValuePaths.i(d), CaseSensitive);
                        if (!t)
                        {
                            RepeatedPathCache.B(b, MultiValuePaths.i(d));
                            q = (string)MultiValuePaths.i(d);
                            return q;
                        }
                    }
                }
                q = null;
            }
            return q;
        }

        
        /// <summary>
        /// Hook that HandleEndElement calls when an item closes at an element end; it does nothing
        /// here.
        /// </summary>
        protected internal virtual void OnArrayItemEnd()
        {
        }

        
        /// <summary>
        /// Parses the whole array; a null array throws at b.Length.
        /// </summary>
        public void ParseCharBuffer(char[] b)
        {
            ParseJsonChars(b, 0, b.Length);
        }

        
        public void ParseChunk(char[] b, int d, int q)
        {
            ParseJsonChars(b, d, q);
        }

        
        public void Reset()
        {
            ResetReader();
        }

        
        public void Finish()
        {
            FinishParsing();
        }

        /// <summary>
        /// Copied from JsonPathBuilder when the type is initialized.
        /// </summary>
        public static int DefaultBufferSize = JsonPathBuilder.dws;
        public static int DefaultStackDepth = JsonPathBuilder.U;
    }
}
